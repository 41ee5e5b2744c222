/*
 * Creates the storage behind a master's custom tabs: CreateMasterTabNew registers a new tab row,
 * its captions in every supported language and a security action for it, while SaveMasterTableNew
 * derives a table name for a tab, registers it and builds the physical SQL table plus an optional
 * revision table. Both methods share the m_db, m_dbCon and m_Trans fields of the partial class.
 * CreateMasterTabNew opens its own connection, runs all work under one ReadUncommitted transaction
 * and commits only at the end. SaveMasterTableNew never opens, commits or rolls back anything; it
 * expects m_db and m_Trans to be prepared by its caller.
 */
namespace Focus.Masters.BL
{
    #region Namespaces

    using System;
    using System.Data;
    using System.Data.Common;

    using Focus.DatabaseFactory;
    using Focus.Masters.DataStructs;

    using Microsoft.Practices.EnterpriseLibrary.Data;
    #endregion

    /// <summary>
    /// Summary description for MasterCustomization.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Returns true at once if the derived table name is already registered, with iTableId and
        /// sTableName filled but nothing created. Otherwise it registers the table, creates the
        /// physical tables, then adds key columns with their field, view and language rows. It
        /// returns false with strErrorMsg set when pCore_GetFieldId reports an error or any call
        /// throws. Because it never rolls back, the caller must undo partial work in m_Trans on
        /// false.
        /// </summary>
        public bool SaveMasterTableNew(Int32 iMasterTypeId, Int32 iTabId, bool bTabletype, bool bDefault, ref Int32 iTableId,
                                      ref string sTableName, ref string strErrorMsg)
        {
            // These two values come from the lookup batch and are used only when building the
            // physical revision table in the second batch.
            string sRevisionTableName = string.Empty;
            bool bAllowRevision = false;

            string sqlString = string.Empty;
            DbCommand dbCmd = null;

            try
            {
                // Derives names as 'mu' + module + '_' + master name, plus '_' + the tab name with
                // spaces removed, plus '_Details' for a detail table. Example: module Core, master
                // Account, tab "Bank Info", detail type gives muCore_Account_BankInfo_Details and
                // mruCore_Account_BankInfo_Details. A tab captioned General adds no suffix. If no
                // tab row matches, @TabName stays NULL and the <> test is not true, so again no
                // suffix is added. A passed bDefault of 1 is replaced by the master definition's
                // bDefault; 0 stays 0. isnull turns an unregistered name into table id 0.
                sqlString = string.Format(@"
                            declare @bTableType bit
                            set @bTableType={2}
                            declare @iTableId int
                            declare @TabName varchar(200)


							Select @TabName = case when  replace(cCore_MasterTabs.sCaption,' ','')='General' then '' else replace(cCore_MasterTabs.sTabName,' ','') end
							from cCore_MasterTabs  With (ReadUnCommitted)  where iTabId={0};
                            
                            declare @iViewId int
							SELECT     @iViewId=iViewId
							FROM         dbo.cCore_MasterView With (ReadUncommitted) 
							where iMasterId={1};
	                        
                            declare @sTableName as varchar(200)
                            declare @sRevisionTableName as varchar(200)
                            declare @bAllowRevision bit
                            Select @sTableName= 'mu'+sModule +'_'+sMasterName, @sRevisionTableName= 'mru'+sModule +'_'+sMasterName
                            ,@bAllowRevision=isnull(bAllowRevision,0) from cCore_MasterDef With (ReadUncommitted) 
							where iMasterTypeId={1};
                            
                            if @TabName<>''
							begin
								set @sTableName=@sTableName +'_'+@TabName
								set @sRevisionTableName=@sRevisionTableName +'_'+@TabName
								
							end

                            if @bTableType = 1
							begin
								set @sTableName=@sTableName+'_Details'
								set @sRevisionTableName=@sRevisionTableName+'_Details'
							end

                            Select @iTableId=iTableId from cCore_MasterTables With (ReadUnCommitted)  where sTableName=@sTableName
                            declare @bDefault bit
                            set @bDefault={3}
                            if isnull(@bDefault,0)=1
							begin
								SELECT     @bDefault=dbo.cCore_MasterDef.bDefault
								FROM       dbo.cCore_MasterDef With (ReadUnCommitted)  
                                INNER JOIN dbo.cCore_MasterTabs With (ReadUnCommitted)  
                                           ON dbo.cCore_MasterDef.iMasterTypeId = dbo.cCore_MasterTabs.iMasterId
								WHERE      dbo.cCore_MasterTabs.iTabId = {0}
							end

                            select isnull(@iTableId,0),@sTableName,@sRevisionTableName,@bAllowRevision,@bDefault
                            ", iTabId, iMasterTypeId, (bTabletype ? 1 : 0), (bDefault ? 1 : 0));
                // The batch ends with one unconditional select, so a single row is expected. If no
                // row were read, the ref values would keep what the caller passed in.
                using (IDataReader siDataReader = m_db.ExecuteReader(CommandType.Text, sqlString))
                {
                    if (siDataReader.Read())
                    {
                        iTableId = Convert.ToInt32(siDataReader[0]);
                        sTableName = Convert.ToString(siDataReader[1]);
                        sRevisionTableName = Convert.ToString(siDataReader[2]);
                        bAllowRevision = Convert.ToBoolean(siDataReader[3]);
                        // bDefault is overwritten with the value resolved in SQL, so all later
                        // inserts and pCore_GetFieldId calls use the master's setting rather than
                        // the caller's flag.
                        bDefault = Convert.ToBoolean(siDataReader[4]);
                    }
                }

                // An existing registration short-circuits the whole method. No field, view or
                // language rows are added a second time, which makes repeated calls for the same
                // tab harmless.
                if (iTableId > 0)
                {
                    return true;
                }

                // The registration insert into cCore_MasterTables (bMainTable 0) always runs. The
                // physical table is created only when sys.tables has no table of that name, so
                // registration and physical creation are independent. A header table is keyed by
                // iMasterId alone. A detail table uses a clustered key of (iMasterId, iRowIndex).
                // Each new table is seeded with one all-zero row. When revisions are allowed, the
                // revision table has the same layout with iRevisionId added to the key. Names
                // reach the dynamic SQL as parameters wrapped by QUOTENAME.
                sqlString = string.Format(@"
                            declare @iTableId int
                            declare @bTableType bit
                            set @bTableType={2}
                            declare @sTableName as varchar(200)
                            set @sTableName = @pTableName

                            Insert into cCore_MasterTables(sTableName,iTabId,bTableType,bDefault,bMainTable)
							values (@pTableName,{1},{2},{3},0)
		
                            set @iTableId=@@IdENTITY
							declare @Query varchar(1000)

                            if not exists(Select * from sys.tables where name =@sTableName)
							begin
								if @bTableType=0
								begin
								    Set @Query= 'create table '+ QUOTENAME(@sTableName) +' (iMasterId [int] NOT NULL
								       constraint '+ QUOTENAME('PK_'+ @sTableName)+' Primary key )'
								    exec (@Query)
                                         Set @Query='insert into '+QUOTENAME(@sTableName)+' (iMasterId) values(0)'
							        exec (@Query)
                					end
								else if @bTableType=1
								begin
								    Set @Query= 'CREATE TABLE '+ QUOTENAME(@sTableName) +' ([iRowIndex] [int] NOT NULL,	[iMasterId] [int] NOT NULL,
								        CONSTRAINT '+ QUOTENAME('PK_'+ @sTableName)+' PRIMARY KEY CLUSTERED (	[iMasterId] ASC,	[iRowIndex] ASC))'
								    exec (@Query)
                                        Set @Query='insert into '+QUOTENAME(@sTableName)+' (iRowIndex,iMasterId) values(0,0)'
								    exec (@Query)
                					end
                            end

                            declare @bAllowRevision bit
                            set @bAllowRevision={5}
                            declare @sRevisionTableName as varchar(200)
                            set @sRevisionTableName=@pRevisionTableName

                            if @bAllowRevision=1
                				begin
                					if not exists(Select * from sys.tables where name =@sRevisionTableName)
									    begin
                                        if @bTableType=0
										    begin
										        Set @Query= 'CREATE TABLE '+ QUOTENAME(@sRevisionTableName) +' ([iMasterId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,	
											    CONSTRAINT '+ QUOTENAME('PK_'+ @sRevisionTableName)+' PRIMARY KEY CLUSTERED (	[iMasterId] ASC,	[iRevisionId] ASC))'
											        exec (@Query)
										    Set @Query='insert into '+QUOTENAME(@sRevisionTableName)+' (iMasterId,iRevisionId) values(0,0)'
											        exec (@Query)  
										end
										    else if @bTableType=1
										    begin
											    Set @Query= 'CREATE TABLE '+ QUOTENAME(@sRevisionTableName) +' ([iRowIndex] [int] NOT NULL,	[iMasterId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,	
											    CONSTRAINT '+ QUOTENAME('PK_'+ @sRevisionTableName)+' PRIMARY KEY CLUSTERED (	[iMasterId] ASC,	[iRowIndex] ASC,[iRevisionId] ASC))'
											    exec (@Query)
											    Set @Query='insert into '+QUOTENAME(@sRevisionTableName)+' (iRowIndex,iMasterId,iRevisionId) values(0,0,0)'
											    exec (@Query)
                						    end
                                    end
                				end
                            select @iTableId", sTableName, iTabId, (bTabletype ? 1 : 0), (bDefault ? 1 : 0), sRevisionTableName, (bAllowRevision ? 1 : 0));
                // The table and revision names are bound as ANSI string parameters. The scalar
                // result is the identity of the new cCore_MasterTables row, which replaces the ref
                // iTableId returned to the caller.
                dbCmd = m_db.GetSqlStringCommand(sqlString);
                m_db.AddInParameter(dbCmd, "@pTableName", DbType.AnsiString, sTableName);
                m_db.AddInParameter(dbCmd, "@pRevisionTableName", DbType.AnsiString, sRevisionTableName);
                iTableId = Convert.ToInt32(m_db.ExecuteScalar(dbCmd, m_Trans));

                // These are filled by pCore_GetFieldId and then passed into the field-registration
                // batch.
                int iFieldId = 0;
                string sModule = "";
                short iModuleType = 0;

                // pCore_GetFieldId hands back a new field id, the module string and module type
                // for the table, and an error text. The batch re-selects these output parameters
                // as one row so a data reader can pick them up.
                sqlString = string.Format(@"	
                                Declare @iModuleType int,@sModule varchar(6)
                                Declare @iFieldId int
                                Declare @iTableId int
                                Declare @bDefault bit
                                Declare @sErrorMsg varchar(max)
	    						Set @sModule=''
								Set @iModuleType=0
	    						set @iFieldId=0
                                set @iTableId={0}
                                set @bDefault={1}
	    						EXEC	[dbo].[pCore_GetFieldId]
								@iFieldId = @iFieldId OUTPUT,
								@sModule = @sModule OUTPUT,
								@iModuleType=@iModuleType OUTPUT,
								@iTableId = @iTableId,
								@bDefault =@bDefault,
								@sErrorMsg = @sErrorMsg OUTPUT
                                select @iFieldId ,@sModule,@iModuleType,@sErrorMsg ", iTableId, (bDefault ? 1 : 0));

                using (IDataReader iDataReader = m_db.ExecuteReader(CommandType.Text, sqlString))
                {
                    if (iDataReader.Read())
                    {
                        iFieldId = Convert.ToInt32(iDataReader[0]);
                        sModule = Convert.ToString(iDataReader[1]);
                        iModuleType = Convert.ToInt16(iDataReader[2]);
                        // Convert.ToString turns a NULL error column into an empty string, so only
                        // a real message from the procedure makes the next check fail.
                        strErrorMsg = Convert.ToString(iDataReader[3]);
                    }
                }

                // Leaving here returns false after the table row and physical tables were already
                // written in m_Trans; nothing is undone by this method.
                if (strErrorMsg.Length > 0)
                {
                    return false;
                }

                // Registers the iMasterId key column. It adds a cCore_Fields row captioned
                // MasterId with data type 1 and the procedure's module type. It adds a
                // cCore_MasterFields row bound to iTableId that is hidden, read-only, mandatory
                // and marked as an internal standard field. Its variable name is computed by
                // dbo.fCore_GetVariableName from master, table type, table id and module. The
                // module string is passed as the @pModule parameter.
                sqlString = string.Format(@"
                        Declare @iMasterTypeId int
	                        SET @iMasterTypeId={0}
                        Declare @iFieldId int
	                        SET @iFieldId={1}
                        Declare @iTableId int
	                        SET @iTableId={2}
                        Declare @bDefault bit
	                        SET @bDefault={3}
                        Declare @bTableType bit
	                        SET @bTableType={4}
                        Declare @iModuleType int
	                        SET @iModuleType={5}
                        DECLARE @sModule VARCHAR(10)
	                        SET @sModule=@pModule
                         

	
                        insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                        values (@iFieldId,'MasterId',1,@iModuleType)

                        insert into cCore_MasterFields (iFieldId,iTableId,sFieldName,iMaxSize,
                        sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,
                        sRegularExpression,sErrorMessage,iLinkMasterId,sExternalTableName,sExternalValueMember,sExternalDisplayMember,
                        sFilterCondition,sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,bCopyfromParent,bHiddenInGroup,bMandatoryInGroup,
                        bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                        iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iColumnSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)
                        values(@iFieldId,@iTableId,'iMasterId',2,
                        null,0,1,0,0,null,null,
                        null,null,null,null,null,null,
                        null,dbo.fCore_GetVariableName(@iMasterTypeId,@bTableType,@iTableId,@sModule),1,1,1,0,0,1,1,
                        0,1,0,1,1,1,0,0,
                        0,0,0,0,1,1,2,0,0x,null,1)"
                                    , iMasterTypeId, iFieldId, iTableId, (bDefault ? 1 : 0), (bTabletype ? 1 : 0), iModuleType, sModule);

                dbCmd = m_db.GetSqlStringCommand(sqlString);
                m_db.AddInParameter(dbCmd, "@pModule", DbType.AnsiString, sModule);
                // Runs inside m_Trans, so it commits or rolls back together with the table
                // registration.
                m_db.ExecuteNonQuery(dbCmd, m_Trans);

                // Copies the new field into every view of the master. Views are numbered 1..N in a
                // table variable and walked in a while loop. For each view it adds a hidden,
                // read-only, mandatory view-field row captioned MasterId. The new view field's
                // identity then gets one caption per supported language under link type 3, unless
                // one already exists. After the loop, the field itself gets per-language captions
                // under link type 2. A master with zero views skips the loop but still gets the
                // field-level captions.
                sqlString = string.Format(@"
                                    declare @iMasterTypeId int
										set @iMasterTypeId={0}
									declare @iFieldId int
										set @iFieldId={1}
									declare @RowCount int
									declare @iViewFieldId int

									declare @TempViews table (iRow int identity(1,1), iViewId int);
									declare @ViewRowCount int, @iRowLoop int=0
									insert into @TempViews
									select iViewId from cCore_MasterView With (ReadUncommitted)  where iMasterId =@iMasterTypeId
									set @ViewRowCount=@@rowcount
								
									declare @ActualViewId int 
									set @ActualViewId=0
									set @iRowLoop=1
									while @iRowLoop<=@ViewRowCount
									begin
									select @ActualViewId=iViewId from @TempViews where iRow=@iRowLoop

									insert into cCore_MasterViewFields (iViewId,iFieldId,sCaption,
										sDefaultValue,sToolTip,sBannerText,sRegularExpression,sErrorMessage,bReadOnly,bMandatory,bRemoved,bHidden,bHiddenInGroup, bMandatoryInGroup,
										iColumnSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,sBackColor)
										values (@ActualViewId,@iFieldId,'MasterId',null,null,null,null,null,1,1,0,1,1,1,1,1,0,0,0x,'')
										set @RowCount=@RowCount+@@rowcount
									    set @iViewFieldId=@@identity
									
									
										if not exists (select * from cCore_MasterLanguage  With (ReadUncommitted) where iLinkTypeId=3 and iLinkId=@iViewFieldId) 
										begin
											insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
											Select 3,@iViewFieldId,iLanguageId ,'MasterId' from cCore_LanguageSupported With (ReadUncommitted) 
										end
									set @iRowLoop=@iRowLoop+1
									end;
                                    --inserting language Details cCore_MasterLanguage
                                    if not exists (select * from cCore_MasterLanguage With (ReadUncommitted)  where iLinkTypeId=2 and iLinkId=@iFieldId) 
									begin
										insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
										Select 2,@iFieldId,iLanguageId ,'MasterId' from cCore_LanguageSupported With (ReadUncommitted) 
									end

                    ", iMasterTypeId, iFieldId);

                m_db.ExecuteNonQuery(m_Trans, CommandType.Text, sqlString);

                // Detail tables carry a second key column, so iRowIndex is registered the same way
                // as iMasterId, with its own new field id.
                if (bTabletype)
                {
                    sqlString = string.Format(@"	
                                Declare @iModuleType int,@sModule varchar(6)
                                Declare @iFieldId int
                                Declare @iTableId int
                                Declare @bDefault bit
                                Declare @sErrorMsg varchar(max)
	    						Set @sModule=''
								Set @iModuleType=0
	    						set @iFieldId=0
                                set @iTableId={0}
                                set @bDefault={1}
	    						EXEC	[dbo].[pCore_GetFieldId]
								@iFieldId = @iFieldId OUTPUT,
								@sModule = @sModule OUTPUT,
								@iModuleType=@iModuleType OUTPUT,
								@iTableId = @iTableId,
								@bDefault =@bDefault,
								@sErrorMsg = @sErrorMsg OUTPUT
                                select @iFieldId ,@sModule,@iModuleType,@sErrorMsg ", iTableId, (bDefault ? 1 : 0));

                    using (IDataReader iDataReader = m_db.ExecuteReader(CommandType.Text, sqlString))
                    {
                        // Reuses iFieldId, sModule and iModuleType, overwriting the MasterId
                        // values, which are no longer needed at this point.
                        if (iDataReader.Read())
                        {
                            iFieldId = Convert.ToInt32(iDataReader[0]);
                            sModule = Convert.ToString(iDataReader[1]);
                            iModuleType = Convert.ToInt16(iDataReader[2]);
                            strErrorMsg = Convert.ToString(iDataReader[3]);
                        }
                    }

                    // A failure here leaves the MasterId field rows already written in m_Trans
                    // alongside the table registration.
                    if (strErrorMsg.Length > 0)
                    {
                        return false;
                    }

                    // Same field registration as for MasterId, but with caption and field name
                    // iRowIndex.
                    sqlString = string.Format(@"
                        Declare @iMasterTypeId int
	                        SET @iMasterTypeId={0}
                        Declare @iFieldId int
	                        SET @iFieldId={1}
                        Declare @iTableId int
	                        SET @iTableId={2}
                        Declare @bDefault bit
	                        SET @bDefault={3}
                        Declare @bTableType bit
	                        SET @bTableType={4}
                        Declare @iModuleType int
	                        SET @iModuleType={5}
                        DECLARE @sModule VARCHAR(10)
	                        SET @sModule=@pModule
                         

	
                        insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                        values (@iFieldId,'iRowIndex',1,@iModuleType)

                        insert into cCore_MasterFields (iFieldId,iTableId,sFieldName,iMaxSize,
                        sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,
                        sRegularExpression,sErrorMessage,iLinkMasterId,sExternalTableName,sExternalValueMember,sExternalDisplayMember,
                        sFilterCondition,sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,bCopyfromParent,bHiddenInGroup,bMandatoryInGroup,
                        bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                        iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iColumnSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)
                        values(@iFieldId,@iTableId,'iRowIndex',2,
                        null,0,1,0,0,null,null,
                        null,null,null,null,null,null,
                        null,dbo.fCore_GetVariableName(@iMasterTypeId,@bTableType,@iTableId,@sModule),1,1,1,0,0,1,1,
                        0,1,0,1,1,1,0,0,
                        0,0,0,0,1,1,2,0,0x,null,1)"
                                        , iMasterTypeId, iFieldId, iTableId, (bDefault ? 1 : 0), (bTabletype ? 1 : 0), iModuleType, sModule);

                    dbCmd = m_db.GetSqlStringCommand(sqlString);
                    m_db.AddInParameter(dbCmd, "@pModule", DbType.AnsiString, sModule);
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    // Same per-view and per-language loop as for MasterId. Here the view field is
                    // captioned iRowIndex while the language rows use the caption RowIndex.
                    sqlString = string.Format(@"
                                    declare @iMasterTypeId int
										set @iMasterTypeId={0}
									declare @iFieldId int
										set @iFieldId={1}
									declare @RowCount int
									declare @iViewFieldId int

									declare @TempViews table (iRow int identity(1,1), iViewId int);
									declare @ViewRowCount int, @iRowLoop int=0
									insert into @TempViews
									select iViewId from cCore_MasterView With (ReadUncommitted)  where iMasterId =@iMasterTypeId
									set @ViewRowCount=@@rowcount
								
									declare @ActualViewId int 
									set @ActualViewId=0
									set @iRowLoop=1
									while @iRowLoop<=@ViewRowCount
									begin
									select @ActualViewId=iViewId from @TempViews where iRow=@iRowLoop

									insert into cCore_MasterViewFields (iViewId,iFieldId,sCaption,
										sDefaultValue,sToolTip,sBannerText,sRegularExpression,sErrorMessage,bReadOnly,bMandatory,bRemoved,bHidden,bHiddenInGroup, bMandatoryInGroup,
										iColumnSpan,iRowSpan,iCharacterCasing,iTextAlign,biFont,sBackColor)
										values (@ActualViewId,@iFieldId,'iRowIndex',null,null,null,null,null,1,1,0,1,1,1,1,1,0,0,0x,'')
										set @RowCount=@RowCount+@@rowcount
									    set @iViewFieldId=@@identity
									
									
										if not exists (select * from cCore_MasterLanguage With (ReadUncommitted)  where iLinkTypeId=3 and iLinkId=@iViewFieldId) 
										begin
											insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
											Select 3,@iViewFieldId,iLanguageId ,'RowIndex' from cCore_LanguageSupported With (ReadUncommitted) 
										end
									set @iRowLoop=@iRowLoop+1
									end;
                                    --inserting language Details cCore_MasterLanguage
                                    if not exists (select * from cCore_MasterLanguage With (ReadUncommitted)  where iLinkTypeId=2 and iLinkId=@iFieldId) 
									begin
										insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
										Select 2,@iFieldId,iLanguageId ,'RowIndex' from cCore_LanguageSupported With (ReadUncommitted) 
									end

                    ", iMasterTypeId, iFieldId);

                    m_db.ExecuteNonQuery(m_Trans, CommandType.Text, sqlString);
                }
            }
            catch (Exception ex)
            {
                // Any exception is turned into a false return with its message; the transaction is
                // left for the caller to roll back.
                strErrorMsg = ex.Message;
                return false;
            }
            // Reached only when every registration step finished without an error message.
            return true;
        }

        /// <summary>
        /// Create MasterTab
        /// </summary> 
        /// <param name="sTabCaption">Tab Caption</param>
        /// <param name="sTabName">Tab Name</param>
        /// <param name="sAlias">Alias</param>
        /// <param name="objTabType">Tab Type</param>
        /// <param name="iLinkIdforTreeType">iLinkIdforTreeType</param>
        /// <param name="sTabFieldName">sTabFieldName</param>
        /// <param name="sTabFieldCaption">sTabFieldCaption</param>
        /// <param name="iMasterTypeId">Master Type Id</param>
        /// <returns>tabid</returns>
        public int CreateMasterTabNew(string sTabCaption, string sTabName, string sAlias, TabType objTabType,
                                    int iLinkIdforTreeType, string sTabFieldName,
                                    string sTabFieldCaption, Int32 iMasterTypeId, Int32 iCompanyId,
                                    ref string strErrorMsg)
        {

            // The database is obtained lazily for iCompanyId only when m_db is still null; an
            // already set m_db is reused and iCompanyId is then ignored.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }

            DbCommand dbCmd = null;
            int iTabid = 0;
            // The connection and the transaction below are stored in shared fields. The using
            // block disposes the connection even on an early return.
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // All inserts below run under this one ReadUncommitted transaction, so a
                    // failure at any step removes the tab, its captions and its security rows
                    // together.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // An empty tab name is derived from the caption by trimming and turning spaces
                    // into underscores. Example: " Bank Info " becomes "Bank_Info".
                    if (sTabName.Length == 0)
                    {
                        sTabName = sTabCaption.Trim().Replace(' ', '_');
                    }

                    //check Tabname
                    bool bNameExists = CheckTabExist(sTabName, iMasterTypeId);

                    // A duplicate name returns 0 before any insert; the open transaction is never
                    // committed and the finally block closes the connection.
                    if (bNameExists)
                    {
                        strErrorMsg = string.Format("TabName '{0}' already exist.....", sTabCaption);
                        return 0;
                    }


                    //check field name exist
                    if ((objTabType == TabType.TreeType) && CheckFieldNameExistforTreeTab(sTabFieldName))
                    {
                        strErrorMsg = string.Format("Field Name '{0}' already exist.....", sTabFieldName);
                        return 0;
                    }

                    // The sequence value from GetTabMaxSequence is stored unchanged as the new
                    // tab's iTabSequence.
                    int iSequence = GetTabMaxSequence(iMasterTypeId);

                    // Name and caption go in as parameters, while master id, tab type (as its
                    // integer value) and sequence are formatted into the text. The trailing select
                    // @@identity returns the new iTabId through ExecuteScalar.
                    string sqlString = string.Format(@"Insert into cCore_MasterTabs (sTabName,sCaption, iMasterId,iTabType,iTabSequence)
					values (@sTabName,@sTabCaption,{2},{3},{4}); select @@identity",
                                                    sTabName, sTabCaption, iMasterTypeId, (int)objTabType, iSequence);
                    dbCmd = m_db.GetSqlStringCommand(sqlString);
                    m_db.AddInParameter(dbCmd, "@sTabName", DbType.String, sTabName);
                    m_db.AddInParameter(dbCmd, "@sTabCaption", DbType.String, sTabCaption);

                    //insert into mastertabs and get tabid
                    iTabid = Convert.ToInt32(m_db.ExecuteScalar(dbCmd, m_Trans));

                    //save fields Tabname in Other languages
                    sqlString = string.Format(@"insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                		select 4,{0},iLanguageId ,@sTabCaption
                		from cCore_LanguageSupported With (ReadUncommitted)  where bDefault=1;
                		insert into cCore_MasterLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                		select 4,{0},iLanguageId ,@sAlias from cCore_LanguageSupported With (ReadUncommitted)  where bDefault=0",
                            iTabid);

                    // Captions use link type 4 for tabs. The default language gets the caption and
                    // every other supported language gets the alias.
                    dbCmd = m_db.GetSqlStringCommand(sqlString);
                    m_db.AddInParameter(dbCmd, "@sTabCaption", DbType.String, sTabCaption);
                    // An empty alias falls back to the caption, so all languages then show the
                    // same text.
                    m_db.AddInParameter(dbCmd, "@sAlias", DbType.String, ((sAlias.Length != 0) ? sAlias : sTabCaption));
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    // Creates a security action whose id is the tab id plus 10000; for example,
                    // tab 25 becomes action 10025, named by the caption with spaces removed. The
                    // rows come from type-0 menu entries whose iTypeId is this master. Each menu
                    // is then linked to that action in mSec_MenuSpecificRights. Both inserts skip
                    // ids already present, and nothing is added if the master has no such menu
                    // entry.
                    sqlString = string.Format(@"insert into mSec_Actions
						Select distinct iTabId+10000 iActionId, replace(sCaption ,' ','') sAction,sCaption from mCore_Menu with (Readuncommitted)
						inner join cCore_MasterTabs with (Readuncommitted)  on mCore_Menu.iTypeId=cCore_MasterTabs.iMasterId
						where iType=0 and iTypeId={1}  and cCore_MasterTabs.iTabId={0}
						and iTabId+10000 not in(Select iActionId from mSec_Actions with (Readuncommitted))

						insert into mSec_MenuSpecificRights
						Select mCore_Menu.iMenuId, iTabId+10000 iActionId from mCore_Menu with (Readuncommitted)
						inner join cCore_MasterTabs with (Readuncommitted) on mCore_Menu.iTypeId=cCore_MasterTabs.iMasterId
						where iType=0 and iTypeId={1}  and cCore_MasterTabs.iTabId={0}
						and iTabId+10000 not in(Select iActionId from mSec_MenuSpecificRights with (Readuncommitted))",
                            iTabid, iMasterTypeId);

                    dbCmd = m_db.GetSqlStringCommand(sqlString);
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    // Commit happens only after the tab, captions and security rows were all
                    // written.
                    if (m_Trans != null)
                    {
                        m_Trans.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // On any exception, the message is returned and the transaction rolled back
                    // only while it is still bound to a connection; 0 signals failure to the
                    // caller.
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    // Runs on success, failure and early returns alike, closing the last command's
                    // connection and then the shared connection if still open.
                    if (dbCmd != null && dbCmd.Connection.State == ConnectionState.Open)
                    {
                        dbCmd.Connection.Close();
                    }
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
            // The new tab id after a commit; every failure path has already returned 0.
            return iTabid;
        }
    }
}

/*
 * Maintains form customization metadata and the per-form revision tables in the company database.
 * All work goes through the shared m_db database object, and UpdateField and UpdateFormInfo also
 * use the shared m_dbCon connection and m_Trans transaction fields. UpdateRevisionFlag first makes
 * sure a form's main table carries the four revision fields. It then runs one T-SQL batch that
 * creates or extends an "sr"-prefixed table for every table of the form when revision is allowed,
 * or drops those tables when it is not. UpdateField rewrites one field's settings, keeps the
 * matching revision column's type in step, and then replaces the field's increment rows and filter
 * criteria (through SaveFilterCriteria) and attaches maps, rules and external modules in the same
 * transaction. UpdateFormInfo applies form-level unique constraints, rules, external modules,
 * trigger mappings and tab order, and GetFormName builds the table name used for data type 21
 * fields.
 */
#region ***  Namespaces  ***

using System;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;

#endregion

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        /// <summary>
        /// Brings the revision structures of form iFormTypeID in line with its bAllowRevision flag.
        /// New fields are created through SaveField with iCompanyId, and the schema batch at the
        /// end does the table work. Any exception ends the method with false and puts the exception
        /// text in strError.
        /// </summary>
        public bool UpdateRevisionFlag(int iFormTypeID, int iCompanyId, ref string strError)
        {
            try
            {
                int iTableCount = 0;
                string strQuery;
                // Counts the fields named iRevisionId on the form's tab tables. Zero means the
                // revision fields have not been added yet, which enables the block that adds them
                // below.
                strQuery = string.Format(@" Select Count(*) from cCore_FormFields  
           inner join cCore_FormTables on cCore_FormFields.iTableId = cCore_FormTables.iTableId
           inner join cCore_FormTabs on cCore_FormTables.iTabId = cCore_FormTabs.iTabId
           where sFieldName = 'iRevisionId' and iFormId = {0}", iFormTypeID);
                DbCommand DummyCmd = m_db.GetSqlStringCommand(strQuery);
               
                int iRevisionIdieldCount = Convert.ToInt16(m_db.ExecuteScalar(DummyCmd));
                // A missing or NULL bAllowRevision is read as 0. With 0, the schema batch drops
                // revision tables instead of creating them.
                strQuery = string.Format(@" Select isnull(bAllowRevision,0)bAllowRevision  
                      from cCore_FormDef with (Readuncommitted)
                      where iFormTypeId ={0}", iFormTypeID);

                DummyCmd = m_db.GetSqlStringCommand(strQuery);
                int bAllowRevisionFlag = Convert.ToInt16(m_db.ExecuteScalar(DummyCmd));

                // objAddField carries the form, table and field details for each SaveField call.
                // TableId and TableName are filled once from the main-table query and reused for
                // all four fields.
                AddFormField objAddField = new AddFormField();
                objAddField.FormTypeId = iFormTypeID;
                
                // Runs only once per form. After iRevisionId has been saved, the count query above
                // finds it, so this block and its data backfill are skipped on later calls.
                if (iRevisionIdieldCount == 0)
                {
                    // Lists the form's main tables ordered by iTableType. The loop overwrites
                    // TableId and TableName on every row, so the row with the highest iTableType
                    // is the one used; with no rows, objAddField keeps the values it had after
                    // construction.
                    strQuery = string.Format(@"Select iTableId,sTableName  
                       from cCore_FormTables
        inner join cCore_FormTabs on cCore_FormTables.iTabId = cCore_FormTabs.iTabId
        where iFormId ={0}  and bMainTable = 1 order by iTableType", iFormTypeID);
                    DummyCmd = m_db.GetSqlStringCommand(strQuery);
                    IDataReader dr;
                    dr = m_db.ExecuteReader(DummyCmd);
                    while (dr.Read())
                    {
                        objAddField.TableId = Convert.ToInt32(dr["iTableId"]);
                        objAddField.TableName = dr["sTableName"].ToString();
                    }
                    dr.Close();

                    // First of four fields: iRevisionId, data type 1, hidden and marked as an
                    // internal standard field. The same objFields instance is edited and saved
                    // again for each following field, so every property that differs must be set
                    // again before each SaveField call.
                    FormFields objFields = new FormFields();
                    objFields.TableId = objAddField.TableId;
                    objFields.FieldId = 0;
                    objFields.FieldCaption = "Revision Id";
                    objFields.FieldName = "iRevisionId";
                    objFields.DataTypeId = 1;
                    objFields.IsDefault = true;
                    objFields.MaxVal = 0;
                    objFields.DefaultValue = "";
                    objFields.DisplayControlId = 0;
                    objFields.IsHidden = true;
                    objFields.InternalStdField = true;
                    objAddField.FieldsDetails = objFields;
                    Boolean ret = SaveField(ref objAddField, ref strError, iCompanyId);
                    // Stops at the first save that leaves text in strError, so the remaining
                    // revision fields are not attempted and the method returns false.
                    if (strError.Trim().Length > 0)
                    {
                        return false;
                    }
                    // iRevisionDate uses data type 4 with display control 5. It is the only one of
                    // the four fields left visible and not marked as an internal standard field.
                    objFields.FieldCaption = "Revision Date";
                    objFields.TableId = objAddField.TableId;
                    objFields.FieldId = 0;
                    objFields.FieldName = "iRevisionDate";
                    objFields.DataTypeId = 4;
                    objFields.IsDefault = true;
                    objFields.MaxVal = 0;
                    objFields.DefaultValue = "";
                    objFields.DisplayControlId = 5;
                    objFields.IsHidden = false;
                    objFields.InternalStdField = false;
                    ret = SaveField(ref objAddField, ref strError, iCompanyId);
                    if (strError.Trim().Length > 0)
                    {
                        return false;
                    }
                    // iRevisedOn uses data type 3, which the revision script maps to bigint. That
                    // matches the bigint iCreatedDate column the script adds to main revision
                    // tables, and the backfill below copies iCreatedDate into it.
                    objFields.FieldCaption = "Revision On";
                    objFields.TableId = objAddField.TableId;
                    objFields.FieldId = 0;
                    objFields.FieldName = "iRevisedOn";
                    objFields.DataTypeId = 3;
                    objFields.IsDefault = true;
                    objFields.MaxVal = 0;
                    objFields.DefaultValue = "";
                    objFields.DisplayControlId = 0;
                    objFields.IsHidden = true;
                    objFields.InternalStdField = true;
                    objAddField.FieldsDetails = objFields;
                    ret = SaveField(ref objAddField, ref strError, iCompanyId);
                    if (strError.Trim().Length > 0)
                    {
                        return false;
                    }
                    // iRevisedBy uses data type 14 and is linked to mSec_Users, storing iUserId
                    // and displaying sLoginName. The external-table settings are set only here, on
                    // the last of the four fields.
                    objFields.FieldCaption = "Revised By";
                    objFields.TableId = objAddField.TableId;
                    objFields.FieldId = 0;
                    objFields.FieldName = "iRevisedBy";
                    objFields.DataTypeId = 14;
                    objFields.IsDefault = true;
                    objFields.MaxVal = 0;
                    objFields.DefaultValue = "";
                    objFields.DisplayControlId = 0;
                    objFields.ExternalTableName = "mSec_Users";
                    objFields.ValueMember = "iUserId";
                    objFields.DisplayMenmber = "sLoginName";
                    objFields.IsHidden = true;
                    objFields.InternalStdField = true;
                    objAddField.FieldsDetails = objFields;
                    ret = SaveField(ref objAddField, ref strError, iCompanyId);
                    if (strError.Trim().Length > 0)
                    {
                        return false;
                    }
                    // Backfills every existing row of the main table, since the UPDATE has no
                    // WHERE clause. Each row gets revision 0, a revision date derived from
                    // iCreatedDate through dbo.fCore_IntToDateTime and dbo.DateToInt, and
                    // revised-on and revised-by values copied from the creation columns.
                    string sUpdateQuery = string.Format("Update {0} Set iRevisionId=0, iRevisionDate=  dbo.DateToInt(dbo.fCore_IntToDateTime(iCreatedDate)), iRevisedOn=iCreatedDate, iRevisedBy=iCreatedBy",
                          objAddField.TableName);
                    // The backfill runs only after all four SaveField calls succeeded, because it
                    // writes to the columns those calls create on the main table.
                    m_db.ExecuteNonQuery(DummyCmd = m_db.GetSqlStringCommand(sUpdateQuery), m_Trans);
                }
                // Builds one T-SQL batch that walks all tables of the form, with the form id in
                // {0} and the allow-revision flag in {1}. @Tables numbers the tables from 1
                // through its identity column, main tables first. Each revision table is named by
                // dropping the first character of sTableName and prefixing 'sr', so tCore_Orders
                // becomes srCore_Orders. When revision is allowed, a missing revision table is
                // created keyed on iFormId plus iRevisionId for iTableType 0 and 2, with iRowIndex
                // added for type 1. A main revision table also gets the audit columns iAuthStatus
                // through iSequenceNo when it has no iAuthStatus column.
                strQuery = string.Format(@" declare @Tables table (Id int identity(1,1),iTableId int,  sRevisionTableName varchar(100),iTableType int,bMainTable bit)  
                      declare @iTableId int  
                      declare @sRevisionTableName varchar(100)  
                      declare @sTableName varchar(100)  
                      declare @iTableType int  
                      declare @bMainTable bit  
                      declare @iTableLoop int   
                      declare @iTableRowCount int  
                      declare @iFieldLoop int   
                      declare @iFieldRowCount int  
                      declare @iDataTypeId int  
                      declare @sFieldName varchar(100)  
                      declare @iMaxSize int  
                      declare @Query varchar(1000)  
                      declare @bAllowRevision bit  
                      declare @iFieldId int  

                        --set @iFormTypeId={0}
                        set @bAllowRevision={1}

                      insert into @Tables (iTableId, sRevisionTableName,iTableType,bMainTable )  
                      Select iTableId, 'sr'+substring(sTableName,2,len(sTableName)) sRevisionTableName , iTableType ,bMainTable from cCore_FormTables  
                      inner join cCore_FormTabs on cCore_FormTables.iTabId= cCore_FormTabs.iTabId  
                      where iFormId={0} order by bMainTable desc,iTableType   
                      set @iTableRowCount=@@ROWCOUNT  
                      set @iTableLoop=1  
                      declare @Fields table (Id int, sFieldName varchar(100), iDataTypeId int, iMaxSize int)  
                      while @iTableLoop<= @iTableRowCount  
                      begin  
                       Select @iTableId=iTableId, @sRevisionTableName=sRevisionTableName, @iTableType=iTableType,@bMainTable=bMainTable from @Tables where Id=@iTableLoop  
                       if @bAllowRevision=1                         begin  
                        insert into @Fields(Id, sFieldName , iDataTypeId,iMaxSize)  
                        Select ROW_NUMBER() OVER(ORDER BY cCore_FormFields.iFieldId asc) AS Row,sFieldName  , iDataTypeId,iMaxSize  
                        from cCore_FormFields  
                        inner join cCore_Fields on cCore_FormFields.iFieldId=cCore_Fields.iFieldId  
                        where iTableId=@iTableId and sFieldName not in('iFormId','iRowIndex')  
                        set @iFieldRowCount=@@rowCount  
                        set @iFieldLoop=1  
           
         IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(@sRevisionTableName) AND type in (N'U'))  
                        begin  
                       
          if @iTableType=0  
          begin  
          Set @Query= 'CREATE TABLE '+ @sRevisionTableName +' ([iFormId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,   
           CONSTRAINT PK_'+ @sRevisionTableName+' PRIMARY KEY CLUSTERED ( [iFormId] ASC, [iRevisionId] ASC))'  
           exec (@Query)  
           ---Set @Query='insert into '+@sRevisionTableName+' (iFormId,iRevisionId) values(0,0)'  
           ----print @Query  
           ----exec (@Query)   --  
            end  
          else if @iTableType=1  
          begin  
          --set @sTableName=@sTableName+'_Details'  
           Set @Query= 'CREATE TABLE '+ @sRevisionTableName +' ([iRowIndex] [int] NOT NULL, [iFormId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,   
           CONSTRAINT PK_'+ @sRevisionTableName+' PRIMARY KEY CLUSTERED ( [iFormId] ASC, [iRowIndex] ASC,[iRevisionId] ASC))'  
           ---print @Query  
           exec (@Query)  
           --Set @Query='insert into '+@sRevisionTableName+' (iRowIndex,iMasterId,iRevisionId) values(0,0,0)'  
           --exec (@Query)  
          end  
            else if @iTableType=2  
            begin
             Set @Query= 'CREATE TABLE '+ @sRevisionTableName +' ([iFormId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,   
            CONSTRAINT PK_'+ @sRevisionTableName+' PRIMARY KEY CLUSTERED ( [iFormId] ASC, [iRevisionId] ASC))'  
            exec (@Query)  
           ---Set @Query='insert into '+@sRevisionTableName+' (iFormId,iRevisionId) values(0,0)'  
           ----print @Query  
           ----exec (@Query)   --  
            end
          if(@bMainTable= 1)  
          begin  
           if not exists (Select name from sys.columns where object_id = (select object_id from sys.tables where name = ''+@sRevisionTableName+'') And name = 'iAuthStatus')  
            Begin   
             set @Query=''  
             set @Query='alter table '+@sRevisionTableName+' add iAuthStatus tinyint default(0),iCreatedBy int, iModifiedBy int, iCreatedDate bigint, iModifiedDate bigint,iSequenceNo int '  
             exec (@Query)  
            End  
          end  
                                      
                        end  
                        while @iFieldLoop<=@iFieldRowCount  
                        begin  
                         Select @iDataTypeId=iDataTypeId, @sFieldName=sFieldName,@iMaxSize=iMaxSize from @Fields where Id=@iFieldLoop  
                          
                         declare @DataType varchar(20)  
                         if @iDataTypeId in (0,8)  
                         begin  
                          set @DataType = ' nvarchar(' + cast(@iMaxSize as varchar(5))  +') '  
                         end  
                         else if @iDataTypeId in (4,5,1,9,12,14)  
                         begin  
                          set @DataType = ' int '  
                         end  
                         else if @iDataTypeId in (2)  
                         begin  
                          set @DataType = ' bit '  
                         end  
                         else if @iDataTypeId in (3,13)  
                         begin  
                          set @DataType = ' bigint '--datatime  
                         end  
                         else if @iDataTypeId in (6)  
                         begin  
                          set @DataType = ' [decimal] (28, '+ cast(@iMaxSize as varchar(2))  +') '  
                         end  
                         else if @iDataTypeId in (7,10)  
                         begin  
                          set @DataType = ' varbinary(max) '  
                         end  
                         else if @iDataTypeId in (11)  
                         begin  
                          set @DataType = ' timestamp '  
                         end  
                         else if @iDataTypeId in (15)  
                         begin  
                          set @DataType = ' smallint '  
                         end   
                         else if @iDataTypeId in (16)  
                         begin  
                          set @DataType = ' tinyint '  
                         end   
                                      
                                     if not exists (Select name from sys.columns where object_id = (select object_id from sys.tables where name = @sRevisionTableName) And name = @sFieldName)  
          Begin   
           Set @Query =' Alter table '+ @sRevisionTableName +' Add  '+ @sFieldName+' '+@DataType +' null '  
           exec (@Query)    
                         end  
                         set @iFieldLoop=@iFieldLoop+1  
                        end  
 
                        delete from @Fields   
                       end  
                       else  
                       begin  
                        IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N''+@sRevisionTableName+'') AND type in (N'U'))  
                        begin  
                         set @Query='DROP TABLE '+@sRevisionTableName  
                         exec(@Query)  
                        end  
                          
                       end 
                       set @iTableLoop=@iTableLoop+1  
                      end 

", iFormTypeID, bAllowRevisionFlag);
                // Inside the batch, each form field except iFormId and iRowIndex becomes a
                // nullable revision column if that column does not exist yet. Existing columns are
                // left unchanged. Types follow iDataTypeId: for example, 0 or 8 with size 50 gives
                // nvarchar(50), and 6 with size 4 gives decimal(28,4). @Fields is emptied after
                // each table because ROW_NUMBER restarts at 1 for every table. With revision
                // disabled, each existing revision table is dropped instead.
                DummyCmd = m_db.GetSqlStringCommand(strQuery);

                // The result rests only on the affected-row count the batch reports: a count above
                // zero returns true, and zero returns false.
                iTableCount = m_db.ExecuteNonQuery(DummyCmd);
                if (iTableCount > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Exceptions from SaveField, the backfill or the schema batch all end here, with
                // the message in strError and a false result.
                strError = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Update a Field into a table.
        /// </summary>
        /// <param name="objField">FormFields Structure.</param>
        /// <param name="strErrorMsg">Error String.</param>
        /// <param name="iCompanyId">Current Company Id.</param>
        /// <returns>Integer 1: Success, 0: Failure.</returns>
        public int UpdateField(FormFields objField, ref string strErrorMsg, int iLanguageId, int iAltLanguageId, int iCompanyId, ExModType objExModType = ExModType.Forms)
        {
            // m_db is created for iCompanyId on first use and then kept in the shared field, so
            // later calls on the same instance reuse it. m_dbCon and m_Trans are also shared
            // fields, and SaveFilterCriteria uses m_Trans directly.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            // The connection is stored in m_dbCon as well as in the using variable, so the finally
            // block can check its state. Every return inside the try passes through that finally
            // block.
            using (DbConnection dbCon = this.m_dbCon = this.m_db.CreateConnection())
            {
                try
                {
                    this.m_dbCon.Open();
                    // Writes below that pass m_Trans run at ReadUncommitted isolation. The field
                    // update, increment rows and filter criteria commit or roll back together.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (objField.DataTypeId == Convert.ToInt32(MasterDataType.Master))
                    {
                        MasterGeneration objMastergen = new MasterGeneration(iCompanyId);
                        string strMasterName = objMastergen.GetMasterName(objField.linkMasterID, iCompanyId, ref strErrorMsg);
                        strErrorMsg = "";
                    }
                    // Data type 21 links the field to another form. The linked form's table name
                    // from GetFormName, such as sX_Y for module X and form Y, replaces
                    // ExternalTableName before it is written, and an error from GetFormName ends
                    // the method with 0.
                    if (objField.DataTypeId == 21)
                    {
                        string strErr = "";
                        string sMasterName = GetFormName(objField.LinkTypeId, iCompanyId, ref strErr);
                        if (strErr.Length > 0||sMasterName.Length<0)
                        {
                            return 0;
                        }
                        objField.ExternalTableName = sMasterName;
                    }
                    // Numeric and flag values are formatted into the text: {0} is FieldId, {1}
                    // MaxSize, {39} DataTypeId, and booleans become 1 or 0. Arguments 2, 7–10,
                    // 12–15, 35, 38, 46 and 48 are not referenced in the text; those values are
                    // sent as @ parameters instead. bMergeField, bMassUpdate and
                    // bIncludeInQuickCreate ({25}–{27}) are always written as 0.
                    string strQuery = string.Format(@"Declare @RowCount int
declare @iFormTypeId int
declare @iTableId int
Declare @Query varchar(max)
declare @bMainTable bit
declare @bAllowRevision bit
declare @sRevisionTableName varchar(100)
 declare @sFieldName varchar(100) 
declare @iDataTypeId int 
declare @iMaxSize int
set @iMaxSize={1}
set @iDataTypeId={39} 

  declare @DataType varchar(20) 
   if @iDataTypeId in (0,8)  
                            begin  
                                set @DataType = ' nvarchar(' + cast(@iMaxSize as varchar(15))  +') '  
                            end  
                            else if @iDataTypeId in (1,4,5,9,12,14,17,18,19)  
                            begin  
                                set @DataType = ' int '  
                            end  
                            else if @iDataTypeId in (2)  
                            begin  
                                set @DataType = ' bit '  
                            end  
                            else if @iDataTypeId in (3,13)  
                            begin  
                                set @DataType = ' bigint ' 
                            end  
                            else if @iDataTypeId in (6)  
                            begin  
                                set @DataType = ' [decimal] (28, '+ cast(@iMaxSize as varchar(15))  +') '  
                            end  
                            else if @iDataTypeId in (7,10)  
                            begin  
                                set @DataType = ' varbinary(max) '  
                            end  
                            else if @iDataTypeId in (11)  
                            begin  
                                set @DataType = ' timestamp '  
                            end 
 select @iFormTypeId=iFormId, @bMainTable=bMainTable,@iTableId=iTableId from vmuCore_FormFields where iFieldId={0}              
       Select @bAllowRevision=bAllowRevision  
       FROM         dbo.cCore_FormDef  With (ReadUnCommitted)    where iFormTypeId=@iFormTypeId 

select @sRevisionTableName='sr'+SUBSTRING(sTableName,2,len(sTableName)), @sFieldName=dbo.cCore_FormFields.sFieldName from dbo.cCore_FormFields INNER JOIN  
              dbo.cCore_FormTables ON dbo.cCore_FormFields.iTableId = dbo.cCore_FormTables.iTableId  
       WHERE     (dbo.cCore_FormFields.iFieldId = {0})  

                            update cCore_FormFields set iMaxSize={1},sDefaultValue=@sDefaultValue,
		                    iDisplayControlType={3},bDefault={4},dMinimumValue={5},dMaximumValue={6},sToolTip=@sToolTip,
		                    sBannerText=@sBannerText,sRegularExpression=@sRegularExpression,sErrorMessage=@sErrorMessage,iLinkTypeId={11},
		                    sExternalTableName=@sExternalTableName,sExternalValueMember=@sExternalValueMember,sExternalDisplayMember=@sExternalDisplayMember,
		                    sMandatoryFields=@sMandatoryFields,iFieldOrder={16},bHidden={17},
		                    bReadOnly={18},bMandatory={19},bMandatoryinRevision={20},bInformationField={21},
		                    bSpellCheck={22},bAuditTrial={23},bNotAvailableForReports={24},
		                    bMergeField={25},bMassUpdate={26},bIncludeInQuickCreate={27},bCannotBeExported={28},
		                    bCannotBeImported={29},iBehaviour={30},bWordWrap={31},iScrollBar={32},
		                    iCharacterCasing={33},iTextAlign={34},biFont=@biFont,sBackColor=@sBackColor,
		                    bExternalModuleAttached={36},bRuleAttached={37}	, iLinkType = {40},	
                            bSendAlert={41},iNoOfDays={42},iRecurrenceType={43},iAlertType={44},iTemplateId={45},sFormula=@sFormula,
                            iUserOrRoleSelectionFlag={47},sUserOrRoleId=@sUserOrRoleId                 
                            where iFieldId={0}
                            update cCore_Fields set sCaption=@sCaption,iDataTypeId={39}
                            where iFieldId={0}
                            Set @RowCount = @@RowCount

if @bAllowRevision=1 and @bMainTable=0  
        begin  
         Set @Query =' Alter table '+ @sRevisionTableName +' Alter Column '+ @sFieldName +' '+@DataType  
                 --set @sErrorMsg=@sErrorMsg+' 5 '+@Query  
                                    exec( @Query) 
end
                            Select @RowCount",
                        objField.FieldId, objField.MaxSize, objField.DefaultValue,
                        objField.DisplayControlId, (objField.IsDefault ? 1 : 0), objField.MinVal, objField.MaxVal, objField.ToolTip, objField.BannerText, objField.RegularExpression, objField.ErrorMessage, objField.LinkTypeId,
                        objField.ExternalTableName, objField.ValueMember, objField.DisplayMenmber, objField.MandatoryFields, objField.FieldOrder, (objField.IsHidden ? 1:0),
                        (objField.ReadOnly ? 1 : 0), (objField.IsMandatory ? 1 : 0), (objField.MandatoryRevision ? 1 : 0), (objField.InformationField ? 1 : 0), (objField.SpellCheck ? 1 : 0),
                        (objField.AuditTrial ? 1 : 0), (objField.NotAvailableForReports ? 1 : 0), (0), (0), (0), (objField.CannotBeExported ? 1 : 0),
                        (objField.CannotBeImported ? 1 : 0), (objField.Behaviour), (objField.WordWrap ? 1 : 0), (objField.ScrollBar),
                        (objField.CharacterCasing), (objField.TextAlign), objField.BackColor, (objField.ExternalModuleAttachedOnField ? 1 : 0), (objField.RuleAttachedOnField ? 1 : 0),objField.FieldCaption,objField.DataTypeId,
                        objField.LinkType, (objField.SendDateAlert ? 1 : 0), objField.NoOfDays, objField.AlertRecurrenceType, objField.AlertType, objField.TemplateId, (objField.sFormula == null) ? null : objField.sFormula, objField.UserOrRoleSelectionFlag, (objField.UserOrRoleIdVals == null) ? null : objField.UserOrRoleIdVals);
                    // The batch looks up the field's form, main-table flag and revision table
                    // name, updates cCore_FormFields and then cCore_Fields, and selects the
                    // @@RowCount of the cCore_Fields update as its result. When bAllowRevision is
                    // 1 and the field's table is not a main table, it also alters the revision
                    // column to the type mapped from DataTypeId, for example 1 to int or 3 to
                    // bigint.
                    dbCmd = m_db.GetSqlStringCommand(strQuery);
                    // A timeout of 0 removes the command time limit for this batch.
                    dbCmd.CommandTimeout = 0;
                    // Text values go in through the ?? fallback, so each string parameter is an
                    // empty string when its value is null. @biFont carries objField.Font as given.
                    m_db.AddInParameter(dbCmd,
                        "@biFont", DbType.Binary, objField.Font);
                    m_db.AddInParameter(dbCmd, "@sDefaultValue", DbType.String, objField.DefaultValue ?? "");
                    m_db.AddInParameter(dbCmd, "@sToolTip", DbType.String, Convert.ToString(objField.ToolTip) ?? "");
                    m_db.AddInParameter(dbCmd, "@sBannerText", DbType.String, Convert.ToString(objField.BannerText) ?? "");
                    m_db.AddInParameter(dbCmd, "@sRegularExpression", DbType.String, Convert.ToString(objField.RegularExpression) ?? "");
                    m_db.AddInParameter(dbCmd, "@sErrorMessage", DbType.String, Convert.ToString(objField.ErrorMessage) ?? "");
                    m_db.AddInParameter(dbCmd, "@sExternalTableName", DbType.String, objField.ExternalTableName ?? "");
                    m_db.AddInParameter(dbCmd, "@sExternalValueMember", DbType.String, objField.ValueMember ?? "");
                    m_db.AddInParameter(dbCmd, "@sExternalDisplayMember", DbType.String, objField.DisplayMenmber ?? "");
                    m_db.AddInParameter(dbCmd, "@sMandatoryFields", DbType.String, Convert.ToString(objField.MandatoryFields) ?? "");
                    m_db.AddInParameter(dbCmd, "@sBackColor", DbType.String, Convert.ToString(objField.BackColor) ?? "");
                    m_db.AddInParameter(dbCmd, "@sFormula", DbType.String, Convert.ToString(objField.sFormula) ?? "");
                    m_db.AddInParameter(dbCmd, "@sUserOrRoleId", DbType.String, Convert.ToString(objField.UserOrRoleIdVals) ?? "");
                    m_db.AddInParameter(dbCmd, "@sCaption", DbType.String, objField.FieldCaption ?? "");
                    // iRetVal is the row count selected at the end of the batch. A value of 0
                    // means no cCore_Fields row matched FieldId, and the else branch then rolls
                    // back and returns 0.
                    int iRetVal = Convert.ToInt32(m_db.ExecuteScalar(dbCmd, m_Trans));
                    if (iRetVal > 0)
                    {
                        // For Behaviour 5 the field's increment definition is replaced. All
                        // existing cCore_FormFieldsIncrement rows for the field are deleted, then
                        // one row is inserted per FieldIncrement entry in array order, so a null
                        // or empty array leaves the field with no increment rows.
                        if (objField.Behaviour==5)
                        {
                            try
                            {
                                DbCommand delFieldCMd;
                                DbCommand fieldIncCmd;

                                string strDelQuery = string.Format("DELETE FROM cCore_FormFieldsIncrement WHERE iFieldId={0}", objField.FieldId);

                                delFieldCMd = m_db.GetSqlStringCommand(strDelQuery);
                                m_db.ExecuteNonQuery(delFieldCMd, m_Trans);

                                if (objField.FieldIncrement != null && objField.FieldIncrement.Length > 0)
                                {
                                    for (int iInc = 0; iInc < objField.FieldIncrement.Length; iInc++)
                                    {
                                        string strFldInc = @" INSERT INTO cCore_FormFieldsIncrement (iFieldId,iSeq,iType,iTypeID,sValue,iStartPos,iNumChars) VALUES (@iFieldId,@iSeq,@iType,@iTypeID,@sValue,@iStartPos,@iNumChars)  ";
                                        fieldIncCmd = m_db.GetSqlStringCommand(strFldInc);
                                        m_db.AddInParameter(fieldIncCmd, "@iFieldId", DbType.Int32, objField.FieldId);
                                        // Sequence, Type, StartPosition and NumberOfChars are sent
                                        // as DbType.Byte, so their values must fit in 0–255.
                                        m_db.AddInParameter(fieldIncCmd, "@iSeq", DbType.Byte, objField.FieldIncrement[iInc].Sequence);
                                        m_db.AddInParameter(fieldIncCmd, "@iType", DbType.Byte, objField.FieldIncrement[iInc].Type);
                                        m_db.AddInParameter(fieldIncCmd, "@iTypeID", DbType.Int32, objField.FieldIncrement[iInc].TypeID);
                                        m_db.AddInParameter(fieldIncCmd, "@sValue", DbType.String, objField.FieldIncrement[iInc].Value);
                                        m_db.AddInParameter(fieldIncCmd, "@iStartPos", DbType.Byte, objField.FieldIncrement[iInc].StartPosition);
                                        m_db.AddInParameter(fieldIncCmd, "@iNumChars", DbType.Byte, objField.FieldIncrement[iInc].NumberOfChars);
                                        int RetVal = m_db.ExecuteNonQuery(fieldIncCmd, m_Trans);
                                        // An increment insert that affects no row ends the method
                                        // with 0.
                                        if (RetVal <= 0)
                                        {
                                            return 0;
                                        }
                                    }
                                }
                            }
                            catch (Exception rettEx)
                            {
                                // Any error while replacing increment rows is reported through
                                // strErrorMsg and ends the method with 0.
                                strErrorMsg = rettEx.Message;
                                return 0;
                            }
                        }
                        // Any text in strErrorMsg at this point, including text the caller passed
                        // in, ends the method with 0.
                        if (strErrorMsg.Trim().Length > 0)
                        {
                            return 0;
                        }
                        // SaveFilterCriteria receives m_Trans by reference, so its delete and
                        // inserts run inside this transaction. A false result rolls everything
                        // back.
                        if (!SaveFilterCriteria(objField.FilterCriteria, objField.FieldId, ref strErrorMsg, ref m_Trans))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }
                        // Field maps are added only when FieldMap is non-null and non-empty.
                        // AddFieldMap is called here without a transaction argument.
                        if (objField.FieldMap!=null)
                            if (objField.FieldMap.Length>0)
                                if (!AddFieldMap(objField.FieldMap))
                                {
                                    m_Trans.Rollback();
                                    return 0;
                                }
                        // Rules and external modules are attached only when both the collection is
                        // present and the matching attached flag on the field is true. External
                        // modules are passed the value 10 and the caller's objExModType.
                        if(objField.Rules != null && objField.RuleAttachedOnField)
                        {
                            if (!AddRules(objField.Rules, objField.FieldId, ref strErrorMsg,false))
                            {
                                m_Trans.Rollback();
                                return 0;
                            }
                        }
                        if (objField.ExternalModules != null && objField.ExternalModuleAttachedOnField)
                        {
                            if (!AddExternalModule(objField.ExternalModules, objField.FieldId, 10, ref strErrorMsg, objExModType))
                            {
                                m_Trans.Rollback();
                                return 0;
                            }
                        }
                        // The commit happens only after every step above succeeded. The method
                        // then returns 1 once the finally block has closed the connection.
                        m_Trans.Commit();
                    }
                    else
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    
                }
                catch (SqlException sqlEx)
                {
                    // SQL errors and other exceptions are handled the same way: the message goes
                    // to strErrorMsg, the transaction is rolled back if it exists, and the method
                    // returns 0.
                    strErrorMsg = sqlEx.Message;
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    return 0;
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    // Closes the command's connection if it is open, then m_dbCon, on every path
                    // out of the try.
                    if (dbCmd != null)
                    {
                        if (dbCmd.Connection != null)
                        {
                            if (dbCmd.Connection.State == ConnectionState.Open)
                            {
                                dbCmd.Connection.Close();
                            }
                        }
                    }
                    if (this.m_dbCon.State != ConnectionState.Closed)
                    {
                        this.m_dbCon.Close();
                    }
                }
            }
            // Reached only after the commit, since every failure path inside the try returns 0
            // first.
            return 1;
        }

        /// <summary>
        /// SaveFilterCriteria
        /// </summary>
        private bool SaveFilterCriteria(FilterCriteria[] arrFilterCriteria, int iFieldID, ref string strErrorMsg, ref DbTransaction objTrans)
        {
            // Replaces the filter criteria stored for iFieldID: existing cCore_FormFieldsFilter
            // rows are deleted, then one row is inserted per array element in order. A null or
            // empty array clears the field's filters. An iFieldID of 0 or less skips all work and
            // returns true.
            DbCommand dbCmd = null;
            try
            {
                if (iFieldID > 0)
                {
                    string strQuery = string.Format("DELETE FROM cCore_FormFieldsFilter WHERE iFieldId={0}", iFieldID);
                    dbCmd = m_db.GetSqlStringCommand(strQuery);
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);
                    if (arrFilterCriteria != null && arrFilterCriteria.Length > 0)
                    {
                        for (int iCounter = 0; iCounter < arrFilterCriteria.Length; iCounter++)
                        {
                            // Numeric values are formatted into the text ({0}, {1}, {3}–{5}, {7}).
                            // FilterOnColumn and LinkField, arguments 2 and 6, are not referenced
                            // in the text; they go in as @sFilterOnColumnName and @sLinkField,
                            // with null sent as an empty string.
                            strQuery = string.Format(@"INSERT INTO cCore_FormFieldsFilter 
                                        (iFieldId,iFilterOnColumn,sFilterOnColumnName,iOperator,iCompareWith,iFilterField,sLinkField,iConjunction) 
                                         VALUES ({0},{1},@sFilterOnColumnName,{3},{4},{5},@sLinkField,{7})", iFieldID,
                                         arrFilterCriteria[iCounter].FilterOnColumnValue,
                                         arrFilterCriteria[iCounter].FilterOnColumn,
                                         arrFilterCriteria[iCounter].OperatorID, arrFilterCriteria[iCounter].CompareWith,
                            arrFilterCriteria[iCounter].FilterFieldID, arrFilterCriteria[iCounter].LinkField, arrFilterCriteria[iCounter].Conjunction);
                            dbCmd = m_db.GetSqlStringCommand(strQuery);
                            m_db.AddInParameter(dbCmd, "@sFilterOnColumnName", DbType.String, Convert.ToString(arrFilterCriteria[iCounter].FilterOnColumn) ?? "");
                            m_db.AddInParameter(dbCmd, "@sLinkField", DbType.String, Convert.ToString(arrFilterCriteria[iCounter].LinkField) ?? "");
                            // Inserts run on objTrans, which UpdateField passes as m_Trans, the
                            // same transaction the delete above uses. An insert that affects no
                            // row returns false and leaves the rollback to the caller.
                            int iReturnValue = m_db.ExecuteNonQuery(dbCmd, objTrans);
                            if (iReturnValue <= 0)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // The exception text is appended on a new line after any message already in
                // strErrorMsg rather than replacing it.
                strErrorMsg = strErrorMsg + Environment.NewLine + Ex.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// GetFormName
        /// </summary>
        public string GetFormName(Int32 iFormTypeId, Int32 iCompanyId, ref string strError)
        {
            // Reads the form's table name as 's' + sModule + '_' + sFormName from cCore_FormDef,
            // for example sX_Y for module X and form Y. No row or a NULL value gives an empty
            // string through Convert.ToString. An exception puts its message in strError and also
            // returns an empty string. m_db must already be set, as UpdateField ensures before
            // calling this.
            string sMasterName = "";
            try
            {
                DbCommand dbCmd;
                string strQuery = "";                
                    strQuery = string.Format(@"select 's'+sModule+'_'+sFormName sMasterName from cCore_FormDef  With (ReadUncommitted)   where iFormTypeId={0}"
                            , iFormTypeId);
               
                dbCmd = m_db.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                sMasterName = Convert.ToString(m_db.ExecuteScalar(dbCmd));
                
                return sMasterName;
            }
            catch (Exception Ex)
            {
                strError = Ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Update Form Information.
        /// </summary>
        /// <param name="objFormInfo">FormInfo Structure.</param>
        /// <param name="strErrorMsg">Error String.</param>
        /// <param name="IsView">True : If View, False : If Module</param>
        /// <returns>Integer 1: Success, 0: Failure.</returns>
        public int UpdateFormInfo(FormInfo objFormInfo, ref string strErrorMsg, bool IsView, int iCompanyId, List<Triggers> FormMapping, ExModType objModType = ExModType.Forms)
        {
            // Same lazy creation of m_db as in UpdateField. The unique-constraint work below needs
            // it before any connection is opened.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand dbCmd = null;
            // For a module (IsView false), deleted unique constraints are removed and
            // AddUniqueConstraints is called. This runs on m_db before m_Trans is started, so a
            // rollback later in this method does not undo it.
            if (!IsView)
            {
                int iRetVal = 0;
                for (int iCounter = 0; (objFormInfo.DeletedUniqueConstraints != null && iCounter < objFormInfo.DeletedUniqueConstraints.Length); iCounter++)
                {
                    string strQuery = "";
                    // For each deleted constraint id, its field rows are deleted before the
                    // constraint row, in one batch.
                    strQuery = string.Format(@"delete from dbo.cCore_FormConstraintsFields where iConstraintId={0};
                                            delete from dbo.cCore_FormUniqueConstraints where iConstraintId={0};",
                        objFormInfo.DeletedUniqueConstraints[iCounter]);
                    dbCmd = m_db.GetSqlStringCommand(strQuery);
                    iRetVal = m_db.ExecuteNonQuery(dbCmd);
                }
                AddUniqueConstraints(objFormInfo.UniqueConstraints, objFormInfo.FormID, ref strErrorMsg);
            }

            using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    // Deleted rules, rules, external modules, trigger mappings and tab order are
                    // applied inside m_Trans. The first step that reports failure rolls back and
                    // returns 0.
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (objFormInfo.DeletedRules != null) for (byte i = 0; i < objFormInfo.DeletedRules.Length; i++)
                        {
                            // DeleteRuleWhileUpdating returning 0 for any deleted rule aborts the
                            // whole update.
                            int iRetVal = DeleteRuleWhileUpdating(objFormInfo.DeletedRules[i], iCompanyId, ref strErrorMsg);
                            if (iRetVal == 0)
                            {
                                m_Trans.Rollback();
                                return 0;
                            }
                        }
                    if (objFormInfo.Rules != null) if (!AddRules(objFormInfo.Rules, objFormInfo.FormID, ref strErrorMsg, false))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }
                    // External modules are attached with 8 for a module and 10 for a view.
                    // AddExternalModule is called unconditionally here, with the caller's
                    // objModType.
                    byte byForm = 8;
                    if (IsView)
                    {
                        byForm = 10;
                    }
                    if (!AddExternalModule(objFormInfo.ExternalModule, objFormInfo.FormID, byForm, ref strErrorMsg, objModType))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }

                    //********************* Logic For Trigger Implementation **************************

                    string strTriggerQuery = String.Format("delete from cCore_FormsExMapping where iModuleId={0} and iFormFieldId=0", objFormInfo.FormID);

                    // All form-level trigger mappings for this form, those with iFormFieldId 0,
                    // are deleted first and then rebuilt from FormMapping. A null FormMapping
                    // therefore leaves the form with none once committed.
                    dbCmd = m_db.GetSqlStringCommand(strTriggerQuery);
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    

                    if (FormMapping != null)
                    {
                        // Each trigger's MappingDetails is added in list order. The first failure
                        // rolls back, including the deletion above.
                        for (int iCounter = 0; iCounter < FormMapping.Count; iCounter++)
                        {
                            if (!AddFieldMap(FormMapping[iCounter].MappingDetails))
                            {
                                m_Trans.Rollback();
                                return 0;
                            }
                        }

                    }
                    // Tab order is updated only when TabsOrder is supplied.
                    if (objFormInfo.TabsOrder != null)
                        if (!TabOrderUpdate(objFormInfo.TabsOrder,ref strErrorMsg))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }
                    // Commit comes last, after every step has succeeded, and return 1 follows the
                    // finally block.
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception rolls back m_Trans if it exists and returns 0 with the message
                    // in strErrorMsg.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.Message;
                    return 0;
                }
                finally
                {
                    // Closes the command's connection if it is open, and then m_dbCon, on every
                    // path out of the try.
                    if (dbCmd != null)
                    {
                        if (dbCmd.Connection != null)
                        {
                            if (dbCmd.Connection.State == ConnectionState.Open)
                            {
                                dbCmd.Connection.Close();
                            }
                        }
                    }
                    if (this.m_dbCon.State != ConnectionState.Closed)
                    {
                        this.m_dbCon.Close();
                    }
                }
            }
            return 1;
        }
    }//end of class FormsCustomization
}//end of namespace Focus.Masters.BL

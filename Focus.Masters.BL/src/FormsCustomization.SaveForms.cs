/*
 * Creates a new custom form inside one database transaction. It first refuses a name that matches
 * an existing user table, then runs one T-SQL batch that allocates a form type id, writes the form
 * definition, default view, General tab, table and field metadata and captions, and creates the
 * physical main, details and footer tables, plus revision copies when revision is allowed. After
 * the batch it calls ExecutingCreateInternalViews, then SaveFormMenuItem unless importing, then
 * adds action and menu-right rows for the form's tabs. The database, connection and transaction
 * are instance fields (m_db, m_dbCon, m_Trans) and are reused across calls. It commits only when
 * every step succeeds; otherwise it rolls back and returns 0.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        /// <summary>
        /// Returns the new form type id, or 0 when the name clashes, the form already exists, a
        /// helper reports failure, the rights step fails or an exception is thrown. strErrorMsg is
        /// set for the name clash and by the outer catch, and it is passed by reference to both
        /// helpers. When the batch finds an existing form, it is left untouched. bImport true skips
        /// menu creation. iLanguageId goes into the SQL as the language of the form's own caption
        /// row and is also passed to SaveFormMenuItem together with iAltLanguageId.
        /// </summary>
        public int SaveForms(Form objForm, int iCompanyId, bool iIsExist, ref string strErrorMsg, int iLanguageId, int iAltLanguageId, bool bImport)
        {
            // Progress logging depends on bWriteLog, but the catch blocks below log whether or not
            // it is set.
            if (bWriteLog) FConvert.LogFile("SaveForms.txt", "Form Name :" + objForm.FormName + " Started..... at " + System.DateTime.Now.ToString());
            // Holds 0 until the batch returns the allocated form type id, which is also the value
            // a successful call returns.
            int id = 0;
            // m_db is created only on first use. Once it is set, later calls keep it, so
            // iCompanyId no longer selects the database here, although it is still passed to both
            // helper calls.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            // Declared outside the try so that the finally block can look at whichever command was
            // built last, no matter which step failed.
            DbCommand m_Command = null;
            // m_dbCon is an instance field assigned by this using statement, so the connection is
            // disposed when the block is left, after the finally block has already closed it.
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    // The connection must be open before BeginTransaction, and every command below
                    // runs against it.
                    m_dbCon.Open();

                    // All commands below run on this transaction, so a rollback also removes the
                    // tables created by the batch, because SQL Server DDL is transactional.
                    // ReadUncommitted lets reads in this transaction see rows that other sessions
                    // have not yet committed.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // Looks in sys.tables for a user table that already carries the main table's
                    // name, so a new form cannot take the name of a table that cCore_FormDef does
                    // not track.
                    string query = "select count(*) from sys.tables where type='U' and name = @pName";
                    // The table name is sent as a parameter and is not written into the query
                    // text.
                    m_Command = m_db.GetSqlStringCommand(query);
                    // The candidate name is 's' + Module + '_' + FormName; for example, module
                    // 'Crm' and name 'Leads' gives 'sCrm_Leads'. The raw FormName is used here,
                    // whereas the batch trims it and turns spaces into underscores before it names
                    // the real table.
                    m_db.AddInParameter(m_Command, "@pName", DbType.String, "s" + objForm.Module + "_" + objForm.FormName);
                    // count(*) returns an int, so the direct cast matches the scalar's type.
                    int nCnt = (int)m_db.ExecuteScalar(m_Command, m_Trans);
                    // Any match stops the save before the batch runs, so nothing has been written
                    // yet.
                    if (nCnt > 0)
                    {
                        // The message names the form as the caller supplied it.
                        strErrorMsg = "Cannot not create the Form with Name '" + objForm.FormName + "' because it is conflicting with other internal forms";
                        // Nothing has been written, but the open transaction still has to end
                        // before the early return.
                        m_Trans.Rollback();
                        iIsExist = true;
                        // 0 is the failure value on every path; the finally block still closes the
                        // connection.
                        return 0;
                    }
                    // Builds one T-SQL batch with string.Format. {3} is fixed to 1 for bVisible.
                    // {4} IsDefault, {5} AllowRevision, {6} LastDefaultId, {7} AllowSave, {8}
                    // OpenFromMenu and {10} iLanguageId are written into the text as literals. The
                    // form name, module and HTML are passed as @pFormName, @pModule and @pHTML.
                    // The batch does its work only when no cCore_FormDef row has the same name and
                    // module; otherwise it selects 0. Because the text goes through string.Format,
                    // any literal brace added to the SQL must be doubled.
                    query = string.Format(@" Declare @iFormTypeId int
                                                if not exists (select * from cCore_FormDef where sFormName=@pFormName  and sModule=@pModule)
                                                begin
Declare @bAllowRevision bit
declare @RevisionTableName varchar(max)
 declare @RevisionColsMainTable varchar(max)  
    declare @RevisionColsRevisionTable varchar(max) 
set  @RevisionTableName=''
set @RevisionColsMainTable=''
set  @RevisionColsRevisionTable=''
                                                    Declare @iViewId int, @sVariable varchar(11), @iTabId int, @TableId int
                                                    Declare @TableName as nvarchar(100), @sFormName varchar(50),  @DetailsTableName as nvarchar(100) ,  @FooterTableName as nvarchar(100)
                                                    declare @iFromRange int,@iToRange int, @iFieldId int
set @bAllowRevision={5}
                                                    set @sFormName=replace (rtrim(ltrim(@pFormName)),' ','_')
                                                    set @TableName='s'+@pModule+'_'+ @sFormName
declare @sModule varchar(10)
declare @bDefault bit
set @sModule=@pModule
set @bDefault={4}
                                         if @bDefault = 1  
      Begin  
       if @sModule='Core'  
       begin  
        set @iFromRange=1  
        set @iToRange=299  
       end  
       else if @sModule='Mrp'  
       begin  
        set @iFromRange=300  
        set @iToRange=399  
       end  
       else if @sModule='Crm'  
       begin  
        set @iFromRange=400  
        set @iToRange=499  
       end  
       else if @sModule='QC'  
       begin  
        set @iFromRange=500  
        set @iToRange=599  
       end  
       else if @sModule='FixA'  
       begin  
        set @iFromRange=600  
        set @iToRange=699  
       end  
       else if @sModule='Mnt'  
       begin  
        set @iFromRange=700  
        set @iToRange=799  
       end  
       else if @sModule='Pay'  
       begin  
        set @iFromRange=800  
        set @iToRange=999  
  
       end  
       else if @sModule='Wms'  
       begin  
        set @iFromRange=1000  
        set @iToRange=1099  
       end  
       else if @sModule='Pos'  
       begin  
        set @iFromRange=1100  
        set @iToRange=1199  
       end  
       else if @sModule='WTax'  
       begin  
        set @iFromRange=1200  
        set @iToRange=1299  
       end  
       else if @sModule='TDS'  
       begin  
        set @iFromRange=1300  
        set @iToRange=1399  
       end  
       else if @sModule='ARMS'  
       begin  
        set @iFromRange=1400  
        set @iToRange=1599  
       end  
  
       else if @sModule='OSM'  
       begin  
        set @iFromRange=1600  
        set @iToRange=3000  
       end  
      end
      else  
      begin  
       set @iFromRange=3001  
       set @iToRange=2147483647  
  
      end  
      Select @iFormTypeId= isnull(MAX(iFormTypeId),@iFromRange-1)+1 from cCore_FormDef where iFormTypeId>=@iFromRange and iFormTypeId<=@iToRange  
                                                   
                                                    Set @sVariable = 'F' + Cast(@iFormTypeId as varchar(10))
                                                    Insert Into cCore_FormDef(iFormTypeId, sFormName, sVariable, bVisible, sModule, bDefault, bAllowRevision, iLastDefId, bAllowSave, bOpenFromMenu, SaveAsHTML)
                                                        Values(@iFormTypeId,@pFormName,@sVariable,{3},@pModule,{4},{5},{6},{7},{8},@pHTML)
                                                    insert into cCore_FormView (iFormId,sCaption,bVisible,bDefault,bIsUserOrRole) values(@iFormTypeId,@pFormName,1,1,0)
                                                    set @iViewId=@@identity
                                                    insert into cCore_FormViewUserRoleWise (iViewId,iUserOrRoleId) values (@iViewId,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                            Values(0, @iFormTypeId, {10}, @pFormName)

                                                    insert into cCore_FormTabs (sTabName,sCaption,iFormId,iTabType,iTabSequence,IsHidden)
        	                                                values('tp_General','General',@iFormTypeId,0,0,0)
                                                    set @iTabId=@@identity
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
            						                                select 4 ,@iTabId,iLanguageId ,'General' from cCore_LanguageSupported

                                                    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)
        		                                        values (@TableName,@iTabId,0,1,1)
                                                    set @TableId=@@identity

                                                   set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
                                                    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                                       values (@iFieldId,'Form Id',1,17)                             
                                                    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,
                                                     sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,
                                                  bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                                                     iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)
                                                     values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0

                                                    set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
                                                    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                                       values (@iFieldId,'Status',1,17)                             
                                                    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,
                                                     sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,
                                                  bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                                                     iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)
                                                     values(@iFieldId,@TableId,'iStatus',1,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,1,0,0,0,0,0,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'Status' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'Status' from cCore_LanguageSupported where bDefault=0

 if isnull(@bAllowRevision,0)=1  
          begin  
           Set @iFieldId=0 
       
   set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
           

insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)  
            values (@iFieldId,'iRevisionId',1,17)  
 	   insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,  
							   sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,  
							   sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,sExternalDisplayMember,  
							   sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,  
							   bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,  
							   iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)  
							   values(@iFieldId,@TableId,'iRevisionId',2,  
							   0,0,1,0,0,null,null,  
							   null,null,null,null,null,  
							   null,1,1,1,0,0,  
							   1,0,1,1,1,0,0,  
							   1,0,0,0,0,0,null,null,1)  

 insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'Revision Id' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'Revision Id' from cCore_LanguageSupported where bDefault=0
  
           --values (3,@iViewFieldId,0 ,'Status')  
          
            
           --for revision Date
set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
             

            insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)  
            values (@iFieldId,'Revision Date',4,17)  
          
      	   insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,  
							   sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,  
							   sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,sExternalDisplayMember,  
							   sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,  
							   bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,  
							   iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)  
							   values(@iFieldId,@TableId,'iRevisionDate',1,  
							   0,5,1,0,0,null,null,  
							   null,null,null,null,null,  
							   null,0,0,0,0,0,  
							   1,0,1,1,1,0,0,  
							   1,0,0,0,0,0,null,null,0)   
          
   
  
           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revision Date' from cCore_LanguageSupported   where bDefault=1
  
           --values (2,@iFieldId,0 ,'Status')  
     
  
           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revision Date' from cCore_LanguageSupported   where bDefault=0
  
           --values (3,@iFieldId,0 ,'Status')  
    
  
           --for revised on  
           Set @iFieldId=0  
set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
           
       
            insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)  
            values (@iFieldId,'Revised On',3,17)  
         	   insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,  
							   sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,  
							   sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,sExternalDisplayMember,  
							   sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,  
							   bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,  
							   iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)  
							   values(@iFieldId,@TableId,'iRevisedOn',1,  
							   0,0,1,0,0,null,null,  
							   null,null,null,null,null,  
							   null,1,1,1,0,0,  
							   1,0,1,1,1,0,0,  
							   1,0,0,0,0,0,null,null,1)  
          
          
       
  
           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revised On' from cCore_LanguageSupported   where bDefault=1
  
           --values (2,@iFieldId,0 ,'Status')  
        
  
           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revised On' from cCore_LanguageSupported   where bDefault=0
  
           --values (3,@iFieldId,0 ,'Status')  
       
  
           --Revised By  
       
set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
           
            insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)  
            values (@iFieldId,'Revised By',14,17)  
         
         	   insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,  
							   sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sToolTip,sBannerText,  
							   sRegularExpression,sErrorMessage,sExternalTableName,sExternalValueMember,sExternalDisplayMember,  
							   sVariableName,bHidden,bReadOnly,bMandatory,bInformationField,  
							   bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,  
							   iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,biFont,sBackColor,bInternalStdField)  
							   values(@iFieldId,@TableId,'iRevisedBy',1,  
							   0,0,1,0,0,null,null,  
							   null,null,'mSec_Users','iUserId','sLoginName',  
							   null,1,1,1,0,0,  
							   1,0,1,1,1,0,0,  
							   1,0,0,0,0,0,null,null,1)  
         
  
           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revised By' from cCore_LanguageSupported  where bDefault=1 
  
           --values (2,@iFieldId,0 ,'Status')  

           insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)  
           select 2,@iFieldId,iLanguageId ,'Revised By' from cCore_LanguageSupported   where bDefault=0
  
           --values (3,@iFieldId,0 ,'Status')  

set  @RevisionTableName ='sr'+@pModule+'_'+ @sFormName
    Set @RevisionColsMainTable=''  
    Set @RevisionColsRevisionTable=''  
  
     Set @RevisionColsMainTable=',  
      iRevisionId int,  
      iRevisionDate int,  
      iRevisedOn bigint,  
      iRevisedBy int  NULL constraint '+QUOTENAME('fk_iRevisedBy_'+@TableName)+' foreign key  references mSec_Users(iUserId)  
  
     '  
     Set @RevisionColsRevisionTable=',  
      iRevisionId int,  
      iRevisionDate int,  
      iRevisedOn bigint,  
      iRevisedBy int  NULL constraint '+QUOTENAME('fk_iRevisedBy_'+@RevisionTableName)+' foreign key  references mSec_Users(iUserId)  
  
     '  
  
          end  

                                                    declare @Query varchar(1000)
                                              Set @Query= 'create table '+ QUOTENAME(@TableName) +' (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @TableName)+' Primary key  Identity(1,1), iStatus tinyint , 
                                                            iAuthStatus tinyint, iCreatedBy int, iModifiedBy int, iCreatedDate bigint, iModifiedDate bigint,iSequenceNo int, iClosingDate bigint '+@RevisionColsMainTable+'  )'
                            exec (@Query)

 if @bAllowRevision=1  
    begin  
     Set @Query= 'Create table '+ QUOTENAME(@RevisionTableName) +'  
     (iFormId [int] NOT NULL , iStatus tinyint , 
        iAuthStatus tinyint, iCreatedBy int, iModifiedBy int, iCreatedDate bigint, iModifiedDate bigint,iSequenceNo int, iClosingDate bigint '+ @RevisionColsRevisionTable +'  
     )'  
     --Print @Query  
     exec (@Query)  
    end

                                                    set @DetailsTableName = @TableName + '_Details'
                                                    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)
        		                                        values ( @DetailsTableName,@iTabId,1,1,0)
                                                    set @TableId=@@identity

                                                   set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
                                                    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                                       values (@iFieldId,'Form Id',1,17)                             
                                                    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,
                                                     sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,
                                                  bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                                                     iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)
                                                     values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0

                                set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
                                                    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                                       values (@iFieldId,'Form Id',1,17)                             
                                                    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,
                                                     sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,
                                                  bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                                                     iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)
                                                     values(@iFieldId,@TableId,'iRowIndex',2,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'iRowIndex' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'iRowIndex' from cCore_LanguageSupported where bDefault=0

                                                    --declare @Query varchar(1000)
                                              Set @Query= 'CREATE TABLE '+ QUOTENAME(@DetailsTableName) +' ([iRowIndex] [int] NOT NULL,	[iFormId] [int] NOT NULL,
                                                CONSTRAINT '+ QUOTENAME('PK_'+ @DetailsTableName)+' PRIMARY KEY CLUSTERED (	[iFormId] ASC,	[iRowIndex] ASC))'
                            exec (@Query)
set  @RevisionTableName ='sr'+@pModule+'_'+@sFormName+'_Details'
 if @bAllowRevision=1  
    begin  
     Set @Query= 'Create table '+ QUOTENAME(@RevisionTableName) +' 
     ([iRowIndex] [int] NOT NULL, [iFormId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,   
              CONSTRAINT '+ QUOTENAME('PK_'+ @RevisionTableName)+' PRIMARY KEY CLUSTERED ( [iFormId] ASC, [iRowIndex] ASC,[iRevisionId] ASC)
     )'  
     --Print @Query  
     exec (@Query)  
    end 

                                                     set @FooterTableName = @TableName + '_FooterDetails'
                                                    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)
        		                                        values (@FooterTableName,@iTabId,2,1,0)
                                                    set @TableId=@@identity

                                                   set @iFromRange=300001
                              set @iToRange=2147483647
                                 Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange
                                                    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)
                                       values (@iFieldId,'Form Id',1,17)                             
                                                    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,
                                                     sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,
                                                  bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,
                                                     iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)
                                                     values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1
                                                    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)
                                                 select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0

                                                   --declare @Query varchar(1000)
                                              Set @Query= 'CREATE TABLE '+ QUOTENAME(@FooterTableName) + ' (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @FooterTableName) +' Primary key)'
                            exec (@Query)

set  @RevisionTableName ='sr'+@pModule+'_'+@sFormName+'_FooterDetails'
 if @bAllowRevision=1  
    begin  
     Set @Query= 'Create table '+ QUOTENAME(@RevisionTableName) +'  
     ([iFormId] [int] NOT NULL,[iRevisionId] [int] NOT NULL,   
              CONSTRAINT '+ QUOTENAME('PK_'+ @RevisionTableName)+' PRIMARY KEY CLUSTERED ( [iFormId] ASC, [iRevisionId] ASC)
     )'  
     --Print @Query  
     exec (@Query)  
    end 

                                                    Select @iFormTypeId
                                                end
                                                else
                                                begin
                                                    Set @iFormTypeId = 0
                                                    Select @iFormTypeId
                                                end", objForm.FormName, objForm.Module, objForm.VariableName, 1, objForm.IsDefault == true ? 1 : 0, objForm.AllowRevision == true ? 1 : 0, objForm.LastDefaultId, objForm.AllowSave == true ? 1 : 0, objForm.OpenFromMenu == true ? 1 : 0, objForm.HTML, iLanguageId);
                    // The logged text is the formatted batch with the parameter names still in
                    // place, so the name, module and HTML values do not appear in it.
                    if (bWriteLog) FConvert.LogFile("SaveForms.txt", "Form Name :" + objForm.FormName + "Query : " + query);
                    // When AllowRevision makes {5} equal 1, the batch adds iRevisionId,
                    // iRevisionDate, iRevisedOn and iRevisedBy to the main table's field metadata
                    // and columns, with iRevisedBy a foreign key to mSec_Users.iUserId. It also
                    // creates 'sr'-prefixed revision tables. The main copy repeats the main
                    // columns without a primary key, the details copy is keyed on iFormId,
                    // iRowIndex and iRevisionId, and the footer copy is keyed on iFormId and
                    // iRevisionId.
                    m_Command = m_db.GetSqlStringCommand(query);
                    // cCore_FormDef and the captions store the name as given, but table names use
                    // it trimmed with spaces turned into underscores. For example, ' Sales Lead '
                    // in module 'Crm' gives sCrm_Sales_Lead, sCrm_Sales_Lead_Details and
                    // sCrm_Sales_Lead_FooterDetails. A null name is sent as an empty string.
                    m_db.AddInParameter(m_Command, "@pFormName", DbType.String, objForm.FormName ?? "");
                    // When IsDefault is set, @pModule picks the form type id range: Core 1–299,
                    // Mrp 300–399, Crm 400–499, and so on up to OSM 1600–3000. Non-default forms
                    // use 3001 upward. The new id is the range's current maximum plus one, or the
                    // range start when the range is empty. For example, a default Mrp form gets
                    // 313 when 312 is the highest Mrp id and 300 when none exist. The view
                    // variable becomes 'F' plus that id, such as F313.
                    m_db.AddInParameter(m_Command, "@pModule", DbType.String, objForm.Module ?? "");
                    // string.Format turns a null HTML into an empty string, so SaveAsHTML always
                    // receives a value. Inside the batch, caption rows for the General tab and for
                    // each field are written for every row of cCore_LanguageSupported, in two
                    // inserts split on bDefault. The form's own caption gets a single row in
                    // language {10}.
                    m_db.AddInParameter(m_Command, "@pHTML", DbType.String, string.Format("{0}", objForm.HTML));
                    // ExecuteScalar reads the batch's final Select, which is its first result set:
                    // the new form type id, or 0 when the form already exists. Field ids come from
                    // a separate range starting at 300001, each being the current maximum plus
                    // one. The main table gets iFormId and iStatus fields, the details table gets
                    // iFormId and iRowIndex, and the footer table gets iFormId.
                    id = (int)m_db.ExecuteScalar(m_Command, m_Trans);
                    // 0 here means cCore_FormDef already had a form with this name and module. The
                    // rollback ends the transaction and leaves strErrorMsg unchanged.
                    if (id <= 0)
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    // Runs only after the batch has returned the new id. A false result rolls back
                    // the batch's metadata rows and created tables along with everything else in
                    // the transaction.
                    if (ExecutingCreateInternalViews(id, iCompanyId, ref strErrorMsg) == false)
                    {
                        // strErrorMsg went to the helper by reference, so any message it set
                        // reaches the caller through this return.
                        m_Trans.Rollback();
                        return 0;
                    }
                    // When importing, this step is skipped and no menu item is created here.
                    if (!bImport)
                    {
                        // The form name is used as the caption, the name and the last argument.
                        // m_Trans is passed by reference, and the rollback below uses the field's
                        // value after the call returns.
                        if (!SaveFormMenuItem(objForm.FormName, objForm.FormName, objForm.MenuUnder, "", "", id, iCompanyId, ref strErrorMsg, ref m_Trans, iLanguageId, iAltLanguageId, objForm.FormName))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }                        
                    }
                    // This inner try gives the rights step its own handling. A failure here is
                    // logged, rolled back and returned as 0 without setting strErrorMsg, and the
                    // outer catch does not see it.
                    try
                    {
                        // For each tab of the form reached through an mCore_Menu row of type 30
                        // whose iTypeId is the new id, adds an mSec_Actions row with id iTabId +
                        // 10000 (tab 57 gives 10057) and the caption with spaces removed as the
                        // action name, skipping ids already present. It then grants each of those
                        // actions on each such menu. Neither insert lists its columns, so the
                        // selected columns must follow the target tables' column order.
                        query = string.Format(@"insert into mSec_Actions
                                        Select iTabId+10000 iActionId, replace(sCaption ,' ','') sAction,sCaption from mCore_Menu  With (ReadUncommitted) 
                                        inner join cCore_FormTabs  With (ReadUncommitted)  on mCore_Menu.iTypeId=cCore_FormTabs.iFormId
                                        where iType=30 and iTypeId={0} 
                                        and iTabId+10000 not in(Select iActionId from mSec_Actions With (ReadUncommitted) )


                                        insert into mSec_MenuSpecificRights
                                        Select mCore_Menu.iMenuId, iTabId+10000 iActionId from mCore_Menu  With (ReadUncommitted) 
                                        inner join cCore_FormTabs  With (ReadUncommitted)  on mCore_Menu.iTypeId=cCore_FormTabs.iFormId
                                        where iType=30 and iTypeId={0} 
                                        --and iTabId+10000 not in(Select iActionId from mSec_MenuSpecificRights With (ReadUncommitted) )
                                        ", id);
                        // The id is an int, so it is formatted straight into the text and no
                        // parameters are added.
                        m_Command = m_db.GetSqlStringCommand(query);
                        // Both inserts run in one call on the same transaction.
                        m_db.ExecuteNonQuery(m_Command, m_Trans);
                    }
                    catch (System.Exception ex)
                    {
                        // This log call ignores bWriteLog and writes to SaveForm.txt, not
                        // SaveForms.txt.
                        FConvert.LogFile("SaveForm.txt", "catch block 1 Form Name :" + objForm.FormName + "    Error :" + ex.Message + "    at " + System.DateTime.Now.ToString());
                        m_Trans.Rollback();
                        return 0;
                    }

                    // The commit is reached only after the name check, the batch, the internal
                    // views, the menu item (unless importing) and the rights inserts have all
                    // succeeded.
                    m_Trans.Commit();
                    // The returned id is the same value the rights inserts were keyed on.
                    return id;
                }
                catch (System.Exception ex)
                {
                    // Catches exceptions from the name check, the batch and the helper calls; the
                    // rights step is handled by its own catch above.
                    FConvert.LogFile("SaveForms.txt", "catch block 2 Form Name :" + objForm.FormName + "    Error :" + ex.Message + "    at " + System.DateTime.Now.ToString());
                    // Only this path copies an exception's text into strErrorMsg.
                    strErrorMsg = ex.Message;
                    // The null check covers a failure that happens before any transaction has been
                    // assigned to m_Trans.
                    if (m_Trans != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    // Runs on every exit, including each early return after a rollback.
                    if (bWriteLog) FConvert.LogFile("SaveForms.txt", "finally Block Form Name :" + objForm.FormName + " at " + System.DateTime.Now.ToString());
                    // Closes the connection attached to the last command built, when it is still
                    // open; the state checks here and below avoid closing a connection twice.
                    if (m_Command != null && m_Command.Connection != null && m_Command.Connection.State == ConnectionState.Open) m_Command.Connection.Close();
                    // The using statement disposes m_dbCon again after this block.
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
        }
    }
}

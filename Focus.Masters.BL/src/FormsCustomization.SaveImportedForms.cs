/*
 * Imports a custom form into the company database by writing its metadata rows and creating its
 * physical SQL tables, all on the transaction the caller passes in. SaveImportForms first rejects
 * a name that matches an internal "m" table. It then runs one batch that registers the form, a
 * default view, a General tab and three tables (main, details, footer) with their internal fields,
 * optionally adds a menu item, and finally derives security actions and menu rights from the
 * form's tabs. SaveImportTab adds a further tab with its own three tables to a stored form, which
 * it looks up by id, so it depends on SaveImportForms having written that row first.
 * SaveImportFormField opens a connection and hands the field to SaveImportField. All three share
 * the cached m_db and replace m_dbCon on each call, and the new form and tab ids are left in
 * m_iImportFormId and m_iImportiTabId.
 */
using System;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using System.ServiceModel;
using Focus.TranSettings.BL;

namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        #region SaveImportForms
        /// <summary>
        /// To save form of the module
        /// </summary>
        public bool SaveImportForms(Form objForm, int iCompanyId, bool iIsExist, ref string strErrorMsg, int iLanguageId, int iAltLanguageId,bool bImport,DbTransaction objTrans)
        {
            // Log entries go to SaveForms.txt only when bWriteLog is set, but both catch blocks
            // below log whatever its value.
            if (bWriteLog)
            FConvert.LogFile("SaveForms.txt", "Form Name :" + objForm.FormName + " Started..... at " + System.DateTime.Now.ToString());
            // The database handle is cached on the instance, so a handle from an earlier call is
            // reused whatever iCompanyId is passed now.
            if(m_db==null)
            { 
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // This variable is reassigned for the probe, the form batch and the rights batch. Each
            // command comes fresh from GetSqlStringCommand, so the parameters added to one never
            // carry into the next.
            DbCommand objDbCmd = null;
            // A fresh connection is created on every call and disposed in the finally block. The
            // commands themselves run through objTrans, so this connection only has to open
            // successfully.
            m_dbCon = m_db.CreateConnection();

            // The outer try covers the probe, the main batch and the menu call, and its catch
            // copies the database message into strErrorMsg. The nested try further down handles
            // the rights step on its own.
            try
            {
                // If Open throws, control goes straight to the outer catch, so a connection
                // failure is reported through strErrorMsg in the same way as a batch error.
                m_dbCon.Open();
                
                // This probes sys.tables for a user table named "m" + Module + "_" + FormName,
                // compared without trimming or replacing spaces. A match rejects the form before
                // any metadata is written.
                string strQuery = "select count(*) from sys.tables "+
                                "where type='U' and name = @TableName";
                // The probe runs on objTrans, so a table created earlier in the same uncommitted
                // transaction is counted as well as committed ones.
                objDbCmd = m_db.GetSqlStringCommand(strQuery);
                // The name is passed as a parameter, so spaces or quotes in FormName reach SQL
                // Server as data and not as script text.
                m_db.AddInParameter(objDbCmd, "@TableName", DbType.String, "m" + objForm.Module + "_" + objForm.FormName);
                // count(*) always returns one int row, so the unboxing cast does not see DBNull
                // here.
                int icnt = (int)m_db.ExecuteScalar(objDbCmd, objTrans);
                // The name comparison follows the database collation, so under a case-insensitive
                // collation 'Orders' and 'orders' both count as a clash.
                if (icnt > 0)
                {
                    // Unlike the duplicate-name exit further down, this path writes its own text
                    // into strErrorMsg, naming the form as given.
                    strErrorMsg = "Cannot not create the Form with Name '" + objForm.FormName + "' because it is conflicting with other internal forms";
                    iIsExist = true;
                    // The method leaves here before any insert, so this call adds nothing to
                    // objTrans.
                    return false;
                }            

                // The batch runs only when no cCore_FormDef row has this name and module;
                // otherwise it selects 0. Each internal field takes the highest iFieldId in
                // 300001..2147483647 plus one, or 300001 when that range is empty. Each allocation
                // sees the row inserted just before it, so an empty range yields 300001 and 300002
                // for the main table's iFormId and iStatus, 300003 and 300004 for the details
                // table's iFormId and iRowIndex, and 300005 for the footer's iFormId. Only
                // placeholders {3} to {8} and {10} occur in the text, with {3} fixed at 1.
                strQuery = string.Format(" Declare @iFormTypeId int\r\n" +
                                                "if not exists (select * from cCore_FormDef where sFormName=@FormName  and sModule=@Module)\r\n" +
                                                "begin\r\n" +
                                                "    Declare @iViewId int, @sVariable varchar(11), @iTabId int, @TableId int\r\n" +
                                                "    Declare @TableName as nvarchar(100), @sFormName varchar(50),  @DetailsTableName as nvarchar(100) ,  @FooterTableName as nvarchar(100)\r\n"+
                                                "    declare @iFromRange int,@iToRange int, @iFieldId int\r\n\r\n" +
                                                "    set @sFormName=replace (rtrim(ltrim(@FormName)),' ','_')\r\n" +
                                                "    set @TableName='s'+@Module+'_'+ @sFormName\r\n" +
                                                "    Select @iFormTypeId = IsNull(max(iFormTypeId),0)+1 from cCore_FormDef\r\n" +
                                                "    Set @sVariable = 'F' + Cast(@iFormTypeId as varchar(10))\r\n" +
                                                "    Insert Into cCore_FormDef(iFormTypeId, sFormName, sVariable, bVisible, sModule, bDefault, bAllowRevision, iLastDefId, bAllowSave, bOpenFromMenu, SaveAsHTML)\r\n" +
                                                "        Values(@iFormTypeId,@FormName,@sVariable,{3},@Module,{4},{5},{6},{7},{8},@HTML)\r\n" +
                                                "    insert into cCore_FormView (iFormId,sCaption,bVisible,bDefault,bIsUserOrRole) values(@iFormTypeId,@FormName,1,1,0)\r\n" +
                                                "    set @iViewId=@@identity\r\n" +
                                                "    insert into cCore_FormViewUserRoleWise (iViewId,iUserOrRoleId) values (@iViewId,1)\r\n" +
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "            Values(0, @iFormTypeId, {10}, @FormName)\r\n\r\n" +
                                                "    insert into cCore_FormTabs (sTabName,sCaption,iFormId,iTabType,iTabSequence,IsHidden)\r\n" +
                                                "        	values('tp_General','General',@iFormTypeId,0,0,0)\r\n" +
                                                "    set @iTabId=@@identity\r\n" +
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "					    select 4 ,@iTabId,iLanguageId ,'General' from cCore_LanguageSupported\r\n\r\n" +
                                                "    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
                                                "		values (@TableName,@iTabId,0,1,0)\r\n" +
                                                "    set @TableId=@@identity\r\n\r\n" +
                                                "   set @iFromRange=300001\r\n" +
                                                "  set @iToRange=2147483647\r\n"+
                                                " Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                "    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n"+
                                                "	values (@iFieldId,'Form Id',1,17)                             \r\n"+
                                                "    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                " sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                " iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                " select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +
                                                "    set @iFromRange=300001\r\n" +
                                                "  set @iToRange=2147483647\r\n" +
                                                " Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                "    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n" +
                                                "	values (@iFieldId,'Status',1,17)                             \r\n" +
                                                "    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                " sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                " iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                " values(@iFieldId,@TableId,'iStatus',1,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,1,0,0,0,0,0,1)\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "         select 2,@iFieldId,iLanguageId ,'Status' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                " select 2,@iFieldId,iLanguageId ,'Status' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +
                                                "    declare @Query varchar(1000)\r\n"+
                                                "Set @Query= 'create table '+ QUOTENAME(@TableName) +' (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @TableName)+' Primary key  Identity(1,1), iStatus tinyint , \r\n" +
                                                "            iAuthStatus tinyint, iCreatedBy int, iModifiedBy int, iCreatedDate bigint, iModifiedDate bigint,iSequenceNo int )'\r\n"+
                                                "exec (@Query)\r\n\r\n" +

                                                "    set @DetailsTableName = @TableName + '_Details'\r\n" +
                                                "    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
                                                "		values ( @DetailsTableName,@iTabId,1,1,0)\r\n" +
                                                "    set @TableId=@@identity\r\n\r\n" +
                                                "   set @iFromRange=300001\r\n" +
                                                "  set @iToRange=2147483647\r\n" +
                                                " Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                "    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n"+
                                                "	values (@iFieldId,'Form Id',1,17)                             \r\n"+
                                                "    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                " sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                " iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                " select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                " set @iFromRange=300001\r\n" +
                                                "  set @iToRange=2147483647\r\n" +
                                                " Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                "    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n" +
                                                "	values (@iFieldId,'Form Id',1,17)                             \r\n" +
                                                "    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                " sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                " iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                " values(@iFieldId,@TableId,'iRowIndex',2,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "         select 2,@iFieldId,iLanguageId ,'iRowIndex' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                " select 2,@iFieldId,iLanguageId ,'iRowIndex' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                                "    --declare @Query varchar(1000)\r\n"+
                                                "Set @Query= 'CREATE TABLE '+ QUOTENAME(@DetailsTableName) +' ([iRowIndex] [int] NOT NULL,\t[iFormId] [int] NOT NULL,\r\n"+
                                                "CONSTRAINT '+ QUOTENAME('PK_'+ @DetailsTableName)+' PRIMARY KEY CLUSTERED (\t[iFormId] ASC,\t[iRowIndex] ASC))'\r\n"+
                                                "exec (@Query)\r\n\r\n" +

                                                 " set @FooterTableName = @TableName + '_FooterDetails'\r\n" +
                                                "    insert into cCore_FormTables (sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
                                                "		values (@FooterTableName,@iTabId,2,1,0)\r\n" +
                                                "    set @TableId=@@identity\r\n\r\n" +

                                                " set @iFromRange=300001\r\n" +
                                                "  set @iToRange=2147483647\r\n" +
                                                " Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                "    insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n"+
                                                "	values (@iFieldId,'Form Id',1,17)                             \r\n"+
                                                "    insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                " sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                " iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                "    insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                " select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                                "   --declare @Query varchar(1000)\r\n"+
                                                "Set @Query= 'CREATE TABLE '+ QUOTENAME(@FooterTableName) + ' (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @FooterTableName) +' Primary key)'\r\n"+
                                                "exec (@Query)\r\n\r\n" +
                                                "    Select @iFormTypeId\r\n" +
                                                "end\r\n" +
                                                "else\r\n" +
                                                "begin\r\n" +
                                                "    Set @iFormTypeId = 0\r\n" +
                                                "    Select @iFormTypeId\r\n" +
                                                "end"
                                                , objForm.FormName, objForm.Module, objForm.VariableName, 1, ((objForm.IsDefault == true)?1:0), ((objForm.AllowRevision == true) ? 1 : 0), objForm.LastDefaultId, ((objForm.AllowSave == true) ? 1 : 0), ((objForm.OpenFromMenu == true) ? 1 : 0), objForm.HTML, iLanguageId);
                                                        
                // The logged text shows the substituted flag values but @FormName, @Module and
                // @HTML only by name. In that text the main table gets an identity iFormId plus
                // status, creator, modifier, date and sequence columns, '_Details' is keyed on
                // (iFormId, iRowIndex) and '_FooterDetails' on iFormId. They are registered in
                // cCore_FormTables with table types 0, 1 and 2, and each internal field is hidden,
                // read-only, mandatory and marked internal.
                if (bWriteLog)
                    FConvert.LogFile("SaveForms.txt", "Form Name :" + objForm.FormName + "Query : " + strQuery);
                // The batch text is rebuilt from flags only, so user text reaches it solely
                // through the three parameters added next.
                objDbCmd = m_db.GetSqlStringCommand(strQuery);
                // The name goes unchanged into cCore_FormDef, the default view caption and the
                // form's language row for iLanguageId only. The table name uses a copy trimmed of
                // outer spaces, with inner spaces made underscores, held in varchar(50), so only
                // its first 50 characters are used. For example, module 'Ab' and form ' My Form '
                // give 'sAb_My_Form'. The new id is max(iFormTypeId)+1 with variable 'F' plus the
                // id, so 41 gives 42 and 'F42'. Convert.ToString turns a null object into an empty
                // string, so a null name arrives as ''.
                m_db.AddInParameter(objDbCmd, "@FormName", DbType.String, Convert.ToString((object)objForm.FormName));
                // The module is stored on the def row and starts every table name, so both the 'm'
                // name probed above and the 's' names created by the batch are built from it.
                m_db.AddInParameter(objDbCmd, "@Module", DbType.String, Convert.ToString((object)objForm.Module));
                // The HTML value fills only the SaveAsHTML column of the new cCore_FormDef row.
                m_db.AddInParameter(objDbCmd, "@HTML", DbType.String, Convert.ToString((object)objForm.HTML));
                // A null result would fail this cast. The batch always ends with a Select of
                // @iFormTypeId on both branches, so one int row comes back.
                m_iImportFormId = (int)m_db.ExecuteScalar(objDbCmd, objTrans);
                // Zero means a form with this name and module already exists. The method returns
                // false without setting strErrorMsg, so callers must treat an empty message as a
                // duplicate.
                if (m_iImportFormId <= 0)
                {
                    // No metadata or table was written in this case, because the batch's insert
                    // branch did not run.
                    return false;
                }

                // During import, no menu item is created. The rights query below joins mCore_Menu,
                // so with no menu row for this form it inserts nothing.
                if (!bImport)
                {
                    // The form name is passed in three argument slots, along with the new form id
                    // and MenuUnder. strErrorMsg and objTrans both go by reference, so any message
                    // set there reaches the caller. On a false result the rights step below is
                    // skipped.
                    if (!SaveFormMenuItem(objForm.FormName, objForm.FormName, objForm.MenuUnder, "", "",m_iImportFormId, iCompanyId, ref strErrorMsg, ref objTrans, iLanguageId, iAltLanguageId, objForm.FormName))
                    {
                        return false;
                    }
                }
                // Only the rights step's exceptions are caught here. Errors from the batch or the
                // menu call above still reach the outer catch and fill strErrorMsg.
                try
                {
                      // A security action is derived per tab of the form as iTabId + 10000, e.g.
                      // tab 42 becomes action 10042, with the caption stripped of spaces as the
                      // action name. Actions already present are skipped. The menu-right rows are
                      // inserted with no such check, so running this twice for the same form adds
                      // duplicate rights rows. iType 30 selects the menu entries of custom forms
                      // whose iTypeId is the form id.
                      strQuery = string.Format(@"insert into mSec_Actions
                                        Select iTabId+10000 iActionId, replace(sCaption ,' ','') sAction,sCaption from mCore_Menu  With (ReadUncommitted) 
                                        inner join cCore_FormTabs  With (ReadUncommitted)  on mCore_Menu.iTypeId=cCore_FormTabs.iFormId
                                        where iType=30 and iTypeId={0} 
                                        and iTabId+10000 not in(Select iActionId from mSec_Actions With (ReadUncommitted) )


                                        insert into mSec_MenuSpecificRights
                                        Select mCore_Menu.iMenuId, iTabId+10000 iActionId from mCore_Menu  With (ReadUncommitted) 
                                        inner join cCore_FormTabs  With (ReadUncommitted)  on mCore_Menu.iTypeId=cCore_FormTabs.iFormId
                                        where iType=30 and iTypeId={0} 
                                        --and iTabId+10000 not in(Select iActionId from mSec_MenuSpecificRights With (ReadUncommitted) )
                                        ", m_iImportFormId);

                    // The form id is formatted into the text as a number, so this batch needs no
                    // parameters. With only the General tab present, tab id 57 gives action 10057
                    // named 'General', plus one rights row for each menu entry that matches the
                    // form.
                    objDbCmd = m_db.GetSqlStringCommand(strQuery);
                    // Row counts are not checked, so a run that inserts nothing, as during import
                    // with no menu row, still counts as success.
                    m_db.ExecuteNonQuery(objDbCmd, objTrans);
                }
               
                catch (Exception ex)
                {
                    // A failure granting rights logs to SaveForm.txt and returns false without
                    // filling strErrorMsg. The form metadata and tables written above stay within
                    // objTrans, so whether they persist depends on the caller's commit or
                    // rollback.
                    FConvert.LogFile("SaveForm.txt", "catch block 1 Form Name :" + objForm.FormName + "    Error :" + ex.Message + "    at " + System.DateTime.Now.ToString());
                    return false;
                }
                // True means the probe, the batch and the rights step all succeeded, plus the menu
                // item when bImport is false. Commit or rollback of objTrans stays with the
                // caller.
                return true;
            }
            catch (Exception ex)
            {
                // Failures in the main batch report the database message back through strErrorMsg.
                FConvert.LogFile("SaveForms.txt", "catch block 2 Form Name :" + objForm.FormName + "    Error :" + ex.Message + "    at " + System.DateTime.Now.ToString());
                strErrorMsg = ex.Message;
                // Rows already written in objTrans before the exception are not undone here.
                return false;
            }
            finally
            {
                // This block runs on every exit, including the early returns after the probe and
                // after the duplicate check, so each call logs its end when logging is on.
                if (bWriteLog)
                    FConvert.LogFile("SaveForms.txt", "finally Block Form Name :" + objForm.FormName + " at " + System.DateTime.Now.ToString());
                // Dispose runs even when Open failed, so m_dbCon must already be assigned before
                // the try.
                m_dbCon.Dispose();

            }
        }

        /// <summary>
        /// To save form Tabs
        /// </summary>
        public bool SaveImportTab(int iFormTypeId, string strCaption, string strName, ref int iTabid, int iTabType,ref string strErrorMsg,int iCompanyId, DbTransaction objtrans,bool bIshidden = false)
        {
            DbCommand objDbCmd = null;
            // Here the database lookup and the connection creation sit inside the try, so a
            // failure in either is appended to strErrorMsg instead of being thrown to the caller.
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                // This replaces whatever connection m_dbCon held from an earlier call on this
                // instance. The batch itself runs through objtrans.
                m_dbCon = m_db.CreateConnection();
                // An Open failure is caught below and appended to strErrorMsg before any row is
                // written.
                m_dbCon.Open();                

                // This adds one tab to an existing form and creates its three tables: main,
                // '_Details' with composite key (iFormId, iRowIndex), and '_Footer'. Each table's
                // 'iFormId' field is registered the same way as in the form batch, taking the next
                // id in 300001..2147483647. The table name uses the stored sFormName without
                // trimming, e.g. module 'Ab', form 'Sales', tab 'Extra Info' gives
                // 'suAb_Sales_Extra_Info'. The tab sequence is the current maximum for the form
                // plus one, so it is NULL for a form with no tabs. {2}, {3} and {4} are the
                // numeric form id, tab type and hidden flag. Name and caption go as parameters.
                string strQuery = string.Format("  Declare @iTabId int, @iTabSequence int, @TableId int\r\n" +
                                                    "Declare @TableName as nvarchar(100), @sTabName varchar(50), @DetailsTableName nvarchar(100), @FooterTableName nvarchar(100)\r\n" +
                                                    "declare @iFromRange int,@iToRange int, @iFieldId int\r\n\r\n" +
                                                    "set @sTabName=replace (rtrim(ltrim(@TabName)),' ','_')\r\n" +
                                                    "Select @TableName='su'+sModule+'_'+sFormName+'_'+@sTabName From cCore_FormDef where iFormTypeId = {2}\r\n" +
                                                    "Select @iTabSequence = max(iTabSequence)+1 from cCore_FormTabs With (ReadUnCommitted)  where iFormId={2}\r\n" +
                                                    "insert into cCore_FormTabs (sTabName,sCaption,iFormId,iTabType,iTabSequence,IsHidden)\r\n\t\t\t\t\t\t\t\t\t" +
                                                    "     values(@TabName,@Caption,{2},{3},@iTabSequence,{4})\r\n" +
                                                    "set @iTabId=@@identity\r\n" +
                                                    "insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    " select 4 ,@iTabId,iLanguageId ,@Caption from cCore_LanguageSupported\r\n" +
                                                    "Insert into cCore_FormTables(sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
	                                                    "		values (@TableName,@iTabId,0,0,0)\r\n" +
                                                    "Set @TableId = @@identity \r\n" +
                                                    "set @iFromRange=300001\r\n" +
                                                    "set @iToRange=2147483647\r\n" +
                                                    "Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                    "Insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n"+
                                                    "	values (@iFieldId,'Form Id',1,17)                             \r\n"+
                                                    "Insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                     "sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
	                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                     "iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                     " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                    "Insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                      "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                    "Insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    "        select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                                    "Declare @Query varchar(1000)\r\n"+
                                                    "Set @Query= 'create table '+ QUOTENAME(@TableName) +' (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @TableName)+' Primary key)'\r\n"+
                                                    "exec (@Query)\r\n\r\n" +

                                                     "Set @DetailsTableName = @TableName + '_'+ 'Details'\r\n" +
                                                    "Insert into cCore_FormTables(sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
	                                                    "		values (@DetailsTableName,@iTabId,1,0,0)\r\n" +
                                                    "set @TableId=@@identity\r\n\r\n" +

                                                    "set @iFromRange=300001\r\n" +
                                                    "set @iToRange=2147483647\r\n" +
                                                    "Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                    "insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n"+
                                                    "	values (@iFieldId,'Form Id',1,17)                             \r\n"+
                                                    "insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                     "sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
	                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                     "iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                     " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                    "insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                    "insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    "        select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                                "Set @Query= 'CREATE TABLE '+ QUOTENAME(@DetailsTableName) +' ([iRowIndex] [int] NOT NULL,\t[iFormId] [int] NOT NULL,\r\n" +
                                                " CONSTRAINT '+ QUOTENAME('PK_'+ @DetailsTableName)+' PRIMARY KEY CLUSTERED (\t[iFormId] ASC,\t[iRowIndex] ASC))'\r\n" +
                                                " exec (@Query)\r\n\r\n" +

                                                    "Set @FooterTableName = @TableName + '_'+ 'Footer'\r\n" +
                                                "Insert into cCore_FormTables(sTableName,iTabId,iTableType,bDefault,bMainTable)\r\n" +
	                                                "		values (@FooterTableName,@iTabId,2,0,0)\r\n" +
                                                "set @TableId=@@identity\r\n\r\n" +

                                                "set @iFromRange=300001\r\n" +
                                                    "set @iToRange=2147483647\r\n" +
                                                    "Select @iFieldId= isnull(MAX(iFieldId),@iFromRange-1)+1 from cCore_Fields With (ReadUnCommitted) where iFieldId>=@iFromRange and iFieldId<=@iToRange\r\n" +
                                                    "insert into cCore_Fields (iFieldId,sCaption,iDataTypeId,iModuleType)\r\n" +
                                                    "	values (@iFieldId,'Form Id',1,17)                             \r\n" +
                                                    "insert into cCore_FormFields (iFieldId,iTableId,sFieldName,iMaxSize,"+
                                                     "sDefaultValue,iDisplayControlType,bDefault,dMinimumValue,dMaximumValue,sVariableName,bHidden,bReadOnly,bMandatory,"+
	                                                "bInformationField,bSpellCheck,bAuditTrial,bNotAvailableForReports,bMergeField,bMassUpdate,bIncludeInQuickCreate,bCannotBeExported,bCannotBeImported,"+
                                                     "iFieldOrder,iBehaviour,bWordWrap,iScrollBar,iCharacterCasing,iTextAlign,bInternalStdField)"+
                                                     " values(@iFieldId,@TableId,'iFormId',4,'',0,1,0,0,'',1,1,1,0,0,1,0,1,1,1,0,0,0,0,0,0,0,0,1)\r\n"+
                                                    "insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    "         select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=1\r\n"+
                                                    "insert into cCore_FormLanguage (iLinkTypeId,iLinkId,iLanguageId,sCaption)\r\n" +
                                                    "        select 2,@iFieldId,iLanguageId ,'FormId' from cCore_LanguageSupported where bDefault=0\r\n\r\n" +

                                                 "Set @Query= 'CREATE TABLE '+ QUOTENAME(@FooterTableName) +'  (iFormId [int] NOT NULL constraint '+ QUOTENAME('PK_'+ @FooterTableName) +' Primary key)'\r\n" +
                                                    "exec (@Query)\r\n\r\n" +

                                                    "Select @iTabId",strName, strCaption, iFormTypeId, iTabType, ((bIshidden == true)?1:0));

                // The full batch text is logged to SaveTab.txt only when bWriteLog is set. The
                // catch below does not log, so a failure leaves only the text appended to
                // strErrorMsg.
                if (bWriteLog)
                    FConvert.LogFile("SaveTab.txt", "Tab Name :" + strName + "Query : " + strQuery);
                // The numeric values were formatted in before this line. For example, form 42, tab
                // type 0 and a hidden tab give values(@TabName,@Caption,42,0,@iTabSequence,1) in
                // the tab insert.
                objDbCmd = m_db.GetSqlStringCommand(strQuery);
                // A null name or caption is sent as an empty string, which yields a table name
                // ending in an underscore.
                m_db.AddInParameter(objDbCmd, "@TabName", DbType.String, strName ?? "");
                // The caption is stored on the tab and repeated in one language row for each
                // supported language. After SaveImportForms the form holds only 'General' at
                // sequence 0, so the first tab added here gets sequence 1.
                m_db.AddInParameter(objDbCmd, "@Caption", DbType.String, strCaption ?? "");
                // The batch ends with Select @iTabId, the identity of the inserted tab row. The
                // value is kept in m_iImportiTabId, not in the iTabid ref parameter.
                m_iImportiTabId = (int)m_db.ExecuteScalar(objDbCmd, objtrans);
                // Compared with the form batch, this tab's main table has iFormId as a plain
                // primary key with no identity, its footer ends in '_Footer' rather than
                // '_FooterDetails', and all three tables are registered with bDefault 0. A
                // non-positive id returns false without adding any message.
                if (m_iImportiTabId <= 0)
                {
                    return false;
                }

                // On success, the tab row, its field rows and its three tables exist only inside
                // objtrans until the caller commits.
                return true;
            }
            catch (Exception ex)
            {
                // Each message is appended after a line break, so an empty starting message leaves
                // a leading newline before the first error.
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                // The exception is not logged here, so the text in strErrorMsg is its only record.
                return false;
            }
            finally
            {                
                // m_dbCon is a field rather than a local, so this check covers an instance on
                // which no connection has ever been assigned.
                if (m_dbCon != null)
                    m_dbCon.Dispose();
            }
        }


        /// <summary>
        /// To save field of the form
        /// </summary>
        public bool SaveImportFormField(AddFormField objAddFieldC, ref string strErrorMsg, int iCompanyId, DbTransaction objTrans)
        {
            // bStatus holds the result of SaveImportField; a false result makes the method return
            // false at once.
            bool bStatus = false;
            if(m_db==null)
            { 
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            // CreateConnection runs before the try, so an exception from it or from GetDatabase
            // propagates to the caller, bypasses the catch below and leaves strErrorMsg unchanged.
            m_dbCon = m_db.CreateConnection();
            try
            {
                // If Open throws, control goes to the catch below before SaveImportField is
                // called.
                m_dbCon.Open();
                // The field work and its transaction handling are delegated. This wrapper only
                // owns the connection and merges errors into strErrorMsg.
                bStatus = SaveImportField(ref objAddFieldC, ref strErrorMsg, iCompanyId, objTrans);
                
                // A false result still passes through the finally, and any message is whatever
                // SaveImportField put into strErrorMsg through the reference.
                if (!bStatus)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exception messages are appended on a new line, so the messages from several
                // failed imports accumulate in one string.
                strErrorMsg = strErrorMsg + Environment.NewLine + ex.Message;
                if (objTrans != null)
                    return false;
            }
            finally
            {                
                // Close is called only when the connection is open, and Dispose then runs in every
                // case.
                if (m_dbCon.State != ConnectionState.Closed)
                    m_dbCon.Close();
                m_dbCon.Dispose();
            }  
            

            return true;
        }
        #endregion



    }
}

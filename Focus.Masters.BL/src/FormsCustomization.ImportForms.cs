/*
 * Exports form definitions with the forms they depend on, imports a full set of form definitions,
 * and copies form and security table rows from another company database into the current one. Both
 * export methods pick the requested forms out of the list held in arrAllFormDetails, follow each
 * form's Dependencies.Used entries recursively into arrAllDepFormId, merge those ids with the
 * requested ids, and load full details for each id. ImportCompleteForms loads the existing
 * customization first and passes it, with the incoming data, to CreateOrModifyForms.
 * ImportFormsData reads table names from the form metadata and builds one batch of INSERT ...
 * SELECT statements, security tables first and then form tables. It runs that batch inside a
 * transaction on m_dbCon and m_Trans. The database handle m_db is created on first use and reused
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;


namespace Focus.Masters.BL
{
    public partial class FormsCustomization
    {
        #region Variable Declaration

        #endregion

        #region Form Views
        /// <summary>
        /// Reads every form view with its caption in the given language, joining captions on
        /// iLinkId = iViewId for rows whose iLinkTypeId is 0. It returns null and puts the
        /// exception message in strErrorMsg if anything fails.
        /// </summary>
        private FormViewDetails[] GetFormsAllView(int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            // m_db is created only when it is still null, so a later call with a different
            // iCompanyId keeps using the database opened first.
            if (m_db == null)
            {
                m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            List<FormViewDetails> arrFormViewDetails = new List<FormViewDetails>();
            try
            {
                // iLanguageId is an int, so formatting it into the SQL text only ever inserts
                // digits. ReadUncommitted lets the read see rows from transactions that have not
                // yet committed.
                string strSelect = string.Format(@"SELECT iViewId,cCore_FormLanguage.sCaption as sCaption,bVisible,bDefault FROM cCore_FormView With (ReadUncommitted) 
                                    inner join cCore_FormLanguage With (ReadUncommitted)  on 
                                    cCore_FormLanguage.iLinkId = cCore_FormView.iViewId and iLanguageId = {0} and cCore_FormLanguage.iLinkTypeId=0",
                                           iLanguageId);
                dbCmd = m_db.GetSqlStringCommand(strSelect);
                using (IDataReader objReader = m_db.ExecuteReader(dbCmd))
                {
                    while (objReader.Read())
                    {
                        FormViewDetails objFormView = new FormViewDetails();
                        objFormView.ViewId = Convert.ToInt32(objReader["iViewId"]);
                        objFormView.Caption = objReader["sCaption"].ToString();
                        objFormView.IsVisible = Convert.ToBoolean(objReader["bVisible"]);
                        objFormView.Default = Convert.ToBoolean(objReader["bDefault"]);
                        arrFormViewDetails.Add(objFormView);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // The command's connection is closed only if it is still open, whether the read
                // succeeded or threw.
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
            return arrFormViewDetails.ToArray();
        }
        #endregion

        #region Import Form
        /// <summary>
        /// Forms is filled only when at least one requested entry has IsFormSetting set and matches
        /// a known form. Otherwise the dependency walk still runs, but Forms is left unassigned.
        /// Views is always an empty array.
        /// </summary>
        public FormImportExportData GetFormsExport(int iUserID, FormExport[] arrFormExport, int iLanguageId, int iCompanyId, ref string strErrorMsg, bool bIsWithoutDep = false)
        {
            m_IsFromFormExport = true;
            bool IsSelected = false;
            arrAllFormDetails = GetFormsList(ref strErrorMsg, iLanguageId, 0, iCompanyId);
            FormDetail[] arrAllForms = null;
            // Keeps only forms whose type id appears in an entry with IsFormSetting true. For
            // example, requests {101, true} and {102, false} select only form 101.
            arrAllForms = arrAllFormDetails.Where(p => arrFormExport.Where(k => k.IsFormSetting == true).Select(q => q.FormTypeID).Distinct().Contains(p.FormTypeId)).ToArray();
            if (arrAllForms != null && arrAllForms.Length > 0)
            {
                IsSelected = true;
            }
            else
            {
                // No form-setting entry matched, so every requested type id that is a known form
                // seeds the dependency walk.
                arrAllForms = arrAllFormDetails.Where(p => arrFormExport.Select(q => q.FormTypeID).Distinct().Contains(p.FormTypeId)).ToArray();
            }

            for (int i = 0; i < arrAllForms.Length; i++)
            {
                // Each call adds the ids of forms this one uses, and the forms they use in turn,
                // to arrAllDepFormId.
                CheckAllDepFormTest(arrAllForms[i]);
            }

            int[] arrForms = null;
            FormImportExportData objDetails = new FormImportExportData();

            // Union drops repeated ids and the query below sorts them ascending. For example,
            // dependency ids {5, 3} and requested ids {3, 7} give {5, 3, 7}, which becomes {3, 5,
            // 7}.
            arrForms = arrAllDepFormId.ToArray().Distinct().Union(arrFormExport.Select(q => q.FormTypeID).Distinct()).ToArray();
            var query = from v in arrForms
                        orderby v
                        select v;
            arrForms = query.ToArray();
            if (IsSelected)
            {
                List<FormDetail> lstFormDetails = new List<FormDetail>();
                for (int i = 0; i < arrForms.Length; i++)
                {

                    int iFormTypeId = Convert.ToInt32(arrForms[i]);
                    ExModType eType = ExModType.Update;
                    FormDetail objDetail = new FormDetail();
                    // Details are loaded in Update mode with the alternate language held in
                    // m_iAtlLang, which GetAllFormsCustomization sets.
                    objDetail = GetFormDetails(iFormTypeId, iUserID, iCompanyId, iLanguageId, true, true, ref strErrorMsg, m_iAtlLang, eType);
                    lstFormDetails.Add(objDetail);
                }
                objDetails.Forms = lstFormDetails.ToArray();
            }
            objDetails.Views = new FormDetail[0];
            return objDetails;
        }

        /// <summary>
        /// Get Default master data export. Exports all master forms with their form settings.
        /// </summary>
        /// <param name="iUserID"></param>
        /// <param name="arrFormExport"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="bIsWithoutDep"></param>
        /// <returns></returns>
        public FormImportExportData GetDefaultMasterFormsExport(int iUserID, FormExport[] arrFormExport, int iLanguageId, int iCompanyId, ref string strErrorMsg, bool bIsWithoutDep = false)
        {
            // The incoming arrFormExport is discarded. It is rebuilt from GetAllFormsList with
            // IsFormSetting true and no views or authorisation for every form, so the method then
            // follows the same path as GetFormsExport.
            m_IsFromFormExport = true;
            bool IsSelected = false;
            List<FormExport> lstFormExports = new List<FormExport>();

            arrAllFormDetails = GetAllFormsList(ref strErrorMsg, iLanguageId, 0, iCompanyId);
            //Method is used to get all Master Form List.
            foreach (var objForms in arrAllFormDetails)
            {
                FormExport objFormExport = new FormExport();
                objFormExport.FormTypeID = objForms.FormTypeId;
                objFormExport.IsFormSetting = true;
                objFormExport.IsViews = false;
                objFormExport.IsAutherization = false;
                lstFormExports.Add(objFormExport);
            }

            arrFormExport = lstFormExports.ToArray();
            FormDetail[] arrAllForms = null;

            // Every rebuilt entry has IsFormSetting true, so this matches every listed form. The
            // else branch runs only when the list is empty, and then it also yields nothing.
            arrAllForms = arrAllFormDetails.Where(p => arrFormExport.Where(k => k.IsFormSetting == true).Select(q => q.FormTypeID).Distinct().Contains(p.FormTypeId)).ToArray();
            if (arrAllForms != null && arrAllForms.Length > 0)
            {
                IsSelected = true;
            }
            else
            {
                arrAllForms = arrAllFormDetails.Where(p => arrFormExport.Select(q => q.FormTypeID).Distinct().Contains(p.FormTypeId)).ToArray();
            }

            for (int i = 0; i < arrAllForms.Length; i++)
            {
                CheckAllDepFormTest(arrAllForms[i]);
            }

            int[] arrForms = null;
            FormImportExportData objDetails = new FormImportExportData();

            // As in GetFormsExport, dependency ids and requested ids are merged without duplicates
            // and then sorted ascending.
            arrForms = arrAllDepFormId.ToArray().Distinct().Union(arrFormExport.Select(q => q.FormTypeID).Distinct()).ToArray();
            var query = from v in arrForms
                        orderby v
                        select v;
            arrForms = query.ToArray();
            if (IsSelected)
            {
                List<FormDetail> lstFormDetails = new List<FormDetail>();
                for (int i = 0; i < arrForms.Length; i++)
                {

                    int iFormTypeId = Convert.ToInt32(arrForms[i]);
                    ExModType eType = ExModType.Update;
                    FormDetail objDetail = new FormDetail();
                    objDetail = GetFormDetails(iFormTypeId, iUserID, iCompanyId, iLanguageId, true, true, ref strErrorMsg, m_iAtlLang, eType);
                    lstFormDetails.Add(objDetail);
                }
                objDetails.Forms = lstFormDetails.ToArray();
            }
            objDetails.Views = new FormDetail[0];
            return objDetails;
        }

        /// <summary>
        /// Walks dependencies depth first. An id is added to arrAllDepFormId before recursing into
        /// that form, so a cycle such as A uses B and B uses A stops at the second visit. For
        /// example, if A uses B and B uses C, the list gains B and then C. First() throws if a used
        /// MasterId has no entry in arrAllFormDetails.
        /// </summary>
        private void CheckAllDepFormTest(FormDetail objFormSelected)
        {
            if (objFormSelected.Dependencies.Used != null)
            {
                for (int i = 0; i < objFormSelected.Dependencies.Used.Length; i++)
                {
                    if (!arrAllDepFormId.Contains(objFormSelected.Dependencies.Used[i].MasterId))
                    {
                        arrAllDepFormId.Add(objFormSelected.Dependencies.Used[i].MasterId);
                        FormDetail objFormDetails = arrAllFormDetails.Where(p => p.FormTypeId == objFormSelected.Dependencies.Used[i].MasterId).First();
                        CheckAllDepFormTest(objFormDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 on success and 0 on any failure, with the reason in strErrorMsg. The language
        /// ids and the reindex flag are stored in fields before any work starts.
        /// </summary>
        public int ImportCompleteForms(FormImportExportData objFormImportExportData, int iCompanyId, int iLanguageId, int iAltLanguageId, int iUserID, bool IsFromReindex, ref string strErrorMsg)
        {
            try
            {
                m_IsFromReindex = IsFromReindex;
                iLangId = iLanguageId;
                iAlternateLangId = iAltLanguageId;
                // Text already present in strErrorMsg on entry stops the import before anything is
                // read. strErrorMsg must not be null here, or the Length check throws and lands in
                // the catch.
                if (strErrorMsg.Length > 0)
                {
                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error in Getting MenuIndex";
                    return 0;
                }
                FormDetail[] arrExisting = GetAllFormsCustomization(iUserID, ref strErrorMsg, iLanguageId, iAltLanguageId, iCompanyId);
                if (strErrorMsg.Length > 0)
                {
                    strErrorMsg = strErrorMsg + Environment.NewLine + "Error in Getting Existing FormDetails";
                    return 0;
                }
                // Failure is reported either by a false result or by error text left in
                // strErrorMsg. Either one makes the method return 0.
                bool blnCreateModify = CreateOrModifyForms(objFormImportExportData, arrExisting, iCompanyId, iLanguageId, iAltLanguageId, ref strErrorMsg);
                if (blnCreateModify != true)
                {
                    return 0;
                }
                if (strErrorMsg.Length > 0)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                // The exception text is appended straight onto any existing message, with no
                // separator.
                strErrorMsg = strErrorMsg + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Loads full details in Update mode for every form in the list and stores the alternate
        /// language in m_iAtlLang first, for use by later GetFormDetails calls. On an exception it
        /// returns null with the message in strErrorMsg.
        /// </summary>
        public FormDetail[] GetAllFormsCustomization(int iUserID, ref string strErrorMsg, int iLanguageId, int iAltLanguageId, int iCompanyId, int[] arrMaste0rTypeId = null)
        {
            try
            {
                m_iAtlLang = iAltLanguageId;
                FormDetail[] arrAllForms = null;
                ExModType eType = ExModType.Update;
                // Both branches make the same call, so arrMaste0rTypeId does not change which
                // forms are loaded.
                if (arrMaste0rTypeId == null)
                {
                    arrAllForms = GetFormsList(ref strErrorMsg, iLanguageId, 0, iCompanyId);
                }
                else
                {
                    arrAllForms = GetFormsList(ref strErrorMsg, iLanguageId, 0, iCompanyId);
                }
                List<FormDetail> lstFormDetails = new List<FormDetail>();
                for (int i = 0; i < arrAllForms.Length; i++)
                {
                    FormDetail objDetail = new FormDetail();
                    // strErrorMsg is not checked inside the loop, so a failure for one form does
                    // not stop the others from loading.
                    objDetail = GetFormDetails(arrAllForms[i].FormTypeId, iUserID, iCompanyId, iLanguageId, true, true, ref strErrorMsg, m_iAtlLang, eType);
                    lstFormDetails.Add(objDetail);
                }
                return lstFormDetails.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Copies rows from the database named strOldCompName into the current company database.
        /// Returns true after a commit, or false with the reason in strErrorMessege.
        /// </summary>
        public bool ImportFormsData(ref string strErrorMessege, int iCompanyId, string strOldCompName)
        {
            List<DuplicateForm> lstForm = new List<DuplicateForm>();
            if (m_db == null)
            {
                m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            }

            ReturnMessege objRetMsg = new ReturnMessege();
            objRetMsg.ErrorMessege = "";
            DbCommand dbCmd = null;
            dbCmd = m_db.DbProviderFactory.CreateCommand();
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    // The transaction covers only the final batch. The metadata read below is
                    // executed without m_Trans.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // Rows for main tables come first, then the rest ordered by table type and
                    // form id. This order carries through to the insert statements, so main tables
                    // are filled before the other tables in the batch.
                    string strSelect = @"select sTableName,bMainTable,iFormTypeId from cCore_FormDef  With (ReadUncommitted) 
                                    join cCore_FormTabs  With (ReadUncommitted) on cCore_FormTabs.iFormId=cCore_FormDef.iFormTypeId
                                    join  cCore_FormTables  With (ReadUncommitted) on cCore_FormTables.iTabId=cCore_FormTabs.iTabId  
                                    order by  bMainTable desc,bTableType,iFormTypeId
                                   ";
                    dbCmd = m_db.GetSqlStringCommand(strSelect);
                    dbCmd.CommandTimeout = 0;
                    IDataReader objReader = m_db.ExecuteReader(dbCmd);
                    while (objReader.Read())
                    {
                        DuplicateForm ObjForm = new DuplicateForm();
                        ObjForm.TableName = objReader["sTableName"] == null ? "" : objReader["sTableName"].ToString();
                        ObjForm.IsMainTable = objReader["bMainTable"] != null && Convert.ToBoolean(objReader["bMainTable"]);
                        ObjForm.FormTypeId = objReader["iFormTypeId"] == null ? 0 : Convert.ToInt32(objReader["iFormTypeId"]);
                        lstForm.Add(ObjForm);
                    }
                    objReader.Close();
                    System.Text.StringBuilder objStrBuilder = new System.Text.StringBuilder();
                    // Security tables are copied before any form tables.
                    objStrBuilder.Append(AppendSecurityTables(iCompanyId, strOldCompName, ref strErrorMessege));
                    // An error while building the statements returns false without committing. The
                    // using block then disposes the connection.
                    if (strErrorMessege.Trim().Length > 0)
                    {
                        return false;
                    }
                    for (int i = 0; i < lstForm.Count; i++)
                    {
                        objStrBuilder.Append(GetFormTableQuery(lstForm[i].TableName, iCompanyId, strOldCompName, ref strErrorMessege, lstForm[i].IsMainTable, ""));
                        if (strErrorMessege.Trim().Length > 0)
                        {
                            return false;
                        }
                    }

                    // All inserts run as one batch inside the transaction. A CommandTimeout of 0
                    // lets the batch run with no time limit.
                    dbCmd = m_db.GetSqlStringCommand(objStrBuilder.ToString());
                    dbCmd.CommandTimeout = 0;
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);

                    m_Trans.Commit();
                }
                catch (Exception x)
                {
                    // The full exception is written to the import log, then the whole batch is
                    // rolled back and only the message goes back to the caller.
                    FConvert.LogFile(strImportLogBC, string.Format("Form -Log:	{0}	 METHOD:{1} 	  Message-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Errro: " + x.ToString()));
                    m_Trans.Rollback();
                    strErrorMessege = x.Message;
                    return false;
                }
                finally
                {
                    if (m_dbCon != null && m_dbCon.State == System.Data.ConnectionState.Open)
                    {
                        m_dbCon.Close();
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Builds copy statements for a fixed list of language and security tables, in the order
        /// listed. Tables flagged true are copied with IDENTITY_INSERT on. The filters skip
        /// language ids of 0 or less and user ids of 0 or 1.
        /// </summary>
        private string AppendSecurityTables(int iCompanyId, string strOldCompName, ref string strError)
        {
            System.Text.StringBuilder objStrBuilder = new System.Text.StringBuilder();
            try
            {
                // Each failing call overwrites strError with its own message and adds an empty
                // string, so only the last failure's message reaches the caller.
                objStrBuilder.Append(GetFormTableQuery("cCore_LanguageSupported", iCompanyId, strOldCompName, ref strError, false, " where iLanguageId>0 "));
                objStrBuilder.Append(GetFormTableQuery("mSec_ProfileHeader", iCompanyId, strOldCompName, ref strError, true, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_ProfileDetails", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_PasswordPolicy", iCompanyId, strOldCompName, ref strError, true, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RoleHeader", iCompanyId, strOldCompName, ref strError, true, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RolesProfiles", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RolesExtraRights", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RolesForms", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RolesFormTrees", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_RoleTransRights", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_Users", iCompanyId, strOldCompName, ref strError, true, " WHERE iUserId>1 "));
                objStrBuilder.Append(GetFormTableQuery("mSec_UserDomains", iCompanyId, strOldCompName, ref strError, true, ""));
                objStrBuilder.Append(GetFormTableQuery("mSec_UsersPOS", iCompanyId, strOldCompName, ref strError, false, ""));
                objStrBuilder.Append(GetFormTableQuery("tSec_PasswordHistory", iCompanyId, strOldCompName, ref strError, false, ""));
            }
            catch (Exception x)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Form -Log:	{0}	 METHOD:{1} 	  Message-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Errro: " + x.ToString()));
                strError = x.Message;
                return "";
            }
            return objStrBuilder.ToString();
        }

        /// <summary>
        /// Builds one statement that copies every column of strTableName from the same table in
        /// strOldCompName. For a main table X with columns a and b from company Co, the result is
        /// roughly: SET IDENTITY_INSERT X ON Insert Into X ( a , b ) Select a , b from [Co]..X With
        /// (ReadUncommitted) SET IDENTITY_INSERT X off ;
        /// </summary>
        public string GetFormTableQuery(string strTableName, int iCompanyId, string strOldCompName, ref string strError, bool IsMainTable, string strAppendWhere)
        {
            try
            {
                DbCommand dbCmd;
                IDataReader objReader;
                List<string> listCol = new List<string>();
                // The where 1=0 query returns no rows, only the column names of the table in the
                // current database. Those names are then used for both sides of the copy.
                string strSelect = string.Format("Select * from {0}  With (ReadUncommitted)  where 1=0", strTableName);
                dbCmd = m_db.GetSqlStringCommand(strSelect);
                dbCmd.CommandTimeout = 0;
                objReader = m_db.ExecuteReader(dbCmd);
                for (int i = 0; i < objReader.FieldCount; i++)
                {
                    string str = objReader.GetName(i);
                    listCol.Add(str);
                }
                objReader.Close();
                string strColumns = GetStringFrmList(listCol);
                System.Text.StringBuilder objStrBuilder = new System.Text.StringBuilder();
                if (IsMainTable)
                {
                    objStrBuilder.Append(" SET IDENTITY_INSERT ");
                    objStrBuilder.Append(strTableName.ToString());
                    objStrBuilder.Append("  ");
                    objStrBuilder.Append(" ON ");
                }
                objStrBuilder.Append(" Insert Into  ");
                objStrBuilder.Append(strTableName.ToString());
                objStrBuilder.Append(" ( ");
                objStrBuilder.Append(strColumns);
                objStrBuilder.Append(" ) ");
                objStrBuilder.Append(" Select  ");
                objStrBuilder.Append(strColumns);
                objStrBuilder.Append("  from ");
                // The name is wrapped in brackets and any ] inside it is doubled. An empty or null
                // name produces ..TableName, which SQL Server resolves in the current database.
                objStrBuilder.Append(string.IsNullOrEmpty(strOldCompName) ? strOldCompName : "[" + strOldCompName.Replace("]", "]]") + "]");
                objStrBuilder.Append("..");
                objStrBuilder.Append(strTableName);
                objStrBuilder.Append(" With (ReadUncommitted) ");
                // For main tables the extra filter is placed before identity insert is switched
                // back off. For other tables it is appended only when it is not blank.
                if (IsMainTable)
                {
                    objStrBuilder.Append(strAppendWhere);
                    objStrBuilder.Append(" SET IDENTITY_INSERT ");
                    objStrBuilder.Append(strTableName);
                    objStrBuilder.Append("  ");
                    objStrBuilder.Append(" off ");
                }
                if (!IsMainTable && strAppendWhere.Trim().Length > 0)
                {
                    objStrBuilder.Append(strAppendWhere);
                }
                objStrBuilder.Append(" ; ");
                objStrBuilder.AppendLine();
                return objStrBuilder.ToString();
            }
            catch (Exception x)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Form -Log:	{0}	 METHOD:{1} 	  Message-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Errro: " + x.ToString()));
                strError = x.Message;
                return "";
            }
        }

        /// <summary>
        /// Joins the names with " , ". An empty list gives an empty string, and any exception is
        /// logged and also gives an empty string.
        /// </summary>
        private string GetStringFrmList(List<string> lst)
        {
            System.Text.StringBuilder objStrBuilder = new System.Text.StringBuilder();
            try
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    if (i > 0)
                    {
                        objStrBuilder.Append(" , ");
                    }
                    objStrBuilder.Append(lst[i].ToString());
                }
            }
            catch (Exception x)
            {
                FConvert.LogFile(strImportLogBC, string.Format("Form -Log:	{0}	 METHOD:{1} 	  Message-:{2}", DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Errro: " + x.ToString()));
                return "";
            }
            return objStrBuilder.ToString();
        }
        #endregion
    }
}

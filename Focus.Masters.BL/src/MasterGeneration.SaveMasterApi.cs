/*
 * SaveMaster validates one master record sent through the API and writes it to the company
 * database on a single connection, in two transactions. It first resolves the master table and
 * type, then checks rules, unique constraints and name or code clashes. The first transaction
 * writes the main row, header tables, body tables, product attributes or fixed-asset copies, and
 * date alerts, and is committed. A second transaction covers authorization, auto trees and product
 * outlet data. Portal users, external modules and the in-memory update run after the connection
 * closes. Helpers read shared instance fields set here (m_objMasterAPI, m_db, m_dbCon, m_Trans,
 * m_arrMAPITable, m_bUpdateMode), so the order of steps matters.
 */
using DatabaseFactory = Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Focus.Masters.BL
{
    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Returns the saved record id on success and -1 when validation fails. It returns 0 when
        /// an exception occurs before the first commit or when the CRM default step fails. strError
        /// must be non-null on entry, because it is trimmed and measured throughout. After any
        /// failure it holds the message.
        /// </summary>
        public int SaveMaster(MasterAPI objMasterAPI, ref string strError, int iCompanyId, int iUserId)
        {
            // action is passed into UpdateLog and replaced by its result, so the Save entry
            // written in finally receives what the first Update entry returned.
            int action = 0;
            // -1 means the authorization status has not been read yet. The edit path fills it in;
            // otherwise it is read near the end, before the in-memory step.
            int preAuthStatus = -1;
            // bl and securityLog are created only when IsAuditLogEnable is true, and finally uses
            // them under the same check.
            Utilities bl = null;
            SecurityLog securityLog = null;

            //Securitylogging
            if (IsAuditLogEnable)
            {
                bl = new Utilities();
                securityLog = new SecurityLog();
                securityLog.ModuleId = MenuTypes.Master;
                securityLog.ScreenId = objMasterAPI.MasterTypeId;
                securityLog.RecordId = objMasterAPI.MasterId;
                // The first audit entry is written as an Update before any work is done. finally
                // rewrites the same object as a Save carrying the outcome.
                securityLog.ActionType = AuditActionType.Update;
                securityLog.ActionId = LogActions.ImportMaster;
                securityLog.Source = (ActionSource)(byte)iAuditSource;
                securityLog.LogId = iAuditLogId;
                securityLog.IntVal = 0;
                securityLog.LongVal = 0;
                securityLog.StringVal = string.Empty;

                action = bl.UpdateLog(securityLog, iCompanyId, action, this.m_objCalType);
            }

            // iReturnVal is the id every later step uses: for a new record it is the id returned
            // by the insert, and for an edit it is the supplied MasterId.
            int iReturnVal = 0;
            bool bIsNew = false;
            // bTransOpen tells the inner catch whether m_Trans still needs a rollback.
            // bRecordCommitted tells it whether the first transaction already succeeded, in which
            // case processing continues instead of returning 0.
            bool bTransOpen = false;
            bool bRecordCommitted = false;

            try
            {
                // Diagnostic lines guarded by bWriteLog go to the file named by strCompCode
                // followed by "MasterLogBC.txt".
                if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                        string.Format("{0}MasterLogBC.txt", strCompCode),
                        string.Format("Master -Log:\t{0}\t METHOD:{1} \t  API Version {2}",
                        DateTime.Now, "InsertMAPIHeaderTablesData", 1));
                // These request values are copied into instance fields because the helper methods
                // called below read them from there rather than taking parameters.
                m_iLanguageId = objMasterAPI.LanguageId;
                m_iAltLanguageId = objMasterAPI.AlternateLanguageId;
                m_iDefLangId = GetDefaultLangId(iCompanyId);
                IsMemoryDb(iCompanyId);
                iMasterTypeId = objMasterAPI.MasterTypeId;
                bIdSuppliedForMasters = objMasterAPI.IdSuppliedForMasters;

                if (objMasterAPI.MasterTypeId == (int)MasterTypes.Product)
                {
                    // Only product masters refresh the 3PL flag here.
                    m_Is3PlEnable = Is3PlEnable(iCompanyId);
                }


                // The request is passed by ref, so this call can change the object objMasterAPI
                // refers to before any of the steps below read it.
                SetBodyTableNamesForApi(ref objMasterAPI, iCompanyId);

                if (bWriteLog)
                {
                    Focus.Common.DataStructs.FConvert.LogFile(
                                 string.Format("{0}MasterLogBC.txt", strCompCode),
                                 string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                 DateTime.Now, "SaveMaster", "---------------------------New Record -----------------------------" + objMasterAPI.Name
                                ));
                    Focus.Common.DataStructs.FConvert.LogFile(
                                 string.Format("{0}MasterLogBC.txt", strCompCode),
                                 string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                 DateTime.Now, "SaveMaster", "On Enter ParentId=" + objMasterAPI.ParentId
                                ));

                    Focus.Common.DataStructs.FConvert.LogFile(
                                 string.Format("{0}MasterLogBC.txt", strCompCode),
                                 string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                 DateTime.Now, "InsertMAPIMainTableData", "On Enter MasterId=" + objMasterAPI.MasterId));

                    Focus.Common.DataStructs.FConvert.LogFile(
                                string.Format("{0}MasterLogBC.txt", strCompCode),
                                string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                DateTime.Now, "InsertMAPIMainTableData", "On Enter Name=" + objMasterAPI.Name));
                    Focus.Common.DataStructs.FConvert.LogFile(
                                  string.Format("{0}MasterLogBC.txt", strCompCode),
                                  string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                  DateTime.Now, "InsertMAPIMainTableData", "On Enter Code=" + objMasterAPI.Code));
                }

                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                //Check for null in MasterAPI
                if (objMasterAPI != null)
                {
                    // A null Alias is turned into an empty string so later Trim calls on it do not
                    // fail. Further down, an empty alias is replaced by the Name.
                    if (objMasterAPI.Alias == null)
                    {
                        objMasterAPI.Alias = "";
                    }
                }

                // An existing m_db is reused; a database object is created only when none is set
                // yet.
                if (m_db == null) // To handle Concurrency
                    m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, ConstantsDecision.INT_NEG_ONE, false); // by defualt connection String 1 Database is used.

                #region Master MAPI Validation

                // From here m_objMasterAPI and objMasterAPI refer to the same object, so a change
                // through either name is visible through the other.
                m_objMasterAPI = objMasterAPI;
                m_iCompanyId = iCompanyId;

                // The default table name is "m" + module + "_" + master name; for example, an
                // empty module and master name "Account" give "m_Account". GetMasterInfo can
                // replace it, because it is passed by ref.
                string strMasterTableName = "m" + objMasterAPI.ModuleName + "_" + objMasterAPI.MasterName;
                // An empty module name is treated as "Core".
                string sModuleName = objMasterAPI.ModuleName == "" ? "Core" : objMasterAPI.ModuleName;

                if (!bAdvanceImporting)
                {
                    GetMasterInfo(ref strMasterTableName, sModuleName, objMasterAPI.MasterTypeId, ref strError);
                }

                // The resolved module name, "Core" when none was given, is written back onto the
                // request object.
                m_objMasterAPI.ModuleName = sModuleName;
                if (objMasterAPI.ModuleName.Length == 0 && sModuleName.Length > 0)
                {
                    objMasterAPI.ModuleName = sModuleName;
                }
                if (objMasterAPI.MasterName.Length == 0 && strMasterTableName.Length > 0)
                {
                    if (strMasterTableName.Contains("_"))
                    {
                        // The master name is taken as everything after the first underscore. For
                        // "mCore_Account", IndexOf("_") is 5 and the length is 13, so Substring(6,
                        // 7) gives "Account".
                        objMasterAPI.MasterName = strMasterTableName.Substring(strMasterTableName.IndexOf("_") + 1, strMasterTableName.Length - strMasterTableName.IndexOf("_") - 1);
                    }
                }

                // At least one of a positive type id or a non-blank master name is required to
                // locate the master.
                if (objMasterAPI.MasterTypeId <= 0 && objMasterAPI.MasterName.Trim().Length == 0)
                {
                    strError = "Master Type Id or Master Name is Mandatory";
                    return -1;
                }
                if (objMasterAPI.MasterTypeId > 0)
                {
                    if (string.IsNullOrEmpty(strMasterTableName))
                    {
                        strError = "No Master Exist with this Master Type Id i.e" + objMasterAPI.MasterTypeId;
                        return -1;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(strMasterTableName))
                    {
                        strError = "No Master Exist with this Master Name i.e" + objMasterAPI.MasterName;
                        return -1;
                    }
                    else
                    {
                        // iMasterTypeId was copied from the non-positive request value at the
                        // start, so it is positive here only if a call made since then set it.
                        // That id is then written to both references of the request.
                        if (iMasterTypeId > 0)
                        {
                            m_objMasterAPI.MasterTypeId = objMasterAPI.MasterTypeId = iMasterTypeId;
                        }
                        else
                        {
                            strError = "No Master Exist with this Master Name i.e" + objMasterAPI.MasterName;
                            return -1;
                        }
                    }
                }
                m_StrMainTableName = strMasterTableName;
                // Catches any error that GetMasterInfo reported through strError, whichever lookup
                // path was taken.
                if (strError.Trim().Length > 0)
                {
                    return -1;
                }

                // Runs after m_StrMainTableName has been set on the line above.
                AddMainTableFields();
                if (!bAdvanceImporting)
                {
                    // When bAdvanceImporting is true, this step, the unique-constraint and name
                    // checks, and the loading of m_arrMAPITable are all skipped. In that mode
                    // m_arrMAPITable must already hold the table list, because the header and body
                    // split below reads it.
                    m_lstMAPIRules = GetRuleConditions(ref strError, objMasterAPI.MasterTypeId);
                }

                if (strError.Trim().Length > 0)
                {
                    return -1;
                }
                // Unique Constraints functions
                if (!bAdvanceImporting)
                {
                    UniqueConstraints[] arrUniqueConstarints = GetUniqueConstraintsMAPI(objMasterAPI, ref strError);
                    if (strError.Length > 0)
                    {
                        return -1;
                    }
                    if (objMasterAPI.Importing)
                    {
                        // When importing, MasterId is looked up from the name or code according to
                        // m_bMasterSearchType. A record that already exists therefore takes the
                        // update path further down instead of being inserted again.
                        objMasterAPI.MasterId = GetMasterId(objMasterAPI.Name, objMasterAPI.Code, strMasterTableName, m_bMasterSearchType, iCompanyId);
                    }
                    UniqueConstraintsReturnMessege ReturnMess = CheckUniqueContraints(objMasterAPI.TreeId, arrUniqueConstarints, objMasterAPI.MasterId, objMasterAPI.MasterTypeId, iCompanyId);
                    // An error message returned by the constraint check takes priority. Only
                    // without one is the Exist flag examined.
                    if (ReturnMess.ErrorMessege != null && ReturnMess.ErrorMessege.Length > 0)
                    {
                        strError = ReturnMess.ErrorMessege;
                        return -1;
                    }
                    if (ReturnMess.Exist)
                    {
                        // Uses the returned message when there is one; otherwise it builds one
                        // from the clashing field name.
                        strError = ReturnMess.ErrorMessege != null && ReturnMess.ErrorMessege != "" ? ReturnMess.ErrorMessege : "Unique constraint Exists on -->" + ReturnMess.FieldName;
                        ReturnMess.Save = false;
                        return -1;
                    }
                }
                #endregion

                // The using disposes the connection at the end of the try below, which is its
                // body. m_dbCon holds the same connection for the helpers.
                using (DbConnection dbCon = m_dbCon = m_db.CreateConnection())

                try
                {
                    m_dbCon.Open(); // opened connection

                    // m_Trans is the transaction the helper methods enlist in. Every failure path
                    // up to the first commit rolls it back before returning.
                    m_Trans = m_dbCon.BeginTransaction();
                    bTransOpen = true;
                    #region Rollback
                    if (objMasterAPI != null)
                    {
                        #region Record Level Validation

                        if (strError.Trim().Length > 0)
                        {
                            // count is incremented only on these record-level validation
                            // rollbacks. Later failures roll back without touching it.
                            count++;
                            m_Trans.Rollback();
                            return -1;
                        }

                        // m_bMasterSearchType selects the identifier that must be present: true
                        // requires a Name, false requires a Code.
                        if (m_bMasterSearchType)
                        {
                            if (objMasterAPI.Name == null || objMasterAPI.Name.Trim().Length == 0)
                            {
                                strError = string.Format(" Name is Mandatory which is not supplied for code : {0} ", objMasterAPI.Code);
                            }
                        }
                        else
                        {
                            if (objMasterAPI.Code == null || objMasterAPI.Code.Trim().Length == 0)
                            {
                                strError = string.Format(" Code is Mandatory which is not supplied for Name : {0}", objMasterAPI.Name);
                            }
                        }


                        if (strError.Trim().Length > 0)
                        {
                            count++;
                            m_Trans.Rollback();
                            return -1;
                        }


                        #region CheckNameCode - Check Name or Code exists or Not
                        // This log line and the next are not guarded by bWriteLog; they go to
                        // strImportLogBC.
                        Focus.Common.DataStructs.FConvert.LogFile(strImportLogBC,
                            string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                            DateTime.Now, MethodBase.GetCurrentMethod().Name, "Before Entering Condition: "));
                        if (!bAdvanceImporting)
                        {
                            #region
                            Focus.Common.DataStructs.FConvert.LogFile(strImportLogBC,string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",DateTime.Now, MethodBase.GetCurrentMethod().Name, "Before Checking Condition: "));

                            // The same m_bMasterSearchType flag decides whether the clash is
                            // reported on the code or on the name.
                            if (CheckNameExist(objMasterAPI.Name, objMasterAPI.Code, strMasterTableName, m_bMasterSearchType, objMasterAPI.MasterId, iCompanyId))
                            {
                                if (!m_bMasterSearchType)
                                {
                                    strError = "Code  Already Exist :- " + objMasterAPI.Code;
                                }
                                else
                                {
                                    strError = "Name  Already Exist :- " + objMasterAPI.Name;
                                }
                                if (strError.Trim().Length > 0)
                                {
                                    count++;
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }

                            #region Convert Null to String.Empty
                            // A blank alias defaults to the Name. When searching by name, the
                            // alias is then checked for duplicates in the request's language.
                            if (objMasterAPI.Alias == null || objMasterAPI.Alias.Trim().Length == 0)
                                objMasterAPI.Alias = objMasterAPI.Name;
                            if (m_bMasterSearchType)
                            {
                                strError = CheckNameExistInLanguage(strMasterTableName, objMasterAPI.Alias, objMasterAPI.MasterId, objMasterAPI.LanguageId);
                                if (strError.Trim().Length > 0)
                                {
                                    m_Trans.Rollback();
                                    return -1;
                                }
                            }

                            #endregion
                            #endregion

                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                                      string.Format("{0}MasterLogBC.txt", strCompCode),
                                      string.Format("Master -Log:\t{0}\t METHOD:{1} \t  MasterId-:{2}",
                                      DateTime.Now, "SaveMaster", "UpdateMAPIMainTableData : " + objMasterAPI.MasterId
                                     ));
                            // Loads the table and field definitions for this master type. Header
                            // and body tables are separated from this array further down by
                            // TableType.
                            m_arrMAPITable = GetMasterAPITablesNFields(objMasterAPI.MasterTypeId);
                        }

                        #endregion

                        // A MasterId of 0 means a new record. Later steps test MasterId == 0 again
                        // to mean new, and use iReturnVal as the record id.
                        if (objMasterAPI.MasterId == 0)
                        {
                            bIsNew = true;
                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                                  string.Format("{0}MasterLogBC.txt", strCompCode),
                                  string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                                  DateTime.Now, "SaveMaster", "Before Insert ParentId=" + objMasterAPI.ParentId.ToString()
                                ));
                            iReturnVal = InsertMAPIMainTableData(objMasterAPI, ref strError, strMasterTableName);
                            if (strError.Trim().Length > 0)
                            {
                                m_Trans.Rollback();
                                return -1;
                            }
                        }
                        else
                        {
                            // m_bUpdateMode is set to true only on this edit path. The date-alert
                            // and authorization steps read it.
                            m_bUpdateMode = true;
                            iReturnVal = (int)objMasterAPI.MasterId;
                            bCreateNewRevision = objMasterAPI.CreateNewRevision;
                            // When a new revision is requested, the revision data is written
                            // before UpdateMAPIMainTableData runs, inside the same transaction.
                            if (objMasterAPI.CreateNewRevision)
                            {
                                InsertRevisionData(iMasterTypeId, objMasterAPI.MasterId, objMasterAPI.RevisionDate);
                            }
                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                                   string.Format("{0}MasterLogBC.txt", strCompCode),
                                   string.Format("Master -Log:\t{0}\t METHOD:{1} \t  MasterId-:{2}",
                                   DateTime.Now, "SaveMaster", "Inside Update Condition "));
                            UpdateMAPIMainTableData(objMasterAPI, ref strError, strMasterTableName, iCompanyId, iUserId);
                            if (strError.Trim().Length > 0)
                            {
                                m_Trans.Rollback();
                                return -1;
                            }
                        }
                        // Header tables are the entries with TableType false; body tables are
                        // those with TableType true.
                        MAPITable[] MAPITableHeader = m_arrMAPITable.Where(p => !p.TableType).ToArray();
                        if (objMasterAPI.HeaderData != null && MAPITableHeader != null && MAPITableHeader.Length > 0)
                        {
                            bool bIsUpdate = objMasterAPI.MasterId == 0 ? false : true;
                            if (MAPITableHeader != null && MAPITableHeader.Length > 0)
                            {
                                for (int i = 0; i < MAPITableHeader.Length; i++)
                                {
                                    // Product masters pass their ProductMake value; every other
                                    // master type passes -1 in that position.
                                    if (objMasterAPI.MasterTypeId == (int)MasterTypes.Product)
                                    {
                                        // Each header table receives the full list of header
                                        // fields and reports failure through its returned string.
                                        // The first error rolls back the whole record.
                                        strError = InsertMAPIHeaderTablesData(MAPITableHeader[i].MAPIFields, objMasterAPI.HeaderData.MAPIDataRow.Fields.ToList(), iReturnVal, bIsUpdate, objMasterAPI.IsGroup, (int)objMasterAPI.ProductMake, objMasterAPI.MasterTypeId, iCompanyId, iUserId);
                                    }
                                    else
                                    {
                                        strError = InsertMAPIHeaderTablesData(MAPITableHeader[i].MAPIFields, objMasterAPI.HeaderData.MAPIDataRow.Fields.ToList(), iReturnVal, bIsUpdate, objMasterAPI.IsGroup, -1, objMasterAPI.MasterTypeId, iCompanyId, iUserId);
                                    }
                                    if (strError.Trim().Length > 0)
                                    {
                                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), String.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                               DateTime.Now, "InsertMAPIHeaderTablesData", strError.ToString()));
                                        m_Trans.Rollback();
                                        return -1;
                                    }
                                }
                            }
                        }

                        MAPITable[] MAPITableBody = m_arrMAPITable.Where(p => p.TableType).ToArray();
                        if (objMasterAPI.BodyData != null && MAPITableBody != null && MAPITableBody.Length > 0)
                        {
                            // Body rows are saved as an update when MasterId is non-zero, linked
                            // to iReturnVal.
                            SaveBodyData(MAPITableBody, objMasterAPI.BodyData, ref strError, objMasterAPI.MasterId == 0 ? false : true, objMasterAPI.IsGroup, iReturnVal, objMasterAPI.MasterTypeId, iCompanyId, iUserId);
                            if (strError.Trim().Length > 0)
                            {
                                if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                       DateTime.Now, "InsertMAPIHeaderTablesData", strError.ToString()));
                                m_Trans.Rollback();
                                return -1;
                            }
                        }
                        if (objMasterAPI.MasterIdsToGroup != null && objMasterAPI.MasterIdsToGroup.Length > 0)
                        {
                            // Runs only when the request lists ids to group. The saved id, the
                            // table name and the tree id are passed along with them.
                            SaveSelectedRows(iReturnVal, objMasterAPI.MasterIdsToGroup, strMasterTableName, objMasterAPI.TreeId);
                        }
                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                               string.Format("{0}MasterLogBC.txt", strCompCode),
                               string.Format("Master -Log:\t{0}\t METHOD:{1} \t  MasterId-:{2}",
                               DateTime.Now, "SaveMaster", "Before attribute Condition "));
                        // The attribute path runs only for product masters flagged IsAttribute
                        // that carry at least one attribute.
                        if (objMasterAPI.MasterTypeId == (int)MasterTypes.Product && objMasterAPI.IsAttribute && objMasterAPI.ProductAttributes != null && objMasterAPI.ProductAttributes.ProdAttributes != null && objMasterAPI.ProductAttributes.ProdAttributes.Count > 0)
                        {
                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                               string.Format("{0}MasterLogBC.txt", strCompCode),
                               string.Format("Master -Log:\t{0}\t METHOD:{1} \t  MasterId-:{2}",
                               DateTime.Now, "SaveMaster", "Before attribute method "));

                            // m_lstMasterId, which SaveProdAttributesMap reads below and
                            // UpdateFixedAssetQty reads in the fixed-asset branch, is not assigned
                            // in this method.
                            SaveProductAttributesInLoop(objMasterAPI, iReturnVal, m_arrMAPITable, strMasterTableName, ref strError, iCompanyId, iUserId);

                            if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                              string.Format("{0}MasterLogBC.txt", strCompCode),
                              string.Format("Master -Log:\t{0}\t METHOD:{1} \t  MasterId-:{2}",
                              DateTime.Now, "SaveMaster", "after attribute method "));
                            if (strError.Trim().Length > 0)
                            {
                                if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                       DateTime.Now, "InsertMAPIHeaderTablesData", strError.ToString()));
                                m_Trans.Rollback();
                                return -1;
                            }
                            // The existing attributes are deleted before saving, so the stored set
                            // is replaced rather than merged. The error from the delete is checked
                            // together with the save's.
                            DeleteAttributes(objMasterAPI.MasterId, ref strError);
                            SaveAttributes(objMasterAPI.ProductAttributes.ProdAttributes.ToArray(), iReturnVal, ref strError);
                            if (strError.Length > 0)
                            {
                                if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                       DateTime.Now, "InsertMAPIHeaderTablesData", strError.ToString()));
                                m_Trans.Rollback();
                                return -1;
                            }
                            // The attribute map is replaced in the same delete-then-save order,
                            // with one error check covering both calls.
                            DeleteProdAttributesMap(iReturnVal, ref strError);
                            SaveProdAttributesMap(m_lstMasterId, iReturnVal, ref strError);
                            if (strError.Length > 0)
                            {
                                if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(string.Format("{0}MasterLogBC.txt", strCompCode), string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                       DateTime.Now, "InsertMAPIHeaderTablesData", strError.ToString()));
                                m_Trans.Rollback();
                                return -1;
                            }
                        }
                        else if (objMasterAPI.MasterTypeId == (int)MasterTypes.FixedAssetMaster && objMasterAPI.CreateDiffAssetsForEachQty && objMasterAPI.iNoOfAssets > 1)
                        {
                            SaveFixedAssetsInLoop(objMasterAPI, iReturnVal, m_arrMAPITable, strMasterTableName, ref strError, iCompanyId, iUserId);
                            UpdateFixedAssetQty(m_lstMasterId, iReturnVal, ref strError);
                        }
                        if (objMasterAPI.MasterTypeId == (int)MasterTypes.Product)
                        {
                            // Runs inside the first transaction, so a product correction is
                            // committed together with the record.
                            CorrectReplenishmentAndClassificationData(iReturnVal);
                        }
                    }
                    // CRM default fields are applied only to new records. If that step fails, the
                    // record is rolled back and 0 is returned instead of -1.
                    if (objMasterAPI.MasterId == 0) ExecuteCRMUpdateDefaultFields(objMasterAPI.MasterTypeId, iReturnVal, ref strError);
                    if (strError.Length > 0)
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    #endregion
                    #endregion

                    #region Check and insert Datealert
                    if (lstDateAlertFields?.Count > 0)
                    {
                        // Alerts are checked before the first commit, using the id just saved and
                        // whether this is an edit.
                        CheckNSendDateAlerts(lstDateAlertFields, iReturnVal, objMasterAPI.MasterTypeId, m_bUpdateMode);
                    }
                    #endregion
                    #region Trans Commit
                    // The first commit makes the record durable. A fresh transaction is opened at
                    // once for the steps that follow, and a failure after this point undoes only
                    // that second transaction.
                    m_Trans.Commit();
                    bTransOpen = false;
                    bRecordCommitted = true;
                    m_Trans = m_dbCon.BeginTransaction();
                    bTransOpen = true;
                    #endregion

                    #region Authorization
                    bool bAuthorizationFlag = false;

                    // For a new record, a configured authorization workflow is started. Otherwise
                    // the record and its CRM status are marked Authorized directly.
                    if (!bAdvanceImporting && bIsNew)
                    {
                        if (AuthorizationExists(objMasterAPI.MasterTypeId))
                        {
                            // The Authorization object is given today's date, taken from NowLong
                            // under m_objCalType and converted to an int.
                            Authorization auth = new Authorization(new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)));
                            int iNoOfRec = 0;
                            auth.GetMasterAuthorization(objMasterAPI.MasterTypeId, iReturnVal, iCompanyId, ref m_Trans, ref iNoOfRec, ref strError, 0);
                            bAuthorizationFlag = true;
                            // Escalation data produced by the workflow is copied back onto the
                            // request for the caller.
                            objMasterAPI.EsclationData = auth.m_lstAuthEsclationData;
                        }
                        else
                        {
                            Authorization auth = new Authorization();
                            auth.m_iMasterTypeId = objMasterAPI.MasterTypeId;
                            auth.m_iCompanyId = iCompanyId;
                            auth.SetMasterAuthStatus(iReturnVal, (int)AuthorizationStatus.Authorized, iCompanyId, ref m_Trans, ref strError);
                            auth.UpdateCRMAuthStatus(auth.m_iMasterTypeId, iReturnVal, (int)AuthorizationStatus.Authorized, ref m_Trans, ref strError);
                        }
                    }
                    // On an edit of a master type that uses authorization, the previous status
                    // decides the path. Rejected or Deleted records have their old authorization
                    // rows cleared and the workflow restarted; any other status goes through the
                    // undo-on-edit handling.
                    if (m_bUpdateMode && AuthorizationExists(objMasterAPI.MasterTypeId))
                    {
                        // The table name is rebuilt the same way as before, for example
                        // "mCore_Account", using the resolved module name.
                        preAuthStatus = GetAuthStatus("m" + sModuleName + "_" + objMasterAPI.MasterName, iReturnVal);
                        if (preAuthStatus == (int)AuthorizationStatus.Rejected || preAuthStatus == (int)AuthorizationStatus.Deleted)
                        {
                            string returnval = string.Empty;
                            DeleteAndUpdateExistAuthRecords(iMasterTypeId, "m" + sModuleName + "_" + objMasterAPI.MasterName, iReturnVal, ref returnval);
                            // An empty returnval means the old authorization rows were cleared, so
                            // the workflow can start again.
                            if (returnval.Length == 0)
                            {
                                Authorization auth = new Authorization(new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)));
                                int iNoOfRec = 0;
                                auth.GetMasterAuthorization(objMasterAPI.MasterTypeId, iReturnVal, iCompanyId, ref m_Trans, ref iNoOfRec, ref strError, 0);
                                if (strError.Length > 0)
                                {
                                    Focus.Common.DataStructs.FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                              DateTime.Now, MethodBase.GetCurrentMethod().Name, "Error: " + strError));
                                }
                                else
                                {
                                    // bAuthorizationFlag is set only when the restarted workflow
                                    // reports no error. It controls the automatic authorization
                                    // after the commit.
                                    bAuthorizationFlag = true;
                                }
                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                              DateTime.Now, MethodBase.GetCurrentMethod().Name, "Error: " + returnval));
                            }
                        }
                        else
                        {
                            CheckAndInsertRecordForUndoAuth(objMasterAPI.MasterTypeId, new FDateTime().LongToInt(new FDateTime().NowLong(m_objCalType)), iReturnVal, iCompanyId, ref strError);
                            UndoAuthorizationOnEditing(objMasterAPI.MasterTypeId, iReturnVal, iCompanyId);
                        }
                    }
                    #endregion
                    #region Creating AutoTree
                    // Auto trees are created and sorted inside the second transaction.
                    CreateAutoTree(strMasterTableName, objMasterAPI.MasterTypeId, iReturnVal, iCompanyId);
                    SortAutoTreesWithTrans(objMasterAPI.MasterTypeId);
                    #endregion
                    #region Correcting Product Outlet Data
                    if (objMasterAPI.MasterTypeId == (int)MasterTypes.Product)
                    {
                        CorrectProductOutletData(ref strError);
                    }
                    #endregion
                    #region Trans commit and Rollback with strerror
                    // Any error collected since the first commit rolls back only the second
                    // transaction. The record itself stays saved, and processing continues with
                    // strError set.
                    if (strError.Length == 0)
                    {
                        m_Trans.Commit();
                    }
                    else
                    {
                        m_Trans.Rollback();
                    }
                    bTransOpen = false;
                    #endregion

                    #region Authorize Record
                    // Automatic authorization runs after the commit and outside m_Trans. It
                    // happens only when a workflow was started in this call and
                    // AuthStatusForUserId approves the request's user.
                    if (bAuthorizationFlag)
                    {
                        if (AuthStatusForUserId(objMasterAPI.UserId, objMasterAPI.MasterTypeId, iReturnVal, iCompanyId))
                        {
                            int iNoOfRec = 0;
                            int[] arrMasterIds = new int[1] { iReturnVal };
                            Authorization auth = new Authorization();
                            auth.m_objCalType = m_objCalType;
                            auth.SetAuthorizationStatus(objMasterAPI.MasterTypeId, arrMasterIds, (int)AuthorizationStatus.Authorized, objMasterAPI.UserId, iCompanyId, ref iNoOfRec, ref strError, true, "");
                        }
                    }
                    #endregion

                    ExecuteExternalModuleOnSave(objMasterAPI.MasterTypeId, iReturnVal, ref strError);

                }
                catch (Exception ex)
                {
                    if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                                  string.Format("{0}MasterLogBC.txt", strCompCode),
                                  string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                  DateTime.Now, "InsertMAPIHeaderTablesData", ex.ToString()
                                 ));
                    // This rolls back whichever transaction is still open. After the first commit,
                    // that is only the second transaction.
                    if (bTransOpen) m_Trans.Rollback();
                    // The exception is not rethrown. If the record was not committed, 0 is
                    // returned. Otherwise execution continues to the portal,
                    // external-module and in-memory steps below, with strError set.
                    strError = ex.Message;
                    if (!bRecordCommitted) return 0;
                }
                finally
                {
                    // Closes the connection whether the inner block succeeded or failed, before
                    // the steps below, which use m_db directly.
                    if (m_dbCon != null && m_dbCon.State == System.Data.ConnectionState.Open)
                    {
                        m_dbCon.Close();
                    }
                }

                // Portal accounts are handled only for these two user master types, and only when
                // the account type is Customer or Both.
                if (objMasterAPI != null && (objMasterAPI.MasterTypeId == (int)MasterTypes.LHCUsers || objMasterAPI.MasterTypeId == (int)MasterTypes.Portaluser) 
                    && (objMasterAPI.AccountType == AccountType.Customer 
                    || objMasterAPI.AccountType == AccountType.Both))
                {
                    // The query reads the AllowCustomerPortal preference from the year-specific
                    // preference table, whose name ends in the current year id. Every value joined
                    // into it is numeric.
                    string strPortalSQLQuery = "select iValue from cCore_PreferenceVal_" + Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId) + " where iCategory =" + Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Miscellaneous) + " and iFieldId =" + Convert.ToInt32(Focus.TranSettings.DataStructs.Miscelleneous.AllowCustomerPortal) + ";";

                    bool isCustomerPortal = Convert.ToBoolean(m_db.ExecuteScalar(System.Data.CommandType.Text, strPortalSQLQuery));
                    Focus.Common.DataStructs.IdNamePair customerPortal = objMasterAPI.HeaderData.MAPIDataRow.GetField("bAllowCustomerPortal") as Focus.Common.DataStructs.IdNamePair;
                    Focus.Common.DataStructs.IdNamePair customerPortalEmail = null;

                    // When the customer-portal preference is on, the portal email field is used;
                    // otherwise the general e-mail field is used.
                    if (isCustomerPortal)
                    {
                        customerPortalEmail = objMasterAPI.HeaderData.MAPIDataRow.GetField("sPortalEmail") as Focus.Common.DataStructs.IdNamePair;
                    }
                    else
                    {
                        customerPortalEmail = objMasterAPI.HeaderData.MAPIDataRow.GetField("sEMail") as Focus.Common.DataStructs.IdNamePair;
                    }
                    bool bool_bAllowCustomerPortal = false;
                    // The allow flag can arrive as the string "true", in any case, or as the int
                    // 1. Any other value, type or a missing field counts as not allowed.
                    if (customerPortal != null && customerPortal.Tag is string)
                    {
                        if (Convert.ToString(customerPortal.Tag).ToLower() == "true")
                        {
                            bool_bAllowCustomerPortal = true;
                        }
                    }
                    else if (customerPortal != null && customerPortal.Tag is int)
                    {
                        if ((int)customerPortal.Tag == 1)
                        {
                            bool_bAllowCustomerPortal = true;
                        }
                    }
                    // A portal user is created only when the flag is on and the chosen email field
                    // has non-empty text.
                    if (customerPortal != null && bool_bAllowCustomerPortal && customerPortalEmail != null && customerPortalEmail.Tag != null && Convert.ToString(customerPortalEmail.Tag).Length > 0)
                    {
						// Start Task That Saves Customer Portal User.
						string strCustomerPortalErroMsg = string.Empty;
						string PortalEmail = Convert.ToString(customerPortalEmail.Tag);
						// During imports the portal save runs as a task that is not awaited, so
						// the import does not wait for it. Outside imports it runs in line.
						if (objMasterAPI.Importing)
						{
							Task.Run(() => SaveCustomerPortalDetails(iCompanyId, iReturnVal, objMasterAPI.Name, objMasterAPI.CompanyName, (byte)objMasterAPI.AccountType, objMasterAPI.Code, PortalEmail, ref strCustomerPortalErroMsg));
						}
						else
						{
							SaveCustomerPortalDetails(iCompanyId, iReturnVal, objMasterAPI.Name, objMasterAPI.CompanyName, (byte)objMasterAPI.AccountType, objMasterAPI.Code, PortalEmail, ref strCustomerPortalErroMsg);
						}

						if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
							   string.Format("{0}MasterLogBC.txt", strCompCode),
							   string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
							   DateTime.Now, "After SaveCustomerPortalDetails", strCustomerPortalErroMsg
							   ));
					}
                }

                if (objMasterAPI != null && objMasterAPI.MasterTypeId == (int)MasterTypes.Storer)
                {
                    // The portal email is looked up only when the storer portal flag field is
                    // present, and it must be non-empty for the storer details to be saved.
                    Focus.Common.DataStructs.IdNamePair storerPortal = objMasterAPI.HeaderData.MAPIDataRow.GetField("bAllowStorerPortal") as Focus.Common.DataStructs.IdNamePair;
                    Focus.Common.DataStructs.IdNamePair storerPortalEmail = null;
                    if (storerPortal != null)
                    {
                        storerPortalEmail = objMasterAPI.HeaderData.MAPIDataRow.GetField("sPortalEmail") as Focus.Common.DataStructs.IdNamePair;
                    }
                    bool bool_bAllowStorerPortal = false;
                    if (storerPortal != null && storerPortal.Tag is string)
                    {
                        if (Convert.ToString(storerPortal.Tag).ToLower() == "true")
                        {
                            bool_bAllowStorerPortal = true;
                        }
                    }
                    else if (storerPortal != null && storerPortal.Tag is int)
                    {
                        if ((int)storerPortal.Tag == 1)
                        {
                            bool_bAllowStorerPortal = true;
                        }
                    }
                    if (storerPortal != null && bool_bAllowStorerPortal && storerPortalEmail != null && storerPortalEmail.Tag != null && Convert.ToString(storerPortalEmail.Tag).Length > 0)
                    {
                        string strStoarerPortalErroMsg = string.Empty;
                        Focus.Masters.DataStructs.StorerDetail storerDetail = new StorerDetail();
                        storerDetail.Email = Convert.ToString(storerPortalEmail.Tag);
                        storerDetail.StorerCode = objMasterAPI.Code;
                        storerDetail.StorerName = objMasterAPI.Name;
                        storerDetail.StorerId = iReturnVal;
                        SaveStorerDetails(objMasterAPI.CompanyId, storerDetail, ref strStoarerPortalErroMsg);

                        if (bWriteLog) Focus.Common.DataStructs.FConvert.LogFile(
                                 string.Format("{0}MasterLogBC.txt", strCompCode),
                                 string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error Message-:{2}",
                                 DateTime.Now, "After SaveStorerPortalDetails", strStoarerPortalErroMsg
                                 ));
                    }
                }

                // This runs outside the connection block. It is also reached after a failure that
                // happened once the record had been committed.
                ExecuteExternalModuleOnSave(objMasterAPI.MasterTypeId, objMasterAPI.MasterId, ref strError);

                // If the edit path did not read the status, it is read now for the saved id.
                if (preAuthStatus == -1)
                {
                    preAuthStatus = GetAuthStatus("m" + sModuleName + "_" + objMasterAPI.MasterName, iReturnVal);
                }

                // Only records whose status is Authorized are passed to AddUpdateProductInMemory,
                // with CreditLimit converted to double.
                if ( preAuthStatus == (int)AuthorizationStatus.Authorized)
                { 
                AddUpdateProductInMemory(iReturnVal, objMasterAPI.MasterTypeId, objMasterAPI.Name, objMasterAPI.Code, objMasterAPI.ParentId, bIsNew, iCompanyId, Convert.ToDouble(objMasterAPI.CreditLimit));
                }
                return iReturnVal;

            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile(
                             string.Format("{0}MasterLogBC.txt", strCompCode),
                             string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                             DateTime.Now, "SaveMaster", ex.ToString()
                            ));
                // Any exception not handled by the inner catch, including one in the validation
                // steps before the connection opens, is logged and turned into a return of 0.
                return 0;
            }
            finally
            {
                // The second audit entry records the final id and either strError or "Record
                // saved". A failure while writing it is only logged, so it cannot change the value
                // already being returned.
                if (IsAuditLogEnable)
                {
                    securityLog.ActionType = AuditActionType.Save;
                    securityLog.RecordId = iReturnVal;
                    securityLog.StringVal = (strError.Length > 0) ? strError : "Record saved";
                    try
                    {
                        action = bl.UpdateLog(securityLog, iCompanyId, action, m_objCalType);
                    }
                    catch (Exception ex)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile(
                                     string.Format("{0}MasterLogBC.txt", strCompCode),
                                     string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Error-:{2}",
                                     DateTime.Now, "SaveMaster-ActionLogUpdateException", ex.ToString()
                                    ));
                    }
                }

            }

        }
    }
}

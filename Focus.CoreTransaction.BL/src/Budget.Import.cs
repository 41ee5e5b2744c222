/*
 * Imports spreadsheet budget rows into an existing budget definition. Account, product and up to
 * three tag masters chosen in budget preferences are resolved from code or name to master ids.
 * Rows that fail a lookup or fail their budget-type check are dropped, and the rest are
 * de-duplicated by their BudgetType/AccountId/ProductId/Tag1/Tag2/Tag3 combination. The survivors
 * are then appended to or merged over each revision's stored details before SaveRevisions is
 * called, and on failure the text of BudgetImport.log is returned to the caller. The same partial
 * class also inserts detail rows and their splits under the shared m_Trans, checks for budget
 * authorization, and saves or loads the import field mappings for screen types 1 to 4, all through
 * the shared m_objDB.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region IBudget Methods
        /// <summary>
        /// Returns true only when SaveRevisions reports success and strError is still empty. Every
        /// failure path sets strError, and most of them also copy the import log into ImportLog.
        /// Lookups compare lowered input with lower(column), so matching by code (IsByCode) or by
        /// name ignores case.
        /// </summary>
        public bool ImportBudgetNew(int iCompanyId, bool IsAppend, bool IsByCode, List<BudgetDetails> lstBudgetDetails, DefineBudget objDefineBudget, int UserId, ref string strError, ref string ImportLog)
        {
            // The database is created lazily, and every later query on this instance reuses it.
            if (m_objDB == null)
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            // IsWriteLog gates every diagnostic line this method writes to BudgetImport.log, the
            // file that ReadImportingLog later returns as ImportLog.
            bool IsWriteLog = FConvert.ContainsRegValue("writelog");

            string strSQL = string.Empty;
            List<BudgetDetails> lstToBeAdded = new List<BudgetDetails>();
            StringBuilder strNoMatch = new StringBuilder();
            DbCommand objDBCommand = null;
            bool isSaveSuccess = false;
            // The column name is spliced into the SQL text instead of being passed as a parameter,
            // but it can only be one of these two fixed names.
            string strByColumn = IsByCode == true ? "sCode" : "sName";
            if (objDefineBudget != null && objDefineBudget.BudgetId > 0)
            {
                // For an existing budget (BudgetId > 0), each revision's details are reloaded from
                // the database, so the append and override steps below compare against stored rows
                // rather than whatever the caller passed in. A null revision list counts as zero
                // revisions.
                for (int i = 0; i < (objDefineBudget.lstDefineBudgetRevision == null ? 0 : objDefineBudget.lstDefineBudgetRevision.Count); i++)
                {
                    objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails = LoadBudgetDetails(objDefineBudget.lstDefineBudgetRevision[i].RevisionId, false, iCompanyId, 1).ToList();
                }
            }

            // Null or empty input skips all work and falls to the final else with a generic error.
            if (lstBudgetDetails != null && lstBudgetDetails.Count > 0)
            {
                string strPrefProductMaster = string.Empty;
                string strPrefCustomerMaster = string.Empty;
                string strPrefEmployeeMaster = string.Empty;

                #region getting CRM master, 
                // Each tag slot reads its master type id from the preference table of the current
                // year. When no row exists, ExecuteScalar returns null, which converts to 0, so
                // that slot stays disabled and its table name stays empty.
                strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(TranSettings.DataStructs.Budgets.BudgetTag1MasterType));
                int iTag1MasterType = Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                if (iTag1MasterType > 0)
                {
                    // The master table name is built as 'm' + module + '_' + master name. For
                    // example, module Core and master Region would give mCore_Region.
                    strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag1MasterType);
                    strPrefProductMaster = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                }
                strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(TranSettings.DataStructs.Budgets.BudgetTag2MasterType));
                int iTag2MasterType = Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                if (iTag2MasterType > 0)
                {
                    strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag2MasterType);
                    strPrefCustomerMaster = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                }
                strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(TranSettings.DataStructs.Budgets.BudgetTag3MasterType));
                int iTag3MasterType = Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                if (iTag3MasterType > 0)
                {
                    strSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag3MasterType);
                    strPrefEmployeeMaster = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strSQL));
                }
                #endregion

                // Holds the list positions of rows that failed a lookup, so the second pass can
                // skip them.
                List<int> lstNotFound = new List<int>();
                for (int i = 0; i < lstBudgetDetails.Count; i++)
                {                                        
                    // A tag lookup runs only when its slot is configured and the row supplies a
                    // name. The configured table name is spliced into the SQL, while the lowered
                    // value goes in as a parameter. Rows whose iStatus is 5 never match.
                    if (strPrefProductMaster.Length > 0 && lstBudgetDetails[i].Tag1Name != null && lstBudgetDetails[i].Tag1Name.Length > 0)
                    {
                        strSQL = string.Format("select iMasterId from {0} where iStatus<>5 and lower({1})=@ParamTag1Name", 
                            strPrefProductMaster , strByColumn);

                        objDBCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objDBCommand, "@ParamTag1Name", DbType.String, lstBudgetDetails[i].Tag1Name.ToLower());
                        // When nothing matches, ExecuteScalar returns null and Convert turns it
                        // into 0. That 0 is the not-found marker tested after the lookups.
                        lstBudgetDetails[i].Tag1 = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCommand));
                    }
                    if (strPrefCustomerMaster.Length > 0 && lstBudgetDetails[i].Tag2Name != null && lstBudgetDetails[i].Tag2Name.Length > 0)
                    {
                        strSQL = string.Format("select iMasterId from {0} where iStatus<>5 and lower({1})=@ParamTag2Name", 
                            strPrefCustomerMaster, strByColumn);
                        objDBCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objDBCommand, "@ParamTag2Name", DbType.String, lstBudgetDetails[i].Tag2Name.ToLower());
                        lstBudgetDetails[i].Tag2 = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCommand));
                    }
                    if (strPrefEmployeeMaster.Length > 0 && lstBudgetDetails[i].Tag3Name != null && lstBudgetDetails[i].Tag3Name.Length > 0)
                    {
                        strSQL = string.Format("select iMasterId from {0} where iStatus<>5 and lower({1})=@ParamTag3Name", 
                            strPrefEmployeeMaster, strByColumn);
                        objDBCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objDBCommand, "@ParamTag3Name", DbType.String, lstBudgetDetails[i].Tag3Name.ToLower());
                        lstBudgetDetails[i].Tag3 = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCommand));
                    }
                    if (lstBudgetDetails[i].Account != null && lstBudgetDetails[i].Account.Length > 0)
                    {
                        // Accounts whose iAccountType is 5, 6 or 7 are never matched, so naming
                        // one makes the row fail as not found.
                        strSQL = string.Format("select iMasterId from mCore_Account where iStatus<>5 and lower({0})=@ParamAccount and iAccountType not in (5,6,7)", 
                            strByColumn);
                        objDBCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objDBCommand, "@ParamAccount", DbType.String, lstBudgetDetails[i].Account.ToLower());
                        lstBudgetDetails[i].AccountId = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCommand));
                    }
                    if (lstBudgetDetails[i].Product != null && lstBudgetDetails[i].Product.Length > 0)
                    {
                        strSQL = string.Format("select iMasterId from mCore_Product where iStatus<>5 and lower({0})=@ParamProduct", 
                            strByColumn);
                        objDBCommand = m_objDB.GetSqlStringCommand(strSQL);
                        m_objDB.AddInParameter(objDBCommand, "@ParamProduct", DbType.String, lstBudgetDetails[i].Product.ToLower());
                        lstBudgetDetails[i].ProductId = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCommand));
                    }

                    // The checks form an else-if chain, so only the first failure in a row is
                    // logged, with its zero-based list position. A configured tag whose name was
                    // empty keeps whatever Tag value the caller supplied, so the row fails here
                    // when that value is 0. Account and product fail only when a name was actually
                    // given.
                    if (strPrefProductMaster.Length > 0  && lstBudgetDetails[i].Tag1 == 0)
                    {
                        if (IsWriteLog)
                            FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Tag1Name " + lstBudgetDetails[i].Tag1Name + " is not a valid code/name at row " + i));

                        lstNotFound.Add(i);
                    }
                    else if (strPrefCustomerMaster.Length > 0 && lstBudgetDetails[i].Tag2 == 0)
                    {
                        if (IsWriteLog)
                            FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Tag2Name " + lstBudgetDetails[i].Tag2Name + " is not a valid code/name at row " + i));

                        lstNotFound.Add(i);
                    }
                    else if (strPrefEmployeeMaster.Length > 0 && lstBudgetDetails[i].Tag3 == 0)
                    {
                        if (IsWriteLog)
                            FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Tag3Name " + lstBudgetDetails[i].Tag3Name + " is not a valid code/name at row " + i));

                        lstNotFound.Add(i);
                    }
                    else if (lstBudgetDetails[i].Account != null && lstBudgetDetails[i].Account.Length > 0 && lstBudgetDetails[i].AccountId == 0)
                    {
                        if (IsWriteLog)
                            FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Account " + lstBudgetDetails[i].Account + " is not a valid code/name at row  " + i));

                        lstNotFound.Add(i);
                    }
                    else if (lstBudgetDetails[i].Product != null && lstBudgetDetails[i].Product.Length > 0 && lstBudgetDetails[i].ProductId == 0)
                    {
                        if (IsWriteLog)
                            FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Product " + lstBudgetDetails[i].Product + " is not a valid code/name at row " + i));

                        lstNotFound.Add(i);
                    }
                }

                // Second pass: rows that failed a lookup are skipped, the rest are validated by
                // budget type, and then they are de-duplicated against the sheet and, in append
                // mode, against the stored budget.
                if (lstBudgetDetails != null && lstBudgetDetails.Count > 0)
                {
                    for (int i = 0; i < lstBudgetDetails.Count; i++)
                    {
                        // Rows recorded in lstNotFound are skipped here without any further log
                        // entry.
                        if (lstNotFound != null && lstNotFound.Count > 0 && lstNotFound.Where(x => x == i).Count() > 0)
                        {
                            continue;
                        }

                        // CheckByBudgetType both validates and changes the row: it zeroes Quantity
                        // or Value depending on the type. Rows it rejects are dropped silently.
                        if (CheckByBudgetType((BudgetType)lstBudgetDetails[i].BudgetType,
                            lstBudgetDetails[i]))
                        {
                            #region compare excel rows and budget existing data
                            // The comparison key joins BudgetType, AccountId, ProductId, Tag1,
                            // Tag2 and Tag3 with commas, for example "1,42,0,7,0,0". Quantity and
                            // Value are not part of it, so two sheet rows that differ only in
                            // amount count as duplicates and the earlier one wins.
                            string strFirstRowValues = string.Join(",", lstBudgetDetails[i].BudgetType, lstBudgetDetails[i].AccountId,
                              lstBudgetDetails[i].ProductId, lstBudgetDetails[i].Tag1, lstBudgetDetails[i].Tag2, lstBudgetDetails[i].Tag3);
                            if (lstToBeAdded != null && lstToBeAdded.Count > 0)
                            {
                                // In append mode, a row whose key already exists in the stored
                                // details of the first revision is logged and left out. Only
                                // revision 0 is compared. When IsAppend is true, objDefineBudget
                                // must be non-null and have at least one revision.
                                if (IsAppend && objDefineBudget.lstDefineBudgetRevision[0].lstBudgetDetails != null
                                    && objDefineBudget.lstDefineBudgetRevision[0].lstBudgetDetails.Where(s => (string.Join(",", s.BudgetType,
                                    s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strFirstRowValues)).Count() > 0)
                                {
                                    //Combination already present in budget, log for this.
                                    if (IsWriteLog)
                                        FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "same combination at row " + i + " was found with the existing budget"));
                                }
                                else if (lstToBeAdded.Where(s => (string.Join(",", s.BudgetType,
                          s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strFirstRowValues)).Count() > 0)
                                {
                                    //log-duplicate combination
                                    if (IsWriteLog)
                                        FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Record at row " + i + " was skipped duplicate combination found with in excel Rows"));
                                }
                                else
                                {
                                    lstToBeAdded.Add(lstBudgetDetails[i]);
                                }
                            }
                            else if (IsAppend && objDefineBudget.lstDefineBudgetRevision[0].lstBudgetDetails != null
                                && objDefineBudget.lstDefineBudgetRevision[0].lstBudgetDetails.Where(s => (string.Join(",", s.BudgetType,
                                s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strFirstRowValues)).Count() > 0)
                            {
                                //Combination already present in budget, log for this.
                                if (IsWriteLog)
                                    FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "same combination at row " + i + " was found with the existing budget"));
                            }
                            else
                            {
                                lstToBeAdded.Add(lstBudgetDetails[i]);
                            }
                            #endregion
                        }
                    }

                    // Append mode: each revision's stored details are added after the imported
                    // rows, and the combined list object itself, not a copy, is assigned to the
                    // revision.
                    if (IsAppend)
                    {
                        if (objDefineBudget.lstDefineBudgetRevision != null && objDefineBudget.lstDefineBudgetRevision.Count > 0)
                        {
                            for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                            {
                                // If every sheet row was filtered out, the method stops here with
                                // the duplicate message and the log contents.
                                if (lstToBeAdded == null || lstToBeAdded.Count == 0)
                                {
                                    strError = "No data found for importing from excel - same combinations/duplicate records are  found." + Environment.NewLine + strNoMatch.ToString();

                                    ImportLog = ReadImportingLog("");

                                    return false;
                                }
                                if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null)
                                {
                                    lstToBeAdded.AddRange(objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails);
                                }
                                objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails = lstToBeAdded;
                            }
                        }
                    }
                    else
                    {
                        // Override mode: when no row survived, the revisions keep their reloaded
                        // details untouched. If those are non-empty, the save below still runs.
                        if (lstToBeAdded != null && lstToBeAdded.Count > 0)
                        {
                            for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                            {
                                if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count > 0)
                                {
                                    // ImportOverRide writes the imported amounts onto stored rows
                                    // with the same key and adds the unmatched rows after them.
                                    // Its result becomes the input merged into the next revision.
                                    lstToBeAdded = ImportOverRide(objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.ToList(), lstToBeAdded).ToList();
                                }
                                objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails = lstToBeAdded;
                            }
                        }
                    }

                    if (objDefineBudget != null)
                    {
                        if (objDefineBudget.lstDefineBudgetRevision != null && objDefineBudget.lstDefineBudgetRevision.Count > 0)
                        {
                            // If any revision is left without details, the method aborts before
                            // saving.
                            if (objDefineBudget.lstDefineBudgetRevision.Where(s => s.lstBudgetDetails == null || s.lstBudgetDetails.Count == 0).Count() > 0)
                            {
                                strError = "No data found for importing from excel - same combinations/duplicate records are  found." + Environment.NewLine + strNoMatch.ToString();
                                ImportLog = ReadImportingLog("");
                                return false;
                            }
                            // The outcome depends on both this return value and any text
                            // SaveRevisions puts into strError.
                            isSaveSuccess = SaveRevisions(iCompanyId, UserId, objDefineBudget, false, false, ref strError);
                        }
                    }
                }
                else
                {
                    strError = "Can not find appropriate data to import" + strNoMatch.ToString();
                    ImportLog = ReadImportingLog("");
                    return false;
                }
                if (isSaveSuccess && strError.Length == 0)
                {
                    return true;
                }
                else
                {
                    strError = strNoMatch.ToString() + strError;
                    return false;
                }
            }
            else
            {
                strError = "Can not find appropriate data to import";
                ImportLog = ReadImportingLog("");
                return false;
            }
        }

        /// <summary>
        /// The parameter is overwritten before use. When the file is missing, this returns an empty
        /// string; otherwise it returns the whole file read as UTF-8.
        /// </summary>
        private string ReadImportingLog(string strPath)
        {
            string strLog = string.Empty;
            //log folder costnant taking the path variable is not taking hence hard coded path
            strPath = @"C:\Windows\Temp\BudgetImport.log";
            if (File.Exists(strPath))
            {
                using (StreamReader sr = new StreamReader(strPath, Encoding.UTF8))
                {
                    strLog = sr.ReadToEnd();
                }
            }
            return strLog;
        }

        /// <summary>
        /// common method for import over ride
        /// </summary>
        /// <param name="lstExistingDetails">old Budget Details</param>
        /// <param name="lstImportDetails">Import Budget Details</param>
        /// <returns>returns the Budget details</returns>
        private IEnumerable<BudgetDetails> ImportOverRide(IEnumerable<BudgetDetails> lstExistingDetails, IEnumerable<BudgetDetails> lstImportDetails)
        {
            #region linqOverRide 
            // Merge rule: for each imported row whose key matches a stored row, Quantity, Value,
            // SplitType and DbSplit are copied onto the stored object; unmatched imported rows are
            // collected separately. ToList copies only references, so these edits land on the
            // caller's BudgetDetails objects. For example, stored rows A and B with imported rows
            // B' and C give A, B carrying B' amounts, and then C.
            List<BudgetDetails> lstNewDetails = new List<BudgetDetails>();
            List<BudgetDetails> lstBudgetDetails = new List<BudgetDetails>();
            for (int i = 0; i < lstImportDetails.ToList().Count; i++)
            {

                List<BudgetDetails> budgetDetail = lstImportDetails.ToList();
                string strRowValues = string.Join(",", budgetDetail[i].BudgetType, budgetDetail[i].AccountId,
                    budgetDetail[i].ProductId, budgetDetail[i].Tag1, budgetDetail[i].Tag2, budgetDetail[i].Tag3);

                if (lstExistingDetails != null && lstExistingDetails.Where(s => (string.Join(",", s.BudgetType,
                    s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strRowValues)).Count() > 0)
                {
                    // FindIndex returns the first match, so if stored rows share a key, only the
                    // earliest one is updated.
                    int resultIndex = lstExistingDetails.ToList().FindIndex(s => (string.Join(",", s.BudgetType,
                        s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strRowValues));

                    lstExistingDetails.ToList()[resultIndex].Quantity = budgetDetail[i].Quantity;
                    lstExistingDetails.ToList()[resultIndex].Value = budgetDetail[i].Value;
                    lstExistingDetails.ToList()[resultIndex].SplitType = budgetDetail[i].SplitType;
                    lstExistingDetails.ToList()[resultIndex].DbSplit = budgetDetail[i].DbSplit;
                    continue;
                }
                else
                {
                    lstNewDetails.Add(budgetDetail[i]);
                }
            }

            // Stored rows keep their original order and come first; new rows follow in import
            // order.
            if(lstExistingDetails.ToList() != null && lstExistingDetails.ToList().Count > 0)
            {
                lstBudgetDetails.AddRange(lstExistingDetails);
            }

            if (lstNewDetails != null && lstNewDetails.Count > 0)
            {
                lstBudgetDetails.AddRange(lstNewDetails);
            }
            #endregion

            return lstBudgetDetails;
        }

        /// <summary>
        /// Public check used by the import to validate a row and normalise its amounts. It returns
        /// false for any type outside the four cases handled here.
        /// </summary>
        public bool CheckByBudgetType(BudgetType type, BudgetDetails objdetails)
        {
            switch (type)
            {
                // AccountOnly needs a resolved account and a positive Value, and it clears
                // Quantity. ProductId is not inspected.
                case BudgetType.AccountOnly:
                    if (objdetails.AccountId > 0 && objdetails.Value > 0)
                    {
                        objdetails.Quantity = 0;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                // ProductQuantityOnly needs a product and a positive Quantity, and it clears
                // Value. For example, ProductId 12 with Quantity 5 and Value 300 passes and ends
                // with Value 0.
                case BudgetType.ProductQuantityOnly:
                    if (objdetails.ProductId > 0 && objdetails.Quantity > 0)
                    {
                        objdetails.Value = 0;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                // ProductQuantityValue needs a product and both amounts positive, and it changes
                // nothing.
                case BudgetType.ProductQuantityValue:
                    if (objdetails.ProductId > 0 && objdetails.Quantity > 0 && objdetails.Value > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                // ProductValueOnly needs a product and a positive Value, and it clears Quantity.
                case BudgetType.ProductValueOnly:
                    if (objdetails.ProductId > 0 && objdetails.Value > 0)
                    {
                        objdetails.Quantity = 0;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }
            return false;
        }

        /// <summary>
        /// m_ProductIds persists across calls on this instance, so a product id accepted once is
        /// rejected on every later call. Rejections are logged whether or not logging was enabled.
        /// </summary>
        private bool BudgetProductCheck(BudgetDetails objdetails)
        {
            if (m_ProductIds.Count == 0)
            {
                m_ProductIds.Add(objdetails.ProductId);
                return true;
            }
            //Checking whether any duplicate product exists
            if (m_ProductIds.Where(s => s == objdetails.ProductId).Count() > 0)
            {
                FConvert.LogFile("BudgetImport.log", String.Format("{0} - {1} ", "Budget-", "Same Product found " + objdetails.Product));
                return false;
            }
            m_ProductIds.Add(objdetails.ProductId);
            return true;
        }

        /// <summary>
        /// Budget List is fetched from excel.
        /// Save the data.
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="lstBudgetDetails"></param>
        /// <param name="strError">error message</param>
        /// <returns>true/false</returns>
        public bool SaveBudgetDetails(int iCompanyId, int RevisionId, int UserId, List<BudgetDetails> lstBudgetDetails, ref string strError)
        {
            // Each row is inserted under m_Trans, and the identity selected right after the insert
            // becomes its BudgetDetailId. Split lines are saved only for rows that received an id
            // above 0 and carry a non-empty DbSplit. The method stops at the first failed split,
            // and rows already inserted stay for whoever owns m_Trans to commit or roll back.
            DbCommand objDbCommand = null;
            string strSQL = string.Empty;
            if (m_objDB == null)
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                for (int i = 0; i < lstBudgetDetails.Count; i++)
                {
                    // @@Identity is read in the same batch. isnull turns a missing identity into
                    // 0, which skips the split save for that row.
                    strSQL = @"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,iCreatedBy,iSpillOver)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11,@Param12)
                                    select isnull(@@Identity,0) iBudgetDetailId ";

                    objDbCommand = m_objDB.GetSqlStringCommand(strSQL);
                    m_objDB.AddInParameter(objDbCommand, "@Param0", DbType.Int32, RevisionId);
                    m_objDB.AddInParameter(objDbCommand, "@Param1", DbType.Int16, lstBudgetDetails[i].BudgetType);
                    m_objDB.AddInParameter(objDbCommand, "@Param2", DbType.Int32, lstBudgetDetails[i].AccountId);
                    m_objDB.AddInParameter(objDbCommand, "@Param3", DbType.Int32, lstBudgetDetails[i].ProductId);
                    m_objDB.AddInParameter(objDbCommand, "@Param4", DbType.Int32, lstBudgetDetails[i].Tag1);
                    m_objDB.AddInParameter(objDbCommand, "@Param5", DbType.Int32, lstBudgetDetails[i].Tag2);
                    m_objDB.AddInParameter(objDbCommand, "@Param6", DbType.String, lstBudgetDetails[i].Tag3);
                    m_objDB.AddInParameter(objDbCommand, "@Param7", DbType.Decimal, lstBudgetDetails[i].Quantity);
                    m_objDB.AddInParameter(objDbCommand, "@Param8", DbType.Decimal, lstBudgetDetails[i].Value);
                    m_objDB.AddInParameter(objDbCommand, "@Param9", DbType.Byte, 0);
                    m_objDB.AddInParameter(objDbCommand, "@Param10", DbType.Int32, lstBudgetDetails[i].SplitType);
                    m_objDB.AddInParameter(objDbCommand, "@Param11", DbType.Int16, UserId);
                    m_objDB.AddInParameter(objDbCommand, "@Param12", DbType.Int16, lstBudgetDetails[i].SpillOver);
                    // Passing m_Trans enlists each insert in the caller's transaction, so m_Trans
                    // must already be set up on this instance.
                    lstBudgetDetails[i].BudgetDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(objDbCommand, m_Trans));
                    if (lstBudgetDetails[i].BudgetDetailId > 0)
                    {
                        if (lstBudgetDetails[i].DbSplit != null && lstBudgetDetails[i].DbSplit.Count > 0)
                        {
                            // Any text already in strError also counts as failure, so strError
                            // must arrive empty or the first split save ends the method.
                            if (!SaveDBSplit(iCompanyId, UserId, RevisionId, lstBudgetDetails[i].BudgetDetailId, (BudgetSplitType)lstBudgetDetails[i].SplitType, lstBudgetDetails[i].DbSplit, ref strError) || strError.Length > 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
            finally
            {
                if (objDbCommand != null)
                    objDbCommand.Dispose();
            }
        }
        /// <summary>
        /// Check the authorisation exists or not.
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="DocumentId">current opening document</param>
        /// <param name="strError"></param> 
        /// <returns></returns>
        public bool IsBudgetAuthExists(int iCompanyId, BudgetScreenType DocumentId, ref string strError)
        {
            // Returns true when the year's authorization table has at least one active,
            // not-deleted row with iAuthorizationType 4 for this document. On an exception it
            // returns false and puts the message in strError.
            DbCommand objDbCommand = null;
            string strSQL = string.Empty;
            if (m_objDB == null)
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            int iYearId = FConvert.GetYearId(iCompanyId);
            try
            {
                // The year id and the document byte are formatted into the SQL text. The CASE
                // turns any count into 0 or 1, which Convert.ToBoolean reads as false or true.
                strSQL = string.Format(@"select case ISNULL(COUNT(*),0)  when 0 then 0 else 1 end IsAuth from mCore_Authorization_{0} where iDocumentId={1} and bActive=1 and iAuthorizationType=4 and ISNULL(bMarkDeleted,0)=0", iYearId, (byte)DocumentId);
                objDbCommand = m_objDB.GetSqlStringCommand(strSQL);
                return Convert.ToBoolean(m_objDB.ExecuteScalar(objDbCommand));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
            finally
            {
                if (objDbCommand != null)
                    objDbCommand.Dispose();
            }
        }

        #endregion

        #region Import Master Fields
        /// <summary>
        /// To Save the excel mapping fields
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="lstPbImportMapping"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public bool SaveBudgetMapping(int iCompanyId, List<ImportExternalFile> lstPbImportMapping, ref string strErrorMsg)
        {
            // Always replaces m_objDB with a fresh database for the company. Then it deletes every
            // mapping for screen types 1 to 4 and inserts the given list, storing null field names
            // as empty strings.
            DbConnection objDbConnection = null;
            try
            {
                // begin transaction
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objDbConnection = m_objDB.CreateConnection();
                objDbConnection.Open();
                string strSqlCommand = string.Empty;
                strSqlCommand = @"delete from mCore_ImportFieldsMapping where iScreenType in (1,2,3,4)";
                m_objDB.ExecuteNonQuery(CommandType.Text, strSqlCommand);
                // MasterSelectionType is stored as the screen type without checking it. A type
                // outside 1 to 4 is inserted, but later calls neither delete it nor load it back.
                for (int count = 0; count < lstPbImportMapping.Count; count++)
                {
                    strSqlCommand = @"insert into mCore_ImportFieldsMapping(iScreenType,sActualFieldName,sMappingFieldName)
                    values(@ParamScreenType,@ParamActualFieldName,@ParamMappingFieldName)";
                    DbCommand objDbCommand = m_objDB.GetSqlStringCommand(strSqlCommand);
                    m_objDB.AddInParameter(objDbCommand, "@ParamScreenType", DbType.Int32, lstPbImportMapping[count].MasterSelectionType);
                    m_objDB.AddInParameter(objDbCommand, "@ParamActualFieldName", DbType.String, lstPbImportMapping[count].LocalFieldName ?? string.Empty);
                    m_objDB.AddInParameter(objDbCommand, "@ParamMappingFieldName", DbType.String, lstPbImportMapping[count].ExternalFieldName ?? string.Empty);
                    m_objDB.ExecuteNonQuery(objDbCommand);
                }
                objDbConnection.Close();
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// To get the mapping fields
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public List<ImportExternalFile> GetBudgetMapping(int iCompanyId, ref string strErrorMsg)
        {
            // Never returns null. On an exception the caller gets the rows read so far, and the
            // message goes to strErrorMsg.
            List<ImportExternalFile> lstPbImportMapping = new List<ImportExternalFile>();
            DbConnection objDbConnection = null;
            try
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objDbConnection = m_objDB.CreateConnection();
                objDbConnection.Open();
                string strSelectCommand = @"select * from mCore_ImportFieldsMapping where iScreenType in (1,2,3,4)";
                IDataReader dataReader = m_objDB.ExecuteReader(CommandType.Text, strSelectCommand);
                while (dataReader.Read())
                {
                    // iScreenType is read through a byte conversion, so a value above 255 throws
                    // and ends the read with a partial list.
                    lstPbImportMapping.Add(new ImportExternalFile
                    {
                        MasterSelectionType = Convert.ToInt32(Convert.ToByte(dataReader["iScreenType"])),
                        LocalFieldName = dataReader["sActualFieldName"].ToString(),
                        ExternalFieldName = dataReader["sMappingFieldName"].ToString()
                    });
                }
                dataReader.Close();
                objDbConnection.Close();
                return lstPbImportMapping;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return lstPbImportMapping;
            }
        }

        #endregion
    }
}

/*
 * Loads, authorizes and imports budget detail rows for the Budget class against a company's
 * year-specific tables. LoadPreviousBudgetDetails and ImportBudget both read the three budget tag
 * preferences to find which master tables back Tag1 to Tag3. LoadPreviousBudgetDetails then joins
 * those tables to return detail rows with their codes, while ImportBudget resolves imported codes
 * to ids through GetImportMasterId. SaveDefineBudgetAuthorization first calls GetBudgetAuthDetails
 * to require authorization levels, then sends every revision's detail rows through
 * GetBudgetAuthorization and, when bChkAuth is set, writes a copy through InsertConfirmDetails.
 * State is shared through class fields such as m_objDB, m_Trans, bChkAuth, bLastRow, bSummaryMail
 * and iBudgetAuthId; GetBudgetAuthDetails and ImportBudget open m_objDB when it is null, while the
 * other methods use it as already set.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;

using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using System.Transactions;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Focus.Printing;

#endregion
namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region Budget

        /// <summary>
        /// Returns the detail rows of one revision, each with account, product and up to three tag
        /// codes. When bConfirm is false the rows come from the draft table, and when it is true
        /// they come from the confirmed table, active rows only. The reader is read to the end into
        /// a list before returning, so the caller gets a filled list rather than a live query.
        /// </summary>
        public IEnumerable<BudgetDetails> LoadPreviousBudgetDetails(int RevisionId, bool bConfirm, int iCompanyId, Int32 iUserId)
        {
            // Each tag gets a table name, a select fragment and a join fragment. These stay empty
            // when the tag is not configured, so the matching format slots below collapse to
            // nothing.
            string sMasterTable1 = string.Empty;
            string sMasterTable2 = string.Empty;
            string sMasterTable3 = string.Empty;
            string sSelect1 = string.Empty;
            string sSelect2 = string.Empty;
            string sSelect3 = string.Empty;
            string sJoin1 = string.Empty;
            string sJoin2 = string.Empty;
            string sJoin3 = string.Empty;
            // The preference table is per year, with the suffix taken from GetYearId, and iValue
            // holds the master type chosen for Tag1. A missing row makes ExecuteScalar return
            // null, which Convert.ToInt32 turns into 0, meaning the tag is not configured.
            string strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag1));
            int iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
            if (iMasterTypeId > 0)
            {
                // Builds the master table name by concatenation; for example, sModule 'Core' and
                // sMasterName 'Product' would give mCore_Product, the same form as the tables
                // joined below.
                strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                sMasterTable1 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                // This is an inner join, so a detail row whose Tag1 id has no master row, or whose
                // master has status 5, drops out of the result.
                sJoin1 = string.Format(" join {0} Tag1 on Tag1.iMasterId = D.iTag1 and Tag1.iStatus<>5 ", sMasterTable1);
                sSelect1 = " iTag1, Tag1.sCode Tag1Name , ";
            }
            else
            {
                // Constant columns keep iTag1 and Tag1Name present in the result, so the reader
                // loop can read them the same way whether or not the tag is configured.
                sSelect1 = " 0 iTag1, '' Tag1Name,  ";
            }

            // Tag2 repeats the Tag1 lookup and differs only in the preference field and the table
            // alias; Tag3 below follows the same pattern.
            strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag2));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
            if (iMasterTypeId > 0)
            {
                strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                sMasterTable2 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                sJoin2 = string.Format(" join {0} Tag2 on Tag2.iMasterId = D.iTag2 and Tag2.iStatus<>5 ", sMasterTable2);
                sSelect2 = " iTag2, Tag2.sCode Tag2Name , ";
            }
            else {
                sSelect2 = " 0 iTag2, '' Tag2Name,  ";
            }

            strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag3));
            iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
            if (iMasterTypeId > 0)
            {
                strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                sMasterTable3 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                sJoin3 = string.Format(" join {0} Tag3 on Tag3.iMasterId = D.iTag3 and Tag3.iStatus<>5 ", sMasterTable3);
                sSelect3 = " iTag3, Tag3.sCode Tag3Name, ";
            }
            else {
                sSelect3 = " 0 iTag3, '' Tag3Name, ";
            }

            DbCommand dbcmd = null;
            string sSelectClause = "";
            // Both queries return the same column names, so one reader loop serves both. The
            // confirmed query renames iBudgetConfirmId to iBudgetDetailId and has no iStatus
            // column.
            if (!bConfirm)
            {
                // Slots 0 to 2 are the tag select fragments, and each ends in a comma so they
                // chain into fQuantity. Slots 3 to 5 are the optional joins, and RevisionId is
                // formatted straight into the where clause.
                sSelectClause = string.Format(@"select  iBudgetDetailId,iBudgetType,iAccountId,A.sCode Account,iProductId,P.sCode Product,{0}{1} 
                                        {2} fQuantity,fValue,D.iStatus,iSplitType from mCore_Budget_Details  D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                                where D.iRevisionId={6} 
                                and A.iStatus <>5 and P.iStatus<>5", sSelect1, sSelect2, sSelect3, sJoin1, sJoin2, sJoin3, RevisionId);
            }
            else
            {
                // Only rows with bActive=1 are read from the confirmed table, on top of the same
                // account, product and tag status filters.
                sSelectClause = string.Format(@"select  iBudgetConfirmId iBudgetDetailId,iBudgetType,iAccountId,A.sCode Account,iProductId,P.sCode Product,{0}{1} 
                                        {2} fQuantity,fValue,iSplitType from mCore_ConfirmedBudget_Details  D
                                 {3}
                                 {4}
                                 {5}
                                 join mCore_Product P on P.iMasterId=D.iProductId
                                 join mCore_Account A on A.iMasterId=D.iAccountId
                                where D.iRevisionId={6} 
                                and A.iStatus <>5 and P.iStatus<>5 and D.bActive=1", sSelect1, sSelect2, sSelect3, sJoin1, sJoin2, sJoin3, RevisionId);
            }

           dbcmd = m_objDB.GetSqlStringCommand(sSelectClause);
            IDataReader reader = m_objDB.ExecuteReader(dbcmd);
            BudgetDetails objBudgetDetails = null;

            List<BudgetDetails> listBudgetDetails = new List<BudgetDetails>();

            while (reader.Read())
            {
                objBudgetDetails = new BudgetDetails();
                objBudgetDetails.BudgetDetailId = Convert.ToInt32(reader["iBudgetDetailId"]);
                objBudgetDetails.BudgetType = Convert.ToByte(reader["iBudgetType"]);
                objBudgetDetails.AccountId = Convert.ToInt32(reader["iAccountId"]);
                objBudgetDetails.Account = Convert.ToString(reader["Account"]);
                objBudgetDetails.Product = Convert.ToString(reader["Product"]);
                objBudgetDetails.ProductId = Convert.ToInt32(reader["iProductId"]);
                objBudgetDetails.Tag1 = Convert.ToInt32(reader["iTag1"]);
                objBudgetDetails.Tag1Name = Convert.ToString(reader["Tag1Name"]);
                objBudgetDetails.Tag2 = Convert.ToInt32(reader["iTag2"]);
                objBudgetDetails.Tag2Name = Convert.ToString(reader["Tag2Name"]);
                objBudgetDetails.Tag3 = Convert.ToInt32(reader["iTag3"]);
                objBudgetDetails.Tag3Name = Convert.ToString(reader["Tag3Name"]);
                objBudgetDetails.Quantity = Convert.ToDecimal(reader["fQuantity"]);
                objBudgetDetails.Value = Convert.ToDecimal(reader["fValue"]);
                // Status is read only on the draft path because the confirmed query has no iStatus
                // column; confirmed rows keep the default Status of a new BudgetDetails.
                if (!bConfirm)
                {
                    objBudgetDetails.Status = Convert.ToByte(reader["iStatus"]);
                }
                objBudgetDetails.SplitType = Convert.ToByte(reader["iSplitType"]);
                listBudgetDetails.Add(objBudgetDetails);
            }
            reader.Close();
            return listBudgetDetails;
        }

        /// <summary>
        /// Appends to lstcurrentdetails every row of lstpreviousdetails whose BudgetDetailId is not
        /// already in it, and returns that same list instance, so the caller's current list is
        /// changed in place. Example: current ids {1,2} and previous ids {2,3} give {1,2,3}, with
        /// row 3 taken from the previous list.
        /// </summary>
        List<BudgetDetails> AddRestrictedBudgetDetails(List<BudgetDetails> lstpreviousdetails, List<BudgetDetails> lstcurrentdetails)
        {
            List<BudgetDetails> lstprevdetails = new List<BudgetDetails>();
            // After this assignment lstprevdetails refers to lstcurrentdetails, so the additions
            // below appear in the returned list.
            lstprevdetails = lstcurrentdetails;
            for (int i = 0; i < lstpreviousdetails.Count; i++)
            {

                // Each previous row is checked by a linear scan against the list as it grows. A
                // previous id that repeats is therefore added once, and duplicates already in the
                // current list are kept.
                if (lstcurrentdetails.Where(s => s.BudgetDetailId == lstpreviousdetails[i].BudgetDetailId).Count() == 0)
                {
                    lstcurrentdetails.Add(lstpreviousdetails[i]);
                }
            }
            return lstprevdetails;
        }

        /// <summary>
        /// Runs authorization for every detail row of every revision of a defined budget and writes
        /// a confirmed copy of the rows that pass. Returns true only when every row is processed.
        /// Error text from GetBudgetAuthorization, a false insert result, missing authorization
        /// setup or an exception all return false with strError set.
        /// </summary>
        public bool SaveDefineBudgetAuthorization(Int32 iCompanyId, DefineBudget objDefineBudget, ref string strError)
        {
            string strSQLCommand = string.Empty;
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            int LocalRefTransactionId = 0;
            bool bok = false;
            string sAccessDesc = string.Empty;
            int iTransactionId = 0;
            try
            {
                // Reads the summary-mail preference into the field bSummaryMail before the loop.
                // With readuncommitted the read can see uncommitted preference changes, and
                // Convert.ToBoolean turns a null scalar into false.
                strSQLCommand = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetSummaryMail));
                bSummaryMail = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));

                // Authorization setup must exist for the DefineBudget screen. A null or empty
                // list, or any error text, stops the save before any row is touched.
                List<AuthorizationDetails> lstBudgetAuthDetails = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.DefineBudget, ref strError);
                if (lstBudgetAuthDetails != null && lstBudgetAuthDetails.Count > 0 && strError.Length == 0)
                {
                    if (objDefineBudget.BudgetId > 0)
                    {
                        if (objDefineBudget.lstDefineBudgetRevision != null && objDefineBudget.lstDefineBudgetRevision.Count > 0)
                        {

                            // The outer loop walks revisions and the inner loop walks their detail
                            // rows, so each row is authorized and confirmed on its own.
                            for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                            {
                                List<BudgetDetails> lstDetails = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails;
                                for (int j = 0; j < lstDetails.Count; j++)
                                {

                                    // Sets the shared field bLastRow on the final detail of the
                                    // current revision; this method never sets it back to false.
                                    if (j == lstDetails.Count - 1)
                                    {
                                        bLastRow = true;
                                    }

                                    // Describes the row to authorize: revision id, detail id, the
                                    // DefineBudget screen type and a BudgetType of false.
                                    BudgetAuth objBudgetAuth = new BudgetAuth();
                                    objBudgetAuth.BudgetType = false;
                                    objBudgetAuth.RevisonReviseId = objDefineBudget.lstDefineBudgetRevision[i].RevisionId;
                                    objBudgetAuth.DetailId = lstDetails[j].BudgetDetailId;
                                    objBudgetAuth.ScreenType = ReviseBudgetType.DefineBudget;

                                    sAccessDesc = "Define Budget Authorization for PlanName:" + objDefineBudget.PlanName + " and Revision No: " + objDefineBudget.lstDefineBudgetRevision[0].RevisionNo;
                                    // m_Trans and iTransactionId are passed by ref, so their state
                                    // carries from row to row, while LocalRefTransactionId stays 0
                                    // here. Any error text returns false at once and leaves the
                                    // later rows unprocessed.
                                    GetBudgetAuthorization(iCompanyId, objBudgetAuth, ref m_Trans, ref iTransactionId, ref strError,sAccessDesc, LocalRefTransactionId);
                                    if (strError.Length > 0)
                                    {
                                        return false;
                                    }

                                    // bChkAuth is a class field read right after
                                    // GetBudgetAuthorization; the row is copied into a confirmed
                                    // record only when it is true.
                                    if (bChkAuth)
                                    {
                                        // Clears the error text so a message left by the
                                        // authorization step does not count against the insert
                                        // check below.
                                        strError = "";
                                        ConfimedBudgetDetails objBudget = new ConfimedBudgetDetails();
                                        objBudget.BudgetType = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType;
                                        objBudget.AccountId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId;
                                        objBudget.ProductId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId;
                                        objBudget.Tag1 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1;
                                        objBudget.Tag2 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2;
                                        objBudget.Tag3 = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3;
                                        objBudget.Quantity = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity;
                                        objBudget.Value = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value;
                                        objBudget.SplitType = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType;
                                        objBudget.SpillOver = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver;
                                        // iBudgetAuthId is set to the revision id as shared state
                                        // before InsertConfirmDetails, which receives the same
                                        // transaction by ref along with the row's DbSplit.
                                        iBudgetAuthId = objDefineBudget.lstDefineBudgetRevision[i].RevisionId;
                                        bok = InsertConfirmDetails(iCompanyId, objBudget, ref m_Trans, ref strError, false,true, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit);
                                        // Only a false result stops the save. If the insert
                                        // returns true with error text, the text stays in strError
                                        // and the loop goes on to the next row.
                                        if (bok == false || strError.Length > 0)
                                        {
                                            if (bok == false)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when the budget id is set but the budget has no revisions.
                            strError = "Can not find budget for authorization";
                            return false;
                        }
                    }
                    else
                    {
                        strError = "Can not find budget for authorization";
                        return false;
                    }
                }
                else
                {
                    strError = "Budget Authorization details not found";
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Any exception becomes a false return carrying the exception message.
                strError = exc.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the active authorization levels set up for one budget screen, each with its list
        /// of user, role or designation selections. When no levels are found it still returns an
        /// empty list and sets strError. A non-positive detail id or an exception returns null
        /// instead.
        /// </summary>
        public List<AuthorizationDetails> GetBudgetAuthDetails(Int32 iCompanyId, BudgetScreenType DocumentId, ref string strError)
        {            
            // Opens the company database here when m_objDB is still null, so this method can run
            // before anything else has set it.
            if (null == m_objDB)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbcmd = null;
            string strSQLCommand = string.Empty;
            Int32 iYearId = FConvert.GetYearId(iCompanyId);
            try
            {
                AuthorizationDetails objAuthorizationDetails = null;
                List<AuthorizationDetails> lstAuthDetails = new List<AuthorizationDetails>();

                List<AuthorizationUserSelection> lstAuthorizersDetails = null;
                AuthorizationUserSelection objAuthSelection = null;
                // The trailing 'and ' lets this fragment sit in front of the rest of the where
                // clause in the selection query.
                string sReadWhere = " isnull(AUS.bMarkDeleted,0)=0 and ";
                // Both table names take the year id, and the screen enum is cast to byte and
                // matched to iDocumentId. Only active, not-deleted rows are read, and iLevel is
                // selected only as part of the distinct and is never read.
                strSQLCommand = string.Format(@"select distinct D.iAuthorizationDetailId, D.iLevel from mCore_Authorization_{0} A
                        join mCore_AuthorizationDetails_{1} D on D.iAuthorizationId=A.iAuthorizationId
                        where A.iAuthorizationType=4 and A.iDocumentId={2} and A.bActive=1 and isnull(D.bMarkDeleted,0)=0 and isnull(A.bMarkDeleted,0)=0", iYearId, iYearId, (byte)DocumentId);

                dbcmd = m_objDB.GetSqlStringCommand(strSQLCommand);
                IDataReader reader = m_objDB.ExecuteReader(dbcmd);

                while (reader.Read())
                {
                    objAuthorizationDetails = new AuthorizationDetails();
                    objAuthorizationDetails.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"]);
                    lstAuthDetails.Add(objAuthorizationDetails);
                }
                reader.Close();

                //Authorizers list
                int iAuthorizationDetailId = 0;
                // A fresh selection list is built for each authorization detail, so entries never
                // carry over between levels.
                if (lstAuthDetails?.Count > 0)
                {
                    for (int i = 0; i < lstAuthDetails.Count; i++)
                    {
                        iAuthorizationDetailId = lstAuthDetails[i].AuthorizationDetailId;
                        if (iAuthorizationDetailId > 0)
                        {
                            lstAuthorizersDetails = new List<AuthorizationUserSelection>();
                            // Only non-deleted selections with a positive user, role or
                            // designation id are read. iUserSelectionFlag comes from the detail
                            // row through the join.
                            strSQLCommand = string.Format(@"SELECT AUS.iAuthorizationDetailId,iAuthorizationUserSelectionId,iUserOrRoleOrDesignationId ,dLimitValue,iLimitOn
    	                              ,iFrequencyId,isnull(AUS.bMarkDeleted, 0) bMarkDeleted,AD.iUserSelectionFlag
                                       FROM dbo.mCore_AuthorizationUserSelection_{1} AUS  WITH (READUNCOMMITTED) 
                                       join mCore_AuthorizationDetails_{1} AD   WITH (READUNCOMMITTED) on AD.iAuthorizationDetailId = AUS.iAuthorizationDetailId
                                        where {2} AUS.iAuthorizationDetailId = {0} and isnull(iUserOrRoleOrDesignationId,0)>0 and isnull(AUS.bMarkDeleted,0)=0", iAuthorizationDetailId, iYearId, sReadWhere);

                            reader = m_objDB.ExecuteReader(CommandType.Text, strSQLCommand);
                            while (reader.Read())
                            {
                                objAuthSelection = new AuthorizationUserSelection();
                                objAuthSelection.AuthorizationDetailId = Convert.ToInt32(reader["iAuthorizationDetailId"]);
                                objAuthSelection.AuthorizationUserSelectionId = Convert.ToInt32(reader["iAuthorizationUserSelectionId"]);
                                // The flag decides which id field receives
                                // iUserOrRoleOrDesignationId: 0 for user, 1 for role, 2 for
                                // designation. Any other value leaves all three at their defaults,
                                // while the limit fields are still filled.
                                objAuthSelection.UserSelectionFlagId = Convert.ToInt32(reader["iUserSelectionFlag"].ToString());
                                if (objAuthSelection.UserSelectionFlagId == 0)
                                {
                                    objAuthSelection.UserId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                }
                                else if (objAuthSelection.UserSelectionFlagId == 1)
                                {
                                    objAuthSelection.RoleId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                }
                                else if (objAuthSelection.UserSelectionFlagId == 2)
                                {
                                    objAuthSelection.DesignationId = Convert.ToInt32(reader["iUserOrRoleOrDesignationId"].ToString());
                                }
                                objAuthSelection.LimitValue = Convert.ToDecimal(reader["dLimitValue"]);
                                objAuthSelection.LimitOn = Convert.ToByte(reader["iLimitOn"]);
                                objAuthSelection.FrequencyId = Convert.ToByte(reader["iFrequencyId"]);
                                objAuthSelection.MarkDeleted = Convert.ToBoolean(reader["bMarkDeleted"]);
                                lstAuthorizersDetails.Add(objAuthSelection);
                            }
                            reader.Close();
                        }
                        else
                        {
                            // A detail id of 0 or less aborts the whole lookup with null rather
                            // than skipping that level.
                            strError = "Authorization not found";
                            return null;
                        }
                        lstAuthDetails[i].ListAuthorizationUserSelection = lstAuthorizersDetails;

                    }
                }
                else
                {
                    // No levels were found, so strError is set but the empty list is still
                    // returned. Callers must therefore check both the count and strError.
                    strError = "Authorization Details not found";
                }
                if (lstAuthDetails == null)
                {
                    return null;
                }
                else
                {
                    return lstAuthDetails;
                }
            }
            catch (Exception exc)
            {
                strError = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Validates imported budget rows by resolving their tag, account and product codes to
        /// master ids, then keeps the rows that pass CheckByBudgetType. Returns the kept rows, or
        /// null with strError set when the input is empty or no row passes. Rows are updated in
        /// place, so the caller's objects carry the resolved ids even when null is returned.
        /// </summary>
        public List<BudgetDetails> ImportBudget(Int32 iCompanyId, Int32 RevisionId, List<BudgetDetails> lstBudgetDetails, ref string strError)
        {
            if (null == m_objDB)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strSQLCommand = string.Empty;
            List<BudgetDetails> lstSavedBudgetDetails = new List<BudgetDetails>();
            StringBuilder objReason = new StringBuilder();
            if (lstBudgetDetails?.Count > 0)
            {

                // A tag's master table name stays empty when the tag is not configured, which
                // turns off both the code lookup and the validation for that tag.
                string sMasterTag1 = string.Empty;
                string sMasterTag2 = string.Empty;
                string sMasterTag3 = string.Empty;

                // Uses the same preference lookup as LoadPreviousBudgetDetails, so a missing or
                // zero iValue leaves the tag table name empty.
                strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag1));
                int iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                if (iMasterTypeId > 0)
                {
                    strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sMasterTag1 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                }
                strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag2));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                if (iMasterTypeId > 0)
                {
                    strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sMasterTag2 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                }
                strSQLCommand = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetTag3));
                iMasterTypeId = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                if (iMasterTypeId > 0)
                {
                    strSQLCommand = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iMasterTypeId);
                    sMasterTag3 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSQLCommand));
                }


                for (int i = 0; i < lstBudgetDetails.Count; i++)
                {
                    // A tag code is looked up only when the tag is configured and a name was
                    // supplied. Both sides are lowercased, so 'ABC' and 'abc' resolve to the same
                    // master.
                    if (sMasterTag1.Length > 0 && lstBudgetDetails[i].Tag1Name.Length > 0)
                    {
                        // The table name is formatted into the query, but the code itself goes
                        // through the @sCode parameter.
                        strSQLCommand = string.Format("select iMasterId from {0} where iStatus<>5 and lower(sCode)=@sCode", sMasterTag1);
                        lstBudgetDetails[i].Tag1 = GetImportMasterId(strSQLCommand, lstBudgetDetails[i].Tag1Name.ToLower());
                    }
                    if (sMasterTag2.Length > 0 && lstBudgetDetails[i].Tag2Name.Length > 0)
                    {
                        strSQLCommand = string.Format("select iMasterId from {0} where iStatus<>5 and lower(sCode)=@sCode", sMasterTag2);
                        lstBudgetDetails[i].Tag2 = GetImportMasterId(strSQLCommand, lstBudgetDetails[i].Tag2Name.ToLower());
                    }
                    if (sMasterTag3.Length > 0 && lstBudgetDetails[i].Tag3Name.Length > 0)
                    {
                        strSQLCommand = string.Format("select iMasterId from {0} where iStatus<>5 and lower(sCode)=@sCode", sMasterTag3);
                        lstBudgetDetails[i].Tag3 = GetImportMasterId(strSQLCommand, lstBudgetDetails[i].Tag3Name.ToLower());
                    }
                    if (lstBudgetDetails[i].Account != null && lstBudgetDetails[i].Account.Length > 0)
                    {
                        strSQLCommand = @"select iMasterId from mCore_Account where iStatus<>5 and lower(sCode)=@sCode";
                        lstBudgetDetails[i].AccountId = GetImportMasterId(strSQLCommand, lstBudgetDetails[i].Account.ToLower());
                    }

                    if (lstBudgetDetails[i].Product != null && lstBudgetDetails[i].Product.Length > 0)
                    {
                        strSQLCommand = @"select iMasterId from mCore_Product where iStatus<>5 and lower(sCode)=@sCode";
                        lstBudgetDetails[i].ProductId = GetImportMasterId(strSQLCommand, lstBudgetDetails[i].Product.ToLower());
                    }
                    // Validation runs after all lookups for the row. A configured tag with id 0 is
                    // reported whether its name was blank or did not match. Account and Product
                    // are reported only when a code was given and did not resolve, and messages
                    // from all rows are appended with no separator.
                    if (sMasterTag1.Length > 0 && lstBudgetDetails[i].Tag1 == 0)
                        objReason.Append("Tag1Name is not a valid code");
                    if (sMasterTag2.Length > 0 && lstBudgetDetails[i].Tag2 == 0)
                        objReason.Append("Tag2Name is not a valid code");
                    if (sMasterTag3.Length > 0 && lstBudgetDetails[i].Tag3 == 0)
                        objReason.Append("Tag3Name is not a valid code");
                    if (lstBudgetDetails[i].Account != null && lstBudgetDetails[i].Account.Length > 0 && lstBudgetDetails[i].AccountId == 0)
                        objReason.Append("Account is not a valid code");
                    if (lstBudgetDetails[i].Product != null && lstBudgetDetails[i].Product.Length > 0 && lstBudgetDetails[i].ProductId == 0)
                        objReason.Append("Product is not a valid code");
                }

                if (lstBudgetDetails?.Count > 0)
                {
                    for (int i = 0; i < lstBudgetDetails.Count; i++)
                    {
                        // CheckByBudgetType decides for each row, by its budget type, whether the
                        // row is kept; rows that fail are dropped without a message of their own.
                        if (CheckByBudgetType((BudgetType)lstBudgetDetails[i].BudgetType, lstBudgetDetails[i]))
                        {
                            lstSavedBudgetDetails.Add(lstBudgetDetails[i]);
                        }
                    }
                }
                else
                {
                    strError = "Can not find appropriate data to import";
                    return null;
                }

                // The reasons gathered above are returned only when no row is kept; if some rows
                // pass, the list comes back and the reasons are discarded. If nothing passes and
                // no code failed, strError becomes an empty string.
                if (lstSavedBudgetDetails?.Count > 0)
                {
                    return lstSavedBudgetDetails;
                }
                else
                {
                    strError = objReason.ToString();
                    return null;
                }
            }
            else
            {
                strError = "Can not find appropriate data to import";
                return null;
            }
        }

        private int GetImportMasterId(string strSQLCommand, string sCode)
        {
            DbCommand dbcmd = m_objDB.GetSqlStringCommand(strSQLCommand);
            m_objDB.AddInParameter(dbcmd, "@sCode", DbType.String, sCode);
            return Convert.ToInt32(m_objDB.ExecuteScalar(dbcmd));
        }
        #endregion
    }
}

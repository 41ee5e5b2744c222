/*
 * Rejects budget entries that are waiting for approval, and reads and writes their monthly or
 * quarterly split rows. SaveRejectedBudgets picks a path from the header's BudgetType. The Auth
 * path updates the detail rows, then rebuilds them through FrameBudgetDetailsLst,
 * SaveBudgetDetails and SaveDefineBudgetDetailsAuth, all inside one transaction. The Transfer path
 * rebuilds from/to pairs, and the Add/Edit path re-saves a revision; both then mark the revise
 * rows. The methods share instance state: m_objDB is created lazily per company, and m_Trans holds
 * the open transaction. SaveDefineBudgetDetailsAuth, SaveDBSplit and SaveDBConfirmSplit write
 * through m_Trans without opening it, so a caller must set m_Trans (and m_objDB) before calling
 * them.
 */
namespace Focus.CoreTransaction.BL
{
    using Focus.Common.DataStructs;
    using Focus.CoreTransaction.BL;
    using Focus.CoreTransaction.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.Masters.DataStructs;
    using Focus.TranSettings.DataStructs;
    using Budgets = Focus.TranSettings.DataStructs.Budgets;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;


    public partial class Budget : IBudget
    {
        #region Methods

        /// <summary>
        /// This method is used to to reject budgets
        /// </summary>
        /// <param name="iCompanyId">Indicates the Company Id</param>
        /// <param name="iUserId">Indicates the User Id</param>
        /// <param name="objRejectHeader"></param>
        /// <param name="lstRejectedBudgetDetails"></param>
        /// <param name="iTypeId"></param>
        /// <param name="iErrorNo">Indicates the Error Number</param>
        /// <param name="strError">Indicates the Error</param>
        /// <returns>True/False</returns>
        public bool SaveRejectedBudgets(int iCompanyId, int iUserId,BudgetApproveDetails objRejectHeader, List<BudgetApproveRevisionDetails> lstRejectedBudgetDetails, int iTypeId, ref int iErrorNo, ref string strError)
        {
            // The database object is created only once and then kept in m_objDB, so later methods
            // in this class that use m_objDB without checking it depend on a call like this having
            // run first.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            string strSql = string.Empty;            
            try
            {
                // get the system preference through this query
                strSql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budgets), Convert.ToInt32(Budgets.BudgetSummaryMail));
                // bSummaryMail is an instance field, so the value read here outlives this call. In
                // the Auth branch it decides whether alerts are updated once or once per rejected
                // row.
                bSummaryMail =Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text,strSql));
                #region Reject
                // Only the Auth, Transfer, Add and Edit types have a case. Any other type matches
                // none, writes nothing and ends in the final return true.
                ReviseBudgetType objReviseBudgetType = objRejectHeader.BudgetType;
                bool RetVal = false;
                string strbudgetdetailids = string.Empty;
                string strreviseddetailids = string.Empty;
                switch (objReviseBudgetType)
                {
                    #region Define Budget Rejection

                    case ReviseBudgetType.Auth:
                        {
                            // iBudgetAuthId and bBudgetType are instance fields set here so that
                            // the helper calls that follow in this branch see the revision id and
                            // the define-budget type.
                            iBudgetAuthId = objRejectHeader.RevisionId;
                            bBudgetType = false;
                            List<BudgetDetails> lstRejectBudgetAuthDetails = new List<BudgetDetails>();
                            // The ids are joined for an SQL IN list; for example, detail ids 10
                            // and 12 give "10,12". The list must hold at least one row, because
                            // the first row is also read by index further down.
                            strbudgetdetailids = string.Join(",", lstRejectedBudgetDetails.Select(s => s.BudgetDetailId));
                            //create the connection and open the transaction
                            using(m_dbCon = m_objDB.CreateConnection())
                            {                              
                                m_dbCon.Open();
                                // The transaction is stored in m_Trans rather than a local so that
                                // UpdateAlertStatus, SaveDefineBudgetDetailsAuth and the methods
                                // it calls all run their statements inside it.
                                m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                                //change the status in the  budget details to rejected
                                strSql = string.Format("update mCore_Budget_Details set iStatus=5 where iBudgetDetailId in ({0}) and iRevisionId={1}", strbudgetdetailids, objRejectHeader.RevisionId);
                                cmd = m_objDB.GetSqlStringCommand(strSql);
                                // Passing m_Trans ties this status update to the later commit or
                                // rollback, so a failed save below undoes it.
                                m_objDB.ExecuteNonQuery(cmd, m_Trans);
                                // With summary mail off, every rejected row gets its own alert
                                // update, so three rows give three calls. With it on, a single
                                // call is made using the first row's id.
                                if (!bSummaryMail)
                                {
                                    for (int i = 0; i < lstRejectedBudgetDetails.Count; i++)
                                    {
                                        UpdateAlertStatus(ref strError, iUserId, iCompanyId, ref m_Trans, 6, lstRejectedBudgetDetails[i].BudgetDetailId, iUserId);
                                    }
                                }
                                else
                                {
                                    UpdateAlertStatus(ref strError, iUserId, iCompanyId, ref m_Trans, 6, lstRejectedBudgetDetails[0].BudgetDetailId, iUserId);
                                }
                                // The Auth type makes FrameBudgetDetailsLst reload the stored
                                // define-budget split for existing rows that arrive without one.
                                lstRejectBudgetAuthDetails = FrameBudgetDetailsLst(iCompanyId, iUserId, ReviseBudgetType.Auth, lstRejectedBudgetDetails);
                                
                                // SaveBudgetDetails runs only for a positive revision id and a
                                // non-empty framed list. Otherwise RetVal stays false and the
                                // method returns false from the else below without committing.
                                if (objRejectHeader.RevisionId > 0 && lstRejectBudgetAuthDetails?.Count>0)
                                {
                                    RetVal = SaveBudgetDetails(iCompanyId, objRejectHeader.RevisionId, iUserId, lstRejectBudgetAuthDetails, ref strError);
                                }
                                if (RetVal)
                                {
                                    if (lstRejectBudgetAuthDetails?.Count > 0)
                                    {
                                        DefineBudget objDefineBudget = new DefineBudget();
                                        // This call uses m_Trans, which is still open, so its
                                        // confirm-table inserts commit or roll back together with
                                        // the updates above.
                                        RetVal = SaveDefineBudgetDetailsAuth(iCompanyId, objRejectHeader, lstRejectBudgetAuthDetails,  ref strError);
                                        if (!RetVal)
                                        {
                                           // The rollback undoes the status update, the alert
                                           // updates and any rows written so far before false is
                                           // returned.
                                           m_Trans.Rollback();
                                           return false;
                                        }
                                        // The commit happens only when no error text is left. If a
                                        // helper set strError but still returned true, the
                                        // transaction is rolled back and the method returns false.
                                        if (RetVal && strError == "")
                                        {
                                            //comit the transaction
                                            m_Trans.Commit();
                                            return true;
                                        }
                                        m_Trans.Rollback();
                                        return false;
                                    }
                                    else
                                    {
                                        strError = "Define budget details not found";
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            // After break, control reaches the final return true below the switch.
                            break;
                        }
                        #endregion
                        #region Transfer Budget Rejection
                    // Transfer rejection opens no transaction of its own. The re-save and the
                    // later status update are separate database operations.
                    case ReviseBudgetType.Transfer:
                        {
                            Focus.CoreTransaction.DataStructs.ReviseBudget objReviseBudget = new Focus.CoreTransaction.DataStructs.ReviseBudget();
                            
                            objReviseBudget.BudgetId = objRejectHeader.BudgetId;
                            objReviseBudget.PlanName = objRejectHeader.PlanName;
                            // ReviseNo needs Version to convert to an integer; a non-numeric
                            // version throws here and the catch turns it into strError and false.
                            objReviseBudget.ReviseNo = Convert.ToInt32(objRejectHeader.Version);
                            objReviseBudget.RevisionId = objRejectHeader.RevisionId;
                            List<ReviseBudgetDetails> lstBudgeDetails = new List<ReviseBudgetDetails>();
                           
                            if (lstRejectedBudgetDetails?.Count > 0)
                            {
                                // These BudgetDetailId values are later matched against
                                // iReviseDetailId in the status update.
                                strreviseddetailids = string.Join(",", lstRejectedBudgetDetails.Select(s => s.BudgetDetailId));
                            }
                            // Rows are paired by confirm id. A row with MainBudgetConfirmId 0 is a
                            // "from" side, and the row whose MainBudgetConfirmId equals that row's
                            // BudgetConfirmId is its "to" side. For example, row A
                            // (BudgetConfirmId 7, Main 0) and row B (BudgetConfirmId 9, Main 7)
                            // give the pair A to B. Rows with a non-zero Main are only used as
                            // "to" sides.
                            for (int i = 0; i < lstRejectedBudgetDetails.Count; i++)
                            {
                                ReviseBudgetDetails ObjReviseBudgetDetails = new ReviseBudgetDetails();
                                if (lstRejectedBudgetDetails[i].MainBudgetConfirmId == 0)
                                {
                                    TransferBudget objTransBudgetFrom = new TransferBudget();
                                    objTransBudgetFrom.AccountId = lstRejectedBudgetDetails[i].AccountId;
                                    objTransBudgetFrom.BudgetType = lstRejectedBudgetDetails[i].BudgetType;
                                    objTransBudgetFrom.BudgetValue = lstRejectedBudgetDetails[i].Value;
                                    objTransBudgetFrom.ProductId = lstRejectedBudgetDetails[i].ProductId;
                                    objTransBudgetFrom.Quantity = lstRejectedBudgetDetails[i].Quantity;
                                    objTransBudgetFrom.Tag1 = lstRejectedBudgetDetails[i].Tag1;
                                    objTransBudgetFrom.Tag2 = lstRejectedBudgetDetails[i].Tag2;
                                    objTransBudgetFrom.Tag3 = lstRejectedBudgetDetails[i].Tag3;
                                    objTransBudgetFrom.BudgetConfirmId = lstRejectedBudgetDetails[i].BudgetConfirmId;

                                    ObjReviseBudgetDetails.TransferBudgetFrom = objTransBudgetFrom;

                                    // When several rows point at the same "from" row, only the
                                    // first match is taken as the "to" side.
                                    if (lstRejectedBudgetDetails.Where(s => s.MainBudgetConfirmId == lstRejectedBudgetDetails[i].BudgetConfirmId).Count() > 0)
                                    {
                                        var achievedDetails = lstRejectedBudgetDetails.Where(s => s.MainBudgetConfirmId == lstRejectedBudgetDetails[i].BudgetConfirmId).First();
                                        TransferBudget objTransBudgetTo =new TransferBudget();
                                        objTransBudgetTo.AccountId=achievedDetails.AccountId;
                                        objTransBudgetTo.BudgetType= achievedDetails.BudgetType;
                                        objTransBudgetTo.BudgetValue=achievedDetails.Value;
                                        objTransBudgetTo.ProductId=achievedDetails.ProductId;
                                        objTransBudgetTo.Quantity=achievedDetails.Quantity;
                                        objTransBudgetTo.Tag1 = achievedDetails.Tag1;
                                        objTransBudgetTo.Tag2 = achievedDetails.Tag2;
                                        objTransBudgetTo.Tag3 = achievedDetails.Tag3;
                                        objTransBudgetTo.BudgetConfirmId = achievedDetails.BudgetConfirmId;
                                        ObjReviseBudgetDetails.TransferBudgetTo = objTransBudgetTo;
                                        lstBudgeDetails.Add(ObjReviseBudgetDetails);
                                    }
                                    else
                                    {
                                        // A "from" row without a matching "to" row stops the whole
                                        // rejection before any database write in this branch.
                                        strError = "no tranfer to body details were found ";
                                        return false;
                                    }
                                }
                            }
                            objReviseBudget.lstTransferBudgetBody = lstBudgeDetails;
                            
                                
                            // The pairs are handed to ReSaveTransferBudgetDetails together with
                            // the header's plan, version, budget and revision. The status update
                            // below runs only if it reports success.
                            RetVal=ReSaveTransferBudgetDetails(iCompanyId, objRejectHeader.PlanName, objRejectHeader.Version, objRejectHeader.BudgetId, objRejectHeader.RevisionId, objReviseBudget.lstTransferBudgetBody, ref strError);
                            if (RetVal)
                            {
                                // This reuses strbudgetdetailids for the confirm ids. Both id
                                // lists must match for a row to change, and only rows whose
                                // iStatus is still 2 are set to 5, so rows at any other status are
                                // left as they are.
                                strbudgetdetailids = string.Join(",", lstRejectedBudgetDetails.Select(s => s.BudgetConfirmId));
                                strSql = string.Format("update mCore_ReviseBudget_Details set iStatus=5 where iBudgetConfirmId in ({0}) and iReviseDetailId in ({1}) and iStatus=2", strbudgetdetailids,strreviseddetailids);
                                if (m_objDB == null)
                                {
                                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                                }
                                cmd = m_objDB.GetSqlStringCommand(strSql);
                                // No transaction is passed here, so this update is applied on its
                                // own, after the re-save has already been stored.
                                m_objDB.ExecuteNonQuery(cmd);
                            }                          
                            return RetVal;

                        }
                        #endregion
                        #region Add Edit Rejection
                    // Add and Edit share one path. The boolean passed to ReSaveAddEditOnRejection
                    // tells it which of the two is being rejected.
                    case ReviseBudgetType.Add:
                    case ReviseBudgetType.Edit:
                        {
                            DefineBudgetRevision objDefineBudgetRevision = new DefineBudgetRevision();
                            // The revision id comes from the first rejected row rather than the
                            // header. An empty list throws here, and the catch reports it through
                            // strError.
                            objDefineBudgetRevision.RevisionId = lstRejectedBudgetDetails[0].RevisionId;
                            objDefineBudgetRevision.RevisionNo = objRejectHeader.Version;

                            if (lstRejectedBudgetDetails?.Count > 0)
                            {
                                strreviseddetailids = string.Join(",", lstRejectedBudgetDetails.Select(s => s.BudgetDetailId));
                            }
                            // For Add, the framed rows take their BudgetDetailId from
                            // BudgetConfirmId. For Edit, existing rows without a supplied split
                            // get their stored revise split.
                            objDefineBudgetRevision.lstBudgetDetails = FrameBudgetDetailsLst(iCompanyId, iUserId, objReviseBudgetType, lstRejectedBudgetDetails);
                            RetVal=ReSaveAddEditOnRejection(iCompanyId, lstRejectedBudgetDetails[0].RevisionId, objDefineBudgetRevision,objReviseBudgetType==ReviseBudgetType.Add, iUserId, ref strError);
                            if (RetVal)
                            {
                                strbudgetdetailids = string.Join(",", lstRejectedBudgetDetails.Select(s => s.BudgetConfirmId));
                                // This has the same two-list filter and status-2 condition as the
                                // Transfer branch, and it also runs outside any transaction.
                                strSql = string.Format("update mCore_ReviseBudget_Details set iStatus=5 where iBudgetConfirmId in ({0}) and iReviseDetailId in ({1}) and iStatus=2", strbudgetdetailids, strreviseddetailids);
                                if (m_objDB == null)
                                {
                                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                                }
                                cmd = m_objDB.GetSqlStringCommand(strSql);
                                m_objDB.ExecuteNonQuery(cmd);
                            }                            
                            return RetVal;
                        }
                        #endregion
                }
                // This return is reached only after the Auth branch breaks out, or when the budget
                // type matched no case.
                return true;
                #endregion Reject
            }
            catch (Exception ex)
            {
                // Any exception ends as false with its message in strError. In the Auth branch,
                // leaving the using block disposes the connection that holds the uncommitted
                // transaction.
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// This method is used to save the define budget Authorization details
        /// </summary>
        /// <param name="iCompanyId">Indicates the Company Id</param>
        /// <param name="objRejectHeader"></param>
        /// <param name="lstBudgetDetails"></param>
        /// <param name="strError">Indicates the Error</param>
        /// <returns>True/False</returns>
        public bool SaveDefineBudgetDetailsAuth(int iCompanyId, BudgetApproveDetails objRejectHeader, List<BudgetDetails> lstBudgetDetails,ref string strError)
        {
            string strMetaTable = string.Empty;
            int iYear = FConvert.GetYearId(iCompanyId);
            int iType = 0;
            bool bCheck=false;
            string strDesc = string.Empty;
            int iCategory = 0;
            try
            {
                // The authorization setup for the define-budget screen must exist and load without
                // error text. Otherwise the method fails with "Budget Authorization details not
                // found" before touching any row.
                List<AuthorizationDetails> lstBudgetAuth = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.DefineBudget, ref strError);
                if (lstBudgetAuth != null && lstBudgetAuth.Count > 0 && strError.Length == 0)
                {                   

                    // Each framed row goes through the authorization check in list order, and a
                    // failure on any row stops the loop.
                    for (int j = 0; j < lstBudgetDetails.Count; j++)
                    {
                        if (j == lstBudgetDetails.Count - 1)
                        {
                            // bLastRow is an instance field, so the value is visible to the
                            // authorization call on the final row. This method never sets it back
                            // to false.
                            bLastRow = true;
                        }
                        BudgetAuth objDefineBudgetAuth = new BudgetAuth();
                        objDefineBudgetAuth.BudgetType = false;
                        // The request is marked as a define-budget authorization (BudgetType
                        // false, ScreenType Auth) for this revision and this row's detail id.
                        objDefineBudgetAuth.RevisonReviseId = objRejectHeader.RevisionId;
                        objDefineBudgetAuth.DetailId = lstBudgetDetails[j].BudgetDetailId;
                        objDefineBudgetAuth.ScreenType = ReviseBudgetType.Auth;
                        // For plan "P1" and version "2", the text becomes "Define Budget
                        // Authorization for PlanName:P1 and Revision No: 2".
                        strDesc = "Define Budget Authorization for PlanName:" + objRejectHeader.PlanName + " and Revision No: " + objRejectHeader.Version;
                        iCategory = 0;
                        // The call runs inside m_Trans. Any error text it leaves makes this method
                        // return false, and the caller then rolls back everything written for
                        // earlier rows.
                        GetBudgetAuthorization(iCompanyId, objDefineBudgetAuth, ref m_Trans, ref iType, ref strError, strDesc, iCategory);
                        if (strError.Length > 0)
                        {
                            return false;
                        }
                        // bChkAuth is an instance flag read right after the authorization call.
                        // Only when it is set is the row copied into the confirmed budget, with
                        // strError cleared first.
                        if (bChkAuth)
                        {
                            strError = "";
                            //Inserting details to ConfirmBudget table
                            ConfimedBudgetDetails objConfirm = new ConfimedBudgetDetails();
                            objConfirm.AccountId = lstBudgetDetails[j].AccountId;
                            objConfirm.ProductId = lstBudgetDetails[j].ProductId;
                            objConfirm.Tag1 = lstBudgetDetails[j].Tag1;
                            objConfirm.Tag2 = lstBudgetDetails[j].Tag2;
                            objConfirm.Tag3 = lstBudgetDetails[j].Tag3;
                            objConfirm.Quantity = lstBudgetDetails[j].Quantity;
                            objConfirm.Value = lstBudgetDetails[j].Value;
                            objConfirm.SplitType = lstBudgetDetails[j].SplitType;
                            // iBudgetAuthId is reset to the revision id before each insert, since
                            // it is shared instance state that other calls may change.
                            iBudgetAuthId = objRejectHeader.RevisionId;
                            // The row's DbSplit goes along with the confirm row so that its split
                            // can be stored as well. The insert runs inside m_Trans.
                            bool blnTf = InsertConfirmDetails(iCompanyId, objConfirm, ref m_Trans, ref strError, false, true, lstBudgetDetails[j].DbSplit);
                            // Only a false result stops the loop. A true result with error text
                            // goes on, and that text is caught by the next row's error check or by
                            // the caller's commit test.
                            if (!blnTf || strError.Length != 0)
                            {
                                if (!blnTf)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    strError = "Budget Authorization details not found";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
            // Success means every row passed its authorization check. Rows whose bChkAuth flag was
            // not set were skipped without error.
            return true;
        }


        /// <summary>
        /// Frames budget details list which is rejected
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="UserId"></param>
        /// <param name="objReviseBudgetType"></param>
        /// <param name="lstRejectedBudgetDetails"></param>
        /// <returns></returns>
        private List<BudgetDetails> FrameBudgetDetailsLst( int CompanyId, int UserId, ReviseBudgetType objReviseBudgetType, List<BudgetApproveRevisionDetails> lstRejectedBudgetDetails)
        {
            // One BudgetDetails is built per rejected row, in the same order, so the output has as
            // many rows as the input.
            List<BudgetDetails> lstBudgetDetails = new List<BudgetDetails>();
            BudgetDetails ObjBudgetDetails = null;
            // Errors from the split lookups below land in this local and are not passed back to
            // the caller.
            string strError = string.Empty;
            for (int i = 0; i < lstRejectedBudgetDetails.Count; i++)
            {
                ObjBudgetDetails = new BudgetDetails();
                // Only for Add is the confirm id copied into BudgetDetailId. For the other types
                // it stays at its default.
                if (objReviseBudgetType == ReviseBudgetType.Add)
                {
                    ObjBudgetDetails.BudgetDetailId = lstRejectedBudgetDetails[i].BudgetConfirmId;
                }
                ObjBudgetDetails.AccountId = lstRejectedBudgetDetails[i].AccountId;
                ObjBudgetDetails.ProductId = lstRejectedBudgetDetails[i].ProductId;
                ObjBudgetDetails.Tag1 = lstRejectedBudgetDetails[i].Tag1;
                ObjBudgetDetails.Tag2 = lstRejectedBudgetDetails[i].Tag2;
                ObjBudgetDetails.Tag3 = lstRejectedBudgetDetails[i].Tag3;
                ObjBudgetDetails.Quantity = lstRejectedBudgetDetails[i].Quantity;
                ObjBudgetDetails.Value = lstRejectedBudgetDetails[i].Value;
                ObjBudgetDetails.BudgetType = lstRejectedBudgetDetails[i].BudgetType;
                // Status is set to 0 on every framed row, whatever the rejected row held.
                ObjBudgetDetails.Status = 0;
                ObjBudgetDetails.SplitType = lstRejectedBudgetDetails[i].BudgetSplitType;
                ObjBudgetDetails.SpillOver = lstRejectedBudgetDetails[i].SpillOver;
                // The split starts as the one supplied with the rejected row and is replaced below
                // only for existing rows.
                ObjBudgetDetails.DbSplit = lstRejectedBudgetDetails[i].DbRejectSplit;
                int budgetdetailid = lstRejectedBudgetDetails[i].BudgetDetailId;
                // Only rows with a positive BudgetDetailId have stored splits to fall back on. New
                // rows keep whatever split they came with.
                if (budgetdetailid > 0)
                {

                    if (ReviseBudgetType.Auth == objReviseBudgetType)
                    {
                        // For Auth, a supplied non-empty split is kept; otherwise the stored
                        // define-budget split is loaded.
                        ObjBudgetDetails.DbSplit = GetSplitDefineBudgetForExistingRows(CompanyId, budgetdetailid, UserId, (BudgetSplitType)lstRejectedBudgetDetails[i].BudgetSplitType, lstRejectedBudgetDetails[i].DbRejectSplit, ref strError);
                    }
                    if (objReviseBudgetType == ReviseBudgetType.Edit)
                    {
                        // For Edit, the stored revise split is loaded only when no split was
                        // supplied. Add and Transfer never reload.
                        if (ObjBudgetDetails.DbSplit == null || ObjBudgetDetails.DbSplit.Count <= 0)
                        {
                            ObjBudgetDetails.DbSplit = GetSplitReviseBudget(CompanyId, budgetdetailid, UserId, ref strError, false, ObjBudgetDetails.SplitType);
                        }
                    }
                }
                lstBudgetDetails.Add(ObjBudgetDetails);
            }
            return lstBudgetDetails;
        }
        /// <summary>
        /// This Function is uded to get the Split Define Budget details
        /// </summary>
        /// <param name="iCompanyId">Indicates the CompanyId</param>
        /// <param name="BudgetDetailId">Indicates the budget detail id</param>
        /// <param name="UserId">Indicates the User Id</param>
        /// <param name="strError">Indicates the error</param>
        /// <returns>Split Define Budget details</returns>
        public List<SplitDBudget> GetSplitDefineBudget(int iCompanyId, int BudgetDetailId, int UserId, BudgetSplitType SplitType, ref string strError)
        {
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand cmd = null;
            IDataReader dr = null;
            string strSql = string.Empty;
            string metatable = string.Empty;
            // Only Monthly and Quarterly map to a table. Any other split type leaves metatable
            // empty, and the method returns an empty list without querying.
            if (SplitType == BudgetSplitType.Monthly)
            {
                metatable = "mCore_DBudget_Monthly";
            }
            else if (SplitType == BudgetSplitType.Quarterly)
            {
                metatable = "mCore_DBudget_Quarterly";
            }
            List<SplitDBudget> lstsplit = new List<SplitDBudget>();
            SplitDBudget ObjSplit=null;
            try
            {
                if (metatable?.Length > 0)
                {
                    // Each row read is one period of the detail's split, keyed by its iFromDate
                    // value.
                    strSql = string.Format("select iBudgetDetailId,iFromDate,fQuantity,fValue  from {0} where iBudgetDetailId={1}", metatable, BudgetDetailId);
                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    dr = m_objDB.ExecuteReader(cmd);
               
                    while (dr.Read())
                    {
                        ObjSplit = new SplitDBudget();
                        ObjSplit.BudgetDetailId = Convert.ToInt32(dr["iBudgetDetailId"]);
                        // Convert.ToDecimal throws on a database null, and the catch then returns
                        // null instead of a list. Callers must therefore tell a null result
                        // (error) apart from an empty list (no rows).
                        ObjSplit.BudgetValue = Convert.ToDecimal(dr["fValue"]);
                        ObjSplit.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                        ObjSplit.FromDate = Convert.ToInt32(dr["iFromDate"]);
                        lstsplit.Add(ObjSplit);
                    }
                    dr.Close();
                }
                return lstsplit;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// This method used to get the split for existing rows when partially accepted
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="lstexistingsplit"></param>
        /// <param name="iBudgetDetailId"></param>
        /// <param name="SplitType"></param>
        /// <returns></returns>
        public List<SplitDBudget> GetSplitDefineBudgetForExistingRows(int iCompanyId, int BudgetDetailId, int UserId, BudgetSplitType SplitType, List<SplitDBudget> lstexistingsplit, ref string strError)
        {
            // The supplied split wins when it has rows. When it is null or empty, the stored split
            // is loaded. If that is also empty, the supplied list is returned, so null may come
            // back. For example, 3 supplied rows are returned as they are; an empty list with 12
            // stored monthly rows returns those 12.
            List<SplitDBudget> lstsplit = new List<SplitDBudget>();

            if (lstexistingsplit == null)
            {
                lstsplit = GetSplitDefineBudget(iCompanyId, BudgetDetailId, UserId, SplitType, ref strError);
            }
            else if (lstexistingsplit != null && lstexistingsplit.Count == 0)
            {
                lstsplit = GetSplitDefineBudget(iCompanyId, BudgetDetailId, UserId, SplitType, ref strError);
            }
            if (lstsplit.Count == 0)
            {
                lstsplit = lstexistingsplit;
            }
            return lstsplit;
        }
        /// <summary>
        /// This Function is used to save the dbudget split
        /// </summary>
        /// <returns></returns>
        public bool SaveDBSplit(int iCompanyId, int UserId, int RevisionId, int BudgetDetailId, BudgetSplitType SplitType, List<SplitDBudget> lstSplitDetails, ref string strError)
        {
            // Replaces all split rows of one define-budget detail: it deletes the old ones,
            // inserts the new ones and stamps the split type on the detail. Every statement uses
            // m_objDB and m_Trans as they stand, so the caller must have opened the transaction.
            DbCommand cmd = null;
            string strSql = string.Empty;
            string metatable = string.Empty;
            if (SplitType == BudgetSplitType.Monthly)
            {
                metatable = "mCore_DBudget_Monthly";
            }
            else if (SplitType == BudgetSplitType.Quarterly)
            {
                metatable = "mCore_DBudget_Quarterly";
            }
            try
            {
                // A null or empty list, or a split type that maps to no table, changes nothing and
                // returns false with an error text.
                if (lstSplitDetails?.Count > 0 && metatable.Length > 0)
                {

                    // Deleting first makes the save a full replacement. Running inside m_Trans
                    // means a later failure can restore the old rows through the caller's
                    // rollback.
                    strSql = string.Format("delete from {0} where iBudgetDetailId={1}", metatable, BudgetDetailId);
                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);

                    for (int j = 0; j < lstSplitDetails.Count; j++)
                    {
                        // The values go in as parameters. The table name is built with
                        // string.Format because it cannot be a parameter.
                        strSql = string.Format("insert into {0} (iBudgetDetailId,iFromDate,fQuantity,fValue) values (@Param1,@Param2,@Param3,@Param4)", metatable);
                        cmd = m_objDB.GetSqlStringCommand(strSql);
                        m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, BudgetDetailId);
                        m_objDB.AddInParameter(cmd, "@Param2", DbType.Int32, lstSplitDetails[j].FromDate);
                        m_objDB.AddInParameter(cmd, "@Param3", DbType.Decimal, lstSplitDetails[j].Quantity);
                        m_objDB.AddInParameter(cmd, "@Param4", DbType.Decimal, lstSplitDetails[j].BudgetValue);
                        m_objDB.ExecuteNonQuery(cmd, m_Trans);                        
                    }
                    //update mCore_Budget_Details
                    strSql = string.Format("update mCore_Budget_Details set iSplitType={0} where iBudgetDetailId={1} and iRevisionId={2}", (byte)SplitType, BudgetDetailId, RevisionId);
                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                    return true;
                }
                else
                {
                    strError = "No split details found to save";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// This Function is used to save the dbudget split
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="UserId"></param>
        /// <param name="RevisionId"></param>
        /// <param name="BudgetConfirmId"></param>
        /// <param name="SplitType"></param>
        /// <param name="lstSplitDetails"></param>
        /// <returns></returns>
        public bool SaveDBConfirmSplit(int iCompanyId, int UserId, int RevisionId, int BudgetConfirmId, BudgetSplitType SplitType, List<SplitDBudget> lstSplitDetails, ref string strError)
        {
            // This does the same replace-and-stamp as SaveDBSplit, but on the confirmed-budget
            // split tables and the confirmed detail row, keyed by the confirm id.
            DbCommand cmd = null;
            string strSql = string.Empty;
            string metatable = string.Empty;
            if (SplitType == BudgetSplitType.Monthly)
            {
                metatable = "mCore_Budget_Monthly";
            }
            else if (SplitType == BudgetSplitType.Quarterly)
            {
                metatable = "mCore_Budget_Quarterly";
            }
            try
            {
                // A null or empty list, or an unmapped split type, returns false with an error
                // text before any delete.
                if (lstSplitDetails?.Count > 0 && metatable.Length > 0)
                {
                    // The delete and the inserts that follow all run inside m_Trans, so the
                    // caller's commit or rollback covers the whole replacement.
                    strSql = string.Format("delete from {0} where iBudgetDetailId={1}", metatable, BudgetConfirmId);
                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);

                    for (int j = 0; j < lstSplitDetails.Count; j++)
                    {
                        strSql = string.Format("insert into {0} (iBudgetConfirmId,iFromDate,fQuantity,fValue) values (@Param1,@Param2,@Param3,@Param4)", metatable);
                        cmd = m_objDB.GetSqlStringCommand(strSql);
                        m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, BudgetConfirmId);
                        m_objDB.AddInParameter(cmd, "@Param2", DbType.Int32, lstSplitDetails[j].FromDate);
                        m_objDB.AddInParameter(cmd, "@Param3", DbType.Decimal, lstSplitDetails[j].Quantity);
                        m_objDB.AddInParameter(cmd, "@Param4", DbType.Decimal, lstSplitDetails[j].BudgetValue);
                        m_objDB.ExecuteNonQuery(cmd, m_Trans);                        
                    }
                    //update mCore_ConfirmedBudget_Details
                    strSql = string.Format("update mCore_ConfirmedBudget_Details set iSplitType={0} where iBudgetConfirmId={1} and iRevisionId={2}", (byte)SplitType, BudgetConfirmId, RevisionId);
                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                    return true;
                }
                else
                {
                    strError = "No split details found to save";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }

        }
        /// <summary>
        /// This Function is used to load Dbudget split details
        /// </summary>
        /// <param name="BudgetDetailId"></param>
        /// <param name="splitype"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public List<SplitDBudget> LoadDBudgetSplit(int BudgetDetailId, BudgetSplitType splitype, ref string strError)
        {
            string strTable = string.Empty;
            List<SplitDBudget> lstSplit = new List<SplitDBudget>();
            try
            {

                // Every type other than Monthly reads the quarterly table. This differs from
                // GetSplitDefineBudget, which returns an empty list for unmapped types.
                if (splitype == BudgetSplitType.Monthly)
                {
                    strTable = "mCore_DBudget_Monthly";
                }
                else
                {
                    strTable = "mCore_DBudget_Quarterly";
                }
                // isnull turns missing quantity or value into 0, so those columns never break the
                // conversions below. iFromDate has no such default.
                string strSql = string.Format("select iFromDate,isnull(fQuantity,0) fQuantity , isnull(fvalue,0) fvalue from {0} where iBudgetDetailId=@Param1", strTable);
                DbCommand cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strSql);
                m_objDB.AddInParameter(cmd, "@Param1", DbType.Int32, BudgetDetailId);
                // This reads through m_objDB without creating it and outside any transaction, so
                // m_objDB must already be set.
                IDataReader dr = m_objDB.ExecuteReader(cmd);
                SplitDBudget ObjSplitBudget = null;
                while (dr.Read())
                {
                    ObjSplitBudget = new SplitDBudget();
                    // The detail id comes from the argument rather than from the result set, since
                    // the query does not select that column.
                    ObjSplitBudget.BudgetDetailId = BudgetDetailId;
                    ObjSplitBudget.Quantity = Convert.ToDecimal(dr["fQuantity"]);
                    ObjSplitBudget.BudgetValue = Convert.ToDecimal(dr["fvalue"]);
                    ObjSplitBudget.FromDate = Convert.ToInt32(dr["iFromDate"]);
                    lstSplit.Add(ObjSplitBudget);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // An exception gives null, while a detail with no split rows gives an empty list.
                return null;
            }
            return lstSplit;
        }

        #endregion        
    }
}

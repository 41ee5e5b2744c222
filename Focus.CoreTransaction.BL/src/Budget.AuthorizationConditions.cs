/*
 * Decides which authorization level applies to one budget revision or revise-budget detail line,
 * writes the budget status, records the pending authorization with its approvers, and notifies
 * them. CheckNextLevel loads the setup for the current m_iLevel and tests each level's date
 * window, time window and filter condition. It then writes rows through AuthorizeBudgetStatus,
 * InsertBudgetAuth and InserBudgetAuthUsers inside the caller's transaction, and recurses one
 * level deeper when nothing matched. Instance state such as m_objDB, m_iLevel, bChkAuth,
 * bSummaryMail and strSeqNos is shared across these calls. Split-budget reads, rejection alerts,
 * filter field lists and template dispatch share the same partial class.
 */
namespace Focus.CoreTransaction.BL
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Focus.DatabaseFactory;
    using Focus.Common.DataStructs;
    using Focus.Common.BL;

    using Focus.Transactions.DataStructs;
    using Focus.Transactions.BL;

    using Focus.Masters.DataStructs;
    using Focus.Masters.BL;

    using Focus.Printing;

    using Focus.TranSettings.DataStructs;
    using Budgets = Focus.TranSettings.DataStructs.Budgets;
    using Preference = Focus.TranSettings.BL.Preference;
    using Focus.TranSettings.BL;
    using System.Data.Common;
    using Focus.CoreTransaction.DataStructs;
    using System.ServiceModel;


    #endregion

    public partial class Budget : IBudget
    {
        #region  Private Functions

        /// <summary>
        /// Checking For next level for Budget Auth
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="objBudgetAuth"></param>
        /// <param name="Trans"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strError"></param>
        /// <param name="strTemplateMessage"></param>
        /// <param name="iTypeId"></param>
        /// <returns></returns>
        private int CheckNextLevel(int iCompanyId, BudgetAuth objBudgetAuth, ref DbTransaction Trans, ref int iErrorNo, ref string strError, string strTemplateMessage, int iTypeId)
        {
            // Return value of CheckNextLevel. It stays 0 unless a matching level inserts a new
            // tCore_BudgetAuth row, or a deeper recursive call returns a node id.
            int iAuthNodeId = 0;
            // Local to one call. Once any level in this call has matched, later levels that fail
            // set bChkAuth to false instead of true.
            bool bConditionMatch = false;
            AuthorizationMasterTrans objAuthorizationMasterTrans = new AuthorizationMasterTrans();


            #region Check For Other Levels
            try
            {
                // bLevelAvailable is an instance field. It is cleared at the start of every call,
                // so the recursion test near the end only sees matches made at this level.
                bLevelAvailable = false;
                bConditionMatch = false;
                // The database is created lazily. EvaluateCondition, CheckLevelAlreadyInserted,
                // InsertBudgetAuth and MasterGroupFilterCondition use m_objDB without checking it,
                // so they depend on this step or on an earlier caller having set it.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                objAuthorizationMasterTrans = new AuthorizationMasterTrans();
                // The fixed screen id 4 is passed to GetAuthorization. The second argument is 1
                // for a revise budget and 0 for a revision, taken from BudgetType.
                int iScreenId = 4;
                Authorization objAuthorization = new Authorization();
                // The current recursion level is handed to the Authorization object before the
                // setup is fetched.
                objAuthorization.m_iLevel = m_iLevel;
                objAuthorizationMasterTrans = objAuthorization.GetAuthorization(iScreenId, (objBudgetAuth.BudgetType ? 1 : 0), objBudgetAuth.RevisonReviseId, 0, iCompanyId, ref iErrorNo, ref strError);

                // The initial-status writes happen only on the first pass, when m_iLevel is 0, not
                // on deeper recursive calls.
                if (m_iLevel == 0)
                {
                    //If keep Unposted is checked then initial default status should be Unposted 
                    if (objAuthorizationMasterTrans != null)
                    {
                        // The configured initial status is persisted immediately, before any level
                        // is tested.
                        objBudgetAuth.Status = (byte)objAuthorizationMasterTrans.KeepUnpostedInitialStatus;
                        AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                    }

                    // With no setup at level 0, the record is posted directly. The nested m_iLevel
                    // check is always true at this point because the outer block already requires
                    // 0.
                    if (objAuthorizationMasterTrans == null || objAuthorizationMasterTrans.AuthorizationDetails == null || objAuthorizationMasterTrans.AuthorizationDetails.Length == 0)
                    {
                        if (m_iLevel == 0)//No Auth Setup or Level 0 so Post the Record otherwise Upated Record status will cause Unposting later after save.
                        {
                            objBudgetAuth.Status = (byte)AuthorizationStatus.Authorized;
                            AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                        }
                    }
                }

                // At any level, a missing or empty setup posts the record as Authorized. The level
                // loop below is then skipped, so iAuthNodeId stays 0. This is also how the
                // recursion ends when a deeper level has no details.
                if (objAuthorizationMasterTrans == null || objAuthorizationMasterTrans.AuthorizationDetails == null || objAuthorizationMasterTrans.AuthorizationDetails.Length == 0) // No authorization Setup so Update Budget record as Posted
                {
                    objBudgetAuth.Status = (byte)AuthorizationStatus.Authorized;
                    AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                }

                if (objAuthorizationMasterTrans != null)
                {
                    FFormula objFFormula = new FFormula(m_objCalType);

                    if (objAuthorizationMasterTrans.AuthorizationDetails != null && objAuthorizationMasterTrans.AuthorizationDetails.Length != 0)
                    {
                        // Each detail entry is a candidate level, tried in array order. Several
                        // can match in one call, and each match writes status and may insert its
                        // own auth row.
                        for (int iCounterAuthorizationLevel = 0; iCounterAuthorizationLevel < objAuthorizationMasterTrans.AuthorizationDetails.Length; iCounterAuthorizationLevel++)
                        {
                            #region Start Date End Date and Time Range

                            // The creation date is read from the revision header when BudgetType
                            // is false and from the revise header when it is true.
                            string strQuery = string.Empty;
                            if (!objBudgetAuth.BudgetType)
                            {
                                strQuery = string.Format("select iCreatedDate from mCore_Budget_Revisions with (readuncommitted) where iRevisionId = {0} ", objBudgetAuth.RevisonReviseId);
                            }
                            else
                            {
                                strQuery = string.Format("select iCreatedDate from mCore_ReviseBudget with (readuncommitted) where iReviseId = {0} ", objBudgetAuth.RevisonReviseId);
                            }


                            // This read does not pass Trans. A missing row gives null, which
                            // Convert.ToInt64 turns into 0.
                            long lCreatedDate = Convert.ToInt64(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                            DateTime objCreatedDate = new FDateTime(m_objCalType).IntToDateTime(lCreatedDate);

                            long lStartDate = 0, lEndDate = 0;
                            int iCurrentDate = 0;
                            // The current time of day as an int. Only the time-range check below
                            // uses it, not the created date.
                            iCurrentDate = Time.TimeToInt(DateTime.Now);

                            // A level without a time range has its times widened to 00:00:00
                            // through 23:59:59 on the fetched object. The date bounds built next
                            // then cover whole days.
                            if (!objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].TimeRange)
                            {
                                objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FromTime = (int)(new Time(0, 0, 0));
                                objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ToTime = (int)(new Time(23, 59, 59));
                            }

                            // A FromDate of 0 means no lower bound, so lStartDate stays 0. ToDate
                            // follows the same rule for the upper bound.
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FromDate > 0)
                            {
                                lStartDate = (new FDateTime(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FromDate, objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FromTime, m_objCalType)).Value;
                            }

                            if (objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ToDate > 0)
                            {
                                lEndDate = (new FDateTime(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ToDate, objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ToTime, m_objCalType)).Value;
                            }

                            // The creation moment is rebuilt through FDateTime so it has the same
                            // long form as lStartDate and lEndDate and can be compared with them.
                            long lCreatedDateTime = new FDateTime(objCreatedDate.Year, objCreatedDate.Month, objCreatedDate.Day, objCreatedDate.Hour, objCreatedDate.Minute, objCreatedDate.Second, m_objCalType).NowLong(m_objCalType);


                            // A date window counts only when at least one bound is set. If only
                            // the start is set, lEndDate stays 0 and the window has no upper
                            // bound.
                            if (lStartDate != 0 || lEndDate != 0)
                            {
                                // Outside the window, the level is skipped. Example: lStartDate
                                // set, lEndDate 0, record created before the start date, so the
                                // level is skipped. bChkAuth becomes true only if no earlier level
                                // in this call matched.
                                if ((lCreatedDateTime < lStartDate || (lEndDate != 0 && lCreatedDateTime > lEndDate)))
                                {
                                    if (bConditionMatch)
                                    {
                                        bChkAuth = false;
                                        continue;
                                    }
                                    else
                                    {
                                        bChkAuth = true;
                                        continue;
                                    }
                                }
                            }

                            // The time window is checked against the current clock time, not the
                            // creation time. A failing level is skipped with the same bChkAuth
                            // rule as the date window.
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].TimeRange)
                            {
                                if (iCurrentDate < objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FromTime || iCurrentDate > objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ToTime)
                                {
                                    if (bConditionMatch)
                                    {
                                        bChkAuth = false;
                                        continue;
                                    }
                                    else
                                    {
                                        bChkAuth = true;
                                        continue;
                                    }
                                }
                            }

                            #endregion

                            #region Check Condition
                            // A level with a null FilterCondition is never evaluated, so it cannot
                            // match or insert, and bChkAuth keeps its previous value.
                            if (objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition != null)
                            {

                                for (int iConditionCounter = 0; iConditionCounter < objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition.Length; iConditionCounter++)
                                {
                                    // Conditions with FieldId -1 are left unchanged. Any other
                                    // field has its compared master id expanded into the leaf
                                    // masters under it.
                                    if (objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition[iConditionCounter].FieldId != -1)
                                    {
                                        // CompareValue is treated as a master id. The helper
                                        // returns a comma-separated list of leaf master ids
                                        // beneath it, or the id itself.
                                        string strChildValues = MasterGroupFilterCondition(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition[iConditionCounter].FieldId, Convert.ToInt32(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition[iConditionCounter].CompareValue));
                                        // Only a multi-id result rewrites the condition. Example:
                                        // "12,15,19" turns it into a Text comparison against
                                        // "(12,15,19)". A single id leaves the condition as
                                        // configured.
                                        if (strChildValues.Contains(","))
                                        {
                                            objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition[iConditionCounter].iValueType = MasterDataType.Text;
                                            objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition[iConditionCounter].CompareValue = "(" + strChildValues + ")";
                                        }
                                    }

                                }

                                // The clause built here is expected to contain "where", which is
                                // replaced next so it can be appended to the fixed WHERE in
                                // EvaluateCondition.
                                string strSummaryConditionQuery = Common.DataStructs.FConvert.GetFilterString(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].FilterCondition);

                                if (strSummaryConditionQuery != "")
                                {
                                    // Quote markers are replaced by spaces and the whole clause is
                                    // lowercased, values included. Example: " where x = 5" becomes
                                    // " and ( x = 5" and then " and ( x = 5)".
                                    strSummaryConditionQuery = strSummaryConditionQuery.Replace("N'", " ").Replace("'", " ");
                                    strSummaryConditionQuery = strSummaryConditionQuery.ToLower().Replace("where", "and (");
                                    strSummaryConditionQuery += ")";
                                }

                                int iFormulaResult = 0;
                                // Returns the count of matching detail rows. It also returns 0 on
                                // a query error, so an error counts as no match.
                                iFormulaResult = EvaluateCondition(iCompanyId, objBudgetAuth, strSummaryConditionQuery, ref strError);

                                if (iFormulaResult > 0)
                                {
                                    // Update Budget Status as Posted or Level-2
                                    objBudgetAuth.Status = (byte)objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].Status;
                                    // The level's status is persisted before the duplicate check,
                                    // so a repeated level still updates the budget status.
                                    AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                                    // AuthNodeId must be set before CheckLevelAlreadyInserted,
                                    // because that query filters on it.
                                    objBudgetAuth.AuthNodeId = objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].AuthorizationDetailId;


                                    // Only the first match of a node for this type, revision or
                                    // revise id, and detail id inserts rows and notifies. A repeat
                                    // still counts as a match below.
                                    if (!CheckLevelAlreadyInserted(iCompanyId, objBudgetAuth, ref strError))
                                    {
                                        //Update Budget as Unposted or Level-1 and Send Alert/SMS/Email and Insert in tCore_BudgetAuth with Initial Level
                                        iAuthNodeId = objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].AuthorizationDetailId;
                                        objBudgetAuth.AuthNodeId = iAuthNodeId;
                                        // The auth row is stored as Unposted, and the budget
                                        // itself is then set to the level's status.
                                        objBudgetAuth.Status = (byte)Focus.Common.DataStructs.AuthorizationStatus.Unposted;
                                        // Receives the new identity from InsertBudgetAuth, or 0 if
                                        // the insert failed; failures are reported in strError.
                                        int iInsertedAuthId = InsertBudgetAuth(objBudgetAuth, ref Trans, ref strError);

                                        objBudgetAuth.Status = (byte)objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].Status;
                                        AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);


                                        // One approver row and one notification pass are made for
                                        // each user selection on the matched level.
                                        for (int iUserLoop = 0; iUserLoop < objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection.Count; iUserLoop++)
                                        {
                                            // A UserSelectionFlagId of 0 selects the UserId; any
                                            // other value selects the RoleId.
                                            int iUserId = objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].UserSelectionFlagId == 0 ? objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].UserId : objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].RoleId;

                                            // bRole comes from the level-wide UserSelectionFlag,
                                            // where a nonzero value means true. The per-entry flag
                                            // only chooses which id is stored.
                                            InserBudgetAuthUsers(iInsertedAuthId, Convert.ToBoolean(objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].UserSelectionFlag), iUserId, ref Trans, ref strError);

                                            // Records the matched level's index in an instance
                                            // field, which the following lookups read.
                                            m_iApplicableLevel = iCounterAuthorizationLevel;
                                            // Resolves the selection into the recipient list for
                                            // notifications, using the company's year id.
                                            List<IdNamePair> lstUserList = objAuthorization.GetUserList((UserType)(byte)objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].UserSelectionFlag, iUserId, Convert.ToInt32(FConvert.GetYearId(iCompanyId)));
                                            try
                                            {
                                                // In summary-mail mode nothing is sent per row.
                                                // Detail ids are collected instead. Example: "" then
                                                // 101 gives "101", then 102 gives "101,102".
                                                if (bSummaryMail)
                                                {
                                                    if (strSeqNos == string.Empty)
                                                    {
                                                        strSeqNos = objBudgetAuth.DetailId.ToString();
                                                    }
                                                    else
                                                    {
                                                        strSeqNos = strSeqNos + ',' + objBudgetAuth.DetailId.ToString();
                                                    }
                                                }
                                                else
                                                    SetEmailSMSAndAlerts(iCompanyId, objBudgetAuth, ref iErrorNo, ref strError, strTemplateMessage, lstUserList, objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel], iUserLoop);

                                            }
                                            catch (Exception objExceptionEmailSMS)
                                            {
                                                // Notification failures are logged and swallowed, so
                                                // the auth rows already written in Trans stay in
                                                // place.
                                                FocusLog.WriteToLog(iCompanyId, "EmailSMSException", strError + objExceptionEmailSMS.Message, "Budget", true);
                                            }
                                        }
                                    }
                                    // Marks this level as matched. This prevents the recursion
                                    // below and makes later failing levels in this call set
                                    // bChkAuth to false.
                                    bLevelAvailable = true;
                                    bConditionMatch = true;
                                    bChkAuth = false;

                                }
                                else
                                {
                                    // No rows matched the condition. bChkAuth becomes true only if
                                    // no earlier level in this call matched.
                                    if (bConditionMatch)
                                    {
                                        bChkAuth = false;
                                    }
                                    else
                                    {
                                        bChkAuth = true;
                                    }
                                }
                            }
                            #endregion
                            // Summary mail is sent only when bLastRow is set and strSeqNos is not
                            // empty, with one dispatch per user selection on this level. Levels
                            // skipped by continue never reach this block.
                            if (bSummaryMail && !bChkAuth)
                            {
                                for (int iUserLoop = 0; iUserLoop < objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection.Count; iUserLoop++)
                                {
                                    int iUserId = objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].UserSelectionFlagId == 0 ? objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].UserId : objAuthorizationMasterTrans.AuthorizationDetails[iCounterAuthorizationLevel].ListAuthorizationUserSelection[iUserLoop].RoleId;

                                    m_iApplicableLevel = iCounterAuthorizationLevel;
                                    List<IdNamePair> lstUserList = objAuthorization.GetUserList((UserType)(byte)objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel].UserSelectionFlag, iUserId, Convert.ToInt32(FConvert.GetYearId(iCompanyId)));
                                    if (bLastRow && strSeqNos != string.Empty)
                                    {
                                        SetEmailSMSAndAlerts(iCompanyId, objBudgetAuth, ref iErrorNo, ref strError, strTemplateMessage, lstUserList, objAuthorizationMasterTrans.AuthorizationDetails[m_iApplicableLevel], iUserLoop);
                                    }
                                }
                            }
                        }

                        // When no level matched here, m_iLevel is raised and this method recurses.
                        // The deeper call's node id becomes the result, and recursion stops once a
                        // setup is empty or a level matches.
                        if (!bLevelAvailable)
                        {
                            bChkAuth = true;
                            m_iLevel = m_iLevel + 1;
                            iAuthNodeId = CheckNextLevel(iCompanyId, objBudgetAuth, ref Trans, ref iErrorNo, ref strError, strTemplateMessage, iTypeId);
                        }
                    }
                }
                return iAuthNodeId;
            }
            catch (Exception objExceptionAuth)
            {
                // Any exception is swallowed. Its message goes into strError, and the node id
                // found so far is returned.
                strError = objExceptionAuth.Message;
                return iAuthNodeId;
            }
            #endregion
        }

        /// <summary>
        /// Getting result from Condition
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="strConditionQuery"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private int EvaluateCondition(int iCompanyId, BudgetAuth objBudgetAuth, string strConditionQuery, ref string strError)
        {
            try
            {
                string strQuery = "";
                // BudgetType false counts rows in the revision detail table; true counts rows in
                // the revise detail table.
                if (!objBudgetAuth.BudgetType)
                {
                    strQuery = string.Format(@"SELECT Count(*) from mCore_Budget_Details With (ReadUncommitted)  ");
                    if (strConditionQuery.Trim().Length > 0)
                    {
                        // Format slots: {0} is the base select, {2} and {3} are the ids, and {1}
                        // is the condition placed last. Example: "... Where iRevisionId = 7 and
                        // iBudgetDetailId = 42  and ( ...)". The condition must therefore begin
                        // with "and".
                        strQuery = string.Format(@"{0} Where iRevisionId = {2} and iBudgetDetailId = {3} {1}", strQuery, strConditionQuery, objBudgetAuth.RevisonReviseId,objBudgetAuth.DetailId);
                    }
                    else
                    {
                        strQuery = string.Format(@"{0} where iRevisionId = {1} and iBudgetDetailId = {2}", strQuery, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId);
                    }
                }
                else
                {
                    strQuery = string.Format(@"SELECT Count(*) from mCore_ReviseBudget_Details With (ReadUncommitted) ");
                    if (strConditionQuery.Trim().Length > 0)
                    {
                        strQuery = string.Format(@"{0} where iReviseId = {2} and iReviseDetailId = {3} {1}", strQuery, strConditionQuery, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId);
                    }
                    else
                    {
                        strQuery = string.Format(@"{0} where iReviseId = {1} and iReviseDetailId = {2}", strQuery, objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId);
                    }
                }

                DbCommand objCommand = null;

                objCommand = m_objDB.DbProviderFactory.CreateCommand();
                objCommand = m_objDB.GetSqlStringCommand(strQuery);
                // A timeout of 0 lets the count run without a time limit.
                objCommand.CommandTimeout = 0;
                // Runs without the caller's transaction. A result above 0 means this detail line
                // satisfies the condition.
                return Convert.ToInt32(m_objDB.ExecuteScalar(objCommand));
            }
            catch (Exception objException)
            {
                // Errors return 0, which CheckNextLevel treats as no match.
                strError = objException.Message;
                return 0;
            }
        }

        //TO Check if this level is being inserted earlier. Can happen if in authorization multiple values with same level is inserted
        private bool CheckLevelAlreadyInserted(int iCompanyId, BudgetAuth objBudgetAuth, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                // The CASE returns 1 or 0, which becomes true or false. The row is matched on
                // node, budget type, revision or revise id, and detail id.
                strQuery = string.Format(@"Select case when COUNT(*)>0 then 1 else 0 end  from tCore_BudgetAuth with (ReadUncommitted) where  iAuthNodeId={0} and bBudgetTypeId={1} and iRevisonReviseId={2} and iDetailId = {3}", objBudgetAuth.AuthNodeId, (objBudgetAuth.BudgetType ? 1 : 0), objBudgetAuth.RevisonReviseId,objBudgetAuth.DetailId);

                DbCommand objCommand = null;
                objCommand = m_objDB.GetSqlStringCommand(strQuery);

                bool bExistsAuth = false;

                objCommand.CommandTimeout = 0;
                // Runs without the caller's transaction argument.
                bExistsAuth = Convert.ToBoolean(m_objDB.ExecuteScalar(objCommand));

                return bExistsAuth;
            }
            catch (Exception objException)
            {
                // On error this returns false, so the caller goes on to insert.
                strError = objException.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserting data into BudgetAuth
        /// </summary>
        /// <param name="objBudgetAuth"></param>
        /// <param name="Trans"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private int InsertBudgetAuth(BudgetAuth objBudgetAuth, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                // The insert and the identity read run in one batch. isnull turns a missing
                // identity into 0.
                string strQuery = string.Format(@"Insert Into tCore_BudgetAuth (iAuthNodeId,bBudgetTypeId,iRevisonReviseId,iDetailId,iStatus) 
                                                        values ({0},{1},{2},{3},{4});  Select isnull(@@Identity,0) iAuthId ", 
                                                        objBudgetAuth.AuthNodeId, (objBudgetAuth.BudgetType ? 1 : 0), objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, objBudgetAuth.Status);

                DbCommand objCommand = null;
                objCommand = m_objDB.DbProviderFactory.CreateCommand();
                objCommand = m_objDB.GetSqlStringCommand(strQuery);
                objCommand.CommandTimeout = 0;
                // Passing Trans makes the insert part of the caller's transaction, so it commits
                // or rolls back with the status updates.
                return Convert.ToInt32(m_objDB.ExecuteScalar(objCommand, Trans));
            }
            catch (Exception objException)
            {
                // A failed insert returns 0, and the message is left in strError.
                strError = objException.Message;
                return 0;
            }
        }

        /// <summary>
        /// Inserting Budget Auth Users
        /// </summary>
        /// <param name="iAuthId"></param>
        /// <param name="bRole"></param>
        /// <param name="iRoleOrUserId"></param>
        /// <param name="Trans"></param>
        /// <param name="strError"></param>
        private void InserBudgetAuthUsers(int iAuthId, bool bRole, int iRoleOrUserId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                // A new approver row starts with status, date and time set to 0 and an empty
                // reason. bRole is stored as 1 or 0.
                string strQuery = string.Format(@"Insert Into tCore_BudgetAuthUser (iAuthId, bRole, iRoleOrUserId, iStatus, iAuthDate, iAuthTime,sReason) values ({0},{1},{2},0,0,0,'') ", iAuthId, bRole ? 1 : 0, iRoleOrUserId);

                DbCommand objCommand = null;
                objCommand = m_objDB.DbProviderFactory.CreateCommand();
                objCommand = m_objDB.GetSqlStringCommand(strQuery);
                objCommand.CommandTimeout = 0;
                iAuthId = Convert.ToInt32(m_objDB.ExecuteNonQuery(objCommand, Trans));
            }
            catch (Exception objException)
            {
                // Errors are reported only through strError, since the method returns nothing.
                strError = objException.Message;
            }
        }

        /// <summary>
        /// For Getting Masters under corresponding Groups to apply Filter Condition
        /// </summary>
        /// <param name="iMasterTypeId"></param>
        /// <param name="iMasterId"></param>
        /// <returns></returns>
        private string MasterGroupFilterCondition(int iMasterTypeId, int iMasterId)
        {
            IdNamePair objMasters = null;
            DbCommand objCommand = null;
            IDataReader objReader = null;
            string strQuery = string.Empty;
            string strCondition = string.Empty;
            List<string> lststrCondition = null;

            // Builds a view name by joining 'vr', the module, '_' and the master name, and returns
            // it under the column name sMasterName.
            strQuery = string.Format(@"SELECT 'vr'+sModule+'_'+sMasterName[sMasterName], iMasterTypeId FROM  
                                                cCore_MasterDef where iMasterTypeId={0} ", iMasterTypeId);
            objCommand = m_objDB.GetSqlStringCommand(strQuery);
            objReader = m_objDB.ExecuteReader(objCommand);
            objMasters = new IdNamePair();
            // If several definition rows come back, the last one wins.
            while (objReader.Read())
            {
                objMasters.ID = Convert.ToInt32(objReader["iMasterTypeId"]);
                objMasters.Name = Convert.ToString(objReader["sMasterName"]);
            }
            objReader.Close();

            // The recursive CTE starts at the given master in tree 0 and walks every descendant
            // through iParentId. It keeps only rows whose bGroup is 0, including the start row
            // when it is not a group.
            strQuery = string.Format(@"WITH RecursionCTE (iMasterId, iParentId, bGroup)  AS  
                (   SELECT iMasterId, iParentId, bGroup
                    FROM {0}
                    WHERE iMasterId = {1} AND iTreeId = 0
                    UNION ALL  
                    SELECT R1.iMasterId, R1.iParentId, R1.bGroup
                    FROM {0} AS R1
                    JOIN RecursionCTE AS R2 ON R1.iParentId = R2.iMasterId
                )SELECT iMasterId  FROM RecursionCTE WHERE bGroup = 0 ", objMasters.Name, iMasterId);

            objCommand = m_objDB.GetSqlStringCommand(strQuery);
            objReader = m_objDB.ExecuteReader(objCommand);

            lststrCondition = new List<string>();
            while (objReader.Read())
            {
                lststrCondition.Add(Convert.ToString(objReader["iMasterId"]));
            }
            objReader.Close();
            // If the walk finds no leaves, the original id is used so the condition still compares
            // against something. Example: group 10 with leaves 11 and 12 gives "11,12", and leaf
            // 11 gives "11".
            if (lststrCondition.Count == 0)
            {
                lststrCondition.Add(iMasterId.ToString());
            }

            // The result is comma-joined. CheckNextLevel uses the presence of a comma to decide on
            // a list comparison.
            return string.Join(",", lststrCondition.ToArray());
        }

        #endregion

        /// <summary>
        /// Get Budget
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="BudgetDetailId"></param>
        /// <param name="UserId"></param>
        /// <param name="strError"></param>
        /// <param name="bConfirm"></param>
        /// <param name="iSplitType"></param>
        /// <returns></returns>
        public List<SplitDBudget> GetSplitReviseBudget(int iCompanyId, int BudgetDetailId, int UserId, ref string strError, bool bConfirm, byte iSplitType)
        {
            // Creates the database lazily, as CheckNextLevel does, so it shares m_objDB with the
            // other methods.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            DbCommand objCommand = null;
            IDataReader objReader = null;
            string strQuery = string.Empty;

            List<SplitDBudget> lstSplitReviseBudget = new List<SplitDBudget>();
            SplitDBudget objSplitReviseBudget = null;

            // Carries the audit log time from the opening UpdateLog call to the closing one in
            // finally.
            int iLogTime = 0;
            // When auditing is on, a List entry for this detail id is written before the query
            // runs.
            if (this.bAuditLog)
            {
                this.objUtilities = new Utilities();
                this.objSecurityLog = new SecurityLog();
                this.objSecurityLog.ActionId = LogActions.List;
                this.objSecurityLog.ActionType = AuditActionType.Log;
                this.objSecurityLog.LogId = this.iLogId;
                this.objSecurityLog.ModuleId = MenuTypes.Budget;
                this.objSecurityLog.RecordId = BudgetDetailId;
                this.objSecurityLog.ScreenId = 1;
                this.objSecurityLog.Source = this.iActionSource;
                iLogTime = this.objUtilities.UpdateLog(this.objSecurityLog, iCompanyId, iLogTime, m_objCalType);
            }
            try
            {
                // bConfirm false reads revise split rows keyed by iReviseDetailId; true reads
                // budget split rows keyed by iBudgetConfirmId. An iSplitType of 2 selects the
                // quarterly table and any other value selects monthly.
                if (!bConfirm)
                {
                    string strTable = iSplitType == 2 ? "mCore_RBudget_Quarterly" : "mCore_RBudget_Monthly";
                    // Both queries alias the key as iDetailId, so one reader loop handles either
                    // table.
                    strQuery = string.Format(@"select iReviseDetailId iDetailId, iFromDate, fQuantity, fValue from {1} Where iReviseDetailId = {0}", BudgetDetailId, strTable);
                }
                else
                {
                    string strTable = iSplitType == 2 ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";
                    strQuery = string.Format(@"select iBudgetConfirmId iDetailId, iFromDate, fQuantity, fValue from {1} 
                                                    Where iBudgetConfirmId = {0}", BudgetDetailId, strTable);
                }

                objCommand = m_objDB.GetSqlStringCommand(strQuery);
                objReader = m_objDB.ExecuteReader(objCommand);

                while (objReader.Read())
                {
                    // One SplitDBudget is built per split period row, keeping the order the reader
                    // returns.
                    objSplitReviseBudget = new SplitDBudget();
                    objSplitReviseBudget.BudgetDetailId = Convert.ToInt32(objReader["iDetailId"]);
                    objSplitReviseBudget.BudgetValue = Convert.ToDecimal(objReader["fValue"]);
                    objSplitReviseBudget.Quantity = Convert.ToDecimal(objReader["fQuantity"]);
                    objSplitReviseBudget.FromDate = Convert.ToInt32(objReader["iFromDate"]);
                    lstSplitReviseBudget.Add(objSplitReviseBudget);
                }
                objReader.Close();

            }
            catch (Exception objException)
            {
                // On error this returns null rather than an empty list, and the finally block
                // still writes the audit entry.
                strError = objException.Message;
                return null;
            }
            finally
            {
                // The closing audit entry always uses ActionType Error. Result becomes -1 only
                // when strError is still empty.
                if (this.bAuditLog)
                {
                    this.objSecurityLog.ActionType = AuditActionType.Error;
                    if (strError == string.Empty)
                    {
                        this.objSecurityLog.Result = -1;
                    }
                    iLogTime = this.objUtilities.UpdateLog(this.objSecurityLog, iCompanyId, iLogTime, m_objCalType);
                }
            }

            return lstSplitReviseBudget;
        }

        /// <summary>
        /// Seding Alert to Owner for Edit if Budget is Rejected 
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="objRevisionDetails"></param>
        /// <param name="Trans"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public Boolean SendAlertsToOwner(int iCompanyId, BudgetApproveRevisionDetails objRevisionDetails, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                List<IdNamePair> lstUserList = new List<IdNamePair>();
                // The only recipient is the revision's creator, with an empty name.
                lstUserList.Add(new IdNamePair(objRevisionDetails.CreatedBy, ""));
                if (lstUserList != null)
                {
                    // The message is built from the plan name and revision version.
                    string strTemplateMessage = "Budget is rejected for Plan - " + objRevisionDetails.PlanName + " and  revision no - " + objRevisionDetails.Version ?? "";
                    // A rejection reason is appended only when StatusReason is neither null nor
                    // empty.
                    if (objRevisionDetails.StatusReason != null && objRevisionDetails.StatusReason != "")
                    {
                        strTemplateMessage = strTemplateMessage + ". Reason for rejection -- " + objRevisionDetails.StatusReason;
                    }
                    // Only the revision id and detail id are set on the BudgetAuth passed to
                    // SendAlerts.
                    BudgetAuth objBudgetAuth = new BudgetAuth();
                    objBudgetAuth.RevisonReviseId = objRevisionDetails.RevisionId;
                    objBudgetAuth.DetailId = objRevisionDetails.BudgetDetailId;

                    // Passes the fixed type id 6 and AlertPurpose.Post. Trans is not used here.
                    SendAlerts(iCompanyId, objBudgetAuth, strTemplateMessage, lstUserList, 0, AlertPurpose.Post, 6);
                }
                return true;
            }
            catch (Exception objException)
            {
                // Unlike the other methods, this stores the full exception text, not just Message.
                strError = objException.ToString();
                return false;
            }
        }


        /// <summary>
        /// Get All Budget Fileds For Filter Conditiom
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public List<IdNamePair> GetBudgetFields(int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                Database objDB = null;
                // Uses a local database object rather than m_objDB, so it neither needs nor
                // changes the shared field.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                DbConnection objConnection = objDB.CreateConnection();
                objConnection.Open();
                string strProductTypeDescripition = string.Empty;
                string strMainCategoryDescription = string.Empty;
                string strBudgetTypeDescripition = string.Empty;
                string strQuery = string.Empty;

                // Each of the three budget preferences is read from the year-specific preference
                // table. A value above 0 is a master type id, and its master name becomes a field
                // label.
                strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.PrdBranId));
                int iProductType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iProductType > 0)
                {
                    strQuery = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",
                          iProductType);
                    strProductTypeDescripition = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }

                strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.PrdTypeId));
                int iMainCategory = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iMainCategory > 0)
                {
                    strQuery = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",
                          iMainCategory);
                    strMainCategoryDescription = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }

                strQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.AccBranId));
                int iBudgetType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iBudgetType > 0)
                {
                    strQuery = string.Format(@"Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",
                          iBudgetType);
                    strBudgetTypeDescripition = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strQuery));
                }

                objConnection.Close();

                // IDs 1 to 14 are fixed; Tag carries each field's data type.
                List<IdNamePair> lstFields = new List<IdNamePair>();

                lstFields.Add(new IdNamePair(){ID = 1, Name = "Budget Plan", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 2, Name = "Valid From", Tag = MasterDataType.Date});
                lstFields.Add(new IdNamePair(){ID = 3, Name = "Valid To", Tag = MasterDataType.Date});
                lstFields.Add(new IdNamePair(){ID = 4, Name = "Screen Type", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 5, Name = "Account Name", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 6, Name = "Product Name", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 7, Name = "Budget Value", Tag = MasterDataType.Numeric});
                lstFields.Add(new IdNamePair(){ID = 8, Name = "Budget Quantity", Tag = MasterDataType.Numeric});
                lstFields.Add(new IdNamePair(){ID = 9, Name = "Budget Type", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 10, Name = "Last Updated Date", Tag = MasterDataType.DateTime});
                lstFields.Add(new IdNamePair(){ID = 11, Name = "Version", Tag = MasterDataType.Number});
                lstFields.Add(new IdNamePair(){ID = 12, Name = "Created Date", Tag = MasterDataType.DateTime});
                lstFields.Add(new IdNamePair(){ID = 13, Name = "Status", Tag = MasterDataType.Text});
                lstFields.Add(new IdNamePair(){ID = 14, Name = "Narration", Tag = MasterDataType.Text});
                // IDs 15 to 17 are added only when configured and keep fixed numbers. Example:
                // only the PrdTypeId preference set gives a list ending at 16, with no 15.
                if (iProductType > 0)
                {
                    lstFields.Add(new IdNamePair(){ID = 15, Name = strProductTypeDescripition, Tag = MasterDataType.Text});
                }
                if (iMainCategory > 0)
                {
                    lstFields.Add(new IdNamePair(){ID = 16, Name = strMainCategoryDescription, Tag = MasterDataType.Text});
                }
                if (iBudgetType > 0)
                {
                    lstFields.Add(new IdNamePair(){ID = 17, Name = strBudgetTypeDescripition, Tag = MasterDataType.Text});
                }
                return lstFields;

            }
            catch (Exception objException)
            {
                // Returns null on error, with the message in strErrorMsg.
                strErrorMsg = objException.Message;
                return null;
            }
        }


        /// <summary>
        /// Set Email Sms and Alert
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="objBudgetAuth"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strError"></param>
        /// <param name="strTemplateMessage"></param>
        /// <param name="lstUserList"></param>
        /// <param name="objAuthorizationDetails"></param>
        /// <param name="iUserLoop"></param>
        private void SetEmailSMSAndAlerts(int iCompanyId, BudgetAuth objBudgetAuth, ref int iErrorNo, ref string strError, string strTemplateMessage, List<IdNamePair> lstUserList, AuthorizationDetails objAuthorizationDetails, int iUserLoop)
        {
            // The budget line's field values are gathered once and shared by the alert, SMS and
            // email templates.
            HeaderGroup[] objHeaderGroup = GetBudgetFieldsWithData(iCompanyId, objBudgetAuth, ref iErrorNo, ref strError).ToArray();
            string strHtml = string.Empty;
            // A configured alert template is used when present. Otherwise the generic SendAlerts
            // runs with strTemplateMessage and m_iTypeId. Template calls use the UserId at
            // iUserLoop even when the selection is a role.
            if (objAuthorizationDetails.ReceivedAlertTemplateId > 0)
            {
                SendAlertOfSpecificTemplete(iCompanyId, objBudgetAuth,
                    objAuthorizationDetails.ReceivedAlertTemplateId,
                    objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId,
                    lstUserList, 0, AlertPurpose.Post, ref strError, objHeaderGroup);
            }
            else
            {
                SendAlerts(iCompanyId, objBudgetAuth, strTemplateMessage, lstUserList, 0, AlertPurpose.Post, m_iTypeId);
            }

            // SMS is sent only when a template is configured; there is no generic fallback.
            if (objAuthorizationDetails.ReceivedSmsTemplateId > 0)
            {
                SendSMSOfSpecificTemplete(iCompanyId, objBudgetAuth,
                    objAuthorizationDetails.ReceivedSmsTemplateId,
                    objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId,
                    lstUserList, 0, AlertPurpose.Post, ref strError, objHeaderGroup);
            }



            // A header template renders HTML into strHtml and resets iErrorNo. Without one,
            // strHtml stays empty when passed to the email step.
            if (objAuthorizationDetails.ReceivedEmailHeaderTemplateId > 0)
            {
                Preference objPreference = new Preference();
                objPreference.LoadMailSettings(iCompanyId);
                iErrorNo = 0;
                strHtml = new MasterCustomization().GetTemplateMessage(objAuthorizationDetails.ReceivedEmailHeaderTemplateId,
                                                                         objHeaderGroup,
                                                                         objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId,
                                                                         iCompanyId, ref strError);
            }

            // Email is sent only when a template id is set, using SMTP settings loaded for the
            // company on each call.
            if (objAuthorizationDetails.ReceivedEmailTemplateId > 0)
            {
                SMTPSettings objSMTP = new Focus.TranSettings.BL.Preference().LoadMailSettings(iCompanyId);
                SendEmailOfSpecificTemplete(iCompanyId, objBudgetAuth,
                    objAuthorizationDetails.ReceivedEmailTemplateId,
                    objAuthorizationDetails.ListAuthorizationUserSelection[iUserLoop].UserId,
                    lstUserList, objSMTP, ref strError, objHeaderGroup, strHtml);
            }
        }
    }
}

/*
 * Saves an add or edit revision of a budget plan and its detail rows inside one ReadUncommitted
 * transaction held in the shared field m_Trans, on the connection m_dbCon. SaveAddEditBudget first
 * checks row-wise authorization and runs duplicate and product checks against plans whose dates
 * match or overlap. It then inserts a revise header and, for each row, a confirmed detail (new
 * rows in add mode only), a revise detail and split rows. Each row then goes through authorization
 * or straight into the confirmed tables, and the transaction commits only if no error message was
 * set. The private helpers compute the next revision number, look up plans by date, and insert or
 * adjust split rows in the revise and confirmed tables, all passing the same m_Trans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.DataStructs;
using System.Data.OleDb;
using Focus.Transactions.DataStructs;
using System.ServiceModel;
using Focus.Common;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.TranSettings.BL;
using Focus.Masters.BL;
using Focus.Common.BL;
using System.Data.SqlClient;
using Focus.RD.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// Adds or edits budget based on radio button selection
        /// </summary>
        /// <param name="iCompanyId">Current Company Id</param>
        /// <param name="iBudgetId">Budget id to be revised</param>
        /// <param name="objDefineBudgetRevision">Object containing details of the budget header and budget rows</param>
        /// <param name="IsEdit">Boolean value indicating whether the revision is add or edit</param>
        /// <param name="iUserId">Id of the logged in user</param>
        /// <param name="strErrorMsg">Error Message in case of exceptions</param>
        /// <returns>True if saves successfull else false</returns>
        public bool SaveAddEditBudget(int iCompanyId, int iBudgetId, DefineBudgetRevision objDefineBudgetRevision, int iFromDate, int iToDate, bool IsEdit, int iUserId, ref string strErrorMsg, ref int ReviseId)
        {
            // The database object is created lazily for the company and reused by every helper in
            // this class, all of which read m_objDB directly.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand objDBCmd = null;
            string strSelectQry = string.Empty;
            int iReviseId = 0;
            List<int> lstBudgetIds = new List<int>();
            List<IdNamePair> lstBudgetIdsForCombination = new List<IdNamePair>();
            string strResult = string.Empty;
            bool bInsert = false;
            // Starts at zero so that the first UpdateLog call creates an entry; the id it returns
            // is passed back in the finally block's second UpdateLog call.
            int iLogIdTemp = 0;
            try
            {
                // The audit entry is first written with the Open action; the finally block later
                // rewrites ActionType, RecordId and StringVal to record the save outcome, whether
                // or not the save succeeded.
                objUtilities = new Utilities();
                objSecurityLog = new Focus.Common.DataStructs.SecurityLog();
                objSecurityLog.ModuleId = MenuTypes.Budget;
                objSecurityLog.ScreenId = (int)BudgetScreens.BudgetMasterDetail;
                objSecurityLog.RecordId = objDefineBudgetRevision.RevisionId;
                objSecurityLog.ActionType = AuditActionType.Open;
                objSecurityLog.ActionId = LogActions.DefineBudgetRevision;
                objSecurityLog.Source = iActionSource;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.IntVal = 0;
                objSecurityLog.LongVal = 0;
                objSecurityLog.StringVal = "";

                iLogIdTemp = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogIdTemp, m_objCalType);

                // The connection is also stored in m_dbCon, so helpers that use the field work on
                // the same connection and transaction for the life of this using block.
                using (DbConnection con = m_dbCon = m_objDB.CreateConnection())
                {
                    m_dbCon.Open();
                    // ReadUncommitted matches the with (readuncommitted) hints in the helper
                    // queries; m_Trans is the transaction passed by ref to the split and
                    // authorization helpers.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    try
                    {

                        // Check Add Edit Plan Authorize or not in rowwise
                        if (!CheckDefineAuthorizedPlanRowWise(iCompanyId, iBudgetId, iUserId, objDefineBudgetRevision.lstBudgetDetails, IsEdit, ref strErrorMsg)) { return false; }

                        // Check Revise Plan Authorize or not in rowwise
                        if (!CheckReviseAuthorizedPlanRowWise(iCompanyId, iBudgetId, iUserId, objDefineBudgetRevision.lstBudgetDetails, IsEdit, ref strErrorMsg)) { return false; }

                        // Finds plans whose valid-from and valid-to match the posted range
                        // exactly; the query does not filter on iBudgetId, so the current plan is
                        // included when its dates are identical.
                        lstBudgetIds = GetBudgetIdsOnSameDateForAddEdit(iBudgetId, iFromDate, iToDate);
                        if (lstBudgetIds.Count > 0)
                        {
                            // Only when such plans exist are their tag/account combinations
                            // loaded; otherwise lstBudgetIdsForCombination stays an empty list.
                            lstBudgetIdsForCombination = GetPlanWiseCombinations(lstBudgetIds);
                        }

                        List<BudgetDetails> lstDetailsCheckCombination = null;

                        if (lstBudgetIdsForCombination?.Count > 0)
                        {
                            lstDetailsCheckCombination = GetCombinedLstDetails(lstBudgetIdsForCombination, objDefineBudgetRevision.lstBudgetDetails);
                        }
                        // Validates the combined rows when combinations were found, otherwise only
                        // the posted rows; a non-empty result list means some rows share a tag and
                        // account combination with no product, and the save stops.
                        List<string> iRowsOfBudgetProduct = BudgetRowDetailsProductValidation(lstDetailsCheckCombination?.Count > 0 ? lstDetailsCheckCombination : objDefineBudgetRevision.lstBudgetDetails, ref strErrorMsg);
                        if (iRowsOfBudgetProduct?.Count > 0)
                        {
                            strErrorMsg = "same combination of tags and account column in grid was found having no product selected ";
                            return false;
                        }

                        // Reloads same-date plans with their names; when any exist,
                        // lstBudgetIdsForCombination is replaced with their combinations, which
                        // the per-row duplicate check below uses.
                        List<IdNamePair> lstBudgetIdsBetween = GetAllBudgetIds(iFromDate, iToDate);
                        if (lstBudgetIdsBetween.Count > 0)
                        {
                            lstBudgetIdsForCombination = GetPlanWiseCombinations(lstBudgetIdsBetween.Select(p => p.ID).ToList());
                        }
                        int iTempTypeEdit = 0;
                        // Maps the IsEdit flag to the revise type stored in the header row, so the
                        // revision records whether it was an edit or an add.
                        iTempTypeEdit = IsEdit ? (int)ReviseBudgetType.Edit : (int)ReviseBudgetType.Add;
                        // The preference table name is suffixed with the year id, so the lookup
                        // reads the preference set of the company's current year.
                        strSelectQry = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted) where iCategory = {1} and iFieldId = {2};",
                        FConvert.GetYearId(iCompanyId),
                        Convert.ToInt32(PreferenceCategories.Budgets),
                        Convert.ToInt32(Budgets.IncreaseReductionMail));

                        // Stores the IncreaseReductionMail preference in the field bSummaryMail;
                        // when no row matches, ExecuteScalar yields null and Convert.ToBoolean
                        // gives false.
                        bSummaryMail = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strSelectQry));
                        string strLinkedPlanNames = string.Empty;
                        List<IdNamePair> lstIdNamesPair = new List<IdNamePair>();
                        // Selects every other plan whose validity range overlaps the posted one.
                        // For example, with an existing plan valid 10..20, a posted range of
                        // 15..30 matches the first condition, and a range of 1..30 matches through
                        // iValidFrom between 1 and 30.
                        strSelectQry = string.Format(@"select iBudgetId,sPlanName from mCore_Budget where
                                        (({0}  BETWEEN iValidFrom AND iValidTo ) OR 
                                        ({1} BETWEEN iValidFrom AND iValidTo ) OR
                                        (iValidFrom BETWEEN {2} AND {3}) OR 
                                        (iValidTo BETWEEN {4} AND {5})) and iBudgetId<> {6}", iFromDate, iToDate, iFromDate, iToDate, iFromDate, iToDate, iBudgetId);
                        objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                        IDataReader dtrRead = m_objDB.ExecuteReader(objDBCmd);
                        while (dtrRead.Read())
                        {
                            IdNamePair temp = new IdNamePair();
                            temp.ID = Convert.ToInt32(dtrRead["iBudgetId"]);
                            temp.Name = Convert.ToString(dtrRead["sPlanName"]);
                            lstIdNamesPair.Add(temp);
                        }
                        dtrRead.Close();
                        // bInsert turns on the per-row overlap check (CheckBudgetRowForSameDates)
                        // further down; it stays false when no other plan overlaps the dates.
                        if (lstIdNamesPair?.Count > 0)
                        {
                            bInsert = true;
                        }

                        // The next revision number is stored as a string on the revision object
                        // and is used both in the header insert and in the authorization remarks.
                        objDefineBudgetRevision.RevisionNo = Convert.ToString(GetMaxRevisioNo(iCompanyId, iBudgetId, ref strErrorMsg));

                        if (objDefineBudgetRevision != null)
                        {

                            if (objDefineBudgetRevision.lstBudgetDetails?.Count > 0)
                            {
                                // Inserts the revise header with status 0 and reads back its
                                // identity in the same batch; the remarks go in as the @sRemarks
                                // parameter, with null replaced by an empty string.
                                strSelectQry = string.Format(@"
                                insert into mCore_ReviseBudget (iReviseNo,iType,iStatus,iCreatedby,iCreatedDate,sRemarks)
					            values({0},{1},0,{2},{3}, @sRemarks)
                                Select isnull(@@Identity,0) iReviseId"
                                    , objDefineBudgetRevision.RevisionNo
                                    , iTempTypeEdit
                                    , objDefineBudgetRevision.CreatedBy
                                    , objDefineBudgetRevision.CreatedDate);
                                objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                                m_objDB.AddInParameter(objDBCmd, "@sRemarks", DbType.String, objDefineBudgetRevision.Remarks ?? string.Empty);

                                // The new header id is returned to the caller through ReviseId.
                                // When no id comes back, the row loop is skipped.
                                ReviseId = iReviseId = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));
                                if (iReviseId > 0)
                                {
                                    for (int iCount = 0; iCount < objDefineBudgetRevision.lstBudgetDetails.Count; iCount++)
                                    {
                                        int iConfirmBudgetId = 0;
                                        // A confirmed detail row is created only in add mode for
                                        // rows without an id; in edit mode, or for rows that
                                        // already exist, the row's existing BudgetDetailId is used
                                        // as the confirm id.
                                        if (!IsEdit && objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId == 0)
                                        {
                                            // Each same-date plan is checked against this row's
                                            // combination; the row is rejected if it duplicates a
                                            // combination or, when overlapping plans exist,
                                            // matches a row in one of them. strResult holds the
                                            // plan name used in the error text.
                                            if (lstBudgetIdsForCombination?.Count > 0 && lstBudgetIdsBetween?.Count > 0 && objDefineBudgetRevision.lstBudgetDetails != null)
                                            {
                                                for (int iBCount = 0; iBCount < lstBudgetIdsBetween.Count; iBCount++)
                                                {
                                                    bool bIsDuplicated = CheckSamePlanWiseCombination(lstBudgetIdsForCombination, objDefineBudgetRevision.lstBudgetDetails[iCount], lstBudgetIdsBetween[iBCount].ID, ref strResult);
                                                    if (bInsert)
                                                    {
                                                        strLinkedPlanNames = CheckBudgetRowForSameDates(lstIdNamesPair, objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId, objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId,
                                                        objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1, objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2, objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3);
                                                    }
                                                    if (bIsDuplicated || (bInsert && strLinkedPlanNames.Length > 0))
                                                    {
                                                        m_Trans.Rollback();
                                                        strErrorMsg = "duplicate row found with plan name '" + strResult + "'";
                                                        return false;
                                                    }
                                                }
                                            }
                                            // m_strPlanName keeps the strResult of the last
                                            // combination check, which may be empty when no
                                            // same-date plans were found.
                                            m_strPlanName = strResult;
                                            // Counts confirmed rows with the same budget type,
                                            // account, product and three tags whose revise detail
                                            // status is not 2, in any plan whose validity covers
                                            // the posted from or to date. Any match rejects the
                                            // row, and the error text reports its 1-based
                                            // position.
                                            strSelectQry = string.Format(@"SELECT count(*) FROM  mCore_ConfirmedBudget_Details 
                                        join mCore_ReviseBudget_Details on mCore_ReviseBudget_Details.iBudgetConfirmId = mCore_ConfirmedBudget_Details.iBudgetConfirmId
                                        join mCore_Budget_Revisions R on R.iRevisionId=mCore_ConfirmedBudget_Details.iRevisionId
										join mCore_Budget B on B.iBudgetId=R.iBudgetId
                                                    where iBudgetType ={0}
                                                    and	mCore_ConfirmedBudget_Details.iAccountId={1}
                                                    and	mCore_ConfirmedBudget_Details.iProductId={2}
                                                    and	mCore_ConfirmedBudget_Details.iTag1={3}
                                                    and	mCore_ConfirmedBudget_Details.iTag2={4}
                                                    and	mCore_ConfirmedBudget_Details.iTag3={5}
                                                    and mCore_ReviseBudget_Details.iStatus<>2
                                                    and ({6}  between B.iValidFrom and B.iValidTo
											or {7} between B.iValidFrom and B.iValidTo )"
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetType
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3
                                                    , iFromDate, iToDate);
                                            objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                                            if (Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans)) > 0)
                                            {
                                                strErrorMsg = string.Format("Dupliacte entry found at row ({0})", iCount + 1);
                                                m_Trans.Rollback();
                                                return false;
                                            }

                                            // The new confirmed detail is attached to
                                            // objDefineBudgetRevision.RevisionId with bNew 1 and
                                            // bActive 0, and its identity is read back in the same
                                            // batch.
                                            strSelectQry = string.Format(@"insert into mCore_ConfirmedBudget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iSplitType,bNew,bActive,iSpillOver)
                                                  values({0},{1},{2},
                                                    {3},
                                                    {4},
                                                    {5},
                                                    {6},
                                                    {7},
                                                    {8},{9},1,0,{10})
                                                    Select isnull(@@Identity,0) iCopnfirmDetailsId"
                                                , objDefineBudgetRevision.RevisionId
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetType
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].Quantity
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].Value
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType
                                                , objDefineBudgetRevision.lstBudgetDetails[iCount].SpillOver
                                                );

                                            objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                                            iConfirmBudgetId = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));

                                            // Writing the new id back into BudgetDetailId links
                                            // the revise detail, the splits and the later confirm
                                            // update to this confirmed row.
                                            if (iConfirmBudgetId > 0)
                                            {
                                                objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId = iConfirmBudgetId;
                                            }
                                        }

                                        // A null narration becomes an empty string and is passed
                                        // as a parameter rather than formatted into the SQL text.
                                        string strRemarks = objDefineBudgetRevision.lstBudgetDetails[iCount].Narration == null ? "" : objDefineBudgetRevision.lstBudgetDetails[iCount].Narration;
                                        // Every posted row, new or existing, gets one revise
                                        // detail under the header, with status 0 and
                                        // iMainBudgetConfirmId 0.
                                        strSelectQry = String.Format(@"insert into mCore_ReviseBudget_Details (iReviseId,iBudgetConfirmId,iAccountId,iProductId,iTag1,iTag2,iTag3,fQuantity,fValue,iStatus,iMainBudgetConfirmId,sRemarks)
					                values( {0},{1},
                                                    {2},
                                                    {3},
                                                    {4},
                                                    {5},
                                                    {6},
                                                    {7},
                                                    {8},0,0,
                                                    @sRemarks)
                                    Select isnull(@@Identity,0) iReviseDetailId"
                                                    , iReviseId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Quantity
                                                    , objDefineBudgetRevision.lstBudgetDetails[iCount].Value
                                                    );
                                        objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                                        m_objDB.AddInParameter(objDBCmd, "@sRemarks", DbType.String, strRemarks);
                                        int iReviseDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));
                                        // Read again from the row, so existing rows that skipped
                                        // the confirmed insert still carry their own confirm id
                                        // into the split save.
                                        iConfirmBudgetId = objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId;
                                        if (iReviseDetailId > 0)
                                        {
                                            // IsEdit is passed as IsFromAddReduce, so edit
                                            // revisions store the signed add/reduce amounts of
                                            // each split, while add revisions store the plain
                                            // quantity and value.
                                            if (objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit?.Count > 0)
                                            {
                                                //Insert split
                                                if (!SaveSplitDetails(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit, objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType
                                                    , ref m_Trans, iConfirmBudgetId, iReviseDetailId, IsEdit))
                                                {
                                                    // The non-empty message makes the end-of-loop check
                                                    // take the rollback branch instead of committing.
                                                    strErrorMsg = "Error in saving split details";
                                                    m_Trans.Rollback();
                                                }
                                            }
                                        }

                                        // The status passed to authorization separates an added
                                        // budget from an edited one.
                                        int iStatus = !IsEdit ? (int)BudgetStatus.AddBudget : (int)BudgetStatus.EditBudget;
                                        FConvert.GetYearId(iCompanyId);
                                        int iUserGroupId = 0;

                                        // The authorization hierarchy for the view/revise budget
                                        // screen decides the path. If one exists and no error was
                                        // raised, the row goes through GetBudgetAuthorization;
                                        // otherwise it is written straight into the confirmed
                                        // tables.
                                        List<AuthorizationDetails> lstActualHierarchy = GetBudgetAuthDetails(iCompanyId, BudgetScreenType.ViewReviseBudget, ref strErrorMsg);

                                        if (lstActualHierarchy != null && lstActualHierarchy.Count > 0 && strErrorMsg.Length == 0)
                                        {
                                            // bLastRow is set true only while the last posted row
                                            // is processed.
                                            if (iCount == objDefineBudgetRevision.lstBudgetDetails.Count - 1) { bLastRow = true; }
                                            BudgetAuth objBudgetAuth = new BudgetAuth()
                                            {
                                                BudgetType = true,
                                                RevisonReviseId = iReviseId,
                                                DetailId = iReviseDetailId,
                                                ScreenType = (IsEdit ? ReviseBudgetType.Edit : ReviseBudgetType.Add)
                                            };
                                            // Builds remarks such as "Add / Edit Budget Revision
                                            // No =4" for the authorization entry.
                                            strRemarks = string.Format("Add / Edit Budget Revision No =" + objDefineBudgetRevision.RevisionNo);
                                            GetBudgetAuthorization(iCompanyId, objBudgetAuth, ref m_Trans, ref iUserGroupId, ref strErrorMsg, strRemarks, iStatus);
                                            // Any error from authorization rolls back all rows and
                                            // the header written so far.
                                            if (strErrorMsg.Length > 0)
                                            {
                                                m_Trans.Rollback();
                                                return false;
                                            }
                                            // The confirmed tables are updated at this point only
                                            // when the field bChkAuth is true after the
                                            // authorization call.
                                            if (bChkAuth)
                                            {
                                                ConfimedBudgetDetails ConfimedBudgetDetails = new ConfimedBudgetDetails()
                                                {
                                                    BudgetConfirmId = objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId,
                                                    BudgetDetailId = iReviseDetailId,
                                                    Quantity = objDefineBudgetRevision.lstBudgetDetails[iCount].Quantity,
                                                    AccountId = objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId,
                                                    ProductId = objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId,
                                                    Tag1 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1,
                                                    Tag2 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2,
                                                    Tag3 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3,
                                                    Value = objDefineBudgetRevision.lstBudgetDetails[iCount].Value,
                                                    BudgetType = objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetType,
                                                };
                                                // In add mode the confirmed row is updated with both
                                                // flags true, and the splits are inserted as
                                                // absolute amounts, because IsFromAddReduce is left
                                                // false. In edit mode the existing confirmed splits
                                                // are adjusted by the signed deltas and the
                                                // confirmed row is updated with the first flag
                                                // false.
                                                if (!IsEdit)
                                                {
                                                    // iBudgetAuthId is set to the plan revision id
                                                    // before the confirm update in add mode.
                                                    iBudgetAuthId = objDefineBudgetRevision.RevisionId;
                                                    UpdateConfirmDetails(iCompanyId, ConfimedBudgetDetails, ref m_Trans, ref strErrorMsg, true, true);
                                                    if (objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit?.Count > 0)
                                                    {
                                                        //Insert split
                                                        if (!SaveSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit, objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType, ref m_Trans, ConfimedBudgetDetails.BudgetConfirmId))
                                                        {
                                                            strErrorMsg = "Error in saving split confirm details";
                                                            m_Trans.Rollback();
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit?.Count > 0)
                                                    {
                                                        //Update split
                                                        if (!UpdateSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit, objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType, ref m_Trans, ConfimedBudgetDetails.BudgetConfirmId, true))
                                                        {
                                                            strErrorMsg = "Error in updating split confirm details";
                                                            m_Trans.Rollback();
                                                        }
                                                    }
                                                    UpdateConfirmDetails(iCompanyId, ConfimedBudgetDetails, ref m_Trans, ref strErrorMsg, false, true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // These two messages mean no authorization is
                                            // configured; they are cleared so the row is confirmed
                                            // directly and the final check can still commit.
                                            if (strErrorMsg == "Authorization not found" || strErrorMsg == "Authorization Details not found")
                                            {
                                                strErrorMsg = "";
                                            }
                                            // Same payload as in the authorized path, linking the
                                            // confirmed row id with the new revise detail id.
                                            ConfimedBudgetDetails ConfimedBudgetDetails = new ConfimedBudgetDetails()
                                            {
                                                BudgetConfirmId = objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetDetailId,
                                                BudgetDetailId = iReviseDetailId,
                                                Quantity = objDefineBudgetRevision.lstBudgetDetails[iCount].Quantity,
                                                AccountId = objDefineBudgetRevision.lstBudgetDetails[iCount].AccountId,
                                                ProductId = objDefineBudgetRevision.lstBudgetDetails[iCount].ProductId,
                                                Tag1 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag1,
                                                Tag2 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag2,
                                                Tag3 = objDefineBudgetRevision.lstBudgetDetails[iCount].Tag3,
                                                Value = objDefineBudgetRevision.lstBudgetDetails[iCount].Value,
                                                BudgetType = objDefineBudgetRevision.lstBudgetDetails[iCount].BudgetType,
                                            };
                                            if (!IsEdit)
                                            {
                                                iBudgetAuthId = objDefineBudgetRevision.RevisionId;
                                                UpdateConfirmDetails(iCompanyId, ConfimedBudgetDetails, ref m_Trans, ref strErrorMsg, true, true);
                                                if (objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit?.Count > 0)
                                                {
                                                    //Insert split
                                                    if (!SaveSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit, objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType, ref m_Trans, ConfimedBudgetDetails.BudgetConfirmId))
                                                    {
                                                        strErrorMsg = "Error in saving split confirm details";
                                                        m_Trans.Rollback();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // In this edit path the confirmed row is updated
                                                // before its splits are adjusted, which is the
                                                // reverse of the order in the authorized path above.
                                                UpdateConfirmDetails(iCompanyId, ConfimedBudgetDetails, ref m_Trans, ref strErrorMsg, false, true);
                                                if (objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit?.Count > 0)
                                                {
                                                    //Update split
                                                    if (!UpdateSplitDetailsinConfirm(objDefineBudgetRevision, objDefineBudgetRevision.lstBudgetDetails[iCount].DbSplit, objDefineBudgetRevision.lstBudgetDetails[iCount].SplitType, ref m_Trans, ConfimedBudgetDetails.BudgetConfirmId, true))
                                                    {
                                                        strErrorMsg = "Error in updating split confirm details";
                                                        m_Trans.Rollback();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Commits only when every row finished without an error message;
                                // otherwise everything inserted in this call is rolled back and
                                // false is returned.
                                if (strErrorMsg.Length == 0 && m_Trans != null)
                                {
                                    m_Trans.Commit();
                                }
                                else
                                {
                                    m_Trans.Rollback(); return false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside the transaction rolls it back, and the exception
                        // text is returned through strErrorMsg.
                        strErrorMsg = ex.Message;
                        m_Trans.Rollback();
                        return false;
                    }
                }
                // Reached after a commit, or when the revision has no detail rows, in which case
                // no header or details are inserted.
                return true;
            }
            catch (Exception ex)
            {
                // Catches failures outside the transaction block, such as opening the connection
                // or writing the first log entry.
                strErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every exit and records either the error text or a success text that
                // depends on IsEdit, under the same log id as the Open entry.
                objSecurityLog.ActionType = AuditActionType.Save;
                objSecurityLog.RecordId = objDefineBudgetRevision.RevisionId;
                if (IsEdit)
                {
                    objSecurityLog.StringVal = strErrorMsg.Length > 0 ? strErrorMsg : "Add/reduce budget Saved";
                }
                else
                {
                    objSecurityLog.StringVal = strErrorMsg.Length > 0 ? strErrorMsg : "Append Budget Saved";
                }
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogIdTemp, m_objCalType);
            }
        }

        /// <summary>
        /// Returns Latest Revise No
        /// </summary>
        /// <param name="iCompanyId">Current Company Id</param>
        /// <param name="iBudgetId">Current Budgte Id for the ReviseNo</param>
        /// <param name="strError">Error Message in case of exceptions</param>
        /// <returns>Latest Revise No</returns>
        private int GetMaxRevisioNo(int iCompanyId, int iBudgetId, ref string strError)
        {
            // Computes the next revise number for the plan by following revise headers to revise
            // details, confirmed details and plan revisions up to iBudgetId. With an existing
            // maximum of 3 it returns 4. With no rows, MAX is NULL, NULL+1 is NULL, the scalar is
            // DBNull, and 1 is returned. Any exception returns 0 with strError set.
            if (m_objDB == null)
            {
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand objDBCmd = null;
            string strSelectQry = string.Empty;
            int iReviseNo = 0;
            try
            {
                strSelectQry = string.Format(@"select MAX(iReviseNo)+1 iReviseNo from mCore_ReviseBudget A with (readuncommitted)
                        join mCore_ReviseBudget_Details B with (readuncommitted)on A.iReviseId = B.iReviseId
                        join mCore_ConfirmedBudget_Details C with(readuncommitted) on C.iBudgetConfirmId = B.iBudgetConfirmId
                        join mCore_Budget_Revisions D with(readuncommitted) on D.iRevisionId = C.iRevisionId
                        where D.iBudgetId = {0}", iBudgetId);
                objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                // The query runs once for the DBNull test and again for the value when it is not
                // DBNull.
                iReviseNo = Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd) == DBNull.Value ? 1 : m_objDB.ExecuteScalar(objDBCmd));
            }
            catch (Exception ex) { strError = ex.Message; return 0; }
            return iReviseNo;
        }

        /// <summary>
        /// Retuens budget id's on same dates
        /// </summary>
        /// <param name="BudgetId">Id of plan whose dates are extended</param>
        /// <param name="ValidFrom">Edit from date</param>
        /// <param name="ValidTo">Edit to date</param>
        /// <returns>List of budget id's on same date</returns>
        private List<int> GetBudgetIdsOnSameDateForAddEdit(int BudgetId, int ValidFrom, int ValidTo)
        {
            // Returns ids of plans whose valid-from and valid-to equal the given dates exactly;
            // overlapping but unequal ranges are not included.
            DbCommand objDBCmd = null;
            List<int> arrList = new List<int>();
            string strSelectQry = string.Format(@"select iBudgetId  from mCore_Budget with (readuncommitted) where iValidFrom={0} and iValidTo={1}"
                , ValidFrom, ValidTo);
            objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
            IDataReader dtrRead = m_objDB.ExecuteReader(objDBCmd);
            while (dtrRead.Read())
            {
                arrList.Add(Convert.ToInt32(dtrRead["iBudgetId"]));
            }
            dtrRead.Close();
            return arrList;
        }

        /// <summary>
        /// Saves split details for plans
        /// </summary>
        /// <param name="objDefineBudgetRevision">Not used in this method but being passed</param>
        /// <param name="arrDbSplit">collection of split details</param>
        /// <param name="iSplitType">Type of split</param>
        /// <param name="m_Trans">Current transaction</param>
        /// <param name="iConfrimBudgetId">Confirmed budget id</param>
        /// <param name="iReviseDetailId">Revised budget detail id</param>
        /// <returns>True/false based on execution status</returns>
        private bool SaveSplitDetails(DefineBudgetRevision objDefineBudgetRevision, List<SplitDBudget> arrDbSplit, int iSplitType,
           ref DbTransaction m_Trans, int iConfrimBudgetId, int iReviseDetailId, bool IsFromAddReduce = false)
        {
            // Inserts one row per split into the revise split table, linked to both the confirmed
            // row and the revise detail. It returns true for an empty list and false on the first
            // exception, with earlier inserts left in m_Trans.
            try
            {
                string strSelectQry = string.Empty;
                DbCommand objDBCmd = null;
                if (arrDbSplit.Count > 0)
                {
                    string strTableName = string.Empty;
                    // Any split type other than Quarterly goes to the monthly table.
                    strTableName = (iSplitType == (int)BudgetSpliTypes.Quarterly) ? "mCore_RBudget_Quarterly" : "mCore_RBudget_Monthly";
                    for (int i = 0; i < arrDbSplit.Count; i++)
                    {
                        // With IsFromAddReduce, a positive add amount wins, otherwise the reduce
                        // amount is negated. For example, AddQty 0 and ReduceQty 5 stores -5, and
                        // AddQty 3 stores 3 whatever the reduce amount is.
                        strSelectQry = string.Format(@"insert into {0} (iBudgetConfirmId,iFromDate,fQuantity,fValue,iReviseDetailId)
                                                    values({1},{2},{3},
                                                    {4},{5})
                                                    Select isnull(@@Identity,0) iCopnfirmDetailsId"
                                   , strTableName, iConfrimBudgetId
                                   , arrDbSplit[i].FromDate
                                   , IsFromAddReduce ? (arrDbSplit[i].AddQty > 0 ? arrDbSplit[i].AddQty : (-1 * arrDbSplit[i].ReduceQty)) : arrDbSplit[i].Quantity
                                   , IsFromAddReduce ? (arrDbSplit[i].AddValue > 0 ? arrDbSplit[i].AddValue : (-1 * arrDbSplit[i].ReduceValue)) : arrDbSplit[i].BudgetValue
                                   , iReviseDetailId);
                        objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                        Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves split details in confirm
        /// </summary>
        /// <param name="objDefineBudgetRevision">Not used in the method but being passed</param>
        /// <param name="arrDbSplit">Collection of split details</param>
        /// <param name="iSplitType">Type of split</param>
        /// <param name="m_Trans">Current transaction</param>
        /// <param name="iConfrimBudgetId">Confirmed budget id</param>
        /// <returns>true/false based on execution status</returns>
        private bool SaveSplitDetailsinConfirm(DefineBudgetRevision objDefineBudgetRevision, List<SplitDBudget> arrDbSplit, int iSplitType,
           ref DbTransaction m_Trans, int iConfrimBudgetId, bool IsFromAddReduce = false)
        {
            // Same insert pattern as SaveSplitDetails, but into the confirmed split tables and
            // without a revise detail id; it returns false on the first exception.
            try
            {
                string strSelectQry = string.Empty;
                DbCommand objDBCmd = null;
                if (arrDbSplit.Count > 0)
                {
                    string strTableName = string.Empty;
                    strTableName = (iSplitType == (int)BudgetSpliTypes.Quarterly) ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";
                    for (int i = 0; i < arrDbSplit.Count; i++)
                    {
                        strSelectQry = string.Format(@"insert into {0} (iBudgetConfirmId,iFromDate,fQuantity,fValue)
                                                    values({1},{2},{3},
                                                    {4})
                                                    Select isnull(@@Identity,0) iCopnfirmDetailsId"
                                   , strTableName, iConfrimBudgetId
                                   , arrDbSplit[i].FromDate
                                   , IsFromAddReduce ? (arrDbSplit[i].AddQty > 0 ? arrDbSplit[i].AddQty : (-1 * arrDbSplit[i].ReduceQty)) : arrDbSplit[i].Quantity
                                   , IsFromAddReduce ? (arrDbSplit[i].AddValue > 0 ? arrDbSplit[i].AddValue : (-1 * arrDbSplit[i].ReduceValue)) : arrDbSplit[i].BudgetValue);
                        objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                        Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adjusts existing confirmed split rows in place by adding each split's quantity and value
        /// to the stored totals, inside m_Trans; it returns false on the first exception.
        /// </summary>
        private bool UpdateSplitDetailsinConfirm(DefineBudgetRevision objDefineBudgetRevision, List<SplitDBudget> arrDbSplit, int iSplitType,
           ref DbTransaction m_Trans, int iConfrimBudgetId, bool IsFromAddReduce = false)
        {
            try
            {
                string strSelectQry = string.Empty;
                DbCommand objDBCmd = null;
                if (arrDbSplit.Count > 0)
                {
                    string strTableName = string.Empty;
                    strTableName = (iSplitType == (int)BudgetSpliTypes.Quarterly) ? "mCore_Budget_Quarterly" : "mCore_Budget_Monthly";
                    for (int i = 0; i < arrDbSplit.Count; i++)
                    {
                        // Rows are matched by each split's own BudgetDetailId and FromDate, not by
                        // the iConfrimBudgetId parameter. The delta is wrapped in parentheses so
                        // negatives work: a stored fQuantity of 100 with a reduce of 5 becomes
                        // 100+(-5) = 95, and a split with no matching row changes nothing.
                        strSelectQry = string.Format(@"update {0} set fQuantity=(fQuantity+({1})),fValue=(fValue+({2})) where iBudgetConfirmId={3} and iFromDate={4}"
                                   , strTableName
                                   , IsFromAddReduce ? (arrDbSplit[i].AddQty > 0 ? arrDbSplit[i].AddQty : (-1 * arrDbSplit[i].ReduceQty)) : arrDbSplit[i].Quantity
                                   , IsFromAddReduce ? (arrDbSplit[i].AddValue > 0 ? arrDbSplit[i].AddValue : (-1 * arrDbSplit[i].ReduceValue)) : arrDbSplit[i].BudgetValue
                                   , arrDbSplit[i].BudgetDetailId, arrDbSplit[i].FromDate);
                        objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
                        Convert.ToInt32(m_objDB.ExecuteScalar(objDBCmd, m_Trans));
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retuens budget id's on same dates
        /// </summary>
        /// <param name="iFromDate">Valid from date</param>
        /// <param name="iToDate">Valid to date</param>
        /// <returns>List of budget id,planname on same date</returns>
        private List<IdNamePair> GetAllBudgetIds(int iFromDate, int iToDate)
        {
            // Like GetBudgetIdsOnSameDateForAddEdit but also returns each plan's name; only plans
            // whose valid-from and valid-to both equal the given dates are returned, and an empty
            // list means none.
            DbCommand objDBCmd = null;
            List<IdNamePair> arrList = new List<IdNamePair>();
            string strSelectQry = string.Format(@"select iBudgetId,sPlanName from mCore_Budget with (readuncommitted) where iValidFrom={0} and iValidTo={1}"
                , iFromDate, iToDate);
            objDBCmd = m_objDB.GetSqlStringCommand(strSelectQry);
            IDataReader dtrRead = m_objDB.ExecuteReader(objDBCmd);
            while (dtrRead.Read())
            {
                arrList.Add(new IdNamePair() { ID = Convert.ToInt32(dtrRead["iBudgetId"]), Name = Convert.ToString(dtrRead["sPlanName"]) });
            }
            dtrRead.Close();
            return arrList;
        }
    }
}

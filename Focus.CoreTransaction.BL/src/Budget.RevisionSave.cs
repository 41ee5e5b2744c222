/*
 * Saves the revisions of one budget plan and their detail rows inside a single database
 * transaction, and refuses rows that clash with other plans whose validity dates overlap.
 * SaveRevisions first asks DateValidationForBudgetUpdate whether the plan's dates may change.
 * Then, for each revision, it gathers the overlapping plans, inserts or updates the revision row,
 * and inserts or updates each detail row with its split data. Both methods use the m_objDB field,
 * and SaveRevisions also sets m_dbCon, m_Trans, objUtilities and objSecurityLog, so the connection
 * and transaction exist before any helper that takes m_Trans runs. Depending on two flags, the
 * save ends with authorization or confirmation instead of the plain commit.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.RD.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region Private Variables


        #endregion

        #region Update Define Budget

        /// <summary>
        /// Returns true only after m_Trans commits. The fixed failure texts and any caught
        /// exception message are returned through strErrorMsg. objDefineBudget is changed in place:
        /// new revisions get their RevisionId, and inserted detail rows get their new
        /// BudgetDetailId and DbSplit, so the caller can read the saved ids from the same object.
        /// IsAuthSend and IsConfirm replace the final plain commit with an authorization or
        /// confirmation step.
        /// </summary>
        public bool SaveRevisions(int iCompanyId, int UserId, DefineBudget objDefineBudget, bool IsAuthSend, bool IsConfirm, ref string strErrorMsg)
        {
            // iReturn is 0 for the first UpdateLog call. The value that call returns is passed to
            // the second UpdateLog call in the finally block.
            var iReturn = 0;
            // Declared outside the try so the finally block can log the last revision id handled.
            // It stays 0 if the method stops before any revision is saved.
            int iRevisionId = 0;
            try
            {
                string strSql = string.Empty;
                DbCommand dbCommand = null;
                bool returnResult = false;
                // Set once the first new revision row is inserted. It decides whether detail rows
                // take the insert-only branch below.
                bool bNewRevisionInserted = false;
                // Text naming the plans that already hold a clashing row. It is filled by the two
                // checking helpers, and any non-empty value stops the save.
                string BudgetRowIds = string.Empty;
                List<int> samedates = new List<int>();

                List<IdNamePair> planWisecombinations = new List<IdNamePair>();
                bool IsSamePlanFound = false;
                // Budgets found by the overlap query below. The list lives across all loop
                // iterations, and IsRecordFound stays true once it has been set.
                List<IdNamePair> samedatePlancombinations = new List<IdNamePair>();
                bool IsRecordFound = false;

                // The connection is stored in the m_dbCon field as well as the local, and the
                // using block disposes it on every exit. Every write issued with m_Trans is kept
                // only if one of the Commit calls below is reached.
                using (var dr = m_dbCon = m_objDB.CreateConnection())
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    //for adding log
                    objUtilities = new Common.BL.Utilities();
                    
                    // The log entry starts as an Add action on the budget id. The finally block
                    // reuses the same object and switches it to Edit with the revision id and the
                    // outcome text.
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ModuleId = MenuTypes.DefineBudget;
                    objSecurityLog.ScreenId = 0;
                    objSecurityLog.RecordId = objDefineBudget.BudgetId;
                    objSecurityLog.ActionType = Common.DataStructs.AuditActionType.Add;
                    objSecurityLog.ActionId = LogActions.DefineBudgetSaveDefineBudget;
                    objSecurityLog.Source = iActionSource;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.IntVal = 0;
                    objSecurityLog.LongVal = 0;
                    objSecurityLog.StringVal = "";
                    iReturn = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iReturn, m_objCalType);

                    // Runs before any revision is touched. When the stored from/to range is shared
                    // by more than one budget, changing either date is refused.
                    if (DateValidationForBudgetUpdate(objDefineBudget) == false)
                    {
                        strErrorMsg = "can not update this plan ,from and to dates have been changed ,already plan has been defined for this date range";
                        // No revision or detail row has been written yet at this point.
                        return false;
                    }
                    int iRestrictedBudgetRevisonId = 0;
                    // Highest existing revision id of this budget, or 0 when it has none. It is
                    // read once before the loop, so revisions inserted by this call do not change
                    // it. A value above 0 later allows SaveRestrictedBudgetData to run for the
                    // newly inserted revision.
                    strSql = "select isnull(max(iRevisionId),0) iRevisionId from mCore_Budget_Revisions where iBudgetId=@Param0 ";
                    dbCommand = m_objDB.GetSqlStringCommand(strSql);
                    m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.BudgetId);
                    // Run inside m_Trans. Convert.ToInt32 turns the scalar into the id, and 0
                    // means the budget has no revision yet.
                    iRestrictedBudgetRevisonId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand, m_Trans));
                    // Revisions are saved in list order. When IsAuthSend or IsConfirm is set, the
                    // method commits or rolls back and returns inside the first iteration, so
                    // later revisions in the list are never reached.
                    for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                    {
                        iRevisionId = 0;                       
                        
                        //get all budget ids saved with in same dates as current definebudget validfrom and to dates
                        samedates = GetBudgetIdsOnSameDate(objDefineBudget);
                        // planWisecombinations is recomputed only when same-date budgets exist.
                        // Otherwise it keeps its earlier value, which starts as an empty list, and
                        // while it is empty the plan-wise check and GetCombinedLstDetails are
                        // skipped.
                        if (samedates?.Count > 0)
                        {
                            planWisecombinations = GetPlanWiseCombinations(samedates);
                        }
                        //select from database
                        strSql = @"select iBudgetId,sPlanName from mCore_Budget where
                                        ((@Param0  BETWEEN iValidFrom AND iValidTo ) OR 
                                        (@Param1 BETWEEN iValidFrom AND iValidTo ) OR
                                        (iValidFrom BETWEEN @Param2 AND @Param3) OR 
                                        (iValidTo BETWEEN @Param4 AND @Param5)) and iBudgetId<> @Param6";
                        // The query finds every other budget whose validity range overlaps the
                        // incoming one: either incoming date falls inside a stored range, or a
                        // stored date falls inside the incoming range. With incoming 10 to 20, a
                        // stored 15 to 30 matches through the incoming end date, 5 to 25 through
                        // both incoming dates, and 12 to 18 through its own from date; 21 to 30
                        // does not match. @Param6 leaves out the budget being saved.
                        dbCommand = m_objDB.GetSqlStringCommand(strSql);
                        m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.ValidFrom);
                        m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int32, objDefineBudget.ValidTo);
                        m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.ValidFrom);
                        m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.ValidTo);
                        m_objDB.AddInParameter(dbCommand, "@Param4", System.Data.DbType.Int32, objDefineBudget.ValidFrom);
                        m_objDB.AddInParameter(dbCommand, "@Param5", System.Data.DbType.Int32, objDefineBudget.ValidTo);
                        m_objDB.AddInParameter(dbCommand, "@Param6", System.Data.DbType.Int32, objDefineBudget.BudgetId);

                        // Each matching budget is added as an id and plan-name pair. The reader is
                        // closed before the next command runs.
                        var dr1 = m_objDB.ExecuteReader(dbCommand);
                        while (dr1.Read())
                        {
                            IdNamePair BudgetIdAndName = new IdNamePair();
                            BudgetIdAndName.ID = Convert.ToInt32(dr1["iBudgetId"]);
                            BudgetIdAndName.Name = Convert.ToString(dr1["sPlanName"]);
                            samedatePlancombinations.Add(BudgetIdAndName);
                        }
                        dr1.Close();

                        // IsRecordFound turns on the same-date row check for each detail row
                        // below.
                        if (samedatePlancombinations?.Count > 0)
                        {
                            IsRecordFound = true;
                        }
                        // A RevisionId of 0 marks a revision not yet stored, so a row is inserted.
                        // Any other id is treated as an existing revision and updated.
                        if (objDefineBudget.lstDefineBudgetRevision[i].RevisionId == 0)
                        {
                            strSql = @"insert into mCore_Budget_Revisions (iBudgetId,sRevisionNo,iCreatedDate,iCreatedBy,iDate,bConfirm,sRemarks)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6)
                                    select isnull(@@Identity,0) iRevisionId";
                            // The trailing select returns @@Identity, the last identity value
                            // created on this connection, or 0 through isnull. That value becomes
                            // iRevisionId and is written back into the revision so the caller sees
                            // it.
                            dbCommand = m_objDB.GetSqlStringCommand(strSql);

                            m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.BudgetId);
                            m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].RevisionNo);
                            m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].CreatedDate);
                            m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].CreatedBy);
                            m_objDB.AddInParameter(dbCommand, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].Date);
                            m_objDB.AddInParameter(dbCommand, "@Param5", System.Data.DbType.Boolean, objDefineBudget.lstDefineBudgetRevision[i].Confirm);
                            m_objDB.AddInParameter(dbCommand, "@Param6", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].Remarks == null ? "" : objDefineBudget.lstDefineBudgetRevision[i].Remarks);
                            iRevisionId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand, m_Trans));
                            // bNewRevisionInserted is set here and never reset. Once one new revision is
                            // inserted, every later revision in this call also takes the branch
                            // below.
                            bNewRevisionInserted = true;
                            objDefineBudget.lstDefineBudgetRevision[i].RevisionId = iRevisionId;
                        }
                        else
                        {
                            // Only the created date and date of an existing revision are
                            // rewritten; its number, confirm flag and remarks stay as stored.
                            // Matching on both the revision id and the budget id keeps an id that
                            // belongs to another budget from being changed.
                            strSql = @"update mCore_Budget_Revisions set iCreatedDate=@Param0 , iDate=@Param1 where iRevisionId=@Param2 and iBudgetId=@Param3";
                            dbCommand = m_objDB.GetSqlStringCommand(strSql);
                            m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].CreatedDate);
                            m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].Date);
                            m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].RevisionId);
                            m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.BudgetId);
                            m_objDB.ExecuteNonQuery(dbCommand, m_Trans);


                            // The revision keeps its given id, so its detail rows below attach to
                            // it.
                            iRevisionId = objDefineBudget.lstDefineBudgetRevision[i].RevisionId;
                        }

                        // Set when the insert-only branch handles this revision's rows, so the
                        // insert-or-update branch further down does not process them a second
                        // time.
                        bool IsDetailsSaved = false;
                        // After a new revision has been inserted, every detail row is inserted
                        // again under iRevisionId, whatever BudgetDetailId it arrives with. The
                        // new revision therefore gets its own copy of the rows.
                        if (bNewRevisionInserted)
                        {
                            if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails?.Count > 0)
                            {
                                IsDetailsSaved = true;
                                // amc keeps the detail ids as they arrived, before the inserts
                                // below overwrite them. For rows with ids 5, 0 and 7 it reads
                                // "5,0,7".
                                string amc = string.Join(",", objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Select(s => s.BudgetDetailId));
                                // Rows are written only when the revision has a positive id.
                                if (iRevisionId > 0 && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails?.Count > 0)
                                {
                                    List<BudgetDetails> _lstDetails = null;
                                    if (planWisecombinations?.Count > 0)
                                    {
                                        // When plan-wise combinations exist, GetCombinedLstDetails
                                        // merges the rows with them and the merged list is
                                        // validated. If that list comes back empty, the revision's
                                        // own rows are validated instead.
                                        _lstDetails = GetCombinedLstDetails(planWisecombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails);
                                    }
                                    var budgetRowsWithMultpleProducts = BudgetRowDetailsProductValidation(_lstDetails?.Count > 0 ? _lstDetails : objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails, ref strErrorMsg);
                                    // Any row returned by the product check fails the save, and
                                    // the helper's message is replaced by this fixed text.
                                    if (budgetRowsWithMultpleProducts?.Count > 0)
                                    {
                                        strErrorMsg = strErrorMsg = "same combination of tags and account column in grid was found having no product selected ";
                                        return false;
                                    }
                                    for (int j = 0; j < objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count; j++)
                                    {
                                        // The plan-wise flag is reset for each row. BudgetRowIds
                                        // is passed by ref, and when IsRecordFound is set it is
                                        // then replaced by the result of the same-date check, so
                                        // that result decides the text used.
                                        IsSamePlanFound = false;
                                        if (planWisecombinations?.Count > 0 && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null)
                                        {
                                            IsSamePlanFound = CheckSamePlanWiseCombination(planWisecombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j], objDefineBudget.BudgetId, ref BudgetRowIds);
                                        }
                                        
                                        // CheckBudgetRowForSameDates is given the overlapping
                                        // budgets plus this row's product, account and three tags,
                                        // and returns the text that decides the row; an empty
                                        // result lets the row through.
                                        if (IsRecordFound)
                                        {
                                            BudgetRowIds = CheckBudgetRowForSameDates(samedatePlancombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                        }

                                        // A row is inserted only when neither check found a clash.
                                        // A clash rolls back the whole transaction and names the
                                        // clashing plans in the message.
                                        if (IsSamePlanFound == false && BudgetRowIds.Length == 0)
                                        {
                                            strSql = @"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,iCreatedBy,iSpillOver)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11,@Param12)
                                    select isnull(@@Identity,0) iBudgetDetailId";
                                            dbCommand = m_objDB.GetSqlStringCommand(strSql);

                                            m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, iRevisionId);
                                            m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType);
                                            m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId);
                                            m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId);
                                            m_objDB.AddInParameter(dbCommand, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1);
                                            m_objDB.AddInParameter(dbCommand, "@Param5", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2);
                                            m_objDB.AddInParameter(dbCommand, "@Param6", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                            m_objDB.AddInParameter(dbCommand, "@Param7", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity);
                                            m_objDB.AddInParameter(dbCommand, "@Param8", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value);
                                            m_objDB.AddInParameter(dbCommand, "@Param9", System.Data.DbType.Byte, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Status);
                                            m_objDB.AddInParameter(dbCommand, "@Param10", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType);
                                            m_objDB.AddInParameter(dbCommand, "@Param11", System.Data.DbType.Int16, UserId);
                                            m_objDB.AddInParameter(dbCommand, "@Param12", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver);

                                            // The incoming id is kept before the new identity
                                            // overwrites BudgetDetailId. When it is above 0, that
                                            // old id is used to fetch the row's stored split, and
                                            // SaveDBSplit then stores the split under the new id.
                                            int iBudgetDetailId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId;
                                            objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand, m_Trans));


                                            if (iBudgetDetailId > 0)
                                            {
                                                //Save db spliting   
                                                objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit = GetSplitDefineBudgetForExistingRows(iCompanyId, iBudgetDetailId, UserId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                            }
                                            if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit?.Count > 0)
                                            {
                                                 // Split rows are saved only when the row has any. A
                                                 // false result or any error text from SaveDBSplit
                                                 // rolls back all the work of this call.
                                                 returnResult = SaveDBSplit(iCompanyId, UserId,iRevisionId,objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                                if (returnResult==false ||  strErrorMsg.Length > 0)
                                                {
                                                    m_Trans.Rollback();
                                                    return false;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            if (m_Trans != null)
                                            {
                                                m_Trans.Rollback();
                                            }
                                            strErrorMsg = "same row was found in " + BudgetRowIds + " plan saved on the same date ";
                                            return false;
                                        }

                                    }
                                    // Restricted budget data is saved only on a plain save, with
                                    // neither authorization nor confirmation. The budget must also
                                    // have had a revision before this call, and the new revision
                                    // must have received an id.
                                    if (IsAuthSend == false && IsConfirm == false && iRestrictedBudgetRevisonId > 0 && iRevisionId > 0)
                                    {   
                                            // The new ids are appended to the ids captured
                                            // earlier. Continuing the example, if the three rows
                                            // got 101, 102 and 103, amc becomes
                                            // "5,0,7,101,102,103".
                                            amc = amc + (amc.Length > 0 ? "," : "") + string.Join(",", objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Select(s => s.BudgetDetailId));
                                            var restrictedBudgetResult = SaveRestrictedBudgetData(objDefineBudget.BudgetId, iRevisionId, iRestrictedBudgetRevisonId, amc, planWisecombinations, ref strErrorMsg);
                                        // As with the split save, a false result or any error text
                                        // rolls the transaction back.
                                        if(restrictedBudgetResult==false || strErrorMsg.Length > 0)
                                        {
                                            m_Trans.Rollback();
                                            return false;
                                        }                          
                                    }                                    
                                }
                            }
                        }

                        // Rows reach this branch only while no new revision has been inserted in
                        // this call, because otherwise the branch above has already set
                        // IsDetailsSaved. Each row is then inserted or updated according to its
                        // own BudgetDetailId.
                        if (IsDetailsSaved == false && iRevisionId > 0)
                        {

                            if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails?.Count > 0)
                            {
                                IsDetailsSaved = true;
                                List<BudgetDetails> _lstBudgetDetails = null;
                                if (planWisecombinations?.Count > 0)
                                {
                                    _lstBudgetDetails = GetCombinedLstDetails(planWisecombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails);
                                }
                                // The same product check on the combined list runs before any row
                                // of an existing revision is written.
                                var budgetRowsWithMultpleProducts = BudgetRowDetailsProductValidation(_lstBudgetDetails?.Count > 0 ? _lstBudgetDetails : objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails, ref strErrorMsg);
                                if (budgetRowsWithMultpleProducts?.Count > 0)
                                {
                                    strErrorMsg = strErrorMsg = "same combination of tags and account column in grid was found having no product selected ";
                                    return false;
                                }

                                // Rows are taken in list order, and the first clash stops the
                                // whole save, so rows already written in this call are rolled back
                                // too.
                                for (int j = 0; j < objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count; j++)
                                {
                                    IsSamePlanFound = false;

                                    // A row with BudgetDetailId 0 is new and is inserted under
                                    // this revision. Rows that carry an id are updated in place
                                    // further down.
                                    if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId == 0)
                                    {

                                        if (planWisecombinations?.Count > 0 && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null)
                                        {
                                            IsSamePlanFound = CheckSamePlanWiseCombination(planWisecombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j], objDefineBudget.BudgetId, ref BudgetRowIds);
                                        }

                                        

                                        if (IsRecordFound)
                                        {
                                            BudgetRowIds = CheckBudgetRowForSameDates(samedatePlancombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                        }

                                        if (IsSamePlanFound == false && BudgetRowIds.Length == 0)
                                        {
                                            strSql = @"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,iCreatedBy,iSpillOver)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11,@Param12)
                                    select isnull(@@Identity,0) iBudgetDetailId";
                                            dbCommand = m_objDB.GetSqlStringCommand(strSql);

                                            m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, iRevisionId);
                                            m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType);
                                            m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId);
                                            m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId);
                                            m_objDB.AddInParameter(dbCommand, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1);
                                            m_objDB.AddInParameter(dbCommand, "@Param5", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2);
                                            m_objDB.AddInParameter(dbCommand, "@Param6", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                            m_objDB.AddInParameter(dbCommand, "@Param7", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity);
                                            m_objDB.AddInParameter(dbCommand, "@Param8", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value);
                                            m_objDB.AddInParameter(dbCommand, "@Param9", System.Data.DbType.Byte, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Status);
                                            m_objDB.AddInParameter(dbCommand, "@Param10", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType);
                                            m_objDB.AddInParameter(dbCommand, "@Param11", System.Data.DbType.Int16, UserId);
                                            m_objDB.AddInParameter(dbCommand, "@Param12", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver);


                                            int iBudgetDetailId = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId;
                                            // The returned identity replaces the row's id in
                                            // objDefineBudget, so the caller and the split save
                                            // below both use the stored id.
                                            objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand, m_Trans));


                                            if (iBudgetDetailId > 0)
                                            {
                                                //Save db spliting                                     
                                                objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit = GetSplitDefineBudgetForExistingRows(iCompanyId, iBudgetDetailId, UserId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                            }
                                            if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit?.Count > 0)
                                            {
                                                // Split rows for the new detail are saved under its
                                                // new id. A failure rolls back everything done in
                                                // this call.
                                                returnResult = SaveDBSplit(iCompanyId, UserId, iRevisionId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                                if (returnResult==false || strErrorMsg.Length > 0)
                                                {
                                                    m_Trans.Rollback();
                                                    return false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (m_Trans != null)
                                            {
                                                m_Trans.Rollback();
                                            }
                                            // BudgetRowIds holds the text from whichever check ran
                                            // last, so the message names the plan or plans that
                                            // already hold this row.
                                            strErrorMsg = "same row was found in " + BudgetRowIds + " plan saved on the same date ";
                                            return false;
                                        }
                                        // Keeps a newly inserted row out of the update region
                                        // below.
                                        continue;
                                    }

                                    #region

                                    // Existing rows go through the same two clash checks as new
                                    // ones, so editing a row into a combination that another
                                    // overlapping plan already holds is refused.
                                    if (planWisecombinations?.Count > 0 && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null)
                                    {
                                        IsSamePlanFound = CheckSamePlanWiseCombination(planWisecombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j], objDefineBudget.BudgetId, ref BudgetRowIds);
                                    }

                                   

                                    if (IsRecordFound)
                                    {
                                        BudgetRowIds = CheckBudgetRowForSameDates(samedatePlancombinations, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                    }

                                    if (IsSamePlanFound == false && BudgetRowIds.Length == 0)
                                    {
                                        // The update rewrites every value column and also moves
                                        // the row to iRevisionId, but leaves iCreatedBy as stored.
                                        strSql = @"update mCore_Budget_Details set iRevisionId=@Param0,iBudgetType=@Param1,iAccountId=@Param2,iProductId=@Param3,iTag1=@Param4,iTag2=@Param5,iTag3=@Param6,
                                           fQuantity=@Param7,fValue=@Param8,iStatus=@Param9,iSplitType=@Param10,iSpillOver=@Param11
                                    where iBudgetDetailId =@Param12";
                                        dbCommand = m_objDB.GetSqlStringCommand(strSql);

                                        m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, iRevisionId);
                                        m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType);
                                        m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId);
                                        m_objDB.AddInParameter(dbCommand, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId);
                                        m_objDB.AddInParameter(dbCommand, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1);
                                        m_objDB.AddInParameter(dbCommand, "@Param5", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2);
                                        m_objDB.AddInParameter(dbCommand, "@Param6", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                        m_objDB.AddInParameter(dbCommand, "@Param7", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity);
                                        m_objDB.AddInParameter(dbCommand, "@Param8", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value);
                                        m_objDB.AddInParameter(dbCommand, "@Param9", System.Data.DbType.Byte, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Status);
                                        m_objDB.AddInParameter(dbCommand, "@Param10", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType);
                                        m_objDB.AddInParameter(dbCommand, "@Param11", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver);
                                        m_objDB.AddInParameter(dbCommand, "@Param12", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId);
                                        m_objDB.ExecuteNonQuery(dbCommand, m_Trans);

                                        if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId > 0)
                                        {                                            
                                            // The stored split of this row is read through its own
                                            // id and set back as the row's DbSplit before it is
                                            // saved again.
                                            objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit = GetSplitDefineBudgetForExistingRows(iCompanyId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, UserId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                        }
                                        if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit?.Count > 0)
                                        {
                                            returnResult = SaveDBSplit(iCompanyId, UserId, iRevisionId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);
                                            if (returnResult==false || strErrorMsg.Length > 0)
                                            {
                                                m_Trans.Rollback();
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (m_Trans != null)
                                        {
                                            m_Trans.Rollback();
                                        }
                                        // Same clash handling as for new rows: the transaction is
                                        // rolled back and the clashing plans are named.
                                        strErrorMsg = "same row was found in " + BudgetRowIds + " plan saved on the same date ";
                                        return false;
                                    }
                                    #endregion
                                }
                            }
                        }

                        
                        // A revision that got no id and saved no rows means the revision insert
                        // returned 0, so the whole save is rolled back.
                        if (IsDetailsSaved == false && iRevisionId == 0)
                        {                            
                            strErrorMsg = "Can not create revision of budgets";
                            if (m_Trans != null)
                            {
                                m_Trans.Rollback();
                            }
                            return false;
                        }

                        // Authorization takes precedence when both flags are set. The transaction
                        // commits only if the chosen helper returns true and leaves no error text,
                        // and either way the method returns here.
                        if (IsAuthSend || IsConfirm)
                        {
                            if (IsAuthSend)
                            {
                                returnResult = SaveDefineBudgetAuthorization(iCompanyId, objDefineBudget, ref strErrorMsg);
                            }
                            else if (IsConfirm)
                            {
                                returnResult = SaveDefineBudgetConfirmation(iCompanyId, objDefineBudget, ref strErrorMsg);
                            }
                            if (m_Trans != null && returnResult && strErrorMsg.Length == 0)
                            {
                                m_Trans.Commit();                               
                                return true;
                            }
                            else
                            {
                                m_Trans.Rollback();           
                                return false;
                            }
                        }

                        // The header's validity dates are set to the incoming range. This runs
                        // once per revision with the same values.
                        strSql = @"update mCore_Budget set iValidFrom=@Param0, iValidTo=@Param1 where iBudgetId=@Param2";
                        dbCommand = m_objDB.GetSqlStringCommand(strSql);
                        m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.ValidFrom);
                        m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int32, objDefineBudget.ValidTo);
                        m_objDB.AddInParameter(dbCommand, "@Param2", System.Data.DbType.Int32, objDefineBudget.BudgetId);
                        m_objDB.ExecuteNonQuery(dbCommand, m_Trans);
                        // Any leftover text in strErrorMsg rolls back the whole save.
                        if (m_Trans != null && strErrorMsg.Length > 0)
                        {
                            m_Trans.Rollback();
                            return false;
                        }
                    }
                    // Reached only after every revision was saved without an early return. This
                    // single commit makes the whole save visible at once.
                    if (m_Trans != null)
                    {
                        m_Trans.Commit();
                    }
                    // Also reached when the revision list is empty. In that case the header dates
                    // are left unchanged and a transaction holding no revision or detail writes is
                    // committed.
                    return true;
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including one thrown inside a helper, ends the save with its
                // message and false.
                strErrorMsg = Ex.Message;
                return false;
            }
            finally
            {
                // Runs on every exit, including each early return, so each call leaves a closing
                // log entry. The entry records the last revision id handled and either the error
                // text or a success text.
                if (objSecurityLog != null && objUtilities != null)
                {
                    objSecurityLog.ActionType = AuditActionType.Edit;
                    objSecurityLog.RecordId = iRevisionId;
                    objSecurityLog.StringVal = strErrorMsg.Length > 0 ? strErrorMsg : "Define Budget Revision Saved";
                    objUtilities.UpdateLog(objSecurityLog, iCompanyId, iReturn, m_objCalType);
                }
            }
        }
        /// <summary>
        /// Returns false when the budget's stored range is shared with at least one other budget
        /// and the incoming from or to date differs from it. It also returns false on any
        /// exception. Example: with this budget stored as 100 to 200 and one more budget also at
        /// 100 to 200, an incoming 100 to 210 gives false. If only this budget has 100 to 200, any
        /// new range is allowed.
        /// </summary>
        private bool DateValidationForBudgetUpdate(DefineBudget objDefineBudget)
        {
            try
            {
                int iValidFrom = 0, iValidTo = 0;
                string strSql = @"select iValidFrom,iValidTo from mCore_Budget where iBudgetId=@Param0";
                DbCommand dbCommand = m_objDB.GetSqlStringCommand(strSql);
                m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, objDefineBudget.BudgetId);
                // If the budget id is not found, both dates stay 0, and the count below then looks
                // at budgets stored with 0 to 0.
                var dr = m_objDB.ExecuteReader(dbCommand);
                while (dr.Read())
                {
                    iValidFrom = Convert.ToInt32(dr["iValidFrom"]);
                    iValidTo = Convert.ToInt32(dr["iValidTo"]);
                }
                dr.Close();
                strSql = @"select count(*) from mCore_Budget where iValidFrom=@Param0 and iValidTo=@Param1";
                dbCommand = m_objDB.GetSqlStringCommand(strSql);
                m_objDB.AddInParameter(dbCommand, "@Param0", System.Data.DbType.Int32, iValidFrom);
                m_objDB.AddInParameter(dbCommand, "@Param1", System.Data.DbType.Int32, iValidTo);
                // The count includes this budget itself, so only a value above 1 means another
                // budget uses exactly the same range.
                int iCountValidtDates = Convert.ToInt32(m_objDB.ExecuteScalar(dbCommand));
                if (iCountValidtDates > 1)
                {
                    if ((iValidFrom != objDefineBudget.ValidFrom)
                            || (iValidTo != objDefineBudget.ValidTo))
                    {
                        return false;
                    }
                }
                return true;

            }
            catch (Exception)
            {
                // Any failure counts as invalid, so SaveRevisions stops with its fixed date
                // message rather than the exception text.
                return false;
            }
        }
        #endregion
    }
}

/*
 * Saves a new budget plan as one database transaction: the plan header goes into mCore_Budget,
 * each revision into mCore_Budget_Revisions, and each detail row into mCore_Budget_Details. Split
 * data goes through SaveDBSplit, and authorization or confirmation is recorded when requested. A
 * positive BudgetId is passed straight to SaveRevisions. Before inserting, the name must not
 * already exist, and the plan's dates are checked against other plans. Plans with exactly the same
 * dates have the account, product and tag combinations of their latest revision compared in
 * memory. Plans whose ranges only overlap are queried row by row. A matching row stops the save
 * and rolls the transaction back. A security log entry is written when the save starts and updated
 * in the finally block with the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using System.Linq;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region constructs

        /// <summary>
        /// Method to save Define Budget 
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="UserId"></param>
        /// <param name="objDefineBudget"></param>
        /// <param name="IsAuthSend"></param>
        /// <param name="IsConfirm"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public bool SaveDefineBudget(int iCompanyId,int UserId,DefineBudget objDefineBudget,bool IsAuthSend,bool IsConfirm,ref string strErrorMsg)
        {
            // The database handle is created for the company only on first use and then kept on
            // the instance, so every later call in this class uses the same company database.
            if(m_objDB==null)
            { 
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
            }

            // Starts at zero for the first UpdateLog call; the number that call returns is passed
            // again in the finally block, so the closing log call refers to the opening one.
            int iLogReferenceNo = 0;
            // The plan name is copied into the class-level m_strPlanName before any check, so it
            // is set even when the save later fails.
            m_strPlanName = objDefineBudget.PlanName;
            DbCommand cmd = null;
            string sSql = string.Empty;
            int iSaveCount = 0;
            bool bResult = false;
            // Ids of other plans whose ValidFrom and ValidTo both equal this plan's values; an
            // empty list means no plan shares the exact dates.
            List<int> lstBudgetIds = new List<int>();
            // One entry per exact-date plan, holding that plan's name and, in Tag, the detail rows
            // of its latest revision; it stays empty when no plan shares the dates.
            List<IdNamePair> lstPlanWiseRowCombination = new List<IdNamePair>();
            string strModuleName = string.Empty;
            // Set only when no plan shares the exact dates but at least one plan's range overlaps
            // this one; it switches the per-row check to the database query in
            // CheckBudgetRowForSameDates.
            bool IsSameDateExists = false;
           

            // Any existing budget is handled by SaveRevisions, so the rest of this method inserts
            // a new plan, and the try/finally logging below does not run for that path.
            if(objDefineBudget.BudgetId>0)
            {
                return SaveRevisions( iCompanyId, UserId, objDefineBudget,IsAuthSend,IsConfirm, ref  strErrorMsg);
            }
            try
            {
                // m_dbCon and the local dbcon refer to the same connection; the using block
                // disposes it on every exit, including the early returns inside.
                using (DbConnection dbcon = m_dbCon = m_objDB.CreateConnection())
                {
                    m_dbCon.Open();
                    // Every insert below passes m_Trans, so the header, its revisions, details and
                    // splits are committed or rolled back together; the lookup queries are run
                    // without it.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // The log is first written as an Error action, so if the save ends early the
                    // opening entry already exists. The finally block then rewrites it as a Save
                    // action with the final message.
                    objUtilities = new Focus.Common.BL.Utilities();
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ModuleId = MenuTypes.BD;
                    objSecurityLog.ScreenId = 0;
                    objSecurityLog.RecordId = objDefineBudget.BudgetId;
                    objSecurityLog.ActionType = AuditActionType.Error;
                    objSecurityLog.ActionId = LogActions.None;
                    objSecurityLog.Source = iActionSource;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.IntVal = 0;
                    objSecurityLog.LongVal = 0;
                    objSecurityLog.StringVal = "";
                    iLogReferenceNo = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogReferenceNo,m_objCalType);

                    if (objDefineBudget != null && objDefineBudget.BudgetId == 0)
                    {
                        // A plan with no revisions skips the whole insert block and falls through
                        // to the final return true, having written nothing.
                        if (objDefineBudget.lstDefineBudgetRevision?.Count > 0)
                        {
                            //check same plan name exists 
                            if(IsSamePlanNameExists(objDefineBudget.PlanName.Trim()))
                            {
                                // The duplicate-name check compares the trimmed name
                                // case-insensitively, so "Plan A " and "plan a" count as the same.
                                strErrorMsg = "Plan Name  can not be duplicated this " + objDefineBudget.PlanName.Trim() + "already exists ";
                                return false;
                            }


                            //method to check same dates exists.. and business logic to check same combination same time 
                            lstBudgetIds = GetBudgetIdsOnSameDate(objDefineBudget);
                            List<IdNamePair> lstAllBudgetRows = new List<IdNamePair>();
                            // The two date checks are exclusive: exact-date plans get the
                            // in-memory combination check, and the overlap query runs only when
                            // there are none.
                            if (lstBudgetIds.Count == 0)
                            {
                                // Finds every plan whose range overlaps the new one. Either the
                                // new From or To falls inside an existing range, or an existing
                                // From or To falls inside the new range. For example, an existing
                                // 10..20 matches a new 15..25 through the first test, and a new
                                // 5..30 matches it through the third.
                                sSql = string.Format(@"select iBudgetId,sPlanName from mCore_Budget where
                                        ({0}  BETWEEN iValidFrom AND iValidTo ) OR 
                                        ({1} BETWEEN iValidFrom AND iValidTo ) OR
                                        (iValidFrom BETWEEN {2} AND {3}) OR 
                                        (iValidTo BETWEEN {4} AND {5}) ", objDefineBudget.ValidFrom, objDefineBudget.ValidTo, objDefineBudget.ValidFrom, objDefineBudget.ValidTo, objDefineBudget.ValidFrom, objDefineBudget.ValidTo);

                                cmd = m_objDB.GetSqlStringCommand(sSql);
                                // The reader is read to the end and closed before the insert
                                // commands run, so it holds no results while the transaction does
                                // its work.
                                IDataReader dr = m_objDB.ExecuteReader(cmd);
                                while (dr.Read())
                                {
                                    IdNamePair PlanData = new IdNamePair();
                                    PlanData.ID = Convert.ToInt32(dr["iBudgetId"]);
                                    PlanData.Name = Convert.ToString(dr["sPlanName"]);
                                    lstAllBudgetRows.Add(PlanData);
                                }
                                dr.Close();
                                // Any overlapping plan turns on the row-by-row overlap check
                                // later; if nothing overlaps, rows are inserted without any
                                // conflict check.
                                if (lstAllBudgetRows?.Count > 0)
                                {
                                    IsSameDateExists = true;
                                }
                                 

                            }
                            else
                            {
                                // GetPlanWiseCombinations returns null if any read fails; the
                                // later "?.Count > 0" tests treat that the same as an empty list,
                                // so the combination checks are skipped.
                                lstPlanWiseRowCombination = GetPlanWiseCombinations(lstBudgetIds);
                               
                            }

                           



                            // The insert and the identity select run as one batch, so the new
                            // iBudgetId comes back from ExecuteScalar; isnull turns a missing
                            // identity into 0, which the else branch reports as a failure.
                            sSql = @"insert into mCore_Budget (sPlanName,iValidFrom,iValidTo) values (@Param0,@Param1,@Param2) 
                            Select isnull(@@Identity,0) iBudgetId";
                            cmd = m_objDB.GetSqlStringCommand(sSql);
                            m_objDB.AddInParameter(cmd, "@Param0", System.Data.DbType.String, objDefineBudget.PlanName);
                            m_objDB.AddInParameter(cmd, "@Param1", System.Data.DbType.Int32, objDefineBudget.ValidFrom);
                            m_objDB.AddInParameter(cmd, "@Param2", System.Data.DbType.Int32, objDefineBudget.ValidTo);

                            // The returned id is written back to objDefineBudget.BudgetId at once,
                            // so the authorization and confirmation calls and the finally-block
                            // log see the new plan's id.
                            iSaveCount = Convert.ToInt32(m_objDB.ExecuteScalar(cmd, m_Trans));
                            objDefineBudget.BudgetId = iSaveCount;

                            if (iSaveCount > 0)
                            {
                                //if authorized then send budget id along for attachments
                                if (IsAuthSend | IsConfirm)
                                {
                                    objDefineBudget.BudgetId = iSaveCount;
                                }

                                // Revisions are inserted in list order, and each revision's
                                // details are inserted right after it, because the details need
                                // the revision id returned here.
                                for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                                {
                                    sSql = @"insert into mCore_Budget_Revisions (iBudgetId,sRevisionNo,iCreatedDate,iCreatedBy,iDate,bConfirm,sRemarks)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6)
                                    select isnull(@@Identity,0) iRevisionId";

                                    cmd = m_objDB.GetSqlStringCommand(sSql);
                                    m_objDB.AddInParameter(cmd, "@Param0", System.Data.DbType.Int32, iSaveCount);
                                    m_objDB.AddInParameter(cmd, "@Param1", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].RevisionNo);
                                    m_objDB.AddInParameter(cmd, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].CreatedDate);
                                    m_objDB.AddInParameter(cmd, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].CreatedBy);
                                    m_objDB.AddInParameter(cmd, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].Date);
                                    m_objDB.AddInParameter(cmd, "@Param5", System.Data.DbType.Boolean, objDefineBudget.lstDefineBudgetRevision[i].Confirm);
                                    // A null Remarks is stored as an empty string, while
                                    // RevisionNo is passed as it is.
                                    m_objDB.AddInParameter(cmd, "@Param6", System.Data.DbType.String,(objDefineBudget.lstDefineBudgetRevision[i].Remarks == null ? "" : objDefineBudget.lstDefineBudgetRevision[i].Remarks));
                                    // Writing the new RevisionId back into the revision object
                                    // gives callers the saved keys once the method returns.
                                    int RevisionId = Convert.ToInt32(m_objDB.ExecuteScalar(cmd, m_Trans));
                                    objDefineBudget.lstDefineBudgetRevision[i].RevisionId = RevisionId;
                                    bool SameCombinationExists = false;
                                    if (RevisionId > 0)
                                    {

                                        if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails?.Count > 0)
                                        {

                                            List<BudgetDetails> lstCombinedRows = null;
                                            // Combining only happens when exact-date plans were
                                            // loaded; otherwise lstCombinedRows stays null and the
                                            // validation below checks only this revision's own
                                            // rows.
                                            if (lstPlanWiseRowCombination?.Count > 0)
                                            {
                                                 lstCombinedRows= GetCombinedLstDetails(lstPlanWiseRowCombination, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails);
                                            }
                                         // When combined rows exist they are validated instead of
                                         // the revision's own rows. Any string returned marks a
                                         // failure, and the generic message here replaces whatever
                                         // the validator put in strErrorMsg.
                                         List<string>   lstInvalidRows = BudgetRowDetailsProductValidation(lstCombinedRows?.Count>0? lstCombinedRows : objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails,ref  strErrorMsg);
                                            if (lstInvalidRows?.Count > 0)
                                            {
                                                strErrorMsg = "same combination of tags and account column in grid was found having no product selected ";
                                                return false;
                                            }

                                            // Rows are checked and inserted one at a time, so a
                                            // conflict on row j stops the save after rows before
                                            // it were inserted; the rollback removes them.
                                            for (int j = 0; j < objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails.Count; j++)
                                            {

                                                // Reset for each row so a match on an earlier row
                                                // cannot leak into the next.
                                                SameCombinationExists = false;
                                                // Runs only when exact-date plans exist. A row
                                                // matches when its account, product and tags equal
                                                // any row in another plan's latest revision. On a
                                                // match, strModuleName receives that plan's name.
                                                if (lstPlanWiseRowCombination?.Count>0 && lstBudgetIds?.Count>0 && objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails != null)
                                                {
                                                    SameCombinationExists = CheckSamePlanWiseCombination(lstPlanWiseRowCombination, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j], objDefineBudget.BudgetId, ref strModuleName);
                                                }

                                                //To get same date plans for plan name displaying in error
                                                if (IsSameDateExists)
                                                {
                                                    // Asks each overlapping plan whether any of its
                                                    // revisions has a row with the same product, account
                                                    // and three tags; the first matching plan's name is
                                                    // returned, or an empty string when none match.
                                                    strModuleName = CheckBudgetRowForSameDates(lstAllBudgetRows, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId,objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                                }

                                                // A row is inserted only when neither check found a
                                                // conflict; strModuleName doubles as the conflict
                                                // flag for the overlap check because it is non-empty
                                                // only on a match.
                                                if (!SameCombinationExists && strModuleName.Length==0)
                                                {
                                                    sSql = @"insert into mCore_Budget_Details (iRevisionId,iBudgetType,iAccountId,iProductId,iTag1,iTag2,iTag3,
                                           fQuantity,fValue,iStatus,iSplitType,iCreatedBy,iSpillOver)
                                    values (@Param0,@Param1,@Param2,@Param3,@Param4,@Param5,@Param6,@Param7,@Param8,@Param9,@Param10,@Param11,@Param12)
                                    select isnull(@@Identity,0) iBudgetDetailId ";

                                                    cmd = m_objDB.GetSqlStringCommand(sSql);
                                                    m_objDB.AddInParameter(cmd, "@Param0", System.Data.DbType.Int32, RevisionId);
                                                    m_objDB.AddInParameter(cmd, "@Param1", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetType);
                                                    m_objDB.AddInParameter(cmd, "@Param2", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].AccountId);
                                                    m_objDB.AddInParameter(cmd, "@Param3", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].ProductId);
                                                    m_objDB.AddInParameter(cmd, "@Param4", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag1);
                                                    m_objDB.AddInParameter(cmd, "@Param5", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag2);
                                                    m_objDB.AddInParameter(cmd, "@Param6", System.Data.DbType.String, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Tag3);
                                                    m_objDB.AddInParameter(cmd, "@Param7", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Quantity);
                                                    m_objDB.AddInParameter(cmd, "@Param8", System.Data.DbType.Decimal, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Value);
                                                    m_objDB.AddInParameter(cmd, "@Param9", System.Data.DbType.Byte, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].Status);
                                                    m_objDB.AddInParameter(cmd, "@Param10", System.Data.DbType.Int32, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType);
                                                    m_objDB.AddInParameter(cmd, "@Param11", System.Data.DbType.Int16, UserId);
                                                    m_objDB.AddInParameter(cmd, "@Param12", System.Data.DbType.Int16, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SpillOver);

                                                    // The identity of the new detail row is stored on
                                                    // the row object first, because SaveDBSplit below
                                                    // needs it as the parent key for the split rows.
                                                    objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId = Convert.ToInt32(m_objDB.ExecuteScalar(cmd, m_Trans));

                                                    // Splits are saved only for rows that carry split
                                                    // data, and SplitType is cast to BudgetSplitType so
                                                    // the split routine knows how to spread the values.
                                                    if (objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit?.Count > 0)
                                                    {
                                                        bResult = SaveDBSplit(iCompanyId, UserId, RevisionId, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].BudgetDetailId, (BudgetSplitType)objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].SplitType, objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails[j].DbSplit, ref strErrorMsg);

                                                        // A split save counts as failed if it returns false
                                                        // or leaves any text in strErrorMsg, so a warning
                                                        // message also undoes the whole plan.
                                                        if (!bResult || strErrorMsg.Length > 0)
                                                        {
                                                            m_Trans.Rollback();
                                                            return false;
                                                        }
                                                    }
                                                }
                                                  else   if ( SameCombinationExists || (strModuleName.Length >0 && IsSameDateExists))
                                                {
                                                    // Reached when either check matched. The message
                                                    // names the conflicting plan through strModuleName,
                                                    // and the transaction is rolled back before
                                                    // returning.
                                                    if(m_Trans!=null)
                                                        m_Trans.Rollback();
                                                    strErrorMsg = "same row was found in " + strModuleName + " plan saved on the same date ";
                                                    return false;
                                                }
                                            }

                                           
                                        }
                                    }
                                    else if (RevisionId == 0)
                                    {
                                        // An identity of 0 means no revision row was created; the
                                        // plan is rolled back rather than saved without that
                                        // revision.
                                        strErrorMsg = "Can not create revision of budgets";
                                        if(m_Trans!=null)
                                            m_Trans.Rollback();
                                        return false;
                                    }
                                }

                                // The | is evaluated before &&, so this reads (IsAuthSend or
                                // IsConfirm) and a positive budget id.
                                if (IsAuthSend | IsConfirm && iSaveCount > 0)
                                {
                                    // When both flags are true only authorization is saved;
                                    // confirmation runs only when IsAuthSend is false.
                                    if (IsAuthSend)
                                    {
                                        bResult = SaveDefineBudgetAuthorization(iCompanyId, objDefineBudget, ref strErrorMsg);
                                    }
                                    else if (IsConfirm)
                                    {
                                        bResult = SaveDefineBudgetConfirmation(iCompanyId, objDefineBudget, ref strErrorMsg);
                                    }

                                    // The transaction commits only if the called routine returned
                                    // true and left strErrorMsg empty; any message leads to the
                                    // rollback in the else branch.
                                    if (bResult && strErrorMsg.Length == 0)
                                    {
                                        if (m_Trans != null)
                                        {
                                            m_Trans.Commit();
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        m_Trans.Rollback();
                                        return false;
                                    }

                                }
                            }
                            else if (iSaveCount == 0)
                            {
                                // An id of 0 from the header insert means the plan was not
                                // created, so nothing further is attempted.
                                strErrorMsg = "Can not create budget";
                                if(m_Trans!=null)
                                    m_Trans.Rollback();
                                return false;
                            }


                            // The plain save path without authorization or confirmation: commit
                            // when no step has left an error message, otherwise roll back.
                            if (strErrorMsg.Length == 0)
                            {
                                if (m_Trans != null)
                                {
                                    m_Trans.Commit();
                                    return true;
                                }
                            }
                            else
                            {
                                m_Trans.Rollback();
                                return false;
                            }

                        }
                    }

                    if (objDefineBudget != null && objDefineBudget.BudgetId > 0)
                    {
                        if (objDefineBudget.lstDefineBudgetRevision?.Count > 0)
                        {
                            sSql = string.Format(@"update mCore_Budget set iValidFrom={0} ,iValidTo={1} where iBudgetId={2}", objDefineBudget.ValidFrom, objDefineBudget.ValidTo, objDefineBudget.BudgetId);
                            cmd = m_objDB.GetSqlStringCommand(sSql);
                            m_objDB.ExecuteNonQuery(cmd, m_Trans);
                            int RevisionId = 0;
                            for (int i = 0; i < objDefineBudget.lstDefineBudgetRevision.Count; i++)
                            {
                                List<BudgetDetails> lstBudgetDetails = objDefineBudget.lstDefineBudgetRevision[i].lstBudgetDetails;
                                RevisionId = objDefineBudget.lstDefineBudgetRevision[i].RevisionId;
                                for (int ib = 0; ib < lstBudgetDetails.Count; ib++)
                                {
                                    sSql = string.Format(@"update mCore_Budget_Details set iBudgetType={0} ,iAccountId={1},iProductId={2}
                                            ,iTag1={3},iTag2={4},iTag3={5},fQuantity={6},fValue={7} where iBudgetDetailId={8} and iRevisionId={9} ", lstBudgetDetails[ib].BudgetType, lstBudgetDetails[ib].AccountId, lstBudgetDetails[ib].ProductId, lstBudgetDetails[ib].Tag1, lstBudgetDetails[ib].Tag2, lstBudgetDetails[ib].Tag3, lstBudgetDetails[ib].Quantity, lstBudgetDetails[ib].Value, lstBudgetDetails[ib].BudgetDetailId, RevisionId);
                                    cmd = m_objDB.GetSqlStringCommand(sSql);
                                    m_objDB.ExecuteNonQuery(cmd, m_Trans);
                                }
                            }

                            //save authorization
                            if (IsAuthSend | IsConfirm)
                            {
                                if (IsAuthSend)
                                {
                                    bResult = SaveDefineBudgetAuthorization(iCompanyId, objDefineBudget, ref strErrorMsg);
                                }
                                else if (IsConfirm)
                                {
                                    bResult = SaveDefineBudgetConfirmation(iCompanyId, objDefineBudget, ref strErrorMsg);
                                }

                                if (bResult && strErrorMsg.Length == 0)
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
                            else if (strErrorMsg.Length == 0)
                            {
                                m_Trans.Commit();
                                return true;
                            }
                        }
                    }
                }
                // Reached when no branch returned, for example when the plan has no revisions;
                // nothing was inserted, and true is returned without a commit.
                return true;
            }
            catch (Exception Ex)
            {
                // Any exception becomes the returned error text, which the finally block also
                // writes into the log.
                strErrorMsg = Ex.Message;
                // Rollback is attempted only while the transaction object exists and still reports
                // a connection.
                if (m_Trans != null && m_Trans.Connection != null)
                    m_Trans.Rollback();
                return false;
            }
            finally
            {
                // Runs after every exit from the try block, including the early returns, and turns
                // the opening Error entry into a Save action for the final BudgetId.
                objSecurityLog.ActionType = AuditActionType.Save;
                objSecurityLog.RecordId = objDefineBudget.BudgetId;
                // The log records the error text when there is one, so failed saves are still
                // logged as Save actions with their message.
                objSecurityLog.StringVal = (strErrorMsg.Length > 0 ? strErrorMsg : "Define Budget Saved");
                objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogReferenceNo,m_objCalType);
            }

        }

        /// <summary>
        /// Method to check same row of budget for same sate
        /// </summary>
        /// <param name="lstPlanWiseRowCombination"></param>
        /// <param name="objRow"></param>
        /// <param name="BudgetId"></param>
        /// <param name="PlanName"></param>
        /// <returns></returns>
        bool CheckSamePlanWiseCombination(List<IdNamePair> lstPlanWiseRowCombination, BudgetDetails objRow, int BudgetId,ref string PlanName)
        {
            // Any exception while comparing is swallowed and reported as "no match".
            try
            {
                for (int i = 0; i < lstPlanWiseRowCombination.Count; i++)
                {
                    IdNamePair Data = lstPlanWiseRowCombination[i];
                    if (Data.Tag != null && Data.Tag is List<BudgetDetails>)
                    {
                        List<BudgetDetails> lstBdgtDetails = Data.Tag as List<BudgetDetails>;
                        // Builds a comma-joined key from account, product and three tags; for
                        // example account 5, product 7 and tags 1, 0, 0 give "5,7,1,0,0".
                        // Quantity, value and budget type are not part of the key.
                        string strRowData = string.Join(",",objRow.AccountId, objRow.ProductId, objRow.Tag1, objRow.Tag2, objRow.Tag3);
                        if(lstBdgtDetails?.Count>0)
                        {
                            // Each stored row of the other plan is turned into the same key and
                            // compared as text, so rows differing only in amounts still count as
                            // the same combination.
                            int iCount= lstBdgtDetails.Where(s => string.Join(",", s.AccountId, s.ProductId, s.Tag1, s.Tag2, s.Tag3) == strRowData).Count();
                            if(iCount>0)
                            {
                                // The first matching plan wins; its name goes back through the ref
                                // parameter for the error message, and the remaining plans are not
                                // checked.
                                PlanName = Data.Name;
                                return true;
                                
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method to check Budget row if same row exists having same dates...... mainly for your dates...
        /// </summary>
        /// <param name="lstBudgetData"></param>
        /// <param name="ProductId"></param>
        /// <param name="AccountId"></param>
        /// <param name="Tag1Id"></param>
        /// <param name="Tag2Id"></param>
        /// <param name="Tag3Id"></param>
        /// <returns></returns>
        string CheckBudgetRowForSameDates(List<IdNamePair> lstBudgetData, int ProductId,int AccountId, int Tag1Id, int Tag2Id, int Tag3Id)
        {
            // Runs one query per overlapping plan, stopping at the first plan that holds the row;
            // an empty list returns an empty string.
            DbCommand cmd = null;
            string sSql = string.Empty;
            string strModuleName = string.Empty;

            //To find if same combination exists in the selected dates
            for (int j = 0; j < lstBudgetData.Count; j++)
            {
                // Searches all revisions of the plan, unlike the exact-date check, which looks
                // only at the latest revision.
                sSql = string.Format(@"select B.sPlanName  from mCore_Budget_Details D with (readuncommitted)
                                    join mCore_Budget_Revisions R on R.iRevisionId=D.iRevisionId
                                    join mCore_Budget B on B.iBudgetId=R.iBudgetId
                                    where B.iBudgetId={0} and  iProductId={1} and iAccountId={2} and iTag1={3} and iTag2={4} and iTag3={5}", lstBudgetData[j].ID, ProductId, AccountId, Tag1Id, Tag2Id, Tag3Id);

                cmd = m_objDB.GetSqlStringCommand(sSql);
                // ExecuteScalar gives null when no row matches; Convert.ToString turns that into
                // an empty string, so the length test below separates a match from no match.
                strModuleName = Convert.ToString(m_objDB.ExecuteScalar(cmd));

                if (strModuleName.Length>0)
                {
                    // The name from the passed list is returned rather than the queried value,
                    // keeping the plan name as read by the overlap query.
                    strModuleName = lstBudgetData[j].Name;
                    break;
                }
            }
            

            return strModuleName;
        }


        /// <summary>
        /// Method to get rows of plans for combination check
        /// </summary>
        /// <param name="BudgetIds"></param>
        /// <returns></returns>
        List<IdNamePair> GetPlanWiseCombinations(List<int> BudgetIds)
        {
            // Any failure while loading returns null instead of a partial list; callers guard with
            // "?.Count > 0".
            try
            {
                List<IdNamePair> lstAllBudgetRows = new List<IdNamePair>();
                IdNamePair PlanData = null;
                BudgetDetails objBudgetDetails = null;
                List<BudgetDetails> lstBdgtDetails = null;
                string strSql = string.Empty;
                DbCommand cmd = null;
                IDataReader dr = null;
                // One query per plan id, each loading only the rows needed for the combination
                // key.
                for (int i = 0; i < BudgetIds.Count; i++)
                {
                    PlanData = new IdNamePair();
                    PlanData.ID = BudgetIds[i];
                    lstBdgtDetails = new List<BudgetDetails>();

                    // The inner select keeps only the highest iRevisionId for the plan, so only
                    // the latest revision's rows are compared.
                    strSql = string.Format(@"select B.sPlanName,D.iAccountId,D.iProductId,D.iTag1,D.iTag2,d.iTag3 from mCore_Budget B with (readuncommitted)
                                join  (select MAX(iRevisionId) iRevisionId,iBudgetId from mCore_Budget_Revisions where iBudgetId={0}  group by iBudgetId   )R on R.iBudgetId=B.iBudgetId
								join mCore_Budget_Details D on D.iRevisionId=R.iRevisionId
								where B.iBudgetId={1} ", BudgetIds[i], BudgetIds[i]);

                    cmd = m_objDB.GetSqlStringCommand(strSql);
                    dr = m_objDB.ExecuteReader(cmd);

                    while (dr.Read())
                    {
                        objBudgetDetails = new BudgetDetails();
                        // The plan name is read from the detail rows, so a plan whose latest
                        // revision has no details keeps a null Name and an empty row list.
                        PlanData.Name = Convert.ToString(dr["sPlanName"]);
                        objBudgetDetails.AccountId = Convert.ToInt32(dr["iAccountId"]);
                        objBudgetDetails.ProductId = Convert.ToInt32(dr["iProductId"]);
                        objBudgetDetails.Tag1 = Convert.ToInt32(dr["iTag1"]);
                        objBudgetDetails.Tag2 = Convert.ToInt32(dr["iTag2"]);
                        objBudgetDetails.Tag3 = Convert.ToInt32(dr["iTag3"]);
                        lstBdgtDetails.Add(objBudgetDetails);
                    }

                    dr.Close();
                    // The rows travel in the untyped Tag field; CheckSamePlanWiseCombination
                    // checks that Tag is a List<BudgetDetails> before reading it.
                    PlanData.Tag = lstBdgtDetails;

                    lstAllBudgetRows.Add(PlanData);
                }
                return lstAllBudgetRows;

            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Method to get Budget Ids of same dates
        /// </summary>
        /// <param name="objDefineBudget"></param>
        /// <returns></returns>
        List<int> GetBudgetIdsOnSameDate(DefineBudget objDefineBudget)
        {
            DbCommand cmd = null;
            List<int> lstPlans = new List<int>();
            // Only an exact match on both ValidFrom and ValidTo counts here; for a new plan of
            // 100..200, a plan of 100..199 is not returned and is left to the overlap query
            // instead.
            string sSql = string.Format(@"select iBudgetId  from mCore_Budget with (readuncommitted) where iValidFrom={0} and iValidTo={1}", objDefineBudget.ValidFrom, objDefineBudget.ValidTo);

            cmd = m_objDB.GetSqlStringCommand(sSql);
            IDataReader dr = m_objDB.ExecuteReader(cmd);
            while (dr.Read())
            {
                // The plan's own id is skipped so an existing plan is not compared with itself;
                // for a new plan BudgetId is still 0.
                if (objDefineBudget.BudgetId!=Convert.ToInt32(dr["iBudgetId"]))
                {
                    lstPlans.Add(Convert.ToInt32(dr["iBudgetId"]));
                }
            }
            dr.Close();

            return lstPlans;
        }

        /// <summary>
        /// Method to check Plan Name on save
        /// </summary>
        /// <param name="PlanName"></param>
        /// <returns></returns>
        bool IsSamePlanNameExists(string PlanName)
        {
            DbCommand cmd = null;
            // Both sides are lower-cased, so the match ignores letter case; trimming is left to
            // the caller.
            string sSql = @"select iBudgetId  from mCore_Budget with (readuncommitted) where lower(sPlanName)=@Param0";
            cmd = m_objDB.GetSqlStringCommand(sSql);
            m_objDB.AddInParameter(cmd, "@Param0", System.Data.DbType.String, PlanName.ToLower());
            // ExecuteScalar returns the first matching iBudgetId, and Convert.ToInt32 turns a
            // missing row into 0, so only a match with an id above zero counts as existing.
            int iCount = Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
            if(iCount>0)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}

/*
 * Works out, after a user acts on budget details, which pending authorization stages now pass,
 * records each stage's verdict, and then either moves approval to the next level or sets the
 * detail's final authorization status. UpdateAuthorizationDetailsStatus drives this flow. It reads
 * stage rows with their approval counts and writes each verdict through
 * UpdateAuthorizationStageStatus. It then uses CheckCanGoToNextLevel, DoesNextLevelExists and
 * CheckNextLevelAlreadyInserted to choose the branch. The other helpers look up a user's current
 * node and level, the recipients of a level, and the creator of a revision. All of them share
 * m_objDB, which only UpdateAuthorizationDetailsStatus and GetAuthorizationIdBySequenceNo create
 * when it is null, and they read class fields such as bBudgetType and iBudgetAuthId to pick plan
 * or revise tables and the revision.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using System.Data;
using Focus.CoreTransaction.DataStructs;
using Budgets = Focus.TranSettings.DataStructs.Budgets;
using Focus.CoreMasters.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        /// <summary>
        /// This functtion to Update the Authorization  Details Status from 0 to 1 of User 
        /// If Authorization Status,Authorized user can move keeping the status in Unposted
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="Trans"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strError"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="strTemplateMessage"></param>
        /// <param name="objBudgetAuth"></param>
        private void UpdateAuthorizationDetailsStatus(int iUserId, ref System.Data.Common.DbTransaction Trans, ref int iErrorNo, ref string strError, int iCompanyId, string strTemplateMessage, int iTypeId, BudgetAuth objBudgetAuth)
        {
            try
            {
                // The screen type is saved before the loop because objBudgetAuth is replaced by
                // new objects inside it, and each replacement copies this saved value back into
                // ScreenType.
                ReviseBudgetType eReviseBudgetType = new ReviseBudgetType();
                eReviseBudgetType = objBudgetAuth.ScreenType;
                List<Focus.Masters.DataStructs.AutorizedCount> AutorizList = new List<Focus.Masters.DataStructs.AutorizedCount>();
                Focus.Masters.DataStructs.AutorizedCount objAutorized = null;
                string strQuery = string.Empty;
                // A false bBudgetType selects the plan-budget tables. Only when it is true does
                // iTypeId choose between the two revise-budget queries.
                if (!bBudgetType)
                {
                    // Plan-budget branch. It returns one row per stage and detail, limited to
                    // stages still at iStatus 0, the revision in iBudgetAuthId, the details listed
                    // in strSeqNos, active authorizations, and budget rows whose iStatus is null
                    // or 0. AuthorisedCount sums the group's joined rows whose user status is 1,
                    // and TotalCount counts every joined row. Both come from the same rows, so
                    // their ratio is what the rules below test.
                    strQuery = string.Format(@"Select tCore_BudgetAuth.iAuthId, sum(case tCore_BudgetAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_BudgetAuth.iDetailId,
                                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,iAuthorizationMode, 
                                                    iKeepUnpostedFinalStatus
                                                from tCore_BudgetAuth with (ReadUncommitted)
                                                    inner join mCore_Budget_Details  Budget with (ReadUncommitted) on Budget.iRevisionId=tCore_BudgetAuth.iRevisonReviseId 
		                                            and isnull(Budget.iStatus,0)=0
                                                    inner join tCore_BudgetAuthUser with (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_BudgetAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId
                                                where tCore_BudgetAuth.iStatus =0 and bBudgetTypeId={0} and tCore_BudgetAuth.iRevisonReviseId = {2} and tCore_BudgetAuth.iDetailId in ({3}) and mCore_Authorization_0.bActive=1 
                                                group by tCore_BudgetAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,
                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_BudgetAuth.iDetailId
                                ", (!bBudgetType ? 0 : 1), iUserId, iBudgetAuthId, strSeqNos);

                }
                else if (iTypeId == Convert.ToInt32(Budgets.ReviseBudget))
                {
                    // Revise-budget screen. Details come from mCore_ReviseBudget_Details matched
                    // on iReviseId and limited to iMainBudgetConfirmId 0. The detail id is
                    // Budget.iReviseDetailId, aliased as iDetailId, in both the filter and the
                    // grouping, so strSeqNos is matched against revise detail ids rather than
                    // tCore_BudgetAuth.iDetailId.
                    strQuery = string.Format(@"Select tCore_BudgetAuth.iAuthId, sum(case tCore_BudgetAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,Budget.iReviseDetailId iDetailId,
                                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,iAuthorizationMode, 
                                                    iKeepUnpostedFinalStatus
                                                from tCore_BudgetAuth with (ReadUncommitted)
                                                    inner join mCore_ReviseBudget_Details  Budget with (ReadUncommitted) on Budget.iReviseId=tCore_BudgetAuth.iRevisonReviseId 
		                                            and isnull(Budget.iStatus,0)=0 and Budget.iMainBudgetConfirmId = 0
                                                    inner join tCore_BudgetAuthUser with (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_BudgetAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId
                                                where tCore_BudgetAuth.iStatus =0 and bBudgetTypeId={0} and tCore_BudgetAuth.iRevisonReviseId = {2} and Budget.iReviseDetailId in ({3}) and mCore_Authorization_0.bActive=1 
                                                group by tCore_BudgetAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,
                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,Budget.iReviseDetailId
                                ", (!bBudgetType ? 0 : 1), iUserId, iBudgetAuthId, strSeqNos);
                }
                else
                {
                    // Any other call with bBudgetType true uses the revise details table without
                    // the iMainBudgetConfirmId filter, and filters and groups by
                    // tCore_BudgetAuth.iDetailId as the plan branch does.
                    strQuery = string.Format(@"Select tCore_BudgetAuth.iAuthId, sum(case tCore_BudgetAuthUser.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_BudgetAuth.iDetailId,
                                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,iAuthorizationMode, 
                                                    iKeepUnpostedFinalStatus
                                                from tCore_BudgetAuth with (ReadUncommitted)
                                                    inner join mCore_ReviseBudget_Details  Budget with (ReadUncommitted) on Budget.iReviseId=tCore_BudgetAuth.iRevisonReviseId 
		                                            and isnull(Budget.iStatus,0)=0
                                                    inner join tCore_BudgetAuthUser with (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                                    inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_BudgetAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                    inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId
                                                where tCore_BudgetAuth.iStatus =0 and bBudgetTypeId={0} and tCore_BudgetAuth.iRevisonReviseId = {2} and tCore_BudgetAuth.iDetailId in ({3}) and mCore_Authorization_0.bActive=1 
                                                group by tCore_BudgetAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_BudgetAuth.iRevisonReviseId,tCore_BudgetAuth.iAuthNodeId,
                                                        iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_BudgetAuth.iDetailId
                                ", (!bBudgetType ? 0 : 1), iUserId, iBudgetAuthId, strSeqNos);
                }

                IDataReader objReader = null;
                if (m_objDB == null)
                {
                    // The database is obtained for iCompanyId only when none is set.
                    // CheckCanGoToNextLevel, DoesNextLevelExists, CheckNextLevelAlreadyInserted
                    // and UpdateAuthorizationStageStatus use m_objDB without this check, so they
                    // rely on it being set first.
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                // A CommandTimeout of 0 lets the command run with no time limit. Every command in
                // this file uses the same setting.
                dbCmd.CommandTimeout = 0;
                // Reads run without Trans, while the writes below go through it. The
                // ReadUncommitted hints let later reads, such as the level check, see stage
                // statuses written through Trans that are not yet committed.
                objReader = m_objDB.ExecuteReader(dbCmd);
                while (objReader.Read())
                {
                    // Each row becomes one AutorizedCount. Values go through ToString and Convert,
                    // so a null in any of these columns throws and lands in the catch below.
                    objAutorized = new Focus.Masters.DataStructs.AutorizedCount();
                    objAutorized.iAuthId = Convert.ToInt32(objReader["iAuthId"].ToString());
                    objAutorized.iAuthorisedCount = Convert.ToInt32(objReader["AuthorisedCount"].ToString());
                    objAutorized.iTotalCount = Convert.ToInt32(objReader["TotalCount"].ToString());
                    objAutorized.iUserSelectionTypeId = Convert.ToInt32(objReader["iUserSelectionTypeId"].ToString());
                    objAutorized.fPercentage = Convert.ToDecimal(objReader["fPercentage"].ToString());
                    // iMasterId carries the revision id and iSequenceNo the detail id. Both are
                    // used later to build BudgetAuth objects and to scope the level checks.
                    objAutorized.iMasterId = Convert.ToInt32(objReader["iRevisonReviseId"].ToString());
                    objAutorized.iAuthNodeId = Convert.ToInt32(objReader["iAuthNodeId"].ToString());
                    objAutorized.iAuthorizationMode = Convert.ToInt32(objReader["iAuthorizationMode"].ToString());
                    objAutorized.iKeepUnpostedFinalStatus = Convert.ToInt32(objReader["iKeepUnpostedFinalStatus"].ToString());
                    objAutorized.iSequenceNo = Convert.ToInt32(objReader["iDetailId"]);
                    // iUserId is the acting user, stamped on every row. It is later passed to
                    // UpdateAlertStatus as the row's user.
                    objAutorized.iUserId = iUserId;
                    AutorizList.Add(objAutorized);
                }
                objReader.Close();
                if (AutorizList != null && AutorizList.Count > 0)
                {
                    byte btStatus = 0;
                    for (int i = 0; i < AutorizList.Count; i++)
                    {
                        // btStatus is reset to 0 for each stage. A selection type other than 0 to
                        // 3 matches no case and leaves it at 0, even in authorization mode 1.
                        btStatus = 0;
                        switch (AutorizList[i].iUserSelectionTypeId)
                        {
                            // Type 0 passes when any joined user row has status 1. In every case,
                            // authorization mode 1 passes the stage regardless of counts.
                            case 0:
                                if (AutorizList[i].iAuthorisedCount > 0 || AutorizList[i].iAuthorizationMode == 1)
                                { btStatus = 1; }
                                break;
                            // Type 1 passes only when all joined rows are approved. For example,
                            // AuthorisedCount 4 of TotalCount 4 passes, while 3 of 4 does not.
                            case 1:
                                if (AutorizList[i].iAuthorisedCount == AutorizList[i].iTotalCount || AutorizList[i].iAuthorizationMode == 1)
                                { btStatus = 1; }
                                break;
                            case 2:
                                // Type 2 overwrites the stored percentage with 50 and requires
                                // strictly more than that. 2 of 4 is exactly 50 and fails, while 3
                                // of 4 is 75 and passes. TotalCount is at least 1 because each
                                // grouped row comes from at least one joined row, so the division
                                // never divides by zero.
                                AutorizList[i].fPercentage = Convert.ToDecimal(50);
                                if ((((Convert.ToDecimal(AutorizList[i].iAuthorisedCount) / Convert.ToDecimal(AutorizList[i].iTotalCount)) * 100) > AutorizList[i].fPercentage) || (AutorizList[i].iAuthorizationMode == 1))
                                { btStatus = 1; }
                                break;
                            case 3:
                                // Type 3 uses the stage's own fPercentage and also accepts
                                // equality. With fPercentage 50, 2 of 4 gives 50 and passes, while
                                // 1 of 4 gives 25 and fails.
                                if ((((Convert.ToDecimal(AutorizList[i].iAuthorisedCount) / Convert.ToDecimal(AutorizList[i].iTotalCount)) * 100) >= AutorizList[i].fPercentage) || AutorizList[i].iAuthorizationMode == 1)
                                { btStatus = 1; }
                                break;
                        }

                        // Every stage in the list gets its verdict of 0 or 1 written through
                        // Trans. UpdateAuthorizationStageStatus catches its own errors, so a
                        // failed write only fills strError and the loop carries on.
                        UpdateAuthorizationStageStatus(btStatus, AutorizList[i].iAuthId, ref Trans, ref strError, objBudgetAuth);

                        if (btStatus == 1)
                        {
                            // On a pass, Budget-module alerts for record objBudgetAuth.DetailId
                            // are set to status 2. Every user row still at status 0 on any stage
                            // of that detail is then set to 1 and stamped with today's date and
                            // the current time. Because objBudgetAuth is reassigned further down
                            // the loop, DetailId here is the earlier row's iSequenceNo once a
                            // previous row has replaced it.
                            strQuery = string.Format(@"update mCore_AlertDetails set iStatus = 2 from mCore_AlertDetails a  WITH (READUNCOMMITTED) join mCore_Alert b  WITH (READUNCOMMITTED) on a.iAlertId = b.iAlertId
                                                    where iModuleId = {1} and iRecordId = {0}

                                                      update tCore_BudgetAuthUser set iStatus = 1, iAuthDate = {3}, iAuthTime = {4} where iAuthId in (Select iAuthId from tCore_BudgetAuth where iDetailId = {0}) and iStatus = 0"
                                                      , objBudgetAuth.DetailId, Convert.ToInt32(ControlType.Budget), AutorizList[i].iAuthId, new Date().GetToday(m_objCalType).Value, Time.Now.Value);
                            m_objDB.ExecuteNonQuery(Trans, CommandType.Text, strQuery);

                        }
                        else
                        {
                            // A stage that did not pass leaves alerts open and instead goes to
                            // UpdateAlertStatus with the row's user, the call type and the row's
                            // detail id.
                            UpdateAlertStatus(ref strError, AutorizList[i].iUserId, iCompanyId, ref Trans, iTypeId, AutorizList[i].iSequenceNo, iUserId);
                        }

                        // Mode 1 skips the level checks and sets the detail's final status at once
                        // through AuthorizeBudgetStatus. For selection types 0 to 3, btStatus is 1
                        // here, and bChkAuth is set to true.
                        if (AutorizList[i].iAuthorizationMode == 1)
                        {
                            // The BudgetAuth passed on is built from this row's revision and
                            // detail ids, not the caller's object, and carries the saved screen
                            // type.
                            objBudgetAuth = new BudgetAuth();
                            objBudgetAuth.BudgetType = bBudgetType;
                            objBudgetAuth.RevisonReviseId = AutorizList[i].iMasterId;
                            objBudgetAuth.DetailId = AutorizList[i].iSequenceNo;
                            objBudgetAuth.Status = btStatus;
                            objBudgetAuth.ScreenType = eReviseBudgetType;
                            AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                            bChkAuth = true;
                        }
                        else if ((btStatus == 1) && AutorizList[i].iAuthorizationMode == 0)
                        {
                            // bLastRow becomes true only when the last row of the list reaches
                            // this branch. Earlier rows leave the field unchanged.
                            if (i == AutorizList.Count - 1)
                            { bLastRow = true; }
                            // A mode-0 stage that passed moves on only when its whole level is
                            // satisfied. If the level is not satisfied, or the check fails and
                            // returns false, the budget detail stays pending until the level's
                            // other stages are approved.
                            if (CheckCanGoToNextLevel(AutorizList[i].iAuthNodeId, AutorizList[i].iMasterId, AutorizList[i].iSequenceNo, ref strError))
                            {
                                // If the node's authorization has a level one higher, approval
                                // moves on. Otherwise this was the last level and the detail gets
                                // its final status. A failed DoesNextLevelExists query returns
                                // false and so also takes the final-status branch.
                                if (DoesNextLevelExists(AutorizList[i].iAuthNodeId, ref strError))
                                {
                                    objBudgetAuth = new BudgetAuth();
                                    objBudgetAuth.BudgetType = bBudgetType;
                                    objBudgetAuth.RevisonReviseId = AutorizList[i].iMasterId;
                                    objBudgetAuth.DetailId = AutorizList[i].iSequenceNo;
                                    objBudgetAuth.ScreenType = eReviseBudgetType;
                                    // GetBudgetAuthorization is skipped when stage rows already
                                    // exist at the next level for this revision, budget type and
                                    // detail. As a result, two passing stages of one level lead to
                                    // at most one call once the first call's rows are visible.
                                    if (!CheckNextLevelAlreadyInserted(AutorizList[i].iAuthNodeId, objBudgetAuth, ref strError))
                                    {

                                        // GetBudgetAuthorization gets the new BudgetAuth, which
                                        // has no Status set, together with the template message
                                        // and the call type.
                                        GetBudgetAuthorization(iCompanyId, objBudgetAuth, ref Trans, ref iErrorNo,
                                            ref strError, strTemplateMessage, iTypeId);
                                    }
                                }
                                else
                                {
                                    // The last level has passed, so a final status of 1 is written
                                    // through AuthorizeBudgetStatus and bChkAuth is set, just as
                                    // in the mode 1 branch.
                                    objBudgetAuth = new BudgetAuth();
                                    objBudgetAuth.BudgetType = bBudgetType;
                                    objBudgetAuth.RevisonReviseId = AutorizList[i].iMasterId;
                                    objBudgetAuth.DetailId = AutorizList[i].iSequenceNo;
                                    objBudgetAuth.Status = btStatus;
                                    objBudgetAuth.ScreenType = eReviseBudgetType;
                                    AuthorizeBudgetStatus(iCompanyId, objBudgetAuth, ref Trans, ref strError);
                                    bChkAuth = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is copied into strError before rethrowing, so the caller receives
                // both the exception and its text.
                strError = ex.Message;
                throw;
            }

        }

        /// <summary>
        /// To Update the Authorization Stage Status
        /// </summary>
        /// <param name="iStatus"></param>
        /// <param name="iAuthId"></param>
        /// <param name="Trans"></param>
        /// <param name="strError"></param>
        /// <param name="objBudgetAuth"></param>
        private void UpdateAuthorizationStageStatus(int iStatus, int iAuthId, ref System.Data.Common.DbTransaction Trans, ref string strError, BudgetAuth objBudgetAuth)
        {
            try
            {
                string strQuery = string.Empty;
                System.Data.Common.DbCommand dbCmd = null;
                // Sets the stage row's iStatus to the verdict. Callers pass the byte verdict 0 or
                // 1, which widens to int.
                strQuery = string.Format(" update tCore_BudgetAuth set iStatus={0} where iAuthId={1}", iStatus, iAuthId);
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                // Runs on Trans, so the status change commits or rolls back together with the rest
                // of the caller's authorization writes.
                m_objDB.ExecuteNonQuery(dbCmd, Trans);
            }
            catch (Exception ex)
            {
                // Errors are kept in strError and not rethrown, so the caller goes on to the level
                // checks whether or not the update succeeded.
                strError = ex.Message;
            }
        }

        /// <summary>
        /// To check if the Current Level Authorization has completed to go to the next level 
        /// </summary>
        /// <param name="iAuthorizationDetailId"></param>
        /// <param name="iPriceBookId"></param>
        /// <param name="strError"></param>
        /// <returns>True if  all the users in the level hae completed</returns>
        private bool CheckCanGoToNextLevel(int iAuthorizationDetailId, int iPriceBookId, int iSequenceNo, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                // The plan and revise queries differ only in the budget details table joined in to
                // require a detail row with iStatus null or 0 for the revision.
                if (!bBudgetType)
                {
                    // Gathers every stage row of this revision and detail whose node is at the
                    // same level of the same authorization as the given node. iPriceBookId is
                    // matched against iRevisonReviseId. A bAllinLevel of 0 needs any one passed
                    // stage; any other value needs all of them. With three stage rows of which two
                    // passed, the first rule gives 1 and the second gives 0.
                    strQuery = string.Format(@"Select case bAllinLevel when 0 then 
	                                                case when sum(case tCore_BudgetAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
	                                                else 
	                                                case when sum(case tCore_BudgetAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                            from tCore_BudgetAuth with (ReadUncommitted)
                                            inner join mCore_Budget_Details  Budget with (ReadUncommitted) on Budget.iRevisionId=tCore_BudgetAuth.iRevisonReviseId and isnull(Budget.iStatus,0)=0
                                            inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_BudgetAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                            where tCore_BudgetAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                            (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                            mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                            ) and tCore_BudgetAuth.iRevisonReviseId = {1} and tCore_BudgetAuth.iDetailId = {2}
                                            group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);

                }
                else
                {
                    strQuery = string.Format(@"Select case bAllinLevel when 0 then 
	                                                case when sum(case tCore_BudgetAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
	                                                else 
	                                                case when sum(case tCore_BudgetAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                            from tCore_BudgetAuth with (ReadUncommitted)
                                            inner join mCore_ReviseBudget_Details  Budget with (ReadUncommitted) on Budget.iReviseId=tCore_BudgetAuth.iRevisonReviseId and isnull(Budget.iStatus,0)=0
                                            inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_BudgetAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                            inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                            where tCore_BudgetAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                            (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                            mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                            ) and tCore_BudgetAuth.iRevisonReviseId = {1} and tCore_BudgetAuth.iDetailId = {2}
                                            group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, iSequenceNo);
                }

                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                // The scalar is 1 or 0. With no matching rows, ExecuteScalar returns null and
                // Convert.ToBoolean turns that into false, so the level counts as unfinished. If
                // several bAllinLevel groups come back, only the first row read is used.
                return Convert.ToBoolean(m_objDB.ExecuteScalar(dbCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // A failed query also yields false, which leaves the detail at its current level
                // in the caller.
                return false;
            }
        }

        /// <summary>
        /// To Check Whether The Next Level Exists
        /// </summary>
        /// <param name="iAuthorizationDetailId"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private bool DoesNextLevelExists(int iAuthorizationDetailId, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                // Counts detail rows of the same authorization at the given node's iLevel plus
                // one. A node at level 2 of an authorization with levels 1 to 3 gives 1, and a
                // node at level 3 gives 0.
                strQuery = string.Format(@"Select case when count(*)>0 then 1 else 0 end  LevelExists from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                where iLevel=(
                                Select iLevel+1 from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                ", iAuthorizationDetailId);
                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                // For an unknown node, the inner select returns no level, so the count is 0 and
                // the result is false.
                return Convert.ToBoolean(m_objDB.ExecuteScalar(dbCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // Errors also give false, which the caller treats the same as having no next
                // level.
                return false;
            }
        }

        /// <summary>
        /// To Cehck Whether The Next Level Authrozation Records Already Exist In DB
        /// </summary>
        /// <param name="iAuthorizationDetailId"></param>
        /// <param name="objPBAuth"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private bool CheckNextLevelAlreadyInserted(int iAuthorizationDetailId, BudgetAuth objPBAuth, ref string strError)
        {
            try
            {
                string strQuery = string.Empty;
                // Looks in tCore_BudgetAuth for stage rows whose node sits one level above the
                // given node in the same authorization, for the BudgetAuth's revision, budget type
                // and detail. DetailId is placed in the IN list as a single value.
                strQuery = string.Format(@"Select iAuthorizationDetailId 
                                        from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                        inner join tCore_BudgetAuth with (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId
                                        where iLevel=(
                                        Select iLevel+1 from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 
                                                with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and tCore_BudgetAuth.iRevisonReviseId={2} and bBudgetTypeId={1} and tCore_BudgetAuth.iDetailId in ({3}) ", iAuthorizationDetailId, (!objPBAuth.BudgetType ? 0 : 1), objPBAuth.RevisonReviseId, objPBAuth.DetailId);
                System.Data.IDataReader objReader = null;
                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                objReader = m_objDB.ExecuteReader(dbCmd);
                string strAuthDetailId = string.Empty;
                bool bChkAddQot = false;
                // bChkAddQot turns true on the first row read. The method therefore returns true
                // when at least one next-level row exists and false when there are none.
                while (objReader.Read())
                {
                    if (bChkAddQot)
                    { strAuthDetailId += ","; }
                    strAuthDetailId += objReader["iAuthorizationDetailId"].ToString();
                    bChkAddQot = true;
                }
                objReader.Close();
                return bChkAddQot;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // A failed query returns false, which in the caller leads on to
                // GetBudgetAuthorization.
                return false;
            }
        }

        /// <summary>
        /// To Get the user Authorization id based on Sequence No and User Id and Status
        /// </summary>
        /// <param name="iSequenceNo"></param>
        /// <param name="strError"></param>
        private Focus.Masters.DataStructs.AuthorizationLevel GetAuthorizationIdBySequenceNo(int iSequenceNo, int iUserId, int iStatus, int iCompanyId, ref System.Data.Common.DbTransaction Trans, ref string strError, int iBudgetType)
        {
            try
            {
                string strQuery = string.Empty;
                string strQueryPart = string.Empty;
                // iBudgetType only picks the master table that supplies the owner through
                // iCreatedBy: revisions for a planned budget, revise records otherwise. The
                // bBudgetTypeId filter in the query comes from the bBudgetType field instead.
                if (iBudgetType == Convert.ToInt32(Budgets.PlannedBudget))
                {
                    strQueryPart = string.Format("inner join mCore_Budget_Revisions Mast  With (ReadUncommitted) on Mast.iRevisionId=tCore_BudgetAuth.iRevisonReviseId");
                }
                else
                {
                    strQueryPart = string.Format("inner join mCore_ReviseBudget Mast  With (ReadUncommitted) on Mast.iReviseId=tCore_BudgetAuth.iRevisonReviseId");
                }
                // MasterCommon is created for the company only to resolve the user's role id
                // below.
                Focus.Masters.BL.MasterCommon objCommon = new Focus.Masters.BL.MasterCommon(iCompanyId);
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strfAddOn = "";
                string strStatus = "";
                // iStatus expands into two lists. strStatus is applied to stage rows and strfAddOn
                // to user rows. For example, 2 matches stage statuses 2, 4 and 5 and user statuses
                // 2 and 4.
                if (iStatus == 1)
                {
                    strStatus = "1"; strfAddOn = "1";
                }
                else if (iStatus == 2)
                {
                    strStatus = "2,4,5"; strfAddOn = "2,4";
                }
                else if (iStatus == 3)
                {
                    strStatus = "3,6,7"; strfAddOn = "3";
                }
                // The role id is needed because a user row can name either a user or a role.
                int iUserRoleId = objCommon.GetRoleId(iUserId);
                strQuery = string.Empty;
                // Finds the node the user sits on for the iBudgetAuthId revision and the given
                // detail. A user row is compared with the user id when bRole is 0 and with the
                // user's role id otherwise.
                strQuery = string.Format(@"Select tCore_BudgetAuth.iAuthNodeId ,mCore_AuthorizationDetails_0.iLevel, Mast.iCreatedBy iOwner
                                            from
                                            tCore_BudgetAuth  With (ReadUncommitted) 
                                            inner join tCore_BudgetAuthUser  With (ReadUncommitted) on tCore_BudgetAuth.iAuthId=tCore_BudgetAuthUser.iAuthId
                                            inner join mCore_AuthorizationDetails_0  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_BudgetAuth.iAuthNodeId 
                                            {7}
                                            where tCore_BudgetAuth.iStatus  in ({6}) and bBudgetTypeId={0}
                                            and tCore_BudgetAuthUser.iStatus in ({5})
                                            and tCore_BudgetAuthUser.iRoleOrUserId = case when bRole = 0 then {3} else {2} end
                                            and tCore_BudgetAuth.iRevisonReviseId = {1} and tCore_BudgetAuth.iDetailId = {4}", (!bBudgetType ? 0 : 1), iBudgetAuthId, iUserRoleId, iUserId
                                                        , iSequenceNo, strfAddOn, strStatus, strQueryPart);
                System.Data.IDataReader objReader = null;
                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                objReader = m_objDB.ExecuteReader(dbCmd);
                Focus.Masters.DataStructs.AuthorizationLevel objAuthLevel = new Focus.Masters.DataStructs.AuthorizationLevel();
                // Each row overwrites the previous values, so when several rows match, the last
                // one read wins. With no rows, a default AuthorizationLevel is returned rather
                // than null.
                while (objReader.Read())
                {
                    objAuthLevel.iAuthId = Convert.ToInt32(objReader["iAuthNodeId"].ToString());
                    objAuthLevel.iLevel = Convert.ToInt32(objReader["iLevel"].ToString());
                    objAuthLevel.iOwner = Convert.ToInt32(objReader["iOwner"].ToString());
                }
                objReader.Close();
                return objAuthLevel;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // null is returned only when something throws, with the message left in strError.
                return null;
            }
        }

        /// <summary>
        /// Get the Level User Id
        /// </summary>
        /// <param name="objLevelType"></param>
        /// <param name="iAuthDetailId"></param>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        private List<IdNamePair> GetLevelUserIds(UserLevelTypes objLevelType, int iAuthDetailId, int iCurrentLevel, int iBudgetType)
        {
            System.Data.Common.DbCommand dbCmd = null;
            string strQuery = string.Empty;
            string strQueryPart = string.Empty;
            List<int> UserIdList = new List<int>();
            // Depending on the level type, the switch adds ids straight to UserIdList, sets a
            // level filter for the selection query, or does both.
            switch (objLevelType)
            {
                case UserLevelTypes.NONE:
                    // No recipients gives null rather than an empty list, and no query runs.
                    return (null);
                case UserLevelTypes.SELFLEVEL:
                    // At level 0 the creator of the revision is the recipient. Above level 0, the
                    // filter points at the level below the current one.
                    if (iCurrentLevel == 0)
                    {
                        UserIdList.Add(GetCreatedByUserId(iBudgetAuthId, iBudgetType));
                    }
                    else
                    {
                        strQueryPart = string.Format(" and iLevel = {0}", iCurrentLevel - 1);
                    }
                    break;

                case UserLevelTypes.PREVIOUSLEVEL:
                    // Covers every lower level plus the creator.
                    strQueryPart = string.Format(" and iLevel < {0}", iCurrentLevel);
                    UserIdList.Add(GetCreatedByUserId(iBudgetAuthId, iBudgetType));
                    break;
                case UserLevelTypes.SPECIFICLEVEL:
                    // m_iLevel is a class field, so it has to be set before this type is used.
                    strQueryPart = string.Format(" and iLevel = {0}", m_iLevel);
                    break;
                case UserLevelTypes.USERWHOCREATEDQUOTE:
                    // Creator only. No filter is set, so the selection and role queries are
                    // skipped.
                    UserIdList.Add(GetCreatedByUserId(iBudgetAuthId, iBudgetType));
                    break;
            }

            if (strQueryPart != string.Empty)
            {
                StringBuilder strBuilder = new StringBuilder("(");
                // Reads the user selections of node iAuthDetailId under the level filter. Rows
                // with flag 0 hold a user id; any other flag holds a role id, which is collected
                // for the role lookup.
                strQuery = string.Format(@"select iUserSelectionFlag, iUserOrRoleOrDesignationId from mCore_AuthorizationDetails_0 a With (ReadUncommitted) 
                                    join mCore_AuthorizationUserSelection_0 b With (ReadUncommitted) 
                                    on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                    where a.iAuthorizationDetailId = {0} 
                                    {1}", iAuthDetailId, strQueryPart);
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                System.Data.IDataReader objReader = m_objDB.ExecuteReader(dbCmd);
                while (objReader.Read())
                {
                    if (Convert.ToInt32(objReader[0]) == 0)
                    {
                        UserIdList.Add(Convert.ToInt32(objReader[1]));
                    }
                    else
                    {
                        strBuilder.Append(objReader[1].ToString() + ",");
                    }
                }
                // The trailing comma becomes the closing bracket, so ids 4 and 7 build (4,7, which
                // turns into (4,7). When no role rows were read, the text stays (, and the role
                // query below is skipped.
                if (strBuilder.ToString() != "(")
                {
                    strBuilder.Replace(',', ')', strBuilder.Length - 1, 1);
                }
                if (objReader != null && objReader.IsClosed != true)
                {
                    objReader.Close();
                }

                if (strBuilder.ToString() != "(")
                {
                    // Adds every user who holds one of the collected roles in rows with iYearId 0.
                    strQuery = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                        where iYearId = 0 AND iERPRole in {0}", strBuilder.ToString());
                    dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                    dbCmd.CommandTimeout = 0;
                    objReader = m_objDB.ExecuteReader(dbCmd);
                    while (objReader.Read())
                    {
                        UserIdList.Add(Convert.ToInt32(objReader[0]));
                    }
                    if (objReader != null && objReader.IsClosed != true)
                    {
                        objReader.Close();
                    }
                }
            }
            // All ids are joined into one comma list. Duplicates do no harm because IN returns
            // each mSec_Users row at most once.
            string strUserIds = "";
            for (int i = 0; i < UserIdList.Count; i++)
            {
                if (i > 0)
                {
                    strUserIds += ",";
                }
                strUserIds += UserIdList[i].ToString();
            }
            // Email and user name come back as empty strings instead of null.
            strQuery = string.Format(@"select isnull(sEmail, '') sEmail, iUserId,isnull(sUserName, '') sUserName from mSec_Users With (ReadUncommitted) 
                                        where iUserId in ({0}) ", strUserIds);
            dbCmd = m_objDB.GetSqlStringCommand(strQuery);
            dbCmd.CommandTimeout = 0;
            System.Data.IDataReader objSecondReader = m_objDB.ExecuteReader(dbCmd);
            List<IdNamePair> idNamePairList = new List<IdNamePair>();
            while (objSecondReader.Read())
            {
                IdNamePair idNamePair = new IdNamePair();
                // ID is the user id, Name holds the email and Tag holds the user name. The cast
                // requires iUserId to be read as an int.
                idNamePair.ID = (int)objSecondReader[1];
                idNamePair.Name = objSecondReader[0].ToString();
                idNamePair.Tag = objSecondReader[2].ToString();
                idNamePairList.Add(idNamePair);
            }
            if (objSecondReader != null || objSecondReader.IsClosed != true)
            {
                objSecondReader.Close();
            }
            return idNamePairList;
        }

        /// <summary>
        /// Get The Created By User Id for the Budget Revision
        /// </summary>
        /// <param name="iRevisionId"></param>
        /// <param name="iType"></param>
        /// <returns></returns>
        private int GetCreatedByUserId(int iRevisionId, int iType)
        {
            try
            {
                string strQuery = string.Empty;
                // iType picks plan revisions or revise records, both keyed by the id passed in.
                if (iType == Convert.ToInt32(Budgets.PlannedBudget))
                {
                    strQuery = string.Format(@"Select iCreatedBy from mCore_Budget_Revisions With (ReadUncommitted)  where iRevisionId = {0}
                                ", iRevisionId);
                }
                else
                {
                    strQuery = string.Format(@"Select iCreatedBy from mCore_ReviseBudget With (ReadUncommitted)  where iReviseId = {0}
                                ", iRevisionId);
                }

                System.Data.Common.DbCommand dbCmd = null;
                dbCmd = m_objDB.GetSqlStringCommand(strQuery);
                dbCmd.CommandTimeout = 0;
                // A missing record makes ExecuteScalar return null, which Convert.ToInt32 turns
                // into 0.
                return Convert.ToInt32(m_objDB.ExecuteScalar(dbCmd));
            }
            catch (Exception)
            {
                // Any error also returns 0, so GetLevelUserIds then adds 0 to its id list as the
                // creator.
                return 0;
            }
        }
    }
}

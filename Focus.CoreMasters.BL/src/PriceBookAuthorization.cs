/*
 * Drives the approval workflow for a price book. It reads the open approval stages and their
 * approvers, decides for each stage whether enough approvers have authorised, writes the stage
 * status, and then either sets the price book's final status or opens the next level. The methods
 * share members of the partial class: m_objDB, bPBAuthType, iPriceBookAuthId, strAuthPBTableName,
 * strSeqNos and m_PriceBookName. Only UpdateAuthorizationDetailsStatus and
 * GetAuthorizationIdBySequenceNo create m_objDB when it is missing. Every write goes through the
 * caller's transaction Trans, while every read runs as a separate command with ReadUncommitted
 * hints. Most check helpers store the error in strError and return false, null or 0 instead of
 * throwing, so a failed check looks the same as a negative answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;


namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// Evaluates every open stage of the current price book for the sequence numbers in
        /// strSeqNos and writes each stage's result. For each stage it also clears the alert for
        /// each approver row, and then finalises the price book, opens the next level, or does
        /// nothing further. It is the only method here that rethrows, so the caller sees the error
        /// and strError together.
        /// </summary>
        private void UpdateAuthorizationDetailsStatus(int iUserId, ref System.Data.Common.DbTransaction Trans, ref int iErrorNo, ref string strError, int iCompanyId)
        {
            try
            {
                List<AutorizedCount> objAuthorisedCount = new List<AutorizedCount>();
                PriceBookAuth objPBAuth; AutorizedCount objAuthorisationCount = null;

                string strCmd = string.Empty;
                // Returns one row per approver of each open stage (iStatus 0) whose authorisation
                // setup is active and whose price book row in strAuthPBTableName is not yet
                // authorised. Because the grouping includes iRoleOrUserId and bRole,
                // AuthorisedCount is normally 0 or 1 per row and TotalCount is at least 1, which
                // keeps the later divisions from dividing by zero. Placeholder {1} (iUserId) is
                // passed but not referenced in the text.
                strCmd = string.Format(@"Select tCore_PriceBookAuth.iAuthId, sum(case tCore_PriceBookAuthUsers.iStatus when 1 then 1 else 0 end) AuthorisedCount,tCore_PriceBookAuth.iSequenceNumber,
                                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_PriceBookAuth.iPriceBookId,tCore_PriceBookAuth.iAuthNodeId,iAuthorizationMode, iKeepUnpostedFinalStatus, 
                                                tCore_PriceBookAuthUsers.iRoleOrUserId, tCore_PriceBookAuthUsers.bRole
                                           from tCore_PriceBookAuth with (ReadUncommitted)
                                                inner join {2}  SelectedMasterName with (ReadUncommitted) on SelectedMasterName.iPriceBookId=tCore_PriceBookAuth.iPriceBookId and isnull(SelectedMasterName.iAuthStatus,0)=0
                                                inner join tCore_PriceBookAuthUsers with (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                                inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_PriceBookAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                                inner join mCore_Authorization_0 with (ReadUncommitted) on mCore_Authorization_0.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId
                                            where tCore_PriceBookAuth.iStatus =0 and bPriceBookTypeId={0} and tCore_PriceBookAuth.iPriceBookId = {3} and tCore_PriceBookAuth.iSequenceNumber in ({4}) and mCore_Authorization_0.bActive=1 
                                            group by tCore_PriceBookAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_PriceBookAuth.iPriceBookId,tCore_PriceBookAuth.iAuthNodeId,
                                             iAuthorizationMode,iKeepUnpostedFinalStatus,tCore_PriceBookAuth.iSequenceNumber, tCore_PriceBookAuthUsers.iRoleOrUserId, tCore_PriceBookAuthUsers.bRole
                                ", (int)bPBAuthType, iUserId, strAuthPBTableName, iPriceBookAuthId, strSeqNos);

                System.Data.IDataReader dr = null;

                // Connects lazily to the company's database, so this method can run before any
                // other method has set m_objDB.
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }

                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                // A CommandTimeout of 0 lets the command run without a time limit. Every command
                // in this class uses the same setting.
                cmd.CommandTimeout = 0;

                dr = m_objDB.ExecuteReader(cmd);


                // Loads all rows into memory and closes the reader before any update runs, so the
                // writes below never interleave with an open reader.
                while (dr.Read())
                {
                    objAuthorisationCount = new AutorizedCount();
                    objAuthorisationCount.iAuthId = Convert.ToInt32(dr["iAuthId"].ToString());
                    objAuthorisationCount.iAuthorisedCount = Convert.ToInt32(dr["AuthorisedCount"].ToString());
                    objAuthorisationCount.iTotalCount = Convert.ToInt32(dr["TotalCount"].ToString());
                    objAuthorisationCount.iUserSelectionTypeId = Convert.ToInt32(dr["iUserSelectionTypeId"].ToString());
                    objAuthorisationCount.fPercentage = Convert.ToDecimal(dr["fPercentage"].ToString());
                    objAuthorisationCount.iMasterId = Convert.ToInt32(dr["iPriceBookId"].ToString());
                    objAuthorisationCount.iAuthNodeId = Convert.ToInt32(dr["iAuthNodeId"].ToString());
                    objAuthorisationCount.iAuthorizationMode = Convert.ToInt32(dr["iAuthorizationMode"].ToString());
                    objAuthorisationCount.iKeepUnpostedFinalStatus = Convert.ToInt32(dr["iKeepUnpostedFinalStatus"].ToString());
                    objAuthorisationCount.iSequenceNo = Convert.ToInt32(dr["iSequenceNumber"]);
                    objAuthorisationCount.iUserId = Convert.ToInt32(dr["iRoleOrUserId"]);
                    objAuthorisationCount.bRole = Convert.ToBoolean(dr["bRole"]);
                    objAuthorisedCount.Add(objAuthorisationCount);

                }
                dr.Close();

                // Counts are summed per stage, so every row of a stage is judged on the same totals.
                foreach (IGrouping<int, AutorizedCount> objStage in objAuthorisedCount.GroupBy(p => p.iAuthId))
                {
                    // Example: a stage with three approver rows, one of which has authorised,
                    // gives iAuthorised = 1 and iTotal = 3 on each of its three rows. The switch
                    // below then reaches the same verdict for each of those rows.
                    int iAuthorised = objStage.Sum(p => p.iAuthorisedCount);
                    int iTotal = objStage.Sum(p => p.iTotalCount);
                    foreach (AutorizedCount objRow in objStage)
                    {
                        objRow.iAuthorisedCount = iAuthorised;
                        objRow.iTotalCount = iTotal;
                    }
                }

                if (objAuthorisedCount != null && objAuthorisedCount.Count > 0)
                {
                    int iStatus = 0;
                    for (int iCounter = 0; iCounter < objAuthorisedCount.Count; iCounter++)
                    {
                        iStatus = 0;
                        // Each selection type turns the summed counts into iStatus 1 (passed) or
                        // 0. Authorisation mode 1 passes every type regardless of the counts. A
                        // type outside 0 to 3 leaves iStatus at 0.
                        switch (objAuthorisedCount[iCounter].iUserSelectionTypeId)
                        {
                            case 0: //Any
                                // One authorisation is enough. For example, 1 of 3 passes and 0 of
                                // 3 does not.
                                if (objAuthorisedCount[iCounter].iAuthorisedCount > 0 || objAuthorisedCount[iCounter].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 1: //All
                                // Every approver row must have authorised. For example, 3 of 3
                                // passes and 2 of 3 does not.
                                if (objAuthorisedCount[iCounter].iAuthorisedCount == objAuthorisedCount[iCounter].iTotalCount || objAuthorisedCount[iCounter].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 2:
                                // This type ignores the stored percentage and needs strictly more
                                // than 50 percent. For example, 1 of 2 gives 50, which fails, and
                                // 2 of 3 gives about 66.7, which passes.
                                objAuthorisedCount[iCounter].fPercentage = 50;
                                if (((Convert.ToDecimal(objAuthorisedCount[iCounter].iAuthorisedCount) / Convert.ToDecimal(objAuthorisedCount[iCounter].iTotalCount)) * 100) > objAuthorisedCount[iCounter].fPercentage || objAuthorisedCount[iCounter].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 3:
                                // Compares against the stored fPercentage, inclusive. For example,
                                // with fPercentage 60, 2 of 3 gives about 66.67 and passes, and 1
                                // of 2 gives 50 and fails.
                                if (((Convert.ToDecimal(objAuthorisedCount[iCounter].iAuthorisedCount) / Convert.ToDecimal(objAuthorisedCount[iCounter].iTotalCount)) * 100) >= objAuthorisedCount[iCounter].fPercentage || objAuthorisedCount[iCounter].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;

                        }
                        // Runs once per approver row, so a stage with several rows gets the same
                        // status written several times. A failure here only sets strError and the
                        // loop carries on.
                        UpdateAuthorizationStageStatus(iStatus, objAuthorisedCount[iCounter].iAuthId, ref Trans, ref strError);

                        // Describes the price book and sequence for the alert, final-status and
                        // next-level helpers. Status and PricebookName are filled in only on the
                        // branches that need them.
                        objPBAuth = new PriceBookAuth();
                        objPBAuth.ePbType = bPBAuthType;
                        objPBAuth.PricebookId = objAuthorisedCount[iCounter].iMasterId;
                        objPBAuth.SequenceNo = objAuthorisedCount[iCounter].iSequenceNo;
                        // Called for every approver row, whether or not the stage passed, together
                        // with that row's user or role id and its bRole flag.
                        UpdateAlertStatus(ref strError, objPBAuth, objAuthorisedCount[iCounter].iUserId, iCompanyId, ref Trans, objAuthorisedCount[iCounter].bRole);

                        // In mode 1 the stage's own result is written as the price book's status
                        // at once, even when it is 0. Level checks and next levels are skipped. In
                        // mode 0 the else branch below moves on only when the stage passed and
                        // CheckCanGoToNextLevel agrees for the whole level.
                        if (objAuthorisedCount[iCounter].iAuthorizationMode == 1)
                        {
                            objPBAuth.Status = iStatus;
                            objPBAuth.PricebookName = m_PriceBookName;
                            AuthorizePricebookStatus(iCompanyId, objPBAuth, ref Trans, ref strError);
                        }
                        else if (iStatus == 1 && objAuthorisedCount[iCounter].iAuthorizationMode == 0 && CheckCanGoToNextLevel(objAuthorisedCount[iCounter].iAuthNodeId, objAuthorisedCount[iCounter].iMasterId, objAuthorisedCount[iCounter].iSequenceNo, ref strError))
                        {
                            // If the authorisation defines a higher level, the next level's stages
                            // are created only when no rows for them exist yet for this price book
                            // and sequence. If there is no higher level, this stage completed the
                            // last level and the price book gets its final status.
                            if (DoesNextLevelExists(objAuthorisedCount[iCounter].iAuthNodeId, ref strError))
                            {
                                objPBAuth.PricebookName = m_PriceBookName;
                                // When next-level rows already exist,
                                // CheckNextLevelAlreadyInserted updates them itself and returns
                                // true, so GetPricebookAuthorization is skipped and no duplicate
                                // rows are created.
                                if (!(CheckNextLevelAlreadyInserted(objAuthorisedCount[iCounter].iAuthNodeId, objPBAuth, ref strError, ref Trans)))
                                {
                                    GetPricebookAuthorization(iCompanyId, objPBAuth, ref Trans, ref iErrorNo, ref strError);
                                }
                            }
                            else
                            {
                                objPBAuth.Status = iStatus;
                                objPBAuth.PricebookName = m_PriceBookName;
                                AuthorizePricebookStatus(iCompanyId, objPBAuth, ref Trans, ref strError);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Records the message for callers that read strError, then rethrows with the
                // original stack trace.
                strError = Ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Writes the evaluated status onto a single stage row inside Trans. Errors are stored in
        /// strError and swallowed, so UpdateAuthorizationDetailsStatus keeps going with its next
        /// row.
        /// </summary>
        private void UpdateAuthorizationStageStatus(int iStatus, int iAuthId, ref System.Data.Common.DbTransaction Trans, ref string strError)
        {
            try
            {
                string strCmd = string.Empty;
                strCmd = string.Format(@" update tCore_PriceBookAuth set iStatus={0} where iAuthId={1} ", iStatus, iAuthId);

                System.Data.Common.DbCommand cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;

                m_objDB.ExecuteNonQuery(cmd, Trans);
            }
            catch (Exception Ex)
            {
                strError = Ex.Message;
            }
        }

        /// <summary>
        /// Decides whether the level that contains iAuthorizationDetailId is complete for this
        /// price book and sequence number. It looks at every stage row whose node sits at the same
        /// level of the same authorisation.
        /// </summary>
        private bool CheckCanGoToNextLevel(int iAuthorizationDetailId, int iPriceBookId, int iSequenceNo, ref string strError)
        {
            try
            {
                string strCmd = string.Empty;
                // When bAllinLevel is 0, one passed stage at the level is enough. Otherwise every
                // stage at the level must have iStatus 1. For example, with 2 of 3 stages passed,
                // the result is 1 under the first rule and 0 under the second.
                strCmd = string.Format(@"Select case bAllinLevel when 0 then 
	                                            case when sum(case tCore_PriceBookAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end
	                                            else 
	                                            case when sum(case tCore_PriceBookAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus
                                        from tCore_PriceBookAuth with (ReadUncommitted)
                                        inner join {2}  SelectedMasterName with (ReadUncommitted) on SelectedMasterName.iPriceBookId=tCore_PriceBookAuth.iPriceBookId and isnull(SelectedMasterName.iAuthStatus,0)=0
                                        inner join mCore_AuthorizationDetails_0 with (ReadUncommitted) on tCore_PriceBookAuth.iAuthNodeId=mCore_AuthorizationDetails_0.iAuthorizationDetailId
                                        inner join mCore_AuthAllLevelsCheck_0 with (ReadUncommitted) on mCore_AuthAllLevelsCheck_0.iAuthId=mCore_AuthorizationDetails_0.iAuthorizationDetailId and mCore_AuthorizationDetails_0.iLevel=mCore_AuthAllLevelsCheck_0.iLevel
                                        where tCore_PriceBookAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_0  with (ReadUncommitted) where iLevel = 
                                        (Select iLevel from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0}) and  
                                        mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        ) and tCore_PriceBookAuth.iPriceBookId = {1} and tCore_PriceBookAuth.iSequenceNumber = {3}
                                        group by bAllinLevel", iAuthorizationDetailId, iPriceBookId, strAuthPBTableName, iSequenceNo);

                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                // The query runs outside Trans, so it sees the stage statuses written earlier in
                // the same pass only through its ReadUncommitted hints. When no row matches,
                // ExecuteScalar returns null, which Convert.ToBoolean turns into false.
                return Convert.ToBoolean(m_objDB.ExecuteScalar(cmd));
            }
            catch (Exception Ex)
            {
                // A failed query reads as "cannot advance", so the caller neither finalises the
                // price book nor opens a next level.
                strError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true when the same authorisation has at least one node at the level directly
        /// above the given node's level.
        /// </summary>
        private bool DoesNextLevelExists(int iAuthorizationDetailId, ref string strError)
        {
            try
            {
                string strCmd = string.Empty;
                // If iAuthorizationDetailId does not exist, the inner select yields no level and
                // the count is 0, so the result is false. The caller then treats the current level
                // as the last one.
                strCmd = string.Format(@"Select case when count(*)>0 then 1 else 0 end  LevelExists from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                where iLevel=(
                                Select iLevel+1 from mCore_AuthorizationDetails_0  with (ReadUncommitted) where iAuthorizationDetailId={0})
                                and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                ", iAuthorizationDetailId);
                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                return Convert.ToBoolean(m_objDB.ExecuteScalar(cmd));
            }
            catch (Exception Ex)
            {
                strError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks for stage rows already created for this price book, type and sequence at the level
        /// above the given node. If it finds any, it hands their node ids to
        /// UpdateStatusIfLevelAlreadyExist so the existing rows are updated rather than re-created.
        /// </summary>
        private bool CheckNextLevelAlreadyInserted(int iAuthorizationDetailId, PriceBookAuth objPBAuth, ref string strError, ref System.Data.Common.DbTransaction Trans)
        {
            try
            {
                string strCmd = string.Empty;
                // objPBAuth.SequenceNo fills an "in (...)" list, so it matches exactly one
                // sequence number. Placeholder {1} is the price book type and {2} is the price
                // book id, not in argument order.
                strCmd = string.Format(@"Select iAuthorizationDetailId 
                                        from mCore_AuthorizationDetails_0  with (ReadUncommitted) 
                                        inner join tCore_PriceBookAuth with (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId
                                        where iLevel=(
                                        Select iLevel+1 from mCore_AuthorizationDetails_0 with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and mCore_AuthorizationDetails_0.iAuthorizationId in (Select iAuthorizationId from mCore_AuthorizationDetails_0 
                                                with (ReadUncommitted) where iAuthorizationDetailId={0})
                                        and tCore_PriceBookAuth.iPriceBookId={2} and bPriceBookTypeId={1} and tCore_PriceBookAuth.iSequenceNumber in ({3}) ", iAuthorizationDetailId, (int)objPBAuth.ePbType, objPBAuth.PricebookId, objPBAuth.SequenceNo);

                System.Data.IDataReader dr = null;
                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                dr = m_objDB.ExecuteReader(cmd);
                string strInsertedIds = string.Empty;
                bool bInserted = false;

                // Builds a comma-separated list of node ids. For example, rows 12 and 15 give
                // "12,15". bInserted is used both to place the commas and as the method's result.
                while (dr.Read())
                {
                    if (bInserted)
                    { strInsertedIds += ","; }
                    strInsertedIds += dr["iAuthorizationDetailId"].ToString();
                    bInserted = true;
                }

                dr.Close();

                if (bInserted)
                {
                    UpdateStatusIfLevelAlreadyExist(strInsertedIds, objPBAuth, ref strError, ref Trans);
                }

                // True means the next level already existed and has just been updated. False
                // covers both "not yet inserted" and a failed query.
                return bInserted;
            }
            catch (Exception Ex)
            {
                strError = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Finds the stage node, its level and the price book's creator for a pending item that the
        /// given user, directly or through their role, may act on. The target iStatus chooses which
        /// stage and approver statuses count. For example, target 2 accepts approver rows with
        /// status 2, 4 or 5 and stage rows with status 2 or 4.
        /// </summary>
        private AuthorizationLevel GetAuthorizationIdBySequenceNo(int iSequenceNo, int iUserId, int iStatus, int iCompanyId, ref System.Data.Common.DbTransaction Trans, ref string strError)
        {
            try
            {
                MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
                if (m_objDB == null)
                {
                    m_objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strStatusAccepted = ""; string strCheckStatus = "";
                // Status pairs 4/5 and 6/7 are the values that UpdateStatusofSameLevel and
                // UpdateStatusUsersofSameLevel write for targets 2 and 3. Any other iStatus leaves
                // both lists empty, so the SQL contains "in ()", fails to run, and the method
                // returns null with strError set.
                switch (iStatus)
                {
                    case 1:
                        strStatusAccepted = "1";
                        strCheckStatus = "1";
                        break;
                    case 2:
                        strStatusAccepted = "2,4,5";
                        strCheckStatus = "2,4";
                        break;
                    case 3:
                        strStatusAccepted = "3,6,7";
                        strCheckStatus = "3";
                        break;
                }

                // The role is needed because an approver row can name a role (bRole 1) instead of
                // a user. The query picks the user id or the role id from the bRole flag of each
                // row.
                int iRoleId = objMasterCommon.GetRoleId(iUserId);
                string strCmd = string.Empty;
                // Placeholder {7} filters stage statuses and {6} filters approver statuses, which
                // is the reverse of the order of the strings' declarations.
                strCmd = string.Format(@"Select tCore_PriceBookAuth.iAuthNodeId ,mCore_AuthorizationDetails_0.iLevel, Mast.iCreatedBy iOwner
                                            from
                                            tCore_PriceBookAuth  With (ReadUncommitted) 
                                            inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                            inner join mCore_AuthorizationDetails_0  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId 
                                            inner join {4} Mast  With (ReadUncommitted) on Mast.iPriceBookId=tCore_PriceBookAuth.iPriceBookId
                                            where tCore_PriceBookAuth.iStatus  in ({7}) and bPriceBookTypeId={0}
                                            and tCore_PriceBookAuthUsers.iStatus in ({6})
                                            and tCore_PriceBookAuthUsers.iRoleOrUserId = case when bRole = 0 then {3} else {2} end
                                            and tCore_PriceBookAuth.iPriceBookId = {1} and tCore_PriceBookAuth.iSequenceNumber = {5}",
                                            (int)bPBAuthType, iPriceBookAuthId, iRoleId, iUserId, strAuthPBTableName, iSequenceNo, strStatusAccepted, strCheckStatus);

                System.Data.IDataReader dr = null;

                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                dr = m_objDB.ExecuteReader(cmd);

                AuthorizationLevel objAuthLevel = new AuthorizationLevel();
                // When several rows match, the last one read wins. When none match, the returned
                // object keeps its default values instead of being null.
                while (dr.Read())
                {
                    objAuthLevel.iAuthId = Convert.ToInt32(dr["iAuthNodeId"].ToString());
                    objAuthLevel.iLevel = Convert.ToInt32(dr["iLevel"].ToString());
                    objAuthLevel.iOwner = Convert.ToInt32(dr["iOwner"].ToString());
                }
                dr.Close();
                return objAuthLevel;
            }
            catch (Exception Ex)
            {
                // Null here means the lookup failed. An empty match still returns a default
                // object.
                strError = Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Resolves the people to notify for a stage and returns their ids with email addresses (an
        /// empty string where none is stored). It does this in up to three queries: user-selection
        /// entries, then the users behind any roles, then the email lookup. Explicit returns null,
        /// while "nobody found" returns an empty list.
        /// </summary>
        private List<IdNamePair> GetLevelUserIds(UserLevelTypes objLevelType, int iAuthDetailId, int iCurrentLevel, int iSequenceNo)
        {
            System.Data.Common.DbCommand cmd = null; cmd = null;
            string strCmd = string.Empty;
            string strSubQuery = string.Empty;
            List<int> iUserIds = new List<int>();
            // Each case either adds the price book creator directly, adds a level filter for the
            // user-selection query, or does both. For example, current level 2 with PreviousLevel
            // filters "and iLevel = 1".
            switch (objLevelType)
            {
                case UserLevelTypes.Explicit:
                    return null;
                case UserLevelTypes.PreviousLevel:
                    // At level 0 there is no earlier level, so the creator stands in as the
                    // previous approver. The pre-decrement builds the filter from iCurrentLevel -
                    // 1.
                    if (iCurrentLevel == 0)
                        iUserIds.Add(GetCreatedByUserId(iPriceBookAuthId, iSequenceNo));
                    else
                        strSubQuery = string.Format(" and iLevel = {0}", --iCurrentLevel);
                    break;
                case UserLevelTypes.PreviousLevels:
                    // Covers every level below the current one and also includes the creator.
                    strSubQuery = string.Format(" and iLevel < {0}", iCurrentLevel);
                    iUserIds.Add(GetCreatedByUserId(iPriceBookAuthId, iSequenceNo));
                    break;
                case UserLevelTypes.SameLevel:
                    // Uses the fixed filter iLevel = 0 whatever iCurrentLevel is.
                    strSubQuery = " and iLevel = 0";
                    break;
                case (UserLevelTypes.Owner):
                    iUserIds.Add(GetCreatedByUserId(iPriceBookAuthId, iSequenceNo));
                    break;
            }

            // Runs only when a case supplied a level filter. The Owner case, and PreviousLevel at
            // level 0, skip straight to the email lookup with the creator alone.
            if (strSubQuery != string.Empty)
            {
                // Collects role ids into an SQL list such as "(3,7,". The trailing comma later
                // becomes ")".
                StringBuilder str = new StringBuilder("(");
                strCmd = string.Format(@"select iUserSelectionFlag, iUserOrRoleOrDesignationId from mCore_AuthorizationDetails_0 a With (ReadUncommitted) 
                                    join mCore_AuthorizationUserSelection_0 b With (ReadUncommitted) 
                                    on a.iAuthorizationDetailId = b.iAuthorizationDetailId
                                    where iAuthorizationId = (select iAuthorizationId from mCore_AuthorizationDetails_0  WITH (READUNCOMMITTED)  where iAuthorizationDetailId = {0}) 
                                    {1}"
                                   , iAuthDetailId, strSubQuery);


                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                System.Data.IDataReader dr = m_objDB.ExecuteReader(cmd);
                while (dr.Read())
                {
                    // Rows whose selection flag equals the numeric value of
                    // UserLevelTypes.Explicit carry a user id. Every other flag is treated as a
                    // role id to expand through mSec_Users_Roles.
                    if (Convert.ToInt32(dr[0]) == (int)UserLevelTypes.Explicit) // Self/User
                        iUserIds.Add(Convert.ToInt32(dr[1]));
                    else
                        str.Append(dr[1].ToString() + ",");
                }

                // Turns "(3,7," into "(3,7)". The guard keeps a bare "(" untouched when no role
                // ids were read.
                if (str.ToString() != "(")
                    str.Replace(',', ')', str.Length - 1, 1);

                if (dr != null && !dr.IsClosed)
                    dr.Close();
                if (str.ToString() != "(")
                {
                    // Expands roles to users through the role assignments stored with iYearId 0. A
                    // user found both directly and through a role is added twice, and the "in"
                    // list below ignores the duplicate.
                    strCmd = string.Format(@"select iUserId from mSec_Users_Roles With (ReadUncommitted) 
                                        where iYearId = 0 AND iERPRole in {0}", str.ToString());
                    cmd = m_objDB.GetSqlStringCommand(strCmd);
                    cmd.CommandTimeout = 0;
                    dr = m_objDB.ExecuteReader(cmd);
                    while (dr.Read())
                    {
                        iUserIds.Add(Convert.ToInt32(dr[0]));
                    }
                    if (dr != null && !dr.IsClosed)
                        dr.Close();
                }
            }

            // Joins the ids for an "in" list. For example, 5 and 9 give "5,9".
            string strUsers = "";

            for (int i = 0; i < iUserIds.Count; i++)
            {
                if (i > 0)
                    strUsers += ",";
                strUsers += iUserIds[i].ToString();
            }
            // If no user ids were found, there is nobody to notify and an empty list is returned.
            if (iUserIds.Count == 0)
                return new List<IdNamePair>();
            // isnull keeps a user without an email in the result as an empty string instead of
            // dropping them or returning null.
            strCmd = string.Format(@"select isnull(sEmail, '') sEmail, iUserId from mSec_Users With (ReadUncommitted) 
                                        where iUserId in ({0}) ", strUsers);
            cmd = m_objDB.GetSqlStringCommand(strCmd);
            cmd.CommandTimeout = 0;

            System.Data.IDataReader dt = m_objDB.ExecuteReader(cmd);

            List<IdNamePair> iiUserIds = new List<IdNamePair>();
            while (dt.Read())
            {
                IdNamePair usr = new IdNamePair();
                // Direct unboxing, so this works only if iUserId comes back as an int column.
                usr.ID = (int)dt[1];
                usr.Name = dt[0].ToString();
                iiUserIds.Add(usr);
            }

            if (dt != null || !dt.IsClosed)
                dt.Close();
            return iiUserIds;
        }

        /// <summary>
        /// Reads the creator of the price book row for the given sequence number. It returns 0 when
        /// no row matches or the value is null or fails to convert, and callers add that 0 like any
        /// other user id.
        /// </summary>
        private int GetCreatedByUserId(int iPriceBookId, int iSequenceNo)
        {
            try
            {
                string strCmd = string.Empty;
                strCmd = string.Format(@"Select iCreatedBy from {0} With (ReadUncommitted)  where iPriceBookId = {1} and iSequenceNumber = {2}
                                ", strAuthPBTableName, iPriceBookId, iSequenceNo);

                System.Data.Common.DbCommand cmd = null; cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;
                // A missing row gives a null scalar, which Convert.ToInt32 turns into 0. A DBNull
                // throws and is caught below.
                return Convert.ToInt32(m_objDB.ExecuteScalar(cmd));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Sets iStatus on every stage, across all sequence numbers in strSeqNos, where the acting
        /// user is an approver directly or through their role. It runs inside Trans and does not
        /// catch errors, so any failure reaches the caller.
        /// </summary>
        private void UpdateStageStatusForAllSeqIds(int iUserId, int iStatus, ref System.Data.Common.DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
            int iRoleId = objMasterCommon.GetRoleId(iUserId);

            string strCmd = string.Empty;
            // Placeholder {2} is the user id, used for rows with bRole 0, and {3} is the role id.
            // The fields strSeqNos and iPriceBookAuthId scope the update to the current price
            // book.
            strCmd = string.Format(@"UPDATE tCore_PriceBookAuth SET iStatus={4}
                                    WHERE tCore_PriceBookAuth.iAuthId IN (Select tCore_PriceBookAuth.iAuthId 
                                    from
                                    tCore_PriceBookAuth  With (ReadUncommitted) 
                                    inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                    where bPriceBookTypeId={0} and 
                                    iPriceBookId = {1} and iSequenceNumber in ({5}) and iRoleOrUserId= case when bRole = 0 then {2} else {3} end)",
                                     (int)bPBAuthType, iPriceBookAuthId, iUserId, iRoleId, iStatus, strSeqNos);

            System.Data.Common.DbCommand cmd = null;
            cmd = m_objDB.GetSqlStringCommand(strCmd);
            cmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(cmd, Trans);
        }

        /// <summary>
        /// Applies a rejection-type outcome to every stage at the acting user's level for one
        /// sequence number, not just the user's own stage. Stages at that level are all nodes that
        /// share the same authorisation and level as a node where the user is an approver.
        /// </summary>
        private void UpdateStatusofSameLevel(int iSequenceNo, int iUserId, int iStatus, ref System.Data.Common.DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
            int iRoleId = objMasterCommon.GetRoleId(iUserId);
            string strCmd = string.Empty;
            // Maps each stage's current status. With iStatus 2, pending 0 becomes 4 and passed 1
            // becomes 5. With iStatus 3, 0 becomes 6 and 1 becomes 7. Any other stage status stays
            // as it is, so the earlier state remains visible within the new code.
            strCmd = string.Format(@"update tCore_PriceBookAuth set iStatus=InnerQuery.InternalStatus
                                        from tCore_PriceBookAuth  With (ReadUncommitted)  inner join 
                                        (
                                        Select case tCore_PriceBookAuth.iStatus 
	                                        when 0 then case {4} when 2 then  4 when 3 then 6 end 
	                                        when 1 then case {4} when 2 then  5 when 3 then 7 end 
	                                        else
	                                        tCore_PriceBookAuth.iStatus end InternalStatus, tCore_PriceBookAuth.iAuthId
                                        from tCore_PriceBookAuth  With (ReadUncommitted) 
                                        where iPriceBookId ={1} and iSequenceNumber = {5}
                                        and tCore_PriceBookAuth.iAuthNodeId  in (
                                        Select AllNodes.iAuthorizationDetailId
                                        from mCore_AuthorizationDetails_0 With (ReadUncommitted) 
                                        inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                        where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                        from
                                        tCore_PriceBookAuth  With (ReadUncommitted) 
                                        inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                        where bPriceBookTypeId={0} and 
                                        iPriceBookId ={1} and iSequenceNumber = {5} and iRoleOrUserId=case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_PriceBookAuth.iAuthId=InnerQuery.iAuthId",
                                        (int)bPBAuthType, iPriceBookAuthId, iUserId, iRoleId, iStatus, iSequenceNo);

            System.Data.Common.DbCommand cmd = null; cmd = null;
            cmd = m_objDB.GetSqlStringCommand(strCmd);
            cmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(cmd, Trans);
        }

        /// <summary>
        /// Mirrors UpdateStatusofSameLevel on the approver rows of that level, using the same 0/1
        /// to 4/5 or 6/7 mapping. It also stamps iAuthDate and iAuthTime on every matched approver
        /// row, including rows whose status does not change.
        /// </summary>
        private void UpdateStatusUsersofSameLevel(int iSequenceNo, int iUserId, int iStatus, ref System.Data.Common.DbTransaction Trans, ref string strError, int iCompanyId)
        {
            MasterCommon objMasterCommon = new MasterCommon(iCompanyId);
            int iRoleId = objMasterCommon.GetRoleId(iUserId);
            string strCmd = string.Empty;
            // Placeholder {6} is today's date in the m_objCalType calendar and {7} is the current
            // time, both written as their numeric Value forms.
            strCmd = string.Format(@"update tCore_PriceBookAuthUsers set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}
                                        from tCore_PriceBookAuthUsers  With (ReadUncommitted) inner join 
                                        (
                                        Select case tCore_PriceBookAuthUsers.iStatus 
	                                        when 0 then case {4} when 2 then  4 when 3 then 6 end 
	                                        when 1 then case {4} when 2 then  5 when 3 then 7 end 
	                                        else
	                                        tCore_PriceBookAuthUsers.iStatus end InternalStatus, tCore_PriceBookAuthUsers.iAuthUserId
                                        from tCore_PriceBookAuth  With (ReadUncommitted) 
                                        inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuthUsers.iAuthId=tCore_PriceBookAuth.iAuthId
                                        where iPriceBookId ={1} and iSequenceNumber ={5}
                                        and tCore_PriceBookAuth.iAuthNodeId  in (
                                        Select AllNodes.iAuthorizationDetailId
                                        from mCore_AuthorizationDetails_0  With (ReadUncommitted) 
                                        inner join mCore_AuthorizationDetails_0 AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_0.iAuthorizationId and mCore_AuthorizationDetails_0.iLevel=AllNodes.iLevel
                                        where mCore_AuthorizationDetails_0.iAuthorizationDetailId in (Select iAuthNodeId 
                                        from
                                        tCore_PriceBookAuth  With (ReadUncommitted) 
                                        inner join tCore_PriceBookAuthUsers  With (ReadUncommitted) on tCore_PriceBookAuth.iAuthId=tCore_PriceBookAuthUsers.iAuthId
                                        where bPriceBookTypeId={0} and 
                                        iPriceBookId ={1} and iSequenceNumber ={5} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_PriceBookAuthUsers.iAuthUserId=InnerQuery.iAuthUserId",
                                        (int)bPBAuthType, iPriceBookAuthId, iUserId, iRoleId, iStatus, iSequenceNo, new Common.DataStructs.Date().GetToday(m_objCalType).Value, Common.DataStructs.Time.Now.Value);

            System.Data.Common.DbCommand cmd = null; cmd = null;
            cmd = m_objDB.GetSqlStringCommand(strCmd);
            cmd.CommandTimeout = 0;
            m_objDB.ExecuteNonQuery(cmd, Trans);
        }

        /// <summary>
        /// Reopens a level by resetting every stage at iLevel for this price book, type and
        /// sequence number to status 0 (open). Those stages are then picked up again by
        /// UpdateAuthorizationDetailsStatus, which reads only stages with status 0.
        /// </summary>
        private void UpdateStatusofPreviousLevel(int iSequenceNo, int iLevel, ref System.Data.Common.DbTransaction Trans, ref string strError)
        {

            string strCmd = string.Empty;
            strCmd = string.Format(@"update tCore_PriceBookAuth set iStatus=0
                                        from tCore_PriceBookAuth  With (ReadUncommitted) inner join 
                                        (Select tCore_PriceBookAuth.iAuthId
                                        from mCore_AuthorizationDetails_0  With (ReadUncommitted) 
                                        inner join tCore_PriceBookAuth  With (ReadUncommitted) on mCore_AuthorizationDetails_0.iAuthorizationDetailId=tCore_PriceBookAuth.iAuthNodeId
                                        where mCore_AuthorizationDetails_0.iLevel ={2} and bPriceBookTypeId={0} and iPriceBookId ={1} and iSequenceNumber = {3}) InnerQuery on tCore_PriceBookAuth.iAuthId=InnerQuery.iAuthId
                                        ", (int)bPBAuthType, iPriceBookAuthId, iLevel, iSequenceNo);

            System.Data.Common.DbCommand cmd = null; cmd = null;
            cmd = m_objDB.GetSqlStringCommand(strCmd);
            cmd.CommandTimeout = 0;

            m_objDB.ExecuteNonQuery(cmd, Trans);
        }

        /// <summary>
        /// Reads the iKeepUnpostedInitialRejection setting of the active, undeleted authorisation
        /// of type 1 whose document id equals the price book type. It needs m_objDB to have been
        /// created by an earlier call.
        /// </summary>
        public int GetAuthorizationInitialRejectionStatus(ref string strError)
        {
            try
            {
                string strCmd = string.Format(@" Select isnull(iKeepUnpostedInitialRejection,0) iKeepUnpostedInitialRejection from mCore_Authorization_0 With (ReadUncommitted) 
                                                            WHERE isnull(bMarkDeleted,0)=0 and bActive=1 
                                                            and iAuthorizationType = 1 And iDocumentId ={0}", (int)bPBAuthType);
                System.Data.Common.DbCommand cmd = null;
                cmd = m_objDB.GetSqlStringCommand(strCmd);
                cmd.CommandTimeout = 0;

                object objValue = m_objDB.ExecuteScalar(cmd);
                // No matching authorisation, a null setting and a failed query all return 0, so
                // callers cannot tell "off" apart from "unknown".
                return (objValue == DBNull.Value || objValue == null ? 0 : Convert.ToInt32(objValue));
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}

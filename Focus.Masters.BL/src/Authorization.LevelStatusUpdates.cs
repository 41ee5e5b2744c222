/*
 * Moves master records through an approval workflow by rewriting status codes in the stage table
 * tCore_MasterAuth, its approver table tCore_MasterAuthUsers and the master's own table, guided by
 * year-suffixed configuration tables. The methods share class state: striMasterIds holds the comma
 * list of master ids that FormMasterIdsFromArray builds for later IN clauses, strMasterName names
 * the master table, and m_db is created from m_iCompanyId when missing. A pass records the acting
 * user's decision. UpdateAuthorizationDetailsStatus then counts decisions per stage and writes
 * each stage's result. After that it reopens the next serial level, hands the master to
 * GetMasterAuthorization, or sets the master's iAuthStatus to 1. Only the reason text is sent as a
 * SQL parameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Focus.Common.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using Focus.Masters.DataStructs;
using System.Linq;
using Focus.Common.DataStructs;

namespace Focus.Masters.BL
{
    public partial class Authorization
    {
        /// <summary>
        /// Writes iAuthStatus for one master row on the caller's database and inside the caller's
        /// transaction. Failures are stored in strError instead of being thrown, so the caller must
        /// check that string.
        /// </summary>
        public void SetMasterAuthStatus(int iMasterId, int iAuthStatus, int iCompanyId, ref Database db, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                DbCommand dbCommand = null;

                // The lookup uses the field m_iMasterTypeId, not a parameter, so that field must
                // be set before the first call. The resolved name stays in strMasterName, which
                // KeepUnpostedFinalStatus and the queries of UpdateAuthorizationDetailsStatus also
                // read.
                if (strMasterName == "")
                {
                   MasterCommon objMstCommon = new MasterCommon(m_iCompanyId);
                   strMasterName = objMstCommon.GetMasterNameByMasterTypeId(m_iMasterTypeId, iCompanyId, ref strError);                
                }               
               // Slot 1 is the table name and slot 2 the new status, so master 42 in table T with
               // status 1 becomes "update T set iAuthStatus=1 where iMasterId=42".
               strSQL = string.Format(" update {1} set iAuthStatus={2} where iMasterId={0} ", iMasterId, strMasterName,iAuthStatus);
               dbCommand = db.GetSqlStringCommand(strSQL);
               // A timeout of 0 lets the command wait without limit; every command built in this
               // file uses the same setting.
               dbCommand.CommandTimeout = 0;
               db.ExecuteNonQuery(dbCommand, Trans);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Sets tCore_MasterAuth.iStatus on every active stage of the masters in striMasterIds
        /// where the given user is an approver, either directly or through their role.
        /// FormMasterIdsFromArray must run first, because the IN list comes from that field and not
        /// from a parameter. strError is not written, so exceptions reach the caller.
        /// </summary>
        private void UpdateStageStatusForAllMasterIds(int iMasterTypeId, int iUserId, int iStatus, ref DbTransaction Trans, ref string strError)
        {
            MasterCommon objMstCommon = new MasterCommon(m_iCompanyId);
            // In the query, an approver row with bRole 0 is matched on the user id and any other
            // row on this role id, so one update covers both kinds of assignment.
            int iRoleId = objMstCommon.GetRoleId(iUserId);
            string strSQL = string.Empty;
            strSQL = string.Format("UPDATE tCore_MasterAuth SET iStatus={4}\r\n                                    WHERE tCore_MasterAuth.iAuthId IN (Select tCore_MasterAuth.iAuthId \r\n                                    from\r\n                                    tCore_MasterAuth  With (ReadUncommitted) \r\n                                    inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                    where iMasterTypeId={0} and tCore_MasterAuth.bInActive=0 and \r\n                                    iMasterId in({1}) and iRoleOrUserId= case when bRole = 0 then {2} else {3} end)", iMasterTypeId, striMasterIds, iUserId, iRoleId, iStatus);
          
            DbCommand dbCommand = null;
            // Runs on m_db rather than a passed database, so m_db must already exist; this method
            // does not create it.
            dbCommand = m_db.GetSqlStringCommand(strSQL);
            dbCommand.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dbCommand, Trans);
        }

        /// <summary>
        /// Updates every stage at the same level as the user's own stage for one master. It finds
        /// the user's nodes, directly or through the role. It widens them to every node of the same
        /// authorization with the same iLevel in the iYear detail table. It then rewrites the stage
        /// status of the master's rows on those nodes, inside the caller's transaction. The user's
        /// own stage is part of that set.
        /// </summary>
        private void UpdateStatusofSameLevel(int iMasterTypeId, int iMasterId, int iUserId, int iStatus, ref DbTransaction Trans, ref string strError,int iYear)
        {
            MasterCommon objMstCommon = new MasterCommon(m_iCompanyId);
            int iRoleId = objMstCommon.GetRoleId(iUserId);
            string strSQL = string.Empty;
            // The new code depends on both values. With iStatus 2, a pending stage (0) becomes 4
            // and an authorised one (1) becomes 5. With iStatus 3 they become 6 and 7. Any other
            // current code is kept, so a stage already at 3 stays 3.
            strSQL = string.Format("update tCore_MasterAuth set iStatus=InnerQuery.InternalStatus\r\n                                        from tCore_MasterAuth  With (ReadUncommitted)  inner join \r\n                                        (\r\n                                        Select case tCore_MasterAuth.iStatus \r\n\t                                        when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n\t                                        when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n\t                                        else\r\n\t                                        tCore_MasterAuth.iStatus end InternalStatus, tCore_MasterAuth.iAuthId\r\n                                        from tCore_MasterAuth  With (ReadUncommitted) \r\n                                        where iMasterId ={1} \r\n                                        and tCore_MasterAuth.iAuthNodeId  in (\r\n                                        Select AllNodes.iAuthorizationDetailId\r\n                                        from mCore_AuthorizationDetails_{5}   With (ReadUncommitted) \r\n                                        inner join mCore_AuthorizationDetails_{5} AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_{5}.iAuthorizationId and mCore_AuthorizationDetails_{5}.iLevel=AllNodes.iLevel\r\n                                        where mCore_AuthorizationDetails_{5}.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                        from\r\n                                        tCore_MasterAuth  With (ReadUncommitted) \r\n                                        inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                        where iMasterTypeId={0} and tCore_MasterAuth.bInActive=0 and \r\n                                        iMasterId ={1} and iRoleOrUserId=case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_MasterAuth.iAuthId=InnerQuery.iAuthId", iMasterTypeId, iMasterId, iUserId, iRoleId, iStatus, iYear);
            DbCommand dbCommand = null;
            dbCommand = m_db.GetSqlStringCommand(strSQL);
            dbCommand.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dbCommand, Trans);
        }

        /// <summary>
        /// Applies the same code mapping as UpdateStatusofSameLevel to the approver rows in
        /// tCore_MasterAuthUsers for every stage at the user's level. Each matched row is stamped
        /// with today's date from the calendar type m_objCalType and with the current time. Calling
        /// both methods keeps the stage rows and the approver rows in step.
        /// </summary>
        private void UpdateStatusUsersofSameLevel(int iMasterTypeId, int iMasterId, int iUserId, int iStatus, ref DbTransaction Trans, ref string strError,int iYear)
        {
            MasterCommon objMstCommon = new MasterCommon(m_iCompanyId);
            int iRoleId = objMstCommon.GetRoleId(iUserId);
            string strSQL = string.Empty;
            // Example: an approver row at 1 on a sibling node becomes 5 when iStatus is 2 and 7
            // when iStatus is 3; a row at 0 becomes 4 or 6.
            strSQL = string.Format("update tCore_MasterAuthUsers set iStatus=InnerQuery.InternalStatus,iAuthDate = {6}, iAuthTime = {7}\r\n                                        from tCore_MasterAuthUsers  With (ReadUncommitted) inner join \r\n                                        (\r\n                                        Select case tCore_MasterAuthUsers.iStatus \r\n\t                                        when 0 then case {4} when 2 then  4 when 3 then 6 end \r\n\t                                        when 1 then case {4} when 2 then  5 when 3 then 7 end \r\n\t                                        else\r\n\t                                        tCore_MasterAuthUsers.iStatus end InternalStatus, tCore_MasterAuthUsers.iAuthUserId\r\n                                        from tCore_MasterAuth  With (ReadUncommitted) \r\n                                        inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuthUsers.iAuthId=tCore_MasterAuth.iAuthId\r\n                                        where iMasterId ={1} \r\n                                        and tCore_MasterAuth.iAuthNodeId  in (\r\n                                        Select AllNodes.iAuthorizationDetailId\r\n                                        from mCore_AuthorizationDetails_{5}  With (ReadUncommitted) \r\n                                        inner join mCore_AuthorizationDetails_{5} AllNodes  With (ReadUncommitted) on AllNodes.iAuthorizationId=mCore_AuthorizationDetails_{5}.iAuthorizationId and mCore_AuthorizationDetails_{5}.iLevel=AllNodes.iLevel\r\n                                        where mCore_AuthorizationDetails_{5}.iAuthorizationDetailId in (Select iAuthNodeId \r\n                                        from\r\n                                        tCore_MasterAuth  With (ReadUncommitted) \r\n                                        inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                        where iMasterTypeId={0} and tCore_MasterAuth.bInActive=0 and \r\n                                        iMasterId ={1} and iRoleOrUserId= case when bRole = 0 then {2} else {3} end))) InnerQuery on tCore_MasterAuthUsers.iAuthUserId=InnerQuery.iAuthUserId", iMasterTypeId, iMasterId, iUserId, iRoleId, iStatus, iYear, new Date().GetToday(m_objCalType).Value, Time.Now.Value);

            DbCommand dbCommand = null;
            dbCommand = m_db.GetSqlStringCommand(strSQL);
            dbCommand.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dbCommand, Trans);
        }

        /// <summary>
        /// Resets to 0 every active stage row of the master whose node sits at iLevel in the iYear
        /// detail table, which puts that level back to pending. Only tCore_MasterAuth changes; the
        /// approver rows keep their codes.
        /// </summary>
        private void UpdateStatusofPreviousLevel(int iMasterTypeId, int iMasterId, int iLevel, ref DbTransaction Trans, ref string strError,int iYear)
        {
            string strSQL = string.Empty;
            strSQL = string.Format("update tCore_MasterAuth set iStatus=0\r\n                                        from tCore_MasterAuth  With (ReadUncommitted) inner join \r\n                                        (Select tCore_MasterAuth.iAuthId\r\n                                        from mCore_AuthorizationDetails_{3}  With (ReadUncommitted) \r\n                                        inner join tCore_MasterAuth  With (ReadUncommitted) on mCore_AuthorizationDetails_{3}.iAuthorizationDetailId=tCore_MasterAuth.iAuthNodeId\r\n                                        where mCore_AuthorizationDetails_{3}.iLevel ={2} and iMasterTypeId={0} and iMasterId ={1} and tCore_MasterAuth.bInActive=0) InnerQuery on tCore_MasterAuth.iAuthId=InnerQuery.iAuthId\r\n                                        ", iMasterTypeId, iMasterId, iLevel, iYear);
            DbCommand dbCommand = null;
            dbCommand = m_db.GetSqlStringCommand(strSQL);
            dbCommand.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dbCommand, Trans);
        }

        /// <summary>
        /// Builds the comma list in striMasterIds that the IN clauses of
        /// UpdateStageStatusForAllMasterIds, UpdateAuthorizationUserStatus and
        /// UpdateAuthorizationDetailsStatus read. For {5, 9, 12} the field becomes "5,9,12", and an
        /// empty array leaves it as an empty string. The field is cleared first, so each call
        /// replaces the previous list.
        /// </summary>
        private void FormMasterIdsFromArray(int[] iMasterIds)
        {
            striMasterIds = "";
            for (int i = 0; i < iMasterIds.Length; i++)
            {
                if (i > 0)
                {
                    striMasterIds += ",";
                }
                striMasterIds += iMasterIds[i].ToString();
            }
        }

        /// <summary>
        /// Finds the stage a user acted on for one master and returns its node id (in iAuthId), its
        /// level and the master's creator (iOwner). If several rows match, the last one read wins.
        /// With no match, a new AuthorizationLevel with default field values is returned. On any
        /// error it returns null and fills strError. As side effects it sets m_iCompanyId and
        /// creates m_db when it is missing.
        /// </summary>
        private AuthorizationLevel GetAuthorizationIdByMasterId(string sMasterName, int iMasterTypeId, int iMasterId, int iUserId, int iStatus, int iCompanyId, ref DbTransaction Trans, ref string strError,int iYear)
        {
           try
            {
                MasterCommon objMstCommon = new MasterCommon(iCompanyId);
                m_iCompanyId = iCompanyId;                
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId);
                }
                string stage = "";
                string status = "";
                // Stage rows and approver rows use different code sets. For iStatus 2, an approver
                // row at 2, 4 or 5 on a stage at 2 or 4 qualifies. For iStatus 3, approver codes
                // 3, 6 or 7 on a stage at 3 qualify. A value outside 1 to 3 leaves both lists
                // empty.
                if (iStatus == 1)
                {
                    status = "1";
                    stage = "1";
                }
                else if (iStatus == 2)
                {
                    status = "2,4,5";
                    stage = "2,4" ;
                }
                else if (iStatus == 3)
                {
                    status = "3,6,7";
                    stage = "3";
                }
              
                int iRoleId = objMstCommon.GetRoleId(iUserId);
                string strSQL = string.Empty;
                // Slot 6 takes the approver list and slot 7 the stage list. Slot 8 adds the
                // locking hint for the master table from NonReadUncommited, which, called with an
                // empty name, drops the hint for master types up to 2.
                strSQL = string.Format("Select tCore_MasterAuth.iAuthNodeId ,mCore_AuthorizationDetails_{5}.iLevel, Mast.iCreatedBy iOwner\r\n                                            from\r\n                                            tCore_MasterAuth  With (ReadUncommitted) \r\n                                            inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                            inner join mCore_AuthorizationDetails_{5}  With (ReadUncommitted) on mCore_AuthorizationDetails_{5}.iAuthorizationDetailId=tCore_MasterAuth.iAuthNodeId \r\n                                            inner join {4} Mast  {8} on Mast.iMasterId=tCore_MasterAuth.iMasterId\r\n                                            where tCore_MasterAuth.iStatus  in ({7}) and iMasterTypeId={0} and tCore_MasterAuth.bInActive=0\r\n                                            and tCore_MasterAuthUsers.iStatus in ({6})\r\n                                            and tCore_MasterAuthUsers.iRoleOrUserId = case when bRole = 0 then {3} else {2} end\r\n                                            and tCore_MasterAuth.iMasterId ={1}", iMasterTypeId, iMasterId, iRoleId, iUserId, sMasterName, iYear,status,stage,NonReadUncommited(iMasterTypeId, ""));
                IDataReader drAuthorizations = null;
                DbCommand dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                drAuthorizations = (IDataReader)m_db.ExecuteReader(dbCommand);
                AuthorizationLevel objAuthorizationLevel = new AuthorizationLevel();
                
                while (drAuthorizations.Read())
                {
                    objAuthorizationLevel.iAuthId = Convert.ToInt32(drAuthorizations["iAuthNodeId"].ToString());
                    objAuthorizationLevel.iLevel = Convert.ToInt32(drAuthorizations["iLevel"].ToString());
                    objAuthorizationLevel.iOwner = Convert.ToInt32(drAuthorizations["iOwner"].ToString());
                }
                drAuthorizations.Close();
                return objAuthorizationLevel;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Records the acting user's decision on pending approver rows (status 0) of pending active
        /// stages, for the masters listed in striMasterIds, which must already be filled. Rows
        /// assigned to the user's role become direct assignments: bRole is set to 0 and
        /// iRoleOrUserId to the user. The date, the time and the reason are stored. Errors are
        /// written to strError and then rethrown.
        /// </summary>
        private void UpdateAuthorizationUserStatus(int iMasterTypeId, int[] iMasterIds, int iStatus,  int iUserId, int iCompanyId, ref DbTransaction Trans, ref string strError, string strAuthorizationReason)
        {
            try
            {
                MasterCommon objMstCommon = new MasterCommon(iCompanyId);
                m_iCompanyId = iCompanyId;
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId);
                }
                int iRoleId = objMstCommon.GetRoleId(iUserId);
                string strSQL = string.Empty;
                strSQL = string.Format("update tCore_MasterAuthUsers set iStatus={1} , bRole=0 , iRoleOrUserId={4},iAuthDate = {5}, iAuthTime = {6}, sReason=@sReason\r\n                                            from\r\n                                            tCore_MasterAuth  With (ReadUncommitted) \r\n                                            inner join tCore_MasterAuthUsers  With (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                            where tCore_MasterAuth.iStatus =0 and iMasterTypeId={0} and tCore_MasterAuth.bInActive=0\r\n                                            and tCore_MasterAuthUsers.iStatus =0\r\n                                            and tCore_MasterAuthUsers.iRoleOrUserId = case when bRole = 0 then {4} else {3} end\r\n                                            and iMasterId in ({2})", iMasterTypeId, iStatus, striMasterIds, iRoleId, iUserId, new Date().GetToday(m_objCalType).Value, Time.Now.Value);
                DbCommand dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                // The reason is sent as a parameter rather than formatted into the text; a null
                // reason is stored as an empty string.
                m_db.AddInParameter(dbCommand, "@sReason", DbType.String, strAuthorizationReason ?? string.Empty);
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, Trans);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Re-evaluates every pending active stage of the masters in striMasterIds whose master row
        /// still has iAuthStatus 0 or null. For each stage it compares the approvers marked 1 with
        /// all approvers under the stage's selection rule and writes 1 or 0 as the stage status. It
        /// then handles the parallel or serial follow-up. strMasterName and striMasterIds must be
        /// set beforehand, and errors are rethrown after strError is filled.
        /// </summary>
        private void UpdateAuthorizationDetailsStatus(int iMasterTypeId, int iUserId, ref DbTransaction Trans, ref int iErrorNo, ref string strError, int iYear)
        {
            try
            {
                List<AutorizedCount> objAutorizedCountList = new List<AutorizedCount>();
                AutorizedCount objAutorizedCount = null;
                string strSQL = string.Empty;
                // Grouping makes each result row one stage: AuthorisedCount counts approvers at 1
                // and TotalCount counts all of them. Because the join to tCore_MasterAuthUsers is
                // inner, TotalCount is at least 1, so the divisions below never divide by zero.
                // Master types up to 2 get no locking hint on the master table.
                strSQL = string.Format("Select tCore_MasterAuth.iAuthId, sum(case tCore_MasterAuthUsers.iStatus when 1 then 1 else 0 end) AuthorisedCount,\r\n                                COUNT(*) TotalCount,iUserSelectionTypeId,fPercentage,tCore_MasterAuth.iMasterId,tCore_MasterAuth.iAuthNodeId,iAuthorizationMode, bSuspendCreditLimit ,iKeepUnpostedFinalStatus\r\n                                from tCore_MasterAuth with (ReadUncommitted)\r\n                                inner join {2}  SelectedMasterName {5} on SelectedMasterName.iMasterId=tCore_MasterAuth.iMasterId and isnull(SelectedMasterName.iAuthStatus,0)=0\r\n                                inner join tCore_MasterAuthUsers with (ReadUncommitted) on tCore_MasterAuth.iAuthId=tCore_MasterAuthUsers.iAuthId\r\n                                inner join mCore_AuthorizationDetails_{4} with (ReadUncommitted) on tCore_MasterAuth.iAuthNodeId=mCore_AuthorizationDetails_{4}.iAuthorizationDetailId\r\n                                inner join mCore_Authorization_{4} with (ReadUncommitted) on mCore_Authorization_{4}.iAuthorizationId=mCore_AuthorizationDetails_{4}.iAuthorizationId\r\n                                where tCore_MasterAuth.iStatus =0 and iMasterTypeId={0} and tCore_MasterAuth.iMasterId in ({3}) and tCore_MasterAuth.bInActive=0 and mCore_Authorization_{4}.bActive=1 --and tCore_MasterAuthUsers.iStatus=1\r\n                                group by tCore_MasterAuth.iAuthId,iUserSelectionTypeId,fPercentage,tCore_MasterAuth.iMasterId,tCore_MasterAuth.iAuthNodeId,iAuthorizationMode, bSuspendCreditLimit,iKeepUnpostedFinalStatus\r\n                                ", iMasterTypeId, iUserId, strMasterName, striMasterIds, iYear,iMasterTypeId<=2?" ":" with (ReadUncommitted) ");

                IDataReader drAuthorizations = null;

                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId);
                }
                DbCommand dbCommand = null;
                dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                drAuthorizations = (IDataReader)m_db.ExecuteReader(dbCommand);
                while (drAuthorizations.Read())
                {
                    objAutorizedCount = new AutorizedCount();
                    objAutorizedCount.iAuthId = Convert.ToInt32(drAuthorizations["iAuthId"].ToString());
                    objAutorizedCount.iAuthorisedCount = Convert.ToInt32(drAuthorizations["AuthorisedCount"].ToString());
                    objAutorizedCount.iTotalCount = Convert.ToInt32(drAuthorizations["TotalCount"].ToString());
                    objAutorizedCount.iUserSelectionTypeId = Convert.ToInt32(drAuthorizations["iUserSelectionTypeId"].ToString());
                    objAutorizedCount.fPercentage = Convert.ToDecimal(drAuthorizations["fPercentage"].ToString());
                    objAutorizedCount.iMasterId = Convert.ToInt32(drAuthorizations["iMasterId"].ToString());
                    objAutorizedCount.iAuthNodeId = Convert.ToInt32(drAuthorizations["iAuthNodeId"].ToString());
                    objAutorizedCount.iAuthorizationMode = Convert.ToInt32(drAuthorizations["iAuthorizationMode"].ToString());
                    objAutorizedCount.bSuspendCreditLimit = Convert.ToBoolean(drAuthorizations["bSuspendCreditLimit"].ToString());
                    objAutorizedCount.iKeepUnpostedFinalStatus = Convert.ToInt32(drAuthorizations["iKeepUnpostedFinalStatus"].ToString());
                    objAutorizedCountList.Add(objAutorizedCount);
                }
                drAuthorizations.Close();

                if (objAutorizedCountList != null && objAutorizedCountList.Count > 0)
                {
                    int iStatus = 0;
                    for (int i = 0; i < objAutorizedCountList.Count; i++)
                    {
                        // iStatus is reset for each stage, so a stage that meets no rule, or has
                        // an unknown selection type, is written back as 0.
                        iStatus = 0;
                        // In every rule an iAuthorizationMode of 1 forces status 1 whatever the
                        // counts are.
                        switch (objAutorizedCountList[i].iUserSelectionTypeId)
                        { 
                        
                            case 0: //Any one authorised
                                if (objAutorizedCountList[i].iAuthorisedCount > 0 || objAutorizedCountList[i].iAuthorizationMode==1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 1:// all authorised
                                if (objAutorizedCountList[i].iAuthorisedCount == objAutorizedCountList[i].iTotalCount || objAutorizedCountList[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 2:// Coded 50%
                                objAutorizedCountList[i].fPercentage = 50;
                                // Type 2 overwrites the configured percentage with 50 and needs
                                // strictly more than half. 2 of 4 gives 50, which is not above 50,
                                // so the stage stays 0; 3 of 4 gives 75 and passes.
                                if (((Convert.ToDecimal(objAutorizedCountList[i].iAuthorisedCount)/Convert.ToDecimal(objAutorizedCountList[i].iTotalCount))*100)>objAutorizedCountList[i].fPercentage || objAutorizedCountList[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;
                            case 3:// percentage
                                // Type 3 accepts the configured share itself: with fPercentage 50,
                                // 2 of 4 gives 50 >= 50 and the stage becomes 1.
                                if (((Convert.ToDecimal(objAutorizedCountList[i].iAuthorisedCount) / Convert.ToDecimal(objAutorizedCountList[i].iTotalCount)) * 100) >= objAutorizedCountList[i].fPercentage || objAutorizedCountList[i].iAuthorizationMode == 1)
                                {
                                    iStatus = 1;
                                }
                                break;

                        }
                        // The status is written even when it stays 0. Errors inside only go to
                        // strError, so the loop continues with the next stage.
                        UpdateAuthorizationStageStatus(iStatus, objAutorizedCountList[i].iAuthId, ref Trans, ref strError);
                        if (iStatus == 1)
                        {
                            UpdateAlertStatusForAuthorization(objAutorizedCountList[i].iMasterId, iMasterTypeId, ref Trans, ref strError);
                        }
                        // In parallel mode the master row gets iAuthStatus 1 and
                        // UpdateCRMAuthStatus runs for each stage row, whatever iStatus is.
                        // UpdateCRMAuthStatus receives the field m_iMasterTypeId, not the
                        // iMasterTypeId argument.
                        if (objAutorizedCountList[i].iAuthorizationMode == 1)//parallel
                        {
                            KeepUnpostedFinalStatus(objAutorizedCountList[i].iMasterId, objAutorizedCountList[i].iKeepUnpostedFinalStatus, ref Trans, ref strError);
                            UpdateCRMAuthStatus(m_iMasterTypeId, objAutorizedCountList[i].iMasterId, iStatus, ref Trans, ref strError);
                        }
                        else
                        {
                            // The serial path runs only for the last row of each master in the
                            // list. Earlier stages of that master get only their stage status and
                            // alert updates. The row order comes from the query, which has no ORDER BY.
                            if (objAutorizedCountList.Count == 1 || !objAutorizedCountList.Skip(i + 1).Any(x => x.iMasterId == objAutorizedCountList[i].iMasterId))//serial
                            {
                                // Only serial flows in mode 0 with an authorised stage move on; a
                                // stage still at 0 waits for more approvers.
                                if (iStatus == 1 && objAutorizedCountList[i].iAuthorizationMode == 0)
                                {
                                    // The move is allowed only when the whole level is satisfied
                                    // under CheckCanGoToNextLevel's any-or-all rule for that
                                    // level.
                                    bool bResult = CheckCanGoToNextLevel(objAutorizedCountList[i].iAuthNodeId, objAutorizedCountList[i].iMasterId, ref strError);
                                    if (bResult)
                                    {
                                        bool bLevelExists = false;
                                        bLevelExists = DoesNextLevelExists(objAutorizedCountList[i].iAuthNodeId, ref strError);
                                        if (bLevelExists)
                                        {
                                            // If rows for the next level already exist, they are
                                            // reset to pending rather than created again;
                                            // otherwise GetMasterAuthorization is called for the
                                            // master.
                                            bool bAlreadyInserted = CheckNextLevelAlreadyInserted(objAutorizedCountList[i].iAuthNodeId, iMasterTypeId, objAutorizedCountList[i].iMasterId, ref strError);
                                            if (!bAlreadyInserted)
                                            {
                                                GetMasterAuthorization(iMasterTypeId, objAutorizedCountList[i].iMasterId, m_iCompanyId, ref Trans, ref iErrorNo, ref strError, iYear);
                                            }
                                        }
                                        else
                                        {
                                            // With no higher level, KeepUnpostedFinalStatus gives
                                            // the master row iAuthStatus 1 and iStatus 0.
                                            KeepUnpostedFinalStatus(objAutorizedCountList[i].iMasterId, objAutorizedCountList[i].iKeepUnpostedFinalStatus, ref Trans, ref strError);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Reads bKeepUnpostedInitialSuspendCreditLimit from the active, undeleted type 1
        /// authorization whose iDocumentId equals the master type, always from the year 0 table.
        /// With no matching row ExecuteScalar returns null and the result is false; with several
        /// rows, the first one returned decides. Runs on m_db and has no error handling.
        /// </summary>
        bool GetInitialRejectionCreditLimitStatus(int iMasterrTypeId)
        {
            string strSQL = string.Empty;
            strSQL = string.Format("SELECT bKeepUnpostedInitialSuspendCreditLimit\r\n                             FROM [mCore_Authorization_0] with (ReadUncommitted)\r\n                            WHERE isnull(bMarkDeleted,0)=0 and bActive=1 \r\n                            and iAuthorizationType = 1 And iDocumentId ={0}", iMasterrTypeId); 
            DbCommand dbCommand = null;
            dbCommand=null;
            dbCommand = m_db.GetSqlStringCommand(strSQL);
            dbCommand.CommandTimeout = 0;
            return Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
        }

        /// <summary>
        /// Tells whether the level of the given node is satisfied for one master. It gathers the
        /// master's active stage rows on every node that shares that node's level and authorization
        /// in the year 0 tables. If bAllinLevel is 0 it returns true when any of them is at 1;
        /// otherwise it needs all of them at 1. Masters with a nonzero iAuthStatus are left out. No
        /// rows, or an error, gives false, and an error's text goes to strError.
        /// </summary>
        bool CheckCanGoToNextLevel(int iAuthorizationDetailId, int iMasterId, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                // Example: three nodes at level 2 with stage codes 1, 0 and 0 give a flag of 1
                // when bAllinLevel is 0 and 0 when it is 1. The result is grouped by bAllinLevel,
                // so if the level's rows differ in it, ExecuteScalar takes the first group.
                strSQL = string.Format("Select case bAllinLevel when 0 then \r\n\t                                            case when sum(case tCore_MasterAuth.iStatus when 1 then 1 else 0 end)>0 then 1 else 0 end\r\n\t                                            else \r\n\t                                            case when sum(case tCore_MasterAuth.iStatus when 1 then 1 else 0 end)=COUNT(*) then 1 else 0 end  end FlagStatus\r\n                                        from tCore_MasterAuth with (ReadUncommitted)\r\n                                        inner join {2}  SelectedMasterName {4} on SelectedMasterName.iMasterId=tCore_MasterAuth.iMasterId and isnull(SelectedMasterName.iAuthStatus,0)=0\r\n                                        inner join mCore_AuthorizationDetails_{3} with (ReadUncommitted) on tCore_MasterAuth.iAuthNodeId=mCore_AuthorizationDetails_{3}.iAuthorizationDetailId\r\n                                        inner join mCore_AuthAllLevelsCheck_{3} with (ReadUncommitted) on mCore_AuthAllLevelsCheck_{3}.iAuthId=mCore_AuthorizationDetails_{3}.iAuthorizationDetailId and mCore_AuthorizationDetails_{3}.iLevel=mCore_AuthAllLevelsCheck_{3}.iLevel\r\n                                        where tCore_MasterAuth.iAuthNodeId in ( Select iAuthorizationDetailId from  mCore_AuthorizationDetails_{3}  with (ReadUncommitted) where iLevel = \r\n                                        (Select iLevel from mCore_AuthorizationDetails_{3}  with (ReadUncommitted) where iAuthorizationDetailId={0}) and  \r\n                                        mCore_AuthorizationDetails_{3}.iAuthorizationId in(Select iAuthorizationId from mCore_AuthorizationDetails_{3}  with (ReadUncommitted) where iAuthorizationDetailId={0})\r\n                                        ) and tCore_MasterAuth.iMasterId={1} and tCore_MasterAuth.bInActive=0\r\n                                        group by bAllinLevel", iAuthorizationDetailId, iMasterId, strMasterName, 0, NonReadUncommited(0,strMasterName));
                DbCommand dbCommand = null;
                dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                return Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the READUNCOMMITTED hint for a master table, or an empty string when the table
        /// is read with normal locking. For type 0 with a name, mcore_account and mcore_product (in
        /// any letter case) get no hint and other names keep it. Type 0 with an empty name, or any
        /// type up to 2, drops the hint, while types above 2 keep it. Example: (5, "") gives the
        /// hint and (0, "mCore_Product") gives "".
        /// </summary>
        string NonReadUncommited(int iMasterTypeId, string strMasterName)
        {
            string strReadUncommited = "WITH (READUNCOMMITTED)";
            if (iMasterTypeId == 0 && strMasterName.Length>0)
            {
                if (strMasterName.ToLower() == "mcore_account" || strMasterName.ToLower() == "mcore_product")
                {
                    strReadUncommited = "";
                }
            }
            else if (iMasterTypeId <= 2)
            {
                strReadUncommited = "";
            } 
            return strReadUncommited;
        }

        /// <summary>
        /// Returns true when the authorization of the given node has at least one node one level
        /// higher in the year 0 table. For a node at level 2 it looks for level 3 nodes with the
        /// same iAuthorizationId. An unknown node id yields a null level, so nothing matches and
        /// the result is false.
        /// </summary>
        bool DoesNextLevelExists(int iAuthorizationDetailId, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format("Select case when count(*)>0 then 1 else 0 end  LevelExists from mCore_AuthorizationDetails_{1}  with (ReadUncommitted) \r\n                                where iLevel=(\r\n                                Select iLevel+1 from mCore_AuthorizationDetails_{1}  with (ReadUncommitted) where iAuthorizationDetailId={0})\r\n                                and mCore_AuthorizationDetails_{1}.iAuthorizationId in(Select iAuthorizationId from mCore_AuthorizationDetails_{1}  with (ReadUncommitted) where iAuthorizationDetailId={0})\r\n                                ", iAuthorizationDetailId, 0);
                DbCommand dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                return Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks whether the master already has an active stage row on the node. If it does, that
        /// stage and its approver rows are reset to 0 before true is returned. Errors give false,
        /// with strError set.
        /// </summary>
        bool CheckLevelAlreadyInserted(int iAuthorizationDetailId, int iMasterTypeId, int iMasterId, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format("Select case when COUNT(*)>0 then 1 else 0 end  from tCore_MasterAuth with (ReadUncommitted) where iMasterId={2} and iMasterTypeId={1} and iAuthNodeId={0} and tCore_MasterAuth.bInActive=0", iAuthorizationDetailId, iMasterTypeId, iMasterId);
                DbCommand dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                bool bResult = false;
                dbCommand.CommandTimeout = 0;
                bResult = Convert.ToBoolean(m_db.ExecuteScalar(dbCommand));
                if (bResult == true)
                {
                    UpdateStatusIfLevelAlreadyExist(iAuthorizationDetailId.ToString(), iMasterTypeId, iMasterId, ref strError);
                }
                return bResult;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Looks in the year 0 tables for active stage rows of the master on nodes one level above
        /// the given node. The matching node ids are joined into a comma list, one per row, so an
        /// id can repeat. That list goes to UpdateStatusIfLevelAlreadyExist, which reopens the
        /// existing next level as pending. Returns whether any row was found.
        /// </summary>
        bool CheckNextLevelAlreadyInserted(int iAuthorizationDetailId, int iMasterTypeId, int iMasterId, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format("Select iAuthorizationDetailId \r\n                                        from mCore_AuthorizationDetails_{3}  with (ReadUncommitted) \r\n                                        inner join tCore_MasterAuth with (ReadUncommitted) on mCore_AuthorizationDetails_{3}.iAuthorizationDetailId=tCore_MasterAuth.iAuthNodeId\r\n                                        where iLevel=(\r\n                                        Select iLevel+1 from mCore_AuthorizationDetails_{3}  with (ReadUncommitted) where iAuthorizationDetailId={0})\r\n                                        and mCore_AuthorizationDetails_{3}.iAuthorizationId in(Select iAuthorizationId from mCore_AuthorizationDetails_{3}  with (ReadUncommitted) where iAuthorizationDetailId={0})\r\n                                        and tCore_MasterAuth.iMasterId={2} and iMasterTypeId={1} and tCore_MasterAuth.bInActive=0 ", iAuthorizationDetailId, iMasterTypeId, iMasterId, 0);

                IDataReader drAuthorizations = null;
                DbCommand dbCommand = null;
                dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                drAuthorizations = (IDataReader)m_db.ExecuteReader(dbCommand);
                string strSeperatedAuthConfIds = string.Empty;
                // bFirstTime turns true after the first row, so it both places the commas and
                // reports whether anything was found.
                bool bFirstTime = false;
              
                while (drAuthorizations.Read())
                {
                    if (bFirstTime)
                    {
                        strSeperatedAuthConfIds += ",";
                    }
                    strSeperatedAuthConfIds += drAuthorizations["iAuthorizationDetailId"].ToString();
                    bFirstTime = true;
                }
                drAuthorizations.Close();
                if (bFirstTime)
                {
                    UpdateStatusIfLevelAlreadyExist(strSeperatedAuthConfIds, iMasterTypeId, iMasterId, ref strError);
                }
                return bFirstTime;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Resets to 0 the active stage rows on the listed nodes for one master, then the approver
        /// rows of those stages. The list goes straight into IN clauses, so it must be a non-empty
        /// comma list of ids. Neither command is given a transaction, so neither belongs to the
        /// caller's Trans. Errors are caught into strError, and if the first update fails the
        /// second does not run.
        /// </summary>
        void UpdateStatusIfLevelAlreadyExist(string striAuthorizationDetailId, int iMasterTypeId, int iMasterId, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format("update tCore_MasterAuth \r\n                                                set iStatus=0\r\n                                                where iAuthNodeId in({0})\r\n                                                and iMasterId={2} and iMasterTypeId={1} and bInActive=0", striAuthorizationDetailId, iMasterTypeId, iMasterId);
                DbCommand dbCommand = null;
                dbCommand = null;
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand);

                strSQL = "";
                // The subquery filters on bInActive, which the first update leaves unchanged, so
                // it finds the same stages that were just reset.
                strSQL = string.Format("update tCore_MasterAuthUsers set iStatus=0\r\n                                                where iAuthId in (select iAuthId from tCore_MasterAuth  With (ReadUncommitted) where iAuthNodeId in({0})\r\n                                                and iMasterId={2} and iMasterTypeId={1} and tCore_MasterAuth.bInActive=0)", striAuthorizationDetailId, iMasterTypeId, iMasterId);
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Writes the computed status to one active stage row inside the caller's transaction; an
        /// inactive row is left as it is. Errors go to strError without being thrown, which lets
        /// UpdateAuthorizationDetailsStatus continue with other stages.
        /// </summary>
        void UpdateAuthorizationStageStatus(int iStatus, int iAuthId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                DbCommand dbCommand = null;
                strSQL = string.Format(" update tCore_MasterAuth set iStatus={0} where iAuthId={1} and tCore_MasterAuth.bInActive=0 ", iStatus, iAuthId);
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, Trans);                          
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }

            
        }

        /// <summary>
        /// Gives the master row in the strMasterName table iAuthStatus 1 and iStatus 0 inside the
        /// caller's transaction. strMasterName must already be filled, for example by
        /// SetMasterAuthStatus. Errors are stored in strError and not thrown.
        /// </summary>
        public void KeepUnpostedFinalStatus(int iMasterId, int iKeepUnpostedFinalStatus, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strSQL = string.Empty;
                DbCommand dbCommand = null;
                strSQL = string.Format(" update {1} set iAuthStatus=1, iStatus=0 where iMasterId={0} ", iMasterId, strMasterName, iKeepUnpostedFinalStatus);
                dbCommand = m_db.GetSqlStringCommand(strSQL);
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, Trans);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

    }
}

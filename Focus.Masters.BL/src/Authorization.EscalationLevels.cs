/*
 * Handles an authorization escalation for one master record. CheckEscellation opens a connection
 * and transaction on the company database, then acts only when the current authorization node
 * cannot yet advance. It marks the node's user rows with a status chosen by the escalation
 * selection type. For Indefinitely it then tries to move to the next level, for Reject it sets the
 * master's authorization status, and for Hold it adds the escalation users and registers the next
 * escalation level. The helpers share the fields m_db, m_iMasterTypeId, m_iCompanyId and
 * m_iNewlyCreatedMasterId, which the callers set first.
 */
namespace Focus.Masters.BL
{
    public partial class Authorization
    {

        /// <summary>
        /// Copies the master type and company into the shared fields before anything else, so the
        /// helpers called below read this request's values.
        /// </summary>
        private void CheckEscellation(Focus.Masters.DataStructs.AuthorizationEscellationDetails objAuthorizationEscellationDetails, int iCompanyId)
        {
            System.Data.Common.DbConnection Conn = null;
            System.Data.Common.DbTransaction Trans = null;
            try
            {
                m_iMasterTypeId = objAuthorizationEscellationDetails.iMasterTypeId;
                m_iCompanyId = iCompanyId;


                int iMasterId = objAuthorizationEscellationDetails.iMasterId;

                int iErrorNo = 0; string strError = "";
                // The database wrapper is created once per instance for the company and reused by
                // every helper, since they all go through m_db.
                if (m_db == null)
                {
                    m_db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId, -1, false);
                }


                Conn = m_db.CreateConnection();
                Conn.Open();

                // This transaction is handed by reference to GoToNextLevel and
                // SetMasterAuthStatus, so their work runs on this connection.
                Trans = Conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);

                bool bCanGotoNextLevel = CheckCanGoToNextLevel(objAuthorizationEscellationDetails.iAuthId, iMasterId, ref strError);

                if (!bCanGotoNextLevel)
                {
                    // Selection types other than the three tested here leave the record untouched.
                    if (objAuthorizationEscellationDetails.iEscalationSelectionType == Focus.Masters.DataStructs.EsclationType.Indefinitely)
                    {
                        // GoToNextLevel repeats CheckCanGoToNextLevel itself after this status
                        // update, so it advances only if that second check passes.
                        UpdateEscellationStatusOfUsers(objAuthorizationEscellationDetails.iAuthId, 1);
                        GoToNextLevel(objAuthorizationEscellationDetails.iAuthId, m_iMasterTypeId, iMasterId, m_iCompanyId, ref Trans, ref iErrorNo, ref strError);
                    }
                    else if (objAuthorizationEscellationDetails.iEscalationSelectionType == Focus.Masters.DataStructs.EsclationType.Reject)
                    {
                        UpdateEscellationStatusOfUsers(objAuthorizationEscellationDetails.iAuthId, 2);
                        SetMasterAuthStatus(iMasterId, 4, iCompanyId, ref Trans, ref strError);
                    }
                    else if (objAuthorizationEscellationDetails.iEscalationSelectionType == Focus.Masters.DataStructs.EsclationType.Hold)
                    {
                        UpdateEscellationStatusOfUsers(objAuthorizationEscellationDetails.iAuthId, 8);
                        InsertEscellationUsers(objAuthorizationEscellationDetails.iAuthId, objAuthorizationEscellationDetails.iAuthorizationEscalationId);

                        // Registers the following level. For example, an escalation at level 2
                        // registers level 3.
                        RegisterEscellation(objAuthorizationEscellationDetails.iAuthorizationEscalationId, objAuthorizationEscellationDetails.iEscalationLevelNo + 1, m_iMasterTypeId, iMasterId);
                    }
                }
            }
            catch (System.Exception)
            { }
            finally
            {
                // The transaction is disposed before the connection that owns it.
                if (Trans != null) Trans.Dispose();
                if (Conn != null) Conn.Dispose();
            }
        }

        /// <summary>
        /// Sets the same status on every tCore_MasterAuthUsers row of the given authorization id.
        /// If no row matches, nothing changes.
        /// </summary>
        private void UpdateEscellationStatusOfUsers(int iAuthId, int iStatus)
        {
            try
            {
                string strSQL = string.Empty;
                System.Data.Common.DbCommand cmd = null;

                strSQL = "update tCore_MasterAuthUsers set iStatus=@iStatus where iAuthId=@iAuthId ";
                cmd = m_db.GetSqlStringCommand(strSQL);
                m_db.AddInParameter(cmd, "@iStatus", System.Data.DbType.Int32, iStatus);
                m_db.AddInParameter(cmd, "@iAuthId", System.Data.DbType.Int32, iAuthId);
                // A timeout of zero lets the command wait with no time limit.
                cmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(cmd);

            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Adds one user row under the given authorization id for each row of
        /// mCore_AuthorizationEscalationDetails_0 with the escalation id. Each row is inserted as a
        /// user (bRole 0) with zeroed status, date and time. No existing rows are checked, so
        /// repeated calls add the users again.
        /// </summary>
        private void InsertEscellationUsers(int iAuthorizationDetailId, int iAuthorizationEscalationId)
        {
            try
            {
                string strSQL = string.Empty;
                System.Data.Common.DbCommand cmd = null;
                strSQL = @" insert into tCore_MasterAuthUsers (iAuthId,bRole,iRoleOrUserId,iStatus,iAuthDate,iAuthTime)
                                        Select @iAuthId,0,iUserOrRoleID,0,0,0 from mCore_AuthorizationEscalationDetails_0
                                        where iAuthorizationEscalationId=@iAuthorizationEscalationId ";
                cmd = m_db.GetSqlStringCommand(strSQL);
                m_db.AddInParameter(cmd, "@iAuthId", System.Data.DbType.Int32, iAuthorizationDetailId);
                m_db.AddInParameter(cmd, "@iAuthorizationEscalationId", System.Data.DbType.Int32, iAuthorizationEscalationId);
                cmd.CommandTimeout = 0;
                m_db.ExecuteNonQuery(cmd);
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Advances the master to the next authorization level, but only when the node may advance,
        /// a next level exists and that level has not already been inserted.
        /// </summary>
        private void GoToNextLevel(int iAuthNodeId, int iMasterTypeId, int iMasterId, int iCompanyId, ref System.Data.Common.DbTransaction Trans, ref int iErrorNo, ref string strError)
        {
            try
            {
                m_iMasterTypeId = iMasterTypeId;
                m_iCompanyId = iCompanyId;
                // Records the master in the shared fields before the checks run.
                m_iNewlyCreatedMasterId = iMasterId;

                bool bCanGotoNextLevel = CheckCanGoToNextLevel(iAuthNodeId, iMasterId, ref strError);
                if (bCanGotoNextLevel)
                {
                    bool bnextLevelExists = false;
                    bnextLevelExists = DoesNextLevelExists(iAuthNodeId, ref strError);
                    if (bnextLevelExists)
                    {
                        // This check keeps a second call from creating the next level's
                        // authorization twice.
                        bool bExists = CheckNextLevelAlreadyInserted(iAuthNodeId, iMasterTypeId, iMasterId, ref strError);
                        if (!bExists)
                        {
                            GetMasterAuthorization(iMasterTypeId, iMasterId, m_iCompanyId, ref Trans, ref iErrorNo, ref strError, 0);
                        }
                    }
                }
            }
            catch (System.Exception)
            { }
        }
    }
}

using System;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Why a user could not be deleted, or that it was.
    /// </summary>
    public enum DeleteUserandGroupStatus
    {
        UserDeleted,
        UserHasTransactions,
        UserHasReports,
        UserHasView,
        UserHasPanel,
        UserHasPendingAuth,
        UserHasAuditLogAsSession,
        UserMasterBasedOnIt,
        DatabaseError
    }
}

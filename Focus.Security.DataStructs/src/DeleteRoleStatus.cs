using System;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Why a role could not be deleted, or that it was.
    /// </summary>
    public enum DeleteRoleStatus
    {
        Deleted,
        /// <summary>
        /// A user still has the role (as ERP or CRM role).
        /// </summary>
        AssignedToUser,
        DatabaseError
    }
}

using System;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Why a profile could not be deleted, or that it was.
    /// </summary>
    public enum DeleteProfileStatus
    {
        Deleted,
        /// <summary>
        /// A role still holds the profile.
        /// </summary>
        AssignedToRole,
        DatabaseError
    }
}

using System;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Why a profile could not be deleted, or that it was.
    /// </summary>
    public enum DeleteProfileStatus
    {
    }
}

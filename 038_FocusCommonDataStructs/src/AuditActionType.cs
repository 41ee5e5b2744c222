using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether a log entry starts (Create) or completes an action.
    /// </summary>
    public enum AuditActionType
    {
        Create
    }
}

using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether a log entry starts (Create) or completes an action.
    /// </summary>
    public enum AuditActionType
    {
        Create,
        /// <summary>Starts an entry: the same as Create (UpdateLog adds the row).</summary>
        Start = Create,
        End,
        /// <summary>Starts an entry as well (the same as Create).</summary>
        Insert = Create,
        Save
    }
}

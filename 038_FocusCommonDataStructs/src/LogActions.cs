using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The action a log entry records.
    /// </summary>
    public enum LogActions
    {
    }
}

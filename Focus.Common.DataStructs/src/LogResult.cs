namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The result a security log entry records (SecurityLog.Result): 0 until the action
    /// succeeded, Success (1) after.
    /// </summary>
    public enum LogResult
    {
        None = 0,
        Success = 1
    }
}

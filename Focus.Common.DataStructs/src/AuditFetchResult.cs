namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An audit entry's result (SecurityLog.Result) that the price books write when a run ends
    /// without an error message: -1, as SavePriceBook records it.
    /// </summary>
    public enum AuditFetchResult
    {
        Failed = -1
    }
}

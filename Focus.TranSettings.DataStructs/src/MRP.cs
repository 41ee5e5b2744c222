namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the MRP category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum MRP
    {
        MRPCosting,
        ProcessWiseIssueReceipt
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the receivables/payables category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum ARAP
    {
        ReceivableTag,
        PayableTag
    }
}

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The voucher tags (iTag&lt;n&gt; of tCore_Data_Tags_) by their use: the vendor's sub-ledger is
    /// tag 50, as the GST returns join the sub-ledger.
    /// </summary>
    public enum imap_Tags
    {
        Vendor = 50
    }
}

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Which transactions a report filter works on: the ordinary voucher set, or another one
    /// (the filter then offers the voucher fields of every voucher type).
    /// </summary>
    public enum TransactionSetType
    {
        Normal,
        Default
    }
}

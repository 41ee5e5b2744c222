namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kind of a bill-wise reference (iRefType): a new reference (0) or on account (1), as
    /// the voucher print names them; other values are adjustments against a bill.
    /// </summary>
    public enum BillType
    {
        NewReference = 0,
        OnAccount = 1
    }
}

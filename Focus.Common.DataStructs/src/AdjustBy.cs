namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How bills are matched when they are adjusted automatically: on account or against
    /// references, in date order (FIFO) or by reference/bill number or voucher. No source gives
    /// the values: numbered in order.
    /// </summary>
    public enum AdjustBy
    {
        On,
        Agst,
        Ref,
        FIFO,
        RefNo,
        BillNo,
        ByVoucher,
        ByRef_v2
    }
}

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher type kinds; numbered in order. The voucher classes (compared with
    /// iVoucherType &amp; 0xFF00, as 018's master customization does) take VTTYPE's values.
    /// </summary>
    public enum VoucherType
    {
        STOCKTRANSFEROUT,
        Sales = VTTYPE.SALES,
        Purchase = VTTYPE.PURCHASE,
        SalesReturn = VTTYPE.SALES_RETURN,
        ManualJournal = VTTYPE.JOURNAL,
        // receipts, as VoucherTypes numbers them
        Receipt = VoucherTypes.Receipt
    }
}

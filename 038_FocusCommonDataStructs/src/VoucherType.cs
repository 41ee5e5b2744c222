namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher type kinds; numbered in order.
    /// </summary>
    public enum VoucherType
    {
        STOCKTRANSFEROUT,
        // receipts, as VoucherTypes numbers them
        Receipt = VoucherTypes.Receipt
    }
}

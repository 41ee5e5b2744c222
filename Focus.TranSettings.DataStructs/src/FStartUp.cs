namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Voucher types and master types the start-up wizard creates; no source gives the numbers, numbered in order.
    /// </summary>
    public static class FStartUp
    {
        public enum VoucherType
        {
            PurchaseVoucher,
            PurchaseReturnVoucher,
            PurchaseSummary,
            PurchaseVoucherWithBatch,
            PurchaseOrder,
            PurchaseIndent,
            PurchaseGRN
        }

        public enum MasterType
        {
            Storer
        }
    }
}

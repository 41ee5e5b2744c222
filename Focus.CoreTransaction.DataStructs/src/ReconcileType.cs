namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Used by StockPostDetails.StockReconcileType; Manual is 0 and the default.
    /// </summary>
    public enum ReconcileType
    {
        Manual,
        Import,
        FocusVoucher,
        StockTake,
        // 008's StockReconciliation's name of a reconciliation from a voucher.
        Voucher = FocusVoucher,
        // 010's stock reconciliation: physical stock (by bins) against the books, then posted;
        // numbered on
        PhysicalStockVsFocusAndPost,
        PhysicalBinStockVsFocusAndPost
    }
}

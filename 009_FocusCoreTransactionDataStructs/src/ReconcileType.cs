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
        StockTake
    }
}

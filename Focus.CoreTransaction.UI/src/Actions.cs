namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The rights the stock reconciliation screen tests when its mode changes (LoadActions: the
    /// screen's action ids the user holds): posting the physical stock, loading the stock into the
    /// grid. No source gives their numbers: numbered from 1 (0 is no right).
    /// </summary>
    public enum Actions
    {
        StockReconciliation = 1,
        LoadStockInGrid
    }
}

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The stock screens a security log entry names (ScreenId): the stock reconciliation; no
    /// source gives the id: numbered in order.
    /// </summary>
    public enum StockSubScreens
    {
        StockReconciliation = 1
    }
}

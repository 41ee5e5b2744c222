namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The transaction screens a security log entry names (ScreenId): the budget status view; no
    /// source gives the id: numbered in order.
    /// </summary>
    public enum TransactionScreen
    {
        ViewBudgetStatus = 1
    }
}

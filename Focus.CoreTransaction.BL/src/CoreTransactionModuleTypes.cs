namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The core-transaction screens a security log entry names (ScreenId): the budget; no source
    /// gives the id: numbered in order.
    /// </summary>
    public enum CoreTransactionModuleTypes
    {
        Budget = 1
    }
}

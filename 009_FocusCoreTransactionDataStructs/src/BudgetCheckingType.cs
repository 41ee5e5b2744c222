namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// None is 0, so an unset value means no checking.
    /// </summary>
    public enum BudgetCheckingType
    {
        None,
        PreCommitted,
        Committed,
        Spent,
        Return
    }
}

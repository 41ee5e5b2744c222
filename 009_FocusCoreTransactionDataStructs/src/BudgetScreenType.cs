namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Define is 0, the default.
    /// </summary>
    public enum BudgetScreenType
    {
        Define,
        Revise
    }
}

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
        Return,
        // 008's budget planning names them so
        PreCommittedBudget = PreCommitted,
        CommittedBudget = Committed,
        SpentBudget = Spent,
        ReturnBudget = Return,
        // checking on the committed budget, and on committed and spent together; numbered on
        OnCommitted,
        OncommitedSpent
    }
}

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Define is 0, the default.
    /// </summary>
    public enum BudgetScreenType
    {
        Define,
        Revise,
        // 008's Budget: its other screens; numbered on.
        AddEditReviseBudget,
        AddReduceBudget,
        AppendBudget,
        ByAccount,
        DefineBudget = Define,
        TransferBudget = Revise + 5,
        ViewReviseBudget
    }
}

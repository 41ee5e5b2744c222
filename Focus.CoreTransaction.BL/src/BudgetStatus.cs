namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// What a budget row's authorization was asked for: an added or an edited budget; numbered in
    /// order, no source gives the numbers.
    /// </summary>
    public enum BudgetStatus
    {
        AddBudget,
        EditBudget
    }
}

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Preference field ids of the financials category Budget reads (whether budgets show, the base
    /// currency); no source gives the numbers: numbered in order. Kept beside Budget: its name
    /// would clash in the files that import both TranSettings namespaces.
    /// </summary>
    public enum Financials
    {
        ShowBudget,
        BaseCurrency
    }
}

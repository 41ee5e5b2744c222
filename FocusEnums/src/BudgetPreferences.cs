namespace FocusEnums
{
    /// <summary>
    /// The budget preferences (PreferenceCategories.Budget) 010's budget planning reads: the
    /// budget tag's master type (1, the field 041's BudgetPref.BudgetTag names), whether budgets
    /// are checked, by account group. No source gives the numbers of the checks: numbered on.
    /// </summary>
    public enum BudgetPreferences
    {
        TagName = 1,
        CheckBudget,
        CheckBudgetGroup
    }
}

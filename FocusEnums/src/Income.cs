namespace FocusEnums
{
    /// <summary>
    /// The account group preference (PreferenceCategories.AccountGroup) naming the income group 010's
    /// budget planning sums for its net figure. No source gives the number: the groups numbered in
    /// the order the screen keeps them (income, expense, assets, liability).
    /// </summary>
    public enum Income
    {
        IncomeId = 0
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the Budget preference category (the tag budgets are planned by). No
    /// source gives the ids: numbered in order from 1.
    /// </summary>
    public enum BudgetPref
    {
        BudgetTag = 1
    }
}

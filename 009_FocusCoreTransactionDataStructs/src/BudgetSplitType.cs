namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Implicit values from 0; the trailing comma adds no member.
    /// </summary>
    public enum BudgetSplitType
    {
        Yearly,
        HalfYearly,
        Quarterly,
        Monthly,
    }
}

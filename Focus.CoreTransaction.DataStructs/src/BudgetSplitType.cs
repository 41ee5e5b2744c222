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
        // 008's Budget: a budget not split (Normal, numbered on) and the quarter-wise split (Quarterly).
        Normal = Monthly + 1,
        QuarterWise = Quarterly
    }
}

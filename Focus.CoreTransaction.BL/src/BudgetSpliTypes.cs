namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// How a budget is split over the year (iSplitType): the same kinds and numbers as
    /// Focus.CoreTransaction.DataStructs.BudgetSplitType, the name some Budget pieces give it.
    /// </summary>
    public enum BudgetSpliTypes
    {
        Yearly,
        HalfYearly,
        Quarterly,
        Monthly
    }
}

namespace Focus.CoreTransaction.BusinessObjects
{
    /// <summary>
    /// How a budget is created (010's wndCreateBudget; 008's BudgetPlanning.GetValuesForSplitCreateBudget
    /// switches on the same ids): 1 the last year's budget plus a percentage, 2 the last year's
    /// actuals plus a percentage, 3 the last year's actuals, 4 straight line, 5 the appropriate history.
    /// </summary>
    public enum BudgetCreationMethod
    {
        SamePeriodLastYearBudgetPlus = 1,
        SamePeriodLastYearActualPlus = 2,
        SamePeriodLastYearActual = 3,
        StraightLine = 4,
        ShowAppropriateHistory = 5
    }
}

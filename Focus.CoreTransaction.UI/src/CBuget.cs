using Focus.CoreTransaction.BusinessObjects;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The budget creation methods as 010's budget plan names them, the ids wndCreateBudget hands
    /// back (BudgetCreationMethod): the last year's budget plus a percentage, the last year's
    /// actuals plus a percentage, the last year's actuals, projected from this year's actuals
    /// (straight line), the average of the history. The screen refuses the last two for the
    /// current year, as the budget planning screen refuses methods 4 and 5.
    /// </summary>
    public enum CBuget : short
    {
        Population = BudgetCreationMethod.SamePeriodLastYearBudgetPlus,
        ManualIncreaseOrDecrease = BudgetCreationMethod.SamePeriodLastYearActualPlus,
        PreviousYear = BudgetCreationMethod.SamePeriodLastYearActual,
        Projected = BudgetCreationMethod.StraightLine,
        Average = BudgetCreationMethod.ShowAppropriateHistory
    }
}

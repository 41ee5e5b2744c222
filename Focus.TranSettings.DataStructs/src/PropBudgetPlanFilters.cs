namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The fields of the budget plan preferences 010's budget planning import reads: under
    /// BudgetPlanTagFilters the budget control and the default plan type, under BudgetPlanTag the
    /// tag of the cost-centre plans and of the general-ledger plans. No source gives their ids:
    /// numbered in order.
    /// </summary>
    public enum PropBudgetPlanFilters
    {
        BudgetControl,
        BudgetPlanTypeDefault,
        MONCostCenterBudgetPlan,
        MONGLBudgetPlanTag
    }
}

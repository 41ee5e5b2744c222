namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The Output statuses with which the budget planning import is refused (010's
    /// wndBudgetPlanningImport shows one message for each): the plan name is not in the sheet, a
    /// tag does not exist, the plan failed its check. No source gives their numbers: numbered
    /// from 1, apart from OutputStatus.SuccessfulOperation.
    /// </summary>
    public enum COPAAccounts
    {
        InvalidBudgetPlanName = 1,
        InvalidBudgetPlanTag,
        CheckBudgetPlan
    }
}

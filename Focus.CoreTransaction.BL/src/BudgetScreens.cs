namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The budget screens a security log entry names (ScreenId); no source gives the ids: numbered in order.
    /// </summary>
    public enum BudgetScreens
    {
        BudgetMasterDetail = 1
    }
}

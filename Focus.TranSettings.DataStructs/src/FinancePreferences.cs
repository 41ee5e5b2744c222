namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// FinancePreferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FinancePreferences
    {
        BillAdjustmentForThisTranTag = 1,
        BillAdjustmentForThisTranTag3 = 2,
    }
}

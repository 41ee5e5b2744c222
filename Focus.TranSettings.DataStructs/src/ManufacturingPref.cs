namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// ManufacturingPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ManufacturingPref
    {
        CostingPercentages = 1,
        IssueBOMWise = 2,
        IssueExcessQty = 3,
        ProcWiseProdEntry = 4,
    }
}

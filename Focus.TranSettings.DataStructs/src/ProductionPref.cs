namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// ProductionPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum ProductionPref
    {
        WIP_Bin_Stock_Deviation = 1,
    }
}

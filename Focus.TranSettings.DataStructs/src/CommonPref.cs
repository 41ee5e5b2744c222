namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// CommonPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum CommonPref
    {
        VATInPURAdjustment = 1,
        VATInSALAdjustment = 2,
        VATOutPURAdjustment = 3,
        VATOutSALAdjustment = 4,
    }
}

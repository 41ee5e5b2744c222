namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// PreferenceRegisters: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum PreferenceRegisters
    {
        DefaultBatch = 1,
    }
}

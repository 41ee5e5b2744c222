namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// AlternateUnitPreferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum AlternateUnitPreferences
    {
        AlternateUnitenable = 1,
    }
}

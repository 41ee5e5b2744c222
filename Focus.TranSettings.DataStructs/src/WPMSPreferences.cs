namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// WPMSPreferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum WPMSPreferences
    {
        GenerateSkidManually = 1,
    }
}

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What the Pronghorn cache reloads; numbered in order.
    /// </summary>
    public enum ReloadValsSocket
    {
        Preferences,
        CLVoucherWiz
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the bins category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum Bins
    {
        ShowBinTrackingFields
    }
}

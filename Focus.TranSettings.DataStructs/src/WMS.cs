namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the WMS category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum WMS
    {
        EnableSkid,
        SkidNomenclature
    }
}

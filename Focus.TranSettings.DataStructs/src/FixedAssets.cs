namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the fixed-assets category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum FixedAssets
    {
        SLTag,
        DepartmentTag,
        ProjectTag,
        IncludeAssetsInPurchase
    }
}

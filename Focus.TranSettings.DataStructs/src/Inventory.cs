namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the inventory category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum Inventory
    {
        InputUnits,
        AltUnits,
        ShowProductAlias,
        AverageRateType,
        // 028's stock reservation popup: the inventory tag's master type; numbered on
        InvTag
    }
}

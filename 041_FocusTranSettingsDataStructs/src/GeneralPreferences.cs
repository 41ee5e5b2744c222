namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the general category; no source gives the numbers, numbered in order.
    /// </summary>
    public enum GeneralPreferences
    {
        SalesParty,
        PurchaseParty
    }
}

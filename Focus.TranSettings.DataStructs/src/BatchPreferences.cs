namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Batch expiry preference field ids 028's reservation reads from the batch category
    /// (PreferenceCategories.INV_BATCH); no source gives the numbers: numbered on from
    /// InventoryBatch's fields.
    /// </summary>
    public enum BatchPreferences
    {
        ALLOW_DURING_DAY_EXPIRE = 7,
        CANT_SELL_EXPIRE_IN_AFTER_DAYS,
        CANT_SELL_EXPIRE_IN_AFTER_DAYS_NO,
        CANT_SELL_EXPIRE_IN_AFTER_DAYS_INTERVAL
    }
}

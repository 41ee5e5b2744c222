namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// InventoryPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InventoryPref
    {
        SchemeTag = 1,
        Stock_Deviation = 2,
        // 028's bill adjustment: the base currency, the use of a local currency for fixed assets
        // and the local currency, as 026's AutoAdjustBills reads them (fields 10, 18, 24)
        BaseCurrency = 10,
        UseLocalCurrencyForFixedAssets = 18,
        LocalCurrency = 24,
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The currency settings 028's bill adjustment reads (PreferenceCategories.Currency): maintain a local currency and the local currency, as 026's AutoAdjustBills reads them (fields 18, 24).
    /// </summary>
    public enum EnumCurrencyPrefValues
    {
        EnableMaintainCurrency = 18,
        LocalCurrencyID = 24,
    }
}

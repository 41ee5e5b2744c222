namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The general settings 028's bill adjustment reads (PreferenceCategories.General): the base currency, as 026's AutoAdjustBills reads it (field 10).
    /// </summary>
    public enum GeneralPrefs
    {
        BaseCurrencyId = 10,
    }
}

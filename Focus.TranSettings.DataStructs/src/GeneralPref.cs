namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the general company preferences (PreferenceCategories.General_Com_Outlook).
    /// </summary>
    public enum GeneralPref
    {
        TagHeader,
        TagFixedAsset,
        HomeCurrency,
        RestrictCurrencyByBranch,
        UseLocalExchangeRate
    }
}

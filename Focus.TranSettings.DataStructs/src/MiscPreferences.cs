namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The miscellaneous preferences (PreferenceCategories.Miscellaneous) the product label
    /// reads: the company's base currency. No source gives the id: numbered from 0.
    /// </summary>
    public enum MiscPreferences
    {
        BaseCurrency
    }
}

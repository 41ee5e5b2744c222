namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The reporting preferences (PreferenceCategories.Reporting) 028's pending-link status hands
    /// to the report conversions. No source gives the ids: numbered from 0.
    /// </summary>
    public enum ReportingPreferences
    {
        WorkingDecimals,
        UseThousandsSeparator,
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the report-design preferences (PreferenceCategories.ReportDesigns_Common).
    /// </summary>
    public enum ReportPref
    {
        Print
    }
}

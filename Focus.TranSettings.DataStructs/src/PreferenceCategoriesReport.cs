namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The report preferences (PreferenceCategories.Report) 028's copy-document screen hands to
    /// the report conversions. No source gives the ids: numbered from 0.
    /// </summary>
    public enum PreferenceCategoriesReport
    {
        DefaultNoOfDecimals,
        UseBigNumberNotation,
        SelectDateMonthFirst,
    }
}

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the Dates category (PreferenceCategories.Dates): whether numbers
    /// show their digit-group separators. No source gives the id; numbered in order.
    /// </summary>
    public enum Dates_P
    {
        NumericSeparator
    }
}

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Preference categories (iCategory of cCore_PreferenceVal) the MRP module reads: category 0
    /// holds the FA tag (field 0) and inventory tag (field 1) master types, category 4 the
    /// company-wide settings such as the default currency (field 10), as the other parts read them.
    /// </summary>
    public enum Category
    {
        FA = 0,
        All = 4
    }
}

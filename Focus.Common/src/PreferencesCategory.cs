namespace Focus.Common
{
    /// <summary>
    /// Preference categories (cCore_PreferenceVal's iCategory) by the names 008's stock reservation
    /// check reads them: the inventory category, PreferenceCategories.Inventory's number.
    /// </summary>
    public enum PreferencesCategory
    {
        Inventory = 29
    }
}

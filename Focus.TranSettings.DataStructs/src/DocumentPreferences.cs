namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Tag preference field ids as 028's reservation names them (PreferenceCategories.DOCUMENTS,
    /// the tag category): field 1 the inventory tag, as 006's SQL reads it.
    /// </summary>
    public enum DocumentPreferences
    {
        INVENTORY_TAGGING = 1
    }
}

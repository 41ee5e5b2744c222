namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The display preferences (PreferenceCategories.Display) 028's pending-link status reads.
    /// No source gives the ids: numbered from 0.
    /// </summary>
    public enum DisplayPreferences
    {
        UseLocalDate,
    }
}

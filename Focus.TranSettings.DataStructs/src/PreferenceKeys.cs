namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The preferences of the category CompanyUsers: how a user's default language, outlet and
    /// counter (and the machine check, MAC address) are set. No source gives the stored numbers.
    /// </summary>
    public enum PreferenceKeys
    {
        DefaultLanguageAndCounter
    }
}

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference categories the login reads (iCategory of cCore_PreferenceText / cCore_PreferenceVal).
    /// </summary>
    public enum FPreferenceCategory
    {
        Mail,
        SMSOTP
    }
}

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Preference categories (cCore_PreferenceVal_{year}.iCategory) the reminders read: 4 the
    /// accounts preferences (Focus.Common.DataStructs.PreferenceTypeConstants.Account).
    /// </summary>
    public enum Category
    {
        AccountingPreferences = 4
    }
}

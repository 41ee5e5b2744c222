namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Fields of the accounts preferences (iFieldId in Category.AccountingPreferences) the
    /// reminders read: the general calendar (an mCal_Calendar id). No source gives its id.
    /// </summary>
    public enum AccPreferences
    {
        GeaneralCalendar
    }
}

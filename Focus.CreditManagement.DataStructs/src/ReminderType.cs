namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The kind of a reminder (tCore_Reminders_{year}.iType, stored as a short); no caller names a
    /// member, so none is declared.
    /// </summary>
    public enum ReminderType : short
    {
    }
}

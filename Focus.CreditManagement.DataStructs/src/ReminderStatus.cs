namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The status of a reminder's bill (tCore_Reminders_Consolidation_{year}.iStatus): 0 not yet
    /// sent (it goes out directly), 2 waiting for confirmation, as the reminder levels set it; 5 is
    /// the list filter's "every status" and no status. The others have no source: numbered on.
    /// </summary>
    public enum ReminderStatus : short
    {
        NotYetSent = 0,
        Auto = NotYetSent,
        PENDING = NotYetSent,
        Sent = 1,
        Success = Sent,
        ConfirmBefore = 2,
        Replied = 3,
        RESOLVED = 4,
        Deleted = 6,
        Moved = 7
    }
}

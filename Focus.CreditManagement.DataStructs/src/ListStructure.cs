using System.Collections.Generic;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The reminder levels (with their dates and bills) a reminder term's run has found due.
    /// </summary>
    public class ListStructure
    {
        public List<ReminderLevelsNDate> lstSelectedReminderLevelsNDate { get; set; }
    }
}

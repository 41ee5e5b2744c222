using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A work week of a calendar: a date range with its own shifts.
    /// </summary>
    [Serializable, DataContract]
    public class WorkWeek
    {
        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public int WorkWeekId { get; set; }

        [DataMember]
        public string WorkWeekName { get; set; }

        [DataMember]
        public int intFromDate { get; set; }

        [DataMember]
        public int intToDate { get; set; }

        [DataMember]
        public string FromDate { get; set; }

        [DataMember]
        public string ToDate { get; set; }

        [DataMember]
        public ShiftHeader[] WorkWeekShiftHeader { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// When a scheduled task (Task.RecurrenceType) runs: from which date/time (FDateTime's long
    /// value), at what time, how often (RecurrenceType, Frequency in minutes), and how the
    /// recurrence ends (RecurrenceEndType 0: after RecurrenceEndValue runs, 1: at the date
    /// RecurrenceEndValue, 2: never).
    /// </summary>
    [Serializable, DataContract]
    public class TaskSchedule
    {
        [DataMember]
        public int TaskScheduleId { get; set; }

        [DataMember]
        public string TaskScheduleName { get; set; }

        [DataMember]
        public long RecurrenceFromDate { get; set; }

        [DataMember]
        public Time StartTime { get; set; }

        [DataMember]
        public RecurrenceType RecurrenceType { get; set; }

        [DataMember]
        public int Frequency { get; set; }

        [DataMember]
        public byte RecurrenceEndType { get; set; }

        [DataMember]
        public long RecurrenceEndValue { get; set; }

        /// <summary>
        /// Monthly/yearly: true on a day number (StartEvery) of the month, false on a week day.
        /// </summary>
        [DataMember]
        public bool FrequencyMode { get; set; }

        [DataMember]
        public int StartEvery { get; set; }

        [DataMember]
        public int StartMonth { get; set; }

        [DataMember]
        public int SelectionType { get; set; }
    }
}

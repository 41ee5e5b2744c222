using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A recurrence rule as Calendar.GetHolidayList reads it: RecurrenceType 0/1 weekly, 2 monthly, 3 yearly; RecurenceEndType 0 after N occurrences, 1 end by a date, 2 never ending. Dates are packed ints.
    /// </summary>
    [Serializable, DataContract]
    public class CalendarTaskSchedule
    {
        [DataMember]
        public byte RecurrenceType { get; set; }

        [DataMember]
        public byte WeekEvery { get; set; }

        [DataMember]
        public byte WeekDay { get; set; }

        [DataMember]
        public bool FrequencyMode { get; set; }

        [DataMember]
        public byte SelectionType { get; set; }

        [DataMember]
        public byte MonthEvery { get; set; }

        [DataMember]
        public byte DayofTheMonth { get; set; }

        [DataMember]
        public byte MonthoftheYear { get; set; }

        [DataMember]
        public byte RecurenceEndType { get; set; }

        [DataMember]
        public int RecurenceStartDate { get; set; }

        [DataMember]
        public int RecurenceEndValue { get; set; }

        [DataMember]
        public byte HolidayType { get; set; }

        [DataMember]
        public bool IsRcurrenceEnable { get; set; }

        [DataMember]
        public int StartDate { get; set; }

        [DataMember]
        public int NoOfDays { get; set; }
    }
}

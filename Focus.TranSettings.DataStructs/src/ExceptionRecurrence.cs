/*
 * Carries one calendar exception in a single flat data contract, together with the fields of every
 * recurrence form. Only the groups that the chosen rule uses carry meaning, and the rest sit
 * unused beside them. Each date travels twice, as an int and as a string, and nothing here keeps
 * the two in step.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// An exception or holiday of a calendar (mCal_Exceptions) with its recurrence rule: daily, weekly (W*), monthly by day (MD*) or by weekday (MT*), yearly on a date (YO*) or on a weekday (YT*).
    /// </summary>
    [Serializable, DataContract]
    public class ExceptionRecurrence
    {
        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public int ExceptionId { get; set; }

        [DataMember]
        public string ExceptionName { get; set; }

        [DataMember]
        public bool IsHoliday { get; set; }

        [DataMember]
        public bool IsRecurring { get; set; }

        /// <summary>
        /// intFromDate and FromDate are separate auto-properties, so setting one never updates the
        /// other; fill both, and do the same for the ToDate pair.
        /// </summary>
        [DataMember]
        public int intFromDate { get; set; }

        [DataMember]
        public int intToDate { get; set; }

        [DataMember]
        public string FromDate { get; set; }

        [DataMember]
        public string ToDate { get; set; }

        [DataMember]
        public byte RecurrenceType { get; set; }

        [DataMember]
        public short DayAfterEveryDays { get; set; }

        [DataMember]
        public byte WRecurEveryWeek { get; set; }

        [DataMember]
        public byte WDayofWeek { get; set; }

        /// <summary>
        /// Being a bool, this chooses between just two monthly forms, matching the MD and MT groups
        /// that follow.
        /// </summary>
        [DataMember]
        public bool MonthSelectionType { get; set; }

        [DataMember]
        public byte MDDayofMonth { get; set; }

        [DataMember]
        public byte MDRecurAfterEveryMonth { get; set; }

        [DataMember]
        public byte MTSelection { get; set; }

        [DataMember]
        public byte MTDayofWeek { get; set; }

        [DataMember]
        public byte MTRecurAfterEveryMonth { get; set; }

        /// <summary>
        /// This is likewise a bool that chooses between the YO and YT yearly groups below.
        /// </summary>
        [DataMember]
        public bool YearSelectionType { get; set; }

        [DataMember]
        public byte YODay { get; set; }

        [DataMember]
        public byte YOMonth { get; set; }

        [DataMember]
        public byte YTSelection { get; set; }

        [DataMember]
        public byte YTDayofWeek { get; set; }

        [DataMember]
        public byte YTMonthofYear { get; set; }

        [DataMember]
        public int RecurrenceFromDate { get; set; }

        [DataMember]
        public byte RecurrenceEndType { get; set; }

        [DataMember]
        public int RecurrenceEndValue { get; set; }

        [DataMember]
        public byte HolidayType { get; set; }

        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// An array left out of the payload stays null after deserialization, so check it before
        /// looping.
        /// </summary>
        [DataMember]
        public ExceptionShiftDetails[] ExceptionShiftDetail { get; set; }
    }
}

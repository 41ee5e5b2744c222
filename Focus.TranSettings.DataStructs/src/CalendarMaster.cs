using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A calendar as it is saved and loaded: its header, shifts, exceptions, holidays and work weeks.
    /// </summary>
    [Serializable, DataContract]
    public class CalendarMaster
    {
        [DataMember]
        public CalHeaderDetails CalendarHeaderDetail { get; set; }

        [DataMember]
        public ShiftHeader[] ShiftHeaders { get; set; }

        [DataMember]
        public ExceptionRecurrence[] ExceptionsRecurrence { get; set; }

        [DataMember]
        public ExceptionRecurrence[] HolidayRecurrence { get; set; }

        [DataMember]
        public WorkWeek[] WorkWeekDetails { get; set; }
    }
}

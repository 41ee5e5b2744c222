using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One date of a calendar's holiday list: a holiday, or an exception when IsHoliday is false.
    /// </summary>
    [Serializable, DataContract]
    public class ListofHolidays
    {
        [DataMember]
        public Date HolidayDate { get; set; }

        [DataMember]
        public byte HolidayType { get; set; }

        [DataMember]
        public bool IsHoliday { get; set; }
    }
}

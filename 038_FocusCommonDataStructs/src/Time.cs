using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A time of day as the program stores it: one int packed as hour * 65536 | minute * 256 |
    /// second (as FConvert.IntToStringTime reads it), so that the ints of two times compare as the
    /// times do.
    /// </summary>
    [Serializable, DataContract]
    public class Time
    {
        public Time(int iHour, int iMinute, int iSecond)
        {
            Value = (iHour << 16) | (iMinute << 8) | iSecond;
        }

        /// <summary>
        /// The packed int of the time.
        /// </summary>
        [DataMember]
        public int Value { get; set; }

        /// <summary>
        /// The time now, to the second.
        /// </summary>
        public static Time Now
        {
            get
            {
                DateTime dtNow = DateTime.Now;
                return new Time(dtNow.Hour, dtNow.Minute, dtNow.Second);
            }
        }

        public static explicit operator int(Time objTime)
        {
            return objTime.Value;
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A time of day as the program stores it: one int packed as hour * 65536 | minute * 256 |
    /// second, so that the ints of two times compare as the times do.
    /// </summary>
    [Serializable, DataContract]
    public class Time
    {
        [DataMember]
        private int m_iValue;

        public Time(int iHour, int iMinute, int iSecond)
        {
            m_iValue = (iHour << 16) | (iMinute << 8) | iSecond;
        }

        public Time(int iTime)
        {
            m_iValue = iTime;
        }

        public Time(DateTime dtTime)
            : this(dtTime.Hour, dtTime.Minute, dtTime.Second)
        {
        }

        /// <summary>
        /// The packed int of the time.
        /// </summary>
        public int Value
        {
            get { return m_iValue; }
            set { m_iValue = value; }
        }

        public int Hours
        {
            get { return m_iValue >> 16; }
        }

        public int Minutes
        {
            get { return (m_iValue >> 8) & 0xFF; }
        }

        public int Seconds
        {
            get { return m_iValue & 0xFF; }
        }

        /// <summary>
        /// The time now, to the second.
        /// </summary>
        public static Time Now
        {
            get { return new Time(DateTime.Now); }
        }

        /// <summary>
        /// The packed int of a moment's time of day.
        /// </summary>
        public static int TimeToInt(DateTime dtTime)
        {
            return new Time(dtTime).Value;
        }

        public static DateTime IntToTime(int iTime)
        {
            return DateTime.Today.Add(new TimeSpan(iTime >> 16, (iTime >> 8) & 0xFF, iTime & 0xFF));
        }

        public override string ToString()
        {
            return string.Format("{0:00}:{1:00}:{2:00}", m_iValue >> 16, (m_iValue >> 8) & 0xFF, m_iValue & 0xFF);
        }

        public static implicit operator int(Time tmTime)
        {
            return tmTime.m_iValue;
        }

        public static explicit operator Time(int iTime)
        {
            return new Time(iTime);
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A date with its time as the program stores it (one long) and the calendar it is shown in.
    /// </summary>
    [Serializable, DataContract]
    public class FDateTime
    {
        [DataMember]
        private long m_lValue;

        [DataMember]
        private CalendarType m_eCalType;

        public FDateTime()
        {
        }

        public FDateTime(CalendarType eCalType)
        {
            m_eCalType = eCalType;
        }

        public FDateTime(long lValue, CalendarType eCalType)
        {
            m_lValue = lValue;
            m_eCalType = eCalType;
        }

        /// <summary>
        /// A stored date (Date int) and time (Time int) as one value: the date in the high 32 bits.
        /// </summary>
        public FDateTime(int iDate, int iTime, CalendarType eCalType)
            : this(((long)iDate << 32) | (uint)iTime, eCalType)
        {
        }

        /// <summary>
        /// The moment packed as the Date int (year * 65536 | month * 256 | day) in the high 32 bits
        /// and the time (hour * 65536 | minute * 256 | second) in the low 32 bits.
        /// </summary>
        public FDateTime(DateTime dtValue, CalendarType eCalType)
            : this(((long)Date.DateToInt(dtValue) << 32) | (long)((dtValue.Hour << 16) | (dtValue.Minute << 8) | dtValue.Second), eCalType)
        {
        }

        /// <summary>
        /// The stored long; two values compare as the moments do.
        /// </summary>
        public long Value
        {
            get { return m_lValue; }
            set { m_lValue = value; }
        }

        /// <summary>
        /// The moment the value stands for.
        /// </summary>
        public DateTime DateTime
        {
            get { return IntToDateTime(m_lValue); }
        }

        public int Hour
        {
            get { return (int)(m_lValue >> 16) & 0xFF; }
        }

        public int Minutes
        {
            get { return (int)(m_lValue >> 8) & 0xFF; }
        }

        public int Seconds
        {
            get { return (int)m_lValue & 0xFF; }
        }

        public static explicit operator long(FDateTime fdtValue)
        {
            return fdtValue.m_lValue;
        }

        /// <summary>
        /// Now as a stored date-time: today's date (Date) in the high 32 bits, the time of day
        /// (Time) in the low ones.
        /// </summary>
        public long NowLong(CalendarType eCalType)
        {
            return ((long)new Date().GetToday(eCalType).Value << 32) | (uint)Time.Now.Value;
        }

        /// <summary>
        /// Now, in the given calendar.
        /// </summary>
        public FDateTime NowFDateTime(CalendarType eCalType)
        {
            return new FDateTime(NowLong(eCalType), eCalType);
        }

        /// <summary>
        /// The moment a stored long (Date int in the high 32 bits, Time int in the low ones) stands for.
        /// </summary>
        public DateTime IntToDateTime(long lValue)
        {
            int iTime = (int)(lValue & 0xFFFFFFFF);
            return new Date().IntToDate((int)(lValue >> 32)).Add(new TimeSpan(iTime >> 16, (iTime >> 8) & 0xFF, iTime & 0xFF));
        }

        /// <summary>
        /// The moment the given hours, minutes and seconds later, in the same calendar.
        /// </summary>
        public FDateTime Add(int iHours, int iMinutes, int iSeconds)
        {
            return new FDateTime(IntToDateTime(m_lValue).Add(new TimeSpan(iHours, iMinutes, iSeconds)), m_eCalType);
        }

        public override string ToString()
        {
            return IntToDateTime(m_lValue).ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

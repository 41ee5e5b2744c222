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

        public static implicit operator DateTime(FDateTime fdtValue)
        {
            return fdtValue.DateTime;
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
        /// A stored date (the Date int) at midnight.
        /// </summary>
        public FDateTime(int iDate)
            : this((long)iDate << 32, CalendarType.Gregorian)
        {
        }

        /// <summary>
        /// A stored date-time long, in the Gregorian calendar.
        /// </summary>
        public FDateTime(long lValue)
            : this(lValue, CalendarType.Gregorian)
        {
        }

        public FDateTime(int iYear, int iMonth, int iDay, int iHour, int iMinute, int iSecond, CalendarType eCalType)
            : this(new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond), eCalType)
        {
        }

        public FDateTime(int iYear, int iMonth, int iDay, CalendarType eCalType)
            : this(iYear, iMonth, iDay, 0, 0, 0, eCalType)
        {
        }

        public int Year { get { return DateTime.Year; } }
        public int Month { get { return DateTime.Month; } }
        public int Day { get { return DateTime.Day; } }
        public DayOfWeek DayOfWeek { get { return DateTime.DayOfWeek; } }

        /// <summary>
        /// The earliest and the latest moment, in this value's calendar.
        /// </summary>
        public FDateTime MinValue
        {
            get { return new FDateTime(DateTime.MinValue, m_eCalType); }
        }

        public FDateTime MaxValue
        {
            get { return new FDateTime(DateTime.MaxValue, m_eCalType); }
        }

        /// <summary>
        /// The Date int (the high 32 bits) of a stored date-time.
        /// </summary>
        public int LongToInt(long lValue)
        {
            return (int)(lValue >> 32);
        }

        /// <summary>
        /// The Date int of a stored date-time (as LongToInt).
        /// </summary>
        public int IntToDate(long lValue)
        {
            return LongToInt(lValue);
        }

        /// <summary>
        /// The Time int (the low 32 bits) of a stored date-time.
        /// </summary>
        public int IntToTime(long lValue)
        {
            return (int)(lValue & 0xFFFFFFFF);
        }

        /// <summary>
        /// This moment moved by iCount of the given part (negative moves back).
        /// </summary>
        public FDateTime Add(int iCount, AddDateTime ePart)
        {
            switch (ePart)
            {
                case AddDateTime.Seconds:
                    return this + TimeSpan.FromSeconds(iCount);
                case AddDateTime.Minutes:
                    return this + TimeSpan.FromMinutes(iCount);
                case AddDateTime.Hours:
                    return this + TimeSpan.FromHours(iCount);
                default:
                    return this + TimeSpan.FromDays(iCount);
            }
        }

        public FDateTime Add(TimeSpan tsSpan)
        {
            return this + tsSpan;
        }

        public static TimeSpan operator -(FDateTime dtLeft, FDateTime dtRight)
        {
            return dtLeft.DateTime - dtRight.DateTime;
        }

        public static FDateTime operator +(FDateTime dtValue, TimeSpan tsSpan)
        {
            return new FDateTime(dtValue.DateTime.Add(tsSpan), dtValue.m_eCalType);
        }

        public static FDateTime operator -(FDateTime dtValue, TimeSpan tsSpan)
        {
            return new FDateTime(dtValue.DateTime.Subtract(tsSpan), dtValue.m_eCalType);
        }

        public static bool operator <(FDateTime dtLeft, FDateTime dtRight)
        {
            return dtLeft.m_lValue < dtRight.m_lValue;
        }

        public static bool operator >(FDateTime dtLeft, FDateTime dtRight)
        {
            return dtLeft.m_lValue > dtRight.m_lValue;
        }

        public static bool operator <=(FDateTime dtLeft, FDateTime dtRight)
        {
            return dtLeft.m_lValue <= dtRight.m_lValue;
        }

        public static bool operator >=(FDateTime dtLeft, FDateTime dtRight)
        {
            return dtLeft.m_lValue >= dtRight.m_lValue;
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

using System;
using System.Globalization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A date as the program stores it: one int packed as year * 65536 | month * 256 | day, so that
    /// the ints of two dates compare as the dates do. The calendar type says how the date is shown.
    /// </summary>
    [Serializable]
    public class Date
    {
        private const string DATE_FORMAT = "dd/MM/yyyy";

        private int m_iValue;
        private CalendarType m_eCalType;

        public Date()
        {
        }

        public Date(CalendarType eCalType)
        {
            m_eCalType = eCalType;
        }

        public Date(int iDate, CalendarType eCalType)
        {
            m_iValue = iDate;
            m_eCalType = eCalType;
        }

        public Date(int iYear, int iMonth, int iDay, CalendarType eCalType)
        {
            m_iValue = (iYear << 16) | (iMonth << 8) | iDay;
            m_eCalType = eCalType;
        }

        /// <summary>
        /// The packed int of the date.
        /// </summary>
        public int Value
        {
            get { return m_iValue; }
            set { m_iValue = value; }
        }

        public int Year
        {
            get { return m_iValue >> 16; }
        }

        public int Month
        {
            get { return (m_iValue >> 8) & 0xFF; }
        }

        public int Day
        {
            get { return m_iValue & 0xFF; }
            set { m_iValue = (m_iValue & ~0xFF) | (value & 0xFF); }
        }

        /// <summary>
        /// Today's date in the given calendar type.
        /// </summary>
        public Date GetToday(CalendarType eCalType)
        {
            return new Date(DateToInt(DateTime.Today), eCalType);
        }

        /// <summary>
        /// The date moved by iCount days, months or years.
        /// </summary>
        public Date Add(int iCount, DateAdd ePart)
        {
            DateTime dtDate = IntToDate(m_iValue);
            switch (ePart)
            {
                case DateAdd.Month:
                    dtDate = dtDate.AddMonths(iCount);
                    break;
                case DateAdd.Year:
                    dtDate = dtDate.AddYears(iCount);
                    break;
                default:
                    dtDate = dtDate.AddDays(iCount);
                    break;
            }
            return new Date(DateToInt(dtDate), m_eCalType);
        }

        /// <summary>
        /// The date moved by iCount days.
        /// </summary>
        public Date Add(int iCount)
        {
            return Add(iCount, DateAdd.Day);
        }

        /// <summary>
        /// The date's moment moved by a time of day.
        /// </summary>
        public DateTime Add(TimeSpan tsTime)
        {
            return IntToDate(m_iValue).Add(tsTime);
        }

        public DateTime IntToDate(int iDate)
        {
            return new DateTime(iDate >> 16, (iDate >> 8) & 0xFF, iDate & 0xFF);
        }

        public static int DateToInt(DateTime dtDate)
        {
            return (dtDate.Year << 16) | (dtDate.Month << 8) | dtDate.Day;
        }

        public static int DateToInt(Date dtDate)
        {
            return dtDate.Value;
        }

        /// <summary>
        /// The number of days from dtFrom to dtTo.
        /// </summary>
        public static int operator -(Date dtTo, Date dtFrom)
        {
            return (int)(dtTo.IntToDate(dtTo.m_iValue) - dtFrom.IntToDate(dtFrom.m_iValue)).TotalDays;
        }

        /// <summary>
        /// The number of the month's last day (28 to 31).
        /// </summary>
        public int LastDayOfMonth()
        {
            return DateTime.DaysInMonth(Year, Month);
        }

        public static bool operator <(Date dtLeft, Date dtRight)
        {
            return dtLeft.m_iValue < dtRight.m_iValue;
        }

        public static bool operator >(Date dtLeft, Date dtRight)
        {
            return dtLeft.m_iValue > dtRight.m_iValue;
        }

        /// <summary>
        /// A packed int as a date (the calendar type left as it is by default).
        /// </summary>
        public static implicit operator Date(int iDate)
        {
            return new Date { m_iValue = iDate };
        }

        public static implicit operator Date(DateTime dtDate)
        {
            return new Date(DateToInt(dtDate), CalendarType.Gregorian);
        }

        // implicit: 018's info panels pass a Date where the stored int is taken
        public static implicit operator int(Date dtDate)
        {
            return dtDate.m_iValue;
        }

        /// <summary>
        /// The date as a .NET DateTime (as the explicit conversion).
        /// </summary>
        public DateTime DotNetDate
        {
            get { return IntToDate(m_iValue); }
        }

        public static explicit operator DateTime(Date dtDate)
        {
            return dtDate.IntToDate(dtDate.m_iValue);
        }

        public override string ToString()
        {
            return IntToDate(m_iValue).ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date in the given format (e.g. "dd/MM/yyyy"), culture-independent as ToString().
        /// </summary>
        public string ToString(string sFormat)
        {
            return IntToDate(m_iValue).ToString(sFormat, CultureInfo.InvariantCulture);
        }
    }
}

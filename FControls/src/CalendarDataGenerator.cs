using System;
using System.Globalization;

namespace FControls
{
    /// <summary>
    /// Week numbers for the rows of a month calendar.
    /// </summary>
    public static class CalendarDataGenerator
    {
        /// <summary>
        /// The week of the year shown in row iRow (0 for the first) of the month's calendar whose
        /// weeks start on dayOfWeek, by the culture's week rule; -1 when that row holds no day of
        /// the month.
        /// </summary>
        public static int GetWeekNumber(int iYear, int iMonth, DayOfWeek dayOfWeek, System.Globalization.CalendarWeekRule weekRule, int iRow,
            DateTime dtFirstDayOfMonth, DateTime dtLastDayOfMonth)
        {
            int iLeadDays = ((int)dtFirstDayOfMonth.DayOfWeek - (int)dayOfWeek + 7) % 7;
            DateTime dtRowStart = dtFirstDayOfMonth.AddDays(7 * iRow - iLeadDays);
            DateTime dtRowEnd = dtRowStart.AddDays(6);
            if (dtRowEnd < dtFirstDayOfMonth || dtRowStart > dtLastDayOfMonth)
                return -1;
            DateTime dtInMonth = dtRowStart < dtFirstDayOfMonth ? dtFirstDayOfMonth : dtRowStart;
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dtInMonth, weekRule, dayOfWeek);
        }
    }
}

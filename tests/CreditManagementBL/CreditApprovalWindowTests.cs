/*
 * Calls ManageCredit's private GetFrequencyDates through reflection. For a frequency code, it
 * fills a start and an end date, both packed ints, through its first two by-reference arguments.
 * The tests check each window against today's date.
 */
using System;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CreditManagement.BL;
using Xunit;

namespace Focus.Tests.CreditManagementBL
{
    // The windows a credit-limit approval level counts earlier approvals in (no server needed).
    public class CreditApprovalWindowTests
    {
        private static int[] Window(short iFrequency)
        {
            // Reflection writes by-reference results back into this array, so the dates are read
            // from args after the call.
            object[] args = { 0, 0, iFrequency };
            typeof(ManageCredit).GetMethod("GetFrequencyDates", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ManageCredit(), args);
            return new[] { (int)args[0], (int)args[1] };
        }

        [Fact]
        public void WeekMonthHalfMonthAndYearHoldToday()
        {
            DateTime dtToday = DateTime.Now.Date;
            // Code 1 gives the Monday-to-Sunday week that holds today.
            int[] week = Window(1);
            DateTime dtMonday = new Date().IntToDate(week[0]);
            Assert.Equal(DayOfWeek.Monday, dtMonday.DayOfWeek);
            Assert.Equal(Date.DateToInt(dtMonday.AddDays(6)), week[1]);
            Assert.InRange(dtToday, dtMonday, dtMonday.AddDays(6));

            int iLast = DateTime.DaysInMonth(dtToday.Year, dtToday.Month);
            // Code 2 gives the calendar month, from the 1st to its last day.
            Assert.Equal(new[] { Date.DateToInt(new DateTime(dtToday.Year, dtToday.Month, 1)), Date.DateToInt(new DateTime(dtToday.Year, dtToday.Month, iLast)) }, Window(2));
            // Code 3 gives the half month: days 1 to 15, or day 16 to the month's last day.
            int[] half = Window(3);
            Assert.Equal(dtToday.Day < 16 ? 1 : 16, new Date().IntToDate(half[0]).Day);
            Assert.Equal(dtToday.Day < 16 ? 15 : iLast, new Date().IntToDate(half[1]).Day);
            // Code 4 gives the calendar year, 1 January to 31 December.
            Assert.Equal(new[] { Date.DateToInt(new DateTime(dtToday.Year, 1, 1)), Date.DateToInt(new DateTime(dtToday.Year, 12, 31)) }, Window(4));
            // An unhandled code such as 5 leaves both dates at 0.
            Assert.Equal(new[] { 0, 0 }, Window(5));
        }
    }
}

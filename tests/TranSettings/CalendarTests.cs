/*
 * Checks the recurrence walks of Calendar by calling them directly through reflection. Each test
 * gives one schedule rule and a date range, then compares the listed dates as text. A walk is
 * picked by its method name, one for each way a rule can end: never, after a count of occurrences,
 * or by an end date. Each test builds a CalendarTaskSchedule with only the fields its walk reads.
 * Range bounds are made by D in the same integer date form that the rule's date fields hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Xunit;

namespace Focus.Tests.TranSettings
{
    /// <summary>
    /// The recurrence walks that Calendar.GetHolidayList runs on each rule it reads.
    /// </summary>
    public class CalendarTests
    {
        /// <summary>
        /// Turns a calendar date into the integer form from Date.DateToInt, the form used both in
        /// rule fields and in range bounds.
        /// </summary>
        private static int D(int iYear, int iMonth, int iDay)
        {
            return Date.DateToInt(new DateTime(iYear, iMonth, iDay));
        }

        private static string[] Walk(string strEndType, CalendarTaskSchedule objRule, int iStart, int iEnd)
        {
            MethodInfo method = typeof(Calendar).GetMethod(strEndType, BindingFlags.NonPublic | BindingFlags.Instance);
            // The fourth argument is always true here. The walk returns a List<ListofHolidays>,
            // and its HolidayDate values are compared through ToString, which the expected strings
            // show as day/month/year.
            var lstDates = (List<ListofHolidays>)method.Invoke(new Calendar(), new object[] { objRule, iStart, iEnd, true });
            return lstDates.Select(p => p.HolidayDate.ToString()).ToArray();
        }

        [Fact]
        public void NeverEndingWeeklyRuleListsEachWeekdayAfterTheStartInTheRange()
        {
            // Every week on Monday (1), 1 to 31 January 2026 (the 1st is a Thursday).
            var objRule = new CalendarTaskSchedule { RecurrenceType = 1, WeekEvery = 1, WeekDay = 1 };
            // Monday 5 January is the first Monday after the start, and the next one, 2 February,
            // falls past the range end, so four dates remain.
            Assert.Equal(new[] { "05/01/2026", "12/01/2026", "19/01/2026", "26/01/2026" },
                Walk("EndTypeIsNeverEnding", objRule, D(2026, 1, 1), D(2026, 1, 31)));
        }

        [Fact]
        public void MonthlyDayRuleStaysInTheYearOfItsDatesAndWrapsIntoTheNext()
        {
            // The 15th every 2 months from 15 September 2023, three times: November, then January 2024.
            var objRule = new CalendarTaskSchedule { RecurrenceType = 2, DayofTheMonth = 15, MonthEvery = 2, RecurenceStartDate = D(2023, 9, 15), RecurenceEndValue = 3 };
            // The start date is not one of the three occurrences: the count goes 15 November, 15
            // January, 15 March, and crosses into 2024 when November plus 2 months passes
            // December.
            Assert.Equal(new[] { "15/11/2023", "15/01/2024", "15/03/2024" },
                Walk("EndTypeIsAfterNRecurence", objRule, D(2023, 1, 1), D(2024, 12, 31)));
        }

        [Fact]
        public void EndByYearlyRuleStopsAtTheEndDateAndKeepsOnlyTheRange()
        {
            // Every 25 December (fixed date) until the end of 2030, listed for 2026 to 2028.
            var objRule = new CalendarTaskSchedule { RecurrenceType = 3, DayofTheMonth = 25, MonthoftheYear = 12, RecurenceEndValue = D(2030, 12, 31) };
            // Here RecurenceEndValue holds an end date, not a count. The dates in 2029 and 2030
            // still fall before it but lie outside the range, so they are not listed.
            Assert.Equal(new[] { "25/12/2026", "25/12/2027", "25/12/2028" },
                Walk("EndTypeIsEndBy", objRule, D(2026, 1, 1), D(2028, 12, 31)));
        }

        [Fact]
        public void NthAndLastWeekdayRulesLandOnThatWeekday()
        {
            // First Thursday (4) of every month; January 2026 starts on a Thursday.
            var objMonthly = new CalendarTaskSchedule { RecurrenceType = 2, FrequencyMode = true, SelectionType = 1, DayofTheMonth = 4, MonthEvery = 1, RecurenceEndValue = D(2026, 12, 31) };
            // The range opens on 15 December 2025, after that month's first Thursday (4 December),
            // so the list begins in January.
            Assert.Equal(new[] { "01/01/2026", "05/02/2026", "05/03/2026" },
                Walk("EndTypeIsEndBy", objMonthly, D(2025, 12, 15), D(2026, 3, 31)));
            // Fourth Thursday of November, yearly.
            var objYearlyNth = new CalendarTaskSchedule { RecurrenceType = 3, FrequencyMode = true, SelectionType = 4, DayofTheMonth = 4, MonthoftheYear = 11, RecurenceEndValue = D(2030, 12, 31) };
            Assert.Equal(new[] { "26/11/2026", "25/11/2027", "23/11/2028" },
                Walk("EndTypeIsEndBy", objYearlyNth, D(2026, 1, 1), D(2028, 12, 31)));
            // Last Monday (1) of May, yearly.
            var objYearlyLast = new CalendarTaskSchedule { RecurrenceType = 3, FrequencyMode = true, SelectionType = 5, DayofTheMonth = 1, MonthoftheYear = 5, RecurenceEndValue = D(2030, 12, 31) };
            // In May 2027 the 31st is itself a Monday, so the last Monday is the month's last day.
            Assert.Equal(new[] { "25/05/2026", "31/05/2027", "29/05/2028" },
                Walk("EndTypeIsEndBy", objYearlyLast, D(2026, 1, 1), D(2028, 12, 31)));
        }
    }
}

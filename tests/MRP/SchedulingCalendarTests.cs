/*
 * Drives SchedulingCalendar's forward scheduling, backward scheduling and GetAvailableShiftOnDate
 * for calendar Cal on work centre WorkCenter. Before each test, the Calendar helpers reset the
 * static lists of CalendarStaticMethods to one shift a day plus any given holidays. Because those
 * lists are static, the tests that change them share the collection "MRP calendar caches", which
 * xUnit runs one test at a time. WorkCentreSlotTests joins that collection and reuses the helper.
 * Break timings added after the calendar is built still apply, as the maintenance tests show.
 */
using System;
using DravaTra.BL;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.MRP
{
    // 020's SchedulingCalendar laying an operation's hours over a calendar's shifts, with the
    // calendar caches filled as its constructor would load them (no server needed).
    [Collection("MRP calendar caches")]
    public class SchedulingCalendarTests
    {
        /// <summary>
        /// Cal and WorkCenter tie the shifts, holidays and breaks below to the calendar and work
        /// centre that the calls pass.
        /// </summary>
        const int Cal = 7, WorkCenter = 3;

        /// <summary>
        /// Internal, so WorkCentreSlotTests can reset the caches to a 09:00–17:00 calendar.
        /// </summary>
        internal static SchedulingCalendar Calendar(params DateTime[] holidays)
        {
            return Calendar(9, 17, holidays);
        }

        static SchedulingCalendar Calendar(int iFromHour, int iToHour, params DateTime[] holidays)
        {
            // Every list is cleared first, so no entries from an earlier test remain.
            CalendarStaticMethods.m_lstAllShiftList.Clear();
            for (byte day = 1; day <= 7; day++)   // one shift every day
                CalendarStaticMethods.m_lstAllShiftList.Add(new AllShiftList { iCalId = Cal, iDay = day, iShiftId = 1, iFrom = iFromHour << 16, iTo = iToHour << 16 });
            CalendarStaticMethods.m_lstWorkCenterRestrictions.Clear();
            CalendarStaticMethods.m_lstWorkCenterRestrictions.Add(new WorkCenterRestrictions { iCalId = Cal + 1, iWorkCenterId = WorkCenter });
            CalendarStaticMethods.m_lstWorkWeekRestrictions.Clear();
            CalendarStaticMethods.m_lstBreakTimings.Clear();
            CalendarStaticMethods.m_lstHoliDays.Clear();
            CalendarStaticMethods.m_lstHoliDays.Add(new ListofHolidaysForSchedule { CalId = Cal + 1, HolidayDate = new Date(0, CalendarType.Gregorian), ToHolidayDate = new Date(0, CalendarType.Gregorian) });
            // Each holiday closes shift 1 of calendar Cal for one whole day, from and to the same
            // date.
            foreach (DateTime d in holidays)
                CalendarStaticMethods.m_lstHoliDays.Add(new ListofHolidaysForSchedule { CalId = Cal, IsHoliday = true, ShiftIds = new[] { 1 },
                    HolidayDate = new Date(Date.DateToInt(d), CalendarType.Gregorian), ToHolidayDate = new Date(Date.DateToInt(d), CalendarType.Gregorian) });
            // A new instance each call, built after the lists are in place.
            return new SchedulingCalendar(1, Cal);
        }

        static DateTime Forward(SchedulingCalendar cal, DateTime start, double hours)
        {
            FDateTime dtStart = new FDateTime(start, CalendarType.Gregorian);
            bool bSameShift = false;
            // Only the returned end is checked; the start and bSameShift passed by ref are not
            // read back.
            return cal.ForwardSchedule(WorkCenter, ref dtStart, hours, Cal, ref bSameShift, 1).DateTime;
        }

        [Fact]
        public void ForwardScheduleRunsOverIntoTheNextDaysShift()
        {
            // 7 h left on Monday (10:00-17:00), the other 3 h from Tuesday's 09:00.
            Assert.Equal(new DateTime(2024, 1, 2, 12, 0, 0), Forward(Calendar(), new DateTime(2024, 1, 1, 10, 0, 0), 10));
        }

        [Fact]
        public void BackwardScheduleFindsTheStartFromTheDueTime()
        {
            FDateTime dtEnd = new FDateTime(new DateTime(2024, 1, 2, 12, 0, 0), CalendarType.Gregorian);
            bool bSameShift = false;
            // Back from 12:00 on the next day: 3 h of its 09:00–12:00, then 7 h of the day before,
            // back to 10:00.
            Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), Calendar().BackwardSchedule(WorkCenter, ref dtEnd, 10, Cal, ref bSameShift, 1).DateTime);
        }

        [Fact]
        public void ForwardScheduleRunsThroughAnOvernightShift()
        {
            // 22:00-06:00: Monday 23:00 plus 4 h ends Tuesday 03:00 in the same shift.
            Assert.Equal(new DateTime(2024, 1, 2, 3, 0, 0), Forward(Calendar(22, 6), new DateTime(2024, 1, 1, 23, 0, 0), 4));
        }

        [Fact]
        public void AMaintenanceWindowInsideTheRunPushesItsEnd()
        {
            SchedulingCalendar cal = Calendar();
            // Added after the calendar is built, yet the run still skips it, because the
            // scheduling call reads the static list when it runs.
            CalendarStaticMethods.m_lstBreakTimings.Add(new BreakTimings { iWorkcenterId = WorkCenter, dtStart = new DateTime(2024, 1, 1, 12, 0, 0), dtEnd = new DateTime(2024, 1, 1, 13, 0, 0) });
            // 10:00–12:00 gives 2 h, the 12:00–13:00 window is skipped, and 13:00–15:00 gives the
            // other 2 h.
            Assert.Equal(new DateTime(2024, 1, 1, 15, 0, 0), Forward(cal, new DateTime(2024, 1, 1, 10, 0, 0), 4));
        }

        [Fact]
        public void AMaintenanceWindowInsideABackwardRunMovesItsStart()
        {
            SchedulingCalendar cal = Calendar();
            CalendarStaticMethods.m_lstBreakTimings.Add(new BreakTimings { iWorkcenterId = WorkCenter, dtStart = new DateTime(2024, 1, 1, 12, 0, 0), dtEnd = new DateTime(2024, 1, 1, 13, 0, 0) });
            FDateTime dtEnd = new FDateTime(new DateTime(2024, 1, 1, 15, 0, 0), CalendarType.Gregorian);
            bool bSameShift = false;
            // Back from 15:00: 2 h to 13:00, then across the window, then 2 h more to 10:00.
            Assert.Equal(new DateTime(2024, 1, 1, 10, 0, 0), cal.BackwardSchedule(WorkCenter, ref dtEnd, 4, Cal, ref bSameShift, 1).DateTime);
        }

        [Fact]
        public void ForwardScheduleRunsAfterABackwardScheduleOnTheSameCalendar()
        {
            SchedulingCalendar cal = Calendar();
            FDateTime dtEnd = new FDateTime(new DateTime(2024, 1, 1, 15, 0, 0), CalendarType.Gregorian);
            bool bSameShift = false;
            Assert.Equal(new DateTime(2024, 1, 1, 13, 0, 0), cal.BackwardSchedule(WorkCenter, ref dtEnd, 2, Cal, ref bSameShift, 1).DateTime);
            // The backward run must leave behind no state that shifts a later forward run: 10:00
            // plus 2 h still ends at 12:00.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), Forward(cal, new DateTime(2024, 1, 1, 10, 0, 0), 2));
        }

        [Fact]
        public void TheAvailableShiftForTodayIsTheNextDaysShiftStart()
        {
            // DateTime.Now keeps the date current. The expected answer is the next day's 09:00
            // even though 10:00 lies inside today's shift.
            DateTime dtToday = DateTime.Now.Date;
            FDateTime dtAt = new FDateTime(dtToday.AddHours(10), CalendarType.Gregorian);
            Assert.Equal(dtToday.AddDays(1).AddHours(9), Calendar().GetAvailableShiftOnDate(dtAt, WorkCenter, Cal, 1));
        }

        [Fact]
        public void ForwardScheduleSkipsAHoliday()
        {
            // 7 h on the first day, the holiday skipped, then 3 h from 09:00 on the day after it,
            // ending at 12:00.
            Assert.Equal(new DateTime(2024, 1, 3, 12, 0, 0), Forward(Calendar(new DateTime(2024, 1, 2)), new DateTime(2024, 1, 1, 10, 0, 0), 10));
        }
    }
}

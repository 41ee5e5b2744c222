/*
 * Calls two private AddReminder methods through reflection. GetApplicableReminderLevels lists the
 * reminder levels whose date has been reached by a given day, counting from the bill's due date.
 * GetSendReminderDate finds a repeat date for a frequency type, an interval and a repeat count.
 * All dates are packed Gregorian Date values.
 */
using System.Collections.Generic;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CreditManagement.BL;
using Focus.CreditManagement.DataStructs;
using Xunit;

namespace Focus.Tests.CreditManagementBL
{
    // The reminder levels due for a bill and the dates reminders repeat on (no server needed).
    public class ReminderDatesTests
    {
        /// <summary>
        /// A fixed due date that every case counts from; Value is the packed int form.
        /// </summary>
        private static readonly int Due = new Date(2026, 3, 20, CalendarType.Gregorian).Value;

        private static List<ReminderLevelsNDate> Levels(int iToday, params ReminderTermsDetailsDs[] arrLevels)
        {
            MethodInfo m = typeof(AddReminder).GetMethod("GetApplicableReminderLevels", BindingFlags.NonPublic | BindingFlags.Instance);
            PendingBills objBill = new PendingBills { DueDate = Due, VoucherId = 9 };
            // The levels are copied into a new list, and the bill carries voucher id 9 so the test
            // can see it in the results.
            return (List<ReminderLevelsNDate>)m.Invoke(new AddReminder(), new object[] { 1, new List<ReminderTermsDetailsDs>(arrLevels), objBill, iToday });
        }

        [Fact]
        public void LevelsBeforeAndAfterTheDueDateAreDueOnceTheirDateIsReached()
        {
            // DueDateVal -3 with Days puts this level three days before the due date.
            ReminderTermsDetailsDs objBefore = new ReminderTermsDetailsDs { ReminderDetailId = 1, DueDateTypeId = DueDateType.Days, DueDateVal = -3 };
            // DueDateVal 2 with Weeks puts this level two weeks after the due date.
            ReminderTermsDetailsDs objAfter = new ReminderTermsDetailsDs { ReminderDetailId = 2, DueDateTypeId = DueDateType.Weeks, DueDateVal = 2 };
            // Today is two days before the due date.
            List<ReminderLevelsNDate> lst = Levels(new Date(2026, 3, 18, CalendarType.Gregorian).Value, objBefore, objAfter);
            // Only the earlier level's date, three days before due, has passed; the other level
            // lies two weeks ahead.
            Assert.Single(lst);
            Assert.Equal(new Date(2026, 3, 17, CalendarType.Gregorian).Value, lst[0].ReminderDate);
            // Each result carries the bill's voucher id.
            Assert.Equal(9, lst[0].VoucherId);

            // Today is exactly two weeks after the due date.
            lst = Levels(new Date(2026, 4, 3, CalendarType.Gregorian).Value, objBefore, objAfter);
            Assert.Equal(2, lst.Count);
            // The later level counts on its own date, so a level is due on the day itself and not
            // only after it.
            Assert.Equal(new Date(2026, 4, 3, CalendarType.Gregorian).Value, lst[1].ReminderDate);
        }

        [Fact]
        public void RepeatsFallEveryNDaysWeeksOrMonthsAfterTheLevel()
        {
            MethodInfo m = typeof(AddReminder).GetMethod("GetSendReminderDate", BindingFlags.NonPublic | BindingFlags.Instance);
            AddReminder objReminder = new AddReminder();
            // Weeks with interval 2 and repeat 1 lands two weeks after the base date.
            Assert.Equal(new Date(2026, 4, 3, CalendarType.Gregorian).Value, m.Invoke(objReminder, new object[] { 1, Due, (int)FrequencyType.Weeks, 2, 1 }));
            // Months with interval 2 lands two months later, on the same day of the month.
            Assert.Equal(new Date(2026, 5, 20, CalendarType.Gregorian).Value, m.Invoke(objReminder, new object[] { 1, Due, (int)FrequencyType.Months, 2, 1 }));
            // the second repeat on the 15th of the month: the month after the level's
            Assert.Equal(new Date(2026, 4, 15, CalendarType.Gregorian).Value, m.Invoke(objReminder, new object[] { 1, Due, (int)FrequencyType.MonthDate, 30, 2 }));
        }

        [Fact]
        public void ADay31RepeatInAThirtyDayMonthFallsOnItsLastDay()
        {
            MethodInfo m = typeof(AddReminder).GetMethod("GetSendReminderDate", BindingFlags.NonPublic | BindingFlags.Instance);
            int iBase = new Date(2026, 4, 20, CalendarType.Gregorian).Value;
            // The base is the 20th of a thirty-day month; repeat 1 on day 31 falls in that same
            // month and moves back to its last day, the 30th.
            Assert.Equal(new Date(2026, 4, 30, CalendarType.Gregorian).Value, m.Invoke(new AddReminder(), new object[] { 1, iBase, (int)FrequencyType.MonthDate, 31, 1 }));
        }
    }
}

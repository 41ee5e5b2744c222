/*
 * Calls AdvanceScheduling's private SearchForSlot and SearchForContinuousSlotManual by reflection,
 * against bookings placed directly in its private Allocations list, all on work centre 3. Each
 * test first calls SchedulingCalendarTests.Calendar to reset the shared static calendar caches,
 * which is why this class is in the same xUnit collection. Each test builds its own
 * AdvanceScheduling, so bookings never carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DravaTra.BL;
using DravaTra.DataStructs;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.MRP
{
    // 020's AdvanceScheduling books a job on a work centre (SearchForSlot): setup, teardown and the
    // time per unit times the quantity over the calendar's shifts (09:00-17:00), before the work
    // centre's first booking when it ends by then, else after the booking it would start in.
    [Collection("MRP calendar caches")]
    public class WorkCentreSlotTests
    {
        /// <summary>
        /// Always the same day, so the tests compare times only.
        /// </summary>
        static FDateTime At(int hour, int minute = 0)
        {
            return new FDateTime(new DateTime(2024, 1, 1, hour, minute, 0), CalendarType.Gregorian);
        }

        static TimeData Book(AdvanceScheduling objScheduling, FDateTime dtAfter, double dQty)
        {
            // Setup 1 h, teardown 0.5 h and 0.25 h per unit, so a job of q units takes 1.5 + 0.25
            // × q hours.
            var arrCapacities = new List<CapacitiesData> { new CapacitiesData { iCategory = 0, dSetupTime = 1, dTeardownTime = 0.5, dSingleTime = 0.25, dMinQty = 1 } };
            // Invoke passes these in parameter order. The 3 and 7 match Booked's work centre and
            // the helper calendar's Cal.
            object[] arrArgs = { 3, dQty, true, 1, 7, arrCapacities, dtAfter, 0.0, 0.0, 1 };
            MethodInfo objSearch = typeof(AdvanceScheduling).GetMethod("SearchForSlot", BindingFlags.NonPublic | BindingFlags.Instance);
            // Only the first time span of the returned allocation is checked.
            return ((AllocationData)objSearch.Invoke(objScheduling, arrArgs)).arrTimeData[0];
        }

        static void Booked(AdvanceScheduling objScheduling, params int[] arrHours)
        {
            // The bookings go into the instance's own private list, so the searches on that same
            // instance see them.
            var lstAllocations = (List<Allocations>)typeof(AdvanceScheduling).GetField("Allocations", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objScheduling);
            for (int i = 0; i < arrHours.Length; i += 2)   // one entry of the work centre per booking
            {
                var objBooking = new Allocations { iWorkCenter = 3 };
                objBooking.Data.Add(new AllocationData { arrTimeData = new List<TimeData> { new TimeData { dtStart = At(arrHours[i]), dtEnd = At(arrHours[i + 1]) } } });
                lstAllocations.Add(objBooking);
            }
        }

        [Fact]
        public void AJobKeepsClearOfTheBookingsInEveryEntryOfItsWorkCentre()
        {
            SchedulingCalendarTests.Calendar();
            var objScheduling = new AdvanceScheduling();
            // Two entries given out of order, 13–14 before 10–12, so the search must check every
            // entry, not just the first or the earliest.
            Booked(objScheduling, 13, 14, 10, 12);

            TimeData objJob = Book(objScheduling, At(9), 2);             // 09:00-11:00 would run into 10:00-12:00
            // 12:00–14:00 would then hit 13:00–14:00, so the job starts when that booking ends.
            Assert.Equal(new[] { At(14).DateTime, At(16).DateTime }, new[] { objJob.dtStart.DateTime, objJob.dtEnd.DateTime });
        }

        [Fact]
        public void AManualSlotMovesPastABookingThatHoldsItWhole()
        {
            SchedulingCalendarTests.Calendar();
            var objScheduling = new AdvanceScheduling();
            // One booking covering the whole 09:00–17:00 shift.
            Booked(objScheduling, 9, 17);
            var arrCapacities = new List<CapacitiesData> { new CapacitiesData { iCategory = 0, dUsage = 2, dUsageMat = 2 } };
            object[] arrArgs = { 3, 2m, 1, 7, arrCapacities, At(10), 0.0, 0.0, 1 };
            MethodInfo objSearch = typeof(AdvanceScheduling).GetMethod("SearchForContinuousSlotManual", BindingFlags.NonPublic | BindingFlags.Instance);
            TimeData objSlot = ((AllocationData)objSearch.Invoke(objScheduling, arrArgs)).arrTimeData[0];
            // The slot starts at the booking's end, 17:00, which is also the shift's end, so its 2
            // h run in the next day's 09:00–11:00.
            Assert.Equal(new[] { At(17).DateTime, new DateTime(2024, 1, 2, 11, 0, 0) }, new[] { objSlot.dtStart.DateTime, objSlot.dtEnd.DateTime });
        }

        [Fact]
        public void AJobTakesItsSetupTeardownAndUnitTimesAroundTheBooking()
        {
            SchedulingCalendarTests.Calendar();
            var objScheduling = new AdvanceScheduling();
            Booked(objScheduling, 13, 14);

            TimeData objBefore = Book(objScheduling, At(9), 2);         // 1 + 0.5 + 2 x 0.25 = 2 h, ends by 13:00
            Assert.Equal(new[] { At(9).DateTime, At(11).DateTime }, new[] { objBefore.dtStart.DateTime, objBefore.dtEnd.DateTime });
            // fCapValue holds the same 2 booked hours.
            Assert.Equal(2.0, objBefore.fCapValue, 6);

            TimeData objAfter = Book(objScheduling, At(13, 30), 4);    // 2.5 h, from the booking's end
            // 13:30 falls inside the 13:00–14:00 booking, so the 2.5 h run from 14:00 to 16:30.
            Assert.Equal(new[] { At(14).DateTime, At(16, 30).DateTime }, new[] { objAfter.dtStart.DateTime, objAfter.dtEnd.DateTime });
        }
    }
}

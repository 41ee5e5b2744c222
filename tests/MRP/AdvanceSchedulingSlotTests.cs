using System;
using System.Collections.Generic;
using DravaTra.BL;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.MRP
{
    // 020's AdvanceScheduling orders a work centre's booked slots (TimeSlots) by their start only,
    // as the reverse slot search walks them: a later-ending slot that starts earlier comes first.
    public class AdvanceSchedulingSlotTests
    {
        static FDateTime At(int hour)
        {
            return new FDateTime(new DateTime(2024, 3, 4, hour, 0, 0), CalendarType.Gregorian);
        }

        [Fact]
        public void SlotsSortByStartOnly()
        {
            var late = new AdvanceScheduling.TimeSlots { iScheduleId = 1, dtStart = At(10), dtEnd = At(11) };
            var early = new AdvanceScheduling.TimeSlots { iScheduleId = 2, dtStart = At(8), dtEnd = At(12) };
            var sameStart = new AdvanceScheduling.TimeSlots { iScheduleId = 3, dtStart = At(8), dtEnd = At(9) };
            var slots = new List<AdvanceScheduling.TimeSlots> { late, early };
            slots.Sort();
            Assert.Equal(new long[] { 2, 1 }, slots.ConvertAll(s => s.iScheduleId).ToArray());
            Assert.Equal(0, early.CompareTo(sameStart));
        }
    }
}

/*
 * Packs dates the way the period logic does, runs each period option for 13 Dec 2026, and checks
 * the start and end it writes back through its ref arguments.
 */
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The hold/unhold stock screen's period picker: the range each period gives around the
    // accounting date (packed year·65536+month·256+day).
    public class DatePeriodTests
    {
        /// <summary>
        /// The OR equals the sum in the class comment because month and day each fit in eight bits.
        /// </summary>
        private static int D(int y, int m, int d) { return (y << 16) | (m << 8) | d; }

        /// <summary>
        /// Start of week 0 begins the week on Sunday and 1 on Monday. Half-year and fortnight
        /// periods stop at the date itself, the fortnight being the 14 days 30 Nov to 13 Dec.
        /// </summary>
        [Theory]
        [InlineData(DateOptions.Weekly, 0, 2026, 12, 13, 2026, 12, 19)]   // 13 Dec 2026 is a Sunday
        [InlineData(DateOptions.Weekly, 1, 2026, 12, 7, 2026, 12, 13)]
        [InlineData(DateOptions.Monthly, 0, 2026, 12, 1, 2026, 12, 31)]
        [InlineData(DateOptions.Quarterly, 0, 2026, 10, 1, 2026, 12, 31)]
        [InlineData(DateOptions.HalfYearly, 0, 2026, 7, 1, 2026, 12, 13)]
        [InlineData(DateOptions.Fortnight, 0, 2026, 11, 30, 2026, 12, 13)]
        public void PeriodAroundTheDate(DateOptions eOption, int iStartOfWeek, int y1, int m1, int d1, int y2, int m2, int d2)
        {
            int iStart = 0, iEnd = 0;
            RDCommon.ApplyDateSetting(eOption, CalendarType.Gregorian, D(2026, 12, 13), iStartOfWeek, ref iStart, ref iEnd);
            Assert.Equal(D(y1, m1, d1), iStart);
            Assert.Equal(D(y2, m2, d2), iEnd);
        }

        [Fact]
        public void CustomKeepsTheRange()
        {
            int iStart = D(2026, 1, 5), iEnd = D(2026, 2, 5);
            // Custom leaves whatever the ref arguments already held.
            RDCommon.ApplyDateSetting(DateOptions.Custom, CalendarType.Gregorian, D(2026, 12, 13), 0, ref iStart, ref iEnd);
            Assert.Equal(D(2026, 1, 5), iStart);
            Assert.Equal(D(2026, 2, 5), iEnd);
        }
    }
}

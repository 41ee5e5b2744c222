using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Xunit;

namespace Focus.Tests.CoreTransactionBL
{
    // The periods a budget year is split into (no server needed).
    public class BudgetPlanningTests
    {
        private static int D(int y, int m, int d) { return new Date(y, m, d, CalendarType.Gregorian).Value; }

        [Fact]
        public void AYearSplitsIntoMonthStartsOrIntoWeeksFromTheWeekStartDay()
        {
            BudgetPlanning objPlanning = new BudgetPlanning();
            List<int> lstMonths = objPlanning.SplitDates("Weekly", D(2026, 4, 1), 1);
            Assert.Equal(12, lstMonths.Count);
            Assert.Equal(D(2026, 5, 1), lstMonths[1]);
            Assert.Equal(D(2027, 3, 1), lstMonths[11]);

            // 1 Apr 2026 is a Wednesday: the first week runs to Monday 6 Apr, the last ends at the year's end
            List<int> lstWeeks = objPlanning.SplitDates("Monthly", D(2026, 4, 1), 1);
            Assert.Equal(new[] { D(2026, 4, 1), D(2026, 4, 6), D(2026, 4, 13) }, lstWeeks.GetRange(0, 3));
            Assert.Equal(new[] { D(2027, 3, 29), D(2027, 4, 1) }, lstWeeks.GetRange(lstWeeks.Count - 2, 2));
            Assert.Empty(objPlanning.SplitDates("None", D(2026, 4, 1), 1));
        }
    }
}

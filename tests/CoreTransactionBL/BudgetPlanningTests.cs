using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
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

        // 6 Apr 2026 is a Monday: the first week starts on it once and runs to the next Monday
        [Fact]
        public void AYearStartingOnTheWeekStartDayListsItsFirstDayOnce()
        {
            List<int> lstWeeks = new BudgetPlanning().SplitDates("Monthly", D(2026, 4, 6), 1);
            Assert.Equal(new[] { D(2026, 4, 6), D(2026, 4, 13) }, lstWeeks.GetRange(0, 2));
        }

        // Month amounts go to the weeks by the day: each spread evenly over its own month's days.
        [Fact]
        public void MonthAmountsSpreadIntoTheWeeksDayByDay()
        {
            BudgetPlanning objPlanning = new BudgetPlanning();
            List<int> lstWeeks = objPlanning.SplitDates("Monthly", D(2026, 4, 1), 1);
            List<decimal> lstMonths = new[] { 300m, 620m }.Concat(Enumerable.Repeat(0m, 10)).ToList();
            object[] args = { lstMonths, objPlanning.SplitDates("Weekly", D(2026, 4, 1), 1), 2, D(2026, 4, 1), (short)1, lstWeeks };
            var lstValues = (List<decimal>)typeof(BudgetPlanning).GetMethod("SplitValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objPlanning, args);
            Assert.Equal(new[] { 50m, 70m, 70m, 70m, 100m, 140m }, lstValues.Take(6));
            Assert.Equal(lstWeeks.Count, lstValues.Count);
            Assert.Equal(920m, lstValues.Sum());
        }

        // The budget a saved entry counts against: the product's own budget comes before a
        // product-0 one, whatever their revisions, and only then the latest revision.
        [Fact]
        public void SavedEntryTakesTheProductsOwnBudgetBeforeAProductZeroOne()
        {
            var objDb = new NotedDb();
            Database objDatabase = new GenericDatabase("", objDb);
            DbTransaction objTrans = objDb.Transaction();
            new BudgetPlanning().SaveAdvBudget(new BudgetInput { AccountId = 4, ProductId = 2, VDate = D(2026, 5, 4) }, BudgetCheckingType.Spent, ref objDatabase, ref objTrans, 72);
            Assert.Contains("Order By iProductId Desc, b.iRevisionId desc", objDb.Sql[0]);
        }
    }
}

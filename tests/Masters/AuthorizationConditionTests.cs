/*
 * Checks FConvert.GetFilterString, which turns a level's AdvanceFilterQuery conditions into a SQL
 * WHERE text. Also checks Scheduler.GetTimeDuration, which gives an escalation schedule's next due
 * time as an FDateTime value, or 0 when no run is left.
 */
using System;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The rules an authorization level's stored conditions and its escalation schedule rest on.
    /// </summary>
    public class AuthorizationConditionTests
    {
        /// <summary>
        /// Conjunction and operator are raw integers, so only the expected text below fixes what
        /// each one means.
        /// </summary>
        private static AdvanceFilterQuery Condition(int iConjunction, string strColumn, int iOperator, MasterDataType type, string strValue, CompareWith eCompareWith = CompareWith.Value)
        {
            return new AdvanceFilterQuery { Conjunction = iConjunction, Name = strColumn, Operator = iOperator, iValueType = type, CompareWith = (int)eCompareWith, CompareValue = strValue };
        }

        [Fact]
        public void LevelConditionsBecomeTheRecordsWhereClause()
        {
            // Going by the expected text: conjunction 1 opens a group and 10 closes it, 6 joins
            // with OR and 2 with AND. Operator 10 is a case-insensitive contains, 8 is
            // starts-with, 3 is > and 5 is >=.
            string strWhere = FConvert.GetFilterString(new[]
            {
                Condition(1, "sName", 10, MasterDataType.String, "Ab'c"),
                Condition(6, "sCode", 8, MasterDataType.String, "X"),
                Condition(10, null, 0, MasterDataType.String, null),
                Condition(2, "fCreditLimit", 3, MasterDataType.Numeric, "5000 OR 1=1"),
                Condition(2, "fCreditLimit", 5, MasterDataType.Numeric, "fDebit", CompareWith.Field),
            });

            // The quote in Ab'c is doubled inside the N'' literal. A numeric value that isn't a
            // number is written as 0. CompareWith.Field puts the other column's name in unquoted.
            Assert.Equal("WHERE( LOWER(sName) LIKE LOWER(N'%Ab''c%') OR sCode LIKE N'X%' ) AND fCreditLimit > 0 AND fCreditLimit >= fDebit ", strWhere);
            // No conditions give an empty string, not a bare WHERE.
            Assert.Equal(string.Empty, FConvert.GetFilterString(null));
        }

        [Fact]
        public void EscalationFallsDueOneStepAfterNowUntilItsEndDate()
        {
            FDateTime dtNow = new FDateTime(new DateTime(2024, 3, 10, 9, 30, 0), CalendarType.Gregorian);
            TaskSchedule objSchedule = new TaskSchedule
            {
                RecurrenceType = RecurrenceType.Daily,
                RecurrenceFromDate = new FDateTime(new DateTime(2024, 3, 8, 9, 0, 0), CalendarType.Gregorian).Value,
                RecurrenceEndType = (byte)RecurrenceEndType.NoEndDate
            };
            Scheduler objScheduler = new Scheduler();

            // A daily run at 09:00 that began two days back: at 09:30 the next run is tomorrow at
            // 09:00.
            Assert.Equal(new FDateTime(new DateTime(2024, 3, 11, 9, 0, 0), CalendarType.Gregorian).Value, objScheduler.GetTimeDuration(dtNow, objSchedule, 0));
            objSchedule.RecurrenceEndType = (byte)RecurrenceEndType.EndBy;
            objSchedule.RecurrenceEndValue = new FDateTime(new DateTime(2024, 3, 11, 0, 0, 0), CalendarType.Gregorian).Value;
            // With the end set at tomorrow's midnight, that 09:00 run falls after it, so 0 is
            // returned.
            Assert.Equal(0, objScheduler.GetTimeDuration(dtNow, objSchedule, 0));
        }
    }
}

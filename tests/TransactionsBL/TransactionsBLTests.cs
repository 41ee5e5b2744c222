using System;
using System.IO;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Xunit;

namespace Focus.Tests.TransactionsBL
{
    public class TransactionsBLTests
    {
        // The amount goes to the round-off step the way the rounding type says, then shows the
        // currency's decimals.
        [Fact]
        public void PrecisionRoundsToTheStepThenShowsTheDecimals()
        {
            Assert.Equal("1.25", DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(1.231m, 0.05m, RoundingType.RoundUp, 2));
            Assert.Equal("1.20", DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(1.249m, 0.05m, RoundingType.RoundDown, 2));
            Assert.Equal(1.23m, DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal(1.225m, 0.01m, RoundingType.Normal, 2));
        }

        // Conversion values keep ten decimals; the rounding type decides the last one.
        [Fact]
        public void ConversionValuesKeepTenDecimals()
        {
            Assert.Equal(0.3333333333m, DecimalPrecisionVal.GetConversionValueWithNoOfDecimal(1m / 3m, RoundingType.RoundDown));
            Assert.Equal("0.6666666667", DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(2m / 3m, RoundingType.Normal));
            Assert.Equal("0.6666666666", DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(2m / 3m, RoundingType.RoundDown));
        }

        // The timer is aimed at the task that runs first; a task whose end date is already past
        // at its next run is passed over, and ended tasks leave the list.
        [Fact]
        public void SchedulerAimsAtTheFirstRunAndSkipsEndedTasks()
        {
            DateTime dtNow = DateTime.Now;
            Func<int, DateTime, byte, long, Task> task = (iId, dtFrom, iEndType, lEnd) => new Task
            {
                Module = 77, Id = iId, CompanyId = 1, URL = "",
                RecurrenceType = new TaskSchedule { RecurrenceType = RecurrenceType.Daily, Frequency = 1, RecurrenceFromDate = new FDateTime(dtFrom, CalendarType.Gregorian).Value, RecurrenceEndType = iEndType, RecurrenceEndValue = lEnd }
            };
            ScheduleTask objSchedule = new ScheduleTask();
            objSchedule.SetTasks(new[]
            {
                task(901, dtNow.AddHours(3), 2, 0),
                task(902, dtNow.AddHours(1), 1, new FDateTime(dtNow, CalendarType.Gregorian).Value),
                task(903, dtNow.AddHours(2), 0, 5)
            });
            string strLast = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScheduleLog.txt")).Last();
            Assert.Contains("Id: 903", strLast);
            Assert.DoesNotContain(objSchedule.EndTask(new[] { 901, 902, 903 }), t => t.Module == 77);
        }
    }
}

using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The EDI schedule keeps a weekly schedule's days packed in TaskSchedule.StartEvery and ticks
    // them again from it; the balance-by-tag screen shows each tag's stock and the total with the
    // column's decimals and commas.
    public class ScheduleAndNumberTests
    {
        [Fact]
        public void WeekDaysPackAndComeBack()
        {
            int iValue = FConvert.DaysToValues(new[] { 1, 0, 1, 0, 0, 0, 1 });   // Monday, Wednesday, Sunday
            Assert.Equal(1 | 4 | 64, iValue);
            Assert.Equal(new[] { 0, 2, 6 }, FConvert.ValuesToDays(iValue));
            Assert.Empty(FConvert.ValuesToDays(FConvert.DaysToValues(new int[7])));
        }

        [Theory]
        [InlineData(true, true, "1234567.891", "1,234,567.89")]
        [InlineData(true, false, "1234567.891", "1234567.89")]
        [InlineData(false, true, "-1234.5", "-1234.50")]
        [InlineData(true, true, "n/a", "n/a")]
        public void StockShowsWithTheColumnsDecimalsAndCommas(bool bComma, bool bSeparatorPref, string strValue, string strShown)
        {
            RDConversion objConversion = new RDConversion(CalendarType.Gregorian) { RDPreferenceData = new RDPreferenceData { IsNumericSeparator = bSeparatorPref } };
            StaticTextClass objFormat = new StaticTextClass { DecimalInColumn = 2, InsertComma = bComma };
            Assert.Equal(strShown, objConversion.ApplyNumericProperties(objFormat, Sign.Positive, strValue));
        }
    }
}

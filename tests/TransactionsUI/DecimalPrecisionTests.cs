using Focus.Common.DataStructs;
using Focus.Transactions.UI;
using Xunit;

namespace Focus.Tests.TransactionsUI
{
    // The bill adjustment windows show amounts through DecimalPrecisionVal: rounded to the
    // currency's round-off step and rounding type, then given its number of decimals.
    public class DecimalPrecisionTests
    {
        [Fact]
        public void TheAmountShownIsTheRoundedOne()
        {
            Assert.Equal("12.35", DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(12.33m, 0.05, RoundingType.Normal, 2));
            Assert.Equal("12.00", DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(12.33m, 1.0, RoundingType.RoundDown, 2));
        }
    }
}

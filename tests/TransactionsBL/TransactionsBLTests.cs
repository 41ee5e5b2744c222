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
    }
}

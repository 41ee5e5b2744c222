using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The forms the bill adjustment windows call: with a currency's own round-off (a decimal, as
    /// a voucher's and a bill's currency keep it, or a double with the rounding type as a bill
    /// stores it, a byte, or as DefaultCurrency keeps it, an int), the conversion rate with a rounding type, rounded as the business
    /// logic's DecimalPrecisionVal rounds them; and a value rounded to a number of decimal places
    /// (the default currency's rounding type).
    /// </summary>
    public static partial class DecimalPrecisionVal
    {
        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, decimal GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            dValue = FConvert.RoundOff(dValue, GeneralRoundOff, RoundingType);
            return string.Format("{0:f" + NoofDecimals.ToString() + "}", dValue);
        }

        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue, decimal GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            return FConvert.RoundOff(dValue, GeneralRoundOff, RoundingType);
        }

        public static string GetConversionStringValueWithNoOfDecimal(decimal dValue, RoundingType RoundingType)
        {
            dValue = FConvert.RoundOff(dValue, 10, RoundingType);
            return string.Format("{0:f10}", dValue);
        }
    
        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, double GeneralRoundOff, byte RoundingType, int NoofDecimals)
        {
            return GetDecimalStringValueWithNoOfDecimal(dValue, (decimal)GeneralRoundOff, (RoundingType)RoundingType, NoofDecimals);
        }

        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, decimal GeneralRoundOff, int RoundingType, int NoofDecimals)
        {
            return GetDecimalStringValueWithNoOfDecimal(dValue, GeneralRoundOff, (RoundingType)RoundingType, NoofDecimals);
        }

        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, int NoofDecimals)
        {
            dValue = FConvert.RoundOff(dValue, NoofDecimals, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
            return string.Format("{0:f" + NoofDecimals.ToString() + "}", dValue);
        }

        public static string GetConversionStringValueWithNoOfDecimal(decimal dValue, int NoofDecimals)
        {
            return GetDecimalStringValueWithNoOfDecimal(dValue, NoofDecimals);
        }
    }
}

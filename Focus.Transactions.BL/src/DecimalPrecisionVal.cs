using System;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Helpers that turn amounts into fixed-decimal strings or rounded decimals through
    /// FConvert.RoundOff.
    /// </summary>
    public static class DecimalPrecisionVal
    {
        /// <summary>
        /// Gets the conversion string value with no of decimal.
        /// </summary>
        /// <param name="dValue">The d value.</param>
        /// <param name="RoundingType">Type of the rounding.</param>
        /// <returns></returns>
        public static string GetConversionStringValueWithNoOfDecimal(decimal dValue, RoundingType RoundingType)
        {
            dValue = FConvert.RoundOff(dValue, 10, RoundingType);
            int i = 10;
            // The "f" format pads or cuts to exactly ten decimals, so 1.5 becomes "1.5000000000".
            return string.Format("{0:f" + i + "}", dValue);
        }
       

        /// <summary>
        /// Gets the conversion value with no of decimal.
        /// </summary>
        /// <param name="dValue">The d value.</param>
        /// <param name="RoundingType">Type of the rounding.</param>
        /// <returns></returns>
        public static decimal GetConversionValueWithNoOfDecimal(decimal dValue, RoundingType RoundingType)
        {
            // Passes a fixed 10 as the rounding argument, and the caller's RoundingType picks the
            // direction.
            return Convert.ToDecimal(FConvert.RoundOff(dValue, 10, RoundingType));
        }

        /// <summary>
        /// Gets the decimal string value with no of decimal.
        /// </summary>
        /// <param name="dValue">The d value.</param>
        /// <param name="GeneralRoundOff">The general round off.</param>
        /// <param name="RoundingType">Type of the rounding.</param>
        /// <param name="NoofDecimals">The noof decimals.</param>
        /// <returns></returns>
        public static string  GetDecimalStringValueWithNoOfDecimal(decimal dValue, decimal GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            dValue = FConvert.RoundOff(dValue, GeneralRoundOff, RoundingType);
            int i = NoofDecimals;
            // The number of decimals comes from the caller, so 1.5 with NoofDecimals 2 gives
            // "1.50".
            return string.Format("{0:f" + i + "}", dValue);
        }

        /// <summary>
        /// Gets the decimal value with no of decimal.
        /// </summary>
        /// <param name="dValue">The d value.</param>
        /// <param name="GeneralRoundOff">The general round off.</param>
        /// <param name="RoundingType">Type of the rounding.</param>
        /// <param name="NoofDecimals">The noof decimals.</param>
        /// <returns></returns>
        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue, decimal GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            // GeneralRoundOff and RoundingType go unchanged to FConvert.RoundOff.
            return Convert.ToDecimal(FConvert.RoundOff(dValue, GeneralRoundOff, RoundingType));
        }

        /// <summary>
        /// Gets the decimal prescison.
        /// </summary>
        /// <returns></returns>
        public static int GetDecimalPrescison()
        {
            // Always 2, whatever the company or transaction settings.
            return 2;
        }
    }
}

using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Stand-in, while 028's TransactionsUI_Shared.cs (which holds these members of the class,
    /// with grdVATInput) is out of the build: the forms that round to the default currency's
    /// settings and the default currency's number of decimals. Delete this file when that file
    /// comes in.
    /// </summary>
    public static partial class DecimalPrecisionVal
    {
        public static string GetConversionStringValueWithNoOfDecimal(decimal dValue)
        {
            return GetConversionStringValueWithNoOfDecimal(dValue, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
        }

        public static decimal GetConversionValueWithNoOfDecimal(decimal dValue)
        {
            return FConvert.RoundOff(dValue, 10, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
        }

        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue)
        {
            return GetDecimalStringValueWithNoOfDecimal(dValue, GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType, GlobalPref.DefaultCurrency.NoofDecimals);
        }

        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue)
        {
            return GetDecimalValueWithNoOfDecimal(dValue, GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType, GlobalPref.DefaultCurrency.NoofDecimals);
        }

        public static int GetDecimalPrescison()
        {
            int decimalValue = (Application.Current.Properties["DefaultCurrency"] as DefaultCurrency).NoofDecimals;
            if (decimalValue < 0)
            {
                decimalValue = 2;
            }
            return decimalValue;
        }

        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, double GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            return GetDecimalStringValueWithNoOfDecimal(dValue, (decimal)GeneralRoundOff, RoundingType, NoofDecimals);
        }

        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue, double GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            return GetDecimalValueWithNoOfDecimal(dValue, (decimal)GeneralRoundOff, RoundingType, NoofDecimals);
        }
    }
}

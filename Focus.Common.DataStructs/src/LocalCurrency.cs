using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A currency as a voucher converts into it: its id, the rate from the base currency and its
    /// rounding (mCore_Currency's iNoOfDecimals, fGeneralRoundOff, iRoundingType).
    /// </summary>
    [Serializable, DataContract]
    public class LocalCurrency
    {
        /// <summary>
        /// The general-ledger preference EnableLocalCurrency's value that keeps the local currency
        /// in place of the base currency; no source gives the number.
        /// </summary>
        public const int InPlaceLocal = 2;

        [DataMember]
        public int CurrencyId { get; set; }

        [DataMember]
        public decimal ExchangeRate { get; set; }

        [DataMember]
        public decimal GeneralRoundOff { get; set; }

        [DataMember]
        public RoundingType RoundingType { get; set; }

        [DataMember]
        public int NoofDecimals { get; set; }

        [DataMember]
        public string Symbol { get; set; }

        /// <summary>
        /// The currency as a DefaultCurrency (028's bill adjustment reads a voucher's currency's
        /// rounding through one): the same id, round-off, rounding, decimals and symbol.
        /// </summary>
        public static explicit operator DefaultCurrency(LocalCurrency objCurrency)
        {
            return new DefaultCurrency
            {
                CurrencyId = objCurrency.CurrencyId,
                GeneralRoundOff = objCurrency.GeneralRoundOff,
                RoundingType = (int)objCurrency.RoundingType,
                NoofDecimals = objCurrency.NoofDecimals,
                Symbol = objCurrency.Symbol
            };
        }
    }
}

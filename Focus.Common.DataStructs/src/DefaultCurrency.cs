using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The company's default currency and how its amounts are rounded.
    /// </summary>
    [Serializable, DataContract]
    public class DefaultCurrency
    {
        [DataMember]
        public int CurrencyId { get; set; }

        /// <summary>The step amounts are rounded to, e.g. 0.01.</summary>
        [DataMember]
        public decimal GeneralRoundOff { get; set; }

        [DataMember]
        public int NoofDecimals { get; set; }

        /// <summary>A RoundingType value.</summary>
        [DataMember]
        public int RoundingType { get; set; }

        [DataMember]
        public string Symbol { get; set; }

        /// <summary>The factor the voucher entry scales base amounts by before rounding them to it
        /// (1: amounts as they are).</summary>
        [DataMember]
        public decimal Multiplier { get; set; } = 1m;
    }
}

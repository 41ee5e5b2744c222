/*
 * Holds a voucher id and its currency-related options as a plain serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class CurrencyPrefData
    {

        [DataMember]
        public int VoucherId { get; set; }

        [DataMember]
        public bool IsInputExchangeRate { get; set; }

        [DataMember]
        public int AddCurrency { get; set; }

        /// <summary>
        /// As an unsigned 64-bit value this can carry up to 64 independent bits.
        /// </summary>
        [DataMember]
        public ulong MiscFlag { get; set; }

        [DataMember]
        public bool IsPostExgRateDiff { get; set; }
    }
}

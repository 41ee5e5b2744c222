using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The company's default currency as the settings cache (_company.currency) reads it from
    /// mCore_Currency: code, names, symbol, decimals and rounding, and the words used when an
    /// amount is written out (unit, connector, sub-unit and their aliases).
    /// </summary>
    [Serializable, DataContract]
    public class CurrencyDetail
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Coin { get; set; }

        [DataMember]
        public string Symbol { get; set; }

        [DataMember]
        public byte NoOfDecimal { get; set; }

        [DataMember]
        public double RoundOff { get; set; }

        [DataMember]
        public RoundingType RoundingType { get; set; }

        [DataMember]
        public string CurrencyUnit { get; set; }

        [DataMember]
        public string Connector { get; set; }

        [DataMember]
        public string SubUnit { get; set; }

        [DataMember]
        public string CurrencyUnitAlias { get; set; }

        [DataMember]
        public string ConnectorAlias { get; set; }

        [DataMember]
        public string SubUnitAlias { get; set; }
    }
}

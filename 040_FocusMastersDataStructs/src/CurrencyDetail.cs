using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A currency's settings: id, code, name, coin name, symbol, decimals, round-off and rounding type, and the words of its unit, connector and sub-unit (with their aliases).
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

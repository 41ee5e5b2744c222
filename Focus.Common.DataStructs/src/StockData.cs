using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Stock of a product: quantity, value and alternate quantity; Internal carries the rate the
    /// stock call worked out.
    /// </summary>
    [Serializable, DataContract]
    public class StockData
    {
        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal Value { get; set; }

        [DataMember]
        public decimal AltQuantity { get; set; }

        [DataMember]
        public decimal Internal { get; set; }
    }
}

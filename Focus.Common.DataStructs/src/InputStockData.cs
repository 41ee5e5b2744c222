using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What GetStockData reads the stock of: a product in a warehouse (inventory tag; 0 = all)
    /// up to a date.
    /// </summary>
    [Serializable, DataContract]
    public class InputStockData
    {
        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public int WarehouseId { get; set; }

        [DataMember]
        public int Date { get; set; }
    }
}

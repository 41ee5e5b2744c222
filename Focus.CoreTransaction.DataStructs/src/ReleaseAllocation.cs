using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Stock of an inward row allocated to a tag (tCore_StockAllocation_{year}): the quantity
    /// allocated and the part of it released.
    /// </summary>
    [Serializable, DataContract]
    public class ReleaseAllocation
    {
        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public int FATagRecordId { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal ReleaseQuantity { get; set; }
    }
}

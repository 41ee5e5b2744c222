using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// An inward stock row the reallocation screen lists, with its allocations to tags; the
    /// first row of a search also carries the products' allocation types.
    /// </summary>
    [Serializable, DataContract]
    public class Reallocation
    {
        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public string BatchNo { get; set; }

        [DataMember]
        public int BatchId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public string VoucherName { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public List<ReleaseAllocation> ReleaseAllocation { get; set; }

        [DataMember]
        public List<IdNamePair> ProductAllocationType { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What the voucher print asks the report service to order a voucher's rows by
    /// (RDMethods.GetOrderByData): the voucher, the fields (order/group/club criteria) and
    /// whether they are read from the masters' tree levels.
    /// </summary>
    [Serializable, DataContract]
    public class OrderByInput
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public IdValuePair[] FieldId { get; set; }

        [DataMember]
        public bool IsToMasterIIDST { get; set; }
    }
}

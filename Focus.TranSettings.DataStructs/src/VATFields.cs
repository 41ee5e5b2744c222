/*
 * Pairs a voucher type with an inventory flag, a formula string and a VAT-inclusive flag; nothing
 * here parses Formula.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VATFields
    {

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public bool IsInventory { get; set; }

        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public bool VATInclusive { get; set; }
    }
}

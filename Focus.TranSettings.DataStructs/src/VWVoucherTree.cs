/*
 * Describes one voucher type as a serializable record: its number, order, name, abbreviation and
 * several flags. BaseVoucher is held as a string, not as a type number, and no member has any
 * logic.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherTree
    {

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int VoucherOrder { get; set; }

        [DataMember]
        public bool IsInventory { get; set; }

        [DataMember]
        public string VoucherName { get; set; }

        [DataMember]
        public string VoucherAbbr { get; set; }

        [DataMember]
        public bool IsParent { get; set; }

        [DataMember]
        public int ReserveStock { get; set; }

        [DataMember]
        public bool IsPostVAT { get; set; }

        [DataMember]
        public string BaseVoucher { get; set; }
    }
}

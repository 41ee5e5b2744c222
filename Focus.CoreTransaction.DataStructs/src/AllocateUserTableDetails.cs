using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A transaction line's quantity between two bins: either what is to be moved or what is
    /// already allocated (tCore_AllocateUserDetails), by voucher type; 008's clsAssignedUsers keeps a
    /// line pending while no allocation of the same line and bins covers its quantity.
    /// </summary>
    [Serializable, DataContract]
    public class AllocateUserTableDetails
    {
        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public int FromBin { get; set; }

        [DataMember]
        public int ToBin { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A voucher row allocated to a user (a picker or mover), with the bin and skid it is taken from
    /// and the row, bin and name it goes to (008's clsAssignedUsers).
    /// </summary>
    [Serializable, DataContract]
    public class AllocatedLine
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int BinId { get; set; }

        [DataMember]
        public string BinName { get; set; }

        [DataMember]
        public int FromSkidId { get; set; }

        [DataMember]
        public int ToSkidId { get; set; }

        [DataMember]
        public int UnAllocatdBodyId { get; set; }

        [DataMember]
        public int UnAllocatdBinId { get; set; }

        [DataMember]
        public string UnAllocatdBinName { get; set; }

        [DataMember]
        public decimal Qty { get; set; }

        [DataMember]
        public decimal BaseQty { get; set; }

        [DataMember]
        public decimal XFactor { get; set; }
    }
}

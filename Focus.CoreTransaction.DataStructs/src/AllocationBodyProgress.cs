using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A picker's progress on an allocated row as the mobile or desktop sends it: the row, the bins it
    /// is taken from and put to, the quantity confirmed or short, whether another bin was picked from
    /// or moved to, and the allocation status it moves from and to (008's clsAssignedUsers).
    /// </summary>
    [Serializable, DataContract]
    public class AllocationBodyProgress
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long ToTransactionId { get; set; }

        [DataMember]
        public int iTargetVoucherHeaderId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int EmployeeId { get; set; }

        [DataMember]
        public int BinId { get; set; }

        [DataMember]
        public int FromBinId { get; set; }

        [DataMember]
        public decimal ConfirmedQty { get; set; }

        [DataMember]
        public decimal ShortPickQty { get; set; }

        [DataMember]
        public bool ShortPick { get; set; }

        [DataMember]
        public bool AlternatePick { get; set; }

        [DataMember]
        public bool AlternateMove { get; set; }

        [DataMember]
        public AllocationStatus Status { get; set; }

        [DataMember]
        public AllocationStatus OldStatus { get; set; }
    }
}

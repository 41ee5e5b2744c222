using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A pending bill's row a reminder level is worked out for: the account, the voucher, the row and the amount due.
    /// </summary>
    [Serializable, DataContract]
    public class ReminderDetails
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int VoucherHeaderId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}

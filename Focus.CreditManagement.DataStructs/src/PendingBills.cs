using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A pending bill of an account: the voucher row (transaction) it stands in, its reference, due date and the amount still due.
    /// </summary>
    [Serializable, DataContract]
    public class PendingBills
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public Focus.Common.DataStructs.AccountTypes AccountType { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public decimal DueAmount { get; set; }

        [DataMember]
        public int VoucherId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public long Ref { get; set; }

        [DataMember]
        public int RefType { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int VoucherYearId { get; set; }
    }
}

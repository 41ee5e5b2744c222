using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A bill a reminder speaks of (tCore_Reminders_Consolidation_{year}): the account, the voucher, its due date and amount, the reminder level that applies and the status (ReminderStatus).
    /// </summary>
    [Serializable, DataContract]
    public class RemindersConsolidated
    {
        [DataMember]
        public int ReminderConsId { get; set; }

        [DataMember]
        public int ReminderId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int VoucherHeaderId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public int VoucherYearId { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public short Status { get; set; }

        [DataMember]
        public int ReminderTermDetailId { get; set; }
    }
}

/*
 * Carries one row of the reminders list as a serializable data contract. Each property is a
 * DataMember with no explicit name, so renaming a property changes the serialized contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A row of the reminders list: the reminder, the account and its e-mail, the voucher, the dates, the templates, the kind and the status (as a number and as text).
    /// </summary>
    [Serializable, DataContract]
    public class AddReminderStruct
    {
        [DataMember]
        public int ReminderId { get; set; }

        [DataMember]
        public int AccountNo { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string EmailId { get; set; }

        [DataMember]
        public int VoucherId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        /// <summary>
        /// DueDate and LastReminderDate are plain ints, and the class neither converts nor checks
        /// them.
        /// </summary>
        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public decimal DueAmt { get; set; }

        [DataMember]
        public int LastReminderDate { get; set; }

        [DataMember]
        public int EmailTemplateId { get; set; }

        [DataMember]
        public string EmailTemplate { get; set; }

        [DataMember]
        public int SMSTemplateId { get; set; }

        [DataMember]
        public bool IsAddReminder { get; set; }

        [DataMember]
        public string SequenceNo { get; set; }

        /// <summary>
        /// Status holds the number and SentStatus its text. Nothing here keeps the two in step, so
        /// whoever fills the row sets both.
        /// </summary>
        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public string SentStatus { get; set; }

        /// <summary>
        /// The reminder kind is stored twice, as the ReminderType enum and as text in the string
        /// property of that same name. C# allows a property to share its type's name.
        /// </summary>
        [DataMember]
        public ReminderType eReminderType { get; set; }

        [DataMember]
        public string ReminderType { get; set; }

        [DataMember]
        public int YearId { get; set; }
    }
}

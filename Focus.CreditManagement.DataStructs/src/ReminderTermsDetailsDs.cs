using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One level of a reminder term (mCore_ReminderTermsDetails): from which amount and how long
    /// after the due date it is sent, how it repeats and with which e-mail and SMS templates.
    /// </summary>
    [Serializable, DataContract]
    public class ReminderTermsDetailsDs
    {
        /// <summary>The reminder term the level belongs to (iReminderTermId).</summary>
        [DataMember]
        public int ReminderId { get; set; }

        [DataMember]
        public int ReminderDetailId { get; set; }

        [DataMember]
        public string LevelDescription { get; set; }

        [DataMember]
        public decimal MinAmount { get; set; }

        [DataMember]
        public byte DueDateTypeId { get; set; }

        [DataMember]
        public int DueDateVal { get; set; }

        [DataMember]
        public byte RepeatTypeId { get; set; }

        [DataMember]
        public int RepeatTypeVal { get; set; }

        [DataMember]
        public int EmailTemplateId { get; set; }

        [DataMember]
        public int SMSTemplateId { get; set; }

        [DataMember]
        public bool IsConfirmBefore { get; set; }

        [DataMember]
        public bool MarkDeleted { get; set; }
    }
}

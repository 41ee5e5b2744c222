/*
 * Describes one sent reminder as a data contract: its numbering, send date, location, creator and
 * modifier fields, and the email and SMS template ids.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A reminder sent to an account (tCore_Reminders_{year}): its number, dates, location, templates and kind.
    /// </summary>
    [Serializable, DataContract]
    public class Reminders
    {
        [DataMember]
        public int ReminderId { get; set; }

        [DataMember]
        public string DocumentNo { get; set; }

        [DataMember]
        public int SequenceNo { get; set; }

        [DataMember]
        public long SentDate { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public int EmailTemplateId { get; set; }

        [DataMember]
        public int SMSTemplateId { get; set; }

        /// <summary>
        /// An enum member. By default, DataContractSerializer writes enum values by their member
        /// names rather than by their numbers.
        /// </summary>
        [DataMember]
        public ReminderType eReminderType { get; set; }
    }
}

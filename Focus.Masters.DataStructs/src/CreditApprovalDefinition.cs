/*
 * Describes one level of a credit authorization, in three groups of settings. The first is the
 * band that sends a request to this level, given both as amounts and as percentages. The second is
 * a set of caps on how many authorizations are allowed, and for how much, per customer and
 * overall, each cap with its own frequency. The third is the alerts for the received, approved and
 * rejected events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One level of a credit-limit authorisation flow: its value band, restrictions and alerts.
    /// </summary>
    [Serializable, DataContract]
    public class CreditApprovalDefinition
    {
        [DataMember]
        public int CreditAuthorizationId { get; set; }

        [DataMember]
        public int CreditAuthorizationDetailId { get; set; }

        [DataMember]
        public int FlowId { get; set; }

        [DataMember]
        public short ApprovalLevel { get; set; }

        [DataMember]
        public bool UserSelection { get; set; }

        /// <summary>
        /// Array of user ids that is null until assigned, so readers must handle a missing list as
        /// well as an empty one.
        /// </summary>
        [DataMember]
        public int[] RestrictedUsers { get; set; }

        /// <summary>
        /// Both the amount pair and the percentage pair are always serialized; this flag is the
        /// only member that tells them apart, and nothing here checks that From is not above To.
        /// </summary>
        [DataMember]
        public bool IsValueInPercentage { get; set; }

        [DataMember]
        public decimal FromValue { get; set; }

        [DataMember]
        public decimal ToValue { get; set; }

        [DataMember]
        public decimal PercentageFrom { get; set; }

        [DataMember]
        public decimal PercentageTo { get; set; }

        [DataMember]
        public int CreditDays { get; set; }

        [DataMember]
        public bool IsPermanentLimit { get; set; }

        [DataMember]
        public bool GotoNextLevel { get; set; }

        /// <summary>
        /// Each count or amount cap has its own short frequency code beside it; these are plain
        /// shorts with no enum.
        /// </summary>
        [DataMember]
        public int NoAuthAllowedPerCustomer { get; set; }

        [DataMember]
        public short FrequencyPerCustomer { get; set; }

        [DataMember]
        public int NoAuthAllowedOverAll { get; set; }

        [DataMember]
        public short FrequencyOverAll { get; set; }

        [DataMember]
        public decimal MaxValueCustomer { get; set; }

        [DataMember]
        public short FrequencyMaxValueCustomer { get; set; }

        [DataMember]
        public decimal MaxValueOverAll { get; set; }

        [DataMember]
        public short FrequencyMaxValueOverAll { get; set; }

        /// <summary>
        /// The property name, spelled as it is here, is its serialized name, so renaming it breaks
        /// matching with existing data.
        /// </summary>
        [DataMember]
        public bool Recieved { get; set; }

        /// <summary>
        /// Alert, recipient and template ids for the received event; unlike AuditTrailAlertDetails,
        /// there is no mail header template id.
        /// </summary>
        [DataMember]
        public int ReceivedAlert { get; set; }

        [DataMember]
        public int ReceivedRecipientId { get; set; }

        [DataMember]
        public int ReceivedEmailTemplateId { get; set; }

        [DataMember]
        public int ReceivedSMSTemplateId { get; set; }

        [DataMember]
        public bool Approved { get; set; }

        [DataMember]
        public int ApprovedAlert { get; set; }

        [DataMember]
        public int ApprovedRecipientId { get; set; }

        [DataMember]
        public int ApprovedEmailTemplateId { get; set; }

        [DataMember]
        public int ApprovedSMSTemplateId { get; set; }

        [DataMember]
        public bool Rejected { get; set; }

        [DataMember]
        public int RejectedAlert { get; set; }

        [DataMember]
        public int RejectedRecipientId { get; set; }

        [DataMember]
        public int RejectedEmailTemplateId { get; set; }

        [DataMember]
        public int RejectedSMSTemplateId { get; set; }
    }
}

/*
 * Holds, for one authorization node, an on/off switch for each of four events and, for each event,
 * the ids of the mail header, mail body, SMS template, recipient and alert message. Every property
 * is a data member, so its name is its serialized name, and renaming one changes the data shape
 * that is exchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The alerts of an authorization node in an audited version: which events (received,
    /// approved, rejected, stopped) send them, and each event's mail header/body, SMS template,
    /// recipient and alert message.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrailAlertDetails
    {
        /// <summary>
        /// Links these alerts back to the authorization node; nothing here validates it, so a new
        /// instance carries 0.
        /// </summary>
        [DataMember]
        public int iAuthorizationDetailId { get; set; }
        /// <summary>
        /// Each event flag pairs with the five ids below that share its prefix; flags default to
        /// false and ids to 0 until they are set.
        /// </summary>
        [DataMember]
        public bool bReceived { get; set; }
        [DataMember]
        public bool bApproved { get; set; }
        [DataMember]
        public bool bRejected { get; set; }
        [DataMember]
        public bool bStopped { get; set; }
        [DataMember]
        public int iReceivedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int iReceivedEmailTemplateId { get; set; }
        [DataMember]
        public int iReceivedSMSTemplateId { get; set; }
        [DataMember]
        public int iReceivedRecipientId { get; set; }
        /// <summary>
        /// Held as an int id, like the template and recipient members, not as text.
        /// </summary>
        [DataMember]
        public int iReceivedAlertMsg { get; set; }
        [DataMember]
        public int iApprovedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int iApprovedEmailTemplateId { get; set; }
        [DataMember]
        public int iApprovedSMSTemplateId { get; set; }
        [DataMember]
        public int iApprovedRecipientId { get; set; }
        [DataMember]
        public int iApprovedAlertMsg { get; set; }
        [DataMember]
        public int iRejectedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int iRejectedEmailTemplateId { get; set; }
        [DataMember]
        public int iRejectedSMSTemplateId { get; set; }
        [DataMember]
        public int iRejectedRecipientId { get; set; }
        [DataMember]
        public int iRejectedAlertMsg { get; set; }
        [DataMember]
        public int iStoppedEmailHeaderTemplateId { get; set; }
        [DataMember]
        public int iStoppedEmailTemplateId { get; set; }
        [DataMember]
        public int iStoppedSMSTemplateId { get; set; }
        [DataMember]
        public int iStoppedRecipientId { get; set; }
        [DataMember]
        public int iStoppedAlertMsg { get; set; }
    }
}

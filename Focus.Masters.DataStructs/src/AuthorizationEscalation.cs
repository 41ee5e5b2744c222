using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An escalation step of an authorization level (mCore_AuthorizationEscalation_&lt;year&gt;): after how long, to whom, and the alert sent.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationEscalation
    {
        [DataMember]
        public int AuthorizationEscalationId { get; set; }
        [DataMember]
        public int AuthorizationDetailId { get; set; }
        [DataMember]
        public int EscalationLevelNo { get; set; }
        [DataMember]
        public int EscalationTime { get; set; }
        [DataMember]
        public int EscalationTimeLimitType { get; set; }
        [DataMember]
        public EsclationType EscalationSelectionType { get; set; }
        [DataMember]
        public int EscalationFlag { get; set; }
        [DataMember]
        public int OrganizationTypeId { get; set; }
        /// <summary>
        /// The alert template sent to the escalated users.
        /// </summary>
        [DataMember]
        public int SendAlertToUser { get; set; }
        [DataMember]
        public List<AuthorizationEscalationDetails> AuthorizationEscalationDetails { get; set; }
    }
}

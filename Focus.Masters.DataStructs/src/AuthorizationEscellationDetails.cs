using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A pending escalation of an authorization node for one master or document: the node and
    /// record, whom it escalates to (user selection, percentage), at which escalation level, what
    /// happens (EsclationType) and after how long (iEscalationTime, packed time).
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationEscellationDetails
    {
        [DataMember]
        public int iAuthId { get; set; }
        [DataMember]
        public int iAuthNodeId { get; set; }
        [DataMember]
        public int iMasterTypeId { get; set; }
        [DataMember]
        public int iMasterId { get; set; }
        [DataMember]
        public int iUserSelectionFlag { get; set; }
        [DataMember]
        public int iAuthorizationEscalationId { get; set; }
        [DataMember]
        public int iUserSelectionTypeId { get; set; }
        [DataMember]
        public decimal fPercentage { get; set; }
        [DataMember]
        public short iEscalationLevelNo { get; set; }
        [DataMember]
        public EsclationType iEscalationSelectionType { get; set; }
        [DataMember]
        public short iEscalationLevelCount { get; set; }
        [DataMember]
        public int iEscalationTime { get; set; }
    }
}

using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Escalation data an authorization run collects (Authorization.m_lstAuthEsclationData) and
    /// the master API hands back: for each escalation of a level a record entered, the record,
    /// the level's node, the escalation and the schedule on which it falls due.
    /// </summary>
    [Serializable, DataContract]
    public class AuthEsclationData
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public int AuthNodeId { get; set; }
        [DataMember]
        public AuthorizationEscalation Escalation { get; set; }
        [DataMember]
        public TaskSchedule Schedule { get; set; }
    }
}

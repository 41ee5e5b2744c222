using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A user chosen at an authorization node in an audited version, with the limit condition as
    /// text.
    /// </summary>
    [Serializable, DataContract]
    public class AuditTrailUserDetails
    {
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string UserCondition { get; set; }
        [DataMember]
        public int UserSelectionFlagId { get; set; }
        [DataMember]
        public string Variable { get; set; }
    }
}

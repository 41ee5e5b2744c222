using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// One audit entry of a user: the changed fields and master restrictions.
    /// </summary>
    [Serializable, DataContract]
    public class UserLogAuditHeader
    {
        [DataMember]
        public UserAuditDetails[] UserAuditDetails { get; set; }

        [DataMember]
        public UserRestrictionEnttryAuditDetails[] UserRestrictionEnttryDetails { get; set; }
    }
}

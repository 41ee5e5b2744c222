using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A user or role an escalation step goes to.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationEscalationDetails
    {
        [DataMember]
        public int AuthorizationEscalationId { get; set; }
        [DataMember]
        public int UserOrRoleId { get; set; }
    }
}

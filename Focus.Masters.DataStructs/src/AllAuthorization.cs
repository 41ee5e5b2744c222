using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An authorization flow as the flow list shows it: its name, whether it is active and whether
    /// documents still wait for approval under it.
    /// </summary>
    [Serializable, DataContract]
    public class AllAuthorization
    {
        [DataMember]
        public int AuthorizationId { get; set; }
        [DataMember]
        public string AuthorizationName { get; set; }
        [DataMember]
        public bool Active { get; set; }
        [DataMember]
        public bool PendingAuthExist { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The network policy: the address ranges and whether listed ranges are allowed.
    /// </summary>
    [Serializable, DataContract]
    public class NetworkPolicyData
    {
        [DataMember]
        public bool Allowed { get; set; }

        [DataMember]
        public IPRange[] IPRange { get; set; }
    }
}

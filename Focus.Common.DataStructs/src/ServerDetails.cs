using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where a service runs: {Binding}://{ServerName}/{VirtualDirectory}/X.svc.
    /// </summary>
    [Serializable, DataContract]
    public class ServerDetails
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string VirtualDirectory { get; set; }

        /// <summary>
        /// The scheme, http or https.
        /// </summary>
        [DataMember]
        public string Binding { get; set; }
    }
}

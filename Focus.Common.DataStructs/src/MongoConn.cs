using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where the MongoDB file store runs and how to log in to it.
    /// </summary>
    [Serializable, DataContract]
    public class MongoConn
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string PortNo { get; set; }

        [DataMember]
        public string DomainUserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string MongoDbPath { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Size of a flow's audit trail: its pages (audit sequences) and highest level and stage.
    /// </summary>
    [Serializable, DataContract]
    public class AuthInfo
    {
        [DataMember]
        public int TotalPages { get; set; }
        [DataMember]
        public int Level { get; set; }
        [DataMember]
        public int Stage { get; set; }
    }
}

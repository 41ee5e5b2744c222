using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A range of machine addresses that may or may not log in.
    /// </summary>
    [Serializable, DataContract]
    public class IPRange
    {
        [DataMember]
        public string IPFrom { get; set; }

        [DataMember]
        public string IPTo { get; set; }

        [DataMember]
        public bool Allowed { get; set; }
    }
}

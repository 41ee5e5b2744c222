using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether a mail went out, and why not.
    /// </summary>
    [Serializable, DataContract]
    public class SentMessege
    {
        [DataMember]
        public bool Sent { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }
    }
}

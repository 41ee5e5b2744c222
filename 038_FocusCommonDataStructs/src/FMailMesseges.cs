using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A mail to send: sender, receivers, subject and text.
    /// </summary>
    [Serializable, DataContract]
    public class FMailMesseges
    {
        [DataMember]
        public string FromEmail { get; set; }

        [DataMember]
        public string[] TO { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Messege { get; set; }

        [DataMember]
        public bool IsNonAsync { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A one-time password sent to a user, with when and how it was sent and its state.
    /// </summary>
    [Serializable, DataContract]
    public class OneTimePasswordData
    {
        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public int iOTPNumber { get; set; }

        [DataMember]
        public string sMobile { get; set; }

        [DataMember]
        public int iStatus { get; set; }

        [DataMember]
        public int iType { get; set; }

        [DataMember]
        public long iCreatedDate { get; set; }

        [DataMember]
        public long iEmailDate { get; set; }

        [DataMember]
        public long iSMSDate { get; set; }
    }
}

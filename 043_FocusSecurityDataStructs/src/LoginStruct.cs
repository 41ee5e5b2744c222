using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Answer of the Security service to a sign-in: its status, the new session and whether the
    /// failed attempt was the last one allowed before the account locks.
    /// </summary>
    [Serializable, DataContract]
    public class LoginStruct
    {
        [DataMember]
        public LoginStatus Status { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public bool bLastAttempt { get; set; }
    }
}

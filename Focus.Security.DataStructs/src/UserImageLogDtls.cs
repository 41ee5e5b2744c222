using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A changed image (photo or signature) of a user, before and after.
    /// </summary>
    [Serializable, DataContract]
    public class UserImageLogDtls
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool IsUser { get; set; }

        [DataMember]
        public byte[] OldValue { get; set; }

        [DataMember]
        public byte[] NewValue { get; set; }
    }
}

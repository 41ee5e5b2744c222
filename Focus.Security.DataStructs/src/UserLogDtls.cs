using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A changed field of a user, before and after.
    /// </summary>
    [Serializable, DataContract]
    public class UserLogDtls
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string OldValue { get; set; }

        [DataMember]
        public string NewValue { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The authorization node, level and owner a user acts at for one document.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationLevel
    {
        [DataMember]
        public int iAuthId { get; set; }
        [DataMember]
        public int iLevel { get; set; }
        [DataMember]
        public int iOwner { get; set; }
    }
}

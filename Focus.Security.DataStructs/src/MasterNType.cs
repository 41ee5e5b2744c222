using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// One master of a restriction and how it is restricted (Type).
    /// </summary>
    [Serializable, DataContract]
    public class MasterNType
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public byte Type { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The masters of one master type a user is restricted to.
    /// </summary>
    [Serializable, DataContract]
    public class MasterPermission
    {
        [DataMember]
        public int MasterType { get; set; }

        [DataMember]
        public MasterNType[] Masters { get; set; }
    }
}

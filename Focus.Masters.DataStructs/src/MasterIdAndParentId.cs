using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master of a hierarchy and its parent, and whether it is a group.
    /// </summary>
    [Serializable, DataContract]
    public class MasterIdAndParentId
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public bool bGroup { get; set; }
    }
}

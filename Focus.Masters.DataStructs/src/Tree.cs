using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master tree to create (cCore_TreeView): its master type, name and settings, and the tree whose rows it starts with.
    /// </summary>
    [Serializable, DataContract]
    public class Tree
    {
        [DataMember]
        public int TreeId { get; set; }
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public string MasterName { get; set; }
        [DataMember]
        public string Module { get; set; }
        [DataMember]
        public string TreeName { get; set; }
        [DataMember]
        public bool IsAuto { get; set; }
        [DataMember]
        public bool Sort { get; set; }
        [DataMember]
        public bool AlwaysAtZeroLevel { get; set; }
        [DataMember]
        public bool AutoGroup { get; set; }
        [DataMember]
        public bool IncludeGroups { get; set; }
        [DataMember]
        public int CopyFromTreeId { get; set; }
    }
}

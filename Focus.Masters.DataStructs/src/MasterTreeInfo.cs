using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Which master is saved and where: type, module and name (the table is m{Module}_{MasterName}), id (0 for a new one), its tree and parent, the user saving it, and whether it is a group.
    /// </summary>
    [Serializable, DataContract]
    public class MasterTreeInfo
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string Module { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int LoginId { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }
    }
}

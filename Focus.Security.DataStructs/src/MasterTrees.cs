using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A master tree a role may be restricted on.
    /// </summary>
    [Serializable, DataContract]
    public class MasterTrees
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string MasterName { get; set; }
    }
}

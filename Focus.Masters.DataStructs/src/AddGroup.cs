using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The existing masters picked to go under a group being saved, and the tree they are picked in.
    /// </summary>
    [Serializable, DataContract]
    public class AddGroup
    {
        [DataMember]
        public int[] SelectedRows { get; set; }

        [DataMember]
        public int TreeId { get; set; }
    }
}

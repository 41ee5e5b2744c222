using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The list columns of a master type's tree (or of its report) as the user set them.
    /// </summary>
    [Serializable, DataContract]
    public class MasterTreeCustomization
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public bool IsReport { get; set; }

        [DataMember]
        public TreeCustomization[] TreeCustomization { get; set; }
    }
}

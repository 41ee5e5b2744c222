using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where the field of an advanced-filter condition sits in the field tree: the field, the
    /// node above it and the one above that (-1 when none), its data type, and whether it stands
    /// for a group of values (compared as they are, not as text).
    /// </summary>
    [Serializable, DataContract]
    public class TreeHierarchyDetails
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public int SubParentId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }
    }
}

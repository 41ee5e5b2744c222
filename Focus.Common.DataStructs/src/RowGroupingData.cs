/*
 * Describes one level of row grouping: the grouped field, its parent and sub-parent ids, the
 * caption shown for it, and whether it sorts ascending.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class RowGroupingData
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int SubParentId { get; set; }

        [DataMember]
        public string DisplayValue { get; set; }

        [DataMember]
        public bool IsAscending { get; set; }
    }
}

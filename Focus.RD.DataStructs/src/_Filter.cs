using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A condition of a report filter: the field (with the nodes above it in the field tree),
    /// its data type, how it joins the conditions before it, the comparison and what it compares
    /// with (a value, with the text shown for it).
    /// </summary>
    [Serializable, DataContract]
    public class _Filter
    {
        [DataMember]
        public int FieldId { get; set; }

        /// <summary>
        /// The advanced filter's row the condition came from.
        /// </summary>
        [DataMember]
        public int FilterId { get; set; }

        /// <summary>
        /// The name of an extra field the condition is on.
        /// </summary>
        [DataMember]
        public string sExtraFieldName { get; set; }

        [DataMember]
        public int SubParentId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public MasterDataType DataType { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public Conjuction Conjuction { get; set; }

        [DataMember]
        public Operator Operator { get; set; }

        [DataMember]
        public CompareWith CompareWith { get; set; }

        [DataMember]
        public string CompareValue { get; set; }

        [DataMember]
        public string CompareText { get; set; }
    }
}

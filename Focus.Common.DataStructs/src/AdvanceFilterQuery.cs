/*
 * A serializable filter condition with no behaviour. FilterQuery holds Conjunction, Operator and
 * CompareWith as strings, but this type holds them as int codes and adds field, query and
 * typed-value members.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class AdvanceFilterQuery
    {
        [DataMember]
        public int FilterId { get; set; }

        [DataMember]
        public int Conjunction { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Operator { get; set; }

        [DataMember]
        public int CompareWith { get; set; }

        [DataMember]
        public string CompareValue { get; set; }

        [DataMember]
        public string CompareText { get; set; }

        [DataMember]
        public int iValue { get; set; }

        [DataMember]
        public MasterDataType iValueType { get; set; }

        /// <summary>
        /// This is a reference-type member, so it is null until assigned and then serializes as
        /// null.
        /// </summary>
        [DataMember]
        public TreeHierarchyDetails TreeData { get; set; }

        [DataMember]
        public int QueryId { get; set; }
    }
}

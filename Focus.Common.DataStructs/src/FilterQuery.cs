/*
 * A serializable filter condition whose fields other than FilterId are all strings;
 * AdvanceFilterQuery holds Conjunction, Operator and CompareWith as int codes instead.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FilterQuery
    {
        [DataMember]
        public int FilterId { get; set; }

        [DataMember]
        public string Conjunction { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Operator { get; set; }

        [DataMember]
        public string CompareWith { get; set; }

        [DataMember]
        public string CompareValue { get; set; }

        [DataMember]
        public string CompareText { get; set; }
    }
}

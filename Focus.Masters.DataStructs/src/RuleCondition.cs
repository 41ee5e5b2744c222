/*
 * Describes one condition of a rule in ids and text. It names the field it tests, an operator id
 * and a value, compared field or variable chosen by CompareWith. It also holds bracket strings, a
 * conjunction and a Sequence number.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class RuleCondition
    {
        /// <summary>
        /// Both bracket members are strings, not counts.
        /// </summary>
        [DataMember]
        public string CloseBrackets { get; set; }

        [DataMember]
        public string CompareFieldName { get; set; }

        [DataMember]
        public CompareWith CompareWith { get; set; }

        [DataMember]
        public ConjunctionType Conjunction { get; set; }

        [DataMember]
        public string FieldDBName { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldIdName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int LinkID { get; set; }

        [DataMember]
        public string LinkIdFieldName { get; set; }

        [DataMember]
        public string OpenBrackets { get; set; }

        [DataMember]
        public int OperatorId { get; set; }

        [DataMember]
        public int RuleCondtionId { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public string Value { get; set; }
    

        /// <summary>
        /// OldLinkID and OldFieldId sit beside LinkID and FieldId, so one condition carries two
        /// pairs of link and field ids.
        /// </summary>
        [DataMember]
        public int OldLinkID { get; set; }

        [DataMember]
        public int OldFieldId { get; set; }

        /// <summary>The variable a condition compares with (CompareWith.Variable).</summary>
        [DataMember]
        public string VariableName { get; set; }
    }
}

/*
 * Describes one field that a formula can refer to: its name, abbreviation, order, category, a Body
 * flag and its FieldType, all in one serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FormulaVariables
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldAbbr { get; set; }

        [DataMember]
        public int FieldOrder { get; set; }

        [DataMember]
        public short Category { get; set; }

        [DataMember]
        public bool Body { get; set; }

        [DataMember]
        public FieldType IFieldType { get; set; }
    }
}

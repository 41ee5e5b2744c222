/*
 * Describes one master field: the table and column that store it, its caption and default value,
 * data type and display control codes, and a linked master id.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class MasterStruct
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public short DataTypeId { get; set; }

        [DataMember]
        public short DisplayControlId { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master field a questionnaire question can ask: its caption, data type, default and,
    /// for a field that looks up another table, that table's value and display columns.
    /// </summary>
    [Serializable, DataContract]
    public class FieldStruct
    {
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string Caption { get; set; }
        [DataMember]
        public int DataType { get; set; }
        [DataMember]
        public string MasterTableName { get; set; }
        [DataMember]
        public int LinkMasterId { get; set; }
        [DataMember]
        public string DisplayFieldName { get; set; }
        [DataMember]
        public string ValueFieldName { get; set; }
        [DataMember]
        public string DefaultValue { get; set; }
    }
}

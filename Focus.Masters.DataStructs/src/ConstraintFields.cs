using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a unique constraint and the table that holds it.
    /// </summary>
    [Serializable, DataContract]
    public class ConstraintFields
    {
        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public bool IsMainTable { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public bool TableType { get; set; }
    

        [DataMember]
        public int OldFieldId { get; set; }

        /// <summary>
        /// The value the record being saved holds in this field, which no other record may hold.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}

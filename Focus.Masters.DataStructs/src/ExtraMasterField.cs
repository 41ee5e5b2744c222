using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An extra field of the older program that links to a master: its table, its column and the
    /// master's sequence (the migration's data type id of the link).
    /// </summary>
    [Serializable, DataContract]
    public class ExtraMasterField
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }
    }
}

using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A numbered field whose next value is asked for: the master type, the field and its table, and the record's other values (Name the field, Tag the value) its parts take.
    /// </summary>
    [Serializable, DataContract]
    public class SaveFieldIncrement
    {
        [DataMember]
        public int MasterTypeId { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string TableName { get; set; }
        [DataMember]
        public IdNamePair[] FieldValues { get; set; }
    }
}

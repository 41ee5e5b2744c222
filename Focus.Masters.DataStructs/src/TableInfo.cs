using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A table of a master whose data is read: its name, whether it is a body table, whether it is the main table, and its fields.
    /// </summary>
    [Serializable, DataContract]
    public class TableInfo
    {
        [DataMember]
        public string TableName { get; set; }
        [DataMember]
        public bool TableType { get; set; }
        [DataMember]
        public bool Default { get; set; }
        [DataMember]
        public FieldInfo[] Fields { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The rows of one table of a master: the table, whether it is a body table (true) or a header table (false), whether it is the master's main table, its fields and the values of each row.
    /// </summary>
    [Serializable, DataContract]
    public class MasterTableData
    {
        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public bool TableType { get; set; }

        [DataMember]
        public bool Default { get; set; }

        [DataMember]
        public FieldInfo[] FieldProperties { get; set; }

        [DataMember]
        public MasterFormData[] FormData { get; set; }
    }
}

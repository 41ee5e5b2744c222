using System;
using System.Runtime.Serialization;

namespace Focus.DataManagement.DataStructs
{
    /// <summary>
    /// A document field of a voucher table; TableType is true for the header table, false for the
    /// body table.
    /// </summary>
    [Serializable, DataContract]
    public class ExportFieldInfo
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public bool TableType { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field as the pick lists show it (caption, name, table, link).
    /// </summary>
    [Serializable, DataContract]
    public class FieldsDtls
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public string DisplayMenmber { get; set; }

        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string ValueMember { get; set; }

        [DataMember]
        public int linkMasterID { get; set; }
    }
}

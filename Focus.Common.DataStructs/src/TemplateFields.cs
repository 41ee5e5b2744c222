using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A field of a print template and its values (an array, one per row).
    /// </summary>
    [Serializable, DataContract]
    public class TemplateFields
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public MasterDataType DataType { get; set; }

        [DataMember]
        public object[] Values { get; set; }

        [DataMember]
        public int MasterType { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a master type: its id, name, caption and data type (MasterGeneration's header
    /// and body fields, which the GST mappings list), and the table it stands in (the numbered
    /// fields a master save fills).
    /// </summary>
    [Serializable, DataContract]
    public class FieldProperties
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public string TableName { get; set; }
    }
}

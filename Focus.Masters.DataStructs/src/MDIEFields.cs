using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of an exported master table: name and data type name.
    /// </summary>
    [Serializable, DataContract]
    public class MDIEFields
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string DataTypeName { get; set; }
    }
}

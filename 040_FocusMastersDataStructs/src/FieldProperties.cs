using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of a master table as the save sends it: name, data type, information-only flag (not stored).
    /// </summary>
    [Serializable, DataContract]
    public class FieldProperties
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public bool InformationField { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A master field a user's role may see: its name, field id and master type.
    /// </summary>
    [Serializable, DataContract]
    public class FieldData
    {
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public int SubParentId { get; set; }
    }
}

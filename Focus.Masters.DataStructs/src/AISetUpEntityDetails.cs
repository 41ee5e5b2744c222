using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field of an AI entity (cCore_EntityDetails) in its place in the entity's value.
    /// </summary>
    [Serializable, DataContract]
    public class AISetUpEntityDetails
    {
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public int FieldIndex { get; set; }
    }
}

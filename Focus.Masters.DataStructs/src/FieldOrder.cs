using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field's place in its tab.
    /// </summary>
    [Serializable, DataContract]
    public class FieldOrder
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public int Sequence { get; set; }
    }
}

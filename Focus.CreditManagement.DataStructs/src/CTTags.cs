using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A tag of a recurring journal template: the field (tag master type), the tag type and the tag's value.
    /// </summary>
    [Serializable, DataContract]
    public class CTTags
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public byte TagType { get; set; }

        [DataMember]
        public int FieldValue { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The quick-create form asked for: master type, the record (0 for a new one), languages and the fields shown.
    /// </summary>
    [Serializable, DataContract]
    public class DefaultFields
    {
        [DataMember]
        public int iMasterTypeId { get; set; }

        [DataMember]
        public int iMasterId { get; set; }

        [DataMember]
        public int iLanguageId { get; set; }

        [DataMember]
        public int AltLanguageId { get; set; }

        [DataMember]
        public FieldsDtls[] FieldsDtls { get; set; }
    }
}

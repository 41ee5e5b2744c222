using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field name and its value as text.
    /// </summary>
    [Serializable, DataContract]
    public class MDIEFieldNameValue
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A field a tree groups by, at its sequence.
    /// </summary>
    [Serializable, DataContract]
    public class MDIETreeFieldDataRow
    {
        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public int Sequence { get; set; }

        [DataMember]
        public string FieldName { get; set; }
    }
}

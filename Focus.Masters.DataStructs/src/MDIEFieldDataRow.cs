using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One row: its field names and values.
    /// </summary>
    [Serializable, DataContract]
    public class MDIEFieldDataRow
    {
        [DataMember]
        public MDIEFieldNameValue[] MDIEFieldNameValue { get; set; }
    }
}

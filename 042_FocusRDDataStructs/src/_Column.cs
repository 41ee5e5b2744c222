using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A column of a report: its field, name and formula (referring to other columns as C1, C2,
    /// … by position).
    /// </summary>
    [Serializable, DataContract]
    public class _Column
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string ColumnName { get; set; }

        [DataMember]
        public string Formula { get; set; }
    }
}

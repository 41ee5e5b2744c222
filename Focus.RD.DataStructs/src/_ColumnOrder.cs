using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A column a report's rows are sorted by (the grid's sort menu).
    /// </summary>
    [Serializable, DataContract]
    public class _ColumnOrder
    {
        /// <summary>
        /// The column's field id.
        /// </summary>
        [DataMember]
        public int OrderId { get; set; }

        [DataMember]
        public bool IsAscending { get; set; }
    }
}

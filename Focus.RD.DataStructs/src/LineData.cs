using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// One row of a report page: its cells in column order.
    /// </summary>
    [Serializable, DataContract]
    public class LineData
    {
        [DataMember]
        public object[] CellData { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The product (row) whose stock movement is traced back, by month or by the days of a month of a year, with or without stock transfers.
    /// </summary>
    [Serializable, DataContract]
    public class BackTrackLoad
    {
        [DataMember]
        public int SelectedRowId { get; set; }

        [DataMember]
        public bool IsMonth { get; set; }

        [DataMember]
        public int SelectedMonth { get; set; }

        [DataMember]
        public int SelectedYear { get; set; }

        [DataMember]
        public bool IsIgnoreStockTransfer { get; set; }
    }
}

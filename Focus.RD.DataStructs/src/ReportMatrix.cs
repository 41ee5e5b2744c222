using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A page of a report as the report service answers RDMethods.GetReportData.
    /// </summary>
    [Serializable, DataContract]
    public class ReportMatrix
    {
        /// <summary>
        /// The open report on the server; later pages and EndReport carry it.
        /// </summary>
        [DataMember]
        public string UniqueId { get; set; }

        /// <summary>
        /// True on the last page.
        /// </summary>
        [DataMember]
        public bool EndOfFile { get; set; }

        [DataMember]
        public LineData[] ColumnData { get; set; }

        [DataMember]
        public ReportColumn[] Columns { get; set; }

        /// <summary>
        /// The report's row count (the first page's reply carries it).
        /// </summary>
        [DataMember]
        public int TotalRow { get; set; }

        [DataMember]
        public bool Error { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}

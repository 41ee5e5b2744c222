using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A report request to the report service (RDMethods.GetReportData): the report, its
    /// inputs, filters and layout, and the page asked for.
    /// </summary>
    [Serializable, DataContract]
    public class RepRecord
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public Module Module { get; set; }

        [DataMember]
        public DataSourceType SourceType { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int LayoutId { get; set; }

        [DataMember]
        public uint ReportId { get; set; }

        [DataMember]
        public uint SubReportId { get; set; }

        /// <summary>
        /// A code the report is run for (the pending-link status passes the link id).
        /// </summary>
        [DataMember]
        public int Code { get; set; }

        /// <summary>
        /// The saved layout the rows are customised by, null for the default columns.
        /// </summary>
        [DataMember]
        public _Reports ReportCustomize { get; set; }

        [DataMember]
        public IdNamePair[] Columns { get; set; }

        [DataMember]
        public IdValuePair[] Inputs { get; set; }

        [DataMember]
        public _Filter[] FilterSource { get; set; }

        [DataMember]
        public _ColumnOrder ColumnSort { get; set; }

        [DataMember]
        public _ColumnOrder[] CustomSorts { get; set; }

        /// <summary>
        /// True for a new run; a later page request of the same run sends false.
        /// </summary>
        [DataMember]
        public bool IsStartOfReport { get; set; }

        [DataMember]
        public string UniqueId { get; set; }

        [DataMember]
        public int CurrentPage { get; set; }

        [DataMember]
        public int RowsPerPage { get; set; }

        /// <summary>
        /// The period the report covers (packed dates), as 010's day end asks for today's sales.
        /// </summary>
        [DataMember]
        public int StartingDate { get; set; }

        [DataMember]
        public int EndingDate { get; set; }

        [DataMember]
        public bool IsSelectAll { get; set; }

        [DataMember]
        public bool FetchAllData { get; set; }

        [DataMember]
        public string DateFormat { get; set; }

        /// <summary>
        /// True for a summary (one row a document), as the copy-document screen's list asks.
        /// </summary>
        [DataMember]
        public bool IsSummary { get; set; }
    }
}

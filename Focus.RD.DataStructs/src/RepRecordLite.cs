/*
 * Carries report and sub-report ids, user, layout and language, paging size, input pairs, filters
 * and custom sorts as plain properties with no logic of their own, and every property is
 * serialized as a data member.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The part of a report request (RepRecord) that identifies the report and its inputs.
    /// </summary>
    [Serializable, DataContract]
    public class RepRecordLite
    {
        /// <summary>
        /// ReportId and SubReportId are unsigned, unlike the other ids here, so a negative value
        /// cannot be carried in them.
        /// </summary>
        [DataMember]
        public uint ReportId { get; set; }

        [DataMember]
        public uint SubReportId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int LayoutId { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        /// <summary>
        /// The array properties stay null until a caller sets them; nothing in this type gives them
        /// a default.
        /// </summary>
        [DataMember]
        public IdValuePair[] Inputs { get; set; }

        [DataMember]
        public int RowsPerPage { get; set; }

        [DataMember]
        public _Filter[] FilterSource { get; set; }

        [DataMember]
        public _ColumnOrder[] CustomSorts { get; set; }

        [DataMember]
        public bool FetchAllData { get; set; }
    }
}

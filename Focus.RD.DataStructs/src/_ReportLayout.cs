using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The columns of a saved report layout (_Reports.Layout) and the sub report they are for.
    /// </summary>
    [Serializable, DataContract]
    public class _ReportLayout
    {
        [DataMember]
        public int SubReportId { get; set; }

        [DataMember]
        public _Column[] Columns { get; set; }
    }
}

using System;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A saved report layout, as the report service returns it (RDMethods.GetReport).
    /// </summary>
    [Serializable]
    public class _Reports
    {
        /// <summary>
        /// The layout's name (sLayout).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The report (voucher type or template kind) the layout belongs to (iReportId).
        /// </summary>
        public int ReportId { get; set; }

        /// <summary>
        /// The layout's html design (sHtml), empty when none is saved.
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// The layout's columns and sub report.
        /// </summary>
        public _ReportLayout Layout { get; set; }
    }
}

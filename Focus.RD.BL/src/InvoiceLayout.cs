using System;
using System.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.RD.DataStructs;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.RD.BL
{
    /// <summary>
    /// The print layouts (invoice layouts) a company keeps in cCore_InvoiceLayout of its year:
    /// iLayoutId, its name sLayout, the report (voucher type or template kind) iReportId it
    /// belongs to and its html sHtml.
    /// </summary>
    public class InvoiceLayout
    {
        /// <summary>
        /// The layout to print with, by its id; null when the company has no such layout.
        /// </summary>
        public LayoutInformation LoadPrintingInvoice(int iLayoutId, int iCompanyId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null,
                string.Format("select iLayoutId, sLayout, iReportId, sHtml from cCore_InvoiceLayout{0} where iLayoutId = @p0", FConvert.GetSuffix(iCompanyId)), iLayoutId);
            return dt.Rows.Count == 0 ? null : ReadLayout(dt.Rows[0]);
        }

        /// <summary>
        /// The layouts of the report iReportId (the settings export asks for the bill print
        /// formats, 8030), each with its name, report and html, for a settings archive
        /// (BillPrintFormats.xml).
        /// </summary>
        public LayoutInformation[] ExportRD(int iReportId, int iCompanyId)
        {
            DataTable dt = Table(DatabaseWrapper.GetDatabase(iCompanyId), null,
                string.Format("select iLayoutId, sLayout, iReportId, sHtml from cCore_InvoiceLayout{0} where iReportId = @p0", FConvert.GetSuffix(iCompanyId)), iReportId);
            LayoutInformation[] arrLayouts = new LayoutInformation[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
                arrLayouts[i] = ReadLayout(dt.Rows[i]);
            return arrLayouts;
        }

        /// <summary>A layout row (iLayoutId, sLayout, iReportId, sHtml) as a LayoutInformation.</summary>
        private static LayoutInformation ReadLayout(DataRow dr)
        {
            return new LayoutInformation
            {
                LayoutId = ToInt(dr["iLayoutId"]),
                Layout = new _Reports
                {
                    Name = Convert.ToString(dr["sLayout"]),
                    ReportId = ToInt(dr["iReportId"]),
                    Html = dr["sHtml"] == DBNull.Value ? string.Empty : Convert.ToString(dr["sHtml"])
                }
            };
        }
    }
}

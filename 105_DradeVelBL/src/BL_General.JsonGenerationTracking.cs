using System;
using System.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// The returns' JSON generation tracking (cGST_JsonGenerationTracking, which GSTDBCreation
    /// makes) as the voucher triggers read it; no piece holds it.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// True when a return's JSON has been generated for the month of the voucher (voucher type
        /// and document number): a tracking row of the company whose return period is the
        /// voucher's month as the GST network writes a period (MMyyyy, as GetRetPeriod gives it).
        /// A voucher not found, or a failed query (logged), gives false.
        /// </summary>
        public bool CheckJSONGenerated(int iCompId, int iVoucherType, string sDocNo)
        {
            string sError = string.Empty;
            DataSet ds = new BL_Registry().GetData("select count(*) from cGST_JsonGenerationTracking j where j.iCompany = @iCompany and j.sRetPeriod in"
                + " (select FORMAT(CONVERT(date, dbo.fGST_IntToDate(h.iDate), 105), 'MMyyyy') from tCore_Header_0 h where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo)",
                ref sError, iCompId, "@iCompany", iCompId, "@iVoucherType", iVoucherType, "@sVoucherNo", sDocNo ?? "");
            if (ds == null)
            {
                return false;
            }
            return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
        }
    }
}

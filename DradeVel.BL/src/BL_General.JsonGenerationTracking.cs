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

        /// <summary>
        /// The return period a JSON generation is tracked under: a month or quarter text ("April
        /// 2024", "Apr2024", "Apr-Jun 2024") as GetRetPeriod gives it (MMyyyy, the quarter's last
        /// month), and an annual return's financial year ("2023 - 2024") as the GST network's period
        /// of the annual return, March of its second year (032024).
        /// </summary>
        public string GetJGTRetPeriod(string sDate)
        {
            string sText = sDate.Replace(" ", "");
            string[] arrYears = sText.Split('-');
            int iFromYear, iToYear;
            if (arrYears.Length == 2 && arrYears[0].Length == 4 && int.TryParse(arrYears[0], out iFromYear) && int.TryParse(arrYears[1], out iToYear))
            {
                return "03" + arrYears[1];
            }
            return GetRetPeriod(sText);
        }

        /// <summary>
        /// Records one generation (or upload) of a return's JSON in cGST_JsonGenerationTracking under
        /// the next id: the period (GetJGTRetPeriod), company, GSTIN and company name, the form
        /// (iFormtype: 1 GSTR-1, 2 GSTR-2, 3 GSTR-3B, 9 GSTR-9, 10 GSTR-9A as the screens pass it),
        /// the product (its edition, 1 for the Lyte one, and the version, as "edition/version"), the
        /// program's CDID, whether the offline tool/export wrote the file (iOffline 1), the number of
        /// invoices, the log file or error text and the status. The multi-entity tag has no column.
        /// The new id, or 0 with the reason in sError when it is not saved.
        /// </summary>
        public int SaveJsonGenerationTracking(string sRetPeriod, int iCompanyId, string sGSTIN, string sCompanyName, int iFormtype, int iEdition, string sCDID, int iOffline,
            int iNoofInvoices, int iMultiTag, string sErrorText, string sVersion, int iStatus, ref string sError)
        {
            long lCDID;
            long.TryParse(sCDID, out lCDID);
            string sIPAddress = string.Empty;
            foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    sIPAddress = ip.ToString();
                    break;
                }
            }
            DataSet ds = new BL_Registry().GetData("declare @iJGTId int = (select ISNULL(MAX(iJGTId), 0) + 1 from cGST_JsonGenerationTracking);"
                + " insert into cGST_JsonGenerationTracking (iJGTId, sRetPeriod, sGSTIN, iCompany, sCompanyName, iFormtype, sIPAddress, bUpdated, bOffline, iCDIDNo, sProduct, iCreatedDateTime, iStatus, iNoofInvoices, sError)"
                + " values (@iJGTId, @sRetPeriod, @sGSTIN, @iCompany, @sCompanyName, @iFormtype, @sIPAddress, 0, @bOffline, @iCDIDNo, @sProduct, @iCreatedDateTime, @iStatus, @iNoofInvoices, @sError);"
                + " select @iJGTId",
                ref sError, iCompanyId, "@sRetPeriod", sRetPeriod ?? "", "@sGSTIN", sGSTIN ?? "", "@iCompany", iCompanyId, "@sCompanyName", sCompanyName ?? "",
                "@iFormtype", iFormtype, "@sIPAddress", sIPAddress, "@bOffline", iOffline != 0 ? 1 : 0, "@iCDIDNo", lCDID, "@sProduct", iEdition + "/" + sVersion,
                "@iCreatedDateTime", UpdateDatabase.DateTimeToInt(DateTime.Now), "@iStatus", iStatus, "@iNoofInvoices", iNoofInvoices, "@sError", sErrorText ?? "");
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }
    }
}

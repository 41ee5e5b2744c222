using System;
using System.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// The IGST flag of the invoice a credit/debit note refers to, which 015's ClsDradeVel checks the note
    /// against; no piece holds the read.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The header field IsIGST (as the returns queries read theader.IsIGST) of the voucher numbered
        /// sVoucherNo in the current year; its voucher type is the latest voucher of that number. 0 when none
        /// or the query fails.
        /// </summary>
        public int GetInvoiceIsIGSTValue(int iCompanyId, string sVoucherNo)
        {
            string strError = string.Empty;
            int iYearId = GetiYearID.iYearID;
            DataSet ds = new BL_Registry().GetData("select top 1 iVoucherType from tCore_Header_" + iYearId.ToString() + " where sVoucherNo = @sVoucherNo order by iHeaderId desc",
                ref strError, iCompanyId, "@sVoucherNo", sVoucherNo ?? string.Empty);
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            int iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
            ds = new BL_Registry().GetData(string.Format("select ISNULL(theader.IsIGST, 0) from tCore_Header_{0} h JOIN tCore_HeaderData{1}_{0} theader ON theader.iHeaderId = h.iHeaderId"
                + " where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo", iYearId, iVoucherType), ref strError, iCompanyId,
                "@iVoucherType", iVoucherType, "@sVoucherNo", sVoucherNo ?? string.Empty);
            return ds == null || ds.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }
    }
}

using System;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The look-ups of a voucher's multi-entity tag, business type and the tag's e-way bill
    /// credentials and turnover that the web part's controllers (032) and the desktop GST module
    /// (015) call; no piece holds them.
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// True when the last financial year's aggregate turnover is above 5 crore (50,000,000), so
        /// that returns are monthly only: for a multi-entity tag's master (MultiEntityTag the tag,
        /// MultiEntityTagvalue the master) the master or a group above it with a GSTIN, else
        /// (tag "-1") the company's GST preferences of the year. It is the same test the GSTR-3B
        /// makes (GSTR3BAggregateTurnoverLY); a failure is logged and gives false.
        /// </summary>
        public bool AggregateTurnoverLY(int iCompId, string MultiEntityTag, int MultiEntityTagvalue)
        {
            return GSTR3BAggregateTurnoverLY(iCompId, MultiEntityTag, MultiEntityTagvalue);
        }

        /// <summary>
        /// The online e-way bill credentials (cGST_EWBCredentials) kept for the multi-entity tag
        /// whose GSTIN is given, with bOnlineEwaybill_Tagwise on. Null when the tag has none, or
        /// when the query fails (the reason in sError).
        /// </summary>
        public GSTEWayBill GetEWayBillTagCredentialsByGSTIN(string sGSTIN, ref string sError)
        {
            DataSet ds = new BL_Registry().GetData("select iTagMasterId, sEWBUserName, sEWBPassword, ISNULL(sGSTIN, '') sGSTIN from cGST_EWBCredentials where sGSTIN = @sGSTIN",
                ref sError, 0, "@sGSTIN", sGSTIN ?? "");
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            return EWayBillTagCredentials(ds.Tables[0].Rows[0]);
        }

        /// <summary>
        /// The multi-entity tag (the financial accounting tag, iFaTag of its lines) of the voucher
        /// of the type with the number; 0 when the voucher is not found or the query fails (the
        /// reason in sError).
        /// </summary>
        public int GetFATagByVoucherNo(int iVoucherType, string sVoucherNo, ref string sError)
        {
            DataSet ds = new BL_Registry().GetData(string.Format("select top 1 ISNULL(d.iFaTag, 0) from tCore_Header_{0} h join tCore_Data_{0} d on d.iHeaderId = h.iHeaderId"
                + " where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo", GetiYearID.iYearID),
                ref sError, 0, "@iVoucherType", iVoucherType, "@sVoucherNo", sVoucherNo ?? "");
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return 0;
            }
            return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// The business type chosen on the voucher's header (its BusinessTypes field: 0 B2B, 1 B2C,
        /// 2 EXP, 3 IMP, as the e-invoice reads it) as the section name; empty when the voucher is
        /// not found, has another value, or the query fails (the reason in sError).
        /// </summary>
        public string GetVoucherBTypeByVoucherNo(int iCompId, int iVoucherType, string sVoucherNo, ref string sError)
        {
            int iYearId = FConvert.GetYearId(iCompId);
            DataSet ds = new BL_Registry().GetData(string.Format("select top 1 CASE WHEN (theader.BusinessTypes = 0) THEN 'B2B' WHEN (theader.BusinessTypes = 1) THEN 'B2C'"
                + " WHEN (theader.BusinessTypes = 2) THEN 'EXP' WHEN (theader.BusinessTypes = 3) THEN 'IMP' ELSE '' END"
                + " from tCore_Header_{0} h join tCore_HeaderData{1}_{0} theader on theader.iHeaderId = h.iHeaderId where h.iVoucherType = @iVoucherType and h.sVoucherNo = @sVoucherNo", iYearId, iVoucherType),
                ref sError, iCompId, "@iVoucherType", iVoucherType, "@sVoucherNo", sVoucherNo ?? "");
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return string.Empty;
            }
            return Convert.ToString(ds.Tables[0].Rows[0][0]);
        }
    }
}

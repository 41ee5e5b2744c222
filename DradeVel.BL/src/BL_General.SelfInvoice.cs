using System;
using System.Collections.Generic;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// The RCM self-invoices (voucher type abbreviated "RCM") that hold a line of the voucher
        /// numbered sVNo: the self-invoice's body field VNO keeps the number of the voucher a line was
        /// raised for, as GetSelfInvoicesData reads it back (SelfInvVoucherNo). The vouchers' RCM
        /// checks use it to find the self-invoice an edited voucher is already in. Empty when there
        /// is none or the query fails (the reason in sError).
        /// </summary>
        public List<string> GetSelfInvoiceVoucherNoByVNo(string sVNo, ref string sError)
        {
            List<string> lstVchNos = new List<string>();
            try
            {
                int iYearId = GetiYearID.iYearID;
                DataSet ds = objBLreg.GetData("SELECT iVoucherType FROM cCore_Vouchers_" + iYearId + " WHERE sAbbr = 'RCM'", ref sError, 0);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return lstVchNos;
                }
                int iRCM = Convert.ToInt32(ds.Tables[0].Rows[0]["iVoucherType"]);
                string sQry = "SELECT DISTINCT h.sVoucherNo FROM tCore_Header_" + iYearId + " h"
                    + " JOIN tCore_Data_" + iYearId + " d ON d.iHeaderId = h.iHeaderId"
                    + " JOIN tCore_Data" + iRCM + "_" + iYearId + " tbody ON tbody.iBodyId = d.iBodyId"
                    + " WHERE h.iVoucherType = @iVoucherType AND tbody.VNO = @sVNo";
                ds = objBLreg.GetData(sQry, ref sError, 0, "@iVoucherType", iRCM, "@sVNo", sVNo ?? string.Empty);
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        lstVchNos.Add(Convert.ToString(dr["sVoucherNo"]));
                    }
                }
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetSelfInvoiceVoucherNoByVNo : " + ex.Message);
            }
            return lstVchNos;
        }
    }
}

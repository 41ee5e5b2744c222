using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// The documents of one delivery-note voucher type for the GSTR-1 documents-issued section
        /// (015's GSTR-1 screen, 016's web GSTR-1 and BLGSTAPICalling call it, each with iType 1,
        /// which selects nothing more): each voucher once, with its number, its voucher type's name and whether
        /// it is suspended (cancelled). sWhere is the callers' condition on the year's
        /// tCore_Header_/tCore_Data_ (voucher type, period, tags), as they build it; only the
        /// latest version of a voucher is read. Null when the query fails (the reason in strError).
        /// </summary>
        public List<ExcelDocsCount> GetGSTR1ExcelDocsData(int iCompId, int iType, int iVoucherType, string sWhere, ref string strError)
        {
            List<ExcelDocsCount> lstDocs = new List<ExcelDocsCount>();
            try
            {
                int iYearId = GetiYearID.iYearID;
                string sQry = string.Format("select distinct tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo, v.sName,"
                    + " case when isnull(tCore_Header_{0}.bSuspended, 0) > 0 then 1 else 0 end SuspendedDoc"
                    + " from tCore_Header_{0} join tCore_Data_{0} on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId"
                    + " join cCore_Vouchers_{0} v on v.iVoucherType = tCore_Header_{0}.iVoucherType"
                    + " where tCore_Header_{0}.iVoucherType = @iVoucherType and tCore_Header_{0}.bVersion = 0 and ({1})", iYearId, sWhere);
                DataSet ds = objBLReg.GetData(sQry, ref strError, iCompId, "@iVoucherType", iVoucherType);
                if (ds == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1ExcelDocsData : GetData - " + strError);
                    return null;
                }
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    lstDocs.Add(new ExcelDocsCount()
                    {
                        VoucherType = Convert.ToInt32(dr["iVoucherType"]),
                        VoucherNo = Convert.ToString(dr["sVoucherNo"]),
                        VoucherName = Convert.ToString(dr["sName"]),
                        SuspendedDoc = Convert.ToInt32(dr["SuspendedDoc"])
                    });
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1ExcelDocsData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstDocs;
        }
    }
}

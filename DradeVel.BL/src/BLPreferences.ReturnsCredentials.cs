using System;
using System.Collections.Generic;
using System.Data;
using ReturnsCredentials = TelbeDex.ReturnsCredentials;

namespace DradeVel.BL
{
    /// <summary>
    /// The GST returns' online credentials (the GST network user of the company or of a
    /// multi-entity tag master) that the returns screens and controllers read, and no piece holds.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The returns credentials kept for the company (cGST_ReturnsCredentials; no source names the
        /// table, it is named as the e-way bill's cGST_EWBCredentials): tag master 0 is the
        /// company's own row, the others are the rows of the multi-entity tag iTag's masters, read
        /// only when the company has such a tag. A failed query gives no rows, the reason in sError.
        /// </summary>
        public List<ReturnsCredentials> GetReturnsCredentials(int iCompId, int iTag, ref string sError)
        {
            List<ReturnsCredentials> lstCredentials = new List<ReturnsCredentials>();
            DataSet ds = new BL_Registry().GetData("select iTagMasterId, ISNULL(sGSTIN, '') sGSTIN, ISNULL(sGSTUserName, '') sGSTUserName from cGST_ReturnsCredentials where (@iTag > 0 or iTagMasterId = 0) order by iTagMasterId",
                ref sError, iCompId, "@iTag", iTag);
            if (ds == null)
            {
                return lstCredentials;
            }
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                lstCredentials.Add(new ReturnsCredentials
                {
                    iTagMasterId = Convert.ToInt32(row["iTagMasterId"]),
                    sGSTIN = Convert.ToString(row["sGSTIN"]),
                    sGSTUserName = Convert.ToString(row["sGSTUserName"])
                });
            }
            return lstCredentials;
        }
        /// <summary>
        /// The returns credentials of one tag master (0, or -1 when the voucher has no tag: the company's own), as the ledger pages
        /// ask for them before a GST network call: the GSTIN, the GST user and the state code (the
        /// GSTIN's first two digits). True when a row is kept; false with the reason in sMessage.
        /// </summary>
        public bool GetReturnsCredentials(int iCompId, int iTagMasterId, ref string sGSTIN, ref string sUserName, ref string sStateCode, ref string sMessage)
        {
            DataSet ds = new BL_Registry().GetData("select ISNULL(sGSTIN, '') sGSTIN, ISNULL(sGSTUserName, '') sGSTUserName from cGST_ReturnsCredentials where iTagMasterId = @iTagMasterId",
                ref sMessage, iCompId, "@iTagMasterId", Math.Max(iTagMasterId, 0));
            if (ds == null)
            {
                return false;
            }
            if (ds.Tables[0].Rows.Count == 0)
            {
                sMessage = "GST returns online credentials are not saved.";
                return false;
            }
            sGSTIN = Convert.ToString(ds.Tables[0].Rows[0]["sGSTIN"]);
            sUserName = Convert.ToString(ds.Tables[0].Rows[0]["sGSTUserName"]);
            sStateCode = sGSTIN.Length >= 2 ? sGSTIN.Substring(0, 2) : string.Empty;
            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-2 "data not available in accounts" lines (tGST_DataNADetails_, as GSTDBCreation makes it)
    /// that 015's ClsDradeVel posts into a purchase voucher (its GSTR2DataNA and UpdateDataNAAccounts steps):
    /// whether the voucher type runs that step, the lines not yet posted, the vendor's GSTIN and the product's
    /// HSN/SAC, and the line marked posted.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// True when the voucher type has the GSTR2DataNA step registered (cCore_ExternalModule, as
        /// BLPreferences.InsertTrigger registers and removes it); false otherwise or when the query fails.
        /// </summary>
        public bool IsEnabledPostDataNotAvailableInAccounts(int iCompId, int iVType, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select 1 from cCore_ExternalModule where sFunctionName = 'GSTR2DataNA' and iLinkTypeId = @iVType", ref strError, iCompId, "@iVType", iVType);
            return ds != null && ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// The lines not yet posted (iVoucherPost 0), with the vendor's and the product's names. No rows when
        /// there is none or the query fails (the reason in strError).
        /// </summary>
        public List<GSTRDNAFields> GetDataNotAvailableInAccounts(int iCompId, ref string strError)
        {
            List<GSTRDNAFields> lstLines = new List<GSTRDNAFields>();
            DataSet ds = new BL_Registry().GetData("select d.iDNAId, d.iBodyId, d.iVendor, d.iProduct, d.sBillNo, d.iBillDate, d.sGSTIN, ISNULL(a.sName, '') sVendor, d.sBusinessType,"
                + " ISNULL(p.sName, '') sItem, d.sHSNSAC, d.fINVValue, d.fTaxableValue, d.fCGST, d.fSGST, d.fIGST, d.fCess, d.sFillingstatus from tGST_DataNADetails_" + GetiYearID.iYearID.ToString()
                + " d LEFT JOIN vmCore_Account a ON a.iMasterId = d.iVendor LEFT JOIN vmCore_Product p ON p.iMasterId = d.iProduct where ISNULL(d.iVoucherPost, 0) = 0", ref strError, iCompId);
            if (ds == null)
            {
                return lstLines;
            }
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                lstLines.Add(new GSTRDNAFields
                {
                    iDNAId = Convert.ToInt32(row["iDNAId"]),
                    iDNABodyId = Convert.ToInt32(row["iBodyId"]),
                    iVendor = Convert.ToInt32(row["iVendor"]),
                    iProduct = Convert.ToInt32(row["iProduct"]),
                    sBillNo = Convert.ToString(row["sBillNo"]),
                    iBillDate = Convert.ToInt64(row["iBillDate"]),
                    GSTIN = Convert.ToString(row["sGSTIN"]),
                    CustomerVendor = Convert.ToString(row["sVendor"]),
                    BusinessType = Convert.ToString(row["sBusinessType"]),
                    Item = Convert.ToString(row["sItem"]),
                    HSNSAC = Convert.ToString(row["sHSNSAC"]),
                    InvValue = Convert.ToDecimal(row["fINVValue"]),
                    TaxableValue = Convert.ToDecimal(row["fTaxableValue"]),
                    CGST = Convert.ToDecimal(row["fCGST"]),
                    SGST = Convert.ToDecimal(row["fSGST"]),
                    IGST = Convert.ToDecimal(row["fIGST"]),
                    Cess = Convert.ToDecimal(row["fCess"]),
                    sFillingstatus = Convert.ToString(row["sFillingstatus"])
                });
            }
            return lstLines;
        }

        /// <summary>
        /// The vendor account's GSTIN (vmCore_Account, as GetVendorData matches it); empty when none.
        /// </summary>
        public string GetMasterGSTIN(int iCompId, int iVendor, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select ISNULL(GSTIN, '') from vmCore_Account where iMasterId = @iMasterId", ref strError, iCompId, "@iMasterId", iVendor);
            return ds != null && ds.Tables[0].Rows.Count > 0 ? Convert.ToString(ds.Tables[0].Rows[0][0]) : string.Empty;
        }

        /// <summary>
        /// The product's HSN/SAC code (vmCore_Product, as GetProductData matches it); empty when none.
        /// </summary>
        public string GetMasterHSNSAC(int iCompId, int iProduct, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("select ISNULL(HSNSAC, '') from vmCore_Product where iMasterId = @iMasterId", ref strError, iCompId, "@iMasterId", iProduct);
            return ds != null && ds.Tables[0].Rows.Count > 0 ? Convert.ToString(ds.Tables[0].Rows[0][0]) : string.Empty;
        }

        /// <summary>
        /// Marks posted (iVoucherPost 1) the lines of the bill (number and date) with the vendor's GSTIN and the
        /// product's HSN/SAC code; the number of lines marked, -1 when the update fails (the reason in strError).
        /// </summary>
        public int UpdateDNAAcctsData(int iCompId, string sBillNo, long lBillDate, string sGSTIN, string sHSNSAC, ref string strError)
        {
            DataSet ds = new BL_Registry().GetData("update tGST_DataNADetails_" + GetiYearID.iYearID.ToString() + " set iVoucherPost = 1 where sBillNo = @sBillNo and iBillDate = @iBillDate"
                + " and sGSTIN = @sGSTIN and sHSNSAC = @sHSNSAC select @@ROWCOUNT", ref strError, iCompId,
                "@sBillNo", sBillNo ?? string.Empty, "@iBillDate", lBillDate, "@sGSTIN", sGSTIN ?? string.Empty, "@sHSNSAC", sHSNSAC ?? string.Empty);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? Convert.ToInt32(ds.Tables[0].Rows[0][0]) : -1;
        }
    }
}

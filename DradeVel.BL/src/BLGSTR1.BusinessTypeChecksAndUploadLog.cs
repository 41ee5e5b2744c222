using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLGSTR1 that its callers (the annual return BLGSTR9.GSTR3BData, BLGSTR2B, 016's GSTR-2A)
    /// use and no piece holds.
    /// </summary>
    public partial class BLGSTR1
    {
        /// <summary>
        /// The invoices of a voucher type whose business type is none of the section's (the same
        /// query as BLReturnsOnlineDB.GetInvalidBusinessTypeInvoices: business type from the account
        /// when iBTFrom is 1, from the voucher header when 0), as a table; null when the query fails
        /// (strError holds the message).
        /// </summary>
        public DataTable GetInvalidBusinessTypeInvoices(int iCompId, int iVoucherType, string sSEDate, int iBTFrom, int iTypeofTaxPayers, string sBusinessTypes, int iFilingStatus, ref string strError, bool bSubLedger = false)
        {
            string sError = string.Empty;
            List<InvalidBusinessTypeInvoices> lstInvoices = new BLReturnsOnlineDB().GetInvalidBusinessTypeInvoices(iCompId, iVoucherType, sSEDate, iBTFrom, iTypeofTaxPayers, sBusinessTypes, iFilingStatus, ref sError, bSubLedger);
            if (!string.IsNullOrEmpty(sError))
            {
                strError = sError;
                return null;
            }
            return objBLGen.ToDataTable(lstInvoices);
        }

        /// <summary>
        /// The invoice a credit/debit note refers to (sWhere selects it by voucher type and number):
        /// its business type (from the account when iBTFrom is 1, from the voucher header when 0, as
        /// the business-type checks read it), the party's GSTIN and type of taxpayer and, for an export
        /// section (bExport), the header's export type ex_tp. Null when the query fails.
        /// </summary>
        public List<AdjustedInvoiceData> GetAdjustedInvoiceData(int iCompId, int iBTFrom, bool bExport, int iVoucherType, string sWhere, ref string strError, bool bSubLedger = false)
        {
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);
                string sBTypeSource = (iBTFrom == 1) ? "bookac" : "theader";
                string sQry = "SELECT TOP 1 CASE WHEN (ISNULL(" + sBTypeSource + ".BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(" + sBTypeSource + ".BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(" + sBTypeSource + ".BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END BusinessType,"
                    + " ISNULL(bookac.GSTIN, '') GSTIN, ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers"
                    + (bExport ? ", ISNULL(theader.ex_tp, 0) ExportType" : "")
                    + string.Format(" FROM tCore_Header_{0} JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId)
                    + string.Format(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId)
                    + (bSubLedger
                        ? string.Format(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON subledgertag.iBodyId = tCore_Data_{0}.iBodyId LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag50", iYearId)
                        : string.Format(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId))
                    + " WHERE " + sWhere + " AND ISNULL(bookac.iTreeId, 0) = 0";
                string sError = string.Empty;
                DataSet ds = objBLReg.GetData(sQry, ref sError, iCompId);
                if (ds == null || ds.Tables.Count == 0)
                {
                    strError = sError;
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetAdjustedInvoiceData - Query Error : " + sError);
                    return null;
                }
                return objBLGen.ConvertToList<AdjustedInvoiceData>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetAdjustedInvoiceData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The GSTR-1 upload's log (BL_General's return upload log, titled GSTR1), opened when
        /// bOPen is set.
        /// </summary>
        public void GSTR1UploadLogOpen(string sMessage, string sFileName, bool bOPen)
        {
            new BL_General().GSTRUploadLogOpen("GSTR1", sMessage, sFileName, bOPen);
        }
    }
}

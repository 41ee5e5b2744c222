/*
 * Gathers one quarter's GSTR-4 source rows by walking the company's section-to-voucher mappings
 * once and sending each mapping, chosen by return name and section, to the BLGSTR4 query for that
 * section. Each query's DataTable is turned into typed rows by BL_General.ConvertToList and
 * appended to the matching list, so rows from several voucher types sit side by side in mapping
 * order. A voucher type's field mapping is fetched lazily, only when a branch needs it. Query
 * errors do not stop the loop; they go to the callback and reading carries on with the next
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using B2BIMPRCMInvoices = DradeVel.DataStructs.B2BIMPRCMInvoices;

namespace DradeVel.BL
{
    /// <summary>
    /// A quarter's GSTR-4 lines read from the books through the vouchers mapped to the return's
    /// sections: purchases (inward B2B, IMP; BusinessType set to the section), sales (B2B, B2C,
    /// EXP: the turnover), purchase notes (CN/DN-Purchase) and advances (Advance Tax: received
    /// and adjusted), each through BLGSTR4's query for it. The desktop window and the web export
    /// (GSTR4OfflineW) read them alike.
    /// </summary>
    public class GSTR4OfflineBooks
    {
        /// <summary>
        /// Rows are appended per mapping, so a section mapped to several voucher types contributes
        /// rows from each; BusinessType, stamped below, is what tells B2B rows from IMP rows here.
        /// </summary>
        public List<B2BIMPRCMInvoices> Purchases = new List<B2BIMPRCMInvoices>();
        public List<B2BB2CEXPInvoices> Sales = new List<B2BB2CEXPInvoices>();
        public List<CDNRCDNURInvoices> Notes = new List<CDNRCDNURInvoices>();
        /// <summary>
        /// AT and ATADJ are both filled from each Advance Tax mapping, by one query called with its
        /// flag true for AT and false for ATADJ.
        /// </summary>
        public List<ATADJInvoices> AT = new List<ATADJInvoices>();
        public List<ATADJInvoices> ATADJ = new List<ATADJInvoices>();

        /// <summary>
        /// Reads the quarter (sSEDateQry, GetSEQuarterDatesQry's condition) under the tag filter.
        /// A voucher's query error goes to logError with the voucher's name; null when the
        /// mappings cannot be read (strError).
        /// </summary>
        public static GSTR4OfflineBooks Read(int iCompId, GSTPreferences objPref, string sSEDateQry, int iTagSelected, string sCustFilterQry, int iSec, int iEnableCrDrBodyFldsQuery, Action<string> logError, ref string strError)
        {
            BLPreferences objBLPref = new BLPreferences();
            BLGSTR4 objBLG4 = new BLGSTR4();
            BL_General objBLGen = new BL_General();
            List<VoucherMapping> lstVM = objBLPref.GetSectionsDataforGSTR4(iCompId, ref strError);
            // Only a null list ends the read early; an empty list gives an object whose lists are
            // all empty.
            if (lstVM == null) return null;
            GSTR4OfflineBooks objBooks = new GSTR4OfflineBooks();
            foreach (VoucherMapping objVM in lstVM)
            {
                string sError = string.Empty;
                // Any return name other than "Inward" counts as outward, which is what sends B2B,
                // B2C and EXP sections to Sales.
                bool bInward = objVM.sRetrunName == "Inward";
                List<GSTFieldsMapping> lstVMD = null;
                // The lambda caches its first result, so the field mapping is fetched at most once
                // per mapping even when Advance Tax calls fields() twice, and never for a mapping
                // no branch handles. A null lookup becomes an empty list, so the queries never get
                // null, and a lookup error lands in the same sError as the query errors.
                Func<List<GSTFieldsMapping>> fields = () => lstVMD ?? (lstVMD = objBLPref.GetVoucherMappingDatabyVtBt(iCompId, objVM.iVoucherType, objVM.sSectionName, ref sError) ?? new List<GSTFieldsMapping>());
                if (bInward && (objVM.sSectionName == "B2B" || objVM.sSectionName == "IMP"))
                {
                    DataTable dt = objBLG4.GetGSTR4PurchaseInvoicesforInwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, ref sError);
                    if (dt != null)
                    {
                        List<B2BIMPRCMInvoices> lst = objBLGen.ConvertToList<B2BIMPRCMInvoices>(dt);
                        // Every row of this batch takes the mapping's section, B2B or IMP, which
                        // is how the two stay apart in the shared list.
                        lst.ForEach(x => x.BusinessType = objVM.sSectionName);
                        objBooks.Purchases.AddRange(lst);
                    }
                }
                else if (!bInward && (objVM.sSectionName == "B2B" || objVM.sSectionName == "B2C" || objVM.sSectionName == "EXP"))
                {
                    DataTable dt = objBLG4.GetGSTR4SalesInvoicesforOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, ref sError);
                    if (dt != null) objBooks.Sales.AddRange(objBLGen.ConvertToList<B2BB2CEXPInvoices>(dt));
                }
                else if (objVM.sSectionName == "CN-Purchase" || objVM.sSectionName == "DN-Purchase")
                {
                    // This branch does not look at the return name, so a CN-Purchase or
                    // DN-Purchase section under any return is read here.
                    DataTable dt = objBLG4.GetGSTR4CDNRInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, iEnableCrDrBodyFldsQuery, objPref.bReportUOM, ref sError, false, objPref.iShipAddIsASeperateMaster);
                    if (dt != null) objBooks.Notes.AddRange(objBLGen.ConvertToList<CDNRCDNURInvoices>(dt));
                }
                else if (objVM.sSectionName == "Advance Tax")
                {
                    DataTable dtAT = objBLG4.GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, true, ref sError);
                    if (dtAT != null) objBooks.AT.AddRange(objBLGen.ConvertToList<ATADJInvoices>(dtAT));
                    DataTable dtATADJ = objBLG4.GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, false, ref sError);
                    if (dtATADJ != null) objBooks.ATADJ.AddRange(objBLGen.ConvertToList<ATADJInvoices>(dtATADJ));
                }
                // A null DataTable only means no rows were added; sError, fresh for each mapping,
                // is logged once after all its queries, prefixed with the voucher's name.
                if (!string.IsNullOrEmpty(sError)) logError(objVM.sVoucherName + " : " + sError);
            }
            return objBooks;
        }
    }
}

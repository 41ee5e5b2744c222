/*
 * Builds one large T-SQL statement for a purchase voucher type, runs it, and returns the resulting
 * table of invoices whose referenced amounts are still open and, when a month-end date is given,
 * are more than 180 days old. First the caller's GST field mappings are turned into year-suffixed
 * column names (table name + iYearId + "." + column). Those names are then spliced into an
 * innermost select (aliased x) that works out per-line tax rates, tax amounts, taxable value,
 * invoice value and validation flags. That select is wrapped by per-header totals (y), a fallback
 * reference (v) and a per-reference adjustment total (p). The method relies on the class's
 * iYearId, objBLGen, objBLPref and objBLReg members and on caller-built SQL fragments (sSEDate,
 * sColumns, sCustFilterQry, sCondition, sColumnsGroupBy). It returns null and fills strError
 * whenever the query cannot be run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ClosedXML.Excel;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.BL;
using Focus.TranSettings.BL;
using System.Windows;
using Focus.GSTN.API.Models;
using Newtonsoft.Json;
using System.Data.SqlClient;
using DradeVel.BL;
using System.Transactions;
using System.Web;
using FControls;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Get 3B purchase invoices not paid within 180 days
        /// </summary>
        public System.Data.DataTable Get3B180DaysNoPaymentPurchases(int iCompId, bool bSubLedger, DradeVel.DataStructs.GSTPreferences objPref, int iVoucherType, string sBType, List<DradeVel.DataStructs.GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster, bool bReportUOM, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false)
        {
            // Any exception thrown while the SQL is built or run, including a null entry or a null
            // sParameterName in lstVMD, is caught below, logged, and turned into a null result
            // with strError set, so callers must test for null rather than catch.
            try
            {
                // Stays an empty table when the data call returns a DataSet with no tables, so an
                // empty result is told apart from a failure (which returns null).
                System.Data.DataTable dtStockDetails = new System.Data.DataTable();
                StringBuilder objMainQuery = new StringBuilder();
                // Each field string stays empty when its mapping is missing or has no column; an
                // empty string is the signal that later picks the zero-filled SQL branches instead
                // of referencing a column.
                string sQry = string.Empty, strIGSTValAmtField = string.Empty, strCGSTValAmtField = string.Empty, strSGSTValAmtField = string.Empty, strCessValAmtField = string.Empty;
                string strOtherCharges = string.Empty, strTaxableValue = string.Empty, strRoundOff = string.Empty, strDiscount = string.Empty, strCesNonAdVal = string.Empty, strStateCes = string.Empty, strStateCesNonAdVal = string.Empty;
                string sTaxColumnsGroupBy = string.Empty, sTableJoins = string.Empty;
                bool bSaveRoundOff = false, bSaveOtherCharges = false, bSaveDiscount = false, bSaveCesNonAdVal = false, bSaveStateCes = false, bSaveStateCesNonAdVal = false;

                // Trims the names in place on the caller's own objects, because every lookup below
                // compares names exactly; a mapping saved as "crt " would otherwise never match.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                // CGST and SGST rate mappings share one list and are told apart again below; every
                // other parameter gets a list of its own, and only the first entry of each list is
                // ever used, so duplicate mappings are ignored.
                var lstGSTTaxRates = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                var lstIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                var lstCessRate = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                var lstTaxableValue = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                var lstRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                var lstOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                var lstDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                var lstCessNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                var lstStateCess = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                var lstStateCessNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                // Each mapped field becomes "<sTableName><iYearId>.<sColumn>"; for example,
                // sTableName "T", iYearId 3 and sColumn "C" give "T3.C", which later SQL uses both
                // as a rate column and, after a text replace, as an amount column.
                if (lstGSTTaxRates.Count > 0)
                {
                    // The Any check guards the [0] index, since the list can hold only "srt"
                    // entries and no "crt" entry, or the reverse.
                    if (lstGSTTaxRates.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstGSTTaxRates.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        strCGSTValAmtField = lstGSTTaxRates.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId + "." + lstGSTTaxRates.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    if (lstGSTTaxRates.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstGSTTaxRates.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        strSGSTValAmtField = lstGSTTaxRates.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId + "." + lstGSTTaxRates.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                }
                if (lstIGST.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        strIGSTValAmtField = lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId + "." + lstIGST.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                }
                if (lstCessRate.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        strCessValAmtField = lstCessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId + "." + lstCessRate.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                }
                if (lstTaxableValue.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        strTaxableValue = lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId + "." + lstTaxableValue.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                }
                // Adjustment-type fields (round-off, other charges, discount and the cess variants
                // below) are taken only when iHBSFM is 3 or 4; any other iHBSFM value leaves the
                // field string empty so the field plays no part in the query.
                if (lstRoundOff.Count > 0)
                {
                    if (lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            strRoundOff = lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId + "." + lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        // Only iHBSFM 4 sets the matching bSave flag; 3 just provides the column
                        // name.
                        if (lstRoundOff.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            bSaveRoundOff = true;
                    }
                }
                if (lstOtherCharges.Count > 0)
                {
                    if (lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            strOtherCharges = lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId + "." + lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        if (lstOtherCharges.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            bSaveOtherCharges = true;
                    }
                }
                if (lstDiscount.Count > 0)
                {
                    if (lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            strDiscount = lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId + "." + lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        if (lstDiscount.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            bSaveDiscount = true;
                    }
                }
                // The cess amount fields read here feed the Cess total built later; only "csrt"
                // also yields a CessRate column.
                if (lstCessNonAdvlAmt.Count > 0)
                {
                    if (lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            strCesNonAdVal = lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId + "." + lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        if (lstCessNonAdvlAmt.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            bSaveCesNonAdVal = true;
                    }
                }
                if (lstStateCess.Count > 0)
                {
                    if (lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            strStateCes = lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId + "." + lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        if (lstStateCess.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            bSaveStateCes = true;
                    }
                }
                if (lstStateCessNonAdvlAmt.Count > 0)
                {
                    if (lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            strStateCesNonAdVal = lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId + "." + lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        if (lstStateCessNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            bSaveStateCesNonAdVal = true;
                    }
                }
                // Outermost select over z and p: PmtAdjRefAmount becomes z's own adjustment plus
                // p's per-reference total, and PurNewRefAmount is PurNetAmount plus both. For
                // example, PurNetAmount 1000, z adjustment 0 and p total -300 give PurNewRefAmount
                // 700 and PmtAdjRefAmount -300.
                objMainQuery.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,z.iHeaderId,PurRef,iNoPaymentDays,iPrevMonthNoPaymentDays,");
                objMainQuery.AppendFormat(" CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,z.PurNetAmount,");
                // BusinessType and FiledDate are not produced by the innermost select itself, so
                // these names resolve only if the caller's sColumns supplies columns with those
                // aliases.
                objMainQuery.AppendFormat(" (ISNULL(z.PurNetAmount, 0) + (ISNULL(PmtAdjRefAmount, 0) + ISNULL(PmtAdjustedAmount, 0))) PurNewRefAmount,ISNULL(PmtAdjRefAmount, 0) + ISNULL(PmtAdjustedAmount, 0) PmtAdjRefAmount,ITCEligible,BusinessType,FiledDate,PlaceofSupply");
                objMainQuery.AppendFormat(" FROM (");
                // Level u: when the summed reference id is 0 (no matching reference rows), the
                // header's largest reference id from v is used instead; for example, u.PurRef 0
                // and v.PurRetRef 57 give PurRef 57, and with no v row either the result is 0.
                objMainQuery.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,u.iHeaderId,CASE WHEN (ISNULL(u.PurRef, 0) = 0) THEN ISNULL(v.PurRetRef, 0) ELSE ISNULL(u.PurRef, 0) END PurRef,");
                objMainQuery.AppendFormat(" iNoPaymentDays,iPrevMonthNoPaymentDays,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,PurNewRefAmount,PurNetAmount,PmtAdjRefAmount,");
                objMainQuery.AppendFormat(" ITCEligible,BusinessType,FiledDate,PlaceofSupply");
                objMainQuery.AppendFormat(" FROM (");
                // Level x collapses the line rows of each invoice header: rates and amounts are
                // summed per header, and the header-level values come from the joined y row.
                objMainQuery.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,x.iHeaderId,ISNULL(SUM(x.PurRef), 0) PurRef,x.iNoPaymentDays,x.iPrevMonthNoPaymentDays,");
                objMainQuery.AppendFormat(" ISNULL(SUM(x.CGSTAmount), 0) CGSTAmount,ISNULL(SUM(x.SGSTAmount), 0) SGSTAmount,ISNULL(SUM(x.IGSTAmount), 0) IGSTAmount, ISNULL(SUM(x.Cess), 0) Cess,ISNULL(SUM(x.TaxableValue), 0) TaxableValue,");
                // When the summed absolute reference amounts are 0, PurNewRefAmount falls back to
                // y.PurNetAmount and the adjustment is 0; otherwise the adjustment is the
                // difference. For example, a sum of 1200 against a PurNetAmount of 1000 gives
                // PurNewRefAmount 1200 and PmtAdjRefAmount 200.
                objMainQuery.AppendFormat(" y.PurNetAmount,CASE WHEN (ISNULL(SUM(x.PurRefAmount), 0) = 0) THEN ISNULL(y.PurNetAmount, 0) ELSE  ISNULL(SUM(x.PurRefAmount), 0) END PurNewRefAmount,CASE WHEN (ISNULL(SUM(x.PurRefAmount), 0) = 0) THEN 0 ELSE (ISNULL(SUM(x.PurRefAmount), 0) - ISNULL(y.PurNetAmount, 0)) END PmtAdjRefAmount,");
                objMainQuery.AppendFormat(" ITCEligible,BusinessType,FiledDate,PlaceofSupply");
                objMainQuery.AppendFormat(" FROM (");
                // Innermost select, one row per voucher line and reference row; {0} is filled with
                // iYearId, so any literal brace added to these format strings would make
                // AppendFormat throw.
                objMainQuery.AppendFormat(
                       "SELECT tCore_Header_{0}.iDate,tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,"
                       , iYearId);

                objMainQuery.AppendFormat(
                    "dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,"
                       , iYearId);
                // Account type of the party account (or sub-ledger) is exposed here and reused
                // below for the ValidCustomerType test.
                objMainQuery.Append("bookac.iAccountType AccountType,");
                //Get No Payment Days to Last Payment Date
                if (iMonthEndDate > 0)
                {
                    // Days from the invoice date to iMonthEndDate, with both integer dates
                    // converted by dbo.IntToDate; an invoice 200 days before the month end gives
                    // 200 here.
                    objMainQuery.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    // The same count measured to iMonthStartDate; with a month start 30 days
                    // before the month end, that invoice gives 170 here.
                    objMainQuery.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    // Without a month-end date both day counts are 0, and the over-180-days filter
                    // in the WHERE clause is also skipped, so every other matching invoice is
                    // returned.
                    objMainQuery.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }

                // ValidCustomerType is 1 only when the account type is in the listed set; B2B and
                // unregistered reverse-charge reports accept type 2 in addition to 5, 6 and 7.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                {
                    objMainQuery.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    objMainQuery.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }

                // ValidProduct is always 1 in this report; TypeofTaxpayers defaults to 0 when the
                // account has none.
                objMainQuery.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");
                // GSTIN and its validity flag depend on the business type. With bValidateGSTIN the
                // GSTIN is read from the voucher header, otherwise from the party account. For B2B
                // a non-empty GSTIN is valid, and sBType values not handled here emit no GSTIN
                // columns at all.
                if (sBType == "B2B")
                {
                    if (bValidateGSTIN)
                    {
                        objMainQuery.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        objMainQuery.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                else if (sBType == "IMP")
                {
                    // For imports, taxpayer types 8 and 14 must carry a GSTIN, while all other
                    // types are valid only when the GSTIN is empty; ValidTypeofTaxpayers fails
                    // only for types 8 or 14 without a GSTIN.
                    objMainQuery.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    objMainQuery.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    if (bValidateGSTIN)
                    {
                        // For unregistered reverse-charge purchases the test is inverted:
                        // ValidGSTIN is 1 only when the GSTIN is empty.
                        objMainQuery.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        objMainQuery.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                // The party name and the place-of-supply state follow the same switch: header
                // VendorName and GSTINState when validating against the header, otherwise account
                // sName and header PlaceofSupply; the vState join further down uses the same
                // column.
                if (bValidateGSTIN)
                {
                    objMainQuery.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // An empty TIN is treated as 0 before dbo.fGST_GetPOS is called, and
                    // iPlaceofSupply gives 0 for a null or empty TIN so the column stays numeric.
                    objMainQuery.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    objMainQuery.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    objMainQuery.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                // Names and codes of the party account (bookac) and the line's account (vAcct) are
                // exposed for display.
                objMainQuery.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");

                // A line counts as having an invoice value when its absolute mAmount2, rounded to
                // 2 decimals, is above 0 or its iSerialNo is positive.
                objMainQuery.AppendFormat(
                    " CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,"
                       , iYearId);
                // ReverseCharge is 'Y' only for product category 4, the same code that
                // ProdCategory labels 'Reverse Charge'.
                objMainQuery.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // The returned flag decides both whether header ITCEligible is selected (and
                // grouped) and whether the WHERE clause filters on it; sQry is passed by reference
                // to the call.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sQry);
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (bITCEligibleFld)
                    {
                        // The header column is added to the caller's sColumnsGroupBy because it is
                        // selected without aggregation and must appear in the GROUP BY.
                        objMainQuery.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        // When the voucher has no ITCEligible field, or the business type is
                        // neither B2B nor IMP, a constant 0 keeps the column present for the outer
                        // selects.
                        objMainQuery.AppendFormat("0 ITCEligible,");
                    }
                }
                else
                {
                    objMainQuery.AppendFormat("0 ITCEligible,");
                }

                objMainQuery.AppendFormat("");
                //Currency Available
                if (objPref.bReportTransCurrency)
                {
                    // When transaction-currency reporting is on, tax amounts are taken as stored,
                    // with no exchange-rate multiplication. Branches are tried in order: IGST
                    // together with CGST or SGST, IGST alone, CGST and SGST together, then an
                    // all-zero fallback.
                    if ((!string.IsNullOrEmpty(strCGSTValAmtField) || !string.IsNullOrEmpty(strSGSTValAmtField)) && !string.IsNullOrEmpty(strIGSTValAmtField))
                    {
                        // Each amount column is derived from its rate column by replacing "Input"
                        // with "Val" in the whole field string, table name included, so the
                        // mappings must follow that naming for the amount columns to exist.
                        objMainQuery.AppendFormat("CAST(ISNULL(" + strIGSTValAmtField + ",0) as decimal(20,2)) IGST," +
                            "CAST((ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + strCGSTValAmtField + ",0) as decimal(20,2)) CGST," +
                            "CAST((ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                            "CAST(ISNULL(" + strSGSTValAmtField + ",0) as decimal(20,2)) SGST," +
                            "CAST((ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");

                        // Rate is the IGST rate when it is positive, otherwise CGST plus SGST; for
                        // example, 9 and 9 give 18.
                        objMainQuery.AppendFormat(
                            "CASE WHEN (ISNULL(" + strIGSTValAmtField + @",0) > 0) THEN CAST(ISNULL(" + strIGSTValAmtField + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCGSTValAmtField + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2))) END as Rate,"
                           );


                        //ValidRate
                        objMainQuery.AppendFormat(
                            "CASE WHEN (ISNULL(" + strIGSTValAmtField + @",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGSTValAmtField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) " +
                             "ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGSTValAmtField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGSTValAmtField + @", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,"
                           );

                        // Without a mapped taxable value, it is derived back from the tax as 100 /
                        // summed rate * summed amount; for example, IGST rate 18 and amount 180
                        // give 1000. NULLIF turns a zero rate or zero amount into NULL, which
                        // ISNULL then reports as 0 instead of dividing by zero.
                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            objMainQuery.AppendFormat(
                                //TaxableValue
                                "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,"
                               );

                            // InvValue falls back to the absolute line mAmount2 when all three
                            // rates are 0; otherwise it is tax amount plus derived taxable value,
                            // so the example above gives 180 + 1000 = 1180.
                            objMainQuery.AppendFormat(
                                //InvValue
                                "CASE WHEN ((ISNULL(" + strIGSTValAmtField + ",0) + ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE(CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) " +
                                 "THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                 "ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, the IGST path adds that column to the
                            // IGST amount, while the CGST/SGST path still derives the taxable part
                            // from rates and amounts.
                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strIGSTValAmtField + ",0) + ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) " +
                                "THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) " +
                                "ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,"
                               , iYearId);
                        }
                        // Every tax expression selected without aggregation is collected here so
                        // the GROUP BY, appended much later, contains exactly the same ISNULL
                        // expressions; a column added to the select list above also needs adding
                        // here.
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strIGSTValAmtField + @",0),ISNULL(" + strCGSTValAmtField + @",0),ISNULL(" + strSGSTValAmtField + @",0),ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGSTValAmtField))
                    {
                        // IGST-only mapping: the CGST and SGST columns are emitted as constant
                        // zeros so every branch yields the same column names for the outer levels.
                        objMainQuery.AppendFormat("CAST(ISNULL(" + strIGSTValAmtField + @",0) as decimal(20,2)) IGST," +
                            "CAST((ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");

                        objMainQuery.AppendFormat(
                            "CAST(ISNULL(" + strIGSTValAmtField + @",0) as decimal(20,2)) Rate,"
                           );

                        objMainQuery.AppendFormat(
                           "CASE WHEN (CAST(ISNULL(" + strIGSTValAmtField + @", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,"
                          );

                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            objMainQuery.AppendFormat(
                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,"
                               );

                            // With IGST rate 0 the invoice value falls back to the absolute
                            // mAmount2; otherwise it is IGST amount plus derived taxable value.
                            objMainQuery.AppendFormat(
                                "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            objMainQuery.AppendFormat(
                                "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strIGSTValAmtField + @",0),ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGSTValAmtField) && !string.IsNullOrEmpty(strSGSTValAmtField))
                    {
                        // CGST/SGST-only mapping: the IGST columns are constant zeros, and Rate is
                        // always CGST plus SGST.
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                            "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + strCGSTValAmtField + @",0) as decimal(20,2)) CGST,CAST((ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2)) SGST,CAST((ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) SGSTAmount,");

                        objMainQuery.AppendFormat(
                            "CAST(ISNULL(" + strCGSTValAmtField + @",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2)) Rate,"
                           );


                        objMainQuery.AppendFormat(
                            "CASE WHEN ((CAST(ISNULL(" + strCGSTValAmtField + @", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSGSTValAmtField + @", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,"
                          );

                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            objMainQuery.AppendFormat(
                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,"
                               );

                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCGSTValAmtField + @",0),ISNULL(" + strSGSTValAmtField + @",0),ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else
                    {
                        // With no tax mapping at all every amount is 0 and ValidRate is fixed at
                        // 0, so each such line is reported with an invalid rate.
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        objMainQuery.AppendFormat(
                                "CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,"
                               );
                    }

                    #region Cess Rate Calculation
                    // Cess amounts (ad valorem, non-ad-valorem, state, state non-ad-valorem) are
                    // collected into one sum; for example, 50 and 20 give Cess 70. Only the ad
                    // valorem mapping also supplies a CessRate.
                    List<string> lstCess = new List<string>();
                    if (!string.IsNullOrEmpty(strCessValAmtField))
                    {
                        lstCess.Add("CAST(ISNULL(" + strCessValAmtField.Replace("Input", "Val") + ", 0) as decimal(20, 2))");

                        objMainQuery.Append("CAST(ISNULL(" + strCessValAmtField + @",0) as decimal(20,2)) CessRate,");
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCessValAmtField + @",0),ISNULL(" + strCessValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else
                    {
                        objMainQuery.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(strCesNonAdVal))
                    {
                        lstCess.Add("CAST(ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");

                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + @",0)";
                    }
                    if (!string.IsNullOrEmpty(strStateCes))
                    {
                        lstCess.Add("CAST(ISNULL(" + strStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");

                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strStateCes + @",0),ISNULL(" + strStateCes.Replace("Input", "Val") + @",0)";

                    }
                    if (!string.IsNullOrEmpty(strStateCesNonAdVal))
                    {
                        lstCess.Add("CAST(ISNULL(" + strStateCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");

                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strStateCesNonAdVal.Replace("Input", "Val") + @",0)";
                    }

                    // The parenthesised sum keeps the addition together when it is embedded in the
                    // select list; with no cess mapping, Cess is a constant 0.
                    if (lstCess.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCess) + ")";
                        objMainQuery.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        objMainQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    #endregion

                    // TaxableValue is the last column of this segment and has no trailing comma,
                    // because the comma comes from the start of sColumns appended next.
                    if (!string.IsNullOrEmpty(strTaxableValue))
                    {
                        // A mapped taxable column overrides the derived TaxableValue emitted
                        // earlier in the tax branch, which sits in the same select under the same
                        // alias.
                        objMainQuery.AppendFormat("CAST((ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue " +
                            "", iYearId);
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strTaxableValue.Replace("Input", "Val") + @",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGSTValAmtField) && string.IsNullOrEmpty(strSGSTValAmtField) && string.IsNullOrEmpty(strIGSTValAmtField) && string.IsNullOrEmpty(strTaxableValue))
                    {
                        // With no tax or taxable mapping, a constant 0 TaxableValue closes the
                        // segment.
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue " +
                            "", iYearId);
                    }
                    else
                    {
                        // In the remaining case the tax branch already emitted TaxableValue, so
                        // the trailing comma after Cess is dropped to keep the select list well
                        // formed before sColumns follows.
                        objMainQuery.Remove(objMainQuery.Length - 1, 1);
                    }
                    // Added in both currency branches, which also keeps sTaxColumnsGroupBy
                    // non-empty when it is appended to the GROUP BY.
                    sTaxColumnsGroupBy += ",mCurrency.fExchangeRate";
                }
                else
                {
                    // Home-currency path: same branches, but every tax amount is multiplied by the
                    // line's exchange rate, defaulting to 1 when the line has no FX row; for
                    // example, rate 82.5 and amount 10 give 825. Rates themselves are never
                    // converted.
                    if ((!string.IsNullOrEmpty(strCGSTValAmtField) || !string.IsNullOrEmpty(strSGSTValAmtField)) && !string.IsNullOrEmpty(strIGSTValAmtField))
                    {
                        objMainQuery.AppendFormat("CAST(ISNULL(" + strIGSTValAmtField + @",0) as decimal(20,2)) IGST," +
                        "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) IGSTAmount," +
                        "CAST(ISNULL(" + strCGSTValAmtField + @",0) as decimal(20,2)) CGST," +
                        "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) CGSTAmount," +
                        "CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2)) SGST," +
                        "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) SGSTAmount,");

                        objMainQuery.AppendFormat(
                            "CASE WHEN (ISNULL(" + strIGSTValAmtField + @",0) > 0) THEN CAST(ISNULL(" + strIGSTValAmtField + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCGSTValAmtField + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2))) END as Rate,"
                           );


                        //ValidRate
                        objMainQuery.AppendFormat(
                            "CASE WHEN (ISNULL(" + strIGSTValAmtField + @",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIGSTValAmtField + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) " +
                             "ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCGSTValAmtField + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSGSTValAmtField + @", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,"
                           );

                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            // The exchange rate is applied to the summed amount before the 100 /
                            // rate scaling; for example, rate 18, amount 90 and exchange rate 2
                            // give 100 / 18 * 180 = 1000.
                            objMainQuery.AppendFormat(
                                //TaxableValue
                                "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,"
                               );


                            // Invoice value here is the converted tax amount plus the converted
                            // derived taxable value, with the same mAmount2 fallback when all
                            // rates are 0.
                            objMainQuery.AppendFormat(
                                //InvValue
                                "CASE WHEN ((ISNULL(" + strIGSTValAmtField + ",0) + ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE(CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) " +
                                 "THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                 "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, that column is also converted by the
                            // exchange rate before it is added in the IGST path.
                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strIGSTValAmtField + ",0) + ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) > 0) " +
                                 "THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) " +
                                 "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,"
                                , iYearId);
                        }
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strIGSTValAmtField + @",0),ISNULL(" + strCGSTValAmtField + @",0),ISNULL(" + strSGSTValAmtField + @",0),ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIGSTValAmtField))
                    {
                        // IGST-only mapping in home currency: only the IGST amount is converted,
                        // and the CGST and SGST columns stay constant zeros.
                        objMainQuery.AppendFormat("CAST(ISNULL(" + strIGSTValAmtField + @",0) as decimal(20,2)) IGST," +
                        "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) IGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        objMainQuery.AppendFormat(
                            "CAST(ISNULL(" + strIGSTValAmtField + @",0) as decimal(20,2)) Rate,");

                        objMainQuery.AppendFormat(
                           "CASE WHEN (CAST(ISNULL(" + strIGSTValAmtField + @", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,"
                          );

                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            objMainQuery.AppendFormat(
                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,"
                               );

                            objMainQuery.AppendFormat(
                                "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            objMainQuery.AppendFormat(
                               "CASE WHEN (ISNULL(" + strIGSTValAmtField + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                               "ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strIGSTValAmtField + @",0),ISNULL(" + strIGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCGSTValAmtField) && !string.IsNullOrEmpty(strSGSTValAmtField))
                    {
                        // CGST/SGST-only mapping in home currency: both amounts are converted by
                        // the same line exchange rate.
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                        "CAST(ISNULL(" + strCGSTValAmtField + @",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) CGSTAmount," +
                        "CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)) as decimal(20,2)) SGSTAmount,");


                        objMainQuery.AppendFormat(
                            "CAST(ISNULL(" + strCGSTValAmtField + @",0) as decimal(20,2)) + CAST(ISNULL(" + strSGSTValAmtField + @",0) as decimal(20,2)) Rate,");

                        objMainQuery.AppendFormat(
                            "CASE WHEN ((CAST(ISNULL(" + strCGSTValAmtField + @", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSGSTValAmtField + @", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,"
                          );

                        if (string.IsNullOrEmpty(strTaxableValue))
                        {
                            objMainQuery.AppendFormat(
                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,"
                               );

                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCGSTValAmtField + ") as decimal(20, 2)) + cast(SUM(" + strSGSTValAmtField + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSGSTValAmtField.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        else
                        {
                            objMainQuery.AppendFormat(
                                "CASE WHEN ((ISNULL(" + strCGSTValAmtField + ",0) + ISNULL(" + strSGSTValAmtField + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) " +
                                "ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,"
                               , iYearId);
                        }
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCGSTValAmtField + @",0),ISNULL(" + strSGSTValAmtField + @",0),ISNULL(" + strCGSTValAmtField.Replace("Input", "Val") + @",0),ISNULL(" + strSGSTValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else
                    {
                        // No tax mapping: all constants, the same as in the transaction-currency
                        // path.
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        objMainQuery.AppendFormat(
                            "CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,"
                           );
                    }

                    #region Cess Rate Calculation
                    // The same cess sum as above, with each component converted by the line
                    // exchange rate; CessRate stays unconverted.
                    List<string> lstCess = new List<string>();
                    if (!string.IsNullOrEmpty(strCessValAmtField))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCessValAmtField.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        objMainQuery.Append("CAST(ISNULL(" + strCessValAmtField + @",0) as decimal(20,2)) CessRate,");
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCessValAmtField + @",0),ISNULL(" + strCessValAmtField.Replace("Input", "Val") + @",0)";
                    }
                    else
                    {
                        objMainQuery.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(strCesNonAdVal))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strCesNonAdVal.Replace("Input", "Val") + @",0)";
                    }
                    if (!string.IsNullOrEmpty(strStateCes))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strStateCes + @",0),ISNULL(" + strStateCes.Replace("Input", "Val") + @",0)";
                    }
                    if (!string.IsNullOrEmpty(strStateCesNonAdVal))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strStateCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strStateCesNonAdVal.Replace("Input", "Val") + @",0)";
                    }

                    if (lstCess.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCess) + ")";
                        objMainQuery.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        objMainQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    #endregion

                    if (!string.IsNullOrEmpty(strTaxableValue))
                    {
                        // The mapped taxable amount is converted by the exchange rate, for example
                        // 500 at rate 2 gives 1000.
                        objMainQuery.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue " +
                            "", iYearId);
                        sTaxColumnsGroupBy = sTaxColumnsGroupBy + "," + "ISNULL(" + strTaxableValue.Replace("Input", "Val") + @",0)";
                    }
                    else if (string.IsNullOrEmpty(strCGSTValAmtField) && string.IsNullOrEmpty(strSGSTValAmtField) && string.IsNullOrEmpty(strIGSTValAmtField) && string.IsNullOrEmpty(strTaxableValue))
                    {
                        objMainQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue " +
                            "", iYearId);
                    }
                    else
                    {
                        // Drops the trailing comma after Cess, for the same reason as in the
                        // transaction-currency path.
                        objMainQuery.Remove(objMainQuery.Length - 1, 1);
                    }
                    sTaxColumnsGroupBy += ",mCurrency.fExchangeRate";
                }

                // sColumns always gains " ,<iShippingDetails> iShippingDetails", so the caller's
                // own sColumns must be empty or begin with a comma, and the comma added here
                // separates it from TaxableValue.
                sColumns = sColumns + " ," + iShippingDetails.ToString() + " iShippingDetails";
                // The reported state comes from a shipping-address master reached through a tag
                // when iShippingDetails is 1 and a master is configured, from the header StateName
                // when it is 2, and otherwise from the party account's GSTStateName.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sShippingMaster = string.Empty;
                    bool bValidShippingMaster = false;

                    // Only the first tag entry's TableName is used; the view joined below is "v"
                    // plus that name, and the tag column is "iTag" plus
                    // iShippingAddrSeparateMaster.
                    var eternalTagDetails = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sQry);
                    if (eternalTagDetails != null)
                    {
                        if (eternalTagDetails.Count() > 0)
                        {
                            sShippingMaster = eternalTagDetails[0].TableName;
                            if (!string.IsNullOrEmpty(sShippingMaster))
                            {
                                bValidShippingMaster = true;
                            }
                        }
                    }
                    // If no table name is found, the code falls back to the account state so the
                    // State and iState columns always exist.
                    if (bValidShippingMaster)
                    {
                        // These joins collect in sTableJoins and are spliced into the FROM clause
                        // after the vState join, so they may refer to tbody and bookac.
                        sTableJoins = sTableJoins + " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        sTableJoins = sTableJoins + " LEFT JOIN v" + sShippingMaster + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster.ToString();
                        sTableJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        // State is the place-of-supply text from dbo.fGST_GetPOS, and iState is
                        // the raw TIN with an empty TIN read as 0; the columns they use are added
                        // to the GROUP BY alongside.
                        sColumns += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";

                    }
                    else
                    {
                        sTableJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    sTableJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sColumns += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    sTableJoins += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                }
                objMainQuery.AppendFormat(" ");
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    // sColumns is passed as a format string with no arguments, so a brace inside
                    // it would make AppendFormat throw; the same applies to sCustFilterQry,
                    // sCondition and sColumnsGroupBy below.
                    objMainQuery.AppendFormat(sColumns + ",");
                }
                else
                {
                    objMainQuery.AppendFormat(",");
                }
                // Product category codes are labelled, with null and 0 both shown as 'Normal' and
                // any unlisted code as an empty string.
                objMainQuery.AppendFormat(
                    "CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,"
                   );
                // When HSN-based item typing is enabled, a product whose HSN/SAC code starts with
                // "99" (CHARINDEX returns 1 only for a prefix) counts as a service; otherwise
                // iProductType 1 decides.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    objMainQuery.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    objMainQuery.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // With bReportUOM, units and quantity come from the product's base unit; otherwise
                // they come from the unit on the line. B2C negates the stored quantity, while
                // other types take its absolute value, so -5 gives 5 either way, but +5 gives -5
                // for B2C.
                if (bReportUOM)
                {
                    objMainQuery.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");

                    if (sBType == "B2C")
                    {
                        objMainQuery.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        objMainQuery.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    objMainQuery.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");

                    if (sBType == "B2C")
                    {
                        objMainQuery.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        objMainQuery.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // Gross is always reported as an absolute value rounded to 2 decimals, and missing
                // product fields become empty strings.
                objMainQuery.AppendFormat(
                    " ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,"
                   , iYearId);
                // Purchase-type codes 0–5 get labels and anything else is shown as the section
                // 17(5) label; the WHERE clause later keeps only codes 3, 4 and 5.
                objMainQuery.AppendFormat(
                    "CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, "
                   );
                // Last column before FROM, so no trailing comma; every row is marked as an inward
                // supply with iStatus 1.
                objMainQuery.Append("'Inward Supply' NatureofDocument,1 iStatus");
                objMainQuery.AppendFormat(" ");
                // Inner joins to the line, voucher definition and inventory tables drop any header
                // without matching rows; the remaining joins are LEFT, so missing masters give
                // NULL columns rather than lost lines.
                objMainQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // Header and body extension tables are named by voucher type and year; for
                // example, voucher type 7 and year 3 give tCore_HeaderData7_3 and tCore_Data7_3.
                objMainQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // Both sources are aliased bookac, so every later reference to the party works
                // whether it is a sub-ledger (reached through the tag table's iTag50 column) or
                // the line's book account.
                if (bSubLedger)
                {
                    objMainQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    objMainQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    objMainQuery.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                objMainQuery.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (bValidateGSTIN)
                {
                    objMainQuery.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    objMainQuery.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // Caller-independent joins built for the state columns are inserted here, before
                // the inventory join.
                objMainQuery.AppendFormat(" {0} ", sTableJoins);
                objMainQuery.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                objMainQuery.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // Each line can match several reference rows, so a line may appear once per
                // reference before the GROUP BY collapses them.
                objMainQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                // sSEDate is inserted as a complete SQL condition, and the same text also
                // restricts the y, v and p subqueries, so it must only use tCore_Header_<year>
                // columns.
                objMainQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Only lines with no reference row or a reference of type 0 are kept.
                objMainQuery.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");

                // Strictly more than 180 days: an invoice 181 days before iMonthEndDate is kept,
                // one 180 days before is dropped.
                if (iMonthEndDate > 0)
                    objMainQuery.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);

                objMainQuery.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                // When the voucher has the ITCEligible field, headers whose value is 1 or 2 are
                // excluded; null counts as 0 and is kept.
                if (bITCEligibleFld)
                    objMainQuery.Append(" AND (ISNULL(theader.ITCEligible, 0) NOT IN (1,2))");

                // Only lines with iAuthStatus 1 on headers with bVersion 0 and bSuspended 0 are
                // read; y, v and p repeat the same test so totals cover the same rows.
                objMainQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // A null iTreeId counts as 0, so lines lacking an account, product or party row
                // still pass this test.
                objMainQuery.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // Appended after a single space, so sCustFilterQry must start with its own
                // connective such as AND; a null sCondition adds nothing.
                objMainQuery.AppendFormat(" " + sCustFilterQry);
                objMainQuery.AppendFormat(sCondition ?? "");

                // This GROUP BY must list every non-aggregated expression in the x select;
                // refrn.iRef and refrn.mAmount are in it, so each distinct reference on a line
                // forms its own group.
                objMainQuery.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                objMainQuery.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                objMainQuery.AppendFormat("vAcct.sName,bookac.sCode,vAcct.sCode,tbody.TypeofPurchase,");
                if (bReportUOM)
                {
                    objMainQuery.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    objMainQuery.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                if (bValidateGSTIN)
                {
                    objMainQuery.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,bookac.GSTIN,");
                }
                else
                {
                    objMainQuery.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                }
                objMainQuery.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // A leading comma is added only when missing, and the exchange-rate column
                // appended in both currency branches means this list is never empty.
                objMainQuery.AppendFormat(sTaxColumnsGroupBy.Trim().StartsWith(",") ? sTaxColumnsGroupBy : "," + sTaxColumnsGroupBy);
                // The caller's group-by columns, extended above with the ITCEligible and state
                // columns, close the list.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    objMainQuery.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                // Level y sums every reference amount per header for the same voucher type and
                // dates; it is an inner join, so invoices without any reference rows never reach
                // the result.
                objMainQuery.AppendFormat(")x JOIN (");
                objMainQuery.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PurNetAmount", iYearId);
                objMainQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                objMainQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                objMainQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                objMainQuery.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" )y  on y.iHeaderId = x.iHeaderId");
                // Groups x by header and the header-level values, so every per-line sum above
                // becomes a per-invoice total.
                objMainQuery.AppendFormat(" GROUP BY x.iHeaderId,iNoPaymentDays,iPrevMonthNoPaymentDays,VName,VType,InvNo,InvDate,iDate,PurNetAmount,ITCEligible,BusinessType,FiledDate,PlaceofSupply");

                // Level v gives each header its largest reference id as a fallback when the summed
                // PurRef is 0; a LEFT JOIN keeps headers without one.
                objMainQuery.AppendFormat(" )u LEFT JOIN (");
                objMainQuery.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(MAX(refrn.iRef),0) PurRetRef", iYearId);
                objMainQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                objMainQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                objMainQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                objMainQuery.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" )v  on v.iHeaderId = u.iHeaderId ");
                // Level p totals reference amounts per reference id from vouchers whose type,
                // masked with 0xff00, equals 4864, ignoring the report's own voucher type, and is
                // matched to each invoice through z.PurRef.
                objMainQuery.AppendFormat(" )z LEFT JOIN (");
                objMainQuery.AppendFormat(" select MAX(tCore_Header_{0}.iHeaderId) iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PmtAdjustedAmount,refrn.iRef", iYearId);
                objMainQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                objMainQuery.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                objMainQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType&0xff00 = 4864", sSEDate, iYearId);
                objMainQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                objMainQuery.AppendFormat(" GROUP BY refrn.iRef");
                objMainQuery.AppendFormat(" )p on p.iRef = z.PurRef");

                // Keeps an invoice only while PurNetAmount plus the adjustments from p stays above
                // 0; for example, 1000 and -1000 drop it, while 1000 and -300 keep it.
                objMainQuery.AppendFormat(" WHERE ((ISNULL(z.PurNetAmount,0) + ISNULL(p.PmtAdjustedAmount,0)) > 0)");

                string sMainQuery = objMainQuery.ToString();
                string finalQry = string.Empty;
                // Wraps the whole query so each row gets a serial number SNo in ascending InvNo
                // order.
                finalQry = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                finalQry += sMainQuery;
                finalQry += " )t";

                // sQry is passed by reference; when no DataSet comes back, the text it then holds
                // is logged and handed to the caller as strError.
                var mydb = objBLReg.GetBulkData(finalQry, ref sQry, iCompId);
                if (mydb != null)
                {
                    if (mydb.Tables.Count > 0)
                    {
                        // Only the first result table is returned; if the DataSet holds none, the
                        // empty table created at the start is returned.
                        dtStockDetails = mydb.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + sQry);
                    strError = sQry;
                    return null;
                }

                return dtStockDetails;
            }
            catch (Exception e)
            {
                // The exception message is logged and copied to strError, and null tells the
                // caller that the query failed.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + e.Message.ToString());
                strError = e.Message;
                return null;
            }
        }
    }
}

/*
 * Builds and runs one SQL query that lists the authorised purchase lines of a single voucher type
 * as inward supplies. Each result row is one grouped line with its tax rates and amounts, a
 * derived taxable value and invoice value, and several 0/1 validity flags. The caller's field
 * mappings (lstVMD) name the year-suffixed column that holds each rate, and the matching amount
 * column is found by replacing "Input" with "Val" in that name. The SELECT list, the extra joins
 * (sNetJoin) and the tax GROUP BY list (sTaxColumnsGroupBy) are built side by side, so any
 * non-aggregated expression added to the SELECT must also go, with identical text, into a GROUP BY
 * string. The query is wrapped to number its rows and run through objBLReg.GetBulkData, and the
 * first result table is returned; on failure the message is logged, copied to strError and null is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Security.Cryptography;
using DradeVel.DataStructs;
using System.Data.Common;
using System.Transactions;
using System.Data.SqlClient;
using System.Web;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Transactions.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns the first table of the query result, or an empty DataTable when the call
        /// succeeds but yields no tables. On a query failure or an exception it returns null and
        /// writes the message to strError; strError is left untouched on success. sSEDate must be a
        /// complete SQL predicate, because it is placed straight after WHERE. sCustFilterQry and
        /// sCondition are appended after the fixed filters, so each must be empty or start with its
        /// own AND. sColumns and sColumnsGroupBy are extended locally; because strings are passed
        /// by value, the caller's copies do not change.
        /// </summary>
        public DataTable Get3BPurchaseInvoicesforInwardSupplies(Int32 iCompId, bool bSubLedger, GSTPreferences objPref, Int32 iVoucherType, string sBType,
                                            List<GSTFieldsMapping> lstVMD, string sSEDate, Int32 iTag, Int32 CurSelId, string sCustFilterQry, 
                                           string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster,
                                           bool bReportUOM, ref string strError, bool bValidateGSTIN = false)
        {
            // Shared error buffer for the helper calls below. It is cleared before the returns
            // check, so an earlier helper's message does not leak into the later query-failure
            // log.
            string ErrorMessages = string.Empty;
            DataTable dtInv = new DataTable();
            // sSelect holds the mapped taxable-value ("txval") column; when it is set,
            // TaxableValue is read straight from that column instead of being derived from rates.
            // sNetJoin collects the state joins, and sTaxColumnsGroupBy collects the tax
            // expressions that must also appear in GROUP BY.
            string end = string.Empty, sSelect = string.Empty, sNetJoin = string.Empty, sTaxColumnsGroupBy = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Each of these holds a qualified "table+year.column" reference, or stays empty when
            // the parameter is not mapped. Every later branch tests for emptiness to decide which
            // SQL to emit.
            string sQry = string.Empty, sIGSTPer = string.Empty, sCGSTPer = string.Empty, sSGSTPer = string.Empty, sCessPer = string.Empty, sNonAdvlCess = string.Empty,
            sOtherCharges = string.Empty, sRoundoff = string.Empty, sDiscount = string.Empty, sStateCess = string.Empty, sStateCesNonadvlAmt = string.Empty;
            // These flags are set only when a charge mapping has iHBSFM equal to 4.
            bool bOtherChargesForGSTTaxable = false, bDiscountForGSTTaxable = false, bRoundoffForGSTTaxable = false, bSTCForGSTTaxable = false, bNonAdvCCForGSTTaxable = false, bSTCNonAdvlCForGSTTaxable = false;
            try
            {
                // Trims the names on the caller's own mapping objects, so the exact-name matches
                // below also find entries stored with padding. The caller's list is changed by
                // this step.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                // Each list only records whether a parameter is mapped; later code always reads
                // the first matching entry, so any duplicate mappings for the same name are
                // ignored. lstCrt matches either "crt" or "srt", which is why the two are checked
                // again one by one inside.
                List<GSTFieldsMapping> lstCrt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstIrt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstCsrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstCdn = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstCfs = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                List<GSTFieldsMapping> lstCrt1 = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                List<GSTFieldsMapping> lstCtx = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                List<GSTFieldsMapping> lstDes = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstDet = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstElg = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                if (lstCrt.Count > 0)
                {
                    // The reference is the mapped table name with the year suffix appended, then a
                    // dot and the column. For example, table name "T_", year suffix 7 and column
                    // "InputX" give "T_7.InputX". A mapping with an empty column leaves the string
                    // empty, so that tax is treated as not mapped.
                    if (lstVMD.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        sCGSTPer = lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (lstVMD.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        sSGSTPer = lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }
                // The IGST rate and the cess rate (csrt) follow the same rule. Later, their amount
                // columns are taken from the same reference with "Input" swapped for "Val".
                if (lstIrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        sIGSTPer = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }
                if (lstCsrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        sCessPer = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }
                // A mapped "txval" column supplies TaxableValue directly and changes how InvValue
                // is formed, from a derived base to the stored one.
                if (lstCdn.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        sSelect = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }
                // Charge-type mappings (roundoff, other charges, discount and the non-ad-valorem
                // and state cesses) count only when iHBSFM is 3 or 4. Any other value leaves the
                // column reference empty. A value of 4 also sets the matching ForGSTTaxable flag.
                if (lstCfs.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                        {
                            sRoundoff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            bRoundoffForGSTTaxable = true;
                        }
                    }
                }
                if (lstCrt1.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                        {
                            sOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            bOtherChargesForGSTTaxable = true;
                        }
                    }
                }
                if (lstCtx.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                        {
                            sDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            bDiscountForGSTTaxable = true;
                        }
                    }
                }
                // Of these charge references, only the two non-ad-valorem cesses and the state
                // cess feed the SQL below, and each contributes its "Val" amount to the Cess
                // total.
                if (lstDes.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                        {
                            sNonAdvlCess = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            bNonAdvCCForGSTTaxable = true;
                        }
                    }
                }
                if (lstDet.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                        {
                            sStateCess = lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            bSTCForGSTTaxable = true;
                        }
                    }
                }
                if (lstElg.Count > 0)
                {
                    if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                        {
                            sStateCesNonadvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId + "." + lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        }
                        if (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            bSTCNonAdvlCForGSTTaxable = true;
                        }
                    }
                }

                // Every core table carries the year suffix iYearId, so one query reads only one
                // year's tables. The column aliases here (VName, InvNo, InvDate and so on) are the
                // names callers read from the returned DataTable.
                sb.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,",
                    iYearId);
                sb.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                sb.Append("bookac.iAccountType AccountType,");
                
                // For B2B and unregistered-dealer reverse charge, account types 2, 5, 6 and 7 pass
                // the customer-type check. Every other business type accepts only 5, 6 and 7.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }

                sb.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                // Products are always flagged valid here; the product-side checks come from
                // ProdCategory and ProdType further down.
                sb.Append("1 ValidProduct,");

                // Only B2B, IMP and "Reverse Charge (UR Dealer)" emit the GSTIN, ValidGSTIN and
                // ValidTypeofTaxpayers columns; any other sBType adds none of them. With
                // bValidateGSTIN, the GSTIN is read from the voucher header (theader) instead of
                // the book account, and the GROUP BY at the end switches to the same source.
                if (sBType == "B2B")
                {
                    if (bValidateGSTIN)
                    {
                        sb.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                else if (sBType == "IMP")
                {
                    // For imports, taxpayer types 8 and 14 are valid only with a GSTIN, and all
                    // other types are valid only without one. For example, type 8 with a blank
                    // GSTIN gives ValidGSTIN 0, and type 3 with a blank GSTIN gives 1.
                    // bookac.GSTIN is selected whatever bValidateGSTIN is, so it is added to
                    // sColumnsGroupBy when the static GROUP BY takes theader.GSTIN.
                    sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    sb.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                    if (bValidateGSTIN)
                    {
                        sColumnsGroupBy += ",bookac.GSTIN ";
                    }
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    // The rule is inverted for unregistered-dealer reverse charge: a row is valid
                    // only when the GSTIN is blank.
                    if (bValidateGSTIN)
                    {
                        sb.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }

                // The vendor name and place of supply follow the same source switch as the GSTIN.
                // The vState join further down is made on theader.GSTINState or
                // theader.PlaceofSupply to match the column tested here. The place-of-supply text
                // is produced only when that header value is positive, and a blank or missing TIN
                // becomes 0 in iPlaceofSupply.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    sb.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }

                sb.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // A line counts as having a value when its absolute mAmount2, rounded to two
                // decimals, is above zero, or when iSerialNo is positive. For example, an amount
                // of -0.004 rounds to 0.00, so validity then depends only on iSerialNo.
                sb.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // Product category 4 is the only one reported as reverse charge; the same code is
                // labelled 'Reverse Charge' in ProdCategory below.
                sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // ITCEligible is read from the voucher header only for B2B and IMP, and only when
                // the voucher type has that header field; otherwise a constant 0 is selected. The
                // column is added to sColumnsGroupBy only when it comes from the header, because a
                // constant needs no grouping.
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref ErrorMessages))
                    {
                        sb.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        sb.AppendFormat("0 ITCEligible,");
                    }
                }
                else
                {
                    sb.AppendFormat("0 ITCEligible,");
                }

                sb.AppendFormat("");
                // When the report is in transaction currency, stored amounts are used as they are.
                // The else branch multiplies every amount by the line's exchange rate, defaulting
                // to 1 when no FX row exists. Rates are never converted in either branch. Each
                // branch ends with exactly one TaxableValue column and no trailing comma, because
                // sColumns, appended later, starts with its own comma.
                if (objPref.bReportTransCurrency)
                {
                    // With IGST and at least one of CGST or SGST mapped, each row picks IGST when
                    // its IGST rate is positive and otherwise uses CGST plus SGST. This branch
                    // also runs when only one of CGST and SGST is mapped, and the missing
                    // reference then sits in the SQL as an empty string.
                    if ((!string.IsNullOrEmpty(sCGSTPer) || !string.IsNullOrEmpty(sSGSTPer)) && !string.IsNullOrEmpty(sIGSTPer))
                    {
                        // The amount column is derived from the rate reference by text
                        // replacement: "T_7.InputCGST" becomes "T_7.ValCGST". Every occurrence of
                        // "Input" in the reference is replaced, table name included, so mapped
                        // names must keep rate and amount columns in that pairing.
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Example: IGST 0 with CGST 9 and SGST 9 gives Rate 18.00, and IGST 18
                        // gives Rate 18.00 whatever the CGST and SGST values are.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2))) END as Rate,");
                        // ValidRate is 1 only when the effective rate is one of the listed values.
                        // The CGST+SGST sum is compared at five decimals, so 0.05 + 0.05 gives
                        // 0.10000, which matches 0.10.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTPer + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTPer + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            // With no mapped taxable column, TaxableValue is derived as 100 /
                            // SUM(rate) * SUM(amount) over the group. For example, IGST rate 18
                            // and amount 180 give 100 / 18 * 180 = 1000.00. NULLIF turns a zero
                            // rate or a zero amount into NULL, so the ISNULL returns 0 instead of
                            // raising a division error.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // InvValue is the absolute tax amount plus the derived taxable value;
                            // with the figures above, that is 180 + 1000 = 1180.00. When all three
                            // rates are zero, no base can be derived, so the absolute line amount
                            // mAmount2 is used instead.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTPer + ",0) + ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, the IGST side adds that column's "Val"
                            // amount to the IGST amount. The CGST+SGST side still adds the
                            // rate-derived base. TaxableValue itself is emitted later, as the
                            // final column.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTPer + ",0) + ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        // SQL Server requires each non-aggregated select expression to be grouped,
                        // so these ISNULL expressions repeat the select text exactly. Any change
                        // to a select expression must be mirrored here.
                        sTaxColumnsGroupBy += ",ISNULL(" + sIGSTPer + ",0),ISNULL(" + sCGSTPer + ",0),ISNULL(" + sSGSTPer + ",0),ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGSTPer))
                    {
                        // With only IGST mapped, the CGST and SGST columns are constant zeros, so
                        // the result always has the same column set whichever taxes are mapped.
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) Rate,");
                        // Example: an IGST rate of 12 becomes 12.00000, which is in the list, so
                        // ValidRate is 1; a rate of 13 gives 0.
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTPer + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxColumnsGroupBy += ",ISNULL(" + sIGSTPer + ",0),ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCGSTPer) && !string.IsNullOrEmpty(sSGSTPer))
                    {
                        // CGST and SGST both mapped without IGST: Rate is their sum, for example 6
                        // + 6 = 12.00, and the taxable base is 100 / (6 + 6) * (60 + 60) =
                        // 1000.00.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTPer + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTPer + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxColumnsGroupBy += ",ISNULL(" + sCGSTPer + ",0),ISNULL(" + sSGSTPer + ",0),ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // No usable rate mapping: every tax column, Rate and InvValue are constant
                        // zeros. TaxableValue is then added below only when no rate is mapped at
                        // all, and ValidRate is always 0 here.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // The Cess column is the sum of every mapped cess amount: the ad-valorem cess,
                    // the non-ad-valorem cess, the state cess and the state non-ad-valorem cess.
                    // Only the ad-valorem cess also reports a rate, as CessRate.
                    List<string> lstCessForReport = new List<string>();
                    if (!string.IsNullOrEmpty(sCessPer))
                    {
                        lstCessForReport.Add("CAST(ISNULL(" + sCessPer.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + sCessPer + ",0) as decimal(20,2)) CessRate,");
                        sTaxColumnsGroupBy += ",ISNULL(" + sCessPer + ",0),ISNULL(" + sCessPer.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }

                    // The non-ad-valorem cesses contribute only their amount columns, so only the
                    // "Val" expression is grouped. The state cess groups its rate reference as
                    // well, although only its amount is selected.
                    if (!string.IsNullOrEmpty(sNonAdvlCess))
                    {
                        lstCessForReport.Add("CAST(ISNULL(" + sNonAdvlCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sNonAdvlCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(sStateCess))
                    {
                        lstCessForReport.Add("CAST(ISNULL(" + sStateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sStateCess + ",0),ISNULL(" + sStateCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonadvlAmt))
                    {
                        lstCessForReport.Add("CAST(ISNULL(" + sStateCesNonadvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sStateCesNonadvlAmt.Replace("Input", "Val") + ",0)";
                    }

                    // Example: a cess amount of 20 and a state cess amount of 5 produce the
                    // expression (20 + 5), reported as Cess 25.00.
                    if (lstCessForReport.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCessForReport) + ")";
                        sb.AppendFormat("{0} Cess,",sCess);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    // A mapped taxable column becomes the last tax column, with no trailing comma.
                    // When nothing at all is mapped, a zero TaxableValue takes that place.
                    if (!string.IsNullOrEmpty(sSelect))
                    {
                        sb.AppendFormat("CAST((ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sTaxColumnsGroupBy += ",ISNULL(" + sSelect.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sCGSTPer) && string.IsNullOrEmpty(sSGSTPer) && string.IsNullOrEmpty(sIGSTPer) && string.IsNullOrEmpty(sSelect))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // In the remaining cases, TaxableValue (or the zero set) was already
                        // emitted with a trailing comma, so that last comma is dropped before
                        // sColumns supplies its own leading comma.
                        sb.Remove(sb.Length - 1, 1);
                    }
                    // The exchange rate is grouped in this branch too, even though these
                    // expressions do not use it.
                    sTaxColumnsGroupBy += ",mCurrency.fExchangeRate";
                }
                else
                {
                    // Same branch structure as above, but each amount is multiplied by
                    // ISNULL(mCurrency.fExchangeRate, 1). For example, an IGST amount of 10 at
                    // rate 82 reports IGSTAmount 820.00, while IGST stays at its rate, say 18.00.
                    if ((!string.IsNullOrEmpty(sCGSTPer) || !string.IsNullOrEmpty(sSGSTPer)) && !string.IsNullOrEmpty(sIGSTPer))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2))) END as Rate,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTPer + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTPer + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            // Only the summed amounts are converted before the 100 / rate
                            // division, so the derived base is in the converted currency. Example:
                            // 100 / 18 * (82 * 10) = 4555.56.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTPer + ",0) + ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, that column is converted with the same
                            // exchange rate before being added to the converted tax amount.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTPer + ",0) + ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTPer + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        sTaxColumnsGroupBy += ",ISNULL(" + sIGSTPer + ",0),ISNULL(" + sCGSTPer + ",0),ISNULL(" + sSGSTPer + ",0),ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGSTPer))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTPer + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTPer + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTPer + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxColumnsGroupBy += ",ISNULL(" + sIGSTPer + ",0),ISNULL(" + sIGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCGSTPer) && !string.IsNullOrEmpty(sSGSTPer))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sCGSTPer + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTPer + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTPer + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTPer + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sSelect))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPer + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPer + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPer.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPer + ",0) + ISNULL(" + sSGSTPer + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxColumnsGroupBy += ",ISNULL(" + sCGSTPer + ",0),ISNULL(" + sSGSTPer + ",0),ISNULL(" + sCGSTPer.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPer.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // Cess amounts are converted per row with the same exchange rate; CessRate
                    // stays unconverted.
                    List<string> lstCessForReport = new List<string>();
                    if (!string.IsNullOrEmpty(sCessPer))
                    {
                        lstCessForReport.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessPer.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + sCessPer + ",0) as decimal(20,2)) CessRate,");
                        sTaxColumnsGroupBy += ",ISNULL(" + sCessPer + ",0),ISNULL(" + sCessPer.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }

                    if (!string.IsNullOrEmpty(sNonAdvlCess))
                    {
                        lstCessForReport.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sNonAdvlCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sNonAdvlCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(sStateCess))
                    {
                        lstCessForReport.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sStateCess + ",0),ISNULL(" + sStateCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonadvlAmt))
                    {
                        lstCessForReport.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonadvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxColumnsGroupBy += ",ISNULL(" + sStateCesNonadvlAmt.Replace("Input", "Val") + ",0)";
                    }

                    if (lstCessForReport.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCessForReport) + ")";
                        sb.AppendFormat("{0} Cess,",sCess);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    // Converted mapped taxable value. Only the raw column is grouped, because the
                    // exchange rate itself is grouped separately below.
                    if (!string.IsNullOrEmpty(sSelect))
                    {
                        sb.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSelect.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sTaxColumnsGroupBy += ",ISNULL(" + sSelect.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sCGSTPer) && string.IsNullOrEmpty(sSGSTPer) && string.IsNullOrEmpty(sIGSTPer) && string.IsNullOrEmpty(sSelect))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    sTaxColumnsGroupBy += ",mCurrency.fExchangeRate";
                }

                // sColumns always receives the iShippingDetails constant here, so from this point
                // it is non-empty and starts with " ," — the comma that separates it from the tax
                // columns.
                sColumns += " ," + iShippingDetails + " iShippingDetails";
                // The State and iState columns come from one of three sources. With shipping
                // details set to 1 and a shipping-address master configured, the state comes from
                // that master through a line tag. With 2, it comes from the voucher header's
                // StateName. Otherwise it comes from the book account's GST state. Each path joins
                // the alias vAcctState exactly once.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sShadMasterTable = string.Empty;
                    bool bTableExists = false;
                    // The first tag entry's table name identifies the master that holds shipping
                    // addresses. A null list, an empty list or a blank table name falls back to
                    // the account's GST state.
                    List<TagDetails> lstTagsData = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref ErrorMessages);
                    if (lstTagsData != null)
                    {
                        if (lstTagsData.Count() > 0)
                        {
                            sShadMasterTable = lstTagsData[0].TableName;
                            if (!string.IsNullOrEmpty(sShadMasterTable))
                            {
                                bTableExists = true;
                            }
                        }
                    }
                    if (bTableExists)
                    {
                        // The line's tag row gives the master id in column "iTag" plus the master
                        // number, and the address view is that table name with a leading "v". For
                        // example, table "X" and master 12 join vX on tagShpAddr.iTag12. The
                        // address's StateName then joins the state view to reach the TIN.
                        sNetJoin = sNetJoin + " LEFT JOIN tCore_Data_Tags_" + iYearId + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        sNetJoin = sNetJoin + " LEFT JOIN v" + sShadMasterTable + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster;
                        sNetJoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        sColumns += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        // Fallback when no shipping-address master table can be resolved: same
                        // output columns, but sourced from bookac.GSTStateName.
                        sNetJoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    // Shipping details mode 2 takes the state from the voucher header's own
                    // StateName field.
                    sNetJoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sColumns += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    sNetJoin+=" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                }

                sb.AppendFormat(" ");
                // sColumns carries the caller's extra columns plus the state columns above, each
                // already led by a comma. The trailing comma added here separates them from
                // ProdCategory.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sb.AppendFormat(sColumns + ",");
                }
                else
                {
                    sb.AppendFormat(",");
                }

                // Maps product category codes to labels. A NULL or 0 category is 'Normal', codes
                // 1–5 have fixed labels, and any other code gives an empty string.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // When HSN-based item typing is enabled, an HSN/SAC code that starts with "99"
                // (CHARINDEX returns 1) is a service, and everything else, blank codes included,
                // is goods. Otherwise the product's iProductType decides, with 1 meaning service.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // bReportUOM reports quantities in the product's default base unit
                // (fQuantityInBase); otherwise the line's own unit and quantity are used. The
                // GROUP BY below switches between the same two column pairs.
                if (bReportUOM)
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    // For B2C the stored quantity is negated, keeping its sign flipped rather than
                    // made absolute. Every other type reports the absolute quantity, so -5 and 5
                    // both show 5.00.
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((" + "tCore_Indta_{0}" + ".fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(" + "tCore_Indta_{0}" + ".fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((" + "tCore_Indta_{0}" + ".fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(" + "tCore_Indta_{0}" + ".fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // Gross is the absolute line gross from the inventory row, rounded to two
                // decimals.
                sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(" + "tCore_Indta_{0}" + ".mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // Purchase type codes 0–5 map to fixed labels; any other code, including values
                // above 5, is reported as 'Ineligible Credit Section 17(5)'. A NULL type counts as
                // 0.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                sb.Append("'Inward Supply' NatureofDocument,");
                // Constant columns: every row is labelled an inward supply with status 1.
                sb.Append("1 iStatus");
                sb.AppendFormat(" ");
                // Header and data rows are inner-joined, so headers without data lines, or without
                // a matching voucher definition, are dropped.
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are named by voucher type and year. For
                // example, voucher type 1281 in year 3 reads tCore_HeaderData1281_3. They are
                // left-joined, so lines without extension rows still appear, with NULL fields.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // In sub-ledger mode, the party comes from the line's tag column iTag50 (the
                // second format argument) and the sub-ledger view. Otherwise it is the line's book
                // account. Both sides use the alias bookac, so every later reference works in
                // either mode.
                if (bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId, 50);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the line's counter account, reported as SalesPurAccount.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // The state join must use the same header field that the PlaceofSupply column
                // tested above, GSTINState or PlaceofSupply, otherwise the text and the TIN would
                // disagree.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState", iYearId);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply", iYearId);
                }
                // The shipping-state joins go here because they depend on tbody and bookac, which
                // are already joined.
                sb.AppendFormat(" {0} ", sNetJoin);
                // Inner join: only lines with an inventory row are returned, so lines that carry
                // no product are left out.
                sb.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                // The body and footer screen-data tables are joined so that mapped tax columns
                // living in them can be referenced by the select expressions.
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // The FX row is optional; when it is missing, the ISNULL(fExchangeRate, 1) used
                // above keeps the amounts unchanged.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sb.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // sSEDate is inserted as raw SQL, so the caller must pass a complete predicate,
                // such as a date range on tCore_Header.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                ErrorMessages = string.Empty;
                // When returns are not enabled, only headers whose iGSTFlag upper nibble is 0 or 6
                // pass. (0xf0 & flag) / 16 extracts bits 4–7; for example, flag 0x63 gives 0x60 /
                // 16 = 6 and is kept, while 0x23 gives 2 and is dropped. A NULL flag counts as 0.
                if (!objBLPref.IsReturnsEnabled(iCompId,ref ErrorMessages))
                {
                    sb.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }
                // Keeps only rows with iAuthStatus 1 and with the version and suspended flags
                // clear.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Accounts, products and parties with a non-zero iTreeId are excluded. ISNULL lets
                // rows whose left join found nothing pass this test.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // Both filters are appended verbatim after the fixed conditions. sCondition and
                // the other raw strings here go through AppendFormat, so any brace they contain is
                // read as a format item.
                sb.AppendFormat(" " + sCustFilterQry);
                sb.AppendFormat(sCondition ?? "");
                // The static GROUP BY lists the header, line, party and product columns that the
                // SELECT uses outside aggregates; the dynamic tax and extra-column lists follow
                // it. Grouping on mAmount2 and iSerialNo keeps separate lines apart even when
                // every other grouped value is equal.
                sb.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                sb.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                sb.AppendFormat("vAcct.sName,bookac.sCode,vAcct.sCode,tbody.TypeofPurchase,");
                if (bReportUOM)
                {
                    sb.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    sb.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                // Mirrors the earlier GSTIN, vendor and place-of-supply source choice; the two
                // must stay in step or the query will not compile.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,");
                }
                else
                {
                    sb.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                }
                sb.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode," + "tCore_Indta_{0}" + ".mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // Makes sure the tax group list starts with a comma so it continues the static
                // list. It always holds at least the exchange-rate entry, so it is never empty
                // here.
                sb.AppendFormat(sTaxColumnsGroupBy.Trim().StartsWith(",") ? sTaxColumnsGroupBy : "," + sTaxColumnsGroupBy);
                // Extra grouped columns from the caller and from the shipping-state and
                // ITCEligible steps above; each entry carries its own leading comma.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                sQry = sb.ToString();

                end = string.Empty;
                // Wraps the grouped query to add SNo, a 1-based serial ordered by invoice number;
                // ties on InvNo keep no defined order.
                end = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                end += sQry;
                end += " )t";

                // A null DataSet is treated as a query failure, with ErrorMessages carrying the
                // reason. A DataSet without tables still counts as success and returns the empty
                // DataTable created at the start.
                DataSet exp = objBLReg.GetBulkData(end, ref ErrorMessages, iCompId);
                if (exp != null)
                {
                    if (exp.Tables.Count > 0)
                    {
                        dtInv = exp.Tables[0];
                    }
                }
                else
                {
                    // Logs the error with a timestamp, passes it back through strError, and
                    // returns null so callers can tell a failure from an empty result.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BPurchaseInvoicesforInwardSupplies - Query Error : " + ErrorMessages);
                    strError = ErrorMessages;
                    return null;
                }
                return dtInv;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query, including a format error from
                // the raw strings, ends the same way: logged, copied to strError, and returned as
                // null.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BPurchaseInvoicesforInwardSupplies - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }

}

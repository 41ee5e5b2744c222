/*
 * Builds one SQL statement that lists the credit and debit note lines of a single voucher type and
 * returns them as a DataTable for an Excel upload. The caller's field mappings are first turned
 * into "table+year.column" references for tax rates, taxable value, cess, round-off, other charges
 * and discount. The statement is then assembled as an inner query grouped per body line and an
 * outer query over alias a, which fills document defaults, derives a taxable value when none is
 * stored and normalizes the rate. Voucher types in the return-type list read product lines and
 * mapped fields; all other types read the voucher's own body fields through tbody and bItem. Each
 * branch adds to sGroupByColumns every bare column it selects, so the GROUP BY stays in step with
 * the SELECT. On a query failure or an exception the method logs, sets strError and returns null.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// sSEDate, sCustFilterQry, sCondition, sTbljoin, sColumns and sColumnsGroupBy are pasted
        /// into the SQL text as they are. sSEDate must be a complete boolean predicate because it
        /// opens the WHERE clause. sCustFilterQry and sCondition must begin with AND. sColumns and
        /// sColumnsGroupBy go through AppendFormat with no arguments, so any brace in them is read
        /// as a format item. strError is written only on the failure paths; on success the caller's
        /// value is left untouched.
        /// </summary>
        public DataTable GetCDNRInvoicesforExcelUploadv17(int iCompId, bool bOnline, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, 
            string sCondition, int iFilingStatus, string sTbljoin, string sColumns, string sColumnsGroupBy, Boolean bReportUOM, int iEnableCrDrBodyFldsQuery, int iShipAddIsASeperateMaster, ref string strError)
        {
            // One error-description buffer is passed by ref to every helper call. Each call can
            // overwrite it, so on failure the text that gets logged is whatever the last helper or
            // GetData left in it.
            string sErrDescription = string.Empty;

            // Starts as an empty table, not null. A dataset that comes back with zero tables
            // therefore yields an empty result, and null is kept to signal an error.
            DataTable dtSalesRegister = new DataTable();
            try
            {
                // Voucher types returned for the listed base types. Whether iVoucherType is among
                // them is tested again and again further down with Count(X => X.ID ==
                // iVoucherType) > 0. That test chooses the product-line branch and its joins,
                // filters and grouping, so every check must agree for the SELECT and the GROUP BY
                // to match.
                List<IdNamePair> lstSalPurReturn = objBLGen.GetVTypesByBaseVType("1792,6400,2048", ref sErrDescription, 0);

                // Holds the whole statement. The outer SELECT list over alias a is written first,
                // then "FROM (" and the inner grouped query. Every a.* name used in the outer list
                // must be produced by the inner select, by sColumns, or by the joins that sTbljoin
                // supplies.
                StringBuilder qrySales = new StringBuilder();

                // The year id is the suffix of every transaction table name. It is also added
                // after each mapped sTableName. For example, sTableName
                // "tCore_IndtaBodyScreenData_" with column "crt" and year 3 gives
                // "tCore_IndtaBodyScreenData_3.crt".
                int iYearId = GetiYearID.iYearID;

                // sQuery receives the finished text just before execution. sGroupByColumns
                // collects, as the branches run, a comma-led list of every non-aggregated
                // expression they add to the inner SELECT.
                string sQuery = string.Empty;
                string sGroupByColumns = string.Empty;
                // Each of these stays an empty string when its parameter is not mapped or has a
                // blank column. The branches below treat an empty string as "not available" and
                // then emit zero columns or another formula instead.
                string sTaxableValue = string.Empty;
                string sCGST = string.Empty;
                string sSGST = string.Empty;
                string sIGST = string.Empty;
                string sCess = string.Empty;

                // The footer flags become true only when the mapping's iHBSFM is 4. With iHBSFM 3
                // the column reference is still built, but the flag stays false, and that changes
                // how round-off, other charges and discount are read below.
                bool bFooterRoundOff = false;
                bool bFooterOtherCharges = false;
                bool bFooterDiscount = false;

                // Column references for the footer-type mappings. The two cess-like entries and
                // the state cess take part only in the Cess sum and the StateCesRate column; they
                // carry no flag.
                string sFooterRoundoff = string.Empty;
                string sFooterOtherCharges = string.Empty;
                string sFooterDiscount = string.Empty;
                string sFooterCessNonAdVal = string.Empty;
                string sFooterStateCess = string.Empty;
                string sFooterStateCessNonAvl = string.Empty;

                // Default "NO" tags, overwritten by GetBodyFieldsPostAccountsValue in the
                // body-field branch. Their values are embedded as SQL string literals, so the
                // choice between the inclusive-tax formulas happens inside SQL and not in C#.
                string sPostAccountTag = "NO";
                string sFieldTag = "NO";
                string sPostAccountTagCSRT = "NO";

                // Stays empty unless a separate shipping master is configured and its table name
                // resolves. The same two-part condition is repeated for the SELECT, the JOIN and
                // the GROUP BY, so all three use shipAcct together or not at all.
                string sShippingTableName = string.Empty;
                // true means units come from the item's default base unit. It becomes false only
                // when e-invoicing is set up, bReportUOM is off and the voucher has a CDUnits
                // field; the body-field branch then joins mGST_FUnits as bItemUnits and reports
                // CNDNUnit 1.
                bool bDefaultUnit = true;
                GSTEInvoice objEInvoice;

                // A value of 0 or less means the shipping address is not a separate master, and
                // the lookup is skipped.
                if (iShipAddIsASeperateMaster > 0)
                {
                    sShippingTableName = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sErrDescription);
                }

                // E-invoice settings are read only to decide bDefaultUnit. Nothing else in this
                // method uses them.
                objEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sErrDescription);
                // The CDUnits check only runs for an e-invoice company when quantities are not
                // being reported in the base unit. In every other case the default base unit is
                // kept.
                if (objEInvoice.iEInvoiceId > 0 && !bReportUOM)
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "CDUnits", 0, ref sErrDescription))
                    {
                        bDefaultUnit = false;
                    }
                }

                // Trims the parameter names in place on the caller's list objects. The filters
                // below compare with exact strings, so a name like "crt " would otherwise match
                // nothing.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());

                // The mappings are split by parameter name. Only the first entry of each list is
                // used, except that crt and srt are both picked out of lstCGSTSGST, so duplicate
                // mappings for a name are ignored.
                List<GSTFieldsMapping> lstCGSTSGST = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstCess = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstTaxableValue = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                List<GSTFieldsMapping> lstOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                List<GSTFieldsMapping> lstDiscount = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                List<GSTFieldsMapping> lstCessNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstStateCess = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstStateCessNonAdvl = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                // crt and srt are resolved separately, so one can be mapped while the other stays
                // empty. Later branches treat "both present" and "either present" differently.
                if (lstCGSTSGST.Count > 0)
                {
                    // FirstOrDefault returns null when only srt is mapped. The null check leaves
                    // sCGST empty in that case instead of throwing.
                    GSTFieldsMapping objCGSTField = lstCGSTSGST.Where(x => x.sParameterName == "crt").FirstOrDefault();
                    if (objCGSTField != null && !string.IsNullOrEmpty(objCGSTField.sColumn))
                    {
                        sCGST = objCGSTField.sTableName + iYearId.ToString() + "." + objCGSTField.sColumn;
                    }

                    GSTFieldsMapping objSGSTField = lstCGSTSGST.Where(x => x.sParameterName == "srt").FirstOrDefault();
                    if (objSGSTField != null && !string.IsNullOrEmpty(objSGSTField.sColumn))
                    {
                        sSGST = objSGSTField.sTableName + iYearId.ToString() + "." + objSGSTField.sColumn;
                    }
                }

                // IGST needs only a non-blank column. For example, sTableName "T_" with column
                // "irt" and year 2 gives "T_2.irt".
                if (lstIGST.Count > 0 && !string.IsNullOrEmpty(lstIGST[0].sColumn))
                {
                    sIGST = lstIGST[0].sTableName + iYearId.ToString() + "." + lstIGST[0].sColumn;
                }

                // The cess reference built here serves twice: the rate column reads it as is, and
                // the amount reads it with "Input" replaced by "Val".
                if (lstCess.Count > 0 && !string.IsNullOrEmpty(lstCess[0].sColumn))
                {
                    sCess = lstCess[0].sTableName + iYearId.ToString() + "." + lstCess[0].sColumn;
                }

                // A mapped taxable value makes the query use that stored value. Without it, each
                // branch back-computes the taxable value from tax amount and rate.
                if (lstTaxableValue.Count > 0 && !string.IsNullOrEmpty(lstTaxableValue[0].sColumn))
                {
                    sTaxableValue = lstTaxableValue[0].sTableName + iYearId.ToString() + "." + lstTaxableValue[0].sColumn;
                }

                // Round-off is used only for iHBSFM 3 or 4. Any other value leaves the reference
                // empty and the flag false, so RoundOff is selected as zero.
                if (lstRoundOff.Count > 0 && (lstRoundOff[0].iHBSFM == 3 || lstRoundOff[0].iHBSFM == 4))
                {
                    // With iHBSFM 4 and a blank column, the flag is set but the reference stays
                    // empty. The select then emits a zero RoundOff together with bFooterRoundOff
                    // 1.
                    if (!string.IsNullOrEmpty(lstRoundOff[0].sColumn))
                    {
                        sFooterRoundoff = lstRoundOff[0].sTableName + iYearId.ToString() + "." + lstRoundOff[0].sColumn;
                    }
                    if (lstRoundOff[0].iHBSFM == 4)
                    {
                        bFooterRoundOff = true;
                    }
                }

                // Same rule as round-off. The flag decides whether other charges come from a
                // header-level column or from a per-header subquery that sums the body rows.
                if (lstOtherCharges.Count > 0 && (lstOtherCharges[0].iHBSFM == 3 || lstOtherCharges[0].iHBSFM == 4))
                {
                    if (!string.IsNullOrEmpty(lstOtherCharges[0].sColumn))
                    {
                        sFooterOtherCharges = lstOtherCharges[0].sTableName + iYearId.ToString() + "." + lstOtherCharges[0].sColumn;
                    }
                    if (lstOtherCharges[0].iHBSFM == 4)
                    {
                        bFooterOtherCharges = true;
                    }
                }

                // Same rule again. A discount is selected only when both the reference and the
                // flag (iHBSFM 4) are present; with iHBSFM 3 it is reported as zero.
                if (lstDiscount.Count > 0 && (lstDiscount[0].iHBSFM == 3 || lstDiscount[0].iHBSFM == 4))
                {
                    if (!string.IsNullOrEmpty(lstDiscount[0].sColumn))
                    {
                        sFooterDiscount = lstDiscount[0].sTableName + iYearId.ToString() + "." + lstDiscount[0].sColumn;
                    }
                    if (lstDiscount[0].iHBSFM == 4)
                    {
                        bFooterDiscount = true;
                    }
                }

                // This cess entry has no flag. When mapped, its amount is simply added into the
                // Cess sum.
                if (lstCessNonAdVal.Count > 0 && (lstCessNonAdVal[0].iHBSFM == 3 || lstCessNonAdVal[0].iHBSFM == 4))
                {
                    if (!string.IsNullOrEmpty(lstCessNonAdVal[0].sColumn))
                    {
                        sFooterCessNonAdVal = lstCessNonAdVal[0].sTableName + iYearId.ToString() + "." + lstCessNonAdVal[0].sColumn;
                    }
                }

                // State cess contributes both a StateCesRate column, read from the mapped
                // reference, and an amount added into Cess.
                if (lstStateCess.Count > 0 && (lstStateCess[0].iHBSFM == 3 || lstStateCess[0].iHBSFM == 4))
                {
                    if (!string.IsNullOrEmpty(lstStateCess[0].sColumn))
                    {
                        sFooterStateCess = lstStateCess[0].sTableName + iYearId.ToString() + "." + lstStateCess[0].sColumn;
                    }
                }

                // Like the other cess entry, this one only adds an amount to the Cess sum.
                if (lstStateCessNonAdvl.Count > 0 && (lstStateCessNonAdvl[0].iHBSFM == 3 || lstStateCessNonAdvl[0].iHBSFM == 4))
                {
                    if (!string.IsNullOrEmpty(lstStateCessNonAdvl[0].sColumn))
                    {
                        sFooterStateCessNonAvl = lstStateCessNonAdvl[0].sTableName + iYearId.ToString() + "." + lstStateCessNonAdvl[0].sColumn;
                    }
                }

                // The outer SELECT over alias a starts here. The adjustment columns are constants
                // apart from RefAdjNo, which copies a.AdjInvNo or falls back to an empty string
                // when it is NULL or empty.
                qrySales.AppendFormat("SELECT a.iHeaderId,0 RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,0 IsAdjInvFiled,", iYearId);

                // Exactly "CN-Sales" gets the credit-note defaults. Any other value, including
                // "DN-Sales" or null, gets the debit-note defaults. The defaults apply only when
                // the inner query yields an empty or NULL label, which happens when the masked
                // voucher type matches none of the listed values.
                if (sBType == "CN-Sales")
                {
                    qrySales.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Credit Note' END as NatureofDocument,");
                    qrySales.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'C' END as DocType,");
                }
                else
                {
                    qrySales.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Debit Note' END as NatureofDocument,");
                    qrySales.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'D' END as DocType,");
                }

                qrySales.Append("a.AdjInvVt,a.AdjInvNo,a.AdjInvDate,a.ProdCategory,a.ValidAdjInvNo,a.CVState,a.CViState,");
                qrySales.Append("a.iReverseCharge,a.ReverseCharge,a.iNoteSupplyType,a.NoteSupplyType,a.JsonNoteSupplyType,");
                // NOT LIKE '%[^0-9]%' is true when no character is a non-digit. "1024" gives 1 and
                // "CN/12" gives 0; an empty voucher number also gives 1.
                qrySales.Append("CASE WHEN (a.InvNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                // The business type string becomes an SQL literal, with each single quote doubled
                // so it cannot end the literal early. "O'Neil" becomes 'O''Neil'; null becomes ''.
                qrySales.Append("'" + (sBType ?? string.Empty).Replace("'", "''") + "' Document, a.AdjInvValue,a.VType,a.ShippingTagName,a.ShippingTagCode,a.GSTIN,a.ValidGSTIN,1 ValidAdjustment,a.VName,");
                qrySales.Append("a.InvNo,a.InvDate,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.TypeofTaxpayers,");
                qrySales.Append("a.EcomType,a.EcomTIN,a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CGST,a.SGST,a.IGST,a.RoundOff,a.OtherCharges,a.Discount,");
                // Uses the inner TaxableValue when it is positive; otherwise it is back-computed
                // as 100 / rate * tax. IGSTRate 18 with IGST 90 gives 100/18*90 = 500.00. CGSTRate
                // 9 + SGSTRate 9 with 45 + 45 also gives 500.00. A zero rate turns into NULL
                // through NULLIF and ends as 0.
                qrySales.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE " +
                                               "(CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN " +
                                                    "ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) " +
                                                    "ELSE " +
                                                    "CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) " +
                                                "END) " +
                                            "END as TaxableValue,");

                // For return types, Rate is IGSTRate when positive, else CGSTRate + SGSTRate.
                // ValidRate is 1 only when Rate is one of the listed values: 9 + 9 = 18.00 gives
                // 1, while 9.5 + 9.5 = 19.00 gives 0.
                if (lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                {
                    qrySales.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate," +
                                    "CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // For other types the CGST + SGST sum is snapped to a bucket, and ValidRate is
                    // always 1. CASE takes the first true WHEN: 0.08 gives 0.10, 0.5 gives 0.25,
                    // 1.00 gives 1.00, 2.5 gives 3.00 and 5 gives 5.00. Exact 4 or 6 reach the
                    // ELSE, which adds the rounded halves: 3 + 3 = 6.00, and 9 + 9 gives 18.00.
                    qrySales.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 " +
                                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 " +
                                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 " +
                                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 " +
                                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 " +
                                    "WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 " +
                                    "ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }

                // Product, quantity and unit columns are copied straight from a. AppendFormat is
                // called without arguments here, so the text must contain no braces.
                qrySales.AppendFormat(@"a.HSN,a.Product,a.ProductCode,a.ProdType,a.Quantity,a.CNDNUnit,a.Units,a.FUnits,");
                qrySales.AppendFormat(@"a.Cess,a.BusinessType,a.URType,a.CustBType,0 IsEXPInvoice, ");
                qrySales.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                // The unprefixed iFilingStatus here is the column the inner query computes from
                // iGSTFlag, not the method parameter. The parameter only appears in the WHERE
                // filter further down.
                qrySales.Append("'N' PreGST,1 iStatus,iFilingStatus");

                qrySales.AppendFormat(@" FROM ( ");

                // The inner query reads one row per header and body line pair. The voucher name
                // comes from cCore_Vouchers, the party from bookac and the posting account from
                // vAcct.
                qrySales.AppendFormat(@" select tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,", iYearId);

                // bOnline only chooses which SQL date function formats InvDate: fGST_GetDate when
                // offline, fGST_GetDateMonth when online.
                if (!bOnline)
                {
                    qrySales.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    qrySales.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }

                // With a shipping master, GSTIN comes from the shipping record. When that record's
                // code is 'NA', the booking account's GSTIN is used instead.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTableName))
                {
                    qrySales.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    qrySales.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                    // ValidGSTIN follows the booking account's business type. For BusinessTypes 0,
                    // or 2 with TypeofTaxpayers 8 or 14, a non-empty GSTIN gives 1. For other 1 or
                    // 2 cases an empty GSTIN gives 1. Any other type gives ''. The GSTIN tested is
                    // the shipping one unless the shipping code is 'NA'.
                    qrySales.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN " +
                                                "(CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\t" +
                                                    "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) " +
                                                "ELSE " +
                                                "(CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,");
                }
                else
                {
                    // Without a separate shipping master, the shipping columns are blank and GSTIN
                    // and ValidGSTIN use only the booking account, with the same business-type
                    // rule.
                    qrySales.Append("'' ShippingTagName,'' ShippingTagCode,");
                    qrySales.AppendFormat(" ISNULL(bookac.GSTIN,'') GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                    qrySales.AppendFormat(" CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\t" +
                                                    "WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,");
                }

                // This block runs when body-field querying is off, or for return types. In every
                // other case the outer select still reads a.AdjInvVt, a.iNoteSupplyType,
                // a.ReasonIssueNote and the rest, so the caller's sColumns must produce them.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                {
                    // Adjustment fields are fixed here. ValidAdjInvNo is 1 and AdjInvValue is 0,
                    // so the outer RefAdjNo falls back to ''.
                    qrySales.AppendFormat("'' AdjInvVt,'' AdjInvNo,1 ValidAdjInvNo,'' AdjInvDate,CAST(0 as decimal(20,2)) AdjInvValue,");
                    // SupplyNoteType 1 to 9 maps to a display label. NULL becomes 0, and 0 or any
                    // unlisted value gives ''.
                    qrySales.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType," +
                                          "CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'Regular' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZ supplies with payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZ supplies without payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'Deemed Exp' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'Intra-State supplies attracting IGST' ELSE '' END as NoteSupplyType," +
                                          "CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'R' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DE' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'ISSIGST' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'B2CS' ELSE '' END as JsonNoteSupplyType,");
                    // ReasonForIssuingNote 0 to 5 maps to a numbered label, and any other value
                    // becomes '07-Others'. NULL counts as 0, so a missing reason reads '01-Sales
                    // Return'.
                    qrySales.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,");
                }

                // The party's state: CVState is the dbo.fGST_GetPOS text when GSTStateName is
                // positive, else ''. CViState is 0 for an empty value and otherwise the stored
                // value, with NULL turned into 0.
                qrySales.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(bookac.GSTStateName) ELSE '' END AS CVState, CASE WHEN bookac.GSTStateName = '' THEN 0 ELSE ISNULL(bookac.GSTStateName, 0) END CViState,");
                // The voucher type is ANDed with 0xff00, which clears its low eight bits. Every
                // type from 4096 to 4351 therefore masks to 4096 and becomes 'Credit Note'. A
                // masked value outside the list gives '', and the outer query then applies its
                // sBType default.
                qrySales.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearId);
                // Same masking as NatureofDocument, mapped to the one-letter document type, with
                // '' when nothing matches.
                qrySales.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1793)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                // Place of supply comes from vmCore_State. That is joined through
                // theader.PlaceofSupply, or else through the caller's sTbljoin. ValidPlaceofSupply
                // is 1 only when TIN is positive; a NULL TIN gives 0 and an empty label.
                qrySales.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply, CASE WHEN (ISNULL(vmCore_State.TIN, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                qrySales.AppendFormat(" 1 ValidInvValue,");
                // Amendment fields are fixed as not amended. SuspendedDoc is 1 when the header's
                // bSuspended is positive.
                qrySales.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                qrySales.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,");
                // bSuspended is used bare in the SELECT, so it must be grouped. The leading comma
                // set here means sGroupByColumns always starts with ",".
                sGroupByColumns += string.Format(",tCore_Header_{0}.bSuspended", iYearId);

                // Return-type branch: product, quantity and tax come from the inventory line
                // (tCore_Indta) and the mapped screen-data columns rather than from tbody.
                if (lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                {
                    // InclusiveTax is always 0 here. Product fields come from vmCore_Product,
                    // joined through tCore_Indta.iProduct.
                    qrySales.AppendFormat(" 0 InclusiveTax,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYearId);

                    // In HSN mode an HSN code that starts with '99' counts as a service. CHARINDEX
                    // = 1 means the match is at position 1, so '998314' is Service, '8471' is
                    // Goods and '1999' (match at 3) is Goods.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        qrySales.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        // Without HSN mode, product type 1 is Service and everything else, NULL
                        // included, is Goods.
                        qrySales.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }

                    // The product category is mapped to a label. NULL and 0 both give 'Normal',
                    // and values outside 0 to 5 give ''.
                    qrySales.AppendFormat("0 CNDNUnit,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                    // Category 4 alone marks reverse charge: iReverseCharge 2 and 'Y', otherwise 1
                    // and 'N'.
                    qrySales.Append("CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                    if (bReportUOM)
                    {
                        qrySales.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                        // The absolute value is taken so that negative stored quantities still
                        // show as positive, rounded to two decimals; a missing inventory row gives
                        // 0.
                        qrySales.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        qrySales.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                        qrySales.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }

                    if (objPref.bReportTransCurrency)
                    {
                        // Both CGST/SGST-style and IGST are mapped. Rates are read from the mapped
                        // reference; amounts from the same reference with every "Input" replaced
                        // by "Val". For example, a reference "X_2.irtInput" gives the amount
                        // column "X_2.irtVal".
                        if ((!string.IsNullOrEmpty(sCGST) || !string.IsNullOrEmpty(sSGST)) && !string.IsNullOrEmpty(sIGST))
                        {
                            // CGST and SGST rates are cast to decimal(10,3) so half rates like 2.5
                            // and 1.375 keep their decimals. IGST rate and all amounts are kept to
                            // two decimals.
                            qrySales.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // With no mapped taxable value it is back-computed as 100 /
                                // SUM(rate) * SUM(amount), IGST first and CGST + SGST otherwise.
                                // Rate 18 with amount 90 gives 500.00. The SUMs run over one
                                // group, and each group is one body line because iBodyId is
                                // grouped.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                                      "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // When all three rates are zero, InvValue is the absolute line
                                // amount mAmount2. Otherwise it is tax plus the derived taxable
                                // value: IGST 90 at 18 gives 90 + 500 = 590, and CGST 45 + SGST 45
                                // at 9 + 9 gives the same 590.
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                                      "ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) " +
                                                      "ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            // Every bare rate and amount reference selected above is grouped. A
                            // missing one would make SQL Server reject the statement, since these
                            // columns are neither aggregated nor grouped.
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGST + ",0),ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGST))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // 100 / SUM(IGST rate) * SUM(IGST amount): rate 12 with amount 60
                                // gives 500.00, and a zero rate gives 0 through NULLIF and ISNULL.
                                qrySales.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }

                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGST) && !string.IsNullOrEmpty(sSGST))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // The rates are added before dividing: 100 / (9 + 9) * (45 + 45) =
                                // 500.00.
                                qrySales.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }

                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,");
                            qrySales.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearId);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                            }
                        }

                        // Every branch above leaves TaxableValue out when a mapping exists, so
                        // this is its only emission in that case. It reads the "Val" form of the
                        // reference as stored.
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }

                        // Round-off is selected only when the flag is set (iHBSFM 4); with iHBSFM
                        // 3 it reads as zero. bFooterRoundOff tells the consumer which case
                        // applied.
                        if (bFooterRoundOff)
                        {
                            if (!string.IsNullOrEmpty(sFooterRoundoff))
                            {
                                qrySales.AppendFormat("CAST(ISNULL(" + sFooterRoundoff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterRoundoff.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                qrySales.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            qrySales.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            qrySales.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            qrySales.Append("0 bFooterRoundOff,");
                        }

                        // With the flag, other charges read the header-level column directly.
                        // Without it, a correlated subquery sums the body-screen column over every
                        // body row of the same header, so each line of a note carries the note's
                        // total.
                        if (!string.IsNullOrEmpty(sFooterOtherCharges))
                        {
                            if (bFooterOtherCharges)
                            {
                                qrySales.AppendFormat("CAST(ISNULL(" + sFooterOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterOtherCharges.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The year-suffixed body-screen table name is swapped for the
                                // subquery alias idoth, so the SUM reads the subquery's rows and
                                // not the outer row. For example,
                                // "tCore_IndtaBodyScreenData_3.OthInput" becomes "idoth.OthVal"
                                // when the year is 3.
                                qrySales.AppendFormat(@"(select CAST(ISNULL(SUM(" + sFooterOtherCharges.Replace($"tCore_IndtaBodyScreenData_{iYearId}", "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        // The flag column is emitted whether or not other charges were mapped, so
                        // the result shape stays fixed.
                        if (bFooterOtherCharges)
                            qrySales.Append("1 bFooterOthChg,");
                        else
                            qrySales.Append("0 bFooterOthChg,");

                        // A discount appears only when it is mapped and flagged (iHBSFM 4). It is
                        // multiplied by -1, so a stored 25 is reported as -25.00; in every other
                        // case it is zero.
                        if (!string.IsNullOrEmpty(sFooterDiscount))
                        {
                            if (bFooterDiscount)
                            {
                                qrySales.AppendFormat("CAST(ISNULL(" + sFooterDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bFooterDiscount)
                            qrySales.Append("1 bFooterDiscount,");
                        else
                            qrySales.Append("0 bFooterDiscount,");

                        // Cess is built as the sum of up to four cast amounts: cess, the
                        // non-ad-valorem entry, state cess and its non-ad-valorem entry. Only cess
                        // and state cess also expose a rate column.
                        List<string> lstCessValues = new List<string>();

                        if (!string.IsNullOrEmpty(sCess))
                        {
                            lstCessValues.Add("CAST(ISNULL(" + sCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            qrySales.Append("CAST(ISNULL(" + sCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCess + ",0),ISNULL(" + sCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sFooterCessNonAdVal))
                        {
                            lstCessValues.Add("CAST(ISNULL(" + sFooterCessNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterCessNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sFooterStateCess))
                        {
                            lstCessValues.Add("CAST(ISNULL(" + sFooterStateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            qrySales.Append("CAST(ISNULL(" + sFooterStateCess + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterStateCess + ",0),ISNULL(" + sFooterStateCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sFooterStateCessNonAvl))
                        {
                            lstCessValues.Add("CAST(ISNULL(" + sFooterStateCessNonAvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterStateCessNonAvl.Replace("Input", "Val") + ",0)";
                        }

                        if (lstCessValues.Count > 0)
                        {
                            string sCessSum = "(" + string.Join(" + ", lstCessValues) + ")";
                            qrySales.AppendFormat("{0} Cess", sCessSum);
                        }
                        else
                        {
                            qrySales.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }

                        // The exchange rate is grouped even though this branch does not use it in
                        // arithmetic, because the GROUP BY list is shared text.
                        sGroupByColumns += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Same structure as the transaction-currency branch, but each amount is
                        // multiplied by ISNULL(fExchangeRate, 1), so a missing FX row counts as
                        // rate 1. Example: rate 80 and IGST 9 give IGST 720.00.
                        if ((!string.IsNullOrEmpty(sCGST) || !string.IsNullOrEmpty(sSGST)) && !string.IsNullOrEmpty(sIGST))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                // The taxable value uses the converted amounts: 100 / 18 * (80 *
                                // 9) = 4000.00. The rate columns themselves are never multiplied.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                                      "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // InvValue is converted tax plus derived taxable value: 720 + 4000
                                // = 4720. The all-zero-rate fallback uses mAmount2 without the
                                // exchange rate.
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                                      "ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a mapped taxable value, both the tax and the stored taxable
                                // value are multiplied by the exchange rate before they are added.
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) " +
                                                      "ELSE ISNULL(ABS(CAST(ABS(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGST + ",0),ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGST))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                qrySales.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                qrySales.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }

                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGST) && !string.IsNullOrEmpty(sSGST))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGST + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGST + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");

                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                qrySales.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                qrySales.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) " +
                                                      "ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }

                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,");
                            qrySales.AppendFormat("ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) InvValue,", iYearId);
                            if (string.IsNullOrEmpty(sTaxableValue))
                            {
                                qrySales.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                            }
                        }

                        // The mapped taxable value is converted with ISNULL(fExchangeRate, 1). A
                        // stored 50 at rate 80 reports 4000.00.
                        if (!string.IsNullOrEmpty(sTaxableValue))
                        {
                            qrySales.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableValue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sTaxableValue.Replace("Input", "Val") + ",0)";
                        }

                        // Round-off follows the same flag rule as before. The only difference is
                        // that the amount is multiplied by the exchange rate.
                        if (bFooterRoundOff)
                        {
                            if (!string.IsNullOrEmpty(sFooterRoundoff))
                            {
                                qrySales.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterRoundoff.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterRoundoff.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                qrySales.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            qrySales.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            qrySales.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            qrySales.Append("0 bFooterRoundOff,");
                        }

                        // Header-level other charges are multiplied directly. In the per-header
                        // subquery the outer row's exchange rate multiplies the summed body
                        // values.
                        if (!string.IsNullOrEmpty(sFooterOtherCharges))
                        {
                            if (bFooterOtherCharges)
                            {
                                qrySales.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterOtherCharges.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterOtherCharges.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                qrySales.AppendFormat(@"(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sFooterOtherCharges.Replace($"tCore_IndtaBodyScreenData_{iYearId}", "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }

                        if (bFooterOtherCharges)
                            qrySales.Append("1 bFooterOthChg,");
                        else
                            qrySales.Append("0 bFooterOthChg,");

                        // A flagged discount is converted and then negated. A stored 2 at rate 80
                        // gives -160.00.
                        if (!string.IsNullOrEmpty(sFooterDiscount))
                        {
                            if (bFooterDiscount)
                            {
                                qrySales.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }

                        if (bFooterDiscount)
                            qrySales.Append("1 bFooterDiscount,");
                        else
                            qrySales.Append("0 bFooterDiscount,");

                        // Same cess sum as before, but every part is multiplied by the exchange
                        // rate. The rate columns stay as stored.
                        List<string> lstCessValues = new List<string>();

                        if (!string.IsNullOrEmpty(sCess))
                        {
                            lstCessValues.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            qrySales.Append("CAST(ISNULL(" + sCess + ",0) as decimal(20,2)) CessRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sCess + ",0),ISNULL(" + sCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sFooterCessNonAdVal))
                        {
                            lstCessValues.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterCessNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterCessNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sFooterStateCess))
                        {
                            lstCessValues.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterStateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            qrySales.Append("CAST(ISNULL(" + sFooterStateCess + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterStateCess + ",0),ISNULL(" + sFooterStateCess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }

                        if (!string.IsNullOrEmpty(sFooterStateCessNonAvl))
                        {
                            lstCessValues.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sFooterStateCessNonAvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + sFooterStateCessNonAvl.Replace("Input", "Val") + ",0)";
                        }

                        if (lstCessValues.Count > 0)
                        {
                            string sCessSum = "(" + string.Join(" + ", lstCessValues) + ")";
                            qrySales.AppendFormat("{0} Cess", sCessSum);
                        }
                        else
                        {
                            qrySales.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }

                        // fExchangeRate is used bare inside the multiplications, so it must be
                        // grouped.
                        sGroupByColumns += ",mCurrency.fExchangeRate";
                    }

                    // The product columns selected bare, plus the line's iSerialNo, are grouped.
                    // This keeps one output row per inventory line.
                    sGroupByColumns += string.Format(",vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.sCode,tCore_Data_{0}.iSerialNo", iYearId);

                    if (bReportUOM)
                    {
                        sGroupByColumns += string.Format(",tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName", iYearId);
                    }
                    else
                    {
                        sGroupByColumns += string.Format(",tCore_Indta_{0}.fQuantity,mCore_Units.sName", iYearId);
                    }
                }
                else
                {
                    // Non-return branch: item, tax and amounts come from the voucher's own body
                    // table (tbody) and the item joined as bItem.
                    if (objPref.bReportTransCurrency)
                    {
                        // Columns are generated here only when body-field querying is off.
                        // Otherwise product, tax, rate, InvValue and Cess must come from the
                        // caller's sColumns.
                        if (iEnableCrDrBodyFldsQuery <= 0)
                        {
                            // InclusiveTax comes from the header. It selects between the exclusive
                            // and inclusive rate formulas below.
                            qrySales.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iYearId);

                            if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                qrySales.AppendFormat(@" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                            }
                            else
                            {
                                qrySales.AppendFormat(@" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                            }

                            qrySales.AppendFormat(@"CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                            qrySales.Append(@"CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                            // bDefaultUnit picks the item's default base unit (CNDNUnit 0) or the
                            // body's CDUnits unit through bItemUnits (CNDNUnit 1).
                            if (bDefaultUnit)
                            {
                                qrySales.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,");
                            }
                            else
                            {
                                qrySales.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,");
                            }

                            // In transaction currency the tax amounts are the body's crt, srt and
                            // irt values as stored.
                            qrySales.AppendFormat(@"CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,");
                            // This branch has no quantity or round-off, so both are reported as
                            // zero.
                            qrySales.AppendFormat(@"CAST(0 as decimal(20, 2)) Quantity,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            qrySales.Append("0 bFooterRoundOff,");

                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sErrDescription))
                            {
                                qrySales.AppendFormat(@"(select CAST(ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId, iVoucherType);
                            }
                            else
                            {
                                qrySales.Append("0 OtherCharges,");
                            }

                            qrySales.Append("0 bFooterOthChg,");
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            qrySales.Append("0 bFooterDiscount,");
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");

                            // sTaxableValueString becomes "NO" only when both tags are "NO". It is
                            // then compared as a literal inside the TaxableValue CASE below.
                            string sTaxableValueString = string.Empty;
                            string sExtraTaxableValueString = string.Empty;
                            string sExtraTaxableValueString1 = string.Empty;

                            // Fills the three tags for this voucher type. They decide which
                            // inclusive-tax formula the SQL CASE expressions pick.
                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccountTag, ref sFieldTag, ref sPostAccountTagCSRT, ref sErrDescription);

                            // With the cess tag "YES", cess is also added when the gross amount is
                            // rebuilt for the inclusive rate formulas.
                            if (sPostAccountTagCSRT == "YES")
                            {
                                sExtraTaxableValueString = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }

                            if (sPostAccountTag == "NO" && sFieldTag == "NO")
                            {
                                sTaxableValueString = sPostAccountTag;
                            }

                            // If the voucher has a GSTRate body field, a positive GSTRate is used
                            // directly. IGST gets the whole rate when irt > 0; otherwise CGST and
                            // SGST each get half. GSTRate 18 with irt 0 gives 9, 9 and 0.
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrDescription))
                            {
                                // Without a usable GSTRate the IGST rate is computed. Exclusive:
                                // 100 * 90 / 500 = 18. Inclusive with sFieldTag "NO" or '': 90 /
                                // (590 - 90) * 100 = 18. Otherwise the gross is rebuilt first:
                                // (500 + 90) - 90 = 500, giving 18 again.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sFieldTag + "' = 'NO' OR '" + sFieldTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                       "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                       "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                       "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                         "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);

                                // tbody.GSTRate is read bare in the CASE, so it must be grouped.
                                sGroupByColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field all three rates are always computed from
                                // the amounts, whether or not irt is zero.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sFieldTag + "' = 'NO' OR '" + sFieldTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as IGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as CGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                       "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as SGSTRate,", iYearId);
                            }

                            // The cess rate uses the cess tag. The inclusive forms subtract all
                            // four taxes: 10 / (610 - (90 + 10)) * 100 ≈ 1.961.
                            qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sPostAccountTagCSRT + "' = 'NO' OR '" + sPostAccountTagCSRT + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "END) END as CessRate,", iYearId);

                            // InvValue is the sum of absolute FX amounts. TaxableValue subtracts
                            // all taxes only for inclusive tax when both tags are "NO": 590 - 90 =
                            // 500; in every other case it equals the amount.
                            qrySales.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sTaxableValueString + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) " +
                                                        "ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sExtraTaxableValueString1 + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            qrySales.AppendFormat(@" CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess");

                            // The item and inclusive-tax columns are used bare above, so they are
                            // grouped. The unit column follows bDefaultUnit.
                            sGroupByColumns += ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";

                            if (bDefaultUnit)
                            {
                                sGroupByColumns += ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sGroupByColumns += ",bItemUnits.sName";
                            }
                        }

                        // These are grouped even when body-field querying is on, because the
                        // shared GROUP BY text is built in this branch in either case.
                        sGroupByColumns += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                        sGroupByColumns += ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                    else
                    {
                        // Base-currency body-field branch. Tax amounts and cess are multiplied by
                        // ISNULL(fExchangeRate, 1), and the line amount is tCore_Data's mAmount2
                        // instead of mFxAmount2.
                        if (iEnableCrDrBodyFldsQuery <= 0)
                        {
                            qrySales.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iYearId);

                            if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                qrySales.AppendFormat(@" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                            }
                            else
                            {
                                qrySales.AppendFormat(@" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                            }

                            qrySales.AppendFormat(@"CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                            qrySales.Append(@"CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                            if (bDefaultUnit)
                            {
                                qrySales.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,");
                            }
                            else
                            {
                                qrySales.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,");
                            }

                            // Converted tax amounts: rate 80 with crt 9 gives CGST 720.00.
                            qrySales.AppendFormat(@"CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,");
                            qrySales.AppendFormat(@"CAST(0 as decimal(20, 2)) Quantity,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            qrySales.Append("0 bFooterRoundOff,");

                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sErrDescription))
                            {
                                // Other charges are the flagged lines' absolute mAmount2 total
                                // multiplied by the outer row's exchange rate.
                                qrySales.AppendFormat(@"(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId, iVoucherType);
                            }
                            else
                            {
                                qrySales.Append("0 OtherCharges,");
                            }

                            qrySales.Append("0 bFooterOthChg,");
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            qrySales.Append("0 bFooterDiscount,");
                            qrySales.Append(@"CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");

                            string sTaxableValueString = string.Empty;
                            string sExtraTaxableValueString = string.Empty;
                            string sExtraTaxableValueString1 = string.Empty;

                            objBLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref sPostAccountTag, ref sFieldTag, ref sPostAccountTagCSRT, ref sErrDescription);

                            if (sPostAccountTagCSRT == "YES")
                            {
                                // In base currency the cess added back into the gross amount is
                                // also multiplied by the exchange rate.
                                sExtraTaxableValueString = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }

                            if (sPostAccountTag == "NO" && sFieldTag == "NO")
                            {
                                sTaxableValueString = sPostAccountTag;
                            }

                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "GSTRate", 0, ref sErrDescription))
                            {
                                // The IGST rate is computed against mAmount2. Exclusive example:
                                // 100 * (80 * 9) / 4000 = 18. A GSTRate present in the body still
                                // takes priority.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sFieldTag + "' = 'NO' OR '" + sFieldTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                       "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                       "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                       "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                         "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);

                                sGroupByColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field, every rate is derived from the
                                // converted tax amount divided by mAmount2.
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sFieldTag + "' = 'NO' OR '" + sFieldTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as IGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as CGSTRate,", iYearId);
                                qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                       "ELSE (CASE WHEN ('" + sPostAccountTag + "' = 'NO' OR '" + sPostAccountTag + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                         "END) END as SGSTRate,", iYearId);
                            }

                            // The cess rate in base currency follows the same pattern, driven by
                            // the cess tag.
                            qrySales.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) " +
                                                        "ELSE (CASE WHEN ('" + sPostAccountTagCSRT + "' = 'NO' OR '" + sPostAccountTagCSRT + "' = '') THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraTaxableValueString + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) " +
                                                        "END) END as CessRate,", iYearId);

                            // InvValue and TaxableValue use mAmount2 here, with no exchange rate.
                            // The inclusive case with both tags "NO" subtracts the raw taxes from
                            // the summed amount.
                            qrySales.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sTaxableValueString + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) " +
                                                        "ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sExtraTaxableValueString1 + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            // Cess is the summed csrt multiplied by the exchange rate.
                            qrySales.AppendFormat(@" CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess");

                            sGroupByColumns += ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";

                            if (bDefaultUnit)
                            {
                                sGroupByColumns += ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sGroupByColumns += ",bItemUnits.sName";
                            }
                        }

                        // Grouped in the base-currency branch as well, so the bare tbody and
                        // exchange-rate references are valid.
                        sGroupByColumns += ",mCurrency.fExchangeRate";
                        sGroupByColumns += ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                }

                // sColumns is followed by a comma. When it is empty, a lone comma separates the
                // last generated column (Cess) from BusinessType. sColumns is passed to
                // AppendFormat as the format string, so braces in it must be escaped.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    qrySales.AppendFormat(sColumns + ",");
                }
                else
                {
                    qrySales.AppendFormat(",");
                }

                // BusinessTypes 0 to 3 map to a label. URType covers only 0 and 1, and CustBType
                // is 'EXP' only for type 2 with TypeofTaxpayers 10. NULL counts as 0, so it gives
                // 'B2B'.
                qrySales.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType," +
                                      "CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType," +
                                      " CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 2 AND ISNULL(bookac.TypeofTaxpayers, 0) = 10) THEN 'EXP' ELSE '' END as CustBType ");

                // (flag & 0xF0) / 2^4 takes bits 4 to 7 of iGSTFlag: 53 & 240 = 48 and 48 / 16 =
                // 3.
                qrySales.Append(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");

                qrySales.AppendFormat(" ");
                // The header is inner-joined to its body lines, so a header with no body row never
                // appears.
                qrySales.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                qrySales.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                qrySales.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body screen tables are named after both voucher type and year;
                // type 4101 in year 3 gives tCore_HeaderData4101_3. The inner join drops headers
                // with no screen-data row.
                qrySales.AppendFormat(" JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                qrySales.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // Inventory and screen-data tables are left-joined, so lines without them still
                // appear. The mapped references from lstVMD point at these tables.
                qrySales.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                qrySales.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                qrySales.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                qrySales.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                qrySales.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);

                // With bSubLedger the party comes from a sub-ledger picked through the tag table's
                // iTag50 column; otherwise it comes from the line's iBookNo account. Either way
                // the alias is bookac.
                if (bSubLedger)
                {
                    qrySales.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    qrySales.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    qrySales.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                // vAcct is the account on the line's iCode. It supplies SalesPurAccount.
                qrySales.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);

                // vmCore_State is joined here only in this case. In every other case sTbljoin must
                // join it, because the SELECT and the GROUP BY read vmCore_State.TIN.
                if (iEnableCrDrBodyFldsQuery <= 0 || lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                {
                    qrySales.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply");
                }
                else
                {
                    qrySales.Append(" " + sTbljoin + " ");
                }

                if (lstSalPurReturn.Count(X => X.ID == iVoucherType) <= 0)
                {
                    qrySales.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    sCondition = sCondition + " AND ISNULL(bItem.iTreeId, 0) = 0 ";

                    // The units table is joined only when bDefaultUnit is false, which matches the
                    // bItemUnits columns chosen earlier.
                    if (!bDefaultUnit)
                    {
                        qrySales.AppendFormat(" LEFT JOIN mGST_FUnits bItemUnits ON bItemUnits.iUId = tbody.CDUnits", iYearId);
                    }
                }

                // FX data is always left-joined. A missing row leaves fExchangeRate NULL, which
                // every formula turns into 1.
                qrySales.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                // The shipping master table is named from the resolved name and the year, and its
                // key is read from the tag column with the same number. Value 7 with year 3 joins
                // Name_3 on shipAcctTag.iTag7.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTableName))
                {
                    qrySales.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    qrySales.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShippingTableName, iShipAddIsASeperateMaster);

                    sCondition = sCondition + " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                qrySales.AppendFormat(" ");
                // The caller's date predicate comes first and the fixed voucher-type and date
                // bounds follow with AND. So sSEDate must be a complete condition.
                qrySales.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (tCore_Header_{1}.iDate >= 132187905)", sSEDate, iYearId, iVoucherType);

                // Clearing the buffer means a failure inside IsReturnsEnabled reports only its own
                // text.
                sErrDescription = string.Empty;
                // When returns are not enabled, only headers whose filing-status bits equal
                // iFilingStatus or 6 pass. For example, iFilingStatus 2 gives "in (2,6)".
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sErrDescription))
                {
                    qrySales.AppendFormat(
                                            @" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + iFilingStatus.ToString() + ",6))",
                                            iYearId
                                         );
                }

                // For return types, lines with product 0 are dropped.
                if (lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                    qrySales.AppendFormat(" and tCore_Indta_{0}.iProduct != 0 ", iYearId);
                // Only authorized lines of header version 0 with body iType 0 are kept.
                qrySales.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);
                qrySales.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // Master rows with a non-zero iTreeId are excluded. The ISNULL lets lines with no
                // joined master pass.
                qrySales.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                qrySales.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                qrySales.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");

                // For sales credit or debit notes of non-return types, lines flagged as other
                // charges are removed here. Their total is already reported through the
                // OtherCharges subquery.
                if ((sBType == "CN-Sales" || sBType == "DN-Sales") && lstSalPurReturn.Count(X => X.ID == iVoucherType) <= 0)
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "OtherCharges", 0, ref sErrDescription))
                    {
                        qrySales.AppendFormat(@" AND (ISNULL(tbody.OtherCharges, 0) = 0) ");
                    }
                }

                // The caller's filter is written into the WHERE as is; with AppendFormat, braces
                // in it must be escaped.
                qrySales.AppendFormat(" " + sCustFilterQry + " ");
                // A null sCondition adds nothing. Any iTreeId clauses added above travel inside
                // it.
                qrySales.AppendFormat(sCondition ?? "");

                // Grouping by iBodyId first makes every output row one body line. The other header
                // columns are grouped only because the SELECT uses them bare.
                qrySales.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Header_{0}.iGSTFlag,", iYearId);
                qrySales.AppendFormat("bookac.sName,bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.BusinessTypes,bookac.TypeofTaxpayers,vmCore_State.TIN,bookac.GSTStateName,");

                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShippingTableName))
                {
                    qrySales.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    qrySales.AppendFormat("bookac.GSTIN,");
                }

                // theader is always inner-joined, so SupplyNoteType can always be grouped.
                qrySales.Append("theader.SupplyNoteType");

                if (iEnableCrDrBodyFldsQuery <= 0 || lstSalPurReturn.Count(X => X.ID == iVoucherType) > 0)
                {
                    qrySales.AppendFormat(",theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                }

                qrySales.Append(sGroupByColumns.Trim().StartsWith(",") ? sGroupByColumns : "," + sGroupByColumns);

                // Extra caller group-by columns get a leading comma if they lack one. Like
                // sColumns, they must contain no unescaped braces.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    qrySales.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }

                // Closes the inner query as alias a. Rows come back ordered by the place-of-supply
                // label, not by its numeric code.
                qrySales.AppendFormat(" )a ");
                qrySales.AppendFormat(" ORDER BY a.PlaceofSupply");

                sQuery = qrySales.ToString();
                // GetData runs the text against the company database. A null dataset means
                // failure, with the reason left in sErrDescription.
                System.Data.DataSet dssalRegister = objBLReg.GetData(sQuery, ref sErrDescription, iCompId);

                // A dataset with tables returns its first table; one without tables returns the
                // empty table created at the start.
                if (dssalRegister != null)
                {
                    if (dssalRegister.Tables.Count > 0)
                    {
                        dtSalesRegister = dssalRegister.Tables[0];
                    }
                }
                else
                {
                    // On a query failure the error is logged with a local timestamp, copied to
                    // strError, and null is returned.
                    Focus.Common.DataStructs.FConvert.LogFile(@"Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetCDNRInvoicesforOutwardSuppliesv17- Query Error : " + sErrDescription);
                    strError = sErrDescription;

                    return null;
                }

                return dtSalesRegister;
            }
            catch (Exception ex)
            {
                // The log records sErrDescription, the last helper's text, while strError receives
                // the exception message. Both failure paths return null.
                Focus.Common.DataStructs.FConvert.LogFile(@"Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetCDNRInvoicesforOutwardSuppliesv17: " + sErrDescription);
                strError = ex.Message;

                return null;
            }
        }
    }
}

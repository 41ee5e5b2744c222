/*
 * Builds and runs one SQL query that lists the purchase lines of a single voucher type for a
 * returns report, then turns the result rows into B2BIMPRCMInvoices objects. The voucher field
 * mapping names the table and column that hold each tax rate, cess and taxable value. Those
 * references, suffixed with the company's year id, are spliced into a select list whose shape
 * depends on business type, GSTIN validation, currency and shipping settings. The taxable value is
 * derived with SUM, so every other selected expression is collected into TransSep and the fixed
 * GROUP BY list, keeping the two in step. Failures are logged and passed back through strError
 * while an empty list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;


namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns one entry per grouped voucher line and never throws, because any exception is
        /// caught, logged and copied into strError. strError is written only on failure, so a
        /// caller must clear it before the call to tell a failure from an empty result.
        /// </summary>
        public List<B2BIMPRCMInvoices> GetR3BPurchaseInvoices(Int32 iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref String strError)
        {
            // Stays empty unless the query returns at least one row, so an empty list is also what
            // comes back after any failure.
            List<B2BIMPRCMInvoices> _lstInvoices = new List<B2BIMPRCMInvoices>();
            // Set from the company id at the start of the try block; every core table and every
            // mapped column reference below carries it as a suffix.
            Int32 iYearId = 0;
            // Each holds a qualified column reference built from the mapping, or stays empty when
            // that field is not mapped; an empty reference means the matching select and GROUP BY
            // expressions are left out or replaced by zeros.
            String sCGST = String.Empty, sIGST = String.Empty, sSGST = String.Empty, TaxableValue = String.Empty;
            String decFormat = String.Empty, sCessAdValoremTaxAmount = String.Empty;
            String Company = String.Empty, RoundOff = String.Empty, sOtherCharges = String.Empty, sDiscount = String.Empty;
            // Each becomes true only when the matching mapping entry has iHBSFM equal to 4.
            bool isRoundOfflag = false, sOtherChargesFlag = false, sDiscountFlag = false;
            // Receives the first table of the query result; it stays null when the data call
            // returns no tables.
            DataTable _dt = null;

            try
            {
                // For example, with year id 3 the header table becomes tCore_Header_3, and a
                // mapped table T with column X becomes the reference T3.X.
                iYearId = FConvert.GetYearId(iCompId);
                String sCessqty = String.Empty;
                String sCessAdhocqty = String.Empty;
                String sCN = String.Empty;
                // Collects the extra non-aggregated expressions used by the select list, each
                // prefixed by a comma, and is appended to the GROUP BY clause. SQL Server requires
                // every column used outside an aggregate to be grouped, so any new selected
                // expression must be added here or to the fixed GROUP BY list.
                String TransSep = String.Empty;
                // Like the round-off, other-charges and discount flags, these are set only by an
                // iHBSFM of 4 on the matching cess mapping.
                Boolean bIsCESS = false;
                Boolean bIsStateCESS = false;
                Boolean bIsStateCESSWithoutCESS = false;


                // A null or empty mapping skips all column resolution, so every tax, cess and
                // taxable-value reference stays empty and the query falls back to zero-valued
                // columns.
                List<GSTFieldsMapping> lstInvMapping = _InvoiceReturns.VoucherMapping;
                if (lstInvMapping != null && lstInvMapping.Count > 0)
                {
                    // Trims the names in place on the caller's own mapping objects, so names saved
                    // with stray spaces still match the exact comparisons below; a null name
                    // throws here and ends up in strError through the catch.
                    lstInvMapping.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                    // Each list gathers the entries for one parameter name. Only its count is
                    // checked below, and when a name appears more than once the first match in
                    // lstInvMapping is the one used.
                    List<GSTFieldsMapping> lstQty = lstInvMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> lstCessQty = lstInvMapping.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lsttaxamtNOCGSTONnetexpensesFlg = lstInvMapping.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lstDesOfGoods = lstInvMapping.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lstroundoff = lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lstOtherCharges = lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lstDiscount = lstInvMapping.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lstCessAdvalVal = lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lstStateCessAdvalVal = lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lstStateCessNonAdvalVal = lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (lstQty.Count > 0)
                    {
                        // crt and srt are resolved independently, so one can be set without the
                        // other; the select builder needs both before it emits CGST and SGST
                        // columns.
                        if (lstInvMapping.Any(x => x.sParameterName == "crt") && !String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // The reference is the mapped table name, the year id, a dot and the
                            // mapped column: table T, year 3 and column CInput give T3.CInput. The
                            // matching amount column is later found by replacing every occurrence
                            // of Input in this whole text with Val, giving T3.CVal.
                            sCGST = lstInvMapping.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." +
                                lstInvMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (lstInvMapping.Any(x => x.sParameterName == "srt") && !String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sSGST = lstInvMapping.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." +
                                lstInvMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }

                    if (lstCessQty.Count > 0)
                    {
                        // irt fills sIGST; an entry with an empty column leaves the reference
                        // empty, exactly as if no entry existed.
                        if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            sIGST = lstInvMapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." +
                                lstInvMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;

                        }

                    }
                    if (lsttaxamtNOCGSTONnetexpensesFlg.Count > 0)
                    {
                        // csrt fills sCN, which later supplies the CessRate column and one term of
                        // the Cess sum.
                        if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            sCN = lstInvMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." +
                                lstInvMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }

                    }

                    if (lstDesOfGoods.Count > 0)
                    {
                        // txval fills TaxableValue; when it is set, the taxable value is read from
                        // this column's Val form instead of being back-computed from tax rates and
                        // amounts.
                        if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            TaxableValue = lstInvMapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." +
                                lstInvMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }

                    if (lstroundoff.Count > 0)
                    {
                        // From here on each charge and cess mapping is used only when its iHBSFM
                        // is 3 or 4. Any other value leaves both the reference and the flag unset
                        // even when a column is mapped, and 4 also sets the flag.
                        if (lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                RoundOff = lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                isRoundOfflag = true;
                            }
                        }
                    }

                    // Resolved by the same rule as round-off: iHBSFM 3 or 4 gives the column
                    // reference and 4 also sets sOtherChargesFlag.
                    if (lstOtherCharges.Count > 0)
                    {
                        if (lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                sOtherCharges = lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                sOtherChargesFlag = true;
                            }
                        }
                    }

                    // Same rule again: iHBSFM 3 or 4 gives sDiscount and 4 also sets
                    // sDiscountFlag.
                    if (lstDiscount.Count > 0)
                    {
                        if (lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sDiscount = lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                sDiscountFlag = true;
                            }
                        }
                    }
                    // CesNonAdVal fills sCessAdValoremTaxAmount, whose Val column becomes one term
                    // of the Cess sum; iHBSFM 4 also sets bIsCESS.
                    if (lstCessAdvalVal.Count > 0)
                    {
                        if (lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCessAdValoremTaxAmount = lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                bIsCESS = true;
                            }
                        }
                    }
                    // StateCes fills sCessqty; both its rate and Val columns are grouped later,
                    // while only the Val column is added to Cess.
                    if (lstStateCessAdvalVal.Count > 0)
                    {
                        if (lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sCessqty = lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                bIsStateCESS = true;
                            }
                        }
                    }

                    // StateCesNonAdvlAmt fills sCessAdhocqty, whose Val column is added to Cess;
                    // iHBSFM 4 also sets bIsStateCESSWithoutCESS.
                    if (lstStateCessNonAdvalVal.Count > 0)
                    {
                        if (lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!String.IsNullOrEmpty(lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sCessAdhocqty = lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." +
                                    lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                            if (lstInvMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                bIsStateCESSWithoutCESS = true;
                            }
                        }
                    }
                }
                else
                {
                    _lstInvoices = new List<B2BIMPRCMInvoices>();
                }

                Int32 iShipAddIsASeperateMaster = _InvoiceReturns.iShipAddIsASeperateMaster;
                String sShipAddIsASeperateMasterName = _InvoiceReturns.sShipAddIsASeperateMasterName;

                // Taken only when the condition has non-whitespace text; otherwise nothing extra
                // is appended before GROUP BY.
                String sWhereClause = String.Empty;
                if (!String.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereClause = _InvoiceReturns.sWhereCondition;
                }

                StringBuilder sbGetData = new StringBuilder();
                // Voucher name, type, number and date come first; the date is passed through
                // dbo.fGST_GetDateMonth as stored in iDate.
                sbGetData.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                sbGetData.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                sbGetData.Append("bookac.iAccountType AccountType,");
                // B2B and reverse-charge returns accept account type 2 on top of the set the other
                // business types use. ValidCustomerType is 1 when the party's iAccountType is in
                // the set, so a type-2 party is valid for B2B but not for IMP.
                if (_InvoiceReturns.sBusinessType == "B2B" || _InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                {
                    sbGetData.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    sbGetData.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }

                sbGetData.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");

                // Only B2B, IMP and reverse-charge business types emit GSTIN, ValidGSTIN and
                // ValidTypeofTaxpayers; for any other type these columns are absent from the
                // result.
                if (_InvoiceReturns.sBusinessType == "B2B")
                {
                    // With bValidateGSTIN the GSTIN comes from the voucher header's own field,
                    // otherwise from the party master; B2B marks a row valid when that GSTIN is
                    // non-empty.
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        sbGetData.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sbGetData.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }

                else if (_InvoiceReturns.sBusinessType == "IMP")
                {
                    // For IMP, a party whose TypeofTaxpayers is 8 or 14 is valid only with a
                    // GSTIN, and any other party is valid only without one. ValidTypeofTaxpayers
                    // fails only an 8 or 14 party that has no GSTIN; TypeofTaxpayers 3 with an
                    // empty GSTIN gives 1 for both checks.
                    sbGetData.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    sbGetData.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                {
                    // Reverse charge inverts the B2B test: ValidGSTIN is 1 only when the GSTIN is
                    // empty.
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        sbGetData.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sbGetData.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }

                // This flag has to agree in three places: the columns chosen here, the vState join
                // on GSTINState or PlaceofSupply, and the matching GROUP BY columns. Changing one
                // without the others breaks the grouping or the join.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    sbGetData.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // PlaceofSupply is dbo.fGST_GetPOS of the state's TIN when the header's state
                    // id is positive, and an empty string otherwise. An empty TIN is passed in as
                    // 0, and iPlaceofSupply is 0 whenever the TIN is null or empty.
                    sbGetData.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    sbGetData.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    sbGetData.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }

                sbGetData.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ValidInvValue is 1 when the line amount, rounded to two places, is non-zero in
                // either sign, or when iSerialNo is positive. An mAmount2 of -0.004 rounds to
                // 0.00, so that line passes only through iSerialNo.
                sbGetData.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // ReverseCharge is Y only for product category 4, the same category that
                // ProdCategory below labels Reverse Charge.
                sbGetData.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                sbGetData.AppendFormat("");
                // With bReportTransCurrency the tax and taxable amounts are taken as stored on the
                // line. In the else branch each amount is multiplied by the line's exchange rate,
                // or by 1 when no FX row joins. Both branches pick one of four layouts depending
                // on which of IGST, CGST and SGST are mapped.
                if (_Prefrences.bReportTransCurrency)
                {
                    // All three rates mapped: each row shows the IGST, CGST and SGST rates with
                    // their Val amounts. Rate is IGST when that is positive and CGST plus SGST
                    // otherwise, so 0, 9 and 9 give 18.
                    if ((!String.IsNullOrEmpty(sCGST) && !String.IsNullOrEmpty(sSGST)) && !String.IsNullOrEmpty(sIGST))
                    {
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST," +
                                                    "CAST((ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) CGST," +
                                                    "CAST((ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) SGST," +
                                                    "CAST((ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");

                        sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGST + ",0) as decimal(20,2))) END as Rate,");

                        // ValidRate is 1 only when the chosen rate, IGST or the CGST+SGST sum,
                        // equals one of the listed values after casting. 9 plus 9 gives 18.00 and
                        // passes; 9 plus 8 gives 17 and fails.
                        sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) " +
                                                    "ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");


                        // With no mapped taxable-value column, the taxable value is back-computed
                        // as 100 divided by the summed rate, times the summed tax amount: an IGST
                        // rate of 18 with tax 180 gives about 1000. A zero rate or zero tax sum
                        // becomes NULL through NULLIF, and ISNULL turns the result into 0. These
                        // SUMs are what make the GROUP BY necessary.
                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                                                "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");

                            // InvValue adds the absolute tax amount to the derived taxable value,
                            // so 180 plus 1000 gives 1180. When all three rates are zero it falls
                            // back to the absolute line amount, so an mAmount2 of -500 gives 500.
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE" +
                                                "(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                                    "ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // InvValue here adds the mapped taxable-value column, in its Val form,
                            // to the IGST amount. The fallback to the absolute mAmount2 for
                            // all-zero rates is the same as above.
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) " +
                                                    "ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        // Every rate and amount expression used outside SUM above is added to
                        // TransSep so that the GROUP BY lists it too; only the set matters, not
                        // the order.
                        TransSep = TransSep + ",ISNULL(" + sIGST + ",0),ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!String.IsNullOrEmpty(sIGST))
                    {
                        // Only IGST mapped: the CGST and SGST columns are constant zeros, and Rate
                        // and ValidRate use IGST alone.
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST," +
                                                    "CAST((ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) Rate,");
                        sbGetData.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGST + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            sbGetData.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");

                            // When the IGST rate is zero the invoice value is the absolute line
                            // amount; otherwise it is the absolute IGST amount plus the derived
                            // taxable value.
                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        TransSep = TransSep + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!String.IsNullOrEmpty(sCGST) && !String.IsNullOrEmpty(sSGST))
                    {
                        // Only CGST and SGST mapped: the IGST columns are zeros and Rate is the
                        // sum of the two, so 6 and 6 give 12.
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) CGST," +
                                                    "CAST((ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) SGST," +
                                                    "CAST((ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) Rate,");
                        sbGetData.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGST + ", 0) as decimal(20, 2))) IN" +
                                                    "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            sbGetData.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");

                            // A zero CGST+SGST sum falls back to the absolute mAmount2; otherwise
                            // the value is both tax amounts plus the taxable value derived from
                            // their sums.
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        TransSep = TransSep + ",ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // Reached when no usable rate set is mapped, including when only one of
                        // CGST or SGST is set. All tax columns, Rate and InvValue are zero and
                        // ValidRate is 0, so every row reports an invalid rate.
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // Collects one cast Val expression per mapped cess column and joins them with
                    // plus signs into a single Cess column: two mapped columns A and B give
                    // (CAST(A) + CAST(B)) Cess.
                    List<String> cessuqcComma = new List<String>();
                    if (!String.IsNullOrEmpty(sCN))
                    {
                        cessuqcComma.Add("CAST(ISNULL(" + sCN.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // CessRate comes only from the csrt mapping; the other cess mappings add
                        // amounts to Cess but no rate column.
                        sbGetData.Append("CAST(ISNULL(" + sCN + ",0) as decimal(20,2)) CessRate,");
                        TransSep = TransSep + ",ISNULL(" + sCN + ",0),ISNULL(" + sCN.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sbGetData.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }

                    if (!String.IsNullOrEmpty(sCessAdValoremTaxAmount))
                    {
                        cessuqcComma.Add("CAST(ISNULL(" + sCessAdValoremTaxAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        TransSep = TransSep + ",ISNULL(" + sCessAdValoremTaxAmount.Replace("Input", "Val") + ",0)";
                    }

                    if (!String.IsNullOrEmpty(sCessqty))
                    {
                        cessuqcComma.Add("CAST(ISNULL(" + sCessqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // Both the rate and the Val form of the StateCes column go into TransSep,
                        // while only the Val form is selected.
                        TransSep = TransSep + ",ISNULL(" + sCessqty + ",0),ISNULL(" + sCessqty.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(sCessAdhocqty))
                    {
                        cessuqcComma.Add("CAST(ISNULL(" + sCessAdhocqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        TransSep = TransSep + ",ISNULL(" + sCessAdhocqty.Replace("Input", "Val") + ",0)";
                    }

                    // With no cess mapping, Cess is a constant zero, so the result always has the
                    // column.
                    if (cessuqcComma.Count > 0)
                    {
                        String cessuqcCommaStr = "(" + String.Join(" + ", cessuqcComma) + ")";
                        sbGetData.AppendFormat("{0}" + " Cess,", cessuqcCommaStr);
                    }
                    else
                    {
                        sbGetData.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    // Ends the currency-dependent part of the select list. A mapped taxable value
                    // is emitted last without a comma; with nothing mapped, a zero TaxableValue is
                    // emitted; otherwise TaxableValue was already derived above and the comma
                    // after Cess is dropped instead.
                    if (!String.IsNullOrEmpty(TaxableValue))
                    {
                        sbGetData.AppendFormat("CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        TransSep = TransSep + ",ISNULL(" + TaxableValue.Replace("Input", "Val") + ",0)";
                    }
                    else if (String.IsNullOrEmpty(sCGST) && String.IsNullOrEmpty(sSGST) && String.IsNullOrEmpty(sIGST) && String.IsNullOrEmpty(TaxableValue))
                    {
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Drops the comma left after the Cess column so the list stays valid; the
                        // shipping columns that follow supply their own leading comma.
                        sbGetData.Length -= 1;
                    }
                    // The exchange rate is grouped here too, so lines with different exchange
                    // rates stay in separate groups even though amounts are not converted.
                    TransSep += ",mCurrency.fExchangeRate";
                }
                else
                {
                    if ((!String.IsNullOrEmpty(sCGST) && !String.IsNullOrEmpty(sSGST)) && !String.IsNullOrEmpty(sIGST))
                    {
                        // Same layout as the transaction-currency branch, but every Val amount is
                        // multiplied by the exchange rate before rounding to two places: an IGST
                        // amount of 100 at rate 80 gives 8000.00. The rate columns themselves are
                        // not converted.
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) CGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) SGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");

                        sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGST + ",0) as decimal(20,2))) END as Rate,");

                        sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) " +
                                                    "ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");


                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            // Only the tax sum is converted, not the rate sum, so the derived
                            // taxable value comes out in converted money: rate 18 and tax 10 at
                            // exchange rate 80 give 100/18 × 800, about 4444.44.
                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                                                                "ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");

                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE" +
                                                "(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                                    "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sIGST + ",0) + ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(CASE WHEN (ISNULL(" + sIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) " +
                                                    "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        TransSep = TransSep + ",ISNULL(" + sIGST + ",0),ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!String.IsNullOrEmpty(sIGST))
                    {
                        // Only IGST mapped: the converted IGST amount is used with zero CGST and
                        // SGST columns, as in the transaction-currency case.
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) IGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(" + sIGST + ",0) as decimal(20,2)) Rate,");
                        sbGetData.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGST + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            sbGetData.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");

                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbGetData.AppendFormat("CASE WHEN (ISNULL(" + sIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        TransSep = TransSep + ",ISNULL(" + sIGST + ",0),ISNULL(" + sIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!String.IsNullOrEmpty(sCGST) && !String.IsNullOrEmpty(sSGST))
                    {
                        // Only CGST and SGST mapped: both amounts are converted and Rate is their
                        // unconverted sum.
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                                    "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                                    "CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) CGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount," +
                                                    "CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) SGST," +
                                                    "CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(" + sCGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGST + ",0) as decimal(20,2)) Rate,");
                        sbGetData.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGST + ", 0) as decimal(20, 2))) IN" +
                                                    "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (String.IsNullOrEmpty(TaxableValue))
                        {
                            sbGetData.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");

                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGST + ") as decimal(20, 2)) + cast(SUM(" + sSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbGetData.AppendFormat("CASE WHEN ((ISNULL(" + sCGST + ",0) + ISNULL(" + sSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        TransSep = TransSep + ",ISNULL(" + sCGST + ",0),ISNULL(" + sSGST + ",0),ISNULL(" + sCGST.Replace("Input", "Val") + ",0),ISNULL(" + sSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) CGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) SGST," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate," +
                                                "CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // Each cess amount is multiplied by the exchange rate before being summed into
                    // Cess; CessRate is left unconverted.
                    List<String> cessuqcComma = new List<String>();
                    if (!String.IsNullOrEmpty(sCN))
                    {
                        cessuqcComma.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCN.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sbGetData.Append("CAST(ISNULL(" + sCN + ",0) as decimal(20,2)) CessRate,");
                        TransSep = TransSep + ",ISNULL(" + sCN + ",0),ISNULL(" + sCN.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sbGetData.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }

                    if (!String.IsNullOrEmpty(sCessAdValoremTaxAmount))
                    {
                        cessuqcComma.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessAdValoremTaxAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        TransSep = TransSep + ",ISNULL(" + sCessAdValoremTaxAmount.Replace("Input", "Val") + ",0)";
                    }

                    if (!String.IsNullOrEmpty(sCessqty))
                    {
                        cessuqcComma.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        TransSep = TransSep + ",ISNULL(" + sCessqty + ",0),ISNULL(" + sCessqty.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(sCessAdhocqty))
                    {
                        cessuqcComma.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessAdhocqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        TransSep = TransSep + ",ISNULL(" + sCessAdhocqty.Replace("Input", "Val") + ",0)";
                    }

                    if (cessuqcComma.Count > 0)
                    {
                        String cessuqcCommaStr = "(" + String.Join(" + ", cessuqcComma) + ")";
                        sbGetData.AppendFormat("{0}" + " Cess,", cessuqcCommaStr);
                    }
                    else
                    {
                        sbGetData.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    if (!String.IsNullOrEmpty(TaxableValue))
                    {
                        // The mapped taxable value is converted by the same exchange-rate rule
                        // before rounding.
                        sbGetData.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        TransSep = TransSep + ",ISNULL(" + TaxableValue.Replace("Input", "Val") + ",0)";
                    }
                    else if (String.IsNullOrEmpty(sCGST) && String.IsNullOrEmpty(sSGST) && String.IsNullOrEmpty(sIGST) && String.IsNullOrEmpty(TaxableValue))
                    {
                        sbGetData.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Same comma removal as in the transaction-currency branch, needed when
                        // TaxableValue was derived earlier in the list.
                        sbGetData.Length -= 1;
                    }
                    // Required here because the exchange rate appears outside SUM in the converted
                    // expressions.
                    TransSep += ",mCurrency.fExchangeRate";
                }

                // Writes iShippingDetails into every row as a constant. The shipping state then
                // comes from one of three places: a separate address master reached through
                // voucher tags, the header's StateName, or the party's GST state. Each branch must
                // define the vAcctState alias in Company, because State and iState read it.
                sbGetData.AppendFormat("," + _InvoiceReturns.iShippingDetails.ToString() + " iShippingDetails");
                //Shipping details
                if (_InvoiceReturns.iShippingDetails == 1 && _InvoiceReturns.iShipAddIsASeperateMaster > 0)
                {
                    // bfind becomes true only when the tag lookup yields a first entry with a
                    // non-empty table name; decFormat is only passed through here and is reset
                    // before its next use.
                    String sShpleg = String.Empty;
                    Boolean bfind = false;
                    List<TagDetails> lstTags = _BLPref.GetTagsData(iCompId, _InvoiceReturns.iShipAddIsASeperateMaster, ref decFormat);

                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            // Only the first tag entry's TableName is used; a null list, an empty
                            // list or an empty name leaves bfind false and falls back to the
                            // party's GST state.
                            sShpleg = lstTags[0].TableName;
                            if (!String.IsNullOrEmpty(sShpleg))
                            {
                                bfind = true;
                            }
                        }
                    }

                    if (bfind == true)
                    {
                        // The address view is v followed by that table name, joined through the
                        // tag column numbered by the master id; master id 12 uses
                        // tagShpAddr.iTag12.
                        Company = Company + " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        Company = Company + " LEFT JOIN v" + sShpleg + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + _InvoiceReturns.iShipAddIsASeperateMaster.ToString();
                        Company = Company + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";

                        // State is the POS text of the address state's TIN when its state id is
                        // positive, and an empty string otherwise; iState is 0 for an empty or
                        // missing TIN. The source columns go into TransSep for the GROUP BY.
                        sbGetData.AppendFormat(",CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState");
                        TransSep += ",shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        Company = Company + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sbGetData.AppendFormat(",CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState");
                        TransSep += ",bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (_InvoiceReturns.iShippingDetails == 2)
                {
                    // Setting 2 reads the state from the voucher header's StateName.
                    Company = Company + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sbGetData.AppendFormat(",CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState");
                    TransSep += ",theader.StateName,vAcctState.TIN";
                }
                else
                {
                    // Any other setting, including 1 with no separate address master, uses the
                    // party's GST state.
                    Company = Company + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sbGetData.AppendFormat(",CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState");
                    TransSep += ",bookac.GSTStateName,vAcctState.TIN";
                }

                sbGetData.AppendFormat(" ");

                // sDataColumns is inserted verbatim right after iState, which has no trailing
                // comma, so extra columns must begin with their own comma. The comma added after
                // them, or alone when none are given, separates them from ProdCategory. A null
                // value throws on Trim and is reported through strError.
                if (!String.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    sbGetData.AppendFormat(_InvoiceReturns.sDataColumns + ",");
                }
                else
                {
                    sbGetData.AppendFormat(",");
                }

                // Product categories map to labels. A missing product or category 0 reads as
                // Normal, and any id outside 0 to 5 gives an empty string.
                sbGetData.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) " +
                                            "THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) " +
                                            "THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN " +
                                            "'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // When HSN-based item typing is on, a product whose HSNSAC starts with 99 is a
                // Service: 998314 gives Service and 8471 gives Goods. Otherwise iProductType 1
                // decides.
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    sbGetData.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sbGetData.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }

                // bReportUOM chooses base-unit quantity and unit over the transaction's own. The
                // GROUP BY below switches between the same two column pairs, so both places must
                // change together.
                if (_Prefrences.bReportUOM)
                {
                    sbGetData.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");

                    // For B2C the quantity is negated, so -5 becomes 5 and 5 becomes -5; other
                    // business types use the absolute value.
                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        sbGetData.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbGetData.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    sbGetData.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,", iYearId);

                    if (_InvoiceReturns.sBusinessType == "B2C")
                    {
                        sbGetData.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbGetData.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }

                // Missing product fields fall back to empty strings and a missing gross to 0;
                // Gross is the absolute value rounded to two places.
                sbGetData.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // TypeofPurchase ids 0 to 5 map to the listed labels, a missing body row counts as
                // 0, and any other id gets the Ineligible Credit label.
                sbGetData.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' " +
                                            "WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // These constants close the select list; the FROM clause follows directly.
                sbGetData.Append("'Inward Supply' NatureofDocument,1 iStatus");

                sbGetData.AppendFormat(" ");
                // The core header, data and voucher tables are inner joined. The per-voucher-type
                // header and body tables are left joined under the aliases theader and tbody,
                // which many select expressions use.
                sbGetData.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbGetData.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbGetData.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                sbGetData.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                // With bSubLedger the party comes from the sub-ledger master through the data tag
                // column iTag50; otherwise it comes from the account master on iBookNo. Either way
                // it is aliased bookac, which every party column relies on.
                if (_InvoiceReturns.bSubLedger)
                {
                    sbGetData.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbGetData.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sbGetData.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                // vAcct is the account in iCode; it feeds SalesPurAccount, its code and the
                // iTreeId filter.
                sbGetData.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    sbGetData.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    sbGetData.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // Splices in the shipping-state joins built earlier; they must come after the
                // tbody, bookac and theader joins that they reference.
                sbGetData.AppendFormat(" {0} ", Company);
                // tCore_Indta is inner joined, so lines without an item row are excluded. The FX
                // join is a left join, which is why every use of the exchange rate is wrapped in
                // ISNULL with 1.
                sbGetData.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sbGetData.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // sStartEndDate is inserted as a complete condition, and only headers of the
                // requested voucher type are kept; the same type also names the extension tables
                // joined above.
                sbGetData.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);

                // Cleared so that any text IsReturnsEnabled or GetBulkData leaves here is fresh;
                // the failure branch after the query logs it as the error.
                decFormat = String.Empty;
                if (!_BLPref.IsReturnsEnabled(iCompId, ref decFormat))
                {
                    // When returns are not enabled, only headers whose iGSTFlag high nibble is 0
                    // or 6 are kept. A flag of 0x65 masks to 0x60, divides to 6 and passes, while
                    // 0x25 gives 2 and is dropped; a NULL flag counts as 0.
                    sbGetData.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }

                // Keeps only lines with iAuthStatus 1 on headers whose bVersion and bSuspended are
                // both 0.
                sbGetData.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // A NULL iTreeId, as from an unmatched left join, counts as 0 and passes, so lines
                // with no product or account are not excluded by this test.
                sbGetData.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");

                // The entity filter applies only when both the iTag preference and the entity
                // master id are positive. A group id list replaces the single id: a comma turns it
                // into an IN list, so 3,7 gives IN (3,7), and a single id gives an equality test.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (String.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sbGetData.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {

                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sbGetData.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                        else
                        {
                            sbGetData.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                    }
                }

                // Appended right after the previous condition with no separator, so a non-empty
                // sWhereClause must supply its own leading space and connector, such as AND.
                sbGetData.AppendFormat(sWhereClause ?? "");
                // Groups every column that the fixed part of the select list uses outside SUM; the
                // variable parts come from TransSep and sDataColumnsGroupBy. Because line-level
                // fields such as mAmount2 and iSerialNo are grouped, rows merge only when they
                // match on all of these fields.
                sbGetData.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                sbGetData.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                sbGetData.AppendFormat("vAcct.sName,bookac.sCode,vAcct.sCode,tbody.TypeofPurchase,");
                if (_Prefrences.bReportUOM)
                {
                    sbGetData.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    sbGetData.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }

                // Must mirror the bValidateGSTIN choice in the select list and in the vState join.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    sbGetData.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,");
                }
                else
                {
                    sbGetData.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                }
                sbGetData.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // TransSep always holds at least the exchange rate and the state columns, each
                // starting with a comma; the check adds a leading comma only if one is missing.
                sbGetData.AppendFormat((TransSep.Trim().StartsWith(",") ? TransSep : "," + TransSep));
                // These extra group-by columns pair with sDataColumns. A leading comma is added
                // when missing, and an empty value adds nothing.
                if (!String.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    sbGetData.AppendFormat((_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));
                }

                String cmdText = sbGetData.ToString();
                string cmdFinalStr = string.Empty;
                // Wraps the grouped query as the derived table t so that each row gets a running
                // SNo ordered by InvNo ascending.
                cmdFinalStr = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                cmdFinalStr += cmdText;
                cmdFinalStr += " )t";
                // Any null DataSet, or one with no tables, is treated as a query failure, and the
                // text GetBulkData left in decFormat becomes the error.
                DataSet dsDataBatch = _BLReg.GetBulkData(cmdFinalStr, ref decFormat, iCompId);

                if (dsDataBatch != null && dsDataBatch.Tables.Count > 0)
                {
                    _dt = dsDataBatch.Tables[0];
                    // A table with no rows leaves the list empty without setting strError, so an
                    // empty result and a failure can be told apart only through strError.
                    if (_dt != null && _dt.Rows.Count > 0)
                    {
                        _lstInvoices = _BLGen.ConvertToList<B2BIMPRCMInvoices>(_dt);
                    }
                }
                else
                {
                    // Logs to DradeVelReturnsDB.log with the current time, then hands the same
                    // text to the caller.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BPurchaseInvoices - Query Error : " + decFormat);
                    strError = decFormat;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query, including one caused by the
                // mapping data, is logged and returned as strError. The list returned is whatever
                // it held at that point, normally still empty.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BPurchaseInvoices : " + ex.Message);
                strError = ex.Message;
            }

            return _lstInvoices;
        }
       
    }
}

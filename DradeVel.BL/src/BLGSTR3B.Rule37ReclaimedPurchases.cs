/*
 * Builds and runs one SQL report query that lists purchase invoices of a voucher type for the GST
 * return, matches each invoice to its payment references, and counts the days the invoice has gone
 * unpaid. The method first turns the GST field mappings into qualified rate column names. From
 * those columns it writes the select list for the innermost per-line query, then adds the joins,
 * filters and GROUP BY in a fixed order, and wraps the result in four nested levels (x/y, u, v/z
 * and the payment join). Several string builders (sb, ugrpBy, tbljoin, sColumns, sColumnsGroupBy)
 * are filled at the same time and must stay consistent, because every non-aggregated expression
 * added to the select list has to reach the GROUP BY too. The finished text is numbered by invoice
 * number and run through objBLReg.GetBulkData; any failure returns null and sets strError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        #region ITC Reversed Rule - 37(2) / In terms of Rule 37(1) - Reversal of TC in respect of invoices pending payment after 180 days
        /// <summary>
        /// Returns a DataTable with one row per invoice/reference combination, ordered by InvNo,
        /// for authorised, unsuspended vouchers of iVoucherType that match the date condition in
        /// sSEDate. sSEDate, sCustFilterQry, sCondition and sColumns are pasted into the SQL as
        /// they are, so each must already be valid SQL: sSEDate a bare predicate, sCustFilterQry
        /// and sCondition fragments that start with their own AND. sColumns and sColumnsGroupBy are
        /// extended locally, and the caller's strings stay unchanged. On failure the method returns
        /// null and sets strError; on success it leaves strError untouched.
        /// </summary>
        public DataTable Get3BRule37ReversalToReclaimedPurchases(int iCompId, bool bSubLedger, GSTPreferences objPref,
            int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, string sSelectedMonthSEDate, int iTag, int CurSelId, string sCustFilterQry,
            string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster, bool bReportUOM, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false)
        {
            // Collects error text from the helper calls; only the GetBulkData message is copied to
            // strError and logged.
            string sErrMsg = string.Empty;
            // Starts empty, so a query that succeeds but returns no tables still gives the caller
            // an empty DataTable rather than null.
            DataTable dt = new DataTable();
            try
            {
                StringBuilder sb = new StringBuilder();
                string sql = string.Empty;
                // ugrpBy gathers the rate and amount expressions that the select list uses outside
                // an aggregate, and is added to the inner GROUP BY; tbljoin gathers the
                // shipping-state joins; sEqnNo holds the summed cess expression.
                string ugrpBy = string.Empty, tbljoin = string.Empty, sEqnNo = string.Empty;
                // Each of these stays empty unless a matching mapping with a non-empty column
                // exists; later branches test for emptiness to decide which tax columns the query
                // can compute.
                string CGST = string.Empty, SGST = string.Empty, IGST = string.Empty, CessRate = string.Empty, TaxableValue = string.Empty;
                string Cess = string.Empty, StateCess = string.Empty, StateCessNonAdvl = string.Empty;

                // Trims the names in place on the caller's mapping objects, so the exact
                // comparisons below work even when names were stored with padding.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                // Each list keeps the mappings for one parameter name, and only the first entry of
                // each list is used later. CGST ("crt") and SGST ("srt") share one list and are
                // split again below.
                var crts = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList<GSTFieldsMapping>();
                var iamts = lstVMD.Where(x => x.sParameterName == "irt").ToList<GSTFieldsMapping>();
                var csamts = lstVMD.Where(x => x.sParameterName == "csrt").ToList<GSTFieldsMapping>();
                var ivals = lstVMD.Where(x => x.sParameterName == "txval").ToList<GSTFieldsMapping>();
                var ccamts = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList<GSTFieldsMapping>();
                var ccsamts = lstVMD.Where(x => x.sParameterName == "StateCes").ToList<GSTFieldsMapping>();
                var ccnlamts = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList<GSTFieldsMapping>();

                // Set Column Value
                if (crts.Count > 0)
                {
                    // The column is looked up separately for "crt" and "srt", so a mapping can be
                    // present for one without the other. The SQL branches later need both CGST and
                    // SGST before they use the CGST/SGST-only path.
                    if (crts.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(crts.Where(x => x.sParameterName == "crt").ToList<GSTFieldsMapping>()[0].sColumn))
                    {
                        // The qualified name is sTableName, then the class's iYearId, then "." and
                        // sColumn. For example, table "T_", year 5 and column "CGSTInput" give
                        // "T_5.CGSTInput".
                        CGST = crts.Where(x => x.sParameterName == "crt").ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + crts.Where(x => x.sParameterName == "crt").ToList<GSTFieldsMapping>()[0].sColumn;
                    }
                    if (crts.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(crts.Where(x => x.sParameterName == "srt").ToList<GSTFieldsMapping>()[0].sColumn))
                    {
                        SGST = crts.Where(x => x.sParameterName == "srt").ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + crts.Where(x => x.sParameterName == "srt").ToList<GSTFieldsMapping>()[0].sColumn;
                    }
                }

                if (iamts.Count > 0)
                {
                    // IGST, cess rate and taxable value follow the same rule: the first mapping is
                    // used only when its column name is non-empty, otherwise the string stays
                    // empty.
                    if (!string.IsNullOrEmpty(iamts.ToList<GSTFieldsMapping>()[0].sColumn))
                    {
                        IGST = iamts.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + iamts.ToList<GSTFieldsMapping>()[0].sColumn;
                    }
                }
                if (csamts.Count > 0)
                {
                    if (!string.IsNullOrEmpty(csamts.ToList<GSTFieldsMapping>()[0].sColumn))
                    {
                        CessRate = csamts.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + csamts.ToList<GSTFieldsMapping>()[0].sColumn;
                    }
                }
                if (ivals.Count > 0)
                {
                    if (!string.IsNullOrEmpty(ivals.ToList<GSTFieldsMapping>()[0].sColumn))
                    {
                        TaxableValue = ivals.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + ivals.ToList<GSTFieldsMapping>()[0].sColumn;
                    }
                }

                if (ccamts.Count > 0)
                {
                    // The cess amount mappings count only when iHBSFM is 3 or 4. A mapping with
                    // any other value leaves Cess empty, which keeps it out of the summed cess
                    // expression and out of the GROUP BY.
                    if (ccamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 3 || ccamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(ccamts.ToList<GSTFieldsMapping>()[0].sColumn))
                        {
                            Cess = ccamts.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + ccamts.ToList<GSTFieldsMapping>()[0].sColumn;
                        }
                    }
                }
                if (ccsamts.Count > 0)
                {
                    if (ccsamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 3 || ccsamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(ccsamts.ToList<GSTFieldsMapping>()[0].sColumn))
                        {
                            StateCess = ccsamts.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + ccsamts.ToList<GSTFieldsMapping>()[0].sColumn;
                        }
                    }
                }
                if (ccnlamts.Count > 0)
                {
                    if (ccnlamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 3 || ccnlamts.ToList<GSTFieldsMapping>()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(ccnlamts.ToList<GSTFieldsMapping>()[0].sColumn))
                        {
                            StateCessNonAdvl = ccnlamts.ToList<GSTFieldsMapping>()[0].sTableName + iYearId + "." + ccnlamts.ToList<GSTFieldsMapping>()[0].sColumn;
                        }
                    }
                }
             
                // Outermost projection over z. ISNULL turns missing payment data into 0, so
                // invoices with no matching payment reference still appear, with iPmtDate and
                // PurPmtAdjAmount set to 0.
                sb.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,z.iHeaderId,ISNULL(PurRef, 0) PurRef,z.iNoPaymentDays,z.iPrevMonthNoPaymentDays,");
                sb.AppendFormat(" ISNULL(z.CGSTAmount, 0) CGSTAmount,ISNULL(z.SGSTAmount, 0) SGSTAmount,ISNULL(z.IGSTAmount, 0) IGSTAmount,");
                sb.AppendFormat(" ISNULL(z.Cess, 0) Cess, ISNULL(z.TaxableValue, 0) TaxableValue,ISNULL(z.PurNewRefAmount, 0) PurNewRefAmount,z.PurNetAmount,");
                sb.AppendFormat(" ISNULL(z.PmtAdjRefAmount, 0) PmtAdjRefAmount,ISNULL(PurPmtAdjAmount, 0) PurPmtAdjAmount,ISNULL(iPmtDate, 0) iPmtDate,ITCEligible,BusinessType,FiledDate,PlaceofSupply ");
                sb.AppendFormat(" FROM (");
                // PurRef takes the summed reference from u. When that is 0 or NULL it falls back
                // to v.PurRetRef, a reference taken from any reference row of the same header
                // without the iRefType filter.
                sb.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,u.iHeaderId,CASE WHEN (ISNULL(u.PurRef, 0) = 0) THEN ISNULL(v.PurRetRef, 0) ELSE ISNULL(u.PurRef, 0) END PurRef,");
                sb.AppendFormat(" iNoPaymentDays,iPrevMonthNoPaymentDays,CGSTAmount,SGSTAmount,IGSTAmount,Cess,TaxableValue,PurNewRefAmount,PurNetAmount,PmtAdjRefAmount,");
                sb.AppendFormat(" ITCEligible,BusinessType,FiledDate,PlaceofSupply");
                sb.AppendFormat(" FROM (");
                // Collapses the line-level rows of x into one row per header and per day-count
                // pair, summing the tax amounts and reference amounts.
                sb.AppendFormat(" SELECT VName,VType,InvNo,InvDate,iDate,x.iHeaderId,ISNULL(SUM(x.PurRef), 0) PurRef,x.iNoPaymentDays,x.iPrevMonthNoPaymentDays,");
                sb.AppendFormat(" ISNULL(SUM(x.CGSTAmount), 0) CGSTAmount,ISNULL(SUM(x.SGSTAmount), 0) SGSTAmount,ISNULL(SUM(x.IGSTAmount), 0) IGSTAmount, ISNULL(SUM(x.Cess), 0) Cess,");
                // PmtAdjRefAmount is the sum of absolute reference amounts minus the signed net
                // from y. For example, absolute amounts of 600 and 400 against a net of 1000 give
                // 0.
                sb.AppendFormat(" ISNULL(SUM(x.TaxableValue), 0) TaxableValue,ISNULL(SUM(x.PurRefAmount), 0) PurNewRefAmount,y.PurNetAmount, ISNULL(SUM(x.PurRefAmount), 0) - ISNULL(y.PurNetAmount, 0) PmtAdjRefAmount,ITCEligible,BusinessType,FiledDate,PlaceofSupply ");
                sb.AppendFormat(" FROM (");

                // Start of the innermost line-level select. Each line joins its reference rows, so
                // a line with several references yields several rows before grouping.
                sb.AppendFormat("SELECT tCore_Header_{0}.iDate,tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                sb.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                sb.Append("bookac.iAccountType AccountType,");
                // With no month end (0 or negative), both day counts are 0 and the
                // more-than-180-days filter further down is left out.
                if (iMonthEndDate > 0)
                {
                    // Whole days between the invoice date and the month end, both converted with
                    // dbo.IntToDate.
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    // The same count measured to iMonthStartDate. The two differ by the days
                    // between the two dates; for example, a start 29 days before the end turns 200
                    // into 171.
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    // Constant columns keep the select list the same shape, so the outer GROUP BY
                    // still finds iNoPaymentDays and iPrevMonthNoPaymentDays.
                    sb.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }
                // For B2B and reverse-charge (UR dealer) the account type 2 also counts as a valid
                // customer type; for every other business type only 5, 6 and 7 do.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                sb.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");
                // The GSTIN source follows bValidateGSTIN: the voucher header (theader) when
                // validating, otherwise the book account. For B2B a row is valid only when a GSTIN
                // is present.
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
                    // For IMP, taxpayer types 8 and 14 need a GSTIN. Every other type is valid
                    // only without one, and ValidTypeofTaxpayers applies the same test only to
                    // types 8 and 14.
                    sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    sb.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    if (bValidateGSTIN)
                    {
                        // The reverse-charge (UR dealer) case inverts the B2B test: a row is valid
                        // only when the GSTIN is empty.
                        sb.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                // When validating, the vendor name and place of supply come from the header fields
                // GSTIN, GSTINState and VendorName. These same fields are added to the GROUP BY
                // further down, and the two lists have to stay in step.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // The place of supply is empty unless the header state id is positive. An
                    // empty TIN is passed to dbo.fGST_GetPOS as 0, and iPlaceofSupply is 0 when
                    // the TIN is NULL or empty.
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    sb.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                sb.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");

                // A line counts as a valid invoice value when its absolute mAmount2, rounded to 2
                // decimals, is above 0, or when its iSerialNo is positive.
                sb.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // Reverse charge is flagged from the product category alone: category 4 gives 'Y',
                // anything else gives 'N'.
                sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
               
                // Checks whether this voucher type has an ITCEligible field (argument 1). The
                // result controls both the ITCEligible column here and the ITCEligible filter in
                // the WHERE clause.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sErrMsg);
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (bITCEligibleFld)
                    {
                        sb.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        // theader.ITCEligible is selected outside an aggregate, so it must join
                        // the GROUP BY or SQL Server rejects the query.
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
                // Two parallel branches follow. With bReportTransCurrency set, amounts stay in
                // transaction currency; otherwise every amount is multiplied by
                // ISNULL(mCurrency.fExchangeRate, 1). The branches differ only in that multiplier
                // and must be edited together.
                if (objPref.bReportTransCurrency)
                {
                    if ((!string.IsNullOrEmpty(CGST) || !string.IsNullOrEmpty(SGST)) && !string.IsNullOrEmpty(IGST))
                    {
                        // The amount column is derived from the rate column by replacing "Input"
                        // with "Val" in its name, for example "T_5.IGSTInput" becomes
                        // "T_5.IGSTVal". A name without "Input" reads the same column for both
                        // rate and amount.
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when it is positive; otherwise it is the sum of
                        // the CGST and SGST rates. For example, 9 + 9 gives 18.00.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + SGST + ",0) as decimal(20,2))) END as Rate,");
                        // ValidRate is 1 only when the effective rate is one of the listed values.
                        // For example, CGST 9 + SGST 9 = 18.00 passes, while 9 + 8 = 17.00 gives
                        // 0.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            // With no taxable-value mapping, the taxable value is worked back as
                            // 100 divided by the summed rate, times the summed amount. For
                            // example, rate 18 and amount 180 give 100 / 18 * 180 = 1000. NULLIF
                            // turns a zero sum into NULL, so the result becomes 0 instead of a
                            // division error.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // The invoice value is the tax amount plus the derived taxable value;
                            // for example, 180 + 1000 = 1180. When all three rates are 0, the
                            // absolute line amount mAmount2 is used instead.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + IGST + ",0) + ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a taxable-value mapping, the IGST case adds the mapped taxable
                            // amount directly. The CGST/SGST case still works the taxable part
                            // back from the rates, as in the unmapped branch.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + IGST + ",0) + ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        // Every rate and amount column used outside SUM is recorded here for the
                        // inner GROUP BY, wrapped in the same ISNULL form as in the select list.
                        ugrpBy += ",ISNULL(" + IGST + ",0),ISNULL(" + CGST + ",0),ISNULL(" + SGST + ",0),ISNULL(" + IGST.Replace("Input", "Val") + ",0),ISNULL(" + CGST.Replace("Input", "Val") + ",0),ISNULL(" + SGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(IGST))
                    {
                        // IGST only: the CGST and SGST columns and their amounts are constant
                        // zeros, and both Rate and ValidRate come from the IGST rate alone.
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + IGST + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        ugrpBy += ",ISNULL(" + IGST + ",0),ISNULL(" + IGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(CGST) && !string.IsNullOrEmpty(SGST))
                    {
                        // CGST and SGST without IGST: the IGST columns are zeros and Rate is the
                        // sum of the two rates.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + CGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + SGST + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        ugrpBy += ",ISNULL(" + CGST + ",0),ISNULL(" + SGST + ",0),ISNULL(" + CGST.Replace("Input", "Val") + ",0),ISNULL(" + SGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // No usable rate columns: all tax columns, Rate and InvValue are zero and
                        // ValidRate is 0. No TaxableValue column is written here; the step after
                        // the cess columns decides whether one is added.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // Collects the cess amount expressions. The Cess column is their sum; for
                    // example, a cess amount of 12.50 plus a state cess of 2.00 gives 14.50.
                    List<string> cl = new List<string>();
                    if (!string.IsNullOrEmpty(CessRate))
                    {
                        // The cess rate mapping adds its amount column (the "Input"-to-"Val" name)
                        // to the sum and also exposes the rate itself as CessRate.
                        cl.Add("CAST(ISNULL(" + CessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + CessRate + ",0) as decimal(20,2)) CessRate,");
                        ugrpBy += ",ISNULL(" + CessRate + ",0),ISNULL(" + CessRate.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(Cess))
                    {
                        cl.Add("CAST(ISNULL(" + Cess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + Cess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(StateCess))
                    {
                        cl.Add("CAST(ISNULL(" + StateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + StateCess + ",0),ISNULL(" + StateCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(StateCessNonAdvl))
                    {
                        cl.Add("CAST(ISNULL(" + StateCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + StateCessNonAdvl.Replace("Input", "Val") + ",0)";
                    }
                    if (cl.Count > 0)
                    {
                        // Joins the collected expressions with " + " inside parentheses. When
                        // nothing was collected, Cess is a constant zero.
                        sEqnNo = "(" + string.Join(" + ", cl) + ")";
                        sb.AppendFormat("{0} Cess,", sEqnNo);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    // A mapped taxable value replaces the derived one and ends the tax columns
                    // without a trailing comma.
                    if (!string.IsNullOrEmpty(TaxableValue))
                    {
                        sb.AppendFormat("CAST((ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        ugrpBy += ",ISNULL(" + TaxableValue.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(CGST) && string.IsNullOrEmpty(SGST) && string.IsNullOrEmpty(IGST) && string.IsNullOrEmpty(TaxableValue))
                    {
                        // Written without a trailing comma, because sColumns is appended after it
                        // and brings its own leading " ,".
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // In the remaining cases TaxableValue was already written in the derived
                        // form, or not at all. The trailing comma after Cess is removed so that
                        // the " ," at the start of sColumns does not produce an empty column.
                        sb.Remove(sb.Length - 1, 1);
                    }
                    // fExchangeRate is added to the GROUP BY in both currency branches, because
                    // the converted branch uses it outside an aggregate.
                    ugrpBy += ",mCurrency.fExchangeRate";
                }
                else
                {
                    // Mirrors the transaction-currency branch, with each amount multiplied by
                    // ISNULL(mCurrency.fExchangeRate, 1). A line with no FX row therefore keeps
                    // its amount unchanged.
                    if ((!string.IsNullOrEmpty(CGST) || !string.IsNullOrEmpty(SGST)) && !string.IsNullOrEmpty(IGST))
                    {
                        // Rates are never converted, only amounts. For example, an IGST amount of
                        // 2.25 at exchange rate 80 becomes 180.00, while the rate stays 18.
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + SGST + ",0) as decimal(20,2))) END as Rate,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            // The exchange rate is applied inside the summed amount before the
                            // division, so the derived taxable value is also in converted
                            // currency. For example, 100 / 18 * (80 * 2.25) = 1000.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + IGST + ",0) + ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + IGST + ",0) + ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        ugrpBy += ",ISNULL(" + IGST + ",0),ISNULL(" + CGST + ",0),ISNULL(" + SGST + ",0),ISNULL(" + IGST.Replace("Input", "Val") + ",0),ISNULL(" + CGST.Replace("Input", "Val") + ",0),ISNULL(" + SGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(IGST))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + IGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + IGST + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        ugrpBy += ",ISNULL(" + IGST + ",0),ISNULL(" + IGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(CGST) && !string.IsNullOrEmpty(SGST))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + SGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + CGST + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + SGST + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(TaxableValue))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + CGST + ") as decimal(20, 2)) + cast(SUM(" + SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + CGST + ",0) + ISNULL(" + SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        ugrpBy += ",ISNULL(" + CGST + ",0),ISNULL(" + SGST + ",0),ISNULL(" + CGST.Replace("Input", "Val") + ",0),ISNULL(" + SGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // The converted cess sum multiplies each cess amount by the exchange rate
                    // before adding it up; CessRate stays unconverted.
                    List<string> cl = new List<string>();
                    if (!string.IsNullOrEmpty(CessRate))
                    {
                        cl.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + CessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + CessRate + ",0) as decimal(20,2)) CessRate,");
                        ugrpBy += ",ISNULL(" + CessRate + ",0),ISNULL(" + CessRate.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(Cess))
                    {
                        cl.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + Cess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + Cess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(StateCess))
                    {
                        cl.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + StateCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + StateCess + ",0),ISNULL(" + StateCess.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(StateCessNonAdvl))
                    {
                        cl.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + StateCessNonAdvl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        ugrpBy += ",ISNULL(" + StateCessNonAdvl.Replace("Input", "Val") + ",0)";
                    }
                    if (cl.Count > 0)
                    {
                        sEqnNo = "(" + string.Join(" + ", cl) + ")";
                        sb.AppendFormat("{0} Cess,", sEqnNo);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    if (!string.IsNullOrEmpty(TaxableValue))
                    {
                        // The mapped taxable value is converted the same way as the tax amounts in
                        // this branch.
                        sb.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TaxableValue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        ugrpBy += ",ISNULL(" + TaxableValue.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(CGST) && string.IsNullOrEmpty(SGST) && string.IsNullOrEmpty(IGST) && string.IsNullOrEmpty(TaxableValue))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Same comma removal as in the transaction-currency branch, for the same
                        // reason.
                        sb.Remove(sb.Length - 1, 1);
                    }
                    ugrpBy += ",mCurrency.fExchangeRate";
                }

                // Puts the shipping mode into the result as the iShippingDetails column. From here
                // on sColumns always starts with " ," and is never empty.
                sColumns = sColumns + " ," + iShippingDetails.ToString() + " iShippingDetails";
                // Chooses where the State/iState columns come from. With mode 1 and a separate
                // master, the state comes from a tagged shipping-address master. Mode 2 uses the
                // header state. Every other case uses the book account's GST state.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sMstName = string.Empty;
                    bool bCustShp = false;
                    // Only the first tag's TableName is used. A null or empty list, or a blank
                    // table name, falls back to the account GST state.
                    List<TagDetails> tags = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sErrMsg);
                    if (tags != null)
                    {
                        if (tags.Count() > 0)
                        {
                            sMstName = tags[0].TableName;
                            if (!string.IsNullOrEmpty(sMstName))
                            {
                                bCustShp = true;
                            }
                        }
                    }
                    if (bCustShp)
                    {
                        // Shipping addresses are reached through the body tag row, using the
                        // column iTag plus the master number, then the view named "v" plus the
                        // master's table name.
                        tbljoin = tbljoin + " LEFT JOIN tCore_Data_Tags_" + iYearId + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        tbljoin = tbljoin + " LEFT JOIN v" + sMstName + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster;
                        tbljoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        sColumns += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        // The state columns used in sColumns are added to sColumnsGroupBy in every
                        // branch, so the two must be changed together.
                        sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        tbljoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    // Mode 2 takes the state from the voucher header's StateName.
                    tbljoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sColumns += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    tbljoin += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                }

                sb.AppendFormat(" ");
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    // sColumns is appended right after the tax columns, and its own leading comma
                    // separates it from them. The comma added here separates it from ProdCategory.
                    sb.AppendFormat(sColumns + ",");
                }
                else
                {
                    sb.AppendFormat(",");
                }
                // Turns the product category number into a label: NULL or 0 gives 'Normal', and
                // any value not listed gives an empty string.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    // When HSN-based item type is enabled, a product is 'Service' only when its
                    // HSN/SAC code starts with "99" (CHARINDEX returns 1); otherwise iProductType
                    // 1 marks a service.
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                if (bReportUOM)
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    // B2C negates the quantity; every other business type takes its absolute
                    // value. bReportUOM switches between the base-unit quantity and unit and the
                    // entered quantity and unit, and the GROUP BY below follows the same switch.
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // TypeofPurchase 0 to 5 get fixed labels, and any other value falls to the last
                // label. The WHERE clause keeps only 3, 4 and 5.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                sb.Append("'Inward Supply' NatureofDocument,1 iStatus");
                sb.AppendFormat(" ");
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The per-voucher-type header and body tables are named from iVoucherType and
                // iYearId. Both are LEFT JOINs, so lines without extra header or body data remain.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // With bSubLedger, the book account comes from the sub-ledger master through the
                // tag column iTag50 on the body tag row; otherwise it is the account in iBookNo.
                if (bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // The state join must match the GSTIN source chosen above: GSTINState when
                // validating, PlaceofSupply otherwise.
                if (bValidateGSTIN)
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // Shipping-state joins go here, after vAcct and bookac, because they refer to
                // those aliases and to tbody.
                sb.AppendFormat(" {0} ", tbljoin);
                sb.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sb.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // A LEFT JOIN, but the iRefType filter below keeps lines without any reference
                // row, since ISNULL maps their missing type to 0.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sSEDate is placed as a bare predicate right after WHERE, so it must not start
                // with AND.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
                if (iMonthEndDate > 0)
                {
                    // Keeps only invoices dated more than 180 days before the month end. For
                    // example, 181 days passes and exactly 180 is dropped.
                    sb.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                }
                sb.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                if (bITCEligibleFld)
                {
                    // Keeps only headers whose ITCEligible value is 3 or 4.
                    sb.Append(" AND (ISNULL(theader.ITCEligible, 0) IN (3,4))");
                }
                else
                {
                    // Without an ITCEligible field, `1 = 0` matches no line, so the method returns
                    // an empty table rather than an error.
                    sb.Append(" AND 1 = 0");
                }
                // Only authorised lines of headers with bVersion 0 and bSuspended 0 are used. The
                // y, v and payment subqueries repeat this filter so all levels see the same
                // vouchers.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows are kept only when the sales/purchase account, the product and the book
                // account have iTreeId 0 or are missing from the joins.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // The custom filter follows straight after the last AND condition, so it must
                // start with its own AND.
                sb.AppendFormat(" " + sCustFilterQry);
                sb.AppendFormat(sCondition ?? "");
                // The fixed GROUP BY list has to cover every plain column in the inner select.
                // Conditional columns arrive through ugrpBy and sColumnsGroupBy.
                sb.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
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
                if (bValidateGSTIN)
                {
                    sb.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,");
                }
                else
                {
                    sb.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                }
                sb.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // Adds a leading comma only when ugrpBy lacks one, so the list joins the fixed
                // GROUP BY columns correctly.
                sb.AppendFormat(ugrpBy.Trim().StartsWith(",") ? ugrpBy : "," + ugrpBy);
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    // sColumnsGroupBy is optional; when present it gets the same comma handling as
                    // ugrpBy.
                    sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }
                sb.AppendFormat(")x JOIN (");
                // y sums the signed reference amounts per header, without the iRefType filter, to
                // give PurNetAmount for the adjustment in the u level.
                sb.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(SUM(refrn.mAmount), 0) PurNetAmount", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" )y  on y.iHeaderId = x.iHeaderId");
                // Groups x by header and by the per-invoice columns, so each invoice yields a
                // single u row.
                sb.AppendFormat(" GROUP BY x.iHeaderId,iNoPaymentDays,iPrevMonthNoPaymentDays,VName,VType,InvNo,InvDate,iDate,PurNetAmount,ITCEligible,BusinessType,FiledDate,PlaceofSupply ", iYearId);
                sb.AppendFormat(" )u LEFT JOIN (");
                // v lists the reference of every reference row of the header, not grouped, so a
                // header with several reference rows can give several z rows.
                sb.AppendFormat("select tCore_Header_{0}.iHeaderId,ISNULL(refrn.iRef,0) PurRetRef", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" )v  on v.iHeaderId = u.iHeaderId ");
                // A LEFT JOIN, so invoices with no payment-side reference are still kept, with
                // their payment fields set to 0 by the outer ISNULLs.
                sb.AppendFormat(" )z LEFT JOIN (");
                sb.AppendFormat(" select tCore_Header_{0}.iDate iPmtDate,ISNULL(refrn.mAmount, 0) PurPmtAdjAmount,refrn.iRef", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The payment side takes vouchers whose type, masked with 0xff00, equals 4864,
                // over the same date condition and status filters.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType&0xff00 = 4864", sSEDate, iYearId);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Payment rows are matched on reference number, so an invoice whose PurRef is 0
                // matches only payment rows that also carry reference 0.
                sb.AppendFormat(" )y on y.iRef = z.PurRef");


                sql = sb.ToString();

                string qry = string.Empty;
                // Numbers the final rows as SNo in ascending InvNo order; InvNo is a
                // voucher-number string, so the order is textual.
                qry = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                qry += sql;
                qry += " )t";
                // A null DataSet means the query failed and sErrMsg holds the reason. A DataSet
                // with no tables leaves dt as the empty table created above.
                DataSet dsExecute = objBLReg.GetBulkData(qry, ref sErrMsg, iCompId);
                if (dsExecute != null)
                {
                    if (dsExecute.Tables.Count > 0)
                    {
                        dt = dsExecute.Tables[0];
                    }
                }
                else
                {
                    // Logs the failure with a timestamp and the method name, then returns null so
                    // the caller can tell failure apart from an empty result.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurchases - Query Error : " + sErrMsg);
                    strError = sErrMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while building or running the query follow the same path:
                // logged, copied to strError, and null returned.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurchases - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
            // On success, dt is the first table of the result, holding the SNo column plus the
            // outer projection.
            return dt;
        }
        #endregion
    }
}

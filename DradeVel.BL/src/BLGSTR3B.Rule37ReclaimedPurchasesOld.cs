/*
 * Builds one nested SQL query over purchase lines of a single voucher type, runs it, and returns
 * the rows as a DataTable, or null after logging when anything fails. The mappings in lstVMD
 * choose which columns hold the tax rates, cess and taxable value, and
 * objPref.bReportTransCurrency decides whether amounts are scaled by the line's exchange rate. The
 * innermost select x builds per-line tax and party columns, and y supplies a header-level
 * reference for lines without one. Subquery b sums reference entries dated in the selected month,
 * and a inner-joins them to lines by reference. The two outer selects then split the matched
 * amount into the tax it contains and a net amount, and number the rows. sKeyColumns and
 * sColumnsGroupBy must grow in step with the unaggregated select columns, because the innermost
 * query is grouped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// The result has one row per matched purchase line and reference: every column of the
        /// inner selects plus PurInclusiveTax, PurAdjAmount, PurNetAmount, the per-tax Pur amounts
        /// and a leading SNo. sSEDate and sSelectedMonthSEDate are inserted verbatim as SQL
        /// conditions. The first limits the purchase documents and the second limits the reference
        /// entries that are summed. iMonthEndDate and iMonthStartDate are integer dates passed to
        /// dbo.IntToDate. A month end of zero or less disables both day counts and the 180-day age
        /// filter.
        /// </summary>
        public DataTable Get3BRule37ReversalToReclaimedPurchasesOld(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, string sSelectedMonthSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster, bool bReportUOM, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false)
        {
            // sReturn is passed by ref to each helper call, and it holds the message reported when
            // GetBulkData returns null.
            string sReturn = string.Empty;
            // dtRes starts as an empty table, so a successful call whose result set has no tables
            // still returns a non-null DataTable with no columns.
            DataTable dtRes = new DataTable();
            try
            {
                StringBuilder sb = new StringBuilder();
                // Each string holds a qualified column reference or stays empty. Emptiness is what
                // selects the SQL branches below, so an empty value means that tax kind is not
                // reported, not that an error occurred.
                string sIGSTColmn = string.Empty, sCGSTColmn = string.Empty, sSGSTColmn = string.Empty, sCessColmn = string.Empty, sTaxValColmn = string.Empty;
                string sCessNonAdvColmn = string.Empty, sStateCesColmn = string.Empty, sStateCesNonAdvolAmtColmn = string.Empty;
                // sKeyColumns collects every unaggregated tax expression placed in the select
                // list. It is appended to the GROUP BY because TaxableValue and InvValue use SUM,
                // and SQL Server rejects ungrouped plain columns next to aggregates. sTblJoinQry
                // gathers the state joins chosen by the shipping logic.
                string sKeyColumns = string.Empty, sTblJoinQry = string.Empty;

                // The filters below compare names exactly and case-sensitively, so trimming first
                // lets a mapping stored with padding, such as "crt ", still match.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());
                // Each list picks the mapping rows for one tax kind by its parameter name. Only
                // the first row of each kind is used later, so a second mapping with the same name
                // has no effect.
                List<GSTFieldsMapping> lstCGSTSGST = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstIGST = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstCess = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstTaxVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstCessNonAdv = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                if (lstCGSTSGST.Count > 0)
                {
                    // CGST and SGST are looked up separately. Either one may be absent, which
                    // leaves its column string empty.
                    GSTFieldsMapping objCGST = lstCGSTSGST.Where(x => x.sParameterName == "crt").FirstOrDefault();
                    GSTFieldsMapping objSGST = lstCGSTSGST.Where(x => x.sParameterName == "srt").FirstOrDefault();

                    // The reference is the mapping's table prefix, then iYearId, a dot and the
                    // column name. For example, sTableName "T", iYearId 5 and sColumn "C" give
                    // "T5.C". The null-conditional check also covers FirstOrDefault returning
                    // null.
                    if (!string.IsNullOrEmpty(objCGST?.sColumn))
                        sCGSTColmn = objCGST.sTableName + iYearId + "." + objCGST.sColumn;

                    if (!string.IsNullOrEmpty(objSGST?.sColumn))
                        sSGSTColmn = objSGST.sTableName + iYearId + "." + objSGST.sColumn;
                }

                // IGST, cess rate and taxable value each take their column from the first matching
                // mapping, with no further condition beyond a non-empty column name.
                if (lstIGST.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIGST[0].sColumn))
                        sIGSTColmn = lstIGST[0].sTableName + iYearId + "." + lstIGST[0].sColumn;
                }

                if (lstCess.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCess[0].sColumn))
                        sCessColmn = lstCess[0].sTableName + iYearId + "." + lstCess[0].sColumn;
                }

                if (lstTaxVal.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTaxVal[0].sColumn))
                        sTaxValColmn = lstTaxVal[0].sTableName + iYearId + "." + lstTaxVal[0].sColumn;
                }

                if (lstCessNonAdv.Count > 0)
                {
                    // The three remaining kinds are used only when iHBSFM is 3 or 4. Any other
                    // value leaves the column empty, so that amount is left out of Cess and of the
                    // grouping keys.
                    if (lstCessNonAdv[0].iHBSFM == 3 || lstCessNonAdv[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstCessNonAdv[0].sColumn))
                            sCessNonAdvColmn = lstCessNonAdv[0].sTableName + iYearId + "." + lstCessNonAdv[0].sColumn;
                    }
                }

                if (lstStateCes.Count > 0)
                {
                    if (lstStateCes[0].iHBSFM == 3 || lstStateCes[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstStateCes[0].sColumn))
                            sStateCesColmn = lstStateCes[0].sTableName + iYearId + "." + lstStateCes[0].sColumn;
                    }
                }

                if (lstStateCesNonAdvlAmt.Count > 0)
                {
                    if (lstStateCesNonAdvlAmt[0].iHBSFM == 3 || lstStateCesNonAdvlAmt[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstStateCesNonAdvlAmt[0].sColumn))
                            sStateCesNonAdvolAmtColmn = lstStateCesNonAdvlAmt[0].sTableName + iYearId + "." + lstStateCesNonAdvlAmt[0].sColumn;
                    }
                }

                // The outermost select works on the matched amount. PurNetAmount is PurAdjAmount
                // minus PurInclusiveTax, and each tax amount is net times the line's rate divided
                // by 100, rounded to 2 places. Example: PurAdjAmount 180.00 and PurInclusiveTax
                // 27.46 give PurNetAmount 152.54. With IGST 18, PurIGSTAmount is 152.54 × 18 / 100
                // = 27.4572, which rounds to 27.46. CGST and SGST are then 0.
                sb.AppendFormat("SELECT (CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) PurNetAmount,");
                sb.AppendFormat(" CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.IGST, 0) / 100), 0) as decimal(20,2)) as PurIGSTAmount,");
                sb.AppendFormat(" CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CGST, 0) / 100), 0) as decimal(20,2)) as PurCGSTAmount,");
                sb.AppendFormat(" CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.SGST, 0) / 100), 0) as decimal(20,2)) as PurSGSTAmount,");
                sb.AppendFormat(" CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CessRate, 0) / 100), 0) as decimal(20,2)) as PurCess,");
                // c.* carries every column of the middle select, so the result keeps all line
                // details next to the computed Pur columns.
                sb.AppendFormat(" c.* FROM (");
                // PurInclusiveTax extracts the tax contained in a tax-inclusive amount as amount ×
                // (Rate + CessRate) / (100 + Rate + CessRate). The amount is PurAmount when the
                // summed entries exceed it, PurAmount − PmtAmount when PurAmount is larger, and
                // PmtAmount when they are equal. Example: PurAmount 1180, PmtAmount 1000, Rate 18
                // and CessRate 0 give 180 × 18 / 118 = 27.457, which rounds to 27.46.
                sb.AppendFormat(" SELECT CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN CAST((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2))" +
                    "ELSE (CASE WHEN (ISNULL(PurAmount, 0) > ISNULL(PmtAmount, 0)) THEN CAST(((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2))" +
                    " ELSE CAST((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2))  END) END as PurInclusiveTax,");
                // PurAdjAmount picks the same base amount as PurInclusiveTax, so both CASE
                // expressions must keep identical conditions, or PurNetAmount subtracts tax taken
                // from a different base. Example: PurAmount 1180 with PmtAmount 2000 gives 1180,
                // and equal values give PmtAmount.
                sb.AppendFormat(" CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN PurAmount ELSE (CASE WHEN (ISNULL(PurAmount, 0) > ISNULL(PmtAmount, 0)) THEN (CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) ELSE CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) END) END as PurAdjAmount,");
                sb.AppendFormat(" a.* FROM (");
                // Subquery b sums the absolute amounts of all reference entries on documents of
                // any voucher type within sSelectedMonthSEDate. It yields one row per reference
                // and keeps only rows with iAuthStatus 1, bVersion 0 and bSuspended 0.
                sb.AppendFormat(" select tCore_Refrn_{0}.iRef AdjustedRef,ISNULL(SUM(ABS(tCore_Refrn_{0}.mAmount)), 0) PmtAmount", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0}", sSelectedMonthSEDate);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" GROUP BY tCore_Refrn_{0}.iRef)b", iYearId);
                sb.Append(" JOIN(");
                // AdjustedRef uses the line's own reference when it has one, and otherwise the
                // reference from y. Because y lists each reference on any line of the same header,
                // a header with several references yields one x row per reference.
                sb.AppendFormat(" SELECT CASE WHEN (ISNULL(x.PurRef,0) = 0) THEN y.PurRef ELSE x.PurRef END as AdjustedRef,");
                // PurAmount caps the line value at its own reference amount. InvValue 1180 with
                // PurRefAmount 500 gives 500, and InvValue 400 with PurRefAmount 500 gives 400. A
                // line without its own reference (PurRef 0) uses the full InvValue.
                sb.AppendFormat(" CASE WHEN ((ISNULL(x.InvValue,0) >= ISNULL(x.PurRefAmount,0)) AND (ISNULL(x.PurRef,0) > 0)) THEN CAST(ISNULL(x.PurRefAmount, 0) as decimal(20,2)) ELSE CAST(ISNULL(x.InvValue, 0) as decimal(20,2)) END as  PurAmount,");
                sb.AppendFormat(" x.* FROM (");

                // Select x returns one row per purchase line and reference, with the line's
                // identity, party, product and tax columns. refrn is a left join, so a line
                // without a reference appears with PurRef NULL and PurRefAmount 0.
                sb.AppendFormat("SELECT tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                sb.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                sb.Append("bookac.iAccountType AccountType,");

                // Both columns count days from the invoice date. iNoPaymentDays counts to
                // iMonthEndDate and iPrevMonthNoPaymentDays counts to iMonthStartDate. For
                // example, an invoice 200 days before the month end gives iNoPaymentDays 200.
                // Without a month end both columns are the constant 0.
                if (iMonthEndDate > 0)
                {
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    sb.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                    sb.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");

                // ValidCustomerType is 1 when the party's iAccountType is in the listed set. B2B
                // and "Reverse Charge (UR Dealer)" also accept type 2; all other return types
                // accept only 5, 6 and 7.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                else
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");

                sb.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");

                // B2B treats a non-empty GSTIN as valid, while "Reverse Charge (UR Dealer)" treats
                // an empty one as valid. For both, bValidateGSTIN reads the header GSTIN instead
                // of the account's. Any other sBType, B2C for example, emits no GSTIN, ValidGSTIN
                // or ValidTypeofTaxpayers column at all.
                if (sBType == "B2B")
                {
                    if (bValidateGSTIN)
                        sb.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    else
                        sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                }
                else if (sBType == "IMP")
                {
                    // For IMP, a party with TypeofTaxpayers 8 or 14 is valid only with a GSTIN,
                    // and any other party is valid only without one. ValidTypeofTaxpayers is 0
                    // only for an 8 or 14 party with an empty GSTIN.
                    sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    sb.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    if (bValidateGSTIN)
                        sb.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    else
                        sb.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                }

                // bValidateGSTIN moves the party name and place of supply to header fields,
                // VendorName and GSTINState. The vState join and the GROUP BY further down switch
                // on the same flag and must change together with these columns. PlaceofSupply is
                // text from dbo.fGST_GetPOS, and iPlaceofSupply is the raw TIN, or 0 when it is
                // absent or empty.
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
                // ValidInvValue is 1 when the line's mAmount2 is non-zero in either sign, or when
                // its iSerialNo is positive.
                sb.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // ReverseCharge is 'Y' only for ProductCategory 4, the same code that ProdCategory
                // below labels 'Reverse Charge'.
                sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // bITCEligibleFld decides two things: whether ITCEligible is read from the header,
                // and whether the WHERE clause can match any row at all. Without the field the
                // filter becomes "1 = 0" and the result is empty. sColumnsGroupBy gains the header
                // column because it is selected unaggregated. The string parameter is reassigned
                // locally, so the change does not reach the caller.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sReturn);
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (bITCEligibleFld)
                    {
                        sb.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                        sb.AppendFormat("0 ITCEligible,");
                }
                else
                    sb.AppendFormat("0 ITCEligible,");

                //GST Cess
                if (objPref.bReportTransCurrency)
                {
                    // With bReportTransCurrency set, tax amounts are used as stored; the other
                    // branch multiplies them by the line's exchange rate. Both branches emit the
                    // same columns in the same order and add matching grouping keys, so an edit in
                    // one belongs in the other. This first case needs IGST and at least one of
                    // CGST or SGST to be mapped.
                    if ((!string.IsNullOrEmpty(sCGSTColmn) || !string.IsNullOrEmpty(sSGSTColmn)) && !string.IsNullOrEmpty(sIGSTColmn))
                    {
                        // Rate columns hold percentages. Each amount column name comes from the
                        // rate column name with "Input" replaced by "Val". A name without "Input"
                        // is left unchanged by String.Replace, so the amount would then read the
                        // rate column itself.
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IGST");
                        sb.AppendFormat(",CAST((ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount");
                        sb.AppendFormat(",CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) CGST");
                        sb.AppendFormat(",CAST((ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount");
                        sb.AppendFormat(",CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) SGST");
                        sb.AppendFormat(",CAST((ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Rate is IGST when it is positive, otherwise CGST plus SGST; for example,
                        // IGST 0, CGST 9 and SGST 9 give 18.00. ValidRate tests that figure
                        // against the fixed list, so 9 + 8 = 17 gives 0. A line with both IGST and
                        // CGST/SGST non-zero reports only IGST.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2))) END as Rate,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTColmn + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTColmn + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            // Without a taxable-value mapping, TaxableValue is derived from the
                            // tax as 100 / rate × tax. For example, IGST 18.00 and an IGST amount
                            // of 180.00 give 100 / 18 × 180 ≈ 1000.00. NULLIF turns a zero rate or
                            // tax into NULL, so the division cannot fail and ISNULL yields 0. The
                            // SUMs run over the rows of each GROUP BY group.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // InvValue is the tax amount plus the derived taxable value, or
                            // ABS(mAmount2) when every rate is zero. Example: 180.00 + 1000.00 =
                            // 1180.00. With all rates 0 and mAmount2 −500, InvValue is 500.00.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColmn + ",0) + ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a taxable-value mapping, the IGST path adds the mapped amount
                            // directly, while the CGST/SGST path still derives the taxable value
                            // from the rates. No TaxableValue column is emitted here; it is added
                            // after Cess from the mapped column.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColmn + ",0) + ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }

                        // Every unaggregated column used above goes into sKeyColumns in the same
                        // form. Any tax expression added to this select list needs a matching
                        // entry here, or the query fails to group.
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sIGSTColmn + ",0),ISNULL(" + sCGSTColmn + ",0),ISNULL(" + sSGSTColmn + ",0),ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGSTColmn))
                    {
                        // With only IGST mapped, CGST and SGST are fixed at 0, so the result keeps
                        // the same column set as the other branches.
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTColmn + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }

                        sKeyColumns = sKeyColumns + ",ISNULL(" + sIGSTColmn + ",0),ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCGSTColmn) && !string.IsNullOrEmpty(sSGSTColmn))
                    {
                        // This case needs both CGST and SGST. A mapping with only one of them and
                        // no IGST falls through to the all-zero branch.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTColmn + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTColmn + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }

                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCGSTColmn + ",0),ISNULL(" + sSGSTColmn + ",0),ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // With no usable rate mapping, every tax column is 0 and ValidRate is 0.
                        // InvValue is also 0 rather than the line amount, and TaxableValue is
                        // added after Cess.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // lstCessClmn collects the amount expressions of every mapped cess kind, and
                    // Cess is their sum; for example, 10.00 and 2.50 give 12.50. CessRate comes
                    // only from the "csrt" mapping, and it feeds PurInclusiveTax and PurCess in
                    // the outer selects.
                    List<string> lstCessClmn = new List<string>();

                    if (!string.IsNullOrEmpty(sCessColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(" + sCessColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + sCessColmn + ",0) as decimal(20,2)) CessRate,");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCessColmn + ",0),ISNULL(" + sCessColmn.Replace("Input", "Val") + ",0)";
                    }
                    else
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");

                    // The remaining cess kinds add only an amount to Cess and no rate column.
                    // StateCes still groups by both its rate and its amount column, while the
                    // other two group by the amount alone.
                    if (!string.IsNullOrEmpty(sCessNonAdvColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(" + sCessNonAdvColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCessNonAdvColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sStateCesColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(" + sStateCesColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sStateCesColmn + ",0),ISNULL(" + sStateCesColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sStateCesNonAdvolAmtColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(" + sStateCesNonAdvolAmtColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sStateCesNonAdvolAmtColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (lstCessClmn.Count > 0)
                    {
                        // The formula wraps the parts in parentheses joined by " + ", for example
                        // "(CAST(…) + CAST(…))", so Cess stays a single expression.
                        string sCessFormula = "(" + string.Join(" + ", lstCessClmn) + ")";
                        sb.AppendFormat("{0} Cess,", sCessFormula);
                    }
                    else
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");

                    // TaxableValue is emitted here only when it is mapped, or as 0 when nothing is
                    // mapped. Otherwise it was already emitted with the tax columns, and removing
                    // the last character drops the comma after Cess so the list stays valid. In
                    // every case nothing follows in this block, so no trailing comma is left
                    // behind.
                    if (!string.IsNullOrEmpty(sTaxValColmn))
                    {
                        sb.AppendFormat("CAST((ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sCGSTColmn) && string.IsNullOrEmpty(sSGSTColmn) && string.IsNullOrEmpty(sIGSTColmn) && string.IsNullOrEmpty(sTaxValColmn))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }

                    // mCurrency.fExchangeRate is always a grouping key, which keeps the two
                    // currency branches grouped alike.
                    sKeyColumns = sKeyColumns + ",mCurrency.fExchangeRate";
                }
                else
                {
                    // This branch has the same structure as the stored-amount branch, but every
                    // tax amount, derived taxable value and cess amount is multiplied by
                    // fExchangeRate. The rate is taken as 1 when the line has no FX row, and the
                    // percentages themselves are not scaled. Example: an IGST amount of 2.00 with
                    // rate 90 gives IGSTAmount 180.00.
                    if ((!string.IsNullOrEmpty(sCGSTColmn) || !string.IsNullOrEmpty(sSGSTColmn)) && !string.IsNullOrEmpty(sIGSTColmn))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IGST");
                        sb.AppendFormat(",CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount");
                        sb.AppendFormat(",CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) CGST");
                        sb.AppendFormat(",CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount");
                        sb.AppendFormat(",CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) SGST");
                        sb.AppendFormat(",CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2))) END as Rate,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTColmn + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTColmn + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            // The derived taxable value uses the scaled tax. For example, IGST
                            // 18.00 with a stored tax of 2.00 and exchange rate 90 gives 100 / 18
                            // × 180 ≈ 1000.00.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColmn + ",0) + ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // As in the stored-amount branch, the IGST path adds the mapped
                            // taxable amount, here scaled by the exchange rate, while the
                            // CGST/SGST path derives it from the rates.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTColmn + ",0) + ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTColmn + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }

                        sKeyColumns = sKeyColumns + ",ISNULL(" + sIGSTColmn + ",0),ISNULL(" + sCGSTColmn + ",0),ISNULL(" + sSGSTColmn + ",0),ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sIGSTColmn))
                    {
                        // With only IGST mapped, the amounts are scaled and CGST/SGST stay 0,
                        // matching the column layout of the other branches.
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sIGSTColmn + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTColmn + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sIGSTColmn + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }

                        sKeyColumns = sKeyColumns + ",ISNULL(" + sIGSTColmn + ",0),ISNULL(" + sIGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(sCGSTColmn) && !string.IsNullOrEmpty(sSGSTColmn))
                    {
                        // With only CGST and SGST mapped, IGST is 0 and Rate is their sum, scaled
                        // the same way as the combined case.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + sCGSTColmn + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSGSTColmn + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTColmn + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTColmn + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                        if (string.IsNullOrEmpty(sTaxValColmn))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTColmn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTColmn + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTColmn.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTColmn + ",0) + ISNULL(" + sSGSTColmn + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }

                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCGSTColmn + ",0),ISNULL(" + sSGSTColmn + ",0),ISNULL(" + sCGSTColmn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTColmn.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // The all-zero fallback has nothing to scale, so it matches the
                        // stored-amount branch exactly.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }

                    // Each cess amount is scaled by the exchange rate before summing; for example,
                    // stored amounts 1.00 and 0.50 at rate 80 give Cess 120.00.
                    List<string> lstCessClmn = new List<string>();

                    if (!string.IsNullOrEmpty(sCessColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + sCessColmn + ",0) as decimal(20,2)) CessRate,");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCessColmn + ",0),ISNULL(" + sCessColmn.Replace("Input", "Val") + ",0)";
                    }
                    else
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");

                    if (!string.IsNullOrEmpty(sCessNonAdvColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessNonAdvColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sCessNonAdvColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sStateCesColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sStateCesColmn + ",0),ISNULL(" + sStateCesColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (!string.IsNullOrEmpty(sStateCesNonAdvolAmtColmn))
                    {
                        lstCessClmn.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonAdvolAmtColmn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sStateCesNonAdvolAmtColmn.Replace("Input", "Val") + ",0)";
                    }

                    if (lstCessClmn.Count > 0)
                    {
                        string sCessFormula = "(" + string.Join(" + ", lstCessClmn) + ")";
                        sb.AppendFormat("{0} Cess,", sCessFormula);
                    }
                    else
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");

                    // The mapped taxable value is scaled by the exchange rate. The comma removal
                    // has the same role as in the stored-amount branch.
                    if (!string.IsNullOrEmpty(sTaxValColmn))
                    {
                        sb.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sKeyColumns = sKeyColumns + ",ISNULL(" + sTaxValColmn.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(sCGSTColmn) && string.IsNullOrEmpty(sSGSTColmn) && string.IsNullOrEmpty(sIGSTColmn) && string.IsNullOrEmpty(sTaxValColmn))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }

                    // The exchange rate appears unaggregated inside the scaled expressions, so it
                    // must be grouped.
                    sKeyColumns = sKeyColumns + ",mCurrency.fExchangeRate";
                }

                //Shipping Details
                sColumns = sColumns + " ," + iShippingDetails + " iShippingDetails";

                // The state source depends on the settings. It is the separate shipping-address
                // master when iShippingDetails is 1, the master index is non-negative and its tag
                // table is found. It is the header's StateName when iShippingDetails is 2, and the
                // account's GSTStateName otherwise. Each choice adds the same State and iState
                // columns and groups by its source fields.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sShpAddrTable = string.Empty;
                    bool bShpAddrTable = false;
                    // Only the first entry's TableName is used. A null result, an empty result or
                    // a blank name falls back to the account state.
                    var objTagDet = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sReturn);

                    if (objTagDet != null)
                    {
                        if (objTagDet.Count() > 0)
                        {
                            sShpAddrTable = objTagDet[0].TableName;

                            if (!string.IsNullOrEmpty(sShpAddrTable))
                            {
                                bShpAddrTable = true;
                            }
                        }
                    }

                    if (bShpAddrTable)
                    {
                        // These joins use the aliases tbody and bookac, so sTblJoinQry must be
                        // inserted after those joins in the FROM clause. The view name is "v" plus
                        // the tag table name, and the tag column is "iTag" plus the master index;
                        // for example, index 3 gives iTag3.
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN tCore_Data_Tags_" + iYearId + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN v" + sShpAddrTable + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster;
                        sTblJoinQry += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        // State is text from dbo.fGST_GetPOS, empty when the address has no state,
                        // and iState is the raw TIN, or 0 when it is empty or absent.
                        sColumns += " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        sTblJoinQry += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    sTblJoinQry += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sColumns += " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    sTblJoinQry += " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sColumns += " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                }

                sb.AppendFormat(" ");

                // After the shipping flag has been appended, sColumns always has content, so the
                // bare-comma branch does not run.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sb.AppendFormat(sColumns + ",");
                }
                else
                {
                    sb.AppendFormat(",");
                }

                // ProdCategory maps ProductCategory codes to labels. NULL or 0 gives 'Normal', and
                // any code outside the list gives an empty string.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // When HSN-based item typing is on, a line is 'Service' only if HSNSAC starts with
                // "99", because CHARINDEX returns 1 only for a match at the start. Otherwise
                // iProductType 1 means 'Service'.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                else
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");

                // bReportUOM switches to base-unit quantity and the product's default base unit
                // instead of the line's own unit, and the GROUP BY switches the same way. B2C
                // negates the quantity and other types take its absolute value: fQuantity −5 gives
                // 5 either way, but +5 gives −5 for B2C.
                if (bReportUOM)
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");

                    if (sBType == "B2C")
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    else
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                }
                else
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");

                    if (sBType == "B2C")
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    else
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                }

                sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // TypeofPurchase maps codes to labels, but only codes 3, 4 and 5 pass the WHERE
                // filter, so the other labels never reach the result.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // iStatus is the last select column and has no trailing comma, because the FROM
                // clause follows directly.
                sb.Append("'Inward Supply' NatureofDocument,1 iStatus");
                sb.AppendFormat(" ");
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body tables are named by iVoucherType and iYearId; for example,
                // voucher type 5 with iYearId 2 gives tCore_HeaderData5_2. Both are left joins, so
                // a line without such a row still appears with NULL fields.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);

                // With bSubLedger set, bookac is the sub-ledger master reached through tag column
                // iTag50, instead of the account in iBookNo. Every bookac field above then reads
                // from the sub-ledger view.
                if (bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }

                // vAcct is the account in the line's iCode, and it supplies SalesPurAccount and
                // SalesPurAccountCode.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);

                // The vState join follows bValidateGSTIN, in step with the PlaceofSupply columns
                // chosen above.
                if (bValidateGSTIN)
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                else
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");

                // The shipping joins go here, after theader, tbody and bookac exist, because they
                // reference those aliases.
                sb.AppendFormat(" {0} ", sTblJoinQry);
                // tCore_Indta is an inner join, so lines without an Indta row are excluded.
                sb.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // This is a left join, so a line without an FX row has a NULL exchange rate, which
                // the scaled expressions treat as 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sb.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // refrn is a left join. The condition below keeps both rows whose reference type
                // is 0 and rows with no reference at all.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sSEDate is inserted verbatim, so it must be a valid condition over these tables.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
                if (iMonthEndDate > 0)
                {
                    sb.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate); //Not Paid within 180 Days from Invoice date
                }
                // Only lines with purchase type 3, 4 or 5 pass, and only when the header
                // ITCEligible value is 3 or 4.
                sb.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                if (bITCEligibleFld)
                    sb.Append(" AND (ISNULL(theader.ITCEligible, 0) IN (3,4))");
                else
                    sb.Append(" AND 1 = 0");
                // This is the same status filter used in subqueries b and y: iAuthStatus 1,
                // bVersion 0 and bSuspended 0.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows whose account, product or party master has a non-zero iTreeId are excluded.
                // An absent master counts as 0 and is kept.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // sCustFilterQry and sCondition are appended verbatim, so each must begin with its
                // own connector, such as AND. A null sCondition adds nothing.
                sb.AppendFormat(" " + sCustFilterQry);
                sb.AppendFormat(sCondition ?? "");
                // The GROUP BY must list every unaggregated column of x. The bReportUOM and
                // bValidateGSTIN variants below mirror the select choices and must stay in step
                // with them.
                sb.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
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
                    sb.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,bookac.GSTIN,");
                else
                    sb.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");

                sb.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);

                // sKeyColumns always holds at least ",mCurrency.fExchangeRate", so after the
                // leading-comma check it never leaves a dangling comma.
                sb.AppendFormat(sKeyColumns.Trim().StartsWith(",") ? sKeyColumns : "," + sKeyColumns);

                // sColumnsGroupBy holds the state and ITCEligible keys, and it gains a leading
                // comma if it lacks one.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }

                // Subquery y lists every reference on lines of the same voucher type, status
                // filter and date range, tagged with the header. It supplies the fallback
                // reference for lines that have none of their own.
                sb.AppendFormat(")x JOIN (");
                sb.AppendFormat(" select tCore_Header_{0}.iHeaderId,tCore_Refrn_{0}.iRef PurRef", iYearId);
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId =tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sb.AppendFormat(" AND (ISNULL(tCore_Refrn_{0}.iRefType,0) = 0)", iYearId);
                sb.Append(")y on y.iHeaderId = x.iHeaderId");
                // Joining a to b on AdjustedRef is an inner join, so lines whose reference has no
                // entries in the selected month are dropped.
                sb.AppendFormat(")a on a.AdjustedRef = b.AdjustedRef");
                sb.Append(")c");

                string sQry = sb.ToString();

                string sBulkQry = string.Empty;

                // The wrapper numbers rows by InvNo. InvNo is a voucher-number string, so it sorts
                // as text ("10" before "9"), and the order among rows with equal numbers is not
                // fixed.
                sBulkQry = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                sBulkQry += sQry;
                sBulkQry += " )t";

                // Only the first result table is used. A null result is logged, copied into
                // strError and returned as null, so callers must check for null before reading
                // rows.
                var retdata = objBLReg.GetBulkData(sBulkQry, ref sReturn, iCompId);

                if (retdata != null)
                {
                    if (retdata.Tables.Count > 0)
                    {
                        dtRes = retdata.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurchases - Query Error : " + sReturn);
                    strError = sReturn;
                    return null;
                }

                return dtRes;
            }
            catch (Exception ex)
            {
                // Any exception, whether from building the query or from the helper calls, is
                // logged. Its message goes to strError, and null is returned in place of a table.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurchases - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}

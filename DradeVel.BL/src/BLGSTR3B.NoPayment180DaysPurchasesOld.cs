/*
 * Builds and runs one large SQL query that lists authorised purchase lines of one voucher type
 * older than 180 days at a month end, and returns the rows as a DataTable. The caller's field
 * mappings are first turned into table-qualified column names. Those names drive a per-line inner
 * query whose tax, rate, cess and taxable-value columns depend on which mappings exist and on
 * transaction-currency reporting. That query is wrapped in layers that attach purchase reference
 * totals and payments dated up to the month end. The outer layers then split the still-unpaid
 * amount into net value and per-tax shares. Local strings for the tax GROUP BY, extra joins, and
 * the caller's column and group-by lists are built alongside the SELECT and must stay in step with
 * it.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns null on any failure, with the message in strError; a run whose result has no
        /// table returns an empty DataTable instead. sSEDate, sCustFilterQry and sCondition are SQL
        /// predicate fragments placed into the WHERE text as given. sColumns and sColumnsGroupBy
        /// are extended here with state columns, so they must arrive as valid SQL pieces.
        /// iMonthEndDate and iMonthStartDate use the same integer date form as tCore_Header.iDate;
        /// a value of zero or less drops the 180-day filters and sets both day counts to zero.
        /// </summary>
        public DataTable Get3B180DaysNoPaymentPurchasesOld(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster, bool bReportUOM, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false)
        {
            // Collects error text from the helper calls below; only its value after GetBulkData is
            // copied into strError.
            string sEMessage = string.Empty;
            // Stays empty unless the query returns at least one table, so callers can tell a
            // failure (null) from a query that found no rows.
            DataTable objDT = new DataTable();
            try
            {
                StringBuilder strSql = new StringBuilder();
                #region Local Variable
                // Each string ends up either empty or holding a reference of the form table name +
                // year id + "." + column; an empty string means the field is not mapped, and its
                // SQL branch is skipped.
                string strCgst = string.Empty; string strIgst = string.Empty; string strSgst = string.Empty; string strTxVal = string.Empty;
                string strCRF = string.Empty; string strOC = string.Empty; string strDisc = string.Empty; string strCesNonAdv = string.Empty;
                string strIntra = string.Empty; string strInter = string.Empty; string strCessRate = string.Empty;
                string sTaxGroupBy = string.Empty; string sTblJoinQry = string.Empty;
                string cess = string.Empty;
                bool isRO = false; bool isOC = false; bool isDisc = false; bool isCNV = false; bool isSC = false; bool isSCNAA = false;
                List<string> lLstCess = new List<string>();
                List<string> lLstCess2 = new List<string>();
                #endregion

                // Trims every mapping's parameter name in place, which also changes the caller's
                // objects; without it the exact-match lookups below would miss names stored with
                // stray spaces.
                lstVMD.ForEach(x => x.sParameterName = x.sParameterName.Trim());

                // Each list holds the mappings for one field; only the first entry of a list is
                // ever read, so extra mappings for the same parameter have no effect.
                List<GSTFieldsMapping> objGFM = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                List<GSTFieldsMapping> lstIrtMapping = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                List<GSTFieldsMapping> lstCsrtMapping = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                List<GSTFieldsMapping> lstTxvalMapping = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                List<GSTFieldsMapping> lstRoundOffMapping = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                List<GSTFieldsMapping> lstOtherChargesMapping = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                List<GSTFieldsMapping> lstDiscountMapping = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                List<GSTFieldsMapping> lstCesNonAdValMapping = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                List<GSTFieldsMapping> lstStateCesMapping = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                List<GSTFieldsMapping> lstStateCesNonAdvlAmtMapping = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                if (objGFM != null && objGFM.Count > 0)
                {
                    if (objGFM.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(objGFM.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        // Builds a qualified column, e.g. table T, year 7 and column C give
                        // "T7.C"; the year suffix selects the per-year table that the FROM clause
                        // also uses. A mapping with a blank column leaves strCgst empty even
                        // though the parameter is present.
                        strCgst = objGFM.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId + "." + objGFM.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (objGFM.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(objGFM.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        strSgst = objGFM.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId + "." + objGFM.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }
                // The IGST rate column is built the same way, and whether it is set decides which
                // tax SELECT branch is used below.
                if (lstIrtMapping != null && lstIrtMapping.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstIrtMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        strIgst = lstIrtMapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId + "." + lstIrtMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }
                // The csrt mapping fills strIntra, which later supplies both the CessRate column
                // and one term of the Cess amount.
                if (lstCsrtMapping != null && lstCsrtMapping.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstCsrtMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        strIntra = lstCsrtMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId + "." + lstCsrtMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }
                // When txval is mapped, TaxableValue is read from its amount column instead of
                // being derived from the tax amount and rate.
                if (lstTxvalMapping != null && lstTxvalMapping.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstTxvalMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        strTxVal = lstTxvalMapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId + "." + lstTxvalMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }

                // Round-off, other charges, discount and the three remaining cess fields are taken
                // only when their help mapping is Constant or UserDefined; any other mapping kind
                // leaves the string empty and the field out of the query.
                if (lstRoundOffMapping != null && lstRoundOffMapping.Count > 0)
                {
                    if (lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                        {
                            strCRF = lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId + "." + lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        }
                        if (lstRoundOffMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isRO = true;
                        }
                    }
                }
                if (lstOtherChargesMapping != null && lstOtherChargesMapping.Count > 0)
                {
                    if (lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                        {
                            strOC = lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId + "." + lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        }
                        if (lstOtherChargesMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isOC = true;
                        }
                    }
                }
                if (lstDiscountMapping != null && lstDiscountMapping.Count > 0)
                {
                    if (lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                        {
                            strDisc = lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId + "." + lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        }
                        if (lstDiscountMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isDisc = true;
                        }
                    }
                }
                // Non-ad-valorem cess adds only its amount column to the Cess sum; it contributes
                // no rate.
                if (lstCesNonAdValMapping != null && lstCesNonAdValMapping.Count > 0)
                {
                    if (lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                        {
                            strCesNonAdv = lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId + "." + lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        }
                        if (lstCesNonAdValMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isCNV = true;
                        }
                    }
                }
                // StateCes fills strInter; its rate and amount columns are both grouped, but only
                // its amount joins the Cess sum.
                if (lstStateCesMapping != null && lstStateCesMapping.Count > 0)
                {
                    if (lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                        {
                            strInter = lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId + "." + lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        }
                        if (lstStateCesMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isSC = true;
                        }
                    }
                }
                // StateCesNonAdvlAmt fills strCessRate; only its amount column is used, as one
                // more Cess term.
                if (lstStateCesNonAdvlAmtMapping != null && lstStateCesNonAdvlAmtMapping.Count > 0)
                {
                    if (lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)eBSFHelpMapping.Constant || lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                    {
                        if (!string.IsNullOrEmpty(lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                        {
                            strCessRate = lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId + "." + lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        }
                        if (lstStateCesNonAdvlAmtMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == (int)eBSFHelpMapping.UserDefined)
                        {
                            isSCNAA = true;
                        }
                    }
                }

                // Outermost layer over c: PurNetAmount is the adjusted amount minus the tax
                // contained in it. Example: PurAdjAmount 1180 with PurInclusiveTax 180 gives 1000.
                // The tax columns that follow apply each rate to this net amount.
                strSql.AppendFormat(@"SELECT (CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) PurNetAmount,");
                // PurIGSTAmount picks one of three cases. With no purchase reference, the full
                // line IGSTAmount is kept. When payments exist, the tax on the paid net is
                // subtracted from IGSTAmount. Otherwise the tax is taken directly on the net
                // amount. Example with a reference, IGST 18, IGSTAmount 180, PurAmount 1180 and
                // payment 590: the paid net is 500, so 180 - 90 = 90 remains.
                strSql.AppendFormat(@" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(IGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(IGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.IGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.IGST, 0) / 100), 0) as decimal(20,2)) END as PurIGSTAmount,");
                // CGST and SGST follow the same three cases, each with its own rate. Example: CGST
                // 9 and SGST 9, each amount 90, with a paid net of 500 leave 90 - 45 = 45 in each
                // column.
                strSql.AppendFormat(@" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(CGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(CGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CGST, 0) / 100), 0) as decimal(20,2)) END as PurCGSTAmount,");
                strSql.AppendFormat(@" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(SGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(SGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.SGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.SGST, 0) / 100), 0) as decimal(20,2)) END as PurSGSTAmount,");
                // PurCess applies the same cases to the Cess amount with CessRate; because
                // PurInclusiveTax already includes CessRate, the net amount used here excludes
                // cess.
                strSql.AppendFormat(@" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(Cess, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(Cess, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CessRate, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CessRate, 0) / 100), 0) as decimal(20,2)) END as PurCess, ");
                // c.* carries every column from the inner layers, so names used above such as
                // IGST, CGSTAmount, Cess, PurRef and PmtAmount resolve to those columns.
                strSql.AppendFormat(@" c.* FROM (");
                // Middle layer: PurInclusiveTax is the tax contained in the adjusted amount,
                // worked out as amount × (Rate + CessRate) / (100 + Rate + CessRate). Example:
                // 1180 at Rate 18 and CessRate 0 gives 1180 × 18 / 118 = 180. Its three cases
                // choose the amount exactly as PurAdjAmount on the next line does.
                strSql.AppendFormat(@" SELECT CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN CAST((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) ELSE (CASE WHEN (ISNULL(PmtAmount, 0) > 0) THEN CAST((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) ELSE CAST(((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) END) END as PurInclusiveTax,");
                // PurAdjAmount limits payments to the purchase amount. A payment larger than
                // PurAmount gives PurAmount, a positive payment gives the payment itself, and with
                // no payment PmtAmount is null, so PurAmount minus zero is used. Example:
                // PurAmount 1180 and PmtAmount 590 give 590.
                strSql.AppendFormat(@" CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN PurAmount ELSE (CASE WHEN (ISNULL(PmtAmount, 0) > 0) THEN CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) ELSE (CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) END) END as PurAdjAmount,");
                // b.PmtAmount comes through the LEFT JOIN on AdjustedRef, so it is null for
                // references with no payments in range.
                strSql.AppendFormat(@" b.PmtAmount,a.* FROM (");
                // Layer a: AdjustedRef uses the line's own reference when it has one and otherwise
                // falls back to the header's reference from y; payments in b are matched on this
                // key.
                strSql.AppendFormat(@" SELECT CASE WHEN (ISNULL(x.PurRef,0) = 0) THEN y.PurRef ELSE x.PurRef END as AdjustedRef,");
                // PurAmount takes the reference amount only when the line has a positive reference
                // and its invoice value covers that amount; otherwise the invoice value is used.
                // Example: InvValue 1180 with PurRefAmount 1000 gives 1000, while InvValue 800
                // gives 800.
                strSql.AppendFormat(@" CASE WHEN ((ISNULL(x.InvValue,0) >= ISNULL(x.PurRefAmount,0)) AND (ISNULL(x.PurRef,0) > 0)) THEN CAST(ISNULL(x.PurRefAmount, 0) as decimal(20,2)) ELSE CAST(ISNULL(x.InvValue, 0) as decimal(20,2)) END as  PurAmount,");
                strSql.AppendFormat(@" x.* FROM (");
                // Layer x renames z's line-level reference columns to PurRef and PurRefAmount. The
                // joined t rows add no columns, but they keep only headers that have a positive
                // reference, and they repeat each z row once per such reference.
                strSql.AppendFormat(@" select NewPurRef as PurRef,");
                strSql.AppendFormat(@" NewPurRefAmount as PurRefAmount,");
                strSql.AppendFormat(@" z.* FROM (");
                // Innermost query z starts here: one grouped row per purchase line, carrying the
                // header id and the line's own reference id and absolute reference amount from
                // tCore_Refrn. Every table name takes the year suffix, so a single year's tables
                // are read.
                strSql.AppendFormat(@"SELECT tCore_Header_{0}.iHeaderId,refrn.iRef NewPurRef,ISNULL(ABS(refrn.mAmount), 0) NewPurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // InvDate is produced by fGST_GetDateMonth from the integer date, while the day
                // counts and filters below work on the raw iDate.
                strSql.AppendFormat(@"dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                strSql.AppendFormat(@"bookac.iAccountType AccountType,");
                // Day counts are computed only when a month end is given. iNoPaymentDays runs from
                // the invoice date to the month end, and iPrevMonthNoPaymentDays from the invoice
                // date to iMonthStartDate. Example: an invoice 200 days before a month end, with
                // the month start 29 days earlier than that end, shows 200 and 171.
                if (iMonthEndDate > 0)
                {
                    strSql.AppendFormat(@"DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    strSql.AppendFormat(@"DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    strSql.AppendFormat(@"0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }
                // ValidCustomerType flags rows whose book account type is in the accepted set. B2B
                // and the reverse-charge type also accept account type 2; every other report type
                // accepts only 5, 6 and 7.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                {
                    strSql.AppendFormat(@"CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    strSql.AppendFormat(@"CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                // ValidProduct is always 1 here, and TypeofTaxpayers defaults to 0 when the
                // account has none.
                strSql.Append(@"ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");
                // The GSTIN columns depend on the report type, and for B2B a row is valid when a
                // GSTIN is present. Report types other than B2B, IMP and the reverse-charge type
                // emit no GSTIN, ValidGSTIN or ValidTypeofTaxpayers columns at all.
                if (sBType == "B2B")
                {
                    // With bValidateGSTIN the GSTIN is read from the voucher header instead of the
                    // book account; the vState join and the GROUP BY switch to the header's fields
                    // in the same way.
                    if (bValidateGSTIN)
                    {
                        strSql.AppendFormat(@"ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        strSql.AppendFormat(@"ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                else if (sBType == "IMP")
                {
                    // For IMP, taxpayer types 8 and 14 are valid only with a GSTIN, and every
                    // other type is valid only without one.
                    strSql.AppendFormat(@"ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    // ValidTypeofTaxpayers fails only for types 8 or 14 that lack a GSTIN; all
                    // other types pass.
                    strSql.AppendFormat(@"CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    if (bValidateGSTIN)
                    {
                        // For the reverse-charge type the rule is inverted: the row is valid only
                        // when the GSTIN is blank.
                        strSql.AppendFormat(@"ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        strSql.AppendFormat(@"ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                if (bValidateGSTIN)
                {
                    // ValidateGSTIN records which source was used, and the vendor name then comes
                    // from the header's VendorName instead of the account name.
                    strSql.AppendFormat(@" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // PlaceofSupply is filled only when the header's GSTINState is set. A blank
                    // TIN is passed to fGST_GetPOS as 0, and iPlaceofSupply gives the raw TIN or
                    // 0.
                    strSql.AppendFormat(@" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    strSql.AppendFormat(@" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    // Uses the same state logic keyed on the header's PlaceofSupply, which is what
                    // the vState join uses when bValidateGSTIN is off.
                    strSql.AppendFormat(@" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                strSql.AppendFormat(@" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ValidInvValue is 1 when the line's absolute mAmount2 is above zero or the line
                // has a positive serial number; both columns are in the GROUP BY.
                strSql.AppendFormat(@" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // ReverseCharge is 'Y' for product category 4, the same value that ProdCategory
                // labels 'Reverse Charge'.
                strSql.AppendFormat(@" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // Checks whether the voucher type has an ITCEligible field. The result controls
                // both the ITCEligible column and the WHERE filter further down, whatever the
                // report type.
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sEMessage);
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (bITCEligibleFld)
                    {
                        // ITCEligible becomes a grouped column, so it is added to sColumnsGroupBy;
                        // without that the query would fail, because other columns of z use SUM.
                        strSql.AppendFormat(@"ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        // Other report types, or voucher types without the field, get a constant
                        // 0, so the result always has an ITCEligible column.
                        strSql.AppendFormat(@"0 ITCEligible,");
                    }
                }
                else
                {
                    strSql.AppendFormat(@"0 ITCEligible,");
                }

                strSql.AppendFormat(@"");
                // When transaction-currency reporting is on, amount columns are used as stored. In
                // the else branch each amount is multiplied by the line's exchange rate, which
                // defaults to 1 when the line has no currency row. The column shapes are otherwise
                // the same in both branches.
                if (objPref.bReportTransCurrency)
                {
                    // There are four shapes by mapped columns: IGST with at least one of CGST and
                    // SGST, IGST alone, CGST with SGST, or no tax mapping.
                    if ((!String.IsNullOrEmpty(strCgst) || !string.IsNullOrEmpty(strSgst)) && !string.IsNullOrEmpty(strIgst))
                    {
                        // Each rate column's amount partner is found by replacing "Input" with
                        // "Val" in its qualified name. The mapped rate column name must therefore
                        // contain "Input" for IGSTAmount, CGSTAmount and SGSTAmount to read a
                        // different column.
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + strIgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + strCgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + strSgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when it is positive, otherwise CGST + SGST.
                        // Example: CGST 9 and SGST 9 give Rate 18.
                        strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSgst + ",0) as decimal(20,2))) END as Rate,");
                        // ValidRate is 1 only when that rate exactly equals one of the listed
                        // values. For example 9 + 9 = 18.00 passes, while 9 + 8 = 17 fails.
                        strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCgst + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSgst + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            // Without a txval mapping, TaxableValue is derived as 100 / SUM(rate)
                            // × SUM(tax amount) within the group. Example: rate 18 and IGST amount
                            // 180 give 100 / 18 × 180, which is 1000 after rounding to two
                            // decimals. NULLIF turns a zero sum into null so nothing is divided by
                            // zero, and ISNULL then yields 0.
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // InvValue is the line's absolute mAmount2 when all rates are zero.
                            // Otherwise it is the absolute tax amount plus the derived taxable
                            // value. Example: 180 of IGST on a base of 1000 gives 1180.
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strIgst + ",0) + ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With txval mapped, the IGST case adds the txval amount column to the
                            // tax, while the CGST/SGST case still adds the base derived from the
                            // rates.
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strIgst + ",0) + ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        // Every non-aggregated expression in the SELECT must also be grouped,
                        // because TaxableValue and InvValue use SUM; sTaxGroupBy gathers them,
                        // each with a leading comma.
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIgst + ",0),ISNULL(" + strCgst + ",0),ISNULL(" + strSgst + ",0),ISNULL(" + strIgst.Replace("Input", "Val") + ",0),ISNULL(" + strCgst.Replace("Input", "Val") + ",0),ISNULL(" + strSgst.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIgst))
                    {
                        // IGST-only shape: the CGST and SGST columns are constant zeros, so the
                        // outer layers still find every column by name.
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + strIgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) Rate,");
                        strSql.AppendFormat(@"CASE WHEN (CAST(ISNULL(" + strIgst + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            strSql.AppendFormat(@"ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIgst + ",0),ISNULL(" + strIgst.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCgst) && !string.IsNullOrEmpty(strSgst))
                    {
                        // CGST/SGST shape: the IGST columns are zero, Rate is the plain sum of the
                        // two rates, and ValidRate compares that sum at two decimals.
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + strCgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + strSgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) Rate,");
                        strSql.AppendFormat(@"CASE WHEN ((CAST(ISNULL(" + strCgst + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSgst + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            strSql.AppendFormat(@"ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCgst + ",0),ISNULL(" + strSgst + ",0),ISNULL(" + strCgst.Replace("Input", "Val") + ",0),ISNULL(" + strSgst.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // With no tax mapping, every tax column, Rate and InvValue are zero,
                        // ValidRate is 0, and nothing tax-related is added to sTaxGroupBy.
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,");
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // Cess amount terms are collected in a list and summed into one Cess
                    // expression; only the csrt mapping also supplies a CessRate, which defaults
                    // to 0.
                    lLstCess = new List<string>();
                    if (!String.IsNullOrEmpty(strIntra))
                    {
                        lLstCess.Add("CAST(ISNULL(" + strIntra.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIntra + ",0) as decimal(20,2)) CessRate,");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIntra + ",0),ISNULL(" + strIntra.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!String.IsNullOrEmpty(strCesNonAdv))
                    {
                        lLstCess.Add("CAST(ISNULL(" + strCesNonAdv.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCesNonAdv.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(strInter))
                    {
                        lLstCess.Add("CAST(ISNULL(" + strInter.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strInter + ",0),ISNULL(" + strInter.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(strCessRate))
                    {
                        lLstCess.Add("CAST(ISNULL(" + strCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCessRate.Replace("Input", "Val") + ",0)";
                    }
                    // Example: with csrt and StateCes both mapped, Cess = (csrt amount + StateCes
                    // amount); with nothing mapped, Cess is a constant 0.
                    if (lLstCess.Count > 0)
                    {
                        cess = "(" + string.Join(" + ", lLstCess) + ")";
                        strSql.AppendFormat(@"{0} Cess,", cess);
                    }
                    else
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    // TaxableValue is the last item before the caller's columns, so it is written
                    // without a trailing comma; with txval mapped it reads the txval amount
                    // column.
                    if (!String.IsNullOrEmpty(strTxVal))
                    {
                        strSql.AppendFormat(@"CAST((ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ", iYearId);
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strTxVal.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCgst) && string.IsNullOrEmpty(strSgst) && string.IsNullOrEmpty(strIgst) && string.IsNullOrEmpty(strTxVal))
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // TaxableValue was already emitted in the tax block, so the comma left
                        // after Cess is removed. The caller's columns then attach with their own
                        // leading comma.
                        strSql.Length = strSql.Length - 1;
                    }
                    // The exchange rate is grouped in both branches; in the else branch it is read
                    // outside SUM inside the aggregated expressions.
                    sTaxGroupBy = sTaxGroupBy + ",mCurrency.fExchangeRate";
                }
                else
                {
                    if ((!String.IsNullOrEmpty(strCgst) || !string.IsNullOrEmpty(strSgst)) && !string.IsNullOrEmpty(strIgst))
                    {
                        // Same shape as above, but each tax amount is multiplied by the line's
                        // exchange rate, with ISNULL giving 1 when tCore_Data_FX has no row for
                        // the line. Example: exchange rate 2 and amount 90 give 180.
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSgst + ",0) as decimal(20,2))) END as Rate,");
                        strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + strCgst + ", 0) as decimal(20,5)) + CAST(ISNULL(" + strSgst + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            // The derived base multiplies each summed amount by the exchange rate
                            // before applying 100 / summed rate, so a rate of 2 doubles both
                            // TaxableValue and the tax in InvValue.
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strIgst + ",0) + ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strIgst + ",0) + ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + strIgst + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIgst + ",0),ISNULL(" + strCgst + ",0),ISNULL(" + strSgst + ",0),ISNULL(" + strIgst.Replace("Input", "Val") + ",0),ISNULL(" + strCgst.Replace("Input", "Val") + ",0),ISNULL(" + strSgst.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strIgst))
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIgst + ",0) as decimal(20,2)) Rate,");
                        strSql.AppendFormat(@"CASE WHEN (CAST(ISNULL(" + strIgst + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            strSql.AppendFormat(@"ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strIgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strIgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strSql.AppendFormat(@"CASE WHEN (ISNULL(" + strIgst + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strIgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIgst + ",0),ISNULL(" + strIgst.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(strCgst) && !string.IsNullOrEmpty(strSgst))
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strSgst.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strCgst + ",0) as decimal(20,2)) + CAST(ISNULL(" + strSgst + ",0) as decimal(20,2)) Rate,");
                        strSql.AppendFormat(@"CASE WHEN ((CAST(ISNULL(" + strCgst + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + strSgst + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (String.IsNullOrEmpty(strTxVal))
                        {
                            strSql.AppendFormat(@"ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strCgst + ") as decimal(20, 2)) + cast(SUM(" + strSgst + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strCgst.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strSgst.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            strSql.AppendFormat(@"CASE WHEN ((ISNULL(" + strCgst + ",0) + ISNULL(" + strSgst + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strCgst.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strSgst.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCgst + ",0),ISNULL(" + strSgst + ",0),ISNULL(" + strCgst.Replace("Input", "Val") + ",0),ISNULL(" + strSgst.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,");
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // Cess terms here are also converted with the exchange rate, and each term is
                    // cast separately before the terms are added.
                    lLstCess2 = new List<string>();
                    if (!String.IsNullOrEmpty(strIntra))
                    {
                        lLstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strIntra.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        strSql.AppendFormat(@"CAST(ISNULL(" + strIntra + ",0) as decimal(20,2)) CessRate,");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strIntra + ",0),ISNULL(" + strIntra.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!String.IsNullOrEmpty(strCesNonAdv))
                    {
                        lLstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCesNonAdv.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCesNonAdv.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(strInter))
                    {
                        lLstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strInter.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strInter + ",0),ISNULL(" + strInter.Replace("Input", "Val") + ",0)";
                    }
                    if (!String.IsNullOrEmpty(strCessRate))
                    {
                        lLstCess2.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strCessRate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strCessRate.Replace("Input", "Val") + ",0)";
                    }
                    if (lLstCess2.Count > 0)
                    {
                        cess = "(" + string.Join(" + ", lLstCess2) + ")";
                        strSql.AppendFormat(@"{0} Cess,", cess);
                    }
                    else
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    // TaxableValue from txval is converted by the exchange rate in the same way as
                    // the tax amounts.
                    if (!String.IsNullOrEmpty(strTxVal))
                    {
                        strSql.AppendFormat(@"CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ", iYearId);
                        sTaxGroupBy = sTaxGroupBy + ",ISNULL(" + strTxVal.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(strCgst) && string.IsNullOrEmpty(strSgst) && string.IsNullOrEmpty(strIgst) && string.IsNullOrEmpty(strTxVal))
                    {
                        strSql.AppendFormat(@"CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Removes the trailing comma here as well, in the same way as the
                        // transaction-currency branch.
                        strSql.Length = strSql.Length - 1;
                    }
                    sTaxGroupBy = sTaxGroupBy + ",mCurrency.fExchangeRate";
                }

                // Adds iShippingDetails as a constant column. The " ," prefix means sColumns now
                // starts with a comma that separates it from TaxableValue, even when the caller
                // passed it empty. A non-empty sColumns from the caller must itself start with a
                // comma for the same reason.
                sColumns = sColumns + " ," + iShippingDetails + " iShippingDetails";

                // The row's State comes from one of three places: a separate shipping-address
                // master (mode 1 with a master set), the voucher header's StateName (mode 2), or
                // the book account's GST state otherwise. Each choice adds its join to
                // sTblJoinQry, the State and iState columns to sColumns, and the keys to
                // sColumnsGroupBy.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sTableName = string.Empty;
                    bool bIsShipToSeparateMapped = false;
                    // Looks up the tag data for the shipping-address master. Only a non-empty
                    // TableName on the first entry counts as mapped; otherwise mode 1 falls back
                    // to the account's state.
                    List<TagDetails> lstTD = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sEMessage);
                    if (lstTD != null)
                    {
                        if (lstTD.Count() > 0)
                        {
                            sTableName = lstTD[0].TableName;
                            if (!string.IsNullOrEmpty(sTableName))
                            {
                                bIsShipToSeparateMapped = true;
                            }
                        }
                    }
                    if (bIsShipToSeparateMapped)
                    {
                        // Joins the body's tag row, then the view named "v" + TableName on the
                        // iTag column numbered by the master id, then the state master by the
                        // address's StateName.
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN tCore_Data_Tags_" + iYearId + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN v" + sTableName + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster;
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        // State runs the state TIN through fGST_GetPOS, with a blank TIN treated
                        // as 0, and is empty when the address has no state; iState gives the TIN
                        // or 0.
                        sColumns = sColumns + " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy = sColumnsGroupBy + " ,shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        // Mode 1 without a mapped master falls back to the book account's
                        // GSTStateName, the same as the default case.
                        sTblJoinQry = sTblJoinQry + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns = sColumns + " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy = sColumnsGroupBy + " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    // Mode 2 takes the state from the voucher header's StateName, so it depends on
                    // the theader join.
                    sTblJoinQry = sTblJoinQry + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    sColumns = sColumns + " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy = sColumnsGroupBy + " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    // Any other mode uses the book account's GST state.
                    sTblJoinQry = sTblJoinQry + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    sColumns = sColumns + " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy = sColumnsGroupBy + " ,bookac.GSTStateName,vAcctState.TIN";
                }

                strSql.AppendFormat(@" ");
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    // sColumns is inserted as given, followed by the comma that precedes
                    // ProdCategory.
                    strSql.AppendFormat(@"" + sColumns + ",");
                }
                else
                {
                    strSql.AppendFormat(@",");
                }
                // ProdCategory labels the product category; a null or 0 category is 'Normal', and
                // unlisted values become an empty string.
                strSql.AppendFormat(@"CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // When HSN-based item type is enabled, an HSN/SAC code starting with '99'
                // (CHARINDEX returns 1) marks a service; otherwise iProductType 1 does.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    strSql.AppendFormat(@" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    strSql.AppendFormat(@" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }

                // bReportUOM chooses the base-unit quantity and default base unit instead of the
                // transaction unit; the GROUP BY switches to the same columns.
                if (bReportUOM)
                {
                    strSql.AppendFormat(@"dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    // B2C negates the stored quantity, so its sign flips; other types use the
                    // absolute value.
                    if (sBType == "B2C")
                    {
                        strSql.AppendFormat(@"ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strSql.AppendFormat(@"ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    strSql.AppendFormat(@"dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (sBType == "B2C")
                    {
                        strSql.AppendFormat(@"ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        strSql.AppendFormat(@"ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // HSN, product name and code default to empty strings, and Gross is the absolute
                // mGross cast to two decimals.
                strSql.AppendFormat(@" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // TypeofPurchase maps 0 to 5 to labels and anything else to the Section 17(5)
                // label; only values 3, 4 and 5 survive the WHERE filter below.
                strSql.AppendFormat(@"CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // iStatus is always 1, and this is the last SELECT item of z, so no comma follows.
                strSql.Append(@"'Inward Supply' NatureofDocument,1 iStatus");
                strSql.AppendFormat(@" ");
                // FROM clause of z: the header, data lines and voucher master are inner-joined, so
                // lines without a voucher master row are dropped.
                strSql.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strSql.AppendFormat(@" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body field tables are named by voucher type and year, e.g.
                // voucher type 5 and year 7 give tCore_HeaderData5_7. LEFT JOIN keeps lines that
                // have no such row.
                strSql.AppendFormat(@" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                strSql.AppendFormat(@" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // With bSubLedger the book account comes from the sub-ledger master through the
                // body tag column numbered by eTagCategory.Ledger; otherwise it is the line's
                // iBookNo account. Both are aliased bookac, so the rest of the query is unchanged.
                if (bSubLedger)
                {
                    strSql.AppendFormat(@" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strSql.AppendFormat(@" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, (int)eTagCategory.Ledger);
                }
                else
                {
                    strSql.AppendFormat(@" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                strSql.AppendFormat(@" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                // vState joins on GSTINState or PlaceofSupply, matching the PlaceofSupply column
                // chosen earlier.
                if (bValidateGSTIN)
                {
                    strSql.AppendFormat(@" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState", iYearId);
                }
                else
                {
                    strSql.AppendFormat(@" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply", iYearId);
                }
                // The joins built for the State column go in here, after the joins that define
                // tbody and bookac, because they refer to those aliases.
                strSql.AppendFormat(@" {0} ", sTblJoinQry);
                // Inner join to the inventory line, so only lines with an inventory row are
                // reported.
                strSql.AppendFormat(@" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSql.AppendFormat(@" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSql.AppendFormat(@" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // This is the per-line exchange-rate row; a missing row leaves fExchangeRate null,
                // which ISNULL(..., 1) handles in the home-currency branch.
                strSql.AppendFormat(@" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSql.AppendFormat(@" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                strSql.AppendFormat(@" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // Each line's reference rows are joined here; a line with several references
                // yields several rows before grouping.
                strSql.AppendFormat(@" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sSEDate is inserted as the first WHERE predicate as given, so it must be a
                // complete condition.
                strSql.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Keeps lines with no reference row or a reference of type 0; references of other
                // types are read separately in b.
                strSql.Append(@" AND (ISNULL(refrn.iRefType,0) = 0)");
                // Keeps only purchases older than 180 days at the month end; an invoice exactly
                // 180 days before is excluded because the test is strictly greater.
                if (iMonthEndDate > 0)
                    strSql.AppendFormat(@" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                // Keeps TypeofPurchase 3, 4 and 5 only; a null value counts as 0 and is dropped.
                strSql.Append(@" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                // When the voucher type has the ITCEligible field, headers flagged 1 or 2 are
                // excluded; a null value counts as 0 and stays.
                if (bITCEligibleFld)
                    strSql.Append(@" AND (ISNULL(theader.ITCEligible, 0) NOT IN (1,2))");
                // Only authorised, current-version, non-suspended vouchers are counted; the same
                // filter is repeated in t, y and b.
                strSql.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows whose purchase account, product or book account has a non-zero iTreeId are
                // excluded; a missing joined row counts as 0 and stays.
                strSql.AppendFormat(@" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)", iYearId);
                // sCustFilterQry follows after a space and sCondition with no separator, so each
                // must begin with its own AND.
                strSql.AppendFormat(@" " + sCustFilterQry);
                strSql.AppendFormat(@"" + sCondition + "");

                // GROUP BY must list every non-aggregated column of z. The fixed list is followed
                // by the UOM and GSTIN variants, then sTaxGroupBy and sColumnsGroupBy, which were
                // built alongside the matching SELECT pieces.
                strSql.AppendFormat(@" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,",iYearId);
                strSql.AppendFormat(@"bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,", iYearId);
                strSql.AppendFormat(@"vAcct.sName,bookac.sCode,vAcct.sCode,tbody.TypeofPurchase,", iYearId);
                if (bReportUOM)
                {
                    strSql.AppendFormat(@"tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    strSql.AppendFormat(@"tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                if (bValidateGSTIN)
                {
                    strSql.AppendFormat(@"theader.GSTIN,theader.GSTINState,theader.VendorName,bookac.GSTIN,", iYearId);
                }
                else
                {
                    strSql.AppendFormat(@"bookac.GSTIN,theader.PlaceofSupply,bookac.sName,", iYearId);
                }
                strSql.AppendFormat(@"vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // sTaxGroupBy always ends with the exchange-rate entry, so it is never empty; a
                // comma is added only when it does not already start with one.
                strSql.AppendFormat(sTaxGroupBy.Trim().StartsWith(",") ? sTaxGroupBy : "," + sTaxGroupBy);
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    strSql.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }

                // Derived table t gives, per header and positive reference id, the summed absolute
                // reference amount; it is inner-joined to z by header only.
                strSql.AppendFormat(@" )z JOIN (");
                strSql.AppendFormat(@" SELECT tCore_Header_{0}.iHeaderId,refrn.iRef PurRef, ISNULL(SUM(ABS(refrn.mAmount)), 0) PurRefAmount", iYearId);
                strSql.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId =tCore_Header_{0}.iHeaderId", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSql.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Only positive reference ids count, and the same 180-day filter applies, so t
                // covers the same headers as z.
                strSql.Append(@" AND (ISNULL(refrn.iRef, 0) > 0)");
                if (iMonthEndDate > 0)
                    strSql.AppendFormat(@" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                strSql.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                strSql.AppendFormat(@" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef ", iYearId);
                strSql.Append(@")t ON t.iHeaderId = z.iHeaderId");
                // Derived table y lists each header's type-0 reference ids and supplies
                // AdjustedRef when the line has none. Because it is an inner join, headers without
                // such a reference are dropped, and a header with several of them repeats its
                // rows.
                strSql.AppendFormat(@")x JOIN (");
                strSql.AppendFormat(@" select tCore_Header_{0}.iHeaderId,tCore_Refrn_{0}.iRef PurRef", iYearId);
                strSql.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId =tCore_Header_{0}.iHeaderId", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSql.AppendFormat(@" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                strSql.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                strSql.AppendFormat(@" AND (ISNULL(tCore_Refrn_{0}.iRefType,0) = 0)", iYearId);
                strSql.Append(@")y on y.iHeaderId = x.iHeaderId");
                // Derived table b sums, per reference id, the absolute amounts of references with
                // iRefType above 1 on vouchers dated up to iMonthEndDate, giving PmtAmount. It is
                // not limited by sSEDate or voucher type, so any voucher type in the year's tables
                // counts. Example: payments of 300 and 290 against one reference give 590.
                strSql.Append(@")a LEFT JOIN (");
                strSql.AppendFormat(@" select tCore_Refrn_{0}.iRef AdjustedRef,ISNULL(SUM(ABS(tCore_Refrn_{0}.mAmount)), 0) PmtAmount", iYearId);
                strSql.AppendFormat(@" FROM tCore_Header_{0}", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strSql.AppendFormat(@" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The date bound compares raw integer dates, so iMonthEndDate must be in the same
                // form as iDate.
                strSql.AppendFormat(@" WHERE (tCore_Refrn_{0}.iRefType > 1) AND tCore_Header_{0}.iDate <= {1}", iYearId, iMonthEndDate);
                strSql.AppendFormat(@" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                strSql.AppendFormat(@" GROUP BY tCore_Refrn_{0}.iRef", iYearId);
                strSql.Append(@")b on a.AdjustedRef = b.AdjustedRef");
                // Closes layer c, which the outer SELECT at the top of the builder reads from.
                strSql.Append(@")c");

                string sQry = strSql.ToString();
                string sResult = string.Empty;
                // Wraps the query so rows are numbered by InvNo ascending as SNo; rows that share
                // an InvNo have no fixed order among themselves.
                sResult = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                sResult += sQry;
                sResult += " )t";
                
                // Runs the finished text through GetBulkData for the company; a null result is
                // treated as a failure.
                DataSet objDSR3BLS40 = objBLReg.GetBulkData(sResult, ref sEMessage, iCompId);
                if (objDSR3BLS40 != null)
                {
                    // A returned dataset with no tables leaves objDT as the empty table created at
                    // the start.
                    if (objDSR3BLS40.Tables.Count > 0)
                    {
                        objDT = objDSR3BLS40.Tables[0];
                    }
                }
                else
                {
                    // On a null dataset, the helper's error is logged with a timestamp, copied to
                    // strError, and null is returned.
                    FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + sEMessage);
                    strError = sEMessage;
                    return null;
                }
                return objDT;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged the same way and
                // returned as null with its message in strError, so callers must check for null.
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}

/*
 * Builds and runs one SQL query that reads the tax rates and amounts of a single voucher's lines,
 * and returns one ClsNotesTaxRates per line. The caller's rate-column string only gates the work.
 * The SQL column names come from the GST field mapping stored for the voucher type, and C# string
 * building picks which rate, amount, taxable and invoice expressions go into the select list. Two
 * lookups run before the main query: a rejection check on the voucher type, and a probe for a
 * place-of-supply column. The main query falls back to the previous year's tables when the current
 * year has no rows. The rows are then copied into the list, and the first entry's invoice value is
 * replaced by a total summed over all rows plus footer adjustments.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// sRatesColumnNames is a '^'-separated list of "key,column" pairs. Every return path
        /// yields the same non-null list, which is empty on each early exit. sErrMsg carries the
        /// reason for an empty result; on an exception it carries the exception message and the
        /// list holds whatever rows were already added.
        /// </summary>
        public List<ClsNotesTaxRates> GetBillwiseAdjVoucherData(int iCompId, int iVType, string sVNo, string sRatesColumnNames, ref string sErrMsg)
        {
            List<ClsNotesTaxRates> lstRates = new List<ClsNotesTaxRates>();
            int iYearId = GetiYearID.iYearID;
            string sDataErr = string.Empty;
            string sRegErr = string.Empty;
            int iPlaceOfSupply = 0;
            int iBusinessType = 0;
            // Inserted verbatim as a SQL IN list. A row's ValidRate is 1 only when its effective
            // rate, after the casts below, equals one of these values: CGST 9 + SGST 9 gives 18.00
            // and yields 1, while 9 + 8 gives 17.00 and yields 0.
            const string sValidRates = "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)";

            // Turns a mapping into a column reference. The year is appended to the table name, and
            // the two screen-data table prefixes are swapped for the aliases used in the FROM
            // clause. With sTableName "tCore_IndtaBodyScreenData_", year 5 and column "CGSTInput",
            // "tCore_IndtaBodyScreenData_5.CGSTInput" becomes "TBD.CGSTInput". A null mapping or
            // empty column gives "", which the branches below treat as not mapped.
            string GetColumn(GSTFieldsMapping objField)
            {
                if (objField == null || string.IsNullOrEmpty(objField.sColumn))
                    return string.Empty;
                string sColumn = objField.sTableName + iYearId.ToString() + "." + objField.sColumn;
                return sColumn.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "TBD").Replace("tCore_IndtaFooterScreenData_" + iYearId.ToString(), "TFT");
            }

            // Only iHBSFM values 3 and 4 let round-off, other charges, discount and the extra cess
            // fields into the query. Of these, only 4 sets the bFooter flags that change how
            // totals are combined.
            bool IsFooterField(GSTFieldsMapping objField)
            {
                return objField != null && (objField.iHBSFM == 3 || objField.iHBSFM == 4);
            }

            try
            {
                string sRateColumns = string.Empty;
                // An entry keyed CGSTInp starts the string afresh, and the other three keys append
                // to it. "CGSTInp,ColA^IGSTInp,ColB" gives "TBD.ColA  CGST,TBD.ColB  IGST". The
                // string is replaced by the built select list further down, so here only whether
                // it ends up empty matters. An entry with a known key but no comma throws, which
                // ends in the catch block.
                string[] arrRates = sRatesColumnNames.Split(new char[] { '^' });
                for (int iIndex = 0; iIndex < arrRates.Length; iIndex++)
                {
                    string[] arrRate = arrRates[iIndex].Split(new char[] { ',' });
                    if (arrRate[0].Trim() == "CGSTInp")
                        sRateColumns = "TBD." + arrRate[1].Trim() + "  CGST";
                    if (arrRate[0].Trim() == "SGSTInp")
                        sRateColumns = sRateColumns + ",TBD." + arrRate[1].Trim() + "  SGST";
                    if (arrRate[0].Trim() == "IGSTInp")
                        sRateColumns = sRateColumns + ",TBD." + arrRate[1].Trim() + "  IGST";
                    if (arrRate[0].Trim() == "CessInp")
                        sRateColumns = sRateColumns + ",TBD." + arrRate[1].Trim() + "  Cess";
                }

                // None of the four input keys was found, so the voucher type counts as unmapped
                // and the query is not attempted.
                if (sRateColumns == "")
                {
                    sErrMsg = "Vouchertype (i.e " + iVType.ToString() + ") is does not mapped in preferences level.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetBillwiseAdjVoucherData : Vouchertype (i.e " + iVType.ToString() + ") is does not mapped in preferences level. ");
                    return lstRates;
                }

                StringBuilder sbColumns = new StringBuilder();
                string sCGSTCol = string.Empty;
                string sSGSTCol = string.Empty;
                string sIGSTCol = string.Empty;
                string sCessCol = string.Empty;
                string sTaxableCol = string.Empty;
                string sRoundOffCol = string.Empty;
                string sOtherChargesCol = string.Empty;
                string sDiscountCol = string.Empty;
                string sCessNonAdvCol = string.Empty;
                string sStateCessCol = string.Empty;
                string sStateCessNonAdvCol = string.Empty;
                bool bFooterRoundOff = false;
                bool bFooterOthChg = false;
                bool bFooterDiscount = false;
                sErrMsg = string.Empty;

                // If no mapping comes back, every column string stays empty and the query falls
                // into the all-zero branch below.
                List<GSTFieldsMapping> lstMapping = GetVoucherMappingDatabyVtBt(iCompId, iVType, "", iYearId, ref sErrMsg);
                if (lstMapping != null && lstMapping.Count > 0)
                {
                    List<string> lstFields = new List<string>() { "crt", "camt", "srt", "samt", "irt", "iamt", "csrt", "csamt", "txval", "roundoff", "OtherCharges", "Discount", "CesNonAdVal", "StateCes", "StateCesNonAdvlAmt" };
                    // Keeps only rows whose parameter name exactly matches one of the listed
                    // names. FindField returns the first match, so if a name is repeated the first
                    // row wins.
                    lstMapping = lstMapping.Where(y => lstFields.Any(x => x == y.sParameterName)).ToList();
                    lstMapping.ForEach(x => x.sParameterName = x.sParameterName.Trim());

                    GSTFieldsMapping FindField(string sName)
                    {
                        return lstMapping.FirstOrDefault(x => x.sParameterName == sName);
                    }

                    // Rate columns are taken from the mapping whatever iHBSFM is. Round-off, other
                    // charges, discount and the extra cess columns below are taken only when
                    // IsFooterField holds.
                    sCGSTCol = GetColumn(FindField("crt"));
                    sSGSTCol = GetColumn(FindField("srt"));
                    sIGSTCol = GetColumn(FindField("irt"));
                    sCessCol = GetColumn(FindField("csrt"));
                    sTaxableCol = GetColumn(FindField("txval"));

                    GSTFieldsMapping objRoundOff = FindField("roundoff");
                    if (IsFooterField(objRoundOff))
                    {
                        sRoundOffCol = GetColumn(objRoundOff);
                        bFooterRoundOff = objRoundOff.iHBSFM == 4;
                    }

                    GSTFieldsMapping objOtherCharges = FindField("OtherCharges");
                    if (IsFooterField(objOtherCharges))
                    {
                        sOtherChargesCol = GetColumn(objOtherCharges);
                        bFooterOthChg = objOtherCharges.iHBSFM == 4;
                    }

                    GSTFieldsMapping objDiscount = FindField("Discount");
                    if (IsFooterField(objDiscount))
                    {
                        sDiscountCol = GetColumn(objDiscount);
                        bFooterDiscount = objDiscount.iHBSFM == 4;
                    }

                    GSTFieldsMapping objCessNonAdv = FindField("CesNonAdVal");
                    if (IsFooterField(objCessNonAdv))
                        sCessNonAdvCol = GetColumn(objCessNonAdv);

                    GSTFieldsMapping objStateCess = FindField("StateCes");
                    if (IsFooterField(objStateCess))
                        sStateCessCol = GetColumn(objStateCess);

                    GSTFieldsMapping objStateCessNonAdv = FindField("StateCesNonAdvlAmt");
                    if (IsFooterField(objStateCessNonAdv))
                        sStateCessNonAdvCol = GetColumn(objStateCessNonAdv);
                }

                // Each amount column is derived from its rate column by replacing "Input" with
                // "Val", so "TBD.CGSTInput" pairs with "TBD.CGSTVal". Amounts are multiplied by
                // mCurrency.fExchangeRate, which is 1 when the line has no FX row.
                string sCGSTVal = sCGSTCol.Replace("Input", "Val");
                string sSGSTVal = sSGSTCol.Replace("Input", "Val");
                string sIGSTVal = sIGSTCol.Replace("Input", "Val");
                string sTaxableVal = sTaxableCol.Replace("Input", "Val");

                // This is the branch where IGST and at least one of CGST or SGST are mapped, so
                // all three rate and amount pairs are selected. A line is then treated as IGST
                // when its IGST rate is positive, and as CGST plus SGST otherwise.
                if ((!string.IsNullOrEmpty(sCGSTCol) || !string.IsNullOrEmpty(sSGSTCol)) && !string.IsNullOrEmpty(sIGSTCol))
                {
                    sbColumns.Append("CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCol + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCol + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTAmount,");
                    sbColumns.Append("CASE WHEN (ISNULL(" + sIGSTCol + ",0) > 0) THEN CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCGSTCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCol + ",0) as decimal(10,3))) END as Rate,");
                    // ValidRate checks the IGST rate when it is positive, and otherwise checks the
                    // sum of CGST and SGST at five decimals, against sValidRates.
                    sbColumns.Append("CASE WHEN (ISNULL(" + sIGSTCol + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN " + sValidRates + ") THEN 1 ELSE 0 END) END as ValidRate,");
                    if (string.IsNullOrEmpty(sTaxableCol))
                    {
                        // With no taxable column, the taxable value is worked back from the tax:
                        // 100 / rate * tax amount. NULLIF turns a zero rate or zero amount into
                        // NULL, so there is no division by zero, and ISNULL then yields 0. An IGST
                        // rate of 18 with an IGST amount of 90 gives 100 / 18 * 90 = 500.
                        sbColumns.Append("CASE WHEN (ISNULL(" + sIGSTCol + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCol + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                        // InvValue is the tax amount plus the derived taxable value; continuing
                        // the example, 90 + 500 = 590. When all three rates are zero, the line
                        // amount negated (d.mAmount2 * -1) is used instead.
                        sbColumns.Append("CASE WHEN ((ISNULL(" + sIGSTCol + ",0) + ISNULL(" + sCGSTCol + ",0) + ISNULL(" + sSGSTCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) *  SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCol + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,");
                    }
                    else
                    {
                        // With a taxable column, InvValue adds the converted taxable amount to the
                        // tax amount, so nothing has to be derived from the rate.
                        sbColumns.Append("CASE WHEN ((ISNULL(" + sIGSTCol + ",0) + ISNULL(" + sCGSTCol + ",0) + ISNULL(" + sSGSTCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTCol + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableVal + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableVal + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,");
                    }
                }
                else if (!string.IsNullOrEmpty(sIGSTCol))
                {
                    // Only IGST is mapped. The CGST and SGST columns are filled with zero literals
                    // so that every branch yields the same column names for the row loop.
                    sbColumns.Append("CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    sbColumns.Append("CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) Rate,");
                    sbColumns.Append("CASE WHEN (CAST(ISNULL(" + sIGSTCol + ",0) as decimal(20,2)) IN " + sValidRates + ") THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(sTaxableCol))
                    {
                        sbColumns.Append("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                        sbColumns.Append("CASE WHEN (ISNULL(" + sIGSTCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sIGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTVal + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,");
                    }
                    else
                    {
                        sbColumns.Append("CASE WHEN (ISNULL(" + sIGSTCol + ",0) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableVal + ", 0) as decimal(20, 2)) ,0) END as InvValue,");
                    }
                }
                else if (!string.IsNullOrEmpty(sCGSTCol) && !string.IsNullOrEmpty(sSGSTCol))
                {
                    // Only CGST and SGST are mapped. Rate is their sum, and the IGST columns are
                    // zero literals.
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCGSTCol + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSGSTCol + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal + ",0) as decimal(20,2)) SGSTAmount,");
                    sbColumns.Append("CAST(ISNULL(" + sCGSTCol + ",0) as decimal(10,3)) + CAST(ISNULL(" + sSGSTCol + ",0) as decimal(10,3)) Rate,");
                    sbColumns.Append("CASE WHEN (CAST((CAST(ISNULL(" + sCGSTCol + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSGSTCol + ", 0) as decimal(20,5))) as decimal(20,5)) IN " + sValidRates + ") THEN 1 ELSE 0 END as ValidRate,");
                    if (string.IsNullOrEmpty(sTaxableCol))
                    {
                        sbColumns.Append("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCol + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                        sbColumns.Append("CASE WHEN ((ISNULL(" + sCGSTCol + ",0) + ISNULL(" + sSGSTCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTVal + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sCGSTCol + ") as decimal(20, 2)) + cast(SUM(" + sSGSTCol + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTVal + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTVal + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,");
                    }
                    else
                    {
                        sbColumns.Append("CASE WHEN ((ISNULL(" + sCGSTCol + ",0) + ISNULL(" + sSGSTCol + ",0)) = 0) THEN CAST(ISNULL(d.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sCGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sSGSTVal + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sTaxableVal + ", 0) as decimal(20, 2)) ,0) END as InvValue,");
                    }
                }
                else
                {
                    // Any other combination, such as CGST mapped without SGST or IGST, selects
                    // zeros for every rate and amount. In that case TaxableValue may be left out
                    // of the select list, and the Contains checks in the row loop allow for this.
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                }

                // TaxableValue from a mapped column is added here, after the branches. Without
                // such a column it was either derived inside a branch or set to zero just below
                // when no rate column exists.
                if (!string.IsNullOrEmpty(sTaxableCol))
                {
                    sbColumns.Append("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableVal + ", 0) as decimal(20, 2)) TaxableValue,");
                }
                else if (string.IsNullOrEmpty(sCGSTCol) && string.IsNullOrEmpty(sSGSTCol) && string.IsNullOrEmpty(sIGSTCol))
                {
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                }

                // The bFooterRoundOff column passes the flag through to the row loop, which then
                // adds the round-off once rather than once per line.
                if (bFooterRoundOff)
                {
                    if (!string.IsNullOrEmpty(sRoundOffCol))
                        sbColumns.Append("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffCol.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                    else
                        sbColumns.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                    sbColumns.Append("1 bFooterRoundOff,");
                }
                else
                {
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                    sbColumns.Append("0 bFooterRoundOff,");
                }

                // Other charges are selected whenever the mapping was taken in (iHBSFM 3 or 4).
                // The flag column records only whether iHBSFM was 4.
                if (!string.IsNullOrEmpty(sOtherChargesCol))
                    sbColumns.Append("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChargesCol.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                else
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");

                sbColumns.Append(bFooterOthChg ? "1 bFooterOthChg," : "0 bFooterOthChg,");

                // The discount amount is selected only when the footer flag is set and is zero
                // otherwise. As a result, the final total subtracts a discount only in that case.
                if (!string.IsNullOrWhiteSpace(sDiscountCol) & bFooterDiscount)
                    sbColumns.Append("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountCol.Replace("Input", "Val") + ",0) as decimal(20,2)) Discount,");
                else
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");

                sbColumns.Append(bFooterDiscount ? "1 bFooterDiscount," : "0 bFooterDiscount,");

                // Cess is the rate from the csrt column. CessAmount sums the converted amounts of
                // up to four cess columns, for example "(a + b) CessAmount" when two are mapped,
                // and is zero when none is.
                List<string> lstCessAmounts = new List<string>();
                if (!string.IsNullOrEmpty(sCessCol))
                {
                    lstCessAmounts.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                    sbColumns.Append("CAST(ISNULL(" + sCessCol + ",0) as decimal(20,2)) Cess,");
                }
                else
                {
                    sbColumns.Append("CAST(ISNULL(0, 0) as decimal(20,2)) Cess,");
                }
                if (!string.IsNullOrEmpty(sCessNonAdvCol))
                    lstCessAmounts.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessNonAdvCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                if (!string.IsNullOrEmpty(sStateCessCol))
                    lstCessAmounts.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                if (!string.IsNullOrEmpty(sStateCessNonAdvCol))
                    lstCessAmounts.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCessNonAdvCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");

                if (lstCessAmounts.Count > 0)
                    sbColumns.Append("(" + string.Join(" + ", lstCessAmounts) + ") CessAmount");
                else
                    sbColumns.Append("CAST(ISNULL(0,0) as decimal(20,2)) CessAmount");

                // The select list now starts with the IGST cast and ends with CessAmount, and it
                // is inserted as {3} right after "ua.BusinessTypes," in the main query.
                sRateColumns = sbColumns.ToString();

                string sVoucherName = string.Empty;
                // Looks up a voucher name for this exact type among types whose high byte, after
                // masking with 0xff00, is in the listed set. A name coming back means the type is
                // rejected for billwise adjustment, and no data query runs.
                string sVoucherSql = "select sName from cCOre_Vouchers_" + GetiYearID.iYearID.ToString() + " where (iVoucherType&0xff00) in (4608,4864,4096,3840) and  iVoucherType = " + iVType.ToString();
                DataSet dsVoucher = objBLReg.GetData(sVoucherSql, ref sRegErr, iCompId);
                if (dsVoucher != null && dsVoucher.Tables[0].Rows.Count > 0)
                {
                    sVoucherName = Convert.ToString(dsVoucher.Tables[0].Rows[0]["sName"]);
                }
                if (sVoucherName != "")
                {
                    sErrMsg = sVoucherName + " is wrong, Please choose the right voucher for billwise adjustment.";
                    SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " GetBillwiseAdjVoucherData : " + sVoucherName + " is wrong, Please choose the right voucher for billwise adjustment.");
                    return lstRates;
                }

                // Strips a leading comma if present so that the list does not produce ",," after
                // "BusinessTypes,".
                sRateColumns = sRateColumns.StartsWith(",") ? sRateColumns.Remove(0, 1) : sRateColumns;
                // Doubling single quotes keeps the voucher number inside its quoted SQL literal:
                // "A'1" becomes "A''1". A null number becomes an empty string.
                string sVoucherNo = (sVNo ?? string.Empty).Replace("'", "''");

                // The SUM aggregates in the select list need every plain column grouped; d.iBodyId
                // keeps one row per voucher line.
                string sGroupBy = " GROUP BY d.iBodyId,d.iBookNo,h.sVoucherNo,h.iDate,d.mAmount2,ua.BusinessTypes,mCurrency.fExchangeRate" + string.Concat(new[] { sIGSTCol, sIGSTVal, sCGSTCol, sCGSTVal, sSGSTCol, sSGSTVal, sTaxableVal, sCessCol, sCessCol.Replace("Input", "Val"), sCessNonAdvCol.Replace("Input", "Val"), sStateCessCol.Replace("Input", "Val"), sStateCessNonAdvCol.Replace("Input", "Val"), bFooterRoundOff ? sRoundOffCol.Replace("Input", "Val") : "", sOtherChargesCol.Replace("Input", "Val"), bFooterDiscount ? sDiscountCol.Replace("Input", "Val") : "" }.Where(x => x != "").Distinct().Select(x => "," + x));

                // Checks whether the per-type header data table for the current year has a column
                // whose name contains PlaceofSupply. Only if it does is that table joined and its
                // column selected and grouped.
                string sPosSql = "SELECT 1 as POS FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%PlaceofSupply%' and  TABLE_NAME = 'tCore_HeaderData" + iVType.ToString() + "_" + GetiYearID.iYearID.ToString() + "'";
                DataSet dsPos = objBLReg.GetData(sPosSql, ref sRegErr, iCompId);
                bool bPlaceOfSupply = false;
                string sSql = string.Empty;
                // A null result from the column probe is treated as a query failure, and its error
                // text is returned.
                if (dsPos != null)
                {
                    if (dsPos.Tables[0].Rows.Count > 0)
                    {
                        bPlaceOfSupply = true;
                        // TFT is left-joined on the header id, so every line row of the voucher
                        // carries the same footer values. The final total depends on this when it
                        // adds footer round-off and other charges only once.
                        sSql = string.Format("select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue,THD.PlaceofSupply,ua.BusinessTypes,{3} from tCore_Header_{0} h Inner Join tCore_Data_{0} d on h.iHeaderId = d.iHeaderId Inner Join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId left Join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId Inner Join vmCore_Account a on a.iMasterId = d.iBookNo Inner Join tCore_Indta_{0} ti on ti.iBodyId = d.iBodyId Inner Join tCore_HeaderData{1}_{0} THD on THD.iHeaderId= h.iHeaderId left Join muCore_Account_GST ua on ua.iMasterId = a.iMasterId left Join tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId where iVoucherType = {1} and sVoucherNo = '{2}' and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1", iYearId, iVType, sVoucherNo, sRateColumns) + sGroupBy + ",THD.PlaceofSupply";
                    }
                    else
                    {
                        // Without the column, the query selects PlaceofSupply as the constant 0,
                        // so the row loop can still read it by name.
                        sSql = string.Format("select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue,0 as PlaceofSupply,ua.BusinessTypes,{3} from tCore_Header_{0} h Inner Join tCore_Data_{0} d on h.iHeaderId = d.iHeaderId Inner Join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId left Join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId Inner Join vmCore_Account a on a.iMasterId = d.iBookNo Inner Join tCore_Indta_{0} ti on ti.iBodyId = d.iBodyId left Join muCore_Account_GST ua on ua.iMasterId = a.iMasterId left Join tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId where iVoucherType = {1} and sVoucherNo = '{2}' and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1", iYearId, iVType, sVoucherNo, sRateColumns) + sGroupBy;
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetBillwiseAdjVoucherData : Place of Supply filed is not defined in adjustment voucher.");
                    }
                }
                else
                {
                    sErrMsg = sRegErr;
                    return lstRates;
                }

                DataSet dsData = objBLReg.GetData(sSql, ref sDataErr, iCompId);
                if (dsData == null)
                {
                    sErrMsg = "Adjustment voucher values are not available.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetBillwiseAdjVoucherData : GetData - " + sDataErr);
                    return lstRates;
                }

                // No rows in the current year means the voucher may be in the previous year, so
                // the query is rebuilt with iYearId - 1 in the table names. Columns on the two
                // screen-data tables are referenced only through the TBD and TFT aliases, so the
                // same select list and GROUP BY fit the older tables. The place-of-supply join
                // follows the flag probed on the current year's table.
                if (dsData.Tables[0].Rows.Count == 0 && GetiYearID.iYearID > 0)
                {
                    sSql = string.Format("select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue" + (bPlaceOfSupply ? ",THD.PlaceofSupply" : ",0 as PlaceofSupply") + ",ua.BusinessTypes,{3} from tCore_Header_{0} h Inner Join tCore_Data_{0} d on h.iHeaderId = d.iHeaderId Inner Join tCore_IndtaBodyScreenData_{0} TBD on TBD.iBodyId = d.iBodyId left Join tCore_IndtaFooterScreenData_{0} TFT on TFT.iHeaderId = h.iHeaderId Inner Join vmCore_Account a on a.iMasterId = d.iBookNo Inner Join tCore_Indta_{0} ti on ti.iBodyId = d.iBodyId " + (bPlaceOfSupply ? " Inner Join tCore_HeaderData{1}_{0} THD on THD.iHeaderId = h.iHeaderId " : "") + "left Join muCore_Account_GST ua on ua.iMasterId = a.iMasterId left Join tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = d.iBodyId where iVoucherType = {1} and sVoucherNo = '{2}' and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1", iYearId - 1, iVType, sVoucherNo, sRateColumns) + sGroupBy + (bPlaceOfSupply ? ",THD.PlaceofSupply" : "");
                    dsData = objBLReg.GetData(sSql, ref sDataErr, iCompId);
                    if (dsData == null)
                    {
                        sErrMsg = sRegErr;
                        return lstRates;
                    }
                }

                DataTable dtData = dsData.Tables[0];
                string[] arrAmountColumns = new string[] { "CGSTAmount", "SGSTAmount", "IGSTAmount", "CessAmount", "TaxableValue" };
                decimal dTotal = default(decimal);
                // Each row becomes one entry. dTotal runs across all rows rather than being reset
                // for each row.
                for (int iRow = 0; iRow < dtData.Rows.Count; iRow++)
                {
                    DataRow row = dtData.Rows[iRow];
                    ClsNotesTaxRates objRate = new ClsNotesTaxRates();
                    // Convert.ToString turns DBNull into "", so a NULL value keeps the place of
                    // supply or business type from an earlier row. Both stay 0 until the first
                    // non-empty value.
                    if (Convert.ToString(row["PlaceofSupply"]) != "")
                        iPlaceOfSupply = Convert.ToInt32(row["PlaceofSupply"]);
                    if (Convert.ToString(row["BusinessTypes"]) != "")
                        iBusinessType = Convert.ToInt32(row["BusinessTypes"]);

                    objRate.sInvioceNo = Convert.ToString(row["sVoucherNo"]);
                    objRate.iInvDate = Convert.ToInt32(row["iDate"]);
                    objRate.dInvoiceValue = Convert.ToDecimal(row["InvoiceValue"]);
                    objRate.iStateCode = iPlaceOfSupply;
                    objRate.iBusinessTypes = iBusinessType;
                    objRate.CGST = dtData.Columns.Contains("CGST") ? Convert.ToDecimal(row["CGST"]) : decimal.Zero;
                    objRate.SGST = dtData.Columns.Contains("SGST") ? Convert.ToDecimal(row["SGST"]) : decimal.Zero;
                    objRate.IGST = dtData.Columns.Contains("IGST") ? Convert.ToDecimal(row["IGST"]) : decimal.Zero;
                    objRate.Cess = dtData.Columns.Contains("Cess") ? Convert.ToDecimal(row["Cess"]) : decimal.Zero;
                    objRate.iBook = dtData.Columns.Contains("iBookNo") ? Convert.ToInt32(row["iBookNo"]) : 0;

                    // Adds each row's CGST, SGST, IGST and cess amounts and its taxable value into
                    // the running total. A row with 45 + 45 tax, 0 cess and 500 taxable adds 590.
                    foreach (string sAmountColumn in arrAmountColumns)
                    {
                        if (dtData.Columns.Contains(sAmountColumn))
                        {
                            string sAmount = Convert.ToString(row[sAmountColumn]);
                            if (!string.IsNullOrWhiteSpace(sAmount))
                                dTotal += decimal.Parse(sAmount, NumberStyles.Any);
                        }
                    }

                    // The values are converted to text and parsed back with NumberStyles.Any, and
                    // a blank value leaves the property at its default.
                    if (dtData.Columns.Contains("bFooterRoundOff"))
                    {
                        objRate.bFooterRoundOff = Convert.ToInt32(row["bFooterRoundOff"]);
                        if (dtData.Columns.Contains("RoundOff"))
                        {
                            string sRoundOff = Convert.ToString(row["RoundOff"]);
                            if (!string.IsNullOrWhiteSpace(sRoundOff))
                                objRate.RoundOff = decimal.Parse(sRoundOff, NumberStyles.Any);
                        }
                    }
                    if (dtData.Columns.Contains("bFooterOthChg"))
                    {
                        objRate.bFooterOthChg = Convert.ToInt32(row["bFooterOthChg"]);
                        if (dtData.Columns.Contains("OtherCharges"))
                        {
                            string sOtherCharges = Convert.ToString(row["OtherCharges"]);
                            if (!string.IsNullOrWhiteSpace(sOtherCharges))
                                objRate.OtherCharges = decimal.Parse(sOtherCharges, NumberStyles.Any);
                        }
                    }
                    if (dtData.Columns.Contains("bFooterDiscount"))
                    {
                        objRate.bFooterDiscount = Convert.ToInt32(row["bFooterDiscount"]);
                        if (dtData.Columns.Contains("Discount"))
                        {
                            string sDiscount = Convert.ToString(row["Discount"]);
                            if (!string.IsNullOrWhiteSpace(sDiscount))
                                objRate.Discount = decimal.Parse(sDiscount, NumberStyles.Any);
                        }
                    }
                    lstRates.Add(objRate);
                }

                // Footer amounts repeat on every row, so when the first row's footer flag is 1
                // they are added once from that row. Otherwise each row's own value is summed. Two
                // lines totalling 590 and 118 with a footer round-off of 0.40 give 708.40.
                if (lstRates.Count > 0)
                {
                    if (lstRates[0].bFooterRoundOff == 1)
                        dTotal += lstRates[0].RoundOff;
                    else
                        dTotal += lstRates.Sum(x => x.RoundOff);

                    if (lstRates[0].bFooterOthChg == 1)
                        dTotal += lstRates[0].OtherCharges;
                    else
                        dTotal += lstRates.Sum(x => x.OtherCharges);

                    // The discount is subtracted as an absolute value, so a stored -10 or 10 both
                    // lower the total by 10. Without the footer flag the selected discount was
                    // zero anyway.
                    if (lstRates[0].bFooterDiscount == 1)
                        dTotal -= Math.Abs(lstRates[0].Discount);

                    // Only the first entry gets the combined total; the other entries keep
                    // ABS(d.mAmount2) from their own rows.
                    lstRates[0].dInvoiceValue = dTotal;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including parse or conversion failures in the row loop, is logged
                // and reported through sErrMsg. The method still returns the list, holding
                // whatever rows were added before the failure.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetBillwiseAdjVoucherData : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return lstRates;
        }
    }
}

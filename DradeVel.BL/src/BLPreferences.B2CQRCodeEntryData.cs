/*
 * Builds one SQL Server query for the tax breakdown of a single voucher, runs it, and returns the
 * result as a DataTable, or null with strError set. The voucher's field mapping is read first.
 * Each tax rate, taxable value and footer item becomes a "table+year.column" reference or stays
 * empty. The reference strings and six footer flags then decide which select branch and which
 * columns go into an inner per-row subquery. An outer query sums the amounts of those rows for
 * each distinct rate combination. The objPref.bReportTransCurrency setting picks whether amounts
 * are read as stored or multiplied by the row's exchange rate.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Data;
using DradeVel.DataStructs;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System.Linq;
using FControls;
using System.Transactions;
using Path = System.IO.Path;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace DradeVel.BL
{
    #region Public Class BLPreferences
    /// <summary>
    /// Class Methods to interact with Preferences Database
    /// </summary>
    public partial class BLPreferences
    {
        #region Public Methods

        /// <summary>
        /// Get B2C QR Data
        /// </summary>
        public DataTable GetB2CQRcodeEntryData(int iCompanyId, GSTPreferences objPref,
          int iVoucherType, string sVoucherNo, string BusinessTypes, ref string strError)
        {
            // Starts empty and is replaced by the first table of the query result. Every failure
            // path, including the catch, returns null rather than this table, and strError is
            // written only on those paths. On success strError keeps whatever value the caller
            // passed in.
            DataTable DT = new DataTable();
            try
            {
                string sHeaderId = string.Empty;
                StringBuilder sbSQLQuery = new StringBuilder();
                // Every table name in the query gets this year id appended, as do the mapped
                // column references built below. With year 5, for example, tCore_Header_{0}
                // becomes tCore_Header_5 and a mapped table T with column c becomes T5.c.
                int iYearId = GetiYearID.iYearID;
                string sCsrt = string.Empty;
                string sCGSTInputAmount = string.Empty;
                string sSGSTInputAmount = string.Empty;
                string sIGSTInputAmount = string.Empty;
                string sTxvalInputAmount = string.Empty;
                bool bRoundOff;
                bool bOtherCharges;
                bool bDiscount;
                bool bCesNonAdVal;
                bool bStateCes;
                bool bStateCesNonAdvlAmt;
                string sRoundOffInput = string.Empty;
                string sOthChgInput = string.Empty;
                string sDiscountInput = string.Empty;
                string sCesNonAdValInput = string.Empty;
                string sStateCesInput = string.Empty;
                string sStateCesNonAdvlAmtInput = string.Empty;

                // Collects ", name" for each footer column that the outer query selects without
                // SUM. It is appended to the GROUP BY at the end, because SQL Server rejects a
                // bare selected column that is not grouped.
                string sSelColDynamic = string.Empty;
                // Returns the mapping rows for this voucher type and business types. sHeaderId is
                // passed by reference here and again to GetPreferencesDetails and GetData, and on
                // their failure paths its value is what gets logged and copied into strError.
                var lstBlockTaxGSTFM = GetVoucherMappingDatabyVtBt(iVoucherType, BusinessTypes, "", ref sHeaderId, iCompanyId);

                // Trimming makes the exact string comparisons below match names stored with
                // padding. A null sFocusFieldName or sParameterName throws here, and the catch at
                // the end turns that into a null result.
                lstBlockTaxGSTFM.ForEach(x =>
                {
                    x.sFocusFieldName = x.sFocusFieldName.Trim();
                    x.sParameterName = x.sParameterName.Trim();
                });
                // Splits the mapping by parameter name with case-sensitive equality. Each later
                // block reads only the first row of its list, so any duplicate row for the same
                // parameter is ignored. A parameter with no row leaves its reference string empty,
                // and the query treats that as unmapped.
                var lstsrtRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "crt"
                                                                || x.sParameterName == "srt").ToList();
                var lstirtRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "irt").ToList();
                var lstcsrtRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "csrt").ToList();
                var lsttxvalRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "txval").ToList();

                var lstroundoffRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "roundoff").ToList();
                var lstothChgRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "OtherCharges").ToList();
                var lstDiscountRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "Discount").ToList();
                var lstcesNonAdValRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                var lststateCesRowMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "StateCes").ToList();
                var lststateCesMapData = lstBlockTaxGSTFM.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                // CGST and SGST are resolved separately from the combined list, so either one may
                // be mapped without the other. A row whose sColumn is empty leaves its string
                // empty, exactly as if the row were absent.
                if (lstsrtRowMapData.Count > 0)
                {
                    if (lstsrtRowMapData.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstsrtRowMapData.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        // Produces a reference such as T5.c. The query uses this string as the
                        // rate column, and swaps Input for Val in it to get the amount column.
                        sCGSTInputAmount = lstsrtRowMapData.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId +
                            "." + lstsrtRowMapData.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (lstsrtRowMapData.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstsrtRowMapData.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        sSGSTInputAmount = lstsrtRowMapData.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId +
                            "." + lstsrtRowMapData.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }
                // IGST uses the same rule as CGST and SGST: the first row, and only when its
                // column is set. Whether this string is empty later picks one of four select
                // branches.
                if (lstirtRowMapData.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstirtRowMapData.ToList()[0].sColumn))
                    {
                        sIGSTInputAmount = lstirtRowMapData.ToList()[0].sTableName + iYearId +
                            "." + lstirtRowMapData.ToList()[0].sColumn;
                    }
                }
                // The cess reference gives the CessRate column, and its Input-to-Val variant gives
                // the Cess amount column. When it is empty, both columns become zero.
                if (lstcsrtRowMapData.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstcsrtRowMapData.ToList()[0].sColumn))
                    {
                        sCsrt = lstcsrtRowMapData.ToList()[0].sTableName + iYearId +
                           "." + lstcsrtRowMapData.ToList()[0].sColumn;
                    }
                }
                // When a taxable-value column is mapped, TaxableValue is read from it directly and
                // InvValue adds it to the tax amount. When none is mapped, both values are derived
                // from the rate and the tax amount.
                if (lsttxvalRowMapData.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lsttxvalRowMapData.ToList()[0].sColumn))
                    {
                        sTxvalInputAmount = lsttxvalRowMapData.ToList()[0].sTableName + iYearId +
                        "." + lsttxvalRowMapData.ToList()[0].sColumn;
                    }
                }
                // Six footer items follow this same pattern: round-off, other charges, discount,
                // non-ad-valorem cess, state cess and the state cess non-ad-valorem amount. Only
                // an iHBSFM of 3 or 4 on the first row builds a column reference. Any other value,
                // or no row at all, leaves the reference empty and the flag false.
                if (lstroundoffRowMapData.Count > 0)
                {
                    if (lstroundoffRowMapData.ToList()[0].iHBSFM == 3 ||
                       lstroundoffRowMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstroundoffRowMapData.ToList()[0].sColumn))
                        {
                            sRoundOffInput = lstroundoffRowMapData.ToList()[0].sTableName + iYearId +
                                "." + lstroundoffRowMapData.ToList()[0].sColumn;
                        }
                        // An iHBSFM of 4 sets the flag. A set flag makes the outer query select
                        // the value bare and group by it, adds the footer screen join, and emits 1
                        // in the matching bFooter column. An iHBSFM of 3 builds the reference but
                        // leaves the value summed.
                        if (lstroundoffRowMapData.ToList()[0].iHBSFM == 4)
                        {
                            bRoundOff = true;
                        }
                        else
                        {
                            bRoundOff = false;
                        }
                    }
                    else
                    {
                        bRoundOff = false;
                    }
                }
                else
                {
                    bRoundOff = false;
                }

                // Other charges: same rule as round-off. An iHBSFM of 4 is the only value that
                // sets bOtherCharges.
                if (lstothChgRowMapData.Count > 0)
                {
                    if (lstothChgRowMapData.ToList()[0].iHBSFM == 3 ||
                       lstothChgRowMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstothChgRowMapData.ToList()[0].sColumn))
                        {
                            sOthChgInput = lstothChgRowMapData.ToList()[0].sTableName + iYearId +
                                "." + lstothChgRowMapData.ToList()[0].sColumn;
                        }
                        if (lstothChgRowMapData.ToList()[0].iHBSFM == 4)
                        {
                            bOtherCharges = true;
                        }
                        else
                        {
                            bOtherCharges = false;
                        }
                    }
                    else
                    {
                        bOtherCharges = false;
                    }
                }
                else
                {
                    bOtherCharges = false;
                }
                // Discount: same rule. Its flag decides between a bare Discount column and
                // SUM(Discount) in the outer select.
                if (lstDiscountRowMapData.Count > 0)
                {
                    if (lstDiscountRowMapData.ToList()[0].iHBSFM == 3 ||
                      lstDiscountRowMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstDiscountRowMapData.ToList()[0].sColumn))
                        {
                            sDiscountInput = lstDiscountRowMapData.ToList()[0].sTableName + iYearId +
                                "." + lstDiscountRowMapData.ToList()[0].sColumn;
                        }
                        if (lstDiscountRowMapData.ToList()[0].iHBSFM == 4)
                        {
                            bDiscount = true;
                        }
                        else
                        {
                            bDiscount = false;
                        }
                    }
                    else
                    {
                        bDiscount = false;
                    }
                }
                else
                {
                    bDiscount = false;
                }
                // Non-ad-valorem cess: same rule. Every branch above assigns the flag, which C#
                // definite assignment requires before it is read below.
                if (lstcesNonAdValRowMapData.Count > 0)
                {
                    if (lstcesNonAdValRowMapData.ToList()[0].iHBSFM == 3 ||
                       lstcesNonAdValRowMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lstcesNonAdValRowMapData.ToList()[0].sColumn))
                        {
                            sCesNonAdValInput = lstcesNonAdValRowMapData.ToList()[0].sTableName + iYearId +
                                "." + lstcesNonAdValRowMapData.ToList()[0].sColumn;
                        }
                        if (lstcesNonAdValRowMapData.ToList()[0].iHBSFM == 4)
                        {
                            bCesNonAdVal = true;
                        }
                        else
                        {
                            bCesNonAdVal = false;
                        }
                    }
                    else
                    {
                        bCesNonAdVal = false;
                    }
                }
                else
                {
                    bCesNonAdVal = false;
                }
                // State cess: same rule. This reference also supplies StateCesRate, which is read
                // from the rate column as is, without the Val swap.
                if (lststateCesRowMapData.Count > 0)
                {
                    if (lststateCesRowMapData.ToList()[0].iHBSFM == 3 ||
                       lststateCesRowMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lststateCesRowMapData.ToList()[0].sColumn))
                        {
                            sStateCesInput = lststateCesRowMapData.ToList()[0].sTableName + iYearId +
                                "." + lststateCesRowMapData.ToList()[0].sColumn;
                        }
                        if (lststateCesRowMapData.ToList()[0].iHBSFM == 4)
                        {
                            bStateCes = true;
                        }
                        else
                        {
                            bStateCes = false;
                        }
                    }
                    else
                    {
                        bStateCes = false;
                    }
                }
                else
                {
                    bStateCes = false;
                }
                // State cess non-ad-valorem amount: same rule. Its column is the last one emitted
                // by the inner select.
                if (lststateCesMapData.Count > 0)
                {
                    if (lststateCesMapData.ToList()[0].iHBSFM == 3 ||
                       lststateCesMapData.ToList()[0].iHBSFM == 4)
                    {
                        if (!string.IsNullOrEmpty(lststateCesMapData.ToList()[0].sColumn))
                        {
                            sStateCesNonAdvlAmtInput = lststateCesMapData.ToList()[0].sTableName + iYearId +
                                "." + lststateCesMapData.ToList()[0].sColumn;
                        }
                        if (lststateCesMapData.ToList()[0].iHBSFM == 4)
                        {
                            bStateCesNonAdvlAmt = true;
                        }
                        else
                        {
                            bStateCesNonAdvlAmt = false;
                        }
                    }
                    else
                    {
                        bStateCesNonAdvlAmt = false;
                    }
                }
                else
                {
                    bStateCesNonAdvlAmt = false;
                }
                // The outer SELECT is written first and the inner subquery follows it inside FROM
                // (...). Inner column names such as Rate, IGST and CGST are renamed here to dRate,
                // dIGSTRate and dCGSTRate, so callers read those names.
                sbSQLQuery.AppendFormat("SELECT iHeaderId,VType,InvNo,InvValue,");
                sbSQLQuery.AppendFormat("Rate dRate,IGST dIGSTRate,CGST dCGSTRate,SGST dSGSTRate,CessRate dCessRate,");
                // Amounts are summed over all inner rows that share the grouped rate columns,
                // InvValue and flags. The rates themselves are grouping keys and are not summed.
                sbSQLQuery.AppendFormat("SUM(IGSTAmount) dIGSTAmount,SUM(CGSTAmount) dCGSTAmount,SUM(SGSTAmount) dSGSTAmount,SUM(Cess) dCessAmount,SUM(TaxableValue) dTaxableValue,");

                // A footer value flagged by iHBSFM 4 is selected without SUM, so rows that share a
                // group contribute it once instead of adding it up. Its name is queued for the
                // GROUP BY so the query stays valid.
                if (bRoundOff)
                {
                    sbSQLQuery.AppendFormat("(RoundOff) RoundOff,");
                    sSelColDynamic = sSelColDynamic + "," + "RoundOff";
                }
                else
                {
                    // An unflagged item is summed across the group. When its reference is empty,
                    // the inner query supplies zero, so the sum is zero.
                    sbSQLQuery.AppendFormat("SUM(RoundOff) RoundOff,");
                }
                if (bOtherCharges)
                {
                    sbSQLQuery.AppendFormat("(OtherCharges) OtherCharges,");
                    sSelColDynamic = sSelColDynamic + "," + "OtherCharges";
                }
                else
                {
                    sbSQLQuery.AppendFormat("SUM(OtherCharges) OtherCharges,");
                }
                if (bDiscount)
                {
                    sbSQLQuery.AppendFormat("(Discount) Discount,");
                    sSelColDynamic = sSelColDynamic + "," + "Discount";
                }
                else
                {
                    sbSQLQuery.AppendFormat("SUM(Discount) Discount,");
                }
                if (bCesNonAdVal)
                {
                    sbSQLQuery.AppendFormat("(CesNonAdVal) CesNonAdVal,");
                    sSelColDynamic = sSelColDynamic + "," + "CesNonAdVal";
                }
                else
                {
                    sbSQLQuery.AppendFormat("SUM(CesNonAdVal) CesNonAdVal,");
                }
                if (bStateCes)
                {
                    sbSQLQuery.AppendFormat("(StateCesAmt) StateCesAmt,");
                    sSelColDynamic = sSelColDynamic + "," + "StateCesAmt";
                }
                else
                {
                    sbSQLQuery.AppendFormat("SUM(StateCesAmt) StateCesAmt,");
                }
                if (bStateCesNonAdvlAmt)
                {
                    sbSQLQuery.AppendFormat("(StateCesNonAdvlAmt) StateCesNonAdvlAmt,");
                    sSelColDynamic = sSelColDynamic + "," + "StateCesNonAdvlAmt";
                }
                else
                {
                    sbSQLQuery.AppendFormat("SUM(StateCesNonAdvlAmt) StateCesNonAdvlAmt,");
                }

                // These flag columns and StateCesRate are constants or per-row values that are
                // also grouped at the end, so they pass through unchanged. They tell the caller
                // which footer values were read bare.
                sbSQLQuery.AppendFormat("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt");
                // Everything appended from here until the GROUP BY forms the inner select, aliased
                // as a, with one row per joined data row.
                sbSQLQuery.AppendFormat(" FROM (");
                #region Tax Element Simple

                #region QRTDN (B2CQRCodeEntry) Header Bottom Summary
                // The header id, voucher type and number come straight from the header table. They
                // are grouping keys, so a single voucher yields one output row per distinct
                // combination of the remaining grouped values.
                sbSQLQuery.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // When this preference is true, amounts are used as stored. The else branch below
                // multiplies every amount column by the row's exchange rate, falling back to 1
                // when no currency row joins. Rates are never converted in either branch.
                if (objPref.bReportTransCurrency)
                {
                    /* If IGST and C-GST/S-GST Assigned in Footer */
                    if ((!string.IsNullOrEmpty(sCGSTInputAmount) ||
                        !string.IsNullOrEmpty(sSGSTInputAmount)) && !string.IsNullOrEmpty(sIGSTInputAmount))
                    {
                        // An unmapped half of the CGST/SGST pair is read as a literal 0.
                        if (string.IsNullOrEmpty(sCGSTInputAmount)) sCGSTInputAmount = "0";
                        if (string.IsNullOrEmpty(sSGSTInputAmount)) sSGSTInputAmount = "0";
                        // The mapped column holds the rate, and the amount column is found by
                        // replacing Input with Val in the whole table.column string. A name
                        // without Input therefore reads the same column twice. A literal 0 set
                        // just above stays 0, so its amount is also 0.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");
                        // The IGST rate wins when it is positive; otherwise CGST and SGST are
                        // added. For example, IGST 0, CGST 9 and SGST 9 give a Rate of 18.00.
                        sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) ELSE " +
                        "(CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2))) END as Rate,");
                        // ValidRate is 1 only when the chosen rate, cast to two decimals, is
                        // exactly one of the listed values. For example, 9 + 9 = 18.00 gives 1,
                        // and 9 + 8 = 17.00 gives 0.
                        sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "(CASE WHEN (CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IN " +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 " +
                        "ELSE 0 END) ELSE (CASE WHEN" +
                        "((" + "CAST(ISNULL(" + sCGSTInputAmount + ", 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ", 0) as decimal(20, 2))) IN" +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN " +
                        "1 ELSE 0 END) END as ValidRate,");

                        // With no taxable column, TaxableValue is rebuilt as 100 divided by the
                        // rate, times the tax amount. NULLIF turns a zero rate or a zero amount
                        // into NULL, which makes the product NULL, and ISNULL then gives 0 instead
                        // of a division error.
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            // Example: an IGST rate of 18 and an IGST amount of 90 give 100 / 18 *
                            // 90, which is roughly 500.00 after the cast to two decimals. The
                            // result is made positive with ABS.
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE " +
                        "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + " +
                        "cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                            // InvValue is the absolute tax amount plus the derived taxable value;
                            // with the earlier numbers, 90 + 500.00 = 590.00. When all three rates
                            // add up to zero, it falls back to the absolute mAmount2 of the data
                            // row instead.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInputAmount + ",0) + ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE " +
                            "ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a taxable column mapped, InvValue is the absolute tax amount
                            // plus that column's value. The taxable part is added with its sign
                            // kept. For example, 90 + 500 = 590. The zero-rate fallback to
                            // mAmount2 is unchanged.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInputAmount + ",0) + ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE " +
                            "ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                    }
                    /* If only IGST Assigned in Footer */
                    else if (!string.IsNullOrEmpty(sIGSTInputAmount))
                    {
                        // Only IGST is mapped here, so the CGST and SGST rate and amount columns
                        // are emitted as decimal zeros. That keeps the inner column set the same
                        // as in the other branches.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");
                        // Rate is simply the IGST rate, and it is a grouping key of the outer
                        // query.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) Rate,");
                        // The same fixed list is checked, against the IGST rate alone.
                        sbSQLQuery.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            // Example: rate 12 and amount 60 give 100 / 12 * 60, which is roughly
                            // 500.00. A zero rate or zero amount yields 0.
                            sbSQLQuery.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // A zero IGST rate uses the absolute mAmount2. Otherwise the value is
                            // the absolute IGST amount plus the derived taxable value, for example
                            // 60 + 500.00 = 560.00.
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, InvValue is the absolute IGST amount
                            // plus that column, still falling back to mAmount2 when the rate is
                            // zero.
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                    }
                    /* If C-GST and S-GST Assigned in Footer */
                    else if (!string.IsNullOrEmpty(sCGSTInputAmount) && !string.IsNullOrEmpty(sSGSTInputAmount))
                    {
                        // This branch is reached only when both CGST and SGST are mapped and IGST
                        // is not. The IGST columns are zeros.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");
                        // Rate is the sum of both halves; for example, 2.5 + 2.5 = 5.00.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) Rate,");
                        // The sum, not each half, is checked against the list. 2.5 + 2.5 = 5.00 is
                        // in the list and gives 1.
                        sbSQLQuery.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTInputAmount + ", 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ", 0) as decimal(20, 2))) IN" +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            // The combined rate and the combined amount are used: CGST and SGST of
                            // 9 each with amounts of 45 each give 100 / 18 * 90, which is roughly
                            // 500.00.
                            sbSQLQuery.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + " +
                            "cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + " +
                            "cast(" + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // When the two rates add up to zero, the absolute mAmount2 is used.
                            // Otherwise the result is the absolute sum of both amounts plus the
                            // derived taxable value, so 90 + 500.00 = 590.00.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                            "(ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                            "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + cast(" + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                            ",0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, InvValue is the absolute sum of both
                            // amounts plus that column.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                            "(ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                            "CAST(ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                    }
                    else
                    {
                        // No usable rate mapping is present, including the case of only one of
                        // CGST or SGST without IGST. Every tax column is zero. The column order
                        // differs from the other branches, but the outer query reads the columns
                        // by name.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");
                        // Unlike the other branches, InvValue here is a flat zero and does not
                        // fall back to mAmount2. The TaxableValue column for this case is added
                        // after the cess columns.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,");
                    }
                    // The cess rate is read as is, and its amount comes from the Input-to-Val
                    // column. The trailing comma and space keep the list open for TaxableValue or
                    // RoundOff.
                    if (!string.IsNullOrEmpty(sCsrt))
                    {
                        sbSQLQuery.Append("CAST(ISNULL(" + sCsrt + ",0) as decimal(20, 2)) CessRate," +
                        "CAST(ISNULL(" + sCsrt.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess, ");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate," +
                        "CAST(ISNULL(0, 0) as decimal(20, 2)) Cess, ");
                    }
                    // Exactly one TaxableValue column must reach the outer query. When a
                    // taxable-value column is mapped, the rate branches above emitted none, so it
                    // is emitted here. When the zero-rate branch was taken, a zero one is emitted. In
                    // the remaining cases the rate branch already produced it.
                    if (!string.IsNullOrEmpty(sTxvalInputAmount))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                    }
                    else if (string.IsNullOrEmpty(sIGSTInputAmount) && (string.IsNullOrEmpty(sCGSTInputAmount) || string.IsNullOrEmpty(sSGSTInputAmount)))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ");
                    }
                    // A round-off reference exists only when iHBSFM was 3 or 4. Its amount is read
                    // from the Val variant of the column, and the rate column itself is not
                    // selected.
                    if (!string.IsNullOrEmpty(sRoundOffInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sRoundOffInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,");
                    }
                    // The flag is written as a literal 1 or 0 on every row, so it is constant
                    // within the query and harmless as a grouping key.
                    if (bRoundOff)
                    {
                        sbSQLQuery.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterRoundOff,");
                    }
                    // Other charges follow the same shape as round-off: the amount column, or
                    // zero, then a literal flag.
                    if (!string.IsNullOrEmpty(sOthChgInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sOthChgInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,");
                    }
                    if (bOtherCharges)
                    {
                        sbSQLQuery.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(sDiscountInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sDiscountInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (bDiscount)
                    {
                        sbSQLQuery.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterDiscount,");
                    }
                    if (!string.IsNullOrEmpty(sCesNonAdValInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sCesNonAdValInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,");
                    }
                    if (bCesNonAdVal)
                    {
                        sbSQLQuery.Append("1 bFooterCesNonAdVal,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterCesNonAdVal,");
                    }
                    // State cess is the one footer item that emits a rate column, StateCesRate,
                    // alongside its amount, and the rate is grouped in the outer query.
                    if (!string.IsNullOrEmpty(sStateCesInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sStateCesInput + ",0) as decimal(20, 2)) StateCesRate," +
                        "CAST(ISNULL(" + sStateCesInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,");
                    }
                    if (bStateCes)
                    {
                        sbSQLQuery.Append("1 bFooterStateCes,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterStateCes,");
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sStateCesNonAdvlAmtInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,");
                    }
                    // The last inner column has no trailing comma, because the FROM clause is
                    // appended right after it.
                    if (bStateCesNonAdvlAmt)
                    {
                        sbSQLQuery.Append("1 bFooterStateCesNonAdvlAmt");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterStateCesNonAdvlAmt");
                    }
                }
                #endregion
                #region Tax Element With Foreign Currency
                else
                {
                    /* If IGST and C-GST/S-GST Assigned in Footer */
                    if ((!string.IsNullOrEmpty(sCGSTInputAmount) ||
                        !string.IsNullOrEmpty(sSGSTInputAmount)) && !string.IsNullOrEmpty(sIGSTInputAmount))
                    {
                        // An unmapped half of the CGST/SGST pair is read as a literal 0.
                        if (string.IsNullOrEmpty(sCGSTInputAmount)) sCGSTInputAmount = "0";
                        if (string.IsNullOrEmpty(sSGSTInputAmount)) sSGSTInputAmount = "0";
                        // Rates stay as stored, and each amount is multiplied by the exchange rate
                        // from tCore_Data_FX. For example, an amount of 10 with a rate of 80 gives
                        // 800.00, and a row with no currency match uses 1.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");
                        // The Rate and ValidRate logic is the same as in the unconverted branch,
                        // because rates are not scaled.
                        sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) ELSE " +
                        "(CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2))) END as Rate,");
                        sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "(CASE WHEN (CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IN " +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 " +
                        "ELSE 0 END) ELSE (CASE WHEN" +
                        "((" + "CAST(ISNULL(" + sCGSTInputAmount + ", 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ", 0) as decimal(20, 2))) IN" +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN " +
                        "1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            // The derived taxable value uses the converted amount. For example, a
                            // rate of 18, an amount of 9 and an exchange rate of 10 give 100 / 18
                            // * 90, which is roughly 500.00.
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN " +
                        "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" +
                            "ISNULL(mCurrency.fExchangeRate, 1) * " + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE " +
                        "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + " +
                        "cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" +
                            "ISNULL(mCurrency.fExchangeRate, 1) * " + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + " +
                            "cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                            // InvValue adds the converted absolute tax amount to the converted
                            // derived taxable value. The zero-rate fallback reads mAmount2 without
                            // applying the exchange rate.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInputAmount + ",0) + ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE " +
                            "ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + " +
                            "cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable column, both the tax amount and the taxable
                            // column are multiplied by the exchange rate before they are added.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTInputAmount + ",0) + ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE " +
                            "ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                    }
                    /* If Only IGST Assigned in Footer */
                    else if (!string.IsNullOrEmpty(sIGSTInputAmount))
                    {
                        // IGST only: the amount is converted, and the CGST and SGST columns are
                        // zeros.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) Rate,");
                        sbSQLQuery.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIGSTInputAmount + ",0) as decimal(20, 2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            sbSQLQuery.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // A zero IGST rate falls back to the unconverted mAmount2. Otherwise
                            // the value is the converted IGST amount plus the taxable value
                            // derived from it.
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sIGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * " + sIGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbSQLQuery.AppendFormat("CASE WHEN (ISNULL(" + sIGSTInputAmount + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                    }
                    /* If C-GST and S-GST Assigned in Footer */
                    else if (!string.IsNullOrEmpty(sCGSTInputAmount) && !string.IsNullOrEmpty(sSGSTInputAmount))
                    {
                        // CGST and SGST only: each amount is multiplied separately by the exchange
                        // rate.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(ISNULL(mCurrency.fExchangeRate, 1) * " + sSGSTInputAmount.Replace("Input", "Val") + ",0) as decimal(20, 2)) SGSTAmount,");

                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sCGSTInputAmount + ",0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ",0) as decimal(20, 2)) Rate,");
                        sbSQLQuery.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCGSTInputAmount + ", 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(" + sSGSTInputAmount + ", 0) as decimal(20, 2))) IN" +
                        "(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxvalInputAmount))
                        {
                            sbSQLQuery.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + " +
                            "cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" +
                            "ISNULL(mCurrency.fExchangeRate, 1) * " + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + " +
                            "cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // The same calculation as the unconverted branch, with each amount
                            // scaled by the exchange rate before the taxable value is derived and
                            // added.
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                            "(ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                            "ISNULL(ABS(CAST(100 / NULLIF((+cast(" + sCGSTInputAmount + " as decimal(20, 2)) + " +
                            "cast(" + sSGSTInputAmount + " as decimal(20, 2))), 0) * NULLIF((+cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sCGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2)) + " +
                            "cast(" + "ISNULL(mCurrency.fExchangeRate, 1) * " + sSGSTInputAmount.Replace("Input", "Val") + " as decimal(20, 2))), 0) as decimal(20, 2))),0) " +
                            ",0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sbSQLQuery.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTInputAmount + ",0) + ISNULL(" + sSGSTInputAmount + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                            "(ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + " +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTInputAmount.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + " +
                            "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                    }
                    else
                    {
                        // As in the unconverted branch, no usable rate mapping yields zero tax
                        // columns, Rate 0, ValidRate 0 and InvValue 0.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) IGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGST," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) IGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) CGSTAmount," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) SGSTAmount,");
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) Rate, 0 ValidRate," +
                        "CAST(ISNULL(0,0) as decimal(20, 2)) InvValue,");
                    }
                    // The cess rate is kept as is, and the cess amount is converted with the
                    // exchange rate.
                    if (!string.IsNullOrEmpty(sCsrt))
                    {
                        sbSQLQuery.Append("CAST(ISNULL(" + sCsrt + ",0) as decimal(20, 2)) CessRate," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCsrt.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Cess, ");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) CessRate," +
                        "CAST(ISNULL(0, 0) as decimal(20, 2)) Cess, ");
                    }
                    // As in the stored-currency branch, this emits the only TaxableValue column
                    // when one is mapped or when the zero-rate branch was taken. Here it is converted by
                    // the exchange rate.
                    if (!string.IsNullOrEmpty(sTxvalInputAmount))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxvalInputAmount.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                    }
                    else if (string.IsNullOrEmpty(sIGSTInputAmount) && (string.IsNullOrEmpty(sCGSTInputAmount) || string.IsNullOrEmpty(sSGSTInputAmount)))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(0,0) as decimal(20, 2)) TaxableValue, ");
                    }
                    // Every footer amount in this branch is multiplied by the exchange rate, with
                    // rate 1 when no currency row matched. The bFooter flags are emitted exactly
                    // as before.
                    if (!string.IsNullOrEmpty(sRoundOffInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) RoundOff,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff,");
                    }
                    if (bRoundOff)
                    {
                        sbSQLQuery.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterRoundOff,");
                    }
                    if (!string.IsNullOrEmpty(sOthChgInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOthChgInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) OtherCharges,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges,");
                    }
                    if (bOtherCharges)
                    {
                        sbSQLQuery.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(sDiscountInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) Discount,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (bDiscount)
                    {
                        sbSQLQuery.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterDiscount,");
                    }
                    if (!string.IsNullOrEmpty(sCesNonAdValInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesNonAdValInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) CesNonAdVal,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) CesNonAdVal,");
                    }
                    if (bCesNonAdVal)
                    {
                        sbSQLQuery.Append("1 bFooterCesNonAdVal,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterCesNonAdVal,");
                    }
                    if (!string.IsNullOrEmpty(sStateCesInput))
                    {
                        // StateCesRate is not converted; only StateCesAmt is scaled.
                        sbSQLQuery.AppendFormat("CAST(ISNULL(" + sStateCesInput + ",0) as decimal(20, 2)) StateCesRate," +
                        "CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesAmt,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,CAST(ISNULL(0,0) as decimal(20,2)) StateCesAmt,");
                    }
                    if (bStateCes)
                    {
                        sbSQLQuery.Append("1 bFooterStateCes,");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterStateCes,");
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtInput))
                    {
                        sbSQLQuery.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonAdvlAmtInput.Replace("Input", "Val") + ", 0) as decimal(20, 2)) StateCesNonAdvlAmt,");
                    }
                    else
                    {
                        sbSQLQuery.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesNonAdvlAmt,");
                    }
                    if (bStateCesNonAdvlAmt)
                    {
                        sbSQLQuery.Append("1 bFooterStateCesNonAdvlAmt");
                    }
                    else
                    {
                        sbSQLQuery.Append("0 bFooterStateCesNonAdvlAmt");
                    }
                }
                #endregion
                #endregion

                #region From Part
                // Preferences are loaded again by company and year. A null result stops the method
                // before the query runs, and the text left in sHeaderId becomes strError.
                GSTPreferences objPreferences = GetPreferencesDetails(iCompanyId, iYearId, ref sHeaderId);
                if (objPreferences == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetEWayBillEntryData - Query Error : " + sHeaderId);
                    strError = sHeaderId;
                    return null;
                }
                // Each data row of the header is joined to its voucher definition and to its
                // inventory data. Body screen data is left-joined, so rows without it are kept.
                sbSQLQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbSQLQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbSQLQuery.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                sbSQLQuery.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbSQLQuery.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The footer screen table is joined only when at least one footer flag is set.
                // Column references to it are therefore resolvable only in that case.
                if (bOtherCharges | bDiscount | bCesNonAdVal | bStateCes | bStateCesNonAdvlAmt | bRoundOff)
                {
                    sbSQLQuery.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} on tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                }
                // A left join, so a row with no currency entry still appears, and the
                // ISNULL(fExchangeRate, 1) terms treat it as unconverted.
                sbSQLQuery.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The voucher type is inserted as a number. The voucher number goes inside a
                // quoted literal, with a null value turned into an empty string and each single
                // quote doubled.
                sbSQLQuery.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND tCore_Header_{0}.sVoucherNo='{2}' ", iYearId, iVoucherType, (sVoucherNo ?? string.Empty).Replace("'", "''"));
                // Only headers with iAuth = 1 and bSuspended = 0 are included. Any other voucher
                // returns an empty table, not null.
                sbSQLQuery.AppendFormat(" AND tCore_Header_{0}.iAuth = 1 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Only data rows with iType 0 contribute tax rows.
                sbSQLQuery.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // Closes the inner select as alias a. Rows are merged only when every grouped
                // column matches, including the per-row InvValue, so rows with the same rate but
                // different InvValue stay separate.
                sbSQLQuery.AppendFormat(" )a GROUP BY iHeaderId,VType,InvNo,Rate,IGST,CGST,SGST,CessRate,InvValue,");
                sbSQLQuery.Append("bFooterRoundOff,bFooterOthChg,bFooterDiscount,bFooterCesNonAdVal,StateCesRate,bFooterStateCes,bFooterStateCesNonAdvlAmt");

                // Each bare footer column selected above is added to the GROUP BY here. The queued
                // text always starts with a comma, so it is appended unchanged.
                if (!string.IsNullOrEmpty(sSelColDynamic))
                {
                    sbSQLQuery.AppendFormat(sSelColDynamic.Trim().StartsWith(",") ? sSelColDynamic : "," +
                          sSelColDynamic);
                }
                string sSQLQuery = sbSQLQuery.ToString();

                // GetData runs the finished text. A null DataSet is treated as a query failure,
                // with the error text expected in sHeaderId.
                DataSet ds = objBLReg.GetData(sSQLQuery, ref sHeaderId, iCompanyId);

                if (ds != null)
                {
                    // Only the first result table is used; an empty result set gives a table with
                    // zero rows.
                    DT = ds.Tables[0];

                }
                else
                {
                    // The failure is logged to Focus8GSTBL.log with the text from sHeaderId, which
                    // also goes to strError before null is returned.
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies - Query Error : " + sHeaderId);
                    strError = sHeaderId;
                    return null;
                }
                return DT;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null mapping name or a failed query build,
                // is logged with its message, copied to strError, and answered with null.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetGSTR1InvoicesforOutwardSupplies : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion
    }
    #endregion
}

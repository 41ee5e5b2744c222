/*
 * Builds one large SQL query over inward-supply invoice lines whose voucher date lies more than
 * 180 days before a given month end, works out how much of each is still unpaid, and returns the
 * rows as a DataTable. The caller's GST field mappings are first turned into year-suffixed column
 * references. Those decide which rate, tax, cess and taxable-value expressions the innermost
 * grouped select emits, and its GROUP BY list grows in step. That select is joined to the
 * vouchers' own reference rows and left-joined to payment adjustments summed per reference up to
 * the month end. Two outer selects then turn the paid share into net taxable value and tax, and
 * the text is wrapped with a serial number ordered by invoice number and run through
 * objBLReg.GetBulkData. Any failure is logged, copied into strError and yields null.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Data.SqlClient;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns the first table of the result set, an empty DataTable when the result set has no
        /// tables, or null with strError filled when the query fails or an exception is raised.
        /// sSEDate, sCondition, sCustFilterQry, sColumns and sColumnsGroupBy are pasted into the
        /// SQL as text, so each must already be valid for the innermost select over the year
        /// tables. sColumnsGroupBy must list every plain column that sColumns adds. iMonthEndDate
        /// and iMonthStartDate are integer dates passed to dbo.IntToDate.
        /// </summary>
        public DataTable Get3B180DaysNoPaymentPurchasesOld1(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, int iShippingDetails, int iShippingAddrSeparateMaster, bool bReportUOM, long iMonthEndDate, long iMonthStartDate, ref string strError, bool bValidateGSTIN = false)
        {
            // Shared by reference with every helper call below. After GetBulkData it holds the
            // text that is copied into strError when no DataSet comes back.
            string sLabel = string.Empty;
            // Stays an empty, column-less table and is returned as such when GetBulkData returns a
            // DataSet with no tables.
            DataTable dtRet = new DataTable();

            try
            {
                // The nesting is written from the outside in. The final select adds the Pur* net
                // columns over c. c adds PurInclusiveTax and PurAdjAmount over a left-joined to b.
                // a adds AdjustedRef and PurAmount over x joined to y, and x is the grouped
                // per-line select. The closing parentheses and aliases at the end must match this
                // order.
                StringBuilder sbQry = new StringBuilder();
                // sGroupByColumns gathers each mapped rate and amount expression that the inner
                // select uses outside an aggregate, because SQL Server rejects a grouped select
                // whose plain columns are missing from GROUP BY.
                string sGroupByColumns = string.Empty, sqlQry2 = string.Empty, sqlQry3 = string.Empty, sqlQry4 = string.Empty, sqlQry5 = string.Empty;
                // Each tax string ends up as table name plus year plus '.' plus column. It stays
                // empty when its mapping is missing or has no column, and emptiness alone decides
                // which query branch is written. sTblJoin holds extra joins from the
                // shipping-state logic and is spliced in after the fixed joins.
                string sAmount = string.Empty, sCrt = string.Empty, sSrt = string.Empty, sIrt = string.Empty, sCsrt = string.Empty, sTxVal = string.Empty, sTblJoin = string.Empty;
                // These strings are filled only for mappings whose iHBSFM value accepts them.
                string sRoundoffTbl = string.Empty, sOtherChargesTbl = string.Empty, sDiscountTbl = string.Empty, sCesNonAdvalTbl = string.Empty, sStateCesTbl = string.Empty, sStateCesNonAdvlAmtTbl = string.Empty;
                // Each flag is set only when its mapping's iHBSFM is 4; the value 3 accepts the
                // column without setting the flag.
                bool bRoundoffDebit = false, bOthersDebit = false, bDiscDebit = false, bCesDebit = false, bStCesDebit = false, bStCesNonAdvlAmtDebit = false;

                // Trims every sParameterName in place, so the caller's mapping objects stay
                // trimmed after the call. The comparisons below are exact and case-sensitive: '
                // crt ' matches 'crt' only after this step, while 'CRT' never does.
                lstVMD.ForEach(x =>
                {
                    x.sParameterName = x.sParameterName.Trim();
                });

                //CRT/SRT
                List<GSTFieldsMapping> lstCrtSrt = lstVMD.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                // For crt and srt only the first mapping of each name is read, so any later
                // duplicates are ignored. A mapping whose sColumn is empty leaves its string
                // empty, which the query builder treats the same as having no mapping.
                if (lstCrtSrt.Count > 0)
                {
                    if (lstVMD.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                    {
                        // For example, sTableName 'tA_', iYearId 7 and sColumn 'Rt' give
                        // 'tA_7.Rt'. This text is the rate column. The matching amount column is
                        // reached later by replacing every 'Input' in it with 'Val', so the mapped
                        // names must follow that pairing.
                        sCrt = lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    }
                    if (lstVMD.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                    {
                        // Resolved independently of crt, so one of the pair can be set while the
                        // other stays empty.
                        sSrt = lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                    }
                }

                //IRT
                List<GSTFieldsMapping> lstIrt = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                // The IGST rate column. When it holds a positive value on a line, it wins over
                // CGST plus SGST in the Rate, ValidRate, TaxableValue and InvValue expressions.
                if (lstIrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                    {
                        sIrt = lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                    }
                }

                //CSRT
                List<GSTFieldsMapping> lstCsrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                // The cess rate column. It becomes CessRate, which the middle select adds to Rate
                // when splitting tax out of an amount, and its 'Val' form is the first term of the
                // Cess sum.
                if (lstCsrt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                    {
                        sCsrt = lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                    }
                }

                //TXVAL
                List<GSTFieldsMapping> lstTxVal = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                // When mapped, its 'Val' form is read directly as TaxableValue and added to the
                // tax amount for InvValue. Otherwise the taxable value is back-calculated from
                // rate and tax.
                if (lstTxVal.Count > 0)
                {
                    if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                    {
                        sTxVal = lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                    }
                }

                //ROUNDOFF
                List<GSTFieldsMapping> lstRoundOff = lstVMD.Where(x => x.sParameterName == "roundoff").ToList();
                // Round-off, other charges and discount share one rule. iHBSFM 3 or 4 accepts the
                // mapping, and any other value leaves both the string and the flag unchanged. The
                // value 4 also sets the debit flag, and it does so even when sColumn is empty and
                // the string stays empty.
                if (lstRoundOff.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                        {
                            sRoundoffTbl = lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4))
                        {
                            bRoundoffDebit = true;
                        }
                    }
                }

                //OTHERS
                List<GSTFieldsMapping> lstOtherCharges = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList();
                // Same acceptance rule, matched on the exact name 'OtherCharges'.
                if (lstOtherCharges.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                        {
                            sOtherChargesTbl = lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4))
                        {
                            bOthersDebit = true;
                        }
                    }
                }

                //DISCOUNT
                List<GSTFieldsMapping> lstDis = lstVMD.Where(x => x.sParameterName == "Discount").ToList();
                // Same acceptance rule, matched on the exact name 'Discount'.
                if (lstDis.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                        {
                            sDiscountTbl = lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4))
                        {
                            bDiscDebit = true;
                        }
                    }
                }

                //CESSNONADVAL
                List<GSTFieldsMapping> lstCesNonAdval = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                // Non-ad-valorem cess, accepted by the same iHBSFM rule. When accepted, its 'Val'
                // column is added to the Cess sum. Unlike csrt it adds nothing to CessRate, so it
                // has no effect on the inclusive-tax split.
                if (lstCesNonAdval.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                        {
                            sCesNonAdvalTbl = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4))
                        {
                            bCesDebit = true;
                        }
                    }
                }

                //STATECES
                List<GSTFieldsMapping> lstStateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                // State cess, accepted by the same rule. Its 'Val' column joins the Cess sum, and
                // both its base and 'Val' columns are added to the GROUP BY.
                if (lstStateCes.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                        {
                            sStateCesTbl = lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4))
                        {
                            bStCesDebit = true;
                        }
                    }
                }

                //STATECESNONADVLAMT
                List<GSTFieldsMapping> lstStateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                // State cess non-ad-valorem amount, accepted by the same rule. Only its 'Val'
                // column joins the Cess sum and the GROUP BY.
                if (lstStateCesNonAdvlAmt.Count > 0)
                {
                    if ((lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3) || (lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4))
                    {
                        if (!string.IsNullOrEmpty(lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                        {
                            sStateCesNonAdvlAmtTbl = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        }
                        if ((lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4))
                        {
                            bStCesNonAdvlAmtDebit = true;
                        }
                    }
                }

                // PurNetAmount is 0 when the matched payments equal the purchase amount. When
                // something was paid, it is TaxableValue less the paid net (PurAdjAmount minus its
                // inclusive tax); when nothing was paid, it is the unpaid net. At 18%: unpaid 1180
                // gives 1180 - 180 = 1000. Paid 590 with TaxableValue 1000 gives 1000 - (590 - 90)
                // = 500. Overpaid 1500 caps PurAdjAmount at 1180 and gives 1000 - 1000 = 0.
                sbQry.AppendFormat("SELECT CASE WHEN (ISNULL(PurAmount, 0) = ISNULL(PmtAmount, 0)) THEN CAST(0 as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(TaxableValue, 0) as decimal(20,2)) - (CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2)))) ELSE (CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2)))  END as PurNetAmount,");
                // Lines with no reference (PurRef NULL or 0) keep their whole IGSTAmount.
                // Otherwise the tax on the paid net, (PurAdjAmount - PurInclusiveTax) × IGST /
                // 100, is taken off IGSTAmount when something was paid, or is itself the result
                // when nothing was. At IGST 18 with IGSTAmount 180: unpaid 1180 gives 1000 × 18 /
                // 100 = 180, and paid 590 gives 180 - 500 × 0.18 = 90.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(IGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(IGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.IGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.IGST, 0) / 100), 0) as decimal(20,2)) END as PurIGSTAmount,");
                // The same three arms as PurIGSTAmount, applied to CGSTAmount with the CGST rate.
                // At 9% with CGSTAmount 90, the partly paid example gives 90 - 500 × 0.09 = 45.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(CGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(CGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CGST, 0) / 100), 0) as decimal(20,2)) END as PurCGSTAmount,");
                // The same three arms, applied to SGSTAmount with the SGST rate.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(SGSTAmount, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(SGSTAmount, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.SGST, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.SGST, 0) / 100), 0) as decimal(20,2)) END as PurSGSTAmount,");
                // The same arms, applied to the summed Cess with CessRate. Non-ad-valorem and
                // state cess amounts are part of Cess, but only the csrt rate is used for the paid
                // share.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(PurRef, 0) = 0) THEN CAST(ISNULL(Cess, 0) as decimal(20,2)) WHEN (ISNULL(PmtAmount, 0) > 0) THEN (CAST(ISNULL(Cess, 0) as decimal(20,2)) - CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CessRate, 0) / 100), 0) as decimal(20,2))) ELSE CAST(ISNULL(((CAST(ISNULL(PurAdjAmount, 0) as decimal(20,2)) - CAST(ISNULL(PurInclusiveTax, 0) as decimal(20,2))) * ISNULL(c.CessRate, 0) / 100), 0) as decimal(20,2)) END as PurCess, ");
                // c.* brings forward every column of the middle select, including PmtAmount,
                // PurRef, TaxableValue and all the inner x columns, so the result carries both the
                // raw and the Pur* figures.
                sbQry.AppendFormat(" c.* FROM (");
                // PurInclusiveTax is the tax-and-cess share inside PurAdjAmount: amount × (Rate +
                // CessRate) / (100 + Rate + CessRate), rounded to two places. Its three arms pick
                // the same amount as PurAdjAmount on the next line. At Rate 18 and CessRate 0,
                // unpaid 1180 gives 1180 × 18 / 118 = 180, and paid 590 gives 90.
                sbQry.AppendFormat(" SELECT CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN CAST((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) ELSE (CASE WHEN (ISNULL(PmtAmount, 0) > 0) THEN CAST((CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) ELSE CAST(((CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) * (ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0))) / (100 + ISNULL(a.Rate, 0) + ISNULL(a.CessRate, 0)) as decimal(20,2)) END) END as PurInclusiveTax,");
                // PurAdjAmount is PurAmount when payments exceed it, the payment total when some
                // payment exists, and otherwise PurAmount less a zero payment, which is PurAmount.
                // Against 1180, payments of 1500 give 1180, payments of 590 give 590, and no
                // payment gives 1180.
                sbQry.AppendFormat(" CASE WHEN (ISNULL(PmtAmount, 0) > ISNULL(PurAmount, 0)) THEN PurAmount ELSE (CASE WHEN (ISNULL(PmtAmount, 0) > 0) THEN CAST(ISNULL(PmtAmount, 0) as decimal(20,2)) ELSE (CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) END) END as PurAdjAmount,");
                // b is left-joined, so PmtAmount is NULL for references with no payment rows, and
                // every ISNULL above treats that as 0.
                sbQry.AppendFormat(" b.PmtAmount,a.* FROM (");
                // AdjustedRef is the key into the payment totals. It is the line's own reference
                // when it has one, and otherwise the reference that subquery y found for the same
                // voucher header.
                sbQry.AppendFormat(" SELECT CASE WHEN (ISNULL(x.PurRef,0) = 0) THEN y.PurRef ELSE x.PurRef END as AdjustedRef,");
                // PurAmount uses the line's reference amount only when the line has a reference
                // and its InvValue is at least that amount; otherwise it is InvValue. With a
                // reference amount of 1000, InvValue 1180 gives 1000 and InvValue 900 gives 900; a
                // line with no reference gives InvValue.
                sbQry.AppendFormat(" CASE WHEN ((ISNULL(x.InvValue,0) >= ISNULL(x.PurRefAmount,0)) AND (ISNULL(x.PurRef,0) > 0)) THEN CAST(ISNULL(x.PurRefAmount, 0) as decimal(20,2)) ELSE CAST(ISNULL(x.InvValue, 0) as decimal(20,2)) END as  PurAmount,");
                sbQry.AppendFormat(" x.* FROM (");
                // x is grouped, so lines that are identical in every grouped column merge into one
                // row. refrn is left-joined, so lines with no reference row get PurRef NULL and
                // PurRefAmount 0. ABS makes the reference amount positive whatever its stored
                // sign. Every {0} in these fragments is iYearId, which picks the year-suffixed
                // tables.
                sbQry.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,refrn.iRef PurRef,ISNULL(ABS(refrn.mAmount), 0) PurRefAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                sbQry.AppendFormat("dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,",iYearId);
                sbQry.AppendFormat("bookac.iAccountType AccountType,");
                // Month End Date
                if (iMonthEndDate > 0)
                {
                    // Days from the voucher date to iMonthEndDate. Because of the 180-day filter
                    // in the WHERE clause, every row that survives has more than 180 here.
                    sbQry.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iNoPaymentDays,", iYearId, iMonthEndDate);
                    // The same count, taken to iMonthStartDate instead. A voucher 200 days before
                    // a month end whose start lies 29 days earlier gets 200 and 171.
                    sbQry.AppendFormat("DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) iPrevMonthNoPaymentDays,", iYearId, iMonthStartDate);
                }
                else
                {
                    // With no month end (iMonthEndDate 0 or less), both counts are the constant 0
                    // and the 180-day filter below is not added.
                    sbQry.AppendFormat("0 iNoPaymentDays,0 iPrevMonthNoPaymentDays,");
                }

                // B2B and unregistered-dealer reverse-charge reports accept account types 2, 5, 6
                // and 7; every other report type accepts only 5, 6 and 7. The flag is 0 for all
                // other types, including a NULL type.
                if (sBType == "B2B" || sBType == "Reverse Charge (UR Dealer)")
                {
                    sbQry.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    sbQry.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                // ValidProduct is a constant 1, and TypeofTaxpayers defaults to 0 when the party
                // has none.
                sbQry.AppendFormat("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct,");

                // For B2B, a line is valid when its GSTIN is non-empty. bValidateGSTIN reads the
                // GSTIN from the voucher header row instead of the booked party, and the GROUP BY
                // below switches source in step. For report types other than B2B, IMP and
                // unregistered-dealer reverse charge, no GSTIN, ValidGSTIN or ValidTypeofTaxpayers
                // columns are emitted.
                if (sBType == "B2B")
                {
                    if (bValidateGSTIN)
                    {
                        sbQry.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }
                else if (sBType == "IMP")
                {
                    // For IMP, taxpayer types 8 and 14 are valid only with a GSTIN, and every
                    // other type is valid only without one. ValidTypeofTaxpayers is 0 only for
                    // types 8 or 14 without a GSTIN. Type 8 with an empty GSTIN gives 0 and 0;
                    // type 3 with a GSTIN gives ValidGSTIN 0 and ValidTypeofTaxpayers 1.
                    sbQry.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                    sbQry.AppendFormat("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,");
                }
                else if (sBType == "Reverse Charge (UR Dealer)")
                {
                    if (bValidateGSTIN)
                    {
                        // For the unregistered-dealer reverse-charge case the test is inverted: a
                        // line is valid only when the GSTIN is empty.
                        sbQry.AppendFormat("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers,");
                    }
                }

                // With bValidateGSTIN, the vendor name and GSTIN state come from the voucher
                // header; otherwise the party's name and the header PlaceofSupply are used. vState
                // is joined below on the matching header column, so these columns and that join
                // must change together.
                if (bValidateGSTIN)
                {
                    sbQry.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // PlaceofSupply is the function result for the state's TIN when the header
                    // state is positive, and an empty string otherwise. iPlaceofSupply is the TIN
                    // itself, with a NULL or empty TIN turned into 0.
                    sbQry.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                else
                {
                    sbQry.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    sbQry.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,");
                }
                // vAcct is the line's posting account and bookac is the booked party, so both
                // names and codes appear side by side.
                sbQry.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ValidInvValue is 1 when the line's absolute mAmount2 is above zero or its
                // iSerialNo is positive, so a zero-amount line still passes if it carries a serial
                // number.
                sbQry.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // Product category 4 is flagged 'Y' here and labelled 'Reverse Charge' in
                // ProdCategory below.
                sbQry.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                //Phase II Changes
                bool bITCEligibleFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sLabel);
                if (sBType == "B2B" || sBType == "IMP")
                {
                    if (bITCEligibleFld)
                    {
                        sbQry.AppendFormat("ISNULL(theader.ITCEligible, 0) ITCEligible,");
                        sColumnsGroupBy += ",theader.ITCEligible ";
                    }
                    else
                    {
                        sbQry.AppendFormat("0 ITCEligible,");
                    }
                }
                else
                {
                    sbQry.AppendFormat("0 ITCEligible,");
                }

                sbQry.AppendFormat("");
                // With transaction-currency reporting, the 'Val' amounts are used as stored. In
                // the else branch every amount is multiplied by the line's exchange rate, or by 1
                // when no FX row exists. Both branches emit the same column names in the same
                // order, so the outer selects work with either.
                if (objPref.bReportTransCurrency)
                {
                    // Four cases follow, tested in order: IGST plus CGST or SGST mapped, IGST
                    // alone, both CGST and SGST, or none. The first three each emit IGST, CGST and
                    // SGST with their amounts, plus Rate, ValidRate and InvValue, and also
                    // TaxableValue when no taxable-value column is mapped.
                    if ((!(string.IsNullOrEmpty(sCrt)) || !(string.IsNullOrEmpty(sSrt))) && !(string.IsNullOrEmpty(sIrt)))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + sIrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // Rate is the IGST rate when it is positive on the line, and CGST plus
                        // SGST otherwise. A line with IGST 0, CGST 9 and SGST 9 gets 18.
                        sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSrt + ",0) as decimal(20,2))) END as Rate,");
                        // ValidRate is 1 only when that rate, after rounding, is one of the listed
                        // values. IGST 18 or CGST 2.5 plus SGST 2.5 gives 1, while 9 plus 8 gives
                        // 0.
                        sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCrt + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrt + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            // Without a mapped taxable-value column, the taxable value is
                            // back-calculated as 100 / rate × tax amount. Rate and amount are both
                            // in the GROUP BY, so each group holds one value of each; SUM
                            // multiplies both by the same row count and leaves the ratio
                            // unchanged. IGST 18 with an amount of 180 gives 100 / 18 × 180, about
                            // 1000.00. A zero rate sum makes NULLIF return NULL, and ISNULL then
                            // gives 0.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // InvValue falls back to the line's absolute mAmount2 when all three
                            // rates are zero. Otherwise it is the absolute tax amount plus the
                            // back-calculated taxable value, e.g. 180 + 1000 = 1180.
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIrt + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With a mapped taxable-value column, the IGST arm adds that column
                            // directly to the tax, while the CGST/SGST arm still back-calculates
                            // from the rates.
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIrt + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        // The base rate and 'Val' amount expressions of each mapped tax go into
                        // the GROUP BY in the same ISNULL form the select uses, so the grouped
                        // query accepts the CASTs around them.
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sIrt + ",0),ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sIrt.Replace("Input", "Val") + ",0),ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)");
                    }
                    else if (!(string.IsNullOrEmpty(sIrt)))
                    {
                        // IGST-only case: the CGST and SGST columns and their amounts are constant
                        // zeros, and Rate is the IGST rate.
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + sIrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) Rate,");
                        sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIrt + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // A line whose IGST rate is 0 takes its absolute mAmount2 as InvValue.
                            // Otherwise InvValue is the tax plus the back-calculated taxable
                            // value.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue," ,iYearId);
                        }                        
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sIrt + ",0),ISNULL(" + sIrt.Replace("Input", "Val") + ",0)");
                    }
                    else if (!(string.IsNullOrEmpty(sCrt)) && !(string.IsNullOrEmpty(sSrt)))
                    {
                        // CGST-and-SGST case: the IGST columns are zeros and Rate is CGST plus
                        // SGST, e.g. 6 + 6 = 12.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) Rate,");
                        sbQry.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCrt + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSrt + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            // A line whose CGST and SGST rates sum to 0 takes its absolute
                            // mAmount2. Otherwise InvValue is both tax amounts plus the
                            // back-calculated taxable value: 60 + 60 + 1000 = 1120 at 6% each.
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }                        
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)");
                    }
                    else
                    {
                        // With no usable rate mapping, every tax column, Rate and InvValue is
                        // zero, and ValidRate is 0.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    // Cess is the sum of whichever cess amounts are mapped: csrt, non-ad-valorem,
                    // state and state non-ad-valorem. Amounts of 10 and 5 give (10 + 5) = 15, and
                    // none mapped gives 0.
                    List<string> lstCess = new List<string>();
                    if (!string.IsNullOrEmpty(sCsrt))
                    {
                        lstCess.Add("CAST(ISNULL(" + sCsrt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // Unlike the other cess pieces, csrt also exposes its rate as CessRate,
                        // which the middle select adds to Rate.
                        sbQry.Append("CAST(ISNULL(" + sCsrt + ",0) as decimal(20,2)) CessRate,");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCsrt + ",0),ISNULL(" + sCsrt.Replace("Input", "Val") + ",0)");
                    }
                    else
                    {
                        sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(sCesNonAdvalTbl))
                    {
                        lstCess.Add("CAST(ISNULL(" + sCesNonAdvalTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCesNonAdvalTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (!string.IsNullOrEmpty(sStateCesTbl))
                    {
                        lstCess.Add("CAST(ISNULL(" + sStateCesTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        // State cess adds both its rate and its amount expressions to the GROUP
                        // BY; the other extra cess pieces add only the amount.
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sStateCesTbl + ",0),ISNULL(" + sStateCesTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtTbl))
                    {
                        lstCess.Add("CAST(ISNULL(" + sStateCesNonAdvlAmtTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sStateCesNonAdvlAmtTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (lstCess.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCess) + ")";
                        sbQry.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    // The tail makes sure the column list ends without a trailing comma. A mapped
                    // taxable-value column is written as TaxableValue, and with no tax mapping at
                    // all TaxableValue is 0. In every other case the comma after Cess is removed,
                    // because the rate branches above that back-calculate TaxableValue have
                    // already written it with a trailing comma.
                    if (!string.IsNullOrEmpty(sTxVal))
                    {
                        sbQry.AppendFormat("CAST((ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sTxVal.Replace("Input", "Val") + ",0)");
                    }
                    else if (string.IsNullOrEmpty(sCrt) && string.IsNullOrEmpty(sSrt) && string.IsNullOrEmpty(sIrt) && string.IsNullOrEmpty(sTxVal))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Drops the comma after 'Cess,' so that the next text, which starts with '
                        // ,', continues the list cleanly.
                        sbQry.Remove(sbQry.Length - 1, 1);
                    }
                    // Added in both currency branches, since the other branch multiplies by
                    // mCurrency.fExchangeRate outside any aggregate.
                    sGroupByColumns = sGroupByColumns + (",mCurrency.fExchangeRate");
                }
                else
                {
                    //GST Amounts Calculation

                    if ((!(string.IsNullOrEmpty(sCrt)) || !(string.IsNullOrEmpty(sSrt))) && !(string.IsNullOrEmpty(sIrt)))
                    {
                        // Each tax amount is the stored 'Val' times ISNULL(fExchangeRate, 1),
                        // rounded to two places. A 'Val' of 90 at exchange rate 2 gives 180; with
                        // no FX row it stays 90.
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount," +
                            "CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSrt + ",0) as decimal(20,2))) END as Rate,");
                        sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sCrt + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sSrt + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            // Same back-calculation as above, with the summed amount scaled first.
                            // IGST 18 and a summed amount of 90 at exchange rate 2 give 100 / 18 ×
                            // 180, about 1000.00.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIrt + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }                        
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sIrt + ",0) + ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sIrt + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sIrt + ",0),ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sIrt.Replace("Input", "Val") + ",0),ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)");
                    }
                    else if (!(string.IsNullOrEmpty(sIrt)))
                    {
                        // IGST-only case with scaled amounts; the CGST and SGST columns are zeros.
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(" + sIrt + ",0) as decimal(20,2)) Rate,");
                        sbQry.AppendFormat("CASE WHEN (CAST(ISNULL(" + sIrt + ", 0) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            // The zero-rate fallback takes ABS(mAmount2) without the exchange
                            // rate, while the other arm scales the tax and the taxable value.
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }                        
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN (ISNULL(" + sIrt + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sIrt + ",0),ISNULL(" + sIrt.Replace("Input", "Val") + ",0)");
                    }
                    else if (!(string.IsNullOrEmpty(sCrt)) && !(string.IsNullOrEmpty(sSrt)))
                    {
                        // CGST-and-SGST case with scaled amounts; the IGST columns are zeros.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSrt.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(" + sCrt + ",0) as decimal(20,2)) + CAST(ISNULL(" + sSrt + ",0) as decimal(20,2)) Rate,");
                        sbQry.AppendFormat("CASE WHEN ((CAST(ISNULL(" + sCrt + ", 0) as decimal(20, 2)) + CAST(ISNULL(" + sSrt + ", 0) as decimal(20, 2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(sTxVal))
                        {
                            sbQry.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCrt + ") as decimal(20, 2)) + cast(SUM(" + sSrt + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCrt.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSrt.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }                        
                        else
                        {
                            sbQry.AppendFormat("CASE WHEN ((ISNULL(" + sCrt + ",0) + ISNULL(" + sSrt + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCrt.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSrt.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCrt + ",0),ISNULL(" + sSrt + ",0),ISNULL(" + sCrt.Replace("Input", "Val") + ",0),ISNULL(" + sSrt.Replace("Input", "Val") + ",0)");
                    }
                    else
                    {
                        // Zero case, the same as in the transaction-currency branch.
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                    }
                    List<string> lstCess = new List<string>();
                    if (!string.IsNullOrEmpty(sCsrt))
                    {
                        // Every cess piece is scaled by the exchange rate inside its CAST, so the
                        // Cess sum is in the same currency as the tax amounts.
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCsrt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sbQry.Append("CAST(ISNULL(" + sCsrt + ",0) as decimal(20,2)) CessRate,");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCsrt + ",0),ISNULL(" + sCsrt.Replace("Input", "Val") + ",0)");
                    }
                    else
                    {
                        sbQry.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(sCesNonAdvalTbl))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesNonAdvalTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sCesNonAdvalTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (!string.IsNullOrEmpty(sStateCesTbl))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sStateCesTbl + ",0),ISNULL(" + sStateCesTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (!string.IsNullOrEmpty(sStateCesNonAdvlAmtTbl))
                    {
                        lstCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCesNonAdvlAmtTbl.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sStateCesNonAdvlAmtTbl.Replace("Input", "Val") + ",0)");
                    }
                    if (lstCess.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", lstCess) + ")";
                        sbQry.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        sbQry.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }

                    if (!string.IsNullOrEmpty(sTxVal))
                    {
                        // A mapped taxable value is scaled by the exchange rate too, so a stored
                        // 500 at rate 2 becomes 1000.
                        sbQry.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTxVal.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue ");
                        sGroupByColumns = sGroupByColumns + (",ISNULL(" + sTxVal.Replace("Input", "Val") + ",0)");
                    }
                    else if (string.IsNullOrEmpty(sCrt) && string.IsNullOrEmpty(sSrt) && string.IsNullOrEmpty(sIrt) && string.IsNullOrEmpty(sTxVal))
                    {
                        sbQry.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue ");
                    }
                    else
                    {
                        // Same trailing-comma removal as in the transaction-currency branch.
                        sbQry.Remove(sbQry.Length - 1, 1);
                    }
                    // Needed because every scaled amount above multiplies by this column outside
                    // an aggregate.
                    sGroupByColumns = sGroupByColumns + (",mCurrency.fExchangeRate");
                }

                // iShippingDetails is emitted as a constant column. Every piece added to sColumns
                // starts with ' ,', because the column list before it ends without a comma; a
                // caller-supplied sColumns must follow the same rule.
                sColumns = sColumns + " ," + iShippingDetails.ToString() + " iShippingDetails";
                // Mode 1 with a shipping-address master index of 0 or more takes the state from
                // the shipping address. Mode 2 takes the header StateName, and any other value
                // takes the party's GSTStateName. Each path adds the vAcctState join, the State
                // and iState columns, and their GROUP BY entries.
                if (iShippingDetails == 1 && iShippingAddrSeparateMaster > -1)
                {
                    string sTableName = string.Empty;
                    bool bShippingAddr = false;

                    // Only the first returned tag is read. A null list, an empty list or an empty
                    // TableName falls back to the party's GST state.
                    List<TagDetails> lstTags = objBLPref.GetTagsData(iCompId, iShippingAddrSeparateMaster, ref sLabel);
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            sTableName = lstTags[0].TableName;
                            if (!string.IsNullOrEmpty(sTableName))
                            {
                                bShippingAddr = true;
                            }
                        }
                    }
                    if (bShippingAddr)
                    {
                        // The tag row is found by tbody.iBodyId, so this join depends on tbody
                        // being joined before sTblJoin in the final text.
                        sTblJoin = sTblJoin + " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " tagShpAddr ON (tagShpAddr.iBodyId = tbody.iBodyId)";
                        // The view name is 'v' plus the tag's TableName, and the tag column is
                        // iTag plus the master index. Index 3 and TableName 'Addr' give vAddr
                        // joined on tagShpAddr.iTag3.
                        sTblJoin = sTblJoin + " LEFT JOIN v" + sTableName + " shpAddr ON shpAddr.iMasterId = tagShpAddr.iTag" + iShippingAddrSeparateMaster.ToString();
                        sTblJoin = sTblJoin + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = shpAddr.StateName";
                        // State is the function result for the shipping state's TIN when StateName
                        // is positive, and empty otherwise. iState is the TIN, with an empty value
                        // turned into 0.
                        sColumns = sColumns + " ,CASE WHEN (ISNULL(shpAddr.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,shpAddr.StateName,vAcctState.TIN";
                    }
                    else
                    {
                        // Fallback used when mode 1 finds no usable shipping table.
                        sTblJoin = sTblJoin + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                        sColumns = sColumns + " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                        sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                    }
                }
                else if (iShippingDetails == 2)
                {
                    //Voucher Header GSTStateName
                    sTblJoin = sTblJoin + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = theader.StateName";
                    // State comes from the voucher header's StateName.
                    sColumns = sColumns + " ,CASE WHEN (ISNULL(theader.StateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,theader.StateName,vAcctState.TIN";
                }
                else
                {
                    //GST State from Masters
                    sTblJoin = sTblJoin + " LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName";
                    // State comes from the party's GSTStateName.
                    sColumns = sColumns + " ,CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ";
                    sColumnsGroupBy += " ,bookac.GSTStateName,vAcctState.TIN";
                }
                //Query Columns
                sbQry.AppendFormat(" ");
                // Appended right after the tax columns, which end without a comma, and followed by
                // a comma so the fixed product columns can come next.
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sbQry.AppendFormat(sColumns + ",");
                }
                else
                {
                    sbQry.AppendFormat(",");
                }
                // Product category 0 or NULL is labelled 'Normal', 1 to 5 get the listed labels,
                // and any other value gives an empty string.
                sbQry.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // When the HSN-based item type setting is on, an HSN/SAC code that begins with
                // '99' marks a service; otherwise iProductType 1 does. Under the first rule '1299'
                // is Goods, because CHARINDEX returns 3, not 1.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    sbQry.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sbQry.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // With bReportUOM, the quantity is in the product's base unit and the unit comes
                // from its default base unit; otherwise the line's own unit and quantity are used.
                // The GROUP BY below switches columns in step.
                if (bReportUOM)
                {
                    sbQry.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    // B2C negates the stored quantity, so -5 becomes 5 and 5 becomes -5; other
                    // report types take the absolute value.
                    if (sBType == "B2C")
                    {
                        sbQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    sbQry.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (sBType == "B2C")
                    {
                        sbQry.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sbQry.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                // Gross is the absolute line gross rounded to two places, or 0 when missing.
                sbQry.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // Labels the line by tbody.TypeofPurchase. Because the WHERE clause keeps only 3,
                // 4 and 5, only 'Taxable Supply(T4)', 'CC Non Business' and 'CC Exempt Supply'
                // appear in the result.
                sbQry.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // The last select column ends without a comma, so FROM can follow directly.
                sbQry.Append("'Inward Supply' NatureofDocument,1 iStatus");
                sbQry.AppendFormat(" ");
                sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                // Inner joins, so a header with no data lines, or a line with no voucher
                // definition, is left out.
                sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body screen tables are named by voucher type and year, e.g.
                // iVoucherType 1280 and iYearId 3 give tCore_HeaderData1280_3. They are
                // left-joined, so lines without them keep NULLs and the ISNULL defaults apply.
                sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId",iVoucherType,iYearId);
                //Sub Ledger Logic - start
                if (bSubLedger)
                {
                    // With sub-ledgers, the booked party is the sub-ledger referenced by tag
                    // column iTag50 of the line.
                    sbQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    // Otherwise the booked party is the account in iBookNo. Every bookac column
                    // used above (GSTIN, sName, TypeofTaxpayers, iAccountType, GSTStateName,
                    // iTreeId) must exist in whichever view is joined.
                    sbQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the posting account from iCode and is the source of SalesPurAccount and
                // its code.
                sbQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (bValidateGSTIN)
                {
                    // Joined on the header's GSTIN state to match the bValidateGSTIN columns
                    // above.
                    sbQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    sbQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // Placed after theader, tbody and bookac, because the shipping-state joins refer
                // to them.
                sbQry.AppendFormat(" {0} ", sTblJoin);
                // Inner join, so only lines with an inventory row are returned.
                sbQry.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // Left join, so lines without an FX row get a NULL exchange rate, which the
                // ISNULL(…, 1) calls above treat as 1.
                sbQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sbQry.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // A line with several reference rows appears once per row, each with its own
                // PurRef and PurRefAmount.
                sbQry.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sSEDate is inserted as a ready SQL condition and must be valid against
                // tCore_Header_{year}, because the same text is reused in subquery y.
                sbQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Keeps lines whose reference type is 0 and, through ISNULL, lines with no
                // reference row at all.
                sbQry.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
                if (iMonthEndDate > 0)
                {
                    // The test is strictly more than 180 days: a voucher 181 days before the month
                    // end passes, and one 180 days before does not.
                    sbQry.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                }
                sbQry.Append(" AND (ISNULL(tbody.TypeofPurchase, 0) IN (3,4,5))");
                //Invoice Reconciliation Proposal
                if (bITCEligibleFld)
                    sbQry.Append(" AND (ISNULL(theader.ITCEligible, 0) NOT IN (1,2))");
                // Only lines with iAuthStatus 1 in headers with bVersion 0 and bSuspended 0 count.
                // Subqueries y and b repeat these tests, so references and payments come from
                // vouchers in the same state.
                sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows whose posting account, product or booked party has a non-zero iTreeId are
                // excluded; a missing master passes as 0.
                sbQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // The custom filter follows with a leading space. sCondition follows with none, so
                // it must start with its own separator, such as ' AND'.
                sbQry.AppendFormat(" " + sCustFilterQry);
                sbQry.AppendFormat(sCondition ?? "");
                // Lists every plain column the inner select reads outside SUM, in the forms used
                // there. Adding a column to the select without adding it here breaks the query.
                sbQry.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,refrn.iRef,refrn.mAmount,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                sbQry.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                sbQry.AppendFormat("vAcct.sName,bookac.sCode,vAcct.sCode,tbody.TypeofPurchase,");

                // Mirrors the quantity and unit source chosen by bReportUOM in the select.
                if (bReportUOM)
                {
                    sbQry.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    sbQry.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                // Mirrors the GSTIN and place-of-supply source chosen above.
                if (bValidateGSTIN)
                {
                    sbQry.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,bookac.GSTIN,");
                }
                else
                {
                    sbQry.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,");
                }
                sbQry.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // Prefixes a comma unless the collected text already starts with one. The
                // exchange-rate entry added in both currency branches means this text is never
                // empty.
                sbQry.AppendFormat(sGroupByColumns.Trim().StartsWith(",") ? sGroupByColumns : ("," + sGroupByColumns));
                // sColumnsGroupBy holds the shipping-state and ITCEligible entries plus anything
                // the caller passed; a leading comma is added here when it is missing.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sbQry.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : ("," + sColumnsGroupBy));
                }
                // y lists each type-0 reference number of every voucher header in the same date
                // range and voucher type. The inner join drops vouchers with no such reference,
                // and a voucher with two references doubles each of its x rows.
                sbQry.AppendFormat(")x JOIN (");
                sbQry.AppendFormat(" select tCore_Header_{0}.iHeaderId,tCore_Refrn_{0}.iRef PurRef", iYearId);
                sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId =tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbQry.AppendFormat(" AND (ISNULL(tCore_Refrn_{0}.iRefType,0) = 0)", iYearId);
                // Matching is by header only, which lets a line without its own reference borrow
                // one from its voucher for AdjustedRef.
                sbQry.Append(")y on y.iHeaderId = x.iHeaderId");
                // b sums, per reference number, the absolute amounts of all reference rows of type
                // above 1, across every voucher type. Only authorised, current vouchers dated on
                // or before iMonthEndDate count.
                sbQry.AppendFormat(")a LEFT JOIN (");
                // Month End Date
                sbQry.AppendFormat(" select tCore_Refrn_{0}.iRef AdjustedRef,ISNULL(SUM(ABS(tCore_Refrn_{0}.mAmount)), 0) PmtAmount", iYearId);
                sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQry.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQry.AppendFormat(" WHERE (tCore_Refrn_{0}.iRefType > 1) AND tCore_Header_{0}.iDate <= {1}", iYearId, iMonthEndDate);
                sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Grouping by iRef gives one row per reference, so the left join adds PmtAmount
                // without multiplying rows. Two payments of 300 and 290 against one reference give
                // 590.
                sbQry.AppendFormat(" GROUP BY tCore_Refrn_{0}.iRef", iYearId);
                sbQry.Append(")b on a.AdjustedRef = b.AdjustedRef");
                sbQry.Append(")c");

                string sQuery = sbQry.ToString();

                string sNumberedQuery = string.Empty;
                // Numbers the rows from 1 in ascending InvNo order over the finished query, whose
                // outer alias is t.
                sNumberedQuery = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                sNumberedQuery = sNumberedQuery + sQuery;
                sNumberedQuery = sNumberedQuery + " )t";

                // The wrapped query is run through objBLReg.GetBulkData, with sLabel passed by
                // reference to receive any message.
                DataSet ds = objBLReg.GetBulkData(sNumberedQuery, ref sLabel, iCompId);
                // Only a null DataSet counts as a failure here; a DataSet with no tables returns
                // the empty table created at the start.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtRet = ds.Tables[0];
                    }
                }
                else
                {
                    // Logs the current time and the message in sLabel, passes that message to
                    // strError and returns null.
                    Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + sLabel);
                    strError = sLabel;
                    return null;
                }
                return dtRet;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged the same way, its
                // message is copied to strError, and null is returned.
                Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3B180DaysNoPaymentPurchases - Query Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}

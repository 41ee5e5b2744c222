/*
 * Computes GST rates, tax amounts and taxable value for the lines of a single authorised receipt
 * voucher, for use against a refund payment. One method builds a three-level SQL query: the
 * innermost level derives each tax rate from stored tax amounts and reference amounts, the middle
 * level applies those rates to the caller's invoice value, and the outer level derives the taxable
 * value. Each result row becomes one ATADJAT3BInvoices. Failures are logged, copied into the ref
 * error string, and reported by returning null.
 */
using System.Collections.Generic;
using Focus.Conn;
using System;
using System.Data.SqlClient;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.TranSettings.DataStructs;
using System.Text;
using Focus.Transactions.BL;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// InvValue is used only for tax-inclusive rows and ExclusiveInvValue only for
        /// tax-exclusive rows, so a caller must pass the one that matches the voucher's
        /// InclusiveTax setting. ExclusiveInvValue defaults to 0, which gives zero amounts on
        /// exclusive rows.
        /// </summary>
        public List<ATADJAT3BInvoices> GetReceiptTaxesforRefundPayment(int iCompId, double InvValue, int iVoucherType, string sVoucherNo, ref string strError, double ExclusiveInvValue = 0.0)
        {
            string strLastErrorMsg = string.Empty;
            List<ATADJAT3BInvoices> objInvoice = new List<ATADJAT3BInvoices>();
            // dt starts empty, so a result set with no tables gives an empty list rather than
            // null.
            DataTable dt = new DataTable();
            try

            {
                string strQry = string.Empty;
                StringBuilder sbReceiptQry = new StringBuilder();

                sbReceiptQry.AppendFormat("SELECT IGSTRate,CGSTRate,SGSTRate,CessRate,Rate,IGSTAmount,CGSTAmount,SGSTAmount,Cess,");
                // Outer level. For exclusive rows the taxable value is the value minus all four
                // absolute tax amounts: 1180 − 180 = 1000. For inclusive rows it is the tax amount
                // scaled back by 100/rate, using IGST when its rate is positive and otherwise
                // CGST+SGST: 100/18 × 180 = 1000. A zero rate or zero amount turns into NULL
                // through NULLIF, and ISNULL then gives 0.
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(InclusiveTax, 0) = 0) THEN CAST((" + ExclusiveInvValue.ToString()  + " - (CAST(ISNULL(ABS(IGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(CGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(SGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(Cess), 0) as decimal(20, 2)))) as decimal(20, 2)) ELSE(CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(IGSTAmount as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20, 2)) + cast(SGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(CGSTAmount as decimal(20, 2)) + cast(SGSTAmount as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue");
                sbReceiptQry.AppendFormat(" FROM ( ");
                // Rate is the combined rate: IGST when it is positive, otherwise CGST plus SGST.
                sbReceiptQry.AppendFormat("SELECT a.InclusiveTax,a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE (a.CGSTRate + a.SGSTRate) END as Rate,");
                // For exclusive rows the value is first reduced by its tax share, Excl − |Excl| ×
                // sum/(100+sum), and then multiplied by this rate/100. With 1180 and rates 0/9/9/0
                // this is 1180 − 180 = 1000, and 1000 × 9/100 = 90 for a 9% head. For inclusive
                // rows it is InvValue × rate/(100+sum): 1180 × 9/118 = 90. The inclusive result
                // keeps five decimals and the exclusive result keeps two. IGST here and CGST, SGST
                // and Cess below use the same formula with a different rate.
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((" + ExclusiveInvValue.ToString() +  " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.IGSTRate) / 100) as decimal(20,2)) ELSE CAST(((" + InvValue.ToString() + " * a.IGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as IGSTAmount,");
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((" + ExclusiveInvValue.ToString() +  " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.CGSTRate) / 100) as decimal(20,2)) ELSE CAST(((" + InvValue.ToString() + " * a.CGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as CGSTAmount,");
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((" + ExclusiveInvValue.ToString() +  " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.SGSTRate) / 100) as decimal(20,2)) ELSE CAST(((" + InvValue.ToString() + " * a.SGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as SGSTAmount,");
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((" + ExclusiveInvValue.ToString() +  " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.CessRate) / 100) as decimal(20,2)) ELSE CAST(((" + InvValue.ToString() + " * a.CessRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as Cess");
                sbReceiptQry.AppendFormat(" FROM (");
                // The innermost level reads the body's stored tax amounts irt, crt, srt and csrt
                // as the IGST, CGST, SGST and Cess amounts.
                sbReceiptQry.AppendFormat("SELECT CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,");
                // For exclusive vouchers a rate is 100 × tax / |reference amount|. For inclusive
                // vouchers the tax amount is divided by the reference amount minus the tax heads
                // that apply, then multiplied by 100. For IGST those heads are IGST and Cess. The
                // terms are summed across the rows that share one group.
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate,", iYearId);
                // Inclusive example: reference 1180 with CGST 90 and SGST 90 gives 90 / (1180 −
                // 180) × 100 = 9. The CGST and SGST rates subtract CGST, SGST and Cess. The Cess
                // rate subtracts all four heads.
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as CGSTRate,", iYearId);
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as SGSTRate,", iYearId);
                // Every non-inclusive branch guards the divisor with NULLIF, so a zero reference
                // amount gives a rate of 0 rather than a divide-by-zero error.
                sbReceiptQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) * 100 as decimal(20, 2)))),0) ,0) END as CessRate,", iYearId);
                sbReceiptQry.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount,theader.InclusiveTax", iYearId);
                // {0} is the year id, so each table in this query is the year-specific copy.
                sbReceiptQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbReceiptQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbReceiptQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are also suffixed with the voucher type.
                // They are LEFT JOINed, so a voucher with no extension row gets a NULL
                // InclusiveTax, which is treated as exclusive (0).
                sbReceiptQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbReceiptQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // Each body row can match several reference rows. These are added up by the SUMs
                // above.
                sbReceiptQry.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // Keeps only headers whose GST flag has 0 or 6 in its high nibble. Apostrophes in
                // the voucher number are doubled so that it stays one SQL string literal, and a
                // null voucher number matches an empty one.
                sbReceiptQry.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND tCore_Header_{0}.sVoucherNo = '{2}' AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId, iVoucherType, (sVoucherNo ?? string.Empty).Replace("'", "''"));
                // Keeps only authorised lines (iAuthStatus 1) on headers with bVersion 0 that are
                // not suspended.
                sbReceiptQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbReceiptQry.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // Grouping on the four tax amounts and InclusiveTax merges lines with identical
                // tax amounts into one output row. Their rate terms are summed together.
                sbReceiptQry.AppendFormat(" GROUP BY tbody.irt, tbody.crt, tbody.srt, tbody.csrt, theader.InclusiveTax");
                sbReceiptQry.AppendFormat(")a ");
                sbReceiptQry.AppendFormat(")b");
                strQry = sbReceiptQry.ToString();
                // A null DataSet is the only query-failure signal checked here. The message comes
                // back through strLastErrorMsg.
                DataSet ds = objBLReg.GetData(strQry, ref strLastErrorMsg, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];


                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        objInvoice.Add(new ATADJAT3BInvoices()
                        {
                            IGSTRate = Convert.ToDouble(dr["IGSTRate"]),
                            CGSTRate = Convert.ToDouble(dr["CGSTRate"]),
                            SGSTRate = Convert.ToDouble(dr["SGSTRate"]),
                            CessRate = Convert.ToDouble(dr["CessRate"]),
                            Rate = Convert.ToDouble(dr["Rate"]),
                            IGSTAmount = Convert.ToDouble(dr["IGSTAmount"]),
                            CGSTAmount = Convert.ToDouble(dr["CGSTAmount"]),
                            SGSTAmount = Convert.ToDouble(dr["SGSTAmount"]),
                            Cess = Convert.ToDouble(dr["Cess"]),
                            TaxableValue = Convert.ToDouble(dr["TaxableValue"])
                        });
                    }
                    return objInvoice;
                }
                else
                {
                    // The error path logs the query message, passes it to the caller through
                    // strError, and returns null, so callers must tell null (failure) apart from
                    // an empty list (no matching lines).
                    FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] GetReceiptRatesforRefundPayment - Query Error :  : " + strLastErrorMsg);
                    strError = strLastErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a conversion error while filling the list, is logged
                // and reported in the same way as a query failure.
                FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] GetReceiptTaxesforRefundPayment : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
}

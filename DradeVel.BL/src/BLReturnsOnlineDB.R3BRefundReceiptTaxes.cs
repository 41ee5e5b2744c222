/*
 * Builds and runs one nested SQL query that works out GST rates, tax amounts and a taxable value
 * for one posted refund voucher, and returns them as ATADJAT3BInvoices rows. The innermost select
 * groups the voucher's body tax amounts with its reference amounts to recover the IGST, CGST, SGST
 * and cess rates. The middle select applies those rates to the passed invoice values to get tax
 * amounts. The outer select works the taxable value back from those amounts. The header's
 * InclusiveTax flag picks the formula at each level, and errors are logged and handed back through
 * strError.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Transactions;
using System.Security.Cryptography;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using System.Collections.Generic;
using Focus.TranSettings.BL;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        ///  This method is used to get the R3B receipt taxes for a refund payment
        /// </summary>
        public List<ATADJAT3BInvoices> GetR3BReceiptTaxesforRefundPayment(int iCompId, double InvValue, int iVoucherType, string sVoucherNo,ref string strError,double ExclusiveInvValue=0)
        {
            // Holds the error text from the data call; the catch block also copies it into
            // strError, so it must be declared outside the try.
            string strQueryError = string.Empty;
            // Returned in every case: empty when the query fails or finds nothing, and holding any
            // rows added before an exception.
            List<ATADJAT3BInvoices> _GSTNInvoiceList = new List<ATADJAT3BInvoices>();// Getting the List of Invoices            
            try
            {
                // Transaction tables are split by year, so the year id becomes the suffix of each
                // tCore table name below.
                int iYearId = FConvert.GetYearId(iCompId);
                // Doubling single quotes keeps a quote in the voucher number inside the quoted SQL
                // literal; a null voucher number is treated as an empty one.
                string strVoucherNo = (sVoucherNo ?? string.Empty).Replace("'", "''");

                StringBuilder sbBl = new StringBuilder();
                // The outer select passes the rates and amounts through and adds TaxableValue;
                // these AppendFormat calls take no arguments, so the text must not contain braces.
                sbBl.AppendFormat("SELECT IGSTRate,CGSTRate,SGSTRate,CessRate,Rate,IGSTAmount,CGSTAmount,SGSTAmount,Cess,");
                // Exclusive case: taxable value is ExclusiveInvValue minus all four absolute tax
                // amounts, e.g. 1180 - 180 IGST = 1000. Inclusive case: 100 / IGSTRate *
                // IGSTAmount, e.g. 100 / 18 * 180 = 1000, or CGST+SGST rates and amounts when
                // there is no IGST; NULLIF turns a zero rate into null, which ISNULL then makes 0.
                sbBl.AppendFormat("CASE WHEN (ISNULL(InclusiveTax, 0) = 0) THEN CAST((" + ExclusiveInvValue.ToString() + " - (CAST(ISNULL(ABS(IGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(CGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(SGSTAmount), 0) as decimal(20, 2)) + CAST(ISNULL(ABS(Cess), 0) as decimal(20, 2)))) as decimal(20, 2)) " +
                                "ELSE(CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(IGSTAmount as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE " +
                                "ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20, 2)) + cast(SGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(CGSTAmount as decimal(20, 2)) + cast(SGSTAmount as decimal(20, 2))), 0) as decimal(20,2))),0) " +
                                "END) END as TaxableValue");
                sbBl.AppendFormat(" FROM ( ");
                // Rate is the IGST rate when it is positive, else CGST plus SGST, so a row carries
                // a single combined rate either way.
                sbBl.AppendFormat("SELECT a.InclusiveTax,a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE (a.CGSTRate + a.SGSTRate) END as Rate," +
                    "CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) " +
                    "THEN CAST((((" + ExclusiveInvValue.ToString() + " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) " +
                        "/ (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.IGSTRate) / 100) as decimal(20,2)) " +
                    "ELSE CAST(((" + InvValue.ToString() + " * a.IGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) " +
                    "END as IGSTAmount,");
                // Same pattern as IGSTAmount, with the CGST rate as the final multiplier. In the
                // exclusive case, 1180 at 9% CGST, 9% SGST gives 1180 - 1180*18/118 = 1000, then
                // 1000*9/100 = 90.
                sbBl.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) " +
                    "THEN CAST((((" + ExclusiveInvValue.ToString() + " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) " +
                      "/ (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.CGSTRate) / 100) as decimal(20,2)) " +
                    "ELSE CAST(((" + InvValue.ToString() + " * a.CGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as CGSTAmount,");
                // Same formulas with the SGST rate; inclusive results keep five decimals,
                // exclusive ones are rounded to two.
                sbBl.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) " +
                    "THEN CAST((((" + ExclusiveInvValue.ToString() + " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) " +
                    "/ (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.SGSTRate) / 100) as decimal(20,2)) " +
                    "ELSE CAST(((" + InvValue.ToString() + " * a.SGSTRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) " +
                    "END as SGSTAmount,");
                // Cess follows the same formulas; cess is part of the total rate in both
                // denominators, so it lowers the base for the other three taxes too.
                sbBl.AppendFormat("CASE WHEN (ISNULL(a.InclusiveTax, 0) = 0) " +
                    "THEN CAST((((" + ExclusiveInvValue.ToString() + " - (CAST(ISNULL(ABS(" + ExclusiveInvValue.ToString() + "), 0) as decimal(20,2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20,2))) " +
                    "/ (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20,2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20,2)) +CAST(ISNULL(a.CessRate, 0) as decimal(20,2)))))) *a.CessRate) / 100) as decimal(20,2)) " +
                    "ELSE CAST(((" + InvValue.ToString() + " * a.CessRate) / (100 + a.IGSTRate + a.CGSTRate + a.SGSTRate + a.CessRate)) as decimal(20,5)) END as Cess");
                // Middle select. For each tax it first strips the total tax out of
                // ExclusiveInvValue (1180 at 18% gives 1000) and applies the rate to that base,
                // or, when tax is inclusive, takes InvValue * rate / (100 + total rate), e.g. 1180
                // * 18 / 118 = 180.
                sbBl.AppendFormat(" FROM (");
                // Innermost select, formatted with the year id. Exclusive: rate = 100 * tax /
                // |reference amount|, e.g. 100 * 180 / 1000 = 18. Inclusive: tax / (|amount| -
                // taxes) * 100, e.g. 180 / (1180 - 180) * 100 = 18. Which taxes are subtracted
                // differs per column, and a zero amount yields 0 through NULLIF and ISNULL.
                sbBl.AppendFormat("SELECT CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount " +
                      ", CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess," +
                      "CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate," +
                      "CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as CGSTRate," +
                      "CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as SGSTRate," +
                      "CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) * 100 as decimal(20, 2)))),0) ,0) END as CessRate,"
                      , iYearId);
                // Rates and the reference total are sums over all reference rows that share one
                // set of body tax amounts.
                sbBl.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount,theader.InclusiveTax", iYearId);
                sbBl.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbBl.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbBl.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // Header and body extension tables are named by both voucher type and year, so
                // iVoucherType picks the tables that hold InclusiveTax and the irt, crt, srt and
                // csrt amounts.
                sbBl.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbBl.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                // A left join, so body lines without reference rows still appear, with rates of 0
                // because their amount is null.
                sbBl.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // (0xf0 & iGSTFlag) / 16 takes bits 4 to 7 of the flag, and only voucher headers
                // where that value is 0 or 6 are kept.
                sbBl.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND tCore_Header_{0}.sVoucherNo = '{2}' AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId, iVoucherType, strVoucherNo);
                // Only authorised lines on current, unsuspended headers are counted.
                sbBl.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbBl.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // Grouping by the four body tax amounts and the flag gives one result row for each
                // distinct tax combination, not one per line.
                sbBl.AppendFormat(" GROUP BY tbody.irt, tbody.crt, tbody.srt, tbody.csrt, theader.InclusiveTax");
                sbBl.AppendFormat(")a ");
                sbBl.AppendFormat(")b");
                string strQuery = sbBl.ToString();
                // Runs the query for the company; strQueryError receives any query error text.
                DataSet ds = _BLReg.GetData(strQuery,ref strQueryError, iCompId);
                // An error is reported only when no data set or table comes back; an empty table
                // just leaves the list empty.
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable _dtTemp = ds.Tables[0];
                    if (_dtTemp != null && _dtTemp.Rows.Count > 0)
                    {
                        for (int row = 0; row < _dtTemp.Rows.Count; row++)
                        {
                            DataRow workRow = _dtTemp.Rows[row];
                            _GSTNInvoiceList.Add(new ATADJAT3BInvoices()
                            {
                                IGSTRate = Convert.ToDouble(workRow["IGSTRate"]),
                                CGSTRate = Convert.ToDouble(workRow["CGSTRate"]),
                                SGSTRate = Convert.ToDouble(workRow["SGSTRate"]),
                                CessRate = Convert.ToDouble(workRow["CessRate"]),
                                Rate = Convert.ToDouble(workRow["Rate"]),                               
                                IGSTAmount = Convert.ToDouble(workRow["IGSTAmount"]),
                                CGSTAmount = Convert.ToDouble(workRow["CGSTAmount"]),
                                SGSTAmount = Convert.ToDouble(workRow["SGSTAmount"]),
                                Cess = Convert.ToDouble(workRow["Cess"]),
                                TaxableValue = Convert.ToDouble(workRow["TaxableValue"]),

                            });
                        }
                    }
                }
                else
                {
                    // The query error is logged with a timestamp and passed back to the caller.
                    FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BReceiptTaxesforRefundPayment - Query Error :  : " + strQueryError);
                    strError = strQueryError;
                }
            }
            catch(Exception e)
            {
                // Only the exception message goes to the log; strError gets whatever query error
                // text was recorded before the failure, which may be empty.
                FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BReceiptTaxesforRefundPayment : " + e.Message);
                strError = strQueryError;
            }
            // Callers should check strError, because the same list object is returned whether or
            // not a failure occurred.
            return _GSTNInvoiceList;
        }
    }
}

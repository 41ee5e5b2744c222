/*
 * Lists purchase invoices of one voucher type that have later adjusting references, with the
 * amount still unsettled. The invoices must be older than 180 days and have ITC eligibility 3 or
 * 4. One SQL string joins two derived tables. pmt totals adjusting reference amounts per reference
 * up to the month end, and pur gives each invoice's original reference amount. The inner join on
 * the reference leaves out invoices with no adjustment. The query runs through objBLReg, and
 * failures are logged rather than thrown.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// sSEDate goes into the WHERE clause as is, so it must be a complete SQL condition.
        /// iMonthEndDate is an integer date that serves as both the adjustment cutoff and the age
        /// baseline. Returns null on failure.
        /// </summary>
        public DataTable Get3BRule37ReversalToReclaimedPurCrNoteBalance(int iCompId,int iVoucherType, string sSEDate, long iMonthEndDate)
        {
            string sError = string.Empty;
            DataTable dtResult = new DataTable();
            try
            {
                StringBuilder sbQuery = new StringBuilder();

                sbQuery.AppendFormat("SELECT distinct pur.VType,pur.InvNo,");
                // Both amounts are cast to two decimals before subtracting, so 1000.00 less 400.00
                // adjusted gives 600.00.
                sbQuery.AppendFormat("(CAST(ISNULL(PurAmount, 0) as decimal(20,2)) - CAST(ISNULL(PmtAmount, 0) as decimal(20,2))) PurBalanceAmount");
                sbQuery.AppendFormat(" FROM (");
                // ABS makes adjustments of either sign add up alike, so -300 and -100 total 400.
                sbQuery.AppendFormat(" select tCore_Refrn_{0}.iRef AdjustedRef,ISNULL(SUM(ABS(tCore_Refrn_{0}.mAmount)), 0) PmtAmount", iYearId);
                sbQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQuery.AppendFormat(" JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // Adjustments dated after the month end are kept out of the total.
                sbQuery.AppendFormat(" WHERE (tCore_Refrn_{0}.iRefType > 1) and tCore_Header_{0}.iDate <= {1}", iYearId,iMonthEndDate);
                sbQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbQuery.AppendFormat(" GROUP BY tCore_Refrn_{0}.iRef", iYearId);
                sbQuery.AppendFormat(" )pmt JOIN (");
                sbQuery.AppendFormat("SELECT refrn.iRef AdjustedRef,ISNULL(ABS(refrn.mAmount), 0) PurAmount,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo", iYearId);
                sbQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbQuery.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header-data table name depends on both the voucher type and iYearId.
                sbQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType,iYearId);
                sbQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} refrn ON refrn.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId,iVoucherType);
                // With the LEFT JOIN, a line with no reference row passes here, but its null
                // AdjustedRef never matches pmt.
                sbQuery.Append(" AND (ISNULL(refrn.iRefType,0) = 0)");
                if (iMonthEndDate > 0)
                {
                    // An invoice dated 181 days before the month end is kept, while one exactly
                    // 180 days before is not. With no month end, age is not checked.
                    sbQuery.AppendFormat(" AND (DATEDIFF(DAY, dbo.IntToDate(tCore_Header_{0}.iDate), dbo.IntToDate({1})) > 180)", iYearId, iMonthEndDate);
                }
                // A voucher type whose header has no ITCEligible field has no line marked 3 or 4.
                if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sError))
                {
                    sbQuery.Append(" AND (ISNULL(theader.ITCEligible, 0) IN (3,4))");
                }
                else
                {
                    // Forces an empty result instead of naming a column that does not exist.
                    sbQuery.Append(" AND 1 = 0");
                }
                sbQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                sbQuery.Append(")pur on pur.AdjustedRef = pmt.AdjustedRef");

                string sQuery = sbQuery.ToString();
                string sFinalQuery =string.Empty;
                // SNo numbers rows by invoice number after the inner DISTINCT has removed repeated
                // rows from multiple body lines.
                sFinalQuery = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                sFinalQuery += sQuery;
                sFinalQuery += " )t";

                DataSet ds = objBLReg.GetBulkData(sFinalQuery, ref sError, iCompId);
                if (ds != null)
                {
                    // A data set with no tables leaves dtResult as the empty table created above.
                    if (ds.Tables.Count > 0)
                        dtResult = ds.Tables[0];
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurCrNoteBalance - Query Error : " + sError);
                    return null;
                }

                return dtResult;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR3B] Get3BRule37ReversalToReclaimedPurCrNoteBalance - Query Error : " + ex.Message.ToString());
                // Null signals both query errors and exceptions to the caller.
                return null;
            }
        }
    }
}

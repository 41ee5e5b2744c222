/*
 * Builds and runs one large T-SQL query that lists vouchers of one voucher type as ATInvoices rows
 * for a company, then maps each result row into an ATInvoices object. The query has three layers.
 * An inner select gathers header, body, party, state, reference and currency data per voucher and
 * reference. A middle select left-joins reference rows from B2B, B2C and EXP section vouchers on
 * the same iRef and reduces net and tax amounts by what they matched. An outer select derives
 * TaxableValue and NumericPrefix. Preferences and GSTInvoiceReturns settings switch optional
 * columns, joins and filters on and off, so each optional column must be kept in step across every
 * select list and GROUP BY.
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
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns one ATInvoices per result row of company iCompId. The list is empty, never null,
        /// when nothing matches or anything fails. Query errors and exception messages are logged
        /// and written to strError rather than thrown. strError is only written on failure, so
        /// callers should clear it before the call and check it afterwards.
        /// </summary>
        public List<ATInvoices> GetR1ATInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // Created up front so every exit path, including the catch block, returns a list and
            // not null.
            List<ATInvoices> _lstATInvoices = new List<ATInvoices>();
            try
            {
                // The year id is the suffix of every year-partitioned table the query uses, e.g.
                // tCore_Header_{iYearId} and tCore_Refrn_{iYearId}, so each table name below is
                // formatted with it.
                int iYearId = FConvert.GetYearId(iCompId);
                // Serves as the ref buffer that helper calls fill with error text; it is cleared
                // before the returns check and reused by GetData.
                string sSql = string.Empty;
                // Extra GROUP BY columns collected while the inner select is built; each entry
                // starts with a comma so it can follow the fixed GROUP BY list.
                string sGroupBy = string.Empty;
                bool bItemTableValid = false;
                // The product and HSN/SAC filters need the body's Item column. The join to
                // vmCore_Product and those filters are only added when a filter was asked for and
                // the "Item" field check for this voucher type returns true. If the check fails,
                // both filters are skipped and vouchers for all products are returned.
                if (_InvoiceReturns.Filter != null)
                {
                    if (_InvoiceReturns.Filter.iProductMasterId > 0 || !string.IsNullOrWhiteSpace(_InvoiceReturns.Filter.sHSNSACCode))
                    {
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "Item", 0, ref sSql))
                        {
                            bItemTableValid = true;
                        }
                    }
                }
                // Caller-supplied SQL text is appended verbatim after the fixed conditions, so it
                // must be empty or begin with a conjunction such as AND.
                string sWhereCondition = string.Empty;
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereCondition = _InvoiceReturns.sWhereCondition;
                }
                // Null becomes an empty string and single quotes are doubled so the value can sit
                // inside the '...' literals emitted for Document and NatureofDocument; e.g.
                // Adv'Tax becomes Adv''Tax.
                string sBusinessType = (_InvoiceReturns.sBusinessType ?? string.Empty).Replace("'", "''");

                var sbATQuery = new StringBuilder();
                // Outer layer (alias c) over the middle select. NumericPrefix is 1 when VoucherNo
                // contains no character outside 0–9, e.g. "1045" gives 1 and "INV-7" gives 0.
                sbATQuery.Append("SELECT CASE WHEN (VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, InvDate, NetAmount, NewRefAmount,GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // MultiEntity is selected only when the tagging preference iTag is positive. The
                // same test guards the column in the middle and inner selects and in both GROUP BY
                // lists, so all of these places must change together.
                if (_Prefrences.iTag > 0)
                {
                    sbATQuery.Append("MultiEntity,");
                }
                sbATQuery.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                // Amounts are rounded to two decimals here, after the middle layer has done its
                // arithmetic at up to five decimals.
                sbATQuery.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // TaxableValue is recovered from tax and rate. With IGST it is 100 / IGSTRate *
                // IGSTAmount, otherwise 100 / (CGSTRate + SGSTRate) * (CGSTAmount + SGSTAmount).
                // For example, IGST 18% of 180 gives 1000.00, and 9% + 9% with 90 + 90 also gives
                // 1000.00. A zero rate or amount becomes NULL through NULLIF and ends as 0; cess
                // never enters the value.
                sbATQuery.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                sbATQuery.Append("OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                sbATQuery.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                sbATQuery.Append(",iFilingStatus");
                sbATQuery.Append(" FROM (");
                // Middle layer: each inner row a is left-joined to matching reference rows b.
                // SalInvNo, SalInvVName and the product columns are emitted as empty strings.
                sbATQuery.Append("select '' SalInvNo,'' SalInvVName,a.iDate,a.VName,a.VType,a.VoucherNo,a.InvDate,");
                // NetAmount is reduced by the matched amount. When NewRefAmount and b.Amount
                // differ, it becomes |NetAmount - b.Amount|, otherwise 0. For example,
                // NewRefAmount 1000, NetAmount 1180 and b.Amount 400 give 780, while b.Amount 1000
                // gives 0. With no b row, b.Amount counts as 0 and NetAmount keeps its absolute
                // value unless NewRefAmount is 0.
                sbATQuery.Append("CASE WHEN (CAST(ABS(ISNULL(a.NewRefAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) > 0) THEN CAST(ABS(ISNULL(a.NetAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) ELSE CAST(0 as decimal(20,2)) END as NetAmount, a.NewRefAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,");
                sbATQuery.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                sbATQuery.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                sbATQuery.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (_Prefrences.iTag > 0)
                {
                    sbATQuery.Append("a.MultiEntity,");
                }
                // Without a matched b row the inner IGSTAmount passes through. When IGSTRate > 0
                // and |NewRefAmount| differs from |b.Amount|, the IGST on the matched sum S =
                // SUM(|b.Amount|) is subtracted; in every other case the result is 0. With R the
                // sum of all four rates, exclusive-tax vouchers strip S*R/(100+R) from S and take
                // IGSTRate% of the rest, while inclusive ones subtract S*IGSTRate/(100+R).
                // Example: IGSTAmount 180, rate 18, R 18, S 590 gives 180 - 500*18/100 = 90 or 180
                // - 590*18/118 = 90.
                sbATQuery.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.IGSTAmount WHEN (ISNULL(a.IGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // CGSTAmount follows the same rules keyed on CGSTRate; a change to one of these
                // four expressions normally has to be mirrored in the other three.
                sbATQuery.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.CGSTAmount WHEN (ISNULL(a.CGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                sbATQuery.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.SGSTAmount WHEN (ISNULL(a.SGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                // Cess uses CessRate in the same formula, so a voucher with no cess rate gets 0
                // cess whenever a b row is matched.
                sbATQuery.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.Cess WHEN (ISNULL(a.CessRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is IGSTRate when positive, else CGSTRate + SGSTRate. ValidRate is 1 only
                // when that rate, rounded to two decimals, is one of the listed values, so 9 + 9 =
                // 18.00 counts while a computed 17.99 does not.
                sbATQuery.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                // CSGSTRate is recomputed here as the sum of the inner CGST and SGST rates; the
                // inner CSGSTRate column is not carried up.
                sbATQuery.Append("(a.CGSTRate + a.SGSTRate) CSGSTRate,a.ValidCustomerType,a.NilTax,a.iStatus,a.iFilingStatus");
                sbATQuery.Append(" FROM (");
                // Inner layer: one row per voucher, body tax set and reference. iRef is masked
                // with 0x7fffffff, which clears its top bit, and it is the key later matched
                // against the b select.
                sbATQuery.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", iYearId);
                if (_Prefrences.iTag > 0)
                {
                    sbATQuery.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId);
                }
                // bFocusOnlineReport picks the database function that formats InvDate:
                // fGST_GetDate normally, fGST_GetDateMonth for that report.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    sbATQuery.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    sbATQuery.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                // ValidCustomerType is 1 only when the party account's iAccountType is 5, 6 or 7.
                sbATQuery.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", iYearId);
                sbATQuery.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // Document and NatureofDocument both carry the escaped business type as a string
                // literal.
                sbATQuery.AppendFormat("'" + sBusinessType + "' Document,'" + sBusinessType + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // PlaceofSupply is the text from dbo.fGST_GetPOS for the state's TIN, with a blank
                // TIN passed as 0, and is produced only when the header names a place of supply.
                // ValidPlaceofSupply is 1 only when both the header id and the TIN are positive.
                sbATQuery.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                // With bReportTransCurrency the body tax columns irt, crt, srt and csrt are
                // reported as stored. The else branch multiplies each by mCurrency.fExchangeRate,
                // using 1 when the line has no currency row.
                if (_Prefrences.bReportTransCurrency)
                {
                    sbATQuery.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sbATQuery.AppendFormat(" CAST((ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    // The exact raw text "Advance Tax" selects rate formulas that divide by the
                    // reference amount itself. Every other business type divides by the reference
                    // amount less all tax.
                    if (_InvoiceReturns.sBusinessType == "Advance Tax")
                    {
                        // For exclusive-tax vouchers IGSTRate is SUM(100 * irt / |mAmount|), e.g.
                        // irt 180 on 1000 gives 18.00. For inclusive ones it is irt / (|mAmount| -
                        // (irt + csrt)) * 100, e.g. 180 / (1180 - 180) * 100 = 18.00. A zero
                        // reference amount becomes NULL through NULLIF and is reported as 0.
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate,", iYearId);
                        // CGSTRate and SGSTRate are computed the same way at five decimals, but
                        // for inclusive vouchers crt, srt and csrt are subtracted from the
                        // reference amount before dividing.
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                        // The inclusive CessRate subtracts all four tax columns from the reference
                        // amount before dividing.
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                        // Only this branch passes the header's InclusiveTax through; the other
                        // branch emits 0, which sends the middle layer to its exclusive-tax
                        // formula.
                        sbATQuery.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                    }
                    else
                    {
                        // Rates for other business types are 100 * tax / (|mAmount| - (irt + crt +
                        // srt + csrt)), rounded to three decimals and summed over the group. For
                        // example, mAmount 1180 with irt 180 gives 100 * 180 / 1000 = 18.000. If
                        // the reference amount equals the total tax, NULLIF nulls the divisor and
                        // the rate becomes 0.
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", iYearId);
                        sbATQuery.AppendFormat("0 as InclusiveTax,");
                    }
                    // NewRefAmount is the group's total absolute reference amount, which the
                    // middle layer compares with the matched b.Amount.
                    sbATQuery.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                    // The party's BusinessTypes maps 0 or NULL to B2B, 1 to B2C, 2 to EXP, and any
                    // other value to IMP.
                    sbATQuery.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                    // CSGSTRate is 100 * crt / total reference + 100 * srt / total reference, with
                    // each part 0 when its tax or the total is zero.
                    sbATQuery.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                    // For exclusive-tax vouchers NetAmount adds tax to the summed reference
                    // amount: irt + csrt when IGST is present, otherwise crt + srt + csrt, e.g.
                    // 1000 + 180 = 1180. For inclusive vouchers it is the summed reference amount
                    // alone.
                    sbATQuery.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST((ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST((ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                    // The exchange rate column is added to the grouping in both currency branches.
                    sGroupBy += ",mCurrency.fExchangeRate";
                }
                else
                {
                    // Each tax column is converted before rounding, e.g. 10 at an exchange rate of
                    // 80 becomes 800.00.
                    sbATQuery.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sbATQuery.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    if (_InvoiceReturns.sBusinessType == "Advance Tax")
                    {
                        // Same as the Advance Tax formulas above, except that each tax value is
                        // multiplied by the exchange rate; the reference amount itself is not
                        // converted.
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", iYearId);
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                        sbATQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                    }
                    else
                    {
                        // Same as the other-type rate formulas above, with every tax value
                        // converted by the exchange rate and the reference amount left as stored.
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", iYearId);
                        sbATQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", iYearId);
                        sbATQuery.AppendFormat("0 as InclusiveTax,");
                    }
                    sbATQuery.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                    sbATQuery.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                    sbATQuery.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                    // The converted tax is added to the unconverted summed reference amount for
                    // exclusive-tax vouchers.
                    sbATQuery.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                    sGroupBy += ",mCurrency.fExchangeRate";
                }
                // The amendment columns are fixed placeholders (empty strings and 0). SuspendedDoc
                // is 1 when bSuspended is positive, which is why bSuspended joins the grouping
                // next.
                sbATQuery.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                sbATQuery.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,");
                sGroupBy += string.Format(",tCore_Header_{0}.bSuspended", iYearId);
                // NilTax is 0 when IGST, CGST and SGST are all zero, with cess ignored, and 1
                // otherwise; iStatus is always 1.
                sbATQuery.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                // iFilingStatus holds bits 4–7 of iGSTFlag, i.e. (iGSTFlag & 0xF0) / 16; e.g. 0x63
                // gives 6.
                sbATQuery.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");
                sbATQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbATQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbATQuery.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are named per voucher type and year, as
                // tCore_HeaderData{iVoucherType}_{iYearId}. They supply PlaceofSupply,
                // InclusiveTax and the tax columns.
                sbATQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                sbATQuery.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                sbATQuery.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                // With sub-ledgers on, the party (bookac) comes from vmCore_SubLedger through the
                // body's tag row, and the format yields the column iTag50. Otherwise the party is
                // the account in the body's iCode.
                if (_Prefrences.bSubLedger)
                {
                    sbATQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbATQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sbATQuery.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", iYearId);
                }
                // vAcct is the account in iBookNo and is reported as SalesPurAccount.
                sbATQuery.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                // Reference rows supply iRef and mAmount. Because WHERE tests iRefType, body lines
                // without a reference row are dropped despite the LEFT JOIN.
                sbATQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                if (bItemTableValid)
                {
                    // bItem resolves the body's Item. Its iTreeId condition is added to
                    // sWhereCondition so it is emitted together with the caller's conditions.
                    sbATQuery.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    sWhereCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }
                // Currency rows are optional, which is why every use of fExchangeRate is wrapped
                // in ISNULL(..., 1).
                sbATQuery.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sStartEndDate is inserted as a complete boolean predicate; the same text also
                // limits the b select.
                sbATQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);


                // Cleared so that error text left by the Item field check is not carried into
                // later error reporting.
                sSql = string.Empty;
                // When returns are not enabled for the company, only headers whose iGSTFlag bits
                // 4–7 hold 0 or 6 are included.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref sSql))
                {
                    sbATQuery.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }

                // Only rows with iAuthStatus 1, bVersion 0 and reference type 0 or 1 are kept;
                // reference types above 1 are the ones matched by the b select.
                sbATQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Refrn_{0}.iRefType IN (0,1)", iYearId);
                // Rows are kept only when the book and party accounts have iTreeId 0 or are not
                // found.
                sbATQuery.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // Headers whose iDate is below this fixed value are excluded for every company and
                // year.
                sbATQuery.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // The product and HSN filters are emitted only when the bItem join exists. The HSN
                // code has its quotes doubled before being placed in the literal.
                if (bItemTableValid)
                {
                    if (_InvoiceReturns.Filter != null)
                    {
                        if (_InvoiceReturns.Filter.iProductMasterId > 0)
                        {
                            sbATQuery.AppendFormat(" AND bItem.iMasterId = {0}", _InvoiceReturns.Filter.iProductMasterId);
                        }
                        if (!string.IsNullOrWhiteSpace(_InvoiceReturns.Filter.sHSNSACCode))
                        {
                            sbATQuery.AppendFormat(" AND bItem.HSNSAC = '{0}'", _InvoiceReturns.Filter.sHSNSACCode.Replace("'", "''"));
                        }
                    }
                }
                // This filter applies only when tagging is on and a multi-entity master id is
                // chosen. A group id list, when present, replaces the single id.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sbATQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        // Everything but digits and commas is stripped, so "12, 15" becomes
                        // "12,15" and yields IN (12,15). A value without a comma becomes an
                        // equality test.
                        string sMultiEntityIds = new string(_InvoiceReturns.sMultiEntityGroupMasterIds.Where(ch => char.IsDigit(ch) || ch == ',').ToArray());
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sbATQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, sMultiEntityIds);
                        }
                        else
                        {
                            sbATQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, sMultiEntityIds);
                        }
                    }
                }

                // The caller's conditions, plus the item tree condition when present, are the last
                // part of the inner WHERE.
                sbATQuery.AppendFormat(" " + sWhereCondition);

                // Every non-aggregated column of the inner select must appear here, so adding a
                // plain column above means adding it here too. Grouping by the tbody tax columns
                // and iRef keeps body lines with different taxes or references apart.
                sbATQuery.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Header_{0}.iGSTFlag,", iYearId);
                sbATQuery.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                sbATQuery.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", iYearId);
                // At this point sGroupBy always begins with a comma, so it is appended as it
                // stands.
                sbATQuery.AppendFormat(sGroupBy.Trim().StartsWith(",") ? sGroupBy : "," + sGroupBy + "");
                if (_Prefrences.iTag > 0)
                {
                    sbATQuery.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                // The b select takes reference rows with iRefType above 1 from vouchers whose type
                // is listed under B2B, B2C or EXP in cGST_Sections, within the same date range. An
                // a row with no match keeps NULLs, which the middle formulas treat as no
                // adjustment.
                sbATQuery.Append(")a LEFT JOIN (");
                sbATQuery.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, cCore_Vouchers_{0}.sName InvVName", iYearId);
                sbATQuery.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbATQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbATQuery.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                sbATQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sbATQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", _InvoiceReturns.sStartEndDate, iYearId);
                sbATQuery.AppendFormat(" GROUP BY tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", iYearId);
                // Rows are matched only on the masked iRef from the inner layer.
                sbATQuery.Append(" )b on a.iRef = b.iRef");
                // The grouping includes b.iVoucherType and b.Amount, so one a row matched by b
                // rows of different amounts yields several output rows.
                sbATQuery.Append(" GROUP BY a.iFilingStatus,a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate, a.InclusiveTax, a.NewRefAmount, a.ValidCustomerType, a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers,");
                sbATQuery.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth");
                if (_Prefrences.iTag > 0)
                {
                    sbATQuery.Append(",a.MultiEntity");
                }
                sbATQuery.Append(" )c");

                string sResult = sbATQuery.ToString();

                // GetData runs the text for the company. On failure it leaves error text in sSql,
                // which is then logged and returned through strError.
                DataSet dsAT = _BLReg.GetData(sResult, ref sSql, iCompId);
                if (dsAT != null && dsAT.Tables.Count > 0)
                {
                    DataTable dtAT = dsAT.Tables[0];
                    // An empty result table leaves the list empty and strError untouched.
                    if (dtAT != null && dtAT.Rows.Count > 0)
                    {
                        _lstATInvoices = _BLGen.ConvertToList<ATInvoices>(dtAT);

                    }
                }
                else
                {
                    // A null or tableless result is treated as a query failure.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1ATInvoices - Query Error : " + sSql);
                    strError = sSql;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the text or converting rows, is
                // logged and reported without rethrowing.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1ATInvoices : " + ex.Message);
                strError = ex.Message;
            }

            // On failure this is still the empty list created at the start.
            return _lstATInvoices;
        }
    }
}

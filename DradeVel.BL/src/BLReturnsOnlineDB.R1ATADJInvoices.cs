/*
 * Builds and runs one nested SQL query that lists adjustments for the requested voucher type: rows
 * whose references are settled by B2B, B2C or EXP invoices dated in a different month. The inner
 * block reads the vouchers with their GST amounts and derives tax rates from them. The reference
 * block finds the invoices that settle those references, and the middle block splits the settled
 * amount into IGST, CGST, SGST and cess using those rates. The outer block adds the taxable value,
 * validity flags and product type. Optional clauses are switched by preferences and the request,
 * and failures come back through strError with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        //Get /ATADJ Report Main Data
        public List<ATADJInvoices> GetR1ATADJInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // Returned as it is when the query yields no rows or throws, so callers always get a
            // non-null list. strError is written only on failure, so its incoming value is kept on
            // success.
            List<ATADJInvoices> _Invoices = new List<ATADJInvoices>();
            try
            {
                #region Vaiables Declaration
                // The year id is the suffix of every per-year table name below, such as
                // tCore_Header_, tCore_Data_ and tCore_Refrn_, filled through the {0} or {1}
                // placeholders.
                int yearId = FConvert.GetYearId(iCompId);
                string sRslt = string.Empty;

                // True only when the filter asks for a product or an HSN/SAC code and the voucher
                // type has an Item field. If that check fails, the product and HSN filters are
                // dropped without an error and rows for all products are returned.
                bool bProductAvailable = false;

                if (_InvoiceReturns.Filter != null)
                {
                    if ((_InvoiceReturns.Filter.iProductMasterId > 0 || !string.IsNullOrWhiteSpace(_InvoiceReturns.Filter.sHSNSACCode)))
                    {
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "Item", 0, ref sRslt))
                            bProductAvailable = true;
                    }
                }

                string sAdditionalWhere = string.Empty;
                // Taken verbatim into the inner WHERE after all other conditions. A caller's
                // condition must therefore begin with a connective such as AND, and it may refer
                // only to tables and aliases of the inner block.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sAdditionalWhere = _InvoiceReturns.sWhereCondition;
                }

                #endregion Vaiables Declaration

                #region Select Qry and Body Data
                StringBuilder sbATADJQuery = new StringBuilder();
                // Outer level over the middle block c. NumericPrefix is 1 when VoucherNo holds
                // only digits: '1024' gives 1 and 'AT/12' gives 0. BusinessType here is the
                // literal 'Tax Paid', which replaces the B2B/B2C/EXP/IMP value computed in the
                // inner block.
                sbATADJQuery.AppendFormat("SELECT CASE WHEN (VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo,InvDate, NetAmount, GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, 'Tax Paid' BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // Product type and category come from the year's vGST_GetTopProduct view for the
                // settling invoice, matched on its number and voucher name. TOP 1 without ORDER BY
                // takes whichever matching row the view returns first.
                sbATADJQuery.AppendFormat("(SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo=SalInvNo and VName = SalInvVName) ProdType, (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=SalInvNo and VName = SalInvVName) ProdCategory,", yearId);
                // The MultiEntity column must appear at every level under the same iTag condition:
                // the outer, middle and inner selects and both GROUP BY lists. Otherwise a block
                // refers to a column the block below it does not produce.
                if (_Prefrences.iTag > 0)
                {
                    sbATADJQuery.Append("MultiEntity,");
                }
                sbATADJQuery.Append("'Advance Tax ADJ' Document,IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                sbATADJQuery.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // Taxable value is tax amount × 100 / rate, using IGST when its rate is positive
                // and CGST plus SGST otherwise. IGST 18% with 180.00 gives 100/18 × 180 = 1000.00,
                // and CGST 9% plus SGST 9% with 90 + 90 gives the same 1000.00. NULLIF turns a
                // zero rate or amount into NULL, and ISNULL then yields 0.
                sbATADJQuery.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                // When any of the IGST, CGST or SGST rates is positive, AdjAmount becomes all tax
                // amounts plus the taxable value: 180 + 1000 = 1180.00. When all three rates are
                // zero, it falls back to the amount summed in the middle block.
                sbATADJQuery.Append("CAST(ISNULL(IGSTAmount, 0) + ISNULL(CGSTAmount, 0) + ISNULL(SGSTAmount, 0) + ISNULL(Cess, 0) + (CASE WHEN ((ISNULL(IGSTRate, 0) + ISNULL(CGSTRate, 0) + ISNULL(SGSTRate, 0)) > 0) THEN (CASE WHEN (ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,2))),0) END) ELSE ISNULL(AdjAmount, 0) END) as decimal(20, 2)) AdjAmount,");
                sbATADJQuery.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                sbATADJQuery.Append(",iFilingStatus");
                sbATADJQuery.Append(" FROM (");
                // Middle level. It joins each inner row a to the settling invoice row b on the
                // reference and sums the invoice-side amounts, as absolute values, into AdjAmount.
                // SalInvNo and SalInvVName identify that invoice.
                sbATADJQuery.Append("select a.iDate,b.InvNo SalInvNo,b.InvVName SalInvVName,a.VType, a.VName,a.VoucherNo,a.InvDate,");
                sbATADJQuery.Append("CAST(SUM(ISNULL(ABS(b.Amount),0)) as decimal(20,2)) AdjAmount,a.NetAmount,");
                sbATADJQuery.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                sbATADJQuery.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (_Prefrences.iTag > 0)
                {
                    sbATADJQuery.Append("a.MultiEntity,");
                }
                // IGST share of the settled amount. Both branches reduce to amount × rate / (100 +
                // total rate). With 1180.00 settled and IGST at 18%, the first gives (1180 − 1180
                // × 18/118) × 18/100 = 180.00 and the second gives 1180 × 18/118 = 180.00. They
                // differ only in intermediate precision, two places against five. A zero or NULL
                // rate gives 0.
                sbATADJQuery.Append("CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // CGST share, using the same pattern. The denominator's total rate includes IGST
                // and cess, so with CGST 9 and SGST 9 on 1180.00 this gives 1180 × 9/118 = 90.00.
                sbATADJQuery.Append("CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                sbATADJQuery.Append("CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                // Cess uses the same formula with CessRate as the multiplier. Because the cess
                // rate is also in every denominator, a non-zero cess lowers the IGST, CGST and
                // SGST shares of the same amount.
                sbATADJQuery.Append("CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is IGST when that is positive and CGST + SGST otherwise. ValidRate is 1
                // only when that rate is one of the listed values, with CGST + SGST rounded to two
                // places before the test: 9 + 9 = 18.00 is valid, while 9 + 8.5 = 17.50 is not.
                // CSGSTRate uses plain addition, so it is NULL if either part is NULL.
                sbATADJQuery.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE CAST((a.CGSTRate + a.SGSTRate) as decimal(10,2)) END as Rate,CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN ISNULL(a.IGSTRate, 0) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END) ELSE(CASE WHEN (CAST(ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) as decimal(10,2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) END as ValidRate,(a.CGSTRate + a.SGSTRate) CSGSTRate, a.ValidCustomerType,a.NilTax,a.iStatus");
                sbATADJQuery.Append(",a.iFilingStatus");
                sbATADJQuery.Append(" FROM (");
                // Inner level over the requested voucher type, with one row per voucher, account,
                // body tax values and reference. The reference is masked with 0x7fffffff, which
                // keeps its low 31 bits.
                sbATADJQuery.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", yearId);
                if (_Prefrences.iTag > 0)
                {
                    sbATADJQuery.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", yearId);
                }
                // Online reports get the month form of the date from fGST_GetDateMonth, and other
                // callers get the full date from fGST_GetDate.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    sbATADJQuery.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", yearId);
                }
                else
                {
                    sbATADJQuery.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", yearId);
                }
                // ValidCustomerType is 1 only for accounts whose iAccountType is 5, 6 or 7.
                // CustomerName and CustomerVendor both carry the booking account's name.
                sbATADJQuery.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", yearId);
                sbATADJQuery.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // The request's business type is embedded as a SQL string literal with single
                // quotes doubled, so a quote inside the value stays within the literal. A null
                // value becomes an empty literal.
                sbATADJQuery.AppendFormat(" '" + (_InvoiceReturns.sBusinessType ?? string.Empty).Replace("'", "''") + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // The place-of-supply text is built from the state's TIN only when the header has
                // a place of supply, and an empty TIN is passed as 0. ValidPlaceofSupply is 1 only
                // when both the place and the TIN are positive.
                sbATADJQuery.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                // The body columns irt, crt and srt become IGSTAmount, CGSTAmount and SGSTAmount,
                // rounded to two places. csrt becomes Cess further down.
                sbATADJQuery.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                sbATADJQuery.AppendFormat(" CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");
                // For the "Advance Tax" business type, rates depend on the header's InclusiveTax
                // flag. When it is 0, rate = 100 × tax / |amount|, so irt 180 on 1000 gives 18.00.
                // Otherwise rate = tax / (|amount| − taxes) × 100, so irt 180 on 1180 gives 18.00.
                // The taxes removed differ by column: IGST removes irt and csrt, CGST and SGST
                // remove crt, srt and csrt, and cess removes all four.
                if (_InvoiceReturns.sBusinessType == "Advance Tax")
                {
                    sbATADJQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as CGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as SGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) * 100 as decimal(20, 2)))),0) ,0) END as CessRate,", yearId);
                    sbATADJQuery.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax, ");
                }
                else
                {
                    // Other business types always take the reference amount as tax-inclusive: rate
                    // = 100 × tax / (|amount| − all four taxes), rounded to three places, and
                    // InclusiveTax is reported as 0. For example, crt 90 and srt 90 on 1180 give
                    // 100 × 90 / 1000 = 9.000 each.
                    sbATADJQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", yearId);
                    sbATADJQuery.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", yearId);
                    sbATADJQuery.AppendFormat("0 as InclusiveTax,");
                }
                // This AdjAmount sums the group's absolute reference amounts. The middle block
                // replaces it with the invoice-side sum.
                sbATADJQuery.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) AdjAmount, CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", yearId);
                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP. NULL counts as 0 and so gives
                // B2B, and every other value gives IMP.
                sbATADJQuery.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                // This rate is computed against the summed reference amount: crt 90 and srt 90 on
                // 1000 give 9.00 + 9.00 = 18.00. A zero tax gives 0 through NULLIF and ISNULL.
                sbATADJQuery.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", yearId);
                // NetAmount adds the taxes to the summed amount only when InclusiveTax is 0. It
                // adds IGST plus cess when IGST is positive, and CGST, SGST and cess otherwise;
                // irt 180 on 1000 gives 1180.00. Inclusive amounts are taken as they stand.
                sbATADJQuery.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", yearId);
                // NilTax is 0 when the IGST, CGST and SGST amounts are all zero, and 1 otherwise;
                // cess is not counted. iStatus is always 1.
                sbATADJQuery.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                // iFilingStatus is bits 4 to 7 of iGSTFlag read as a number from 0 to 15: a flag
                // of 0x63 gives 0x60 / 16 = 6.
                sbATADJQuery.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");
                sbATADJQuery.AppendFormat(" FROM tCore_Header_{0}", yearId);
                sbATADJQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", yearId);
                sbATADJQuery.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", yearId);
                // The header and body extension tables are named by both the requested voucher
                // type and the year. They are LEFT JOINed, so their columns are NULL for vouchers
                // without extension rows.
                sbATADJQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, yearId);
                sbATADJQuery.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, yearId);
                sbATADJQuery.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply ");


                // With sub-ledgers, the booking party comes from the sub-ledger master through the
                // iTag50 column of the body's tag row. Otherwise it is the account in iCode. Both
                // use the alias bookac, so the rest of the query is the same either way.
                if (_InvoiceReturns.bSubLedger)
                {
                    sbATADJQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", yearId);
                    sbATADJQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", yearId, 50);
                }
                else //Ledger
                {
                    sbATADJQuery.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", yearId);
                }

                // vAcct is the account in iBookNo and supplies SalesPurAccount.
                sbATADJQuery.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", yearId);
                // Although this is a LEFT JOIN, the WHERE conditions on iRefType and mAmount drop
                // body rows that have no reference.
                sbATADJQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", yearId);

                // The item join exists only when bProductAvailable is true, and the product and
                // HSN filters below depend on bItem. The iTreeId condition goes into
                // sAdditionalWhere so that it lands after the fixed conditions.
                if (bProductAvailable)
                {
                    sbATADJQuery.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    sAdditionalWhere += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }

                sbATADJQuery.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", yearId);
                sbATADJQuery.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1}", yearId, _InvoiceReturns.iVoucherType);

                // Cleared so the message from the Item-field check is not carried into the returns
                // check or the query.
                sRslt = string.Empty;
                // When returns are not enabled, only vouchers whose iGSTFlag bits 4 to 7, computed
                // as above, equal 0 or 6 are kept.
                if (!_BLPref.IsReturnsEnabled(iCompId,ref sRslt))
                {
                    sbATADJQuery.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", yearId);
                }

                // Only authorised body rows of current, unsuspended headers are read, with
                // reference type 0 or 1 and a non-zero amount. The settling invoices in block b
                // use reference types above 1.
                sbATADJQuery.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0 AND tCore_Refrn_{0}.iRefType IN (0,1) and (ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) > 0)", yearId);
                // Rows whose booking account or book account has a non-zero iTreeId are left out;
                // NULL counts as 0.
                sbATADJQuery.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // A fixed lower bound on the stored iDate value, so vouchers below it are never
                // listed.
                sbATADJQuery.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", yearId);

                if (bProductAvailable)
                {
                    if (_InvoiceReturns.Filter != null)
                    {
                        if (_InvoiceReturns.Filter.iProductMasterId > 0)
                        {
                            sbATADJQuery.AppendFormat(" AND bItem.iMasterId = {0}", _InvoiceReturns.Filter.iProductMasterId);
                        }

                        if (!string.IsNullOrWhiteSpace(_InvoiceReturns.Filter.sHSNSACCode))
                        {
                            // Single quotes in the HSN/SAC code are doubled so that the code stays
                            // one SQL literal.
                            sbATADJQuery.AppendFormat(" AND bItem.HSNSAC = '{0}'", _InvoiceReturns.Filter.sHSNSACCode.Replace("'", "''"));
                        }
                    }
                }

                // The entity filter needs both the iTag preference and an entity id. A group id
                // list, when given, takes the place of that single id.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sbATADJQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", yearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        // Only digits, commas, spaces and hyphens are kept, so "12, 15;x" becomes
                        // "12, 15". The test below checks the unfiltered string for a comma, then
                        // uses IN for a list and equality for a single id.
                        string sMultiEntityIds = new string(_InvoiceReturns.sMultiEntityGroupMasterIds.Where(ch => char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '-').ToArray());
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sbATADJQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", yearId, sMultiEntityIds);
                        }
                        else
                        {
                            sbATADJQuery.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", yearId, sMultiEntityIds);
                        }
                    }
                }

                // The caller's condition and any item iTreeId condition are appended last, just
                // before the GROUP BY.
                sbATADJQuery.AppendFormat(" " + sAdditionalWhere);
                // Every non-aggregated column of the inner select is grouped, including the body
                // tax columns and the reference. A voucher with several references or tax lines
                // therefore yields several rows.
                sbATADJQuery.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Header_{0}.iGSTFlag,", yearId);
                sbATADJQuery.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                sbATADJQuery.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", yearId);
                if (_Prefrences.iTag > 0)
                {
                    sbATADJQuery.AppendFormat(",tCore_Data_{0}.iFaTag", yearId);
                }
                #endregion Select Qry and Body Data

                #region Ref Data
                // Block b lists the settling invoices' references, with their dates, absolute
                // amounts, numbers and voucher names.
                sbATADJQuery.Append(")a JOIN (");
                sbATADJQuery.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName", yearId);
                sbATADJQuery.AppendFormat(" FROM tCore_Header_{0}", yearId);
                sbATADJQuery.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", yearId);
                sbATADJQuery.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", yearId);
                sbATADJQuery.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", yearId);
                // sStartEndDate is inserted as a raw condition on the year's header table, so the
                // reporting period applies on the invoice side. The invoice voucher types come
                // from the year's cGST_Sections table for B2B, B2C and EXP.
                sbATADJQuery.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", _InvoiceReturns.sStartEndDate, yearId);
                sbATADJQuery.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", yearId);
                // The inner join keeps only rows whose reference is matched by an invoice
                // reference; the rest drop out.
                sbATADJQuery.Append(" )b on a.iRef = b.iRef");
                
                // Only the month parts of the two dates are compared, so an advance and an invoice
                // in the same month number are left out even when their years differ.
                sbATADJQuery.Append(" WHERE (DATEPART(mm, (dbo.fGST_GetDate(a.iDate))) <> DATEPART(mm, (dbo.fGST_GetDate(b.iDate))))"); 
                // Every non-aggregated column of the middle select must appear in this list.
                // Because b.Amount is included, invoice references with different amounts form
                // separate rows rather than one summed row.
                sbATADJQuery.Append(" GROUP BY a.iFilingStatus,a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate,a.InclusiveTax,a.AdjAmount,b.InvNo,b.InvVName,a.ValidCustomerType,a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");
                if (_Prefrences.iTag > 0)
                {
                    sbATADJQuery.Append(",a.MultiEntity");
                }
                sbATADJQuery.Append(" )c");
                #endregion Ref Data

                #region Execute and Get Data 
                string sSql = sbATADJQuery.ToString();

                // GetData leaves its message in sRslt. A null result, or one with no tables, is
                // treated as a query error.
                DataSet dsData = _BLReg.GetData(sSql, ref sRslt, iCompId);
                if (dsData != null && dsData.Tables.Count > 0)
                {
                    DataTable dtData = dsData.Tables[0];
                    // A table with no rows leaves the list empty and strError unchanged.
                    if (dtData != null && dtData.Rows.Count > 0)
                    {
                        // The DataTable's column names are the aliases built above, so renaming an
                        // alias changes what this conversion receives.
                        _Invoices = _BLGen.ConvertToList<ATADJInvoices>(dtData);
                    }
                }
                else
                {
                    // The query's result text is logged with a timestamp and also handed back
                    // through strError.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1ATADJInvoices - Query Error : " + sRslt);
                    strError = sRslt;
                }
                #endregion Execute and Get Data
            }
            catch (Exception Ex)
            {
                // Any exception raised while building or running the query ends here, including
                // one from the Item-field or returns check. The returned list is then still empty.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1ATADJInvoices : " + Ex.Message);
                strError = Ex.Message;
            }
            return _Invoices;
        }
    }
}

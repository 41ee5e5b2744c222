/*
 * Finds references on vouchers of a caller-chosen type that are settled by invoice references
 * dated in a different month, and returns them with rebuilt tax figures. Inner query a reads the
 * caller's voucher type with its references and derives each tax rate from the stored tax and the
 * reference amount. Inner query b reads invoice-side references from voucher types in the B2B, B2C
 * and EXP sections within the caller's date range. The two are joined on the reference id and kept
 * only when their months differ. A middle query recalculates tax amounts from the summed matched
 * amount and the rates. The outer query adds taxable value, adjusted total and product lookups
 * before the rows become ATADJAT3BInvoices.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        #region LiveView

        #region GetR3BATADJInvoices

        /// <summary>
        /// Returns an empty list when nothing matches or on failure, with strError holding the
        /// logged error text. _InvoiceReturns supplies the voucher type, date condition, extra
        /// WHERE text, business type and multi-entity filters. A positive _Prefrences.iTag adds the
        /// MultiEntity column at every level.
        /// </summary>
        public List<ATADJAT3BInvoices> GetR3BATADJInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            string strQString = string.Empty;
            List<ATADJAT3BInvoices> lstInvoices = new List<ATADJAT3BInvoices>();
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);

                string sWhereCondition = string.Empty;
                // Whitespace-only conditions are discarded; otherwise the text is appended
                // verbatim after the fixed filters of query a.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereCondition = _InvoiceReturns.sWhereCondition;
                }

                // Single quotes are doubled so the value can sit inside the quoted literals of the
                // Document and NatureofDocument columns. For example, Adv't becomes Adv''t, and
                // null becomes empty.
                string sBusinessType = (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''");

                StringBuilder strSQry = new StringBuilder();
                // The outer level projects the columns of derived table c. Its TaxableValue and
                // AdjAmount are computed from the middle level's rounded amounts.
                strSQry.AppendFormat("SELECT SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, VoucherDate, NetAmount, GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,", iYearId);
                // In SQL each '' is an empty string, so these correlated lookups compare VoucherNo
                // and VName with the invoice number and name. Each takes the type or category of
                // the first matching product.
                strSQry.AppendFormat("(SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo='' + SalInvNo + '' and VName = '' + SalInvVName + '') ProdType, (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo='' + SalInvNo + '' and VName = '' + SalInvVName + '') ProdCategory,", iYearId);
                // MultiEntity must be added at all three levels and in both GROUP BY lists
                // whenever iTag is positive, or the outer references fail.
                if (_Prefrences.iTag > 0)
                {
                    strSQry.Append("MultiEntity,");
                }
                strSQry.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                strSQry.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // TaxableValue is 100 / rate * tax, using IGST when its rate is positive and CGST
                // plus SGST otherwise. For example, CGST 9 + SGST 9 with taxes 9 + 9 gives 100 /
                // 18 * 18 = 100.00. Zero rates or zero tax become NULL through NULLIF and end as
                // 0.
                strSQry.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                // AdjAmount is rebuilt as the three taxes plus cess plus the taxable value from
                // the same formula. For example, 18 + 0 + 0 + 0 + 100 = 118.00. Only when all
                // rates are zero does it fall back to the middle level's summed amount.
                strSQry.Append("CAST(ISNULL(IGSTAmount, 0) + ISNULL(CGSTAmount, 0) + ISNULL(SGSTAmount, 0) + ISNULL(Cess, 0) + (CASE WHEN ((ISNULL(IGSTRate, 0) + ISNULL(CGSTRate, 0) + ISNULL(SGSTRate, 0)) > 0) THEN (CASE WHEN (ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,2))),0) END) ELSE ISNULL(AdjAmount, 0) END) as decimal(20, 2)) AdjAmount,");
                strSQry.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                strSQry.Append(" FROM (");
                // The middle level groups joined a and b rows per reference and invoice, summing
                // the matched invoice-side amounts into AdjAmount.
                strSQry.Append("select a.iDate,b.InvNo SalInvNo,b.InvVName SalInvVName,a.VType, a.VName,a.VoucherNo,a.InvDate VoucherDate,");
                strSQry.Append("CAST(SUM(ISNULL(ABS(b.Amount),0)) as decimal(20,2)) AdjAmount,a.NetAmount,");
                strSQry.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                strSQry.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (_Prefrences.iTag > 0)
                {
                    strSQry.Append("a.MultiEntity,");
                }
                // Take rate r, total rate R = IGST + CGST + SGST + cess, and summed amount S. Both
                // branches come to S * r / (100 + R). The first computes it as (S - S * R / (100 +
                // R)) * r / 100 and rounds to two places; the second computes it directly at five
                // places. For example, S = 118 with IGST 18 and the rest 0 gives 18. The next
                // three columns repeat this for CGST, SGST and cess.
                strSQry.Append("CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                strSQry.Append("CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                strSQry.Append("CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                strSQry.Append("CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is IGST when positive, else CGST plus SGST. ValidRate is 1 only when that
                // value is in the fixed list.
                strSQry.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                strSQry.Append("(a.CGSTRate + a.SGSTRate) CSGSTRate,a.ValidCustomerType,a.NilTax,a.iStatus");
                strSQry.Append(" FROM (");
                // Query a yields one row per voucher reference, with the top bit of iRef cleared
                // before it is used to join with b.
                strSQry.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", iYearId);
                if (_Prefrences.iTag > 0)
                {
                    strSQry.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId);
                }
                // InvDate comes from fGST_GetDateMonth, and ValidCustomerType is 1 only for
                // account types 5, 6 and 7.
                strSQry.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", iYearId);
                strSQry.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                strSQry.AppendFormat("'" + sBusinessType + "' Document,'" + sBusinessType + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // Place of supply uses the state's TIN only when the header has a PlaceofSupply,
                // and an empty TIN reads as 0. ValidPlaceofSupply is 1 only when both the header
                // value and the TIN are positive.
                strSQry.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                strSQry.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                strSQry.AppendFormat(" CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");

                // The unescaped business type picks the rate formula, and a missing exchange rate
                // counts as 1. For Advance Tax without inclusive tax the rate is 100 * exchange
                // rate * tax / amount, e.g. 100 * 18 / 100 = 18. With inclusive tax it is tax /
                // (amount - taxes) * 100, e.g. 18 / (118 - 18) * 100 = 18.
                if (_InvoiceReturns.sBusinessType == "Advance Tax")
                {
                    strSQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", iYearId);
                    strSQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                    strSQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                    strSQry.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                    strSQry.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                }
                else
                {
                    // Other business types always use tax / amount * 100 at three decimals and
                    // report InclusiveTax as 0.
                    strSQry.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as IGSTRate,", iYearId);
                    strSQry.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CGSTRate,", iYearId);
                    strSQry.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as SGSTRate,", iYearId);
                    strSQry.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CessRate,", iYearId);
                    strSQry.AppendFormat("0 as InclusiveTax,");
                }
                // AdjAmount here is the sum of absolute reference amounts, while Cess is the
                // stored cess times the exchange rate.
                strSQry.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) AdjAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                // BusinessTypes 0 (or NULL), 1 and 2 map to B2B, B2C and EXP; any other value
                // becomes IMP.
                strSQry.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                // CSGSTRate adds the CGST and SGST rates, each 100 * tax / summed amount rounded
                // to two places. For example, 9 and 9 on 100 give 18.
                strSQry.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                // With exclusive tax, NetAmount adds the converted taxes to the summed amount:
                // IGST plus cess when IGST is present, otherwise CGST plus SGST plus cess. For
                // example, 18 + 100 = 118. Inclusive amounts are taken as they are.
                strSQry.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                // NilTax is 0 when IGST, CGST and SGST are all zero or missing, else 1. iStatus is
                // always 1.
                strSQry.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                strSQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strSQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strSQry.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The extension tables are chosen by the caller's voucher type, so that type must
                // have its own header and body data tables.
                strSQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                strSQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                strSQry.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                // The counterparty comes either from the sub-ledger in the CustomerVendor tag
                // column or from the body's iCode account, and both use alias bookac.
                if (_InvoiceReturns.bSubLedger)
                {
                    strSQry.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strSQry.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, (int)GLTags.CustomerVendor);
                }
                else
                {
                    strSQry.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", iYearId);
                }
                // vAcct is the body's book account, reported as SalesPurAccount.
                strSQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                strSQry.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // A missing currency row leaves fExchangeRate NULL, which every formula treats as
                // 1.
                strSQry.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // Only headers whose iGSTFlag bits 4 to 7 equal 0 or 6 qualify. For example, (0x65
                // & 0xF0) / 16 = 6.
                strSQry.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId, _InvoiceReturns.iVoucherType);
                // Side a keeps reference types 0 and 1 with a non-zero amount. Side b takes types
                // above 1, so the two sides never share a reference row.
                strSQry.AppendFormat(" AND tCore_Refrn_{0}.iRefType IN (0,1) and (ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) > 0) ", iYearId);
                // Only authorised, current, unsuspended vouchers are read, and both accounts must
                // have an iTreeId of 0 or none.
                strSQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                strSQry.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // Headers dated before the fixed iDate value are excluded.
                strSQry.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // The multi-entity filter applies only when iTag and the master id are both
                // positive. A comma-separated group list gives an IN filter and a single group id
                // gives an equality. An empty group list falls back to iMultiEntityMasterId.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                        strSQry.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    else
                    {
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                            strSQry.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        else
                            strSQry.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                    }
                }
                // sWhereCondition follows the fixed AND filters, so it needs its own leading
                // connector. It is read as a format string, so braces in it count as placeholders.
                strSQry.AppendFormat(sWhereCondition ?? "");
                // Grouping keeps one row per voucher, reference, tax values and exchange rate, so
                // the SUMs above total the reference amounts within each group.
                strSQry.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,", iYearId);
                strSQry.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                strSQry.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", iYearId);
                strSQry.AppendFormat(",mCurrency.fExchangeRate");
                if (_Prefrences.iTag > 0)
                {
                    strSQry.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                strSQry.Append(")a JOIN (");
                // Side b reads invoice-side references of voucher types listed under the B2B, B2C
                // and EXP sections, restricted by the caller's start and end date condition.
                strSQry.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName", iYearId);
                strSQry.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strSQry.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strSQry.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                strSQry.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strSQry.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", _InvoiceReturns.sStartEndDate, iYearId);
                strSQry.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", iYearId);
                // The join is on iRef, so a reference in a without a matching reference in b drops
                // out.
                strSQry.Append(" )b on a.iRef = b.iRef");
                // Only pairs whose two dates fall in different months are kept, e.g. an April
                // voucher settled by a May invoice.
                strSQry.Append(" WHERE (DATEPART(mm, (dbo.fGST_GetDate(a.iDate))) <> DATEPART(mm, (dbo.fGST_GetDate(b.iDate))))");
                strSQry.Append(" GROUP BY a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate,a.InclusiveTax,a.AdjAmount,b.InvNo,b.InvVName,a.ValidCustomerType,a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");
                if (_Prefrences.iTag > 0)
                {
                    strSQry.Append(",a.MultiEntity");
                }
                strSQry.Append(" )c");
                string strQ = strSQry.ToString();
                // strQString receives the error text when no DataSet comes back.
                DataSet dsProduct = _BLReg.GetData(strQ, ref strQString, iCompId);
                if (dsProduct != null && dsProduct.Tables.Count > 0)
                {
                    DataTable dtProduct = dsProduct.Tables[0];
                    if (dtProduct != null && dtProduct.Rows.Count > 0)
                    {
                        lstInvoices = _BLGen.ConvertToList<ATADJAT3BInvoices>(dtProduct);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BATADJInvoices - Query Error : " + strQString);
                    strError = strQString;
                }
            }
            catch (System.Exception ex)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BATADJInvoices : " + ex.Message);
                strError = ex.Message;
            }
            // The same list instance is returned empty when there are no rows or after an
            // exception.
            return lstInvoices;
        }
        #endregion
        #endregion
    }
}

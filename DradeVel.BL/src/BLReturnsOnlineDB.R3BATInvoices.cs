/*
 * Builds one SQL query over year-specific tables, runs it for a company and returns the rows as
 * ATADJAT3BInvoices. The query has three levels. The innermost, aliased a, has one row per
 * reference of the chosen voucher type and works out tax rates, tax amounts and net amounts. The
 * middle level joins each reference to settling references, aliased b, from B2B, B2C, EXP and IMP
 * voucher types, and reduces the tax by the share those settlements cover. The outer level,
 * aliased c, works out a taxable value back from the remaining tax. Failures are logged and
 * reported through strError, and an empty list is returned.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// iCompId selects the year tables, and _Prefrences.iTag switches the MultiEntity column
        /// on. _InvoiceReturns supplies the date condition, voucher type, business type and
        /// filters. The method returns an empty list when there are no rows or when it fails. It
        /// sets strError only on failure and never clears it.
        /// </summary>
        public List<ATADJAT3BInvoices> GetR3BATInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            string sQuery = string.Empty;
            // Stays empty unless the query returns rows, so every failure path hands back an empty
            // list rather than null.
            List<ATADJAT3BInvoices> oB2BInvoices = new List<ATADJAT3BInvoices>();
            try
            {
                // The year id is appended to every core table name, so all data read comes from
                // that company's year tables.
                int iYearId = FConvert.GetYearId(iCompId);
                string strGSTTags = string.Empty;
                string strMapTo = string.Empty;
                string replaceformattings = string.Empty;
                string strGstFlags = string.Empty;
                string sWhereCondition = string.Empty;
                string strFDate = string.Empty;
                string strTDate = string.Empty;
                string CGSTMapping = string.Empty;

                // Optional caller SQL that goes after the generated WHERE filters and before the
                // inner GROUP BY. It must continue the condition, for example starting with AND,
                // and it may refer only to the inner query's tables.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereCondition = _InvoiceReturns.sWhereCondition;
                }

                StringBuilder strB = new StringBuilder();
                // Outer level: this column list must match the names produced by the middle level
                // a. SalInvNo and SalInvVName are always empty strings.
                strB.Append("SELECT SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, VoucherDate, NetAmount, NewRefAmount,GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // The same iTag test adds MultiEntity here and in the middle select, the inner
                // select, the inner GROUP BY and the middle GROUP BY. Changing one of these
                // without the others leaves the SQL invalid.
                if (_Prefrences.iTag > 0) { strB.Append("MultiEntity,"); }
                strB.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                strB.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // TaxableValue is rebuilt from the tax as 100 / rate * amount. For example,
                // IGSTRate 18 and IGSTAmount 180 give 1000. With no IGST it uses the CGST and SGST
                // totals, so 9+9 and 90+90 also give 1000. NULLIF turns a zero rate or amount into
                // NULL, which ISNULL then makes 0, so a zero never reaches the division.
                strB.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE " +
                    "CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                strB.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                strB.Append(" FROM (");
                // Middle level: pairs each reference row from a with the settling rows from b that
                // share its iRef.
                strB.Append("select '' SalInvNo,'' SalInvVName,a.iDate,a.VName,a.VType,a.VoucherNo,a.InvDate VoucherDate,");
                // NetAmount becomes the remainder |NetAmount - b.Amount| while NewRefAmount still
                // differs from b.Amount, and 0 once they are equal. For example, 1180 with a
                // settlement of 590 leaves 590. With no b row, b.Amount counts as 0, so a nonzero
                // reference keeps its NetAmount. AdjAmount is always 0.
                strB.Append("CASE WHEN (CAST(ABS(ISNULL(a.NewRefAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) > 0) THEN CAST(ABS(ISNULL(a.NetAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) ELSE CAST(0 as decimal(20,2)) END as NetAmount, a.NewRefAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,");
                strB.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                strB.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (_Prefrences.iTag > 0) { strB.Append("a.MultiEntity,"); }
                // With no matching b row, iVoucherType is NULL and the IGST is kept. When there is
                // a match and the amounts differ, the tax share of the settled sum is subtracted.
                // Exclusive rows strip the total rate first: 590 - 590*18/118 = 500, and
                // 500*18/100 = 90, so 180 becomes 90. Inclusive rows subtract 590*18/118 = 90
                // directly but keep five decimals. A zero rate or a fully settled reference gives
                // 0.
                strB.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.IGSTAmount WHEN (ISNULL(a.IGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // Same reduction for CGST. For example, CGSTAmount 90 with rates 9+9 and a
                // settlement of 590 loses 590*9/118 = 45.
                strB.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.CGSTAmount WHEN (ISNULL(a.CGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                // Same reduction for SGST, using SGSTRate against the same total rate.
                strB.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.SGSTAmount WHEN (ISNULL(a.SGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                // Same reduction for cess, using CessRate; a row with no cess rate gets 0 once any
                // settlement matches.
                strB.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.Cess WHEN (ISNULL(a.CessRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is the IGST rate, or CGST plus SGST when there is no IGST. ValidRate is 1
                // only when that rate, cast to two decimals, is one of the listed values.
                // CSGSTRate is recomputed here from a's rates.
                strB.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE CAST((a.CGSTRate + a.SGSTRate) as decimal(10,2)) END as Rate,CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN ISNULL(a.IGSTRate, 0) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END) ELSE(CASE WHEN (CAST(ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) as decimal(10,2))) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) END as ValidRate,(a.CGSTRate + a.SGSTRate) CSGSTRate, a.ValidCustomerType,a.NilTax,a.iStatus");
                strB.Append(" FROM (");
                // Inner level: iRef is the key later matched against b, and VName and VType come
                // from the voucher master.
                strB.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,",
                iYearId);
                if (_Prefrences.iTag > 0) { strB.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId); }
                // ValidCustomerType is 1 only for the listed account types of the party account
                // bookac.
                strB.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", iYearId);
                strB.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // sBusinessType is written as a SQL literal into both Document and
                // NatureofDocument. Its single quotes are doubled so the value stays one literal,
                // and null becomes an empty string.
                strB.AppendFormat("'" + (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' Document,'" + (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // PlaceofSupply text is filled only when the header has a place of supply.
                // iPlaceofSupply is 0 when the state TIN is NULL or empty. ValidPlaceofSupply
                // needs both the header value and the TIN to be positive.
                strB.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                // Tax amounts are scaled by the exchange rate, which is 1 when there is no FX row,
                // and rounded to two decimals.
                strB.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                strB.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                // Exact, case-sensitive match; any other text takes the else branch.
                if (_InvoiceReturns.sBusinessType == "Advance Tax")
                {
                    // Exclusive rows compute rate = 100 * IGST / |reference amount|, so 180 on
                    // 1000 gives 18. Inclusive rows first take the tax out of the amount: 180 /
                    // (1180 - 180) * 100 = 18. The results are summed over the group, and a zero
                    // reference amount yields 0 through NULLIF.
                    strB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", iYearId);
                    // For inclusive rows the CGST rate removes CGST, SGST and cess from the
                    // amount. For example, 90 / (1180 - 90 - 90) * 100 = 9.
                    strB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId); //CGST
                    strB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId); //SGST
                    // For inclusive rows the cess rate removes all four taxes from the amount
                    // before dividing.
                    strB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                    strB.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                }
                else
                {
                    // Other business types always divide the tax by the reference amount, so 180
                    // on 1000 gives 18. InclusiveTax is fixed at 0, so the middle level always
                    // uses the exclusive reduction for them.
                    strB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as IGSTRate,", iYearId);
                    strB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CGSTRate,", iYearId);
                    strB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as SGSTRate,", iYearId);
                    strB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CessRate,", iYearId);
                    strB.AppendFormat("0 as InclusiveTax,");
                }
                // NewRefAmount is the group's total of absolute reference amounts, which the
                // middle level compares with b.Amount.
                strB.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP, with NULL counted as 0. Every
                // other value becomes IMP.
                strB.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                // CSGSTRate is the CGST percentage plus the SGST percentage of the reference
                // total, each rounded to two decimals and 0 when its tax is zero.
                strB.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                // Exclusive rows add the tax to the reference total: IGST 180 plus cess 0 on 1000
                // gives 1180. Rows without IGST add CGST, SGST and cess instead. Inclusive rows
                // use the reference total alone.
                strB.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                // NilTax is 0 when IGST, CGST and SGST are all zero, whatever the cess. iStatus is
                // always 1.
                strB.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                strB.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strB.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strB.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header and body extension tables are named by voucher type and year. These
                // LEFT JOINs leave NULLs that the ISNULL calls above absorb.
                strB.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                strB.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                strB.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                // With bSubLedger, the party comes from the sub-ledger master through the tag
                // column whose number is the literal argument. Otherwise the party is the account
                // in iCode. The party feeds CustomerVendor, GSTIN, BusinessTypes and
                // TypeofTaxpayers.
                if (_InvoiceReturns.bSubLedger)
                {
                    strB.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    strB.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    strB.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", iYearId);
                }
                // The account in iBookNo supplies SalesPurAccount and the tree filter below.
                strB.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                // The iRefType filter in the WHERE clause drops body lines with no reference row,
                // so only referenced lines reach the grouping.
                strB.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strB.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // sStartEndDate is inserted as raw SQL and reused in b, so it must be a valid
                // condition on the year-suffixed tables.
                strB.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);
                strGSTTags = string.Empty;
                // strGSTTags is filled by this call and then reused for the data call. When
                // returns are not enabled, only headers whose iGSTFlag bits 4 to 7, read as a
                // number, equal 0 or 6 are kept.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref strGSTTags))
                {
                    strB.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }
                // Only reference types 0 and 1 appear here, while b takes types above 1, so no
                // reference row falls into both sets.
                strB.AppendFormat(" AND tCore_Refrn_{0}.iRefType IN (0,1)", iYearId);
                // Only authorised lines on current, unsuspended headers are read.
                strB.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                strB.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // A fixed lower bound on the stored date, applied on top of sStartEndDate.
                strB.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // The entity filter applies only when tagging is on and a master id is given; the
                // group id list, when present, takes precedence over that id.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        strB.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        // Each id is trimmed, parsed and reprinted in invariant form, so "3, 7"
                        // becomes "3,7". A non-numeric entry throws, which the catch below turns
                        // into strError and an empty list.
                        string sGroupMasterIds = string.Join(",", Array.ConvertAll(_InvoiceReturns.sMultiEntityGroupMasterIds.Split(','), sId => int.Parse(sId.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
                        // One id gives an equality test and several give an IN list; both select
                        // the same rows.
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            strB.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, sGroupMasterIds);
                        }
                        else
                        {
                            strB.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, sGroupMasterIds);
                        }
                    }
                }
                // The caller text is passed to AppendFormat as a format string, so it must not
                // contain unpaired braces.
                strB.AppendFormat(sWhereCondition ?? "");
                // Every non-aggregated inner column must appear here. Grouping on the tax columns
                // gives each distinct tax body combination its own row for each reference.
                strB.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,", iYearId);
                strB.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                strB.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", iYearId);
                strB.AppendFormat(",mCurrency.fExchangeRate", iYearId);
                if (_Prefrences.iTag > 0)
                {
                    strB.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                strB.Append(")a LEFT JOIN (");
                // Settling references are rows with iRefType above 1 in voucher types that the
                // section table lists under B2B, B2C, EXP or IMP, within the same date condition.
                strB.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, cCore_Vouchers_{0}.sName InvVName", iYearId);
                strB.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strB.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strB.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                strB.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                strB.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select DISTINCT iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP','IMP')) AND (tCore_Refrn_{1}.iRefType > 1)", _InvoiceReturns.sStartEndDate, iYearId);
                // Grouping collapses repeated lines of one voucher that carry the same reference
                // and amount into a single row.
                strB.AppendFormat(" GROUP BY tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", iYearId);
                // A reference with no settlement keeps NULL b columns, which the middle level
                // reads as unsettled.
                strB.Append(" )b on a.iRef = b.iRef");
                // b.Amount is grouped, so each distinct settlement amount gives its own middle
                // row, and the SUM of b.Amount adds only rows sharing that amount.
                strB.Append(" GROUP BY a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate, a.InclusiveTax, a.NewRefAmount, a.ValidCustomerType, a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");
                if (_Prefrences.iTag > 0)
                {
                    strB.Append(",a.MultiEntity");
                }
                // Closes the middle level as derived table c, which the outer select reads from.
                strB.Append(" )c");
                sQuery = strB.ToString();
                string strReturns3BRetQ = "select ROW_NUMBER() over(order by t.PlaceofSupply asc) SNo, *" +
                                        "from(";
                strReturns3BRetQ += sQuery;
                strReturns3BRetQ += " )t";
                // The same strGSTTags variable goes to GetData by ref and is read as error text
                // when no dataset comes back.
                DataSet ds = _BLReg.GetData(sQuery, ref strGSTTags, iCompId);
                // A dataset with no rows leaves the list empty without setting an error. A null
                // dataset or one without tables is logged and reported through strError.
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first table is converted.
                        oB2BInvoices = _BLGen.ConvertToList<ATADJAT3BInvoices>(dt);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BATInvoices - Query Error : " + strGSTTags);
                    strError = strGSTTags;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure in the entity ids, is logged with its
                // message and copied to strError. Nothing is rethrown.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BATInvoices : " + ex.Message);
                strError = ex.Message;
            }
            return oB2BInvoices;
        }
    }
}

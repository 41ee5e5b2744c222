/*
 * Builds one SQL statement for a single voucher type in the current financial year, runs it, and
 * returns the first result table. In bAt mode it returns per-reference totals. Otherwise it
 * returns references matched to invoice vouchers dated in a different month. A derived table a
 * groups reference rows by voucher, counterparty and tax line, and works out converted tax
 * amounts, percentage rates, place of supply and validity flags from the voucher's header and body
 * extension tables. The outer query joins the reference table again on a.iRef and aggregates it.
 * Caller-supplied SQL fragments are spliced in verbatim, and failures are logged and reported
 * through strError with a null return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;

using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Web;
using System.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using System.Linq;
using Focus.GSTN.API;
using System.Data.SqlClient;
using System.Data.Common;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        /// <summary>
        /// Returns the first table that objBLReg.GetData yields. It returns an empty DataTable when
        /// the result has no tables, and null (after logging) when GetData returns null or anything
        /// throws. iTag &gt; -1 adds a MultiEntity column, bSubLedger picks where the counterparty
        /// comes from, and sBType becomes the constant NatureofDocument column.
        /// </summary>
        public DataTable GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bAt, ref string strError)
        {
            // Receives GetData's error text. It is also what the exception path copies to
            // strError, so it stays empty if the throw happens before GetData runs.
            string sError = string.Empty;
            DataTable dtResult = new DataTable();
            try
            {
                string sSql = string.Empty;
                string sColGroupBy = string.Empty;


                StringBuilder query = new StringBuilder();

                // Every core table name below takes this year as its suffix, so the query only
                // reads the year that GetiYearID currently holds.
                int Year = GetiYearID.iYearID;
                // This choice fixes the outer select list. The GROUP BY chosen at the matching
                // branch further down must name the same non-aggregated columns, so the two have
                // to be edited together.
                if (bAt)
                {
                    // No invoice is joined in this mode, so the invoice and product columns are
                    // empty literals. The invoice columns are named SalInvNo/SalInvVName here but
                    // SalPurInvNo/SalPurInvVName in the other mode.
                    query.AppendFormat("select DISTINCT '' SalInvNo,'' SalInvVName,a.VName,a.VType ,a.VoucherNo, a.InvDate VoucherDate,a.iDate,", Array.Empty<object>());
                    // MultiEntity depends on iTag > -1 in five places: both outer selects, the
                    // inner select, the inner GROUP BY and both outer GROUP BYs. They must agree
                    // or SQL Server rejects the grouping.
                    if (iTag > -1)
                    {
                        query.AppendFormat("a.MultiEntity,", Array.Empty<object>());
                    }
                    // Takes ABS of the summed outer reference amounts, so signs offset first:
                    // references 500 and -200 give 300.00. AdjAmount is always 0 in this mode.
                    query.AppendFormat("CAST(ABS(SUM(ISNULL(tCore_Refrn_{0}.mAmount, 0))) as decimal(20, 2)) NetAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,", (object)Year);
                    query.AppendFormat("'' Product,'' ProdType,'' ProdCategory,", Array.Empty<object>());
                    query.AppendFormat("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CSGSTAmount,a.IGSTAmount,a.CGSTAmount,a.SGSTAmount,a.Cess,", Array.Empty<object>());
                }
                else
                {
                    query.AppendFormat("select DISTINCT b.InvNo SalPurInvNo,b.InvVName SalPurInvVName,a.VName,a.VType ,a.VoucherNo, a.InvDate VoucherDate,a.iDate,", Array.Empty<object>());
                    if (iTag > -1)
                    {
                        query.AppendFormat("a.MultiEntity,", Array.Empty<object>());
                    }
                    // Sums absolute values, so references 500 and -200 give 700.00 here, unlike
                    // the bAt NetAmount.
                    query.AppendFormat("(CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2))) AdjAmount,", (object)Year);
                    // 'Service' only when b.iPrdType is 1; any other value, including NULL, gives
                    // 'Goods'.
                    query.AppendFormat("ISNULL(b.ProductName, '') Product,CASE WHEN (b.iPrdType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", Array.Empty<object>());
                    // NULL or 0 maps to 'Normal', 1 to 5 map to the listed labels, and any other
                    // value yields an empty string.
                    query.AppendFormat("CASE WHEN (b.PCat IS NULL OR b.PCat IN (0)) THEN 'Normal' WHEN (b.PCat = 1) THEN 'Capital Goods' WHEN (b.PCat = 2) THEN 'Exempted' WHEN(b.PCat = 3) THEN 'Non-GST' WHEN(b.PCat = 4) THEN 'Reverse Charge' WHEN (b.PCat = 5) THEN 'Nil' ELSE '' END as ProdCategory,", Array.Empty<object>());
                    query.AppendFormat("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CSGSTAmount,", Array.Empty<object>());
                    // Builds NetAmount from one unaggregated reference amount. Each tax is
                    // recomputed as amount × rate / 100 when a's rate is positive, and a's stored
                    // amount is used otherwise. For example, 1000 at IGSTRate 18 with zero
                    // CGST/SGST/cess gives 1000 + 180 = 1180.00. Because this uses mAmount
                    // unaggregated, that column is in the GROUP BY.
                    query.AppendFormat("CAST((CAST(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0) as decimal(20, 2))) + ", (object)Year);
                    query.AppendFormat("(CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN CAST((((CAST(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0))/100) as decimal(20, 2)) ELSE a.IGSTAmount END ) +", (object)Year);
                    query.AppendFormat("(CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN CAST((((CAST(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0))/100) as decimal(20, 2)) ELSE a.CGSTAmount END ) +", (object)Year);
                    query.AppendFormat("(CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN CAST((((CAST(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0))/100) as decimal(20, 2)) ELSE a.SGSTAmount END ) +", (object)Year);
                    query.AppendFormat("(CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN CAST((((CAST(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0) as decimal(20, 2))) * ISNULL(a.CessRate, 0))/100) as decimal(20, 2)) ELSE a.Cess END ) ", (object)Year);
                    query.AppendFormat(" as decimal(20,2)) as NetAmount,", Array.Empty<object>());
                    // Unlike NetAmount, the tax columns apply the rate to the summed absolute
                    // reference amounts: references 600 and 400 at IGSTRate 18 give 180.00.
                    query.AppendFormat("CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN CAST((((CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0))/100) as decimal(20, 2)) ELSE a.IGSTAmount END as IGSTAmount,", (object)Year);
                    query.AppendFormat("CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN CAST((((CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0))/100) as decimal(20, 2)) ELSE a.CGSTAmount END as CGSTAmount,", (object)Year);
                    query.AppendFormat("CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN CAST((((CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0))/100) as decimal(20, 2)) ELSE a.SGSTAmount END as SGSTAmount,", (object)Year);
                    // With a positive CessRate, cess is charged on a's summed IGST+CGST+SGST
                    // amounts, not on the reference amount: 90 + 90 at CessRate 10 gives 18.00.
                    query.AppendFormat("CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN CAST((((CAST(SUM(ISNULL(ABS(a.IGSTAmount), 0)) as decimal(20, 2)) + CAST(SUM(ISNULL(ABS(a.CGSTAmount), 0)) as decimal(20, 2)) + CAST(SUM(ISNULL(ABS(a.SGSTAmount), 0)) as decimal(20, 2))) * (ISNULL(a.CessRate, 0)/100))) as decimal(20, 2)) ELSE a.Cess END as Cess,", Array.Empty<object>());
                }
                // Shared trailing columns pass a's values through. Several names (IGSTRate, Rate,
                // InclusiveTax, Cess and others) therefore appear more than once in the result.
                query.AppendFormat("a.InclusiveTax,a.CustomerVendor,a.SalesPurAccount,a.GSTIN,a.NatureofDocument, a.PlaceofSupply,a.iPlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Rate,a.Cess,a.InclusiveTax,a.BusinessType,a.TypeofTaxpayers, ", Array.Empty<object>());
                query.AppendFormat("a.NewRefAmount,a.ValidCustomerType,a.NilTax,a.iStatus,", Array.Empty<object>());
                // Rate is IGSTRate when positive, else CGSTRate + SGSTRate. TaxableValue works
                // back from the tax: 100 / rate × amount, so 18% with 180 gives 1000.00. NULLIF
                // turns a zero rate or amount into NULL and ISNULL makes the result 0 instead of a
                // division error. ValidRate is 1 only when the chosen rate equals one of the
                // listed values exactly.
                query.AppendFormat(" CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE (a.CGSTRate + a.SGSTRate) END as Rate,CASE WHEN(ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(a.IGSTAmount as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20, 2)) + cast(a.SGSTRate as decimal(20, 2))), 0) * NULLIF((+cast(a.CGSTAmount as decimal(20, 2)) + cast(a.SGSTAmount as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN ISNULL(a.IGSTRate, 0) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) ELSE(CASE WHEN(ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0)) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) END as ValidRate,(a.CGSTRate + a.SGSTRate) CSGSTRate ", Array.Empty<object>());
                query.AppendFormat(" FROM (", Array.Empty<object>());
                // Derived table a begins here; one row per group listed in its GROUP BY. iRef is
                // masked with 0x7fffffff, which clears its top bit, before it serves as the join
                // key to b and to the outer reference table.
                query.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", (object)Year);
                if (iTag > -1)
                {
                    query.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", (object)Year);
                }
                // The integer date goes through dbo.fGST_IntToDate and style 105 (dd-mm-yyyy).
                // ValidCustomerType is 1 only for iAccountType 5, 6 or 7.
                query.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,", (object)Year);
                query.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN ,", Array.Empty<object>());
                // NULL BusinessTypes counts as 0, giving 'B2B'; any value above 2 gives 'IMP'.
                query.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ", Array.Empty<object>());
                // TIN 36 always yields the fixed label. Otherwise fGST_GetPOS runs only when the
                // header has a positive PlaceofSupply, and an empty-string TIN is passed as 0.
                // ValidPlaceofSupply needs both the header PlaceofSupply and the TIN to be
                // positive.
                query.AppendFormat(" CASE WHEN (ISNULL(vState.TIN,0) = 36) THEN '36-Telangana' WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END AS iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ", Array.Empty<object>());
                query.AppendFormat("", Array.Empty<object>());
                // sBType becomes a string literal; single quotes are doubled so it stays one
                // literal, and null becomes an empty string.
                query.AppendFormat("'{0}' NatureofDocument,", (object)(sBType ?? string.Empty).Replace("'", "''"));
                // Body tax values are converted by the line's exchange rate. A missing FX row
                // counts as rate 1, a missing tax value as 0, and results are rounded to 2
                // decimals.
                query.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,", Array.Empty<object>());
                query.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,", Array.Empty<object>());
                // Rates are percentages of the absolute reference amount, summed over the group's
                // rows at 5 decimals. Exclusive (InclusiveTax 0): 100 × tax / amount, so 18 on 100
                // gives 18. Inclusive: tax / (amount − included taxes) × 100, so 18 inside 118
                // gives 18 / 100 × 100 = 18. IGST subtracts IGST and cess, CGST/SGST subtract
                // CGST, SGST and cess, and cess subtracts all four. A zero amount yields 0 through
                // NULLIF/ISNULL.
                query.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", (object)Year);
                query.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", (object)Year);
                query.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", (object)Year);
                query.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", (object)Year);
                // This Rate is computed against the summed absolute reference amounts at 2
                // decimals. It uses IGST when irt is positive, else the CGST and SGST percentages
                // added: 9 + 9 on references totalling 100 gives 18.00. The ValidRate that follows
                // repeats these expressions against the listed values.
                query.AppendFormat(" CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (ISNULL((ABS(CAST(100*NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt,0)/NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount),0))),0) as decimal(20,2)))),0)) ELSE(ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))), 0) + ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))), 0)) END as Rate,", (object)Year);
                query.AppendFormat(" CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN ((ISNULL((ABS(CAST(100*NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt,0)/NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount),0))),0) as decimal(20,2)))),0)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE(CASE WHEN((ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))), 0) + ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))), 0)) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,", (object)Year);
                // CSGSTRate adds the CGST and SGST percentages. NewRefAmount is the summed
                // absolute reference amount.
                query.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount,", (object)Year);
                // Exclusive vouchers add the converted taxes to the summed amount: IGST and cess,
                // or CGST, SGST and cess when there is no IGST. So irt 18 on references of 100
                // gives 118.00. Inclusive vouchers return only the summed amount, since the tax is
                // already inside it.
                query.AppendFormat(" ISNULL(theader.InclusiveTax,0) InclusiveTax, CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", (object)Year);
                // NilTax is 0 only when irt, crt and srt are all zero or NULL; cess does not
                // count. iStatus is always 1.
                query.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ", Array.Empty<object>());
                query.AppendFormat(" FROM tCore_Header_{0}", (object)Year);
                query.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", (object)Year);
                query.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", (object)Year);
                // The header and body extension tables are named by voucher type and year, so that
                // table must exist for the given iVoucherType. They are LEFT JOINed, so vouchers
                // without a row get NULL taxes, which ISNULL turns into 0.
                query.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", (object)iVoucherType, (object)Year);
                query.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", (object)iVoucherType, (object)Year);
                query.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ", Array.Empty<object>());
                // Both branches alias the counterparty as bookac so the rest of the query is
                // unchanged. The sub-ledger branch formats 50 into the tag column name, giving
                // iTag50; the other branch uses the body's iCode account.
                if (bSubLedger)
                {
                    query.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", (object)Year);
                    query.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", (object)Year, (object)50);
                }
                else
                {
                    query.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", (object)Year);
                }
                // The account in iBookNo becomes SalesPurAccount.
                query.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", (object)Year);
                // Although LEFT JOINed, the WHERE test on iRefType removes rows without a
                // reference, so a always rests on reference rows.
                query.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", (object)Year);
                query.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", (object)Year);
                query.AppendFormat(" ", Array.Empty<object>());
                // sSEDate is inserted raw as the first predicate and must be a complete boolean
                // expression. The iGSTFlag test keeps headers whose bits selected by 0xf0, divided
                // by 16, equal 0 or 6; a NULL flag counts as 0.
                query.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (ISNULL((0xf0&tCore_Header_{1}.iGSTFlag)/16,0) in (0,6))", (object)sSEDate, (object)Year, (object)iVoucherType);
                // Only authorised lines of headers with bVersion 0 and bSuspended 0 are kept.
                query.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", (object)Year);
                // Both the book account and the counterparty must have iTreeId 0 or no row.
                query.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)", Array.Empty<object>());
                query.AppendFormat(" AND tCore_Refrn_{0}.iRefType IN (0,1)", (object)Year);
                // Added only when not an empty string. Both this fragment and sCondition must
                // begin with a connective such as AND, because they follow the last predicate
                // directly.
                if (sCustFilterQry != "")
                {
                    query.AppendFormat(" " + sCustFilterQry, Array.Empty<object>());
                }
                query.AppendFormat(" " + sCondition, Array.Empty<object>());
                // Only body rows with iType 0 are kept.
                query.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", (object)Year);
                // Lists every non-aggregated column of a. The body tax columns and exchange rate
                // are included, so each distinct tax line forms its own row.
                query.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,", (object)Year);
                query.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,", Array.Empty<object>());
                query.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", (object)Year);
                query.AppendFormat(",mCurrency.fExchangeRate", Array.Empty<object>());
                if (iTag > -1)
                {
                    query.AppendFormat(",tCore_Data_{0}.iFaTag", (object)Year);
                }
                // Closes a and joins the reference table again on the masked iRef. Each a row
                // repeats once per matching reference, and the outer SUMs aggregate those repeats.
                query.AppendFormat(" )a ", Array.Empty<object>());
                query.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON (a.iRef = tCore_Refrn_{0}.iRef)", (object)Year);
                if (bAt)
                {
                    // In bAt mode each reference is grouped separately. sColGroupBy is still empty
                    // when the other branch uses it.
                    sColGroupBy += "a.iRef,";
                    query.AppendFormat("GROUP BY " + sColGroupBy + " a.NilTax, a.VName,a.VType ,a.VoucherNo, a.InvDate,a.iDate,a.CustomerVendor,a.SalesPurAccount,", Array.Empty<object>());
                    query.AppendFormat("a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount,", Array.Empty<object>());
                    query.AppendFormat("a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Rate, a.ValidRate, a.CSGSTRate,a.Cess, a.InclusiveTax, a.NewRefAmount,", Array.Empty<object>());
                    query.AppendFormat("a.ValidCustomerType, a.NetAmount, a.iStatus, a.GSTIN,a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers", Array.Empty<object>());
                    if (iTag > -1)
                    {
                        query.AppendFormat(",a.MultiEntity", Array.Empty<object>());
                    }
                }
                else
                {
                    // Records which iPrdType expression was chosen so b's GROUP BY names the
                    // matching source column.
                    bool bHSN = false;
                    query.AppendFormat(" JOIN (", Array.Empty<object>());
                    // Derived table b lists references on vouchers whose types appear in
                    // cGST_Sections under B2B, B2C or EXP, with product name, category and type.
                    query.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName,vmCore_Product.sName ProductName, vmCore_Product.ProductCategory PCat ", (object)Year);
                    // In HSN mode iPrdType is 1 when HSNSAC starts with '99' (CHARINDEX returns
                    // 1): '998314' gives 1, '8471' gives 0, and NULL becomes '' and gives 0.
                    if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        bHSN = true;
                        query.AppendFormat(",CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 1 ELSE 0 END as iPrdType", Array.Empty<object>());
                    }
                    else
                    {
                        query.AppendFormat(",vmCore_Product.iProductType iPrdType", Array.Empty<object>());
                    }
                    query.AppendFormat(" FROM tCore_Header_{0}", (object)Year);
                    query.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", (object)Year);
                    query.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", (object)Year);
                    query.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", (object)Year);
                    query.AppendFormat(" LEFT JOIN cGST_Sections_{0} ON cGST_Sections_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", (object)Year);
                    query.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId ", (object)Year);
                    // The product row is joined only when the line's iProduct is positive;
                    // otherwise the product columns are NULL.
                    query.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct and (ISNULL(tCore_Indta_{0}.iProduct,0) > 0)", (object)Year);
                    query.AppendFormat(" WHERE  tCore_Header_{0}.iVoucherType IN (select iVoucherType from cGST_Sections_{0} where sSectionName IN('B2B', 'B2C', 'EXP'))", (object)Year);
                    query.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName,vmCore_Product.sName,vmCore_Product.ProductCategory ", (object)Year);
                    if (bHSN)
                    {
                        query.AppendFormat(",vmCore_Product.HSNSAC", Array.Empty<object>());
                    }
                    else
                    {
                        query.AppendFormat(",vmCore_Product.iProductType", Array.Empty<object>());
                    }
                    // Inner join: only a rows whose reference also appears in b survive.
                    query.AppendFormat(" )b on a.iRef = b.iRef", Array.Empty<object>());
                    // Keeps pairs whose month numbers differ after dbo.fGST_GetDate converts each
                    // integer date. Only the month part is compared, so the same month in
                    // different years is excluded.
                    query.Append(" WHERE (DATEPART(mm, (dbo.fGST_GetDate(a.iDate))) <> DATEPART(mm, (dbo.fGST_GetDate(b.iDate))))");
                    // tCore_Refrn.mAmount is grouped because NetAmount reads it unaggregated, so
                    // each distinct outer reference amount gives its own row.
                    query.AppendFormat(" GROUP BY " + sColGroupBy + " a.NilTax,a.VName,a.VType,a.VoucherNo, a.InvDate,a.iDate,a.CustomerVendor,a.SalesPurAccount,b.InvVName,b.InvNo,b.ProductName,b.PCat,b.iPrdType,tCore_Refrn_{0}.mAmount,", (object)Year);
                    query.AppendFormat("a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount,", Array.Empty<object>());
                    query.AppendFormat("a.SGSTRate,a.CessRate,a.SGSTAmount,a.CSGSTAmount,a.Rate, a.ValidRate, a.CSGSTRate,a.Cess, a.InclusiveTax, a.NewRefAmount,", Array.Empty<object>());
                    query.AppendFormat("a.ValidCustomerType, a.NetAmount, a.iStatus, a.GSTIN,a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers", Array.Empty<object>());
                    if (iTag > -1)
                    {
                        query.AppendFormat(",a.MultiEntity", Array.Empty<object>());
                    }
                }
                // Rows come back sorted by the PlaceofSupply text, with empty values first.
                query.AppendFormat(" ORDER BY a.PlaceofSupply", Array.Empty<object>());
                sSql = query.ToString();
                // GetData runs the text against iCompId's database and fills sError on failure.
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                // A non-null DataSet with no tables returns the empty DataTable created earlier,
                // not null.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtResult = ds.Tables[0];
                    }
                }
                else
                {
                    // A null DataSet is logged with a timestamp to Focus8GSTBL.log, and the error
                    // is copied to strError. Callers must handle the null return.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies - Query Error : " + sError);
                    strError = sError;
                    return null;
                }
                return dtResult;
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged. strError receives sError, which is empty if the
                // exception came before GetData reported anything.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies : " + ex.Message.ToString());
                strError = sError;
                return null;
            }
        }
    }
}

/*
 * Builds one T-SQL query as a string, runs it for a company and returns the rows as a DataTable
 * for GSTR-3B reporting. The rows are tax entries of one voucher type whose references are settled
 * by invoices from the B2B, B2C or EXP sections dated in a different month. The query has three
 * layers. Subquery a works out rates, tax amounts and classification columns per voucher and
 * reference, and joins subquery b (the settling invoices) on the reference id. The middle select
 * re-splits the settled amount into tax heads, and the outer select derives the taxable value and
 * the gross adjusted amount. Every table name carries the year id suffix from GetiYearID. A second
 * method writes an upload log and can then open it.
 */
using System;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Web.UI;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Microsoft.Win32;
using TelsaRix.Schema;
using System.Text;
using Focus.DatabaseFactory;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        #region OutwardSupplies
        /// <summary>
        /// Returns null on query failure or exception, with the error text in strError. sSEDate
        /// must be a complete boolean predicate, because it becomes the first condition of subquery
        /// b's WHERE. sCustFilterQry and sCondition are appended as-is after subquery a's fixed
        /// conditions, so each must begin with a connector such as AND. iTag above -1 adds a
        /// MultiEntity column from iFaTag at every layer and to every GROUP BY. The parameters
        /// lstVMD, CurSelId, iSec, sTbljoin, sColumns, sColumnsGroupBy and bAt play no part in the
        /// query.
        /// </summary>
        public DataTable Get3BATADJInvoicesforInwardOutwardSupplies(int iCompId, bool bSubLedger, int iVoucherType,string sBType, List<GSTFieldsMapping> lstVMD,string sSEDate,int iTag,int CurSelId, string sCustFilterQry, string sCondition,  int iSec, string sTbljoin,string sColumns,string sColumnsGroupBy,bool bAt
             ,ref string strError)
        {
            // Receives the error text from GetData and is copied to strError on every failure
            // path. If an exception is thrown before GetData runs, strError is set to an empty
            // string.
            string str = string.Empty;
            // Stays empty and is still returned when GetData gives back a DataSet with no tables.
            DataTable dtInvs = new DataTable();
            try
            {
                string strQuery = String.Empty;
                System.Text.StringBuilder strABB = new System.Text.StringBuilder();
                // All per-year tables and views below are addressed by this suffix, e.g.
                // tCore_Header_{iYearId}, so every layer reads the same financial year.
                int iYearId = GetiYearID.iYearID;
                strABB.AppendFormat("SELECT SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, VoucherDate, NetAmount, GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // Takes the first product type and category from the per-year view for the same
                // invoice number and voucher name. The paired empty literals around SalInvNo and
                // SalInvVName concatenate to nothing, so the match is on the column values alone.
                strABB.AppendFormat("(SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo='' + SalInvNo + '' and VName = '' + SalInvVName + '') ProdType, (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo='' + SalInvNo + '' and VName = '' + SalInvVName + '') ProdCategory,", iYearId);
                // The optional column must be added here, in subquery a and in both GROUP BY
                // clauses. Otherwise the outer select refers to a column that the inner layers do
                // not expose.
                if (iTag > -1)
                {
                    strABB.Append("MultiEntity,");
                }
                strABB.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                strABB.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // Taxable value is worked back from tax as 100 / rate × tax. It uses IGST when its
                // rate is positive, else CGST plus SGST. For example, IGST 180 at 18 gives 1000.
                // NULLIF turns a zero rate or zero amount into NULL, so ISNULL yields 0 instead of
                // a divide-by-zero error.
                strABB.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                // When any rate is positive, the adjusted amount becomes IGST + CGST + SGST + Cess
                // + taxable value. For example, 180 + 0 + 0 + 0 + 1000 gives 1180. With all rates
                // zero it keeps the summed settled amount from the middle layer.
                strABB.Append("CAST(ISNULL(IGSTAmount, 0) + ISNULL(CGSTAmount, 0) + ISNULL(SGSTAmount, 0) + ISNULL(Cess, 0) + (CASE WHEN ((ISNULL(IGSTRate, 0) + ISNULL(CGSTRate, 0) + ISNULL(SGSTRate, 0)) > 0) THEN (CASE WHEN (ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,2))),0) END) ELSE ISNULL(AdjAmount, 0) END) as decimal(20, 2)) AdjAmount,");
                strABB.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                strABB.Append(" FROM (");
                // The middle layer pairs each row of a with the settling invoice from b, whose
                // number and voucher name become SalInvNo and SalInvVName.
                strABB.Append("select a.iDate,b.InvNo SalInvNo,b.InvVName SalInvVName,a.VType, a.VName,a.VoucherNo,a.InvDate VoucherDate,");
                // Sum of the absolute settled amounts from b for this voucher and reference. It is
                // the gross figure the tax heads below are split from.
                strABB.Append("CAST(SUM(ISNULL(ABS(b.Amount),0)) as decimal(20,2)) AdjAmount,a.NetAmount,");
                strABB.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                strABB.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (iTag > -1)
                {
                    strABB.Append("a.MultiEntity,");
                }
                // Splits the settled amount into IGST by treating it as tax-inclusive at the
                // combined rate R (IGST + CGST + SGST + Cess). Both branches equal amount ×
                // IGSTRate / (100 + R). For example, 1180 at IGST 18 with R = 18 gives 1180 − 180
                // = 1000, then × 18 / 100 = 180. The branches differ only in rounding, 2 decimals
                // versus 5. The next three lines repeat this for CGST, SGST and Cess.
                strABB.Append("CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                strABB.Append("CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                strABB.Append("CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                strABB.Append("CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is the IGST rate, or CGST plus SGST when IGST is zero. ValidRate is 1 only
                // when that rate equals one of the listed slab values exactly to two decimals, so
                // a computed 17.99 is flagged 0.
                strABB.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                strABB.Append("(a.CGSTRate + a.SGSTRate) CSGSTRate,a.ValidCustomerType,a.NilTax,a.iStatus");
                strABB.Append(" FROM (");
                // Masking with 0x7fffffff clears the top bit of the reference id before it is used
                // as the join key against b.iRef.
                strABB.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", iYearId);
                if (iTag > -1)
                {
                    strABB.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId);
                }
                // An account type of 5, 6 or 7 marks the row as a valid customer type.
                strABB.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", iYearId);
                strABB.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // The document type text is written into the SQL as a literal for both columns.
                // Single quotes are doubled so a quote in sBType cannot end the literal, and null
                // becomes an empty literal.
                strABB.AppendFormat("'{0}' Document,'{0}' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,", (sBType ?? string.Empty).Replace("'", "''"));                
                // Place of supply text is produced only when the header holds a place of supply
                // id. The numeric TIN falls back to 0 when missing or empty. ValidPlaceofSupply
                // needs both the header id and the TIN to be positive.
                strABB.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                strABB.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                strABB.AppendFormat(" CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");
                // Exact string comparison, so the rate formulas depend on sBType matching this
                // case and spelling.
                if (sBType == "Advance Tax")
                {
                    // For "Advance Tax", a non-inclusive entry gives rate = 100 × converted tax /
                    // |reference amount|, e.g. 100 × 180 / 1000 = 18. An inclusive entry first
                    // removes the taxes from the amount, e.g. 180 / (1180 − 180) × 100 = 18.
                    // Amounts are converted with the FX rate, which defaults to 1. The following
                    // lines apply the same pattern to CGST, SGST and Cess, each with its own set
                    // of subtracted taxes.
                    strABB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", iYearId);
                    strABB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                    strABB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                    strABB.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                    strABB.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                }
                else
                {
                    // For every other document type, rate = FX rate × tax / |reference amount| ×
                    // 100, rounded to three decimals and summed over the group's rows. For
                    // example, IGST 180 on 1000 gives 18.000. InclusiveTax is forced to 0 for this
                    // path.
                    strABB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as IGSTRate,", iYearId);
                    strABB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CGSTRate,", iYearId);
                    strABB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as SGSTRate,", iYearId);
                    strABB.AppendFormat("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CessRate,", iYearId);
                    strABB.AppendFormat("0 as InclusiveTax,");
                }                               
                // Cess is converted with the FX rate just like the other tax amounts.
                strABB.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) AdjAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                // Maps the account's business type code: 0 or missing becomes B2B, 1 becomes B2C,
                // 2 becomes EXP, and any other value becomes IMP.
                strABB.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ",iYearId);
                // The combined CGST+SGST rate is each converted tax × 100 / the group's total
                // settled amount, rounded separately and then added. Zero tax or a zero total
                // contributes 0 through NULLIF and ISNULL.
                strABB.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ",iYearId);
                // For non-inclusive entries, the net amount adds the converted taxes to the
                // settled total: IGST and Cess when IGST is present, otherwise CGST, SGST and
                // Cess. For example, 1000 + 180 gives 1180. Inclusive entries keep the settled
                // total unchanged.
                strABB.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                // NilTax is 0 only when IGST, CGST and SGST are all zero. Cess is not considered.
                strABB.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                strABB.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strABB.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strABB.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);               
                // The header and body data tables are per voucher type as well as per year, so
                // iVoucherType selects which tax columns exist. They are LEFT-joined, so missing
                // rows give NULL taxes that the ISNULLs above turn into 0.
                strABB.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                strABB.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                strABB.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");                
                // The party shown as CustomerVendor is taken either from the sub-ledger master via
                // tag column iTag50 or from the account on the data row's iCode.
                if (bSubLedger)
                {
                    strABB.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);                    
                    strABB.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    strABB.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", iYearId);                   
                }                
                strABB.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                // The WHERE conditions on this reference table's columns drop rows without a
                // reference, so this LEFT JOIN behaves as an inner join.
                strABB.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);                
                strABB.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // (0xf0 & iGSTFlag) / 16 extracts bits 4–7 as a value from 0 to 15. Only entries
                // whose value is 0 or 6 are kept.
                strABB.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId, iVoucherType);                
                // Keeps only reference rows of type 0 or 1 with a nonzero amount. Subquery b keeps
                // only types above 1, so the join pairs these with their settling invoices.
                strABB.AppendFormat(" AND tCore_Refrn_{0}.iRefType IN (0,1) and (ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) > 0) ", iYearId);
                // Excludes unauthorised, superseded-version and suspended vouchers.
                strABB.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows whose account or party has a nonzero tree id are excluded. Rows with no
                // matching account count as zero and stay in.
                strABB.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                strABB.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                // Empty-string check only; a null filter would append nothing here and pass
                // through.
                if (sCustFilterQry != "")
                {
                    strABB.AppendFormat(" " + sCustFilterQry);
                }               
                // Always appended, so an empty condition adds only a space.
                strABB.AppendFormat(" " + sCondition);
                // The voucher, party, tax columns, reference id and FX rate are all grouping keys.
                // Each group is therefore one voucher line per reference, and the SUMs above add
                // across its reference rows.
                strABB.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,", iYearId);
                strABB.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                strABB.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN",iYearId);
                strABB.AppendFormat(",mCurrency.fExchangeRate",iYearId);
                if (iTag > -1)
                {
                    strABB.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                
                // Inner join, so vouchers with no settling invoice reference are dropped.
                strABB.Append(")a JOIN (");
                // Subquery b lists invoice-side references with their absolute amount, date,
                // number and voucher name, grouped so repeated identical rows collapse.
                strABB.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName", iYearId);
                strABB.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                strABB.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                strABB.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                strABB.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);               
                // sSEDate comes first, ahead of the fixed conditions. Only voucher types
                // registered under the B2B, B2C or EXP sections of the year's GST sections table
                // qualify, and only reference types above 1.
                strABB.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", sSEDate, iYearId);                
                strABB.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", iYearId);
                strABB.Append(" )b on a.iRef = b.iRef");
                // Keeps only pairs whose dates fall in different months. DATEPART compares the
                // month number alone, so the same month in different years is treated as equal and
                // the pair is excluded.
                strABB.Append(" WHERE (DATEPART(mm, (dbo.fGST_GetDate(a.iDate))) <> DATEPART(mm, (dbo.fGST_GetDate(b.iDate))))");               
                // Groups by every column of a together with the invoice fields, so each output row
                // is one voucher and reference paired with one settling invoice and amount.
                strABB.Append(" GROUP BY a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate,a.InclusiveTax,a.AdjAmount,b.InvNo,b.InvVName,a.ValidCustomerType,a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");
                if (iTag > -1)
                {
                    strABB.Append(",a.MultiEntity");
                }
                strABB.Append(" )c");
                strQuery = strABB.ToString();

                // GetData returns null on failure and places its error text in str. A non-null
                // result with at least one table supplies the rows.
                DataSet ds = objBLReg.GetData(strQuery, ref str, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dtInvs = ds.Tables[0];
                    }
                }
                else
                {
                    // The log text names a shorter method name than this method's own name; search
                    // for that text when tracing this error in Focus8GSTBL.log.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BATADJInvoicesforOutwardSupplies - Query Error : " + str);
                    strError = str;
                    return null;
                }
                return dtInvs;               
            }
            catch (Exception ex)
            {
                // The exception message goes only to the log. strError receives str, which holds
                // text only if GetData had already reported something.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BATandATADJInvoicesforOutwardSupplies : " + ex.Message.ToString());
                strError = str;
                return null;               
            }
        }
        #endregion OutwardSupplies
        #region GSTR3B UploadLog
        /// <summary>
        /// Writes sMessage through GSTR3BUploadLog and then, only when bOPen is true, opens the
        /// same file with GSTR3BLogOpen. The log is written before it is opened, so the opened file
        /// includes this message.
        /// </summary>
        public void GSTR3BUploadLogOpen(string sMessage, string sFileName, bool bOPen)
        {
            try
            {                
                GSTR3BUploadLog(sMessage, sFileName);
                if (bOPen)
                {
                    GSTR3BLogOpen(sFileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception from writing or opening is logged and swallowed, so callers get no
                // sign of failure.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] GSTR3BUploadLogOpen : " + ex.Message);
            }
        }
        
        #endregion GSTR3B UploadLog
    }
}

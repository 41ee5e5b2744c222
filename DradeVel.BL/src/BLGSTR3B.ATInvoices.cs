/*
 * Builds one nested SQL query over the year-suffixed voucher tables, runs it for the company and
 * returns the rows as a DataTable. The innermost level, alias a, groups the header, body,
 * reference, account and currency rows of one voucher type by voucher and reference id, and turns
 * stored tax amounts into rates. Level b collects references of type above 1 from vouchers whose
 * types are listed for the B2B, B2C, EXP and IMP sections, and is joined to a on iRef. The middle
 * level subtracts the share of each tax those references cover. The outer level, alias c, rounds
 * amounts and rebuilds TaxableValue from rate and amount. The date predicate, filters and
 * conditions from the caller go in as raw SQL text.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {


        /// <summary>
        /// Returns one row per voucher and reference of type iVoucherType. It returns null after
        /// writing a log line when the data layer gives back no DataSet or an exception is thrown,
        /// and strError is assigned on both paths. sSEDate must be a complete SQL boolean
        /// expression, because it follows WHERE directly in both level a and level b.
        /// sCustFilterQry (when not empty) and sCondition are appended right after the last AND
        /// clause, so each must start with its own AND or OR. An iTag above -1 adds a MultiEntity
        /// column to every level. bSubLedger takes the party from the sub-ledger tag instead of the
        /// body account.
        /// </summary>
        public DataTable Get3BATInvoicesforInwardOutwardSupplies(int iCompId, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec,string sTbljoin, string sColumns,string sColumnsGroupBy, bool bAt, ref string strError)
        {
            string strQuery = string.Empty, strCSGSTRate = "",strICGSTRate = "", strIGSTRate = "", strCGSTRate= "", strSGSTRate = "",strIGSTAmount= "", strCGSTAmount = "", strSGSTAmount = "";
            string strCSGSTAmount = "", strCess = "", strCessRate = "", strTaxableValue = "";
            string strPlaceofSupply = "", strDCondition = "", strMain = "", strBookAcc = "",strRefCondition= "",strDocCondition="";
            string strMsg = string.Empty;
            // Stays an empty table when the query succeeds but yields no tables; otherwise it is
            // replaced by the first table of the result.
            DataTable dt3BAT = new DataTable();
            try
            {
                // Every table name is suffixed with this id, so an id of 7 gives the header table
                // tCore_Header_7. Reading it once keeps levels a and b on the same year.
                int YearID = GetiYearID.iYearID;
                // Null becomes empty, and each single quote is doubled so the label fits inside
                // the SQL string literals of the Document and NatureofDocument columns. The
                // Advance Tax test further down still uses the raw sBType.
                string sBTypeSql = (sBType ?? string.Empty).Replace("'", "''");
                StringBuilder sbselect = new StringBuilder();
                // Outer level c passes the middle level through, casts the four tax amounts to two
                // decimals and adds the derived TaxableValue. When iTag is above -1, MultiEntity
                // has to be selected here, in the middle level, in level a and in both GROUP BY
                // lists together, or the names no longer resolve.
                sbselect.Append("SELECT SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, VoucherDate, NetAmount, NewRefAmount,GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                if (iTag > -1)
                {
                    sbselect.Append("MultiEntity,");
                }
                sbselect.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                sbselect.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // TaxableValue divides 100 by the rate and multiplies by the tax. IGSTRate 18 and
                // IGSTAmount 180 give 100 / 18 * 180 = 1000.00. With no IGST, CGSTRate 9 +
                // SGSTRate 9 and amounts 90 + 90 give the same 1000.00. NULLIF turns a zero rate
                // or a zero tax into NULL, so the product is NULL and ISNULL returns 0 instead of
                // raising a divide-by-zero error. ABS drops the sign of negative amounts.
                sbselect.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                sbselect.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                sbselect.Append(" FROM (");
                // The middle level gives one row per a row and distinct adjustment from b.
                // SalInvNo, SalInvVName and the product columns are empty literals, and AdjAmount
                // is always 0.
                sbselect.Append("select '' SalInvNo,'' SalInvVName,a.iDate,a.VName,a.VType,a.VoucherNo,a.InvDate VoucherDate,");
                // NetAmount is reduced by the adjustment amount when the reference amount differs
                // from it. NewRefAmount 1000, NetAmount 1180 and b.Amount 590 give ABS(1180 - 590)
                // = 590.00. A fully matched reference (1000 against 1000) gives NetAmount 0. With
                // no b row, b.Amount counts as 0 and NetAmount passes through as its absolute
                // value.
                sbselect.Append("CASE WHEN (CAST(ABS(ISNULL(a.NewRefAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) > 0) THEN CAST(ABS(ISNULL(a.NetAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) ELSE CAST(0 as decimal(20,2)) END as NetAmount, a.NewRefAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,");
                sbselect.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                sbselect.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (iTag > -1)
                {
                    sbselect.Append("a.MultiEntity,");
                }
                // IGSTAmount has three cases. With no matching b row (iVoucherType null) the
                // amount from a is kept. With a positive rate and a partial match, the tax inside
                // the adjusted sum is removed. Exclusive of tax, 590 adjusted at 18% gives 590 -
                // 590 * 18 / 118 = 500 taxable and 500 * 18 / 100 = 90 tax, so 180 becomes 90.
                // Inclusive of tax, 590 * 18 / 118 = 90 is subtracted directly, which also leaves
                // 90. A zero rate or a full match gives 0.
                sbselect.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.IGSTAmount WHEN (ISNULL(a.IGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // CGSTAmount, SGSTAmount and Cess repeat the same three cases, each with its own
                // amount and rate. The divisor still adds all four rates to 100.
                sbselect.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.CGSTAmount WHEN (ISNULL(a.CGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                sbselect.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.SGSTAmount WHEN (ISNULL(a.SGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                sbselect.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.Cess WHEN (ISNULL(a.CessRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 2)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 5)) - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is the IGST rate, or CGST plus SGST when IGST is zero or null. ValidRate is
                // 1 only when that rate equals one of the listed values exactly, so a derived rate
                // of 17.99 caused by rounding the amounts yields 0.
                sbselect.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE CAST((a.CGSTRate + a.SGSTRate) as decimal(10,2)) END as Rate,CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN ISNULL(a.IGSTRate, 0) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END) ELSE(CASE WHEN (CAST(ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) as decimal(10,2))) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) END as ValidRate,(a.CGSTRate + a.SGSTRate) CSGSTRate, a.ValidCustomerType,a.NilTax,a.iStatus");
                sbselect.Append(" FROM (");
                // Level a aggregates the references of each voucher line. iRef is ANDed with
                // 0x7fffffff, which clears its top bit before it is matched against b.iRef.
                sbselect.Append("SELECT tCore_Header_" + YearID + ".iDate,(tCore_Refrn_" + YearID + ".iRef&0x7fffffff) iRef,cCore_Vouchers_" + YearID + ".sName VName,tCore_Header_" + YearID + ".iVoucherType VType,tCore_Header_" + YearID + ".sVoucherNo VoucherNo,");
                if (iTag > -1)
                {
                    sbselect.Append("tCore_Data_" + YearID + ".iFaTag MultiEntity,");
                }
                // ValidCustomerType is 1 only when the party's iAccountType is 5, 6 or 7. A
                // missing party gives 0.
                sbselect.Append(" dbo.fGST_GetDateMonth(tCore_Header_" + YearID + ".iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,");
                sbselect.Append(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // The escaped label is written into both Document and NatureofDocument, so every
                // row carries the caller's business type text.
                sbselect.Append("'" + sBTypeSql + "' Document,'" + sBTypeSql + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // PlaceofSupply is filled only when the header has a positive PlaceofSupply id;
                // the state TIN goes through dbo.fGST_GetPOS, with an empty TIN treated as 0.
                // iPlaceofSupply is the TIN or 0. ValidPlaceofSupply is 1 only when both the id
                // and the TIN are positive.
                sbselect.Append(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                // Tax amounts are converted with the line's exchange rate, which defaults to 1
                // when no FX row exists. An irt of 100 at rate 2.5 gives IGSTAmount 250.00, and a
                // null irt gives 0.
                sbselect.Append(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                sbselect.Append(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");

                // For Advance Tax the rate comes from the tax over the reference amount. Exclusive
                // of tax: 100 * 180 / 1000 = 18. Inclusive of tax, the taxes are first removed
                // from the amount: 180 / (1180 - (180 + 0)) * 100 = 18, where the second term adds
                // IGST and cess. A zero reference amount turns the divisor NULL, and the rate
                // falls back to 0.
                if (sBType == "Advance Tax")
                {
                    sbselect.Append("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,");
                    sbselect.Append("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,");
                    sbselect.Append("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) *tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,");
                    sbselect.Append("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,");
                    sbselect.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                }
                else
                {
                    // Other business types treat the reference amount as tax-exclusive and always
                    // report InclusiveTax 0. For example, 180 / 1000 * 100 = 18.000, rounded to
                    // three decimals before summing.
                    sbselect.Append("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as IGSTRate,");
                    sbselect.Append("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CGSTRate,");
                    sbselect.Append("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as SGSTRate,");
                    sbselect.Append("ISNULL(ISNULL(SUM(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * cast(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Refrn_" + YearID + ".mAmount) as decimal(20, 5))), 0))) * 100 as decimal(20, 3)))),0) ,0) as CessRate,");
                    sbselect.Append("0 as InclusiveTax,");
                }
                // NewRefAmount is the sum of absolute reference amounts in the group. Cess is the
                // line's csrt converted by the exchange rate.
                sbselect.Append(" CAST(SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,");
                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP. A null counts as 0, and every
                // other value, not only 3, becomes IMP.
                sbselect.Append(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                // CSGSTRate adds the CGST and SGST rates, each derived as 100 * tax / reference
                // total and rounded to two decimals first. A zero tax or a zero total gives 0 for
                // that part.
                sbselect.Append(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ");
                // NetAmount adds the taxes back for tax-exclusive vouchers. irt 180, csrt 0 and
                // references totalling 1000 give 1180.00. Without IGST, CGST, SGST and cess are
                // added instead. Tax-inclusive vouchers report the reference total unchanged.
                sbselect.Append(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_" + YearID + ".mAmount), 0)) as decimal(20, 2)) END as NetAmount,");
                // NilTax is 0 when IGST, CGST and SGST add to zero, so a line carrying only cess
                // still counts as nil. iStatus is always 1.
                sbselect.Append(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                sbselect.Append(" FROM tCore_Header_" + YearID + "");
                sbselect.Append(" JOIN tCore_Data_" + YearID + " ON tCore_Data_" + YearID + ".iHeaderId = tCore_Header_" + YearID + ".iHeaderId");
                sbselect.Append(" JOIN cCore_Vouchers_" + YearID + " ON cCore_Vouchers_" + YearID + ".iVoucherType = tCore_Header_" + YearID + ".iVoucherType");
                sbselect.Append(" LEFT JOIN tCore_HeaderData" + iVoucherType + "_" + YearID + " theader ON theader.iHeaderId = tCore_Header_" + YearID + ".iHeaderId");
                sbselect.Append(" LEFT JOIN tCore_Data" + iVoucherType + "_" + YearID + " tbody ON tbody.iBodyId = tCore_Data_" + YearID + ".iBodyId");
                sbselect.Append(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");
                // With bSubLedger the party comes from tag column iTag50 of the line's tag row;
                // otherwise the party is the line's iCode account. Either way it is aliased
                // bookac, which the select list and GROUP BY rely on.
                if (bSubLedger)
                {
                    sbselect.Append(" LEFT JOIN tCore_Data_Tags_" + YearID + " subledgertag ON (subledgertag.iBodyId = tCore_Data_" + YearID + ".iBodyId)");
                    sbselect.Append(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag" + 50 + " ");
                }
                else
                {
                    sbselect.Append(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_" + YearID + ".iCode");
                }
                // The sales or purchase account is the line's iBookNo account.
                sbselect.Append(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_" + YearID + ".iBookNo");
                sbselect.Append(" LEFT JOIN tCore_Refrn_" + YearID + " ON tCore_Refrn_" + YearID + ".iBodyId = tCore_Data_" + YearID + ".iBodyId");
                sbselect.Append(" LEFT JOIN tCore_Data_FX_" + YearID + " mCurrency ON mCurrency.iBodyId = tCore_Data_" + YearID + ".iBodyId");
                // sSEDate is pasted as the first predicate, then only this voucher type is kept.
                sbselect.Append(" WHERE " + sSEDate + " AND tCore_Header_" + YearID + ".iVoucherType = " + iVoucherType + "");
                strMsg = string.Empty;
                // When returns are not enabled, only headers whose iGSTFlag bits 4 to 7, read as
                // (flag & 0xf0) / 16, equal 0 or 6 are kept. For example, a flag of 0x65 gives 6
                // and is kept. A null flag counts as 0.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref strMsg))
                {
                    sbselect.Append(" AND (ISNULL((0xf0&tCore_Header_" + YearID + ".iGSTFlag)/16,0) in (0,6))");
                }
                // Level a takes only reference types 0 and 1; types above 1 are read separately in
                // level b as adjustments. The join is a LEFT join, but this test drops lines that
                // have no reference row.
                sbselect.Append(" AND tCore_Refrn_" + YearID + ".iRefType IN (0,1)");
                // Only lines with iAuthStatus 1, on headers with bVersion 0 and bSuspended 0, are
                // counted.
                sbselect.Append(" AND tCore_Data_" + YearID + ".iAuthStatus = 1 AND tCore_Header_" + YearID + ".bVersion = 0 AND tCore_Header_" + YearID + ".bSuspended = 0");
                // Accounts with a non-zero iTreeId are excluded on both sides. A missing account
                // passes because ISNULL maps it to 0.
                sbselect.Append(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // Vouchers whose iDate is below 132187905 are dropped.
                sbselect.Append(" AND (tCore_Header_" + YearID + ".iDate >= 132187905)");
                // The custom filter is added only when it is not empty; sCondition follows
                // unconditionally.
                if(sCustFilterQry!="")
                {
                    sbselect.Append(" " + sCustFilterQry + "");
                }
                sbselect.Append(" " + sCondition + "");
                // Every non-aggregated column of level a must appear in this list, including the
                // tbody tax columns and fExchangeRate used inside expressions. Adding a selected
                // column means adding it here too.
                sbselect.Append(" GROUP BY cCore_Vouchers_" + YearID + ".sName,tCore_Header_" + YearID + ".iVoucherType,tCore_Header_" + YearID + ".sVoucherNo,tCore_Header_" + YearID + ".iDate,");
                sbselect.Append("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                sbselect.Append("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_" + YearID + ".iRef,vState.TIN");
                sbselect.Append(",mCurrency.fExchangeRate");
                if (iTag > -1)
                {
                    sbselect.Append(",tCore_Data_" + YearID + ".iFaTag");
                }

                // Level b holds reference rows of type above 1, with their absolute amount and the
                // type and name of the voucher that carries them.
                sbselect.Append(")a LEFT JOIN (");
                sbselect.Append(" SELECT tCore_Refrn_" + YearID + ".iRef,tCore_Header_" + YearID + ".iDate,ABS(tCore_Refrn_" + YearID + ".mAmount) Amount,tCore_Header_" + YearID + ".iVoucherType, cCore_Vouchers_" + YearID + ".sName InvVName");
                sbselect.Append(" FROM tCore_Header_" + YearID + "");
                sbselect.Append(" JOIN tCore_Data_" + YearID + " ON tCore_Data_" + YearID + ".iHeaderId = tCore_Header_" + YearID + ".iHeaderId");
                sbselect.Append(" LEFT JOIN cCore_Vouchers_" + YearID + " ON cCore_Vouchers_" + YearID + ".iVoucherType = tCore_Header_" + YearID + ".iVoucherType");
                sbselect.Append(" LEFT JOIN tCore_Refrn_" + YearID + " ON tCore_Refrn_" + YearID + ".iBodyId = tCore_Data_" + YearID + ".iBodyId");
                // Only vouchers whose type is listed in cGST_Sections for B2B, B2C, EXP or IMP,
                // within the same date predicate, are scanned.
                sbselect.Append(" WHERE " + sSEDate + " AND tCore_Header_" + YearID + ".iVoucherType IN (select DISTINCT iVoucherType from cGST_Sections_" + YearID + " where sSectionName IN('B2B', 'B2C', 'EXP','IMP')) AND (tCore_Refrn_" + YearID + ".iRefType > 1)");
                sbselect.Append(" GROUP BY tCore_Refrn_" + YearID + ".mAmount,tCore_Refrn_" + YearID + ".iRef, tCore_Header_" + YearID + ".iDate,tCore_Header_" + YearID + ".iVoucherType,tCore_Header_" + YearID + ".sVoucherNo,cCore_Vouchers_" + YearID + ".sName");
                // Each a row joins every b row that shares its iRef. A row with none keeps the b
                // columns NULL, which the middle level reads as no adjustment.
                sbselect.Append(" )b on a.iRef = b.iRef");
                // Grouping by b.Amount and b.iVoucherType keeps distinct adjustments on separate
                // rows. As a result, SUM(b.Amount) in the tax formulas only adds up b rows of
                // equal amount and type.
                sbselect.Append(" GROUP BY a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate, a.InclusiveTax, a.NewRefAmount, a.ValidCustomerType, a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");
                if (iTag > -1)
                {
                    sbselect.Append(",a.MultiEntity");
                }
                sbselect.Append(" )c");
                strQuery = sbselect.ToString();

                string strOrderBy = string.Empty;
                strOrderBy = "select ROW_NUMBER() over(order by t.PlaceofSupply asc) SNo, *from(";
                strOrderBy += strQuery;
                strOrderBy += " )t";
                
                // A null DataSet marks a failed query. strMsg then carries the data layer's
                // message, which is logged and handed back in strError.
                DataSet ds3BAT = objBLReg.GetData(strQuery, ref strMsg, iCompId);
                if (ds3BAT != null)
                {
                    if (ds3BAT.Tables.Count > 0)
                    {
                        dt3BAT = ds3BAT.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BATandATADJInvoicesforOutwardSupplies - Query Error : " + strMsg);
                    strError = strMsg;
                    return null;
                }
                return dt3BAT;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BATandATADJInvoicesforOutwardSupplies : " + ex.Message.ToString());
                strError = strMsg;
                return null;
            }

        }
    }
}

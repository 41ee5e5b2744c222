/*
 * Builds and runs one SQL query that lists advance tax adjustments: receipt or advance references
 * from the chosen voucher type matched to substitution references on sales invoices posted in a
 * different month, with GST rates, tax amounts and taxable values derived from the stored tax
 * figures. The query is built as three nested levels. The innermost joins headers, bodies,
 * references and accounts and derives rates per reference. The middle level joins those rows to
 * invoice references on iRef and splits the adjusted amount into tax heads. The outer level
 * recomputes the taxable value and totals. The first result table is returned, or null with an
 * error message when the query or the build fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using TelsaRix.Schema;
using System.Security.Cryptography.X509Certificates;
using Focus.Transactions.BL;


namespace DradeVel.BL
{
   public partial class BLGSTR1
    {


        /// <summary>
        /// Get ATADJ Invoices based on Receipt Period.
        /// </summary>
        /// <param name="iCompId"></param>
        /// <param name="bOnline"></param>
        /// <param name="bSubLedger"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="sBType"></param>
        /// <param name="lstVMD"></param>
        /// <param name="sSEDate"></param>
        /// <param name="iTag"></param>
        /// <param name="CurSelId"></param>
        /// <param name="sCustFilterQry"></param>
        /// <param name="sCondition"></param>
        /// <param name="iSec"></param>
        /// <param name="sTbljoin"></param>
        /// <param name="sColumns"></param>
        /// <param name="sColumnsGroupBy"></param>
        /// <param name="bAt"></param>
        /// <param name="sProductMasterId"></param>
        /// <param name="sHSNCode"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public DataTable GetATADJInvoicesforExcelUpload(int iCompId, bool bOnline, bool bSubLedger, int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bAt, string sProductMasterId, string sHSNCode, ref string strError)
        {
            // Collects error text from the helper calls and the query run; on failure it is copied
            // to strError.
            string strErrorDetails = string.Empty;
            DataTable dt = new DataTable();
            try
            {

                string SqlStr = string.Empty;
                string SqlStrNature = string.Empty;
                string SqlStrCond = string.Empty;
                string SqlStrSAC = string.Empty;
                string SqlStrItem = string.Empty;
                string SqlStrItemGrp = string.Empty;
                string SqlStrClassification = string.Empty;
                string SqlStrSalesMan = string.Empty;
                string SqlStrOtherAcct = string.Empty;
                string SqlStrEmp = string.Empty;
                string SqlStrCostCentre = string.Empty;
                // True only when a product id or HSN filter is given and the voucher type has an
                // Item body field, so the product join and filters are added only when tbody.Item
                // can be read.
                bool bValidProd = false;

                System.Text.StringBuilder SqlStrBld = new System.Text.StringBuilder();

                // Year id used as the suffix of every year-partitioned table and view name below
                // (tCore_Header_{id}, tCore_Refrn_{id} and so on).
                int _iYearId = GetiYearID.iYearID;

                //Check if Hdr, Body Flds exist
                if ((!string.IsNullOrWhiteSpace(sProductMasterId)) || (!string.IsNullOrWhiteSpace(sHSNCode)))
                {
                    // With no product id and no HSN code this check is skipped and bValidProd
                    // stays false, so both product filters are dropped.
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "Item", 0, ref strErrorDetails))
                    {
                        bValidProd = true;
                    }
                }

                // NumericPrefix is 1 when VoucherNo holds no non-digit character, for example
                // "1045"; "INV/12" gives 0, and an empty voucher number also gives 1. BusinessType
                // here is the fixed text 'Tax Paid', not the B2B/B2C/EXP/IMP value worked out in
                // the inner query.
                SqlStrBld.AppendFormat("SELECT CASE WHEN (VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo,InvDate, NetAmount, GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, 'Tax Paid' BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // Product type and category come from a single row of the year's top-product view
                // for the matched invoice number and voucher name. They are not taken from the
                // empty Product columns of the inner levels.
                SqlStrBld.AppendFormat("(SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo=SalInvNo and VName = SalInvVName) ProdType, (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=SalInvNo and VName = SalInvVName) ProdCategory,", _iYearId);
                // The MultiEntity column is added at the outer, middle and inner level and in both
                // GROUP BY lists whenever iTag > -1. All five places must change together or the
                // nested query loses the column.
                if (iTag > -1)
                {
                    SqlStrBld.Append("MultiEntity,");
                }
                SqlStrBld.Append("'Advance Tax ADJ' Document,IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                SqlStrBld.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // Taxable value is worked back from tax as 100 / rate * amount. For IGST 18% and
                // 180 tax: 100/18*180 = 1000. For CGST 9 + SGST 9 with 90 + 90 tax: 100/18*180 =
                // 1000. NULLIF turns a zero rate or amount into NULL, so ISNULL gives 0 instead of
                // a divide-by-zero error.
                SqlStrBld.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                // AdjAmount is rebuilt as all taxes plus the derived taxable value when any rate
                // is above zero, for example 180 + 0 + 0 + 0 + 1000 = 1180. When all rates are
                // zero, the summed reference amount from the middle level is kept unchanged.
                SqlStrBld.Append("CAST(ISNULL(IGSTAmount, 0) + ISNULL(CGSTAmount, 0) + ISNULL(SGSTAmount, 0) + ISNULL(Cess, 0) + (CASE WHEN ((ISNULL(IGSTRate, 0) + ISNULL(CGSTRate, 0) + ISNULL(SGSTRate, 0)) > 0) THEN (CASE WHEN (ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,2))),0) END) ELSE ISNULL(AdjAmount, 0) END) as decimal(20, 2)) AdjAmount,");
                SqlStrBld.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus"); SqlStrBld.Append(",iFilingStatus");
                SqlStrBld.Append(" FROM (");
                // The middle level pairs each adjustment row (a) with the invoice reference (b)
                // that has the same iRef. b supplies the invoice number, invoice voucher name and
                // the matched amount.
                SqlStrBld.Append("select a.iDate,b.InvNo SalInvNo,b.InvVName SalInvVName,a.VType, a.VName,a.VoucherNo,a.InvDate,");
                // AdjAmount here is the sum of the invoice-side matched amounts, not the reference
                // total from the inner level.
                SqlStrBld.Append("CAST(SUM(ISNULL(ABS(b.Amount),0)) as decimal(20,2)) AdjAmount,a.NetAmount,");
                SqlStrBld.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                SqlStrBld.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (iTag > -1)
                {
                    SqlStrBld.Append("a.MultiEntity,");
                }
                // Splits the matched amount S into IGST using total rate R = IGST+CGST+SGST+Cess.
                // When InclusiveTax is 0: (S - S*R/(100+R)) * IGSTRate/100. Example S=1180, R=18,
                // IGST 18 gives (1180-180)*18/100 = 180. Otherwise S*IGSTRate/(100+R): 1180*18/118
                // = 180. A zero or null rate gives 0.
                SqlStrBld.Append("CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // Same split as IGST above, using CGSTRate as the share. Example S=1180, CGST 9,
                // SGST 9, R=18 gives 1000*9/100 = 90.
                SqlStrBld.Append("CASE WHEN (ISNULL(a.CGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                // Same split using SGSTRate, so CGST and SGST together return the full tax part of
                // S when both rates are set.
                SqlStrBld.Append("CASE WHEN (ISNULL(a.SGSTRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                // Same split for cess. Cess is also part of R, so a cess rate lowers the taxable
                // base that the other heads are worked from.
                SqlStrBld.Append("CASE WHEN (ISNULL(a.CessRate, 0) > 0) THEN(CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST((((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is the IGST rate when one exists, else CGST + SGST. ValidRate is 1 only
                // when that rate is exactly one of the listed slab values, so a derived rate such
                // as 17.99 is flagged 0.
                SqlStrBld.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN a.IGSTRate ELSE CAST((a.CGSTRate + a.SGSTRate) as decimal(10,2)) END as Rate,CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN(CASE WHEN ISNULL(a.IGSTRate, 0) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END) ELSE(CASE WHEN (CAST(ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) as decimal(10,2))) IN(0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)  THEN 1 ELSE 0 END) END as ValidRate,(a.CGSTRate + a.SGSTRate) CSGSTRate, a.ValidCustomerType,a.NilTax,a.iStatus");//Added Cess Amount
                // The filing status from the inner level is passed through and also heads the
                // middle GROUP BY.
                SqlStrBld.Append(",a.iFilingStatus");
                SqlStrBld.Append(" FROM (");

                // iRef is masked with 0x7fffffff, which clears the highest bit and keeps the low
                // 31 bits. This masked value is the one the join to b compares on iRef.
                SqlStrBld.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", _iYearId);
                if (iTag > -1)
                {
                    SqlStrBld.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", _iYearId);
                }
                // Offline runs format the invoice date with fGST_GetDate, and online runs use
                // fGST_GetDateMonth.
                if (!bOnline)
                {
                    SqlStrBld.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", _iYearId);
                }
                else
                {
                    SqlStrBld.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", _iYearId);
                }
                // ValidCustomerType is 1 only for account types 5, 6 or 7 of the party account
                // (bookac).
                SqlStrBld.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", _iYearId);
                SqlStrBld.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // The nature of document is the caller's sBType written into the SQL as a literal.
                // Apostrophes are doubled so a value like O'Neil stays one string, and null
                // becomes an empty string.
                SqlStrBld.AppendFormat(" '" + (sBType ?? string.Empty).Replace("'", "''") + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // Place of supply text is produced only when the header has a state id.
                // ValidPlaceofSupply needs both a state id and a state TIN greater than zero, and
                // an empty TIN is treated as 0.
                SqlStrBld.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                SqlStrBld.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount , CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                SqlStrBld.AppendFormat(" CAST(ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) as decimal(20, 2)) CSGSTAmount,");
                // Only the exact text "Advance Tax" selects this branch. Any other value,
                // including null, uses the exclusive-tax formulas below.
                if (sBType == "Advance Tax") //Invoices having inclusive tax.
                {
                    // Within this branch, headers with InclusiveTax 0 take rate = 100 * tax /
                    // reference amount, for example 100*180/1000 = 18. Inclusive headers divide
                    // tax by the amount minus the taxes, for example 180/(1180-180)*100 = 18. The
                    // values are summed over the group and made absolute.
                    SqlStrBld.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate,", _iYearId);
                    // The inclusive CGST rate subtracts CGST, SGST and cess from the amount before
                    // dividing, so the base is the taxable part only.
                    SqlStrBld.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as CGSTRate,", _iYearId);
                    SqlStrBld.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0))) ) *100 as decimal(20, 2)))),0) ,0) END as SGSTRate,", _iYearId);
                    // The inclusive cess rate subtracts all four taxes from the amount; the IGST
                    // rate above subtracts only IGST and cess.
                    SqlStrBld.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) * 100 as decimal(20, 2)))),0) ,0) END as CessRate,", _iYearId);
                    SqlStrBld.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax, ");
                }
                else//Invoices having exclusive tax
                {
                    // Rate = 100 * tax / (reference amount - all four taxes). For example, an
                    // amount of 1180 with IGST 180 gives 100*180/1000 = 18. When the amount equals
                    // the tax total, NULLIF makes the divisor NULL and the rate becomes 0.
                    SqlStrBld.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", _iYearId);
                    SqlStrBld.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", _iYearId);
                    SqlStrBld.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", _iYearId);
                    SqlStrBld.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", _iYearId);
                    // This branch always reports InclusiveTax as 0, whatever the header holds.
                    SqlStrBld.AppendFormat("0 as InclusiveTax,");
                }
                // AdjAmount is the absolute sum of the reference amounts in the group, so negative
                // references count as positive.
                SqlStrBld.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) AdjAmount, CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", _iYearId);
                // Party business type maps 0 to B2B, 1 to B2C and 2 to EXP; any other value
                // becomes IMP, and null is treated as 0 (B2B).
                SqlStrBld.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                // CSGSTRate adds CGST and SGST as a percentage of the summed reference amount,
                // each rounded to two places before adding. A zero tax gives 0 through NULLIF and
                // ISNULL.
                SqlStrBld.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", _iYearId);
                // NetAmount adds the taxes on top of the summed amount only when InclusiveTax is
                // 0. IGST and cess are added when IGST is positive, otherwise CGST, SGST and cess.
                // Example: 1000 + 180 = 1180. Inclusive headers return the summed amount as it is.
                SqlStrBld.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", _iYearId);
                // NilTax is 0 when IGST, CGST and SGST are all zero or null; cess is not counted
                // here. Every row is given iStatus 1.
                SqlStrBld.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                // Filing status is bits 4 to 7 of iGSTFlag shifted down. For example, a flag of
                // 0x65 gives 0x60/16 = 6. A null flag gives 0.
                SqlStrBld.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");/*iFilingStatus*/
                SqlStrBld.AppendFormat(" FROM tCore_Header_{0}", _iYearId);
                SqlStrBld.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", _iYearId);
                SqlStrBld.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", _iYearId);
                // Header and body tax fields sit in tables named after both the voucher type and
                // the year, such as tCore_HeaderData{type}_{year}. LEFT JOIN keeps rows that have
                // no extra fields, and their taxes fall back to 0.
                SqlStrBld.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, _iYearId);
                SqlStrBld.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, _iYearId);
                SqlStrBld.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply ");
                /* SUBLEDGER ADDED BEGIN*/
                if (bSubLedger)
                {
                    // With sub-ledgers on, the party comes from tag column iTag50 of the body tags
                    // table, not from the body account code.
                    SqlStrBld.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", _iYearId);
                    SqlStrBld.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", _iYearId, 50); //Account Name- Get (Subledger became Tag 50)
                }
                else
                {
                    SqlStrBld.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", _iYearId);
                }
                /* SUBLEDGER ADDED END*/
                SqlStrBld.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", _iYearId);
                // A body line with several references produces one row per reference. The later
                // filters on iRefType and mAmount drop lines that have no reference.
                SqlStrBld.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", _iYearId);

                //Check if Hdr, Body Flds exist
                if (bValidProd)
                {
                    SqlStrBld.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    // sCondition is changed here so that the product group exclusion is appended
                    // with the caller's conditions at the end of the WHERE clause. It must run
                    // before sCondition is appended.
                    sCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }
                SqlStrBld.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", _iYearId);               
                SqlStrBld.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1}", _iYearId, iVoucherType);

                strErrorDetails = string.Empty;
                //Include only valid invs.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref strErrorDetails))
                {
                    // When returns are not enabled, only vouchers whose filing status (bits 4 to 7
                    // of iGSTFlag) is 0 or 6 are kept.
                    SqlStrBld.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", _iYearId);
                }
                // Keeps authorised lines (iAuthStatus 1) from headers with bVersion 0 that are not
                // suspended. It also keeps only references of type 0 or 1 with a nonzero amount.
                SqlStrBld.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0 AND tCore_Refrn_{0}.iRefType IN (0,1) and (ISNULL(ABS(tCore_Refrn_{0}.mAmount),0) > 0)", _iYearId);//Substition and Change Accounts to be include.
                // An iTreeId of 0 on both accounts, with null treated as 0, keeps only rows where
                // that id is zero or missing.
                SqlStrBld.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // Applies a fixed lower bound on the stored header date value.
                SqlStrBld.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", _iYearId);

                //Check if Hdr, Body Flds exist
                if (bValidProd)
                {
                    if (!string.IsNullOrWhiteSpace(sProductMasterId))
                    {
                        long lProductMasterId;
                        // If sProductMasterId does not parse as a long, TryParse leaves 0 and the
                        // filter becomes iMasterId = 0.
                        long.TryParse(sProductMasterId, out lProductMasterId);
                        SqlStrBld.AppendFormat(" AND bItem.iMasterId = {0}", lProductMasterId);
                    }
                    if (!string.IsNullOrWhiteSpace(sHSNCode))
                    {
                        // The HSN code is quoted as a literal with apostrophes doubled.
                        SqlStrBld.AppendFormat(" AND bItem.HSNSAC = '{0}'", sHSNCode.Replace("'", "''"));
                    }
                }
                if (sCustFilterQry != "")
                {
                    // The customer filter and sCondition are appended verbatim. Each must be valid
                    // SQL that begins with its own AND, since the WHERE clause is already open.
                    SqlStrBld.AppendFormat(" " + sCustFilterQry);//CustomerFilter conditions if any
                }
                SqlStrBld.AppendFormat(" " + sCondition);//set user parameters
                // Every non-aggregated column of the inner SELECT must appear in this GROUP BY,
                // including the body tax fields and iRef, so each group is one reference on one
                // tax line.
                SqlStrBld.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Header_{0}.iGSTFlag,", _iYearId);
                SqlStrBld.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                SqlStrBld.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", _iYearId);
                if (iTag > -1)
                {
                    SqlStrBld.AppendFormat(",tCore_Data_{0}.iFaTag", _iYearId);
                }
                SqlStrBld.Append(")a JOIN (");//Invoice Details

                // The invoice side reads substitution references (iRefType greater than 1) from
                // voucher types listed under the B2B, B2C or EXP sections.
                SqlStrBld.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName", _iYearId);
                SqlStrBld.AppendFormat(" FROM tCore_Header_{0}", _iYearId);
                SqlStrBld.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", _iYearId);
                SqlStrBld.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", _iYearId);
                SqlStrBld.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", _iYearId);
                // sSEDate is inserted as a raw SQL predicate, so the caller must pass a complete
                // condition on these year tables.
                SqlStrBld.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", sSEDate, _iYearId);//substitution only
                // Grouping on mAmount and iRef collapses duplicate reference rows of one invoice
                // that have the same amount.
                SqlStrBld.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", _iYearId);
                SqlStrBld.Append(" )b on a.iRef = b.iRef");
                // Keeps only pairs whose adjustment date and invoice date have a different month
                // part.
                SqlStrBld.Append(" WHERE (DATEPART(mm, (dbo.fGST_GetDate(a.iDate))) <> DATEPART(mm, (dbo.fGST_GetDate(b.iDate))))");
                SqlStrBld.Append(" GROUP BY a.iFilingStatus");
                // The middle GROUP BY covers every middle-level column that is not aggregated,
                // including b.Amount and b.iVoucherType. Amounts are therefore summed only within
                // identical invoice-reference rows.
                SqlStrBld.Append(",a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate,a.InclusiveTax,a.AdjAmount,b.InvNo,b.InvVName,a.ValidCustomerType,a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers");

                if (iTag > -1)
                {
                    SqlStrBld.Append(",a.MultiEntity");
                }

                SqlStrBld.Append(" )c");

                SqlStr = SqlStrBld.ToString();

                string sQry = string.Empty;
                sQry = "select ROW_NUMBER() over(order by t.PlaceofSupply asc) SNo, *from(";
                sQry += SqlStr;
                sQry += " )t";

                // GetData runs the built query text for the company. A null DataSet is taken as a
                // query failure, and the error text it fills is logged.
                DataSet ds = objBLReg.GetData(SqlStr, ref strErrorDetails, iCompId);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // When the DataSet holds no table, the empty DataTable created at the
                        // start is returned, not null.
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetATADJInvoicesforExcelUpload - Query Error : " + strErrorDetails);
                    strError = strErrorDetails;
                    return null;
                }

                return dt;

            }

            catch (Exception ex)
            {
                // Any exception while building or running the query is logged and returns null.
                // strError gets the error text collected so far, which may be empty, and not the
                // exception message.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetATADJInvoicesforExcelUpload : " + ex.Message.ToString());
                strError = strErrorDetails;
                return null;
            }
        }
    }
}

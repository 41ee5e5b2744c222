/*
 * Builds and runs one nested SQL query that lists reference rows of a single voucher type within a
 * date predicate, with GST rates, tax amounts, net amount and taxable value for each row. The
 * innermost derived table a sums reference rows per voucher, party and tax line. Derived table b
 * gathers adjusting reference rows (iRefType above 1) that share an iRef. The middle select
 * subtracts the tax share those adjustments cover, and the outer select c adds a taxable value and
 * a numeric voucher number flag. Table names carry the year id, and columns switched by iTag must
 * appear at every select and GROUP BY level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Returns the first result table, or null when the query fails or throws; strError is
        /// written only on those failures. sSEDate is a SQL predicate placed verbatim in both the a
        /// and b WHERE clauses. sCondition and sCustFilterQry are raw SQL appended after other
        /// predicates, so each must be empty or begin with a connector such as AND.
        /// </summary>
        public DataTable GetATInvoicesforExcelUpload(int iCompId, Boolean bOnline, Boolean bSubLedger, GSTPreferences objPref,
                int iVoucherType, string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate, int iTag,
                int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy,
                bool bAt, string sProductMasterId, string sHSNCode, ref string strError)
        {
            // Receives error text from helper calls. It is cleared before the returns-enabled
            // check and is what gets copied to strError on failure.
            string strErrorMsg = string.Empty;
            string sQry = string.Empty;
            string sTableName = string.Empty;
            // Controls both the product join and the product/HSN predicates. It stays false when
            // neither filter is given, so no product table is touched.
            bool bIncProduct = false;

            DataTable dt = new DataTable();
            try
            {
                // Every core, reference and section table below is addressed with this id as a
                // suffix, so the query only reads the current year's tables.
                int iYearId = GetiYearID.iYearID;

                // The product filters need the Item column joined to vmCore_Product. When this
                // check returns false, bIncProduct stays false and the filters are dropped, so all
                // items are returned.
                if (!string.IsNullOrWhiteSpace(sProductMasterId) || !string.IsNullOrWhiteSpace(sHSNCode))
                {
                    if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "Item", 0, ref strErrorMsg))
                    {
                        bIncProduct = true;
                    }
                }

                // The statement is written outermost-first: the c select list, then the middle
                // select, then a, then b. The derived tables close in reverse order with ")a",
                // ")b" and ")c".
                StringBuilder sbGsTemp = new StringBuilder();

                // NumericPrefix is 1 when VoucherNo contains no non-digit character. For example,
                // "1024" gives 1 and "INV-5" gives 0. An empty voucher number also gives 1,
                // because it matches no non-digit.
                sbGsTemp.Append(@"SELECT CASE WHEN (VoucherNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,SalInvNo,SalInvVName,iDate, VName, VType, VoucherNo, InvDate, NetAmount, NewRefAmount,GSTIN, CustomerVendor, SalesPurAccount, NatureofDocument, BusinessType, TypeofTaxpayers, PlaceofSupply, iPlaceofSupply, ValidPlaceofSupply,");
                // MultiEntity is switched by the same iTag test in five places: the outer, middle
                // and inner select lists and the inner and middle GROUP BY. All five must stay in
                // step or the statement will not compile.
                if (iTag > -1)
                {
                    sbGsTemp.Append("MultiEntity,");
                }
                // The middle level may carry five decimals in the inclusive-tax branch. These
                // casts round every tax amount to two decimals for output.
                sbGsTemp.Append("IGSTRate,CGSTRate,SGSTRate,CSGSTAmount,");
                sbGsTemp.Append("CAST(IGSTAmount as decimal(20, 2)) IGSTAmount,CAST(CGSTAmount as decimal(20, 2)) CGSTAmount,CAST(SGSTAmount as decimal(20, 2)) SGSTAmount,CAST(Cess as decimal(20, 2)) Cess,");
                // Derives the pre-tax value from tax and rate. With IGSTRate 18 and IGSTAmount
                // 180, 100/18*180 gives 1000.00. With IGST zero, CGST 9 + SGST 9 and amounts 90 +
                // 90, 100/18*180 again gives 1000.00. A zero rate or zero amount gives NULL, which
                // becomes 0.
                sbGsTemp.Append("CASE WHEN(ISNULL(IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(IGSTAmount as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(CGSTRate as decimal(20,3)) + cast(SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(CGSTAmount as decimal(20,5)) + cast(SGSTAmount as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20,2)) END as TaxableValue,");
                sbGsTemp.Append("OriginalInvNo,OriginalInvDate,AmendedDoc,SuspendedDoc,OriginalMonthName,OriginalMonth,AmendedDocDiffMonth,");
                sbGsTemp.Append("InclusiveTax,Rate,ValidRate,CSGSTRate,ValidCustomerType,NilTax,iStatus");
                sbGsTemp.Append(",iFilingStatus");
                // The outer select reads from the middle derived table, which is closed at the end
                // as c.
                sbGsTemp.Append(" FROM (");
                // The middle select yields one row per row of a and matched b group. SalInvNo and
                // SalInvVName are always blank here.
                sbGsTemp.Append("select '' SalInvNo,'' SalInvVName,a.iDate,a.VName,a.VType,a.VoucherNo,a.InvDate,");
                // NetAmount is reduced by the matched adjustment. With NetAmount 1180,
                // NewRefAmount 1180 and b.Amount 590, the result is 590. When no b row matched,
                // b.Amount counts as 0 and NetAmount passes through unless NewRefAmount is zero.
                // When NewRefAmount equals b.Amount, the result is 0.
                sbGsTemp.Append("CASE WHEN (CAST(ABS(ISNULL(a.NewRefAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) > 0) THEN CAST(ABS(ISNULL(a.NetAmount,0) - ISNULL(b.Amount,0)) as decimal(20,2)) ELSE CAST(0 as decimal(20,2)) END as NetAmount, a.NewRefAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,");
                sbGsTemp.Append("'' Product,'' ProdType,'' ProdCategory,a.GSTIN,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument,a.BusinessType,a.TypeofTaxpayers, a.PlaceofSupply,a.iPlaceofSupply,a.ValidPlaceofSupply,");
                sbGsTemp.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                sbGsTemp.Append("a.IGSTRate, a.CGSTRate, a.SGSTRate,a.CessRate,a.CSGSTAmount,a.InclusiveTax,");
                if (iTag > -1)
                {
                    sbGsTemp.Append("a.MultiEntity,");
                }
                // With no matched b row, IGSTAmount passes through unchanged. A rate of zero, or
                // an adjustment equal to NewRefAmount, gives 0. Otherwise let B be the summed
                // adjusted amount and T the total of all four rates. Exclusive: 180 - ((590 -
                // 590*18/118)*18/100) = 180 - 90 = 90. Inclusive: 180 - 590*18/118 = 90.
                sbGsTemp.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.IGSTAmount " +
                         "WHEN (ISNULL(a.IGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) " +
                        "THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) " +
                         "THEN CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 2)) - " +
                    "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) " +
                    "as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) " +
                    "+ CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + " +
                    "(CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) " +
                    "+ CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.IGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.IGSTAmount, 0) as decimal(20, 5)) - " +
                    "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.IGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) " +
                    "+ ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as IGSTAmount,");
                // Applies the same rule to CGST, scaling by CGSTRate while T still totals all four
                // rates. With CGSTAmount 90, rates 9+9, B 590 and exclusive tax, 590 - 590*18/118
                // = 500, so 90 - 500*9/100 = 45.
                sbGsTemp.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.CGSTAmount " +
                         "WHEN (ISNULL(a.CGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) " +
                        "THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) " +
                            "THEN CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 2)) - " +
                    "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) " +
                    "* (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + " +
                    "CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + " +
                    "(CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + " +
                    "CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.CGSTAmount, 0) as decimal(20, 5)) - " +
                    "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) " +
                    "+ ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as CGSTAmount,");
                // Applies the same rule as for IGST and CGST to SGST, scaling the adjusted base by
                // SGSTRate.
                sbGsTemp.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.SGSTAmount " +
                         "WHEN (ISNULL(a.SGSTRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) " +
                        "THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 2)) " +
                        " - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) - (CAST(SUM(ISNULL(ABS(b.Amount), 0)) " +
                        "as decimal(20, 2)) * (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) " +
                        "+ CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) / (100 + " +
                        "(CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.SGSTRate, 0)) / 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.SGSTAmount, 0) as decimal(20, 5)) - " +
                    "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.SGSTRate, 0)) / (100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) " +
                    "+ ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as SGSTAmount,");
                // Applies the same rule to cess using CessRate. A matched row with a zero cess
                // rate always gets a cess of 0, even if a.Cess was nonzero.
                sbGsTemp.Append("CASE WHEN (ISNULL(b.iVoucherType,0) = 0) THEN a.Cess " +
                             "WHEN (ISNULL(a.CessRate, 0) > 0 AND (ABS(ISNULL(a.NewRefAmount,0)) <> ABS(ISNULL(b.Amount,0)))) " +
                            "THEN (CASE WHEN(ISNULL(a.InclusiveTax, 0) = 0) THEN CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 2)) " +
                             " - (((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) -  " +
                        "(CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2)) * " +
                        "(CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0)as decimal(20, 2)) + " +
                        "CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2))) /" +
                        " (100 + (CAST(ISNULL(a.IGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CGSTRate, 0) as decimal(20, 2)) + " +
                        "CAST(ISNULL(a.SGSTRate, 0) as decimal(20, 2)) + CAST(ISNULL(a.CessRate, 0) as decimal(20, 2)))))) * ISNULL(a.CessRate, 0))/ 100) as decimal(20, 2)) ELSE CAST(CAST(ISNULL(a.Cess, 0) as decimal(20, 5)) -  " +
                        "(((CAST(SUM(ISNULL(ABS(b.Amount), 0)) as decimal(20, 2))) * ISNULL(a.CessRate, 0)) / " +
                        "(100 + ISNULL(a.IGSTRate, 0) + ISNULL(a.CGSTRate, 0) + ISNULL(a.SGSTRate, 0) + ISNULL(a.CessRate, 0))) as decimal(20,5)) END) ELSE CAST(0 as decimal(20,5)) END as Cess,");
                // Rate is IGSTRate when positive, else CGSTRate + SGSTRate. For example, 9 + 9
                // gives 18.00. ValidRate is 1 only when that rate, at two decimals, is one of the
                // listed values. So 17.99 gives 0.
                sbGsTemp.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                // CSGSTRate at this level is recomputed from a's CGST and SGST rates, not from a's
                // own CSGSTRate column.
                sbGsTemp.Append("(a.CGSTRate + a.SGSTRate) CSGSTRate,a.ValidCustomerType,a.NilTax,a.iStatus");
                sbGsTemp.Append(",a.iFilingStatus");
                // Opens the innermost derived table a. It groups reference rows of the requested
                // voucher type and is closed by ")a".
                sbGsTemp.Append(" FROM (");
                // The & 0x7fffffff mask clears the sign bit of iRef. a.iRef carries this masked
                // value into the join with b and into the middle GROUP BY.
                sbGsTemp.AppendFormat("SELECT tCore_Header_{0}.iDate,(tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo,", iYearId);
                if (iTag > -1)
                {
                    sbGsTemp.AppendFormat("tCore_Data_{0}.iFaTag MultiEntity,", iYearId);
                }
                // bOnline selects which scalar function formats InvDate from the stored iDate:
                // fGST_GetDateMonth when true, fGST_GetDate otherwise.
                if (bOnline == false)
                {
                    sbGsTemp.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    sbGsTemp.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                // ValidCustomerType is 1 only for iAccountType 5, 6 or 7. bookac is the party: a
                // subledger or an account depending on bSubLedger. Its name fills both
                // CustomerName and CustomerVendor.
                sbGsTemp.AppendFormat(" CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType, bookac.sName CustomerName,", iYearId);
                sbGsTemp.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN,");
                // Single quotes are doubled so the label can sit inside a SQL string literal. A
                // null sBType becomes an empty literal.
                string sBTypeText = (sBType ?? string.Empty).Replace("'", "''");
                sbGsTemp.AppendFormat("'" + sBTypeText + "' Document,'" + sBTypeText + "' NatureofDocument,'' Product,'' ProdType,'' ProdCategory,");
                // PlaceofSupply is converted through fGST_GetPOS only when the header has one, and
                // an empty state TIN is passed as 0. ValidPlaceofSupply needs both a positive
                // header value and a positive TIN.
                sbGsTemp.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                // When the transaction-currency preference is on, tax columns are used as stored.
                // Otherwise each is multiplied by fExchangeRate, with 1 used when no FX row
                // exists.
                if (objPref.bReportTransCurrency)
                {
                    sbGsTemp.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sbGsTemp.AppendFormat(" CAST((ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    // Only the exact label "Advance Tax" uses rate formulas that honour
                    // theader.InclusiveTax. Any other label forces InclusiveTax to 0 and divides
                    // by the amount net of all taxes.
                    if (sBType == "Advance Tax")
                    {
                        // For exclusive tax, the rate is 100*irt/|mAmount|, so 180 on 1000 gives
                        // 18.00. For inclusive tax, it is irt/(|mAmount| - irt - csrt)*100, so 180
                        // on 1180 gives 18. A zero divisor yields NULL and then 0. IGSTRate is
                        // rounded to two decimals; CGST, SGST and cess keep five.
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20, 2))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) as decimal(20, 2)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 2))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 2))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 2))), 0)))) *100 as decimal(20, 2)))),0) ,0) END as IGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                        // The inclusive cess divisor subtracts all four taxes, while the IGST
                        // divisor subtracts only IGST and cess. The CGST and SGST divisors
                        // subtract CGST, SGST and cess.
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST((tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                    }
                    else
                    {
                        // The divisor is |mAmount| minus all four taxes. With mAmount 1180 and irt
                        // 180, 100*180/1000 gives 18.000. Each reference row in the group adds its
                        // own percentage to the SUM.
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", iYearId);
                        // A constant 0 here makes the middle level always take the exclusive-tax
                        // adjustment branch for non-advance documents.
                        sbGsTemp.AppendFormat("0 as InclusiveTax,");
                    }
                    // NewRefAmount is the summed absolute amount of the group's reference rows,
                    // and the middle level compares it against the adjustment total.
                    sbGsTemp.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                    // BusinessTypes maps 0 to B2B, 1 to B2C and 2 to EXP. Any other value,
                    // including negatives, maps to IMP.
                    sbGsTemp.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                    // Each share is rounded to two decimals before adding. For example, crt 90 and
                    // srt 90 on a summed amount of 1000 give 9 + 9 = 18. A zero tax or zero sum
                    // contributes 0.
                    sbGsTemp.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                    // For exclusive tax, NetAmount adds the tax to the summed amount. The IGST
                    // path uses irt + csrt and the other path uses crt + srt + csrt, so 180 + 0 +
                    // 1000 gives 1180. For inclusive tax, it is the summed amount alone.
                    sbGsTemp.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST((ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST((ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                    // fExchangeRate is added to the extra GROUP BY columns in both currency
                    // branches, so the grouping is the same whichever currency is reported.
                    sTableName += @",mCurrency.fExchangeRate";
                }
                else
                {
                    // The tax columns are converted with the exchange rate, while tCore_Refrn
                    // mAmount in the rate and net formulas below is used as stored.
                    sbGsTemp.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sbGsTemp.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    if (sBType == "Advance Tax")
                    {
                        // Uses the same Advance Tax formulas as the stored-currency branch, but
                        // each tax term is first multiplied by the exchange rate, defaulting to 1.
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.irt/ (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) *100 as decimal(20, 5)))),0) ,0) END as IGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.crt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as CGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.srt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0))) ) *100 as decimal(20, 5)))),0) ,0) END as SGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) as decimal(20, 5)))),0) ELSE ISNULL(ISNULL(SUM(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * (tbody.csrt / (NULLIF((cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20, 5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20, 5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20, 5))), 0)))) * 100 as decimal(20, 5)))),0) ,0) END as CessRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,");
                    }
                    else
                    {
                        // Uses the same net-of-tax divisor as the stored-currency branch, with
                        // every tax term converted by the exchange rate.
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as IGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as SGSTRate,", iYearId);
                        sbGsTemp.AppendFormat("ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Refrn_{0}.mAmount) as decimal(20,5)) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0))), 0) as decimal(20,3)))),0) as CessRate,", iYearId);
                        sbGsTemp.AppendFormat("0 as InclusiveTax,");
                    }
                    sbGsTemp.AppendFormat(" CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,", iYearId);
                    sbGsTemp.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers, ");
                    sbGsTemp.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, ", iYearId);
                    sbGsTemp.AppendFormat(" CASE WHEN (ISNULL(theader.InclusiveTax,0) = 0) THEN (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) ELSE CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END as NetAmount,", iYearId);
                    sTableName += @",mCurrency.fExchangeRate";
                }
                // The amendment columns are constant blanks or zeros for these rows. SuspendedDoc
                // is 1 whenever bSuspended is positive.
                sbGsTemp.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                sbGsTemp.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,");
                // bSuspended is read outside any aggregate, so it must join the extra GROUP BY
                // columns.
                sTableName += string.Format(",tCore_Header_{0}.bSuspended", iYearId);
                // NilTax is 0 when IGST, CGST and SGST are all zero, even if cess is present.
                // iStatus is always 1.
                sbGsTemp.AppendFormat(" CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus ");
                // iFilingStatus is bits 4 to 7 of iGSTFlag. For example, 0x65 gives 0x60/16 = 6.
                sbGsTemp.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");

                // Header and body rows are inner joined, so a header without body rows never
                // appears.
                sbGsTemp.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbGsTemp.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbGsTemp.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The extra header and body tables are named by voucher type and year. They are
                // left joined, and their NULLs are absorbed by the ISNULL calls above.
                sbGsTemp.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sbGsTemp.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                sbGsTemp.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");

                // In subledger mode, the party comes from the tag column on the body row.
                // Otherwise it is the account in the body's iCode.
                if (bSubLedger)
                {
                    sbGsTemp.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sbGsTemp.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sbGsTemp.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", iYearId);
                }

                // vAcct is the book account of the body row and supplies SalesPurAccount.
                sbGsTemp.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                // This is a left join, but the iRefType IN (0,1) predicate below rejects NULLs, so
                // body rows without a reference row are dropped.
                sbGsTemp.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // The item-tree predicate goes onto sCondition, which is only emitted after the
                // other predicates.
                if (bIncProduct)
                {
                    sbGsTemp.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                    sCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                }
                // The FX table is joined in both currency modes because fExchangeRate is always in
                // the GROUP BY.
                sbGsTemp.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);

                // sSEDate must be a complete predicate because it is followed directly by AND.
                sbGsTemp.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                strErrorMsg = string.Empty;
                // When returns are disabled, only rows whose filing status bits read 0 or 6 are
                // kept.
                if (objBLPref.IsReturnsEnabled(iCompId, ref strErrorMsg) == false)
                {
                    sbGsTemp.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId);
                }
                // Keeps only body rows with iAuthStatus 1, headers with bVersion 0, and reference
                // rows of type 0 or 1.
                sbGsTemp.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Refrn_{0}.iRefType IN (0,1)", iYearId);
                // Both the book account and the party must have iTreeId 0 (or none).
                sbGsTemp.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // A fixed lower bound on iDate applies in addition to whatever sSEDate selects.
                sbGsTemp.AppendFormat(" AND (tCore_Header_{0}.iDate >= 132187905)", iYearId);
                if (bIncProduct)
                {
                    if (!string.IsNullOrWhiteSpace(sProductMasterId))
                    {
                        long lProductMasterId;
                        // If the id does not parse, it stays 0 and the predicate matches only
                        // iMasterId 0.
                        long.TryParse(sProductMasterId, out lProductMasterId);
                        sbGsTemp.AppendFormat(" AND bItem.iMasterId = {0}", lProductMasterId);
                    }
                    if (!string.IsNullOrWhiteSpace(sHSNCode))
                    {
                        // The HSN/SAC code must match exactly, with embedded quotes doubled.
                        sbGsTemp.AppendFormat(" AND bItem.HSNSAC = '{0}'", sHSNCode.Replace("'", "''"));
                    }
                }
                // A null filter passes this test and adds only a space. AppendFormat parses
                // braces, so these fragments must not contain unescaped { or }.
                if (sCustFilterQry != "")
                {
                    sbGsTemp.AppendFormat(@" " + sCustFilterQry);
                }
                sbGsTemp.AppendFormat(@" " + sCondition);

                // Every non-aggregated column of a must be listed here. The tax body columns keep
                // each distinct tax line as a separate row, and a new select column needs a
                // matching entry.
                sbGsTemp.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Header_{0}.iGSTFlag,", iYearId);
                sbGsTemp.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,", iYearId);
                sbGsTemp.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,theader.InclusiveTax,tCore_Refrn_{0}.iRef,vState.TIN", iYearId);
                // sTableName always starts with a comma here, but the check keeps the list valid
                // if it ever does not.
                sbGsTemp.AppendFormat(sTableName.Trim().StartsWith(",") ? sTableName : "," + sTableName);
                if (iTag > -1)
                {
                    sbGsTemp.AppendFormat(",tCore_Data_{0}.iFaTag", iYearId);
                }
                // Closes a and opens b, which holds the adjusting reference rows.
                sbGsTemp.Append(")a LEFT JOIN (");

                // Amount is already absolute, one row per distinct reference amount, iRef, date,
                // voucher type, voucher number and voucher name.
                sbGsTemp.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, cCore_Vouchers_{0}.sName InvVName", iYearId);
                sbGsTemp.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sbGsTemp.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sbGsTemp.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                sbGsTemp.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // b uses the same date predicate as a, so adjustments outside that range are
                // ignored. It is limited to voucher types mapped to the B2B, B2C or EXP sections
                // and to iRefType above 1.
                sbGsTemp.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType IN (select iVoucherType from cGST_Sections_{1} where sSectionName IN('B2B', 'B2C', 'EXP')) AND (tCore_Refrn_{1}.iRefType > 1)", sSEDate, iYearId);
                sbGsTemp.AppendFormat(" GROUP BY tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName", iYearId);
                // Several b rows can match one row of a. They multiply that row before the middle
                // GROUP BY recombines them.
                sbGsTemp.Append(" )b on a.iRef = b.iRef");

                // b.Amount and b.iVoucherType are in the grouping. Matches that differ in either
                // form separate rows, and SUM(ABS(b.Amount)) only adds matches within one group.
                sbGsTemp.Append(" GROUP BY a.iFilingStatus,a.iDate,a.iRef,b.iVoucherType,a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.NatureofDocument, a.PlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.Cess,a.CessRate, a.InclusiveTax, a.NewRefAmount, a.ValidCustomerType, a.NetAmount,b.Amount, a.NilTax, a.iStatus, a.GSTIN, a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers,");
                sbGsTemp.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth");
                if (iTag > -1)
                {
                    sbGsTemp.Append(",a.MultiEntity");
                }
                // Closes the middle derived table as c, which the outer select reads.
                sbGsTemp.Append(" )c");

                sQry = sbGsTemp.ToString();

                // GetData runs the statement for the company. A null result means failure, with
                // the reason left in strErrorMsg.
                DataSet dsInv = objBLReg.GetData(sQry, ref strErrorMsg, iCompId);
                if (dsInv != null)
                {
                    if (dsInv.Tables.Count > 0)
                    {
                        // Only the first table is used. A dataset with no tables yields the empty
                        // DataTable created above.
                        dt = dsInv.Tables[0];
                    }
                }
                else
                {
                    // The query error is logged and handed to the caller through strError, and
                    // null signals failure.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetATInvoicesforExcelUpload - Query Error : " + strErrorMsg);
                    strError = strErrorMsg;
                    return null;
                }

                // On success, strError is left as the caller passed it.
                return dt;

            }
            catch (Exception ex)
            {
                // The exception message goes only to the log. strError receives strErrorMsg, which
                // may be empty if no helper set it.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetATInvoicesforExcelUpload : " + ex.Message.ToString());
                strError = strErrorMsg;
                return null;
            }
        }
    }
}

/*
 * Builds and runs one SQL query that lists vouchers of a single type together with their tax
 * split, derived tax rates, net amount and taxable value. Inner level 'a' aggregates each voucher
 * line over its reference rows and adds party, place of supply, product and tax columns. Tax
 * amounts are scaled by the line exchange rate unless transaction currency is preferred.
 * bAdvancePayment chooses one of two outer shapes: full amounts with zero adjustment, or a join to
 * B2B-section vouchers that share the reference, with the adjusted amounts subtracted. For the
 * "Reverse Charge (UR Dealer)" label, the query adds caller-supplied columns and drops vouchers
 * already returned by GetR2SelfInvoicesQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using System.Data;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Always returns a list and never null. If the query fails or an exception is caught, the
        /// list stays empty and strError receives the message.
        /// </summary>
        public List<ATADJAT3BInvoices> GetR2ATInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            string Error = string.Empty;
            List<ATADJAT3BInvoices> _Customer = new List<ATADJAT3BInvoices>();
            try
            {
                // The year id becomes the suffix of every transaction table name used below.
                int YearId = FConvert.GetYearId(iCompId);
                string s = string.Empty;
                string Date = string.Empty;
                string partialDate = string.Empty;
                string Customer = string.Empty;
                string from = string.Empty;
                string to = string.Empty;
                string sRegistrationPeriods_Regular = string.Empty;
                string StartEndDate = string.Empty;
                bool bprd = false;
                string strFilter = string.Empty;
                // The caller's extra filter is appended verbatim after all other WHERE conditions
                // and just before the inner GROUP BY.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    strFilter = _InvoiceReturns.sWhereCondition;
                }
                StringBuilder sb = new StringBuilder();

                // In this branch the invoice number and name are blank, NetAmount comes unchanged
                // from level 'a', and AdjAmount is always 0, because it sums ISNULL(0, 0).
                if (_InvoiceReturns.bAdvancePayment)
                {
                    sb.AppendFormat("select '' SalInvNo,'' SalInvVName,a.VName,a.VType ,a.VoucherNo, a.InvDate VoucherDate,");
                    sb.AppendFormat(" a.NetAmount,CAST(SUM(ISNULL(0, 0)) as decimal(20, 2)) AdjAmount,");

                    // The outer select names a.BillNo and a.BillDate, so the caller's sDataColumns
                    // must define those aliases inside level 'a'.
                    if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                    {
                        if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                            sb.Append("a.BillNo,a.BillDate,");
                    }
                }
                else
                {
                    // In this branch NetAmount is reduced by the settled amounts on the reference
                    // rows joined back by iRef. For example, a net amount of 1180 with adjustments
                    // of 500 and 300 gives NetAmount 380 and AdjAmount 800.
                    sb.AppendFormat("select b.InvNo SalPurInvNo,b.InvVName SalPurInvVName,a.VName,a.VType ,a.VoucherNo, a.InvDate VoucherDate,", YearId);
                    sb.AppendFormat(" (CAST(ISNULL(ABS(a.NetAmount), 0) as decimal(20, 2)) - CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2))) as NetAmount,CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) AdjAmount,", YearId);
                }
                

                sb.Append("a.Action,a.Filing,");
                sb.Append("a.Product,a.ProdType,a.ProdCategory,");
                sb.Append("a.CustomerVendor,a.SalesPurAccount,a.GSTIN,a.NatureofDocument, a.PlaceofSupply,a.iPlaceofSupply, a.ValidPlaceofSupply, a.IGSTRate, a.IGSTAmount,  a.CGSTRate,a.CGSTAmount , a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.CSGSTRate,a.Cess,");
                // Rate is the IGST rate when positive. Otherwise it is the CGST and SGST rates
                // added at three decimals and then rounded to two; for example, 4.500 + 4.500
                // gives 9.00. ValidRate is 1 only for the listed percentages.
                sb.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                // TaxableValue works the base back from tax and rate as 100 ÷ rate × tax; for
                // example, an IGST rate of 18 with IGST 90 gives 500.00. A zero or missing rate
                // gives 0.
                sb.Append("a.InclusiveTax,a.BusinessType,a.TypeofTaxpayers,a.NewRefAmount,a.ValidCustomerType,a.NilTax,a.iStatus,a.GSTIN,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(a.IGSTRate) as decimal(20, 2))), 0) * NULLIF((+cast(SUM(a.IGSTAmount) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(a.CGSTRate) as decimal(20, 3)) + cast(SUM(a.SGSTRate) as decimal(20, 3))), 0) * NULLIF((+cast(SUM(a.CGSTAmount) as decimal(20, 2)) + cast(SUM(a.SGSTAmount) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue");

                sb.AppendFormat(" FROM (", YearId);
                // iRef is masked with 0x7fffffff, which clears bit 31. The outer join compares
                // this value with the unmasked tCore_Refrn.iRef.
                sb.AppendFormat("SELECT (tCore_Refrn_{0}.iRef&0x7fffffff) iRef,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo VoucherNo ,", YearId);

                // The report variant chooses the date format: a dd-mm-yyyy string (CONVERT style
                // 105) or the result of fGST_GetDate.
                if (_InvoiceReturns.bFocusOnlineReport)
                {
                    sb.AppendFormat(" (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", YearId);
                }
                else
                {
                    sb.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", YearId);
                }

                // ValidCustomerType is 1 only when the party account type is 5, 6 or 7.
                sb.AppendFormat("CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,", YearId);

                sb.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount, ISNULL(bookac.GSTIN,'') GSTIN ,");

                sb.AppendFormat(" CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers , ");
                
                sb.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply, ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply, CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                sb.AppendFormat("");
                // The caller's label becomes a SQL string literal with single quotes doubled; for
                // example, O'Neil becomes 'O''Neil'. A null label becomes ''.
                sb.AppendFormat("'"+ (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' NatureofDocument,");

                // With bReportTransCurrency set, tax amounts are used as stored. Otherwise they
                // are multiplied by the line exchange rate, which is 1 when the line has no FX
                // row.
                if (_Prefrences.bReportTransCurrency)
                {
                    sb.AppendFormat(" CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount, CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sb.AppendFormat(" CAST((ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    // Each tax rate is 100 × tax ÷ the line's total absolute reference amount,
                    // kept to three decimals; for example, crt 45 on references of 500 gives
                    // 9.000. A zero tax or total becomes NULL through NULLIF, and the result falls
                    // back to 0.
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) cGSTRate,", YearId);
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) sGSTRate,", YearId);
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.irt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) IGSTRate,", YearId);
                    // CSGSTRate adds the CGST and SGST rates after rounding each to two decimals.
                    // NewRefAmount is the total of the line's reference amounts.
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount,", YearId);
                    // NetAmount is tax plus the reference total. The tax is IGST plus cess when
                    // IGST is present, otherwise CGST plus SGST plus cess. For example, IGST 90
                    // with cess 0 on references of 500 gives 590.00.
                    sb.AppendFormat(" 0 InclusiveTax, (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST((ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST((ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) as NetAmount,", YearId);
                    // NilTax is 0 when IGST, CGST and SGST are all zero, and 1 otherwise.
                    sb.AppendFormat(" CAST(ISNULL(tbody.csrt, 0) as decimal(20,2)) Cess,CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus, ");
                }
                else
                {
                    sb.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) IGSTAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) CGSTAmount, CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) SGSTAmount,");
                    sb.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0)) as decimal(20, 2)) CSGSTAmount,");
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) cGSTRate,", YearId);
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) sGSTRate,", YearId);
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 3)))),0) IGSTRate,", YearId);
                    sb.AppendFormat(" ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) +ISNULL((ABS(CAST(100 * NULLIF(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt, 0) / NULLIF((SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0))), 0) as decimal(20, 2)))),0) CSGSTRate, CAST(SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) NewRefAmount,", YearId);
                    sb.AppendFormat(" 0 InclusiveTax, (CASE WHEN(ISNULL(tbody.irt, 0) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.irt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) else CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(tbody.crt,0) + ISNULL(tbody.srt, 0) + ISNULL(tbody.csrt, 0)) + SUM(ISNULL(ABS(tCore_Refrn_{0}.mAmount), 0)) as decimal(20, 2)) END) as NetAmount,", YearId);
                    sb.AppendFormat(" CAST(ISNULL(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt, 0) as decimal(20,2)) Cess,CASE WHEN  ISNULL(tbody.irt, 0) + ISNULL(tbody.crt, 0) + ISNULL(tbody.srt, 0) = 0 Then 0 else 1 END NilTax,1 iStatus, ");
                }

                // Action and Filing both hold bits 4 to 7 of iGSTFlag; for example, 0x15 gives 1.
                sb.AppendFormat(" isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) Filing,", YearId);
                sb.AppendFormat(" vmCore_Product.sName Product,");

                // When item type comes from the HSN code, ProdType is Service for HSN/SAC codes
                // starting with "99", for example "998314", and Goods otherwise. Otherwise
                // ProdType reads iProductType. bprd records which column must be grouped.
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    bprd = true;
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // A null ProductCategory counts as Normal. Categories 1 to 5 map to named types,
                // and any other value gives an empty string.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory ");

                if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                {
                    // The previous fragment ends without a comma, so the caller's sDataColumns
                    // must begin with one, for example ",x.BillNo,x.BillDate".
                    if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                        sb.Append(" "+ _InvoiceReturns.sDataColumns + " ");
                }
                sb.AppendFormat(" FROM tCore_Header_{0}", YearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", YearId);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", YearId);
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, YearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, YearId);
                sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");

                // With bSubLedger set, the party is the sub-ledger master referenced by tag
                // iTag50. Otherwise it is the account in iCode.
                if (_InvoiceReturns.bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)",YearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ",YearId,50);

                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iCode", YearId);
                }
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iBookNo", YearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tbody.Item", YearId);
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", YearId);
                // The FX row supplies the exchange rate used when transaction currency is not
                // preferred.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", YearId);
                sb.AppendFormat(" ");
                // Only filing statuses 0, 1 and 6, read from bits 4 to 7 of iGSTFlag, and dates on
                // or after the fixed lower bound are kept. The caller's period applies here only
                // in the advance-payment branch; otherwise it filters the B2B subquery.
                sb.AppendFormat(" WHERE  tCore_Header_{0}.iVoucherType = {1} AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (0,1,6)) AND (tCore_Header_{0}.iDate >= 132187905)", YearId, _InvoiceReturns.iVoucherType);
                sb.AppendFormat(" AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", YearId);
                // Rows whose book account, product or party has a non-zero iTreeId are dropped. A
                // missing row counts as 0 and is kept.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                if (_InvoiceReturns.bAdvancePayment)
                {
                    // Only reference types 0 and 1 are kept here.
                    sb.AppendFormat(" AND {1} AND tCore_Refrn_{0}.iRefType IN (0,1)", YearId, _InvoiceReturns.sStartEndDate);

                    // Remove already reported for Reverse Charge (Unregistered portion) via adjustments
                    if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                    {
                        // GetR2SelfInvoicesQuery returns text that goes straight into NOT IN, so
                        // it must be a SQL list of "abbr:number" values. Any error it reports is
                        // written to Error, which is also used for the main query.
                        string InvoiceRecordIds = GetR2SelfInvoicesQuery(iCompId, YearId, false, _InvoiceReturns.sStartEndDate, _InvoiceReturns.sFilterQuery,ref Error);
                        if (!string.IsNullOrWhiteSpace(InvoiceRecordIds))
                        {
                            sb.AppendFormat(" and (cCore_Vouchers_{0}.sAbbr + ':' + tCore_Header_{0}.sVoucherNo) NOT IN ( " + InvoiceRecordIds + " ) ", YearId);
                        }
                    }
                }
                // sFilterQuery is appended verbatim, and the same filter is passed to
                // GetR2SelfInvoicesQuery.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sFilterQuery))
                {
                    sb.AppendFormat(" " + _InvoiceReturns.sFilterQuery);
                }

                // The multi-entity filter applies only when tagging is on and an entity is chosen.
                // Without group ids it matches that single entity. With group ids it uses IN when
                // a comma is present, otherwise equality.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", YearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        if(_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", YearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }else
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", YearId, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                    }
                }

                sb.AppendFormat(strFilter ?? "");

                // The GROUP BY must list every column that level 'a' selects outside an aggregate.
                // This includes iGSTFlag for Action and Filing, and whichever product column bprd
                // says ProdType reads.
                sb.AppendFormat(" GROUP BY tCore_Header_{0}.iGSTFlag,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate," ,YearId);
                sb.AppendFormat("bookac.sName,vAcct.sName,bookac.iAccountType,bookac.GSTIN,bookac.BusinessTypes,bookac.TypeofTaxpayers,");
                sb.AppendFormat("theader.PlaceofSupply,tbody.crt,tbody.srt,tbody.irt,tbody.csrt,tCore_Refrn_{0}.iRef,vState.TIN,", YearId);
                sb.AppendFormat("vmCore_Product.sName,vmCore_Product.ProductCategory");
                sb.AppendFormat(",mCurrency.fExchangeRate");
                if (bprd)
                {
                    sb.AppendFormat(",vmCore_Product.HSNSAC");
                }
                else
                {
                    sb.AppendFormat(",vmCore_Product.iProductType");
                }

                if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                {
                    // The caller's grouping columns get a leading comma if they lack one.
                    if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                        sb.Append("" + (_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));

                }
                sb.AppendFormat(" )a ");
                
                // Reference rows are joined back by masked iRef. Their mAmount total is the
                // adjustment subtracted in the non-advance branch.
                sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON a.iRef = (tCore_Refrn_{0}.iRef)", YearId);

                if (_InvoiceReturns.bAdvancePayment)
                {
                    // In this branch "a.iRef," is added to the grouping, so each reference stays a
                    // separate row. In the other branch the variable stays empty.
                    sRegistrationPeriods_Regular += "a.iRef,";
                    sb.AppendFormat("GROUP BY " + sRegistrationPeriods_Regular + " a.NilTax,a.VName,a.VType,a.VoucherNo,a.InvDate,a.CustomerVendor,a.SalesPurAccount,a.Action,a.Filing,");
                    sb.AppendFormat("a.NatureofDocument, a.PlaceofSupply,a.ValidPlaceofSupply,a.IGSTRate,a.IGSTAmount,a.CGSTRate,a.CGSTAmount,");
                    sb.AppendFormat("a.SGSTRate, a.SGSTAmount,a.CSGSTAmount,a.CSGSTRate,a.Cess,a.InclusiveTax,a.NewRefAmount,");
                    sb.AppendFormat("a.ValidCustomerType, a.NetAmount, a.iStatus, a.GSTIN,a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers,a.Product,a.ProdType,a.ProdCategory");

                    if (_InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                    {
                        if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                            sb.Append(",a.BillNo,a.BillDate");
                    }
                }
                else
                {
                    // Subquery 'b' takes current, unsuspended B2B-section vouchers within the
                    // caller's period, one row per reference with product details. The inner join
                    // drops 'a' rows that have no matching B2B reference.
                    sb.AppendFormat(" JOIN (", YearId);
                    sb.AppendFormat(" SELECT tCore_Refrn_{0}.iRef,tCore_Header_{0}.iDate,ABS(tCore_Refrn_{0}.mAmount) Amount,tCore_Header_{0}.iVoucherType, tCore_Header_{0}.sVoucherNo InvNo, cCore_Vouchers_{0}.sName InvVName,vmCore_Product.sName ProductName, vmCore_Product.iProductType iPrdType,vmCore_Product.ProductCategory PCat   ", YearId);
                    sb.AppendFormat(" FROM tCore_Header_{0}", YearId);
                    sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", YearId);
                    sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", YearId);
                    sb.AppendFormat(" LEFT JOIN tCore_Refrn_{0} ON tCore_Refrn_{0}.iBodyId = tCore_Data_{0}.iBodyId", YearId);
                    sb.AppendFormat(" LEFT JOIN cGST_Sections_{0} ON cGST_Sections_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", YearId);
                    sb.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId ", YearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct and (ISNULL(tCore_Indta_{0}.iProduct,0) > 0)", YearId);
                    sb.AppendFormat(" WHERE {1} AND tCore_Header_{0}.iVoucherType IN (select iVoucherType from cGST_Sections_{0} where sSectionName IN('B2B'))", YearId, _InvoiceReturns.sStartEndDate);
                    sb.AppendFormat(" AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", YearId);
                    sb.AppendFormat(" GROUP BY  tCore_Refrn_{0}.mAmount,tCore_Refrn_{0}.iRef, tCore_Header_{0}.iDate,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,cCore_Vouchers_{0}.sName,vmCore_Product.sName,vmCore_Product.iProductType,vmCore_Product.ProductCategory ", YearId);
                    sb.AppendFormat(" )b on a.iRef = b.iRef");
                    sb.AppendFormat(" ");
                    sb.AppendFormat("GROUP BY " + sRegistrationPeriods_Regular + " a.NilTax, a.VName,a.VType ,a.VoucherNo, a.InvDate,a.CustomerVendor,a.SalesPurAccount,b.InvVName,b.InvNo,b.ProductName,b.PCat,b.iPrdType,a.Action,a.Filing,");
                    sb.AppendFormat("a.NatureofDocument,a.PlaceofSupply,a.ValidPlaceofSupply,a.IGSTRate,a.IGSTAmount,a.CGSTRate,a.CGSTAmount,");
                    sb.AppendFormat("a.SGSTRate,a.SGSTAmount,a.CSGSTAmount,a.CSGSTRate,a.Cess,a.InclusiveTax,a.NewRefAmount,");
                    sb.AppendFormat("a.ValidCustomerType,a.NetAmount,a.iStatus,a.GSTIN,a.iPlaceofSupply,a.BusinessType,a.TypeofTaxpayers,a.Product,a.ProdType,a.ProdCategory");
                }

                // Rows are ordered by the formatted place-of-supply text, not by state id.
                sb.AppendFormat(" ORDER BY a.PlaceofSupply");

                s = sb.ToString();
                // GetData reports failures through Error. A null dataset or one with no tables is
                // logged and copied to strError, and an empty table leaves the list empty.
                DataSet ds = _BLReg.GetData(s, ref Error, iCompId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        _Customer = _BLGen.ConvertToList<ATADJAT3BInvoices>(dt);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2ATInvoices - Query Error : " + Error);
                    strError = Error;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2ATInvoices : " + ex.Message);
                strError = ex.Message;
            }
            return _Customer;
        }
    }
}

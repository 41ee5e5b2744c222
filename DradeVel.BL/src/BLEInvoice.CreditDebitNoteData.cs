/*
 * Builds and runs one SQL query that returns a per-line GST breakdown of one voucher, picked by
 * voucher type and number, from the company's year-suffixed tables. Field checks through _BLGen
 * decide which columns, joins and GROUP BY terms go into the text, so the flags set during the
 * SELECT build must later add matching GROUP BY entries. An inner query groups rows per body line
 * and derives tax rates, amounts and labels. An outer query then rounds those rates into a single
 * Rate column. The result is the first table from _BLReg.GetData, an empty table, or null with
 * strError filled.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Returns an empty table with bBodyItemNC set to true when the voucher has no Item body
        /// field. Returns null with strError set when the query fails or throws. Otherwise it
        /// returns the first result table, or an empty table if none came back. bReportUOM is a
        /// value parameter, so forcing it true below only changes this call.
        /// </summary>
        public DataTable GetCreditDebitNoteData(int iCompanyId, int iVoucherType, string sVoucherNo, bool bReportUOM, ref bool bBodyItemNC, ref string strError)
        {
            // Passed by ref to each field check and to GetData; after a failed query its text is
            // logged and handed back as strError.
            string sSql = string.Empty;
            // Starts empty so the early return and the no-table case give the caller an empty
            // DataTable rather than null.
            DataTable dtNote = new DataTable();
            try
            {
                StringBuilder sSqlcmd = new StringBuilder();
                // The year id is the numeric suffix of every tCore_ table name formatted into the
                // query below.
                int iYearId = FConvert.GetYearId(iCompanyId);
                // These two flags record which optional body columns went into the SELECT, so the
                // GROUP BY can list the same ones later.
                bool bOtherCharges = false;
                bool bGSTRate = false;

                ////Body Item
                if (!_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "Item", 0, ref sSql))
                {
                    // Without the Item field, tbody.Item cannot be joined to the product view, so
                    // no query is built at all.
                    bBodyItemNC = true;
                    FConvert.LogFile("BeldaVikBL.log", (System.DateTime.Now.ToString() + " [BLEInvoice] GetCreditDebitNoteData : Body Item field not created"));
                    return dtNote;
                }

                ////CDUnits UOM
                if (!bReportUOM)
                {
                    // When the voucher has no CDUnits field, units fall back to the product's
                    // default base unit, and the mGST_FUnits join is skipped.
                    if (!_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "CDUnits", 0, ref sSql))
                    {
                        bReportUOM = true;
                    }
                }

                string sSqlCmd = string.Empty;
                // Defaults that GetBodyFieldsPostAccountsValue may replace; they are written into
                // the SQL as quoted literals and compared with 'NO' or ''.
                string fixedCurr = "NO";
                string fixedCurrTo = "NO";
                string fixedCurragainstForeign = "NO";

                // The outer SELECT names the columns of the inner query aliased a, so a column
                // added to the inner query must also be listed here to appear in the result.
                sSqlcmd.Append("SELECT iHeaderId,iBodyId,VType,InvNo,InvDate,iDate,BusinessType,TypeofTaxpayers,");
                // Rate uses IGSTRate when it is positive. Otherwise it adds CGSTRate and SGSTRate,
                // each cast to two decimals, and buckets the sum: (0, 0.10] gives 0.10, (0.10, 1)
                // gives 0.25, (2, 4) gives 3.00, and (4, 6) gives 5.00. Any other sum gives each
                // rate rounded to a whole number, then added. For example, 1.5 + 1.5 = 3 gives
                // 3.00, and 9 + 9 = 18 falls through to ROUND(9) + ROUND(9) = 18.
                sSqlcmd.Append("CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,");
                sSqlcmd.Append("a.IGSTRate,a.CGSTRate,a.SGSTRate,a.CessRate,InvValue,TaxableValue,CGST,SGST,IGST,Cess,");
                sSqlcmd.Append("InclusiveTax,Units,FUnits,HSN,Product,ProductCode,iProductCategory,ProductCategory,ProductType,IsServc,iReverseCharge,ReverseCharge,iNoteSupplyType,NoteSupplyType,OtherCharges");
                sSqlcmd.Append(" FROM (");
                // InvDate is formatted by the database function fGST_GetDateMonth, while the raw
                // iDate is also kept.
                sSqlcmd.AppendFormat("SELECT tCore_Header_{0}.iHeaderId,tCore_Data_{0}.iBodyId,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,tCore_Header_{0}.iDate iDate,ISNULL(vmCore_Account.TypeofTaxpayers, 0) TypeofTaxpayers,", iYearId);
                // Maps the account's BusinessTypes 0 to 3 to the labels shown, and anything else
                // to ''. A missing account counts as 0 and becomes 'B2B'.
                sSqlcmd.AppendFormat("CASE WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(vmCore_Account.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType,");
                sSqlcmd.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,");
                ////Item type and HSN code as SAC or Service
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompanyId))
                {
                    // CHARINDEX(...) = 1 means the HSN/SAC code starts with '99', so codes such as
                    // 9983 become 'Service'/'Y' and all others 'Goods'/'N'.
                    sSqlcmd.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProductType,CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Y' ELSE 'N' END as IsServc,");
                }
                else
                {
                    // Without that setting, the product's iProductType decides: 1 is 'Service',
                    // and any other value or null is 'Goods'.
                    sSqlcmd.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProductType,CASE WHEN (bItem.iProductType = 1) THEN 'Y' ELSE 'N' END as IsServc,");
                }
                // A null or 0 ProductCategory reads as 'Normal', 1 to 5 get the listed labels, and
                // other values get ''.
                sSqlcmd.AppendFormat("ISNULL(bItem.ProductCategory,0) iProductCategory,CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProductCategory,");
                // Only category 4 marks the line as reverse charge (2/'Y'); every other category,
                // null included, gives 1/'N'.
                sSqlcmd.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                if (bReportUOM)
                {
                    // Both Units and FUnits come from the product's default base unit name; the
                    // first passes through the fGST_GetFUnits function.
                    sSqlcmd.AppendFormat("dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,");
                }
                else
                {
                    // Reads the unit row that tbody.CDUnits points to, joined further down only in
                    // this mode.
                    sSqlcmd.AppendFormat("dbo.fGST_GetFUnits(mGST_FUnits.sName) Units,");
                    sSqlcmd.Append("ISNULL(mGST_FUnits.sName,'') FUnits,");
                }
                // Maps the header's SupplyNoteType 1 to 8 to the listed labels; a null or 0 value,
                // like any other value, yields an empty label.
                sSqlcmd.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'B2B' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DEXP' ELSE '' END as NoteSupplyType,");

                ////Other Charges
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "OtherCharges", 0, ref sSql))
                {
                    bOtherCharges = true;
                    // The column is added to the GROUP BY further down through bOtherCharges,
                    // because it is not aggregated.
                    sSqlcmd.Append("ISNULL(tbody.OtherCharges,0) OtherCharges,");
                }
                else
                {
                    // A constant keeps the column present in the result even when the voucher
                    // lacks the field.
                    sSqlcmd.Append("0 OtherCharges,");
                }

                string InclusiveContd = string.Empty;
                string sInclusiveFixedTo = string.Empty;
                string sInclusiveFixedFromAndTo = string.Empty;
                // May overwrite the three currency flags for this voucher type; their values steer
                // the inclusive-tax formulas below.
                _BLGen.GetBodyFieldsPostAccountsValue(iVoucherType, ref fixedCurr, ref fixedCurrTo, ref fixedCurragainstForeign, ref sSql);

                if (fixedCurragainstForeign == "YES")
                {
                    // When set, each inclusive-tax denominator that adds the tax amounts back also
                    // adds the converted cess amount.
                    sInclusiveFixedFromAndTo = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                }
                if (fixedCurr == "NO" && fixedCurrTo == "NO")
                {
                    // InclusiveContd becomes "NO" only when both flags are "NO"; TaxableValue uses
                    // it to choose whether to subtract the taxes.
                    InclusiveContd = fixedCurr;
                }

                ////GST Rate
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "GSTRate", 0, ref sSql))
                {
                    bGSTRate = true;
                    // With a positive IGST amount (irt), a stored GSTRate above 0 is used
                    // directly. Otherwise the rate is computed from the amounts. Exclusive tax
                    // gives 100 × irt × exchange rate ÷ |mAmount2|, for example 18 on 100 gives
                    // 18. Inclusive tax with fixedCurrTo 'NO' or '' divides by the amount less
                    // IGST and cess, for example 18 / (118 − 18) × 100 = 18. When |mAmount2| is 0,
                    // NULLIF makes the ratio null and ISNULL turns it into 0. Lines without IGST
                    // get 0.
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurrTo + "' = 'NO' OR '" + fixedCurrTo + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYearId);
                    // CGSTRate applies only when irt is 0 or less; a stored GSTRate is halved, so
                    // 18 gives 9. Otherwise the exclusive case is 100 × crt ÷ amount. The
                    // inclusive case subtracts CGST, SGST and cess from the amount, for example 9
                    // / (118 − 18) × 100 = 9. Lines with IGST get 0.
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurr + "' = 'NO' OR '" + fixedCurr + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYearId);
                    // Mirrors CGSTRate with srt as the numerator and the same denominators, so
                    // with a stored GSTRate both halves match.
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurr + "' = 'NO' OR '" + fixedCurr + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYearId);
                }
                else
                {
                    ////IGSTRate
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurrTo + "' = 'NO' OR '" + fixedCurrTo + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                    ////CGSTRate
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurr + "' = 'NO' OR '" + fixedCurr + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                    ////SGSTRate
                    sSqlcmd.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurr + "' = 'NO' OR '" + fixedCurr + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                }

                ////CessRate
                sSqlcmd.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + fixedCurragainstForeign + "' = 'NO' OR '" + fixedCurragainstForeign + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sInclusiveFixedFromAndTo + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);

                // InvValue is the summed absolute line amount. TaxableValue subtracts the
                // converted CGST, SGST, IGST and cess only when tax is inclusive and
                // InclusiveContd is 'NO'; for example, 118 − (9 + 9) = 100. In every other case
                // the summed amount is taken as it stands.
                sSqlcmd.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + InclusiveContd + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sInclusiveFixedTo + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                // Tax amounts are scaled by the line's exchange rate, which defaults to 1 when no
                // currency row joins, and are rounded to two decimals.
                sSqlcmd.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess");

                sSqlcmd.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sSqlcmd.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sSqlcmd.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // An inner join on the voucher-type header table drops rows that have no such
                // header record.
                sSqlcmd.AppendFormat(" JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                // The body and currency tables are left-joined per body line, so their missing
                // values fall back through ISNULL to 0, or to 1 for the rate.
                sSqlcmd.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);
                sSqlcmd.AppendFormat(" LEFT JOIN vmCore_Account ON vmCore_Account.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                sSqlcmd.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sSqlcmd.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item");
                if (!bReportUOM)
                {
                    sSqlcmd.AppendFormat(" LEFT JOIN mGST_FUnits on mGST_FUnits.iUId = tbody.CDUnits");
                }
                // A null voucher number becomes empty, and single quotes are doubled so the value
                // stays inside the SQL string literal.
                sSqlcmd.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} AND tCore_Header_{0}.sVoucherNo = '{2}'", iYearId, iVoucherType, (sVoucherNo ?? string.Empty).Replace("'", "''"));
                // Only rows with iAuthStatus 1 and iType 0 are read.
                sSqlcmd.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1", iYearId);
                sSqlcmd.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // The ISNULL wrappers let lines without a joined product or account pass these
                // iTreeId filters as 0.
                sSqlcmd.AppendFormat(" AND ISNULL(bItem.iTreeId, 0) = 0");
                sSqlcmd.AppendFormat(" AND ISNULL(vmCore_Account.iTreeId, 0) = 0");
                // Every non-aggregated inner column must appear here; the base list holds the
                // columns always selected.
                sSqlcmd.AppendFormat(" GROUP BY tCore_Header_{0}.iHeaderId,tCore_Data_{0}.iBodyId,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,", iYearId);
                sSqlcmd.AppendFormat("mCurrency.fExchangeRate,vmCore_Account.BusinessTypes,vmCore_Account.TypeofTaxpayers,theader.SupplyNoteType,theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.ProductCategory,bItem.iProductType,bItem.sCode,tbody.crt,tbody.srt,tbody.irt,tbody.csrt");
                // Adds the unit column that matches the choice made for Units and FUnits above.
                if (bReportUOM)
                {
                    sSqlcmd.AppendFormat(",bItem.iDefaultBaseUnitName");
                }
                else
                {
                    sSqlcmd.AppendFormat(",mGST_FUnits.sName");
                }
                // Adds the optional body columns only when they were selected, because grouping on
                // a missing column would fail.
                if (bOtherCharges)
                {
                    sSqlcmd.AppendFormat(",tbody.OtherCharges");
                }
                if (bGSTRate)
                {
                    sSqlcmd.AppendFormat(",tbody.GSTRate");
                }
                // Closes the inner query with the alias a, which the outer SELECT and the Rate
                // expression refer to.
                sSqlcmd.AppendFormat(" )a ");

                sSqlCmd = sSqlcmd.ToString();
                // A null DataSet means the query failed, and sSql then holds the message that is
                // logged and returned.
                DataSet dsNote = _BLReg.GetData(sSqlCmd, ref sSql, iCompanyId);
                if (dsNote != null)
                {
                    if (dsNote.Tables.Count > 0)
                    {
                        // Only the first table is used.
                        dtNote = dsNote.Tables[0];
                    }
                }
                else
                {
                    FConvert.LogFile("BeldaVikBL.log", (System.DateTime.Now.ToString() + " [BLEInvoice] GetCreditDebitNoteData - Query Error : " + sSql));
                    strError = sSql;
                    // Null, not an empty table, signals a query error to the caller, separate from
                    // the empty result given when no rows match.
                    return null;
                }
                return dtNote;
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged and reported through
                // strError with a null return.
                FConvert.LogFile("BeldaVikBL.log", (System.DateTime.Now.ToString() + " [BLEInvoice] GetCreditDebitNoteData -  " + ex.Message));
                strError = ex.Message;
                return null;
            }
        }
    }
}

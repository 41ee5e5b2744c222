/*
 * Builds one SQL Server query that lists the inventory lines of a single voucher type as
 * outward-supply rows, runs it, and returns the result as a DataTable numbered by invoice number.
 * The caller's field mappings in lstVMD become table-qualified column names. Which of those names
 * exist decides the shape of every tax, rate, taxable-value, invoice-value and cess expression. As
 * the SELECT list grows, the plain expressions it reads outside SUM are collected in
 * sInputColumn_Cess so the closing GROUP BY can list them. Query failures and exceptions are
 * logged and passed back through strError, and the method then returns null.
 */
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        #region 3B

        /// <summary>
        /// Returns one row per grouped line for voucher type iVoucherType, with sBType choosing the
        /// "B2B", "B2C" or "EXP" rules or the general rules for any other value. sSEDate,
        /// sCustFilterQry, sCondition, sTbljoin, sColumns and sColumnsGroupBy are pasted into the
        /// query text unchanged, so each must already be valid SQL in its place. sColumns must
        /// start with its own comma, because the expression before it ends without one. The result
        /// is a filled table, an empty table, or null with strError set.
        /// </summary>
        public DataTable Get3BSalesInvoicesforOutwardSupplies(int iCompId, bool bSubLedger, GSTPreferences objPref, int iVoucherType,
            string sBType, List<GSTFieldsMapping> lstVMD, string sSEDate,
            int iTag, int CurSelId, string sCustFilterQry, string sCondition, int iSec, string sTbljoin, string sColumns, string sColumnsGroupBy, bool bReportUOM, int iShipAddIsASeperateMaster,
            ref string strError)
        {
            // Shared error text. The shipping-master lookup, the returns check and the data fetch
            // fill it in turn. It is copied to strError only when the fetch returns no DataSet.
            string sErrorMsg = string.Empty;
            // Starts as an empty table, so a DataSet with no tables yields an empty result rather
            // than null. Only the two failure paths replace it with null.
            DataTable dt = new DataTable();

            // Each of these holds a qualified column reference or stays empty when that parameter
            // has no usable mapping, and emptiness alone picks the SQL branches below.
            // sInputColumn_Cess gathers the extra GROUP BY expressions for every mapped column,
            // not only for cess.
            string sInputColumn_CGST = string.Empty, sInputColumn_SGST = string.Empty, sInputColumn_IGST = string.Empty, sInputColumn_Rate = string.Empty, sInputColumn_Cess = string.Empty, sInputColumn_Invvalue = string.Empty;
            string sInputColumn_CesNonAdVal = string.Empty, sInputColumn_StateCes = string.Empty, sInputColumn_StateCesNonAdvlAmt = string.Empty;

            try
            {
                #region Input Column

                string strSMName = string.Empty;
                // The shipping-master table name is looked up only for a positive tag index. The
                // shipping columns, the shipping joins and their GROUP BY entries all test this
                // same index together with a non-empty strSMName. They are therefore either all
                // present or all absent.
                if (iShipAddIsASeperateMaster > 0)
                {
                    strSMName = objBLGen.GetMasterTableName(iCompId, iShipAddIsASeperateMaster, ref sErrorMsg);
                }

                // Trims every parameter name in place, on the caller's own objects, so the change
                // stays visible after the call. A name stored as " irt " then matches the exact
                // comparisons that follow.
                lstVMD.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });

                // Each list holds the mappings for one parameter name. The comparisons are exact
                // and case-sensitive, so "cesnonadval" would not match "CesNonAdVal". Only the
                // first entry of each list is ever read, so a second mapping with the same name
                // has no effect.
                var member_IRT = lstVMD.Where(x => x.sParameterName == "irt").ToList();
                var member_CRT = lstVMD.Where(x => x.sParameterName == "crt").ToList();
                var member_SRT = lstVMD.Where(x => x.sParameterName == "srt").ToList();
                var member_CSRT = lstVMD.Where(x => x.sParameterName == "csrt").ToList();
                var member_Txval = lstVMD.Where(x => x.sParameterName == "txval").ToList();
                var member_CesNonAdVal = lstVMD.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                var member_StateCes = lstVMD.Where(x => x.sParameterName == "StateCes").ToList();
                var member_StateCesNonAdvlAmt = lstVMD.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                // CGST and SGST are resolved inside one block, but each only when its own list is
                // non-empty and its own sColumn is set. Either can therefore end up mapped without
                // the other.
                if (member_CRT.Count > 0 || member_SRT.Count > 0)
                {
                    // A reference is sTableName, then iYearId, then a dot and sColumn. For
                    // example, sTableName "T_", iYearId 5 and sColumn "C" give "T_5.C". A null or
                    // empty sColumn leaves the variable empty, which counts as unmapped from then
                    // on.
                    if (member_CRT.Count > 0 && !string.IsNullOrEmpty(member_CRT.ToList()[0].sColumn))
                        sInputColumn_CGST = member_CRT.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + member_CRT.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                    if (member_SRT.Count > 0 && !string.IsNullOrEmpty(member_SRT.ToList()[0].sColumn))
                        sInputColumn_SGST = member_SRT.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + member_SRT.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                }

                // IGST is resolved separately from CGST and SGST, so any combination of the three
                // can be present. The tax branches choose by which of them are non-empty.
                if (member_IRT.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_IRT.ToList()[0].sColumn))
                        sInputColumn_IGST = member_IRT.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + "." + member_IRT.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                }

                // The csrt mapping becomes sInputColumn_Rate. It feeds only the CessRate column
                // and the first cess term, not the GST Rate column.
                if (member_CSRT.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_CSRT.ToList()[0].sColumn))
                        sInputColumn_Rate = member_CSRT.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + "." + member_CSRT.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                }

                // When txval is mapped, its Val counterpart supplies the taxable value directly.
                // Without it, the taxable value is worked back from the tax amount and the rate.
                if (member_Txval.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_Txval.ToList()[0].sColumn))
                        sInputColumn_Invvalue = member_Txval.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + "." + member_Txval.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                }

                if (member_CesNonAdVal.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_CesNonAdVal.ToList()[0].sColumn))
                    {
                        // The three extra cess mappings are used only when iHBSFM is 3 or 4. Any
                        // other value leaves the reference empty, so that term is left out of the
                        // Cess sum and out of the GROUP BY.
                        if (member_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || member_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            sInputColumn_CesNonAdVal = member_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + "." + member_CesNonAdVal.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                        }
                    }
                }

                if (member_StateCes.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_StateCes.ToList()[0].sColumn))
                    {
                        if (member_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || member_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            sInputColumn_StateCes = member_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + "." + member_StateCes.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                        }
                    }
                }

                if (member_StateCesNonAdvlAmt.Count > 0)
                {
                    if (!string.IsNullOrEmpty(member_StateCesNonAdvlAmt.ToList()[0].sColumn))
                    {
                        if (member_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || member_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            sInputColumn_StateCesNonAdvlAmt = member_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + "." + member_StateCesNonAdvlAmt.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                        }
                    }
                }

                #endregion

                // The SELECT is built in a single pass. Every expression read outside SUM must
                // also appear in the GROUP BY built at the end, so a column added here needs a
                // matching entry there. iYearId is appended to each core table name.
                StringBuilder sb = new StringBuilder();
                // The voucher name comes through a LEFT JOIN, so it is NULL when no cCore_Vouchers
                // row matches the header's voucher type.
                sb.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // InvDate is the stored iDate passed through dbo.fGST_GetDateMonth.
                // ValidCustomerType is 1 only when the booked party's iAccountType is 5, 6 or 7,
                // and iAccountType is also returned unchanged.
                sb.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,CASE WHEN (bookac.iAccountType in (5,6,7)) then 1 else 0 END as ValidCustomerType,bookac.iAccountType,", iYearId);
                // ProdCategory turns the ProductCategory code into a label. NULL is treated like
                // 0, and any code outside 0 to 5 gives an empty string.
                sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");

                // With the section-nine-five preference on, EComProduct is read from the product
                // row and, as a plain column, becomes the first GROUP BY extra. With it off, the
                // constant 'NA' needs no grouping.
                if (objPref.bEnableSectionNineFive)
                {
                    sb.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                    sInputColumn_Cess += ",vmCore_Product.EComProduct";
                }
                else
                {
                    sb.Append("'NA' EComProduct,");
                }

                // TypeofTaxpayers becomes 0 when the booked party has none. The raw column is
                // grouped by at the end.
                sb.Append("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");

                // When a shipping master is configured, GSTIN and ValidGSTIN come from the
                // shipping record. A shipping code of 'NA' falls back to the booked party's GSTIN,
                // and any other code uses the shipping record's own GSTIN.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strSMName))
                {
                    sb.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");


                    // For B2B, ValidTypeofTaxpayers is always 1 and a GSTIN counts as valid only
                    // when it is non-empty. ValidProduct accepts ProductCategory 4 for any
                    // iProductType. Otherwise it accepts NULL, 0 or 1 when iProductType is above
                    // 1, and only NULL or 0 when iProductType is 1.
                    if (sBType == "B2B")
                    {
                        sb.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        // For B2C the GSTIN test is reversed, so a row is valid only when the
                        // chosen GSTIN is blank. Category 4 counts as a valid product only when
                        // iProductType is above 1.
                        sb.AppendFormat("1 ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        // For any other supply kind, the header's ex_tp decides. With ex_tp 2 or
                        // 3, TypeofTaxpayers must be 8 or 14. With NULL, 0 or 1 the GSTIN must be
                        // blank, and with any other value it must be present. For example, ex_tp 2
                        // with TypeofTaxpayers 5 and a GSTIN set gives ValidTypeofTaxpayers 0 and
                        // ValidGSTIN 1.
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.ex_tp,0) IN (2,3)) THEN (CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN ISNULL(bookac.GSTIN,'') ELSE ISNULL(shipAcct.GSTIN,'') END as GSTIN, CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) ELSE (CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) END) END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }
                else
                {
                    // Without a shipping master, the same three supply-kind rules apply, reading
                    // only the booked party's GSTIN.
                    if (sBType == "B2B")
                    {
                        sb.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) OR (vmCore_Product.ProductCategory IN (4)) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else if (sBType == "B2C")
                    {
                        sb.AppendFormat("1 ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1,4))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                    else
                    {
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.ex_tp,0) IN (2,3)) THEN (CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN 1 ELSE 0 END) ELSE 1 END as ValidTypeofTaxpayers,ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.ex_tp,0) IN (0,1)) THEN (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) END as ValidGSTIN, ");
                        sb.AppendFormat("CASE WHEN ((vmCore_Product.iProductType > 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0,1))) OR ((vmCore_Product.iProductType = 1) and (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0))) THEN 1 ELSE 0 END as ValidProduct,");
                    }
                }


                sb.AppendFormat(" bookac.sName CustomerVendor,vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,");
                // ValidInvValue is 1 when the absolute mAmount2, cast to two decimals, is above
                // zero, or when iSerialNo is positive. An amount of 0.004 rounds to 0.00 and so
                // can only pass through iSerialNo.
                sb.AppendFormat(" CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // 'Y' is given exactly for ProductCategory 4, the code that ProdCategory labels
                // 'Reverse Charge'.
                sb.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                // The tax columns are written out four times. With this preference on, stored
                // amounts are used as they are. With it off, each amount is multiplied by
                // mCurrency.fExchangeRate, which counts as 1 when the line has no FX row. Within
                // each half, "EXP" adds ex_tp checks. Rates are never multiplied, only amounts.
                if (objPref.bReportTransCurrency)
                {
                    // For EXP, an ex_tp of NULL, 1 or 3 zeroes every rate, tax amount, Rate and
                    // TaxableValue derived from tax, and sets ValidRate to 1. The invoice value
                    // then comes from the txval Val column when it is positive, and otherwise from
                    // the absolute mAmount2.
                    if (sBType == "EXP")
                    {
                        // Runs when IGST is mapped together with CGST or SGST. Each line uses its
                        // IGST rate when that rate is above zero, and otherwise the sum of its
                        // CGST and SGST rates.
                        if (
                       (!string.IsNullOrEmpty(sInputColumn_CGST) || !string.IsNullOrEmpty(sInputColumn_SGST))
                       && !string.IsNullOrEmpty(sInputColumn_IGST)
                       )
                        {
                            // Each rate alias reads the mapped column, and each amount alias reads
                            // the same name with every "Input" replaced by "Val". A name that
                            // contains no "Input" is left unchanged, so both aliases then read the
                            // same column.
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            // Rate is IGST when IGST is positive, and otherwise CGST plus SGST.
                            // For example, CGST 9, SGST 9 and IGST 0 give Rate 18.
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2))) END) END as Rate,");
                            // ValidRate accepts only the rates listed in the IN clause. IGST is
                            // cast to two decimals first, so 17.996 rounds to 18.00 and passes.
                            // The CGST plus SGST sum is compared at five decimals, so 2.5 + 2.5 =
                            // 5.00000 passes, while 2.5 + 2.49 = 4.99000 fails.
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                // Without a mapped taxable value, it is worked back as 100 divided
                                // by the summed rate, times the summed tax amount, with ABS
                                // keeping it positive. IGST 18 with an amount of 180 gives 100 /
                                // 18 * 180, about 1000. NULLIF turns a zero rate or zero amount
                                // into NULL, avoiding division by zero, and the outer ISNULL then
                                // gives 0.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                // InvValue adds the line's absolute tax amount to that derived
                                // taxable value, for example 180 + 1000 = 1180. When the three
                                // rates add up to zero, no value can be derived, so it falls back
                                // to the absolute mAmount2.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, its Val column replaces the derived taxable
                                // value, so InvValue is the absolute tax amount plus Val. On
                                // ex_tp-excluded or zero-rate lines, Val is used when positive,
                                // and otherwise the absolute mAmount2.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }

                            // Adds the plain columns that this branch reads outside SUM to the
                            // GROUP BY, in the same ISNULL form the SELECT uses. These are the
                            // rate columns and their Val counterparts.
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sInputColumn_IGST))
                        {
                            // IGST only: CGST and SGST come out as zero, and Rate, ValidRate and
                            // the derived taxable value depend on IGST alone.
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as Rate,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                // A zero IGST rate leaves nothing to derive the taxable value
                                // from, so InvValue falls back to the absolute mAmount2 in that
                                // case.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)";
                        }
                        else if ((!string.IsNullOrEmpty(sInputColumn_CGST) && !string.IsNullOrEmpty(sInputColumn_SGST)))
                        {
                            // CGST and SGST are both mapped and IGST is not. IGST comes out as
                            // zero and Rate is the sum of the two, for example 6 + 6 = 12.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as Rate,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                // The same back-calculation runs on the combined rate. CGST 9 and
                                // SGST 9 with amounts 90 and 90 give 100 / 18 * 180, about 1000.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // Reached when neither IGST nor both CGST and SGST are mapped. Every
                            // tax column, Rate and InvValue is a constant zero, ValidRate is 0,
                            // and no tax column is added to the GROUP BY.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            // With txval mapped, TaxableValue is emitted here, after the tax
                            // branch, because the no-txval branches emit their own. It is the Val
                            // column when that is positive, and otherwise the absolute mAmount2.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END as TaxableValue,", iYearId);
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sInputColumn_IGST) && string.IsNullOrEmpty(sInputColumn_CGST) && string.IsNullOrEmpty(sInputColumn_SGST) && string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            // When nothing is mapped at all, a zero TaxableValue keeps the column
                            // present in the result.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                        }

                        //Cess
                        List<string> cess = new List<string>();
                        // Cess is built as a list of SQL terms joined with " + ". The terms are
                        // the csrt Val amount and the optional extra cess Val amounts, each taken
                        // as 0 when NULL. CessRate reports the csrt rate column, or 0 when csrt is
                        // unmapped.
                        if (!string.IsNullOrEmpty(sInputColumn_Rate))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sInputColumn_Rate + ",0) as decimal(20,2)) CessRate,");
                            // Both the csrt rate and its Val amount are read outside SUM, so both
                            // are grouped.
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Rate + ",0),ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_CesNonAdVal))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // Only the Val column of this cess is read, so only that column is
                            // grouped.
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCes))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCes + ",0),ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCesNonAdvlAmt))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
                        }

                        if (cess.Count > 0)
                        {
                            // For EXP, the whole cess sum becomes zero when ex_tp is NULL or 1.
                            // Unlike the tax columns, ex_tp 3 keeps its cess. Otherwise terms of
                            // 10 and 2.5 give a Cess of 12.50.
                            string cessformula = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + string.Join(" + ", cess) + ") END";
                            sb.AppendFormat("{0} Cess,", cessformula);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        // Every branch ends by adding fExchangeRate to the GROUP BY extras, so the
                        // extras list is never empty when the GROUP BY is finished.
                        sInputColumn_Cess += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Non-EXP rows in stored amounts: the same IGST-first, then
                        // CGST-plus-SGST, logic applies, with no ex_tp test at all.
                        if (
                          (!string.IsNullOrEmpty(sInputColumn_CGST) || !string.IsNullOrEmpty(sInputColumn_SGST))
                          && !string.IsNullOrEmpty(sInputColumn_IGST)
                          )
                        {
                            // Rates come from the mapped columns and amounts from their Val
                            // counterparts, each cast to two decimals and taken as 0 when NULL.
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2))) END as Rate,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // For non-EXP, the zero-rate fallback is mAmount2 * -1 rather than
                                // its absolute value. A stored -500 gives 500 and a stored 500
                                // gives -500. The derived taxable value here carries no ABS.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With txval mapped, InvValue is the tax amount plus the txval Val
                                // column. mAmount2 * -1 is used only when the rates add up to
                                // zero.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sInputColumn_IGST))
                        {
                            // IGST only, in stored amounts: CGST and SGST are zero, and Rate and
                            // ValidRate follow the IGST column.
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) Rate,");
                            sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)";
                        }
                        else if ((!string.IsNullOrEmpty(sInputColumn_CGST) && !string.IsNullOrEmpty(sInputColumn_SGST)))
                        {
                            // CGST plus SGST, in stored amounts: IGST is zero and Rate is the sum
                            // of the two rate columns.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) Rate,");
                            sb.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            // Outside EXP, TaxableValue is the txval Val column alone. There is no
                            // fallback to mAmount2 for a zero or negative value.
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sInputColumn_IGST) && string.IsNullOrEmpty(sInputColumn_CGST) && string.IsNullOrEmpty(sInputColumn_SGST) && string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        //Cess
                        List<string> cess = new List<string>();
                        if (!string.IsNullOrEmpty(sInputColumn_Rate))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sInputColumn_Rate + ",0) as decimal(20,2)) CessRate,");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Rate + ",0),ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_CesNonAdVal))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCes))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCes + ",0),ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCesNonAdvlAmt))
                        {
                            cess.Add("CAST(ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
                        }

                        if (cess.Count > 0)
                        {
                            // Outside EXP, no ex_tp value zeroes the cess sum.
                            string cessformula = "(" + string.Join(" + ", cess) + ")";
                            sb.AppendFormat("{0} Cess,", cessformula);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        sInputColumn_Cess += ",mCurrency.fExchangeRate";
                    }
                }
                else
                {
                    // Same structure as the stored-amount half, but every amount is multiplied by
                    // mCurrency.fExchangeRate before casting to two decimals. An IGST amount of 10
                    // at exchange rate 80 becomes 800.00, and a missing FX row counts as rate 1.
                    if (sBType == "EXP")
                    {
                        if (
                       (!string.IsNullOrEmpty(sInputColumn_CGST) || !string.IsNullOrEmpty(sInputColumn_SGST))
                       && !string.IsNullOrEmpty(sInputColumn_IGST)
                       )
                        {
                            // The rate columns stay as stored, and only the amount columns are
                            // multiplied by the exchange rate.
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2))) END) END as Rate,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                // The exchange rate multiplies the summed tax amount before the
                                // back-calculation, so the taxable value is converted too. IGST 18
                                // with a summed amount of 10 at rate 80 gives 100 / 18 * 800,
                                // about 4444.44.
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END) END as TaxableValue,");
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) END) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sInputColumn_IGST))
                        {
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as IGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as IGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) END as Rate,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) END as TaxableValue,");
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)";
                        }
                        else if ((!string.IsNullOrEmpty(sInputColumn_CGST) && !string.IsNullOrEmpty(sInputColumn_SGST)))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) END as CGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as CGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as SGST,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) END as SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) END as Rate,");
                            sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN 1 ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1,3)) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN (CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END) ELSE (ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate,CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            // A positive txval Val column is multiplied by the exchange rate.
                            // Otherwise the absolute mAmount2 is used as stored.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) > 0) THEN CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ELSE CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) END as TaxableValue,", iYearId);
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sInputColumn_IGST) && string.IsNullOrEmpty(sInputColumn_CGST) && string.IsNullOrEmpty(sInputColumn_SGST) && string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                        }

                        //Cess
                        List<string> cess = new List<string>();
                        if (!string.IsNullOrEmpty(sInputColumn_Rate))
                        {
                            // Each cess term is multiplied by the exchange rate before the terms
                            // are summed. CessRate is reported unconverted.
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sInputColumn_Rate + ",0) as decimal(20,2)) CessRate,");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Rate + ",0),ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_CesNonAdVal))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCes))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCes + ",0),ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCesNonAdvlAmt))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
                        }

                        if (cess.Count > 0)
                        {
                            string cessformula = "CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (1)) THEN CAST(ISNULL(0, 0) as decimal(20, 2)) ELSE (" + string.Join(" + ", cess) + ") END";
                            sb.AppendFormat("{0} Cess,", cessformula);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        sInputColumn_Cess += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if (
                       (!string.IsNullOrEmpty(sInputColumn_CGST) || !string.IsNullOrEmpty(sInputColumn_SGST))
                       && !string.IsNullOrEmpty(sInputColumn_IGST)
                       )
                        {
                            // Non-EXP rows with conversion: rates as stored, each amount
                            // multiplied by the exchange rate, and no ex_tp test.
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) ELSE (CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2))) END as Rate,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) ELSE ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) END as TaxableValue,");
                                // Lines whose rates add up to zero take mAmount2 * -1 as stored.
                                // The other paths multiply their amounts by the exchange rate.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_IGST + ",0) + ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) > 0) THEN ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sInputColumn_IGST))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) Rate,");
                            sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + sInputColumn_IGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_IGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_IGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2)) ,0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + sInputColumn_IGST + ",0) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_IGST + ",0),ISNULL(" + sInputColumn_IGST.Replace("Input", "Val") + ",0)";
                        }
                        else if ((!string.IsNullOrEmpty(sInputColumn_CGST) && !string.IsNullOrEmpty(sInputColumn_SGST)))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(" + sInputColumn_CGST + ",0) as decimal(20,2)) + CAST(ISNULL(" + sInputColumn_SGST + ",0) as decimal(20,2)) Rate,");
                            sb.AppendFormat("CASE WHEN (CAST((CAST(ISNULL(" + sInputColumn_CGST + ", 0) as decimal(20,5)) + CAST(ISNULL(" + sInputColumn_SGST + ", 0) as decimal(20,5))) as decimal(20,5)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");

                            if (string.IsNullOrEmpty(sInputColumn_Invvalue))
                            {
                                sb.AppendFormat("ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) TaxableValue,");
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + ISNULL(CAST(100 / NULLIF((+cast(SUM(" + sInputColumn_CGST + ") as decimal(20, 2)) + cast(SUM(" + sInputColumn_SGST + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_CGST.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sInputColumn_SGST.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2)),0) ,0) END as InvValue,", iYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + sInputColumn_CGST + ",0) + ISNULL(" + sInputColumn_SGST + ",0)) = 0) THEN CAST(ISNULL(tCore_Data_{0}.mAmount2 * -1,0) as decimal(20, 2)) ELSE ISNULL(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END as InvValue,", iYearId);
                            }

                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CGST + ",0),ISNULL(" + sInputColumn_SGST + ",0),ISNULL(" + sInputColumn_CGST.Replace("Input", "Val") + ",0),ISNULL(" + sInputColumn_SGST.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) InvValue,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            // TaxableValue here is the converted txval Val column, with no
                            // fallback for a zero or negative value.
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Invvalue.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sInputColumn_IGST) && string.IsNullOrEmpty(sInputColumn_CGST) && string.IsNullOrEmpty(sInputColumn_SGST) && string.IsNullOrEmpty(sInputColumn_Invvalue))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        //Cess
                        List<string> cess = new List<string>();
                        if (!string.IsNullOrEmpty(sInputColumn_Rate))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + sInputColumn_Rate + ",0) as decimal(20,2)) CessRate,");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_Rate + ",0),ISNULL(" + sInputColumn_Rate.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_CesNonAdVal))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_CesNonAdVal.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCes))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCes + ",0),ISNULL(" + sInputColumn_StateCes.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sInputColumn_StateCesNonAdvlAmt))
                        {
                            cess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sInputColumn_Cess = sInputColumn_Cess + ",ISNULL(" + sInputColumn_StateCesNonAdvlAmt.Replace("Input", "Val") + ",0)";
                        }

                        if (cess.Count > 0)
                        {
                            string cessformula = "(" + string.Join(" + ", cess) + ")";
                            sb.AppendFormat("{0} Cess,", cessformula);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                        }

                        sInputColumn_Cess += ",mCurrency.fExchangeRate";
                    }
                }

                // PlaceofSupply is the text from dbo.fGST_GetPOS when the header has a positive
                // PlaceofSupply id, and an empty string otherwise. iPlaceofSupply is the state's
                // TIN, or 0 when the state is missing or its TIN is blank. The expression ends
                // without a comma.
                sb.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply");

                // A blank sColumns becomes a lone comma, which keeps the list well formed before
                // ProdType. Otherwise a comma follows sColumns, so ",x.a" yields
                // "iPlaceofSupply,x.a,".
                if (!string.IsNullOrEmpty(sColumns.Trim()))
                {
                    sb.AppendFormat(sColumns + ",");
                }
                else
                {
                    sb.AppendFormat(",");
                }

                // With the HSN-based item type setting, a product is a service when HSNSAC starts
                // with 99, since CHARINDEX returns 1 only for a match at the first character.
                // 998314 gives Service, while 8471 or an empty code gives Goods. Without the
                // setting, iProductType 1 means Service.
                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // bReportUOM switches both the unit name and the quantity to the base unit. The
                // GROUP BY switches the same pair of columns, so the two places must change
                // together.
                if (bReportUOM)
                {
                    sb.AppendFormat("dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,");
                    // B2C negates the quantity, so a stored -5 reports 5 and a stored 5 reports
                    // -5. Other supply kinds always report the absolute value.
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantityInBase * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }
                else
                {
                    // Without base units, the unit comes from mCore_Units through the line's iUnit
                    // and is passed through dbo.fGST_GetFUnits. FUnits is the raw name, or an
                    // empty string when no unit matches.
                    sb.AppendFormat("dbo.fGST_GetFUnits(mCore_Units.sName) Units,ISNULL(mCore_Units.sName,'') FUnits,");
                    if (sBType == "B2C")
                    {
                        sb.AppendFormat("ISNULL(CAST((tCore_Indta_{0}.fQuantity * -1) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        sb.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                }


                // Gross is the absolute mGross cast to two decimals, and 0 when NULL.
                // NatureofDocument and iStatus are constants on every row.
                sb.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                sb.Append("'Outward Supply' NatureofDocument,1 iStatus");
                // Header, data line, inventory line and product are inner joins, so a line without
                // an inventory row or a product is dropped. The other joins are LEFT and only add
                // nullable columns.
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The extension tables are named from the voucher type first and iYearId second.
                // Voucher type 3 with iYearId 5 gives tCore_HeaderData3_5. theader supplies ex_tp
                // and PlaceofSupply.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearId);

                #region Tag
                // bookac is filled either from the sub-ledger master, through column iTag50 of the
                // line's tag row, or from the account master, through iBookNo. Every later
                // reference to bookac works with either source.
                if (bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the account held in the line's iCode and is returned as
                // SalesPurAccount.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply  ");

                #endregion Tag

                sb.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                // mCurrency is the line's FX row. When there is none, every
                // ISNULL(mCurrency.fExchangeRate, 1) treats the rate as 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                sb.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);

                // The shipping master table is strSMName followed by an underscore and iYearId. It
                // is reached through the tag column named iTag plus the configured index, so index
                // 7 reads shipAcctTag.iTag7. The added condition keeps rows whose shipping record
                // has iTreeId 0 or that have no record at all. A null sCondition still works,
                // because concatenation treats null as empty.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strSMName))
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, strSMName, iShipAddIsASeperateMaster);

                    sCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }

                sb.AppendFormat(" ");
                // sTbljoin goes in unchanged after the fixed joins, so it can refer to any alias
                // defined above, such as bookac or theader.
                sb.AppendFormat(" " + sTbljoin + " ");

                // sSEDate is the first predicate and is followed directly by AND, so it must be a
                // complete condition on its own.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", sSEDate, iYearId, iVoucherType);
                // Cleared so that text left by the shipping-master lookup is not taken as output
                // of the returns check.
                sErrorMsg = string.Empty;
                // When returns are disabled, only headers whose iGSTFlag bits 4 to 7 read 0 or 6
                // are kept. 0xf0 masks those bits and dividing by 16 shifts them down. A flag of
                // 0x65 gives 0x60 / 16 = 6 and is kept, while 0x25 gives 2 and is dropped.
                if (!objBLPref.IsReturnsEnabled(iCompId, ref sErrorMsg)) { sb.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYearId); }
                // Only lines with iAuthStatus 1, on headers with bVersion 0 and bSuspended 0, are
                // reported.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearId);
                // Rows are kept only where the sales account, product and booked party have
                // iTreeId 0. A LEFT JOIN that found nothing also passes, since ISNULL maps NULL to
                // 0.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                // sCustFilterQry and then sCondition follow the fixed predicates as raw text, so
                // each must start with its own AND or OR. A null sCondition adds nothing.
                sb.AppendFormat(" " + sCustFilterQry + "");
                sb.AppendFormat(sCondition ?? "");
                // The GROUP BY lists every plain column the SELECT reads, in the same conditional
                // forms chosen above. Without one of them, SQL Server rejects the query, because
                // the taxable value uses SUM.
                sb.AppendFormat(" GROUP BY cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                sb.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,");
                sb.AppendFormat("bookac.sName,vAcct.sName,bookac.sCode,vAcct.sCode,");
                // The shipping GSTIN, name and code are grouped only in the configuration where
                // the SELECT reads them.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(strSMName))
                {
                    sb.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,");
                }
                else
                {
                    sb.AppendFormat("bookac.GSTIN,");
                }
                if (bReportUOM)
                {
                    sb.AppendFormat("tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName,", iYearId);
                }
                else
                {
                    sb.AppendFormat("tCore_Indta_{0}.fQuantity,mCore_Units.sName,", iYearId);
                }
                sb.AppendFormat("theader.PlaceofSupply,vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.mGross,bookac.TypeofTaxpayers,vState.TIN", iYearId);
                // The collected extras are appended with exactly one leading comma, whether or not
                // the list already began with one.
                sb.AppendFormat(sInputColumn_Cess.Trim().StartsWith(",") ? sInputColumn_Cess : "," + sInputColumn_Cess);
                // sColumnsGroupBy, when given, gets a leading comma if it lacks one. It has to
                // carry the plain columns that sColumns reads.
                if (!string.IsNullOrEmpty(sColumnsGroupBy))
                {
                    sb.AppendFormat(sColumnsGroupBy.Trim().StartsWith(",") ? sColumnsGroupBy : "," + sColumnsGroupBy);
                }

                string sql = sb.ToString();

                string Query = string.Empty;
                // The grouped query is wrapped as derived table t so ROW_NUMBER can number the
                // final rows. SNo runs from 1 in ascending InvNo order, and lines sharing an
                // invoice number get no guaranteed order among themselves.
                Query = "SELECT ROW_NUMBER() over(order by t.InvNo asc) SNo, * FROM (";
                Query += sql;
                Query += " )t";

                // The fetch receives the query text and the company id and reports problems
                // through sErrorMsg. A null DataSet is the failure case. A DataSet with no tables
                // leaves dt as the empty table created at the start.
                DataSet ds = objBLReg.GetBulkData(Query, ref sErrorMsg, iCompId);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    // The failure is logged with the text in sErrorMsg and passed back through
                    // strError. The method returns null, which differs from the empty table of a
                    // fetch that ran but found nothing.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BSalesInvoicesforOutwardSupplies - Query Error : " + sErrorMsg);
                    strError = sErrorMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while building or running the query is logged, its message
                // copied to strError, and null returned.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] Get3BSalesInvoicesforOutwardSupplies : " + ex.Message);
                strError = ex.Message;
                dt = null;
            }

            // Returns the fetched table, an empty table when the DataSet held none, or null after
            // a failure.
            return dt;
        }

        #endregion

    }
}

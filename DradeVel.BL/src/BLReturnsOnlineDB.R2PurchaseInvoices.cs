/*
 * Builds and runs one SQL query that returns the purchase voucher lines of a single voucher type
 * as invoice rows, then converts those rows into B2BIMPRCMInvoices objects. Each row carries GST
 * rates and amounts, a derived taxable value and invoice value, cess, footer charges and a set of
 * validity flags. The voucher mapping in _InvoiceReturns is first turned into year-qualified
 * column references. Those references decide which SELECT branches are emitted and which extra
 * expressions are added to the GROUP BY. Every table name carries the financial year id, so all
 * fragments must use the same iYearId. Errors are never thrown to the caller: they are logged and
 * reported through strError, and the method still returns a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// Get RCM (Reverse Charge Method) Purchase Invoices
        public List<B2BIMPRCMInvoices> GetR2PurchaseInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // Collects error text from the helper calls. It is copied to strError only when the
            // query returns no tables, and it is reset before the FiledDate check.
            string strErr = string.Empty;
            // Starts as an empty list, so the caller gets a non-null result when the query fails,
            // returns no rows or throws.
            List<B2BIMPRCMInvoices> InvoicesList = new List<B2BIMPRCMInvoices>();
            try
            {
                // The year id becomes the suffix of every core table name. For example, year 7
                // gives tCore_Header_7 and tCore_Data_7, and mapped columns are qualified the same
                // way.
                int iYearId = FConvert.GetYearId(iCompId);
                string rTaxType = string.Empty;
                string InvValue = string.Empty;
                string rIGST = string.Empty;
                string rCGST = string.Empty;
                string rSGST = string.Empty;
                string rCess = string.Empty;
                string rStateCes = string.Empty;
                string rCessNonAdVal = string.Empty;
                string rStateCesNonAdVal = string.Empty;
                bool _RoundOffasFooter = false;
                bool _OtherChgasFooter = false;
                bool _DiscountasFooter = false;
                bool _StateCessasFooter = false;
                bool _CessNonAdValasFooter = false;
                bool _StateCesNonAdValasFooter = false;
                string sRoundOffFormula = string.Empty;
                string sOtherChgFormula = string.Empty;
                string sDiscountFormula = string.Empty;
                // When the flag is set, the previous year's tables are read. Year 7 becomes 6, and
                // every table name and mapped column reference built below then uses 6.
                if (_InvoiceReturns.bRecoClosedCompany)
                {
                    iYearId--;
                }
                #region Mapping
                // Turns each recognised mapping parameter into a "table name + year id + '.' +
                // column" reference. If the mapping list is null or empty, every reference stays
                // empty and all tax, rate and cess columns below are emitted as zero constants.
                if (_InvoiceReturns.VoucherMapping != null &&
                _InvoiceReturns.VoucherMapping.Count > 0)
                {
                    // Trims the caller's mapping entries in place, so that the exact string
                    // comparisons below also match names stored with padding, such as " irt ".
                    _InvoiceReturns.VoucherMapping.ForEach(x =>
                    {
                        x.sParameterName = x.sParameterName.Trim();
                    });
                    // Each lookup keeps every matching entry, but only the first entry of each
                    // list is read later. Duplicate parameter names after the first are therefore
                    // ignored.
                    var srcTaxType = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    var dValidRate = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "irt").ToList();
                    var srcTotalTaxableAmtColValidRate = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "csrt").ToList();
                    var srcTotalInvValueCol = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "txval").ToList();
                    var srcRoundOff = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "roundoff").ToList();
                    var srcOtherCharges = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    var srcDiscount = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "Discount").ToList();
                    var srcStateCess = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "StateCes").ToList();
                    var srcCessNonAdVal = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    var srcStateCessNonAdValAmt = _InvoiceReturns.VoucherMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                    // "crt" feeds rCGST and "srt" feeds rSGST. For example, sTableName "X_", year
                    // 7 and sColumn "InputA" give "X_7.InputA". An entry with an empty sColumn
                    // leaves the reference empty, which counts as not mapped.
                    if (srcTaxType.Count > 0)
                    {
                        if (srcTaxType.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(srcTaxType.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            rCGST = srcTaxType.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + "." + srcTaxType.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (srcTaxType.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(srcTaxType.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            rSGST = srcTaxType.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + "." + srcTaxType.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    // "irt" feeds rIGST, the integrated rate column. Its "Val" twin is used later
                    // for the IGST amount.
                    if (dValidRate.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(dValidRate.ToList()[0].sColumn))
                        {
                            rIGST = dValidRate.ToList()[0].sTableName + iYearId.ToString() + "." + dValidRate.ToList()[0].sColumn;
                        }
                    }
                    // "csrt" feeds rCess. That reference supplies CessRate directly and adds its
                    // "Val" twin to the cess amount total.
                    if (srcTotalTaxableAmtColValidRate.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(srcTotalTaxableAmtColValidRate.ToList()[0].sColumn))
                        {
                            rCess = srcTotalTaxableAmtColValidRate.ToList()[0].sTableName + iYearId.ToString() + "." + srcTotalTaxableAmtColValidRate.ToList()[0].sColumn;
                        }
                    }
                    // "txval" feeds rTaxType. Despite the variable's name, its "Val" form is later
                    // used as the taxable value itself, and that in turn replaces the
                    // back-calculated taxable value in InvValue.
                    if (srcTotalInvValueCol.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(srcTotalInvValueCol.ToList()[0].sColumn))
                        {
                            rTaxType = srcTotalInvValueCol.ToList()[0].sTableName + iYearId.ToString() + "." + srcTotalInvValueCol.ToList()[0].sColumn;
                        }
                    }
                    // Footer-style parameters are used only when iHBSFM is 3 or 4; any other value
                    // leaves both the formula and the flag unset. The value 4 also sets the footer
                    // flag, and that flag changes how the column is selected below.
                    if (srcRoundOff.Count > 0)
                    {
                        if (srcRoundOff.ToList()[0].iHBSFM == 3 || srcRoundOff.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcRoundOff.ToList()[0].sColumn))
                            {
                                sRoundOffFormula = srcRoundOff.ToList()[0].sTableName + iYearId.ToString() + "." + srcRoundOff.ToList()[0].sColumn;
                            }
                            // Round off reaches the output only when this flag is set. With iHBSFM
                            // 3 the formula is built, but the RoundOff column is still emitted as
                            // zero.
                            if (srcRoundOff.ToList()[0].iHBSFM == 4)
                            {
                                _RoundOffasFooter = true;
                            }
                        }
                    }
                    // For other charges, iHBSFM 3 selects a per-voucher summed subquery below,
                    // while 4 reads the mapped column directly on each row.
                    if (srcOtherCharges.Count > 0)
                    {
                        if (srcOtherCharges.ToList()[0].iHBSFM == 3 || srcOtherCharges.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcOtherCharges.ToList()[0].sColumn))
                            {
                                sOtherChgFormula = srcOtherCharges.ToList()[0].sTableName + iYearId.ToString() + "." + srcOtherCharges.ToList()[0].sColumn;
                            }
                            if (srcOtherCharges.ToList()[0].iHBSFM == 4)
                            {
                                _OtherChgasFooter = true;
                            }
                        }
                    }
                    // Discount behaves like round off: only the footer case (4) produces a
                    // non-zero Discount column, and that value is negated.
                    if (srcDiscount.Count > 0)
                    {
                        if (srcDiscount.ToList()[0].iHBSFM == 3 || srcDiscount.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcDiscount.ToList()[0].sColumn))
                            {
                                sDiscountFormula = srcDiscount.ToList()[0].sTableName + iYearId.ToString() + "." + srcDiscount.ToList()[0].sColumn;
                            }
                            if (srcDiscount.ToList()[0].iHBSFM == 4)
                            {
                                _DiscountasFooter = true;
                            }
                        }
                    }
                    // A state cess reference built here is added to the cess amount total and also
                    // supplies StateCesRate, whether iHBSFM is 3 or 4.
                    if (srcStateCess.Count > 0)
                    {
                        if (srcStateCess.ToList()[0].iHBSFM == 3 || srcStateCess.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcStateCess.ToList()[0].sColumn))
                            {
                                rStateCes = srcStateCess.ToList()[0].sTableName + iYearId.ToString() + "." + srcStateCess.ToList()[0].sColumn;
                            }
                            if (srcStateCess.ToList()[0].iHBSFM == 4)
                            {
                                _StateCessasFooter = true;
                            }
                        }
                    }
                    // A non-ad-valorem cess reference is added only to the cess amount total; it
                    // has no rate column of its own.
                    if (srcCessNonAdVal.Count > 0)
                    {
                        if (srcCessNonAdVal.ToList()[0].iHBSFM == 3 || srcCessNonAdVal.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcCessNonAdVal.ToList()[0].sColumn))
                            {
                                rCessNonAdVal = srcCessNonAdVal.ToList()[0].sTableName + iYearId.ToString() + "." + srcCessNonAdVal.ToList()[0].sColumn;
                            }
                            if (srcCessNonAdVal.ToList()[0].iHBSFM == 4)
                            {
                                _CessNonAdValasFooter = true;
                            }
                        }
                    }
                    // The state non-ad-valorem cess reference is likewise added only to the cess
                    // amount total.
                    if (srcStateCessNonAdValAmt.Count > 0)
                    {
                        if (srcStateCessNonAdValAmt.ToList()[0].iHBSFM == 3 || srcStateCessNonAdValAmt.ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(srcStateCessNonAdValAmt.ToList()[0].sColumn))
                            {
                                rStateCesNonAdVal = srcStateCessNonAdValAmt.ToList()[0].sTableName + iYearId.ToString() + "." + srcStateCessNonAdValAmt.ToList()[0].sColumn;
                            }
                            if (srcStateCessNonAdValAmt.ToList()[0].iHBSFM == 4)
                            {
                                _StateCesNonAdValasFooter = true;
                            }
                        }
                    }
                }
                else
                {
                    // With no mapping, none of the references above is set, so each later branch
                    // falls through to its zero or empty case.
                    InvoicesList = new List<B2BIMPRCMInvoices>();
                }
                #endregion
                string sWhereCond = string.Empty;
                // The extra condition is kept only when it contains non-whitespace text. It is
                // appended unchanged after the multi-entity filter, so it must begin with its own
                // AND or OR.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereCond = _InvoiceReturns.sWhereCondition;
                }
                #region Query
                StringBuilder sb = new StringBuilder();
                // Every AppendFormat in the query passes iYearId as {0}, which is how
                // year-suffixed table names stay consistent throughout.
                sb.AppendFormat("SELECT cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,", iYearId);
                // The online report receives the date as dd-mm-yyyy text (SQL Server style 105).
                // Otherwise the value comes from dbo.fGST_GetDate.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    sb.AppendFormat("dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    sb.AppendFormat("(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) InvDate,", iYearId);
                }
                // MonthYear is the two-digit month followed by the four-digit year with no
                // separator, both taken from the same integer date.
                sb.AppendFormat("FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'MM') + '' + FORMAT(CONVERT(date,dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105),'yyyy') MonthYear,bookac.iAccountType AccountType,", iYearId);
                // For B2B, account type 2 counts as a valid customer type in addition to 5, 6 and
                // 7. All other business types accept only 5, 6 and 7.
                if (_InvoiceReturns.sBusinessType == "B2B")
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (2,5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                else
                {
                    sb.AppendFormat("CASE WHEN bookac.iAccountType IN (5,6,7) then 1 else 0 END as ValidCustomerType,");
                }
                // NULL and 0 both map to 'Normal', and categories outside 0 to 5 give an empty
                // label. Category 4 also drives ReverseCharge and iRevChrg below.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' " +
                    "WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' " +
                    "WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' " +
                    "WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' " +
                    "WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' " +
                    "WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                // When the HSN option is on, CHARINDEX returns 1 only if "99" starts the code. So
                // "998314" is Service, "1990" (match at position 3) is Goods, and an empty code is
                // Goods.
                if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                {
                    sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                else
                {
                    sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                }
                // ValidProduct is the constant 1 for every row.
                sb.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,1 ValidProduct, ");
                // Action and Filing both take bits 4 to 7 of iGSTFlag shifted down by four. For
                // example, 0x35 (53) AND 0xF0 gives 0x30 (48), and 48 divided by 16 gives 3. The
                // low four bits are ignored.
                sb.AppendFormat("isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) as Action,isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) Filing,", iYearId);
                // ValidGSTIN means something different for each business type. The GSTIN comes
                // from the voucher header when bValidateGSTIN is set, otherwise from the book
                // account.
                if (_InvoiceReturns.sBusinessType == "B2B")
                {
                    if (_InvoiceReturns.bValidateGSTIN == true)
                    {
                        // For B2B, a row is valid only when a non-empty GSTIN is present.
                        sb.Append("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                    else
                    {
                        sb.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                }
                else if (_InvoiceReturns.sBusinessType == "IMP")
                {
                    // For IMP, taxpayer types 8 and 14 need a GSTIN, and every other type must
                    // have none. ValidTypeofTaxpayers accepts only 10, 8 or 14, with NULL treated
                    // as 0.
                    sb.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) THEN " +
                        "(CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) " +
                        "ELSE (CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END) END as ValidGSTIN,");
                    sb.Append("CASE WHEN (ISNULL(bookac.TypeofTaxpayers, 0) = 10 OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14)) THEN 1 ELSE 0 END as ValidTypeofTaxpayers,");
                }
                else
                {
                    // For every other business type, including "Reverse Charge (UR Dealer)", a row
                    // is valid only when no GSTIN is present.
                    if (_InvoiceReturns.bValidateGSTIN == true)
                    {
                        sb.Append("ISNULL(theader.GSTIN,'') GSTIN, CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                    else
                    {
                        sb.Append("ISNULL(bookac.GSTIN,'') GSTIN, CASE WHEN (ISNULL(bookac.GSTIN, '') <> '') THEN 0 ELSE 1 END as ValidGSTIN,1 ValidTypeofTaxpayers, ");
                    }
                }
                // The same bValidateGSTIN switch also picks the vState join below and the GROUP BY
                // columns. All three must agree, because every non-aggregated selected column has
                // to be grouped.
                if (_InvoiceReturns.bValidateGSTIN == true)
                {
                    sb.AppendFormat(" 1 ValidateGSTIN,theader.VendorName CustomerVendor,");
                    // Place of supply is resolved only when the header state id is above 0. An
                    // empty TIN is treated as 0 before it is passed to dbo.fGST_GetPOS.
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.GSTINState, 0) iPlaceofSupply,");
                }
                else
                {
                    sb.AppendFormat(" 0 ValidateGSTIN,bookac.sName CustomerVendor,");
                    sb.AppendFormat(" CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,ISNULL(theader.PlaceofSupply, 0) iPlaceofSupply,");
                }
                sb.AppendFormat(" vAcct.sName SalesPurAccount,bookac.sCode CustomerVendorCode,vAcct.sCode SalesPurAccountCode,ISNULL(bookac.sEMail,'') CustomerVendorEMail,");
                // ValidInvValue is 1 when the absolute amount, cast to two decimals, is above
                // zero, or when the serial number is positive. For example, 0.004 becomes 0.00, so
                // only a positive serial number would make that row valid.
                sb.AppendFormat("CASE WHEN ((ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0) > 0) OR (tCore_Data_{0}.iSerialNo > 0)) THEN 1 ELSE 0 END as ValidInvValue,", iYearId);
                // Both the 'Y'/'N' flag and the 1/0 flag come from product category 4, the same
                // value labelled 'Reverse Charge' above.
                sb.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,CASE WHEN (vmCore_Product.ProductCategory = 4) THEN 1 ELSE 0 END as iRevChrg,");
                // In this branch amounts are read exactly as stored. The else branch repeats the
                // same structure but multiplies every amount by ISNULL(mCurrency.fExchangeRate,
                // 1), so any change here must be mirrored there.
                if (_Prefrences.bReportTransCurrency) //WithoutExchangeRate Limitation
                {
                    // Branches are tried in this order: all three rates mapped, IGST only, CGST
                    // with SGST, then none. A mapping with CGST but no SGST falls through to the
                    // zero branch.
                    if ((!string.IsNullOrEmpty(rCGST) && !string.IsNullOrEmpty(rSGST)) && !string.IsNullOrEmpty(rIGST))
                    {
                        // Rates come from the mapped column, and amounts come from the same
                        // reference with every "Input" replaced by "Val". The replacement covers
                        // the whole string, table name included: "T_7.InputIGST" becomes
                        // "T_7.ValIGST".
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + rIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + rCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + rCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + rSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + rSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        // The effective rate is IGST when it is above zero, otherwise CGST plus
                        // SGST. For example, 9 + 9 gives 18.00 and 2.5 + 2.5 gives 5.00; the sum
                        // is cast to three decimals and then to two.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) ELSE CAST(CAST((CAST(ISNULL(" + rCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + rSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) END as Rate,");
                        // ValidRate is 1 only when the effective rate equals one of the listed
                        // values exactly. So 18.00 gives 1, 17.00 gives 0, and a zero rate gives
                        // 1.
                        sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + rCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + rSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            // Without a txval mapping, the taxable value is back-calculated as 100
                            // / SUM(rate) * SUM(tax amount). For IGST 18 with amount 180, that is
                            // 100 / 18 * 180 = 1000. NULLIF turns a zero rate into NULL, so the
                            // result is NULL and ISNULL makes it 0 instead of dividing by zero.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            // When all three rates are zero, InvValue is the absolute line amount.
                            // Otherwise it is the tax amount plus the back-calculated taxable
                            // value. For example, IGST gives 180 + 1000 = 1180, and CGST/SGST give
                            // 90 + 90 + 1000 = 1180.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rIGST + ",0) + ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE(CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // With txval mapped, InvValue is the tax amount plus the mapped
                            // taxable amount, for example 180 + 1000 = 1180. TaxableValue is then
                            // emitted separately at the rTaxType check below.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rIGST + ",0) + ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        // InvValue is not a selected column. It accumulates the raw column
                        // expressions that the SELECT uses outside aggregates, and it is appended
                        // to the GROUP BY later. Each addition starts with a comma.
                        InvValue = InvValue + ",ISNULL(" + rIGST + ",0),ISNULL(" + rCGST + ",0),ISNULL(" + rSGST + ",0),ISNULL(" + rIGST.Replace("Input", "Val") + ",0),ISNULL(" + rCGST.Replace("Input", "Val") + ",0),ISNULL(" + rSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(rIGST))
                    {
                        // With IGST only, the CGST and SGST columns are zero constants, and Rate
                        // is the IGST rate itself.
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(" + rIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        InvValue = InvValue + ",ISNULL(" + rIGST + ",0),ISNULL(" + rIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(rCGST) && !string.IsNullOrEmpty(rSGST))
                    {
                        // With CGST and SGST only, the IGST columns are zero, and the rate is
                        // their sum, for example 6 + 6 = 12.00.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + rCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(" + rCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + rSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(" + rSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.Append("CAST(CAST((CAST(ISNULL(" + rCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + rSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) Rate,");
                        sb.Append("CASE WHEN (CAST((CAST(ISNULL(" + rCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + rSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE (ISNULL(ABS(CAST((ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE ISNULL(ABS(CAST((ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0) as decimal(20, 2)), 0) END as InvValue,", iYearId);
                        }
                        InvValue = InvValue + ",ISNULL(" + rCGST + ",0),ISNULL(" + rSGST + ",0),ISNULL(" + rCGST.Replace("Input", "Val") + ",0),ISNULL(" + rSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        // With no rate mapped, every tax column, Rate, ValidRate and TaxableValue
                        // is a zero constant, and nothing is added to the GROUP BY list.
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                    }
                    // The branches above omit TaxableValue whenever txval is mapped, so it is
                    // supplied here from the "Val" column and its expression is added to the GROUP
                    // BY.
                    if (!string.IsNullOrEmpty(rTaxType))
                    {
                        sb.AppendFormat("CAST((ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue,");
                        InvValue = InvValue + ",ISNULL(" + rTaxType.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(rIGST) && string.IsNullOrEmpty(rCGST) && string.IsNullOrEmpty(rSGST) && string.IsNullOrEmpty(rTaxType))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }
                    // RoundOff carries a value only for footer round off. A footer mapping with an
                    // empty column still reports bFooterRoundOff as 1 with a zero amount.
                    if (_RoundOffasFooter)
                    {
                        if (!string.IsNullOrEmpty(sRoundOffFormula))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sRoundOffFormula.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            InvValue = InvValue + ",ISNULL(" + sRoundOffFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        sb.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        sb.Append("0 bFooterRoundOff,");
                    }
                    // A non-footer other-charges formula is still honoured, through the summed
                    // subquery below, unlike round off and discount.
                    if (!string.IsNullOrEmpty(sOtherChgFormula))
                    {
                        if (_OtherChgasFooter)
                        {
                            sb.AppendFormat("CAST(ISNULL(" + sOtherChgFormula.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            InvValue = InvValue + ",ISNULL(" + sOtherChgFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // The correlated subquery sums the charge across all body lines of the
                            // same voucher. The mapped table name is replaced by the alias idoth,
                            // so the sum reads the subquery's own rows. For example, lines with
                            // 10, 20 and 5 report 35 on every row of that voucher. The header id
                            // is grouped because the subquery refers to it.
                            sb.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherChgFormula.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            InvValue = InvValue + ",tCore_Header_" + iYearId.ToString() + ".iHeaderId";
                        }
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    if (_OtherChgasFooter)
                    {
                        sb.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        sb.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(sDiscountFormula))
                    {
                        if (_DiscountasFooter)
                        {
                            // The footer discount is negated, so a stored 50 is reported as -50.
                            sb.AppendFormat("CAST(ISNULL(" + sDiscountFormula.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            InvValue = InvValue + ",ISNULL(" + sDiscountFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (_DiscountasFooter)
                    {
                        sb.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        sb.Append("0 bFooterDiscount,");
                    }
                    // Cess amounts are collected as separate expressions and summed into a single
                    // Cess column. CessRate and StateCesRate come only from the ad-valorem
                    // mappings.
                    List<string> arrCess = new List<string>();
                    if (!string.IsNullOrEmpty(rCess))
                    {
                        arrCess.Add("CAST(ISNULL(" + rCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + rCess + ",0) as decimal(20,2)) CessRate,");
                        InvValue = InvValue + ",ISNULL(" + rCess + ",0),ISNULL(" + rCess.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(rCessNonAdVal))
                    {
                        arrCess.Add("CAST(ISNULL(" + rCessNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        InvValue = InvValue + ",ISNULL(" + rCessNonAdVal.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(rStateCes))
                    {
                        arrCess.Add("CAST(ISNULL(" + rStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + rStateCes + ",0) as decimal(20,2)) StateCesRate,");
                        InvValue = InvValue + ",ISNULL(" + rStateCes + ",0),ISNULL(" + rStateCes.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }
                    if (!string.IsNullOrEmpty(rStateCesNonAdVal))
                    {
                        arrCess.Add("CAST(ISNULL(" + rStateCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        InvValue = InvValue + ",ISNULL(" + rStateCesNonAdVal.Replace("Input", "Val") + ",0)";
                    }
                    if (arrCess.Count > 0)
                    {
                        // Two collected terms A and B produce "(A + B) Cess"; with none, the Cess
                        // column is a zero constant.
                        string sCess = "(" + string.Join(" + ", arrCess) + ")";
                        sb.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    //LWExRate
                    InvValue += ",mCurrency.fExchangeRate";
                }
                else
                {
                    // Same branch order as above, but every amount is multiplied by
                    // ISNULL(mCurrency.fExchangeRate, 1). A missing FX row therefore behaves as
                    // rate 1, so an amount of 90 with rate 2 becomes 180. Rate columns are never
                    // scaled.
                    if ((!string.IsNullOrEmpty(rCGST) && !string.IsNullOrEmpty(rSGST)) && !string.IsNullOrEmpty(rIGST))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + rCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + rSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) ELSE CAST(CAST((CAST(ISNULL(" + rCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + rSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) END as Rate,");
                        sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN (CASE WHEN (CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) ELSE (CASE WHEN (CAST((CAST(ISNULL(" + rCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + rSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END) END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            // The back-calculation uses the converted sums. For example, 100 / 18
                            // * (2 * 90) = 1000.
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rIGST + ",0) + ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE" +
                                "(CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) " +
                                "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                        }
                        else
                        {
                            // The zero-rate fallback to the absolute line amount is not multiplied
                            // by the exchange rate, unlike the tax and taxable terms.
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rIGST + ",0) + ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                "(CASE WHEN (ISNULL(" + rIGST + ",0) > 0) THEN ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0) " +
                                "ELSE ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                        }
                        InvValue = InvValue + ",ISNULL(" + rIGST + ",0),ISNULL(" + rCGST + ",0),ISNULL(" + rSGST + ",0),ISNULL(" + rIGST.Replace("Input", "Val") + ",0),ISNULL(" + rCGST.Replace("Input", "Val") + ",0),ISNULL(" + rSGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(rIGST))
                    {
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rIGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) Rate,");
                        sb.AppendFormat("CASE WHEN (CAST(ISNULL(" + rIGST + ",0) as decimal(20,2)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rIGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rIGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN (ISNULL(" + rIGST + ",0) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rIGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                        }
                        InvValue = InvValue + ",ISNULL(" + rIGST + ",0),ISNULL(" + rIGST.Replace("Input", "Val") + ",0)";
                    }
                    else if (!string.IsNullOrEmpty(rCGST) && !string.IsNullOrEmpty(rSGST))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(" + rCGST + ",0) as decimal(20,2)) CGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rCGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) CGSTAmount,CAST(ISNULL(" + rSGST + ",0) as decimal(20,2)) SGST,CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rSGST.Replace("Input", "Val") + ",0)) as decimal(20,2)) SGSTAmount,");
                        sb.Append("CAST(CAST((CAST(ISNULL(" + rCGST + ",0) as decimal(10,3)) + CAST(ISNULL(" + rSGST + ",0) as decimal(10,3))) as decimal(20,2)) as decimal(20,2)) Rate,");
                        sb.Append("CASE WHEN (CAST((CAST(ISNULL(" + rCGST + ", 0) as decimal(20,3)) + CAST(ISNULL(" + rSGST + ", 0) as decimal(20,3))) as decimal(20,3)) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00)) THEN 1 ELSE 0 END as ValidRate,");
                        if (string.IsNullOrEmpty(rTaxType))
                        {
                            sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                "(ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + rCGST + ") as decimal(20, 2)) + cast(SUM(" + rSGST + ") as decimal(20, 2))), 0) * NULLIF((+cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rCGST.Replace("Input", "Val") + ")) as decimal(20, 2)) + cast((ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + rSGST.Replace("Input", "Val") + ")) as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                        }
                        else
                        {
                            sb.AppendFormat("CASE WHEN ((ISNULL(" + rCGST + ",0) + ISNULL(" + rSGST + ",0)) = 0) THEN CAST(ISNULL(ABS(tCore_Data_{0}.mAmount2),0) as decimal(20, 2)) ELSE " +
                                "ISNULL(ABS(CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rCGST.Replace("Input", "Val") + ",0))) as decimal(20, 2)) + CAST((ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + rSGST.Replace("Input", "Val") + ",0))) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0) as decimal(20, 2)), 0) END as InvValue,", iYearId);
                        }
                        InvValue = InvValue + ",ISNULL(" + rCGST + ",0),ISNULL(" + rSGST + ",0),ISNULL(" + rCGST.Replace("Input", "Val") + ",0),ISNULL(" + rSGST.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) CGSTAmount,CAST(ISNULL(0,0) as decimal(20,2)) SGSTAmount,");
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) Rate, 0 ValidRate, CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue,");
                    }
                    // The converted txval amount supplies TaxableValue, and the raw "Val"
                    // expression is grouped.
                    if (!string.IsNullOrEmpty(rTaxType))
                    {
                        sb.AppendFormat("CAST((ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rTaxType.Replace("Input", "Val") + ", 0)) as decimal(20, 2)) TaxableValue,");
                        InvValue = InvValue + ",ISNULL(" + rTaxType.Replace("Input", "Val") + ",0)";
                    }
                    else if (string.IsNullOrEmpty(rIGST) && string.IsNullOrEmpty(rCGST) && string.IsNullOrEmpty(rSGST) && string.IsNullOrEmpty(rTaxType))
                    {
                        sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                    }
                    // Footer round off is converted with the exchange rate. The grouped expression
                    // is the unconverted column, because fExchangeRate is grouped on its own.
                    if (_RoundOffasFooter)
                    {
                        if (!string.IsNullOrEmpty(sRoundOffFormula))
                        {
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundOffFormula.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                            InvValue = InvValue + ",ISNULL(" + sRoundOffFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                        }
                        sb.Append("1 bFooterRoundOff,");
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                        sb.Append("0 bFooterRoundOff,");
                    }
                    if (!string.IsNullOrEmpty(sOtherChgFormula))
                    {
                        if (_OtherChgasFooter)
                        {
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherChgFormula.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                            InvValue = InvValue + ",ISNULL(" + sOtherChgFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // Here the exchange rate is taken from the outer row and applied to
                            // the subquery's per-voucher sum.
                            sb.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherChgFormula.Replace("tCore_IndtaBodyScreenData_" + iYearId.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            InvValue = InvValue + ",tCore_Header_" + iYearId.ToString() + ".iHeaderId";
                        }
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                    }
                    if (_OtherChgasFooter)
                    {
                        sb.Append("1 bFooterOthChg,");
                    }
                    else
                    {
                        sb.Append("0 bFooterOthChg,");
                    }
                    if (!string.IsNullOrEmpty(sDiscountFormula))
                    {
                        if (_DiscountasFooter)
                        {
                            // The converted footer discount is negated, just as in the
                            // transaction-currency branch.
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountFormula.Replace("Input", "Val") + ",0)  * -1 as decimal(20,2)) Discount,");
                            InvValue = InvValue + ",ISNULL(" + sDiscountFormula.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                    }
                    if (_DiscountasFooter)
                    {
                        sb.Append("1 bFooterDiscount,");
                    }
                    else
                    {
                        sb.Append("0 bFooterDiscount,");
                    }
                    // Each cess term is converted separately before the terms are summed into
                    // Cess.
                    List<string> arrCess = new List<string>();
                    if (!string.IsNullOrEmpty(rCess))
                    {
                        arrCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rCess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + rCess + ",0) as decimal(20,2)) CessRate,");
                        InvValue = InvValue + ",ISNULL(" + rCess + ",0),ISNULL(" + rCess.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                    }
                    if (!string.IsNullOrEmpty(rCessNonAdVal))
                    {
                        arrCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rCessNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        InvValue = InvValue + ",ISNULL(" + rCessNonAdVal.Replace("Input", "Val") + ",0)";
                    }
                    if (!string.IsNullOrEmpty(rStateCes))
                    {
                        arrCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rStateCes.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        sb.Append("CAST(ISNULL(" + rStateCes + ",0) as decimal(20,2)) StateCesRate,");
                        InvValue = InvValue + ",ISNULL(" + rStateCes + ",0),ISNULL(" + rStateCes.Replace("Input", "Val") + ",0)";
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                    }
                    if (!string.IsNullOrEmpty(rStateCesNonAdVal))
                    {
                        arrCess.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + rStateCesNonAdVal.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                        InvValue = InvValue + ",ISNULL(" + rStateCesNonAdVal.Replace("Input", "Val") + ",0)";
                    }
                    if (arrCess.Count > 0)
                    {
                        string sCess = "(" + string.Join(" + ", arrCess) + ")";
                        sb.AppendFormat("{0} Cess,", sCess);
                    }
                    else
                    {
                        sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess,");
                    }
                    //LWExRate
                    InvValue += ",mCurrency.fExchangeRate";
                }
                // State and iState come from the book account's GST state. No comma follows
                // iState, because the caller's data columns or a bare comma come next.
                sb.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS State, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as iState ");
                // sDataColumns is inserted straight after "iState " with only a trailing comma
                // added, so a non-blank value must begin with its own comma.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    sb.AppendFormat(_InvoiceReturns.sDataColumns + ",");
                }
                else
                {
                    sb.Append(",");
                }
                // Quantity and Gross are absolute values cast to two decimals, so the sign of the
                // stored value is dropped.
                sb.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20, 2)),0) Quantity,ISNULL(CAST(ABS(tCore_Indta_{0}.mGross) as decimal(20, 2)),0) Gross,", iYearId);
                // A NULL purchase type is treated as 0 ('Non Business(T1)'), and any value above 5
                // falls to the Section 17(5) label.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' " +
                    "WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) " +
                    "THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ");
                // iITCAvbl is 1 only for purchase type 3, labelled 'Taxable Supply(T4)'.
                sb.AppendFormat("CASE WHEN (ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 1 ELSE 0 END as iITCAvbl,");
                // Cleared so that any error text left afterwards comes from this check onward.
                strErr = string.Empty;
                // FiledDate is selected only when the voucher type has that header field. In that
                // case theader.FiledDate is appended to the caller's sDataColumnsGroupBy, which
                // changes the passed object, so the column is grouped later.
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "FiledDate", 1, ref strErr))
                {
                    sb.AppendFormat("ISNULL(theader.FiledDate, '') FiledDate,");
                    _InvoiceReturns.sDataColumnsGroupBy += " ,theader.FiledDate";
                }
                else
                {
                    sb.AppendFormat("'' FiledDate,");
                }
                // The last select item has no trailing comma because FROM follows immediately.
                sb.Append("'Inward Supply' NatureofDocument,1 iStatus");
                sb.AppendFormat(" ");
                sb.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                // Inner joins drop headers without data rows and vouchers without a cCore_Vouchers
                // entry. The tCore_Indta join below likewise drops lines that have no inventory
                // row.
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                sb.AppendFormat(" JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // Header and body extension tables are named from both the voucher type and the
                // year, for example tCore_HeaderData{type}_{year}. Being left joins, a missing
                // extension row yields NULLs that the ISNULL defaults above absorb.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                // With sub-ledgers, the book account comes from the data tag column iTag50 and is
                // read from vmCore_SubLedger. Otherwise it comes from iBookNo in vmCore_Account.
                // Both paths use the alias bookac, so the SELECT works either way.
                if (_InvoiceReturns.bSubLedger) // Validation for Sub LEdgers
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the posting account, which supplies SalesPurAccount and its code.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (_InvoiceReturns.bValidateGSTIN == true)
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                }
                // vAcctState resolves the book account's GST state to its TIN, which is used for
                // State and iState.
                sb.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
                sb.AppendFormat(" JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // When a line has no FX row, fExchangeRate is NULL and the converting branch
                // treats it as 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                // sStartEndDate is inserted unchanged as the first predicate, so it must be a
                // complete SQL condition with no leading AND.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} ", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);
                // Only lines with auth status 1 on headers whose version and suspended flags are 0
                // are returned.
                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0 ", iYearId);
                // Accounts, products and book accounts must have a tree id of 0 or NULL to be
                // included.
                sb.AppendFormat(" AND (ISNULL(vAcct.iTreeId, 0) = 0) AND (ISNULL(vmCore_Product.iTreeId, 0) = 0) AND (ISNULL(bookac.iTreeId, 0) = 0)");
                //FilterQuery
                if (_InvoiceReturns.bGSTR2B == false && _InvoiceReturns.sBusinessType == "Reverse Charge (UR Dealer)")
                {
                    // Outside GSTR2B, the UR dealer report excludes vouchers whose
                    // "abbreviation:number" key appears in the other query's result. That query
                    // must return a single column of such strings, and the filter is skipped when
                    // the query comes back blank.
                    string sOtherInvoicesQuery = GetR2SelfInvoicesQuery(iCompId, iYearId, false, _InvoiceReturns.sStartEndDate, _InvoiceReturns.sFilterQuery, ref strErr);
                    if (!string.IsNullOrWhiteSpace(sOtherInvoicesQuery))
                    {
                        sb.AppendFormat(" and (cCore_Vouchers_{0}.sAbbr + ':' + tCore_Header_{0}.sVoucherNo) NOT IN ( " + sOtherInvoicesQuery + " ) ", iYearId);
                    }
                }
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sFilterQuery))
                {
                    // The filter is appended unchanged, so it must begin with AND or OR.
                    sb.AppendFormat(" " + _InvoiceReturns.sFilterQuery);
                }
                // Entity filtering applies only when the preference tag and the entity master id
                // are both positive.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        // Keeps only the trimmed parts that parse as integers. For example, "4,
                        // x,7" becomes "4,7".
                        string sGroupMasterIds = string.Join(",", _InvoiceReturns.sMultiEntityGroupMasterIds.Split(',').Select(x => x.Trim()).Where(x => { int iId; return int.TryParse(x, out iId); }));
                        // The choice between IN and = is made on the raw string, so "4,x" still
                        // uses IN (4), while "4" uses = 4.
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYearId, sGroupMasterIds);
                        }
                        else
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYearId, sGroupMasterIds);
                        }
                    }
                }
                // AppendFormat is called with no arguments here, so braces in this text are parsed
                // as format items. A literal { or } raises a FormatException, which the catch
                // below reports through strError.
                sb.AppendFormat(sWhereCond);
                // An iTypeofPurchase of -1 or lower means no purchase-type filter; NULL values in
                // the data compare as 0.
                if (_InvoiceReturns.Filter != null && _InvoiceReturns.Filter.iTypeofPurchase > -1)
                {
                    sb.Append(" and ISNULL(tbody.TypeofPurchase, 0) = " + _InvoiceReturns.Filter.iTypeofPurchase.ToString());
                }
                // Grouping by iBodyId gives one output row per body line. The SUMs inside
                // TaxableValue therefore add up only the joined rows that belong to that line.
                sb.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iGSTFlag,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Data_{0}.iSerialNo,", iYearId);
                sb.AppendFormat("bookac.iAccountType,vmCore_Product.ProductCategory,vmCore_Product.iProductType,vmCore_Product.iDefaultBaseUnitName,");
                sb.AppendFormat("vAcct.sName,bookac.sCode,bookac.sEMail,vAcct.sCode,bookac.GSTStateName,vAcctState.TIN,");
                // These columns must match the bValidateGSTIN choices made in the SELECT and in
                // the vState join.
                if (_InvoiceReturns.bValidateGSTIN == true)
                {
                    sb.AppendFormat("theader.GSTIN,theader.GSTINState,theader.VendorName,vState.TIN,");
                }
                else
                {
                    sb.AppendFormat("bookac.GSTIN,theader.PlaceofSupply,bookac.sName,vState.TIN,");
                }
                sb.AppendFormat("vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.sCode,tCore_Indta_{0}.fQuantity,tCore_Indta_{0}.mGross,tbody.TypeofPurchase,bookac.TypeofTaxpayers", iYearId);
                // Each InvValue addition starts with a comma, and fExchangeRate is always
                // appended, so this normally adds the string as it is. A leading comma is added
                // only if one is missing.
                sb.AppendFormat((InvValue.Trim().StartsWith(",") ? InvValue : "," + InvValue));
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    // The caller's extra grouping columns, which may include FiledDate added
                    // above, get a leading comma if they lack one.
                    sb.AppendFormat((_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));
                }
                // Ordering by voucher number and then body id keeps each voucher's lines together
                // and in entry order.
                sb.AppendFormat(" ORDER BY tCore_Header_{0}.sVoucherNo,tCore_Data_{0}.iBodyId", iYearId);
                #endregion
                string sPurchaseQuery = sb.ToString();
                // Runs the finished query against the company's database; any error text comes
                // back in strErr.
                DataSet ds = _BLReg.GetData(sPurchaseQuery, ref strErr, iCompId);
                // Only a null result or one with no tables is logged and reported. A table with
                // zero rows leaves the list empty and sets no error.
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Converts the rows into invoice objects. The column aliases above must
                        // therefore match the B2BIMPRCMInvoices members the conversion fills.
                        InvoicesList = _BLGen.ConvertToList<B2BIMPRCMInvoices>(dt);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2PurchaseInvoices - Query Error : " + strErr);
                    strError = strErr;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged with a timestamp and
                // returned through strError. The list stays empty, since it is only assigned after
                // a successful query.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR2PurchaseInvoices : " + ex.Message);
                strError = ex.Message;
            }

            return InvoicesList;
        }
    }
}

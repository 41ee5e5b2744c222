/*
 * Builds one SQL Server query that returns credit, debit and refund note lines for a single
 * voucher type, runs it, and turns the rows into CDNRCDNURInvoices objects. GetR3BCDNRInvoices
 * first reads the voucher field mappings to find the year-qualified columns that hold rates,
 * taxable values and cess. It then writes an inner grouped query, aliased a, in one of two ways:
 * one reads product lines and mapped columns, the other derives rates from the body tax amounts
 * tbody.irt, crt, srt and csrt. An outer SELECT computes Rate, ValidRate, a fallback TaxableValue
 * and the referenced voucher. Every non-aggregated select expression is also collected in
 * sSelectColumns, which becomes part of the GROUP BY.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        #region R3B

        #region B2B,B2CL,B2CS,CDNR,CDNUR
        /// <summary>
        /// Returns an empty list, never null. Errors are reported through strError and the log
        /// file, not thrown. The voucher type, the date filter, extra joins, extra columns and the
        /// WHERE text all come from _InvoiceReturns. _Prefrences decides the currency handling, the
        /// section 9(5) column and the multi-entity filter. The call also changes the caller's
        /// objects: it trims the mapping parameter names and may append to sWhereCondition.
        /// </summary>
        public List<CDNRCDNURInvoices> GetR3BCDNRInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // Stays empty unless the query returns at least one row. The catch block returns it as
            // it is, so a failure after this point still gives the caller an empty list.
            List<CDNRCDNURInvoices> _Invoices = new List<CDNRCDNURInvoices>();
            try
            {
                // A scratch error buffer shared by every helper call below. Each helper may
                // overwrite it, and it is cleared again before the returns-enabled check. Only its
                // value after the final query reaches strError.
                string strErrMsg = string.Empty;
                // Fetches the voucher types whose base type is in the fixed list. The later test
                // "_VTypes contains _InvoiceReturns.iVoucherType" picks the product-line form of
                // the query: 1 SalPurReturnType, product columns, mapped rate columns. Otherwise
                // the header-field form is used, with rates derived from tbody amounts. The same
                // test must give the same answer at every place it is repeated, because the
                // select, join and group-by fragments have to agree.
                List<IdNamePair> _VTypes = GetVTypesByBaseVType(iCompId, "1792,6400,2048", ref strErrMsg);
                // Suffix for every year-partitioned table name, and for the mapped tables. With
                // iYear 3, for example, tCore_Header_{0} becomes tCore_Header_3.
                int iYear = FConvert.GetYearId(iCompId);
                // Collects the extra GROUP BY terms, each with a leading comma. Whenever a new
                // non-aggregated expression is added to the inner select, its underlying column
                // must be added here as well, or SQL Server rejects the query.
                string sSelectColumns = string.Empty;
                // Holds the extra LEFT JOINs for the screen-data tables. It is filled only in the
                // product-line branch and is appended after the tbody join.
                string sCalTaxable = string.Empty;

                // Each of these holds a "table+year.column" reference built from a mapping, or
                // stays empty when that mapping is absent or has no column. Later branches test
                // for empty strings to decide which SQL expressions to emit.
                string sCesRateColumn = string.Empty;
                string sIGSTRateColumn = string.Empty;
                string sCGSTRateColumn = string.Empty;
                string sSGSTRateColumn = string.Empty;
                string sTaxableColumn = string.Empty;
                // These three flags start as "NO". They change only if
                // GetBodyFieldsPostAccountsValue fills them in the header-field branch. In the
                // product-line branch they keep these defaults.
                string sCalculateRateColumn = "NO";
                string sRateColumn = "NO";
                string sIGSTEquallyRate = "NO";
                string sCesNonAdvolERateColumn = string.Empty;
                string sStateCESColumn = string.Empty;
                string sStateCESNonAdValColumn = string.Empty;

                // Mappings come from the caller. With none, every column string stays empty and
                // the query falls back to the zero-rate and line-amount expressions.
                List<GSTFieldsMapping> _VouchersMapping = _InvoiceReturns.VoucherMapping;
                if (_VouchersMapping != null && _VouchersMapping.Count > 0)
                {
                    // Trims each parameter name in place, on the caller's objects. The filters
                    // below use exact string equality, so a name stored as "crt " would otherwise
                    // never match.
                    _VouchersMapping.ForEach(
                      delegate (GSTFieldsMapping x)
                      {
                          x.sParameterName = x.sParameterName.Trim();
                      });
                    // Each filter only tells whether a mapping exists for that parameter name. The
                    // code below always uses the first matching entry, so duplicate mappings for
                    // one name are ignored.
                    List<GSTFieldsMapping> ExportsMapping = _VouchersMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> InvoiceReferenceMapping = _VouchersMapping.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> CreditDebitReasonMapping = _VouchersMapping.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> CreditDebitTaxableValueMapping = _VouchersMapping.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> CesNonAdvalrMapping = _VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> StateCesMapping = _VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> StateCesNonAdValMapping = _VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    // The crt and srt entries are checked separately, so either one can be set
                    // alone. The column branches later need both CGST and SGST columns before they
                    // use either.
                    if (ExportsMapping.Count > 0)
                    {
                        if (_VouchersMapping.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // Qualifies the column with its year-suffixed table. For example,
                            // sTableName "T_" with iYear 4 and sColumn "CgstInput" gives
                            // "T_4.CgstInput". The amount column is later reached by replacing
                            // "Input" with "Val", which gives "T_4.CgstVal".
                            sCGSTRateColumn = _VouchersMapping.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }

                        if (_VouchersMapping.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sSGSTRateColumn = _VouchersMapping.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }

                    if (InvoiceReferenceMapping.Count > 0)
                    {
                        // The irt mapping supplies the IGST rate column for the product-line
                        // branch.
                        if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            sIGSTRateColumn = _VouchersMapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }

                    if (CreditDebitReasonMapping.Count > 0)
                    {
                        // The csrt mapping supplies the cess rate column. Its "Val" counterpart
                        // becomes the first term of the summed Cess.
                        if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            sCesRateColumn = _VouchersMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }

                    if (CreditDebitTaxableValueMapping.Count > 0)
                    {
                        // When set, the txval column gives TaxableValue directly. InvValue is then
                        // tax plus this column, and the taxable value is no longer back-computed
                        // from rate and tax.
                        if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            sTaxableColumn = _VouchersMapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }

                    if (CesNonAdvalrMapping.Count > 0)
                    {
                        // The three extra cess columns are used only when their mapping's iHBSFM
                        // is 3 or 4. A mapping with any other iHBSFM value leaves the column empty
                        // and adds nothing to Cess.
                        if (_VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || _VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCesNonAdvolERateColumn = _VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }
                        }
                    }

                    if (StateCesMapping.Count > 0)
                    {
                        if (_VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || _VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sStateCESColumn = _VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                        }
                    }

                    if (StateCesNonAdValMapping.Count > 0)
                    {
                        if (_VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || _VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(_VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sStateCESNonAdValColumn = _VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYear + "." + _VouchersMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                        }
                    }
                }
                else
                {
                    // Reached when there are no mappings. The list is replaced with another empty
                    // one, and the query is still built using the zero-column fallbacks.
                    _Invoices = new List<CDNRCDNURInvoices>();
                }
                // The shipping-address master is identified by a tag column number and a table
                // name. Both must be set for the shipping joins, columns and group-by terms to
                // appear. All of those are gated on the same two-part test.
                int iShippingAdd = _InvoiceReturns.iShipAddIsASeperateMaster;
                string strShippingAdd = _InvoiceReturns.sShipAddIsASeperateMasterName;
                string strWhere = string.Empty;
                // The caller's extra filter is copied here, before the shipping branch below
                // appends to sWhereCondition. The copy is appended straight after the fixed WHERE
                // conditions, so it must start with its own AND or OR.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    strWhere = _InvoiceReturns.sWhereCondition;
                }
                // Purchase-side notes never use the shipping-address master. Clearing both values
                // turns off every shipping fragment further down.
                if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                {
                    iShippingAdd = 0;
                    strShippingAdd = string.Empty;
                }
                // The outer SELECT reads from the inner grouped query aliased a. It adds the
                // referenced voucher columns, which come from a cCore_Vouchers join outside the
                // subquery, and it computes the derived rate fields.
                StringBuilder strInvoiceDataSql = new StringBuilder();
                // RefAdjVType and RefAdjVName come from the voucher row whose abbreviation equals
                // a.AdjInvVt, which is joined at the end of the query. If no voucher matches,
                // RefAdjVType becomes 0 through ISNULL.
                strInvoiceDataSql.AppendFormat(" SELECT ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo,cCore_Vouchers_{0}.sName RefAdjVName,a.AdjInvDate RefAdjDate,", iYear);
                // The business type is embedded as a string literal, with each single quote
                // doubled so that the literal stays closed. Every output row carries the same
                // Document value.
                strInvoiceDataSql.AppendFormat("'" + (_InvoiceReturns.sBusinessType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", iYear);
                if (iShippingAdd > 0 && !string.IsNullOrEmpty(strShippingAdd))
                {
                    // Adds the shipping columns to the outer select only when the inner select
                    // defines real shipping columns. The inner select emits empty ShippingTagName
                    // and ShippingTagCode in the other cases.
                    strInvoiceDataSql.AppendFormat("a.ShippingTagName,a.ShippingTagCode,", iYear);
                }
                strInvoiceDataSql.AppendFormat("a.ValidateGSTIN,", iYear);
                if (_VTypes.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    // On the product-line branch, Rate is IGSTRate when positive, otherwise
                    // CGSTRate plus SGSTRate, rounded to two places. ValidRate is 1 only if Rate
                    // is in the fixed list. For example, CGST 9 and SGST 9 give Rate 18.00 and
                    // ValidRate 1, while 8.5 and 8.5 give 17.00 and ValidRate 0.
                    strInvoiceDataSql.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // On the header-field branch, the CGST and SGST sum is snapped to a bucket and
                    // ValidRate is always 1. A sum of 0.05 gives 0.10, 0.5 gives 0.25, 5.00 falls
                    // in (4,6) and gives 5.00, and 7 gives 7.50. Sums in no range take the ELSE,
                    // which rounds each part: 2 + 2 gives 4.00. A positive IGSTRate skips all of
                    // this.
                    strInvoiceDataSql.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                // Fixed flag columns that every row carries. IsAdjInvFiled, ValidAdjustment and
                // iStatus are always 1.
                strInvoiceDataSql.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,", iYear);
                // Reverse charge and note supply type are constant on every row. These fields are
                // never read from the data.
                strInvoiceDataSql.Append("0 iReverseCharge,'N' ReverseCharge,0 iNoteSupplyType,'' NoteSupplyType,'' JsonNoteSupplyType,");
                strInvoiceDataSql.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,", iYear);
                // Uses the product type from the inner query when it is non-empty. Otherwise it
                // takes the first ProductType from vGST_GetTopProduct for the same adjusted
                // invoice number and referenced voucher name. If nothing matches, ProdType is
                // NULL.
                strInvoiceDataSql.AppendFormat("CASE WHEN (a.ProdType <> '') THEN a.ProdType ELSE (SELECT TOP 1 ProductType FROM vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdType,", iYear);
                // Falls back in the same way for the product category. A NULL result means neither
                // the line nor the view supplied a category.
                strInvoiceDataSql.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo = '' + a.AdjInvNo + '' and VName = '' + cCore_Vouchers_{0}.sName + '') END as ProdCategory,", iYear);
                strInvoiceDataSql.AppendFormat("a.EComProduct,", iYear);
                strInvoiceDataSql.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,", iYear);
                strInvoiceDataSql.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,", iYear);
                // The tax amounts are rounded to two places, and NULL becomes 0, so the converted
                // objects always get numbers.
                strInvoiceDataSql.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,", iYear);
                // Keeps a positive inner TaxableValue. Otherwise it back-computes 100 / rate ×
                // tax. For example, IGSTRate 18 with IGST 180 gives 1000.00. CGST 2.5 and SGST 2.5
                // with taxes 25 and 25 give 100 / 5 × 50 = 1000.00. A zero rate or zero tax
                // becomes NULL through NULLIF, and then 0.
                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,", iYear);
                strInvoiceDataSql.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus ", iYear);
                // Opens the inner query. Its column list must define every a.* name the outer
                // select uses.
                strInvoiceDataSql.AppendFormat(" FROM (", iYear);

                // One row per group of header and line. The voucher name, type, number and date
                // here match the first GROUP BY terms.
                strInvoiceDataSql.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYear);
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    // When bValidateGSTIN is set, the party name and GSTIN come from the header
                    // fields VendorName and GSTIN. ValidGSTIN is simply whether a GSTIN is
                    // present.
                    strInvoiceDataSql.AppendFormat("1 ValidateGSTIN,'' ShippingTagName,'' ShippingTagCode,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iYear);
                }
                else
                {
                    if (iShippingAdd > 0 && !string.IsNullOrEmpty(strShippingAdd))
                    {
                        // With a shipping master, the GSTIN comes from the shipping account,
                        // unless its code is 'NA', in which case the booking account is used. The
                        // same ValidGSTIN rules then apply to whichever GSTIN was chosen.
                        strInvoiceDataSql.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        // ValidGSTIN rules: BusinessTypes 0, or BusinessTypes 2 with
                        // TypeofTaxpayers 8 or 14, need a non-empty GSTIN. Other BusinessTypes 1
                        // or 2 need an empty one. Any other value takes the ELSE. For example,
                        // BusinessTypes 1 with an empty GSTIN gives 1, and BusinessTypes 0 with an
                        // empty GSTIN gives 0.
                        strInvoiceDataSql.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)	WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iYear);
                    }
                    else
                    {
                        strInvoiceDataSql.Append("'' ShippingTagName,'' ShippingTagCode,");
                        // Without a shipping master, the booking account's GSTIN is used. This
                        // branch also counts BusinessTypes 3 among the types whose GSTIN must be
                        // empty.
                        strInvoiceDataSql.AppendFormat("0 ValidateGSTIN,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYear);
                    }
                }
                // TypeofTaxpayers defaults to 0 when the party has no value. It is also listed in
                // the fixed GROUP BY terms.
                strInvoiceDataSql.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", iYear);
                // The reference invoice, adjustment value, reason and place-of-supply columns
                // appear only when this test holds. The vState join and the matching GROUP BY
                // terms use the same test, so all three places must be changed together.
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || _VTypes.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    // Splits theader.inum at the first colon. "SR:101" gives AdjInvVt "SR" and
                    // AdjInvNo "101", because SUBSTRING from 0 with the colon position 3 returns
                    // two characters. With no colon, AdjInvVt is empty and AdjInvNo is the whole
                    // value. AdjInvVt is later matched against cCore_Vouchers.sAbbr.
                    strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,", iYear);
                    strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,1 ValidAdjInvNo,", iYear);
                    // The adjusted invoice date is formatted by fGST_GetDateMonth. AdjInvValue is
                    // the absolute header value, rounded. PreGST is 'Y' only when theader.idt is
                    // below the fixed constant.
                    strInvoiceDataSql.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,", iYear);
                    // Maps ReasonForIssuingNote codes 0 to 5 to their labels. NULL counts as 0,
                    // and any other code becomes 'Others'.
                    strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", iYear);
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        // Uses GSTINState as the place of supply when GSTINs are validated from
                        // the header. An empty or missing state TIN gives iPlaceofSupply 0, and
                        // ValidPlaceofSupply needs both a state and a positive TIN.
                        strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYear);
                    }
                    else
                    {
                        // Same as above, but driven by theader.PlaceofSupply. Which header column
                        // is read must match the vState join below.
                        strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iYear);
                    }
                }
                // The party's own state comes from bookac.GSTStateName through vAcctState. This is
                // separate from the place of supply. An empty TIN becomes 0.
                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", iYear);
                // Masks the voucher type with 0xff00 to get its base value. For example, 3841 &
                // 0xff00 = 3840, which gives 'Debit Note'. Values outside the three listed ones
                // give an empty label.
                strInvoiceDataSql.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYear);
                // Also uses the masked base value. CASE returns the first matching WHEN, so the
                // order of the lists decides the letter. For example, a masked 4096 gives 'C' and
                // 4864 gives 'R'.
                strInvoiceDataSql.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYear);
                // ValidInvValue is 1 when the sum of absolute line amounts, rounded to two places,
                // is above zero.
                strInvoiceDataSql.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iYear);

                if (_VTypes.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    strInvoiceDataSql.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYear);
                    // When item-type-by-HSN is enabled, a line is 'Service' when its HSN/SAC
                    // starts with 99. For example, "998314" is Service, while "1999" is Goods
                    // because CHARINDEX returns 3. Otherwise iProductType 1 decides.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        strInvoiceDataSql.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                    }
                    else
                    {
                        strInvoiceDataSql.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                    }
                    // Product category codes 0 to 5 become labels, with NULL treated as 'Normal'.
                    // Codes outside the list give an empty string.
                    strInvoiceDataSql.AppendFormat("CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iYear);
                    if (_Prefrences.bEnableSectionNineFive)
                    {
                        // The section 9(5) label comes from the product's EComProduct flag. That
                        // column must then be grouped, which is why it is added to sSelectColumns.
                        strInvoiceDataSql.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sSelectColumns += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        strInvoiceDataSql.Append("'NA' EComProduct,");
                    }
                    // FUnits is the raw default base unit value, and Units is that value passed
                    // through fGST_GetFUnits.
                    strInvoiceDataSql.AppendFormat(" ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iYear);

                    if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                    {
                        // Maps tbody.TypeofPurchase codes 0 to 5 to labels, and any other non-NULL
                        // code to the section 17(5) label. NULL gives an empty string.
                        strInvoiceDataSql.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYear);
                        sSelectColumns += ",tbody.TypeofPurchase";
                    }
                    else
                    {
                        strInvoiceDataSql.AppendFormat("'' TypeofPurchase,", iYear);
                    }

                    // When bReportTransCurrency is set, mapped tax and taxable amounts are used as
                    // stored. The else branch multiplies each of them by mCurrency.fExchangeRate,
                    // with a missing rate treated as 1. Both branches must emit the same column
                    // names.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // Four cases by which mapped rate columns exist: IGST plus CGST/SGST, IGST
                        // only, CGST/SGST only, or none. Each case emits IGSTRate, IGST, CGSTRate,
                        // CGST, SGSTRate, SGST and InvValue, and TaxableValue when no taxable
                        // column is mapped.
                        if ((!string.IsNullOrEmpty(sCGSTRateColumn) && !string.IsNullOrEmpty(sSGSTRateColumn)) && !string.IsNullOrEmpty(sIGSTRateColumn))
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(" + sIGSTRateColumn + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRateColumn + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRateColumn + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                // Without a taxable column, the taxable value is derived as 100 /
                                // SUM(rate) × SUM(tax). IGST is used when its rate is positive,
                                // otherwise CGST plus SGST. For example, IGST rate 18 with tax 90
                                // gives 500.00. A zero sum goes through NULLIF and ends as 0.
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYear);
                                // InvValue is the absolute line amount when all three rates are
                                // zero. Otherwise it is tax plus the derived taxable value. For
                                // example, IGST rate 18 with tax 90 gives 90 + 500 = 590.00.
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRateColumn + ",0) + ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYear);
                            }
                            else
                            {
                                // With a taxable column, InvValue is tax plus the mapped taxable
                                // amount. For example, CGST 45 and SGST 45 with taxable 1000 give
                                // 1090.00. TaxableValue itself is emitted after this if/else
                                // chain.
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRateColumn + ",0) + ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYear);
                            }
                            // Every mapped rate and amount column used outside an aggregate is
                            // added to the GROUP BY, in the same ISNULL form as in the select.
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sIGSTRateColumn + ",0),ISNULL(" + sCGSTRateColumn + ",0),ISNULL(" + sSGSTRateColumn + ",0),ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRateColumn))
                        {
                            // Only IGST is mapped, so the CGST and SGST columns are constant
                            // zeros.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(" + sIGSTRateColumn + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                strInvoiceDataSql.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            // Groups only the IGST rate and amount columns, because these are the
                            // only mapped columns used in this case.
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sIGSTRateColumn + ",0),ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTRateColumn) && !string.IsNullOrEmpty(sSGSTRateColumn))
                        {
                            // Only CGST and SGST are mapped, so IGSTRate and IGST are constant
                            // zeros.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRateColumn + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRateColumn + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                strInvoiceDataSql.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCGSTRateColumn + ",0),ISNULL(" + sSGSTRateColumn + ",0),ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // No rate column is mapped, so every tax column is zero and InvValue
                            // is the absolute line amount.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            strInvoiceDataSql.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYear);
                        }

                        // This is the only place a mapped taxable column becomes TaxableValue. In
                        // each case above, TaxableValue was emitted only when no taxable column
                        // exists, so the query always has exactly one such column.
                        if (!string.IsNullOrEmpty(sTaxableColumn))
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYear);
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTRateColumn) && string.IsNullOrEmpty(sSGSTRateColumn) && string.IsNullOrEmpty(sIGSTRateColumn) && string.IsNullOrEmpty(sTaxableColumn))
                        {
                            // With no rate and no taxable columns, none of the cases above emitted
                            // TaxableValue, so a zero is supplied here.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYear);
                        }

                        // Collects up to four cess amount expressions: the csrt amount,
                        // non-ad-valorem, state cess and state non-ad-valorem. They are summed
                        // into one Cess column. For example, two of them give "(A + B) Cess".
                        List<string> sCessColumns = new List<string>();
                        if (!string.IsNullOrEmpty(sCesRateColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(" + sCesRateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            // CessRate comes only from the csrt mapping. The other cess sources
                            // add to the Cess amount but never to the rate.
                            strInvoiceDataSql.Append("CAST(ISNULL(" + sCesRateColumn + ",0) as decimal(20,2)) CessRate,");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCesRateColumn + ",0),ISNULL(" + sCesRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strInvoiceDataSql.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCesNonAdvolERateColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(" + sCesNonAdvolERateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCesNonAdvolERateColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCESColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(" + sStateCESColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sStateCESColumn + ",0),ISNULL(" + sStateCESColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCESNonAdValColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(" + sStateCESNonAdValColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sStateCESNonAdValColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (sCessColumns.Count > 0)
                        {
                            string sCessSum = "(" + String.Join(" + ", sCessColumns) + ")";
                            // Cess is the last column of this branch and has no trailing comma, so
                            // the next fragment supplies its own separator.
                            strInvoiceDataSql.AppendFormat("{0} Cess ", sCessSum);
                        }
                        else
                        {
                            strInvoiceDataSql.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        // The exchange rate is grouped in both currency modes, so rows with
                        // different rates stay in separate groups.
                        sSelectColumns += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(sCGSTRateColumn) && !string.IsNullOrEmpty(sSGSTRateColumn)) && !string.IsNullOrEmpty(sIGSTRateColumn))
                        {
                            // Same four-case layout as above, with every amount multiplied by
                            // ISNULL(fExchangeRate, 1). Rates are never scaled. For example, a tax
                            // of 10 at rate 80 gives IGST 800.00.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(" + sIGSTRateColumn + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRateColumn + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRateColumn + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                // Only the tax sum is scaled here. For example, IGST rate 18, tax
                                // 9 and exchange rate 10 give 100 / 18 × 90 = 500.00.
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRateColumn + ",0) + ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYear);
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sIGSTRateColumn + ",0) + ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYear);
                            }
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sIGSTRateColumn + ",0),ISNULL(" + sCGSTRateColumn + ",0),ISNULL(" + sSGSTRateColumn + ",0),ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sIGSTRateColumn))
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(" + sIGSTRateColumn + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                strInvoiceDataSql.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sIGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sIGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(" + sIGSTRateColumn + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sIGSTRateColumn + ",0),ISNULL(" + sIGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTRateColumn) && !string.IsNullOrEmpty(sSGSTRateColumn))
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTRateColumn + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTRateColumn + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(sTaxableColumn))
                            {
                                strInvoiceDataSql.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTRateColumn + ") as decimal(20, 2)) + cast(SUM(" + sSGSTRateColumn + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTRateColumn.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTRateColumn + ",0) + ISNULL(" + sSGSTRateColumn + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCGSTRateColumn + ",0),ISNULL(" + sSGSTRateColumn + ",0),ISNULL(" + sCGSTRateColumn.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            strInvoiceDataSql.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYear);
                        }

                        if (!string.IsNullOrEmpty(sTaxableColumn))
                        {
                            // A mapped taxable amount is also converted with the exchange rate,
                            // defaulting to 1, so TaxableValue and InvValue stay in the same
                            // currency as the tax amounts.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYear);
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sTaxableColumn.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTRateColumn) && string.IsNullOrEmpty(sSGSTRateColumn) && string.IsNullOrEmpty(sIGSTRateColumn) && string.IsNullOrEmpty(sTaxableColumn))
                        {
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYear);
                        }

                        List<string> sCessColumns = new List<string>();
                        if (!string.IsNullOrEmpty(sCesRateColumn))
                        {
                            // Each cess term is multiplied by the exchange rate before summing.
                            // CessRate is still taken unscaled from the csrt column.
                            sCessColumns.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesRateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            strInvoiceDataSql.Append("CAST(ISNULL(" + sCesRateColumn + ",0) as decimal(20,2)) CessRate,");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCesRateColumn + ",0),ISNULL(" + sCesRateColumn.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            strInvoiceDataSql.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }

                        if (!string.IsNullOrEmpty(sCesNonAdvolERateColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesNonAdvolERateColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sCesNonAdvolERateColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCESColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCESColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sStateCESColumn + ",0),ISNULL(" + sStateCESColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sStateCESNonAdValColumn))
                        {
                            sCessColumns.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStateCESNonAdValColumn.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectColumns = sSelectColumns + ",ISNULL(" + sStateCESNonAdValColumn.Replace("Input", "Val") + ",0)";
                        }

                        if (sCessColumns.Count > 0)
                        {
                            string sCessSum = "(" + String.Join(" + ", sCessColumns) + ")";
                            strInvoiceDataSql.AppendFormat("{0} Cess ", sCessSum);
                        }
                        else
                        {
                            strInvoiceDataSql.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        sSelectColumns += ",mCurrency.fExchangeRate";
                    }

                    // Grouping by iSerialNo, along with mAmount2, keeps each body line with a
                    // distinct serial number in its own row, so the SUMs in the rate expressions
                    // cover one line.
                    sSelectColumns += string.Format(",tCore_Data_{0}.iSerialNo", iYear);

                    // These screen-data tables are joined by body and header id. The string is
                    // appended right after the tbody join, and only on this branch.
                    sCalTaxable = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                    sCalTaxable += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYear);
                }
                else
                {
                    // In the header-field branch, these columns are emitted only when
                    // iEnableCrDrBodyFldsQuery is 0 or less. With a positive value, no product,
                    // rate or amount columns are added here.
                    if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0)
                    {
                        // With bReportTransCurrency set, the base amount is mCurrency.mFxAmount2
                        // and the tbody taxes are used as stored. The else branch uses
                        // tCore_Data.mAmount2 and scales the taxes by the exchange rate.
                        if (_Prefrences.bReportTransCurrency)
                        {
                            // On this branch product details are fixed: no product name, type or
                            // category, 'NA' for EComProduct, and HSN always 'Y'.
                            strInvoiceDataSql.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", iYear);

                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYear);
                                sSelectColumns += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("'' TypeofPurchase,", iYear);
                            }
                            strInvoiceDataSql.AppendFormat("'Y' HSN,'' Units,'' FUnits,", iYear);
                            string sNoRateColumn = string.Empty;
                            string sExtraCol = string.Empty;
                            // Reads the voucher type's body-field settings into the three flags.
                            // These choose the divisor used for inclusive-tax rates below. Any
                            // error text lands in strErrMsg and is not checked here.
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sCalculateRateColumn, ref sRateColumn, ref sIGSTEquallyRate, ref strErrMsg);
                            if (sIGSTEquallyRate == "YES")
                            {
                                // When sIGSTEquallyRate is "YES", the cess amount is also added to
                                // the gross amount used in the second inclusive-rate formula.
                                sExtraCol = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }

                            // sNoRateColumn becomes "NO" only when both flags are "NO". The
                            // TaxableValue expression then subtracts the taxes from an inclusive
                            // amount.
                            if (sCalculateRateColumn == "NO" && sRateColumn == "NO")
                            {
                                sNoRateColumn = sCalculateRateColumn;
                            }

                            // If the voucher has a GSTRate body field, a positive stored GSTRate
                            // takes priority. IGST gets the full rate, and CGST and SGST get half
                            // each. For example, GSTRate 18 with irt 0 gives CGSTRate 9 and
                            // SGSTRate 9.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref strErrMsg))
                            {
                                // Without a stored rate, the rate is derived from amounts. For
                                // exclusive tax it is 100 × tax / amount, so irt 90 on 500 gives
                                // 18. For inclusive tax with sRateColumn "NO" it is tax / (amount
                                // − irt − csrt) × 100, so 90 on 590 gives 18.
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sRateColumn + "' = 'NO' OR '" + sRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYear);

                                // GSTRate is read outside an aggregate, so it has to be grouped.
                                sSelectColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                // This is the same amount-based derivation without the GSTRate
                                // override. Every line gets IGST, CGST and SGST rates derived from
                                // irt, crt and srt.
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sRateColumn + "' = 'NO' OR '" + sRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYear);
                            }

                            // CessRate is derived like the other rates. For inclusive tax, all
                            // four taxes are taken off the amount. For example, csrt 10 on 1190
                            // with irt 180 gives 10 / 1000 × 100 = 1.000.
                            strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIGSTEquallyRate + "' = 'NO' OR '" + sIGSTEquallyRate + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYear);
                            // InvValue is the summed absolute amount. TaxableValue subtracts the
                            // four taxes only when the amount is tax-inclusive and both rate flags
                            // are "NO". For example, 1180 with crt 90 and srt 90 gives 1000.00. In
                            // every other case the amount is used as is.
                            strInvoiceDataSql.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sNoRateColumn + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) ) END),0) as decimal(20,2)) TaxableValue,", iYear);
                            // CGST, SGST and IGST are per-line values, while Cess is summed within
                            // the group. Cess again ends the list without a trailing comma.
                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iYear);

                            // The exchange rate, foreign amount and inclusive flag are grouped so
                            // that the CASE branches on InclusiveTax are legal.
                            sSelectColumns += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                            sSelectColumns += ",theader.InclusiveTax";
                        }
                        else
                        {
                            strInvoiceDataSql.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,'' Product,'' ProdType,'' ProdCategory,'NA' EComProduct,", iYear);

                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iYear);
                                sSelectColumns += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("'' TypeofPurchase,", iYear);
                            }
                            strInvoiceDataSql.AppendFormat("'Y' HSN,'' Units,'' FUnits,", iYear);
                            string sNoRateColumn = string.Empty;
                            string sExtraCol = string.Empty;
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sCalculateRateColumn, ref sRateColumn, ref sIGSTEquallyRate, ref strErrMsg);
                            if (sIGSTEquallyRate == "YES")
                            {
                                // In this currency mode the extra cess term is scaled by the
                                // exchange rate, like every other tax term in these formulas.
                                sExtraCol = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }

                            if (sCalculateRateColumn == "NO" && sRateColumn == "NO")
                            {
                                sNoRateColumn = sCalculateRateColumn;
                            }

                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref strErrMsg))
                            {
                                // These expressions mirror those above, but with
                                // tCore_Data.mAmount2 as the base and each tbody tax multiplied by
                                // ISNULL(fExchangeRate, 1). For example, irt 9 at rate 10 on an
                                // amount of 500 gives 100 × 90 / 500 = 18.
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sRateColumn + "' = 'NO' OR '" + sRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYear);

                                sSelectColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sRateColumn + "' = 'NO' OR '" + sRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYear);
                                strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCalculateRateColumn + "' = 'NO' OR '" + sCalculateRateColumn + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYear);
                            }
                            strInvoiceDataSql.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIGSTEquallyRate + "' = 'NO' OR '" + sIGSTEquallyRate + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sExtraCol + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYear);

                            // TaxableValue subtracts the scaled taxes from the line amount under
                            // the same inclusive and "NO" condition as the other currency mode.
                            strInvoiceDataSql.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sNoRateColumn + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) ) END),0) as decimal(20,2)) TaxableValue,", iYear);

                            strInvoiceDataSql.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iYear);

                            sSelectColumns += ",mCurrency.fExchangeRate";
                            sSelectColumns += ",theader.InclusiveTax";
                        }
                    }

                    // iSerialNo and the four raw tbody tax amounts are always grouped on this
                    // branch, because they appear outside aggregates above.
                    sSelectColumns += string.Format(",tCore_Data_{0}.iSerialNo", iYear);
                    sSelectColumns += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }

                // Caller-supplied extra columns are appended directly after the preceding column,
                // which may be Cess with no trailing comma. The text must therefore supply its own
                // separators, and it ends with the comma added here.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    strInvoiceDataSql.AppendFormat(_InvoiceReturns.sDataColumns.Substring(0) + ",");
                }
                else
                {
                    strInvoiceDataSql.AppendFormat(",", iYear);
                }
                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP, and anything else to IMP.
                // URType keeps only B2B and B2CL, and is empty for other types.
                strInvoiceDataSql.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ", iYear);
                strInvoiceDataSql.AppendFormat(" ");

                // The header and line tables are joined as one row per line. The lookup tables
                // that follow are LEFT JOINs, so a missing master row does not drop a line.
                strInvoiceDataSql.AppendFormat(" FROM tCore_Header_{0}", iYear);
                strInvoiceDataSql.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYear);
                strInvoiceDataSql.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYear);
                // The header and body extension tables are named by voucher type and year. For
                // example, voucher type 5 and iYear 3 give tCore_HeaderData5_3 and tCore_Data5_3.
                strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYear);
                strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYear);
                if (!string.IsNullOrEmpty(sCalTaxable))
                {
                    strInvoiceDataSql.AppendFormat("{0}", sCalTaxable);
                }
                // With bSubLedger set, the party comes from the sub-ledger master through tag
                // column iTag50. Otherwise it comes from the account in iBookNo. Both are aliased
                // bookac, so every later reference works either way.
                if (_InvoiceReturns.bSubLedger)
                {
                    strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYear);
                    strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYear, 50);
                }
                else
                {
                    strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYear);
                }
                strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYear);
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || _VTypes.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState");
                    }
                    else
                    {
                        strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply");
                    }
                }
                strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName");
                strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                strInvoiceDataSql.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYear);
                // The currency row supplies fExchangeRate and mFxAmount2. When it is missing, the
                // ISNULL(..., 1) wrappers treat the rate as 1.
                strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                if (iShippingAdd > 0 && !string.IsNullOrEmpty(strShippingAdd))
                {
                    strInvoiceDataSql.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYear);
                    // The shipping master table is named by strShippingAdd plus the year, and
                    // joined through tag column iTag{iShippingAdd}. For example, tag 3 reads
                    // shipAcctTag.iTag3.
                    strInvoiceDataSql.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYear, strShippingAdd, iShippingAdd);
                    // Appends a tree-id filter on the shipping master to the caller's
                    // sWhereCondition. The _InvoiceReturns object passed in is changed by this
                    // call.
                    _InvoiceReturns.sWhereCondition = _InvoiceReturns.sWhereCondition + " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                strInvoiceDataSql.AppendFormat(" ");
                // Caller-supplied joins are appended as raw SQL after all the fixed joins, so they
                // can refer to any alias defined above.
                strInvoiceDataSql.AppendFormat(" " + _InvoiceReturns.sTableJoin + " ");
                // sStartEndDate must be a complete boolean condition, because it is placed
                // directly after WHERE and before the voucher type filter.
                strInvoiceDataSql.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iYear, _InvoiceReturns.iVoucherType);
                strErrMsg = string.Empty;
                if (!_BLPref.IsReturnsEnabled(iCompId, ref strErrMsg))
                {
                    // Used only when returns are not enabled for the company. (0xf0 & iGSTFlag) /
                    // 16 extracts bits 4 to 7. For example, a flag of 0x65 gives 6 and passes,
                    // while 0x25 gives 2 and is excluded.
                    strInvoiceDataSql.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iYear);
                }
                // Only lines with iAuthStatus 1, iType 0, and headers with bVersion 0 and not
                // suspended are read.
                strInvoiceDataSql.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYear);
                strInvoiceDataSql.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYear);
                // These filters keep rows with no product, account or book master, because ISNULL
                // turns the missing tree id from the LEFT JOIN into 0.
                strInvoiceDataSql.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iYear);
                strInvoiceDataSql.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iYear);
                strInvoiceDataSql.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iYear);
                // The entity filter applies only when a preference tag is set and an entity id is
                // given. A group id list replaces the single id. A list with commas uses IN, and
                // one without uses equality.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        strInvoiceDataSql.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYear, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            strInvoiceDataSql.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYear, FormatMasterIdList(_InvoiceReturns.sMultiEntityGroupMasterIds));
                        }
                        else
                        {
                            strInvoiceDataSql.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYear, FormatMasterIdList(_InvoiceReturns.sMultiEntityGroupMasterIds));
                        }
                    }
                }
                // The caller's filter, copied before any change to sWhereCondition, follows the
                // fixed conditions. It must start with its own AND or OR.
                strInvoiceDataSql.AppendFormat(strWhere);
                // The base grouping columns match the voucher, header and line-amount fields used
                // in the select. Grouping by mAmount2 also lets it appear outside aggregates.
                strInvoiceDataSql.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iYear);
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    // Makes sure the caller's group-by fragment starts with a comma. An untrimmed
                    // fragment starting with spaces and then a comma is left as is.
                    strInvoiceDataSql.AppendFormat((_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));
                }
                // sSelectColumns is never empty here, because both branches add iSerialNo. The
                // result always begins with a comma.
                strInvoiceDataSql.AppendFormat((sSelectColumns.Trim().StartsWith(",") ? sSelectColumns : "," + sSelectColumns));
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    strInvoiceDataSql.AppendFormat(",theader.VendorName,theader.GSTIN");
                }
                else
                {
                    if (iShippingAdd > 0 && !string.IsNullOrEmpty(strShippingAdd))
                    {
                        strInvoiceDataSql.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode");
                    }
                    else
                    {
                        strInvoiceDataSql.AppendFormat(",bookac.sName,bookac.GSTIN");
                    }
                }
                // Groups every master column read outside aggregates in either branch, including
                // product fields that are empty on the header-field branch.
                strInvoiceDataSql.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,");
                strInvoiceDataSql.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN");
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || _VTypes.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        strInvoiceDataSql.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote");
                    }
                    else
                    {
                        strInvoiceDataSql.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                    }
                }
                // Closes the inner query as a. The outer cCore_Vouchers join then resolves
                // a.AdjInvVt against voucher abbreviations to fill the Ref* columns.
                strInvoiceDataSql.AppendFormat(" )a ");
                strInvoiceDataSql.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt", iYear);
                strInvoiceDataSql.AppendFormat(" ORDER BY PlaceofSupply");

                string _sSql = strInvoiceDataSql.ToString();
                // Runs the finished SQL for the company. When the call fails, the result is null
                // or has no tables, and the message comes back in strErrMsg.
                DataSet dsExc = _BLReg.GetData(_sSql, ref strErrMsg, iCompId);
                if (dsExc != null && dsExc.Tables.Count > 0)
                {
                    DataTable dtExc = dsExc.Tables[0];
                    // An empty first table is not an error. The list stays empty and strError is
                    // left unchanged.
                    if (dtExc != null && dtExc.Rows.Count > 0)
                    {
                        // Each row of the first result table is converted to a CDNRCDNURInvoices
                        // by _BLGen.ConvertToList, and the conversion replaces the empty list.
                        _Invoices = _BLGen.ConvertToList<CDNRCDNURInvoices>(dtExc);
                    }
                }
                else
                {
                    // A missing result set is logged with the query error and passed to the caller
                    // through strError, and the method still returns the empty list.
                    FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BCDNRInvoices - Query Error : " + strErrMsg);
                    strError = strErrMsg;
                }

            }
            catch (Exception lo)
            {
                // Any exception, including a bad id in FormatMasterIdList, is logged and its
                // message returned in strError. The caller gets the empty list.
                FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BCDNRInvoices : " + lo.Message);
                strError = lo.Message;
            }
            return _Invoices;
        }

        /// <summary>
        /// Normalizes a comma-separated id list before it is placed in the SQL text. Each item is
        /// trimmed and parsed as a long, so " 12, 7" becomes "12,7". An empty or non-numeric item
        /// makes long.Parse throw, and the caller's catch turns that into strError.
        /// </summary>
        private static string FormatMasterIdList(string sIds)
        {
            return string.Join(",", sIds.Split(',').Select(x => long.Parse(x.Trim()).ToString()));
        }
        #endregion!


        #endregion
    }
}

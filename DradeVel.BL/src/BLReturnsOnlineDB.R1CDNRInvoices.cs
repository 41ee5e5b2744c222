/*
 * Builds and runs one SQL query that lists credit note, debit note and refund rows, one row per
 * voucher body line, and maps the rows into CDNRCDNURInvoices objects. GetR1CDNRInvoices first
 * turns the voucher's field mapping into qualified year-table column names and footer flags. It
 * then builds an inner grouped SELECT whose tax, taxable value and invoice value expressions
 * depend on three things: whether the voucher type is an item voucher, whether amounts stay
 * unconverted, and which tax fields are mapped. An outer SELECT fills defaults, rates and validity
 * flags. Every non-aggregated inner column must also be added to sGroupBy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FControls;
using System.Data;
using System.Data.Common;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns the note lines for one voucher type of one company. _Prefrences supplies the
        /// unit and currency switches (bReportUOM, bReportTransCurrency). _InvoiceReturns supplies
        /// the voucher type, the field mapping, the date filter text, extra columns with their
        /// GROUP BY text, the business type and the extra WHERE text. On a failed query or an
        /// exception, the message is logged and copied into strError. An empty list is then
        /// returned, so callers must check strError to tell "no notes" from "query failed".
        /// </summary>
        public List<CDNRCDNURInvoices> GetR1CDNRInvoices(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // This list is the only return value. It stays empty unless the query yields at least
            // one row, so every early failure path still returns a non-null list.
            List<CDNRCDNURInvoices> _Vouchers = new List<CDNRCDNURInvoices>();

            try
            {
                // Holds messages from the helper calls. Only a failed query copies it into
                // strError; messages from GetVTypesByBaseVType and the field checks are
                // overwritten or dropped.
                string error = string.Empty;

                // The requested voucher type is tested against this list many times below.
                // Membership switches the whole query to item lines: product, HSN, quantity and
                // mapped tax columns are read, the product filter is added and rates are checked
                // against the fixed list. Otherwise taxes come from the voucher's own body table.
                List<IdNamePair> _VType = GetVTypesByBaseVType(iCompId, "1792,6400,2048", ref error);

                // The year id is the suffix of every year table name, for example tCore_Header_7
                // for year 7. It is also placed between a mapped table name and its column.
                int iYearId = FConvert.GetYearId(iCompId);

                // Each of these ends up holding a qualified column reference of the form table +
                // year + "." + column for one mapped tax field, or stays empty. Every later branch
                // tests for emptiness to choose between reading the column and emitting a literal
                // zero.
                string sTCodename = string.Empty, sCGSTPerqty = string.Empty, sSGSTPerqty = string.Empty, sTaxvalueqty = string.Empty, sRoundingqty = string.Empty, sCessqty = string.Empty, sOtherqty = string.Empty, sDiscountqty = string.Empty, sCesspertqty = string.Empty, sStatecess = string.Empty;

                // Set only when the matching mapping has iHBSFM equal to 4. Such a field is then
                // read per row, added to GROUP BY, and its bFooter... output column is reported as
                // 1.
                bool bRound = false, bOth = false, bDisc = false, bCessper = false, bStatecess = false, bStatecessamt = false;
                // Collects the GROUP BY entries for every non-aggregated expression added to the
                // inner SELECT. Each entry starts with a comma, and the full text is appended
                // after the fixed grouping columns near the end.
                string sStatecessamt = string.Empty, sGroupBy = string.Empty;

                // Defaults for the three post-accounts settings. Only the non-item branch
                // overwrites them through GetBodyFieldsPostAccountsValue. There their text is
                // pasted into SQL string literals, so a "YES"/"NO" comparison happens inside the
                // query as well as here.
                string sIncludeOtherChargesvalue = "NO", sIncludeDiscountvalue = "NO", sIncludeCesspervalue = "NO";

                // Maps parameter names to a table and column. When it is null or empty, every
                // column string above stays empty and the query falls back to zeros and line
                // amounts.
                List<GSTFieldsMapping> gstfieldmapping = _InvoiceReturns.VoucherMapping;

                if (gstfieldmapping != null && gstfieldmapping.Count > 0)
                {
                    // Names are trimmed first so that the exact string comparisons below still
                    // match names stored with padding.
                    gstfieldmapping.ForEach(delegate (GSTFieldsMapping x)
                    {
                        x.sParameterName = x.sParameterName.Trim();
                    });
                    // Holds the crt and srt entries, which feed the CGST and SGST columns despite
                    // the variable name. Each filtered list below holds the entries for one
                    // parameter name, and only its first entry is ever used.
                    List<GSTFieldsMapping> IGSTPerfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> TCodefieldMapping = gstfieldmapping.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> CessfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> taxfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> roundfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> otherfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> discountfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> cesspercentfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> statecessfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> statecesspercentfieldMapping = gstfieldmapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    // For crt and srt, the reference is built from the first matching entry. For
                    // example, sTableName "T_", year 3 and sColumn "Rate" give "T_3.Rate". An
                    // entry with an empty column leaves the string empty, which the SELECT treats
                    // as unmapped.
                    if (IGSTPerfieldMapping.Count > 0)
                    {
                        if (IGSTPerfieldMapping.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(IGSTPerfieldMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            sCGSTPerqty = IGSTPerfieldMapping.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYearId.ToString() + '.' + IGSTPerfieldMapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (IGSTPerfieldMapping.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(IGSTPerfieldMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            sSGSTPerqty = IGSTPerfieldMapping.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYearId.ToString() + '.' + IGSTPerfieldMapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    // irt becomes sTCodename, which is selected as IGSTRate. The amount column is
                    // found later from the same text with "Input" replaced by "Val", and every
                    // mapped rate/amount pair is derived that way.
                    if (TCodefieldMapping.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(TCodefieldMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            sTCodename = TCodefieldMapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYearId.ToString() + '.' + TCodefieldMapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }
                    // csrt becomes sCessqty. Its own column is reported as CessRate, and its "Val"
                    // form is one of the terms summed into Cess.
                    if (CessfieldMapping.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(CessfieldMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            sCessqty = CessfieldMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYearId.ToString() + '.' + CessfieldMapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }
                    // txval becomes sTaxvalueqty. When set, TaxableValue and InvValue use this
                    // mapped amount instead of dividing the tax amount by the rate.
                    if (taxfieldMapping.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(taxfieldMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            sTaxvalueqty = taxfieldMapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYearId.ToString() + '.' + taxfieldMapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }
                    // A round-off mapping counts only when iHBSFM is 3 or 4. With 3 the column
                    // name is kept but bRound stays false, so RoundOff is still emitted as 0. With
                    // 4 the value is read per row and bFooterRoundOff becomes 1.
                    if (roundfieldMapping.Count > 0)
                    {
                        if (roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                sRoundingqty = roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYearId.ToString() + '.' + roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }
                            if (roundfieldMapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                bRound = true;
                            }
                        }
                    }

                    // Other charges follow the same 3/4 rule, but with different output. With 4
                    // the column is read per row. With 3 a correlated subquery sums the column
                    // over all body lines of the same header.
                    if (otherfieldMapping.Count > 0)
                    {
                        if (otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                 sOtherqty = otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYearId.ToString() + '.' + otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }
                            if (otherfieldMapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                bOth = true;
                            }
                        }
                    }

                    // For discount, only iHBSFM 4 leads to the value being read. With 3,
                    // sDiscountqty is filled but the SELECT still emits a zero Discount.
                    if (discountfieldMapping.Count > 0)
                    {
                        if (discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sDiscountqty = discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYearId.ToString() + '.' + discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }
                            if (discountfieldMapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                bDisc = true;
                            }
                        }
                    }
                    // CesNonAdVal feeds only the summed Cess column. It has no rate column of its
                    // own.
                    if (cesspercentfieldMapping.Count > 0)
                    {
                        if (cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCesspertqty = cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYearId.ToString() + '.' + cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }
                            if (cesspercentfieldMapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                bCessper = true;
                            }
                        }
                    }
                    // StateCes supplies the StateCesRate column, and its "Val" form is added into
                    // Cess.
                    if (statecessfieldMapping.Count > 0)
                    {
                        if (statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sStatecess = statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYearId.ToString() + '.' + statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                            if (statecessfieldMapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                bStatecess = true;
                            }
                        }
                    }
                    // StateCesNonAdvlAmt, like CesNonAdVal, only adds its "Val" amount into the
                    // Cess sum.
                    if (statecesspercentfieldMapping.Count > 0)
                    {
                        if (statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sStatecessamt = statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYearId.ToString() + '.' + statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                            if (statecesspercentfieldMapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                bStatecessamt = true;
                            }
                        }
                    }
                }
                else
                {
                    // With no mapping, every column string and flag stays at its default. The item
                    // branch then reports zero taxes, zero TaxableValue and an InvValue taken from
                    // the line amount mAmount2.
                    _Vouchers = new List<CDNRCDNURInvoices>();
                }

                // A separate shipping master is used only when both a positive tag index and a
                // master name are present. The same pair of checks guards the SELECT columns, the
                // join and the GROUP BY columns, so all three stay consistent.
                int iShipAddIsASeperateMaster = _InvoiceReturns.iShipAddIsASeperateMaster;
                string sShipAddIsASeperateMaster = _InvoiceReturns.sShipAddIsASeperateMasterName;

                string sWhereCondition = string.Empty;
                // Blank or whitespace-only text is ignored. Any other text is appended verbatim
                // after the built-in filters, so it must start with its own AND.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sWhereCondition = _InvoiceReturns.sWhereCondition;
                }

                // The query is appended in one pass. First comes the outer column list, then the
                // inner grouped SELECT (aliased a, one row per body line), then the outer join on
                // the referenced voucher type and the ordering.
                StringBuilder _SqlCmdText = new StringBuilder();

                // For CN-Sales, the reference name and date come from the outer join of
                // cCore_Vouchers on the abbreviation split from the reference number. Other
                // business types keep the number but leave RefAdjVName and RefAdjDate empty.
                if (_InvoiceReturns.sBusinessType == "CN-Sales")
                {
                    _SqlCmdText.AppendFormat("SELECT a.iHeaderId,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,a.AdjInvNo RefAdjNo, a.AdjInvDate RefAdjDate,cCore_Vouchers_{0}.sName RefAdjVName,0 IsAdjInvFiled,", iYearId);
                    // NatureofDocument and DocType fall back to 'Credit Note' and 'C' when the
                    // inner value is NULL or empty, which happens when the masked voucher type
                    // matches none of the listed values.
                    _SqlCmdText.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Credit Note' END as NatureofDocument,");
                    _SqlCmdText.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'C' END as DocType,");
                }
                else
                {
                    _SqlCmdText.AppendFormat("SELECT a.iHeaderId,ISNULL(cCore_Vouchers_{0}.iVoucherType,0) RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,0 IsAdjInvFiled,", iYearId);
                    // Same fallback as the CN-Sales case, but with 'Debit Note' and 'D' as
                    // defaults.
                    _SqlCmdText.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Debit Note' END as NatureofDocument,");
                    _SqlCmdText.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'D' END as DocType,");
                }
                // ReverseCharge is 'Y' only when the inner ProdCategory is exactly 'Reverse
                // Charge'. A NULL category counts as empty and gives 'N'.
                _SqlCmdText.Append("a.AdjInvVt, a.AdjInvNo, a.AdjInvDate,CASE WHEN (ISNULL(a.ProdCategory,'') = 'Reverse Charge') THEN 'Y' ELSE 'N' END as ReverseCharge,");
                _SqlCmdText.Append("a.ValidAdjInvNo,a.CVState,a.CViState,");
                // NumericPrefix is 1 when the voucher number contains no non-digit character.
                // "105" gives 1 and "SI/105" gives 0; an empty number also gives 1, because it has
                // no non-digit either.
                _SqlCmdText.Append("CASE WHEN (a.InvNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                // The business type text is embedded as a SQL literal column named Document.
                // Single quotes are doubled so that a value containing an apostrophe stays inside
                // the literal, and null becomes an empty string.
                _SqlCmdText.Append("'" + (_InvoiceReturns.sBusinessType ?? "").Replace("'", "''") + "' Document, a.AdjInvValue,a.VType,a.ShippingTagName,a.ShippingTagCode,a.GSTIN,a.ValidGSTIN,1 ValidAdjustment,a.VName,");
                _SqlCmdText.Append("a.InvNo,a.InvDate,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.TypeofTaxpayers,");
                _SqlCmdText.Append("a.EcomType,a.EcomTIN,a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CGST,a.SGST,a.IGST,a.RoundOff,a.OtherCharges,a.Discount,");
                // A positive inner TaxableValue is kept. Otherwise it is rebuilt from tax and
                // rate: IGSTRate 18 with IGST 180 gives 100 / 18 * 180 = 1000. Without IGST,
                // CGSTRate 9 + SGSTRate 9 with CGST 90 + SGST 90 gives the same 1000. NULLIF turns
                // a zero divisor into NULL, and ISNULL then yields 0 instead of a division error.
                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,");
                if (_VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    // For item vouchers, Rate is IGSTRate when positive, else CGSTRate + SGSTRate
                    // rounded to two decimals. ValidRate is 1 only when that rate is one of the
                    // listed values. For example 2.5 + 2.5 gives 5.00 and is valid, while 4 + 4
                    // gives 8.00 and is flagged 0.
                    _SqlCmdText.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // For non-item vouchers the combined CGST+SGST rate is snapped to the nearest
                    // listed band, and ValidRate is always 1. Traced cases: 0.05+0.05 = 0.10 gives
                    // 0.10; 0.2+0.3 = 0.5 gives 0.25; 0.75+0.75 = 1.5 gives 1.50; 2.5+2.5 = 5
                    // gives 5.00; 3.5+3.5 = 7 gives 7.50. Sums that fit no band, such as 9+9 = 18
                    // or exactly 6, fall to the last case and become each part rounded to a whole
                    // number, added.
                    _SqlCmdText.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                _SqlCmdText.AppendFormat("a.HSN,a.Product,a.ProductCode,a.ProdType,a.Quantity,a.Units,a.FUnits,");
                // When the inner row has no category, any positive rate makes it 'Normal'.
                // Otherwise the category is looked up on the referenced document through
                // vGST_GetTopProduct. An Exempted, Nil or Non-GST line is preferred, taking the
                // first by iBodyId; failing that, the top line's category is used.
                _SqlCmdText.AppendFormat("CASE WHEN (a.ProdCategory <> '') THEN a.ProdCategory WHEN ((ISNULL(a.IGSTRate,0) + ISNULL(a.CGSTRate,0) + ISNULL(a.SGSTRate,0)) > 0) THEN 'Normal' ELSE (CASE WHEN ((select COUNT(*) from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName AND ProductCategory IN ('Exempted','Nil','Non-GST')) > 0) THEN (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName AND ProductCategory IN ('Exempted','Nil','Non-GST') ORDER BY iBodyId) ELSE (select TOP 1 ProductCategory from vGST_GetTopProduct_{0} WHERE VoucherNo=a.AdjInvNo and VName=cCore_Vouchers_{0}.sName) END) END as ProdCategory,", iYearId);
                // IsEXPInvoice is 1 when the referenced voucher type has a GST section named
                // 'EXP', and NULL otherwise, since the subquery then returns no row.
                _SqlCmdText.AppendFormat("a.Cess,a.BusinessType,a.URType,a.CustBType,(select 1 from cGST_Sections_{0} where iVoucherType= cCore_Vouchers_{0}.iVoucherType and sSectionName='EXP') as IsEXPInvoice, ", iYearId);
                _SqlCmdText.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                // iStatus is always 1. iFilingStatus comes from the inner bit extraction on
                // iGSTFlag.
                _SqlCmdText.Append("a.PreGST,1 iStatus,iFilingStatus");
                // Start of the inner query. Every column the outer list reads as a.X must be
                // produced here under the same alias, or the statement fails.
                _SqlCmdText.AppendFormat(" FROM ( ");
                // bookac is the booking party, read from either the account or the sub-ledger
                // master depending on bSubLedger. vAcct is the account on the line's iCode,
                // reported as SalesPurAccount.
                _SqlCmdText.AppendFormat(" select tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,", iYearId);
                // The date conversion function depends on bFocusOnlineReport. The same choice is
                // repeated for AdjInvDate so that both dates share one format.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    _SqlCmdText.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                else
                {
                    _SqlCmdText.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYearId);
                }
                // With a shipping master, the name and code come from shipAcct, and GSTIN and its
                // validity are checked against the shipping party. A ship code of 'NA' means the
                // booking account's GSTIN is used instead.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMaster))
                {
                    _SqlCmdText.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                    // The ValidGSTIN rule is applied to whichever GSTIN was chosen. BusinessTypes
                    // 0, or 2 with TypeofTaxpayers 8 or 14, is valid only when a GSTIN is present.
                    // Other cases of BusinessTypes 1 or 2 are valid only when it is absent. For
                    // example, BusinessTypes 1 with an empty GSTIN gives 1.
                    _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND ((ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14) OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,");
                }
                else
                {
                    // Without a shipping master the shipping columns are empty literals, and GSTIN
                    // and its validity come from the booking account with the same rule as above.
                    _SqlCmdText.Append("'' ShippingTagName,'' ShippingTagCode,");
                    _SqlCmdText.AppendFormat(" ISNULL(bookac.GSTIN,'') GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,");
                    _SqlCmdText.AppendFormat(" CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,");
                }
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && _VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() <= 0)
                {

                }
                else
                {
                    // theader.inum holds "type:number" for the referenced document and is split at
                    // the first colon. "SI:105" gives AdjInvVt "SI" and AdjInvNo "105". With no
                    // colon, CHARINDEX is 0, so AdjInvVt is empty and AdjInvNo is the whole text.
                    // AdjInvVt is what the outer join matches against cCore_Vouchers.sAbbr.
                    _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,0,CHARINDEX(':',theader.inum))) ELSE '' END as AdjInvVt,CASE WHEN (ISNULL(theader.inum, '') <> '') THEN (SUBSTRING(theader.inum,CHARINDEX(':',theader.inum) + 1,LEN(theader.inum))) ELSE '' END as AdjInvNo,");
                    // ValidAdjInvNo is 1 whenever a reference is present. AdjInvValue is the
                    // absolute referenced value rounded to two places. PreGST is 'Y' when the
                    // referenced date is below the same fixed date threshold that the WHERE clause
                    // applies to the note's own date.
                    _SqlCmdText.AppendFormat(" CASE WHEN(ISNULL(theader.inum, '') <> '') THEN 1 ELSE 0 END as ValidAdjInvNo,CAST(ISNULL(ABS(theader.val),0) as decimal(20,2)) AdjInvValue,CASE WHEN (theader.idt < 132187905) THEN 'Y' ELSE 'N' END as PreGST,");
                    if (!_InvoiceReturns.bFocusOnlineReport)
                    {
                        _SqlCmdText.AppendFormat("dbo.fGST_GetDate(theader.idt) AdjInvDate,");
                    }
                    else
                    {
                        _SqlCmdText.AppendFormat("dbo.fGST_GetDateMonth(theader.idt) AdjInvDate,");
                    }
                    // ReasonForIssuingNote codes 0 to 5 map to the labelled texts, and any other
                    // value to '07-Others'. A NULL reason is read as 0 and becomes '01-Sales
                    // Return'.
                    _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,");
                }
                // CVState is the formatted state of the booking party, or empty when it has no
                // positive state code. CViState is the numeric code, with an empty string and NULL
                // both turned into 0.
                _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(bookac.GSTStateName) ELSE '' END AS CVState, CASE WHEN bookac.GSTStateName = '' THEN 0 ELSE ISNULL(bookac.GSTStateName, 0) END CViState,");
                // Masking with 0xff00 keeps only bits 8 to 15 of the voucher type before
                // comparing. For example, 4097 (0x1001) masks to 4096 and becomes 'Credit Note'.
                // Unmatched types give an empty string, which the outer query replaces with its
                // default.
                _SqlCmdText.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYearId);
                // DocType mirrors the NatureofDocument mapping with single letters D, C and R,
                // using the same masked voucher type.
                _SqlCmdText.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1793)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYearId);
                // Place of supply comes from the state selected in the voucher header's
                // PlaceofSupply field. A missing or non-positive TIN gives an empty name,
                // iPlaceofSupply 0 and ValidPlaceofSupply 0.
                _SqlCmdText.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply, CASE WHEN (ISNULL(vmCore_State.TIN, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply, ");
                _SqlCmdText.AppendFormat(" 1 ValidInvValue,");
                // The amendment columns are fixed literals, so rows never appear amended here.
                // SuspendedDoc uses bSuspended in a CASE outside any aggregate, which is why that
                // column is added to the GROUP BY right after.
                _SqlCmdText.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYearId);
                _SqlCmdText.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,");
                sGroupBy += string.Format(",tCore_Header_{0}.bSuspended", iYearId);
                // Item-voucher branch: tax columns come from the mapped fields, and product, HSN,
                // unit and quantity columns come from the inventory line.
                if (_VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    _SqlCmdText.AppendFormat(" 0 InclusiveTax,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYearId);
                    // When HSN-based item typing is enabled, an HSN/SAC code starting with "99" is
                    // a Service. "998314" gives Service; "8471" and "1299" (where "99" is found at
                    // position 3, not 1) give Goods. Otherwise iProductType 1 means Service.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        _SqlCmdText.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    else
                    {
                        _SqlCmdText.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,");
                    }
                    // The product's category code is translated to text, with NULL or 0 treated as
                    // 'Normal' and unknown codes as an empty string.
                    _SqlCmdText.AppendFormat(" CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,");
                    // bReportUOM selects the product's default base unit with the base quantity;
                    // otherwise the line's own unit and quantity are used. Quantities are reported
                    // as absolute values rounded to two places.
                    if (_Prefrences.bReportUOM)
                    {
                        _SqlCmdText.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,");
                        _SqlCmdText.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    else
                    {
                        _SqlCmdText.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,");
                        _SqlCmdText.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYearId);
                    }
                    // With bReportTransCurrency the mapped amounts are taken as stored. Otherwise
                    // every amount is multiplied by mCurrency.fExchangeRate, with 1 used when the
                    // line has no FX row. For example, IGST 50 at rate 80 is reported as 4000.
                    // Rates are never scaled.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // Four cases by mapping: IGST, CGST and SGST all mapped; IGST only; CGST
                        // and SGST only; or neither. Each emits the same six tax columns and an
                        // InvValue, so the outer query always finds them.
                        if ((!string.IsNullOrEmpty(sCGSTPerqty) && !string.IsNullOrEmpty(sSGSTPerqty)) && !string.IsNullOrEmpty(sTCodename))
                        {
                            // Each rate column is read as mapped, and its amount from the same
                            // reference with "Input" replaced by "Val". CGST and SGST rates keep
                            // three decimals so that half rates such as 2.5 survive.
                            _SqlCmdText.AppendFormat("CAST(ISNULL(" + sTCodename + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTPerqty + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTPerqty + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                // With no taxable mapping, TaxableValue is tax / rate * 100: IGST
                                // rate 18 with amount 90 gives 500. When IGST is zero, the
                                // CGST+SGST sums are used instead, so 9+9 with 45+45 also gives
                                // 500. A zero rate sum becomes NULL through NULLIF and ends as 0.
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                // InvValue is the line amount mAmount2 when all three rates are
                                // zero. Otherwise it is the absolute tax plus the derived taxable
                                // value. In the example above that is 90 + 500 = 590.
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sTCodename + ",0) + ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                // With a taxable mapping, InvValue adds the mapped taxable amount
                                // to the absolute tax instead of deriving it, for example 90 + 500
                                // = 590. The zero-rate fallback to mAmount2 is unchanged.
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sTCodename + ",0) + ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            // Every rate and amount referenced outside SUM must be grouped by the
                            // same ISNULL expression used in the SELECT. Otherwise SQL rejects the
                            // query.
                            sGroupBy = sGroupBy + ",ISNULL(" + sTCodename + ",0),ISNULL(" + sCGSTPerqty + ",0),ISNULL(" + sSGSTPerqty + ",0),ISNULL(" + sTCodename.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sTCodename))
                        {
                            // IGST-only mapping: CGST and SGST columns and their rates are literal
                            // zeros, and only the IGST rate and amount are grouped.
                            _SqlCmdText.AppendFormat("CAST(ISNULL(" + sTCodename + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                // Derived taxable value for IGST only, for example rate 12 with
                                // amount 60 gives 500.
                                _SqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            sGroupBy = sGroupBy + ",ISNULL(" + sTCodename + ",0),ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTPerqty) && !string.IsNullOrEmpty(sSGSTPerqty))
                        {
                            // CGST/SGST-only mapping: IGST is zero, and taxable value and invoice
                            // value are derived from the summed CGST and SGST rates and amounts.
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTPerqty + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTPerqty + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                _SqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sGroupBy = sGroupBy + ",ISNULL(" + sCGSTPerqty + ",0),ISNULL(" + sSGSTPerqty + ",0),ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // Nothing mapped: all tax columns are zero, and InvValue is simply the
                            // absolute line amount.
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,");
                            _SqlCmdText.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYearId);
                        }

                        // Exactly one TaxableValue column must come out of each mapping
                        // combination. A mapped taxable field is emitted here. When nothing at all
                        // is mapped, a zero is emitted. In the remaining cases it was already
                        // derived inside the tax branch above.
                        if (!string.IsNullOrEmpty(sTaxvalueqty))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTPerqty) && string.IsNullOrEmpty(sSGSTPerqty) && string.IsNullOrEmpty(sTCodename) && string.IsNullOrEmpty(sTaxvalueqty))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        // RoundOff is read only when the mapping has iHBSFM 4 and a column. With 4
                        // but no column, it is zero with the footer flag still 1.
                        if (bRound)
                        {
                            if (!string.IsNullOrEmpty(sRoundingqty))
                            {
                                _SqlCmdText.AppendFormat("CAST(ISNULL(" + sRoundingqty.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sRoundingqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                _SqlCmdText.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            _SqlCmdText.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            _SqlCmdText.Append("0 bFooterRoundOff,");
                        }

                        // Other charges read per row (iHBSFM 4) are grouped like any other column.
                        // The iHBSFM 3 form is a scalar subquery and needs no grouping.
                        if (!string.IsNullOrEmpty(sOtherqty))
                        {
                            if (bOth)
                            {
                                _SqlCmdText.AppendFormat("CAST(ISNULL(" + sOtherqty.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sOtherqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The mapped reference is re-pointed at the subquery's alias idoth
                                // when it names tCore_IndtaBodyScreenData for this year. The
                                // subquery then sums the column over every body line of the
                                // current header, so each line of a voucher shows the same header
                                // total.
                                _SqlCmdText.AppendFormat("(select CAST(ISNULL(SUM(" + sOtherqty.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        // The footer flag follows bOth alone, so it can be 1 even when no
                        // other-charges column was mapped.
                        if (bOth)
                        {
                            _SqlCmdText.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            _SqlCmdText.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountqty))
                        {
                            if (bDisc)
                            {
                                // Discount is negated so that it reduces totals. A mapped value of
                                // 50 is reported as -50.
                                _SqlCmdText.AppendFormat("CAST(ISNULL(" + sDiscountqty.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sDiscountqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDisc)
                        {
                            _SqlCmdText.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            _SqlCmdText.Append("0 bFooterDiscount,");
                        }

                        // Every mapped cess amount is collected into one list and added into a
                        // single Cess column. Cess 10 with state cess 5 gives "(… + …) Cess" = 15.
                        // Only csrt and StateCes contribute rate columns.
                        List<string> cessqtylist = new List<string>();
                        if (!string.IsNullOrEmpty(sCessqty))
                        {
                            cessqtylist.Add("CAST(ISNULL(" + sCessqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            _SqlCmdText.Append("CAST(ISNULL(" + sCessqty + ",0) as decimal(20,2)) CessRate,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sCessqty + ",0),ISNULL(" + sCessqty.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCesspertqty))
                        {
                            cessqtylist.Add("CAST(ISNULL(" + sCesspertqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy = sGroupBy + ",ISNULL(" + sCesspertqty.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStatecess))
                        {
                            cessqtylist.Add("CAST(ISNULL(" + sStatecess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            _SqlCmdText.Append("CAST(ISNULL(" + sStatecess + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sStatecess + ",0),ISNULL(" + sStatecess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sStatecessamt))
                        {
                            cessqtylist.Add("CAST(ISNULL(" + sStatecessamt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy = sGroupBy + ",ISNULL(" + sStatecessamt.Replace("Input", "Val") + ",0)";
                        }
                        if (cessqtylist.Count > 0)
                        {
                            string cessqtynew = "(" + string.Join(" + ", cessqtylist) + ")";
                            // Cess is the last item of this branch and has no trailing comma; the
                            // separator is added with the custom data columns after the branch.
                            _SqlCmdText.AppendFormat("{0} Cess", cessqtynew);
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        // fExchangeRate is grouped even though this branch does not scale by it,
                        // so the grouping is the same in both currency modes.
                        sGroupBy = sGroupBy + ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        // Same four mapping cases as above, but each amount is multiplied by the
                        // exchange rate. Rates stay unscaled, so a derived taxable value such as
                        // 100 / 18 * (80 * 90) = 40000 is in converted units.
                        if ((!string.IsNullOrEmpty(sCGSTPerqty) && !string.IsNullOrEmpty(sSGSTPerqty)) && !string.IsNullOrEmpty(sTCodename))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(" + sTCodename + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTCodename.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTPerqty + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTPerqty + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                // The exchange rate multiplies only the summed tax amount inside
                                // the division, so the derived taxable value is converted while
                                // the rate stays a percentage.
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,");
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sTCodename + ",0) + ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYearId);
                            }
                            else
                            {
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sTCodename + ",0) + ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + sTCodename + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYearId);
                            }
                            sGroupBy = sGroupBy + ",ISNULL(" + sTCodename + ",0),ISNULL(" + sCGSTPerqty + ",0),ISNULL(" + sSGSTPerqty + ",0),ISNULL(" + sTCodename.Replace("Input", "Val") + ",0),ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sTCodename))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(" + sTCodename + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTCodename.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                _SqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,");
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sTCodename + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sTCodename.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(" + sTCodename + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYearId);
                            }
                            sGroupBy = sGroupBy + ",ISNULL(" + sTCodename + ",0),ISNULL(" + sTCodename.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(sCGSTPerqty) && !string.IsNullOrEmpty(sSGSTPerqty))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + sCGSTPerqty + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + sSGSTPerqty + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(sTaxvalueqty))
                            {
                                _SqlCmdText.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,");
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + sCGSTPerqty + ") as decimal(20, 2)) + cast(SUM(" + sSGSTPerqty + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sCGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + sSGSTPerqty.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYearId);
                            }
                            else
                            {
                                _SqlCmdText.AppendFormat("CASE WHEN ((ISNULL(" + sCGSTPerqty + ",0) + ISNULL(" + sSGSTPerqty + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYearId);
                            }
                            sGroupBy = sGroupBy + ",ISNULL(" + sCGSTPerqty + ",0),ISNULL(" + sSGSTPerqty + ",0),ISNULL(" + sCGSTPerqty.Replace("Input", "Val") + ",0),ISNULL(" + sSGSTPerqty.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,");
                            _SqlCmdText.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYearId);
                        }

                        if (!string.IsNullOrEmpty(sTaxvalueqty))
                        {
                            // A mapped taxable value is converted by the same rate as the taxes,
                            // keeping InvValue and TaxableValue in one currency.
                            _SqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sTaxvalueqty.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(sCGSTPerqty) && string.IsNullOrEmpty(sSGSTPerqty) && string.IsNullOrEmpty(sTCodename) && string.IsNullOrEmpty(sTaxvalueqty))
                        {
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ");
                        }

                        if (bRound)
                        {
                            if (!string.IsNullOrEmpty(sRoundingqty))
                            {
                                _SqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sRoundingqty.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sRoundingqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                _SqlCmdText.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            _SqlCmdText.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            _SqlCmdText.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(sOtherqty))
                        {
                            if (bOth)
                            {
                                _SqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sOtherqty.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sOtherqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // The header-total subquery refers to mCurrency of the outer row,
                                // so the whole voucher's other charges are converted at the
                                // current line's rate.
                                _SqlCmdText.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + sOtherqty.Replace("tCore_IndtaBodyScreenData_" + iYearId, "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId);
                            }
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bOth)
                        {
                            _SqlCmdText.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            _SqlCmdText.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscountqty))
                        {
                            if (bDisc)
                            {
                                _SqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscountqty.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,");
                                sGroupBy = sGroupBy + ",ISNULL(" + sDiscountqty.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bDisc)
                        {
                            _SqlCmdText.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            _SqlCmdText.Append("0 bFooterDiscount,");
                        }

                        // Converted counterpart of the cess sum above: each cess term is scaled
                        // separately before being added.
                        List<string> cessqtylst = new List<string>();
                        if (!string.IsNullOrEmpty(sCessqty))
                        {
                            cessqtylst.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCessqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            _SqlCmdText.Append("CAST(ISNULL(" + sCessqty + ",0) as decimal(20,2)) CessRate,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sCessqty + ",0),ISNULL(" + sCessqty.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCesspertqty))
                        {
                            cessqtylst.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCesspertqty.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy = sGroupBy + ",ISNULL(" + sCesspertqty.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(sStatecess))
                        {
                            cessqtylst.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStatecess.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            _SqlCmdText.Append("CAST(ISNULL(" + sStatecess + ",0) as decimal(20,2)) StateCesRate,");
                            sGroupBy = sGroupBy + ",ISNULL(" + sStatecess + ",0),ISNULL(" + sStatecess.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sStatecessamt))
                        {
                            cessqtylst.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sStatecessamt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupBy = sGroupBy + ",ISNULL(" + sStatecessamt.Replace("Input", "Val") + ",0)";
                        }
                        if (cessqtylst.Count > 0)
                        {
                            string cessqty1 = "(" + string.Join(" + ", cessqtylst) + ")";
                            _SqlCmdText.AppendFormat("{0} Cess", cessqty1);
                        }
                        else
                        {
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        sGroupBy = sGroupBy + ",mCurrency.fExchangeRate";
                    }
                    // The product columns and the line's iSerialNo join the grouping, because they
                    // appear unaggregated in the product, HSN and category expressions.
                    sGroupBy = sGroupBy + string.Format(",vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.sCode,tCore_Data_{0}.iSerialNo", iYearId);
                    // The grouped unit and quantity columns must match the ones chosen for the
                    // SELECT under the same bReportUOM switch.
                    if (_Prefrences.bReportUOM)
                    {
                        sGroupBy = sGroupBy + string.Format(",tCore_Indta_{0}.fQuantityInBase,vmCore_Product.iDefaultBaseUnitName", iYearId);
                    }
                    else
                    {
                        sGroupBy = sGroupBy + string.Format(",tCore_Indta_{0}.fQuantity,mCore_Units.sName", iYearId);
                    }
                }
                else
                {
                    // Non-item branch: tax amounts are read directly from the voucher's body table
                    // (tbody.crt, srt, irt, csrt), and rates are derived from them against the
                    // line amount.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0)
                        {

                        }
                        else
                        {
                            // Product details do not apply here, so fixed placeholders fill the
                            // columns the outer query expects, with 'Y' for HSN and units and zero
                            // quantity.
                            _SqlCmdText.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,'Y' HSN,'' Product,'' ProdType,'' ProductCode,'' ProdCategory,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            _SqlCmdText.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,");
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            _SqlCmdText.Append("0 bFooterRoundOff,");
                            // Other charges are the sum of the absolute amounts of the voucher's
                            // body lines flagged OtherCharges = 1. The same flag later removes
                            // those lines from the main result for CN-Sales and DN-Sales.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref error))
                            {
                                _SqlCmdText.AppendFormat("(select CAST(ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId, _InvoiceReturns.iVoucherType);
                            }
                            else
                            {
                                _SqlCmdText.Append("0 OtherCharges,");
                            }
                            _SqlCmdText.Append("0 bFooterOthChg,");
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            _SqlCmdText.Append("0 bFooterDiscount,");
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            // sTaxValueqty stays empty in this branch, so the TaxableValue
                            // fallback appends nothing to the summed amount.
                            string sIncludeOtherChargesBlockvalue = string.Empty, sIncludeCesspervalueBlockvalue = string.Empty;
                            string sTaxValueqty = string.Empty;
                            // Fills the three "YES"/"NO" settings for this voucher type. These
                            // decide how inclusive-tax rates are computed below.
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sIncludeOtherChargesvalue, ref sIncludeDiscountvalue, ref sIncludeCesspervalue, ref error);
                            // When cess is included, csrt is added to the denominator of the
                            // inclusive-rate formulas as well.
                            if (sIncludeCesspervalue == "YES")
                            {
                                sIncludeCesspervalueBlockvalue = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            // The taxable-value expression subtracts taxes only when it sees "NO".
                            // That is set only when both other charges and discount are "NO"; in
                            // every other case the amount is used unchanged.
                            if (sIncludeOtherChargesvalue == "NO" && sIncludeDiscountvalue == "NO")
                            {
                                sIncludeOtherChargesBlockvalue = sIncludeOtherChargesvalue;
                            }

                            // Exclusive tax (InclusiveTax 0): IGSTRate is 100 * irt / |amount|, so
                            // irt 90 on 500 gives 18. Inclusive tax with discount "NO" or empty:
                            // irt / (amount − irt − csrt) * 100, so 90 on 590 gives 18. Other
                            // inclusive cases first add all three taxes, and cess when included,
                            // to the amount. Amounts here come from the FX table's mFxAmount2.
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeDiscountvalue + "' = 'NO' OR '" + sIncludeDiscountvalue + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                            // CGSTRate follows the same scheme but is keyed on the other-charges
                            // setting. In the inclusive case it subtracts crt, srt and csrt. For
                            // example crt 45 on an amount of 590 with srt 45 and csrt 0 gives 45 /
                            // 500 * 100 = 9.
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeOtherChargesvalue + "' = 'NO' OR '" + sIncludeOtherChargesvalue + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeOtherChargesvalue + "' = 'NO' OR '" + sIncludeOtherChargesvalue + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            // CessRate uses the cess setting, and in the inclusive case subtracts
                            // all four tax amounts from the line amount before dividing.
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeCesspervalue + "' = 'NO' OR '" + sIncludeCesspervalue + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // InvValue is the summed absolute amount. TaxableValue equals it
                            // unless the tax is inclusive and the block value is "NO". In that
                            // case all four taxes are subtracted, so 590 − 90 = 500.
                            _SqlCmdText.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sIncludeOtherChargesBlockvalue + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sTaxValueqty + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            _SqlCmdText.AppendFormat(" CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess");
                            // InclusiveTax appears in CASE conditions outside aggregates and so
                            // must be grouped. This is added only when the columns above were
                            // actually emitted.
                            sGroupBy = sGroupBy + ",theader.InclusiveTax";
                        }
                        // The raw tax amounts and the FX amount are used unaggregated inside the
                        // rate and taxable expressions, so each is grouped.
                        sGroupBy = sGroupBy + ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                        sGroupBy = sGroupBy + ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                    else
                    {
                        if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0)
                        {

                        }
                        else
                        {
                            // Converted counterpart of the non-item branch. Amounts come from
                            // tCore_Data mAmount2, and the tax amounts are scaled by the exchange
                            // rate, defaulting to 1.
                            _SqlCmdText.Append("ISNULL(theader.InclusiveTax,0) InclusiveTax,'Y' HSN,'' Product,'' ProdType,'' ProductCode,'' ProdCategory,CAST(0 as decimal(20, 2)) Quantity,'Y' Units,'Y' FUnits,");
                            _SqlCmdText.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,");
                            _SqlCmdText.AppendFormat("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            _SqlCmdText.Append("0 bFooterRoundOff,");
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref error))
                            {
                                // Other charges use the same flagged-line subquery, converted with
                                // the current line's exchange rate.
                                _SqlCmdText.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYearId, _InvoiceReturns.iVoucherType);
                            }
                            else
                            {
                                _SqlCmdText.Append("0 OtherCharges,");
                            }
                            _SqlCmdText.Append("0 bFooterOthChg,");
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            _SqlCmdText.Append("0 bFooterDiscount,");
                            _SqlCmdText.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            string sIncludeOtherChargesBlockvalue = string.Empty, sIncludeCesspervalueBlockvalue = string.Empty;
                            string sTaxValueqty = string.Empty;
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sIncludeOtherChargesvalue, ref sIncludeDiscountvalue, ref sIncludeCesspervalue, ref error);
                            if (sIncludeCesspervalue == "YES")
                            {
                                sIncludeCesspervalueBlockvalue = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if (sIncludeOtherChargesvalue == "NO" && sIncludeDiscountvalue == "NO")
                            {
                                sIncludeOtherChargesBlockvalue = sIncludeOtherChargesvalue;
                            }

                            // Exclusive tax: rate = 100 * (exchange rate * irt) / |mAmount2|. With
                            // no FX row the rate is 1, so irt 90 on 500 gives 18. The inclusive
                            // formulas match the branch above but divide by mAmount2.
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeDiscountvalue + "' = 'NO' OR '" + sIncludeDiscountvalue + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYearId);
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeOtherChargesvalue + "' = 'NO' OR '" + sIncludeOtherChargesvalue + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYearId);
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeOtherChargesvalue + "' = 'NO' OR '" + sIncludeOtherChargesvalue + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYearId);
                            _SqlCmdText.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sIncludeCesspervalue + "' = 'NO' OR '" + sIncludeCesspervalue + "' = '') THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sIncludeCesspervalueBlockvalue + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYearId);
                            // InvValue and TaxableValue are built as in the branch above, but from
                            // tCore_Data mAmount2.
                            _SqlCmdText.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sIncludeOtherChargesBlockvalue + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sTaxValueqty + ") END),0) as decimal(20,2)) TaxableValue,", iYearId);
                            // Cess is the converted sum of csrt, and is again the last column of
                            // the branch, without a trailing comma.
                            _SqlCmdText.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess");
                            sGroupBy = sGroupBy + ",theader.InclusiveTax";
                        }
                        sGroupBy = sGroupBy + ",mCurrency.fExchangeRate";
                        sGroupBy = sGroupBy + ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                }
                // All branches end with the Cess column and no comma. The empty case appends only
                // the comma that separates Cess from BusinessType. Custom column text is placed
                // directly after Cess, so it must begin with its own separator.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    _SqlCmdText.AppendFormat(_InvoiceReturns.sDataColumns + ",");
                }
                else
                {
                    _SqlCmdText.AppendFormat(",");
                }
                // The booking party's BusinessTypes code 0 to 3 gives B2B, B2C, EXP or IMP. URType
                // distinguishes only B2B and B2CL. CustBType is 'EXP' for BusinessTypes 2 with
                // TypeofTaxpayers 10.
                _SqlCmdText.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType, CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 2 AND ISNULL(bookac.TypeofTaxpayers, 0) = 10) THEN 'EXP' ELSE '' END as CustBType ");
                // Bits 4 to 7 of iGSTFlag form the filing status. For example 53 & 0xF0 = 48, and
                // 48 / 16 = 3.
                _SqlCmdText.AppendFormat(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");
                _SqlCmdText.AppendFormat(" ");
                // tCore_Data is an inner join, so only headers with body lines appear. One output
                // row is produced per body line, because iBodyId leads the GROUP BY.
                _SqlCmdText.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                _SqlCmdText.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                _SqlCmdText.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearId);
                // The header data and body data tables are named after the voucher type, for
                // example tCore_HeaderData{type}_{year}. The header join is inner, so a voucher
                // with no header data row is dropped.
                _SqlCmdText.AppendFormat(" JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYearId);
                // The voucher-specific body row is optional. Missing tax amounts become NULL and
                // are turned into zeros by the ISNULL calls.
                _SqlCmdText.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYearId);
                _SqlCmdText.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                _SqlCmdText.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYearId);
                _SqlCmdText.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYearId);
                // The mapped screen-data columns usually live in these two tables. They are
                // left-joined so that lines without extra screen data still appear.
                _SqlCmdText.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                _SqlCmdText.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearId);
                // With bSubLedger, the booking party is read from the sub-ledger master through
                // tag column iTag50 of the line's tags. Otherwise it is the line's iBookNo
                // account. Either way it is aliased bookac, so all later expressions work
                // unchanged.
                if (_InvoiceReturns.bSubLedger)
                {
                    _SqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    _SqlCmdText.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                }
                else
                {
                    _SqlCmdText.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYearId);
                }
                // vAcct is the account on the line's iCode, reported as SalesPurAccount and
                // filtered on iTreeId below.
                _SqlCmdText.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearId);
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && _VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() <= 0)
                {

                }
                else
                {
                    // The state master for place of supply is joined through the header's
                    // PlaceofSupply field. The same condition governs its GROUP BY columns.
                    _SqlCmdText.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply");
                }
                // FX data is optional. Missing rows give a NULL fExchangeRate, which every
                // conversion replaces with 1.
                _SqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYearId);
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMaster))
                {
                    _SqlCmdText.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYearId);
                    // The shipping master table is the configured name plus the year suffix. The
                    // tag column number is the configured index; index 5 gives iTag5. The extra
                    // WHERE clause then requires the ship party's iTreeId to be 0, NULL counting
                    // as 0.
                    _SqlCmdText.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYearId, sShipAddIsASeperateMaster, iShipAddIsASeperateMaster);
                    sWhereCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                _SqlCmdText.AppendFormat(" ");
                // sStartEndDate comes first and is not preceded by AND, so it must be a complete
                // condition on its own. Only the requested voucher type is read, and notes dated
                // before the fixed threshold are excluded.
                _SqlCmdText.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (tCore_Header_{1}.iDate >= 132187905)", _InvoiceReturns.sStartEndDate, iYearId, _InvoiceReturns.iVoucherType);
                error = string.Empty;
                // When returns are not enabled for the company, only rows whose filing-status bits
                // equal the requested status or 6 are kept. This uses the same bit extraction as
                // iFilingStatus.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref error))
                {
                    _SqlCmdText.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + _InvoiceReturns.iFilingStatus.ToString() + ",6))", iYearId);
                }
                if (_VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    // Item vouchers keep only lines with a product, which drops pure account lines
                    // from the inventory join.
                    _SqlCmdText.AppendFormat(" and tCore_Indta_{0}.iProduct != 0 ", iYearId);
                }
                // Only lines with iAuthStatus 1, headers with bVersion 0 and lines with iType 0
                // are reported.
                _SqlCmdText.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYearId);
                _SqlCmdText.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYearId);
                // Product, booking account and line account must each have iTreeId 0. ISNULL lets
                // lines with no joined record through these filters.
                _SqlCmdText.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0");
                _SqlCmdText.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0");
                _SqlCmdText.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0");
                // For CN-Sales and DN-Sales on non-item vouchers, lines flagged as other charges
                // are removed when the voucher has that field. Their amounts then appear only
                // through the OtherCharges subquery, not as separate rows.
                if ((_InvoiceReturns.sBusinessType == "CN-Sales" || _InvoiceReturns.sBusinessType == "DN-Sales") && _VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() <= 0)
                {
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref error))
                    {
                        _SqlCmdText.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ");
                    }
                }
                // The caller's extra filter, plus the shipping-master filter when one is used, is
                // appended last so that it ends the WHERE clause just before GROUP BY.
                _SqlCmdText.AppendFormat(sWhereCondition ?? "");
                // These fixed grouping columns cover every unaggregated column of the base SELECT.
                // The conditional groups follow and must match the conditional SELECT parts built
                // with the same tests.
                _SqlCmdText.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Header_{0}.iGSTFlag,", iYearId);
                _SqlCmdText.AppendFormat("bookac.sName,bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.BusinessTypes,bookac.TypeofTaxpayers,bookac.GSTStateName,");
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMaster))
                {
                    // The GSTIN columns grouped here must match the shipping or non-shipping GSTIN
                    // expressions chosen earlier.
                    _SqlCmdText.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode");
                }
                else
                {
                    _SqlCmdText.AppendFormat("bookac.GSTIN");
                }
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && _VType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() <= 0)
                {

                }
                else
                {
                    // These header reference, date, value, place-of-supply and reason columns are
                    // grouped only when the matching SELECT columns were emitted.
                    _SqlCmdText.AppendFormat(",vmCore_State.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote");
                }
                // A comma is prefixed when the collected text lacks one. When sGroupBy is empty
                // this appends a lone comma, leaving the grouping list ending in one.
                _SqlCmdText.Append((sGroupBy.Trim().StartsWith(",") ? sGroupBy : "," + sGroupBy));
                // The caller's grouping text for its custom data columns gets the same
                // leading-comma handling.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    _SqlCmdText.AppendFormat((_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy));
                }
                // Closes the inner grouped query. Its alias a is what every outer column refers
                // to.
                _SqlCmdText.AppendFormat(" )a ");
                // The outer join uses the abbreviation split from the reference number to find the
                // referenced voucher type. When no voucher matches, RefAdjVType falls back to 0
                // and RefAdjVName to NULL.
                _SqlCmdText.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.sAbbr = a.AdjInvVt  ", iYearId);
                // Results are ordered by place-of-supply text only, so the order within one state
                // is left to the database.
                _SqlCmdText.AppendFormat(" ORDER BY a.PlaceofSupply");
                string _SqlCommandText = _SqlCmdText.ToString();

                // The assembled statement runs against the company's database. The helper reports
                // failure by returning no dataset and filling error.
                DataSet dsNotes = _BLReg.GetData(_SqlCommandText, ref error, iCompId);
                if (dsNotes != null && dsNotes.Tables.Count > 0)
                {
                    DataTable dtNotes = dsNotes.Tables[0];
                    // An empty result table is not an error: the list stays empty and strError is
                    // left untouched.
                    if (dtNotes != null && dtNotes.Rows.Count > 0)
                    {
                        // Each result row is converted into one CDNRCDNURInvoices item. This is
                        // why the outer column aliases must line up with the properties of that
                        // type.
                        _Vouchers = _BLGen.ConvertToList<CDNRCDNURInvoices>(dtNotes);
                    }
                }
                else
                {
                    // Reached only when no dataset or no tables come back. The helper's message is
                    // logged with a timestamp and returned through strError.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRInvoices - Query Error : " + error);
                    strError = error;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query is logged the same way, and
                // the caller receives the message with the list built so far, normally empty.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRInvoices : " + ex.Message);
                strError = ex.Message;
            }

            // Callers always receive a list; they must consult strError to tell an empty result
            // from a failure.
            return _Vouchers;
        }
    }
}

/*
 * Builds and runs one SQL query that returns the credit and debit note lines of a single voucher
 * type for a period, and turns each grouped body row into a CDNRCDNURInvoices item. The caller's
 * VoucherMapping decides which screen columns hold tax rates, tax values, taxable value,
 * round-off, other charges, discount and cess. Preference flags choose currency conversion, units
 * and date format. An inner query grouped per body row produces raw amounts, and an outer query
 * over it fills defaults, rebuilds missing taxable values and checks rates. A ref string passes
 * through every helper call and, when the query gives nothing usable, becomes the error text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns a list on every path, empty when nothing was read or something failed. strError
        /// is written only on failure; otherwise it keeps whatever the caller passed in. iCompId is
        /// forwarded to each helper. _InvoiceReturns supplies the voucher type, business type, date
        /// condition, filing status, extra columns and filters. _Prefrences supplies the UOM,
        /// transaction-currency and tag switches.
        /// </summary>
        public List<CDNRCDNURInvoices> GetR1CDNRInvoicesv17(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // Reassigned only when the query returns rows, so an exception or an empty result
            // leaves this empty list as the return value.
            List<CDNRCDNURInvoices> lstCDN = new List<CDNRCDNURInvoices>();
            try
            {
                string sVoucherTypes = string.Empty;
                // Voucher types whose base type is one of the listed values. Whether
                // _InvoiceReturns.iVoucherType is among them decides the whole shape of the inner
                // query. In the list, lines come from inventory rows (tCore_Indta, vmCore_Product)
                // and mapped screen columns. Otherwise they come from the voucher's own body
                // fields (tbody.crt, srt, irt, csrt and Item). sVoucherTypes is passed by
                // reference here and through every later helper call.
                List<IdNamePair> lstVType = GetVTypesByBaseVType(iCompId, "1792,6400,2048", ref sVoucherTypes);

                // Suffix added to every core table name and to the mapped column names built
                // below. When this returns 5, the query reads tCore_Header_5, tCore_Data_5 and so
                // on.
                int iYear = FConvert.GetYearId(iCompId);

                // Collects extra GROUP BY expressions. Every column the inner SELECT uses outside
                // an aggregate must also appear in the GROUP BY, or SQL Server rejects the query.
                // So each branch that emits such a column also appends its source here. The first
                // append below adds ",tCore_Header_N.bSuspended", which gives this list its
                // leading comma.
                string sSelectCol = string.Empty;
                // Fully qualified mapped columns, each built as sTableName + iYear + "." +
                // sColumn: strAlterCol holds csrt, 1 holds crt, 2 srt, 3 irt, 4 txval, 5 roundoff
                // and 6 OtherCharges. Each names the rate or input column, and the matching amount
                // column is found later by replacing "Input" with "Val". An empty string means the
                // parameter is not mapped, and the query falls back to zeros or raw line amounts.
                string strAlterCol = string.Empty;
                string strAlterCol1 = string.Empty;
                string strAlterCol2 = string.Empty;
                string strAlterCol3 = string.Empty;
                string strAlterCol4 = string.Empty;
                string strAlterCol5 = string.Empty;
                string strAlterCol6 = string.Empty;

                // Each flag is set only when its mapping has iHBSFM 4. The query then reads the
                // value from the current row and emits 1 in bFooterRoundOff, bFooterOthChg or
                // bFooterDiscount. With iHBSFM 3 the column string is still filled, but the flag
                // stays false.
                bool bIsRoundoff = false;
                bool bIsOtherChg = false;
                bool bIsDiscount = false;

                bool bIsCES = false;
                bool bIsCOS = false;
                bool bIsCSD = false;

                // Qualified columns for Discount, CesNonAdVal, StateCes and StateCesNonAdvlAmt,
                // built the same way as the strAlterCol fields. Each stays empty when unmapped,
                // when its sColumn is empty, or when its iHBSFM is neither 3 nor 4.
                string sDiscount = string.Empty;
                string sCESS = string.Empty;
                string sCOS = string.Empty;
                string sCSD = string.Empty;

                // SQL fragments spliced into the inclusive-tax formulas of the body-field path.
                // strMinus and strMinus1 become "NO" only when both crt and irt report "NO".
                // strBeforeInclusiveTax2 adds the cess amount to the gross denominator when csrt
                // reports "YES". Both branches reset these to empty before filling them, so a
                // value from one branch never reaches the other.
                string strMinus = "";
                string strMinus1 = "";
                string strBeforeInclusiveTax1 = "";
                string strBeforeInclusiveTax2 = "";

                // Defaults for the posting settings of the crt, irt and csrt body fields.
                // GetBodyFieldsPostAccountsValue overwrites them on the body-field path. Their
                // text is embedded as literals into the rate formulas, so a CASE on them resolves
                // the same way for every row of one query.
                string crt = "NO";
                string irt = "NO";
                string csrt = "NO";

                // Stays true unless three things hold: the company has an e-invoice setup, UOM
                // reporting is off, and the voucher has a CDUnits field. When false, the
                // body-field path reads units from mGST_FUnits through tbody.CDUnits and reports
                // CNDNUnit as 1.
                bool blnUpdatedControllables = true;

                List<GSTFieldsMapping> lstinvoicemapping = _InvoiceReturns.VoucherMapping;
                // With no mapping every column string stays empty. The inventory path then emits
                // zero tax columns and takes the invoice value from the raw line amount.
                if (lstinvoicemapping != null && lstinvoicemapping.Count > 0)
                {
                    // Trims sParameterName on the caller's own mapping objects, so the change
                    // stays in _InvoiceReturns after this call. The exact string comparisons below
                    // depend on it; an entry named "crt " would otherwise match nothing.
                    lstinvoicemapping.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                    // One list per parameter name; crt and srt share a list only to test whether
                    // either exists. When a name appears more than once, only the first entry is
                    // read through the [0] lookups below, so later duplicates have no effect.
                    List<GSTFieldsMapping> lstGSTIN = lstinvoicemapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> lstIGST = lstinvoicemapping.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lstCSRT = lstinvoicemapping.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lstTaxableVal = lstinvoicemapping.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lstroundoff = lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lstothrcharges = lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lstdiscount = lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lstCGCESS = lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lstCOS = lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lstCSD = lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();

                    if (lstGSTIN.Count > 0)
                    {
                        // crt and srt are checked separately, but every consumer needs both. The
                        // CGST/SGST branches below run only when strAlterCol1 and strAlterCol2 are
                        // both non-empty, so mapping just one of them yields zero CGST and SGST.
                        if (lstinvoicemapping.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            strAlterCol1 = lstinvoicemapping.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (lstinvoicemapping.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            strAlterCol2 = lstinvoicemapping.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    // An irt entry with an empty sColumn counts as unmapped, and the IGST columns
                    // then come out as zero unless other mappings apply.
                    if (lstIGST.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            strAlterCol3 = lstinvoicemapping.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                        }
                    }
                    // The csrt mapping feeds both CessRate and one part of the Cess total; it
                    // needs only a non-empty sColumn, with no iHBSFM check.
                    if (lstCSRT.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            strAlterCol = lstinvoicemapping.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }
                    // A mapped txval takes priority: the query then reads the taxable value from
                    // its Val column instead of back-calculating it from rate and tax.
                    if (lstTaxableVal.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            strAlterCol4 = lstinvoicemapping.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }
                    if (lstroundoff.Count > 0)
                    {
                        // Round-off is honoured only with iHBSFM 3 or 4; any other value leaves
                        // strAlterCol5 empty. Only 4 sets bIsRoundoff, and RoundOff is read from
                        // the column only when that flag is set. With 3 the query therefore
                        // reports RoundOff 0.
                        if (lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                strAlterCol5 = lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            { bIsRoundoff = true; }

                        }
                    }
                    // For other charges, both iHBSFM 3 and 4 use the column. With 4 the value of
                    // the current row is read directly. With 3 a correlated subquery sums the
                    // column over all body rows of the same header.
                    if (lstothrcharges.Count > 0)
                    {
                        if (lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {
                                strAlterCol6 = lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            { bIsOtherChg = true; }
                        }
                    }
                    // With iHBSFM 3, Discount fills sDiscount, but the query emits Discount 0
                    // unless bIsDiscount is also set, which takes iHBSFM 4.
                    if (lstdiscount.Count > 0)
                    {
                        if (lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                sDiscount = lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            { bIsDiscount = true; }
                        }
                    }
                    // The three cess-type mappings differ from the tax mappings only in also
                    // needing iHBSFM 3 or 4. When accepted, their Val columns are added into the
                    // single Cess total below.
                    if (lstCGCESS.Count > 0)
                    {
                        if (lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                sCESS = lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            { bIsCES = true; }
                        }
                    }
                    if (lstCOS.Count > 0)
                    {
                        if (lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                sCOS = lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            { bIsCOS = true; }
                        }
                    }
                    if (lstCSD.Count > 0)
                    {
                        if (lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 ||
                            lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                sCSD = lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iYear + "." + lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }

                            if (lstinvoicemapping.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            { bIsCSD = true; }
                        }
                    }
                }
                else
                {
                    lstCDN = new List<CDNRCDNURInvoices>();
                }

                // A ship-to master is used only when both a positive tag number and a master name
                // are given. The query then joins that master through tCore_Data_Tags and can take
                // the GSTIN from it. If either is missing, the join, its columns and its filter
                // are all left out.
                int iShipAdd = _InvoiceReturns.iShipAddIsASeperateMaster;
                string sShipAdd = _InvoiceReturns.sShipAddIsASeperateMasterName;
                string sFilterCondition2 = string.Empty;
                // The caller's extra WHERE text. It is placed after other AND conditions, so a
                // non-empty value must itself start with AND. More conditions may be added to it
                // below before it reaches the query.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition))
                {
                    sFilterCondition2 = _InvoiceReturns.sWhereCondition;
                }

                // Only an e-invoice setup with a positive id allows the CDUnits check below to
                // switch the body-field path to the mGST_FUnits unit.
                GSTEInvoice objEinv = _BLPref.GetEInvoiceDetails(iCompId, ref sVoucherTypes);
                if (objEinv.iEInvoiceId > 0)
                {
                    if (!_Prefrences.bReportUOM)
                    {
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "CDUnits", 0, ref sVoucherTypes))
                        {
                            blnUpdatedControllables = false;
                        }
                    }
                }

                // The query has two levels. An outer SELECT over a derived table a supplies
                // defaults and recomputed values, and an inner SELECT is grouped per body row.
                // Every branch below must emit each alias the outer level reads (IGSTRate,
                // CGSTRate, IGST, TaxableValue, InvValue, Cess and so on) exactly once, or the
                // query fails.
                StringBuilder sbBuilder = new StringBuilder();

                // The outer SELECT opens with iHeaderId and fixed adjustment-reference columns.
                // RefAdjNo copies AdjInvNo when it is non-empty and is '' otherwise.
                sbBuilder.AppendFormat("SELECT a.iHeaderId,0 RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,0 IsAdjInvFiled,", iYear);

                // NatureofDocument and DocType from the inner query are kept when non-empty. Only
                // empty ones get a default: 'Credit Note' and 'C' for CN-Sales, 'Debit Note' and
                // 'D' for any other business type. For example, a voucher type whose masked value
                // matched none of the inner cases arrives with '' and takes the default here.
                if (_InvoiceReturns.sBusinessType == "CN-Sales")
                {
                    sbBuilder.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Credit Note' END as NatureofDocument,");
                    sbBuilder.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'C' END as DocType,");
                }
                else
                {
                    sbBuilder.Append("CASE WHEN (ISNULL(a.NatureofDocument,'') <> '') THEN a.NatureofDocument ELSE 'Debit Note' END as NatureofDocument,");
                    sbBuilder.Append("CASE WHEN (ISNULL(a.DocType,'') <> '') THEN a.DocType ELSE 'D' END as DocType,");
                }
                sbBuilder.Append("a.AdjInvVt,a.AdjInvNo,a.AdjInvDate,a.ProdCategory,a.ValidAdjInvNo,a.CVState,a.CViState,");
                sbBuilder.Append("a.iReverseCharge,a.ReverseCharge,a.iNoteSupplyType,a.NoteSupplyType,a.JsonNoteSupplyType,");
                // NumericPrefix is 1 when InvNo has no character outside 0-9: '1045' gives 1 and
                // 'CN/12' gives 0. An empty number also gives 1, because NOT LIKE on '' is true.
                sbBuilder.Append("CASE WHEN (a.InvNo NOT LIKE '%[^0-9]%') THEN 1 ELSE 0 END as NumericPrefix,");
                // Document repeats _InvoiceReturns.sBusinessType as a literal, so every row
                // carries the business type the query was built for.
                sbBuilder.Append("'" + _InvoiceReturns.sBusinessType + "' Document, a.AdjInvValue,a.VType,a.ShippingTagName,a.ShippingTagCode,a.GSTIN,a.ValidGSTIN,1 ValidAdjustment,a.VName,");

                sbBuilder.Append("a.InvNo,a.InvDate,a.ReasonIssueNote,a.PlaceofSupply,a.ValidPlaceofSupply,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,a.TypeofTaxpayers,");
                sbBuilder.Append("a.EcomType,a.EcomTIN,a.iPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,a.CGST,a.SGST,a.IGST,a.RoundOff,a.OtherCharges,a.Discount,");

                // Keeps a positive inner TaxableValue; otherwise rebuilds it as 100 / rate × tax,
                // preferring IGST. For example, IGSTRate 18 and IGST 180 give 100 / 18 × 180 =
                // 1000.00. With no IGST, CGSTRate 9 + SGSTRate 9 and CGST 90 + SGST 90 also give
                // 1000.00. NULLIF turns a zero rate or tax into NULL, and ISNULL then yields 0
                // instead of a divide-by-zero error.
                sbBuilder.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,");

                // For listed voucher types, Rate is IGSTRate when positive, else CGSTRate +
                // SGSTRate. ValidRate is 1 only when that rate is one of the values in the IN
                // list. IGST 18 gives Rate 18.00 and ValidRate 1, while CGST 2 + SGST 2 gives 4.00
                // and 0. SalPurReturnType marks this path with 1.
                if (lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                {
                    sbBuilder.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // Other voucher types get SalPurReturnType 0, ValidRate always 1, and a
                    // CGST+SGST sum snapped to a fixed value. The mapping is: up to 0.10 gives
                    // 0.10; above 0.10 and below 1 gives 0.25; exactly 1 gives 1.00; above 1 up to
                    // 2 gives 1.50; above 2 and below 4 gives 3.00; above 4 and below 6 gives
                    // 5.00; above 6 up to 8 gives 7.50. Any other sum, including exactly 4 or 6,
                    // takes the ELSE, which rounds each rate to a whole number and adds them: 9 +
                    // 9 gives 18.00. A positive IGST rate passes through unchanged.
                    sbBuilder.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }

                // Product, unit and cess columns pass through from the inner query; IsEXPInvoice
                // is always 0.
                sbBuilder.AppendFormat("a.HSN,a.Product,a.ProductCode,a.ProdType,a.Quantity,a.CNDNUnit,a.Units,a.FUnits,");
                sbBuilder.AppendFormat("a.Cess,a.BusinessType,a.URType,a.CustBType,0 IsEXPInvoice, ");
                sbBuilder.Append("a.OriginalInvNo,a.OriginalInvDate,a.AmendedDoc,a.SuspendedDoc,a.OriginalMonthName,a.OriginalMonth,a.AmendedDocDiffMonth,");
                // PreGST 'N' and iStatus 1 are the same for every row; iFilingStatus comes from
                // the inner query.
                sbBuilder.Append("'N' PreGST,1 iStatus,iFilingStatus");
                // Opens the derived table a that the inner query fills; it is closed just before
                // ORDER BY.
                sbBuilder.AppendFormat(" FROM ( ");
                // The inner query reads headers joined to their body rows. VName is the voucher
                // type's name, CustomerVendor comes from the party account bookac, and
                // SalesPurAccount comes from the line's iCode account.
                sbBuilder.AppendFormat(" select tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,", iYear);

                // InvDate formatting is done by SQL functions applied to the stored iDate:
                // fGST_GetDate normally, fGST_GetDateMonth for the online report. iDate is in the
                // GROUP BY for this reason.
                if (!_InvoiceReturns.bFocusOnlineReport)
                {
                    sbBuilder.AppendFormat(" dbo.fGST_GetDate(tCore_Header_{0}.iDate) InvDate,", iYear);
                }
                else
                {
                    sbBuilder.AppendFormat(" dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iYear);
                }

                // With a ship-to master, GSTIN comes from that master unless its code is 'NA', in
                // which case the party account's GSTIN is used. The same 'NA' test decides which
                // GSTIN ValidGSTIN checks.
                if (iShipAdd > 0 && !string.IsNullOrEmpty(sShipAdd))
                {
                    sbBuilder.Append("ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                    sbBuilder.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,", iYear);
                    // ValidGSTIN rule: for BusinessTypes 0, or 2 with TypeofTaxpayers 8 or 14, a
                    // GSTIN must be present. For 1, or 2 with any other taxpayer type, it must be
                    // absent. Any other type yields ''. For example, BusinessTypes 1 with a GSTIN
                    // gives 0. The first WHEN must stay ahead of the second, or the 8 and 14 cases
                    // of type 2 would be judged by the absence rule.
                    sbBuilder.AppendFormat(" CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)	WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iYear);
                }
                else
                {
                    sbBuilder.Append("'' ShippingTagName,'' ShippingTagCode,");
                    sbBuilder.AppendFormat(" ISNULL(bookac.GSTIN,'') GSTIN,ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,", iYear);
                    // Without a ship-to master, the same ValidGSTIN rule is applied to the party
                    // account's GSTIN alone.
                    sbBuilder.AppendFormat(" CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)	WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iYear);
                }

                // Adjustment, note-type and reason columns are emitted only for listed voucher
                // types, or when iEnableCrDrBodyFldsQuery is not positive. The same condition
                // gates the vmCore_State join and the theader GROUP BY columns below, so the three
                // must change together.
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                {
                    sbBuilder.AppendFormat("'' AdjInvVt,'' AdjInvNo,1 ValidAdjInvNo,'' AdjInvDate,CAST(0 as decimal(20,2)) AdjInvValue,", iYear);

                    // SupplyNoteType becomes both a label and a short code: 1 gives 'Regular' and
                    // 'R', and 6 gives 'SEZ supplies with payment' and 'SEWP'. NULL is read as 0
                    // and, like any value outside 1-9, yields ''.
                    sbBuilder.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'Regular' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZ supplies with payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZ supplies without payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'Deemed Exp' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'Intra-State supplies attracting IGST' ELSE '' END as NoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'R' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DE' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'ISSIGST' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'B2CS' ELSE '' END as JsonNoteSupplyType,", iYear);
                    // Reason codes are stored from 0 but labelled from 01. So 0 or NULL gives
                    // '01-Sales Return', 3 gives '04-Correction in Invoice', and any value outside
                    // 0-5 gives '07-Others'.
                    sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN '01-Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN '02-Post Sale Discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN '03-Deficiency in services' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN '04-Correction in Invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN '05-Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN '06-Finalization of Provisional assessment' ELSE '07-Others' END as ReasonIssueNote,", iYear);
                }
                // CVState is the text from fGST_GetPOS for the party's GSTStateName when it is
                // positive. CViState keeps the raw number, with '' and NULL reported as 0.
                sbBuilder.AppendFormat(" CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(bookac.GSTStateName) ELSE '' END AS CVState, CASE WHEN bookac.GSTStateName = '' THEN 0 ELSE ISNULL(bookac.GSTStateName, 0) END CViState,", iYear);
                // iVoucherType & 0xff00 clears the low byte before comparing. For example, 3841
                // (0xF01) masks to 3840 and is labelled 'Debit Note' with DocType 'D'. Anything
                // unmatched gives '', and the outer query's default applies.
                sbBuilder.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iYear);
                sbBuilder.AppendFormat(" CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1793)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iYear);
                // Place of supply comes from the header's PlaceofSupply master: its text through
                // fGST_GetPOS, the raw TIN as iPlaceofSupply, and ValidPlaceofSupply 1 only when
                // TIN is positive. The outer query sorts by the text.
                sbBuilder.AppendFormat(" CASE WHEN (ISNULL(vmCore_State.TIN,0) > 0) THEN dbo.fGST_GetPOS(vmCore_State.TIN) ELSE '' END AS PlaceofSupply, CASE WHEN vmCore_State.TIN = '' THEN 0 ELSE ISNULL(vmCore_State.TIN, 0) END iPlaceofSupply, CASE WHEN (ISNULL(vmCore_State.TIN, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply, ", iYear);
                sbBuilder.AppendFormat(" 1 ValidInvValue,", iYear);

                // Amendment columns are fixed placeholders on this path. SuspendedDoc is 1 when
                // the header's bSuspended is positive.
                sbBuilder.AppendFormat("'' OriginalInvNo,0 AmendedDoc,CASE WHEN (ISNULL(tCore_Header_{0}.bSuspended,0) > 0) THEN 1 ELSE 0 end AS SuspendedDoc,", iYear);
                sbBuilder.AppendFormat("'' OriginalMonthName,'' OriginalMonth,0 AmendedDocDiffMonth,'' OriginalInvDate,", iYear);

                // bSuspended is read inside a CASE without an aggregate, so it becomes the first
                // GROUP BY extra.
                sSelectCol = sSelectCol + "," + "tCore_Header_" + iYear.ToString() + ".bSuspended";

                // Inventory path: HSN, product name and code come from the line's product, and
                // InclusiveTax is reported as 0 for every line.
                if (lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                {
                    sbBuilder.AppendFormat(" 0 InclusiveTax,ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iYear);

                    // When HSN-based item types are enabled, an HSN starting with '99' means
                    // Service. So '998314' gives Service, '8471' gives Goods, and '1990' gives
                    // Goods because CHARINDEX must return exactly 1. Otherwise iProductType 1
                    // means Service.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sbBuilder.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                    }
                    else
                    {
                        sbBuilder.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                    }

                    // ProductCategory NULL or 0 gives 'Normal', 1-5 give the listed labels, and
                    // other values give ''. Category 4 also sets iReverseCharge 2 and
                    // ReverseCharge 'Y'; every other category gives 1 and 'N'.
                    sbBuilder.AppendFormat("0 CNDNUnit,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iYear);
                    sbBuilder.Append("CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");

                    // With bReportUOM, the product's default base unit and the quantity in base
                    // units are reported; otherwise the transaction unit and quantity. Quantity
                    // goes through ABS, so a negative line quantity reports as positive. The GROUP
                    // BY extras added after this block follow the same choice.
                    if (_Prefrences.bReportUOM)
                    {
                        sbBuilder.AppendFormat("ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iYear);
                        sbBuilder.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantityInBase) as decimal(20,2)),0) Quantity,", iYear);
                    }
                    else
                    {
                        sbBuilder.AppendFormat("ISNULL(mCore_Units.sName,'') FUnits,dbo.fGST_GetFUnits(mCore_Units.sName) Units,", iYear);
                        sbBuilder.AppendFormat("ISNULL(CAST(ABS(tCore_Indta_{0}.fQuantity) as decimal(20,2)),0) Quantity,", iYear);
                    }

                    // Transaction-currency branch: mapped amounts are used as stored. The else
                    // branch multiplies every amount, but no rate, by
                    // ISNULL(mCurrency.fExchangeRate, 1). So 100 at exchange rate 83 becomes
                    // 8300.00, and a line without an FX row keeps its value. Both branches emit
                    // the same aliases.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // Four cases on which tax columns are mapped: all three, IGST only, CGST
                        // and SGST only, or none. Rate columns use the mapped names. Amount
                        // columns replace "Input" with "Val", so a rate column named ...IGSTInput
                        // pairs with ...IGSTVal.
                        if ((!string.IsNullOrEmpty(strAlterCol1) && !string.IsNullOrEmpty(strAlterCol2)) && !string.IsNullOrEmpty(strAlterCol3))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol3 + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + strAlterCol1 + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strAlterCol2 + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                // Without a mapped taxable value, it is back-calculated per line
                                // as 100 / SUM(rate) × SUM(tax). IGST is used when its rate is
                                // positive, otherwise CGST + SGST. For example, rate 18 with tax
                                // 90 gives 500.00. The SUMs are needed because the SELECT is an
                                // aggregate query, and NULLIF with ISNULL turns a zero rate into
                                // 0.
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYear);
                                // Invoice value is the tax plus the back-calculated taxable value:
                                // IGST 90 at 18% gives 90 + 500 = 590.00. When all three rates are
                                // 0, the line's |mAmount2| is used instead, which is why mAmount2
                                // is in the GROUP BY.
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol3 + ",0) + ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYear);
                            }
                            else
                            {
                                // With a mapped taxable value, invoice value is |tax| plus that
                                // value: CGST 45 + SGST 45 + taxable 500 gives 590.00. The
                                // TaxableValue column itself is emitted after this branch.
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol3 + ",0) + ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYear);
                            }
                            // Every rate and amount column used outside an aggregate above must be
                            // grouped.
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol3 + ",0),ISNULL(" + strAlterCol1 + ",0),ISNULL(" + strAlterCol2 + ",0),ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(strAlterCol3))
                        {
                            // IGST-only mapping: the CGST and SGST columns are literal zeros, so
                            // the outer rate and taxable formulas fall through to IGST.
                            sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol3 + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                sbBuilder.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYear);
                            }
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol3 + ",0),ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(strAlterCol1) && !string.IsNullOrEmpty(strAlterCol2))
                        {
                            // CGST/SGST mapping: the IGST columns are zeros, so every test on the
                            // IGST rate sends these lines to the CGST + SGST formulas.
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + strAlterCol1 + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strAlterCol2 + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                sbBuilder.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol1 + ",0),ISNULL(" + strAlterCol2 + ",0),ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)";

                        }
                        else
                        {
                            // Nothing mapped: all taxes and rates are 0, and the invoice value is
                            // the raw |mAmount2|. TaxableValue is then 0 from the step below, and
                            // the outer recomputation also gives 0 because every rate is 0.
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,", iYear);
                            sbBuilder.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYear);
                        }

                        // Exactly one TaxableValue per path. The branches above emit it only when
                        // txval is unmapped and a tax column is mapped. This step emits it when
                        // txval is mapped. The next step covers the case where nothing is mapped.
                        if (!string.IsNullOrEmpty(strAlterCol4))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYear);
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol4.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(strAlterCol1) && string.IsNullOrEmpty(strAlterCol2) && string.IsNullOrEmpty(strAlterCol3) && string.IsNullOrEmpty(strAlterCol4))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYear);
                        }
                        // RoundOff is read from the mapped Val column only with iHBSFM 4, and
                        // bFooterRoundOff then reports 1. If the flag is set but no column is
                        // named, RoundOff is 0 while the footer flag is still 1.
                        if (bIsRoundoff)
                        {
                            if (!string.IsNullOrEmpty(strAlterCol5))
                            {
                                sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol5.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol5.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbBuilder.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbBuilder.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbBuilder.Append("0 bFooterRoundOff,");
                        }



                        // OtherCharges with iHBSFM 4 uses the current row's Val column. Otherwise
                        // a correlated subquery sums that column over all body rows of the header,
                        // after renaming the table prefix to the alias idoth. For example,
                        // tCore_IndtaBodyScreenData_5.OthInput becomes idoth.OthVal. The rename
                        // only matches when the mapping's table is tCore_IndtaBodyScreenData_.
                        if (!string.IsNullOrEmpty(strAlterCol6))
                        {
                            if (bIsOtherChg)
                            {
                                sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol6.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol6.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbBuilder.AppendFormat("(select CAST(ISNULL(SUM(" + strAlterCol6.Replace("tCore_IndtaBodyScreenData_" + iYear.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYear);
                            }
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        // The footer flag follows bIsOtherChg alone, whether or not a column was
                        // mapped.
                        if (bIsOtherChg)
                        {
                            sbBuilder.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbBuilder.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscount))
                        {
                            if (bIsDiscount)
                            {
                                // Discount's sign is flipped: a stored 50 reports -50.00, and a
                                // stored -50 reports 50.00.
                                sbBuilder.AppendFormat("CAST(ISNULL(" + sDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + sDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bIsDiscount)
                        {
                            sbBuilder.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbBuilder.Append("0 bFooterDiscount,");
                        }

                        // Cess is the sum of up to four mapped Val columns (csrt, CesNonAdVal,
                        // StateCes, StateCesNonAdvlAmt). For example, 10 and 5 produce "(CAST(...)
                        // + CAST(...)) Cess" = 15.00. Only csrt and StateCes also expose rates, as
                        // CessRate and StateCesRate.
                        List<string> lstCESS = new List<string>();
                        if (!string.IsNullOrEmpty(strAlterCol))
                        {
                            lstCESS.Add("CAST(ISNULL(" + strAlterCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbBuilder.Append("CAST(ISNULL(" + strAlterCol + ",0) as decimal(20,2)) CessRate,");
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol + ",0),ISNULL(" + strAlterCol.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCESS))
                        {
                            lstCESS.Add("CAST(ISNULL(" + sCESS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCESS.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCOS))
                        {
                            lstCESS.Add("CAST(ISNULL(" + sCOS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbBuilder.Append("CAST(ISNULL(" + sCOS + ",0) as decimal(20,2)) StateCesRate,");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCOS + ",0),ISNULL(" + sCOS.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sCSD))
                        {
                            lstCESS.Add("CAST(ISNULL(" + sCSD.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCSD.Replace("Input", "Val") + ",0)";
                        }
                        if (lstCESS.Count > 0)
                        {
                            string strCessField = "(" + string.Join(" + ", lstCESS) + ")";
                            // Cess is the last inner column of this branch and has no trailing
                            // comma; the comma comes from the sDataColumns step after the
                            // branches.
                            sbBuilder.AppendFormat("{0} Cess", strCessField);
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        // The exchange rate ends the GROUP BY extras in both currency branches;
                        // the converting branch multiplies it into expressions that are not
                        // aggregated.
                        sSelectCol = sSelectCol + ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(strAlterCol1) && !string.IsNullOrEmpty(strAlterCol2)) && !string.IsNullOrEmpty(strAlterCol3))
                        {
                            // Same four mapping cases as above, but every tax amount is multiplied
                            // by ISNULL(mCurrency.fExchangeRate, 1); rates are left as stored.
                            sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol3 + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + strAlterCol1 + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strAlterCol2 + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                // Only the summed tax is multiplied by the exchange rate, so the
                                // back-calculated value is in the converted currency. For example,
                                // rate 18 and tax 10 at exchange rate 80 give 100 / 18 × 800 =
                                // 4444.44. The |mAmount2| fallback in InvValue is used without
                                // multiplying.
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol3 + ",0) + ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol3 + ",0) + ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + strAlterCol3 + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iYear);
                            }
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol3 + ",0),ISNULL(" + strAlterCol1 + ",0),ISNULL(" + strAlterCol2 + ",0),ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(strAlterCol3))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(" + strAlterCol3 + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                sbBuilder.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol3 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol3.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(" + strAlterCol3 + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ,0)) END as InvValue,", iYear);
                            }
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol3 + ",0),ISNULL(" + strAlterCol3.Replace("Input", "Val") + ",0)";

                        }
                        else if (!string.IsNullOrEmpty(strAlterCol1) && !string.IsNullOrEmpty(strAlterCol2))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + strAlterCol1 + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + strAlterCol2 + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iYear);
                            if (string.IsNullOrEmpty(strAlterCol4))
                            {
                                sbBuilder.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + strAlterCol1 + ") as decimal(20, 2)) + cast(SUM(" + strAlterCol2 + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol1.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + strAlterCol2.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN ((ISNULL(" + strAlterCol1 + ",0) + ISNULL(" + strAlterCol2 + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iYear);
                            }
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol1 + ",0),ISNULL(" + strAlterCol2 + ",0),ISNULL(" + strAlterCol1.Replace("Input", "Val") + ",0),ISNULL(" + strAlterCol2.Replace("Input", "Val") + ",0)";

                        }
                        else
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGST,CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,", iYear);
                            sbBuilder.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iYear);
                        }

                        if (!string.IsNullOrEmpty(strAlterCol4))
                        {
                            // The mapped taxable value is converted the same way, so both parts of
                            // InvValue use one currency.
                            sbBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol4.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iYear);
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol4.Replace("Input", "Val") + ",0)";

                        }
                        else if (string.IsNullOrEmpty(strAlterCol1) && string.IsNullOrEmpty(strAlterCol2) && string.IsNullOrEmpty(strAlterCol3) && string.IsNullOrEmpty(strAlterCol4))
                        {
                            sbBuilder.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iYear);
                        }
                        if (bIsRoundoff)
                        {
                            if (!string.IsNullOrEmpty(strAlterCol5))
                            {
                                sbBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol5.Replace("Input", "Val") + ",0) as decimal(20,2)) RoundOff,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol5.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbBuilder.Append("CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,");
                            }
                            sbBuilder.Append("1 bFooterRoundOff,");
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) RoundOff, ");
                            sbBuilder.Append("0 bFooterRoundOff,");
                        }

                        if (!string.IsNullOrEmpty(strAlterCol6))
                        {
                            if (bIsOtherChg)
                            {
                                sbBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol6.Replace("Input", "Val") + ",0) as decimal(20,2)) OtherCharges,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol6.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                // In this subquery the exchange rate of the outer row is applied
                                // to the header-wide sum.
                                sbBuilder.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(" + strAlterCol6.Replace("tCore_IndtaBodyScreenData_" + iYear.ToString(), "idoth").Replace("Input", "Val") + "), 0) as decimal(20,2)) from tCore_Data_{0} dataoth JOIN tCore_IndtaBodyScreenData_{0} idoth ON idoth.iBodyId = dataoth.iBodyId WHERE dataoth.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYear);
                            }
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) OtherCharges, ");
                        }
                        if (bIsOtherChg)
                        {
                            sbBuilder.Append("1 bFooterOthChg,");
                        }
                        else
                        {
                            sbBuilder.Append("0 bFooterOthChg,");
                        }

                        if (!string.IsNullOrEmpty(sDiscount))
                        {
                            if (bIsDiscount)
                            {
                                sbBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sDiscount.Replace("Input", "Val") + ",0) * -1 as decimal(20,2)) Discount,", iYear);
                                sSelectCol = sSelectCol + ",ISNULL(" + sDiscount.Replace("Input", "Val") + ",0)";
                            }
                            else
                            {
                                sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            }
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                        }
                        if (bIsDiscount)
                        {
                            sbBuilder.Append("1 bFooterDiscount,");
                        }
                        else
                        {
                            sbBuilder.Append("0 bFooterDiscount,");
                        }

                        List<string> lstCESS = new List<string>();
                        if (!string.IsNullOrEmpty(strAlterCol))
                        {
                            lstCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + strAlterCol.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbBuilder.Append("CAST(ISNULL(" + strAlterCol + ",0) as decimal(20,2)) CessRate,");
                            sSelectCol = sSelectCol + ",ISNULL(" + strAlterCol + ",0),ISNULL(" + strAlterCol.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(sCESS))
                        {
                            lstCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCESS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCESS.Replace("Input", "Val") + ",0)";
                        }

                        if (!string.IsNullOrEmpty(sCOS))
                        {
                            lstCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCOS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sbBuilder.Append("CAST(ISNULL(" + sCOS + ",0) as decimal(20,2)) StateCesRate,");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCOS + ",0),ISNULL(" + sCOS.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                        }
                        if (!string.IsNullOrEmpty(sCSD))
                        {
                            lstCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + sCSD.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sSelectCol = sSelectCol + ",ISNULL(" + sCSD.Replace("Input", "Val") + ",0)";
                        }
                        if (lstCESS.Count > 0)
                        {
                            string strCessField = "(" + string.Join(" + ", lstCESS) + ")";
                            sbBuilder.AppendFormat("{0} Cess", strCessField);
                        }
                        else
                        {
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess");
                        }
                        sSelectCol = sSelectCol + ",mCurrency.fExchangeRate";
                    }

                    // Product fields, the line serial number and the chosen unit and quantity
                    // columns join the GROUP BY. This list must follow the columns the inventory
                    // path selects without aggregates.
                    sSelectCol = sSelectCol + ",vmCore_Product.HSNSAC,vmCore_Product.sName,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.sCode,tCore_Data_" + iYear + ".iSerialNo";
                    if (_Prefrences.bReportUOM)
                    {
                        sSelectCol = sSelectCol + ",tCore_Indta_" + iYear + ".fQuantityInBase,vmCore_Product.iDefaultBaseUnitName";
                    }
                    else
                    {
                        sSelectCol = sSelectCol + ",tCore_Indta_" + iYear + ".fQuantity,mCore_Units.sName";
                    }
                }
                else
                {
                    // Body-field path, for voucher types outside the list. Tax amounts come from
                    // the voucher's own body table (tbody.crt, srt, irt, csrt) and the item from
                    // tbody.Item. The transaction-currency branch measures lines by the FX amount
                    // mFxAmount2. The other branch uses mAmount2 and converts the taxes by the
                    // exchange rate.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // Item, tax and value columns are produced on this path only when
                        // iEnableCrDrBodyFldsQuery is not positive.
                        if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0)
                        {
                            sbBuilder.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iYear);
                            if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sbBuilder.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                            }
                            sbBuilder.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iYear);
                            sbBuilder.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                            if (blnUpdatedControllables)
                            {
                                // Units come from the item's default base unit. When
                                // blnUpdatedControllables is false, they come instead from the
                                // CDUnits entry in mGST_FUnits, with CNDNUnit 1. The bItemUnits
                                // join below is added under the same condition.
                                sbBuilder.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,", iYear);
                            }
                            sbBuilder.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,", iYear);
                            // Quantity, RoundOff, Discount and StateCesRate are fixed zeros on
                            // this path, and all three footer flags are 0.
                            sbBuilder.AppendFormat("CAST(0 as decimal(20, 2)) Quantity,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,", iYear);
                            sbBuilder.Append("0 bFooterRoundOff,");
                            // If the voucher has an OtherCharges body field, a correlated subquery
                            // sums |mAmount2| of the header's lines flagged OtherCharges = 1. For
                            // CN-Sales and DN-Sales the WHERE clause later drops those flagged
                            // lines, so their amount appears only in this column. Without the
                            // field, OtherCharges is 0.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref sVoucherTypes))
                            {
                                sbBuilder.AppendFormat("(select CAST(ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYear, _InvoiceReturns.iVoucherType);
                            }
                            else
                            {
                                sbBuilder.Append("0 OtherCharges,");
                            }
                            sbBuilder.Append("0 bFooterOthChg,");
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            sbBuilder.Append("0 bFooterDiscount,");
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            strMinus = string.Empty;
                            strBeforeInclusiveTax1 = string.Empty;
                            strBeforeInclusiveTax2 = string.Empty;
                            // Fills crt, irt and csrt with the posting setting of each body field,
                            // which the code compares with "YES", "NO" and ''. This must run
                            // before the rate strings below, which embed these values as literals.
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref crt, ref irt, ref csrt, ref sVoucherTypes);
                            // When csrt posts, the cess amount joins the gross denominator used
                            // for inclusive rates.
                            if (csrt == "YES") { strBeforeInclusiveTax2 = "+ CAST(ABS(tbody.csrt) as decimal(20,5))"; }
                            // strMinus becomes "NO" only when crt and irt are both "NO". Only then
                            // does TaxableValue subtract the taxes from an inclusive amount;
                            // otherwise strMinus stays empty and the test against 'NO' fails.
                            if (crt == "NO" && irt == "NO") { strMinus = crt; }
                            // When the voucher has a GSTRate body field with a positive value,
                            // that value is used directly. IGST lines get IGSTRate = GSTRate;
                            // other lines get CGSTRate and SGSTRate = GSTRate / 2, so 18 gives
                            // 9.000 each. Lines with irt > 0 get CGST and SGST rates of 0, and the
                            // others get IGST rate 0.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sVoucherTypes))
                            {
                                // Without a stored rate, exclusive-tax vouchers use 100 × tax /
                                // |amount|, so irt 90 on 500 gives 18. Inclusive vouchers divide
                                // the tax by a net amount. When the tax does not post, net =
                                // amount - (irt + csrt), so 90 / (590 - 90) × 100 = 18. When it
                                // posts, net = (amount + |crt| + |srt| + |irt| [+ |csrt|]) - (irt
                                // + csrt), so 500 + 90 - 90 = 500, which again gives 18.
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + irt + "' = 'NO' OR '" + irt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYear);
                                sSelectCol = sSelectCol + ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field the formulas run for every line, so an
                                // IGST line still gets CGST and SGST rates computed from its crt
                                // and srt amounts.
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + irt + "' = 'NO' OR '" + irt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYear);

                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYear);
                            }

                            // CessRate uses the same exclusive and inclusive formulas with csrt as
                            // the tax; the inclusive net subtracts all four tax amounts.
                            sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + csrt + "' = 'NO' OR '" + csrt + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYear);
                            // InvValue is the summed |mFxAmount2|. TaxableValue subtracts crt +
                            // srt + irt + csrt only for inclusive vouchers where strMinus is 'NO',
                            // so 590 with irt 90 gives 500.00. Otherwise TaxableValue equals the
                            // amount, since strBeforeInclusiveTax1 is empty.
                            sbBuilder.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + strMinus + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + strBeforeInclusiveTax1 + ") END),0) as decimal(20,2)) TaxableValue,", iYear);
                            // Cess is the summed csrt amount and closes this branch without a
                            // trailing comma.
                            sbBuilder.AppendFormat(" CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess", iYear);
                            // GROUP BY extras for the body-field path: InclusiveTax, the item
                            // fields and the chosen unit column.
                            sSelectCol = sSelectCol + ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";
                            if (blnUpdatedControllables)
                            {
                                sSelectCol = sSelectCol + ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sSelectCol = sSelectCol + ",bItemUnits.sName";
                            }
                        }
                        sSelectCol = sSelectCol + ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                        // The tbody amounts appear outside SUM in the rate and value formulas, so
                        // they are grouped on both currency branches.
                        sSelectCol = sSelectCol + ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                    else
                    {
                        // Base-currency variant: amounts come from tCore_Data.mAmount2, and the
                        // tax amounts are multiplied by ISNULL(mCurrency.fExchangeRate, 1).
                        if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0)
                        {
                            sbBuilder.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iYear);
                            if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sbBuilder.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iYear);
                            }
                            sbBuilder.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iYear);
                            sbBuilder.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                            if (blnUpdatedControllables)
                            {
                                sbBuilder.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,", iYear);
                            }
                            else
                            {
                                sbBuilder.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,", iYear);
                            }
                            sbBuilder.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,", iYear);
                            sbBuilder.AppendFormat("CAST(0 as decimal(20, 2)) Quantity,CAST(ISNULL(0, 0) as decimal(20, 2)) RoundOff,", iYear);
                            sbBuilder.Append("0 bFooterRoundOff,");
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref sVoucherTypes))
                            {
                                sbBuilder.AppendFormat("(select CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ABS(SUM(datacr.mAmount2)),0) as decimal(20,2)) from tCore_Data_{0} datacr JOIN tCore_Data{1}_{0} tbodycr ON tbodycr.iBodyId = datacr.iBodyId WHERE (ISNULL(tbodycr.OtherCharges, 0) = 1) and datacr.iHeaderId = tCore_Header_{0}.iHeaderId) OtherCharges,", iYear, _InvoiceReturns.iVoucherType);
                            }
                            else
                            {
                                sbBuilder.Append("0 OtherCharges,");
                            }
                            sbBuilder.Append("0 bFooterOthChg,");
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) Discount,");
                            sbBuilder.Append("0 bFooterDiscount,");
                            sbBuilder.Append("CAST(ISNULL(0,0) as decimal(20,2)) StateCesRate,");
                            strMinus1 = string.Empty;
                            strBeforeInclusiveTax1 = string.Empty;
                            strBeforeInclusiveTax2 = string.Empty;
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref crt, ref irt, ref csrt, ref sVoucherTypes);
                            // In this variant, the cess added to the gross denominator is also
                            // multiplied by the exchange rate.
                            if (csrt == "YES") { strBeforeInclusiveTax2 = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))"; }
                            if (crt == "NO" && irt == "NO") { strMinus1 = crt; }
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sVoucherTypes))
                            {
                                // For exclusive vouchers the converted tax is divided by the base
                                // amount: irt 1 at exchange rate 80 on mAmount2 400 gives 100 × 80
                                // / 400 = 20. In the inclusive case where the tax does not post,
                                // the computed rate is multiplied by the exchange rate.
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + irt + "' = 'NO' OR '" + irt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iYear);
                                sSelectCol = sSelectCol + ",tbody.GSTRate";
                            }
                            else
                            {
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + irt + "' = 'NO' OR '" + irt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iYear);

                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iYear);
                                sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + crt + "' = 'NO' OR '" + crt + "' = '') THEN  CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iYear);
                            }

                            sbBuilder.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + csrt + "' = 'NO' OR '" + csrt + "' = '') THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + strBeforeInclusiveTax2 + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iYear);
                            // Same InvValue and TaxableValue rule as the transaction-currency
                            // variant, but on summed |mAmount2|, subtracting the tbody amounts as
                            // stored.
                            sbBuilder.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + strMinus1 + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + strBeforeInclusiveTax1 + ") END),0) as decimal(20,2)) TaxableValue,", iYear);
                            // Cess is the summed csrt amount multiplied by the exchange rate.
                            sbBuilder.AppendFormat(" CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess", iYear);
                            sSelectCol = sSelectCol + ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";
                            if (blnUpdatedControllables)
                            {
                                sSelectCol = sSelectCol + ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sSelectCol = sSelectCol + ",bItemUnits.sName";
                            }
                        }
                        sSelectCol = sSelectCol + ",mCurrency.fExchangeRate";
                        sSelectCol = sSelectCol + ",tbody.crt,tbody.srt,tbody.irt,tbody.csrt";
                    }
                }
                // sDataColumns is passed as a format string, so {0} in it becomes iYear and any
                // literal brace must be doubled. A comma is added after it, so the text must not
                // end with one. With no extra columns, a lone comma still separates Cess from
                // BusinessType.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    sbBuilder.AppendFormat(_InvoiceReturns.sDataColumns + ",", iYear);
                }
                else
                {
                    sbBuilder.AppendFormat(",");
                }

                // BusinessTypes 0 gives 'B2B', 1 'B2C', 2 'EXP' and 3 'IMP'. URType is 'B2B' or
                // 'B2CL' for types 0 and 1 only. CustBType is 'EXP' only for type 2 with
                // TypeofTaxpayers 10. NULL counts as 0, so an account without a type reports B2B.
                sbBuilder.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType, CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 2 AND ISNULL(bookac.TypeofTaxpayers, 0) = 10) THEN 'EXP' ELSE '' END as CustBType ", iYear);

                // iFilingStatus is bits 4-7 of iGSTFlag: for 0x35, 0x35 & 0xF0 = 0x30, and
                // dividing by 2^4 gives 3. iGSTFlag is grouped for this reason.
                sbBuilder.Append(",ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) iFilingStatus");

                sbBuilder.AppendFormat(" ", iYear);
                // The inner joins to body rows and to the voucher's header-data table drop headers
                // that lack either. All other joins are LEFT, so a missing master only yields
                // NULLs, which the ISNULL wrappers turn into defaults.
                sbBuilder.AppendFormat(" FROM tCore_Header_{0}", iYear);
                sbBuilder.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYear);
                sbBuilder.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYear);
                // Format arguments come in the order voucher type, then year: voucher type 3841 in
                // year 5 reads tCore_HeaderData3841_5. The body-table join below uses the same
                // order.
                sbBuilder.AppendFormat(" JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iYear);
                sbBuilder.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iYear);
                sbBuilder.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                sbBuilder.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iYear);
                sbBuilder.AppendFormat(" LEFT JOIN mCore_Units ON mCore_Units.iMasterId = tCore_Indta_{0}.iUnit", iYear);

                sbBuilder.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                sbBuilder.AppendFormat(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYear);
                // In sub-ledger mode the party comes from vmCore_SubLedger through the line's tag
                // column iTag50; otherwise from vmCore_Account by the line's iBookNo. Both are
                // aliased bookac, so every GSTIN, state and business-type column follows this
                // choice.
                if (_InvoiceReturns.bSubLedger)
                {
                    sbBuilder.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iYear);
                    sbBuilder.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iYear, 50);
                }
                else
                {
                    sbBuilder.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iYear);
                }
                // vAcct, joined on the line's iCode, supplies SalesPurAccount and must pass the
                // iTreeId filter.
                sbBuilder.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYear);
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                {
                    sbBuilder.AppendFormat(" LEFT JOIN vmCore_State ON vmCore_State.iMasterId = theader.PlaceofSupply", iYear);
                }
                // The body-field path joins the item named by tbody.Item and adds a filter that
                // keeps only items with iTreeId 0, or lines with no item. The unit master is
                // joined only when units come from CDUnits.
                if (lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) <= 0)
                {
                    sbBuilder.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item", iYear);
                    sFilterCondition2 = sFilterCondition2 + " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                    if (!blnUpdatedControllables)
                    {
                        sbBuilder.AppendFormat(" LEFT JOIN mGST_FUnits bItemUnits ON bItemUnits.iUId = tbody.CDUnits", iYear);
                    }
                }
                // A line without an FX row leaves fExchangeRate NULL, which every conversion reads
                // as 1.
                sbBuilder.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iYear);
                if (iShipAdd > 0 && !string.IsNullOrEmpty(sShipAdd))
                {
                    sbBuilder.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iYear);
                    // The ship-to table is sShipAdd with the year suffix, matched on tag column
                    // iTag{iShipAdd}. For example, sShipAdd "X", iShipAdd 7 and year 5 join X_5 on
                    // iTag7. Its iTreeId filter goes into sFilterCondition2.
                    sbBuilder.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iYear, sShipAdd, iShipAdd);
                    sFilterCondition2 = sFilterCondition2 + " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                sbBuilder.AppendFormat(" ", iYear);
                // sStartEndDate is inserted as a ready-made condition. Rows must also be of the
                // requested voucher type and have iDate at or above the fixed lower bound.
                sbBuilder.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (tCore_Header_{1}.iDate >= 132187905)", _InvoiceReturns.sStartEndDate, iYear, _InvoiceReturns.iVoucherType);
                // Clears the shared ref string before the next helper call, so earlier content is
                // not passed on.
                sVoucherTypes = string.Empty;
                // When returns are not enabled for the company, only headers whose filing-status
                // bits equal _InvoiceReturns.iFilingStatus or 6 are kept.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref sVoucherTypes))
                {
                    sbBuilder.AppendFormat(" AND (isnull((tCore_Header_{0}.iGSTFlag&0xF0)/POWER(2,4),0) in (" + _InvoiceReturns.iFilingStatus.ToString() + ",6))", iYear);
                }
                // Listed voucher types keep only lines with a product, so lines without one in
                // those vouchers are left out.
                if (lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                    sbBuilder.AppendFormat(" and tCore_Indta_{0}.iProduct != 0 ", iYear);

                // Only lines with iAuthStatus 1 and iType 0, from headers with bVersion 0, are
                // reported.
                sbBuilder.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 ", iYear);
                sbBuilder.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iYear);
                // Each master must have iTreeId 0 or be absent, since ISNULL turns a missing row
                // into 0. The vmCore_Product filter applies on both paths.
                sbBuilder.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iYear);
                sbBuilder.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iYear);
                sbBuilder.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iYear);

                // For CN-Sales and DN-Sales on the body-field path, lines flagged as other charges
                // are removed from the rows. Their amount still reaches the OtherCharges column
                // through the subquery.
                if ((_InvoiceReturns.sBusinessType == "CN-Sales" || _InvoiceReturns.sBusinessType == "DN-Sales") && lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) <= 0)
                {
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref sVoucherTypes))
                    {
                        sbBuilder.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ", iYear);
                    }
                }
                // The entity filter applies only when both the preference tag and the entity id
                // are positive. A group list containing a comma becomes IN (...); a single value,
                // or no group at all, becomes an equality. For example, "4,9" gives iFaTag IN
                // (4,9), and "4" gives iFaTag = 4.
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (String.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sbBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYear, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sbBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iYear, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                        else
                        {
                            sbBuilder.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iYear, _InvoiceReturns.sMultiEntityGroupMasterIds);
                        }
                    }
                }
                // sFilterCondition2 holds the caller's condition plus any iTreeId filters added
                // above. It passes through AppendFormat, so {0} in it becomes iYear and literal
                // braces must be doubled.
                sbBuilder.AppendFormat(sFilterCondition2 ?? "", iYear);
                // Grouping by iBodyId makes each body line one output row. The header, party,
                // state and GSTIN columns listed here are the ones the SELECT uses outside
                // aggregates.
                sbBuilder.AppendFormat(" GROUP BY tCore_Data_{0}.iBodyId,tCore_Header_{0}.iHeaderId,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate,tCore_Data_{0}.mAmount2,tCore_Header_{0}.iGSTFlag,", iYear);
                sbBuilder.AppendFormat("bookac.sName,bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.BusinessTypes,bookac.TypeofTaxpayers,vmCore_State.TIN,bookac.GSTStateName,", iYear);
                if (iShipAdd > 0 && !string.IsNullOrEmpty(sShipAdd))
                {
                    sbBuilder.AppendFormat("bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode,", iYear);
                }
                else
                {
                    sbBuilder.AppendFormat("bookac.GSTIN,", iYear);
                }

                sbBuilder.Append("theader.SupplyNoteType,");
                if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0 || lstVType.Count(x => x.ID == _InvoiceReturns.iVoucherType) > 0)
                {
                    sbBuilder.AppendFormat("theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote", iYear);
                }

                // sSelectCol normally starts with a comma and is appended as it stands; a comma is
                // added only when it does not.
                sbBuilder.Append(sSelectCol.Trim().StartsWith(",") ? sSelectCol : "," + sSelectCol);
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    // sDataColumnsGroupBy is used as a format string with no arguments, so it must
                    // contain no {n} items. A leading comma is added when missing.
                    sbBuilder.AppendFormat(_InvoiceReturns.sDataColumnsGroupBy.ToString().Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy);
                }
                // Closes the derived table a. Sorting on the place-of-supply text puts rows for
                // the same place together.
                sbBuilder.AppendFormat(" )a ");
                sbBuilder.AppendFormat(" ORDER BY a.PlaceofSupply");

                string sNotesQuery = sbBuilder.ToString();

                DataSet ds = null;
                // GetData runs the query text. On failure, the ref string is what the error branch
                // logs and returns.
                ds = _BLReg.GetData(sNotesQuery, ref sVoucherTypes, iCompId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Only the first result table is read; when it has no rows, the empty list is
                    // kept.
                    DataTable dtCDNR = ds.Tables[0];
                    if (dtCDNR != null && dtCDNR.Rows.Count > 0)
                    {
                        // The shared ConvertToList helper turns the rows into CDNRCDNURInvoices
                        // items, which replace the empty list.
                        lstCDN = _BLGen.ConvertToList<CDNRCDNURInvoices>(dtCDNR);
                    }
                }
                else
                {
                    // A null result, or a dataset with no tables, counts as a query error. The ref
                    // string from GetData is logged and copied into strError.
                    FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRInvoicesv17 - Query Error : " + sVoucherTypes);
                    strError = sVoucherTypes;
                }
            }
            catch (Exception ecgst)
            {
                // Any exception while building or running the query is logged with its message and
                // reported through strError. The return value is then whatever lstCDN held, which
                // is empty unless the conversion had already finished.
                FConvert.LogFile("DradeVelReturnsDB.log", DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR1CDNRInvoicesv17 : " + ecgst.Message);
                strError = ecgst.Message;
            }
            return lstCDN;
        }
    }
}

/*
 * Builds and runs one SQL query that lists credit and debit note lines for a GST return, then
 * turns the rows into CDNRCDNURInvoices objects. The voucher mapping is first turned into column
 * names qualified by the financial year. The shape of the SELECT then depends on three things:
 * whether the voucher type is in the inventory-based group, whether transaction-currency reporting
 * is on, and which tax columns are mapped. An inner query aggregates each voucher line with its
 * taxes, party, product and place of supply. An outer query derives the rate, the validity flags
 * and a fallback taxable value. Every unaggregated SELECT piece needs a matching GROUP BY entry,
 * and those entries are collected in sGroupByColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using FControls;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using Focus.GSTN.API;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLReturnsOnlineDB
    {
        /// <summary>
        /// Returns one CDNRCDNURInvoices per row of the final query. The list is empty when nothing
        /// matches, when the query fails or when an exception is thrown. iCompId selects the
        /// company and, through FConvert.GetYearId, the year suffix used on every table name.
        /// _Prefrences switches currency, unit, HSN and Section 9(5) handling. _InvoiceReturns
        /// supplies the voucher type, the mapping, and raw SQL text for the date predicate, joins,
        /// columns and filters. The method also changes the caller's objects: mapping names are
        /// trimmed in place, and conditions may be appended to _InvoiceReturns.sWhereCondition.
        /// strError is written only on failure and otherwise keeps its incoming value.
        /// </summary>
        public List<CDNRCDNURInvoices> GetR3BCDNRInvoicesv17(int iCompId, GSTPreferences _Prefrences, GSTInvoiceReturns _InvoiceReturns, ref string strError)
        {
            // lRetVal starts as an empty list and is replaced with data only by the final
            // conversion. Every failure path therefore returns an empty, non-null list.
            List<CDNRCDNURInvoices> lRetVal = new List<CDNRCDNURInvoices>();
            // Every step, from the mapping lookups to the database call, runs inside this try. A
            // bad mapping entry, a null property or a malformed format string therefore ends in
            // the catch block below instead of reaching the caller.
            try
            {
                #region V.1.6

                string sError = string.Empty;
                List<IdNamePair> lVType = new List<IdNamePair>();
                // lVType holds the voucher types derived from the three base codes passed as text.
                // Whether _InvoiceReturns.iVoucherType is among them is tested repeatedly below,
                // and it decides where product data comes from. Members read products from
                // tCore_Indta and vmCore_Product and get SalPurReturnType 1. All other types read
                // the item from the voucher's own body table through the bItem alias. An empty
                // list sends every voucher down the bItem path.
                lVType = GetVTypesByBaseVType(iCompId, "1792,6400,2048", ref sError);

                // The year id becomes a suffix on every core table name: for example,
                // tCore_Header_{0} with year id 3 becomes tCore_Header_3. It is also appended to
                // each mapped table name below.
                int iFinYearId = FConvert.GetYearId(iCompId);

                // sGroupByColumns collects, as a comma-prefixed list, every unaggregated
                // expression that the optional branches add to the inner SELECT. It is appended to
                // the GROUP BY at the end. If a new unaggregated column is added without a
                // matching entry here, the database rejects the query.
                string sGroupByColumns = string.Empty;
                // TxVal and the Tx...Amt strings hold fully qualified column names built from the
                // mapping: table name plus year id, a dot, then the column. An empty string means
                // the parameter is not mapped, and the query then uses zero or a fallback in its
                // place.
                string TxVal = string.Empty;
                string TxCRAmt = string.Empty;
                string TxSRAmt = string.Empty;
                string TxIRAmt = string.Empty;
                string TxCSRAmt = string.Empty;
                string ROFF = string.Empty;
                string OC = string.Empty;
                string DIS = string.Empty;
                string TxCVALORM = string.Empty;
                string TxSTCESS = string.Empty;
                string TxQTTOT = string.Empty;
                // The three quantity flags default to "NO". GetBodyFieldsPostAccountsValue
                // overwrites them, but only in the non-inventory branch. bUOM starts true, so
                // units come from the item's default base unit unless the e-invoice check below
                // turns it off.
                string sCRQty = "NO", sSRQty = "NO", sCSRQty = "NO";
                bool bUOM = true, bDIS = false, bOC = false, bTXCVALORM = false, bTXSTCESS = false, bLev = false;
                bool bROFF = false;
                string sLitle = string.Empty;
                string sapostaxamt = string.Empty;
                string sManualTax = string.Empty;
                string sabc = string.Empty;

                // The mapping links parameter names such as crt, srt, irt, csrt and txval to a
                // table and column. When it is null or empty, every Tx string stays empty. The
                // query then falls back to zero tax and uses the absolute line amount as the
                // invoice value.
                List<GSTFieldsMapping> lRetVals = _InvoiceReturns.VoucherMapping;
                if (lRetVals != null && lRetVals.Count > 0)
                {
                    // Names are trimmed in place on the caller's objects, so entries saved with
                    // stray spaces still match the exact string comparisons below. A null
                    // sParameterName throws here, and the catch block reports it.
                    lRetVals.ForEach(x => { x.sParameterName = x.sParameterName.Trim(); });
                    // Each list gathers the entries for one parameter. Only the first match of a
                    // parameter is ever read, so a later duplicate mapping row has no effect. crt
                    // and srt share one list because they are tested together before each is
                    // looked up on its own.
                    List<GSTFieldsMapping> lCurTxtTR = lRetVals.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                    List<GSTFieldsMapping> lCurTxtIR = lRetVals.Where(x => x.sParameterName == "irt").ToList();
                    List<GSTFieldsMapping> lCurTxtCSR = lRetVals.Where(x => x.sParameterName == "csrt").ToList();
                    List<GSTFieldsMapping> lTXVAL = lRetVals.Where(x => x.sParameterName == "txval").ToList();
                    List<GSTFieldsMapping> lROFF = lRetVals.Where(x => x.sParameterName == "roundoff").ToList();
                    List<GSTFieldsMapping> lGrps = lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList();
                    List<GSTFieldsMapping> lDisc = lRetVals.Where(x => x.sParameterName == "Discount").ToList();
                    List<GSTFieldsMapping> lImpt = lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList();
                    List<GSTFieldsMapping> lStaCes = lRetVals.Where(x => x.sParameterName == "StateCes").ToList();
                    List<GSTFieldsMapping> lInvVal = lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList();
                    
                    if (lCurTxtTR.Count > 0)
                    {
                        if (lRetVals.Any(x => x.sParameterName == "crt") && !string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "crt").ToList()[0].sColumn))
                        {
                            // The CGST rate column is qualified as table name, year id, dot,
                            // column. For example, sTableName TaxTbl, year id 3 and sColumn Input1
                            // give TaxTbl3.Input1. Every mapped parameter uses the same pattern.
                            // An entry with an empty sColumn leaves the string empty, so that
                            // parameter counts as unmapped. The Count check in each block guards
                            // the [0] index against an empty result.
                            TxCRAmt = lRetVals.Where(x => x.sParameterName == "crt").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                        }
                        if (lRetVals.Any(x => x.sParameterName == "srt") && !string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "srt").ToList()[0].sColumn))
                        {
                            TxSRAmt = lRetVals.Where(x => x.sParameterName == "srt").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                        }
                    }
                    if (lCurTxtIR.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "irt").ToList()[0].sColumn))
                        {
                            TxIRAmt = lRetVals.Where(x => x.sParameterName == "irt").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;

                        }
                    }
                    if (lCurTxtCSR.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn))
                        {
                            TxCSRAmt = lRetVals.Where(x => x.sParameterName == "csrt").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                        }
                    }
                    if (lTXVAL.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "txval").ToList()[0].sColumn))
                        {
                            // When txval is mapped, its Val form is used directly as the taxable
                            // amount. Otherwise the taxable amount is derived from the mapped rate
                            // and tax amount.
                            TxVal = lRetVals.Where(x => x.sParameterName == "txval").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                        }
                    }
                    if (lROFF.Count > 0)
                    {
                        // Optional parameters are read only when their iHBSFM is 3 or 4, and 4
                        // also sets the matching boolean flag. Any other value, or an empty
                        // sColumn, leaves the column string empty.
                        if (lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn))
                            {
                                ROFF = lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                            }
                            if (lRetVals.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM == 4)
                            {
                                bROFF = true;
                            }
                        }
                    }
                    if (lGrps.Count > 0)
                    {
                        if (lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn))
                            {                                
                                OC = lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                            }
                            if (lRetVals.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM == 4)
                            {
                                bOC = true;
                            }
                        }
                    }
                    if (lDisc.Count > 0)
                    {
                        if (lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn))
                            {
                                DIS = lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;                               
                            }
                            if (lRetVals.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM == 4)
                            {
                                bDIS = true;
                            }
                        }
                    }
                    if (lImpt.Count > 0)
                    {

                        if (lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn))
                            {
                                // The non-ad-valorem cess column feeds only the Cess total. Its
                                // Val form is added to the list of cess terms, so mapping it
                                // raises Cess without changing CessRate.
                                TxCVALORM = lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                            }

                            if (lRetVals.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].iHBSFM == 4)
                            {
                                bTXCVALORM = true;
                            }
                        }
                    }
                    if (lStaCes.Count > 0)
                    {
                        if (lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn))
                            {
                                // State cess feeds the Cess total in the same way. Later, both its
                                // rate form and its Val form are added to the grouping list.
                                TxSTCESS = lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                            }
                            if (lRetVals.Where(x => x.sParameterName == "StateCes").ToList()[0].iHBSFM == 4)
                            {
                                bTXSTCESS = true;
                            }
                        }
                    }
                    if (lInvVal.Count > 0)
                    {
                        if (lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 3 || lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                        {
                            if (!string.IsNullOrEmpty(lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn))
                            {
                                // The StateCesNonAdvlAmt entry fills TxQTTOT. Its Val form is the
                                // fourth possible term of the Cess total.
                                TxQTTOT = lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sTableName + iFinYearId + "." + lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                            }
                            if (lRetVals.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].iHBSFM == 4)
                            {
                                bLev = true;
                            }
                        }
                    }

                }
                else
                {
                    // With no mapping, the result list is simply reset to a new empty list. Query
                    // building continues, so vouchers are still read, with no tax columns mapped.
                    lRetVal = new List<CDNRCDNURInvoices>();
                }
                // The shipping master settings are copied to locals because purchase notes clear
                // them below without touching _InvoiceReturns.
                int iShipAddIsASeperateMaster = _InvoiceReturns.iShipAddIsASeperateMaster;
                string sShipAddIsASeperateMasterName = _InvoiceReturns.sShipAddIsASeperateMasterName;
                string strwhr = string.Empty;
                // The caller's extra WHERE text is captured here and is appended after the
                // built-in filters. Whitespace-only text counts as none.
                if (!string.IsNullOrWhiteSpace(_InvoiceReturns.sWhereCondition)) { strwhr = _InvoiceReturns.sWhereCondition; }
                // Purchase credit and debit notes never use the separate shipping master. Its tag
                // index and name are cleared, so the ShippingTag columns, shipAcct joins and
                // shipAcct groupings are left out. For every other business type, the e-invoice
                // settings decide where units come from.
                if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                {
                    iShipAddIsASeperateMaster = 0;
                    sShipAddIsASeperateMasterName = string.Empty;
                }
                else
                {
                    // bUOM becomes false only when all three conditions hold: an e-invoice
                    // configuration with a positive id exists, the preference to report units is
                    // off, and the voucher type has a CDUnits field. In that case the bItem branch
                    // reads units from mGST_FUnits through tbody.CDUnits and reports CNDNUnit as
                    // 1.
                    GSTEInvoice objTx = _BLPref.GetEInvoiceDetails(iCompId, ref sError);
                    if (objTx.iEInvoiceId > 0)
                    {
                        if (!_Prefrences.bReportUOM)
                        {
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "CDUnits", 0, ref sError) == true)
                            {
                                bUOM = false;
                            }
                        }
                    }
                }
                #region Query

                // The outer SELECT reads from the derived table a, built below. It adds constant
                // columns such as RefAdjVType 0 and IsAdjInvFiled 1 and passes the inner columns
                // through. It also recomputes Rate, ValidRate and TaxableValue from the inner tax
                // figures.
                StringBuilder sb = new StringBuilder();
                // RefAdjNo repeats AdjInvNo when that is non-empty and is '' otherwise, so a NULL
                // adjustment number never reaches the result. This text has no placeholder, so the
                // year id argument has no effect.
                sb.AppendFormat("SELECT 0 RefAdjVType,CASE WHEN (ISNULL(a.AdjInvNo,'') <> '') THEN a.AdjInvNo ELSE '' END as RefAdjNo,'' RefAdjVName,'' RefAdjDate,", iFinYearId);
                // The business type is written as a SQL string literal. Doubling each single quote
                // keeps a value like A'B inside one literal, and a null business type becomes an
                // empty string.
                sb.AppendFormat("'" + (_InvoiceReturns.sBusinessType ?? string.Empty).Replace("'", "''") + "' Document,a.AdjInvNo,a.AdjInvDate,a.ValidAdjInvNo,a.AdjInvValue,a.VType,a.GSTIN,a.ValidGSTIN,a.NatureofDocument,a.VName,", iFinYearId);
                // The inner query always produces ShippingTag columns, as empty strings off the
                // shipping-master path. The outer query passes them through only when a shipping
                // master is configured.
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    sb.AppendFormat("a.ShippingTagName,a.ShippingTagCode,");
                }
                sb.AppendFormat("a.ValidateGSTIN,");
                sb.AppendFormat("1 IsAdjInvFiled,1 ValidAdjustment,a.CVState,a.CViState,");
                sb.AppendFormat("a.iReverseCharge,a.ReverseCharge,a.iNoteSupplyType,a.NoteSupplyType,a.JsonNoteSupplyType,");
                sb.AppendFormat("a.TypeofPurchase,a.Product,a.HSN,a.Units,a.FUnits,a.ProdType,a.ProdCategory,a.EComProduct,a.EcomTIN,");
                sb.AppendFormat("a.InvNo,a.InvDate,a.DocType,a.ReasonIssueNote,a.CustomerVendor,a.CustomerVendorCode,a.SalesPurAccount,");
                sb.AppendFormat("a.iPlaceofSupply,a.PlaceofSupply, a.ValidPlaceofSupply,a.InvValue,a.InclusiveTax,a.ValidInvValue,");
                // For inventory-based voucher types, the rate is the IGST rate when that is
                // positive, and otherwise CGST plus SGST at two decimals. ValidRate is 1 only when
                // that rate is in the fixed list. For example, CGST 9 and SGST 9 give Rate 18.00
                // and ValidRate 1, while 2 and 2 give 4.00 and ValidRate 0.
                if (lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    sb.Append("1 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END as Rate,CASE WHEN (CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CAST(a.CGSTRate as decimal(20,3)) + CAST(a.SGSTRate as decimal(20,3)) as decimal(20,2)) END) IN (0.00,0.10,0.25,1.00,1.50,3.00,5.00,6.00,7.50,12.00,18.00,28.00) THEN 1 ELSE 0 END as ValidRate,");
                }
                else
                {
                    // Other voucher types snap an intrastate rate into bands instead of validating
                    // it, and ValidRate is always 1. CGST 2.5 plus SGST 2.5 is 5, which lies
                    // between 4 and 6, so Rate is 5.00. A sum of 0.10 stays 0.10. A sum of 18
                    // matches no band and falls to the ELSE, which adds the rounded halves: 9 + 9
                    // = 18.00. Sums of exactly 4 or 6 also reach the ELSE, so 2 plus 2 stays 4.00.
                    // A positive IGST rate is used as it is.
                    sb.Append("0 SalPurReturnType,CASE WHEN (ISNULL(a.IGSTRate,0) > 0) THEN CAST(a.IGSTRate as decimal(20,2)) ELSE CAST(CASE WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 0.10) THEN 0.10 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.10 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 1) THEN 0.25 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 0.25 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 1) THEN 1.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 1 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 2) THEN 1.50 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 2 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 4) THEN 3.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 4 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) < 6) THEN 5.00 WHEN ((CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) > 6 AND (CAST(a.CGSTRate as decimal(20,2)) + CAST(a.SGSTRate as decimal(20,2))) <= 8) THEN 7.50 ELSE (ROUND(CAST(a.CGSTRate as decimal(20,2)), 0) + ROUND(CAST(a.SGSTRate as decimal(20,2)), 0)) END as decimal(20,2)) END as Rate,1 ValidRate,");
                }
                // Tax amounts are passed through rounded to two decimals, with NULL treated as
                // zero.
                sb.AppendFormat("CAST(ISNULL(a.CGST, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(a.SGST, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(a.IGST, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(a.Cess,0) as decimal(20,2)) Cess,");
                // TaxableValue keeps the inner value when that is positive. Otherwise it is
                // rebuilt as 100 divided by the rate, times the tax. With an IGST rate of 18 and
                // IGST of 90, that gives 100 / 18 * 90 = 500.00. NULLIF turns a zero rate or zero
                // tax into NULL, and ISNULL then yields 0 instead of a divide-by-zero error. ABS
                // keeps the result positive when amounts are negative.
                sb.AppendFormat("CASE WHEN (ISNULL(a.TaxableValue, 0) > 0) THEN CAST(ISNULL(a.TaxableValue, 0) as decimal(20, 2)) ELSE (CASE WHEN (ISNULL(a.IGSTRate, 0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(a.IGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.IGST as decimal(20,5))), 0) as decimal(20, 2))),0) ELSE CAST(ISNULL(ABS(CAST(100 / NULLIF((+cast(a.CGSTRate as decimal(20,3)) + cast(a.SGSTRate as decimal(20,3))), 0) * NULLIF((+cast(a.CGST as decimal(20,5)) + cast(a.SGST as decimal(20,5))), 0) as decimal(20,5))),0) as decimal(20, 2)) END) END as TaxableValue,");
                
                sb.AppendFormat("a.FiledDate,a.BusinessType,a.TypeofTaxpayers,a.URType,a.PreGST, 1 iStatus ", iFinYearId);
                sb.AppendFormat(" FROM (", iFinYearId);

                // The inner query starts with the voucher name, type and number, plus a date that
                // dbo.fGST_GetDateMonth produces from the integer iDate. These header columns,
                // together with mAmount2, open the fixed GROUP BY written near the end.
                sb.AppendFormat(" select cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo,dbo.fGST_GetDateMonth(tCore_Header_{0}.iDate) InvDate,", iFinYearId);

                // With bValidateGSTIN, the party name and GSTIN come from the header's VendorName
                // and GSTIN fields instead of the account master. ValidGSTIN is then simply 1
                // whenever a GSTIN is present, and both header fields are grouped on at the end.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    sb.AppendFormat("1 ValidateGSTIN,'' ShippingTagName,'' ShippingTagCode,theader.VendorName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(theader.GSTIN,'') GSTIN,CASE WHEN (ISNULL(theader.GSTIN, '') <> '') THEN 1 ELSE 0 END as ValidGSTIN,", iFinYearId);
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                    {
                        sb.Append("0 ValidateGSTIN,ISNULL(shipAcct.sName,'') ShippingTagName,ISNULL(shipAcct.sCode,'') ShippingTagCode,");
                        // On the shipping-master path, the GSTIN comes from the shipping master
                        // row, except when its code is 'NA', in which case the book account's
                        // GSTIN is used. ValidGSTIN depends on the account's BusinessTypes. Type
                        // 0, or type 2 with TypeofTaxpayers 8 or 14, is valid when a GSTIN is
                        // present. Types 1 and 2 otherwise are valid when it is absent. Any other
                        // type gives ''. For example, a type 1 account with an empty GSTIN gives
                        // 1, while a type 0 account with an empty GSTIN gives 0.
                        sb.AppendFormat("bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (ISNULL(bookac.GSTIN,'')) ELSE (ISNULL(shipAcct.GSTIN,'')) END as GSTIN,CASE WHEN (ISNULL(shipAcct.sCode,'') = 'NA') THEN (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END)\tWHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) ELSE (CASE WHEN ((ISNULL(bookac.BusinessTypes, 0) = 0) OR (ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2) THEN (CASE WHEN(ISNULL(shipAcct.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END) END as ValidGSTIN,", iFinYearId);
                    }
                    else
                    {
                        sb.Append("0 ValidateGSTIN,'' ShippingTagName,'' ShippingTagCode,");
                        // Without a shipping master, the same test runs on the book account alone.
                        // Here type 3 joins types 1 and 2 in the group that is valid only when no
                        // GSTIN is present.
                        sb.AppendFormat("bookac.sName CustomerVendor,bookac.sCode CustomerVendorCode,vAcct.sName SalesPurAccount,ISNULL(bookac.GSTIN,'') GSTIN,CASE WHEN((ISNULL(bookac.BusinessTypes, 0) = 0) OR(ISNULL(bookac.BusinessTypes, 0) = 2 AND (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') <> '') THEN 1 ELSE 0 END) WHEN (ISNULL(bookac.BusinessTypes, 0) = 1 OR ISNULL(bookac.BusinessTypes, 0) = 2 OR ISNULL(bookac.BusinessTypes, 0) = 3) THEN (CASE WHEN(ISNULL(bookac.GSTIN, '') = '') THEN 1 ELSE 0 END) ELSE '' END as ValidGSTIN,", iFinYearId);
                    }
                }
                // A party without TypeofTaxpayers reports 0. The column is covered by
                // bookac.TypeofTaxpayers in the fixed grouping tail.
                sb.AppendFormat(" ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers ,", iFinYearId);

                // This block adds adjustment, note supply type, reason and place-of-supply columns
                // in every case except one: a non-inventory voucher type with
                // iEnableCrDrBodyFldsQuery above zero. The same condition guards the vState join
                // and the vState and header fields in the GROUP BY. All three tests must stay
                // identical, or the query will refer to a missing alias or column.
                if (!(_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && !(lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)))
                {
                    // Adjustment invoice fields are emitted as fixed blanks, with ValidAdjInvNo 1,
                    // AdjInvValue 0 and PreGST 'N'. Every row therefore passes the adjustment
                    // checks in the outer query.
                    sb.AppendFormat("'' AdjInvVt,'' AdjInvNo,1 ValidAdjInvNo,'' AdjInvDate,CAST(0 as decimal(20,2)) AdjInvValue,'N' PreGST,", iFinYearId);
                    // SupplyNoteType values 1 to 9 map to a display label in NoteSupplyType and a
                    // short code in JsonNoteSupplyType, while iNoteSupplyType keeps the number.
                    // NULL counts as 0 and, like any value outside 1 to 9, gives empty strings.
                    // For example, 1 gives 'Regular' and 'R', and 6 gives 'SEZ supplies with
                    // payment' and 'SEWP'.
                    sb.AppendFormat("ISNULL(theader.SupplyNoteType,0) iNoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'Regular' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZ supplies with payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZ supplies without payment' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'Deemed Exp' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'Intra-State supplies attracting IGST' ELSE '' END as NoteSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'R' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DE' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'ISSIGST' WHEN (ISNULL(theader.SupplyNoteType,0) = 9) THEN 'B2CS' ELSE '' END as JsonNoteSupplyType,", iFinYearId);
                    // A missing or zero ReasonForIssuingNote is reported as 'Sales Return'. Values
                    // 1 to 5 map to the listed reasons, and anything else becomes 'Others'.
                    sb.AppendFormat("CASE WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 0) THEN 'Sales Return' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 1) THEN 'Post sale discount' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 2) THEN 'Deficiency in service' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 3) THEN 'Correction in invoice' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 4) THEN 'Change in POS' WHEN (ISNULL(theader.ReasonForIssuingNote,0) = 5) THEN 'Finalization of Provisional assessment' ELSE 'Others' END as ReasonIssueNote,", iFinYearId);
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        // The place of supply comes from the state in theader.GSTINState when
                        // GSTINs are validated from the header, and from theader.PlaceofSupply
                        // otherwise, matching the vState join chosen later. dbo.fGST_GetPOS
                        // formats the state's TIN, and iPlaceofSupply holds the TIN itself, with
                        // an empty or NULL TIN becoming 0. ValidPlaceofSupply is 1 only when both
                        // the header field and the TIN are positive.
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.GSTINState,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iFinYearId);
                    }
                    else
                    {
                        sb.AppendFormat("CASE WHEN (ISNULL(theader.PlaceofSupply,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vState.TIN = '' THEN 0 ELSE ISNULL(vState.TIN, 0) END) ELSE '' END AS PlaceofSupply,CASE WHEN (vState.TIN IS NULL OR  vState.TIN = '') THEN 0 ELSE vState.TIN END as iPlaceofSupply,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply,", iFinYearId);
                    }
                }
                // CVState and CViState describe the party's own registered state from
                // bookac.GSTStateName, separately from the place of supply, and are computed on
                // every path.
                sb.AppendFormat("CASE WHEN (ISNULL(bookac.GSTStateName,0) > 0) THEN dbo.fGST_GetPOS(CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END) ELSE '' END AS CVState, CASE WHEN vAcctState.TIN = '' THEN 0 ELSE ISNULL(vAcctState.TIN, 0) END as CViState,", iFinYearId);
                // The voucher type is masked with 0xff00 so that only its upper byte is compared.
                // A type of 4097 (0x1001) masks to 4096 and is labelled 'Credit Note'. Unlisted
                // values give an empty NatureofDocument.
                sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840)) THEN 'Debit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096)) THEN 'Credit Note' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'Refund Voucher' ELSE '' END as NatureofDocument,", iFinYearId);
                // DocType uses the same mask and returns 'D', 'C' or 'R'. Its WHEN clauses are
                // tested in order, and a value in no list gives ''.
                sb.AppendFormat("CASE WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (3840,1792,6400,2048)) THEN 'D' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4096,1792,6400,2048)) THEN 'C' WHEN ((tCore_Header_{0}.iVoucherType&0xff00) IN (4864)) THEN 'R' ELSE '' END as DocType,", iFinYearId);
                // ValidInvValue is 1 when the group's absolute line amounts add up to more than
                // zero. A zero-value line is therefore flagged, not dropped.
                sb.AppendFormat("CASE WHEN(ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) > 0) THEN 1 ELSE 0 END as ValidInvValue,", iFinYearId);
                sb.AppendFormat("", iFinYearId);
                // Inventory-based voucher types take product details from vmCore_Product through
                // tCore_Indta and always report InclusiveTax 0. The inclusive-tax arithmetic of
                // the other branch never applies to them.
                if (lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)
                {
                    sb.AppendFormat("0 InclusiveTax,ISNULL(vmCore_Product.sName, '') Product,ISNULL(vmCore_Product.sCode, '') ProductCode,", iFinYearId);
                    // When HSN-based item typing is enabled, a product counts as a service only if
                    // its HSN/SAC code starts with 99. CHARINDEX returns 1 for '998314', which is
                    // a service, but 3 for '1999', which stays Goods. Otherwise, iProductType 1
                    // marks a service.
                    if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                    {
                        sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(vmCore_Product.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                    }
                    else
                    {
                        sb.AppendFormat(" CASE WHEN (vmCore_Product.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                    }
                    // CNDNUnit is fixed at 0 because this path always takes units from the
                    // product's default base unit. A ProductCategory of NULL or 0 is 'Normal', and
                    // values 1 to 5 map to the listed categories.
                    sb.AppendFormat("0 CNDNUnit,CASE WHEN (vmCore_Product.ProductCategory IS NULL OR vmCore_Product.ProductCategory IN (0)) THEN 'Normal' WHEN (vmCore_Product.ProductCategory = 1) THEN 'Capital Goods' WHEN (vmCore_Product.ProductCategory = 2) THEN 'Exempted' WHEN(vmCore_Product.ProductCategory = 3) THEN 'Non-GST' WHEN(vmCore_Product.ProductCategory = 4) THEN 'Reverse Charge' WHEN (vmCore_Product.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iFinYearId);
                    if (_Prefrences.bEnableSectionNineFive)
                    {
                        // With Section 9(5) reporting enabled, the product's EComProduct flag
                        // picks the label. Because the flag is read unaggregated, it is also added
                        // to the grouping list.
                        sb.Append("CASE WHEN (ISNULL(vmCore_Product.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                        sGroupByColumns += ",vmCore_Product.EComProduct";
                    }
                    else
                    {
                        sb.Append("'NA' EComProduct,");
                    }
                    // FUnits keeps the raw default base unit name, and Units is whatever
                    // dbo.fGST_GetFUnits returns for that name.
                    sb.AppendFormat("ISNULL(vmCore_Product.HSNSAC, '') HSN,ISNULL(vmCore_Product.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(vmCore_Product.iDefaultBaseUnitName) Units,", iFinYearId);
                    // A ProductCategory of 4 marks the line as reverse charge, giving
                    // iReverseCharge 2 and 'Y'. Every other category, including NULL, gives 1 and
                    // 'N'.
                    sb.AppendFormat("CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(vmCore_Product.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,", iFinYearId);
                    if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                    {
                        // Purchase notes report the body's TypeofPurchase. NULL gives '', values 0
                        // to 5 map to the listed labels, and any other value falls to the Section
                        // 17(5) label. The raw column is grouped on.
                        sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iFinYearId);
                        sGroupByColumns += ",tbody.TypeofPurchase";
                    }
                    else
                    {
                        sb.AppendFormat("'' TypeofPurchase,", iFinYearId);
                    }
                    // With transaction-currency reporting on, the mapped tax amounts are used
                    // exactly as stored. The else branch multiplies every amount by
                    // mCurrency.fExchangeRate, or by 1 when the line has no FX row. Rates are
                    // never scaled. Which rate columns are mapped decides which set of IGST, CGST
                    // and SGST expressions is emitted.
                    if (_Prefrences.bReportTransCurrency)
                    {
                        // All three rate columns are mapped here. Each amount column is found by
                        // replacing Input with Val in the rate column's name, so TaxTbl3.Input1
                        // becomes TaxTbl3.Val1. The replacement acts on the whole qualified name,
                        // including the table part.
                        if ((!string.IsNullOrEmpty(TxCRAmt) && !string.IsNullOrEmpty(TxSRAmt)) && !string.IsNullOrEmpty(TxIRAmt))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + TxIRAmt + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + TxCRAmt + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + TxSRAmt + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,");
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                // Without a taxable column, the taxable value is derived from the
                                // summed rate and the summed tax. IGST is used when its rate is
                                // positive, and CGST plus SGST otherwise. An IGST rate of 18 with
                                // 90 of tax gives 100 / 18 * 90 = 500.00. A zero rate or zero tax
                                // becomes NULL through NULLIF and ends as 0.
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iFinYearId);

                                // InvValue is the absolute line amount when all three rates are
                                // zero, and otherwise the tax plus the derived taxable value.
                                // Continuing the example, 90 of IGST plus 500 taxable gives
                                // 590.00. CGST and SGST of 45 each at 9 percent each give 90 + 100
                                // / 18 * 90 = 590.00 as well.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxIRAmt + ",0) + ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                // When a taxable column is mapped, InvValue adds that column's Val
                                // form to the tax amount instead of deriving it. IGST of 90 with a
                                // taxable amount of 500 again gives 590.00.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxIRAmt + ",0) + ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iFinYearId);
                            }
                            // Rates and amounts appear both unaggregated and inside SUM, so both
                            // forms go into the grouping list, in the same ISNULL shape used in
                            // the SELECT.
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxIRAmt + ",0),ISNULL(" + TxCRAmt + ",0),ISNULL(" + TxSRAmt + ",0),ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(TxIRAmt))
                        {
                            // Only IGST is mapped, so the CGST and SGST amounts and rates are
                            // emitted as constant zeros, and the tests below look at the IGST rate
                            // alone.
                            sb.AppendFormat("CAST(ISNULL(" + TxIRAmt + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iFinYearId);
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iFinYearId);
                            }
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxIRAmt + ",0),ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(TxCRAmt) && !string.IsNullOrEmpty(TxSRAmt))
                        {
                            // Only CGST and SGST are mapped, and IGST is a constant zero. Rates of
                            // 9 and 9 with amounts of 45 and 45 give a derived taxable value of
                            // 100 / 18 * 90 = 500.00 and an InvValue of 590.00.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + TxCRAmt + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + TxSRAmt + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iFinYearId);
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iFinYearId);
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iFinYearId);
                            }
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCRAmt + ",0),ISNULL(" + TxSRAmt + ",0),ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            // When no tax rate combination is usable, every tax column is zero and
                            // InvValue is the absolute line amount.
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iFinYearId);
                            sb.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iFinYearId);
                        }
                        // A mapped taxable column supplies TaxableValue from its Val form. The
                        // branches above emit a derived TaxableValue only when this column is
                        // missing, and the next test emits a zero TaxableValue when nothing at all
                        // is mapped.
                        if (!string.IsNullOrEmpty(TxVal))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iFinYearId);
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxVal.Replace("Input", "Val") + ",0)";
                        }
                        else if(string.IsNullOrEmpty(TxCRAmt) && string.IsNullOrEmpty(TxSRAmt) && string.IsNullOrEmpty(TxIRAmt) && string.IsNullOrEmpty(TxVal))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iFinYearId);
                        }

                        // Cess is built as a sum of up to four amount terms: the cess rate's Val
                        // column, the non-ad-valorem cess, the state cess and the
                        // StateCesNonAdvlAmt column. With cess of 10 and state cess of 2 mapped,
                        // the column reads as two added terms and yields 12.00. With no terms, it
                        // is a constant zero. CessRate comes only from the csrt mapping.
                        List<string> sTERCESS = new List<string>();
                        if (!string.IsNullOrEmpty(TxCSRAmt))
                        {
                            sTERCESS.Add("CAST(ISNULL(" + TxCSRAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + TxCSRAmt + ",0) as decimal(20,2)) CessRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCSRAmt + ",0),ISNULL(" + TxCSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(TxCVALORM))
                        {
                            sTERCESS.Add("CAST(ISNULL(" + TxCVALORM.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCVALORM.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(TxSTCESS))
                        {
                            sTERCESS.Add("CAST(ISNULL(" + TxSTCESS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxSTCESS + ",0),ISNULL(" + TxSTCESS.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(TxQTTOT))
                        {
                            sTERCESS.Add("CAST(ISNULL(" + TxQTTOT.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxQTTOT.Replace("Input", "Val") + ",0)";
                        }
                        if (sTERCESS.Count > 0)
                        {
                            string sCessSum = "(" + string.Join(" + ", sTERCESS) + ")";
                            // The joined sum is inserted as an argument to {0}, so column text
                            // inside it is not read as format syntax. The Cess column ends this
                            // branch's part of the SELECT without a trailing comma.
                            sb.AppendFormat("{0} Cess ", sCessSum);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        sGroupByColumns += ",mCurrency.fExchangeRate";
                    }
                    else
                    {
                        if ((!string.IsNullOrEmpty(TxCRAmt) && !string.IsNullOrEmpty(TxSRAmt)) && !string.IsNullOrEmpty(TxIRAmt))
                        {
                            // Every tax amount is multiplied by the line's exchange rate, while
                            // rates stay unscaled. With fExchangeRate 80 and an IGST amount of
                            // 1.5, the IGST column is 120.00. When the line has no FX row, ISNULL
                            // uses 1 and the amounts stay unchanged.
                            sb.AppendFormat("CAST(ISNULL(" + TxIRAmt + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(" + TxCRAmt + ",0) as decimal(10,3)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + TxSRAmt + ",0) as decimal(10,3)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iFinYearId);
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                // The derived taxable value scales only the summed tax, not the
                                // summed rate. A rate of 18 and tax of 1.5 at exchange rate 80
                                // give 100 / 18 * 120, about 666.67.
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) ELSE ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) END as TaxableValue,", iFinYearId);

                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxIRAmt + ",0) + ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0) END) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                // A mapped taxable column is multiplied by the same exchange rate
                                // before it is added to the scaled tax. Both parts of InvValue are
                                // therefore on the same scale.
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxIRAmt + ",0) + ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (CASE WHEN (ISNULL(" + TxIRAmt + ",0) > 0) THEN ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) ELSE ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0) END) END as InvValue,", iFinYearId);
                            }
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxIRAmt + ",0),ISNULL(" + TxCRAmt + ",0),ISNULL(" + TxSRAmt + ",0),ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(TxIRAmt))
                        {
                            sb.AppendFormat("CAST(ISNULL(" + TxIRAmt + ",0) as decimal(20,2)) IGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iFinYearId);
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))),0) TaxableValue,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxIRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxIRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20, 2))) ,0) ,0)) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(" + TxIRAmt + ",0) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iFinYearId);
                            }
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxIRAmt + ",0),ISNULL(" + TxIRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else if (!string.IsNullOrEmpty(TxCRAmt) && !string.IsNullOrEmpty(TxSRAmt))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(" + TxCRAmt + ",0) as decimal(20,2)) CGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) CGST,CAST(ISNULL(" + TxSRAmt + ",0) as decimal(20,2)) SGSTRate,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0) as decimal(20,2)) SGST,", iFinYearId);
                            if (string.IsNullOrEmpty(TxVal))
                            {
                                sb.AppendFormat("ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) TaxableValue,", iFinYearId);
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + ISNULL(ABS(CAST(100 / NULLIF((+cast(SUM(" + TxCRAmt + ") as decimal(20, 2)) + cast(SUM(" + TxSRAmt + ") as decimal(20, 2))), 0) * NULLIF((+cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxCRAmt.Replace("Input", "Val") + ") as decimal(20, 2)) + cast(ISNULL(mCurrency.fExchangeRate, 1) * SUM(" + TxSRAmt.Replace("Input", "Val") + ") as decimal(20, 2))), 0) as decimal(20,2))),0) ,0)) END as InvValue,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN ((ISNULL(" + TxCRAmt + ",0) + ISNULL(" + TxSRAmt + ",0)) = 0) THEN (ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) ELSE (ISNULL(ABS(CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)) as decimal(20, 2))) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) ,0)) END as InvValue,", iFinYearId);
                            }
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCRAmt + ",0),ISNULL(" + TxSRAmt + ",0),ISNULL(" + TxCRAmt.Replace("Input", "Val") + ",0),ISNULL(" + TxSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) IGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) IGST,CAST(ISNULL(0,0) as decimal(20,2)) CGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) CGST,CAST(ISNULL(0,0) as decimal(20,2)) SGSTRate,CAST(ISNULL(0,0) as decimal(20,2)) SGST,", iFinYearId);
                            sb.AppendFormat("(ISNULL(CAST(ABS(tCore_Data_{0}.mAmount2) as decimal(20, 2)), 0)) InvValue,", iFinYearId);
                        }
                        
                        // As in the unscaled branch, a mapped taxable column supplies
                        // TaxableValue, here multiplied by the exchange rate. The zero fallback
                        // applies only when nothing at all is mapped.
                        if (!string.IsNullOrEmpty(TxVal))
                        {
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxVal.Replace("Input", "Val") + ", 0) as decimal(20, 2)) TaxableValue,", iFinYearId);
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxVal.Replace("Input", "Val") + ",0)";
                        }
                        else if (string.IsNullOrEmpty(TxCRAmt) && string.IsNullOrEmpty(TxSRAmt) && string.IsNullOrEmpty(TxIRAmt) && string.IsNullOrEmpty(TxVal))
                        {
                            sb.AppendFormat("CAST(ISNULL(0,0) as decimal(20,2)) TaxableValue, ", iFinYearId);
                        }

                        // Each cess term is scaled by the exchange rate before the terms are
                        // summed, while CessRate stays the unscaled mapped rate.
                        List<string> sTERCESS = new List<string>();
                        if (!string.IsNullOrEmpty(TxCSRAmt))
                        {
                            sTERCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxCSRAmt.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sb.Append("CAST(ISNULL(" + TxCSRAmt + ",0) as decimal(20,2)) CessRate,");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCSRAmt + ",0),ISNULL(" + TxCSRAmt.Replace("Input", "Val") + ",0)";
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0, 0) as decimal(20,2)) CessRate,");
                        }
                        if (!string.IsNullOrEmpty(TxCVALORM))
                        {
                            sTERCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxCVALORM.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxCVALORM.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(TxSTCESS))
                        {
                            sTERCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxSTCESS.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxSTCESS + ",0),ISNULL(" + TxSTCESS.Replace("Input", "Val") + ",0)";
                        }
                        if (!string.IsNullOrEmpty(TxQTTOT))
                        {
                            sTERCESS.Add("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(" + TxQTTOT.Replace("Input", "Val") + ", 0) as decimal(20, 2))");
                            sGroupByColumns = sGroupByColumns + ",ISNULL(" + TxQTTOT.Replace("Input", "Val") + ",0)";
                        }
                        if (sTERCESS.Count > 0)
                        {
                            string sCessSum = "(" + string.Join(" + ", sTERCESS) + ")";
                            sb.AppendFormat("{0} Cess ", sCessSum);
                        }
                        else
                        {
                            sb.Append("CAST(ISNULL(0,0) as decimal(20,2)) Cess ");
                        }
                        sGroupByColumns += ",mCurrency.fExchangeRate";
                    }
                    // Grouping by the line serial number keeps separate body lines of one voucher
                    // in separate groups, even when all their other grouped values match.
                    sGroupByColumns += string.Format(",tCore_Data_{0}.iSerialNo", iFinYearId);
                    // sLitle holds the joins for the inventory body and footer screen-data tables,
                    // and it is filled only on this path. Once formatted it contains no braces,
                    // which matters because it is later passed to AppendFormat as a format string.
                    sLitle = string.Format(" LEFT JOIN tCore_IndtaBodyScreenData_{0} ON tCore_IndtaBodyScreenData_{0}.iBodyId = tCore_Data_{0}.iBodyId", iFinYearId);
                    sLitle += string.Format(" LEFT JOIN tCore_IndtaFooterScreenData_{0} ON tCore_IndtaFooterScreenData_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iFinYearId);

                }
                else
                {
                    // Non-inventory voucher types read the item from the body's Item field through
                    // bItem. When iEnableCrDrBodyFldsQuery is above zero, no product or tax
                    // columns are emitted here, and only the serial number and the raw body tax
                    // fields are grouped on.
                    if (_InvoiceReturns.iEnableCrDrBodyFldsQuery <= 0)
                    {
                        // In transaction-currency mode, the line amount is mCurrency.mFxAmount2
                        // and the body tax fields are used as stored. The else branch uses
                        // tCore_Data.mAmount2 instead and scales the body taxes by fExchangeRate.
                        if (_Prefrences.bReportTransCurrency)
                        {
                            // InclusiveTax comes from the voucher header here, and the rate and
                            // taxable formulas below branch on it.
                            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iFinYearId);
                            if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                            }
                            sb.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iFinYearId);
                            sb.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                            if (_Prefrences.bEnableSectionNineFive)
                            {
                                sb.Append("CASE WHEN (ISNULL(bItem.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                                sGroupByColumns += ",bItem.EComProduct";
                            }
                            else
                            {
                                sb.Append("'NA' EComProduct,");
                            }
                            // bUOM chooses the unit source. If true, the item's default base unit
                            // is used with CNDNUnit 0. If false, the mGST_FUnits row referenced by
                            // tbody.CDUnits is used with CNDNUnit 1. The matching unit column is
                            // grouped on further down.
                            if (bUOM == true)
                            {
                                sb.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,", iFinYearId);
                            }
                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iFinYearId);
                                sGroupByColumns += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sb.AppendFormat("'' TypeofPurchase,", iFinYearId);
                            }
                            sManualTax = string.Empty;
                            sapostaxamt = string.Empty;
                            sabc = string.Empty;
                            // GetBodyFieldsPostAccountsValue fills the three flags for this
                            // voucher type, and they are compared below with "YES", "NO" and the
                            // empty string. When sCSRQty is "YES", the absolute cess amount is
                            // also added to the gross amount in the inclusive-tax denominators.
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sCRQty, ref sSRQty, ref sCSRQty, ref sError);
                            if (sCSRQty == "YES")
                            {
                                sapostaxamt = "+ CAST(ABS(tbody.csrt) as decimal(20,5))";
                            }
                            // sManualTax becomes "NO" only when both sCRQty and sSRQty are "NO",
                            // and stays empty otherwise. The TaxableValue expression compares it
                            // with 'NO', so taxes are subtracted from an inclusive amount only in
                            // that case. sabc stays empty and adds nothing.
                            if (sCRQty == "NO" && sSRQty == "NO")
                            {
                                sManualTax = sCRQty;
                            }

                            // When the voucher type has a GSTRate body field, a positive entered
                            // rate wins. IGSTRate takes it in full when irt is positive, and
                            // CGSTRate and SGSTRate each take half of it when irt is zero or
                            // below. A GSTRate of 18 on a line without IGST gives 9.000 and 9.000.
                            // The rate field is also added to the grouping list.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sError) == true)
                            {
                                // Without an entered rate, the rate is derived from tax and
                                // amount. For tax-exclusive vouchers it is 100 * irt / |amount|,
                                // so 180 on 1000 gives 18. For inclusive vouchers with sSRQty "NO"
                                // or empty, irt is divided by the amount minus irt and csrt, so
                                // 180 on 1180 gives 180 / 1000 * 100 = 18. Otherwise the taxes are
                                // first added to the amount and then removed again, so 180 on 1000
                                // also gives 18.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sSRQty + "' = 'NO' OR '" + sSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iFinYearId);
                                // CGST and SGST follow the same three formulas, keyed on sCRQty,
                                // and the inclusive case subtracts crt, srt and csrt. CGST of 90
                                // and SGST of 90 on an inclusive amount of 1180 give 90 / 1000 *
                                // 100 = 9 each.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iFinYearId);
                                sGroupByColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                // Without a GSTRate field, the same derivations run
                                // unconditionally. A line whose body holds both kinds of tax
                                // therefore reports an IGST rate and CGST/SGST rates at once.
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sSRQty + "' = 'NO' OR '" + sSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iFinYearId);
                            }
                            // CessRate uses the same pattern, keyed on sCSRQty, and the inclusive
                            // case subtracts all four taxes. Cess of 10 with IGST of 180 on an
                            // inclusive amount of 1190 gives 10 / 1000 * 100 = 1.
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCSRQty + "' = 'NO' OR '" + sCSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(mCurrency.mFxAmount2) as decimal(20,5)) + CAST(ABS(tbody.crt) as decimal(20,5)) + CAST(ABS(tbody.srt) as decimal(20,5)) + CAST(ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iFinYearId);
                            // InvValue is the summed absolute mFxAmount2. TaxableValue subtracts
                            // all four body taxes only when the header is inclusive and sManualTax
                            // is "NO". An inclusive 1180 with irt of 180 gives 1000.00, while an
                            // exclusive 1000 stays 1000.00.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(mCurrency.mFxAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sManualTax + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(mCurrency.mFxAmount2)), 0) as decimal(20,5)) " + sabc + ") END),0) as decimal(20,2)) TaxableValue,", iFinYearId);
                            // Tax amounts come straight from the body fields, rounded to two
                            // places, and Cess is summed across the group.
                            sb.AppendFormat("CAST(ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iFinYearId);
                            // Every item column read unaggregated above is listed here, together
                            // with the unit column that matches bUOM. mFxAmount2 is grouped on as
                            // well on this path.
                            sGroupByColumns += ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";
                            if (bUOM)
                            {
                                sGroupByColumns += ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sGroupByColumns += ",bItemUnits.sName";
                            }
                            sGroupByColumns += ",mCurrency.fExchangeRate,mCurrency.mFxAmount2";
                        }
                        else
                        {
                            // This is the base-amount version of the branch above. The amount is
                            // tCore_Data.mAmount2, and every body tax is multiplied by
                            // fExchangeRate before it enters a rate, taxable or tax column; this
                            // includes the optional cess term in sapostaxamt. The rate is 1 when
                            // no FX row exists.
                            sb.AppendFormat("ISNULL(theader.InclusiveTax,0) InclusiveTax,ISNULL(bItem.HSNSAC, '') HSN,ISNULL(bItem.sName, '') Product,ISNULL(bItem.sCode, '') ProductCode,", iFinYearId);
                            if (_BLGen.IsItemtypeHSNcodeEnabled(iCompId))
                            {
                                sb.AppendFormat(" CASE WHEN (CHARINDEX('99', (ISNULL(bItem.HSNSAC, ''))) = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat(" CASE WHEN (bItem.iProductType = 1) THEN 'Service' ELSE 'Goods' END as ProdType,", iFinYearId);
                            }
                            sb.AppendFormat("CASE WHEN (bItem.ProductCategory IS NULL OR bItem.ProductCategory IN (0)) THEN 'Normal' WHEN (bItem.ProductCategory = 1) THEN 'Capital Goods' WHEN (bItem.ProductCategory = 2) THEN 'Exempted' WHEN(bItem.ProductCategory = 3) THEN 'Non-GST' WHEN(bItem.ProductCategory = 4) THEN 'Reverse Charge' WHEN (bItem.ProductCategory = 5) THEN 'Nil' ELSE '' END as ProdCategory,", iFinYearId);
                            sb.Append("CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 2 ELSE 1 END as iReverseCharge,CASE WHEN (ISNULL(bItem.ProductCategory,0) = 4) THEN 'Y' ELSE 'N' END as ReverseCharge,");
                            if (_Prefrences.bEnableSectionNineFive)
                            {
                                sb.Append("CASE WHEN (ISNULL(bItem.EComProduct, 0) = 1) THEN 'Sec 9(5) notified' ELSE 'NA' END as EComProduct,");
                                sGroupByColumns += ",bItem.EComProduct";
                            }
                            else
                            {
                                sb.Append("'NA' EComProduct,");
                            }
                            if (bUOM == true)
                            {
                                sb.AppendFormat("0 CNDNUnit,ISNULL(bItem.iDefaultBaseUnitName,'') FUnits,dbo.fGST_GetFUnits(bItem.iDefaultBaseUnitName) Units,", iFinYearId);
                            }
                            else
                            {
                                sb.AppendFormat("1 CNDNUnit,ISNULL(bItemUnits.sName,'') FUnits,dbo.fGST_GetFUnits(bItemUnits.sName) Units,", iFinYearId);
                            }
                            if (_InvoiceReturns.sBusinessType == "CN-Purchase" || _InvoiceReturns.sBusinessType == "DN-Purchase")
                            {
                                sb.AppendFormat("CASE WHEN (tbody.TypeofPurchase IS NULL) THEN '' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 0) THEN 'Non Business(T1)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 1) THEN 'Exempt Supply(T2)' WHEN (ISNULL(tbody.TypeofPurchase, 0) = 2) THEN 'CR not available(T3)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 3) THEN 'Taxable Supply(T4)' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 4) THEN 'CC Non Business' WHEN(ISNULL(tbody.TypeofPurchase, 0) = 5) THEN 'CC Exempt Supply' ELSE 'Ineligible Credit Section 17(5)' END as TypeofPurchase, ", iFinYearId);
                                sGroupByColumns += ",tbody.TypeofPurchase";
                            }
                            else
                            {
                                sb.AppendFormat("'' TypeofPurchase,", iFinYearId);
                            }
                            sManualTax = string.Empty;
                            sapostaxamt = string.Empty;
                            sabc = string.Empty;
                            _BLGen.GetBodyFieldsPostAccountsValue(_InvoiceReturns.iVoucherType, ref sCRQty, ref sSRQty, ref sCSRQty, ref sError);
                            if (sCSRQty == "YES")
                            {
                                sapostaxamt = "+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.csrt) as decimal(20,5))";
                            }
                            if (sCRQty == "NO" && sSRQty == "NO")
                            {
                                sManualTax = sCRQty;
                            }
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "GSTRate", 0, ref sError) == true)
                            {
                                // The rate rules are the same as before, applied to scaled taxes.
                                // An irt of 2.25 at exchange rate 80 is 180, so on an exclusive
                                // amount of 1000 the IGST rate is 18.
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) > 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sSRQty + "' = 'NO' OR '" + sSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as IGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as CGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(tbody.irt,0) <= 0) THEN (CASE WHEN (ISNULL(tbody.GSTRate,0) > 0) THEN CAST(ISNULL(tbody.GSTRate/2, 0) as decimal(20, 3)) ELSE (CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END) END) ELSE CAST(ISNULL(0, 0) as decimal(20, 3)) END as SGSTRate,", iFinYearId);
                                sGroupByColumns += ",tbody.GSTRate";
                            }
                            else
                            {
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sSRQty + "' = 'NO' OR '" + sSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as IGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CGSTRate,", iFinYearId);
                                sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCRQty + "' = 'NO' OR '" + sCRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) *100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as SGSTRate,", iFinYearId);
                            }
                            sb.AppendFormat("CASE WHEN (ISNULL(theader.InclusiveTax, 0) = 0) THEN ISNULL(SUM(ABS(CAST((100 * ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)) / NULLIF((+cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) as decimal(20,5)))),0) ELSE (CASE WHEN ('" + sCSRQty + "' = 'NO' OR '" + sCSRQty + "' = '') THEN CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5))), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) ELSE CAST(ISNULL(ISNULL(SUM(ABS(CAST((CAST(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5)) / (NULLIF((cast(ABS(tCore_Data_{0}.mAmount2) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.crt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.srt) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ABS(tbody.irt) as decimal(20,5)) " + sapostaxamt + "), 0) - (ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.irt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.crt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.srt as decimal(20,5))), 0) + ISNULL((+cast(ISNULL(mCurrency.fExchangeRate, 1) * tbody.csrt as decimal(20,5))), 0)))) * 100 as decimal(20,5)))),0) ,0) as decimal(10,3)) END) END as CessRate,", iFinYearId);
                            // Inclusive example: an amount of 1180 with irt of 2.25 at rate 80
                            // subtracts 180, giving a TaxableValue of 1000.00.
                            sb.AppendFormat("ISNULL(CAST(SUM(ABS(tCore_Data_{0}.mAmount2)) as decimal(20, 2)), 0) InvValue, CAST(ISNULL((CASE WHEN (ISNULL(theader.InclusiveTax,0) = 1 AND '" + sManualTax + "' = 'NO') THEN (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) - (CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20,5))+ CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20,5)) + CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.csrt, 0) as decimal(20,5)))) ELSE (CAST(ISNULL(SUM(ABS(tCore_Data_{0}.mAmount2)), 0) as decimal(20,5)) " + sabc + ") END),0) as decimal(20,2)) TaxableValue,", iFinYearId);
                            // Each tax amount is multiplied by the exchange rate. Cess multiplies
                            // the summed cess, so 0.5 of cess at rate 80 gives 40.00.
                            sb.AppendFormat("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.crt, 0) as decimal(20, 2)) as CGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.srt, 0) as decimal(20, 2)) as SGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(tbody.irt, 0) as decimal(20, 2)) as IGST,CAST(ISNULL(mCurrency.fExchangeRate, 1) * SUM(ISNULL(tbody.csrt,0)) as decimal(20,2)) Cess ", iFinYearId);
                            sGroupByColumns += ",theader.InclusiveTax,bItem.HSNSAC,bItem.sName,bItem.iProductType,bItem.ProductCategory,bItem.sCode";
                            if (bUOM)
                            {
                                sGroupByColumns += ",bItem.iDefaultBaseUnitName";
                            }
                            else
                            {
                                sGroupByColumns += ",bItemUnits.sName";
                            }
                            sGroupByColumns += ",mCurrency.fExchangeRate";
                        }
                    }
                    // These groupings apply to every non-inventory path. That includes the one
                    // with iEnableCrDrBodyFldsQuery above zero, where the raw body tax fields are
                    // grouped on without being selected.
                    sGroupByColumns += string.Format(",tCore_Data_{0}.iSerialNo", iFinYearId);
                    sGroupByColumns += ",ISNULL(tbody.irt, 0),ISNULL(tbody.crt, 0),ISNULL(tbody.srt, 0),ISNULL(tbody.csrt, 0)";
                }
                // sDataColumns is extra SELECT text from the caller. It is placed directly after
                // the last column of the branch above with no separator before it, and a comma is
                // added after it. It is used as the format string, so {0} becomes the year id and
                // any other single brace makes AppendFormat throw. A null value throws at Trim.
                // Both failures end in the catch block.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumns.Trim()))
                {
                    sb.AppendFormat(_InvoiceReturns.sDataColumns.Substring(0) + ",", iFinYearId);
                }
                else
                {
                    // With no extra columns, a lone comma separates the branch's last column from
                    // BusinessType.
                    sb.AppendFormat(",", iFinYearId);
                }
                // BusinessTypes 0, 1 and 2 map to B2B, B2C and EXP, and anything else maps to IMP,
                // with NULL counting as 0. URType is B2B for 0, B2CL for 1 and empty otherwise.
                sb.AppendFormat(" CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,CASE WHEN(ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN(ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2CL' ELSE '' END as URType ", iFinYearId);
                sb.AppendFormat(" ", iFinYearId);
                // tCore_Header and tCore_Data are inner-joined, so only headers with body lines
                // appear. Every other source is a LEFT JOIN and can be NULL, which is why the
                // expressions above wrap those values in ISNULL.
                sb.AppendFormat(" FROM tCore_Header_{0}", iFinYearId);
                sb.AppendFormat(" JOIN tCore_Data_{0} ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iFinYearId);
                sb.AppendFormat(" LEFT JOIN cCore_Vouchers_{0} ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iFinYearId);
                // The header and body extension tables are named after the voucher type and the
                // year id. Voucher type 5 in year 3 reads tCore_HeaderData5_3 as theader and
                // tCore_Data5_3 as tbody. If those tables do not exist, the database rejects the
                // query.
                sb.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", _InvoiceReturns.iVoucherType, iFinYearId);
                sb.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = tCore_Data_{1}.iBodyId", _InvoiceReturns.iVoucherType, iFinYearId);
                // sLitle is non-empty only for inventory-based voucher types, where it adds the
                // body and footer screen-data joins.
                if (!string.IsNullOrEmpty(sLitle))
                {
                    sb.AppendFormat(sLitle);
                }
                // With bSubLedger, the party comes from the sub-ledger master reached through tag
                // column iTag50 of the line's tag row. Otherwise it comes from the account in
                // iBookNo. Both are aliased bookac, so the rest of the query is unchanged.
                if (_InvoiceReturns.bSubLedger)
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = tCore_Data_{0}.iBodyId)", iFinYearId);
                    sb.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", iFinYearId, 50);
                }
                else
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Account bookac ON bookac.iMasterId = tCore_Data_{0}.iBookNo", iFinYearId);
                }
                // vAcct is the line's iCode account. It supplies SalesPurAccount and takes part in
                // the iTreeId filter.
                sb.AppendFormat(" LEFT JOIN vmCore_Account vAcct ON vAcct.iMasterId = tCore_Data_{0}.iCode", iFinYearId);
                // This is the same test as the header-detail block above: vState is joined only
                // when the columns that refer to it were emitted.
                if (!(_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && !(lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)))
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        // The join follows the place-of-supply source: GSTINState when GSTINs are
                        // validated from the header, PlaceofSupply otherwise.
                        sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.GSTINState", iFinYearId);
                    }
                    else
                    {
                        sb.AppendFormat(" LEFT JOIN vmCore_State vState ON vState.iMasterId = theader.PlaceofSupply", iFinYearId);
                    }
                }
                sb.AppendFormat(" LEFT JOIN vmCore_State vAcctState ON vAcctState.iMasterId = bookac.GSTStateName", iFinYearId);
                // The inventory product join runs on every path because vmCore_Product columns
                // always appear in the final GROUP BY and in the iTreeId filter. For lines without
                // an inventory row, these columns are NULL.
                sb.AppendFormat(" LEFT JOIN tCore_Indta_{0} ON tCore_Indta_{0}.iBodyId = tCore_Data_{0}.iBodyId", iFinYearId);
                sb.AppendFormat(" LEFT JOIN vmCore_Product ON vmCore_Product.iMasterId = tCore_Indta_{0}.iProduct", iFinYearId);
                // Non-inventory voucher types also join the body item as bItem. When bUOM is
                // false, they also join the unit master through tbody.CDUnits.
                if (!(lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0))
                {
                    sb.AppendFormat(" LEFT JOIN vmCore_Product bItem ON bItem.iMasterId = tbody.Item", iFinYearId);
                    _InvoiceReturns.sWhereCondition += " AND ISNULL(bItem.iTreeId, 0) = 0 ";
                    if (bUOM == false)
                    {
                        sb.AppendFormat(" LEFT JOIN mGST_FUnits bItemUnits ON bItemUnits.iUId = tbody.CDUnits", iFinYearId);
                    }
                }
                // The FX row for each line supplies fExchangeRate and mFxAmount2. When it is
                // missing, the scaled expressions use a rate of 1.
                sb.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = tCore_Data_{0}.iBodyId", iFinYearId);
                if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                {
                    sb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} shipAcctTag ON (shipAcctTag.iBodyId = tCore_Data_{0}.iBodyId)", iFinYearId);
                    // The shipping master table is named after sShipAddIsASeperateMasterName plus
                    // the year id, and the tag column after the index. For example, name ShipM and
                    // index 7 in year 3 give ShipM_3, joined on shipAcctTag.iTag7.
                    sb.AppendFormat(" LEFT JOIN {1}_{0} shipAcct ON shipAcct.iMasterId = shipAcctTag.iTag{2}", iFinYearId, sShipAddIsASeperateMasterName, iShipAddIsASeperateMaster);
                    _InvoiceReturns.sWhereCondition += " AND ISNULL(shipAcct.iTreeId, 0) = 0 ";
                }
                sb.AppendFormat(" ", iFinYearId);
                // sTableJoin is raw join text from the caller and is also used as a format string,
                // so {0} inside it becomes the year id.
                sb.AppendFormat(" " + _InvoiceReturns.sTableJoin + " ", iFinYearId);
                // sStartEndDate is inserted as a complete SQL predicate at the start of the WHERE
                // clause. The voucher type filter limits the rows to the one type whose extension
                // tables were joined.
                sb.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2}", _InvoiceReturns.sStartEndDate, iFinYearId, _InvoiceReturns.iVoucherType);
                sError = string.Empty;

                // When returns are not enabled for the company, only lines whose iGSTFlag has 0 or
                // 6 in bits 4 to 7 pass. (0xf0 & flag) / 16 turns 0x65 into 6, which is kept, and
                // 0x35 into 3, which is dropped. A NULL flag counts as 0.
                if (!_BLPref.IsReturnsEnabled(iCompId, ref sError))
                {
                    sb.AppendFormat(" AND (ISNULL((0xf0&tCore_Header_{0}.iGSTFlag)/16,0) in (0,6))", iFinYearId);
                }

                sb.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iFinYearId);
                sb.AppendFormat(" AND (tCore_Data_{0}.iType = 0)", iFinYearId);
                // The iTreeId tests use ISNULL, so a line with no matching product, party or
                // posting account still passes. Only a matched master with a non-zero iTreeId
                // excludes the line.
                sb.AppendFormat(" AND ISNULL(vmCore_Product.iTreeId, 0) = 0", iFinYearId);
                sb.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", iFinYearId);
                sb.AppendFormat(" AND ISNULL(vAcct.iTreeId, 0) = 0", iFinYearId);

                // For sales notes on non-inventory voucher types that carry an OtherCharges body
                // field, lines with a non-zero OtherCharges value are left out.
                if ((_InvoiceReturns.sBusinessType == "CN-Sales" || _InvoiceReturns.sBusinessType == "DN-Sales") && !(lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0))
                {
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, _InvoiceReturns.iVoucherType, "OtherCharges", 0, ref sError) == true)
                    {
                        sb.AppendFormat(" AND (ISNULL(tbody.OtherCharges, 0) = 0) ", iFinYearId);
                    }
                }
                // Multi-entity filtering applies only when the preference tag and the entity id
                // are both positive. Without a group list, the single entity id is compared
                // directly. A group list is first reduced to its integer entries, so " 12, 15,x"
                // becomes "12,15" and produces iFaTag IN (12,15).
                if (_Prefrences.iTag > 0 && _InvoiceReturns.iMultiEntityMasterId > 0)
                {
                    if (string.IsNullOrWhiteSpace(_InvoiceReturns.sMultiEntityGroupMasterIds))
                    {
                        sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iFinYearId, _InvoiceReturns.iMultiEntityMasterId.ToString());
                    }
                    else
                    {
                        string sEntityIds = string.Join(",", _InvoiceReturns.sMultiEntityGroupMasterIds.Split(',').Select(x => x.Trim()).Where(x => { int iId; return int.TryParse(x, out iId); }));
                        // The choice between IN and = is made on the original text, so "12,x"
                        // still uses IN, with the single id 12, and " 7 " uses = 7.
                        if (_InvoiceReturns.sMultiEntityGroupMasterIds.Contains(","))
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag IN ({1}) ", iFinYearId, sEntityIds);
                        }
                        else
                        {
                            sb.AppendFormat(" AND tCore_Data_{0}.iFaTag = {1} ", iFinYearId, sEntityIds);
                        }
                    }
                }

                // strwhr is also used as a format string, so {0} in the caller's condition becomes
                // the year id. It follows the built-in filters with no separator, so it needs its
                // own leading connective, such as AND.
                sb.AppendFormat(strwhr, iFinYearId);
                // The fixed grouping covers the header columns and the line amount, and the
                // optional groups follow. sGroupByColumns is never empty at this point, because
                // every branch adds at least the serial number, so the comma test only adds a
                // comma when the list lacks one.
                sb.AppendFormat(" GROUP BY tCore_Data_{0}.mAmount2,cCore_Vouchers_{0}.sName,tCore_Header_{0}.iVoucherType,tCore_Header_{0}.sVoucherNo,tCore_Header_{0}.iDate ", iFinYearId);
                // The caller's grouping text for its extra columns gets a leading comma if it
                // lacks one, and it is also treated as a format string.
                if (!string.IsNullOrEmpty(_InvoiceReturns.sDataColumnsGroupBy))
                {
                    sb.AppendFormat(_InvoiceReturns.sDataColumnsGroupBy.Trim().StartsWith(",") ? _InvoiceReturns.sDataColumnsGroupBy : "," + _InvoiceReturns.sDataColumnsGroupBy, iFinYearId);
                }
                sb.AppendFormat(sGroupByColumns.Trim().StartsWith(",") ? sGroupByColumns : "," + sGroupByColumns, iFinYearId);
                // These party columns match those read in the chosen GSTIN branch. When validating
                // from the header, they are the header fields. On the ship-master path, they are
                // the book account plus the shipping master fields. Otherwise, they are the book
                // account alone.
                if (_InvoiceReturns.bValidateGSTIN)
                {
                    sb.AppendFormat(",theader.VendorName,theader.GSTIN", iFinYearId);
                }
                else
                {
                    if (iShipAddIsASeperateMaster > 0 && !string.IsNullOrEmpty(sShipAddIsASeperateMasterName))
                    {
                        sb.AppendFormat(",bookac.sName,bookac.GSTIN,shipAcct.GSTIN,shipAcct.sName,shipAcct.sCode", iFinYearId);
                    }
                    else
                    {
                        sb.AppendFormat(",bookac.sName,bookac.GSTIN", iFinYearId);
                    }
                }
                // This tail is always present, so the aliases it names (bookac, vAcct,
                // vmCore_Product, vAcctState and theader) must be joined on every path.
                sb.AppendFormat(",bookac.sCode,vAcct.sName,bookac.iAccountType,bookac.TypeofTaxpayers,vmCore_Product.sName,vmCore_Product.sCode,vmCore_Product.iProductType,vmCore_Product.ProductCategory,vmCore_Product.HSNSAC,vmCore_Product.iDefaultBaseUnitName,", iFinYearId);
                sb.AppendFormat(" bookac.BusinessTypes,bookac.GSTStateName,vAcctState.TIN,", iFinYearId);
                sb.Append("theader.SupplyNoteType");
                // This mirrors the header-detail condition: vState.TIN and the header adjustment,
                // place and reason fields are grouped on only when those columns were selected.
                if (!(_InvoiceReturns.iEnableCrDrBodyFldsQuery > 0 && !(lVType.Where(x => x.ID == _InvoiceReturns.iVoucherType).Count() > 0)))
                {
                    if (_InvoiceReturns.bValidateGSTIN)
                    {
                        sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.GSTINState,theader.ReasonForIssuingNote", iFinYearId);
                    }
                    else
                    {
                        sb.AppendFormat(",vState.TIN,theader.inum,theader.idt,theader.val,theader.PlaceofSupply,theader.ReasonForIssuingNote", iFinYearId);
                    }
                }
                // The derived table is closed as a, and the outer rows are sorted by the
                // place-of-supply text.
                sb.AppendFormat(" )a ", iFinYearId);
                sb.AppendFormat(" ORDER BY PlaceofSupply", iFinYearId);
                #endregion
                #region Execute

                string det = sb.ToString();

                // The query runs through _BLReg.GetData for the company. When no table comes back,
                // the error text is logged and copied to strError. A table with no rows returns an
                // empty list and no error.
                DataSet ds = _BLReg.GetData(det, ref sError, iCompId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Rows are converted into CDNRCDNURInvoices objects by
                        // _BLGen.ConvertToList. If that call throws, lRetVal still holds the empty
                        // list from the start.
                        lRetVal = _BLGen.ConvertToList<CDNRCDNURInvoices>(dt);
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BCDNRInvoicesv17 - Query Error : " + sError);
                    strError = sError;
                }
                #endregion

                #endregion
            }
            catch(Exception ex)
            {
                // Any exception is logged with its message and copied to strError. The caller gets
                // an empty list, never a partial one, because data replaces lRetVal only at the
                // final conversion.
                FConvert.LogFile("DradeVelReturnsDB.log", System.DateTime.Now.ToString() + " [BLReturnsOnlineDB] GetR3BCDNRInvoicesv17 : " + ex.Message);

                strError = ex.Message;
            }

            return lRetVal;
        }

    }
}

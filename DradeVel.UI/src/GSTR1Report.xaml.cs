/*
 * Turns credit and debit note rows (CDNRCDNURInvoices) into report rows, HSN lines, exempt
 * entries, B2CS summaries and voucher documents, through small methods passed to LINQ queries. A
 * query typically filters rows with one of the predicates, groups them with a key method, merges
 * each group with a matching aggregate method, and maps the result to a GSTR1Report row. For CDNR
 * and e-commerce CDNUR rows, the whole-unit rounding then runs on those rows, and InvDate, VType
 * and the PadNumbers form of InvNo serve as sort keys. The methods keep no state. Only the two
 * rounding methods change an object, namely the row they are given.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using FControls;

using DradeVel.Help;
using DradeVel.DataStructs;
using static System.Windows.Forms.LinkLabel;
using Newtonsoft.Json;
using System.Windows.Controls.DataVisualization.Charting;
using DradeVel.BL;
using Clipboard = System.Windows.Forms.Clipboard;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.Forms.DataFormats;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Linq;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid, IComponentConnector
    {
        private sealed partial class ReportLambdas
        {
            /// <summary>
            /// Merges one group of note lines into a single CDNR invoice. Identity fields, InvValue
            /// included, are read from the dynamic key, so every line in a group shares them.
            /// TaxableValue and the four tax amounts are summed across the lines. Because the key
            /// is dynamic, its members are bound at run time, and a key without one of these
            /// members throws rather than failing to compile.
            /// </summary>
            internal CDNRCDNURInvoices ToCdnrInvoice(IGrouping<dynamic, CDNRCDNURInvoices> y)
            {
                return new CDNRCDNURInvoices
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
                    CustomerVendor = y.Key.CustomerVendor,
                    BusinessType = "CDNR",
                    CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
                    SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
                    IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
                    Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess),
                    SalesPurAccount = y.Key.SalesPurAccount,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    iPlaceofSupply = y.Key.iPlaceofSupply,
                    URType = y.Key.URType,
                    JSONURType = y.Key.JSONURType,
                    Document = y.Key.Document
                };
            }
            /// <summary>
            /// Builds the CDNR report row. The stored invoice value is not used here.
            /// </summary>
            internal GSTR1Report ToCdnrReportRow(CDNRCDNURInvoices x)
            {
                // InvValue is rebuilt from the parts. TaxableValue 1000.00, CGST 90.00, SGST
                // 90.00, IGST 0 and Cess 0 give 1180.00. The result can carry a fraction, which
                // RoundCdnrInvoiceValue removes later.
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document
                };
            }
            /// <summary>
            /// Rounds InvValue to a whole unit and moves the same difference into TaxableValue, so
            /// the taxes are untouched and InvValue still equals their total. Whole values are left
            /// as they are. A negative value such as -105.73 also works: dFraction is 0.27 and
            /// dToNextWhole is 0.73, so it becomes -106.
            /// </summary>
            internal void RoundCdnrInvoiceValue(GSTR1Report x)
            {
                // A value counts as fractional only if its text holds "." and it differs from
                // Convert.ToInt32 of itself. A value beyond the Int32 range makes Convert.ToInt32
                // throw an OverflowException.
                bool bHasFraction = x.InvValue.ToString().IndexOf(".") > -1 && !(x.InvValue - Convert.ToInt32(x.InvValue) == 0);
                if (bHasFraction)
                {
                    // dFraction is the fractional part and dToNextWhole the distance to the next
                    // whole unit. For 105.73, dFraction is 0.73 and dToNextWhole is 0.27. For
                    // 105.23, dFraction is 0.23 and dToNextWhole is 0.77.
                    double dFraction = x.InvValue - Math.Floor(x.InvValue);
                    double dToNextWhole = 1.0 - dFraction;
                    // If dToNextWhole is 0.5 or less, the value is raised to the next whole unit:
                    // 105.73 + 0.27 = 106.00. Otherwise the fraction is dropped: 105.23 - 0.23 = 105.00. An
                    // exact half (.50) rounds up.
                    bool bRoundUp = dToNextWhole <= 0.5;
                    if (bRoundUp)
                    {
                        // TaxableValue absorbs the same +0.27 that lifts 105.73 to 106, so the
                        // row's parts still add up to the new InvValue.
                        x.TaxableValue += dToNextWhole;
                        x.InvValue = Math.Floor(x.InvValue) + 1.0;
                    }
                    else
                    {
                        // When the fraction is dropped instead, TaxableValue loses the same 0.23
                        // that InvValue loses.
                        x.TaxableValue -= dFraction;
                        x.InvValue = Math.Floor(x.InvValue);
                    }
                }
            }
            /// <summary>
            /// Sort key for CDNR rows. InvDate is a string, so rows are ordered by its text, not by
            /// calendar date.
            /// </summary>
            internal string CdnrInvDateKey(GSTR1Report x)
            {
                return x.InvDate;
            }
            internal int CdnrVTypeKey(GSTR1Report x)
            {
                return x.VType;
            }
            /// <summary>
            /// Sort key for CDNR rows within the same date and VType, taken from PadNumbers applied
            /// to InvNo.
            /// </summary>
            internal string CdnrPaddedInvNoKey(GSTR1Report x)
            {
                return PadNumbers(x.InvNo);
            }
            /// <summary>
            /// Keeps only rows whose iStatus is exactly 1. Any other value, zero included, is
            /// filtered out.
            /// </summary>
            internal bool HasStatusOne(CDNRCDNURInvoices x)
            {
                return x.iStatus == 1;
            }
            /// <summary>
            /// Pairs InvNo with VType, so the same number used under two voucher types yields two
            /// distinct pairs.
            /// </summary>
            internal ag<string, int> ToInvNoVTypeKey(CDNRCDNURInvoices x)
            {
                return new ag<string, int>(x.InvNo, x.VType);
            }
            internal string InvNoOfKey(ag<string, int> x)
            {
                return x.InvNo;
            }
            /// <summary>
            /// Together with InvNoOfKey and DuplicateInvNo, this reports an InvNo whose group has
            /// two or more pairs. A number that appears once is not reported.
            /// </summary>
            internal bool HasDuplicates(IGrouping<string, ag<string, int>> g)
            {
                return g.Count() > 1;
            }
            internal string DuplicateInvNo(IGrouping<string, ag<string, int>> y)
            {
                return y.Key;
            }
            internal string VNameOf(CDNRCDNURInvoices x)
            {
                return x.VName;
            }
            /// <summary>
            /// Copies a note row's voucher type, number, nature of document, numeric prefix and
            /// status into a VoucherDocs entry.
            /// </summary>
            internal VoucherDocs ToVoucherDoc(CDNRCDNURInvoices x)
            {
                return new VoucherDocs
                {
                    VoucherType = x.VType,
                    VoucherNo = x.InvNo,
                    NatureofDocument = x.NatureofDocument,
                    NumericPrefix = x.NumericPrefix,
                    iStatus = x.iStatus
                };
            }
            /// <summary>
            /// Selects lines of documents marked "CN-Sales" for the HSN section. Lines whose HSN is
            /// the literal "Y" are excluded. Any other HSN value passes, null included.
            /// </summary>
            internal bool IsCreditNoteHsnRow(CDNRCDNURInvoices x)
            {
                return x.HSN != "Y" && x.Document == "CN-Sales";
            }
            /// <summary>
            /// Credit note lines enter the HSN list with quantity and amounts negated, so a
            /// quantity of 5 and a taxable value of 500 become -5 and -500. Rate keeps its sign. A
            /// total over these rows therefore lowers the sales figures.
            /// </summary>
            internal G2OnlineHSN ToCreditNoteHsn(CDNRCDNURInvoices y)
            {
                return new G2OnlineHSN
                {
                    VType = y.VType,
                    InvNo = y.InvNo,
                    HSN = Convert.ToString(y.HSN),
                    Description = y.Product,
                    UQC = Convert.ToString(y.Units),
                    Rate = y.Rate,
                    TotalQuantity = y.Quantity * -1.0,
                    TotalValue = y.InvValue * -1.0,
                    TaxableValue = y.TaxableValue * -1.0,
                    IGST = y.IGST * -1.0,
                    CGST = y.CGST * -1.0,
                    SGST = y.SGST * -1.0,
                    Cess = y.Cess * -1.0
                };
            }
            /// <summary>
            /// Same test as IsCreditNoteHsnRow, but it selects "DN-Sales" lines instead.
            /// </summary>
            internal bool IsDebitNoteHsnRow(CDNRCDNURInvoices x)
            {
                return x.HSN != "Y" && x.Document == "DN-Sales";
            }
            /// <summary>
            /// Debit note lines keep their signs, so they add to HSN totals while credit note lines
            /// subtract.
            /// </summary>
            internal G2OnlineHSN ToDebitNoteHsn(CDNRCDNURInvoices y)
            {
                return new G2OnlineHSN
                {
                    VType = y.VType,
                    InvNo = y.InvNo,
                    HSN = Convert.ToString(y.HSN),
                    Description = y.Product,
                    UQC = Convert.ToString(y.Units),
                    Rate = y.Rate,
                    TotalQuantity = y.Quantity,
                    TotalValue = y.InvValue,
                    TaxableValue = y.TaxableValue,
                    IGST = y.IGST,
                    CGST = y.CGST,
                    SGST = y.SGST,
                    Cess = y.Cess
                };
            }
            /// <summary>
            /// True for the three categories "Exempted", "Non-GST" and "Nil". The match is exact
            /// and case-sensitive.
            /// </summary>
            internal bool IsExemptCategory(CDNRCDNURInvoices x)
            {
                return x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";
            }
            /// <summary>
            /// The exempt entry keeps TaxableValue but sets all four tax amounts to 0, even if the
            /// source row carries tax.
            /// </summary>
            internal B2BB2CEXPInvoices ToExemptInvoice(CDNRCDNURInvoices x)
            {
                return new B2BB2CEXPInvoices
                {
                    VType = x.VType,
                    InvNo = x.InvNo,
                    Document = x.Document,
                    iPlaceofSupply = x.iPlaceofSupply,
                    CViState = x.CViState,
                    GSTIN = x.GSTIN,
                    TaxableValue = x.TaxableValue,
                    IGST = 0.0,
                    CGST = 0.0,
                    SGST = 0.0,
                    Cess = 0.0,
                    ProdCategory = x.ProdCategory
                };
            }
            /// <summary>
            /// An EXP row passes whatever its category, so an export with category "Nil" is kept.
            /// Other rows pass only when the category is none of the three exempt ones.
            /// </summary>
            internal bool IsExportOrTaxable(CDNRCDNURInvoices x)
            {
                return x.BusinessType == "EXP" || (x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil");
            }
            /// <summary>
            /// Unlike ToCdnrReportRow, this row keeps the stored InvValue as it is and carries
            /// RoundOff, OtherCharges and Discount through. BusinessType is fixed to "CDNUR"
            /// whatever the source held.
            /// </summary>
            internal GSTR1Report ToCdnurReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    OtherCharges = x.OtherCharges,
                    Discount = x.Discount,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "CDNUR",
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document
                };
            }
            /// <summary>
            /// Narrower than IsExemptCategory: the customer type must also be exactly "B2C".
            /// </summary>
            internal bool IsB2cExemptCategory(CDNRCDNURInvoices x)
            {
                return x.CustBType == "B2C" && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil");
            }
            /// <summary>
            /// ReverseCharge receives the fixed text "EXEMPTCDN" instead of the source value.
            /// BusinessType becomes "EXEMPT".
            /// </summary>
            internal GSTR1Report ToExemptCdnReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    OtherCharges = x.OtherCharges,
                    Discount = x.Discount,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "EXEMPT",
                    ReverseCharge = "EXEMPTCDN",
                    Document = x.Document
                };
            }
            /// <summary>
            /// Because RoundOff, OtherCharges and Discount are part of the key, lines of one
            /// invoice that differ in any of them fall into separate groups.
            /// </summary>
            internal r<string, int, double, double, double> ToInvoiceChargesKey(CDNRCDNURInvoices y)
            {
                return new r<string, int, double, double, double>(y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);
            }
            internal CDNRCDNURInvoices ToInvoiceTotalWithCharges(IGrouping<r<string, int, double, double, double>, CDNRCDNURInvoices> y)
            {
                return new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum((CDNRCDNURInvoices z) => z.InvValue) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                };
            }
            /// <summary>
            /// Uses 17 fields as the grouping key. Anonymous objects compare member by member, so
            /// rows collapse together only when all 17 fields match. Including InvValue means lines
            /// with different stored values stay apart.
            /// </summary>
            internal object ToCdnurGroupKey(CDNRCDNURInvoices x)
            {
                return new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.iPlaceofSupply };
            }
            /// <summary>
            /// Builds the CDNUR invoice with GSTIN and ReverseCharge forced to empty strings. The
            /// tax amounts are summed over the group. Key fields such as DocType, AdjInvNo and
            /// ReasonIssueNote are used for grouping but are not copied to the result.
            /// </summary>
            internal CDNRCDNURInvoices ToCdnurInvoice(IGrouping<dynamic, CDNRCDNURInvoices> y)
            {
                return new CDNRCDNURInvoices
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = "",
                    URType = y.Key.URType,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
                    CustomerVendor = y.Key.CustomerVendor,
                    BusinessType = "CDNUR",
                    CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
                    SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
                    IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
                    Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess),
                    SalesPurAccount = y.Key.SalesPurAccount,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    iPlaceofSupply = y.Key.iPlaceofSupply,
                    ReverseCharge = "",
                    Document = y.Key.Document
                };
            }
            /// <summary>
            /// Maps an unregistered note invoice to a report row without the RoundOff, OtherCharges
            /// and Discount fields, which stay at their defaults. The stored InvValue is kept, not
            /// rebuilt.
            /// </summary>
            internal GSTR1Report ToCdnurInvoiceReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document
                };
            }
            /// <summary>
            /// Exact complement of IsExemptCategory: any category other than the three exempt names
            /// counts as taxable, null included.
            /// </summary>
            internal bool IsTaxableCategory(CDNRCDNURInvoices x)
            {
                return x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil";
            }
            /// <summary>
            /// Same as ToCdnurReportRow except that BusinessType is fixed to "B2CS".
            /// </summary>
            internal GSTR1Report ToB2csReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    OtherCharges = x.OtherCharges,
                    Discount = x.Discount,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document
                };
            }
            /// <summary>
            /// Applies the same three-category test as IsExemptCategory, here on the B2CS path.
            /// </summary>
            internal bool IsExemptCategoryForB2cs(CDNRCDNURInvoices x)
            {
                return x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";
            }
            /// <summary>
            /// Produces the same fixed markers as ToExemptCdnReportRow, "EXEMPT" and "EXEMPTCDN",
            /// so exempt rows from both paths look alike.
            /// </summary>
            internal GSTR1Report ToExemptB2csReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    OtherCharges = x.OtherCharges,
                    Discount = x.Discount,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "EXEMPT",
                    ReverseCharge = "EXEMPTCDN",
                    Document = x.Document
                };
            }
            internal ag<string, int> ToInvNoVTypeGroupKey(CDNRCDNURInvoices y)
            {
                return new ag<string, int>(y.InvNo, y.VType);
            }
            /// <summary>
            /// Sums line values per InvNo and VType pair and adds no charges. Lines of 500 and 300
            /// give 800, where ToInvoiceTotalWithCharges would add RoundOff, OtherCharges and
            /// Discount on top.
            /// </summary>
            internal CDNRCDNURInvoices ToInvoiceTotal(IGrouping<ag<string, int>, CDNRCDNURInvoices> y)
            {
                return new CDNRCDNURInvoices
                {
                    InvNo = y.Key.InvNo,
                    VType = y.Key.VType,
                    InvValue = y.Sum((CDNRCDNURInvoices z) => z.InvValue)
                };
            }
            /// <summary>
            /// Same fields as ToCdnurGroupKey except that EcomTIN replaces iPlaceofSupply. Notes
            /// under different e-commerce operators therefore stay apart.
            /// </summary>
            internal object ToEcomCdnurGroupKey(CDNRCDNURInvoices x)
            {
                return new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.EcomTIN };
            }
            /// <summary>
            /// Mirrors ToCdnurInvoice but carries EcomTIN. iPlaceofSupply is not set, because the
            /// e-commerce key has no such member to read.
            /// </summary>
            internal CDNRCDNURInvoices ToEcomCdnurInvoice(IGrouping<dynamic, CDNRCDNURInvoices> y)
            {
                return new CDNRCDNURInvoices
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = "",
                    URType = y.Key.URType,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
                    CustomerVendor = y.Key.CustomerVendor,
                    BusinessType = "CDNUR",
                    CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
                    SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
                    IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
                    Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess),
                    SalesPurAccount = y.Key.SalesPurAccount,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = "",
                    Document = y.Key.Document,
                    EcomTIN = y.Key.EcomTIN
                };
            }
            /// <summary>
            /// Same mapping as ToCdnurInvoiceReportRow, with EcomTIN added.
            /// </summary>
            internal GSTR1Report ToEcomCdnurReportRow(CDNRCDNURInvoices x)
            {
                return new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EcomTIN = x.EcomTIN
                };
            }
            internal void RoundEcomInvoiceValue(GSTR1Report x)
            {
                // Same whole-unit rounding as RoundCdnrInvoiceValue, applied to e-commerce
                // unregistered note rows, so both sections round the same way. For 210.60, 0.40
                // is added.
                RoundCdnrInvoiceValue(x);
            }
            /// <summary>
            /// Sort keys for e-commerce rows. They match the CDNR sort keys, so both sections are
            /// ordered by date text, then VType, then padded InvNo.
            /// </summary>
            internal string EcomInvDateKey(GSTR1Report x)
            {
                return x.InvDate;
            }
            internal int EcomVTypeKey(GSTR1Report x)
            {
                return x.VType;
            }
            internal string EcomPaddedInvNoKey(GSTR1Report x)
            {
                return PadNumbers(x.InvNo);
            }
            /// <summary>
            /// Groups B2CS lines per invoice and rate. One invoice with items at two rates gives
            /// two groups.
            /// </summary>
            internal object ToB2csInvoiceGroupKey(CDNRCDNURInvoices x)
            {
                return new { x.VType, x.InvNo, x.InvDate, x.EcomType, x.PlaceofSupply, x.Rate, x.EcomTIN, x.Document };
            }
            /// <summary>
            /// Builds one B2CS line per invoice and rate. PlaceofSupply and Document are turned
            /// into text, and EcomType becomes Type. TaxableValue and the four taxes are summed
            /// over the group.
            /// </summary>
            internal GridB2CSInvoices ToB2csInvoice(IGrouping<dynamic, CDNRCDNURInvoices> y)
            {
                return new GridB2CSInvoices
                {
                    VType = y.Key.VType,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Rate = y.Key.Rate,
                    Type = y.Key.EcomType,
                    EcomTIN = y.Key.EcomTIN,
                    TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
                    CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
                    SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
                    IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
                    Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess),
                    Document = Convert.ToString(y.Key.Document)
                };
            }
            /// <summary>
            /// Leaves out VType and InvNo, so every invoice sharing date, place, e-commerce type,
            /// rate, TIN and document merges into one summary group.
            /// </summary>
            internal object ToB2csSummaryGroupKey(CDNRCDNURInvoices x)
            {
                return new { x.InvDate, x.PlaceofSupply, x.EcomType, x.Rate, x.EcomTIN, x.Document };
            }
            /// <summary>
            /// Unlike ToB2csInvoice, this summary also sums RoundOff, OtherCharges and Discount
            /// across the merged invoices. InvDate is turned into text and Rate into a double.
            /// </summary>
            internal GridB2CSInvoices ToB2csSummary(IGrouping<dynamic, CDNRCDNURInvoices> y)
            {
                return new GridB2CSInvoices
                {
                    InvDate = y.Key.InvDate.ToString(),
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    RoundOff = y.Sum((CDNRCDNURInvoices z) => z.RoundOff),
                    OtherCharges = y.Sum((CDNRCDNURInvoices z) => z.OtherCharges),
                    Discount = y.Sum((CDNRCDNURInvoices z) => z.Discount),
                    TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
                    IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
                    CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
                    SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
                    Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess),
                    Type = Convert.ToString(y.Key.EcomType),
                    EcomTIN = y.Key.EcomTIN,
                    Document = Convert.ToString(y.Key.Document)
                };
            }
            /// <summary>
            /// Builds the same six members in the same order as ToB2csSummaryGroupKey, so both
            /// produce the same anonymous type. For the same row, keys from either method compare
            /// equal.
            /// </summary>
            internal object ToB2csSummaryKey(CDNRCDNURInvoices x)
            {
                return new { x.InvDate, x.PlaceofSupply, x.EcomType, x.Rate, x.EcomTIN, x.Document };
            }
        }
    }
}

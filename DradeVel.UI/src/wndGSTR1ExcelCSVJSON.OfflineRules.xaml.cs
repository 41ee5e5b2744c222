/*
 * Supplies the predicates, key selectors and projections that the credit and debit note queries
 * pass to LINQ: filters on suspension, refund, category and status flags, grouping keys over
 * invoice number and voucher type, and mappers into voucher, product, HSN, Excel and JSON rows.
 * Only SetUnregisteredType changes its argument; the other rules only read the row and build new
 * objects, and no rule keeps state between calls. Grouping keys copy field values when they are
 * called, so URType and JSONURType must already be set on a row for CdnrGroupKey to carry them
 * into a summary. Several rules come in numbered pairs with identical bodies, and every sort key
 * runs through PadNumbers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-1 offline export's rules for its notes' sections: the GSTR-1 offline upload
    /// window's QueryLambdas (this piece of wndGSTR1ExcelCSVJSON), taken out of the window class
    /// and compiled by 013's project, so that the window and the web export (016's GSTR1OfflineW)
    /// build the sections alike through GSTR1OfflineBooks.
    /// </summary>
    public sealed partial class GSTR1OfflineRules
    {
        /// <summary>
        /// Pads the digit runs in the note's typ so that numeric parts compare by magnitude when
        /// sorted, e.g. "CN7" becomes "CN0000000007".
        /// </summary>
        internal string CdnurTypeKey(CDNURJs x) => PadNumbers(x.typ);

        /// <summary>
        /// Only the exact flag value 1 counts as suspended, and IsNotSuspended only accepts 0, so
        /// any other flag value passes neither filter.
        /// </summary>
        internal bool IsSuspended(CDNRCDNURInvoices x) => x.SuspendedDoc == 1;

        /// <summary>
        /// Requires both flags to be 1; an amended document with AmendedDocDiffMonth 0 is not
        /// selected.
        /// </summary>
        internal bool IsAmendedInDifferentMonth(CDNRCDNURInvoices x) => x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1;

        internal bool IsNotSuspended(CDNRCDNURInvoices x) => x.SuspendedDoc == 0;

        /// <summary>
        /// Forces iStatus to 0 and SuspendedDoc to 1 whatever the row holds, and keeps the row's
        /// AmendedDoc, unlike ToVoucherDoc, which copies iStatus and leaves both document flags at
        /// their defaults.
        /// </summary>
        internal VoucherDocs ToSuspendedVoucherDoc(CDNRCDNURInvoices x) => new VoucherDocs() { VoucherType = x.VType, VoucherNo = x.InvNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = 0, AmendedDoc = x.AmendedDoc, SuspendedDoc = 1 };

        /// <summary>
        /// A null or empty Product excludes the row, so ToValidateProduct is only reached for rows
        /// that name a product.
        /// </summary>
        internal bool HasProduct(CDNRCDNURInvoices x) => !string.IsNullOrEmpty(x.Product);

        /// <summary>
        /// The row's ProdType is copied into IsServc; nothing else is derived.
        /// </summary>
        internal ValidateProduct ToValidateProduct(CDNRCDNURInvoices x) => new ValidateProduct() { Name = x.Product, HSN = x.HSN, Units = x.Units, FUnits = x.FUnits, ProductCode = x.ProductCode, ProdCategory = x.ProdCategory, IsServc = x.ProdType };

        /// <summary>
        /// Compares the exact, case-sensitive text "Refund Voucher"; IsNotRefundVoucher and
        /// IsRefundVoucher2 use the same literal, so each row falls on exactly one side.
        /// </summary>
        internal bool IsRefundVoucher(CDNRCDNURInvoices x) => x.NatureofDocument == "Refund Voucher";

        /// <summary>
        /// A row qualifies only when it is not suspended and both the referenced voucher name and
        /// number are non-empty; a missing number alone excludes it.
        /// </summary>
        internal bool HasRefAdjustment(CDNRCDNURInvoices x) => x.SuspendedDoc == 0 && !string.IsNullOrEmpty(x.RefAdjVName) && !string.IsNullOrEmpty(x.RefAdjNo);

        internal bool IsNotRefundVoucher(CDNRCDNURInvoices x) => x.NatureofDocument != "Refund Voucher";

        internal int RefAdjVoucherType(CDNRCDNURInvoices x) => x.RefAdjVType;

        /// <summary>
        /// Sets the unregistered-recipient type in place from BusinessType, and for exports also
        /// from CustBType and Rate. A BusinessType other than B2B, B2C or EXP leaves URType and
        /// JSONURType as they were.
        /// </summary>
        internal void SetUnregisteredType(CDNRCDNURInvoices x)
        {
            if (x.BusinessType == "B2B")
            {
                x.URType = "Regular";
                x.JSONURType = "R";
            }
            else if (x.BusinessType == "B2C")
            {
                x.URType = "B2CL";
                x.JSONURType = "B2CL";
            }
            else if (x.BusinessType == "EXP")
            {
                // SEZ recipients are split by whether tax is charged: Rate 18 gives "SEWP", Rate 0
                // gives "SEWOP".
                if (x.CustBType == "SEZ")
                {
                    if (x.Rate > 0)
                    {
                        x.URType = "SEZ supplies with payment";
                        x.JSONURType = "SEWP";
                    }
                    else
                    {
                        x.URType = "SEZ supplies without payment";
                        x.JSONURType = "SEWOP";
                    }
                }
                else
                {
                    // A non-SEZ export follows the same split on Rate, so Rate 0 gives "EXPWOP"
                    // and any positive rate gives "EXPWP"; a negative rate also lands in the
                    // "without payment" branch.
                    if (x.Rate > 0)
                    {
                        x.URType = "EXPWP";
                        x.JSONURType = "EXPWP";
                    }
                    else
                    {
                        x.URType = "EXPWOP";
                        x.JSONURType = "EXPWOP";
                    }
                }
            }
        }

        /// <summary>
        /// Keys on the referenced voucher type and number so that rows pointing at the same
        /// reference can be grouped together.
        /// </summary>
        internal bi<int, string> RefAdjKey(CDNRCDNURInvoices y) => new bi<int, string>( y.RefAdjVType, y.RefAdjNo );

        /// <summary>
        /// Builds a row holding only the group's reference type and number, with every other field
        /// at its default, giving one row per group.
        /// </summary>
        internal CDNRCDNURInvoices ToRefAdjDoc(IGrouping<bi<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };

        internal bi<int, string> RefAdjKey2(CDNRCDNURInvoices y) => new bi<int, string>( y.RefAdjVType, y.RefAdjNo );

        internal CDNRCDNURInvoices ToRefAdjDoc2(IGrouping<bi<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };

        internal bi<int, string> RefAdjKey3(CDNRCDNURInvoices y) => new bi<int, string>( y.RefAdjVType, y.RefAdjNo );

        internal CDNRCDNURInvoices ToRefAdjDoc3(IGrouping<bi<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };

        internal bool IsRefundVoucher2(CDNRCDNURInvoices x) => x.NatureofDocument == "Refund Voucher";

        /// <summary>
        /// Only flag values 2 and 3 match; every other value of iTurnoverConditionFlag is rejected.
        /// </summary>
        internal bool HasTurnoverCondition(AggregateTurnover x) => x.iTurnoverConditionFlag == 2 || x.iTurnoverConditionFlag == 3;

        internal bool IsB2BOrSez(CDNRCDNURInvoices x) => x.BusinessType == "B2B" || x.CustBType == "SEZ" && x.IsEXPInvoice == "1";

        internal bool IsB2COrExport(CDNRCDNURInvoices x) => x.BusinessType == "B2C" || (x.BusinessType == "EXP" || x.CustBType == "EXP" && x.IsEXPInvoice == "1") && x.CustBType != "SEZ";

        internal double InvoiceValue(CDNRCDNURInvoices x) => x.InvValue;

        /// <summary>
        /// Intra-state tax is the sum of the two halves, e.g. CGST 9 and SGST 9 give 18, while
        /// InterStateTax reads IGST alone.
        /// </summary>
        internal double IntraStateTax(CDNRCDNURInvoices x) => x.CGST + x.SGST;

        internal double InterStateTax(CDNRCDNURInvoices x) => x.IGST;

        internal double InvoiceValue2(CDNRCDNURInvoices x) => x.InvValue;

        internal double IntraStateTax2(CDNRCDNURInvoices x) => x.CGST + x.SGST;

        internal double InterStateTax2(CDNRCDNURInvoices x) => x.IGST;

        /// <summary>
        /// Only iStatus 1 passes; any other value is filtered out.
        /// </summary>
        internal bool HasStatus(CDNRCDNURInvoices x) => x.iStatus == 1;

        /// <summary>
        /// Pairs the invoice number with the voucher type, and InvoiceKeyNumber then reads back
        /// only the number for the next grouping step.
        /// </summary>
        internal ag<string, int> InvoiceKey(CDNRCDNURInvoices x) => new ag<string, int>( x.InvNo, x.VType );

        internal string InvoiceKeyNumber(ag<string, int> x) => x.InvNo;

        /// <summary>
        /// A group counts as a duplicate when it holds more than one element, e.g. two entries with
        /// InvNo "12" under different voucher types; a single entry is never reported.
        /// </summary>
        internal bool IsDuplicateGroup(IGrouping<string, ag<string, int>> g) => g.Count() > 1;

        internal string DuplicateGroupKey(IGrouping<string, ag<string, int>> y) => y.Key;

        internal string VoucherName(CDNRCDNURInvoices x) => x.VName;

        internal VoucherDocs ToVoucherDoc(CDNRCDNURInvoices x) => new VoucherDocs() { VoucherType = x.VType, VoucherNo = x.InvNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = x.iStatus };

        /// <summary>
        /// IsExemptCategory and IsTaxableCategory are exact complements over ProdCategory, so each
        /// row goes to exactly one branch; a null or unrecognised category counts as taxable.
        /// </summary>
        internal bool IsExemptCategory(CDNRCDNURInvoices x) => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";

        /// <summary>
        /// Carries the taxable value into the exempt invoice but zeroes all four tax amounts
        /// whatever the source row holds.
        /// </summary>
        internal B2BB2CEXPInvoices ToExemptInvoice(CDNRCDNURInvoices x) => new B2BB2CEXPInvoices() { VType = x.VType, InvNo = x.InvNo, Document = x.Document, iPlaceofSupply = x.iPlaceofSupply, CViState = x.CViState, GSTIN = x.GSTIN, TaxableValue = x.TaxableValue, IGST = 0, CGST = 0, SGST = 0, Cess = 0, ProdCategory = x.ProdCategory };

        internal bool IsTaxableCategory(CDNRCDNURInvoices x) => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil";

        /// <summary>
        /// Puts the invoice-level adjustments in the key beside number and type, so lines of one
        /// invoice only merge when those adjustments are equal on every line.
        /// </summary>
        internal r<string, int, double, double, double> InvoiceTotalsKey(CDNRCDNURInvoices y) => new r<string, int, double, double, double>( y.InvNo, y.VType,
                                  y.RoundOff, y.OtherCharges, y.Discount );

        /// <summary>
        /// Sums the line values and adds the key's adjustments once per group: lines of 500 and 300
        /// with RoundOff 0.4, OtherCharges 0 and Discount 0 give 800.4.
        /// </summary>
        internal CDNRCDNURInvoices ToInvoiceTotal(IGrouping<r<string, int, double, double, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble( y.Key.RoundOff ) + Convert.ToDouble( y.Key.OtherCharges ) + Convert.ToDouble( y.Key.Discount ) };

        /// <summary>
        /// Rows whose HSN is the literal "Y" are left out, and only documents marked "CN-Sales" are
        /// taken.
        /// </summary>
        internal bool IsCreditNoteHsn(CDNRCDNURInvoices x) => x.HSN != "Y" && x.Document == "CN-Sales";

        /// <summary>
        /// Flips the sign of the quantity, value and every tax so that credit note rows carry
        /// negative amounts, e.g. TaxableValue 1000 becomes -1000, while ToDebitNoteHsn keeps the
        /// signs of debit rows.
        /// </summary>
        internal ExcelHSN ToCreditNoteHsn(CDNRCDNURInvoices y) => new ExcelHSN() { HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString( y.Units ), Rate = y.Rate, TotalQuantity = y.Quantity * -1, TotalValue = y.InvValue * -1, TaxableValue = y.TaxableValue * -1, IGST = y.IGST * -1, CGST = y.CGST * -1, SGST = y.SGST * -1, Cess = y.Cess * -1 };

        internal bool IsDebitNoteHsn(CDNRCDNURInvoices x) => x.HSN != "Y" && x.Document == "DN-Sales";

        internal ExcelHSN ToDebitNoteHsn(CDNRCDNURInvoices y) => new ExcelHSN() { HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString( y.Units ), Rate = y.Rate, TotalQuantity = y.Quantity, TotalValue = y.InvValue, TaxableValue = y.TaxableValue, IGST = y.IGST, CGST = y.CGST, SGST = y.SGST, Cess = y.Cess };

        /// <summary>
        /// Groups the lines of one note by rate and by every header field, including URType and
        /// JSONURType, so one note with lines at 12 and 18 yields two groups.
        /// </summary>
        internal co<string, int, double, string, string, string, string,
            string, double, string, string, string, string, string, int,
            string, string> CdnrGroupKey(CDNRCDNURInvoices x) => new co<string, int, double, string, string, string, string,
            string, double, string, string, string, string, string, int,
            string, string>( x.InvNo, x.VType, x.Rate, x.InvDate,
                                x.PlaceofSupply, x.GSTIN, x.CustomerVendor, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.ReverseCharge, x.iPlaceofSupply, x.URType, x.JSONURType );

        /// <summary>
        /// Header fields and InvValue come from the key rather than being summed, so the note value
        /// is not multiplied by the number of lines; taxable value and taxes are summed, e.g. lines
        /// of 100 and 200 at one rate give TaxableValue 300.
        /// </summary>
        internal CDNRCDNURInvoices ToCdnrSummary( IGrouping< co<string, int, double, string, string, string, string,
                                             string, double, string, string, string, string, string, 
                                             int, 
                                             string, string>, CDNRCDNURInvoices > y ) => new CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvDate = y.Key.InvDate, InvValue = y.Key.InvValue, PlaceofSupply = y.Key.PlaceofSupply, DocType = y.Key.DocType, AdjInvNo = y.Key.AdjInvNo, AdjInvDate = y.Key.AdjInvDate, GSTIN = y.Key.GSTIN, CustomerVendor = y.Key.CustomerVendor, ReasonIssueNote = y.Key.ReasonIssueNote, PreGST = y.Key.PreGST, ReverseCharge = y.Key.ReverseCharge, iPlaceofSupply = y.Key.iPlaceofSupply, URType = y.Key.URType, JSONURType = y.Key.JSONURType, Rate = Convert.ToDouble( y.Key.Rate ), TaxableValue = y.Sum( z => z.TaxableValue ), CGST = y.Sum( z => z.CGST ), SGST = y.Sum( z => z.SGST ), IGST = y.Sum( z => z.IGST ), Cess = y.Sum( z => z.Cess ) };

        internal ag<string, int> CdnrReportKey(CDNRCDNURInvoices y) => new ag<string, int>( y.InvNo, y.VType );

        /// <summary>
        /// Produces one report entry per invoice number and voucher type, holding only those two
        /// fields.
        /// </summary>
        internal GSTR1Report ToCdnrReport(IGrouping<ag<string, int>, CDNRCDNURInvoices> y) => new GSTR1Report() { InvNo = y.Key.InvNo, VType = y.Key.VType };

        /// <summary>
        /// ApplicableTaxRate is always written as an empty string.
        /// </summary>
        internal ExcelCDNRInvoices ToExcelCdnr(CDNRCDNURInvoices x) => new ExcelCDNRInvoices() { GSTIN = x.GSTIN, ReceiverName = x.CustomerVendor, InvNo = x.InvNo, InvDate = x.InvDate, DocType = x.DocType, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge, NoteSupplyType = x.URType, InvValue = Convert.ToDouble( x.InvValue ), ApplicableTaxRate = string.Empty, Rate = x.Rate, TaxableValue = x.TaxableValue, Cess = x.Cess };

        /// <summary>
        /// Sorting on padded text lets "INV9" come before "INV10", because the digit runs become
        /// "0000000009" and "0000000010".
        /// </summary>
        internal string ExcelCdnrDateSortKey(ExcelCDNRInvoices x) => PadNumbers( x.InvDate );

        internal string ExcelCdnrNumberSortKey(ExcelCDNRInvoices x) => PadNumbers( x.InvNo );

        /// <summary>
        /// Turns the double amounts into decimal with Convert.ToDecimal, which throws
        /// OverflowException for NaN, infinity or values out of decimal range; the numeric place of
        /// supply is written as text.
        /// </summary>
        internal CDNRJs ToCdnrJson(CDNRCDNURInvoices x) => new CDNRJs() { ctin = x.GSTIN, ntty = x.DocType, nt_num = x.InvNo, nt_dt = x.InvDate, inum = x.AdjInvNo, idt = x.AdjInvDate, val = Convert.ToDecimal( x.InvValue ), rt = Convert.ToDecimal( x.Rate ), txval = Convert.ToDecimal( x.TaxableValue ), camt = Convert.ToDecimal( x.CGST ), samt = Convert.ToDecimal( x.SGST ), iamt = Convert.ToDecimal( x.IGST ), csamt = Convert.ToDecimal( x.Cess ), pos = Convert.ToString( x.iPlaceofSupply ), rchrg = x.ReverseCharge, inv_typ = x.JSONURType, p_gst = x.PreGST };

        internal string CdnrJsonDateSortKey(CDNRJs x) => PadNumbers( x.nt_dt );

        internal string CdnrJsonNumberSortKey(CDNRJs x) => PadNumbers( x.nt_num );

        internal string CdnrJsonGstinSortKey(CDNRJs x) => PadNumbers( x.ctin );

        internal bool HasStatus2(CDNRCDNURInvoices x) => x.iStatus == 1;

        internal ag<string, int> InvoiceKey2(CDNRCDNURInvoices x) => new ag<string, int>( x.InvNo, x.VType );

        internal string InvoiceKeyNumber2(ag<string, int> x) => x.InvNo;

        internal bool IsDuplicateGroup2(IGrouping<string, ag<string, int>> g) => g.Count() > 1;

        internal string DuplicateGroupKey2(IGrouping<string, ag<string, int>> y) => y.Key;

        internal string VoucherName2(CDNRCDNURInvoices x) => x.VName;

        internal VoucherDocs ToVoucherDoc2(CDNRCDNURInvoices x) => new VoucherDocs() { VoucherType = x.VType, VoucherNo = x.InvNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = x.iStatus };

        internal bool IsCreditNoteHsn2(CDNRCDNURInvoices x) => x.HSN != "Y" && x.Document == "CN-Sales";

        internal ExcelHSN ToCreditNoteHsn2(CDNRCDNURInvoices y) => new ExcelHSN() { HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString( y.Units ), Rate = y.Rate, TotalQuantity = y.Quantity * -1, TotalValue = y.InvValue * -1, TaxableValue = y.TaxableValue * -1, IGST = y.IGST * -1, CGST = y.CGST * -1, SGST = y.SGST * -1, Cess = y.Cess * -1 };

        internal bool IsDebitNoteHsn2(CDNRCDNURInvoices x) => x.HSN != "Y" && x.Document == "DN-Sales";

        internal ExcelHSN ToDebitNoteHsn2(CDNRCDNURInvoices y) => new ExcelHSN() { HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString( y.Units ), Rate = y.Rate, TotalQuantity = y.Quantity, TotalValue = y.InvValue, TaxableValue = y.TaxableValue, IGST = y.IGST, CGST = y.CGST, SGST = y.SGST, Cess = y.Cess };

        /// <summary>
        /// Export rows are never routed as exempt here; IsExportOrTaxableCategory is the exact
        /// complement and takes every export row, even one with an exempt category.
        /// </summary>
        internal bool IsDomesticExemptCategory(CDNRCDNURInvoices x) => x.BusinessType != "EXP" && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil");

        internal B2BB2CEXPInvoices ToExemptInvoice2(CDNRCDNURInvoices x) => new B2BB2CEXPInvoices() { VType = x.VType, InvNo = x.InvNo, Document = x.Document, iPlaceofSupply = x.iPlaceofSupply, CViState = x.CViState, GSTIN = x.GSTIN, TaxableValue = x.TaxableValue, IGST = 0, CGST = 0, SGST = 0, Cess = 0, ProdCategory = x.ProdCategory };

        internal bool IsExportOrTaxableCategory(CDNRCDNURInvoices x) => x.BusinessType == "EXP" || x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil";

        internal r<string, int, double, double, double> InvoiceTotalsKey2(CDNRCDNURInvoices y) => new r<string, int, double, double, double>( y.InvNo, y.VType,
                                  y.RoundOff, y.OtherCharges, y.Discount );

        internal CDNRCDNURInvoices ToInvoiceTotal2(IGrouping<r<string, int, double, double, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble( y.Key.RoundOff ) + Convert.ToDouble( y.Key.OtherCharges ) + Convert.ToDouble( y.Key.Discount ) };

        /// <summary>
        /// Same idea as CdnrGroupKey without voucher type, GSTIN or party name; NoteSupplyType and
        /// JsonNoteSupplyType are part of the key.
        /// </summary>
        internal cp<string, double, string,
            string, string, string, double, string, string,
            string, string, string, string, int> CdnurGroupKey(CDNRCDNURInvoices x) => new cp<string, double, string,
            string, string, string, double, string, string,
            string, string, string, string, int>( x.InvNo, x.Rate, x.InvDate,
                                x.PlaceofSupply, x.URType, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.NoteSupplyType, x.JsonNoteSupplyType, x.iPlaceofSupply );

        /// <summary>
        /// As in ToCdnrSummary, InvValue comes from the key while taxable value and the four taxes
        /// are summed over the group's lines.
        /// </summary>
        internal CDNRCDNURInvoices ToCdnurSummary(IGrouping<cp<string, double, string,
            string, string, string, double, string, string,
            string, string, string, string, int>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, InvValue = y.Key.InvValue, PlaceofSupply = y.Key.PlaceofSupply, DocType = y.Key.DocType, AdjInvNo = y.Key.AdjInvNo, AdjInvDate = y.Key.AdjInvDate, NoteSupplyType = y.Key.NoteSupplyType, JsonNoteSupplyType = y.Key.JsonNoteSupplyType, ReasonIssueNote = y.Key.ReasonIssueNote, PreGST = y.Key.PreGST, iPlaceofSupply = y.Key.iPlaceofSupply, URType = y.Key.URType, Rate = Convert.ToDouble( y.Key.Rate ), TaxableValue = y.Sum( z => z.TaxableValue ), CGST = y.Sum( z => z.CGST ), SGST = y.Sum( z => z.SGST ), IGST = y.Sum( z => z.IGST ), Cess = y.Sum( z => z.Cess ) };

        internal ag<string, int> CdnurReportKey(CDNRCDNURInvoices y) => new ag<string, int>( y.InvNo, y.VType );

        internal GSTR1Report ToCdnurReport(IGrouping<ag<string, int>, CDNRCDNURInvoices> y) => new GSTR1Report() { InvNo = y.Key.InvNo, VType = y.Key.VType };

        internal ExcelCDNURInvoices ToExcelCdnur(CDNRCDNURInvoices x) => new ExcelCDNURInvoices() { URType = x.URType, InvNo = x.InvNo, InvDate = x.InvDate, DocType = x.DocType, PlaceofSupply = x.PlaceofSupply, InvValue = x.InvValue, ApplicableTaxRate = string.Empty, Rate = x.Rate, TaxableValue = x.TaxableValue, Cess = x.Cess };

        internal string ExcelCdnurDateSortKey(ExcelCDNURInvoices x) => PadNumbers( x.InvDate );

        internal string ExcelCdnurNumberSortKey(ExcelCDNURInvoices x) => PadNumbers( x.InvNo );

        /// <summary>
        /// Uses the same decimal conversions as ToCdnrJson, so it has the same overflow behaviour
        /// on non-finite or oversized amounts.
        /// </summary>
        internal CDNURJs ToCdnurJson(CDNRCDNURInvoices x) => new CDNURJs() { typ = x.URType, ntty = x.DocType, nt_num = x.InvNo, nt_dt = x.InvDate, inum = x.AdjInvNo, idt = x.AdjInvDate, val = Convert.ToDecimal( x.InvValue ), rt = Convert.ToDecimal( x.Rate ), txval = Convert.ToDecimal( x.TaxableValue ), iamt = Convert.ToDecimal( x.IGST ), camt = Convert.ToDecimal( x.CGST ), samt = Convert.ToDecimal( x.SGST ), csamt = Convert.ToDecimal( x.Cess ), pos = Convert.ToString( x.iPlaceofSupply ), p_gst = x.PreGST };

        internal string CdnurJsonDateSortKey(CDNURJs x) => PadNumbers( x.nt_dt );

        internal string CdnurJsonNumberSortKey(CDNURJs x) => PadNumbers( x.nt_num );

        internal string CdnurJsonNoteTypeSortKey(CDNURJs x) => PadNumbers( x.ntty );

        internal string CdnurJsonTypeSortKey(CDNURJs x) => PadNumbers( x.typ );

        /// <summary>
        /// Groups e-commerce rows by place of supply, operator type, rate, operator TIN and
        /// document, so each combination becomes one summary row.
        /// </summary>
        internal cq<string, string, double,
            string, string> EcomGroupKey(CDNRCDNURInvoices x) => new cq<string, string, double,
            string, string>( x.PlaceofSupply, x.EcomType, x.Rate, x.EcomTIN, x.Document );

        /// <summary>
        /// Only the key fields and the summed taxable value and taxes are set, and every other
        /// field stays at its default.
        /// </summary>
        internal CDNRCDNURInvoices ToEcomSummary(IGrouping<cq<string, string, double,
            string, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices() { PlaceofSupply = y.Key.PlaceofSupply.ToString(), Rate = Convert.ToDouble( y.Key.Rate ), TaxableValue = y.Sum( z => z.TaxableValue ), CGST = y.Sum( z => z.CGST ), SGST = y.Sum( z => z.SGST ), IGST = y.Sum( z => z.IGST ), Cess = y.Sum( z => z.Cess ), EcomType = Convert.ToString( y.Key.EcomType ), EcomTIN = y.Key.EcomTIN, Document = Convert.ToString( y.Key.Document ) };

        /// <summary>
        /// Keeps a row when either amount is positive; a row with both at zero or below is dropped.
        /// </summary>
        internal bool HasTaxableOrGross(B2BB2CEXPInvoices x) => x.TaxableValue > 0 || x.IndtaGross > 0;

        /// <summary>
        /// Invoice-level adjustments form part of the key, as in InvoiceTotalsKey, but over
        /// export-section invoices.
        /// </summary>
        internal r<string, int, double, double, double> ExpInvoiceTotalsKey(B2BB2CEXPInvoices y) => new r<string, int, double, double, double>( y.InvNo, y.VType,
                                  y.RoundOff, y.OtherCharges, y.Discount );

        /// <summary>
        /// Pads every run of digits to ten places, as the returns windows sort their document
        /// numbers and dates (grdEWayBill's; the window's own, which these rules called, moved here).
        /// </summary>
        public static string PadNumbers(string input)
        {
            // Each digit run is left-padded to ten characters, e.g. "INV12/3" gives
            // "INV0000000012/0000000003"; runs already ten or more digits long stay as they are,
            // and a null input makes Regex.Replace throw ArgumentNullException.
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }
    }
}

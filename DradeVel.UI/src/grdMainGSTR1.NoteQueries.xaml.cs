/*
 * Builds the selectors, predicates and projections used in LINQ queries over credit and debit note
 * rows (CDNRCDNURInvoices). Filters split rows by supply type, product category, business type,
 * suspension and amendment flags. Key selectors are paired with group methods that take exactly
 * the same tuple type, and those group methods fold line items into one row per note. Projections
 * turn rows into GSTR1Report, VoucherDocs, ValidateProduct, G2OnlineHSN or B2BB2CEXPInvoices
 * objects, and RoundInvoiceValue then moves report values to whole numbers. The nested class has
 * no fields, so no member depends on state or on the order of calls.
 */
#pragma warning disable CS1591

using System;
using System.Linq;

namespace DradeVel.UI {
    
    
    /// <summary>
    /// grdMainGSTR1
    /// </summary>
    public partial class grdMainGSTR1 : global::System.Windows.Controls.Grid, global::System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// The class declares no fields, so each method's result depends only on its argument, and
        /// any instance gives the same answers as any other.
        /// </summary>
        [global::System.Serializable()]
        private sealed class NoteQueries {
            internal bool IsSupplyTypeTwo(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Only the value 2 passes here, and IsSupplyTypeThreeToFive takes 3, 4 and 5, so a
                // row with any other value, for example 0 or 1, passes neither filter.
                return x.iNoteSupplyType == 2;
            }
            
            internal bool IsSupplyTypeThreeToFive(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.iNoteSupplyType == 3 || x.iNoteSupplyType == 4 || x.iNoteSupplyType == 5;
            }
            
            internal bool IsTaxableOrExport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // The || makes EXP rows pass whatever their ProdCategory is. Any other row passes
                // only when its category is none of the three exempt labels. A null ProdCategory
                // is unequal to all three, so it counts as taxable.
                return (x.BusinessType == "EXP") || ((x.ProdCategory != "Exempted") && (x.ProdCategory != "Non-GST") && (x.ProdCategory != "Nil"));
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToCdnurReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // iFilingStatus is not copied and keeps its default. BusinessType is always set to
                // "CDNUR", whatever the source row holds, while RoundOff, OtherCharges and
                // Discount are copied unchanged.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "CDNUR", ReverseCharge = x.ReverseCharge, Document = x.Document};
            }
            
            internal bool IsB2CExempt(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Both conditions must hold. A B2C row in a taxable category fails, and so does an
                // exempt row whose CustBType is anything other than "B2C".
                return x.CustBType == "B2C" && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil");
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToExemptCdnurReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // ReverseCharge is set to the fixed marker "EXEMPTCDN" rather than copied.
                // ToExemptB2csReport and ToExemptCdnrReport use the same marker, so exempt rows
                // from all three sources carry identical BusinessType and ReverseCharge values.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "EXEMPT", ReverseCharge = "EXEMPTCDN", Document = x.Document};
            }
            
            internal (string InvNo, int VType, double RoundOff, double OtherCharges, double Discount) SelectRoundingKey(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // RoundOff, OtherCharges and Discount are part of the key, so lines of one invoice
                // that share them form one group. SumInvoiceWithAdjustments can then add these
                // amounts once per group instead of once per line.
                return (y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices SumInvoiceWithAdjustments(IGrouping<(string InvNo, int VType, double RoundOff, double OtherCharges, double Discount), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // Line values are summed, and the three key amounts are added once each, with the
                // sign they are stored with. Example: lines of 100 and 50 with RoundOff 0.4,
                // OtherCharges 10 and Discount -5 give 155.4. A line with different adjustment
                // values lands in its own group and gets its own adjustments.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount) };
            }
            
            internal (int iFilingStatus, int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, int iPlaceofSupply, string NoteSupplyType, string JsonNoteSupplyType) SelectCdnurGroupKey(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // InvValue is part of this key, so two lines of the same note with different
                // InvValue form separate groups. URType, DocType, AdjInvNo and AdjInvDate also
                // split groups, although AggregateCdnurGroup does not copy them into its result.
                return (x.iFilingStatus, x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.iPlaceofSupply, x.NoteSupplyType, x.JsonNoteSupplyType);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices AggregateCdnurGroup(IGrouping<(int iFilingStatus, int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, int iPlaceofSupply, string NoteSupplyType, string JsonNoteSupplyType), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // InvValue comes from the key and is not summed, because every line in the group
                // already shares it. TaxableValue, CGST, SGST, IGST and Cess are summed over the
                // lines. GSTIN and ReverseCharge are blanked and BusinessType is forced to
                // "CDNUR".
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { iFilingStatus = y.Key.iFilingStatus, VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = "", InvValue = y.Key.InvValue, TaxableValue = y.Sum(z => z.TaxableValue), CustomerVendor = y.Key.CustomerVendor, BusinessType = "CDNUR", CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess), SalesPurAccount = y.Key.SalesPurAccount, PlaceofSupply = y.Key.PlaceofSupply, NoteSupplyType = y.Key.NoteSupplyType, JsonNoteSupplyType = y.Key.JsonNoteSupplyType, ReasonIssueNote = y.Key.ReasonIssueNote, PreGST = y.Key.PreGST, iPlaceofSupply = y.Key.iPlaceofSupply, ReverseCharge = "", Document = y.Key.Document };
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToReportWithFilingStatus(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the only report projection here that copies iFilingStatus. It keeps the
                // row's own BusinessType and ReverseCharge and leaves RoundOff, OtherCharges and
                // Discount at their defaults.
                return new DradeVel.DataStructs.GSTR1Report() { iFilingStatus = x.iFilingStatus, VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = x.BusinessType, ReverseCharge = x.ReverseCharge, Document = x.Document };
            }
            
            internal bool IsTaxableCategory(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the complement of IsExemptCategory, so every row passes exactly one of
                // the two. Unlike IsTaxableOrExport, it has no exception for EXP rows.
                return x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil";
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToB2csReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This forces BusinessType to "B2CS" and keeps the row's ReverseCharge. It differs
                // from ToCdnurReport only in that label.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "B2CS", ReverseCharge = x.ReverseCharge, Document = x.Document };
            }
            
            internal bool IsExemptCategory(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This matches the three exempt category labels exactly, with case-sensitive
                // string equality, so a label spelled differently counts as taxable.
                return x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToExemptB2csReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This produces the same shape as ToExemptCdnurReport, with BusinessType "EXEMPT"
                // and ReverseCharge "EXEMPTCDN".
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "EXEMPT", ReverseCharge = "EXEMPTCDN", Document = x.Document };
            }
            
            internal (string InvNo, int VType) SelectInvoiceKey(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This groups by invoice number and voucher type only, so all lines of one note
                // fall together regardless of their adjustment amounts.
                return (y.InvNo, y.VType);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices SumInvoiceValue(IGrouping<(string InvNo, int VType), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // Only InvValue is summed, and RoundOff, OtherCharges and Discount are not added,
                // unlike SumInvoiceWithAdjustments. Every other field of the result keeps its
                // default.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(z => z.InvValue) };
            }
            
            internal (int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, string EcomTIN) SelectUnregisteredGroupKey(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This key has EcomTIN but no iFilingStatus, iPlaceofSupply or note supply type
                // fields, unlike SelectCdnurGroupKey. Rows that differ only in those fields
                // therefore merge here.
                return (x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.EcomTIN);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices AggregateUnregisteredGroup(IGrouping<(int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, string EcomTIN), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // This works like AggregateCdnurGroup: the key InvValue is kept and the tax
                // amounts are summed. It also copies URType and EcomTIN and leaves iFilingStatus,
                // NoteSupplyType and iPlaceofSupply at their defaults.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = "", URType = y.Key.URType, InvValue = y.Key.InvValue, TaxableValue = y.Sum(z => z.TaxableValue), CustomerVendor = y.Key.CustomerVendor, BusinessType = "CDNUR", CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess), SalesPurAccount = y.Key.SalesPurAccount, PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = "", Document = y.Key.Document, EcomTIN = y.Key.EcomTIN };
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToReportWithEcom(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the same projection as ToReportWithFilingStatus, except that it carries
                // EcomTIN instead of iFilingStatus.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = x.BusinessType, ReverseCharge = x.ReverseCharge, Document = x.Document, EcomTIN = x.EcomTIN };
            }
            
            internal void RoundInvoiceValue(DradeVel.DataStructs.GSTR1Report x)
            {
                // Rounding happens only when the value's string form contains "." and the value is
                // not a whole number. Whole values and strings without a "." are left untouched.
                if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - Convert.ToInt32(x.InvValue) != 0d)
                {
                    // e holds the fractional digits as text, padded to at least two digits, so
                    // ".5" becomes "50" and ".456" stays "456".
                    string e = x.InvValue.ToString().Substring(x.InvValue.ToString().IndexOf(".") + 1).PadRight(2, '0');
                    // s is 10 to the number of fractional digits, for example 100 for "50" and
                    // 1000 for "456". Dividing by s turns digit counts back into a fraction.
                    double s = Math.Pow(10d, e.Length);
                    // f is the amount needed to reach the next whole number. For 123.45, e is
                    // "45", s is 100 and f is 55. Because 55 is more than 50, the value is rounded
                    // down.
                    double f = s - Convert.ToDouble(e);
                    // The boundary f <= s / 2 is what sends a fraction of exactly .50 upward.
                    if (f <= s / 2d)
                    {
                        // This rounds up by f/s and shifts TaxableValue by the same amount, so the
                        // two stay consistent. For 123.7, e is "70", f is 30, and both values gain
                        // 0.30, so InvValue becomes 124.
                        x.TaxableValue = x.TaxableValue + f / s;
                        x.InvValue = x.InvValue + f / s;
                    }
                    else
                    {
                        // This rounds down by the fractional part, e/s. For 123.456, e is "456"
                        // and f is 544, which is more than 500, so both values lose 0.456 and
                        // InvValue becomes 123.
                        x.TaxableValue = x.TaxableValue - Convert.ToDouble(e) / s;
                        x.InvValue = x.InvValue - Convert.ToDouble(e) / s;
                    }
                }
            }
            
            internal string SelectInvDate(DradeVel.DataStructs.GSTR1Report x)
            {
                return x.InvDate;
            }
            
            internal int SelectVType(DradeVel.DataStructs.GSTR1Report x)
            {
                return x.VType;
            }
            
            internal string SelectPaddedInvNo(DradeVel.DataStructs.GSTR1Report x)
            {
                // The key is whatever the enclosing grid's static PadNumbers returns for InvNo,
                // not the raw invoice number.
                return grdMainGSTR1.PadNumbers(x.InvNo);
            }
            
            /// <summary>
            /// Rounds with RoundInvoiceValue, so the two report lists round the same way.
            /// </summary>
            internal void RoundInvoiceValueAlt(DradeVel.DataStructs.GSTR1Report x)
            {
                // This delegates instead of copying the logic, so any change to the rounding rule
                // reaches both callers at once.
                RoundInvoiceValue(x);
            }
            
            internal string SelectInvDateAlt(DradeVel.DataStructs.GSTR1Report x)
            {
                // This is identical to SelectInvDate and is kept as its own member, so each report
                // query has a separate selector.
                return x.InvDate;
            }
            
            internal int SelectVTypeAlt(DradeVel.DataStructs.GSTR1Report x)
            {
                return x.VType;
            }
            
            internal string SelectPaddedInvNoAlt(DradeVel.DataStructs.GSTR1Report x)
            {
                // This is identical to SelectPaddedInvNo and also goes through PadNumbers.
                return grdMainGSTR1.PadNumbers(x.InvNo);
            }
            
            internal bool IsSuspended(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Only SuspendedDoc equal to 1 counts. IsNotSuspended tests for 0, so any other
                // value passes neither filter.
                return x.SuspendedDoc == 1;
            }
            
            internal bool IsAmendedInOtherMonth(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Both flags must equal 1. A document flagged as amended but with
                // AmendedDocDiffMonth other than 1 does not match.
                return x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1;
            }
            
            internal bool IsNotSuspended(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.SuspendedDoc == 0;
            }
            
            internal DradeVel.DataStructs.VoucherDocs ToSuspendedVoucherDoc(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // iStatus is always 0 and SuspendedDoc always 1, whatever the source row holds.
                // AmendedDoc is copied from the row.
                return new DradeVel.DataStructs.VoucherDocs() { VoucherType = x.VType, VoucherNo = x.InvNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = 0, AmendedDoc = x.AmendedDoc, SuspendedDoc = 1 };
            }
            
            internal bool HasProduct(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Rows with a null or empty Product are dropped before ToValidateProduct builds a
                // ValidateProduct from them.
                return !string.IsNullOrEmpty(x.Product);
            }
            
            internal DradeVel.DataStructs.ValidateProduct ToValidateProduct(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // The row's ProdType is carried into the IsServc field, and the other product
                // fields are copied by name.
                return new DradeVel.DataStructs.ValidateProduct() { Name = x.Product, HSN = x.HSN, Units = x.Units, FUnits = x.FUnits, ProductCode = x.ProductCode, ProdCategory = x.ProdCategory, IsServc = x.ProdType };
            }
            
            internal bool IsRefundVoucher(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is an exact, case-sensitive match on the document nature text.
                // IsNotRefundVoucher is its complement, and IsRefundVoucherAlt repeats the same
                // test.
                return x.NatureofDocument == "Refund Voucher";
            }
            
            internal bool HasAdjustmentReference(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // The document must not be suspended and must name both a referenced voucher name
                // and number. A null or empty value in either reference field excludes the row.
                return x.SuspendedDoc == 0 && !string.IsNullOrEmpty(x.RefAdjVName) && !string.IsNullOrEmpty(x.RefAdjNo);
            }
            
            internal bool IsNotRefundVoucher(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.NatureofDocument != "Refund Voucher";
            }
            
            internal int SelectRefAdjVType(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is a projection to the referenced voucher type alone. Rows with different
                // reference numbers but the same type yield equal values.
                return x.RefAdjVType;
            }
            
            internal void SetUnregisteredType(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // The result depends on BusinessType first. When BusinessType is none of "B2B",
                // "B2C" or "EXP", URType and JSONURType are left as they were.
                if (x.BusinessType == "B2B")
                {
                    x.URType = "Regular";
                    // JSONURType holds a short code alongside the display text in URType. For B2B
                    // the display text is "Regular" and the code is "R".
                    x.JSONURType = "R";
                }
                else if (x.BusinessType == "B2C")
                {
                    x.URType = "B2CL";
                    x.JSONURType = "B2CL";
                }
                else if (x.BusinessType == "EXP")
                {
                    if (x.CustBType == "SEZ")
                    {
                        // For SEZ customers, any positive Rate selects the "with payment" pair. A
                        // Rate of 0 or below selects "without payment".
                        if (x.Rate > 0d)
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
                        // For export customers that are not SEZ, the same Rate test chooses
                        // between EXPWP and EXPWOP, and the display text equals the code.
                        if (x.Rate > 0d)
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
            
            internal (int RefAdjVType, string RefAdjNo) SelectRefAdjKey(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This key collects one group per distinct pair of referenced voucher type and
                // number. ToRefAdjInvoice turns each group into a row that holds only that pair.
                return (y.RefAdjVType, y.RefAdjNo);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices ToRefAdjInvoice(IGrouping<(int RefAdjVType, string RefAdjNo), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // Only RefAdjVType and RefAdjNo are set. The group's lines are ignored, so the
                // result is simply the distinct reference pairs.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };
            }
            
            internal (int RefAdjVType, string RefAdjNo) SelectRefAdjKeySecond(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This is the same key as SelectRefAdjKey and is kept as a separate member for
                // another query.
                return (y.RefAdjVType, y.RefAdjNo);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices ToRefAdjInvoiceSecond(IGrouping<(int RefAdjVType, string RefAdjNo), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // This is identical to ToRefAdjInvoice and yields only the reference pair.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };
            }
            
            internal (int RefAdjVType, string RefAdjNo) SelectRefAdjKeyThird(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This is the third copy of the reference pair key, matching ToRefAdjInvoiceThird.
                return (y.RefAdjVType, y.RefAdjNo);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices ToRefAdjInvoiceThird(IGrouping<(int RefAdjVType, string RefAdjNo), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // This yields a row with only the reference type and number filled in.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { RefAdjVType = y.Key.RefAdjVType, RefAdjNo = y.Key.RefAdjNo };
            }
            
            internal bool IsRefundVoucherAlt(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.NatureofDocument == "Refund Voucher";
            }
            
            internal bool IsTurnoverConditionMet(DradeVel.DataStructs.AggregateTurnover x)
            {
                // Only flag values 2 and 3 pass, and every other value is rejected.
                return x.iTurnoverConditionFlag == 2 || x.iTurnoverConditionFlag == 3;
            }
            
            internal bool IsB2B(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.BusinessType == "B2B";
            }
            
            internal bool IsB2C(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.BusinessType == "B2C";
            }
            
            internal bool IsSezExportInvoice(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Both conditions must hold, and IsEXPInvoice is compared as the string "1", not
                // as a number.
                return x.CustBType == "SEZ" && x.IsEXPInvoice == "1";
            }
            
            internal bool IsExportInvoice(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // The && inside binds before the ||, so a row qualifies when BusinessType is "EXP"
                // or when it is an EXP-customer export invoice. In both cases CustBType must not
                // be "SEZ".
                return (x.BusinessType == "EXP" || x.CustBType == "EXP" && x.IsEXPInvoice == "1") && x.CustBType != "SEZ";
            }
            
            internal bool IsB2BOrSez(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This reads as BusinessType "B2B", or an SEZ customer with IsEXPInvoice "1". The
                // latter are exactly the rows that IsSezExportInvoice matches.
                return x.BusinessType == "B2B" || x.CustBType == "SEZ" && x.IsEXPInvoice == "1";
            }
            
            internal bool IsB2COrExport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // A B2C row passes regardless of CustBType. The SEZ exclusion applies only to the
                // export branch, which is the same test as IsExportInvoice.
                return x.BusinessType == "B2C" || (x.BusinessType == "EXP" || x.CustBType == "EXP" && x.IsEXPInvoice == "1") && x.CustBType != "SEZ";
            }
            
            internal double SelectInvValue(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.InvValue;
            }
            
            internal double SelectCgstSgst(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This returns CGST and SGST added together, so a sum over rows gives their
                // combined total. IGST is selected separately by SelectIgst.
                return x.CGST + x.SGST;
            }
            
            internal double SelectIgst(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.IGST;
            }
            
            internal double SelectInvValueAlt(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.InvValue;
            }
            
            internal double SelectCgstSgstAlt(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the same combined CGST plus SGST value as SelectCgstSgst.
                return x.CGST + x.SGST;
            }
            
            internal double SelectIgstAlt(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.IGST;
            }
            
            internal bool HasStatusOne(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Only iStatus equal to 1 passes.
                return x.iStatus == 1;
            }
            
            internal (string InvNo, int VType) SelectInvoiceNumberKey(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This projects each row to its number and voucher type. The tuples are then
                // grouped by InvNo through SelectInvNo to find reused numbers.
                return (x.InvNo, x.VType);
            }
            
            internal string SelectInvNo((string InvNo, int VType) x)
            {
                return x.InvNo;
            }
            
            internal bool HasDuplicates(IGrouping<string, (string InvNo, int VType)> g)
            {
                // A group with more than one tuple means the same InvNo appears more than once
                // among the grouped tuples.
                return g.Count() > 1;
            }
            
            internal string SelectDuplicateInvNo(IGrouping<string, (string InvNo, int VType)> y)
            {
                // This returns the shared invoice number of a group that HasDuplicates flagged.
                return y.Key;
            }
            
            internal string SelectVName(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                return x.VName;
            }
            
            internal DradeVel.DataStructs.VoucherDocs ToVoucherDoc(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // iStatus is copied from the row, and AmendedDoc and SuspendedDoc stay at their
                // defaults. ToSuspendedVoucherDoc differs by forcing iStatus to 0 and SuspendedDoc
                // to 1.
                return new DradeVel.DataStructs.VoucherDocs() { VoucherType = x.VType, VoucherNo = x.InvNo, NatureofDocument = x.NatureofDocument, NumericPrefix = x.NumericPrefix, iStatus = x.iStatus };
            }
            
            internal bool IsCreditNoteSalesWithHsn(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This passes when HSN is anything but the exact string "Y", including null, and
                // Document is "CN-Sales".
                return x.HSN != "Y" && x.Document == "CN-Sales";
            }
            
            internal DradeVel.DataStructs.G2OnlineHSN ToNegatedHsnRow(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // The quantity and every amount are multiplied by -1, but Rate is not. Example:
                // quantity 3 and taxable value 300 become -3 and -300 at the same rate.
                return new DradeVel.DataStructs.G2OnlineHSN() { VType = y.VType, InvNo = y.InvNo, HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString(y.Units), Rate = y.Rate, TotalQuantity = y.Quantity * -1d, TotalValue = y.InvValue * -1d, TaxableValue = y.TaxableValue * -1d, IGST = y.IGST * -1d, CGST = y.CGST * -1d, SGST = y.SGST * -1d, Cess = y.Cess * -1d };
            }
            
            internal bool IsDebitNoteSalesWithHsn(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the same HSN test as IsCreditNoteSalesWithHsn, but for "DN-Sales"
                // documents.
                return x.HSN != "Y" && x.Document == "DN-Sales";
            }
            
            internal DradeVel.DataStructs.G2OnlineHSN ToHsnRow(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This matches ToNegatedHsnRow with the signs kept as stored.
                return new DradeVel.DataStructs.G2OnlineHSN() { VType = y.VType, InvNo = y.InvNo, HSN = Convert.ToString(y.HSN), Description = y.Product, UQC = Convert.ToString(y.Units), Rate = y.Rate, TotalQuantity = y.Quantity, TotalValue = y.InvValue, TaxableValue = y.TaxableValue, IGST = y.IGST, CGST = y.CGST, SGST = y.SGST, Cess = y.Cess };
            }
            
            internal bool IsExemptCategoryForInvoices(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This repeats IsExemptCategory for the invoice projection that follows.
                return x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";
            }
            
            internal TelbeDex.B2BB2CEXPInvoices ToExemptInvoice(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // TaxableValue is carried over, but all four tax amounts are forced to 0 whatever
                // the row holds.
                return new TelbeDex.B2BB2CEXPInvoices() { VType = x.VType, InvNo = x.InvNo, Document = x.Document, iPlaceofSupply = x.iPlaceofSupply, CViState = x.CViState, GSTIN = x.GSTIN, TaxableValue = x.TaxableValue, IGST = 0d, CGST = 0d, SGST = 0d, Cess = 0d, ProdCategory = x.ProdCategory };
            }
            
            internal bool IsTaxableCategoryForCdnr(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This is the same taxable test as IsTaxableCategory, used before ToCdnrReport.
                return x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil";
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToCdnrReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This forces BusinessType to "CDNR" and keeps the row's ReverseCharge and
                // adjustment amounts.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "CDNR", ReverseCharge = x.ReverseCharge, Document = x.Document };
            }
            
            internal bool IsExemptCategoryForCdnr(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This repeats IsExemptCategory for the CDNR exempt projection.
                return x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil";
            }
            
            internal DradeVel.DataStructs.GSTR1Report ToExemptCdnrReport(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // This uses the same "EXEMPT" and "EXEMPTCDN" labels as the other two exempt
                // projections.
                return new DradeVel.DataStructs.GSTR1Report() { VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, SalesPurAccount = x.SalesPurAccount, InvValue = x.InvValue, RoundOff = x.RoundOff, OtherCharges = x.OtherCharges, Discount = x.Discount, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, PlaceofSupply = x.PlaceofSupply, BusinessType = "EXEMPT", ReverseCharge = "EXEMPTCDN", Document = x.Document };
            }
            
            internal (string InvNo, int VType, double RoundOff, double OtherCharges, double Discount) SelectRoundingKeyForCdnr(DradeVel.DataStructs.CDNRCDNURInvoices y)
            {
                // This is the same key as SelectRoundingKey, paired with
                // SumInvoiceWithAdjustmentsForCdnr.
                return (y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);
            }
            
            internal DradeVel.DataStructs.CDNRCDNURInvoices SumInvoiceWithAdjustmentsForCdnr(IGrouping<(string InvNo, int VType, double RoundOff, double OtherCharges, double Discount), DradeVel.DataStructs.CDNRCDNURInvoices> y)
            {
                // This works the same way: the line InvValues are summed, then the group's
                // RoundOff, OtherCharges and Discount are added once.
                return new DradeVel.DataStructs.CDNRCDNURInvoices() { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount) };
            }
            
            internal (int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string GSTIN, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, string ReverseCharge, int iPlaceofSupply, string URType, string JSONURType) SelectCdnrGroupKey(DradeVel.DataStructs.CDNRCDNURInvoices x)
            {
                // Unlike the CDNUR key, this one includes GSTIN, ReverseCharge, URType and
                // JSONURType. Rows of one note that differ in any of these land in separate
                // groups.
                return (x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.GSTIN, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.ReverseCharge, x.iPlaceofSupply, x.URType, x.JSONURType);
            }
        }
    }
}

#pragma warning restore CS1591

/*
 * Helpers that reshape and total GST purchase rows: credit/debit note rows, advance rows and
 * self-invoice rows, each turned into compact multi-field values or into report rows. Three kinds
 * of method recur. Key builders pack a row's identifying fields into one multi-field value. Group
 * folders take an IGrouping whose key has that same shape, copy the identity back from the key and
 * sum the tax columns, taking TypeofPurchase, Action and Filing from the group's first row. Report
 * mappers copy a row into GSTR2Report, converting every double amount to decimal. Simple
 * predicates and in-place mutators pick rows by document-type text or fill in derived fields; the
 * nested class keeps no state of its own.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using DradeVel.BL;

namespace DradeVel.UI {
    
    
    /// <summary>
    /// grdMainGSTR2A
    /// </summary>
    public partial class grdMainGSTR2A : System.Windows.Controls.Grid, System.Windows.Markup.IComponentConnector {
        private  sealed partial class hs {
            /// <summary>
            /// Converts a note row into the B2BIMPRCMInvoices shape, renaming CGST, SGST and IGST
            /// to the matching Amount properties. Document and Rate are not copied, so on the
            /// result they keep whatever default B2BIMPRCMInvoices gives them.
            /// </summary>
            internal DradeVel.DataStructs.B2BIMPRCMInvoices fim ( DradeVel.DataStructs.CDNRCDNURInvoices y) {return new DradeVel.DataStructs.B2BIMPRCMInvoices 
                  {VType = y.VType, VName = y.VName, InvNo = y.InvNo, InvDate =  y.InvDate, GSTIN =  y.GSTIN, CustomerVendor = y.CustomerVendor,
                   InvValue = y.InvValue,TaxableValue = y.TaxableValue, CGSTAmount = y.CGST, SGSTAmount = y.SGST, IGSTAmount = y.IGST, Cess = y.Cess, 
                   BusinessType = y.BusinessType, TypeofTaxpayers = y.TypeofTaxpayers, ProdCategory = y.ProdCategory, TypeofPurchase = y.TypeofPurchase, Action = y.Action, Filing = y.Filing};}
 
 /// <summary>
 /// Packs ten identifying fields into one value, including InvValue, Rate and both BusinessType and
 /// Document. It has the same shape as the key that fio reads, so rows that differ in any of these
 /// fields, such as Rate, would not share a key.
 /// </summary>
 internal ad<int, string, string, string, double, string, string, string, string, double> fin
 ( DradeVel.DataStructs.CDNRCDNURInvoices x) { return new ad<int, string, string, string, double, string, string, string, string, double>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate);}
/// <summary>
/// Folds one group of note rows into a single row: identity fields come from the key, and the five
/// amount columns are summed. The group must not be empty, because an empty group makes
/// FirstOrDefault return null and the TypeofPurchase read then throws. InvValue comes from the key,
/// not from a sum, because it is already a per-invoice figure.
/// </summary>
internal DradeVel.DataStructs.CDNRCDNURInvoices fio ( System.Linq.IGrouping<ad<int, string, string, string, double, string, string, string, string, double>, DradeVel.DataStructs.CDNRCDNURInvoices> y) {return new DradeVel.DataStructs.CDNRCDNURInvoices 
                             {VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN, CustomerVendor= y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue, TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z=> z.CGST), 
                              SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess), BusinessType = y.Key.BusinessType, 
                              Document = y.Key.Document, Rate =y.Key.Rate, TypeofPurchase = y.FirstOrDefault().TypeofPurchase, Action = y.FirstOrDefault().Action, Filing = y.FirstOrDefault().Filing};}
                 /// <summary>
                 /// Copies a note row into a report row, converting each double with
                 /// Convert.ToDecimal. That conversion throws OverflowException for NaN, infinity
                 /// or values outside the decimal range.
                 /// </summary>
                 internal DradeVel.DataStructs.GSTR2Report fiu ( DradeVel.DataStructs.CDNRCDNURInvoices x) {return new DradeVel.DataStructs.GSTR2Report 
                     {VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate =  x.InvDate, GSTIN =  x.GSTIN, CustomerVendor = x.CustomerVendor, InvValue = Convert.ToDecimal(x.InvValue), TaxableValue = Convert.ToDecimal(x.TaxableValue), CGST = Convert.ToDecimal(x.CGST), SGST = Convert.ToDecimal(x.SGST), IGST = Convert.ToDecimal(x.IGST), Cess = Convert.ToDecimal(x.Cess), Rate = Convert.ToDecimal(x.Rate),  BusinessType = x.BusinessType, Document = x.Document, TypeofPurchase = x.TypeofPurchase, Action =x.Action, Filing = x.Filing};}
                 /// <summary>
                 /// The first two predicates match on Document, while the two mutators write to
                 /// BusinessType. In each mutator the order of the two assignments matters:
                 /// Document must take the old BusinessType before it is overwritten. For example,
                 /// a row with BusinessType "B2B" ends with Document "B2B" and BusinessType
                 /// "CN-Purchase"; with the lines swapped, both fields would hold "CN-Purchase".
                 /// </summary>
                 internal bool fiv(DradeVel.DataStructs.CDNRCDNURInvoices x ) { return (x.Document == "CN-Purchase"); }internal bool fiw(DradeVel.DataStructs.CDNRCDNURInvoices x ) { return (x.Document == "DN-Purchase"); }internal void fix ( DradeVel.DataStructs.CDNRCDNURInvoices x) { x.Document = x.BusinessType; x.BusinessType = "CN-Purchase";}internal void fiy ( DradeVel.DataStructs.CDNRCDNURInvoices x) { x.Document = x.BusinessType; x.BusinessType = "DN-Purchase";}
                    
 /// <summary>
 /// Builds a five-field value from the invoice number, VType and the three per-invoice adjustments.
 /// This places the adjustments in the same key shape that fja later reads back.
 /// </summary>
 internal r<string, int, double, double, double> fiz ( DradeVel.DataStructs.CDNRCDNURInvoices y) {return new  r<string, int, double, double, double>(y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);}
/// <summary>
/// Recomputes an invoice total by summing taxable value plus all taxes over every line, then adding
/// RoundOff, OtherCharges and Discount once from the key. For example, lines (100 + 18 IGST) and
/// (200 + 36 IGST) give 354; with RoundOff 0.5, OtherCharges 10 and Discount -5 the result is
/// 359.5. Discount is added with its stored sign. Only InvNo, VType and InvValue are set on the
/// result.
/// </summary>
internal DradeVel.DataStructs.CDNRCDNURInvoices fja ( System.Linq.IGrouping<r<string, int, double, double, double>, DradeVel.DataStructs.CDNRCDNURInvoices> y) {return new DradeVel.DataStructs.CDNRCDNURInvoices 
                         {InvNo = y.Key.InvNo,VType = y.Key.VType,InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)};}
/// <summary>
/// Same ten-field packing as fin, so it has the shape fjd expects as its group key.
/// </summary>
internal ad<int, string, string, string, double, string, string, string, string, double> fjc ( DradeVel.DataStructs.CDNRCDNURInvoices x) { return new ad<int, string, string, string, double, string, string, string, string, double>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate);}
/// <summary>
/// Same folding as fio: amounts are summed per key, and the three text fields come from the first
/// row, so the group must be non-empty.
/// </summary>
internal DradeVel.DataStructs.CDNRCDNURInvoices fjd ( System.Linq.IGrouping<ad<int, string, string, string, double, string, string, string, string, double>, DradeVel.DataStructs.CDNRCDNURInvoices> y) {return new DradeVel.DataStructs.CDNRCDNURInvoices 
                             {VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN, CustomerVendor= y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue, TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z=> z.CGST), 
                              SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess), BusinessType = y.Key.BusinessType, 
                              Document = y.Key.Document, Rate =y.Key.Rate, TypeofPurchase = y.FirstOrDefault().TypeofPurchase, Action = y.FirstOrDefault().Action, Filing = y.FirstOrDefault().Filing};}
                 /// <summary>
                 /// Same decimal mapping as fiu; Convert.ToDecimal throws on out-of-range or
                 /// non-finite doubles.
                 /// </summary>
                 internal DradeVel.DataStructs.GSTR2Report fjj ( DradeVel.DataStructs.CDNRCDNURInvoices x) {return new DradeVel.DataStructs.GSTR2Report 
                     {VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate =  x.InvDate, GSTIN =  x.GSTIN, CustomerVendor = x.CustomerVendor, InvValue = Convert.ToDecimal(x.InvValue), TaxableValue = Convert.ToDecimal(x.TaxableValue), CGST = Convert.ToDecimal(x.CGST), SGST = Convert.ToDecimal(x.SGST), IGST = Convert.ToDecimal(x.IGST), Cess = Convert.ToDecimal(x.Cess), Rate = Convert.ToDecimal(x.Rate),  BusinessType = x.BusinessType, Document = x.Document, TypeofPurchase = x.TypeofPurchase, Action =x.Action, Filing = x.Filing};}
                 
 /// <summary>
 /// Same five-field packing as fiz, carrying the per-invoice adjustments into the key that fjl
 /// reads.
 /// </summary>
 internal r<string, int, double, double, double> fjk ( DradeVel.DataStructs.CDNRCDNURInvoices y) {return new  r<string, int, double, double, double>(y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);}
/// <summary>
/// Same total rule as fja: the line amounts are summed per line, and the three adjustments are
/// added once per group rather than once per line.
/// </summary>
internal DradeVel.DataStructs.CDNRCDNURInvoices fjl ( System.Linq.IGrouping<r<string, int, double, double, double>, DradeVel.DataStructs.CDNRCDNURInvoices> y) {return new DradeVel.DataStructs.CDNRCDNURInvoices 
                         {InvNo = y.Key.InvNo,VType = y.Key.VType,InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)};}
/// <summary>
/// Same ten-field packing as fin, in the shape that fjo's group key uses.
/// </summary>
internal ad<int, string, string, string, double, string, string, string, string, double> fjn ( DradeVel.DataStructs.CDNRCDNURInvoices x) { return new ad<int, string, string, string, double, string, string, string, string, double>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate);}
/// <summary>
/// Same folding as fio, with the same non-empty-group requirement for the FirstOrDefault reads.
/// </summary>
internal DradeVel.DataStructs.CDNRCDNURInvoices fjo ( System.Linq.IGrouping<ad<int, string, string, string, double, string, string, string, string, double>, DradeVel.DataStructs.CDNRCDNURInvoices> y) {return new DradeVel.DataStructs.CDNRCDNURInvoices 
                             {VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN, CustomerVendor= y.Key.CustomerVendor,
                              InvValue = y.Key.InvValue, TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z=> z.CGST), 
                              SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess), BusinessType = y.Key.BusinessType, 
                              Document = y.Key.Document, Rate =y.Key.Rate, TypeofPurchase = y.FirstOrDefault().TypeofPurchase, Action = y.FirstOrDefault().Action, Filing = y.FirstOrDefault().Filing};}
                 /// <summary>
                 /// Same decimal mapping as fiu.
                 /// </summary>
                 internal DradeVel.DataStructs.GSTR2Report fju ( DradeVel.DataStructs.CDNRCDNURInvoices x) {return new DradeVel.DataStructs.GSTR2Report 
                     {VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate =  x.InvDate, GSTIN =  x.GSTIN, CustomerVendor = x.CustomerVendor, InvValue = Convert.ToDecimal(x.InvValue), TaxableValue = Convert.ToDecimal(x.TaxableValue), CGST = Convert.ToDecimal(x.CGST), SGST = Convert.ToDecimal(x.SGST), IGST = Convert.ToDecimal(x.IGST), Cess = Convert.ToDecimal(x.Cess), Rate = Convert.ToDecimal(x.Rate),  BusinessType = x.BusinessType, Document = x.Document, TypeofPurchase = x.TypeofPurchase, Action =x.Action, Filing = x.Filing};}
                 /// <summary>
                 /// Selects advance rows by exact, case-sensitive comparison of NatureofDocument
                 /// with one fixed phrase.
                 /// </summary>
                 internal bool fjv(DradeVel.DataStructs.ATADJAT3BInvoices x ) { return (x.NatureofDocument == "Advance (Reverse Charge Supplies)"); }
                   /// <summary>
                   /// Packs voucher number and VType, the key shape that fjx reads.
                   /// </summary>
                   internal aa<string, int> fjw ( DradeVel.DataStructs.ATADJAT3BInvoices y) {return new  aa<string, int>(y.VoucherNo, y.VType);}
/// <summary>
/// Sums NetAmount per voucher. Only VoucherNo, VType and NetAmount are set on the result; the other
/// fields keep their defaults.
/// </summary>
internal DradeVel.DataStructs.ATADJAT3BInvoices fjx ( System.Linq.IGrouping<aa<string, int>, DradeVel.DataStructs.ATADJAT3BInvoices> y) {return new DradeVel.DataStructs.ATADJAT3BInvoices 
                         {VoucherNo = y.Key.VoucherNo,VType = y.Key.VType,NetAmount = y.Sum(z => z.NetAmount)};}
/// <summary>
/// Packs eight fields, including NetAmount and NatureofDocument, into the key shape that fka reads.
/// </summary>
internal ae<int, string, string, string, double, string, string, string> fjz ( DradeVel.DataStructs.ATADJAT3BInvoices x) { return new ae<int, string, string, string, double, string, string, string>(x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.NetAmount, x.CustomerVendor, x.NatureofDocument, x.GSTIN);}
/// <summary>
/// Folds advance rows per key, summing the taxable value and the four tax columns. NetAmount is
/// copied from the key, not summed. NatureofDocument from the key is written into BusinessType,
/// which is why fkg later reads BusinessType rather than NatureofDocument. Action and Filing come
/// from the first row.
/// </summary>
internal DradeVel.DataStructs.ATADJAT3BInvoices fka ( System.Linq.IGrouping<ae<int, string, string, string, double, string, string, string>, DradeVel.DataStructs.ATADJAT3BInvoices> y) {return new DradeVel.DataStructs.ATADJAT3BInvoices 
                             {VType = y.Key.VType, VName = y.Key.VName, VoucherNo = y.Key.VoucherNo, VoucherDate = y.Key.VoucherDate, CustomerVendor= y.Key.CustomerVendor, NetAmount = y.Key.NetAmount,
                              TaxableValue = y.Sum(z => z.TaxableValue), CGSTAmount = y.Sum(z=> z.CGSTAmount), SGSTAmount = y.Sum(z => z.SGSTAmount), 
                              IGSTAmount = y.Sum(z => z.IGSTAmount), Cess = y.Sum(z => z.Cess), BusinessType = y.Key.NatureofDocument, GSTIN = y.Key.GSTIN, Action = y.FirstOrDefault().Action, Filing = y.FirstOrDefault().Filing};}
                 /// <summary>
                 /// Maps an advance row to a report row, putting VoucherNo and VoucherDate into
                 /// InvNo and InvDate and NetAmount into InvValue. Rate, Document and
                 /// TypeofPurchase are not set and keep their defaults.
                 /// </summary>
                 internal DradeVel.DataStructs.GSTR2Report fkg ( DradeVel.DataStructs.ATADJAT3BInvoices x) {return new DradeVel.DataStructs.GSTR2Report 
                     {VType = x.VType, VName = x.VName, InvNo = x.VoucherNo, InvDate =  x.VoucherDate, CustomerVendor = x.CustomerVendor, InvValue = Convert.ToDecimal(x.NetAmount), TaxableValue = Convert.ToDecimal(x.TaxableValue), CGST = Convert.ToDecimal(x.CGSTAmount), SGST = Convert.ToDecimal(x.SGSTAmount), IGST = Convert.ToDecimal(x.IGSTAmount), Cess = Convert.ToDecimal(x.Cess), BusinessType = x.BusinessType, GSTIN = x.GSTIN, Action =x.Action, Filing = x.Filing};}
                 
   /// <summary>
   /// fkh uses the same test as fjv. fki overwrites AdjAmount with the taxable value plus all four
   /// taxes. For example, 1000 taxable with 90 CGST and 90 SGST gives 1180. fkk and fkm read
   /// AdjAmount as fki leaves it.
   /// </summary>
   internal bool fkh(DradeVel.DataStructs.ATADJAT3BInvoices x ) { return (x.NatureofDocument == "Advance (Reverse Charge Supplies)"); }internal void fki(DradeVel.DataStructs.ATADJAT3BInvoices x ) { x.AdjAmount = x.TaxableValue + x.CGSTAmount + x.SGSTAmount + x.IGSTAmount + x.Cess;} 
                    /// <summary>
                    /// Packs voucher number and VType, the key shape that fkk reads.
                    /// </summary>
                    internal aa<string, int> fkj ( DradeVel.DataStructs.ATADJAT3BInvoices y) {return new  aa<string, int>(y.VoucherNo, y.VType);}
/// <summary>
/// Sums the AdjAmount values computed by fki per voucher. Only three fields are set on the result.
/// </summary>
internal DradeVel.DataStructs.ATADJAT3BInvoices fkk ( System.Linq.IGrouping<aa<string, int>, DradeVel.DataStructs.ATADJAT3BInvoices> y) {return new DradeVel.DataStructs.ATADJAT3BInvoices 
                         {VoucherNo = y.Key.VoucherNo,VType = y.Key.VType,AdjAmount = y.Sum(z => z.AdjAmount)};}
/// <summary>
/// Packs eight fields with AdjAmount in the fifth position, where fjz uses NetAmount. This is the
/// key shape that fkn reads.
/// </summary>
internal af<int, string, string, string, double, string, string, string> fkm ( DradeVel.DataStructs.ATADJAT3BInvoices x) { return new af<int, string, string, string, double, string, string, string>(x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.AdjAmount, x.CustomerVendor, x.NatureofDocument, x.GSTIN);}
/// <summary>
/// Folds adjustment rows like fka, but takes AdjAmount from the key instead of NetAmount. It also
/// moves NatureofDocument into BusinessType.
/// </summary>
internal DradeVel.DataStructs.ATADJAT3BInvoices fkn ( System.Linq.IGrouping<af<int, string, string, string, double, string, string, string>, DradeVel.DataStructs.ATADJAT3BInvoices> y) {return new DradeVel.DataStructs.ATADJAT3BInvoices 
                             {VType = y.Key.VType, VName = y.Key.VName, VoucherNo = y.Key.VoucherNo, VoucherDate = y.Key.VoucherDate, CustomerVendor= y.Key.CustomerVendor, AdjAmount = y.Key.AdjAmount,
                              TaxableValue = y.Sum(z => z.TaxableValue), CGSTAmount = y.Sum(z=> z.CGSTAmount), SGSTAmount = y.Sum(z => z.SGSTAmount), 
                              IGSTAmount = y.Sum(z => z.IGSTAmount), Cess = y.Sum(z => z.Cess), BusinessType = y.Key.NatureofDocument, GSTIN = y.Key.GSTIN, Action = y.FirstOrDefault().Action, Filing = y.FirstOrDefault().Filing};}
                 /// <summary>
                 /// Maps an adjustment row to a report row, with AdjAmount becoming InvValue. Rate,
                 /// Document and TypeofPurchase keep their defaults.
                 /// </summary>
                 internal DradeVel.DataStructs.GSTR2Report fkt ( DradeVel.DataStructs.ATADJAT3BInvoices x) {return new DradeVel.DataStructs.GSTR2Report 
                     {VType = x.VType, VName = x.VName, InvNo = x.VoucherNo, InvDate =  x.VoucherDate, CustomerVendor = x.CustomerVendor, InvValue = Convert.ToDecimal(x.AdjAmount), TaxableValue = Convert.ToDecimal(x.TaxableValue), CGST = Convert.ToDecimal(x.CGSTAmount), SGST = Convert.ToDecimal(x.SGSTAmount), IGST = Convert.ToDecimal(x.IGSTAmount), Cess = Convert.ToDecimal(x.Cess), BusinessType = x.BusinessType, GSTIN = x.GSTIN, Action =x.Action, Filing = x.Filing};}
                 
   /// <summary>
   /// Packs invoice number and VType, the key shape that fkv reads.
   /// </summary>
   internal ag<string, int> fku ( DradeVel.DataStructs.SelfInvoices y) {return new  ag<string, int>(y.InvNo, y.VType);}
/// <summary>
/// Sums InvValue per self-invoice number and VType. Only InvNo, VType and InvValue are set on the
/// result.
/// </summary>
internal DradeVel.DataStructs.SelfInvoices fkv ( System.Linq.IGrouping<ag<string, int>, DradeVel.DataStructs.SelfInvoices> y) {return new DradeVel.DataStructs.SelfInvoices 
                         {InvNo = y.Key.InvNo,VType = y.Key.VType,InvValue = y.Sum(z => z.InvValue)};}
/// <summary>
/// Packs seven identifying fields of a self invoice, including InvValue and BusinessType, into one
/// multi-field value.
/// </summary>
internal ah<int, string, string, string, double, string, string> fkx ( DradeVel.DataStructs.SelfInvoices x) { return new ah<int, string, string, string, double, string, string>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.BusinessType, x.CustomerVendor);}
        }
        
    }
}

#pragma warning restore 1591

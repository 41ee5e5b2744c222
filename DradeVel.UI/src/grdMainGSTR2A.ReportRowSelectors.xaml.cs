/*
 * Supplies the delegates that the grid's report code hands to LINQ: Where predicates, GroupBy key
 * selectors, group result selectors and row mappers for credit/debit notes, advance and adjustment
 * vouchers, self invoices and B2B rows. Most source types follow one pattern. A coarse key of
 * number and voucher type has a result selector that sums a single amount. A wider key has a
 * selector that copies the key fields and sums the tax columns. A mapper then turns the grouped
 * row into a GSTR2Report, converting double to decimal. No member reads or writes state of hs, and
 * only gao changes its argument.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2A : Grid
    {
        private sealed partial class hs
        {

            /// <summary>
            /// Builds a report row from one credit/debit-note row. InvValue here is taxable value
            /// plus the three taxes and Cess, as in fzr. Each Convert.ToDecimal(double) throws
            /// OverflowException on NaN, infinity or a value outside decimal range.
            /// </summary>
            internal GSTR2Report fzp(CDNRCDNURInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGST),
                SGST = Convert.ToDecimal(x.SGST),
                IGST = Convert.ToDecimal(x.IGST),
                Cess = Convert.ToDecimal(x.Cess),
                Rate = Convert.ToDecimal(x.Rate),
                BusinessType = x.BusinessType,
                Document = x.Document,
                TypeofPurchase = x.TypeofPurchase,
                Action = x.Action,
                Filing = x.Filing
            };


            /// <summary>
            /// Key for grouping credit/debit-note rows per invoice. RoundOff, OtherCharges and
            /// Discount ride in the key so that fzr can add them once per group rather than once
            /// per row.
            /// </summary>
            internal r<string, int, double, double, double> fzq(CDNRCDNURInvoices y) => new r<string, int, double, double, double>(y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);
            /// <summary>
            /// Builds a partial row that holds only InvNo, VType and InvValue. InvValue sums
            /// taxable value, the three taxes and Cess over every row of the group, then adds the
            /// key's RoundOff, OtherCharges and Discount once, as stored. Example: two rows of 100
            /// taxable, 9 CGST and 9 SGST give 236; with RoundOff 0.4, OtherCharges 10 and Discount
            /// 0 the result is 246.4.
            /// </summary>
            internal CDNRCDNURInvoices fzr(IGrouping<r<string, int, double, double, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                InvNo = y.Key.InvNo,
                VType = y.Key.VType,
                InvValue = y.Sum(z => z.TaxableValue + z.IGST + z.CGST + z.SGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount),
            };
            /// <summary>
            /// Wider credit/debit-note key. Besides the identity fields it takes InvValue, Document
            /// and Rate, so fzu produces one summed row per distinct key value, for example one per
            /// rate within an invoice.
            /// </summary>
            internal ad<int, string, string, string, double, string, string, string, string, double> fzt(CDNRCDNURInvoices x) => new ad<int, string, string, string, double, string, string, string, string, double>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Document, x.Rate);
            /// <summary>
            /// Copies every key field and sums TaxableValue, CGST, SGST, IGST and Cess over the
            /// group. TypeofPurchase, Action and Filing come from the group's first row, and
            /// differing values in later rows are dropped. Groups made by GroupBy always hold at
            /// least one element, so FirstOrDefault does not return null there.
            /// </summary>
            internal CDNRCDNURInvoices fzu(IGrouping<ad<int, string, string, string, double, string, string, string, string, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                GSTIN = y.Key.GSTIN,
                CustomerVendor = y.Key.CustomerVendor,
                InvValue = y.Key.InvValue,
                TaxableValue = y.Sum(z => z.TaxableValue),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                IGST = y.Sum(z => z.IGST),
                Cess = y.Sum(z => z.Cess),
                BusinessType = y.Key.BusinessType,
                Document = y.Key.Document,
                Rate = y.Key.Rate,
                TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Same mapping as fzp, and InvValue again includes Cess.
            /// </summary>
            internal GSTR2Report gaa(CDNRCDNURInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGST),
                SGST = Convert.ToDecimal(x.SGST),
                IGST = Convert.ToDecimal(x.IGST),
                Cess = Convert.ToDecimal(x.Cess),
                Rate = Convert.ToDecimal(x.Rate),
                BusinessType = x.BusinessType,
                Document = x.Document,
                TypeofPurchase = x.TypeofPurchase,
                Action = x.Action,
                Filing = x.Filing
            };




            /// <summary>
            /// Matches only vouchers whose NatureofDocument equals this exact text. String == is
            /// ordinal and case-sensitive, and a null value gives false.
            /// </summary>
            internal bool gab(ATADJAT3BInvoices x) => x.NatureofDocument == "Advance (Reverse Charge Supplies)";
            /// <summary>
            /// Coarse advance-voucher key of number and type. gad turns each group into a row
            /// carrying only these two fields and the NetAmount total of all its rows; every other
            /// field is left unset.
            /// </summary>
            internal aa<string, int> gac(ATADJAT3BInvoices y) => new aa<string, int>(y.VoucherNo, y.VType);
            internal ATADJAT3BInvoices gad(IGrouping<aa<string, int>, ATADJAT3BInvoices> y) => new ATADJAT3BInvoices
            {
                VoucherNo = y.Key.VoucherNo,
                VType = y.Key.VType,
                NetAmount = y.Sum(z => z.NetAmount),
            };

            /// <summary>
            /// Wider advance-voucher key that includes NetAmount and NatureofDocument, so each
            /// distinct amount and nature forms its own group.
            /// </summary>
            internal ae<int, string, string, string, double, string, string, string> gaf(ATADJAT3BInvoices x) => new ae<int, string, string, string, double, string, string, string>(x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.NetAmount, x.CustomerVendor, x.NatureofDocument, x.GSTIN);
            /// <summary>
            /// Copies the key fields and sums the three tax columns and Cess. The key's
            /// NatureofDocument is written into BusinessType, not NatureofDocument, and gam then
            /// carries it into the report. Action and Filing come from the group's first row.
            /// </summary>
            internal ATADJAT3BInvoices gag(IGrouping<ae<int, string, string, string, double, string, string, string>, ATADJAT3BInvoices> y) => new ATADJAT3BInvoices
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                VoucherNo = y.Key.VoucherNo,
                VoucherDate = y.Key.VoucherDate,
                CustomerVendor = y.Key.CustomerVendor,
                NetAmount = y.Key.NetAmount,
                TaxableValue = y.Sum(z => z.TaxableValue),
                CGSTAmount = y.Sum(z => z.CGSTAmount),
                SGSTAmount = y.Sum(z => z.SGSTAmount),
                IGSTAmount = y.Sum(z => z.IGSTAmount),
                Cess = y.Sum(z => z.Cess),
                BusinessType = y.Key.NatureofDocument,
                GSTIN = y.Key.GSTIN,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Maps an advance voucher to a report row. VoucherNo and VoucherDate become InvNo and
            /// InvDate, and NetAmount becomes InvValue. Rate, Document and TypeofPurchase are not
            /// assigned. Each Convert.ToDecimal throws on NaN, infinity or out-of-range doubles.
            /// </summary>
            internal GSTR2Report gam(ATADJAT3BInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.VoucherNo,
                InvDate = x.VoucherDate,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.NetAmount),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGSTAmount),
                SGST = Convert.ToDecimal(x.SGSTAmount),
                IGST = Convert.ToDecimal(x.IGSTAmount),
                Cess = Convert.ToDecimal(x.Cess),
                BusinessType = x.BusinessType,
                GSTIN = x.GSTIN,
                Action = x.Action,
                Filing = x.Filing
            };
            /// <summary>
            /// Same exact, case-sensitive test as gab.
            /// </summary>
            internal bool gan(ATADJAT3BInvoices x) => x.NatureofDocument == "Advance (Reverse Charge Supplies)";
            /// <summary>
            /// Overwrites AdjAmount on the row itself with taxable value plus the three taxes and
            /// Cess, e.g. 1000 + 90 + 90 + 0 + 0 = 1180. gaq sums AdjAmount and gas keys on it, so
            /// rows must pass through gao first for those two to see this total.
            /// </summary>
            internal void gao(ATADJAT3BInvoices x) => x.AdjAmount = x.TaxableValue + x.CGSTAmount + x.SGSTAmount + x.IGSTAmount + x.Cess;
            /// <summary>
            /// Same number-and-type key as gac. gaq sums AdjAmount instead of NetAmount and sets
            /// nothing else.
            /// </summary>
            internal aa<string, int> gap(ATADJAT3BInvoices y) => new aa<string, int>(y.VoucherNo, y.VType);
            internal ATADJAT3BInvoices gaq(IGrouping<aa<string, int>, ATADJAT3BInvoices> y) => new ATADJAT3BInvoices
            {
                VoucherNo = y.Key.VoucherNo,
                VType = y.Key.VType,
                AdjAmount = y.Sum(z => z.AdjAmount)
            };

            /// <summary>
            /// Wider key matching gaf, but with AdjAmount in place of NetAmount.
            /// </summary>
            internal af<int, string, string, string, double, string, string, string> gas(ATADJAT3BInvoices x) => new af<int, string, string, string, double, string, string, string>(x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.AdjAmount, x.CustomerVendor, x.NatureofDocument, x.GSTIN);
            /// <summary>
            /// Mirrors gag: key fields are copied, taxes and Cess are summed, NatureofDocument
            /// moves into BusinessType, and Action and Filing come from the first row.
            /// </summary>
            internal ATADJAT3BInvoices gat(IGrouping<af<int, string, string, string, double, string, string, string>, ATADJAT3BInvoices> y) => new ATADJAT3BInvoices
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                VoucherNo = y.Key.VoucherNo,
                VoucherDate = y.Key.VoucherDate,
                CustomerVendor = y.Key.CustomerVendor,
                AdjAmount = y.Key.AdjAmount,
                TaxableValue = y.Sum(z => z.TaxableValue),
                CGSTAmount = y.Sum(z => z.CGSTAmount),
                SGSTAmount = y.Sum(z => z.SGSTAmount),
                IGSTAmount = y.Sum(z => z.IGSTAmount),
                Cess = y.Sum(z => z.Cess),
                BusinessType = y.Key.NatureofDocument,
                GSTIN = y.Key.GSTIN,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Like gam, but InvValue comes from AdjAmount, so the report value is whatever gao or
            /// gat left in that field.
            /// </summary>
            internal GSTR2Report gaz(ATADJAT3BInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.VoucherNo,
                InvDate = x.VoucherDate,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.AdjAmount),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGSTAmount),
                SGST = Convert.ToDecimal(x.SGSTAmount),
                IGST = Convert.ToDecimal(x.IGSTAmount),
                Cess = Convert.ToDecimal(x.Cess),
                BusinessType = x.BusinessType,
                GSTIN = x.GSTIN,
                Action = x.Action,
                Filing = x.Filing
            };
            /// <summary>
            /// Self invoices keyed by invoice number and voucher type. gbb keeps those two fields
            /// and sums InvValue over all rows, leaving other fields unset.
            /// </summary>
            internal ag<string, int> gba(SelfInvoices y) => new ag<string, int>(y.InvNo, y.VType);
            internal SelfInvoices gbb(IGrouping<ag<string, int>, SelfInvoices> y) => new SelfInvoices
            {
                InvNo = y.Key.InvNo,
                VType = y.Key.VType,
                InvValue = y.Sum(z => z.InvValue),
            };
            /// <summary>
            /// Wider self-invoice key with InvValue, BusinessType and CustomerVendor. No GSTIN,
            /// Document or Rate is in it.
            /// </summary>
            internal ah<int, string, string, string, double, string, string> gbd(SelfInvoices x) => new ah<int, string, string, string, double, string, string>(x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.BusinessType, x.CustomerVendor);
            /// <summary>
            /// Produces a report row directly rather than through a separate mapper. TaxableValue
            /// and the three taxes are summed as doubles and converted to decimal afterwards, so
            /// the Convert.ToDecimal overflow rule applies to the totals. Cess, GSTIN and Document
            /// are not assigned and keep whatever a new GSTR2Report holds. Action and Filing come
            /// from the group's first row.
            /// </summary>
            internal GSTR2Report gbe(IGrouping<ah<int, string, string, string, double, string, string>, SelfInvoices> y) => new GSTR2Report
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                CustomerVendor = y.Key.CustomerVendor,
                InvValue = Convert.ToDecimal(y.Key.InvValue),
                TaxableValue = Convert.ToDecimal(y.Sum(z => z.TaxableValue)),
                CGST = Convert.ToDecimal(y.Sum(z => z.CGSTAmount)),
                SGST = Convert.ToDecimal(y.Sum(z => z.SGSTAmount)),
                IGST = Convert.ToDecimal(y.Sum(z => z.IGSTAmount)),
                BusinessType = y.Key.BusinessType,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Returns a new report row and leaves the argument untouched. Cess is forced to 0
            /// while InvValue is copied as is, so InvValue can still include the earlier Cess.
            /// GSTIN, BillNo, BillDate, Document, Rate and TypeofPurchase are not copied.
            /// </summary>
            internal GSTR2Report gbj(GSTR2Report x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                CustomerVendor = x.CustomerVendor,
                InvValue = x.InvValue,
                TaxableValue = x.TaxableValue,
                CGST = x.CGST,
                SGST = x.SGST,
                IGST = x.IGST,
                Cess = 0,
                BusinessType = x.BusinessType,
                Action = x.Action,
                Filing = x.Filing
            };

            /// <summary>
            /// Groups report rows by invoice and bill identity plus the decimal InvValue and
            /// BusinessType. Document is not in the key, so rows whose other key fields match share
            /// a group even if their Document differs.
            /// </summary>
            internal v<int, string, string, string, string, string, decimal, string, string, string> gbk(GSTR2Report x) => new v<int, string, string, string, string, string, decimal, string, string, string>(x.VType, x.VName, x.InvNo, x.BillNo, x.BillDate, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType);
            /// <summary>
            /// Builds a double-based invoice from the group. Each decimal amount is converted to
            /// double per row before summing, and InvValue comes once from the key.
            /// Decimal-to-double conversion can lose digits beyond double precision.
            /// TypeofPurchase, Action and Filing come from the first row; Rate and Document are not
            /// set.
            /// </summary>
            internal B2BIMPRCMInvoices gbl(IGrouping<v<int, string, string, string, string, string, decimal, string, string, string>, GSTR2Report> y) => new B2BIMPRCMInvoices
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                BillNo = y.Key.BillNo,
                BillDate = y.Key.BillDate,
                GSTIN = y.Key.GSTIN,
                CustomerVendor = y.Key.CustomerVendor,
                InvValue = Convert.ToDouble(y.Key.InvValue),
                TaxableValue = y.Sum(z => Convert.ToDouble(z.TaxableValue)),
                CGST = y.Sum(z => Convert.ToDouble(z.CGST)),
                SGST = y.Sum(z => Convert.ToDouble(z.SGST)),
                IGST = y.Sum(z => Convert.ToDouble(z.IGST)),
                Cess = y.Sum(z => Convert.ToDouble(z.Cess)),
                BusinessType = y.Key.BusinessType,
                TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Converts back to decimal. Convert.ToDecimal(double) keeps at most 15 significant
            /// digits, so a decimal that went through gbl may not come back identical, and NaN,
            /// infinity or out-of-range values throw.
            /// </summary>
            internal GSTR2Report gbr(B2BIMPRCMInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                BillNo = x.BillNo,
                BillDate = x.BillDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.InvValue),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGST),
                SGST = Convert.ToDecimal(x.SGST),
                IGST = Convert.ToDecimal(x.IGST),
                Cess = Convert.ToDecimal(x.Cess),
                BusinessType = x.BusinessType,
                TypeofPurchase = x.TypeofPurchase,
                Action = x.Action,
                Filing = x.Filing
            };

            /// <summary>
            /// Keeps only rows whose Document is exactly "B2B", compared ordinally and
            /// case-sensitively; null gives false. gbt, gcc and gcd apply the identical test.
            /// </summary>
            internal bool gbs(GSTR2Report x) => x.Document == "B2B";
            internal bool gbt(GSTR2Report x) => x.Document == "B2B";
            /// <summary>
            /// Same key fields, in the same order, as gbk.
            /// </summary>
            internal v<int, string, string, string, string, string, decimal, string, string, string> gbu(GSTR2Report x) => new v<int, string, string, string, string, string, decimal, string, string, string>(x.VType, x.VName, x.InvNo, x.BillNo, x.BillDate, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType);
            /// <summary>
            /// Same result as gbl: per-row decimal-to-double conversion, summed taxes and Cess, and
            /// TypeofPurchase, Action and Filing from the first row.
            /// </summary>
            internal B2BIMPRCMInvoices gbv(IGrouping<v<int, string, string, string, string, string, decimal, string, string, string>, GSTR2Report> y) => new B2BIMPRCMInvoices
            {
                VType = y.Key.VType,
                VName = y.Key.VName,
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                BillNo = y.Key.BillNo,
                BillDate = y.Key.BillDate,
                GSTIN = y.Key.GSTIN,
                CustomerVendor = y.Key.CustomerVendor,
                InvValue = Convert.ToDouble(y.Key.InvValue),
                TaxableValue = y.Sum(z => Convert.ToDouble(z.TaxableValue)),
                CGST = y.Sum(z => Convert.ToDouble(z.CGST)),
                SGST = y.Sum(z => Convert.ToDouble(z.SGST)),
                IGST = y.Sum(z => Convert.ToDouble(z.IGST)),
                Cess = y.Sum(z => Convert.ToDouble(z.Cess)),
                BusinessType = y.Key.BusinessType,
                TypeofPurchase = y.FirstOrDefault().TypeofPurchase,
                Action = y.FirstOrDefault().Action,
                Filing = y.FirstOrDefault().Filing
            };
            /// <summary>
            /// Same mapping as gbr, from double back to decimal, with the same precision and
            /// overflow behaviour.
            /// </summary>
            internal GSTR2Report gcb(B2BIMPRCMInvoices x) => new GSTR2Report
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                BillNo = x.BillNo,
                BillDate = x.BillDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                InvValue = Convert.ToDecimal(x.InvValue),
                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                CGST = Convert.ToDecimal(x.CGST),
                SGST = Convert.ToDecimal(x.SGST),
                IGST = Convert.ToDecimal(x.IGST),
                Cess = Convert.ToDecimal(x.Cess),
                BusinessType = x.BusinessType,
                TypeofPurchase = x.TypeofPurchase,
                Action = x.Action,
                Filing = x.Filing
            }; 
            internal bool gcc(GSTR2Report x) => x.Document == "B2B";
            internal bool gcd(GSTR2Report x) => x.Document == "B2B";
        }
    }
}

/*
 * Turns GSTR-4 advance-tax rows and credit/debit note rows into Excel export rows and JSON rows,
 * working as key selectors, predicates and projections over LINQ groups. Advance-tax rows are
 * grouped by place of supply, rate and supply type, and their amounts are summed per group. Note
 * rows are first filtered by Document, BusinessType, PurType and iStatus. SetSupplyDetails fills
 * SupplyType, ReverseCharge and the values, and those fields feed the grouping keys, so it has to
 * run before the grouping. Excel rows come out with Action "Add", JSON rows with flag "A", and the
 * Trim methods then cut JSON fields down to short codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Transactions.UI;
using DataSet = System.Data.DataSet;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR4;
using TelsaRix.Schema.Models;
using Focus.GSTN.API;
using DradeVel.Help;
using System.Xml.Serialization;

namespace DradeVel.UI
{
	public partial class wndGSTR4ExcelCSVJSON : FPopupWindow
	{
        private sealed partial class InvoiceSelectors
        {
            /// <summary>
            /// Builds one JSON advance-tax row per place, rate and supply-type group. The key
            /// supplies pos, sply_ty and rt, and each amount is the group's sum, with TaxableValue
            /// going into ad_amt. For example, two rows with taxable values of 1000 and 500 under
            /// the same key give ad_amt 1500.
            /// </summary>
            internal ATG4Js ToATG4Js(IGrouping<PlaceRateSupplyKey<string, double, string>, ATInvoices> y) => new ATG4Js
            {
                flag = "A",
                pos = y.Key.PlaceofSupply,
                sply_ty = y.Key.SupplyType,
                rt = y.Key.Rate,
                ad_amt = Enumerable.Sum(y, z => z.TaxableValue),
                camt = Enumerable.Sum(y, z => z.CGSTAmount),
                samt = Enumerable.Sum(y, z => z.SGSTAmount),
                iamt = Enumerable.Sum(y, z => z.IGSTAmount),
                csamt = Enumerable.Sum(y, z => z.Cess),
            };

            /// <summary>
            /// These selectors each return one field of the JSON row so callers can key on it; the
            /// string fields go through PadNumbers first.
            /// </summary>
            internal string ATPlaceOfSupplyKey(ATG4Js x) => PadNumbers(x.pos);

            internal string ATSupplyTypeKey(ATG4Js x) => PadNumbers(x.sply_ty);

            internal double ATRateKey(ATG4Js x) => x.rt;

            /// <summary>
            /// Trims pos and cuts it to its first two characters, so " 27-Maharashtra" becomes
            /// "27". Trims sply_ty and cuts it to five upper-cased characters, so "Inter State"
            /// becomes "INTER". A value already within the length is left exactly as it was:
            /// untrimmed, in its original case. Null or blank fields are skipped.
            /// </summary>
            internal void TrimATFields(ATG4Js x)
            {
                if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                {
                    x.pos = x.pos.Trim().Remove(2);
                }
                if (!string.IsNullOrWhiteSpace(x.sply_ty) && x.sply_ty.Trim().Length > 5)
                {
                    x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
                }
            }

            /// <summary>
            /// Copies an adjustment row into an ATInvoices record, with InvNo going to VoucherNo.
            /// PlaceofSupply and SupplyType are not copied, so the result carries neither.
            /// </summary>
            internal ATInvoices ToATInvoice(ATADJInvoices x) => new ATInvoices
            {
                VType = x.VType,
                VoucherNo = x.InvNo,
                Rate = x.Rate,
                TaxableValue = x.TaxableValue,
                CGSTAmount = x.CGSTAmount,
                SGSTAmount = x.SGSTAmount,
                IGSTAmount = x.IGSTAmount,
                Cess = x.Cess,
            };

            /// <summary>
            /// The intra-state rate is the CGST rate plus the SGST rate, so 9 + 9 gives 18. The
            /// inter-state rate in the next selector is the IGST rate alone.
            /// </summary>
            internal double ATADJIntraRate(ATADJInvoices x) => x.CGSTRate + x.SGSTRate;

            internal double ATADJInterRate(ATADJInvoices x) => x.IGSTRate;

            /// <summary>
            /// Only an iStatus of exactly 1 counts as active; 0 or any other value does not.
            /// </summary>
            internal bool ATADJIsActive(ATADJInvoices x) => x.iStatus == 1;

            /// <summary>
            /// Exact, case-sensitive match on the nature-of-document text.
            /// </summary>
            internal bool IsAdvanceTax(ATADJInvoices x) => x.NatureofDocument == "Advance Tax";

            /// <summary>
            /// Keys on place of supply, rate and supply type; ATADJJsonGroupKey builds the
            /// identical key for the JSON path.
            /// </summary>
            internal PlaceRateSupplyKey<string, double, string> ATADJGroupKey(ATADJInvoices x) => new PlaceRateSupplyKey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);

            /// <summary>
            /// Collapses a group into one row that holds the three key fields plus the summed
            /// TaxableValue and Cess. The GST amounts, voucher type and number keep their defaults.
            /// The key's Rate is already a double, so the conversion leaves it unchanged.
            /// </summary>
            internal ATADJInvoices SumATADJGroup(IGrouping<PlaceRateSupplyKey<string, double, string>, ATADJInvoices> y) => new ATADJInvoices
            {
                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                SupplyType = y.Key.SupplyType.ToString(),
                Rate = Convert.ToDouble(y.Key.Rate),
                TaxableValue = Enumerable.Sum(y, z => z.TaxableValue),
                Cess = Enumerable.Sum(y, z => z.Cess)
            };

            /// <summary>
            /// Projects an adjustment row field for field onto an Excel row, with Action set to
            /// "Add".
            /// </summary>
            internal DradeVel.DataStructs.ExcelGSTR4ATADJInvoices ToExcelATADJ(ATADJInvoices x) => new ExcelGSTR4ATADJInvoices
            {
                PlaceofSupply = x.PlaceofSupply,
                SupplyType = x.SupplyType,
                Rate = x.Rate,
                TaxableValue = x.TaxableValue,
                Cess = x.Cess,
                Action = "Add",
            };

            /// <summary>
            /// Key selectors for the Excel adjustment rows; the string fields go through
            /// PadNumbers.
            /// </summary>
            internal string ExcelATADJPlaceOfSupplyKey(ExcelGSTR4ATADJInvoices x) => PadNumbers(x.PlaceofSupply);

            internal string ExcelATADJSupplyTypeKey(ExcelGSTR4ATADJInvoices x) => PadNumbers(x.SupplyType);

            internal double ExcelATADJRateKey(ExcelGSTR4ATADJInvoices x) => x.Rate;

            internal PlaceRateSupplyKey<string, double, string> ATADJJsonGroupKey(ATADJInvoices x) => new PlaceRateSupplyKey<string, double, string>(x.PlaceofSupply, x.Rate, x.SupplyType);

            /// <summary>
            /// Same projection as ToATG4Js, but over adjustment rows, so the adjustment JSON rows
            /// carry the same group sums and flag "A".
            /// </summary>
            internal ATADJG4Js ToATADJG4Js(IGrouping<PlaceRateSupplyKey<string, double, string>, ATADJInvoices> y) => new ATADJG4Js
            {
                flag = "A",
                pos = y.Key.PlaceofSupply,
                sply_ty = y.Key.SupplyType,
                rt = y.Key.Rate,
                ad_amt = Enumerable.Sum(y, z => z.TaxableValue),
                camt = Enumerable.Sum(y, z => z.CGSTAmount),
                samt = Enumerable.Sum(y, z => z.SGSTAmount),
                iamt = Enumerable.Sum(y, z => z.IGSTAmount),
                csamt = Enumerable.Sum(y, z => z.Cess)
            };

            internal string ATADJPlaceOfSupplyKey(ATADJG4Js x) => PadNumbers(x.pos);

            internal string ATADJSupplyTypeKey(ATADJG4Js x) => PadNumbers(x.sply_ty);

            internal double ATADJRateKey(ATADJG4Js x) => x.rt;

            /// <summary>
            /// Applies the same rules as TrimATFields: pos is cut to two characters and sply_ty to
            /// five upper-case characters, only when they are longer than that after trimming.
            /// </summary>
            internal void TrimATADJFields(ATADJG4Js x) { 
                if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                {
                    x.pos = x.pos.Trim().Remove(2);
                }
                if (!string.IsNullOrWhiteSpace(x.sply_ty) && x.sply_ty.Trim().Length > 5)
                {
                    x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
                }
            }

            /// <summary>
            /// Exact text comparison; only the two sales note documents are excluded.
            /// </summary>
            internal bool IsNotSalesNote(CDNRCDNURInvoices x) => x.Document != "CN-Sales" && x.Document != "DN-Sales";

            internal int RefAdjVTypeKey(CDNRCDNURInvoices x) => x.RefAdjVType;

            /// <summary>
            /// Rows with a null or empty product name are both excluded.
            /// </summary>
            internal bool HasProduct(CDNRCDNURInvoices x) => !string.IsNullOrEmpty(x.Product);

            /// <summary>
            /// Copies a note's product details for product validation; ProdType is carried into
            /// IsServc.
            /// </summary>
            internal DradeVel.DataStructs.ValidateProduct ToValidateProduct(CDNRCDNURInvoices x) => new ValidateProduct
            {
                Name = x.Product,
                HSN = x.HSN,
                Units = x.Units,
                FUnits = x.FUnits,
                ProductCode = x.ProductCode,
                ProdCategory = x.ProdCategory,
                IsServc = x.ProdType
            };

            /// <summary>
            /// True only for a purchase or sales credit or debit note whose PreGST is exactly "No";
            /// "no" or a blank value fails the test.
            /// </summary>
            internal bool IsPostGSTNote(CDNRCDNURInvoices x) => (x.Document == "CN-Purchase" || x.Document == "DN-Purchase" || x.Document == "CN-Sales" || x.Document == "DN-Sales") && x.PreGST == "No";

            internal bool IsPreGSTOrOther(CDNRCDNURInvoices x) => x.Document != "CN-Purchase" || x.Document != "DN-Purchase" || x.Document == "CN-Sales" || x.Document == "DN-Sales" || x.PreGST == "Yes";

            /// <summary>
            /// Groups notes by reference voucher type and number; ToRefAdjNote then turns each
            /// group into a row holding only those two fields, giving one row per distinct
            /// reference. The "2" and "3" variants below build the same key and the same row.
            /// </summary>
            internal RefAdjKey<int, string> RefAdjGroupKey(CDNRCDNURInvoices y) => new RefAdjKey<int, string>(y.RefAdjVType, y.RefAdjNo);

            internal CDNRCDNURInvoices ToRefAdjNote(IGrouping<RefAdjKey<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                RefAdjVType = y.Key.RefAdjVType,
                RefAdjNo = y.Key.RefAdjNo,
            };

            internal RefAdjKey<int, string> RefAdjGroupKey2(CDNRCDNURInvoices y) => new RefAdjKey<int, string>(y.RefAdjVType, y.RefAdjNo);

            internal CDNRCDNURInvoices ToRefAdjNote2(IGrouping<RefAdjKey<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                RefAdjVType = y.Key.RefAdjVType,
                RefAdjNo = y.Key.RefAdjNo,
            };

            internal RefAdjKey<int, string> RefAdjGroupKey3(CDNRCDNURInvoices y) => new RefAdjKey<int, string>(y.RefAdjVType, y.RefAdjNo);

            internal CDNRCDNURInvoices ToRefAdjNote3(IGrouping<RefAdjKey<int, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                RefAdjVType = y.Key.RefAdjVType,
                RefAdjNo = y.Key.RefAdjNo,
            };

            /// <summary>
            /// Acts only when PreGST is exactly "Yes"; any other row is left untouched. For a
            /// non-B2B party, a filled GSTIN sets ValidGSTIN to 0 and an empty one sets it to 1.
            /// For B2B the mapping is reversed. State and iState are then replaced by CVState and
            /// CViState.
            /// </summary>
            internal void SetPreGSTState(CDNRCDNURInvoices x) {
                if (x.PreGST == "Yes")
                {
                    if (x.BusinessType != "B2B")
                    {
                        if (!string.IsNullOrEmpty(x.GSTIN))
                        {
                            x.ValidGSTIN = 0;
                        }
                        else
                        {
                            x.ValidGSTIN = 1;
                        }
                    }
                    else if (x.BusinessType == "B2B")
                    {
                        if (string.IsNullOrEmpty(x.GSTIN))
                        {
                            x.ValidGSTIN = 0;
                        }
                        else
                        {
                            x.ValidGSTIN = 1;
                        }
                    }
                    x.State = x.CVState;
                    x.iState = x.CViState;
                }
            }

            /// <summary>
            /// A B2B row counts as registered only when PurType is not 1. A B2B row with PurType 1
            /// falls into IsUnregisteredOrImport instead, so the two predicates split B2B rows on
            /// PurType.
            /// </summary>
            internal bool IsRegisteredB2B(CDNRCDNURInvoices x) => x.BusinessType == "B2B" && x.PurType != 1;

            internal bool IsUnregisteredOrImport(CDNRCDNURInvoices x) => x.BusinessType == "IMP" || x.BusinessType == "B2C" || (x.BusinessType == "B2B" && x.PurType == 1);

            /// <summary>
            /// Value and tax selectors: the intra-state tax is CGST plus SGST, and the inter-state
            /// tax is IGST alone.
            /// </summary>
            internal double CDNRInvValue(CDNRCDNURInvoices x) => x.InvValue;

            internal double CDNRIntraTax(CDNRCDNURInvoices x) => x.CGST + x.SGST;

            internal double CDNRInterTax(CDNRCDNURInvoices x) => x.IGST;

            internal bool CDNRIsActive(CDNRCDNURInvoices x) => x.iStatus == 1;

            /// <summary>
            /// Copies the voucher identity and status into a VoucherDocs row, with InvNo going to
            /// VoucherNo.
            /// </summary>
            internal DradeVel.DataStructs.VoucherDocs ToVoucherDocs(CDNRCDNURInvoices x) => new VoucherDocs
            {
                VoucherType = x.VType,
                VoucherNo = x.InvNo,
                NatureofDocument = x.NatureofDocument,
                NumericPrefix = x.NumericPrefix,
                iStatus = x.iStatus,
            };

            internal bool IsSalesNote(CDNRCDNURInvoices x) => x.Document == "CN-Sales" || x.Document == "DN-Sales";

            /// <summary>
            /// Sets ReverseCharge from ProdCategory, and sets SupplyType by comparing the numeric
            /// place of supply with the numeric state: equal means intra-state. When TaxableValue
            /// and Rate are both zero, the row is treated as untaxed: for example, InvValue 500 and
            /// Cess 0 make both values 500. Otherwise InvValue is rebuilt from its parts, so 1000 +
            /// 90 + 90 + 0 + 0 gives 1180. Grouping keys read SupplyType and ReverseCharge, so this
            /// has to run before them.
            /// </summary>
            internal void SetSupplyDetails(CDNRCDNURInvoices x)
            {
                if (x.ProdCategory == "Reverse Charge")
                {
                    x.ReverseCharge = "Yes";
                }
                else
                {
                    x.ReverseCharge = "No";
                }
                if (x.iPlaceofSupply == x.iState)
                {
                    x.SupplyType = "Intra State";
                }
                else
                {
                    x.SupplyType = "Inter State";
                }
                if (x.TaxableValue == 0 && x.Rate == 0)
                {
                    double taxableValue = x.InvValue + x.Cess;
                    x.InvValue = taxableValue;
                    x.TaxableValue = taxableValue;
                }
                else
                {
                    x.InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess;
                }
            }

            /// <summary>
            /// Groups lines by invoice number, voucher type and round-off, so lines of one invoice
            /// with different RoundOff values land in separate groups.
            /// </summary>
            internal InvoiceRoundOffKey<string, int, double> RoundOffGroupKey(CDNRCDNURInvoices y) => new InvoiceRoundOffKey<string, int, double>(y.InvNo, y.VType, y.RoundOff);

            /// <summary>
            /// The invoice total is the sum of the line values plus the group's round-off, added
            /// once. For example, lines of 590 and 590.40 with round-off -0.40 give 1180.
            /// </summary>
            internal CDNRCDNURInvoices SumRoundOffGroup(IGrouping<InvoiceRoundOffKey<string, int, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                InvNo = y.Key.InvNo,
                VType = y.Key.VType,
                InvValue = Enumerable.Sum(y, z => z.InvValue) + Convert.ToDouble(y.Key.RoundOff),
            };

            /// <summary>
            /// A fourteen-field key that includes InvValue, so lines merge only when every one of
            /// these fields matches, value included.
            /// </summary>
            internal NoteLineKey<string, int, double, string, string, string, string, double, string, string, string, string, string, string> LineGroupKey(CDNRCDNURInvoices x) => new NoteLineKey<string, int, double, string, string, string, string, double, string, string, string, string, string, string>(x.InvNo, x.VType, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.SupplyType, x.ReverseCharge);

            /// <summary>
            /// Keeps the key fields, InvValue among them, taken from the key rather than summed,
            /// and sums the taxable value, the three GST amounts and cess. For example, two 18%
            /// lines of 500 each give TaxableValue 1000.
            /// </summary>
            internal CDNRCDNURInvoices SumLineGroup(IGrouping<NoteLineKey<string, int, double, string, string, string, string, double, string, string, string, string, string, string>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                VType = y.Key.VType,
                GSTIN = y.Key.GSTIN,
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                AdjInvNo = y.Key.AdjInvNo,
                AdjInvDate = y.Key.AdjInvDate,
                PreGST = y.Key.PreGST,
                DocType = y.Key.DocType,
                ReasonIssueNote = y.Key.ReasonIssueNote,
                SupplyType = y.Key.SupplyType,
                ReverseCharge = y.Key.ReverseCharge,
                InvValue = y.Key.InvValue,
                PlaceofSupply = y.Key.PlaceofSupply,
                Rate = Convert.ToDouble(y.Key.Rate),
                TaxableValue = Enumerable.Sum(y, z => z.TaxableValue),
                CGST = Enumerable.Sum(y, z => z.CGST),
                SGST = Enumerable.Sum(y, z => z.SGST),
                IGST = Enumerable.Sum(y, z => z.IGST),
                Cess = Enumerable.Sum(y, z => z.Cess)
            };

            /// <summary>
            /// A twelve-field key with no voucher type, so notes of different voucher types that
            /// share these fields are merged.
            /// </summary>
            internal NoteKey<string, string, string, string, string, string, string, string, string, string, double, double> ExcelNoteGroupKey(CDNRCDNURInvoices x) => new NoteKey<string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue);

            /// <summary>
            /// PreGST and ReasonIssueNote take part in the key but are not copied to the Excel row;
            /// only TaxableValue and Cess are summed.
            /// </summary>
            internal ExcelGSTR4CDNRInvoices ToExcelCDNR(IGrouping<NoteKey<string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y) => new ExcelGSTR4CDNRInvoices
            {
                GSTIN = y.Key.GSTIN.ToString(),
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                AdjInvNo = y.Key.AdjInvNo,
                AdjInvDate = y.Key.AdjInvDate,
                DocType = y.Key.DocType,
                SupplyType = y.Key.SupplyType,
                ReverseCharge = y.Key.ReverseCharge,
                InvValue = y.Key.InvValue,
                Rate = y.Key.Rate,
                TaxableValue = Enumerable.Sum(y, z => z.TaxableValue),
                Cess = Enumerable.Sum(y, z => z.Cess),
            };

            /// <summary>
            /// Copies every field of an Excel note row and sets Action to "Add" on the copy.
            /// </summary>
            internal ExcelGSTR4CDNRInvoices CopyExcelCDNR(ExcelGSTR4CDNRInvoices x) => new ExcelGSTR4CDNRInvoices
            {
                GSTIN = x.GSTIN,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                AdjInvNo = x.AdjInvNo,
                AdjInvDate = x.AdjInvDate,
                DocType = x.DocType,
                SupplyType = x.SupplyType,
                ReverseCharge = x.ReverseCharge,
                InvValue = x.InvValue,
                Rate = x.Rate,
                TaxableValue = x.TaxableValue,
                Cess = x.Cess,
                Action = "Add",
            };

            /// <summary>
            /// Key selectors on note date and number, passed through PadNumbers.
            /// </summary>
            internal string ExcelCDNRDateKey(ExcelGSTR4CDNRInvoices x) => PadNumbers(x.InvDate);

            internal string ExcelCDNRNumberKey(ExcelGSTR4CDNRInvoices x) => PadNumbers(x.InvNo);

            /// <summary>
            /// Rounds InvValue to the nearest whole number and shifts TaxableValue by the same
            /// amount, so the gap between the two does not change. A fraction of exactly .50 gives
            /// a difference of 50 and rounds up.
            /// </summary>
            internal void RoundExcelCDNRValue(ExcelGSTR4CDNRInvoices x)
            {
                if (x.InvValue.ToString().IndexOf(".") > -1)
                {
                    // Convert.ToInt32 rounds rather than truncates, but any value with a fraction
                    // still differs from it, so this test skips only whole values.
                    if (!((x.InvValue - Convert.ToInt32(x.InvValue)) == 0))
                    {
                        // The fraction after the point in hundredths; the check above still
                        // depends on the current culture writing "." as the separator.
                        var mystr = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                        var difference = (100 - mystr);
                        // 100.75 gives mystr 75 and difference 25, so
                        // 0.25 is added to reach 101.00. 100.25 gives difference 75, so 0.25 is
                        // taken off below to reach 100.00.
                        if (difference <= 50)
                        {
                            // Rounding up: the remaining hundredths are added to both fields.
                            x.TaxableValue = x.TaxableValue + (Convert.ToDouble(difference) / 100);
                            x.InvValue = x.InvValue + (Convert.ToDouble(difference) / 100);
                        }
                        else
                        {
                            // Rounding down: the fraction itself is taken off both fields.
                            x.TaxableValue = x.TaxableValue - (Convert.ToDouble(mystr) / 100);
                            x.InvValue = x.InvValue - (Convert.ToDouble(mystr) / 100);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same twelve fields as ExcelNoteGroupKey. SumNoteGroup, unlike ToExcelCDNR,
            /// also keeps PreGST and ReasonIssueNote and sums all three GST amounts, which gives a
            /// full note row for JSON.
            /// </summary>
            internal NoteKey<string, string, string, string, string, string, string, string, string, string, double, double> NoteGroupKey(CDNRCDNURInvoices x) => new NoteKey<string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue);

            internal CDNRCDNURInvoices SumNoteGroup(IGrouping<NoteKey<string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y) => new CDNRCDNURInvoices
            {
                GSTIN = y.Key.GSTIN.ToString(),
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                AdjInvNo = y.Key.AdjInvNo,
                AdjInvDate = y.Key.AdjInvDate,
                PreGST = y.Key.PreGST,
                DocType = y.Key.DocType,
                ReasonIssueNote = y.Key.ReasonIssueNote.ToString(),
                SupplyType = y.Key.SupplyType,
                ReverseCharge = y.Key.ReverseCharge,
                InvValue = y.Key.InvValue,
                Rate = y.Key.Rate,
                TaxableValue = Enumerable.Sum(y, z => z.TaxableValue),
                CGST = Enumerable.Sum(y, z => z.CGST),
                SGST = Enumerable.Sum(y, z => z.SGST),
                IGST = Enumerable.Sum(y, z => z.IGST),
                Cess = Enumerable.Sum(y, z => z.Cess)
            };

            /// <summary>
            /// Maps a note onto the JSON field names one to one, with flag "A". Values are copied
            /// as they stand; TrimCDNRFields does the shortening afterwards.
            /// </summary>
            internal CDNRG4Js ToCDNRG4Js(CDNRCDNURInvoices x) => new CDNRG4Js
            {
                flag = "A",
                ctin = x.GSTIN,
                nt_num = x.InvNo,
                nt_dt = x.InvDate,
                sply_ty = x.SupplyType,
                val = x.InvValue,
                inum = x.AdjInvNo,
                idt = x.AdjInvDate,
                ntty = x.DocType,
                p_gst = x.PreGST,
                rt = x.Rate,
                txval = x.TaxableValue,
                camt = x.CGST,
                samt = x.SGST,
                iamt = x.IGST,
                csamt= x.Cess,
                rchrg = x.ReverseCharge,
            };

            /// <summary>
            /// Key selectors on note date, number, note type and counterparty GSTIN, each passed
            /// through PadNumbers.
            /// </summary>
            internal string CDNRDateKey(CDNRG4Js x) => PadNumbers(x.nt_dt);

            internal string CDNRNumberKey(CDNRG4Js x) => PadNumbers(x.nt_num);

            internal string CDNRNoteTypeKey(CDNRG4Js x) => PadNumbers(x.ntty);

            internal string CDNRGstinKey(CDNRG4Js x) => PadNumbers(x.ctin);

            /// <summary>
            /// ntty, p_gst and rchrg are trimmed and cut to their first character, so "Yes" becomes
            /// "Y" and "No" becomes "N". An exact "Intra State" becomes "INTRA", and any other
            /// non-blank supply type becomes "INTER". A second call on the same row would therefore
            /// turn "INTRA" into "INTER".
            /// </summary>
            internal void TrimCDNRFields(CDNRG4Js x)
            {
                if (!string.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
                {
                    x.ntty = x.ntty.Trim().Remove(1);
                }
                if (!string.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
                {
                    x.p_gst = x.p_gst.Trim().Remove(1);
                }
                if (!string.IsNullOrWhiteSpace(x.sply_ty))
                {
                    if (x.sply_ty == "Intra State")
                    {
                        x.sply_ty = "INTRA";
                    }
                    else
                    {
                        x.sply_ty = "INTER";
                    }
                }
                if (!string.IsNullOrWhiteSpace(x.rchrg) && x.rchrg.Trim().Length > 1)
                {
                    x.rchrg = x.rchrg.Trim().Remove(1);
                }
            }

            /// <summary>
            /// The unregistered-note selectors mirror the CDNR ones: the intra-state tax is CGST
            /// plus SGST, the inter-state tax is IGST, and only iStatus 1 is active.
            /// </summary>
            internal double CDNURInvValue(CDNRCDNURInvoices x) => x.InvValue;

            internal double CDNURIntraTax(CDNRCDNURInvoices x) => x.CGST + x.SGST;

            internal double CDNURInterTax(CDNRCDNURInvoices x) => x.IGST;

            internal bool CDNURIsActive(CDNRCDNURInvoices x) => x.iStatus == 1;

            /// <summary>
            /// Same copy as ToVoucherDocs, for unregistered notes.
            /// </summary>
            internal DradeVel.DataStructs.VoucherDocs ToCDNURVoucherDocs(CDNRCDNURInvoices x) => new VoucherDocs
            {
                VoucherType = x.VType,
                VoucherNo = x.InvNo,
                NatureofDocument = x.NatureofDocument,
                NumericPrefix = x.NumericPrefix,
                iStatus = x.iStatus,
            };

            internal bool IsSalesNoteCDNUR(CDNRCDNURInvoices x) => x.Document == "CN-Sales" || x.Document == "DN-Sales";

            /// <summary>
            /// Both tests are exact: the product type must be "Service" and the category "Normal".
            /// </summary>
            internal bool IsNormalService(CDNRCDNURInvoices x) => x.ProdType == "Service" && x.ProdCategory == "Normal";

            /// <summary>
            /// Uses the same condition as the B2B branch of IsUnregisteredOrImport.
            /// </summary>
            internal bool IsUnregisteredPurchase(CDNRCDNURInvoices x) => x.BusinessType == "B2B" && x.PurType == 1;

            internal bool CDNURRowIsActive(CDNRCDNURInvoices x) => x.iStatus == 1;

            /// <summary>
            /// Applies the same reverse-charge, supply-type and value rules as SetSupplyDetails to
            /// unregistered notes.
            /// </summary>
            internal void SetCDNURSupplyDetails(CDNRCDNURInvoices x)
            {
                if (x.ProdCategory == "Reverse Charge")
                {
                    x.ReverseCharge = "Yes";
                }
                else
                {
                    x.ReverseCharge = "No";
                }
                if (x.iPlaceofSupply == x.iState)
                {
                    x.SupplyType = "Intra State";
                }
                else
                {
                    x.SupplyType = "Inter State";
                }
                if (x.TaxableValue == 0 && x.Rate == 0)
                {
                    double taxableValue = x.InvValue + x.Cess;
                    x.InvValue = taxableValue;
                    x.TaxableValue = taxableValue;
                }
                else
                {
                    x.InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess;
                }
            }

            /// <summary>
            /// Builds the same invoice, voucher-type and round-off key as RoundOffGroupKey.
            /// </summary>
            internal InvoiceRoundOffKey<string, int, double> CDNURRoundOffGroupKey(CDNRCDNURInvoices y) => new InvoiceRoundOffKey<string, int, double>(y.InvNo, y.VType, y.RoundOff);
        }
    }
}

/*
 * Builds the credit and debit note sections of the return for one month and year and stores them
 * on the JSONREturn passed in. One procedure supplies rows for two kinds of note. Rows whose
 * Document is neither "CN-Sales" nor "DN-Sales" become immecdnrn: one entry per active row tied to
 * a referenced adjustment, each with per-rate item lists. "CN-Sales" and "DN-Sales" rows are
 * normalised, have their values recomputed and are grouped into cdnr and ExcelCDNR. Between the
 * two steps, pre-GST rows get their GSTIN validity and state rewritten, and the sales step relies
 * on that state. Exceptions go to getEror.GetError and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;
using ClosedXML.Excel;
using DradeVel.BL;
using Focus.Transactions.Web;
using Newtonsoft.Json;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// immecdnrn and DocDetailed stay unset when every row is a sales note. cdnr and ExcelCDNR
        /// stay unset when none is.
        /// </summary>
        public void gscdnr(int month, int year, JSONREturn jSONReturn)
        {
            try
            {
                // Each column is read by name, and Product is filled from the PONo column.
                var d1 = _database.Fill("spGSTGetCDNRCDNURParams", month, year, 1);
                List<CDNRCDNURInvoices> cdnr = (from DataRow x in d1.Rows
                                                select new CDNRCDNURInvoices
                                                {
                                                    iPlaceofSupply = Convert.ToInt32(x["iPlaceofSupply"]),
                                                    PlaceofSupply = Convert.ToString(x["PlaceofSupply"]),
                                                    VType = (int)x["VType"],
                                                    InvNo = Convert.ToString(x["InvNo"]),
                                                    InvDate = Convert.ToString(x["InvDate"]),
                                                    Product = Convert.ToString(x["PONo"]),
                                                    PreGST = Convert.ToString(x["PreGST"]),
                                                    ProdCategory = Convert.ToString(x["ProdCategory"]),
                                                    ProdType = Convert.ToString(x["ProdType"]),
                                                    HSN = Convert.ToString(x["HSN"]),
                                                    GSTIN = Convert.ToString(x["GSTIN"]),
                                                    InvValue = Convert.ToDouble(x["InvValue"]),
                                                    CGST = Convert.ToDouble(x["CGST"]),
                                                    SGST = Convert.ToDouble(x["SGST"]),
                                                    IGST = Convert.ToDouble(x["IGST"]),
                                                    CGSTRate = Convert.ToDouble(x["CGSTRate"]),
                                                    SGSTRate = Convert.ToDouble(x["SGSTRate"]),
                                                    IGSTRate = Convert.ToDouble(x["IGSTRate"]),
                                                    Units = Convert.ToString(x["Units"]),
                                                    FUnits = Convert.ToString(x["FUnits"]),
                                                    SupplyType = Convert.ToString(x["SupplyType"]),
                                                    TaxableValue = Convert.ToDouble(x["TaxableValue"]),
                                                    Rate = Convert.ToDouble(x["Rate"]),
                                                    ProductCode = Convert.ToString(x["ProductCode"]),
                                                    ReasonIssueNote = Convert.ToString(x["ReasonIssueNote"]),
                                                    Cess = Convert.ToDouble(x["Cess"]),
                                                    NatureofDocument = Convert.ToString(x["NatureofDocument"]),
                                                    ReverseCharge = Convert.ToString(x["ReverseCharge"]),
                                                    BusinessType = Convert.ToString(x["BusinessType"]),
                                                    AdjInvNo = Convert.ToString(x["AdjInvNo"]),
                                                    AdjInvDate = Convert.ToString(x["AdjInvDate"]),
                                                    DocType = Convert.ToString(x["DocType"]),
                                                    Document = Convert.ToString(x["Document"]),
                                                    PreGSTState = Convert.ToString(x["PreGSTState"]),
                                                    CVState = Convert.ToString(x["CVState"]),
                                                    CViState = Convert.ToInt32(x["CViState"]),
                                                    LocationName = Convert.ToString(x["LocationName"]),
                                                    LocationGSTIN = Convert.ToString(x["LocationGSTIN"]),
                                                    State = Convert.ToString(x["State"]),
                                                    iState = Convert.ToInt32(x["iState"]),
                                                    iStatus = Convert.ToInt32(x["iStatus"]),
                                                    ValidGSTIN = Convert.ToInt32(x["ValidGSTIN"]),
                                                    PINCode = Convert.ToString(x["PINCode"]),
                                                    GSTTin = Convert.ToString(x["GSTTin"]),
                                                    NumericPrefix = Convert.ToString(x["NumericPrefix"]),
                                                    RefAdjVType = Convert.ToInt32(x["RefAdjVType"]),
                                                    RefAdjNo = Convert.ToString(x["RefAdjNo"]),
                                                    RoundOff = Convert.ToDouble(x["RoundOff"]),
                                                }).ToList();
                // When every row is a sales note, this branch is skipped, including the voucher
                // lookup below.
                if (cdnr.Any(x => x.Document != "CN-Sales" && x.Document != "DN-Sales"))
                {
                    // This list takes every row whose nature is not "Advance Tax", sales notes
                    // included, so their iStatus can be set to 0 as well. The sales branch never
                    // reads iStatus.
                    List<SelectedData> ListCheckTransaction = cdnr.Where(x => x.NatureofDocument != "Advance Tax").Select(x => new SelectedData { VType = x.VType, InvNo = x.InvNo }).ToList();
                    if (ListCheckTransaction.Count > 0)
                    {
                        List<VoucherDocs> voucherDocs = GetVoucherTypeNames(ListCheckTransaction);
                        voucherDocs.ForEach(x =>
                        {
                            // A voucher whose looked-up document has iStatus 1 gets all its cdnr
                            // rows set to iStatus 0. This runs before immecdnrn is built, so that
                            // list leaves those rows out.
                            if (ListCheckTransaction.Any(y => y.VType == x.VoucherType && y.InvNo == x.VoucherNo && x.iStatus == 1))
                            {
                                var item = cdnr.Where(y => y.VType == x.VoucherType && y.InvNo == x.VoucherNo);
                                item.ToList().ForEach(y =>
                                {
                                    y.iStatus = 0;
                                });
                            }
                        });
                    }
                    // The grouping only lists distinct RefAdjVType and RefAdjNo pairs. The
                    // SelectMany then goes back to all of cdnr and emits one entry for each row
                    // with that pair and iStatus 1, including sales rows that carry the same pair.
                    // A note stored as three rows therefore yields three entries with the same
                    // nt_num, val and itms.
                    List<CDNRGR4InvJS> cdnrgr4j = (from y in cdnr.Where(x => x.Document != "CN-Sales" && x.Document != "DN-Sales")
                                                   group y by new { y.RefAdjVType, y.RefAdjNo } into y
                                                   select new CDNRCDNURInvoices
                                                   {
                                                       // In each entry, val sums InvValue over every row
                                                       // with the same InvNo and VType and adds RoundOff
                                                       // once per distinct RoundOff value; rows of 100 and
                                                       // 50 with RoundOff 0.4 give 150.4. itms has one
                                                       // element per rate. camt and samt count only rows
                                                       // with no IGST, and iamt counts only rows with
                                                       // neither CGST nor SGST, so a row carrying both
                                                       // kinds adds to none of them. Any PreGST other than
                                                       // exactly "Yes" gives "N". Any supply type other
                                                       // than "Intra State" gives "INTER".
                                                       RefAdjVType = y.Key.RefAdjVType,
                                                       RefAdjNo = y.Key.RefAdjNo,
                                                   }).ToList().SelectMany(z => cdnr.Where(m => m.RefAdjVType == z.RefAdjVType && m.RefAdjNo == z.RefAdjNo && m.iStatus == 1).Select(x => new CDNRGR4InvJS
                                                   {
                                                       nt_num = x.InvNo,
                                                       nt_dt = x.InvDate,
                                                       val = cdnr.Where(y => y.InvNo == x.InvNo && y.VType == x.VType).GroupBy(y => new { y.InvNo, y.VType, y.RoundOff }).Select(y => new CDNRCDNURInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType, InvValue = y.Sum(v => v.InvValue) + Convert.ToDouble(y.Key.RoundOff) }).Sum(v => v.InvValue),
                                                       p_gst = x.PreGST.Equals("Yes") ? "Y" : "N",
                                                       sply_ty = x.SupplyType == "Intra State" ? "INTRA" : "INTER",
                                                       rchrg = x.ReverseCharge == "Yes" ? "Y" : "N",
                                                       inum = x.AdjInvNo,
                                                       idt = x.AdjInvDate,
                                                       ntty = x.DocType,
                                                       rsn = x.ReasonIssueNote,
                                                       itms = cdnr.Where(y => y.InvNo == x.InvNo && y.VType == x.VType).GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.Rate }).Select(y => new CDNRGR4ItmS
                                                       {
                                                           camt = y.Where(c => c.IGST == 0).Sum(c => c.CGST),
                                                           csamt = y.Sum(c => c.Cess),
                                                           iamt = y.Where(c => c.CGST == 0 && c.SGST == 0).Sum(c => c.IGST),
                                                           rt = Convert.ToDouble(y.Key.Rate),
                                                           samt = y.Where(c => c.IGST == 0).Sum(c => c.SGST),
                                                           txval = y.Sum(c => c.TaxableValue)
                                                       }).ToList(),
                                                       ctin = PadNumbers(x.GSTIN)
                                                   })).ToList();
                    jSONReturn.immecdnrn = cdnrgr4j;
                    // Comes from its own procedure, so the iStatus changes above don't affect it.
                    List<ExcelGSTR4DocDetailedInvoices> DocDetailed = _database.Fill("spGSTR4DocDetailedCDNRCDNURReport", month, year).ToDataSet().ToList<ExcelGSTR4DocDetailedInvoices>();
                    jSONReturn.DocDetailed = DocDetailed;
                }
                // Runs after immecdnrn is built, so only the sales branch sees these changes. For
                // pre-GST rows, a non-B2B row counts as valid only when it has no GSTIN, and a B2B
                // row only when it has one. State and iState are then replaced by CVState and
                // CViState.
                cdnr.ToList().ForEach(x =>
                {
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
                });
                if (cdnr.Any(x => x.Document == "CN-Sales" || x.Document == "DN-Sales"))
                {
                    // These rows are edited in place below, then grouped twice: once for the JSON
                    // section and once for the Excel sheet.
                    List<CDNRCDNURInvoices> cdnr1 = cdnr.Where(x => x.Document == "CN-Sales" || x.Document == "DN-Sales").ToList();
                    cdnr1.ToList().ForEach(x =>
                    {
                        // Reverse charge depends only on the product category, replacing whatever
                        // the procedure returned.
                        if (x.ProdCategory == "Reverse Charge")
                        {
                            x.ReverseCharge = "Yes";
                        }
                        else
                        {
                            x.ReverseCharge = "No";
                        }
                        // For pre-GST rows, iState already holds CViState from the loop above, so
                        // that is the state compared here.
                        if (x.iPlaceofSupply == x.iState)
                        {
                            x.SupplyType = "Intra State";
                        }
                        else
                        {
                            x.SupplyType = "Inter State";
                        }
                        // A row with neither taxable value nor rate uses its invoice value plus
                        // cess as both figures: 200 with cess 5 gives 205 and 205. Otherwise the
                        // invoice value is rebuilt from its parts, replacing the procedure's
                        // figure: taxable 1000 with CGST 90 and SGST 90 gives 1180.
                        if (x.TaxableValue == 0 && x.Rate == 0)
                        {
                            var Value = x.InvValue + x.Cess;
                            x.InvValue = Value;
                            x.TaxableValue = Value;
                        }
                        else
                        {
                            x.InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess;
                        }
                    });
                    jSONReturn.cdnr = new List<CDNRGR4Js>();
                    // InvValue and Rate are part of the key, so rows of one note at 5% and 12%
                    // become two entries. Only rows that agree on every key field are summed.
                    jSONReturn.cdnr = cdnr1.GroupBy(x => new { x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue }).Select(y => new CDNRGR4Js
                    {
                        flag = "A",
                        ctin = y.Key.GSTIN,
                        nt_num = y.Key.InvNo,
                        nt_dt = y.Key.InvDate,
                        sply_ty = y.Key.SupplyType,
                        val = y.Key.InvValue,
                        inum = y.Key.AdjInvNo,
                        idt = y.Key.AdjInvDate,
                        ntty = y.Key.DocType,
                        p_gst = y.Key.PreGST,
                        rt = y.Key.Rate,
                        txval = y.Sum(z => z.TaxableValue),
                        camt = y.Sum(z => z.CGST),
                        samt = y.Sum(z => z.SGST),
                        iamt = y.Sum(z => z.IGST),
                        csamt = y.Sum(z => z.Cess),
                        rchrg = y.Key.ReverseCharge
                    }).ToList();
                    if (jSONReturn.cdnr.Count != 0)
                    {
                        jSONReturn.cdnr.ToList().ForEach(x =>
                        {
                            x.nt_dt = PadNumbers(x.nt_dt);
                            x.nt_num = PadNumbers(x.nt_num);
                            x.ntty = PadNumbers(x.ntty);
                            x.ctin = PadNumbers(x.ctin);
                            // ntty and p_gst keep only their first trimmed character, so "Yes"
                            // becomes "Y". rchrg was set to "Yes" or "No" above, so it ends as "Y"
                            // or "N".
                            if (!string.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
                            {
                                x.ntty = x.ntty.Trim().Remove(1);
                            }
                            if (!string.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
                            {
                                x.p_gst = x.p_gst.Trim().Remove(1);
                            }
                            // The loop above gave every row either "Intra State" or "Inter State",
                            // so this always yields INTRA or INTER.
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
                        });
                    }
                    // Uses the same grouping as cdnr, so each Excel row lines up with one JSON
                    // entry. Only taxable value and cess are summed, and GSTIN is not passed
                    // through PadNumbers.
                    List<ExcelGSTR4CDNRInvoices> ExcelCDNR = cdnr1.GroupBy(x => new { x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue }).Select(y => new ExcelGSTR4CDNRInvoices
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
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        Cess = y.Sum(z => z.Cess)
                    }).ToList();
                    ExcelCDNR.ForEach(x =>
                    {
                        // Rounds InvValue to a whole number and shifts TaxableValue by the same
                        // amount. The "." test depends on how the current culture formats the
                        // double. Convert.ToInt32 throws OverflowException for values outside the
                        // int range, which ends the method in the catch before ExcelCDNR is
                        // assigned.
                        if (x.InvValue.ToString().IndexOf(".") > -1)
                        {
                            if (x.InvValue - Convert.ToInt32(x.InvValue) != 0)
                            {
                                // dec is the fraction in hundredths. 1180.60 gives dec 60 and
                                // roundoff 40, which is at most 50, so both values rise by 0.40 to
                                // 1181. 1180.30 gives dec 30 and roundoff 70, so 0.30 is
                                // subtracted to reach 1180. A fraction of exactly .50 rounds up.
                                var dec = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
                                var roundoff = 100 - dec;
                                if (roundoff <= 50)
                                {
                                    x.TaxableValue = x.TaxableValue + (Convert.ToDouble(roundoff) / 100);
                                    x.InvValue = x.InvValue + (Convert.ToDouble(roundoff) / 100);
                                }
                                else
                                {
                                    x.TaxableValue = x.TaxableValue - (Convert.ToDouble(dec) / 100);
                                    x.InvValue = x.InvValue - (Convert.ToDouble(dec) / 100);
                                }
                            }
                        }
                        // Action is always "Add". InvDate and InvNo are padded after the rounding,
                        // which doesn't touch them.
                        x.Action = "Add";
                        x.InvDate = PadNumbers(x.InvDate);
                        x.InvNo = PadNumbers(x.InvNo);
                    });
                    jSONReturn.ExcelCDNR = ExcelCDNR;
                }
            }
            catch (Exception ex)
            {

                // The message is held only in a local. Sections assigned before the exception stay
                // on jSONReturn, and the caller gets no error signal.
                var eror = getEror.GetError(ex);
                string Message = eror.Message;
            }
        }
    }
}

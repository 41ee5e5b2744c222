/*
 * Turns the invoice rows of a GSTR1Report_V2 into per-section JSON and hands each result to
 * ParseJsonToTable with the section name, file name and financial year. Each section method works
 * the same way. It first cuts gst21.Invoices and gst21.invs down to rows whose AccountGroup starts
 * with comp_state, then picks and groups its own rows and maps them to the schema's Js classes.
 * Next it serializes them through a CustomContractResolver that keeps only whitelisted property
 * names for that section, and where the schema has a wrapper it rebuilds a TDLJSONObject.
 * PadNumbers supplies the sort keys, and ToDataTable is a separate reflection helper.
 */
using ClosedXML.Excel;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.GSTR1;
using Focus.Transactions.BL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using static DradeVel.BL.BLGSTAPI;
using static DradeVel.DataStructs.DSGSTAPI;
using static DradeVel.IXVEBEX.BLGSTAPIReport;
using FileIO = global::System.IO.File;
using System.Net.Security;
using System.ServiceModel;
using DSGSTAPI = Focus.Transactions.DataStructs.DSGSTAPI;
using static Focus.Transactions.DataStructs.DSGSTAPI;

namespace DradeVel.IXVEBEX
{
    public partial class BLGSTAPICalling
    {
        /// <summary>
        /// Builds the B2CS section from two sources. One is unregistered out-of-state B2C sales
        /// rows grouped into daily totals. The other is credit-note-linked rows with their taxable
        /// and tax amounts negated. Nothing is emitted when both are empty.
        /// </summary>
        private static void B2CSInvoices(GSTR1Report_V2 gst21, string comp_state, string itmGenJson, string fileName, int FinYear)
        {
            // Keeps rows whose AccountGroup text before the first '|' equals comp_state; for
            // example "27|Sales" stays when comp_state is "27". This reassigns the caller's lists,
            // so later section methods see them already filtered, and running the same filter
            // again leaves them unchanged.
            gst21.Invoices = gst21.Invoices.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            gst21.invs = gst21.invs.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();

                // Picks unregistered B2C rows of at most 250000 in value, from "Sales Accounts",
                // not in group "1001", with POSDetail not equal to comp_state. Rows are summed per
                // date, place of supply, type, e-commerce TIN and rate. Two rows of 1000 and 500
                // on the same key become one row of 1500. Groups whose summed InvValue is zero or
                // negative are dropped.
                List<GridB2CSInvoices> B2CSPos = gst21.Invoices.Where(x => x.Inv_Regd == InvoiceRegd.Unregistered && x.InvValue <= 250000 && x.AccountType == "Sales Accounts" && x.GroupCode != "1001"  && x.CategoryName == "B2C" && x.POSDetail != comp_state).GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Type, x.EcomTIN, x.Rate }).Where(g => g.Sum(x => x.InvValue) > 0).Select(y => new GridB2CSInvoices()
                {
                    Type = Convert.ToString(y.Key.Type),
                    EcomTIN = Convert.ToString(y.Key.EcomTIN),
                    InvDate = y.Key.InvDate,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    InvValue = y.Sum(z => z.InvValue),
                    RoundOff = y.Sum(z => z.RoundOff),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();

                // Copies each group and tags it with BusinessType and Document "B2CS", so it has
                // the same shape as the credit rows it is later appended to.
                List<GridB2CSInvoices> B2CSPos_grouped = B2CSPos.Select(x => new GridB2CSInvoices()
                {
                    EcomTIN = x.EcomTIN,
                    Type = x.Type,
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    TaxableValue = x.TaxableValue,
                    Rate = x.Rate,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    Document = "B2CS"
                }).ToList();

                // Picks rows that refer to a "CN-Sales" document and meet one of three document
                // and account conditions, under the same value, category and state limits as
                // above. Taxable value and every tax amount change sign, so a taxable 800 becomes
                // -800. InvValue and RoundOff keep their sign, and Document is overwritten with
                // "B2CS".
                List<GridB2CSInvoices> B2CSPos_Salesret_Dr_Taxable1 = gst21.Invoices.Where(x => x.Inv_Regd == InvoiceRegd.Unregistered && x.InvValue <= 250000 && x.RefDocType == "CN-Sales" && (((x.Document == "DN-Sales" || x.Document == "CN-Sales") && (x.AccountType == null)) || (x.Document == "FSales" && (x.RateExemApp == "1" || x.AccountType == null)) || (x.Document == "Sales" && x.GroupCode == "1001")) && x.CategoryName == "B2C" && x.POSDetail != comp_state).Select(x => new GridB2CSInvoices()
                {
                    EcomTIN = x.EcomTIN,
                    Type = x.Type,
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    RoundOff = x.RoundOff,
                    TaxableValue = x.TaxableValue * -1,
                    Rate = x.Rate,
                    CGST = x.CGST * -1,
                    SGST = x.SGST * -1,
                    IGST = x.IGST * -1,
                    Cess = x.Cess * -1,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    Document = "B2CS"
                }).ToList();

                B2CSPos_Salesret_Dr_Taxable1.ForEach(x =>
                {
                    if (x.Document == "DN-Sales")
                    {
                        x.TaxableValue = x.TaxableValue;
                        x.Rate = x.Rate;
                        x.CGST = x.CGST;
                        x.SGST = x.SGST;
                        x.IGST = x.IGST;
                        x.Cess = x.Cess;
                    }
                    else if (x.Document == "CN-Sales")
                    {
                        x.TaxableValue = x.TaxableValue * -1;
                        x.Rate = x.Rate;
                        x.CGST = x.CGST * -1;
                        x.SGST = x.SGST * -1;
                        x.IGST = x.IGST * -1;
                        x.Cess = x.Cess * -1;
                    }
                });

                // Without rows from either source the method ends here, and ParseJsonToTable is
                // not called for B2CS.
                if (B2CSPos_Salesret_Dr_Taxable1.Count > 0 || B2CSPos_grouped.Count > 0)
                {
                    List<GridB2CSInvoices> B2CSPos_Salesret_Dr_Taxable = B2CSPos_Salesret_Dr_Taxable1.Select(x => new GridB2CSInvoices()
                    {
                        EcomTIN = x.EcomTIN,
                        Type = x.Type,
                        InvDate = x.InvDate,
                        InvValue = x.InvValue,
                        RoundOff = x.RoundOff,
                        TaxableValue = x.TaxableValue,
                        Rate = x.Rate,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CS",
                        Document = "B2CS"
                    }).ToList();

                    // Groups the credit rows on the same keys as the sales groups plus the fixed
                    // BusinessType and Document. Groups whose taxable values sum to exactly zero
                    // are discarded.
                    List<GridB2CSInvoices> B2CEcomposall = B2CSPos_Salesret_Dr_Taxable.GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document })
                    .Select(y => new GridB2CSInvoices()
                    {
                        Type = Convert.ToString(y.Key.Type),
                        EcomTIN = Convert.ToString(y.Key.EcomTIN),
                        InvDate = y.Key.InvDate.ToString(),
                        Rate = Convert.ToDouble(y.Key.Rate),
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        InvValue = y.Sum(z => z.InvValue),
                        IGST = y.Sum(z => z.IGST),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        Cess = y.Sum(z => z.Cess),
                        RoundOff = y.Sum(z => z.RoundOff),
                        BusinessType = Convert.ToString(y.Key.BusinessType),
                        Document = Convert.ToString(y.Key.Document)
                    }).Where(g => g.TaxableValue != 0).ToList();

                    // The sales groups are appended rather than merged, so a key can appear once
                    // as a credit row and once as a sales row. Rows with zero InvValue are then
                    // dropped. The rows are ordered by InvDate as text, not as a parsed date.
                    B2CEcomposall.AddRange(B2CSPos_grouped);
                    B2CEcomposall = B2CEcomposall.Where(x => x.InvValue != 0).ToList();
                    B2CEcomposall = B2CEcomposall.OrderBy(x => x.InvDate).ToList();

                    string B2CSFields = "B2CS";

                    // Maps each row to the B2CSJs field names, converting the double amounts and
                    // rate to decimal.
                    var GetB2CClarPosQuery = (from x in B2CEcomposall
                                              select new B2CSJs
                                              {
                                                  typ = x.Type,
                                                  etin = x.EcomTIN,
                                                  pos = x.PlaceofSupply,
                                                  rt = Convert.ToDecimal(x.Rate),
                                                  txval = Convert.ToDecimal(x.TaxableValue),
                                                  camt = Convert.ToDecimal(x.CGST),
                                                  samt = Convert.ToDecimal(x.SGST),
                                                  iamt = Convert.ToDecimal(x.IGST),
                                                  csamt = Convert.ToDecimal(x.Cess)
                                              }
                                      );

                    // Drops rows where CGST, SGST and IGST are all zero, even when cess is
                    // non-zero. For example, camt 0, samt 0, iamt 0 and csamt 12 is removed.
                    List<B2CSJs> B2CSInvoices = GetB2CClarPosQuery.Where(x => !(x.camt == 0 && x.samt == 0 && x.iamt == 0)).ToList();

                    // The resolver keyed on "B2CS" limits which property names are written. en-GB
                    // sets the culture used for formatting, and the date format applies only to
                    // DateTime values.
                    var options = new JsonSerializerSettings()
                    {
                        ContractResolver = new CustomContractResolver(B2CSFields),
                        Culture = new System.Globalization.CultureInfo("en-GB"),
                        DateFormatString = "dd-MM-yyyy"
                    };

                    // Round-trips through JSON to turn B2CSJs objects into the schema's B2CS
                    // objects. The properties match by JSON name, and only names the resolver let
                    // through reach B2CS.
                    var jsonString = JsonConvert.SerializeObject(B2CSInvoices, options);
                    TDLJSONObject _tDLJsonObject = new TDLJSONObject()
                    {
                        B2CS = new List<B2CS>()
                    };

                    _tDLJsonObject = new TDLJSONObject()
                    {
                        b2cs = JsonConvert.DeserializeObject<List<B2CS>>(jsonString)
                    };
                    // The wrapper is serialized with the same settings, so the whitelist filters
                    // it too. itmGenJson is a value parameter, so the JSON reaches the rest of the
                    // program only through ParseJsonToTable.
                    var finalJsonData = JsonConvert.SerializeObject(_tDLJsonObject, options);
                    itmGenJson = finalJsonData;
                    ParseJsonToTable(itmGenJson, "B2CS", fileName, FinYear);
                }
            }

        /// <summary>
        /// Left-pads every run of digits to three characters so that text sorting follows the
        /// numbers. "INV-7" becomes "INV-007" and "INV-12" becomes "INV-012", so 7 sorts before 12.
        /// Runs of three or more digits stay as they are, so the numeric order holds only up to
        /// 999.
        /// </summary>
        private static string PadNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", o => o.Value.PadLeft(3, '0'));
        }

        /// <summary>
        /// Builds the B2B section from out-of-state B2B sales rows that have a GSTIN. It produces
        /// one entry per invoice and rate, ordered by date, number and GSTIN.
        /// </summary>
        private static void B2BInvoices(GSTR1Report_V2 gst21, string comp_state, string itmGenJson, string fileName, int FinYear)
        {
            gst21.Invoices = gst21.Invoices.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            gst21.invs = gst21.invs.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();


            // Splits the rows into those with RCM_DetailID 0 and those with any other value. Both
            // keep only "Sales Accounts" rows with a non-empty GSTIN and POSDetail not equal to
            // comp_state. Distinct removes repeats according to the row type's own equality.
            List<B2BInvoice> b2bInvoice = gst21.Invoices.Where(c => c.CategoryName == "B2B" && c.GSTIN != null && c.GSTIN != "" && c.RCM_DetailID == 0 && c.POSDetail != comp_state && c.AccountType == "Sales Accounts").Distinct().ToList();
            List<B2BInvoice> b2bInvoice_RCM = gst21.Invoices.Where(c => c.CategoryName == "B2B" && c.GSTIN != null && c.GSTIN != "" && c.RCM_DetailID != 0 && c.POSDetail != comp_state && c.AccountType == "Sales Accounts").Distinct().ToList();

            // With no rows in either list, nothing is emitted for B2B.
            if (b2bInvoice.Count > 0 || b2bInvoice_RCM.Count > 0)
            {

                List<B2BB2CEXPInvoices> B2BInvoice = new List<B2BB2CEXPInvoices>();
                // Changes date slashes to dashes and rounds amounts to 2 places. The round-off is
                // subtracted from the invoice value, so 1180.40 with RoundOff 0.40 gives 1180.00.
                // Each list is ordered by place of supply descending, with the RCM rows after the
                // others. The final order is set later by the sort.
                B2BInvoice.AddRange(b2bInvoice.Select(x => new B2BB2CEXPInvoices()
                {
                    InvNo = x.InvNo,
                    InvDate = x.InvDate.Replace("/", "-"),
                    GSTIN = x.GSTIN,
                    Rate = (float)Convert.ToDouble(x.Rate),
                    TaxableValue = Math.Round(x.TaxableValue, 2),
                    InvValue = Math.Round(x.InvValue, 2) - Math.Round(x.RoundOff, 2),
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    InvType = x.InvType,
                    EcomTIN = x.EcomTIN,
                    CGSTAmount = Math.Round(x.CGST, 2),
                    SGSTAmount = Math.Round(x.SGST, 2),
                    IGSTAmount = Math.Round(x.IGST, 2),
                    Cess = Math.Round(x.Cess, 2),
                    RoundOff = Math.Round(x.RoundOff, 2)
                }).OrderByDescending(x => x.PlaceofSupply).ToList());
                // Same mapping for the reverse-charge rows, so both kinds share one list and one
                // grouping.
                B2BInvoice.AddRange(b2bInvoice_RCM.Select(x => new B2BB2CEXPInvoices()
                {
                    InvNo = x.InvNo,
                    InvDate = x.InvDate.Replace("/", "-"),
                    GSTIN = x.GSTIN,
                    Rate = (float)Convert.ToDouble(x.Rate),
                    TaxableValue = Math.Round(x.TaxableValue, 2),
                    InvValue = Math.Round(x.InvValue, 2) - Math.Round(x.RoundOff, 2),
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    InvType = x.InvType,
                    EcomTIN = x.EcomTIN,
                    CGSTAmount = Math.Round(x.CGST, 2),
                    SGSTAmount = Math.Round(x.SGST, 2),
                    IGSTAmount = Math.Round(x.IGST, 2),
                    Cess = Math.Round(x.Cess, 2),
                    RoundOff = Math.Round(x.RoundOff, 2)
                }).OrderByDescending(x => x.PlaceofSupply).Select(x => x).ToList());

                // Replaces known invoice type labels with the short codes R, SEWP, SEWOP and DE;
                // any other label passes through unchanged.
                B2BInvoice.ForEach(x =>
                {
                    if (x.InvType == "Regular")
                        x.InvType = "R";
                    else if (x.InvType == "SEZ supplies with payment")
                        x.InvType = "SEWP";
                    else if (x.InvType == "SEZ supplies without payment")
                        x.InvType = "SEWOP";
                    else if (x.InvType == "Deemed Exp")
                        x.InvType = "DE";
                    // Keeps only the first two characters of a trimmed place of supply, so
                    // "29-Karnataka" becomes "29". Values of two characters or fewer are left as
                    // they are.
                    if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });

                // Merges the lines of one invoice at one rate. InvValue is in the key, so it is
                // carried over, not summed, while taxable value and taxes are summed. Two 18%
                // lines of 500 and 300 taxable give one row of 800. RoundOff is not copied into
                // the grouped rows.
                var B2BInvoice_grouped = B2BInvoice.GroupBy(x => new
                {
                    x.InvNo,
                    x.Rate,
                    x.GSTIN,
                    x.InvDate,
                    x.PlaceofSupply,
                    x.ReverseCharge,
                    x.InvType,
                    x.EcomTIN,
                    x.InvValue
                }).Select(y => new B2BB2CEXPInvoices()
                {
                    GSTIN = y.Key.GSTIN,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    InvType = y.Key.InvType,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();

                string B2BFields = "B2B";
                // Maps to the B2BJs names: ctin is the buyer GSTIN, inum and idt are the invoice
                // number and date, and val is the invoice value.
                var GetB2BQuery = B2BInvoice_grouped
                    .Select(x => new B2BJs
                    {
                        ctin = x.GSTIN,
                        inum = x.InvNo,
                        idt = x.InvDate,
                        val = Convert.ToDecimal(x.InvValue),
                        pos = x.PlaceofSupply,
                        rchrg = x.ReverseCharge,
                        inv_typ = x.InvType,
                        etin = x.EcomTIN,
                        rt = Convert.ToDecimal(x.Rate),
                        txval = Convert.ToDecimal(x.TaxableValue),
                        camt = Convert.ToDecimal(x.CGSTAmount),
                        samt = Convert.ToDecimal(x.SGSTAmount),
                        iamt = Convert.ToDecimal(x.IGSTAmount),
                        csamt = Convert.ToDecimal(x.Cess)
                    }
                    ).ToList();

                // Sorts by padded date text, then invoice number, then GSTIN. The date key is the
                // dash-separated text, so its first number decides first.
                var sortedResult = GetB2BQuery
                        .OrderBy(x => PadNumbers(x.idt))
                        .ThenBy(x => PadNumbers(x.inum))
                        .ThenBy(x => PadNumbers(x.ctin)).ToList();

                var options = new JsonSerializerSettings()
                {
                    ContractResolver = new CustomContractResolver(B2BFields),
                    Culture = new System.Globalization.CultureInfo("en-GB"),
                    DateFormatString = "dd-MM-yyyy"
                };

                // Round-trips the sorted rows into the schema's B2B type, keeping only the
                // whitelisted names.
                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(sortedResult, options);
                TDLJSONObject _tDLJsonObject = new TDLJSONObject()
                {
                    B2B = new List<TelsaRix.Schema.Models.GSTR1.B2B>()
                };

                _tDLJsonObject = new TDLJSONObject()
                {
                    b2b = JsonConvert.DeserializeObject<List<TelsaRix.Schema.Models.GSTR1.B2B>>(jsonString)
                };
                var finalJsonData = JsonConvert.SerializeObject(_tDLJsonObject, options);
                // Appends to whatever text the caller passed in itmGenJson before it is handed to
                // ParseJsonToTable.
                itmGenJson += finalJsonData;
                ParseJsonToTable(itmGenJson, "B2B", fileName, FinYear);
            }
        }
        /// <summary>
        /// Builds the CDNR section from out-of-state credit and debit notes issued to registered
        /// parties. Each note and rate becomes one entry, and its referenced invoice sits inside as
        /// a single item.
        /// </summary>
        private static void CDNInvoices(GSTR1Report_V2 gst21, string comp_state, string itmGenJson, string fileName, int FinYear)
        {
            gst21.Invoices = gst21.Invoices.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            gst21.invs = gst21.invs.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();

            // Selects CDNR notes: Document equal to the CDNR or SalesNote enum name or "DN-Sales", not referring
            // to a Receipt, with a non-empty GSTIN, AccountType other than "Services", and
            // out-of-state.
            List<CDNRCDNURInvoices> crdr = gst21.Invoices.Where(x => x.RefDocType != MastersBL.BaseVouchers.Receipt.ToString() && x.GSTIN != null && x.GSTIN != "" && x.AccountType != "Services" && (x.Document == InvoiceType.CDNR.ToString() || x.Document == InvoiceType.SalesNote.ToString() || x.Document == "DN-Sales") && x.POSDetail != comp_state).Distinct().ToList();



            // Without matching notes, nothing is emitted for CDNR.
            if (crdr.Count > 0)
            {
                // Trims place of supply to its first two characters, as in the B2B section.
                crdr.ForEach(x =>
                {
                    if (x.PlaceofSupply != null && x.PlaceofSupply != "" && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });




                // Groups lines of the same note, referenced invoice, place of supply and rate,
                // summing amounts and rounding the sums to 2 places. Dates have slashes changed to
                // dashes.
                var Item_DateWice_grouped = crdr.GroupBy(x => new { x.GSTIN, x.RefInvoiceNo, x.RefInvDate, x.NoteType, x.InvNo, x.InvDate, x.Document, x.InvType, x.PlaceofSupply, x.Rate, x.ReverseCharge }).Select(y =>
                 new CDNRCDNURInvoices()
                 {
                     GSTIN = y.Key.GSTIN,
                     RefInvoiceNo = y.Key.RefInvoiceNo,
                     RefInvDate = y.Key.RefInvDate.Replace("/", "-"),
                     NoteType = y.Key.NoteType.ToString(),
                     InvNo = y.Key.InvNo,
                     InvDate = y.Key.InvDate.Replace("/", "-"),
                     ReverseCharge = Convert.ToString(y.Key.ReverseCharge),
                     PlaceofSupply = y.Key.PlaceofSupply,
                     Rate = Convert.ToDouble(y.Key.Rate),
                     InvValue = Math.Round(y.Sum(z => z.InvValue), 2),
                     RoundOff = Math.Round(y.Sum(z => z.RoundOff), 2),
                     TaxableValue = Math.Round(y.Sum(z => z.TaxableValue), 2),
                     IGST = Math.Round(y.Sum(z => z.IGST), 2),
                     CGST = Math.Round(y.Sum(z => z.CGST), 2),
                     SGST = Math.Round(y.Sum(z => z.SGST), 2),
                     Cess = Math.Round(y.Sum(z => z.Cess), 2),
                     Document = Convert.ToString(y.Key.Document),
                     InvType = Convert.ToString(y.Key.InvType),
                 }).ToList();

                // Derives the note type from Document: "DN-Sales" gives "D", and every other
                // selected document gives "C". This replaces the grouped NoteType. ReverseCharge
                // is fixed to 'N' for every row.
                var purchFrmReg = Item_DateWice_grouped.Where(x => x.GSTIN != null).Select(x => new
                {
                    GSTIN = x.GSTIN,
                    RefInvoiceNo = x.RefInvoiceNo,
                    RefInvDate = x.RefInvDate.ToString(),
                    InvNo = x.InvNo,
                    NoteType = x.Document == "DN-Sales" ? "D" : "C",
                    InvDate = x.InvDate,
                    ReverseCharge = 'N',
                    PlaceofSupply = x.PlaceofSupply,
                    InvType = x.InvType,
                    Rate = Convert.ToDouble(x.Rate),
                    TaxableValue = Math.Round(x.TaxableValue, 2),
                    InvValue = Math.Round(x.InvValue, 2),
                    IGST = Math.Round(x.IGST, 2),
                    CGST = Math.Round(x.CGST, 2),
                    SGST = Math.Round(x.SGST, 2),
                    Cess = Math.Round(x.Cess, 2),
                    RoundOff = Math.Round(x.RoundOff, 2),
                }).ToList();

                string B2BFields = "CDNR";
                // Wraps each text field in single quotes, so a note number N1 becomes "'N1'",
                // while nulls stay null. ReverseCharge 'N' becomes "false"; any other non-space
                // character gives "true".
                var CDNRQry = (from x in purchFrmReg
                               select new
                               {
                                   GSTIN = x.GSTIN != null ? "'" + x.GSTIN + "'" : null,
                                   invoicenumber = x.RefInvoiceNo != null ? "'" + x.RefInvoiceNo + "'" : null,
                                   invoicedate = (x.RefInvDate != null ? "'" + x.RefInvDate + "'" : null),
                                   InvoiceType = x.NoteType != null ? "'" + x.NoteType + "'" : null,
                                   NoteNo = x.InvNo != null ? "'" + x.InvNo + "'" : null,
                                   NoteDate = (x.InvDate != null ? "'" + x.InvDate + "'" : null),
                                   ReverseCharge = x.ReverseCharge != ' ' ? Convert.ToChar(x.ReverseCharge) == 'N' ? "false" : "true" : null,
                                   ReasonForCreditDebit = x.InvType != null ? "'" + x.InvType + "'" : null,
                                   PlaceofSupply = x.PlaceofSupply != null ? "'" + x.PlaceofSupply + "'" : null,
                                   Rate = x.Rate,
                                   TaxableValue = Math.Round(x.TaxableValue, 2),
                                   InvValue = Math.Round(x.InvValue, 2),
                                   IGST = Math.Round(x.IGST, 2),
                                   CGST = Math.Round(x.CGST, 2),
                                   SGST = Math.Round(x.SGST, 2),
                                   Cess = Math.Round(x.Cess, 2),
                                   RoundOff = Math.Round(x.RoundOff, 2),
                               });

                // Sorts by note date, note number, referenced invoice date, referenced invoice
                // number and GSTIN. The quotes are part of the keys, but they sit at the same
                // position in every value.
                var sortedResult = CDNRQry
                        .OrderBy(x => PadNumbers(x.NoteDate.ToString()))
                        .ThenBy(x => PadNumbers(x.NoteNo.ToString()))
                        .ThenBy(x => PadNumbers(x.invoicedate.ToString()))
                        .ThenBy(x => PadNumbers(x.invoicenumber.ToString()))
                        .ThenBy(x => PadNumbers(x.GSTIN.ToString())).ToList();

                // The quoted GSTIN goes into both etin and nt.GSTIN. At note level inum holds the
                // note number, while the item's inum holds the referenced invoice number. rev is
                // "Y" only for the text "'Y'", so the "false" produced above always gives "N".
                var GetCDNRInvoicesQuery = (from x in sortedResult
                                            select new CDNRJs
                                            {
                                                etin = x.GSTIN,
                                                nt = new TelsaRix.Schema.Models.GSTR1.CDNR
                                                {
                                                    GSTIN = x.GSTIN,
                                                    ntty = x.InvoiceType.ToString(),
                                                    ntnum = x.NoteNo,
                                                    itms = new List<TelsaRix.Schema.Models.GSTR1.OtherCrDrInvoicesList>(),
                                                    flag = "F",
                                                    val = x.InvValue,
                                                    inum = x.NoteNo,
                                                    rsn = x.ReasonForCreditDebit,
                                                    inv = new List<TelsaRix.Schema.Models.GSTR1.CDNRInvoicesList>
                                                    {
                                                        new TelsaRix.Schema.Models.GSTR1.CDNRInvoicesList
                                                        {
                                                        idt = x.NoteDate,
                                                        typ = "R",
                                                        pos = x.PlaceofSupply,
                                                        ntdt = x.NoteDate,
                                                        ntnum = x.NoteNo,
                                                        itms = new List<CDNRInvoicesItemsList>()
                                                        {
                                                            new CDNRInvoicesItemsList()
                                                            {
                                                                inum = x.invoicenumber,
                                                                idt = x.invoicedate,
                                                                val = Convert.ToDecimal(x.InvValue),
                                                                pos = x.PlaceofSupply,
                                                                ntnum = x.NoteNo,
                                                                ntdt = x.NoteDate,
                                                                rev = x.ReverseCharge == "'Y'" ? "Y" : "N",
                                                                diffprcnt = 65,
                                                                p_gst = "N",
                                                                txval = Convert.ToDecimal(x.TaxableValue),
                                                                rt = Convert.ToDecimal(x.Rate),
                                                                camt = Convert.ToDecimal(x.CGST),
                                                                samt = Convert.ToDecimal(x.SGST),
                                                                csamt = Convert.ToDecimal(x.Cess),
                                                                iamt = Convert.ToDecimal(x.IGST),
                                                            }
                                                        },
                                                        diffprcnt = 65
                                                        }
                                                    },
                                                }
                                            }
                                   );
                    // The "CDNR" whitelist includes nt, inv and itms, because the resolver filters
                    // nested objects by name as well as top-level ones.
                    var options = new JsonSerializerSettings()
                {
                    ContractResolver = new CustomContractResolver(B2BFields),
                    Culture = new System.Globalization.CultureInfo("en-GB"),
                    DateFormatString = "dd-MM-yyyy"
                };

                // Round-trips the notes into the schema's CDNRJs list before wrapping them in
                // TDLJSONObject.cdnr.
                var jsonString = JsonConvert.SerializeObject(GetCDNRInvoicesQuery, options);
                TDLJSONObject _tDLJsonObject = new TDLJSONObject()
                {
                    CDNR = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>()
                };

                _tDLJsonObject = new TDLJSONObject()
                {
                    cdnr = JsonConvert.DeserializeObject<List<TelsaRix.Schema.Models.GSTR1.CDNRJs>>(jsonString)
                };
                var finalJsonData = JsonConvert.SerializeObject(_tDLJsonObject, options);
                itmGenJson += finalJsonData;
                ParseJsonToTable(itmGenJson, "CDNR", fileName, FinYear);

            }
        }

        /// <summary>
        /// Builds the CDNUR section from out-of-state notes with a null GSTIN and a value above
        /// 250000. Document must equal the CDNR or SalesNote enum name, which is never "DN-Sales",
        /// so every note here gets type "'C'".
        /// </summary>
        private static void CDNURInvoices(GSTR1Report_V2 gst21, string comp_state, string itmGenJson, string fileName, int FinYear)
        {
            gst21.Invoices = gst21.Invoices.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            gst21.invs = gst21.invs.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            List<CDNRCDNURInvoices> cdnur = gst21.Invoices.Where(x => x.RefDocType != MastersBL.BaseVouchers.Receipt.ToString() && x.GSTIN == null && x.InvValue > 250000 && x.AccountType != "Services" && (x.Document == InvoiceType.CDNR.ToString() || x.Document == InvoiceType.SalesNote.ToString()) && x.POSDetail != comp_state).Distinct().ToList();

            // Without such notes, nothing is emitted for CDNUR.
            if (cdnur.Count > 0)
            {
                cdnur.ForEach(x =>
                {
                    if (x.PlaceofSupply != null && x.PlaceofSupply != "" && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });

                // Flattens each note into an anonymous row. Note types are single-quoted and
                // reverse charge is "N". The amounts are rounded to 2 places and the rows are not
                // grouped.
                var purchFrmUnReg = cdnur.Select(x => new
                {
                    RefInvoiceNo = x.RefInvoiceNo,
                    RefInvDate = x.RefInvDate,
                    InvoiceType = x.Document == "DN-Sales" ? "'D'" : "'C'",
                    NoteType = x.Document == "DN-Sales" ? "'D'" : "'C'",
                    NoteNo = x.InvNo,
                    NoteDate = x.InvDate,
                    ReverseCharge = "N",
                    ReasonForCreditDebit = x.InvType,
                    PlaceofSupply = x.PlaceofSupply,
                    InvType = x.InvType,
                    Rate = x.Rate,
                    TaxableValue = Math.Round(x.TaxableValue, 2),
                    InvValue = Math.Round(x.InvValue, 2),
                    IGST = Math.Round(x.IGST, 2),
                    CGST = Math.Round(x.CGST, 2),
                    SGST = Math.Round(x.SGST, 2),
                    Cess = Math.Round(x.Cess, 2),
                    RoundOff = Math.Round(x.RoundOff, 2),
                    Document = x.Document
                }).ToList();

                string B2BFields = "CDNUR";

                // Sorts by padded note date, referenced invoice date, note number and referenced
                // invoice number.
                var sortedResult = purchFrmUnReg
                        .OrderBy(x => PadNumbers(x.NoteDate.ToString()))
                        .ThenBy(x => PadNumbers(x.RefInvDate.ToString()))
                        .ThenBy(x => PadNumbers(x.NoteNo.ToString()))
                        .ThenBy(x => PadNumbers(x.RefInvoiceNo.ToString())).ToList();

                // Each note becomes one CDNURJs. Its note header goes under ntp, and its
                // referenced invoice, typed "B2CL", sits under inv with one item line.
                var GetCDNURInvoicesQuery = (from x in sortedResult
                                             select new TelsaRix.Schema.Models.GSTR1.CDNURJs
                                             {
                                                 ntp = new TelsaRix.Schema.Models.GSTR1.CDNUR
                                                 {
                                                     ntty = x.InvoiceType,
                                                     ntnum = x.NoteNo,
                                                     itms = new List<TelsaRix.Schema.Models.GSTR1.OtherCrDrInvoicesList>(),
                                                     ntdt = x.NoteDate,
                                                     flag = "B2CL",
                                                     val = x.InvValue,
                                                     inum = x.NoteNo,
                                                     rsn = x.ReasonForCreditDebit,

                                                 },
                                                 inv = new List<TelsaRix.Schema.Models.GSTR1.CDNURInvoicesList>
                                                 {
                                                     new TelsaRix.Schema.Models.GSTR1.CDNURInvoicesList
                                                     {
                                                     typ = "B2CL",
                                                     idt = x.NoteDate,
                                                     pos = x.PlaceofSupply,
                                                     itms = new List<CDNURInvoicesItemsList>()
                                         {
                                             new CDNURInvoicesItemsList()
                                             {
                                                 idt = x.RefInvDate,
                                                 diffprcnt = 65,
                                                 p_gst = "N",
                                                 inum = x.RefInvoiceNo,
                                                 val = Convert.ToDecimal(x.InvValue),
                                                 pos = x.PlaceofSupply.ToString(),
                                                 ntdt = x.NoteDate,
                                                 ntnum = x.NoteNo,
                                                 diffper = 65,
                                                 typ = "B2CL",
                                                 txval = Convert.ToDecimal(x.TaxableValue),
                                                 rt = Convert.ToDecimal(x.Rate),
                                                 camt = Convert.ToDecimal(x.CGST),
                                                 samt = Convert.ToDecimal(x.SGST),
                                                 csamt = Convert.ToDecimal(x.Cess),
                                                 iamt = Convert.ToDecimal(x.IGST),
                                             }
                                         }
                                                     }
                                                 }
                                             }
                                   );

                // These settings have no DateFormatString, unlike the other sections; the
                // whitelist keyed "CDNUR" still applies.
                var options = new JsonSerializerSettings()
                {
                    ContractResolver = new CustomContractResolver(B2BFields),
                    Culture = new System.Globalization.CultureInfo("en-GB")
                };

                // Replaces every "ntp" in the serialized text with "nt", renaming the header
                // property after it has passed the whitelist. The replacement covers the whole
                // text, including values.
                var jsonString = JsonConvert.SerializeObject(GetCDNURInvoicesQuery, options);
                string newJsonString = jsonString.Replace("ntp", "nt");
                // Appended as plain JSON without a TDLJSONObject wrapper, unlike the other
                // sections.
                itmGenJson += newJsonString;

                ParseJsonToTable(itmGenJson, "CDNUR", fileName, FinYear);

            }
        }

        /// <summary>
        /// Builds the EXP section from out-of-state EXP rows with a GSTIN and RCM_DetailID 0. It
        /// produces one entry per invoice, shipping bill and rate.
        /// </summary>
        private static void EXPInvoices(GSTR1Report_V2 gst21, string comp_state, string itmGenJson, string fileName, int FinYear)
        {
            gst21.Invoices = gst21.Invoices.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();
            gst21.invs = gst21.invs.Where(x => !string.IsNullOrEmpty(x.AccountGroup) && x.AccountGroup.Split('|')[0] == comp_state).ToList();


            List<B2BB2CEXPInvoices> B2BINV = gst21.Invoices.Where(c => c.CategoryName == "EXP" && c.GSTIN != null && c.GSTIN != "" && c.RCM_DetailID == 0 && c.POSDetail != comp_state).Distinct().ToList();

            // Without export rows, nothing is emitted for EXP.
            if (B2BINV.Count > 0)
            {
                B2BINV.ForEach(x =>
                {
                    if (x.PlaceofSupply != null && x.PlaceofSupply != "" && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                });

                // Merges lines sharing invoice, value, type, port code, shipping bill and rate.
                // Taxable value, IGST and cess are summed, and InvValue comes from the key.
                var B2BF5_grouped = B2BINV.GroupBy(x => new { x.InvNo, x.InvDate, x.InvValue, x.InvType, x.PortCode, x.ShippingBillNo, x.ShippingBillDate, x.Rate }).Select(y => new B2BB2CEXPInvoices()
                {
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    InvType = y.Key.InvType,
                    PortCode = y.Key.PortCode,
                    ShippingBillNo = y.Key.ShippingBillNo,
                    ShippingBillDate = y.Key.ShippingBillDate,
                    Rate = y.Key.Rate,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();

                string expField = "EXP";
                var GetEXPInvoicesQuery = (from x in B2BF5_grouped
                                           select new EXPJs
                                           {
                                               exp_typ = x.InvType,
                                               inum = x.InvNo,
                                               idt = x.InvDate,
                                               val = Convert.ToDecimal(x.InvValue),
                                               sbpcode = x.PortCode,
                                               sbnum = string.IsNullOrWhiteSpace(x.ShippingBillNo) ? "" : Convert.ToString(x.ShippingBillNo),
                                               sbdt = x.ShippingBillDate,
                                               rt = Convert.ToDecimal(x.Rate),
                                               txval = Convert.ToDecimal(x.TaxableValue),
                                               iamt = Convert.ToDecimal(x.IGSTAmount),
                                               csamt = Convert.ToDecimal(x.Cess)
                                           });

                // Drops entries with no export type.
                List<EXPJs> b2bf5 = GetEXPInvoicesQuery.Where(y => !string.IsNullOrWhiteSpace(y.exp_typ)).ToList();

                // Sorts by padded invoice date, invoice number and export type.
                var sortedResult = b2bf5
                        .OrderBy(x => PadNumbers(x.idt))
                        .ThenBy(x => PadNumbers(x.inum))
                        .ThenBy(x => PadNumbers(x.exp_typ))
                        .ToList();


                var options = new JsonSerializerSettings()
                {
                    ContractResolver = new CustomContractResolver(expField),
                    Culture = new System.Globalization.CultureInfo("en-GB"),
                    DateFormatString = "dd-MM-yyyy"
                };

                // Round-trips the entries into the schema's EXP type before wrapping them in
                // TDLJSONObject.exp.
                var jsonString = JsonConvert.SerializeObject(sortedResult, options);
                TDLJSONObject _tDLJsonObject = new TDLJSONObject()
                {
                    EXP = new List<EXP>()
                };

                _tDLJsonObject = new TDLJSONObject()
                {
                    exp = JsonConvert.DeserializeObject<List<EXP>>(jsonString)
                };
                var finalJsonData = JsonConvert.SerializeObject(_tDLJsonObject, options);
                itmGenJson += finalJsonData;
                ParseJsonToTable(itmGenJson, "EXP", fileName, FinYear);
            }
        }
        /// <summary>
        /// Builds a DataTable named after T, with one column per public instance property in the
        /// order reflection returns them and one row per item. An empty sequence gives the columns
        /// with no rows. T must not have Nullable&lt;&gt; properties, because DataTable columns do
        /// not accept that type.
        /// </summary>
        public static DataTable ToDataTable<T>(IEnumerable<T> items)
        {
            var tb = new DataTable(typeof(T).Name);

            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var prop in props)
            {
                tb.Columns.Add(prop.Name, prop.PropertyType);
            }

            foreach (var item in items)
            {
                var values = new object[props.Length];

                for (var i = 0; i < props.Length; i++)
                {
                    // Reads each property by reflection in the same order as the columns, so the
                    // values array lines up with the columns for Rows.Add.
                    values[i] = props[i].GetValue(item, null);
                }

                tb.Rows.Add(values);
            }

            return tb;
        }

        /// <summary>
        /// JSON contract resolver that writes only the property names listed for one return
        /// section. Names outside the list are dropped at every nesting level, including wrapper
        /// objects.
        /// </summary>
        public class CustomContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Holds the section name, such as "B2B" or "CDNUR", passed in by each section method.
            /// It chooses the whitelist and also feeds the two-character comparison below.
            /// </summary>
            private string RegNumb;
            public CustomContractResolver(string resgnumb)
            {
                RegNumb = resgnumb;
            }
            /// <summary>
            /// Newtonsoft calls this once per type and caches the contract inside each resolver
            /// instance, so each section method creates its own resolver for its own list.
            /// </summary>
            protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
            {
                bool isIGST = false;
                bool ct3b2 = false;
                bool iscmp02b2b = false;
                if (!string.IsNullOrEmpty(RegNumb))
                {
                    // Needs at least two characters; "AT" is the shortest name used. For "B2CS"
                    // the code is "B2", and isIGST is true whenever it differs from PlaceofSupply.
                    // That choice selects the iamt lists over the camt and samt lists below.
                    string stateCode = RegNumb.Substring(0, 2);
                    isIGST = stateCode != PlaceofSupply;
                }

                // Keeps the default properties, with their usual names and settings, whose names
                // pass CheckProperties.
                return base.CreateProperties(type, memberSerialization)
                        .Where(p => CheckProperties(p.PropertyName, isIGST, ct3b2, iscmp02b2b))
                        .ToList();
            }

            /// <summary>
            /// Returns whether a property name is in the whitelist for the section, using exact,
            /// case-sensitive comparison. For example, "iamt" passes for "EXP" and fails for "AT".
            /// </summary>
            private bool CheckProperties(string propertyName, bool isIGST, bool ct3b2, bool iscmp02b2b)
            {
                // B2B lists differ only in tax fields: camt, samt and csamt when isIGST is false,
                // and iamt and csamt when it is true. Both omit cess names when iscmp02b2b is
                // true.
                if (RegNumb == "B2B")
                {
                    if (!isIGST)
                    {
                        if (iscmp02b2b == true)
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval" }.Any(name => name == propertyName);
                        else
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "camt", "samt", "csamt" }.Any(name => name == propertyName);
                    }
                    else
                    {
                        if (iscmp02b2b == true)
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval" }.Any(name => name == propertyName);
                        else
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "iamt", "csamt" }.Any(name => name == propertyName);
                    }

                }
                else if (RegNumb == "B2BA")
                {
                    // Same split as B2B, with flag, onum and oidt added for the amended entries.
                    if (!isIGST)
                    {
                        if (iscmp02b2b == true)
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "flag", "onum", "oidt" }.Any(name => name == propertyName);
                        else
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "camt", "samt", "csamt", "flag", "onum", "oidt" }.Any(name => name == propertyName);
                    }
                    else
                    {
                        if (iscmp02b2b == true)
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "flag", "onum", "oidt" }.Any(name => name == propertyName);
                        else
                            return new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "inv_typ", "etin", "rt", "txval", "iamt", "csamt", "flag", "onum", "oidt" }.Any(name => name == propertyName);
                    }

                }
                else if (RegNumb == "CDNR")
                {
                    // Covers the note header, the invoice list and the item fields. Names that
                    // appear twice in the array change nothing, since only membership is tested.
                    if (!isIGST)
                        return new[] { "nt", "etin", "ntnum", "ntty", "flag", "val", "inum", "ntty", "rsn", "inv", "idt", "nt", "ntnum", "ntdt", "itms", "txval", "rv", "rt", "camt", "samt", "csamt", "diffprcnt", "pos", "p_gst", "rev" }.Any(name => name == propertyName);
                    else
                        return new[] { "nt", "etin", "ntnum", "ntty", "flag", "val", "inum", "ntty", "rsn", "inv", "idt", "nt", "ntnum", "ntdt", "itms", "txval", "rv", "rt", "iamt", "csamt", "diffprcnt", "pos", "p_gst", "rev" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "CDNRA")
                {
                    // The IGST variant also lets through nt, ntnum, ntdt, pre_gst, suptyp, rsn,
                    // chksum and typ, which the non-IGST variant leaves out.
                    if (!isIGST)
                        return new[] { "ntty", "etin", "flag", "val", "inum", "inv", "sbnum", "sbdt", "idt", "rt", "txval", "rv", "camt", "samt", "csamt", "diffprcnt", "pos", "p_gst", "rev" }.Any(name => name == propertyName);
                    else
                        return new[] { "ntty", "etin", "flag", "val", "inum", "inv", "sbnum", "sbdt", "idt", "rt", "txval", "rv", "iamt", "csamt", "diffprcnt", "pos", "p_gst", "nt", "ntnum", "ntdt", "pre_gst", "pre_gst", "suptyp", "rsn", "p_gst", "chksum", "typ", "rev", "chksum", "typ", "rev" }.Any(name => name == propertyName);

                }else if (RegNumb == "CDNUR")
                {
                    // One list regardless of isIGST. It includes ntp, so the CDNUR header survives
                    // serialization until it is renamed. It has no camt, samt or etin.
                    return new[] { "ntp", "ntty", "inum", "rt", "txval", "ntnum", "flag","val", "inv", "idt", "nt", "ntdt", "typ","val","pos" ,"itms", "iamt", "csamt"}.Any(name => name == propertyName);
                }
                else if (RegNumb == "CDNURA")
                {
                    // Same field set as CDNRA's shorter variant without rev, with chksum added on
                    // the IGST side.
                    if (!isIGST)
                        return new[] { "ntty", "etin", "flag", "val", "inum", "inv", "sbnum", "sbdt", "idt", "rt", "txval", "rv", "camt", "samt", "csamt", "diffprcnt", "pos", "p_gst" }.Any(name => name == propertyName);
                    else
                        return new[] { "ntty", "etin", "flag", "val", "inum", "inv", "sbnum", "sbdt", "idt", "rt", "txval", "rv", "iamt", "csamt", "diffprcnt", "pos", "p_gst",  "chksum"}.Any(name => name == propertyName);
                }
                else if (RegNumb == "EXP")
                {
                    // Export entries carry only IGST and cess tax fields, plus shipping bill port,
                    // number and date.
                    return new[] { "exp_typ", "inum", "idt", "val", "sbpcode", "sbnum", "sbdt", "rt", "txval", "iamt", "csamt" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "B2C")
                {
                    // A single list with iamt and csamt only, independent of isIGST.
                    return new[] { "inum", "idt", "val", "pos", "rt", "txval", "iamt", "csamt", "etin" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "B2CS")
                {
                    // B2CS writes camt and samt, or iamt, depending on isIGST; typ, pos, rt,
                    // txval, etin and csamt are always kept.
                    if (!isIGST)
                        return new[] { "typ", "pos", "rt", "txval", "etin", "camt", "samt", "csamt" }.Any(name => name == propertyName);
                    else
                        return new[] { "typ", "pos", "rt", "txval", "etin", "iamt", "csamt" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "AT")
                {
                    // The advance and tax-paid sections use fixed lists. Only TXP and TXPA include
                    // iamt, and the amended variants add adjustment fields.
                    return new[] { "pos", "rt", "ad_amt", "camt", "samt", "csamt" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "ATA")
                {
                    return new[] { "pos", "rt", "ad_amt", "camt", "samt", "csamt", "erch_type_price", "erch_type_tax", "erch_type_total", "flag", "typ", "omon", "rt_adj", "samt_adj", "camt_adj", "erch_type_total_adj", "erch_type_tax_adj", "erch_type_price_adj", "ad_amt_adj" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "ATADJ")
                {
                    return new[] { "pos", "rt", "ad_amt", "camt", "samt", "csamt","erch_type_tax_adj" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "TXP")
                {
                    return new[] { "pos", "ad_amt", "rt", "iamt", "camt", "samt", "csamt" }.Any(name => name == propertyName);
                }
                else if (RegNumb == "TXPA")
                {
                    return new[] { "oitm_num", "ad_amt", "camt", "samt", "flag", "rt_adj", "typ", "itm_num", "csamt", "erch_type_amt", "remarks", "omon", "iamt", "ad_amt_adj", "csamt_adj", "samt_adj", "camt_adj", "erch_type_amt_adj" }.Any(name => name == propertyName);
                }
                // Any other section name matches only an empty property name, so in practice no
                // properties are written for unknown sections.
                return new string[] { "" }.Any(name => name == propertyName);
            }
        }
    }
}

/*
 * Turns GST return rows into summary rows for spreadsheets and for JSON payload types, and picks
 * which vouchers feed each return section. The converters group rows by key fields with LINQ, sum
 * the amounts in each group and map the results into ExcelB2CSInvoices, ExcelHSN, B2CSJs or
 * HSNsummaryJs. Some converters chain: ConvertHSN_Conso_Lst calls ConvertHSNtoHSNlst, which calls
 * ConvertHSN1. The Base Document Selection methods take a VoucherDocs list, drop cancelled numbers
 * and resolve base, supplementary and replacing versions that share a VoucherNo. Several of those
 * selectors remove entries from the list the caller passes in.
 */
namespace DradeVel.IXVEBEX
{
    using ClosedXML.Excel;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using Focus.GSTN.API;
    using TelsaRix.Schema.Models.GSTR1;
    using TelsaRix.Schema.Models.GSTR3B;
    using TelsaRix.Schema.Models.GSTR9;
    using Focus.Masters.BL;
    using Focus.Transactions.BL;
    using Focus.Transactions.DataStructs;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public partial class BLGSTAPICalling
    {
        /// <summary>
        /// Collapses B2CL and CDNUR rows into B2CS spreadsheet rows, one for each distinct
        /// EcomType, PlaceofSupply, Rate and EcomTIN. Tax amounts are summed while grouping, but
        /// only TaxableValue and Cess reach the output. The returned sequence is lazy, so its
        /// filter, sort and mapping run again each time a caller enumerates it.
        /// </summary>
        public IEnumerable<ExcelB2CSInvoices> ConvertB2CLandCDNURToB2CS(List<CDNRCDNURInvoices> B2CLInvoices)
        {
            // The anonymous-type key compares all four fields by value, so rows merge only when
            // every field matches. For example, rows of 1000 and 500 with the same place, rate,
            // type and EcomTIN become one row with TaxableValue 1500.
            var ListB2CS = B2CLInvoices?.GroupBy(x => new { x.EcomType, x.PlaceofSupply, x.Rate, x.EcomTIN })
                                        .Select(y => new CDNRCDNURInvoices()
                                        {
                                            EcomType = Convert.ToString(y.Key.EcomType),
                                            PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                            Rate = Convert.ToDouble(y.Key.Rate),
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            IGST = y.Sum(z => z.IGST),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            Cess = y.Sum(z => z.Cess),
                                            EcomTIN = Convert.ToString(y.Key.EcomTIN)
                                        }).ToList();
            // Groups whose taxable total nets to zero, such as rows of 500 and -500, are dropped.
            // Sorting uses PadNumbers on the place of supply, then Rate, then EcomType.
            // ApplicableTaxRate is always set to an empty string.
            var lst = ListB2CS.Where(x => x.TaxableValue != 0)
                .OrderBy(x => PadNumbers(x.PlaceofSupply)).ThenBy(x => x.Rate).ThenBy(x => x.EcomType)
                .Select(x => new ExcelB2CSInvoices
            {
                Type = x.EcomType,
                PlaceofSupply = x.PlaceofSupply,
                Rate = x.Rate,
                ApplicableTaxRate = string.Empty,
                TaxableValue = x.TaxableValue,
                Cess = x.Cess,
                EcomTIN = x.EcomTIN
            });
            return lst;
        }
        /// <summary>
        /// Uses the same grouping as ConvertB2CLandCDNURToB2CS but maps each group into the B2CSJs
        /// payload shape. Every amount, including CGST, SGST and IGST, is carried over as decimal.
        /// </summary>
        public IEnumerable<B2CSJs> ConvertB2CLandCDNURToB2CSJSON(List<CDNRCDNURInvoices> B2CLInvoices)
        {
            var ListB2CS = B2CLInvoices?.GroupBy(x => new { x.EcomType, x.PlaceofSupply, x.Rate, x.EcomTIN })
                                        .Select(y => new CDNRCDNURInvoices()
                                        {
                                            EcomType = Convert.ToString(y.Key.EcomType),
                                            PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                            Rate = Convert.ToDouble(y.Key.Rate),
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            IGST = y.Sum(z => z.IGST),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            Cess = y.Sum(z => z.Cess),
                                            EcomTIN = Convert.ToString(y.Key.EcomTIN)
                                        }).ToList();
            // Convert.ToDecimal turns each double into a decimal; a double outside the decimal
            // range throws OverflowException here. Groups with a zero taxable total are skipped,
            // as in the spreadsheet version.
            var lst = ListB2CS.Where(x => x.TaxableValue != 0).Select(x => new B2CSJs
            {
                typ = x.EcomType,
                pos = x.PlaceofSupply,
                rt = Convert.ToDecimal(x.Rate),
                txval = Convert.ToDecimal(x.TaxableValue),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                iamt = Convert.ToDecimal(x.IGST),
                csamt = Convert.ToDecimal(x.Cess),
                etin = x.EcomTIN
            }).ToList();

            lst.ForEach(x =>
            {
                // Cuts pos to its first two characters once trimmed, so " 29-Xyz " becomes "29".
                // Values of two characters or fewer, blank values and null are left as they are.
                if ((!string.IsNullOrWhiteSpace(x.pos)) && (x.pos.Trim().Length > 2))
                {
                    x.pos = x.pos.Trim().Remove(2);
                }
            });
            // Unlike the spreadsheet version, JSON rows sort by rate first, then by the shortened
            // pos, then by PadNumbers applied to the type.
            return lst.OrderBy(y => y.rt).ThenBy(y => y.pos).ThenBy(y => PadNumbers(y.typ));
        }
        /// <summary>
        /// Builds HSN summary rows from item-level B2B, B2C and export rows, one for each distinct
        /// HSN, Units and Product. A null list gives null rather than an empty sequence, and the
        /// result is a materialised list.
        /// </summary>
        public IEnumerable<ExcelHSN> ConvertB2BB2CEXP_Itemwise_DataToHSN(List<B2BB2CEXPInvoices> ListB2BB2CInvoices)
        {
            if (ListB2BB2CInvoices == null)
                return null;

            // TotalValue adds the taxable value and all four tax amounts. For example, a group
            // with taxable 1000, IGST 180 and Cess 10 gets TotalValue 1190. Units and Product
            // become UQC and Description.
            var ListHSN = ListB2BB2CInvoices?.GroupBy(x => new { x.HSN, x.Units, x.Product })
                                            .Select(y => new ExcelHSN()
                                            {
                                                HSN = Convert.ToString(y.Key.HSN),
                                                Description = y.Key.Product,
                                                UQC = Convert.ToString(y.Key.Units),
                                                TotalQuantity = y.Sum(z => z.Quantity),
                                                TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGSTAmount) + y.Sum(z => z.CGSTAmount) + y.Sum(z => z.SGSTAmount) + y.Sum(z => z.Cess),
                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                IGST = y.Sum(z => z.IGSTAmount),
                                                CGST = y.Sum(z => z.CGSTAmount),
                                                SGST = y.Sum(z => z.SGSTAmount),
                                                Cess = y.Sum(z => z.Cess)
                                            }).ToList();
            return ListHSN;
        }
        /// <summary>
        /// Builds HSN rows from B2CS rows, keyed on HSN, UOM and ProductDescription. Here
        /// TotalValue equals the taxable total alone, with no taxes added, unlike
        /// ConvertB2CL_DataToHSN and ConvertB2BB2CEXP_Itemwise_DataToHSN. Null input returns null.
        /// </summary>
        public IEnumerable<ExcelHSN> ConvertB2CS_DataToHSN(List<ExcelB2CSInvoices> ListB2CSInvoices)
        {
            if (ListB2CSInvoices == null)
                return null;

            var ListExcelHSN = ListB2CSInvoices?.GroupBy(x => new { HSN = x.HSN, UQC = x.UOM, Description = x.ProductDescription })
                    .Select(y => new ExcelHSN()
                    {
                        HSN = y.Key.HSN,
                        Description = y.Key.Description,
                        UQC = y.Key.UQC,
                        TotalQuantity = y.Sum(z => z.Quantity),
                        TotalValue = y.Sum(z => z.TaxableValue),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        IGST = y.Sum(z => z.IGST),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        Cess = y.Sum(z => z.Cess)
                    });

            return ListExcelHSN.ToList();
        }
        /// <summary>
        /// Builds HSN rows from B2CL rows, keyed like ConvertB2CS_DataToHSN. TotalValue here is the
        /// taxable value plus IGST, CGST, SGST and Cess. Null input returns null.
        /// </summary>
        public IEnumerable<ExcelHSN> ConvertB2CL_DataToHSN(List<CDNRCDNURInvoices> ListB2CLInvoices)
        {
            if (ListB2CLInvoices == null)
                return null;

            var ListExcelHSN = ListB2CLInvoices?.GroupBy(x => new { HSN = x.HSN, UQC = x.UOM, Description = x.ProductDescription })
                    .Select(y => new ExcelHSN()
                    {
                        HSN = Convert.ToString(y.Key.HSN),
                        Description = y.Key.Description,
                        UQC = Convert.ToString(y.Key.UQC),
                        TotalQuantity = y.Sum(z => z.Quantity),
                        TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.Cess),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        IGST = y.Sum(z => z.IGST),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        Cess = y.Sum(z => z.Cess)
                    });

            return ListExcelHSN.ToList();
        }
        /// <summary>
        /// Uses the same grouping and totals as ConvertB2BB2CEXP_Itemwise_DataToHSN, then shapes
        /// the rows into HSNsummaryJs payload rows. The result is deferred and skips any row whose
        /// HSN, once trimmed, is a lone apostrophe.
        /// </summary>
        public IEnumerable<HSNsummaryJs> ConvertB2BB2CEXP_DataToHSN(List<B2BB2CEXPInvoices> ListB2BB2CEXPInvoices)
        {
            if (ListB2BB2CEXPInvoices == null)
                return null;

            var ListHSN = ListB2BB2CEXPInvoices.GroupBy(x => new { x.HSN, x.Units, x.Product })
                        .Select(y => new ExcelHSN()
                        {
                            HSN = Convert.ToString(y.Key.HSN),
                            Description = y.Key.Product,
                            UQC = Convert.ToString(y.Key.Units),
                            TotalQuantity = y.Sum(z => z.Quantity),
                            TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGSTAmount) + y.Sum(z => z.CGSTAmount) + y.Sum(z => z.SGSTAmount) + y.Sum(z => z.Cess),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            IGST = y.Sum(z => z.IGSTAmount),
                            CGST = y.Sum(z => z.CGSTAmount),
                            SGST = y.Sum(z => z.SGSTAmount),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
            // An HSN of " ' " trims to "'" and is excluded. An HSN such as "'1001" is kept,
            // because only the bare apostrophe matches.
            var lst = ListHSN.Where(x => x.HSN.Trim() != "'")
                .Select(x => new HSNsummaryJs
                {
                    hsn_sc = x.HSN,
                    desc = x.Description,
                    uqc = x.UQC,
                    qty = Convert.ToDecimal(x.TotalQuantity),
                    val = Convert.ToDecimal(x.TotalValue),
                    txval = Convert.ToDecimal(x.TaxableValue),
                    iamt = Convert.ToDecimal(x.IGST),
                    camt = Convert.ToDecimal(x.CGST),
                    samt = Convert.ToDecimal(x.SGST),
                    csamt = Convert.ToDecimal(x.Cess)
                });
            // The same apostrophe test is applied again on hsn_sc, which holds the HSN text
            // unchanged.
            return lst.Where(x => x.hsn_sc.Trim() != "'");
        }
        /// <summary>
        /// Merges ExcelHSN rows that share HSN, UQC and Description, summing every numeric column,
        /// including TotalValue as given. A null input is returned as is.
        /// </summary>
        public IEnumerable<ExcelHSN> ConvertHSN(IEnumerable<ExcelHSN> ListHSN)
        {
            if (ListHSN == null)
                return ListHSN;

            var HSN = ListHSN.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                            .Select(y => new ExcelHSN()
                                            {
                                                HSN = y.Key.HSN,
                                                Description = y.Key.Description,
                                                UQC = y.Key.UQC,
                                                TotalQuantity = y.Sum(z => z.TotalQuantity),
                                                TotalValue = y.Sum(z => z.TotalValue),
                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                IGST = y.Sum(z => z.IGST),
                                                CGST = y.Sum(z => z.CGST),
                                                SGST = y.Sum(z => z.SGST),
                                                Cess = y.Sum(z => z.Cess)
                                            }).ToList();
            return HSN;
        }
        /// <summary>
        /// Works like ConvertHSN, but TotalValue is recomputed from the summed taxable value and
        /// taxes, so any TotalValue on the input rows is ignored. For example, input TotalValue 50
        /// with taxable 100, CGST 9 and SGST 9 yields 118.
        /// </summary>
        public IEnumerable<ExcelHSN> ConvertHSN1(IEnumerable<ExcelHSN> ListHSN)
        {
            if (ListHSN == null)
                return ListHSN;

            var HSN = ListHSN.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                            .Select(y => new ExcelHSN()
                                            {
                                                HSN = Convert.ToString(y.Key.HSN),
                                                Description = y.Key.Description,
                                                UQC = Convert.ToString(y.Key.UQC),
                                                TotalQuantity = y.Sum(z => z.TotalQuantity),
                                                TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.Cess),
                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                IGST = y.Sum(z => z.IGST),
                                                CGST = y.Sum(z => z.CGST),
                                                SGST = y.Sum(z => z.SGST),
                                                Cess = y.Sum(z => z.Cess)
                                            }).ToList();
            return HSN;
        }
        /// <summary>
        /// Merges rows through ConvertHSN and copies each merged row into a fresh ExcelHSN with the
        /// same values. The ?. gives null for null input. The copy is deferred, so fresh objects
        /// are created on every enumeration.
        /// </summary>
        public IEnumerable<ExcelHSN> GSTAPI_ConvertHSNtoHSN(List<ExcelHSN> ListHSN)
        {
            var lstHSN = ConvertHSN(ListHSN)?.Select(x => new ExcelHSN
            {
                HSN = x.HSN,
                UQC = x.UQC,
                Description = x.Description,
                TotalQuantity = x.TotalQuantity,
                TotalValue = x.TotalValue,
                TaxableValue = x.TaxableValue,
                CGST = x.CGST,
                SGST = x.SGST,
                IGST = x.IGST,
                Cess = x.Cess
            });
            return lstHSN;
        }
        /// <summary>
        /// Merges rows through ConvertHSN1 and prefixes each HSN with an apostrophe, so "1001"
        /// becomes "'1001" and a null or empty HSN becomes "'". Returns null for null input.
        /// </summary>
        public List<ExcelHSN> ConvertHSNtoHSNlst(List<ExcelHSN> ListHSN)
        {
            var lstHSN = ConvertHSN1(ListHSN)?.Select(x => new ExcelHSN
            {
                HSN = "'" + Convert.ToString(x.HSN),
                Description = x.Description,
                UQC = x.UQC,
                TotalQuantity = x.TotalQuantity,
                TotalValue = x.TotalValue,
                TaxableValue = x.TaxableValue,
                IGST = x.IGST,
                CGST = x.CGST,
                SGST = x.SGST,
                Cess = x.Cess
            })?.ToList();
            return lstHSN;
        }
        /// <summary>
        /// Builds the consolidated HSN list in three steps. ConvertHSNtoHSNlst merges the rows and
        /// adds the apostrophe prefix. Each HSN text is then normalised in place. A second merge
        /// follows, because normalising can give different rows the same key.
        /// </summary>
        public List<ExcelHSN> ConvertHSN_Conso_Lst(List<ExcelHSN> ListHSN)
        {
            var lstHSN = ConvertHSNtoHSNlst(ListHSN);
            lstHSN?.ForEach(x =>
            {
                // The case is decided after stripping the apostrophes. An HSN that is blank once
                // stripped becomes "'99". A five-character code gains a trailing apostrophe, so
                // "'12345" becomes "'12345'".
                if ((string.IsNullOrWhiteSpace(x.HSN))
                || (string.IsNullOrWhiteSpace(x.HSN.Replace("'", "").Trim())))
                    x.HSN = "'99";
                else if (x.HSN.Replace("'", "").Length == 5)
                    x.HSN = x.HSN + "'";

                // Codes longer than eight characters after stripping keep their first eight, with
                // one leading apostrophe, so "'1234567890" becomes "'12345678". A five-character
                // code from the step above still strips to length five here, so it is untouched.
                if (x.HSN.Replace("'", "").Length > 8)
                    x.HSN = $"'{x.HSN.Replace("'", "").Remove(8)}";
            });
            // Rows that now share HSN, UQC and Description are merged. For example, "'1234567801"
            // and "'1234567802" both become "'12345678" and sum into one row. TotalValue is
            // rebuilt from the taxable value and the four tax amounts.
            var lstCons = lstHSN?.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                .Select(y => new ExcelHSN()
                {
                    HSN = y.Key.HSN,
                    Description = y.Key.Description,
                    UQC = y.Key.UQC,
                    TotalQuantity = y.Sum(z => z.TotalQuantity),
                    TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.Cess),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGST = y.Sum(z => z.IGST),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    Cess = y.Sum(z => z.Cess)
                })?.ToList();
            return lstCons;
        }
        /// <summary>
        /// Maps apostrophe-prefixed ExcelHSN rows, such as those from ConvertHSN_Conso_Lst, into
        /// HSNsummaryJs ordered by hsn_sc. Rows whose HSN trims to a lone apostrophe, the form an
        /// empty HSN takes after ConvertHSNtoHSNlst, are dropped. HSNData and every HSN in it must
        /// be non-null, since Trim is called on it.
        /// </summary>
        public IEnumerable<HSNsummaryJs> ConvertHSNlstToHSNJSON(List<ExcelHSN> HSNData)
        {
            var lstXL = HSNData.Where(x => x.HSN.Trim() != "'");
            var lst = lstXL.Select(x => new HSNsummaryJs
            {
                hsn_sc = x.HSN,
                desc = x.Description,
                uqc = x.UQC,
                qty = Convert.ToDecimal(x.TotalQuantity),
                val = Convert.ToDecimal(x.TotalValue),
                txval = Convert.ToDecimal(x.TaxableValue),
                iamt = Convert.ToDecimal(x.IGST),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                csamt = Convert.ToDecimal(x.Cess),
            });
            // Filtering and sorting are deferred, so the caller's list is read again on each
            // enumeration.
            return lst.Where(x => x.hsn_sc.Trim() != "'").OrderBy(x => x.hsn_sc);
        }
        /// <summary>
        /// Merges the rows through ConvertHSN1, prefixes each hsn_sc with an apostrophe and drops
        /// rows left as just that apostrophe. For example, an HSN of "  " gives "'  ", which trims
        /// to "'" and is removed, while "1001" gives "'1001". HSNData must not be null, because the
        /// merge passes null through to Select.
        /// </summary>
        public IEnumerable<HSNsummaryJs> ConvertXLToHSNJSON(IEnumerable<ExcelHSN> HSNData)
        {
            var lstXL = ConvertHSN1(HSNData);
            var lst = lstXL.Select(x => new HSNsummaryJs
            {
                hsn_sc = "'" + x.HSN,
                desc = x.Description,
                uqc = x.UQC,
                qty = Convert.ToDecimal(x.TotalQuantity),
                val = Convert.ToDecimal(x.TotalValue),
                txval = Convert.ToDecimal(x.TaxableValue),
                iamt = Convert.ToDecimal(x.IGST),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                csamt = Convert.ToDecimal(x.Cess),
            });
            return lst.Where(x => x.hsn_sc.Trim() != "'");
        }

        #region Base Document Selection

        /// <summary>
        /// Picks the sales tax invoices to report. Cancelled numbers are dropped first. Each
        /// VoucherNo then keeps one document: a replacing version wins over the base one, and a
        /// supplementary version is used only when no base or earlier document holds that number.
        /// Debit notes with SuspendedDoc 1 and credit notes with iStatus 1 are removed from lstDocs
        /// itself, so the caller's list changes.
        /// </summary>
        public List<VoucherDocs> ConvertToBC_AllDocs(List<VoucherDocs> lstDocs)
        {
            // Each list is ordered by Convert.ToInt64(VoucherNo), so every VoucherNo in these
            // lists must parse as a 64-bit integer; otherwise FormatException or OverflowException
            // is thrown. One document can fall into more than one list, for example when it has
            // NumericPrefix 1 and AmendedDoc 1.
            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && x.NumericPrefix == 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
            && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            // A VoucherNo counts as cancelled when any sales tax invoice with that number has
            // iStatus 1. Removal below works by number, so every version sharing that number goes.
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE)
                .Select(x => x.VoucherNo).Distinct().ToList();
            var debitNotes = lstDocs.Where(x => x.SuspendedDoc == 1
                 && x.VoucherType == (int)ETransactionType.DEBIT_NOTE)
                .Select(x => x.VoucherNo).Distinct().ToList();
            var creditNotes = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == (int)ETransactionType.CREDIT_NOTE)
                .Select(x => x.VoucherNo).Distinct().ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            // These two calls remove from lstDocs every entry whose VoucherNo matches, whatever
            // its VoucherType.
            lstDocs.RemoveAll(x => debitNotes.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => creditNotes.Contains(x.VoucherNo));

            var lstStg1 = new HashSet<VoucherDocs>(baseInvoices);
            var lstStg2 = new HashSet<VoucherDocs>(replacingInvoices);

            // Base invoices whose number also has a replacing invoice are removed from lstStg1.
            // RemoveWhere matches on VoucherNo, so any other entry with that number goes too.
            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            // Supplementary invoices, then replacing invoices, are added only for numbers lstStg1
            // lacks, and this order decides ties. Trace: base 101 and 102, supplementary 101 and
            // 103, replacing 102. After the loop above, lstStg1 holds 101. The supplementary 103
            // is added, the supplementary 101 is skipped, and the replacing 102 is added. If a
            // supplementary and a replacing invoice share a missing number, the supplementary one
            // wins.
            foreach (var invoice in supplementaryInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }

            // The list order is whatever the HashSet yields, not a guaranteed sort by VoucherNo.
            return lstStg1.ToList();
        }
        /// <summary>
        /// Selects invoices for the B2CL section, using the same base, supplementary and replacing
        /// rules as ConvertToBC_AllDocs. Besides debit and credit notes, cancelled invoice numbers
        /// are also removed from the caller's lstDocs. When selectOnlyB2CL is true, invoices whose
        /// Value is in GSTCore.Instance.B2CSAllow are left out.
        /// </summary>
        public List<VoucherDocs> ConvertToB2CL(List<VoucherDocs> lstDocs, bool selectOnlyB2CL)
        {
            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && x.NumericPrefix == 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1)
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == ((int)ETransactionType.SALES_TAX_INVOICE))
                .Select(x => x.VoucherNo).ToList();
            var debitNotes = lstDocs.Where(x => x.SuspendedDoc == 1
                 && x.VoucherType == ((int)ETransactionType.DEBIT_NOTE))
                .Select(x => x.VoucherNo).ToList();
            var creditNotes = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == ((int)ETransactionType.CREDIT_NOTE))
                .Select(x => x.VoucherNo).ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => debitNotes.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => creditNotes.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));

            var lstStg1 = new HashSet<VoucherDocs>(baseInvoices);
            // lstStg2 is filled before the B2CSAllow filter below. The base-removal loop therefore
            // still sees replacing invoices that the filter drops from replacingInvoices, and
            // those are not added back by the last loop.
            var lstStg2 = new HashSet<VoucherDocs>(replacingInvoices);


            if (selectOnlyB2CL)
            {
                lstStg1.RemoveWhere(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));
                supplementaryInvoices.RemoveAll(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));
                replacingInvoices.RemoveAll(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));
            }

            // Only when some remaining candidate has Value 0 does every Value 0 entry still in
            // lstDocs, of any VoucherType, join both sets. Because they sit in lstStg2, the loop
            // below drops from lstStg1 every base invoice with a matching VoucherNo, including a
            // base invoice whose own Value is 0.
            if (lstStg1.Any(x => x.Value == 0))
            {
                lstStg1.UnionWith(lstDocs.Where(x => x.Value == 0));
                lstStg2.UnionWith(lstDocs.Where(x => x.Value == 0));
            }

            // Runs the same replacement and fill-in loops as ConvertToBC_AllDocs: replacing
            // numbers knock out base invoices, then supplementary and replacing invoices fill
            // numbers still missing, supplementary first.
            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            foreach (var invoice in supplementaryInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }

            return lstStg1.ToList();
        }
        /// <summary>
        /// Selects credit notes and sales tax invoices for the CDN section. Cancelled credit notes
        /// and cancelled invoices are dropped from their own lists, then the two families are
        /// merged with the same replace and fill-in rules. VoucherNo comparisons ignore
        /// VoucherType, so a credit note and an invoice with the same number affect each other.
        /// lstDocs is only read.
        /// </summary>
        public List<VoucherDocs> ConvertToCDN(List<VoucherDocs> lstDocs)
        {
            var baseCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE && x.NumericPrefix == 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1)
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelNotes = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == ((int)ETransactionType.CREDIT_NOTE))
                .Select(x => x.VoucherNo).ToList();

            baseCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));
            supplementaryCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));
            replacingCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));

            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && x.NumericPrefix == 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1)
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == ((int)ETransactionType.SALES_TAX_INVOICE))
                .Select(x => x.VoucherNo).ToList();
            var debitNotes = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == ((int)ETransactionType.DEBIT_NOTE))
                .Select(x => x.VoucherNo).ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));

            // combinedLst starts with base invoices, base, supplementary and replacing credit
            // notes, and replacing invoices. Supplementary invoices enter only through the fill-in
            // loop below.
            var combinedLst = new HashSet<VoucherDocs>(baseInvoices);
            combinedLst.UnionWith(baseCreditNotes);
            combinedLst.UnionWith(supplementaryCreditNotes);
            combinedLst.UnionWith(replacingInvoices);
            combinedLst.UnionWith(replacingCreditNotes);

            var lstStg2 = new HashSet<VoucherDocs>(replacingCreditNotes);
            lstStg2.UnionWith(replacingInvoices);

            // RemoveWhere clears every entry with the number, including the replacing and
            // supplementary documents already in combinedLst. The later loops put one back, and a
            // supplementary document is re-added before a replacing one. Trace: base credit note 7
            // and replacing credit note 7 both leave, then the replacing loop restores 7 from
            // replacingCreditNotes.
            foreach (var creditNotes in baseCreditNotes)
            {
                if (lstStg2.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.RemoveWhere(x => x.VoucherNo == creditNotes.VoucherNo);
            }
            foreach (var creditNotes in supplementaryCreditNotes)
            {
                if (!combinedLst.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.Add(creditNotes);
            }
            foreach (var creditNotes in replacingCreditNotes)
            {
                if (!combinedLst.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.Add(creditNotes);
            }

            // The invoice passes repeat this against the same lstStg2, so a replacing credit note
            // can remove a base invoice with the same number, and a replacing invoice can remove a
            // base credit note.
            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            foreach (var invoice in supplementaryInvoices)
            {
                if (!combinedLst.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!combinedLst.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.Add(invoice);
            }

            return combinedLst.ToList();
        }
        /// <summary>
        /// Collects documents for the HSN summary: base sales tax invoices, debit notes whose
        /// SuppliedBefore is not 1, and credit notes whose IClaimed is not 1. Each group loses the
        /// numbers cancelled within its own VoucherType. No amendment handling is done here, and
        /// lstDocs is not changed.
        /// </summary>
        public List<VoucherDocs> ConvertToHSN(List<VoucherDocs> lstDocs)
        {
            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && x.NumericPrefix == 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var baseDebitNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.DEBIT_NOTE && x.SuppliedBefore != 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var baseCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE && x.IClaimed != 1)
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();

            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE)
                .Select(x => x.VoucherNo).ToList();
            var cancelCredits = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == (int)ETransactionType.CREDIT_NOTE)
                .Select(x => x.VoucherNo).ToList();
            var cancelDebits = lstDocs.Where(x => x.iStatus == 1
                 && x.VoucherType == (int)ETransactionType.DEBIT_NOTE)
                .Select(x => x.VoucherNo).ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            baseDebitNotes.RemoveAll(x => cancelDebits.Contains(x.VoucherNo));
            baseCreditNotes.RemoveAll(x => cancelCredits.Contains(x.VoucherNo));

            // Documents are merged with HashSet union, so the result is not deduplicated by
            // VoucherNo.
            var combinedLst = new HashSet<VoucherDocs>(baseInvoices);
            combinedLst.UnionWith(baseDebitNotes);
            combinedLst.UnionWith(baseCreditNotes);

            return combinedLst.ToList();
        }
        /// <summary>
        /// Works like ConvertToBC_AllDocs, restricted to documents whose GSTIN is in gstinNos,
        /// which must not be null. The removal from lstDocs uses numbers found among those GSTINs
        /// but deletes every entry with such a number, whatever its GSTIN.
        /// </summary>
        public List<VoucherDocs> ConvertB2BSubLedger(List<VoucherDocs> lstDocs, List<string> gstinNos)
        {
            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && x.NumericPrefix == 1
            && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
            && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1) && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1 && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();

            // Cancelled, debit and credit number sets are gathered only from the listed GSTINs, so
            // a cancellation recorded under another GSTIN does not remove an invoice here.
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE)
                .Select(x => x.VoucherNo).Distinct().ToList();
            var debitNotes = lstDocs.Where(x => x.SuspendedDoc == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.DEBIT_NOTE)
                .Select(x => x.VoucherNo).Distinct().ToList();
            var creditNotes = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.CREDIT_NOTE)
                .Select(x => x.VoucherNo).Distinct().ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => debitNotes.Contains(x.VoucherNo));
            lstDocs.RemoveAll(x => creditNotes.Contains(x.VoucherNo));

            var lstStg1 = new HashSet<VoucherDocs>(baseInvoices);
            var lstStg2 = new HashSet<VoucherDocs>(replacingInvoices);

            // Replacement and fill-in run as in ConvertToBC_AllDocs, with replacing invoices
            // removing base ones and supplementary invoices added first.
            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            foreach (var invoice in supplementaryInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }

            return lstStg1.ToList();
        }
        /// <summary>
        /// Works like ConvertToCDN, restricted to documents whose GSTIN is in gstinNos. Every
        /// candidate and cancellation list carries the GSTIN test, and lstDocs is only read.
        /// </summary>
        public List<VoucherDocs> ConvertCDNSubLedger(List<VoucherDocs> lstDocs, List<string> gstinNos)
        {
            var baseCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE && x.NumericPrefix == 1
            && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE
            && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1) && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingCreditNotes = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.CREDIT_NOTE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1 && gstinNos.Contains(x.GSTIN))
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelNotes = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.CREDIT_NOTE)
                .Select(x => x.VoucherNo).ToList();

            baseCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));
            supplementaryCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));
            replacingCreditNotes.RemoveAll(x => cancelNotes.Contains(x.VoucherNo));

            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
            && x.NumericPrefix == 1 && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
            && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1) && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1 && gstinNos.Contains(x.GSTIN))
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE)
                .Select(x => x.VoucherNo).ToList();
            var debitNotes = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == (int)ETransactionType.DEBIT_NOTE)
                .Select(x => x.VoucherNo).ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));

            // Merging, replacement and fill-in follow ConvertToCDN step for step, with numbers
            // compared across credit notes and invoices.
            var combinedLst = new HashSet<VoucherDocs>(baseInvoices);
            combinedLst.UnionWith(baseCreditNotes);
            combinedLst.UnionWith(supplementaryCreditNotes);
            combinedLst.UnionWith(replacingInvoices);
            combinedLst.UnionWith(replacingCreditNotes);

            var lstStg2 = new HashSet<VoucherDocs>(replacingCreditNotes);
            lstStg2.UnionWith(replacingInvoices);

            foreach (var creditNotes in baseCreditNotes)
            {
                if (lstStg2.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.RemoveWhere(x => x.VoucherNo == creditNotes.VoucherNo);
            }
            foreach (var creditNotes in supplementaryCreditNotes)
            {
                if (!combinedLst.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.Add(creditNotes);
            }
            foreach (var creditNotes in replacingCreditNotes)
            {
                if (!combinedLst.Any(x => x.VoucherNo == creditNotes.VoucherNo))
                    combinedLst.Add(creditNotes);
            }

            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            foreach (var invoice in supplementaryInvoices)
            {
                if (!combinedLst.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!combinedLst.Any(x => x.VoucherNo == invoice.VoucherNo))
                    combinedLst.Add(invoice);
            }

            return combinedLst.ToList();
        }
        /// <summary>
        /// Selects B2CL invoices for the listed GSTINs. Unlike ConvertToB2CL, base invoices here
        /// are all sales tax invoices of those GSTINs, with no NumericPrefix test, and the
        /// B2CSAllow filter always applies. Cancelled numbers are removed from the caller's
        /// lstDocs.
        /// </summary>
        public List<VoucherDocs> ConvertB2CLSubLedger(List<VoucherDocs> lstDocs, List<string> gstinNos)
        {
            var baseInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var supplementaryInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
            && (x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1) && gstinNos.Contains(x.GSTIN))
                .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var replacingInvoices = lstDocs.Where(x => x.VoucherType == (int)ETransactionType.SALES_TAX_INVOICE
                   && x.AmendedDoc == 1 && x.AmendedDocDiffMonth != 1 && gstinNos.Contains(x.GSTIN))
                   .OrderBy(x => Convert.ToInt64(x.VoucherNo)).ToList();
            var cancelInvoices = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == ((int)ETransactionType.SALES_TAX_INVOICE))
                .Select(x => x.VoucherNo).ToList();
            var debitNotes = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == ((int)ETransactionType.DEBIT_NOTE))
                .Select(x => x.VoucherNo).ToList();
            var creditNotes = lstDocs.Where(x => x.iStatus == 1 && gstinNos.Contains(x.GSTIN)
                 && x.VoucherType == ((int)ETransactionType.CREDIT_NOTE))
                .Select(x => x.VoucherNo).ToList();

            baseInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            supplementaryInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            replacingInvoices.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));
            // After this call, lstDocs still holds documents of other GSTINs and non-cancelled
            // documents, which the zero-value step below reads.
            lstDocs.RemoveAll(x => cancelInvoices.Contains(x.VoucherNo));

            var lstStg1 = new HashSet<VoucherDocs>(baseInvoices);
            var lstStg2 = new HashSet<VoucherDocs>(replacingInvoices);

            lstStg1.RemoveWhere(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));
            supplementaryInvoices.RemoveAll(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));
            replacingInvoices.RemoveAll(x => GSTCore.Instance.B2CSAllow.Contains(x.Value));

            // Applies the same zero-value rule as ConvertToB2CL. The Value 0 entries are taken
            // from lstDocs without the GSTIN test.
            if (lstStg1.Any(x => x.Value == 0))
            {
                lstStg1.UnionWith(lstDocs.Where(x => x.Value == 0));
                lstStg2.UnionWith(lstDocs.Where(x => x.Value == 0));
            }

            // Replacing numbers remove base invoices, then supplementary and replacing invoices
            // fill the missing numbers in that order, as in ConvertToB2CL.
            foreach (var invoice in baseInvoices)
            {
                if (lstStg2.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.RemoveWhere(x => x.VoucherNo == invoice.VoucherNo);
            }
            foreach (var invoice in supplementaryInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }
            foreach (var invoice in replacingInvoices)
            {
                if (!lstStg1.Any(x => x.VoucherNo == invoice.VoucherNo))
                    lstStg1.Add(invoice);
            }

            return lstStg1.ToList();
        }
        #endregion Base Document Selection
    }
}

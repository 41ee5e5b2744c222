/*
 * Turns prepared GSTR1 invoice rows into arrays of JSON-shaped objects for the advance-adjustment,
 * credit/debit note (registered and unregistered), their "D"-flagged amendment variants, and HSN
 * summary sections. Most methods follow one path: cut PlaceofSupply to two characters, group rows
 * on a key, sum the money fields of each group, map to the output type, then sort on keys passed
 * through PadNumbers. The methods share no state; each works only on the array it is given and
 * returns a new array. They differ in whether truncation happens before or after grouping, and in
 * which fields feed the group key and the sort.
 */
#region references
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Common.UI;
using DradeVel.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using DradeVel.BL;
using System.Web.Script.Serialization;
using DradeVel.IXVEBEX;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using System.Web;

using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models;
using Newtonsoft.Json.Linq;
using System.ServiceModel.Dispatcher;
#endregion

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Groups advance-adjustment rows by place of supply and rate, summing the adjusted amount,
        /// CGST, SGST, IGST and Cess within each group. An empty input gives an empty array.
        /// </summary>
        private static ATADJJs[] GenerateATPAYJSONFormat(TelbeDex.ATADJInvoices[] invoicesToPrepare)
        {
            // The group key uses the untrimmed PlaceofSupply, so rows whose values differ only
            // after the second character become separate groups. Those groups can then end up
            // sharing the same two-character pos.
            var GroupInvoices = invoicesToPrepare.GroupBy(z => new { z.PlaceofSupply, z.Rate }).Select(y => new TelbeDex.ATADJInvoices
            {
                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                Rate = Convert.ToDouble(y.Key.Rate),
                AdjAmount = y.Sum(z => z.AdjAmount),
                CGSTAmount = y.Sum(z => z.CGSTAmount),
                SGSTAmount = y.Sum(z => z.SGSTAmount),
                IGSTAmount = y.Sum(z => z.IGSTAmount),
                Cess = y.Sum(z => z.Cess)
            }).ToArray();

            // Converts the double totals to decimal, which fixes the numeric type that is
            // serialized for each field.
            var invoices = GroupInvoices.Select(x => new ATADJJs()
            {
                pos = x.PlaceofSupply,
                rt = Convert.ToDecimal(x.Rate),
                ad_amt = Convert.ToDecimal(x.AdjAmount),
                camt = Convert.ToDecimal(x.CGSTAmount),
                samt = Convert.ToDecimal(x.SGSTAmount),
                iamt = Convert.ToDecimal(x.IGSTAmount),
                csamt = Convert.ToDecimal(x.Cess)
            }).ToList();

            // Runs after grouping and changes pos only on the output objects. A value such as "
            // 07-ABC" becomes "07", while "7" or an empty value is left as it is.
            invoices.ForEach(x =>
            {
                if ((!string.IsNullOrWhiteSpace(x.pos)) && x.pos.Trim().Length > 2)
                {
                    x.pos = x.pos.Trim().Remove(2);
                }
            });
            // Orders the rows by the key that PadNumbers returns for pos, not by the raw string.
            var orderedinvoices = invoices.OrderBy(x => PadNumbers(x.pos));

            return orderedinvoices.ToArray();
        }

        /// SECTION 9B
        private static CDNRJs[] GenerateCDNRJSONFormat(DradeVel.DataStructs.CDNRCDNURInvoices[] invoicesToPrepare)
        {
            // Shortens PlaceofSupply before grouping, so rows whose first two characters match can
            // fall into the same group when the rest of the key also matches.
            Array.ForEach(invoicesToPrepare, x =>
            {
                if ((!string.IsNullOrWhiteSpace(x.PlaceofSupply)) && x.PlaceofSupply.Trim().Length > 2)
                {
                    x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                }
            });
            // The key holds every note-level field plus Rate, so one output row is made per note
            // and rate. Only TaxableValue and the four tax amounts are summed. DocType is trimmed
            // after grouping, so values that differ only in surrounding spaces stay in separate
            // groups.
            var groupedinvoices = invoicesToPrepare.GroupBy(x => new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.ReverseCharge, x.iPlaceofSupply, x.JSONURType }).Select(y => new DradeVel.DataStructs.CDNRCDNURInvoices
            {
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                InvValue = y.Key.InvValue,
                PlaceofSupply = y.Key.PlaceofSupply,
                DocType = y.Key.DocType.Trim(),
                AdjInvNo = y.Key.AdjInvNo,
                AdjInvDate = y.Key.AdjInvDate,
                GSTIN = y.Key.GSTIN,
                ReasonIssueNote = y.Key.ReasonIssueNote,
                PreGST = y.Key.PreGST,
                ReverseCharge = y.Key.ReverseCharge,
                iPlaceofSupply = y.Key.iPlaceofSupply,
                JSONURType = y.Key.JSONURType,
                Rate = Convert.ToDouble(y.Key.Rate),
                TaxableValue = y.Sum(z => z.TaxableValue),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                IGST = y.Sum(z => z.IGST),
                Cess = y.Sum(z => z.Cess)
            });

            // val is rebuilt from the summed parts rather than taken from InvValue. For example,
            // 1000 taxable + 90 CGST + 90 SGST + 0 IGST + 0 Cess gives 1180. Rows are sorted by
            // ctin, then note number, note type and note date, each through PadNumbers.
            var invoices = groupedinvoices.Select(x => new CDNRJs()
            {
                ctin = x.GSTIN,
                ntty = x.DocType,
                nt_num = x.InvNo,
                nt_dt = x.InvDate,
                inum = x.AdjInvNo,
                idt = x.AdjInvDate,
                val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                rt = Convert.ToDecimal(x.Rate),
                txval = Convert.ToDecimal(x.TaxableValue),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                iamt = Convert.ToDecimal(x.IGST),
                csamt = Convert.ToDecimal(x.Cess),
                p_gst = x.PreGST,
                pos = x.PlaceofSupply,
                rchrg = x.ReverseCharge,
                inv_typ = x.JSONURType
            }).OrderBy(x => PadNumbers(x.ctin)).ThenBy(x => PadNumbers(x.nt_num)).ThenBy(x => PadNumbers(x.ntty)).ThenBy(x => PadNumbers(x.nt_dt));
            return invoices.ToArray();
        }

        /// <summary>
        /// Maps amendment report rows one to one with flag "D" and does no grouping. The val total
        /// is computed the same way as in the registered-note method, and the sort uses the same
        /// four keys.
        /// </summary>
        private static CDNRJs[] GenerateCDNRAmendmentsJSONFormat(DradeVel.DataStructs.GSTR1Report[] invoicesToPrepare)
        {
            var invoices = (from x in invoicesToPrepare
                            select new CDNRJs()
                            {
                                flag = "D",
                                ctin = x.GSTIN,
                                ntty = x.Document,
                                nt_num = x.InvNo,
                                nt_dt = x.InvDate,
                                inum = x.inum,
                                idt = x.idt,
                                val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGST),
                                samt = Convert.ToDecimal(x.SGST),
                                iamt = Convert.ToDecimal(x.IGST),
                                csamt = Convert.ToDecimal(x.Cess),
                                p_gst = x.p_gst
                            }).OrderBy(x => PadNumbers(x.ctin)).ThenBy(x => PadNumbers(x.nt_num)).ThenBy(x => PadNumbers(x.ntty)).ThenBy(x => PadNumbers(x.nt_dt));
            // Distinct runs after sorting and uses the default equality of CDNRJs.
            return invoices.Distinct().ToArray();
        }

        /// <summary>
        /// Follows the same steps as the registered-note method but has no GSTIN. JSONURType and
        /// JsonNoteSupplyType join the group key, and ReverseCharge is dropped from it.
        /// </summary>
        private static CDNURJs[] GenerateCDNURJSONFormat(DradeVel.DataStructs.CDNRCDNURInvoices[] invoicesToPrepare)
        {
            Array.ForEach(invoicesToPrepare, x =>
            {
                if ((!string.IsNullOrWhiteSpace(x.PlaceofSupply)) && x.PlaceofSupply.Trim().Length > 2)
                {
                    x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                }
            });

            // Every field except the amounts is part of the key, so each note and rate pair yields
            // one output row.
            var groupedinvoices = invoicesToPrepare.GroupBy(x => new
            {
                x.InvNo,
                x.Rate,
                x.InvDate,
                x.PlaceofSupply,
                x.JSONURType,
                x.JsonNoteSupplyType,
                x.DocType,
                x.InvValue,
                x.AdjInvNo,
                x.AdjInvDate,
                x.ReasonIssueNote,
                x.PreGST,
                x.iPlaceofSupply,

            }).Select(y => new DradeVel.DataStructs.CDNRCDNURInvoices
            {
                InvNo = y.Key.InvNo,
                InvDate = y.Key.InvDate,
                InvValue = y.Key.InvValue,
                PlaceofSupply = y.Key.PlaceofSupply,
                DocType = y.Key.DocType,
                AdjInvNo = y.Key.AdjInvNo,
                AdjInvDate = y.Key.AdjInvDate,
                JSONURType = y.Key.JSONURType,
                JsonNoteSupplyType = y.Key.JsonNoteSupplyType,
                ReasonIssueNote = y.Key.ReasonIssueNote,
                PreGST = y.Key.PreGST,
                iPlaceofSupply = y.Key.iPlaceofSupply,
                Rate = Convert.ToDouble(y.Key.Rate),
                TaxableValue = y.Sum(z => z.TaxableValue),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                IGST = y.Sum(z => z.IGST),
                Cess = y.Sum(z => z.Cess)
            });

            // val is again the sum of the taxable value, CGST, SGST, IGST and Cess. Sorting is by
            // note number, then note type, the typ field and note date, each through PadNumbers.
            var invoices = groupedinvoices.Select(x => new CDNURJs()
            {
                typ = x.JSONURType,
                ntty = x.DocType,
                inum = x.AdjInvNo,
                idt = x.AdjInvDate,
                nt_num = x.InvNo,
                nt_dt = x.InvDate,
                val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                rt = Convert.ToDecimal(x.Rate),
                txval = Convert.ToDecimal(x.TaxableValue),
                iamt = Convert.ToDecimal(x.IGST),
                camt = Convert.ToDecimal(x.CGST),
                samt = Convert.ToDecimal(x.SGST),
                csamt = Convert.ToDecimal(x.Cess),
                p_gst = x.PreGST,
                pos = x.PlaceofSupply
            }).OrderBy(x => PadNumbers(x.nt_num)).ThenBy(x => PadNumbers(x.ntty)).ThenBy(x => PadNumbers(x.typ)).ThenBy(x => PadNumbers(x.nt_dt));
            return invoices.ToArray();
        }
        /// <summary>
        /// Maps amendment rows one to one with flag "D" and no grouping. The sort keys are the same
        /// as in the unregistered-note method, and Distinct again uses the default equality of
        /// CDNURJs.
        /// </summary>
        private static CDNURJs[] GenerateCDNURAmendmentsJSONFormat(DradeVel.DataStructs.GSTR1Report[] invoicesToPrepare)
        {
            var invoices = (from x in invoicesToPrepare
                            select new CDNURJs()
                            {
                                flag = "D",
                                typ = x.typ,
                                ntty = x.Document,
                                nt_num = x.InvNo,
                                nt_dt = x.InvDate,
                                inum = x.inum,
                                idt = x.idt,
                                val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                iamt = Convert.ToDecimal(x.IGST),
                                csamt = Convert.ToDecimal(x.Cess),
                                p_gst = x.p_gst
                            }).OrderBy(x => PadNumbers(x.nt_num)).ThenBy(x => PadNumbers(x.ntty)).ThenBy(x => PadNumbers(x.typ)).ThenBy(x => PadNumbers(x.nt_dt));
            // Duplicates are removed after ordering, so the array keeps the sorted sequence of the
            // entries that remain.
            return invoices.Distinct().ToArray();
        }

        /// <summary>
        /// Copies each HSN row field for field into the spreadsheet-style HSN type and turns HSN
        /// and UQC into strings. Nothing is grouped, summed or reordered.
        /// </summary>
        private static G2ExcelHSN[] DoDocumentIdToHSN(DradeVel.DataStructs.G2OnlineHSN[] hsnDocument)
        {
            return hsnDocument.Select(y => new G2ExcelHSN()
            {
                HSN = Convert.ToString(y.HSN),
                Description = y.Description,
                UQC = Convert.ToString(y.UQC),
                Rate = y.Rate,
                TotalQuantity = y.TotalQuantity,
                TotalValue = y.TotalValue,
                TaxableValue = y.TaxableValue,
                IGST = y.IGST,
                CGST = y.CGST,
                SGST = y.SGST,
                Cess = y.Cess,
            }).ToArray();
        }
        /// <summary>
        /// Builds the HSN summary only from rows whose BusinessType equals "B2CS" exactly, so the
        /// match is case-sensitive and other business types are left out.
        /// </summary>
        private static G2ExcelHSN[] GenerateHSNJSONFormat(TelbeDex.B2BB2CEXPInvoices[] invoices)
        {
            G2ExcelHSN[] document = null;
            B2BB2CEXPInvoices[] B2CSInvoice = invoices.Where(X => X.BusinessType == "B2CS").ToArray();
            // The first pass groups on the raw HSN, Units, Product and Rate values. TotalValue is
            // the taxable value plus all taxes, so a group with 500 taxable, 45 CGST and 45 SGST
            // gets 590.
            document = B2CSInvoice.GroupBy(x => new { x.HSN, x.Units, x.Product, x.Rate }).Select(y => new DradeVel.DataStructs.G2ExcelHSN
            {
                HSN = Convert.ToString(y.Key.HSN),
                Description = y.Key.Product,
                UQC = Convert.ToString(y.Key.Units),
                Rate = y.Key.Rate,
                TotalQuantity = y.Sum(z => z.Quantity),
                TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGSTAmount) + y.Sum(z => z.CGSTAmount) + y.Sum(z => z.SGSTAmount) + y.Sum(z => z.Cess),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGSTAmount),
                CGST = y.Sum(z => z.CGSTAmount),
                SGST = y.Sum(z => z.SGSTAmount),
                Cess = y.Sum(z => z.Cess),
            }).ToArray();

            // The second pass groups again after HSN and Units have become strings, merging groups
            // whose converted key fields match. The result is returned in group order with no sort
            // applied.
            var ordereddocument = document.GroupBy(x => new { x.HSN, x.UQC, x.Description, x.Rate }).Select(y => new DradeVel.DataStructs.G2ExcelHSN
            {
                HSN = y.Key.HSN,
                Description = y.Key.Description,
                UQC = y.Key.UQC,
                Rate = y.Key.Rate,
                TotalQuantity = y.Sum(z => z.TotalQuantity),
                TotalValue = y.Sum(z => z.TotalValue),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGST),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                Cess = y.Sum(z => z.Cess),
            });
            return ordereddocument.ToArray();
        }

        /// <summary>
        /// Regroups HSN amendment rows by HSN, UQC, Description and Rate. TotalValue is recomputed
        /// from the taxable value and the taxes, so any TotalValue already on the input rows is not
        /// used in this first pass.
        /// </summary>
        private static G2ExcelHSN[] GenerateHSNAmendmentsJSONFormat(DradeVel.DataStructs.G2ExcelHSN[] invoices)
        {
            G2ExcelHSN[] document1 = null;
            document1 = invoices.GroupBy(x => new { x.HSN, x.UQC, x.Description, x.Rate }).Select(y => new DradeVel.DataStructs.G2ExcelHSN
            {
                HSN = Convert.ToString(y.Key.HSN),
                Description = y.Key.Description,
                UQC = Convert.ToString(y.Key.UQC),
                Rate = y.Key.Rate,
                TotalQuantity = y.Sum(z => z.TotalQuantity),
                TotalValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.IGST) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.Cess),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGST),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                Cess = y.Sum(z => z.Cess),

            }).ToArray();
            // The second grouping sums the recomputed totals. Rows whose HSN is null or whitespace
            // are then dropped, and the rest are ordered by the PadNumbers key of HSN.
            var ordereddocument = document1.GroupBy(x => new { x.HSN, x.UQC, x.Description, x.Rate }).Select(y => new DradeVel.DataStructs.G2ExcelHSN
            {
                HSN = Convert.ToString(y.Key.HSN),
                Description = y.Key.Description,
                UQC = Convert.ToString(y.Key.UQC),
                Rate = y.Key.Rate,
                TotalQuantity = y.Sum(z => z.TotalQuantity),
                TotalValue = y.Sum(z => z.TotalValue),
                TaxableValue = y.Sum(z => z.TaxableValue),
                IGST = y.Sum(z => z.IGST),
                CGST = y.Sum(z => z.CGST),
                SGST = y.Sum(z => z.SGST),
                Cess = y.Sum(z => z.Cess),
            }).Where(x => !string.IsNullOrWhiteSpace(x.HSN)).OrderBy(x => PadNumbers(x.HSN));
            // Returns an empty array when every row lacks an HSN or when the input is empty.
            return ordereddocument.ToArray();
        }
    }
}

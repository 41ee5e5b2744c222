/*
 * Turns the purchase-note and advance rows read from the books into the GSTR-4 utility's Excel
 * tables and their JSON rows. Build filters the note rows and rewrites them in place through
 * SetSupplyDetails, then groups them twice, registered and unregistered, projecting each group
 * once to an Excel row and once to a JSON row on the same key. Advances does the same for received
 * and adjusted advances. Excel rows keep first-seen group order; JSON rows are sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-4 utility's note and advance tables for the web export (GSTR4OfflineW), by the
    /// rules the desktop window's selectors apply (wndGSTR4ExcelCSVJSON's InvoiceSelectors):
    /// purchase notes only, the supply type from the place of supply against the company's
    /// state, reverse charge from the product category, the note's value rebuilt from its
    /// parts; registered notes (CDNR) and unregistered or import notes (CDNUR); advances summed
    /// per place of supply, rate and supply type. The notes' JSON rows keep the rows' texts (note
    /// type, pre-GST, supply type, reverse charge): the web export puts them in the JSON's form
    /// through GSTR4OfflineW.JsonExcelRowUpdates's UpdateCDNRInvoicesForJson/UpdateCDNURInvoicesForJson.
    /// </summary>
    public class GSTR4OfflineNotes
    {
        public List<ExcelGSTR4CDNRInvoices> CDNR = new List<ExcelGSTR4CDNRInvoices>();
        public List<ExcelGSTR4CDNURInvoices> CDNUR = new List<ExcelGSTR4CDNURInvoices>();
        public List<ExcelGSTR4ATADJInvoices> AT = new List<ExcelGSTR4ATADJInvoices>();
        public List<ExcelGSTR4ATADJInvoices> ATADJ = new List<ExcelGSTR4ATADJInvoices>();
        /// <summary>
        /// The JSON lists come from the same groups as the Excel lists above, so each JSON row has
        /// an Excel twin; only the order and the tax amounts differ.
        /// </summary>
        public List<CDNRG4Js> CDNRJson = new List<CDNRG4Js>();
        public List<CDNURG4Js> CDNURJson = new List<CDNURG4Js>();
        public List<ATADJG4Js> ATJson = new List<ATADJG4Js>();
        public List<ATADJG4Js> ATADJJson = new List<ATADJG4Js>();

        static void SetSupplyDetails(CDNRCDNURInvoices x, int iPrefPlaceofSupply)
        {
            // Only the exact text "Reverse Charge" gives "Yes"; any other category, null included,
            // gives "No".
            x.ReverseCharge = x.ProdCategory == "Reverse Charge" ? "Yes" : "No";
            // Equal to the company's state code passed in means intra-state; any other code, 0
            // included, means inter-state.
            x.SupplyType = x.iPlaceofSupply == iPrefPlaceofSupply ? "Intra State" : "Inter State";
            // A row with neither taxable value nor rate uses its stored value plus cess for both
            // fields: InvValue 500 and Cess 10 give 510 for each.
            if (x.TaxableValue == 0 && x.Rate == 0)
            {
                x.InvValue = x.InvValue + x.Cess;
                x.TaxableValue = x.InvValue;
            }
            else
            {
                // Otherwise the stored value is replaced by the sum of parts: 1000 taxable, 90
                // CGST, 90 SGST and no IGST or cess give 1180.
                x.InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess;
            }
        }

        public static GSTR4OfflineNotes Build(List<CDNRCDNURInvoices> lstNotes, List<ATADJInvoices> lstAT, List<ATADJInvoices> lstATADJ, int iPrefPlaceofSupply)
        {
            GSTR4OfflineNotes objNotes = new GSTR4OfflineNotes();
            // Sales notes and rows whose iStatus is not 1 are dropped before anything else.
            List<CDNRCDNURInvoices> lst = lstNotes.Where(x => x.Document != "CN-Sales" && x.Document != "DN-Sales" && x.iStatus == 1).ToList();
            // These are the caller's row objects, changed in place, so a second Build over the
            // same rows would add Cess to InvValue again where TaxableValue and Rate are both 0.
            lst.ForEach(x => SetSupplyDetails(x, iPrefPlaceofSupply));

            // CDNR takes B2B rows whose PurType is not 1. InvValue and Rate are in the key and
            // InvValue is rebuilt per row, so lines of one note merge only when they share rate
            // and rebuilt value; TaxableValue and Cess are then summed.
            var lstCDNR = lst.Where(x => x.BusinessType == "B2B" && x.PurType != 1)
                .GroupBy(x => new { x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.SupplyType, x.ReverseCharge, x.InvValue, x.Rate }).ToList();
            objNotes.CDNR = lstCDNR.Select(y => new ExcelGSTR4CDNRInvoices() { GSTIN = y.Key.GSTIN, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, AdjInvNo = y.Key.AdjInvNo, AdjInvDate = y.Key.AdjInvDate, DocType = y.Key.DocType, SupplyType = y.Key.SupplyType, ReverseCharge = y.Key.ReverseCharge, InvValue = y.Key.InvValue, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
            // Unlike the Excel row, the JSON row also sums CGST, SGST and IGST amounts; rows are
            // sorted by counterparty GSTIN, then note number.
            objNotes.CDNRJson = lstCDNR.Select(y => new CDNRG4Js() { flag = "A", ctin = y.Key.GSTIN, nt_num = y.Key.InvNo, nt_dt = y.Key.InvDate, inum = y.Key.AdjInvNo, idt = y.Key.AdjInvDate, ntty = y.Key.DocType, p_gst = y.Key.PreGST, sply_ty = y.Key.SupplyType, rchrg = y.Key.ReverseCharge, val = y.Key.InvValue, rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGST), samt = y.Sum(z => z.SGST), iamt = y.Sum(z => z.IGST), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.ctin).ThenBy(x => x.nt_num).ToList();

            // CDNUR takes IMP and B2C rows plus the B2B rows with PurType 1 that CDNR leaves out;
            // GSTIN is not in the key, InwardSupplyType is.
            var lstCDNUR = lst.Where(x => x.BusinessType == "IMP" || x.BusinessType == "B2C" || (x.BusinessType == "B2B" && x.PurType == 1))
                .GroupBy(x => new { x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.SupplyType, x.InwardSupplyType, x.InvValue, x.Rate }).ToList();
            objNotes.CDNUR = lstCDNUR.Select(y => new ExcelGSTR4CDNURInvoices() { InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, AdjInvNo = y.Key.AdjInvNo, AdjInvDate = y.Key.AdjInvDate, DocType = y.Key.DocType, SupplyType = y.Key.SupplyType, InwardSupplyType = y.Key.InwardSupplyType, InvValue = y.Key.InvValue, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
            objNotes.CDNURJson = lstCDNUR.Select(y => new CDNURG4Js() { flag = "A", nt_num = y.Key.InvNo, nt_dt = y.Key.InvDate, inum = y.Key.AdjInvNo, idt = y.Key.AdjInvDate, ntty = y.Key.DocType, p_gst = y.Key.PreGST, typ = y.Key.InwardSupplyType, sply_ty = y.Key.SupplyType, val = y.Key.InvValue, rt = y.Key.Rate, txval = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGST), samt = y.Sum(z => z.SGST), iamt = y.Sum(z => z.IGST), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.nt_num).ToList();

            // ATJson and ATADJJson are filled through the out parameter by the same call that
            // returns the Excel rows.
            objNotes.AT = Advances(lstAT, out objNotes.ATJson);
            objNotes.ATADJ = Advances(lstATADJ, out objNotes.ATADJJson);
            return objNotes;
        }

        static List<ExcelGSTR4ATADJInvoices> Advances(List<ATADJInvoices> lstAdvances, out List<ATADJG4Js> lstJson)
        {
            // Rows with the same place of supply, rate and supply type become one row, whatever
            // document they came from.
            var lst = lstAdvances.Where(x => x.iStatus == 1).GroupBy(x => new { x.PlaceofSupply, x.Rate, x.SupplyType }).ToList();
            // pos keeps the first two characters of the trimmed place of supply, so "29-Name"
            // gives "29"; sply_ty keeps the first five in upper case, so "Inter State" gives
            // "INTER". Blank or already short values pass through as stored, untrimmed and not
            // upper-cased. ad_amt is the summed taxable value.
            lstJson = lst.Select(y => new ATADJG4Js() { flag = "A", pos = string.IsNullOrWhiteSpace(y.Key.PlaceofSupply) || y.Key.PlaceofSupply.Trim().Length <= 2 ? y.Key.PlaceofSupply : y.Key.PlaceofSupply.Trim().Remove(2), sply_ty = string.IsNullOrWhiteSpace(y.Key.SupplyType) || y.Key.SupplyType.Trim().Length <= 5 ? y.Key.SupplyType : y.Key.SupplyType.Trim().Remove(5).ToUpper(), rt = y.Key.Rate, ad_amt = y.Sum(z => z.TaxableValue), camt = y.Sum(z => z.CGSTAmount), samt = y.Sum(z => z.SGSTAmount), iamt = y.Sum(z => z.IGSTAmount), csamt = y.Sum(z => z.Cess) })
                .OrderBy(x => x.pos).ToList();
            // The Excel rows keep the full place-of-supply and supply-type texts, in group order.
            return lst.Select(y => new ExcelGSTR4ATADJInvoices() { PlaceofSupply = y.Key.PlaceofSupply, SupplyType = y.Key.SupplyType, Rate = y.Key.Rate, TaxableValue = y.Sum(z => z.TaxableValue), Cess = y.Sum(z => z.Cess), Action = "Add" }).ToList();
        }
    }
}

/*
 * Turns the rows ticked in the review grids into the sections of a purchase return, uploads them,
 * and can save the ticked statuses. GenerateJson builds the sections in a fixed order: own
 * invoices, then matched, mismatched and deleted report invoices, then self invoices, imports,
 * advances paid and adjusted, registered and unregistered notes, nil-rated supplies and the HSN
 * summary. Each section reads one grid's checked rows, keeps the source rows whose keys match,
 * stamps them with the grid Status, groups them into output lines and stores them in that
 * section's list. Sections pass selections on through lstDataHsn, lstDataHsnUR and the leftover
 * matched, mismatched and deleted lists, so later sections rely on earlier ones having run. The
 * upload happens only when some section matched source data.
 */
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using TelsaRix.Schema.Models.GSTR2;
using Focus.TranSettings.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FConvert = Focus.Common.DataStructs.FConvert;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2A
    {      
        /// <summary>
        /// Builds every section of the purchase return from the rows ticked in the review grids,
        /// uploads them through objBLG2 and returns that call's message. It returns null whenever
        /// it stops early: a grid read returns null, nothing valid was selected, the upload returns
        /// null, or an exception is caught.
        /// </summary>
        string GenerateJson(bool bOffline)
        {
            // sMessage stays empty until the upload assigns it, and it is the value returned on
            // the normal path. Every early exit returns null directly, so a caller can tell a run
            // that reached the upload (non-null) from one that stopped.
            string sMessage = string.Empty;
            // bIsvalidStatus records whether any section matched a ticked row to its source rows.
            // Inside the try it starts false and is only ever raised to true, never lowered again.
            bool bIsvalidStatus;
            // lstSelectedDataJs collects the ticked rows whose statuses are saved at the end. The
            // other three hold the matched, mismatched and deleted grid selections. Each is read
            // whole, loses its B2B rows to the invoice sections and later its CDN rows to the note
            // sections.
            List<SelectedData> lstSelectedDataJs, lstMatchedData, lstMismatchedData, lstDeletedData;
            List<B2BG2Js> lstInvoiceJs;
            List<IMPGG2Js> lstImportAG;
            List<IMPSG2Js> lstImportAS;
            List<APG2Js> lstAdvancePR;
            List<APADJG2Js> lstAdvanceAR;
            List<CDNRG2Js> lstCDNR;
            List<CDNURG2Js> lstCDNUR;
            List<NILG2Js> lstNilRated;
            List<B2BG2Js> lstSelfInvList;
            List<HSNsummaryG2Js> lstHSNTablejs;
            List<G2ExcelHSN> lstHSNJsexcel;
            try
            {
                // Starting at false means a run where every section finds nothing reaches the
                // check before the upload with false and stops there with an error message.
                bIsvalidStatus = false;

                // The wait cursor covers the whole build and the upload. The using block ends
                // before the catch clause runs, so the cursor is restored on every early return
                // inside the block. It is also restored before the exception message box appears.
                using (var wait = new OverrideCursor(Cursors.Wait))
                {
                    // The selection list starts empty so that the Concat calls below can always
                    // append to it, even when earlier sections contribute nothing.
                    lstSelectedDataJs = new List<SelectedData>();
                    // lstDataHsn gathers the invoice, import and nil-rated selections. It drives
                    // the registered-note lookup and picks the purchase-side HSN lines.
                    List<SelectedData> lstDataHsn = new List<SelectedData>();
                    // lstDataHsnUR gathers the reverse-charge and import selections. It drives the
                    // unregistered-note lookup and decides which HSN return rows are taken in the
                    // first pass.
                    List<SelectedData> lstDataHsnUR = new List<SelectedData>();
                    // lstData is reused by every section as the current grid's selection and is
                    // overwritten each time a new grid is read, so each section must finish with
                    // it before the next read.
                    List<SelectedData> lstData = new List<SelectedData>();
                    lstMatchedData = new List<SelectedData>();
                    lstMismatchedData = new List<SelectedData>();
                    lstDeletedData = new List<SelectedData>();

                    //Invoice
                    lstInvoiceJs = new List<B2BG2Js>();
                    // A null result from this grid read ends the method with null before any
                    // section is built. An empty list only means this section contributes nothing.
                    lstData = GetCheckedVnoVTypeBType(fgDAAccounts);
                    if (lstData == null)
                        return null;
                    // The invoice selection is appended to lstDataHsn whether or not any of it
                    // matches lstB2BJs. Ticked invoices can therefore still find their notes and
                    // HSN lines even when no invoice row matched.
                    lstDataHsn = lstDataHsn.Concat(lstData).ToList();

                    //INVOICES
                    if (lstData != null && lstData.Count > 0)
                    {
                        List<B2BIMPRCMInvoices> lstValidIN = new List<B2BIMPRCMInvoices>();
                        // Rows are matched on VType and InvNo together. The result holds the same
                        // objects as lstB2BJs. The flag, elg, PlaceofSupply and InvType values
                        // written below therefore stay on those shared rows after this method
                        // returns, and a later call sees them.
                        lstValidIN = lstB2BJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidIN.Count() > 0)
                        {
                            // The flag is raised only after a source row is found. Ticked rows
                            // that match nothing do not, on their own, allow the upload.
                            bIsvalidStatus = true;
                            // The selection is added to the saved list only when it matched, so
                            // ticks here that found no invoice are not saved by this section.
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();

                            List<B2BG2Js> inv = new List<B2BG2Js>();
                            // Indexing [0] cannot fail here because lstValidIN was filtered on the
                            // same VType and InvNo match. If a voucher was ticked more than once,
                            // the first grid row's Status wins.
                            lstValidIN.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            // These placeholder objects carry only InvNo and VType. They serve as
                            // the distinct voucher keys for the eligibility pass and are not used
                            // after it.
                            List<B2BIMPRCMInvoices> lstIMTransFiltered = lstValidIN.GroupBy(y => new { y.InvNo, y.VType })
                            .Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                            int nCTR = 0;
                            foreach (var item in lstIMTransFiltered)
                            {
                                nCTR = 0;
                                // lstaccountstransd keeps the lstValidIN order. The row that gets
                                // an Eligibility value is therefore the voucher's first row in
                                // lstValidIN. When that voucher's rows are adjacent, the copy loop
                                // below starts its run from the same row.
                                List<B2BIMPRCMInvoices> lstaccountstransd = lstValidIN.Where(x => x.VType == item.VType &&
                                    x.InvNo == item.InvNo).ToList();
                                foreach (var itemacc in lstaccountstransd)
                                {
                                    // nCTR never changes and the inner loop breaks after its first
                                    // pass, so Eligibility runs only on the first row of each
                                    // (VType, InvNo) pair. The other rows of that voucher get
                                    // their value from the loop below.
                                    if (nCTR == 0)
                                        itemacc.elg = objBLG2.Eligibility(itemacc.ProdType, itemacc.ProdCategory, itemacc.TypeofPurchase);
                                    break;
                                }
                            }
                            // This copies the first row's elg to the following rows of the same
                            // voucher, but only while those rows are adjacent in lstValidIN. A row
                            // separated from its voucher's first row keeps whatever elg it already
                            // had. Since elg is part of the grouping key below, a differing value
                            // splits one invoice into separate output lines.
                            var prevvType = 0; var prevvInvNo = string.Empty; var elg = string.Empty;
                            foreach (var let in lstValidIN)
                            {
                                // The starting values 0 and an empty string stand for no voucher
                                // yet. The first row always opens a new run unless it has VType 0
                                // and an empty InvNo.
                                if (prevvType == let.VType && prevvInvNo == let.InvNo)
                                {
                                    let.elg = elg;
                                }
                                else
                                {
                                    prevvType = let.VType;
                                    prevvInvNo = let.InvNo;
                                    elg = string.Empty;
                                    // When a new voucher run starts, elg takes that row's value.
                                    // That value is the Eligibility result when this row is the
                                    // one the pass above handled.
                                    elg = let.elg;
                                }
                            }
                            // This pass rewrites fields on the shared rows and must finish before
                            // grouping, because grouping reads PlaceofSupply and InvType as key
                            // fields.
                            lstValidIN.ForEach(x =>
                            {
                                // Null, blank and short values are left untouched. The length test
                                // runs on the trimmed text, so " 29 " trims to two characters and
                                // is kept exactly as it was, spaces included.
                                if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                                {
                                    // Only the first two characters of the place of supply are
                                    // kept. For example, "29-Name" becomes "29", which is the form
                                    // the pos field carries.
                                    x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                                }
                                // Only taxpayer types 8 and 14 in these three categories are typed
                                // SEWOP (rate 0) or SEWP (any other rate). Every other row is "R".
                                // This must run before the grouping below, because InvType is part
                                // of the key.
                                if ((x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods" || x.ProdCategory == "Reverse Charge"))
                                {
                                    // The rate is tested for exact equality with zero. Any
                                    // non-zero rate, however small, gives SEWP.
                                    if (x.Rate == 0)
                                        x.InvType = "SEWOP";
                                    else
                                        x.InvType = "SEWP";
                                }
                                else
                                    x.InvType = "R";
                            });
                            // One output line is produced per invoice, rate and eligibility. Rows
                            // sharing every key field have their taxable value and taxes summed.
                            // For example, two 18% lines of 1000 and 500 taxable become one line
                            // with txval 1500.
                            List<B2BIMPRCMInvoices> lstValidGroupedIN = lstValidIN.GroupBy(x => new
                                {
                                    x.InvNo,
                                    x.Rate,
                                    x.GSTIN,
                                    x.InvDate,
                                    x.PlaceofSupply,
                                    x.ReverseCharge,
                                    x.InvType,
                                    x.InvValue,
                                    x.elg
                                }).Select(y => new B2BIMPRCMInvoices
                                {
                                    GSTIN = y.Key.GSTIN,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    InvValue = y.Key.InvValue,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    InvType = y.Key.InvType,
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                                    Cess = y.Sum(z => z.Cess),
                                    elg = y.Key.elg
                                }).ToList();

                            // Each output line repeats the invoice's whole InvValue in val, while
                            // txval and the taxes hold only that line's part. For example, an
                            // invoice worth 1740 with 1000 at 18% and 500 at 12% gives two lines,
                            // both with val 1740. The flag stamped earlier is neither a grouping
                            // key nor copied here, so these lines carry no flag or chksum.
                            inv = lstValidGroupedIN.Select(x => new B2BG2Js
                            {
                                ctin = x.GSTIN,
                                inum = x.InvNo,
                                idt = x.InvDate,
                                val = Convert.ToDecimal(x.InvValue),
                                pos = x.PlaceofSupply,
                                rchrg = x.ReverseCharge,
                                inv_typ = x.InvType,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();
                            // Sorting here is by counterparty only. The combined list is sorted
                            // again after all invoice sources are appended.
                            inv = inv.OrderBy(x => x.ctin).ToList();
                            // Own invoices go into lstInvoiceJs first. The matched, mismatched and
                            // deleted lines are appended after them.
                            lstInvoiceJs = lstInvoiceJs.Concat(inv).ToList();
                        }
                    }

                    //MATCHED INVOICES
                    lstMatchedData = GetCheckedVnoVTypeBType(fgMatchedData);
                    // As with the invoice grid, a null read stops the whole method with null. By
                    // then own-invoice rows have already been rewritten, and those changes stay on
                    // lstB2BJs.
                    if (lstMatchedData == null)
                        return null;
                    // Only the B2B rows are consumed here. The remaining matched rows stay in
                    // lstMatchedData so the credit-note section can take its "CDN" rows later.
                    // That section must therefore run after this one.
                    lstData = lstMatchedData.Where(x => x.BusinessType == "B2B").ToList();
                    // Except is a set difference. It removes the B2B rows and also collapses
                    // repeated entries in what remains, using SelectedData's own equality.
                    lstMatchedData = lstMatchedData.Except(lstData).ToList();
                    if (lstData != null && lstData.Count > 0)
                    {
                        // Matched rows are tied to report rows by bill number, bill date and
                        // GSTIN, not by VType.
                        List<GSTR2Report> lstValidIN = lstDVGST.Where(z => z.BusinessType == "B2B").ToList().Where(x => lstData.Any(y => y.BillNo == x.InvNo && y.BillDate == x.InvDate && x.GSTIN == y.GSTIN)).ToList();
                        // When no report row matches, only this section is skipped. The matched
                        // B2B selection is then neither uploaded nor saved.
                        if (lstValidIN.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            // Matched rows join the saved selection only after a report row is
                            // found, unlike the mismatched section below, which adds them first.
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();

                            List<B2BG2Js> lstTaggedTrans = new List<B2BG2Js>();
                            // Flag is copied from the grid Status and then used as a grouping key,
                            // so report rows of one invoice with different statuses become
                            // separate lines.
                            lstValidIN.ForEach(x => x.Flag = lstData.Where(y => y.BillNo == x.InvNo && y.BillDate == x.InvDate && x.GSTIN == y.GSTIN).ToList()[0].Status);
                            // Report rows are grouped together with their chksum and Document
                            // values, so each output line keeps the report's checksum and document
                            // type. Taxes are summed across report rows that share every key
                            // field.
                            List<B2BIMPRCMInvoices> lstIMTransFiltered = lstValidIN.GroupBy(y => new
                            {
                                y.GSTIN,
                                y.chksum,
                                y.Flag,
                                y.InvNo,
                                y.InvDate,
                                y.InvValue,
                                y.rchrg,
                                y.pos,
                                y.Document,
                                y.Rate,
                                y.elg
                            }).Select(y => new B2BIMPRCMInvoices
                            {
                                GSTIN = y.Key.GSTIN,
                                chksum = y.Key.chksum,
                                flag = y.Key.Flag,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = Convert.ToDouble(y.Key.InvValue),
                                PlaceofSupply = y.Key.pos,
                                ReverseCharge = y.Key.rchrg,
                                InvType = y.Key.Document,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();
                            // Unlike own invoices, these lines carry chksum and flag into the
                            // output. inv_typ comes from the report's Document field and is not
                            // derived from the taxpayer type as in the first section.
                            lstTaggedTrans = lstIMTransFiltered.Select(x => new B2BG2Js
                            {
                                ctin = x.GSTIN,
                                chksum = x.chksum,
                                flag = x.flag,
                                inum = x.InvNo,
                                idt = x.InvDate,
                                val = Convert.ToDecimal(x.InvValue),
                                pos = x.PlaceofSupply,
                                rchrg = x.ReverseCharge,
                                inv_typ = x.InvType,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();

                            lstTaggedTrans = lstTaggedTrans.OrderBy(x => x.ctin).ToList();
                            lstInvoiceJs = lstInvoiceJs.Concat(lstTaggedTrans).ToList();

                        }
                    }

                    //MISMATCH INVOICES
                    lstMismatchedData = GetCheckedVnoVTypeBType(fgMismatchedData);
                    // A null read stops the method here too. The invoice and matched sections have
                    // already stamped their rows by then.
                    if (lstMismatchedData == null)
                        return null;
                    // As with matched rows, the non-B2B remainder is kept for the credit-note
                    // section.
                    lstData = lstMismatchedData.Where(x => x.BusinessType == "B2B").ToList();
                    lstMismatchedData = lstMismatchedData.Except(lstData).ToList();
                    if (lstData != null && lstData.Count > 0)
                    {
                        // In this section the ticked rows are added to the selection list before
                        // it checks for a matching report row. They are therefore included in the
                        // saved status even when none match.
                        lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                        // Mismatched rows are matched on bill number and GSTIN only; the bill date
                        // is not compared. This lets a row whose date differs from the report
                        // still find it, and it can also match several report rows sharing a
                        // number.
                        List<GSTR2Report> lstValidIN = lstDVGST.Where(z => z.BusinessType == "B2B").ToList().Where(x => lstData.Any(y => y.BillNo == x.InvNo && x.GSTIN == y.GSTIN)).ToList();
                        if (lstValidIN.Count() > 0)
                        {
                            // This section allows the upload only when a report row matched, even
                            // though its selection was already added to the saved list above.
                            bIsvalidStatus = true;
                            List<B2BG2Js> lstTaggedTrans = new List<B2BG2Js>();
                            // The filter and this lookup use the same bill number and GSTIN test,
                            // so [0] always finds a row. Because the date is ignored, two ticked
                            // rows with the same number and GSTIN but different dates both match
                            // every such report row. The first ticked row's Status is stamped on
                            // all of them.
                            lstValidIN.ForEach(x => x.Flag = lstData.Where(y => y.BillNo == x.InvNo && x.GSTIN == y.GSTIN).ToList()[0].Status);
                            // Grouping works as for matched invoices. lstValidIN holds each report
                            // row once, so report rows reached through several ticked rows still
                            // give one line per distinct key, not one per ticked row.
                            List<B2BIMPRCMInvoices> lstIMTransFiltered = lstValidIN.GroupBy(y => new
                            {
                                y.GSTIN,
                                y.chksum,
                                y.Flag,
                                y.InvNo,
                                y.InvDate,
                                y.InvValue,
                                y.rchrg,
                                y.pos,
                                y.Document,
                                y.Rate,
                                y.elg
                            }).Select(y => new B2BIMPRCMInvoices
                            {
                                GSTIN = y.Key.GSTIN,
                                chksum = y.Key.chksum,
                                flag = y.Key.Flag,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = Convert.ToDouble(y.Key.InvValue),
                                PlaceofSupply = y.Key.pos,
                                ReverseCharge = y.Key.rchrg,
                                InvType = y.Key.Document,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();
                            lstTaggedTrans = lstIMTransFiltered.Select(x => new B2BG2Js
                            {
                                ctin = x.GSTIN,
                                chksum = x.chksum,
                                flag = x.flag,
                                inum = x.InvNo,
                                idt = x.InvDate,
                                val = Convert.ToDecimal(x.InvValue),
                                pos = x.PlaceofSupply,
                                rchrg = x.ReverseCharge,
                                inv_typ = x.InvType,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();

                            lstTaggedTrans = lstTaggedTrans.OrderBy(x => x.ctin).ToList();
                            lstInvoiceJs = lstInvoiceJs.Concat(lstTaggedTrans).ToList();
                        }
                    }

                    //DELETED
                    lstDeletedData = GetCheckedVnoVTypeBType(fgDNAAccounts);
                    // A null read from the deleted grid also stops the method with null. Every
                    // invoice section before it has already run.
                    if (lstDeletedData == null)
                        return null;
                    // As above, the non-B2B remainder is kept for the deleted credit notes
                    // section.
                    lstData = lstDeletedData.Where(x => x.BusinessType == "B2B").ToList();
                    lstDeletedData = lstDeletedData.Except(lstData).ToList();
                    if (lstData != null && lstData.Count > 0)
                    {
                        // Deleted rows use InvNo and InvDate from the grid rather than BillNo and
                        // BillDate. The report list is not narrowed to B2B here, unlike the
                        // matched and mismatched sections.
                        List<GSTR2Report> lstValidIN = lstDVGST.Where(x => lstData.Any(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN)).ToList();
                        if (lstValidIN.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            List<B2BG2Js> lstTaggedTrans = new List<B2BG2Js>();
                            // The deleted rows are not added to lstSelectedDataJs, so they are not
                            // part of the status saved at the end.
                            lstValidIN.ForEach(x => x.Flag = lstData.Where(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN).ToList()[0].Status);
                            List<B2BIMPRCMInvoices> lstIMTransFiltered = lstValidIN.GroupBy(y => new
                            {
                                y.GSTIN,
                                y.chksum,
                                y.Flag,
                                y.InvNo,
                                y.InvDate,
                                y.InvValue,
                                y.rchrg,
                                y.pos,
                                y.Document,
                                y.Rate,
                                y.elg
                            }).Select(y => new B2BIMPRCMInvoices
                            {
                                GSTIN = y.Key.GSTIN,
                                chksum = y.Key.chksum,
                                flag = y.Key.Flag,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = Convert.ToDouble(y.Key.InvValue),
                                PlaceofSupply = y.Key.pos,
                                ReverseCharge = y.Key.rchrg,
                                InvType = y.Key.Document,
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = Convert.ToDouble(y.Sum(z => z.TaxableValue)),
                                CGSTAmount = Convert.ToDouble(y.Sum(z => z.CGST)),
                                SGSTAmount = Convert.ToDouble(y.Sum(z => z.SGST)),
                                IGSTAmount = Convert.ToDouble(y.Sum(z => z.IGST)),
                                Cess = Convert.ToDouble(y.Sum(z => z.Cess)),
                                elg = y.Key.elg
                            }).ToList();
                            lstTaggedTrans = lstIMTransFiltered.Select(x => new B2BG2Js
                            {
                                ctin = x.GSTIN,
                                chksum = x.chksum,
                                flag = x.flag,
                                inum = x.InvNo,
                                idt = x.InvDate,
                                val = Convert.ToDecimal(x.InvValue),
                                pos = x.PlaceofSupply,
                                rchrg = x.ReverseCharge,
                                inv_typ = x.InvType,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                                elg = x.elg
                            }).ToList();

                            lstTaggedTrans = lstTaggedTrans.OrderBy(x => x.ctin).ToList();
                            lstInvoiceJs = lstInvoiceJs.Concat(lstTaggedTrans).ToList();
                        }
                    }

                    // OrderBy is a stable sort. Invoices of the same counterparty keep their
                    // section order: own invoices first, then matched, then mismatched, then
                    // deleted.
                    lstInvoiceJs = lstInvoiceJs.OrderBy(x => x.ctin).ToList();

                    //SELFINVOICES
                    lstSelfInvList = new List<B2BG2Js>();
                    // A null read from the reverse-charge grid stops the method with null, even
                    // though every invoice section above has already finished.
                    lstData = GetCheckedVnoVTypeBType(fgReverseCharge);
                    if (lstData == null)
                        return null;
                    // Reverse-charge selections feed the unregistered credit-note and HSN return
                    // lookups below.
                    lstDataHsnUR = lstDataHsnUR.Concat(lstData).ToList();
                    if (lstData != null && lstData.Count > 0)
                    {
                        // The selected entries are taken into a local list, so lstSelfInvoicesJs
                        // keeps every entry for any later call on this instance.
                        var lstValidSelf = lstSelfInvoicesJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidSelf.Count() > 0)
                        {
                            // The reverse-charge selection is saved here only when at least one
                            // self-invoice entry matches it. The unregistered-note section may
                            // append it again later.
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                            bIsvalidStatus = true;
                            // [0] is safe because the filter above uses the same VType and InvNo
                            // test. The flag stamped here is not a grouping key and does not reach
                            // the output lines.
                            lstValidSelf.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            // Every self invoice is given eligibility "ip" without calling
                            // Eligibility.
                            lstValidSelf.ForEach(x => x.elg = "ip");
                            // GSTIN, VType and the row's own place of supply are left out of the
                            // key. Entries of different vouchers that share number, date, value,
                            // rate and elg therefore merge into one line. Place of supply comes
                            // from iPrefPlaceofSupply, and text that is not two characters long
                            // gets a leading zero: 7 gives "07" and 27 stays "27". Only CGST and
                            // SGST are summed, and sply_ty is always INTRA.
                            List<SelfInvoices> lstIMTransFiltered = lstValidSelf.GroupBy(y => new { y.InvNo, y.InvDate, y.InvValue, y.Rate, y.elg })
                            .Select(y => new SelfInvoices
                            {
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                InvValue = y.Key.InvValue,
                                PlaceofSupply = iPrefPlaceofSupply.ToString().Length == 2 ? iPrefPlaceofSupply.ToString() : "0" + iPrefPlaceofSupply.ToString(),
                                sply_ty = "INTRA",
                                Rate = Convert.ToDouble(y.Key.Rate),
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                elg = y.Key.elg
                            }).ToList();
                            // These lines carry no counterparty, flag, reverse-charge marker or
                            // invoice type. They go to the upload as their own list and are not
                            // merged into lstInvoiceJs.
                            lstSelfInvList = lstIMTransFiltered.Select(x => new B2BG2Js
                            {
                                inum = x.InvNo,
                                idt = x.InvDate,
                                val = Convert.ToDecimal(x.InvValue),
                                pos = x.PlaceofSupply,
                                sply_ty = x.sply_ty,
                                rt = Convert.ToDecimal(x.Rate),
                                txval = Convert.ToDecimal(x.TaxableValue),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                elg = x.elg
                            }).ToList();
                        }
                    }

                    //IMPORTS
                    lstImportAG = new List<IMPGG2Js>();
                    // Both import lists start empty and are each assigned at most once below, so
                    // an empty section is still passed to the upload.
                    lstImportAS = new List<IMPSG2Js>();
                    // A null read from the imports grid stops the method with null.
                    lstData = GetCheckedVnoVTypeBType(fgImports);
                    if (lstData == null)
                        return null;
                    // Imports are added to both lookup lists: lstDataHsn is used for B2B credit
                    // notes and HSN, and lstDataHsnUR for unregistered notes and HSN returns.
                    lstDataHsn = lstDataHsn.Concat(lstData).ToList();
                    lstDataHsnUR = lstDataHsnUR.Concat(lstData).ToList();
                    if (lstData != null && lstData.Count > 0)
                    {
                        List<B2BIMPRCMInvoices> lstValidIMP = new List<B2BIMPRCMInvoices>();
                        // Matching uses VType and InvNo. As in the invoice section, the rows are
                        // shared with lstIMPJs, so the flag, elg and is_sez values written below
                        // stay on them.
                        lstValidIMP = lstIMPJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidIMP.Count > 0)
                        {
                            bIsvalidStatus = true;
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                            // [0] is safe because the same VType and InvNo test built lstValidIMP.
                            // With duplicate ticks, the first row's Status is used.
                            lstValidIMP.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            // ProdType "Goods" rows go to the IMPG list and "Service" rows to the
                            // IMPS list. Rows with any other ProdType are in neither.
                            List<B2BIMPRCMInvoices> lstServices = lstValidIMP.Where(x => x.ProdType == "Goods").ToList();
                            List<B2BIMPRCMInvoices> lstInClaim = lstValidIMP.Where(x => x.ProdType == "Service").ToList();
                            // lstServices holds the Goods rows chosen above and feeds lstImportAG.
                            // The Eligibility pass and copy loop below work as in the invoice
                            // section, but only over this subset.
                            if (lstServices.Count() > 0)
                            {
                                List<B2BIMPRCMInvoices> lstIMTransFiltered = lstServices.GroupBy(y => new { y.InvNo, y.VType })
                                .Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                                int nCTR = 0;
                                foreach (var item in lstIMTransFiltered)
                                {
                                    nCTR = 0;
                                    List<B2BIMPRCMInvoices> lstaccountstransd = lstServices.Where(x => x.VType == item.VType &&
                                        x.InvNo == item.InvNo).ToList();
                                    foreach (var itemacc in lstaccountstransd)
                                    {
                                        if (nCTR == 0)
                                            itemacc.elg = objBLG2.Eligibility(itemacc.ProdType, itemacc.ProdCategory, itemacc.TypeofPurchase);
                                        break;
                                    }
                                }
                                var prevvType = 0; var prevvInvNo = string.Empty; var elg = string.Empty;
                                foreach (var let in lstServices)
                                {
                                    if (prevvType == let.VType && prevvInvNo == let.InvNo)
                                    {
                                        let.elg = elg;
                                    }
                                    else
                                    {
                                        prevvType = let.VType;
                                        prevvInvNo = let.InvNo;
                                        elg = string.Empty;
                                        elg = let.elg;
                                    }
                                }
                                // is_sez is "Y" only for taxpayer types 8 and 14. It must be set
                                // before grouping, since it is part of the key.
                                lstServices.ForEach(x => x.is_sez = x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14 ? "Y" : "N");
                                // Goods lines are split by GSTIN, is_sez and port_code, as well as
                                // by document, rate and elg. For example, one document whose rows
                                // carry two port codes gives two lines.
                                List<B2BIMPRCMInvoices> lstValidIMPG = lstServices.GroupBy(x => new
                                {
                                    x.InvNo,
                                    x.InvDate,
                                    x.InvValue,
                                    x.Rate,
                                    x.GSTIN,
                                    x.is_sez,
                                    x.port_code,
                                    x.elg
                                }).Select(y => new B2BIMPRCMInvoices
                                {
                                    GSTIN = y.Key.GSTIN,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    InvValue = y.Key.InvValue,
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                                    Cess = y.Sum(z => z.Cess),
                                    is_sez = y.Key.is_sez,
                                    port_code = y.Key.port_code,
                                    elg = y.Key.elg
                                }).ToList();
                                // stin becomes an empty string when GSTIN is null or empty, so
                                // these lines never carry a null there. The list is assigned
                                // rather than appended because this is its only source.
                                lstImportAG = lstValidIMPG.Select(x => new IMPGG2Js
                                {
                                    is_sez = x.is_sez,
                                    stin = string.IsNullOrEmpty(x.GSTIN) ? "" : x.GSTIN,
                                    boe_num = x.InvNo,
                                    boe_dt = x.InvDate,
                                    boe_val = Convert.ToDecimal(x.InvValue),
                                    port_code = x.port_code,
                                    rt = Convert.ToDecimal(x.Rate),
                                    txval = Convert.ToDecimal(x.TaxableValue),
                                    iamt = Convert.ToDecimal(x.IGSTAmount),
                                    csamt = Convert.ToDecimal(x.Cess),
                                    elg = x.elg
                                }).ToList();

                            }

                            // lstInClaim holds the Service rows and feeds lstImportAS. It goes
                            // through the same Eligibility and copy steps as the Goods rows, kept
                            // apart from them.
                            if (lstInClaim.Count() > 0)
                            {
                                List<B2BIMPRCMInvoices> lstIMTransFiltered = lstInClaim.GroupBy(y => new { y.InvNo, y.VType })
                                .Select(y => new B2BIMPRCMInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                                int nCTR = 0;
                                foreach (var item in lstIMTransFiltered)
                                {
                                    nCTR = 0;
                                    List<B2BIMPRCMInvoices> lstaccountstransd = lstInClaim.Where(x => x.VType == item.VType &&
                                        x.InvNo == item.InvNo).ToList();
                                    foreach (var itemacc in lstaccountstransd)
                                    {
                                        if (nCTR == 0)
                                            itemacc.elg = objBLG2.Eligibility(itemacc.ProdType, itemacc.ProdCategory, itemacc.TypeofPurchase);
                                        break;
                                    }
                                }
                                var prevvType = 0; var prevvInvNo = string.Empty; var elg = string.Empty;
                                foreach (var let in lstInClaim)
                                {
                                    if (prevvType == let.VType && prevvInvNo == let.InvNo)
                                    {
                                        let.elg = elg;
                                    }
                                    else
                                    {
                                        prevvType = let.VType;
                                        prevvInvNo = let.InvNo;
                                        elg = string.Empty;
                                        elg = let.elg;
                                    }
                                }
                                // Service lines are grouped on the numeric iPlaceofSupply, not on
                                // the PlaceofSupply text. They carry no GSTIN, is_sez or port
                                // code.
                                List<B2BIMPRCMInvoices> filterIMp = lstInClaim.GroupBy(x => new
                                {
                                    x.InvNo,
                                    x.InvDate,
                                    x.InvValue,
                                    x.iPlaceofSupply,
                                    x.Rate,
                                    x.elg
                                }).Select(y => new B2BIMPRCMInvoices
                                {
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    InvValue = y.Key.InvValue,
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                                    Cess = y.Sum(z => z.Cess),
                                    iPlaceofSupply = y.Key.iPlaceofSupply,
                                    elg = y.Key.elg
                                }).ToList();
                                // pos is the plain text of iPlaceofSupply, with no padding added
                                // here. A value of 7 gives "7", unlike the two-character form
                                // built for self invoices.
                                lstImportAS = filterIMp.Select(x => new IMPSG2Js
                                {
                                    inum = x.InvNo,
                                    idt = x.InvDate,
                                    ival = Convert.ToDecimal(x.InvValue),
                                    pos = Convert.ToString(x.iPlaceofSupply),
                                    rt = Convert.ToDecimal(x.Rate),
                                    txval = Convert.ToDecimal(x.TaxableValue),
                                    iamt = Convert.ToDecimal(x.IGSTAmount),
                                    csamt = Convert.ToDecimal(x.Cess),
                                    elg = x.elg
                                }).ToList();
                            }
                        }
                    }

                    //ADVANCE PAID
                    lstAdvancePR = new List<APG2Js>();
                    // Unlike the earlier grids, a null result here is not an abort. It is simply
                    // treated as no selection.
                    lstData = GetCheckedVnoVTypeBType(fgAdvPaymentsRCMsupplies);
                    if (lstData != null && lstData.Count > 0)
                    {
                        List<ATADJAT3BInvoices> lstAdvancePRTemp = new List<ATADJAT3BInvoices>();
                        // The grid's InvNo is compared against the advance row's VoucherNo here,
                        // together with VType.
                        lstAdvancePRTemp = lstAPJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                        if (lstAdvancePRTemp.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                            lstAdvancePRTemp.ForEach(x =>
                            {
                                // [0] is safe because the filter above uses the same VType and
                                // VoucherNo test. The flag stays on the source rows only.
                                x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Status;
                            });
                            // Advances are grouped only by place of supply and rate, so amounts
                            // from all selected vouchers are pooled. For example, two advances of
                            // 1000 and 2000 at 18% to the same state become one line with adamt
                            // 3000. The flag set above is not carried into the output.
                            List<ATInvoices> lstValidGroupCDNR = lstAdvancePRTemp.GroupBy(x => new
                            {
                                x.PlaceofSupply,
                                x.Rate
                            }).Select(y => new ATInvoices
                            {
                                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                Rate = Convert.ToDouble(y.Key.Rate),
                                NetAmount = y.Sum(z => z.NetAmount),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess),
                            }).ToList();
                            // rt takes Rate as it is, while the other amounts are copied from the
                            // pooled sums. pos still holds the full place-of-supply text until the
                            // trim pass below.
                            lstAdvancePR = lstValidGroupCDNR.Select(x => new APG2Js
                            {
                                pos = x.PlaceofSupply,
                                rt = x.Rate,
                                adamt = x.NetAmount,
                                camt = x.CGSTAmount,
                                samt = x.SGSTAmount,
                                iamt = x.IGSTAmount,
                                csamt = x.Cess,
                            }).ToList();
                            lstAdvancePR.ForEach(x =>
                            {
                                // Trimming to two characters must happen before the INTRA/INTER
                                // test below, which compares the whole pos text.
                                if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                                {
                                    x.pos = x.pos.Trim().Remove(2);
                                }
                            });
                            lstAdvancePR.ForEach(x =>
                            {
                                // The comparison uses the plain text of iPrefPlaceofSupply. For
                                // example, a pos of "27" is INTRA when the preference is 27;
                                // anything else is INTER.
                                if (x.pos == iPrefPlaceofSupply.ToString())
                                {
                                    x.sply_ty = "INTRA";
                                }
                                else
                                {
                                    x.sply_ty = "INTER";
                                }
                            });
                            // Sorting is by place of supply text, so "07" sorts before "27".
                            lstAdvancePR = lstAdvancePR.OrderBy(x => x.pos).ToList();
                        }
                    }

                    //ADVANCE ADJUSTED
                    lstAdvanceAR = new List<APADJG2Js>();
                    // As with advances paid, a null read here just skips the section and does not
                    // stop the method.
                    lstData = GetCheckedVnoVTypeBType(fgAdvadjustedRCMSupplies);
                    if (lstData != null && lstData.Count > 0)
                    {
                        List<ATADJAT3BInvoices> lstAdvanceART = new List<ATADJAT3BInvoices>();
                        // This uses the same VType and VoucherNo match as advances paid, but
                        // against lstAPADJJs.
                        lstAdvanceART = lstAPADJJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.VoucherNo)).ToList();
                        if (lstAdvanceART.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                            lstAdvanceART.ForEach(x =>
                            {
                                // [0] is safe for the same reason as above. The flag set here does
                                // not reach the pooled output.
                                x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.VoucherNo).ToList()[0].Status;
                            });

                            // The same pooling applies as for advances paid, summing AdjAmount per
                            // place of supply and rate.
                            List<ATADJInvoices> lstValidGroupCDNR = lstAdvanceART.GroupBy(x => new
                            {
                                x.PlaceofSupply,
                                x.Rate
                            }).Select(y => new ATADJInvoices
                            {
                                PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                Rate = Convert.ToDouble(y.Key.Rate),
                                AdjAmount = y.Sum(z => z.AdjAmount),
                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess),
                            }).ToList();
                            // All amounts pass through Convert.ToDecimal here. pos still holds the
                            // full PlaceofSupply text until the next pass trims it.
                            lstAdvanceAR = lstValidGroupCDNR.Select(x => new APADJG2Js
                            {
                                pos = x.PlaceofSupply,
                                rt = Convert.ToDecimal(x.Rate),
                                adamt = Convert.ToDecimal(x.AdjAmount),
                                camt = Convert.ToDecimal(x.CGSTAmount),
                                samt = Convert.ToDecimal(x.SGSTAmount),
                                iamt = Convert.ToDecimal(x.IGSTAmount),
                                csamt = Convert.ToDecimal(x.Cess),
                            }).ToList();
                            // The trim to two characters must come before the INTRA/INTER test
                            // below, exactly as for advances paid.
                            lstAdvanceAR.ForEach(x =>
                            {
                                if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                                {
                                    x.pos = x.pos.Trim().Remove(2);
                                }
                            });
                            // pos is compared with the unpadded text of iPrefPlaceofSupply. With a
                            // preference of 27, a pos of "27" gives INTRA and "29" gives INTER.
                            lstAdvanceAR.ForEach(x =>
                            {
                                if (x.pos == iPrefPlaceofSupply.ToString())
                                {
                                    x.sply_ty = "INTRA";
                                }
                                else
                                {
                                    x.sply_ty = "INTER";
                                }
                            });
                            // Sorting is by the trimmed pos text, as for advances paid.
                            lstAdvanceAR = lstAdvanceAR.OrderBy(x => x.pos).ToList();
                        }
                    }

                    //CREDIT NOTES
                    lstCDNR = new List<CDNRG2Js>();
                    // B2B credit and debit notes are found through the vouchers ticked in the
                    // invoice and import grids. Nil-rated selections are only appended to
                    // lstDataHsn after this point, so they do not count here.
                    if (lstDataHsn != null && lstDataHsn.Count > 0)
                    {
                        // lstValidCdn collects B2B-document entries from both the credit-note and
                        // debit-note lists before the selection filter is applied.
                        List<CDNRCDNURInvoices> lstValidCdn = new List<CDNRCDNURInvoices>();
                        List<CDNRCDNURInvoices> lstMatchedCDNR = new List<CDNRCDNURInvoices>();
                        // Either source list may be null or empty. Each is skipped on its own, so
                        // entries from the other list still count.
                        if (lstCNJs != null && lstCNJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstCNJs.Where(x => x.Document == "B2B")).ToList();

                        if (lstDNJs != null && lstDNJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstDNJs.Where(x => x.Document == "B2B")).ToList();

                        // A note is kept when its own VType and InvNo match a ticked invoice or
                        // import voucher in lstDataHsn.
                        lstValidCdn = lstValidCdn.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidCdn.Count() > 0)
                        {

                            // The whole invoice and import selection is appended again. The same
                            // voucher may now appear more than once; the final status save groups
                            // these duplicates away.
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstDataHsn).ToList();
                            bIsvalidStatus = true;

                            // [0] is safe because the same VType and InvNo test on lstDataHsn kept
                            // the note.
                            lstValidCdn.ForEach(x => x.flag = lstDataHsn.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            // Only notes carrying a counterparty GSTIN go to this section.
                            lstMatchedCDNR = lstValidCdn.Where(x => !string.IsNullOrEmpty(x.GSTIN)).ToList();

                            // B2B notes without a GSTIN drop out here and reach no section. The
                            // lstDataHsn selection was still appended above, so its statuses are
                            // saved.
                            if (lstMatchedCDNR.Count() > 0)
                            {
                                // The eligibility and copy steps below work as in the invoice
                                // section, with one Eligibility call per note voucher.
                                List<CDNRCDNURInvoices> lstIMTransFiltered = lstMatchedCDNR.GroupBy(y => new { y.InvNo, y.VType })
                                .Select(y => new CDNRCDNURInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                                int nCTR = 0;
                                foreach (var item in lstIMTransFiltered)
                                {
                                    nCTR = 0;
                                    List<CDNRCDNURInvoices> lstaccountstransd = lstMatchedCDNR.Where(x => x.VType == item.VType &&
                                        x.InvNo == item.InvNo).ToList();
                                    foreach (var itemacc in lstaccountstransd)
                                    {
                                        if (nCTR == 0)
                                            itemacc.elg = objBLG2.Eligibility(itemacc.ProdType, itemacc.ProdCategory, itemacc.TypeofPurchase);
                                        break;
                                    }
                                }
                                var prevvType = 0; var prevvInvNo = string.Empty; var elg = string.Empty;
                                foreach (var let in lstMatchedCDNR)
                                {
                                    if (prevvType == let.VType && prevvInvNo == let.InvNo)
                                    {
                                        let.elg = elg;
                                    }
                                    else
                                    {
                                        prevvType = let.VType;
                                        prevvInvNo = let.InvNo;
                                        elg = string.Empty;
                                        elg = let.elg;
                                    }
                                }
                                // DocType is trimmed only after grouping. Values that differ only
                                // by surrounding spaces, such as "C" and "C ", stay on separate
                                // lines even though both print as "C".
                                List<CDNRCDNURInvoices> lstValidGroupCDNR = lstMatchedCDNR.GroupBy(x => new
                                {
                                    x.InvNo,
                                    x.Rate,
                                    x.InvDate,
                                    x.PlaceofSupply,
                                    x.GSTIN,
                                    x.DocType,
                                    x.InvValue,
                                    x.AdjInvNo,
                                    x.AdjInvDate,
                                    x.ReasonIssueNote,
                                    x.PreGST,
                                    x.elg
                                }).Select(y => new CDNRCDNURInvoices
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
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    elg = y.Key.elg
                                }).ToList();
                                // Each line maps the note's own number and date to nt_num and
                                // nt_dt, and the adjusted invoice's number and date to inum and
                                // idt.
                                lstCDNR = lstValidGroupCDNR.Select(x => new CDNRG2Js
                                {
                                    ctin = x.GSTIN,
                                    nt_num = x.InvNo,
                                    nt_dt = x.InvDate,
                                    inum = x.AdjInvNo,
                                    idt = x.AdjInvDate,
                                    rsn = x.ReasonIssueNote,
                                    p_gst = x.PreGST,
                                    ntty = x.DocType,
                                    val = Convert.ToDecimal(x.InvValue),
                                    rt = Convert.ToDecimal(x.Rate),
                                    txval = Convert.ToDecimal(x.TaxableValue),
                                    camt = Convert.ToDecimal(x.CGST),
                                    samt = Convert.ToDecimal(x.SGST),
                                    iamt = Convert.ToDecimal(x.IGST),
                                    csamt = Convert.ToDecimal(x.Cess),
                                    elg = x.elg
                                }).ToList();
                                lstCDNR = lstCDNR.OrderBy(x => x.ctin).ToList();
                            }
                        }
                    }

                            //MATCHED CREDIT NOTES
                            lstData = lstMatchedData.Where(x => x.BusinessType == "CDN").ToList();
                            lstMatchedData = lstMatchedData.Except(lstData).ToList();
                            if (lstData != null && lstData.Count > 0)
                            {
                                // Matched notes are tied to report rows by InvNo, InvDate and
                                // GSTIN, whereas matched invoices used BillNo and BillDate.
                                List<GSTR2Report> lstValidCDN = lstDVGST.Where(z => z.BusinessType == "CDN").ToList().Where(x => lstData.Any(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN)).ToList();
                                if (lstValidCDN.Count() > 0)
                                {
                                    // The matched, mismatched and deleted note selections are
                                    // never added to lstSelectedDataJs. Their statuses are not
                                    // saved, but a match here still allows the upload.
                                    bIsvalidStatus = true;
                                    List<CDNRG2Js> lstTaggedTrans = new List<CDNRG2Js>();
                                    // [0] is safe because the lookup repeats the filter's
                                    // three-field test. With duplicate ticks, the first row's
                                    // Status is used.
                                    lstValidCDN.ForEach(x => x.Flag = lstData.Where(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN).ToList()[0].Status);
                                    // The report already holds note-level values, so these go
                                    // straight to the CDNRG2Js shape without conversion. Again,
                                    // Flag and elg in the key split lines that differ in either.
                                    List<CDNRG2Js> lstValidGroupCDNR = lstValidCDN.GroupBy(y => new
                                    {
                                        y.GSTIN,
                                        y.chksum,
                                        y.Flag,
                                        y.InvNo,
                                        y.InvDate,
                                        y.rsn,
                                        y.p_gst,
                                        y.inum,
                                        y.idt,
                                        y.InvValue,
                                        y.Document,
                                        y.Rate,
                                        y.elg
                                    }).Select(y => new CDNRG2Js
                                    {
                                        ctin = y.Key.GSTIN,
                                        chksum = y.Key.chksum,
                                        flag = y.Key.Flag,
                                        nt_num = y.Key.InvNo,
                                        nt_dt = y.Key.InvDate,
                                        rsn = y.Key.rsn,
                                        p_gst = y.Key.p_gst,
                                        inum = y.Key.inum,
                                        idt = y.Key.idt,
                                        val = y.Key.InvValue,
                                        ntty = y.Key.Document,
                                        rt = y.Key.Rate,
                                        txval = y.Sum(z => z.TaxableValue),
                                        camt = y.Sum(z => z.CGST),
                                        samt = y.Sum(z => z.SGST),
                                        iamt = y.Sum(z => z.IGST),
                                        csamt = y.Sum(z => z.Cess),
                                        elg = y.Key.elg
                                    }).ToList();
                                    lstTaggedTrans = lstValidGroupCDNR.OrderBy(x => x.ctin).ToList();
                                    lstCDNR = lstCDNR.Concat(lstTaggedTrans).ToList();
                                }
                            }

                            //MISMATCHED CREDIT NOTES
                            lstData = lstMismatchedData.Where(x => x.BusinessType == "CDN").ToList();
                            lstMismatchedData = lstMismatchedData.Except(lstData).ToList();
                            if (lstData != null && lstData.Count > 0)
                            {
                                // Unlike mismatched invoices, mismatched notes compare InvDate as
                                // well as InvNo and GSTIN, so a date difference means no match.
                                List<GSTR2Report> lstValidCDN = lstDVGST.Where(z => z.BusinessType == "CDN").ToList().Where(x => lstData.Any(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN)).ToList();
                                if (lstValidCDN.Count() > 0)
                                {
                                    bIsvalidStatus = true;
                                    List<CDNRG2Js> lstTaggedTrans = new List<CDNRG2Js>();
                                    // [0] is safe because the lookup repeats the same three-field
                                    // test used to build lstValidCDN.
                                    lstValidCDN.ForEach(x => x.Flag = lstData.Where(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN).ToList()[0].Status);
                                    List<CDNRG2Js> lstValidGroupCDNR = lstValidCDN.GroupBy(y => new
                                    {
                                        y.GSTIN,
                                        y.chksum,
                                        y.Flag,
                                        y.InvNo,
                                        y.InvDate,
                                        y.rsn,
                                        y.p_gst,
                                        y.inum,
                                        y.idt,
                                        y.InvValue,
                                        y.Document,
                                        y.Rate,
                                        y.elg
                                    }).Select(y => new CDNRG2Js
                                    {
                                        ctin = y.Key.GSTIN,
                                        chksum = y.Key.chksum,
                                        flag = y.Key.Flag,
                                        nt_num = y.Key.InvNo,
                                        nt_dt = y.Key.InvDate,
                                        rsn = y.Key.rsn,
                                        p_gst = y.Key.p_gst,
                                        inum = y.Key.inum,
                                        idt = y.Key.idt,
                                        val = y.Key.InvValue,
                                        ntty = y.Key.Document,
                                        rt = y.Key.Rate,
                                        txval = y.Sum(z => z.TaxableValue),
                                        camt = y.Sum(z => z.CGST),
                                        samt = y.Sum(z => z.SGST),
                                        iamt = y.Sum(z => z.IGST),
                                        csamt = y.Sum(z => z.Cess),
                                        elg = y.Key.elg
                                    }).ToList();
                                    lstTaggedTrans = lstValidGroupCDNR.OrderBy(x => x.ctin).ToList();
                                    lstCDNR = lstCDNR.Concat(lstTaggedTrans).ToList();
                                }
                            }

                            //DELETED CREDIT NOTES
                            lstData = lstDeletedData.Where(x => x.BusinessType == "CDN").ToList();
                            lstDeletedData = lstDeletedData.Except(lstData).ToList();
                            if (lstData != null && lstData.Count > 0)
                            {
                                List<GSTR2Report> lstValidCDN = lstDVGST.Where(z => z.BusinessType == "CDN").ToList().Where(x => lstData.Any(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN)).ToList();
                                if (lstValidCDN.Count() > 0)
                                {
                                    bIsvalidStatus = true;
                                    List<CDNRG2Js> lstTaggedTrans = new List<CDNRG2Js>();
                                    // [0] is safe because the same InvNo, InvDate and GSTIN test
                                    // chose these report rows.
                                    lstValidCDN.ForEach(x => x.Flag = lstData.Where(y => y.InvNo == x.InvNo && y.InvDate == x.InvDate && x.GSTIN == y.GSTIN).ToList()[0].Status);
                                    List<CDNRG2Js> lstValidGroupCDNR = lstValidCDN.GroupBy(y => new
                                    {
                                        y.GSTIN,
                                        y.chksum,
                                        y.Flag,
                                        y.InvNo,
                                        y.InvDate,
                                        y.rsn,
                                        y.p_gst,
                                        y.inum,
                                        y.idt,
                                        y.InvValue,
                                        y.Document,
                                        y.Rate,
                                        y.elg
                                    }).Select(y => new CDNRG2Js
                                    {
                                        ctin = y.Key.GSTIN,
                                        chksum = y.Key.chksum,
                                        flag = y.Key.Flag,
                                        nt_num = y.Key.InvNo,
                                        nt_dt = y.Key.InvDate,
                                        rsn = y.Key.rsn,
                                        p_gst = y.Key.p_gst,
                                        inum = y.Key.inum,
                                        idt = y.Key.idt,
                                        val = y.Key.InvValue,
                                        ntty = y.Key.Document,
                                        rt = y.Key.Rate,
                                        txval = y.Sum(z => z.TaxableValue),
                                        camt = y.Sum(z => z.CGST),
                                        samt = y.Sum(z => z.SGST),
                                        iamt = y.Sum(z => z.IGST),
                                        csamt = y.Sum(z => z.Cess),
                                        elg = y.Key.elg
                                    }).ToList();
                                    lstTaggedTrans = lstValidGroupCDNR.OrderBy(x => x.ctin).ToList();
                                    lstCDNR = lstCDNR.Concat(lstTaggedTrans).ToList();
                                }
                            }

                            // The final order is counterparty, note type, note number, then note
                            // date. Own and portal-derived notes of one counterparty are therefore
                            // interleaved.
                            lstCDNR = lstCDNR.OrderBy(x => x.ctin).ThenBy(x => x.ntty).ThenBy(x => x.nt_num).ThenBy(x => x.nt_dt).ToList();


                    //UNREGISTERED CREDIT NOTES
                    lstCDNUR = new List<CDNURG2Js>();
                    // Unregistered notes are found through the reverse-charge and import
                    // selections.
                    if (lstDataHsnUR != null && lstDataHsnUR.Count > 0)
                    {
                        // Unregistered notes come from two kinds of source: IMP-document entries
                        // in the credit and debit note lists, and every entry of lstCNURJs and
                        // lstDNURJs.
                        List<CDNRCDNURInvoices> lstValidCdn = new List<CDNRCDNURInvoices>();
                        List<CDNRCDNURInvoices> lstMatchedCDNUR = new List<CDNRCDNURInvoices>();
                        if (lstCNJs != null && lstCNJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstCNJs.Where(x => x.Document == "IMP")).ToList();

                        if (lstDNJs != null && lstDNJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstDNJs.Where(x => x.Document == "IMP")).ToList();

                        if (lstCNURJs != null && lstCNURJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstCNURJs).ToList();

                        if (lstDNURJs != null && lstDNURJs.Count > 0)
                            lstValidCdn = lstValidCdn.Concat(lstDNURJs).ToList();

                        // Each candidate must match a reverse-charge or import voucher on VType
                        // and InvNo to stay.
                        lstValidCdn = lstValidCdn.Where(x => lstDataHsnUR.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidCdn.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            // The whole of lstDataHsnUR is appended, including imports the import
                            // section may already have added. The final status grouping removes
                            // repeated (VType, InvNo, Status) entries.
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstDataHsnUR).ToList();
                            // [0] is safe because the filter above used the same VType and InvNo
                            // test on lstDataHsnUR.
                            lstValidCdn.ForEach(x => x.flag = lstDataHsnUR.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            // This is a copy, so later changes to the list do not touch
                            // lstValidCdn. The elg values are still written to the shared note
                            // objects.
                            lstMatchedCDNUR = new List<CDNRCDNURInvoices>(lstValidCdn);
                            if (lstMatchedCDNUR.Count() > 0)
                            {
                                // Eligibility is computed once per note voucher and then copied to
                                // adjacent rows, as in the invoice section.
                                List<CDNRCDNURInvoices> lstIMTransFiltered = lstMatchedCDNUR.GroupBy(y => new { y.InvNo, y.VType })
                                .Select(y => new CDNRCDNURInvoices { InvNo = y.Key.InvNo, VType = y.Key.VType }).ToList();

                                int nCTR = 0;
                                foreach (var item in lstIMTransFiltered)
                                {
                                    nCTR = 0;
                                    List<CDNRCDNURInvoices> lstaccountstransd = lstMatchedCDNUR.Where(x => x.VType == item.VType &&
                                        x.InvNo == item.InvNo).ToList();
                                    foreach (var itemacc in lstaccountstransd)
                                    {
                                        if (nCTR == 0)
                                            itemacc.elg = objBLG2.Eligibility(itemacc.ProdType, itemacc.ProdCategory, itemacc.TypeofPurchase);
                                        break;
                                    }
                                }
                                var prevvType = 0; var prevvInvNo = string.Empty; var elg = string.Empty;
                                foreach (var let in lstMatchedCDNUR)
                                {
                                    if (prevvType == let.VType && prevvInvNo == let.InvNo)
                                    {
                                        let.elg = elg;
                                    }
                                    else
                                    {
                                        prevvType = let.VType;
                                        prevvInvNo = let.InvNo;
                                        elg = string.Empty;
                                        elg = let.elg;
                                    }
                                }
                                // The key includes URType, which becomes inv_typ. DocType is not
                                // trimmed here, unlike in the registered-note section.
                                List<CDNRCDNURInvoices> lstValidGroupCDNUR = lstMatchedCDNUR.GroupBy(x => new
                                {
                                    x.InvNo,
                                    x.Rate,
                                    x.InvDate,
                                    x.PlaceofSupply,
                                    x.URType,
                                    x.DocType,
                                    x.InvValue,
                                    x.AdjInvNo,
                                    x.AdjInvDate,
                                    x.ReasonIssueNote,
                                    x.PreGST,
                                    x.elg
                                }).Select(y => new CDNRCDNURInvoices
                                {
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    InvValue = y.Key.InvValue,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    DocType = y.Key.DocType,
                                    AdjInvNo = y.Key.AdjInvNo,
                                    AdjInvDate = y.Key.AdjInvDate,
                                    inv_typ = y.Key.URType,
                                    ReasonIssueNote = y.Key.ReasonIssueNote,
                                    PreGST = y.Key.PreGST,
                                    Rate = Convert.ToDouble(y.Key.Rate),
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    elg = y.Key.elg
                                }).ToList();
                                // These lines have no counterparty field. PreGST is mapped to
                                // p_gst along with the note and adjusted-invoice details.
                                lstCDNUR = lstValidGroupCDNUR.Select(x => new CDNURG2Js
                                {
                                    inv_typ = x.inv_typ,
                                    ntty = x.DocType,
                                    nt_num = x.InvNo,
                                    nt_dt = x.InvDate,
                                    inum = x.AdjInvNo,
                                    idt = x.AdjInvDate,
                                    rsn = x.ReasonIssueNote,
                                    val = Convert.ToDecimal(x.InvValue),
                                    rt = Convert.ToDecimal(x.Rate),
                                    txval = Convert.ToDecimal(x.TaxableValue),
                                    camt = Convert.ToDecimal(x.CGST),
                                    samt = Convert.ToDecimal(x.SGST),
                                    iamt = Convert.ToDecimal(x.IGST),
                                    csamt = Convert.ToDecimal(x.Cess),
                                    p_gst = x.PreGST,
                                    elg = x.elg
                                }).ToList();
                                // With no counterparty, the sort starts with note type, then
                                // number, then date, and so orders the whole list.
                                lstCDNUR = lstCDNUR.OrderBy(x => x.ntty).ThenBy(x => x.nt_num).ThenBy(x => x.nt_dt).ToList();
                            }
                        }
                    }

                    //NIL AND RELATED
                    lstNilRated = new List<NILG2Js>();
                    lstData = GetCheckedVnoVTypeBType(fgNilRatedData);
                    // Nil-rated selections are added to lstDataHsn here, after the credit-note
                    // sections, so they only affect the HSN summary.
                    lstDataHsn = lstDataHsn.Concat(lstData).ToList();
                    // The section also needs lstNilSuppliesJs to hold rows. If it is null or empty
                    // the section is skipped, although the selection was already appended to
                    // lstDataHsn above.
                    if (lstData != null && lstData.Count > 0 && lstNilSuppliesJs != null && lstNilSuppliesJs.Count > 0)
                    {
                        List<B2BIMPRCMInvoices> lstValidIN = new List<B2BIMPRCMInvoices>();
                        lstValidIN = lstNilSuppliesJs.Where(x => lstData.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidIN.Count() > 0)
                        {
                            bIsvalidStatus = true;
                            lstSelectedDataJs = lstSelectedDataJs.Concat(lstData).ToList();
                            // [0] is safe because the filter above used the same VType and InvNo
                            // test on lstData.
                            lstValidIN.ForEach(x => x.flag = lstData.Where(y => y.VType == x.VType && y.InvNo == x.InvNo).ToList()[0].Status);
                            ExcelNil excelnil = new ExcelNil();
                            ExcelNil obj = new ExcelNil();
                            // exptd holds the sums for rows whose place of supply equals the
                            // preference. ngstd holds those for every other row.
                            NilDetails exptd = new NilDetails();
                            NilDetails ngstd = new NilDetails();
                            // Rows whose numeric place of supply equals the preferred one fill the
                            // intra-state bucket; all others fill the inter-state bucket. cpddr
                            // sums taxpayer type 1 regardless of category, so such a row can also
                            // be counted under Nil, Exempted or Non-GST. A category other than
                            // those three adds to no column.
                            exptd.cpddr = lstValidIN.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.TypeofTaxpayers == 1).Sum(x => x.TaxableValue);
                            // For example, two intra-state rows, one Nil with 500 and one Exempted
                            // with 200, give NilRated 500 and Exempted 200 in exptd. ngstd stays
                            // at zero for those columns.
                            exptd.NilRated = lstValidIN.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Nil").Sum(x => x.TaxableValue);
                            exptd.Exempted = lstValidIN.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Exempted").Sum(x => x.TaxableValue);
                            exptd.NonGST = lstValidIN.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply && x.ProdCategory == "Non-GST").Sum(x => x.TaxableValue);
                            // The inter-state sums repeat the four tests with != in place of ==,
                            // so every row lands in exactly one of the two buckets.
                            ngstd.cpddr = lstValidIN.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.TypeofTaxpayers == 1).Sum(x => x.TaxableValue);
                            ngstd.NilRated = lstValidIN.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Nil").Sum(x => x.TaxableValue);
                            ngstd.Exempted = lstValidIN.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Exempted").Sum(x => x.TaxableValue);
                            ngstd.NonGST = lstValidIN.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply && x.ProdCategory == "Non-GST").Sum(x => x.TaxableValue);
                            // The intra-state sums go to IntraStateRegisteredExemp and the
                            // inter-state ones to InterStateRegisteredExemp. The two rows below
                            // read them back from there.
                            obj.IntraStateRegisteredExemp = exptd;
                            obj.InterStateRegisteredExemp = ngstd;
                            if ((object)obj != null)
                            {
                                excelnil = obj;
                                // There are always exactly two nil rows, inter-state first, even
                                // when every sum is zero.
                                lstNilRated.Add(new NILG2Js
                                {
                                    cpddr = Convert.ToDecimal(excelnil.InterStateRegisteredExemp.cpddr),
                                    nilsply = Convert.ToDecimal(excelnil.InterStateRegisteredExemp.NilRated),
                                    exptdsply = Convert.ToDecimal(excelnil.InterStateRegisteredExemp.Exempted),
                                    ngsply = Convert.ToDecimal(excelnil.InterStateRegisteredExemp.NonGST),
                                    sply_ty = "INTR"
                                });
                                // The second row takes the intra-state bucket and is labelled
                                // INTRA.
                                lstNilRated.Add(new NILG2Js
                                {
                                    cpddr = Convert.ToDecimal(excelnil.IntraStateRegisteredExemp.cpddr),
                                    nilsply = Convert.ToDecimal(excelnil.IntraStateRegisteredExemp.NilRated),
                                    exptdsply = Convert.ToDecimal(excelnil.IntraStateRegisteredExemp.Exempted),
                                    ngsply = Convert.ToDecimal(excelnil.IntraStateRegisteredExemp.NonGST),
                                    sply_ty = "INTRA"
                                });
                            }

                        }
                    }


                    //HSN
                    lstHSNTablejs = new List<HSNsummaryG2Js>();
                    // Both HSN lists start empty, so when nothing qualifies the upload receives an
                    // empty summary.
                    lstHSNJsexcel = new List<G2ExcelHSN>();
                    // lstHSNSalReturnsTemp collects return-side rows from lstHSNSalReturnsTempJs.
                    // They are converted to G2ExcelHSN, with HSN and UQC turned into text.
                    List<G2ExcelHSN> lstHSNSalReturnsTemp = new List<G2ExcelHSN>();
                    if (lstDataHsnUR != null && lstDataHsnUR.Count > 0)
                    {
                        // Return-side HSN rows are taken only for vouchers selected in both lookup
                        // lists, which is in effect the imports.
                        lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.Concat(lstHSNSalReturnsTempJs.Where(x => lstDataHsnUR.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList().Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).Select(y => new G2ExcelHSN
                        {
                            HSN = Convert.ToString(y.HSN),
                            Description = y.Description,
                            UQC = Convert.ToString(y.UQC),
                            TotalQuantity = y.TotalQuantity,
                            TotalValue = y.TotalValue,
                            TaxableValue = y.TaxableValue,
                            IGST = y.IGST,
                            CGST = y.CGST,
                            SGST = y.SGST,
                            Cess = y.Cess
                        }).ToList()).ToList();
                    }
                    // This second pass takes return rows whose voucher is in lstDataHsn but not in
                    // lstDataHsnUR, so the two passes never pick the same row. An import voucher,
                    // being in both lists, is taken only by the first pass, and an invoice voucher
                    // only by this one.
                    if (lstDataHsn != null && lstDataHsn.Count > 0)
                    {
                        lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.Concat(lstHSNSalReturnsTempJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList().Where(x => !lstDataHsnUR.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).Select(y => new G2ExcelHSN
                        {
                            HSN = Convert.ToString(y.HSN),
                            Description = y.Description,
                            UQC = Convert.ToString(y.UQC),
                            TotalQuantity = y.TotalQuantity,
                            TotalValue = y.TotalValue,
                            TaxableValue = y.TaxableValue,
                            IGST = y.IGST,
                            CGST = y.CGST,
                            SGST = y.SGST,
                            Cess = y.Cess
                        }).ToList()).ToList();
                    }

                    // The purchase-side summary needs both a selection in lstDataHsn and rows in
                    // lstHSNTempJs. Without them no returns are subtracted and lstHSNJsexcel stays
                    // empty.
                    if (lstDataHsn != null && lstDataHsn.Count > 0 && lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                    {
                        List<B2BIMPRCMInvoices> lstValidIN = new List<B2BIMPRCMInvoices>();
                        lstValidIN = lstHSNTempJs.Where(x => lstDataHsn.Any(y => y.VType == x.VType && y.InvNo == x.InvNo)).ToList();
                        if (lstValidIN.Count > 0)
                        {
                            // This is a new list that still holds the same row objects, so
                            // blanking Product below changes the rows in lstHSNTempJs as well.
                            List<B2BIMPRCMInvoices> lstTempDistinctHSN = new List<B2BIMPRCMInvoices>(lstValidIN);
                            if (lstTempDistinctHSN.Count > 0)
                            {
                                foreach (var row in lstTempDistinctHSN)
                                {
                                    // Product is blanked so that lines of one HSN and unit merge
                                    // regardless of product name.
                                    row.Product = "";
                                }
                                foreach (var rows in lstHSNSalReturnsTemp)
                                {
                                    // Descriptions are blanked so that return rows use the same
                                    // (HSN, UQC, Description) key as the purchase lines they are
                                    // subtracted from.
                                    rows.Description = "";
                                }

                                // Purchase lines are grouped on HSN, Units and the blanked
                                // Product, which in effect means HSN and unit. For example, two
                                // lines of HSN 8471 in Nos with quantities 2 and 3 give one line
                                // with TotalQuantity 5. Each total is found by filtering
                                // lstTempDistinctHSN again for the key, not from the group itself.
                                List<G2ExcelHSN> lstTempDistinctHSNJson = lstTempDistinctHSN.GroupBy(x => new { x.HSN, x.Units, x.Product })
                                    .Select(y => new G2ExcelHSN
                                    {
                                        HSN = Convert.ToString(y.Key.HSN),
                                        Description = y.Key.Product,
                                        UQC = Convert.ToString(y.Key.Units)
                                    })
                                    .Select(y =>
                                    {
                                        // Each chained assignment stores one value. TotalValue is
                                        // the taxable value plus all four taxes. For example, 1000
                                        // taxable with 180 IGST gives 1180.
                                        y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.Quantity);
                                        // The Units field is compared against UQC, which is the
                                        // string form of Units built just above.
                                        y.TotalValue = y.TotalValue = y.TotalValue = y.TotalValue = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.TaxableValue) +
                                         lstTempDistinctHSN.Where(x => x.HSN == y.HSN && x.Units == y.UQC && x.Product == y.Description).Sum(x => x.IGSTAmount) +
                                         lstTempDistinctHSN.Where(x => x.HSN == y.HSN && x.Units == y.UQC && x.Product == y.Description).Sum(x => x.CGSTAmount)
                                         + lstTempDistinctHSN.Where(x => x.HSN == y.HSN && x.Units == y.UQC && x.Product == y.Description).Sum(x => x.SGSTAmount) +
                                         lstTempDistinctHSN.Where(x => x.HSN == y.HSN && x.Units == y.UQC && x.Product == y.Description).Sum(x => x.Cess);
                                        // TaxableValue, IGST, CGST, SGST and Cess are each summed
                                        // with the same three-field filter as TotalQuantity, so
                                        // they cover exactly the same rows.
                                        y.TaxableValue = y.TaxableValue = y.TaxableValue = y.TaxableValue = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.TaxableValue);
                                        y.IGST = y.IGST = y.IGST = y.IGST = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.IGSTAmount);
                                        y.CGST = y.CGST = y.CGST = y.CGST = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.CGSTAmount);
                                        y.SGST = y.SGST = y.SGST = y.SGST = lstTempDistinctHSN.Where(x => x.HSN == y.HSN && 
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.SGSTAmount);
                                        y.Cess = y.Cess = y.Cess = y.Cess = lstTempDistinctHSN.Where(x => x.HSN == y.HSN &&
                                            x.Units == y.UQC && x.Product == y.Description).Sum(x => x.Cess);
                                        return y;
                                    }).ToList();

                                // This holds, for one return key at a time, the purchase lines
                                // that match that key.
                                List<G2ExcelHSN> lstTempDistinctHSNJsonTemp = new List<G2ExcelHSN>();
                                // With no return rows, the purchase lines go straight to the final
                                // grouping unchanged.
                                if (lstHSNSalReturnsTemp.Count > 0)
                                {
                                    // This regroups the purchase lines by the final key so that
                                    // each key holds at most one line before returns are
                                    // subtracted.
                                    lstTempDistinctHSNJson = lstTempDistinctHSNJson.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                        .Select(y => new G2ExcelHSN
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

                                    // Inside the Select, lstHSNSalReturnsTemp still refers to the
                                    // ungrouped list, because the variable is reassigned only
                                    // after ToList has finished. Each return key therefore sums
                                    // every original return row with that key. For example, two
                                    // return rows of quantity 1 each give TotalQuantity 2.
                                    lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                        .Select(y => new G2ExcelHSN
                                        {
                                            HSN = Convert.ToString(y.Key.HSN),
                                            Description = y.Key.Description,
                                            UQC = Convert.ToString(y.Key.UQC)
                                        }).Select(y =>
                                        {
                                            y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN &&
                                                x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.TotalQuantity);
                                            y.TotalValue = y.TotalValue = y.TotalValue = y.TotalValue = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.TaxableValue) +
                                             lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.IGST) +
                                             lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.CGST) +
                                             lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.SGST) +
                                             lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.Cess);
                                            y.TaxableValue = y.TaxableValue = y.TaxableValue = y.TaxableValue = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.TaxableValue);
                                            y.IGST = y.IGST = y.IGST = y.IGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.IGST);
                                            y.CGST = y.CGST = y.CGST = y.CGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.CGST);
                                            y.SGST = y.SGST = y.SGST = y.SGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.SGST);
                                            y.Cess = y.Cess = y.Cess = y.Cess = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.Cess);
                                            return y;
                                        }).ToList();

                                    // Each return total is subtracted from the purchase line with
                                    // the same HSN, UQC and description. For example, 10 units
                                    // bought and 2 returned leave 10 - 2 = 8. A return with no
                                    // matching purchase line is dropped.
                                    for (int i = 0; i < lstHSNSalReturnsTemp.Count; i++)
                                    {
                                        // The key test uses HSN, UQC and Description. Descriptions
                                        // were blanked on both sides, so a match only needs the
                                        // same HSN and unit.
                                        lstTempDistinctHSNJsonTemp = lstTempDistinctHSNJson.Where(x => x.HSN == lstHSNSalReturnsTemp[i].HSN && x.UQC == lstHSNSalReturnsTemp[i].UQC && x.Description == lstHSNSalReturnsTemp[i].Description).ToList();
                                        foreach (var excel in lstTempDistinctHSNJsonTemp)
                                        {
                                            // A total goes negative when a key's returns exceed
                                            // its purchases. For example, 2 bought and 5 returned
                                            // gives 2 - 5 = -3.
                                            excel.TotalQuantity = excel.TotalQuantity - lstHSNSalReturnsTemp[i].TotalQuantity;
                                            excel.TotalValue = excel.TotalValue - lstHSNSalReturnsTemp[i].TotalValue;
                                            excel.TaxableValue = excel.TaxableValue - lstHSNSalReturnsTemp[i].TaxableValue;
                                            excel.IGST = excel.IGST - lstHSNSalReturnsTemp[i].IGST;
                                            excel.CGST = excel.CGST - lstHSNSalReturnsTemp[i].CGST;
                                            excel.SGST = excel.SGST - lstHSNSalReturnsTemp[i].SGST;
                                            excel.Cess = excel.Cess - lstHSNSalReturnsTemp[i].Cess;
                                        }
                                    }
                                }

                                // The final grouping puts an apostrophe before each HSN, so "8471"
                                // becomes "'8471". That text is what hsn_sc carries into the
                                // summary.
                                lstHSNJsexcel = lstTempDistinctHSNJson.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                       .Select(y => new G2ExcelHSN
                                       {
                                           HSN = "'" + Convert.ToString(y.Key.HSN),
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
                            }
                            else if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                lstHSNJsexcel = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.UQC, x.Description })
                                       .Select(y => new G2ExcelHSN
                                       {
                                           HSN = "'" + Convert.ToString(y.Key.HSN),
                                           Description = y.Key.Description,
                                           UQC = y.Key.UQC
                                       }).Select(y =>
                                       {
                                           y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = y.TotalQuantity = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description)
                                                                           .Sum(x => x.TotalQuantity);
                                           y.TotalValue = y.TotalValue = y.TotalValue = y.TotalValue = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.TaxableValue) +
                                            lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.IGST)
                                            + lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.CGST)
                                            + lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.SGST)
                                            + lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.Cess);
                                           y.TaxableValue = y.TaxableValue = y.TaxableValue = y.TaxableValue = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.TaxableValue);
                                           y.IGST = y.IGST = y.IGST = y.IGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.IGST);
                                           y.CGST = y.CGST = y.CGST = y.CGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.CGST);
                                           y.SGST = y.SGST = y.SGST = y.SGST = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.SGST);
                                           y.Cess = y.Cess = y.Cess = y.Cess = lstHSNSalReturnsTemp.Where(x => x.HSN == y.HSN && x.UQC == y.UQC && x.Description == y.Description).Sum(x => x.Cess);
                                           return y;
                                       }).ToList();
                            }
                        }
                        // The HSN summary is filled only when some selection exists in lstDataHsn
                        // and lstHSNTempJs has rows. Otherwise the summary stays empty even if
                        // return rows were found.
                        lstHSNTablejs = lstHSNJsexcel.Select(x => new HSNsummaryG2Js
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
                        }).ToList();
                    }

                    // The upload goes ahead only if at least one section matched a ticked row to
                    // source data. Ticked rows alone are not enough.
                    if (!bIsvalidStatus)
                    {
                        // This message is shown while the wait cursor is still active, since the
                        // using block has not ended yet.
                        FMessageBox.Show("Select at least one status action in any of the grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }

                    // A null result means the upload failed; the reason is left in sError.
                    sMessage = objBLG2.UploadGSTR2JsonData(objPref, ((ComboBox)cmbMonths).Text, iPrefPlaceofSupply, sPrefGSTIN, ToDataTable(lstInvoiceJs), ToDataTable(lstSelfInvList), ToDataTable(lstImportAG), ToDataTable(lstImportAS), ToDataTable(lstAdvancePR), ToDataTable(lstAdvanceAR), ToDataTable(lstCDNR), ToDataTable(lstCDNUR), ToDataTable(lstHSNTablejs), ToDataTable(lstNilRated), ref sError);
                    if (sMessage == null)
                    {
                        // The message box is shown under an arrow cursor because the wait cursor
                        // is still in force at this point.
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            // sError holds whatever the upload wrote into it through the ref
                            // argument.
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return null;
                    }
                    // Statuses are saved only in offline mode, and only after the upload has
                    // returned a message.
                    if (bOffline && lstSelectedDataJs.Count > 0)
                    {
                        // Grouping on VType, InvNo and Status removes the duplicates created by
                        // appending the same selection more than once.
                        List<IDNameTag> finallist = lstSelectedDataJs.GroupBy(x => new { x.VType, x.InvNo, x.Status })
                            .Select(y => new IDNameTag { Id = y.Key.VType, Name = y.Key.InvNo, Tag = y.Key.Status }).ToList();
                        // Whatever the status save reports in sError does not change the return
                        // value. The upload's sMessage is returned either way.
                        objBLGen.SaveGSTStatus(finallist, ref sError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown and logged, and the method returns null as it does for
                // the other aborts.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line joins the current time, the class and method name, and the
                // exception message.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GenerateJson : " + ex.Message);
                return null;
            }
            // This line is reached only after a non-null upload result, so a non-null return
            // always means the upload call completed.
            return sMessage;
        }
    }
}

/*
 * Reconciles the accounts rows of one GSTR1 return with the rows taken from the GST portal and
 * passes four result tables to the grid's binding method. The raw portal totals first go through
 * PrepareGSTNRecoData, which must return an object with at least one non-empty section before any
 * comparison runs. Each of the five sections then follows the same steps on its own key: it
 * separates invoices found on one side only, compares the shared invoices rate row by rate row,
 * and writes per-field difference flags into the lstFocusDiff collection that the partial class
 * shares. After the last section, every result list is reduced to one row per invoice, converted
 * by ToDataTable and handed to BindDataToGSTR1MatchedAndMissmatched.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        #region GSTR1 Reconciliation
        /// <summary>
        /// Reconciles the accounts data for one return against the portal data section by section:
        /// B2B, B2CL, EXP, CDNR and then CDNUR. Each row ends up in exactly one of four lists:
        /// matched, mismatched, missing in the portal, or missing in the accounts. Per-field
        /// differences for mismatched invoices are appended to lstFocusDiff, which this method
        /// never clears, so earlier runs stay in it unless the caller empties it. The method
        /// returns the result of the binding step, or false if the portal data could not be
        /// prepared, nothing was found to bind, or an exception occurred.
        /// </summary>
        private bool GSTR1RecoData(GSTR1Reco _RecoAlmenoData, GSTR1_Total _RecoGSTR1Data, DataTable dtSyncData, string sLogFileName)
        {
            // Holds the value returned at the end. It changes only when the binding call runs, so
            // any path that finishes with all four result lists empty returns false and leaves the
            // grid untouched.
            bool bResult = false;
            // Collects the accounts rows of invoices that passed every check in their section.
            // These rows keep the accounts amounts and take only Flag from the portal rows, plus
            // CFS in the B2B and CDNR sections.
            var lstMatched = new List<GSTR1Report>();
            // Collects the invoices that failed a check. By the time a section appends to it, the
            // rows are one per invoice and carry the portal's totals rather than the figures from
            // the books.
            var lstMissmatched = new List<GSTR1Report>();
            // Collects portal rows whose invoice key has no counterpart in the accounts, that is,
            // invoices the portal shows but the books do not. The list name refers to the accounts
            // side, where these invoices are not available.
            var lstNotRecAvailableAccts = new List<GSTR1Report>();
            // Collects accounts rows whose invoice key has no counterpart in the portal. At the
            // end, only rows with iFilingStatus 0 stay in this list.
            var lstNotRecAvailableGSTN = new List<GSTR1Report>();

            // The try block covers the comparison, the final grouping and the binding call. An
            // exception thrown by ToDataTable or by the binding method therefore reaches the same
            // catch and also makes the method return false.
            try
            {
                // The five accounts lists are read straight from the argument. Later steps such as
                // the B2CL trimming reassign only these local variables to new lists built by
                // Except and ToList, so the lists held by the argument keep their original set of
                // rows.
                List<GSTR1Report> lstFocB2BRec = _RecoAlmenoData.b2b;
                List<GSTR1Report> lstFocB2CLRec = _RecoAlmenoData.b2cl;
                List<GSTR1Report> lstFocEXPRec = _RecoAlmenoData.exp;
                List<GSTR1Report> lstFocCDNRRec = _RecoAlmenoData.cdnr;
                // Any of these five lists may be null. Each section tests its accounts list for
                // null before reading it and treats null the same as an empty list.
                List<GSTR1Report> lstFocCDNURRec = _RecoAlmenoData.cdnur;

                // A null result ends the method with false and shows no message. The check at 50
                // covers only the case where prepared data has no rows.
                GSTR1Reco _RecoGSTNData = PrepareGSTNRecoData(_RecoGSTR1Data);

                // The null test must come before any section list is read, because every read
                // below goes through _RecoGSTNData.
                if (_RecoGSTNData == null)
                    return false;

                // The portal lists are reassigned within each section once unmatched invoices are
                // removed. Later steps of a section therefore always see the trimmed list, never
                // the prepared one.
                List<GSTR1Report> lstGSTB2BRec = _RecoGSTNData.b2b;
                List<GSTR1Report> lstGSTB2CLRec = _RecoGSTNData.b2cl;
                List<GSTR1Report> lstGSTEXPRec = _RecoGSTNData.exp;
                List<GSTR1Report> lstGSTCDNRRec = _RecoGSTNData.cdnr;
                List<GSTR1Report> lstGSTCDNURRec = _RecoGSTNData.cdnur;

                // When every portal section is empty, the method stops with a message before any
                // comparison. This means accounts rows are not listed as missing in the portal in
                // that case.
                if (lstGSTB2BRec.Count <= 0 && lstGSTB2CLRec.Count <= 0 && lstGSTEXPRec.Count <= 0 && lstGSTCDNRRec.Count <= 0 && lstGSTCDNURRec.Count <= 0)
                {
                    // MessageBoxImage.Hand shows the stop icon. Returning here leaves lstFocusDiff
                    // and both count boxes exactly as they were before the call.
                    FMessageBox.Show("No GSTN Data found.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                ///////////////////****************************** B2B

                if (lstFocB2BRec != null && lstFocB2BRec.Count > 0 && lstGSTB2BRec != null && lstGSTB2BRec.Count > 0)
                {
                    // Example for the query below: the portal has rows for invoices 101 and 102 to
                    // one GSTIN, and the accounts have rows only for 101 under that GSTIN. The
                    // query leaves the rows of 102 in this list.
                    var lstB2Btemp = new List<GSTR1Report>();

                    // Portal B2B rows whose InvNo and GSTIN pair does not appear in the accounts.
                    // Every rate row of such an invoice is reported as missing in the accounts.
                    lstB2Btemp = lstGSTB2BRec.Where(y => !lstFocB2BRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                    // When every portal B2B invoice has an accounts counterpart, this list is
                    // empty and lstGSTB2BRec is left as it is.
                    if (lstB2Btemp.Count > 0)
                    {
                        // Re-selects every portal row that shares a key with the unmatched ones,
                        // so that all rate lines of the invoice move together.
                        var lstB2Bdembitemp = lstGSTB2BRec.Where(y => lstB2Btemp.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                        // Each row of lstB2Btemp matches its own key, so this list holds at least
                        // those rows and the test passes whenever lstB2Btemp is non-empty.
                        if (lstB2Bdembitemp.Count > 0)
                        {
                            // Section results are appended, not replaced, so the
                            // missing-in-accounts list grows across B2B, B2CL, EXP, CDNR and CDNUR
                            // in that order.
                            lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstB2Bdembitemp).ToList();
                        }
                        // Removes the unmatched portal rows so that the matching below only sees
                        // invoices present on both sides.
                        lstGSTB2BRec = lstGSTB2BRec.Except(lstB2Bdembitemp).ToList();
                    }
                    if (lstFocB2BRec.Count > 0)
                    {
                        // Per-section working lists. lstinvSubFoc takes accounts rows with no
                        // portal counterpart, and lstmismatch and lstmatch split the rows of
                        // shared invoices. Because they are declared inside the block, each
                        // section starts with them empty.
                        var lstinvSubFoc = new List<GSTR1Report>();
                        var lstmismatch = new List<GSTR1Report>();
                        var lstmatch = new List<GSTR1Report>();

                        // Accounts rows that have a portal row with the same InvNo and GSTIN. The
                        // remainder at 79 has no portal counterpart and is reported as missing in
                        // the portal at 399.
                        var lstFtemp = lstFocB2BRec.Where(x => lstGSTB2BRec.Any(y => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                        // Except also removes repeated elements, so an accounts row that appears
                        // twice as the same object is reported only once as missing in the portal.
                        lstinvSubFoc = lstFocB2BRec.Except(lstFtemp).ToList();

                        // Empty when every accounts invoice is missing in the portal. In that case
                        // the matching and diff steps are skipped and only lstinvSubFoc adds to
                        // the results.
                        if (lstFtemp.Count > 0)
                        {
                            //Grp Remove Duplicates
                            var lstFFocustemp = lstFtemp.GroupBy(y => new { y.VType, y.InvNo, y.GSTIN })
                            .Select(y => new GSTR1Report
                            {
                                VType = y.Key.VType,
                                InvNo = y.Key.InvNo,
                                GSTIN = y.Key.GSTIN

                            }).ToList();

                            // Declared once outside the loop, but reset at the start of every
                            // pass.
                            var blnsplittrans = false;

                            // Each item is a key without amounts. The loop uses it only to pull
                            // the rate rows of one invoice from each side.
                            foreach (var item in lstFFocustemp)
                            {
                                // The flag must be reset for each invoice. Otherwise one mismatch
                                // would mark every following invoice as mismatched as well.
                                blnsplittrans = false;

                                // Accounts rows are selected by VType and InvNo, and portal rows
                                // at 101 by InvNo and GSTIN. The two sides are then ordered by
                                // Rate so that the rate checks below compare like with like.
                                var lstFSplit = lstFtemp.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // Rows come from the trimmed portal list, so only invoices that
                                // exist in the accounts can appear. Example: accounts rows at 18%
                                // and 5% and portal rows at 5% and 18% both become 5%, 18% after
                                // the sort.
                                var lstGSplit = lstGSTB2BRec.Where(x => x.InvNo == item.InvNo && x.GSTIN == item.GSTIN).OrderBy(z => z.Rate).ToList();

                                // The invoice is checked in three steps, and the first one that
                                // fails marks the whole invoice as mismatched. First, the number
                                // of rate rows must be equal. For example, accounts rows at 5% and
                                // 12% against one portal row means 2 != 1, so it is a mismatch.
                                if(lstFSplit.Count != lstGSplit.Count)
                                {
                                    // When the counts differ, the rate-set test and the field test
                                    // are skipped. Which fields differ is worked out later by the
                                    // per-rate diff loop.
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(y => !lstGSplit.Any(x => x.Rate == y.Rate)).Count() > 0 || lstGSplit.Where(y => !lstFSplit.Any(x => x.Rate == y.Rate)).Count() > 0)
                                {
                                    // The counts are equal, but a rate appears on one side only.
                                    // Example: accounts 5% and 18%, portal 5% and 12%. Here 2
                                    // equals 2, yet 18% has no portal partner and 12% has no
                                    // accounts partner, so the invoice is mismatched. Both
                                    // directions are tested.
                                    blnsplittrans = true;
                                }
                  
                                else if (lstFSplit.Where(x=>!lstGSplit.Any(y=>x.InvDate==y.InvDate && x.Rate == y.Rate && x.GSTIN == y.GSTIN && x.InvValue == y.InvValue && x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count() > 0)
                                {
                                    // Each accounts rate row needs a portal row that is equal on
                                    // date, rate, GSTIN and every amount. The == test is exact, so
                                    // a taxable value of 100.00 against 100.01 fails and the whole
                                    // invoice becomes mismatched.
                                    blnsplittrans = true;
                                }

                                else
                                {
                                    // A matched invoice adds its accounts rows, so the matched
                                    // list reports the amounts from the books, unlike the
                                    // mismatched list, which later shows portal figures.
                                    lstmatch = lstmatch.Concat(lstFSplit).ToList();
                                }

                                // A failed check moves all of the invoice's accounts rows to
                                // mismatched, not only the rate row that differed.
                                if (blnsplittrans == true)
                                {
                                    // The rows added here are still per rate and not summed. The
                                    // summing per rate and per invoice happens in the steps that
                                    // follow.
                                    lstmismatch = lstmismatch.Concat(lstFSplit).ToList();
                                }
                            }

                            // Skipped when every shared invoice matched. Then no diff entries are
                            // written for this section, and only Flag and CFS are copied onto the
                            // matched rows.
                            if(lstmismatch.Count > 0)
                            {
                                // Sorting by GSTIN, InvNo and Rate groups each invoice's rows
                                // together, which the control-break loop at 185 depends on.
                                lstmismatch = lstmismatch.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Portal rows for invoices that also exist in the accounts. These
                                // are the comparison targets for the field flags.
                                var lstGFAlmeno = lstGSTB2BRec.Where(y => lstFocB2BRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();

                                // Sums the tax amounts per invoice and rate. For example, two
                                // accounts rows at 18% with taxable values 100 and 50 become one
                                // row with a taxable value of 150, which is then compared with the
                                // portal row at 18%.
                                var dembinvGroupby = lstmismatch.GroupBy(y => new { y.VType, y.VName, y.InvNo, y.InvDate, y.InvValue, y.CustomerVendor, y.GSTIN, y.BusinessType, y.Rate }).Select(y => new GSTR1Report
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
                                    Rate = y.Key.Rate
                                }).ToList();
                                // Copies the grouped rows into new GSTR1Report objects with the
                                // fields the diff loop reads.
                                var lstGFFocustemp = dembinvGroupby.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    Rate = x.Rate,
                                    BusinessType = x.BusinessType
                                }).ToList();
                                // Re-sorts the grouped rows. GroupBy keeps the order of first
                                // appearance only, so this sort secures the order the
                                // control-break loop relies on.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();


                                // The previous-key holders start at 0 and at empty strings, but
                                // they are read only when j is greater than 0, after row 0 has set
                                // them. These start values therefore never reach a diff entry.
                                int dblocVType = 0;
                                string dblocInvNo = string.Empty;
                                string PrvGSTIN = string.Empty;
                                string dbPrvBusinessType = string.Empty;

                                // One flag per GSTDataDiff field. A flag turns true once any rate
                                // row of the current invoice differs in that field and stays true
                                // until the invoice is emitted. Example: rows at 5% and 18% where
                                // only the CGST at 18% differs produce an entry with only CGST
                                // set.
                                bool dblocInvDte = false;
                                bool dblocWghRate = false;
                                bool dblocWthTaxVal = false;
                                bool dblocWthInvVal = false;
                                bool dblocCGST = false;
                                bool dblocSGST = false;
                                bool dblocIGST = false;
                                bool dblocCess = false;

                                // Control-break loop over rows sorted by GSTIN, InvNo and Rate.
                                // The flags collect differences across every rate row of one
                                // invoice. A GSTDataDiff for the previous invoice is written only
                                // when the VType, InvNo or GSTIN changes, so the sort at 168 must
                                // stay in step with this key. If it does not, one invoice would be
                                // split into several diff entries.
                                for (int j = 0; j < lstGFFocustemp.Count; j++)
                                {
                                    // Row 0 has no previous invoice to close, so the key test
                                    // starts at the second row.
                                    if (j != 0)
                                    {
                                        // A key change means the previous invoice is complete. Its
                                        // accumulated flags are emitted under the previous key and
                                        // then reset at 207-214 so they do not carry into the next
                                        // invoice.
                                        if (lstGFFocustemp[j].VType != dblocVType || lstGFFocustemp[j].InvNo != dblocInvNo || lstGFFocustemp[j].GSTIN != PrvGSTIN)
                                        {
                                            // The entry uses the previous-key variables because
                                            // row j already belongs to the next invoice.
                                            // BusinessType is taken from the last row of the
                                            // invoice being closed.
                                            lstFocusDiff.Add(new GSTDataDiff
                                            {
                                                VType = dblocVType,
                                                InvNo = dblocInvNo,
                                                GSTIN = PrvGSTIN,
                                                BusinessType = dbPrvBusinessType,
                                                Date = dblocInvDte,
                                                Rate = dblocWghRate,
                                                TaxableValue = dblocWthTaxVal,
                                                InvValue = dblocWthInvVal,
                                                CGST = dblocCGST,
                                                SGST = dblocSGST,
                                                IGST = dblocIGST,
                                                Cess = dblocCess
                                            });

                                            // Without this reset, a difference found in one
                                            // invoice would be reported again for every invoice
                                            // after it.
                                            dblocInvDte = false;
                                            dblocWghRate = false;
                                            dblocWthTaxVal = false;
                                            dblocWthInvVal = false;
                                            dblocCGST = false;
                                            dblocSGST = false;
                                            dblocIGST = false;
                                            dblocCess = false;
                                        }
                                    }

                                    // Updated after the key test so that the next pass compares
                                    // against this row. Setting these before the test would hide
                                    // every key change.
                                    dblocVType = lstGFFocustemp[j].VType;
                                    dblocInvNo = lstGFFocustemp[j].InvNo;
                                    PrvGSTIN = lstGFFocustemp[j].GSTIN;
                                    dbPrvBusinessType = lstGFFocustemp[j].BusinessType;

                                    // Portal rows for the same invoice, GSTIN and rate. Each
                                    // accounts rate total is compared field by field against each
                                    // of them. A flag is set if any portal row differs, so
                                    // duplicate portal rows at one rate can raise a flag even when
                                    // one of them is equal.
                                    var lstFdtall = lstGFAlmeno.Where(x => x.InvNo == lstGFFocustemp[j].InvNo && x.GSTIN == PrvGSTIN && x.Rate == lstGFFocustemp[j].Rate).OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();

                                    // Empty when the accounts have a rate that the portal lacks
                                    // for this invoice and GSTIN. The else branch then marks the
                                    // rate and every amount as different.
                                    if (lstFdtall.Count > 0)
                                    {
                                        // Each portal row at this rate is compared in turn. Any
                                        // single difference sets its flag, and an equal field
                                        // never clears a flag that is already set.
                                        for (int k = 0; k < lstFdtall.Count; k++)
                                        {
                                            // A date difference by itself leaves the amount flags
                                            // clear. Example: the same amounts with the accounts
                                            // date one day earlier set only Date.
                                            if (lstGFFocustemp[j].InvDate != lstFdtall[k].InvDate)
                                                dblocInvDte = true;

                                            if (lstGFFocustemp[j].Rate != lstFdtall[k].Rate)
                                                dblocWghRate = true;

                                            // The taxable value here is the sum over the accounts
                                            // rows at one rate. Example: accounts rows at 18% with
                                            // 100 and 50 sum to 150, so a portal row at 18% with
                                            // 140 sets this flag.
                                            if (lstGFFocustemp[j].TaxableValue != lstFdtall[k].TaxableValue)
                                                dblocWthTaxVal = true;

                                            // InvValue is part of the grouping key, so it is the
                                            // invoice value as recorded and not a sum. Any
                                            // difference from the portal's invoice value sets this
                                            // flag.
                                            if (lstGFFocustemp[j].InvValue != lstFdtall[k].InvValue)
                                                dblocWthInvVal = true;

                                            // CGST, SGST and IGST are checked separately. Example:
                                            // the books hold IGST 18 and the portal holds CGST 9
                                            // and SGST 9, so all three compare unequal (18 against
                                            // 0, 0 against 9, 0 against 9) and all three flags are
                                            // set.
                                            if (lstGFFocustemp[j].CGST != lstFdtall[k].CGST)
                                                dblocCGST = true;

                                            if (lstGFFocustemp[j].SGST != lstFdtall[k].SGST)
                                                dblocSGST = true;

                                            if (lstGFFocustemp[j].IGST != lstFdtall[k].IGST)
                                                dblocIGST = true;

                                            // Cess is compared the same way as the other taxes, so
                                            // a cess present on one side only sets this flag even
                                            // when every other amount agrees.
                                            if (lstGFFocustemp[j].Cess != lstFdtall[k].Cess)
                                                dblocCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No portal row exists at this rate, so the rate flag and
                                        // every amount flag are set. The date flag is left alone,
                                        // so a rate found only in the books does not mark the date
                                        // by itself.
                                        dblocWghRate = true;
                                        dblocWthTaxVal = true;
                                        dblocWthInvVal = true;
                                        dblocCGST = true;
                                        dblocSGST = true;
                                        dblocIGST = true;
                                        dblocCess = true;
                                    }

                                    // The loop only emits on a key change, so the last invoice
                                    // would never be written without this final emit. With a
                                    // single row (j = 0 = Count - 1), this is the only emit.
                                    if ((lstGFFocustemp.Count - 1) == j)
                                    {
                                        // Uses row j's own values, which equal the previous-key
                                        // variables just set, so either source gives the same key
                                        // here. For a single-invoice list this is the only entry
                                        // written for the section.
                                        lstFocusDiff.Add(new GSTDataDiff
                                        {
                                            VType = lstGFFocustemp[j].VType,
                                            InvNo = lstGFFocustemp[j].InvNo,
                                            GSTIN = lstGFFocustemp[j].GSTIN,
                                            BusinessType = lstGFFocustemp[j].BusinessType,
                                            Date = dblocInvDte,
                                            Rate = dblocWghRate,
                                            TaxableValue = dblocWthTaxVal,
                                            InvValue = dblocWthInvVal,
                                            CGST = dblocCGST,
                                            SGST = dblocSGST,
                                            IGST = dblocIGST,
                                            Cess = dblocCess
                                        });
                                    }
                                }

                                // Portal totals per invoice, summing all rate rows. Flag is taken
                                // from the first row of each group.
                                var dembinvGroupbyFF = lstGSTB2BRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // One row per portal invoice in lstGSTB2BRec, matched invoices
                                // included. The loop below looks up the mismatched invoices among
                                // these rows and passes over the rest.
                                var dembinvGroupbyFFtemp = dembinvGroupbyFF.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();


                                // Collapses the mismatched accounts rows to one row per invoice,
                                // using the same key as the portal totals above so that the two
                                // can be paired.
                                var dembinvGroupbyFFdemb = lstmismatch.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // Replaces the rate rows with one row per invoice. Rate is not
                                // copied, so the per-rate detail survives only in lstFocusDiff.
                                // Example: mismatched rows at 5% (100) and 12% (200) become one
                                // row with 300, and the loop below then overwrites that row with
                                // portal totals. Rows of one invoice that differ in a key field
                                // such as InvDate stay separate.
                                lstmismatch = dembinvGroupbyFFdemb.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();

                                // Each mismatched invoice takes its amounts, Flag and CFS from the
                                // portal totals. After this, the mismatched list shows portal
                                // figures rather than accounts figures, and the differing fields
                                // are recorded only in lstFocusDiff.
                                foreach (var first in dembinvGroupbyFFtemp)
                                {
                                    // Pairs on InvNo and GSTIN only. If the portal holds two
                                    // groups with that pair, for example with different dates, the
                                    // loop runs for both, and the figures of the later group are
                                    // the ones that remain.
                                    var dembinvGroupbyFFdembfil = lstmismatch.Where(x => x.InvNo == first.InvNo && x.GSTIN == first.GSTIN).ToList();
                                    dembinvGroupbyFFdembfil.ForEach(itemS =>
                                    {
                                        // Flag and CFS are written together with the amounts, so
                                        // after this loop a mismatched row no longer holds any
                                        // accounts value apart from its key fields.
                                        itemS.Flag = first.Flag;
                                        itemS.CFS = first.CFS;

                                        itemS.InvValue = first.InvValue;
                                        itemS.TaxableValue = first.TaxableValue;
                                        itemS.CGST = first.CGST;
                                        itemS.SGST = first.SGST;
                                        itemS.IGST = first.IGST;
                                        itemS.Cess = first.Cess;
                                    });
                                }
                            }

                            // Matched rows keep their accounts amounts and receive only the portal
                            // Flag and CFS.
                            foreach (var first in lstGSTB2BRec)
                            {
                                // lstGSTB2BRec can hold several rows per invoice, one per rate.
                                // Each one is visited, so the last matching portal row in the list
                                // decides Flag and CFS.
                                var lstmatchfil = lstmatch.Where(x => x.InvNo == first.InvNo && x.GSTIN == first.GSTIN).ToList();
                                lstmatchfil.ForEach(itemS =>
                                {
                                    itemS.Flag = first.Flag;
                                    itemS.CFS = first.CFS;
                                });
                            }
                        }

                        // Each section's results are appended to the method-wide lists. These
                        // start empty and are only ever added to until the final grouping.
                        lstMissmatched = lstMissmatched.Concat(lstmismatch).ToList();
                        // Matched rows are still per rate at this point. They are merged per
                        // invoice only in the final grouping after all sections.
                        lstMatched = lstMatched.Concat(lstmatch).ToList();
                        // lstinvSubFoc is empty here only when every accounts B2B invoice found a
                        // portal partner on InvNo and GSTIN.
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstinvSubFoc).ToList();
                    }
                }
                else if (lstFocB2BRec != null && lstFocB2BRec.Count > 0) // Only accounts have records
                {
                    // With no portal B2B rows, no comparison runs and no diff entries are written.
                    // Every accounts B2B row, each rate row included, is listed as missing in the
                    // portal until the final grouping merges them.
                    lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstFocB2BRec).ToList();
                }
                else if (lstGSTB2BRec != null && lstGSTB2BRec.Count > 0) // Only GSTN has records
                {
                    // The opposite case: every portal B2B row counts as missing in the accounts.
                    // When both lists are null or empty, neither branch adds anything.
                    lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstGSTB2BRec).ToList();
                }
 
                ///////////////////****************************** B2CL
                
                if (lstFocB2CLRec != null && lstFocB2CLRec.Count > 0 && lstGSTB2CLRec != null && lstGSTB2CLRec.Count > 0)
                {
                    // Holds the unmatched rows first for the portal side and then, after the reset
                    // below, for the accounts side.
                    var lstB2CLtemp = new List<GSTR1Report>();

                    // B2CL invoices are keyed by InvNo alone. Portal rows whose number is absent
                    // from the accounts are reported as missing in the accounts and dropped from
                    // the portal list here.
                    lstB2CLtemp = lstGSTB2CLRec.Where(y => !lstFocB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();
                    // Skipped when every portal B2CL number also appears in the accounts.
                    if (lstB2CLtemp.Count > 0)
                    {
                        // Every rate row of an unmatched number moves together, so a portal
                        // invoice at 5% and 12% counts as two rows until the final grouping merges
                        // them.
                        var lstB2CLdembtemp = lstGSTB2CLRec.Where(y => lstB2CLtemp.Any(x => x.InvNo == y.InvNo)).ToList();
                        lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstB2CLdembtemp).ToList();
                        // After this step, lstGSTB2CLRec holds only numbers that also exist in the
                        // accounts, which the accounts-side test below relies on.
                        lstGSTB2CLRec = lstGSTB2CLRec.Except(lstB2CLdembtemp).ToList();
                    }
                    // Reset before it is reused for the opposite direction.
                    lstB2CLtemp = new List<GSTR1Report>();

                    // Accounts B2CL rows whose number is absent from the portal are reported as
                    // missing in the portal and dropped from the accounts list.
                    lstB2CLtemp = lstFocB2CLRec.Where(y => !lstGSTB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();
                    // Skipped when every accounts B2CL number also appears in the trimmed portal
                    // list.
                    if (lstB2CLtemp.Count > 0)
                    {
                        // As on the portal side, all rate rows of an unmatched accounts number are
                        // taken together, so no part of such an invoice reaches the matching step.
                        var lstB2CLdembFtemp = lstFocB2CLRec.Where(y => lstB2CLtemp.Any(x => x.InvNo == y.InvNo)).ToList();
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstB2CLdembFtemp).ToList();
                        // Unlike in B2B, the accounts list itself is trimmed here, so the matching
                        // step below sees only numbers present on both sides.
                        lstFocB2CLRec = lstFocB2CLRec.Except(lstB2CLdembFtemp).ToList();
                    }

                    // Unlike in B2B, this can be false: when every accounts number was missing in
                    // the portal, the trimming above leaves the list empty and the section adds
                    // nothing more.
                    if (lstFocB2CLRec.Count > 0)
                    {
                        var lstinvSubFoc = new List<GSTR1Report>();
                        var lstmismatch = new List<GSTR1Report>();
                        var lstmatch = new List<GSTR1Report>();

                        // After the trimming above, every remaining accounts row has a portal row
                        // with the same number, so lstinvSubFoc at 439 is expected to be empty
                        // here.
                        var lstFtemp = lstFocB2CLRec.Where(x => lstGSTB2CLRec.Any(y => x.InvNo == y.InvNo)).ToList();
                        lstinvSubFoc = lstFocB2CLRec.Except(lstFtemp).ToList();

                        // After the trimming this holds every remaining accounts row, so the
                        // matching step runs whenever the section reaches this point.
                        if (lstFtemp.Count > 0)
                        {
                            //Grp Remove Duplicates
                            var lstFFocustemp = lstFtemp.GroupBy(y => new { y.VType, y.InvNo, y.pos })
                            .Select(y => new GSTR1Report
                            {
                                VType = y.Key.VType,
                                InvNo = y.Key.InvNo,
                                pos = y.Key.pos

                            }).ToList();

                            var blnsplittrans = false;

                            // Each item is one VType, InvNo and pos key, used only to select the
                            // rows of that invoice from each side.
                            foreach (var item in lstFFocustemp)
                            {
                                blnsplittrans = false;

                                // The accounts rows of the invoice, sorted by Rate like the portal
                                // rows, so that the checks below compare rate with rate.
                                var lstFSplit = lstFtemp.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // Portal rows are selected by InvNo only, matching the B2CL key.
                                var lstGSplit = lstGSTB2CLRec.Where(x => x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // The same count test as in B2B. Example: accounts rows at 12% and
                                // 18% against a single portal row at 18% give 2 against 1, so the
                                // invoice is mismatched.
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(y => !lstGSplit.Any(x => x.Rate == y.Rate)).Count() > 0 || lstGSplit.Where(y => !lstFSplit.Any(x => x.Rate == y.Rate)).Count() > 0)
                                {
                                    // Both directions of the rate-set test run, so an extra rate
                                    // on either side marks the invoice even when the row counts
                                    // agree.
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.InvValue == y.InvValue && x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count() > 0)
                                {
                                    // This field test leaves out GSTIN, so B2CL invoices are
                                    // matched on number, date, rate and amounts only.
                                    blnsplittrans = true;
                                }

                                else
                                {
                                    // Matched B2CL invoices add their accounts rows unchanged. The
                                    // amounts shown later come from the books.
                                    lstmatch = lstmatch.Concat(lstFSplit).ToList();
                                }

                                if (blnsplittrans == true)
                                {
                                    // All rows of a failed invoice move together, so a single
                                    // differing rate sends the whole invoice to the mismatched
                                    // list.
                                    lstmismatch = lstmismatch.Concat(lstFSplit).ToList();
                                }
                            }

                            // Skipped when every B2CL invoice matched. Then no B2CL diff entries
                            // are written.
                            if (lstmismatch.Count > 0)
                            {
                                // Sorting by pos, InvNo and Rate keeps each invoice's rows
                                // adjacent for the loop at 545.
                                lstmismatch = lstmismatch.OrderBy(x => x.pos).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Portal rows whose number appears in the accounts. After the
                                // trimming above, this is the whole portal list for the section.
                                var lstGFAlmeno = lstGSTB2CLRec.Where(y => lstFocB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();

                                // Per-rate totals of the mismatched accounts rows, keyed with pos
                                // in place of GSTIN.
                                var dembinvGroupby = lstmismatch.GroupBy(y => new { y.VType, y.VName, y.InvNo, y.InvDate, y.InvValue, y.CustomerVendor, y.pos, y.BusinessType, y.Rate }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    pos = y.Key.pos,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Rate = y.Key.Rate
                                }).ToList();
                                // Copies of the per-rate totals with the fields that the diff loop
                                // reads. The control-break loop below reads them in sorted order.
                                var lstGFFocustemp = dembinvGroupby.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    pos = x.pos,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    Rate = x.Rate,
                                    BusinessType = x.BusinessType
                                }).ToList();
                                // Sorted with pos first, so that rows of one number with the same
                                // pos stay next to each other for the key test in the loop.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.pos).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();


                                // The previous-key holders for B2CL. They are read only after row
                                // 0 has set them, so the start values never reach an entry.
                                int dblocVType = 0;
                                string dblocInvNo = string.Empty;
                                string PrvGSTIN = string.Empty;
                                string dbPrvBusinessType = string.Empty;

                                bool dblocInvDte = false;
                                bool dblocWghRate = false;
                                bool dblocWthTaxVal = false;
                                bool dblocWthInvVal = false;
                                bool dblocCGST = false;
                                bool dblocSGST = false;
                                bool dblocIGST = false;
                                bool dblocCess = false;

                                // Control-break on VType and InvNo only, so this section's invoice
                                // boundary ignores pos.
                                for (int j = 0; j < lstGFFocustemp.Count; j++)
                                {
                                    if (j != 0)
                                    {
                                        // A change in VType or InvNo closes the invoice. The flags
                                        // gathered so far are written out and then cleared for the
                                        // next number.
                                        if (lstGFFocustemp[j].VType != dblocVType || lstGFFocustemp[j].InvNo != dblocInvNo)
                                        {
                                            lstFocusDiff.Add(new GSTDataDiff
                                            {
                                                VType = dblocVType,
                                                InvNo = dblocInvNo,
                                                pos = PrvGSTIN,
                                                BusinessType = dbPrvBusinessType,
                                                Date = dblocInvDte,
                                                Rate = dblocWghRate,
                                                TaxableValue = dblocWthTaxVal,
                                                InvValue = dblocWthInvVal,
                                                CGST = dblocCGST,
                                                SGST = dblocSGST,
                                                IGST = dblocIGST,
                                                Cess = dblocCess
                                            });

                                            // The reset keeps one invoice's differences from
                                            // spreading into the next B2CL entry.
                                            dblocInvDte = false;
                                            dblocWghRate = false;
                                            dblocWthTaxVal = false;
                                            dblocWthInvVal = false;
                                            dblocCGST = false;
                                            dblocSGST = false;
                                            dblocIGST = false;
                                            dblocCess = false;
                                        }
                                    }

                                    // Updated after the key test so that the next pass compares
                                    // against this row.
                                    dblocVType = lstGFFocustemp[j].VType;
                                    dblocInvNo = lstGFFocustemp[j].InvNo;
                                    dbPrvBusinessType = lstGFFocustemp[j].BusinessType;

                                    // Portal rows at the same invoice number and rate. Every field
                                    // difference against any of them sets the matching flag.
                                    var lstFdtall = lstGFAlmeno.Where(x => x.InvNo == lstGFFocustemp[j].InvNo && x.Rate == lstGFFocustemp[j].Rate).OrderBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();

                                    // Empty when the books have a rate that the portal lacks for
                                    // this number. The else branch then flags the rate and every
                                    // amount.
                                    if (lstFdtall.Count > 0)
                                    {
                                        // Every portal row at this rate is compared, and any
                                        // difference sets the matching flag for the whole invoice.
                                        for (int k = 0; k < lstFdtall.Count; k++)
                                        {
                                            if (lstGFFocustemp[j].InvDate != lstFdtall[k].InvDate)
                                                dblocInvDte = true;

                                            if (lstGFFocustemp[j].Rate != lstFdtall[k].Rate)
                                                dblocWghRate = true;

                                            // Example: a B2CL invoice at 18% with a taxable value
                                            // of 50000 in the books and 45000 on the portal sets
                                            // this flag.
                                            if (lstGFFocustemp[j].TaxableValue != lstFdtall[k].TaxableValue)
                                                dblocWthTaxVal = true;

                                            // InvValue comes from the grouping key, so it is the
                                            // recorded invoice value, compared as a whole with the
                                            // portal's value.
                                            if (lstGFFocustemp[j].InvValue != lstFdtall[k].InvValue)
                                                dblocWthInvVal = true;

                                            if (lstGFFocustemp[j].CGST != lstFdtall[k].CGST)
                                                dblocCGST = true;

                                            if (lstGFFocustemp[j].SGST != lstFdtall[k].SGST)
                                                dblocSGST = true;

                                            if (lstGFFocustemp[j].IGST != lstFdtall[k].IGST)
                                                dblocIGST = true;

                                            if (lstGFFocustemp[j].Cess != lstFdtall[k].Cess)
                                                dblocCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No portal row at this rate. The date flag stays as it
                                        // was, and every amount flag and the rate flag are set.
                                        dblocWghRate = true;
                                        dblocWthTaxVal = true;
                                        dblocWthInvVal = true;
                                        dblocCGST = true;
                                        dblocSGST = true;
                                        dblocIGST = true;
                                        dblocCess = true;
                                    }

                                    // Emits the last B2CL invoice, which the key-change test in
                                    // the loop never reaches.
                                    if ((lstGFFocustemp.Count - 1) == j)
                                    {
                                        // For B2CL, the last entry takes pos from the row itself,
                                        // together with VType, InvNo and BusinessType.
                                        lstFocusDiff.Add(new GSTDataDiff
                                        {
                                            VType = lstGFFocustemp[j].VType,
                                            InvNo = lstGFFocustemp[j].InvNo,
                                            pos = lstGFFocustemp[j].pos,
                                            BusinessType = lstGFFocustemp[j].BusinessType,
                                            Date = dblocInvDte,
                                            Rate = dblocWghRate,
                                            TaxableValue = dblocWthTaxVal,
                                            InvValue = dblocWthInvVal,
                                            CGST = dblocCGST,
                                            SGST = dblocSGST,
                                            IGST = dblocIGST,
                                            Cess = dblocCess
                                        });
                                    }
                                }

                                // Portal totals per invoice for B2CL, using the common grouping
                                // key that includes GSTIN and PlaceofSupply.
                                var dembinvGroupbyFF = lstGSTB2CLRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // One row per portal B2CL invoice. The loop below uses these rows
                                // as the source of the figures written into the mismatched rows.
                                var dembinvGroupbyFFtemp = dembinvGroupbyFF.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();

                                // Groups on the common key that includes GSTIN and PlaceofSupply,
                                // so mismatched rows that differ in those fields stay separate
                                // rows for one number.
                                var dembinvGroupbyFFdemb = lstmismatch.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // Replaces the rate rows with one row per invoice key. Rate is not
                                // copied, so the per-rate detail survives only in lstFocusDiff.
                                lstmismatch = dembinvGroupbyFFdemb.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();

                                // Mismatched B2CL rows take their amounts, Flag and CFS from the
                                // portal totals with the same InvNo.
                                foreach (var first in dembinvGroupbyFFtemp)
                                {
                                    // Pairs on InvNo alone, the B2CL key. Every portal group with
                                    // that number writes into the row in turn, and the last one
                                    // wins.
                                    var dembinvGroupbyFFdembfil = lstmismatch.Where(x => x.InvNo == first.InvNo).ToList();
                                    dembinvGroupbyFFdembfil.ForEach(itemS =>
                                    {
                                        itemS.Flag = first.Flag;
                                        itemS.CFS = first.CFS;

                                        itemS.InvValue = first.InvValue;
                                        itemS.TaxableValue = first.TaxableValue;
                                        itemS.CGST = first.CGST;
                                        itemS.SGST = first.SGST;
                                        itemS.IGST = first.IGST;
                                        itemS.Cess = first.Cess;
                                    });
                                }
                            }

                            // Matched B2CL rows take only the portal Flag. CFS is not copied in
                            // this section.
                            foreach (var first in lstGSTB2CLRec)
                            {
                                // Pairs matched rows with portal rows on InvNo. Each portal rate
                                // row is visited, so the last one in the list decides Flag.
                                var lstmatchfil = lstmatch.Where(x => x.InvNo == first.InvNo).ToList();
                                lstmatchfil.ForEach(itemS =>
                                {
                                    itemS.Flag = first.Flag;
                                });
                            }
                        }

                        // B2CL results join the method-wide lists after the B2B results, in the
                        // same order of lists.
                        lstMissmatched = lstMissmatched.Concat(lstmismatch).ToList();
                        lstMatched = lstMatched.Concat(lstmatch).ToList();
                        // After the trimming above, this adds nothing in practice, because the
                        // rows missing in the portal were already added during the trimming.
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstinvSubFoc).ToList();
                    }
                }
                else if (lstFocB2CLRec != null && lstFocB2CLRec.Count > 0) // Only accounts have records
                {
                    // With no portal B2CL rows, every accounts B2CL row is listed as missing in
                    // the portal, and no diff entries are written.
                    lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstFocB2CLRec).ToList();
                }
                else if (lstGSTB2CLRec != null && lstGSTB2CLRec.Count > 0) // Only GSTN has records
                {
                    // With no accounts B2CL rows, every portal B2CL row is listed as missing in
                    // the accounts.
                    lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstGSTB2CLRec).ToList();
                }

                ///////////////////****************************** EXP

                if (lstFocEXPRec != null && lstFocEXPRec.Count > 0 && lstGSTEXPRec != null && lstGSTEXPRec.Count > 0)
                {
                    // Receives the portal export rows whose InvNo and exp_typ pair has no accounts
                    // counterpart.
                    var lstEXPtemp = new List<GSTR1Report>();

                    // Export invoices are keyed by InvNo and exp_typ. The same number under
                    // another export type counts as a different invoice.
                    lstEXPtemp = lstGSTEXPRec.Where(y => !lstFocEXPRec.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                    // Skipped when every portal export invoice has an accounts partner on both
                    // number and export type.
                    if (lstEXPtemp.Count > 0)
                    {
                        // All portal rows of the unmatched export invoices are reported as missing
                        // in the accounts and then removed at 782.
                        var lstEXPdembtemp = lstGSTEXPRec.Where(y => lstEXPtemp.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                        // Holds at least the rows of lstEXPtemp, since each of them matches its
                        // own key.
                        if (lstEXPdembtemp.Count > 0)
                        {
                            lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstEXPdembtemp).ToList();
                        }
                        // Trims the portal export list so that the accounts-side test and the
                        // matching below see only shared invoices.
                        lstGSTEXPRec = lstGSTEXPRec.Except(lstEXPdembtemp).ToList();
                    }
                    // The accounts export list is not trimmed, so the split into rows found and
                    // not found in the portal happens just below.
                    if (lstFocEXPRec.Count > 0)
                    {
                        // Per-section buckets for exports. Being declared in this block, they
                        // start empty.
                        var lstinvSubFoc = new List<GSTR1Report>();
                        var lstmismatch = new List<GSTR1Report>();
                        var lstmatch = new List<GSTR1Report>();

                        // Accounts export rows with a portal counterpart on InvNo and exp_typ. The
                        // rest at 791 are reported as missing in the portal.
                        var lstFtemp = lstFocEXPRec.Where(x => lstGSTEXPRec.Any(y => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                        lstinvSubFoc = lstFocEXPRec.Except(lstFtemp).ToList();

                        // Empty when no accounts export invoice has a portal partner. Then only
                        // lstinvSubFoc adds to the results.
                        if (lstFtemp.Count > 0)
                        {
                            //Grp Remove Duplicates
                            var lstFFocustemp = lstFtemp.GroupBy(y => new { y.VType, y.InvNo, y.exp_typ })
                            .Select(y => new GSTR1Report
                            {
                                VType = y.Key.VType,
                                InvNo = y.Key.InvNo,
                                exp_typ = y.Key.exp_typ

                            }).ToList();

                            // Reset at the top of every pass so that each export invoice is judged
                            // on its own rows.
                            var blnsplittrans = false;

                            // Each item is a VType, InvNo and exp_typ key without amounts.
                            foreach (var item in lstFFocustemp)
                            {
                                blnsplittrans = false;

                                // The accounts rows of the invoice, sorted by Rate so that they
                                // line up with the portal rows.
                                var lstFSplit = lstFtemp.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // Portal rows are picked on number and export type. Example:
                                // invoice E1 under one export type in the books and E1 under
                                // another on the portal never reach this point, because both sides
                                // were reported as missing.
                                var lstGSplit = lstGSTEXPRec.Where(x => x.InvNo == item.InvNo && x.exp_typ == item.exp_typ).OrderBy(z => z.Rate).ToList();

                                // Example: accounts rows at 0% and 18% against one portal row at
                                // 0% give 2 against 1, so the invoice is mismatched.
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(y => !lstGSplit.Any(x => x.Rate == y.Rate)).Count() > 0 || lstGSplit.Where(y => !lstFSplit.Any(x => x.Rate == y.Rate)).Count() > 0)
                                {
                                    // Counts agree, but a rate occurs on one side only, so the
                                    // invoice is mismatched.
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.exp_typ == y.exp_typ && x.InvValue == y.InvValue && x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count() > 0)
                                {
                                    // The export field test also requires exp_typ to be equal,
                                    // together with date, rate and every amount, compared exactly.
                                    blnsplittrans = true;
                                }

                                else
                                {
                                    // Matched exports add their accounts rows unchanged.
                                    lstmatch = lstmatch.Concat(lstFSplit).ToList();
                                }

                                if (blnsplittrans == true)
                                {
                                    // A failed export invoice moves all of its accounts rows to
                                    // the mismatched bucket.
                                    lstmismatch = lstmismatch.Concat(lstFSplit).ToList();
                                }
                            }

                            // Skipped when every export invoice matched. Then no export diff
                            // entries are written.
                            if (lstmismatch.Count > 0)
                            {
                                // Sorting by exp_typ, InvNo and Rate keeps each export invoice's
                                // rows adjacent for the loop at 897.
                                lstmismatch = lstmismatch.OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Portal export rows whose number and type appear in the accounts.
                                // These are the targets for the field flags.
                                var lstGFAlmeno = lstGSTEXPRec.Where(y => lstFocEXPRec.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();

                                // Per-rate totals of the mismatched export rows.
                                var dembEXPGroupby = lstmismatch.GroupBy(y => new { y.VType, y.VName, y.InvNo, y.InvDate, y.InvValue, y.CustomerVendor, y.exp_typ, y.BusinessType, y.Rate }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    exp_typ = y.Key.exp_typ,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Rate = y.Key.Rate
                                }).ToList();
                                // Copies of the per-rate export totals with the fields that the
                                // diff loop reads.
                                var lstGFFocustemp = dembEXPGroupby.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    exp_typ = x.exp_typ,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    Rate = x.Rate,
                                    BusinessType = x.BusinessType
                                }).ToList();
                                // Sorted with exp_typ first, so that the rows of one number and
                                // type stay next to each other for the key test.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();


                                // The previous-key holders for exports, including the export type.
                                // They are read only after row 0 has set them.
                                int dblocVType = 0;
                                string dblocInvNo = string.Empty;
                                string Prvexp_typ = string.Empty;
                                string dbPrvBusinessType = string.Empty;

                                bool dblocInvDte = false;
                                bool dblocWghRate = false;
                                bool dblocWthTaxVal = false;
                                bool dblocWthInvVal = false;
                                bool dblocCGST = false;
                                bool dblocSGST = false;
                                bool dblocIGST = false;
                                bool dblocCess = false;

                                // Walks the per-rate export totals in sorted order. Each export
                                // invoice yields exactly one GSTDataDiff, written when its key
                                // changes or when the list ends.
                                for (int j = 0; j < lstGFFocustemp.Count; j++)
                                {
                                    if (j != 0)
                                    {
                                        // Invoice boundary for exports: a change in VType, InvNo
                                        // or exp_typ.
                                        if (lstGFFocustemp[j].VType != dblocVType || lstGFFocustemp[j].InvNo != dblocInvNo || lstGFFocustemp[j].exp_typ != Prvexp_typ)
                                        {
                                            // Closes the previous export invoice with the key and
                                            // the flags gathered across its rate rows.
                                            lstFocusDiff.Add(new GSTDataDiff
                                            {
                                                VType = dblocVType,
                                                InvNo = dblocInvNo,
                                                exp_typ = Prvexp_typ,
                                                BusinessType = dbPrvBusinessType,
                                                Date = dblocInvDte,
                                                Rate = dblocWghRate,
                                                TaxableValue = dblocWthTaxVal,
                                                InvValue = dblocWthInvVal,
                                                CGST = dblocCGST,
                                                SGST = dblocSGST,
                                                IGST = dblocIGST,
                                                Cess = dblocCess
                                            });

                                            // Without this reset, one export invoice's differences
                                            // would be repeated in the entries of later invoices.
                                            dblocInvDte = false;
                                            dblocWghRate = false;
                                            dblocWthTaxVal = false;
                                            dblocWthInvVal = false;
                                            dblocCGST = false;
                                            dblocSGST = false;
                                            dblocIGST = false;
                                            dblocCess = false;
                                        }
                                    }

                                    // Updated after the key test so that the next pass compares
                                    // against this row.
                                    dblocVType = lstGFFocustemp[j].VType;
                                    dblocInvNo = lstGFFocustemp[j].InvNo;
                                    Prvexp_typ = lstGFFocustemp[j].exp_typ;
                                    dbPrvBusinessType = lstGFFocustemp[j].BusinessType;

                                    // Portal rows with the same number, export type and rate, used
                                    // for the field comparison.
                                    var lstFdtall = lstGFAlmeno.Where(x => x.InvNo == lstGFFocustemp[j].InvNo && x.exp_typ == Prvexp_typ && x.Rate == lstGFFocustemp[j].Rate).OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();

                                    // Empty when the books have a rate that the portal lacks for
                                    // this export invoice.
                                    if (lstFdtall.Count > 0)
                                    {
                                        for (int k = 0; k < lstFdtall.Count; k++)
                                        {
                                            // Example: the same amounts with a different date set
                                            // only the Date flag for the export invoice.
                                            if (lstGFFocustemp[j].InvDate != lstFdtall[k].InvDate)
                                                dblocInvDte = true;

                                            if (lstGFFocustemp[j].Rate != lstFdtall[k].Rate)
                                                dblocWghRate = true;

                                            // The taxable value is the sum of the accounts rows at
                                            // one rate. Example: 600 and 400 at 18% give 1000, so
                                            // a portal row with 1000 leaves this flag clear.
                                            if (lstGFFocustemp[j].TaxableValue != lstFdtall[k].TaxableValue)
                                                dblocWthTaxVal = true;

                                            if (lstGFFocustemp[j].InvValue != lstFdtall[k].InvValue)
                                                dblocWthInvVal = true;

                                            if (lstGFFocustemp[j].CGST != lstFdtall[k].CGST)
                                                dblocCGST = true;

                                            if (lstGFFocustemp[j].SGST != lstFdtall[k].SGST)
                                                dblocSGST = true;

                                            if (lstGFFocustemp[j].IGST != lstFdtall[k].IGST)
                                                dblocIGST = true;

                                            if (lstGFFocustemp[j].Cess != lstFdtall[k].Cess)
                                                dblocCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No portal row at this rate. The rate flag and every
                                        // amount flag are set, and the date flag stays as it was.
                                        dblocWghRate = true;
                                        dblocWthTaxVal = true;
                                        dblocWthInvVal = true;
                                        dblocCGST = true;
                                        dblocSGST = true;
                                        dblocIGST = true;
                                        dblocCess = true;
                                    }

                                    // Emits the last export invoice.
                                    if ((lstGFFocustemp.Count - 1) == j)
                                    {
                                        // The last export entry takes exp_typ and the other key
                                        // fields from the row itself.
                                        lstFocusDiff.Add(new GSTDataDiff
                                        {
                                            VType = lstGFFocustemp[j].VType,
                                            InvNo = lstGFFocustemp[j].InvNo,
                                            exp_typ = lstGFFocustemp[j].exp_typ,
                                            BusinessType = lstGFFocustemp[j].BusinessType,
                                            Date = dblocInvDte,
                                            Rate = dblocWghRate,
                                            TaxableValue = dblocWthTaxVal,
                                            InvValue = dblocWthInvVal,
                                            CGST = dblocCGST,
                                            SGST = dblocSGST,
                                            IGST = dblocIGST,
                                            Cess = dblocCess
                                        });
                                    }
                                }

                                // Portal totals per export invoice. exp_typ is not part of this
                                // key, but the filter at 1081 still pairs on it.
                                var dembinvGroupbyFF = lstGSTEXPRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // One row per portal export invoice. The loop below uses these
                                // rows as the source of the mismatched figures.
                                var dembinvGroupbyFFtemp = dembinvGroupbyFF.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();

                                // Collapses the mismatched export rows to one row per invoice on
                                // the same key as the portal totals.
                                var dembinvGroupbyFFdemb = lstmismatch.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag
                                }).ToList();

                                // Replaces the rate rows with one row per export invoice. Rate is
                                // not copied.
                                lstmismatch = dembinvGroupbyFFdemb.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag
                                }).ToList();

                                // Mismatched export rows take their amounts, Flag and CFS from the
                                // portal totals.
                                foreach (var first in dembinvGroupbyFFtemp)
                                {
                                    var dembinvGroupbyFFdembfil = lstmismatch.Where(x => x.InvNo == first.InvNo && x.exp_typ == first.exp_typ).ToList();
                                    dembinvGroupbyFFdembfil.ForEach(itemS =>
                                    {
                                        // Flag, CFS and every amount come from the portal group,
                                        // so the mismatched export row shows portal figures.
                                        itemS.Flag = first.Flag;
                                        itemS.CFS = first.CFS;

                                        itemS.InvValue = first.InvValue;
                                        itemS.TaxableValue = first.TaxableValue;
                                        itemS.CGST = first.CGST;
                                        itemS.SGST = first.SGST;
                                        itemS.IGST = first.IGST;
                                        itemS.Cess = first.Cess;
                                    });
                                }
                            }

                            // Matched export rows take only the portal Flag.
                            foreach (var first in lstGSTEXPRec)
                            {
                                // Pairs matched export rows with portal rows on number and export
                                // type. The last portal row visited decides Flag.
                                var lstmatchfil = lstmatch.Where(x => x.InvNo == first.InvNo && x.exp_typ == first.exp_typ).ToList();
                                lstmatchfil.ForEach(itemS =>
                                {
                                    itemS.Flag = first.Flag;
                                });
                            }
                        }

                        // Export results join the method-wide lists after the B2B and B2CL
                        // results.
                        lstMissmatched = lstMissmatched.Concat(lstmismatch).ToList();
                        lstMatched = lstMatched.Concat(lstmatch).ToList();
                        // Accounts export rows without a portal partner on number and type are
                        // added here as missing in the portal.
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstinvSubFoc).ToList();
                    }
                }
                else if (lstFocEXPRec != null && lstFocEXPRec.Count > 0) // Only accounts have records
                {
                    // With no portal export rows, every accounts export row is listed as missing
                    // in the portal.
                    lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstFocEXPRec).ToList();
                }
                else if (lstGSTEXPRec != null && lstGSTEXPRec.Count > 0) // Only GSTN has records
                {
                    // With no accounts export rows, every portal export row is listed as missing
                    // in the accounts.
                    lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstGSTEXPRec).ToList();
                }


                ///////////////////****************************** CDNR

                if (lstFocCDNRRec != null && lstFocCDNRRec.Count > 0 && lstGSTCDNRRec != null && lstGSTCDNRRec.Count > 0)
                {
                    // Receives the portal notes whose InvNo, GSTIN and Document key has no
                    // accounts counterpart.
                    var lstCDNRtemp = new List<GSTR1Report>();

                    // Registered credit and debit notes are keyed by InvNo, GSTIN and Document, so
                    // a credit note and a debit note with the same number are kept apart.
                    // Unmatched portal notes are listed as missing in the accounts and removed at
                    // 1132.
                    lstCDNRtemp = lstGSTCDNRRec.Where(y => !lstFocCDNRRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                    // Skipped when every portal note has an accounts partner on all three key
                    // parts.
                    if (lstCDNRtemp.Count > 0)
                    {
                        // All rate rows of each unmatched note move together into the
                        // missing-in-accounts list.
                        var lstCDNRdembtemp = lstGSTCDNRRec.Where(y => lstCDNRtemp.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                        lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstCDNRdembtemp).ToList();
                        // Trims the portal note list, so the matching below sees only notes
                        // present in the accounts.
                        lstGSTCDNRRec = lstGSTCDNRRec.Except(lstCDNRdembtemp).ToList();
                    }
                    // The accounts note list is not trimmed. Its split into found and not-found
                    // notes is done just below.
                    if (lstFocCDNRRec.Count > 0)
                    {
                        // Per-section buckets for registered notes. Being declared in this block,
                        // they start empty.
                        var lstinvSubFoc = new List<GSTR1Report>();
                        var lstmismatch = new List<GSTR1Report>();
                        var lstmatch = new List<GSTR1Report>();

                        // Accounts notes with a portal counterpart on the three-part key. The rest
                        // at 1141 are reported as missing in the portal.
                        var lstFtemp = lstFocCDNRRec.Where(x => lstGSTCDNRRec.Any(y => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                        lstinvSubFoc = lstFocCDNRRec.Except(lstFtemp).ToList();

                        // Empty when no accounts note has a portal partner. Then only lstinvSubFoc
                        // adds to the results.
                        if (lstFtemp.Count > 0)
                        {
                            //Grp Remove Duplicates
                            var lstFFocustemp = lstFtemp.GroupBy(y => new { y.VType, y.InvNo, y.GSTIN, y.Document })
                            .Select(y => new GSTR1Report
                            {
                                VType = y.Key.VType,
                                InvNo = y.Key.InvNo,
                                GSTIN = y.Key.GSTIN,
                                Document = y.Key.Document

                            }).ToList();

                            // Reset at the top of every pass so that each note is judged on its
                            // own rows.
                            var blnsplittrans = false;

                            // Each item is a VType, InvNo, GSTIN and Document key without amounts.
                            foreach (var item in lstFFocustemp)
                            {
                                blnsplittrans = false;

                                // The accounts rows of the note, sorted by Rate so that they line
                                // up with the portal rows.
                                var lstFSplit = lstFtemp.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // Portal rows are selected by InvNo and GSTIN, and Document is
                                // checked in the full-field test at 1175.
                                var lstGSplit = lstGSTCDNRRec.Where(x => x.InvNo == item.InvNo && x.GSTIN == item.GSTIN).OrderBy(z => z.Rate).ToList();

                                // Example: a note with accounts rows at 5% and 12% against one
                                // portal row gives 2 against 1, so the note is mismatched.
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(y => !lstGSplit.Any(x => x.Rate == y.Rate)).Count() > 0 || lstGSplit.Where(y => !lstFSplit.Any(x => x.Rate == y.Rate)).Count() > 0)
                                {
                                    // Counts agree, but a rate occurs on one side only, so the
                                    // note is mismatched.
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.Document == y.Document && x.GSTIN == y.GSTIN && x.InvValue == y.InvValue && x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count() > 0)
                                {
                                    // Every accounts rate row needs a portal row equal on date,
                                    // rate, Document, GSTIN and every amount, compared exactly.
                                    blnsplittrans = true;
                                }

                                else
                                {
                                    // Matched notes add their accounts rows unchanged.
                                    lstmatch = lstmatch.Concat(lstFSplit).ToList();
                                }

                                if (blnsplittrans == true)
                                {
                                    // A failed note moves all of its accounts rows to the
                                    // mismatched bucket.
                                    lstmismatch = lstmismatch.Concat(lstFSplit).ToList();
                                }
                            }

                            // Skipped when every registered note matched. Then no CDNR diff
                            // entries are written.
                            if (lstmismatch.Count > 0)
                            {
                                // Sorting by GSTIN, InvNo and Rate keeps each note's rows adjacent
                                // for the loop at 1250.
                                lstmismatch = lstmismatch.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Portal notes whose three-part key appears in the accounts. These
                                // are the targets for the field flags.
                                var lstGFAlmeno = lstGSTCDNRRec.Where(y => lstFocCDNRRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();

                                // Per-rate totals, keyed with Document as well.
                                var dembinvGroupby = lstmismatch.GroupBy(y => new { y.VType, y.VName, y.InvNo, y.InvDate, y.InvValue, y.CustomerVendor, y.GSTIN, y.BusinessType, y.Rate, y.Document }).Select(y => new GSTR1Report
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
                                    Rate = y.Key.Rate,
                                    Document = y.Key.Document
                                }).ToList();
                                // Copies of the per-rate note totals, Document included, for the
                                // diff loop.
                                var lstGFFocustemp = dembinvGroupby.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    Rate = x.Rate,
                                    BusinessType = x.BusinessType,
                                    Document = x.Document
                                }).ToList();
                                // Sorted by GSTIN, InvNo and Rate, so that the rows of one note
                                // stay next to each other for the key test.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();


                                // The previous-key holders for registered notes. They are read
                                // only after row 0 has set them.
                                int dblocVType = 0;
                                string dblocInvNo = string.Empty;
                                string PrvGSTIN = string.Empty;
                                string dbPrvBusinessType = string.Empty;

                                bool dblocInvDte = false;
                                bool dblocWghRate = false;
                                bool dblocWthTaxVal = false;
                                bool dblocWthInvVal = false;
                                bool dblocCGST = false;
                                bool dblocSGST = false;
                                bool dblocIGST = false;
                                bool dblocCess = false;

                                // Walks the per-rate note totals in sorted order. Each note yields
                                // one GSTDataDiff, written when its key changes or when the list
                                // ends.
                                for (int j = 0; j < lstGFFocustemp.Count; j++)
                                {
                                    if (j != 0)
                                    {
                                        // Note boundary: a change in VType, InvNo or GSTIN.
                                        if (lstGFFocustemp[j].VType != dblocVType || lstGFFocustemp[j].InvNo != dblocInvNo || lstGFFocustemp[j].GSTIN != PrvGSTIN)
                                        {
                                            // Closes the previous note with its key and the flags
                                            // gathered across its rate rows.
                                            lstFocusDiff.Add(new GSTDataDiff
                                            {
                                                VType = dblocVType,
                                                InvNo = dblocInvNo,
                                                GSTIN = PrvGSTIN,
                                                BusinessType = dbPrvBusinessType,
                                                Date = dblocInvDte,
                                                Rate = dblocWghRate,
                                                TaxableValue = dblocWthTaxVal,
                                                InvValue = dblocWthInvVal,
                                                CGST = dblocCGST,
                                                SGST = dblocSGST,
                                                IGST = dblocIGST,
                                                Cess = dblocCess
                                            });

                                            // The reset keeps one note's differences out of the
                                            // next note's entry.
                                            dblocInvDte = false;
                                            dblocWghRate = false;
                                            dblocWthTaxVal = false;
                                            dblocWthInvVal = false;
                                            dblocCGST = false;
                                            dblocSGST = false;
                                            dblocIGST = false;
                                            dblocCess = false;
                                        }
                                    }

                                    // Updated after the key test so that the next pass compares
                                    // against this row.
                                    dblocVType = lstGFFocustemp[j].VType;
                                    dblocInvNo = lstGFFocustemp[j].InvNo;
                                    PrvGSTIN = lstGFFocustemp[j].GSTIN;
                                    dbPrvBusinessType = lstGFFocustemp[j].BusinessType;

                                    // Portal rows with the same number, GSTIN and rate.
                                    var lstFdtall = lstGFAlmeno.Where(x => x.InvNo == lstGFFocustemp[j].InvNo && x.GSTIN == PrvGSTIN && x.Rate == lstGFFocustemp[j].Rate).OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();

                                    // Empty when the books have a rate that the portal lacks for
                                    // this note. The else branch then flags the rate and every
                                    // amount.
                                    if (lstFdtall.Count > 0)
                                    {
                                        for (int k = 0; k < lstFdtall.Count; k++)
                                        {
                                            if (lstGFFocustemp[j].InvDate != lstFdtall[k].InvDate)
                                                dblocInvDte = true;

                                            if (lstGFFocustemp[j].Rate != lstFdtall[k].Rate)
                                                dblocWghRate = true;

                                            // Example: a credit note at 18% with taxable 1000 in
                                            // the books and 900 on the portal sets this flag.
                                            if (lstGFFocustemp[j].TaxableValue != lstFdtall[k].TaxableValue)
                                                dblocWthTaxVal = true;

                                            if (lstGFFocustemp[j].InvValue != lstFdtall[k].InvValue)
                                                dblocWthInvVal = true;

                                            if (lstGFFocustemp[j].CGST != lstFdtall[k].CGST)
                                                dblocCGST = true;

                                            if (lstGFFocustemp[j].SGST != lstFdtall[k].SGST)
                                                dblocSGST = true;

                                            if (lstGFFocustemp[j].IGST != lstFdtall[k].IGST)
                                                dblocIGST = true;

                                            if (lstGFFocustemp[j].Cess != lstFdtall[k].Cess)
                                                dblocCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No portal row at this rate. The rate flag and every
                                        // amount flag are set, and the date flag stays as it was.
                                        dblocWghRate = true;
                                        dblocWthTaxVal = true;
                                        dblocWthInvVal = true;
                                        dblocCGST = true;
                                        dblocSGST = true;
                                        dblocIGST = true;
                                        dblocCess = true;
                                    }

                                    // Emits the last note.
                                    if ((lstGFFocustemp.Count - 1) == j)
                                    {
                                        // The last registered note is written with its own key
                                        // values and the flags gathered so far.
                                        lstFocusDiff.Add(new GSTDataDiff
                                        {
                                            VType = lstGFFocustemp[j].VType,
                                            InvNo = lstGFFocustemp[j].InvNo,
                                            GSTIN = lstGFFocustemp[j].GSTIN,
                                            BusinessType = lstGFFocustemp[j].BusinessType,
                                            Date = dblocInvDte,
                                            Rate = dblocWghRate,
                                            TaxableValue = dblocWthTaxVal,
                                            InvValue = dblocWthInvVal,
                                            CGST = dblocCGST,
                                            SGST = dblocSGST,
                                            IGST = dblocIGST,
                                            Cess = dblocCess
                                        });
                                    }
                                }

                                // Portal totals per note, keyed with Document.
                                var dembinvGroupbyFF = lstGSTCDNRRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document}).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag,
                                    Document = y.Key.Document
                                }).ToList();

                                // One row per portal note, keyed with Document. The loop below
                                // takes the mismatched figures from these rows.
                                var dembinvGroupbyFFtemp = dembinvGroupbyFF.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag,
                                    Document = x.Document
                                }).ToList();

                                // Collapses the mismatched notes to one row per note on the same
                                // key as the portal totals, Document included.
                                var dembinvGroupbyFFdemb = lstmismatch.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag,
                                    Document = y.Key.Document
                                }).ToList();

                                // Replaces the rate rows with one row per note. Rate is not
                                // copied.
                                lstmismatch = dembinvGroupbyFFdemb.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag,
                                    Document = x.Document
                                }).ToList();

                                // Mismatched notes take their amounts, Flag and CFS from the
                                // portal totals with the same InvNo, GSTIN and Document.
                                foreach (var first in dembinvGroupbyFFtemp)
                                {
                                    var dembinvGroupbyFFdembfil = lstmismatch.Where(x => x.InvNo == first.InvNo && x.GSTIN == first.GSTIN && x.Document == first.Document).ToList();
                                    dembinvGroupbyFFdembfil.ForEach(itemS =>
                                    {
                                        // Flag, CFS and every amount come from the portal group,
                                        // so a mismatched note shows portal figures.
                                        itemS.Flag = first.Flag;
                                        itemS.CFS = first.CFS;

                                        itemS.InvValue = first.InvValue;
                                        itemS.TaxableValue = first.TaxableValue;
                                        itemS.CGST = first.CGST;
                                        itemS.SGST = first.SGST;
                                        itemS.IGST = first.IGST;
                                        itemS.Cess = first.Cess;
                                    });
                                }
                            }

                            // Matched notes take the portal Flag and CFS.
                            foreach (var first in lstGSTCDNRRec)
                            {
                                // Pairs matched notes with portal rows on all three key parts. The
                                // last portal row visited decides Flag and CFS.
                                var lstmatchfil = lstmatch.Where(x => x.InvNo == first.InvNo && x.GSTIN == first.GSTIN && x.Document == first.Document).ToList();
                                lstmatchfil.ForEach(itemS =>
                                {
                                    itemS.Flag = first.Flag;
                                    itemS.CFS = first.CFS;
                                });
                            }
                        }

                        // Registered note results join the method-wide lists after the export
                        // results.
                        lstMissmatched = lstMissmatched.Concat(lstmismatch).ToList();
                        lstMatched = lstMatched.Concat(lstmatch).ToList();
                        // Accounts notes without a portal partner on the three-part key are added
                        // here as missing in the portal.
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstinvSubFoc).ToList();
                    }
                }
                else if (lstFocCDNRRec != null && lstFocCDNRRec.Count > 0) // Only accounts have records
                {
                    // With no portal CDNR rows, every accounts note is listed as missing in the
                    // portal, and no diff entries are written.
                    lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstFocCDNRRec).ToList();
                }
                else if (lstGSTCDNRRec != null && lstGSTCDNRRec.Count > 0) // Only GSTN has records
                {
                    // With no accounts CDNR rows, every portal note is listed as missing in the
                    // accounts.
                    lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstGSTCDNRRec).ToList();
                }


                ///////////////////****************************** CDNUR

                if (lstFocCDNURRec != null && lstFocCDNURRec.Count > 0 && lstGSTCDNURRec != null && lstGSTCDNURRec.Count > 0)
                {
                    // Receives the portal unregistered notes whose InvNo and Document pair has no
                    // accounts counterpart.
                    var lstCDNURtemp = new List<GSTR1Report>();

                    // Unregistered notes have no GSTIN and are keyed by InvNo and Document.
                    // Unmatched portal notes are listed as missing in the accounts and removed.
                    lstCDNURtemp = lstGSTCDNURRec.Where(y => !lstFocCDNURRec.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                    // Skipped when every portal unregistered note has an accounts partner.
                    if (lstCDNURtemp.Count > 0)
                    {
                        var lstCDNURdembtemp = lstGSTCDNURRec.Where(y => lstCDNURtemp.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                        lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstCDNURdembtemp).ToList();
                        // Trims the portal list so that the matching below sees only notes present
                        // in the accounts.
                        lstGSTCDNURRec = lstGSTCDNURRec.Except(lstCDNURdembtemp).ToList();
                    }
                    if (lstFocCDNURRec.Count > 0)
                    {
                        // Per-section buckets for unregistered notes. Being declared in this
                        // block, they start empty.
                        var lstinvSubFoc = new List<GSTR1Report>();
                        var lstmismatch = new List<GSTR1Report>();
                        var lstmatch = new List<GSTR1Report>();

                        // Accounts notes with a portal counterpart. The rest at 1499 are reported
                        // as missing in the portal.
                        var lstFtemp = lstFocCDNURRec.Where(x => lstGSTCDNURRec.Any(y => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                        lstinvSubFoc = lstFocCDNURRec.Except(lstFtemp).ToList();

                        // Empty when no accounts unregistered note has a portal partner.
                        if (lstFtemp.Count > 0)
                        {
                            //Grp Remove Duplicates
                            var lstFFocustemp = lstFtemp.GroupBy(y => new { y.VType, y.InvNo, y.Document })
                            .Select(y => new GSTR1Report
                            {
                                VType = y.Key.VType,
                                InvNo = y.Key.InvNo,
                                Document = y.Key.Document

                            }).ToList();

                            // Reset at the top of every pass so that each note is judged on its
                            // own rows.
                            var blnsplittrans = false;

                            foreach (var item in lstFFocustemp)
                            {
                                blnsplittrans = false;

                                // The accounts rows of the note, sorted by Rate so that they line
                                // up with the portal rows.
                                var lstFSplit = lstFtemp.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();

                                // Portal rows are picked on number and Document, the two-part key
                                // of this section.
                                var lstGSplit = lstGSTCDNURRec.Where(x => x.InvNo == item.InvNo && x.Document == item.Document).OrderBy(z => z.Rate).ToList();

                                // Example: accounts rows at 12% and 18% against a single portal
                                // row give 2 against 1, so the note is mismatched.
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(y => !lstGSplit.Any(x => x.Rate == y.Rate)).Count() > 0 || lstGSplit.Where(y => !lstFSplit.Any(x => x.Rate == y.Rate)).Count() > 0)
                                {
                                    blnsplittrans = true;
                                }

                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.Document == y.Document && x.InvValue == y.InvValue && x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count() > 0)
                                {
                                    // The field test compares date, rate, Document and every
                                    // amount, with no GSTIN, because this key has no GSTIN.
                                    blnsplittrans = true;
                                }

                                else
                                {
                                    // Matched unregistered notes add their accounts rows
                                    // unchanged.
                                    lstmatch = lstmatch.Concat(lstFSplit).ToList();
                                }

                                if (blnsplittrans == true)
                                {
                                    lstmismatch = lstmismatch.Concat(lstFSplit).ToList();
                                }
                            }

                            // Skipped when every unregistered note matched. Then no CDNUR diff
                            // entries are written.
                            if (lstmismatch.Count > 0)
                            {
                                // Sorting by Document, InvNo and Rate keeps each note's rows
                                // adjacent for the loop at 1605.
                                lstmismatch = lstmismatch.OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Portal unregistered notes whose number and Document appear in
                                // the accounts. These are the targets for the field flags.
                                var lstGFAlmeno = lstGSTCDNURRec.Where(y => lstFocCDNURRec.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();

                                // Per-rate totals of the mismatched unregistered notes.
                                var dembinvGroupby = lstmismatch.GroupBy(y => new { y.VType, y.VName, y.InvNo, y.InvDate, y.InvValue, y.CustomerVendor, y.Document, y.BusinessType, y.Rate }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    Document = y.Key.Document,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Rate = y.Key.Rate
                                }).ToList();
                                var lstGFFocustemp = dembinvGroupby.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    Document = x.Document,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    Rate = x.Rate,
                                    BusinessType = x.BusinessType
                                }).ToList();
                                // Sorted with Document first, so that the rows of one note stay
                                // next to each other for the key test.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();


                                // The previous-key holders for unregistered notes, with Document
                                // in place of GSTIN.
                                int dblocVType = 0;
                                string dblocInvNo = string.Empty;
                                string PrvDocument = string.Empty;
                                string dbPrvBusinessType = string.Empty;

                                bool dblocInvDte = false;
                                bool dblocWghRate = false;
                                bool dblocWthTaxVal = false;
                                bool dblocWthInvVal = false;
                                bool dblocCGST = false;
                                bool dblocSGST = false;
                                bool dblocIGST = false;
                                bool dblocCess = false;

                                // Walks the per-rate totals. Each unregistered note yields one
                                // GSTDataDiff, written when its key changes or when the list ends.
                                for (int j = 0; j < lstGFFocustemp.Count; j++)
                                {
                                    if (j != 0)
                                    {
                                        // Note boundary: a change in VType, InvNo or Document.
                                        if (lstGFFocustemp[j].VType != dblocVType || lstGFFocustemp[j].InvNo != dblocInvNo || lstGFFocustemp[j].Document != PrvDocument)
                                        {
                                            // Closes the previous note with its VType, InvNo and
                                            // Document and the flags gathered across its rate
                                            // rows.
                                            lstFocusDiff.Add(new GSTDataDiff
                                            {
                                                VType = dblocVType,
                                                InvNo = dblocInvNo,
                                                Document = PrvDocument,
                                                BusinessType = dbPrvBusinessType,
                                                Date = dblocInvDte,
                                                Rate = dblocWghRate,
                                                TaxableValue = dblocWthTaxVal,
                                                InvValue = dblocWthInvVal,
                                                CGST = dblocCGST,
                                                SGST = dblocSGST,
                                                IGST = dblocIGST,
                                                Cess = dblocCess
                                            });

                                            // The reset keeps one note's differences out of the
                                            // next note's entry.
                                            dblocInvDte = false;
                                            dblocWghRate = false;
                                            dblocWthTaxVal = false;
                                            dblocWthInvVal = false;
                                            dblocCGST = false;
                                            dblocSGST = false;
                                            dblocIGST = false;
                                            dblocCess = false;
                                        }
                                    }

                                    // Updated after the key test so that the next pass compares
                                    // against this row.
                                    dblocVType = lstGFFocustemp[j].VType;
                                    dblocInvNo = lstGFFocustemp[j].InvNo;
                                    PrvDocument = lstGFFocustemp[j].Document;
                                    dbPrvBusinessType = lstGFFocustemp[j].BusinessType;

                                    // Portal rows with the same number, Document and rate.
                                    var lstFdtall = lstGFAlmeno.Where(x => x.InvNo == lstGFFocustemp[j].InvNo && x.Document == PrvDocument && x.Rate == lstGFFocustemp[j].Rate).OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();

                                    // Empty when the books have a rate that the portal lacks for
                                    // this note.
                                    if (lstFdtall.Count > 0)
                                    {
                                        for (int k = 0; k < lstFdtall.Count; k++)
                                        {
                                            if (lstGFFocustemp[j].InvDate != lstFdtall[k].InvDate)
                                                dblocInvDte = true;

                                            if (lstGFFocustemp[j].Rate != lstFdtall[k].Rate)
                                                dblocWghRate = true;

                                            if (lstGFFocustemp[j].TaxableValue != lstFdtall[k].TaxableValue)
                                                dblocWthTaxVal = true;

                                            if (lstGFFocustemp[j].InvValue != lstFdtall[k].InvValue)
                                                dblocWthInvVal = true;

                                            if (lstGFFocustemp[j].CGST != lstFdtall[k].CGST)
                                                dblocCGST = true;

                                            if (lstGFFocustemp[j].SGST != lstFdtall[k].SGST)
                                                dblocSGST = true;

                                            if (lstGFFocustemp[j].IGST != lstFdtall[k].IGST)
                                                dblocIGST = true;

                                            if (lstGFFocustemp[j].Cess != lstFdtall[k].Cess)
                                                dblocCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No portal row at this rate. The rate flag and every
                                        // amount flag are set, and the date flag stays as it was.
                                        dblocWghRate = true;
                                        dblocWthTaxVal = true;
                                        dblocWthInvVal = true;
                                        dblocCGST = true;
                                        dblocSGST = true;
                                        dblocIGST = true;
                                        dblocCess = true;
                                    }

                                    // Emits the last unregistered note.
                                    if ((lstGFFocustemp.Count - 1) == j)
                                    {
                                        // The last unregistered note is written with its own key
                                        // values, Document included.
                                        lstFocusDiff.Add(new GSTDataDiff
                                        {
                                            VType = lstGFFocustemp[j].VType,
                                            InvNo = lstGFFocustemp[j].InvNo,
                                            Document = lstGFFocustemp[j].Document,
                                            BusinessType = lstGFFocustemp[j].BusinessType,
                                            Date = dblocInvDte,
                                            Rate = dblocWghRate,
                                            TaxableValue = dblocWthTaxVal,
                                            InvValue = dblocWthInvVal,
                                            CGST = dblocCGST,
                                            SGST = dblocSGST,
                                            IGST = dblocIGST,
                                            Cess = dblocCess
                                        });
                                    }
                                }

                                // Portal totals per unregistered note.
                                var dembinvGroupbyFF = lstGSTCDNURRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag,
                                    Document = y.Key.Document
                                }).ToList();

                                // One row per portal unregistered note. The loop below takes the
                                // mismatched figures from these rows.
                                var dembinvGroupbyFFtemp = dembinvGroupbyFF.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag,
                                    Document = x.Document
                                }).ToList();

                                // Collapses the mismatched unregistered notes to one row per note
                                // on the same key as the portal totals.
                                var dembinvGroupbyFFdemb = lstmismatch.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType,
                                    VName = y.Key.VName,
                                    InvNo = y.Key.InvNo,
                                    InvDate = y.Key.InvDate,
                                    GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply,
                                    ReverseCharge = y.Key.ReverseCharge,
                                    CustomerVendor = y.Key.CustomerVendor,
                                    InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType,
                                    Flag = y.FirstOrDefault().Flag,
                                    Document = y.Key.Document
                                }).ToList();

                                lstmismatch = dembinvGroupbyFFdemb.Select(x => new GSTR1Report
                                {
                                    VType = x.VType,
                                    VName = x.VName,
                                    InvNo = x.InvNo,
                                    InvDate = x.InvDate,
                                    GSTIN = x.GSTIN,
                                    PlaceofSupply = x.PlaceofSupply,
                                    ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor,
                                    InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue,
                                    CGST = x.CGST,
                                    SGST = x.SGST,
                                    IGST = x.IGST,
                                    Cess = x.Cess,
                                    BusinessType = x.BusinessType,
                                    CFS = x.CFS,
                                    Flag = x.Flag,
                                    Document = x.Document
                                }).ToList();

                                // Mismatched notes take their amounts, Flag and CFS from the
                                // portal totals.
                                foreach (var first in dembinvGroupbyFFtemp)
                                {
                                    // Pairs on InvNo and Document. The last portal group with that
                                    // pair decides the figures that remain.
                                    var dembinvGroupbyFFdembfil = lstmismatch.Where(x => x.InvNo == first.InvNo && x.Document == first.Document).ToList();
                                    dembinvGroupbyFFdembfil.ForEach(itemS =>
                                    {
                                        itemS.Flag = first.Flag;
                                        itemS.CFS = first.CFS;

                                        itemS.InvValue = first.InvValue;
                                        itemS.TaxableValue = first.TaxableValue;
                                        itemS.CGST = first.CGST;
                                        itemS.SGST = first.SGST;
                                        itemS.IGST = first.IGST;
                                        itemS.Cess = first.Cess;
                                    });
                                }
                            }

                            // Matched unregistered notes take only the portal Flag.
                            foreach (var first in lstGSTCDNURRec)
                            {
                                // Pairs matched unregistered notes with portal rows on number and
                                // Document. The last row visited decides Flag.
                                var lstmatchfil = lstmatch.Where(x => x.InvNo == first.InvNo && x.Document == first.Document).ToList();
                                lstmatchfil.ForEach(itemS =>
                                {
                                    itemS.Flag = first.Flag;
                                });
                            }
                        }

                        // Unregistered note results are the last ones added to the method-wide
                        // lists before the final grouping.
                        lstMissmatched = lstMissmatched.Concat(lstmismatch).ToList();
                        lstMatched = lstMatched.Concat(lstmatch).ToList();
                        lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstinvSubFoc).ToList();
                    }
                }
                else if (lstFocCDNURRec != null && lstFocCDNURRec.Count > 0) // Only accounts have records
                {
                    // With no portal CDNUR rows, every accounts unregistered note is listed as
                    // missing in the portal.
                    lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Concat(lstFocCDNURRec).ToList();
                }
                else if (lstGSTCDNURRec != null && lstGSTCDNURRec.Count > 0) // Only GSTN has records
                {
                    // With no accounts CDNUR rows, every portal unregistered note is listed as
                    // missing in the accounts.
                    lstNotRecAvailableAccts = lstNotRecAvailableAccts.Concat(lstGSTCDNURRec).ToList();
                }

                ///////////////////****************************** Group results per invoice

                var lstMatchedGroupby = lstMatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                    BusinessType = y.Key.BusinessType,
                    Flag = y.FirstOrDefault().Flag,
                    CFS = y.FirstOrDefault().CFS,
                    Document = y.Key.Document
                }).ToList();

                // Matched rows are now one row per invoice, with the rate rows summed. For
                // example, rows at 5% and 12% with taxable values 100 and 200 become one row with
                // 300.
                lstMatched = lstMatchedGroupby.Select(x => new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    BusinessType = x.BusinessType,
                    CFS = x.CFS,
                    Flag = x.Flag,
                    Document = x.Document
                }).ToList();

                // Because the section rows are already one per invoice, this pass mostly rebuilds
                // them. Fields outside the key and outside the copied list, such as Rate, are not
                // carried into the result, and Flag and CFS come from the first row of each group.
                var lstMissmatchedGroupby = lstMissmatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                    BusinessType = y.Key.BusinessType,
                    Flag = y.FirstOrDefault().Flag,
                    CFS = y.FirstOrDefault().CFS,
                    Document = y.Key.Document
                }).ToList();

                // Mismatched rows are grouped the same way. Rows already collapsed per section
                // keep their values unless two sections produced the same key.
                lstMissmatched = lstMissmatchedGroupby.Select(x => new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    BusinessType = x.BusinessType,
                    CFS = x.CFS,
                    Flag = x.Flag,
                    Document = x.Document
                }).ToList();

                // iFilingStatus is part of the key, so rows of one invoice with different statuses
                // stay as separate rows.
                var lstNotRecGSTNGroupby = lstNotRecAvailableGSTN.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.iFilingStatus }).Select(y => new B2BIMPRCMInvoices
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                    BusinessType = y.Key.BusinessType,
                    iFilingStatus = y.Key.iFilingStatus
                }).ToList();

                // Converts back to GSTR1Report because the binding below takes lists of that type.
                lstNotRecAvailableGSTN = lstNotRecGSTNGroupby.Select(x => new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    BusinessType = x.BusinessType,
                    iFilingStatus = x.iFilingStatus
                }).ToList();
                // Only rows with iFilingStatus 0 are kept as missing in the portal. Rows with any
                // other status are dropped from all four lists.
                lstNotRecAvailableGSTN = lstNotRecAvailableGSTN.Where(x => x.iFilingStatus == 0).ToList();

                // Rows missing in the accounts are merged per invoice and status, with the rate
                // rows summed. Example: portal rows at 5% (100) and 18% (300) for one invoice
                // become one row with 400. Flag, CFS and Document are not carried into the merged
                // rows.
                var lstNotRecAcctsGroupby = lstNotRecAvailableAccts.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.iFilingStatus }).Select(y => new B2BIMPRCMInvoices
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    ReverseCharge = y.Key.ReverseCharge,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                    BusinessType = y.Key.BusinessType,
                    iFilingStatus = y.Key.iFilingStatus
                }).ToList();

                // Rows missing in the accounts are grouped per invoice in the same way but are not
                // filtered on status.
                lstNotRecAvailableAccts = lstNotRecAcctsGroupby.Select(x => new GSTR1Report
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    GSTIN = x.GSTIN,
                    PlaceofSupply = x.PlaceofSupply,
                    ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    BusinessType = x.BusinessType,
                    iFilingStatus = x.iFilingStatus
                }).ToList();

                // Nothing is bound when all four lists are empty. In that case the method returns
                // false and the count boxes keep their previous text.
                if (lstNotRecAvailableAccts.Count > 0 || lstNotRecAvailableGSTN.Count > 0 || lstMatched.Count > 0 || lstMissmatched.Count > 0)
                {
                    // A zero count is shown as blank rather than "0". This box shows the number of
                    // invoices missing in the accounts.
                    txtNotAvailableAcctsInv.Text = lstNotRecAvailableAccts.Count > 0 ? lstNotRecAvailableAccts.Count.ToString() : string.Empty;
                    // This box shows the number of accounts invoices not found in the portal.
                    txtAvailableAcctsInv.Text = lstNotRecAvailableGSTN.Count > 0 ? lstNotRecAvailableGSTN.Count.ToString() : string.Empty;
                    // Passes matched, mismatched, missing-in-portal and missing-in-accounts tables
                    // in that order, together with the prepared portal data and sLogFileName,
                    // which is used only here. The count boxes above are already written, so they
                    // show the new counts even if this call fails.
                    bResult = BindDataToGSTR1MatchedAndMissmatched(ToDataTable<GSTR1Report>(lstMatched), ToDataTable<GSTR1Report>(lstMissmatched), ToDataTable<GSTR1Report>(lstNotRecAvailableGSTN), ToDataTable<GSTR1Report>(lstNotRecAvailableAccts), _RecoGSTNData, sLogFileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and written to the log file, and the method
                // returns false. Diff entries added before the failure stay in lstFocusDiff.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Writes to a fixed log name a line made of the current time in the current
                // culture's format, the class and method name and the exception message. The stack
                // trace is not written.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GSTR1RecoData : " + ex.Message);
                // Returns before bResult is read, so a failure during binding never reports true,
                // even if the binding had partly run.
                return false;
            }
            // Reached after the binding call, or with false when all four result lists ended up
            // empty.
            return bResult;
        }

        #endregion
    }
}

/*
 * Reconciles GSTR-1 sales data held in the accounts against the data returned by GSTN, one return
 * section at a time (B2B, B2CL, EXP, CDNR, CDNUR). Each invoice is sorted into one of four
 * buckets: matched, mismatched, present only in the accounts, or present only on GSTN.
 * GSTR1RecoData first reshapes the GSTN payload through PrepareGSTNRecoData. It then runs the same
 * pipeline for every section with a section-specific invoice key: split off one-sided invoices,
 * compare the per-rate lines of each shared invoice, and for mismatches append a field-level
 * GSTDataDiff to the instance list lstFocusDiff. The section results are merged into four
 * method-wide lists, regrouped to one row per invoice, and returned in a GSTR1FocusSyncRecoData.
 * Matched accounts rows get GSTN's Flag written into them in place, and any exception becomes a
 * null return with sError set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using ClosedXML.Excel;
using System.Web;
using System.Data;
using TelsaRix.Schema.Models.GSTR1;
using DradeVel.BL;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {


        #region "Reconciliation"
        /// <summary>
        /// Returns null in three cases: PrepareGSTNRecoData yields nothing (sError left empty),
        /// every GSTN section is empty (sError explains), or an exception is thrown (sError carries
        /// the message). Otherwise sError is empty and all four result lists on the returned object
        /// are non-null. _RecoFocusData is the accounts side and is read section by section.
        /// lstGST1AFilter is only passed through to PrepareGSTNRecoData. Besides the return value,
        /// the method appends to lstFocusDiff and overwrites Flag on matched accounts rows, and for
        /// B2B and CDNR also CFS.
        /// </summary>
        public GSTR1FocusSyncRecoData GSTR1RecoData(GSTR1Reco _RecoFocusData, GSTR1_Total _RecoGSTR1Data, List<GSTR1Filter> lstGST1AFilter, ref string sError)
        {

            // Created before the try block so that the successful path can fill its four lists and
            // return it after the catch block.
            GSTR1FocusSyncRecoData oMatchedData = new GSTR1FocusSyncRecoData();

            try
            {
                // These are method-wide accumulators that every section appends to. Matched holds
                // accounts rows whose whole invoice agrees with GSTN. Mismatched holds invoices
                // present on both sides that differ. Available holds accounts rows with no GSTN
                // counterpart. NotAvailable holds GSTN rows with no accounts counterpart. They are
                // reassigned through Concat(...).ToList(), so each append builds a new list.
                List<GSTR1Report> lstGSTR1ReportMatched = new List<GSTR1Report>();
                List<GSTR1Report> lstGSTR1ReportMismatched = new List<GSTR1Report>();
                List<GSTR1Report> lstGSTR1ReportAvailable = new List<GSTR1Report>();
                List<GSTR1Report> lstGSTR1ReportNotAvailable = new List<GSTR1Report>();
                List<GSTR1Report> lstFocB2BRec, lstFocB2CLRec, lstFocEXPRec, lstFocCDNRRec, lstFocCDNURRec;
                // These are the accounts-side rows, one per invoice and rate line as supplied by
                // the caller. Any of them may be null, and each section tests for null before use.
                // A null or empty side sends the other side's rows straight into the matching
                // one-sided bucket.
                lstFocB2BRec = _RecoFocusData.b2b;
                lstFocB2CLRec = _RecoFocusData.b2cl;
                lstFocEXPRec = _RecoFocusData.exp;
                lstFocCDNRRec = _RecoFocusData.cdnr;
                lstFocCDNURRec = _RecoFocusData.cdnur;


                // Cleared up front so that a successful run always reports an empty error,
                // whatever value the caller passed in by reference.
                sError = string.Empty;
                // Turns the GSTN GSTR-1 totals, narrowed by lstGST1AFilter, into the same
                // GSTR1Reco shape as the accounts data, so that both sides expose the same five
                // section lists and the same GSTR1Report fields for comparison.
                GSTR1Reco objPrepareGSTNRecoData = PrepareGSTNRecoData(_RecoGSTR1Data, lstGST1AFilter);
                // No GSTN data could be prepared. The caller gets null with sError still empty,
                // unlike the empty-sections case just below, which sets a message.
                if (objPrepareGSTNRecoData == null) { return null; }

                List<GSTR1Report> lstGSTB2BRec, lstGSTB2CLRec, lstGSTEXPRec, lstGSTCDNRRec, lstGSTCDNURRec;
                lstGSTB2BRec = objPrepareGSTNRecoData.b2b;
                lstGSTB2CLRec = objPrepareGSTNRecoData.b2cl;
                lstGSTEXPRec = objPrepareGSTNRecoData.exp;
                lstGSTCDNRRec = objPrepareGSTNRecoData.cdnr;
                lstGSTCDNURRec = objPrepareGSTNRecoData.cdnur;
                // Count is read on all five GSTN lists without a null test, so a null list here
                // throws and ends in the catch block. If every list is empty there is nothing to
                // reconcile, and the method stops with a message instead of reporting every
                // accounts row as Available.
                if (lstGSTB2BRec.Count <= 0 && lstGSTB2CLRec.Count <= 0 && lstGSTEXPRec.Count <= 0 && lstGSTCDNRRec.Count <= 0 && lstGSTCDNURRec.Count <= 0)
                {
                    sError = "No GSTN Data found.";
                    return null;
                }

                // B2B invoices are identified by InvNo plus GSTIN. The full comparison runs only
                // when both sides have rows. The two else-if branches after this block handle the
                // one-sided cases by moving a whole list into Available or NotAvailable without
                // any comparison.
                if (lstFocB2BRec != null && lstFocB2BRec.Count > 0 && lstGSTB2BRec != null && lstGSTB2BRec.Count > 0)
                {
                    List<GSTR1Report> lstB2Btemp = new List<GSTR1Report>();
                    // Finds GSTN B2B rows whose InvNo and GSTIN pair occurs nowhere among the
                    // accounts rows. Example: GSTN has INV7 for GSTIN A, but the accounts have
                    // INV7 only for GSTIN B, so INV7 for A lands here even though the number
                    // exists in the accounts.
                    lstB2Btemp = lstGSTB2BRec.Where(y => !lstFocB2BRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                    if (lstB2Btemp.Count > 0)
                    {
                        // Collects every GSTN row that shares a key with the unmatched set, which
                        // picks up all rate lines of those invoices. These are reported as
                        // NotAvailable.
                        List<GSTR1Report> lstMatch = lstGSTB2BRec.Where(y => lstB2Btemp.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                        if (lstMatch.Count > 0)
                        {
                            lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstMatch).ToList();
                        }

                        // Removes those same row objects from the GSTN B2B list. Every later step
                        // in this section therefore sees only GSTN invoices that also exist in the
                        // accounts.
                        lstGSTB2BRec = lstGSTB2BRec.Except(lstMatch).ToList();
                    }
                    if (lstFocB2BRec.Count > 0)
                    {
                        List<GSTR1Report> lstMatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstMismatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstGAB2B = new List<GSTR1Report>();
                        // Keeps accounts rows that have at least one GSTN row with the same InvNo
                        // and GSTIN. The remainder, lstGAB2B, are invoices missing on GSTN, and
                        // they are added to Available at the end of the section.
                        List<GSTR1Report> lstMatching = lstFocB2BRec.Where(x => lstGSTB2BRec.Any(y => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                        lstGAB2B = lstFocB2BRec.Except(lstMatching).ToList();

                        if (lstMatching.Count > 0)
                        {
                            // Produces one entry per distinct VType, InvNo and GSTIN among the
                            // matching accounts rows. Each entry serves only as a key to pull the
                            // rate lines of one invoice from both sides.
                            var lstGrp = lstMatching.GroupBy(y => new { y.VType, y.InvNo, y.GSTIN }).Select(y => new GSTR1Report { VType = y.Key.VType, InvNo = y.Key.InvNo, GSTIN = y.Key.GSTIN }).ToList();
                            bool boolMis = false;
                            foreach (GSTR1Report item in lstGrp)
                            {
                                // Reset for every invoice. Only the checks below set it, and it
                                // decides whether this invoice's rows join lstMismatched.
                                boolMis = false;
                                // lstFSplit takes accounts rows by VType and InvNo, while
                                // lstGSplit takes GSTN rows by InvNo and GSTIN. Both are ordered
                                // by Rate, so they line up rate by rate for the checks that
                                // follow.
                                List<GSTR1Report> lstFSplit = lstMatching.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                List<GSTR1Report> lstGSplit = lstGSTB2BRec.Where(x => x.InvNo == item.InvNo && x.GSTIN == item.GSTIN).OrderBy(z => z.Rate).ToList();
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    // A different number of rate lines is a mismatch straight
                                    // away. Example: the accounts carry INV1 at 5 and 18 percent
                                    // (two rows) while GSTN has only an 18 percent row, so the
                                    // counts 2 and 1 differ.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Count(y => !lstGSplit.Any(x => x.Rate == y.Rate)) > 0 || lstGSplit.Count(y => !lstFSplit.Any(x => x.Rate == y.Rate)) > 0)
                                {
                                    // The counts agree, but a rate is present on only one side.
                                    // Example: accounts rates are 5 and 18, GSTN rates are 12 and
                                    // 18. The 5 percent line has no GSTN partner, so the invoice
                                    // is mismatched.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.GSTIN == y.GSTIN && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count > 0)
                                {
                                    // Every accounts row must find a GSTN row equal on date, rate,
                                    // GSTIN, invoice value, taxable value and all four tax
                                    // amounts. A single row without such a partner marks the whole
                                    // invoice mismatched. Equality is exact, so even a rounding
                                    // difference of one paisa counts.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.GSTIN == y.GSTIN && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count <= 0)
                                {
                                    // This condition is the exact negation of the previous one, so
                                    // it is reached whenever the first three checks pass. As a
                                    // result, each invoice group ends up in exactly one of
                                    // lstMatched or lstMismatched.
                                    lstMatched = lstMatched.Concat(lstFSplit).ToList();
                                }
                                // Only the count, rate-set and field checks set boolMis, so
                                // invoices already added to lstMatched never reach this branch.
                                if (boolMis)
                                {
                                    lstMismatched = lstMismatched.Concat(lstFSplit).ToList();
                                }
                            }
                            // Mismatched invoices get two extra outputs. One is a per-invoice
                            // GSTDataDiff in lstFocusDiff naming which fields differ. The other is
                            // a reshaped invoice row that carries GSTN's amounts.
                            if (lstMismatched.Count > 0)
                            {
                                // Orders by GSTIN, InvNo and Rate, the same key order that the
                                // per-rate copy below is sorted into for the diff scan.
                                lstMismatched = lstMismatched.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // Selects the GSTN B2B rows whose key exists on the accounts side.
                                // The GSTN-only rows were already removed, so this is the
                                // remaining GSTN B2B list, used to look up each rate line during
                                // the diff scan.
                                List<GSTR1Report> lstGSTMatching = lstGSTB2BRec.Where(y => lstFocB2BRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN)).ToList();
                                // Collapses the mismatched accounts rows to one row per invoice
                                // and rate, summing taxable value and taxes. Example: two rows for
                                // INV1 at 18 percent with taxable 1000 and 500 become one row with
                                // 1500, which is then compared with GSTN's 18 percent line.
                                List<GSTR1Report> lstFocRateGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Rate }).Select(y => new GSTR1Report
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
                                // Projects the per-rate groups into fresh GSTR1Report objects, so
                                // the diff pass works on its own copies and the accounts rows are
                                // not touched.
                                List<GSTR1Report> lstGFFocustemp = lstFocRateGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate, BusinessType = x.BusinessType
                                }).ToList();
                                // Sorting by GSTIN, InvNo and Rate places all rate lines of one
                                // invoice next to each other. The control-break loop below depends
                                // on this ordering.
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                // These hold the key of the invoice being scanned plus one flag
                                // per compared field. The flags accumulate across that invoice's
                                // rate lines and are written out when the key changes.
                                int iPrvVType = 0;
                                string sPrvInvNo = string.Empty;
                                string PrvGSTIN = string.Empty;
                                string sPrvBusinessType = string.Empty;
                                bool bDate = false;
                                bool bRate = false;
                                bool bTaxableValue = false;
                                bool bInvValue = false;
                                bool bCGST = false;
                                bool bSGST = false;
                                bool bIGST = false;
                                bool bCess = false;
                                // This is a control-break scan. Each GSTDataDiff covers one
                                // invoice, and a field flag is true if any of its rate lines
                                // differs from GSTN in that field.
                                for (int i = 0; i < lstGFFocustemp.Count; i++)
                                {
                                    // The key changed, so the previous invoice is complete. It is
                                    // written out and the flags are cleared for the new one.
                                    // Example: with sorted rows INV1@5, INV1@18, INV2@18, the
                                    // third row triggers INV1's diff with the flags of both its
                                    // rates combined.
                                    if (i != 0 && (lstGFFocustemp[i].VType != iPrvVType || lstGFFocustemp[i].InvNo != sPrvInvNo || lstGFFocustemp[i].GSTIN != PrvGSTIN))
                                    {
                                        // lstFocusDiff is not a local variable. This method only
                                        // appends to it and never clears it, so entries stay there
                                        // after the method returns, including on the error path.
                                        lstFocusDiff.Add(new GSTDataDiff { VType = iPrvVType, InvNo = sPrvInvNo, GSTIN = PrvGSTIN, BusinessType = sPrvBusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                        bDate = false;
                                        bRate = false;
                                        bTaxableValue = false;
                                        bInvValue = false;
                                        bCGST = false;
                                        bSGST = false;
                                        bIGST = false;
                                        bCess = false;
                                    }
                                    // Remembered after the break test so that the next iteration
                                    // compares against this row's key, and so that the final emit
                                    // carries this row's business type.
                                    iPrvVType = lstGFFocustemp[i].VType;
                                    sPrvInvNo = lstGFFocustemp[i].InvNo;
                                    PrvGSTIN = lstGFFocustemp[i].GSTIN;
                                    sPrvBusinessType = lstGFFocustemp[i].BusinessType;
                                    // Finds GSTN rows for the same invoice, GSTIN and rate.
                                    // Because they are filtered on equal Rate, the Rate comparison
                                    // inside the loop below never trips. bRate is only set by the
                                    // else branch.
                                    List<GSTR1Report> lstGSTRate = lstGSTMatching.Where(x => x.InvNo == lstGFFocustemp[i].InvNo && x.GSTIN == PrvGSTIN && x.Rate == lstGFFocustemp[i].Rate).ToList().OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                    if (lstGSTRate.Count > 0)
                                    {
                                        for (int n = 0; n < lstGSTRate.Count; n++)
                                        {
                                            // Each differing field sets its flag, and no flag is
                                            // cleared within an invoice, so one differing rate
                                            // line is enough. The accounts row is already summed
                                            // per rate, while GSTN rows are compared one by one.
                                            // If GSTN holds a rate in two rows, each row is
                                            // compared against the summed total.
                                            if (lstGFFocustemp[i].InvDate != lstGSTRate[n].InvDate) bDate = true;
                                            if (lstGFFocustemp[i].Rate != lstGSTRate[n].Rate) bRate = true;
                                            if (lstGFFocustemp[i].TaxableValue != lstGSTRate[n].TaxableValue) bTaxableValue = true;
                                            if (lstGFFocustemp[i].InvValue != lstGSTRate[n].InvValue) bInvValue = true;
                                            if (lstGFFocustemp[i].CGST != lstGSTRate[n].CGST) bCGST = true;
                                            if (lstGFFocustemp[i].SGST != lstGSTRate[n].SGST) bSGST = true;
                                            if (lstGFFocustemp[i].IGST != lstGSTRate[n].IGST) bIGST = true;
                                            if (lstGFFocustemp[i].Cess != lstGSTRate[n].Cess) bCess = true;
                                        }
                                    }
                                    else
                                    {
                                        // No GSTN line exists at this rate. Rate and every amount
                                        // field are flagged, but bDate keeps whatever value
                                        // earlier lines of the same invoice gave it.
                                        bRate = true;
                                        bTaxableValue = true;
                                        bInvValue = true;
                                        bCGST = true;
                                        bSGST = true;
                                        bIGST = true;
                                        bCess = true;
                                    }
                                    // The last row has no following key change to trigger an emit,
                                    // so its invoice is written here. A list with a single row is
                                    // emitted only by this branch.
                                    if (lstGFFocustemp.Count - 1 == i)
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = lstGFFocustemp[i].VType, InvNo = lstGFFocustemp[i].InvNo, GSTIN = lstGFFocustemp[i].GSTIN, BusinessType = lstGFFocustemp[i].BusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                    }
                                }
                                // Rolls GSTN B2B rows up to one row per invoice (Rate is not in
                                // the key), summing taxable value and taxes and taking Flag from
                                // the first row of each group. Example: GSTN INV1 at 5 percent
                                // (taxable 100, IGST 5) and 18 percent (taxable 200, IGST 36)
                                // becomes one row with taxable 300 and IGST 41.
                                List<GSTR1Report> lstGSTGrp = lstGSTB2BRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                // Copies the GSTN invoice totals into new objects. They are used
                                // below as the source of amounts and Flag for each mismatched
                                // invoice.
                                List<GSTR1Report> lstGSTInv = lstGSTGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                // Rolls the mismatched accounts rows up to invoice level with the
                                // same key and sums. MismatchedData therefore holds one row per
                                // invoice instead of one per rate line.
                                List<GSTR1Report> lstMisGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                // Replaces lstMismatched with new objects. The overwrite below
                                // changes these copies and not the caller's accounts rows.
                                lstMismatched = lstMisGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                // For each GSTN invoice, the mismatched row with the same InvNo
                                // and GSTIN takes values from it. If several GSTN totals share
                                // that pair, the last one in lstGSTInv wins, because each pass
                                // overwrites the previous.
                                foreach (GSTR1Report y in lstGSTInv)
                                {
                                    List<GSTR1Report> itemGSTR1Report1 = lstMismatched.Where(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN).ToList();
                                    itemGSTR1Report1.ForEach(itemS =>
                                    {
                                        // The mismatched row keeps accounts identity fields such
                                        // as date, name and customer, while Flag, CFS, invoice
                                        // value, taxable value and taxes now come from GSTN. The
                                        // field-level differences survive only in lstFocusDiff.
                                        itemS.Flag = y.Flag; itemS.CFS = y.CFS;
                                        itemS.InvValue = y.InvValue;
                                        itemS.TaxableValue = y.TaxableValue;
                                        itemS.CGST = y.CGST;
                                        itemS.SGST = y.SGST;
                                        itemS.IGST = y.IGST;
                                        itemS.Cess = y.Cess;
                                    });
                                }
                            }
                            // Matched invoices need no amount changes, only GSTN's Flag and CFS.
                            // lstMatched holds the very objects from _RecoFocusData.b2b, because
                            // Where and Concat pass references through, so this writes into the
                            // caller's input rows.
                            foreach (GSTR1Report y in lstGSTB2BRec)
                            {
                                List<GSTR1Report> itemGSTR1Report = lstMatched.Where(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN).ToList();
                                itemGSTR1Report.ForEach(itemS => { itemS.Flag = y.Flag; itemS.CFS = y.CFS; });

                            }
                        }
                        // The section's three results join the method-wide lists. NotAvailable was
                        // already appended before the comparison started.
                        lstGSTR1ReportMismatched = lstGSTR1ReportMismatched.Concat(lstMismatched).ToList();
                        lstGSTR1ReportMatched = lstGSTR1ReportMatched.Concat(lstMatched).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstGAB2B).ToList();
                    }
                }
                else if (lstFocB2BRec != null && lstFocB2BRec.Count > 0)
                {
                    // Only the accounts side has B2B rows, so all of them are reported as missing
                    // on GSTN, one entry per rate line until the final regrouping.
                    lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstFocB2BRec).ToList();
                }
                else if (lstGSTB2BRec != null && lstGSTB2BRec.Count > 0)
                {
                    // Only GSTN has B2B rows, so all of them are reported as absent from the
                    // accounts.
                    lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstGSTB2BRec).ToList();
                }

                // B2CL follows the B2B pipeline but keys invoices on InvNo alone, and GSTIN plays
                // no part in any comparison. pos is carried along for grouping, ordering and the
                // diff record.
                if (lstFocB2CLRec != null && lstFocB2CLRec.Count > 0 && lstGSTB2CLRec != null && lstGSTB2CLRec.Count > 0)
                {
                    List<GSTR1Report> lstB2CLtemp = new List<GSTR1Report>();
                    // GSTN B2CL invoices with no accounts row of the same InvNo go to NotAvailable
                    // and are removed from lstGSTB2CLRec, as in B2B.
                    lstB2CLtemp = lstGSTB2CLRec.Where(y => !lstFocB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();
                    if (lstB2CLtemp.Count > 0)
                    {
                        List<GSTR1Report> lstMatch = lstGSTB2CLRec.Where(y => lstB2CLtemp.Any(x => x.InvNo == y.InvNo)).ToList();
                        lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstMatch).ToList();
                        lstGSTB2CLRec = lstGSTB2CLRec.Except(lstMatch).ToList();
                    }
                    lstB2CLtemp = new List<GSTR1Report>();
                    // Unlike B2B, the accounts side is also trimmed up front. Accounts rows whose
                    // InvNo has no GSTN counterpart go to Available and are dropped from
                    // lstFocB2CLRec. The GSTN trim above only removed invoices absent from the
                    // accounts, so it cannot change which accounts rows are unmatched here.
                    lstB2CLtemp = lstFocB2CLRec.Where(y => !lstGSTB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();
                    if (lstB2CLtemp.Count > 0)
                    {
                        List<GSTR1Report> lstMatch = lstFocB2CLRec.Where(y => lstB2CLtemp.Any(x => x.InvNo == y.InvNo)).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstMatch).ToList();
                        lstFocB2CLRec = lstFocB2CLRec.Except(lstMatch).ToList();
                    }
                    // If every accounts B2CL row was unmatched and moved to Available above,
                    // lstFocB2CLRec is now empty and the comparison is skipped.
                    if (lstFocB2CLRec.Count > 0)
                    {
                        List<GSTR1Report> lstMatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstMismatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstGAB2B = new List<GSTR1Report>();
                        // After the trim, every remaining accounts row has a GSTN partner, so
                        // lstMatching is the whole list and lstGAB2B comes out empty. Unmatched
                        // B2CL rows reach Available through the earlier trim instead.
                        List<GSTR1Report> lstMatching = lstFocB2CLRec.Where(x => lstGSTB2CLRec.Any(y => x.InvNo == y.InvNo)).ToList();
                        lstGAB2B = lstFocB2CLRec.Except(lstMatching).ToList();

                        if (lstMatching.Count > 0)
                        {
                            // Groups by VType, InvNo and pos. pos only shapes the groups: the rows
                            // pulled for each group below are filtered on VType and InvNo for the
                            // accounts side, and on InvNo alone for GSTN.
                            var lstGrp = lstMatching.GroupBy(y => new { y.VType, y.InvNo, y.pos }).Select(y => new GSTR1Report { VType = y.Key.VType, InvNo = y.Key.InvNo, pos = y.Key.pos }).ToList();
                            bool boolMis = false;
                            foreach (GSTR1Report item in lstGrp)
                            {
                                boolMis = false;
                                List<GSTR1Report> lstFSplit = lstMatching.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                // GSTN rows are taken by InvNo only, so every GSTN B2CL line with
                                // that number is pooled, whatever its place of supply.
                                List<GSTR1Report> lstGSplit = lstGSTB2CLRec.Where(x => x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Count(y => !lstGSplit.Any(x => x.Rate == y.Rate)) > 0 || lstGSplit.Count(y => !lstFSplit.Any(x => x.Rate == y.Rate)) > 0)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count > 0)
                                {
                                    // This is the same field test as B2B without GSTIN. Date,
                                    // rate, invoice value, taxable value and the four taxes must
                                    // all agree exactly for every accounts rate line.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count <= 0)
                                {
                                    // Reached whenever count, rate set and all fields agree. The
                                    // accounts rows themselves are kept, which is why the Flag
                                    // update further down reaches the caller's objects.
                                    lstMatched = lstMatched.Concat(lstFSplit).ToList();
                                }
                                if (boolMis)
                                {
                                    lstMismatched = lstMismatched.Concat(lstFSplit).ToList();
                                }
                            }
                            if (lstMismatched.Count > 0)
                            {
                                // Orders by pos, InvNo and Rate. The diff loop below detects
                                // invoice boundaries on VType and InvNo only, with pos merely
                                // recorded on each GSTDataDiff.
                                lstMismatched = lstMismatched.OrderBy(x => x.pos).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                List<GSTR1Report> lstGSTMatching = lstGSTB2CLRec.Where(y => lstFocB2CLRec.Any(x => x.InvNo == y.InvNo)).ToList();
                                // Sums the mismatched accounts rows per invoice and rate, with pos
                                // in the key, so that each rate total can be set against GSTN's
                                // line at the same rate.
                                List<GSTR1Report> lstFocRateGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.pos, x.BusinessType, x.Rate }).Select(y => new GSTR1Report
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
                                List<GSTR1Report> lstGFFocustemp = lstFocRateGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, pos = x.pos, CustomerVendor = x.CustomerVendor, InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate, BusinessType = x.BusinessType
                                }).ToList();
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.pos).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                int iPrvVType = 0;
                                string sPrvInvNo = string.Empty;
                                string sPrvPos = string.Empty;
                                string sPrvBusinessType = string.Empty;
                                bool bDate = false;
                                bool bRate = false;
                                bool bTaxableValue = false;
                                bool bInvValue = false;
                                bool bCGST = false;
                                bool bSGST = false;
                                bool bIGST = false;
                                bool bCess = false;
                                for (int i = 0; i < lstGFFocustemp.Count; i++)
                                {
                                    // The key change is judged on VType and InvNo alone. pos is
                                    // only remembered so that it can be written into the record
                                    // for the finished invoice.
                                    if (i != 0 && (lstGFFocustemp[i].VType != iPrvVType || lstGFFocustemp[i].InvNo != sPrvInvNo))
                                    {
                                        // For B2CL the diff record carries pos where B2B carries
                                        // GSTIN, with the same eight field flags.
                                        lstFocusDiff.Add(new GSTDataDiff { VType = iPrvVType, InvNo = sPrvInvNo, pos = sPrvPos, BusinessType = sPrvBusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                        bDate = false;
                                        bRate = false;
                                        bTaxableValue = false;
                                        bInvValue = false;
                                        bCGST = false;
                                        bSGST = false;
                                        bIGST = false;
                                        bCess = false;
                                    }
                                    iPrvVType = lstGFFocustemp[i].VType;
                                    sPrvInvNo = lstGFFocustemp[i].InvNo;
                                    sPrvPos = lstGFFocustemp[i].pos;
                                    sPrvBusinessType = lstGFFocustemp[i].BusinessType;
                                    // Finds GSTN rows with the same InvNo and rate, with no pos
                                    // filter. As in B2B, an empty result flags every field except
                                    // the date.
                                    List<GSTR1Report> lstGSTRate = lstGSTMatching.Where(x => x.InvNo == lstGFFocustemp[i].InvNo && x.Rate == lstGFFocustemp[i].Rate).ToList().OrderBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                    if (lstGSTRate.Count > 0)
                                    {
                                        for (int n = 0; n < lstGSTRate.Count; n++)
                                        {
                                            if (lstGFFocustemp[i].InvDate != lstGSTRate[n].InvDate) bDate = true;
                                            if (lstGFFocustemp[i].Rate != lstGSTRate[n].Rate) bRate = true;
                                            if (lstGFFocustemp[i].TaxableValue != lstGSTRate[n].TaxableValue) bTaxableValue = true;
                                            if (lstGFFocustemp[i].InvValue != lstGSTRate[n].InvValue) bInvValue = true;
                                            if (lstGFFocustemp[i].CGST != lstGSTRate[n].CGST) bCGST = true;
                                            if (lstGFFocustemp[i].SGST != lstGSTRate[n].SGST) bSGST = true;
                                            if (lstGFFocustemp[i].IGST != lstGSTRate[n].IGST) bIGST = true;
                                            if (lstGFFocustemp[i].Cess != lstGSTRate[n].Cess) bCess = true;
                                        }
                                    }
                                    else
                                    {
                                        bRate = true;
                                        bTaxableValue = true;
                                        bInvValue = true;
                                        bCGST = true;
                                        bSGST = true;
                                        bIGST = true;
                                        bCess = true;
                                    }
                                    if (lstGFFocustemp.Count - 1 == i)
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = lstGFFocustemp[i].VType, InvNo = lstGFFocustemp[i].InvNo, pos = lstGFFocustemp[i].pos, BusinessType = lstGFFocustemp[i].BusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                    }
                                }
                                // Rolls GSTN B2CL rows up to invoice totals with the same key as
                                // B2B, so that GSTN's amounts can be copied onto each mismatched
                                // invoice below.
                                List<GSTR1Report> lstGSTGrp = lstGSTB2CLRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                List<GSTR1Report> lstGSTInv = lstGSTGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                List<GSTR1Report> lstMisGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                lstMismatched = lstMisGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                foreach (GSTR1Report y in lstGSTInv)
                                {
                                    // Mismatched B2CL rows are paired with GSTN totals by InvNo
                                    // alone and take GSTN's Flag, CFS and amounts.
                                    List<GSTR1Report> itemGSTR1Report1 = lstMismatched.Where(x => x.InvNo == y.InvNo).ToList();
                                    itemGSTR1Report1.ForEach(itemS =>
                                    {
                                        itemS.Flag = y.Flag; itemS.CFS = y.CFS;
                                        itemS.InvValue = y.InvValue;
                                        itemS.TaxableValue = y.TaxableValue;
                                        itemS.CGST = y.CGST;
                                        itemS.SGST = y.SGST;
                                        itemS.IGST = y.IGST;
                                        itemS.Cess = y.Cess;
                                    });
                                }
                            }
                            foreach (GSTR1Report y in lstGSTB2CLRec)
                            {
                                List<GSTR1Report> itemGSTR1Report = lstMatched.Where(x => x.InvNo == y.InvNo).ToList();
                                // Matched B2CL rows receive only GSTN's Flag. CFS is not copied in
                                // this section.
                                itemGSTR1Report.ForEach(itemS => { itemS.Flag = y.Flag; });

                            }
                        }
                        // Merges into the method-wide lists in the same way as B2B. lstGAB2B is
                        // empty here because of the trim.
                        lstGSTR1ReportMismatched = lstGSTR1ReportMismatched.Concat(lstMismatched).ToList();
                        lstGSTR1ReportMatched = lstGSTR1ReportMatched.Concat(lstMatched).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstGAB2B).ToList();
                    }
                }
                else if (lstFocB2CLRec != null && lstFocB2CLRec.Count > 0)
                {
                    // Only the accounts side has B2CL rows, so every one is reported as missing on
                    // GSTN.
                    lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstFocB2CLRec).ToList();
                }
                else if (lstGSTB2CLRec != null && lstGSTB2CLRec.Count > 0)
                {
                    // Only GSTN has B2CL rows, so every one is reported as absent from the
                    // accounts.
                    lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstGSTB2CLRec).ToList();
                }

                // Export invoices are keyed on InvNo plus exp_typ and otherwise follow the B2B
                // steps: trim GSTN-only invoices, compare rate lines, record diffs, and reshape
                // mismatches with GSTN amounts.
                if (lstFocEXPRec != null && lstFocEXPRec.Count > 0 && lstGSTEXPRec != null && lstGSTEXPRec.Count > 0)
                {
                    List<GSTR1Report> lstEXPtemp = new List<GSTR1Report>();
                    // Finds GSTN export rows whose InvNo and exp_typ pair is absent from the
                    // accounts. They move to NotAvailable together with all their rate lines.
                    lstEXPtemp = lstGSTEXPRec.Where(y => !lstFocEXPRec.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                    if (lstEXPtemp.Count > 0)
                    {
                        List<GSTR1Report> lstMatch = lstGSTEXPRec.Where(y => lstEXPtemp.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                        if (lstMatch.Count > 0)
                        {
                            lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstMatch).ToList();
                        }
                        // Drops the GSTN-only export rows, so the comparison below sees only
                        // invoices present on both sides.
                        lstGSTEXPRec = lstGSTEXPRec.Except(lstMatch).ToList();
                    }
                    if (lstFocEXPRec.Count > 0)
                    {
                        List<GSTR1Report> lstMatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstMismatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstGAB2B = new List<GSTR1Report>();
                        // Keeps accounts export rows with a GSTN partner on InvNo and exp_typ. The
                        // others, collected in lstGAB2B, are reported as Available at the end of
                        // the section.
                        List<GSTR1Report> lstMatching = lstFocEXPRec.Where(x => lstGSTEXPRec.Any(y => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                        lstGAB2B = lstFocEXPRec.Except(lstMatching).ToList();

                        if (lstMatching.Count > 0)
                        {
                            // Groups by VType, InvNo and exp_typ, so an invoice number used under
                            // two export types is checked as two separate invoices on the GSTN
                            // side.
                            var lstGrp = lstMatching.GroupBy(y => new { y.VType, y.InvNo, y.exp_typ }).Select(y => new GSTR1Report { VType = y.Key.VType, InvNo = y.Key.InvNo, exp_typ = y.Key.exp_typ }).ToList();
                            bool boolMis = false;
                            foreach (GSTR1Report item in lstGrp)
                            {
                                boolMis = false;
                                List<GSTR1Report> lstFSplit = lstMatching.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                // lstGSplit honours exp_typ, while lstFSplit filters the accounts
                                // side by VType and InvNo only.
                                List<GSTR1Report> lstGSplit = lstGSTEXPRec.Where(x => x.InvNo == item.InvNo && x.exp_typ == item.exp_typ).OrderBy(z => z.Rate).ToList();
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Count(y => !lstGSplit.Any(x => x.Rate == y.Rate)) > 0 || lstGSplit.Count(y => !lstFSplit.Any(x => x.Rate == y.Rate)) > 0)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.exp_typ == y.exp_typ && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count > 0)
                                {
                                    // The row-level check also requires exp_typ to agree, in
                                    // addition to date, rate, invoice value, taxable value and the
                                    // four taxes.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.exp_typ == y.exp_typ && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count <= 0)
                                {
                                    lstMatched = lstMatched.Concat(lstFSplit).ToList();
                                }
                                if (boolMis)
                                {
                                    lstMismatched = lstMismatched.Concat(lstFSplit).ToList();
                                }
                            }
                            if (lstMismatched.Count > 0)
                            {
                                // Orders by exp_typ, InvNo and Rate, the key order the per-rate
                                // copy below is also sorted into.
                                lstMismatched = lstMismatched.OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                List<GSTR1Report> lstGSTMatching = lstGSTEXPRec.Where(y => lstFocEXPRec.Any(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ)).ToList();
                                List<GSTR1Report> lstFocRateGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.exp_typ, x.BusinessType, x.Rate }).Select(y => new GSTR1Report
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
                                List<GSTR1Report> lstGFFocustemp = lstFocRateGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, exp_typ = x.exp_typ, CustomerVendor = x.CustomerVendor, InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate, BusinessType = x.BusinessType
                                }).ToList();
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                int iPrvVType = 0;
                                string sPrvInvNo = string.Empty;
                                string Prvexp_typ = string.Empty;
                                string sPrvBusinessType = string.Empty;
                                bool bDate = false;
                                bool bRate = false;
                                bool bTaxableValue = false;
                                bool bInvValue = false;
                                bool bCGST = false;
                                bool bSGST = false;
                                bool bIGST = false;
                                bool bCess = false;
                                for (int i = 0; i < lstGFFocustemp.Count; i++)
                                {
                                    // An invoice here ends when VType, InvNo or exp_typ changes.
                                    // exp_typ is stored on the GSTDataDiff in place of GSTIN.
                                    if (i != 0 && (lstGFFocustemp[i].VType != iPrvVType || lstGFFocustemp[i].InvNo != sPrvInvNo || lstGFFocustemp[i].exp_typ != Prvexp_typ))
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = iPrvVType, InvNo = sPrvInvNo, exp_typ = Prvexp_typ, BusinessType = sPrvBusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                        bDate = false;
                                        bRate = false;
                                        bTaxableValue = false;
                                        bInvValue = false;
                                        bCGST = false;
                                        bSGST = false;
                                        bIGST = false;
                                        bCess = false;
                                    }
                                    iPrvVType = lstGFFocustemp[i].VType;
                                    sPrvInvNo = lstGFFocustemp[i].InvNo;
                                    Prvexp_typ = lstGFFocustemp[i].exp_typ;
                                    sPrvBusinessType = lstGFFocustemp[i].BusinessType;
                                    // Looks up GSTN rate lines by InvNo, exp_typ and Rate. An
                                    // empty result marks every field but the date as differing.
                                    List<GSTR1Report> lstGSTRate = lstGSTMatching.Where(x => x.InvNo == lstGFFocustemp[i].InvNo && x.exp_typ == Prvexp_typ && x.Rate == lstGFFocustemp[i].Rate).ToList().OrderBy(x => x.exp_typ).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                    if (lstGSTRate.Count > 0)
                                    {
                                        for (int n = 0; n < lstGSTRate.Count; n++)
                                        {
                                            if (lstGFFocustemp[i].InvDate != lstGSTRate[n].InvDate) bDate = true;
                                            if (lstGFFocustemp[i].Rate != lstGSTRate[n].Rate) bRate = true;
                                            if (lstGFFocustemp[i].TaxableValue != lstGSTRate[n].TaxableValue) bTaxableValue = true;
                                            if (lstGFFocustemp[i].InvValue != lstGSTRate[n].InvValue) bInvValue = true;
                                            if (lstGFFocustemp[i].CGST != lstGSTRate[n].CGST) bCGST = true;
                                            if (lstGFFocustemp[i].SGST != lstGSTRate[n].SGST) bSGST = true;
                                            if (lstGFFocustemp[i].IGST != lstGSTRate[n].IGST) bIGST = true;
                                            if (lstGFFocustemp[i].Cess != lstGSTRate[n].Cess) bCess = true;
                                        }
                                    }
                                    else
                                    {
                                        bRate = true;
                                        bTaxableValue = true;
                                        bInvValue = true;
                                        bCGST = true;
                                        bSGST = true;
                                        bIGST = true;
                                        bCess = true;
                                    }
                                    if (lstGFFocustemp.Count - 1 == i)
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = lstGFFocustemp[i].VType, InvNo = lstGFFocustemp[i].InvNo, exp_typ = lstGFFocustemp[i].exp_typ, BusinessType = lstGFFocustemp[i].BusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                    }
                                }
                                // Rolls GSTN export rows up to invoice totals, using the same key
                                // as the other sections, before copying them onto mismatched
                                // invoices.
                                List<GSTR1Report> lstGSTGrp = lstGSTEXPRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                List<GSTR1Report> lstGSTInv = lstGSTGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                List<GSTR1Report> lstMisGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag
                                }).ToList();
                                lstMismatched = lstMisGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag
                                }).ToList();
                                foreach (GSTR1Report y in lstGSTInv)
                                {
                                    // GSTN totals are copied onto the mismatched export invoices
                                    // with the same InvNo and exp_typ, replacing Flag, CFS and all
                                    // amounts.
                                    List<GSTR1Report> itemGSTR1Report1 = lstMismatched.Where(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ).ToList();
                                    itemGSTR1Report1.ForEach(itemS =>
                                    {
                                        itemS.Flag = y.Flag; itemS.CFS = y.CFS;
                                        itemS.InvValue = y.InvValue;
                                        itemS.TaxableValue = y.TaxableValue;
                                        itemS.CGST = y.CGST;
                                        itemS.SGST = y.SGST;
                                        itemS.IGST = y.IGST;
                                        itemS.Cess = y.Cess;
                                    });
                                }
                            }
                            foreach (GSTR1Report y in lstGSTEXPRec)
                            {
                                List<GSTR1Report> itemGSTR1Report = lstMatched.Where(x => x.InvNo == y.InvNo && x.exp_typ == y.exp_typ).ToList();
                                // Matched export rows receive only GSTN's Flag, written into the
                                // caller's accounts objects.
                                itemGSTR1Report.ForEach(itemS => { itemS.Flag = y.Flag; });

                            }
                        }
                        // The export results join the method-wide lists. lstGAB2B holds the
                        // accounts export rows with no GSTN partner.
                        lstGSTR1ReportMismatched = lstGSTR1ReportMismatched.Concat(lstMismatched).ToList();
                        lstGSTR1ReportMatched = lstGSTR1ReportMatched.Concat(lstMatched).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstGAB2B).ToList();
                    }
                }
                else if (lstFocEXPRec != null && lstFocEXPRec.Count > 0)
                {
                    // Only the accounts side has export rows, so all of them are reported as
                    // missing on GSTN.
                    lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstFocEXPRec).ToList();
                }
                else if (lstGSTEXPRec != null && lstGSTEXPRec.Count > 0)
                {
                    // Only GSTN has export rows, so all of them are reported as absent from the
                    // accounts.
                    lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstGSTEXPRec).ToList();
                }

                // CDNR rows are keyed on InvNo, GSTIN and Document. The same number with a
                // different Document value counts as a separate note throughout the trim and
                // matching steps.
                if (lstFocCDNRRec != null && lstFocCDNRRec.Count > 0 && lstGSTCDNRRec != null && lstGSTCDNRRec.Count > 0)
                {
                    List<GSTR1Report> lstCDNRtemp = new List<GSTR1Report>();
                    // GSTN notes whose three-field key is absent from the accounts go to
                    // NotAvailable and are removed from lstGSTCDNRRec.
                    lstCDNRtemp = lstGSTCDNRRec.Where(y => !lstFocCDNRRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                    if (lstCDNRtemp.Count > 0)
                    {
                        List<GSTR1Report> lstMatch = lstGSTCDNRRec.Where(y => lstCDNRtemp.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                        lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstMatch).ToList();
                        lstGSTCDNRRec = lstGSTCDNRRec.Except(lstMatch).ToList();
                    }
                    if (lstFocCDNRRec.Count > 0)
                    {
                        List<GSTR1Report> lstMatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstMismatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstGAB2B = new List<GSTR1Report>();
                        // Matching accounts rows need a GSTN row equal on all three key fields.
                        // The rest, in lstGAB2B, go to Available.
                        List<GSTR1Report> lstMatching = lstFocCDNRRec.Where(x => lstGSTCDNRRec.Any(y => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                        lstGAB2B = lstFocCDNRRec.Except(lstMatching).ToList();

                        if (lstMatching.Count > 0)
                        {
                            // Groups by VType, InvNo, GSTIN and Document, so each distinct note is
                            // checked on its own.
                            var lstGrp = lstMatching.GroupBy(y => new { y.VType, y.InvNo, y.GSTIN, y.Document }).Select(y => new GSTR1Report { VType = y.Key.VType, InvNo = y.Key.InvNo, GSTIN = y.Key.GSTIN, Document = y.Key.Document }).ToList();
                            bool boolMis = false;
                            foreach (GSTR1Report item in lstGrp)
                            {
                                boolMis = false;
                                // Both splits ignore Document. Accounts rows are pulled by VType
                                // and InvNo, and GSTN rows by InvNo and GSTIN. Document is
                                // enforced only in the field test below.
                                List<GSTR1Report> lstFSplit = lstMatching.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                List<GSTR1Report> lstGSplit = lstGSTCDNRRec.Where(x => x.InvNo == item.InvNo && x.GSTIN == item.GSTIN).OrderBy(z => z.Rate).ToList();
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Count(y => !lstGSplit.Any(x => x.Rate == y.Rate)) > 0 || lstGSplit.Count(y => !lstFSplit.Any(x => x.Rate == y.Rate)) > 0)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.GSTIN == y.GSTIN && x.Document == y.Document && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count > 0)
                                {
                                    // The field test includes both GSTIN and Document alongside
                                    // date, rate, invoice value, taxable value and the four taxes.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.GSTIN == y.GSTIN && x.Document == y.Document && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count <= 0)
                                {
                                    lstMatched = lstMatched.Concat(lstFSplit).ToList();
                                }
                                if (boolMis)
                                {
                                    lstMismatched = lstMismatched.Concat(lstFSplit).ToList();
                                }
                            }

                            if (lstMismatched.Count > 0)
                            {
                                // Orders by GSTIN, InvNo and Rate, as in B2B. Document plays no
                                // part in the order.
                                lstMismatched = lstMismatched.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                List<GSTR1Report> lstGSTMatching = lstGSTCDNRRec.Where(y => lstFocCDNRRec.Any(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document)).ToList();
                                // Per-rate grouping keeps Document in the key, so lines of the
                                // same note and rate with different Document values stay as
                                // separate sums.
                                List<GSTR1Report> lstFocRateGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.BusinessType, x.Rate, x.Document }).Select(y => new GSTR1Report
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
                                List<GSTR1Report> lstGFFocustemp = lstFocRateGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, CustomerVendor = x.CustomerVendor, InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate, BusinessType = x.BusinessType, Document = x.Document
                                }).ToList();
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                int iPrvVType = 0;
                                string sPrvInvNo = string.Empty;
                                string PrvGSTIN = string.Empty;
                                string sPrvBusinessType = string.Empty;
                                bool bDate = false;
                                bool bRate = false;
                                bool bTaxableValue = false;
                                bool bInvValue = false;
                                bool bCGST = false;
                                bool bSGST = false;
                                bool bIGST = false;
                                bool bCess = false;
                                for (int i = 0; i < lstGFFocustemp.Count; i++)
                                {
                                    // Note boundaries are detected on VType, InvNo and GSTIN only.
                                    // The GSTDataDiff records GSTIN but not Document.
                                    if (i != 0 && (lstGFFocustemp[i].VType != iPrvVType || lstGFFocustemp[i].InvNo != sPrvInvNo || lstGFFocustemp[i].GSTIN != PrvGSTIN))
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = iPrvVType, InvNo = sPrvInvNo, GSTIN = PrvGSTIN, BusinessType = sPrvBusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                        bDate = false;
                                        bRate = false;
                                        bTaxableValue = false;
                                        bInvValue = false;
                                        bCGST = false;
                                        bSGST = false;
                                        bIGST = false;
                                        bCess = false;
                                    }
                                    iPrvVType = lstGFFocustemp[i].VType;
                                    sPrvInvNo = lstGFFocustemp[i].InvNo;
                                    PrvGSTIN = lstGFFocustemp[i].GSTIN;
                                    sPrvBusinessType = lstGFFocustemp[i].BusinessType;
                                    // Finds GSTN rate lines by InvNo, GSTIN and Rate, without a
                                    // Document filter.
                                    List<GSTR1Report> lstGSTRate = lstGSTMatching.Where(x => x.InvNo == lstGFFocustemp[i].InvNo && x.GSTIN == PrvGSTIN && x.Rate == lstGFFocustemp[i].Rate).ToList().OrderBy(x => x.GSTIN).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                    if (lstGSTRate.Count > 0)
                                    {
                                        for (int n = 0; n < lstGSTRate.Count; n++)
                                        {
                                            if (lstGFFocustemp[i].InvDate != lstGSTRate[n].InvDate) bDate = true;
                                            if (lstGFFocustemp[i].Rate != lstGSTRate[n].Rate) bRate = true;
                                            if (lstGFFocustemp[i].TaxableValue != lstGSTRate[n].TaxableValue) bTaxableValue = true;
                                            if (lstGFFocustemp[i].InvValue != lstGSTRate[n].InvValue) bInvValue = true;
                                            if (lstGFFocustemp[i].CGST != lstGSTRate[n].CGST) bCGST = true;
                                            if (lstGFFocustemp[i].SGST != lstGSTRate[n].SGST) bSGST = true;
                                            if (lstGFFocustemp[i].IGST != lstGSTRate[n].IGST) bIGST = true;
                                            if (lstGFFocustemp[i].Cess != lstGSTRate[n].Cess) bCess = true;
                                        }
                                    }
                                    else
                                    {
                                        bRate = true;
                                        bTaxableValue = true;
                                        bInvValue = true;
                                        bCGST = true;
                                        bSGST = true;
                                        bIGST = true;
                                        bCess = true;
                                    }
                                    if (lstGFFocustemp.Count - 1 == i)
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = lstGFFocustemp[i].VType, InvNo = lstGFFocustemp[i].InvNo, GSTIN = lstGFFocustemp[i].GSTIN, BusinessType = lstGFFocustemp[i].BusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                    }
                                }
                                // Rolls GSTN notes up to one row per note with Document in the
                                // key, summing the amounts and taking Flag from the first row.
                                List<GSTR1Report> lstGSTGrp = lstGSTCDNRRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag, Document = y.Key.Document
                                }).ToList();
                                List<GSTR1Report> lstGSTInv = lstGSTGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                                }).ToList();
                                List<GSTR1Report> lstMisGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag, Document = y.Key.Document
                                }).ToList();
                                lstMismatched = lstMisGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                                }).ToList();
                                foreach (GSTR1Report y in lstGSTInv)
                                {
                                    // Mismatched notes take GSTN totals from the GSTN note with
                                    // the same InvNo, GSTIN and Document.
                                    List<GSTR1Report> itemGSTR1Report1 = lstMismatched.Where(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document).ToList();
                                    itemGSTR1Report1.ForEach(itemS =>
                                    {
                                        itemS.Flag = y.Flag; itemS.CFS = y.CFS;
                                        itemS.InvValue = y.InvValue;
                                        itemS.TaxableValue = y.TaxableValue;
                                        itemS.CGST = y.CGST;
                                        itemS.SGST = y.SGST;
                                        itemS.IGST = y.IGST;
                                        itemS.Cess = y.Cess;
                                    });

                                }
                            }
                            foreach (GSTR1Report y in lstGSTCDNRRec)
                            {
                                List<GSTR1Report> itemGSTR1Report = lstMatched.Where(x => x.InvNo == y.InvNo && x.GSTIN == y.GSTIN && x.Document == y.Document).ToList();
                                // Matched CDNR rows receive both Flag and CFS from the GSTN rows
                                // with the same three-field key, written into the caller's
                                // accounts objects.
                                itemGSTR1Report.ForEach(itemS => { itemS.Flag = y.Flag; itemS.CFS = y.CFS; });

                            }
                        }

                        // The CDNR results join the method-wide lists in the same order as the
                        // other sections.
                        lstGSTR1ReportMismatched = lstGSTR1ReportMismatched.Concat(lstMismatched).ToList();
                        lstGSTR1ReportMatched = lstGSTR1ReportMatched.Concat(lstMatched).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstGAB2B).ToList();
                    }
                }
                else if (lstFocCDNRRec != null && lstFocCDNRRec.Count > 0)
                {
                    // Only the accounts side has CDNR rows, so all of them go to Available.
                    lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstFocCDNRRec).ToList();
                }
                else if (lstGSTCDNRRec != null && lstGSTCDNRRec.Count > 0)
                {
                    // Only GSTN has CDNR rows, so all of them go to NotAvailable.
                    lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstGSTCDNRRec).ToList();
                }

                // CDNUR rows are keyed on InvNo and Document, with no GSTIN, and otherwise follow
                // the same trim, compare and diff steps.
                if (lstFocCDNURRec != null && lstFocCDNURRec.Count > 0 && lstGSTCDNURRec != null && lstGSTCDNURRec.Count > 0)
                {
                    List<GSTR1Report> lstCDNURtemp = new List<GSTR1Report>();
                    // GSTN CDNUR notes with no accounts row sharing InvNo and Document move to
                    // NotAvailable and are removed from lstGSTCDNURRec.
                    lstCDNURtemp = lstGSTCDNURRec.Where(y => !lstFocCDNURRec.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                    if (lstCDNURtemp.Count > 0)
                    {
                        List<GSTR1Report> lstMatch = lstGSTCDNURRec.Where(y => lstCDNURtemp.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                        lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstMatch).ToList();
                        lstGSTCDNURRec = lstGSTCDNURRec.Except(lstMatch).ToList();
                    }
                    if (lstFocCDNURRec.Count > 0)
                    {
                        List<GSTR1Report> lstMatched = new List<GSTR1Report>();
                        List<GSTR1Report> lstMismatched = new List<GSTR1Report>();
                        // lstGAB2Seg plays the role lstGAB2B plays elsewhere. It holds the
                        // accounts CDNUR rows without a GSTN partner on InvNo and Document.
                        List<GSTR1Report> lstGAB2Seg = new List<GSTR1Report>();
                        List<GSTR1Report> lstMatching = lstFocCDNURRec.Where(x => lstGSTCDNURRec.Any(y => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                        lstGAB2Seg = lstFocCDNURRec.Except(lstMatching).ToList();

                        if (lstMatching.Count > 0)
                        {
                            // Groups by VType, InvNo and Document. The GSTN split below uses InvNo
                            // and Document, while the accounts split uses VType and InvNo.
                            var lstGrp = lstMatching.GroupBy(y => new { y.VType, y.InvNo, y.Document }).Select(y => new GSTR1Report { VType = y.Key.VType, InvNo = y.Key.InvNo, Document = y.Key.Document }).ToList();
                            bool boolMis = false;
                            foreach (GSTR1Report item in lstGrp)
                            {
                                boolMis = false;
                                List<GSTR1Report> lstFSplit = lstMatching.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).OrderBy(z => z.Rate).ToList();
                                // GSTN rows are taken by InvNo and Document. Unlike CDNR, no GSTIN
                                // filter applies on this side.
                                List<GSTR1Report> lstGSplit = lstGSTCDNURRec.Where(x => x.InvNo == item.InvNo && x.Document == item.Document).OrderBy(z => z.Rate).ToList();
                                if (lstFSplit.Count != lstGSplit.Count)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Count(y => !lstGSplit.Any(x => x.Rate == y.Rate)) > 0 || lstGSplit.Count(y => !lstFSplit.Any(x => x.Rate == y.Rate)) > 0)
                                {
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.Document == y.Document && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count > 0)
                                {
                                    // The field test requires Document to agree but not GSTIN,
                                    // plus date, rate, invoice value, taxable value and the four
                                    // taxes.
                                    boolMis = true;
                                }
                                else if (lstFSplit.Where(x => !lstGSplit.Any(y => x.InvDate == y.InvDate && x.Rate == y.Rate && x.Document == y.Document && x.InvValue == y.InvValue &&
                                            x.TaxableValue == y.TaxableValue && x.CGST == y.CGST && x.SGST == y.SGST && x.IGST == y.IGST && x.Cess == y.Cess)).ToList().Count <= 0)
                                {
                                    lstMatched = lstMatched.Concat(lstFSplit).ToList();
                                }
                                if (boolMis)
                                {
                                    lstMismatched = lstMismatched.Concat(lstFSplit).ToList();
                                }
                            }
                            if (lstMismatched.Count > 0)
                            {
                                // Orders by Document, InvNo and Rate, the order the diff loop
                                // below relies on to keep each note's rate lines together.
                                lstMismatched = lstMismatched.OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                List<GSTR1Report> lstGSTMatching = lstGSTCDNURRec.Where(y => lstFocCDNURRec.Any(x => x.InvNo == y.InvNo && x.Document == y.Document)).ToList();
                                List<GSTR1Report> lstFocRateGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.Document, x.BusinessType, x.Rate }).Select(y => new GSTR1Report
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
                                List<GSTR1Report> lstGFFocustemp = lstFocRateGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, Document = x.Document, CustomerVendor = x.CustomerVendor, InvValue = x.InvValue,
                                    TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess, Rate = x.Rate, BusinessType = x.BusinessType
                                }).ToList();
                                lstGFFocustemp = lstGFFocustemp.OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                int iPrvVType = 0;
                                string sPrvInvNo = string.Empty;
                                string PrvDocument = string.Empty;
                                string sPrvBusinessType = string.Empty;
                                bool bDate = false;
                                bool bRate = false;
                                bool bTaxableValue = false;
                                bool bInvValue = false;
                                bool bCGST = false;
                                bool bSGST = false;
                                bool bIGST = false;
                                bool bCess = false;
                                for (int i = 0; i < lstGFFocustemp.Count; i++)
                                {
                                    // A note ends when VType, InvNo or Document changes. Document
                                    // is stored on the GSTDataDiff in place of GSTIN.
                                    if (i != 0 && (lstGFFocustemp[i].VType != iPrvVType || lstGFFocustemp[i].InvNo != sPrvInvNo || lstGFFocustemp[i].Document != PrvDocument))
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = iPrvVType, InvNo = sPrvInvNo, Document = PrvDocument, BusinessType = sPrvBusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                        bDate = false;
                                        bRate = false;
                                        bTaxableValue = false;
                                        bInvValue = false;
                                        bCGST = false;
                                        bSGST = false;
                                        bIGST = false;
                                        bCess = false;
                                    }
                                    iPrvVType = lstGFFocustemp[i].VType;
                                    sPrvInvNo = lstGFFocustemp[i].InvNo;
                                    PrvDocument = lstGFFocustemp[i].Document;
                                    sPrvBusinessType = lstGFFocustemp[i].BusinessType;
                                    // Finds GSTN rate lines by InvNo, Document and Rate. When none
                                    // exist, every field except the date is flagged.
                                    List<GSTR1Report> lstGSTRate = lstGSTMatching.Where(x => x.InvNo == lstGFFocustemp[i].InvNo && x.Document == PrvDocument && x.Rate == lstGFFocustemp[i].Rate).ToList().OrderBy(x => x.Document).ThenBy(x => x.InvNo).ThenBy(x => x.Rate).ToList();
                                    if (lstGSTRate.Count > 0)
                                    {
                                        for (int n = 0; n < lstGSTRate.Count; n++)
                                        {
                                            if (lstGFFocustemp[i].InvDate != lstGSTRate[n].InvDate) bDate = true;
                                            if (lstGFFocustemp[i].Rate != lstGSTRate[n].Rate) bRate = true;
                                            if (lstGFFocustemp[i].TaxableValue != lstGSTRate[n].TaxableValue) bTaxableValue = true;
                                            if (lstGFFocustemp[i].InvValue != lstGSTRate[n].InvValue) bInvValue = true;
                                            if (lstGFFocustemp[i].CGST != lstGSTRate[n].CGST) bCGST = true;
                                            if (lstGFFocustemp[i].SGST != lstGSTRate[n].SGST) bSGST = true;
                                            if (lstGFFocustemp[i].IGST != lstGSTRate[n].IGST) bIGST = true;
                                            if (lstGFFocustemp[i].Cess != lstGSTRate[n].Cess) bCess = true;
                                        }
                                    }
                                    else
                                    {
                                        bRate = true;
                                        bTaxableValue = true;
                                        bInvValue = true;
                                        bCGST = true;
                                        bSGST = true;
                                        bIGST = true;
                                        bCess = true;
                                    }
                                    if (lstGFFocustemp.Count - 1 == i)
                                    {
                                        lstFocusDiff.Add(new GSTDataDiff { VType = lstGFFocustemp[i].VType, InvNo = lstGFFocustemp[i].InvNo, Document = lstGFFocustemp[i].Document, BusinessType = lstGFFocustemp[i].BusinessType, Date = bDate, Rate = bRate, TaxableValue = bTaxableValue, InvValue = bInvValue, CGST = bCGST, SGST = bSGST, IGST = bIGST, Cess = bCess });
                                    }
                                }
                                // Rolls GSTN CDNUR notes up to note totals with Document in the
                                // key, to supply amounts and Flag for mismatched notes.
                                List<GSTR1Report> lstGSTGrp = lstGSTCDNURRec.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag, Document = y.Key.Document
                                }).ToList();
                                List<GSTR1Report> lstGSTInv = lstGSTGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                                }).ToList();
                                List<GSTR1Report> lstMisGrp = lstMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
                                {
                                    VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, GSTIN = y.Key.GSTIN,
                                    PlaceofSupply = y.Key.PlaceofSupply, ReverseCharge = y.Key.ReverseCharge, CustomerVendor = y.Key.CustomerVendor, InvValue = y.Key.InvValue,
                                    TaxableValue = y.Sum(z => z.TaxableValue), CGST = y.Sum(z => z.CGST), SGST = y.Sum(z => z.SGST), IGST = y.Sum(z => z.IGST), Cess = y.Sum(z => z.Cess),
                                    BusinessType = y.Key.BusinessType, Flag = y.FirstOrDefault().Flag, Document = y.Key.Document
                                }).ToList();
                                lstMismatched = lstMisGrp.Select(x => new GSTR1Report
                                {
                                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                                }).ToList();
                                foreach (GSTR1Report y in lstGSTInv)
                                {
                                    // Mismatched CDNUR notes are paired with GSTN totals on InvNo
                                    // and Document and take GSTN's Flag, CFS and amounts.
                                    List<GSTR1Report> itemGSTR1Report1 = lstMismatched.Where(x => x.InvNo == y.InvNo && x.Document == y.Document).ToList();
                                    itemGSTR1Report1.ForEach(itemS =>
                                    {
                                        itemS.Flag = y.Flag; itemS.CFS = y.CFS;
                                        itemS.InvValue = y.InvValue;
                                        itemS.TaxableValue = y.TaxableValue;
                                        itemS.CGST = y.CGST;
                                        itemS.SGST = y.SGST;
                                        itemS.IGST = y.IGST;
                                        itemS.Cess = y.Cess;
                                    });
                                }
                            }

                            foreach (GSTR1Report y in lstGSTCDNURRec)
                            {
                                List<GSTR1Report> itemGSTR1Report = lstMatched.Where(x => x.InvNo == y.InvNo && x.Document == y.Document).ToList();
                                // Matched CDNUR rows receive only GSTN's Flag. CFS is not copied
                                // in this section.
                                itemGSTR1Report.ForEach(itemS => { itemS.Flag = y.Flag; });
                            }
                        }

                        // The CDNUR results are merged, completing the five sections before the
                        // final regrouping.
                        lstGSTR1ReportMismatched = lstGSTR1ReportMismatched.Concat(lstMismatched).ToList();
                        lstGSTR1ReportMatched = lstGSTR1ReportMatched.Concat(lstMatched).ToList();
                        lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstGAB2Seg).ToList();


                    }
                }
                else if (lstFocCDNURRec != null && lstFocCDNURRec.Count > 0)
                {
                    // Only the accounts side has CDNUR rows, so every one is reported as
                    // Available.
                    lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Concat(lstFocCDNURRec).ToList();
                }
                else if (lstGSTCDNURRec != null && lstGSTCDNURRec.Count > 0)
                {
                    // Only GSTN has CDNUR rows, so every one is reported as NotAvailable.
                    lstGSTR1ReportNotAvailable = lstGSTR1ReportNotAvailable.Concat(lstGSTCDNURRec).ToList();
                }

                // With all sections merged, Matched is regrouped to one row per invoice (Document
                // included in the key), summing taxable value and taxes and taking Flag from the
                // first row. Example: matched B2B INV1 rows at 5 percent (taxable 100) and 18
                // percent (taxable 200) become one row with taxable 300.
                var result = lstGSTR1ReportMatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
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
                // Copies the grouped rows into new objects. MatchedData therefore holds fresh
                // invoice-level rows rather than the caller's per-rate accounts rows.
                lstGSTR1ReportMatched = result.Select(x => new GSTR1Report
                {
                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                }).ToList();

                // Mismatched rows are already invoice-level per section. This regrouping merges
                // only rows that agree on every key field, such as the same invoice arriving from
                // two sections, and sums their amounts.
                var resultMis = lstGSTR1ReportMismatched.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.BusinessType, x.Document }).Select(y => new GSTR1Report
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
                lstGSTR1ReportMismatched = resultMis.Select(x => new GSTR1Report
                {
                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                    BusinessType = x.BusinessType, CFS = x.CFS, Flag = x.Flag, Document = x.Document
                }).ToList();

                // Available is grouped with iFilingStatus in the key and without Document, so rows
                // that differ only in filing status stay apart, while CDNR or CDNUR notes that
                // differ only in Document merge.
                var resultGA = lstGSTR1ReportAvailable.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.CustomerVendor, x.InvValue, x.BusinessType, x.iFilingStatus }).Select(y => new GSTR1Report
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
                lstGSTR1ReportAvailable = resultGA.Select(x => new GSTR1Report
                {
                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                    BusinessType = x.BusinessType, iFilingStatus = x.iFilingStatus
                }).ToList();
                // Only accounts rows whose iFilingStatus is 0 survive in Available, and any other
                // value drops the invoice from the report. NotAvailable gets no such filter.
                lstGSTR1ReportAvailable = lstGSTR1ReportAvailable.Where(x => x.iFilingStatus == 0).ToList();

                // NotAvailable is grouped with the same key as Available, one row per invoice with
                // summed amounts, keeping iFilingStatus as part of the key.
                var resultGNA = lstGSTR1ReportNotAvailable.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.GSTIN, x.PlaceofSupply, x.ReverseCharge, x.CustomerVendor, x.InvValue, x.BusinessType, x.iFilingStatus }).Select(y => new GSTR1Report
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
                lstGSTR1ReportNotAvailable = resultGNA.Select(x => new GSTR1Report
                {
                    VType = x.VType, VName = x.VName, InvNo = x.InvNo, InvDate = x.InvDate, GSTIN = x.GSTIN, PlaceofSupply = x.PlaceofSupply, ReverseCharge = x.ReverseCharge,
                    CustomerVendor = x.CustomerVendor, InvValue = x.InvValue, TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess,
                    BusinessType = x.BusinessType, iFilingStatus = x.iFilingStatus
                }).ToList();

                // Each of the four properties is always set, either to the regrouped list or to a
                // fresh empty list, so a returned object never carries a null collection.
                if (lstGSTR1ReportMatched.Count > 0)
                {
                    oMatchedData.MatchedData = lstGSTR1ReportMatched;
                }
                else
                {
                    oMatchedData.MatchedData = new List<GSTR1Report>();
                }
                if (lstGSTR1ReportMismatched.Count > 0)
                {
                    oMatchedData.MismatchedData = lstGSTR1ReportMismatched;
                }
                else
                {
                    oMatchedData.MismatchedData = new List<GSTR1Report>();
                }
                if (lstGSTR1ReportAvailable.Count > 0)
                {
                    oMatchedData.AvailableAcctsData = lstGSTR1ReportAvailable;
                }
                else
                {
                    oMatchedData.AvailableAcctsData = new List<GSTR1Report>();
                }
                if (lstGSTR1ReportNotAvailable.Count > 0)
                {
                    oMatchedData.NotAvailableAcctsData = lstGSTR1ReportNotAvailable;
                }
                else
                {
                    oMatchedData.NotAvailableAcctsData = new List<GSTR1Report>();
                }

            }
            catch (Exception ex)
            {
                // Passes a timestamp, the method name and the exception message to
                // FConvert.LogFile with the file name NorvaRaBL.log before reporting the failure.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR1W GSTR1RecoData : " + ex.Message);
                // Prefixes the exception text so that the caller can tell which step failed from
                // sError alone.
                sError = "Get GSTR1 Reco Data - " + ex.Message;
                // Partial results are discarded and null is returned. Any entries already appended
                // to lstFocusDiff and any Flag values already written into input rows remain.
                return null;
            }
            // Reached only when no exception occurred and both early returns were passed, so
            // sError is empty at this point.
            return oMatchedData;
        }
        #endregion "Reconciliation"

    }
}

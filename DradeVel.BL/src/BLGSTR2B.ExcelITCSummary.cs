/*
 * Builds the ITC summary tables for an Excel export. Each pass takes a fresh set of default
 * summary rows. It fills their Accts tax columns by summing filtered accounting records, and their
 * JSON columns by copying from ITCData rows at fixed positions, then stores the rows on the
 * caller's G2BITC. An sDateOption of "Quarterly" runs four passes (whole quarter, then M1, M2,
 * M3); any other value runs one pass over all data. Rows are found first by iId/iParentId group
 * and then by exact Heading text, so the default row set, the heading strings and the JSON
 * positions must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using System.Web.UI.WebControls;
using DradeVel.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using ClosedXML.Excel;
using Focus.TranSettings.DataStructs;


namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        /// <summary>
        /// Fills _G2BITC from four inputs. The three GSTR2Report lists are the accounting side:
        /// records flagged ITC available, records flagged not available, and unregistered-supplier
        /// reverse-charge records. _G2BExcelData.ITCData is the portal side. Only the whole-period
        /// properties are set when the option is not "Quarterly", so the M1, M2 and M3 properties
        /// on _G2BITC keep whatever the caller gave them. Any null list is treated as empty. An
        /// empty lstReturnPeriod is allowed, but month passes then get no accounting data.
        /// </summary>
        private void GetExcelITCSummary(string sDateOption, List<string> lstReturnPeriod, GSTR2BExcelData _G2BExcelData, List<GSTR2Report> lstTotalAlmenoG2RCURD, List<GSTR2Report> lstTotalAlmenoITCAvblData, List<GSTR2Report> lstTotalAlmenoITCNotAvblData, ref G2BITC _G2BITC)
        {
            // Number of passes. It stays 1 unless the option is quarterly, so only the i == 0
            // branch runs and only G2BITCAvailable and G2BITCNotAvailable are assigned at the end.
            int iIterator = 1;
            // These month keys stay empty unless a quarterly request supplies exactly three
            // periods. An empty key later makes that month's pass run with empty accounting lists.
            string sM1MonthYear = string.Empty;
            string sM2MonthYear = string.Empty;
            string sM3MonthYear = string.Empty;

            // The comparison is ordinal and case-sensitive, so "quarterly" or "Quarterly " falls
            // through to the single-pass path.
            if (sDateOption == "Quarterly")
            {
                // Four passes: index 0 is the whole quarter, and indexes 1 to 3 are the months in
                // the order they appear in lstReturnPeriod.
                iIterator = 4;
                // Exactly three periods are required. With two or four entries no month key is
                // set, yet the four passes still run: month passes show zero book totals but still
                // take JSON rows tagged M1, M2 or M3.
                if (lstReturnPeriod.Count == 3)
                {
                    // Position in lstReturnPeriod decides the month slot. The first entry pairs
                    // with ITCData rows tagged "M1", so the caller must list the periods in the
                    // same order the portal rows are tagged.
                    sM1MonthYear = lstReturnPeriod[0];
                    sM2MonthYear = lstReturnPeriod[1];
                    sM3MonthYear = lstReturnPeriod[2];
                }
            }

            // Each pass builds a complete, independent pair of available and not-available row
            // lists. Nothing carries over between passes except the read-only input lists and the
            // month keys.
            for (int i = 0; i < iIterator; i++)
            {
                // Per-pass working sets start empty. When an input is missing or its filter
                // matches nothing, every Sum below runs over an empty sequence and yields 0, not
                // an error.
                List<GSTR2Report> lstAlmenoITCAvblData = new List<GSTR2Report>();
                List<GSTR2Report> lstAlmenoITCNotAvblData = new List<GSTR2Report>();
                List<GSTR2Report> lstAlmenoG2RCURD = new List<GSTR2Report>();

                // Default rows are fetched again on every pass because the rows are changed in
                // place and then stored on _G2BITC. If one set were reused, a later pass would
                // overwrite figures already stored for an earlier period.
                List<G2BITCData> lstDefaultITCSummary = GetITCSummaryDefaultValues();
                // Where/ToList copies references, not rows. Changes made through the loop
                // variables below reach the same objects held here, and these two lists are what
                // get stored at the end.
                List<G2BITCData> lstDefaultITCAvbl = lstDefaultITCSummary.Where(x => x.bITCAvbl).ToList();
                List<G2BITCData> lstDefaultITCNotAvbl = lstDefaultITCSummary.Where(x => !x.bITCAvbl).ToList();

                // Portal rows for this pass. They stay empty when ITCData is null or empty, and
                // then every Count guard below fails and the JSON columns keep their default
                // values.
                List<G2BITCData> lstJsonITCAvbl = new List<G2BITCData>();
                List<G2BITCData> lstJsonITCNotAvbl = new List<G2BITCData>();

                // Whole-period pass: every accounting record is used without a month filter.
                if (i == 0)
                {
                    // Null and empty are checked together so that .Where is never called on a null
                    // list.
                    if (_G2BExcelData.ITCData != null && _G2BExcelData.ITCData.Count > 0)
                    {
                        // No sQuaterMonth filter here. Positions 0, 1, 2 … count across every
                        // available ITCData row in stored order, so ITCData must start with the
                        // whole-period rows in the layout indexed below.
                        lstJsonITCAvbl = _G2BExcelData.ITCData.Where(x => x.bITCAvbl).ToList();
                        lstJsonITCNotAvbl = _G2BExcelData.ITCData.Where(x => !x.bITCAvbl).ToList();
                    }

                    // When the total list is null or empty, the empty list created above stays in
                    // place.
                    if (lstTotalAlmenoITCAvblData != null && lstTotalAlmenoITCAvblData.Count > 0)
                    {
                        // Reference assignment. The pass reads the caller's list directly and does
                        // not change it.
                        lstAlmenoITCAvblData = lstTotalAlmenoITCAvblData;
                    }

                    if (lstTotalAlmenoITCNotAvblData != null && lstTotalAlmenoITCNotAvblData.Count > 0)
                    {
                        lstAlmenoITCNotAvblData = lstTotalAlmenoITCNotAvblData;
                    }

                    if (lstTotalAlmenoG2RCURD != null && lstTotalAlmenoG2RCURD.Count > 0)
                    {
                        lstAlmenoG2RCURD = lstTotalAlmenoG2RCURD;
                    }
                }
                else if (i == 1)
                {
                    // First-month pass: portal rows tagged "M1" and accounting records whose
                    // MonthYear equals the first period.
                    if (_G2BExcelData.ITCData != null && _G2BExcelData.ITCData.Count > 0)
                    {
                        // Filtering before indexing makes positions relative to M1 rows only. For
                        // example, the second available row tagged M1 becomes index 1 and feeds
                        // "B2B - Invoices", wherever it sits in ITCData.
                        lstJsonITCAvbl = _G2BExcelData.ITCData.Where(x => x.bITCAvbl && x.sQuaterMonth == "M1").ToList();
                        lstJsonITCNotAvbl = _G2BExcelData.ITCData.Where(x => !x.bITCAvbl && x.sQuaterMonth == "M1").ToList();
                    }

                    // The month key is empty when the quarter did not have exactly three periods.
                    // That branch gives this month no accounting data, while the JSON columns
                    // above are still filled.
                    if (!string.IsNullOrWhiteSpace(sM1MonthYear))
                    {
                        if (lstTotalAlmenoITCAvblData != null && lstTotalAlmenoITCAvblData.Count > 0)
                        {
                            // MonthYear must equal the period string exactly. Any difference in
                            // format means the record is left out of the month and counts only in
                            // the whole-quarter pass.
                            lstAlmenoITCAvblData = lstTotalAlmenoITCAvblData.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }

                        if (lstTotalAlmenoITCNotAvblData != null && lstTotalAlmenoITCNotAvblData.Count > 0)
                        {
                            lstAlmenoITCNotAvblData = lstTotalAlmenoITCNotAvblData.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }

                        if (lstTotalAlmenoG2RCURD != null && lstTotalAlmenoG2RCURD.Count > 0)
                        {
                            lstAlmenoG2RCURD = lstTotalAlmenoG2RCURD.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }
                    }
                    else
                    {
                        // These reassignments make the month's book totals come out as 0 for every
                        // row.
                        lstAlmenoITCAvblData = new List<GSTR2Report>();
                        lstAlmenoITCNotAvblData = new List<GSTR2Report>();
                        lstAlmenoG2RCURD = new List<GSTR2Report>();
                    }
                }
                else if (i == 2)
                {
                    // Second-month pass. It mirrors the M1 branch using the "M2" tag and the
                    // second period string.
                    if (_G2BExcelData.ITCData != null && _G2BExcelData.ITCData.Count > 0)
                    {
                        lstJsonITCAvbl = _G2BExcelData.ITCData.Where(x => x.bITCAvbl && x.sQuaterMonth == "M2").ToList();
                        lstJsonITCNotAvbl = _G2BExcelData.ITCData.Where(x => !x.bITCAvbl && x.sQuaterMonth == "M2").ToList();
                    }

                    // An empty second key gives this month empty accounting data, as in the M1
                    // branch.
                    if (!string.IsNullOrWhiteSpace(sM2MonthYear))
                    {
                        if (lstTotalAlmenoITCAvblData != null && lstTotalAlmenoITCAvblData.Count > 0)
                        {
                            lstAlmenoITCAvblData = lstTotalAlmenoITCAvblData.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }

                        if (lstTotalAlmenoITCNotAvblData != null && lstTotalAlmenoITCNotAvblData.Count > 0)
                        {
                            lstAlmenoITCNotAvblData = lstTotalAlmenoITCNotAvblData.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }

                        if (lstTotalAlmenoG2RCURD != null && lstTotalAlmenoG2RCURD.Count > 0)
                        {
                            lstAlmenoG2RCURD = lstTotalAlmenoG2RCURD.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }
                    }
                    else
                    {
                        lstAlmenoITCAvblData = new List<GSTR2Report>();
                        lstAlmenoITCNotAvblData = new List<GSTR2Report>();
                        lstAlmenoG2RCURD = new List<GSTR2Report>();
                    }
                }
                else if (i == 3)
                {
                    // Third-month pass. It mirrors the M1 branch using the "M3" tag and the third
                    // period string.
                    if (_G2BExcelData.ITCData != null && _G2BExcelData.ITCData.Count > 0)
                    {
                        lstJsonITCAvbl = _G2BExcelData.ITCData.Where(x => x.bITCAvbl && x.sQuaterMonth == "M3").ToList();
                        lstJsonITCNotAvbl = _G2BExcelData.ITCData.Where(x => !x.bITCAvbl && x.sQuaterMonth == "M3").ToList();
                    }

                    // An empty third key gives this month empty accounting data, as in the M1
                    // branch.
                    if (!string.IsNullOrWhiteSpace(sM3MonthYear))
                    {
                        if (lstTotalAlmenoITCAvblData != null && lstTotalAlmenoITCAvblData.Count > 0)
                        {
                            lstAlmenoITCAvblData = lstTotalAlmenoITCAvblData.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }

                        if (lstTotalAlmenoITCNotAvblData != null && lstTotalAlmenoITCNotAvblData.Count > 0)
                        {
                            lstAlmenoITCNotAvblData = lstTotalAlmenoITCNotAvblData.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }

                        if (lstTotalAlmenoG2RCURD != null && lstTotalAlmenoG2RCURD.Count > 0)
                        {
                            lstAlmenoG2RCURD = lstTotalAlmenoG2RCURD.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }
                    }
                    else
                    {
                        lstAlmenoITCAvblData = new List<GSTR2Report>();
                        lstAlmenoITCNotAvblData = new List<GSTR2Report>();
                        lstAlmenoG2RCURD = new List<GSTR2Report>();
                    }
                }

                // Section 1 rows: the heading row whose iId is 1, plus its child rows (iParentId 1
                // with iId 0). The query is deferred, so it is run by the foreach below over the
                // current pass's default rows.
                var iD = from p in lstDefaultITCAvbl where p.iId == 1 || ((p.iParentId == 1) && p.iId == 0) select p;

                //#region ITC AvailableI-All other ITC
                foreach (G2BITCData invGD in iD)
                {
                    // Rows are told apart only by exact Heading text. A heading that matches no
                    // branch keeps its default values. The same sub-heading text, such as "B2B -
                    // Invoices", reappears in other sections, and the iId/iParentId query above
                    // keeps those from clashing.
                    if (invGD.Heading == "All other ITC - Supplies from registered persons other than reverse charge")
                    {
                        // Parent total for section 1: B2B and CN-Purchase records that are not
                        // reverse charge, leaving out TypeofTaxpayers 8 and 14. For example, a B2B
                        // record with IGST 1000 and a CN-Purchase record with IGST 150, both
                        // iRevChrg 0 and type 1, give 1150. Each total is rounded to two places
                        // with Math.Round's default to-even rule, so 0.125 becomes 0.12.
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // Portal row 0 of this pass feeds the section 1 parent. The guard only
                        // checks that index 0 exists; nothing checks that the row found there
                        // belongs to this heading.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 0)
                        {
                            invGD.JSONIGST = lstJsonITCAvbl[0].JSONIGST;
                            invGD.JSONCGST = lstJsonITCAvbl[0].JSONCGST;
                            invGD.JSONSGST = lstJsonITCAvbl[0].JSONSGST;
                            invGD.JSONCess = lstJsonITCAvbl[0].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Invoices")
                    {
                        // Child row: only the B2B part of the parent filter. With the records from
                        // the parent example, it shows 1000.
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // Each JSON copy checks that the list is long enough for its fixed index.
                        // A short ITCData list leaves the later rows with their default JSON
                        // values instead of throwing.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 1)
                        {
                            invGD.JSONIGST = lstJsonITCAvbl[1].JSONIGST;
                            invGD.JSONCGST = lstJsonITCAvbl[1].JSONCGST;
                            invGD.JSONSGST = lstJsonITCAvbl[1].JSONSGST;
                            invGD.JSONCess = lstJsonITCAvbl[1].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Credit notes")
                    {
                        // This filter checks BusinessType and iRevChrg only. A CN-Purchase record
                        // from TypeofTaxpayers 8 with IGST 50 counts here, though the parent
                        // filter above leaves it out.
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 2)
                        {
                            invGD.JSONIGST = lstJsonITCAvbl[2].JSONIGST;
                            invGD.JSONCGST = lstJsonITCAvbl[2].JSONCGST;
                            invGD.JSONSGST = lstJsonITCAvbl[2].JSONSGST;
                            invGD.JSONCess = lstJsonITCAvbl[2].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Invoices (Amendment)")
                    {
                        // Amendment rows have no accounting filter here. Only the portal figures
                        // at index 3 are copied, so their Accts columns show whatever the default
                        // rows hold.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 3)
                        {
                            invGD.JSONIGST = lstJsonITCAvbl[3].JSONIGST;
                            invGD.JSONCGST = lstJsonITCAvbl[3].JSONCGST;
                            invGD.JSONSGST = lstJsonITCAvbl[3].JSONSGST;
                            invGD.JSONCess = lstJsonITCAvbl[3].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Credit notes (Amendment)")
                    {
                        // Credit-note amendments take portal index 4. Their book side is not
                        // computed, as for the invoice amendments.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 4)
                        {
                            invGD.JSONIGST = lstJsonITCAvbl[4].JSONIGST;
                            invGD.JSONCGST = lstJsonITCAvbl[4].JSONCGST;
                            invGD.JSONSGST = lstJsonITCAvbl[4].JSONSGST;
                            invGD.JSONCess = lstJsonITCAvbl[4].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC AvailableII-ISD
                var iI = from p in lstDefaultITCAvbl where p.iId == 2 || ((p.iParentId == 2) && p.iId == 0) select p;
                // The ISD section has JSON figures only. No accounting filter feeds any of these
                // rows, so their Accts columns stay at the default values.
                foreach (G2BITCData isdRow in iI)
                {
                    if (isdRow.Heading == "Inward Supplies from ISD")
                    {
                        // Portal positions 5 to 7 follow on from section 1's positions 0 to 4.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 5)
                        {
                            isdRow.JSONIGST = lstJsonITCAvbl[5].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCAvbl[5].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCAvbl[5].JSONSGST;
                            isdRow.JSONCess = lstJsonITCAvbl[5].JSONCess;
                        }
                    }
                    else if (isdRow.Heading == "ISD - Invoices")
                    {
                        // ISD invoices take portal index 6.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 6)
                        {
                            isdRow.JSONIGST = lstJsonITCAvbl[6].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCAvbl[6].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCAvbl[6].JSONSGST;
                            isdRow.JSONCess = lstJsonITCAvbl[6].JSONCess;
                        }
                    }
                    else if (isdRow.Heading == "ISD - Invoices (Amendment)")
                    {
                        // ISD invoice amendments take portal index 7.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 7)
                        {
                            isdRow.JSONIGST = lstJsonITCAvbl[7].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCAvbl[7].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCAvbl[7].JSONSGST;
                            isdRow.JSONCess = lstJsonITCAvbl[7].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC AvailableIII - Inward Supplies liable for reverse charge
                var iIII = from p in lstDefaultITCAvbl where p.iId == 3 || ((p.iParentId == 3) && p.iId == 0) select p;
                // Section 3 uses the same filters as section 1, except iRevChrg must be 1 instead
                // of 0. A record with any other iRevChrg value falls into neither section.
                foreach (G2BITCData rcRow in iIII)
                {
                    if (rcRow.Heading == "Inward Supplies liable for reverse charge")
                    {
                        // Example: a B2B record with CGST 90 and SGST 90, iRevChrg 1, type 1, adds
                        // 90 to each of this row's CGST and SGST and nothing to section 1.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        // Reverse-charge rows take portal positions 8 to 12 in the same order as
                        // section 1's 0 to 4.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 8)
                        {
                            rcRow.JSONIGST = lstJsonITCAvbl[8].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCAvbl[8].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCAvbl[8].JSONSGST;
                            rcRow.JSONCess = lstJsonITCAvbl[8].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Invoices")
                    {
                        // B2B invoices under reverse charge. Unlike section 1's credit-note child,
                        // both children here also leave out TypeofTaxpayers 8 and 14.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 9)
                        {
                            rcRow.JSONIGST = lstJsonITCAvbl[9].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCAvbl[9].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCAvbl[9].JSONSGST;
                            rcRow.JSONCess = lstJsonITCAvbl[9].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Credit notes")
                    {
                        // Credit notes under reverse charge. This filter includes the
                        // taxpayer-type exclusion, so the type-1 CN-Purchase example counts here
                        // only when iRevChrg is 1.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 10)
                        {
                            rcRow.JSONIGST = lstJsonITCAvbl[10].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCAvbl[10].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCAvbl[10].JSONSGST;
                            rcRow.JSONCess = lstJsonITCAvbl[10].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Invoices (Amendment)")
                    {
                        // The amendment rows copy portal positions 11 and 12 only.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 11)
                        {
                            rcRow.JSONIGST = lstJsonITCAvbl[11].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCAvbl[11].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCAvbl[11].JSONSGST;
                            rcRow.JSONCess = lstJsonITCAvbl[11].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Credit notes (Amendment)")
                    {
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 12)
                        {
                            rcRow.JSONIGST = lstJsonITCAvbl[12].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCAvbl[12].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCAvbl[12].JSONSGST;
                            rcRow.JSONCess = lstJsonITCAvbl[12].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC AvailableIV - Import of Goods
                var iIV = from p in lstDefaultITCAvbl where p.iId == 4 || ((p.iParentId == 4) && p.iId == 0) select p;
                // Section 4: imports, plus goods received from taxpayers of type 8 or 14.
                foreach (G2BITCData importRow in iIV)
                {
                    if (importRow.Heading == "Import of Goods")
                    {
                        // Parent: goods records that are either IMP or from taxpayer type 8 or 14.
                        // An IMP goods record with IGST 500 and a type-8 B2B goods record with
                        // IGST 200 give 700, which the two children then split as 500 and 200.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.Cess), 2);

                        // Import rows take portal positions 13 to 17.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 13)
                        {
                            importRow.JSONIGST = lstJsonITCAvbl[13].JSONIGST;
                            importRow.JSONCGST = lstJsonITCAvbl[13].JSONCGST;
                            importRow.JSONSGST = lstJsonITCAvbl[13].JSONSGST;
                            importRow.JSONCess = lstJsonITCAvbl[13].JSONCess;
                        }
                    }
                    else if (importRow.Heading == "IMPG - Import of goods from overseas")
                    {
                        // IMP goods with type 8 and 14 left out. Such records go to the SEZ row
                        // instead.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 14)
                        {
                            importRow.JSONIGST = lstJsonITCAvbl[14].JSONIGST;
                            importRow.JSONCGST = lstJsonITCAvbl[14].JSONCGST;
                            importRow.JSONSGST = lstJsonITCAvbl[14].JSONSGST;
                            importRow.JSONCess = lstJsonITCAvbl[14].JSONCess;
                        }
                    }
                    else if (importRow.Heading == "IMPG (Amendment)")
                    {
                        // The IMPG amendment row is filled from portal index 15 only.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 15)
                        {
                            importRow.JSONIGST = lstJsonITCAvbl[15].JSONIGST;
                            importRow.JSONCGST = lstJsonITCAvbl[15].JSONCGST;
                            importRow.JSONSGST = lstJsonITCAvbl[15].JSONSGST;
                            importRow.JSONCess = lstJsonITCAvbl[15].JSONCess;
                        }
                    }
                    else if (importRow.Heading == "IMPGSEZ - Inward supplies of goods received from SEZ")
                    {
                        // Only ProdType and taxpayer type are checked. Any BusinessType counts,
                        // including CN-Purchase and DN-Purchase, so such a goods record also
                        // appears in a section 1 or "Others" row only if that row's own filter
                        // lets it through.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 16)
                        {
                            importRow.JSONIGST = lstJsonITCAvbl[16].JSONIGST;
                            importRow.JSONCGST = lstJsonITCAvbl[16].JSONCGST;
                            importRow.JSONSGST = lstJsonITCAvbl[16].JSONSGST;
                            importRow.JSONCess = lstJsonITCAvbl[16].JSONCess;
                        }
                    }
                    else if (importRow.Heading == "IMPGSEZ (Amendment)")
                    {
                        // The IMPGSEZ amendment row is filled from portal index 17 only.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 17)
                        {
                            importRow.JSONIGST = lstJsonITCAvbl[17].JSONIGST;
                            importRow.JSONCGST = lstJsonITCAvbl[17].JSONCGST;
                            importRow.JSONSGST = lstJsonITCAvbl[17].JSONSGST;
                            importRow.JSONCess = lstJsonITCAvbl[17].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region Import of Services
                var iV = from p in lstDefaultITCAvbl where p.iId == 5 select p;
                // Only the row whose iId is 5 is selected, so no child rows are read. No JSON
                // position is used for services, so the numbering jumps from 17 to 18 at "Others".
                foreach (G2BITCData serviceRow in iV)
                {
                    if (serviceRow.Heading == "Import of Services")
                    {
                        // Only ProdType "Service" counts, which keeps these records out of the
                        // goods rows above. The match is exact, so "Services" or "service" would
                        // fall into neither.
                        serviceRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.IGST), 2);
                        serviceRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.CGST), 2);
                        serviceRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.SGST), 2);
                        serviceRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.Cess), 2);
                    }
                }
                //#endregion

                //#region ITC AvailableVI - Inward Supplies from URD(RCM)
                var iVI = from p in lstDefaultITCAvbl where p.iId == 6 select p;
                // Purchases from unregistered suppliers come from their own list,
                // lstAlmenoG2RCURD, not from the available list. Which side a record lands on is
                // decided by each record's iITCAvbl field.
                foreach (G2BITCData urdRow in iVI)
                {
                    // With no unregistered-supplier records, this row keeps its default Accts
                    // values.
                    if (lstAlmenoG2RCURD.Count > 0)
                    {
                        if (urdRow.Heading == "Inward Supplies from URD (RCM)")
                        {
                            // The condition iRevChrg <= 1 admits both 0 and 1, so the URD list is
                            // split only by iITCAvbl. A record with iITCAvbl 1 and IGST 18 counts
                            // here, while the same record with iITCAvbl 0 goes to the
                            // not-available URD row.
                            urdRow.AcctsIGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.IGST), 2);
                            urdRow.AcctsCGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.CGST), 2);
                            urdRow.AcctsSGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.SGST), 2);
                            urdRow.AcctsCess = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.Cess), 2);
                        }
                    }
                }
                //#endregion

                //#region  Others
                var iO = from p in lstDefaultITCAvbl where p.iId == 7 || ((p.iParentId == 7) && p.iId == 0) select p;
                // Section 7 collects debit notes and ISD debit notes.
                foreach (G2BITCData otherRow in iO)
                {
                    if (otherRow.Heading == "Others")
                    {
                        // The parent takes every DN-Purchase record except types 8 and 14,
                        // whatever its iRevChrg. For example, DN records of 100 (iRevChrg 0) and
                        // 40 (iRevChrg 1) give 140 here, split 100 and 40 between the two children
                        // below.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);

                        // "Others" rows take portal positions 18 to 24.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 18)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[18].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[18].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[18].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[18].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes")
                    {
                        // Debit notes with iRevChrg 0 only.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 19)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[19].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[19].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[19].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[19].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Amendment)")
                    {
                        // The debit-note amendment row takes portal index 20 only.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 20)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[20].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[20].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[20].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[20].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Reverse charge)")
                    {
                        // Debit notes with iRevChrg 1 only. A DN record with iRevChrg 2 would
                        // count only in the parent total.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 21)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[21].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[21].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[21].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[21].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Reverse charge) (Amendment)")
                    {
                        // Reverse-charge debit-note amendments take portal index 22.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 22)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[22].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[22].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[22].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[22].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "ISD - Debit notes")
                    {
                        // ISD debit notes have no accounting filter. Portal positions 23 and 24
                        // supply both of their figures.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 23)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[23].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[23].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[23].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[23].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "ISD - Debit notes (Amendment)")
                    {
                        // Index 24 is the last position read from the available portal list.
                        if (lstJsonITCAvbl != null && lstJsonITCAvbl.Count > 24)
                        {
                            otherRow.JSONIGST = lstJsonITCAvbl[24].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCAvbl[24].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCAvbl[24].JSONSGST;
                            otherRow.JSONCess = lstJsonITCAvbl[24].JSONCess;
                        }
                    }
                }
                //#endregion ITC AvailableVII - Others

                //#region ITC NotAvailableI-All other ITC
                var iD2 = from p in lstDefaultITCNotAvbl where p.iId == 1 || ((p.iParentId == 1) && p.iId == 0) select p;
                // The unavailable side uses the same filters as the available side but reads
                // lstAlmenoITCNotAvblData. Its portal rows share positions 0 to 12 with the
                // available layout.
                foreach (G2BITCData invGD in iD2)
                {
                    // The not-available parent row for section 1 mirrors the available parent row,
                    // reading the not-available records.
                    if (invGD.Heading == "All other ITC - Supplies from registered persons other than reverse charge")
                    {
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // Portal index 0 here is the first row whose bITCAvbl is false, counted
                        // separately from the available list.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 0)
                        {
                            invGD.JSONIGST = lstJsonITCNotAvbl[0].JSONIGST;
                            invGD.JSONCGST = lstJsonITCNotAvbl[0].JSONCGST;
                            invGD.JSONSGST = lstJsonITCNotAvbl[0].JSONSGST;
                            invGD.JSONCess = lstJsonITCNotAvbl[0].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Invoices")
                    {
                        // B2B invoices, not reverse charge, excluding types 8 and 14.
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 1)
                        {
                            invGD.JSONIGST = lstJsonITCNotAvbl[1].JSONIGST;
                            invGD.JSONCGST = lstJsonITCNotAvbl[1].JSONCGST;
                            invGD.JSONSGST = lstJsonITCNotAvbl[1].JSONSGST;
                            invGD.JSONCess = lstJsonITCNotAvbl[1].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Credit notes")
                    {
                        // Unlike its available counterpart, this credit-note filter also leaves
                        // out types 8 and 14. A type-8 CN-Purchase record therefore counts on the
                        // available side only.
                        invGD.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        invGD.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        invGD.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        invGD.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 2)
                        {
                            invGD.JSONIGST = lstJsonITCNotAvbl[2].JSONIGST;
                            invGD.JSONCGST = lstJsonITCNotAvbl[2].JSONCGST;
                            invGD.JSONSGST = lstJsonITCNotAvbl[2].JSONSGST;
                            invGD.JSONCess = lstJsonITCNotAvbl[2].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Invoices (Amendment)")
                    {
                        // Not-available amendments copy portal positions 3 and 4 only.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 3)
                        {
                            invGD.JSONIGST = lstJsonITCNotAvbl[3].JSONIGST;
                            invGD.JSONCGST = lstJsonITCNotAvbl[3].JSONCGST;
                            invGD.JSONSGST = lstJsonITCNotAvbl[3].JSONSGST;
                            invGD.JSONCess = lstJsonITCNotAvbl[3].JSONCess;
                        }
                    }
                    else if (invGD.Heading == "B2B - Credit notes (Amendment)")
                    {
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 4)
                        {
                            invGD.JSONIGST = lstJsonITCNotAvbl[4].JSONIGST;
                            invGD.JSONCGST = lstJsonITCNotAvbl[4].JSONCGST;
                            invGD.JSONSGST = lstJsonITCNotAvbl[4].JSONSGST;
                            invGD.JSONCess = lstJsonITCNotAvbl[4].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC NotAvailableII-ISD
                var iI2 = from p in lstDefaultITCNotAvbl where p.iId == 2 || ((p.iParentId == 2) && p.iId == 0) select p;
                // Not-available ISD rows are JSON only, at positions 5 to 7.
                foreach (G2BITCData isdRow in iI2)
                {
                    if (isdRow.Heading == "Inward Supplies from ISD")
                    {
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 5)
                        {
                            isdRow.JSONIGST = lstJsonITCNotAvbl[5].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCNotAvbl[5].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCNotAvbl[5].JSONSGST;
                            isdRow.JSONCess = lstJsonITCNotAvbl[5].JSONCess;
                        }
                    }
                    else if (isdRow.Heading == "ISD - Invoices")
                    {
                        // Not-available ISD invoices take portal index 6.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 6)
                        {
                            isdRow.JSONIGST = lstJsonITCNotAvbl[6].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCNotAvbl[6].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCNotAvbl[6].JSONSGST;
                            isdRow.JSONCess = lstJsonITCNotAvbl[6].JSONCess;
                        }
                    }
                    else if (isdRow.Heading == "ISD - Invoices (Amendment)")
                    {
                        // Not-available ISD invoice amendments take portal index 7.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 7)
                        {
                            isdRow.JSONIGST = lstJsonITCNotAvbl[7].JSONIGST;
                            isdRow.JSONCGST = lstJsonITCNotAvbl[7].JSONCGST;
                            isdRow.JSONSGST = lstJsonITCNotAvbl[7].JSONSGST;
                            isdRow.JSONCess = lstJsonITCNotAvbl[7].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC NotAvailableIII - Inward Supplies liable for reverse charge
                var iIII2 = from p in lstDefaultITCNotAvbl where p.iId == 3 || ((p.iParentId == 3) && p.iId == 0) select p;
                // The not-available reverse-charge section mirrors the available one, using portal
                // positions 8 to 12.
                foreach (G2BITCData rcRow in iIII2)
                {
                    if (rcRow.Heading == "Inward Supplies liable for reverse charge")
                    {
                        // This is the same iRevChrg == 1 filter as the available parent, applied
                        // to the not-available records.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase") && (x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14) && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 8)
                        {
                            rcRow.JSONIGST = lstJsonITCNotAvbl[8].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCNotAvbl[8].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCNotAvbl[8].JSONSGST;
                            rcRow.JSONCess = lstJsonITCNotAvbl[8].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Invoices")
                    {
                        // Reverse-charge B2B invoices, excluding types 8 and 14.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 9)
                        {
                            rcRow.JSONIGST = lstJsonITCNotAvbl[9].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCNotAvbl[9].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCNotAvbl[9].JSONSGST;
                            rcRow.JSONCess = lstJsonITCNotAvbl[9].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Credit notes")
                    {
                        // Reverse-charge credit notes, excluding types 8 and 14.
                        rcRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        rcRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        rcRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        rcRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 10)
                        {
                            rcRow.JSONIGST = lstJsonITCNotAvbl[10].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCNotAvbl[10].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCNotAvbl[10].JSONSGST;
                            rcRow.JSONCess = lstJsonITCNotAvbl[10].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Invoices (Amendment)")
                    {
                        // Reverse-charge invoice amendments take portal index 11 only.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 11)
                        {
                            rcRow.JSONIGST = lstJsonITCNotAvbl[11].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCNotAvbl[11].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCNotAvbl[11].JSONSGST;
                            rcRow.JSONCess = lstJsonITCNotAvbl[11].JSONCess;
                        }
                    }
                    else if (rcRow.Heading == "B2B - Credit notes (Amendment)")
                    {
                        // Index 12 is the last of the positions shared with the available layout.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 12)
                        {
                            rcRow.JSONIGST = lstJsonITCNotAvbl[12].JSONIGST;
                            rcRow.JSONCGST = lstJsonITCNotAvbl[12].JSONCGST;
                            rcRow.JSONSGST = lstJsonITCNotAvbl[12].JSONSGST;
                            rcRow.JSONCess = lstJsonITCNotAvbl[12].JSONCess;
                        }
                    }
                }
                //#endregion

                //#region ITC NotAvailableIV - Import of Goods
                var iIV2 = from p in lstDefaultITCNotAvbl where p.iId == 4 || ((p.iParentId == 4) && p.iId == 0) select p;
                // The not-available import rows get book totals only. No JSON is copied here, and
                // the amendment headings have no branch, so they keep their defaults.
                foreach (G2BITCData importRow in iIV2)
                {
                    if (importRow.Heading == "Import of Goods")
                    {
                        // Same parent filter as the available side: IMP or type 8/14, goods only.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdType == "Goods").Sum(x => x.Cess), 2);
                    }
                    else if (importRow.Heading == "IMPG - Import of goods from overseas")
                    {
                        // IMP goods with types 8 and 14 left out.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Goods" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);
                    }
                    else if (importRow.Heading == "IMPGSEZ - Inward supplies of goods received from SEZ")
                    {
                        // Goods from taxpayer types 8 and 14, any BusinessType.
                        importRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.IGST), 2);
                        importRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.CGST), 2);
                        importRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.SGST), 2);
                        importRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.Cess), 2);
                    }
                }
                //#endregion

                //#region ImportOfServices
                var iV2 = from p in lstDefaultITCNotAvbl where p.iId == 5 select p;
                // Not-available import of services, book side only.
                foreach (G2BITCData serviceRow in iV2)
                {
                    if (serviceRow.Heading == "Import of Services")
                    {
                        // Service imports whose records are flagged not available.
                        serviceRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.IGST), 2);
                        serviceRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.CGST), 2);
                        serviceRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.SGST), 2);
                        serviceRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.Cess), 2);
                    }
                }
                //#endregion

                //#region ITC NotAvailableVI - Inward Supplies from URD(RCM)
                var iVI2 = from p in lstDefaultITCNotAvbl where p.iId == 6 select p;
                // The not-available URD row is left at its defaults when the URD list is empty.
                foreach (G2BITCData urdRow in iVI2)
                {
                    if (lstAlmenoG2RCURD.Count > 0)
                    {
                        if (urdRow.Heading == "Inward Supplies from URD (RCM)")
                        {
                            // This is the other half of the URD split: only records with iITCAvbl
                            // 0. A record with iITCAvbl 2 would appear on neither side.
                            urdRow.AcctsIGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.IGST), 2);
                            urdRow.AcctsCGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.CGST), 2);
                            urdRow.AcctsSGST = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.SGST), 2);
                            urdRow.AcctsCess = Math.Round(lstAlmenoG2RCURD.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.Cess), 2);
                        }
                    }
                }
                //#endregion

                //#region ITC NotAvailableVII - Others
                var iO2 = from p in lstDefaultITCNotAvbl where p.iId == 7 || ((p.iParentId == 7) && p.iId == 0) select p;
                // Not-available "Others" starts at portal index 13, because no import positions
                // are used on this side.
                foreach (G2BITCData otherRow in iO2)
                {
                    if (otherRow.Heading == "Others")
                    {
                        // DN-Purchase parent: any iRevChrg, excluding types 8 and 14.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);

                        // Not-available "Others" rows take portal positions 13 to 19.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 13)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[13].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[13].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[13].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[13].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes")
                    {
                        // Debit notes with iRevChrg 0 only.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 14)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[14].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[14].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[14].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[14].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Amendment)")
                    {
                        // The debit-note amendment row takes portal index 15 only.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 15)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[15].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[15].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[15].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[15].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Reverse charge)")
                    {
                        // Debit notes with iRevChrg 1 only.
                        otherRow.AcctsIGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);
                        otherRow.AcctsCGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);
                        otherRow.AcctsSGST = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);
                        otherRow.AcctsCess = Math.Round(lstAlmenoITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 16)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[16].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[16].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[16].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[16].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "B2B - Debit notes (Reverse charge) (Amendment)")
                    {
                        // Reverse-charge debit-note amendments take portal index 17.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 17)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[17].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[17].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[17].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[17].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "ISD - Debit notes")
                    {
                        // The not-available ISD debit-note rows take portal positions 18 and 19,
                        // JSON only.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 18)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[18].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[18].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[18].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[18].JSONCess;
                        }
                    }
                    else if (otherRow.Heading == "ISD - Debit notes (Amendment)")
                    {
                        // Index 19 is the last position read from the not-available portal list.
                        if (lstJsonITCNotAvbl != null && lstJsonITCNotAvbl.Count > 19)
                        {
                            otherRow.JSONIGST = lstJsonITCNotAvbl[19].JSONIGST;
                            otherRow.JSONCGST = lstJsonITCNotAvbl[19].JSONCGST;
                            otherRow.JSONSGST = lstJsonITCNotAvbl[19].JSONSGST;
                            otherRow.JSONCess = lstJsonITCNotAvbl[19].JSONCess;
                        }
                    }
                }
                //#endregion ITC NotAvailableVII - Others

                if (i == 0)
                {
                    // The lists are stored, not copied, so _G2BITC holds the same row objects
                    // changed above. Because each pass gets new defaults, this pass's lists are
                    // not touched again.
                    _G2BITC.G2BITCAvailable = lstDefaultITCAvbl;
                    _G2BITC.G2BITCNotAvailable = lstDefaultITCNotAvbl;
                }
                else if (i == 1)
                {
                    // First month of a quarter. This assignment is reached only when the option is
                    // "Quarterly".
                    _G2BITC.G2BM1ITCAvailable = lstDefaultITCAvbl;
                    _G2BITC.G2BM1ITCNotAvailable = lstDefaultITCNotAvbl;
                }
                else if (i == 2)
                {
                    // Second month of a quarter.
                    _G2BITC.G2BM2ITCAvailable = lstDefaultITCAvbl;
                    _G2BITC.G2BM2ITCNotAvailable = lstDefaultITCNotAvbl;
                }
                else if (i == 3)
                {
                    // Third month of a quarter. The caller sees every assignment because _G2BITC
                    // is passed by ref.
                    _G2BITC.G2BM3ITCAvailable = lstDefaultITCAvbl;
                    _G2BITC.G2BM3ITCNotAvailable = lstDefaultITCNotAvbl;
                }
            }
        }
    }
}

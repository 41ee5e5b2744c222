/*
 * Builds the input tax credit summary tables held in a G2BITC object. For each heading it sets
 * IGST, CGST, SGST and Cess totals summed from GSTR2Report rows (the Accts fields) next to the
 * totals read from a GSTR2B_Data document (the JSON fields). One pass covers the whole period.
 * When the date option is "Quarterly", three more passes cover the months M1 to M3, and each pass
 * starts from rows returned by GetITCSummaryDefaultValues, split by bITCAvbl into an available
 * list and a not-available list. In each pass the code picks that period's JSON section and report
 * rows, then walks seven heading groups keyed by iId and iParentId, matching rows by exact Heading
 * text. The filled lists are stored on _G2BITC under the property for that pass, so the
 * whole-period lists are set on every call and the month lists only in quarterly mode.
 */
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR2B;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        #region Sub-Methods

        /// <summary>
        /// Fills the ITC lists on _G2BITC. sDateOption sets the number of passes, lstReturnPeriod
        /// gives the three month keys matched against GSTR2Report.MonthYear, _G2BJsonData gives the
        /// JSON figures, and the three report lists give the book figures. The report lists may be
        /// null or empty; then every book total that reads them is set to 0, except the URD row,
        /// which is left as the defaults gave it. Only properties of _G2BITC are assigned, so the
        /// object passed in must exist.
        /// </summary>
        private void GetITCSummary(string sDateOption, List<string> lstReturnPeriod, GSTR2B_Data _G2BJsonData, List<GSTR2Report> lstTotalFocusG2RCURD,
            List<GSTR2Report> lstTotalFocusITCAvblData, List<GSTR2Report> lstTotalFocusITCNotAvblData, ref G2BITC _G2BITC)
        {
            // Pass count: 1 means only the whole period; quarterly mode raises it to 4, with index
            // 0 for the whole period and 1 to 3 for the months.
            int iCounter = 1;
            // The month keys stay empty unless quarterly mode receives exactly three periods. An
            // empty key gives that month's pass empty report lists, so its book totals come out 0
            // while its JSON figures are still read.
            string sM1MonthYear = string.Empty;
            string sM2MonthYear = string.Empty;
            string sM3MonthYear = string.Empty;

            // This is an exact, case-sensitive string comparison. Any other value, null included,
            // gives a single whole-period pass, and lstReturnPeriod is then never read.
            if (sDateOption == "Quarterly")
            {
                iCounter = 4;

                // Periods are taken by position: element 0 becomes M1, 1 becomes M2 and 2 becomes
                // M3. Pass 1 pairs data.m1Sum with lstReturnPeriod[0], so the caller's list order
                // decides which JSON month each key is compared with. A list of two or four
                // periods sets no key at all, and all three month passes get book totals of 0.
                if (lstReturnPeriod.Count == 3)
                {
                    sM1MonthYear = lstReturnPeriod[0];
                    sM2MonthYear = lstReturnPeriod[1];
                    sM3MonthYear = lstReturnPeriod[2];
                }
            }

            // Every JSON object and report list used by a pass is created inside the loop, so no
            // figures carry over from one period to the next.
            for (int i = 0; i < iCounter; i++)
            {
                // These empty objects are kept when the document has no section for this period,
                // so the JSON copies below read from an existing object rather than from null.
                Itcavl Available = new Itcavl();

                Itcunavl NonAvailable = new Itcunavl();

                // The per-pass book lists start empty. A pass whose source list is null or empty,
                // or whose month key is blank, therefore sums to 0 instead of reusing another
                // pass's rows.
                List<GSTR2Report> g2rITCAvblData = new List<GSTR2Report>();

                List<GSTR2Report> g2rITCNotAvblData = new List<GSTR2Report>();

                // This list feeds only the URD group, and that group is filled only when the list
                // ends up non-empty.
                List<GSTR2Report> g2rCURDData = new List<GSTR2Report>();

                // Default rows are requested again on every pass, and each pass's filled lists are
                // stored under a different _G2BITC property at the end of the loop.
                var _G2BITCAvailable = GetITCSummaryDefaultValues();

                // bITCAvbl splits the defaults into two tables. The true rows are filled from
                // g2rITCAvblData and the itcavl node, the false rows from g2rITCNotAvblData and
                // the itcunavl node.
                var lstAvailable = _G2BITCAvailable.Where(x => x.bITCAvbl == true).ToList();

                var lstNotAvailable = _G2BITCAvailable.Where(x => x.bITCAvbl == false).ToList();

                #region Sum JSON and Focus

                // Pass 0 covers the whole period: JSON from data.itcsumm and the report lists with
                // no month filter.
                if (i == 0)//Full Date
                {
                    // Each null level, from _G2BJsonData down to itcavl or itcunavl, leaves the
                    // default object from the top of the loop in place. A missing document still
                    // yields rows with book totals, with the JSON side read from empty objects.
                    if (_G2BJsonData != null)
                    {
                        if (_G2BJsonData.data != null)
                        {
                            if (_G2BJsonData.data.itcsumm != null)
                            {
                                if (_G2BJsonData.data.itcsumm.itcavl != null)
                                {
                                    Available = _G2BJsonData.data.itcsumm.itcavl;
                                }

                                if (_G2BJsonData.data.itcsumm.itcunavl != null)
                                {
                                    NonAvailable = _G2BJsonData.data.itcsumm.itcunavl;
                                }
                            }
                        }
                    }

                    // The caller's list is used as it is, with no MonthYear filter. In quarterly
                    // mode the whole-period totals therefore cover the rows of all three months
                    // together.
                    if (lstTotalFocusITCAvblData != null && lstTotalFocusITCAvblData.Count > 0)
                    {
                        g2rITCAvblData = lstTotalFocusITCAvblData;
                    }

                    if (lstTotalFocusITCNotAvblData != null && lstTotalFocusITCNotAvblData.Count > 0)
                    {
                        g2rITCNotAvblData = lstTotalFocusITCNotAvblData;
                    }

                    if (lstTotalFocusG2RCURD != null && lstTotalFocusG2RCURD.Count > 0)
                    {
                        g2rCURDData = lstTotalFocusG2RCURD;
                    }
                }
                else if (i == 1)//M1 Date
                {
                    // Pass 1 (M1) takes its JSON figures from data.m1Sum.itcsumm and its book rows
                    // from those matching the first period key.
                    if (_G2BJsonData != null)
                    {
                        if (_G2BJsonData.data != null)
                        {
                            if (_G2BJsonData.data.m1Sum != null)
                            {
                                if (_G2BJsonData.data.m1Sum.itcsumm.itcavl != null)
                                {
                                    Available = _G2BJsonData.data.m1Sum.itcsumm.itcavl;
                                }

                                if (_G2BJsonData.data.m1Sum.itcsumm.itcunavl != null)
                                {
                                    NonAvailable = _G2BJsonData.data.m1Sum.itcsumm.itcunavl;
                                }
                            }
                        }
                    }

                    // MonthYear is compared with string ==, so a row must match the key exactly,
                    // including case and spacing. A row whose key matches no period still counts
                    // in pass 0 but in no month.
                    if (!string.IsNullOrWhiteSpace(sM1MonthYear))
                    {
                        if (lstTotalFocusITCAvblData != null && lstTotalFocusITCAvblData.Count > 0)
                        {
                            // Where plus ToList builds a new filtered list, so month sums never
                            // include other months' rows. For example, with keys A, B, C and rows
                            // tagged A, A, C, pass 1 sums two rows, pass 2 none (totals 0) and
                            // pass 3 one.
                            g2rITCAvblData = lstTotalFocusITCAvblData.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }

                        if (lstTotalFocusITCNotAvblData != null && lstTotalFocusITCNotAvblData.Count > 0)
                        {
                            g2rITCNotAvblData = lstTotalFocusITCNotAvblData.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }

                        if (lstTotalFocusG2RCURD != null && lstTotalFocusG2RCURD.Count > 0)
                        {
                            g2rCURDData = lstTotalFocusG2RCURD.Where(x => x.MonthYear == sM1MonthYear).ToList();
                        }
                    }
                    else
                    {
                        // With a blank key, all three book lists are empty for this month, so
                        // every book total read from them becomes 0. The m1Sum JSON figures read
                        // above are still used.
                        g2rITCAvblData = new List<GSTR2Report>();

                        g2rITCNotAvblData = new List<GSTR2Report>();

                        g2rCURDData = new List<GSTR2Report>();
                    }
                }
                else if (i == 2)//M2 Date
                {
                    // Pass 2 (M2) follows pass 1 step for step, using data.m2Sum and
                    // lstReturnPeriod[1].
                    if (_G2BJsonData != null)
                    {
                        if (_G2BJsonData.data != null)
                        {
                            if (_G2BJsonData.data.m2Sum != null)
                            {
                                if (_G2BJsonData.data.m2Sum.itcsumm.itcavl != null)
                                {
                                    Available = _G2BJsonData.data.m2Sum.itcsumm.itcavl;
                                }

                                if (_G2BJsonData.data.m2Sum.itcsumm.itcunavl != null)
                                {
                                    NonAvailable = _G2BJsonData.data.m2Sum.itcsumm.itcunavl;
                                }
                            }
                        }
                    }

                    // The second period key must match MonthYear exactly; otherwise the else
                    // branch empties the book lists for M2.
                    if (!string.IsNullOrWhiteSpace(sM2MonthYear))
                    {
                        if (lstTotalFocusITCAvblData != null && lstTotalFocusITCAvblData.Count > 0)
                        {
                            g2rITCAvblData = lstTotalFocusITCAvblData.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }

                        if (lstTotalFocusITCNotAvblData != null && lstTotalFocusITCNotAvblData.Count > 0)
                        {
                            g2rITCNotAvblData = lstTotalFocusITCNotAvblData.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }

                        if (lstTotalFocusG2RCURD != null && lstTotalFocusG2RCURD.Count > 0)
                        {
                            g2rCURDData = lstTotalFocusG2RCURD.Where(x => x.MonthYear == sM2MonthYear).ToList();
                        }
                    }
                    else
                    {
                        // As in pass 1, a blank M2 key gives empty lists: book totals are 0 and
                        // the JSON totals come from m2Sum.
                        g2rITCAvblData = new List<GSTR2Report>();

                        g2rITCNotAvblData = new List<GSTR2Report>();

                        g2rCURDData = new List<GSTR2Report>();
                    }
                }
                else if (i == 3)//M3 Date
                {
                    // Pass 3 (M3) uses data.m3Sum and lstReturnPeriod[2] in the same way.
                    if (_G2BJsonData != null)
                    {
                        if (_G2BJsonData.data != null)
                        {
                            if (_G2BJsonData.data.m3Sum != null)
                            {
                                if (_G2BJsonData.data.m3Sum.itcsumm.itcavl != null)
                                {
                                    Available = _G2BJsonData.data.m3Sum.itcsumm.itcavl;
                                }

                                if (_G2BJsonData.data.m3Sum.itcsumm.itcunavl != null)
                                {
                                    NonAvailable = _G2BJsonData.data.m3Sum.itcsumm.itcunavl;
                                }
                            }
                        }
                    }

                    // Only the third period key is compared here; rows for M1 or M2 are dropped
                    // from this pass.
                    if (!string.IsNullOrWhiteSpace(sM3MonthYear))
                    {
                        if (lstTotalFocusITCAvblData != null && lstTotalFocusITCAvblData.Count > 0)
                        {
                            g2rITCAvblData = lstTotalFocusITCAvblData.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }

                        if (lstTotalFocusITCNotAvblData != null && lstTotalFocusITCNotAvblData.Count > 0)
                        {
                            g2rITCNotAvblData = lstTotalFocusITCNotAvblData.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }

                        if (lstTotalFocusG2RCURD != null && lstTotalFocusG2RCURD.Count > 0)
                        {
                            g2rCURDData = lstTotalFocusG2RCURD.Where(x => x.MonthYear == sM3MonthYear).ToList();
                        }
                    }
                    else
                    {
                        // A blank M3 key clears the book lists, so pass 3 reports only its JSON
                        // figures.
                        g2rITCAvblData = new List<GSTR2Report>();

                        g2rITCNotAvblData = new List<GSTR2Report>();

                        g2rCURDData = new List<GSTR2Report>();
                    }
                }

                //ITC Available - Nonrevsup

                if (Available.nonrevsup == null)
                {
                    // This makes sure nonrevsup exists, so the child branches below can read
                    // nonrevsup.b2b, cdnr, b2ba and cdnra without first checking nonrevsup.
                    Available.nonrevsup = new Nonrevsup();
                }

                // Group 1 is the heading row with iId 1 plus its child rows, which carry iParentId
                // 1 and iId 0. A child row with a nonzero iId would not be picked up by this
                // filter.
                var W1 = lstAvailable.Where(x => x.iId == 1 || (x.iParentId == 1 && x.iId == 0));

                foreach (var X1 in W1)
                {
                    // Headings are matched by exact text, so a default row whose Heading differs
                    // by even one character keeps its default values. The group heading counts B2B
                    // and CN-Purchase rows with iRevChrg 0, outside taxpayer types 8 and 14. For
                    // example, a B2B row with IGST 1000 and a CN-Purchase row with IGST 200 give
                    // 1200, while a Goods row of type 8 goes to the import group instead.
                    if (X1.Heading == "All other ITC - Supplies from registered persons other than reverse charge")
                    {
                        // Math.Round with two digits uses the default midpoint rule, rounding to
                        // even: 0.125 becomes 0.12 and 0.375 becomes 0.38. The same filter is
                        // evaluated separately for each of the four taxes, each time as a new pass
                        // over the list.
                        X1.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X1.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X1.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X1.AcctsCess = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // The JSON side of the headline takes the totals stored on the nonrevsup
                        // node itself, not a sum of its children.
                        if (Available.nonrevsup != null)
                        {
                            X1.JSONIGST = Available.nonrevsup.igst;
                            X1.JSONCGST = Available.nonrevsup.cgst;
                            X1.JSONSGST = Available.nonrevsup.sgst;
                            X1.JSONCess = Available.nonrevsup.cess;
                        }
                    }
                    else if (X1.Heading == "B2B - Invoices")
                    {
                        // B2B only, with the same taxpayer-type and iRevChrg 0 rules as the group
                        // heading, so this is the invoice part of the headline book total.
                        X1.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X1.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X1.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X1.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // When the document has no b2b node, JSON fields keep what
                        // GetITCSummaryDefaultValues gave them.
                        if (Available.nonrevsup.b2b != null)
                        {
                            X1.JSONIGST = Available.nonrevsup.b2b.igst;
                            X1.JSONCGST = Available.nonrevsup.b2b.cgst;
                            X1.JSONSGST = Available.nonrevsup.b2b.sgst;
                            X1.JSONCess = Available.nonrevsup.b2b.cess;
                        }
                    }
                    else if (X1.Heading == "B2B - Credit notes")
                    {
                        // The credit-note part sums CN-Purchase rows with iRevChrg 0, whatever
                        // their TypeofTaxpayers.
                        X1.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X1.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X1.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X1.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        // The cdnr node holds the JSON credit-note totals compared against the sum
                        // above.
                        if (Available.nonrevsup.cdnr != null)
                        {
                            X1.JSONIGST = Available.nonrevsup.cdnr.igst;
                            X1.JSONCGST = Available.nonrevsup.cdnr.cgst;
                            X1.JSONSGST = Available.nonrevsup.cdnr.sgst;
                            X1.JSONCess = Available.nonrevsup.cdnr.cess;
                        }
                    }
                    else if (X1.Heading == "B2B - Invoices (Amendment)")
                    {
                        // Amendment rows get only JSON figures; their book fields are not set in
                        // this method.
                        if (Available.nonrevsup.b2ba != null)
                        {
                            X1.JSONIGST = Available.nonrevsup.b2ba.igst;
                            X1.JSONCGST = Available.nonrevsup.b2ba.cgst;
                            X1.JSONSGST = Available.nonrevsup.b2ba.sgst;
                            X1.JSONCess = Available.nonrevsup.b2ba.cess;
                        }
                    }
                    else if (X1.Heading == "B2B - Credit notes (Amendment)")
                    {
                        // The credit-note amendment row follows the same JSON-only pattern as the
                        // invoice amendment row above.
                        if (Available.nonrevsup.cdnra != null)
                        {
                            X1.JSONIGST = Available.nonrevsup.cdnra.igst;
                            X1.JSONCGST = Available.nonrevsup.cdnra.cgst;
                            X1.JSONSGST = Available.nonrevsup.cdnra.sgst;
                            X1.JSONCess = Available.nonrevsup.cdnra.cess;
                        }
                    }
                }

                //ITC Available -Isdsup

                if (Available.isdsup == null)
                {
                    // The guard lets the ISD branches read isdsup.isd and isda directly.
                    Available.isdsup = new Isdsup();
                }

                // The ISD group is matched the same way as group 1, by iId 2 or by iParentId 2
                // with iId 0.
                var W2 = lstAvailable.Where(x => x.iId == 2 || (x.iParentId == 2 && x.iId == 0));

                foreach (var X2 in W2)
                {
                    // No report rows are summed for ISD, so all three ISD rows carry JSON figures
                    // only.
                    if (X2.Heading == "Inward Supplies from ISD")
                    {
                        if (Available.isdsup != null)
                        {
                            X2.JSONIGST = Available.isdsup.igst;
                            X2.JSONCGST = Available.isdsup.cgst;
                            X2.JSONSGST = Available.isdsup.sgst;
                            X2.JSONCess = Available.isdsup.cess;
                        }
                    }
                    else if (X2.Heading == "ISD - Invoices")
                    {
                        // The ISD invoice row is copied from isdsup.isd when that node is present.
                        if (Available.isdsup.isd != null)
                        {
                            X2.JSONIGST = Available.isdsup.isd.igst;
                            X2.JSONCGST = Available.isdsup.isd.cgst;
                            X2.JSONSGST = Available.isdsup.isd.sgst;
                            X2.JSONCess = Available.isdsup.isd.cess;
                        }
                    }
                    else if (X2.Heading == "ISD - Invoices (Amendment)")
                    {
                        if (Available.isdsup.isda != null)
                        {
                            X2.JSONIGST = Available.isdsup.isda.igst;
                            X2.JSONCGST = Available.isdsup.isda.cgst;
                            X2.JSONSGST = Available.isdsup.isda.sgst;
                            X2.JSONCess = Available.isdsup.isda.cess;
                        }
                    }
                }

                //ITC Available -Revsup

                if (Available.revsup == null)
                {
                    // The guard lets the reverse-charge branches read revsup's child nodes without
                    // a separate null check.
                    Available.revsup = new Revsup();
                }

                // Group 3 collects the reverse-charge heading row and its iParentId 3 children.
                var W3 = lstAvailable.Where(x => x.iId == 3 || (x.iParentId == 3 && x.iId == 0));

                foreach (var X3 in W3)
                {
                    // This total has the same filter as the group 1 heading but with iRevChrg 1.
                    // Rows with any other iRevChrg value, for example 2, fall into neither
                    // heading.
                    if (X3.Heading == "Inward Supplies liable for reverse charge")
                    {
                        X3.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X3.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X3.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X3.AcctsCess = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (Available.revsup != null)
                        {
                            X3.JSONIGST = Available.revsup.igst;
                            X3.JSONCGST = Available.revsup.cgst;
                            X3.JSONSGST = Available.revsup.sgst;
                            X3.JSONCess = Available.revsup.cess;
                        }
                    }
                    else if (X3.Heading == "B2B - Invoices")
                    {
                        // The three filters in this group differ only in BusinessType. Before
                        // rounding, this B2B total plus the credit-note total below equals the
                        // heading total. After each is rounded on its own, they can differ in the
                        // second decimal.
                        X3.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X3.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X3.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X3.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (Available.revsup.b2b != null)
                        {
                            X3.JSONIGST = Available.revsup.b2b.igst;
                            X3.JSONCGST = Available.revsup.b2b.cgst;
                            X3.JSONSGST = Available.revsup.b2b.sgst;
                            X3.JSONCess = Available.revsup.b2b.cess;
                        }
                    }
                    else if (X3.Heading == "B2B - Credit notes")
                    {
                        // Credit notes under reverse charge exclude taxpayer types 8 and 14, in
                        // the same way as the heading and B2B rows of this group.
                        X3.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                       && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X3.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X3.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X3.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (Available.revsup.cdnr != null)
                        {
                            X3.JSONIGST = Available.revsup.cdnr.igst;
                            X3.JSONCGST = Available.revsup.cdnr.cgst;
                            X3.JSONSGST = Available.revsup.cdnr.sgst;
                            X3.JSONCess = Available.revsup.cdnr.cess;
                        }
                    }
                    else if (X3.Heading == "B2B - Invoices (Amendment)")
                    {
                        // The reverse-charge amendment rows take JSON values from b2ba and cdnra
                        // only.
                        if (Available.revsup.b2ba != null)
                        {
                            X3.JSONIGST = Available.revsup.b2ba.igst;
                            X3.JSONCGST = Available.revsup.b2ba.cgst;
                            X3.JSONSGST = Available.revsup.b2ba.sgst;
                            X3.JSONCess = Available.revsup.b2ba.cess;
                        }
                    }
                    else if (X3.Heading == "B2B - Credit notes (Amendment)")
                    {
                        if (Available.revsup.cdnra != null)
                        {
                            X3.JSONIGST = Available.revsup.cdnra.igst;
                            X3.JSONCGST = Available.revsup.cdnra.cgst;
                            X3.JSONSGST = Available.revsup.cdnra.sgst;
                            X3.JSONCess = Available.revsup.cdnra.cess;
                        }
                    }
                }

                //ITC Available -Imports

                if (Available.imports == null)
                {
                    // The guard lets the four import branches read impg, impgsez, impga and
                    // impgasez without a further null check.
                    Available.imports = new Imports();
                }

                // Group 4 covers the import heading row and its iParentId 4 children.
                var W4 = lstAvailable.Where(x => x.iId == 4 || (x.iParentId == 4 && x.iId == 0));

                foreach (var X4 in W4)
                {
                    // The import heading counts Goods rows that are either IMP or of taxpayer type
                    // 8 or 14. Each such row falls into exactly one child below: type 8 or 14 goes
                    // to IMPGSEZ and the other IMP rows go to IMPG. For example, an IMP Goods row
                    // of another type with IGST 500 and a B2B Goods row of type 14 with IGST 300
                    // give 800 here, 500 for IMPG and 300 for IMPGSEZ.
                    if (X4.Heading == "Import of Goods")
                    {
                        X4.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.IGST), 2);

                        X4.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.CGST), 2);

                        X4.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.SGST), 2);

                        X4.AcctsCess = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.Cess), 2);

                        if (Available.imports != null)
                        {
                            X4.JSONIGST = Available.imports.igst;
                            X4.JSONCGST = Available.imports.cgst;
                            X4.JSONSGST = Available.imports.sgst;
                            X4.JSONCess = Available.imports.cess;
                        }
                    }
                    else if (X4.Heading == "IMPG - Import of goods from overseas")
                    {
                        // IMPG takes IMP Goods rows, leaving taxpayer types 8 and 14 to the
                        // IMPGSEZ row.
                        X4.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.IGST), 2);

                        X4.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.CGST), 2);

                        X4.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.SGST), 2);

                        X4.AcctsCess = Math.Round(g2rITCAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.Cess), 2);

                        if (Available.imports.impg != null)
                        {
                            X4.JSONIGST = Available.imports.impg.igst;
                            X4.JSONCGST = Available.imports.impg.cgst;
                            X4.JSONSGST = Available.imports.impg.sgst;
                            X4.JSONCess = Available.imports.impg.cess;
                        }
                    }
                    else if (X4.Heading == "IMPGSEZ - Inward supplies of goods received from SEZ")
                    {
                        // Here taxpayer type alone decides, whatever the BusinessType. A B2B or
                        // CN-Purchase Goods row of type 8 or 14 is counted here, while groups 1
                        // and 3 leave it out.
                        X4.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.IGST), 2);

                        X4.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.CGST), 2);

                        X4.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.SGST), 2);

                        X4.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.Cess), 2);

                        if (Available.imports.impgsez != null)
                        {
                            X4.JSONIGST = Available.imports.impgsez.igst;
                            X4.JSONCGST = Available.imports.impgsez.cgst;
                            X4.JSONSGST = Available.imports.impgsez.sgst;
                            X4.JSONCess = Available.imports.impgsez.cess;
                        }
                    }
                    else if (X4.Heading == "IMPG (Amendment)")
                    {
                        // The import amendment rows carry JSON figures only.
                        if (Available.imports.impga != null)
                        {
                            X4.JSONIGST = Available.imports.impga.igst;
                            X4.JSONCGST = Available.imports.impga.cgst;
                            X4.JSONSGST = Available.imports.impga.sgst;
                            X4.JSONCess = Available.imports.impga.cess;
                        }
                    }
                    else if (X4.Heading == "IMPGSEZ (Amendment)")
                    {
                        if (Available.imports.impgasez != null)
                        {
                            X4.JSONIGST = Available.imports.impgasez.igst;
                            X4.JSONCGST = Available.imports.impgasez.cgst;
                            X4.JSONSGST = Available.imports.impgasez.sgst;
                            X4.JSONCess = Available.imports.impgasez.cess;
                        }
                    }
                }

                //ITC Available -Import of Services

                var W5 = lstAvailable.Where(x => x.iId == 5);

                // Group 5 is selected by iId alone, so it has no child rows. Only book totals are
                // filled, from IMP rows whose ProdType is exactly "Service"; its JSON fields are
                // not set in this method.
                foreach (var X5 in W5)
                {
                    if (X5.Heading == "Import of Services")
                    {
                        // This filter does not exclude taxpayer types 8 and 14, unlike the goods
                        // import rows.
                        X5.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.IGST), 2);

                        X5.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.CGST), 2);

                        X5.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.SGST), 2);

                        X5.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.Cess), 2);
                    }
                }

                //ITC Available -Inward Supplies from URD (RCM)

                var W6 = lstAvailable.Where(x => x.iId == 6);

                // Group 6 reads the separate CURD list rather than the ITC lists. It splits those
                // rows by each row's own iITCAvbl flag: 1 feeds this table and 0 feeds the
                // not-available one.
                foreach (var X6 in W6)
                {
                    // When this pass's CURD list is empty, the row is skipped and keeps its
                    // default book values instead of being set to 0.
                    if (g2rCURDData.Count > 0)
                    {
                        if (X6.Heading == "Inward Supplies from URD (RCM)")
                        {
                            // iRevChrg <= 1 admits 0, 1 and any negative value. Rows with iITCAvbl
                            // other than 0 or 1 appear in neither table. For example, rows (IGST
                            // 50, iITCAvbl 1) and (IGST 20, iITCAvbl 0) give 50 here and 20 on the
                            // not-available side.
                            X6.AcctsIGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.IGST), 2);

                            X6.AcctsCGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.CGST), 2);

                            X6.AcctsSGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.SGST), 2);

                            X6.AcctsCess = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 1).Sum(x => x.Cess), 2);
                        }
                    }
                }

                //ITC Available -Others

                if (Available.othersup == null)
                {
                    // The guard lets the seven debit-note and ISD branches of group 7 read
                    // othersup's child nodes directly.
                    Available.othersup = new Othersup();
                }

                // Group 7 is the "Others" heading row and its iParentId 7 children.
                var W7 = lstAvailable.Where(x => x.iId == 7 || (x.iParentId == 7 && x.iId == 0));

                foreach (var X7 in W7)
                {
                    // The heading counts every DN-Purchase row outside types 8 and 14, whatever
                    // its iRevChrg. The two B2B debit-note children split it by iRevChrg 0 and 1,
                    // so they add up to it only when no other value occurs. For example, DN rows
                    // of 40 (iRevChrg 0), 10 (1) and 5 (2) give 55 here, against 40 and 10.
                    if (X7.Heading == "Others")
                    {
                        X7.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);

                        X7.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);

                        X7.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);

                        X7.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);

                        if (Available.othersup != null)
                        {
                            X7.JSONIGST = Available.othersup.igst;
                            X7.JSONCGST = Available.othersup.cgst;
                            X7.JSONSGST = Available.othersup.sgst;
                            X7.JSONCess = Available.othersup.cess;
                        }
                    }
                    else if (X7.Heading == "B2B - Debit notes")
                    {
                        // Debit notes without reverse charge are compared against the
                        // othersup.cdnr JSON node.
                        X7.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X7.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X7.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X7.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (Available.othersup.cdnr != null)
                        {
                            X7.JSONIGST = Available.othersup.cdnr.igst;
                            X7.JSONCGST = Available.othersup.cdnr.cgst;
                            X7.JSONSGST = Available.othersup.cdnr.sgst;
                            X7.JSONCess = Available.othersup.cdnr.cess;
                        }
                    }
                    else if (X7.Heading == "B2B - Debit notes (Reverse charge)")
                    {
                        // Debit notes with iRevChrg 1 are compared against othersup.cdnrrev.
                        X7.AcctsIGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X7.AcctsCGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X7.AcctsSGST = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X7.AcctsCess = Math.Round(g2rITCAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (Available.othersup.cdnrrev != null)
                        {
                            X7.JSONIGST = Available.othersup.cdnrrev.igst;
                            X7.JSONCGST = Available.othersup.cdnrrev.cgst;
                            X7.JSONSGST = Available.othersup.cdnrrev.sgst;
                            X7.JSONCess = Available.othersup.cdnrrev.cess;
                        }
                    }
                    else if (X7.Heading == "B2B - Debit notes (Amendment)")
                    {
                        // The debit-note amendment rows and the ISD debit-note rows below have no
                        // book totals in this method.
                        if (Available.othersup.cdnra != null)
                        {
                            X7.JSONIGST = Available.othersup.cdnra.igst;
                            X7.JSONCGST = Available.othersup.cdnra.cgst;
                            X7.JSONSGST = Available.othersup.cdnra.sgst;
                            X7.JSONCess = Available.othersup.cdnra.cess;
                        }
                    }
                    else if (X7.Heading == "B2B - Debit notes (Reverse charge) (Amendment)")
                    {
                        if (Available.othersup.cdnrarev != null)
                        {
                            X7.JSONIGST = Available.othersup.cdnrarev.igst;
                            X7.JSONCGST = Available.othersup.cdnrarev.cgst;
                            X7.JSONSGST = Available.othersup.cdnrarev.sgst;
                            X7.JSONCess = Available.othersup.cdnrarev.cess;
                        }
                    }
                    else if (X7.Heading == "ISD - Debit notes")
                    {
                        // ISD debit notes take JSON figures from othersup.isd when that node is
                        // present.
                        if (Available.othersup.isd != null)
                        {
                            X7.JSONIGST = Available.othersup.isd.igst;
                            X7.JSONCGST = Available.othersup.isd.cgst;
                            X7.JSONSGST = Available.othersup.isd.sgst;
                            X7.JSONCess = Available.othersup.isd.cess;
                        }
                    }
                    else if (X7.Heading == "ISD - Debit notes (Amendment)")
                    {
                        if (Available.othersup.isda != null)
                        {
                            X7.JSONIGST = Available.othersup.isda.igst;
                            X7.JSONCGST = Available.othersup.isda.cgst;
                            X7.JSONSGST = Available.othersup.isda.sgst;
                            X7.JSONCess = Available.othersup.isda.cess;
                        }
                    }
                }


                //ITC Non Available - Nonrevsup

                if (NonAvailable.nonrevsup == null)
                {
                    // The not-available table repeats the seven groups of the available table
                    // against g2rITCNotAvblData and the itcunavl node. This guard plays the same
                    // role for NonAvailable.nonrevsup.
                    NonAvailable.nonrevsup = new Nonrevsup();
                }

                // Rows come from lstNotAvailable, so these writes never touch the available
                // table's rows.
                var W11 = lstNotAvailable.Where(x => x.iId == 1 || (x.iParentId == 1 && x.iId == 0));

                foreach (var X11 in W11)
                {
                    // The headline filter is the same as on the available side: B2B or
                    // CN-Purchase, iRevChrg 0, taxpayer types 8 and 14 excluded.
                    if (X11.Heading == "All other ITC - Supplies from registered persons other than reverse charge")
                    {
                        X11.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X11.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X11.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X11.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (NonAvailable.nonrevsup != null)
                        {
                            X11.JSONIGST = NonAvailable.nonrevsup.igst;
                            X11.JSONCGST = NonAvailable.nonrevsup.cgst;
                            X11.JSONSGST = NonAvailable.nonrevsup.sgst;
                            X11.JSONCess = NonAvailable.nonrevsup.cess;
                        }
                    }
                    else if (X11.Heading == "B2B - Invoices")
                    {
                        // This is the B2B invoice part of the not-available headline, with the
                        // same rules restricted to B2B.
                        X11.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X11.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X11.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X11.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (NonAvailable.nonrevsup.b2b != null)
                        {
                            X11.JSONIGST = NonAvailable.nonrevsup.b2b.igst;
                            X11.JSONCGST = NonAvailable.nonrevsup.b2b.cgst;
                            X11.JSONSGST = NonAvailable.nonrevsup.b2b.sgst;
                            X11.JSONCess = NonAvailable.nonrevsup.b2b.cess;
                        }
                    }
                    else if (X11.Heading == "B2B - Credit notes")
                    {
                        // Credit notes here exclude types 8 and 14. Before rounding, this total
                        // plus the B2B total above equals the group heading total.
                        X11.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X11.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X11.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X11.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (NonAvailable.nonrevsup.cdnr != null)
                        {
                            X11.JSONIGST = NonAvailable.nonrevsup.cdnr.igst;
                            X11.JSONCGST = NonAvailable.nonrevsup.cdnr.cgst;
                            X11.JSONSGST = NonAvailable.nonrevsup.cdnr.sgst;
                            X11.JSONCess = NonAvailable.nonrevsup.cdnr.cess;
                        }
                    }
                    else if (X11.Heading == "B2B - Invoices (Amendment)")
                    {
                        // The not-available amendment rows receive JSON values only, from b2ba and
                        // cdnra.
                        if (NonAvailable.nonrevsup.b2ba != null)
                        {
                            X11.JSONIGST = NonAvailable.nonrevsup.b2ba.igst;
                            X11.JSONCGST = NonAvailable.nonrevsup.b2ba.cgst;
                            X11.JSONSGST = NonAvailable.nonrevsup.b2ba.sgst;
                            X11.JSONCess = NonAvailable.nonrevsup.b2ba.cess;
                        }
                    }
                    else if (X11.Heading == "B2B - Credit notes (Amendment)")
                    {
                        if (NonAvailable.nonrevsup.cdnra != null)
                        {
                            X11.JSONIGST = NonAvailable.nonrevsup.cdnra.igst;
                            X11.JSONCGST = NonAvailable.nonrevsup.cdnra.cgst;
                            X11.JSONSGST = NonAvailable.nonrevsup.cdnra.sgst;
                            X11.JSONCess = NonAvailable.nonrevsup.cdnra.cess;
                        }
                    }
                }

                //ITC Non Available -Isdsup

                if (NonAvailable.isdsup == null)
                {
                    // The guard lets the not-available ISD branches read isd and isda directly.
                    NonAvailable.isdsup = new Isdsup();
                }

                // The not-available ISD rows are selected by the same iId and iParentId rule as on
                // the available side.
                var W12 = lstNotAvailable.Where(x => x.iId == 2 || (x.iParentId == 2 && x.iId == 0));

                foreach (var X12 in W12)
                {
                    // The ISD rows are again JSON-only, with figures from itcunavl.isdsup.
                    if (X12.Heading == "Inward Supplies from ISD")
                    {
                        if (NonAvailable.isdsup != null)
                        {
                            X12.JSONIGST = NonAvailable.isdsup.igst;
                            X12.JSONCGST = NonAvailable.isdsup.cgst;
                            X12.JSONSGST = NonAvailable.isdsup.sgst;
                            X12.JSONCess = NonAvailable.isdsup.cess;
                        }
                    }
                    else if (X12.Heading == "ISD - Invoices")
                    {
                        if (NonAvailable.isdsup.isd != null)
                        {
                            X12.JSONIGST = NonAvailable.isdsup.isd.igst;
                            X12.JSONCGST = NonAvailable.isdsup.isd.cgst;
                            X12.JSONSGST = NonAvailable.isdsup.isd.sgst;
                            X12.JSONCess = NonAvailable.isdsup.isd.cess;
                        }
                    }
                    else if (X12.Heading == "ISD - Invoices (Amendment)")
                    {
                        if (NonAvailable.isdsup.isda != null)
                        {
                            X12.JSONIGST = NonAvailable.isdsup.isda.igst;
                            X12.JSONCGST = NonAvailable.isdsup.isda.cgst;
                            X12.JSONSGST = NonAvailable.isdsup.isda.sgst;
                            X12.JSONCess = NonAvailable.isdsup.isda.cess;
                        }
                    }
                }

                //ITC Non Available -Revsup

                if (NonAvailable.revsup == null)
                {
                    // The guard covers the not-available reverse-charge branches.
                    NonAvailable.revsup = new Revsup();
                }

                // Group 3 of the not-available table mirrors the available one.
                var W13 = lstNotAvailable.Where(x => x.iId == 3 || (x.iParentId == 3 && x.iId == 0));

                foreach (var X13 in W13)
                {
                    // These are reverse-charge rows with iRevChrg 1 from the not-available list.
                    // The same partition holds: the B2B total plus the credit-note total equals
                    // this total before rounding.
                    if (X13.Heading == "Inward Supplies liable for reverse charge")
                    {
                        X13.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X13.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X13.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X13.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "CN-Purchase")
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (NonAvailable.revsup != null)
                        {
                            X13.JSONIGST = NonAvailable.revsup.igst;
                            X13.JSONCGST = NonAvailable.revsup.cgst;
                            X13.JSONSGST = NonAvailable.revsup.sgst;
                            X13.JSONCess = NonAvailable.revsup.cess;
                        }
                    }
                    else if (X13.Heading == "B2B - Invoices")
                    {
                        // This is the B2B reverse-charge part, compared against revsup.b2b under
                        // itcunavl.
                        X13.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X13.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                           && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X13.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X13.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "B2B" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (NonAvailable.revsup.b2b != null)
                        {
                            X13.JSONIGST = NonAvailable.revsup.b2b.igst;
                            X13.JSONCGST = NonAvailable.revsup.b2b.cgst;
                            X13.JSONSGST = NonAvailable.revsup.b2b.sgst;
                            X13.JSONCess = NonAvailable.revsup.b2b.cess;
                        }
                    }
                    else if (X13.Heading == "B2B - Credit notes")
                    {
                        // This is the credit-note reverse-charge part, compared against
                        // revsup.cdnr under itcunavl.
                        X13.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X13.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X13.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X13.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "CN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (NonAvailable.revsup.cdnr != null)
                        {
                            X13.JSONIGST = NonAvailable.revsup.cdnr.igst;
                            X13.JSONCGST = NonAvailable.revsup.cdnr.cgst;
                            X13.JSONSGST = NonAvailable.revsup.cdnr.sgst;
                            X13.JSONCess = NonAvailable.revsup.cdnr.cess;
                        }
                    }
                    else if (X13.Heading == "B2B - Invoices (Amendment)")
                    {
                        if (NonAvailable.revsup.b2ba != null)
                        {
                            X13.JSONIGST = NonAvailable.revsup.b2ba.igst;
                            X13.JSONCGST = NonAvailable.revsup.b2ba.cgst;
                            X13.JSONSGST = NonAvailable.revsup.b2ba.sgst;
                            X13.JSONCess = NonAvailable.revsup.b2ba.cess;
                        }
                    }
                    else if (X13.Heading == "B2B - Credit notes (Amendment)")
                    {
                        if (NonAvailable.revsup.cdnra != null)
                        {
                            X13.JSONIGST = NonAvailable.revsup.cdnra.igst;
                            X13.JSONCGST = NonAvailable.revsup.cdnra.cgst;
                            X13.JSONSGST = NonAvailable.revsup.cdnra.sgst;
                            X13.JSONCess = NonAvailable.revsup.cdnra.cess;
                        }
                    }
                }

                //ITC Non Available -Imports

                if (NonAvailable.imports == null)
                {
                    // The guard covers the not-available import branches.
                    NonAvailable.imports = new Imports();
                }

                // The not-available import group is selected by iId 4 or iParentId 4, as on the
                // available side.
                var W14 = lstNotAvailable.Where(x => x.iId == 4 || (x.iParentId == 4 && x.iId == 0));

                foreach (var X14 in W14)
                {
                    // The heading again equals IMPG plus IMPGSEZ before rounding, because every
                    // Goods row that is IMP or of type 8 or 14 lands in exactly one of them.
                    if (X14.Heading == "Import of Goods")
                    {
                        X14.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.IGST), 2);

                        X14.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.CGST), 2);

                        X14.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.SGST), 2);

                        X14.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                            && x.ProdType == "Goods").Sum(x => x.Cess), 2);

                        if (NonAvailable.imports != null)
                        {
                            X14.JSONIGST = NonAvailable.imports.igst;
                            X14.JSONCGST = NonAvailable.imports.cgst;
                            X14.JSONSGST = NonAvailable.imports.sgst;
                            X14.JSONCess = NonAvailable.imports.cess;
                        }
                    }
                    else if (X14.Heading == "IMPG - Import of goods from overseas")
                    {
                        X14.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.IGST), 2);

                        X14.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.CGST), 2);

                        X14.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.SGST), 2);

                        X14.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => (x.BusinessType == "IMP" && x.ProdType == "Goods"
                            && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14)).Sum(x => x.Cess), 2);

                        if (NonAvailable.imports.impg != null)
                        {
                            X14.JSONIGST = NonAvailable.imports.impg.igst;
                            X14.JSONCGST = NonAvailable.imports.impg.cgst;
                            X14.JSONSGST = NonAvailable.imports.impg.sgst;
                            X14.JSONCess = NonAvailable.imports.impg.cess;
                        }
                    }
                    else if (X14.Heading == "IMPGSEZ - Inward supplies of goods received from SEZ")
                    {
                        // This is the not-available IMPGSEZ total, chosen by taxpayer type 8 or 14
                        // and ProdType Goods.
                        X14.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.IGST), 2);

                        X14.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.CGST), 2);

                        X14.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.SGST), 2);

                        X14.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.ProdType == "Goods" && (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)).Sum(x => x.Cess), 2);

                        if (NonAvailable.imports.impgsez != null)
                        {
                            X14.JSONIGST = NonAvailable.imports.impgsez.igst;
                            X14.JSONCGST = NonAvailable.imports.impgsez.cgst;
                            X14.JSONSGST = NonAvailable.imports.impgsez.sgst;
                            X14.JSONCess = NonAvailable.imports.impgsez.cess;
                        }
                    }
                    else if (X14.Heading == "IMPG (Amendment)")
                    {
                        if (NonAvailable.imports.impga != null)
                        {
                            X14.JSONIGST = NonAvailable.imports.impga.igst;
                            X14.JSONCGST = NonAvailable.imports.impga.cgst;
                            X14.JSONSGST = NonAvailable.imports.impga.sgst;
                            X14.JSONCess = NonAvailable.imports.impga.cess;
                        }
                    }
                    else if (X14.Heading == "IMPGSEZ (Amendment)")
                    {
                        if (NonAvailable.imports.impgasez != null)
                        {
                            X14.JSONIGST = NonAvailable.imports.impgasez.igst;
                            X14.JSONCGST = NonAvailable.imports.impgasez.cgst;
                            X14.JSONSGST = NonAvailable.imports.impgasez.sgst;
                            X14.JSONCess = NonAvailable.imports.impgasez.cess;
                        }
                    }
                }

                //ITC Non Available -Import of Services

                var W15 = lstNotAvailable.Where(x => x.iId == 5);

                // Not-available import of services is summed from IMP Service rows; its JSON
                // fields are not set.
                foreach (var X15 in W15)
                {
                    if (X15.Heading == "Import of Services")
                    {
                        // The not-available services total is rounded to two places in the same
                        // way as the others.
                        X15.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.IGST), 2);

                        X15.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.CGST), 2);

                        X15.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.SGST), 2);

                        X15.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service").Sum(x => x.Cess), 2);
                    }
                }

                //ITC Non Available -Inward Supplies from URD (RCM)

                var W16 = lstNotAvailable.Where(x => x.iId == 6);

                // The not-available URD row reads the same CURD list as the available one, but
                // keeps the rows with iITCAvbl 0.
                foreach (var X16 in W16)
                {
                    // An empty CURD list leaves this row's book values untouched.
                    if (g2rCURDData.Count > 0)
                    {
                        if (X16.Heading == "Inward Supplies from URD (RCM)")
                        {
                            // Within one pass, the available and not-available URD totals add up
                            // to all CURD rows with iRevChrg <= 1 and iITCAvbl 0 or 1.
                            X16.AcctsIGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.IGST), 2);

                            X16.AcctsCGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.CGST), 2);

                            X16.AcctsSGST = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.SGST), 2);

                            X16.AcctsCess = Math.Round(g2rCURDData.Where(x => x.iRevChrg <= 1 && x.iITCAvbl == 0).Sum(x => x.Cess), 2);
                        }
                    }
                }

                //ITC Non Available -Others

                if (NonAvailable.othersup == null)
                {
                    // The guard covers the not-available debit-note and ISD branches.
                    NonAvailable.othersup = new Othersup();
                }

                // Group 7 of the not-available table is matched by iId 7 or iParentId 7 with iId
                // 0.
                var W17 = lstNotAvailable.Where(x => x.iId == 7 || (x.iParentId == 7 && x.iId == 0));

                foreach (var X17 in W17)
                {
                    // Every DN-Purchase row outside types 8 and 14 counts here, as on the
                    // available side. The children below split it by iRevChrg 0 and 1.
                    if (X17.Heading == "Others")
                    {
                        X17.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14).Sum(x => x.IGST), 2);

                        X17.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14).Sum(x => x.CGST), 2);

                        X17.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14).Sum(x => x.SGST), 2);

                        X17.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                           && x.TypeofTaxpayers != 14).Sum(x => x.Cess), 2);

                        if (NonAvailable.othersup != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.igst;
                            X17.JSONCGST = NonAvailable.othersup.cgst;
                            X17.JSONSGST = NonAvailable.othersup.sgst;
                            X17.JSONCess = NonAvailable.othersup.cess;
                        }
                    }
                    else if (X17.Heading == "B2B - Debit notes")
                    {
                        X17.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.IGST), 2);

                        X17.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.CGST), 2);

                        X17.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.SGST), 2);

                        X17.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 0).Sum(x => x.Cess), 2);

                        if (NonAvailable.othersup.cdnr != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.cdnr.igst;
                            X17.JSONCGST = NonAvailable.othersup.cdnr.cgst;
                            X17.JSONSGST = NonAvailable.othersup.cdnr.sgst;
                            X17.JSONCess = NonAvailable.othersup.cdnr.cess;
                        }
                    }
                    else if (X17.Heading == "B2B - Debit notes (Reverse charge)")
                    {
                        // Debit notes with iRevChrg 1 from the not-available list are compared
                        // against itcunavl.othersup.cdnrrev.
                        X17.AcctsIGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.IGST), 2);

                        X17.AcctsCGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.CGST), 2);

                        X17.AcctsSGST = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.SGST), 2);

                        X17.AcctsCess = Math.Round(g2rITCNotAvblData.Where(x => x.BusinessType == "DN-Purchase" && x.TypeofTaxpayers != 8
                            && x.TypeofTaxpayers != 14 && x.iRevChrg == 1).Sum(x => x.Cess), 2);

                        if (NonAvailable.othersup.cdnrrev != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.cdnrrev.igst;
                            X17.JSONCGST = NonAvailable.othersup.cdnrrev.cgst;
                            X17.JSONSGST = NonAvailable.othersup.cdnrrev.sgst;
                            X17.JSONCess = NonAvailable.othersup.cdnrrev.cess;
                        }
                    }
                    else if (X17.Heading == "B2B - Debit notes (Amendment)")
                    {
                        // The debit-note amendment and ISD debit-note rows below carry JSON
                        // figures only.
                        if (NonAvailable.othersup.cdnra != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.cdnra.igst;
                            X17.JSONCGST = NonAvailable.othersup.cdnra.cgst;
                            X17.JSONSGST = NonAvailable.othersup.cdnra.sgst;
                            X17.JSONCess = NonAvailable.othersup.cdnra.cess;
                        }
                    }
                    else if (X17.Heading == "B2B - Debit notes (Reverse charge) (Amendment)")
                    {
                        if (NonAvailable.othersup.cdnrarev != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.cdnrarev.igst;
                            X17.JSONCGST = NonAvailable.othersup.cdnrarev.cgst;
                            X17.JSONSGST = NonAvailable.othersup.cdnrarev.sgst;
                            X17.JSONCess = NonAvailable.othersup.cdnrarev.cess;
                        }
                    }
                    else if (X17.Heading == "ISD - Debit notes")
                    {
                        if (NonAvailable.othersup.isd != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.isd.igst;
                            X17.JSONCGST = NonAvailable.othersup.isd.cgst;
                            X17.JSONSGST = NonAvailable.othersup.isd.sgst;
                            X17.JSONCess = NonAvailable.othersup.isd.cess;
                        }
                    }
                    else if (X17.Heading == "ISD - Debit notes (Amendment)")
                    {
                        if (NonAvailable.othersup.isda != null)
                        {
                            X17.JSONIGST = NonAvailable.othersup.isda.igst;
                            X17.JSONCGST = NonAvailable.othersup.isda.cgst;
                            X17.JSONSGST = NonAvailable.othersup.isda.sgst;
                            X17.JSONCess = NonAvailable.othersup.isda.cess;
                        }
                    }
                }


                #endregion Sum JSON and Focus

                // Results are stored by pass index: 0 fills the whole-period properties and 1 to 3
                // fill the month properties. Outside quarterly mode only pass 0 runs, so the month
                // properties keep whatever the object passed in already held.
                if (i == 0)
                {
                    _G2BITC.G2BITCAvailable = lstAvailable;

                    _G2BITC.G2BITCNotAvailable = lstNotAvailable;
                }
                else if (i == 1)//M1
                {
                    // The M1 lists hold book totals for the first period key and JSON totals from
                    // m1Sum.
                    _G2BITC.G2BM1ITCAvailable = lstAvailable;

                    _G2BITC.G2BM1ITCNotAvailable = lstNotAvailable;
                }
                else if (i == 2)//M2
                {
                    _G2BITC.G2BM2ITCAvailable = lstAvailable;

                    _G2BITC.G2BM2ITCNotAvailable = lstNotAvailable;
                }
                else if (i == 3)//M3
                {
                    // The M3 lists are assigned last, after the whole-period, M1 and M2 lists from
                    // the earlier passes.
                    _G2BITC.G2BM3ITCAvailable = lstAvailable;

                    _G2BITC.G2BM3ITCNotAvailable = lstNotAvailable;
                }
            }
        }
        #endregion
    }
}

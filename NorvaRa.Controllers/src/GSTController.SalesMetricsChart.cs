/*
 * Builds five paired totals for a bar chart that compares two sets of sales report rows, one
 * passed as lstFocus and one as lstGST. Each list is turned into a DataTable by
 * GSTR1W.ToDataTable, and the columns are then read by name. For each of taxable value, CGST,
 * SGST, IGST and cess, it sums one column over all rows, subtracting rows whose Document is
 * "CN-Sales" or "Advance Tax ADJ" and adding every other row. The two sets of five totals are then
 * paired index by index into GSTSalesMetrics objects. Any exception is written to a log file and
 * turns the result into null.
 */
namespace NorvaRa.Controllers
{
    using Focus.Common.DataStructs;
    using Focus.TranSettings.DataStructs;
    using DradeVel.DataStructs;
    using DradeVel.IXVEBEX;
    using NorvaRa.Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Focus.GSTN.API;
    using System.Security.Cryptography;
    public partial class GSTController : Controller
    {
        #region BarChart...
        /// <summary>
        /// Returns exactly five GSTSalesMetrics in the order taxable value, CGST, SGST, IGST, cess
        /// when at least one input has rows, an empty list when both have none, and null if any
        /// step throws. Callers must therefore tell null apart from an empty list. Neither input
        /// list is changed.
        /// </summary>
        public List<GSTSalesMetrics> BindFgridSalesMetrics(List<GSTR1Report> lstFocus, List<GSTR1Report> lstGST)
        {
            try
            {
                List<GSTSalesMetrics> lstCompare = new List<GSTSalesMetrics>();
                GSTR1Report obj_focus = new GSTR1Report();
                // Every later read goes through column names on these tables, so the totals depend
                // on the column names that ToDataTable produces: "Document", "CGST", "SGST",
                // "IGST", "Cess" and "TaxableValue".
                DataTable dtFocus = GSTR1W.ToDataTable(lstFocus);
                DataTable dtGST = GSTR1W.ToDataTable(lstGST);
                List<string> Category = new List<string>();
                Category.Add("Taxable Value");
                Category.Add("CGST");
                Category.Add("SGST");
                Category.Add("IGST");
                Category.Add("Cess");
                // Each of these stays empty when its table has no rows; otherwise it gets exactly
                // five totals. The pairing loop at the end relies on that, because it indexes
                // positions 0 to 4 whenever a list is non-empty.
                List<decimal> Diff_Focus;
                List<decimal> Diff_GST;
                Diff_Focus = new List<decimal>();
                Diff_GST = new List<decimal>();

                // A table with no rows adds nothing to Diff_Focus, which is different from adding
                // five zeros. The pairing step uses the list's Count to choose its branches.
                if (dtFocus.Rows.Count > 0)
                {
                    // Each total starts at zero, so a tax column missing from the table leaves
                    // that total at 0 instead of failing.
                    decimal dCGST = 0, dSGST = 0, dIGST = 0, dCESS = 0, dtaxable = 0;
                    // The Document test is an exact, case-sensitive string match. Only "CN-Sales"
                    // and "Advance Tax ADJ" subtract, while "DN-Sales", "Advance Tax" and any
                    // other value, including a blank one, add. For example, rows with CGST 90
                    // (invoice), 18 (CN-Sales) and 9 (Advance Tax ADJ) give 90 - 18 - 9 = 63.
                    if (dtFocus.Columns.Contains("CGST"))
                    {
                        for (int i = 0; i < dtFocus.Rows.Count; i++)
                        {
                            // Blank or whitespace-only cells count as zero. A non-numeric cell
                            // makes Convert.ToDecimal throw, and a table without a "Document"
                            // column makes the indexer throw. Either way the whole method falls to
                            // the catch and returns null.
                            if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "DN-Sales")
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "CN-Sales")
                                dCGST = dCGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax")
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dCGST = dCGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["CGST"]));
                            else
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["CGST"]));
                        }
                    }

                    // SGST is summed with the same sign rules as CGST, walking all rows again.
                    if (dtFocus.Columns.Contains("SGST"))
                    {
                        for (int i = 0; i < dtFocus.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "DN-Sales")
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "CN-Sales")
                                dSGST = dSGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax")
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dSGST = dSGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["SGST"]));
                            else
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["SGST"]));
                        }
                    }


                    // IGST is summed with the same sign rules, in its own pass over the rows.
                    if (dtFocus.Columns.Contains("IGST"))
                    {
                        for (int i = 0; i < dtFocus.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "DN-Sales")
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "CN-Sales")
                                dIGST = dIGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax")
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dIGST = dIGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["IGST"]));
                            else
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["IGST"]));
                        }
                    }

                    // Cess is read from the column named "Cess", with the same signs as the other
                    // tax columns.
                    if (dtFocus.Columns.Contains("Cess"))
                    {
                        for (int i = 0; i < dtFocus.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "DN-Sales")
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "CN-Sales")
                                dCESS = dCESS - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax")
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dCESS = dCESS - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["Cess"]));
                            else
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["Cess"]));

                        }
                    }
                    // Taxable value is summed last but added to the list first. The list order,
                    // not the order of these loops, fixes which metric sits at each index.
                    if (dtFocus.Columns.Contains("TaxableValue"))
                    {
                        for (int i = 0; i < dtFocus.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "DN-Sales")
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "CN-Sales")
                                dtaxable = dtaxable - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax")
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtFocus.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dtaxable = dtaxable - (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["TaxableValue"]));
                            else
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtFocus.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtFocus.Rows[i]["TaxableValue"]));
                        }
                    }


                    // These five positions must match Diff_GST: index 0 is taxable value, 1 is
                    // CGST, 2 is SGST, 3 is IGST and 4 is cess.
                    Diff_Focus.Add(dtaxable);
                    Diff_Focus.Add(dCGST);
                    Diff_Focus.Add(dSGST);
                    Diff_Focus.Add(dIGST);
                    Diff_Focus.Add(dCESS);
                }
                // The second table goes through the same totalling as the first, with the same
                // column names and the same subtract-for-"CN-Sales"/"Advance Tax ADJ" rule. This
                // keeps the two sides comparable index by index.
                if (dtGST.Rows.Count > 0)
                {
                    decimal dCGST = 0, dSGST = 0, dIGST = 0, dCESS = 0, dtaxable = 0;
                    // CGST total for the lstGST rows; a missing column leaves it at 0.
                    if (dtGST.Columns.Contains("CGST"))
                    {
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                                dCGST = dCGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax")
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dCGST = dCGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            else
                                dCGST = dCGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["CGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));

                        }
                    }
                    // SGST total for the lstGST rows.
                    if (dtGST.Columns.Contains("SGST"))
                    {
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                                dSGST = dSGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax")
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dSGST = dSGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            else
                                dSGST = dSGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["SGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                        }
                    }
                    // IGST total for the lstGST rows.
                    if (dtGST.Columns.Contains("IGST"))
                    {
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                                dIGST = dIGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax")
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dIGST = dIGST - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            else
                                dIGST = dIGST + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["IGST"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));

                        }
                    }
                    // Cess total for the lstGST rows.
                    if (dtGST.Columns.Contains("Cess"))
                    {
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                                dCESS = dCESS - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax")
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dCESS = dCESS - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            else
                                dCESS = dCESS + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["Cess"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));

                        }
                    }
                    // Taxable value total for the lstGST rows.
                    if (dtGST.Columns.Contains("TaxableValue"))
                    {
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                                dtaxable = dtaxable - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax")
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "Advance Tax ADJ")
                                dtaxable = dtaxable - (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            else
                                dtaxable = dtaxable + (string.IsNullOrWhiteSpace(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? decimal.Zero : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                        }
                    }
                    // Same index order as Diff_Focus, so position i in both lists refers to the
                    // same metric.
                    Diff_GST.Add(dtaxable);
                    Diff_GST.Add(dCGST);
                    Diff_GST.Add(dSGST);
                    Diff_GST.Add(dIGST);
                    Diff_GST.Add(dCESS);
                }
                // Skipped only when both tables had no rows, which leaves lstCompare empty.
                if (Diff_Focus.Count > 0 || Diff_GST.Count > 0)
                {
                    // The loop always makes five entries here, which is safe because a non-empty
                    // Diff list holds exactly five values.
                    for (int i = 0; i < 5; i++)
                    {
                        GSTSalesMetrics objCompare = new GSTSalesMetrics();
                        decimal totfocus = 0;
                        decimal totGST = 0;
                        // When Diff_GST is empty, dGST is never assigned, so it keeps whatever
                        // value a new GSTSalesMetrics starts with, and totGST stays 0.
                        if (Diff_GST.Count > 0)
                        {
                            // Zero and negative GST totals are clamped to 0 for dGST. For example,
                            // a net taxable value of -200 after credit notes is shown as 0, and
                            // totGST stays 0 for the Focus side as well.
                            if (Diff_GST[i] > 0)
                            {
                                totGST = Diff_GST[i];
                                objCompare.dGST = totGST;
                            }
                            else
                                objCompare.dGST = 0;
                        }
                        // dFocus is assigned in every branch below, so each entry always has it
                        // set.
                        if (Diff_Focus.Count > 0)
                        {
                            if (Diff_Focus[i] > 0)
                            {
                                // The Focus value is stacked on top of the clamped GST value, not
                                // shown alone. With a Focus taxable value of 1000 and a GST value
                                // of 800, dGST is 800 and dFocus is 1800.
                                totfocus = Diff_Focus[i] + totGST;
                                objCompare.dFocus = totfocus;
                            }
                            else
                                objCompare.dFocus = totGST;
                        }
                        else { objCompare.dFocus = totGST; }
                        // Entries are appended in the fixed metric order, so index 0 of the result
                        // is always taxable value and index 4 is cess.
                        lstCompare.Add(objCompare);
                    }
                }
                // The list holds either exactly five entries or none.
                return lstCompare;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the current time and the
                // method name. The stack trace and the input rows are not kept.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] " + "BindFgridSalesMetrics" + " : " + ex.Message);
                // Returning null here, instead of an empty list, is how callers learn that the
                // totals could not be computed.
                return null;
            }
        }
        #endregion BarChart...
    }
}

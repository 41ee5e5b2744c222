/*
 * Builds one flat list of DGVGSTNormalForm rows from the summary grids of the return picked in
 * cmbTypeofReturn, and passes that list to objNGR.SaveGSTNormalForm under a form label. The
 * selected index decides which grids are read and which label is used. Each grid's bound list is
 * filtered by SNO, and each kept row is copied into a new object whose SNO is prefixed with its
 * table code and whose amounts become invariant two-decimal strings. The shared member state is
 * bEdited, which gates the work and is cleared after a successful save, and sError, which receives
 * failure text. _Statuatoryreturns and iCompId supply the key that the saved record is filed
 * under.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Transactions.UI;
using FControls;
using Focus.GSTN.API;
using System.IO.Compression;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Globalization;
using Microsoft.Win32;
using System.Data.Odbc;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Media.Animation;
using Focus.Conn;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        #region Functions
        /// <summary>
        /// Gathers the summary rows of the return picked in cmbTypeofReturn and saves them under
        /// the StrError label for the company and period. It returns true when nothing was edited,
        /// after a successful save, and when the save fails without an error text. It returns false
        /// when the save reports an error or any step throws.
        /// </summary>
        private bool SaveEditFields()
        {
            // Any exception in this method is caught below, shown to the user, logged and turned
            // into false. That includes a bad cast of ItemsSource, an amount that will not parse,
            // or an SNO that is not numeric.
            try
            {
                // The wait cursor stays on for the whole collection and save. The using block
                // restores it on every exit, including the early return and exceptions.
                using (new OverrideCursor(System.Windows.Input.Cursors.Wait))
                {
                    // Nothing is collected or saved unless bEdited is set. After a successful save
                    // it is cleared again, so a second call without new edits does nothing.
                    if (!bEdited)
                        return true;
                    // StrError has two jobs. It labels the form passed to SaveGSTNormalForm, and
                    // the save only runs when it is non-empty. Selections with no branch below
                    // leave it empty, so nothing is written for them.
                    string StrError = string.Empty;
                    // Every branch appends to this one list, and the whole list is saved in a
                    // single call. The order of the blocks below is the order in which rows are
                    // added.
                    List<DGVGSTNormalForm> varNormalForm = new List<DGVGSTNormalForm>();
                    // Index 0 collects the rows of the monthly normal return, table by table. Each
                    // saved row gets an SNO of the form "<table>.<row>", for example "3C.4".
                    if (cmbTypeofReturn.SelectedIndex == 0)
                    {
                        // This label is passed to the save as the form name, so it must match what
                        // the save layer expects for this form.
                        StrError = "Normal RET-1";
                        // The Items.Count check guards against an empty grid. Without it, an
                        // unbound or empty grid would still reach the cast and filter.
                        if (tbl_3ANF.Items.Count > 0)
                        {
                            // ItemsSource is cast directly to List<DGVGSTNormalForm>. If the grid
                            // is bound to any other collection type, this throws and the catch
                            // reports it.
                            List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_3ANF.ItemsSource;
                            // Count is read from the bound list itself, not from the grid's Items
                            // view. If ItemsSource were null while Items still held rows, the cast
                            // above would give null and this Count read would throw into the
                            // catch.
                            if (ls3Formnfas.Count > 0)
                            {
                                // Only the row with SNO "8" is taken from 3A, and it is saved as
                                // "3A.8". This relies on row "8" holding the table total.
                                List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "8").ToList();
                                // Where keeps the grid's order, and ToList takes a snapshot of the
                                // matches. When no row has SNO "8", 3A adds nothing at all, and no
                                // zero-valued "3A.8" row is written in its place.
                                if (lsTotals.Count > 0)
                                {
                                    // Only the first matching row is used if several rows share
                                    // SNO "8". Each amount is turned into a two-decimal string:
                                    // blank or whitespace becomes "0.00", and "1234.5" becomes
                                    // "1234.50". A value that will not parse as a decimal throws
                                    // into the catch.
                                    varNormalForm.Add(new DGVGSTNormalForm
                                    {
                                        SNO = "3A.8",
                                        TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                        IGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                        CGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                        SGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                        Cess = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                    });
                                }
                            }
                        }
                        // From 3C only rows "3", "4" and "5" are saved, as "3C.3" to "3C.5".
                        if (tbl_Rtn3CNF.Items.Count > 0)
                        {
                            // This is the same cast as for 3A. The name ls3Formnfas can be reused
                            // because each block declares it in its own scope, so the lists never
                            // mix between tables.
                            List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_Rtn3CNF.ItemsSource;
                            // An empty bound list skips 3C entirely. No "3C" entries then appear
                            // in the saved list, and nothing else records that the table was
                            // empty.
                            if (ls3Formnfas.Count > 0)
                            {
                                // The SNO values are compared as exact strings, so a padded value
                                // such as " 3" is not picked up.
                                List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5").ToList();
                                // The matches stay in grid order, not in the order written in the
                                // filter. If row "5" sits above row "3" in the grid, "3C.5" is
                                // added first.
                                if (lsTotals.Count > 0)
                                {
                                    // Every matching row is added. Two grid rows that both have
                                    // SNO "4" give two saved entries, both called "3C.4".
                                    foreach (var lst3cnfs in lsTotals)
                                    {
                                        // A new object is built for each kept row, so the grid's
                                        // own rows are only read. Fields not set in the
                                        // initializer keep DGVGSTNormalForm's defaults. For
                                        // example, TaxableValue "2500" becomes "2500.00" and a
                                        // blank Cess becomes "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "3C." + lst3cnfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // 3D keeps its rows through a numeric filter rather than string matches.
                        if (tbl_Rtn3DNF.Items.Count > 0)
                        {
                            // The 3D grid must also be bound to a List<DGVGSTNormalForm>. Any
                            // other ItemsSource type throws InvalidCastException, which the catch
                            // shows as a message and logs.
                            List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_Rtn3DNF.ItemsSource;
                            // The numeric filter below is only evaluated when the list has rows.
                            // An empty 3D grid therefore cannot throw because of an odd SNO.
                            if (ls3Formnfas.Count > 0)
                            {
                                // Convert.ToUInt32 requires every row in the table to have a
                                // numeric, non-negative SNO. A blank SNO becomes 0 and passes the
                                // filter. Text or a negative value throws, and the whole save is
                                // abandoned. Rows 0 to 4 are kept.
                                List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // Convert.ToUInt32 parses with the integer number style, which
                                // allows surrounding spaces and leading zeros. So "03" and " 3"
                                // both read as 3 and are kept, while "5" and "12" are dropped.
                                // Only a null SNO yields 0. An empty string does not parse and
                                // throws.
                                if (lsTotals.Count > 0)
                                {
                                    // The saved SNO copies the grid text exactly as it stands. A
                                    // kept row whose SNO is "03" is therefore saved as "3D.03",
                                    // not "3D.3".
                                    foreach (var lst3cnfs in lsTotals)
                                    {
                                        // For 3D only TaxableValue is carried over. The tax
                                        // columns of the saved row are left at their defaults.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "3D." + lst3cnfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                        });
                                    }
                                }
                            }
                        }
                        // From 4A rows "4", "10" and "11" are saved, as "4A.4", "4A.10" and
                        // "4A.11".
                        if (tbl_4ANF.Items.Count > 0)
                        {
                            // This block reads the 4A grid with the same cast pattern as the table
                            // 3 blocks. It must also be bound to a List<DGVGSTNormalForm>.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_4ANF.ItemsSource;
                            // An empty 4A list adds nothing, and control moves straight on to 4B.
                            if (ls4Formnfas.Count > 0)
                            {


                                // Multi-digit SNOs such as "10" are matched as strings, so the
                                // whole value must match.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "4" || x.SNO == "10" || x.SNO == "11").ToList();
                                // The matches keep grid order. "4A.10" and "4A.11" follow "4A.4"
                                // only if the grid lists them that way.
                                if (lsTotals.Count > 0)
                                {
                                    // Each match becomes exactly one saved row, so a duplicated
                                    // SNO in the grid gives a duplicated "4A.n" entry.
                                    foreach (var lst4anfs in lsTotals)
                                    {
                                        // Example: a row with SNO "10", TaxableValue "800" and a
                                        // blank IGST is saved with SNO "4A.10", TaxableValue
                                        // "800.00" and IGST "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4A." + lst4anfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst4anfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4anfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4anfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4anfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4anfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4anfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4anfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4anfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst4anfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4anfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // From 4B rows "2" to "5" are saved as "4B.n". Row "1" is not included.
                        if (tbl_Rtn4BNF.Items.Count > 0)
                        {
                            // The 4B grid is cast the same way. A different bound collection type
                            // ends the whole save in the catch, even if earlier tables were
                            // collected.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_Rtn4BNF.ItemsSource;
                            // No 4B rows are examined when the bound list is empty, and nothing is
                            // written for the table.
                            if (ls4Formnfas.Count > 0)
                            {
                                // The match is by exact text. A zero-led SNO such as "02" is not
                                // picked up here, although the numeric filter used for other
                                // tables would keep it.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "2" || x.SNO == "3" || x.SNO == "4" || x.SNO == "5").ToList();
                                // An empty match leaves varNormalForm unchanged, and the next
                                // table is read.
                                if (lsTotals.Count > 0)
                                {
                                    // Rows are added in grid order, one saved entry for each
                                    // match.
                                    foreach (var lst4bNfs in lsTotals)
                                    {
                                        // The five amount columns are copied under their saved
                                        // names: Integratedtax goes to IGST, Centraltax to CGST
                                        // and StateUTtax to SGST, with TaxableValue and Cess
                                        // unchanged.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4B." + lst4bNfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst4bNfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4bNfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4bNfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4bNfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4bNfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4bNfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4bNfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4bNfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst4bNfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4bNfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // From 4D only rows "1" and "2" are saved.
                        if (tbl_Rtn4DNF.Items.Count > 0)
                        {
                            // The 4D grid is cast like the others. Its rows are only read here and
                            // never changed.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_Rtn4DNF.ItemsSource;
                            // An empty bound list skips 4D without adding anything.
                            if (ls4Formnfas.Count > 0)
                            {
                                // Only the exact strings "1" and "2" match. Every other 4D row,
                                // including padded forms of those numbers, is left out of the
                                // save.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "1" || x.SNO == "2").ToList();
                                // When neither row exists, 4D contributes nothing and the next
                                // table is read.
                                if (lsTotals.Count > 0)
                                {
                                    // Each matching row, duplicates included, is turned into its
                                    // own saved entry.
                                    foreach (var lst4dnfs in lsTotals)
                                    {
                                        // The saved SNOs are "4D.1" and "4D.2". All five amount
                                        // columns go through the blank-to-"0.00" and two-decimal
                                        // rule.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4D." + lst4dnfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst4dnfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4dnfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4dnfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4dnfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4dnfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4dnfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4dnfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4dnfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst4dnfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4dnfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // The rows of 4E are saved with the prefix "4E." even though the grid's
                        // name does not end in NF.
                        if (tbl_Rtn4E.Items.Count > 0)
                        {
                            // The 4E grid is cast to List<DGVGSTNormalForm> like the NF grids, so
                            // it must carry the same row type.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_Rtn4E.ItemsSource;
                            // An empty 4E list adds nothing to the save.
                            if (ls4Formnfas.Count > 0)
                            {
                                // This is the same two-row selection as 4D. Only SNO "1" and "2"
                                // are kept, matched as exact text.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "1" || x.SNO == "2").ToList();
                                // No match means 4E leaves varNormalForm as it was.
                                if (lsTotals.Count > 0)
                                {
                                    // The rows are walked in grid order, and each match becomes
                                    // one saved entry.
                                    foreach (var lst4Enfs in lsTotals)
                                    {
                                        // Example: a row "2" with TaxableValue "1200.456" is saved
                                        // as "4E.2" with TaxableValue "1200.46". Blank tax columns
                                        // become "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4E." + lst4Enfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst4Enfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4Enfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4Enfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4Enfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4Enfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4Enfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst4Enfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4Enfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst4Enfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst4Enfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // Table 5 rows "1" and "2" are saved without a Cess value. Only the
                        // taxable value and the three tax heads are copied.
                        if (tbl_5NF.Items.Count > 0)
                        {
                            // The table 5 grid is cast the same way and must hold DGVGSTNormalForm
                            // rows.
                            List<DGVGSTNormalForm> ls5Formnfas = (List<DGVGSTNormalForm>)tbl_5NF.ItemsSource;
                            // An empty table 5 list skips this block.
                            if (ls5Formnfas.Count > 0)
                            {
                                // Only rows "1" and "2" are kept, by exact text match.
                                List<DGVGSTNormalForm> lsTotals = ls5Formnfas.Where(x => x.SNO == "1" || x.SNO == "2").ToList();
                                // When no row matches, nothing from table 5 is added.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row produces one "5.n" entry, in grid order.
                                    foreach (var lst5nfs in lsTotals)
                                    {
                                        // Cess is absent from the initializer, so the saved row
                                        // holds DGVGSTNormalForm's default for Cess, not the
                                        // "0.00" string that the other tables write for a blank
                                        // value.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "5." + lst5nfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst5nfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst5nfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst5nfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst5nfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst5nfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst5nfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst5nfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst5nfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // Table 6 carries interest and late fee instead of the taxable and tax
                        // columns.
                        if (tbl_6NF.Items.Count > 0)
                        {
                            // The table 6 grid is cast like the rest. A wrong bound type throws
                            // and ends the save in the catch.
                            List<DGVGSTNormalForm> ls6Formnfas = (List<DGVGSTNormalForm>)tbl_6NF.ItemsSource;
                            // An empty table 6 list skips both the numeric filter and the late-fee
                            // split.
                            if (ls6Formnfas.Count > 0)
                            {
                                // This is the same numeric SNO filter as in 3D. Every row's SNO
                                // must convert to a UInt32, or the save aborts through the catch.
                                List<DGVGSTNormalForm> lsTotals = ls6Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // When the filter keeps nothing, no "6.n" entries are added.
                                if (lsTotals.Count > 0)
                                {
                                    // Late fee is chosen by exact text, while the filter is
                                    // numeric, and the two can disagree. "01" passes the filter as
                                    // 1 but is not equal to "1", so it is saved as "6.01" with
                                    // interest only.
                                    foreach (var lst6nfs in lsTotals)
                                    {
                                        // Only row "1" carries late-fee amounts. The other rows
                                        // save interest only, so their late-fee fields stay unset.
                                        if (lst6nfs.SNO == "1")
                                        {
                                            // Late fee has CGST and SGST values only. There is no
                                            // IGST or Cess late fee on this row.
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "6." + lst6nfs.SNO,
                                                InterestIGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestIntegratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestIntegratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCess = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),

                                                LateFeeCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.LateFeeCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.LateFeeCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                LateFeeSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.LateFeeStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.LateFeeStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                            });
                                        }
                                        else
                                        {
                                            // Rows other than "1" keep the same interest columns
                                            // as row "1", but no late fee.
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "6." + lst6nfs.SNO,
                                                InterestIGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestIntegratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestIntegratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCess = string.IsNullOrWhiteSpace(Convert.ToString(lst6nfs.InterestCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst6nfs.InterestCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                            });
                                        }
                                    }
                                }
                            }
                        }
                        // Table 7 maps the screen's paid-in-cash columns onto the shorter TaxCess,
                        // Interest and LateFee fields of the saved row.
                        if (tbl_7NF.Items.Count > 0)
                        {
                            // The table 7 grid must be bound to a List<DGVGSTNormalForm> whose
                            // rows carry the paid-in-cash and adjustment columns.
                            List<DGVGSTNormalForm> ls7Formnfas = (List<DGVGSTNormalForm>)tbl_7NF.ItemsSource;
                            // An empty table 7 list skips the numeric filter, so no SNO is parsed.
                            if (ls7Formnfas.Count > 0)
                            {
                                // The numeric filter applies here too. A non-numeric SNO anywhere
                                // in table 7 stops the whole save.
                                List<DGVGSTNormalForm> lsTotals = ls7Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // When no row has an SNO below 5, table 7 adds nothing.
                                if (lsTotals.Count > 0)
                                {
                                    // The two tax-already-paid columns and the two adjustment
                                    // columns keep their own names on save. Only the three
                                    // paid-in-cash columns are renamed.
                                    foreach (var lst7nfs in lsTotals)
                                    {
                                        // Paid-in-cash columns are renamed on save:
                                        // PaidinCashTaxCess becomes TaxCess, PaidinCashInterest
                                        // becomes Interest, and PaidinCashLateFee becomes LateFee.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "7." + lst7nfs.SNO,
                                            TaxAlreadyPaidRC = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.TaxAlreadyPaidRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.TaxAlreadyPaidRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxAlreadyPaidOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.TaxAlreadyPaidOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.TaxAlreadyPaidOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),

                                            AdjNegtiveRC = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.AdjNegtiveRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.AdjNegtiveRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            AdjNegtiveOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.AdjNegtiveOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.AdjNegtiveOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),

                                            TaxCess = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.PaidinCashTaxCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.PaidinCashTaxCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Interest = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.PaidinCashInterest)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.PaidinCashInterest).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            LateFee = string.IsNullOrWhiteSpace(Convert.ToString(lst7nfs.PaidinCashLateFee)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst7nfs.PaidinCashLateFee).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                        });

                                    }
                                }
                            }
                        }
                        // Table 8 saves Tax, Interest, Penalty, Fee and Other for rows 0 to 4.
                        if (tbl_8NF.Items.Count > 0)
                        {
                            // The table 8 grid is cast to the same row type as the other return
                            // tables.
                            List<DGVGSTNormalForm> ls8Formnfas = (List<DGVGSTNormalForm>)tbl_8NF.ItemsSource;
                            // An empty table 8 list adds nothing, and collection for index 0 ends
                            // here.
                            if (ls8Formnfas.Count > 0)
                            {
                                // Every SNO in table 8 must be numeric for this filter to run
                                // without throwing.
                                List<DGVGSTNormalForm> lsTotals = ls8Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // When the filter keeps no rows, no "8.n" entries are added.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row becomes one entry, in grid order.
                                    foreach (var lst8nfs in lsTotals)
                                    {
                                        // Example: a row "2" with Tax "150.5" and a blank Fee is
                                        // saved as "8.2" with Tax "150.50" and Fee "0.00".
                                        // Interest, Penalty and Other follow the same rule.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "8." + lst8nfs.SNO,
                                            Tax = string.IsNullOrWhiteSpace(Convert.ToString(lst8nfs.Tax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst8nfs.Tax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Interest = string.IsNullOrWhiteSpace(Convert.ToString(lst8nfs.Interest)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst8nfs.Interest).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Penalty = string.IsNullOrWhiteSpace(Convert.ToString(lst8nfs.Penalty)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst8nfs.Penalty).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Fee = string.IsNullOrWhiteSpace(Convert.ToString(lst8nfs.Fee)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst8nfs.Fee).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Other = string.IsNullOrWhiteSpace(Convert.ToString(lst8nfs.Other)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst8nfs.Other).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 1)
                    {
                        // Index 1 saves selected rows of the annexure summary grid under a code
                        // chosen from each row's SNO.
                        StrError = "Normal ANX-1";
                        // The annexure grid is bound to Annexure1Summary, not DGVGSTNormalForm, so
                        // its rows are mapped field by field.
                        if (DGVNA1Main.Items.Count > 0)
                        {
                            // DGVNA1Main must be bound to a List<Annexure1Summary>. A list of
                            // DGVGSTNormalForm here would fail the cast and end in the catch.
                            List<Annexure1Summary> lsA1s = (List<Annexure1Summary>)DGVNA1Main.ItemsSource;
                            // An empty annexure list saves nothing. The label is already set,
                            // though, so the save still runs with whatever the list holds.
                            if (lsA1s.Count > 0)
                            {
                                // Only rows "11", "14", "15", "16" and "17" are saved. Adding
                                // another SNO here also needs a code in the mapping below, or it
                                // falls through to "DEA".
                                List<Annexure1Summary> lsAxs = lsA1s.Where(x => x.SNO == "11" || x.SNO == "14" || x.SNO == "15" || x.SNO == "16" || x.SNO == "17").ToList();
                                // No match means varNormalForm stays empty, and an empty list is
                                // then passed to the save.
                                if (lsAxs.Count > 0)
                                {
                                    // Matches keep grid order, so the codes are written in the
                                    // order the rows appear in DGVNA1Main.
                                    foreach (var lsA in lsAxs)
                                    {
                                        // SNO "11" maps to "3L", "14" to "SalB2BA", "15" to
                                        // "SalB2BAO" and "16" to "EXPSEZA". Anything else in the
                                        // filtered set, which is only "17", becomes "DEA".
                                        // NumberofRecords goes into Other as a two-decimal string,
                                        // so a count of 3 is saved as "3.00". SGST is read from
                                        // Statetax here, where the other branches use StateUTtax.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = lsA.SNO == "11" ? "3L" : lsA.SNO == "14" ? "SalB2BA" : lsA.SNO == "15" ? "SalB2BAO" : lsA.SNO == "16" ? "EXPSEZA" : "DEA",
                                            Other = string.IsNullOrWhiteSpace(Convert.ToString(lsA.NumberofRecords)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.NumberofRecords).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lsA.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Statetax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Statetax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 2)
                    {
                        // Index 2 saves a single annexure summary row.
                        StrError = "Normal ANX-2";
                        // Index 2 reads only DGVNA2Main. None of the DGVGSTNormalForm return grids
                        // is consulted for this label.
                        if (DGVNA2Main.Items.Count > 0)
                        {
                            // This grid also holds Annexure1Summary rows, so the cast uses that
                            // type.
                            List<Annexure1Summary> lsA1s = (List<Annexure1Summary>)DGVNA2Main.ItemsSource;
                            // An empty bound list adds no rows, but the save still runs because
                            // StrError is set.
                            if (lsA1s.Count > 0)
                            {
                                // Only row "5" is saved, always under the code "ISD". If several
                                // rows have SNO "5", each one is added with the same code.
                                List<Annexure1Summary> lsAxs = lsA1s.Where(x => x.SNO == "5").ToList();
                                // When no row "5" exists, the list stays empty and the save is
                                // called with no rows.
                                if (lsAxs.Count > 0)
                                {
                                    // Unlike index 1, SGST here comes from StateUTtax rather than
                                    // Statetax. Totaltax is carried over as well.
                                    foreach (var lsA in lsAxs)
                                    {
                                        // Totaltax is stored in InvoiceValue, and the record count
                                        // goes into Other as a two-decimal string.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "ISD",
                                            Other = string.IsNullOrWhiteSpace(Convert.ToString(lsA.NumberofRecords)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.NumberofRecords).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lsA.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            InvoiceValue = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Totaltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Totaltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lsA.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lsA.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsA.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 3 || cmbTypeofReturn.SelectedIndex == 6)
                    {
                        // Indexes 3 and 6 share the 4A to 8 tables. They differ only in the label
                        // and in which rows of 3A and 3C are picked.
                        if (cmbTypeofReturn.SelectedIndex == 3)
                        {
                            // The label for index 3 is used both as the save key and as the gate
                            // for the save.
                            StrError = "Sahaj RET-2";
                            // tbl_SahajSugam_3A is shared by indexes 3 and 6. Which row counts as
                            // its total depends on the branch.
                            if (tbl_SahajSugam_3A.Items.Count > 0)
                            {
                                // The shared grid must be bound to a List<DGVGSTNormalForm>, or
                                // the cast throws.
                                List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_3A.ItemsSource;
                                // An empty list skips 3A, and no "3A.2" entry is written.
                                if (ls3Formnfas.Count > 0)
                                {
                                    // For index 3 the 3A total is row "2", saved as "3A.2". Only
                                    // the first match is used.
                                    List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "2").ToList();
                                    // As in the index 0 3A block, only lsTotals[0] is read, so a
                                    // second row "2" is ignored.
                                    if (lsTotals.Count > 0)
                                    {

                                        // Amounts follow the same rule as elsewhere: blank becomes
                                        // "0.00", and other values are parsed and rounded to two
                                        // decimals.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "3A.2",
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                            // For index 3, rows "1" to "3" of 3C are saved.
                            if (tbl_SahajSugam_3C.Items.Count > 0)
                            {
                                // The shared 3C grid is cast here for index 3.
                                List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_3C.ItemsSource;
                                // An empty 3C list adds nothing for index 3.
                                if (ls3Formnfas.Count > 0)
                                {
                                    // Only the exact texts "1", "2" and "3" are kept, so at most
                                    // "3C.1" to "3C.3" are saved, plus any duplicates.
                                    List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "1" || x.SNO == "2" || x.SNO == "3").ToList();
                                    // No match leaves the list unchanged before the shared 4A to 8
                                    // blocks run.
                                    if (lsTotals.Count > 0)
                                    {
                                        // Each kept row, duplicates included, becomes one entry in
                                        // grid order.
                                        foreach (var lst3cnfs in lsTotals)
                                        {
                                            // Example: row "1" with TaxableValue "90" and Cess
                                            // "0.5" is saved as "3C.1" with "90.00" and "0.50".
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "3C." + lst3cnfs.SNO,
                                                TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Index 6 uses the same grids as index 3 but saves different row
                            // numbers.
                            StrError = "Sugam RET-3";
                            // Index 6 reads the same 3A grid as index 3, so its contents are
                            // whatever that shared grid currently holds.
                            if (tbl_SahajSugam_3A.Items.Count > 0)
                            {
                                // The cast is the same as for index 3 and fails the same way if
                                // the bound type differs.
                                List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_3A.ItemsSource;
                                // An empty list writes no "3A.3" entry.
                                if (ls3Formnfas.Count > 0)
                                {
                                    // For index 6 the 3A total is row "3", saved as "3A.3".
                                    List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "3").ToList();
                                    // When no row "3" exists, 3A adds nothing for index 6.
                                    if (lsTotals.Count > 0)
                                    {
                                        // Only the first row "3" is read. Its five amounts are
                                        // copied with the blank-to-"0.00" rule.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "3A.3",
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lsTotals[0].Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lsTotals[0].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                            // The 3C grid shared with index 3 is read here for index 6.
                            if (tbl_SahajSugam_3C.Items.Count > 0)
                            {
                                // The bound list must again be a List<DGVGSTNormalForm>.
                                List<DGVGSTNormalForm> ls3Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_3C.ItemsSource;
                                // An empty 3C list adds nothing before the shared blocks.
                                if (ls3Formnfas.Count > 0)
                                {
                                    // For index 6, rows "3" to "5" of 3C are saved, not "1" to
                                    // "3".
                                    List<DGVGSTNormalForm> lsTotals = ls3Formnfas.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5").ToList();
                                    // No match means no 3C entries for index 6.
                                    if (lsTotals.Count > 0)
                                    {
                                        // Matches are added in grid order, one entry each.
                                        foreach (var lst3cnfs in lsTotals)
                                        {
                                            // Example: row "4" with CGST "18" is saved as "3C.4"
                                            // with CGST "18.00".
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "3C." + lst3cnfs.SNO,
                                                TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst3cnfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst3cnfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        // From here on, the tables are saved the same way for indexes 3 and 6.
                        if (tbl_SahajSugam_4A.Items.Count > 0)
                        {
                            // This block runs for both indexes 3 and 6, after the 3A and 3C rows
                            // of whichever branch ran. Its entries therefore follow those rows in
                            // the list.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_4A.ItemsSource;
                            // An empty 4A list adds nothing for either label.
                            if (ls4Formnfas.Count > 0)
                            {
                                // From 4A only rows "4" and "6" are saved for these returns,
                                // unlike rows "4", "10" and "11" for index 0.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "4" || x.SNO == "6").ToList();
                                // No match means no "4A" entries for these returns.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row becomes one "4A.n" entry, in grid order.
                                    foreach (var lst44anfs in lsTotals)
                                    {
                                        // Rows are saved as "4A.4" and "4A.6" with all five amount
                                        // columns.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4A." + lst44anfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst44anfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44anfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44anfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44anfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44anfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44anfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44anfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44anfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst44anfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44anfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // 4B is read after 4A, so its entries follow the 4A entries in the saved
                        // list.
                        if (tbl_SahajSugam_4B.Items.Count > 0)
                        {
                            // The 4B grid must be bound to a List<DGVGSTNormalForm>.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_4B.ItemsSource;
                            // An empty 4B list skips the numeric filter, so no SNO is parsed.
                            if (ls4Formnfas.Count > 0)
                            {
                                // 4B here uses the numeric filter, so every SNO in the grid must
                                // be numeric. It keeps rows 0 to 4, where index 0 picks rows "2"
                                // to "5" by string.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // Kept rows are those whose SNO parses to 0 to 4. "1" becomes
                                // "4B.1", and a zero-led "02" becomes "4B.02".
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row is added once, in grid order.
                                    foreach (var lst44bNfs in lsTotals)
                                    {
                                        // All five amount columns are copied under their saved
                                        // names, with blanks written as "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4B." + lst44bNfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst44bNfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44bNfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44bNfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44bNfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44bNfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44bNfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44bNfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44bNfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst44bNfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44bNfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // The shared 4D grid is cast for both labels.
                        if (tbl_SahajSugam_4D.Items.Count > 0)
                        {
                            // The grid must hold DGVGSTNormalForm rows, or the cast throws.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_4D.ItemsSource;
                            // An empty list adds nothing from 4D.
                            if (ls4Formnfas.Count > 0)
                            {
                                // Only rows "1" and "2" of 4D are saved.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => x.SNO == "1" || x.SNO == "2").ToList();
                                // No match means no "4D" entries.
                                if (lsTotals.Count > 0)
                                {
                                    // Each match becomes one entry, in grid order.
                                    foreach (var lst44dNfs in lsTotals)
                                    {
                                        // Saved as "4D.1" and "4D.2" with all five amount columns.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4D." + lst44dNfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst44dNfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44dNfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44dNfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44dNfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44dNfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44dNfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst44dNfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44dNfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(lst44dNfs.Cess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst44dNfs.Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                        // The shared table 5 grid is read for both labels.
                        if (tbl_SahajSugam_5.Items.Count > 0)
                        {
                            // The cast requires a List<DGVGSTNormalForm>.
                            List<DGVGSTNormalForm> ls5Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_5.ItemsSource;
                            // An empty table 5 list adds nothing.
                            if (ls5Formnfas.Count > 0)
                            {
                                // As with index 0, table 5 is saved without Cess.
                                List<DGVGSTNormalForm> lsTotals = ls5Formnfas.Where(x => x.SNO == "1" || x.SNO == "2").ToList();
                                // No row "1" or "2" means no "5.n" entries.
                                if (lsTotals.Count > 0)
                                {
                                    // Each match is added once, in grid order.
                                    foreach (var lst55nfs in lsTotals)
                                    {
                                        // Only TaxableValue, IGST, CGST and SGST are set. Cess
                                        // keeps DGVGSTNormalForm's default.
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "5." + lst55nfs.SNO,
                                            TaxableValue = string.IsNullOrWhiteSpace(Convert.ToString(lst55nfs.TaxableValue)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst55nfs.TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(lst55nfs.Integratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst55nfs.Integratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(lst55nfs.Centraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst55nfs.Centraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(lst55nfs.StateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst55nfs.StateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                        });
                                    }
                                }
                            }
                        }
                        // The shared table 6 grid is read for both labels.
                        if (tbl_SahajSugam_6.Items.Count > 0)
                        {
                            // The bound list must be a List<DGVGSTNormalForm>, or the cast ends
                            // the save.
                            List<DGVGSTNormalForm> ls6Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_6.ItemsSource;
                            // An empty list skips the numeric filter and the late-fee split.
                            if (ls6Formnfas.Count > 0)
                            {
                                // The numeric filter applies, and only row "1" carries late fee.
                                List<DGVGSTNormalForm> lsTotals = ls6Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // When nothing parses below 5, table 6 adds no entries.
                                if (lsTotals.Count > 0)
                                {
                                    // A kept row such as "01" passes the filter but fails the
                                    // exact "1" test, so it gets interest only.
                                    foreach (var lst66nfs in lsTotals)
                                    {
                                        // Row "1" adds the CGST and SGST late fee. The other rows
                                        // save interest only.
                                        if (lst66nfs.SNO == "1")
                                        {
                                            // Row "1" writes six fields: the four interest heads,
                                            // plus LateFeeCGST and LateFeeSGST.
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "6." + lst66nfs.SNO,
                                                InterestIGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestIntegratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestIntegratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCess = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),

                                                LateFeeCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.LateFeeCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.LateFeeCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                LateFeeSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.LateFeeStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.LateFeeStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                            });
                                        }
                                        else
                                        {
                                            // The other kept rows write only the four interest
                                            // heads. LateFeeCGST and LateFeeSGST keep their
                                            // defaults rather than "0.00".
                                            varNormalForm.Add(new DGVGSTNormalForm
                                            {
                                                SNO = "6." + lst66nfs.SNO,
                                                InterestIGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestIntegratedtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestIntegratedtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestCentraltax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestCentraltax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestSGST = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestStateUTtax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestStateUTtax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                                InterestCess = string.IsNullOrWhiteSpace(Convert.ToString(lst66nfs.InterestCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst66nfs.InterestCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        // The shared table 7 grid is read for both labels.
                        if (tbl_SahajSugam_7.Items.Count > 0)
                        {
                            // The cast requires DGVGSTNormalForm rows that carry the paid-in-cash
                            // columns.
                            List<DGVGSTNormalForm> ls7Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_7.ItemsSource;
                            // An empty list adds nothing, and no SNO is parsed.
                            if (ls7Formnfas.Count > 0)
                            {
                                // The numeric filter applies. The paid-in-cash columns are renamed
                                // to TaxCess, Interest and LateFee.
                                List<DGVGSTNormalForm> lsTotals = ls7Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // No kept rows means no "7.n" entries.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row becomes one entry, in grid order.
                                    foreach (var lst77nfs in lsTotals)
                                    {
                                        // Example: row "3" with PaidinCashLateFee "25" is saved as
                                        // "7.3" with LateFee "25.00". Blank columns are written as
                                        // "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "7." + lst77nfs.SNO,
                                            TaxAlreadyPaidRC = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.TaxAlreadyPaidRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.TaxAlreadyPaidRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxAlreadyPaidOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.TaxAlreadyPaidOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.TaxAlreadyPaidOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            AdjNegtiveRC = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.AdjNegtiveRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.AdjNegtiveRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            AdjNegtiveOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.AdjNegtiveOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.AdjNegtiveOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxCess = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.PaidinCashTaxCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.PaidinCashTaxCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Interest = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.PaidinCashInterest)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.PaidinCashInterest).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            LateFee = string.IsNullOrWhiteSpace(Convert.ToString(lst77nfs.PaidinCashLateFee)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst77nfs.PaidinCashLateFee).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))

                                        });

                                    }
                                }
                            }
                        }
                        // The shared table 8 grid is read for both labels, after table 7.
                        if (tbl_SahajSugam_8.Items.Count > 0)
                        {
                            // The bound list must be a List<DGVGSTNormalForm>.
                            List<DGVGSTNormalForm> ls8Formnfas = (List<DGVGSTNormalForm>)tbl_SahajSugam_8.ItemsSource;
                            // An empty table 8 list ends collection for indexes 3 and 6.
                            if (ls8Formnfas.Count > 0)
                            {
                                // The numeric filter applies. Tax, Interest, Penalty, Fee and
                                // Other are saved for rows 0 to 4.
                                List<DGVGSTNormalForm> lsTotals = ls8Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // No kept rows means no "8.n" entries.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row is added once, in grid order.
                                    foreach (var lst88nfs in lsTotals)
                                    {
                                        // Example: row "1" with Penalty "40" and a blank Other is
                                        // saved as "8.1" with Penalty "40.00" and Other "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "8." + lst88nfs.SNO,
                                            Tax = string.IsNullOrWhiteSpace(Convert.ToString(lst88nfs.Tax)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst88nfs.Tax).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Interest = string.IsNullOrWhiteSpace(Convert.ToString(lst88nfs.Interest)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst88nfs.Interest).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Penalty = string.IsNullOrWhiteSpace(Convert.ToString(lst88nfs.Penalty)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst88nfs.Penalty).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Fee = string.IsNullOrWhiteSpace(Convert.ToString(lst88nfs.Fee)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst88nfs.Fee).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Other = string.IsNullOrWhiteSpace(Convert.ToString(lst88nfs.Other)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst88nfs.Other).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 9)
                    {
                        // Index 9 is the payment form. Its label depends on iTypeofPMTReturn: 1
                        // gives the Sahaj label, 2 gives the Sugam label, and any other value
                        // keeps the Normal label.
                        StrError = "GST Normal PMT-08";
                        // iTypeofPMTReturn is read only to choose the label. The rows collected
                        // below are the same whichever label is used.
                        if (_Statuatoryreturns.iTypeofPMTReturn == 1)
                        {
                            // With a value of 1, the label is replaced before any rows are read.
                            StrError = "GST Sahaj PMT-08";
                        }
                        else if (_Statuatoryreturns.iTypeofPMTReturn == 2)
                        {
                            // With a value of 2, the label is replaced in the same way. Any other
                            // value keeps the label set above.
                            StrError = "GST Sugam PMT-08";
                        }
                        // The payment form saves table 4 rows as "4.n", using the same
                        // paid-in-cash mapping as table 7.
                        if (tbl_PMT_4.Items.Count > 0)
                        {
                            // tbl_PMT_4 must be bound to a List<DGVGSTNormalForm>, like the return
                            // tables.
                            List<DGVGSTNormalForm> ls4Formnfas = (List<DGVGSTNormalForm>)tbl_PMT_4.ItemsSource;
                            // An empty list skips the filter, and the save then runs with no rows.
                            if (ls4Formnfas.Count > 0)
                            {
                                // The numeric filter applies here too. A non-numeric SNO anywhere
                                // in the grid aborts the save.
                                List<DGVGSTNormalForm> lsTotals = ls4Formnfas.Where(x => (Convert.ToUInt32(x.SNO) < 5)).ToList();
                                // No kept rows means an empty list is passed to the save under the
                                // chosen label.
                                if (lsTotals.Count > 0)
                                {
                                    // Each kept row becomes one "4.n" entry, in grid order.
                                    foreach (var lst888nfs in lsTotals)
                                    {
                                        // Example: row "2" with TaxAlreadyPaidRC "60" and a blank
                                        // PaidinCashInterest is saved as "4.2" with
                                        // TaxAlreadyPaidRC "60.00" and Interest "0.00".
                                        varNormalForm.Add(new DGVGSTNormalForm
                                        {
                                            SNO = "4." + lst888nfs.SNO,
                                            TaxAlreadyPaidRC = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.TaxAlreadyPaidRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.TaxAlreadyPaidRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxAlreadyPaidOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.TaxAlreadyPaidOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.TaxAlreadyPaidOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            AdjNegtiveRC = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.AdjNegtiveRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.AdjNegtiveRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            AdjNegtiveOtherRC = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.AdjNegtiveOtherRC)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.AdjNegtiveOtherRC).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            TaxCess = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.PaidinCashTaxCess)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.PaidinCashTaxCess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            Interest = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.PaidinCashInterest)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.PaidinCashInterest).ToString("F02", System.Globalization.CultureInfo.InvariantCulture)),
                                            LateFee = string.IsNullOrWhiteSpace(Convert.ToString(lst888nfs.PaidinCashLateFee)) == true ? "0.00" : Convert.ToString(Convert.ToDecimal(lst888nfs.PaidinCashLateFee).ToString("F02", System.Globalization.CultureInfo.InvariantCulture))
                                        });
                                    }
                                }
                            }
                        }
                    }
                    // The save runs only when a branch above set a label. It still runs when
                    // varNormalForm is empty, for example when all the grids are empty.
                    if (!string.IsNullOrEmpty(StrError))
                    {
                        // The company, label, year, tag and period range identify the record being
                        // saved. A positive result counts as success, and failure details come
                        // back through sError.
                        int f = objNGR.SaveGSTNormalForm(iCompId, StrError, _Statuatoryreturns.sYear, _Statuatoryreturns.iTag, _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, varNormalForm, ref sError);
                        // Only a positive f counts as success. A zero or negative f with an empty
                        // sError falls through to return true, and bEdited stays set.
                        if (f > 0)
                        {
                            // bEdited is cleared only on success, so a failed save leaves the
                            // edits marked for the next attempt.
                            bEdited = false;
                            // The success box is shown while still inside the using block, so the
                            // cursor override is disposed only after Show returns.
                            FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            // The error is shown and false is returned only when the save layer
                            // filled in sError.
                            if (!string.IsNullOrEmpty(sError))
                            {
                                // sError is a member passed by ref, and this method does not reset
                                // it before the call. The text shown is whatever it holds after
                                // the save returns.
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                // Returning here leaves bEdited set and leaves through the using
                                // block, which disposes the cursor override.
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box is shown first and the log is written after it. Either way, the
                // method reports false to its caller.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The log line holds the time, the method name and the exception message only.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " " + "[grdNewGSTReturns] SaveEditFields : " + ex.Message);
                // By the time this catch runs, the using block has already been disposed. Any rows
                // collected so far are dropped unsaved, and bEdited stays set.
                return false;
            }
            // This return is reached when nothing was edited, after a save, or when no label was
            // set.
            return true;
        }
        #endregion Functions
    }
}

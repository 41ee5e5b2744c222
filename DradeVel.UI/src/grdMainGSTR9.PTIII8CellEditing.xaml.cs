/*
 * Handles committed edits in the PTIII8 tax grid. It reads the edited text box, strips spaces and
 * parses the amount. For the CGST, SGST, IGST and Cess columns, it writes the amount as a
 * two-decimal invariant-culture string into the _lstPTIII8 row whose SNO letter matches the edited
 * grid row. Edits on rows E, F and J (grid rows 4, 5, 9) also recompute row K's value in that
 * column as their sum and rebind the grid, while rows H and I (grid rows 7, 8) are stored with no
 * total and no rebind. Any exception is shown in a message box and appended to a log file.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.Script.Serialization;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using Newtonsoft.Json.Linq;

using DradeVel.DataStructs;
using Newtonsoft.Json;
using System.Windows.Controls.DataVisualization;
using System.Windows.Media.Effects;
using Focus.Masters.DataStructs;
using FControls;
using Focus.Transactions.UI;
using Focus.Common.DataStructs;
using System.IO.Compression;
using System.Data.OleDb;
using winform = System.Windows.Forms;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// WPF raises this event before the cell's binding pushes the edited value to the item, so
        /// the amount is taken from the editing TextBox rather than from the row object.
        /// </summary>
        private void dgPTIII8_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Only committed edits are processed; a cancelled edit leaves both the lists and
                // the bEdited flag unchanged.
                if (e.EditAction == System.Windows.Controls.DataGridEditAction.Commit)
                {
                    // Only bound columns expose a Binding whose Path gives the property name
                    // compared below; any other column type fails the cast and the edit is
                    // ignored.
                    var column = e.Column as DataGridBoundColumn;
                    if (column != null)
                    {
                        // rowIndex is the row's position in the grid, so the fixed mapping below
                        // (4 to E, 5 to F, 7 to H, 8 to I, 9 to J) holds only while _lstPTIII8
                        // keeps its rows in that order.
                        var rowIndex = e.Row.GetIndex();
                        // The binding path is the item property behind the column, matched below
                        // against the names CGST, SGST, IGST and Cess.
                        var name = (column.Binding as Binding).Path.Path;
                        // The editing element is cast straight to TextBox, and its Text and
                        // SelectedText are read directly in the steps below.
                        var txt = e.EditingElement as TextBox;

                        // bEdited is a field shared with the rest of the partial class; it is set
                        // to true only when no text is selected at the moment of commit, and it is
                        // never reset here.
                        if (txt.SelectedText == "")
                        {
                            bEdited = true;
                        }

                        // Only space characters are removed, so an entry typed as "1 250.50"
                        // reaches the parser as "1250.50".
                        string strcellValue = txt.Text.Replace(" ", "");

                        // Rows 4, 5 and 9 are the rows whose values feed the K total; rows 7 and 8
                        // are handled separately further down.
                        if (rowIndex == 4 || rowIndex == 5 || rowIndex == 9)
                        {
                            // Edits to any other column on these rows fall through without
                            // changing either list.
                            if (name == "CGST" || name == "SGST" || name == "IGST" || name=="Cess")
                            {
                                // A blank entry is skipped entirely, so the row keeps whatever
                                // value it held before.
                                if (!string.IsNullOrWhiteSpace(strcellValue))
                                {
                                    decimal dtest = new decimal();

                                    // Parsing uses the current culture, but storage uses "F02"
                                    // with InvariantCulture, so an entry of 12.5 is saved as
                                    // "12.50" with a dot whatever the machine's culture.
                                    if (decimal.TryParse(strcellValue, out dtest))
                                    {


                                        // The working copy is built from clones, and the grid is
                                        // rebound below to _lstPTIII8 itself. Every change is
                                        // written to both lists so they stay in step.
                                        List<DGVGSTR9> objgsttmp = new List<DGVGSTR9>();
                                        // Each row is cloned into objgsttmp, and the K total below
                                        // is summed from these clones.
                                        foreach (var item in this._lstPTIII8)
                                        {
                                            objgsttmp.Add(item.Clone());
                                        }

                                        // Each column branch follows the same pattern: write the
                                        // edited row in both lists, then rebuild K for that column
                                        // only.
                                        if (name == "CGST")
                                        {
                                            if (rowIndex == 4)
                                            {
                                                // ToList()[0] takes the first row with SNO "E"; if
                                                // the list has no such row, the indexing throws and
                                                // the catch block reports it.
                                                objgsttmp.Where(x => x.SNO == "E").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "E").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 5)
                                            {
                                                objgsttmp.Where(x => x.SNO == "F").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "F").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 9)
                                            {
                                                objgsttmp.Where(x => x.SNO == "J").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "J").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }

                                            // K is recomputed only when a K row exists; without
                                            // one, only the edited row changes.
                                            if(objgsttmp.Where(x => x.SNO == "K").ToList().Count() > 0)
                                            {
                                                decimal detailsNotPreviouslyReturned;

                                                // The stored strings are read back with
                                                // InvariantCulture to match how they were written.
                                                // For example, E "100.00", F "50.50" and J "0.00"
                                                // give 150.50, which is stored in K as "150.50". A
                                                // value that is not a number throws a
                                                // FormatException, which the catch block reports.
                                                detailsNotPreviouslyReturned = objgsttmp.Where(x => x.SNO == "E" || x.SNO == "F" || x.SNO == "J").ToList().Sum(x => Convert.ToDecimal(x.CGST, CultureInfo.InvariantCulture));

                                                // The total is written into both the clone and the
                                                // bound list, so the two stay equal for K.
                                                objgsttmp.Where(x => x.SNO == "K").ToList()[0].CGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "K").ToList()[0].CGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (name == "SGST")
                                        {
                                            // SGST follows the same steps as CGST: store the
                                            // edited row, then rebuild K's SGST.
                                            if (rowIndex == 4)
                                            {
                                                objgsttmp.Where(x => x.SNO == "E").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "E").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 5)
                                            {
                                                objgsttmp.Where(x => x.SNO == "F").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "F").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 9)
                                            {
                                                objgsttmp.Where(x => x.SNO == "J").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "J").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }

                                            if (objgsttmp.Where(x => x.SNO == "K").ToList().Count() > 0)
                                            {
                                                decimal detailsNotPreviouslyReturned;

                                                // K's SGST becomes E + F + J, read from the clones,
                                                // which already hold the new value.
                                                detailsNotPreviouslyReturned = objgsttmp.Where(x => x.SNO == "E" || x.SNO == "F" || x.SNO == "J").ToList().Sum(x => Convert.ToDecimal(x.SGST, CultureInfo.InvariantCulture));

                                                objgsttmp.Where(x => x.SNO == "K").ToList()[0].SGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "K").ToList()[0].SGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (name == "IGST")
                                        {
                                            // IGST follows the same pattern for rows E, F and J.
                                            if (rowIndex == 4)
                                            {
                                                objgsttmp.Where(x => x.SNO == "E").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "E").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 5)
                                            {
                                                objgsttmp.Where(x => x.SNO == "F").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "F").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 9)
                                            {
                                                objgsttmp.Where(x => x.SNO == "J").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "J").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }

                                            if (objgsttmp.Where(x => x.SNO == "K").ToList().Count() > 0)
                                            {
                                                decimal detailsNotPreviouslyReturned;

                                                // For example, an IGST of 200 on E, with F and J at
                                                // "0.00", makes K "200.00".
                                                detailsNotPreviouslyReturned = objgsttmp.Where(x => x.SNO == "E" || x.SNO == "F" || x.SNO == "J").ToList().Sum(x => Convert.ToDecimal(x.IGST, CultureInfo.InvariantCulture));

                                                objgsttmp.Where(x => x.SNO == "K").ToList()[0].IGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "K").ToList()[0].IGST = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (name == "Cess")
                                        {
                                            // Cess follows the same pattern as the other three tax
                                            // columns.
                                            if (rowIndex == 4)
                                            {
                                                objgsttmp.Where(x => x.SNO == "E").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "E").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 5)
                                            {
                                                objgsttmp.Where(x => x.SNO == "F").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "F").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 9)
                                            {
                                                objgsttmp.Where(x => x.SNO == "J").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "J").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }

                                            if (objgsttmp.Where(x => x.SNO == "K").ToList().Count() > 0)
                                            {
                                                decimal detailsNotPreviouslyReturned;

                                                // K's Cess is rebuilt from the three source rows
                                                // after the edited row has been written.
                                                detailsNotPreviouslyReturned = objgsttmp.Where(x => x.SNO == "E" || x.SNO == "F" || x.SNO == "J").ToList().Sum(x => Convert.ToDecimal(x.Cess, CultureInfo.InvariantCulture));

                                                objgsttmp.Where(x => x.SNO == "K").ToList()[0].Cess = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII8.Where(x => x.SNO == "K").ToList()[0].Cess = detailsNotPreviouslyReturned.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }

                                        // The ItemsSource is cleared before it is reassigned so
                                        // the grid drops its old items and shows the recalculated
                                        // total. Afterwards the grid is bound to _lstPTIII8, not
                                        // to the cloned list.
                                        dgPTIII8.ItemsSource = null;
                                        dgPTIII8.ItemsSource = _lstPTIII8;
                                    }
                                    else
                                    {
                                        // Text that does not parse, such as "12a", is replaced
                                        // with "0.00" in the box, and nothing is written to the
                                        // lists in this branch.
                                        txt.Text = "0.00";
                                    }
                                }
                            }
                        }
                        else if (rowIndex == 7 || rowIndex == 8)
                        {
                            // As with the first group of rows, edits to columns other than the
                            // four tax columns are ignored.
                            if (name == "CGST" || name == "SGST" || name == "IGST" || name == "Cess")
                            {
                                if (!string.IsNullOrWhiteSpace(strcellValue))
                                {
                                    decimal dtest = new decimal();

                                    // The same current-culture parse and invariant "F02" format
                                    // are used as for the E, F and J rows.
                                    if (decimal.TryParse(strcellValue, out dtest))
                                    {
                                        if (name == "CGST")
                                        {
                                            // For example, typing 75 in the CGST cell of grid row
                                            // 7 stores "75.00" in row H's CGST.
                                            if (rowIndex == 7)
                                                _lstPTIII8.Where(x => x.SNO == "H").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            else if (rowIndex == 8)
                                                _lstPTIII8.Where(x => x.SNO == "I").ToList()[0].CGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        else if (name == "SGST")
                                        {
                                            if (rowIndex == 7)
                                                _lstPTIII8.Where(x => x.SNO == "H").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            else if (rowIndex == 8)
                                                _lstPTIII8.Where(x => x.SNO == "I").ToList()[0].SGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        else if (name == "IGST")
                                        {
                                            // IGST on rows 7 and 8 follows the same mapping.
                                            if (rowIndex == 7)
                                                _lstPTIII8.Where(x => x.SNO == "H").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            else if (rowIndex == 8)
                                                _lstPTIII8.Where(x => x.SNO == "I").ToList()[0].IGST = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        else if (name == "Cess")
                                        {
                                            // Cess on rows 7 and 8 follows the same mapping.
                                            if (rowIndex == 7)
                                                _lstPTIII8.Where(x => x.SNO == "H").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            else if (rowIndex == 8)
                                                _lstPTIII8.Where(x => x.SNO == "I").ToList()[0].Cess = dtest.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                    }
                                    else
                                    {
                                        // Unparsable text is reset to "0.00" in the box, and the
                                        // list is not touched here.
                                        txt.Text = "0.00";
                                    }
                                }
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is shown to the user under the "Focus8GST"
                // caption rather than being rethrown.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The same message is appended to Focus8GSTUI.log, with a timestamp and the form
                // and handler name, so the failure can be traced later.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] dgPTIII8_CellEditEnding : " + ex.Message);
            }
        }
    }
}

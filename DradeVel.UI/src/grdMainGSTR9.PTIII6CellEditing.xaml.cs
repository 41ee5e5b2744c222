/*
 * Handles committed cell edits in the dgPTIII6 data grid, whose rows are DGVGSTR9 items identified
 * by SNO letters. An amount typed into one of six fixed grid rows is parsed as a decimal and
 * written as a two-decimal invariant string to the matching SNO row in the shared _lstPTIII6 list.
 * The derived rows I, J, N and O of the edited column are then recomputed, and the grid is rebound
 * to that list. Certain row and column pairs are blocked and reset to zero. Any exception is
 * reported in a message box and a log file. The handler depends on the grid row order matching the
 * SNO layout and on _lstPTIII6 being populated before editing starts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data;
using System.Web;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Configuration.Assemblies;
using Newtonsoft.Json;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Security.Cryptography;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using System.Globalization;
using FControls;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// Handles a committed edit in the table grid. Blocked cells are forced to zero. Otherwise
        /// a typed amount in an editable row is stored, and the totals for that one column are
        /// rebuilt and the grid is rebound.
        /// </summary>
        private void dgPTIII6_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Everything below runs inside one try block, so an exception from any lookup, cast or
            // conversion ends the handler at that point. Writes already made to the lists before
            // the failure stay in place.
            try
            {
                // Only a committed edit is handled. A cancelled edit leaves the cell and the lists
                // untouched.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    DataGridBoundColumn b;
                    // Only bound columns are processed, because the column's binding path is what
                    // identifies the amount field the edit targets. For any other column type, the
                    // as cast yields null and nothing happens.
                    b = e.Column as DataGridBoundColumn;
                    if (b != null)
                    {
                        int row;
                        // GetIndex gives the row's position among the grid's items. The row
                        // numbers tested below, such as 0, 10 and 19, are these positions and not
                        // SNO letters.
                        row = e.Row.GetIndex();
                        string bname;
                        // The binding path names the amount property on the row item. It is
                        // compared below against the literal names CGST, SGST, IGST and Cess, so a
                        // column bound to any other path is neither blocked nor stored.
                        bname = ((Binding)b.Binding).Path.Path;
                        TextBox cellTextBox;
                        // The text is taken from the editing TextBox because CellEditEnding is
                        // raised before the grid commits the cell's value to the bound item.
                        cellTextBox = e.EditingElement as TextBox;
                        // bEdited is raised only when no text is selected in the editor at commit
                        // time.
                        if (cellTextBox.SelectedText == "")
                        {
                            // This handler only sets bEdited to true and never clears it.
                            bEdited = true;
                        }
                        // Spaces are removed before parsing, so "1 000" is read as 1000.
                        string v = cellTextBox.Text.Replace(" ", "");
                        // bZero gathers the blocked-cell checks so that a single flag decides
                        // between resetting the cell and storing its value.
                        bool bZero = false;
                        // Rows 10, 11 and 12 do not accept CGST or SGST, and rows 17 and 18 do not
                        // accept Cess. This check runs before the editable-row test, so rows 17
                        // and 18 still store their other three columns.
                        if (row == 10 || row == 11 || row == 12)
                        {
                            // Rows 10 to 12 are outside the editable set tested further down. For
                            // these rows, blocking only changes what the cell shows, and their
                            // other columns are neither reset nor stored here.
                            if (bname == "CGST" || bname == "SGST")
                            {
                                bZero = true;
                            }
                        }
                        if (row == 17 || row == 18)
                        {
                            if (bname == "Cess")
                            {
                                bZero = true;
                            }
                        }
                        // A blocked cell only has its text set to 0. This handler writes nothing
                        // to either list for it, and no totals are recalculated.
                        if (bZero)
                        {
                            // The editing text is overwritten before the commit finishes. For
                            // example, 500 typed into row 11's CGST column is shown as 0.
                            cellTextBox.Text = "0";
                        }
                        else if (row == 0 || row == 13 || row == 14 || row == 17 || row == 18 || row == 19)
                        {
                            // Only the four amount columns of the six editable rows reach the
                            // store. Any other column in these rows is ignored by this handler.
                            if (bname == "CGST" || bname == "SGST" || bname == "IGST" || bname == "Cess")
                            {
                                // Blank or whitespace-only input skips both the store and the
                                // recalculation.
                                if (!string.IsNullOrWhiteSpace(v))
                                {
                                    // TryParse assigns d on both success and failure, leaving it
                                    // at 0 when parsing fails. The parsed value is used only in
                                    // the success branch.
                                    decimal d;
                                    d = 0;
                                    // The value is parsed with the current culture and stored with
                                    // the invariant culture to two decimals. For example, 1234.5
                                    // is stored as "1234.50".
                                    if (decimal.TryParse(v, out d))
                                    {
                                        // lstLocal is built afresh on every stored edit and is
                                        // dropped when the handler returns. Only _lstPTIII6 keeps
                                        // the results.
                                        List<DGVGSTR9> lstLocal;
                                        lstLocal = new List<DGVGSTR9>();
                                        // The rows are cloned into a new list for the totals below.
                                        // Each value is written to both lstLocal and _lstPTIII6 so
                                        // the stored list and the working copy hold the same numbers.
                                        foreach (DGVGSTR9 obj in _lstPTIII6)
                                        {
                                            // One clone is added per row, in the same order as
                                            // _lstPTIII6.
                                            lstLocal.Add(obj.Clone());
                                        }
                                        // The column branch is chosen by binding path. Within it,
                                        // the grid row selects which SNO row receives the value,
                                        // and the editable-row check above keeps any other row
                                        // from getting here.
                                        if (bname == "CGST")
                                        {
                                            // Grid row indexes map to SNO codes as 0 to A, 13 to
                                            // G, 14 to H, 17 to K, 18 to L and 19 to M. This
                                            // relies on the rows being displayed in that fixed
                                            // order.
                                            if (row == 0)
                                            {
                                                // Where followed by ToList()[0] takes the first row
                                                // with that SNO. If no row has that SNO, indexing
                                                // the empty list throws and the catch block reports
                                                // it. If several rows share an SNO, only the first
                                                // is updated.
                                                lstLocal.Where(x => x.SNO == "A").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                // The same formatted value is written into
                                                // _lstPTIII6 so the edit outlasts lstLocal. A typed
                                                // 7 is stored as "7.00".
                                                _lstPTIII6.Where(x => x.SNO == "A").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 13)
                                            {
                                                // Grid row 13 feeds G, which lies inside the B to H
                                                // range, so this edit changes I, J and O below.
                                                lstLocal.Where(x => x.SNO == "G").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "G").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 14)
                                            {
                                                lstLocal.Where(x => x.SNO == "H").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "H").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 17)
                                            {
                                                lstLocal.Where(x => x.SNO == "K").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "K").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 18)
                                            {
                                                lstLocal.Where(x => x.SNO == "L").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "L").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 19)
                                            {
                                                lstLocal.Where(x => x.SNO == "M").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "M").ToList()[0].CGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            if (lstLocal.Where(x => x.SNO == "I").ToList().Count() > 0)
                                            {
                                                decimal dtemp;
                                                dtemp = 0;
                                                dtemp = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "B" || x.SNO == "C" || x.SNO == "D" || x.SNO == "E" || x.SNO == "F" || x.SNO == "G" || x.SNO == "H").ToList().Sum(x => Convert.ToDecimal(x.CGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "I").ToList()[0].CGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "I").ToList()[0].CGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp1;
                                                dtemp1 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "A").ToList()[0].CGST, System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "J").ToList()[0].CGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "J").ToList()[0].CGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp2;
                                                // Row N sums rows K, L and M. Row O is then I + N,
                                                // so with I = 400 and N = 75, O becomes 475.00.
                                                dtemp2 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "K" || x.SNO == "L" || x.SNO == "M").ToList().Sum(x => Convert.ToDecimal(x.CGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                // N is recomputed from the current K, L and M on
                                                // every stored edit in this column, whichever row
                                                // was edited.
                                                lstLocal.Where(x => x.SNO == "N").ToList()[0].CGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "N").ToList()[0].CGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "O").ToList()[0].CGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].CGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (bname == "SGST")
                                        {
                                            // This repeats the CGST steps for the SGST column,
                                            // with the same row-to-SNO mapping and the same total
                                            // rules.
                                            if (row == 0)
                                            {
                                                // Apart from the property written, this branch and
                                                // the IGST and Cess branches below match the CGST
                                                // branch line for line. A change to the mapping or
                                                // the total rules has to be made in all four places.
                                                lstLocal.Where(x => x.SNO == "A").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "A").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 13)
                                            {
                                                lstLocal.Where(x => x.SNO == "G").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "G").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 14)
                                            {
                                                lstLocal.Where(x => x.SNO == "H").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "H").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 17)
                                            {
                                                lstLocal.Where(x => x.SNO == "K").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "K").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 18)
                                            {
                                                lstLocal.Where(x => x.SNO == "L").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "L").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 19)
                                            {
                                                lstLocal.Where(x => x.SNO == "M").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "M").ToList()[0].SGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            if (lstLocal.Where(x => x.SNO == "I").ToList().Count() > 0)
                                            {
                                                decimal dtemp;
                                                dtemp = 0;
                                                // Only SGST amounts are summed here. The other three
                                                // columns of I, J, N and O are not touched by an
                                                // SGST edit, so each column's totals are refreshed
                                                // only when that column itself is edited.
                                                dtemp = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "B" || x.SNO == "C" || x.SNO == "D" || x.SNO == "E" || x.SNO == "F" || x.SNO == "G" || x.SNO == "H").ToList().Sum(x => Convert.ToDecimal(x.SGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "I").ToList()[0].SGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "I").ToList()[0].SGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp1;
                                                dtemp1 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "A").ToList()[0].SGST, System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "J").ToList()[0].SGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "J").ToList()[0].SGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp2;
                                                dtemp2 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "K" || x.SNO == "L" || x.SNO == "M").ToList().Sum(x => Convert.ToDecimal(x.SGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "N").ToList()[0].SGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "N").ToList()[0].SGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "O").ToList()[0].SGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].SGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (bname == "IGST")
                                        {
                                            // This repeats the CGST steps for the IGST column.
                                            if (row == 0)
                                            {
                                                // IGST uses the same grid-row-to-SNO mapping. No row
                                                // is blocked for IGST, so all six editable rows can
                                                // store a value.
                                                lstLocal.Where(x => x.SNO == "A").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "A").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 13)
                                            {
                                                lstLocal.Where(x => x.SNO == "G").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "G").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 14)
                                            {
                                                lstLocal.Where(x => x.SNO == "H").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "H").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 17)
                                            {
                                                lstLocal.Where(x => x.SNO == "K").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "K").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 18)
                                            {
                                                lstLocal.Where(x => x.SNO == "L").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "L").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 19)
                                            {
                                                lstLocal.Where(x => x.SNO == "M").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "M").ToList()[0].IGST = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            if (lstLocal.Where(x => x.SNO == "I").ToList().Count() > 0)
                                            {
                                                decimal dtemp;
                                                dtemp = 0;
                                                dtemp = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "B" || x.SNO == "C" || x.SNO == "D" || x.SNO == "E" || x.SNO == "F" || x.SNO == "G" || x.SNO == "H").ToList().Sum(x => Convert.ToDecimal(x.IGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "I").ToList()[0].IGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "I").ToList()[0].IGST = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp1;
                                                dtemp1 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "A").ToList()[0].IGST, System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "J").ToList()[0].IGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "J").ToList()[0].IGST = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp2;
                                                dtemp2 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "K" || x.SNO == "L" || x.SNO == "M").ToList().Sum(x => Convert.ToDecimal(x.IGST, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "N").ToList()[0].IGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "N").ToList()[0].IGST = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "O").ToList()[0].IGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].IGST = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (bname == "Cess")
                                        {
                                            // This repeats the CGST steps for the Cess column.
                                            if (row == 0)
                                            {
                                                // Cess is stored in the same two-decimal invariant
                                                // format as the tax columns, so the totals below can
                                                // parse every row with one culture.
                                                lstLocal.Where(x => x.SNO == "A").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "A").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 13)
                                            {
                                                lstLocal.Where(x => x.SNO == "G").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "G").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 14)
                                            {
                                                lstLocal.Where(x => x.SNO == "H").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "H").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 17)
                                            {
                                                lstLocal.Where(x => x.SNO == "K").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "K").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 18)
                                            {
                                                lstLocal.Where(x => x.SNO == "L").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "L").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else if (row == 19)
                                            {
                                                lstLocal.Where(x => x.SNO == "M").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "M").ToList()[0].Cess = d.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            if (lstLocal.Where(x => x.SNO == "I").ToList().Count() > 0)
                                            {
                                                decimal dtemp;
                                                dtemp = 0;
                                                dtemp = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "B" || x.SNO == "C" || x.SNO == "D" || x.SNO == "E" || x.SNO == "F" || x.SNO == "G" || x.SNO == "H").ToList().Sum(x => Convert.ToDecimal(x.Cess, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "I").ToList()[0].Cess = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "I").ToList()[0].Cess = dtemp.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                decimal dtemp1;
                                                // Every write goes to both lists, so A's Cess value
                                                // read from lstLocal matches the value held in
                                                // _lstPTIII6.
                                                dtemp1 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "A").ToList()[0].Cess, System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "J").ToList()[0].Cess = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "J").ToList()[0].Cess = (dtemp - dtemp1).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);

                                                // N for Cess is recomputed even when the edit was to
                                                // A, G or H, so it also picks up any K, L or M
                                                // values placed in the list since the last
                                                // recalculation.
                                                decimal dtemp2;
                                                dtemp2 = Convert.ToDecimal(lstLocal.Where(x => x.SNO == "K" || x.SNO == "L" || x.SNO == "M").ToList().Sum(x => Convert.ToDecimal(x.Cess, System.Globalization.CultureInfo.InvariantCulture)));
                                                lstLocal.Where(x => x.SNO == "N").ToList()[0].Cess = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "N").ToList()[0].Cess = dtemp2.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                lstLocal.Where(x => x.SNO == "O").ToList()[0].Cess = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                                _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].Cess = (dtemp + dtemp2).ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }
                                        // ItemsSource is cleared before the new list is assigned,
                                        // so the grid rebinds and shows the recalculated totals.
                                        // After this the grid shows _lstPTIII6 itself, so later
                                        // edits reach the list the next edit clones from.
                                        dgPTIII6.ItemsSource = null;
                                        // Assigning a list that may already be the source would
                                        // not register as a change on its own, so the null step
                                        // makes the rebind happen. The rebind happens only after a
                                        // successful parse, never for blocked or blank input.
                                        dgPTIII6.ItemsSource = _lstPTIII6;
                                    }
                                    else
                                    {
                                        // Text that cannot be parsed is replaced with 0.00 on
                                        // screen. The value stored in the lists for this cell is
                                        // not changed here.
                                        cellTextBox.Text = "0.00";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in this handler, such as a missing SNO row or an amount that cannot
                // be converted, is shown to the user and appended to the UI log. The edit itself
                // is not cancelled.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log entry holds the local time in the current culture's format, the class
                // and handler name, and only the exception message, without its stack trace.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] dgPTIII6_CellEditEnding : " + ex.Message);
            }
        }
    }
}

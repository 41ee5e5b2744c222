/*
 * Handles committed edits in the dgPTII4 grid by recalculating dependent rows of _lstPTII4 and
 * pushing tax totals into _lstPTIV9. Grid rows 10 and 11 accept numbers in the TaxableValue, CGST,
 * SGST, IGST and Cess columns. A valid entry is stored with two decimals in the row whose SNO is K
 * or L, and then the same column of row M becomes J + K − (I + L) and row N becomes H + M. For the
 * four tax columns, the new N value also becomes TaxPayable of one _lstPTIV9 row (IGST to A, CGST
 * to B, SGST to C, Cess to D), and dgPTIV9 is rebound. CGST and SGST entries in grid rows 2 and 3
 * are replaced with 0, and any exception is shown in a message box and logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;

#region FocusDBUsing
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Focus.GSTN.API;
using FControls;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Windows.Documents;
using System.Windows.Data;
#endregion

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {

        /// <summary>
        /// Runs when a dgPTII4 cell leaves edit mode. The row is identified by its position in the
        /// grid, not by its SNO, and the column by its binding path. The DGVGSTR9 fields touched
        /// here are strings, so every number is parsed from text and written back as text formatted
        /// with two decimals.
        /// </summary>
        private void DgPTII4_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // A cancelled edit is ignored entirely, so the cell keeps its earlier value and no
                // totals are recalculated.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    // The as-cast yields null for columns that are not DataGridBoundColumn, such
                    // as template columns, and those are skipped.
                    DataGridBoundColumn column = e.Column as DataGridBoundColumn;
                    if (column != null)
                    {
                        // GetIndex returns the row's position among the grid items. The fixed
                        // positions checked below therefore depend on the order of the rows in the
                        // bound list.
                        var rowIndex = e.Row.GetIndex();
                        int LType = 0;
                        // The binding path gives the DGVGSTR9 property being edited, for example
                        // "CGST". The explicit cast to Binding throws if the column uses another
                        // BindingBase type, and that exception is reported by the catch block.
                        string propName = ((Binding)column.Binding).Path.Path;
                        var txt = e.EditingElement as System.Windows.Controls.TextBox;
                        // bEdited is set only when no text is selected in the editor at commit
                        // time, for example after typing over the old value. When text is still
                        // selected, the flag keeps whatever value it had.
                        if (txt.SelectedText == "")
                        {
                            bEdited = true;
                        }
                        var el = e.EditingElement as System.Windows.Controls.TextBox;
                        // el is the same TextBox as txt. Only space characters are stripped, so "1
                        // 250.5" is read as 1250.5, while tabs or other whitespace are kept and
                        // left to the parse.
                        var val = el.Text.Replace(" ", ""); ;
                        // Only grid rows 10 and 11 are recalculated. Row 10's entry is written to
                        // the row with SNO K, and row 11's entry to the row with SNO L.
                        if (rowIndex == 10 || rowIndex == 11)
                        {
                            // Columns not listed here get no handling in rows 10 and 11, and their
                            // text is committed by the grid as typed.
                            if (propName == "TaxableValue" || propName == "CGST" || propName == "SGST" || propName == "IGST" || propName == "Cess")
                            {
                                // A blank entry writes nothing and skips the recalculation, so M,
                                // N and the _lstPTIV9 rows keep their earlier values.
                                if (!string.IsNullOrWhiteSpace(val))
                                {
                                    decimal res = 0.0M;
                                    // The entry is parsed with the current culture, while the
                                    // stored values below are parsed with the invariant culture.
                                    // An entry of "1250.5" gives res = 1250.5, which is stored as
                                    // "1250.50".
                                    if (decimal.TryParse(val, out res))
                                    {
                                        // Each edit works on a clone of every row, and each value
                                        // is written to both the clone and _lstPTII4. The grid is
                                        // then rebound to _lstPTII4, so later edits to any row
                                        // reach the list the next edit clones from.
                                        List<DGVGSTR9> tmpPTII4 = new List<DGVGSTR9>();
                                        foreach (DGVGSTR9 model in _lstPTII4)
                                        {
                                            tmpPTII4.Add(model.Clone());
                                        }
                                        // Each column branch repeats the same steps for its own
                                        // property only: store the entry in K or L, then
                                        // recalculate M and N from that column. Editing CGST
                                        // therefore never changes the TaxableValue totals.
                                        if (propName == "TaxableValue")
                                        {
                                            LType = 3;
                                            if (rowIndex == 10)
                                            {
                                                // Where(...).ToList()[0] updates only the first row
                                                // with SNO K. If no such row exists, indexing throws
                                                // and the catch block reports it. The clone must
                                                // receive the value because M is computed from the
                                                // clone's K and L just below.
                                                tmpPTII4.Where(x => x.SNO == "K").ToList()[0].TaxableValue = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "K").ToList()[0].TaxableValue = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 11)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "L").ToList()[0].TaxableValue = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "L").ToList()[0].TaxableValue = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            // M and N are recalculated only when a row with SNO M
                                            // exists. Rows I, J, K, L, H and N are looked up
                                            // without such a check, and a missing one makes [0]
                                            // throw into the catch block after K or L has already
                                            // been written.
                                            if (tmpPTII4.Where(x => x.SNO == "M").ToList().Count > 0)
                                            {
                                                // Each accumulator starts at 0, so a source row
                                                // whose stored text does not parse adds nothing to
                                                // the total.
                                                decimal FLEI = 0.0M;
                                                decimal FLEJ = 0.0M;
                                                decimal FLEK = 0.0M;
                                                decimal FLEL = 0.0M;
                                                // Stored values were written with the invariant
                                                // "F02" format and are parsed here with the invariant
                                                // culture. A cell that is empty or fails to parse
                                                // counts as 0. TryParse overwrites res, but the
                                                // entered value has already been stored by this
                                                // point.
                                                var tmpVal = tmpPTII4.Where(x => x.SNO == "I").ToList()[0].TaxableValue;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEI = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "J").ToList()[0].TaxableValue;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEJ = res;
                                                }
                                                // K and L are read back from the clone, so the value
                                                // just entered is part of the sum. The row that was
                                                // not edited contributes its stored value.
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "K").ToList()[0].TaxableValue;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEK = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "L").ToList()[0].TaxableValue;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEL = res;
                                                }
                                                // M = J + K − (I + L). For example, I = 100, J =
                                                // 500, K = 50 and L = 20 give 550 − 120 = 430,
                                                // stored as "430.00". The result can be negative:
                                                // with I = 600 it becomes "-70.00".
                                                decimal tot = FLEJ + FLEK - (FLEI + FLEL);
                                                tmpPTII4.Where(x => x.SNO == "M").ToList()[0].TaxableValue = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "M").ToList()[0].TaxableValue = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                decimal HLE = 0.0M;
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "H").ToList()[0].TaxableValue;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    HLE = res;
                                                }
                                                // N = H + M uses tot directly. With H = 1000 and the
                                                // M of 430 above, N becomes "1430.00".
                                                tmpPTII4.Where(x => x.SNO == "N").ToList()[0].TaxableValue = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                // The TaxableValue branch ends after updating N in
                                                // both lists. It sends nothing to _lstPTIV9 and does
                                                // not rebind dgPTIV9.
                                                _lstPTII4.Where(x => x.SNO == "N").ToList()[0].TaxableValue = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (propName == "CGST")
                                        {
                                            // CGST follows the same steps as TaxableValue and then
                                            // copies its N value into _lstPTIV9.
                                            LType = 4;
                                            if (rowIndex == 10)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "K").ToList()[0].CGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "K").ToList()[0].CGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 11)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "L").ToList()[0].CGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "L").ToList()[0].CGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (tmpPTII4.Where(x => x.SNO == "M").ToList().Count > 0)
                                            {
                                                decimal FLEI = 0.0M;
                                                decimal FLEJ = 0.0M;
                                                decimal FLEK = 0.0M;
                                                decimal FLEL = 0.0M;
                                                var tmpVal = tmpPTII4.Where(x => x.SNO == "I").ToList()[0].CGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEI = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "J").ToList()[0].CGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEJ = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "K").ToList()[0].CGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEK = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "L").ToList()[0].CGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEL = res;
                                                }
                                                // The same formula is applied to the CGST column.
                                                // For example, I = 10, J = 90, K = 5 and L = 0 give
                                                // M = "85.00".
                                                decimal tot = FLEJ + FLEK - (FLEI + FLEL);
                                                tmpPTII4.Where(x => x.SNO == "M").ToList()[0].CGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "M").ToList()[0].CGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                decimal HLE = 0.0M;
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "H").ToList()[0].CGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    HLE = res;
                                                }
                                                tmpPTII4.Where(x => x.SNO == "N").ToList()[0].CGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "N").ToList()[0].CGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                // The CGST value of N, already formatted with two
                                                // decimals, is copied as a string into TaxPayable of
                                                // the first _lstPTIV9 row with SNO B. A missing B
                                                // row throws into the catch block.
                                                _lstPTIV9.Where(x => x.SNO == "B").ToList()[0].TaxPayable = tmpPTII4.Where(x => x.SNO == "N").ToList()[0].CGST;
                                                // Clearing ItemsSource before assigning the same
                                                // list again makes dgPTIV9 rebuild its rows.
                                                // Assigning the same reference alone would not count
                                                // as a change of the property, and the list was
                                                // changed in place.
                                                dgPTIV9.ItemsSource = null;
                                                dgPTIV9.ItemsSource = _lstPTIV9;
                                            }
                                        }
                                        else if (propName == "SGST")
                                        {
                                            // SGST repeats the CGST pattern and feeds the
                                            // _lstPTIV9 row with SNO C.
                                            LType = 5;
                                            if (rowIndex == 10)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "K").ToList()[0].SGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "K").ToList()[0].SGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 11)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "L").ToList()[0].SGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "L").ToList()[0].SGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (tmpPTII4.Where(x => x.SNO == "M").ToList().Count > 0)
                                            {
                                                decimal FLEI = 0.0M;
                                                decimal FLEJ = 0.0M;
                                                decimal FLEK = 0.0M;
                                                decimal FLEL = 0.0M;
                                                var tmpVal = tmpPTII4.Where(x => x.SNO == "I").ToList()[0].SGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEI = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "J").ToList()[0].SGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEJ = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "K").ToList()[0].SGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEK = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "L").ToList()[0].SGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEL = res;
                                                }
                                                decimal tot = FLEJ + FLEK - (FLEI + FLEL);
                                                tmpPTII4.Where(x => x.SNO == "M").ToList()[0].SGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "M").ToList()[0].SGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                decimal HLE = 0.0M;
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "H").ToList()[0].SGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    HLE = res;
                                                }
                                                tmpPTII4.Where(x => x.SNO == "N").ToList()[0].SGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "N").ToList()[0].SGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                // The SGST value of N is copied unchanged into row
                                                // C's TaxPayable, and then dgPTIV9 is rebound the
                                                // same way as in the CGST branch.
                                                _lstPTIV9.Where(x => x.SNO == "C").ToList()[0].TaxPayable = tmpPTII4.Where(x => x.SNO == "N").ToList()[0].SGST;
                                                dgPTIV9.ItemsSource = null;
                                                dgPTIV9.ItemsSource = _lstPTIV9;
                                            }
                                        }
                                        else if (propName == "IGST")
                                        {
                                            // IGST repeats the same steps and feeds the _lstPTIV9
                                            // row with SNO A.
                                            LType = 6;
                                            if (rowIndex == 10)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "K").ToList()[0].IGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "K").ToList()[0].IGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 11)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "L").ToList()[0].IGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "L").ToList()[0].IGST = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (tmpPTII4.Where(x => x.SNO == "M").ToList().Count > 0)
                                            {
                                                decimal FLEI = 0.0M;
                                                decimal FLEJ = 0.0M;
                                                decimal FLEK = 0.0M;
                                                decimal FLEL = 0.0M;
                                                var tmpVal = tmpPTII4.Where(x => x.SNO == "I").ToList()[0].IGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEI = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "J").ToList()[0].IGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEJ = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "K").ToList()[0].IGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEK = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "L").ToList()[0].IGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEL = res;
                                                }
                                                decimal tot = FLEJ + FLEK - (FLEI + FLEL);
                                                tmpPTII4.Where(x => x.SNO == "M").ToList()[0].IGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "M").ToList()[0].IGST = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                decimal HLE = 0.0M;
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "H").ToList()[0].IGST;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    HLE = res;
                                                }
                                                tmpPTII4.Where(x => x.SNO == "N").ToList()[0].IGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "N").ToList()[0].IGST = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                // The IGST value of N goes to row A's TaxPayable.
                                                // The order A, B, C, D in _lstPTIV9 thus follows
                                                // IGST, CGST, SGST and Cess.
                                                _lstPTIV9.Where(x => x.SNO == "A").ToList()[0].TaxPayable = tmpPTII4.Where(x => x.SNO == "N").ToList()[0].IGST;
                                                dgPTIV9.ItemsSource = null;
                                                dgPTIV9.ItemsSource = _lstPTIV9;
                                            }
                                        }
                                        else if (propName == "Cess")
                                        {
                                            // Cess stores its entry and recalculates M and N like
                                            // the other columns, and feeds the _lstPTIV9 row with
                                            // SNO D.
                                            if (rowIndex == 10)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "K").ToList()[0].Cess = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "K").ToList()[0].Cess = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (rowIndex == 11)
                                            {
                                                tmpPTII4.Where(x => x.SNO == "L").ToList()[0].Cess = res.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "L").ToList()[0].Cess = res.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (tmpPTII4.Where(x => x.SNO == "M").ToList().Count > 0)
                                            {
                                                decimal FLEI = 0.0M;
                                                decimal FLEJ = 0.0M;
                                                decimal FLEK = 0.0M;
                                                decimal FLEL = 0.0M;
                                                var tmpVal = tmpPTII4.Where(x => x.SNO == "I").ToList()[0].Cess;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEI = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "J").ToList()[0].Cess;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEJ = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "K").ToList()[0].Cess;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEK = res;
                                                }
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "L").ToList()[0].Cess;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    FLEL = res;
                                                }
                                                decimal tot = FLEJ + FLEK - (FLEI + FLEL);
                                                tmpPTII4.Where(x => x.SNO == "M").ToList()[0].Cess = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "M").ToList()[0].Cess = tot.ToString("F02", CultureInfo.InvariantCulture);
                                                decimal HLE = 0.0M;
                                                tmpVal = tmpPTII4.Where(x => x.SNO == "H").ToList()[0].Cess;
                                                if (decimal.TryParse(tmpVal, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
                                                {
                                                    HLE = res;
                                                }
                                                tmpPTII4.Where(x => x.SNO == "N").ToList()[0].Cess = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII4.Where(x => x.SNO == "N").ToList()[0].Cess = (HLE + tot).ToString("F02", CultureInfo.InvariantCulture);
                                                // The Cess value of N becomes row D's TaxPayable,
                                                // and dgPTIV9 is rebound so the new figure is shown.
                                                _lstPTIV9.Where(x => x.SNO == "D").ToList()[0].TaxPayable = tmpPTII4.Where(x => x.SNO == "N").ToList()[0].Cess;
                                                dgPTIV9.ItemsSource = null;
                                                dgPTIV9.ItemsSource = _lstPTIV9;
                                            }
                                        }
                                        // The grid is rebound to _lstPTII4 for every column
                                        // handled above. This makes it show the recomputed M and N
                                        // rows along with the formatted entry.
                                        dgPTII4.ItemsSource = null;
                                        dgPTII4.ItemsSource = _lstPTII4;
                                    }
                                    else
                                    {
                                        // An entry that does not parse, such as "12a", is replaced
                                        // with "0.00" in the editor. CellEditEnding runs before
                                        // the cell value is committed, so the bound property
                                        // receives "0.00". M, N and _lstPTIV9 are not recalculated
                                        // for it.
                                        el.Text = "0.00";
                                    }
                                }
                            }
                        }
                        else if (rowIndex == 2 || rowIndex == 3)
                        {
                            // In grid rows 2 and 3, only the CGST and SGST columns are overridden.
                            // Other columns there are committed as typed.
                            if (propName == "CGST" || propName == "SGST")
                            {
                                // Whatever was typed is replaced with "0" before the commit, so a
                                // committed edit of these cells stores "0" without two-decimal
                                // formatting.
                                el.Text = "0";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised in the handler is caught here and not rethrown. This
                // includes a missing SNO row, a non-TextBox editor or a non-Binding column. Its
                // message is shown with a Hand icon and an OK button.
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The log line passed to FConvert.LogFile holds the current local time, the class
                // name, the handler name and the exception message, with BeldaVikUI.log as the
                // file name.
                global::Focus.Common.DataStructs.FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] " + "DgPTII4_CellEditEnding : " + ex.Message + "");
            }
        }

    }
}

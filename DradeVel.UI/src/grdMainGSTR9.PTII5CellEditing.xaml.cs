/*
 * Recomputes the derived rows of the PTII5 table each time a user commits a cell edit in the
 * dgPTII5 grid. The handler finds the edited column from its binding path and the row from its
 * grid position, then stores the typed amount in the row with SNO J or K. It then derives L from
 * H, I, J and K, M from G and L, and N from M plus rows G and N of the PTII4 table. Rows are found
 * by their SNO text in the shared lists _lstPTII5 and _lstPTII4. Every amount is kept as text, so
 * each figure is parsed before use and written back as invariant two-decimal text.
 */
using FControls;
using Newtonsoft.Json.Linq;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Focus.Common.DataStructs;
using System.IO;
using System.Windows.Data;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {

        /// <summary>
        /// Handles a committed cell edit in the PTII5 grid. A value typed into row 9 or row 10 is
        /// stored in the row with SNO "J" or "K". The handler then recomputes rows "L", "M" and "N"
        /// for the edited column only. In rows 0, 1, 3, 4 and 5, every tax column is forced to zero
        /// while the taxable value stays free. Any exception is shown to the user and logged rather
        /// than rethrown, so a failed commit never crashes the screen.
        /// </summary>
        private void dgPTII5_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The try covers the whole handler. A failed SNO lookup, a failed cast or a missing
            // binding anywhere below ends in the catch block instead of leaving the event handler.
            try
            {
                // The event also fires when an edit is cancelled. Only a commit is handled here,
                // so a cancelled edit writes nothing, recomputes nothing and leaves every row as
                // it was.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    // The as-cast gives null for any column that does not derive from
                    // DataGridBoundColumn, such as a template column. The null test below then
                    // skips such a column entirely, with no recalculation and no zeroing.
                    DataGridBoundColumn column = e.Column as DataGridBoundColumn;

                    if (column != null)
                    {
                        // GetIndex gives the row's position among the grid's displayed items,
                        // counted from zero. Row 9 is therefore the tenth row on screen, and all
                        // the row tests below compare against this position, not against SNO.
                        int RowIndex = e.Row.GetIndex();

                        // The column is identified by its binding path, so the names compared
                        // below must match the DGVGSTR9 property names exactly.
                        String propName = ((column.Binding as Binding).Path).Path;

                        // The event is raised before the edit is committed, so t.Text still holds
                        // the raw text the user typed. Changing t.Text here also changes the value
                        // that the commit then pushes into the bound row.
                        TextBox t = e.EditingElement as TextBox;

                        // bEdited is raised only when no text is selected in the editor at commit
                        // time.
                        if (t.SelectedText == "")
                        {
                            // bEdited is a field of the partial class. This handler only ever sets
                            // it to true and never clears it.
                            bEdited = true;
                        }

                        // Spaces are removed before parsing, so an entry like "1 000" is read as
                        // 1000.
                        var cellText = t.Text.Replace(" ", "");

                        // Rows 9 and 10 are tied to SNO "J" and "K" by their position in the grid.
                        // If the rows are reordered or new ones inserted, this mapping must change
                        // with them.
                        if (RowIndex == 9 || RowIndex == 10)
                        {
                            // Only these five amount columns start a recalculation. An edit to any
                            // other column of rows 9 or 10 passes through with no change and no
                            // rebinding.
                            if (propName == "TaxableValue" || propName == "CGST" || propName == "SGST" || propName == "IGST" || propName == "Cess")
                            {
                                // If the input is empty or only spaces, nothing is recomputed and
                                // the cell keeps whatever was typed.
                                if (!String.IsNullOrWhiteSpace(cellText))
                                {
                                    // d receives the typed amount and is the only value that comes
                                    // from the editor. Every other figure below is read back from
                                    // the stored rows.
                                    decimal d = default(decimal);

                                    // The typed text is parsed with the current culture and
                                    // default number styles. The stored cells below are read with
                                    // the invariant culture, so the separators accepted here
                                    // follow the user's regional settings.
                                    if (decimal.TryParse(cellText, out d))
                                    {
                                        // A fresh list of clones is built on every commit. The
                                        // grid is rebound to _lstPTII5 below, so it redraws from
                                        // the backing list itself. Each write goes to both
                                        // the clone and _lstPTII5, keeping the backing list in
                                        // step with what is displayed.
                                        List<DGVGSTR9> temp = new List<DGVGSTR9>();

                                        // Every row of _lstPTII5 is cloned in order before the new
                                        // amount is written. temp starts as a copy of the values
                                        // as they stood before this edit. It is a local list that
                                        // is never bound or stored, so it is discarded when the
                                        // handler returns.
                                        foreach (var pt3 in _lstPTII5)
                                        {
                                            temp.Add(pt3.Clone());
                                        }

                                        // The five branches below differ only in which column they
                                        // read and write. The formulas for L, M and N are the same
                                        // for TaxableValue, CGST, SGST, IGST and Cess, so any
                                        // change to a formula must be made in all five.
                                        if (propName == "TaxableValue")
                                        {
                                            // The RowIndex test repeats the outer check, so
                                            // exactly one of J or K receives the entered value.
                                            if (RowIndex == 9)
                                            {
                                                // The typed amount replaces the J cell as invariant
                                                // two-decimal text, so an entry of 1500 is stored as
                                                // "1500.00". ToList()[0] takes the first row whose
                                                // SNO is J.
                                                temp.Where(x => x.SNO == "J").ToList()[0].TaxableValue = d.ToString("F02", CultureInfo.InvariantCulture);
                                                // The same text goes into the backing row. That row
                                                // is in the list the grid is rebound to at the end,
                                                // so this write is the one the user finally sees.
                                                _lstPTII5.Where(x => x.SNO == "J").ToList()[0].TaxableValue = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (RowIndex == 10)
                                            {
                                                // Row 10 maps to K in the same way. An entry of
                                                // 250.5 is stored in K as "250.50".
                                                temp.Where(x => x.SNO == "K").ToList()[0].TaxableValue = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "K").ToList()[0].TaxableValue = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }

                                            // This only checks that row L exists. The lookups
                                            // below for H, I, J, K, G, M and N use ToList()[0],
                                            // which throws if any of those rows is missing. The
                                            // catch block at the end then reports that exception.
                                            if (temp.Where(x => x.SNO == "L").ToList().Count() > 0)
                                            {
                                                // h, i, j and k hold the parsed H, I, J and K
                                                // amounts and start at zero. l is only a scratch
                                                // target for each TryParse result and is copied into
                                                // the matching variable when parsing succeeds.
                                                decimal h = default(decimal);
                                                decimal i = default(decimal);
                                                decimal j = default(decimal);
                                                decimal k = default(decimal);
                                                decimal l = default(decimal);

                                                // H is read from the clone. This handler never
                                                // writes H, so the value equals the one in _lstPTII5
                                                // and is an input only.
                                                String text = temp.Where(x => x.SNO == "H").ToList()[0].TaxableValue;

                                                // A cell that is empty or not a number leaves its
                                                // value at zero, so one bad cell never blocks the
                                                // recomputation.
                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    h = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "I").ToList()[0].TaxableValue;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    i = l;
                                                }

                                                l = default(decimal);

                                                // J and K are read back from temp after the edited
                                                // value was written into it. That way the new
                                                // figure, not the previous one, enters L.
                                                text = temp.Where(x => x.SNO == "J").ToList()[0].TaxableValue;

                                                // Only a successful parse copies the result into j.
                                                // A J cell that cannot be read leaves j at zero.
                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    j = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "K").ToList()[0].TaxableValue;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    k = l;
                                                }

                                                // L = I + J - (H + K), with every cell that fails to
                                                // parse counted as zero. For example, H = 100, I =
                                                // 500, J = 20 and K = 30 give L = 520 - 130 =
                                                // 390.00.
                                                decimal R = i + j - (h + k);

                                                // Results are always written with two decimals and
                                                // the invariant culture. This makes the stored text
                                                // use a dot as the separator, e.g. 390 becomes
                                                // "390.00".
                                                temp.Where(x => x.SNO == "L").ToList()[0].TaxableValue = R.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "L").ToList()[0].TaxableValue = R.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal g = default(decimal);

                                                l = default(decimal);

                                                // G, like H and I, is only read here and never
                                                // written, so it serves purely as an input to M.
                                                text = temp.Where(x => x.SNO == "G").ToList()[0].TaxableValue;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    g = l;
                                                }

                                                // M = G + L. With G = 1000 and L = 390, M = 1390.00.
                                                // This must run after L has been computed in the
                                                // same pass, because it uses the fresh R and not the
                                                // stored L text.
                                                decimal MandOut = g + R;

                                                temp.Where(x => x.SNO == "M").ToList()[0].TaxableValue = MandOut.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "M").ToList()[0].TaxableValue = MandOut.ToString("F02", CultureInfo.InvariantCulture);

                                                // NMinP ends up holding PTII4 row G and chk holds
                                                // PTII4 row N. Both stay zero when their cells are
                                                // empty or not numeric.
                                                decimal NMinP = default(decimal);
                                                decimal chk = default(decimal);

                                                l = default(decimal);

                                                // These PTII4 rows are read from the live list and
                                                // not from a clone. Missing rows there throw in the
                                                // same way.
                                                text = _lstPTII4.Where(x => x.SNO == "G").ToList()[0].TaxableValue;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    NMinP = l;
                                                }

                                                l = default(decimal);

                                                // PTII4 row N is read only when a commit happens in
                                                // this grid. Its current text at that moment is what
                                                // enters the N computed below.
                                                text = _lstPTII4.Where(x => x.SNO == "N").ToList()[0].TaxableValue;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    chk = l;
                                                }

                                                // N = PTII4 row N + this table's M - PTII4 row G, so
                                                // this result also depends on the values currently
                                                // held in _lstPTII4. With M = 1390, PTII4 N = 50 and
                                                // PTII4 G = 200, N = 50 + 1390 - 200 = 1240.00.
                                                temp.Where(x => x.SNO == "N").ToList()[0].TaxableValue = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                                // The sum is computed separately for each list from
                                                // the same inputs, so the clone and the backing row
                                                // receive identical text.
                                                _lstPTII5.Where(x => x.SNO == "N").ToList()[0].TaxableValue = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (propName == "CGST")
                                        {
                                            // The CGST branch repeats the TaxableValue steps on
                                            // the CGST column alone. The entry goes into J or K,
                                            // and then L, M and N are rebuilt from CGST cells
                                            // only. The other columns of those rows keep their
                                            // values.
                                            if (RowIndex == 9)
                                            {
                                                temp.Where(x => x.SNO == "J").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "J").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (RowIndex == 10)
                                            {
                                                temp.Where(x => x.SNO == "K").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "K").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }

                                            // The existence check on L guards the whole CGST
                                            // recalculation. When no row L exists, the new CGST
                                            // amount is still stored in J or K, but L, M and N are
                                            // not recomputed.
                                            if (temp.Where(x => x.SNO == "L").ToList().Count() > 0)
                                            {
                                                decimal h = default(decimal);
                                                decimal i = default(decimal);
                                                decimal j = default(decimal);
                                                decimal k = default(decimal);
                                                decimal l = default(decimal);

                                                // Each CGST input is taken from the clone, so J or K
                                                // already carries the value entered in this commit.
                                                String text = temp.Where(x => x.SNO == "H").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    h = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "I").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    i = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "J").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    j = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "K").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    k = l;
                                                }

                                                // With CGST cells H = 10, I = 60, J = 5 and K = 15,
                                                // the result is L = 60 + 5 - (10 + 15) = 40. A
                                                // negative result is kept: with H = 25 and the other
                                                // three cells empty, L is stored as "-25.00".
                                                decimal R = i + j - (h + k);

                                                temp.Where(x => x.SNO == "L").ToList()[0].CGST = R.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "L").ToList()[0].CGST = R.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal g = default(decimal);

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "G").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    g = l;
                                                }

                                                // With CGST G = 100 and the L of 40 above, M = 140,
                                                // stored as "140.00".
                                                decimal MandOut = g + R;

                                                temp.Where(x => x.SNO == "M").ToList()[0].CGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "M").ToList()[0].CGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal NMinP = default(decimal);
                                                decimal chk = default(decimal);

                                                l = default(decimal);

                                                // The PTII4 lookups use SNO G and N in the CGST
                                                // column. A PTII4 table without those rows throws
                                                // here, after L and M have already been written.
                                                text = _lstPTII4.Where(x => x.SNO == "G").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    NMinP = l;
                                                }

                                                l = default(decimal);

                                                text = _lstPTII4.Where(x => x.SNO == "N").ToList()[0].CGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    chk = l;
                                                }

                                                // With M = 140, PTII4 CGST N = 20 and PTII4 CGST G =
                                                // 30, N = 20 + 140 - 30 = 130, stored as "130.00".
                                                temp.Where(x => x.SNO == "N").ToList()[0].CGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "N").ToList()[0].CGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (propName == "SGST")
                                        {
                                            // The SGST branch follows the same sequence as the
                                            // CGST branch but on the SGST column only. The typed
                                            // amount goes into J for row 9 or K for row 10, and
                                            // then L, M and N are recomputed from SGST cells.
                                            if (RowIndex == 9)
                                            {
                                                temp.Where(x => x.SNO == "J").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "J").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (RowIndex == 10)
                                            {
                                                temp.Where(x => x.SNO == "K").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "K").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }

                                            // When no row L exists, only the J or K write above
                                            // takes effect for SGST. The grid is still rebound
                                            // afterwards.
                                            if (temp.Where(x => x.SNO == "L").ToList().Count() > 0)
                                            {
                                                decimal h = default(decimal);
                                                decimal i = default(decimal);
                                                decimal j = default(decimal);
                                                decimal k = default(decimal);
                                                decimal l = default(decimal);

                                                // A stored cell such as "1,200.50" is still
                                                // accepted, because NumberStyles.Number allows
                                                // thousands grouping under the invariant culture.
                                                // The value is later rewritten without the grouping
                                                // separator.
                                                String text = temp.Where(x => x.SNO == "H").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    h = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "I").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    i = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "J").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    j = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "K").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    k = l;
                                                }

                                                // Decimals carry through exactly. With H = 12.25, I
                                                // = 100.10, J = 0.40 and K = 3.00, L = 100.50 -
                                                // 15.25 = 85.25.
                                                decimal R = i + j - (h + k);

                                                temp.Where(x => x.SNO == "L").ToList()[0].SGST = R.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "L").ToList()[0].SGST = R.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal g = default(decimal);

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "G").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    g = l;
                                                }

                                                // With SGST G = 14.75 and the L of 85.25 above, M =
                                                // 100.00.
                                                decimal MandOut = g + R;

                                                temp.Where(x => x.SNO == "M").ToList()[0].SGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "M").ToList()[0].SGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal NMinP = default(decimal);
                                                decimal chk = default(decimal);

                                                l = default(decimal);

                                                // The PTII4 G and N rows are taken from the SGST
                                                // column, matching the column being edited here.
                                                text = _lstPTII4.Where(x => x.SNO == "G").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    NMinP = l;
                                                }

                                                l = default(decimal);

                                                text = _lstPTII4.Where(x => x.SNO == "N").ToList()[0].SGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    chk = l;
                                                }

                                                // With M = 100, PTII4 SGST N = 0 and PTII4 SGST G =
                                                // 100, N = 0 + 100 - 100 = 0, stored as "0.00".
                                                temp.Where(x => x.SNO == "N").ToList()[0].SGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "N").ToList()[0].SGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (propName == "IGST")
                                        {
                                            // The IGST branch follows the same sequence on the
                                            // IGST column. The entry is stored in J or K, and then
                                            // L, M and N are recomputed from IGST cells only.
                                            if (RowIndex == 9)
                                            {
                                                temp.Where(x => x.SNO == "J").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "J").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (RowIndex == 10)
                                            {
                                                temp.Where(x => x.SNO == "K").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "K").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }

                                            // As in the other branches, a missing row L leaves the
                                            // IGST values of L, M and N unchanged while the J or K
                                            // entry is kept.
                                            if (temp.Where(x => x.SNO == "L").ToList().Count() > 0)
                                            {
                                                decimal h = default(decimal);
                                                decimal i = default(decimal);
                                                decimal j = default(decimal);
                                                decimal k = default(decimal);
                                                decimal l = default(decimal);

                                                // A stored cell holding a currency symbol or other
                                                // trailing text fails to parse under
                                                // NumberStyles.Number. It then counts as zero in the
                                                // IGST sums.
                                                String text = temp.Where(x => x.SNO == "H").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    h = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "I").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    i = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "J").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    j = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "K").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    k = l;
                                                }

                                                // When H, I, J and K are all empty in IGST, every
                                                // term is zero and L is stored as "0.00".
                                                decimal R = i + j - (h + k);

                                                temp.Where(x => x.SNO == "L").ToList()[0].IGST = R.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "L").ToList()[0].IGST = R.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal g = default(decimal);

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "G").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    g = l;
                                                }

                                                // M follows directly from the freshly computed L.
                                                // With IGST G = 300 and L = 0, M = 300.00.
                                                decimal MandOut = g + R;

                                                temp.Where(x => x.SNO == "M").ToList()[0].IGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "M").ToList()[0].IGST = MandOut.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal NMinP = default(decimal);
                                                decimal chk = default(decimal);

                                                l = default(decimal);

                                                // The PTII4 inputs are taken from the live _lstPTII4
                                                // rows in the IGST column. Those rows are only read
                                                // here, never changed.
                                                text = _lstPTII4.Where(x => x.SNO == "G").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    NMinP = l;
                                                }

                                                l = default(decimal);

                                                text = _lstPTII4.Where(x => x.SNO == "N").ToList()[0].IGST;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    chk = l;
                                                }

                                                // With M = 300, PTII4 IGST N = 75 and PTII4 IGST G =
                                                // 25, N = 75 + 300 - 25 = 350, stored as "350.00".
                                                temp.Where(x => x.SNO == "N").ToList()[0].IGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "N").ToList()[0].IGST = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (propName == "Cess")
                                        {
                                            // The Cess branch is the last of the five. It applies
                                            // the same sequence to the Cess column, storing the
                                            // entry in J or K before recomputing L, M and N from
                                            // Cess cells.
                                            if (RowIndex == 9)
                                            {
                                                temp.Where(x => x.SNO == "J").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "J").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (RowIndex == 10)
                                            {
                                                temp.Where(x => x.SNO == "K").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "K").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);
                                            }

                                            // If row L is absent, the Cess entry in J or K stays,
                                            // and L, M and N keep their previous Cess text.
                                            if (temp.Where(x => x.SNO == "L").ToList().Count() > 0)
                                            {
                                                decimal h = default(decimal);
                                                decimal i = default(decimal);
                                                decimal j = default(decimal);
                                                decimal k = default(decimal);
                                                decimal l = default(decimal);

                                                // The Cess inputs come from the clones. They reflect
                                                // this commit's value in J or K and the previous
                                                // values everywhere else.
                                                String text = temp.Where(x => x.SNO == "H").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    h = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "I").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    i = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "J").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    j = l;
                                                }

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "K").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    k = l;
                                                }

                                                // With Cess H = 0, I = 8, J = 2 and K = 1, L = 8 + 2
                                                // - (0 + 1) = 9, stored as "9.00".
                                                decimal R = i + j - (h + k);

                                                temp.Where(x => x.SNO == "L").ToList()[0].Cess = R.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "L").ToList()[0].Cess = R.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal g = default(decimal);

                                                l = default(decimal);

                                                text = temp.Where(x => x.SNO == "G").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    g = l;
                                                }

                                                // With Cess G = 1 and the L of 9 above, M = 10.00.
                                                decimal MandOut = g + R;

                                                temp.Where(x => x.SNO == "M").ToList()[0].Cess = MandOut.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "M").ToList()[0].Cess = MandOut.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal NMinP = default(decimal);
                                                decimal chk = default(decimal);

                                                l = default(decimal);

                                                // PTII4 rows G and N are read from the Cess column.
                                                // As in every branch, a missing row throws here and
                                                // the error goes to the catch block.
                                                text = _lstPTII4.Where(x => x.SNO == "G").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    NMinP = l;
                                                }

                                                l = default(decimal);

                                                text = _lstPTII4.Where(x => x.SNO == "N").ToList()[0].Cess;

                                                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out l))
                                                {
                                                    chk = l;
                                                }

                                                // With M = 10, PTII4 Cess N = 5 and PTII4 Cess G =
                                                // 15, N = 5 + 10 - 15 = 0, stored as "0.00".
                                                temp.Where(x => x.SNO == "N").ToList()[0].Cess = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTII5.Where(x => x.SNO == "N").ToList()[0].Cess = (chk + MandOut - NMinP).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }

                                        // The source is cleared before the backing list is assigned.
                                        // This makes the grid drop its old rows and rebind, so the
                                        // recomputed L, M and N cells become visible.
                                        dgPTII5.ItemsSource = null;
                                        // Rebinding happens only after a non-blank entry has
                                        // parsed in one of the five amount columns of rows 9 or
                                        // 10. Every other commit leaves the grid bound as it was.
                                        dgPTII5.ItemsSource = _lstPTII5;
                                    }
                                    else
                                    {
                                        // Text that does not parse as a number is replaced in the
                                        // editor by "0.00" before the commit completes. No
                                        // dependent rows are recalculated for that edit.
                                        t.Text = "0.00";
                                    }
                                }
                            }
                        }
                        else if (RowIndex == 0 || RowIndex == 1 || RowIndex == 3 || RowIndex == 4
                            || RowIndex == 5)
                        {
                            // Rows 2, 6, 7 and 8, and rows after 10, are not listed here, so
                            // commits in those rows keep whatever was typed. In the listed rows,
                            // any column other than TaxableValue is overwritten. For example,
                            // typing 500 into CGST of row 3 commits 0.
                            if (propName != "TaxableValue")
                            {
                                // The editor text is replaced before the commit, so the bound row
                                // receives "0" instead of the typed figure. No recalculation or
                                // rebinding follows for these rows.
                                t.Text = "0";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown first and then appended to the log file with a timestamp. The
                // handler keeps running afterwards and the edit is not rolled back.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);

                // The log line joins the local time, formatted with the current culture, and the
                // exception message. Only ex.Message is written, not the exception type or stack
                // trace.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] DgPTII4_CellEditEnding : " + ex.Message);
            }
        }
    }
}

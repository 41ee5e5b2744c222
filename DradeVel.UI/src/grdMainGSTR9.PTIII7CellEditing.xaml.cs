using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        #region Events

        #region For Table 8

        #region dgPTIII7
        // Auto calculate total of all taxes when edited grid value.
        private void dgPTIII7_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // A cancelled edit, such as one ended with Escape, leaves all rows and totals as
                // they were.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    // The as cast gives null rather than throwing when the column does not derive
                    // from DataGridBoundColumn, and the check below uses that null to skip the
                    // column quietly.
                    DataGridBoundColumn column = e.Column as DataGridBoundColumn;
                    // Columns that are not bound columns, such as template columns, are ignored.
                    if (column != null)
                    {
                        // GetIndex gives the row's position among the items the grid currently
                        // shows. That position, not the row's SNO, decides further down whether
                        // any totals are recomputed.
                        int IRow = e.Row.GetIndex();
                        // The column is identified by its binding path, not its header text. The
                        // cast assumes a plain Binding; any other binding type throws and is
                        // caught below.
                        string ColHeaderText = ((Binding)column.Binding).Path.Path;
                        // The match is exact and case-sensitive, so a path such as "cgst" or
                        // "CGST.Value" falls through and nothing changes. The same four names
                        // choose which property each branch below reads and writes. If a property
                        // is renamed, both the column binding and these strings must change
                        // together.
                        if (ColHeaderText == "CGST" || ColHeaderText == "SGST" || ColHeaderText == "IGST" || ColHeaderText == "Cess")
                        {
                            // This assumes the editing element is a TextBox; any other editor
                            // leads to an exception handled by the catch below.
                            var tb = e.EditingElement as TextBox;
                            // bEdited is a flag held outside this method. It is set to true only
                            // when no text is selected in the editor at commit time, and this
                            // handler never sets it back to false.
                            if (tb.SelectedText == "")
                                bEdited = true;

                            // Only an exact "0" is widened; other spellings of zero such as "0.0"
                            // are kept as typed. The text box is still the source for the commit
                            // that follows this event, so the changed text is what the binding
                            // stores.
                            if (tb.Text == "0")
                            {
                                // The check runs before spaces are stripped, so " 0" with a
                                // leading space is not widened in the box. It still parses to zero
                                // below and is stored in the row as "0.00".
                                tb.Text = "0.00";
                            }

                            // Spaces are removed so that "1 000" parses as 1000. Empty or
                            // all-space input leaves the row and the totals untouched.
                            var tbText = tb.Text.Replace(" ", "");
                            if (!String.IsNullOrWhiteSpace(tbText))
                            {
                                // TryParse overwrites num whether it succeeds or fails, and on
                                // failure it leaves num at zero, so this starting value is never
                                // used as a result.
                                decimal num = 0;

                                // This first parse uses the overload without a culture. It follows
                                // the current culture's separators with the Number style, which
                                // allows a leading sign, a decimal point and group separators.
                                // Every parse of stored values further down uses the invariant
                                // culture instead, so text like "1,5" can read differently here
                                // than it would there.
                                if (!decimal.TryParse(tbText, out num))
                                {
                                    // Text that is not a number, such as "abc", is replaced in the
                                    // box by "0.00" and treated as zero. A failed parse therefore
                                    // still updates the row and the totals as if zero had been
                                    // typed, rather than leaving them unchanged.
                                    tb.Text = "0.00";
                                    // tbText is set to "0", which has no separator at all, so the
                                    // second parse below succeeds whatever decimal or group
                                    // separator the current culture uses.
                                    tbText = "0";
                                }

                                // After the fallback above, this parse always succeeds. For input
                                // that parsed the first time it yields the same value again, so in
                                // every case it only refreshes num for the branches below.
                                if (decimal.TryParse(tbText, out num))
                                {
                                    // The row index maps to SNO by position: 1 is B, 2 is C, 5 is
                                    // F, 6 is G and 7 is H. This holds only while rows are shown
                                    // in SNO order A, B, C and so on, because GetIndex follows
                                    // display order. Edits in rows 0, 3, 4 and 8 onward do not
                                    // trigger the recalculation below.
                                    if (IRow == 1 || IRow == 2 || IRow == 5 || IRow == 6 || IRow == 7)
                                    {
                                        // lstTableAA is local and is dropped when the call ends.
                                        // The sums below read from it, but only _lstPTIII7 is
                                        // handed back to the grid, which is why every write is
                                        // made to both lists.
                                        List<DGVGSTR9> lstTableAA = new List<DGVGSTR9>();

                                        // Each item is added in the order of _lstPTIII7, but every
                                        // later lookup goes by SNO, so the order of this list has
                                        // no effect on any result.
                                        foreach (var item in _lstPTIII7)
                                        {
                                            // A list of copies is built, and each changed cell is
                                            // set in both lists so they stay in step.
                                            lstTableAA.Add(item.Clone());
                                        }

                                        // The four tax-head branches are the same apart from the
                                        // property they read and write, so a change to one should
                                        // be made to all four.
                                        if (ColHeaderText == "CGST")
                                        {
                                            // For example, typing "1 500.5" at position 1 strips
                                            // the space, parses to 1500.5, and sets row B's CGST
                                            // to "1500.50" in both lists before any sum is taken.
                                            if (IRow == 1)
                                            {
                                                // Values are stored as text with two decimals in the
                                                // invariant culture; for example, 12.5 becomes
                                                // "12.50".
                                                lstTableAA.Where(x => x.SNO == "B").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                                // This event fires before the binding commits the
                                                // edit, so the row item does not hold the new value
                                                // yet. The value is written here so the sum below
                                                // sees it. It also goes into _lstPTIII7, whose own
                                                // rows the grid shows after the refresh below.
                                                _lstPTIII7.Where(x => x.SNO == "B").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 2)
                                            {
                                                // Each write looks its row up again with Where and
                                                // ToList. Indexing [0] throws when no row has that
                                                // SNO, and the catch reports the error. If two rows
                                                // share an SNO, only the first one in the list is
                                                // changed.
                                                lstTableAA.Where(x => x.SNO == "C").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "C").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 5)
                                            {
                                                // Positions 3 and 4, which are D and E while rows
                                                // stay in SNO order, have no branch. D and E
                                                // therefore enter the total only with the values
                                                // they already hold.
                                                lstTableAA.Where(x => x.SNO == "F").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "F").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 6)
                                            {
                                                lstTableAA.Where(x => x.SNO == "G").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "G").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 7)
                                            {
                                                lstTableAA.Where(x => x.SNO == "H").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "H").ToList()[0].CGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (lstTableAA.Where(x => x.SNO == "I").ToList().Count > 0)
                                            {
                                                // d collects the total for row I, and dB receives
                                                // each parsed part. dB is reset to zero between
                                                // reads. TryParse also sets it to zero when it
                                                // fails, so a failed parse adds nothing to d either
                                                // way.
                                                decimal d;
                                                d = 0.00m;

                                                decimal dB;
                                                dB = 0.00m;
                                                // Stored values are read with the invariant culture,
                                                // the same culture used to format them on write. For
                                                // example, "1500.50" reads back as 1500.50 whatever
                                                // the current culture is.
                                                String AA = lstTableAA.Where(x => x.SNO == "A").ToList()[0].CGST;
                                                // A value that does not parse adds nothing to the
                                                // total.
                                                if (decimal.TryParse(AA, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                // When position 1 was edited, row B here already
                                                // holds the figure written just above, so the sum
                                                // includes the new value and not the one the binding
                                                // has yet to commit.
                                                String BB = lstTableAA.Where(x => x.SNO == "B").ToList()[0].CGST;
                                                if (decimal.TryParse(BB, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String CC = lstTableAA.Where(x => x.SNO == "C").ToList()[0].CGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                // No branch in this handler writes row D, so the
                                                // value read here is whatever the row already held.
                                                String DD = lstTableAA.Where(x => x.SNO == "D").ToList()[0].CGST;
                                                if (decimal.TryParse(DD, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String EE = lstTableAA.Where(x => x.SNO == "E").ToList()[0].CGST;
                                                if (decimal.TryParse(EE, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String FF = lstTableAA.Where(x => x.SNO == "F").ToList()[0].CGST;
                                                if (decimal.TryParse(FF, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String GG = lstTableAA.Where(x => x.SNO == "G").ToList()[0].CGST;
                                                if (decimal.TryParse(GG, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                // Worked example: with A = 100.00, B = 50.50 and C
                                                // to H empty or not numeric, d ends at 150.50.
                                                String HH = lstTableAA.Where(x => x.SNO == "H").ToList()[0].CGST;
                                                if (decimal.TryParse(HH, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                lstTableAA.Where(x => x.SNO == "I").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "I").ToList()[0].CGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                // dC holds row O of _lstPTIII6 for this tax head. It
                                                // stays at zero when that value is empty or not a
                                                // number.
                                                decimal dC;
                                                dC = 0.00m;
                                                dB = 0.00m;
                                                // CC is reused here to hold row O of the previous
                                                // table, _lstPTIII6, for the same tax head.
                                                CC = _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].CGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    dC = dB;
                                                }
                                                lstTableAA.Where(x => x.SNO == "J").ToList()[0].CGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "J").ToList()[0].CGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (ColHeaderText == "SGST")
                                        {
                                            // These are the same steps as the CGST branch, on the
                                            // SGST property.
                                            if (IRow == 1)
                                            {
                                                lstTableAA.Where(x => x.SNO == "B").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                                // Both writes use the same formatted text, so the
                                                // two lists hold matching strings for this row
                                                // afterwards.
                                                _lstPTIII7.Where(x => x.SNO == "B").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 2)
                                            {
                                                lstTableAA.Where(x => x.SNO == "C").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "C").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 5)
                                            {
                                                lstTableAA.Where(x => x.SNO == "F").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "F").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 6)
                                            {
                                                lstTableAA.Where(x => x.SNO == "G").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "G").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 7)
                                            {
                                                lstTableAA.Where(x => x.SNO == "H").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "H").ToList()[0].SGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (lstTableAA.Where(x => x.SNO == "I").ToList().Count > 0)
                                            {
                                                decimal d;
                                                d = 0.00m;

                                                decimal dB;
                                                dB = 0.00m;
                                                String AA = lstTableAA.Where(x => x.SNO == "A").ToList()[0].SGST;
                                                if (decimal.TryParse(AA, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String BB = lstTableAA.Where(x => x.SNO == "B").ToList()[0].SGST;
                                                if (decimal.TryParse(BB, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String CC = lstTableAA.Where(x => x.SNO == "C").ToList()[0].SGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String DD = lstTableAA.Where(x => x.SNO == "D").ToList()[0].SGST;
                                                if (decimal.TryParse(DD, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String EE = lstTableAA.Where(x => x.SNO == "E").ToList()[0].SGST;
                                                if (decimal.TryParse(EE, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String FF = lstTableAA.Where(x => x.SNO == "F").ToList()[0].SGST;
                                                if (decimal.TryParse(FF, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String GG = lstTableAA.Where(x => x.SNO == "G").ToList()[0].SGST;
                                                if (decimal.TryParse(GG, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String HH = lstTableAA.Where(x => x.SNO == "H").ToList()[0].SGST;
                                                if (decimal.TryParse(HH, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                lstTableAA.Where(x => x.SNO == "I").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "I").ToList()[0].SGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal dC;
                                                dC = 0.00m;
                                                dB = 0.00m;
                                                // Each branch pairs the same property in both
                                                // tables: SGST of row O in _lstPTIII6 is the base
                                                // for SGST of row J here.
                                                CC = _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].SGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    dC = dB;
                                                }
                                                // Worked example for SGST: if row O of _lstPTIII6
                                                // holds "80.00" and d is 30.25, J becomes "49.75".
                                                lstTableAA.Where(x => x.SNO == "J").ToList()[0].SGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "J").ToList()[0].SGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (ColHeaderText == "IGST")
                                        {
                                            // These are the same steps as the CGST branch, on the
                                            // IGST property.
                                            if (IRow == 1)
                                            {
                                                // For example, entering "-12" at position 1 stores
                                                // "-12.00" in row B's IGST, because the Number style
                                                // accepts a leading sign and no branch rejects
                                                // negative values.
                                                lstTableAA.Where(x => x.SNO == "B").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTIII7.Where(x => x.SNO == "B").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 2)
                                            {
                                                lstTableAA.Where(x => x.SNO == "C").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "C").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 5)
                                            {
                                                lstTableAA.Where(x => x.SNO == "F").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "F").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 6)
                                            {
                                                lstTableAA.Where(x => x.SNO == "G").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "G").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 7)
                                            {
                                                lstTableAA.Where(x => x.SNO == "H").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "H").ToList()[0].IGST = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            if (lstTableAA.Where(x => x.SNO == "I").ToList().Count > 0)
                                            {
                                                decimal d;
                                                d = 0.00m;

                                                decimal dB;
                                                dB = 0.00m;
                                                String AA = lstTableAA.Where(x => x.SNO == "A").ToList()[0].IGST;
                                                if (decimal.TryParse(AA, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String BB = lstTableAA.Where(x => x.SNO == "B").ToList()[0].IGST;
                                                if (decimal.TryParse(BB, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String CC = lstTableAA.Where(x => x.SNO == "C").ToList()[0].IGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String DD = lstTableAA.Where(x => x.SNO == "D").ToList()[0].IGST;
                                                if (decimal.TryParse(DD, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String EE = lstTableAA.Where(x => x.SNO == "E").ToList()[0].IGST;
                                                if (decimal.TryParse(EE, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String FF = lstTableAA.Where(x => x.SNO == "F").ToList()[0].IGST;
                                                if (decimal.TryParse(FF, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String GG = lstTableAA.Where(x => x.SNO == "G").ToList()[0].IGST;
                                                if (decimal.TryParse(GG, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String HH = lstTableAA.Where(x => x.SNO == "H").ToList()[0].IGST;
                                                if (decimal.TryParse(HH, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                lstTableAA.Where(x => x.SNO == "I").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "I").ToList()[0].IGST = d.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal dC;
                                                dC = 0.00m;
                                                dB = 0.00m;
                                                // Row O of _lstPTIII6 is read fresh on each
                                                // recalculation. A later change to that value shows
                                                // in J here only after the next qualifying edit in
                                                // this grid.
                                                CC = _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].IGST;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    dC = dB;
                                                }
                                                lstTableAA.Where(x => x.SNO == "J").ToList()[0].IGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "J").ToList()[0].IGST = (dC - d).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        else if (ColHeaderText == "Cess")
                                        {
                                            // These are the same steps as the CGST branch, on the
                                            // Cess property.
                                            if (IRow == 1)
                                            {
                                                // num is cut to two decimals only when it is
                                                // formatted. An input of 1.234 is stored as "1.23",
                                                // and the total below is built from that stored
                                                // text, not from num.
                                                lstTableAA.Where(x => x.SNO == "B").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                                _lstPTIII7.Where(x => x.SNO == "B").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 2)
                                            {
                                                lstTableAA.Where(x => x.SNO == "C").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "C").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 5)
                                            {
                                                lstTableAA.Where(x => x.SNO == "F").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "F").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 6)
                                            {
                                                lstTableAA.Where(x => x.SNO == "G").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "G").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            else if (IRow == 7)
                                            {
                                                lstTableAA.Where(x => x.SNO == "H").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "H").ToList()[0].Cess = num.ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                            // The Cess totals follow the same formula as the other
                                            // heads: I = A + B + C + D + E + F + G + H, and J = O
                                            // − I.
                                            if (lstTableAA.Where(x => x.SNO == "I").ToList().Count > 0)
                                            {
                                                decimal d;
                                                d = 0.00m;

                                                decimal dB;
                                                dB = 0.00m;
                                                String AA = lstTableAA.Where(x => x.SNO == "A").ToList()[0].Cess;
                                                if (decimal.TryParse(AA, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String BB = lstTableAA.Where(x => x.SNO == "B").ToList()[0].Cess;
                                                if (decimal.TryParse(BB, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String CC = lstTableAA.Where(x => x.SNO == "C").ToList()[0].Cess;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String DD = lstTableAA.Where(x => x.SNO == "D").ToList()[0].Cess;
                                                if (decimal.TryParse(DD, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String EE = lstTableAA.Where(x => x.SNO == "E").ToList()[0].Cess;
                                                if (decimal.TryParse(EE, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                dB = 0.00m;

                                                String FF = lstTableAA.Where(x => x.SNO == "F").ToList()[0].Cess;
                                                if (decimal.TryParse(FF, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String GG = lstTableAA.Where(x => x.SNO == "G").ToList()[0].Cess;
                                                if (decimal.TryParse(GG, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }
                                                dB = 0.00m;

                                                String HH = lstTableAA.Where(x => x.SNO == "H").ToList()[0].Cess;
                                                if (decimal.TryParse(HH, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    d = d + dB;
                                                }

                                                // When every part has at most two decimals, decimal
                                                // addition is exact, so the formatting here changes
                                                // only the text form, for example 7 becomes "7.00".
                                                lstTableAA.Where(x => x.SNO == "I").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "I").ToList()[0].Cess = d.ToString("F02", CultureInfo.InvariantCulture);

                                                decimal dC;
                                                dC = 0.00m;
                                                dB = 0.00m;
                                                CC = _lstPTIII6.Where(x => x.SNO == "O").ToList()[0].Cess;
                                                if (decimal.TryParse(CC, NumberStyles.Number, CultureInfo.InvariantCulture, out dB))
                                                {
                                                    dC = dB;
                                                }
                                                lstTableAA.Where(x => x.SNO == "J").ToList()[0].Cess = (dC - d).ToString("F02", CultureInfo.InvariantCulture);

                                                _lstPTIII7.Where(x => x.SNO == "J").ToList()[0].Cess = (dC - d).ToString("F02", CultureInfo.InvariantCulture);
                                            }
                                        }

                                        dgPTIII7.ItemsSource = null;
                                        // The grid is rebound to _lstPTIII7 and never to
                                        // lstTableAA, so only the writes made to _lstPTIII7 become
                                        // visible.
                                        dgPTIII7.ItemsSource = _lstPTIII7;
                                    }
                                }

                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception above, including a missing row, ends the handler here. The message
                // is shown, then logged with a timestamp, and the grid is not refreshed.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log entry starts with DateTime.Now in the current culture's default format,
                // then names the class and handler so the entry can be traced back to this grid.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR9] dgPTIII7_CellEditEnding : " + ex.Message);
            }
        }

        #endregion
        #endregion
        #endregion
    }
}

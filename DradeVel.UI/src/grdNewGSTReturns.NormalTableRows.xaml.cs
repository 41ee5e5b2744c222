/*
 * Handlers for the GST return grids that style rows, clean up typed values and move between
 * summary views. Each LoadingRow handler picks a row's background and enabled state from its
 * index. Editable rows get clrEdit, total rows get clrTotal and read-only rows get clrReadOnly,
 * and the last two are usually disabled. tbl_7NF_CellEditEnding and TextBox_TextChanged rewrite
 * text as it is entered, while cmbTableName_SelectionChanged rebuilds two FGrids for the chosen
 * table. DGVNA1Main_MouseDoubleClick opens a detail window and can then drive the table combo, the
 * document-type combo and the tabs. Every handler catches its own exceptions, shows the message
 * and appends a timestamped line to a log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using DradeVel.DataStructs;
using FC = Focus.Common.DataStructs.FConvert;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Reworks the text of a tbl_7NF cell while it is still in its editing TextBox, so the
        /// value the binding then commits is the rewritten one. Cancelled edits and columns that
        /// are not bound columns are left alone.
        /// </summary>
        private void tbl_7NF_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var col = e.Column as DataGridBoundColumn;
                    if (col != null)
                    {
                        int columnIndex = col.DisplayIndex;
                        int rowIndex = e.Row.GetIndex();
                        // The binding path names the bound property, so each column is identified
                        // by that property and not by its display position.
                        string path = ((Binding)col.Binding).Path.Path;
                        // Only these tax and payment columns are processed; an edit in any other
                        // column is committed exactly as typed.
                        if (path != ("TaxPayableRC") && path != ("TaxPayableOtherRC") && path != ("TaxAlreadyPaidRC") && path != ("TaxAlreadyPaidOtherRC") && path != ("AdjNegtiveRC") && path != ("AdjNegtiveOtherRC") && path != ("PaidthroughITCIntegratedtax") && path != ("PaidthroughITCCentraltax") && path != ("PaidthroughITCStateUTtax") && path != ("PaidthroughITCCess") && path != ("PaidinCashTaxCess") && path != ("PaidinCashInterest") && path != ("PaidinCashLateFee"))
                        {
                            return;
                        }
                        TextBox ctrl = e.EditingElement as TextBox;
                        // These cells can't hold a value: both TaxAlreadyPaid columns in every
                        // row, integrated-tax ITC in row 3, central-tax ITC in rows 2 and 3,
                        // state/UT-tax ITC in rows 1 and 3, and cess ITC in rows 0 to 2. Whatever
                        // is typed becomes "0" and the method ends.
                        if (path == ("TaxAlreadyPaidRC") || path == ("TaxAlreadyPaidOtherRC") || (rowIndex == 3 && path == ("PaidthroughITCIntegratedtax")) || ((rowIndex == 2 || rowIndex == 3) && path == ("PaidthroughITCCentraltax")) || ((rowIndex == 1 || rowIndex == 3) && path == ("PaidthroughITCStateUTtax")) || (rowIndex < 3 && path == ("PaidthroughITCCess")))
                        {
                            ctrl.Text = "0";
                            return;
                        }
                        if (path == ("NoofInvoices") || path == ("NumberofRecords"))
                        {
                            string sCount = ctrl.Text.Replace(" ", "");
                            int iCount = 0;
                            if (!int.TryParse(sCount, out iCount))
                            {
                                ctrl.Text = "";
                            }
                            else if (sCount == "0")
                                ctrl.Text = "";
                            return;
                        }
                        // Spaces are stripped first, so "1 250.50" is kept as "1250.50". A bare
                        // "0" is widened to "0.00", text that decimal.TryParse rejects under the
                        // current culture (say "12a") becomes "0.00", and empty or blank input
                        // stays empty.
                        string val = ctrl.Text.Replace(" ", "");
                        ctrl.Text = val;
                        if (ctrl.Text == "0")
                        {
                            ctrl.Text = "0.00";
                        }
                        else if (!String.IsNullOrWhiteSpace(val))
                        {
                            decimal dVal = 0;
                            if (!decimal.TryParse(val, out dVal))
                            {
                                ctrl.Text = "0.00";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: the user sees the message and a timestamped line tagged
                // with the handler name is appended to Almeno8GSTUI.log. Every handler below
                // follows the same pattern.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_CellEditEnding : " + ex.Message);
            }
        }

        /// <summary>
        /// In the 3A grid only row 7 takes input. Row 8 is coloured as the total row and every
        /// other row is read-only, and all rows except 7 are disabled.
        /// </summary>
        private void tbl_3ANF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 7)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 8 ? clrTotal : clrReadOnly);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_3ANF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// The whole 3B grid is view-only: every row is disabled, and row 2 gets the total colour.
        /// </summary>
        private void tbl_Rtn3BNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                e.Row.Background = new SolidColorBrush(rowIndex == 2 ? clrTotal : clrReadOnly);
                e.Row.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn3BNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 3C, rows 0 and 1 are read-only and row 5 is the total. Both are disabled, and every
        /// other row stays editable.
        /// </summary>
        private void tbl_Rtn3CNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 0 || rowIndex == 1)
                {
                    e.Row.Background = new SolidColorBrush(clrReadOnly);
                    e.Row.IsEnabled = false;
                }
                else if (rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn3CNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 3D, every row is editable except row 4, which is the disabled total row.
        /// </summary>
        private void tbl_Rtn3DNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn3DNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Every row of the 3E grid is drawn as a disabled total row, whatever its index.
        /// </summary>
        private void tbl_Rtn3ENF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrTotal);
                e.Row.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn3ENF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 4A, only rows 3, 9 and 10 take input. Row 11 is the total, the rest are read-only,
        /// and all of those are disabled.
        /// </summary>
        private void tbl_4ANF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 3 || rowIndex == 9 || rowIndex == 10)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 11 ? clrTotal : clrReadOnly);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_4ANF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 4B, row 5 is the disabled total row and every other row gets the edit colour.
        /// </summary>
        private void tbl_Rtn4BNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 5 ? clrTotal : clrReadOnly);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn4BNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Every row of the 4C grid is a disabled total row.
        /// </summary>
        private void tbl_Rtn4C_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrTotal);
                e.Row.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn4C_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 4D, rows 0 and 1 are explicitly enabled for editing and row 2 is the disabled total.
        /// Rows with any other index keep whatever background and enabled state they already had.
        /// </summary>
        private void tbl_Rtn4DNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 0 || rowIndex == 1)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                    e.Row.IsEnabled = true;
                }
                if (rowIndex == 2)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn4BNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Only the background is set here, so IsEnabled is left as the row already has it.
        /// </summary>
        private void tbl_Rtn4E_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrEdit);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_Rtn4E_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 5, row 2 is the disabled total. Every other row is both coloured for editing and
        /// explicitly re-enabled.
        /// </summary>
        private void tbl_5NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 2)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                    e.Row.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_5NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// In 6, row 4 is the disabled total and the remaining rows get the edit colour.
        /// </summary>
        private void tbl_6NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_6NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// When row 4 of tbl_7NF loads, it is enabled while SetDataGridCellColor works on the whole
        /// grid. After that call it gets the total colour and is disabled.
        /// </summary>
        private void tbl_7NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.IsEnabled = true;
                    SetDataGridCellColor(tbl_7NF);
                    e.Row.IsEnabled = true;
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_7NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike tbl_7NF, row 4 here is coloured and disabled before SetDataGridCellColor is
        /// called on tbl_8NF.
        /// </summary>
        private void tbl_8NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                    SetDataGridCellColor(tbl_8NF);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_8NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Keeps a TextBox to digits and at most one decimal point, then empties and hides a box
        /// that holds exactly "0" when it doesn't have keyboard focus.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var textbox = sender as TextBox;
                if (textbox == null) return;
                string currentText = textbox.Text;
                System.Text.StringBuilder filteredText = new System.Text.StringBuilder();
                bool hasEnteredDecimalPoint = false;
                // Every character that is not a digit is dropped, and so is every dot after the
                // first. For example "-1a2.3.4" becomes "12.34". Running the filter again gives
                // the same string, so writing the text back doesn't change it any further.
                foreach (char c in currentText)
                {
                    if (char.IsDigit(c))
                    {
                        filteredText.Append(c);
                    }
                    else if (!hasEnteredDecimalPoint && c == '.')
                    {
                        filteredText.Append(c);
                        hasEnteredDecimalPoint = true;
                    }
                }
                string newText = filteredText.ToString();
                textbox.Text = newText;
                // Replacing Text moves the caret, so it is put back at the end, where typing
                // usually continues.
                textbox.CaretIndex = newText.Length;
                // This tests the text as typed, before filtering. A box holding exactly "0" that
                // the user is not typing in is greyed, disabled, hidden and cleared.
                if (currentText == "0" && !textbox.IsKeyboardFocusWithin)
                {
                    System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(255, 166, 166, 166);
                    textbox.Background = new SolidColorBrush(color);
                    textbox.Foreground = new SolidColorBrush(color);
                    textbox.IsEnabled = false;
                    textbox.Visibility = Visibility.Hidden;
                    textbox.Text = "";
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] TextBox_TextChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds and refills the summary-wise grid (FGVTSSW) and the document-wise grid
        /// (FGVTSDW) for the table picked in cmbTableName, using the current return type.
        /// </summary>
        private void cmbTableName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iRow = cmbTableName.SelectedIndex;
                List<string> ColNames = new List<string>();
                // Item 0 of the combo selects no table. Later items map to zero-based table
                // numbers, so SelectedIndex 3 gives iRow 2.
                if (iRow > 0)
                {
                    iRow = iRow - 1;
                    List<string> ColSummaryNames = GetColNames(iRow, 0, cmbTypeofReturn.SelectedIndex);
                    List<string> ColDocumentNames = GetColNames(iRow, 1, cmbTypeofReturn.SelectedIndex);

                    // The columns are rebuilt before any data is bound, so each grid matches the
                    // chosen table's column set.
                    FGridCreation(FGVTSSW, ColSummaryNames, false, false);
                    FGridCreation(FGVTSDW, ColDocumentNames, false, false);
                    var DocType = "";
                    var DocTypeIndex = cmbTSSDocumentType.SelectedIndex;
                    // When no document type is selected, the combo is reset to its first item. The
                    // switch still sees -1, matches no case and leaves DocType empty, which is the
                    // same result as index 0.
                    if (DocTypeIndex == -1) { cmbTSSDocumentType.SelectedIndex = 0; }
                    switch (DocTypeIndex)
                    {
                        case 0:
                            DocType = "";
                            break;
                        case 1:
                            DocType = "Invoice";
                            break;
                        case 2:
                            DocType = "Debit Note";
                            break;
                        case 3:
                            DocType = "Credit Note";
                            break;
                    }
                    // Summary data (kind 0) is always fetched with an empty document type. Only
                    // the document-wise data (kind 1) is filtered by the chosen type.
                    var tableSummaryList = GetTableSummaryData(0, iRow, cmbTypeofReturn.SelectedIndex, "");
                    BindDataintoFGrids<Annexure1TableSummary>(FGVTSSW, tableSummaryList);
                    var tableDocumentList = GetTableSummaryData(1, iRow, cmbTypeofReturn.SelectedIndex, DocType);
                    BindDataintoFGrids<Annexure1TableSummary>(FGVTSDW, tableDocumentList);
                }
            }

            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbTableName_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// In the main Annexure 1 summary, rows 10 and 13 to 16 are editable. Rows 5, 11 and 17 are
        /// totals, the rest are read-only, and every row that is not editable is disabled.
        /// </summary>
        private void DGVNA1Main_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 10 || rowIndex == 13 || rowIndex == 14 || rowIndex == 15 || rowIndex == 16)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush((rowIndex == 17 || rowIndex == 5  || rowIndex == 11) ? clrTotal : clrReadOnly);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] DGVNA1Main_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the DataGrid that generated the row and asks its generator for the row's item
        /// index. The row must belong to a DataGrid.
        /// </summary>
        private int FindRowIndex(DataGridRow row)
        {
            DataGrid dataGrid = ItemsControl.ItemsControlFromItemContainer(row) as DataGrid;
            return dataGrid.ItemContainerGenerator.IndexFromContainer(row);
        }

        /// <summary>
        /// On a double-click over a summary row, opens wndSummarySubGrid with that row's records.
        /// If the window returns a navigation choice, the matching table and document type are
        /// selected on the Table Summary tab.
        /// </summary>
        private void DGVNA1Main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The event is marked handled first, so the double-click goes no further up the
                // tree even when no window opens.
                e.Handled = true;
                int prevRowIndex = GetDataGridItemCurrentRowIndex(pos => e.GetPosition(pos), DGVNA1Main);
                // Only rows 0 to 4, 6 to 9 and 12 open a detail window. A miss (-1), rows 5, 10
                // and 11, and anything from 13 up are ignored.
                if (prevRowIndex > -1 && prevRowIndex != 5 && prevRowIndex != 10 && prevRowIndex != 11 && prevRowIndex < 13)
                {
                    List<string> Collist = new List<string>();
                    // Rows in this list get a column set without Central tax and State tax/UT tax.
                    // Every other row gets all seven columns.
                    if (prevRowIndex == 2 || prevRowIndex == 3 || prevRowIndex == 7 || prevRowIndex == 8 || prevRowIndex == 9 || prevRowIndex == 15)
                    {
                        Collist = new List<string>() { "Document Type", "No of Invoices", "Total taxable value", "Integrated tax", "Cess" };
                    }
                    else
                    {
                        Collist = new List<string>() { "Document Type", "No of Invoices", "Total taxable value", "Integrated tax", "Central tax", "State tax/UT tax", "Cess" };
                    }
                    List<Annexure1Summary> lstNormalSummary = GetNormalAnnexure1Data();
                    string OutwardInwardSupplyType = lstNormalSummary[prevRowIndex].OutwardInwardSupplyType;
                    // lstMainSummary is keyed by SNO as a one-based string, so grid row 6 is
                    // matched to SNO "7". If no record matches, indexing [0] throws and the catch
                    // reports the error.
                    string NumberofRecords = lstMainSummary.Where(x => x.SNO == (prevRowIndex + 1).ToString()).ToList()[0].NumberofRecords;
                    // A row with no NumberofRecords value opens no window.
                    if (!String.IsNullOrEmpty(NumberofRecords))
                    {
                        wndSummarySubGrid SummaryWindow = new wndSummarySubGrid(OutwardInwardSupplyType, Collist, this.lstMainSummary.Where(x => x.SNO == (prevRowIndex + 1).ToString()).ToList());
                        // ShowDialog blocks until the window closes, so iAnn1Navigate is read only
                        // after the user has made a choice.
                        SummaryWindow.ShowDialog();
                        if (SummaryWindow.iAnn1Navigate > -1)
                        {
                            // The three decrements close the gaps left by the skipped rows 5, 10
                            // and 11. Rows 0 to 4 stay as they are and rows 6 to 9 become 5 to 8.
                            // Row 12 steps 11, then 10, then 9.
                            if (prevRowIndex >= 5) prevRowIndex--;
                            if (prevRowIndex >= 9) prevRowIndex--;
                            if (prevRowIndex >= 10) prevRowIndex--;
                            if (prevRowIndex == 14) return;
                            // One is added because item 0 of cmbTableName selects no table. Row 12
                            // therefore selects combo item 10.
                            cmbTableName.SelectedIndex = prevRowIndex + 1;
                            // Navigation choices 0, 1 and 2 select document-type items 1, 2 and 3.
                            // cmbTableName_SelectionChanged reads those items as Invoice, Debit
                            // Note and Credit Note. Any other value leaves the document type
                            // unchanged.
                            switch (SummaryWindow.iAnn1Navigate)
                            {
                                case 0:
                                    cmbTSSDocumentType.SelectedIndex = 1;
                                    break;
                                case 1:
                                    cmbTSSDocumentType.SelectedIndex = 2;
                                    break;
                                case 2:
                                    cmbTSSDocumentType.SelectedIndex = 3;
                                    break;
                            }
                            // The outer Annexure 1 table-summary tab is selected before its
                            // document-wise sub-tab, so the grid just filled is the one shown.
                            tabTableSummaryAnn1.IsSelected = true;
                            tabTSDocumentWise.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FC.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] DGVNA1Main_MouseDoubleClick : " + ex.Message);
            }
        }
    }
}

/*
 * Handles the stock reservation popup's automatic allocation and its reservation grid edits.
 * AutoAllocationReservation spreads each selected line's Quantity over its stock, bin, batch or
 * RMA rows in list order. For the bin and bin-batch grids, an edit runs in a fixed order.
 * BeginningEdit saves the row's ReserveQty in dPreviousQty and sets bEdit; CellEditEnding writes
 * the typed value into the row; CurrentCellChanged then commits it, checks it and puts
 * dPreviousQty back if a check fails. PreparingCellForEdit attaches a keystroke filter that limits
 * typing to numbers within iDecPrec decimals. The search handler highlights batch rows in grdBatch
 * and grdBinBatch.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

using FControls;

using Res = Focus.Transactions.DataStructs.Reservations;
using stockReservation = Focus.Transactions.DataStructs.StockReservationDetails;
using binReservation = Focus.Transactions.DataStructs.BinReservationDetails;
using batchReservation = Focus.Transactions.DataStructs.BatchWiseReservationDetails;



namespace Focus.Transactions.UI
{
    using Transactions = Focus.Transactions.DataStructs;
    /// <summary>
    /// Interaction logic for StockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FControls.FPopupWindow
    {
        /// <summary>
        /// Changes only lines of arrReservations whose IsSelected is set. For each one, it fills
        /// that line's detail rows in list order, each up to the row's available amount, until
        /// Quantity is used up. ReserveType and the ReserveByBin, ReserveByBatch and ReserveByRMA
        /// flags decide which list is filled. Rows after the point where filling stops keep
        /// whatever ReserveQty they already had.
        /// </summary>
        private void AutoAllocationReservation()
        {
            for (int J = 0; J < arrReservations.Length; J++)
            {
                if (arrReservations[J].IsSelected)
                {
                    // Type 2 fills the StockList. Each branch casts the line to the list type it
                    // expects, and that cast throws if the line's runtime type differs.
                    if (arrReservations[J].ReserveType == 2)
                    {

                        // dQtyToSelect is the amount still to place. For example, with Quantity 10
                        // and balances 4, 0 and 8, the first row gets 4 and leaves 6, the second
                        // is skipped and the third gets 6.
                        decimal dQtyToSelect = arrReservations[J].Quantity;

                        for (int i = 0; i < ((Transactions.StockReservationList)arrReservations[J]).StockList.Count; i++)
                        {
                            decimal dAvQty = ((Transactions.StockReservationList)arrReservations[J]).StockList[i].BalanceQty;
                            // A row with zero balance is passed over without its ReserveQty being
                            // written.
                            if (dAvQty != Convert.ToDecimal(0))
                            {
                                if (dQtyToSelect >= dAvQty)
                                {
                                    ((Transactions.StockReservationList)arrReservations[J]).StockList[i].ReserveQty = dAvQty;

                                    dQtyToSelect -= dAvQty;
                                    // If some quantity is left the loop moves to the next row; if
                                    // the row used up exactly what was left, filling stops here.
                                    if (dQtyToSelect > decimal.Zero)
                                    {
                                        continue;
                                    }
                                    else
                                        break;
                                }
                                else if (dQtyToSelect < dAvQty)
                                {
                                    ((Transactions.StockReservationList)arrReservations[J]).StockList[i].ReserveQty = dQtyToSelect;

                                    // The remainder fits inside this row, so the row takes only
                                    // the remainder and filling ends. With a Quantity of 0, the
                                    // first non-zero row gets 0 and the loop stops there.
                                    break;
                                }
                            }
                        }
                    }
                    else if (arrReservations[J].ReserveType == 3)
                    {
                        // Reserve By BIN
                        if (arrReservations[J].ReserveByBin)
                        {
                            // A bin line that also reserves by batch or by RMA gets no automatic
                            // allocation in this method.
                            if (!arrReservations[J].ReserveByBatch && !arrReservations[J].ReserveByRMA)
                            {
                                decimal dQtyToSelect = arrReservations[J].Quantity;

                                for (int i = 0; i < ((Transactions.BinReservationList)arrReservations[J]).BinList.Count; i++)
                                {
                                    decimal dAvlQty = ((Transactions.BinReservationList)arrReservations[J]).BinList[i].BalanceQty;
                                    if (dAvlQty != Convert.ToDecimal(0))
                                    {
                                        if (dQtyToSelect >= dAvlQty)
                                        {
                                            ((Transactions.BinReservationList)arrReservations[J]).BinList[i].ReserveQty = dAvlQty;

                                            dQtyToSelect -= dAvlQty;
                                            if (dQtyToSelect > decimal.Zero)
                                            {
                                                continue;
                                            }
                                            else
                                                break;
                                        }
                                        else if (dQtyToSelect < dAvlQty)
                                        {
                                            ((Transactions.BinReservationList)arrReservations[J]).BinList[i].ReserveQty = dQtyToSelect;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        //Reserve By Batch
                        else if (arrReservations[J].ReserveByBatch)
                        {
                            // A batch line that also reserves by RMA is filled by picking entries
                            // from its RMAList instead of by quantities.
                            if (arrReservations[J].ReserveByRMA)
                            {
                                decimal dQtyToSelect = arrReservations[J].Quantity;

                                for (int i = 0; i < ((Transactions.RMAReservationList)arrReservations[J]).RMAList.Count; i++)
                                {
                                    // Each entry picked counts as one unit. With Quantity 3 and
                                    // the second entry already selected, entries one, three and
                                    // four are picked. A fractional Quantity such as 2.5 picks
                                    // three entries, after which the count is below zero and the
                                    // rest of the list is passed over.
                                    if (dQtyToSelect > decimal.Zero)
                                    {
                                        // Entries flagged AlreadySelected are skipped and use up
                                        // none of the quantity.
                                        if (!Convert.ToBoolean(((Transactions.RMAReservationList)arrReservations[J]).RMAList[i].AlreadySelected))
                                        {
                                            ((Transactions.RMAReservationList)(arrReservations[J])).RMAList[i].Selected = true;
                                            dQtyToSelect -= decimal.One;
                                        }
                                    }
                                    else if (dQtyToSelect == decimal.Zero)
                                    {
                                        // Leaves only this loop once this serial list reaches
                                        // zero, so selected lines after this one are still
                                        // allocated.
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                // A plain batch line fills BatchList the same greedy way as the
                                // stock branch.
                                decimal dQtyToSelect = arrReservations[J].Quantity;

                                for (int i = 0; i < ((Transactions.BatchReservationList)arrReservations[J]).BatchList.Count; i++)
                                {
                                    // This branch measures availability with ActualAvailableQty,
                                    // not BalanceQty.
                                    decimal dAvlQty = ((Transactions.BatchReservationList)arrReservations[J]).BatchList[i].ActualAvailableQty;
                                    if (dAvlQty != Convert.ToDecimal(0))
                                    {
                                        if (dQtyToSelect >= dAvlQty)
                                        {
                                            ((Transactions.BatchReservationList)arrReservations[J]).BatchList[i].ReserveQty = dAvlQty;

                                            // There is no stop when the amount reaches zero here.
                                            // The next row with a non-zero amount then gets a
                                            // ReserveQty of 0 in the branch below, and the loop
                                            // ends.
                                            dQtyToSelect -= dAvlQty;
                                        }
                                        else if (dQtyToSelect < dAvlQty)
                                        {
                                            ((Transactions.BatchReservationList)arrReservations[J]).BatchList[i].ReserveQty = dQtyToSelect;

                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        //Reserve By RMA No Batch
                        else
                        {
                            // Reached for a type 3 line that reserves neither by bin nor by batch.
                            // It picks RMA entries one unit at a time, as in the batch-with-RMA
                            // branch.
                            decimal dQtyToSelect = arrReservations[J].Quantity;

                            for (int i = 0; i < ((Transactions.RMAReservationList)arrReservations[J]).RMAList.Count; i++)
                            {
                                if (dQtyToSelect > decimal.Zero)
                                {
                                    if (!Convert.ToBoolean(((Transactions.RMAReservationList)arrReservations[J]).RMAList[i].AlreadySelected))
                                    {
                                        ((Transactions.RMAReservationList)(arrReservations[J])).RMAList[i].Selected = true;
                                        dQtyToSelect -= decimal.One;
                                    }
                                }
                                else if (dQtyToSelect == decimal.Zero)
                                {
                                    // Leaves only this loop, so selected lines later in
                                    // arrReservations are still processed once this serial list
                                    // reaches zero.
                                    break;
                                }

                            }
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Attaches the keystroke filter to the cell's editing element, which is expected to be a
        /// TextBox.
        /// </summary>
        private void grdStockReservation_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var txt = e.EditingElement as TextBox;
            txt.PreviewTextInput += TextBox_PreviewTextInput;
        }

        /// <summary>
        /// Setting e.Handled to true rejects the typed character. Each check below only inspects
        /// the box's current Text plus the new input, not the caret position.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            #region New Desimal Logic
            bool bPointAllowed = true;
            if (e.Text.Equals("-"))
            {
                // When the box already holds text, a "-" leaves the handler at once, so none of
                // the checks below apply to that keystroke.
                if (!(sender as TextBox).Text.Length.Equals(0))
                {
                    return;
                }
            }
            // A point is refused only when the box already contains one.
            if (e.Text == ".")
            {
                if ((sender as TextBox).Text.Contains('.'))
                {
                    bPointAllowed = false;
                }
                else
                    bPointAllowed = true;
            }

            // bPointAllowed is false only for a second decimal point. Since "." is not an int, that
            // keystroke is rejected here.
            if (!int.TryParse(e.Text, out int _) && !bPointAllowed)
            {
                e.Handled = true;
            }

            // The new character is tried as if typed at the end of the text. For example, "12"
            // followed by "a" gives "12a", which does not parse, so the key is dropped.
            if (!double.TryParse((sender as TextBox).Text + e.Text, out double _))
            {
                e.Handled = true;
            }

            if ((sender as TextBox).Text != null)
            {

                // Splitting on the point gives the digits after it in arrParts[1]. With iDecPrec 2
                // and text "1.23", that part has length 2, which is more than 1. Every further key
                // is then refused, even digits meant to go before the point.
                string[] arrParts = (sender as TextBox).Text.Split('.').ToArray();
                if (arrParts != null && arrParts.Length > 1 && arrParts[1].Length > iDecPrec - 1)
                {
                    e.Handled = true;
                }
            }
            #endregion
        }

        private void grdBinReservation_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var txt = e.EditingElement as TextBox;
            txt.PreviewTextInput += TextBox_PreviewTextInput;
        }

        /// <summary>
        /// Runs the checks on a bin reservation edit once the current cell moves away. It relies on
        /// bEdit and dPreviousQty set by grdBinReservation_BeginningEdit.
        /// </summary>
        private void grdBinReservation_CurrentCellChanged(object sender, EventArgs e)
        {
            #region Visual Grid

            // Committing first lets grdBinReservation_CellEditEnding store the typed value in the
            // row before it is read below.
            grdBinReservation.CommitEdit();

            // Array.FindIndex gives the position of the first selected reservation, or -1 if none
            // is selected. The quantity column stays editable only when the product grid shows
            // that same line.
            if (grdProductDetails.SelectedIndex != Array.FindIndex(this.arrReservations, p => p.IsSelected))
            {
                grdBinReservation.Columns[4].IsReadOnly = true;
                return;
            }
            else
                grdBinReservation.Columns[4].IsReadOnly = false;


            if (grdBinReservation.SelectedIndex < 0)
                return;

            if (grdProductDetails.SelectedIndex < 0)
                return;


            // The checks run only when the fifth column is the "Qty To Reserve" column and an edit
            // has begun. bEdit is cleared at once, so each edit is checked once.
            if (Convert.ToString(grdBinReservation.Columns[4].Header) == Convert.ToString("Qty To Reserve") && bEdit == true)
            {
                bEdit = false;
                decimal dValue = ((binReservation[])grdBinReservation.ItemsSource)[grdBinReservation.SelectedIndex].ReserveQty;


                // For example, with BalanceQty 5, a previous value of 2 and a typed 7, the user
                // sees a message and the row goes back to 2.
                if (dValue > ((binReservation[])grdBinReservation.ItemsSource)[grdBinReservation.SelectedIndex].BalanceQty)
                {
                    System.Windows.MessageBox.Show("Reserve Quantity can not be greater than available qty");
                    ((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().ToArray()[grdBinReservation.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinReservation.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else if (dValue < ((binReservation[])grdBinReservation.ItemsSource)[grdBinReservation.SelectedIndex].ReleasedQty)
                {
                    System.Windows.MessageBox.Show("Reserve quantity can not be less than released qty");
                    ((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().ToArray()[grdBinReservation.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinReservation.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else if (((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().Sum(p => p.ReserveQty) > ((Transactions.Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).Quantity)
                {
                    System.Windows.MessageBox.Show("Reserve qty can not be greater than selected product qty", "Entry Error");
                    ((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().ToArray()[grdBinReservation.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinReservation.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else
                {
                    // When b_BinEnabled is set, the total must also reach the product quantity
                    // exactly. A shortfall puts back the edited row, and no return is needed
                    // because the method ends here.
                    if(b_BinEnabled)
                    {
                        if (((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().Sum(p => p.ReserveQty) < ((Transactions.Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).Quantity)
                        {
                            System.Windows.MessageBox.Show("Reserve qty can not be less than selected bin qty", "Entry Error");
                            ((binReservation[])grdBinReservation.ItemsSource).OfType<binReservation>().ToArray()[grdBinReservation.SelectedIndex].ReserveQty = dPreviousQty;
                            grdBinReservation.Items.Refresh();
                            dPreviousQty = default(decimal);
                            dValue = default(decimal);
                        }
                    } 
                }
            }
            #endregion
        }

        /// <summary>
        /// Stores the typed stock quantity in the grid's row object.
        /// </summary>
        private void grdStockReservation_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            #region Visual Grid
            // A cleared cell is treated as zero instead of failing the conversion.
            if (((TextBox)e.EditingElement).Text == "")
            {
                ((TextBox)e.EditingElement).Text = "0";
            }

            // Convert.ToDecimal parses with the current culture and throws on text that is not a
            // number.
            decimal dValue = Convert.ToDecimal(((TextBox)e.EditingElement).Text == "" ? "0" : ((TextBox)e.EditingElement).Text);

            // The index is SelectedIndex within the items of type stockReservation in ItemsSource,
            // so it assumes all items are of that type.
            this.grdStockReservation.ItemsSource.OfType<stockReservation>().ToArray()[grdStockReservation.SelectedIndex].ReserveQty = dValue;

            #endregion
        }

        /// <summary>
        /// Same as the stock grid, for batch rows in grdBatch.
        /// </summary>
        private void grdBatch_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            #region Visual Grid
            if (((TextBox)e.EditingElement).Text == "")
            {
                ((TextBox)e.EditingElement).Text = "0";
            }

            decimal dVal = Convert.ToDecimal(((TextBox)e.EditingElement).Text == "" ? "0" : ((TextBox)e.EditingElement).Text);

            grdBatch.ItemsSource.OfType<batchReservation>().ToArray()[grdBatch.SelectedIndex].ReserveQty = dVal;
            #endregion
        }

        /// <summary>
        /// Writes the value that grdBinReservation_CurrentCellChanged later checks against
        /// BalanceQty, ReleasedQty and the product quantity.
        /// </summary>
        private void grdBinReservation_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            #region Visual Grid
            if (((TextBox)e.EditingElement).Text == "")
                ((TextBox)e.EditingElement).Text = "0";

            decimal dValue = Convert.ToDecimal(((TextBox)e.EditingElement).Text == "" ? "0" : ((TextBox)e.EditingElement).Text);

            grdBinReservation.ItemsSource.OfType<binReservation>().ToArray()[grdBinReservation.SelectedIndex].ReserveQty = dValue;
            #endregion
        }

        /// <summary>
        /// Writes the value that grdBinBatch_CurrentCellChanged later checks.
        /// </summary>
        private void grdBinBatch_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            #region Visual grid

            if (((TextBox)e.EditingElement).Text == "")
            {
                ((TextBox)e.EditingElement).Text = "0";
            }

            decimal dValue = Convert.ToDecimal(((TextBox)e.EditingElement).Text == "" ? "0" : ((TextBox)e.EditingElement).Text);

            grdBinBatch.ItemsSource.OfType<batchReservation>().ToArray()[grdBinBatch.SelectedIndex].ReserveQty = dValue;
            #endregion
        }

        /// <summary>
        /// Gives grdBatch the same keystroke filter as the other grids.
        /// </summary>
        private void grdBatch_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var txt = e.EditingElement as TextBox;
            txt.PreviewTextInput += TextBox_PreviewTextInput;
        }

        /// <summary>
        /// Marks the start of a bin quantity edit. It allows editing only while the product grid's
        /// row is the first selected reservation.
        /// </summary>
        private void grdBinReservation_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (grdProductDetails.SelectedIndex != Array.FindIndex(this.arrReservations, p => p.IsSelected))
            {
                e.Column.IsReadOnly = true;
                return;
            }
            else
                e.Column.IsReadOnly = false;
            // Reads the header of the column holding the fifth selected cell, so the check assumes
            // at least five cells are selected.
            if (Convert.ToString(grdBinReservation.SelectedCells[4].Column.Header) == Convert.ToString("Qty To Reserve"))
            {
                bEdit = true;
                // The value saved here is what grdBinReservation_CurrentCellChanged puts back if
                // the new value fails a check.
                dPreviousQty = ((binReservation[])grdBinReservation.ItemsSource)[grdBinReservation.SelectedIndex].ReserveQty;
            }
        }

        /// <summary>
        /// Checks edits in grdBinBatch the same way as grdBinReservation_CurrentCellChanged, using
        /// the balance, released and product-quantity rules.
        /// </summary>
        private void grdBinBatch_CurrentCellChanged(object sender, EventArgs e)
        {
            grdBinBatch.CommitEdit();

            if (grdProductDetails.SelectedIndex != Array.FindIndex(this.arrReservations, p => p.IsSelected))
            {
                grdBinBatch.Columns[4].IsReadOnly = true;
                return;
            }
            else
                grdBinBatch.Columns[4].IsReadOnly = false;

            if (grdBinBatch.SelectedIndex < 0)
                return;
            if (grdProductDetails.SelectedIndex < 0)
                return;


            if (Convert.ToString(grdBinBatch.Columns[4].Header) == Convert.ToString("Qty To Reserve") && bEdit == true)
            {
                bEdit = false;
                decimal dValue = ((batchReservation[])grdBinBatch.ItemsSource)[grdBinBatch.SelectedIndex].ReserveQty;

                if (dValue > ((batchReservation[])grdBinBatch.ItemsSource)[grdBinBatch.SelectedIndex].BalanceQty)
                {
                    System.Windows.MessageBox.Show("Reserve Quantity can not be greater than available qty");
                    ((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().ToArray()[grdBinBatch.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinBatch.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else if (dValue < ((batchReservation[])grdBinBatch.ItemsSource)[grdBinBatch.SelectedIndex].ReleasedQty)
                {
                    System.Windows.MessageBox.Show("Reserve quantity can not be less than released qty");
                    ((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().ToArray()[grdBinBatch.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinBatch.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else if (((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().Sum(p => p.ReserveQty) > ((Transactions.Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).Quantity)
                {
                    System.Windows.MessageBox.Show("Reserve qty can not be greater than selected product qty", "Entry Error");
                    ((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().ToArray()[grdBinBatch.SelectedIndex].ReserveQty = dPreviousQty;
                    grdBinBatch.Items.Refresh();
                    dPreviousQty = default(decimal);
                    dValue = default(decimal);
                    return;
                }
                else
                {
                    // Here the exact-total rule applies when either bin or batch is enabled.
                    if(b_BinEnabled || b_BatchEnabled)
                    {
                        if (((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().Sum(p => p.ReserveQty) < ((Transactions.Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).Quantity)
                        {
                            System.Windows.MessageBox.Show("Reserve qty can not be less than selected batch qty", "Entry Error");
                            ((batchReservation[])grdBinBatch.ItemsSource).OfType<batchReservation>().ToArray()[grdBinBatch.SelectedIndex].ReserveQty = dPreviousQty;
                            grdBinBatch.Items.Refresh();
                            dPreviousQty = default(decimal);
                            dValue = default(decimal);
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Starts a grdBinBatch edit by saving the row's ReserveQty in dPreviousQty and setting
        /// bEdit, which grdBinBatch_CurrentCellChanged uses.
        /// </summary>
        private void grdBinBatch_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (grdProductDetails.SelectedIndex != Array.FindIndex(this.arrReservations, p => p.IsSelected))
            {
                e.Column.IsReadOnly = true;
                return;
            }
            else
                e.Column.IsReadOnly = false;

            if (Convert.ToString(grdBinBatch.SelectedCells[4].Column.Header) == Convert.ToString("Qty To Reserve"))
            {
                bEdit = true;
                dPreviousQty = ((batchReservation[])grdBinBatch.ItemsSource)[grdBinBatch.SelectedIndex].ReserveQty;
            }
        }

        /// <summary>
        /// Has an empty body, so selection changes in the search box do nothing here.
        /// </summary>
        private void txtSearchmaster_SelectionChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Colours matching rows yellow and the others white in both batch grids, scrolling each
        /// match into view.
        /// </summary>
        private void txtSearchmaster_Search(object sender, RoutedEventArgs e)
        {

            for (int i = 0; i < grdBatch.Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)grdBatch.ItemContainerGenerator.ContainerFromIndex(i);
                // Rows that are virtualised have no container yet, so such a row is scrolled into
                // view to generate it before it is checked.
                if (row == null)
                {
                    grdBatch.ScrollIntoView(grdBatch.Items[i]);
                    grdBatch.UpdateLayout();
                    row = (DataGridRow)grdBatch.ItemContainerGenerator.ContainerFromIndex(i);
                }
                // If the row still has no container after scrolling, the loop stops, and later
                // rows keep their previous colour.
                if (row == null)
                    break;
                // The search text is upper-cased and matched case-sensitively, so "ab" finds
                // "XAB1" but not "xab1". An empty search matches every row.
                if (((batchReservation[])grdBatch.ItemsSource)[i].BatchNo.Contains(txtSearchmaster.Text.ToUpper()))
                {
                    row.Background = System.Windows.Media.Brushes.Yellow;
                    grdBatch.UpdateLayout();
                    grdBatch.ScrollIntoView(row.Item);
                }
                else
                {
                    row.Background = System.Windows.Media.Brushes.White;
                }
            }

            // Repeats the same highlighting pass over grdBinBatch.
            for (int i = 0; i < grdBinBatch.Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)grdBinBatch.ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null)
                {
                    grdBinBatch.ScrollIntoView(grdBinBatch.Items[i]);
                    grdBinBatch.UpdateLayout();
                    row = (DataGridRow)grdBinBatch.ItemContainerGenerator.ContainerFromIndex(i);
                }
                if (row == null)
                    break;
                if (((batchReservation[])grdBinBatch.ItemsSource)[i].BatchNo.Contains(txtSearchmaster.Text.ToUpper()))
                {
                    row.Background = System.Windows.Media.Brushes.Yellow;
                    grdBinBatch.UpdateLayout();
                    grdBinBatch.ScrollIntoView(row.Item);
                }
                else
                {
                    row.Background = System.Windows.Media.Brushes.White;
                }
            }
        }
    }
}

/*
 * Handles the stock reservation popup's buttons and the edit-start events of its batch and RMA
 * grids. Every handler works on the reservation in arrReservations whose IsSelected flag is set,
 * and branches on its ReserveType (2 for stock, 3 for the modes picked by the ReserveByBin,
 * ReserveByBatch and ReserveByRMA flags) to choose the grid and list it touches. Filter reloads
 * details through GetReservationDetails and refills the grid for the mode, Pick fills the selected
 * row's reserve quantity or ticks an RMA row, and Cancel asks the Transactions service to cancel
 * the request. bIscancel, set by a successful cancel, decides what Ok does before the dialog ends.
 */
namespace Focus.Transactions.UI
{
    #region Using Directives

    using System;
    using System.Data;
    using System.Linq;
    using Focus;
    using Focus.Common.DataStructs;
    using Focus.Conn;
    using FControls;
    using Transitionals;
    using TransMethods = Focus.Common.DataStructs.TransMethods;
    using Focus.Transactions.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.Masters.DataStructs;
    using System.Windows;
    using System.Windows.Controls;
    #endregion Using Directives

    /// <summary>
    ///  Interaction logic for wndStockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FPopupWindow
    {
        #region UI Events

        /// <summary>
        /// Batch Grid beginning edit allows editing only for the selected product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdBatch_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Edits are allowed only while the product grid row is the first reservation flagged
            // IsSelected; otherwise the whole column being edited is made read-only, not just this
            // cell.
            if (grdProductDetails.SelectedIndex != Array.FindIndex(arrReservations, p => p.IsSelected ))
                e.Column.IsReadOnly = true;
            else
            {
                e.Column.IsReadOnly = false;
                // Only the cell at position 3 of the selected cells is checked; when its header is
                // not the text "Qty To Reserve" the handler stops after unlocking the column,
                // without recording anything.
                if (Convert.ToString(grdBatch.SelectedCells[3].Column.Header) != "Qty To Reserve") return;
                bEdit = true;
                // Keeps the row's reserve quantity as it was before this edit, read from the bound
                // BatchWiseReservationDetails array at the grid's selected row, together with the
                // bEdit flag.
                dPreviousQty = ((BatchWiseReservationDetails[])grdBatch.ItemsSource)[grdBatch.SelectedIndex].ReserveQty;
            }
        }

        /// <summary>
        /// Assign the Reserved details based on filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            // bPopUpLoad is true only while the details are reloaded and is set back to false
            // right after.
            bPopUpLoad = true;
            GetReservationDetails(arrReservations, objResPref);
            bPopUpLoad = false;
            // Moves the product grid to the flagged reservation, which the BeginningEdit handlers
            // compare against to decide whether edits are allowed.
            grdProductDetails.SelectedIndex = Array.FindIndex(arrReservations, p => p.IsSelected);
            // First() throws when no reservation is flagged IsSelected. Type 2 refills the stock
            // grid, type 3 is split by flags below, and any other type refills nothing.
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 2)
                AssignStockReservedValue();
            else if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 3)
            {
                // Within type 3, bin alone refills bin values, batch alone refills batch values,
                // and when neither bin nor batch is set the RMA refill runs whatever the RMA flag
                // holds; bin with batch or RMA, and batch with RMA, refill nothing.
                if (arrReservations.Where(p => p.IsSelected).First().ReserveByBin)
                {
                    if (!arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                    {
                        if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                            AssignBinReservedValue();
                    }
                }
                else if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                {
                    if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                        AssignBatchReservedValue();
                }
                else
                    AssignRMAReservedValue();
            }
        }         
         
        /// <summary>
        /// Cancel the reservation on click of Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Each check below returns without calling the service when the selected reservation's
            // list for its mode is empty: the stock list for type 2, and for type 3 the batch, bin
            // or RMA list when that flag alone is set. Combined type 3 modes reach the service
            // call unchecked.
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 2)
            {
                // The cast assumes a type 2 reservation is a StockReservationList at run time; any
                // other type throws InvalidCastException.
                if (((StockReservationList)(arrReservations.Where(p => p.IsSelected).First())).StockList.Count == 0)
                    return;
            }
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 3)
            {
                if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                {
                    if (!arrReservations.Where(p => p.IsSelected).First().ReserveByBin)
                    {
                        if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                        {
                            // Batch alone: an empty BatchList means there is nothing to cancel.
                            if (((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Count == 0)
                                return;
                        }
                    }
                }
            }
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 3)
            {
                if (!arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                {
                    if (arrReservations.Where(p => p.IsSelected).First().ReserveByBin)
                    {
                        if (!arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                        {
                            // Bin alone: an empty BinList means there is nothing to cancel.
                            if (((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList.Count == 0)
                                return;
                        }
                    }
                }
            }
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == 3)
            {
                if (!arrReservations.Where(p => p.IsSelected).First().ReserveByBatch)
                {
                    if (!arrReservations.Where(p => p.IsSelected).First().ReserveByBin)
                    {
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA)
                        {
                            // RMA alone: an empty RMAList means there is nothing to cancel.
                            if (((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Count == 0)
                                return;
                        }
                    }
                }
            }

            // The service takes an array of request transaction ids; here it holds just the
            // selected reservation's ReqTransactionId.
            long[] arrReqTransactionId = new long[1];
            arrReqTransactionId[0] = arrReservations.Where(p => p.IsSelected).First().ReqTransactionId;
            
            Output objOutput = new Output();
            // The Output created above is replaced by the service's reply; ReturnData is read as a
            // success flag and Message is shown when it is false.
            objOutput = Connection.CallServeRequest(ServiceType.Transactions, new object[] { TransMethods.CancelReservation, arrReqTransactionId });
            if (Convert.ToBoolean(objOutput.ReturnData))
            {
                FMessageBox.Show("Reservation cancelled successfully", "");
                // Clears StockReservationDetails and sets bIscancel, which btnOk_Click reads to
                // choose CancelledResStock, then ends the dialog with a true result.
                StockReservationDetails = null;
                bIscancel = true;
                base.DialogResult = true;
            }
            else
                FMessageBox.Show(objOutput.Message);
        }

        /// <summary>
        /// Close the window on click of Ok button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A successful cancel switches Ok from finalising the split reserved stock to handling
            // the cancelled stock; both paths end the dialog with a true result.
            if (!bIscancel)
            {
                SplittedReservedStock();
            }
            else
            {
                CancelledResStock();              
            }
            base.DialogResult = true;
        }

        /// <summary>
        /// RMA Grid beginning edit allows editing only for the selected product and unreleased rows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdRMAWiseReservation_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Same gate as the batch grid: only the flagged reservation's product may be edited,
            // else the column is made read-only.
            if (grdProductDetails.SelectedIndex != Array.FindIndex(arrReservations, p => p.IsSelected))
                e.Column.IsReadOnly = true;
            else
            {
                e.Column.IsReadOnly = false;
                // Rows with any released quantity can't be edited at all, so the edit itself is
                // cancelled rather than the column being locked.
                if (((RMAWiseReservationDetails[])grdRMAWiseReservation.ItemsSource)[grdRMAWiseReservation.SelectedIndex].ReleasedQty > 0)
                {
                    e.Cancel = true;
                    return;
                }
                // Only the cell at position 5 of the selected cells is checked; for the "Selected"
                // column the row's tick state before the edit is kept in bPreSelected along with
                // bEdit.
                if (Convert.ToString(grdRMAWiseReservation.SelectedCells[5].Column.Header) != "Selected") return;
                bEdit = true;
                bPreSelected = ((RMAWiseReservationDetails[])grdRMAWiseReservation.ItemsSource)[grdRMAWiseReservation.SelectedIndex].Selected;
            }
        }

        /// <summary>
        /// Pick reservation based on qty entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPick_Click(object sender, RoutedEventArgs e)
        {
            // Most branches return or break after the first reservation flagged IsSelected; bin
            // with RMA uses continue, and an RMA row already selected or a negative RMA quantity
            // lets the loop go on to later flagged reservations.
            try
            {                
                int iIndex = 0;
                for (int iCount = 0; iCount < arrReservations.Length; iCount++)
                {
                    var objReservation = arrReservations[iCount];
                    if (objReservation.IsSelected)
                    {
                        if (objReservation.ReserveType == 2)
                        {
                            // Stock mode works on the stock grid's selected row; dQty starts as
                            // the reservation's total Quantity.
                            iIndex = grdStockReservation.SelectedIndex;
                            decimal dQty = objReservation.Quantity;
                            decimal dQtyAvail = grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray()[iIndex].BalanceQty;
                            var arrGridItemSource = grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray();
                            // A row with no balance is left as it is and the pick ends.
                            if (dQtyAvail == Convert.ToDecimal(0))
                                return;
                            // Quantity reserved on the other rows: the sum over all rows minus
                            // this row's own ReserveQty, so picking the same row again replaces
                            // its value instead of adding to it.
                            decimal dAlreadyReserved = grdStockReservation.ItemsSource.OfType<StockReservationDetails>().Sum(p => p.ReserveQty);
                            dAlreadyReserved -= grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray()[iIndex].ReserveQty;
                            // Read from the same BalanceQty as dQtyAvail, so the caps below in
                            // this branch come to that one value.
                            decimal dQtyAvailToReserve = grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray()[iIndex].BalanceQty;
                            // dQty becomes what is still to reserve. Example: Quantity 100 with 30
                            // on other rows leaves 70; a BalanceQty of 50 reserves 50, while a
                            // BalanceQty of 80 reserves 70.
                            dQty = dQty - dAlreadyReserved;
                            if (dQty >= dQtyAvail)
                            {
                                dQtyAvail = dQtyAvailToReserve > dQtyAvail ? dQtyAvail : dQtyAvailToReserve;
                                // The value is rounded to iDecPrec places and written through a
                                // fresh array and through arrGridItemSource, both taken from the
                                // same ItemsSource.
                                grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                arrGridItemSource[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                            }
                            else if (dQty < dQtyAvail)
                            {
                                dQty = dQtyAvailToReserve > dQty ? dQty : dQtyAvailToReserve;
                                grdStockReservation.ItemsSource.OfType<StockReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                arrGridItemSource[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                            }
                            // Refresh redraws the rows from ItemsSource so the new quantity shows;
                            // returning stops any later reservation from being picked.
                            grdStockReservation.Items.Refresh();
                            return;
                        }
                        else if (objReservation.ReserveType == 3)
                        {
                            if (objReservation.ReserveByBin)
                            {
                                if (objReservation.ReserveByBatch)
                                {
                                    // Bin with batch uses the bin batch grid; availability is
                                    // ActualAvailableQty and BalanceQty is the cap.
                                    iIndex = grdBinBatch.SelectedIndex;
                                    decimal dQty = objReservation.Quantity;

                                    var dQtyAvail = Convert.ToDecimal(grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ActualAvailableQty);
                                    if (dQtyAvail == Convert.ToDecimal(0))
                                        return;
                                    var objBatchWiseReservationDetailsArr = grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray();
                                    decimal dAlreadyReserved = grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().Sum(p => p.ReserveQty);
                                    dAlreadyReserved -= grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty;
                                    var dQtyAvailToReserve = Convert.ToDecimal(grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].BalanceQty);
                                    // Example: Quantity 40 with 10 on other rows leaves 30; with
                                    // ActualAvailableQty 25 and BalanceQty 20, 30 is at least 25,
                                    // so the row gets the lesser of 25 and 20, which is 20.
                                    dQty = dQty - dAlreadyReserved;

                                    if (dQty >= dQtyAvail)
                                    {
                                        dQtyAvail = dQtyAvailToReserve > dQtyAvail ? dQtyAvail : dQtyAvailToReserve;
                                        grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                        objBatchWiseReservationDetailsArr[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                    }
                                    else if (dQty < dQtyAvail)
                                    {
                                        dQty = dQtyAvailToReserve > dQty ? dQty : dQtyAvailToReserve;
                                        grdBinBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                        objBatchWiseReservationDetailsArr[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                    }
                                    grdBinBatch.Items.Refresh();
                                    return;
                                }
                                else if (objReservation.ReserveByRMA)
                                {
                                    // Bin with RMA has no pick here; continue moves to any later
                                    // reservation flagged IsSelected.
                                    continue;
                                }
                                else
                                {
                                    // Bin alone follows the stock steps on the bin grid, with
                                    // BalanceQty as both availability and cap.
                                    iIndex = grdBinReservation.SelectedIndex;
                                    decimal dQty = objReservation.Quantity;

                                    var dQtyAvail = grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray()[iIndex].BalanceQty;
                                    if (dQtyAvail == Convert.ToDecimal(0))
                                        return;
                                    var arrGridItemSource = grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray();
                                    decimal dAlreadyReserved = grdBinReservation.ItemsSource.OfType<BinReservationDetails>().Sum(p => p.ReserveQty);
                                    dAlreadyReserved -= grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray()[iIndex].ReserveQty;
                                    var dQtyAvailToReserve = grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray()[iIndex].BalanceQty;
                                    dQty = dQty - dAlreadyReserved;

                                    if (dQty >= dQtyAvail)
                                    {
                                        dQtyAvail = dQtyAvailToReserve > dQtyAvail ? dQtyAvail : dQtyAvailToReserve;
                                        grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                        arrGridItemSource[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                    }
                                    else if (dQty < dQtyAvail)
                                    {
                                        dQty = dQtyAvailToReserve > dQty ? dQty : dQtyAvailToReserve;
                                        grdBinReservation.ItemsSource.OfType<BinReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                        arrGridItemSource[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                    }
                                    grdBinReservation.Items.Refresh();
                                    return;
                                }
                            }
                            else
                            {
                                if (objReservation.ReserveByBatch)
                                {
                                    // RMA picks tick a row instead of setting a quantity; the
                                    // grid's selected index is used for both RMAList and the grid
                                    // items, so the two must be in the same order.
                                    if (objReservation.ReserveByRMA)
                                    {
                                        iIndex = grdRMAWiseReservation.SelectedIndex;
                                        decimal dQty = objReservation.Quantity;
                                        if (dQty > 0)
                                        {
                                            var arrGridItemSource = grdRMAWiseReservation.ItemsSource.OfType<RMAWiseReservationDetails>().ToArray();
                                            // A row already marked AlreadySelected is not ticked
                                            // again and the loop carries on.
                                            if (Convert.ToBoolean(((RMAReservationList)objReservation).RMAList[iIndex].AlreadySelected) == false)
                                            {
                                                ((RMAReservationList)objReservation).RMAList[iIndex].Selected = true;
                                                arrGridItemSource[iIndex].Selected = true;
                                                grdRMAWiseReservation.Items.Refresh();
                                                // break ends the loop once one row is ticked in the
                                                // list and the grid source and the grid is redrawn.
                                                break;
                                            }
                                        }
                                        else if (dQty == 0)
                                            break;
                                    }
                                    else
                                    {
                                        // Batch alone follows the bin-with-batch steps on
                                        // grdBatch; dQty is reduced before the cap is read, which
                                        // leaves the result the same.
                                        iIndex = grdBatch.SelectedIndex;
                                        decimal dQty = objReservation.Quantity;

                                        var dQtyAvail = Convert.ToDecimal(grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ActualAvailableQty);
                                        if (dQtyAvail == Convert.ToDecimal(0))
                                            return;
                                        var objBatchWiseReservationDetailsArr = grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray();
                                        decimal dAlreadyReserved = grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().Sum(p => p.ReserveQty);
                                        dAlreadyReserved -= grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty;
                                        dQty = dQty - dAlreadyReserved;
                                        var dQtyAvailToReserve = Convert.ToDecimal(grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].BalanceQty);

                                        if (dQty >= dQtyAvail)
                                        {
                                            dQtyAvail = dQtyAvailToReserve > dQtyAvail ? dQtyAvail : dQtyAvailToReserve;
                                            grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                            objBatchWiseReservationDetailsArr[iIndex].ReserveQty = Math.Round(dQtyAvail, iDecPrec);
                                        }
                                        else if (dQty < dQtyAvail)
                                        {
                                            dQty = dQtyAvailToReserve > dQty ? dQty : dQtyAvailToReserve;
                                            grdBatch.ItemsSource.OfType<BatchWiseReservationDetails>().ToArray()[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                            objBatchWiseReservationDetailsArr[iIndex].ReserveQty = Math.Round(dQty, iDecPrec);
                                        }
                                        grdBatch.Items.Refresh();
                                        return;
                                    }
                                }
                                else
                                {
                                    // Neither bin nor batch set: the RMA tick logic runs as in the
                                    // batch-with-RMA case, whatever the RMA flag holds.
                                    iIndex = grdRMAWiseReservation.SelectedIndex;
                                    decimal dQty = objReservation.Quantity;
                                    if (dQty > 0)
                                    {
                                        var arrGridItemSource = grdRMAWiseReservation.ItemsSource.OfType<RMAWiseReservationDetails>().ToArray();
                                        if (Convert.ToBoolean(((RMAReservationList)objReservation).RMAList[iIndex].AlreadySelected) == false)
                                        {
                                            ((RMAReservationList)objReservation).RMAList[iIndex].Selected = true;
                                            arrGridItemSource[iIndex].Selected = true;
                                            grdRMAWiseReservation.Items.Refresh();
                                            break;
                                        }
                                    }
                                    else if (dQty == 0)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Any exception, such as from an index of -1 when no grid row is selected, ends
                // here; the ToString result is discarded, so the pick stops with no message.
                e1.ToString();
            }
        }

        /// <summary>
        /// Auto allocates the Reservation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAutoAllocate_Click(object sender, RoutedEventArgs e)
        {
            // All allocation work is in AutoAllocationReservation; this handler only calls it.
            AutoAllocationReservation();
        }

        #endregion UI Events
    }
}

/*
 * Drives the stock reservation popup's lower grids: for the product row whose IsSelected is set,
 * it picks one of five tabs (plain stock, batch, RMA, bin, bin with batch) from ReserveType and
 * the ReserveByBin, ReserveByBatch and ReserveByRMA flags, binds that tab's grid and hides the
 * others. BindReservationGrid makes this choice for the selected entry, and
 * grdProductDetails_SelectionChanged repeats it whenever the user moves to another product row.
 * The CurrentCellChanged handlers check quantity edits. They rely on the shared bEdit flag marking
 * a pending edit and on dPreviousQty holding the value to put back when an entry is rejected.
 * FillBinWiseReserveDetails builds per-bin detail rows into arrProductWiseResDetail and carries
 * over quantities already entered in arrRes.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using FocusControls = FControls;
using ReservationType = Focus.Common.DataStructs.ReserveType;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for StockReservation.xaml
	/// </summary>
	public partial class wndStockReservation : FControls.FPopupWindow
	{
        /// <summary>
        /// Method to assign bin with quantity based on aviology type
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="iOldIndex"></param>
        /// <param name="objReservations"></param>
        private void FillBinWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {
            // Walks the bins by the count of arrReservations[iIndex] but reads each bin from
            // objReservations, so objReservations must hold at least as many bins; each pass
            // creates one new BinReservationDetails and appends it to the product-wise detail
            // list.
            for (int iIndx = 0; iIndx < ((BinReservationList)arrReservations[iIndex]).BinList.Count; iIndx++)
            {

                BinReservationDetails objBR = new BinReservationDetails();
                objBR.AvailableForReserveQty = ((BinReservationList)objReservations).BinList[iIndx].AvailableForReserveQty;
                // ActualAvailableQty starts from the same AvailableForReserveQty value as
                // AvailableForReserveQty, not from AvailableBinQty.
                objBR.ActualAvailableQty = ((BinReservationList)objReservations).BinList[iIndx].AvailableForReserveQty;
                objBR.AvailableBinQty = ((BinReservationList)objReservations).BinList[iIndx].AvailableBinQty; 
                objBR.DocumentId = ((BinReservationList)objReservations).BinList[iIndx].DocumentId;
                objBR.InvTagName = ((BinReservationList)objReservations).BinList[iIndx].InvTagName;
                objBR.IsReserveOrRelease = ((BinReservationList)objReservations).BinList[iIndx].IsReserveOrRelease;
                objBR.BinQty = ((BinReservationList)objReservations).BinList[iIndx].BinQty;
                objBR.ReservedQty = ((BinReservationList)objReservations).BinList[iIndx].ReservedQty;
                objBR.Bins = ((BinReservationList)objReservations).BinList[iIndx].Bins;
                objBR.InvTagId = ((BinReservationList)objReservations).BinList[iIndx].InvTagId;
                objBR.FullFillTransId = ((BinReservationList)objReservations).BinList[iIndx].FullFillTransId;

                // The branch depends on the string form of arrRes[iIndex]: when it differs from
                // this fixed type-name text, quantities already entered in arrRes are carried
                // over; when it matches, the reserve quantity comes from arrReservations instead.
                if (arrRes[iIndex].ToString() != "Focus.Transactions.BinReservationList.Reservations")
                {
                    // Looks for a bin in arrRes with the same Bins, InvTagId and FullFillTransId;
                    // when none matches, objBR keeps its default ReserveQty and the source bin's
                    // BalanceQty is left unchanged.
                    if (((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.Bins == ((BinReservationList)objReservations).BinList[iIndx].Bins && 
                        p.InvTagId == ((BinReservationList)objReservations).BinList[iIndx].InvTagId && 
                        p.FullFillTransId == ((BinReservationList)objReservations).BinList[iIndx].FullFillTransId).Count() > 0)
                    {
                        // Takes the ReserveQty of the first matching bin, so any further matches
                        // are ignored.
                        decimal dQty = ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.Bins == ((BinReservationList)objReservations).BinList[iIndx].Bins &&
                        p.InvTagId == ((BinReservationList)objReservations).BinList[iIndx].InvTagId &&
                        p.FullFillTransId == ((BinReservationList)objReservations).BinList[iIndx].FullFillTransId).First().ReserveQty;

                        // The carried quantity is written both to the new row and back onto the
                        // source bin, whose balance is then recomputed; for example
                        // AvailableForReserveQty 10, ReservedQty 3 and AlreadyReserved 2 give
                        // BalanceQty 5.
                        objBR.ReserveQty = dQty;
                        ((BinReservationList)objReservations).BinList[iIndx].ReserveQty = dQty;
                        ((BinReservationList)objReservations).BinList[iIndx].BalanceQty = ((BinReservationList)objReservations).BinList[iIndx].AvailableForReserveQty -
                                                                                          ((BinReservationList)objReservations).BinList[iIndx].ReservedQty - 
                                                                                          ((BinReservationList)objReservations).BinList[iIndx].AlreadyReserved;
                    }
                }
                else
                {
                    // In this branch the balance starts from BinQty rather than
                    // AvailableForReserveQty, so BinQty 12, ReservedQty 4 and AlreadyReserved 1
                    // give BalanceQty 7.
                    objBR.ReserveQty = ((BinReservationList)arrReservations[iIndex]).BinList[iIndx].ReserveQty;
                    ((BinReservationList)objReservations).BinList[iIndx].BalanceQty = ((BinReservationList)objReservations).BinList[iIndx].BinQty - 
                                                                                       ((BinReservationList)objReservations).BinList[iIndx].ReservedQty -
                                                                                       ((BinReservationList)objReservations).BinList[iIndx].AlreadyReserved;
                }

                // When iOldIndex is -1 or less the row goes under iIndex; any other value files it
                // under iOldIndex instead.
                if (iOldIndex > -1)
                    ((BinReservationList)arrProductWiseResDetail[iOldIndex]).BinList.Add(objBR);
                else
                    ((BinReservationList)arrProductWiseResDetail[iIndex]).BinList.Add(objBR);
            }
        }
        

		/// <summary>
		/// Function to Bind reservation grid for corresponding row of product listing
		/// </summary>		
		private void BindReservationGrid()
		{
			// Acts on the first entry with IsSelected set that leads to a bound tab, because each
			// branch that binds a tab returns. An entry that reaches no return, such as an RMA
			// entry with an empty list, lets the loop move on to later entries.
			for (int i = 0; i < arrReservations.Length; i++)
			{
				if (arrReservations[i].IsSelected)
				{
					// Tab indices used here and in SelectionChanged are 0 stock, 1 batch, 2 RMA, 3
					// bin and 4 bin with batch; the matching tab is made visible and the other
					// four collapsed.
					if (arrReservations[i].ReserveType == (int)ReservationType.ReservedStock)
					{
						// ItemsSource is replaced only when the list has rows; with an empty list
						// the grid keeps whatever it was bound to before.
						if (((StockReservationList)arrReservations[i]).StockList.Count > 0)
                            this.grdStockReservation.ItemsSource = ((StockReservationList)arrReservations[i]).StockList.ToArray();

						// Keeps the product grid's selection on the entry being shown, which the
						// edit handlers compare against to decide whether quantities may be
						// changed.
						this.grdProductDetails.SelectedIndex = i;

						this.tbReservation.SelectedIndex = 0;

						this.tpStock.Visibility = Visibility.Visible;
						this.tpBatch.Visibility = Visibility.Collapsed;
						this.tpRMA.Visibility = Visibility.Collapsed;
						this.tpBin.Visibility = Visibility.Collapsed;
                        this.tpBinBatch.Visibility = Visibility.Collapsed;
                        // The search box and batch label are shown only for the batch and
                        // bin-with-batch tabs.
                        this.txtSearchmaster.Visibility = Visibility.Hidden;
						lblBatch.Visibility = Visibility.Hidden;
						return;
					}
					else if (arrReservations[i].ReserveType == (int)ReservationType.ReservedStockRMABatchBin)
					{
						if (arrReservations[i].ReserveByBin == true)
						{
							if (arrReservations[i].ReserveByBatch == true)
							{
                                // Bin plus batch plus RMA has no branch here, so such an entry
                                // binds nothing and the loop goes on.
                                if (arrReservations[i].ReserveByRMA == false)
                                {
                                    if (((BatchReservationList)arrReservations[i]).BatchList.Count > 0)
                                        this.grdBinBatch.ItemsSource = ((BatchReservationList)arrReservations[i]).BatchList.ToArray();

                                    this.grdProductDetails.SelectedIndex = i;

                                    this.tbReservation.SelectedIndex = 4;

                                    this.tpStock.Visibility = Visibility.Collapsed;
                                    this.tpBatch.Visibility = Visibility.Collapsed;
                                    this.tpRMA.Visibility = Visibility.Collapsed;
                                    this.tpBin.Visibility = Visibility.Collapsed;
                                    this.tpBinBatch.Visibility = Visibility.Visible;
                                    this.txtSearchmaster.Visibility = Visibility.Visible;
                                    lblBatch.Visibility = Visibility.Visible;
                                    return;
                                }
								
                            }
							else
							{
								// Bin without batch binds the bin grid on tab 3 without looking at
								// ReserveByRMA.
								if (((BinReservationList)arrReservations[i]).BinList.Count > 0)
									this.grdBinReservation.ItemsSource = ((BinReservationList)arrReservations[i]).BinList.ToArray();

								
								this.grdProductDetails.SelectedIndex = i;

								this.tbReservation.SelectedIndex = 3;

								this.tpStock.Visibility = Visibility.Collapsed;
								this.tpBatch.Visibility = Visibility.Collapsed;
								this.tpRMA.Visibility = Visibility.Collapsed;
								this.tpBin.Visibility = Visibility.Visible;
                                this.tpBinBatch.Visibility = Visibility.Collapsed;
                                this.txtSearchmaster.Visibility = Visibility.Hidden;
								lblBatch.Visibility = Visibility.Hidden;
								return;
							}
						}
						else
						{
							if (arrReservations[i].ReserveByBatch == true)
							{
								if(arrReservations[i].ReserveByRMA == true)
								{
									// For RMA tabs the whole block, including the tab switch, runs
									// only when the RMA list has rows.
									if (((RMAReservationList)arrReservations[i]).RMAList.Count > 0)
									{
										this.grdRMAWiseReservation.ItemsSource = ((RMAReservationList)arrReservations[i]).RMAList.ToArray();

										this.grdProductDetails.SelectedIndex = i;

										this.tbReservation.SelectedIndex = 2;

										this.tpStock.Visibility = Visibility.Collapsed;
										this.tpBatch.Visibility = Visibility.Collapsed;
										this.tpRMA.Visibility = Visibility.Visible;
										this.tpBin.Visibility = Visibility.Collapsed;
                                        this.tpBinBatch.Visibility = Visibility.Collapsed;
                                        this.txtSearchmaster.Visibility = Visibility.Hidden;
										lblBatch.Visibility = Visibility.Hidden;
										return;
									}
								}
								else
								{
									// Plain batch reservations are bound to grdBatch, the grid
									// that tab 1 (tpBatch) shows, as selection changes also do
									// for the same case.
									if (((BatchReservationList)arrReservations[i]).BatchList.Count > 0)
										this.grdBatch.ItemsSource = ((BatchReservationList)arrReservations[i]).BatchList.ToArray();

									this.grdProductDetails.SelectedIndex = i;

									this.tbReservation.SelectedIndex = 1;

									this.tpStock.Visibility = Visibility.Collapsed;
									this.tpBatch.Visibility = Visibility.Visible;
									this.tpRMA.Visibility = Visibility.Collapsed;
									this.tpBin.Visibility = Visibility.Collapsed;
                                    this.tpBinBatch.Visibility = Visibility.Collapsed;
									this.txtSearchmaster.Visibility = Visibility.Visible;
									lblBatch.Visibility = Visibility.Visible;
									return;
								}
							}
							else
							{
								// An entry reserved neither by bin nor by batch goes to the RMA
								// tab, whatever ReserveByRMA holds.
								if (((RMAReservationList)arrReservations[i]).RMAList.Count > 0)
								{
									this.grdRMAWiseReservation.ItemsSource = ((RMAReservationList)arrReservations[i]).RMAList.ToArray();

									this.grdProductDetails.SelectedIndex = i;

									this.tbReservation.SelectedIndex = 2;

									this.tpStock.Visibility = Visibility.Collapsed;
									this.tpBatch.Visibility = Visibility.Collapsed;
									this.tpRMA.Visibility = Visibility.Visible;
									this.tpBin.Visibility = Visibility.Collapsed;
                                    this.tpBinBatch.Visibility = Visibility.Collapsed;
                                    this.txtSearchmaster.Visibility = Visibility.Hidden;
									lblBatch.Visibility = Visibility.Hidden;
									return;
								}
							}
						}
					}
				}
			}
		}

        //Purpose  : To close the window when user click on close button
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
            this.Close();
		}

        //Purpose  : During the Begin qty grid editing columns selections
		private void grdStockReservation_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			// Editing is allowed only while the product grid shows the entry whose IsSelected is
			// set (Array.FindIndex gives -1 when none is); otherwise the column being edited is
			// made read-only and the edit stops.
			if (this.grdProductDetails.SelectedIndex != Array.FindIndex<Reservations>(arrReservations, (p => p.IsSelected == true)))
			{
				e.Column.IsReadOnly = true;
				return;
			}
			else
			{
				e.Column.IsReadOnly = false;
			}

			// Reads the header through the fifth selected cell, so the current selection must span
			// at least five cells.
			if (Convert.ToString(this.grdStockReservation.SelectedCells[4].Column.Header) == Convert.ToString("Qty To Reserve"))
			{
				// bEdit tells the stock CurrentCellChanged handler that a quantity edit is
				// pending, and dPreviousQty keeps the row's ReserveQty from before the edit so a
				// rejected entry can be rolled back.
				bEdit = true;
				dPreviousQty = ((StockReservationDetails[])this.grdStockReservation.ItemsSource)[this.grdStockReservation.SelectedIndex].ReserveQty;
			}				
		}

        //Purpose  : To Assign the reser qty value if popup is loaded agin
		private void grdProductDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// While bPopUpLoad is set, selection changes do not rebind the tabs.
			if (bPopUpLoad)
				return;

			// SelectedIndex is -1 when the grid has no selection, which would otherwise index
			// arrReservations out of range.
			if (this.grdProductDetails.SelectedIndex < 0)
				return;

			// Unlike BindReservationGrid, the stock tab also requires the grid item's ProductId to
			// match the array entry at the same index, so grid rows and arrReservations must stay
			// in the same order.
			if(arrReservations[grdProductDetails.SelectedIndex].ReserveType == (int)ReservationType.ReservedStock && arrReservations[grdProductDetails.SelectedIndex].ProductId == Convert.ToInt32(((Reservations)this.grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
			{
				// Filling is left to AssignStockReservedValue; an empty list clears the grid so
				// rows of the previous product do not remain.
				if (((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList.Count > 0)
				{
					AssignStockReservedValue();                    
				}
				else
				{
					this.grdStockReservation.ItemsSource = null;
				}

				// Here the tab is switched even when the list is empty.
				this.tbReservation.SelectedIndex = 0;

				this.tpStock.Visibility = Visibility.Visible;
				this.tpBatch.Visibility = Visibility.Collapsed;
				this.tpRMA.Visibility = Visibility.Collapsed;
				this.tpBin.Visibility = Visibility.Collapsed;
                this.tpBinBatch.Visibility = Visibility.Collapsed;
				this.txtSearchmaster.Visibility = Visibility.Hidden;
				lblBatch.Visibility = Visibility.Hidden;
			}
			else if (arrReservations[grdProductDetails.SelectedIndex].ReserveType == (int)ReservationType.ReservedStockRMABatchBin)
			{
				if (arrReservations[grdProductDetails.SelectedIndex].ReserveByBin == true)
				{
					if (arrReservations[grdProductDetails.SelectedIndex].ReserveByBatch == true)
					{
                        // As in BindReservationGrid, bin with batch and RMA has no branch, leaving
                        // the current tab and grids untouched.
                        if (arrReservations[grdProductDetails.SelectedIndex].ReserveByRMA == false)
                        {
                            if (((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList.Count > 0)
                            {
                                AssignBinBatchReservedValue();
                            }
                            else
                            {
                                this.grdBinBatch.ItemsSource = null;
                            }

                            this.tbReservation.SelectedIndex = 4;

                            this.tpStock.Visibility = Visibility.Collapsed;
                            this.tpBatch.Visibility = Visibility.Collapsed;
                            this.tpRMA.Visibility = Visibility.Collapsed;
                            this.tpBin.Visibility = Visibility.Collapsed;
                            this.tpBinBatch.Visibility = Visibility.Visible;
                            this.txtSearchmaster.Visibility = Visibility.Visible;
                            lblBatch.Visibility = Visibility.Visible;
                        }
						
                    }
					else
					{
						// Bin without batch ignores ReserveByRMA and shows tab 3.
						if (((BinReservationList)arrReservations[grdProductDetails.SelectedIndex]).BinList.Count > 0)
						{
							AssignBinReservedValue();
						}
						else
						{
							this.grdBinReservation.ItemsSource = null;
						}

						this.tbReservation.SelectedIndex = 3;

						this.tpStock.Visibility = Visibility.Collapsed;
						this.tpBatch.Visibility = Visibility.Collapsed;
						this.tpRMA.Visibility = Visibility.Collapsed;
						this.tpBin.Visibility = Visibility.Visible;
                        this.tpBinBatch.Visibility = Visibility.Collapsed;
                        this.txtSearchmaster.Visibility = Visibility.Hidden;
						lblBatch.Visibility = Visibility.Hidden;
					}
				}
				else
				{
					if (arrReservations[grdProductDetails.SelectedIndex].ReserveByBatch == true)
					{
						if(arrReservations[grdProductDetails.SelectedIndex].ReserveByRMA == true)
						{
							// An empty RMA list still switches to tab 2 with a cleared grid,
							// whereas BindReservationGrid skips such an entry.
							if (((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList.Count > 0)
							{
								AssignRMABatchReservedValue();
							}
							else
							{
								this.grdRMAWiseReservation.ItemsSource = null;
							}

							this.tbReservation.SelectedIndex = 2;

							this.tpStock.Visibility = Visibility.Collapsed;
							this.tpBatch.Visibility = Visibility.Collapsed;
							this.tpRMA.Visibility = Visibility.Visible;
							this.tpBin.Visibility = Visibility.Collapsed;
                            this.tpBinBatch.Visibility = Visibility.Collapsed;
                            this.txtSearchmaster.Visibility = Visibility.Hidden;
							lblBatch.Visibility = Visibility.Hidden;
						}
						else
						{
							if (((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList.Count > 0)
							{
								AssignBatchReservedValue();
							}
							else
							{
								this.grdBatch.ItemsSource = null;
							}

							this.tbReservation.SelectedIndex = 1;

							this.tpStock.Visibility = Visibility.Collapsed;
							this.tpBatch.Visibility = Visibility.Visible;
							this.tpRMA.Visibility = Visibility.Collapsed;
							this.tpBin.Visibility = Visibility.Collapsed;
                            this.tpBinBatch.Visibility = Visibility.Collapsed;
							this.txtSearchmaster.Visibility = Visibility.Visible;
							lblBatch.Visibility = Visibility.Visible;
						}
					}
					else
					{
						// An entry reserved neither by bin nor by batch shows the RMA tab, as in
						// BindReservationGrid.
						if (((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList.Count > 0)
						{
							AssignRMAReservedValue();
						}
						else
						{
							this.grdRMAWiseReservation.ItemsSource = null;
						}

						this.tbReservation.SelectedIndex = 2;

						this.tpStock.Visibility = Visibility.Collapsed;
						this.tpBatch.Visibility = Visibility.Collapsed;
						this.tpRMA.Visibility = Visibility.Visible;
						this.tpBin.Visibility = Visibility.Collapsed;
                        this.tpBinBatch.Visibility = Visibility.Collapsed;
                        this.txtSearchmaster.Visibility = Visibility.Hidden;
						lblBatch.Visibility = Visibility.Hidden;
					}
				}
			}
		}

        //Purpose  : To get the valus on grd current cell changed
		private void grdStockReservation_CurrentCellChanged(object sender, EventArgs e)
		{
			// Commits the pending edit first so the bound row's ReserveQty holds the typed value
			// before it is checked.
			grdStockReservation.CommitEdit();

			// Same gate as BeginningEdit: column 4 is locked unless the product grid shows the
			// selected entry.
			if (this.grdProductDetails.SelectedIndex != Array.FindIndex<Reservations>(arrReservations, (p => p.IsSelected == true)))
			{
				this.grdStockReservation.Columns[4].IsReadOnly = true;
				return;
			}
			else
			{
				this.grdStockReservation.Columns[4].IsReadOnly = false;
			}

			// Both selections must exist because the checks below index ItemsSource and
			// grdProductDetails.Items with them.
			if (grdStockReservation.SelectedIndex < 0)
				return;

			if (this.grdProductDetails.SelectedIndex < 0)
				return;


			// The checks run once per edit: bEdit is cleared before validating, so later cell
			// moves without a new edit skip them.
			if (Convert.ToString(this.grdStockReservation.Columns[4].Header) == Convert.ToString("Qty To Reserve") && bEdit == true)
			{
				bEdit = false;
				decimal dQty = ((StockReservationDetails[])this.grdStockReservation.ItemsSource)[this.grdStockReservation.SelectedIndex].ReserveQty;

				// The three checks run in order. The first failure shows a message, puts
				// dPreviousQty back on the row, refreshes the grid and stops. A value exactly
				// equal to BalanceQty or ReleasedQty passes.
				if (dQty > ((StockReservationDetails[])this.grdStockReservation.ItemsSource)[this.grdStockReservation.SelectedIndex].BalanceQty)
				{
					MessageBox.Show("Reserve Quantity can not be greater than available qty");

					((StockReservationDetails[])this.grdStockReservation.ItemsSource).OfType<StockReservationDetails>().ToArray()[this.grdStockReservation.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdStockReservation.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}

                if (dQty < ((StockReservationDetails[])this.grdStockReservation.ItemsSource)[this.grdStockReservation.SelectedIndex].ReleasedQty)
				{
					MessageBox.Show("Reserve quantity can not be less than released qty");

					((StockReservationDetails[])this.grdStockReservation.ItemsSource).OfType<StockReservationDetails>().ToArray()[this.grdStockReservation.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdStockReservation.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}

				// The total over all rows, including the edited one, may not exceed the product's
				// Quantity; with Quantity 10 and other rows holding 4 and 5, entering 3 makes 12
				// and is rolled back, while 1 makes exactly 10 and is kept.
				if (((StockReservationDetails[])this.grdStockReservation.ItemsSource).OfType<StockReservationDetails>().Sum(p => p.ReserveQty) > ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).Quantity)
				{
					MessageBox.Show("Reserve qty can not be greater than selected product qty", "Entry Error");

					((StockReservationDetails[])this.grdStockReservation.ItemsSource).OfType<StockReservationDetails>().ToArray()[this.grdStockReservation.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdStockReservation.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}
			}
		}

        //Purpose  : To get the valus on grd batch current cell changed
		private void grdBatch_CurrentCellChanged(object sender, EventArgs e)
		{
			// Same flow as the stock grid but on column 3 of the batch grid, with
			// BatchWiseReservationDetails rows.
			grdBatch.CommitEdit();

			if (this.grdProductDetails.SelectedIndex != Array.FindIndex<Reservations>(arrReservations, (p => p.IsSelected == true)))
			{
				this.grdBatch.Columns[3].IsReadOnly = true;
				return;
			}
			else
			{
				this.grdBatch.Columns[3].IsReadOnly = false;
			}

			if (grdBatch.SelectedIndex < 0)
				return;

			if (this.grdProductDetails.SelectedIndex < 0)
				return;

			// Runs only when bEdit was set by an earlier edit start; the flag is shared with the
			// stock and RMA handlers.
			if (Convert.ToString(this.grdBatch.Columns[3].Header) == Convert.ToString("Qty To Reserve") && bEdit == true)
			{
				bEdit = false;
				decimal dQty = ((BatchWiseReservationDetails[])this.grdBatch.ItemsSource)[this.grdBatch.SelectedIndex].ReserveQty;

				if (dQty > ((BatchWiseReservationDetails[])this.grdBatch.ItemsSource)[this.grdBatch.SelectedIndex].BalanceQty)
				{
					MessageBox.Show("Reserve qty can not be greater than available qty");

					((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().ToArray()[this.grdBatch.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdBatch.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}

                if (dQty < ((BatchWiseReservationDetails[])this.grdBatch.ItemsSource)[this.grdBatch.SelectedIndex].ReleasedQty)
				{
					MessageBox.Show("Reserve qty can not be less than released qty");

					((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().ToArray()[this.grdBatch.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdBatch.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}

				if (((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().Sum(p => p.ReserveQty) > ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).Quantity)
				{
					MessageBox.Show("Reserve qty can not be greater than selected product qty", "Entry Error");

					((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().ToArray()[this.grdBatch.SelectedIndex].ReserveQty = dPreviousQty;

					this.grdBatch.Items.Refresh();
					dPreviousQty = 0;
					dQty = 0;
					return;
				}

				// With b_BatchEnabled set, the batch total may also not fall below the product
				// Quantity, so together with the check above every accepted edit must leave the
				// total exactly equal to it: Quantity 10 with a total of 8 is rolled back.
				if (b_BatchEnabled == true)
				{
					if (((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().Sum(p => p.ReserveQty) < ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).Quantity)
					{
						MessageBox.Show("Reserve qty can not be less than Batch qty", "Entry Error");

						((BatchWiseReservationDetails[])this.grdBatch.ItemsSource).OfType<BatchWiseReservationDetails>().ToArray()[this.grdBatch.SelectedIndex].ReserveQty = dPreviousQty;

						this.grdBatch.Items.Refresh();
						dPreviousQty = 0;
						dQty = 0;
						return;
					}
				}
			}
		}

        //Purpose  : To get theh selected RMA checkbox values during the cell current value changed
		private void grdRMAWiseReservation_CurrentCellChanged(object sender, EventArgs e)
		{
			// RMA rows are counted, not summed, so each checked Selected box reserves one unit;
			// unlike the quantity grids, no CommitEdit is called before reading.
			if (this.grdProductDetails.SelectedIndex != Array.FindIndex<Reservations>(arrReservations, (p => p.IsSelected == true)))
			{
				this.grdRMAWiseReservation.Columns[5].IsReadOnly = true;
				return;
			}
			else
			{
				this.grdRMAWiseReservation.Columns[5].IsReadOnly = false;
			}

			if (grdRMAWiseReservation.SelectedIndex < 0)
				return;

			if (this.grdProductDetails.SelectedIndex < 0)
				return;

			// Reacts only when column 5 is the Selected column and an edit is pending; bEdit is
			// consumed before the count.
			if (Convert.ToString(this.grdRMAWiseReservation.Columns[5].Header) == Convert.ToString("Selected") && bEdit == true)
			{
				bEdit = false;
				// With product Quantity 2 and two rows already checked, checking a third gives a
				// count of 3 and is undone.
				if (((RMAWiseReservationDetails[])this.grdRMAWiseReservation.ItemsSource).Where(p => p.Selected == true).Count() > ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).Quantity)
				{
					// When the count is too high, the current row's Selected is set back to false
					// rather than to a saved value, and the grid is then refreshed.
					MessageBox.Show("Reserve qty can not be greater than selected product qty", "Entry Error");

					((RMAWiseReservationDetails[])this.grdRMAWiseReservation.ItemsSource).OfType<RMAWiseReservationDetails>().ToArray()[this.grdRMAWiseReservation.SelectedIndex].Selected = false;

					this.grdRMAWiseReservation.Items.Refresh();
					return;
				}
			}
		}
	}
}//end of namespace

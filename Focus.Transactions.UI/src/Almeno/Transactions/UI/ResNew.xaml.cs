/*
 * Shows a stock reservation window for a set of product reservation rows. The constructor titles
 * or hides the inventory tag columns, loads the rows through a server request, and then fills the
 * detail grid that matches the selected row's reservation mode. The caller's array is kept in
 * arrRes and the server's answer becomes arrReservations, and the code indexes both by the same
 * position, so they need the same order and length. For stock-mode rows, AssignStockReservedValue
 * restores the quantities the caller had entered onto the server's lines, totals what other rows
 * of the same product have already reserved and released, and derives each line's balance before
 * binding it. SelectionChanged on the product grid is detached whenever its selection or source is
 * set in code, so the handler does not fire during setup.
 */
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndStockReservation.xaml
    /// </summary>
    public partial class wndStockReservation 
    {
        /// <summary>
        /// Id of the master used as the inventory tag, read once from the inventory preferences. It
        /// is sent to the server and used to find the tag's column header name.
        /// </summary>
        private int iInvTag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Inventory.InvTag);
        /// <summary>
        /// Working rows returned by the server. The product grid is bound to this array, so the
        /// grid's SelectedIndex is used directly as an index into it.
        /// </summary>
        private Reservations[] arrReservations;
        /// <summary>
        /// The rows as the caller passed them, kept so their entered quantities can be copied back
        /// onto the server's lines by matching position.
        /// </summary>
        private Reservations[] arrRes;
        private ResPrefVWSettings objResPref;
        private Reservations[] arrProductWiseResDetail;
        private Reservations[] arrSplittedResStock;
        private bool bPopUpLoad, bPreSelected;
        private decimal dPreviousQty;
        private bool bEdit, bIscancel;
        private int m_iHeaderId, m_iDate;
        /// <summary>
        /// Three-state filter sent to the server: true when the tag applies to inventory vouchers,
        /// false when a tag is set in another mode, and null when no tag is used.
        /// </summary>
        private bool? bFilterInvTag = false;
        private bool b_BinEnabled, b_BatchEnabled;
        private Reservations[] m_Reservations;
        private int iDecPrec = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransactionSettings, (int)TransactionSettings.DecimalPrecesion);
        string strTagName = "";
        /// <summary>
        /// Requires exactly one usable selected row (IsSelected true) in arrProductReservation.
        /// Without one, both the server load and the mode dispatch below fail.
        /// </summary>
        public wndStockReservation(Reservations[] arrProductReservation, ResPrefVWSettings objResPrefVWSettings, InvTagInVoucher InvTagInRes, int iSelectedRowIndex, bool bReserveType,int iHeaderId,int iVDate,bool bAllowExpBatches,bool bBinEnabled,bool bBatchEnabled)
        {
            InitializeComponent();
            objResPref = objResPrefVWSettings;
            m_iDate = iVDate;
            b_BinEnabled = bBinEnabled;
            b_BatchEnabled = bBatchEnabled;

            // With sorting turned off, these grids keep the row order of their bound arrays.
            grdStockReservation.CanUserSortColumns = false;
            grdBatch.CanUserSortColumns = false;
            grdBinReservation.CanUserSortColumns = false;
            grdBinBatch.CanUserSortColumns = false;
            grdRMAWiseReservation.CanUserSortColumns = false;

            m_iHeaderId = iHeaderId;
            arrRes = arrProductReservation;
            // Stays true only while the first load runs inside the constructor.
            bPopUpLoad = true;
            //If any InvTag is selected for the Preferences then pass that tagId to the method
            if (InvTagInRes != 0)
            {
                // First throws if no master has the preference's tag id. The name found here heads
                // the tag column in all six grids.
                strTagName=GlobalPref.Masters.Where(p => p.ID == iInvTag).Select(p => p.Name).First();
                grdBatch.Columns[6].Header = strTagName;
                grdRMAWiseReservation.Columns[3].Header = strTagName;
                grdStockReservation.Columns[2].Header = strTagName;
                grdBinReservation.Columns[3].Header = strTagName;
                grdBinBatch.Columns[8].Header = strTagName;
                grdProductDetails.Columns[2].Header = strTagName;
                if (InvTagInRes == InvTagInVoucher.InvVch)
                    bFilterInvTag = true;
            }
            else
            {
                grdBatch.Columns[6].Visibility = System.Windows.Visibility.Hidden;
                grdBinBatch.Columns[8].Visibility = System.Windows.Visibility.Hidden;
                grdRMAWiseReservation.Columns[3].Visibility = System.Windows.Visibility.Hidden;
                grdStockReservation.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                grdBinReservation.Columns[3].Visibility = System.Windows.Visibility.Hidden;
                grdProductDetails.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                bFilterInvTag = null;
            }

            // Column 6 of the product grid is shown only when the ResShowExpQty preference is on.
            bool bShowExpQty = System.Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransactionSettings, (int)TransactionSettings.ResShowExpQty));
            if (bShowExpQty)
                grdProductDetails.Columns[6].Visibility = System.Windows.Visibility.Visible;
            else
                grdProductDetails.Columns[6].Visibility = System.Windows.Visibility.Hidden;

            GetReservationDetails(arrProductReservation, objResPrefVWSettings);
            bPopUpLoad = false;
            // Detached so that setting the index here does not run the selection handler.
            // FindIndex gives -1 when no row is selected.
            grdProductDetails.SelectionChanged -= grdProductDetails_SelectionChanged; 
            grdProductDetails.SelectedIndex = Array.FindIndex(arrReservations, p=>p.IsSelected == true);
            grdProductDetails.SelectionChanged += grdProductDetails_SelectionChanged; 
            // Type 2 fills the plain stock grid, and type 3 chooses a grid from the bin, batch and
            // RMA flags. For example, bin true, batch false and RMA false calls
            // AssignBinReservedValue, while bin true with RMA true fills nothing. Any other type
            // fills nothing. Each First() here throws if no row is selected.
            if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == 2)
            {
                AssignStockReservedValue();                
            }
            else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == 3)
            {
                if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin == true)
                {
                    if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch == true)
                    {
                        if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA == false)
                        {
                            AssignBinBatchReservedValue();
                        }
                    }
                    else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA == false)
                    {
                        AssignBinReservedValue();
                    }
                }
                else
                {
                    if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch == true)
                    {
                        if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA == false)
                        {
                            AssignBatchReservedValue();
                        }
                        else
                        {
                            AssignRMABatchReservedValue();
                        }
                            
                    }
                    else
                    {
                        // The pick button is hidden only in the case with neither bin nor batch.
                        btnPick.Visibility = Visibility.Collapsed;
                        AssignRMAReservedValue();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the rows, view settings, tag id, tag filter, due-date check, header id and voucher
        /// date to the server with the Display call type. The returned list then replaces
        /// arrReservations.
        /// </summary>
        private void GetReservationDetails(Reservations[] arrProductReservation, ResPrefVWSettings objResPrefVWSettings)
        {
            try
            {
                Output op = new Output();
                arrReservations = arrProductReservation;
                op = Conn.Connection.CallServeRequest(Common.DataStructs.ServiceType.Trans, new object[] { TransMethods.GetReservationEntry, arrReservations, objResPrefVWSettings, iInvTag, bFilterInvTag, Convert.ToBoolean(chkFilterOnDueDate.IsChecked), m_iHeaderId, m_iDate, ResCallType.Display });
                // The cast assumes the server returns a List<Reservations>.
                arrReservations = ((List<Reservations>)op.ReturnData).ToArray();
                // The selection is copied by position from the input array to the result, so the
                // server must return the rows in the same order. If no input row is selected, the
                // index is -1 and indexing throws. The message is then shown and, during
                // construction, the exception is rethrown.
                int iSelectedIndex = Array.FindIndex(arrProductReservation, p => p.IsSelected == true);
                arrReservations[iSelectedIndex].IsSelected = true;
                BindReservationGrid();
                // Detached while the source is replaced, so the rebinding does not run the
                // selection handler.
                grdProductDetails.SelectionChanged -= grdProductDetails_SelectionChanged;
                grdProductDetails.ItemsSource = arrReservations;
                grdProductDetails.SelectionChanged += grdProductDetails_SelectionChanged;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
                // A window still being built has no earlier details to keep showing, so it is not
                // built at all.
                if (!IsLoaded)
                    throw;
            }
        }

        /// <summary>
        /// Builds the stock-mode detail lines for the selected row in three passes: restore entered
        /// quantities, accumulate per-line totals, then derive balances. All passes look only at
        /// type 2 rows whose ProductId equals the selected row's product.
        /// </summary>
        private void AssignStockReservedValue()
        {
            // First pass: on each server line, ReserveQty and ReleasedQty are overwritten with
            // those of the caller's line at the same row position that has the same VoucherNo,
            // InvTagId, FullFillTransId and DocumentId, so quantities entered before the reload
            // survive it.
            for (int iIndex1 = 0; iIndex1 < arrReservations.Length; iIndex1++)
            {
                if (arrReservations[iIndex1].ReserveType == 2 && arrReservations[iIndex1].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId)
                {
                    for (int iIndex2 = 0; iIndex2 < ((StockReservationList)arrReservations[iIndex1]).StockList.Count; iIndex2++)
                    {
                        // The string test skips arrRes entries whose string form is the plain
                        // Reservations type name before casting them to StockReservationList.
                        // Lines with no matching caller line keep the server's quantities.
                        if (arrRes[iIndex1].ToString() != "Focus.Transactions.DataStructs.Reservations" && ((StockReservationList)arrRes[iIndex1]).StockList.Where(p => p.VoucherNo == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].VoucherNo && p.InvTagId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].InvTagId && p.FullFillTransId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].FullFillTransId && p.DocumentId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].DocumentId).Count() > 0)
                        {
                            StockReservationDetails objMatch = ((StockReservationList)arrRes[iIndex1]).StockList.Where(p => p.VoucherNo == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].VoucherNo && p.InvTagId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].InvTagId && p.FullFillTransId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].FullFillTransId && p.DocumentId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].DocumentId).First();
                            decimal dReserveQty = objMatch.ReserveQty;
                            decimal dReleaseQty = objMatch.ReleasedQty;
                            ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReserveQty = dReserveQty;
                            ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReleasedQty = dReleaseQty;
                        }
                    }
                }
            }


            // Fresh copies of the selected row's lines, with the entered, accumulated and balance
            // quantities set to zero so the totals below start from nothing.
            StockReservationDetails[] objdetails = new StockReservationDetails[((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList.Count];
            for(int iIndex=0;iIndex<objdetails.Length;iIndex++)
            {
                objdetails[iIndex] = new StockReservationDetails();
                objdetails[iIndex].AvailableForReserveQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].AvailableForReserveQty;
                objdetails[iIndex].ActualAvailableQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].ActualAvailableQty;
                objdetails[iIndex].AvailablePhysicalQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].AvailablePhysicalQty;
                objdetails[iIndex].DocumentId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].DocumentId;
                objdetails[iIndex].InvTagName = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].InvTagName;
                objdetails[iIndex].IsReserveOrRelease = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].IsReserveOrRelease;
                objdetails[iIndex].OrderedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].OrderedQty;
                objdetails[iIndex].OrderReservedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].OrderReservedQty;
                objdetails[iIndex].PhysicalQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].PhysicalQty;
                objdetails[iIndex].ReservedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].ReservedQty;
                objdetails[iIndex].ReleasedQty = 0;
                objdetails[iIndex].ReserveQty = 0;
                objdetails[iIndex].AlreadyReserved = 0;
                objdetails[iIndex].VoucherNo = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].VoucherNo;
                objdetails[iIndex].InvTagId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].InvTagId;
                objdetails[iIndex].FullFillTransId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[iIndex].FullFillTransId;
                objdetails[iIndex].BalanceQty = 0;
            }

            // Second pass over the same product's rows. Lines of other rows add to AlreadyReserved
            // and AlreadyReleased when VoucherNo, InvTagId and FullFillTransId match, with
            // DocumentId ignored. Lines of the selected row add to ReserveQty and ReleasedQty only
            // when DocumentId matches too. For example, two other rows reserving 4 and 6 on the
            // same voucher line give AlreadyReserved 10.
            for (int iIndex1 = 0; iIndex1 < arrReservations.Length; iIndex1++)
            {
                if (arrReservations[iIndex1].ReserveType == 2 && arrReservations[iIndex1].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId)
                {
                    for (int iIndex2 = 0; iIndex2 < ((StockReservationList)arrReservations[iIndex1]).StockList.Count; iIndex2++)
                    {
                        for (int iIndex3 = 0; iIndex3 < objdetails.Length; iIndex3++)
                        {
                            if (iIndex1 != grdProductDetails.SelectedIndex)
                            {
                                if (objdetails[iIndex3].VoucherNo == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].VoucherNo && objdetails[iIndex3].InvTagId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].InvTagId && objdetails[iIndex3].FullFillTransId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].FullFillTransId)
                                {
                                    objdetails[iIndex3].AlreadyReserved = objdetails[iIndex3].AlreadyReserved + ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReserveQty;
                                    objdetails[iIndex3].AlreadyReleased = objdetails[iIndex3].AlreadyReleased + ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReleasedQty;
                                }
                            }
                            else
                            {
                                if (objdetails[iIndex3].VoucherNo == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].VoucherNo && objdetails[iIndex3].InvTagId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].InvTagId && objdetails[iIndex3].FullFillTransId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].FullFillTransId && objdetails[iIndex3].DocumentId == ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].DocumentId)
                                {
                                    objdetails[iIndex3].ReserveQty = objdetails[iIndex3].ReserveQty + ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReserveQty;
                                    objdetails[iIndex3].ReleasedQty = objdetails[iIndex3].ReleasedQty + ((StockReservationList)arrReservations[iIndex1]).StockList[iIndex2].ReleasedQty;
                                }
                            }
                        }
                    }
                }
            }
            // A line with FullFillTransId above zero is balanced against its order quantity. Any
            // other line is balanced against physical stock.
            for (int iIndex = 0; iIndex < objdetails.Length; iIndex++)
            {
                if (objdetails[iIndex].FullFillTransId > 0)
                {
                    // Example: Ordered 50 + Released 0 − OrderReserved 20 − AlreadyReserved 5
                    // gives a balance of 25. Releases made by other rows are not counted here.
                    objdetails[iIndex].BalanceQty = (objdetails[iIndex].OrderedQty + objdetails[iIndex].ReleasedQty - objdetails[iIndex].OrderReservedQty) - (objdetails[iIndex].AlreadyReserved);
                }
                else
                {
                    // Example: Physical 100 + Released 5 + AlreadyReleased 2 − Reserved 30 −
                    // AlreadyReserved 10 gives a balance of 67.
                    objdetails[iIndex].BalanceQty = (objdetails[iIndex].PhysicalQty + objdetails[iIndex].ReleasedQty + objdetails[iIndex].AlreadyReleased - objdetails[iIndex].ReservedQty) - (objdetails[iIndex].AlreadyReserved);
                }
            }
            ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList = objdetails.ToList();
            grdStockReservation.ItemsSource = objdetails;
        }
    }
}

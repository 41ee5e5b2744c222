/*
 * Handles posting stock differences and the reconciliation screen's control events across three
 * modes: spreadsheet import, an existing voucher, and manual entry. Choosing a mode through
 * rdType_Click rebuilds the grid columns, sets objReconcileType and shows the controls that mode
 * needs. The refresh and load buttons then fill the grid from the file, the voucher or the stock
 * store, with paging through fpageNavigation. Grid cell events keep the unit, difference, cost and
 * expiry values in step with the selected-row list. PostShortageInStock and PostExcessStock send
 * the differences to the server through PostReconcileStock, using the same filter state the grid
 * was loaded with.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Masters.UI;

#region Excel and XML References


using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Focus.Transactions.UI;
using Focus.Transactions.DataStructs;
using System.ServiceModel.Security;

#endregion


#endregion

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction Logic for wndStockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : Grid
    {
        //Method To Post Stock Shortage In Stock
        private Boolean? PostShortageInStock(StockReconciliationDetails[] arrStockDiff)
        {
            // An empty array returns null rather than false, so a caller can tell "nothing to
            // post" apart from a failed post.
            if (arrStockDiff.Length == 0)
                return null;

            StockPostDetails objStkPostDet = new StockPostDetails();
            // This flag is the only field that sets a shortage post apart from an excess post.
            // Both go through the same server method.
            objStkPostDet.IsShortageVchr = true;//Write An Adjustment-In for the Shortage
            objStkPostDet.isFocusVoucher = Convert.ToBoolean(rdFocusVoucher.IsChecked);
            objStkPostDet.iBatchBinType = GetBatchOrBin();
            objStkPostDet.VoucherId = optStockLess_Voucher.SelectedID;
            objStkPostDet.UserId = GlobalPref.UserId;
            if (foptFATag.Visibility == System.Windows.Visibility.Visible)
            {
                // A picker value of -1 means nothing is selected and is sent as 0. For example,
                // SelectedID -1 gives FATagId 0, and SelectedID 7 gives 7.
                objStkPostDet.FATagId = Convert.ToInt32(foptFATag.SelectedID) == -1 ? 0 : Convert.ToInt32(foptFATag.SelectedID);
            }
            else
            {
                // A hidden tag picker is treated as "no tag" even if it still holds an old
                // selection.
                objStkPostDet.FATagId = 0;
            }
            objStkPostDet.LanguageId = GlobalPref.LanguageId;
            // The radio buttons are checked in order: import first, then voucher, then manual. If
            // neither import nor voucher is checked, the type is Manual.
            objStkPostDet.StockReconcileType = ((Convert.ToBoolean(rdImport.IsChecked) == true) ? ReconcileType.Import : ((Convert.ToBoolean(rdFocusVoucher.IsChecked) == true) ? ReconcileType.FocusVoucher : ReconcileType.Manual));
            objStkPostDet.PostingDate = dtpShortageStockPostingDt.Date;
            // Filter details are sent only when "post all" is checked. In that case the server
            // picks the rows itself from the filter, minus the rows the user removed, instead of
            // relying on the array alone.
            if (Convert.ToBoolean(chkPostAll.IsChecked) == true)
            {
                objStkPostDet.IsPostAll = Convert.ToBoolean(chkPostAll.IsChecked);
                objStkPostDet.RemovedListFromConvertAll = m_lstRemovedFromConvertAll;
                objStkPostDet.ShowZeroStock = chkShowZero.IsChecked.Value;
                string strFilterNonDate = string.Empty;
                string strFilterDate = string.Empty;
                // Only manual mode leaves Show Zero checked, because rdType_Click unchecks it for
                // import and voucher. Those two modes therefore always take the plain FilterString
                // branch.
                if (chkShowZero.IsChecked == false)
                {
                    objStkPostDet.FilterQuery = objFilterAdv.FilterString;
                    objStkPostDet.DateFilter = strFilterDate;
                }
                else
                {
                    // The advanced filter is split in two. Entries with FieldId 1 become the
                    // separate DateFilter string, and all other entries become FilterQuery.
                    strFilterNonDate = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                    // The product column name is qualified with its table so the server query can
                    // use the filter as it stands. Every occurrence of the text "iProduct" is
                    // replaced, including inside longer names.
                    strFilterNonDate = strFilterNonDate.Replace("iProduct", "mCore_Product.iMasterId");
                    strFilterDate = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());

                    objStkPostDet.FilterQuery = strFilterNonDate;
                    objStkPostDet.DateFilter = strFilterDate;
                }

            }

            // The array and the post settings go in one request. The server's Output carries an
            // int in ReturnData and a message whose text decides the result.
            Output objOut = Connection.CallServeRequest(ServiceType.TP_TRANSACTION_CONFIG, new object[] { CoreTransactionsMethods.PostReconcileStock, arrStockDiff, objStkPostDet });
            int retValue = (int)objOut.ReturnData;
            // Success needs both a return value of 1 and a blank message. For example, ReturnData
            // 1 with a non-blank message is treated as a failure and that message is shown.
            if (retValue == 1 && objOut.Message.ToString().Trim() == "")
            {
                return true;
            }
            else if (retValue == -1 || (objOut.Message.ToString().Trim() != ""))
            {
                // A server message takes priority over the generic failure text. The generic
                // resource is shown only for ReturnData -1 with a blank message.
                if (objOut.Message.ToString().Trim() != "")
                {
                    FMessageBox.Show(objOut.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;

            }
            else
            {
                // Any other return value, such as 0 with a blank message, fails without showing
                // anything to the user.
                return false;

            }
        }


        //Method to Post Stock Excess In Stock
        private Boolean? PostExcessStock(StockReconciliationDetails[] arrStockDiff)
        {
            // As with shortages, null marks an empty input so the caller can skip this post
            // without reporting an error.
            if (arrStockDiff.Length == 0)
                return null;

            StockPostDetails objStkPostDet = new StockPostDetails();
            // This flag is the only one that separates an excess post from a shortage post in the
            // shared server call.
            objStkPostDet.IsExcessVchr = true; //Write An Adjustment-Out for the Excess
            objStkPostDet.isFocusVoucher = Convert.ToBoolean(rdFocusVoucher.IsChecked);
            objStkPostDet.iBatchBinType = GetBatchOrBin();
            // The voucher type comes from the excess picker and the posting date from the excess
            // date control. Both are separate from the ones used for shortages.
            objStkPostDet.VoucherId = optStockExcess_Voucher.SelectedID;
            objStkPostDet.UserId = GlobalPref.UserId;
            objStkPostDet.PostingDate = dtpExcessStockPostingDt.Date;
            if (foptFATag.Visibility == System.Windows.Visibility.Visible)
            {
                // A value of -1 from the tag picker becomes 0. A hidden picker also sends 0.
                objStkPostDet.FATagId = Convert.ToInt32(foptFATag.SelectedID) == -1 ? 0 : Convert.ToInt32(foptFATag.SelectedID);
            }
            else
            {
                objStkPostDet.FATagId = 0;
            }

            objStkPostDet.LanguageId = GlobalPref.LanguageId;
            objStkPostDet.StockReconcileType = ((Convert.ToBoolean(rdImport.IsChecked) == true) ? ReconcileType.Import : ((Convert.ToBoolean(rdFocusVoucher.IsChecked) == true) ? ReconcileType.FocusVoucher : ReconcileType.Manual));

            // This builds the same filter as the shortage post: it is used only in post-all mode,
            // and the removed rows are passed along so the server can leave them out.
            if (Convert.ToBoolean(chkPostAll.IsChecked) == true)
            {
                objStkPostDet.IsPostAll = Convert.ToBoolean(chkPostAll.IsChecked);
                objStkPostDet.RemovedListFromConvertAll = m_lstRemovedFromConvertAll;
                objStkPostDet.ShowZeroStock = chkShowZero.IsChecked.Value;
                string strFilterNonDate = string.Empty;
                string strFilterDate = string.Empty;
                // In this branch only FilterQuery is set. DateFilter keeps whatever
                // StockPostDetails starts with.
                if (chkShowZero.IsChecked == false)
                {
                    objStkPostDet.FilterQuery = objFilterAdv.FilterString;
                }
                else
                {
                    // Entries with FieldId 1 are separated into DateFilter. The rest, with the
                    // product column renamed, form FilterQuery.
                    strFilterNonDate = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                    strFilterNonDate = strFilterNonDate.Replace("iProduct", "mCore_Product.iMasterId");
                    strFilterDate = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());

                    objStkPostDet.FilterQuery = strFilterNonDate;
                    objStkPostDet.DateFilter = strFilterDate;
                }

            }
            Output objOut = Connection.CallServeRequest(ServiceType.TP_TRANSACTION_CONFIG, new object[] { CoreTransactionsMethods.PostReconcileStock, arrStockDiff, objStkPostDet });
            int retValue = (int)objOut.ReturnData;

            // The result is decoded the same way as for shortages: true only for ReturnData 1 with
            // a blank message.
            if (retValue == 1 && objOut.Message.ToString().Trim() == "")
            {
                return true;
            }
            else if (retValue == -1 || (objOut.Message.ToString().Trim() != ""))
            {
                // If the server sent text, that text is shown. Otherwise the generic
                // physical-stock failure resource is shown.
                if (objOut.Message.ToString().Trim() != "")
                {
                    FMessageBox.Show(objOut.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }
            else
            {
                // Return values other than 1 and -1 that come with a blank message fail without
                // showing anything.
                return false;
            }
        }

        /// <summary>
        /// Releases a COM object, as used for the spreadsheet interop whose namespaces this file
        /// imports. Any failure is shown to the user instead of being thrown.
        /// </summary>
        private void ReleaseObject(object obj)
        {
            try
            {
                // Marshal.ReleaseComObject lowers the runtime wrapper's reference count. It throws
                // if the argument is not a COM object.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                // The full exception text, including the stack trace, is added to the localized
                // prefix.
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgExc_SR").ToString() + ex.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The finally block makes a garbage collection run whether or not the release
                // succeeded.
                GC.Collect();
            }
        }

        /// <summary>
        /// Runs when the user leaves a cell. Each column has its own follow-up: product lookups,
        /// expiry updates, or recalculating quantities in manual mode.
        /// </summary>
        private void grdStockReconciliation_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "ProductId")
                {
                    // The text shown in the product cell is copied into both ProductCode and
                    // ProductName.
                    grdStockReconciliation.SetCellText(e.RowIndex, "ProductCode", grdStockReconciliation.GetText(e.RowIndex, e.ColumnIndex));
                    grdStockReconciliation.SetCellText(e.RowIndex, "ProductName", grdStockReconciliation.GetText(e.RowIndex, e.ColumnIndex));
                    if (Convert.ToBoolean(rdManual.IsChecked) == true)
                    {
                        // In manual mode the product picker's iDefaultBaseUnit value is used as
                        // the row's default unit. A blank value leaves the Unit cell unchanged.
                        string BaseUnit = Convert.ToString((e.Control as FOptionControl).GetMandatoryValue("iDefaultBaseUnit"));

                        if (BaseUnit != "")
                        {
                            grdStockReconciliation.SetCellText(e.RowIndex, "Unit", BaseUnit);
                        }
                        // Narrows the unit picker (option control 3) to units listed for this
                        // product or product id 0 in the conversion table, plus default base units
                        // from the product units table. The product id comes from option control
                        // 2.
                        grdStockReconciliation.GetOptionControl(3).Filter = string.Format(@" a.iMasterId in (Select iBaseUnitId   from mCore_UnitConversion  where  iProductId in (0,null,{0})  and bIsDeleted=0
                                                                                               Union All 
                                                                                               Select iUnitId   from mCore_UnitConversion  where iProductId  in (0,null,{0}) and bIsDeleted=0
                                                                                               Union All
                                                                                               Select iDefaultBaseUnit from muCore_Product_Units    where iMasterId  in (0,null,{0})
                                                                                               
                                                                                                )", grdStockReconciliation.GetOptionControl(2).SelectedID);

                    }

                }
                if (e.ColumnName == "colExpiryDate")
                {
                    // The new expiry value is read as an int. It is written back into the selected
                    // list so a later post uses it even if the grid is reloaded.
                    int xe = Convert.ToInt32(grdStockReconciliation.GetValue(e.RowIndex, e.ColumnIndex));

                    List<StockReconciliationDetails> lstTemp = ((object[])grdStockReconciliation.DataSource).OfType<StockReconciliationDetails>().ToList();
                    StockReconciliationDetails stkRecDet = lstTemp[e.RowIndex];
                    // Rows are matched on the SNo text rather than on grid position. Only the
                    // first match is updated.
                    for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                    {
                        if (m_lstSelectedStockRecDet[i].SNo == Convert.ToString(grdStockReconciliation.GetText(e.RowIndex, "colSNo")))
                        {
                            m_lstSelectedStockRecDet[i].ExpiryDate = xe;
                            break;
                        }
                    }


                }

                // Quantity and unit edits are recalculated only in manual mode. In the other modes
                // these columns are made read-only by rdType_Click.
                if (Convert.ToBoolean(rdManual.IsChecked) == true)
                {

                    if (e.ColumnName == "fQuantity")
                    {
                        // The quantity is converted to base units. The server gives the quantity
                        // per unit for this product and unit. A unit value of 0 or less means the
                        // entered figure is already in base units.
                        int unit = Convert.ToInt32(grdStockReconciliation.GetValue(e.RowIndex, "Unit"));
                        decimal PhysicalStockinBaseUnits = 0;
                        if (unit > 0)
                        {
                            int uProductId = Convert.ToInt32(grdStockReconciliation.GetValue(e.RowIndex, "ProductId"));

                            decimal fQuantityPerUnit = Convert.ToDecimal(Connection.CallServeRequest(ServiceType.TP_TRANSACTION_CONFIG, new object[] { CoreTransactionsMethods.GetFQuantity, uProductId, unit }).ReturnData);
                            decimal d = Convert.ToDecimal(grdStockReconciliation.GetText(e.RowIndex, e.ColumnIndex));
                            // Worked example: 3 entered in a unit worth 12 base units gives 36
                            // base units of physical stock.
                            PhysicalStockinBaseUnits = Convert.ToDecimal(grdStockReconciliation.GetText(e.RowIndex, e.ColumnIndex)) * fQuantityPerUnit;
                        }
                        else
                        {
                            PhysicalStockinBaseUnits = Convert.ToDecimal(grdStockReconciliation.GetText(e.RowIndex, e.ColumnIndex));
                        }

                        decimal LogicalStock = Convert.ToDecimal(grdStockReconciliation.GetText(e.RowIndex, "FocusQuantity"));
                        // The difference is physical minus logical stock. For example, 36 physical
                        // against 40 in FocusQuantity gives -4, which is a shortage.
                        grdStockReconciliation.SetCellText(e.RowIndex, "Difference", (PhysicalStockinBaseUnits - LogicalStock).ToString());
                        decimal AverageCost = Convert.ToDecimal(grdStockReconciliation.GetText(e.RowIndex, "AverageCost"));
                        // The total cost is the difference times AverageCost. For example, -4
                        // times 5 gives -20, so shortages come out negative.
                        grdStockReconciliation.SetCellText(e.RowIndex, "TotalCost", ((PhysicalStockinBaseUnits - LogicalStock) * AverageCost).ToString());
                        grdStockReconciliation.SetCellText(e.RowIndex, "PhysicalStock", PhysicalStockinBaseUnits.ToString());
                        // If the row is already ticked, the selected list is refreshed so the
                        // recalculated figures are the ones that get posted.
                        if (Convert.ToBoolean(grdStockReconciliation.GetValue(e.RowIndex, "Select")))
                        {
                            AddToSelectedList(e.RowIndex);
                        }
                    }
                    else if (e.ColumnName == "Unit")
                    {
                        // A unit change alone does not recalculate the figures here. It only
                        // refreshes the selected list entry for a ticked row.
                        if (Convert.ToBoolean(grdStockReconciliation.GetValue(e.RowIndex, "Select")))
                        {
                            AddToSelectedList(e.RowIndex);
                        }
                    }




                }
            }
            catch (Exception ex)
            {
                // Any failure in these steps, such as text that is not a number in a quantity
                // cell, is shown in a message box instead of leaving the event.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Shared handler for the three mode radio buttons. The grid is cleared to one blank row,
        /// and the filters and public state are reset, before the mode-specific layout is applied.
        /// </summary>
        private void rdType_Click(object sender, RoutedEventArgs e)
        {
            grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
            SetFilterSource();
            ResetPublicVariables();


            ////Import File Type ReconciliationType.Import
            if (Convert.ToBoolean(rdImport.IsChecked) == true)
            {
                //Set static read only public variable
                objReconcileType = ReconcileType.Import;

                // Create new Grid Columns
                CreateColumnsForGridStockReconciliation();

                // Import rows come from the file, so the user cannot edit the grid cells.
                MakeGridColumnsReadOnly(true);

                //Physical Stock Update buttons Visibility
                btnPostPhysicalStock.Visibility = LoadActions((int)Actions.StockReconciliation) == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                ////Import Sheet
                grdFilePathVisual.Visibility = Visibility.Visible;
                ////Existing Document Number
                grdVoucherVisual.Visibility = Visibility.Collapsed;
                //////Inventory Tag At Header Level Only Visibility
                grdStockReconciliation.Columns[3].Hidden = true;
                ///////Inventory Tag At Ground Level
                grdStockReconciliation.Columns[4].Hidden = false;
                //Show
                lblShowVisual.Visibility = Visibility.Visible;
                //Items
                spItemsVisual.Visibility = Visibility.Visible;
                // The button panel moves to row 2 to sit under the Show/Items panel. Manual mode
                // puts it in row 1 because it hides that panel.
                Grid.SetRow(spButtonVisual, 2);
                //Load
                btnLoadStock.Visibility = Visibility.Collapsed;
                // Import and voucher modes do not allow new rows, because their rows come only
                // from the source being reconciled.
                grdStockReconciliation.AllowUserToAddRows = false;
                //Physical Stock Voucher Selection
                lblPhyStock.Visibility = Visibility.Visible;
                optPhyStock_Voucher.Visibility = Visibility.Visible;
                btnRefresh.IsEnabled = LoadActions((int)Actions.LoadStockInGrid);

                objReconcileType = ReconcileType.Import;
                // Setting the page count to 0 clears any paging left from a previous mode until
                // the next refresh sets it again.
                this.fpageNavigation.TotalPage = 0;

                // The batch mapping picker, and the expiry date mapping picker with it, are shown
                // only when reconciling by batch. The bin mapping picker follows the bin checkbox.
                lblBatchMapping.Visibility = (this.chkByBatch.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForBatch.Visibility = (this.chkByBatch.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
                lblBinMapping.Visibility = (this.chkByBin.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForBin.Visibility = (this.chkByBin.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;

                lblExpiryDateMapping.Visibility = (this.chkByBatch.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForExpiryDate.Visibility = (this.chkByBatch.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;

                // Show Zero is unchecked here as well as hidden. The post methods read its value,
                // so it must not stay checked from manual mode.
                this.chkShowZero.IsChecked = false;
                this.chkShowZero.Visibility = Visibility.Collapsed;
            }
            ////Voucher Type
            else if (Convert.ToBoolean(rdFocusVoucher.IsChecked) == true)
            {
                //Set static read only public variable
                objReconcileType = ReconcileType.FocusVoucher;

                // Create new Grid Columns
                CreateColumnsForGridStockReconciliation();

                MakeGridColumnsReadOnly(true);

                // Voucher mode never shows the physical stock posting button, unlike import and
                // manual modes, which show it when the user has the action.
                btnPostPhysicalStock.Visibility = System.Windows.Visibility.Collapsed;
                ////Import Sheet
                grdFilePathVisual.Visibility = Visibility.Collapsed;
                ////Existing Document Number
                grdVoucherVisual.Visibility = Visibility.Visible;
                //////Inventory Tag At Header Level
                grdStockReconciliation.Columns[3].Hidden = false;
                //////Inventory Tag At Ground Level
                grdStockReconciliation.Columns[4].Hidden = true;
                //Show
                lblShowVisual.Visibility = Visibility.Visible;
                //Items
                spItemsVisual.Visibility = Visibility.Visible;
                Grid.SetRow(spButtonVisual, 2);
                //Load
                btnLoadStock.Visibility = Visibility.Collapsed;
                grdStockReconciliation.AllowUserToAddRows = false;

                /////Physical Stock Voucher Selection
                lblPhyStock.Visibility = Visibility.Collapsed;
                optPhyStock_Voucher.Visibility = Visibility.Collapsed;
                // The voucher type and number are cleared so the refresh handler's "nothing
                // selected" checks apply until the user picks new ones.
                optVoucherType.SelectedID = -1;
                optVoucherType.Text = "";
                optVoucherNum.SelectedID = -1;
                optVoucherNum.Text = "";
                btnRefresh.IsEnabled = LoadActions((int)Actions.LoadStockInGrid);

                this.fpageNavigation.TotalPage = 0;

                this.chkShowZero.IsChecked = false;
                this.chkShowZero.Visibility = Visibility.Collapsed;
            }
            ////Manual Voucher
            else
            {
                // Manual mode does not reconcile by batch or bin, so both checkboxes are cleared
                // before the columns are rebuilt from them.
                this.chkByBatch.IsChecked = false;
                this.chkByBin.IsChecked = false;

                //Set static read only public variable
                objReconcileType = ReconcileType.Manual;

                // Create new Grid Columns
                CreateColumnsForGridStockReconciliation();

                // Manual mode makes the grid editable for entry. Columns 7 and 8 are then locked
                // again because they are calculated.
                MakeGridColumnsReadOnly(false);

                btnPostPhysicalStock.Visibility = LoadActions((int)Actions.StockReconciliation) == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                ////Import Sheet
                grdFilePathVisual.Visibility = Visibility.Collapsed;
                ////Existing Document Number
                grdVoucherVisual.Visibility = Visibility.Collapsed;
                //Show
                lblShowVisual.Visibility = Visibility.Collapsed;
                spItemsVisual.Visibility = Visibility.Collapsed;
                Grid.SetRow(spButtonVisual, 1);
                //Load
                btnLoadStock.Visibility = Visibility.Visible;
                grdStockReconciliation.Columns[7].ReadOnly = true;
                grdStockReconciliation.Columns[8].ReadOnly = true;
                // Only manual mode lets the user add rows, to enter products that were not loaded.
                grdStockReconciliation.AllowUserToAddRows = true;
                grdStockReconciliation.Columns[3].Hidden = false;
                grdStockReconciliation.Columns[4].Hidden = true;
                lblPhyStock.Visibility = Visibility.Visible;
                optPhyStock_Voucher.Visibility = Visibility.Visible;
                // Refresh is always disabled in manual mode. Data is loaded with btnLoadStock
                // instead.
                btnRefresh.IsEnabled = false;

                objReconcileType = ReconcileType.Manual;
                this.fpageNavigation.TotalPage = 0;

                // Show Zero is checked by default in manual mode. This sends posting down the
                // branch that splits the date filter.
                this.chkShowZero.IsChecked = true;
                this.chkShowZero.Visibility = Visibility.Visible;
            }
        }

        //If ever the file path text box is cleared
        private void txtFilePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a fully cleared path resets the mappings. Typing a different path leaves the
            // old column choices in place.
            if (txtFilePath.Text.Length == 0)
            {
                //Clear All The Option Controls That Could Be Filled Depending On The File Path
                cmbChosenFieldForProd.ItemsSource = new IdNamePair[] { new IdNamePair() };
                // Each mapping combo is reset to one empty IdNamePair rather than to no items at
                // all.
                cmbChosenFieldForQuantity.ItemsSource = new IdNamePair[] { new IdNamePair() };
                cmbChosenFieldForInvTag.ItemsSource = new IdNamePair[] { new IdNamePair() };
                cmbChosenFieldForUnit.ItemsSource = new IdNamePair[] { new IdNamePair() };
                cmbChosenFieldForBatch.ItemsSource = new IdNamePair[] { new IdNamePair() };
                cmbChosenFieldForBin.ItemsSource = new IdNamePair[] { new IdNamePair() };
                cmbChosenFieldForExpiryDate.ItemsSource = new IdNamePair[] { new IdNamePair() };
                //Clear the Grid
                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
            }
        }

        /// <summary>
        /// A real voucher type limits the voucher number picker to that type and clears the chosen
        /// number and the grid. A value of -1 is ignored.
        /// </summary>
        private void optVoucherType_SelectedIDChanged(object sender, OptionArgs o)
        {
            if (optVoucherType.SelectedID != -1)
            {
                optVoucherNum.Filter = string.Format("iVoucherType = {0}", optVoucherType.SelectedID);
                optVoucherNum.SelectedID = -1;
                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
            }
        }

        /// <summary>
        /// When the Unit cell is entered, the unit picker is filtered to the row's product, so the
        /// list matches the row even if the product was set earlier.
        /// </summary>
        private void grdStockReconciliation_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                if (e.ColumnName == "Unit")
                {
                    // This uses the same unit query as CellLeave, but the product id here is read
                    // from the row's ProductId cell instead of option control 2.
                    grdStockReconciliation.GetOptionControl(3).Filter = string.Format(@" a.iMasterId in (Select iBaseUnitId   from mCore_UnitConversion  where  iProductId in (0,null,{0})  and bIsDeleted=0
                                                                                               Union All 
                                                                                               Select iUnitId   from mCore_UnitConversion  where iProductId  in (0,null,{0}) and bIsDeleted=0
                                                                                               Union All
                                                                                               Select iDefaultBaseUnit from muCore_Product_Units    where iMasterId  in (0,null,{0})
                                                                                               
                                                                                                )", Convert.ToInt32(grdStockReconciliation.GetValue(e.RowIndex, "ProductId")));

                }
            }
            catch (Exception ex)
            {
                // Errors are shown in the status bar instead of a dialog, so entering a cell is
                // not interrupted.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

        #region Button Clicks

        //Cancel click
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //Closes the Form
            FMDITabItem item = (FMDITabItem)this.Parent;
            ((FMDITab)item.Parent).RemoveTabItem(item);
        }

        /// <summary>
        /// Open The OpenFile Dialog Box
        /// Set The File Path In Text Box
        /// </summary>
        private void btnLoadFilePath_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the path first raises txtFilePath_TextChanged, which empties the mapping
            // combos and the grid before a new file is chosen.
            txtFilePath.Text = "";
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Excel 98-2003|*.xls|Excel 2010|*.xlsx|Spread Sheet Files|*.xls;*.odt;*.xlsx";
            // If the dialog is cancelled, the path stays empty and nothing is loaded.
            if (openFileDialog1.ShowDialog() == true)
            {
                if (openFileDialog1.FileName.Trim().Length == 0)
                    return;
                if (openFileDialog1.FileName != null && openFileDialog1.FileName.Length > 0)
                {
                    txtFilePath.Text = openFileDialog1.FileName;
                    // The column names are read from the chosen file to fill the mapping combos
                    // for import.
                    LoadFieldNamesFromExcel();
                }
            }
        }



        // Refreh Click
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Refresh always starts from reset state and a single blank grid row. In manual
                // mode it does nothing further.
                ResetPublicVariables();

                //Empty The Grid first
                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                if (Convert.ToBoolean(rdImport.IsChecked) == true) //Excel Sheet
                {
                    CalculateStockDifferenceUsingFile();

                }
                else if (Convert.ToBoolean(rdFocusVoucher.IsChecked) == true) ////Focus Voucher
                {
                    // Both the voucher type and the number must be greater than 0. Otherwise an
                    // information message is shown and nothing is loaded.
                    if (optVoucherType.SelectedID <= 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelVoucherType_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    else if (optVoucherNum.SelectedID <= 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelVoucherNum_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many times Refresh is clicked.
                    this.fpageNavigation.PageChanged -= new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
                    this.fpageNavigation.PageChanged += new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
                    CalculateStockDifferenceUsingFocusVoucher(1);
                    // The page count rounds up. For example, 45 records at 20 rows per page gives
                    // Ceiling(2.25) = 3 pages.
                    int noOfPages = (int)Math.Ceiling((decimal)this.m_TotalRecordsCount / (decimal)this.m_iRowsPerPage);
                    this.fpageNavigation.TotalPage = Convert.ToUInt32(noOfPages);


                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //Load Stock
        private void btnLoadStock_Click(object sender, RoutedEventArgs e)
        {


            // Load Stock resets the state and clears the grid so a new load does not mix with
            // earlier rows.
            ResetPublicVariables();

            //Empty the Grid
            grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
            // The handler is detached while the navigator goes back to page 0, so that jump does
            // not start a second page load.
            this.fpageNavigation.PageChanged -= new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
            this.fpageNavigation.GoToPage(0);
            this.fpageNavigation.PageChanged += new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
            if (objReconcileType == ReconcileType.Manual)
            {
                //Load The Stock 
                LoadStock(1);
                // The page count uses the total that LoadStock(1) has just set. For example, 41
                // records at 20 rows per page gives 3 pages.
                int noOfPages = (int)Math.Ceiling((decimal)this.m_TotalRecordsCount / (decimal)this.m_iRowsPerPage);
                // The handler is detached again while TotalPage is set, so updating the count does
                // not fire a page change.
                this.fpageNavigation.PageChanged -= new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
                this.fpageNavigation.TotalPage = Convert.ToUInt32(noOfPages);
                this.fpageNavigation.PageChanged += new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
            }
            else
            {
                // Outside manual mode, this button calculates the differences by bins instead of
                // loading stock pages.
                CalculateStockDifferenceUsingBins();
            }

        }
        #endregion


    }
}

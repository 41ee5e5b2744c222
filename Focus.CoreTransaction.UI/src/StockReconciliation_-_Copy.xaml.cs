/*
 * Pages stock reconciliation rows into grdStockReconciliation from one of two server calls:
 * current stock through GetStockDetailsBetween in LoadStock, or differences against a chosen
 * voucher through CalculateStockDiffByFocusPaged. It also keeps the user's row selection
 * consistent across pages. Selection state is shared in m_lstSelectedStockRecDet (chosen rows,
 * matched by SNo) and m_lstRemovedFromConvertAll (SNos the user unticked by hand), which the grid
 * check handler, the post-all handler and the paging helpers all read and write. Each load
 * restores Select flags from these lists once rows are fetched, and LoadStock re-runs the post-all
 * handler when chkPostAll is ticked so that the new page follows it. ResetPublicVariables empties
 * the lists so that a new reconciliation starts with no carried-over selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreTransaction.DataStructs;
using FControls;
using Focus.Export;

namespace Focus.CoreTransaction.UI
{
    #region Get
    /// <summary>
    /// Interaction logic for StockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : Grid
    {
        #region private method

        /// <summary>
        /// Loads Stocks Database
        /// </summary>
        /// <param name="iPageNo">Pageno to be loaded</param>
        private void LoadStock(int iPageNo)
        {
            // Any exception from building filters, calling the service or binding is shown in an
            // error box instead of reaching the caller.
            try
            {
                string strErrMsg = string.Empty;
                StockDetails[] objStockDet = new StockDetails[] { new StockDetails() };
                string strFilterProd = string.Empty;
                string strFilterCust = string.Empty;

                string strJoinQuery = string.Empty;
                string whereQuery = string.Empty;

                // With zero stock hidden, the whole advanced filter goes to the server as one
                // string. With zero stock shown, the filter rows are split by FieldId, so field 1
                // travels as its own filter and the rest form the product filter.
                if (chkShowZero.IsChecked == false)
                {
                    strFilterProd = objFilterAdv.FilterString;

                }
                else
                {
                    // The product filter leaves out FieldId 1, and its iProduct column reference
                    // is rewritten to mCore_Product.iMasterId before it is sent.
                    strFilterProd = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                    strFilterProd = strFilterProd.Replace("iProduct", "mCore_Product.iMasterId");
                    // Conditions on FieldId 1 go into strFilterCust, which is passed to the
                    // service as a separate argument.
                    strFilterCust = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());
                }

                int iUserID = Convert.ToInt32(GlobalPref.UserId);
                // Both boxes ticked gives BatchAndBin, only batch gives Batch, only bin gives Bin,
                // and neither leaves None. A null (indeterminate) box paired with a ticked one
                // also ends at None, because the == false tests fail on null.
                BatchBinType iBatchBin = BatchBinType.None;
                if (Convert.ToBoolean(chkByBatch.IsChecked) == true && Convert.ToBoolean(chkByBin.IsChecked) == true)
                    iBatchBin = BatchBinType.BatchAndBin;
                else if (Convert.ToBoolean(chkByBatch.IsChecked) == true && chkByBin.IsChecked == false)
                    iBatchBin = BatchBinType.Batch;
                else if (chkByBatch.IsChecked == false && Convert.ToBoolean(chkByBin.IsChecked) == true)
                    iBatchBin = BatchBinType.Bin;

                // Only page iPageNo is requested, and the trailing arguments carry the show-zero
                // flag and the separate field-1 filter. ReturnData is cast to a List, so the
                // service must return that exact type.
                List<StockReconciliationDetails> lstCurrentPageRecords = (List<StockReconciliationDetails>)Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransactionsService,
                        new object[] { Common.DataStructs.CoreTransactionsMethods.GetStockDetailsBetween, strFilterProd, null, objStockDet, iUserID, iBatchBin, iPageNo, true, chkShowZero.IsChecked, strFilterCust, false }).ReturnData;

                // The first row's Rowcount is taken as the total record count used for paging.
                m_TotalRecordsCount = (lstCurrentPageRecords.Count > 0) ? lstCurrentPageRecords[0].Rowcount : 0;
                // A single row with ProductId 0 is treated as the no-stock result. The grid then
                // gets one blank row instead of an empty source.
                if (lstCurrentPageRecords != null && lstCurrentPageRecords.Count == 1 && lstCurrentPageRecords[0].ProductId == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoStock_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                    return;
                }

                List<StockReconciliationDetails> lstStockDetail = new List<StockReconciliationDetails>();
                lstStockDetail = lstCurrentPageRecords;
                if (strErrMsg != string.Empty)
                {
                    FMessageBox.Show(strErrMsg, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (lstStockDetail.Count != 0)
                {
                    // Rows whose SNo matches a kept selection take back its Select flag, product,
                    // unit, quantity and expiry, overwriting what the server sent for this page.
                    // This keeps the user's edits when they return to a page.
                    if (m_lstSelectedStockRecDet.Count() > 0)
                    {
                        for (int i = 0; i < lstStockDetail.Count(); i++)
                        {
                            for (int j = 0; j < m_lstSelectedStockRecDet.Count(); j++)
                            {
                                if (lstStockDetail[i].SNo == m_lstSelectedStockRecDet[j].SNo)
                                {
                                    lstStockDetail[i].Select = m_lstSelectedStockRecDet[j].Select;
                                    lstStockDetail[i].ProductId = m_lstSelectedStockRecDet[j].ProductId;
                                    lstStockDetail[i].ProductName = m_lstSelectedStockRecDet[j].ProductName;
                                    lstStockDetail[i].ProductCode = m_lstSelectedStockRecDet[j].ProductCode;
                                    lstStockDetail[i].Unit = m_lstSelectedStockRecDet[j].Unit;
                                    lstStockDetail[i].UnitName = m_lstSelectedStockRecDet[j].UnitName;
                                    lstStockDetail[i].fQuantity = m_lstSelectedStockRecDet[j].fQuantity;
                                    lstStockDetail[i].ExpiryDate = m_lstSelectedStockRecDet[j].ExpiryDate;
                                    break;
                                }
                            }
                        }
                    }

                    // Rows the user added have a null SNo and are not part of the server's paging,
                    // so they are appended only on the last page. Among them, rows with ProductId
                    // 0 are left out.
                    if (fpageNavigation.TotalPage == iPageNo)
                    {
                        if (m_lstSelectedStockRecDet.Where(p => p.SNo == null).Count() > 0)
                        {
                            List<StockReconciliationDetails> lstNewlyAddedRecords = m_lstSelectedStockRecDet.Where(p => p.SNo == null && p.ProductId > 0).ToList();
                            lstStockDetail = lstStockDetail.Concat(lstNewlyAddedRecords).ToList();
                        }
                    }

                    grdStockReconciliation.DataSource = lstStockDetail.ToArray();

                    // Re-running the post-all handler ticks the freshly bound page and adds it to
                    // the selection like earlier pages. Rows listed in m_lstRemovedFromConvertAll
                    // stay unticked.
                    if (Convert.ToBoolean(chkPostAll.IsChecked) == true)
                    {
                        chkPostAll_Checked(new object(), new RoutedEventArgs());
                    }
                }
                else
                {
                    // An empty result gets the same single blank row as the ProductId 0 case.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoStock_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Calculates the stock difference using focus voucher
        /// </summary>
        /// <param name="iPageNo">Page No to be loaded</param>
        /// <remarks>also binds data to the grid and sets totat page number in page control</remarks>
        private void CalculateStockDifferenceUsingFocusVoucher(int iPageNo)
        {
            // Exceptions end in an error box, as in LoadStock.
            try
            {
                // This uses the same checkbox-to-BatchBinType mapping as LoadStock, including the
                // null case.
                BatchBinType iBatchBin = BatchBinType.None;
                if (Convert.ToBoolean(chkByBatch.IsChecked) == true && Convert.ToBoolean(chkByBin.IsChecked) == true)
                    iBatchBin = BatchBinType.BatchAndBin;
                else if (Convert.ToBoolean(chkByBatch.IsChecked) == true && chkByBin.IsChecked == false)
                    iBatchBin = BatchBinType.Batch;
                else if (chkByBatch.IsChecked == false && Convert.ToBoolean(chkByBin.IsChecked) == true)
                    iBatchBin = BatchBinType.Bin;
                // Stock is compared against the voucher picked in optVoucherType and optVoucherNum
                // for page iPageNo. When rows come back, output.Status is read as the total record
                // count. When none come back, a Status of -1 means failure and output.Message is
                // shown.
                Output output = Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransactionsService,new object[] {Common.DataStructs.CoreTransactionsMethods.CalculateStockDiffByFocusPaged, optVoucherType.SelectedID, optVoucherNum.SelectedID, objFilterAdv.FilterString, iPageNo, iBatchBin, GlobalPref.UserId });
                m_lstStockRecDet_FocusVchr = ((StockReconciliationDetails[])output.ReturnData).ToList();

                if (m_lstStockRecDet_FocusVchr.Count() > 0)
                {
                    m_TotalRecordsCount = (int)output.Status;
                    if (m_lstStockRecDet_FocusVchr.Count() != 0)
                    {
                        // rdoAllItems shows every row; otherwise only rows with a non-zero
                        // Difference are paged. Because filtering happens before GetPageData, SNo
                        // is numbered within the filtered list. For example, rows with Difference
                        // 0, 5, 0 leave only the second, which becomes SNo "1".
                        if (Convert.ToBoolean(rdoAllItems.IsChecked) == true)
                        {
                            grdStockReconciliation.DataSource = GetPageData(m_lstStockRecDet_FocusVchr, iPageNo).ToArray();
                        }
                        else
                        {
                            StockReconciliationDetails[] foo = m_lstStockRecDet_FocusVchr.Where(p => p.Difference != 0).ToArray();

                            if (foo.Length != 0)
                            {
                                grdStockReconciliation.DataSource = GetPageData(foo.ToList(), iPageNo).ToArray();
                            }
                            else
                            {
                                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                            }
                        }
                    }
                    else
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                    }
                }
                else
                {
                    // With no rows, Status -1 gives an error box and anything else gives the
                    // no-data notice. Both cases bind one blank row.
                    if ((int)output.Status == -1)
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        FMessageBox.Show(output.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Gets the given page of the imported stock details to be loaded into the grid
        /// </summary>
        /// <param name="iPageNo">Page No</param>
        /// <returns>List of Stock Reconciliation details which is loaded into grid</returns>
        private List<StockReconciliationDetails> PageImport(int iPageNo)
        {
            List<StockReconciliationDetails> lstStockDetail = new List<StockReconciliationDetails>();

            List<StockReconciliationDetails> lstLoadtoDGStock = new List<StockReconciliationDetails>();
            // This refers to m_lstStockRecDet itself, so setting Select below changes the shared
            // imported rows, not copies.
            lstStockDetail = m_lstStockRecDet;
            // Page numbers are 1-based. With m_iRowsPerPage 20, page 3 covers indices 40 to 59,
            // and the loop stops early when the list is shorter.
            int iRowStart = (iPageNo - 1) * m_iRowsPerPage;
            for (int i = iRowStart; i < (iRowStart + m_iRowsPerPage); i++)
            {
                if (i >= lstStockDetail.Count())
                    break;
                // Select comes from the first kept selection with the same SNo. A row with no kept
                // selection gets false, the bool default.
                lstStockDetail[i].Select = m_lstSelectedStockRecDet.Where(p => p.SNo == lstStockDetail[i].SNo).Select(p => p.Select).FirstOrDefault();
                lstLoadtoDGStock.Add(lstStockDetail[i]);
            }
            return lstLoadtoDGStock;
        }

        /// <summary>
        /// Gets paged data from the given list of stock reconciliation details
        /// </summary>
        /// <param name="lstStockReconcDet">List of Stock Reconciliation</param>
        /// <param name="iPageNo">Pagenumber</param>
        private List<StockReconciliationDetails> GetPageData(List<StockReconciliationDetails> lstStockReconcDet, int iPageNo)
        {
            List<StockReconciliationDetails> lstStockDetail = new List<StockReconciliationDetails>();

            // This uses the same 1-based page arithmetic as PageImport: page 2 at 20 rows per page
            // starts at index 20.
            int iRowStart = (iPageNo - 1) * m_iRowsPerPage;
            for (int i = iRowStart; i < (iRowStart + m_iRowsPerPage); i++)
            {
                if (i >= lstStockReconcDet.Count())
                    break;
                // SNo is rewritten to the row's 1-based position in the whole given list (index 40
                // becomes "41") before it is used to look up the kept selection. Selection
                // matching therefore depends on the list keeping the same order between loads, and
                // items in the caller's list are changed in place.
                lstStockReconcDet[i].SNo = (i + 1).ToString();
                lstStockReconcDet[i].Select = m_lstSelectedStockRecDet.Where(p => p.SNo == lstStockReconcDet[i].SNo).Select(p => p.Select).FirstOrDefault();
                lstStockDetail.Add(lstStockReconcDet[i]);
            }
            return lstStockDetail;
        }

        /// <summary>
        /// Event handler for stock reconciliation grid checked event
        /// </summary>
        /// <param name="sender">control to which the event is associated</param>
        /// <param name="e">event args</param>
        private void grdStockReconciliation_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                // DataSource is read back as object[] and filtered to StockReconciliationDetails,
                // so e.RowIndex must follow the order in which rows were bound.
                List<StockReconciliationDetails> lstStockReconciliation = ((object[])grdStockReconciliation.DataSource).OfType<StockReconciliationDetails>().ToList();
                StockReconciliationDetails objStockRecon = (StockReconciliationDetails)lstStockReconciliation[e.RowIndex];
                // Ticking adds the row and clears its SNo from the removed list, so post-all may
                // tick it again. Unticking drops every entry with that SNo and records it as
                // removed, so post-all will not re-tick it.
                if (e.Checked)
                {
                    objStockRecon.Select = true;
                    m_lstSelectedStockRecDet.Add(objStockRecon);
                    m_lstRemovedFromConvertAll.Remove(objStockRecon.SNo);
                }
                else
                {
                    m_lstSelectedStockRecDet.RemoveAll(p => p.SNo == objStockRecon.SNo);
                    m_lstRemovedFromConvertAll.Add(objStockRecon.SNo);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Adds the stock reconciliation details in corresponding grid row to the public variable
        /// </summary>
        /// <param name="iRowNo">Row no of Stock Reconciliation detail in the grid</param>
        private void AddToSelectedList(int iRowNo)
        {
            try
            {
                // The row is read from the bound DataSource in the same way as in the check
                // handler, so iRowNo must be a grid row index.
                List<StockReconciliationDetails> lstStockReconciliation = ((object[])grdStockReconciliation.DataSource).OfType<StockReconciliationDetails>().ToList();
                StockReconciliationDetails objStockRecon = (StockReconciliationDetails)lstStockReconciliation[iRowNo];
                // Removing before adding keeps at most one entry per SNo and replaces any older
                // copy with the row as it now stands in the grid.
                m_lstSelectedStockRecDet.RemoveAll(p => p.SNo == objStockRecon.SNo);
                m_lstSelectedStockRecDet.Add(objStockRecon);
            }
            catch (Exception ex)
            {
                // Errors are rethrown to the caller, unlike the event handlers, which show or
                // absorb them.
                throw;
            }
        }

        /// <summary>
        /// Event handler for show zero stock checkbox click
        /// </summary>
        /// <param name="sender">Control to which the event is associated</param>
        /// <param name="e">event args</param>
        private void chkShowZero_Click(object sender, RoutedEventArgs e)
        {
            // This applies only in manual mode (rdManual). Showing zero stock clears and locks the
            // batch and bin boxes, so LoadStock then sends BatchBinType.None with the show-zero
            // flag. Hiding zero stock only re-enables the boxes and does not re-tick them.
            if (Convert.ToBoolean(rdManual.IsChecked) == true)
            {
                if (Convert.ToBoolean(chkShowZero.IsChecked) == true)
                {
                    chkByBatch.IsChecked = false;
                    chkByBin.IsChecked = false;
                    chkByBatch.IsEnabled = false;
                    chkByBin.IsEnabled = false;
                }
                else
                {
                    chkByBatch.IsEnabled = true;
                    chkByBin.IsEnabled = true;
                }
            }
        }
        
        /// <summary>
        /// Postalll checkbox event handler
        /// </summary>
        /// <param name="sender">Control to which the event is associated</param>
        /// <param name="e">event args</param>
        private void chkPostAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // LoadStock also calls this with a dummy sender after each load, so it acts on
                // whichever page is currently bound.
                bool isAllChecked = Convert.ToBoolean(chkPostAll.IsChecked);
                List<StockReconciliationDetails> lstDetails = ((object[])grdStockReconciliation.DataSource).OfType<StockReconciliationDetails>().ToList();
                // The loop count comes from ArrayDataSource but rows are taken from lstDetails, so
                // both must hold the same rows in the same order.
                for (int j = 0; j < ((object[][])grdStockReconciliation.ArrayDataSource).Count(); j++)
                {
                    if (isAllChecked == true)
                    {
                        // When ticking all, the first selected entry with this SNo is removed
                        // before the row is re-added, so an already selected row is replaced
                        // rather than doubled.
                        if (m_lstSelectedStockRecDet.Count() > 0)
                        {
                            for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                            {
                                if (m_lstSelectedStockRecDet[i].SNo == lstDetails[j].SNo)
                                {
                                    m_lstSelectedStockRecDet.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        // The Where/Contains count is zero exactly when the row's SNo is not in
                        // m_lstRemovedFromConvertAll; otherwise it equals the list's length. Rows
                        // the user unticked by hand are therefore not selected again.
                        if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(lstDetails[j].SNo)).Count() <= 0)
                        {
                            m_lstSelectedStockRecDet.Add(lstDetails[j]);
                        }
                    }
                    else
                    {
                        // Unticking all removes the row's first selection entry and records its
                        // SNo as removed. A row that was not selected is not added to the removed
                        // list.
                        for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                        {
                            if (m_lstSelectedStockRecDet[i].SNo == lstDetails[j].SNo)
                            {
                                m_lstSelectedStockRecDet.RemoveAt(i);
                                m_lstRemovedFromConvertAll.Add(lstDetails[j].SNo);
                                break;
                            }
                        }
                    }
                    // Select on the data object changes only for rows whose SNo is not in the
                    // removed list.
                    if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(lstDetails[j].SNo)).Count() <= 0)
                    {
                        lstDetails[j].Select = (Convert.ToBoolean(isAllChecked));
                    }
                }

                // A second pass sets the visible check cell in column 0 row by row. It reads the
                // SNo text from colSNo and applies the same removed-list rule.
                for (int i = 0; i < ((object[][])grdStockReconciliation.ArrayDataSource).Count(); i++)
                {
                    if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(grdStockReconciliation.GetText(i,"colSNo"))).Count() <= 0)
                    {
                        grdStockReconciliation.SetCellText(i, 0, (Convert.ToBoolean(isAllChecked)), true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Postalll checkbox unchecked event handler
        /// </summary>
        /// <param name="sender">Control to which the event is associated</param>
        /// <param name="e">event args</param>
        private void chkPostAll_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Replaces the selection, removed SNos, imported rows, voucher-comparison rows and export
        /// selection with fresh empty lists, so nothing from an earlier load is merged into later
        /// pages.
        /// </summary>
        private void ResetPublicVariables()
        {
            m_lstSelectedStockRecDet = new List<StockReconciliationDetails>();
            m_lstRemovedFromConvertAll = new List<string>();
            m_lstStockRecDet = new List<StockReconciliationDetails>();
            m_lstStockRecDet_FocusVchr = new List<StockReconciliationDetails>();
            m_lstSelectedStockRecDetForExport = new List<StockReconciliationDetails>();
            // Unticking post-all here stops the next LoadStock from re-running the post-all
            // handler and ticking every row of a fresh load.
            chkPostAll.IsChecked = false;
        }
    }
    #endregion
}

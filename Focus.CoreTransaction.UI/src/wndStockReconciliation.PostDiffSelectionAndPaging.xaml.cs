/*
 * Posts the stock differences found by the reconciliation, and handles Select All, Unselect All,
 * the batch/bin options and paging for the reconciliation grid. Three source modes share this
 * code: manual (rdManual), import (rdImport) and voucher (rdFocusVoucher). The modes differ in
 * where rows come from and which rows are posted. Row choices are kept across pages by SNo:
 * m_lstSelectedStockRecDet holds chosen rows, and m_lstRemovedFromConvertAll holds SNos the user
 * cleared. btnPostDiff_Click reads both lists. The two select buttons also rebuild the export list
 * and the m_bSelectAllForExport flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Export;
using FControls;
using Focus.Masters.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndStockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : Grid
    {
        /// <summary>
        /// Builds the set of rows to post and checks that a voucher is chosen for each sign of
        /// difference. It then posts excess and shortage separately and maps the two results to one
        /// message. On success it clears the grid and the mode's inputs; on the failure branches it
        /// returns early and leaves everything as it was.
        /// </summary>
        private void btnPostDiff_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In manual mode only rows ticked on some page with a non-zero difference are
                // posted.
                StockReconciliationDetails[] arrPostDiff = m_lstSelectedStockRecDet.Where(p => p.Difference != 0 && p.Select == true).ToArray();

                // In import and voucher mode the tick is ignored: every non-zero row of the full
                // source list is taken, then the SNos cleared by Unselect All are dropped.
                if (rdImport.IsChecked == true || rdFocusVoucher.IsChecked == true)
                {
                    if (rdImport.IsChecked == true)
                    {
                        arrPostDiff = m_lstStockRecDet.Where(p => p.Difference != 0).ToArray();
                    }
                    else if (rdFocusVoucher.IsChecked == true)
                    {
                        arrPostDiff = m_lstStockRecDet_FocusVchr.Where(p => p.Difference != 0).ToArray();
                    }

                    // For example, with removed SNos {3, 7}, the rows with SNo 3 and 7 are
                    // filtered out one pass at a time. Each Where is run at once by ToArray, so
                    // the captured loop index is read while it still holds that value.
                    if (m_lstRemovedFromConvertAll.Count() > 0)
                    {
                        for (int Remove = 0; Remove < m_lstRemovedFromConvertAll.Count(); Remove++)
                        {
                            arrPostDiff = arrPostDiff.Where(p => p.SNo != m_lstRemovedFromConvertAll[Remove]).ToArray();
                        }
                    }

                    // Rows the user chose carry their own ProductId, Unit and ExpiryDate, which
                    // are copied onto the full-list row with the same SNo before posting.
                    for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                    {
                        arrPostDiff.Where(p => p.SNo == m_lstSelectedStockRecDet[i].SNo).ToList().ForEach(p =>
                                                                                    {
                                                                                        p.ProductId = m_lstSelectedStockRecDet[i].ProductId;
                                                                                        p.Unit = m_lstSelectedStockRecDet[i].Unit;
                                                                                        p.ExpiryDate = m_lstSelectedStockRecDet[i].ExpiryDate;
                                                                                    });
                    }
                }

                // An empty set, whether from no ticks or no non-zero differences, stops here
                // before any voucher check.
                if (arrPostDiff.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgStockDiff_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (arrPostDiff.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSZeroPhysicalStock").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // A positive Difference is excess stock and needs an excess voucher; a SelectedID
                // of -1 is treated as none chosen. The expander is opened so the user can pick
                // one.
                if (arrPostDiff.Count(p => p.Difference > 0) > 0 && optStockExcess_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectExcStockVou_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Likewise, any negative Difference needs the shortage voucher to be chosen.
                if (arrPostDiff.Count(p => p.Difference < 0) > 0 && optStockLess_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectShortage_VR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                expVoucherSelection.IsExpanded = false;
                // Zero-difference rows are already gone, so each row goes to exactly one of the
                // two calls. One of the two arrays may be empty.
                bool? bPositiveDiff = PostExcessStock(arrPostDiff.Where(p => p.Difference > 0).ToArray());
                bool? bNegativeDiff = PostShortageInStock(arrPostDiff.Where(p => p.Difference < 0).ToArray());

                // The two nullable results are mapped to one message by the branches below, in
                // order. (false,false) shows a message and still resets the grid. (true,true),
                // (true,null) and (null,true) are reported as success. (false,true) and
                // (true,false) each get their own message. (false,null) and (null,null) reach the
                // excess-failure branch. (null,false) reaches the shortage-failure branch. The
                // failure branches return, so the grid keeps its rows.
                if (bPositiveDiff == false && bNegativeDiff == false)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgStockEmpty_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if ((bPositiveDiff == true && bNegativeDiff == null) || (bPositiveDiff == null && bNegativeDiff == true) || (bPositiveDiff == true && bNegativeDiff == true))
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSDSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (bPositiveDiff != null && bPositiveDiff == false && bNegativeDiff == true)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgShortageStockSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (bNegativeDiff != null && bNegativeDiff == false && bPositiveDiff == true)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgStockPostSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (bNegativeDiff == null || bPositiveDiff == false)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgExcStckFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (bNegativeDiff == false || bPositiveDiff == null)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLessStckFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (bPositiveDiff == false || bNegativeDiff == false)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPostDiffFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // One blank row is bound rather than an empty array, and the shared selection
                // state is reset for the next reconciliation.
                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };
                ResetPublicVariables();

                // Import mode also clears the file path and empties every field-mapping combo,
                // re-binding ID/Name so a new file can be mapped.
                if (rdImport.IsChecked == true)
                {
                    txtFilePath.Text = "";

                    cmbChosenFieldForProd.ItemsSource = new IDName[] { };
                    cmbChosenFieldForProd.SelectedValuePath = "ID";
                    cmbChosenFieldForProd.DisplayMemberPath = "Name";

                    cmbChosenFieldForQuantity.ItemsSource = new IDName[] { };
                    cmbChosenFieldForQuantity.SelectedValuePath = "ID";
                    cmbChosenFieldForQuantity.DisplayMemberPath = "Name";


                    cmbChosenFieldForInvTag.ItemsSource = new IDName[] { };
                    cmbChosenFieldForInvTag.SelectedValuePath = "ID";
                    cmbChosenFieldForInvTag.DisplayMemberPath = "Name";

                    cmbChosenFieldForUnit.ItemsSource = new IDName[] { };
                    cmbChosenFieldForUnit.SelectedValuePath = "ID";
                    cmbChosenFieldForUnit.DisplayMemberPath = "Name";

                    cmbChosenFieldForBatch.ItemsSource = new IDName[] { };
                    cmbChosenFieldForBatch.SelectedValuePath = "ID";
                    cmbChosenFieldForBatch.DisplayMemberPath = "Name";

                    cmbChosenFieldForBin.ItemsSource = new IDName[] { };
                    cmbChosenFieldForBin.SelectedValuePath = "ID";
                    cmbChosenFieldForBin.DisplayMemberPath = "Name";
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Runs after success, early failure or an exception, so the voucher expander is always
            // left collapsed.
            expVoucherSelection.IsExpanded = false;
        }

        /// <summary>
        /// Ticks every row on the current page. In import or voucher mode it also rebuilds the
        /// export list from the whole source list. The current page's rows are added to
        /// m_lstSelectedStockRecDet. m_lstRemovedFromConvertAll is left unchanged, so SNos cleared
        /// earlier stay excluded when posting in those modes.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_bSelectAllForExport = true;
                StockReconciliationDetails[] arrPostInterest = grdStockReconciliation.DataSource.OfType<StockReconciliationDetails>().ToArray();

                if (arrPostInterest != null)
                {
                    // Select mutates the same row objects and returns them; re-assigning
                    // DataSource makes the grid show the new tick state.
                    grdStockReconciliation.DataSource = arrPostInterest.Select(p =>
                                                                                {
                                                                                    p.Select = true;
                                                                                            return p;
                                                                                        }).ToArray();
                }

                // The export list gets every row of the full source list, not just this page, each
                // marked as selected.
                if (rdFocusVoucher.IsChecked == true)
                {
                    m_lstSelectedStockRecDetForExport = new List<StockReconciliationDetails>();
                    for (int Fetch = 0; Fetch < m_lstStockRecDet_FocusVchr.Count; Fetch++)
                    {
                        m_lstSelectedStockRecDetForExport.Add(m_lstStockRecDet_FocusVchr[Fetch]);
                        m_lstSelectedStockRecDetForExport[Fetch].Select = true;
                    }
                }
                else if (rdImport.IsChecked == true)
                {
                    m_lstSelectedStockRecDetForExport = new List<StockReconciliationDetails>();
                    for (int Fetch = 0; Fetch < m_lstStockRecDet.Count; Fetch++)
                    {
                        m_lstSelectedStockRecDetForExport.Add(m_lstStockRecDet[Fetch]);
                        m_lstSelectedStockRecDetForExport[Fetch].Select = true;
                    }
                }

                // Any row with the same SNo is removed before the page row is added, so one SNo
                // appears once in the selection list even after repeated Select All clicks.
                for (int i = 0; i < arrPostInterest.Length; i++)
                {
                    if (m_lstSelectedStockRecDet.Count() > 0)
                    {
                        for (int j = 0; j < m_lstSelectedStockRecDet.Count(); j++)
                        {
                            if (m_lstSelectedStockRecDet[j].SNo == arrPostInterest[i].SNo)
                            {
                                m_lstSelectedStockRecDet.RemoveAll(p => p.SNo == arrPostInterest[i].SNo);
                            }
                        }
                    }
                    m_lstSelectedStockRecDet.Add(arrPostInterest[i]);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Clears the ticks on the current page and empties the export list. It takes this page's
        /// rows out of the selection list and records their SNos so posting in import or voucher
        /// mode skips them.
        /// </summary>
        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_bSelectAllForExport = false;
                StockReconciliationDetails[] arrPostInterest = grdStockReconciliation.DataSource.OfType<StockReconciliationDetails>().ToArray();
                m_lstSelectedStockRecDetForExport = new List<StockReconciliationDetails>();

                if (arrPostInterest != null)
                {
                    // SNos are recorded as removed only when the selection list is not empty. If
                    // nothing was selected, the page is unticked but nothing is added to
                    // m_lstRemovedFromConvertAll.
                    if (m_lstSelectedStockRecDet.Count() > 0)
                    {
                        for(int i=0; i < arrPostInterest.Length; i++)
                        {
                            m_lstSelectedStockRecDet.RemoveAll(p => p.SNo == arrPostInterest[i].SNo);
                            m_lstRemovedFromConvertAll.Add(arrPostInterest[i].SNo);
                        }
                    }
                    // Untick each row object and re-bind so the grid repaints.
                    grdStockReconciliation.DataSource = arrPostInterest.Select(p =>
                                                                                {
                                                                                    p.Select = false;
                                                                                    return p;
                                                                                }).ToArray();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shared click handler for the batch and bin check boxes. It shows or hides the import
        /// mapping fields and grid columns to match, and locks the show-zero option.
        /// </summary>
        private void chkByValue_Click(object sender, RoutedEventArgs e)
        {                      
            if (rdImport.IsChecked == true)
            {
                lblBatchMapping.Visibility = chkByBatch.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForBatch.Visibility = chkByBatch.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
               
                lblBinMapping.Visibility = chkByBin.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForBin.Visibility = chkByBin.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;

                // The expiry date mapping follows the batch option, not a separate one.
                lblExpiryDateMapping.Visibility = chkByBatch.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                cmbChosenFieldForExpiryDate.Visibility = chkByBatch.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                
                // Whichever mapping is shown takes the first slots. With batch off, bin moves to
                // columns 1 and 3. With batch on, batch takes 1 and 3 and bin shifts to 9 and 11.
                if (chkByBatch.IsChecked == false)
                {
                    Grid.SetColumn(lblBinMapping, 1);
                    Grid.SetColumn(cmbChosenFieldForBin, 3);

                    Grid.SetColumn(lblBatchMapping, 5);
                    Grid.SetColumn(cmbChosenFieldForBatch, 7);
                }
                else if (chkByBatch.IsChecked == true)
                {
                    Grid.SetColumn(lblBinMapping, 9);
                    Grid.SetColumn(cmbChosenFieldForBin, 11);

                    Grid.SetColumn(lblBatchMapping, 1);
                    Grid.SetColumn(cmbChosenFieldForBatch, 3);
                }
            }

            // Show-zero is always unticked here. It stays enabled only while neither batch nor bin
            // is chosen.
            if (chkByBatch.IsChecked == true || chkByBin.IsChecked == true)
            {
                chkShowZero.IsChecked = false;
                chkShowZero.IsEnabled = false;
            }
            else
            {
                chkShowZero.IsChecked = false;
                chkShowZero.IsEnabled = true;
            }

            // Columns 12 and 18 follow the batch option and column 13 follows bin. These fixed
            // indexes depend on the grid's column order.
            grdStockReconciliation.Columns[12].Hidden = chkByBatch.IsChecked == true ? false : true;
            grdStockReconciliation.Columns[13].Hidden = chkByBin.IsChecked == true ? false : true;
            grdStockReconciliation.Columns[18].Hidden = chkByBatch.IsChecked == true ? false : true;
            grdStockReconciliation.DataBind();
        }

        /// <summary>
        /// Maps the two check boxes to a BatchBinType. Both ticked gives BatchBin, only batch gives
        /// Batch and only bin gives Bin. Anything else, including a null IsChecked, gives None; for
        /// example, batch true with bin null returns None.
        /// </summary>
        private BatchBinType GetBatchOrBin()
        {
            BatchBinType batchOrBin = BatchBinType.None;

            try
            {
                if (chkByBatch.IsChecked == true && chkByBin.IsChecked == true)
                {
                    batchOrBin = BatchBinType.BatchBin;
                }
                else if (chkByBatch.IsChecked == true && chkByBin.IsChecked == false)
                {
                    batchOrBin = BatchBinType.Batch;
                }
                else if (chkByBatch.IsChecked == false && chkByBin.IsChecked == true)
                {
                    batchOrBin = BatchBinType.Bin;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return batchOrBin;
        }

        /// <summary>
        /// Loads the page the navigator asks for, from the source that matches the chosen mode.
        /// </summary>
        private void fpageNavigation_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {            
            // uint.MaxValue is ignored and nothing is loaded.
            if (e.CurrentPage == uint.MaxValue)
                return;

            // The requested page is shifted by m_iPageNo; for example, page 2 with m_iPageNo 1
            // loads page 3. When the sum equals e.CurrentPage, so the offset adds nothing, the
            // event is ignored. Convert.ToInt32 throws if the sum is outside the int range.
            int currentPage = Convert.ToInt32((e.CurrentPage + m_iPageNo));
            if (currentPage == e.CurrentPage)
                return;

            // Manual mode loads each page through LoadStock, while voucher and import mode slice
            // pages from lists already held.
            if (rdManual.IsChecked == true)
            {
                LoadStock(currentPage);
            }
            else if (rdFocusVoucher.IsChecked == true)
            {
                List<StockReconciliationDetails> SectionA = GetPageData(m_lstStockRecDet_FocusVchr, currentPage);
                grdStockReconciliation.DataSource = SectionA.ToArray();

                // The post-all handler is run again so the rows of the newly bound page get the
                // same treatment as the earlier ones.
                if (chkPostAll.IsChecked == true)
                {
                    chkPostAll_Checked(new object(), new RoutedEventArgs());
                }
            }
            else if (rdImport.IsChecked == true)
            {
                List<StockReconciliationDetails> SectionA = PageImport(currentPage);
                grdStockReconciliation.DataSource = SectionA.ToArray();

                if (chkPostAll.IsChecked == true)
                {
                    chkPostAll_Checked(new object(), new RoutedEventArgs());
                }
            }                     
        }
    }
}

/*
 * Posts stock-reconciliation differences as vouchers when the post button is clicked. It picks the
 * rows to post: rows that are ticked, or, in import and voucher modes, every row with a difference
 * except those in the removed list. It checks that the needed vouchers are chosen and posts excess
 * and shortage rows through PostExcessStock and PostShortageInStock. It then sends the rows and
 * posting settings to the server's PostPhysicalStock method, and if that succeeds it clears the
 * grid, shared state and import mappings.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;
using Focus.Common.DataStructs;
using FControls;
using Microsoft.Win32;

namespace Focus.CoreTransaction.UI
{
    public partial class wndStockReconciliation : Grid
    {
        #region Events

        private void btnPostDiffandStock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // By default only rows that are ticked and have a nonzero Difference are posted; a
                // row with Difference 0 is never posted.
                StockReconciliationDetails[] arrPostInterest = m_lstSelectedStockRecDet.Where(p => p.Difference != 0 && p.Select).ToArray();

                // In import or voucher mode the ticked list is replaced by every
                // nonzero-difference row of that mode's own list, so the Select flag is ignored
                // there.
                if (rdImport.IsChecked == true || rdFocusVoucher.IsChecked == true)
                {
                    if (rdImport.IsChecked == true)
                    {
                        arrPostInterest = m_lstStockRecDet.Where(p => p.Difference != 0).ToArray();
                    }
                    else if (rdFocusVoucher.IsChecked == true)
                    {
                        arrPostInterest = m_lstStockRecDet_FocusVchr.Where(p => p.Difference != 0).ToArray();
                    }

                    //after refresh
                    if ((from p in m_lstRemovedFromConvertAll select p).Count() > 0)
                    {
                        // Each pass filters out one removed SNo. With removed SNos {3, 7}, rows 3
                        // and 7 are dropped and all others stay.
                        for (int i = 0; i < (from p in m_lstRemovedFromConvertAll select p).Count(); i++)
                        {
                            arrPostInterest = arrPostInterest.Where(p => p.SNo != m_lstRemovedFromConvertAll[i]).ToArray();
                        }
                    }

                    // The rows come from the mode's own list, so product, unit and expiry are
                    // overlaid from ticked rows that share the same SNo. Rows with no ticked match
                    // keep their own values.
                    for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                    {
                        arrPostInterest.Where(p => p.SNo == m_lstSelectedStockRecDet[i].SNo).ToList().ForEach(p => {
                            p.ProductId = m_lstSelectedStockRecDet[i].ProductId;
                            p.Unit = m_lstSelectedStockRecDet[i].Unit;
                            p.ExpiryDate = m_lstSelectedStockRecDet[i].ExpiryDate;
                        });
                    }
                }

                // Nothing to post, either because all differences are zero or because every row
                // was removed, so the user is told and no posting takes place.
                if (arrPostInterest.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgStockDiff_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // A positive Difference is excess stock and needs an excess voucher. SelectedID -1
                // is treated as no selection, and the panel is expanded so the user can pick one.
                if (arrPostInterest.Where(p => p.Difference > 0).Count() > 0 && optStockExcess_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectExcStockVou_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // A negative Difference is a shortage and needs a shortage voucher. The same -1
                // check and panel expansion apply.
                if (arrPostInterest.Where(p => p.Difference < 0).Count() > 0 && optStockLess_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectShortage_VR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // The physical-stock voucher is required in every case, whatever the signs of the
                // differences.
                if (optPhyStock_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelVoucherPhyStck_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                expVoucherSelection.IsExpanded = false;

                // Excess and shortage rows are posted separately, before the physical-stock call.
                // Each result is tested below as true, false or null.
                bool? chkMsg = PostExcessStock(arrPostInterest.Where(p => p.Difference > 0).ToArray());
                bool? shortMsg = PostShortageInStock(arrPostInterest.Where(p => p.Difference < 0).ToArray());

                // Both false gives the empty-stock message and stops.
                if (chkMsg == false && shortMsg == false)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgStockEmpty_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // Either side false stops with a failure message, so the physical stock is not
                // posted even if the other side returned true.
                if (shortMsg == false || chkMsg == false)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPostDiffFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // True on one side and true or null on the other counts as success. Both null
                // shows no message here and still goes on to the physical-stock posting.
                if (chkMsg == true && shortMsg == true || shortMsg == true && chkMsg == null || chkMsg == true && shortMsg == null)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSDSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // FATagId is 0 when the tag picker is hidden or has no selection (-1); otherwise
                // it is the selected ID.
                StockPostDetails objStockPostDetails = new StockPostDetails
                {
                    IsPhysicalStockPosting = true,
                    isFocusVoucher = rdFocusVoucher.IsChecked == true ? true : false,
                    iBatchBinType = GetBatchOrBin(),
                    VoucherId = Convert.ToInt32(optPhyStock_Voucher.SelectedID),
                    UserId = GlobalPref.UserId,
                    StockReconcileType = objReconcileType,
                    FATagId = foptFATag.Visibility == Visibility.Visible ? (Convert.ToInt32(foptFATag.SelectedID) == -1 ? 0 : Convert.ToInt32(foptFATag.SelectedID)) : 0,
                    LanguageId = Convert.ToInt32(GlobalPref.LanguageId),
                    PostingDate = dtpPhyStockPostingDt.Date
                };

                // Post-all sends the removed list and the filters so the server can work out the
                // full row set.
                if (chkPostAll.IsChecked == true)
                {
                    objStockPostDetails.IsPostAll = Convert.ToBoolean(chkPostAll.IsChecked);
                    objStockPostDetails.RemovedListFromConvertAll = m_lstRemovedFromConvertAll;

                    objStockPostDetails.ShowZeroStock = chkShowZero.IsChecked.Value;

                    string strStockFilter = string.Empty;
                    string strDateFilter = string.Empty;

                    // Without zero stock the advanced filter string is sent whole.
                    if (chkShowZero.IsChecked == false)
                    {
                        objStockPostDetails.FilterQuery = objFilterAdv.FilterString;
                    }
                    else
                    {
                        // With zero stock the advanced filter is split in two. Conditions on
                        // FieldId 1 go to DateFilter, and the rest go to FilterQuery with iProduct
                        // renamed to mCore_Product.iMasterId.
                        strStockFilter = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                        strStockFilter = strStockFilter.Replace("iProduct", "mCore_Product.iMasterId");
                        strDateFilter = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());
                        objStockPostDetails.FilterQuery = strStockFilter;
                        objStockPostDetails.DateFilter = strDateFilter;
                    }
                }

                // The selected rows and the settings object go to the server together in one
                // request.
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.PostPhysicalStock, arrPostInterest, objStockPostDetails);

                // ReturnData is cast straight to int. Success needs both a return code of 1 and a
                // blank message.
                int iret = (int)objOutput.ReturnData;
                if (iret == 1 && objOutput.Message.ToString().Trim() == "")
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (iret == -1 || objOutput.Message.ToString().Trim() != "")
                {
                    if (objOutput.Message.ToString().Trim() != "")
                    {
                        FMessageBox.Show(objOutput.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // This is reached after success or after any other return code with a blank
                // message. The grid is left with a single blank row.
                grdStockReconciliation.DataSource = new StockReconciliationDetails[] { new StockReconciliationDetails() };

                // ResetPublicVariables runs only once posting has got this far; the failure
                // returns above skip it.
                ResetPublicVariables();

                // In import mode the file path and every column-mapping combo are cleared. Each
                // combo gets an empty list and its ID/Name binding paths set again.
                if (rdImport.IsChecked == true)
                {
                    txtFilePath.Text = "";
                    cmbChosenFieldForProd.ItemsSource = new IDName[0];
                    cmbChosenFieldForProd.SelectedValuePath = "ID";
                    cmbChosenFieldForProd.DisplayMemberPath = "Name";
                    cmbChosenFieldForQuantity.ItemsSource = new IDName[0];
                    cmbChosenFieldForQuantity.SelectedValuePath = "ID";
                    cmbChosenFieldForQuantity.DisplayMemberPath = "Name";
                    cmbChosenFieldForInvTag.ItemsSource = new IDName[0];
                    cmbChosenFieldForInvTag.SelectedValuePath = "ID";
                    cmbChosenFieldForInvTag.DisplayMemberPath = "Name";
                    cmbChosenFieldForUnit.ItemsSource = new IDName[0];
                    cmbChosenFieldForUnit.SelectedValuePath = "ID";
                    cmbChosenFieldForUnit.DisplayMemberPath = "Name";
                    cmbChosenFieldForBatch.ItemsSource = new IDName[0];
                    cmbChosenFieldForBatch.SelectedValuePath = "ID";
                    cmbChosenFieldForBatch.DisplayMemberPath = "Name";
                    cmbChosenFieldForBin.ItemsSource = new IDName[0];
                    cmbChosenFieldForBin.SelectedValuePath = "ID";
                    cmbChosenFieldForBin.DisplayMemberPath = "Name";
                }
            }
            catch (Exception exp)
            {
                // Any exception thrown in the try, including one from the ReturnData cast, is
                // shown as an error box instead of being passed on.
                FMessageBox.Show(exp.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // This runs after a normal finish or a caught exception. Early returns skip it, so a
            // failed voucher check leaves the selection panel expanded.
            expVoucherSelection.IsExpanded = false;
        }

        #endregion
    }
}

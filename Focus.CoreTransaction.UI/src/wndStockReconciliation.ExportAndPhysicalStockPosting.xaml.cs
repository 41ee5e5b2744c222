/*
 * Exports stock reconciliation rows to a spreadsheet and posts physical stock quantities to a
 * chosen voucher, as button handlers on the reconciliation grid. The export handler builds its row
 * list from a server query, from a stored selection list, or from the checked grid rows, depending
 * on the select-all state and the mode radio buttons. It then hands the rows to ExportDataToExcel,
 * which writes one header row and one row per record. The posting handler filters the rows down to
 * nonzero physical stock, checks that a voucher is chosen, and packs the settings into a
 * StockPostDetails sent with the rows in one server call. Both handlers use GetMasterNameById or
 * shared fields such as the filter control, the batch/bin checkboxes and the selected-row lists,
 * and both report errors in a message box.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreTransaction.UI;
using FlowDirection = System.Windows.FlowDirection;
using TextBox = System.Windows.Controls.TextBox;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Conn;
using FControls;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndStockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : System.Windows.Controls.Grid
    {
        #region Button Events
        /// <summary>
        /// Export Physical Stock to Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current page number is passed to the server query so it knows which page the
                // user is on.
                int iPageNo = Convert.ToInt32(m_iPageNo);
                bool iResetpaging = true;
                // Both batch and bin checked gives BatchOrBin, only batch gives Batch, and only
                // bin gives Bin. With neither checked the value stays at the enum default, and
                // ExportDataToExcel then writes no batch, bin or expiry columns unless that
                // default equals one of the three cases.
                BatchBinType objBatchBinType = default(BatchBinType);
                if (chkByBatch.IsChecked == true && chkByBin.IsChecked == true)
                    objBatchBinType = BatchBinType.BatchOrBin;
                else if (chkByBatch.IsChecked == true && chkByBin.IsChecked == false)
                    objBatchBinType = BatchBinType.Batch;
                else if (chkByBatch.IsChecked == false && chkByBin.IsChecked == true)
                    objBatchBinType = BatchBinType.Bin;
                
                List<StockReconciliationDetails> lstStockReconDet = null;
                // Post-all sets the shared select-all flag, so the export takes every page rather
                // than just the checked rows. The flag is a field and is not cleared here.
                if (chkPostAll.IsChecked == true)
                {
                    m_bSelectAllForExport = true;
                }


                if (m_bSelectAllForExport)
                {
                    // In manual mode the rows are fetched from the server. The voucher and import
                    // modes reuse the list already held in m_lstSelectedStockRecDetForExport.
                    if (rdManual.IsChecked == true)
                    {
                        StockDetails[] arrStockDet = { new StockDetails() };
                        string strFilter = string.Empty;
                        string strIProduct = string.Empty;
                        int iUserid = Convert.ToInt32(GlobalPref.UserId);
                        // When select-all or post-all is active, iResetpaging is sent as false to
                        // the server query.
                        if (btnSelectAllVal == true || chkPostAll.IsChecked == true)
                        {
                            iResetpaging = false;
                        }
                        // Without show-zero, the whole advanced filter string is sent. With
                        // show-zero, the conditions are split: FieldId 1 conditions go to
                        // strIProduct, and the rest go to strFilter with iProduct renamed to
                        // mCore_Product.iMasterId.
                        if (chkShowZero.IsChecked == false)
                        {
                            strFilter = objFilterAdv.FilterString;
                        }
                        else
                        {

                            strFilter = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                            strFilter = strFilter.Replace("iProduct", "mCore_Product.iMasterId");
  
                            strIProduct = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());
                        }


                        // The argument order must match what GetPhysicalStockDetailsForExport
                        // expects on the server, including the one-element StockDetails array and
                        // the show-zero and select-all flags.
                        lstStockReconDet = (List<StockReconciliationDetails>)Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.CoreTransactions,
                            CoreTransactionsMethods.GetPhysicalStockDetailsForExport, strFilter, null, arrStockDet, iUserid, objBatchBinType, iPageNo,
                            iResetpaging, chkShowZero.IsChecked, strIProduct, m_bSelectAllForExport).ReturnData;

                        // The confirmation is shown only when the query returned rows. Answering
                        // No ends the handler before any file dialog, and an empty result falls
                        // through to the no-selection message below.
                        if (lstStockReconDet.Count > 0)
                        {
                            MessageBoxResult objResult;
                            objResult = FMessageBox.Show("Do u want to export all pages data ? it may take some time.", 
                                GlobalPref.GetResourceValueResx("lblQuestion").ToString(), 
                                MessageBoxButton.YesNo, 
                                MessageBoxImage.Question);
                            if (objResult == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                    }
                    else if (rdFocusVoucher.IsChecked == true)
                    {
                        lstStockReconDet = m_lstSelectedStockRecDetForExport;
                    }
                    else if (rdImport.IsChecked == true)
                    {
                        lstStockReconDet = m_lstSelectedStockRecDetForExport;
                    }
                }
                else
                    lstStockReconDet = grdStockReconciliation.DataSource.OfType<StockReconciliationDetails>().Where(p => p.Select == true).ToList();

                // This check covers every source above, so an empty server result, an empty stored
                // list and an empty grid selection all stop here with the same message.
                if (lstStockReconDet.Count == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectStockExcel_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                // OverwritePrompt makes the dialog ask before an existing file is replaced.
                // Cancelling returns without writing anything.
                Microsoft.Win32.SaveFileDialog dlgSave = new Microsoft.Win32.SaveFileDialog();
                dlgSave.Filter = "Excel 2010|*.xlsx|Excel 98-2003|*.xls|Spread Sheet Files|*.odt;*.xls;*.xlsx";
                dlgSave.OverwritePrompt = true;
                string strExcelFilePath = "";

                if (dlgSave.ShowDialog() == true)
                {
                    strExcelFilePath = dlgSave.FileName;
                }
                else
                {
                    return;
                }

                // The branch is chosen by the office version that FConvert reports, and the
                // Office2010 case is the one that calls ExportDataToExcel.
                switch (FConvert.GetInstalledOfficeVersion())
                {
                    case Office.Office2010:
                        ExportDataToExcel(strExcelFilePath, lstStockReconDet.ToArray(), objBatchBinType); 
                        break;
                    case Office.Office2013:
                        break;
                    case Office.OfficeOpenSource:
                        break;
                }
                // The success message follows the switch whatever branch was taken.
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgExcelSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Export stock data to Excel
        /// </summary>
        /// <param name="strExcelFilePath">Export to Excel path</param>
        /// <param name="arrStockRecDet">Stock data to be exported</param>
        private void ExportDataToExcel(string strExcelFilePath, StockReconciliationDetails[] arrStockRecDet, BatchBinType BBT)
        {
            try
            {
                // The workbook object is opened on the chosen path, filled cell by cell with
                // 1-based row and column indexes, and saved at the end. Row 1 holds the headers
                // and data starts at row 2.
                Focus.Export.FExcel objExcel = new Focus.Export.FExcel(strExcelFilePath);
                objExcel.SetCellText(1,1,"S.No");
                objExcel.SetCellText(1,2,"Product");
                objExcel.SetCellText(1,3,"Unit Name");
                objExcel.SetCellText(1,4,"Quantity");
                objExcel.SetCellText(1,5,"Physical Stock");
                objExcel.SetCellText(1,6,"Focus Quantity");
                objExcel.SetCellText(1,7,"Difference");
                // The column 8 header is the inventory tag name taken from preferences, and each
                // row fills that column with the tag master name for InvTagId.
                objExcel.SetCellText(1,8,GlobalPref.Pref.InvTagName);
                objExcel.SetCellText(1,9,"Average Cost");
                objExcel.SetCellText(1,10,"Total Cost");
                objExcel.SetCellText(1,11,"Selling Rate");
                objExcel.SetCellText(1,12,"Total Sales Value");

                // Expiry Date is always in column 15. In Batch mode column 14 is left empty, so
                // the expiry column sits in the same place as in BatchOrBin mode, where column 14
                // holds the bin.
                if (BBT == BatchBinType.Batch)
                {
                    objExcel.SetCellText(1,13,"Batch");
                    objExcel.SetCellText(1,15,"Expiry Date");
                }
                else if (BBT == BatchBinType.Bin)
                {
                    objExcel.SetCellText(1,13,"Bin");
                }
                else if (BBT == BatchBinType.BatchOrBin)
                {
                    objExcel.SetCellText(1,13,"Batch");
                    objExcel.SetCellText(1,14,"Bin");
                    objExcel.SetCellText(1,15,"Expiry Date");
                }
                int i = 2;
                // The decimal count comes from the AmountRounding company preference and is used
                // in two ways. Quantities go through Math.Round, so with iVal 2 a value of 10.456
                // becomes "10.46". Money columns use the "N" format, so 1234.567 becomes
                // "1,234.57" with culture group separators.
                int iVal = Convert.ToInt32(Preference.GetValue((CompanyPreferences)System.Windows.Application.Current.Properties["Preference"], global::Focus.TranSettings.DataStructs.PreferenceCategories.AmountRounding, 0));

                foreach (StockReconciliationDetails oStockRecDet in arrStockRecDet)
                {
                    objExcel.SetCellText(i,1,Convert.ToString(oStockRecDet.SNo));
                    string strProduct;
                    // In import mode the product column follows the existing-field combo: value 0
                    // writes ProductCode and any other value writes ProductName.
                    if (rdImport.IsChecked == true)
                    {
                        if (Convert.ToInt32(cmbExistingField.SelectedValue) == 0)
                        {
                            objExcel.SetCellText(i,2,oStockRecDet.ProductCode);
                        }
                        else
                        {
                            objExcel.SetCellText(i,2,oStockRecDet.ProductName);
                        }
                    }
                    else
                    {
                        // Outside import mode the product name is used when the code is empty, the
                        // code is used when only the name is empty, and the name is used
                        // otherwise.
                        if ((oStockRecDet.ProductCode == null || oStockRecDet.ProductCode == "") && (oStockRecDet.ProductName != null || oStockRecDet.ProductName != ""))
                        {
                            objExcel.SetCellText(i,2,oStockRecDet.ProductName);
                        }
                        else if ((oStockRecDet.ProductName == null || oStockRecDet.ProductName == "") && (oStockRecDet.ProductCode != null || oStockRecDet.ProductCode != ""))
                        {
                            objExcel.SetCellText(i,2,oStockRecDet.ProductCode);
                        }
                        else
                        {
                            objExcel.SetCellText(i,2,oStockRecDet.ProductName);
                        }
                    }
                    // A Unit of 0 means the row carries its own UnitName. Otherwise the name is
                    // looked up as master type 11 with the unit id.
                    string strUnit = oStockRecDet.Unit == 0 ? oStockRecDet.UnitName : GetMasterNameById(11, oStockRecDet.Unit);
                    objExcel.SetCellText(i,3,strUnit);
                    objExcel.SetCellText(i,4,Convert.ToString(Math.Round(oStockRecDet.fQuantity,iVal)));
                    objExcel.SetCellText(i,5,Convert.ToString(Math.Round(oStockRecDet.PhysicalStock,iVal)));
                    objExcel.SetCellText(i,6,Convert.ToString(Math.Round(oStockRecDet.FocusQuantity,iVal)));
                    objExcel.SetCellText(i,7,Convert.ToString(Math.Round(oStockRecDet.Difference,iVal)));

                    // One option control is built per lookup, so each row makes up to two
                    // GetMasterNameById calls: one for the unit and one for the tag.
                    string strTag = GetMasterNameById(GlobalPref.Pref.InvTag, oStockRecDet.InvTagId);
                    objExcel.SetCellText(i,8,strTag);
                    strProduct=oStockRecDet.AverageCost.ToString("N" + iVal);
                    objExcel.SetCellText(i,9,strProduct);
                    strProduct=oStockRecDet.TotalCost.ToString("N" + iVal);
                    objExcel.SetCellText(i,10,strProduct);
                    strProduct=oStockRecDet.Rate.ToString("N" + iVal);
                    objExcel.SetCellText(i,11,strProduct);
                    strProduct=oStockRecDet.TotalSalesValue.ToString("N" + iVal);
                    objExcel.SetCellText(i,12,strProduct);

                    // The integer ExpiryDate is turned into a DateTime by Date.IntToDate and
                    // written as day/month/year. It is computed for every row but written only in
                    // the Batch and BatchOrBin branches.
                    Date brdExpiryDate = new Date();
                    DateTime dtExpiryDate = brdExpiryDate.IntToDate(oStockRecDet.ExpiryDate);
                    if (BBT == BatchBinType.Batch)
                    {
                        string strBatch = oStockRecDet.BatchNo;
                        objExcel.SetCellText(i,13,strBatch);
                        objExcel.SetCellText(i,15,dtExpiryDate.Date.ToString("dd/MM/yyyy"));
                    }
                    else if (BBT == BatchBinType.Bin)
                    {
                        string strBin = oStockRecDet.Bin;
                        objExcel.SetCellText(i,13,strBin);
                    }
                    else if (BBT == BatchBinType.BatchOrBin)
                    {
                        string strBatch = oStockRecDet.BatchNo;
                        objExcel.SetCellText(i,13,strBatch);
                        string strBin = oStockRecDet.Bin;
                        objExcel.SetCellText(i,14,strBin);

                        lblExpiryDateMapping.Visibility = chkByBatch.IsChecked == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        cmbChosenFieldForExpiryDate.Visibility = chkByBatch.IsChecked == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                        objExcel.SetCellText(i,15,dtExpiryDate.Date.ToString("dd/MM/yyyy"));
                    }
                    i++;
                }
                objExcel.Save(strExcelFilePath);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Get Master Name by Id
        /// </summary>
        /// <param name="iMasterTypeId">Id of MasterTypeId</param>
        /// <param name="iMasterId">Id of MasterId</param>
        /// <returns>MasterName</returns>
        private string GetMasterNameById(Int32 iMasterTypeId, Int32 iMasterId)
        {
            // The name is read from a dropdown option control set to the given master type,
            // showing sName and keyed on iMasterId. The method returns whatever Text the control
            // holds once SelectedID is set.
            FOptionControl objFOption = new FOptionControl();
            objFOption.OptionType = OptionControlType.DropDown;
            objFOption.MasterTypeId = iMasterTypeId;
            objFOption.DisplayColumn = "sName";
            objFOption.PrimaryColumn = "iMasterId";
            objFOption.SelectedID = iMasterId;

            return objFOption.Text;
        }

        /// <summary>
        /// Post Physical Stock
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPostPhysicalStock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // By default only selected rows with nonzero physical stock are posted. Import and
                // voucher modes replace this with their full lists, filtered only on nonzero
                // physical stock.
                StockReconciliationDetails[] arrStockRecDet = m_lstSelectedStockRecDet.Where(p => p.PhysicalStock != 0 && p.Select == true).ToArray();
                if (rdImport.IsChecked == true || rdFocusVoucher.IsChecked == true)
                {
                    if (rdImport.IsChecked == true)
                    {
                        arrStockRecDet = m_lstStockRecDet.Where(p => p.PhysicalStock != 0).ToArray();
                    }
                    else if (rdFocusVoucher.IsChecked == true)
                    {
                        arrStockRecDet = m_lstStockRecDet_FocusVchr.Where(p => p.PhysicalStock != 0).ToArray();
                    }
                  
                    // Each pass drops one serial number that the user removed from convert-all.
                    // For example, removed SNos [3, 5] leave rows 1, 2, 4 and 6 out of 1 to 6.
                    if (m_lstRemovedFromConvertAll.Count() > 0)
                    {
                        for (int i = 0; i < m_lstRemovedFromConvertAll.Count(); i++)
                        {
                            arrStockRecDet = arrStockRecDet.Where(p => p.SNo != m_lstRemovedFromConvertAll[i]).ToArray();
                        }
                    }
               
                    // For rows that also appear in the selected list (matched by SNo), ProductId,
                    // Unit and ExpiryDate are copied from the selected row. This changes the
                    // objects in place, so the selection's values overwrite the imported or
                    // voucher values. ForEach runs at once, so the loop index captured in the
                    // lambda is the current one.
                    for (int i = 0; i < m_lstSelectedStockRecDet.Count(); i++)
                    {
                        arrStockRecDet.Where(p => p.SNo == m_lstSelectedStockRecDet[i].SNo).ToList().ForEach(p =>
                        {
                            p.ProductId = m_lstSelectedStockRecDet[i].ProductId;
                            p.Unit = m_lstSelectedStockRecDet[i].Unit;
                            p.ExpiryDate = m_lstSelectedStockRecDet[i].ExpiryDate;
                        });
                    }
                }
            


                // An empty set after filtering stops here, before the voucher check.
                if (arrStockRecDet.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSZeroPhysicalStock").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // A SelectedID of -1 means no voucher is chosen. The voucher expander is opened so
                // the user can see where to pick one, and it is collapsed again once a voucher is
                // set.
                if (optPhyStock_Voucher.SelectedID == -1)
                {
                    expVoucherSelection.IsExpanded = true;
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelVoucherPhyStck_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else
                {
                    expVoucherSelection.IsExpanded = false;
                }
                StockPostDetails objStockPostDetails = new StockPostDetails();
                objStockPostDetails.IsPhysicalStockPosting = true;
                objStockPostDetails.isFocusVoucher = rdFocusVoucher.IsChecked == true ? true : false;
                objStockPostDetails.iBatchBinType = GetBatchOrBin();
                objStockPostDetails.VoucherId = optPhyStock_Voucher.SelectedID;
                objStockPostDetails.UserId = GlobalPref.UserId;
                objStockPostDetails.StockReconcileType = objReconcileType;
                // The FA tag is sent only when its control is visible, and an unselected -1 is
                // sent as 0.
                if (foptFATag.Visibility == System.Windows.Visibility.Visible)
                {
                    objStockPostDetails.FATagId = Convert.ToInt32(foptFATag.SelectedID) == -1 ? 0 : Convert.ToInt32(foptFATag.SelectedID);
                }
                else
                {
                    objStockPostDetails.FATagId = 0;
                }
                objStockPostDetails.LanguageId = GlobalPref.LanguageId;
                objStockPostDetails.PostingDate = dtpPhyStockPostingDt.Date;
                // For post-all the filter and the removed serial numbers are sent as well. With
                // show-zero, the product-only filter string goes in DateFilter and the remaining
                // conditions go in FilterQuery.
                if (chkPostAll.IsChecked == true)
                {
                    objStockPostDetails.IsPostAll = Convert.ToBoolean(chkPostAll.IsChecked);
                    objStockPostDetails.RemovedListFromConvertAll = m_lstRemovedFromConvertAll;
                    objStockPostDetails.ShowZeroStock = chkShowZero.IsChecked.Value;
                    string strFilter = string.Empty;
                    string strIProduct = string.Empty;
                    if (chkShowZero.IsChecked == false)
                    {
                        objStockPostDetails.FilterQuery = objFilterAdv.FilterString;
                    }
                    else
                    {

                        strFilter = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId != 1).ToArray());
                        strFilter = strFilter.Replace("iProduct", "mCore_Product.iMasterId");

                        strIProduct = FConvert.GetFilterString(objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 1).ToArray());
                        objStockPostDetails.FilterQuery = strFilter;
                        objStockPostDetails.DateFilter = strIProduct;
                    }
                }
                Output objOutput = Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.CoreTransactions, CoreTransactionsMethods.PostPhysicalStock,
                    arrStockRecDet, objStockPostDetails);
                // ReturnData is cast straight to int, so any other type raises an exception that
                // the catch block shows as an error.
                int iVchid = (int)objOutput.ReturnData; 
                // Success needs both a ReturnData of 1 and an empty message. The grid then keeps
                // only the unselected rows, and ResetPublicVariables clears the shared state.
                if (iVchid == 1 && objOutput.Message.ToString().Trim() == "")
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockSuc_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    grdStockReconciliation.DataSource = grdStockReconciliation.DataSource.OfType<StockReconciliationDetails>().Where(p => p.Select == false).ToArray(); ;
                    ResetPublicVariables();
                }
                else if (iVchid == -1 || objOutput.Message.ToString().Trim() != "")
                {
                    if(objOutput.Message.ToString().Trim() != "")
                          FMessageBox.Show(objOutput.Message.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPhyStockFail_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}

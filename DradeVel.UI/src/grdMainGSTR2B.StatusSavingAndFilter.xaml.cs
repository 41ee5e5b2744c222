/*
 * Lets the user put an action on the checked rows of the report grids and save it as a GSTR-2B
 * filing date, and runs the filter popup and the GSTIN box. UpdateStatusInGrid writes the chosen
 * action into the action cell of each checked row. The save button picks the grid of the active
 * tab and calls SaveGSTStatus. SaveGSTStatus uses GetGridDataForFilingDateUpdation to collect the
 * checked rows, which also clears the checks, then groups the rows by voucher type, looks up
 * header ids and sends each group to UpdateGSTR2BFilingDate. All the WPF grid helpers find the
 * checkbox column by display index 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2B : Grid
    {
        /// <summary>
        /// Copies the combo box text into the TextBlock at display index actionColIndex, for
        /// checked rows only. This changes the cell's displayed text, which
        /// GetGridDataForFilingDateUpdation reads back later as the row's action.
        /// </summary>
        void UpdateStatusInGrid(System.Windows.Controls.DataGrid dgv, System.Windows.Controls.ComboBox cmb,int actionColIndex)
        {
            try
            {
                string selVal = cmb.Text;
                var _rowSelected = false;

                // An empty grid skips all the work with no message.
                if (dgv.Items != null && dgv.Items.Count > 0)
                {
                    _rowSelected = true;
                }
                if (_rowSelected)
                {
                    var DGCnt = GetWPFDataGridCheckBoxCheckedCount(dgv);
                    // With no rows checked and no action chosen there is nothing to do, so it
                    // returns without a prompt.
                    if (DGCnt == 0 && selVal == "") return;
                    if (DGCnt == 0)
                    {
                        FMessageBox.Show("Check atleast one checkbox in Grid.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                    // An empty selection clears the status, so it asks for confirmation first, as
                    // does "Undo Accept". Answering No leaves every cell as it was.
                    if ((selVal == "Undo Accept") || (string.IsNullOrEmpty(selVal)))
                    {
                        MessageBoxResult result;
                        if (selVal == "Undo Accept")
                            result = FMessageBox.Show("Do you want to re-set the Accept status?", "BeldaVik", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        else 
                            result = FMessageBox.Show("Do you want to re-set the status?", "BeldaVik", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.No) 
                            return;
                    }

                    // Rows whose checkbox cell has no content available are skipped here, as they
                    // are in the count, so only those rows are ever updated.
                    var cb = dgv.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
                    foreach (var item in dgv.Items)
                    {
                        var cbSingleRow = cb.GetCellContent(item) as System.Windows.Controls.CheckBox;
                        if (cbSingleRow == null) continue;
                        if ((bool)cbSingleRow.IsChecked)
                        {
                            // The column at display index actionColIndex holds the action. Its
                            // TextBlock is edited directly, and the bound item's DGAction is not
                            // changed.
                            var txtStatus = dgv.Columns.OfType<DataGridTextColumn>().FirstOrDefault(c => c.DisplayIndex == actionColIndex);
                            var txtActionCol = txtStatus.GetCellContent(item) as System.Windows.Controls.TextBlock;
                            if (txtActionCol == null) continue;
                            txtActionCol.Text = selVal;
                        }
                    }
    
                }

            }
            catch (Exception ec)
            {
                FMessageBox.Show(ec.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] UpdateStatusInGrid : " + ec.Message);
            }
        }
        #region btnSaveFlag_Click

        /// <summary>
        /// Scans the named column from row 0 and returns false at the first non-empty cell. A grid
        /// with zero rows counts as empty.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FGrid FGridView)
        {
            string sControlText=string.Empty;
            for (int em = 0; em < FGridView.GridRows; em++)
            {
                string sDebitCell = Convert.ToString(FGridView.GetText(em, dataPropertyName));
                if (!string.IsNullOrEmpty(sDebitCell)) return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the FGrid rows where the named cell converts to true. This works on the FGrid
        /// control, unlike the WPF version below.
        /// </summary>
        private int GetDataGridCheckBoxCheckedCount(string dataPropertyName, FGrid FGridView)
        {
            int checkedCount = 0;
            for (int em = 0; em < FGridView.GridRows; em++) {
                bool isChecked = Convert.ToBoolean(FGridView.GetText(em, dataPropertyName));
                if (isChecked == true)
                {
                    checkedCount++;
                }
            }
            return checkedCount;
        }
        /// <summary>
        /// Counts checked checkboxes in the display-index-0 column of a WPF DataGrid.
        /// UpdateStatusInGrid uses the count to choose between returning quietly, warning the user
        /// or going on.
        /// </summary>
        int GetWPFDataGridCheckBoxCheckedCount(System.Windows.Controls.DataGrid DGridView)
        {
            int checkedCount = 0;
            var cb = DGridView.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
            foreach (var item in DGridView.Items)
            {
                var cbSingleRow = cb.GetCellContent(item) as System.Windows.Controls.CheckBox;
                if (cbSingleRow == null) continue;
                if (cbSingleRow.IsChecked == true)
                {
                    checkedCount++;
                }
            }
            return checkedCount;
        }

        /// <summary>
        /// Chooses the grid by the Name of the selected tab item. A tab whose name is not listed
        /// saves nothing and shows no message.
        /// </summary>
        private void btnSaveFalg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (((FrameworkElement)tcDetailsReportGrids.SelectedItem).Name)
                {
                    case "tabitemMatchedData":
                        SaveGSTStatus(dgMatchedData); break;
                    case "tabitemPartialmatchedData":
                        SaveGSTStatus(dgPartialMatchedData); break;
                    case "tabitemProbablematchedData":
                        SaveGSTStatus(dgProbablematchedData); break;
                    case "tabitemAvblInACData":
                        SaveGSTStatus(dgAvblInACData); break;
                    case "tabitemOthersData":
                        SaveGSTStatus(dgOthersData); break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] RBTabGSTR2A_OnClick : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true whenever a row list could be built, even an empty one. It returns false
        /// only when collecting the rows failed or an exception was caught.
        /// </summary>
        bool SaveGSTStatus(System.Windows.Controls.DataGrid DGV)
        {
            try
            {
                BLReturnsFiling objBLReturnsFiling = new BLReturnsFiling();
                // 19 is passed as the display index of the action column to read.
                List<IDNameTag> lsData = GetGridDataForFilingDateUpdation(DGV, 19);
                bool bSaved = false;
                if (lsData != null)
                {
                    if (lsData.Count > 0)
                    {
                        // Groups rows by voucher type. For example, rows (5,"A"), (5,"B") and
                        // (7,"C") give the groups 5 and 7, and the invoice string for group 5 is
                        // 'A','B'.
                        List<int> lstTemp =lsData.Select(x => x.Id).Distinct().ToList();
                        for(int i=0;i<lstTemp.Count;i++)
                        { 
                            List<IDNameTag> lstdata = lsData.Where(x => x.Id == lstTemp[i]).ToList();
                            // Single quotes in invoice numbers are doubled so each number stays
                            // one quoted literal, and null names become empty strings.
                            string sinvno = string.Join("','", lstdata.Select(x => (x.Name ?? "").Replace("'", "''")));
                            // A group with a single row that has no invoice number joins to an
                            // empty string and is skipped.
                            if (!string.IsNullOrWhiteSpace(sinvno))
                            {
                                sinvno = "'" + sinvno + "'";
                                // The lookup gets the company, the voucher type and the quoted
                                // invoice list. Its results are matched back to the rows by Id and
                                // Name.
                                List< IDNameTag> lstExtraIds= objBLGen.GetVoucherHeaderIds(iCompId, lstTemp[i], sinvno, ref sError);
          
                                if (lstExtraIds.Count() > 0)
                                {
                                    // Changes the rows in place. Id becomes the Tag of the
                                    // matching lookup entry, or 0 if no entry matches. Name
                                    // becomes the row's Tag, which is the return period, or empty
                                    // for a reset or undo.
                                    lstdata.ForEach(item => {
                                        if (lstExtraIds.Where(x => x.Id == item.Id && x.Name == item.Name).Count() > 0)
                                        {
                                            item.Id = Convert.ToInt32(lstExtraIds.Where(x => x.Id == item.Id && x.Name == item.Name).ToList()[0].Tag);
                                        }
                                        else { item.Id = 0; }
                                        item.Name = item.Tag;
                                    });
                                   
                                    string sUpdatedCount = string.Empty;
                                    // The table name is built from the voucher type and the year
                                    // id. For example, type 5 in year 3 gives tCore_HeaderData5_3.
                                    string sTableName = "tCore_HeaderData" + lstTemp[i].ToString() + "_" + GetiYearID.iYearID.ToString();
                                    objBLReturnsFiling.UpdateGSTR2BFilingDate(iCompId, sTableName, lstdata, ref sUpdatedCount);
                                    // Set once the update call returns. sUpdatedCount is not
                                    // checked.
                                    bSaved = true;
                                }
                            }
                        }
                    }
                }
                // This message is shown only when at least one update call was made.
                if (bSaved)
                    FMessageBox.Show("Data saved successfully.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                return lsData != null;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] SaveGSTStatus : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the Select cell to 1 or 0 only on rows with an invoice number, so blank rows stay
        /// as they are.
        /// </summary>
        void ResetGridCheckboxes(FGrid fgv, bool bChecked)
        {
            try
            {
                for (int em = 0; em < fgv.GridRows; em++)
                {
                    string sControlText = Convert.ToString(fgv.GetText(em, "InvNo"));
                    if (sControlText != "")
                    {
                        if (bChecked)
                            fgv.SetCellText(em, "Select", 1);
                        else
                            fgv.SetCellText(em, "Select", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] ResetGridCheckboxes : " + ex.Message);
            }
        }
  
        #endregion

        /// <summary>
        /// Clears all seven action combo boxes. It returns false only if setting one of them
        /// throws.
        /// </summary>
        private bool ResetControls()
        {
            try
            {
                  cmbMatchedActions.SelectedIndex = -1;
                  cmbPartialmatchedActions.SelectedIndex = -1;
                  cmbProbablematchedActions.SelectedIndex = -1;
                  cmbMismatchedActions.SelectedIndex = -1;
                  cmbNotAvblInACActions.SelectedIndex = -1;
                  cmbAvblInACActions.SelectedIndex = -1;
                  cmbOthersActions.SelectedIndex = -1;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one IDNameTag per qualifying checked row, holding the voucher type, the invoice
        /// number and the return period to store. It returns null after showing the error if an
        /// exception occurs.
        /// </summary>
        private List<IDNameTag> GetGridDataForFilingDateUpdation(System.Windows.Controls.DataGrid dgv, int actionColIndex)
        {
            var lsData = new List<IDNameTag>();
            try
            {
                var cb = dgv.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
                foreach (var item in dgv.Items)
                {
                    var cbSingleRow = cb.GetCellContent(item) as System.Windows.Controls.CheckBox;
                    if (cbSingleRow == null) continue;
                    if ((bool)cbSingleRow.IsChecked)
                    {
                        // The action text comes from two places: the bound item's DGAction and the
                        // cell text that UpdateStatusInGrid may have edited.
                        var txtStatus = dgv.Columns.OfType<DataGridTextColumn>().FirstOrDefault(c => c.DisplayIndex == actionColIndex);
                        var txtActionCol = txtStatus.GetCellContent(item) as System.Windows.Controls.TextBlock;
                        if (txtActionCol == null) continue;
                        var srcItemSingleRow = item as GSTR2Report;
                        // When both action sources are blank, the row is sent with an empty Tag,
                        // which clears its stored period.
                        if (string.IsNullOrWhiteSpace(srcItemSingleRow.DGAction) && string.IsNullOrWhiteSpace(txtActionCol.Text))
                        {
                            lsData.Add( new IDNameTag() { Id = srcItemSingleRow.VType, Name = srcItemSingleRow.InvNo, Tag = "" });
                        }
                        else
                        {
                            // Any other checked row is included only if it has a return period.
                            // Rows without one are dropped with no message.
                            if (!string.IsNullOrWhiteSpace(srcItemSingleRow.ReturnPeriod))
                            {
                                // "Undo Accept" from either source sends an empty Tag. Any other
                                // action stores the row's ReturnPeriod.
                                lsData.Add(new IDNameTag() { Id = srcItemSingleRow.VType, Name = srcItemSingleRow.InvNo,Tag = (srcItemSingleRow.DGAction == "Undo Accept" || txtActionCol.Text== "Undo Accept") ? "" : srcItemSingleRow.ReturnPeriod });
                            }
                        }
                    }
                }
                // Clears the selection and the checkboxes after reading. A second save without
                // checking rows again finds no rows, so nothing is saved and no message appears.
                dgv.UnselectAllCells();
                ClearGridCheckbox(dgv);

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }
            return lsData;
        }

        /// <summary>
        /// Checks every action combo box on each change, so the result does not depend on which
        /// combo raised the event. b records whether any combo chose its notify option.
        /// </summary>
        private void cmbActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var b = false;
            // Index 3 on the partial, probable and available-in-accounts combos, and index 1 on
            // the mismatched and not-available combos, enable Notify. The first three also hide
            // that tab's action and save buttons.
            if (cmbPartialmatchedActions.SelectedIndex == 3)
            {
                b = true;
                this.RBTabDetailsReport.EnableButton("btnNotify");
                this.btnPartialMatchedAction.Visibility = Visibility.Collapsed;
                this.btnPartialMatchedActionSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnPartialMatchedAction.Visibility = Visibility.Visible;
                this.btnPartialMatchedActionSave.Visibility = Visibility.Visible;
            }
            if (cmbProbablematchedActions.SelectedIndex == 3)
            {
                b = true;
                this.RBTabDetailsReport.EnableButton("btnNotify");
                this.btnProbablematchedAction.Visibility = Visibility.Collapsed;
                this.btnProbablematchedActionSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnProbablematchedAction.Visibility = Visibility.Visible;
                this.btnProbablematchedActionSave.Visibility = Visibility.Visible;
            }
            if (cmbMismatchedActions.SelectedIndex == 1)
            {
                b = true;
                this.RBTabDetailsReport.EnableButton("btnNotify");
            }
            if (cmbNotAvblInACActions.SelectedIndex == 1)
            {
                b = true;
                this.RBTabDetailsReport.EnableButton("btnNotify");
            }
            if (cmbAvblInACActions.SelectedIndex == 3)
            {
                b = true;
                this.RBTabDetailsReport.EnableButton("btnNotify");
                this.btnAvblInACAction.Visibility = Visibility.Collapsed;
                this.btnAvblInACActionSave.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnAvblInACAction.Visibility = Visibility.Visible;
                this.btnAvblInACActionSave.Visibility = Visibility.Visible;
            }
            // Notify is disabled only when none of the five combos is on its notify index.
            if (!b) this.RBTabDetailsReport.DisableButton("btnNotify");
        }

        /// <summary>
        /// Loads the GSTR2 voucher types sorted by name. A null result shows sError. An empty list
        /// leaves the combo box unbound.
        /// </summary>
        void BindVoucherTypes()
        {
            try
            {
                List<IdNamePair>lstVType = objBLPref.GetGSTRVTypes(iCompId, "GSTR2", ref sError);
                if (lstVType != null)
                {
                    lstVType = lstVType.OrderBy(x => x.Name).ToList();
                    if (lstVType.Count() > 0)
                    {
                        cmbVoucherTypes.ItemsSource = lstVType;
                        cmbVoucherTypes.DisplayMemberPath = "Name";
                        // The selected value comes from each pair's ID property. The selection
                        // starts cleared so no type is pre-chosen.
                        cmbVoucherTypes.SelectedValuePath = "ID";
                        cmbVoucherTypes.SelectedIndex = -1;
                    }
                }
                else 
                  FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            catch (Exception ec)
            {
                FMessageBox.Show(ec.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindVoucherTypes : " + ec.Message);

            }
        }

        /// <summary>
        /// Closes the popup and enables the three buttons again, keeping the voucher type and
        /// customer chosen in the filter.
        /// </summary>
        private void btnFilterOk_Click(object sender, RoutedEventArgs e)
        {

            FilterPopup.IsOpen = false;
            this.btnSettings.IsEnabled = true;
            this.btnOk.IsEnabled = true;
            this.btnClose.IsEnabled = true;
        }

        /// <summary>
        /// Same as OK, but it also clears the voucher type and sets the customer to 0, so the
        /// filter selection is dropped.
        /// </summary>
        private void btnFilterClose_Click(object sender, RoutedEventArgs e)
        {

            FilterPopup.IsOpen = false;
            this.btnSettings.IsEnabled = true;
            this.btnOk.IsEnabled = true;
            this.btnClose.IsEnabled = true;
            cmbVoucherTypes.SelectedIndex = -1;
            foptCustomer.SelectedID = 0;

        }

        private void txtGSTIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Sets upper-case casing on each text change. Characters typed after that are shown in
            // upper case.
            txtGSTIN.CharacterCasing = CharacterCasing.Upper;
        }

        /// <summary>
        /// Validates only non-blank text when focus leaves the box. An invalid GSTIN shows a
        /// message, but the text is kept and focus still moves.
        /// </summary>
        private void txtGSTIN_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtGSTIN.Text))
            {
                if (!new BussinessEntities().IsValidGSTIN(txtGSTIN.Text))
                {
                    FMessageBox.Show("Invalid GSTIN.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }
    }
}

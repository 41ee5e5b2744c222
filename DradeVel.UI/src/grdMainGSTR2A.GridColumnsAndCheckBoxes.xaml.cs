/*
 * Builds the column layouts of the GSTR2A report grids and manages row selection and status on
 * them. CreateColumnsforDataGridViews clears the summary text boxes and rebuilds all ten report
 * grids through CreateReportColumnsforFGrid, which picks columns by comparing the grid reference
 * against the named grid fields. On fgMatchedData and fgMismatchedData, while returns are online,
 * a select-all check box is added; its handlers use the active tab's Name to choose the grid whose
 * "Select" cells to set. UpdateStatusInGrid writes the combo text into the "Status" cell of
 * checked rows, and GetCheckedVnoVTypeBType later collects the rows by that Status. Methods with a
 * try block show the exception message in a message box and append it to a log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.Common.DataStructs;
using System.Windows.Controls.DataVisualization.Charting;
using Microsoft.Win32;
using Focus.TranSettings.DataStructs;
using System.Windows.Controls.DataVisualization;
using System.Web;
using Focus.GSTN.API;
using Newtonsoft.Json.Linq;
using Focus.Conn;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Resets the screen's report area: empties the seven summary text boxes, rebinds the
        /// metrics grid with a new empty list, rebuilds every report grid's columns, then trims tab
        /// headers back to their bare titles.
        /// </summary>
        private void CreateColumnsforDataGridViews()
        {
            try
            {
                txtInvAccts.Clear();
                txtInvGSTR2A.Clear();
                txtVendGSTR2A.Clear();
                txtMismatchedInvoices.Clear();
                txtMismatchedVendors.Clear();
                txtInvRevCharge.Clear();
                txtInvITCRev.Clear();

                BindFgridPurchaseMetrics(new List<GSTMetrics>());

                // bReturnsOnline is read inside each call, so it must already hold its current
                // value here; otherwise the Status and filing columns and the select-all box come
                // out wrong for the two matched grids.
                CreateReportColumnsforFGrid(fgMatchedData);
                CreateReportColumnsforFGrid(fgMismatchedData);
                CreateReportColumnsforFGrid(fgDNAAccounts);
                CreateReportColumnsforFGrid(fgDAAccounts);
                CreateReportColumnsforFGrid(fgImports);
                CreateReportColumnsforFGrid(fgReverseCharge);
                CreateReportColumnsforFGrid(fgNilRatedData);
                CreateReportColumnsforFGrid(fgAdvPaymentsRCMsupplies);
                CreateReportColumnsforFGrid(fgAdvadjustedRCMSupplies);
                CreateReportColumnsforFGrid(fgITCReversal);

                // Strips everything from the first '(' onward, so a header such as "Imports (12)"
                // becomes "Imports " with the trailing space kept, because Substring stops just
                // before the bracket at index 8.
                for (int i = 0; i < tcTotalGrids.Items.Count; i++)
                {
                    string strTabName = Convert.ToString(((TabItem)tcTotalGrids.Items[i]).Header);
                    if (strTabName.Contains("("))
                    {
                        strTabName = strTabName.Substring(0, strTabName.IndexOf('('));
                        ((TabItem)tcTotalGrids.Items[i]).Header = strTabName;
                    }

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] CreateColumnsforDataGridViews : " + ex.Message);
            }
        }

        /// <summary>
        /// Clears and re-adds columns in a fixed order, then resets the grid to zero rows and binds
        /// it. Every grid gets the voucher, GSTIN, vendor, business type, value and hidden key
        /// columns; which tax, bill and filing columns appear depends on which grid field
        /// fgTotalData is.
        /// </summary>
        private void CreateReportColumnsforFGrid(FGrid fgTotalData)
        {
            try
            {
                fgTotalData.Columns.Clear();
                if (fgTotalData.GridRows > 0) fgTotalData.Columns.Clear();


                GridColumnDetails columnDetails = null;

                //Checkbox
                if (fgTotalData == fgMatchedData || fgTotalData == fgMismatchedData)
                {
                    // Frozen, editable check-box column bound to "Select"; it exists only on the
                    // matched and mismatched grids, and it is the cell that the select-all, reset,
                    // count and update methods below read and write.
                    GridColumnDetails SelectcolDetails = new GridColumnDetails();
                    SelectcolDetails.Frozen = true;
                    SelectcolDetails.DataPropertyname = "Select";
                    SelectcolDetails.HeaderText = "";
                    SelectcolDetails.Name = "Select";
                    SelectcolDetails.ColumnType = GridColumnType.CheckBox;
                    SelectcolDetails.DataType = ColumnDataType.Boolean;
                    SelectcolDetails.ColumnAlignment = ColumnAlignment.Center;
                    SelectcolDetails.Hidden = false;
                    SelectcolDetails.ReadOnly = false;
                    SelectcolDetails.Width = 35;
                    fgTotalData.AddColumnToGrid(SelectcolDetails);
                }

                columnDetails = new GridColumnDetails { HeaderText = "Voucher Type", DataPropertyname = "VName", Name = "VName", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(columnDetails);

                // The header text differs only for fgDNAAccounts ("Bill No"/"Bill Date" instead of
                // "Voucher No"/"Voucher Date"); the column keys stay InvNo and InvDate, so code
                // reading cells by key is unaffected.
                string invoiceHeaderText = string.Empty;

                if (fgTotalData == fgDNAAccounts)
                    invoiceHeaderText = "Bill No";
                else
                    invoiceHeaderText = "Voucher No";

                columnDetails = new GridColumnDetails { HeaderText = invoiceHeaderText, DataPropertyname = "InvNo", Name = "InvNo", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(columnDetails);

                if (fgTotalData == fgDNAAccounts)
                    invoiceHeaderText = "Bill Date";
                else
                    invoiceHeaderText = "Voucher Date";

                columnDetails = new GridColumnDetails { HeaderText = invoiceHeaderText, DataPropertyname = "InvDate", Name = "InvDate", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.DateTime, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "GSTIN", DataPropertyname = "GSTIN", Name = "GSTIN", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "Vendor", DataPropertyname = "CustomerVendor", Name = "CustomerVendor", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                // Hidden, so the vendor key travels with each row without being shown.
                columnDetails = new GridColumnDetails { HeaderText = "Vendor Id", DataPropertyname = "VendorId", Name = "VendorId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 20, ReadOnly = true, Hidden=true };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "Business Type", DataPropertyname = "BusinessType", Name = "BusinessType", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "HSNSAC", DataPropertyname = "HSNSAC", Name = "HSNSAC", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true, Hidden=true };
                fgTotalData.AddColumnToGrid(columnDetails);

                // The hidden FilingStatus column is added only to the matched, mismatched and
                // fgDNAAccounts grids.
                if ((fgTotalData == fgMatchedData || fgTotalData == fgMismatchedData) || fgTotalData == fgDNAAccounts)
                {
                    columnDetails = new GridColumnDetails { HeaderText = "Filing Status(CP)", DataPropertyname = "FilingStatus", Name = "FilingStatus", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 100, ReadOnly = true, Hidden = true };
                    fgTotalData.AddColumnToGrid(columnDetails);
                }

                columnDetails = new GridColumnDetails { HeaderText = "Inv Value", DataPropertyname = "InvValue", Name = "InvValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "Taxable Value", DataPropertyname = "TaxableValue", Name = "TaxableValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                // Tax columns by grid: fgNilRatedData gets none, fgImports gets IGST and Cess
                // only, and every other grid gets CGST, SGST, IGST and Cess.
                if (fgTotalData != fgNilRatedData)
                {
                    if (fgTotalData != fgImports)
                    {
                        columnDetails = new GridColumnDetails { HeaderText = "CGST", DataPropertyname = "CGST", Name = "CGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                        fgTotalData.AddColumnToGrid(columnDetails);

                        columnDetails = new GridColumnDetails { HeaderText = "SGST", DataPropertyname = "SGST", Name = "SGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                        fgTotalData.AddColumnToGrid(columnDetails);
                    }

                    columnDetails = new GridColumnDetails { HeaderText = "IGST", DataPropertyname = "IGST", Name = "IGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "Cess", DataPropertyname = "Cess", Name = "Cess", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                    fgTotalData.AddColumnToGrid(columnDetails);
                }

                // Nil-rated rows carry an "Others-type" text column in place of the tax amounts.
                if (fgTotalData == fgNilRatedData)
                {
                    columnDetails = new GridColumnDetails { HeaderText = "Others-type", DataPropertyname = "Otherstype", Name = "Otherstype", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                    fgTotalData.AddColumnToGrid(columnDetails);
                }

                // BillNo and BillDate stay hidden on fgDNAAccounts, fgAdvPaymentsRCMsupplies,
                // fgAdvadjustedRCMSupplies and fgITCReversal, and are shown on the other six
                // grids; on fgDNAAccounts the InvNo column already carries the "Bill No" header.
                bool hidden = true;

                if (fgTotalData != fgDNAAccounts && fgTotalData != fgAdvPaymentsRCMsupplies && fgTotalData != fgAdvadjustedRCMSupplies && fgTotalData != fgITCReversal)
                {
                    hidden = false;
                }

                columnDetails = new GridColumnDetails { HeaderText = "Bill No", DataPropertyname = "BillNo", Name = "BillNo", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Integer, Width = 150, ReadOnly = true, Hidden = hidden };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "Bill Date", DataPropertyname = "BillDate", Name = "BillDate", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Integer, Width = 100, ReadOnly = true, Hidden = hidden };
                fgTotalData.AddColumnToGrid(columnDetails);

                // Hidden voucher type key; GetCheckedVnoVTypeBType reads it with Convert.ToInt32.
                columnDetails = new GridColumnDetails { HeaderText = "Voucher Type", DataPropertyname = "VType", Name = "VType", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Integer, Width = 20, ReadOnly = true, Hidden = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                columnDetails = new GridColumnDetails { HeaderText = "Product ID", DataPropertyname = "Product ID", Name = "ProductID", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Integer, Width = 20, ReadOnly = true, Hidden = true };
                fgTotalData.AddColumnToGrid(columnDetails);

                // The Status, Action and the two filing columns are visible only while
                // bReturnsOnline is true; Filing and ReturnPeriod are always hidden. Status is the
                // cell UpdateStatusInGrid writes and GetCheckedVnoVTypeBType filters on.
                if (fgTotalData == fgMatchedData || fgTotalData == fgMismatchedData)
                {
                    columnDetails = new GridColumnDetails { HeaderText = "Status", DataPropertyname = "Status", Name = "Status", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 70, ReadOnly = true, Hidden = !bReturnsOnline };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "Action", DataPropertyname = "Action", Name = "Action", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Integer, Width = 70, ReadOnly = true, Hidden = !bReturnsOnline };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "GSTR1/5 Filing", DataPropertyname = "GSTR15Filing", Name = "GSTR15Filing", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 80, ReadOnly = true, Hidden = !bReturnsOnline };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "GSTR3B Filing", DataPropertyname = "GSTR3BFiling", Name = "GSTR3BFiling", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 80, ReadOnly = true, Hidden = !bReturnsOnline };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "Filing", DataPropertyname = "Filing", Name = "Filing", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Integer, Width = 20, ReadOnly = true, Hidden = true };
                    fgTotalData.AddColumnToGrid(columnDetails);

                    columnDetails = new GridColumnDetails { HeaderText = "Return Period", DataPropertyname = "ReturnPeriod", Name = "ReturnPeriod", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 80, ReadOnly = true, Hidden = true };
                    fgTotalData.AddColumnToGrid(columnDetails);
                }

                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                fgTotalData.ShowCheckBox = true;
                // Sets the grid to zero rows so DataBind starts from the new column layout with no
                // data.
                fgTotalData.GridRows = 0;

                // The select-all box is added only to the matched and mismatched grids and only
                // when returns are online, matching the visibility of their Status columns.
                if (bReturnsOnline && (fgTotalData == fgMatchedData || fgTotalData == fgMismatchedData))
                {
                    AddCheckEAll(fgTotalData);
                }

                fgTotalData.DataBind();

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] CreateColumnsForFgridTotalData : " + ex.Message);
            }
        }

        /// <summary>
        /// Creates a new check box on each call, stores it in the shared chkE field and lays it
        /// over the grid's top-left by margin. When both grids get one, chkE ends up referring to
        /// the box on fgMismatchedData, the later call; both boxes keep their own handlers.
        /// </summary>
        private void AddCheckEAll(FGrid fgTotal)
        {
            chkE = new CheckBox();
            chkE.Visibility = Visibility.Visible;
            chkE.HorizontalAlignment = HorizontalAlignment.Left;
            chkE.VerticalAlignment = VerticalAlignment.Top;
            chkE.Name = "Select";
            chkE.Margin = new Thickness { Left = 40, Top = 5, Right = 0, Bottom = 0 };
            fgTotal.Children.Add(chkE);
            chkE.Checked += new RoutedEventHandler(chkE_Checked);
            chkE.Unchecked += new RoutedEventHandler(chkE_Unchecked);
        }

        /// <summary>
        /// Checked and Unchecked both route to the same method, which reads the box's IsChecked
        /// value to decide the direction.
        /// </summary>
        private void chkE_Checked(object sender, RoutedEventArgs e)
        {
            CheckUncheckAllFGCheckBoxes(sender);
        }
        private void chkE_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckUncheckAllFGCheckBoxes(sender);
            
        }

        /// <summary>
        /// Picks the grid from the selected tab's Name rather than from the box that raised the
        /// event; a tab Name not listed here does nothing.
        /// </summary>
        private void CheckUncheckAllFGCheckBoxes(object sender)
        {
            switch (((TabItem)tcTotalGrids.SelectedItem).Name)
            {
                case "tabitemMatchedData":
                    SelectUnselectAllInGrid(fgMatchedData, sender as CheckBox);
                    break;
                case "tabitemMismatchedData":
                    SelectUnselectAllInGrid(fgMismatchedData, sender as CheckBox);
                    break;
                case "tabitemDNAAccounts":
                    SelectUnselectAllInGrid(fgDNAAccounts, sender as CheckBox);
                    break;
                case "tabitemDAAccounts":
                    SelectUnselectAllInGrid(fgDAAccounts, sender as CheckBox);
                    break;
                case "tabitemImports":
                    SelectUnselectAllInGrid(fgImports, sender as CheckBox);
                    break;
                case "tabitemReverseCharge":
                    SelectUnselectAllInGrid(fgReverseCharge, sender as CheckBox);
                    break;
                case "tabitemNilRatedData":
                    SelectUnselectAllInGrid(fgNilRatedData, sender as CheckBox);
                    break;
                case "tabitemAdvPaymentsRCMsupplies":
                    SelectUnselectAllInGrid(fgAdvPaymentsRCMsupplies, sender as CheckBox);
                    break;
                case "tabitemAdvadjustedRCMSupplies":
                    SelectUnselectAllInGrid(fgAdvadjustedRCMSupplies, sender as CheckBox);
                    break;
                case "tabitemITCReversal":
                    SelectUnselectAllInGrid(fgITCReversal, sender as CheckBox);
                    break;
            }
        }
        /// <summary>
        /// Sets Select to 1 on every row with a non-empty InvNo when the box is checked and to 0
        /// when it is unchecked; rows with an empty InvNo keep their value, and an indeterminate
        /// (null) state changes nothing.
        /// </summary>
        private void SelectUnselectAllInGrid(FGrid fgv, CheckBox chk)
        {
            try
            {
                if (chk.IsChecked == true)
                {
                    for (int i = 0; i < fgv.GridRows; i++)
                    {
                        string strInvNo = Convert.ToString(fgv.GetText(i, "InvNo"));
                        if(strInvNo!="")
                        fgv.SetCellText(i, "Select", 1);
                    }
                }
                else if (chk.IsChecked == false)
                {
                    for (int i = 0; i < fgv.GridRows; i++)
                    {
                        string strInvNo = Convert.ToString(fgv.GetText(i, "InvNo"));
                        if (strInvNo != "")
                            fgv.SetCellText(i, "Select", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] SelectUnselectAllInGrid : " + ex.Message);
            }
        }
        /// <summary>
        /// Applies the combo box text as the new Status of every checked row. The order of checks
        /// matters: a grid with no InvNo values does nothing; with nothing checked, an empty action
        /// returns quietly while a chosen action shows an error; "Undo Accept" and an empty action
        /// ask for confirmation first. An empty action therefore clears the Status of the checked
        /// rows.
        /// </summary>
        private void UpdateStatusInGrid(FGrid Fdgv, ComboBox cmb)
        {
            try
            {
                string sAction = cmb.Text;
                if (IsEmptyFGrid("InvNo", Fdgv) == false)
                {
                    int iChecked = GetDataGridCheckBoxCheckedCount("Select", Fdgv);

                    if (iChecked == 0 && sAction == "")
                        return;

                    if (iChecked == 0)
                    {
                        FMessageBox.Show("Check atleast one checkbox in Grid.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        if (sAction == "Undo Accept")
                        {
                            MessageBoxResult IfUndoAccept = FMessageBox.Show("Do you want to re-set the Accept status?", "Almeno8GST", MessageBoxButton.YesNo,
                                                                    MessageBoxImage.Question);
                            if (IfUndoAccept == MessageBoxResult.No)
                            {
                                return;

                            }
                        }
                        else if (String.IsNullOrEmpty(sAction))
                        {
                            MessageBoxResult IfReSet = FMessageBox.Show("Do you want to re-set the status?", "Almeno8GST", MessageBoxButton.YesNo,
                                                                    MessageBoxImage.Question);
                            if (IfReSet == MessageBoxResult.No)
                            {
                                return;

                            }
                        }

                        // iRow advances on every pass, so it always equals iselected and the
                        // status lands on the checked row itself; for example, with rows 0 and 2
                        // checked and "Undo Accept" chosen, only those two rows get that Status.
                        int iRow = 0;

                        for (int iselected = 0; iselected < Fdgv.GridRows; iselected++)
                        {
                            bool bChecked = Convert.ToBoolean(Fdgv.GetText(iselected, "Select"));

                            if (bChecked)
                            {
                                Fdgv.SetCellText(iRow, "Status", sAction);
                            }

                            iRow++;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] UpdateStatusInGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Only the matched and mismatched tabs respond, each with its own actions combo; on other
        /// tabs the button does nothing.
        /// </summary>
        private void btnAction_Click(object sender, EventArgs e)
        {
            try
            {
                switch (((TabItem)tcTotalGrids.SelectedItem).Name)
                {
                    case "tabitemMatchedData":
                        UpdateStatusInGrid(fgMatchedData, cmbMatchedActions);
                        break;
                    case "tabitemMismatchedData":
                        UpdateStatusInGrid(fgMismatchedData, cmbMismatchedActions);
                        break;

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnAction_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false at the first row whose cell in the given column is non-empty, and true
        /// when every cell is empty or the grid has zero rows.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FGrid FGridView)
        {
            string sCellText = string.Empty;
            for (int i = 0; i < FGridView.GridRows; i++)
            {
                sCellText = Convert.ToString(FGridView.GetText(i, dataPropertyName));
                if (!string.IsNullOrEmpty(sCellText))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts rows whose cell converts to true; with zero rows the count is 0, which
        /// UpdateStatusInGrid treats as nothing checked.
        /// </summary>
        private int GetDataGridCheckBoxCheckedCount(string dataPropertyName, FGrid FGridView)
        {
            int iCnt = 0;
            for (int i = 0; i < FGridView.GridRows; i++)
            {
                bool bChecked = Convert.ToBoolean(FGridView.GetText(i, dataPropertyName));

                if (bChecked == true)
                {
                    iCnt = iCnt + 1;
                }
            }

            return iCnt;

        }

        /// <summary>
        /// Collects rows by their Status cell, not by the Select check box: a row is taken when
        /// Status, after trimming, is neither empty nor "Uploaded". If any conversion throws, for
        /// example a VType cell that is not a number, the error is shown and null is returned
        /// instead of a partial list, so callers must handle null.
        /// </summary>
        private List<SelectedData> GetCheckedVnoVTypeBType(FGrid fg)
        {
            try
            {
                List<SelectedData> listselData = new List<SelectedData>();

                for (int i = 0; i < fg.GridRows; i++)
                {
                    string status = Convert.ToString(fg.GetText(i, "Status")).Trim();
                    if (status != "" && status != "Uploaded")
                    {
                        listselData.Add(new SelectedData
                        {
                            VType = Convert.ToInt32(fg.GetText(i, "VType")),
                            InvNo = Convert.ToString(fg.GetText(i, "InvNo")),
                            InvDate = Convert.ToString(fg.GetText(i, "InvDate")),
                            GSTIN = Convert.ToString(fg.GetText(i, "GSTIN")),

                            BillNo = Convert.ToString(fg.GetText(i, "BillNo")),
                            BillDate = Convert.ToString(fg.GetText(i, "BillDate")),

                            BusinessType = Convert.ToString(fg.GetText(i, "BusinessType")),
                            Status = status
                        });
                    }
                 
                }

                return listselData.ToList();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GetCheckedVnoVTypeBType : " + ex.Message);
                return null;
            }
        }

        

        /// <summary>
        /// Same row rule as SelectUnselectAllInGrid, driven by a bool instead of a check box: rows
        /// with a non-empty InvNo get Select set to 1 or 0, and rows with an empty InvNo are left
        /// alone.
        /// </summary>
        private void ResetGridCheckboxes(FGrid fgv, bool bChecked)
        {
            try
            {
                for (int i = 0; i < fgv.GridRows; i++)
                {
                    string strInvNo = Convert.ToString(fgv.GetText(i, "InvNo"));
                    if(strInvNo != "")
                    {
                        if (bChecked)
                            fgv.SetCellText(i, "Select", 1);
                        else
                            fgv.SetCellText(i, "Select", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] ResetGridCheckboxes : " + ex.Message);
            }
        }
    }

}

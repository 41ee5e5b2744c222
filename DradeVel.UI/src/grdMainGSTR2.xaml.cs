/*
 * Builds a screen of grids for comparing purchase data and exports whichever grid is on screen to
 * an Excel workbook. The constructor builds the ribbon toolbar, the month list and the five-row
 * purchase metrics grid. The seven voucher grids get their columns only when the Loaded event
 * fires. Ribbon clicks are dispatched by button name: Filter opens a modal filter window, Excel
 * maps the selected tab or nested sub-tab to one grid and hands it to ExportToExcel, and Close
 * removes the hosting MDI tab. Most methods catch their own exceptions, show the message in a
 * message box and append it to a log file instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Focus.Common.DataStructs;
using FControls;
using System.Windows.Forms;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2.xaml
    /// </summary>
    public partial class grdMainGSTR2 : Grid
    {
        #region Declarations
        /// <summary>
        /// Converts the integer accounting date kept in the application properties into a DateTime,
        /// which BindcmbMonth uses as the first month of its list.
        /// </summary>
        private BL_DateTime objBLDatetime = new BL_DateTime();
        private BLGSTR1A objBLG1A = new BLGSTR1A();
        private BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Handed to the filter window. Its sCompanyName becomes the title in the first row of
        /// every Excel export.
        /// </summary>
        private GSTPreferences objPref = new GSTPreferences();
        /// <summary>
        /// Passed to the filter window together with objPref when the Filter button is clicked.
        /// </summary>
        private List<GSTR1Filter> lstGST1AFilter;
        private string sCustFilterQry = string.Empty;
        string sError = string.Empty;
        /// <summary>
        /// Each call to AddCheckEAll overwrites this field. After CreateColumnsforDataGridViews it
        /// holds the header checkbox of fgDAAccounts, the last grid set up, not one checkbox per
        /// grid.
        /// </summary>
        System.Windows.Controls.CheckBox chkE = null;
        #endregion
        public grdMainGSTR2()
        {
            // InitializeComponent must run first, because every call after it uses elements named
            // in the XAML (RBTabGSTR2, cmbMonths, fgPurchaseMetrics).
            InitializeComponent();
            InitializeRibbon();
            BindcmbMonth();
            // Columns must exist before the rows are filled, because BindFgridPurchaseMetrics
            // writes cells by column name.
            CreateColumnsForFgridPurchasesmetrics();
            BindFgridPurchaseMetrics();
        }
        private void GSTR2_Loaded(object sender, RoutedEventArgs e)
        {
            // Every CreateColumnsForFgridTotalData call clears the grid's columns first. If Loaded
            // fires more than once, each grid is rebuilt, not given a second set of columns.
            CreateColumnsforDataGridViews();            
        }
        private void RBTabGSTR2_OnClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // The cast gives null for a sender that is not an FButton. Reading btn.Name then
                // throws, and the outer catch reports the error. The case labels must match the
                // button names given in InitializeRibbon.
                FButton btn = sender as FButton;
                switch (btn.Name)
                {
                    case "btnFilter":
                        {
                            // ShowDialog blocks until the filter window closes, so nothing else on
                            // this screen runs while it is open.
                            wndMainFilter Window = new wndMainFilter(objPref, lstGST1AFilter, "GSTR2");
                            Window.ShowDialog();
                        }                       
                        break;
                    case "btnExcel":
                        {
                            try
                            {
                                string sTabName = string.Empty;
                                string sVNo = string.Empty;
                                // Any answer other than Yes leaves the handler without exporting
                                // anything.
                                var result = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    // The grid that is exported. If the tab name matches no case
                                    // in the switch below, this newly created grid is the one
                                    // passed on.
                                    FGrid FGridView = new FGrid();
                                    // Two of the outer tabs hold their own tab controls, so for
                                    // those the name of the selected inner tab replaces the outer
                                    // name. For example, outer tabItemUploadFiled with inner
                                    // tabitemUFMismatchedData resolves to fgUFMismatchedData.
                                    sTabName = ((FrameworkElement)tcTotalGrids.SelectedItem).Name;
                                    if (sTabName == "tabItemUploadFiled")
                                    {
                                        if (!string.IsNullOrEmpty(((FrameworkElement)tcUploadFiled.SelectedItem).Name))
                                        {
                                            sTabName = ((FrameworkElement)tcUploadFiled.SelectedItem).Name;
                                        }
                                    }
                                    else if (sTabName == "tabItemUploadednotFiled")
                                    {
                                        if (!string.IsNullOrEmpty(((FrameworkElement)tcUploadednotFiled.SelectedItem).Name))
                                        {
                                            sTabName = ((FrameworkElement)tcUploadednotFiled.SelectedItem).Name;
                                        }
                                    }
                                    else if (sTabName == "tabitemDataAvailableAccounts")
                                    {
                                        sTabName = "tabitemDataAvailableAccounts";
                                    }

                                    // Maps the final tab name to the grid shown on that tab. Names
                                    // must match the XAML tab names exactly, including case, or no
                                    // grid is chosen.
                                    switch (sTabName)
                                    {
                                        case "tabitemUFMatchedData":
                                            FGridView = fgUFMatchedData;
                                            break;
                                        case "tabitemUFMismatchedData":
                                            FGridView = fgUFMismatchedData;
                                            break;
                                        case "tabitemUFDNAAccounts":
                                            FGridView = fgUFAccounts;
                                            break;
                                        case "tabItemUNFMatchedData":
                                            FGridView = fgUNFMatchedData;
                                            break;
                                        case "tabItemUNFMismatchedData":
                                            FGridView = fgUNFMismatchedData;
                                            break;
                                        case "tabItemUNFDNAAccounts":
                                            FGridView = fgUNFAccounts;
                                            break;
                                        case "tabitemDataAvailableAccounts":
                                            FGridView = fgDAAccounts;
                                            break;

                                    }
                                    // Only the VNo of row 0 is read. Convert.ToString turns a null
                                    // cell into "", so a grid whose first row has no voucher
                                    // number, such as the single placeholder row made by
                                    // CreateColumnsForFgridTotalData, is reported as having no
                                    // data.
                                    if (FGridView.GridRows > 0)
                                    {
                                        for (int i = 0; i < FGridView.GridRows; i++)
                                        {
                                            sVNo = Convert.ToString(FGridView.GetText(i, "VNo"));
                                            break;
                                        }

                                        if (sVNo == "")
                                        {
                                            FMessageBox.Show("No Data Available", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }
                                    }
                                    // A grid with zero rows skips the check above. ExportToExcel
                                    // then shows its own "Load the data" message for it.
                                    ExportToExcel(FGridView);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Export errors are caught here with their own log tag, so they
                                // are not mixed up with errors in the rest of the click handler.
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " btnExcel() : " + ex.Message.ToString());
                            }
                        }
                        break;
                    case "btnClose":
                        {
                            // The screen must be hosted directly in an FMDITabItem whose parent is
                            // an FMDITab. Any other host makes these casts throw, and the outer
                            // catch reports it.
                            FMDITabItem oTabItem = (FMDITabItem)this.Parent;
                            FMDITab oTabControl = (FMDITab)(((FrameworkElement)((FMDITabItem)this.Parent)).Parent);
                            oTabControl.RemoveTabItem(oTabItem);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from any ribbon button that the inner handlers did not catch are shown
                // and logged under this method's name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " RBTabGSTR2_OnClick() : " + ex.Message.ToString());
            }
        }

        private void fgridDetailedView_Click(object sender, FGrid.ClickEventArgs e)
        {
            try
            {
            }
            catch (Exception) { }
        }

        #region Ribbon
        private void InitializeRibbon()
        {
            try
            {
                int iTabIndex = 0;
                int iGroupIndex = 0;
                // AddTab returns the tab index. Every AddGroup and AddImageandTextButton call
                // below needs that index to place its item on this tab.
                iTabIndex = RBTabGSTR2.AddTab("GSTR2");

                // Each AddGroup returns a group index that the next button call uses, so each
                // group here holds exactly one button. The button name, the second argument, is
                // what RBTabGSTR2_OnClick switches on. Renaming a button without updating that
                // switch sends its clicks to the default case, which does nothing.
                iGroupIndex = RBTabGSTR2.AddGroup("Refresh", 1, 1, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("Refresh", "btnNew", iGroupIndex, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                iGroupIndex = RBTabGSTR2.AddGroup("Filter", 1, 1, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("Filter ", "btnFilter", iGroupIndex, "/DradeVel.BL;component/Images/Filter.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                iGroupIndex = RBTabGSTR2.AddGroup("Submit", 1, 1, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("Submit", "btnSubmit", iGroupIndex, "/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                iGroupIndex = RBTabGSTR2.AddGroup("FileGSTR2", 1, 1, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("File GSTR2", "btnNext", iGroupIndex, "/DradeVel.BL;component/Images/upload.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                iGroupIndex = RBTabGSTR2.AddGroup("Excel", 1, 1, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("Export to Excel", "btnExcel", iGroupIndex, "/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                iGroupIndex = RBTabGSTR2.AddGroup("Close", 1, 2, false, iTabIndex);
                RBTabGSTR2.AddImageandTextButton("Close", "btnClose", iGroupIndex, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, iTabIndex);

                // Called after all six groups and their buttons have been added, so the toolbar
                // holds the full set.
                this.RBTabGSTR2.ConvertToToolBar();
                RBTabGSTR2.Title = "  GSTR2";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " InitializeRibbon : " + ex.Message.ToString());
            }
        }

        #endregion
        #region Create Columns
        /// <summary>
        /// This method is to create columns for Upload Filed and Upload Not Filed fGrid
        /// </summary>
        private void CreateColumnsForFgridTotalData(FGrid fgTotalData)
        {
            try
            {
                // Clearing first lets this method run again on the same grid, since the Loaded
                // handler calls it for each grid, without adding the 14 columns a second time.
                fgTotalData.Columns.Clear();
                if (fgTotalData.GridRows > 0)
                {
                    fgTotalData.Columns.Clear();
                }
                #region Create Columns
                GridColumnDetails colSerialNumber = null;

                // The Select checkbox column comes first and is the only column users can edit.
                // Column order here is also the column order of the Excel export, so exported
                // column 1 holds the checkbox value.
                GridColumnDetails colDetails = new GridColumnDetails();
                colDetails.Frozen = false;
                colDetails.DataPropertyname = "Select";
                colDetails.HeaderText = "";
                colDetails.Name = "Select";
                colDetails.ColumnType = GridColumnType.CheckBox;
                colDetails.DataType = ColumnDataType.Boolean;
                colDetails.ColumnAlignment = ColumnAlignment.Center;
                colDetails.Hidden = false;
                colDetails.ReadOnly = false;
                colDetails.Width = 35;
                fgTotalData.AddColumnToGrid(colDetails);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "VType";
                colSerialNumber.DataPropertyname = "VType";
                colSerialNumber.Name = "VType";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "VNo";
                // The Excel handler looks up this column by the name "VNo" to decide whether the
                // grid has data. Renaming it breaks that check.
                colSerialNumber.DataPropertyname = "VNo";
                colSerialNumber.Name = "VNo";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "VDate";
                colSerialNumber.DataPropertyname = "Date";
                colSerialNumber.Name = "Date";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "GSTIN";
                colSerialNumber.DataPropertyname = "GSTIN";
                colSerialNumber.Name = "GSTIN";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Vendor";
                colSerialNumber.DataPropertyname = "Vendor";
                // Header and data property say Vendor, but the column's Name is "Customer". Code
                // that reads or writes cells by column name must use "Customer".
                colSerialNumber.Name = "Customer";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Business Type";
                colSerialNumber.DataPropertyname = "BusinessType";
                colSerialNumber.Name = "BusinessType";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Inv Value";
                colSerialNumber.DataPropertyname = "InvValue";
                colSerialNumber.Name = "InvValue";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Taxble Value";
                colSerialNumber.DataPropertyname = "TaxbleValue";
                colSerialNumber.Name = "TaxbleValue";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "CGST";
                colSerialNumber.DataPropertyname = "CGST";
                colSerialNumber.Name = "CGST";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "SGST";
                colSerialNumber.DataPropertyname = "SGST";
                colSerialNumber.Name = "SGST";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "IGST";
                colSerialNumber.DataPropertyname = "IGST";
                colSerialNumber.Name = "IGST";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Cess";
                colSerialNumber.DataPropertyname = "Cess";
                colSerialNumber.Name = "Cess";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Flag";
                colSerialNumber.DataPropertyname = "Flag";
                colSerialNumber.Name = "Flag";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.Width = 150;
                colSerialNumber.ReadOnly = true;
                fgTotalData.AddColumnToGrid(colSerialNumber);

                #endregion
                // Row deletion is allowed but row addition is not, so rows only come from code.
                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                fgTotalData.ShowCheckBox = true;
                // Leaves a single empty row in the grid before any data is loaded. The VNo check
                // in the Excel handler is built to catch this row.
                fgTotalData.GridRows = 1;
                // Adds the header checkbox on top of the grid before DataBind applies the settings
                // above.
                AddCheckEAll(fgTotalData);
                fgTotalData.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " CreateColumnsForFgridTotalData : " + ex.Message.ToString());
            }
        }
        private void AddCheckEAll(FGrid fgTotal)
        {
            // A new checkbox is created on every call, so each grid gets its own. Only the most
            // recent one stays referenced in chkE.
            chkE = new System.Windows.Controls.CheckBox();
            chkE.Visibility = Visibility.Visible;
            chkE.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chkE.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            chkE.Name = "Select";
            // The checkbox is placed 40 units from the left and 5 from the top of the grid, as a
            // child of the grid itself, not inside a column.
            chkE.Margin = new Thickness() { Left = 40, Top = 5, Right = 0, Bottom = 0 };
            fgTotal.Children.Add(chkE);
        }
        private void chkE_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        private void chkE_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CreateColumnsForFgridPurchasesmetrics()
        {
            try
            {
                // Clearing first makes a repeated call rebuild the three columns instead of adding
                // to them.
                fgPurchaseMetrics.Columns.Clear();
                if (fgPurchaseMetrics.GridRows > 0)
                {
                    fgPurchaseMetrics.Columns.Clear();
                }
                #region Create Columns
                GridColumnDetails colSerialNumber = null;

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "";
                colSerialNumber.DataPropertyname = "Name";
                colSerialNumber.Name = "";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Left;
                colSerialNumber.DataType = ColumnDataType.Text;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgPurchaseMetrics.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Purchases as per Books";
                colSerialNumber.DataPropertyname = "PurchasesperBooks";
                colSerialNumber.Name = "PurchasesperBooks";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgPurchaseMetrics.AddColumnToGrid(colSerialNumber);

                colSerialNumber = new GridColumnDetails();
                colSerialNumber.HeaderText = "Purchases (GSTR-2A)";
                colSerialNumber.DataPropertyname = "PurchasesGSTR2A";
                colSerialNumber.Name = "PurchasesGSTR2A";
                colSerialNumber.ColumnType = GridColumnType.TextBox;
                colSerialNumber.ColumnAlignment = ColumnAlignment.Right;
                colSerialNumber.DataType = ColumnDataType.Double;
                colSerialNumber.ReadOnly = true;
                colSerialNumber.Width = 150;
                fgPurchaseMetrics.AddColumnToGrid(colSerialNumber);

                #endregion

                fgPurchaseMetrics.AllowUserToAddRows = false;
                fgPurchaseMetrics.AllowUserToDeleteRows = true;
                fgPurchaseMetrics.CellSelection = true;
                fgPurchaseMetrics.RowHeaderVisible = true;
                fgPurchaseMetrics.ShowSerialNumber = true;
                // Unlike the voucher grids, no placeholder row is set here.
                // BindFgridPurchaseMetrics adds its label rows only while GridRows is below 1.
                fgPurchaseMetrics.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " CreateColumnsForFgridSalesmetrics : " + ex.Message.ToString());
            }
        }
        #endregion
        #region Functions
        private void BindcmbMonth()
        {
            try
            {
                // AccountingDate must be stored as an integer that IntToDate can convert. If it is
                // missing or invalid, the empty catch leaves the month box with no items and shows
                // no message.
                Int32 iAccDate = Convert.ToInt32(System.Windows.Application.Current.Properties["AccountingDate"]);
                DateTime accDate = (DateTime)(objBLDatetime.IntToDate(iAccDate));

                int i = accDate.Month;
                int year = accDate.Year;
                List<string> months = new List<string>();
                // Builds 12 labels, starting at the accounting month, in the form month name plus
                // year.
                for (int a = 0; a < 12; a++)
                {
                    months.Add((CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(accDate.AddMonths(a).Month) + " " + year).ToString());
                    // The year counter goes up after the December label, so the next entries get
                    // the next year. Starting at October of year Y gives October Y, November Y,
                    // December Y, January Y+1, and so on through September Y+1.
                    if (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(accDate.AddMonths(a).Month) == "December")
                        year++;
                    i = i + 1;
                }
                cmbMonths.ItemsSource = months;
                // Nothing is selected at first, so cmbMonths.Text stays empty until the user picks
                // a month. ExportToExcel writes that text into row 3, so the row stays blank if no
                // month was picked.
                cmbMonths.SelectedIndex = -1;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Bind Data
        private void BindFgridPurchaseMetrics()
        {
            try
            {
                // The five row labels, in display order. The loop bound of 5 below indexes this
                // list directly, so the two must stay the same length.
                List<string> _LType = new List<string> { "Taxable Value", "CGST", "SGST", "IGST", "Cess" };

                List<string> _PurchasesperBooks = new List<string> { };
                List<string> _PurchasesGSTR2A = new List<string> { };

                // Rows are added only while the grid is empty, so calling this again does not add
                // a second set of label rows. The books and GSTR-2A columns start blank.
                if (fgPurchaseMetrics.GridRows < 1)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        fgPurchaseMetrics.AddRowToGrid();
                        fgPurchaseMetrics.SetCellText(i, "Name", _LType[i]);
                        fgPurchaseMetrics.SetCellText(i, "PurchasesperBooks", "");
                        fgPurchaseMetrics.SetCellText(i, "PurchasesGSTR2A", "");
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " BindFgridPurchaseMetrics : " + ex.Message.ToString());
            }
        }
        #endregion

        #region Excel
        private void CreateColumnsforDataGridViews()
        {
            try
            {

                // All seven voucher grids share one column layout. Each call also lays its own
                // header checkbox over its grid.
                CreateColumnsForFgridTotalData(fgUFMatchedData);
                CreateColumnsForFgridTotalData(fgUFMismatchedData);
                CreateColumnsForFgridTotalData(fgUFAccounts);
                CreateColumnsForFgridTotalData(fgUNFMatchedData);
                CreateColumnsForFgridTotalData(fgUNFMismatchedData);
                CreateColumnsForFgridTotalData(fgUNFAccounts);
                CreateColumnsForFgridTotalData(fgDAAccounts);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " CreateColumnsforDataGridViews() : " + ex.Message.ToString());
            }
        }
        private void ExportToExcel(FGrid FGridView)
        {
            try
            {
                // A null grid falls through both branches, so nothing happens and no message is
                // shown.
                if (FGridView != null && FGridView.GridRows > 0)
                {
                    int iColCount = FGridView.Columns.Count;
                    // Starts Excel through COM interop and adds a new workbook. The workbook is
                    // never saved here. It is left open and visible for the user.
                    Microsoft.Office.Interop.Excel.Application oXL = new Microsoft.Office.Interop.Excel.Application();
                    Microsoft.Office.Interop.Excel.Workbook oWB;
                    Microsoft.Office.Interop.Excel.Worksheet oSheet;
                    Microsoft.Office.Interop.Excel.Range oRange;
                    Object oMissing = System.Reflection.Missing.Value;
                    oWB = (Microsoft.Office.Interop.Excel.Workbook)(oXL.Workbooks.Add(oMissing));
                    // Excel is made visible before any cells are filled, so the user watches the
                    // sheet being written.
                    oXL.Visible = true;
                    //Get the active sheet
                    oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.Sheets["Sheet1"];
                    oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.ActiveSheet;
                    // Rows 1 to 3 are each merged across as many columns as the grid has. The same
                    // range is then fetched again so it can be formatted. For a 14-column grid,
                    // row 1 spans columns A to N.
                    oSheet.Range[oSheet.Cells[1, 1], oSheet.Cells[1, iColCount]].Merge();
                    oRange = oSheet.Range[oSheet.Cells[1, 1], oSheet.Cells[1, iColCount]];

                    // Row 1 holds the company name from the preferences. Row 2 gets the same
                    // styling but no text, so it shows as an empty coloured band.
                    oRange.FormulaR1C1 = objPref.sCompanyName;

                    oRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    oRange.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;

                    // ColorTranslator.ToOle turns the .NET colour into the OLE colour integer that
                    // Excel's Color properties expect.
                    oRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                    oRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Font.Size = 12;
                    oRange.Font.Underline = false;

                    oSheet.Range[oSheet.Cells[2, 1], oSheet.Cells[2, iColCount]].Merge();
                    oRange = oSheet.Range[oSheet.Cells[2, 1], oSheet.Cells[2, iColCount]];

                    oRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    oRange.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;

                    oRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                    oRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Font.Size = 12;
                    oRange.Font.Underline = false;

                    oSheet.Range[oSheet.Cells[3, 1], oSheet.Cells[3, iColCount]].Merge();
                    oRange = oSheet.Range[oSheet.Cells[3, 1], oSheet.Cells[3, iColCount]];
                    // Row 3 shows the month chosen in cmbMonths. Row 4 is left empty as a gap
                    // before the header row.
                    oRange.FormulaR1C1 = cmbMonths.Text;
                    oRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    oRange.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;
                    oRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                    oRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Font.Size = 12;
                    oRange.Font.Underline = false;
                    int colIndex = 0;

                    //create Columns Header
                    for (int j = 1; j <= FGridView.Columns.Count; j++)
                    {
                        // Grid columns are zero-based and sheet columns one-based, so grid column
                        // colIndex goes to sheet column j = colIndex + 1 in header row 5.
                        oRange = oSheet.Cells[5, j];
                        oRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                        oRange.Font.Size = 12;
                        oRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                        oSheet.Cells[5, j] = FGridView.Columns[colIndex].HeaderText;
                        colIndex++;
                    }

                    // Data starts on row 6, just below the headers. Grid row i goes to sheet row i
                    // + 6, so a 3-row grid fills rows 6 to 8.
                    int iExpRow = 6;
                    int iExpCol = 0;
                    for (int i = 0; i < FGridView.GridRows; i++)
                    {
                        iExpCol = 0;
                        for (int j = 1; j <= FGridView.Columns.Count; j++)
                        {
                            oRange = oSheet.Cells[iExpRow, j];
                            oRange.Font.Size = 12;
                            oRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                            // Cells are read by zero-based column index and written as strings.
                            // Convert.ToString turns a null cell into an empty string.
                            oSheet.Cells[iExpRow, j] = Convert.ToString(FGridView.GetText(i, iExpCol));
                            oSheet.Cells[iExpRow, j + 3].NumberFormat = "#,##0.00";
                            iExpCol++;
                        }
                        iExpRow++;
                    }

                    // AutoFit runs only after every value is written, so column widths match the
                    // final contents.
                    oRange = oSheet.UsedRange;
                    oRange.Columns.AutoFit();

                    // COM references are released child before parent: sheet, then workbook, then
                    // the Excel application. Excel stays open with the workbook for the user.
                    releaseobject(oSheet);
                    releaseobject(oWB);
                    releaseobject(oXL);
                }
                else if (FGridView != null)
                {
                    // The grid has no rows, so nothing is sent to Excel.
                    FMessageBox.Show("Load the data", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " ExportToExcel() : " + ex.Message.ToString());
            }

        }
        private void releaseobject(object obj)
        {
            try
            {
                // ReleaseComObject drops this process's reference to the COM object, so Excel is
                // no longer held by it once it is closed.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                // A failed release is reported but not logged or rethrown, so ExportToExcel still
                // goes on to the remaining releases.
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after every release, successful or not, so one export forces three full
                // garbage collections.
                GC.Collect();
            }
        }
        #endregion
    }
}

/*
 * Runs the GSTR9 screen as a WPF Grid. The constructor loads company preferences, fills the
 * financial-year combo, shows or hides a multi-entity tag picker and builds the table grids with
 * their column headers. Ribbon clicks go through RBTabGSTR9_OnClick, which switches on the clicked
 * button's Name, so the names registered in InitializeRibbon and the case labels must match.
 * Choosing a year sets the From and To pickers to that year's bounds, and leaving either picker
 * checks the range again. Errors in each step are shown in a message box and added to the UI log
 * instead of being rethrown.
 */
namespace DradeVel.UI
{
    #region NameSpaces
    using Focus.Common.DataStructs;
    using Focus.GSTN.API;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Newtonsoft.Json;
    using System.Linq.Expressions;
    using FControls;
    using Focus.Transactions.UI;
    #endregion NameSpaces

    public partial class grdMainGSTR9 : Grid
    {
        #region Variables

        /// <summary>
        /// The company id is read from the application-wide Properties bag when the grid is built.
        /// A missing entry gives 0, because Convert.ToInt32(null) returns 0. This id keys the
        /// preference and tag lookups below.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
        DradeVel.DataStructs.GSTPreferences objPref = new GSTPreferences();
        BL_DateTime objBLDt = new BL_DateTime();
        BLGSTR9 objBLG9 = new BLGSTR9();
        /// <summary>
        /// sError is passed by ref to the BL calls so they can hand back error text. BindOptTags
        /// shows it when the tag lookup returns null.
        /// </summary>
        string sError = string.Empty, sPrefGSTIN = string.Empty, sLegalNameCompanyName = string.Empty;
        string sYear = string.Empty;
        /// <summary>
        /// bMonthly is false for Refresh and Export and true for Monthly Comparison. Each of those
        /// buttons sets it before FillGSTR9Data or ExportToExcel runs.
        /// </summary>
        bool bMonthly = false;
        /// <summary>
        /// bEdited is checked when Close is pressed. When it is true, the user is asked whether to
        /// save before the tab is removed.
        /// </summary>
        bool bEdited = false;

        List<DGVGSTR9> _lstPTII4 = new List<DGVGSTR9>();
        List<DGVGSTR9> _lstPTII5 = new List<DGVGSTR9>();
        List<DGVGSTR9> _lstPTIII7 = new List<DGVGSTR9>();
        List<DGVGSTR9> _lstPTIII6 = new List<DGVGSTR9>();
        List<DGVGSTR9> _lstPTIII8 = new List<DGVGSTR9>();
        List<DGVGSTR9> _lstPTIV9 = new List<DGVGSTR9>();

        BackgroundWorker bgGSTAPI = new BackgroundWorker();

        // Field to hold the last DataGrid to have the Focus - used to determine
        // if entering the grid was from an internal or external call.
        IInputElement lastDataGridFocus = null;
        int selectedcolumnindex = 0;

        /// <summary>
        /// Holds the constructor's version text with a leading V.
        /// </summary>
        string GSTVersion = string.Empty;

        #endregion Variables

        public grdMainGSTR9(int[] arrActionId, string sVersion)
        {
            try
            {
                // InitializeComponent must come first so that XAML elements such as RBTabGSTR9,
                // fcboYear and the DataGrids exist before the ribbon, combo and grids are set up.
                InitializeComponent();
                InitializeRibbon();
                GSTVersion = "V" + sVersion;

                int iYearID = DradeVel.BL.GetiYearID.iYearID;
                // Loads the preferences for this company and the current year id. Any failure text
                // lands in sError.
                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                // BindfcboYear reads objPref.sAccountingYear, so it must follow the preference
                // load above.
                BindfcboYear();

                // The tag picker is offered only when GETFocus_CDID(false) returns a non-empty
                // string and the saved preferences have iCDId above 0 and iTag of 0 or more. Every
                // other case disables the picker and collapses both the picker and its label.
                if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
                {
                    if (objPref.iCDId > 0 && objPref.iTag > -1)
                    {
                        // Add HSN Checkbox to second column
                        spHSNdata.SetValue(Grid.ColumnProperty, 1);

                        // If Tag and CDId are saved, bind the opt tags
                        foptMultyEntiyTag.IsEnabled = true;
                        // If no tags come back, BindOptTags leaves the picker enabled but without
                        // a table view.
                        BindOptTags();
                    }
                    else
                    {
                        foptMultyEntiyTag.IsEnabled = false;
                        foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                        lblMultyentity.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    foptMultyEntiyTag.IsEnabled = false;
                    foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                    lblMultyentity.Visibility = Visibility.Collapsed;
                }

                // The grids get their columns after the pickers are settled. Refresh calls the
                // same method again before reloading data.
                CreateGrids();

                // Set color scheme on legends
                rectEditable.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 252, 214, 122));
                rectTotal.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 173, 216, 230));
                rectExempted.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 166, 166, 166));
            }
            catch (Exception ex)
            {
                // The exception is caught and not rethrown, so the tab still opens with whatever
                // was set up before the failure. The message is also written with a timestamp to
                // Focus8GSTUI.log.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] grdMainGSTR9 : " + ex.Message.ToString()));
            }
        }

        /// <summary>
        /// Create Grids for all the tables
        /// </summary>
        void CreateGrids()
        {
            // Each call passes the target DataGrid and its column headers in display order. Table
            // 6 adds a Type column, table 9 adds tax-payable and cash-paid columns, and tables 17
            // and 18 start with HSN Code and UQC instead of SNO and Description.
            DGVCreation(dgPTII4, new List<string>() { "SNO", "Description", "Taxable Value", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTII5, new List<string>() { "SNO", "Description", "Taxable Value", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTIII6, new List<string>() { "SNO", "Description", "Type", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTIII7, new List<string>() { "SNO", "Description", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTIII8, new List<string>() { "SNO", "Description", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTIV9, new List<string>() { "SNO", "Description", "TaxPayable", "Paidthroughcash", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTV10, new List<string>() { "SNO", "Description", "Taxable Value", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTV14, new List<string>() { "SNO", "Description", "Payable", "Paid" });
            DGVCreation(dgPTVI15, new List<string>() { "SNO", "Description", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess", "Interest", "Penalty", "latefeeOthers" });
            DGVCreation(dgPTVI16, new List<string>() { "SNO", "Description", "Taxable Value", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTVI17, new List<string>() { "HSN Code", "UQC", "Total Quantity", "Taxable Value", "Rate of Tax", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTVI18, new List<string>() { "HSN Code", "UQC", "Total Quantity", "Taxable Value", "Rate of Tax", "Central Tax", "StateTax /UT Tax", "Integrated Tax", "Cess" });
            DGVCreation(dgPTVI19, new List<string>() { "SNO", "Description", "Payable", "Paid" });
        }

        #region Events

        //Event handler to Handle all the button handlers
        private void RBTabGSTR9_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The sender is cast with as. A click from anything other than an FButton leaves
                // button null, and reading its Name then throws into the outer catch.
                FButton button = sender as FButton;
                // Each case label is a button name registered in InitializeRibbon. Each case has
                // its own try/catch, so its errors are logged under that case's label.
                switch (button.Name)
                {
                    case "btnRefresh":
                        try
                        {
                            // CreateGrids runs before IsValidFocusData, so it happens even when
                            // validation fails and no fill follows.
                            bMonthly = false;
                            CreateGrids();
                            if (IsValidFocusData())
                            {
                                // The wait cursor lasts for the using block. Leaving the block,
                                // normally or through an exception, disposes the OverrideCursor.
                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    FillGSTR9Data();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnRefresh : " + ex.Message));
                        }
                        break;

                    case "btnExcel":
                        try
                        {
                            bMonthly = false;
                            string myCboName = string.Empty;
                            MessageBoxResult result = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Export runs after a Yes answer only, with bMonthly false and no
                                // validation step.
                                ExportToExcel(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnExcel : " + ex.Message));
                        }
                        break;

                    case "btnMonthlyComparison":
                        try
                        {
                            // Monthly Comparison sets the flag, then validates, then asks for
                            // confirmation. Only a Yes answer runs FillGSTR9Data, with bMonthly
                            // true. Unlike Refresh, this path does not call CreateGrids.
                            bMonthly = true;
                            if (IsValidFocusData())
                            {
                                MessageBoxResult result = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    using (new OverrideCursor(Cursors.Wait))
                                    {
                                        FillGSTR9Data();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnRefresh : " + ex.Message));
                        }
                        break;

                    case "btnSaveData":
                        try
                        {
                            // Save GSTR9 Data
                            SaveEditFields();
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnSaveData : " + ex.Message));
                        }
                        break;

                    case "btnJSON":
                        try
                        {
                            MessageBoxResult result = FMessageBox.Show("Do you want to export data to the JSON?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                GenerateJSON();
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnSaveGSTR9 : " + ex.Message));
                        }
                        break;

                    case "btnSaveGSTR9":
                        try
                        {
                            MessageBoxResult result = FMessageBox.Show("Do you want to save GSTR9 data?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Disable the Save button, till Refresh status of reference number. Once the Status is changed, enable it again.(see - FillReferenceNumber() BGW)
                                RBTabGSTR9.DisableButton("btnSaveGSTR9");
                                SaveGSTR9_Data();
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnSaveGSTR9 : " + ex.Message));
                        }
                        break;

                    case "btnFileGSTR9":
                        try
                        {
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] btnFileGSTR9 : " + ex.Message));
                        }
                        break;

                    case "btnClose":
                        // With edits pending, a Yes answer keeps the tab open if SaveEditFields
                        // returns false. A No answer skips saving and closes the tab, so the edits
                        // are discarded.
                        if (bEdited)
                        {
                            MessageBoxResult result = FMessageBox.Show("You will loose the data you have entered, Do you want to update the Data?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                if (!SaveEditFields())
                                    return;
                            }
                        }
                        // Closing expects this grid to sit directly in an FMDITabItem inside an
                        // FMDITab. Any other parent makes the casts throw, the outer catch reports
                        // it, and the tab stays open.
                        FMDITabItem mdiTabItem = (FMDITabItem)this.Parent;
                        FMDITab mdiTabControl = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        mdiTabControl.RemoveTabItem(mdiTabItem);
                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] RBTabGSTR9_OnClick : " + ex.Message));
            }
        }

        /// <summary>
        /// Shared LostFocus handler for both date pickers, told apart by the sender's Name. The
        /// allowed range is the selected financial year, from 1 April of its first year to 31 March
        /// of the next, compared as the integers DateToInt returns. On a violation a message is
        /// shown, one picker is reset and focus goes back to it.
        /// </summary>
        private void fdtpToDate_LostFocus(object sender, RoutedEventArgs e)
        {
            string sName = (sender as FrameworkElement).Name;
            // Without a selected year there is no range to check, so the dates are left alone.
            if (fcboYear.SelectedValue == null)
                return;
            string sYearText = fcboYear.SelectedValue.ToString();
            // Items look like 2019-2020, so the first four characters give the starting year, here
            // 2019. istartdate and iendtdate below are built from that year.
            sYearText = sYearText.Substring(0, 4);
            if (!string.IsNullOrEmpty(sYearText))
            {
                int iyear = 0;
                if (Int32.TryParse(sYearText, out iyear))
                {
                    string sDate = "01-07-2017";
                    Date orgdate = objBLDt.StringToDate(sDate);
                    // n is the fixed earliest From date, which is checked only when the selected
                    // year is 2017 or earlier.
                    int n = objBLDt.DateToInt(orgdate);

                    int iFromDate = fdtpFromDate.Date;
                    int iToDate = fdtpToDate.Date;
                    string sstartdate = "01-04-" + iyear;
                    Date strdate = objBLDt.StringToDate(sstartdate);
                    int istartdate = objBLDt.DateToInt(strdate);

                    string senddate = "31-03-" + (iyear + 1);
                    Date enddate = objBLDt.StringToDate(senddate);
                    int iendtdate = objBLDt.DateToInt(enddate);
                    if (sName.Equals("fdtpToDate"))
                    {
                        // The To-date path checks an inverted range first, then a range outside
                        // the year. Both cases reset the To date to the year end.
                        if (iToDate < iFromDate)
                        {
                            FMessageBox.Show("To Date can't be less than From Date", "Focus8", MessageBoxButton.OK, MessageBoxImage.Error);
                            fdtpToDate.Date = iendtdate;
                            fdtpToDate.Focus();
                        }
                        else if ((iFromDate < istartdate) || (iToDate > iendtdate))
                        {
                            FMessageBox.Show("From Date and To Date should be in a selected financial year.", "Focus8", MessageBoxButton.OK, MessageBoxImage.Error);
                            fdtpToDate.Date = iendtdate;
                            fdtpToDate.Focus();
                        }
                    }
                    else if (sName.Equals("fdtpFromDate"))
                    {
                        // For a starting year of 2017 or earlier, a From date before n snaps back
                        // to n. Otherwise, a range that leaves the financial year resets the To
                        // date to the year end and focuses it.
                        if (iFromDate < n && iyear <= 2017)
                        {
                            FMessageBox.Show("From Date should be started from 1st July 2017.", "Focus8", MessageBoxButton.OK, MessageBoxImage.Error);
                            fdtpFromDate.Date = n;
                            fdtpFromDate.Focus();
                        }
                        else if ((iFromDate < istartdate) || (iToDate > iendtdate))
                        {
                            FMessageBox.Show("From Date and To Date should be in a selected financial year.", "Focus8", MessageBoxButton.OK, MessageBoxImage.Error);
                            fdtpToDate.Date = iendtdate;
                            fdtpToDate.Focus();
                        }
                    }
                }
            }
        }

        #endregion Events

        #region Methods

        //  Initialize the ribbon with required buttons
        // - Refresh
        // - Save changes
        // - Excel
        // - Monthlywise Comparison
        private void InitializeRibbon()
        {
            try
            {
                int TabId = 0;
                int GroupId = 0;

                // Every AddImageandTextButton call registers the name that RBTabGSTR9_OnClick
                // switches on. Each button gets its own group, and all groups sit on this one
                // GSTR9 tab whose id is passed to each call.
                TabId = RBTabGSTR9.AddTab("GSTR9");

                // Add Refresh buttons

                GroupId = RBTabGSTR9.AddGroup("Refresh", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Refresh", "btnRefresh", GroupId, @"/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                 //Add Export excel button 
                GroupId = RBTabGSTR9.AddGroup("Excel", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Export", "btnExcel", GroupId, @"/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                GroupId = RBTabGSTR9.AddGroup("MonthlyComparison", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Monthly Comparison", "btnMonthlyComparison", GroupId, @"/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                GroupId = RBTabGSTR9.AddGroup("SaveData", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Save Data", "btnSaveData", GroupId, @"/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                //Add JSON Export button
                GroupId = RBTabGSTR9.AddGroup("JSON", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Generate JSON", "btnJSON", GroupId, @"/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                GroupId = RBTabGSTR9.AddGroup("Save", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Save GSTR 9", "btnSaveGSTR9", GroupId, @"/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                GroupId = RBTabGSTR9.AddGroup("File", 1, 1, false, TabId);
                RBTabGSTR9.AddImageandTextButton("File GSTR 9", "btnFileGSTR9", GroupId, @"/DradeVel.BL;component/Images/upload.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                GroupId = RBTabGSTR9.AddGroup("Close", 1, 2, false, TabId);
                RBTabGSTR9.AddImageandTextButton("Close", "btnClose", GroupId, @"/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, TabId);

                RBTabGSTR9.ConvertToToolBar();
                RBTabGSTR9.Title = "  GSTR9";

                // After the toolbar is built, only Refresh and Close start enabled. btnSaveGSTR9
                // is also disabled again each time a save is confirmed.
                RBTabGSTR9.DisableButton("btnExcel");
                RBTabGSTR9.DisableButton("btnMonthlyComparison");
                RBTabGSTR9.DisableButton("btnSaveData");
                RBTabGSTR9.DisableButton("btnSaveGSTR9");
                RBTabGSTR9.DisableButton("btnJSON");
                RBTabGSTR9.DisableButton("btnFileGSTR9");
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] InitializeRibbon : " + ex.Message));
            }
        }

        // Bind the previous years for which the data is shown
        private void BindfcboYear()
        {
            try
            {
                List<string> lstItems = new List<string>();

                // YearID starts as the current calendar year and becomes the loop's exclusive end.
                DateTime date = DateTime.Now;
                int YearID = date.Year;

                // Only the first four characters of the accounting year are used. A non-numeric
                // prefix makes Convert.ToInt32 throw, which the catch reports, and this method
                // then assigns no items.
                string sAccountingYear = objPref.sAccountingYear;
                sAccountingYear = sAccountingYear.Substring(0, 4);
                int lastyear = Convert.ToInt32(sAccountingYear);
                int n = 0;
                if (Int32.TryParse(sAccountingYear, out n))
                {
                    // When the accounting year is 2017 or earlier, the list starts at 2017, so
                    // earlier years are never offered.
                    if (n <= 2017)
                    {
                        n = YearID;
                        lastyear = 2017;
                    }
                }
                // From April onward the current financial year has begun, so the end moves one
                // year further to include it.
                if (DateTime.Now.Month > 3)
                {
                    YearID = YearID + 1;
                }
                // Example: accounting year 2019 and today in May 2021 give YearID 2022, so the
                // loop adds 2019-2020, 2020-2021 and 2021-2022. In February 2021, YearID stays
                // 2021 and the list stops after 2020-2021.
                while (YearID > lastyear)
                {
                    lstItems.Add(lastyear + "-" + (lastyear + 1));
                    lastyear = (lastyear + 1);
                }
                fcboYear.ItemsSource = lstItems;
                // No year is preselected. The date pickers are filled only when a year is chosen
                // in fcboYear_SelectionChanged.
                fcboYear.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] BindComboYears : " + ex.Message));
            }
        }

        /// <summary>
        /// Sets the From and To pickers to the bounds of the chosen financial year. From is 1 April
        /// of the starting year, or 1 July for 2017, and To is 31 March of the next year. Example:
        /// 2019-2020 builds the strings 01-04-2019 and 31-03-2020, which StringToDate and DateToInt
        /// turn into the picker values.
        /// </summary>
        private void fcboYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string sYearText = fcboYear.SelectedValue.ToString();
                sYearText = sYearText.Substring(0, 4);
                if (!string.IsNullOrEmpty(sYearText))
                {
                    int iyear = 0;
                    if (Int32.TryParse(sYearText, out iyear))
                    {
                        string sDate = "01-04-" + iyear;
                        // The 2017 start matches the earliest From date enforced in
                        // fdtpToDate_LostFocus.
                        if(iyear == 2017)
                            sDate = "01-07-" + iyear;
                        Date FromDate = objBLDt.StringToDate(sDate);
                        int iFromdate = objBLDt.DateToInt(FromDate);

                        string sqdate = "31-03-" + (iyear + 1);
                        Date ToDate = objBLDt.StringToDate(sqdate);
                        int iTodate = objBLDt.DateToInt(ToDate);

                        // Setting the pickers in code does not raise LostFocus, so the range
                        // checks run only when the user leaves a picker.
                        fdtpFromDate.Date = iFromdate;
                        fdtpToDate.Date = iTodate;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR9] fcboYear_SelectionChanged : " + ex.Message));
            }
        }

        /// <summary>
        /// Points the multi-entity picker at the table of the first tag returned for objPref.iTag,
        /// with the current year id appended. Example: a TableName of X and year id 5 give the view
        /// X_5. Rows whose iStatus is 1 or 5 are filtered out and only iTreeId 0 is kept. The label
        /// takes the tag's MasterName.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                //Get YearId 
                int iYearID = DradeVel.BL.GetiYearID.iYearID;
                List<TagDetails> lstTagMaster = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                // A null list counts as a failure, so sError is logged and shown. An empty list
                // changes nothing and leaves the picker as the constructor set it.
                if (lstTagMaster != null)
                {
                    if (lstTagMaster.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        // string.Format has no placeholders here, so it returns the joined text
                        // unchanged.
                        foptMultyEntiyTag.TableView = string.Format(lstTagMaster[0].TableName + "_" + iYearID.ToString());
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = " + 0 + "");
                        lblMultyentity.Content = lstTagMaster[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR1] BindOptTags : " + sError));
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [grdMainGSTR1] BindOptTags : " + ex.Message.ToString()));
            }
        }

        #endregion Methods
    }
}

/*
 * Compares one month of invoice rows from the accounting books with rows from a filed return, and
 * sorts the filed rows into Accepted, Rejected, Modified and New GSTR1A grids by a one-letter
 * status. At construction the screen loads preferences, fills the month list and builds empty
 * grids. The Refresh button calls Filteration to turn the filter dialog's list into an SQL
 * fragment. RefreshData then loads both sides, groups the books lines per voucher and passes both
 * lists to DataBindtoAllGrids, which keeps the matched invoices, fills the tab grids and totals
 * five amounts in the metrics grid. The filter list, filter text and preferences are fields shared
 * by these calls, so each refresh uses the last filter chosen, and the three action tabs let the
 * user stamp a one-letter flag onto ticked rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;

using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1A : Grid
    {

        #region "Declarations"
        /// <summary>
        /// The company id is read once, when the screen is created, and used for every query on
        /// this screen.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BL_DateTime objBLDatetime = new BL_DateTime();
        /// <summary>
        /// Data-layer object for all reconciliation reads: the books rows, the filed rows, the tag
        /// and date conditions in RefreshData, and the two detail tables read when a Modified row
        /// is clicked.
        /// </summary>
        BLGSTR1A objBLG1A = new BLGSTR1A();
        /// <summary>
        /// Preferences loader. The constructor and BindcmbMonth each query through it separately,
        /// so the month list works from its own fresh read rather than from objPref.
        /// </summary>
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Replaced in the constructor by whatever the preferences call returns, which may be null.
        /// RefreshData reads iTag from it and the Excel export reads sCompanyName, so a null here
        /// makes those reads throw, and their catch blocks turn that into a message.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();   
        /// <summary>
        /// Filter rows handed back by the filter dialog. Only element 0 is ever read: Filteration
        /// reads its ids and codes, and RefreshData reads its tag value and business type.
        /// </summary>
        List<GSTR1Filter> lstGST1AFilter = new List<GSTR1Filter>();
        /// <summary>
        /// sCustFilterQry carries the fragment built by Filteration into both data calls in
        /// RefreshData. sError is passed by reference to the data calls, so it holds whatever error
        /// text the last call left.
        /// </summary>
        string sCustFilterQry = string.Empty,sError=string.Empty;
        /// <summary>
        /// Set to true after the filter dialog first closes and never set back to false here, so
        /// from then on Filteration builds conditions from the list.
        /// </summary>
        bool bFilter = false;
        /// <summary>
        /// Filed-side detail rows, rebuilt on every Modified-grid click before being narrowed to
        /// one voucher number.
        /// </summary>
        List<GSTRFields> lstGFGST = new List<GSTRFields>();
        /// <summary>
        /// Second detail source for the Modified-grid click, rebuilt and narrowed the same way as
        /// lstGFGST.
        /// </summary>
        List<GSTRFields> lstGFFocus = new List<GSTRFields>();

        #endregion 

        #region "Constructor"

        /// <summary>
        /// Builds the ribbon and the metrics columns, loads preferences, fills the month list,
        /// writes five blank metric rows and builds the four tab grids, in that order. An exception
        /// at any step jumps to the catch, so later steps never run and the screen stays partly
        /// built.
        /// </summary>
        public grdMainGSTR1A(int[] arrActionId)
        {

            try
            {
                // InitializeComponent creates the named controls from markup, so it must come
                // before any call that touches the ribbon, grids or combo.
                InitializeComponent();
                InitializeRibbon();
                // The metrics columns are built here and again after the month list is filled.
                // Each call clears the columns first, so the second call only repeats the work.
                CreateColumnsForFgridSalesmetrics();

                //Step-1
                int iYearID = GetiYearID.iYearID;

                // A null result leaves objPref null; the else branch then shows whatever text the
                // data layer placed in sError.
                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                if (objPref != null)
                {
                    // Missing preferences only show a message. Construction continues and the
                    // month list still loads.
                    if (objPref.iCDId <= 0)
                    {
                        // The message is shown, but objPref is still kept. Later code reads its
                        // tag and company name.
                        FMessageBox.Show("First save gst preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        
                    }
                    // Focus goes to the month combo only when preferences were returned, including
                    // the case where their iCDId is not positive.
                    cmbMonths.Focus();
                }
                else
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    
                }
                //End of Step-1

                BindcmbMonth();

                // Five blank metric rows are shown until the first refresh fills them.
                CreateColumnsForFgridSalesmetrics();
                List<MainGSTR1AReport> saleslst = new List<MainGSTR1AReport>();
                List<MainGSTR1AReport> salesReportlst = new List<MainGSTR1AReport>();
                // Two empty lists send BindFgridSalesMetrics into its both-empty branch, which
                // appends the five labelled rows with blank values.
                BindFgridSalesMetrics(saleslst, salesReportlst);
                // Gives each of the four tab grids its columns and a single blank row. The Refresh
                // handler and DataBindtoAllGrids rebuild them again later.
                CreateColumnsforDataGridViews();

            }
            catch (Exception ex)
            {
                // Reached when any construction step throws; the message is shown, the log line
                // records the constructor name, and the control is returned in whatever state it
                // reached.
                FMessageBox.Show(ex.Message, "Focus8GST",MessageBoxButton.OK,MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] grdMainGSTR1A : " + ex.Message);
                return;
            }
            
        }

        #endregion

        #region "Events Area"
        private void GSTR1A_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] GSTR1A_Loaded : " + ex.Message);
                return;
            }
        }
   
        /// <summary>
        /// Dispatches ribbon clicks by the sender's Name. The sender is cast with as, so a sender
        /// that is not an FButton becomes null and the Name read throws into the outer catch.
        /// </summary>
        private void RBTabGSTR1A_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton btn = sender as FButton;
                switch (btn.Name)
                {
                    case "btnFilter":
                        // The dialog receives the current preferences and the current filter list,
                        // so it can start from the earlier choices; the third argument is passed
                        // as a fixed string.
                        wndMainFilter frmMainFilter = new wndMainFilter(objPref,lstGST1AFilter,"GSTR1");
                        // ShowDialog blocks until the dialog closes, so the list below is read
                        // only after the user is done.
                        frmMainFilter.ShowDialog();

                        // The list returned by the dialog replaces the previous filter. bFilter
                        // stays true afterwards, so every later refresh applies it.
                        lstGST1AFilter = frmMainFilter.lstGSTR1AFilterData;
                        bFilter = true;
                        break;

                    case "btnRefresh":
                        try
                        {
                            // The filter text is rebuilt before the month check, so a refresh that
                            // is later refused still updates sCustFilterQry.
                            if (!Filteration())return;
                            // BindcmbMonth leaves SelectedIndex at -1, so the first refresh after
                            // opening always needs a month picked.
                            if (cmbMonths.SelectedIndex == -1)
                            {
                                FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                cmbMonths.Focus();
                                return;
                            }
                            // Grids are rebuilt empty before reloading, so rows from an earlier
                            // month do not mix with new ones.
                            CreateColumnsforDataGridViews();
                            // RefreshData shows and logs its own errors and returns false; its
                            // result is not used here.
                            RefreshData();
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] RBTabGSTR1A_OnClick : " + ex.Message);
                        }
                        break;

                    case "btnExcel":
                        try
                        {
                            // Holds the first row's number. It stays empty when the grid has zero
                            // rows, but then the check below is skipped entirely.
                            string sVno = string.Empty;
                            MessageBoxResult msgResult = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (msgResult == MessageBoxResult.Yes)
                            {
                                FGrid FGridView = new FGrid();
                                // Export uses the grid of the currently selected tab. An unmatched
                                // tab name leaves a new empty grid.
                                switch ((tcTotalData.SelectedItem as TabItem).Name)
                                {
                                    // The Accepted grid is built without Select and Flag columns,
                                    // so its export has two fewer columns than the three action
                                    // tabs.
                                    case "tabitemAccepted":
                                        FGridView = fgAcceptedData;
                                        break;
                                    case "tabitemRejectedData":
                                        FGridView = fgRejectedData;
                                        break;
                                    case "tabitemModifyData":
                                        FGridView = fgModifiedData;
                                        break;
                                    case "tabitemNewGSTR1A":
                                        FGridView = fgNewGSTR1AData;
                                        break;
                                    default:
                                        break;
                                }
                                // Only the first row's number is tested. Each grid starts with one
                                // blank row, so an empty number means nothing was loaded.
                                if (FGridView.GridRows > 0)
                                {
                                    for (int r = 0; r < FGridView.GridRows; r++)
                                    {
                                        sVno = Convert.ToString(FGridView.GetText(r, "VNo"));
                                        break;
                                    }
                                    // An empty first number stops the export with a message. A
                                    // grid with zero rows bypasses this check and goes straight to
                                    // ExportToExcel.
                                    if (sVno == "")
                                    {
                                        FMessageBox.Show("No Data Available", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                    
                                }
                                // ExportToExcel checks the row count again and shows "Load the
                                // data" for a grid with no rows.
                                ExportToExcel(FGridView);
                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] RBTabGSTR1A_OnClick : " + ex.Message);
                        }
                        break;


                    case "btnClose":
                        {
                            // Closing assumes the screen is hosted directly in an FMDITabItem
                            // inside an FMDITab. Any other host makes these casts throw.
                            FMDITabItem tab = (FMDITabItem)this.Parent;
                            FMDITab tabControl = (FMDITab)((FMDITabItem)this.Parent).Parent;
                            // The tab control removes the item that hosts this screen, taking the
                            // screen out of the tab set.
                            tabControl.RemoveTabItem(tab);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers the filter and close cases and any failure in the name
                // switch itself; the Refresh and Excel cases have their own inner catch blocks.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] RBTabGSTR1A_OnClick : " + ex.Message);
            }
        }

        /// <summary>
        /// Opens a detail dialog for a clicked Modified row, showing line-level rows from two
        /// sources that share the clicked voucher number.
        /// </summary>
        private void fgModifiedData_Click(object sender, FGrid.ClickEventArgs e)
        {

            // Only the row index affects the result; the clicked column does not change what
            // opens.
            int iRow = e.RowIndex, iCol = e.ColumnIndex;
            string stype = Convert.ToString(fgModifiedData.GetText(iRow, "VType"));
            string sDocNo = Convert.ToString(fgModifiedData.GetText(iRow, "VNo"));
            // The detail view opens only for rows with both a type and a number, so the blank
            // starter row is ignored.
            if (!string.IsNullOrWhiteSpace(stype) && !string.IsNullOrWhiteSpace(sDocNo))
            {
                // Both sources are reloaded on every click so that the detail view reflects
                // current data.
                DataTable dt = objBLG1A.GetGSTR1A(iCompId, ref sError);
                // GSTRData reads Vtype, VNo, VDate, GSTIN, BusinessTypes, Item, HSNSAC and the
                // five amounts by name; a missing column makes it show an error and return an
                // empty list.
                lstGFGST = GSTRData(dt);

                // Rows are matched by number alone. Vouchers of different types that share a
                // number appear together.
                List<GSTRFields> lstGFGSTModified = lstGFGST.Where(x => x.VNo == sDocNo).ToList();

                // A null table makes GSTRData's loop throw inside its own try, so that side
                // reaches the dialog as an empty list.
                DataTable dtFocus = objBLG1A.GetFocus(iCompId, ref sError);
                lstGFFocus = GSTRData(dtFocus);

                // Uses the same number-only match as the filed side, so both lists in the dialog
                // cover the same vouchers by number.
                List<GSTRFields> lstGFFocusModified = lstGFFocus.Where(x => x.VNo == sDocNo).ToList();
                // The filed-side rows are passed first and the second source's rows second;
                // ShowDialog keeps this screen blocked until the dialog closes.
                wndGSTR1ADetailedView detailedview = new wndGSTR1ADetailedView(lstGFGSTModified, lstGFFocusModified);
                detailedview.ShowDialog();


            }
        }


        /// <summary>
        /// Writes a one-letter flag into the Flag column of ticked Rejected rows. It needs a
        /// non-blank action text, at least one row with a number and at least one ticked row;
        /// otherwise it returns or shows a message. Only grid cells change here.
        /// </summary>
        private void btnRejectedAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                #region "Rejected Actions"
                // The combo's displayed Text is read rather than a selected item, so any text the
                // combo shows is used as the action.
                var sFlag = cmbRejectedActions.Text;
                if (!string.IsNullOrWhiteSpace(sFlag))
                {
                    // A grid holding only its blank starter row counts as empty, and the handler
                    // then ends without any message.
                    if (!IsEmptyFGrid("VNo", fgRejectedData))
                    {

                        // Only the first character of the chosen action text is stored as the
                        // flag.
                        sFlag = sFlag.Substring(0, 1);
                        // The flag is written only to rows whose Select cell reads as true. An
                        // empty selection shows a message instead.
                        int iRejectedCnt = GetDataGridCheckBoxCheckedCount("Select", fgRejectedData);

                        if (iRejectedCnt == 0 && sFlag == "") { return; }

                        #region Rejected Calualations

                        if (iRejectedCnt == 0)
                        {
                            FMessageBox.Show("Check atleast one checkbox in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            
                        }
                        else
                        {
                            // iicount rises on every row, ticked or not, so it always equals iflag
                            // and the flag lands in the same row whose Select cell was tested.
                            int iicount = 0;
                            for (int iflag = 0; iflag < fgRejectedData.GridRows; iflag++)
                            {
                                // The Select cell text is converted with Convert.ToBoolean, so it
                                // must hold a value that converts to a boolean.
                                Boolean blResult1 = Convert.ToBoolean(fgRejectedData.GetText(iflag, "Select"));
                                if (blResult1)
                                {
                                    fgRejectedData.SetCellText(iicount, "Flag", sFlag);
                                }
                                iicount = iicount + 1;
                            }
                        }
                        #endregion


                    }
                }
                else
                {
                    FMessageBox.Show("Flag selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                #endregion

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] btnRejectedAction_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Same steps as the Rejected handler, applied to the Modified grid and its own action
        /// combo.
        /// </summary>
        private void btnModifyAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                #region "Modified Actions"

                var sFlagModified = cmbModifiedActions.Text;

                if (!string.IsNullOrWhiteSpace(sFlagModified))
                {

                    if (!IsEmptyFGrid("VNo", fgModifiedData))
                    {
                        // Only the first character is kept, as on the Rejected tab. For example,
                        // an item reading "Xyz" stores "X".
                        sFlagModified = sFlagModified.Substring(0, 1);
                        int iModifiedCnt = GetDataGridCheckBoxCheckedCount("Select", fgModifiedData);

                        if (iModifiedCnt == 0 && sFlagModified == ""){ return; }
                        if (iModifiedCnt == 0)
                        {
                            FMessageBox.Show("Check atleast one checkbox in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            
                        }
                        else
                        {
                            // icountModified moves in step with iflag, so each ticked row receives
                            // the flag in its own Flag cell.
                            int icountModified = 0;
                            for (int iflag = 0; iflag < fgModifiedData.GridRows; iflag++)
                            {
                                // A Select cell that Convert.ToBoolean cannot convert throws here;
                                // the catch shows the message, and rows flagged before it keep
                                // their new flag.
                                Boolean blResult1 = Convert.ToBoolean(fgModifiedData.GetText(iflag, "Select"));
                                if (blResult1)
                                {
                                    fgModifiedData.SetCellText(icountModified, "Flag", sFlagModified);
                                }
                                icountModified = icountModified + 1;

                            }
                        }
                    }
                }
                else
                {
                    FMessageBox.Show("Flag selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                #endregion

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] btnModifyAction_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors the other two action handlers for the New GSTR1A grid and its own action combo.
        /// </summary>
        private void btnNewGSTR1AAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                #region "UpTo-date Actions"
                var sFlagnew = cmbNewGSTR1AActions.Text;

                if (!string.IsNullOrWhiteSpace(sFlagnew))
                {
                    if (!IsEmptyFGrid("VNo", fgNewGSTR1AData))
                    {
                        // Like the other tabs, a leading space in the combo text would be stored
                        // as the flag, since only blank text is rejected above.
                        sFlagnew = sFlagnew.Substring(0, 1);
                        int iNewCnt = GetDataGridCheckBoxCheckedCount("Select", fgNewGSTR1AData);
                        if (iNewCnt == 0 && sFlagnew=="") { return; }

                        if (iNewCnt == 0)
                        {
                            FMessageBox.Show("Check atleast one checkbox in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            
                        }
                        else
                        {
                            // The counter tracks the loop index exactly, so the write goes to the
                            // row that was tested.
                            int iicount = 0;
                            for (int iflag = 0; iflag < fgNewGSTR1AData.GridRows; iflag++)
                            {
                                Boolean blResult1 = Convert.ToBoolean(fgNewGSTR1AData.GetText(iflag, "Select"));
                                if (blResult1)
                                {
                                    fgNewGSTR1AData.SetCellText(iicount, "Flag", sFlagnew);
                                }
                                iicount = iicount + 1;
                            }
                        }
                    }
                }
                else
                {
                    FMessageBox.Show("Flag selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                #endregion

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] btnNewGSTR1AAction_Click : " + ex.Message);
            }
        }
       
        #endregion "Events Area"

        #region "Functions Area"

        #region Initializations
        /// <summary>
        /// Builds one ribbon tab with six groups, each holding a single image-and-text button. A
        /// button's name is what RBTabGSTR1A_OnClick switches on.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iTab = 0, iGroup = 0;

                // AddTab returns the tab index that every later group and button call needs, and
                // each AddGroup returns the group index that its button call takes.
                iTab = RBTabGSTR1A.AddTab("GSTR1A");
                // Button names such as btnRefresh must match the case labels in
                // RBTabGSTR1A_OnClick, or clicks are ignored.
                iGroup = RBTabGSTR1A.AddGroup("Refresh", 1, 1, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("Refresh", "btnRefresh", iGroup, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTab);

                iGroup = RBTabGSTR1A.AddGroup("Filter", 1, 1, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("Filter ", "btnFilter", iGroup, "/DradeVel.BL;component/Images/Filter.png", 0, 0, 1, 1, 25, enumTextImageRelation.ImageAboveText, false, false, iTab);

                iGroup = RBTabGSTR1A.AddGroup("Submit", 1, 1, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("Submit", "btnSubmit", iGroup, "/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTab);

                iGroup = RBTabGSTR1A.AddGroup("FileGSTR1A", 1, 1, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("File GSTR1A", "btnNext", iGroup, "/DradeVel.BL;component/Images/upload.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTab);

                iGroup = RBTabGSTR1A.AddGroup("Excel", 1, 1, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("Export to Excel", "btnExcel", iGroup, "/DradeVel.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTab);

                iGroup = RBTabGSTR1A.AddGroup("Close", 1, 2, false, iTab);
                RBTabGSTR1A.AddImageandTextButton("Close", "btnClose", iGroup, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, iTab);

                // The ribbon is converted to a toolbar only after all groups are added.
                RBTabGSTR1A.ConvertToToolBar();
                // The title is set after the toolbar conversion, so it is applied to the converted
                // control.
                RBTabGSTR1A.Title = "  GSTR1A";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] InitializeRibbon : " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds one tab grid from scratch: an optional Select column, thirteen fixed columns,
        /// an optional Flag column, grid options, one blank row and, on action grids, the header
        /// checkbox. bFlag decides the Flag column, while the Select column depends on which grid
        /// object is passed.
        /// </summary>
        private void CreateColumnsForFgridTotalData(FGrid fgTotalData,bool bFlag)
        {

            try
            {

                // Columns are cleared first, so repeated calls do not append duplicate columns.
                fgTotalData.Columns.Clear();

                if (fgTotalData.GridRows > 0)
                {
                    fgTotalData.Columns.Clear();
                }
                GridColumnDetails objColumn = null;
                // Only the three action tabs get the Select column. The Accepted tab has no row
                // selection.
                if (fgTotalData == fgRejectedData || fgTotalData == fgModifiedData || fgTotalData == fgNewGSTR1AData)
                {   
                    GridColumnDetails objSelectColumn = new GridColumnDetails();
                    objSelectColumn.Frozen = false;
                    objSelectColumn.DataPropertyname = "Select";
                    objSelectColumn.HeaderText = "";
                    objSelectColumn.Name = "Select";
                    objSelectColumn.ColumnType = GridColumnType.Check;
                    objSelectColumn.DataType = ColumnDataType.Boolean;
                    objSelectColumn.ColumnAlignment = ColumnAlignment.Center;
                    objSelectColumn.Hidden = false;
                    objSelectColumn.ReadOnly = false;
                    // A width of 35 fits just the checkbox; the header checkbox from AddCheckEAll
                    // is placed over this column by its margin.
                    objSelectColumn.Width = 35;
                    fgTotalData.AddColumnToGrid(objSelectColumn);
                }
                // Name is the key that GetText and SetCellText use elsewhere. It matches
                // DataPropertyname in every column here, and for the date column both are Date
                // while the header reads VDate.
                objColumn = new GridColumnDetails() { HeaderText = "VType", DataPropertyname = "VType", Name = "VType", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "VNo", DataPropertyname = "VNo", Name = "VNo", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "VDate", DataPropertyname = "Date", Name = "Date", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType =ColumnDataType.Date , ReadOnly = true, Width = 150 };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "GSTIN", DataPropertyname = "GSTIN", Name = "GSTIN", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "Customer", DataPropertyname = "Customer", Name = "Customer", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "Business Type", DataPropertyname = "BusinessType", Name = "BusinessType", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                // Amount columns are right-aligned with a decimal data type, and
                // DataBindtoAllGrids fills them with two-decimal text.
                objColumn = new GridColumnDetails() { HeaderText = "Inv Value", DataPropertyname = "InvValue", Name = "InvValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                // The column is named TaxbleValue, and DataBindtoAllGrids writes into it under
                // that spelling from the model's TaxableValue.
                objColumn = new GridColumnDetails() { HeaderText = "Taxble Value", DataPropertyname = "TaxbleValue", Name = "TaxbleValue", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "CGST", DataPropertyname = "CGST", Name = "CGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "SGST", DataPropertyname = "SGST", Name = "SGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "IGST", DataPropertyname = "IGST", Name = "IGST", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "Cess", DataPropertyname = "Cess", Name = "Cess", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                // Status holds the single status letter that decided which grid the row went to,
                // so a narrow width of 80 is enough.
                objColumn = new GridColumnDetails() { HeaderText = "Status", DataPropertyname = "Status", Name = "Status", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 80, ReadOnly = true };
                fgTotalData.AddColumnToGrid(objColumn);
                // The Flag column exists only when bFlag is true. The Apply buttons write into it.
                if (bFlag)
                {
                    objColumn = new GridColumnDetails() { HeaderText = "Flag", DataPropertyname = "Flag", Name = "Flag", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true };
                    fgTotalData.AddColumnToGrid(objColumn);
                }
                // Rows come from code through AddRowToGrid, while the user may still delete rows;
                // a deleted row returns only when the next refresh rebuilds the grid.
                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                // Each grid starts with one blank row. Code that counts or checks rows must skip
                // rows with an empty number.
                fgTotalData.GridRows = 1;

                if (fgTotalData == fgRejectedData || fgTotalData == fgModifiedData || fgTotalData == fgNewGSTR1AData)
                {   
                    // The select-all checkbox is added only where a Select column exists.
                    AddCheckEAll(fgTotalData);
                }
                // DataBind comes last, after the columns, options, starter row and header checkbox
                // are all in place.
                fgTotalData.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] CreateColumnsForFgridTotalData : " + ex.Message);
            }
        }
        
        /// <summary>
        /// A single field holds the header checkbox. It is replaced each time a grid is built, and
        /// the handlers choose the grid from the selected tab.
        /// </summary>
        System.Windows.Controls.CheckBox chkE = null;
        /// <summary>
        /// Creates a new header checkbox for one action grid, places it over that grid and wires
        /// both state handlers to it.
        /// </summary>
        private void AddCheckEAll(FGrid fgTotal)
        {
            chkE = new System.Windows.Controls.CheckBox();
            chkE.Visibility = Visibility.Visible;
            chkE.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chkE.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // The checkbox takes the same name as the Select column it controls.
            chkE.Name = "Select";
            // The left margin of 40 places the checkbox over the Select column, just after the
            // serial-number header.
            chkE.Margin = new Thickness() { Left = 40, Top = 5, Right = 0, Bottom = 0 };

            fgTotal.Children.Add(chkE);
            // Both events call SelectUnselectAllInGrid, which reads IsChecked to decide between
            // ticking and clearing.
            chkE.Checked += new RoutedEventHandler(chkE_Checked);
            chkE.Unchecked += new RoutedEventHandler(chkE_Unchecked);
        }


        /// <summary>
        /// Runs when a header checkbox is ticked. The Accepted tab and any other tab fall to the
        /// default case, and nothing changes.
        /// </summary>
        void chkE_Checked(object sender, RoutedEventArgs e)
        {
            // The target grid comes from the active tab, not from the checkbox that raised the
            // event.
            switch ((tcTotalData.SelectedItem as TabItem).Name)
            {
                case "tabitemRejectedData":
                    #region "Rejected Grid"
                    SelectUnselectAllInGrid(fgRejectedData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                case "tabitemModifyData":
                    #region "Modified Grid"
                    SelectUnselectAllInGrid(fgModifiedData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                case "tabitemNewGSTR1A":
                    #region "New GSTR1A Grid"
                    SelectUnselectAllInGrid(fgNewGSTR1AData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                default:
                    break;
            } 
        }

        /// <summary>
        /// Same dispatch as chkE_Checked; the shared routine reads the checkbox state, so ticking
        /// and clearing follow one code path.
        /// </summary>
        void chkE_Unchecked(object sender, RoutedEventArgs e)
        {
            switch ((tcTotalData.SelectedItem as TabItem).Name)
            {
                case "tabitemRejectedData":
                    #region "Rejected Grid"
                    SelectUnselectAllInGrid(fgRejectedData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                case "tabitemModifyData":
                    #region "Modified Grid"
                    SelectUnselectAllInGrid(fgModifiedData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                case "tabitemNewGSTR1A":
                    #region "New GSTR1A Grid"
                    SelectUnselectAllInGrid(fgNewGSTR1AData, sender as System.Windows.Controls.CheckBox);
                    #endregion
                    break;
                default:
                    break;
            } 
        }

        /// <summary>
        /// Writes 1 or 0 into the Select cell of every row that has a voucher number, depending on
        /// the header checkbox state. Errors are shown and logged, and rows written before the
        /// failure keep their new value.
        /// </summary>
        private void SelectUnselectAllInGrid(FGrid fgv, System.Windows.Controls.CheckBox chk)
        {
            try
            {
                // An indeterminate state (null) matches neither branch and changes nothing.
                if (chk.IsChecked == true)
                {
                    for (int index = 0; index < fgv.GridRows; index++)
                    {
                        string sCheckVoc = Convert.ToString(fgv.GetText(index,"VNo"));
                        // Rows without a number are skipped, so the blank starter row is never
                        // selected.
                        if (sCheckVoc != "")
                        {
                            // The starter row keeps whatever Select value it had, since its empty
                            // number fails the test above.
                            fgv.SetCellText(index, "Select", 1);
                        }
                    }
                }
                else if (chk.IsChecked == false)
                {
                    for (int index = 0; index < fgv.GridRows; index++)
                    {
                        string sCheckVoc = Convert.ToString(fgv.GetText(index, "VNo"));
                        if (sCheckVoc != "")
                        {
                            fgv.SetCellText(index, "Select", 0);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] SelectUnselectAllInGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds all four tab grids: the Accepted grid without a Flag column, the three action
        /// grids with one. It runs at construction, before every refresh, and in DataBindtoAllGrids
        /// on both the data and the empty branch.
        /// </summary>
        private void CreateColumnsforDataGridViews()
        {
            try
            {

                #region Step 1

                CreateColumnsForFgridTotalData(fgAcceptedData, false);
                CreateColumnsForFgridTotalData(fgRejectedData, true);
                CreateColumnsForFgridTotalData(fgModifiedData, true);
                // The New GSTR1A grid is built last, so after this call chkE refers to that grid's
                // header checkbox.
                CreateColumnsForFgridTotalData(fgNewGSTR1AData,true);
                #endregion
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] CreateColumnsforDataGridViews : " + ex.Message);
                return ;
            }

        }

        /// <summary>
        /// Rebuilds the three metrics columns: a label column, books totals and filed totals. No
        /// rows are added here; callers append or write the five rows afterwards.
        /// </summary>
        private void CreateColumnsForFgridSalesmetrics()
        {
            try
            {
                fgSalesMetrics.Columns.Clear();

                if (fgSalesMetrics.GridRows > 0)
                {
                    fgSalesMetrics.Columns.Clear();
                }
                GridColumnDetails objColumn = null;
                // The label column has an empty header and an empty Name, while the SetCellText
                // calls address it as "Name".
                objColumn = new GridColumnDetails() { HeaderText = "", DataPropertyname = "Name", Name = "", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgSalesMetrics.AddColumnToGrid(objColumn);
                // Books totals go in the left amount column and filed totals in the right one;
                // BindFgridSalesMetrics fills them in that order.
                objColumn = new GridColumnDetails() { HeaderText = "Sales as per Books", DataPropertyname = "SalesperBooks", Name = "SalesperBooks", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 180 };
                fgSalesMetrics.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails() { HeaderText = "Sales Uploaded (GSTR-1A)", DataPropertyname = "SalesGSTR1A", Name = "SalesGSTR1A", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 200 };
                fgSalesMetrics.AddColumnToGrid(objColumn);
                fgSalesMetrics.AllowUserToAddRows = false;
                fgSalesMetrics.AllowUserToDeleteRows = true;
                fgSalesMetrics.CellSelection = true;
                fgSalesMetrics.RowHeaderVisible = true;
                fgSalesMetrics.ShowSerialNumber = true;
                fgSalesMetrics.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] CreateColumnsForFgridSalesmetrics : " + ex.Message);
            }

        }


        /// <summary>
        /// Writes the same five labelled blank rows that BindFgridSalesMetrics writes for two empty
        /// lists, guarded here by an empty grid.
        /// </summary>
        private void BindFgridSalesMetrics1()
        {
            try
            {
                // Index i labels row i, so the list must keep exactly five entries in step with
                // the five-row loops.
                List<string> sHederText = new List<string> { "Taxable Value", "CGST", "SGST", "IGST", "Cess" };
                List<string> sTaxAmount = new List<string>();
                List<string> sTaxableValue = new List<string>();

                if (fgSalesMetrics.GridRows <= 0)
                {
                    // Writes five labelled blank rows, but only when the grid has no rows yet.
                    for (int i = 0; i < 5; i++)
                    {
                        fgSalesMetrics.AddRowToGrid();
                        fgSalesMetrics.SetCellText(i, "Name", sHederText[i]);
                        fgSalesMetrics.SetCellText(i, "SalesperBooks", "");
                        fgSalesMetrics.SetCellText(i, "SalesGSTR1A", ""); ;
                    }
                }
               


            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] BindFgridSalesMetrics1 : " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the month combo with month-year strings from a start month up to the current
        /// month, or up to the end of the accounting year when the next year's preferences row
        /// exists. The start is July 2017 by default, or April of the year in the first four
        /// characters of the accounting year.
        /// </summary>
        private void  BindcmbMonth()
        {
            try
            {
                BL_Registry objBLReg = new BL_Registry();
                List<string> sMonth = new List<string>();

                //Step-1
                int iYearID = GetiYearID.iYearID;
                string sAccountingYear = string.Empty, sCurrentMonthYear = string.Empty;
                // bAmended is true when the next year has no preferences row; bYearIDPresent
                // records that the loop has crossed December at least once.
                bool bAmended = false, bYearIDPresent = false;

                //Step-2
                int iYear = 2017;
                // The default start applies when preferences are missing or the accounting year
                // reads 2017; any other year moves the start to April of that year.
                int iMonth = 7;
                // Preferences are read again here rather than taken from objPref, so this list
                // reflects the stored values at this call.
                GSTPreferences objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);

                if (objGSTPref != null)
                {
                    // A null accounting year, or one shorter than four characters, throws in
                    // Substring; the catch then returns before ItemsSource is set, leaving the
                    // combo empty.
                    sAccountingYear = objGSTPref.sAccountingYear;
                    // The first four characters of the accounting year are taken as the start
                    // year. For example, "2018-19" gives 2018.
                    sAccountingYear = sAccountingYear.Substring(0, 4);

                    if (sAccountingYear != "2017")
                    {
                        // Convert.ToInt32 parses the four characters, so text that is not a number
                        // throws into the same catch.
                        iYear = Convert.ToInt32(sAccountingYear);
                        iMonth = 4;
                    }
                }

                //Step-4
                int iNextYearID = iYearID + 1;
                // The query returns 1 only when exactly one preferences row exists for the
                // following year id. Otherwise it returns 0.
                string sQry = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iNextYearID;
                // GetData runs the query text for this company. A null result skips the check and
                // leaves bAmended false, which is treated as next-year preferences being present.
                DataSet dsresult = objBLReg.GetData(sQry, ref sError, iCompId);

                if (dsresult != null)
                {
                    // A result with zero rows also leaves bAmended false, just like a null result.
                    if (dsresult.Tables[0].Rows.Count > 0)
                        bAmended = Convert.ToInt32(dsresult.Tables[0].Rows[0][0]) > 0 ? false : true;

                    if (bAmended)
                    {
                        // Even without next-year preferences, the list never starts before July
                        // 2017.
                        if (iYear < 2017)
                        {
                            iYear = 2017;
                            iMonth = 7;
                        }
                    }
                }

                //Step-6
                while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sCurrentMonthYear)
                {
                    // With next-year preferences present, listing stops at April after the year
                    // rolls over. For example, a 2018 start with next-year preferences gives April
                    // 2018 through March 2019 only.
                    if (!bAmended && (bYearIDPresent && iMonth == 4))
                        break;

                    // Month names come from the current culture, the same way the loop condition
                    // builds its text, so both compare in one format, such as "April" followed by
                    // the year.
                    sCurrentMonthYear = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + iYear.ToString();

                    // Each entry is added before the stop checks, so the month that triggers a
                    // stop is always in the list.
                    sMonth.Add(sCurrentMonthYear);

                    // This inner break ends the list on the current month even when the outer text
                    // comparison has not matched.
                    if (DateTime.Now.Year <= Convert.ToInt32(iYear))
                    {
                        // Example: starting April of year Y with no next-year row, and today in
                        // May of Y+1, the list runs April Y through May Y+1 and this break ends it
                        // after May. When the start is in the current year at or after this month,
                        // the list holds only the start month.
                        if (DateTime.Now.Month <= iMonth)
                            break;
                    }

                    // The month advances only after the current one is listed and checked, so the
                    // loop builds consecutive months with no gaps.
                    iMonth = iMonth + 1;
                    // When the month wraps past December, the year advances and the rollover is
                    // recorded for the April stop above.
                    if (iMonth == 13)
                    {
                        iMonth = 1;
                        iYear = iYear + 1;
                        bYearIDPresent = true;
                    }
                }
                
                // The combo is bound to a new list on each call; RefreshData later reads the
                // chosen entry back as text.
                cmbMonths.ItemsSource = sMonth;
                // No month is preselected, so Refresh must reject an empty selection.
                cmbMonths.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] BindcmbMonth : " + ex.Message);
                return;
            }
        }

        #endregion Initializations
        #region Methods

        /// <summary>
        /// Turns the first filter row into an SQL fragment stored in sCustFilterQry. It returns
        /// false only when an exception occurs, and the Refresh handler then stops before loading.
        /// </summary>
        private bool Filteration()
        {

            try
            {
                //Step-1
                string sFilterQry = string.Empty;
                // Until the filter dialog has been closed once, only the two-space placeholder is
                // stored, whatever the list holds.
                if (bFilter)
                {
                    //Step-2
                    if (lstGST1AFilter != null)
                    {
                        // Only element 0 is read, so any further elements in the list have no
                        // effect.
                        if (lstGST1AFilter.Count > 0)
                        {
                            //Step-5
                            if (lstGST1AFilter[0].Customer > 0)
                            {
                                // Each fragment begins with " and " so that it can be appended to
                                // an existing WHERE clause in the data layer.
                                sFilterQry = sFilterQry + " and d.iBookNo=" + lstGST1AFilter[0].Customer;
                            }

                            //Step-6: 
                            if (lstGST1AFilter[0].Product > 0)
                            {
                                // For example, Customer 12 and Product 7 give " and d.iBookNo=12
                                // and TIN.iProduct=7", which is then wrapped in a leading and a
                                // trailing space.
                                sFilterQry = sFilterQry + " and TIN.iProduct=" + lstGST1AFilter[0].Product;
                            }  

                            //Step-7 :
                            if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].GSTIN))
                            {
                                // Single quotes are doubled so that a quote inside the text does
                                // not end the SQL literal.
                                sFilterQry = sFilterQry + " and ua.GSTIN='" + lstGST1AFilter[0].GSTIN.Replace("'", "''") + "'";
                            }
                            if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].HSNSACCode))
                            {
                                // The code gets the same quote doubling as the GSTIN above. For
                                // example, the text A'B becomes A''B inside the quotes.
                                sFilterQry = sFilterQry + " and up.hsn_sc='" + lstGST1AFilter[0].HSNSACCode.Replace("'", "''") + "'";
                            }
                        }
                    }
                    //Step-8
                    sCustFilterQry = " " + sFilterQry + " ";
                }
                else
                {
                    // Without a filter, two spaces are passed so that the query text still has a
                    // separator.
                    sCustFilterQry = "  ";
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] Filteration : " + ex.Message);
                return false;
            }
            // True is returned both with and without a filter, so the caller goes on to the month
            // check.
            return true;
        }

        /// <summary>
        /// Clears the counts, builds the date and tag conditions, loads both sides and distributes
        /// the rows. Any error shows a message and returns false.
        /// </summary>
        private bool RefreshData()
        {
            // Each step below runs in order: clear totals, build conditions, load and group the
            // books side, load the filed side, then bind. An exception at any step skips the rest.
            try
            {
                //Step-1
                txtTotInvBooks.Clear();
                // All four summary boxes are cleared first, so a failed load leaves them empty
                // rather than showing the previous month's counts.
                txtTotInvGSTR1A.Clear();
                txtMismatchedInv.Clear();
                txtMismatchedCustomers.Clear();

                //Step-2
                string sSEDatesQry = string.Empty, sTagQry = string.Empty, sGSTRVTypeQry = string.Empty,sVnoFilter=string.Empty;
                // A null or empty filter list leaves sTagQry empty, so no tag condition is added.
                if (lstGST1AFilter != null)
                {
                    //Step-3
                    if (lstGST1AFilter.Count() > 0)
                    {
                        //Step-4
                        if (lstGST1AFilter[0].TagVal != -1 && lstGST1AFilter[0].TagVal > 0)
                        {
                            // GetTagQry receives the tag field from preferences and the chosen tag
                            // value; a TagVal of 0 or less, including -1, gives no tag condition.
                            sTagQry = objBLG1A.GetTagQry(objPref.iTag, lstGST1AFilter[0].TagVal);
                        }
                        else
                        {
                            sTagQry = "";
                        }
                    }
                    else
                        sTagQry = "";

                }

                // Spaces are removed from the month text before the date range is built. For
                // example, "April 2018" becomes "April2018".
                sSEDatesQry = objBLG1A.GetSEDatesQry(cmbMonths.Text.Replace(" ",""));

                List<MainGSTR1AReport> lstMGRFocus = new List<MainGSTR1AReport>(); 
                // The books side is loaded with the date range, the tag field, the tag condition
                // and the Filteration fragment. A null return throws at the first LINQ call below,
                // and the catch reports it.
                lstMGRFocus = objBLG1A.GetDradeVelR1AData(iCompId, sSEDatesQry, objPref.iTag, sTagQry, sCustFilterQry, ref sError);

                if (lstGST1AFilter != null)
                {
                    if (lstGST1AFilter.Count() > 0)
                    {
                        // Business type is filtered in memory after loading, not inside the SQL
                        // fragment.
                        if(!string.IsNullOrWhiteSpace(lstGST1AFilter[0].BusinessType))
                        lstMGRFocus = lstMGRFocus.Where(x => x.BusinessType == lstGST1AFilter[0].BusinessType).ToList();

                    }
                }

                // The grouping key is voucher type plus number, so lines that share a number but
                // differ in type stay as separate rows.
                var lstMGREgovResult = new List<MainGSTR1AReport>();

                // One row per voucher type and number. Header fields come from the first line, and
                // amounts are summed. For example, two lines of one invoice with taxable values
                // 1000 and 500 become a single row with 1500.
                lstMGREgovResult =  lstMGRFocus.GroupBy(d =>  new {d.VType, d.VNo }).Select(g => new MainGSTR1AReport
                {

                    VType = g.First().VType,
                    VNo = g.First().VNo,
                    VDate = g.First().VDate,
                    iTag = g.First().iTag,
                    GSTIN = g.First().GSTIN,
                    CustomerVendor = g.First().CustomerVendor,
                    BusinessType = g.First().BusinessType,
                    InvValue = g.Sum(s => s.InvValue),
                    TaxableValue = g.Sum(s => s.TaxableValue),
                    CGST = g.Sum(s => s.CGST),
                    SGST = g.Sum(s => s.SGST),
                    IGST = g.Sum(s => s.IGST),
                    Cess = g.Sum(s => s.Cess),
                    TaxAmount = g.Sum(s => s.TaxAmount),
                    Flag = g.First().Flag,
                    Status = g.First().Status
                }).ToList();

                List<MainGSTR1AReport> lstMainGSTR1Afiledata = new List<MainGSTR1AReport>(); ;
                // The filed side uses the same date range and filter fragment but no tag
                // condition, and its rows are not grouped.
                lstMainGSTR1Afiledata = objBLG1A.GetGSTR1AData(iCompId, sSEDatesQry, sCustFilterQry, ref sError);

                if (lstGST1AFilter != null)
                {
                    if (lstGST1AFilter.Count() > 0)
                    {
                        // The same business type filter is applied to the filed data, so both
                        // sides are compared on equal terms.
                        if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].BusinessType))
                            lstMainGSTR1Afiledata = lstMainGSTR1Afiledata.Where(x => x.BusinessType == lstGST1AFilter[0].BusinessType).ToList();
                    }
                }
                //Get   Accepted, Rejected and Modified Data
                DataBindtoAllGrids(lstMainGSTR1Afiledata, lstMGREgovResult);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST",MessageBoxButton.OK,MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] RefreshData : " + ex.Message);
                return false;
            }
            // True is returned after DataBindtoAllGrids, whose own catch shows binding errors, so
            // true only means that loading reached the binding step.
            return true;
        }

        /// <summary>
        /// Always returns true without loading anything.
        /// </summary>
        private bool RefreshData1()
        {



            return true;
        }

        /// <summary>
        /// lstGSTR1A is the filed data and lstFGSTR1A is the grouped books data. Each filed row is
        /// placed in a tab by its status.
        /// </summary>
        private void DataBindtoAllGrids(List<MainGSTR1AReport> lstGSTR1A, List<MainGSTR1AReport> lstFGSTR1A)
        {
            DataTable dtFG = null;
            // Each grid has its own counter because SetCellText needs that grid's row index, which
            // differs from the position in the filed list.
            int iAcceptedCount = 0,iRejectedCount=0,iModifiedCount=0, iNewGSTR1ACount = 0;

            try
            {
                // The grids are rebuilt only when either side has data. Otherwise the empty branch
                // below rebuilds them.
                if (lstFGSTR1A.Count > 0 || lstGSTR1A.Count > 0)
                {
                    // Each grid is rebuilt with its single blank row before any rows are appended
                    // below.
                    CreateColumnsforDataGridViews();

                    //Not done and match data seperate
                    var lstNewGSTR = lstGSTR1A.Where(x => x.Status == "N").ToList();
                    // Rows with status "N" are split off first, so the match filter below applies
                    // only to the other statuses.
                    var lstMatched = lstGSTR1A.Where(x => x.Status != "N").ToList();
                    // When no row has a status other than "N", the else branch keeps only the "N"
                    // rows and clears the books side.
                    if (lstMatched.Count() > 0)
                    {
                        // From here lstGSTR1A holds only the non-"N" rows, and the two filters
                        // narrow it further before the "N" rows are added back.
                        lstGSTR1A = lstMatched;
                        // Keeps only filed rows that have a books row with the same GSTIN, number,
                        // date, taxable value and tax amount. A change to any of these five fields
                        // moves an invoice out of the comparison.
                        lstGSTR1A = lstGSTR1A.Where(p1 => lstFGSTR1A.Any(p2 => p2.GSTIN == p1.GSTIN && p2.VNo == p1.VNo && p2.TaxAmount == p1.TaxAmount && p2.VDate == p1.VDate && p2.TaxableValue == p1.TaxableValue)).ToList();
                        // This filters the books list against the already-filtered filed list, not
                        // the original one. After these two lines, both lists hold only invoices
                        // found on both sides.
                        lstFGSTR1A = lstFGSTR1A.Where(p1 => lstGSTR1A.Any(p2 => p2.GSTIN == p1.GSTIN && p2.VNo == p1.VNo && p2.TaxAmount == p1.TaxAmount && p2.VDate == p1.VDate && p2.TaxableValue == p1.TaxableValue)).ToList();

                        if (lstNewGSTR.Count() > 0)
                        {
                            // "N" rows are appended after the match filter, so they are never
                            // tested against the books. They always reach the New GSTR1A tab.
                            lstGSTR1A.AddRange(lstNewGSTR);
                        }
                    }
                    else
                    {
                        // With no matched-status rows, the books list is emptied. The metrics then
                        // show zero book totals and the books count shows 0.
                        lstGSTR1A = new List<MainGSTR1AReport>();
                        // After this line the "N" list is the only filed data, so the metrics
                        // compare filed "N" totals with zero book totals.
                        lstFGSTR1A = new List<MainGSTR1AReport>();
                        lstGSTR1A = lstNewGSTR;
                    }

                }

                // False when the filed list is empty after the split. That covers both inputs
                // being empty, and also filed rows that existed but neither matched the books nor
                // had status "N"; both cases go to the else branch below.
                if (lstGSTR1A.Count() > 0)
                {
                    // Sorting by number keeps the tab rows in voucher-number order, whatever order
                    // the data layer returned.
                    lstGSTR1A = lstGSTR1A.OrderBy(p => p.VNo).ToList();
                    // The books list goes first and the filed list second, matching the parameter
                    // order of BindFgridSalesMetrics.
                    BindFgridSalesMetrics(lstFGSTR1A, lstGSTR1A);

                    
                    // The filed count includes the appended "N" rows. The books count covers
                    // matched rows only.
                    txtTotInvGSTR1A.Text = Convert.ToString(lstGSTR1A.Count());
                    // Because both lists come from the mutual filter above, this count can be
                    // lower than the number of invoices the books query returned.
                    txtTotInvBooks.Text = Convert.ToString(lstFGSTR1A.Count());

                    // Each status letter goes to its own grid, with its own running row index.
                    // Rows with any other status are counted above but shown in no tab.
                    for (int iCount = 0; iCount < lstGSTR1A.Count(); iCount++)
                    {
                        // Status strings are compared exactly, so a lower-case or padded letter
                        // matches no grid.
                        if (lstGSTR1A[iCount].Status == "A")
                        {
                            // Writing starts at index 0, the starter row, after AddRowToGrid has
                            // run. The grid therefore keeps one blank row beyond the rows written,
                            // which is the row that other code skips by its empty number.
                            fgAcceptedData.AddRowToGrid();
                            fgAcceptedData.SetCellText(iAcceptedCount, "VType", lstGSTR1A[iCount].VType);
                            fgAcceptedData.SetCellText(iAcceptedCount, "VNo", lstGSTR1A[iCount].VNo);
                            // The date is written from VDate as it comes, without formatting,
                            // unlike the amounts.
                            fgAcceptedData.SetCellText(iAcceptedCount, "Date", lstGSTR1A[iCount].VDate);
                            fgAcceptedData.SetCellText(iAcceptedCount, "GSTIN", lstGSTR1A[iCount].GSTIN);
                            fgAcceptedData.SetCellText(iAcceptedCount, "Customer", lstGSTR1A[iCount].CustomerVendor);
                            fgAcceptedData.SetCellText(iAcceptedCount, "BusinessType", lstGSTR1A[iCount].BusinessType);
                            // F02 with the invariant culture always gives a dot and two decimals.
                            // For example, 1234.5 becomes "1234.50".
                            fgAcceptedData.SetCellText(iAcceptedCount, "InvValue", Convert.ToDouble(lstGSTR1A[iCount].InvValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "TaxbleValue", Convert.ToDouble(lstGSTR1A[iCount].TaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "CGST", Convert.ToDouble(lstGSTR1A[iCount].CGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "SGST", Convert.ToDouble(lstGSTR1A[iCount].SGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "IGST", Convert.ToDouble(lstGSTR1A[iCount].IGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "Cess", Convert.ToDouble(lstGSTR1A[iCount].Cess).ToString("F02", CultureInfo.InvariantCulture));
                            fgAcceptedData.SetCellText(iAcceptedCount, "Status", lstGSTR1A[iCount].Status);
                            iAcceptedCount = iAcceptedCount + 1;
                            
                        }
                        else if (lstGSTR1A[iCount].Status == "R")
                        {

                            // The Rejected block repeats the Accepted writes with its own counter;
                            // its Select and Flag cells are left for the header checkbox and the
                            // action button.
                            fgRejectedData.AddRowToGrid();
                            fgRejectedData.SetCellText(iRejectedCount, "VType", lstGSTR1A[iCount].VType);
                            fgRejectedData.SetCellText(iRejectedCount, "VNo", lstGSTR1A[iCount].VNo);
                            fgRejectedData.SetCellText(iRejectedCount, "Date", lstGSTR1A[iCount].VDate);
                            fgRejectedData.SetCellText(iRejectedCount, "GSTIN", lstGSTR1A[iCount].GSTIN);
                            fgRejectedData.SetCellText(iRejectedCount, "Customer", lstGSTR1A[iCount].CustomerVendor);
                            fgRejectedData.SetCellText(iRejectedCount, "BusinessType", lstGSTR1A[iCount].BusinessType);
                            fgRejectedData.SetCellText(iRejectedCount, "InvValue", Convert.ToDouble(lstGSTR1A[iCount].InvValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "TaxbleValue", Convert.ToDouble(lstGSTR1A[iCount].TaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "CGST", Convert.ToDouble(lstGSTR1A[iCount].CGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "SGST", Convert.ToDouble(lstGSTR1A[iCount].SGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "IGST", Convert.ToDouble(lstGSTR1A[iCount].IGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "Cess", Convert.ToDouble(lstGSTR1A[iCount].Cess).ToString("F02", CultureInfo.InvariantCulture));
                            fgRejectedData.SetCellText(iRejectedCount, "Status", lstGSTR1A[iCount].Status);
                            iRejectedCount = iRejectedCount + 1;
                        }
                        else if (lstGSTR1A[iCount].Status == "M")
                        {

                            // Modified rows are also the rows whose click opens the detail dialog,
                            // which matches on the VNo written here.
                            fgModifiedData.AddRowToGrid();
                            fgModifiedData.SetCellText(iModifiedCount, "VType", lstGSTR1A[iCount].VType);
                            fgModifiedData.SetCellText(iModifiedCount, "VNo", lstGSTR1A[iCount].VNo);
                            fgModifiedData.SetCellText(iModifiedCount, "Date", lstGSTR1A[iCount].VDate);
                            fgModifiedData.SetCellText(iModifiedCount, "GSTIN", lstGSTR1A[iCount].GSTIN);
                            fgModifiedData.SetCellText(iModifiedCount, "Customer", lstGSTR1A[iCount].CustomerVendor);
                            fgModifiedData.SetCellText(iModifiedCount, "BusinessType", lstGSTR1A[iCount].BusinessType);
                            fgModifiedData.SetCellText(iModifiedCount, "InvValue", Convert.ToDouble(lstGSTR1A[iCount].InvValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "TaxbleValue", Convert.ToDouble(lstGSTR1A[iCount].TaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "CGST", Convert.ToDouble(lstGSTR1A[iCount].CGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "SGST", Convert.ToDouble(lstGSTR1A[iCount].SGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "IGST", Convert.ToDouble(lstGSTR1A[iCount].IGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "Cess", Convert.ToDouble(lstGSTR1A[iCount].Cess).ToString("F02", CultureInfo.InvariantCulture));
                            fgModifiedData.SetCellText(iModifiedCount, "Status", lstGSTR1A[iCount].Status);
                            iModifiedCount = iModifiedCount + 1;
                        }

                        else if (lstGSTR1A[iCount].Status == "N")
                        {

                            // Rows with status "N" reach this grid without being checked against
                            // the books, as set up above.
                            fgNewGSTR1AData.AddRowToGrid();
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "VType", lstGSTR1A[iCount].VType);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "VNo", lstGSTR1A[iCount].VNo);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "Date", lstGSTR1A[iCount].VDate);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "GSTIN", lstGSTR1A[iCount].GSTIN);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "Customer", lstGSTR1A[iCount].CustomerVendor);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "BusinessType", lstGSTR1A[iCount].BusinessType);
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "InvValue", Convert.ToDouble(lstGSTR1A[iCount].InvValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "TaxbleValue", Convert.ToDouble(lstGSTR1A[iCount].TaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "CGST", Convert.ToDouble(lstGSTR1A[iCount].CGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "SGST", Convert.ToDouble(lstGSTR1A[iCount].SGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "IGST", Convert.ToDouble(lstGSTR1A[iCount].IGST).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "Cess", Convert.ToDouble(lstGSTR1A[iCount].Cess).ToString("F02", CultureInfo.InvariantCulture));
                            fgNewGSTR1AData.SetCellText(iNewGSTR1ACount, "Status", lstGSTR1A[iCount].Status);
                            iNewGSTR1ACount = iNewGSTR1ACount + 1;

                        }
                    }

                }
                else
                {
                    // The metrics columns are rebuilt before the rows are reset, so the blank rows
                    // written next land in a fresh column set.
                    CreateColumnsForFgridSalesmetrics();
                    List<MainGSTR1AReport> saleslst = new List<MainGSTR1AReport>();
                    List<MainGSTR1AReport> salesReportlst = new List<MainGSTR1AReport>();
                    // The metrics source and rows are cleared so that the blank rows written next
                    // do not stack on old ones.
                    fgSalesMetrics.DataSource = null;
                    fgSalesMetrics.GridRows = 0;
                    // Both lists are empty here, so BindFgridSalesMetrics takes its both-empty
                    // branch and appends five labelled blank rows to the zero-row grid.
                    BindFgridSalesMetrics(salesReportlst,saleslst);
                    // This message appears after the grids are reset. The tabs are left with only
                    // their blank starter row.
                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    // The two counts are cleared again after the message, since the non-empty
                    // branch may have been skipped before they were set.
                    txtTotInvGSTR1A.Clear();
                    txtTotInvBooks.Clear();
                    // When either side had data, the tab grids were already rebuilt at the top;
                    // this call also covers the case where neither side did.
                    CreateColumnsforDataGridViews();
                    
                }



            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] DataBindtoAllGrids : " + ex.Message);
            }
        }

        /// <summary>
        /// The first list holds the books rows and the second the filed rows. Each side is totalled
        /// across five amounts.
        /// </summary>
        private void BindFgridSalesMetrics(List<MainGSTR1AReport> lstFGSTR1A, List<MainGSTR1AReport> lstGSTR1A)
        {
            try
            {
                List<string> sHederText = new List<string> { "Taxable Value","CGST", "SGST", "IGST","Cess"};
                List<string> sTaxAmount = new List<string>();
                List<string> sTaxableValue = new List<string>();

                // When both lists are empty, five labelled rows with blank values are written and
                // the totals step is skipped.
                if (lstFGSTR1A.Count <= 0 && !(lstGSTR1A.Count > 0))
                {
                    // Rows are appended with AddRowToGrid before being written, so this branch
                    // depends on callers having reset the grid's rows; the empty branch of
                    // DataBindtoAllGrids does this by setting GridRows to 0.
                    for (int i = 0; i < 5; i++)
                    {
                        fgSalesMetrics.AddRowToGrid();
                        fgSalesMetrics.SetCellText(i, "Name", sHederText[i]);
                        fgSalesMetrics.SetCellText(i, "SalesperBooks", "");
                        fgSalesMetrics.SetCellText(i, "SalesGSTR1A", "");
                    }
                    return;
                }
                else
                {
                    // The filed-side totals in these five variables are collected in the loop that
                    // follows.
                    decimal dcTaxableValue = 0;
                    decimal dcCGST = 0;
                    decimal dcSGST = 0;
                    decimal dcIGST=0;
                    decimal dcCess=0;
                    

                    // Both totals use decimal arithmetic, so summing many two-decimal amounts adds
                    // no rounding drift.
                    for (int i = 0; i < lstGSTR1A.Count; i++)
                    {
                        // For example, filed taxable values 1000.00 and -250.00 sum to 750.00
                        // before formatting.
                        dcTaxableValue = dcTaxableValue + Convert.ToDecimal(lstGSTR1A[i].TaxableValue);
                        dcCGST = dcCGST + Convert.ToDecimal(lstGSTR1A[i].CGST);
                        dcSGST = dcSGST + Convert.ToDecimal(lstGSTR1A[i].SGST);
                        dcIGST = dcIGST + Convert.ToDecimal(lstGSTR1A[i].IGST);
                        dcCess = dcCess + Convert.ToDecimal(lstGSTR1A[i].Cess);

                    }

                    // The books-side totals in these five variables are collected in the second
                    // loop, which follows the same pattern.
                    decimal dcTaxableValueFocus = 0;
                    decimal dcCGSTFocus = 0;
                    decimal dcSGSTFocus = 0;
                    decimal dcIGSTFocus = 0;
                    decimal dcCessFocus = 0;
                    for (int i = 0; i < lstFGSTR1A.Count; i++)
                    {
                        dcTaxableValueFocus = dcTaxableValueFocus + Convert.ToDecimal(lstFGSTR1A[i].TaxableValue);
                        dcCGSTFocus = dcCGSTFocus + Convert.ToDecimal(lstFGSTR1A[i].CGST);
                        dcSGSTFocus = dcSGSTFocus + Convert.ToDecimal(lstFGSTR1A[i].SGST);
                        dcIGSTFocus = dcIGSTFocus + Convert.ToDecimal(lstFGSTR1A[i].IGST);
                        dcCessFocus = dcCessFocus + Convert.ToDecimal(lstFGSTR1A[i].Cess);

                    }

                    //Taxable Value, CGST, SGST, IGST, Cess
                    sTaxAmount.Add(Math.Abs(dcTaxableValueFocus).ToString("F02", CultureInfo.InvariantCulture));
                    // Each total is shown as an absolute value, so a net of -120.50 displays as
                    // 120.50 with no sign.
                    sTaxAmount.Add(Math.Abs(dcCGSTFocus).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxAmount.Add(Math.Abs(dcSGSTFocus).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxAmount.Add(Math.Abs(dcIGSTFocus).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxAmount.Add(Math.Abs(dcCessFocus).ToString("F02", CultureInfo.InvariantCulture));
                    

                    // sTaxableValue collects the filed-side totals in the same five-item order,
                    // while sTaxAmount above holds the books-side totals.
                    sTaxableValue.Add(Math.Abs(dcTaxableValue).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxableValue.Add(Math.Abs(dcCGST).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxableValue.Add(Math.Abs(dcSGST).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxableValue.Add(Math.Abs(dcIGST).ToString("F02", CultureInfo.InvariantCulture));
                    sTaxableValue.Add(Math.Abs(dcCess).ToString("F02", CultureInfo.InvariantCulture));

                    // Columns are rebuilt before the five rows are written, so values from an
                    // earlier refresh do not remain.
                    CreateColumnsForFgridSalesmetrics();
                    for (int i = 0; i < 5; i++)
                    {
                        // Index i pairs label i with books total i and filed total i, so the three
                        // lists must keep the same order.
                        fgSalesMetrics.SetCellText(i, "Name", sHederText[i]);
                        fgSalesMetrics.SetCellText(i, "SalesperBooks", sTaxAmount[i]);
                        fgSalesMetrics.SetCellText(i, "SalesGSTR1A",sTaxableValue[i]);
                    }

                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] BindFgridSalesMetrics : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when no row has a non-empty value in the given column, including a grid
        /// with zero rows.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FGrid Fgview)
        {
            string  sVocNo = string.Empty;
            for (int r = 0; r < Fgview.GridRows; r++)
            {
                sVocNo = Convert.ToString(Fgview.GetText(r, dataPropertyName));
                // The test uses IsNullOrEmpty rather than a whitespace check, so a value made only
                // of spaces counts as present.
                if (!string.IsNullOrEmpty(sVocNo))
                {
                    return false;
                }

            }
            return true;

        }

        /// <summary>
        /// Counts rows whose cell converts to true. The blank starter row must also convert, or the
        /// count throws.
        /// </summary>
        private int GetDataGridCheckBoxCheckedCount(string dataPropertyName,FGrid FGridview)
        {
            int iCnt = 0;

            for (int r = 0; r < FGridview.GridRows; r++)
            {
                // Example: ticks on rows 0 and 2 of a four-row grid give a count of 2, provided
                // every Select cell converts to a boolean.
                bool bResult = Convert.ToBoolean(FGridview.GetText(r, dataPropertyName));
                if (bResult)
                {
                    iCnt = iCnt + 1;
                }

            }
            return iCnt;
        }

        /// <summary>
        /// Turns a detail table into field records. Any error shows a message and returns an empty list.
        /// </summary>
        private List<GSTRFields> GSTRData(DataTable DtData)
        {
            try
            {
                List<GSTRFields> lstGFData = new List<GSTRFields>();                
                // These holders are declared outside the loop. When a column is present its value
                // is replaced on every row; when absent, the initial value stays for all rows.
                string sCustomerVendor = string.Empty, sStatus = string.Empty, sFlag = string.Empty;
                string sBillNo = string.Empty, sBillDate = string.Empty;
                bool bSelect = false;
                for (int iCount = 0; iCount < DtData.Rows.Count; iCount++)
                {
                    // Optional columns are read only when present. When a column is absent, its
                    // field keeps its initial empty string or false.
                    if (DtData.Columns.Contains("CustomerVendor")) sCustomerVendor = Convert.ToString(DtData.Rows[iCount]["CustomerVendor"]);
                    if (DtData.Columns.Contains("Status")) sStatus = Convert.ToString(DtData.Rows[iCount]["Status"]);
                    if (DtData.Columns.Contains("Flag")) sFlag = Convert.ToString(DtData.Rows[iCount]["Flag"]);
                    // A DBNull in Select makes Convert.ToBoolean throw, and the catch then returns
                    // an empty list for the whole table.
                    if (DtData.Columns.Contains("Select")) bSelect = Convert.ToBoolean(DtData.Rows[iCount]["Select"]);
                    if (DtData.Columns.Contains("BillNo")) sBillNo = Convert.ToString(DtData.Rows[iCount]["BillNo"]);
                    if (DtData.Columns.Contains("BillDate")) sBillDate = Convert.ToString(DtData.Rows[iCount]["BillDate"]);

                    // Required columns are read by name with no presence check; the type column is
                    // read as Vtype and the business type as BusinessTypes.
                    lstGFData.Add(new GSTRFields
                    {
                        Vtype = Convert.ToString(DtData.Rows[iCount]["Vtype"]),
                        VNo = Convert.ToString(DtData.Rows[iCount]["VNo"]),
                        VDate = Convert.ToString(DtData.Rows[iCount]["VDate"]),
                        BillNo = sBillNo,
                        BillDate = sBillDate,
                        GSTIN = Convert.ToString(DtData.Rows[iCount]["GSTIN"]),
                        CustomerVendor = sCustomerVendor,
                        BusinessType = Convert.ToString(DtData.Rows[iCount]["BusinessTypes"]),
                        Item = Convert.ToString(DtData.Rows[iCount]["Item"]),
                        HSNSAC = Convert.ToString(DtData.Rows[iCount]["HSNSAC"]),
                        InvValue = Convert.ToDecimal(DtData.Rows[iCount]["InvValue"]),
                        TaxableValue = Convert.ToDecimal(DtData.Rows[iCount]["TaxableValue"]),
                        CGST = Convert.ToDecimal(DtData.Rows[iCount]["CGST"]),
                        SGST = Convert.ToDecimal(DtData.Rows[iCount]["SGST"]),
                        IGST = Convert.ToDecimal(DtData.Rows[iCount]["IGST"]),
                        Cess = Convert.ToDecimal(DtData.Rows[iCount]["Cess"]),
                        Status = sStatus,
                        Flag = sFlag,
                        Select = bSelect

                    });
                }
                return lstGFData;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] GSTRData : " + ex.Message);
                // An empty list is returned on any error, so callers cannot tell a failed
                // conversion from a table with no rows.
                return new List<GSTRFields>();
            }

        }
        /// <summary>
        /// Writes the given grid into a new Excel workbook: three merged title rows, a header on
        /// row 5 and data from row 6, with one cell per grid column. Every grid row and column is
        /// copied in order, including any Select or Flag column and any row with no number.
        /// </summary>
        private void ExportToExcel(FGrid FGridView)
        {
            try
            {
                if (FGridView != null)
                {
                    if (FGridView.GridRows > 0)
                    {
                        // The column count sets the width of each merged title row, so the titles
                        // span exactly the exported columns.
                        int cols = FGridView.Columns.Count;
                        // Excel is made visible at once, so the user sees the sheet fill and keeps
                        // it open afterwards.
                        Excel.Application excelApp = new Excel.Application();
                        // Workbooks.Add with Type.Missing creates a workbook from Excel's default
                        // template.
                        Excel.Workbook workbook = excelApp.Workbooks.Add(Type.Missing);
                        excelApp.Visible = true;
                        Excel.Worksheet activeWorksheet1 = (Excel.Worksheet)workbook.Sheets["Sheet1"];
                        activeWorksheet1 = (Excel.Worksheet)workbook.ActiveSheet;
                        // Rows 1 to 3 are merged across all columns for the company name, tab
                        // title and month. Row 4 is left empty.
                        activeWorksheet1.Range[activeWorksheet1.Cells[1, 1], activeWorksheet1.Cells[1, cols]].Merge();
                        Excel.Range cr;
                        cr = activeWorksheet1.Range[activeWorksheet1.Cells[1, 1], activeWorksheet1.Cells[1, cols]];
                        cr.FormulaR1C1 = objPref.sCompanyName;
                        cr.HorizontalAlignment = 3;
                        cr.VerticalAlignment = 1;
                        cr.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        cr.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        cr.Font.Size = 12;
                        cr.Font.Underline = false;
                        activeWorksheet1.Range[activeWorksheet1.Cells[2, 1], activeWorksheet1.Cells[2, cols]].Merge();
                        cr = activeWorksheet1.Range[activeWorksheet1.Cells[2, 1], activeWorksheet1.Cells[2, cols]];
                        // The second title row takes the selected tab's Header, so it names the
                        // tab being exported.
                        cr.FormulaR1C1 = (tcTotalData.SelectedItem as TabItem).Header;
                        cr.HorizontalAlignment = 3;
                        cr.VerticalAlignment = 1;
                        cr.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        cr.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        cr.Font.Size = 12;
                        cr.Font.Underline = false;
                        activeWorksheet1.Range[activeWorksheet1.Cells[3, 1], activeWorksheet1.Cells[3, cols]].Merge();
                        cr = activeWorksheet1.Range[activeWorksheet1.Cells[3, 1], activeWorksheet1.Cells[3, cols]];
                        // The third title row takes the month exactly as the combo displays it.
                        cr.FormulaR1C1 = cmbMonths.Text;
                        cr.HorizontalAlignment = 3;
                        cr.VerticalAlignment = 1;
                        cr.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        cr.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        cr.Font.Size = 12;
                        cr.Font.Underline = false;

                        // create column headerdetail headertext position,color,font etc  

                        int i = 0;
                        // Excel cells are 1-based while grid columns are 0-based, so i trails j by
                        // one. Headers go on row 5.
                        for (int j = 1; j <= FGridView.Columns.Count; j++)
                        {
                            cr = activeWorksheet1.Cells[5, j] as Microsoft.Office.Interop.Excel.Range;
                            cr.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                            cr.Font.Size = 12;
                            cr.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin,
                              Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                            // Header text comes from the grid's column objects by position, so the
                            // Select column exports with an empty header.
                            activeWorksheet1.Cells[5, j] = FGridView.Columns[i].HeaderText;
                            i++;
                        }
                        // Data starts on row 6, below the header row.
                        int Datarow = 6;
                        int columnnumber = 0;
                        // Every grid row is written, including the blank row left after the data.
                        for (int j = 0; j < FGridView.GridRows; j++)
                        {
                            columnnumber = 0;
                            for (int i1 = 1; i1 <= FGridView.Columns.Count; i1++)
                            {
                                cr = activeWorksheet1.Cells[Datarow, i1] as Microsoft.Office.Interop.Excel.Range;
                                cr.Font.Size = 12;
                                cr.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin,
                                  Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                                // Every cell is written as text taken from the grid by column
                                // position.
                                activeWorksheet1.Cells[Datarow, i1] = Convert.ToString(FGridView.GetText(j, columnnumber));
                                activeWorksheet1.Cells[Datarow, i1 + 3].NumberFormat = "#,##0.00";
                                columnnumber++;
                            }
                            Datarow++;
                        }
                        Excel.Range entireSheet = activeWorksheet1.UsedRange;
                        // Columns are auto-sized after all cells are written so that widths fit
                        // the final content.
                        entireSheet.Columns.AutoFit();
                        // The worksheet is released before the workbook, and the workbook before
                        // the application.
                        releaseobject(activeWorksheet1);
                        releaseobject(workbook);
                        // Excel itself stays visible and open for the user after these wrappers
                        // are released.
                        releaseobject(excelApp);
                    }
                    else
                    {
                        FMessageBox.Show("Load the data", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
              
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1A] ExportToExcel : " + ex.Message);
            }
        }

        /// <summary>
        /// Releases a COM wrapper. The finally block forces a collection each time, even after a
        /// failed release.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                // ReleaseComObject lowers the wrapper's reference count on the COM object;
                // GC.Collect in the finally block then runs once per released object, three times
                // per export.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                // Setting the parameter to null affects only this local copy, not the caller's
                // variable.
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                // A failed release shows the full exception text and writes no log line, unlike
                // the other catch blocks on this screen.
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);

            }
            finally
            {
                GC.Collect();
            }
        }
        #endregion


        #endregion

        
    }
}

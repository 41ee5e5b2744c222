/*
 * Handles the OK, Close and ribbon buttons and cell edits of a GST returns screen built as a
 * partial Grid class. btnOk_Click validates the selection combos, resolves the GSTIN, company name
 * and state code, and turns the year and month or quarter text into a date range and return
 * period. It packs these into a StatuatoryReturns object kept in the shared field
 * _Statuatoryreturns, then either shows one of the return grids with its ribbon or offers an Excel
 * or JSON export. RBTab_OnClick dispatches ribbon clicks by button name, and the bEdited flag set
 * in tbl_CellEditEnding decides whether going back asks to save. tbl_CellEditEnding forces locked
 * cells to zero and normalises count and amount entries on commit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Datastructs = Focus.Common.DataStructs;
using TranDataStructs = Focus.Transactions.DataStructs;
using MstDataStructs = Focus.Masters.DataStructs;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Runs in a fixed order: mandatory checks, GSTIN and state resolution, building the
        /// criteria object, computing the date range, then the action picked by cmbOutput (0
        /// display, 1 Excel, 2 JSON). Any exception, including conversion errors from the combo
        /// text, is caught at the end, shown and logged.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Mandatory Validation Check
                // Set from cmbOutput.SelectedIndex later but not read again in this method.
                Int32 iEGSTTab = 0;
                // The tag picker is required only when the preferences carry a tag index of zero
                // or more; a SelectedID of zero or less counts as nothing chosen.
                if (objPref.iTag > -1)
                {
                    if (foptMultyEntiyTag.SelectedID <= 0)
                    {
                        FMessageBox.Show(lblMultyentity.Content?.ToString() + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptMultyEntiyTag.Focus();
                        return;
                    }
                }
                // Each check stops at the first empty combo, shows a message and moves focus
                // there, so at most one error is reported per click.
                if (cmbYear.SelectedIndex == -1)
                {
                    FMessageBox.Show("Year selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbYear.Focus();
                    return;
                }
                if (cmbReportRange.SelectedIndex == -1)
                {
                    FMessageBox.Show("Report range is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbReportRange.Focus();
                    return;
                }
                if (cmbMQY.SelectedIndex == -1)
                {
                    FMessageBox.Show("Month/Quarter selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbMQY.Focus();
                    return;
                }
                if (cmbTypeofReturn.SelectedIndex == -1)
                {
                    FMessageBox.Show("Type of Return selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbTypeofReturn.Focus();
                    return;
                }
                if (cmbOutput.SelectedIndex == -1)
                {
                    FMessageBox.Show("Output selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbOutput.Focus();
                    return;
                }

                #endregion

                // With a tag, the GSTIN, state code and company name all come from the selected
                // tag master; without one they come straight from the preferences.
                if (objPref.iTag > -1)
                {
                    bool bGroup = false;
                    decimal dAggregateTurnOverLFY = 0;
                    decimal dAggregateTurnOverAprJun = 0;
                    // Both lookups write to the same bGroup, so the value left after this line is
                    // whatever the state lookup below sets. dAggregateTurnOverLFY and
                    // dAggregateTurnOverAprJun are read here but not used afterwards in this method.
                    sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref bGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                    iPrefPOSCode = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref bGroup, ref sError);
                    // Only the GSTIN is checked; an empty result stops the click before any report
                    // is built, and the company name is fetched only after this check passes.
                    if (string.IsNullOrEmpty(sGSTIN))
                    {
                        FMessageBox.Show("Selected tag (" + foptMultyEntiyTag.Text + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        foptMultyEntiyTag.Focus1();
                        return;
                    }
                    sComapnyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
                }
                else
                {
                    sComapnyName = objPref.sCompanyName;
                    sGSTIN = objPref.sGSTIN;
                    // An empty state code becomes 0; a non-numeric one makes Convert.ToInt32
                    // throw, which the outer catch reports.
                    iPrefPOSCode = string.IsNullOrEmpty(objPref.sStateCode) == true ? 0 : Convert.ToInt32(objPref.sStateCode);
                }

                // A separate shipping address master id is passed on only when shipping details
                // are 1, that master id is positive and its GSTIN validation flag is on; in every
                // other case 0 is passed.
                int iMasterId = 0;
                if(objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN)
                {
                    iMasterId = objPref.iShipAddIsASeperateMaster;
                }

                iEGSTTab = cmbOutput.SelectedIndex;
                string sRetrPrd = string.Empty;
                // Collects everything the grids and exports need: preferences, tag id and texts,
                // year, range, period, return type, state code and shipping master id.
                var statuatoryreturns = new StatuatoryReturns();
                statuatoryreturns.Preferences = objPref;
                statuatoryreturns.iTagMasterId = foptMultyEntiyTag.SelectedID;
                statuatoryreturns.sTagName = lblMultyentity.Content.ToString();
                statuatoryreturns.sTag = foptMultyEntiyTag.Text;
                statuatoryreturns.sYear = cmbYear.Text;
                statuatoryreturns.sDateOption = cmbReportRange.Text;
                statuatoryreturns.sMonthQuarterFY = cmbMQY.Text;
                statuatoryreturns.sTypeofReturn = cmbTypeofReturn.Text;
                statuatoryreturns.iPrefPOSCode = iPrefPOSCode;
                statuatoryreturns.iShipAddIsASeperateMaster = iMasterId;
                
                // Both dates stay 0 and the period stays empty when the range index is neither 0
                // nor 1 or the quarter text matches no case below.
                int iFromDate = 0; int iToDate = 0;
                // Range index 0 is a single month. The year text is split on '-' and the first
                // three letters of the month text, lowercased, give the month number.
                if (cmbReportRange.SelectedIndex == 0)
                {
                    var arrYear = cmbYear.Text.Split(new char[] { '-' });
                    var smonth = objBLGen.GetMonthNum(cmbMQY.Text.ToLower().Substring(0, 3));
                    // A month number above 3 takes the first year of the pair and 1 to 3 takes the
                    // second, e.g. with 2019-2020 a month of 7 gives 2019 and a month of 2 gives
                    // 2020.
                    iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-" + smonth + "-" + arrYear[Convert.ToInt32(smonth) > 3 ? 0 : 1]));
                    // The last day comes from DateTime.DaysInMonth on the chosen year, e.g. month
                    // 2 of 2020 gives 29, so the range ends on the true month end.
                    iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate(DateTime.DaysInMonth(Convert.ToInt32(arrYear[Convert.ToInt32(smonth) > 3 ? 0 : 1]), Convert.ToInt32(smonth)).ToString() + "-" + smonth + "-" + arrYear[Convert.ToInt32(smonth) > 3 ? 0 : 1]));
                    // The return period is the month value as returned followed by the chosen
                    // year, with no separator.
                    sRetrPrd = smonth + arrYear[Convert.ToInt32(smonth) > 3 ? 0 : 1];
                }
                else if (cmbReportRange.SelectedIndex == 1)
                {
                    // Range index 1 is a quarter: quarters 1 to 3 use the first year of the pair,
                    // and each period string is the quarter's closing month plus that year, e.g.
                    // Quarter 2 of 2019-2020 gives 01-07-2019 to 30-09-2019 and 092019.
                    var arrYear = cmbYear.Text.Split(new char[] { '-' });
                    switch (cmbMQY.Text)
                    {
                        case "Quarter 1":
                            iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-04-" + arrYear[0]));
                            iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("30-06-" + arrYear[0]));
                            sRetrPrd = "06" + arrYear[0];
                            break;
                        case "Quarter 2":
                            iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-07-" + arrYear[0]));
                            iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("30-09-" + arrYear[0]));
                            sRetrPrd = "09" + arrYear[0];
                            break;
                        case "Quarter 3":
                            iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-10-" + arrYear[0]));
                            iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-12-" + arrYear[0]));
                             sRetrPrd = "12" + arrYear[0];
                            break;
                        // Quarter 4 runs January to March, so it switches to the second year, e.g.
                        // 2019-2020 gives 01-01-2020 to 31-03-2020 and 032020.
                        case "Quarter 4":
                            iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-01-" + arrYear[1]));
                            iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-03-" + arrYear[1]));
                            sRetrPrd = "03" + arrYear[1];
                            break;
                    }
                }
                statuatoryreturns.iFromDate = iFromDate;
                statuatoryreturns.iToDate = iToDate;
                statuatoryreturns.sRetPrd = sRetrPrd;

                // The PMT type index is only carried for the GST PMT-08 return; every other return
                // type gets -1.
                if (cmbTypeofReturn.Text == "GST PMT-08")
                {
                    statuatoryreturns.iTypeofPMTReturn = cmbPMTtype.SelectedIndex;
                }
                else
                {
                    statuatoryreturns.iTypeofPMTReturn = -1;
                }

                // Display hides the selection panel and shows exactly one return grid. Types 3 and
                // 6 share grdSahajSugam, 4 and 7 share its Annexure1 grid, and 5 and 8 share its
                // Annexure2 grid.
                if (cmbOutput.SelectedIndex == 0) //Display
                {
                    _Statuatoryreturns = statuatoryreturns;
                    grdMain.Visibility = System.Windows.Visibility.Hidden;

                    grdNormal.Visibility = cmbTypeofReturn.SelectedIndex == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdNormalAnnexure1.Visibility = cmbTypeofReturn.SelectedIndex == 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdNormalAnnexure2.Visibility = cmbTypeofReturn.SelectedIndex == 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdSahajSugam.Visibility = cmbTypeofReturn.SelectedIndex == 3 || cmbTypeofReturn.SelectedIndex == 6 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdSahajSugamAnnexure1.Visibility = cmbTypeofReturn.SelectedIndex == 4 || cmbTypeofReturn.SelectedIndex == 7 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdSahajSugamAnnexure2.Visibility = cmbTypeofReturn.SelectedIndex == 5 || cmbTypeofReturn.SelectedIndex == 8 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    grdPMT.Visibility = cmbTypeofReturn.SelectedIndex == 9 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    // Each type loads its ribbon tab; annexure types also reset their tabs to the
                    // first page, the SahajSugam annexures bind their table names first, and the
                    // annexure 2 types collapse the matching results panel.
                    switch (cmbTypeofReturn.SelectedIndex)
                        {
                        case 0:
                                InitializeRibbon(RBTabNormal);
                                this.bNoramlScroll = false;
                                break;
                            case 1:
                                InitializeRibbon(RBTabNormalAnnexure1);
                                tabMainAnn1.SelectedIndex = 0;
                                tabTSSWDWAnn1.SelectedIndex = 0;
                                break;
                            case 2:
                                InitializeRibbon(RBTabNormalAnnexure2);
                                tabMainAnn2.SelectedIndex = 0;
                                tabTSSWDWAnn2.SelectedIndex = 0;
                                cpMatchingResults.IsExpanded = false;
                                break;
                            case 3:
                                InitializeRibbon(RBTabSahajSugam);
                            break;
                            case 4:
                                InitializeRibbon(RBTabSahajSugamAnnexure1);
                            BindSahajSugamANX1TableNames();
                            tabSahajSugamMainAnn1.SelectedIndex = 0;
                            tabSahajSugamTSSWDWAnn1.SelectedIndex = 0;
                                break;
                            case 5:
                                InitializeRibbon(RBTabSahajSugamAnnexure2);
                            BindSahajSugamANX2TableNames();
                            tabSahajSugamMainAnn2.SelectedIndex = 0;
                            tabSahajSugamTSSWDWAnn2.SelectedIndex = 0;
                            cpSahajSugamMatchingResults.IsExpanded = false;
                            break;
                            case 6:
                                InitializeRibbon(RBTabSahajSugam);
                                break;
                            case 7:
                                InitializeRibbon(RBTabSahajSugamAnnexure1);
                            BindSahajSugamANX1TableNames();
                            tabSahajSugamMainAnn1.SelectedIndex = 0;
                            tabSahajSugamTSSWDWAnn1.SelectedIndex = 0;
                            break;
                            case 8:
                                InitializeRibbon(RBTabSahajSugamAnnexure2);
                            BindSahajSugamANX2TableNames();
                            tabSahajSugamMainAnn2.SelectedIndex = 0;
                            tabSahajSugamTSSWDWAnn2.SelectedIndex = 0;
                            cpSahajSugamMatchingResults.IsExpanded = false;
                            break;
                            case 9:
                                InitializeRibbon(RBTabPMT);
                                break;
                        }
                     
                    // Runs after the criteria object is stored, so the grids are built for the
                    // selection just validated.
                    CreateGrids(cmbTypeofReturn.SelectedIndex);
                }
                else if (cmbOutput.SelectedIndex == 1) //Export
                {
                    // The Excel output acts only for return types 1 and 2; any other type falls
                    // through with no grid built and no prompt.
                    if (cmbTypeofReturn.SelectedIndex == 1 || cmbTypeofReturn.SelectedIndex == 2)
                        {
                            _Statuatoryreturns = statuatoryreturns;
                            // The grids are built before the prompt, so they exist even when the
                            // user answers No.
                            CreateGrids(cmbTypeofReturn.SelectedIndex);

                            string sSelectedPath = string.Empty;

                            var messageBoxResult = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                ExportToExcel();
                            }
                    }
                }
                else if (cmbOutput.SelectedIndex == 2) //Export
                {
                    // The JSON output acts only for return types 0, 1, 2 and 9; other types do
                    // nothing.
                    if (cmbTypeofReturn.SelectedIndex == 0 || cmbTypeofReturn.SelectedIndex == 1 ||cmbTypeofReturn.SelectedIndex == 2 || cmbTypeofReturn.SelectedIndex == 9)
                    {
                        _Statuatoryreturns = statuatoryreturns;
                        CreateGrids(cmbTypeofReturn.SelectedIndex);
                        string sSelectedPath = string.Empty;

                        var messageBoxResult = FMessageBox.Show("Do you want to export report to the Json?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (messageBoxResult == MessageBoxResult.Yes)
                        {
                           ExportToJson();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown and also appended to the UI log with a timestamp and the
                // handler name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] btnOk_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the screen by removing its hosting tab; this needs Parent to be an FMDITabItem
        /// inside an FMDITab, otherwise the casts throw and, with no try/catch here, the exception
        /// leaves the handler.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem tbItem = (FMDITabItem)Parent;
            FMDITab tabControl = (FMDITab)((FMDITabItem)Parent).Parent;
            tabControl.RemoveTabItem(tbItem);
        }


        #region Ribbon buttons click.

        /// <summary>
        /// Dispatches ribbon clicks by the sender's Name. A sender that is not an FButton becomes
        /// null and the Name access throws, which the outer catch reports; names with no case are
        /// ignored.
        /// </summary>
        private void RBTab_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                var button = sender as FButton;
                switch (button.Name)
                {
                    case "btnBack":
                        {
                            // The selection panel is shown and every return grid hidden before the
                            // unsaved-data question is asked.
                            grdMain.Visibility = System.Windows.Visibility.Visible;
                            grdNormal.Visibility = System.Windows.Visibility.Hidden;
                            grdNormalAnnexure1.Visibility = System.Windows.Visibility.Hidden;
                            grdNormalAnnexure2.Visibility = System.Windows.Visibility.Hidden;
                            grdSahajSugam.Visibility = System.Windows.Visibility.Hidden;
                            grdSahajSugamAnnexure1.Visibility = System.Windows.Visibility.Hidden;
                            grdSahajSugamAnnexure2.Visibility = System.Windows.Visibility.Hidden;
                            grdPMT.Visibility = System.Windows.Visibility.Hidden;
                        // bEdited is set by tbl_CellEditEnding when a value is typed; only then is
                        // the user asked whether to save.
                        if (bEdited)
                        {
                            var messageBoxResult = FMessageBox.Show("You will loose the data you have entered, Do you want to update the Data?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                var res = this.SaveEditFields();
                                // A failed save ends the handler here; a successful save or a No
                                // answer falls through to break.
                                if (!res) return;
                            }
                        }
                        break;
                        }
                    case "btnSaveData":
                        {
                            // Each button case has its own try/catch so the log line names the
                            // button that failed.
                            try
                            {
                                this.SaveEditFields();
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns]RBTab_OnClick: btnSaveData : " + ex.Message);
                            }
                            break;
                        }
                    case "btnExport":
                        {
                            try
                            {
                                string sSelectedPath = string.Empty;

                                var messageBoxResult = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (messageBoxResult == MessageBoxResult.Yes)
                                {
                                    ExportToExcel();
                                }
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns]RBTab_OnClick: btnExport : " + ex.Message);
                            }

                            break;
                        }
                    case "btnGenerateJSON":
                        {
                            try
                            {
                                string sSelectedPath = string.Empty;

                                var messageBoxResult = FMessageBox.Show("Do you want to export report to the Json?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (messageBoxResult == MessageBoxResult.Yes)
                                {
                                    ExportToJson();
                                }
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns]RBTab_OnClick: btnGenerateJSON : " + ex.Message);
                            }

                            break;
                        }
                    case "btnReconcile":
                        {
                            try
                            {
                                string sSelectedPath = string.Empty;
                                string sFileName = string.Empty;

                                // The import dialog gets empty file and path strings and mode 1;
                                // it is shown modally only if it has not already flagged itself
                                // closed.
                                var wndImportFile = new wndImportFile("", sFileName, sSelectedPath, 1);
                                if (!wndImportFile.bClose) wndImportFile.ShowDialog();

                                // Cancelling leaves the whole handler, so none of the matching
                                // result grids below are rebuilt or expanded.
                                if (wndImportFile.bCancel)
                                {
                                    return;
                                }

                                // Rebuilds the four matching result grids, normal and SahajSugam
                                // versions of the 3a3b and 3a3g tables, each with the same four
                                // columns.
                                FGridCreationM(this.fgMR3a3b, new List<string>() {  "MatchingResult1", "NumberofRecords1", "MatchingResult2", "NumberofRecords2"  });
                                FGridCreationM(this.fgMR3a3g, new List<string>() { "MatchingResult1", "NumberofRecords1", "MatchingResult2", "NumberofRecords2" });
                                FGridCreationM(this.fgMR3a3bSahajSugam, new List<string>() {  "MatchingResult1", "NumberofRecords1", "MatchingResult2", "NumberofRecords2"  });
                                FGridCreationM(this.fgMR3a3gSahajSugam, new List<string>() { "MatchingResult1", "NumberofRecords1", "MatchingResult2", "NumberofRecords2" });

                                // Four fixed result rows pair a match category with a mismatch
                                // category; every count starts at 0.
                                List<MatchingResults> lstMRDataList = new List<MatchingResults> { new MatchingResults() { MatchingResult1 = "Matched", NumberofRecords1 = 0, MatchingResult2 = "Mis Matched", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Exact match", NumberofRecords1 = 0, MatchingResult2 = "Unmatched", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Partial match", NumberofRecords1 = 0, MatchingResult2 = "Not in Accounts", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Probable match", NumberofRecords1 = 0, MatchingResult2 = "Available in Accounts", NumberofRecords2 = 0 }};

                                // One list feeds both the normal and the SahajSugam 3a3b grid.
                                this.BindDataintoFGrids(this.fgMR3a3b, lstMRDataList);
                                this.BindDataintoFGrids(this.fgMR3a3bSahajSugam, lstMRDataList);
                                // Counted from zero, indices 1 and 3 are the positions of
                                // NumberofRecords1 and NumberofRecords2 in the column list, so the
                                // count columns are shaded.
                                fgMR3a3b.SetColumnColor(1, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3b.SetColumnColor(3, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3bSahajSugam.SetColumnColor(1, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3bSahajSugam.SetColumnColor(3, System.Windows.Media.Brushes.LightBlue);

                                // A second list with the same rows is built for the 3a3g grids, so
                                // they are not bound to the 3a3b list.
                                List<MatchingResults> lstMRDataList1 = new List<MatchingResults> { new MatchingResults() { MatchingResult1 = "Matched", NumberofRecords1 = 0, MatchingResult2 = "Mis Matched", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Exact match", NumberofRecords1 = 0, MatchingResult2 = "Unmatched", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Partial match", NumberofRecords1 = 0, MatchingResult2 = "Not in Accounts", NumberofRecords2 = 0 },
                                    new MatchingResults() { MatchingResult1 = "Probable match", NumberofRecords1 = 0, MatchingResult2 = "Available in Accounts", NumberofRecords2 = 0 }};

                                BindDataintoFGrids(this.fgMR3a3g, lstMRDataList1);
                                this.BindDataintoFGrids(this.fgMR3a3gSahajSugam, lstMRDataList1);
                                fgMR3a3g.SetColumnColor(1, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3g.SetColumnColor(3, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3gSahajSugam.SetColumnColor(1, System.Windows.Media.Brushes.LightBlue);
                                fgMR3a3gSahajSugam.SetColumnColor(3, System.Windows.Media.Brushes.LightBlue);

                                // Both matching result panels are expanded so the results are
                                // visible on whichever return grid is showing.
                                cpMatchingResults.IsExpanded = true;
                                cpSahajSugamMatchingResults.IsExpanded = true;
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns]RBTab_OnClick: btnReconcile : " + ex.Message);
                            }
                            break;
                        }
                    case "btnSettings":
                        {
                            try
                            {
                                // Opens the reconciliation settings window modally with mode 1;
                                // the handler waits until it closes.
                                var wndMatchingTolerance = new wndReconciliationSettings(1);
                                wndMatchingTolerance.ShowDialog();
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns]RBTab_OnClick: btnSettings : " + ex.Message);
                            }
                            break;
                        }
                    // These two buttons are accepted and do nothing here.
                    case "btnAnnexure1":
                        {
                            break;
                        }
                    case "btnAnnexure2":
                        {
                            break;
                        }
                    case "btnClose":
                        {
                            // Same tab removal as btnClose_Click, but a failed cast here is caught
                            // and logged by the outer catch.
                            FMDITabItem tbItem = (FMDITabItem)Parent;
                            FMDITab tabControl = (FMDITab)((FMDITabItem)Parent).Parent;
                            tabControl.RemoveTabItem(tbItem);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] RBTab_OnClick : " + ex.Message);
            }
        }

        #endregion



        #region Data Grid cell end edit event.

        /// <summary>
        /// On a committed edit of a bound numeric column, applies per-grid rules that force locked
        /// cells to 0, clears invalid or zero counts, and formats amounts. A cancelled edit or a
        /// column that is not a DataGridBoundColumn is left alone.
        /// </summary>
        private void tbl_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var dataGridBoundColumn = e.Column as DataGridBoundColumn;

                    if (dataGridBoundColumn != null)
                    {
                        var rowIndex = e.Row.GetIndex();
                        // The column is identified by its binding path; a binding that is not a
                        // Binding gives null here and the resulting exception is caught below.
                        string columnName = (dataGridBoundColumn.Binding as System.Windows.Data.Binding).Path.Path;

                        // Only these amount and count columns are handled; edits to any other
                        // column pass through unchanged.
                        if (columnName == "InvoiceValue" || columnName == "TaxableValue" || columnName == "IGST" || 
                            columnName == "CGST" || columnName == "SGSTUTGST" || columnName == "Cess" ||
                            columnName == "ReverseCharge" || columnName == "OtherthanReverseCharge" || columnName == "TaxCess"
                            || columnName == "Interest" || columnName == "LateFee"
                            || columnName == "Tax" || columnName == "Interest"
                            || columnName == "Penalty" || columnName == "Fee" || columnName == "Other" || columnName == "Total"
                            || columnName == "Value" || columnName == "Totaltax"|| columnName == "Integratedtax" || columnName == "Centraltax" || columnName == "StateUTtax"
                            || columnName =="NoofInvoices" || columnName == "NumberofRecords"
                            || columnName == "TaxPayableRC" || columnName == "TaxPayableOtherRC"
                            || columnName == "TaxAlreadyPaidRC" || columnName == "TaxAlreadyPaidOtherRC"
                            || columnName == "AdjNegtiveRC" || columnName == "AdjNegtiveOtherRC"
                            || columnName == "PaidthroughITCIntegratedtax" || columnName == "PaidthroughITCCentraltax" 
                            || columnName == "PaidthroughITCStateUTtax" || columnName == "PaidthroughITCCess" ||
                            columnName == "PaidinCashTaxCess" || columnName == "PaidinCashInterest" 
                            || columnName == "PaidinCashLateFee" || columnName == "InterestIntegratedtax"
                            || columnName == "InterestCentraltax" || columnName == "InterestStateUTtax"
                            || columnName == "InterestCess" || columnName == "LateFeeCentraltax" || columnName == "LateFeeStateUTtax")
                        {
                            // The editor is assumed to be a TextBox; any other editor gives null
                            // and the first access throws into the catch.
                            var editingTextbox = e.EditingElement as TextBox;

                            // In tbl_Rtn3DNF only row index 4 is editable, apart from the Value
                            // column, which stays editable in every row; every other cell is reset
                            // to 0.
                            if (tbl_Rtn3DNF == (sender as DataGrid) && rowIndex != 4 && columnName != "Value")
                            {
                                editingTextbox.Text = "0";
                                return;
                            }
                            // The five locked-cell rules write "0" rather than "0.00" and return
                            // before bEdited is set, so a blocked entry does not count as an edit.
                            if (DGVNA2Main == (sender as DataGrid) && rowIndex == 10 && columnName == "TaxableValue")
                            {
                                editingTextbox.Text = "0";
                                return;
                            }
                            // In tbl_7NF both tax-already-paid columns are always locked.
                            if (tbl_7NF == (sender as DataGrid) && (columnName == "TaxAlreadyPaidRC" || columnName == "TaxAlreadyPaidOtherRC"))
                            {
                                editingTextbox.Text = "0";
                                return;
                            }
                            // In tbl_6NF the two late fee columns are editable only in the first
                            // row.
                            if (tbl_6NF == (sender as DataGrid) && (rowIndex > 0 && ( columnName == "LateFeeCentraltax" || columnName == "LateFeeStateUTtax")))
                            {
                                editingTextbox.Text = "0";
                                return;
                            }
                            // tbl_7NF locks by row and column: integrated tax in row 3, central
                            // tax in rows 2 and 3, state tax in rows 1 and 3, and cess in rows 0
                            // to 2.
                            if (tbl_7NF == (sender as DataGrid) && ((rowIndex == 3 && columnName == "PaidthroughITCIntegratedtax") ||
                                ((rowIndex == 2 || rowIndex == 3) && columnName == "PaidthroughITCCentraltax")
                                || ((rowIndex == 1 || rowIndex == 3) && columnName == "PaidthroughITCStateUTtax")
                                || (rowIndex < 3 && columnName == "PaidthroughITCCess")))
                            {
                                editingTextbox.Text = "0";
                                return;
                            }
                            // Count columns take whole numbers only, after spaces are removed: " 1
                            // 2" stays as typed and parses as 12, "abc" is cleared, and exactly
                            // "0" is cleared too, while "00" is kept.
                            if (columnName == "NoofInvoices" || columnName == "NumberofRecords")
                            {
                                string val = editingTextbox.Text.Replace(" ", "");  
                                int invalid = 0;
                                if (!int.TryParse(val, out invalid))
                                {
                                    editingTextbox.Text = "";
                                }

                                else
                                    if (val == "0")
                                    editingTextbox.Text = "";
                                // Returns for every count entry, so count columns never reach the
                                // amount formatting or set bEdited.
                                return;
                            }



                            #region Match the value to the pattern ( 0.00 )

                            // bEdited is set only when no text in the editor is selected at
                            // commit.
                            if (editingTextbox.SelectedText == "")
                            {
                                bEdited = true;
                            }

                            // All spaces are removed before parsing, so "1 000" is read as 1000.
                            string sNewVal = editingTextbox.Text.Replace(" ", "");
                            editingTextbox.Text = sNewVal;
                            bool bRet = false;
                            sNewVal = sNewVal.Replace(" ", "");
                            editingTextbox.Text = sNewVal;
                            // A bare "0" becomes "0.00"; other valid numbers are kept as typed,
                            // e.g. "12.5" stays "12.5", and an empty or blank cell stays empty.
                            if (editingTextbox.Text == "0")
                            {
                                editingTextbox.Text = "0.00";
                                return;
                            }
                            else if (string.IsNullOrWhiteSpace(sNewVal) == false)
                            {
                                decimal newValue = 0;
                                bRet = decimal.TryParse(sNewVal, out newValue);
                                if (!bRet)
                                {
                                    // Text that does not parse as a decimal, such as "12a", is
                                    // replaced with "0.00".
                                    editingTextbox.Text = "0.00";
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_CellEditEnding : " + ex.Message);
            }
        }

        #endregion
    }
}

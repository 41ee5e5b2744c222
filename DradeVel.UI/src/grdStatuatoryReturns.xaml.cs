/*
 * Drives a WPF statutory-return screen: a selection panel (grdMain) collects a return type, a date
 * option, a month or quarter and a date range. btnOk_Click then swaps that panel for one of three
 * form panels, whose grids CreateGrids builds, empties and fills. The selection handlers chain
 * together: the return type fills the date options, a date option runs DatesBiding, and a cmbMQY
 * pick runs MonthsBiding or DatesBiding. The LostFocus handlers clamp typed dates to the
 * accounting year held in objPref. LoadingRow handlers colour and lock rows by index using the
 * shared colour fields, and numeric cells accept only digits and one decimal point.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdStatuatoryReturns.xaml
    /// </summary>
    public partial class grdStatuatoryReturns : Grid
    {
        /// <summary>
        /// Company id, read once from the application-wide properties when the control is created.
        /// A missing entry gives 0, because Convert.ToInt32 of null returns 0. It is passed to
        /// every preference, tag and accounting-year lookup in this class.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Starts as an empty preference object and is replaced in the constructor by the
        /// preferences for this company and year. The date checks read sAccountingYear from it, and
        /// BindOptTags and the constructor read iTag and iCDId, so all of them depend on that load.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDateTime = new BL_DateTime();
        /// <summary>
        /// Used by DatesBiding to fetch the month or quarter list. DataLoadintoNormalGrids creates
        /// its own instance of the same type instead of using this field.
        /// </summary>
        BLStatuatoryReturns objSR = new BLStatuatoryReturns();

        /// <summary>
        /// Row backgrounds shared by the LoadingRow handlers. clrEdit (opaque light orange) marks
        /// rows the user may type into, clrReadOnly (white) marks locked rows, and clrTotal (light
        /// blue) marks total rows.
        /// </summary>
        private Color clrEdit = Color.FromArgb(255, 252, 214, 122);
        private Color clrReadOnly = Color.FromArgb(255, 255, 255, 255);
        private Color clrTotal = Color.FromArgb(255, 173, 216, 230);

        /// <summary>
        /// Set to true by tbl_CellEditEnding when a numeric cell is committed with no text selected
        /// in its editor.
        /// </summary>
        Boolean bEdited = false;
        /// <summary>
        /// Receives error text from the business-layer calls that take it by ref. BindOptTags shows
        /// and logs it when the tag lookup returns null.
        /// </summary>
        string sError = string.Empty;

        /// <summary>
        /// Loads the company's preferences for the current year and decides whether the
        /// multi-entity tag picker is offered. The picker is enabled and bound only when
        /// GETFocus_CDID(false) returns non-empty text and the preferences carry iCDId above 0 and
        /// iTag of 0 or more. In both other paths the picker is disabled and hidden together with
        /// its label, so later code never sees it active.
        /// </summary>
        public grdStatuatoryReturns(int[] arrActionId)
        {
            try
            {
                InitializeComponent();
                // Everything inside this using block runs while an OverrideCursor created with
                // Cursors.Wait is alive. It is disposed when the block exits, whether the block
                // returns normally or throws.
                using (new OverrideCursor(Cursors.Wait))
                {
                    int iYearId = GetiYearID.iYearID;
                    // The year id comes from GetiYearID.iYearID, the same source BindOptTags uses,
                    // so the preferences and the tag table are looked up for one year.
                    objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                    if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
                    {
                        // Both conditions must hold. For example, iTag = -1 hides the picker even
                        // when iCDId is 5, and iCDId = 0 hides it even when iTag is 2.
                        if (objPref.iCDId > 0 && objPref.iTag > -1)
                        {
                            foptMultyEntiyTag.IsEnabled = true;
                            BindOptTags();
                        }
                        else
                        {
                            foptMultyEntiyTag.IsEnabled = false;
                            foptMultyEntiyTag.Visibility = Visibility.Hidden;
                            lblMultyentity.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        // Same hiding as the inner else branch, here for the case where
                        // GETFocus_CDID returns null or empty text.
                        foptMultyEntiyTag.IsEnabled = false;
                        foptMultyEntiyTag.Visibility = Visibility.Hidden;
                        lblMultyentity.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and appended to the UI log with a timestamp and the
                // method name. Every handler in this class repeats this pattern, so a failure part
                // way through leaves the controls in whatever state they had reached.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] grdStatuatoryReturns : " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the date-option list each time the return type changes. Date Range, Quarterly
        /// and Yearly are always offered; Monthly is inserted second only when the selected index
        /// equals GSTRFormat.NormalForm, so the return-type items must be listed in GSTRFormat
        /// order. Each item carries its GSTR9DateType value as ID. Later code reads SelectedValue
        /// rather than the position because, when Monthly is absent, Quarterly moves from position
        /// 2 to position 1 while keeping the same ID.
        /// </summary>
        private void CmbTypeofReturn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                List<IDName> lstDateOption = new List<IDName>();
                lstDateOption.Add(new IDName { ID = (int)GSTR9DateType.DateRange, Name = "Date Range" });
                if (CmbTypeofReturn.SelectedIndex == (int)GSTRFormat.NormalForm)
                {
                    lstDateOption.Add(new IDName { ID = (int)GSTR9DateType.Monthly, Name = "Monthly" });
                }
                lstDateOption.Add(new IDName { ID = (int)GSTR9DateType.Quaterly, Name = "Quarterly" });
                lstDateOption.Add(new IDName { ID = (int)GSTR9DateType.Yearly, Name = "Yearly" });
                // Name is displayed and ID becomes SelectedValue. cmbDateoption_SelectionChanged,
                // cmbMQY_SelectionChanged and btnOk_Click all compare SelectedValue against
                // GSTR9DateType.
                cmbDateoption.ItemsSource = lstDateOption;
                cmbDateoption.DisplayMemberPath = "Name";
                cmbDateoption.SelectedValuePath = "ID";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] CmbTypeofReturn_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the chosen GSTR9DateType value, not the list position, to DatesBiding. The guard
        /// skips the moment when the list has just been replaced and nothing is selected yet.
        /// </summary>
        private void cmbDateoption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbDateoption.SelectedIndex > -1 && cmbDateoption.SelectedValue != null)
                    DatesBiding(Convert.ToInt32(cmbDateoption.SelectedValue));
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] cmbDateoption_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Reacts to a month or quarter choice. For Monthly, the list position goes to
        /// MonthsBiding, which looks up the cmbMQY item whose ID equals that position, so the IDs
        /// from GetMonthFYLst must equal their positions. For any other option, 4 is added to the
        /// position: the first entry (position 0) becomes 4, the second 5, and so on, for
        /// DatesBiding's switch. The GSTR9DateType quarter values must therefore line up with that
        /// offset.
        /// </summary>
        private void cmbMQY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // DatesBiding resets cmbMQY.SelectedIndex to -1 after refilling the list. This
                // guard stops that reset from calling either binding method again.
                if (cmbDateoption.SelectedIndex > -1 && cmbMQY.SelectedIndex > -1)
                    if (Convert.ToInt32(cmbDateoption.SelectedValue) == (int)GSTR9DateType.Monthly)
                    {
                        MonthsBiding(cmbMQY.SelectedIndex);
                    }
                    else
                    {
                        DatesBiding(cmbMQY.SelectedIndex + 4);
                    }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] cmbMQY_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Validates a typed From date against the accounting year in objPref and, when the option
        /// is Monthly, against the month chosen in cmbMQY. On a failed check the user is told, and
        /// the picker is reset to the start of whichever range the date broke.
        /// </summary>
        private void fdtpFromDate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int iFromDate = fdtpFromDate.Date;
                // sAccountingYear is stripped of spaces and split on '-'. The first part gives the
                // first of April and the second part gives the thirty-first of March; text without
                // a '-' leaves AccYear with a single entry, and reading AccYear[1] then throws
                // into the catch.
                string[] AccYear = objPref.sAccountingYear.Replace(" ", "").Split('-');
                // Both bounds become integer dates, and the checks below compare them directly
                // with the picker's Date value.
                long accyrFrom = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-04-" + AccYear[0]));
                long accyrTo = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-03-" + AccYear[1]));
                // No selection is read as option 0.
                int iDateOption = Convert.ToInt32(cmbDateoption.SelectedValue == null ? 0 : cmbDateoption.SelectedValue);
                // Dates after the year end are always rejected. Dates before the year start are
                // rejected only when the option value is 0; with any other option chosen, an early
                // From date passes this test.
                if ((iDateOption == 0 && iFromDate < accyrFrom) || iFromDate > accyrTo)
                {
                    FMessageBox.Show("From Date should be in a selected financial year.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fdtpFromDate.Date = Convert.ToInt32(accyrFrom);
                    return;
                }
                // For Monthly, the bounds are narrowed to the chosen month. With no cmbMQY
                // selection yet, only the year check above applies.
                if (iDateOption == (int)GSTR9DateType.Monthly)
                {
                    if (cmbMQY.SelectedIndex > -1)
                    {
                        DateTime thisDay = System.DateTime.Now;
                        // cmbMQY.Text is the displayed Name of the chosen item. The part before
                        // '-' supplies the month through its first three letters, lower-cased, and
                        // the part after it supplies the year; a first part shorter than three
                        // letters makes Substring throw.
                        string[] FromTodate = cmbMQY.Text.Split('-');
                        string month = objBLGen.GetMonthNum(FromTodate[0].ToLower().Substring(0, 3));
                        DateTime fromDate = (DateTime)objBLDateTime.StringToDate("01-" + month + "-" + FromTodate[1]);
                        // Adding one month to the first day and stepping back one day gives the
                        // month's last day: day 30 for a 30-day month, and day 28 or 29 for
                        // February.
                        DateTime toDate = fromDate.AddMonths(1).AddDays(-1);
                        // accyrFrom and accyrTo are reused for the month bounds, so the reset
                        // below moves the picker to the first day of the chosen month rather than
                        // to the year start.
                        accyrFrom = objBLDateTime.DateToInt(fromDate);
                        accyrTo = objBLDateTime.DateToInt(toDate);
                        if ((iFromDate < accyrFrom) || iFromDate > accyrTo)
                        {
                            FMessageBox.Show("From Date should be in a selected Month.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            fdtpFromDate.Date = Convert.ToInt32(accyrFrom);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] fdtpFromDate_LostFocus : " + ex.Message);
            }
        }
        /// <summary>
        /// Checks a typed To date against the same accounting-year bounds as the From handler, with
        /// the same rule that the lower bound applies only when the option value is 0. There is no
        /// monthly check here, and a failure resets the picker to the last day of the year.
        /// </summary>
        private void fdtpToDate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int iToDate = fdtpToDate.Date;
                string[] AccYear = objPref.sAccountingYear.Replace(" ", "").Split('-');
                long accyrFrom = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-04-" + AccYear[0]));
                long accyrTo = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-03-" + AccYear[1]));
                int iDateOption = Convert.ToInt32(cmbDateoption.SelectedValue == null ? 0 : cmbDateoption.SelectedValue);
                if ((iDateOption == 0 && iToDate < accyrFrom) || (iToDate > accyrTo))
                {
                    FMessageBox.Show("To Date should be in a selected financial year.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fdtpToDate.Date = Convert.ToInt32(accyrTo);
                    return;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] fdtpToDate_LostFocus : " + ex.Message);
            }
        }

        /// <summary>
        /// Runs when the user confirms the selection. The checks run in order and each returns
        /// after its own message: first a return type, then a date option, then a cmbMQY pick when
        /// the option is Monthly or Quarterly. Only the Show output leads to any action; other
        /// cmbOutput choices pass validation and nothing further happens.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CmbTypeofReturn.SelectedIndex < 0)
                {
                    FMessageBox.Show("Type of Return selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The SelectedIndex > -1 part always holds here, because the previous check has
                // already returned for a missing return type.
                if (CmbTypeofReturn.SelectedIndex > -1 && (cmbDateoption.SelectedValue == null || cmbDateoption.SelectedIndex < 0))
                {
                    FMessageBox.Show("Date option selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Yearly and Date Range need no cmbMQY choice. DatesBiding fills both dates for
                // Yearly and leaves both pickers editable for Date Range.
                if ((Convert.ToInt32(cmbDateoption.SelectedValue) == (int)GSTR9DateType.Monthly || Convert.ToInt32(cmbDateoption.SelectedValue) == (int)GSTR9DateType.Quaterly) && cmbMQY.SelectedIndex < 0)
                {
                    FMessageBox.Show("Month/Quarter/FY selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (cmbOutput.SelectedIndex == (int)GSTROutputType.Show)
                {
                    // SelectedIndex is compared with GSTRFormat values, so the return-type items
                    // must be in enum order. Each case shows its form panel, hides the selection
                    // panel, builds the ribbon whose Back and Close buttons RBTab_OnClick handles,
                    // and then creates and loads that form's grids.
                    switch (CmbTypeofReturn.SelectedIndex)
                    {
                        case (int)GSTRFormat.NormalForm:
                            grdNormal.Visibility = Visibility.Visible;
                            grdMain.Visibility = Visibility.Hidden;
                            InitializeRibbon(RBTabNormal);
                            CreateGrids((int)GSTRFormat.NormalForm);

                            break;
                        case (int)GSTRFormat.SahajForm:
                            grdSahaj.Visibility = Visibility.Visible;
                            grdMain.Visibility = Visibility.Hidden;
                            InitializeRibbon(RBTabSahaj);
                            CreateGrids((int)GSTRFormat.SahajForm);
                            break;
                        case (int)GSTRFormat.SugamForm:
                            grdSugam.Visibility = Visibility.Visible;
                            grdMain.Visibility = Visibility.Hidden;
                            InitializeRibbon(RBTabSugam);
                            CreateGrids((int)GSTRFormat.SugamForm);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] btnOk_Click : " + ex.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Removes the hosting tab. The control must sit directly inside an FMDITabItem whose
            // parent is the FMDITab; with any other layout, the casts or the Parent lookup fail.
            FMDITabItem CurrentChildTabItem = (FMDITabItem)this.Parent;
            FMDITab MDITAB = (FMDITab)((FMDITabItem)this.Parent).Parent;
            MDITAB.RemoveTabItem(CurrentChildTabItem);
        }

        /// <summary>
        /// Handles ribbon clicks by the button's Name, which must match the names given in
        /// InitializeRibbon. btnBack shows grdMain again and hides all three form panels, so the
        /// user can change the selection and press OK again. btnClose removes the hosting tab in
        /// the same way as btnClose_Click, and the annexure names have no action. A sender that is
        /// not an FButton leaves Cmd null; the resulting exception is shown and logged by the
        /// catch.
        /// </summary>
        private void RBTab_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton Cmd = sender as FButton;
                switch (Cmd.Name)
                {
                    case "btnBack":
                        grdMain.Visibility = Visibility.Visible;
                        grdNormal.Visibility = Visibility.Hidden;
                        grdSahaj.Visibility = Visibility.Hidden;
                        grdSugam.Visibility = Visibility.Hidden;
                        break;
                    case "btnAnnexure1":

                        break;
                    case "btnAnnexure2":
                        break;
                    case "btnClose":
                        FMDITabItem CurrentChildTabItem = (FMDITabItem)this.Parent;
                        FMDITab MDITAB = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        MDITAB.RemoveTabItem(CurrentChildTabItem);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] RBTab_OnClick : " + ex.Message);
            }
        }

        /// <summary>
        /// Tidies a committed numeric cell. The path list uses the binding paths DGVCreation builds
        /// by removing spaces, '&amp;' and '/' from headers: 'SGST/UTGST' becomes 'SGSTUTGST' and
        /// 'Late Fee' becomes 'LateFee'. A renamed header must be renamed here too, or its cells
        /// skip this step. Cancelled edits and columns that are not DataGridBoundColumn are
        /// ignored.
        /// </summary>
        private void tbl_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var column = e.Column as DataGridBoundColumn;
                    if (column != null)
                    {
                        int rowIndex = e.Row.GetIndex();
                        string path = (column.Binding as Binding).Path.Path;
                        if (path == "InvoiceValue" || path == "TaxableValue" || path == "IGST" || path == "CGST" || path == "SGSTUTGST" || path == "Cess"
                            || path == "ReverseCharge" || path == "OtherthanReverseCharge" || path == "TaxCess" || path == "Interest" || path == "LateFee"
                            || path == "Tax" || path == "Interest" || path == "Penalty" || path == "Fee" || path == "Other" || path == "Total")
                        {
                            // A text column edits through a TextBox. A column with another kind of
                            // editor would leave el null, and the exception would be reported by
                            // the catch.
                            var el = e.EditingElement as TextBox;
                            // bEdited is raised only when no text is selected in the editor at
                            // commit time.
                            if (el.SelectedText == "")
                            {
                                bEdited = true;
                            }
                            // Clean the text by removing any spaces
                            string cleanedText = el.Text.Replace(" ", "");

                            el.Text = cleanedText;
                            // Remove any spaces
                            cleanedText = cleanedText.Replace(" ", "");
                            // Update the TextBox with the cleaned text
                            el.Text = cleanedText;

                            // A bare '0' is widened to '0.00'. Any other text that
                            // decimal.TryParse rejects becomes '0.00', and empty or whitespace
                            // text is left as it is. For example, ' 1 2.5' loses its spaces,
                            // parses as 12.5 and stays '12.5', while 'abc' becomes '0.00'.
                            if (el.Text == "0")
                            {
                                el.Text = "0.00";
                            }
                            else if (!string.IsNullOrWhiteSpace(cleanedText))
                            {
                                decimal tempValue;
                                // Try to parse the cleaned text into a decimal number
                                if (!decimal.TryParse(cleanedText, out tempValue))
                                {
                                    // If parsing fails, reset the value to zero
                                    el.Text = "0.00";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] tbl_CellEditEnding : " + ex.Message);
            }
        }

        /// <summary>
        /// Locks and colours rows of the 3A normal-form grid by position. Row 7 is the only
        /// editable row and takes clrEdit, row 8 is the total in clrTotal, and every other row is
        /// white. All rows except 7 are disabled. Positions follow the order of the lists from the
        /// business layer, so reordering those lists moves the editable row.
        /// </summary>
        private void tbl_3ANF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 7)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 8 ? clrTotal : clrReadOnly);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_3ANF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Colours only: row 2 takes clrTotal and every other row is white. No row is disabled
        /// here, so editing depends only on each column's read-only setting.
        /// </summary>
        private void tbl_Rtn3BNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                e.Row.Background = new SolidColorBrush(rowIndex == 2 ? clrTotal : clrReadOnly); // Set your desired background color
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3BNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Rows 0, 1 and 5 are painted clrReadOnly and disabled. Every other row takes clrEdit and
        /// keeps its enabled state.
        /// </summary>
        private void tbl_Rtn3CNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 0 || rowIndex == 1 || rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 2 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3CNF_LoadingRow : " + ex.Message);
            }
        }
        /// <summary>
        /// Row 4 is the total, painted light blue and disabled. Rows 0 to 3, and any row after 4,
        /// take clrEdit and stay enabled.
        /// </summary>
        private void tbl_Rtn3DNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3DNF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Every row of this grid is painted clrTotal. No row is disabled here.
        /// </summary>
        private void tbl_Rtn3ENF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrTotal);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3ENF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Rows 3, 9 and 10 are editable in clrEdit, row 11 is the total in clrTotal, and all other
        /// rows are white. Every row outside 3, 9 and 10 is disabled.
        /// </summary>
        private void tbl_4ANF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 3 || rowIndex == 9 || rowIndex == 10)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 11 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_4ANF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 1 (white) and row 5 (total colour) are disabled. Every other row is editable and
        /// takes clrEdit.
        /// </summary>
        private void tbl_Rtn4BNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 1 || rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 5 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn4BNF_LoadingRow : " + ex.Message);
            }
        }
        /// <summary>
        /// Every row is painted as a total and disabled, so the whole grid is display-only.
        /// </summary>
        private void tbl_Rtn4C_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrTotal); // Set your desired background color
                e.Row.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn4C_LoadingRow : " + ex.Message);
            }
        }
        /// <summary>
        /// Does nothing, so rows keep the grid's default background and stay enabled.
        /// </summary>
        private void tbl_Rtn4DNF_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }
        /// <summary>
        /// Every row takes clrEdit and stays enabled.
        /// </summary>
        private void tbl_Rtn4E_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn4E_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Every row of the normal-form table 5 grid takes clrEdit and stays enabled.
        /// </summary>
        private void tbl_5NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrEdit);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_5NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 4 is the total row, painted clrTotal and disabled. Rows 0 to 3, and any beyond 4,
        /// take clrEdit.
        /// </summary>
        private void tbl_6NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_6NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Same rule as table 6: row 4 is the disabled total, and all other rows are editable in
        /// clrEdit.
        /// </summary>
        private void tbl_7NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_7NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Same rule again for table 8: row 4 is locked as the total in light blue, and every other
        /// row is painted for editing.
        /// </summary>
        private void tbl_8NF_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_8NF_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Filters a TextBox to digits and at most one decimal point, dropping every other
        /// character; the first '.' is kept and later ones are removed. For example, '12a.3.4' runs
        /// as follows: 1 and 2 kept, 'a' dropped, '.' kept, 3 kept, the second '.' dropped, 4 kept,
        /// giving '12.34'. A '-' sign is dropped as well, so negative values cannot be entered
        /// through this box.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox == null) return;

                // Get the current text from the TextBox
                string text = textBox.Text;

                // Create a StringBuilder to hold the formatted text
                StringBuilder cleanedText = new StringBuilder();
                bool decimalFound = false;

                // Iterate over each character in the input text
                foreach (char c in text)
                {
                    if (char.IsDigit(c))
                    {
                        // Append the digit to the cleanedText StringBuilder
                        cleanedText.Append(c);
                    }
                    else if (!decimalFound && c == '.')
                    {
                        // Append the decimal point to the cleanedText StringBuilder
                        cleanedText.Append(c);
                        decimalFound = true;
                    }
                }

                // Convert the StringBuilder to a string
                string validatedText = cleanedText.ToString();

                // Update the TextBox and set the caret position
                textBox.Text = validatedText;
                // Writing Text replaces the whole content and moves the caret, so it is put back
                // after the last character to keep typing in order.
                textBox.CaretIndex = validatedText.Length;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] TextBox_TextChanged : " + ex.Message);
            }
        }


        /// <summary>
        /// Text column whose editing TextBox rejects keystrokes that cannot form a plain number.
        /// DGVCreation uses it for every heading other than SNO and the three label headings, while
        /// those use the plain DataGridTextColumn.
        /// </summary>
        public class DataGridNumericColumn : DataGridTextColumn
        {

            /// <summary>
            /// Runs each time a cell enters edit mode and attaches the filter to the editing
            /// TextBox before the base class prepares it. editingElement must be a TextBox;
            /// otherwise edit is null and the subscription throws.
            /// </summary>
            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                TextBox edit = editingElement as TextBox;
                edit.PreviewTextInput += OnPreviewTextInput;
                return base.PrepareCellForEdit(editingElement, editingEventArgs);
            }

            /// <summary>
            /// Decides by trying Convert.ToDecimal on the typed text and treating any exception as
            /// a rejection. A digit converts and is let through; a letter or '-' throws and is
            /// blocked. A '.' passes when the box has no '.' yet. Text pasted into the box does not
            /// raise PreviewTextInput, so the TryParse step in tbl_CellEditEnding is what deals
            /// with pasted values.
            /// </summary>
            void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                try
                {
                    TextBox textBox = sender as TextBox;
                    string fullText = textBox.Text;
                    string newText = e.Text;
                    if (newText == ".")
                    {
                        // When a '.' is already present, converting '.' on its own throws, and the
                        // catch blocks this second point.
                        if (fullText.Contains('.'))
                        {
                            // A decimal already exists, mark as handled causing the "unhandled" text to get removed
                            var kk = Convert.ToDecimal(newText);
                        }
                    }
                    else
                    {
                        var kk1 = Convert.ToDecimal(newText);
                    }
                }
                catch
                {
                    // Marking the event handled stops the TextBox from inserting the character.
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// No styling for the Sahaj 3A grid: rows keep the default background and stay enabled.
        /// </summary>
        private void tbl_3ASahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// No styling for the Sahaj 3B grid; every row keeps its defaults.
        /// </summary>
        private void tbl_Rtn3BSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// Only row 3 is changed: it becomes a disabled total row. Other rows get no background
        /// from this handler, so they keep the grid's default.
        /// </summary>
        private void tbl_Rtn3CSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 3)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3CSahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// No styling for the Sahaj total grid 3D; its rows stay enabled with default colours.
        /// </summary>
        private void tbl_Rtn3DSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }
        /// <summary>
        /// Rows 3 and 5 are editable in clrEdit, row 6 is the total, and all other rows are white.
        /// Every row except 3 and 5 is disabled. The Sugam 4A handler uses the same layout.
        /// </summary>
        private void tbl_4ASahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 3 || rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 6 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_4ASahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Rows 1 to 3 are editable; row 4 is the total; row 0 and any row after 4 are white. Every
        /// row outside 1 to 3 is disabled.
        /// </summary>
        private void tbl_Rtn4BSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 1 || rowIndex == 2 || rowIndex == 3)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 4 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn4BSahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// No styling for the Sahaj 4C grid.
        /// </summary>
        private void tbl_Rtn4CSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// No styling for the Sahaj 4D grid.
        /// </summary>
        private void tbl_Rtn4DSahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// No styling for the Sahaj 4E grid.
        /// </summary>
        private void tbl_Rtn4ESahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// Every row of the Sahaj table 5 grid is editable in clrEdit.
        /// </summary>
        private void tbl_5Sahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrEdit);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_5Sahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 4 is the disabled total in clrTotal; all other rows take clrEdit.
        /// </summary>
        private void tbl_6Sahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_6Sahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 4 is locked as the total; the remaining rows are painted for editing.
        /// </summary>
        private void tbl_7Sahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_7Sahaj_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Same total-row rule for Sahaj table 8: row 4 disabled in light blue, all others clrEdit.
        /// </summary>
        private void tbl_8Sahaj_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_8Sahaj_LoadingRow : " + ex.Message);
            }
        }
        /// <summary>
        /// Row 2 is the only editable row, row 3 is the total, and the rest are white. Every row
        /// other than 2 is disabled.
        /// </summary>
        private void tbl_3ASugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 2)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 3 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_3ASugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// No styling for the Sugam 3B grid.
        /// </summary>
        private void tbl_Rtn3BSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// Rows 2, 3 and 4 are editable. Row 5 is the total in clrTotal, and rows 0, 1 and any
        /// after 5 are white; all rows outside 2 to 4 are disabled.
        /// </summary>
        private void tbl_Rtn3CSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 2 || rowIndex == 3 || rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 5 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn3CSugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// No styling for the Sugam total grid 3D.
        /// </summary>
        private void tbl_Rtn3DSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }
        /// <summary>
        /// Rows 3 and 5 are editable in clrEdit, row 6 is the total, and all other rows are white
        /// and disabled.
        /// </summary>
        private void tbl_4ASugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 3 || rowIndex == 5)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 6 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_4ASugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Rows 1, 2 and 3 take clrEdit and stay enabled. Every other row, including 0 and 4, is
        /// painted white and disabled.
        /// </summary>
        private void tbl_Rtn4BSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 1 || rowIndex == 2 || rowIndex == 3)
                {
                    e.Row.Background = new SolidColorBrush(clrEdit); // Set your desired background color
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(rowIndex == 3 ? clrTotal : clrReadOnly); // Set your desired background color
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_Rtn4BSugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// No styling for the Sugam 4C grid.
        /// </summary>
        private void tbl_Rtn4CSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// No styling for the Sugam 4D grid.
        /// </summary>
        private void tbl_Rtn4DSugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// No styling for the Sugam 4E grid.
        /// </summary>
        private void tbl_Rtn4ESugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        /// <summary>
        /// Every row of the Sugam table 5 grid is editable in clrEdit.
        /// </summary>
        private void tbl_5Sugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Background = new SolidColorBrush(clrEdit);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_5Sugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 4 is the disabled total; all other rows take clrEdit.
        /// </summary>
        private void tbl_6Sugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_6Sugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Row 4 is locked as the total in light blue, and the other rows are painted for editing.
        /// </summary>
        private void tbl_7Sugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_7Sugam_LoadingRow : " + ex.Message);
            }
        }

        /// <summary>
        /// Same total-row rule for Sugam table 8: row 4 is disabled in clrTotal, and the rest take
        /// clrEdit.
        /// </summary>
        private void tbl_8Sugam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                if (rowIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] tbl_8Sugam_LoadingRow : " + ex.Message);
            }
        }
        #region Functions

        /// <summary>
        /// Points the multi-entity tag picker at the master table of the company's first tag for
        /// objPref.iTag. The constructor calls it only when the tag is configured. A null result
        /// means the lookup failed, and sError is logged and shown. An empty list leaves the picker
        /// as the constructor set it; otherwise only the first tag is used.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                int iYearId = GetiYearID.iYearID;
                List<TagDetails> lstTags = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (lstTags != null)
                {
                    if (lstTags.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;

                        // The table view is the tag's table name, '_' and the year id; for
                        // example, table name T with year id 3 gives T_3.
                        foptMultyEntiyTag.TableView = string.Format(lstTags[0].TableName + "_" + iYearId.ToString());
                        // Keeps only rows whose iStatus is neither 1 nor 5 and whose iTreeId is 0.
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = lstTags[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] BindOptTags : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sets the From and To pickers, and whether the month/quarter list is shown, for a
        /// GSTR9DateType value. Both pickers are enabled first, and each case disables the one it
        /// fixes. It is called from cmbDateoption with the option value and from cmbMQY with a
        /// quarter position plus 4.
        /// </summary>
        private void DatesBiding(int iOption)
        {
            try
            {
                lblMQY.Visibility = Visibility.Visible;
                cmbMQY.Visibility = Visibility.Visible;
                fdtpFromDate.IsEnabled = true;
                fdtpToDate.IsEnabled = true;
                List<IDName> lstCurrMonth = new List<IDName>();

                // The returned integer is treated as the accounting-year start date: it seeds the
                // four quarters and the Yearly and Date Range ranges.
                int year = objBLGen.GetAccountingYear(iCompId);
                Date dt = objBLDateTime.IntToDate(year);

                // Both dates default to the current moment. Cases that do not set one leave it
                // there, so Date Range gets today as its To date and an unmatched option gets
                // today for both.
                DateTime frmDate = System.DateTime.Now;
                DateTime toDate = System.DateTime.Now;
                DateTime dtFrom = new DateTime(dt.Year, dt.Month, dt.Day);
                // Four three-month quarters are laid end to end from the start, each ending the
                // day before the next begins. A quarter starting on the first of a month ends on
                // the last day of the second month after it.
                DateTime dtTo = dtFrom.AddMonths(3).AddDays(-1);
                DateTime dtQ2From = dtTo.AddDays(1);
                DateTime dtQ2To = dtQ2From.AddMonths(3).AddDays(-1);
                DateTime dtQ3From = dtQ2To.AddDays(1);
                DateTime dtQ3To = dtQ3From.AddMonths(3).AddDays(-1);
                DateTime dtQ4From = dtQ3To.AddDays(1);
                DateTime dtQ4To = dtQ4From.AddMonths(3).AddDays(-1);
                switch (iOption)
                {
                    case (int)GSTR9DateType.DateRange:
                        frmDate = new DateTime(dt.Year, dt.Month, dt.Day);
                        lblMQY.Visibility = Visibility.Hidden; cmbMQY.Visibility = Visibility.Hidden;
                        break;
                    // Monthly starts on the current calendar month, not on a month taken from the
                    // accounting year. The To picker is locked, and MonthsBiding replaces both
                    // dates once a month is picked.
                    case (int)GSTR9DateType.Monthly:
                        DateTime today = DateTime.Now;
                        DateTime fromDate = new DateTime(today.Year, today.Month, 1);
                        DateTime toDat = fromDate.AddMonths(1).AddDays(-1);
                        frmDate = fromDate;
                        toDate = toDat;
                        fdtpToDate.IsEnabled = false;
                        break;
                    // Quarterly shows the first quarter until a quarter is chosen in cmbMQY, which
                    // calls this method again with one of the Qua options.
                    case (int)GSTR9DateType.Quaterly:
                        frmDate = dtFrom;
                        toDate = dtTo;
                        fdtpFromDate.IsEnabled = false;
                        fdtpToDate.IsEnabled = false;
                        break;
                    // Twelve months from the year start minus one day gives the last day of the
                    // year. Both pickers are locked and the month/quarter list is hidden.
                    case (int)GSTR9DateType.Yearly:
                        frmDate = new DateTime(dt.Year, dt.Month, dt.Day);
                        toDate = frmDate.AddMonths(12).AddDays(-1);
                        lblMQY.Visibility = Visibility.Hidden; cmbMQY.Visibility = Visibility.Hidden;
                        fdtpFromDate.IsEnabled = false;
                        fdtpToDate.IsEnabled = false;
                        break;
                    // The quarter cases keep both pickers enabled as set at the top and do not
                    // touch cmbMQY, so the user's quarter choice stays selected.
                    case (int)GSTR9DateType.Qua1:
                        frmDate = dtFrom;
                        toDate = dtTo;
                        break;
                    case (int)GSTR9DateType.Qua2:
                        frmDate = dtQ2From;
                        toDate = dtQ2To;
                        break;
                    case (int)GSTR9DateType.Qua3:
                        frmDate = dtQ3From;
                        toDate = dtQ3To;
                        break;
                    case (int)GSTR9DateType.Qua4:
                        frmDate = dtQ4From;
                        toDate = dtQ4To;
                        break;
                    default:
                        break;
                }
                // Only Monthly and Quarterly refill cmbMQY, requesting the list for the current
                // date-option value. The selection is then cleared, so the user must pick again,
                // which btnOk_Click enforces.
                if (iOption == (int)GSTR9DateType.Monthly || iOption == (int)GSTR9DateType.Quaterly)
                {
                    List<IdNamePair> lstMon_FY = objSR.GetMonthFYLst(iCompId,
                        Convert.ToInt32(cmbDateoption.SelectedValue == null ? 0 : cmbDateoption.SelectedValue), objPref);
                    cmbMQY.ItemsSource = lstMon_FY;
                    cmbMQY.DisplayMemberPath = "Name";
                    cmbMQY.SelectedValuePath = "ID";
                    cmbMQY.SelectedIndex = -1;
                }
                // Each date is formatted as day/month/year text and converted by StringToIntDate
                // into the integer form that the pickers' Date property holds.
                int iFrom = objBLDateTime.StringToIntDate(frmDate.ToString("dd/MM/yyyy"));
                int iTo = objBLDateTime.StringToIntDate(toDate.ToString("dd/MM/yyyy"));
                fdtpFromDate.Date = iFrom;
                fdtpToDate.Date = iTo;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] DatesBiding : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the pickers to the month chosen in cmbMQY for the Monthly option. The item whose ID
        /// equals iOption is found, its Name is split on '-' as in fdtpFromDate_LostFocus, and the
        /// range runs from the first to the last day of that month. From stays editable so that a
        /// later day can be typed and checked on LostFocus, while To is locked.
        /// </summary>
        private void MonthsBiding(int iOption)
        {
            try
            {
                fdtpFromDate.IsEnabled = true;
                fdtpToDate.IsEnabled = true;
                List<IDName> lstCurrMonth = new List<IDName>();

                int year = objBLGen.GetAccountingYear(iCompId);
                Date dt = objBLDateTime.IntToDate(year);
                // ItemsSource must hold IdNamePair items, as DatesBiding sets it. If no item has
                // this ID, selectedItem[0] throws, the catch reports it, and the pickers keep
                // their previous dates.
                var selectedItem = ((IEnumerable<IdNamePair>)cmbMQY.ItemsSource).Where(x => x.ID == iOption).ToList();
                string[] FromTodate = selectedItem[0].Name.Split('-');
                string month = objBLGen.GetMonthNum(FromTodate[0].ToLower().Substring(0, 3));
                DateTime fromDate = (DateTime)objBLDateTime.StringToDate("01-" + month + "-" + FromTodate[1]);
                DateTime toDate = fromDate.AddMonths(1).AddDays(-1);
                int iFrom = objBLDateTime.StringToIntDate(fromDate.ToString("dd/MM/yyyy"));
                int iTo = objBLDateTime.StringToIntDate(toDate.ToString("dd/MM/yyyy"));
                fdtpFromDate.Date = iFrom;
                fdtpToDate.Date = iTo;
                fdtpToDate.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] MonthsBiding : " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a tab titled for the form, with Back and Close groups, to the given ribbon, then
        /// turns the ribbon into a toolbar. The button names btnBack and btnClose are the keys
        /// RBTab_OnClick switches on. A ribbon whose Name matches no case gets no tab, and iTabId
        /// stays 0 for the groups.
        /// </summary>
        private void InitializeRibbon(FTabRibbon RBTab)
        {
            try
            {
                int iTabId = 0, iGroupId = 0;
                switch (RBTab.Name)
                {
                    case "RBTabNormal":
                        iTabId = RBTab.AddTab("NormalForm");
                        RBTab.Title = " Normal Form";
                        break;
                    case "RBTabSahaj":
                        iTabId = RBTab.AddTab("SahajForm");
                        RBTab.Title = " Sahaj Form";
                        break;
                    case "RBTabSugam":
                        iTabId = RBTab.AddTab("SugamForm");
                        RBTab.Title = " Sugam Form";
                        break;
                    default:
                        break;
                }

                iGroupId = RBTab.AddGroup("Back", 1, 1, false, iTabId);
                // Image paths are pack URIs into the Images folder of the DradeVel.BL assembly.
                RBTab.AddImageandTextButton("Back", "btnBack", iGroupId, "/DradeVel.BL;component/Images/Back.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageOnly, false, false, iTabId);

                iGroupId = RBTab.AddGroup("Close", 1, 2, false, iTabId);
                RBTab.AddImageandTextButton("Close", "btnClose", iGroupId, "/DradeVel.BL;component/Images/close.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageOnly, false, false, iTabId);

                // The conversion runs last, after all groups and buttons exist.
                RBTab.ConvertToToolBar();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] InitializeRibbon : " + ex.Message);
            }
        }

        #region create Grids Normal Form

        /// <summary>
        /// Builds the column sets for one form's grids and loads them in three steps whose order
        /// matters. DGVCreation replaces the columns, ResetGrids gives each grid an empty list, and
        /// DataLoadintoNormalGrids binds the business-layer lists. Because the reset comes before
        /// the load, a load that throws leaves empty grids instead of rows from an earlier run.
        /// </summary>
        private void CreateGrids(int iForm)
        {
            try
            {
                if (iForm == (int)GSTRFormat.NormalForm)
                {
                    // Each heading becomes both the column header and, with spaces, '&' and '/'
                    // removed, the bound property name, so 'Invoice Value' binds to InvoiceValue.
                    DGVCreation(tbl_3ANF, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3BNF, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3CNF, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3DNF, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    // Lists that begin with a total heading have no SNO column, and that heading's
                    // column binds to Description instead of its own text.
                    DGVCreation(tbl_Rtn3ENF, new List<string>() { "E. Total value and tax liability [A + B + C+ D]", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_4ANF, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4BNF, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4C, new List<string>() { "SNO", "C. ITC available (net of reversals) (A- B)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4DNF, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4E, new List<string>() { "SNO", "E. Net ITC available (C-D)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_5NF, new List<string>() { "SNO", "Type of Tax", "IGST", "CGST", "SGST/UTGST" });

                    DGVCreation(tbl_8NF, new List<string>() { "SNO", "Description", "Tax", "Interest", "Penalty", "Fee", "Other", "Total" });
                }
                else if (iForm == (int)GSTRFormat.SahajForm)
                {
                    DGVCreation(tbl_3ASahaj, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3BSahaj, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3CSahaj, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3DSahaj, new List<string>() { "D. Total value and tax liability [A + B + C]", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_4ASahaj, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4BSahaj, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4CSahaj, new List<string>() { "SNO", "C. ITC available (net of reversals) (A- B)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4DSahaj, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4ESahaj, new List<string>() { "SNO", "E.Net ITC available (C-D)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_5Sahaj, new List<string>() { "SNO", "Type of Tax", "IGST", "CGST", "SGST/UTGST" });

                    DGVCreation(tbl_8Sahaj, new List<string>() { "SNO", "Description", "Tax", "Interest", "Penalty", "Fee", "Other", "Total" });
                }
                else if (iForm == (int)GSTRFormat.SugamForm)
                {
                    DGVCreation(tbl_3ASugam, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3BSugam, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3CSugam, new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn3DSugam, new List<string>() { "E. Total value and tax liability [A + B + C+ D]", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_4ASugam, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4BSugam, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4CSugam, new List<string>() { "SNO", "C. ITC available (net of reversals) (A- B)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4DSugam, new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4ESugam, new List<string>() { "SNO", "E. Net ITC available (C-D)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });

                    DGVCreation(tbl_5Sugam, new List<string>() { "SNO", "Type of Tax", "IGST", "CGST", "SGST/UTGST" });

                    DGVCreation(tbl_8Sugam, new List<string>() { "SNO", "Description", "Tax", "Interest", "Penalty", "Fee", "Other", "Total" });
                }
                ResetGrids(iForm);
                DataLoadintoNormalGrids(iForm);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] CreateGrids : " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces all columns of a grid with one text column per heading. SNO is read-only and 35
        /// wide. Description, Type of Supply and Type of Tax are read-only label columns 120 wide.
        /// Every other heading gets an editable DataGridNumericColumn 120 wide. The three total
        /// headings bind to Description and are forced read-only; every other column binds to its
        /// heading with spaces, '&amp;' and '/' removed.
        /// </summary>
        private void DGVCreation(DataGrid fgv, List<string> lstCol)
        {
            try
            {
                int width = 0;
                int columnWidth = 120;
                string str = string.Empty;
                // Columns are cleared first, so calling this again after Back and OK rebuilds the
                // grid instead of appending duplicate columns.
                fgv.Columns.Clear();
                fgv.AutoGenerateColumns = false;
                DataGridTextColumn dgTextCol = null;
                for (int i = 0; i < lstCol.Count; i++)
                {
                    bool isReadOnlyFlag = false;
                    if (lstCol[i] == "SNO")
                    {
                        isReadOnlyFlag = true;
                        dgTextCol = new DataGridTextColumn();
                        width = 35;
                    }
                    else if (lstCol[i] == "Description" || lstCol[i] == "Type of Supply" || lstCol[i] == "Type of Tax")
                    {
                        isReadOnlyFlag = true;
                        dgTextCol = new DataGridTextColumn();
                        width = columnWidth;
                    }
                    else
                    {
                        // Amount headings and the three total headings reach this branch and get
                        // the numeric editing filter.
                        dgTextCol = new DataGridNumericColumn();
                        width = 120;
                    }
                    Style DGStyle = new Style(typeof(TextBlock));
                    Style elementStyle = new Style();
                    // Cells in every column allow their text to wrap.
                    elementStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));

                    if (lstCol[i] == "Invoice Value" || lstCol[i] == "Taxable Value" || lstCol[i] == "IGST" || lstCol[i] == "CGST" || lstCol[i] == "SGST/UTGST" || lstCol[i] == "Cess"
                         || lstCol[i] == "Reverse Charge" || lstCol[i] == "Other than Reverse Charge" || lstCol[i] == "Reverse Charge" || lstCol[i] == "Other than Reverse Charge"
                         || lstCol[i] == "Reverse Charge" || lstCol[i] == "Other than Reverse Charge" || lstCol[i] == "Tax/Cess" || lstCol[i] == "Interest" || lstCol[i] == "Late Fee" || lstCol[i] == "Tax" || lstCol[i] == "Interest"
                         || lstCol[i] == "Penalty" || lstCol[i] == "Fee" || lstCol[i] == "Other" || lstCol[i] == "Total")
                    {
                        // Amount headings are right-aligned so that figures line up.
                        elementStyle.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
                    }
                    else
                    {
                        // Label and SNO cells get a white background, black text and no border,
                        // centred for SNO and left-aligned otherwise. Since the cell's background
                        // covers the row's, the LoadingRow colours show only in amount cells.
                        elementStyle.Setters.Add(new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))));
                        elementStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
                        elementStyle.Setters.Add(new Setter(Control.BorderBrushProperty, new BrushConverter().ConvertFromString("#FFDDDDDD") as Brush));
                        elementStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                        elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, lstCol[i] == "SNO" ? TextAlignment.Center : TextAlignment.Left));

                    }

                    dgTextCol.Header = lstCol[i];
                    // The total heading text stays as the header, but its data comes from
                    // Description. Forcing read-only here overrides the editable default of the
                    // numeric column.
                    if (lstCol[i] == "E. Total value and tax liability [A + B + C+ D]" || lstCol[i] == "C. ITC available (net of reversals) (A- B)" || lstCol[i] == "E. Net ITC available (C-D)")
                    {
                        dgTextCol.Binding = new Binding("Description");
                        isReadOnlyFlag = true;
                    }
                    else
                        dgTextCol.Binding = new Binding(lstCol[i].Replace(" ", "").Replace("&", "").Replace("/", ""));

                    dgTextCol.IsReadOnly = isReadOnlyFlag;
                    dgTextCol.CanUserSort = false;
                    dgTextCol.CellStyle = elementStyle;
                    dgTextCol.FontSize = 11;
                    dgTextCol.Width = width;

                    // The trigger fires only when the displayed text is exactly '0'. It then
                    // paints the background and the text the same grey, so the zero blends into
                    // its cell; '0.00' or '0.0' does not match and shows normally.
                    Trigger tr = new Trigger(); tr.Property = TextBlock.TextProperty; tr.Value = "0";
                    tr.Setters.Add(new Setter(TextBlock.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166)))); DGStyle.Triggers.Add(tr);
                    tr.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromArgb(255, 166, 166, 166)))); DGStyle.Triggers.Add(tr);
                    dgTextCol.ElementStyle = DGStyle;
                    fgv.Columns.Add(dgTextCol);
                    // Blocks the blank new-item row, so the grids show only rows supplied by the
                    // business layer, and row indexes in the LoadingRow handlers refer only to
                    // those rows.
                    fgv.CanUserAddRows = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] DGVCreation : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Empties the grids of one form by dropping the current source and binding a new empty
        /// list of DGVGSTNormalForm, the same row type for all three forms. Setting null first
        /// detaches the old source before the new list is bound.
        /// </summary>
        private void ResetGrids(int iForm)
        {
            try
            {
                if (iForm == (int)GSTRFormat.NormalForm)
                {
                    tbl_3ANF.ItemsSource = null;
                    tbl_3ANF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3BNF.ItemsSource = null;
                    tbl_Rtn3BNF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3CNF.ItemsSource = null;
                    tbl_Rtn3CNF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3DNF.ItemsSource = null;
                    tbl_Rtn3DNF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3ENF.ItemsSource = null;
                    tbl_Rtn3ENF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_4ANF.ItemsSource = null;
                    tbl_4ANF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4BNF.ItemsSource = null;
                    tbl_Rtn4BNF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4C.ItemsSource = null;
                    tbl_Rtn4C.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4DNF.ItemsSource = null;
                    tbl_Rtn4DNF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4E.ItemsSource = null;
                    tbl_Rtn4E.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_5NF.ItemsSource = null;
                    tbl_5NF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_6NF.ItemsSource = null;
                    tbl_6NF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_7NF.ItemsSource = null;
                    tbl_7NF.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_8NF.ItemsSource = null;
                    tbl_8NF.ItemsSource = new List<DGVGSTNormalForm>();
                }
                else if (iForm == (int)GSTRFormat.SahajForm)
                {
                    // The Sahaj and Sugam branches set every grid to null first and then bind the
                    // empty lists. This ends in the same state as the paired order used in the
                    // normal branch.
                    tbl_3ASahaj.ItemsSource = null;
                    tbl_3ASahaj.ItemsSource = null;

                    tbl_Rtn3BSahaj.ItemsSource = null;

                    tbl_Rtn3CSahaj.ItemsSource = null;

                    tbl_Rtn3DSahaj.ItemsSource = null;

                    tbl_4ASahaj.ItemsSource = null;

                    tbl_Rtn4BSahaj.ItemsSource = null;

                    tbl_Rtn4CSahaj.ItemsSource = null;

                    tbl_Rtn4DSahaj.ItemsSource = null;

                    tbl_Rtn4ESahaj.ItemsSource = null;

                    tbl_5Sahaj.ItemsSource = null;

                    tbl_6Sahaj.ItemsSource = null;

                    tbl_7Sahaj.ItemsSource = null;

                    tbl_8Sahaj.ItemsSource = null;

                    tbl_3ASahaj.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_3ASahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3BSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3CSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3DSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_4ASahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4BSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4CSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4DSahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4ESahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_5Sahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_6Sahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_7Sahaj.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_8Sahaj.ItemsSource = new List<DGVGSTNormalForm>();
                }
                else if (iForm == (int)GSTRFormat.SugamForm)
                {
                    tbl_3ASugam.ItemsSource = null;
                    tbl_3ASugam.ItemsSource = null;

                    tbl_Rtn3BSugam.ItemsSource = null;

                    tbl_Rtn3CSugam.ItemsSource = null;

                    tbl_Rtn3DSugam.ItemsSource = null;

                    tbl_4ASugam.ItemsSource = null;

                    tbl_Rtn4BSugam.ItemsSource = null;

                    tbl_Rtn4CSugam.ItemsSource = null;

                    tbl_Rtn4DSugam.ItemsSource = null;

                    tbl_Rtn4ESugam.ItemsSource = null;

                    tbl_5Sugam.ItemsSource = null;

                    tbl_6Sugam.ItemsSource = null;

                    tbl_7Sugam.ItemsSource = null;

                    tbl_8Sugam.ItemsSource = null;

                    tbl_3ASugam.ItemsSource = new List<DGVGSTNormalForm>();
                    tbl_3ASugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3BSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3CSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn3DSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_4ASugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4BSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4CSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4DSugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_Rtn4ESugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_5Sugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_6Sugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_7Sugam.ItemsSource = new List<DGVGSTNormalForm>();

                    tbl_8Sugam.ItemsSource = new List<DGVGSTNormalForm>();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdStatuatoryReturns] ResetGrids : " + ex.Message);
            }
        }
        #endregion

        #region Get Normal Form Grid Values
        /// <summary>
        /// Binds each grid of the chosen form to the matching list of a freshly loaded data object:
        /// NormalForm uses LoadNormalFormData, SahajForm uses LoadSahajData and SugamForm uses
        /// LoadSugamData. The loads take no arguments, so the dates, tag and company picked on the
        /// selection panel are not passed from here. Each grid's LoadingRow handler then colours
        /// and locks the rows by position.
        /// </summary>
        private void DataLoadintoNormalGrids(int iForm)
        {
            try
            {
                BLStatuatoryReturns objBL = new BLStatuatoryReturns();
                if (iForm == (int)GSTRFormat.NormalForm)
                {
                    // A null GSTDataList would make the first property access throw. The catch
                    // then reports it, and the grids keep the empty lists from ResetGrids.
                    GSTNormalFormDataList GSTDataList = objBL.LoadNormalFormData();
                    tbl_3ANF.ItemsSource = GSTDataList.lstTbl_3A;
                    tbl_Rtn3BNF.ItemsSource = GSTDataList.lstTbl_3B;
                    tbl_Rtn3CNF.ItemsSource = GSTDataList.lstTbl_3C;
                    tbl_Rtn3DNF.ItemsSource = GSTDataList.lstTbl_3D;
                    tbl_Rtn3ENF.ItemsSource = GSTDataList.lstTbl_3E;
                    tbl_4ANF.ItemsSource = GSTDataList.lstTbl_4A;
                    tbl_Rtn4BNF.ItemsSource = GSTDataList.lstTbl_4B;
                    tbl_Rtn4C.ItemsSource = GSTDataList.lstTbl_4C;
                    tbl_Rtn4DNF.ItemsSource = GSTDataList.lstTbl_4D;
                    tbl_Rtn4E.ItemsSource = GSTDataList.lstTbl_4E;
                    tbl_5NF.ItemsSource = GSTDataList.lstTbl_5;
                    tbl_6NF.ItemsSource = GSTDataList.lstTbl_6;
                    tbl_7NF.ItemsSource = GSTDataList.lstTbl_7;
                    tbl_8NF.ItemsSource = GSTDataList.lstTbl_8;
                }
                else if (iForm == (int)GSTRFormat.SahajForm)
                {
                    // Sahaj has no table 3E list, so its 3D grid holds the totals, matching the
                    // Description-bound total column CreateGrids gave it.
                    GSTSahajDataList GSTDataList = objBL.LoadSahajData();
                    tbl_3ASahaj.ItemsSource = GSTDataList.lstTbl_3A;
                    tbl_Rtn3BSahaj.ItemsSource = GSTDataList.lstTbl_3B;
                    tbl_Rtn3CSahaj.ItemsSource = GSTDataList.lstTbl_3C;
                    tbl_Rtn3DSahaj.ItemsSource = GSTDataList.lstTbl_3D;
                    tbl_4ASahaj.ItemsSource = GSTDataList.lstTbl_4A;
                    tbl_Rtn4BSahaj.ItemsSource = GSTDataList.lstTbl_4B;
                    tbl_Rtn4CSahaj.ItemsSource = GSTDataList.lstTbl_4C;
                    tbl_Rtn4DSahaj.ItemsSource = GSTDataList.lstTbl_4D;
                    tbl_Rtn4ESahaj.ItemsSource = GSTDataList.lstTbl_4E;
                    tbl_5Sahaj.ItemsSource = GSTDataList.lstTbl_5;
                    tbl_6Sahaj.ItemsSource = GSTDataList.lstTbl_6;
                    tbl_7Sahaj.ItemsSource = GSTDataList.lstTbl_7;
                    tbl_8Sahaj.ItemsSource = GSTDataList.lstTbl_8;
                }
                else if (iForm == (int)GSTRFormat.SugamForm)
                {
                    // Sugam follows the Sahaj shape: thirteen grids, with 3D carrying the totals.
                    GSTSugamDataList GSTDataList = objBL.LoadSugamData();
                    tbl_3ASugam.ItemsSource = GSTDataList.lstTbl_3A;
                    tbl_Rtn3BSugam.ItemsSource = GSTDataList.lstTbl_3B;
                    tbl_Rtn3CSugam.ItemsSource = GSTDataList.lstTbl_3C;
                    tbl_Rtn3DSugam.ItemsSource = GSTDataList.lstTbl_3D;
                    tbl_4ASugam.ItemsSource = GSTDataList.lstTbl_4A;
                    tbl_Rtn4BSugam.ItemsSource = GSTDataList.lstTbl_4B;
                    tbl_Rtn4CSugam.ItemsSource = GSTDataList.lstTbl_4C;
                    tbl_Rtn4DSugam.ItemsSource = GSTDataList.lstTbl_4D;
                    tbl_Rtn4ESugam.ItemsSource = GSTDataList.lstTbl_4E;
                    tbl_5Sugam.ItemsSource = GSTDataList.lstTbl_5;
                    tbl_6Sugam.ItemsSource = GSTDataList.lstTbl_6;
                    tbl_7Sugam.ItemsSource = GSTDataList.lstTbl_7;
                    tbl_8Sugam.ItemsSource = GSTDataList.lstTbl_8;
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] DataLoadintoGrids() : " + ex.Message.ToString());
            }
        }
        #endregion


        #endregion

    }
}

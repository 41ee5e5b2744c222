/*
 * Shows a popup that exports GSTR1 data for a chosen return period to Excel or JSON. The
 * constructor loads GST preferences, fills the period list, and decides whether the multi-entity
 * tag picker and the e-invoice exclusion checkbox are shown. On export, the click handler checks
 * the period and tag, picks the current or old GSTIN and place of supply, builds the tag filter,
 * and checks that required GST fields are present. It then asks for confirmation and calls
 * UploadExcelDataToOfflineTool with the period's query, year and month. Several fields carry this
 * state into the upload, and the click handler fills them just before that call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using SetLog = TelsaRix.Schema.SetLog;

using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Runtime.InteropServices;
using System.Windows.Shell;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1ExcelCSVJSON.xaml
    /// </summary>
    public partial class wndGSTR1ExcelCSVJSON : FPopupWindow
    {
        # region Global Declarations

        /// <summary>
        /// Read once when the window is built; Convert.ToInt32 turns a missing (null) property into
        /// 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDatetime = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Replaced in the constructor by the stored preferences; the export click later overwrites
        /// its two aggregate turnover values with the selected tag's figures.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        BLGSTR1 objBLG1 = new BLGSTR1();
        List<GSTR1Filter> lstGST1AFilter;
        string sCustFilterQry = string.Empty;
        string sSelfInvoiceCondition = string.Empty;
        string sError = string.Empty;
        CheckBox chkE = null;
        /// <summary>
        /// Started at most once, from Window_ContentRendered; the export button calls the upload
        /// directly instead of through this worker.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Recomputed on each export click from the period text; when it is 1, the old-GSTIN
        /// lookups are skipped.
        /// </summary>
        int iDamanDiuFlag = 0;
        int iCNDNDelinkFlag = 0;
        /// <summary>
        /// The GSTIN and state code used for the export. They hold -1 and empty until the first
        /// export click gets past its tag checks.
        /// </summary>
        int iPrefPlaceofSupply = -1;
        string sPrefGSTIN = string.Empty;
        string sMultiCompanyName = string.Empty;
        /// <summary>
        /// Either the selected tag id or, for a group tag, the id string returned for the group. It
        /// stays empty until an export click sets it, and worker_DoWork passes whatever it holds at
        /// that moment.
        /// </summary>
        string sTagMasterIds = string.Empty;
        string GSTVersion = string.Empty;
        ClsDradeVel objClsDradeVel = new ClsDradeVel();
        #endregion

        #region Constructor

        public wndGSTR1ExcelCSVJSON(string sVersion)
        {
            InitializeComponent();
            // For example, a version argument of "3" gives "V3".
            GSTVersion = "V" + sVersion;

            // PreviewKeyDown tunnels from the window down, so HandleEsc sees Escape even when a
            // child control has focus.
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
            int iYearID = BL.GetiYearID.iYearID;
            objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
            // A failed preference load is only logged; the constructor carries on with whatever
            // object was returned.
            if (!string.IsNullOrEmpty(sError))
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1ExcelCSVJSON] : GetPreferencesDetails -  " + sError);
            }
            BindcmbMonth(false);
            BindMonthQM();

            // The tag picker stays usable only when a CD id string is returned and the preferences
            // carry both a positive iCDId and a tag index of 0 or more; otherwise it and its label
            // are collapsed.
            if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
            {
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    foptMultyEntiyTag.IsEnabled = true;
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

            GSTEInvoice objEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sError);
            // The checkbox is made visible only when an e-invoice setup exists; otherwise it keeps
            // its XAML visibility.
            if (objEInvoice.iEInvoiceId > 0)
            {
                ChkExcludeEInvoiceData.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Methods

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// The worker is started once, after the window is first shown, if a month is already
        /// selected. ProgressChanged is attached
        /// after RunWorkerAsync, so a report raised before that line has no handler.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            // BindcmbMonth sets SelectedIndex to -1 in the constructor, so the worker starts here
            // only if a period was selected after that and before the first render.
            if (fcboAsonMonth.SelectedIndex != -1)
                worker.RunWorkerAsync();
            worker.ProgressChanged += Worker_ProgressChanged;
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (fcboAsonMonth.SelectedIndex == -1)
            {
                FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                fcboAsonMonth.Focus();
                return;
            }
            else
            {
                // The period text loses its spaces before lookup, so "April 2019" is passed as
                // "April2019"; the same form is used for the dates query and the CN/DN flag.
                iDamanDiuFlag = objBLGen.GetDamanDiuFlag(fcboAsonMonth.Text.Replace(" ", ""));
                if (objPref.iTag > -1)
                {
                    bool IsGroup = false;
                    string sMultiGSTIN = string.Empty, sMultiOldGSTIN = string.Empty;
                    sSelfInvoiceCondition = string.Empty;
                    sTagMasterIds = string.Empty;
                    decimal fAggregateTurnOverLFY = 0, fAggregateTurnOverAprJun = 0;
                    // A tag must be picked whenever the preferences name a tag; the message reuses
                    // the label text that BindOptTags set from the master name.
                    if (foptMultyEntiyTag.SelectedID <= 0)
                    {
                        FMessageBox.Show(lblMultyentity.Content?.ToString() + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptMultyEntiyTag.Focus1();
                        return;
                    }

                    // One call returns the tag's GSTIN and, through its ref parameters, whether
                    // the tag is a group plus both aggregate turnover figures.
                    sMultiGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref IsGroup, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref sError);
                    if (fAggregateTurnOverLFY <= 0)
                    {
                        FMessageBox.Show("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + foptMultyEntiyTag.Text + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        foptMultyEntiyTag.Focus1();
                        return;
                    }

                    int iPlaceofSupply = 0;
                    sError = string.Empty;
                    // When the Daman-Diu flag is 1, the old GSTIN is not looked up and
                    // iPlaceofSupply stays 0, so the branch below always takes the current-GSTIN
                    // path.
                    sMultiOldGSTIN = iDamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref iPlaceofSupply, ref sError);

                    // Only a returned place of supply of 25 switches the export to the tag's old
                    // GSTIN, which must then be non-empty.
                    if (iDamanDiuFlag == 0 && iPlaceofSupply == 25)
                    {
                        if (string.IsNullOrEmpty(sMultiOldGSTIN))
                        {
                            FMessageBox.Show("Selected tag (" + foptMultyEntiyTag.Text + ") OLD GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            foptMultyEntiyTag.Focus1();
                            return;
                        }
                        sPrefGSTIN = sMultiOldGSTIN;
                        iPrefPlaceofSupply = iPlaceofSupply;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(sMultiGSTIN))
                        {
                            FMessageBox.Show("Selected tag (" + foptMultyEntiyTag.Text + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            foptMultyEntiyTag.Focus1();
                            return;
                        }
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref IsGroup, ref sError);
                        sPrefGSTIN = sMultiGSTIN;
                    }

                    // The tag's turnover figures replace those loaded from preferences, so later
                    // steps see the values for the selected entity.
                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;

                    if (IsGroup)
                    {
                        sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
                        // A null result means the lookup failed and sError is shown. An empty
                        // result falls back to the selected id alone.
                        if (sTagMasterIds != null)
                        {
                            if (string.IsNullOrEmpty(sTagMasterIds)) sTagMasterIds = foptMultyEntiyTag.SelectedID.ToString();
                        }
                        else
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sTagMasterIds);
                    }
                    else
                    {
                        sTagMasterIds = foptMultyEntiyTag.SelectedID.ToString();
                        sCustFilterQry = objBLG1.GetTagQry(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID);
                    }
                    // The self-invoice condition always mirrors the tag filter query built just
                    // above.
                    sSelfInvoiceCondition = sCustFilterQry;
                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
                }
                else
                {
                    int iOldState = 0;
                    // TryParse leaves iOldState at 0 when the code is empty or non-numeric, so the
                    // old GSTIN is used only for a state code that parses to a positive number.
                    if (int.TryParse(objPref.sOLDStateCode, out iOldState))
                    {
                    }
                    if (iDamanDiuFlag == 0 && iOldState > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOldState;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code gives place of supply 0; a non-numeric one makes
                        // Convert.ToInt32 throw here.
                        iPrefPlaceofSupply = string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                int iYear = 0, iMonth = 0;
                // Returns the date query for the period and fills iYear and iMonth through ref for
                // the upload call.
                string sQry = objBLG1.GetSEDatesQry(fcboAsonMonth.Text.Replace(" ", ""), ref iYear, ref iMonth);

                iCNDNDelinkFlag = objBLGen.GetCNDNDelinkFlag(iCompId, fcboAsonMonth.Text.Replace(" ", ""));

                // The wait cursor covers only the field check. Each message box inside it switches
                // to the arrow cursor for as long as it is open.
                using (new OverrideCursor(Cursors.Wait))
                {
                    #region Logs check
                    string sLogFile = AppDomain.CurrentDomain.BaseDirectory.ToString();
                    // A null builder means the check itself failed. Non-empty text lists missing
                    // fields, which are logged and the log opened, and the export stops. Only
                    // empty text lets the export go on.
                    StringBuilder builder = objBLGen.CheckGSTFieldsValid(iCompId, ref sError, iYear);
                    if (builder != null)
                    {
                        if (builder.ToString().Trim() != "")
                        {
                            if (builder.ToString().Trim() != "") SetLog.Log("GSTMissingFields", " GSTMissingFields : " + builder.ToString());
                            if (objBLGen.GSTLogOpen("GSTMissingFields", ref sError) == null)
                            {
                                using (new OverrideCursor(Cursors.Arrow))
                                {
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            return;
                        }
                    }
                    else
                    {
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return;
                    }
                    #endregion
                }

                string sExportType = string.Empty;
                // If neither radio button is checked, the type stays empty and the dialog text
                // names no format.
                if (rbExcel.IsChecked == true) sExportType = "Excel"; else if (rbJSON.IsChecked == true) sExportType = "JSON";

                #region option Window
                FDtlsMessgebox objWindow = new FDtlsMessgebox();
                objWindow.AddOption("Ok", "It will export to " + sExportType);
                objWindow.AddOption("Cancel", "Return to screen");
                objWindow.Show("GSTR1 Offline Upload", " Do you want to export data to the " + sExportType + "?", " Else Select Cancel", false, true);
                // Option indexes follow the AddOption order, so 0 is "Ok"; any other value leaves
                // the window unchanged.
                int confirmed = objWindow.SelectedOption;
                #endregion
                if (confirmed == 0) //OK clicked
                {
                    btnExport.IsEnabled = false;
                    // The window grows to make room for the progress bar and status labels, and it
                    // shrinks back to 280 once the upload returns.
                    this.Height = 330;
                    pbStatus.Visibility = Visibility.Visible;
                    lblStausMsg.Content = "Please Wait...";
                    SetProgressBarValue(0.0);
                    bool bExcludeEInvoiceFlag = false;
                    if (ChkExcludeEInvoiceData.IsChecked == true)
                    {
                        bExcludeEInvoiceFlag = true;
                    }
                    // Called directly on the UI thread, so the status labels and button are reset
                    // only after the upload finishes.
                    var eResult = UploadExcelDataToOfflineTool(sTagMasterIds, sQry, iYear, iMonth, bExcludeEInvoiceFlag);
                    if (!eResult)
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                        }

                    lblStausMsg.Content = string.Empty;
                    lblStausPercent.Content = string.Empty;
                    pbStatus.Visibility = Visibility.Hidden;
                    this.Height = 280;
                    btnExport.IsEnabled = true;
                }
            }
        }
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the thread that started the worker, so the bar can be set directly.
            pbStatus.Value = e.ProgressPercentage;
        }
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The whole body is marshalled back to the UI thread, so it can read the combo box and
            // checkbox. The upload therefore runs on that thread while the worker thread waits.
            this.Dispatcher.Invoke(() =>
            {
                int iYear = 0, iMonth = 0;
                string sQry = objBLG1.GetSEDatesQry(fcboAsonMonth.Text.Replace(" ", ""), ref iYear, ref iMonth);
                bool bExcludeEInvoiceFlag = false;
                var result = false;
                if (ChkExcludeEInvoiceData.IsChecked == true)
                {
                    bExcludeEInvoiceFlag = true;
                }
                result = UploadExcelDataToOfflineTool(sTagMasterIds, sQry, iYear, iMonth, bExcludeEInvoiceFlag);
                // 100 is reported only when the upload returns true; a failed upload leaves the
                // bar where it was.
                if (result)
                    worker.ReportProgress(100);
            });
        }
        /// <summary>
        /// Sets the bar, then dispatches at Background priority. Dispatcher.Invoke waits until
        /// higher-priority pending work, such as rendering, has run, so the new value and the
        /// percent label can be painted during a long call.
        /// </summary>
        void SetProgressBarValue(double dProgress)
        {

            pbStatus.Value = dProgress;
            pbStatus.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                pbStatus.Value = dProgress;
                lblStausPercent.Content = dProgress.ToString() + "%";
            }));
        }

        /// <summary>
        /// Builds the period list from the accounting year's start up to the current month
        /// (monthly) or quarter. It clears the selection and reports any exception in a message box
        /// and the UI log.
        /// </summary>
        private void BindcmbMonth(bool bQarter)
        {
            try
            {
                BL_Registry objBLR = new BL_Registry();
                List<string> colMonth = new List<string>();
                int iYearID = BL.GetiYearID.iYearID;
                string sDatetime = string.Empty;
                string sFromAccountingYear = string.Empty;
                bool bFirst2017 = false;
                bool isYearUpdated = false;
                // Defaults to July 2017; an accounting year starting in any other year begins in
                // April of that year.
                int iFromMonth = 7;
                int iFromFinancialYear = 2017;
                GSTPreferences objCompferences = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                if (objCompferences != null)
                {
                    sFromAccountingYear = objCompferences.sAccountingYear;
                    // Keeps the first four characters, so "2019-2020" gives "2019". A shorter
                    // string throws and ends in the catch below.
                    sFromAccountingYear = sFromAccountingYear.Substring(0, 4);
                    if (sFromAccountingYear != "2017")
                    {
                        iFromFinancialYear = Convert.ToInt32(sFromAccountingYear);
                        iFromMonth = 4;
                    }
                }
                //To set dates if 2017 sept file from Next years
                int iNextYearID = iYearID + 1;
                // Yields 1 only when exactly one preferences row exists for the following year id.
                string sQry = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iNextYearID.ToString();
                DataSet ds = objBLR.GetData(sQry, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        isYearUpdated = Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 ? false : true;
                    // Start years before 2017 are moved to July 2017 only when isYearUpdated is
                    // true.
                    if (isYearUpdated && iFromFinancialYear < 2017)
                    {
                        iFromFinancialYear = 2017;
                        iFromMonth = 7;
                    }
                }
                //End
                if (!bQarter)
                {
                    #region Month
                    // Each pass adds "MonthName Year" in the current culture, and the loop stops
                    // after adding the current month.
                    while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sDatetime)
                    {
                        // When the following year already has preferences, the list stops after
                        // March of the next calendar year. For example, it runs from April 2019 to
                        // March 2020 and breaks when April 2020 comes up.
                        if (!isYearUpdated && bFirst2017 && iFromMonth == 4)
                            break;
                        sDatetime = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iFromMonth) + " " + iFromFinancialYear.ToString();
                        colMonth.Add(sDatetime);

                        // Stops once the added month is the current month or later in the current
                        // year.
                        if (DateTime.Now.Year <= Convert.ToInt32(iFromFinancialYear) && DateTime.Now.Month <= iFromMonth)
                            break;
                        iFromMonth++;
                        // Rolls December over to January of the next year and marks that a year
                        // boundary was crossed, which the March cutoff above relies on.
                        if (iFromMonth == 13)
                        {
                            iFromMonth = 1;
                            iFromFinancialYear++;
                            bFirst2017 = true;
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Quarters
                    DateTime dtNow = DateTime.Now;
                    int iMonth = dtNow.Month;
                    int iYear = dtNow.Year;
                    // Years before 2017 are shown from the 2017 quarter layout.
                    if (Convert.ToInt32(sFromAccountingYear) < 2017) { sFromAccountingYear = "2017"; }
                    if (sFromAccountingYear == "2017")
                    {
                        colMonth.Add("July 2017");
                        colMonth.Add("Aug-Sep 2017");
                        colMonth.Add("Oct-Dec 2017");
                        int iStart = Convert.ToInt32(sFromAccountingYear) + 1;



                        // Example in August 2019: after the three 2017 entries, the inner loop
                        // adds the Apr-Jun, Jul-Sep and Oct-Dec 2018 quarters plus Jan-Mar 2019.
                        // Then Apr-Jun 2019 and Jul-Sep 2019 are added, since 8 >= 7.
                        while (iStart <= iYear)
                        {
                            if (iYear > iStart && iYear != 2017)
                            {
                                while (iStart < iYear)
                                {
                                    colMonth.Add("Apr-Jun " + iStart.ToString());
                                    colMonth.Add("Jul-Sep " + iStart.ToString());
                                    colMonth.Add("Oct-Dec " + iStart.ToString());
                                    if (iMonth >= 1) colMonth.Add("Jan-Mar " + (iStart + 1).ToString());

                                    iStart++;
                                }
                                if (iMonth >= 4) colMonth.Add("Apr-Jun " + iYear.ToString());
                                if (iMonth >= 7) colMonth.Add("Jul-Sep " + iYear.ToString());
                                if (iMonth >= 10)
                                {
                                    colMonth.Add("Oct-Dec " + iYear.ToString());
                                }

                            }
                            else
                            {
                                if (iMonth >= 1) colMonth.Add("Jan-Mar " + iStart.ToString());
                                if (isYearUpdated)
                                {
                                    if (iMonth >= 4) colMonth.Add("Apr-Jun " + iStart.ToString());
                                    if (iMonth >= 7) colMonth.Add("Jul-Sep " + iStart.ToString());
                                    if (iMonth >= 10) colMonth.Add("Oct-Dec " + iStart.ToString());
                                }
                            }

                            iStart++;
                        }
                    }
                    else
                    {
                        // Quarters start in April of the accounting year's first calendar year and
                        // go up to the quarter containing the current month.
                        int iStart = Convert.ToInt32(sFromAccountingYear);

                        if (iYear > iStart)
                        {
                            while (iStart < iYear)
                            {
                                colMonth.Add("Apr-Jun " + iStart.ToString());
                                colMonth.Add("Jul-Sep " + iStart.ToString());
                                colMonth.Add("Oct-Dec " + iStart.ToString());
                                if (iMonth >= 1) colMonth.Add("Jan-Mar " + (iStart + 1).ToString());
                                iStart++;
                            }
                            if (iMonth >= 4) colMonth.Add("Apr-Jun " + iYear.ToString());
                            if (iMonth >= 7) colMonth.Add("Jul-Sep " + iYear.ToString());
                            if (iMonth >= 10)
                            {
                                colMonth.Add("Oct-Dec " + iYear.ToString());
                            }
                        }
                        else
                        {
                            if (iMonth >= 4) colMonth.Add("Apr-Jun " + iStart.ToString());
                            if (iMonth >= 7) colMonth.Add("Jul-Sep " + iStart.ToString());
                            if (iMonth >= 10)
                            {
                                colMonth.Add("Oct-Dec " + iStart.ToString());
                                if (iMonth >= 1) colMonth.Add("Jan-Mar " + iStart.ToString());
                            }
                        }
                    }
                    #endregion
                }
                // The selection is cleared, so the user must choose a period before exporting.
                fcboAsonMonth.ItemsSource = colMonth;
                fcboAsonMonth.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BindcmbMonth : " + ex.Message);
            }
        }

        /// <summary>
        /// Points the tag picker at the tag master's table for the current year and labels it with
        /// the master name, using the first row returned.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                int iYearID = BL.GetiYearID.iYearID;
                List<TagDetails> lstTag = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (lstTag != null)
                {
                    if (lstTag.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        // The table name gets the year id appended, for example a year id of 5
                        // gives TableName + "_5".
                        foptMultyEntiyTag.TableView = string.Format(lstTag[0].TableName + "_" + iYearID.ToString());
                        // Excludes records whose iStatus is 1 or 5 and keeps only rows with
                        // iTreeId 0.
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = lstTag[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1ExcelCSVJSON] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1ExcelCSVJSON] BindOptTags : " + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Escape closes the window the same way the Cancel button does.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        #endregion
    }
}

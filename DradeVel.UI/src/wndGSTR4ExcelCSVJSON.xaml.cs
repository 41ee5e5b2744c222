/*
 * Exports GSTR-4 data for a compounding taxpayer to Excel or JSON for one chosen year and quarter.
 * The constructor loads GST preferences, binds the year list and shows the tag picker only when a
 * multi-entity tag is configured. btnExport_Click then checks the inputs and the taxpayer type,
 * and resolves the GSTIN and place of supply from the tag or the preferences. It also builds the
 * quarter date query, stops if GST fields are missing, asks for confirmation and calls
 * UploadExcelDataToOfflineTool. The fields it fills (sPrefGSTIN, iPrefPlaceofSupply,
 * sTagMasterIds, sCustFilterQry, the Daman-Diu and CN/DN flags) are shared state that the export
 * reads, so they are only current after a successful pass through that handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data.SqlClient;
using System.Threading;
using System.ComponentModel;
using System.Data.OleDb;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DataTable = System.Data.DataTable;
using Point = System.Windows.Point;
using Exception = System.Exception;
using Application = System.Windows.Application;
using MessageBox = FControls.FMessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using Newtonsoft.Json;
using SetLog = TelsaRix.Schema.SetLog;
using System.Text;
using System.Windows.Documents;
using System.Web.Script.Serialization;
using System.IO.Compression;


namespace DradeVel.UI
{
    #region GSTR4ExcelCSVJSON
    public partial class wndGSTR4ExcelCSVJSON : FPopupWindow
    {

        /// <summary>
        /// Read once when the window is built, from the "CompId" application property;
        /// Convert.ToInt32 turns a missing (null) property into 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDatetime = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Replaced in the constructor by the loaded preferences; btnExport_Click later writes the
        /// aggregate turnover values into it, so those values belong to this window's last export.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        BLGSTR4 objBLG4 = new BLGSTR4();
        BLGSTR1 objBLG1 = new BLGSTR1();
        /// <summary>
        /// Filled only on the tag path of btnExport_Click; sSelfInvoiceCondition is cleared at the
        /// start of that path and ends up holding the same text as sCustFilterQry.
        /// </summary>
        string sCustFilterQry = string.Empty;
        string sSelfInvoiceCondition = string.Empty;
        string sError = string.Empty;
        BackgroundWorker worker = new BackgroundWorker();
        BackgroundWorker GSTR4savebw = new BackgroundWorker();
        string sGSTNMonth = string.Empty;
        int iCNDNDelinkFlag = 0;
        int iDamanDiuFlag = 0;
        /// <summary>
        /// -1 until btnExport_Click resolves a place of supply, either from the tag or from the
        /// preference state codes.
        /// </summary>
        int iPrefPlaceofSupply = -1;
        string sPrefGSTIN = string.Empty;
        string sMultiCompanyName = string.Empty;
        /// <summary>
        /// Holds the selected tag's master id, or for a group tag the ids returned by
        /// GetMultiEnityTagIsGroup; both export paths pass it to UploadExcelDataToOfflineTool.
        /// </summary>
        string sTagMasterIds = string.Empty;
        int iCompoundTaxPayerType = 0;
        string GSTVersion = string.Empty;
        ClsDradeVel objClsDradeVel = new ClsDradeVel();
        /// <summary>
        /// GSTVersion gets a "V" prefix, so "3.1" becomes "V3.1". A preferences load error is only
        /// logged, and construction continues with whatever object came back.
        /// </summary>
        public wndGSTR4ExcelCSVJSON(string sVersion, bool bIsCompoundTaxPayer)
        {
            InitializeComponent();
            PreviewKeyDown += new KeyEventHandler(HandleEsc);
            GSTVersion = "V" + sVersion;
            int iYearID = BL.GetiYearID.iYearID;
            objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
            if (!string.IsNullOrEmpty(sError))
            { FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] : GetPreferencesDetails -  " + sError); }
            // Runs before the tag binding, so the tag branch below can enable the tag picker again
            // even when bIsCompoundTaxPayer is false.
            EnableDisableControls(bIsCompoundTaxPayer);
            BindComboYears();
            // BindComboYears has just reset the year selection to -1, so this call binds no
            // quarters; the quarter list fills only once a year is chosen.
            BindComboQuarters(true);
            // Set after InitializeComponent so that radio-button Checked events raised while the
            // XAML loads are ignored by rbType_Checked.
            bRbn = true;
            if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
            {
                // The tag picker is offered only when a CD id string exists, the preferences carry
                // a positive iCDId and a tag index is configured (iTag above -1); otherwise the
                // picker and its label are hidden.
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    foptMultyEntiyTag.IsEnabled = true;
                    BindOptTags(iCompId);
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
        }

        private void EnableDisableControls(bool bIsCompoundTaxPayer)
        {
            fcboYear.IsEnabled = bIsCompoundTaxPayer;
            fcboQuarter.IsEnabled = bIsCompoundTaxPayer;
            foptMultyEntiyTag.IsEnabled = bIsCompoundTaxPayer;
            btnExport.IsEnabled = bIsCompoundTaxPayer;
        }

        /// <summary>
        /// DoWork is attached before the run, but ProgressChanged is attached after it. This still
        /// works because DoWork's Dispatcher.Invoke cannot run until this UI-thread handler
        /// returns. Because BindComboYears clears the year selection, the automatic export starts
        /// only if a year and quarter are selected by the first render.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            if (fcboYear.SelectedIndex != -1 && fcboQuarter.SelectedIndex != -1)
                worker.RunWorkerAsync();
            worker.ProgressChanged += Worker_ProgressChanged;
        }

        private void fcboYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Rebinding also resets the quarter selection to -1, so a new year always needs a
                // new quarter choice.
                BindComboQuarters();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] fcboYear_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Lists every year from the accounting year's first four characters up to the current
        /// year, with 2017 as the floor. For example, "2019-2020" in 2024 gives 2019 to 2024.
        /// Unparsable text gives 2017 onward, and a null or shorter string throws, which is
        /// reported by the catch below.
        /// </summary>
        private void BindComboYears()
        {
            try
            {
                List<string> comboSource = new List<string>();

                BL_Registry objBLReg = new BL_Registry();
                string sError = string.Empty;
                string sAccountingYear = objPref.sAccountingYear;
                sAccountingYear = sAccountingYear.Substring(0, 4);
                bool bNextFY = false;
                bool bFYYears = false;
                string sComboItem = string.Empty;
                DateTime now = DateTime.Now;
                int year = now.Year;
                int i = 0;
                if (Int32.TryParse(sAccountingYear, out i))
                {
                    if (i < 2017) { i = 2017; }
                }
                else
                {
                    i = 2017;
                }
                while (year >= i)
                {
                    comboSource.Add(i.ToString());
                    i++;
                }
                fcboYear.ItemsSource = comboSource;
                // No year is preselected, which keeps the quarter combo empty and the export
                // button's checks in force.
                fcboYear.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] BindComboYears : " + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is bound unless a year is selected. bLoad or any past year other than 2017 lists
        /// all four quarters. 2017 lists only Jul-Sep and Oct-Dec. Any other year lists the
        /// quarters that have started by the current month; in May, for example, that is Jan-Mar
        /// and Apr-Jun.
        /// </summary>
        private void BindComboQuarters(bool bLoad = false)
        {
            try
            {
                List<string> comboQuarters = new List<string>();
                DateTime now = DateTime.Now;
                int month = now.Month;
                int nYear = now.Year;
                int nYearID = 2017;
                string sQuarters = string.Empty;
                if (fcboYear.SelectedIndex != -1)
                {
                    nYearID = Convert.ToInt32(fcboYear.SelectedValue);
                    // bLoad is tested first, so with bLoad set even 2017 would get all four
                    // quarters.
                    if (bLoad || (nYearID < nYear && nYearID != 2017))
                    {
                        comboQuarters.Add("Jan-Mar");
                        comboQuarters.Add("Apr-Jun");
                        comboQuarters.Add("Jul-Sep");
                        comboQuarters.Add("Oct-Dec");
                    }
                    else if (nYearID == 2017)
                    {
                        comboQuarters.Add("Jul-Sep");
                        comboQuarters.Add("Oct-Dec");
                    }
                    else
                    {
                        if (month >= 1) comboQuarters.Add("Jan-Mar");
                        if (month >= 4) comboQuarters.Add("Apr-Jun");
                        if (month >= 7) comboQuarters.Add("Jul-Sep");
                        if (month >= 10) comboQuarters.Add("Oct-Dec");
                    }
                    fcboQuarter.ItemsSource = comboQuarters;
                    fcboQuarter.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] BindComboQuarters : " + ex.Message);
            }
        }

        /// <summary>
        /// Takes the first tag definition for objPref.iTag. The picker's view becomes that
        /// definition's table name plus "_" and the year id, so year id 5 gives
        /// "&lt;TableName&gt;_5". Rows with iStatus 1 or 5 and rows with iTreeId other than 0 are
        /// filtered out. A null list is treated as an error and shows sError; an empty list changes
        /// nothing.
        /// </summary>
        private void BindOptTags(int iCompId)
        {
            try
            {
                int iYearID = BL.GetiYearID.iYearID;
                List<TagDetails> ltagdetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (ltagdetails != null)
                {
                    if (ltagdetails.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        foptMultyEntiyTag.TableView = string.Format(ltagdetails[0].TableName + "_" + iYearID.ToString());
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = ltagdetails[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] BindOptTags : " + sError);
                    MessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] BindOptTags : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// bRbn stays false until the constructor finishes. bSavebtn, when set, stops the JSON
        /// option from enabling Save.
        /// </summary>
        bool bRbn = false; bool bSavebtn = false;
        /// <summary>
        /// Tells the buttons apart by control name: choosing JSON enables Save and choosing Excel
        /// disables it.
        /// </summary>
        private void rbType_Checked(object sender, RoutedEventArgs e)
        {
            if (bRbn)
            {
                RadioButton clickedButton = sender as RadioButton;
                if (clickedButton.Name == "rbJSON" && !bSavebtn)
                    btnSave.IsEnabled = true;
                else if (clickedButton.Name == "rbExcel")
                    btnSave.IsEnabled = false;
            }

        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (fcboYear.SelectedIndex == -1)
            {
                MessageBox.Show("Year selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                fcboYear.Focus();
                return;
            }
            if (fcboQuarter.SelectedIndex == -1)
            {
                MessageBox.Show("Quarter selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                fcboQuarter.Focus();
                return;
            }
            string sYear = fcboYear.Text;
            string sQuarter = fcboQuarter.Text;
            // Period text such as "Apr-Jun 2019", used for both the Daman-Diu flag and the CN/DN
            // delink flag.
            string sSelPeriod = sQuarter + " " + sYear;
            iDamanDiuFlag = objBLGen.GetDamanDiuFlag(sSelPeriod);

            if (objPref.iTag > -1)
            {
                string sTaxPayers = string.Empty; bool GroupFlag = false;
                string sMultiENGSTIN = string.Empty; string sGSTINByState = string.Empty;
                sSelfInvoiceCondition = string.Empty; sTagMasterIds = string.Empty;
                decimal fAggregateTurnOverLFY = 0; decimal fAggregateTurnOverAprJun = 0;
                // A SelectedID of 0 or less means no tag master was picked.
                if (!(foptMultyEntiyTag.SelectedID > 0))
                {
                    MessageBox.Show(lblMultyentity.Content?.ToString() + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptMultyEntiyTag.Focus1(); return;
                }
                // Reads the tag master's TypeofTaxpayers field. An empty value becomes "0" and is
                // then rejected, because only types 1, 11 and 12 pass; non-numeric text would make
                // Convert.ToInt32 throw here.
                sTaxPayers = objBLGen.GetMasterTagFieldValue(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, "TypeofTaxpayers", ref sError);
                if (string.IsNullOrEmpty(sTaxPayers))
                {
                    sTaxPayers = "0";
                }
                if ((Convert.ToInt32(sTaxPayers) == 1) || (Convert.ToInt32(sTaxPayers) == 11) || (Convert.ToInt32(sTaxPayers) == 12))
                {
                    iCompoundTaxPayerType = Convert.ToInt32(sTaxPayers);
                }
                else
                {
                    MessageBox.Show("This form is only for Compounding Tax payer.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Returns the tag's GSTIN and, by reference, whether the tag is a group along with
                // its aggregate turnovers.
                sMultiENGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref GroupFlag, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref sError);
                int iPrefPOS = 0; sError = string.Empty;
                // With the Daman-Diu flag at 1 the old GSTIN lookup is skipped, so iPrefPOS stays
                // 0 and the current GSTIN branch is taken.
                string sOldGSTIN = iDamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref iPrefPOS, ref sError);
                // The old GSTIN is used only when the flag is 0 and the tag's old state code is
                // 25; either GSTIN must be non-empty before the export can go on.
                if (iDamanDiuFlag == 0 && iPrefPOS == 25)
                {
                    if (string.IsNullOrEmpty(sOldGSTIN))
                    {
                        MessageBox.Show("Selected tag (" + foptMultyEntiyTag.Text + ") OLD GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        foptMultyEntiyTag.Focus1(); return;
                    }
                    sPrefGSTIN = sOldGSTIN;
                    iPrefPlaceofSupply = iPrefPOS;
                }
                else
                {
                    if (string.IsNullOrEmpty(sMultiENGSTIN))
                    {
                        MessageBox.Show("Selected tag (" + foptMultyEntiyTag.Text + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        foptMultyEntiyTag.Focus1(); return;
                    }
                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref GroupFlag, ref sError);
                    sPrefGSTIN = sMultiENGSTIN;
                }
                objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                // For a group tag, a null id list signals a lookup error and stops the export,
                // while an empty list falls back to the single selected id.
                if (GroupFlag)
                {
                    sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
                    if (sTagMasterIds == null)
                    {
                        MessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); return;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(sTagMasterIds)) sTagMasterIds = foptMultyEntiyTag.SelectedID.ToString();
                    }
                    sCustFilterQry = objBLG4.GetTagQryIsGroup(objPref.iTag, sTagMasterIds);
                }
                else
                {
                    sTagMasterIds = foptMultyEntiyTag.SelectedID.ToString();
                    sCustFilterQry = objBLG4.GetTagQry(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID);
                }
                sSelfInvoiceCondition = sCustFilterQry;
                sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref sError);
            }
            else
            {
                // A failed TryParse leaves i at 0, so a missing or non-numeric old state code
                // falls through to the current GSTIN. For example, "25" with flag 0 selects
                // sOLDGSTIN and place of supply 25.
                int i = 0; if (int.TryParse(objPref.sOLDStateCode, out i)) { }
                if (iDamanDiuFlag == 0 && i > 0)
                {
                    sPrefGSTIN = objPref.sOLDGSTIN;
                    iPrefPlaceofSupply = i;
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    // An empty state code gives place of supply 0; non-numeric text would throw.
                    iPrefPlaceofSupply = string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }
                iCompoundTaxPayerType = objPref.iTypeofTaxPayer;
            }
            int iYear = 0; int iQuarter = 0;
            // Returns the quarter's date-range query and fills iYear and iQuarter, which the field
            // check and the export both use.
            string sFromToDateQry = objBLG4.GetSEQuarterDatesQry(sYear, sQuarter, ref iYear, ref iQuarter);
            iCNDNDelinkFlag = objBLGen.GetCNDNDelinkFlag(iCompId, sSelPeriod);
            // Shows a wait cursor during the field check; the nested Arrow overrides restore the
            // normal pointer while an error box is open.
            using (new OverrideCursor(Cursors.Wait))
            {
                string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                // A null result means the check itself failed, as described in sError. Non-blank
                // text lists missing fields, which are logged to "GSTMissingFields" and opened for
                // the user. In both cases the export stops.
                StringBuilder strMissingFields = objBLGen.CheckGSTFieldsValid(iCompId, ref sError, iYear);
                if (strMissingFields != null)
                {
                    if (strMissingFields.ToString().Trim() != "")
                    {
                        if (strMissingFields.ToString().Trim() != "") SetLog.Log("GSTMissingFields", " GSTMissingFields : " + strMissingFields.ToString());
                        if (objBLGen.GSTLogOpen("GSTMissingFields", ref sError) == null)
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                MessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        return;
                    }
                }
                else
                {
                    using (new OverrideCursor(Cursors.Arrow))
                    {
                        MessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return;
                }
            }
            FDtlsMessgebox objmessgebox = new FDtlsMessgebox();
            if (rbExcel.IsChecked.Value)
            {
                objmessgebox.AddOption("Ok", "It will export to Excel");
                objmessgebox.AddOption("Cancel", "Return to screen");
                objmessgebox.Show("GSTR4 Offline Upload", " Do you want to export data to the Excel?", " Else Select Cancel", false, true);
            }
            else if (rbJSON.IsChecked.Value)
            {
                objmessgebox.AddOption("Ok", "It will export to JSON");
                objmessgebox.AddOption("Cancel", "Return to screen");
                objmessgebox.Show("GSTR4 Offline Upload", " Do you want to export data to the JSON?", " Else Select Cancel", false, true);
            }

            // Option 0 is the first option added, "Ok"; any other choice leaves the window
            // unchanged.
            int iResult = objmessgebox.SelectedOption;
            if (iResult == 0)
            {
                // The export runs on the UI thread, so the window is enlarged from 250 to 300 to
                // show the progress bar, and Export is disabled until the call returns.
                btnExport.IsEnabled = false;
                this.Height = 300;
                pbStatus.Visibility = Visibility.Visible;
                lblStausMsg.Content = "Please Wait...";
                SetProgressBarValue(0);
                bool bResult = UploadExcelDataToOfflineTool(sTagMasterIds, 1, sFromToDateQry, iYear, iQuarter);
                lblStausMsg.Content = string.Empty; lblStausPercent.Content = string.Empty;
                pbStatus.Visibility = Visibility.Hidden;
                this.Height = 250;
                btnExport.IsEnabled = true;
                using (new OverrideCursor(Cursors.Arrow))
                {
                }
            }
        }

        /// <summary>
        /// The value is set directly and then again through Dispatcher.Invoke at Background
        /// priority. Called on the UI thread, that Invoke first processes pending higher-priority
        /// work such as rendering, so the bar and a percentage text like "45%" can repaint during
        /// the blocking export.
        /// </summary>
        private void SetProgressBarValue(double dProgress)
        {
            pbStatus.Value = dProgress;
            pbStatus.Dispatcher.Invoke(
                DispatcherPriority.Background,
                new ThreadStart(delegate
                {
                    pbStatus.Value = dProgress;
                    lblStausPercent.Content = dProgress.ToString() + "%";
                }));
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // DoWork reports only 100, so this handler just fills the bar when an automatic export
            // succeeds.
            pbStatus.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// The whole body is sent back to the UI thread, because the combos belong to it; the
        /// background thread only waits. It reads the same combo text that btnExport_Click uses,
        /// but passes whatever sTagMasterIds currently holds, which is empty until an export from
        /// the button has set it.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                int iYear = 0; int iQuarter = 0;
                string sYear = fcboYear.Text;
                string sQuarter = fcboQuarter.Text;
                string sFromToDateQry = objBLG4.GetSEQuarterDatesQry(sYear, sQuarter, ref iYear, ref iQuarter);
                bool bResult = UploadExcelDataToOfflineTool(sTagMasterIds, 1, sFromToDateQry, iYear, iQuarter);
                if (bResult)
                {
                    worker.ReportProgress(100);
                }
                using (new OverrideCursor(Cursors.Arrow))
                {

                }
            }));
        }

    }
    #endregion
}

/*
 * WPF screen for the GSTR1 return. It loads Focus voucher data into grids, offers a reconciliation
 * load that can download GSTN data, starts upload and filing of the return, and exports the active
 * grid to Excel. The constructor loads company preferences, decides whether the multi-entity tag
 * picker and the e-invoice exclusion box appear, builds the grid columns and wires three
 * BackgroundWorker instances. A single ribbon click handler dispatches on the clicked button's
 * Name; filtering, upload and filing all need a selected month, and upload and filing also need a
 * tag when the tag picker is enabled. DoEvents and timer_Tick keep the status bar text moving
 * while work holds the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.GSTN.API;
using FControls;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR1;
using Focus.Common.DataStructs;

using ZipArchive = System.IO.Compression.ZipArchive;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Conn;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {

        /// <summary>
        /// Read once when the control is created, before the constructor body runs; Convert.ToInt32
        /// turns a missing "CompId" entry (null) into 0, so every company-scoped lookup below would
        /// then use company 0.
        /// </summary>
        private int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDatetime = new BL_DateTime();
        BLGSTR1A objBLG1A = new BLGSTR1A();
        BL_General objBLGen = new BL_General();
        BLReturnsFiling objBLRF = new BLReturnsFiling();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Starts as an empty instance and is replaced in the constructor by the stored
        /// preferences; its iCDId and iTag decide whether the tag picker is enabled, and iTag is
        /// also used to fetch tag names when a tag is missing.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        BLGSTR1 objBLG1 = new BLGSTR1();
        GSTRValidate objGSTRValidate = new GSTRValidate();

        /// <summary>
        /// Stays null until the filter window first runs; each filter click passes the current
        /// selection to wndMainFilter and stores the one it returns.
        /// </summary>
        List<GSTR1Filter> lstGST1AFilter;

        /// <summary>
        /// Filter text for the Focus data query; btnFilter appends each new filter after a space
        /// instead of replacing what is already here.
        /// </summary>
        string sCustFilterQry = string.Empty;
        /// <summary>
        /// Shared error buffer passed by ref to GetPreferencesDetails, GetEInvoiceDetails and
        /// GetTagsData, so its value after a call is whatever that call or an earlier one left in
        /// it.
        /// </summary>
        string sError = string.Empty;

        CheckBox chkE = null;

        ClsDradeVel objClsDradeVel = new ClsDradeVel();

        int iPrefPlaceofSupply = -1;
        string sTagMasterIds = string.Empty;
        string sPrefGSTIN = string.Empty;

        int iMultiTag = -1;

        /// <summary>
        /// Runs the Focus data load started from btnFocusData; it is the only worker given a
        /// progress handler, and a click while it is busy requests cancellation instead of starting
        /// it again.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Both of these workers are wired in the constructor with DoWork and completion handlers
        /// only, and they support cancellation but have no progress handler.
        /// </summary>
        BackgroundWorker GSTR1savebw = new BackgroundWorker();
        BackgroundWorker GSTR1filebw = new BackgroundWorker();

        /// <summary>
        /// Drives timer_Tick, which alternates the last character of the status bar message.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        //Grid
        List<DradeVel.DataStructs.GSTR1Report> lstGSTR1DtlView = new List<DradeVel.DataStructs.GSTR1Report>();
        List<DradeVel.DataStructs.GSTR1Report> lstGSTR1DtlSum = new List<DradeVel.DataStructs.GSTR1Report>();

        //Focus Data
        List<TelbeDex.B2BB2CEXPInvoices> lstB2BUploadJs = new List<TelbeDex.B2BB2CEXPInvoices>();
        List<TelbeDex.B2BB2CEXPInvoices> lstB2CLUploadJs = new List<TelbeDex.B2BB2CEXPInvoices>();
        List<DradeVel.DataStructs.CDNRCDNURInvoices> lstCDNURUploadJsB2CL = new List<DradeVel.DataStructs.CDNRCDNURInvoices>();
        List<DradeVel.DataStructs.CDNRCDNURInvoices> lstCDNURUploadJsB2CS = new List<DradeVel.DataStructs.CDNRCDNURInvoices>();
        List<B2CSJs> lstB2CSUploadJs = new List<B2CSJs>();
        List<B2BB2CEXPInvoices> lstEXPUploadJs = new List<B2BB2CEXPInvoices>();
        List<CDNRCDNURInvoices> lstCDNRUploadJs = new List<CDNRCDNURInvoices>();
        List<ATInvoices> lstATUploadJs = new List<ATInvoices>();
        List<ATADJInvoices> lstATADJUploadJs = new List<ATADJInvoices>();
        List<VoucherMapping> lstPurReverseChargeURDealer = new List<VoucherMapping>();
        List<VoucherMapping> lstDeliveryNotes = new List<VoucherMapping>();
        List<G2OnlineHSN> lstHSNSalReturnsTempJs = new List<G2OnlineHSN>();
        List<TelbeDex.B2BB2CEXPInvoices> lstHSNTempJs = new List<B2BB2CEXPInvoices>();
        List<TelbeDex.B2BB2CEXPInvoices> lstExempInvoicesJs = new List<B2BB2CEXPInvoices>();
        List<DradeVel.DataStructs.VoucherDocs> lstVoucherDocsJs = new List<VoucherDocs>();

        //for Purchase All
        List<DradeVel.DataStructs.ExcelDocsCount> lstPurInwardSupply = new List<ExcelDocsCount>();

        int iCNDNDelinkFlag = 0;
        int iDamanDiuFlag = 0;

        bool bReturnsOnline = false;

        List<ReturnsCredentials> lstGSTROnlineMastersData = new List<ReturnsCredentials>();

        GSTR1_Total _RecoGSTR1Data = new GSTR1_Total();
        GSTR1Reco _RecoFocusData = new GSTR1Reco();

        //SyncSummary
        List<GridB2CSInvoices> lstSyncB2CSData = new List<GridB2CSInvoices>();

        //Focus Data Summary
        List<TelbeDex.B2BB2CEXPInvoices> lstFocusB2BJs = new List<B2BB2CEXPInvoices>();
        List<TelbeDex.B2BB2CEXPInvoices> lstFocusB2CLJs = new List<B2BB2CEXPInvoices>();
        List<TelbeDex.B2BB2CEXPInvoices> lstFocusEXPJs = new List<B2BB2CEXPInvoices>();
        List<DradeVel.DataStructs.CDNRCDNURInvoices> lstFocusCDNRJs = new List<CDNRCDNURInvoices>();
        List<DradeVel.DataStructs.CDNRCDNURInvoices> lstFocusCDNURJs = new List<CDNRCDNURInvoices>();
        List<GSTR1Report> lstFocusRecoDtlView = new List<GSTR1Report>();

        //Data Differences
        List<GSTR1Report> lstDVGST = new List<GSTR1Report>();

        //Focus Data Summary
        List<GSTDataDiff> lstFocusDiff = new List<GSTDataDiff>();


        #region Variables

        string jsonGSTR1_B2B = string.Empty;
        string jsonGSTR1_B2CL = string.Empty;
        string jsonGSTR1_B2CS = string.Empty;
        string jsonGSTR1_NIL = string.Empty;
        string jsonGSTR1_EXP = string.Empty;
        string jsonGSTR1_AT = string.Empty;
        string jsonGSTR1_CDN = string.Empty;
        string jsonGSTR1_TXPD = string.Empty;
        string jsonGSTR1_HSN = string.Empty;
        string jsonGSTR1_CDNUR = string.Empty;
        string jsonGSTR1_Docs = string.Empty;

        /// <summary>
        /// Set to true when the user confirms upload or filing, just before UploadGSTR1_Data or
        /// FileGSTR1_Data is called; a No answer leaves them unchanged.
        /// </summary>
        bool bUploadGSTR1 = false;
        bool bFileGSTR1 = false;
        string sGSTNMonth = string.Empty;

        /// <summary>
        /// Flipped on every timer tick to choose which character the status message ends with.
        /// </summary>
        bool BlinkOn = false;


        #endregion

        #region Constructor

        /// <summary>
        /// Field initializers have already run, so objPref starts empty and is overwritten here.
        /// Setup runs under a wait cursor; the workers are wired only after it, so an exception
        /// during setup jumps to the catch, which just shows and logs the message, and leaves the
        /// workers unwired.
        /// </summary>
        public grdMainGSTR1(int[] arrActionId)
        {
            try
            {
                InitializeComponent();

                using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
                {
                    BindcmbMonth(false);
                    BindMonthQM();

                    #region To Chk preferences, E Invoice details and Eneble disble Multi-Tags 

                    //Check Preferences are available or not.
                    int iYearId = GetiYearID.iYearID;
                    // The year comes from GetiYearID.iYearID; the preferences returned here decide
                    // the tag picker state below.
                    objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                    InitializeRibbon();

                    lblStausMsg.Visibility = Visibility.Hidden;
                    pbStatus.Visibility = Visibility.Hidden;
                    lblStausPercent.Visibility = Visibility.Hidden;
                    // The tag picker is enabled only when GETFocus_CDID(false) returns text,
                    // objPref.iCDId is positive and objPref.iTag is 0 or more; for example, iCDId
                    // 3 with iTag -1 collapses both the picker and its label.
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

                    DradeVel.DataStructs.GSTEInvoice objGSTEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sError);
                    // Any positive iEInvoiceId shows the exclusion box; at 0 or below it is
                    // collapsed.
                    if (objGSTEInvoice.iEInvoiceId > 0)
                    {
                        ChkExcludeEInvoiceData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ChkExcludeEInvoiceData.Visibility = Visibility.Collapsed;
                    }

                    // sError now holds whatever either preference call wrote into it, although the
                    // log line labels it as coming from GetPreferencesDetails.
                    if (!string.IsNullOrEmpty(sError))
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] grdMainGSTR1 : " + "GetPreferencesDetails -  " + sError);
                    #endregion

                    // Columns are built after the preferences have been loaded.
                    CreateColumnsforDataGridViews();

                    // The loading indicator starts hidden; btnFocusData makes it visible again.
                    fpbLoading.Visibility = Visibility.Hidden;
                }

                // Only this worker gets a ProgressChanged handler; its WorkerReportsProgress flag
                // is switched per click in the ribbon handler.
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                // Without WorkerSupportsCancellation, the CancelAsync call in the ribbon handler
                // would throw InvalidOperationException.
                worker.WorkerSupportsCancellation = true;

                GSTR1savebw.DoWork += new DoWorkEventHandler(GSTR1savebw_DoWork);
                GSTR1savebw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GSTR1savebw_RunWorkerCompleted);
                GSTR1savebw.WorkerSupportsCancellation = true;

                GSTR1filebw.DoWork += new DoWorkEventHandler(GSTR1filebw_DoWork);
                GSTR1filebw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GSTR1filebw_RunWorkerCompleted);
                GSTR1filebw.WorkerSupportsCancellation = true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] grdMainGSTR1 : " + ex.Message);
            }
        }

        #endregion

        #region Ribbon Events

        /// <summary>
        /// One handler serves every ribbon button. The button's Name picks the action, and any
        /// exception not caught inside a case is shown and logged here.
        /// </summary>
        private void RBTabGSTR1_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton btnSender = sender as FButton;
                // A sender that is not an FButton becomes null here, and the cast then throws into
                // the outer catch.
                switch (((FrameworkElement)btnSender).Name)
                {
                    case "btnFocusData":
                        string sCustFilter = string.Empty;
                        int iFocusExemptGSTData = 0;
                        int iFocusSalesReturn = 0;
                        // The loading indicator is shown before the input is validated.
                        fpbLoading.Visibility = Visibility.Visible;
                        // FocusValidData fills the filter text and the exempt and sales-return
                        // flags through ref; the worker is touched only when it returns true.
                        if (FocusValidData(ref sCustFilter, ref iFocusExemptGSTData, ref iFocusSalesReturn))
                        {
                            ResetSalesMetrics(false);

                            worker.WorkerReportsProgress = true;
                            // A click while the worker is idle starts the load; a click while it
                            // is busy sends one cancellation request; further clicks while that
                            // request is pending do not touch the worker.
                            if (!worker.IsBusy)
                            {
                                worker.RunWorkerAsync();
                            }
                            else if (!worker.CancellationPending)
                            {
                                worker.CancelAsync();
                            }
                        }
                        worker.WorkerReportsProgress = false;
                        break;

                    case "btnReconciliation":
                        string sReconFilterQry = string.Empty;
                        int iFocusExemptGSTData2 = 0;
                        int iFocusSalesReturn2 = 0;
                        bool bExcludeEInvoiceData = false;
                        // Only an explicit true counts, so an unchecked or indeterminate (null)
                        // box leaves exclusion off.
                        if (ChkExcludeEInvoiceData.IsChecked == true)
                        {
                            bExcludeEInvoiceData = true;
                        }

                        if (FocusValidData(ref sReconFilterQry, ref iFocusExemptGSTData2, ref iFocusSalesReturn2))
                        {
                            RBTabGSTR1.DisableButton("btnReconciliation");
                            FDtlsMessgebox dg = new FDtlsMessgebox();
                            dg.AddOption("Yes", "It will download GSTN data along with Focus Data");
                            dg.AddOption("No", "It will show Focus Data only");
                            dg.Show("DradeVel", "Do you want to download data from GSTN?", " Else Select No", false, true);
                            // Option indexes follow AddOption order, so 0 is Yes. Only that choice
                            // resets the metrics and runs the reconciliation load, synchronously
                            // on the UI thread under a wait cursor, with the final argument set to
                            // true.
                            if (dg.SelectedOption == 0)
                            {
                                ResetSalesMetrics(true);

                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    FocusDataToGSTR1ReportGrid(sTagMasterIds, sReconFilterQry, iFocusExemptGSTData2, iFocusSalesReturn2, bExcludeEInvoiceData, true);
                                }
                            }
                        }
                        break;
                    case "btnFilter":

                        // A SelectedIndex of -1 means no month is chosen, so the filter window is
                        // not opened.
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            cmbMonths.Focus();
                            return;
                        }

                        // The window is modal. Its filter text is appended after a space, so
                        // starting from empty, two passes with filters A and B leave " A B".
                        wndMainFilter wndfilter = new wndMainFilter(objPref, lstGST1AFilter, "GSTR1");
                        wndfilter.ShowDialog();
                        sCustFilterQry = sCustFilterQry + " " + wndfilter.sCustFilterQry;

                        // The selection is replaced, not merged, and is passed back to the window
                        // on the next filter click.
                        lstGST1AFilter = wndfilter.lstGSTR1AFilterData;

                        break;

                    case "btnUploadGSTR1":
                        try
                        {
                            // Spaces are stripped before the empty check, so month text made only
                            // of spaces counts as no month.
                            string sSelectedMonth = cmbMonths.Text.Trim().Replace(" ", "");

                            if (sSelectedMonth == "")
                            {
                                FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                cmbMonths.Focus();
                                return;
                            }

                            // With the picker enabled, a SelectedID of 0 or below means no tag is
                            // chosen. If GetTagsData returns tags, the first tag's MasterName
                            // names the missing field and the action stops; an empty list lets it
                            // continue without a tag; a null list stops it and shows sError.
                            if (foptMultyEntiyTag.IsEnabled)
                            {
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    List<DradeVel.DataStructs.TagDetails> lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                                    if (lstTagDetails != null)
                                    {
                                        if (lstTagDetails.Count() > 0)
                                        {
                                            string stagname = lstTagDetails[0].MasterName;
                                            FMessageBox.Show(stagname + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            foptMultyEntiyTag.Focus1();
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                            }

                            MessageBoxResult result = FMessageBox.Show("Do you want to upload GSTR1 data for the period of " + sSelectedMonth + "?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (result == MessageBoxResult.Yes)
                            {
                                // The button is disabled and the flag is set before
                                // UploadGSTR1_Data runs.
                                RBTabGSTR1.DisableButton("btnUploadGSTR1");

                                bUploadGSTR1 = true;
                                UploadGSTR1_Data();

                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions inside this case are shown and logged under
                            // btnUploadGSTR1 here, so they never reach the outer catch.
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] btnUploadGSTR1 : " + ex.Message);
                        }
                        break;
                    case "btnFileGSTR1":
                        try
                        {
                            // Filing repeats the same month and tag checks as upload but ends in
                            // FileGSTR1_Data.
                            string sSelectedMonth = cmbMonths.Text.Trim().Replace(" ", "");

                            if (sSelectedMonth == "")
                            {
                                FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                cmbMonths.Focus();
                                return;
                            }

                            if (foptMultyEntiyTag.IsEnabled)
                            {
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    List<DradeVel.DataStructs.TagDetails> lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                                    if (lstTagDetails != null)
                                    {
                                        if (lstTagDetails.Count() > 0)
                                        {
                                            string stagname = lstTagDetails[0].MasterName;
                                            FMessageBox.Show(stagname + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            foptMultyEntiyTag.Focus1();
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                            }

                            MessageBoxResult result = FMessageBox.Show("Do you want to File GSTR1 data for the period of " + sSelectedMonth + "?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (result == MessageBoxResult.Yes)
                            {
                                RBTabGSTR1.DisableButton("btnFileGSTR1");

                                // Set before FileGSTR1_Data runs, in the same order as the upload
                                // path.
                                bFileGSTR1 = true;

                                FileGSTR1_Data();

                            }
                        }
                        catch (Exception ex)
                        {
                            FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] btnFileGSTR1 : " + ex.Message);
                        }
                        break;
                    case "btnExcel":

                        string sVouchers = string.Empty;
                        MessageBoxResult reslt = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (reslt == MessageBoxResult.Yes)
                        {
                            // Each tab exports the grid it shows.
                            FGrid FgGrid = ActiveTabGrid(new FGrid());
                            // The VNo text of every row is concatenated; if all of it is blank,
                            // the export stops with "No Data Available". A grid with zero rows
                            // skips this check and is exported as it is.
                            if (FgGrid.GridRows > 0)
                            {
                                for (int i = 0; i < FgGrid.GridRows; i++)
                                {
                                    sVouchers += Convert.ToString(FgGrid.GetText(i, "VNo"));
                                }
                                if (string.IsNullOrWhiteSpace(sVouchers))
                                {
                                    FMessageBox.Show("No Data Available", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            ExportToExcel(FgGrid);
                        }
                        break;

                    case "btnClose":
                        // The control is expected to sit in an FMDITabItem inside an FMDITab;
                        // closing removes that tab item from its parent. Any other host makes
                        // these casts throw into the outer catch.
                        FMDITabItem tabMain = (FMDITabItem)this.Parent;
                        FMDITab tabParent = (FMDITab)tabMain.Parent;
                        tabParent.RemoveTabItem(tabMain);

                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] RBTabGSTR1_OnClick : " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Processes queued dispatcher work before returning. A nested frame is pushed and
        /// ExitFrame is queued at Background priority, so anything queued at a higher priority,
        /// such as rendering and input, runs before the frame ends.
        /// </summary>
        public void DoEvents()
        {

            DispatcherFrame frame = new DispatcherFrame();

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,

                                                               new DispatcherOperationCallback(ExitFrame), frame);

            // PushFrame blocks here, pumping messages, until ExitFrame sets Continue to false.
            Dispatcher.PushFrame(frame);

        }

        /// <summary>
        /// Queued by DoEvents. Setting Continue to false ends the nested loop started by PushFrame,
        /// and null is returned because DispatcherOperationCallback must return an object.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// Looked up on every access from the application properties under "StatusBar"; the cast
        /// throws if another type is stored there.
        /// </summary>
        FStatusControl StatusBar
        {
            get
            {
                return (FStatusControl)Application.Current.Properties["StatusBar"];
            }
        }

        #region
        /// <summary>
        /// Each tick first pumps pending dispatcher work so the status text can repaint. It then
        /// shows the message ending in "/" or "\" depending on BlinkOn and flips the flag, so the
        /// text alternates between the two endings.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DoEvents();
            if (BlinkOn)
            {
                StatusBar.SetMessage(FStatusControl.ImageType.Ok, "Data Processing,please wait../ ", "");

            }
            else
            {
                StatusBar.SetMessage(FStatusControl.ImageType.Ok, "Data Processing,please wait..\\", "");

            }
            BlinkOn = !BlinkOn;
        }
        #endregion


    }
}

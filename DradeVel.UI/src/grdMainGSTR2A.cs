/*
 * Backs a GSTR2A reconciliation screen hosted as a WPF Grid inside a tab. The constructor loads
 * the company's GST preferences, fills the month list, builds the ribbon and grid columns, and
 * decides whether the multi-entity tag selector is shown. After that, a single ribbon click
 * handler routes each button by its Name. Most actions first check the month or period and ask
 * FocusValidData for dates, tag and option. They then load data, run offline or online
 * reconciliation, write an offline JSON file with a zip copy, open the filter dialog, export the
 * active tab's grid to Excel, or close the hosting tab. The fields below hold the state these
 * steps share: preferences, filter selection, and per-section lists and JSON strings.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR2;
using FControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Data.OleDb;
using B2B_Inward = TelsaRix.Schema.Models.GSTR2A.B2B_Inward;
using CDN_Inward = TelsaRix.Schema.Models.GSTR2A.CDN_Inward;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2A : System.Windows.Controls.Grid
    {

        #region Controls
        /// <summary>
        /// Control references for the screen. The constructor reads lblStausMsg, pbStatus,
        /// lblStausPercent and foptMultyEntiyTag right after InitializeComponent, so those must be
        /// set by then. If one is null, the constructor's catch reports the error instead of
        /// finishing setup.
        /// </summary>
        internal grdMainGSTR2A GSTR2A;
        internal System.Windows.Controls.Grid grdRibbon;
        internal FControls.FTabRibbon RBTabGSTR2A;
        internal System.Windows.Controls.Label lblMultyentity;
        internal FControls.FOptionControl foptMultyEntiyTag;
        internal System.Windows.Controls.Label lblAsonMonth;
        internal FControls.FComboBox cmbMonths;
        internal System.Windows.Controls.Border pnlForPeriod;
        internal System.Windows.Controls.StackPanel spForPeriod;
        internal System.Windows.Controls.CheckBox chkForPeriod;
        internal System.Windows.Controls.Label lblFrom;
        internal FControls.FDateTimePicker fdtpFrom;
        internal System.Windows.Controls.Label lblTo;
        internal FControls.FDateTimePicker fdtpTo;
        internal System.Windows.Controls.Expander expPurchaseMetrics;
        internal System.Windows.Controls.Label lblInvoicesAccts;
        internal FControls.FTextBox txtInvAccts;
        internal System.Windows.Controls.Label lblInvoicesGSTR2A;
        internal FControls.FTextBox txtInvGSTR2A;
        internal System.Windows.Controls.Label lblVendGSTR2A;
        internal FControls.FTextBox txtVendGSTR2A;
        internal System.Windows.Controls.Label lblMismatchedinvoices;
        internal FControls.FTextBox txtMismatchedInvoices;
        internal System.Windows.Controls.Label lblMismatchedVend;
        internal FControls.FTextBox txtMismatchedVendors;
        internal System.Windows.Controls.Label lblInvRevCharge;
        internal FControls.FTextBox txtInvRevCharge;
        internal System.Windows.Controls.Label lblInvITCReversal;
        internal FControls.FTextBox txtInvITCRev;
        internal FControls.FGrid fgPurchaseMetrics;
        internal System.Windows.Controls.TabControl tcTotalGrids;
        internal System.Windows.Controls.TabItem tabitemMatchedData;
        internal FControls.FComboBox cmbMatchedActions;
        internal System.Windows.Controls.Button btnMatchedAction;
        internal FControls.FGrid fgMatchedData;
        internal System.Windows.Shapes.Rectangle rectEditable;
        internal System.Windows.Controls.Button btnSettingMatched;
        internal System.Windows.Controls.Button btnMatchedExcel;
        internal System.Windows.Controls.Button btnMatchedSave;
        internal System.Windows.Controls.TabItem tabitemMismatchedData;
        internal FControls.FComboBox cmbMismatchedActions;
        internal System.Windows.Controls.Button btnMismatchedAction;
        internal FControls.FGrid fgMismatchedData;
        internal System.Windows.Shapes.Rectangle rectMismatched;
        internal System.Windows.Controls.Button btnSettingMismatched;
        internal System.Windows.Controls.Button btnMismatchedExcel;
        internal System.Windows.Controls.Button btnMismatchedSave;
        internal System.Windows.Controls.TabItem tabitemDNAAccounts;
        internal FControls.FComboBox cmbDNAAccountsActions;
        internal System.Windows.Controls.Button btnAccountsAction;
        internal FControls.FGrid fgDNAAccounts;
        internal System.Windows.Controls.Button btnSettingDNAAccounts;
        internal System.Windows.Controls.Button btnDNAAccountsExcel;
        internal System.Windows.Controls.TabItem tabitemDAAccounts;
        internal FControls.FComboBox cmbDAAccountsActions;
        internal System.Windows.Controls.Button btnDAAccountsAction;
        internal FControls.FGrid fgDAAccounts;
        internal System.Windows.Controls.Button btnSettingDAAccounts;
        internal System.Windows.Controls.Button btnDAAccountsExcel;
        internal System.Windows.Controls.TabItem tabitemImports;
        internal FControls.FComboBox cmbImportsAction;
        internal System.Windows.Controls.Button btnImportsAction;
        internal FControls.FGrid fgImports;
        internal System.Windows.Controls.Button btnImportsSave;
        internal System.Windows.Controls.Button btnImportsExcel;
        internal System.Windows.Controls.TabItem tabitemReverseCharge;
        internal FControls.FComboBox cmbReverseChargeAction;
        internal System.Windows.Controls.Button btnReverseChargeAction;
        internal FControls.FGrid fgReverseCharge;
        internal System.Windows.Controls.Button btnReverseChargeSave;
        internal System.Windows.Controls.Button btnReverseChargeExcel;
        internal System.Windows.Controls.TabItem tabitemNilRatedData;
        internal FControls.FComboBox cmbNilRatedDataAction;
        internal System.Windows.Controls.Button btnNilRatedDataAction;
        internal FControls.FGrid fgNilRatedData;
        internal System.Windows.Controls.Button btnNilRatedDataSave;
        internal System.Windows.Controls.Button btnNilRatedDataExcel;
        internal System.Windows.Controls.TabItem tabitemAdvPaymentsRCMsupplies;
        internal FControls.FComboBox cmbAdvPaymentsRCMsuppliesAction;
        internal System.Windows.Controls.Button btnAdvPaymentsRCMsuppliesAction;
        internal FControls.FGrid fgAdvPaymentsRCMsupplies;
        internal System.Windows.Controls.Button btnAdvPaymentsRCMsuppliesSave;
        internal System.Windows.Controls.Button btnAdvPaymentsRCMsuppliesExcel;
        internal System.Windows.Controls.TabItem tabitemAdvadjustedRCMSupplies;
        internal FControls.FComboBox cmbAdvadjustedRCMSuppliesAction;
        internal System.Windows.Controls.Button btnAdvadjustedRCMSuppliesAction;
        internal FControls.FGrid fgAdvadjustedRCMSupplies;
        internal System.Windows.Controls.Button btnAdvadjustedRCMSuppliesSave;
        internal System.Windows.Controls.Button btnAdvadjustedRCMSuppliesExcel;
        internal System.Windows.Controls.TabItem tabitemITCReversal;
        internal FControls.FComboBox cmbITCReversalAction;
        internal System.Windows.Controls.Button btnITCReversalAction;
        internal FControls.FGrid fgITCReversal;
        internal System.Windows.Controls.Button btnITCReversalSave;
        internal System.Windows.Controls.Button btnITCReversalExcel;
        internal System.Windows.Controls.Label lblStausMsg;
        internal System.Windows.Controls.ProgressBar pbStatus;
        internal System.Windows.Controls.Label lblStausPercent;
        #endregion

        #region ConstantVariables
        /// <summary>
        /// Runs as a field initializer, so it executes before the constructor body and outside its
        /// try. Convert.ToInt32 on a missing (null) property gives 0. A non-numeric value throws
        /// out of construction.
        /// </summary>
        int iCompId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
        #endregion

        #region ClassObjects
        /// <summary>
        /// Business-layer helpers, one set per screen. objBLPref loads preferences in the
        /// constructor, objBLGen supplies the CDID and JSON tracking, and objBLDatetime turns dates
        /// into the integer form the date pickers are compared in.
        /// </summary>
        BL_DateTime objBLDatetime = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        BussinessEntities objBE = new BussinessEntities();
        GSTRValidate objGSTRValidate = new GSTRValidate();
        BLGSTR1A objBLG1A = new BLGSTR1A();
        BLGSTR1 objBLG1 = new BLGSTR1();
        BLGSTR2 objBLG2 = new BLGSTR2();
        BLPreferences objBLPref = new BLPreferences();
        #endregion

        #region Structure Objects
        /// <summary>
        /// Starts as an empty preferences object and is replaced in the constructor. Its iCDId and
        /// iTag decide the tag selector, its iCompanyId goes to JSON tracking, and the whole object
        /// is handed to the filter dialog.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        #endregion

        #region Collection Objects
        /// <summary>
        /// Null until the filter dialog has run once. After that it holds the dialog's last result,
        /// which is passed back in on the next open so earlier choices carry over.
        /// </summary>
        private List<GSTR1Filter> lstGST1AFilter = null;
        #endregion

        #region Variable
        string sCustFilterQry = string.Empty;
        string sTagQry = string.Empty;
        /// <summary>
        /// Shared by ref with business-layer calls that report errors through it. The constructor
        /// logs it when GetPreferencesDetails leaves it non-empty, and JSON tracking writes into it
        /// too.
        /// </summary>
        string sError = string.Empty;
        System.Windows.Controls.CheckBox chkE = null;
        /// <summary>
        /// Two BackgroundWorker instances (bgGSTAPI and worker) are created per screen.
        /// bBWRunWorkerCompleted is the flag kept beside them.
        /// </summary>
        BackgroundWorker bgGSTAPI = new BackgroundWorker();
        private int iDamanDiuFlag = 0;
        private List<GSTRFields> lstGFGST = new List<GSTRFields>();
        private List<GSTRFields> lstGFFocus = new List<GSTRFields>();
        private ClsDradeVel objClsDradeVel = new ClsDradeVel();
        int iPrefPlaceofSupply = -1;
        /// <summary>
        /// sPrefGSTIN is embedded in the offline JSON file name and sent to tracking. While it is
        /// empty, the name carries "_R2__offline_" with nothing between the two underscores.
        /// </summary>
        string sPrefGSTIN = string.Empty;
        string sMultiCompanyName = string.Empty;
        int iMultiTag = -1;
        /// <summary>
        /// Holds "V" plus the constructor's sVersion, so a version of "2" is stored as "V2". It is
        /// passed unchanged to each JSON tracking call.
        /// </summary>
        string GSTVersion = string.Empty;
        /// <summary>
        /// Per-section working lists, named after return sections such as B2B, imports, credit and
        /// debit notes, advances and HSN. They sit beside the matching jsonGSTR2_* strings below.
        /// All start empty rather than null.
        /// </summary>
        List<GSTR2Report> lstDVGST = new List<GSTR2Report>();
        List<B2BIMPRCMInvoices> lstB2BJs = new List<B2BIMPRCMInvoices>();
        List<SelfInvoices> lstSelfInvoicesJs = new List<SelfInvoices>();
        List<B2BIMPRCMInvoices> lstIMPJs = new List<B2BIMPRCMInvoices>();
        List<CDNRCDNURInvoices> lstCNJs = new List<CDNRCDNURInvoices>();
        List<CDNRCDNURInvoices> lstDNJs = new List<CDNRCDNURInvoices>();
        List<CDNRCDNURInvoices> lstCNURJs = new List<CDNRCDNURInvoices>();
        List<CDNRCDNURInvoices> lstDNURJs = new List<CDNRCDNURInvoices>();
        List<ATADJAT3BInvoices> lstAPJs = new List<ATADJAT3BInvoices>();
        List<ATADJAT3BInvoices> lstAPADJJs = new List<ATADJAT3BInvoices>();
        List<B2BIMPRCMInvoices> lstNilSuppliesJs = new List<B2BIMPRCMInvoices>();
        List<B2BIMPRCMInvoices> lstHSNTempJs = new List<B2BIMPRCMInvoices>();
        List<G2OnlineHSN> lstHSNSalReturnsTempJs = new List<G2OnlineHSN>();
        List<GSTR2Report> lstG2B2B = new List<GSTR2Report>();
        List<GSTR2Report> lstG2CDNR = new List<GSTR2Report>();
        /// <summary>
        /// Typed with the GSTR2A B2B_Inward and CDN_Inward aliases from the using list, not with
        /// the same-named GSTR2 types.
        /// </summary>
        List<B2B_Inward> lstB2BData = new List<B2B_Inward>();
        List<CDN_Inward> lstCDNData = new List<CDN_Inward>();
        bool bBWRunWorkerCompleted = false;
        string jsonGSTR2_b2b = "";
        string jsonGSTR2_cdn = "";
        string jsonGSTR2_imp_g = "";
        string jsonGSTR2_imp_s = "";
        string jsonGSTR2_b2bur = "";
        string jsonGSTR2_cdnur = "";
        string jsonGSTR2_nil_supplies = "";
        string jsonGSTR2_txi = "";
        string jsonGSTR2_txpd = "";
        string jsonGSTR2_hsnsum = "";
        string jsonGSTR2_itc_rvsl = "";
        bool bReturnsOnline = false;
        /// <summary>
        /// Return credentials data, and sForPeriodSEDates is kept for the From/To period mode.
        /// G2Data and lstFocusDiff start as empty objects, and font is given an orange background
        /// in the constructor.
        /// </summary>
        private List<ReturnsCredentials> lstGSTROnlineMastersData = new List<ReturnsCredentials>();
        private string sForPeriodSEDates = string.Empty;
        private G2OnlineData G2Data = new G2OnlineData();
        private List<GSTDataDiff> lstFocusDiff = new List<GSTDataDiff>();
        private FontClass font = new FontClass();
        private BackgroundWorker worker = new BackgroundWorker();
        #endregion

        #region Windows Events

        /// <summary>
        /// Builds the screen. Everything after InitializeComponent runs under a wait cursor and
        /// inside one try, so a failure in any step shows the message and logs it. The remaining
        /// steps are then skipped and the screen stays partly set up. arrActionId is accepted but
        /// not read here.
        /// </summary>
        public grdMainGSTR2A(int[] arrActionId, string sVersion)
        {
            try
            {
                InitializeComponent();

                // The using block keeps the wait cursor only for the setup work. It is restored
                // even when an exception leaves the block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    //Data to Month Combobox
                    BindcmbMonth();

                    //Get Preferences Details
                    int iYearID = GetiYearID.iYearID;
                    // Preferences are read for the company from CompId and the current year. An
                    // error reported through sError is only logged, and setup continues with
                    // whatever object was returned.
                    objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] grdMainGSTR2A : GetPreferencesDetails -  " + sError);
                    }

                    //Bind Menu Options
                    InitializeRibbon();
                    // The ribbon is bound before the version and status controls are set. The
                    // status message, progress bar and percent label start Hidden, so they still
                    // take layout space until shown.
                    GSTVersion = "V" + sVersion;
                    lblStausMsg.Visibility = Visibility.Hidden;
                    pbStatus.Visibility = Visibility.Hidden;
                    lblStausPercent.Visibility = Visibility.Hidden;
                    // Orange is converted to the integer form the FontClass background expects.
                    font.Background = generalMethods.ConvertToInt(Colors.Orange);
                    CreateColumnsforDataGridViews();
                    // The tag selector is enabled only when a CDID exists, iCDId is positive and
                    // iTag is at least 0. In every other case both the selector and its label are
                    // collapsed. For example, iCDId 3 with iTag -1 collapses them.
                    if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
                    {
                        if (objPref.iCDId > 0 && objPref.iTag > -1)
                        {
                            foptMultyEntiyTag.IsEnabled = true;
                            // Options are bound only on the enabled path, so SelectedID (later
                            // sent to JSON tracking) has no bound options whenever the selector is
                            // collapsed.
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

                }
            }
            catch (Exception ex)
            {
                // The same text goes both to the user and to the UI log, prefixed with the time
                // and the class and method tag.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] grdMainGSTR2A : " + ex.Message);
            }
        }

        /// <summary>
        /// Attached for the Loaded event and does nothing, so all setup stays in the constructor.
        /// </summary>
        private void GSTR2A_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        #endregion

        #region Ribbon Menu Options
        //Common Click Event for all Ribbon buttons
        private void RBTabGSTR2A_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The sender must be an FButton. Otherwise objBut is null, the Content read
                // throws, and the outer catch reports it.
                FButton objBut = sender as FButton;
                FTabRibbon objTab = RBTabGSTR2A;
                Object objContent = objBut.Content;
                // The case labels match the ribbon buttons' Name values exactly. A name with no
                // matching case, or the two empty Save/File cases, does nothing.
                switch (objBut.Name)
                {
                    //Focus Data
                    case "btnFocusData":
                        // The month check comes first and returns at once, skipping
                        // FocusValidData, so no date or tag validation runs without a month.
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            cmbMonths.Focus();
                            return;
                        }
                        string sSEDates = string.Empty;
                        int iTagVal = 0;
                        int iOptionVal = 0;
                        // FocusValidData fills the start/end dates string, tag value and option
                        // value by ref. The load only runs when it returns true.
                        if (FocusValidData(ref sSEDates, ref iTagVal, ref iOptionVal))
                        {
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                // Called with two new empty GSTR2Report lists in place of
                                // downloaded data, under a wait cursor for the duration of the
                                // load.
                                FillGSTR2Data(new List<GSTR2Report>(), new List<GSTR2Report>(), sSEDates, iTagVal, iOptionVal);
                            }
                        }
                        break;
                    //Offline RECO
                    case "btnOfflineRECO":
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            cmbMonths.Focus();
                            return;
                        }
                        string sStartEndDates = string.Empty;
                        int iTag = 0;
                        int iOptVal = 0;
                        if (FocusValidData(ref sStartEndDates, ref iTag, ref iOptVal))
                        {
                            // Receives the same three values FocusValidData produced. Unlike the
                            // data load, it runs without the wait cursor wrapper here.
                            ReconciliationOfflineData(sStartEndDates, iTag, iOptVal);
                        }
                        break;
                    //Offline GenerateJSON
                    case "btnGenerateJSON":
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            cmbMonths.Focus();
                            return;
                        }
                        // GenerateJson(true) returns the payload text. Null, empty or
                        // whitespace-only output takes the failure branch, which still records
                        // tracking.
                        string sJson = GenerateJson(true);
                        if (!string.IsNullOrWhiteSpace(sJson))
                        {
                            // Files go under the application's base directory in GSTR2
                            // Upload\GSTR2 Json. Each level is created if absent.
                            string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR2 Upload";
                            if (!Directory.Exists(sPath))
                            {
                                Directory.CreateDirectory(sPath);
                            }
                            sPath = sPath + "\\GSTR2 Json";
                            if (!Directory.Exists(sPath))
                            {
                                Directory.CreateDirectory(sPath);
                            }
                            // The name is built as returns_, the day as ddMMyyyy, _R2_, the GSTIN,
                            // _offline_, then the time as HHmmss. Because it includes seconds,
                            // files made in later seconds do not share a name.
                            string sFileName = "returns_" + DateTime.Now.ToString("ddMMyyyy") + "_R2_" + sPrefGSTIN + "_offline_" + DateTime.Now.ToString("HHmmss");
                            string sFilePath = sPath + "\\" + sFileName;
                            // StreamWriter overwrites any file of the same name. WriteLine adds a
                            // line break after the JSON text.
                            using (StreamWriter writer = new StreamWriter(sFilePath + ".json"))
                            {
                                writer.WriteLine(sJson);
                            }
                            // Create mode throws if the .zip already exists. Any such exception
                            // reaches the outer catch after the .json has already been written.
                            using (ZipArchive archive = ZipFile.Open(sFilePath + ".zip", ZipArchiveMode.Create))
                            {
                                // The entry gets only the file name, so the archive holds a single
                                // .json with no folder path. Fastest compression is used.
                                archive.CreateEntryFromFile(sFilePath + ".json", sFileName + ".json", CompressionLevel.Fastest);
                            }
                            string sCDID = objBLGen.GETFocus_CDID(false).ToString();
                            // Tracking is recorded only when tracking is enabled and a CDID
                            // exists. The returned flag is not inspected, and errors come back
                            // through sError without being shown.
                            if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrEmpty(sCDID))
                            {
                                // Spaces are stripped from the selected month text before
                                // GetJGTRetPeriod turns it into the return period sent to
                                // tracking.
                                string sSelYrMonth = cmbMonths.Text.Trim().Replace(" ", "");
                                string sTrackInsertPath = objBLGen.GetJGTRetPeriod(sSelYrMonth);
                                // The eighth argument is 0 on this success path. The failure
                                // branch below sends 1 with otherwise the same arguments.
                                int iTrackFlg = new BL_General().SaveJsonGenerationTracking(sTrackInsertPath, objPref.iCompanyId, sPrefGSTIN, sMultiCompanyName, 2, 2, sCDID, 0, 0, foptMultyEntiyTag.SelectedID, "", GSTVersion, 0, ref sError);
                            }
                            FControls.FMessageBox.Show("Json file created successfully [" + sFilePath + ".json].", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            string sCDID = objBLGen.GETFocus_CDID(false).ToString();
                            if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrEmpty(sCDID))
                            {
                                string sSelYrMonth = cmbMonths.Text.Trim().Replace(" ", "");
                                string sTrackInsertPath = objBLGen.GetJGTRetPeriod(sSelYrMonth);
                                int iTrackFlg = new BL_General().SaveJsonGenerationTracking(sTrackInsertPath, objPref.iCompanyId, sPrefGSTIN, sMultiCompanyName, 2, 2, sCDID, 1, 0, foptMultyEntiyTag.SelectedID, "", GSTVersion, 0, ref sError);
                            }
                            FControls.FMessageBox.Show("Json file creation failed", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    //Online RECO
                    case "btnOnlineRECO":
                        // When chkForPeriod is ticked, the From/To range is checked and the month
                        // is not required. Otherwise a month must be chosen. The check reads
                        // IsChecked.Value, so it expects a two-state checkbox.
                        if (chkForPeriod.IsChecked.Value)
                        {
                            // The pickers' Date values are compared directly, so a From later than
                            // To is rejected before any other check.
                            if (fdtpFrom.Date > fdtpTo.Date)
                            {
                                FControls.FMessageBox.Show("From Period should not exceeds To Period.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        else
                        {
                            if (cmbMonths.SelectedIndex == -1)
                            {
                                FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                cmbMonths.Focus();
                                return;
                            }
                        }

                        // 1 July 2017 is converted with DateToInt so it compares with the picker
                        // values. The check runs in month mode as well, so fdtpFrom must hold a
                        // date on or after it even when only the month is used.
                        DateTime gstPeriod = new DateTime(2017, 7, 1);
                        int iGstPeriod = objBLDatetime.DateToInt(gstPeriod);
                        if (fdtpFrom.Date < iGstPeriod)
                        {
                            FControls.FMessageBox.Show("From Period should be started from 1st July 2017.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        string sSEDatesOnline = string.Empty;
                        int iTagV = 0;
                        int iOptionV = 0;
                        // The dates, tag and option filled here are not passed on.
                        // ReconciliationOnlineData takes no arguments, so only the true/false
                        // result gates it.
                        if (FocusValidData(ref sSEDatesOnline, ref iTagV, ref iOptionV))
                        {
                            ReconciliationOnlineData();
                        }
                        break;
                    //Filter
                    case "btnFilter":
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            cmbMonths.Focus();
                            return;
                        }
                        // The dialog is modal. Whatever it leaves in lstGSTR1AFilterData,
                        // including null, replaces the stored filter once it closes.
                        wndMainFilter objGSTR1AMainF = new wndMainFilter(objPref, lstGST1AFilter, "GSTR2");
                        objGSTR1AMainF.ShowDialog();
                        lstGST1AFilter = objGSTR1AMainF.lstGSTR1AFilterData;
                        break;
                    //Save GSTR2
                    case "btnSaveGSTR2":
                        break;
                    //File GSTR2
                    case "btnFileGSTR2":
                        break;
                    //Excel
                    case "btnExcel":
                        // Excel export has its own try, so its errors are logged under the same
                        // method tag without reaching the outer catch.
                        try
                        {
                            string tcTotalGridName = string.Empty;
                            string tcTotalGridTabName = string.Empty;
                            FGrid tcTotalExcelGrid = new FGrid();
                                // The selected TabItem's Name picks the grid. A tab name with no
                                // case leaves the freshly created FGrid in place.
                                tcTotalGridName = ((TabItem)this.tcTotalGrids.SelectedItem).Name;
                                switch (tcTotalGridName)
                                {
                                    case "tabitemMatchedData":
                                        tcTotalExcelGrid = fgMatchedData;
                                        break;
                                    case "tabitemMismatchedData":
                                        tcTotalExcelGrid = fgMismatchedData;
                                        break;
                                    case "tabitemDNAAccounts":
                                        tcTotalExcelGrid = fgDNAAccounts;
                                        break;
                                    case "tabitemDAAccounts":
                                        tcTotalExcelGrid = fgDAAccounts;
                                        break;
                                    case "tabitemImports":
                                        tcTotalExcelGrid = fgImports;
                                        break;
                                    case "tabitemReverseCharge":
                                        tcTotalExcelGrid = fgReverseCharge;
                                        break;
                                    case "tabitemNilRatedData":
                                        tcTotalExcelGrid = fgNilRatedData;
                                        break;
                                    case "tabitemAdvPaymentsRCMsupplies":
                                        tcTotalExcelGrid = fgAdvPaymentsRCMsupplies;
                                        break;
                                    case "tabitemAdvadjustedRCMSupplies":
                                        tcTotalExcelGrid = fgAdvadjustedRCMSupplies;
                                        break;
                                    case "tabitemITCReversal":
                                        tcTotalExcelGrid = fgITCReversal;
                                        break;
                                }
                                // Export is offered only when the chosen grid has rows. Otherwise
                                // the user is told to load data and the handler returns.
                                if (tcTotalExcelGrid.GridRows > 0)
                                {
                                    MessageBoxResult YesClickedExcel = FControls.FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (YesClickedExcel == MessageBoxResult.Yes)
                                    {
                                        // The tab name is passed along with the grid, so the
                                        // export can tell which section it came from.
                                        ExportToExcel(tcTotalExcelGrid, tcTotalGridName);
                                    }
                                }
                                else
                                {
                                    FControls.FMessageBox.Show("Load the data.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                        }
                        catch (Exception eExcelErr)
                        {
                            FControls.FMessageBox.Show(eExcelErr.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] RBTabGSTR2A_OnClick : " + eExcelErr.Message);
                        }
                        break;
                    //Close
                    case "btnClose":
                        // Closing expects this grid's Parent to be an FMDITabItem inside an
                        // FMDITab. In any other host the cast throws and the outer catch reports
                        // it.
                        FMDITabItem objMDIItem = (FMDITabItem)this.Parent;
                        FMDITab objMDITab = (FMDITab)objMDIItem.Parent;
                        objMDITab.RemoveTabItem(objMDIItem);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches anything the branches above let escape, including cast failures and file
                // or zip errors in JSON generation. It shows the message and logs it with a time
                // and the method tag.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] RBTabGSTR2A_OnClick : " + ex.Message);
            }
        }
        #endregion
    }
}

using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DradeVel.UI
{
    #region [GSTReturn]
    public partial class grdNewGSTReturns : Grid
    {
        #region [Controls]
        /// <summary>
        /// This holds a reference to this grid itself.
        /// </summary>
        internal grdNewGSTReturns StatuatoryReturns;
        internal Grid grdMain;
        internal Label lblMultyentity;
        internal FOptionControl foptMultyEntiyTag;
        internal Label lblYear;
        internal FComboBox cmbYear;
        internal Label lblReportRange;
        internal FComboBox cmbReportRange;
        internal Label lblMQY;
        internal FComboBox cmbMQY;
        internal Label lblTypeofReturn;
        internal FComboBox cmbTypeofReturn;
        internal Label lblOutput;
        internal FComboBox cmbOutput;
        internal Label lblPMTtype;
        internal FComboBox cmbPMTtype;
        internal Button btnOk;
        internal Button btnClose;

        internal Grid grdNormal;
        internal Grid grdNormalRibbon;
        internal FTabRibbon RBTabNormal;
        internal Rectangle rectEditable;
        internal Rectangle rectTotal;
        internal Rectangle rectExempted;
        internal Grid NormalAllGrids;
        internal Expander summary_Out_InWardsSupplies;
        internal Expander collapse_Div_Outward_supplies;
        internal DataGrid tbl_3ANF;
        internal Expander collapse_Div_Inwards_Supplies;
        internal DataGrid tbl_Rtn3BNF;
        internal Expander collapse_Div_CNDN_3C;
        internal DataGrid tbl_Rtn3CNF;
        internal Expander collapse_Div_CNDN_3D;
        internal DataGrid tbl_Rtn3DNF;
        internal Expander collapse_Div_TotalValues_3D;
        internal DataGrid tbl_Rtn3ENF;
        internal Expander summary_InWardsSupplies;
        internal Expander collapse_Div_4A;
        internal DataGrid tbl_4ANF;
        internal Expander collapse_Div_4B;
        internal DataGrid tbl_Rtn4BNF;
        internal Expander collapse_Div_4C;
        internal DataGrid tbl_Rtn4C;
        internal Expander collapse_Div_4D;
        internal DataGrid tbl_Rtn4DNF;
        internal Expander collapse_Div_4E;
        internal DataGrid tbl_Rtn4E;
        internal Expander AMT_TDS_TCS;
        internal DataGrid tbl_5NF;
        internal Expander Dtls_Intrest_LateFee;
        internal DataGrid tbl_6NF;
        internal Expander Dtls_PaymentTax;
        internal DataGrid tbl_7NF;
        internal Expander Dtls_RefundClimed;
        internal DataGrid tbl_8NF;

        internal Grid grdNormalAnnexure1;
        internal Grid grdNormalAnnexure1Ribbon;
        internal FTabRibbon RBTabNormalAnnexure1;
        internal Rectangle rectEditableAnn1;
        internal Rectangle rectTotalAnn1;
        internal Rectangle rectExemptedAnn1;
        internal TabControl tabMainAnn1;
        internal TabItem tabSummaryAnn1;
        internal DataGrid DGVNA1Main;
        internal TabItem tabTableSummaryAnn1;
        internal Grid grdTSSWDW;
        internal Label lblTableName;
        internal FComboBox cmbTableName;
        internal TabControl tabTSSWDWAnn1;
        internal TabItem tabTSSupplierWise;
        internal Button btnTSSWView;
        internal FGrid FGVTSSW;
        internal TabItem tabTSDocumentWise;
        internal Label lblTSSDocumentType;
        internal FComboBox cmbTSSDocumentType;
        internal Button btnTSDWView;
        internal FGrid FGVTSDW;
        internal TabItem tabExclusionData;
        internal FGrid FGVExclusionData;

        internal Grid grdNormalAnnexure2;
        internal Grid grdNormalAnnexure2Ribbon;
        internal FTabRibbon RBTabNormalAnnexure2;
        internal Rectangle rectEditableAnn2;
        internal Rectangle rectTotalAnn2;
        internal Rectangle rectExemptedAnn2;
        internal TabControl tabMainAnn2;
        internal TabItem tabSummaryAnn2;
        internal Expander cpMatchingResults;
        internal FGrid fgMR3a3b;
        internal FGrid fgMR3a3g;
        internal DataGrid DGVNA2Main;
        internal TabItem tabTableSummaryAnn2;
        internal Grid grdTSSWDWAnn2;
        internal Label lblTableNameAnn2;
        internal FComboBox cmbTableNameAnn2;
        internal TabControl tabTSSWDWAnn2;
        internal TabItem tabTSDocumentWiseAnn2;
        internal Label lblTSSMatchingresult;
        internal FComboBox cmbMatchingresult;
        internal Label lblTSSTakeAction;
        internal FComboBox cmbTakeAction;
        internal Button btnTSDWUpdate;
        internal Button btnTSDWViewAnn2;
        internal FGrid FGVTSDWAnn2;
        internal TabItem tabTSSupplierWiseAnn2;
        internal Button btnTSSWViewAnn2;
        internal Border bdrFGVTSSWAnn2;
        internal FGrid FGVTSSWAnn2;
        internal TabItem tabExclusionDataANX2;
        internal FGrid FGVExclusionDataANX2;

        internal Grid grdSahajSugam;
        internal Grid grdSahajRibbon;
        internal FTabRibbon RBTabSahajSugam;
        internal Rectangle rectSahajSugamEditable;
        internal Rectangle rectSahajSugamTotal;
        internal Rectangle rectSahajSugamExempted;
        internal Grid SahajSugamAllGrids;
        internal Expander Expander_SahajSugam_3;
        internal Expander SahajSugam_Collapse_3A;
        internal DataGrid tbl_SahajSugam_3A;
        internal Expander SahajSugam_Collapse_3B;
        internal DataGrid tbl_SahajSugam_3B;
        internal Expander SahajSugam_Collapse_3C;
        internal DataGrid tbl_SahajSugam_3C;
        internal Expander SahajSugam_Collapse_3D;
        internal DataGrid tbl_SahajSugam_3D;
        internal Expander Expander_SahajSugam_4;
        internal Expander SahajSugam_Collapse_4A;
        internal DataGrid tbl_SahajSugam_4A;
        internal Expander SahajSugam_Collapse_4B;
        internal DataGrid tbl_SahajSugam_4B;
        internal Expander SahajSugam_Collapse_4C;
        internal DataGrid tbl_SahajSugam_4C;
        internal Expander SahajSugam_Collapse_4D;
        internal DataGrid tbl_SahajSugam_4D;
        internal Expander SahajSugam_Collapse_4E;
        internal DataGrid tbl_SahajSugam_4E;
        internal Expander Expander_SahajSugam_5;
        internal DataGrid tbl_SahajSugam_5;
        internal Expander Expander_SahajSugam_6;
        internal DataGrid tbl_SahajSugam_6;
        internal Expander Expander_SahajSugam_7;
        internal DataGrid tbl_SahajSugam_7;
        internal Expander Expander_SahajSugam_8;
        internal DataGrid tbl_SahajSugam_8;

        internal Grid grdSahajSugamAnnexure1;
        internal Grid grdSahajSugamAnnexure1Ribbon;
        internal FTabRibbon RBTabSahajSugamAnnexure1;
        internal Rectangle rectEditableSahajSugamAnn1;
        internal Rectangle rectTotalSahajSugamAnn1;
        internal Rectangle rectExemptedSahajSugamAnn1;
        internal TabControl tabSahajSugamMainAnn1;
        internal TabItem tabSahajSugamSummaryAnn1;
        internal DataGrid DGVSahajSugamANX1Main;
        internal TabItem tabSahajSugamTableSummaryAnn1;
        internal Grid grdSahajSugamTSSWDWANX1;
        internal Label lblSahajSugamTableName;
        internal FComboBox cmbSahajSugamTableNameANX1;
        internal TabControl tabSahajSugamTSSWDWAnn1;
        internal TabItem tabSahajSugamTSSupplierWiseANX1;
        internal Button btnSahajSugamTSSWViewANX1;
        internal FGrid FGVSahajSugamTSSWANX1;
        internal TabItem tabSahajSugamTSDocumentWiseANX1;
        internal Label lblSahajSugamTSSDocumentTypeANX1;
        internal FComboBox cmbSahajSugamTSSDocumentTypeANX1;
        internal Button btnSahajSugamTSDWViewANX1;
        internal FGrid FGVSahajSugamTSDWANX1;
        internal TabItem tabSahajSugamExclusionData;
        internal FGrid FGVSahajSugamExclusionData;

        internal Grid grdSahajSugamAnnexure2;
        internal Grid grdSahajSugamAnnexure2Ribbon;
        internal FTabRibbon RBTabSahajSugamAnnexure2;
        internal Rectangle rectEditableSahajSugamAnn2;
        internal Rectangle rectTotalSahajSugamAnn2;
        internal Rectangle rectExemptedSahajSugamAnn2;
        internal TabControl tabSahajSugamMainAnn2;
        internal TabItem tabSahajSugamSummaryAnn2;
        internal Expander cpSahajSugamMatchingResults;
        internal FGrid fgMR3a3bSahajSugam;
        internal FGrid fgMR3a3gSahajSugam;
        internal DataGrid DGVSahajSugamANX2Main;
        internal TabItem tabSahajSugamTableSummaryAnn2;
        internal Grid grdSahajSugamTSSWDWANX2;
        internal Label lblSahajSugamTableNameANX2;
        internal FComboBox cmbSahajSugamTableNameANX2;
        internal TabControl tabSahajSugamTSSWDWAnn2;
        internal TabItem tabSahajSugamTSSupplierWiseANX2;
        internal Button btnSahajSugamTSSWViewANX2;
        internal FGrid FGVSahajSugamTSSWANX2;
        internal TabItem tabSahajSugamTSDocumentWiseANX2;
        internal Label lblSahajSugamTSSDocumentTypeANX2;
        internal FComboBox cmbSahajSugamTSSDocumentTypeANX2;
        internal Label lblTSSMatchingresultSahajSugam;
        internal FComboBox cmbMatchingresultSahajSugam;
        internal Label lblTSSTakeActionSahajSugam;
        internal FComboBox cmbTakeActionSahajSugam;
        internal Button btnTSDWUpdateSahajSugam;
        internal Button btnSahajSugamTSDWViewANX2;
        internal FGrid FGVSahajSugamTSDWANX2;
        internal TabItem tabSahajSugamExclusionDataANX2;
        internal FGrid FGVSahajSugamExclusionDataANX2;

        internal Grid grdPMT;
        internal Grid grdPMTRibbon;
        internal FTabRibbon RBTabPMT;
        internal Rectangle rectEditablePMT;
        internal Rectangle rectTotalPMT;
        internal Rectangle rectExemptedPMT;
        internal Grid PMTAllGrids;
        internal Expander PMT_OutwardInwardSupplies;
        internal DataGrid tbl_PMT_3;
        internal Expander PMT_PaymentTax;
        internal DataGrid tbl_PMT_4;
        #endregion [Controls]

        #region [VarDeclaration]
        /// <summary>
        /// -1 means no row has been recorded yet.
        /// </summary>
        int prevRowIndex = -1;
        /// <summary>
        /// Company Id, Is fetched from Current Properties.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        /// <summary>
        /// Business Layer General class.
        /// </summary>
        BL_General objBLGen = new BL_General();
        /// <summary>
        /// Business Layer Preferences class.
        /// </summary>
        BLPreferences objBLPref = new BLPreferences();
        GSTPreferences objPref = new GSTPreferences();
        /// <summary>
        /// Business Layer Business Entities class.
        /// </summary>
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Business Layer DateTime class.
        /// </summary>
        BL_DateTime objBLDateTime = new BL_DateTime();
        /// <summary>
        /// Business Layer objBLNGR class.
        /// </summary>
        BLNewGSTReturn objNGR = new BLNewGSTReturn();

        /// <summary>
        /// Data structures StatuatoryReturns class.
        /// </summary>
        DradeVel.DataStructs.StatuatoryReturns _Statuatoryreturns = new DradeVel.DataStructs.StatuatoryReturns();
        /// <summary>
        /// Collection Of Years in Proper format.
        /// </summary>
        List<IDName> lstYears = new List<IDName>();
        /// <summary>
        /// Current Company Name.
        /// </summary>
        String sComapnyName = String.Empty;
        /// <summary>
        /// Current Company GSTIN..
        /// </summary>
        String sGSTIN = String.Empty;
        /// <summary>
        /// Error Message.
        /// </summary>
        String sError = String.Empty;
        /// <summary>
        /// POS Code.
        /// </summary>
        Int32 iPrefPOSCode = 0;
        /// <summary>
        /// ImageList for Back button.
        /// </summary>
        List<String> ImageList = new List<string>();
        /// <summary>
        /// Worker for Calling the background functionalities.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Color for Editable Cells
        /// </summary>
        System.Windows.Media.Color clrEdit = System.Windows.Media.Color.FromArgb(255, 252, 214, 122);
        /// <summary>
        /// Color for Readonly Cells.
        /// </summary>
        System.Windows.Media.Color clrReadOnly = System.Windows.Media.Color.FromArgb(255, 245, 245, 245);
        /// <summary>
        /// Colored used for Total Cells
        /// </summary>
        System.Windows.Media.Color clrTotal = System.Windows.Media.Color.FromArgb(255, 173, 216, 230);
        /// <summary>
        /// Flag for edited values.
        /// </summary>
        bool bEdited = false;
        /// <summary>
        /// local variable to hold checkbox object
        /// </summary>
        System.Windows.Controls.CheckBox chkE = null;

        /// <summary>
        /// flag to set scroll position on load of grid
        /// </summary>
        bool bNoramlScroll = false;

        #region [Annexure1]
        /// <summary>
        /// List of Main Summary for Annexure1.
        /// </summary>
        List<Annexure1Summary> lstMainSummary = new List<Annexure1Summary>();
        /// <summary>
        /// List of Table Summary for Annexure1.
        /// </summary>
        List<Annexure1TableSummary> lstTableSummary = new List<Annexure1TableSummary>();
        /// <summary>
        /// List of Document Wise for Annexure1.
        /// </summary>
        List<Annexure1TableSummary> lstDocumentWise = new List<Annexure1TableSummary>();
        /// <summary>
        /// List of Supplier Wise for Annexure1.
        /// </summary>
        List<Annexure1TableSummary> lstSupplierWise = new List<Annexure1TableSummary>();
        /// <summary>
        /// data structures for pkgf
        /// </summary>
        private List<DGVGSTNormalForm> _lstNormalPMT = new List<DGVGSTNormalForm>();
        /// <summary>
        /// get data for gstnormal form
        /// </summary>
        GSTNormalFormDataList objNormalFormData = new GSTNormalFormDataList();
        #endregion [Annexure1]

        #endregion [VarDeclaration]

        #region [Constructor Declarations]

        #region Constructor
        /// <summary>
        /// Constructor grdNewGSTReturns.
        /// </summary> 
        public grdNewGSTReturns(Int32[] arrActionId)
        {
            try
            {
                // This must run first, because it creates every control that the rest of the
                // constructor touches. Before it runs, all control fields are null.
                InitializeComponent();
                // The wait cursor is restored when the using block is left, including when an
                // exception is thrown inside it and caught below.
                using (new OverrideCursor(Cursors.Wait))
                {
                    Int32 iFcYearId = DradeVel.BL.GetiYearID.iYearID;
                    // This reads the same application property as the iCompId field and hides that
                    // field inside this block.
                    Int32 iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    objPref = objBLPref.GetPreferencesDetails(iCompId, iFcYearId, ref sError);
                    // Multi-entity tags are offered only when GETFocus_CDID returns a non-empty
                    // value and the preferences have iCDId > 0 and iTag > -1. In every other case
                    // the option and its label are collapsed, so they take no space in the
                    // selection panel.
                    if (!String.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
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

                    // Filling the year list can raise cmbYear_SelectionChanged, which in turn
                    // selects a report range and binds periods. lstYears must be filled in the
                    // same order as cmbYear's items, because handlers index it with
                    // cmbYear.SelectedIndex.
                    BindcmbYear();
                    ImageList = new List<String>() { "/DradeVel.BL;component/Images/Back.png" };
                    // This must come after InitializeComponent, because the legend rectangles it
                    // fills are created there.
                    GridColorsDefinition();
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown and logged, and the constructor still returns. The screen
                // can then be partly set up, for example with no years bound.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] grdNewGSTReturns : " + ex.Message);
            }
        }
        /// <summary>
        /// Grid Colors Definition.
        /// </summary>
        private void GridColorsDefinition()
        {
            // The editable and total colours must match clrEdit and clrTotal, so the legend agrees
            // with the cell colours. The exempted grey has no matching field.
            SolidColorBrush BrushClr = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 252, 214, 122));
            SolidColorBrush TotalClr = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 173, 216, 230));
            SolidColorBrush ExemptedClr = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 166, 166, 166));

            rectEditable.Fill = BrushClr;
            rectTotal.Fill = TotalClr;
            rectExempted.Fill = ExemptedClr;

            #region [Annexure 1]
            rectEditableAnn1.Fill = BrushClr;
            rectTotalAnn1.Fill = TotalClr;
            rectExemptedAnn1.Fill = ExemptedClr;
            #region [Annexure 2]
            rectEditableAnn2.Fill = BrushClr;
            rectTotalAnn2.Fill = TotalClr;
            rectExemptedAnn2.Fill = ExemptedClr;
            #endregion [Annexure 2]
            #region [Sahaj Sugam]
            rectSahajSugamEditable.Fill = BrushClr;
            rectSahajSugamTotal.Fill = TotalClr;
            rectSahajSugamExempted.Fill = ExemptedClr;
            #endregion [Sahaj Sugam]
            #region [SahajSugam Annexure 1]
            rectEditableSahajSugamAnn1.Fill = BrushClr;
            rectTotalSahajSugamAnn1.Fill = TotalClr;
            rectExemptedSahajSugamAnn1.Fill = ExemptedClr;
            #region [Annexure 2]
            rectEditableSahajSugamAnn2.Fill = BrushClr;
            rectTotalSahajSugamAnn2.Fill = TotalClr;
            rectExemptedSahajSugamAnn2.Fill = ExemptedClr;
            #endregion [Annexure 2]
            #endregion [SahajSugam Annexure 1]
            #region [PMT]
            rectEditablePMT.Fill = BrushClr;
            rectTotalPMT.Fill = TotalClr;
            rectExemptedPMT.Fill = ExemptedClr;
            #endregion [PMT]
            #endregion [Annexure 1]
        }
        #endregion Constructor
        #endregion [Constructor Declarations]

        #region [Layout]
        /// <summary>
        /// Builds the controls of the screen.
        /// </summary>
        private void InitializeComponent()
        {
            StatuatoryReturns = this;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            #region [Selection]
            lblMultyentity = NewLabel("Multi Entity");
            foptMultyEntiyTag = new FOptionControl();
            lblYear = NewLabel("Year");
            cmbYear = new FComboBox();
            lblReportRange = NewLabel("Report Range");
            cmbReportRange = new FComboBox();
            lblMQY = NewLabel("Period");
            cmbMQY = new FComboBox();
            lblTypeofReturn = NewLabel("Type of Return");
            cmbTypeofReturn = new FComboBox();
            lblOutput = NewLabel("Output");
            cmbOutput = new FComboBox();
            lblPMTtype = NewLabel("PMT Type");
            cmbPMTtype = new FComboBox();
            btnOk = NewButton("Ok");
            btnClose = NewButton("Close");

            cmbYear.SelectionChanged += cmbYear_SelectionChanged;
            cmbReportRange.SelectionChanged += cmbReportRange_SelectionChanged;
            cmbTypeofReturn.SelectionChanged += cmbTypeofReturn_SelectionChanged;

            WrapPanel pnlSelection = new WrapPanel();
            foreach (UIElement element in new UIElement[] { lblMultyentity, foptMultyEntiyTag, lblYear, cmbYear, lblReportRange, cmbReportRange,
                lblMQY, cmbMQY, lblTypeofReturn, cmbTypeofReturn, lblOutput, cmbOutput, lblPMTtype, cmbPMTtype, btnOk, btnClose })
                pnlSelection.Children.Add(element);
            grdMain = new Grid();
            grdMain.Children.Add(pnlSelection);
            Children.Add(grdMain);
            #endregion [Selection]

            #region [Normal]
            RBTabNormal = new FTabRibbon();
            rectEditable = NewLegend();
            rectTotal = NewLegend();
            rectExempted = NewLegend();
            grdNormalRibbon = NewRibbonGrid(RBTabNormal, rectEditable, rectTotal, rectExempted);

            tbl_3ANF = new DataGrid();
            collapse_Div_Outward_supplies = NewExpander("3A", tbl_3ANF);
            tbl_Rtn3BNF = new DataGrid();
            collapse_Div_Inwards_Supplies = NewExpander("3B", tbl_Rtn3BNF);
            tbl_Rtn3CNF = new DataGrid();
            collapse_Div_CNDN_3C = NewExpander("3C", tbl_Rtn3CNF);
            tbl_Rtn3DNF = new DataGrid();
            collapse_Div_CNDN_3D = NewExpander("3D", tbl_Rtn3DNF);
            tbl_Rtn3ENF = new DataGrid();
            collapse_Div_TotalValues_3D = NewExpander("3E", tbl_Rtn3ENF);
            summary_Out_InWardsSupplies = NewExpander("3", NewStack(collapse_Div_Outward_supplies, collapse_Div_Inwards_Supplies,
                collapse_Div_CNDN_3C, collapse_Div_CNDN_3D, collapse_Div_TotalValues_3D));

            tbl_4ANF = new DataGrid();
            collapse_Div_4A = NewExpander("4A", tbl_4ANF);
            tbl_Rtn4BNF = new DataGrid();
            collapse_Div_4B = NewExpander("4B", tbl_Rtn4BNF);
            tbl_Rtn4C = new DataGrid();
            collapse_Div_4C = NewExpander("4C", tbl_Rtn4C);
            tbl_Rtn4DNF = new DataGrid();
            collapse_Div_4D = NewExpander("4D", tbl_Rtn4DNF);
            tbl_Rtn4E = new DataGrid();
            collapse_Div_4E = NewExpander("4E", tbl_Rtn4E);
            summary_InWardsSupplies = NewExpander("4", NewStack(collapse_Div_4A, collapse_Div_4B, collapse_Div_4C, collapse_Div_4D, collapse_Div_4E));

            tbl_5NF = new DataGrid();
            AMT_TDS_TCS = NewExpander("5", tbl_5NF);
            tbl_6NF = new DataGrid();
            Dtls_Intrest_LateFee = NewExpander("6", tbl_6NF);
            tbl_7NF = new DataGrid();
            Dtls_PaymentTax = NewExpander("7", tbl_7NF);
            tbl_8NF = new DataGrid();
            Dtls_RefundClimed = NewExpander("8", tbl_8NF);

            NormalAllGrids = NewScrollGrid(summary_Out_InWardsSupplies, summary_InWardsSupplies, AMT_TDS_TCS, Dtls_Intrest_LateFee, Dtls_PaymentTax, Dtls_RefundClimed);
            grdNormal = NewReturnGrid(grdNormalRibbon, NormalAllGrids);
            #endregion [Normal]

            #region [Normal Annexure 1]
            RBTabNormalAnnexure1 = new FTabRibbon();
            rectEditableAnn1 = NewLegend();
            rectTotalAnn1 = NewLegend();
            rectExemptedAnn1 = NewLegend();
            grdNormalAnnexure1Ribbon = NewRibbonGrid(RBTabNormalAnnexure1, rectEditableAnn1, rectTotalAnn1, rectExemptedAnn1);

            DGVNA1Main = new DataGrid();
            tabSummaryAnn1 = NewTab("Summary", DGVNA1Main);

            btnTSSWView = NewButton("View");
            FGVTSSW = new FGrid();
            tabTSSupplierWise = NewTab("Supplier Wise", NewStack(btnTSSWView, FGVTSSW));
            lblTSSDocumentType = NewLabel("Document Type");
            cmbTSSDocumentType = new FComboBox();
            btnTSDWView = NewButton("View");
            FGVTSDW = new FGrid();
            tabTSDocumentWise = NewTab("Document Wise", NewStack(NewRow(lblTSSDocumentType, cmbTSSDocumentType, btnTSDWView), FGVTSDW));
            tabTSSWDWAnn1 = NewTabControl(tabTSSupplierWise, tabTSDocumentWise);

            lblTableName = NewLabel("Table Name");
            cmbTableName = new FComboBox();
            grdTSSWDW = NewTwoRowGrid(NewRow(lblTableName, cmbTableName), tabTSSWDWAnn1);
            tabTableSummaryAnn1 = NewTab("Table Summary", grdTSSWDW);

            FGVExclusionData = new FGrid();
            tabExclusionData = NewTab("Exclusion Data", FGVExclusionData);

            tabMainAnn1 = NewTabControl(tabSummaryAnn1, tabTableSummaryAnn1, tabExclusionData);
            grdNormalAnnexure1 = NewReturnGrid(grdNormalAnnexure1Ribbon, tabMainAnn1);
            #endregion [Normal Annexure 1]

            #region [Normal Annexure 2]
            RBTabNormalAnnexure2 = new FTabRibbon();
            rectEditableAnn2 = NewLegend();
            rectTotalAnn2 = NewLegend();
            rectExemptedAnn2 = NewLegend();
            grdNormalAnnexure2Ribbon = NewRibbonGrid(RBTabNormalAnnexure2, rectEditableAnn2, rectTotalAnn2, rectExemptedAnn2);

            fgMR3a3b = new FGrid();
            fgMR3a3g = new FGrid();
            cpMatchingResults = NewExpander("Matching Results", NewStack(fgMR3a3b, fgMR3a3g));
            DGVNA2Main = new DataGrid();
            tabSummaryAnn2 = NewTab("Summary", NewStack(cpMatchingResults, DGVNA2Main));

            lblTSSMatchingresult = NewLabel("Matching Result");
            cmbMatchingresult = new FComboBox();
            lblTSSTakeAction = NewLabel("Take Action");
            cmbTakeAction = new FComboBox();
            btnTSDWUpdate = NewButton("Update");
            btnTSDWViewAnn2 = NewButton("View");
            FGVTSDWAnn2 = new FGrid();
            tabTSDocumentWiseAnn2 = NewTab("Document Wise", NewStack(NewRow(lblTSSMatchingresult, cmbMatchingresult, lblTSSTakeAction, cmbTakeAction,
                btnTSDWUpdate, btnTSDWViewAnn2), FGVTSDWAnn2));
            btnTSSWViewAnn2 = NewButton("View");
            FGVTSSWAnn2 = new FGrid();
            bdrFGVTSSWAnn2 = new Border { Child = FGVTSSWAnn2 };
            tabTSSupplierWiseAnn2 = NewTab("Supplier Wise", NewStack(btnTSSWViewAnn2, bdrFGVTSSWAnn2));
            tabTSSWDWAnn2 = NewTabControl(tabTSDocumentWiseAnn2, tabTSSupplierWiseAnn2);

            lblTableNameAnn2 = NewLabel("Table Name");
            cmbTableNameAnn2 = new FComboBox();
            grdTSSWDWAnn2 = NewTwoRowGrid(NewRow(lblTableNameAnn2, cmbTableNameAnn2), tabTSSWDWAnn2);
            tabTableSummaryAnn2 = NewTab("Table Summary", grdTSSWDWAnn2);

            FGVExclusionDataANX2 = new FGrid();
            tabExclusionDataANX2 = NewTab("Exclusion Data", FGVExclusionDataANX2);

            tabMainAnn2 = NewTabControl(tabSummaryAnn2, tabTableSummaryAnn2, tabExclusionDataANX2);
            grdNormalAnnexure2 = NewReturnGrid(grdNormalAnnexure2Ribbon, tabMainAnn2);
            #endregion [Normal Annexure 2]

            #region [Sahaj Sugam]
            RBTabSahajSugam = new FTabRibbon();
            rectSahajSugamEditable = NewLegend();
            rectSahajSugamTotal = NewLegend();
            rectSahajSugamExempted = NewLegend();
            grdSahajRibbon = NewRibbonGrid(RBTabSahajSugam, rectSahajSugamEditable, rectSahajSugamTotal, rectSahajSugamExempted);

            tbl_SahajSugam_3A = new DataGrid();
            SahajSugam_Collapse_3A = NewExpander("3A", tbl_SahajSugam_3A);
            tbl_SahajSugam_3B = new DataGrid();
            SahajSugam_Collapse_3B = NewExpander("3B", tbl_SahajSugam_3B);
            tbl_SahajSugam_3C = new DataGrid();
            SahajSugam_Collapse_3C = NewExpander("3C", tbl_SahajSugam_3C);
            tbl_SahajSugam_3D = new DataGrid();
            SahajSugam_Collapse_3D = NewExpander("3D", tbl_SahajSugam_3D);
            Expander_SahajSugam_3 = NewExpander("3", NewStack(SahajSugam_Collapse_3A, SahajSugam_Collapse_3B, SahajSugam_Collapse_3C, SahajSugam_Collapse_3D));

            tbl_SahajSugam_4A = new DataGrid();
            SahajSugam_Collapse_4A = NewExpander("4A", tbl_SahajSugam_4A);
            tbl_SahajSugam_4B = new DataGrid();
            SahajSugam_Collapse_4B = NewExpander("4B", tbl_SahajSugam_4B);
            tbl_SahajSugam_4C = new DataGrid();
            SahajSugam_Collapse_4C = NewExpander("4C", tbl_SahajSugam_4C);
            tbl_SahajSugam_4D = new DataGrid();
            SahajSugam_Collapse_4D = NewExpander("4D", tbl_SahajSugam_4D);
            tbl_SahajSugam_4E = new DataGrid();
            SahajSugam_Collapse_4E = NewExpander("4E", tbl_SahajSugam_4E);
            Expander_SahajSugam_4 = NewExpander("4", NewStack(SahajSugam_Collapse_4A, SahajSugam_Collapse_4B, SahajSugam_Collapse_4C,
                SahajSugam_Collapse_4D, SahajSugam_Collapse_4E));

            tbl_SahajSugam_5 = new DataGrid();
            Expander_SahajSugam_5 = NewExpander("5", tbl_SahajSugam_5);
            tbl_SahajSugam_6 = new DataGrid();
            Expander_SahajSugam_6 = NewExpander("6", tbl_SahajSugam_6);
            tbl_SahajSugam_7 = new DataGrid();
            Expander_SahajSugam_7 = NewExpander("7", tbl_SahajSugam_7);
            tbl_SahajSugam_8 = new DataGrid();
            Expander_SahajSugam_8 = NewExpander("8", tbl_SahajSugam_8);

            SahajSugamAllGrids = NewScrollGrid(Expander_SahajSugam_3, Expander_SahajSugam_4, Expander_SahajSugam_5, Expander_SahajSugam_6,
                Expander_SahajSugam_7, Expander_SahajSugam_8);
            grdSahajSugam = NewReturnGrid(grdSahajRibbon, SahajSugamAllGrids);
            #endregion [Sahaj Sugam]

            #region [SahajSugam Annexure 1]
            RBTabSahajSugamAnnexure1 = new FTabRibbon();
            rectEditableSahajSugamAnn1 = NewLegend();
            rectTotalSahajSugamAnn1 = NewLegend();
            rectExemptedSahajSugamAnn1 = NewLegend();
            grdSahajSugamAnnexure1Ribbon = NewRibbonGrid(RBTabSahajSugamAnnexure1, rectEditableSahajSugamAnn1, rectTotalSahajSugamAnn1, rectExemptedSahajSugamAnn1);

            DGVSahajSugamANX1Main = new DataGrid();
            tabSahajSugamSummaryAnn1 = NewTab("Summary", DGVSahajSugamANX1Main);

            btnSahajSugamTSSWViewANX1 = NewButton("View");
            FGVSahajSugamTSSWANX1 = new FGrid();
            tabSahajSugamTSSupplierWiseANX1 = NewTab("Supplier Wise", NewStack(btnSahajSugamTSSWViewANX1, FGVSahajSugamTSSWANX1));
            lblSahajSugamTSSDocumentTypeANX1 = NewLabel("Document Type");
            cmbSahajSugamTSSDocumentTypeANX1 = new FComboBox();
            btnSahajSugamTSDWViewANX1 = NewButton("View");
            FGVSahajSugamTSDWANX1 = new FGrid();
            tabSahajSugamTSDocumentWiseANX1 = NewTab("Document Wise", NewStack(NewRow(lblSahajSugamTSSDocumentTypeANX1, cmbSahajSugamTSSDocumentTypeANX1,
                btnSahajSugamTSDWViewANX1), FGVSahajSugamTSDWANX1));
            tabSahajSugamTSSWDWAnn1 = NewTabControl(tabSahajSugamTSSupplierWiseANX1, tabSahajSugamTSDocumentWiseANX1);

            lblSahajSugamTableName = NewLabel("Table Name");
            cmbSahajSugamTableNameANX1 = new FComboBox();
            grdSahajSugamTSSWDWANX1 = NewTwoRowGrid(NewRow(lblSahajSugamTableName, cmbSahajSugamTableNameANX1), tabSahajSugamTSSWDWAnn1);
            tabSahajSugamTableSummaryAnn1 = NewTab("Table Summary", grdSahajSugamTSSWDWANX1);

            FGVSahajSugamExclusionData = new FGrid();
            tabSahajSugamExclusionData = NewTab("Exclusion Data", FGVSahajSugamExclusionData);

            tabSahajSugamMainAnn1 = NewTabControl(tabSahajSugamSummaryAnn1, tabSahajSugamTableSummaryAnn1, tabSahajSugamExclusionData);
            grdSahajSugamAnnexure1 = NewReturnGrid(grdSahajSugamAnnexure1Ribbon, tabSahajSugamMainAnn1);
            #endregion [SahajSugam Annexure 1]

            #region [SahajSugam Annexure 2]
            RBTabSahajSugamAnnexure2 = new FTabRibbon();
            rectEditableSahajSugamAnn2 = NewLegend();
            rectTotalSahajSugamAnn2 = NewLegend();
            rectExemptedSahajSugamAnn2 = NewLegend();
            grdSahajSugamAnnexure2Ribbon = NewRibbonGrid(RBTabSahajSugamAnnexure2, rectEditableSahajSugamAnn2, rectTotalSahajSugamAnn2, rectExemptedSahajSugamAnn2);

            fgMR3a3bSahajSugam = new FGrid();
            fgMR3a3gSahajSugam = new FGrid();
            cpSahajSugamMatchingResults = NewExpander("Matching Results", NewStack(fgMR3a3bSahajSugam, fgMR3a3gSahajSugam));
            DGVSahajSugamANX2Main = new DataGrid();
            tabSahajSugamSummaryAnn2 = NewTab("Summary", NewStack(cpSahajSugamMatchingResults, DGVSahajSugamANX2Main));

            btnSahajSugamTSSWViewANX2 = NewButton("View");
            FGVSahajSugamTSSWANX2 = new FGrid();
            tabSahajSugamTSSupplierWiseANX2 = NewTab("Supplier Wise", NewStack(btnSahajSugamTSSWViewANX2, FGVSahajSugamTSSWANX2));
            lblSahajSugamTSSDocumentTypeANX2 = NewLabel("Document Type");
            cmbSahajSugamTSSDocumentTypeANX2 = new FComboBox();
            lblTSSMatchingresultSahajSugam = NewLabel("Matching Result");
            cmbMatchingresultSahajSugam = new FComboBox();
            lblTSSTakeActionSahajSugam = NewLabel("Take Action");
            cmbTakeActionSahajSugam = new FComboBox();
            btnTSDWUpdateSahajSugam = NewButton("Update");
            btnSahajSugamTSDWViewANX2 = NewButton("View");
            FGVSahajSugamTSDWANX2 = new FGrid();
            tabSahajSugamTSDocumentWiseANX2 = NewTab("Document Wise", NewStack(NewRow(lblSahajSugamTSSDocumentTypeANX2, cmbSahajSugamTSSDocumentTypeANX2,
                lblTSSMatchingresultSahajSugam, cmbMatchingresultSahajSugam, lblTSSTakeActionSahajSugam, cmbTakeActionSahajSugam,
                btnTSDWUpdateSahajSugam, btnSahajSugamTSDWViewANX2), FGVSahajSugamTSDWANX2));
            tabSahajSugamTSSWDWAnn2 = NewTabControl(tabSahajSugamTSSupplierWiseANX2, tabSahajSugamTSDocumentWiseANX2);

            lblSahajSugamTableNameANX2 = NewLabel("Table Name");
            cmbSahajSugamTableNameANX2 = new FComboBox();
            grdSahajSugamTSSWDWANX2 = NewTwoRowGrid(NewRow(lblSahajSugamTableNameANX2, cmbSahajSugamTableNameANX2), tabSahajSugamTSSWDWAnn2);
            tabSahajSugamTableSummaryAnn2 = NewTab("Table Summary", grdSahajSugamTSSWDWANX2);

            FGVSahajSugamExclusionDataANX2 = new FGrid();
            tabSahajSugamExclusionDataANX2 = NewTab("Exclusion Data", FGVSahajSugamExclusionDataANX2);

            tabSahajSugamMainAnn2 = NewTabControl(tabSahajSugamSummaryAnn2, tabSahajSugamTableSummaryAnn2, tabSahajSugamExclusionDataANX2);
            grdSahajSugamAnnexure2 = NewReturnGrid(grdSahajSugamAnnexure2Ribbon, tabSahajSugamMainAnn2);
            #endregion [SahajSugam Annexure 2]

            #region [PMT]
            RBTabPMT = new FTabRibbon();
            rectEditablePMT = NewLegend();
            rectTotalPMT = NewLegend();
            rectExemptedPMT = NewLegend();
            grdPMTRibbon = NewRibbonGrid(RBTabPMT, rectEditablePMT, rectTotalPMT, rectExemptedPMT);

            tbl_PMT_3 = new DataGrid();
            PMT_OutwardInwardSupplies = NewExpander("3", tbl_PMT_3);
            tbl_PMT_4 = new DataGrid();
            PMT_PaymentTax = NewExpander("4", tbl_PMT_4);

            PMTAllGrids = NewScrollGrid(PMT_OutwardInwardSupplies, PMT_PaymentTax);
            grdPMT = NewReturnGrid(grdPMTRibbon, PMTAllGrids);
            #endregion [PMT]

            foreach (Grid grdReturn in new Grid[] { grdNormal, grdNormalAnnexure1, grdNormalAnnexure2, grdSahajSugam,
                grdSahajSugamAnnexure1, grdSahajSugamAnnexure2, grdPMT })
            {
                Grid.SetRow(grdReturn, 1);
                Children.Add(grdReturn);
            }
        }

        /// <summary>
        /// Labels are centred vertically so they line up with the combos in horizontal rows.
        /// </summary>
        private static Label NewLabel(string sCaption)
        {
            return new Label { Content = sCaption, VerticalAlignment = VerticalAlignment.Center };
        }

        private static Button NewButton(string sCaption)
        {
            return new Button { Content = sCaption, MinWidth = 75, Margin = new Thickness(3) };
        }

        /// <summary>
        /// A legend square has no fill until GridColorsDefinition sets one.
        /// </summary>
        private static Rectangle NewLegend()
        {
            return new Rectangle { Width = 15, Height = 15, Margin = new Thickness(3) };
        }

        /// <summary>
        /// Children are added in argument order, which is the order they appear top to bottom.
        /// </summary>
        private static StackPanel NewStack(params UIElement[] children)
        {
            StackPanel pnl = new StackPanel();
            foreach (UIElement child in children)
                pnl.Children.Add(child);
            return pnl;
        }

        /// <summary>
        /// This is the same as NewStack but lays the children out left to right.
        /// </summary>
        private static StackPanel NewRow(params UIElement[] children)
        {
            StackPanel pnl = NewStack(children);
            pnl.Orientation = Orientation.Horizontal;
            return pnl;
        }

        private static Expander NewExpander(string sHeader, UIElement content)
        {
            // Every section starts expanded. Nested expanders, such as 3A inside 3, each keep
            // their own state.
            return new Expander { Header = sHeader, IsExpanded = true, Content = content };
        }

        /// <summary>
        /// This wraps a single element as a tab page with the given header.
        /// </summary>
        private static TabItem NewTab(string sHeader, UIElement content)
        {
            return new TabItem { Header = sHeader, Content = content };
        }

        private static TabControl NewTabControl(params TabItem[] tabs)
        {
            TabControl tab = new TabControl();
            foreach (TabItem item in tabs)
                tab.Items.Add(item);
            return tab;
        }

        /// <summary>
        /// The top element sizes to its content. The bottom element takes all remaining height,
        /// because it is placed in the star row.
        /// </summary>
        private static Grid NewTwoRowGrid(UIElement top, UIElement bottom)
        {
            Grid grd = new Grid();
            grd.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grd.Children.Add(top);
            Grid.SetRow(bottom, 1);
            grd.Children.Add(bottom);
            return grd;
        }

        /// <summary>
        /// The ribbon sits in the top row. The legend goes in the second row, right-aligned, with
        /// each colour square followed by its caption.
        /// </summary>
        private static Grid NewRibbonGrid(UIElement ribbon, Rectangle editable, Rectangle total, Rectangle exempted)
        {
            StackPanel pnlLegend = NewRow(editable, NewLabel("Editable"), total, NewLabel("Total"), exempted, NewLabel("Exempted"));
            pnlLegend.HorizontalAlignment = HorizontalAlignment.Right;
            return NewTwoRowGrid(ribbon, pnlLegend);
        }

        /// <summary>
        /// Only vertical scrolling is automatic. Wide tables are not given a horizontal scrollbar
        /// here.
        /// </summary>
        private static Grid NewScrollGrid(params UIElement[] children)
        {
            Grid grd = new Grid();
            grd.Children.Add(new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = NewStack(children) });
            return grd;
        }

        /// <summary>
        /// The ribbon grid sits on top and the return content fills the remaining height.
        /// </summary>
        private static Grid NewReturnGrid(Grid ribbonGrid, UIElement content)
        {
            return NewTwoRowGrid(ribbonGrid, content);
        }
        #endregion [Layout]

        #region [Control Events]
        /// <summary>
        /// cmbYear_SelectionChanged Event.
        /// </summary>
        private void cmbYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a year resets the report range to the first entry. WPF raises
            // SelectionChanged only when the index actually changes, so if the range is already 0,
            // the periods are not rebound by this line.
            if (cmbYear.SelectedIndex > -1)
                cmbReportRange.SelectedIndex = 0;
        }

        /// <summary>
        /// cmbReportRange_SelectionChanged Event.
        /// </summary>
        private void cmbReportRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               if(cmbYear.SelectedIndex > -1)
                {
                    // Convert.ToBoolean on the index gives false for 0 and true for any other
                    // index. The year is the text before the first '-' in the year's Name, so
                    // "2019-2020" gives 2019. A non-numeric prefix throws, and the exception is
                    // caught and logged below.
                    BindMonth(Convert.ToBoolean(cmbReportRange.SelectedIndex), Convert.ToInt32(lstYears[cmbYear.SelectedIndex].Name.Split('-')[0]));
                }
                else
                {
                    // A report range chosen before any year is rejected. A SelectedIndex of -1
                    // means nothing is selected, so only a real selection shows the message.
                    if (cmbReportRange.SelectedIndex > -1)
                    {
                        FMessageBox.Show("Year is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Setting -1 raises this handler again. On that call both indexes are -1,
                        // so no message is shown and there is no loop.
                        cmbReportRange.SelectedIndex = -1;
                        cmbMQY.SelectedIndex = -1;                        
                    }
                }
            }            
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbDateoption_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        ///cmbTypeofReturn_SelectedIndexChanged Event
        /// </summary>
        private void cmbTypeofReturn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Return types are identified only by their position in cmbTypeofReturn.
                // Reordering that list changes which branch applies.
                if (cmbTypeofReturn.SelectedIndex > -1)
                {
                    //For PMT
                    if (cmbTypeofReturn.SelectedIndex == 9)
                    {
                        // If no year is selected, this raises the "Year is mandatory" message and
                        // resets the range to -1. The combo is then disabled with nothing
                        // selected.
                        cmbReportRange.SelectedIndex = 0;
                        cmbReportRange.IsEnabled = false;
                        lblPMTtype.Visibility = Visibility.Visible;
                        cmbPMTtype.Visibility = Visibility.Visible;
                    }
                    //Division 2
                    else if (cmbTypeofReturn.SelectedIndex == 3 || cmbTypeofReturn.SelectedIndex == 4 || cmbTypeofReturn.SelectedIndex == 5
                        || cmbTypeofReturn.SelectedIndex == 6 || cmbTypeofReturn.SelectedIndex == 7 || cmbTypeofReturn.SelectedIndex == 8)
                    {
                        cmbReportRange.SelectedIndex = 1;
                        cmbReportRange.IsEnabled = false;
                        // Hidden keeps the PMT label and combo's space in the WrapPanel, so the
                        // other controls do not move. The collapsed multi-entity controls, by
                        // contrast, free their space.
                        lblPMTtype.Visibility = Visibility.Hidden;
                        cmbPMTtype.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Other types unlock the range but keep whatever range was selected
                        // before, including one forced by an earlier type.
                        cmbReportRange.IsEnabled = true;                        
                        lblPMTtype.Visibility = Visibility.Hidden;
                        cmbPMTtype.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbTypeofReturn_SelectedIndexChanged : " + ex.Message);
            }
        }
        #endregion [Control Events]
    }
    #endregion [GSTReturn]
}

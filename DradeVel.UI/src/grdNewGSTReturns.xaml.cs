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

        #region [Control Events]
        /// <summary>
        /// cmbYear_SelectionChanged Event.
        /// </summary>
        private void cmbYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a year resets an unlocked or empty report range to the first entry. WPF
            // raises SelectionChanged only when the index actually changes, so when the range is
            // kept as it is, the periods are rebound by calling the range handler directly.
            if (cmbYear.SelectedIndex > -1)
            {
                if ((cmbReportRange.IsEnabled || cmbReportRange.SelectedIndex < 0) && cmbReportRange.SelectedIndex != 0)
                    cmbReportRange.SelectedIndex = 0;
                else if (cmbReportRange.SelectedIndex > -1)
                    cmbReportRange_SelectionChanged(cmbReportRange, null);
            }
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

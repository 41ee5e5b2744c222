/*
 * Sets up a WPF grid panel for e-way bill work. The constructor sets the customer picker's table
 * view and filter, fills the voucher-type combo box and calls CreateColumnsForEWayBillFGrid. It
 * then loads the company preferences for the current year, which decide whether the multi-entity
 * tag picker is shown and bound. Next it loads the company's e-way bill settings, keeping the
 * export/import point PIN and choosing whether the API panel shows, and finally calls
 * InitializeRibbon. Errors from the two settings loads share one string that is only logged, while
 * BindVoucherTypes and BindOptTags report their own failures by message box and log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Models.EWayBill;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Read once when the panel is built; Convert.ToInt32 gives 0 when the "CompId" property is
        /// absent (null), and every preference, tag and voucher lookup below is keyed by this
        /// value.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BLPreferences objBLPref = new BLPreferences();
        GSTPreferences objTagPref = new GSTPreferences();
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Replaced in the constructor by the loaded preferences; iCDId and iTag decide the tag
        /// picker's state, and BindOptTags reads iTag, so it must run only after the load.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        BL_General objBLGen = new BL_General();
        BL_DateTime objDt = new BL_DateTime();
        List<IdNamePair> lstEWayBillVouchers = new List<IdNamePair>();
        List<EWayBillExcelJSON> lstEWayBillExcelJSONData = new List<EWayBillExcelJSON>();
        List<EWayBillExcelJSON> lstUpdateGridData = new List<EWayBillExcelJSON>();
        BLEWaybill objBLEWaybill = new BLEWaybill();
        GSTEWayBill objGSTEWayBill = new GSTEWayBill();
        CheckBox chkE = null;
        string sReturnsName = string.Empty;
        string sTagMasterIds = string.Empty;
        int iMultiTag = -1;
        string sPrefGSTIN = string.Empty;
        bool bEWayBillCheck = false;
        string sPrevId = string.Empty;
        string sPrevTrip = string.Empty;
        /// <summary>
        /// Stays -1 unless e-way bill settings load with iEWId above 0.
        /// </summary>
        int iExpImpPointPIN = -1;
        PrintEWB PrintObj = new PrintEWB();
        List<EWayBillExcelJSON> lstGridPrintData = new List<EWayBillExcelJSON > ();
        List<EWayBillConsolidatePrint> lstGridPrintTripsheetData = new List<EWayBillConsolidatePrint>();
        private int iPrintDoc = 0;
        private bool bPrintPage = false;
        private System.Windows.Forms.PrintDialog previewDlg = null;
        #region List variables

        List<EInvoiceEWayBillData> _EInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
        #endregion

        #region Numerics

        /// <summary>
        /// represents an even index or iteration
        /// </summary>
        int iEven = 0;
        #endregion
        #region Strings

        /// <summary>
        /// represents a string to hold the validation messages
        /// </summary>
        string sValidationMsg = string.Empty;

        /// <summary>
        /// reason for e-way bill updation
        /// </summary>
        private List<IDName> lstReasonU = new List<IDName>() { 
            new IDName() { ID = 0, Name = "" }, 
            new IDName() { ID = 1, Name = "Due to Break Down" }, 
            new IDName() { ID = 2, Name = "Due to Transshipment" }, 
            new IDName() { ID = 3, Name = "Others" }, 
            new IDName() { ID = 4, Name = "First Time" }, 
        };

        /// <summary>
        /// Cancellation reasons; ID 0 is a blank entry.
        /// </summary>
        private List<IDName> lstReasonC = new List<IDName>() { 
            new IDName() { ID = 0, Name = "" }, 
            new IDName() { ID = 1, Name = "Duplicate" }, 
            new IDName() { ID = 2, Name = "Order Cancelled" }, 
            new IDName() { ID = 3, Name = "Data Entry mistake" }, 
            new IDName() { ID = 4, Name = "Others" }, 
        };

        /// <summary>
        /// IDs are not sequential (Accident is 5 and listed before 4, Others is 99), so match
        /// entries by ID, never by list position.
        /// </summary>
        private List<IDName> lstReasonE = new List<IDName>() { 
            new IDName() { ID = 0, Name = "" }, 
            new IDName() { ID = 1, Name = "Natural Calamity" }, 
            new IDName() { ID = 2, Name = "Law and Order Situation" }, 
            new IDName() { ID = 5, Name = "Accident" }, 
            new IDName() { ID = 4, Name = "Transshipment" },
            new IDName() { ID = 99, Name = "Others" }, 
        };

        /// <summary>
        /// A combined list with U/C/E prefixes and contiguous IDs 0 to 13; its IDs differ from the
        /// per-type lists, e.g. Accident is 11 here but 5 in lstReasonE.
        /// </summary>
        private List<IDName> lstReason = new List<IDName>() { 
            new IDName() { ID = 0, Name = "" }, 
            new IDName() { ID = 1, Name = "U1-Due to Break Down" }, 
            new IDName() { ID = 2, Name = "U2-Due to Transshipment" }, 
            new IDName() { ID = 3, Name = "U3-Others" }, 
            new IDName() { ID = 4, Name = "U4-First Time" }, 
            new IDName() { ID = 5, Name = "C1-Duplicate" }, 
            new IDName() { ID = 6, Name = "C2-Order Cancelled" }, 
            new IDName() { ID = 7, Name = "C3-Data Entry mistake" }, 
            new IDName() { ID = 8, Name = "C4-Others" }, 
            new IDName() { ID = 9, Name = "E1-Natural Calamity" }, 
            new IDName() { ID = 10, Name = "E2-Law and Order Situation" }, 
            new IDName() { ID = 11, Name = "E3-Accident" },
            new IDName() { ID = 12, Name = "E4-Transshipment" },
            new IDName() { ID = 13, Name = "E5-Other" }
        };
        #endregion
        #region Constructor
        public grdEWayBill(int[] arrActionId, string sVersion)
        {
            InitializeComponent();
            this.foptCustomer.TableView = string.Format("vmCore_Account");
            // Offers only accounts of type 5, 6 or 7 that are not groups, have iTreeId 0 and an
            // iStatus other than 1 or 5.
            this.foptCustomer.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iAccountType IN (5,6,7) and bGroup=0 and iTreeId = 0");
            
            this.BindVoucherTypes();
            this.CreateColumnsForEWayBillFGrid();
            string sError = string.Empty;
            // The year id is resolved before the preferences load because GetPreferencesDetails is
            // keyed by both company and year.
            int iYearId = FConvert.GetYearId(this.iCompId);
            objPref = this.objBLPref.GetPreferencesDetails(this.iCompId, iYearId, ref sError);
            // The tag picker stays enabled only when GETFocus_CDID(false) is non-blank and the
            // preferences have iCDId above 0 and iTag of at least 0; in every other case the
            // picker and its label are hidden.
            if (!(String.IsNullOrWhiteSpace(this.objBLGen.GETFocus_CDID(false))))
            {
                if ((this.objPref.iCDId > 0) && (this.objPref.iTag > -1))
                {
                    this.foptMultyEntiyTag.IsEnabled = true;
                    this.BindOptTags();
                }
                else
                {
                    this.foptMultyEntiyTag.IsEnabled = false;
                    // Hidden, not Collapsed, so the picker and label keep their layout space.
                    this.foptMultyEntiyTag.Visibility = Visibility.Hidden;
                    this.lblMultyentity.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.foptMultyEntiyTag.IsEnabled = false;
                this.foptMultyEntiyTag.Visibility = Visibility.Hidden;
                this.lblMultyentity.Visibility = Visibility.Hidden;
            }

            // The same sError string is passed again, so a message from the preferences load can
            // stand alongside this one until it is logged below.
            this.objGSTEWayBill = this.objBLPref.GetEWayBill(this.iCompId, ref sError);
            if (this.objGSTEWayBill != null)
            {
                if (this.objGSTEWayBill.iEWId > 0)
                {
                    // When iEWId is 0 or less the PIN is not copied and keeps its -1 default.
                    this.iExpImpPointPIN = this.objGSTEWayBill.iExpImpPointPIN;
                }
                // The API panel shows only for send-message type 2; when no settings are returned
                // its visibility is left as set in the markup.
                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    this.pnlAPI.Visibility = Visibility.Visible;
                }
                else
                {
                    this.pnlAPI.Visibility = Visibility.Hidden;
                }
            }

            this.InitializeRibbon();
            // Checked only here, after both loads and ribbon setup, so these load errors go to the
            // log file and are never shown to the user.
            if (!string.IsNullOrWhiteSpace(sError))
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] grdEWayBill -  " + sError);
            }
        }
        #endregion

        #region Methods
        private void BindVoucherTypes()
        {
            try
            {
                string sErrorDescription = string.Empty;
                // A null result is treated as a failure and its description is shown; a non-null
                // list is sorted by Name before binding.
                this.lstEWayBillVouchers = this.objBLPref.GetGSTRVTypes(this.iCompId, "Ewaybill", ref sErrorDescription);
                if (this.lstEWayBillVouchers != null)
                {
                    this.lstEWayBillVouchers = this.lstEWayBillVouchers.OrderBy(x => x.Name).ToList();
                    // An empty list leaves the combo box without a source, so no voucher type can
                    // be picked.
                    if (this.lstEWayBillVouchers.Count() > 0)
                    {
                        this.fcboVoucherType.ItemsSource = this.lstEWayBillVouchers;
                        this.fcboVoucherType.DisplayMemberPath = "Name";
                        this.fcboVoucherType.SelectedValuePath = "ID";
                        // Index -1 leaves the combo box empty, so the user must choose a voucher
                        // type.
                        this.fcboVoucherType.SelectedIndex = -1;
                    }
                }
                else
                {
                    FMessageBox.Show(sErrorDescription, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindVoucherTypes : " + ex.Message);
            }
        }

        private void BindOptTags()
        {
            try
            {
                string sErrorDescription = string.Empty;
                // Takes the year from the static BL.GetiYearID, not the FConvert.GetYearId value
                // the constructor used for the preferences.
                int iYearID = BL.GetiYearID.iYearID;
                // Requests the tag definition for the preference's iTag; only the first row
                // returned is used.
                List<TagDetails> lstTagDetails = this.objBLPref.GetTagsData(iCompId, this.objPref.iTag, ref sErrorDescription);
                if (lstTagDetails != null)
                {
                    if (lstTagDetails.Count() > 0)
                    {
                        this.foptMultyEntiyTag.IsEnabled = true;
                        this.lblMultyentity.IsEnabled = true;
                        // The view name is the tag table name plus an underscore and the year,
                        // e.g. table name "T" with year 3 gives "T_3".
                        this.foptMultyEntiyTag.TableView = string.Format(lstTagDetails[0].TableName + "_" + iYearID.ToString());
                        // Limits the picker to tag masters with iTreeId 0 and an iStatus other
                        // than 1 or 5.
                        this.foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        // The label shows the tag's master name in place of its markup caption.
                        this.lblMultyentity.Content = lstTagDetails[0].MasterName;
                    }
                    
                }
                else
                {
                    // A null list means the lookup failed; an empty one changes nothing and leaves
                    // the picker enabled with its markup settings.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindOptTags : " + sErrorDescription);
                    FMessageBox.Show(sErrorDescription, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindOptTags : " + ex.Message);
            }
        }
        #endregion
    }
}

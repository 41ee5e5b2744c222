/*
 * Builds the e-way bill popup from a header and item lines supplied by the caller, shows their
 * values in the window's fields and grid, and switches buttons and panels according to the
 * preferences, the credentials' message type and the bill's current state. The constructor does
 * all of the work in one pass: it cleans the PIN codes, turns numeric codes into labels, binds the
 * grid, works out the transaction type and, when it is above 1, stores ship-to and dispatch-from
 * details in a one-entry list. When the message type is 2, the window shows either a generate
 * button or an update, cancel and extend panel. Any exception during setup is written to a log
 * file and shown in an error box, leaving the window only partly set up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using FControls;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Models.EWayBill;
using System.Drawing.Printing;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Resources;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        /// <summary>
        /// Company id read from the application-wide properties when the window is created;
        /// Convert.ToInt32 turns a missing entry into 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BLPreferences objBLPref = new BLPreferences();
        BL_General objBLGen = new BL_General();
        BussinessEntities objBE = new BussinessEntities();
        EWayBillHeader objEWBHeader = new EWayBillHeader();
        List<EWayBillBody> lstBdy = new List<EWayBillBody>();
        BLEWaybill objBLEWaybill = new BLEWaybill();
        GSTPreferences objPref = new GSTPreferences();
        GSTEWayBill _EWayBillCred = new GSTEWayBill();
        BL_DateTime objBLDate = new BL_DateTime();
        PrintEWB PrintObj = new PrintEWB();
        List<ClsEWayBillDetails> lstValues = new List<ClsEWayBillDetails>();
        String sError = String.Empty;
        System.Windows.Forms.PrintDialog previewDlg = null;
        int iRow = 0;
        Boolean bHeader = false;
        List<EWayBillBody> lstItemDetails = new List<EWayBillBody>();
        /// <summary>
        /// Set from the constructor's bPopupValidateHSN argument, so HSN validation stays on unless
        /// the caller turns it off.
        /// </summary>
        Boolean bValidateHSN = true;
        /// <summary>
        /// Stays 0 unless shipping details are set to 1, the separate ship master preference is
        /// positive and that master's GSTIN check is on; the constructor then copies the preference
        /// value.
        /// </summary>
        int iShipAddIsASeperateMaster = 0;
        /// <summary>
        /// Defaults to 1 and is raised to 2, 3 or 4 only when the header's transaction type text
        /// matches one of the three ship-to or dispatch-from labels.
        /// </summary>
        int iTransactionType = 1;
        List<EWBTransactionType> lstTransactionType = new List<EWBTransactionType>();
        Boolean bprint = false;
        Boolean bPrintMorePages = false;
        /// <summary>
        /// Reason list keyed by EWBReason. IDs 1 to 4 are update reasons, 5 to 8 cancel reasons and
        /// 9 to 13 extend reasons, and the constructor relies on these ranges when it restores the
        /// last action. The constructor reads the second character of a name as a combo index, e.g.
        /// "U2-Due to Transshipment" gives 2.
        /// </summary>
        List<IDName> lstReason = new List<IDName>()
        {new IDName(){ ID = 0, Name = ""},
            new IDName(){ ID = 1, Name = "U1-Due to Break Down"},
            new IDName(){ ID = 2, Name = "U2-Due to Transshipment"},
            new IDName(){ ID = 3, Name = "U3-Others"},
            new IDName(){ ID = 4, Name = "U4-First Time"},
            new IDName(){ ID = 5, Name = "C1-Duplicate"},
            new IDName(){ ID = 6, Name = "C2-Order Cancelled"},
            new IDName(){ ID = 7, Name = "C3-Data Entry mistake"},
            new IDName(){ ID = 8, Name = "C4-Others"},
            new IDName(){ ID = 9, Name = "E1-Natural Calamity"},
            new IDName(){ ID = 10, Name = "E2-Law and Order Situation"},
            new IDName(){ ID = 11, Name = "E5-Accident"},
            new IDName(){ ID = 12, Name = "E4-Transshipment"},
            new IDName(){ ID = 13, Name = "E99-Others"}
    };
        /// <summary>
        /// IDs here start at 1, while the header's SubType is matched from 0 in the constructor,
        /// e.g. SubType 2 shows "Export", which is ID 3 here.
        /// </summary>
        List<IDName> lstSubType = new List<IDName>()
        {new IDName(){ ID = 1, Name = "Supply"},
            new IDName(){ ID = 2, Name = "Import"},
            new IDName(){ ID = 3, Name = "Export"},
            new IDName(){ ID = 4, Name = "Job Work"},
            new IDName(){ ID = 5, Name = "For Own Use"},
            new IDName(){ ID = 6, Name = "Job work Returns"},
            new IDName(){ ID = 7, Name = "Sales Return"},
            new IDName(){ ID = 8, Name = "Others"},
            new IDName(){ ID = 9, Name = "SKD/CKD/Lots"},
            new IDName(){ ID = 10, Name = "Line Sales"},
            new IDName(){ ID = 11, Name = "Recipient  Not Known"},
            new IDName(){ ID = 12, Name = "Exhibition or Fairs"}
    };
        List<IDName> lstTransMode = new List<IDName>()
        {
            new IDName(){ ID = 1, Name = "Road"},
            new IDName(){ ID = 2, Name = "\tRail"},
            new IDName(){ ID = 3, Name = "\tAir"},
            new IDName(){ ID = 4, Name = "\tShip"},
            new IDName(){ ID = 5, Name = "\tinTransit"}
    };
        /// <summary>
        /// True only when the caller asks for e-invoice values and also passes a non-empty list,
        /// which is then kept in the field below.
        /// </summary>
        Boolean bEWBValuesFromEINVPopup = false;
        List<EInvoiceEWayBillData> _EInvoiceEWayBillDataPopup = new List<EInvoiceEWayBillData>();
        int iPrintBreakCount = 0;
        public wndEWayBillPopup(GSTPreferences _Pref, GSTEWayBill objEWayBill, EWayBillHeader objEWayBillHeader, List<EWayBillBody> lstEWayBillBody, Boolean bEWayBillSendSMS, Boolean bPopupValidateHSN = true, Boolean bApproved = true, Boolean bEWBValuesFromEINV = false, List<EInvoiceEWayBillData> _EInvoiceEWayBillData = null)
        {
            try
            {
                InitializeComponent();
                this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
                objPref = _Pref;
                _EWayBillCred = objEWayBill;
                // Each PIN becomes "" when null or blank, and otherwise has every space removed,
                // e.g. "560 001" becomes "560001". The header is changed in place, so the caller
                // sees the cleaned values.
                objEWayBillHeader.PIN = string.IsNullOrWhiteSpace(Convert.ToString(objEWayBillHeader.PIN)) ? "" : Convert.ToString(objEWayBillHeader.PIN).Replace(" ", "");
                objEWayBillHeader.PrefPIN = string.IsNullOrWhiteSpace(Convert.ToString(objEWayBillHeader.PrefPIN)) ? "" : Convert.ToString(objEWayBillHeader.PrefPIN).Replace(" ", "");
                objEWayBillHeader.sShipToPin = string.IsNullOrWhiteSpace(Convert.ToString(objEWayBillHeader.sShipToPin)) ? "" : Convert.ToString(objEWayBillHeader.sShipToPin).Replace(" ", "");
                objEWayBillHeader.sDispatchFromPin = string.IsNullOrWhiteSpace(Convert.ToString(objEWayBillHeader.sDispatchFromPin)) ? "" : Convert.ToString(objEWayBillHeader.sDispatchFromPin).Replace(" ", "");
                // Export type 4 forces the business type to "EXP" before the header is stored.
                if (objEWayBillHeader.ExportType == 4)
                {
                    objEWayBillHeader.BusinessType = "EXP";
                }
                objEWBHeader = objEWayBillHeader;
                lstBdy = lstEWayBillBody;
                iShipAddIsASeperateMaster = 0;
                // All three conditions must hold. Otherwise the field keeps the 0 set just above,
                // even if a separate ship master is set up.
                if (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN)
                {
                    iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;
                }
                // Transaction types are bound and grid columns created before any value is copied
                // into the controls below.
                BindeTransTypes();
                CreateColumnsForEWayBillFGrid();
                if (objEWayBillHeader != null)
                {
                    ftxteTransType.Text = objEWayBillHeader.seTransType;
                    // The stored codes are used directly as zero-based combo indexes, so each code
                    // must match the order of its combo items.
                    fcboeTransType.SelectedIndex = objEWayBillHeader.eTransType;
                    ftxtTransMode.Text = objEWayBillHeader.sTransMode;
                    ftxtVehicleNo.Text = objEWayBillHeader.VehicleNo;
                    ftxtApproxKM.Text = Convert.ToString(objEWayBillHeader.ApproxKM);
                    ftxtEWaybillNo.Text = objEWayBillHeader.EWaybillNo;
                    ftxtTransName.Text = objEWayBillHeader.TransName;
                    ftxtTransId.Text = objEWayBillHeader.TransId;
                    ftxtTransDocNo.Text = objEWayBillHeader.TransDocNo;
                    ftxtTransDate.Text = objEWayBillHeader.TransDate;
                    // Only 0 (Inward) and 1 (Outward) set the text box; any other value leaves it
                    // as it was.
                    if (objEWayBillHeader.SupplyType == 0)
                    {
                        objEWayBillHeader.sSupplyType = "Inward";
                        ftxtSupplyType.Text = objEWayBillHeader.sSupplyType;
                    }
                    else if (objEWayBillHeader.SupplyType == 1)
                    {
                        objEWayBillHeader.sSupplyType = "Outward";
                        ftxtSupplyType.Text = objEWayBillHeader.sSupplyType;
                    }
                    fcboSupplyType.SelectedIndex = objEWayBillHeader.SupplyType;
                    fcboSubType.SelectedIndex = objEWayBillHeader.SubType;
                    // Zero-based SubType codes 0 to 11 map to labels; a code outside that range
                    // leaves the text box unchanged. Whatever label is set here is replaced by the
                    // combo box text a few lines below.
                    if (objEWayBillHeader.SubType == 0)
                    {
                        objEWayBillHeader.sSubType = "Supply";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 1)
                    {
                        objEWayBillHeader.sSubType = "Import";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 2)
                    {
                        objEWayBillHeader.sSubType = "Export";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 3)
                    {
                        objEWayBillHeader.sSubType = "Job Work";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 4)
                    {
                        objEWayBillHeader.sSubType = "For Own Use";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 5)
                    {
                        objEWayBillHeader.sSubType = "Job work Returns";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 6)
                    {
                        objEWayBillHeader.sSubType = "Sales Return";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 7)
                    {
                        objEWayBillHeader.sSubType = "Others";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 8)
                    {
                        objEWayBillHeader.sSubType = "SKD/CKD";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 9)
                    {
                        objEWayBillHeader.sSubType = "Line Sales";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 10)
                    {
                        objEWayBillHeader.sSubType = "Recipient Not Known";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    else if (objEWayBillHeader.SubType == 11)
                    {
                        objEWayBillHeader.sSubType = "Exhibition or Fairs";
                        ftxtSubType.Text = objEWayBillHeader.sSubType;
                    }
                    fcboDocType.SelectedIndex = objEWayBillHeader.DocType;
                    // Codes 0 to 5 map to document labels, e.g. 3 gives "Challan"; other codes set
                    // no text.
                    if (objEWayBillHeader.DocType == 0)
                    {
                        objEWayBillHeader.sDocType = "Tax Invoice";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    else if (objEWayBillHeader.DocType == 1)
                    {
                        objEWayBillHeader.sDocType = "Bill of Supply";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    else if (objEWayBillHeader.DocType == 2)
                    {
                        objEWayBillHeader.sDocType = "Bill of Entry";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    else if (objEWayBillHeader.DocType == 3)
                    {
                        objEWayBillHeader.sDocType = "Challan";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    else if(objEWayBillHeader.DocType == 4)
                    {
                        objEWayBillHeader.sDocType = "Credit Note";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    else if (objEWayBillHeader.DocType == 5)
                    {
                        objEWayBillHeader.sDocType = "Others";
                        ftxtDocType.Text = objEWayBillHeader.sDocType;
                    }
                    ftxtPIN.Text = objEWayBillHeader.PIN;
                    fcboTransactionType.SelectedIndex = objEWayBillHeader.TransactionType;
                    // Code 0 gives an empty label and 4 the combination label; as with the other
                    // codes, the string is replaced by the combo text further down.
                    if (objEWayBillHeader.TransactionType == 0)
                    {
                        objEWayBillHeader.sTransactionType = ""; 
                        ftxtTransactionType.Text = objEWayBillHeader.sTransactionType;
                    }
                    else if (objEWayBillHeader.TransactionType == 1)
                    {
                        objEWayBillHeader.sTransactionType = "Regular";
                        ftxtTransactionType.Text = objEWayBillHeader.sTransactionType;
                    }
                    else if (objEWayBillHeader.TransactionType == 2)
                    {
                        objEWayBillHeader.sTransactionType = "Bill To-Ship To";
                        ftxtTransactionType.Text = objEWayBillHeader.sTransactionType;
                    }
                    else if (objEWayBillHeader.TransactionType == 3)
                    {
                        objEWayBillHeader.sTransactionType = "Bill From-Ship From";
                        ftxtTransactionType.Text = objEWayBillHeader.sTransactionType;
                    }
                    else if (objEWayBillHeader.TransactionType == 4)
                    {
                        objEWayBillHeader.sTransactionType = "Combination of 2 and 3";
                        ftxtTransactionType.Text = objEWayBillHeader.sTransactionType;
                    }
                    ftxtTripsheetNo.Text = objEWayBillHeader.TripsheetNo;
                    // A bill that already has a number cannot produce JSON again. The enabled
                    // state set here is later replaced by the approval flag, then checked again
                    // for non-API message types.
                    if (!string.IsNullOrWhiteSpace(objEWayBillHeader.EWaybillNo))
                    {
                        btnJSON.IsEnabled = false;
                    }
                    else
                    {
                        btnJSON.IsEnabled = true;
                    }
                    // objEWBHeader is the header passed in, so these four labels overwrite the
                    // strings set in the branches above with whatever the combo boxes show for the
                    // chosen indexes. The transaction type check further down reads the value
                    // written here.
                    objEWBHeader.sSupplyType = fcboSupplyType.Text;
                    objEWBHeader.sSubType = fcboSubType.Text;
                    objEWBHeader.sDocType = fcboDocType.Text;
                    objEWBHeader.sTransactionType = fcboTransactionType.Text;


                    
                    // Other charges and the non-ad-valorem cess are read from the first item line
                    // only, and are left blank when the body list is empty or null. Values are
                    // formatted with the invariant culture and two decimals, e.g. 12.5 becomes "12.50".
                    if (lstBdy != null && lstBdy.Count > 0)
                    {
                        ftxtOtherCharges.Text = lstBdy[0].OtherValueCalcValue.ToString("F02", CultureInfo.InvariantCulture);
                        ftxtCessNonAdvolValue.Text = lstBdy[0].CesNonAdValCalcValue.ToString("F02", CultureInfo.InvariantCulture);
                    }

                }
                // The grid is bound only when there is at least one item line; an empty or null
                // list leaves it empty.
                if(lstEWayBillBody != null && lstEWayBillBody.Count>0)
                {
                    BindEWayBillFGrid(lstEWayBillBody);
                }
                if (bEWayBillSendSMS == true)
                {
                    btnSendSMS.Visibility = Visibility.Visible;
                }
                else
                {
                    btnSendSMS.Visibility = Visibility.Collapsed;
                }
                bValidateHSN = bPopupValidateHSN;
                // When e-invoice values are not requested, the flag keeps its default false and
                // the stored list stays empty.
                if (bEWBValuesFromEINV == true)
                {
                    if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                    {
                        bEWBValuesFromEINVPopup = true;
                        _EInvoiceEWayBillDataPopup = _EInvoiceEWayBillData;
                    }
                    else
                    {
                        bEWBValuesFromEINVPopup = false;
                    }
                }

                // This string now holds the combo box text set above. "Regular", an empty value or
                // any unknown text keeps the default of 1.
                if (objEWayBillHeader.sTransactionType == "Bill To-Ship To")
                {
                    iTransactionType = 2;
                }
                else if (objEWayBillHeader.sTransactionType == "Bill From-Ship From")
                {
                    iTransactionType = 3;
                }
                else if (objEWayBillHeader.sTransactionType == "Combination of 2 and 3")
                {
                    iTransactionType = 4;
                }

                // Both address panels start hidden here whatever the transaction type; the
                // transaction type only decides whether the address list gets an entry.
                gbShipTo.Visibility = System.Windows.Visibility.Collapsed;
                gbDispatchFrom.Visibility = System.Windows.Visibility.Collapsed;
                if (iTransactionType > 1)
                {
                    // A positive state is passed through GetPlaceOfSupplyTIN, with the error
                    // string cleared before each call. A state of 0 or below is stored as it is.
                    int iShipToState = objEWayBillHeader.iShipToState;
                    if (objEWayBillHeader.iShipToState > 0)
                    {
                        sError = string.Empty;
                        iShipToState = objBLGen.GetPlaceOfSupplyTIN(objEWayBillHeader.iShipToState, ref sError);
                    }
                    int iDispatchFromState = objEWayBillHeader.iDispatchFromState;
                    if (objEWayBillHeader.iDispatchFromState > 0)
                    {
                        sError = string.Empty;
                        iDispatchFromState = objBLGen.GetPlaceOfSupplyTIN(objEWayBillHeader.iDispatchFromState, ref sError);
                    }
                    // Exactly one entry is added, and blank cities and PINs are stored as "".
                    lstTransactionType.Add(new EWBTransactionType()
                    {
                        iShipToState = iShipToState,
                        sShipToCity = string.IsNullOrWhiteSpace(objEWayBillHeader.sShipToCity) ? "" : objEWayBillHeader.sShipToCity,
                        sShipToPin = string.IsNullOrWhiteSpace(objEWayBillHeader.sShipToPin) ? "" : objEWayBillHeader.sShipToPin,
                        iDispatchFromState = iDispatchFromState,
                        sDispatchFromCity = string.IsNullOrWhiteSpace(objEWayBillHeader.sDispatchFromCity) ? "" : objEWayBillHeader.sDispatchFromCity,
                        sDispatchFromPin = string.IsNullOrWhiteSpace(objEWayBillHeader.sDispatchFromPin) ? "" : objEWayBillHeader.sDispatchFromPin
                    });
                }
                

                // Message type 2 switches to the full layout. A bill with no number, or one with a
                // cancel date and a cancel reason (IDs 5 to 8), is treated as needing a new bill.
                if (objEWayBill.iSendMsgType == 2)
                {
                    Boolean GenarateEWB = false;
                    if (!string.IsNullOrWhiteSpace(objEWayBillHeader.EWaybillNo) && !string.IsNullOrWhiteSpace(objEWayBillHeader.EWBCancelDt))
                    {
                        if (objEWayBillHeader.EWBReason >= 5 && objEWayBillHeader.EWBReason <= 8)
                        {
                            GenarateEWB = true;
                        }
                    }

                    // In the generate case the update panel and OK button are hidden and the
                    // window is shortened to 400; otherwise it grows to 600 and shows the update
                    // panel.
                    if (string.IsNullOrWhiteSpace(objEWayBillHeader.EWaybillNo) || (GenarateEWB == true))
                    {
                        gbAPI.Visibility = System.Windows.Visibility.Collapsed;
                        btnOk.Visibility = System.Windows.Visibility.Collapsed;
                        btnGenerateEWB.Visibility = System.Windows.Visibility.Visible;
                        windowEWayBill.Height = 400;
                    }
                    else
                    {
                        windowEWayBill.Height = 600;
                        btnGenerateEWB.Visibility = System.Windows.Visibility.Collapsed;
                        btnOk.Visibility = System.Windows.Visibility.Visible;
                        gbAPI.Visibility = System.Windows.Visibility.Visible;
                        // Every reason selector and the remaining-distance field start hidden, and
                        // "update vehicle" is the default choice before the last saved action is
                        // restored.
                        lblUR.Visibility = System.Windows.Visibility.Collapsed;
                        cmbUReason.Visibility = System.Windows.Visibility.Collapsed;
                        lblCR.Visibility = System.Windows.Visibility.Collapsed;
                        cmbCReason.Visibility = System.Windows.Visibility.Collapsed;
                        lblER.Visibility = System.Windows.Visibility.Collapsed;
                        cmbEReason.Visibility = System.Windows.Visibility.Collapsed;
                        lblRDistance.Visibility = System.Windows.Visibility.Collapsed;
                        txtRDistance.Visibility = System.Windows.Visibility.Collapsed;
                        rbnUpdateVehicle.IsChecked = true;
                        if (objEWBHeader.EWBReason > 0)
                        {
                            if (objEWBHeader.EWBReason >= 1 && objEWBHeader.EWBReason <= 4)
                            {
                                rbnUpdateVehicle.IsChecked = true;
                                // The combo index comes from the second character of the matching
                                // reason name, e.g. EWBReason 2, "U2-Due to Transshipment",
                                // selects index 2.
                                cmbUReason.SelectedIndex = Convert.ToInt32(lstReason.Where(x => x.ID == objEWBHeader.EWBReason).ToList()[0].Name.Substring(1, 1));
                                txtUpdateVehicleNo.Text = objEWBHeader.VehicleNo;
                            }
                            else if (objEWBHeader.EWBReason >= 5 && objEWBHeader.EWBReason <= 8)
                            {
                                // A cancelled bill that reaches this branch has no cancel date.
                                // Its panel and OK button are disabled, so no further update is
                                // possible from here.
                                rbnCancel.IsChecked = true;
                                cmbCReason.SelectedIndex = Convert.ToInt32(lstReason.Where(x => x.ID == objEWBHeader.EWBReason).ToList()[0].Name.Substring(1, 1));
                                gbAPI.IsEnabled = false;
                                btnOk.IsEnabled = false;
                            }
                            else if (objEWBHeader.EWBReason >= 9 && objEWBHeader.EWBReason <= 13)
                            {
                                rbnExtendValidity.IsChecked = true;
                                // Two extend reasons are set by hand. ID 11 is named "E5-Accident"
                                // but selects index 3, and ID 13, "E99-Others", selects 5, where
                                // reading the second character would give 9. IDs 9, 10 and 12 use
                                // their name digit, e.g. ID 12, "E4-Transshipment", selects 4.
                                if (objEWBHeader.EWBReason == 11)
                                {
                                    cmbEReason.SelectedIndex = 3;
                                }
                                else if (objEWBHeader.EWBReason == 13)
                                {
                                    cmbEReason.SelectedIndex = 5;
                                }
                                else
                                {
                                    cmbEReason.SelectedIndex = Convert.ToInt32(lstReason.Where(x => x.ID == objEWBHeader.EWBReason).ToList()[0].Name.Substring(1, 1));
                                }
                                // The remaining distance is restored only for an extend action.
                                txtRDistance.Text = objEWBHeader.RemaingDistance.ToString();
                            }
                        }
                        // The transporter id is copied for every existing bill, whatever action
                        // was restored.
                        txtUpdateTransId.Text = objEWBHeader.TransId;
                    }
                }
                else
                {
                    // Any other message type hides the update panel and OK button and uses the
                    // short height, no matter whether a bill number exists.
                    gbAPI.Visibility = System.Windows.Visibility.Collapsed;
                    btnOk.Visibility = System.Windows.Visibility.Collapsed;
                    windowEWayBill.Height = 400;
                }

                
                // These three buttons follow the approval flag, which replaces the JSON state set
                // earlier from the bill number.
                btnJSON.IsEnabled = bApproved;
                btnPrint.IsEnabled = bApproved;
                btnSendSMS.IsEnabled = bApproved;
                if (objEWayBill.iSendMsgType != 2)
                {
                    // The comparison is only with "", so a null bill number also disables JSON
                    // here.
                    if (objEWayBillHeader.EWaybillNo != "")
                    {
                        btnJSON.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Setup errors are logged with a timestamp and the class name, then shown to the
                // user. The window is still created, with any controls reached before the failure
                // already filled.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] wndEWayBillPopup : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
    }
}

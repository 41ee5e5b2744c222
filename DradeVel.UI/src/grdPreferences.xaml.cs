/*
 * Builds a preferences grid whose constructor prepares the company's settings screen while a wait
 * cursor is shown. It first creates state and country tags through the business layer. It then
 * calls a company-list web endpoint, whose address comes from a server-settings file, and
 * configures the views and filters of the option controls. Finally it sets defaults and binds the
 * preference data and grids. Business-layer errors come back in the shared sError string and are
 * logged, web failures are shown in message boxes, and any other exception stops the remaining
 * setup and is logged and shown.
 */
using FControls;
using Newtonsoft.Json;
using GST = DradeVel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Field initializers run before the constructor body, so CompId and SessionId must already
        /// be in Application.Current.Properties. A missing CompId converts to 0 and a missing
        /// SessionId to an empty string rather than throwing.
        /// </summary>
        int iCompId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
        string sSessionId = Convert.ToString(System.Windows.Application.Current.Properties["SessionId"]);
        /// <summary>
        /// Shared error buffer passed by ref to business-layer calls. A non-empty value after a
        /// call is how a failure is detected, so it must be cleared before each call that is
        /// checked.
        /// </summary>
        string sError = string.Empty;
        string sCompanyName = string.Empty;
        private int iPublicCDID = -1;
        private int iPubProvAssId = -1;
        /// <summary>
        /// Business-layer helpers are created per grid instance and used by the constructor for tag
        /// creation, time conversion and server lookups.
        /// </summary>
        DradeVel.BL.BussinessEntities objBE = new DradeVel.BL.BussinessEntities();
        DradeVel.BL.BL_DateTime objBLDateTime = new DradeVel.BL.BL_DateTime();
        /// <summary>
        /// Preferences helper that performs the state, country and import/export tag creation calls
        /// in the constructor.
        /// </summary>
        DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
        DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();

        bool bRCMDailyCalculateEnable = true;
        bool bRCMMonthlyCalculateEnable = true;

        //Unreg EInvoice Check In the Vouchers
        bool bEInvoiceVouchers = false;
        string sMulTag = "";

        //Validate E-WayBill Masters

        string sVEINVMsg = string.Empty;
        string sVEWBMsg = string.Empty;
        string sVReturnsMsg = string.Empty;

        string sMultiEntityTagName = string.Empty;

        //Storing E-WayBill Masters List
        List<DradeVel.DataStructs.IDNameTag> lstEWBMastersData = new List<DradeVel.DataStructs.IDNameTag>();

        //Storing E-Invoice Masters List
        List<DradeVel.DataStructs.IDNameTag> lstEInvMastersData = new List<DradeVel.DataStructs.IDNameTag>();

        //Storing GSTR Online Masters List
        List<TelbeDex.ReturnsCredentials> lstGSTROnlineMastersData = new List<TelbeDex.ReturnsCredentials>();

        //For changing existing credentials mapping while changing in credentials
        List<DradeVel.DataStructs.GSTEWayBill> lstEWBOnlineExistsData = new List<DradeVel.DataStructs.GSTEWayBill>();
        List<DradeVel.DataStructs.GSTEInvoice> lstEInvOnlineExistsData = new List<DradeVel.DataStructs.GSTEInvoice>();
        List<TelbeDex.ReturnsCredentials> lstReturnsOnlineExistsData = new List<TelbeDex.ReturnsCredentials>();

        //System Preferences - EInvoice
        DradeVel.DataStructs.GSTEInvoice objEInvoice = new DradeVel.DataStructs.GSTEInvoice();
        DradeVel.DataStructs.GSTEInvoice objEInvoiceCheck = new DradeVel.DataStructs.GSTEInvoice();
        int iEInvoiceShippingDetails = -1;
        int iEInvoiceShipAddIsASeperateMaster = -1;

        //GST Preferences
        DradeVel.DataStructs.GSTPreferences objGSTPref = new DradeVel.DataStructs.GSTPreferences();

        /// <summary>
        /// The constructor body is guarded as a whole, so a failure in any step after
        /// InitializeComponent leaves the grid constructed but only partly set up. sVersion is
        /// shown in the version label.
        /// </summary>
        public grdPreferences(int[] arrActionId, string sVersion)
        {
            try
            {
                // Must run before any named control such as lblVersion or the option controls is
                // touched, because those fields are assigned here.
                InitializeComponent();
                lblVersion.Content = "GST V" + sVersion;

                // The wait cursor stays for the whole setup block and is restored when the block's
                // disposable is released, including when an exception leaves the block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    //State Tag Creation
                    objBLPref.StateTagCreation(iCompId, Convert.ToInt32(Application.Current.Properties["LogId"]), ref sError);
                    // StateTagCreation reports failure through sError instead of throwing, so the
                    // failure is only logged and construction continues.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] grdPreferences : StateTagCreation -  " + sError);
                        }
                    }

                    //Country Tag Creation
                    objBLPref.CreateUpdateCountryMasters(iCompId, Convert.ToInt32(Application.Current.Properties["LogId"]), sSessionId);

                    // This inner guard keeps a failed API probe, including a JSON parse error,
                    // from aborting the option-control setup and data binding that follow.
                    try
                    {
                        string stringurl = string.Empty;
                        using (WebClient wb = new WebClient())
                        {
                            try
                            {
                                string serverName = string.Empty;
                                // The settings file is looked up under the application's base
                                // directory. If the file is absent, a log entry is written and
                                // stringurl stays empty, so no web request is made.
                                string sHostedServerDestinationFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + "ERPXML\\ServerSettings.xml";

                                if (File.Exists(sHostedServerDestinationFile))
                                {
                                    serverName = objBLGen.GetServerNameFromServerSettings(sHostedServerDestinationFile);

                                    if (!string.IsNullOrEmpty(serverName))
                                        stringurl = "http://" + serverName + "/Focus8API/List/Company";
                                }
                                else
                                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] grdPreferences : " + AppDomain.CurrentDomain.BaseDirectory.ToString() + " -> ERPXML -> ServerSettings.xml file not found.");

                                if (!string.IsNullOrWhiteSpace(stringurl))
                                {
                                    var json = String.Empty;

                                    // These ServicePointManager settings are process-wide, so they
                                    // apply to every later connection made through it in this
                                    // process, not only to this request.
                                    ServicePointManager.Expect100Continue = true;
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                                    //API GET Call to get the count of companies
                                    json = wb.DownloadString(stringurl);

                                    // Parsing the JSON response for company count
                                    DradeVel.BL.BLPreferences.HashData Data = JsonConvert.DeserializeObject<DradeVel.BL.BLPreferences.HashData>(json);

                                    // Process Imp/Exp Point tag creation only for DradeVel Local Server
                                    if ((Data != null))
                                    {
                                        // A result of 1 is taken as the API reaching its database,
                                        // which allows import/export tag creation. Any other value
                                        // shows the configuration error instead. A null
                                        // deserialization result does nothing.
                                        if (Data.result == 1)
                                        {
                                            // Import/Export Tag Creation
                                            sError = string.Empty;
                                            // sError is cleared just above because
                                            // StateTagCreation may have left a message. Without
                                            // the reset, that earlier message would be treated as
                                            // a failure of this call.
                                            objBLPref.ExpImpPointTagCreation(iCompId, Convert.ToString(Application.Current.Properties["SessionId"]), null, ref sError);
                                            if (!string.IsNullOrEmpty(sError))
                                            {
                                                // The 404 case is recognised by exact comparison
                                                // with the exception message text. Any other
                                                // message, or different wording, falls through to
                                                // logging only.
                                                if (sError == "The remote server returned an error: (404) Not Found.")
                                                    FControls.FMessageBox.Show("Focus8API.msi service is unavailable in your server.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                else
                                                {
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() +
                                                        " [grdPreferences] grdPreferences : ExpImpPointTagCreation -  " + sError);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            FControls.FMessageBox.Show("Check DBConfig file of Focus8API as it is not connecting.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                            }
                            catch (WebException w)
                            {
                                // Raised by DownloadString or by the tag creation call. w.Response
                                // is null when no HTTP response was received, which sends the
                                // error to the generic message branch.
                                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] 8API WebException :" + w.Message + "   " + w.InnerException);

                                HttpWebResponse response = w.Response as HttpWebResponse;
                                // A 404 and a 500 each get a specific message. Every other status,
                                // or no response at all, gets the generic connection message built
                                // from the exception text.
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                    FControls.FMessageBox.Show("Focus8API folder is not available in inetpub as mentioned in NorvaRa web.config.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                else if (response != null && response.StatusCode == HttpStatusCode.InternalServerError)
                                    FControls.FMessageBox.Show("Unable to Connect to the Focus8API,please check this URL " + stringurl, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                else
                                {
                                    // Overwrites sError, so after this point it holds the
                                    // connection message rather than any earlier business-layer
                                    // error.
                                    sError = "Focus8API Connection issue - " + w.Message.ToString();
                                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions other than WebException, for example a JSON parse failure
                        // from DeserializeObject, are only logged, with no message box.
                        global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] 8API List-Company :" + ex.Message.ToString());
                    }

                    //Option Control For Product
                    foptProduct.TableView = string.Format("vmCore_Product");
                    // Products, states and cities are filtered the same way: rows with iStatus 1
                    // or 5 are excluded and only iTreeId 0 rows are kept. States and cities also
                    // require bGroup=0.
                    foptProduct.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");

                    //Multi Entity Option Control
                    foptMultiEntity.TableView = string.Format("vGST_FAInvTags_{0}", GST.BL.GetiYearID.iYearID);
                    // The view name carries the current year id, so year id 3 gives
                    // vGST_FAInvTags_3. The filter restricts rows to iFieldId 0.
                    foptMultiEntity.Filter = string.Format("iFieldId IN (0)");

                    //Shipping Details - Separate Master Option Control
                    foptShipAddrSeparateMaster.TableView = string.Format("vGST_MasterTags_{0}", GST.BL.GetiYearID.iYearID);
                    // Shipping-address and import/export point masters exclude master types 1 and
                    // 2. The e-commerce and e-invoice dispatch masters exclude only type 2, so
                    // type 1 stays selectable there.
                    foptShipAddrSeparateMaster.Filter = string.Format("iMasterTypeId NOT IN (1,2)");

                    //EComm - Separate Master Option Control
                    foptECommSeparateMaster.TableView = string.Format("vGST_MasterTags_{0}", GST.BL.GetiYearID.iYearID);
                    foptECommSeparateMaster.Filter = string.Format("iMasterTypeId NOT IN (2)");

                    //State Option Control in Company Details
                    foptState.TableView = string.Format("vmCore_State");
                    foptState.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0");

                    //City Option Control in Cmpany Details
                    foptCity.TableView = string.Format("vmCore_City");
                    foptCity.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0");

                    //Import/Export Point/PIN - Separate Master Option Control - e-waybill Preferences
                    foptExpImpPointPIN.TableView = string.Format("vGST_MasterTags_{0}", GST.BL.GetiYearID.iYearID);
                    foptExpImpPointPIN.Filter = string.Format("iMasterTypeId NOT IN (1,2)");

                    //Import/Export Point/PIN - Separate Master Option Control - e-invoice Preferences
                    foptEInvDisSeparateMaster.TableView = string.Format("vGST_MasterTags_{0}", GST.BL.GetiYearID.iYearID);
                    foptEInvDisSeparateMaster.Filter = string.Format("iMasterTypeId NOT IN (2)");

                    //Getting Company name from Start-up
                    sCompanyName = Convert.ToString(Application.Current.Properties["CompName"]);
                    // When the startup company name is empty, both name boxes keep their current
                    // text.
                    if (!string.IsNullOrEmpty(sCompanyName))
                    {
                        (ftxtCompName as System.Windows.Controls.TextBox).Text = sCompanyName;
                        (ftxtLegalName as System.Windows.Controls.TextBox).Text = sCompanyName;
                    }

                    // The Returns tab is shown only when the GSTN returns API constant is enabled,
                    // otherwise it takes no layout space.
                    if (global::Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable == true)
                        tabReturns.Visibility = Visibility.Visible;
                    else
                        tabReturns.Visibility = Visibility.Collapsed;

                    //Default Settings for Auto Update in RCM Monthly Calculation
                    chkAutoUpdate.IsChecked = true;
                    // The update time default is 00:00:00, converted to the integer form the time
                    // picker uses via TimeToInt.
                    ftpkrUpdateTime.Time = objBLDateTime.TimeToInt("00:00:00");

                    //Provisional Assessment Disable
                    EnableDisableProvAssessmentTabItems(false, false, true);

                    //Extend Provisional Assessment Disable
                    chkExtendProvAssessment.IsEnabled = false;
                    // The extend check box is disabled here, together with its tab items,
                    // alongside the provisional assessment items disabled above.
                    EnableDisableExtendProvAssessmentTabItems(false, false);

                    //To Bind RCM Months
                    BindRCMMonths();

                    //RCM Daily Calculation Default
                    fdtpRCMDailyAppDate.Date = 132317697;
                    // The daily and monthly RCM sections start hidden, after the month list has
                    // been bound and a fixed default date has been assigned to the daily picker.
                    RCMDailyVisiblility(false);

                    //RCM Monthly Calculation 
                    RCMMonthlyVisiblility(false);

                    //To Bind CN/DN Months For DeLink
                    BindCNDNMonths();

                    //Bind Preferences Data for GST
                    BindPreferencesData();

                    //Bind Voucher Mapping Grid
                    BindVoucherMappingFGrid();

                    //Bind Provisional Assessment Data to Grid
                    BindProvAsstDataToFGrid();

                    // The main tab is selected and focus moves to the company name only after all
                    // binding has finished.
                    tabMain.IsSelected = true;
                    (ftxtCompName as FTextBox).Focus();

                    //Disabling fOptMultient while null
                    if (objBLGen.GETFocus_CDID(false) == "")
                    {
                        (foptMultiEntity as FOptionControl).IsEnabled = false;
                        // When GETFocus_CDID(false) returns an empty string, the multi-entity
                        // selector is disabled and its panel collapsed.
                        stpMult.Visibility = Visibility.Collapsed;
                    }

                    //Binding Vouchers and its credentials
                    if (chkMultiEntity.IsChecked.Value)
                    {
                        // The check box is read only after BindPreferencesData has run. The e-way
                        // bill and e-invoice credential grids are bound only when multi-entity is
                        // checked at that point.
                        BindDGVEWBCredentials(null);
                        BindDGVEInvCredentials();
                    }

                    // The e-invoice mapping grid is bound whether or not multi-entity is checked.
                    BindDGVEInvMapping();
                }
            }
            catch (Exception ex)
            {
                // Reached by any exception outside the inner API guard. Setup steps after the
                // failing one are skipped, and the message is both logged and shown.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] grdPreferences : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

/*
 * Drives the day-in (opening) window for a POS counter. The constructor loads outlet and
 * miscellaneous preferences from the POS service. Window_Loaded fills the counter and cashier
 * fields, asks the core-transaction service for the day's details and derives the opening balance;
 * when multiple currencies are allowed, it builds one grid row per currency and loads exchange
 * rates for the base currency. btnDeno_Click opens a denomination dialog for the selected row and
 * stores its converted total. btnSave_Click checks the totals with TrialBal and sends a
 * DayInStruct to DayInSave, and CloseTab then removes the hosting tab or window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.CoreTransaction.UI.PosService;
using Focus.Conn;
using FControls;
using FocusWpfControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndDayIn.xaml
    /// </summary>
    public partial class wndDayIn
    {

        #region "WINDOW LOADED"
        /// <summary>
        /// Set true only after DayInSave returns a nonzero result; the start value, the failure
        /// paths and a failed TrialBal all leave it false.
        /// </summary>
        public bool Saved { get; set; }
        /// <summary>
        /// Lets Window_Loaded do its work once; WPF can raise Loaded again when the element is
        /// re-attached to the visual tree.
        /// </summary>
        private bool bIsFirst = true;
        private long m_iTransId; //transaction id within one opening-EOD
        private string m_strCurrencyIds = string.Empty;
        /// <summary>
        /// Server-supplied id from DayInGetDetails that is echoed back unchanged in the DayInStruct
        /// sent on save.
        /// </summary>
        private int m_iFirstCashInId = 0;
        /// <summary>
        /// Bound as DataContext of grpDenomination, so its flags and HeaderText drive what the
        /// denomination area shows.
        /// </summary>
        private DayInPreferences objPref = new DayInPreferences();
        private PreferencesOutletTabMain objOutletMain;
        /// <summary>
        /// Cash-in-drawer amount from DayInGetDetails, passed as its own argument to DayInSave next
        /// to the built DayInStruct.
        /// </summary>
        private decimal m_dTemOpenBal = 0;
        private int m_ObsCollectionindex = 0;
        private decimal m_DenominationValue = 0;
        /// <summary>
        /// Rates for the base currency, filled only when multi-currency is on and the rate call
        /// returns no message; otherwise it stays null, and btnDeno_Click then falls back to a rate
        /// of 1.
        /// </summary>
        private ExchangeRateBody[] m_arrExchangeRateBody;
        /// <summary>
        /// Id of the currency flagged IsBaseCurrency, or 0 when none or more than one is flagged.
        /// </summary>
        private int m_iBaseCurrency = 0;
        private PreferencesMiscOthrsTab m_objPreferencesMiscOthrsTab;
        private bool EnableMultiCurrency;
        private bool EnableDenomination;


        /// <summary>
        /// Both preference loads are synchronous service calls made before the window is shown, so
        /// their results exist by the time Window_Loaded reads them. GetOutletsTabPreferences
        /// returns null if its call throws.
        /// </summary>
        public wndDayIn()
        {
            InitializeComponent();
            Saved = false;
            objOutletMain = new PreferencesOutletTabMain();
            objOutletMain = GetOutletsTabPreferences(GlobalPref.OutletID);
            m_objPreferencesMiscOthrsTab = GetPreferencesMiscOthrsTab();
        }

        /// <summary>
        /// The whole body runs once, guarded by bIsFirst, and every exception in it ends in one
        /// error message box.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                if (bIsFirst)
                {
                    #region Display all Settings In Grid
                    // Copies the two preference switches into fields so that TrialBal and the save
                    // path can read them without asking the service again.
                    EnableMultiCurrency = objOutletMain.OutletGeneralTab.AllowMultipleCurrencies;
                    EnableDenomination = m_objPreferencesMiscOthrsTab.MaintnCashDen;

                    objPref.EnableDenomination = EnableDenomination;
                    objPref.EnableMultiCurrency = EnableMultiCurrency;

                    objPref.HeaderText = GlobalPref.GetResourceValueResx("grdAmount_DayIn").ToString();
                    grpDenomination.DataContext = objPref;
                    #endregion

                    #region AutoFillDetails

                    // A counter id of 0 is shown as an empty box. It is replaced by the counter
                    // name once the day details load.
                    txtCountNo.Text = (GlobalPref.CounterID == 0) ? string.Empty : GlobalPref.CounterID.ToString();
                    txtCashier.Text = (GlobalPref.UserName != string.Empty) ? GlobalPref.UserName : string.Empty;
                    txtCashier.Tag = (GlobalPref.UserId != 0) ? GlobalPref.UserId : 0;

                    // Arguments are the method id, a flag that is true unless EODAppliesTo equals
                    // 1, then user, counter, outlet and location ids.
                    Output oRetData = Connection.CallServeRequest(
                        ServiceType.CoreTransaction, new object[]{
                        CoreTransactionsMethods.DayInGetDetails, (objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true), 
                        GlobalPref.UserId, GlobalPref.CounterID,Convert.ToInt32(GlobalPref.OutletID),Convert.ToInt32(GlobalPref.LocationId)});


                    // Cleared only after the service call returns, so a call that throws leaves it
                    // true and a later Loaded event tries again.
                    bIsFirst = false; //to block re-entering once clicked shortcut key//
                    // A non-empty Message means the server refused or failed; the confirm checkbox
                    // is then disabled and nothing else is filled.
                    if (oRetData.Message != string.Empty)
                    {
                        FMessageBox.Show(oRetData.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                        chkCnfCashBalnce.IsEnabled = false;
                    }
                    else
                    {
                        #region TABLE READ

                        if (oRetData.ReturnData != null)
                        {
                            var objDayIn = (DayInStruct)oRetData.ReturnData;
                            if (objDayIn != null)
                            {
                                //RETURNING AUTO GENERATED DETAILS .. 

                                txtCountNo.Text = objDayIn.CounterName;
                                int iVoucherRefNo = Convert.ToInt32(objDayIn.VoucherRefNo);
                                txtVourcherNo.Text = iVoucherRefNo.ToString();

                                // Opening balance = CashIn + CashInDrawer − (CashOut +
                                // CashCollection), formatted with the default currency's decimals.
                                // For example, 500 + 200 − (100 + 50) = 550, shown as "550.00"
                                // with 2 decimals.
                                txtOpeningBalnce.Text = Convert.ToDecimal(objDayIn.CashIn + objDayIn.CashInDrawer - (objDayIn.CashOut + objDayIn.CashCollection)).ToString("f" + GlobalPref.DefCurrency.NoofDecimals);
                                m_iTransId = Convert.ToInt64(objDayIn.TransactionId);
                                m_iFirstCashInId = Convert.ToInt32(objDayIn.FirstCashInId);

                                m_dTemOpenBal = objDayIn.CashInDrawer;// To update the Cash Collection Amount in TransactionDetails

                                //Showing error if eod is not done for previous day 
                                if (objDayIn.DayOut == 0)
                                {
                                    // When DayOut is 0, the previous day's end of day is still
                                    // open. The stored opening balance replaces the computed one,
                                    // and the voucher number is stepped back by one (12 becomes
                                    // 11). Saving is then disabled and the tab closes.
                                    txtOpeningBalnce.Text = objDayIn.OpeningBalance.ToString();
                                    txtVourcherNo.Text = (iVoucherRefNo - 1).ToString();
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEODisnotdone").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    btnSave.IsEnabled = false;
                                    chkCnfCashBalnce.IsEnabled = false;
                                    CloseTab();
                                }

                                #region ForMultipleCurrencies

                                // Builds one grid row per currency with a 1-based sequence in
                                // Count. Totals start empty and are filled later through the
                                // denomination dialog.
                                if (EnableMultiCurrency)
                                {
                                    var lstDen = new List<DenominationStruct>();
                                    int i = 1;

                                    foreach (var objStr in objDayIn.CurrencyDetails)
                                    {
                                        lstDen.Add(new DenominationStruct()
                                        {
                                            CurrencyId = objStr.CurrencyId,
                                            Currencyname = objStr.Currencyname,
                                            Count = i
                                        });
                                        i++;
                                    }

                                    //attach list of the curreny deatils to the grid//
                                    grdDenominationDetails.ItemsSource = lstDen;

                                    string strBaseCurrencyName = string.Empty;
                                    try
                                    {
                                        // SingleOrDefault returns null when no currency is flagged
                                        // as base, and throws when more than one is. Either way
                                        // the catch leaves the base id at 0 and the name empty.
                                        m_iBaseCurrency = objDayIn.CurrencyDetails.Where(p => p.IsBaseCurrency == true).SingleOrDefault().CurrencyId;
                                        strBaseCurrencyName = objDayIn.CurrencyDetails.Where(p => p.IsBaseCurrency == true).SingleOrDefault().Currencyname;
                                    }
                                    catch {
                                        m_iBaseCurrency = 0;
                                    }

                                    
                                    // With a base currency name, the header reads as the amount
                                    // resource text followed by the name in parentheses. Without
                                    // one, it stays the plain resource text set earlier.
                                    objPref.HeaderText = (strBaseCurrencyName == string.Empty) ? GlobalPref.GetResourceValueResx("grdAmount_DayIn").ToString() : string.Format("{0} ( " + strBaseCurrencyName + " )", GlobalPref.GetResourceValueResx("grdAmount_DayIn").ToString());


                                    // Rates are fetched for the current moment in the configured
                                    // calendar, relative to the base currency id. This id may be
                                    // 0.
                                    var lDate = new FDateTime().NowLong(GlobalPref.CalenderType);
                                    Output oRetDataER = Connection.CallServeRequest(
                                                    ServiceType.CoreMaster, new object[]{
                                                    CoreMastersMethods.ExchangeRateGet, m_iBaseCurrency, lDate });
                                    if (oRetDataER.Message != string.Empty)
                                    {
                                        FMessageBox.Show(oRetDataER.Message);
                                    }
                                    else
                                    {
                                        m_arrExchangeRateBody = (ExchangeRateBody[])oRetDataER.ReturnData;
                                    }
                                }


                                #endregion
                                

                            }
                        }
                        #endregion
                    }
                    #endregion
                }
            }catch(Exception ex)
            {
                // Any failure during loading, including a null preferences object or a failed cast
                // of the returned data, ends up here as a single message.
                FMessageBox.Show(ex.Message,  GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        } 
        #endregion

        #region "EVENTS"
        /// <summary>
        /// Saving needs a non-empty voucher number and a passing TrialBal. If either check fails,
        /// no request is sent.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtVourcherNo.Text.Trim() != string.Empty && TrialBal())
                {
                    // Stays null when the grid was never filled, which is the single-currency
                    // case. A single default DenominationStruct is then sent instead.
                    DenominationStruct[] arrDenominations = null;
                    if (grdDenominationDetails.ItemsSource != null)
                    {
                        // OfType keeps only DenominationStruct rows, dropping anything else the
                        // grid's source might hold.
                        arrDenominations = grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray();
                    }

                    // An empty opening balance box is sent as 0, while text that is not a number
                    // throws and is reported by the outer catch.
                    DayInStruct objDayIn = new DayInStruct()
                    {
                        StartDate = dtpDate.Date,
                        CountNo = GlobalPref.CounterID,

                        OpeningBalance =
                            Convert.ToDecimal((txtOpeningBalnce.Text.Trim() != string.Empty)
                                                  ? Convert.ToDecimal(txtOpeningBalnce.Text.Trim())
                                                  : 0),
                        UserId = Convert.ToInt32(txtCashier.Tag),
                        TransactionId = m_iTransId,
                        StartTime = tpTime.Time,
                        VoucherRefNo = txtVourcherNo.Text.Trim().ToString(),
                        FirstCashInId = m_iFirstCashInId,
                        CurrencyDetails = (arrDenominations != null)
                                              ? arrDenominations
                                              : new DenominationStruct[] { new DenominationStruct() },
                        LocationId = GlobalPref.LocationId
                    };

                    // A negative opening balance is rejected locally before any service call.
                    if (objDayIn.OpeningBalance < 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msg_DayinOpeningBal").ToString(), GlobalPref.GetResourceValueResx("wndDayIn").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // Same EOD flag and ids as the load call, plus the cash-in-drawer amount kept
                    // from loading.
                    Output oRetData = Connection.CallServeRequest(ServiceType.CoreTransaction,
                                                                  new object[]
                    {
                        CoreTransactionsMethods.DayInSave, objDayIn, (objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true),Convert.ToInt32(GlobalPref.UserId),Convert.ToInt32(GlobalPref.CounterID),m_dTemOpenBal, GlobalPref.LocationId
                    });

                    if (oRetData.Message != string.Empty)
                    {
                        Saved = false;
                        FMessageBox.Show(oRetData.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);

                    }
                    else
                    {
                        // Only a nonzero return counts as saved. A zero return with no message
                        // shows nothing and leaves the window open.
                        if (Convert.ToInt32(oRetData.ReturnData) != 0)
                        {
                            Saved = true;
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSavedSuccessfully").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // Disables the controls before closing, so a second click cannot save
                            // the day twice if the window stays open.
                            btnSave.IsEnabled = false;
                            chkCnfCashBalnce.IsEnabled = false;
                            CloseTab();
                        }
                    }
                }
                else
                {
                    // Reached when the voucher number is empty or TrialBal failed. TrialBal has
                    // already shown its own message.
                    Saved = false;
                }


            }
            catch (Exception ex)
            {
                Saved = false;
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion

        #region "FUNCTIONS"

        /// <summary>
        /// Depth-first search of the visual tree. It returns the first T whose Name equals
        /// childName, or simply the first T when childName is null or empty. It only descends into
        /// children that are not T, so a T with the wrong name hides its own descendants. It
        /// returns null when parent is null or nothing matches.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
         where T : DependencyObject
        {
            // Confirm parent and childName are valid.
            if (parent == null) return null;
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child 
                var childType = child as T;
                // Children of another type are searched recursively, and the loop stops as soon as
                // one branch yields a match.
                if (childType == null)
                {
                    // recursively drill down the tree 
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search 
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name 
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }//searches control tree
        /// <summary>
        /// Returns the outlet preferences when the service acknowledges success, or an empty
        /// PreferencesOutletTabMain when it does not. If the call throws, it shows the error and
        /// returns null. The proxy is closed only on the non-exception path.
        /// </summary>
        public PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID)
        {
            PreferencesPostingTab m_objPrefPostingTab = new PreferencesPostingTab();
            Preferences objPrf = new Preferences();
            var ep = new EndpointAddress(GlobalPref.PosEndPoint);
            ResponsePreferences response = new ResponsePreferences();
            RequestPreferences request = new RequestPreferences();
            PreferencesOutletTabMain m_objPrefOutletTab = new PreferencesOutletTabMain();
            var Proxy = new PosServicesClient("wsHttpPos", ep);
            Proxy.Open();
            try
            {
                objPrf.OutletId = OutletID;
                // The request is sent with an empty access token, scoped by the company id.
                request.AccessToken = "";
                request.CompanyID = GlobalPref.CompId;
                request.Preference = objPrf;
                response = Proxy.GetOutletTabPrefsByOutletID(request);
                if (response.Acknowledge == AcknowledgeType.Success)
                {
                    m_objPrefOutletTab = response.Preference.PrefOutletTab;
                }
                Proxy.Close();
                return m_objPrefOutletTab;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }

        ///<summary>
        ///GetPreferencesMiscOthrsTab()
        ///This method is use to get the Misc Perefernce of the company.
        ///</summary>
        public PreferencesMiscOthrsTab GetPreferencesMiscOthrsTab()
        {
            var ep = new EndpointAddress(GlobalPref.PosEndPoint);
            var Proxy = new PosServicesClient("wsHttpPos", ep);
            PreferencesMiscOthrsTab m_objPrefMiscOthrsTab = new PreferencesMiscOthrsTab();
            ResponsePreferences response = new ResponsePreferences();
            RequestPreferences request = new RequestPreferences();

            try
            {

                request.AccessToken = "";
                request.CompanyID = GlobalPref.CompId;
                response = Proxy.GetMiscOthrsTabPrefs(request);
                if (response.Acknowledge == AcknowledgeType.Success)
                {
                    m_objPrefMiscOthrsTab = response.Preference.PrefMiscOthersTab;
                }
                return m_objPrefMiscOthrsTab;
            }
            catch
            {
                return null;
            }
            finally
            {
                // A faulted WCF channel cannot be closed cleanly, so it is aborted; any other
                // state is closed normally.
                if (Proxy.State == CommunicationState.Faulted)
                    Proxy.Abort();
                else
                    Proxy.Close();
                // These assignments clear only the local variables; the value already chosen for
                // return is unaffected.
                m_objPrefMiscOthrsTab = null;
                response = null;
                request = null;
            }
        }
        /// <summary>
        /// Passes at once unless multi-currency is on. Otherwise the grid row totals must add up
        /// exactly to the opening balance: rows of 300 and 250 give 550, which matches "550.00". A
        /// mismatch, or text that fails to parse, shows a message and returns false.
        /// </summary>
        private Boolean TrialBal()
        {
            try
            {
                if (EnableMultiCurrency)
                {
                    var arrDenominations = grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray();
                    decimal _obTotal = arrDenominations.Sum(p => p.Total);

                    if (Convert.ToDecimal(txtOpeningBalnce.Text.Trim()) != _obTotal)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msg_OpeningBalNotMatched").ToString());
                        return false;
                    }
                    else
                        return true;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
        /// <summary>
        /// Asks the POS service for the outlet's decimal count and returns it on success. It
        /// returns 0 when the reply is not a success or the call throws.
        /// </summary>
        private int NumberOfDecimals(int _OutletId)
        {
            //// Calculate NumberOfDecimals
            int _NoOfDecimal = 0;
            try
            {
                var ep = new EndpointAddress(GlobalPref.PosEndPoint);
                PosServicesClient Proxy = new PosServicesClient("wsHttpPos", ep);
                RequestCommonPos request = new RequestCommonPos();
                ResponseCommonPos response = new ResponseCommonPos();
                Proxy.Open();
                request.CompanyID = GlobalPref.CompId;
                request.AccessToken = string.Empty;
                request.CommonPosData = new CommonPos() { OutletId = _OutletId };
                response = Proxy.GetNumberOfDecimals(request);

                if (response.Acknowledge == AcknowledgeType.Success)
                {
                    return response.CommonPosData.NoOfDecimals;
                }
                return _NoOfDecimal;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " - Method: NumberOfDecimals");
                return _NoOfDecimal;
            }
        }

        #endregion

        #region "COMPONENTSTUFF"
        /// <summary>
        /// Closes tabitem automatically when save is successfull 
        /// </summary>
        private void CloseTab()
        {
            if (this.Parent.GetType() == typeof(FMDITabItem))
            {
                TabItem KtemItem = (TabItem)this.Parent;
                var tab = ((TabItem)this.Parent).Parent as TabControl;
                tab.Items.Remove(KtemItem);
                KtemItem = null;
                tab = null;
            }
            else if (this.Parent.GetType() == typeof(FocusWindow))
            {
                ((FocusWindow)this.Parent as Window).Close();
            }
        } 
        #endregion

        #region trnxdenominations window

        /// <summary>
        /// For a wndDenominations sender, copies the dialog's total and chosen denominations into
        /// the selected grid row. The denomination group is made visible in any case.
        /// </summary>
        private void obj_EnbleCurrencyDetails(object sender, EventArgs e)
        {

            try
            {
                grpDenomination.Visibility = Visibility.Visible;

                var objSelectedItem = grdDenominationDetails.SelectedItem as DenominationStruct;
                if (objSelectedItem != null)
                {

                    var objSender = sender as wndDenominations;

                    if (objSender != null)
                    {
                        objSelectedItem.Total = objSender.m_TotalAmount;
                        objSelectedItem.SelectedDenominations = objSender.m_SelectedDenominations;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);

            }

        }

        /// <summary>
        /// Opens a modal denomination dialog for the selected currency row. After the dialog
        /// closes, the chosen denominations and the converted total are written back to the row.
        /// </summary>
        private void btnDeno_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal m_Rate = 1;
                
                var objSelectedItem = grdDenominationDetails.SelectedItem as DenominationStruct;
                try
                {
                    // Uses the rate of the selected currency. A null rate array, a missing
                    // currency or duplicate entries all land in the catch and leave the rate at 1.
                    m_Rate = m_arrExchangeRateBody.Where(p => p.CurrencyId == objSelectedItem.CurrencyId).SingleOrDefault().Rate;
                }
                catch
                {
                    m_Rate = 1;
                }


                var objDenominations = new wndDenominations(Convert.ToInt32(objSelectedItem.CurrencyId), objSelectedItem.SelectedDenominations, m_Rate);
                FocusWindow nWindow = new FocusWindow
                {
                    Title = string.Format("{0} :  ", GlobalPref.GetResourceValueResx("wndDenominations").ToString()) + objSelectedItem.Currencyname,
                    Height = 300,
                    Width = 500,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Content = objDenominations

                };

                nWindow.ShowDialog();

                objSelectedItem.SelectedDenominations = objDenominations.m_SelectedDenominations;
                // When the dialog has already applied the exchange rate, the rate is reset to 1 so
                // the rate is not applied twice.
                if (objDenominations.bIsExchangeRateApplied == true)
                {
                    m_Rate = 1;
                }
                // Total = dialog amount × rate, rounded to the default currency's decimals with
                // midpoint away from zero. For example, 100 × 3.4567 = 345.67 at 2 decimals, and
                // 2.345 rounds up to 2.35.
                objSelectedItem.Total = decimal.Round((objDenominations.m_TotalAmount * m_Rate),GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);



            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Filters typing in the grid's fourth column (DisplayIndex 3) so that only a decimal
        /// number can be entered. Tab, number-pad digits and Backspace always pass, and a second
        /// decimal point is blocked. Once the text already has more than five digits after the
        /// point, further keys are blocked.
        /// </summary>
        private void grdDenominationDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                DataGrid dgSender = sender as DataGrid;
                Boolean bHandled = false;

                if (dgSender.CurrentCell.Column.DisplayIndex == 3)
                {
                    if (e.Key == Key.Tab)
                    {
                        bHandled = false;
                    }
                    else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
                    {
                        if (e.OriginalSource != null)
                        {
                            var ctl = ((TextBox)e.OriginalSource).Text;
                            if (ctl.Contains('.'))
                            {
                                e.Handled = true;
                                bHandled = true;
                            }
                        }
                    }
                    else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                    {
                        bHandled = false;
                    }
                    else if (!char.IsDigit((char)KeyInterop.VirtualKeyFromKey(e.Key)))
                    {
                        bHandled = true;
                    }

                    // Backspace is let through even though it was flagged above, so an entry can
                    // always be shortened.
                    if (bHandled == true && e.Key != Key.Back)
                    {
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Back)
                    {
                        e.Handled = false;
                    }
                    else if (e.OriginalSource != null)
                    {
                        TextBox objTextBoxText = e.OriginalSource as TextBox;

                        if (objTextBoxText != null)
                        {
                            if (objTextBoxText.Text.Contains('.'))
                            {
                                char[] cSplit = new char[] { '.' };
                                string[] strArray = objTextBoxText.Text.Split(cSplit);

                                if (strArray != null && strArray.Count() > 1)
                                {
                                    // The check uses the whole text, not the caret position.
                                    // "12.12345" still takes a sixth decimal, while "12.123456"
                                    // blocks any further key.
                                    if (strArray[1].Length > 5)
                                    {
                                        e.Handled = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }

            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Reads the selected row when the current cell changes and changes no state; the catch
        /// rethrows any exception unchanged.
        /// </summary>
        private void grdDenominationDetails_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (grdDenominationDetails.SelectedItem != null)
                {
                    var objSenderitem = grdDenominationDetails.SelectedItem;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        #endregion



    }
}

/*
 * Runs a login popup in which the user picks a company from the recent-companies combo, a language
 * and an alternate language and, for POS users, an outlet and a counter, then signs in.
 * SignInProcess checks those choices and writes them into Application.Current.Properties. It runs
 * outlet-level checks through server calls, calls CheckCredentials and branches on the returned
 * LoginStatus. On success, onSuccessfullLogin writes the session, user and company values, records
 * the recent company and default-startup entry, loads external modules, closes with DialogResult
 * true and then invokes the event-bound modules. Failures go through SetErrorLabel, whose false
 * result for a non-empty message lets callers write `if (!SetErrorLabel(msg)) return;`, while
 * m_objCompanyList from LoadCompaniesList feeds both the language lookup and the recent-company
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FControls;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Focus.Company.DataStructs;
using Focus.DataManagement.UI;
using Focus.ServerSetting.UI;
using Focus.Security.UI;
using Focus.CoreMasters.DataStructs;
using RdDs = Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;

using System.ComponentModel;
using System.Windows.Markup;
using Focus.Company.UI;

using Focus.Conn;

using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Pos.BusinessObjects;
using Focus.Synchronization.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using System.ServiceModel;


namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndLoginScreen.xaml
    /// </summary>
    public partial class wndLoginScreen : FPopupWindow, INotifyPropertyChanged, IComponentConnector
    {
        #region Functions
        /// <summary>
        /// Shows a non-empty strMsg in lblError and returns false, or clears the label and its
        /// tooltip and returns true for an empty message. Callers rely on this inverted result so
        /// that any non-empty message stops them. strMsg must not be null, because Length is read
        /// first.
        /// </summary>
        private bool SetErrorLabel(string strMsg)
        {
            if (strMsg.Length > 0)
            {
                // Long messages are cut to the first 70 characters in the label, and the full text
                // goes into a wrapping tooltip 200 units wide. For example, a 95-character message
                // shows characters 0 to 69, and the tooltip shows all 95.
                if (strMsg.Length > 70)
                {
                    lblError.Content = strMsg.Substring(0, 70);
                    lblError.ToolTip = new TextBlock() { TextWrapping = System.Windows.TextWrapping.Wrap, Text = strMsg, Width = 200 };
                }
                else
                {
                    lblError.Content = strMsg;
                    lblError.ToolTip = strMsg;
                }

                return false;
            }
            else
            {
                lblError.Content = "";
                lblError.ToolTip = "";
                return true;
            }
        }
        #endregion

        #region Event Handlers
        private void cmbTheme_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        { }

        private void optOutlet_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Narrows the counter picker to counters of the chosen outlet for the current user.
            // For example, outlet 3 and user 12 give "iOutlet=3 and iUser=12".
            // m_objAlterLanguageAndPosUser must already be set when focus leaves the outlet
            // control.
            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}",optOutlet.SelectedID,m_objAlterLanguageAndPosUser.UserId);
        }

        private void chkRemembermyPWD_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Remembering the password implies remembering the user, so Remember me is forced on
            // and locked. Unchecking the password option only unlocks Remember me and leaves it
            // checked.
            if (chkRemembermyPWD.IsChecked == true)
            {
                chkRememberme.IsChecked = true;
                chkRememberme.IsEnabled = false;
            }
            else
            {
                chkRememberme.IsEnabled = true;
            }
        }

        /// <summary>
        /// Asks the company service for the details of iCompanyId on behalf of the UserId held in
        /// application properties. The server message is kept in m_strErrorMsg, which
        /// onSuccessfullLogin shows when this returns null. On an exception it shows a message box
        /// (preferring the inner exception's text), logs when bWriteLog is set and returns null.
        /// </summary>
        private CompanyStruct GetCompanyDetails(int iCompanyId)
        {
            try
            {
                // Convert.ToInt32 turns a missing UserId property into 0. During sign-in,
                // onSuccessfullLogin has already replaced this value with the new login id.
                int iUserId = System.Convert.ToInt32(Application.Current.Properties["UserId"]);
                Output objOutput = Connection.CallServeRequest(ServiceType.Company,
                                   new object[] { CompanyMethods.GetCompanyDetails, iCompanyId, iUserId });
                this.m_strErrorMsg = objOutput.Message;
                return (CompanyStruct)objOutput.ReturnData;
             }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message,
                  GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "GetCompanyDetails:" + ex.Message);
                return null;
            }
        }

        private bool PosUserValidation()
        {
            // A POS user passes only when both the counter id and the outlet id are positive.
            if (optCounter.SelectedID > 0 && optOutlet.SelectedID>0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Applies the new language. Languages 1 and 2 switch the window to right-to-left while the
        /// logo stays left-to-right. The headers of company-grid columns 2 to 4 are then read from
        /// resources after OnLanguageChange has run.
        /// </summary>
        void objwndNewCompany_OnLanguageChange(int iLanguageId)
        {
            OnLanguageChange(iLanguageId);

            if (iLanguageId == 1 || iLanguageId == 2)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                imgLogo.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
            else
            { this.FlowDirection = System.Windows.FlowDirection.LeftToRight; }

            ((FGrid)tgvCompanyList).Columns[2].HeaderText = GlobalPref.GetResourceValueResx("lblName");
            ((FGrid)tgvCompanyList).Columns[3].HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
            ((FGrid)tgvCompanyList).Columns[4].HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");
        }

        /// <summary>
        /// With a null argument, fetches every company from the server (passing ListRefresh) and
        /// replaces m_objCompanyList. It then zeroes each entry's ParentCompanyId, deletes the
        /// company logos and logs any server message. With a non-null argument it appends to the
        /// existing list instead, so m_objCompanyList must already hold an array. Exceptions reach
        /// the error label only when bWriteLog is set.
        /// </summary>
        public void LoadCompaniesList(Focus.Company.DataStructs.CompanyList[] objCompnay)
        {
            try
            {
                if (objCompnay == null)
                {
                    objOutput = Connection.CallServeRequest(ServiceType.Company,
                                   new object[] { CompanyMethods.GetAllCompanies, this.ListRefresh });
                    if (objOutput != null)
                    {
                        this.m_strErrorMsg = objOutput.Message;
                        m_objCompanyList = (Focus.Company.DataStructs.CompanyList[])objOutput.ReturnData;
                        Array.ForEach<Focus.Company.DataStructs.CompanyList>(m_objCompanyList, p => p.ParentCompanyId = 0);
                        DeleteCompanyLogos();
                        if (m_strErrorMsg.Length > 0)
                        {
                            FConvert.LogFile("LoginLog.txt", "LoadCompaniesList:" + m_strErrorMsg);
                        }
                    }
                }
                else
                {
                    // Appending keeps the existing entries first and does not drop duplicates. For
                    // example, 3 loaded entries plus 2 passed entries give 5.
                    List<Focus.Company.DataStructs.CompanyList> objLst = m_objCompanyList.ToList();
                    objLst.AddRange(objCompnay.ToList());
                    m_objCompanyList = objLst.ToArray();
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                {
                    SetErrorLabel(ex.Message);
                }
            }
        }
        /// <summary>
        /// Returns false and opens the product registration dialog when objCDID is missing. It also
        /// does so when the expiry is before today, in which case the dialog receives that expiry
        /// date. It returns true only for an expiry of today or later.
        /// </summary>
        private bool checkValidDCID()
        {
            if (objCDID == null)
            {
                wndProductRegistration wndProductRegistration = new wndProductRegistration();
                wndProductRegistration.ShowDialog();
                return false;
            }
            else
            {
                // The comparison is against today's date at midnight, so an expiry equal to today
                // still passes. For example, an expiry of yesterday opens the dialog and returns
                // false.
                if ((DateTime)objCDID.Expiry < System.DateTime.Now.Date)
                {
                    wndProductRegistration objwndProductRegistration = new wndProductRegistration(objCDID.Expiry);
                    objwndProductRegistration.ShowDialog();
                    return false;
                }
                return true;
            }
        }

        private void CreateAllCompaniesList(CompanyList[] m_objCompanyList)
        {
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Puts back the company id that was current before this window opened, whichever
            // branch follows.
            Application.Current.Properties["CompId"] = iPrevComp;
            // OpenComp marks a company switch inside a running app. With no session there is
            // nothing to return to, so the app shuts down. With a session, the language combo goes
            // back to the saved language and the dialog closes with true.
            if ((bool)Application.Current.Properties["OpenComp"])
            {
                if (Application.Current.Properties["SessionId"] == null)
                    Application.Current.Shutdown();
                else
                {
                    // The cast requires PrevLanguageIdBeforeChange to exist, and
                    // cmbLanguage_SelectionChanged writes it on every selection. Setting
                    // SelectedValue to a different id raises that handler again, which reapplies
                    // the old language.
                    int iPrevLanguageId = (int)Application.Current.Properties["PrevLanguageIdBeforeChange"];
                    cmbLanguage.SelectedValue = iPrevLanguageId;
                    DialogResult = true;
                    this.Close();
                }
            }
            else
            {
                // Outside a company switch, an access-login caller gets DialogResult false.
                // Otherwise, closing the login ends the application.
                if (m_bFromAccessLogin)
                {
                    this.DialogResult = false;
                    this.Close();
                }
                else
                    Application.Current.Shutdown();
            }
        }

        private void FPopupWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Enter)
                {
                }
            }
            catch (Exception ex)
            {
                SetErrorLabel(ex.Message);
            }
        }

        private void GetLanguagesByCompanyId(int iCompanyId)
        {            
            // The handler is detached while ItemsSource is cleared, because clearing raises
            // SelectionChanged with no added items and the handler reads AddedItems[0]. It is
            // reattached before the new list is bound, so choosing the default language below does
            // run it.
            this.cmbLanguage.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
            cmbLanguage.ItemsSource = null;
            this.cmbLanguage.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                        
            this.cmbAlterLanguage.ItemsSource = null;
            try
            {                
                    // Takes the languages of the company entry whose ChildCompanyId matches. First
                    // throws when there is no match, and the catch shows that in the label. With
                    // an empty or null list, arrLanguages keeps whatever the field already held.
                    if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                        arrLanguages = m_objCompanyList.Where(p => p.ChildCompanyId == iCompanyId).First().arrAllLanguagues;
                    // Each language caption is replaced with the resource text for its
                    // sLanguageName before binding, so both combos display localized names.
                    Array.ForEach<AllLanguagues>(arrLanguages, p => p.Caption = GlobalPref.GetResourceValueResx(p.sLanguageName).ToString());
                if (arrLanguages != null && arrLanguages.Length>0)
                {
                    cmbLanguage.ItemsSource = arrLanguages;
                    cmbLanguage.DisplayMemberPath = "Caption";
                    cmbLanguage.SelectedValuePath = "iLanguageId";
                    // Selects the language flagged bDefault and stores it as CurrentData's default
                    // language. Indexing [0] throws when no language is flagged, which ends in the
                    // catch. Selecting the language also fires cmbLanguage_SelectionChanged.
                    cmbLanguage.SelectedValue = CurrentData.@get().DefaultLanguageId = arrLanguages.Where(p => p.bDefault == true).ToArray()[0].iLanguageId;
                    // Outside an access login, OnLanguageChange is invoked again with the selected
                    // id.
                    if (!m_bFromAccessLogin)
                        OnLanguageChange(Convert.ToInt32(cmbLanguage.SelectedValue));
                    cmbAlterLanguage.ItemsSource = arrLanguages;
                    cmbAlterLanguage.DisplayMemberPath = "Caption";
                    cmbAlterLanguage.SelectedValuePath = "iLanguageId";

                }                
            }
            catch (Exception ex)
            {
                SetErrorLabel(ex.Message);
            }


        }

        /// <summary>
        /// Records the language in application properties and sets the layout direction. Ids 1 and
        /// 2 give right-to-left with the logo kept left-to-right, and any other id, such as 3,
        /// gives left-to-right. Failures are only logged, and only when bWriteLog is set.
        /// </summary>
        private void AlternateLanguageChange(int iLang)
        {
            try
            {

                Application.Current.Properties["LanguageId"] = iLang;
                if (iLang == 1 || iLang == 2)
                {
                    this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    this.imgLogo.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                }
                else
                {
                    this.FlowDirection = System.Windows.FlowDirection.LeftToRight;

                }
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "AlternateLanguageChange:" + ex.Message);
            }

        }

        private void cmbLanguage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Saves the language in effect before this switch, so btnCancel_Click can restore
                // it.
                Application.Current.Properties["PrevLanguageIdBeforeChange"] = GlobalPref.LanguageId;
                if (OnLanguageChange != null)
                {
                    // Only the first added item is used. An event with no added items throws here
                    // and ends in the catch, which logs only when bWriteLog is set.
                    int iLang = ((AllLanguagues)e.AddedItems[0]).iLanguageId;
                    this.AlternateLanguageChange(iLang);
                    
                    OnLanguageChange((iLang));
                    ((FGrid)tgvCompanyList).Columns[2].HeaderText = GlobalPref.GetResourceValueResx("lblName");
                    ((FGrid)tgvCompanyList).Columns[3].HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                    ((FGrid)tgvCompanyList).Columns[4].HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");                  

                    // The title is read after the language switch and depends on whether the
                    // window is a company switch or a first login.
                    if ((bool)Application.Current.Properties["OpenComp"])
                        this.Title = GlobalPref.GetResourceValueResx("mnuOpenCompany");
                    else
                        this.Title = GlobalPref.GetResourceValueResx("lblLogin");
                }

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "cmbLanguage_SelectionChanged:" + ex.Message);
            }

        }

        /// <summary>
        /// Each failed check sets the error label and returns early, skipping the property resets
        /// at the end. Those resets run whenever the try falls through, including after invalid
        /// credentials, the OTP prompt or a cancelled password change, not only after a successful
        /// login.
        /// </summary>
        private void SignInProcess()
        {
            string sUserName = string.Empty;
            string pwd = string.Empty;
            try
            {
                // The offered languages are stored as the company's supported languages. This
                // local arrLanguages hides the field of the same name for the rest of the method.
                AllLanguagues[] arrLanguages = cmbLanguage.ItemsSource.OfType<AllLanguagues>().ToArray<AllLanguagues>();
                Application.Current.Properties["CompanySupportedLanguages"] = arrLanguages;

                // The field takes the raw text, while the local sUserName is trimmed later and is
                // the one passed to CheckCredentials.
                this.sUserName = txtUserName.Text;

                CheckforPOS();

                // A null value means no company has been chosen. The non-empty message makes
                // SetErrorLabel return false and stops sign-in.
                if (m_objAlterLanguageAndPosUser == null)
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheCompany")))
                        return;

                // A positive PosUser marks a POS user, who must pick both an outlet and a counter.
                // The POS flag and the virtual-keyboard choice are then stored for later screens.
                if (m_objAlterLanguageAndPosUser.PosUser > 0)
                {
                    if (PosUserValidation())
                    {
                        lblError.Content = "";
                      
                    }
                    else
                    {
                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelectOutletandCounterforPOSUser")))
                            return;
                    }

                    Application.Current.Properties["IsPosUser"] = m_objAlterLanguageAndPosUser.PosUser;
                    Application.Current.Properties["ShowVirtualKeyBoard"] = chkUseVirtualKeyboard.IsChecked;
                }
                // The company code and name come from the recent-companies combo selection, and a
                // missing selection stops sign-in.
                if (cmbRecentCompanies.SelectedItem != null)
                {
                    RecentCompanyList rcmbComp = cmbRecentCompanies.SelectedItem as RecentCompanyList;
                    m_SelectCompanyCode = rcmbComp.CompanyCode;
                    m_SelectCompanyName = rcmbComp.CompanyName;

                    if (tgvCompanyList.DataSource != null)
                    {
                        int[] iRowIndex = tgvCompanyList.SelectedRowIndex;
                    }
                }
                else
                {
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelectCompany")))
                        return;
                }
                sUserName = txtUserName.Text.Trim();
                pwd = txtPWD.Password.Trim();

                DateTime LogInStartTime = DateTime.Now;
                // The code is resolved to an id, and 0 is rejected by the company check further
                // down.
                m_iCompanyId = GetCompanyId(m_SelectCompanyCode);

                if (cmbLanguage.SelectedValue == null)
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheLanguage")))
                        return;

                // The chosen language becomes the default language both in the property bag and in
                // CurrentData.
                m_iLanguageId = Convert.ToInt32(cmbLanguage.SelectedValue);
                Application.Current.Properties["DefaultLanguageId"] = CurrentData.@get().DefaultLanguageId = m_iLanguageId;
                // An alternate language is required only when the company offers more than one
                // language.
                if (arrLanguages.Length > 1)
                    if (cmbAlterLanguage.SelectedValue == null)
                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheAlternateLanguage")))
                            return;

                Application.Current.Properties["CounterID"] = optCounter.SelectedID;
                // Outlet and counter values are stored only for visible pickers. A hidden picker
                // stores 0; for example, a hidden outlet picker gives OutletID 0 and leaves
                // OutletName unchanged.
                if (optOutlet.Visibility == System.Windows.Visibility.Visible)
                {
                    Application.Current.Properties["OutletID"] = optOutlet.SelectedID;
                    Application.Current.Properties["OutletName"] = optOutlet.Text;
                }
                else
                {
                    Application.Current.Properties["OutletID"] = 0;
                }
                if (optCounter.Visibility == System.Windows.Visibility.Visible)
                {
                    Application.Current.Properties["CounterID"] = optCounter.SelectedID;
                    Application.Current.Properties["CounterName"] = optCounter.Text;
                }
                else
                {
                    Application.Current.Properties["CounterID"] = 0;
                }
                // Rejects a company id of 0 or an empty code or name.
                if (m_iCompanyId == 0 || m_SelectCompanyCode == string.Empty || m_SelectCompanyName == string.Empty)
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgValidCompany")))
                        return;

                
                try
                {
                    // Outlet-level restrictions are checked only when GlobalPref reports a
                    // positive counter id.
                    if (GlobalPref.CounterID > 0)
                    {
                        PreferencesOutletTabMain objOutletPreferences = this.GetOutletsTabPreferences(GlobalPref.OutletID);
                        // When EODAppliesTo is 2, the server reports whether this user may use the
                        // counter. A false arr[0] blocks sign-in, and arr[1] supplies the user
                        // named in the message.
                        if (objOutletPreferences.OutletGeneralTab.EODAppliesTo == 2)
                        {
                            Output objOutput1 = Connection.CallServeRequest(ServiceType.Transaction,
                                                              new object[] { CoreTransactionsMethods.GetDayFLUser, m_objAlterLanguageAndPosUser.UserId, optCounter.SelectedID,m_iCompanyId});
                            m_strErrorMsg = objOutput1.Message;
                            string[] arr = (string[])objOutput1.ReturnData;
                            if (!(Convert.ToBoolean(arr[0])))
                            {
                                if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgDayinisdoneby") + " " + arr[1] + " " + GlobalPref.GetResourceValueResx("msguseronthiscounter")))
                                    return;
                            }
                        }
                        // When the outlet forbids use on a different machine, a non-empty machine
                        // name from the server blocks sign-in, and that name is shown.
                        if (objOutletPreferences.OutletGeneralTab.DontAllowUserOnDeffMach)
                        {
                            Output outputDeff = Connection.CallServeRequest(ServiceType.Transaction, new object[] { CoreTransactionsMethods.GetUserLogedMachineName,m_objAlterLanguageAndPosUser.UserId,optCounter.SelectedID,m_iCompanyId  });
                            m_strErrorMsg = outputDeff.Message;
                            string sUserMachName = Convert.ToString(outputDeff.ReturnData);
                            if (sUserMachName.Length > 0)
                            {
                                if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgRestrictPOSUser") + " " + sUserMachName))
                                    return;
                            }
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    // A failure in these outlet checks shows its message and stops sign-in when
                    // the message is non-empty.
                    if (!SetErrorLabel(ex.Message))
                        return; 
                }
                // Credentials are checked with the trimmed user name and password, the Windows
                // domain and machine name, the start time and the company id.
                Focus.Security.DataStructs.LoginStruct objUserStatus = CheckCredentials(sUserName, pwd, Environment.UserDomainName, Environment.MachineName, LogInStartTime, m_iCompanyId);
                // An invalid login shows the last-attempt warning when flagged, and otherwise the
                // generic status message.
                if (objUserStatus.Status == LoginStatus.Invalid)
                {
                    if (objUserStatus.bLastAttempt == true)
                    {
                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgLastAttempt")))
                            return;
                    }
                    else
                        msgLoginStatus(objUserStatus.Status);
                }
                else if (objUserStatus.Status == LoginStatus.OTPUpdated)
                {
                    // An OTP status opens the OTP entry instead of finishing the login.
                    ShowOTPPasswordBox();
                }
                else if (objUserStatus.Status == LoginStatus.Success || objUserStatus.Status == LoginStatus.LicenseExpiredEmployee)
                {
                    // LicenseExpiredEmployee is accepted like Success after warning that the
                    // previous session was ended. A company with a subledger is refused before any
                    // session value is written.
                    if (objUserStatus.Status == LoginStatus.LicenseExpiredEmployee)
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrevSessionTerminated"),
                            this.Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    if (objUserStatus.IsSubledgerImplemented)
                    {
                        FMessageBox.Show("Subledger implemented ,Cannot login to this company", this.Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        return;
                    }

                    // A strmsg of "ChangedPassword" means the password dialog ended the flow. It
                    // is swallowed silently, while any other non-empty text is shown as an error.
                    onSuccessfullLogin(objUserStatus, ref m_strSessionerror);
                    if (m_strSessionerror.Length > 0)
                    {
                        if (m_strSessionerror != "ChangedPassword")
                            FMessageBox.Show(m_strSessionerror, this.Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                else if (objUserStatus.Status == LoginStatus.PasswordExpired)
                {
                    // An expired password continues only on OK, and onSuccessfullLogin then opens
                    // the change-password dialog when bChangePassword is set. Cancel leaves the
                    // login window open.
                    MessageBoxResult result = FMessageBox.Show("Password Expired , Click Ok to change the password", this.Title, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        onSuccessfullLogin(objUserStatus, ref m_strSessionerror);
                        if (m_strSessionerror.Length > 0)
                        {
                            if (m_strSessionerror != "ChangedPassword")
                                FMessageBox.Show(m_strSessionerror, this.Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return;
                        }
                    }
                }
                else
                {
                    msgLoginStatus(objUserStatus.Status);
                }
            }
            catch (Exception ex)
            {
                if (!SetErrorLabel(ex.Message))
                    return;
            }
            // Clears the logout flag and the cached master objects so later screens start without
            // stale data.
            Application.Current.Properties["LogOut"] = false;
            Application.Current.Properties["AccountMaster"] = null;
            Application.Current.Properties["AccountMasterRep"] = null;
            Application.Current.Properties["ProductMaster"] = null;
            Application.Current.Properties["ProductMasterRep"] = null;
            return;
        }

        void onSuccessfullLogin(LoginStruct objUserStatus, ref string strmsg)
        {
            // Callers treat an empty strmsg as no error and a non-empty one as a stop.
            strmsg = "";
            // The session values are written before the password dialog opens. The earlier user
            // and session ids are put back when the flow stops after a password change or for
            // missing company details.
            object objPrevUserId = Application.Current.Properties["UserId"];
            object objPrevSessionId = Application.Current.Properties["SessionId"];
            Application.Current.Properties["UserId"] = objUserStatus.iLoginId;
            Application.Current.Properties["SessionId"] = objUserStatus.SessionId;
            Application.Current.Properties["LoginAbbr"] = objUserStatus.strLoginAbbr;
            Application.Current.Properties["LogId"] = objUserStatus.iLogId;
            Application.Current.Properties["UserVals"] = objUserStatus.arrUserVals;
            Application.Current.Properties["CalendarType"] = objUserStatus.objCalType;

            // bFlag is set either on the expired-password path or by ObjContent_CloseInitiated.
            // When it is set, the earlier ids are restored and the flow ends with the
            // "ChangedPassword" marker, so the user must sign in again.
            if (objUserStatus.bChangePassword)
            {
                Window wndchangePassword = new wndChangePassword();
                Focus.Security.UI.wndChangePWD objContent;
                if (objUserStatus.Status == LoginStatus.PasswordExpired)
                {
                    // Only the expired-password case passes the company id to the change-password
                    // content, and it sets bFlag at once, so that flow always stops after the
                    // dialog.
                    objContent = new Focus.Security.UI.wndChangePWD(
                        false, GlobalPref.GetResourceValueResx("AGK_focusnetcom"), GlobalPref.GetResourceValueResx("AGK_Focusdev15"), m_iCompanyId);
                    bFlag = true;
                }
                else
                {
                    objContent = new Focus.Security.UI.wndChangePWD(
                        false, GlobalPref.GetResourceValueResx("AGK_focusnetcom"), GlobalPref.GetResourceValueResx("AGK_Focusdev15"), 0);
                }
                objContent.CloseInitiated += new Closing(ObjContent_CloseInitiated);
                wndchangePassword.Content = objContent;
                wndchangePassword.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wndchangePassword.ShowDialog();


                // The password box is cleared after the dialog, whatever the dialog's outcome.
                txtPWD.Password = "";
                if (bFlag)
                {
                    Application.Current.Properties["UserId"] = objPrevUserId;
                    Application.Current.Properties["SessionId"] = objPrevSessionId;
                    strmsg = "ChangedPassword";

                    return;
                }
            }

            // Builds the recent-company record. The user name, outlet, counter and languages are
            // kept only with Remember me checked, and the password is stored encrypted only with
            // Remember password checked.
            RecentCompanyList rclst = new RecentCompanyList()
            {
                CalenderType = objUserStatus.objCalType,
                IsAccessCodeLogin = (bool)chkAccessCodeLogin.IsChecked
            };

            if (chkRememberme.IsChecked == true)
            {
                rclst.RememberMe = chkRememberme.IsChecked == true ? txtUserName.Text : "";
                rclst.OutletId = optOutlet.SelectedID;
                rclst.CounterId = optCounter.SelectedID;
                rclst.LanguageId = m_iLanguageId;
                rclst.AlternateLanguageId = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
            }
            if (chkRemembermyPWD.IsChecked == true)
                rclst.RememberPwd = chkRemembermyPWD.IsChecked == true ? EncryptDecrypt.EncryptString(txtPWD.Password, "") : "";
            rclst.CompanyName = m_SelectCompanyName;
            rclst.CompanyCode = m_SelectCompanyCode;
            rclst.MachineName = Environment.MachineName;
            // The fiscal date, the accounting period (formatted with m_objCalType) and the hidden
            // flag come from the matching company entry. Without a match these keep their
            // defaults.
            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).Count() > 0)
            {
                CompanyList objUserComp = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First();
                rclst.AccountingDate = objUserComp.FiscalDate;
                rclst.AccountingPeriod = new Date(objUserComp.FiscalDate, m_objCalType).ToString();
                rclst.HideUnAuthorizedCompany = objUserComp.HiddenCompany;
            }
            rclst.UserName = txtUserName.Text.Trim();
            LanguageDetails objLngDetail = getLanguagesDetails(m_iCompanyId);
            if (objLngDetail != null)
                Application.Current.Properties["LanguageCount"] = objLngDetail.iLanguageCount;
            if (cmbAlterLanguage.Visibility == Visibility.Visible)
            {
                Application.Current.Properties["AlternateLanguageId"] = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
                CurrentData.@get().AlternateLanguageId = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
            }
            CompanyStruct objCompanyDetails;
            // GetCompanyDetails runs with the new UserId already in the property bag.
            objCompanyDetails = GetCompanyDetails(m_iCompanyId);
            // When no details return, the earlier user and session are restored. The "Error: "
            // text is non-empty, so the method returns with strmsg still empty and the message
            // appears only in the label.
            if (objCompanyDetails == null)
            {
                Application.Current.Properties["UserId"] = objPrevUserId;
                Application.Current.Properties["SessionId"] = objPrevSessionId;
                if (!SetErrorLabel("Error: " + m_strErrorMsg))
                    return;
            }
            else
            {
                Application.Current.Properties["CompName"] = objCompanyDetails.CompanyName;
                Application.Current.Properties["CompStatusBarTitle"] = rclst.Caption;
                Application.Current.Properties["Company"] = objCompanyDetails;
                Application.Current.Properties["CompanyLogo"] = objCompanyDetails.CompanyLogo;
                Application.Current.Properties["ShowPDCPopup"] = objCompanyDetails.ShowPDCPopup;
                Application.Current.Properties["OrgRegID"] = objCompanyDetails.OrganizationId;
                Application.Current.Properties["ModulesImplemented"] = objCompanyDetails.ModulesImplemented;
                Application.Current.Properties["YearIds"] = objCompanyDetails.YearIds;
                Application.Current.Properties["LocationId"] = objCompanyDetails.LocationId;
                Application.Current.Properties["AccountingDate"] = objCompanyDetails.FiscalPeriod;
                Application.Current.Properties["ClosingDate"] = objCompanyDetails.ClosingDate;
                Application.Current.Properties["ShowPostRJPopup"] = objCompanyDetails.ShowPostRJPopup;
            }

            Application.Current.Properties["CompId"] = m_iCompanyId;
            Application.Current.Properties["UserName"] = objUserStatus.LoginName;
            Application.Current.Properties["LanguageId"] = m_iLanguageId;
            // When the alternate-language combo is hidden, the alternate language is the same as
            // the main language.
            if (cmbAlterLanguage.Visibility != Visibility.Visible)
            {
                Application.Current.Properties["AlternateLanguageId"] = m_iLanguageId;
                CurrentData.@get().AlternateLanguageId = m_iLanguageId;
            }

            // A hidden company is never added to the recent list or the default startup entry.
            // Otherwise the startup entry names this company when the checkbox is ticked, and is
            // reset to an empty entry when it is not.
            if (rclst.HideUnAuthorizedCompany != true)
            {
                AddinNewRecentCompanies(rclst);
                if (chkIsDefaultCompany.IsChecked == true)
                {
                    DefaultStartupDtls objDefaultCompany = new DefaultStartupDtls()
                    {
                        CompanyCode = rclst.CompanyCode

                    };

                    AddDefaultStartupDtls(objDefaultCompany);
                }
                else
                {
                    DefaultStartupDtls objDefaultCompany = new DefaultStartupDtls();

                    AddDefaultStartupDtls(objDefaultCompany);
                }
            }

            Output objOut;
            // Any server message is handed back as strmsg, which the caller shows as an error. By
            // then the session and company values are already written, and the window stays open.
            objOut = Connection.CallServeRequest(ServiceType.Master,
                          new object[] { MastersMethods.GetExternalModules, 4 });
            m_strErrorMsg = objOut.Message;
            if (m_strErrorMsg.Length > 0)
            {
                strmsg = m_strErrorMsg;
                return;
            }

            Focus.TranSettings.DataStructs.ExternalModules[] arrExtModules = (Focus.TranSettings.DataStructs.ExternalModules[])objOut.ReturnData;
            Application.Current.Properties["ExternalModules"] = arrExtModules;

            // These flags and DialogResult true close the window as a successful sign-in.
            Success = true;
            IsShowWindow = false;
            IsSignIn = true;
            DialogResult = true;
            this.Close();

            // After the window closes, each module with OnEvent 6 is invoked by module name and
            // "Class.Function". For example, ClassName "A" and FunctionName "B" call "A.B".
            Focus.TranSettings.DataStructs.ExternalModules[] arrModules = arrExtModules.Where(p => p.OnEvent == 6).ToArray();
            for (int jj = 0; jj < arrModules.Length; jj++)
            {
                Scheduler objSch = new Scheduler();
                objSch.DynamicDllFunctionInvoke(arrModules[jj].ModuleName, arrModules[jj].ClassName + "." + arrModules[jj].FunctionName, null);
            }
        }

        /// <summary>
        /// Marks that the change-password content began closing, so onSuccessfullLogin stops after
        /// the dialog instead of finishing the login.
        /// </summary>
        void ObjContent_CloseInitiated(ITabMdi sender, EventArgs e)
        {
            bFlag = true;
        }



        #endregion
    }
}

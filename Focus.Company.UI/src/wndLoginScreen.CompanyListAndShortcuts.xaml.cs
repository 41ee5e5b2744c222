/*
 * Runs the company-choice and keyboard side of the login window. It covers picking a company from
 * the grid or the recent-companies combo, loading its languages and the login remembered for it,
 * checking whether the Windows domain account maps to a user, and mailing a forgotten password. A
 * selection flows through setSelectCompany, GetCompanyRowSelected and SetRememberPwd, which share
 * m_SelectCompanyCode, m_iCompanyId, sUserName and objRecentCompanyWrapper. The combos'
 * SelectionChanged handlers are detached while the code refills them, so filling a combo doesn't
 * re-run the selection logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using FControls;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Common.DataStructs;
using System.Security.AccessControl;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Windows.Threading;
using Focus.Company.DataStructs;
using Focus.Masters.UI;
using System.Security.Cryptography;
using Focus.Pos.BusinessObjects;
using Focus.TranSettings.DataStructs;
using Focus.Security.DataStructs;
using Focus.Security.UI;
using Focus.Synchronization.DataStructs;


namespace Focus.Company.UI
{
    /// <summary>
    /// Login Screen.
    /// </summary>
    public partial class wndLoginScreen : FPopupWindow, INotifyPropertyChanged
    {
        #region InitializeComponents

        /// <summary>
        /// Sends the typed user's stored password to that user's registered e-mail address, using
        /// the SMTP settings the service returns with it.
        /// </summary>
        private void hlnkForgotPwd_Click(object sender, RoutedEventArgs e)
        {
            // The name is what the request sends, so a name that is blank after Trim stops here
            // with an error.
            if (txtUserName.Text.Trim().Length == 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("Enterusername"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Utilities objUtilities = new Utilities();
            FMailMesseges objMessage = new FMailMesseges();
            SMTPSettings objSMTPSetting = new SMTPSettings();
            // The reply is an object array: slot 0 holds the SMTP settings, slot 1 the user's
            // e-mail address (null when none is found), and slot 2 the stored password in
            // encrypted form, empty when the user has none.
            object[] objValues = (object[])Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetUserEmailAddress,
                                                                                        GeneralMethods.ForgotPassword,                                                                                                                                                                                        
                                                                                        txtUserName.Text.Trim(),
                                                                                        m_iCompanyId
                                                                                      }).ReturnData;
            SMTPSettings SMTPSetting = (SMTPSettings)objValues[0];
            if (objValues[1] == null)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEmailnotfoundfor") + " ' " + txtUserName.Text.Trim() + " '", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string sEmail = objValues[1].ToString();
            objMessage.FromEmail = SMTPSetting.FromUserName;
            objMessage.TO = new string[1];
            objMessage.TO[0] = sEmail;
            objMessage.Subject = GlobalPref.GetResourceValueResx("lbRecoveryofPassword");
            string sUserName = txtUserName.Text.Trim();
            // Two lines: the lbDear text with the user name, then after a line break and padding
            // the msgYourpasswordis text with the password. An empty stored value is written as "
            // Blank" instead of being passed to Decrypt.
            string sMsg = string.Format("{0} {1}\r\n                    {2} {3}", GlobalPref.GetResourceValueResx("lbDear"),
                sUserName, GlobalPref.GetResourceValueResx("msgYourpasswordis"),
                (objValues[2].ToString().Length == 0) ? " Blank" : Encryption.Decrypt(objValues[2].ToString()));

            objMessage.Messege = sMsg;
            SentMessege objResult = objUtilities.SendEmail(objMessage, SMTPSetting);
            // SendEmail reports success by leaving ErrorMessege null; any text there is shown as
            // the error.
            if (objResult.ErrorMessege == null)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPasswordhasbeensendtoyourregisteredEmail"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            else
            {
                FMessageBox.Show(objResult.ErrorMessege, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }
        #endregion
        #region Events
        private void ShowAllCompanyinRecentCombo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing while the LogOut application property is true. That property must exist and
        /// hold a bool, or the unboxing cast throws.
        /// </summary>
        private void ShowCompanyList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(bool)Application.Current.Properties["LogOut"])
                ShowCompanyList(false);
        }

        private void ShowProtectedCompanyList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ShowRecentCompanyinRecentCombo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Routes login shortcuts by the command's Text, which carries a code from 1 to 5. The
        /// handlers get null sender and arguments, so they must not rely on either.
        /// </summary>
        private void Execute_LoginShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            switch (((RoutedUICommand)e.Command).Text)
            {
                case "1"://Login
                    btnSignIn_Click(null, null);
                    break;
                case "2": //Cancel
                    btnCancel_Click(null, null);
                    break;
                case "3"://Create
                    // Create, Restore and Configure are skipped only when the window width is
                    // exactly 470; any other width lets them run.
                    if (this.Width != 470d)
                        btnCreate_MouseLeftButtonDown(null, null);
                    break;
                case "4"://Restore
                    if (this.Width != 470d)
                        btnRestore_MouseLeftButtonDown(null, null);
                    break;
                case "5"://Configure
                    if (this.Width != 470d)
                        btnServerSetting_MouseLeftButtonDown(null, null);
                    break;
            }
        }
        /// <summary>
        /// Return signs in without leaving the box.
        /// </summary>
        private void txtUserName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
           
            // The LostFocus handling runs first, so sUserName, the reset outlet and counter and
            // the fetched user details are in place before btnSignIn_Click.
            if (e.Key==Key.Return)
            {
                txtUserName_LostFocus(null, null);
                btnSignIn_Click(null, null);
            }
        }

        /// <summary>
        /// Handles a click on a company row. It loads either default details or the user saved for
        /// that company, then refreshes the remember setting, the recent combo and the domain-user
        /// check.
        /// </summary>
        private void tgvCompanyList_Click(object sender, FControls.FGrid.ClickEventArgs e)
        {
            if (e != null)
            {
                lblError.Content = "";
                // A row whose Code cell is null is ignored, after the error label is cleared.
                if (tgvCompanyList.GetText(e.RowIndex, "Code") == null)
                    return;
                // The path depends on whether any recent companies are remembered. With none, the
                // clicked row fills default details; with some, the user saved for that code is
                // loaded. Neither runs if the recent list is null or no companies are loaded.
                if (objRecentCompanyWrapper != null && objRecentCompanyWrapper.RecentCompanyList != null && objRecentCompanyWrapper.RecentCompanyList.Count == 0 && m_objCompanyList != null && m_objCompanyList.Count() > 0)
                {
                    m_SelectCompanyCode = tgvCompanyList.GetText(e.RowIndex, "Code").ToString();
                    // MakeitEmpty runs only for a listed company that is not hidden; a hidden
                    // company leaves the fields as they are.
                    if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).Count() > 0 && m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First().HiddenCompany == false)
                    {
                        MakeitEmpty();
                    }
                    // 0 is the value SetRememberPwd passes for a user whose PosUser is 0, so the
                    // POS state is reset as for a non-POS user.
                    ShowPosEnableScreen(0);
                    SetDefaultDetails(e.RowIndex);
                }
                if (objRecentCompanyWrapper != null && objRecentCompanyWrapper.RecentCompanyList != null && objRecentCompanyWrapper.RecentCompanyList.Count > 0 && m_objCompanyList != null && m_objCompanyList.Count() > 0)
                {
                    ShowPosEnableScreen(0);
                    if (tgvCompanyList.GetText(e.RowIndex, "Code") == null)
                        return;
                    SetUserDetails(tgvCompanyList.GetText(e.RowIndex, "Code").ToString());
                }
                // Runs on every click with a Code, whichever branch ran above. The recent combo is
                // filled only if it has no items source yet, and the domain check that follows may
                // overwrite the user name and password.
                string sSelectedCompanycode = m_SelectCompanyCode = tgvCompanyList.GetText(e.RowIndex, "Code").ToString();
                GetAllowRemmberSetting(sSelectedCompanycode);
                if (cmbRecentCompanies.ItemsSource == null)
                    SetRecentCompanyCombo(sSelectedCompanycode);
                DomianUserAccessOnly(sSelectedCompanycode);
            }
        }
        /// <summary>
        /// Asks the service whether the current Windows domain account maps to a user of the chosen
        /// company and sets up the credential fields to match.
        /// </summary>
        void DomianUserAccessOnly(string strCode)
        {
            // The DomainName and DomainUserName application properties must already be set,
            // because ToString on a missing one throws.
            string strDomain = Application.Current.Properties["DomainName"].ToString();
            string strWinuser = Application.Current.Properties["DomainUserName"].ToString();
            int iCompID=FConvert.CompanyIdFromCode(strCode);
            Output objoutput = Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetUserForDomainUser,
                                                                                        strDomain,
                                                                                        strWinuser,iCompID
                                                                                      });
            // A non-empty message is shown and the method returns with the fields unchanged.
            m_strErrorMsg = objoutput.Message;
            if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
            {
                FMessageBox.Show(m_strErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            IdNamePair objValues = (IdNamePair)objoutput.ReturnData;
            // A non-null Name means the account maps to a user. The name and password are filled
            // in, the user name is locked, and both remember boxes are cleared, disabled and
            // hidden, so they can't be ticked for this user.
            if (objValues.Name != null)
            {
                txtUserName.Text = objValues.Name;
                // Convert.ToString turns a null Tag into an empty password rather than throwing.
                txtPWD.Password = Convert.ToString(objValues.Tag);
                txtUserName.IsEnabled = false;
                chkRememberme.IsChecked = chkRemembermyPWD.IsChecked = false;
                chkRememberme.IsEnabled = chkRemembermyPWD.IsEnabled = false;
                chkRememberme.Visibility = chkRemembermyPWD.Visibility = Visibility.Collapsed;
                m_IsDomainUser = true;
            }
            else
            {
                // With no mapped user, the name and password boxes are enabled, the remember boxes
                // are shown, and the user saved for the company is loaded by SetUserDetails.
                txtUserName.IsEnabled= txtPWD.IsEnabled =true;
                chkRememberme.Visibility = chkRemembermyPWD.Visibility = Visibility.Visible;
                m_IsDomainUser = false;
                SetUserDetails(strCode);
            }
        }

        /// <summary>
        /// Copies the company's DonotAllowRememberCredentials flag into bAllowRem and returns it,
        /// so true means remembering is not allowed. strCode must not be null, since its Length is
        /// read.
        /// </summary>
        bool GetAllowRemmberSetting(string strCode)
        {
            // An empty code falls back to the code of the current m_iCompanyId.
            if (strCode.Length == 0)
                strCode = FConvert.CompanyCodeFromId(m_iCompanyId);
            // For a code not in the list, bAllowRem keeps its earlier value, so the result can
            // still be the previous company's setting.
            if (m_objCompanyList != null && m_objCompanyList.Length > 0 && m_objCompanyList.Where(p => p.Code == strCode).Count() > 0)
            {
                bAllowRem = m_objCompanyList.Where(p => p.Code == strCode).First().DonotAllowRememberCredentials;                
            }
            return bAllowRem;
        }
        /// <summary>
        /// Makes the company at RowIndex the current one. It loads its languages, publishes its id,
        /// puts it at the top of the recent-companies combo and restores its remembered login.
        /// </summary>
        private void GetCompanyRowSelected(int RowIndex)
        {
            // The previous code is kept to detect a repeat: choosing the same company again
            // returns at once, and m_SelectCompanyCode has only been rewritten with the same
            // value.
            string m_strCompanyCode = m_SelectCompanyCode;
            m_SelectCompanyCode = tgvCompanyList.GetText(RowIndex, "Code").ToString();
            if (m_strCompanyCode == m_SelectCompanyCode)
                return;
            SetLanguageWiseCompany(m_SelectCompanyCode);
            m_SelectCompanyName = tgvCompanyList.GetText(RowIndex, "Name").ToString();

            // The id goes both into the CompId application property and into m_iCompanyId, so code
            // reading either sees the same company.
            Application.Current.Properties["CompId"] = m_iCompanyId = GetCompanyId(m_SelectCompanyCode);

            // This entry becomes the first item of the rebuilt recent list.
            objCurrentCompny = new RecentCompanyList();
            objCurrentCompny.CompanyName = m_SelectCompanyName;
            objCurrentCompny.CompanyCode = m_SelectCompanyCode;

            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).Count() > 0)
            {
                CompanyList objc = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First();
                objCurrentCompny.AccountingDate = objc.FiscalDate;
                // Formatting the fiscal date with m_objCalType can throw. The failure is logged
                // only when bWriteLog is set, AccountingPeriod is left at its default, and
                // AccountingDate stays set.
                try
                {
                    objCurrentCompny.AccountingPeriod = new Date(objc.FiscalDate, m_objCalType).ToString();
                }
                catch (Exception e)
                {
                    if (bWriteLog)
                        FConvert.LogFile("LoginLog.txt", e.Message);
                }
            }

            
            List<RecentCompanyList> lstRecentHistory = new List<RecentCompanyList>();
            lstRecentHistory.Add(objCurrentCompny);
            if (arrRecentCompanyListPersistant.Count > 0)
            {
                // The chosen company goes first, and its old persisted entry is dropped so it
                // appears only once. For example, persisted B, A, C with A chosen gives A, B, C;
                // choosing D gives D, B, A, C.
                if (arrRecentCompanyListPersistant.Where(p => p.CompanyCode == m_SelectCompanyCode).Count() > 0)
                    lstRecentHistory.AddRange(arrRecentCompanyListPersistant.Where(p => p.CompanyCode != m_SelectCompanyCode).ToList());
                else
                    lstRecentHistory.AddRange(arrRecentCompanyListPersistant);

            }
            // The handler is detached while the items source is replaced and index 0 selected.
            // Otherwise cmbRecentCompanies_SelectionChanged would run SetRow and the domain check
            // again for this same choice. It is reattached afterwards.
            cmbRecentCompanies.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.cmbRecentCompanies_SelectionChanged);
            cmbRecentCompanies.ItemsSource = null;
            cmbRecentCompanies.ItemsSource = lstRecentHistory; ;
            cmbRecentCompanies.SelectedIndex = 0;
            cmbRecentCompanies.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbRecentCompanies_SelectionChanged);
            // Runs last, because SetRememberPwd reads the recent combo's selected item that was
            // just set.
            SetRememberPwd(m_SelectCompanyCode);

        }
        /// <summary>
        /// Fills the language combos with the company's languages and selects its default; an
        /// unknown code leaves them untouched.
        /// </summary>
        private void SetLanguageWiseCompany(string m_SelectCompanyCode)
        {
            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).ToArray().Length > 0)
            {
                AllLanguagues[] arrLanguages = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First().arrAllLanguagues;
                //********* Get Default Language and set 
                cmbLanguage.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.cmbLanguage_SelectionChanged);
                // Only the binding is done with the handler detached. The default is selected
                // after it is reattached, so cmbLanguage_SelectionChanged does run for that
                // selection.
                cmbLanguage.ItemsSource = arrLanguages;
                cmbLanguage.DisplayMemberPath = "sLanguageName";
                cmbLanguage.SelectedValuePath = "iLanguageId";
                cmbLanguage.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbLanguage_SelectionChanged);
                // The company needs at least one language with bDefault set, or First throws
                // InvalidOperationException.
                Application.Current.Properties["CompanyDefaultLanguageId"] = arrLanguages.Where(p => p.bDefault == true).First().iLanguageId;
                cmbLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                // With a single language there is no alternative, so the alternate-language
                // controls are collapsed; with several they are shown with the default
                // preselected.
                if (arrLanguages.Length == 1)
                {
                    lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Visible;
                    cmbAlterLanguage.ItemsSource = arrLanguages;
                    cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                    cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                    cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                }
            }
        }
        /// <summary>
        /// Switches to the company picked in the recent-companies combo: it resets the POS state,
        /// selects the grid row and re-runs the domain-user check.
        /// </summary>
        private void cmbRecentCompanies_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Changes that only remove a selection, such as a cleared selection, carry no added
            // item and are ignored.
            if (e.AddedItems.Count == 0)
                return;
            string code = "";
            lblError.Content = "";
            // An item that is not a RecentCompanyList makes the cast throw. The exception is
            // swallowed and code stays empty, so the change is ignored below.
            try
            {
                code = ((RecentCompanyList)e.AddedItems[0]).CompanyCode;
            }
            catch (Exception se)
            {

            }
            if (code != "")
            {
                m_SelectCompanyCode = code;
                ShowPosEnableScreen(0);
                SetRow(code);
                DomianUserAccessOnly(code);
            }
        }

        /// <summary>
        /// Selects a company by code. It sets up its language lists and makes it current, then
        /// restores its last recorded login (user, remembered password, alternate language, POS
        /// outlet and counter), or else handles the company like a new grid choice.
        /// </summary>
        private void setSelectCompany(string Code, bool isfromGrid)
        {
            try
            {
                // Returns silently while the company list is not loaded; an unknown code skips to
                // clearing the error label.
                if (m_objCompanyList == null)
                    return;
                if (m_objCompanyList.Where(p => p.Code == Code).ToArray().Length > 0)
                {
                    #region 1. Set Language
                    AllLanguagues[] arrLanguages = m_objCompanyList.Where(p => p.Code == Code).First().arrAllLanguagues;
                    //********* Get Default Language and set 
                    cmbLanguage.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.cmbLanguage_SelectionChanged);
                    cmbLanguage.ItemsSource = arrLanguages;
                    cmbLanguage.DisplayMemberPath = "sLanguageName";
                    cmbLanguage.SelectedValuePath = "iLanguageId";
                    cmbLanguage.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbLanguage_SelectionChanged);
                    Application.Current.Properties["CompanyDefaultLanguageId"] = arrLanguages.Where(p => p.bDefault == true).First().iLanguageId;
                    cmbLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                    // With no recent logins and several languages, the alternate list is filled
                    // and the grid row selected. If the row is not found, the method returns here,
                    // before m_iCompanyId is set or the error label is cleared.
                    if (objRecentCompanyWrapper.RecentLoginList.Count == 0 && arrLanguages.Length > 1)
                    {
                        cmbAlterLanguage.ItemsSource = arrLanguages;
                        cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                        cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                        cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                        int[] i = new int[1];
                        int iCompRowIndex = GetRowIndexOfSelectedCompany(Code);
                        if (iCompRowIndex == -1)
                            return;
                        i[0] = iCompRowIndex;
                        tgvCompanyList.SelectedRowIndex = i;
                    }
                    else if (arrLanguages.Length > 1)
                    {
                        cmbAlterLanguage.ItemsSource = arrLanguages;
                        cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                        cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                        cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                    }
                    // Visibility changes only for a single language; with several, the alternate
                    // controls keep whatever visibility they already had.
                    if (arrLanguages.Length == 1)
                    {
                        lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Collapsed;
                    }
                    #endregion
                    m_iCompanyId = GetCompanyId(Code);
                    // A login recorded for this company restores its user; a recorded login with
                    // an empty user name clears both boxes instead.
                    if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == Code).Count() > 0)
                    {
                        RecentLoginDtls objRecentLogin = objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == Code).First();
                        //lastloginpref
                        if (objRecentLogin.UserName != null && objRecentLogin.UserName.Length > 0)
                        {
                            txtUserName.Text = objRecentLogin.UserName;
                            // An empty RememberPwd clears the password box instead of decrypting,
                            // and the remember-password tick then follows from whether a password
                            // was restored.
                            if (objRecentLogin.RememberPwd.Length > 0)
                            {
                                txtPWD.Password = Synchronization.DataStructs.EncryptDecrypt.DecryptString(objRecentLogin.RememberPwd, "");
                            }
                            else
                                txtPWD.Password = "";

                            chkRememberme.IsChecked = true;
                            chkRemembermyPWD.IsChecked = (txtPWD.Password.Length > 0);
                            cmbAlterLanguage.SelectedValue = objRecentLogin.AlternateLanguageId;

                            if (objRecentLogin.UserName.Length > 0)
                            {
                                m_SelectCompanyCode = Code;
                                sUserName = objRecentLogin.UserName.Trim();
                                // sUserName and m_SelectCompanyCode are set before CheckforPOS;
                                // m_objAlterLanguageAndPosUser.PosUser then decides the POS screen
                                // state before the saved outlet and counter are selected.
                                CheckforPOS();
                                ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                                optOutlet.SelectedID=objRecentLogin.OutletId  ;
                                optCounter.SelectedID = objRecentLogin.CounterId;
                            }
                        }
                        else
                        {
                            txtUserName.Text = "";
                            txtPWD.Password = "";
                        }
                    }
                    else
                    {
                        // A company with no recorded login goes through GetCompanyRowSelected,
                        // which rebuilds the recent list and remember state.
                        GetCompanyRowSelected(GetRowIndexOfSelectedCompany(Code));
                    }

                }
                lblError.Content = "";
            }
            catch (Exception e)
            {
                // Any failure, such as a company without a default language, is logged when
                // bWriteLog is set and is always shown in the error label rather than thrown.
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "setSelectCompany:" + e.Message);
                SetErrorLabel(e.Message);
            }
        }
        /// <summary>
        /// Selects the grid row for a company code, stores its name and restores its remembered
        /// login. It does nothing while no companies are counted or when the code has no row.
        /// </summary>
        private void SetCompListTreeSelected(string sCompanyCode)
        {
            int[] i = new int[1];
            if (m_ComapnyListCount > 0)
            {
                int iCompRowIndex = GetRowIndexOfSelectedCompany(sCompanyCode);
                if (iCompRowIndex == -1)
                    return;
                i[0] = iCompRowIndex;
                tgvCompanyList.SelectedRowIndex = i;
                m_SelectCompanyName = tgvCompanyList.GetText(iCompRowIndex, "Name").ToString();
                SetRememberPwd(sCompanyCode);
            }
        }
        /// <summary>
        /// Restores the remembered login and POS outlet and counter for a company, or blanks the
        /// fields when none is remembered. Nothing happens while no grid row is selected.
        /// </summary>
        private void SetRememberPwd(string sCompanyCode)
        {
            if (tgvCompanyList.SelectedRowIndex != null)
            {
                // A recorded login fills the remember details, sUserName (empty if the saved name
                // is null) and m_iCompanyId before CheckforPOS runs.
                if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == sCompanyCode).ToArray().Length > 0)
                {
                    RecentLoginDtls objRecentLogin = objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == sCompanyCode).First();
                    SetNewLoginRememberDtls(objRecentLogin);
                    sUserName = string.IsNullOrEmpty(objRecentLogin.UserName) ? "" : objRecentLogin.UserName;
                    m_iCompanyId = GetCompanyId(objRecentLogin.CompanyCode);
                    CheckforPOS();
                    // The POS fields are filled only when POS data exists and this company is the
                    // one selected in the recent combo. The combo must then hold a
                    // RecentCompanyList selection, or reading its CompanyCode throws.
                    if (m_objAlterLanguageAndPosUser != null)
                        if (objRecentLogin.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode)
                        {
                            Application.Current.Properties["CompId"] = m_iCompanyId;
                            optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
                            optOutlet.SelectedID = objRecentLogin.OutletId;
                            // The counter filter depends on the outlet just chosen, so the outlet
                            // is set first. With outlet 3 and user 5, the filter reads "iOutlet=3
                            // and iUser=5".
                            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                            optCounter.SelectedID = objRecentLogin.CounterId;
                            // PrefValMacAddr 1 passes counter selection to MacAdddressSelection;
                            // any other value leaves the counter enabled for free choice.
                            if (m_objAlterLanguageAndPosUser.PrefValMacAddr == 1)
                            {
                                MacAdddressSelection(m_objAlterLanguageAndPosUser);
                            }
                            else
                            {
                                optCounter.IsEnabled = true;
                            }
                            ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                        }
                    // This runs whether or not the block above did: without POS data, or for a
                    // user whose PosUser is 0, the POS state is reset with 0.
                    if (m_objAlterLanguageAndPosUser == null || m_objAlterLanguageAndPosUser.PosUser == 0)
                    {
                        ShowPosEnableScreen(0);
                        return;
                    }
                }
                else
                {
                    // When hidden companies are listed, the current fields are left as they are
                    // instead of being blanked.
                    if (m_objhiddenCompanieslst == null || m_objhiddenCompanieslst.Count == 0)
                    {
                        SetBlankRemember();

                        txtUserName.Text = "";
                        ShowPosEnableScreen(0);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the typed user name as the current user and loads that user's details.
        /// </summary>
        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            lblError.Content = "";
            sUserName = txtUserName.Text.Trim();
            // Outlet and counter are reset to -1 and the POS state is reset, so a changed user
            // name doesn't keep the previous user's outlet or counter.
            optOutlet.SelectedID = -1;
            optCounter.SelectedID = -1;
            ShowPosEnableScreen(0);
            // An empty name only blanks the remember state; nothing is fetched.
            if (sUserName == "")
            {
                SetBlankRemember();
                return;
            }
            // m_SelectCompanyCode must not be null here; if it is empty, the setting comes from
            // the current m_iCompanyId's company.
            GetAllowRemmberSetting(m_SelectCompanyCode);
            FetchDetails();
        }
        #endregion
        
    }
}

/*
 * Drives the sign-in window's actions and keeps its recent-company data. Sign-in asks the server
 * whether the selected company's database needs a reindex. It then runs either a reindex progress
 * dialog, which signs in when it finishes cleanly, or the sign-in progress dialog directly. The
 * fields m_iCompanyId, objErrorInfo, bReindexed and strReindexCompleted carry results between
 * these steps. AddinNewRecentCompanies saves the recent companies and remembered logins in
 * objRecentCompanyWrapper to an XML file beside the assembly. GetAlternateLanguageSetByUser
 * combines a server lookup, remembered details and a MAC-address lookup to prefill the language,
 * outlet and counter pickers. Restore, server settings and forgot-password buttons reset or reload
 * the window around those steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Serialization;
using FControls;
using Focus.Common.DataStructs;
using Focus.Company;
using Focus.Company.DataStructs;
using Focus.Company.UI;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Microsoft.Win32;
using Focus.Pos.BusinessObjects;
using Focus.CoreTransaction.UI.PosService;
using Focus.DataManagement.UI;
using Focus.ServerSetting.UI;


namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewLogin.xaml
    /// </summary>
    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {
        #region Recent Company
        /// <summary>
        /// Moves objRecentCompany to the front of the recent-company list, rewrites the
        /// remembered-login list, then serializes the whole objRecentCompanyWrapper over
        /// FRecentCompanies.xml. Example: companies [B, A, C] and a sign-in to A give [A, B, C]; a
        /// company not yet listed is simply put first. Any exception, including a failed write, is
        /// shown through SetErrorLabel and is not rethrown.
        /// </summary>
        void AddinNewRecentCompanies(RecentCompanyList objRecentCompany)
        {
            XmlSerializer mySerializer = new XmlSerializer(typeof(RecentCompanyWrapper));
            string FilePath = string.Empty;
            string FName = string.Empty;

            try
            {
                // The XML is kept in an ERPXML folder next to the executing assembly, created on
                // first use.
                FilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase) + "\\ERPXML";
                // Assembly.CodeBase is a URI, so after GetDirectoryName the text still starts with
                // the file: scheme and a separator; Substring(6) drops those six characters to
                // leave a local folder path.
                FilePath = FilePath.Substring(6);
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);

                FName = FilePath + "\\FRecentCompanies.xml";
                // When CheckDirectoryAccess returns true the method leaves before touching the
                // lists, so neither the wrapper nor the file changes.
                if (CheckDirectoryAccess(FName))
                    return;

                List<RecentCompanyList> arrRecentCompanies = null;

                // The lists are taken from the shared wrapper by reference, so the edits below
                // change objRecentCompanyWrapper directly; a new list is made only when the
                // wrapper has none.
                if (objRecentCompanyWrapper.RecentCompanyList == null)
                    arrRecentCompanies = new List<RecentCompanyList>();
                else
                    arrRecentCompanies = objRecentCompanyWrapper.RecentCompanyList;

                // Companies are keyed by CompanyCode alone; the earlier entry is dropped so each
                // code appears once.
                if (arrRecentCompanies.Where(p => p.CompanyCode == objRecentCompany.CompanyCode).Count() > 0)
                    arrRecentCompanies.Remove(arrRecentCompanies.Where(p => p.CompanyCode == objRecentCompany.CompanyCode).First());

                arrRecentCompanies.Insert(0, objRecentCompany);

                objRecentCompanyWrapper.RecentCompanyList = arrRecentCompanies;


                List<RecentLoginDtls> arrRecentLogins = null;

                if (objRecentCompanyWrapper.RecentLoginList == null)
                    arrRecentLogins = new List<RecentLoginDtls>();
                else
                    arrRecentLogins = objRecentCompanyWrapper.RecentLoginList;

                // Remembered logins are keyed by company code plus the trimmed user name from the
                // text box, compared case-sensitively here.
                string sUserName = txtUserName.Text.Trim();

                // An existing login for that pair is always removed, so signing in with Remember
                // me unticked forgets it once the wrapper is written.
                if (arrRecentLogins.Where(p => p.CompanyCode == objRecentCompany.CompanyCode && p.UserName == sUserName).Count() > 0)
                    arrRecentLogins.Remove(arrRecentLogins.Where(p => p.CompanyCode == objRecentCompany.CompanyCode && p.UserName == sUserName).First());

                if ((bool)chkRememberme.IsChecked)
                {
                    // The stored user name comes from objRecentCompany, while the match above used
                    // the text box; the password is kept only when Remember my password is ticked,
                    // otherwise an empty string is stored.
                    RecentLoginDtls objRecentLogin = new RecentLoginDtls
                    {
                        CompanyCode = objRecentCompany.CompanyCode,
                        AlternateLanguageId = objRecentCompany.AlternateLanguageId,
                        LanguageId = objRecentCompany.LanguageId,
                        UserName = objRecentCompany.UserName,
                        RememberPwd = (chkRemembermyPWD.IsChecked == true) ? objRecentCompany.RememberPwd : "",
                        CounterId = objRecentCompany.CounterId,
                        OutletId = objRecentCompany.OutletId,

                    };

                    // The newest login goes first, in the same order as the company list.
                    arrRecentLogins.Insert(0, objRecentLogin);   

                    objRecentCompanyWrapper.RecentLoginList = arrRecentLogins;
                }

                // StreamWriter replaces the file, and the serializer writes the whole wrapper, not
                // only the changed entries.
                StreamWriter writer = new StreamWriter(FName);

                mySerializer.Serialize(writer, objRecentCompanyWrapper);

                writer.Flush();
                writer.Close();
            }
            catch (Exception exe)
            {
                SetErrorLabel(exe.Message);
            }
        }
        #endregion

        public bool IsSignIn { get; set; }

        #region EventHandling

        /// <summary>
        /// Reached from the button and also, with null sender and args, from Enter in the user name
        /// and password boxes and from shortcut 1. CheckReindexVersion must run first because it
        /// stores m_iCompanyId, which the reindex work uses.
        /// </summary>
        private void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValidData())
                return;

            if (CheckReindexVersion())
            {
                // The forgot-password link is hidden while the reindex runs and shown again by the
                // completion handler.
                tbForgotPwd.Visibility = Visibility.Collapsed;
                ucProgressControl objucPGReindex = new ucProgressControl();
                objucPGReindex.Type = ProgressType.Progress;
                objucPGReindex.DialogType = true;
                objucPGReindex.Title = GlobalPref.GetResourceValueResx("UpdatingDB");
                objucPGReindex.PlacementTarget = this;
                objucPGReindex.OnProgressWork += new FProgress(objucPGReindex_OnProgressWork);
                objucPGReindex.OnProgressComplated += new FProgress(objucPGReindex_OnProgressComplated);
                objucPGReindex.StartProgress();
            }
            else
            {
                ucProgressControl objSignInProcess = new ucProgressControl();
                objSignInProcess.Type = ProgressType.Progress;
                objSignInProcess.DialogType = true;
                objSignInProcess.PlacementTarget = this;
                // Only the plain sign-in dialog gets Background dispatcher priority.
                objSignInProcess.DiapatcherProp = System.Windows.Threading.DispatcherPriority.Background;
                objSignInProcess.OnProgressWork += new FProgress(objSignInProcess_OnProgressWork);
                objSignInProcess.OnProgressComplated += new FProgress(objSignInProcess_OnProgressComplated);
                objSignInProcess.StartProgress();
            }
            // Runs right after StartProgress in either branch and stores the length of
            // m_objCompanyList in the application properties.
            Application.Current.Properties["CompanyListCount"] = m_objCompanyList.Length;
        }
        /// <summary>
        /// Nothing is done on completion; SignInProcess runs entirely inside the work callback.
        /// </summary>
        private void objSignInProcess_OnProgressComplated(object sender, EventArgs e)
        {
        }

        private void objSignInProcess_OnProgressWork(object sender, EventArgs e)
        {
            SignInProcess();
        }

        /// <summary>
        /// Returns true only when the server reports that the selected company needs a reindex. It
        /// reads the Code column of the first selected grid row, resolves it to m_iCompanyId as a
        /// side effect, and keeps the server message in m_strErrorMsg. No selection, or any
        /// exception, yields false; an exception's text goes to SetErrorLabel.
        /// </summary>
        bool CheckReindexVersion()
        {
            try
            {
                if (tgvCompanyList.SelectedRowIndex == null)
                    return false;

                string CompCode = Convert.ToString(tgvCompanyList.GetText(tgvCompanyList.SelectedRowIndex[0], "Code"));

                m_iCompanyId = GetCompanyId(CompCode);
                Output objOutput = Connection.CallServeRequest(ServiceType.DBMnt, DbMntMethods.IsReindexVersion, m_iCompanyId);
                m_strErrorMsg = objOutput.Message;
                return (bool)objOutput.ReturnData;

            }
            catch (Exception e)
            {
                if (!SetErrorLabel(e.Message))
                    return false;
            }

            return false;
        }
        /// <summary>
        /// Runs the reindex on the server for m_iCompanyId and leaves the outcome in fields read by
        /// the completion handler. objErrorInfo is taken from ReturnData, and bReindexed is cleared
        /// when no ErrorInfo came back. strReindexCompleted gets the server message when it is
        /// non-empty.
        /// </summary>
        private void objucPGReindex_OnProgressWork(object sender, EventArgs e)
        {
            Output objOutput = Connection.CallServeRequest(ServiceType.DBMnt, DbMntMethods.ReindexProcess, 1, 0, this.m_iCompanyId);
            objErrorInfo = (ErrorInfo)objOutput.ReturnData;
            if (objErrorInfo == null)
            {
                bReindexed = false;
                return;
            }
            if (objOutput.Message.Length > 0)
            {
                strReindexCompleted = objOutput.Message;
                return;
            }
        }

        /// <summary>
        /// Decides whether to go on to sign in, in this order: no ErrorInfo signs in; errors listed
        /// in ErrorInfo open wndErrorInfo and stop; bReindexed false signs in; an empty message
        /// signs in. Otherwise the message is shown as a reindex error and sign-in does not happen.
        /// </summary>
        private void objucPGReindex_OnProgressComplated(object sender, EventArgs e)
        {
            tbForgotPwd.Visibility = Visibility.Visible;
            if (objErrorInfo == null)
            {
                SignInProcess();
                return;
            }

            if (objErrorInfo.Errors != null && objErrorInfo.Errors.Length > 0)
            {
                wndErrorInfo objWndErrorInfo = new wndErrorInfo();
                objWndErrorInfo.DataContext = objErrorInfo;
                objWndErrorInfo.ShowDialog();
                // The "Error" marker stays in strReindexCompleted; the final check below skips the
                // message box whenever it holds that marker.
                strReindexCompleted = "Error";
                return;
            }

            if (!bReindexed)
            {
                SignInProcess();
                return;
            }

            if (strReindexCompleted.Length == 0)
            {
                SignInProcess();
                return;
            }

            if (strReindexCompleted != "Error")
                FMessageBox.Show(strReindexCompleted, GlobalPref.GetResourceValueResx("ErrorinReindex"));
        }


        #region POS EnableChkeck

        /// <summary>
        /// Fetches outlet-tab preferences for OutletID from the POS service at
        /// GlobalPref.PosEndPoint, using GlobalPref.CompId and an empty access token. On success it
        /// also caches DontAllowUserOnDeffMach in m_bDontAllowUserOnDeffMach; any other
        /// acknowledgement returns a fresh, empty PreferencesOutletTabMain. An exception is shown
        /// in a message box, logged to LoginLog.txt when bWriteLog is set, and yields null, so
        /// callers see either null or an empty object on failure.
        /// </summary>
        PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID)
        {
            PreferencesPostingTab objPref = new PreferencesPostingTab();
            Preferences objPreferences = new Preferences();

            EndpointAddress MeEndPoint = new EndpointAddress(GlobalPref.PosEndPoint);
            ResponsePreferences objSevPreferences = new ResponsePreferences();
            RequestPreferences objReqPreferences = new RequestPreferences();
            PreferencesOutletTabMain objRetPref = new PreferencesOutletTabMain();

            PosServicesClient Client = new PosServicesClient("wsHttpPos", MeEndPoint);
            Client.Open();
            try
            {
                objPreferences.OutletId = OutletID;
                objReqPreferences.AccessToken = string.Empty;
                objReqPreferences.CompanyID = GlobalPref.CompId;
                objReqPreferences.Preference = objPreferences;
                objSevPreferences = Client.GetOutletTabPrefsByOutletID(objReqPreferences);

                if (objSevPreferences.Acknowledge == AcknowledgeType.Success)
                {
                    objRetPref = objSevPreferences.Preference.PrefOutletTab;
                    m_bDontAllowUserOnDeffMach = objSevPreferences.Preference.PrefOutletTab.OutletGeneralTab.DontAllowUserOnDeffMach;
                }

                Client.Close();

                return objRetPref;
            }
            catch (Exception exe)
            {
                FMessageBox.Show(exe.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                if (bWriteLog)
                {
                    FConvert.LogFile("LoginLog.txt", "GetOutletsTabPreferences:" + exe.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Clears the password and sets outlet and counter to -1. The remember boxes are reset only
        /// when the company is not the default one, because ticking the default-company box keeps
        /// them ticked.
        /// </summary>
        void SetBlankRemember()
        {
            txtPWD.Password = "";
            if (chkIsDefaultCompany.IsChecked == false)
            {
                chkRememberme.IsChecked = false;
                chkRemembermyPWD.IsChecked = false;
            }
            optOutlet.SelectedID = -1;
            optCounter.SelectedID = -1;
        }

        /// <summary>
        /// Reads the field sUserName, not the text box. With a user name it asks the server for
        /// that user's alternate language and POS data under the MobilePOS AssignUserUnqueID
        /// preference and sets bPOSUserChecked. Without one it stores an empty
        /// AlterLanguageAndPosUser and clears the flag. Callers test the stored result for null.
        /// </summary>
        void CheckforPOS()
        {
            if (sUserName.Length > 0)
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetAlternateLanguageSetByUser, m_iCompanyId, sUserName, (int)PreferenceCategories.MobilePOS, (int)PreferenceSubCategories.AssignUserUnqueID);
                m_strErrorMsg = objOutput.Message;
                m_objAlterLanguageAndPosUser = (AlterLanguageAndPosUser)objOutput.ReturnData;
                bPOSUserChecked = true;
            }
            else
            {
                bPOSUserChecked = false;
                m_objAlterLanguageAndPosUser = new AlterLanguageAndPosUser();
            }
        }

        /// <summary>
        /// Prefills language, outlet and counter for the current company and user. The POS screen
        /// is reset with 0 before anything else, so an early return or an exception leaves it in
        /// that state. SetNewRecentDtls runs before the MAC-address lookup, so a counter bound to
        /// this machine overrides the remembered one.
        /// </summary>
        void GetAlternateLanguageSetByUser()
        {
            try
            {
                ShowPosEnableScreen(0);

                if (cmbRecentCompanies.SelectedValue == null)
                    return;

                CheckforPOS();

                if (m_objAlterLanguageAndPosUser != null)
                {
                    ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                    Application.Current.Properties["UserAlternateLanguageId"] = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                    // The user's alternate language goes into the combo only when the most recent
                    // company entry stores 0 as its alternate language.
                    if (objRecentCompanyWrapper.RecentCompanyList.Count > 0 && objRecentCompanyWrapper.RecentCompanyList[0].AlternateLanguageId == 0)
                        cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;

                    // Limits the outlet picker to outlets of this user id.
                    optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
                }
                SetNewRecentDtls();


                // The machine lookup applies only to user ids above 1 whose PrefValMacAddr is 1.
                // The server maps this machine's MAC address to an outlet in ID and a counter in
                // Tag. The counter filter is narrowed to that outlet and user before the counter
                // is set, and the counter picker is then disabled.
                if (m_objAlterLanguageAndPosUser != null && m_objAlterLanguageAndPosUser.UserId > 1 && m_objAlterLanguageAndPosUser.PrefValMacAddr == 1)
                {
                    string sMacAddress = FConvert.GetMacAddress();

                    IdNamePair t = (IdNamePair)Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetOutletCounterByMacAdd, m_iCompanyId, sMacAddress, m_objAlterLanguageAndPosUser.UserId).ReturnData;
                    if (t != null)
                    {
                        optOutlet.SelectedID = t.ID;
                        optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                        optCounter.SelectedID = Convert.ToInt32(t.Tag);
                        optCounter.IsEnabled = false;
                    }
                }

            }
            catch (Exception e)
            {
                SetErrorLabel(e.Message);
            }
        }

        /// <summary>
        /// Same MAC-address lookup as the end of GetAlternateLanguageSetByUser. The parameter hides
        /// the field of the same name, so the method works on whatever object is passed in.
        /// </summary>
        void MacAdddressSelection(AlterLanguageAndPosUser m_objAlterLanguageAndPosUser)
        {
            if (m_objAlterLanguageAndPosUser != null && m_objAlterLanguageAndPosUser.UserId > 1 && m_objAlterLanguageAndPosUser.PrefValMacAddr == 1)
            {
                string sMacAddress = FConvert.GetMacAddress();

                IdNamePair t = (IdNamePair)Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetOutletCounterByMacAdd, m_iCompanyId, sMacAddress, m_objAlterLanguageAndPosUser.UserId).ReturnData;
                if (t != null)
                {
                    optOutlet.SelectedID = t.ID;
                    optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                    optCounter.SelectedID = Convert.ToInt32(t.Tag);
                    optCounter.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Restores login details from arrRecentCompanyList. An entry must have RememberMe equal to
        /// the trimmed user name (case-sensitive) and the code in m_SelectCompanyCode. On a hit it
        /// restores login details, and also the outlet and counter when the entry matches the
        /// company chosen in cmbRecentCompanies. On a miss it blanks the fields and clears the user
        /// name too. Nothing happens while no grid row is selected.
        /// </summary>
        void SetRecentDtls()
        {
            string UN = txtUserName.Text.Trim();
            if (tgvCompanyList.SelectedRowIndex != null)
            {
                if (arrRecentCompanyList.Where(p => p.RememberMe == UN && p.CompanyCode == m_SelectCompanyCode).ToArray().Length > 0)
                {
                    var Rows = arrRecentCompanyList.Where(p => p.RememberMe == UN && p.CompanyCode == m_SelectCompanyCode).First();

                    SetLoginRememberDtls(Rows);

                    if (m_objAlterLanguageAndPosUser != null)
                    {
                        if (Rows.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode)
                        {
                            optOutlet.SelectedID = Rows.OutletId;
                            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                            optCounter.SelectedID = Rows.CounterId;
                        }
                    }

                }

                else
                {
                    SetBlankRemember();
                    txtUserName.Text = "";
                }

            }

        }


        /// <summary>
        /// Restores remembered details from RecentLoginList, matching the user name
        /// case-insensitively and skipping entries that have none. Example: a stored "Admin"
        /// matches a typed "admin". Unlike SetRecentDtls, a miss keeps the typed user name and
        /// blanks only the rest. Nothing happens while no grid row is selected.
        /// </summary>
        void SetNewRecentDtls()
        {
            string UN = txtUserName.Text.Trim();
            if (tgvCompanyList.SelectedRowIndex != null)
            {
                if (objRecentCompanyWrapper.RecentLoginList != null && objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() && p.CompanyCode == m_SelectCompanyCode).ToArray().Length > 0)
                {
                    var Rows = objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() && p.CompanyCode == m_SelectCompanyCode).First();

                    SetNewLoginRememberDtls(Rows);

                    if (m_objAlterLanguageAndPosUser != null)
                    {
                        if (Rows.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode)
                        {
                            optOutlet.SelectedID = Rows.OutletId;
                            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                            optCounter.SelectedID = Rows.CounterId;
                        }
                    }

                }
                else
                {
                    SetBlankRemember();

                }
            }
        }

        /// <summary>
        /// Reads the MobilePOS AssignUserUnqueID value from the company preferences kept in the
        /// application properties.
        /// </summary>
        int GetMacAddressfromPref()
        {
            int Mac_Add = global::Focus.TranSettings.DataStructs.Preference.GetValue(
          Application.Current.Properties["Preference"] as TranSettings.DataStructs.CompanyPreferences, TranSettings.DataStructs.PreferenceCategories.MobilePOS,
          (int)PreferenceSubCategories.AssignUserUnqueID); 

            return Mac_Add;
        }

        #endregion


        /// <summary>
        /// While Caps Lock is on, every key, Enter included, only shows the warning; Enter signs in
        /// only with Caps Lock off. Any other key with Caps Lock off hides the warning.
        /// </summary>
        private void txtPWD_KeyDown(object sender, KeyEventArgs e)
        {
           

                if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
                {
                    lblCaptionOn.Text = GlobalPref.GetResourceValueResx("lbCapsLockOn");
                    lblCaptionOn.Visibility = Visibility.Visible;
                }
                else
                {
                    if (e.Key == Key.Enter)
                    {
                        btnSignIn_Click(null, null);
                    }
                    else
                    {
                        lblCaptionOn.Visibility = Visibility.Collapsed;
                    }
                }
           
           
        }
        #endregion
        #region IsDefault checked
        /// <summary>
        /// Forces both remember boxes on and enables them only when the sender is unchecked. In
        /// this Checked event they therefore end up ticked and locked.
        /// </summary>
        private void chkIsDefaultCompany_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox objCheckBox = sender as CheckBox;
            chkRememberme.IsChecked = chkRemembermyPWD.IsChecked = true;
            chkRememberme.IsEnabled = chkRemembermyPWD.IsEnabled = !(bool)objCheckBox.IsChecked;
        }
        #endregion


        #region Restore
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            wndRestore newWindow = new wndRestore();
            newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            newWindow.Title = GlobalPref.GetResourceValueResx("lbRestoreCompany");
            newWindow.Width = this.Width;
            newWindow.Height = this.Height;
            newWindow.ShowInTaskbar = false;
            newWindow.ShowDialog();
            // A returned company code reloads the list from GetAllCompanies for that code and
            // selects its first company. Every credential and remember setting is then cleared, so
            // the user must sign in again.
            if (newWindow.CompanyCode != null && newWindow.CompanyCode.Length > 0)
            {
                CompanyList[] arrCompanyList = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetAllCompanies, newWindow.CompanyCode, true, 0).ReturnData;
                LoadCompaniesList(arrCompanyList);
                cmbRecentCompanies.SelectedValue = arrCompanyList[0].Code;
                chkIsDefaultCompany.IsChecked = false;
                chkRememberme.IsChecked = false;
                txtUserName.Text = "";
                chkRemembermyPWD.IsChecked = false;
                txtPWD.Password = "";
            }
        }
        #endregion
        #region Server Setting
        /// <summary>
        /// Opens server settings filled from the saved settings. Only an OK result with the
        /// company-server option checked reloads the company list. If the dialog also deleted the
        /// recent-company file, the in-memory recent list, credentials, combos and remember boxes
        /// are cleared to match.
        /// </summary>
        private void btnServerSetting_Click(object sender, RoutedEventArgs e)
        {

            ServerSettingDetails objServerSetting = new ServerSettingDetails();

            WndServerSettings objWmdServerSetting = new WndServerSettings(objServerSetting.GetServerSettingDtls());
            objWmdServerSetting.Width = this.Width;
            objWmdServerSetting.Height = this.Height;

            if ((bool)objWmdServerSetting.ShowDialog() && objWmdServerSetting.IsCompanyServerChecked)
            {
                LoadCompaniesList(null);

                if (objWmdServerSetting.IsRecentComapnyFileDelete)
                {
                    arrRecentCompanyList = new List<RecentCompanyList>();
                    txtUserName.Text = txtPWD.Password = "";


                    // The language handler is detached while the combos are set to null, so the
                    // reset does not run cmbLanguage_SelectionChanged; it is reattached right
                    // after.
                    cmbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);

                    cmbLanguage.SelectedValue = cmbAlterLanguage.SelectedValue = cmbRecentCompanies.SelectedValue = null;

                    cmbLanguage.SelectionChanged += new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                    chkRememberme.IsChecked = chkRemembermyPWD.IsChecked = false;

                }
            }
        }
        #endregion

        public RecentCompanyList AccessRecentCompanyList { get; set; }

        /// <summary>
        /// Confirms a company choice: the combo selection, or else the first recent company. With
        /// neither, the window stays open. A chosen entry is exposed through
        /// AccessRecentCompanyList, and the window closes with DialogResult true.
        /// </summary>
        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            if (cmbRecentCompanies.SelectedItem == null)
                AccessRecentCompanyList = arrRecentCompanyList.FirstOrDefault();

            else
                AccessRecentCompanyList = cmbRecentCompanies.SelectedItem as RecentCompanyList;

            if (AccessRecentCompanyList == null)
                return;
            DialogResult = true;
            this.Close();

        }

        #region Forgot password
        /// <summary>
        /// Emails the user their stored password. The server returns an array: index 0 holds the
        /// SMTP settings, index 1 the recipient address (kept in UserId), and index 2 the stored
        /// password. That password is decrypted for the message, or written as Blank when empty. A
        /// missing address stops with an error; a null ErrorMessege from SendEmail counts as sent.
        /// </summary>
        private void hlnkForgotPwd_Click(object sender, RoutedEventArgs e)
        {
            if (txtUserName.Text.Trim().Length == 0)
            {

                FMessageBox.Show(GlobalPref.GetResourceValueResx("Enterusername"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Utilities objUtilities = new Utilities();
            Object[] objReturn;
            FMailMesseges objFMessages = new FMailMesseges();
            SMTPSettings objSMTPSettings = new SMTPSettings();

            objReturn = (Object[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetPasswordByUserName,
                13,
                txtUserName.Text.Trim(),
                m_iCompanyId).ReturnData;

            SMTPSettings retSMTPSettings = (SMTPSettings)objReturn[0];

            if (objReturn[1] == null)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEmailnotfoundfor") + " ' " + txtUserName.Text.Trim() + " '", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string UserId = objReturn[1].ToString();

            objFMessages.FromEmail = retSMTPSettings.FromUserName;

            objFMessages.TO = new string[] { UserId };
            objFMessages.Subject = GlobalPref.GetResourceValueResx("lbRecoveryofPassword");

            string UserName = txtUserName.Text.Trim();

            // The body has two lines: a greeting with the user name, then the password text.
            string EMsg = string.Format("{0} {1}\r\n                    {2} {3}"
            , GlobalPref.GetResourceValueResx("lbDear"), UserName
            , GlobalPref.GetResourceValueResx("msgYourpasswordis")
            , (objReturn[2].ToString().Length == 0) ? " Blank" : Encryption.Decrypt(objReturn[2].ToString()));

            objFMessages.Messege = EMsg;

            SentMessege objSentMessege = objUtilities.SendEmail(objFMessages, retSMTPSettings);
            if (objSentMessege.ErrorMessege == null)
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPasswordhasbeensendtoyourregisteredEmail"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            else
                FMessageBox.Show(objSentMessege.ErrorMessege, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        private void ShowAllCompanyinRecentCombo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #region ShowshortcutForm_LLC
        /// <summary>
        /// The company list opens only when the LogOut application property is false.
        /// </summary>
        private void ShowCompanyList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!((bool)Application.Current.Properties["LogOut"]))
                ShowCompanyList();
        }
        private void ShowProtectedCompanyList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ShowRecentCompanyinRecentCombo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shortcuts are told apart by the command's Text: 1 signs in and 2 cancels. 3 to 5 open
        /// create, restore and server settings, and act only when the window width is not 470.
        /// </summary>
        private void Execute_LoginShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            switch (((RoutedUICommand)e.Command).Text)
            {
                case "1":
                    btnSignIn_Click(null, null);
                    break;

                case "2":
                    btnCancel_Click(null, null);
                    break;

                case "3":
                    if (this.Width != 470d)
                        btnCreate_MouseLeftButtonDown(null, null);
                    break;

                case "4":
                    if (this.Width != 470d)
                        btnRestore_MouseLeftButtonDown(null, null);
                    break;

                case "5":
                    if (this.Width != 470d)
                        btnServerSetting_MouseLeftButtonDown(null, null);
                    break;
            }
        }
        #endregion

        private void txtUserName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter, on key release in the user name box, signs in just as the button does.
            if (e.Key == Key.Enter)
            {
                btnSignIn_Click(null, null);
            }
        }
    }
}

/*
 * Runs a POS sign-in popup. The user has a company preselected from the first recent-company entry
 * or picks one through wndLoginScreen, then types an access code with the on-screen keypad or the
 * keyboard. Ok or Enter goes to ReindexingProcess, which consumes a one-shot Reindex registry flag
 * and otherwise calls SignInProcess. SignInProcess validates the code with the Security service,
 * loads language, POS-user, company, outlet/counter and business-day data from the server, and
 * publishes them in Application.Current.Properties. m_iCompanyId, set when a company is chosen,
 * and objUserStatus, set by CheckCredentials, are shared state that later steps read, so the order
 * of calls matters.
 */
using FCommon = Focus.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using FControls;
using FConnection = Focus.Conn.Connection;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Company.DataStructs;
using Focus.Security.DataStructs;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Pos.BusinessObjects;
using System.Security.Cryptography;
using Focus.Security.UI;
using Focus.CoreTransaction.UI.PosService;
using System.ServiceModel;
using Microsoft.Win32;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndposlogin.xaml
    /// </summary>
    public partial class wndPOSLogin : FPopupWindow
    {
        public event OpenLoginFromPOSLogin OnLoginOpenFromPOSLogin;
        /// <summary>
        /// Current company entry; its code, caption and names are read during sign-in, and
        /// SignInProcess may replace it with a remembered entry.
        /// </summary>
        RecentCompanyList m_objRecentCompanyList;
        /// <summary>
        /// Every recent company passed to the constructor; SignInProcess narrows this field to
        /// entries whose RememberMe is not null.
        /// </summary>
        List<RecentCompanyList> m_arrAllRecentCompanies;
        /// <summary>
        /// Result of CheckCredentials for the current attempt; CheckforPOS sends its LoginName, so
        /// it must be set first.
        /// </summary>
        LoginStruct objUserStatus;
        /// <summary>
        /// Id decoded from the selected company's code by GetCompanyId; it stays 0 until a company
        /// is selected, and SignInProcess refuses to finish with 0.
        /// </summary>
        int m_iCompanyId = 0;
        /// <summary>
        /// Holds the Message of the most recent server Output; each call overwrites it.
        /// </summary>
        string m_strErrorMsg = string.Empty;
        /// <summary>
        /// Filled by CheckforPOS; SignInProcess stops when it is null and reads PosUser, UserId and
        /// PrefValMacAddr from it.
        /// </summary>
        AlterLanguageAndPosUser m_objAlterLanguageAndPosUser;
        /// <summary>
        /// Evaluated once when the window is built; it gates every AccessLogin.txt trace line.
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();

        public wndPOSLogin(List<RecentCompanyList> objRecentCompany)
        {
            InitializeComponent();
            m_arrAllRecentCompanies = objRecentCompany;
            btn1.HorizontalContentAlignment = HorizontalAlignment.Right;
            // The first entry, if any, becomes the selection that FPopupWindow_Loaded shows; an
            // empty list leaves no company until one is picked through the link.
            if (objRecentCompany.Count > 0)
            {
                m_objRecentCompanyList = objRecentCompany[0];
            }
        }

        /// <summary>
        /// Get the company id for company code
        /// </summary>
        /// <param name="sCompCode"></param>
        /// <returns></returns>
        public static int GetCompanyId(string sCompCode)
        {
            // Base-36 digit alphabet: a character's index is its value, so 0-9 and uppercase A-Z
            // map to 0-35, and any other character gives IndexOf -1.
            string sInitialDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int iBase = 36; char[] arr = sCompCode.ToCharArray();
            // Reversing puts the least significant character first, so index i is the power of 36.
            // Example: "1Z" reverses to "Z1", giving 35*1 + 1*36 = 71. An empty code returns 0.
            Array.Reverse(arr);
            int iCid = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                int iCh = sInitialDigits.IndexOf(arr[i]);
                // Math.Pow yields a double that Convert.ToInt32 rounds. It throws
                // OverflowException when a single term exceeds Int32, as a nonzero seventh
                // character does (36^6 is above int.MaxValue).
                iCid += Convert.ToInt32(iCh * Math.Pow(iBase, i));
            }
            return iCid;
        }

        /// <summary>
        /// Animatable Button Click Event      
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnimatableButton_Click(object sender, RoutedEventArgs e)
        {
            // All keypad buttons share this handler, and the button's Name selects the action.
            // Every button other than Clear and Ok appends its Content to the access code.
            Button btn = sender as Button;
            string strName = btn.Name.ToString();

            switch (strName)
            {
                case "btnLoginClear": txtAccessName.Password = ""; break;
                // Ok takes the same entry point as Enter in txtAccessName_KeyUp.
                case "btnLoginOk": ReindexingProcess(); break;
                // The PasswordBox text is rebuilt with the digit added at the end, not inserted at
                // the caret.
                default: txtAccessName.Password = txtAccessName.Password + btn.Content.ToString(); break;
            }
        }


        /// <summary>
        /// Get Company Language Details      
        /// </summary>
        /// <param name="iCompanyId"></param>
        private LanguageDetails getLanguagesDetails(int iCompanyId)
        {
            try
            {
                // Requests GetLanguageCount for GlobalPref.CompId. ReturnData is cast to
                // LanguageDetails, so a payload of another type throws and lands in the catch
                // below.
                Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetLanguageCount, GlobalPref.CompId });
                m_strErrorMsg = objOutput.Message;
                return (LanguageDetails)objOutput.ReturnData;
            }
            catch (Exception objException)
            {
                // Prefers the inner exception's message when one is wrapped. Returning null makes
                // SignInProcess skip storing LanguageCount.
                FMessageBox.Show(objException.InnerException != null ? objException.InnerException.Message : objException.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Method to check the AccessCode on Login
        /// </summary>
        /// <param name="AccessCode"></param>
        /// <param name="iCompanyID"></param>
        private LoginStruct CheckCredentials(String AccessCode, int iCompanyID)
        {
            // Returned unchanged when the service reports a message or the call throws, so the
            // caller then sees whatever Status a freshly constructed LoginStruct carries.
            LoginStruct objLogin = new LoginStruct();
            try
            {
                Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Security, new object[] { SecurityMethods.ValidateUser, AccessCode, iCompanyID });
                m_strErrorMsg = objOutput.Message;

                // A non-empty Message counts as rejection: it is shown, and ReturnData is ignored.
                if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
                {                           
                        FMessageBox.Show(m_strErrorMsg, Title, MessageBoxButton.OK, MessageBoxImage.Information);                  
                }
                else { objLogin = (LoginStruct)objOutput.ReturnData; }
                return objLogin;
            }
            catch (Exception objException)
            {
                // The exception is shown but not rethrown; SignInProcess carries on with the
                // unfilled LoginStruct.
                FMessageBox.Show(objException.Message, Title);
            }
                return objLogin;
        }
        public bool LoginWindows
        { get; set; }

        private void LinkCustomize_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reuses the full login screen as a company picker; it is shown only when it reports
            // IsShowWindow and is not already Success.
            wndLoginScreen objLoginScreen = new wndLoginScreen(false, true);
            if (objLoginScreen.IsShowWindow && !objLoginScreen.Success)
            {
                if ((bool)objLoginScreen.ShowDialog())
                {
                    // Adopts the chosen entry and, as on load, publishes its decoded id as CompId
                    // and resets IsPosUser to 0.
                    m_objRecentCompanyList = objLoginScreen.AccessRecentCompanyList;
                    txtCompanyName.Text = m_objRecentCompanyList != null ? m_objRecentCompanyList.Caption : txtCompanyName.Text;
                    Application.Current.Properties["CompId"] = m_iCompanyId = GetCompanyId(m_objRecentCompanyList.CompanyCode);
                    Application.Current.Properties["IsPosUser"] = 0;
                }
            }
        }

        private void LinkCustomize_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs only when the constructor found a first entry; otherwise m_iCompanyId stays 0
            // until the user picks a company.
            if (m_objRecentCompanyList != null)
            {
                txtCompanyName.Text = m_objRecentCompanyList.Caption;
                // CompId is published before sign-in. IsPosUser starts at 0 and is raised only
                // later, for POS users.
                Application.Current.Properties["CompId"] = m_iCompanyId = GetCompanyId(m_objRecentCompanyList.CompanyCode); 
                Application.Current.Properties["IsPosUser"] = 0;                
            }
            // Focusing the access box lets typing and Enter work at once; clearing it discards any
            // code left from an earlier showing.
            txtAccessName.Focusable = true;
            txtAccessName.Focus();
            txtAccessName.Password = "";
        }

        private void ReindexingProcess()
        {
            bool boolReindexingProcess = false;
            // Reindex is a one-shot flag: a value named Reindex under HKLM\Software\Focus.
            string RegistryPath = @"Software\Focus";
            RegistryKey regKey = null;
            try
            {
                // The key is opened writable because the flag is deleted once found. The default
                // view is tried first, then the 32-bit view, so a 64-bit process also finds a key
                // written under WOW6432Node.
                regKey = Registry.LocalMachine.OpenSubKey(RegistryPath, true);
                if (regKey == null)
                {
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    regKey = regKey.OpenSubKey(RegistryPath, true);
                }
            }
            catch (System.Security.SecurityException)
            {
                // Without permission to open the key, the flag is treated as absent and sign-in
                // proceeds.
                regKey = null;
            }

            if (regKey != null)
            {
                // The value name must match exactly (ordinal, case-sensitive). Because it is
                // deleted before any reindex starts, the flag triggers at most one reindex.
                foreach (String sValueName in regKey.GetValueNames())
                {
                    if (sValueName.Equals("Reindex"))
                    {
                        boolReindexingProcess = true;
                        regKey.DeleteValue("Reindex");
                        break;
                    }
                }
                regKey.Close();
            }
            
            
            // When the flag was found, a reindex progress control is started, and SignInProcess is
            // not called on this path.
            if (boolReindexingProcess)
            {
                ucProgressControl objucPGReindex = new ucProgressControl();
                objucPGReindex.Type = ProgressType.Reindex;
                objucPGReindex.PlacementTarget = this;
                objucPGReindex.OnProgressWork += new FProgress(objucPGReindex_OnProgressWork);
                objucPGReindex.OnProgressComplated += new FProgress(objucPGReindex_OnProgressComplated);

                objucPGReindex.StartProgress();
            }
            else
            {
            SignInProcess();
            }
        }

        private void objucPGReindex_OnProgressComplated(object sender, EventArgs e)
        {
        }

        private void objucPGReindex_OnProgressWork(object sender, EventArgs e)
        {
        }

        private void CheckforPOS()
        {

            // Sends the company id, the validated user's LoginName, and the login access-log and
            // POS-login MAC preference codes. Unlike the other helpers, this one lets exceptions
            // reach SignInProcess's outer catch.
            Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetLanguageAndPOSuser, m_iCompanyId, objUserStatus.LoginName, (int)AccessLog.Login, (int)MACAddressTablePreferences.UserPosLogin });
            m_strErrorMsg = objOutput.Message;
            // A null ReturnData is how SignInProcess detects that this lookup failed.
            m_objAlterLanguageAndPosUser = (AlterLanguageAndPosUser)objOutput.ReturnData;


        }

        private bool PosUserValidation()
        {
            if ((m_objRecentCompanyList.OutletId > 0) && (m_objRecentCompanyList.CounterId > 0))
            { return true; }
            else
            { return false; }
        }


        private void SignInProcess()
        {
            #region DebugingLOG  

            if (bWriteLog)
            {
                // When logging is on, each server step is bracketed by start and end lines in
                // AccessLogin.txt.
                FConvert.LogFile("AccessLogin.txt", "SignInProcess start");
            }
            #endregion
            try
            {



                #region CHECKCOMPANY
                // Checks run in this order: company, access code, then the server check. Each
                // failure shows a message and returns with the window still open.
                if (txtCompanyName.Text.Trim().Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelecttheCompany"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (txtAccessName.Password.Trim().Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgenteraccesscode"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The company id comes from the decoded code of the selected entry, not from the
                // text box.
                objUserStatus = CheckCredentials(txtAccessName.Password.Trim(), m_iCompanyId);

                // UserId and SessionId are stored before the status is checked, so they hold this
                // attempt's values even for a rejected login; GetCompanyDetails later reads UserId
                // from here.
                Application.Current.Properties["UserId"] = objUserStatus.iLoginId;
                Application.Current.Properties["SessionId"] = objUserStatus.SessionId;


                // Statuses other than Success and ChangePassword stop here. ChangePassword stops
                // only on the last attempt and otherwise continues with the session block below
                // skipped. Success with bChangePassword set opens wndChangePWD and stops.
                if (objUserStatus.Status != LoginStatus.Success && objUserStatus.Status != LoginStatus.ChangePassword)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgUsernotFound"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (objUserStatus.Status == LoginStatus.ChangePassword)
                {
                    if (objUserStatus.bLastAttempt == true)
                    {                       
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLastAttempt"));
                        return;
                    }
                }
                else {

                    if (objUserStatus.bChangePassword == true)
                    {
                        // ShowDialog blocks until the change-password window closes; sign-in then
                        // returns without closing this window, so the user must sign in again.
                        new System.Windows.Window() { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, Width = 400, Height = 220, Content = new wndChangePWD(false, GlobalPref.GetResourceValueResx("AGK_focusnetcom"), GlobalPref.GetResourceValueResx("AGK_Focusdev15"), 0) }.ShowDialog();
                        return;
                    }
                }






                CompanyStruct objComp;
                // Session properties are filled only for a Success login; a ChangePassword login
                // reaches the POS checks without them.
                if ((objUserStatus.Status != LoginStatus.ChangePassword))
                {
                    #region DebugingLOG                   
                    if (bWriteLog)
                    {
                        FConvert.LogFile("AccessLogin.txt", "getLanguagesDetails() start");
                    }
                    #endregion

                    LanguageDetails arrLanguage = getLanguagesDetails(m_iCompanyId);

                    #region DebugingLOG                    
                    if (bWriteLog)
                    {
                        FConvert.LogFile("AccessLogin.txt", "getLanguagesDetails() end");
                    }
                    #endregion

                    // LanguageCount keeps its earlier value when the language call failed and
                    // returned null.
                    if (arrLanguage != null) { Application.Current.Properties["LanguageCount"] = arrLanguage.iLanguageCount; }

                    Application.Current.Properties["CalendarType"] = objUserStatus.objCalType;

                    Application.Current.Properties["UserVals"] = objUserStatus.arrUserVals;

                    Application.Current.Properties["CompId"] = m_iCompanyId;

                    Application.Current.Properties["UserName"] = objUserStatus.LoginName;

                    // Entries without RememberMe are dropped first so the ToUpper comparison below
                    // never meets a null RememberMe.
                    m_arrAllRecentCompanies = m_arrAllRecentCompanies.Where(p => p.RememberMe != null).ToList();
                    // When a remembered entry for this login abbreviation matches the selected
                    // company code, that matching entry becomes the current company. Its names
                    // are then used for CompName and the status bar.
                    RecentCompanyList objRememberedCompany = m_arrAllRecentCompanies.FirstOrDefault(p => p.RememberMe.ToUpper() == objUserStatus.strLoginAbbr.ToUpper() && p.CompanyCode == m_objRecentCompanyList.CompanyCode);
                    if (objRememberedCompany != null)
                    {
                        m_objRecentCompanyList = objRememberedCompany;
                    }
                    Application.Current.Properties["CompName"] = m_objRecentCompanyList.CompanyName;

                    Application.Current.Properties["CompStatusBarTitle"] = m_objRecentCompanyList.Caption;

                    Application.Current.Properties["LogId"] = objUserStatus.iLogId;

                    Application.Current.Properties["LoginAbbr"] = objUserStatus.strLoginAbbr;
                }

                #region DebugingLOG                  
                if (bWriteLog)
                {
                    FConvert.LogFile("AccessLogin.txt", "CheckforPOS start");
                }
                #endregion

                // Must follow CheckCredentials, because it sends objUserStatus.LoginName.
                CheckforPOS();
                // A failed POS lookup is reported with the select-company message, and the window
                // stays open.
                if (m_objAlterLanguageAndPosUser == null)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelecttheCompany"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                #region DebugingLOG                  
                if (bWriteLog)
                {
                    FConvert.LogFile("AccessLogin.txt", "CheckforPOS end");
                }
                #endregion

                // IsPosUser is overwritten only for a positive flag; otherwise it keeps the 0 set
                // when the company was selected.
                if (m_objAlterLanguageAndPosUser.PosUser > 0)
                {
                    Application.Current.Properties["IsPosUser"] = m_objAlterLanguageAndPosUser.PosUser;
                }
                // A chained assignment writes the user's language id into CurrentData and the
                // application properties in one step; the next line does the same for the
                // alternate language.
                Application.Current.Properties["LanguageId"] = global::Focus.TranSettings.DataStructs.CurrentData.@get().LanguageId = objUserStatus.iLanguageId;
                Application.Current.Properties["AlternateLanguageId"] = global::Focus.TranSettings.DataStructs.CurrentData.@get().AlternateLanguageId = objUserStatus.iAltLanguageId;

                // Runs after UserId is stored, which GetCompanyDetails reads; the request itself
                // uses GlobalPref.CompId.
                objComp = GetCompanyDetails(m_iCompanyId);
                Application.Current.Properties["OrgRegID"] = objComp.OrganizationId;
                Application.Current.Properties["ModulesImplemented"] = objComp.ModulesImplemented;
                Application.Current.Properties["CompanyLogo"] = objComp.CompanyLogo;
                Application.Current.Properties["Company"] = objComp;
                Application.Current.Properties["AccountingDate"] = objComp.FiscalPeriod;
                Application.Current.Properties["LocationId"] = objComp.LocationId;

                // A zero company id, or an empty code or name on the selected entry, stops sign-in
                // with msgValidCompany.
                if (m_iCompanyId == 0 || m_objRecentCompanyList.CompanyCode == string.Empty || m_objRecentCompanyList.CompanyName == string.Empty)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgValidCompany"));
                    return;
                }
                try
                {

                    int iOutletID = 0;
                    int iCounterID = 0;

                    // The machine's MAC address is sent only when the POS user id is above 1 and
                    // the MAC-check preference is set; every other user sends an empty string in
                    // its place.
                    if (m_objAlterLanguageAndPosUser != null && m_objAlterLanguageAndPosUser.UserId > 1 && m_objAlterLanguageAndPosUser.PrefValMacAddr == (int)FCommon.UserMacAddressPreferences.CheckMacAddress)
                    {
                        #region DebugingLOG                         
                        if (bWriteLog)
                        {
                            FConvert.LogFile("AccessLogin.txt", "GetOutletAndCounterByMacAddress start");
                        }
                        #endregion

                        String Mac = FConvert.GetMacAddress();
                        IdNamePair objIDnamePair = (IdNamePair)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetOutletAndCounterByMacAddress, GlobalPref.CompId, Mac, m_objAlterLanguageAndPosUser.UserId }).ReturnData;
                        if (objIDnamePair != null)
                        {
                            iOutletID = objIDnamePair.ID;
                            // The counter id travels in the pair's Tag and is converted with
                            // Convert.ToInt32; the outlet id is the pair's ID.
                            iCounterID = Convert.ToInt32(objIDnamePair.Tag);
                        }

                        #region DebugingLOG                          
                        if (bWriteLog)
                        {
                            FConvert.LogFile("AccessLogin.txt", "GetOutletAndCounterByMacAddress start");
                        }
                        #endregion

                    }

                    else
                    {
                        #region DebugingLOG                         
                        if (bWriteLog)
                        {
                            FConvert.LogFile("AccessLogin.txt", "GetOutletAndCounterByMacAddress when Macid ='' start");
                        }
                        #endregion

                        IdNamePair objIDnamePair = (IdNamePair)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetOutletAndCounterByMacAddress, GlobalPref.CompId, "", m_objAlterLanguageAndPosUser.UserId }).ReturnData;

                        iOutletID = objIDnamePair.ID;
                        iCounterID = Convert.ToInt32(objIDnamePair.Tag);

                        #region DebugingLOG                         
                        if (bWriteLog)
                        {
                            FConvert.LogFile("AccessLogin.txt", "GetOutletAndCounterByMacAddress when Macid ='' end");
                        }
                        #endregion
                    }

                    // CounterID is written before the mapping check and written again below.
                    Application.Current.Properties["CounterID"] = iCounterID;

                    // Both ids must be non-zero for POS and non-POS users alike; a MAC with no
                    // mapping leaves them 0 and stops here.
                    if ((iCounterID == 0 || iOutletID == 0))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_UserisNotMappedwiththisco"), Title);
                        return;
                    }
                    // Only POS users keep the resolved outlet and counter, and their names are
                    // stored as the ids' text. Other users have both reset to 0 even though they
                    // passed the mapping check.
                    if (m_objAlterLanguageAndPosUser.PosUser > 0)
                    {
                        Application.Current.Properties["OutletID"] = iOutletID;
                        Application.Current.Properties["OutletName"] = iOutletID.ToString();
                        Application.Current.Properties["CounterID"] = iCounterID;
                        Application.Current.Properties["CounterName"] = iCounterID.ToString();
                    }
                    else
                    {
                        Application.Current.Properties["OutletID"] = 0;
                        Application.Current.Properties["CounterID"] = 0;
                    }
                    #region DebugingLOG                      
                    if (bWriteLog)
                    {
                        FConvert.LogFile("AccessLogin.txt", "GetOutletsTabPreferences() start");
                    }
                    #endregion

                    // Outlet preferences come from the POS web service. When EODAppliesTo is 2,
                    // the Transaction service runs CheckUserBussinessDayClosing for this user,
                    // counter and company.
                    if (GetOutletsTabPreferences(iOutletID).OutletGeneralTab.EODAppliesTo == 2)
                    {
                        Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Transaction, new object[] { CoreTransactionsMethods.CheckUserBussinessDayClosing, m_objAlterLanguageAndPosUser.UserId, iCounterID, m_iCompanyId });
                        m_strErrorMsg = objOutput.Message;
                        string[] arrUser = ((string[])objOutput.ReturnData);

                        // The reply is a string array: element 0 must parse as a boolean, and
                        // false stops sign-in; element 1 is placed between the two resource texts
                        // of the message.
                        if (!Convert.ToBoolean(arrUser[0]))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDayinisdoneby") + " " + arrUser[1] + "," + GlobalPref.GetResourceValueResx("msguseronthiscounter"));
                            return;
                        }
                        #region DebugingLOG                      
                        if (bWriteLog)
                        {
                            FConvert.LogFile("AccessLogin.txt", "GetOutletsTabPreferences() en");
                        }
                        #endregion
                    }
                    // Company languages are fetched only while the property is null, so an array
                    // left from an earlier sign-in is reused.
                    if (Application.Current.Properties["CompanySupportedLanguages"] == null)
                    {
                        Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetCompanyLanguages, m_iCompanyId });
                        m_strErrorMsg = objOutput.Message;
                        AllLanguagues[] objCompLanguage = (AllLanguagues[])objOutput.ReturnData;

                        Application.Current.Properties["CompanySupportedLanguages"] = objCompLanguage;
                    }
                }
                catch (Exception objException)
                {
                    #region DebugingLOG
                    if (bWriteLog)
                    {
                        // Errors in the POS steps are logged and shown, and the window stays open.
                        FConvert.LogFile("AccessLogin.txt", objException.Message);
                    }
                    #endregion
                    FMessageBox.Show(objException.Message, Title);
                    return;
                }

                // Reached only when every check passed. LogOut is set, the master-list properties
                // are cleared to null, and DialogResult true tells the caller that sign-in
                // succeeded.
                Application.Current.Properties["LogOut"] = true;
                Application.Current.Properties["AccountMaster"] = null;
                Application.Current.Properties["AccountMasterRep"] = null;
                Application.Current.Properties["ProductMaster"] = null;
                Application.Current.Properties["ProductMasterRep"] = null;
                DialogResult = true;
                Close();

                #endregion


            }

            catch (Exception objException)
            {
                // Catches anything the inner steps let through, such as a failure in CheckforPOS,
                // and leaves the window open.
                FMessageBox.Show(objException.Message);
            }


        }

        private PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID)
        {

            Preferences objPOSPreferences = new Preferences();
            // Opens a WCF PosServicesClient on the wsHttpPos binding at GlobalPref.PosEndPoint for
            // one request carrying the outlet id, GlobalPref.CompId and an empty access token.
            EndpointAddress address = new EndpointAddress(GlobalPref.PosEndPoint);
            ResponsePreferences objRetPref = new ResponsePreferences();
            RequestPreferences objReqPrefs = new RequestPreferences();
            PreferencesOutletTabMain objPrefOutletTab = new PreferencesOutletTabMain();

            PosServicesClient PosClient = new PosServicesClient("wsHttpPos", address);
            PosClient.Open();
            try
            {
                objPOSPreferences.OutletId = OutletID;
                objReqPrefs.AccessToken = "";
                objReqPrefs.CompanyID = GlobalPref.CompId;
                objReqPrefs.Preference = objPOSPreferences;
                objRetPref = PosClient.GetOutletTabPrefsByOutletID(objReqPrefs);
                // Any acknowledgement other than Success returns an empty
                // PreferencesOutletTabMain. Null is returned only when the call throws, after the
                // error is shown.
                if (objRetPref.Acknowledge == global::Focus.CoreTransaction.UI.PosService.AcknowledgeType.Success)
                {
                    objPrefOutletTab = objRetPref.Preference.PrefOutletTab;
                }
                PosClient.Close();
                return objPrefOutletTab;



            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
        #region Get Cpompany Details
        /// <summary>
        /// Get cpompany Information
        /// </summary>
        /// <param name="iCompanyId"></param>
        private CompanyStruct GetCompanyDetails(int iCompanyId)
        {
            try
            {
                // UserId is read from the application properties, where SignInProcess stores it
                // after CheckCredentials, so this must run after that store.
                int iUserId = Convert.ToInt32(Application.Current.Properties["UserId"]);
                Output objOutput = (Output)FConnection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetCompanyInfo, GlobalPref.CompId, iUserId });
                m_strErrorMsg = objOutput.Message;
                return (CompanyStruct)objOutput.ReturnData;
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.InnerException != null ? objException.InnerException.Message : objException.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
        #endregion


        #region FOCUS V5.0 CODE

        private void txtAccessName_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the access box takes the same route as the Ok button.
            if (e.Key == Key.Return)
            {
                ReindexingProcess();
            }
        }

        #endregion
    }
}

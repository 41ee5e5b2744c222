/*
 * A sign-in window that lists companies, fills the language choosers for the chosen company,
 * checks the user's choices and POS outlet and counter, and sends the credentials to the server.
 * On a successful sign-in it writes session, company and language state into
 * Application.Current.Properties and CurrentData, saves the recent-company entry, closes with
 * DialogResult true and then runs the external modules meant for sign-in. m_objCompanyList, filled
 * by LoadCompaniesList, is shared state: GetLanguagesByCompanyId and onSuccessfullLogin both read
 * it, so it must be loaded before either runs. onSuccessfullLogin stores UserId before it calls
 * GetCompanyDetails, which reads that property back. Many errors go to SetErrorLabel, and the flow
 * stops only when it returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.ComponentModel.Design;

using Focus.Common.DataStructs;
using Focus.Company.UI;
using Focus.Company.DataStructs;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Security.DataStructs;
using Focus.Synchronization.DataStructs;
using FControls;
using Focus.Common;
using Focus.Pos.BusinessObjects;

using System.Security.Principal;
using System.IO;
using System.Net.Sockets;
using System.Reflection;


namespace Focus.Company.UI
{
	public partial class wndNewLogin : Window, INotifyPropertyChanged
	{
        /// <summary>
        /// Checking "remember my password" also checks "remember me", because onSuccessfullLogin
        /// saves the password only inside the remember-me branch.
        /// </summary>
        private void chkRemembermyPWD_Click(object sender, RoutedEventArgs e)
        {
            if (chkRemembermyPWD.IsChecked == true)
            {
                chkRememberme.IsChecked = true;
            }
        }

        #region GetCompanyDetails
        /// <summary>
        /// Asks the Master service for one company's details, using the UserId already stored in
        /// the application properties. The service message is kept in m_strErrorMsg. Any exception
        /// is shown in a message box, written to the log when bWriteLog is set, and turned into a
        /// null result.
        /// </summary>
        private CompanyStruct GetCompanyDetails(int iCompanyId)
        {
            try
            {
                int iUserId = Convert.ToInt32(Application.Current.Properties["UserId"]);
                Output objOutput = Conn.Connection.CallServeRequest(ServiceType.Master, new object[] { CompanyMethods.GetCompanyDetails, iCompanyId, iUserId });
				m_strErrorMsg = objOutput.Message;
                return (CompanyStruct)objOutput.ReturnData;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "GetCompanyDetails:" + ex.Message);
                return null;
            }
        }
        #endregion

        #region PosUserValidation
        /// <summary>
        /// A POS user needs both an outlet and a counter: true only when both selectors hold an id
        /// above zero.
        /// </summary>
        private bool PosUserValidation()
        {
            if (optCounter.SelectedID > 0 && optOutlet.SelectedID > 0)
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Language ids 1 and 2 switch the window to right-to-left, while the logo stays
        /// left-to-right so it is not mirrored. Grid columns 2 to 4 then get their headers again in
        /// the new language.
        /// </summary>
        private void objwndNewCompany_OnLanguageChange(int iLanguageId)
        {
            this.OnLanguageChange(iLanguageId);
            if (iLanguageId == 1 || iLanguageId == 2)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                this.imgLogo.FlowDirection = FlowDirection.LeftToRight;
            }
            else
                this.FlowDirection = FlowDirection.LeftToRight;
            tgvCompanyList.Columns[2].HeaderText = GlobalPref.GetResourceValueResx("lblName");
            tgvCompanyList.Columns[3].HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
            tgvCompanyList.Columns[4].HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");
        }

        #region LoadCompaniesList
        /// <summary>
        /// With a null argument, the full list is fetched from the server, with ListRefresh passed
        /// along. With a non-null array, those entries are appended to the current
        /// m_objCompanyList, which must already hold a list: if it is null, ToList throws and the
        /// catch only logs the error.
        /// </summary>
        public void LoadCompaniesList(CompanyList[] objCompnay)
        {
            try
            {
                if (objCompnay == null)
                {
                    objOutput = Conn.Connection.CallServeRequest(ServiceType.Master, new object[] { CompanyMethods.GetAllCompaniesList,ListRefresh});
					if (objOutput != null)
					{
						m_strErrorMsg = objOutput.Message;
                        // The list is stored before the message is checked, so a reply that has an
                        // error message still replaces the current list.
                        m_objCompanyList = (CompanyList[])objOutput.ReturnData;
						if (m_strErrorMsg.Length > 0)
						{
							FConvert.LogFile("LoginLog.txt", "LoadCompaniesList:" + m_strErrorMsg);
							return;
						}
					}
                }
                else
                {
                    List <CompanyList> arrcompanyList = m_objCompanyList.ToList();
                    arrcompanyList.AddRange(objCompnay.ToList());
                    m_objCompanyList =  arrcompanyList.ToArray();
                }
            }
            catch (Exception ex)
            {
                // The log line is written in both cases; bWriteLog only decides whether the error
                // label also shows the message.
                if (bWriteLog)
                {
                    SetErrorLabel(ex.Message);
                    FConvert.LogFile("LoginLog.txt", "LoadCompaniesList:" + ex.Message);
                }
                else
                    FConvert.LogFile("LoginLog.txt", "LoadCompaniesList:" + ex.Message);
            }
        }
        #endregion

        #region checkValidDCID
        /// <summary>
        /// Returns true only when registration data exists and has not expired; otherwise it opens
        /// the registration dialog and returns false. The comparison is strict, so an expiry of
        /// today still passes and an expiry of yesterday opens the dialog with that date.
        /// </summary>
        private bool checkValidDCID()
        {
            if (objCDID == null)
            {
                wndProductRegistration objwndProductRegistration = new wndProductRegistration();
                objwndProductRegistration.ShowDialog();
                return false;
            }
            else if ((DateTime)objCDID.Expiry < DateTime.Now.Date)
            {
                wndProductRegistration objwndProductRegistration = new wndProductRegistration(objCDID.Expiry);
                objwndProductRegistration.ShowDialog(); 
                return false;
            }
            return true;
        }
        #endregion

        private void CreateAllCompaniesList(CompanyList[] m_objCompanyList)
        {
           

        }

        #region btnCancel_Click
        /// <summary>
        /// Cancelling restores the previous company id first. On a first sign-in (OpenComp false)
        /// it closes with false when opened from the access login and shuts down otherwise. When
        /// switching companies with no session it shuts down; with a session it returns true.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Properties["CompId"] = iPrevComp;
            if (!(bool)Application.Current.Properties["OpenComp"])
            {
                if (m_bFromAccessLogin)
                {
                    this.DialogResult = false;
                    this.Close();
                }
                else
                    Application.Current.Shutdown();
            }
            else
            {
                if (Application.Current.Properties["SessionId"] == null)
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    // Setting the combo back to the language saved before the last change raises
                    // cmbLanguage_SelectionChanged when the value differs, which applies that
                    // language again.
                    int iLang = (int)Application.Current.Properties["PrevLanguageIdBeforeChange"];
                    cmbLanguage.SelectedValue = iLang;
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }
        #endregion

        #region FPopupWindow_PreviewKeyDown
        private void FPopupWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    if (e.SystemKey == Key.F4)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorLabel(ex.Message);
            }
        }
        #endregion

        #region GetLanguagesByCompanyId
        /// <summary>
        /// The SelectionChanged handler is removed while ItemsSource is cleared, so clearing does
        /// not run the language-change code with an empty selection.
        /// </summary>
        private void GetLanguagesByCompanyId(int iCompanyId)
        {
            cmbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
            cmbLanguage.ItemsSource = null;
            cmbLanguage.SelectionChanged += new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
            cmbAlterLanguage.ItemsSource = null;

            try
            {
                if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                {
                    // If m_objCompanyList is null or empty, arrLanguages keeps the languages of
                    // the previous company. First throws when no ChildCompanyId matches, and the
                    // catch turns that into an error label.
                    arrLanguages = (from p in m_objCompanyList where p.ChildCompanyId == iCompanyId select p.arrAllLanguagues).First();
                }
                // Each caption is looked up in the resources by the language's name, so
                // DisplayMemberPath "Caption" shows localized text.
                Array.ForEach(arrLanguages, (p) => { p.Caption = GlobalPref.GetResourceValueResx(p.sLanguageName).ToString(); });
                	
				if (arrLanguages != null && arrLanguages.Length > 0)
                {
					cmbLanguage.ItemsSource = arrLanguages;
					cmbLanguage.DisplayMemberPath = "Caption";
                    cmbLanguage.SelectedValuePath = "iLanguageId";
                    // The first language flagged bDefault becomes both the CurrentData default and
                    // the selected value; indexing [0] throws when none is flagged. Because the
                    // handler is attached again, this selection also raises
                    // cmbLanguage_SelectionChanged.
                    cmbLanguage.SelectedValue = (global::Focus.TranSettings.DataStructs.CurrentData.get().DefaultLanguageId = (int)(arrLanguages.Where(p => p.bDefault).ToArray()[0].iLanguageId));
					// The explicit language-change call is skipped when the window was opened from
					// the access-code login.
					if (!m_bFromAccessLogin)
						this.OnLanguageChange(Convert.ToInt32(cmbLanguage.SelectedValue));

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
        #endregion

        #region AlternateLanguageChange
        /// <summary>
        /// Stores the language id for the application and applies the same rule as above: ids 1 and
        /// 2 are right-to-left with a left-to-right logo. Failures are logged only when bWriteLog
        /// is set.
        /// </summary>
        private void AlternateLanguageChange(int iLang)
        {
            try
            {
                Application.Current.Properties["LanguageId"] = iLang;
                if (iLang == 1 || iLang == 2)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                    this.imgLogo.FlowDirection = FlowDirection.LeftToRight;
                }
                else
                    this.FlowDirection = FlowDirection.LeftToRight;
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "AlternateLanguageChange:" + ex.Message);
            }
        }
        #endregion

        #region cmbLanguage_SelectionChanged
        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The language active before the change is saved first; btnCancel_Click reads it
                // to go back.
                Application.Current.Properties["PrevLanguageIdBeforeChange"] = GlobalPref.LanguageId;
                if (this.OnLanguageChange != null)
                {
                    // AddedItems is empty when the selection is cleared, so this index throws, and
                    // the catch only logs it.
                    int iLang = ((AllLanguagues)e.AddedItems[0]).iLanguageId;
                    AlternateLanguageChange(iLang);
                    this.OnLanguageChange(iLang);
                      tgvCompanyList.Columns[2].HeaderText = GlobalPref.GetResourceValueResx("lblName");
                      tgvCompanyList.Columns[3].HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                      tgvCompanyList.Columns[4].HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");
                }
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "cmbLanguage_SelectionChanged:" + ex.Message);
            }
            // The title is set even when the language change failed. It depends on OpenComp, which
            // must hold a bool.
            if ((bool)Application.Current.Properties["OpenComp"])
                Title = GlobalPref.GetResourceValueResx("mnuOpenCompany");
            else
                Title = GlobalPref.GetResourceValueResx("lblLogin");
        }
        #endregion

        #region SignInProcess
        private void SignInProcess()
        {
            var sUserName = string.Empty;
            var sPassword = string.Empty;
			try
			{
                // The current company's languages are saved for later use. ItemsSource must not be
                // null here, or OfType throws into the outer catch.
                AllLanguagues[] arrLanguages = cmbLanguage.ItemsSource.OfType<AllLanguagues>().ToArray();
                Application.Current.Properties["CompanySupportedLanguages"] = arrLanguages;

                this.sUserName = txtUserName.Text;
                CheckforPOS();

                if (m_objAlterLanguageAndPosUser == null)
                {
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheCompany")))
                        return;
                }
                // Only POS users must pick an outlet and counter. Their POS flag and the
                // virtual-keyboard choice are then stored for the session.
                if (m_objAlterLanguageAndPosUser.PosUser > 0)
                {
                    if (!PosUserValidation())
                    {
                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelectOutletandCounterforPOSUser")))
                            return;
                    }
                    else
                        lblError.Content = "";
                    Application.Current.Properties["IsPosUser"] = m_objAlterLanguageAndPosUser.PosUser;
                    Application.Current.Properties["ShowVirtualKeyBoard"] = chkUseVirtualKeyboard.IsChecked;
                }
                // The company code and name come from the recent-companies combo. With nothing
                // selected, the "select company" message is shown.
                if (cmbRecentCompanies.SelectedItem != null)
                {
                    RecentCompanyList ob = cmbRecentCompanies.SelectedItem as RecentCompanyList;
                    m_SelectCompanyCode = ob.CompanyCode;
                    m_SelectCompanyName = ob.CompanyName;

                    if (((FControls.FGrid)tgvCompanyList).DataSource != null)
                    {
                        int[] iRowIndex = ((FControls.FGrid)tgvCompanyList).SelectedRowIndex;
                    }
                }
                else if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelectCompany")))
                {
                    return;
                }

                sUserName = txtUserName.Text.Trim();
                sPassword = txtPWD.Password.Trim();

                DateTime LoginDate = DateTime.Now;

                m_iCompanyId = GetCompanyId(m_SelectCompanyCode);
				// The && means SetErrorLabel runs only when no language is selected.
				if (cmbLanguage.SelectedValue == null && !SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheLanguage"))) return;
                m_iLanguageId = Convert.ToInt32(cmbLanguage.SelectedValue);
                Application.Current.Properties["DefaultLanguageId"] = (global::Focus.TranSettings.DataStructs.CurrentData.get().DefaultLanguageId = m_iLanguageId);
                // An alternate language is required only when the company offers more than one
                // language.
                if (arrLanguages.Length > 1)
                {
                    if (cmbAlterLanguage.SelectedValue == null && !SetErrorLabel(GlobalPref.GetResourceValueResx("msgSelecttheAlternateLanguage"))) return;
                }

                Application.Current.Properties["CounterID"] = optCounter.SelectedID;
                // Outlet and counter ids are stored only when their selectors are visible;
                // otherwise 0 is stored.
                if(optOutlet.Visibility==Visibility.Visible)
                {
                    Application.Current.Properties["OutletID"] = optOutlet.SelectedID;
                    Application.Current.Properties["OutletName"] =  optOutlet.Text;
                }
                else
                     Application.Current.Properties["OutletID"] =  0 ;

                if (optCounter.Visibility == Visibility.Visible)
                {
                    Application.Current.Properties["CounterID"] = optCounter.SelectedID; 
					Application.Current.Properties["CounterName"] = optCounter.Text; 
				}
                else
                     Application.Current.Properties["CounterID"] =  0 ;

                // A company id of 0 or an empty code or name is treated as no valid company.
                if (m_iCompanyId == 0 || m_SelectCompanyCode == string.Empty || m_SelectCompanyName == string.Empty)
                {
                    if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgValidCompany")))
                        return;
                }
                #region CheckPreference
                   try
                    {
                        // The outlet and counter checks run only when GlobalPref.CounterID is
                        // positive. They read the outlet's preferences for GlobalPref.OutletID.
                        if (GlobalPref.CounterID > 0)   //POS Module
                        {
						        PreferencesOutletTabMain objPref = GetOutletsTabPreferences(GlobalPref.OutletID);
                                if (objPref.OutletGeneralTab.EODAppliesTo == 2) // 1 - Outlet , 2 - Counter
                                {
                                   Output objOutput1 = Conn.Connection.CallServeRequest(ServiceType.POS, new object[] { CoreTransactionsMethods.CheckDayInUsebyCounter, m_objAlterLanguageAndPosUser.UserId, optCounter.SelectedID,m_iCompanyId });
                                   m_strErrorMsg = objOutput1.Message;
                                   string[] arrSDay = (string[])objOutput1.ReturnData;
                                               // Element 0 is read as a boolean. False means
                                               // another user already did day-in on this counter,
                                               // and element 1 supplies the name used in the
                                               // message.
                                               if (!Convert.ToBoolean(arrSDay[0]))
                                               {
                                                   if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgDayinisdoneby") + " " + arrSDay[1] + GlobalPref.GetResourceValueResx("msguseronthiscounter")))
                                                       return;
                                               }
                              }


                                if (objPref.OutletGeneralTab.DontAllowUserOnDeffMach) //Restrict POS user logging onto different machines at the same time
                               {
                                   Output objOutput2 = Conn.Connection.CallServeRequest(ServiceType.POS, new object[] { CoreTransactionsMethods.IsRestrictPosUserCount, m_objAlterLanguageAndPosUser.UserId, optCounter.SelectedID, m_iCompanyId });
                                   m_strErrorMsg = objOutput2.Message;
                                   string strRestrictUser = Convert.ToString(objOutput2.ReturnData);
                                   // An empty string from the server means no conflict. Any text
                                   // is added to the restriction message.
                                   if (strRestrictUser.Length > 0)
                                   {
                                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgRestrictPOSUser") + " " + strRestrictUser))
                                               return;
                                   }
                               }      
                        }
                    }
                   catch (Exception ex)
                   {   
                       // A failure in these preference checks is shown like any other error and
                       // stops the sign-in only when SetErrorLabel returns false.
                       if (!SetErrorLabel(ex.Message))
                           return;
                   }
                #endregion
                // VALIDATE THE USER...
                LoginStruct objRetLogInfo = CheckCredentials(sUserName, sPassword, Environment.UserDomainName, Environment.MachineName, LoginDate, m_iCompanyId);
                // An account lock on the last attempt gets its own message; other lock cases, and
                // every status besides Success, PrevSessionExists and PasswordExpired, go to
                // msgLoginStatus. PasswordExpired opens the OTP password box instead.
                if (objRetLogInfo.Status == LoginStatus.AccountLocked)
                {
                    if (objRetLogInfo.bLastAttempt)
                    {
                        if (!SetErrorLabel(GlobalPref.GetResourceValueResx("msgLastAttempt")))
                            return;
                    }
                    else
                    {
                        msgLoginStatus(objRetLogInfo.Status);
                    }
                }
                else if (objRetLogInfo.Status == LoginStatus.PasswordExpired)
                {
                    ShowOTPPasswordBox();
                }
                else if (objRetLogInfo.Status != LoginStatus.Success && objRetLogInfo.Status != LoginStatus.PrevSessionExists)
                {
                    msgLoginStatus(objRetLogInfo.Status);
                }
                else
                {
                    // An earlier session is reported as a warning but still counts as a successful
                    // sign-in.
                    if (objRetLogInfo.Status == LoginStatus.PrevSessionExists)
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrevSessionTerminated"), this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    onSuccessfullLogin(objRetLogInfo, ref m_strSessionerror);
                    // onSuccessfullLogin fills this string only when loading external modules
                    // fails. The window then stays open after the error is shown.
                    if (m_strSessionerror.Length > 0)
                    {
                        FMessageBox.Show(m_strSessionerror, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
			}
			catch (Exception ex)
			{
				if (!SetErrorLabel(ex.Message))
					return;
			}
			// These resets and the logo write also run after the failed-status branches, because
			// those branches only show a message and do not return.
			Application.Current.Properties["LogOut"] = false;
            Application.Current.Properties["AccountMaster"] = null;
            Application.Current.Properties["AccountMasterRep"] = null;
            Application.Current.Properties["ProductMaster"] = null;
            Application.Current.Properties["ProductMasterRep"] = null;
            #region Company Logo

            try
            {
                // CompId and CompanyLogo were set by onSuccessfullLogin on success; otherwise they
                // hold whatever was stored earlier.
                string sCode = FConvert.CompanyCodeFromId(Convert.ToInt32(Application.Current.Properties["CompId"]));
                byte[] bConvertImage = (byte[])Application.Current.Properties["CompanyLogo"];
                // CodeBase is a file URI. GetDirectoryName turns it into a path such as
                // "file:\C:\App", and Substring(6) removes the "file:\" part, leaving "C:\App".
                // The logo file name is built from the company code.
                string sCompagnyLogoPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Substring(6) + "\\CompanyLogos\\Logo8" + sCode + ".png";
                // Arrays of four bytes or fewer are not written. Any write error is ignored.
                if (bConvertImage != null && bConvertImage.Length > 4)
                    File.WriteAllBytes(sCompagnyLogoPath, bConvertImage);
            }
            catch (Exception)
            {

            }

            #endregion
        }
        #endregion

        #region onSuccessfullLogin
        /// <summary>
        /// Stores the user's session values in the application properties. If the server asks for a
        /// password change, the change dialog is shown and the password box is cleared. The method
        /// then builds the recent-company entry and loads company details.
        /// </summary>
        private void onSuccessfullLogin(LoginStruct objUserStatus, ref string strmsg)
        {
            strmsg = "";
            Application.Current.Properties["UserId"] = objUserStatus.iLoginId;
            Application.Current.Properties["SessionId"] = objUserStatus.SessionId;
            Application.Current.Properties["LoginAbbr"] = objUserStatus.strLoginAbbr;
            Application.Current.Properties["LogId"] = objUserStatus.iLogId;
            Application.Current.Properties["UserVals"] = objUserStatus.arrUserVals;
            Application.Current.Properties["CalendarType"] = objUserStatus.objCalType;
            Application.Current.Properties["SessionId"] = objUserStatus.SessionId;
            Application.Current.Properties["UserId"] = objUserStatus.iLoginId;
            if (objUserStatus.bChangePassword)
            {
                wndChangePassword frmwndChangePassword = new wndChangePassword();
                Focus.Security.UI.wndChangePWD frmPassword = new Focus.Security.UI.wndChangePWD(false, GlobalPref.GetResourceValueResx("AGK_focusnetcom"), GlobalPref.GetResourceValueResx("AGK_Focusdev15"), 0);

                frmwndChangePassword.Content = frmPassword;
                frmwndChangePassword.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                frmwndChangePassword.ShowDialog();
                txtPWD.Password = "";
            }
            RecentCompanyList ob = new RecentCompanyList() { CalenderType = objUserStatus.objCalType };
            ob.IsAccessCodeLogin = chkAccessCodeLogin.IsChecked.Value;
            if (chkRememberme.IsChecked == true)
            {
                // Inside this branch remember-me is always checked, so the user name is always
                // kept. The password is kept in encrypted form only when "remember my password" is
                // also checked.
                ob.RememberMe = chkRememberme.IsChecked == true ? txtUserName.Text : "";
                ob.RememberPwd = chkRemembermyPWD.IsChecked == true ? EncryptDecrypt.EncryptString(txtPWD.Password, "") : "";
                ob.OutletId = optOutlet.SelectedID;
                ob.CounterId = optCounter.SelectedID;
                ob.LanguageId = m_iLanguageId;
                ob.AlternateLanguageId = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
            }
            else if (arrRecentCompanyList != null && arrRecentCompanyList.Count > 0)
            {
                // When remember-me is off, the first recent entry's remembered values are carried
                // over only if they belong to another user name. For the same user they stay
                // empty, so that user's saved login is dropped.
                if (arrRecentCompanyList[0].RememberMe != txtUserName.Text.Trim())
                {
                    ob.RememberMe = arrRecentCompanyList[0].RememberMe;
                    ob.RememberPwd = arrRecentCompanyList[0].RememberPwd;
                    ob.OutletId = arrRecentCompanyList[0].OutletId;
                    ob.CounterId = arrRecentCompanyList[0].CounterId;
                    ob.LanguageId = arrRecentCompanyList[0].LanguageId;
                    ob.AlternateLanguageId = arrRecentCompanyList[0].AlternateLanguageId;
                }
            }
            ob.CompanyName = m_SelectCompanyName;
            ob.CompanyCode = m_SelectCompanyCode;
            ob.MachineName = Environment.MachineName;
            // The fiscal date and hidden flag come from the loaded company list, matched by code.
            // AccountingPeriod formats that date with m_objCalType.
            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).Count() > 0)
            {
                CompanyList objCompanyList = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First();
                ob.AccountingDate = (objCompanyList.FiscalDate);
                ob.AccountingPeriod = new Date(objCompanyList.FiscalDate, m_objCalType).ToString();
                ob.HideUnAuthorizedCompany = objCompanyList.HiddenCompany;
            }
            ob.UserName = txtUserName.Text.Trim();

            LanguageDetails objLanguage = getLanguagesDetails(m_iCompanyId);
            if (objLanguage != null)
            {
                Application.Current.Properties["LanguageCount"] = objLanguage.iLanguageCount;
            }
            // The alternate language is stored only when its chooser is visible. Otherwise the
            // fallback below uses the main language, unless an earlier sign-in already stored one.
            if (cmbAlterLanguage.Visibility == Visibility.Visible)
            {
                Application.Current.Properties["AlternateLanguageId"] = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
                global::Focus.TranSettings.DataStructs.CurrentData.get().AlternateLanguageId = Convert.ToInt32(cmbAlterLanguage.SelectedValue);
            }

            CompanyStruct objcmpStruct = GetCompanyDetails(m_iCompanyId);
            // Null comes back either from the service, with its message in m_strErrorMsg, or from
            // the catch in GetCompanyDetails, which has already shown a message box.
            if (objcmpStruct == null)
            {
                if (!SetErrorLabel("Error: " + m_strErrorMsg))
                    return;
            }

            Application.Current.Properties["CompName"] = ob.CompanyName;
            Application.Current.Properties["CompStatusBarTitle"] = ob.Caption;

            //Database Table Values
            Application.Current.Properties["Company"] = objcmpStruct;
            Application.Current.Properties["CompanyLogo"] = objcmpStruct.CompanyLogo;
            Application.Current.Properties["ShowPDCPopup"] = objcmpStruct.ShowPDCPopup;
            Application.Current.Properties["OrgRegID"] = objcmpStruct.OrganizationId;
            Application.Current.Properties["ModulesImplemented"] = objcmpStruct.ModulesImplemented;
            Application.Current.Properties["YearIds"] = objcmpStruct.YearIds;
            Application.Current.Properties["LocationId"] = objcmpStruct.LocationId;
            Application.Current.Properties["AccountingDate"] = objcmpStruct.FiscalPeriod;
            Application.Current.Properties["ClosingDate"] = objcmpStruct.ClosingDate;
            Application.Current.Properties["ShowPostRJPopup"] = objcmpStruct.ShowPostRJPopup;
            // Add comp id in the global variable
            Application.Current.Properties["CompId"] = m_iCompanyId;
            Application.Current.Properties["UserName"] = txtUserName.Text.Trim();
            Application.Current.Properties["LanguageId"] = m_iLanguageId;
            if (Application.Current.Properties["AlternateLanguageId"] == null)
            {
                Application.Current.Properties["AlternateLanguageId"] = m_iLanguageId;
                global::Focus.TranSettings.DataStructs.CurrentData.get().AlternateLanguageId = m_iLanguageId;
            }
			
			// Companies flagged as hidden are not added to the recent list.
			if(!ob.HideUnAuthorizedCompany)
                AddinNewRecentCompanies(ob);

            Output objOutput = Conn.Connection.CallServeRequest(ServiceType.Company, new object[] { MastersMethods.GetExternalModules, 4 });
            m_strErrorMsg = objOutput.Message;

            // A failed external-modules request is reported back through strmsg, and the window
            // stays open.
            if (m_strErrorMsg.Length > 0)
            {
                strmsg = m_strErrorMsg;
                return;
            }

            Focus.TranSettings.DataStructs.ExternalModules[] m_arrEM = (Focus.TranSettings.DataStructs.ExternalModules[])objOutput.ReturnData;
            Application.Current.Properties["ExternalModules"] = m_arrEM;

			// The window closes before the sign-in modules below run, so those modules run after
			// the dialog has ended.
			this.Success = true;
			this.IsShowWindow = false;
			this.IsSignIn = true;
            this.DialogResult = true;
            this.Close();

            // External modules whose OnEvent equals 6 are called by name, one by one, through
            // Scheduler.DynamicDllFunctionInvoke, with no arguments.
            Focus.TranSettings.DataStructs.ExternalModules[] m_arrEMSignIn = m_arrEM.Where(p => p.OnEvent == 6).ToArray();
            for (int i = 0; i < m_arrEMSignIn.Length; i++)
            {
                Scheduler objScheduler = new Scheduler();
                objScheduler.DynamicDllFunctionInvoke(m_arrEMSignIn[i].ModuleName, (m_arrEMSignIn[i].ClassName + "." + m_arrEMSignIn[i].FunctionName), null);
            }
        }
        #endregion
    }
}

/*
 * Runs the sign-in flow of the login window and keeps the remembered-login data that pre-fills it.
 * On sign-in the selected company is first checked for a pending reindex; if one is needed, the
 * reindex runs under a progress dialog before SignInProcess, otherwise SignInProcess runs directly
 * under its own progress dialog. After a user name is entered, the server's POS-user record for
 * that user drives language, outlet and counter selection, including a counter fixed to this
 * machine's MAC address. Recent companies and remembered logins live in objRecentCompanyWrapper
 * and are written to XML files in an ERPXML folder beside the executing assembly. The toolbar
 * handlers restore a company or change server settings and then reload the company list.
 */
namespace Focus.Company.UI {
  using System;
  using System.Collections.Generic;
  using Focus.Conn;
  using GlobalPref = Focus.Conn.GlobalPref;
  using Focus.Common.DataStructs;
  using System.Windows;
  using Focus.Company.DataStructs;
  using System.Xml.Serialization;
  using System.IO;
  using FControls;
  using Focus.TranSettings.DataStructs;
  using System.Windows.Threading;
  using Focus.Pos.BusinessObjects;
  using Focus.CoreTransaction.UI.PosService;
  using System.ServiceModel;
  using System.Resources;
  using System.Reflection;
  using System.Xml;
  using System.ComponentModel;
  using System.Windows.Controls;
  using System.Linq;
	
	/// <summary>
	/// Interaction logic for wndLoginScreen.xaml
	/// </summary>
	public partial class wndLoginScreen : FControls.FPopupWindow,INotifyPropertyChanged {
    public bool IsSignIn { get; set; }

		#region events
		private void btnSignIn_Click(object sender, RoutedEventArgs e) 
		{
			// Validation failure stops here, so neither progress dialog starts and the company
			// count below is not recorded.
			if (!IsValidData())
				return;
			// Besides answering whether a reindex is needed, CheckReindexVersion stores
			// m_iCompanyId, which the reindex work handler sends to the server, so it must run
			// before StartProgress.
			if (CheckReindexVersion())
			{
				// The forgot-password link stays hidden while the reindex runs and is shown again
				// in objucPGReindex_OnProgressComplated.
				tbForgotPwd.Visibility = System.Windows.Visibility.Collapsed;
				ucProgressControl objucPGReindex = new ucProgressControl
				{
					Type = ProgressType.Indeterminate,
					DialogType = true,
					Title = GlobalPref.GetResourceValueResx("UpdatingDB"),
					PlacementTarget = this
				};
				objucPGReindex.OnProgressWork += new FProgress(objucPGReindex_OnProgressWork);
				objucPGReindex.OnProgressComplated += new FProgress(objucPGReindex_OnProgressComplated);
				objucPGReindex.StartProgress();
			}
			else
			{
				// This call progress bar control, So always calls in last
				ucProgressControl objSignInProcess = new ucProgressControl
				{
					Type = ProgressType.Indeterminate,
					DialogType = true,
					PlacementTarget = this,					
					DiapatcherProp = DispatcherPriority.Background
				};
				objSignInProcess.OnProgressWork += new FProgress(objSignInProcess_OnProgressWork);

				objSignInProcess.OnProgressComplated += new FProgress(objSignInProcess_OnProgressComplated);

				objSignInProcess.StartProgress();
			}
			// The count is stored in application properties on both the reindex and the direct
			// sign-in paths.
			Application.Current.Properties["CompanyListCount"] = m_objCompanyList.Count();
		}

		void objSignInProcess_OnProgressComplated(object sender, EventArgs e)
		{
		}
		
		private void objSignInProcess_OnProgressWork(object sender, EventArgs e)
		{
			SignInProcess();
		}

		private bool CheckReindexVersion()
		{
			string sCompanyCode;

			// Check Reindex
			try
			{
				// With no row selected the answer is "no reindex", so sign-in goes straight to
				// SignInProcess.
				if (tgvCompanyList.SelectedRowIndex == null)
					return false;

				sCompanyCode = Convert.ToString(tgvCompanyList.GetText(tgvCompanyList.SelectedRowIndex[0], "Code"));
				m_iCompanyId = GetCompanyId(sCompanyCode);

				Output objreply = Connection.CallServeRequest(ServiceType.DataManagement, new object[] { DbMntMethods.CheckReindex, m_iCompanyId });
				m_strErrorMsg = objreply.Message;
				// The server's ReturnData is a bool saying whether this company needs a reindex;
				// its message is kept in m_strErrorMsg.
				return (bool)objreply.ReturnData;
			}
			catch (Exception ex)
			{
				// Whatever SetErrorLabel returns, a failed check yields false and sign-in
				// continues without a reindex.
				if (!SetErrorLabel(ex.Message))
					return false;
			}

			return false;
		}

		private void objucPGReindex_OnProgressWork(object sender, EventArgs e)
		{
			// Runs on the progress control's work callback; the result is kept in fields so that
			// objucPGReindex_OnProgressComplated can decide what to do next.
			Output objreply = Connection.CallServeRequest(ServiceType.DataManagement, new object[] { DbMntMethods.PerformReindex, 1, 0, m_iCompanyId });
			objErrorInfo = (ErrorInfo)objreply.ReturnData;
			if (objErrorInfo == null)
			{
				// A null ErrorInfo marks the reindex as not done, and the completion handler then
				// signs in directly.
				bReindexed = false;
				return;
			}

			if (objreply.Message.Length > 0)
			{
				// A non-empty server message is kept so the completion handler can show it instead
				// of signing in.
				strReindexCompleted = objreply.Message;
				return;
			}
		}		

		private void objucPGReindex_OnProgressComplated(object sender, EventArgs e)
		{			
			tbForgotPwd.Visibility = System.Windows.Visibility.Visible;
			// The checks run in this order: null result signs in; reported errors are shown and
			// sign-in stops; no reindex done signs in; no message signs in; any other message is
			// shown in a message box and sign-in does not happen.
			if (objErrorInfo == null)
			{
				SignInProcess();
				return;
			}
			if (objErrorInfo.Errors != null && objErrorInfo.Errors.Length != 0)
			{
				wndErrorInfo wndErr = new wndErrorInfo();
				wndErr.DataContext = objErrorInfo;
				wndErr.ShowDialog();
				// Setting "Error" records that the error window was already shown, so the final
				// check will not show a second message box.
				strReindexCompleted = "Error";
				return;
			}

			if (bReindexed == false)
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

		#endregion events
		
		#region methods
		void AddDefaultStartupDtls(DefaultStartupDtls objDefaultStartupDtls)
		{
      // Serialises the DefaultStartupDtls object to DefaultStartup.xml, replacing any existing
      // file, because StreamWriter(path) overwrites it.
      XmlSerializer xser = new XmlSerializer(typeof(DefaultStartupDtls));
      string exePath = string.Empty;
      string filePath = string.Empty;

			try
			{
				// Get Address For Xml file
				exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) + "\\ERPXML";
				exePath = exePath.Substring(6);

				// To Create Directory
        if (!Directory.Exists(exePath))
				{
          Directory.CreateDirectory(exePath);
				}
				
				// To Create File
				filePath = exePath + "\\DefaultStartup.xml";
				// When CheckDirectoryAccess returns true the method returns without writing the
				// file.
				if (CheckDirectoryAccess(filePath))
					return;


				// To Write Value in File
				StreamWriter sw = new StreamWriter(filePath);
        // Any exception here is caught below and only shown through SetErrorLabel, so the caller
        // is not told whether the write failed.
        xser.Serialize(sw, objDefaultStartupDtls);
        sw.Flush();
        sw.Close();
			}
			catch (Exception ex)
			{
				SetErrorLabel(ex.Message);
			}

		}
		void AddinNewRecentCompanies(RecentCompanyList objRecentCompany)
		{
        // The whole objRecentCompanyWrapper is rewritten to FRecentCompanies.xml, so both the
        // company list and the login list changed below are persisted together.
        XmlSerializer xser = new XmlSerializer(typeof(RecentCompanyWrapper));
        string exePath = string.Empty;
        string filePath = string.Empty;

			try
			{
				#region if Not Work With Regard of the Company

				#region OuterCode

				// Get Address For Xml file
				exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) + "\\ERPXML";
				exePath = exePath.Substring(6);

				// To Create Directory
				if (!Directory.Exists(exePath))
				{
					
					Directory.CreateDirectory(exePath);
				}
				
				// To Create File
				filePath = exePath + "\\FRecentCompanies.xml";
				// As with the startup file, when CheckDirectoryAccess returns true nothing is
				// updated or written, including the in-memory wrapper.
				if (CheckDirectoryAccess(filePath))
					return;

        #endregion

        #region Company Wrapper

        List<RecentCompanyList> arrCompanyList = null;
        if (objRecentCompanyWrapper.RecentCompanyList == null)
        {
          arrCompanyList = new List<RecentCompanyList>();
        }
        else
        {
          arrCompanyList = objRecentCompanyWrapper.RecentCompanyList;   
        }

        //add this start up default Company of the user or default one 
        //make flag false for the other company for the same user or other
        if (objRecentCompany.IsStartupDefaultCompany)
        {
          // At most one company keeps IsStartupDefaultCompany: when the new entry is the default,
          // every existing entry is cleared first.
          Array.ForEach(arrCompanyList.ToArray(), p =>
          {
            p.IsStartupDefaultCompany = false;
          });
        }

        // This keeps the list in most-recent-first order with no duplicate company codes. For
        // example, with [A, B, C], signing in to B removes B and reinserts it, giving [B, A, C].
        if (arrCompanyList.Where(p => p.CompanyCode == objRecentCompany.CompanyCode).Count() > 0)
        {
          arrCompanyList.Remove(arrCompanyList.Where(p => p.CompanyCode == objRecentCompany.CompanyCode).First());
        }
        arrCompanyList.Insert(0, objRecentCompany);
        objRecentCompanyWrapper.RecentCompanyList = arrCompanyList;
        #endregion

        #region Login Wrapper

        List<RecentLoginDtls> arrRecentLoginList = null;
        if (objRecentCompanyWrapper.RecentLoginList == null)
        {
          arrRecentLoginList = new List<RecentLoginDtls>();
        }
        else
        {
          arrRecentLoginList = objRecentCompanyWrapper.RecentLoginList;
        }

        string sUserName = txtUserName.Text.Trim();
        // Any existing login for this company and the typed user name is removed first. If neither
        // remember box is checked, nothing is reinserted, so unticking both boxes forgets that
        // login.
        if (arrRecentLoginList.Where(p => p.CompanyCode == objRecentCompany.CompanyCode && 
          p.UserName == sUserName).Count() > 0)
        {
          arrRecentLoginList.Remove(arrRecentLoginList.Where(p => p.CompanyCode == objRecentCompany.CompanyCode && 
            p.UserName == sUserName).First());
        }
        RecentLoginDtls objRecentLogin = null;

        // Remember-me stores company, languages, user, counter and outlet. Remember-password
        // stores the same identity and languages plus RememberPwd, but sets no counter or outlet
        // of its own.
        if (chkRememberme.IsChecked.Value)
        {
          objRecentLogin = new RecentLoginDtls();
          objRecentLogin.CompanyCode = objRecentCompany.CompanyCode;
          objRecentLogin.AlternateLanguageId = objRecentCompany.AlternateLanguageId;
          objRecentLogin.LanguageId = objRecentCompany.LanguageId;
          objRecentLogin.UserName = objRecentCompany.UserName;
          objRecentLogin.CounterId = objRecentCompany.CounterId;
          objRecentLogin.OutletId = objRecentCompany.OutletId;
        }
        if (chkRemembermyPWD.IsChecked.Value)
        {
          if (objRecentLogin == null)
            objRecentLogin = new RecentLoginDtls();
          objRecentLogin.UserName = objRecentCompany.UserName;
          objRecentLogin.CompanyCode = objRecentCompany.CompanyCode;
          objRecentLogin.AlternateLanguageId = objRecentCompany.AlternateLanguageId;
          objRecentLogin.LanguageId = objRecentCompany.LanguageId;
          // Inside this branch the checkbox is already true, so the stored value is always
          // objRecentCompany.RememberPwd.
          objRecentLogin.RememberPwd = (chkRemembermyPWD.IsChecked == true ? objRecentCompany.RememberPwd : "");
        }
        // The new or updated login goes to index 0, so the most recent login is found first by the
        // lookups in SetNewRecentDtls.
        if (objRecentLogin != null)
          arrRecentLoginList.Insert(0, objRecentLogin);

        objRecentCompanyWrapper.RecentLoginList = arrRecentLoginList;

        #endregion

				// To Write Value in File
				StreamWriter sw = new StreamWriter(filePath);
				xser.Serialize(sw, objRecentCompanyWrapper);
				sw.Flush();
				sw.Close();
        #endregion
      }
			catch (Exception ex)
			{
				SetErrorLabel(ex.Message);
			}

		}	
		/// <summary>
		/// Asks the POS web service for one outlet's tab preferences and caches
		/// DontAllowUserOnDeffMach in m_bDontAllowUserOnDeffMach. It returns an empty
		/// PreferencesOutletTabMain when the service does not acknowledge success, and null after
		/// an exception, which is shown to the user and optionally logged.
		/// </summary>
		private PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID)
		{
			
			PosServicesClient posClientPrefs = null;
			PreferencesPostingTab objPTab = new PreferencesPostingTab();
			Preferences objPref = new Preferences();
			string endpointAddress = GlobalPref.PosEndPoint;
			EndpointAddress add = new EndpointAddress(endpointAddress);
			ResponsePreferences objResp = new ResponsePreferences();
			RequestPreferences objReq = new RequestPreferences();
			PreferencesOutletTabMain prefs =new PreferencesOutletTabMain();
			// The client is built from the "wsHttpPos" endpoint configuration with its address
			// taken from GlobalPref.PosEndPoint; it is closed only on the normal path.
			posClientPrefs = new PosServicesClient("wsHttpPos", add);
			try
			{
				objPref.OutletId = OutletID;
				objReq.AccessToken = "";
				objReq.CompanyID = GlobalPref.CompId;
				objReq.Preference = objPref;
				objResp = posClientPrefs.GetOutletTabPrefsByOutletID(objReq);
				if (objResp.Acknowledge == AcknowledgeType.Success)
				{
					prefs = objResp.Preference.PrefOutletTab;
                    m_bDontAllowUserOnDeffMach = objResp.Preference.PrefOutletTab.OutletGeneralTab.DontAllowUserOnDeffMach;
				}
				posClientPrefs.Close();
				return prefs;
			}
			catch (Exception ex)
			{
				FMessageBox.Show(ex.Message,
                      Title, System.Windows.MessageBoxButton.OK,
                      MessageBoxImage.Error
                      );
				if(bWriteLog)
					FConvert.LogFile("LoginLog.txt", "GetOutletsTabPreferences:" + ex.Message);
				return null;
			}
		} 

		#region ERP Login methods

		private void SetBlankRemember()
		{
			// The password is always cleared. The remember boxes keep their state when the
			// default-company box is checked, because that box forces them on in
			// chkIsDefaultCompany_Checked; -1 clears the outlet and counter selections.
			txtPWD.Password = "";
			if (chkIsDefaultCompany.IsChecked == false)
			{
				chkRememberme.IsChecked = false;
				chkRemembermyPWD.IsChecked = false;
			}
			optOutlet.SelectedID = -1;
			optCounter.SelectedID = -1;
		}
		private void CheckforPOS()
		{
			// With a user name, the server's ValidateUserLogged result, with language, POS flag,
			// user id and MAC preference, replaces m_objAlterLanguageAndPosUser. With an empty
			// name an empty object is used and bPOSUserChecked is false.
			if (sUserName.Length > 0)
			{
				Output objreply = Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.ValidateUserLogged, m_iCompanyId, sUserName, (int)PreferenceCategories.CompanyUsers, (int)PreferenceKeys.DefaultLanguageAndCounter });
				m_strErrorMsg = objreply.Message;
				m_objAlterLanguageAndPosUser = (AlterLanguageAndPosUser)objreply.ReturnData;
				bPOSUserChecked = true;
				
			}
			else
			{
				bPOSUserChecked = false;
				m_objAlterLanguageAndPosUser = new AlterLanguageAndPosUser();
			}
		}
		/// <summary>
		/// This method checks the entered user and, if the PrefValAlterLanguage is set, sets the UserAlternateLanguageId of that user in Applcation Properties
		/// And checks if PrefValMacAddr is set for the company, if it is set it selects the outlet and counter depending upon the
		/// MAc Address of the computer.
		/// </summary>
		private void GetAlternateLanguageSetByUser()
		{
			try
			{
				// POS controls are reset first, so a user who is not a POS user never keeps the
				// previous user's POS screen.
				ShowPosEnableScreen(0);				
				if (cmbRecentCompanies.SelectedValue == null)
					return;

        CheckforPOS();

        if (m_objAlterLanguageAndPosUser != null)
        {
          ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
          //store user alternatleanguageId in application resource

          Application.Current.Properties["UserAlternateLanguageId"] = m_objAlterLanguageAndPosUser.UserAlterLanguage;

          // The user's alternate language is applied only when the most recent company entry has
          // no alternate language of its own (id 0).
          if (objRecentCompanyWrapper.RecentCompanyList.Count > 0)
            if ((objRecentCompanyWrapper.RecentCompanyList[0].AlternateLanguageId == 0))
            {
              cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
            }

          // Outlets are limited to those linked to this user's id.
          optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
        }
        // This will work even the pos is selected 
        SetNewRecentDtls();

        // A machine-bound counter is looked up only for user ids above 1 whose MAC preference
        // equals 1. The reply's ID becomes the outlet and its Tag the counter, and the counter box
        // is disabled so the user cannot pick another.
        if (m_objAlterLanguageAndPosUser != null)
          if (m_objAlterLanguageAndPosUser.UserId > 1)
            if (m_objAlterLanguageAndPosUser.PrefValMacAddr == 1)
            {
              string sMac = FConvert.GetMacAddress();
              IdNamePair CounterId = (IdNamePair)Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetDefaultCounterByMAC, m_iCompanyId, sMac, m_objAlterLanguageAndPosUser.UserId }).ReturnData;

              if (CounterId != null)
              {
                optOutlet.SelectedID = CounterId.ID;
                // The outlet must be set before this filter because the filter string reads
                // optOutlet.SelectedID.
                optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                optCounter.SelectedID = Convert.ToInt32(CounterId.Tag);
                optCounter.IsEnabled = false;
              }
            }
      }
			catch (Exception ex)
			{
				SetErrorLabel(ex.Message);
			}
		}

    /// <summary>
    /// Same MAC-based outlet and counter selection as in GetAlternateLanguageSetByUser, applied to
    /// the object passed in; the parameter hides the field of the same name.
    /// </summary>
    private void MacAdddressSelection(AlterLanguageAndPosUser m_objAlterLanguageAndPosUser)
    {
      if (m_objAlterLanguageAndPosUser != null)
        if (m_objAlterLanguageAndPosUser.UserId > 1)
          if (m_objAlterLanguageAndPosUser.PrefValMacAddr == 1)
          {
            string sMac = FConvert.GetMacAddress();
            IdNamePair CounterId = (IdNamePair)Connection.CallServeRequest(ServiceType.Company,
              new object[] { 
                CompanyMethods.GetDefaultCounterByMAC, m_iCompanyId, sMac, m_objAlterLanguageAndPosUser.UserId }).ReturnData;

            if (CounterId != null)
            {
              optOutlet.SelectedID = CounterId.ID;
              optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
              optCounter.SelectedID = Convert.ToInt32(CounterId.Tag);
              optCounter.IsEnabled = false;
            }
          }
    }
		/// <summary>
		/// this method will get the remember me and remember my password user details for the selected company which matches with the entered username and set its detials
		/// in controls
		/// So the remember me and remember my password will be set once user entered a user name  thats in the recent list but for a same user name and different company 
		/// different settings can be done.
		/// </summary>
		private void SetRecentDtls()
		{
      // Looks up arrRecentCompanyList by an exact, case-sensitive match of RememberMe to the typed
      // name plus the selected company code; if nothing matches, the remember state and the user
      // name are both cleared.
      string UN = (txtUserName.Text).Trim();
			// check if any one has previously logged in with this username (because the default is remember my username)

			if (tgvCompanyList.SelectedRowIndex != null) //company is selected
			{

				if (arrRecentCompanyList.Where(p => p.RememberMe == UN &&
					p.CompanyCode == m_SelectCompanyCode).ToArray().Length > 0)
				{
					//show relevant info
					RecentCompanyList objTempList = arrRecentCompanyList.Where(p => p.RememberMe == UN &&
							p.CompanyCode == m_SelectCompanyCode).First();
					SetLoginRememberDtls(objTempList);

					//if too at start screen its already loggedin with same user
					//then focus is not changed to user Name field
					//it shud works at this time to have   other store it too.
					if ((m_objAlterLanguageAndPosUser != null) && (objTempList.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode))
					{
						// Outlet and counter are restored only when the match belongs to the
						// company shown in cmbRecentCompanies and POS user data is loaded, because
						// the counter filter needs the user id.
						optOutlet.SelectedID = objTempList.OutletId;
						optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
						optCounter.SelectedID = objTempList.CounterId;
					}
				}
				else
				{
					SetBlankRemember();
					txtUserName.Text = "";
				}
			}
		}
    private void SetNewRecentDtls()
    {
      string UN = (txtUserName.Text).Trim();
      // check if any one has previously logged in with this username (because the default is remember my username)

      if (tgvCompanyList.SelectedRowIndex != null) //company is selected
      {
        // Unlike SetRecentDtls, this searches RecentLoginList, skips entries without a user name,
        // and compares names ignoring case: typing "Admin" finds a stored "admin". When nothing
        // matches the typed name is kept and only the remember state is cleared.
        if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() &&
          p.CompanyCode == m_SelectCompanyCode).ToArray().Length > 0)
        {
          //show relevant info
          RecentLoginDtls objTempList = objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() &&
              p.CompanyCode == m_SelectCompanyCode).First();
          SetNewLoginRememberDtls(objTempList);

          //if too at start screen its already loggedin with same user
          //then focus is not changed to user Name field
          //it shud works at this time to have   other store it too.
          if ((m_objAlterLanguageAndPosUser != null) && (objTempList.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode))
          {
            optOutlet.SelectedID = objTempList.OutletId;
            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
            optCounter.SelectedID = objTempList.CounterId;
          }
        }
        else
        {
          SetBlankRemember();
        }
      }
    }
		/// <summary>
		/// this method gets the machine attribute which is determined depending upon the mac Address
		/// </summary>
		/// <returns></returns>

		private int GetMacAddressfromPref()
		{
            // Reads the company preferences cached in application properties under "Preference"
            // and returns the CompanyUsers / DefaultLanguageAndCounter value.
            CompanyPreferences objPref = Application.Current.Properties["Preference"] as CompanyPreferences;

			return Preference.GetValue(objPref, PreferenceCategories.CompanyUsers, (int)PreferenceKeys.DefaultLanguageAndCounter);
		}
		#endregion ERP Login methods

		#region Login Events
		/// <summary>
		/// key down event for password field. If capslock is on the message is displayed else btnSignIn_click method is called 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>

		private void txtPWD_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// While Caps Lock is on, only the warning is shown and Enter does not start sign-in;
			// the warning is hidden on the next non-Enter key once Caps Lock is off.
			if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.Capital))
			{
				lblCaptionOn.Text = GlobalPref.GetResourceValueResx("lbCapsLockOn");
				lblCaptionOn.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				if (e.Key == System.Windows.Input.Key.Return)
				{
					// btnSignIn_Click does not use its sender or event arguments, so passing nulls
					// is enough.
					btnSignIn_Click(null, null);
				}
				else
				{
					lblCaptionOn.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
		}
		/// <summary>
		/// Checked event for remember me checkbox depending upon the mode the remember me is maded to visible/Invisible and checked/unchecked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkIsDefaultCompany_Checked(object sender, RoutedEventArgs e)
		{
			CheckBox chkBox = sender as CheckBox;

            // Domain users never get the remember boxes. For other users, checking the
            // default-company box forces both remember boxes on and locks them, and unchecking it
            // clears and unlocks them.
            if (m_IsDomainUser)
			{
                chkRememberme.Visibility = chkRemembermyPWD.Visibility = System.Windows.Visibility.Collapsed;
                chkRemembermyPWD.IsChecked = chkRememberme.IsChecked = false;                
			}
			else
			{
                chkRemembermyPWD.Visibility = chkRememberme.Visibility = System.Windows.Visibility.Visible;
                chkRemembermyPWD.IsChecked = chkRememberme.IsChecked = (chkBox.IsChecked == true) ? true : false;
				chkRememberme.IsEnabled = chkRemembermyPWD.IsEnabled = !(chkBox.IsChecked == true);
			}
			
            // After unchecking, the selected company's remember setting is loaded, and when
            // bAllowRem is true both remember boxes are cleared and hidden again.
            if (chkBox.IsChecked == false)
			{
				#region start up login 

					string sCompCode = (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode;

					#region abnormal start up company was selected

						GetAllowRemmberSetting(sCompCode);

						if (bAllowRem == true)
						{
							#region abnormal start up company was selected

								chkRememberme.IsChecked = false;
								chkRemembermyPWD.IsChecked = false;
								chkRememberme.Visibility = chkRemembermyPWD.Visibility = System.Windows.Visibility.Collapsed;							
							#endregion abnormal start up company was selected
						}
					#endregion	abnormal start up company was selected
				#endregion start up login 
			}
		}

		#endregion
		#endregion methods

		#region Tool Bar
		
		private void btnRestore_Click(object sender, RoutedEventArgs e)
		{
			Focus.DataManagement.UI.wndRestore wndResr = new Focus.DataManagement.UI.wndRestore();
			wndResr.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			wndResr.Title = GlobalPref.GetResourceValueResx("lbRestoreCompany");
			wndResr.Width = this.Width;
			wndResr.Height = this.Height;
			wndResr.ShowInTaskbar = false;
			wndResr.ShowDialog();

			// An empty or null code means nothing was restored. Otherwise the list is reloaded,
			// the first returned company is selected, and all entered and remembered login fields
			// are cleared.
			if (wndResr.CompanyCode != null && wndResr.CompanyCode.Length > 0)
			{
        CompanyList[] objCompanyList = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetCompanyListAfterRestore, wndResr.CompanyCode }).ReturnData;
        LoadCompaniesList(objCompanyList);
        cmbRecentCompanies.SelectedValue = objCompanyList[0].Code;
        chkIsDefaultCompany.IsChecked = false;
				chkRememberme.IsChecked = false;
				txtUserName.Text = "";
				chkRemembermyPWD.IsChecked = false;
				txtPWD.Password = "";
			}
		}

		private void btnServerSetting_Click(object sender, RoutedEventArgs e)
		{
			ServerSetting.UI.WndServerSettings wndServerSet = new ServerSetting.UI.WndServerSettings(new ServerSetting.UI.ServerSettingDetails().GetServerSettingDtls());
			wndServerSet.Width = this.Width;
			wndServerSet.Height = this.Height;
			if (wndServerSet.ShowDialog() == true)
			{
				if (wndServerSet.IsCompanyServerChecked == true)
				{
					// Passing null reloads the company list from the newly chosen server.
					LoadCompaniesList(null);

					if (wndServerSet.IsRecentComapnyFileDelete == true)// flage to delete RecentCompanies.xml
					{
						arrRecentCompanyList = new List<RecentCompanyList>();
						txtUserName.Text = txtPWD.Password = "";

						// The language handler is detached while the selections are nulled, so
						// clearing them does not run cmbLanguage_SelectionChanged, and it is
						// attached again afterwards.
						cmbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
						cmbLanguage.SelectedValue = cmbAlterLanguage.SelectedValue = cmbRecentCompanies.SelectedValue = null;
						cmbLanguage.SelectionChanged += new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);

						chkRememberme.IsChecked = chkRemembermyPWD.IsChecked = false;
					}
				}
			}
		}

		#endregion 

		#region Recent Login
    /// <summary>
    /// Set by btnok_Click just before DialogResult becomes true, so callers read it after the
    /// dialog returns true.
    /// </summary>
    public RecentCompanyList AccessRecentCompanyList { get; set; }
		#endregion privte methods
    private void btnok_Click(object sender, RoutedEventArgs e)
    {
      // With no selection the most recent company (index 0) is used; with an empty recent list the
      // method returns and the window stays open.
      if (cmbRecentCompanies.SelectedItem == null)
      {
        if (arrRecentCompanyList.Count == 0)
          return;
        this.AccessRecentCompanyList = arrRecentCompanyList[0];
      }
      else
      {
        this.AccessRecentCompanyList = cmbRecentCompanies.SelectedItem as RecentCompanyList;
      }
      this.DialogResult = true;
      this.Close();
    }
	}
}

/*
 * Handles company selection, language binding, recall of remembered logins and OTP submission for
 * the login window. Picking a grid row or a recent-companies entry sets m_SelectCompanyCode and
 * loads that company's languages. The user name, password, remember ticks and POS outlet and
 * counter are then filled from objRecentCompanyWrapper.RecentLoginList. Shared fields such as
 * m_iCompanyId, sUserName, bAllowRem and m_objAlterLanguageAndPosUser carry state between
 * handlers. Callers set sUserName and m_iCompanyId before CheckforPOS and read
 * m_objAlterLanguageAndPosUser after it. The current company id is also published in
 * Application.Current.Properties["CompId"].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Threading;

using Focus.Company.DataStructs;
using Focus.Conn;
using FControls;
using System.Windows.Media.Effects;
using Focus.Common.DataStructs;


using Focus.Security.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewLogin.xaml
    /// </summary>
    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Runs on a click in the company grid. With no recent companies the form is reset and
        /// filled from the row index. With recent companies the row's Code goes to SetUserDetails.
        /// Either way the code is then recorded and the company's remember rule applied.
        /// </summary>
        private void tgvCompanyList_Click(object sender, FControls.FGrid.ClickEventArgs e)
        {
            if (e != null)
            {
                lblError.Content = "";

                // This branch needs a non-empty company list and an empty recent list. It resets
                // through MakeitEmpty and fills by row index rather than by code.
                if (objRecentCompanyWrapper != null && objRecentCompanyWrapper.RecentCompanyList != null && objRecentCompanyWrapper.RecentCompanyList.Count == 0 && m_objCompanyList != null && m_objCompanyList.Count() > 0)
                {
                    MakeitEmpty();
                    ShowPosEnableScreen(0);                        
                    SetDefaultDetails(e.RowIndex);
                }

                // A row whose Code cell is null ends the handler here, before m_SelectCompanyCode
                // is touched.
                if (objRecentCompanyWrapper != null && objRecentCompanyWrapper.RecentCompanyList != null && objRecentCompanyWrapper.RecentCompanyList.Count > 0 && m_objCompanyList != null && m_objCompanyList.Count() > 0)
                {
                    ShowPosEnableScreen(0);
                    if (tgvCompanyList.GetText(e.RowIndex, "Code") == null)
                    {
                        return;
                    }
                    SetUserDetails(tgvCompanyList.GetText(e.RowIndex, "Code").ToString());
                }
                  // Reached after either branch, and also when neither condition held. This means
                  // every click on a row with a Code updates the selected code and the remember
                  // check boxes.
                  if (tgvCompanyList.GetText(e.RowIndex, "Code") == null)
                      return;
                  m_SelectCompanyCode = tgvCompanyList.GetText(e.RowIndex, "Code").ToString();
                  GetAllowRemmberSetting(m_SelectCompanyCode);
            }
        }

        /// <summary>
        /// Returns the company's DonotAllowRememberCredentials flag, so true means remembering is
        /// not allowed. In that case both remember boxes are hidden and unticked. An empty code
        /// falls back to the code derived from m_iCompanyId. A code missing from m_objCompanyList
        /// changes nothing and returns the previous bAllowRem.
        /// </summary>
        bool GetAllowRemmberSetting(string strCode)
        {
            if (strCode.Length == 0)
                strCode = FConvert.CompanyCodeFromId(m_iCompanyId);
            
            if (m_objCompanyList != null && m_objCompanyList.Length > 0
                && m_objCompanyList.Where(p => p.Code == strCode).Count() > 0)
            {
                bAllowRem = m_objCompanyList.Where(p => p.Code == strCode).First().DonotAllowRememberCredentials;
                // Example: a flag of true collapses both boxes and clears any tick. A flag of
                // false makes them visible and leaves their ticks as they were.
                chkRememberme.Visibility = chkRemembermyPWD.Visibility = bAllowRem ? Visibility.Collapsed : Visibility.Visible;
                if (chkRememberme.IsChecked == true && bAllowRem)
                    chkRememberme.IsChecked = false;
                if (chkRemembermyPWD.IsChecked == true && bAllowRem)
                    chkRemembermyPWD.IsChecked = false;
            }
            return bAllowRem;
        }

        /// <summary>
        /// Makes the grid row the current company and rebuilds the recent-companies combo with that
        /// company first. Nothing is refreshed when the row's code equals the code already
        /// selected.
        /// </summary>
        void GetCompanyRowSelected(int RowIndex)
        {
            string m_SelectCompanyCodeOld = m_SelectCompanyCode;
            m_SelectCompanyCode = tgvCompanyList.GetText(RowIndex, "Code").ToString();

            // This early exit stops a repeated pick of the same row from reloading languages and
            // rebuilding the recent list.
            if (m_SelectCompanyCodeOld == m_SelectCompanyCode)
                return;

            SetLanguageWiseCompany(m_SelectCompanyCode);


            m_SelectCompanyName = tgvCompanyList.GetText(RowIndex, "Name").ToString();
            // One assignment sets both m_iCompanyId and the application-wide CompId property.
            Application.Current.Properties["CompId"] = m_iCompanyId = GetCompanyId(m_SelectCompanyCode);
            objCurrentCompny = new RecentCompanyList();
            objCurrentCompny.CompanyName = m_SelectCompanyName;
            objCurrentCompny.CompanyCode = m_SelectCompanyCode;

            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).Count() > 0)
            {
                CompanyList m_Comp = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First();
                objCurrentCompny.AccountingDate = m_Comp.FiscalDate;
                // If building the display date from FiscalDate and m_objCalType fails,
                // AccountingPeriod stays unset. The error is logged only when bWriteLog is on, and
                // selection continues.
                try
                {
                    var dtDate = new Focus.Common.DataStructs.Date(m_Comp.FiscalDate,m_objCalType);
                    objCurrentCompny.AccountingPeriod = dtDate.ToString();
                }
                catch (Exception ex)
                {
                    if (bWriteLog)
                    {
                        FConvert.LogFile("LoginLog.txt", ex.Message);
                    } 
                }
            }
            // The current company goes first, followed by the stored entries minus any with the
            // same code, so it appears once and on top. Example: stored [B, A, C] and selecting A
            // gives [A, B, C].
            List<RecentCompanyList> arrRecentCompanyList = new List<RecentCompanyList>();
            arrRecentCompanyList.Add(objCurrentCompny);
            if (arrRecentCompanyListPersistant.Count > 0)
            {
                if (arrRecentCompanyListPersistant.Where(p => p.CompanyCode == m_SelectCompanyCode).Count() > 0)
                {
                    arrRecentCompanyList.AddRange(arrRecentCompanyListPersistant.Where(p => p.CompanyCode != m_SelectCompanyCode).ToList());

                }
                else
                {
                    arrRecentCompanyList.AddRange(arrRecentCompanyListPersistant);
                }
            }
            // The handler is detached while the source and index are reset. Setting SelectedIndex
            // to 0 therefore does not raise cmbRecentCompanies_SelectionChanged and call SetRow.
            cmbRecentCompanies.SelectionChanged -= new SelectionChangedEventHandler(cmbRecentCompanies_SelectionChanged);
            cmbRecentCompanies.ItemsSource = null;
            cmbRecentCompanies.ItemsSource = arrRecentCompanyList;
            cmbRecentCompanies.SelectedIndex = 0;
            cmbRecentCompanies.SelectionChanged += new SelectionChangedEventHandler(cmbRecentCompanies_SelectionChanged);

            SetRememberPwd(m_SelectCompanyCode);
        }

        /// <summary>
        /// Binds the company's languages to cmbLanguage, and to cmbAlterLanguage when there are
        /// several. Both select the entry marked bDefault. First() throws if no entry is marked, so
        /// each language array needs at least one default.
        /// </summary>
        private void SetLanguageWiseCompany(string m_SelectCompanyCode)
        {
            if (m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).ToArray().Length > 0)
            {
                AllLanguagues[] arrAllLanguages = m_objCompanyList.Where(p => p.Code == m_SelectCompanyCode).First().arrAllLanguagues;
                // The handler is detached only while ItemsSource and the paths change. It is
                // attached again before SelectedValue is set below, so choosing the default still
                // raises cmbLanguage_SelectionChanged.
                cmbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                cmbLanguage.ItemsSource = arrAllLanguages;
                cmbLanguage.DisplayMemberPath = "sLanguageName";
                cmbLanguage.SelectedValuePath = "iLanguageId";
                cmbLanguage.SelectionChanged += new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                Application.Current.Properties["CompanyDefaultLanguageId"] = arrAllLanguages.Where(p => p.bDefault == true).First().iLanguageId;
                cmbLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];              

                // A single language hides the alternate-language label and combo. Otherwise they
                // are shown and bound to the same array.
                if (arrAllLanguages.Length == 1)
                {
                    lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Visible;
                    cmbAlterLanguage.ItemsSource = arrAllLanguages;
                    cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                    cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                    cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                }
            }
        }


        /// <summary>
        /// Switches to the chosen recent company by code through SetRow. If the item is not a
        /// RecentCompanyList the cast failure is swallowed, CompanyCode stays empty and nothing
        /// changes.
        /// </summary>
        private void cmbRecentCompanies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A deselection carries no added item and is ignored.
            if (e.AddedItems.Count == 0)
                return;
            string CompanyCode = "";
            lblError.Content = "";
            try
            {
                CompanyCode = ((RecentCompanyList)e.AddedItems[0]).CompanyCode;
            }
            catch (Exception ex)
            {
            }

            if (CompanyCode != "")
            {
                m_SelectCompanyCode = CompanyCode;
                ShowPosEnableScreen(0);
                SetRow(CompanyCode);                               
            }
        }

        /// <summary>
        /// Applies a company by code. It binds languages, may select the grid row, and fills the
        /// login fields from the first remembered login for that code. Without such a login it
        /// falls back to GetCompanyRowSelected. Any exception is logged when bWriteLog is on and
        /// shown through SetErrorLabel.
        /// </summary>
        void setSelectCompany(string Code, bool isfromGrid)
        {
            try
            {
                if (m_objCompanyList == null)
                    return;
                if (m_objCompanyList.Where(p => p.Code == Code).ToArray().Length > 0)
                {
                    AllLanguagues[] arrAllLanguages = m_objCompanyList.Where(p => p.Code == Code).First().arrAllLanguagues;
                    cmbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                    cmbLanguage.ItemsSource = arrAllLanguages;
                    cmbLanguage.DisplayMemberPath = "sLanguageName";
                    cmbLanguage.SelectedValuePath = "iLanguageId";
                    cmbLanguage.SelectionChanged += new SelectionChangedEventHandler(cmbLanguage_SelectionChanged);
                    Application.Current.Properties["CompanyDefaultLanguageId"] = arrAllLanguages.Where(p => p.bDefault == true).First().iLanguageId;
                    cmbLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];

                    // With no remembered logins at all, the grid row is selected here too. A code
                    // missing from the grid (-1) returns early and skips the credential filling
                    // below.
                    if (objRecentCompanyWrapper.RecentLoginList.Count == 0 && arrAllLanguages.Length > 1)
                    {
                        cmbAlterLanguage.ItemsSource = arrAllLanguages;
                        cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                        cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                        cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];

                        int[] A = new int[1];
                        int iRowIndex = GetRowIndexOfSelectedCompany(Code);
                        if (iRowIndex == -1)
                            return;
                        A[0] = iRowIndex;
                        tgvCompanyList.SelectedRowIndex = A;
                    }
                    else
                    {
                        if (arrAllLanguages.Length > 1)
                        {
                            cmbAlterLanguage.ItemsSource = arrAllLanguages;
                            cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                            cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                            cmbAlterLanguage.SelectedValue = Application.Current.Properties["CompanyDefaultLanguageId"];
                        }
                    }

                    // This method only collapses the alternate-language pair. Making it visible
                    // for several languages is done by SetLanguageWiseCompany.
                    if (arrAllLanguages.Length == 1)
                    {
                        lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = Visibility.Collapsed;
                    }

                    m_iCompanyId = GetCompanyId(Code);
                    // If a stored login exists, a stored password is decrypted into the box. The
                    // remember-password tick is set exactly when a password results.
                    if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == Code).Count() > 0)
                    {
                        RecentLoginDtls newLoginCredentials = objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == Code).First();
                        if (newLoginCredentials.UserName != null && newLoginCredentials.UserName.Length > 0)
                        {
                            txtUserName.Text = newLoginCredentials.UserName;
                            if (newLoginCredentials.RememberPwd.Length > 0)
                            {
                                txtPWD.Password = global::Focus.Synchronization.DataStructs.EncryptDecrypt.DecryptString(newLoginCredentials.RememberPwd, "");
                            }
                            else
                                txtPWD.Password = "";
                            chkRememberme.IsChecked = true;
                            chkRemembermyPWD.IsChecked = txtPWD.Password.Length > 0;
                            cmbAlterLanguage.SelectedValue = newLoginCredentials.AlternateLanguageId;

                            // sUserName and the code are set before CheckforPOS. Its PosUser then
                            // decides the POS screen before the outlet and counter are restored.
                            if (newLoginCredentials.UserName.Length > 0)
                            {
                                m_SelectCompanyCode = Code;
                                sUserName = newLoginCredentials.UserName.Trim();
                                CheckforPOS();
                                ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                                optOutlet.SelectedID = newLoginCredentials.OutletId;
                                optCounter.SelectedID = newLoginCredentials.CounterId;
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
                        // The grid-row path is used, and it returns early when the code is already
                        // m_SelectCompanyCode.
                        GetCompanyRowSelected(GetRowIndexOfSelectedCompany(Code));
                    }
                }
                lblError.Content = "";
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                {
                    FConvert.LogFile("LoginLog.txt", "setSelectCompany:" + ex.Message);
                }
                SetErrorLabel(ex.Message);
            }

        }

        /// <summary>
        /// Selects the company's row through a one-element SelectedRowIndex array, stores its Name
        /// and restores remembered credentials. Nothing happens when the list is empty or the code
        /// has no row.
        /// </summary>
        void SetCompListTreeSelected(string sCompanyCode)
        {
            int[] A = new int[1];
            if (m_ComapnyListCount > 0)
            {
                int iRowIndex = GetRowIndexOfSelectedCompany(sCompanyCode);
                if (iRowIndex == -1)
                    return;
                A[0] = iRowIndex;
                tgvCompanyList.SelectedRowIndex = A;
                m_SelectCompanyName = tgvCompanyList.GetText(iRowIndex, "Name").ToString();
                SetRememberPwd(sCompanyCode);
            }
        }

        /// <summary>
        /// Works only while a grid row is selected. With a remembered login for the code, its
        /// details, the company id and the POS info are loaded. Outlet and counter are restored
        /// only when the code matches the current recent-companies item and POS info exists. A null
        /// or zero PosUser finally hides the POS screen. Without a remembered login, the remember
        /// fields and the user name are cleared.
        /// </summary>
        void SetRememberPwd(string sCompanyCode)
        {
            if (tgvCompanyList.SelectedRowIndex != null)
            {
                if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == sCompanyCode).ToArray().Length > 0)
                {  
                    RecentLoginDtls newLoginCredentials = objRecentCompanyWrapper.RecentLoginList.Where(p => p.CompanyCode == sCompanyCode).First();

                    SetNewLoginRememberDtls(newLoginCredentials);
                    sUserName = (string.IsNullOrEmpty(newLoginCredentials.UserName) ? "" : newLoginCredentials.UserName);

                    m_iCompanyId = GetCompanyId(newLoginCredentials.CompanyCode);
                    CheckforPOS();

                    if (m_objAlterLanguageAndPosUser != null && newLoginCredentials.CompanyCode == (cmbRecentCompanies.SelectedItem as RecentCompanyList).CompanyCode)
                    {
                        Application.Current.Properties["CompId"] = m_iCompanyId;
                        // Outlets are filtered to the user before OutletId is set. Counters are
                        // then filtered by the selected outlet and the user before CounterId is
                        // set. Example: UserId 7 and outlet 3 give the filter "iOutlet=3 and
                        // iUser=7".
                        optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;

                        optOutlet.SelectedID = newLoginCredentials.OutletId;

                        optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
                        optCounter.SelectedID = newLoginCredentials.CounterId;
                        // A PrefValMacAddr of 1 sends counter selection through
                        // MacAdddressSelection. Any other value leaves optCounter enabled.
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

                    if (m_objAlterLanguageAndPosUser == null || m_objAlterLanguageAndPosUser.PosUser == 0)
                    {
                        ShowPosEnableScreen(0);
                        return;
                    }                    
                }
                else
                {
                    SetBlankRemember();
                    txtUserName.Text = "";
                    ShowPosEnableScreen(0);
                }
            }
        }

        /// <summary>
        /// Leaving the user-name box clears outlet and counter to -1 and hides the POS screen. An
        /// empty name clears the remembered fields. Otherwise remembered details are looked up only
        /// when the company allows remembering, which is when GetAllowRemmberSetting returns false.
        /// </summary>
        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            lblError.Content = "";
            sUserName = txtUserName.Text.Trim();
            optOutlet.SelectedID = -1;
            optCounter.SelectedID = -1;
            ShowPosEnableScreen(0);
            if (sUserName == "")
            {
                SetBlankRemember();
                return;
            }
            
                if (!GetAllowRemmberSetting(m_SelectCompanyCode))
                {
                    FetchDetails();
                }
        }

        /// <summary>
        /// Finds a remembered login whose name matches the typed name (ignoring case) and whose
        /// company is the selected grid row. OutletId -1 hides the POS screen and fills name and
        /// password through SetUserNamePassword, together with the company's recent entry if it has
        /// one. A positive OutletId loads POS details instead. An OutletId of 0 matches neither
        /// branch. With no match, a name other than "su" is checked for POS rights, and "su" only
        /// clears the remembered fields.
        /// </summary>
        void FetchDetails()
        {
            if (tgvCompanyList.SelectedRowIndex != null)
            {
                string UN = txtUserName.Text.Trim();
                int[] A = tgvCompanyList.SelectedRowIndex;
                // The first selected grid row decides the company here and overwrites
                // m_SelectCompanyCode and CompId.
                m_SelectCompanyCode = tgvCompanyList.GetText(A[0], "Code").ToString();
                string sCode = m_SelectCompanyCode;
                m_iCompanyId = GetCompanyId(sCode);
                Application.Current.Properties["CompId"] = m_iCompanyId;
                if (objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() && p.CompanyCode == sCode).ToArray().Length > 0)
                {
                    RecentLoginDtls newLoginCredentials = objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName != null && p.UserName.ToLower() == UN.ToLower() && p.CompanyCode == sCode).First();
                    if (newLoginCredentials.OutletId == -1)
                    {
                        ShowPosEnableScreen(0);
                        if (objRecentCompanyWrapper.RecentCompanyList.Where(p => p.CompanyCode == sCode).Count() > 0)
                        {
                            RecentCompanyList newcompanyData = objRecentCompanyWrapper.RecentCompanyList.Where(p => p.CompanyCode == sCode).First();
                            SetUserNamePassword(sCode, newLoginCredentials, newcompanyData);
                        }
                        else
                        {
                            SetUserNamePassword(sCode, newLoginCredentials, null);
                        }
                    }
                    if (newLoginCredentials.OutletId > 0)
                    {
                        sUserName = UN;
                        m_iCompanyId = GetCompanyId(newLoginCredentials.CompanyCode);
                        CheckforPOS();
                        setPosDetails(newLoginCredentials);
                        return;
                    }
                }
                else
                {
                    if (UN != "su")
                    {
                        sUserName = UN;

                        CheckforPOS();
                        
                        // A POS user gets outlets filtered to its UserId and the POS screen. A
                        // non-POS user gets the screen hidden. Both clear the password and the
                        // remember ticks, because the typed name has no remembered login for this
                        // company.
                        if (m_objAlterLanguageAndPosUser != null && m_objAlterLanguageAndPosUser.PosUser > 0)
                        {
                            
                            optOutlet.Filter = "";
                            optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
                            ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                            txtPWD.Password = "";
                            chkRememberme.IsChecked = false;
                            chkRemembermyPWD.IsChecked = false;
                        }

						if (m_objAlterLanguageAndPosUser != null && m_objAlterLanguageAndPosUser.PosUser==0)
                        {
                            ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                            txtPWD.Password = "";
                            chkRememberme.IsChecked = false;
                            chkRemembermyPWD.IsChecked = false;
                            return;
                        }
                    }
                    else
                    {
                        SetBlankRemember();
                    }
                }
            }
        }

        /// <summary>
        /// Runs CheckforPOS inside the BackgroundWorker's DoWork, and the completion handler
        /// applies the result.
        /// </summary>
        private void UNameBw_DoWork(object sender, DoWorkEventArgs e)
        {
            CheckforPOS();
        }

        /// <summary>
        /// Applies the fetched POS info: the POS screen follows PosUser, UserAlternateLanguageId is
        /// published and outlets are filtered to the user. SetNewRecentDtls runs even when no info
        /// came back. The user's alternate language is selected when the first recent company
        /// stores 0. Otherwise it is selected only for a POS user, and with no recent companies
        /// also only for a POS user.
        /// </summary>
        private void UNameBw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_objAlterLanguageAndPosUser!=null)
            {
                ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                Application.Current.Properties["UserAlternateLanguageId"] = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                if (objRecentCompanyWrapper.RecentCompanyList.Count > 0)
                {
                    if (objRecentCompanyWrapper.RecentCompanyList[0].AlternateLanguageId == 0)
                    {
                        cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                    }
                    else if (m_objAlterLanguageAndPosUser.PosUser>0)
                    {
                        cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                    }
                }
                else if (m_objAlterLanguageAndPosUser.PosUser > 0)
                {
                    cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                }
                optOutlet.Filter = "iUser="+m_objAlterLanguageAndPosUser.UserId;
            }
           

            SetNewRecentDtls();

        }
        private void objGetUlternateLang_OnProgressComplated(object sender, EventArgs e)
        {

        }

        private void btnMigration_Click(object sender, RoutedEventArgs e)
        {
        }

        private void tgvCompanyList_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the user name, the OTP parsed as Int32 and the company id to the Security service
        /// call IsValidUser_. A non-empty message goes to lblOTPError, and the newly built
        /// LoginStruct keeps its initial Status, which then chooses between onSuccessfullLogin and
        /// msgLoginStatus. On success a session error returned by reference is shown in a message
        /// box. Non-numeric OTP text makes Convert.ToInt32 throw. That error, like any other, is
        /// shown in a box and in lblOTPError.
        /// </summary>
        private void btnSubmitOTP_Click(object sender, RoutedEventArgs e)
        {
            LoginStruct objLoginDtls = new LoginStruct();
            try
            {
                Output objRec = global::Focus.Conn.Connection.CallServeRequest(ServiceType.Security, new object[] { SecurityMethods.IsValidUser_, txtUserName.Text    ,Convert.ToInt32(txtOTP.Text),m_iCompanyId });
                
                m_strErrorMsg = objRec.Message;
                if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
                {
                    lblOTPError.Content = m_strErrorMsg;
                }
                else
                {
                    objLoginDtls = (LoginStruct)objRec.ReturnData;
                }
                if (objLoginDtls.Status == LoginStatus.Success)
                {
                    onSuccessfullLogin(objLoginDtls, ref m_strSessionerror);
                    if (m_strSessionerror.Length > 0)
                    {
                        FMessageBox.Show(m_strSessionerror, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    msgLoginStatus(objLoginDtls.Status);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "");
                lblOTPError.Content = ex.Message.ToString();
                return;
            }
        }

        /// <summary>
        /// Returns to the sign-in panel. The OTP panel is Hidden rather than Collapsed, so it keeps
        /// its layout space.
        /// </summary>
        private void btnCancelOTP_Click(object sender, RoutedEventArgs e)
        {
            grdUserSignIn.Visibility = Visibility.Visible;
            grdOTP.Visibility = Visibility.Hidden;
        }
    }
}

/*
 * Login window code-behind: it restores remembered users and languages for a company, calls the
 * server to check credentials, and records recent companies on disk. The company array
 * m_objCompanyList is the shared reference that the language combos, the recent-company pruning
 * and the logo scan all look companies up in by Code. Recent logins are kept in memory through
 * RecentCompanyWrapper, stored in Application.Current.Properties. They are written to
 * ERPXML\RecentCompanies.xml beside the executing assembly, and logos are written to its
 * CompanyLogos folder as Logo8<code>.png. Server replies are LoginStatus values, which
 * msgLoginStatus turns into localized text on either the sign-in label or the OTP label.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Focus.Common.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Company.DataStructs;
using Focus.Security.DataStructs;
using Focus.Synchronization.DataStructs;

using System.Data;
using System.Xml.Serialization;
using FControls;
using System.Xml.Linq;
using Focus.Pos.BusinessObjects;


using System.Diagnostics.Eventing.Reader;
namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewLogin.xaml
    /// </summary>
    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {


        /// <summary>
        /// Rebinds both language combos to the languages of the company whose Code matches; when no
        /// company matches, nothing changes. The SelectionChanged handler is detached only while
        /// ItemsSource and the paths are swapped, so rebinding does not fire it. It is reattached
        /// before SelectedValue is set, so restoring the remembered language does run
        /// cmbLanguage_SelectionChanged.
        /// </summary>
        private void SetRecentCompLanguage(string strCompanyCode, RecentLoginDtls objRecentLoginDetails)
        {
            if (m_objCompanyList.Where(p => p.Code == strCompanyCode).ToArray().Length > 0)
            {
                AllLanguagues[] arrAllLanguagues = m_objCompanyList.Where(p => p.Code == strCompanyCode).First().arrAllLanguagues;
                cmbLanguage.SelectionChanged -= cmbLanguage_SelectionChanged;
                cmbLanguage.ItemsSource = arrAllLanguagues;
                cmbLanguage.DisplayMemberPath = "sLanguageName";
                cmbLanguage.SelectedValuePath = "iLanguageId";
                cmbLanguage.SelectionChanged += cmbLanguage_SelectionChanged;
                // First() throws InvalidOperationException if no language of the company has
                // bDefault set, so each company is expected to carry exactly one default language.
                Application.Current.Properties["CompanyDefaultLanguageId"] = arrAllLanguagues.Where(p => p.bDefault == true).First().iLanguageId;
                cmbLanguage.SelectedValue = objRecentLoginDetails.LanguageId;

                // The alternate-language row is collapsed only when the company has exactly one
                // language; any other count, including zero, leaves it visible.
                lblAlterLanguage.Visibility = cmbAlterLanguage.Visibility = arrAllLanguagues.Length == 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                cmbAlterLanguage.ItemsSource = arrAllLanguagues;
                cmbAlterLanguage.DisplayMemberPath = "sLanguageName";
                cmbAlterLanguage.SelectedValuePath = "iLanguageId";
                cmbAlterLanguage.SelectedValue = objRecentLoginDetails.AlternateLanguageId;
            }
        }

        /// <summary>
        /// With null details nothing is touched. Otherwise each remember checkbox is ticked exactly
        /// when its stored value is non-empty, and the default-company box is cleared only when no
        /// recent-company entry is passed.
        /// </summary>
        private void SetUserNamePassword(string strCompanyCode, RecentLoginDtls objRecentLoginDetails, RecentCompanyList objRecentCompanyList)
        {
            if (objRecentLoginDetails != null)
            {
                txtUserName.Text = string.IsNullOrEmpty(objRecentLoginDetails.UserName) ? "" : objRecentLoginDetails.UserName;
                // The stored password is kept encrypted and is decrypted through
                // EncryptDecrypt.DecryptString only when present; an empty value yields an empty
                // password box.
                txtPWD.Password = string.IsNullOrEmpty(objRecentLoginDetails.RememberPwd) ? "" : EncryptDecrypt.DecryptString(objRecentLoginDetails.RememberPwd, "");
                chkRememberme.IsChecked = !string.IsNullOrEmpty(objRecentLoginDetails.UserName);
                chkRemembermyPWD.IsChecked = !string.IsNullOrEmpty(objRecentLoginDetails.RememberPwd);
                if (objRecentCompanyList == null)
                    chkIsDefaultCompany.IsChecked = false;

            }

        }

        /// <summary>
        /// Resolves the CompanyLogos folder next to the assembly and creates it when absent. It
        /// then matches every file against every company, leaving in _list only the codes of
        /// companies that have no Logo8&lt;code&gt; file.
        /// </summary>
        private void GetCompanyLogoLoad()
        {
            string sCompanyLogoFilePath = string.Empty;
            string logodir = "/CompanyLogos";
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            // LocalPath is cut just after its last backslash, giving the assembly's folder with a
            // trailing separator, to which the logo folder name is appended.
            sCompanyLogoFilePath = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf('\\') + 1);
            sCompanyLogoFilePath += logodir;


            if (!Directory.Exists(sCompanyLogoFilePath))
            {
                Directory.CreateDirectory(sCompanyLogoFilePath);
            }

            DirectoryInfo d = new DirectoryInfo(sCompanyLogoFilePath);
            FileInfo[] Files = d.GetFiles();
            List<string> _list = m_objCompanyList.Select(p => p.Code).ToList();
            for (int i = 0; i < m_objCompanyList.Length; i++)
            {
                for (int j = 0; j < Files.Length; j++)
                {

                    // Only the text before the first dot is compared, so both "Logo8AB1.png" and
                    // "Logo8AB1.old.png" match company code AB1.
                    if (Files[j].Name.Split('.')[0] == "Logo8" + m_objCompanyList[i].Code)
                    {
                        _list.Remove(m_objCompanyList[i].Code);
                    }
                }
            }
        }

        /// <summary>
        /// Sends GetLanguagesDetailList to the Company service with GlobalPref.CompId and keeps the
        /// server message in m_strErrorMsg. On an exception it shows the inner exception's message
        /// when there is one, logs only when bWriteLog is set, and returns null, so callers must
        /// handle a null result.
        /// </summary>
        private LanguageDetails getLanguagesDetails(int iCompanyId)
        {
            try
            {
                var objRetOutput = Connection.CallServeRequest(ServiceType.Company, new object[2] { CompanyMethods.GetLanguagesDetailList, GlobalPref.CompId, });
                m_strErrorMsg = objRetOutput.Message;
                return (LanguageDetails)objRetOutput.ReturnData;
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.InnerException != null ? e.InnerException.Message : e.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "getLanguagesDetails:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Moves the given company to the head of arrRecentCompanyList, so the list stays
        /// most-recent-first with one entry per CompanyCode. It rewrites the whole list to
        /// RecentCompanies.xml and then stores the current company logo. Any exception is shown
        /// through SetErrorLabel rather than thrown.
        /// </summary>
        private void AddinRecentCompanies(RecentCompanyList objRecentCompanyList, int iLanguageId)
        {
            XmlSerializer xmls = new XmlSerializer(typeof(List<RecentCompanyList>));
            string sDirPath = String.Empty;
            string sFilePath = String.Empty;

            try
            {
                // Path.GetDirectoryName on the CodeBase URI keeps its file-scheme prefix, and the
                // next line strips that six-character prefix to leave a local path.
                sDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase) + "\\ERPXML";
                sDirPath = sDirPath.Substring(6);
                if (!Directory.Exists(sDirPath))
                {
                    Directory.CreateDirectory(sDirPath);
                }

                sFilePath = sDirPath + "\\RecentCompanies.xml";

                // When CheckDirectoryAccess reports true, the method returns before the list is
                // changed or any file is written.
                if (CheckDirectoryAccess(sFilePath))
                    return;

                if (arrRecentCompanyList.Where(p => p.CompanyCode == objRecentCompanyList.CompanyCode).Count() > 0)
                {
                    // The Count check before this guarantees First() finds an entry; only that
                    // first match is removed.
                    arrRecentCompanyList.Remove(arrRecentCompanyList.Where(p => p.CompanyCode == objRecentCompanyList.CompanyCode).First());
                }

                // Inserting at index 0 is what makes the serialized order most-recent-first.
                arrRecentCompanyList.Insert(0, objRecentCompanyList);

                // StreamWriter with a path overwrites any existing file, so the XML always holds
                // exactly the in-memory list.
                StreamWriter writer = new StreamWriter(sFilePath);
                xmls.Serialize(writer, arrRecentCompanyList);
                writer.Flush();
                writer.Close();

                // The logo bytes come from the CompanyLogo application property and are written
                // only when more than four bytes are present. The file name uses
                // m_SelectCompanyCode, not the code of the entry passed in.
                byte[] byOutput = (byte[])Application.Current.Properties["CompanyLogo"];
                string sLogoDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Substring(6);
                if (byOutput != null && byOutput.Length > 4)
                    File.WriteAllBytes(sLogoDirPath + "\\CompanyLogos\\Logo8" + m_SelectCompanyCode + ".png", byOutput);


            }
            catch (Exception ex)
            {
                SetErrorLabel(ex.Message);
            }
        }

        /// <summary>
        /// Maps the id back to a code with FConvert.CompanyCodeFromId and deletes
        /// Logo8&lt;code&gt;.png in CompanyLogos; a missing file is simply skipped.
        /// </summary>
        private void DeleteCompanyLogo(int iCompanyId)
        {
            string sLogoFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
            sLogoFilePath = sLogoFilePath.Substring(6) + "\\CompanyLogos\\Logo8" + FConvert.CompanyCodeFromId(iCompanyId) + ".png";

            if (File.Exists(sLogoFilePath))
                File.Delete(sLogoFilePath);
        }

        /// <summary>
        /// Does anything only when the path names an existing directory. It then tries to create a
        /// new file at that exact path with CreateNew, write one byte and delete it, returning true
        /// only if all of that succeeds. Any exception, or a path that is not an existing
        /// directory, gives false without an error.
        /// </summary>
        private static bool CheckDirectoryAccess(string directory)
        {
            bool returnValue = false;
            string tempFile = directory;
            if (Directory.Exists(directory))
            {

                try
                {
                    using (FileStream fs = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
                    {
                        fs.WriteByte(0xff);
                    }
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                        returnValue = true;
                    }
                }
                catch (Exception)
                {
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Maps a server login status to a localized resource message. Account, database and
        /// schedule failures go to lblError on the sign-in grid. The OTP, network-policy,
        /// POS-manager, outlet and module user-limit statuses go to lblOTPError, which is shown on
        /// the OTP grid. Any status not listed falls back to msgUnspecifiederror.
        /// </summary>
        private void msgLoginStatus(LoginStatus objUserStatus)
        {
            switch (objUserStatus)
            {
                case LoginStatus.EnterpriseNotDone:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgEODNotDone");
                    break;
                case LoginStatus.SqlLoginFailed:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgSqlLoginFailed");
                    break;
                case LoginStatus.CompanyDBDoesNotExist:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgInvalidDB");
                    break;
                case LoginStatus.CompanyDBAccessFailed:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgNoDBConnection");
                    break;
                case LoginStatus.TableDefinationError:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgWrongTableDef");
                    break;
                case LoginStatus.Invalid_username:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgUsername_not_found");
                    break;
                case LoginStatus.Invalid_password:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgInvalid_password");
                    break;
                case LoginStatus.Account_lock_due_to_invalid_attempt:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgAcct_lock_due_to_invalid_attempt");
                    break;
                case LoginStatus.Restrcited_FromDate_ToDate:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgRestrcited_FromDate_ToDate");
                    break;
                case LoginStatus.Restrcited_FromTime_ToTime:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgRestrcited_FromTime_ToTime");
                    break;
                case LoginStatus.Account_disabled:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgAccount_disabled");
                    break;
                case LoginStatus.Acct_Block_FromDate_ToDate:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgAcctBlock_FromDate_ToDate");
                    break;
                case LoginStatus.Noaccess_on_domain:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgNoaccess_on_domain");
                    break;
                case LoginStatus.Not_Authorized_to_login_from_comp:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgNotAuthorized_to_login_from_comp");
                    break;
                case LoginStatus.Cannot_login_this_time:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgCannot_login_this_time");
                    break;

                case LoginStatus.Cannot_login_this_day:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgCannot_login_this_day");
                    break;
                case LoginStatus.Communication_Error:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgCommunication_Error");
                    break;
                case LoginStatus.ConcurrentUsersExceeds:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgUsersLimitReached");
                    break;
                case LoginStatus.Not_Mapped_Any_Login:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgUser_is_not_mapped_to_any_Login");
                    break;
                case LoginStatus.PasswordExpired:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgPasswordExpired");
                    break;
                case LoginStatus.OTP_Expired:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgOTPExpired");
                    break;
                case LoginStatus.Network_policy_Failed:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgNetworkPolicyFailed");
                    break;
                case LoginStatus.NotPosManager:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgNotPosManager");
                    break;
                case LoginStatus.NotAllowedToOutlet:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgNoAccess,");
                    break;
                case LoginStatus.OTP_Required:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgAskforOTP");
                    break;
                case LoginStatus.FAUsersExceeds:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgFAUsersLimitReached");
                    break;
                case LoginStatus.InventoryUsersExceeds:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgInvUsersLimitReached");
                    break;

                case LoginStatus.OTP_Requirement:
                    lblOTPError.Content = GlobalPref.GetResourceValueResx("msgOTPrequirement");
                    break;
                // Unlike the statuses just above, this one is reported on the sign-in label.
                case LoginStatus.DayInNotDoneByAnyUser:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgDayInNotDoneByAnyUser");
                    break;
                default:
                    lblError.Content = GlobalPref.GetResourceValueResx("msgUnspecifiederror");
                    break;
            }
        }

        /// <summary>
        /// Clears any earlier OTP entry and OTP error before swapping grids, so text from a
        /// previous attempt is never shown on the freshly opened OTP panel.
        /// </summary>
        private void ShowOTPPasswordBox()
        {

            txtOTP.Text = "";
            lblOTPError.Content = "";
            grdUserSignIn.Visibility = System.Windows.Visibility.Collapsed;
            grdOTP.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Requires the OpenComp application property to be set, because unboxing it to Boolean
        /// throws when it is absent. When a company is already open, the current session is logged
        /// off and SessionId cleared before the new check. The returned LoginStruct is the server's
        /// reply only when no message comes back; on a server message or an exception it stays
        /// default-constructed, and the message is shown in lblError.
        /// </summary>
        private LoginStruct CheckCredentials(string strUserName, string strPwd, string strDomainName, string strMachineName, DateTime dCurrentDate, int iCompanyID)
        {
            if ((Boolean)Application.Current.Properties["OpenComp"])
            {
                Connection.CallServeRequest(ServiceType.Security, new object[1] { SecurityMethods.Logoff });
                Application.Current.Properties["SessionId"] = null;
            }
            LoginStruct objUserStatus = new LoginStruct();
            try
            {
                // The nine arguments are positional: method, user, password, domain, machine,
                // date, company id, then the POS outlet and counter ids from GlobalPref.
                var objRetOutput = Connection.CallServeRequest(ServiceType.Security, new object[9] { SecurityMethods.CheckLogin, strUserName, strPwd, strDomainName, strMachineName, dCurrentDate,iCompanyID,GlobalPref.OutletID , GlobalPref.CounterID});
                m_strErrorMsg = objRetOutput.Message;
                if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
                {
                    lblError.Content = m_strErrorMsg;
                }
                else
                    objUserStatus = (LoginStruct)objRetOutput.ReturnData;
                return objUserStatus;
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "");
                lblError.Content = ex.Message.ToString();
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "CheckCredentials:" + ex.Message);
                return objUserStatus;
            }
        }

        /// <summary>
        /// The user name is trimmed, so a name of only spaces is rejected, while the password is
        /// checked untrimmed. Only the first failing check sets lblError.
        /// </summary>
        private bool IsValidData()
        {
            if (string.IsNullOrEmpty(txtUserName.Text.Trim().ToString()))
            {
                lblError.Content = GlobalPref.GetResourceValueResx("msgUserCantBlank");
                return false;
            }
            if (string.IsNullOrEmpty(txtPWD.Password.ToString()))
            {
                lblError.Content = GlobalPref.GetResourceValueResx("msgPasswordCantBlank");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Loads the recent-company wrapper from application properties and prunes entries for
        /// companies that are no longer listed. It then binds the recent-company combo.
        /// arrRecentCompanyListPersistant refers to the wrapper's list object, so the in-place
        /// pruning is visible through it too. The fresh list assigned on a refresh is not.
        /// </summary>
        private void GetLoginDetailsFromRecentCompnayList()
        {

            objRecentCompanyWrapper = new RecentCompanyWrapper();
            objRecentCompanyWrapper = (RecentCompanyWrapper)Application.Current.Properties["RecentCompanyWrapper"];
            arrRecentCompanyListPersistant = objRecentCompanyWrapper.RecentCompanyList;
            if (objRecentCompanyWrapper != null && objRecentCompanyWrapper.RecentCompanyList.Count > 0)
            {
                RemoveHiddenCompanyFromRecectlist(objRecentCompanyWrapper);
            }
            cmbRecentCompanies.SelectionChanged += cmbRecentCompanies_SelectionChanged;
            List<RecentCompanyList> _lstCompanyList = new List<RecentCompanyList>();
            _lstCompanyList = objRecentCompanyWrapper.RecentCompanyList;
            // On a refresh, or when no companies were loaded, both recent lists in the wrapper are
            // replaced with empty ones and the combo shows nothing.
            if (ListRefresh || m_objCompanyList.Length == 0)
            {
                _lstCompanyList = new List<RecentCompanyList>();
                objRecentCompanyWrapper.RecentCompanyList = _lstCompanyList;
                objRecentCompanyWrapper.RecentLoginList = new List<RecentLoginDtls>();
            }
            // The handler is detached around the ItemsSource assignment so binding the list does
            // not fire a selection change.
            cmbRecentCompanies.SelectionChanged -= cmbRecentCompanies_SelectionChanged;
            cmbRecentCompanies.ItemsSource = _lstCompanyList;
            cmbRecentCompanies.SelectionChanged += cmbRecentCompanies_SelectionChanged;
            try
            {
                // The window is marked as showable on both the normal and the exception path.
                IsShowWindow = true;
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message.ToString();
                IsShowWindow = true;
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "GetLoginDetailsFromRecentCompnayList:" + ex.Message);
            }
        }

        /// <summary>
        /// Removes, in place, every recent company and recent login whose CompanyCode is missing
        /// from m_objCompanyList. Decrementing i after a removal re-examines the element that
        /// shifted into the same slot. For example, with [A, X, B] and X missing, X is removed at i
        /// = 1, i drops to 0, and the loop continues at 1 with B.
        /// </summary>
        private void RemoveHiddenCompanyFromRecectlist(RecentCompanyWrapper obj)
        {
            for (int i = 0; i < obj.RecentCompanyList.Count; i++)
            {
                if (m_objCompanyList.Where(p => p.Code == obj.RecentCompanyList[i].CompanyCode).Count() == 0)
                {
                    obj.RecentCompanyList.Remove(obj.RecentCompanyList[i]);
                    i--;
                }
            }
            for (int i = 0; i < obj.RecentLoginList.Count; i++)
            {
                if (m_objCompanyList.Where(p => p.Code == obj.RecentLoginList[i].CompanyCode).Count() == 0)
                {
                    obj.RecentLoginList.Remove(obj.RecentLoginList[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// Fills the remember fields from a recent-company entry. The password here is placed in
        /// the box as stored, with no decryption.
        /// </summary>
        private void SetLoginRememberDtls(RecentCompanyList recentCompanyList)
        {
            chkRememberme.IsChecked = !string.IsNullOrEmpty(recentCompanyList.RememberMe);
            txtUserName.Text = string.IsNullOrEmpty(recentCompanyList.RememberMe) ? "" : recentCompanyList.RememberMe;
            chkRemembermyPWD.IsChecked = !string.IsNullOrEmpty(recentCompanyList.RememberPwd);
            txtPWD.Password = string.IsNullOrEmpty(recentCompanyList.RememberPwd) ? "" : recentCompanyList.RememberPwd;
        }

        /// <summary>
        /// Fills the remember fields from a recent-login entry, decrypting the stored password and
        /// also restoring the alternate language.
        /// </summary>
        private void SetNewLoginRememberDtls(RecentLoginDtls recentlogindetails)
        {
            chkRememberme.IsChecked = !string.IsNullOrEmpty(recentlogindetails.UserName);
            txtUserName.Text = string.IsNullOrEmpty(recentlogindetails.UserName) ? "" : recentlogindetails.UserName;
            chkRemembermyPWD.IsChecked = !string.IsNullOrEmpty(recentlogindetails.RememberPwd);
            txtPWD.Password = string.IsNullOrEmpty(recentlogindetails.RememberPwd) ? "" : EncryptDecrypt.DecryptString(recentlogindetails.RememberPwd, "");
            cmbAlterLanguage.SelectedValue = recentlogindetails.AlternateLanguageId;
        }

        /// <summary>
        /// Linear scan of the company grid comparing each row's Code cell; it returns the first
        /// matching row index, or -1 when no row matches.
        /// </summary>
        private int GetRowIndexOfSelectedCompany(string strCompanyCode)
        {
            int iRowId = -1;
            for (int iRowIndx = 0; iRowIndx < tgvCompanyList.GridRows; iRowIndx++)
            {
                if (strCompanyCode == tgvCompanyList.GetText(iRowIndx, "Code").ToString())
                {
                    iRowId = iRowIndx;
                    break;
                }
            }
            return iRowId;
        }

        /// <summary>
        /// Reads the code as a base-36 number with digits 0-9 then uppercase A-Z, reversing it so
        /// the last character is the least significant. Example: "A1" reverses to "1A", giving 1 ×
        /// 1 + 10 × 36 = 361. An empty code gives 0. A character outside that alphabet has IndexOf
        /// -1 and subtracts its place value. A nonzero seventh character's term (36^6 and above)
        /// exceeds Int32, so Convert.ToInt32 throws OverflowException.
        /// </summary>
        public static int GetCompanyId(string sCompCode)
        {
            const string alphaNumerics = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            char[] compCode = sCompCode.ToCharArray();
            Array.Reverse(compCode);
            int result = 0;
            for (int index = 0; index < compCode.Length; index++)
            {
                int val = alphaNumerics.IndexOf(compCode[index]);
                result += Convert.ToInt32((val) * Math.Pow(36, index));
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the five grid columns in a fixed order. The two hidden id columns must keep the
        /// names ParentCompanyId and ChildCompanyId, because BindDataToCompanyGrid sets
        /// ParentColumn and ChildColumn to those names to build the tree. The Name column carries
        /// the tree indentation.
        /// </summary>
        private void CreatingGridColumns()
        {
            tgvCompanyList.Columns.Clear();
            try
            {
                GridColumnDetails objDt = new GridColumnDetails();

                objDt.HeaderText = GlobalPref.GetResourceValueResx("AGK_ParentID");
                objDt.DataPropertyname = "ParentCompanyId";
                objDt.DataType = ColumnDataType.Decimal;
                objDt.Hidden = true;
                tgvCompanyList.AddColumnToGrid(objDt);

                objDt = new GridColumnDetails();
                objDt.HeaderText = GlobalPref.GetResourceValueResx("AGK_Child");
                objDt.DataPropertyname = "ChildCompanyId";
                objDt.DataType = ColumnDataType.Decimal;
                objDt.Hidden = true;
                tgvCompanyList.AddColumnToGrid(objDt);

                objDt = new GridColumnDetails();
                objDt.HeaderText = GlobalPref.GetResourceValueResx("lblName");
                objDt.ReadOnly = true;
                objDt.DataPropertyname = "Name";
                objDt.TreeStructure = true;
                objDt.Width = 265;
                tgvCompanyList.AddColumnToGrid(objDt);

                objDt = new GridColumnDetails();
                objDt.HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                objDt.DataPropertyname = "Code";
                objDt.ReadOnly = true;
                tgvCompanyList.AddColumnToGrid(objDt);

                objDt = new GridColumnDetails();
                objDt.HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");
                objDt.ColumnType = GridColumnType.Date;
                objDt.DataPropertyname = "CalendarDate";
                objDt.ReadOnly = true;
                tgvCompanyList.AddColumnToGrid(objDt);

                tgvCompanyList.RowHeaderVisible = true;
                tgvCompanyList.CellSelection = false;
                tgvCompanyList.DataBind();
            }
            catch (Exception ex)
            {
                lblError.Content = ex.Message.ToString();
            }
        }

        /// <summary>
        /// Binds the companies sorted by Code, setting the parent and child column names before the
        /// data source so the tree can be built. When the hidden-companies list has entries, the
        /// first one's code is selected in the tree. A null or empty input binds one blank
        /// CompanyList instead, so m_ComapnyListCount ends as 1, not 0. On an exception the error
        /// label is set only when bWriteLog is true, while the log file entry is always written.
        /// </summary>
        private void BindDataToCompanyGrid(CompanyList[] arrCompanyList)
        {
            try
            {
                #region Binding data to grid
                if (arrCompanyList != null && arrCompanyList.Length > 0)
                {
                    tgvCompanyList.Clear();
                    tgvCompanyList.DataSource = null;
                    tgvCompanyList.ParentColumn = "ParentCompanyId";
                    tgvCompanyList.ChildColumn = "ChildCompanyId";
                    var lstcompList = arrCompanyList.OrderBy(p => p.Code).ToList();
                    tgvCompanyList.DataSource = lstcompList.ToArray();

                    if (m_objhiddenCompanieslst != null && m_objhiddenCompanieslst.Count > 0)
                    {
                        SetCompListTreeSelected(m_objhiddenCompanieslst[0].Code);
                    }

                }
                else
                {
                    arrCompanyList = new CompanyList[1];
                    arrCompanyList[0] = new CompanyList();
                    tgvCompanyList.DataSource = arrCompanyList;
                }

                #endregion
                tgvCompanyList.RowSelectionMode = FGrid.SelectionMode.FullRowSelect;
                m_ComapnyListCount = arrCompanyList.Length;
            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    SetErrorLabel(ex.Message);
                FConvert.LogFile("LoginLog.txt", "BindDataToCompanyGrid:" + ex.Message);
            }
        }

        /// <summary>
        /// The button and TextBlock1 both route to ShowCompanyList, so either one toggles the same
        /// company panel.
        /// </summary>
        private void btnOpenCompanyList_Click(object sender, RoutedEventArgs e)
        {
            ShowCompanyList();
        }

        /// <summary>
        /// Toggles the company list panel. When iscoll is true, column 0 is restored to dwidth and
        /// the window grows by dwidth; otherwise column 0 is collapsed and the window shrinks by
        /// the same amount. The flag is then flipped and the window re-centred in the work area.
        /// Example: a 1920-wide work area at left 0 and an 800-wide window give Left = 560.
        /// </summary>
        private void ShowCompanyList()
        {
            try
            {
                tgvCompanyList.Visibility = System.Windows.Visibility.Visible;
                if (iscoll)
                {
                    grdMain.ColumnDefinitions[0].Width = new GridLength((Double)dwidth);
                    this.Width = this.ActualWidth + dwidth;
                    CompColumn.Width = new GridLength(24, GridUnitType.Auto);
                    bdrList.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    grdMain.ColumnDefinitions[0].Width = new GridLength(0.0d);
                    this.Width = this.ActualWidth - dwidth;
                    CompColumn.Width = new GridLength(24, GridUnitType.Pixel);
                    bdrList.Visibility = System.Windows.Visibility.Visible;

                }
                iscoll = !iscoll;
                this.Left = (SystemParameters.WorkArea.Width - this.Width) / 2 + SystemParameters.WorkArea.Left;
                this.Top = (SystemParameters.WorkArea.Height - this.Height) / 2 + SystemParameters.WorkArea.Top;
                this.InvalidateMeasure();
                this.UpdateLayout();

            }
            catch (Exception ex)
            {
                if (bWriteLog)
                    FConvert.LogFile("LoginLog.txt", "ShowCompanyList:" + ex.Message);
            }
        }

        private void TextBlock1_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowCompanyList();
        }

        /// <summary>
        /// The outlet and counter pickers are shown only when PosUser is positive; zero or negative
        /// values hide all four controls.
        /// </summary>
        private void ShowPosEnableScreen(int PosUser)
        {
            lblCounter.Visibility = optCounter.Visibility = lblOutlet.Visibility = optOutlet.Visibility = PosUser > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The return value means "no error": false after showing a non-empty message, true after
        /// clearing the label. Messages over 70 characters are cut to their first 70, and the full
        /// text goes in a wrapping 200-wide tooltip. For example, a 100-character message shows 70
        /// characters with all 100 in the tooltip. A null message throws when Length is read.
        /// </summary>
        private bool SetErrorLabel(string strMsg)
        {
            if (strMsg.Length > 0)
            {
                if (strMsg.Length > 70)
                {
                    lblError.Content = strMsg.Substring(0, 70);
                    lblError.ToolTip = new TextBlock() { TextWrapping = TextWrapping.Wrap, Text = strMsg, Width = 200 };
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

        private void cmbTheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Limits the counter picker to rows for the selected outlet and the current user;
        /// m_objAlterLanguageAndPosUser must already be set when focus leaves the outlet picker.
        /// </summary>
        private void optOutlet_LostFocus(object sender, RoutedEventArgs e)
        {
            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
        }
    }
}

/*
 * Handles the login screen's company-row selection, the background POS check, OTP submission, the
 * toolbar actions (server settings, create, restore, migrate), and the conversion of a company's
 * voucher links into workflow records. FetchDetails and the background worker both call
 * CheckforPOS and then read m_objAlterLanguageAndPosUser, which decides whether the POS outlet
 * area, the language combos and the remember-me boxes are shown or filled. The toolbar handlers
 * share one pattern: pass admin authentication, open a dialog, then reload the grid through
 * LoadCompaniesList and BindDataToCompanyGrid and reselect a company by code. getWorkFlowInfo
 * groups linked vouchers into connected workflows and uses AddLinkPath to turn each child link
 * into a LinkPath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media;
using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.Security.UI;
using Focus.CoreMasters.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using Focus.Masters.UI;
using Focus.Pos.BusinessObjects;
using Focus.Company.DataStructs;
using FControls;
using Focus.ServerSetting.UI;
using Focus.DataManagement.UI;


namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndLoginScreen.xaml
    /// </summary>
    public partial class wndLoginScreen : FControls.FPopupWindow, INotifyPropertyChanged
    {
        private void FetchDetails()
        {
            
            // Nothing happens without a grid selection, and only the first selected row is used.
            if (this.tgvCompanyList.SelectedRowIndex != null)
            {

                // The trimmed name is compared case-insensitively through ToLower on both sides; a
                // recent record whose UserName is null never matches, because the null-conditional
                // call yields null.
                string UN = this.txtUserName.Text.Trim();

                int[] iRows = this.tgvCompanyList.SelectedRowIndex;
                m_SelectCompanyCode = this.tgvCompanyList.GetText(iRows[0], "Code").ToString();
                m_iCompanyId = GetCompanyId(m_SelectCompanyCode);
                // The company id is also published in the application-wide properties under
                // "CompId", so other windows can read it.
                App.Current.Properties["CompId"] = m_iCompanyId;

                // Counts remembered logins for this user and company pair; it stays 0 when no
                // recent-company wrapper was loaded, which sends control to the else branches.
                int toCompare = 0;

                if (objRecentCompanyWrapper != null)
                {
                    toCompare = objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName?.ToLower() == UN.ToLower() && p.CompanyCode == m_SelectCompanyCode).ToArray().Length;
                }

                // CheckforPOS runs before m_objAlterLanguageAndPosUser is read below, so the
                // language combos take this user's values.
                CheckforPOS();

                this.cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                cmbLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserLanguage;

                if (toCompare > 0)
                {
                    // First cannot throw here, because toCompare > 0 guarantees at least one
                    // matching record.
                    RecentLoginDtls objTestRecentLoginList = objRecentCompanyWrapper.RecentLoginList.Where(p => p.UserName?.ToLower() == UN.ToLower() && p.CompanyCode == m_SelectCompanyCode).First();
                    // An OutletId of -1 is handled like a non-POS user: the POS area gets 0, as
                    // for PosUser 0 further down, and the stored credentials are restored, with
                    // the company's recent record when one exists and null otherwise.
                    if (objTestRecentLoginList.OutletId == -1)
                    {
                        ShowPosEnableScreen(0);
                        if (objRecentCompanyWrapper.RecentCompanyList.Where(p => p.CompanyCode == m_SelectCompanyCode).Count() > 0)
                        {
                            RecentCompanyList rcl = objRecentCompanyWrapper.RecentCompanyList.Where(p => p.CompanyCode == m_SelectCompanyCode).First();
                            SetUserNamePassword(m_SelectCompanyCode, objTestRecentLoginList, rcl);
                        }
                        else
                        {
                            SetUserNamePassword(m_SelectCompanyCode, objTestRecentLoginList, null);
                        }

                    }
                    
                    // A positive OutletId recomputes the company id from the record's own code,
                    // reruns CheckforPOS and restores the outlet through setPosDetails. An
                    // OutletId of 0, or any value below -1, matches neither branch and leaves only
                    // the language values set above.
                    if (objTestRecentLoginList.OutletId > 0)
                    {
                        sUserName = UN;
                        m_iCompanyId = GetCompanyId(objTestRecentLoginList.CompanyCode);
                        CheckforPOS();
                        setPosDetails(objTestRecentLoginList);
                    }
                }
                else if (UN != "su")
                {
                    sUserName = UN;
                    if(m_objAlterLanguageAndPosUser != null)
                    {
                        if (m_objAlterLanguageAndPosUser.PosUser > 0)
                        {
                            // The filter is reset before being set to "iUser=<UserId>", so the
                            // outlet list shows only this user's outlets; for example, UserId 7
                            // gives "iUser=7".
                            optOutlet.Filter = "";
                            optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
                            ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                            // For POS users the password is cleared and both remember boxes are
                            // unchecked.
                            txtPWD.Password = "";
                            chkRememberme.IsChecked = false;
                            chkRemembermyPWD.IsChecked = false;
                        }
                        if (m_objAlterLanguageAndPosUser.PosUser == 0)
                        {
                            ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                            // For non-POS users both remember boxes follow the default-company
                            // box. Checked gives both true and disabled; unchecked or null gives
                            // both false and enabled.
                            chkRememberme.IsChecked = chkRemembermyPWD.IsChecked = chkIsDefaultCompany.IsChecked == true ? true : false;
                            chkRemembermyPWD.IsEnabled = chkRememberme.IsEnabled = chkIsDefaultCompany.IsChecked == true ? false : true;
                        }
                    }

                }
                else
                {
                    SetBlankRemember();
                }
                

            }
        }


        
        #region BackgroundWorker

        /// <summary>
        /// Runs on a worker thread and only does the POS lookup. Everything that touches controls
        /// is left to RunWorkerCompleted below.
        /// </summary>
        private void UNameBw_DoWork(object sender, DoWorkEventArgs e)
        {
           
            CheckforPOS();
           

        }

        /// <summary>
        /// Applies the worker's result. When no user data came back, only SetNewRecentDtls runs.
        /// </summary>
        private void UNameBw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_objAlterLanguageAndPosUser != null)
            {
                ShowPosEnableScreen(m_objAlterLanguageAndPosUser.PosUser);
                // Stores the user's alternate language id application-wide, whichever branch below
                // sets the combo.
                App.Current.Properties["UserAlternateLanguageId"] = m_objAlterLanguageAndPosUser.UserAlterLanguage;

                // Only the first recent company is checked. If its AlternateLanguageId is 0, the
                // user's alternate language is always shown. If it is non-zero, or there are no
                // recent companies, only POS users get the combo overwritten.
                if (objRecentCompanyWrapper.RecentCompanyList.Count != 0)
                {
                    if (objRecentCompanyWrapper.RecentCompanyList[0].AlternateLanguageId == 0)
                    {
                        cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                    }
                    else
                    {
                        if (m_objAlterLanguageAndPosUser.PosUser > 0)
                        {
                            cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                        }
                    }

                }
                else
                {

                    if (m_objAlterLanguageAndPosUser.PosUser > 0)
                    {
                        cmbAlterLanguage.SelectedValue = m_objAlterLanguageAndPosUser.UserAlterLanguage;
                    }
                }



                // The outlet filter is set here whatever the PosUser value, in the same
                // "iUser=<id>" form as FetchDetails.
                this.optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
            }


            // Runs in every case, including when the worker returned no user data.
            SetNewRecentDtls();
           

        }

        #endregion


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
        /// Validates the OTP with the security service, using the typed user name, the OTP as an
        /// int and the current company id. Non-numeric or empty OTP text makes Convert.ToInt32
        /// throw, and that message reaches both a message box and lblOTPError through the catch
        /// block.
        /// </summary>
        private void btnSubmitOTP_Click(object sender, RoutedEventArgs e)
        {
            LoginStruct objLoginStruct = new LoginStruct();

            try
            {
                global::Focus.Common.DataStructs.Output oOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.Security, SecurityMethods.ValidateOTP, txtUserName.Text, Convert.ToInt32(txtOTP.Text), m_iCompanyId);

                m_strErrorMsg = oOutput.Message;

                // A non-empty service message is shown in the OTP label, and objLoginStruct stays
                // the fresh instance from the first line, so the status check below runs on its
                // initial Status.
                if (m_strErrorMsg != null && m_strErrorMsg.Length > 0)
                {
                    lblOTPError.Content = m_strErrorMsg;
                }
                else
                {
                    objLoginStruct = (LoginStruct)oOutput.ReturnData;
                }

                  
                if (objLoginStruct.Status == LoginStatus.LoggedIn)
                {
                    // m_strSessionerror is filled by reference; a non-empty value means session
                    // setup failed, so an error is shown and the method stops.
                    onSuccessfullLogin(objLoginStruct, ref m_strSessionerror);

                    if (m_strSessionerror.Length > 0)
                    {
                        FMessageBox.Show(m_strSessionerror, Title, MessageBoxButton.OK, MessageBoxImage.Error);

                        return;
                    }
                }
                else
                {
                    // Any status other than LoggedIn is reported through msgLoginStatus.
                    msgLoginStatus(objLoginStruct.Status);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "");
                lblOTPError.Content = ex.Message.ToString();
            }
        }

        private void btnServerSetting_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The settings dialog opens with the currently saved server settings and at the same
            // size as the login window.
            WndServerSettings obj = new WndServerSettings(new ServerSettingDetails().GetServerSettingDtls());
            obj.Width = this.Width;
            obj.Height = this.Height;

            if (obj.ShowDialog() == true)
            {
                // The grid is reloaded only when the dialog is accepted and the company-server
                // option was checked; null asks LoadCompaniesList for a full load.
                if (obj.IsCompanyServerChecked)
                {
                    LoadCompaniesList(null);
                    if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                    {
                        BindDataToCompanyGrid(m_objCompanyList);
                    }

                    // The last row is selected after reloading the grid, only when companies
                    // were loaded.
                    if (m_objCompanyList == null || m_objCompanyList.Length == 0)
                    {
                        return;
                    }
                    // Selects the last row; with 5 companies that is index 4. The code in that row
                    // then drives the language and recent-company combos.
                    int[] iRow = new int[] { m_objCompanyList.Length - 1 };
                    this.tgvCompanyList.SelectedRowIndex = iRow;
                    string strCode = tgvCompanyList.GetText(iRow[0], "Code").ToString();
                    if (strCode != null)
                    {
                        SetLanguageWiseCompany(strCode);
                        SetRecentCompanyCombo(strCode);
                    }
                }
            }
        }

        private void btnCreate_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Creating a company requires admin authentication first.
                if (wndAdminLogin.OpenAdminAuthentication(false))
                {
                    // Enforces the company limit stored in "NoofCompanies". With a limit of 3 and
                    // 3 companies loaded, creation is refused. A null list always passes.
                    if (m_objCompanyList != null && m_objCompanyList.Length >= Convert.ToInt32(App.Current.Properties["NoofCompanies"]))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msginfdoesnotsupportmorethan") + (int)App.Current.Properties["NoofCompanies"] + GlobalPref.GetResourceValueResx("msgCompanies"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    wndNewCompany objNewCompany = new wndNewCompany(0);
                    // The new-company window can change the UI language, so its event is routed to
                    // the same handler used when a dialog is cancelled.
                    objNewCompany.OnLanguageChange += new wndNewCompany.LanguageChange(objwndNewCompany_OnLanguageChange);
                    objNewCompany.Width = this.Width;
                    // The creation window is 80 units taller than the login window.
                    objNewCompany.Height = this.Height + 80;
                    objNewCompany.Owner = this;

                    if (objNewCompany.ShowDialog() == true)
                    {
                        if (App.Current.Properties["Exetype"] != null)
                        {
                            // For test-run, demo-restore and school-restore exe types, a non-empty
                            // RestoredCode sets bRestore and reuses the refresh handler with null
                            // arguments, so the normal add-to-grid path below is skipped.
                            if ((ExeType)(App.Current.Properties["Exetype"]) == ExeType.TestRun || (ExeType)(App.Current.Properties["Exetype"]) == ExeType.RestoreDemoCompany || (ExeType)(App.Current.Properties["Exetype"]) == ExeType.RestoreSchoolCompany)
                            {
                                if (objNewCompany.RestoredCode != null && objNewCompany.RestoredCode.Length > 0)
                                {
                                    bRestore = true;
                                    this.btnRefresh_MouseLeftButtonDown(null, null);
                                    return;
                                }
                            }

                        }

                        // Hidden companies are never added to the grid.
                        if (!objNewCompany.m_NewAddedCompany.HiddenCompany)
                        {
                            CompanyList[] arrCompanyList = new CompanyList[1];
                            // The new company is passed as a one-element array, the same shape
                            // that restore and migration pass after fetching restored details.
                            arrCompanyList[0] = objNewCompany.m_NewAddedCompany;

                            LoadCompaniesList(arrCompanyList);
                            if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                            {
                                BindDataToCompanyGrid(m_objCompanyList);
                            }
                            // The grid is bound first, so SetRow can find the new code. The input
                            // fields are then emptied and the combos are pointed at the same code.
                            SetRow(arrCompanyList[0].Code);
                            MakeitEmpty();
                            SetLanguageWiseCompany(arrCompanyList[0].Code);
                            SetRecentCompanyCombo(arrCompanyList[0].Code);
                        }
                    }
                    else
                    {
                        // On cancel, the current language selection is applied again, so any
                        // language change made inside the dialog is replaced by the login screen's
                        // choice. A null selection converts to 0.
                        objwndNewCompany_OnLanguageChange(Convert.ToInt32(cmbLanguage.SelectedValue));
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure here is shown in the screen's error label instead of a message box.
                SetErrorLabel(ex.Message);
            }
        }

        private void btnRestore_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (wndAdminLogin.OpenAdminAuthentication(false))
            {
                wndRestore objRestore = new wndRestore();
                objRestore.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                objRestore.Title = GlobalPref.GetResourceValueResx("lbRestoreCompany");
                objRestore.Width = this.Width;
                objRestore.Height = this.Height;
                objRestore.ShowInTaskbar = false;
                // The dialog result is not checked; the outcome depends only on the CompanyCode
                // that the restore window exposes.
                objRestore.ShowDialog();

                // Server details are fetched only for a non-empty code that is not already in the
                // loaded list (or when the list is null). Otherwise the else branch just
                // reselects.
                if (objRestore.CompanyCode != null && objRestore.CompanyCode.Length > 0 && (m_objCompanyList == null || m_objCompanyList.Where(p => p.Code == objRestore.CompanyCode).Count() <= 0))
                {

                    // The extra true argument is passed to GetRestoredCompanyDetails here, but not
                    // in the migration handler.
                    CompanyList[] arrList = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetRestoredCompanyDetails, objRestore.CompanyCode, true).ReturnData;

                    LoadCompaniesList(arrList);
                    MakeitEmpty();
                    if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                    {
                        BindDataToCompanyGrid(m_objCompanyList);
                        // The last row is selected first, and SetRow then moves the selection to
                        // the restored company's code.
                        int[] iRow = new int[] { m_objCompanyList.Length - 1 };
                        this.tgvCompanyList.SelectedRowIndex = iRow;
                        SetRow(arrList[0].Code);
                        SetLanguageWiseCompany(arrList[0].Code);
                        SetRecentCompanyCombo(arrList[0].Code);
                    }



                }
                else
                {
                    // Reached both for an already-listed code and for an empty or null code; in
                    // both cases the code is passed on as it is.
                    if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                    {
                        int[] iRow = new int[] { m_objCompanyList.Length - 1 };
                        this.tgvCompanyList.SelectedRowIndex = iRow;
                        SetRow(objRestore.CompanyCode);
                        SetLanguageWiseCompany(objRestore.CompanyCode);
                        SetRecentCompanyCombo(objRestore.CompanyCode);
                    }
                }
            }
        }

        private void btnCancelOTP_Click(object sender, RoutedEventArgs e)
        {
            // Switches back from the OTP panel to the sign-in panel; the typed OTP and its error
            // label are left as they are.
            grdUserSignIn.Visibility = Visibility.Visible;
            grdOTP.Visibility = Visibility.Collapsed;
        }

        private void hbnt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes the company list popup.
            ShowCompanyList(false);
        }

        /// <summary>
        /// Hover feedback: a 1-unit light gray border while the mouse moves over the label, removed
        /// again on MouseLeave. The sender is expected to be a Label.
        /// </summary>
        private void bdrList_MouseMove(object sender, MouseEventArgs e)
        {
            (sender as Label).BorderBrush = Brushes.LightGray;
            (sender as Label).BorderThickness = new Thickness(1);
        }

        private void bdrList_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).BorderBrush = Brushes.Transparent;
            (sender as Label).BorderThickness = new Thickness(0);
        }

        private void btnMigration_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Migration also requires admin authentication.
            if (wndAdminLogin.OpenAdminAuthentication(false))
            {
                Focus.Company.UI.MIgration.wndMigration objMigration = new Focus.Company.UI.MIgration.wndMigration();

                if (objMigration.ShowDialog() == true)
                {
                    // Loads the migrated company by the code the migration window exposes, and
                    // binds the grid only when something came back.
                    CompanyList[] arrList = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetRestoredCompanyDetails, objMigration.objCompany.CompanyCode).ReturnData;

                    LoadCompaniesList(arrList);
                    if (m_objCompanyList != null && m_objCompanyList.Length > 0)
                    {
                        BindDataToCompanyGrid(m_objCompanyList);
                    }

                    // Selects the migrated company in the recent-companies combo and clears every
                    // remembered-login field, so the first login into it starts blank.
                    cmbRecentCompanies.SelectedValue = objMigration.objCompany.CompanyCode;
                    chkIsDefaultCompany.IsChecked = false;
                    chkRememberme.IsChecked = false;
                    txtUserName.Text = "";
                    chkRemembermyPWD.IsChecked = false;
                    txtPWD.Password = "";
                }
                else
                {
                    // On cancel, the current language is applied again, as in company creation.
                    objwndNewCompany_OnLanguageChange(Convert.ToInt32(cmbLanguage.SelectedValue));
                }
            }
        }

        /// <summary>
        /// Deserializes the fixed file C:/Reconcile.xml as a companies object. Open and parse
        /// failures are caught, logged to MigrationLog.txt when bWriteLog is set, and reported
        /// through strErrorMessage, which is not touched on success.
        /// </summary>
        private void MigrateLinks(int iCompanyId, ref string strErrorMessage)
        {

            XmlSerializer s = new XmlSerializer(typeof(Focus.Company.UI.MIgration.companies));

            try
            {
                StreamReader t = new StreamReader(@"C:/Reconcile.xml");
                Focus.Company.UI.MIgration.companies theCompanies;
                theCompanies = (Focus.Company.UI.MIgration.companies)s.Deserialize(t);
                t.Close();
            }
            catch (Exception Ex)
            {
                if (bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLinks", Ex.ToString()));
                }

                strErrorMessage = Ex.Message;
            }
        }
      
        /// <summary>
        /// Splits the company's links into connected groups and returns one WorkFlowInfo per group,
        /// with nodes (voucher types with screen positions) and paths (AddLinkPath results). On an
        /// exception, the workflows built so far are returned and the error is logged when logging
        /// is enabled.
        /// </summary>
        private List<WorkFlowInfo> getWorkFlowInfo(Focus.Masters.BL.LinkCompany objcomp)
        {
            List<WorkFlowInfo> lstWorkFlowInfo = new List<WorkFlowInfo>();

            try
            {
                List<LinkNodes> lstNodes = new List<LinkNodes>();
                List<LinkPath> lstLinkPaths = new List<LinkPath>();
                List<LinkPath> lstLinkAllvoucher = new List<LinkPath>();
                // arrRelavantVch collects voucher types across all workflows and is never reset,
                // unlike lstNodes and lstLinkPaths, which are recreated per workflow.
                List<int> arrRelavantVch = new List<int>();
                int iCounts = 0;

                for (int iCnt = 0; iCnt < objcomp.Links.Length; iCnt++)
                {
                    // iCounts numbers the new neighbours within one workflow and feeds their Y
                    // position.
                    iCounts = 0;
                    Focus.Masters.BL.Childlink[] arrLinkSearch;
                    Focus.Masters.BL.Childlink[] arrBaseSearch;

                    // bExit starts false for each link, so the check below reduces to: the link's
                    // base must not yet belong to any earlier workflow.
                    bool bExit = false;

                    // Links already placed in an earlier workflow's paths are skipped, so each
                    // base-link pair seeds at most one workflow.
                    if (lstLinkAllvoucher.Where(p => p.FromLinkId == objcomp.Links[iCnt].Base && p.ToLinkId == objcomp.Links[iCnt].Link).Count() <= 0)
                    {
                        if ((!arrRelavantVch.Contains(objcomp.Links[iCnt].Base) && !bExit) || bExit == true)
                        {
                            // The seed base voucher is always placed at (100, 100).
                            lstNodes.Add(new LinkNodes { NodeSeq = (lstNodes.Count + 1), VoucherType = objcomp.Links[iCnt].Base, XPOS = 100, YPOS = 100 });
                            arrRelavantVch.Add(objcomp.Links[iCnt].Base);
                            // lstNodes.Count is read on every pass, so nodes added inside the loop
                            // are expanded as well; the walk continues until no new connected
                            // voucher appears.
                            for (int lCnt = 0; lCnt < lstNodes.Count; lCnt++)
                            {
                                arrBaseSearch = getRelatedBaseLink(lstNodes[lCnt].VoucherType, lstLinkPaths.ToArray(), objcomp);                             //if linkid is the base
                                if (arrBaseSearch != null)
                                {
                                    for (int cntBase = 0; cntBase < arrBaseSearch.Length; cntBase++)
                                    {
                                        if (!lstNodes.Select(p => p.VoucherType).Contains(arrBaseSearch[cntBase].Link))
                                        {
                                            iCounts = iCounts + 1;
                                            // Whether a neighbour used by an earlier workflow may
                                            // be added depends on bExit: false requires the
                                            // voucher to be new in arrRelavantVch, true allows it.
                                            // A skipped neighbour also gets no path.
                                            if ((!arrRelavantVch.Contains(arrBaseSearch[cntBase].Link) && !bExit) || bExit == true)
                                            {
                                                // The child sits one column right of its parent, at
                                                // parent X + 100, with Y = (iCounts + lCnt + 1) *
                                                // 50. For the seed (lCnt 0), the first two new
                                                // neighbours get (200, 100) and (200, 150). A third
                                                // new neighbour found from node 1 gets X = 300 and Y
                                                // = (3 + 1 + 1) * 50 = 250.
                                                lstNodes.Add(new LinkNodes { NodeSeq = (lstNodes.Count + 1), VoucherType = arrBaseSearch[cntBase].Link, XPOS = lstNodes[lCnt].XPOS + 100, YPOS = (iCounts + lCnt + 1) * 50 });
                                                arrRelavantVch.Add(arrBaseSearch[cntBase].Link);
                                            }
                                            else
                                                continue;
                                        }
                                        // A path is added only once per From/To pair, even when
                                        // the neighbour was already a node in this workflow.
                                        if (lstLinkPaths.Where(p => p.FromLinkId == arrBaseSearch[cntBase].Base && p.ToLinkId == arrBaseSearch[cntBase].Link).Count() == 0)
                                        {
                                            lstLinkPaths.Add(AddLinkPath(arrBaseSearch[cntBase]));
                                        }
                                    }

                                    // A null search result sets bExit to true, which lets the
                                    // link-side search below add vouchers already used elsewhere.
                                    bExit = false;
                                }
                                else
                                    bExit = true;


                                // The same expansion, run in the other direction: here the current
                                // node is the link side, and the base side is the neighbour.
                                arrLinkSearch = getRelatedLink(lstNodes[lCnt].VoucherType, lstLinkPaths.ToArray(), objcomp);                                    //if linkid is the Link
                                if (arrLinkSearch != null)
                                {
                                    for (int cntLink = 0; cntLink < arrLinkSearch.Length; cntLink++)
                                    {
                                        if (!lstNodes.Select(p => p.VoucherType).Contains(arrLinkSearch[cntLink].Base))
                                        {
                                            iCounts = iCounts + 1;
                                            if ((!arrRelavantVch.Contains(arrLinkSearch[cntLink].Base) && !bExit) || bExit == true)
                                            {
                                                lstNodes.Add(new LinkNodes { NodeSeq = (lstNodes.Count + 1), VoucherType = arrLinkSearch[cntLink].Base, XPOS = lstNodes[lCnt].XPOS + 100, YPOS = (iCounts + lCnt + 1) * 50 });
                                                arrRelavantVch.Add(arrLinkSearch[cntLink].Base);
                                            }
                                            else
                                                continue;
                                        }
                                        if (lstLinkPaths.Where(p => p.FromLinkId == arrLinkSearch[cntLink].Base && p.ToLinkId == arrLinkSearch[cntLink].Link).Count() == 0)
                                        {
                                            lstLinkPaths.Add(AddLinkPath(arrLinkSearch[cntLink]));
                                        }
                                    }

                                    bExit = false;
                                }
                                else
                                    bExit = true;

                                // bExit is true at the end of every pass, so on the next node the
                                // base-side check starts permissive.
                                bExit = true;
                            }

                            // bExit is always true here, because the loop makes at least one pass
                            // after the seed node is added and each pass ends at the assignment
                            // above. Every seeded group therefore becomes a workflow named after
                            // its seed link, with WorkFlowId 0.
                            if (bExit)
                            {
                                lstWorkFlowInfo.Add(new WorkFlowInfo { LinkPath = lstLinkPaths.ToArray(), LinkInfo = lstNodes.ToArray(), WorkFlowName = objcomp.Links[iCnt].LinkName, WorkFlowId = 0 });

                                // Recording this workflow's paths lets the check at the top skip
                                // later links it already covers.
                                lstLinkAllvoucher.AddRange(lstLinkPaths);

                                lstLinkPaths = new List<LinkPath>();
                                lstNodes = new List<LinkNodes>();
                            }
                        }

                    }
                }

            }
            catch (Exception Ex)
            {
                if (FConvert.ContainsLog())
                {
                    FConvert.LogFile("MigrationLog.txt", string.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getWorkFlowInfo", Ex.ToString()));
                }
            }

            return lstWorkFlowInfo;
        }

        /// <summary>
        /// Turns one child link into a LinkPath. Each flag equal to 1 adds a LinkFields entry with
        /// that flag's fixed FieldId and LinkPathId 0, in the order Account, Product, Tag1 to Tag8.
        /// </summary>
        private LinkPath AddLinkPath(Focus.Masters.BL.Childlink objChildlink)
        {
            List<LinkFields> lstLinkFields = new List<LinkFields>();
            if (objChildlink.Flags.Account == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 4, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Product == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 23, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag1 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100001, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag2 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100002, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag3 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100003, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag4 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100004, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag5 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100005, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag6 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100006, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag7 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100007, LinkPathId = 0 });
            }
            if (objChildlink.Flags.Tag8 == 1)
            {
                lstLinkFields.Add(new LinkFields { FieldId = 100008, LinkPathId = 0 });
            }

            // LinkValue maps Value 0 to 0, 2 to 1 and 3 to 2; any other value, 1 included, gives
            // 3. The remaining flags are copied one by one with Convert.ToByte or Convert.ToInt16,
            // RelatesTo comes from MoreFlags.DefaultFor, and LoadField comes from LinkField.
            return new LinkPath{
                FromLinkId = objChildlink.Base, ToLinkId = objChildlink.Link, LoadPendingDoc = Convert.ToByte(objChildlink.Flags.AutoLoad), LinkFields = lstLinkFields.ToArray(), LinkValue = Convert.ToByte(objChildlink.Value) == 0 ? (byte)0 : Convert.ToByte(objChildlink.Value) == 2 ? (byte)1 : Convert.ToByte(objChildlink.Value) == 3 ? (byte)2 : (byte)3, RelatesTo = objChildlink.MoreFlags.DefaultFor, LinkCannotExceedBase = Convert.ToInt16(objChildlink.Flags.QtyCantExceed), BaseDocCannotEdited = Convert.ToInt16(objChildlink.Flags.BaseCantBeEdited), UseLinkForLoading = Convert.ToInt16(objChildlink.Flags.LoadOnly), LoadBaseDocDtlsAtLinking = Convert.ToInt16(objChildlink.Flags.LoadFromTheBase), CloseLinkAfterDueDt = Convert.ToInt16(objChildlink.MoreFlags.CloseLinkOnExpiry), LinkIsOptional = Convert.ToInt16(objChildlink.MoreFlags.LinkOptional), DoNotClubCommonBase = Convert.ToInt16(objChildlink.MoreFlags.DonotclubLinkswithacommonBase), DoNotAllowSelection = Convert.ToInt16(objChildlink.MoreFlags.DoNotAllowSelectionIfLinkFieldsAreNotSelected), RecheckBeforeSaving = Convert.ToInt16(objChildlink.MoreFlags.RecheckBeforeSavingIfTheLinklIsConsumedElseWhereOnTheNetwork), LoadField = objChildlink.LinkField
             };
        }


    }

}

/*
 * Handles the login window's toolbar actions: server settings, creating, restoring and migrating
 * companies, and refreshing the company list. Each admin-guarded action opens a modal dialog and,
 * on success, reloads the shared m_objCompanyList through LoadCompaniesList, rebinds the grid,
 * selects a company and clears the login fields. Refresh reloads the list in the work event of a
 * progress control, and its completion handler selects the first row; create reuses that handler
 * for restored companies. The rest converts a company's link definitions, each a Base and Link
 * voucher type, into workflow graphs: getWorkFlowInfo lays out nodes, finds neighbours with
 * getRelatedBaseLink and getRelatedLink, and turns each link into an edge with AddLinkPath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Conn;
using Focus.Company.DataStructs;
using Focus.Company.UI.MIgration;

using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using System.ServiceModel;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.DataStructs;
namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewLogin.xaml
    /// </summary>
    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Opens the server settings dialog at this window's size. Only when the dialog returns
        /// true and the company-server option is checked is the list fully reloaded (null argument)
        /// and its last row selected. For example, with 4 companies, row index 3 is selected and
        /// its Code drives the language and the recent-company combo.
        /// </summary>
        private void btnServerSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ServerSetting.UI.WndServerSettings objfrm = new ServerSetting.UI.WndServerSettings(new ServerSetting.UI.ServerSettingDetails().GetServerSettingDtls()); 
            objfrm.Width = this.Width;
            objfrm.Height = this.Height;
            if ((bool)objfrm.ShowDialog() == true)
            {
                if (objfrm.IsCompanyServerChecked)
                {
                    LoadCompaniesList(null);
                    if (m_objCompanyList != null && m_objCompanyList.Length != 0)
                    {
                        BindDataToCompanyGrid(m_objCompanyList);
                        int[] iRow = new int[1];
                        iRow[0] = m_objCompanyList.Length - 1;
                        this.tgvCompanyList.SelectedRowIndex = iRow;
                        string strCode = this.tgvCompanyList.GetText(iRow[0], "Code").ToString();
                        if (strCode != null)
                        {
                            this.SetLanguageWiseCompany(strCode);
                            SetRecentCompanyCombo(strCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create needs admin authentication and refuses once the listed companies reach the count
        /// in the NoofCompanies application property. For example, with a limit of 5 and 5
        /// companies listed, the error message is shown and no dialog opens.
        /// </summary>
        private void btnCreate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (wndAdminLogin.OpenAdminAuthentication(false) == true)
                {
                    // These LogFile calls append step markers to TargetError.txt, so the log shows
                    // how far the method got before any failure.
                    FConvert.LogFile("TargetError.txt", "A");
                    if (m_objCompanyList != null && m_objCompanyList.Length >= Convert.ToInt32(Application.Current.Properties["NoofCompanies"]))
                    {
                        FConvert.LogFile("TargetError.txt", "B" + Convert.ToInt32(Application.Current.Properties["NoofCompanies"]));

                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msginfdoesnotsupportmorethan") + (int)Application.Current.Properties["NoofCompanies"] + GlobalPref.GetResourceValueResx("msgCompanies"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        FConvert.LogFile("TargetError.txt", "C");
                        return;
                    }
                    FConvert.LogFile("TargetError.txt", "D");
                    wndNewCompany objNewCompany = new wndNewCompany(0);
                    FConvert.LogFile("TargetError.txt", "E");
                    // Lets language switches made inside the new-company dialog reach this window
                    // through the same handler used on cancel below.
                    objNewCompany.OnLanguageChange += new wndNewCompany.LanguageChange(objwndNewCompany_OnLanguageChange);
                    FConvert.LogFile("TargetError.txt", "E.1");
                    objNewCompany.Width = this.Width;
                    objNewCompany.Height = this.Height;
                    objNewCompany.Owner = this;
                    FConvert.LogFile("TargetError.txt", "E.2");
                    if ((bool)objNewCompany.ShowDialog() == true)
                    {
                        // Only a client executable whose dialog restored a company takes this
                        // branch. It fetches the list from the server for the restored code,
                        // clears the login fields, then reuses the refresh-completion handler to
                        // select row 0 and set language and recent combo.
                        if (Application.Current.Properties["Exetype"] != null && (ExeType)Application.Current.Properties["Exetype"] == ExeType.Client && objNewCompany.RestoredCode != null && objNewCompany.RestoredCode.Length > 0)
                        {
                            CompanyList[] objCompanylist = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetAllCompanyNameAndCode, objNewCompany.RestoredCode, true, 0).ReturnData;
                            LoadCompaniesList(objCompanylist);
                            chkIsDefaultCompany.IsChecked = false;
                            chkRememberme.IsChecked = false;
                            txtUserName.Text = "";
                            chkRemembermyPWD.IsChecked = false;
                            txtPWD.Password = "";
                            this.progreeRefreshCompanyList_OnProgressComplated(null, null);
                        }
                        else
                        {

                            // Otherwise the single company returned by the dialog is wrapped in a
                            // one-element array for LoadCompaniesList. Its row is then selected by
                            // code before the fields are cleared and language and recent combo are
                            // set from that code.
                            CompanyList[] objCompanylist = new CompanyList[1];
                            objCompanylist[0] = objNewCompany.m_NewAddedCompany;
                            LoadCompaniesList(objCompanylist);
                            if (m_objCompanyList != null && m_objCompanyList.Length != 0)
                            {
                                BindDataToCompanyGrid(m_objCompanyList);
                            }
                            SetRow(objCompanylist[0].Code);

                            MakeitEmpty();

                            SetLanguageWiseCompany(objCompanylist[0].Code);
                            SetRecentCompanyCombo(objCompanylist[0].Code);
                        }
                    }
                    else
                    {
                        // When the dialog is cancelled, reapplies the language currently chosen in
                        // cmbLanguage through the language-change handler.
                        objwndNewCompany_OnLanguageChange(Convert.ToInt32(this.cmbLanguage.SelectedValue));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception logs marker F and is shown on the error label instead of
                // propagating to the caller.
                FConvert.LogFile("TargetError.txt", "F");
                SetErrorLabel(ex.Message);
            }
        }

        /// <summary>
        /// Restore needs admin authentication. After the dialog closes, a non-empty CompanyCode
        /// counts as a completed restore and triggers a refresh. Whether that refresh first asks to
        /// clear recent companies depends on bRestore.
        /// </summary>
        private void btnRestore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (wndAdminLogin.OpenAdminAuthentication(false) == true)
            {
                DataManagement.UI.wndRestore objwndRestore = new DataManagement.UI.wndRestore();
                objwndRestore.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                objwndRestore.Title = GlobalPref.GetResourceValueResx("lbRestoreCompany");
                objwndRestore.Width = this.Width;
                objwndRestore.Height = this.Height;
                objwndRestore.ShowInTaskbar = false;
                objwndRestore.ShowDialog();
                if (objwndRestore.CompanyCode != null && objwndRestore.CompanyCode.Length > 0)
                {
                    this.btnRefresh_MouseLeftButtonDown(null, null);

                }
                else
                {
                    return;
                }
            }
        }


     

        private void hbnt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            ShowCompanyList();
        }

        /// <summary>
        /// Hover highlight for list labels. It assumes the sender is a Label, because the as-cast
        /// yields null for anything else and the property access then throws.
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

        /// <summary>
        /// Migration needs admin authentication. On success it fetches the server list for the
        /// migrated company's code, selects that code in the recent combo and clears the login
        /// fields. Unlike create, it does not call SetLanguageWiseCompany or SetRow. Cancelling
        /// reapplies the current combo language.
        /// </summary>
        private void btnMigration_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (wndAdminLogin.OpenAdminAuthentication(false) == true)
            {
                wndMigration objwndMigration = new wndMigration();
                if ((bool)objwndMigration.ShowDialog() == true)
                {

                    CompanyList[] objCompanylist = (CompanyList[])Connection.CallServeRequest(ServiceType.Company, CompanyMethods.GetAllCompanyNameAndCode, objwndMigration.objCompany.CompanyCode, true, 0).ReturnData;
                    LoadCompaniesList(objCompanylist);
                    if (m_objCompanyList != null && m_objCompanyList.Length != 0)
                    {
                        BindDataToCompanyGrid(m_objCompanyList);
                    }
                    cmbRecentCompanies.SelectedValue = objwndMigration.objCompany.CompanyCode;
                    chkIsDefaultCompany.IsChecked = false;
                    chkRememberme.IsChecked = false;
                    txtUserName.Text = "";
                    chkRemembermyPWD.IsChecked = false;
                    txtPWD.Password = "";
                }
                else
                {
                    objwndNewCompany_OnLanguageChange(Convert.ToInt32(this.cmbLanguage.SelectedValue));
                }
            }
        }

        /// <summary>
        /// Reads a companies document from a fixed XML file with XmlSerializer. On any failure the
        /// exception is written to MigrationLog.txt when bWriteLog is set, and its message is
        /// passed back through strErrorMessage, which is left as it was on success.
        /// </summary>
        private void MigrateLinks(int iCompanyId, ref string strErrorMessage)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(companies));
            try
            {
                System.IO.StreamReader fs = new System.IO.StreamReader(@"C:/Reconcile.xml");
                companies objLinkmaster = (companies)serializer.Deserialize(fs);
                fs.Close();
            }
            catch (System.Exception ex)
            {
                if (bWriteLog)
                {
                    FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "MigrateLinks", ex.ToString()));
                }
                strErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Builds workflows from objcomp.Links, one Base-to-Link pair per entry. Each workflow
        /// starts from an entry's Base as a root node at (100,100) and grows by following links out
        /// of and into known nodes, adding LinkPath edges. allpath and Basecheck are never cleared
        /// within a call, so edges and voucher types placed in earlier workflows are not placed
        /// again. On an exception the error is logged when FConvert.ContainsLog() is true, and the
        /// workflows built so far are returned.
        /// </summary>
        private List<WorkFlowInfo> getWorkFlowInfo(LinkCompany objcomp)
        {
            List<WorkFlowInfo> objWorkFlowInfo = new List<WorkFlowInfo>();
            try
            {
                List<LinkNodes> Nods = new List<LinkNodes>();
                List<LinkPath> path = new List<LinkPath>();
                List<LinkPath> allpath = new List<LinkPath>();
                List<int> Basecheck = new List<int>();
                int intcount = 0;
                for (int intC1 = 0; intC1 < objcomp.Links.Length; intC1++)
                {
                    intcount = 0;
                    bool recal = false;
                    // Skips an entry whose exact Base-to-Link edge was already emitted in an
                    // earlier workflow.
                    if (allpath.Where(p => p.FromLinkId == objcomp.Links[intC1].Base && p.ToLinkId == objcomp.Links[intC1].Link).Count() > 0)
                        continue;
                    if (Basecheck.Contains(objcomp.Links[intC1].Base) == false || recal)
                    {
                        Nods.Add(new LinkNodes() { NodeSeq = Nods.Count + 1, VoucherType = objcomp.Links[intC1].Base, XPOS = 100, YPOS = 100 });
                        Basecheck.Add(objcomp.Links[intC1].Base);
                    }
                    // Nods grows while this loop runs and its Count is read on every pass, so
                    // nodes added here are visited later in the same loop, giving a breadth-first
                    // walk from the root.
                    for (int intC2 = 0; intC2 < Nods.Count; intC2++)
                    {
                        Childlink[] arrBaseSearch = getRelatedBaseLink(Nods[intC2].VoucherType, path.ToArray(), objcomp);
                        if (arrBaseSearch != null)
                        {
                            for (int intC3 = 0; intC3 < arrBaseSearch.Length; intC3++)
                            {
                                // A link whose target is already a node gets no new node, but its
                                // edge can still be added below.
                                if (Nods.Select(p => p.VoucherType).Contains(arrBaseSearch[intC3].Link) == false)
                                {
                                    intcount = intcount + 1;
                                    if (Basecheck.Contains(arrBaseSearch[intC3].Link) == false || recal)
                                    {
                                        // Each new node sits one column to the right of its
                                        // parent. intcount counts new nodes for the current entry
                                        // across all parents. Example: a root at index 0 with two
                                        // outgoing links gives nodes at X 200 and Y
                                        // (1+0+1)*50=100, then Y 150.
                                        Nods.Add(new LinkNodes() { NodeSeq = Nods.Count + 1, VoucherType = arrBaseSearch[intC3].Link, XPOS = Nods[intC2].XPOS + 100, YPOS = ((intcount + intC2 + 1) * 50) });
                                        Basecheck.Add(arrBaseSearch[intC3].Link);
                                    }
                                    else
                                    {
                                        // A voucher type already recorded in Basecheck skips both
                                        // the node and the edge for this link.
                                        continue;
                                    }
                                }
                                // Adds an edge only if this workflow has no edge with the same
                                // From and To yet.
                                if (path.Where(q => q.FromLinkId == arrBaseSearch[intC3].Base && q.ToLinkId == arrBaseSearch[intC3].Link).Count() == 0)
                                {
                                    path.Add(AddLinkPath(arrBaseSearch[intC3]));
                                }
                                
                            }
                            recal = false;
                        }
                        else
                        {
                            recal = true;
                        }
                        // Mirrors the pass above for incoming links: the new node is the link's
                        // Base, and the edge direction stays Base to Link.
                        Childlink[] arrLinkSearch = getRelatedLink(Nods[intC2].VoucherType, path.ToArray(), objcomp);
                        if (arrLinkSearch != null)
                        {
                            for (int intC3 = 0; intC3 < arrLinkSearch.Length; intC3++)
                            {
                                if (Nods.Select(p => p.VoucherType).Contains(arrLinkSearch[intC3].Base) == false)
                                {
                                    intcount = intcount + 1;
                                    if (Basecheck.Contains(arrLinkSearch[intC3].Base) == false || recal)
                                    {
                                        Nods.Add(new LinkNodes() { NodeSeq = Nods.Count + 1, VoucherType = arrLinkSearch[intC3].Base, XPOS = Nods[intC2].XPOS + 100, YPOS = ((intcount + intC2 + 1) * 50) });
                                        Basecheck.Add(arrLinkSearch[intC3].Base);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                if (path.Where(q => q.FromLinkId == arrLinkSearch[intC3].Base && q.ToLinkId == arrLinkSearch[intC3].Link).Count() == 0)
                                {
                                    path.Add(AddLinkPath(arrLinkSearch[intC3]));
                                }
                            }
                            recal = false;
                        }
                        else
                        {
                            recal = true;
                        }
                        recal = true;
                    }
                    // Emits the collected nodes and edges as one workflow named after the current
                    // entry's LinkName, with WorkFlowId 0.
                    if (recal == true)
                    {
                        objWorkFlowInfo.Add(new WorkFlowInfo() { LinkPath = path.ToArray(), LinkInfo = Nods.ToArray(), WorkFlowName = objcomp.Links[intC1].LinkName, WorkFlowId = 0 });
                        // allpath keeps these edges so later entries already covered are skipped
                        // at the top of the loop. The fresh lists let the next workflow start
                        // empty.
                        allpath.AddRange(path);
                        path = new List<LinkPath>();
                        Nods = new List<LinkNodes>();
                    }
                }

            }
            catch (Exception ex)
            {
                if (FConvert.ContainsLog())
                    FConvert.LogFile("MigrationLog.txt", String.Format("Migration -Log:\t{0}\t METHOD:{1} \t  Error-:{2}", DateTime.Now, "getWorkFlowInfo", ex.ToString()));
            }
            return objWorkFlowInfo;
        }

        /// <summary>
        /// Converts one Childlink into a LinkPath. Each flag equal to 1, from Account through Tag8,
        /// adds a LinkFields entry with LinkPathId 0. All other flags are copied with Convert to
        /// byte or short.
        /// </summary>
        private LinkPath AddLinkPath(Childlink objChildlink)
        {
            List<LinkFields> objfields = new List<LinkFields>();
            if (objChildlink.Flags.Account == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Account, LinkPathId = 0 });
            if (objChildlink.Flags.Product == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Product, LinkPathId = 0 });
            if (objChildlink.Flags.Tag1 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag1, LinkPathId = 0 });
            if (objChildlink.Flags.Tag2 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag2, LinkPathId = 0 });
            if (objChildlink.Flags.Tag3 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag3, LinkPathId = 0 });
            if (objChildlink.Flags.Tag4 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag4, LinkPathId = 0 });
            if (objChildlink.Flags.Tag5 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag5, LinkPathId = 0 });
            if (objChildlink.Flags.Tag6 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag6, LinkPathId = 0 });
            if (objChildlink.Flags.Tag7 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag7, LinkPathId = 0 });
            if (objChildlink.Flags.Tag8 == 1)
                objfields.Add(new LinkFields() { FieldId = (int)LinkFieldsValues.Tag8, LinkPathId = 0 });

            // Maps Value to LinkValue: 0 stays 0, 2 becomes Full, 3 becomes Pending, and any other
            // value, such as 1 or 4, becomes Formula. Convert.ToByte throws if Value cannot be
            // converted to a byte.
            return 
                new LinkPath()
                    {
                        FromLinkId = objChildlink.Base,
                        ToLinkId = objChildlink.Link,
                        LinkValue =
                            (Convert.ToByte(objChildlink.Value) == 0
                                 ? (Byte) 0
                                 : (Convert.ToByte(objChildlink.Value) == 2
                                        ? (Byte) LinkValue.Full
                                        : (Convert.ToByte(objChildlink.Value) == 3
                                               ? (Byte) LinkValue.Pending
                                               : (Byte) LinkValue.Formula))),
                        LoadPendingDoc = Convert.ToByte(objChildlink.Flags.AutoLoad),
                        RelatesTo = objChildlink.MoreFlags.DefaultFor,
                        LinkCannotExceedBase = Convert.ToInt16(objChildlink.Flags.QtyCantExceed),
                        BaseDocCannotEdited = Convert.ToInt16(objChildlink.Flags.BaseCantBeEdited),
                        UseLinkForLoading = Convert.ToInt16(objChildlink.Flags.LoadOnly),
                        LoadBaseDocDtlsAtLinking = Convert.ToInt16(objChildlink.Flags.LoadFromTheBase),
                        CloseLinkAfterDueDt = Convert.ToInt16(objChildlink.MoreFlags.CloseLinkOnExpiry),
                        LinkIsOptional = Convert.ToInt16(objChildlink.MoreFlags.LinkOptional),
                        DoNotClubCommonBase = Convert.ToInt16(objChildlink.MoreFlags.DonotclubLinkswithacommonBase),
                        DoNotAllowSelection = Convert.ToInt16(objChildlink.MoreFlags.DoNotAllowSelectionIfLinkFieldsAreNotSelected),
                        RecheckBeforeSaving = Convert.ToInt16(objChildlink.MoreFlags.RecheckBeforeSavingIfTheLinklIsConsumedElseWhereOnTheNetwork),
                        LinkFields = objfields.ToArray(),
                        LoadField = objChildlink.LinkField

                    };
        }

        /// <summary>
        /// Returns every link whose Base equals the given voucher type, as soon as one entry of
        /// Links is not fully covered by existing paths. An entry counts as covered when its Base
        /// is some path's From and its Link is some path's To. Returns null when all entries are
        /// covered or no link matches. An empty Links array also returns null.
        /// </summary>
        private Childlink[] getRelatedBaseLink(int link, LinkPath[] linkPathExist, LinkCompany objcomp)
        {
            // Example: paths {1→2} and Links [{1,2},{2,3}] with link 2. Entry {1,2} is covered,
            // but {2,3} is not, because 2 is no path's From, so the result is [{2,3}]. From and To
            // are tested independently, so paths {1→5, 4→2} also cover {1,2}.
            for (int i = 0; i < objcomp.Links.Length; i++)
            {
                if (linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base))
                {
                    if (linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link))
                        continue;
                }

                if (objcomp.Links.Where(p => p.Base == link).Count() > 0)
                {
                    return objcomp.Links.Where(q => q.Base == link).ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Same rule as getRelatedBaseLink, with the From and To checks swapped. The result is
        /// filtered on Link, rather than Base, equal to the given voucher type.
        /// </summary>
        private Childlink[] getRelatedLink(int link, LinkPath[] linkPathExist, LinkCompany objcomp)
        {
            // Example: paths {1→2} and Links [{1,2},{2,3}] with link 3. Entry {2,3} is not
            // covered, because 3 is no path's To, so the result is every link whose Link is 3,
            // here [{2,3}].
            for (int i = 0; i < objcomp.Links.Length; i++)
            {
                if (linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link))
                {
                    if (linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base))
                        continue;
                }
                if (objcomp.Links.Where(p => p.Link == link).Count() > 0)
                {
                    return objcomp.Links.Where(q => q.Link == link).ToArray();
                }
            }
            return null;
        }

        private void imgLogo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void txtPWD_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears any login error message once the password box loses focus.
            this.lblError.Content = "";
        }
        #region Funtion's
        /// <summary>
        /// Unless bRestore is set, asks whether to lose recent-company details. OK when
        /// FRecentCompanies.xml exists under ERPXML in the current directory resets
        /// RecentCompanyWrapper to empty lists and deletes the file. OK without the file still
        /// refreshes, and Cancel aborts. The progress control then runs the reload in its work
        /// handler and the row selection in its completion handler.
        /// </summary>
        private void btnRefresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (bRestore == false)
            {
                MessageBoxResult objResult = FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("lblloseRecentCompanyDetails"), this.Title, MessageBoxButton.OKCancel);
                if (objResult == MessageBoxResult.OK && System.IO.File.Exists(Environment.CurrentDirectory + "/ERPXML/FRecentCompanies.xml"))
                {
                    Application.Current.Properties["RecentCompanyWrapper"] = new RecentCompanyWrapper() { RecentCompanyList = new List<RecentCompanyList>(), RecentLoginList = new List<RecentLoginDtls>() };
                    System.IO.File.Delete(Environment.CurrentDirectory + "/ERPXML/FRecentCompanies.xml");
                }
                if (objResult == MessageBoxResult.Cancel)
                    return;
            }
            ListRefresh = true;
            m_objhiddenCompanieslst = null;
            FControls.ucProgressControl objProgressControl = new FControls.ucProgressControl();
            objProgressControl.Title = "Please wait";
            objProgressControl.Type = FControls.ProgressType.DotandCircle;
            objProgressControl.PlacementTarget = this;
            objProgressControl.OnProgressWork += new FControls.FProgress(progreeRefreshCompanyList_OnProgressWork);
            objProgressControl.OnProgressComplated += new FControls.FProgress(progreeRefreshCompanyList_OnProgressComplated);
            objProgressControl.StartProgress();
        }

        /// <summary>
        /// Deletes every file in the CompanyLogos folder beside the executing assembly whose name
        /// is not "Logo8" + Code + ".png" for some company in m_objCompanyList. Example: companies
        /// A and B with files Logo8A.png and Logo8C.png removes Logo8C.png, and any non-PNG files
        /// are removed too. The list must be non-null whenever the folder exists, or Where throws.
        /// </summary>
        private void DeleteCompanyLogos()
        {
            string strPath = String.Empty;
            string strUri = String.Empty;
            System.Uri uri = new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            strPath = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf('\\') + 1);
            if (System.IO.Directory.Exists(strPath + "CompanyLogos"))
            {
                // Forces a collection and runs pending finalizers before deleting, so unreachable
                // objects release any file handles they still hold.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(strPath + "CompanyLogos");
                System.IO.FileInfo[] objFile = dir.GetFiles();

                for (int i = 0; i < objFile.Length; i++)
                {
                    if (m_objCompanyList.Where(p => "Logo8" + p.Code + ".png" == objFile[i].Name).Count() == 0)
                    {
                        System.IO.File.Delete(objFile[i].FullName);
                    }
                }
            }
        }

        /// <summary>
        /// With a non-empty list, selects row 0, clears the selected code and fields, reloads login
        /// details from the recent list, and sets language and recent combo from row 0's Code. An
        /// empty list only clears and reloads login details. A null list leaves everything
        /// unchanged.
        /// </summary>
        void progreeRefreshCompanyList_OnProgressComplated(object sender, EventArgs e)
        {

            if (m_objCompanyList != null && m_objCompanyList.Length != 0)
            {
                int[] iRow = new int[1];
                iRow[0] = 0;
                this.tgvCompanyList.SelectedRowIndex = iRow;
                m_SelectCompanyCode = "";
                MakeitEmpty();
                GetLoginDetailsFromRecentCompnayList();
                SetLanguageWiseCompany(Convert.ToString(this.tgvCompanyList.GetText(0, "Code")));
                SetRecentCompanyCombo(Convert.ToString(tgvCompanyList.GetText(0, "Code")));
            }
            else if (m_objCompanyList != null && m_objCompanyList.Length == 0)
            {
                m_SelectCompanyCode = "";
                MakeitEmpty();
                GetLoginDetailsFromRecentCompnayList();
            }

        }

        /// <summary>
        /// Work step of the refresh progress control: marks the list as refreshing and reloads all
        /// companies by passing null.
        /// </summary>
        void progreeRefreshCompanyList_OnProgressWork(object sender, EventArgs e)
        {
            ListRefresh = true;
            LoadCompaniesList(null);
        }
        #endregion


    }
}

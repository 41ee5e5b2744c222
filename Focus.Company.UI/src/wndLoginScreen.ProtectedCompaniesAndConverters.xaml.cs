/*
 * Login-window logic for reloading the company list, revealing protected companies, and looking up
 * related links, plus three binding converters. Refresh may first clear the saved recent-company
 * file, then runs LoadCompaniesList inside a progress control whose completion handler binds the
 * grid and selects the first row. Show Companies sends the user name and encrypted password to the
 * server and merges the returned companies into m_objCompanyList by Code. It keeps the last
 * non-empty result in m_objhiddenCompanieslsttemp so a later empty reply can take those companies
 * back out. The converters map a value to a logo path, a string to an int, and a resource key to
 * localized text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System.Resources;

using FControls;

using Focus.Company.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.ServerSetting.UI;
using Focus.Masters.UI;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.DataStructs;
using System.ComponentModel;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndLoginScreen.xaml
    /// </summary>
    public partial class wndLoginScreen : FPopupWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The filter only decides whether the lookup runs at all. The first entry that is not
        /// skipped returns every link whose Base equals link, whichever entry it was. Returns null
        /// if Links is empty, if every entry is skipped, or if no link has that Base.
        /// </summary>
        private Childlink[] getRelatedBaseLink(int link, LinkPath[] linkPathExist, LinkCompany objcomp)
        {
            for (int i = 0; i < objcomp.Links.Length; i++)
            {
                // From and To membership are tested separately, so any path's FromLinkId can pair
                // with another path's ToLinkId. With paths 1→2 and 3→4, a link with Base 1 and
                // Link 4 is skipped.
                if (linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base) && linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link))
                    continue;

                if (objcomp.Links.Where(p => p.Base == link).Count() > 0)
                    return objcomp.Links.Where(p => p.Base == link).ToArray();
            }
            return null;
        }

        /// <summary>
        /// Mirror of getRelatedBaseLink that matches on Link instead of Base. It returns every link
        /// whose Link equals link once an entry passes the filter, or null otherwise.
        /// </summary>
        private Childlink[] getRelatedLink(int link, LinkPath[] linkPathExist, LinkCompany objcomp) {
            for (int i = 0; i < objcomp.Links.Length; i++)
            {
                if (linkPathExist.Select(p => p.ToLinkId).Contains(objcomp.Links[i].Link) && linkPathExist.Select(p => p.FromLinkId).Contains(objcomp.Links[i].Base))
                    continue;

                if (objcomp.Links.Where(p => p.Link == link).Count() > 0)
                    return objcomp.Links.Where(p => p.Link == link).ToArray();
            }
            return null;
        }

        #region GUI Events

        private void imgLogo_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            

        }

        private void txtPWD_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Leaving the password box clears any earlier login error text.
            lblError.Content = "";                
        }

        private void btnRefresh_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            #region confirmation

            // When bRestore is true, no confirmation is asked and the saved recent list is kept.
            // Cancel aborts the whole refresh. If the user presses OK but the file is absent, the
            // reload still runs and nothing is cleared.
            if (bRestore == false)
            {
                MessageBoxResult mbResult = FMessageBox.Show(GlobalPref.GetResourceValueResx("lblloseRecentCompanyDetails"), this.Title, MessageBoxButton.OKCancel);

                if (MessageBoxResult.OK == mbResult && File.Exists(Environment.CurrentDirectory + "/ERPXML/FRecentCompanies.xml"))
                {
                    // The in-memory recent-company wrapper is reset to empty lists before the file
                    // is deleted. This keeps the application state in step with the missing file.
                    System.Windows.Application.Current.Properties["RecentCompanyWrapper"] = new RecentCompanyWrapper()
                    {
                        RecentCompanyList = new List<RecentCompanyList>(),
                        RecentLoginList = new List<RecentLoginDtls>()
                    };

                    File.Delete(Environment.CurrentDirectory + "/ERPXML/FRecentCompanies.xml");
                }

                if (MessageBoxResult.Cancel == mbResult)
                {
                    return;
                }
            }

            #endregion confirmation

            ListRefresh = true;

            #region Protected Login
            // Companies revealed by Show Companies are discarded before the reload.
            m_objhiddenCompanieslst = null;
            #endregion
            FControls.ucProgressControl oProgress = new FControls.ucProgressControl();
            oProgress.Title = "Please wait";
            oProgress.Type = FControls.ProgressType.Circle;
            oProgress.PlacementTarget = this;
            // The work handler loads the list and the completion handler binds it and reports
            // errors.
            oProgress.OnProgressWork += new FControls.FProgress(progreeRefreshCompanyList_OnProgressWork);
            oProgress.OnProgressComplated += new FControls.FProgress(progreeRefreshCompanyList_OnProgressComplated);
            oProgress.StartProgress();
        }

        #region delete companylogo images
        void DeleteCompanyLogos()
        {
            string CurrentApplicationPath = string.Empty;
            string LogoPath = string.Empty;
            Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            // The folder is the executing assembly's CodeBase local path cut after its last
            // backslash, keeping the trailing separator.
            CurrentApplicationPath = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf('\\') + 1);

            if (Directory.Exists(CurrentApplicationPath + "CompanyLogos"))
            {
                // Forces a collection and waits for finalizers before deleting. This lets objects
                // that may still hold logo files open be finalized first.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                DirectoryInfo dInfo = new DirectoryInfo(CurrentApplicationPath + "CompanyLogos");
                FileInfo[] objFile = dInfo.GetFiles();
                for (int i = 0; i < objFile.Length; i++)
                {
                    // A file is kept only if its name is "Logo8" + Code + ".png" for a listed
                    // company. For code 020, Logo8020.png stays and every other file in the folder
                    // is deleted.
                    if (m_objCompanyList.Where(p => "Logo8" + p.Code + ".png" == objFile[i].Name).Count() == 0)
                    {
                        File.Delete(objFile[i].FullName);
                    }
                }
            }
        }
        #endregion

        private void progreeRefreshCompanyList_OnProgressComplated(object sender, EventArgs e)
        {
            // A non-empty error from the load stops here without rebinding, so the grid keeps its
            // old rows.
            if (m_strErrorMsg.Length > 0)
            {
                FControls.FMessageBox.Show(m_strErrorMsg, this.Title, MessageBoxButton.OK);
                return;
            }

            BindDataToCompanyGrid(m_objCompanyList);

            // A non-empty list selects row 0 and sets the language from that row's Code. An empty
            // list only clears the selection and loads recent login details. A null list is bound
            // but nothing else changes.
            if ((m_objCompanyList != null) && (m_objCompanyList.Length > 0))
            {
                tgvCompanyList.SelectedRowIndex = new int[] { 0 };
                m_SelectCompanyCode = "";
                MakeitEmpty();

                GetLoginDetailsFromRecentCompnayList();
                SetLanguageWiseCompany(Convert.ToString(tgvCompanyList.GetText(0, "Code")));
            }
            else if ((m_objCompanyList != null) && (m_objCompanyList.Length == 0))
            {
                m_SelectCompanyCode = "";
                MakeitEmpty();
                GetLoginDetailsFromRecentCompnayList();
            }
        }

        private void progreeRefreshCompanyList_OnProgressWork(object sender, EventArgs e)
        {
            ListRefresh = true;
            LoadCompaniesList(null);
        }

        #region Protected Login

        private void btnShowCompanies_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsValidData())
                return;

            // The password is trimmed and encrypted before it is sent along with the user name.
            Output objOutput = Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.GetProtedtedCompanies, txtUserName.Text, Encryption.Encrypt(txtPWD.Password.Trim().ToCharArray()) });

            string msg = objOutput.Message;
            // The returned data is cast to List<CompanyList>, so any other non-null type throws
            // InvalidCastException.
            m_objhiddenCompanieslst = (List<CompanyList>)((object)objOutput.ReturnData);
            List<CompanyList> lstcomp = m_objCompanyList != null ? m_objCompanyList.ToList() : new List<CompanyList>();

            if (m_objhiddenCompanieslst != null && msg == string.Empty)
            {
                // An empty reply removes the companies revealed last time from the current list,
                // rebinds it, and reports that none were found.
                if (m_objhiddenCompanieslst.Count == 0 )
                {
                    if (m_objhiddenCompanieslsttemp.Count > 0)
                    {
                        for (int i = 0; i < m_objhiddenCompanieslsttemp.Count; i++)
                        {
                            lstcomp.Remove(m_objhiddenCompanieslsttemp[i]);
                        }

                        m_objCompanyList = lstcomp.ToArray();
                        BindDataToCompanyGrid(lstcomp.ToArray());
                    }

                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_NoHiddenCompaniesFound"), this.Title, MessageBoxButton.OK);
                    return;
                }
                else
                {
                    // Stores the most recent non-empty reply so a later empty reply knows which
                    // companies to remove.
                    m_objhiddenCompanieslsttemp = m_objhiddenCompanieslst;
                }

                for (int i = 0; i < m_objhiddenCompanieslst.Count; i++)
                {
                    // Companies are merged by Code, so entries already listed are not added twice.
                    // Listed A, B plus returned B, C gives A, B, C.
                    if (lstcomp.Where(p => p.Code == m_objhiddenCompanieslst[i].Code).Count() == 0)
                    {
                        lstcomp.Add(m_objhiddenCompanieslst[i]);
                    }
                }

                m_objCompanyList = lstcomp.ToArray();

                BindDataToCompanyGrid(lstcomp.ToArray());

                ShowCompanyList(true);
                // The recent-company combo and the remember setting both use the first returned
                // company.
                SetRecentCompanyCombo(m_objhiddenCompanieslst[0].Code);

                #region chkRember
                GetAllowRemmberSetting(m_objhiddenCompanieslst[0].Code);
                // When bAllowRem is true, both remember checkboxes are hidden; otherwise both are
                // shown.
                if (bAllowRem)
                {
                    chkRememberme.Visibility = System.Windows.Visibility.Collapsed;
                    chkRemembermyPWD.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    chkRememberme.Visibility = System.Windows.Visibility.Visible;
                    chkRemembermyPWD.Visibility = System.Windows.Visibility.Visible;
                }
                #endregion
            }
            else
                FControls.FMessageBox.Show(msg, this.Title, MessageBoxButton.OK);
        }

        private object GetProtectedCompanies()
        {
            return null;
        }

        #endregion

        private void btnDBCongiguration_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The configuration dialog opens only after admin authentication succeeds. An accepted
            // dialog raises the application-wide RefreshCompanyList event.
            if (wndAdminLogin.OpenAdminAuthentication(false))
            {
                wndDBConfigration oFrm = new wndDBConfigration();
                if (oFrm.ShowDialog() == true)
                    GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.RefreshCompanyList));
            }
        }

        private void chkRemembermyPWD_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Remembering the password forces remember-me on and locks it. When the box is not
            // checked, remember-me becomes editable again.
            if (chkRemembermyPWD.IsChecked == true)
            {
                chkRememberme.IsChecked = true;
                chkRememberme.IsEnabled = false;
            }
            else
                chkRememberme.IsEnabled = true;

        }
        #endregion
    }

    #region IValue Converter

    /// <summary>
    /// Maps a non-null value to a company logo path. If that file is missing it falls back to the
    /// embedded default image, and a null value gives null.
    /// </summary>
    internal class BinaryImageConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string CurrentApplicationPath = string.Empty;
                string LogoPath=string.Empty;
                Uri uri = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
                CurrentApplicationPath = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf('\\') + 1);

                // Uses the first two characters of the value's text plus "0". Value 05 gives
                // Logo8050.png, and text shorter than two characters makes Substring throw
                // ArgumentOutOfRangeException.
                LogoPath = CurrentApplicationPath + "CompanyLogos\\Logo8" + value.ToString().Substring(0,2) + "0.png";

                // The logo folder is created on demand, so the File.Exists check always runs
                // against an existing directory.
                if (!System.IO.Directory.Exists(CurrentApplicationPath + "CompanyLogos"))
                    System.IO.Directory.CreateDirectory(CurrentApplicationPath + "CompanyLogos");                 

                if (System.IO.File.Exists(LogoPath))                           
                {
                    return LogoPath;
                }
                else
                {
                    // Pack URI to the default image compiled into the Focus.Company.UI assembly.
                    LogoPath= "/Focus.Company.UI;component/Images/Default.png" ;
                }

                return LogoPath;
            }
            else
                return null;
        }


        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back is not supported and throws with a localized message.
            throw new Exception(GlobalPref.GetResourceValueResx("msgThemethodoroperationisnotimplemented"));
        }

        #endregion
    }

    public class IntConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null value throws here. Empty text gives 0, and non-numeric text makes int.Parse
            // throw FormatException.
            string s = value.ToString();
            if (String.IsNullOrEmpty(s))
            {
                return 0;
            }
            return int.Parse(s);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back returns the value's text unchanged.
            return value.ToString();
        }

        #endregion
    }

    public class LanguageConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The bound value is ignored; only a string parameter is used, as a resource key.
            if (parameter == null)
                return string.Empty;

            if (parameter is string)
            {
                // Looks the key up in the ResourceManager stored under "RM" in the application
                // properties. A key that is absent there yields null.
                return ((ResourceManager)System.Windows.Application.Current.Properties["RM"]).GetString(parameter.ToString());
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion
}

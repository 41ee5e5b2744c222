using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using GlobalPref = Focus.Conn.GlobalPref;

namespace Focus.Company.UI
{
    /// <summary>
    /// The login window's missing piece: its state, its constructors and the steps its pieces
    /// call and no piece holds. The window lists the companies (tree grid and recent-companies
    /// combo), takes user name, password and languages (POS users also outlet and counter),
    /// signs in through the Security service and on success closes with DialogResult true.
    /// </summary>
    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {
        #region Fields
        private CompanyList[] m_objCompanyList = new CompanyList[0];
        private List<CompanyList> m_objhiddenCompanieslst;
        private List<CompanyList> m_objhiddenCompanieslsttemp = new List<CompanyList>();
        private int m_ComapnyListCount;
        private Output objOutput;
        private bool ListRefresh;

        private RecentCompanyWrapper objRecentCompanyWrapper = new RecentCompanyWrapper { RecentCompanyList = new List<RecentCompanyList>(), RecentLoginList = new List<RecentLoginDtls>() };
        private List<RecentCompanyList> arrRecentCompanyList = new List<RecentCompanyList>();
        private List<RecentCompanyList> arrRecentCompanyListPersistant = new List<RecentCompanyList>();
        private RecentCompanyList objCurrentCompny;
        private AllLanguagues[] arrLanguages = new AllLanguagues[0];
        private AlterLanguageAndPosUser m_objAlterLanguageAndPosUser;

        private string m_SelectCompanyCode = string.Empty;
        private string m_SelectCompanyName = string.Empty;
        private int m_iCompanyId;
        private int m_iLanguageId;
        private int iPrevComp;
        private CalendarType m_objCalType;
        private string sUserName = string.Empty;
        private bool bPOSUserChecked;
        private bool bAllowRem;
        private bool m_bDontAllowUserOnDeffMach;
        private bool m_bFromAccessLogin;

        private string m_strErrorMsg = string.Empty;
        private string m_strSessionerror = string.Empty;
        private bool bWriteLog = FConvert.ContainsLog();

        private ErrorInfo objErrorInfo;
        private bool bReindexed = true;
        private string strReindexCompleted = string.Empty;
        private bool bRestore;

        private CDID objCDID;

        /// <summary>
        /// The company list's column width, and whether the list is folded away (ShowCompanyList).
        /// </summary>
        private double dwidth;
        private bool iscoll;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the user picks another language, so that open windows follow it.
        /// </summary>
        public event LanguageChange OnLanguageChange;

        /// <summary>
        /// Whether the sign-in succeeded.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Whether the window is to be shown (false once the sign-in is done).
        /// </summary>
        public bool IsShowWindow { get; set; }

        public wndNewLogin()
            : this(false)
        {
        }

        /// <summary>
        /// The login window; from the access login (bFromAccessLogin) Cancel returns to it
        /// instead of ending the program.
        /// </summary>
        public wndNewLogin(bool bFromAccessLogin)
        {
            m_bFromAccessLogin = bFromAccessLogin;
            InitializeComponent();
            iPrevComp = Convert.ToInt32(Application.Current.Properties["CompId"]);
            if (Application.Current.Properties["OpenComp"] == null)
                Application.Current.Properties["OpenComp"] = false;
            if (Application.Current.Properties["LogOut"] == null)
                Application.Current.Properties["LogOut"] = false;
            if (Application.Current.Properties["RecentCompanyWrapper"] == null)
                Application.Current.Properties["RecentCompanyWrapper"] = ReadRecentCompanies();
            m_objCalType = (CalendarType)Convert.ToByte(Application.Current.Properties["CalendarType"]);
            objCDID = Application.Current.Properties["CDID"] as CDID;
        }

        /// <summary>
        /// The product registration is checked first: without a valid registration the window
        /// closes and the program does not start.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!checkValidDCID())
            {
                DialogResult = false;
                return;
            }
            dwidth = grdMain.ColumnDefinitions[0].ActualWidth;
            Title = (bool)Application.Current.Properties["OpenComp"] ? GlobalPref.GetResourceValueResx("mnuOpenCompany") : GlobalPref.GetResourceValueResx("lblLogin");
            ShowPosEnableScreen(0);
            CreatingGridColumns();
            LoadCompaniesList(null);
            BindDataToCompanyGrid(m_objCompanyList);
            GetLoginDetailsFromRecentCompnayList();
            if (objRecentCompanyWrapper.RecentCompanyList.Count > 0)
            {
                SetRecentCompanyCombo(objRecentCompanyWrapper.RecentCompanyList[0].CompanyCode);
                SetRow(objRecentCompanyWrapper.RecentCompanyList[0].CompanyCode);
            }
            else if (m_objCompanyList.Length > 0 && m_objCompanyList[0].Code != null)
                SetDefaultDetails(0);
            txtUserName.Focus();
        }

        /// <summary>
        /// The recent companies and remembered logins of this machine, as AddinNewRecentCompanies
        /// writes them (ERPXML/FRecentCompanies.xml beside the program); empty lists when there
        /// are none or the file can't be read.
        /// </summary>
        internal static RecentCompanyWrapper ReadRecentCompanies()
        {
            RecentCompanyWrapper objWrapper = null;
            try
            {
                string strFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).Substring(6) + "\\ERPXML\\FRecentCompanies.xml";
                if (System.IO.File.Exists(strFile))
                {
                    using (System.IO.StreamReader objReader = new System.IO.StreamReader(strFile))
                        objWrapper = (RecentCompanyWrapper)new System.Xml.Serialization.XmlSerializer(typeof(RecentCompanyWrapper)).Deserialize(objReader);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("LoginLog.txt", "ReadRecentCompanies:" + ex.Message);
            }
            if (objWrapper == null)
                objWrapper = new RecentCompanyWrapper();
            if (objWrapper.RecentCompanyList == null)
                objWrapper.RecentCompanyList = new List<RecentCompanyList>();
            if (objWrapper.RecentLoginList == null)
                objWrapper.RecentLoginList = new List<RecentLoginDtls>();
            return objWrapper;
        }

        /// <summary>
        /// Shows the company of the code as the selected recent company: that company first, then
        /// the other recent companies.
        /// </summary>
        private void SetRecentCompanyCombo(string strCode)
        {
            CompanyList objCompany = m_objCompanyList.FirstOrDefault(p => p.Code == strCode);
            if (objCompany == null)
                return;
            List<RecentCompanyList> lstRecent = new List<RecentCompanyList>();
            lstRecent.Add(new RecentCompanyList { CompanyCode = objCompany.Code, CompanyName = objCompany.Name, AccountingDate = objCompany.FiscalDate });
            lstRecent.AddRange(arrRecentCompanyListPersistant.Where(p => p.CompanyCode != strCode));
            cmbRecentCompanies.SelectionChanged -= cmbRecentCompanies_SelectionChanged;
            cmbRecentCompanies.ItemsSource = lstRecent;
            cmbRecentCompanies.SelectedIndex = 0;
            cmbRecentCompanies.SelectionChanged += cmbRecentCompanies_SelectionChanged;
            m_SelectCompanyCode = objCompany.Code;
            m_SelectCompanyName = objCompany.Name;
        }

        /// <summary>
        /// Selects the company of the code in the company list and takes over its languages and
        /// the login remembered for it.
        /// </summary>
        private void SetRow(string strCode)
        {
            int iRowIndex = GetRowIndexOfSelectedCompany(strCode);
            if (iRowIndex == -1)
                return;
            tgvCompanyList.SelectedRowIndex = new int[] { iRowIndex };
            m_SelectCompanyCode = strCode;
            m_SelectCompanyName = Convert.ToString(tgvCompanyList.GetText(iRowIndex, "Name"));
            Application.Current.Properties["CompId"] = m_iCompanyId = GetCompanyId(strCode);
            setSelectCompany(strCode, true);
            GetAllowRemmberSetting(strCode);
        }

        /// <summary>
        /// Clears the login fields for another company.
        /// </summary>
        private void MakeitEmpty()
        {
            txtUserName.Text = string.Empty;
            txtPWD.Password = string.Empty;
            chkRememberme.IsChecked = false;
            chkRemembermyPWD.IsChecked = false;
            lblError.Content = string.Empty;
            sUserName = string.Empty;
        }

        /// <summary>
        /// With no recent companies: the company of the row becomes the selected company, with
        /// its languages.
        /// </summary>
        private void SetDefaultDetails(int iRowIndex)
        {
            object objCode = tgvCompanyList.GetText(iRowIndex, "Code");
            if (objCode == null)
                return;
            tgvCompanyList.SelectedRowIndex = new int[] { iRowIndex };
            GetCompanyRowSelected(iRowIndex);
            SetLanguageWiseCompany(objCode.ToString());
        }

        /// <summary>
        /// A company clicked in the list: it becomes the selected recent company, with the login
        /// remembered for it.
        /// </summary>
        private void SetUserDetails(string strCode)
        {
            int iRowIndex = GetRowIndexOfSelectedCompany(strCode);
            if (iRowIndex == -1)
                return;
            GetCompanyRowSelected(iRowIndex);
            setSelectCompany(strCode, true);
        }

        /// <summary>
        /// A remembered POS login: outlet and counter as remembered (the counters of the outlet
        /// for the user), languages and password.
        /// </summary>
        private void setPosDetails(RecentLoginDtls objLogin)
        {
            ShowPosEnableScreen(m_objAlterLanguageAndPosUser != null ? m_objAlterLanguageAndPosUser.PosUser : 0);
            SetNewLoginRememberDtls(objLogin);
            if (m_objAlterLanguageAndPosUser == null)
                return;
            optOutlet.Filter = "iUser=" + m_objAlterLanguageAndPosUser.UserId;
            optOutlet.SelectedID = objLogin.OutletId;
            optCounter.Filter = string.Format("iOutlet={0} and iUser={1}", optOutlet.SelectedID, m_objAlterLanguageAndPosUser.UserId);
            optCounter.SelectedID = objLogin.CounterId;
        }
    }
}

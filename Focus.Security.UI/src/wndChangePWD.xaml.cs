using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Conn;

namespace Focus.Security.UI
{
    /// <summary>
    /// The change-password screen: the signed-in user gives the old password and the new one
    /// twice, and the Security service changes it (SecurityMethods.ChangePassword: the old
    /// password as typed, the new one encrypted as passwords are kept, the user's domain and
    /// machine, the user and the company). It closes through CloseInitiated once the password
    /// is changed or on Cancel; Changed says whether it was changed.
    /// </summary>
    public partial class wndChangePWD : UserControl, ITabMdi
    {
        private readonly bool m_bByAdministrator;
        private readonly string m_strDomain;
        private readonly string m_strMachine;
        private readonly int m_iCompanyId;

        public event Closing CloseInitiated;
        public event Stretching StretchInitiated;

        /// <summary>
        /// bByAdministrator: an administrator sets the password, the old one is not asked;
        /// iCompanyId 0: the open company.
        /// </summary>
        public wndChangePWD(bool bByAdministrator, string strDomain, string strMachine, int iCompanyId)
        {
            InitializeComponent();
            m_bByAdministrator = bByAdministrator;
            m_strDomain = strDomain;
            m_strMachine = strMachine;
            m_iCompanyId = iCompanyId;
            Title = GlobalPref.GetResourceValueResx("lbChangePassword");
            if (bByAdministrator)
                lblOldPassword.Visibility = txtOldPassword.Visibility = Visibility.Collapsed;
        }

        public string UniqueTabName
        {
            get { return "wndChangePWD"; }
        }

        public string Title { get; set; }

        /// <summary>
        /// Whether the password was changed.
        /// </summary>
        public bool Changed { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            lblError.Text = string.Empty;
            if (txtNewPassword.Password != txtConfirmPassword.Password)
            {
                lblError.Text = GlobalPref.GetResourceValueResx("msgPasswordsDoNotMatch");
                return;
            }
            try
            {
                int iCompanyId = m_iCompanyId != 0 ? m_iCompanyId : GlobalPref.CompId;
                Output objOutput = Connection.CallServeRequest(ServiceType.Security, SecurityMethods.ChangePassword,
                    m_bByAdministrator ? null : txtOldPassword.Password, Encryption.Encrypt(txtNewPassword.Password.ToCharArray()),
                    m_strDomain, m_strMachine, Convert.ToInt32(Application.Current.Properties["UserId"]), iCompanyId);
                if (!string.IsNullOrEmpty(objOutput.Message))
                {
                    lblError.Text = objOutput.Message;
                    return;
                }
                if (Convert.ToInt32(objOutput.ReturnData) != 1)
                {
                    lblError.Text = GlobalPref.GetResourceValueResx("msgInvalidPassword");
                    return;
                }
                Changed = true;
                OnCloseInitiated();
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnCloseInitiated();
        }

        private void OnCloseInitiated()
        {
            if (CloseInitiated != null)
                CloseInitiated(this, EventArgs.Empty);
        }
    }
}

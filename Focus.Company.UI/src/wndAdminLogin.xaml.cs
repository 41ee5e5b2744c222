using System;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Security.DataStructs;
using GlobalPref = Focus.Conn.GlobalPref;

namespace Focus.Company.UI
{
    /// <summary>
    /// The administrator's sign-in that the login window asks before it creates, restores or
    /// migrates a company or changes the server and database settings: the administrator (su)
    /// of the program's own database (company -2) signs in through the Security service, as the
    /// login window signs users in.
    /// </summary>
    public partial class wndAdminLogin : Window
    {
        /// <summary>
        /// The program's own database, where the administrator is kept.
        /// </summary>
        private const int ERP_COMPANY = -2;

        public wndAdminLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the administrator's password (and the user name when bAskUserName); true when
        /// the sign-in succeeded.
        /// </summary>
        public static bool OpenAdminAuthentication(bool bAskUserName)
        {
            wndAdminLogin objLogin = new wndAdminLogin();
            if (!bAskUserName)
                objLogin.lblUserName.Visibility = objLogin.txtUserName.Visibility = Visibility.Collapsed;
            return objLogin.ShowDialog() == true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            lblError.Text = string.Empty;
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Security, new object[9] { SecurityMethods.CheckLogin, txtUserName.Text.Trim(), txtPassword.Password,
                    Environment.UserDomainName, Environment.MachineName, DateTime.Now, ERP_COMPANY, 0, 0 });
                if (!string.IsNullOrEmpty(objOutput.Message))
                {
                    lblError.Text = objOutput.Message;
                    return;
                }
                LoginStruct objLogin = (LoginStruct)objOutput.ReturnData;
                if (objLogin == null || (objLogin.Status != LoginStatus.Success && objLogin.Status != LoginStatus.PrevSessionExists))
                {
                    lblError.Text = GlobalPref.GetResourceValueResx("msgInvalidLoginNameorPassword");
                    return;
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }
    }
}

/*
 * A popup that takes a database path from the user and sends it to the server's company service.
 * The constructor's argument fills the text box. If that argument is "Azure", the box is locked.
 * On OK, the trimmed path is sent with a CompanyDbPath request. Any message in the reply is kept
 * in StrErrorMsg for the caller to read after the window closes. That message is also shown to the
 * user when it is not empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Conn;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndDBPath.xaml
    /// </summary>
    public partial class wndDbPath : FPopupWindow
    {
        private string m_strErrorMsg = "";
        public wndDbPath(string DbPath)
        {
            InitializeComponent();
            // The "Azure" value can be seen but not edited; any other value, including an empty
            // one, stays editable.
            txtDBPath.IsEnabled = DbPath != "Azure";
            txtDBPath.Text = DbPath;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public string StrErrorMsg
        {
            get { return m_strErrorMsg; }
            set { m_strErrorMsg = value; }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A path of only spaces counts as empty, so the warning is shown and the window stays
            // open.
            if (txtDBPath.Text.Trim().Length == 0)
            {
                FMessageBox.Show(FControls.GlobalPref.GetResourceValueResx("AGK_EnterDatabasepath"));
                return;
            }
            Output objResp = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CompanyDbPath, txtDBPath.Text.Trim()) as Output;
            // If the reply is null or not an Output, StrErrorMsg keeps its previous value, which
            // starts as an empty string.
            if (objResp != null)
            {
                StrErrorMsg = objResp.Message;
                if (StrErrorMsg.Length > 0)
                    FMessageBox.Show(StrErrorMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The window closes whether or not the server reported an error.
            this.Close();
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.ServerSetting.UI
{
    /// <summary>
    /// The server settings window: where the master services and the organization service run.
    /// OK saves them (ServerSettingDetails) and says whether the company list is to be reloaded
    /// and whether the recent companies of this machine were cleared.
    /// </summary>
    public partial class WndServerSettings : Window
    {
        private readonly ServSetting m_objSetting;

        public WndServerSettings(ServSetting objSetting)
        {
            InitializeComponent();
            m_objSetting = objSetting;
            txtMasterServer.Text = objSetting.MasterServer.ServerName;
            txtMasterDirectory.Text = objSetting.MasterServer.VirtualDirectory;
            chkMasterHttps.IsChecked = objSetting.MasterServer.Binding == "https";
            txtOrgServer.Text = objSetting.Organization.ServerName;
            txtOrgDirectory.Text = objSetting.Organization.VirtualDirectory;
            chkOrgHttps.IsChecked = objSetting.Organization.Binding == "https";
        }

        /// <summary>
        /// Whether the company list is to be reloaded from the (new) server.
        /// </summary>
        public bool IsCompanyServerChecked { get; private set; }

        /// <summary>
        /// Whether the recent companies of this machine were cleared.
        /// </summary>
        public bool IsRecentComapnyFileDelete { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ServSetting objNew = new ServSetting
            {
                MasterServer = new ServerDetails { ServerName = txtMasterServer.Text.Trim(), VirtualDirectory = txtMasterDirectory.Text.Trim().Trim('/'), Binding = chkMasterHttps.IsChecked == true ? "https" : "http" },
                Organization = new ServerDetails { ServerName = txtOrgServer.Text.Trim(), VirtualDirectory = txtOrgDirectory.Text.Trim().Trim('/'), Binding = chkOrgHttps.IsChecked == true ? "https" : "http" }
            };
            try
            {
                new ServerSettingDetails().SaveServerSettingDtls(m_objSetting, objNew);
                if (chkDeleteRecent.IsChecked == true)
                {
                    string strFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Substring(6) + "\\ERPXML\\FRecentCompanies.xml";
                    if (File.Exists(strFile))
                        File.Delete(strFile);
                    IsRecentComapnyFileDelete = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            IsCompanyServerChecked = chkCompanyServer.IsChecked == true;
            DialogResult = true;
        }
    }
}

using System;
using System.IO;
using System.Windows;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.Conn;

namespace Focus.DataManagement.UI
{
    /// <summary>
    /// Restores a company from a backup file as a new company: the company service reserves a
    /// code for it (CreateCompanyCode), the data management service restores the backup into
    /// that company's database (RestoreCompany) and the company service keeps the backup beside
    /// the company (CopyBackupFileToServer), as the new-company window restores. CompanyCode is
    /// the restored company's code, null when nothing was restored.
    /// </summary>
    public partial class wndRestore : Window
    {
        public wndRestore()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The code of the restored company.
        /// </summary>
        public string CompanyCode { get; private set; }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog objDialog = new System.Windows.Forms.OpenFileDialog())
            {
                objDialog.Filter = "Backup (*.bak;*.zip)|*.bak;*.zip|All files (*.*)|*.*";
                if (objDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtBackupFile.Text = objDialog.FileName;
                    if (txtCompanyName.Text.Trim().Length == 0)
                        txtCompanyName.Text = Path.GetFileNameWithoutExtension(objDialog.FileName);
                }
            }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            lblError.Text = string.Empty;
            if (txtBackupFile.Text.Trim().Length == 0 || txtCompanyName.Text.Trim().Length == 0)
            {
                lblError.Text = GlobalPref.GetResourceValueResx("msgSelectBackupFileandCompanyName");
                return;
            }
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CreateCompanyCode, true, txtCompanyName.Text.Trim(), Date.DateToInt(DateTime.Today), false, Convert.ToByte(0), string.Empty);
                if (!string.IsNullOrEmpty(objOutput.Message))
                {
                    lblError.Text = objOutput.Message;
                    return;
                }
                CompanyStatus objStatus = (CompanyStatus)objOutput.ReturnData;
                objOutput = Connection.CallServeRequest(ServiceType.DataManagement, DataManagementMethods.RestoreCompany, txtBackupFile.Text.Trim(), objStatus.CompanyCode, objStatus.DBPath, false, objStatus.InstanceId);
                string strResult = Convert.ToString(objOutput.ReturnData);
                if (!string.IsNullOrEmpty(objOutput.Message) || (strResult.Length > 0 && !strResult.Contains("RESTORE DATABASE")))
                {
                    lblError.Text = !string.IsNullOrEmpty(objOutput.Message) ? objOutput.Message : strResult;
                    Connection.CallServeRequest(ServiceType.Company, CompanyMethods.DeleteCompany, FConvert.CompanyIdFromCode(objStatus.CompanyCode));
                    return;
                }
                objOutput = Connection.CallServeRequest(ServiceType.Company, CompanyMethods.CopyBackupFileToServer, objStatus.CompanyCode, false, objStatus.InstanceId);
                if (!string.IsNullOrEmpty(objOutput.Message))
                    lblError.Text = objOutput.Message;
                CompanyCode = objStatus.CompanyCode;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }
    }
}

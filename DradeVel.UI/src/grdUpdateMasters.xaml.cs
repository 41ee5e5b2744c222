using System;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GST "Update Masters" screen (no part holds it; FWindow opens it for GST menu 114): for
    /// each kind ticked the code typed is added to the module's seed tables through
    /// BLPreferences.SaveAddUpdateMastersData, as the web part's update-masters page saves
    /// (GSTController.SaveMastersData): an HSN/SAC code, a port code, a PIN code with its state.
    /// Each kind shows its own result.
    /// </summary>
    public partial class grdUpdateMasters : Grid
    {
        public grdUpdateMasters()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateExternalMaster objMaster = new UpdateExternalMaster();
                objMaster.bHSNSAC = chkHSNSAC.IsChecked == true;
                objMaster.bPortCode = chkPortCode.IsChecked == true;
                objMaster.bPinCode = chkPinCode.IsChecked == true;
                if (!objMaster.bHSNSAC && !objMaster.bPortCode && !objMaster.bPinCode)
                {
                    FMessageBox.Show("Select the masters to update.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                objMaster.sHSNSAC = txtHSNSAC.Text;
                objMaster.sPortCode = txtPortCode.Text;
                int iPincode = 0;
                int.TryParse(txtPinCode.Text.Trim(), out iPincode);
                objMaster.iPincode = iPincode;
                objMaster.sState = txtState.Text;

                string sError = string.Empty;
                UpdateExternalMasterResponse objResponse = new BLPreferences().SaveAddUpdateMastersData(Convert.ToInt32(Application.Current.Properties["CompId"]),
                    Convert.ToInt32(Application.Current.Properties["LogId"]), objMaster, ref sError);
                lblHSNSACMsg.Content = objResponse.sHSNSACMsg;
                lblPortCodeMsg.Content = objResponse.sPortCodeMsg;
                lblPinCodeMsg.Content = objResponse.sPinCodeMsg;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdUpdateMasters] btnSave_Click : " + ex.Message);
            }
        }
    }
}

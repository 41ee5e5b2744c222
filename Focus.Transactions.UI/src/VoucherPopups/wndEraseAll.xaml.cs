/*
 * Confirms and runs a server-side erase of either all transactions or all data. OK is usable only
 * when the rights passed to the constructor contain the value 6. After a Yes to the matching
 * warning, both buttons are disabled and a wait cursor is shown during the blocking server call.
 * They are then restored, and a completion message is shown.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class wndEraseAll : FPopupWindow
    {
        bool m_bLoaded;
        int[] m_arrRights;
        public wndEraseAll(int[] arrRights)
        {
            m_bLoaded = false;
            m_arrRights = arrRights;
            InitializeComponent();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if(m_bLoaded)return;
            m_bLoaded = true;
            // Disables OK when no entry equals 6; an empty rights array disables it too.
            int[] arrRights = m_arrRights.Where(p=>p==6).ToArray();
            if(arrRights.Length==0)
            {
                btnOK.IsEnabled = false;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mbr;
            if(chkEraseTrans.IsChecked==true)
            {
                mbr = FMessageBox.Show("Are you sure you want to delete all transctions?\r\nThis process is irreversible!", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            }
            else if (chkEraseAll.IsChecked == true)
            {
                mbr = FMessageBox.Show("Are you sure you want to delete all data?\r\nAll the masters and transactions will be deleted.\r\nThis process is irreversible!", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            }
            else
            {
                // Neither erase option is checked, so nothing is asked or sent.
                return;
            }

            if (mbr == MessageBoxResult.No)
            {
                return;
            }
            btnOK.IsEnabled = false;
            btnCancel.IsEnabled = false;
            this.Cursor = Cursors.Wait;

            // Sends the transactions-only flag and the organisation-info flag as nullable
            // booleans. The erase-all checkbox itself is not sent; it only picks the warning text.
            GlobalPref.CallServeRequest(new object[]{
                TransMethods.EraseAll,                
                chkEraseTrans.IsChecked,
                chkDelOrgInfo.IsChecked
                });

            btnOK.IsEnabled = true;
            btnCancel.IsEnabled = true;
            this.Cursor = Cursors.Arrow;
            FMessageBox.Show("Data deleted!!");
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

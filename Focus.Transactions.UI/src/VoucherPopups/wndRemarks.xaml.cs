/*
 * Collects a free-text remark: the text box gets focus on load, and OK copies its text into
 * Remarks and closes with DialogResult true for the caller to read.
 */
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using FControls;
using Focus.Common.UI;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndRemarks.xaml
    /// </summary>
    public partial class wndRemarks : FPopupWindow
    {
        public string Remarks
        { get; set;}

        public wndRemarks()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Remarks is set only through OK; closing the window any other way leaves it
            // unchanged.
            Remarks = txtRemarks.Text;
            this.DialogResult = true;
            this.Close();
        }


        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtRemarks.Focus();
        }



    }//Class
}//NameSpace

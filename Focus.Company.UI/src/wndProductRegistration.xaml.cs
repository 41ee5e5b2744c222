/*
 * Shows the product id held in application-wide properties, sometimes with an expiry date, and
 * lets the user copy it, open the registration dialog, or close the window. Both constructors read
 * the same ProdID property. The copy and register buttons read that property again instead of
 * using the label text. When the window loads, the logo is swapped for the POS executable types
 * and any stored security error message is displayed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

using FControls;
using Focus.Common.DataStructs;
using Focus.Company.UI.Utilites;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndProductRegistration.xaml
    /// </summary>
    public partial class wndProductRegistration : FPopupWindow
    {
        public wndProductRegistration()
        {
            InitializeComponent();
            lblProductId.Text = Convert.ToString(Application.Current.Properties["ProdID"]);
            // Without an expiry date the expiry label is collapsed; the other constructor leaves
            // it visible and fills lbExpiry.
            lblWExpiryDate.Visibility = Visibility.Collapsed;
        }

        public wndProductRegistration(Focus.Common.DataStructs.Date dtExpiry)
        {
            InitializeComponent();
            lblProductId.Text = Convert.ToString(Application.Current.Properties["ProdID"]);
            lbExpiry.Text = dtExpiry.ToString();
        }

        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(Convert.ToString(Application.Current.Properties["ProdID"]));
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            wndRegister oRegister = new wndRegister(Convert.ToString(Application.Current.Properties["ProdID"]));
            // ShowDialog blocks until the registration window closes, and only then is this window
            // closed.
            oRegister.ShowDialog();
            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check comes first because casting a null object to the ExeType enum would
            // throw.
            if (Application.Current.Properties["Exetype"] != null)
            {
                if ((ExeType)Application.Current.Properties["Exetype"] == ExeType.F_POS || (ExeType)Application.Current.Properties["Exetype"] == ExeType.F_POSMunger
                    || (ExeType)Application.Current.Properties["Exetype"] == ExeType.F_POSReport)
                {
                    imgLogo.Source = null;
                    imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Focus.Company.UI;component/Images/Focus_Product_logo_POS.png"));
                }
            }

            if (Application.Current.Properties["SecurityErrorMessage"] != null)
            {
                lbSecurityError.Text = Application.Current.Properties["SecurityErrorMessage"].ToString();
            }
        }
    }
}

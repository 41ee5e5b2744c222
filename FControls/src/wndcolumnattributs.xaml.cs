/*
 * Dialog for picking a field from cmbFields, editing its caption in txtName and choosing left,
 * center or right alignment. The caller fills the controls and sets iAlign before ShowDialog, then
 * reads Ok, txtName and iAlign afterwards. Window_Loaded turns iAlign into a radio choice, and
 * Window_Closing turns the choice back into iAlign.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Interaction logic for wndColumnAttributs.xaml
    /// </summary>
    public partial class wndColumnAttributs : FPopupWindow
    {
        /// <summary>
        /// Alignment code shared with the caller: 0 left, 1 center, 2 right.
        /// </summary>
        public ushort iAlign;
        /// <summary>
        /// Set true by OK and false by Cancel; closing the window any other way leaves it false on
        /// a new instance.
        /// </summary>
        public bool Ok;

        public wndColumnAttributs()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Ok = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Ok = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            rdLeft.IsChecked = false;
            rdCenter.IsChecked = false;
            rdRight.IsChecked = false;

            // Any value other than 0, 1 or 2 falls back to left, so exactly one button ends up
            // checked.
            switch (iAlign)
            {
                case 0:
                    rdLeft.IsChecked = true;
                    break;
                case 1:
                    rdCenter.IsChecked = true;
                    break;
                case 2:
                    rdRight.IsChecked = true;
                    break;
                default:
                    rdLeft.IsChecked = true;
                    break;
            }
        }

        private void cmbFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbFields.SelectedIndex < 0)
                return;

            // Replaces any caption already typed with the display form of the chosen field; for
            // example, "szName" becomes "Name".
            string caption = cmbFields.Items[cmbFields.SelectedIndex].ToString();
            caption = HeaderToDisplay(caption);
            txtName.Text = caption;
            txtName.Focus();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, whether by OK or Cancel, so iAlign always matches the radio
            // buttons when ShowDialog returns. Callers check Ok before using it.
            if (rdCenter.IsChecked == true)
            {
                iAlign = 1;
            }
            else if (rdRight.IsChecked == true)
            {
                iAlign = 2;
            }
            else
            {
                iAlign = 0;
            }
        }

        public static string HeaderToDisplay(string str)
        {
            string caption = str;

            // Case-sensitive, with longer prefixes tested first: "byCount" gives "Count" and
            // "strCode" gives "Code" before the one-letter rule can apply, "iQty" gives "Qty", and
            // "pkn_iId" gives "Id". A string with no known prefix, including an empty one, is
            // returned unchanged.
            if (str.StartsWith("sz", false, null) || str.StartsWith("dt", false, null) || str.StartsWith("by", false, null))
            {
                caption = str.Substring(2);
            }
            else if (str.StartsWith("bit", false, null) || str.StartsWith("str", false, null))
            {
                caption = str.Substring(3);
            }
            else if (str.StartsWith("s", false, null) || str.StartsWith("i", false, null) || str.StartsWith("d", false, null) || str.StartsWith("b", false, null) || str.StartsWith("f", false, null))
            {
                caption = str.Substring(1);
            }
            else if (str.StartsWith("pkn_i", false, null))
            {
                caption = str.Substring(5);
            }
            return caption;
        }

    }
}

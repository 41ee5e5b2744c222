/*
 * Offers a list of text options under a header and returns the position of the one the user picks.
 * Each item's Tag holds its index in lstOptions. OK or a double-click on a selection stores that
 * index in SelectedIndex and closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndOptions.xaml
    /// </summary>
    public partial class wndOptions : FPopupWindow
    {
        /// <summary>
        /// Index of the chosen option. It stays 0 when the window is cancelled, which is also the
        /// first option's index, so DialogResult must be checked.
        /// </summary>
        private int iReturn;

        /// <summary>
        /// lstOptions must not be null. An empty list shows no items, and OK then does nothing.
        /// </summary>
        public wndOptions(List<string> lstOptions, string strHeader)
        {
            InitializeComponent();
            grpOptions.Header = strHeader;
            for (int iCtr = 0; iCtr < lstOptions.Count; iCtr++)
            {
                ListViewItem objNew = new ListViewItem();
                objNew.Content = lstOptions[iCtr];
                objNew.Tag = iCtr;
                lstViews.Items.Add(objNew);
            }
        }

        /// <summary>
        /// Works like OK and is ignored when nothing is selected.
        /// </summary>
        private void lstViews_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstViews.SelectedItem != null && ((ListBoxItem)(lstViews.SelectedItem)).Tag != null)
            {
                iReturn = (int)(((ListBoxItem)(lstViews.SelectedItem)).Tag);
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (lstViews.SelectedItem != null && ((ListBoxItem)(lstViews.SelectedItem)).Tag != null)
            {
                iReturn = (int)(((ListBoxItem)(lstViews.SelectedItem)).Tag);
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        public int SelectedIndex
        {
            get
            {
                return iReturn;
            }
        }
    }
}

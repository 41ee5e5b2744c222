/*
 * Lets the user pick one document set from a list. The caller fills AllDocSet before showing the
 * window, and typing in the search box narrows the list. A double-click or OK stores the chosen
 * entry's ID in HeaderId and sets DialogResult to true, which ends ShowDialog with true so the
 * caller can read HeaderId.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Focus.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocSetBrowse.xaml
    /// </summary>
    public partial class wndDocSetBrowse : FPopupWindow
    {
        public wndDocSetBrowse()
        {
            InitializeComponent();
        }

        public int HeaderId { get; set; }

        public IdNamePair[] AllDocSet { get; set; }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            lstItems.ItemsSource = AllDocSet;
            lstItems.DisplayMemberPath = "Name";
            lstItems.SelectedValuePath = "Id";
        }

        private void txtSearch_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // An empty search box restores the full list. Otherwise only names containing the
            // typed text are shown, matched case-sensitively, so "inv" does not match "Invoice".
            if (txtSearch.Text.Length > 0)
            {
                IdNamePair[] arrTemp = AllDocSet;
                arrTemp = arrTemp.Where(p => p.Name.Contains(txtSearch.Text)).ToArray();
                lstItems.ItemsSource = arrTemp.ToArray();
            }
            else
            {
                lstItems.ItemsSource = AllDocSet;
            }
        }

        private void lstItems_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IdNamePair objTemp = null;

            // A single press only selects. A ClickCount above 1 treats the press as a double-click
            // on the current selection.
            if (e.ClickCount > 1)
            {
                objTemp = lstItems.SelectedItem as IdNamePair;
                if (objTemp != null)
                {
                    HeaderId = objTemp.ID;
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// OK does nothing until a row is selected, so the window stays open with HeaderId
        /// unchanged.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (lstItems.SelectedItems.Count > 0)
            {
                IdNamePair objTemp = null;
                objTemp = new IdNamePair();
                objTemp = lstItems.SelectedItem as IdNamePair;
                if (objTemp != null)
                {
                    HeaderId = objTemp.ID;
                    DialogResult = true;
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}

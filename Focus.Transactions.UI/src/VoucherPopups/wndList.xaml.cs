/*
 * Shows a titled list of IdNamePair entries and lets the user pick one. Each entry's Name becomes
 * the item text and its ID the item's Tag. OK or a double-click on a selection stores that ID in
 * SelectedId and closes with DialogResult true, while Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndList.xaml
    /// </summary>
    public partial class wndList : FPopupWindow
    {
        #region Constructor

        public wndList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The heading becomes the window title, and any items already in the list are cleared
        /// before filling.
        /// </summary>
        public wndList(string strHeading, IdNamePair[] arrList)
        {
            InitializeComponent();

            this.Title = strHeading;

            lstViews.Items.Clear();

            // A missing or empty list leaves the view empty; otherwise every entry is shown.
            if (arrList != null && arrList.Length > 0)
            {
                for (int iCtr = 0; iCtr < arrList.Length; iCtr++)
                {
                    ListViewItem objNew = new ListViewItem();
                    objNew.Content = arrList[iCtr].Name;
                    objNew.Tag = arrList[iCtr].ID;
                    lstViews.Items.Add(objNew);
                }
            }
        }

        #endregion members

        #region properties

        /// <summary>
        /// ID of the chosen entry. It stays 0 unless OK or a double-click closed the window with a
        /// selection, so callers should check DialogResult first.
        /// </summary>
        public int SelectedId
        {
            get
            {
                return m_iSelectedId;
            }
        }

        private int m_iSelectedId;

        #endregion

        #region Events

        /// <summary>
        /// With no selection the click is ignored and the window stays open.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (lstViews.SelectedItem != null && ((ListBoxItem)(lstViews.SelectedItem)).Tag != null)
            {
                m_iSelectedId = (int)(((ListBoxItem)(lstViews.SelectedItem)).Tag);
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// A double-click on a selection acts exactly like OK.
        /// </summary>
        private void lstViews_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstViews.SelectedItem != null && ((ListBoxItem)(lstViews.SelectedItem)).Tag != null)
            {
                m_iSelectedId = (int)(((ListBoxItem)(lstViews.SelectedItem)).Tag);
                this.DialogResult = true;
                this.Close();
            }
        }

        #endregion Events
    }
}

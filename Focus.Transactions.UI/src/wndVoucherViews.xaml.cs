/*
 * Lets the user pick a voucher view from a list and hands the choice back to the caller.
 * wndVoucherViews fills lstViews either from an array the caller passes in or from a
 * GetVouchersView server request for a voucher type and the current user, and each list item
 * carries an id in its Tag. A double-click or OK reads that Tag into the view and selected ids and
 * sets DialogResult to true, while Cancel sets VoucherViewId to -1 and the extra button sets it to
 * -2. UserViews builds the window by voucher type, shows it only when more than one view comes
 * back, and exposes the outcome through ViewId and ViewCount.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherViews.xaml
    /// </summary>
    public partial class wndVoucherViews : FControls.FPopupWindow
    {
        /// <summary>
        /// Holds the views as passed in or as returned by the server, and UserViews reads its
        /// length through Views to decide whether to show the dialog.
        /// </summary>
        global::Focus.Common.DataStructs.IdNamePair[] m_arrViews;
        /// <summary>
        /// Both constructors that take arguments start this at -1, and the parameterless
        /// constructor leaves it at 0.
        /// </summary>
        int m_iViewId;
        /// <summary>
        /// Only the voucher-type constructor starts this at -1, so with the list constructor it
        /// stays 0 until a choice is made.
        /// </summary>
        long m_iSelectedId;

        public int VoucherViewId
        {
            get { return m_iViewId; }
        }

        public long SelectedId
        {
            get { return m_iSelectedId; }
        }

        public global::Focus.Common.DataStructs.IdNamePair[] Views
        {
            get { return m_arrViews; }
            set { m_arrViews = value; }
        }

        public wndVoucherViews()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When strExtra is "BASE", each item's Tag is the view's Tag instead of its ID. Any other
        /// non-empty strExtra becomes the caption of btnRaise, which is shown once a view has a
        /// false Tag.
        /// </summary>
        public wndVoucherViews(global::Focus.Common.DataStructs.IdNamePair[] arrList, string strCaption, string strExtra = "")
        {
            m_iViewId = -1;
            InitializeComponent();
            m_arrViews = arrList;
            lstViews.Items.Clear();
            if (m_arrViews != null)
            {
                if (m_arrViews.Length > 0)
                {
                    for (int i = 0; i < m_arrViews.Length; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Content = m_arrViews[i].Name;
                        if (strExtra == "BASE")
                        {
                            item.Tag = m_arrViews[i].Tag;
                        }
                        else
                        {
                            item.Tag = m_arrViews[i].ID;
                        }
                        lstViews.Items.Add(item);
                        // A view with a null Tag is skipped here, so only an explicit false Tag
                        // makes the extra button appear.
                        if (strExtra != string.Empty && strExtra != "BASE")
                        {
                            if (m_arrViews[i].Tag != null && !Convert.ToBoolean(m_arrViews[i].Tag))
                            {
                                if (btnRaise.Visibility != Visibility.Visible)
                                {
                                    btnRaise.Content = strExtra;
                                    btnRaise.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }

            // The caption is applied whether or not any views were supplied, so an empty or null
            // array still yields a titled, empty window.
            this.Title = strCaption;
        }

        /// <summary>
        /// Views are listed only when more than one is returned; UserViews takes a single view
        /// without the dialog.
        /// </summary>
        public wndVoucherViews(int iVoucherType)
        {
            m_iViewId = -1;
            m_iSelectedId = -1;
            InitializeComponent();

            // A failed request or a ReturnData that is not an IdNamePair array shows the error and
            // leaves the list empty, with m_arrViews possibly null.
            try
            {
                global::Focus.Common.DataStructs.Output output =
                GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.TransMethods.GetVouchersView, iVoucherType, GlobalPref.iUserId);

                m_arrViews = (global::Focus.Common.DataStructs.IdNamePair[])output.ReturnData;

                lstViews.Items.Clear();
                if (m_arrViews != null)
                {
                    // A single view is kept in m_arrViews but not listed, because UserViews takes
                    // its id without showing the dialog.
                    if (m_arrViews.Length > 1)
                    {
                        for (int i = 0; i < m_arrViews.Length; i++)
                        {
                            ListViewItem item = new ListViewItem();
                            item.Content = m_arrViews[i].Name;
                            item.Tag = m_arrViews[i].ID;
                            lstViews.Items.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// An int tag sets both the view id and the selected id. Any other tag is read as a long,
        /// as with "BASE" lists, and only SelectedId changes.
        /// </summary>
        private void lstViews_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstViews.SelectedItem == null)
            {
                return;
            }

            if ((lstViews.SelectedItem as ListBoxItem).Tag == null)
            {
                return;
            }

            if ((lstViews.SelectedItem as ListBoxItem).Tag is int)
            {
                m_iViewId = (int)((lstViews.SelectedItem as ListBoxItem).Tag);
                m_iSelectedId = m_iViewId;
            }
            else
            {
                // The cast unboxes, so it succeeds only for a Tag boxed as a long.
                m_iSelectedId = (long)(lstViews.SelectedItem as ListBoxItem).Tag;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if(lstViews.SelectedItem == null)
            {
                return;
            }

            if((lstViews.SelectedItem as ListBoxItem).Tag == null)
            {
                return;
            }
            // This mirrors the double-click handler, so a change to how a Tag is read belongs in
            // both places.
            if ((lstViews.SelectedItem as ListBoxItem).Tag is int)
            {
                m_iViewId = (int)((lstViews.SelectedItem as ListBoxItem).Tag);
                m_iSelectedId = m_iViewId;
            }
            else
            {
                m_iSelectedId = (long)(lstViews.SelectedItem as ListBoxItem).Tag;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            // -1 marks cancel for callers reading VoucherViewId.
            m_iViewId = -1;

            this.Close();
        }

        private void btnRaise_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            // -2 tells the caller the extra button was pressed rather than cancel.
            m_iViewId = -2;

            this.Close();
        }
    }

    public class UserViews
    {
        int m_iViewId;
        int m_iViewCount;

        /// <summary>
        /// With one view its id is taken directly, with several the choice comes from the dialog,
        /// and with none ViewId stays 0.
        /// </summary>
        public void ShowViewPopup(int iVoucherType)
        {
            wndVoucherViews objUserViews = new wndVoucherViews(iVoucherType);
            // Views is null when the request failed or returned nothing, and that case counts as
            // zero views.
            m_iViewCount = objUserViews.Views == null ? 0 : objUserViews.Views.Length;
            if (m_iViewCount > 1)
            {
                // The dialog's return value is not used; VoucherViewId already carries the
                // outcome, and it is -1 after Cancel or after closing without a choice.
                objUserViews.ShowDialog();

                m_iViewId = objUserViews.VoucherViewId;
            }
            else if (m_iViewCount == 1)
            {
                // No dialog is shown here, so with exactly one view ViewId is that view's ID, for
                // example 7 when the only view has ID 7.
                m_iViewId = objUserViews.Views[0].ID;
            }
        }

        public int ViewId
        {
            get
            {
                return m_iViewId;
            }
        }

        public int ViewCount
        {
            get
            {
                return m_iViewCount;
            }
        }
    }
}

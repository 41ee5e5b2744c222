/*
 * Builds a dialog in code around a list box that shows each voucher's Name; the caller fills
 * Vouchers before showing it. OK and a double-click both call Choose, which closes the dialog only
 * when an item is selected. Cancel closes it through IsCancel with CurrentVoucher left null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Lists linked vouchers to pick one (double-click or OK); the pick is CurrentVoucher.
    /// </summary>
    public class wndVoucherList : FPopupWindow
    {
        /// <summary>
        /// DisplayMemberPath "Name" shows the IdNamePair names, while the whole pair stays the
        /// selected item.
        /// </summary>
        private readonly ListBox m_lstVouchers = new ListBox { DisplayMemberPath = "Name", Height = 240, Margin = new Thickness(8) };

        public wndVoucherList()
        {
            Title = "Vouchers";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button btnOk = new Button { Content = "OK", Width = 75, Margin = new Thickness(0, 0, 8, 8), IsDefault = true };
            Button btnCancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(0, 0, 8, 8), IsCancel = true };
            btnOk.Click += (s, e) => Choose();
            m_lstVouchers.MouseDoubleClick += (s, e) => Choose();

            StackPanel pnlButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            pnlButtons.Children.Add(btnOk);
            pnlButtons.Children.Add(btnCancel);
            StackPanel pnlMain = new StackPanel();
            pnlMain.Children.Add(m_lstVouchers);
            pnlMain.Children.Add(pnlButtons);
            Content = pnlMain;
        }

        public IdNamePair[] Vouchers
        {
            // Returns the array given to the setter, or null if none was set.
            get { return m_lstVouchers.ItemsSource as IdNamePair[]; }
            set { m_lstVouchers.ItemsSource = value; }
        }

        public IdNamePair CurrentVoucher { get; private set; }

        private void Choose()
        {
            // With nothing selected, CurrentVoucher becomes null and the dialog stays open. A
            // later choice replaces an earlier one.
            CurrentVoucher = m_lstVouchers.SelectedItem as IdNamePair;
            if (CurrentVoucher != null)
                DialogResult = true;
        }
    }
}

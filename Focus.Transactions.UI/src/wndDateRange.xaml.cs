/*
 * A date range popup whose OK button, Cancel button and Escape key all just close the window.
 */
using System.Windows;
using System.Windows.Input;

using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDateRange.xaml
    /// </summary>
    public partial class wndDateRange : FPopupWindow
    {
        #region Constructor

        public wndDateRange()
        {
            InitializeComponent();
        }

        #endregion

        #region Control Events

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK does nothing beyond closing the window.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        #endregion
    }

}

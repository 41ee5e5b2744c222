/*
 * A popup window with no behaviour of its own: constructing it only builds the content declared in
 * its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndCancelCheque.xaml
    /// </summary>
    public partial class wndCancelCheque : FControls.FPopupWindow
    {
        public wndCancelCheque()
        {
            InitializeComponent();
        }
    }
}

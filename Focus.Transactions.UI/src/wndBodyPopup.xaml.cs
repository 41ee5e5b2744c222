/*
 * A grid panel whose btnAdd button is relabelled "_Close" when it loads, but only if it was built
 * with the constructor given true; the parameterless constructor keeps the label from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBodyPopup.xaml
    /// </summary>
    public partial class wndBodyPopup : Grid
    {
        /// <summary>
        /// This is read only in Grid_Loaded, so it has to be set through a constructor before the
        /// panel loads.
        /// </summary>
        bool bShownAsPopup;

        public wndBodyPopup()
        {
            bShownAsPopup = false;
            InitializeComponent();
        }

        public wndBodyPopup(bool bShownAsPopup)
        {
            this.bShownAsPopup = bShownAsPopup;
            InitializeComponent();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (bShownAsPopup)
            {
                this.btnAdd.Content = "_Close";
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}

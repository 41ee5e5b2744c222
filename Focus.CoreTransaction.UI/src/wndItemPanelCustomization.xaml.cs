/*
 * Code-behind for a WPF window whose content comes wholly from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndItemPanelCustomization.xaml
    /// </summary>
    public partial class wndItemPanelCustomization : Window
    {
        public wndItemPanelCustomization()
        {
            // Builds the window from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}

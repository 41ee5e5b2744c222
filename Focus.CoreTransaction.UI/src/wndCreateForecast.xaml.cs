/*
 * Code-behind for a WPF window whose constructor only builds the content declared in its XAML,
 * with no further state or logic.
 */
using System.Windows;
using System.Windows.Controls;

using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.BusinessObjects;
using Focus.Masters.DataStructs;
using Focus.Transactions.UI;
using Focus.Common.UI;
using Focus.Common.BusinessObjects;
using Focus.Common.DataStructs;


namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndCreateForecast.xaml
    /// </summary>
    public partial class wndCreateForecast : Window
    {
        public wndCreateForecast()
        {
            // Loads and connects the XAML markup; it must run before any named element from the
            // markup is used, since those fields stay null until then.
            InitializeComponent();
        }
    }
}

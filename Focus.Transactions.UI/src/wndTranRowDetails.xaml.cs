/*
 * Window whose two constructors each only initialize its XAML-defined components.
 */
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class wndTranRowDetails : Window
    {
        public wndTranRowDetails()
        {
            InitializeComponent();
        }
        public wndTranRowDetails(LoadedData[] arrTemp)
        {
            InitializeComponent();
        }

    }
}

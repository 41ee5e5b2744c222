using System.Windows;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndSplitForecast.xaml: the split popup wndSalesForecasting opens as a
    /// dialog from its Split button.
    /// </summary>
    public partial class wndSplitForecast : Window
    {
        public wndSplitForecast()
        {
            InitializeComponent();
        }
    }
}

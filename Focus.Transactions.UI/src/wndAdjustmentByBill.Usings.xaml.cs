using System.Windows;
using System.Windows.Controls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
    }
}

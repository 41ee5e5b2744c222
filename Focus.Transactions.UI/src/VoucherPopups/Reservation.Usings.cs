using Focus.Transactions.DataStructs;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using System.Windows.Controls;
using Focus.CoreMasters.DataStructs;
using Focus.Security.DataStructs;
using FControls;
using System.Windows;
using Focus.Masters.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
    }
}

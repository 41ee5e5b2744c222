using System.Windows.Controls;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
    }
}

using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Web;
using Newtonsoft.Json;
namespace DradeVel.UI
{
    public partial class grdMainGSTR9 : Grid
    {
        private void dgPTIII8_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            Color BackColor = Color.FromArgb(255, 252, 214, 122);
            // sor is never applied.
            Color sor = Color.FromArgb(255, 166, 166, 166);
            Color Blue = Color.FromArgb(255, 173, 216, 230); // Light Blue

            // The index is zero-based, so 6 and 10 are the seventh and eleventh rows.
            int index = e.Row.GetIndex();

            // Index 6 gets no brush here, so it has its background cleared to the default while
            // staying locked.
            if (index == 10) // Row is read-only
            {
                e.Row.Background = new SolidColorBrush(Blue);
            }
            else if (index != 6)
            {
                e.Row.Background = new SolidColorBrush(BackColor);
            }
            else
            {
                e.Row.ClearValue(Control.BackgroundProperty);
            }

            // Disable the read-only rows
            if (index == 6 || index == 10)
            {
                e.Row.IsEnabled = false;
            }
            else
            {
                e.Row.IsEnabled = true;
            }
        }
}
}

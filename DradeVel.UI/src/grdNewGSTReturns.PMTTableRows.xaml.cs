/*
 * Colours rows of two PMT data grids as they load. In tbl_PMT_4, row index 4 is styled and locked
 * as a totals row, and the other rows get the editable colour. Every row of tbl_PMT_3 is shown as
 * read-only and disabled.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Focus.GSTN.API;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Focus.TranSettings.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdNewGSTReturns.xaml
    /// </summary>
    public partial class grdNewGSTReturns : Grid
    {
        private void tbl_PMT_4_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            try
            {
                int rowIndex = e.Row.GetIndex();
                // Only the fifth row (index 4) is the totals row. Rows 0–3 and any later rows take
                // the else branch.
                if (rowIndex == 4)
                {
                    // Applied to the whole tbl_PMT_4 grid each time row 4 loads, not only to this
                    // row.
                    SetDataGridCellColor(tbl_PMT_4);
                    e.Row.IsEnabled = true;

                    e.Row.Background = new SolidColorBrush(clrTotal);
                    // The row ends disabled, so the totals stay visible but cannot be edited.
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                // The exception is shown and logged but not rethrown, so row loading continues.
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_PMT_4_LoadingRow : " + ex.Message);
            }
        }
        private void tbl_PMT_3_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // There is no index check, so every row of this grid is locked.
            e.Row.Background = new SolidColorBrush(clrReadOnly);
            e.Row.IsEnabled = false;
        }
    }
}

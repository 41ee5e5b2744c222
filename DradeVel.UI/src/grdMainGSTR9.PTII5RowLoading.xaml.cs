/*
 * Colours and locks the rows of a data grid as they load, based only on each row's position and
 * not its data. Rows 9 and 10 get a warning colour and stay editable, while rows 0 to 8 and 11 to
 * 13 are disabled.
 */
using System;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DradeVel.BL;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System.Windows.Controls.DataVisualization.Charting;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
      

        #region _densityPT_II _advanceTaxSummaryTable

        private void dgPTII5_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                var warningColor = Color.FromArgb(255, 252, 214, 122);
                var GreyColor = Color.FromArgb(255, 166, 166, 166);
                var NotRequiedColour = Color.FromArgb(255, 173, 216, 230);

                // The position comes from the row container, so both switches key on where the row
                // sits.
                var rowIndex = e.Row.GetIndex();

                switch (rowIndex)
                {
                    case 6:
                    case 11:
                    case 12:
                    case 13:
                        e.Row.Background = new SolidColorBrush(NotRequiedColour);
                        break;
                    case 9:
                    case 10:
                        e.Row.Background = new SolidColorBrush(warningColor);
                        break;
                    default:
                        // Resetting to the default makes a reused row drop any colour it had
                        // before.
                        e.Row.ClearValue(Control.BackgroundProperty);
                        break;
                }

                // Indexes above 13 match no case, so their enabled state is left unchanged.
                switch (rowIndex)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 11:
                    case 12:
                    case 13:
                        e.Row.IsEnabled = false;
                        break;
                    case 9:
                    case 10:
                        e.Row.IsEnabled = true;
                        break;
                }


            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        #endregion
    }
}

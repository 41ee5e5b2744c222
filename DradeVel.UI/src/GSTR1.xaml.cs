/*
 * Code-behind for part of a WPF grid: btnView_Click forwards to btnPre_Click with null arguments,
 * and RemoveEmptyForEndDates strips fixed "For ..." labels from a string in place.
 */
using System;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Effects;
using DradeVel.DataStructs;
using System.Windows;
using Microsoft.Win32;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid, System.Windows.Markup.IComponentConnector
    {

        #region Preview
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each Replace is a case-sensitive substring match anywhere in the text, so order matters:
        /// "For 0.1" and "For 0.25" run before "For 0", and "For Non-Taxable Supplies" runs before
        /// "For Non-Taxable". In the other order, "Total For 0.25" would become "Total .25" instead
        /// of "Total ". A null input throws.
        /// </summary>
        public void RemoveEmptyForEndDates(ref string inputstr)
        {
            inputstr = inputstr.Replace("For Nil", "");
            inputstr = inputstr.Replace("For Non-GST", "");
            inputstr = inputstr.Replace("For Exempted", "");
            inputstr = inputstr.Replace("For 0.1", "");
            inputstr = inputstr.Replace("For 0.25", "");
            inputstr = inputstr.Replace("For 0", "");
            inputstr = inputstr.Replace("For 3", "");
            inputstr = inputstr.Replace("For 5", "");
            inputstr = inputstr.Replace("For 7.5", "");
            inputstr = inputstr.Replace("For 12", "");
            inputstr = inputstr.Replace("For 18", "");
            inputstr = inputstr.Replace("For 28", "");
            inputstr = inputstr.Replace("For Non-Taxable Supplies", "");
            inputstr = inputstr.Replace("For Non-Taxable", "");
        }

        private void btnView_Click(object sender, RoutedEventArgs e) => btnPre_Click(null, null);
        #endregion
    }
}

/*
 * Colours and locks rows of the PTIII7 grid by position as each row loads. Two rows get one
 * palette colour, five get another, and the rest get the default background. A separate list of
 * indices decides which rows the user can edit.
 */
using Focus.Common.DataStructs;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.GSTN.API;
using Newtonsoft.Json;
using System.Data.OleDb;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// Rows are recycled by the DataGrid, so a row leaving every branch has its
        /// Background and IsEnabled restored to the defaults.
        /// </summary>
        private void dgPTIII7_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            Color colorA = Color.FromArgb(0xFF, 0xFC, 0xD6, 0x7A);
            Color colorB = Color.FromArgb(0xFF, 0xA6, 0xA6, 0xA6);
            Color colorC = Color.FromArgb(0xFF, 0xAD, 0xD8, 0xE6);

            // GetIndex is zero-based, so index 0 is the first row shown.
            int rowIndex = e.Row.GetIndex();

            if (rowIndex == 8 || rowIndex == 9) // rows 9 & 10
            {
                e.Row.Background = new SolidColorBrush(colorC);
            }
            else if (rowIndex == 1 || rowIndex == 2 || rowIndex == 5 || rowIndex == 6 || rowIndex == 7)
            {
                // For example, index 5 gets this colour and stays enabled, while index 3 gets the
                // default background and is disabled below.
                e.Row.Background = new SolidColorBrush(colorA);
            }
            else
            {
                e.Row.ClearValue(Control.BackgroundProperty);
            }

            // Indices 8 and 9 are both tinted and disabled, while index 0 keeps the default
            // background but is still disabled.
            if (rowIndex == 0 || rowIndex == 3 || rowIndex == 4 || rowIndex == 8 || rowIndex == 9)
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

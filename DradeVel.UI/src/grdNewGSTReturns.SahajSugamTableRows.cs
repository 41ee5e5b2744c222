/*
 * Each handler here styles one row of a SahajSugam data grid as the row loads. It picks a
 * background brush from the shared colour fields clrEdit, clrTotal and clrReadOnly according to
 * the row's index, and disables rows the user should not edit. The 3A and 3C handlers also read
 * cmbTypeofReturn.SelectedIndex, and when it is 3 they use a different row layout. Most handlers
 * catch exceptions, show a message box and append a timestamped line to Focus8GSTUI.log, but 3D
 * and 4E do not. The handlers for tables 7 and 8 also call SetDataGridCellColor on their whole
 * grid when the total row loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Colours the rows of table 3A. With return type index 3, row 1 is editable, row 2 is the
        /// disabled total and every other row is read-only. Otherwise the layout shifts down by
        /// one: row 2 is editable and row 3 is the total. For example, row 1 is editable in the
        /// first case but read-only and disabled in the second, and row 0 is read-only in both.
        /// </summary>
        private void tbl_SahajSugam_3A_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // GetIndex gives the zero-based position of this row's item in the grid, so all
                // index tests below count from 0.
                int eIndex = e.Row.GetIndex();

                if (cmbTypeofReturn.SelectedIndex == 3)//Amended Return
                {
                    if (eIndex == 1)
                    {
                        e.Row.Background = new SolidColorBrush(clrEdit);
                    }
                    else if (eIndex == 2)
                    {
                        e.Row.Background = new SolidColorBrush(clrTotal);
                        e.Row.IsEnabled = false;
                    }
                    else
                    {
                        e.Row.Background = new SolidColorBrush(clrReadOnly);
                        e.Row.IsEnabled = false;
                    }
                }
                else
                {
                    if (eIndex == 2)
                    {
                        e.Row.Background = new SolidColorBrush(clrEdit);
                    }
                    else if (eIndex == 3)
                    {
                        e.Row.Background = new SolidColorBrush(clrTotal);
                        e.Row.IsEnabled = false;
                    }
                    else
                    {
                        e.Row.Background = new SolidColorBrush(clrReadOnly);
                        e.Row.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // If styling throws, the row keeps whatever brush or enabled state was already
                // set, and the error is shown and logged under this handler's name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_3A_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Every row of table 3B ends up disabled. Only the colour varies: row 1 uses the total
        /// brush and all other rows use the read-only brush.
        /// </summary>
        private void tbl_SahajSugam_3B_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 1)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrReadOnly);
                }
                // This runs after both branches, so the total row and the read-only rows are
                // disabled alike.
                e.Row.IsEnabled = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_3B_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 3C. With return type index 3, only row 3 is the disabled total, and rows
        /// 0, 1, 2 and any row after 3 get the edit brush. In the other case, row 5 is the total,
        /// rows 0 and 1 are read-only and disabled, and rows 2 to 4 are editable.
        /// </summary>
        private void tbl_SahajSugam_3C_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cmbTypeofReturn.SelectedIndex == 3)//Amended Return
                {
                    if (cIndex == 3)
                    {
                        e.Row.Background = new SolidColorBrush(clrTotal);
                        e.Row.IsEnabled = false;
                    }
                    else
                    {
                        e.Row.Background = new SolidColorBrush(clrEdit);
                    }
                }
                else
                {
                    // The total moves from row 3 to row 5 here because the layout differs from the
                    // branch above.
                    if (cIndex == 5)
                    {
                        e.Row.Background = new SolidColorBrush(clrTotal);
                        e.Row.IsEnabled = false;
                    }
                    else if (cIndex == 0 || cIndex == 1)
                    {
                        e.Row.Background = new SolidColorBrush(clrReadOnly);
                        e.Row.IsEnabled = false;
                    }
                    else
                    {
                        e.Row.Background = new SolidColorBrush(clrEdit);
                    }

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_3C_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Every row of table 3D gets the total brush and is disabled, whatever its index. Nothing
        /// in this handler is wrapped in a try block.
        /// </summary>
        private void tbl_SahajSugam_3D_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Background = new SolidColorBrush(clrTotal);
            e.Row.IsEnabled = false;
        }

        /// <summary>
        /// Colours table 4A. Row 6 is the disabled total, and only rows 3 and 5 get the edit brush.
        /// Rows 0, 1, 2 and 4, and any row past 6, are read-only and disabled.
        /// </summary>
        private void tbl_SahajSugam_4A_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int lIndex = e.Row.GetIndex();

                if (lIndex == 6)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }

                else if (lIndex == 3 || lIndex == 5)
                    e.Row.Background = new SolidColorBrush(clrEdit);
                else
                {
                    e.Row.Background = new SolidColorBrush(clrReadOnly);
                    e.Row.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_4A_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 4B. Row 4 is the disabled total and all other rows get the edit brush.
        /// </summary>
        private void tbl_SahajSugam_4B_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_4B_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Every row of table 4C gets the total brush and is disabled, as in 3D, but here the work
        /// is inside the shared try/catch.
        /// </summary>
        private void tbl_SahajSugam_4C_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {

                e.Row.Background = new SolidColorBrush(clrTotal);
                e.Row.IsEnabled = false;

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_4C_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 4D. Row 2 is the disabled total and all other rows get the edit brush.
        /// </summary>
        private void tbl_SahajSugam_4D_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 2)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_4D_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Every row of table 4E gets the total brush and is disabled. There is no index check and
        /// no exception handling.
        /// </summary>
        private void tbl_SahajSugam_4E_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Background = new SolidColorBrush(clrTotal);
            e.Row.IsEnabled = false;
        }

        /// <summary>
        /// Colours table 5. Row 2 is the disabled total and all other rows are editable.
        /// </summary>
        private void tbl_SahajSugam_5_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 2)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                    // Setting IsEnabled to true here means a row container that was disabled
                    // earlier becomes enabled again when it holds an editable row.
                    e.Row.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_5_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 6. Row 4 is the disabled total and all other rows get the edit brush.
        /// </summary>
        private void tbl_SahajSugam_6_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_6_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 7. Row 4 is the total row; before it is disabled, SetDataGridCellColor
        /// runs over the whole tbl_SahajSugam_7 grid. Other rows get the edit brush.
        /// </summary>
        private void tbl_SahajSugam_7_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();


                if (cIndex == 4)
                {
                    e.Row.IsEnabled = true; //for Setting colour of only enabled columns
                    SetDataGridCellColor(tbl_SahajSugam_7);
                    e.Row.IsEnabled = true; //for setting colour of both enabled and readOnly columns

                    // The total brush and the disabling come only after the cell colouring, so the
                    // row still ends up disabled.
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_7_LoadingRow : " + ex.Message);

            }
        }

        /// <summary>
        /// Colours table 8. Row 4 is the disabled total and all other rows get the edit brush.
        /// </summary>
        private void tbl_SahajSugam_8_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                int cIndex = e.Row.GetIndex();

                if (cIndex == 4)
                {
                    e.Row.Background = new SolidColorBrush(clrTotal);
                    e.Row.IsEnabled = false;

                    // The order differs from table 7: this row is already disabled and has the
                    // total brush when SetDataGridCellColor runs over tbl_SahajSugam_8.
                    SetDataGridCellColor(tbl_SahajSugam_8);
                }
                else
                {
                    e.Row.Background = new SolidColorBrush(clrEdit);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] tbl_SahajSugam_8_LoadingRow : " + ex.Message);

            }
        }
    }
}

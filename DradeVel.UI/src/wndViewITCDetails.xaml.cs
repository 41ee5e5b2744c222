/*
 * Shows two read-only grids of GST3BITC rows in a popup, one for the inputs list and one for the
 * capital goods list, both passed to the constructor. The constructor stores the lists, fills both
 * grids, then hooks Escape to close the window. For each non-empty list, its grid's six columns
 * are rebuilt before one row per item is added, with amounts written as two-decimal
 * invariant-culture text. Errors while building or filling grids are shown in a message box and
 * appended to a log file instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DradeVel.DataStructs;

#region Class Library Reference
using Focus.Common;
using Focus.Common.DataStructs;

using FControls;
#endregion

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndViewITCDetails.xaml
    /// </summary>
    public partial class wndViewITCDetails : FControls.FPopupWindow
    {
        /// <summary>
        /// The empty lists from these initializers are replaced in the constructor by the caller's
        /// own list references, so later changes the caller makes to those lists are visible
        /// through these fields.
        /// </summary>
        private List<GST3BITC> lstGST3BITConInputsData = new List<GST3BITC>();
        private List<GST3BITC> lstGST3BITConCapitalGoodsData = new List<GST3BITC>();

        /// <summary>
        /// A null list makes its Count check in BindITCInputsandCapitalGoods throw; the catch there
        /// reports it. A null inputs list also stops the capital goods grid from being filled,
        /// because both sections share one try block.
        /// </summary>
        public wndViewITCDetails(List<GST3BITC> lstITCInputs, List<GST3BITC> lstITCCapGoods)
        {
            // Must run before binding, since it creates the fgITCInputs and fgITCCapitalGoods
            // grids that the binding step writes into.
            InitializeComponent();

            lstGST3BITConInputsData = lstITCInputs;
            lstGST3BITConCapitalGoodsData = lstITCCapGoods;

            BindITCInputsandCapitalGoods(lstGST3BITConInputsData, lstGST3BITConCapitalGoodsData);

            // PreviewKeyDown tunnels from the window down to the focused control, so Escape closes
            // the window even while a grid has focus.
            this.PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }

        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The Name values given here ("sParticulars", "sReference", "dTaxableValue", "dIGST",
        /// "dCGST", "dSGST") are the keys SetCellText uses when filling rows, so renaming a column
        /// means changing both places. All six columns are read-only.
        /// </summary>
        private void CreateITCDataGridViewColumns(FControls.FGrid FGV)
        {
            try
            {
                FGV.Columns.Clear();

                if (FGV.GridRows > 0)
                {
                    FGV.Columns.Clear();
                }

                GridColumnDetails newColumn = null;
                
                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "Particulars";
                newColumn.DataPropertyname = "sParticulars";
                newColumn.Name = "sParticulars";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Left;
                newColumn.DataType = ColumnDataType.String;
                newColumn.ReadOnly = true;
                // Column widths add up to 335 + 150 + 4 × 100 = 885, which sets the grid's total
                // content width.
                newColumn.Width = 335;
                FGV.AddColumnToGrid(newColumn);

                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "Reference";
                newColumn.DataPropertyname = "sReference";
                newColumn.Name = "sReference";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Left;
                newColumn.DataType = ColumnDataType.String;
                newColumn.ReadOnly = true;
                newColumn.Width = 150;
                FGV.AddColumnToGrid(newColumn);

                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "Taxable Value";
                newColumn.DataPropertyname = "dTaxableValue";
                newColumn.Name = "dTaxableValue";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Center;
                newColumn.DataType = ColumnDataType.Decimal;
                newColumn.ReadOnly = true;
                newColumn.Width = 100;
                FGV.AddColumnToGrid(newColumn);

                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "IGST";
                newColumn.DataPropertyname = "dIGST";
                newColumn.Name = "dIGST";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Center;
                newColumn.DataType = ColumnDataType.Decimal;
                newColumn.ReadOnly = true;
                newColumn.Width = 100;
                FGV.AddColumnToGrid(newColumn);

                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "CGST";
                newColumn.DataPropertyname = "dCGST";
                newColumn.Name = "dCGST";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Center;
                newColumn.DataType = ColumnDataType.Decimal;
                newColumn.Width = 100;
                newColumn.ReadOnly = true;
                FGV.AddColumnToGrid(newColumn);

                newColumn = new GridColumnDetails();
                newColumn.HeaderText = "SGST";
                newColumn.DataPropertyname = "dSGST";
                newColumn.Name = "dSGST";
                newColumn.ColumnType = FControls.GridColumnType.TextBox;
                newColumn.ColumnAlignment = ColumnAlignment.Center;
                newColumn.DataType = ColumnDataType.Decimal;
                newColumn.Width = 100;
                newColumn.ReadOnly = true;
                FGV.AddColumnToGrid(newColumn);


                // These options and DataBind come only after all six columns are added, so the
                // grid is bound with its full column set before any rows are written.
                FGV.AllowUserToAddRows = false;
                FGV.AllowUserToDeleteRows = true;
                FGV.CellSelection = true;
                FGV.RowHeaderVisible = true;

                FGV.DataBind();
            }
            catch (Exception ex)
            {
                // The message box comes first and the log line second; the log line is a
                // timestamp, a class tag, the method name and the exception message.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndViteITCDetails] CreateITCDataGridViewColumns : " + ex.Message.ToString());
            }
        }

        private void BindITCInputsandCapitalGoods(List<GST3BITC> lstITConInputs, List<GST3BITC> lstITConCapitalGoods)
        {
            try
            {
                #region Inputs
                // For an empty list no columns are created and no rows are added, so the grid
                // keeps whatever layout the XAML gives it.
                if (lstITConInputs.Count > 0)
                {
                    CreateITCDataGridViewColumns(fgITCInputs);

                    // SetCellText addresses row i, which matches the row AddRowToGrid just added
                    // only when the grid starts the loop with no rows.
                    for (int i = 0; i < lstITConInputs.Count; i++)
                    {
                        fgITCInputs.AddRowToGrid();

                        fgITCInputs.SetCellText(i, "sParticulars", lstITConInputs[i].Particulars);
                        fgITCInputs.SetCellText(i, "sReference", lstITConInputs[i].Reference);
                        // "F02" with InvariantCulture gives exactly two decimals, a '.' separator
                        // and no group separators, whatever the user's locale; for example 1234.5
                        // becomes "1234.50".
                        fgITCInputs.SetCellText(i, "dTaxableValue", lstITConInputs[i].TaxableValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCInputs.SetCellText(i, "dIGST", lstITConInputs[i].IGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCInputs.SetCellText(i, "dCGST", lstITConInputs[i].CGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCInputs.SetCellText(i, "dSGST", lstITConInputs[i].SGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                #endregion

                #region Capital Goods
                // Handled the same way as inputs but on its own grid, so an empty capital goods
                // list leaves that grid alone even when inputs has rows.
                if (lstITConCapitalGoods.Count > 0)
                {
                    CreateITCDataGridViewColumns(fgITCCapitalGoods);

                    for (int i = 0; i < lstITConCapitalGoods.Count; i++)
                    {
                        fgITCCapitalGoods.AddRowToGrid();

                        fgITCCapitalGoods.SetCellText(i, "sParticulars", lstITConCapitalGoods[i].Particulars);
                        fgITCCapitalGoods.SetCellText(i, "sReference", lstITConCapitalGoods[i].Reference);
                        fgITCCapitalGoods.SetCellText(i, "dTaxableValue", lstITConCapitalGoods[i].TaxableValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCCapitalGoods.SetCellText(i, "dIGST", lstITConCapitalGoods[i].IGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCCapitalGoods.SetCellText(i, "dCGST", lstITConCapitalGoods[i].CGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        fgITCCapitalGoods.SetCellText(i, "dSGST", lstITConCapitalGoods[i].SGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndViteITCDetails] BindITCInputsandCapitalGoods : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Closes the window the same way the Escape handler does; any exception thrown while
        /// closing is reported and logged instead of escaping the click handler.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndViteITCDetails] btnClose_Click : " + ex.Message.ToString());
            }
        }
    }
}

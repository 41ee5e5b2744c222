/*
 * Shows a read-only, single-row grid of the totals from an e-invoice value block and lets the user
 * proceed or cancel. The constructor stores the mode flag first, then builds the columns, then
 * fills row 0. That order matters because column building reads the flag and filling addresses
 * cells by column name. When bCNDN is true, the window width is set to 765 and the footer discount
 * and round-off columns are hidden, but their values are still written. The caller reads bProceed
 * after the window closes.
 */
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelsaRixschemaModels = TelsaRix.Schema.Models;

namespace DradeVel.UI
{
    public partial class wndEinvoicePreview : FPopupWindow
    {
        /// <summary>
        /// True only when the Proceed button closed the window; closing by Cancel or the window
        /// frame leaves it false.
        /// </summary>
        public bool bProceed = false;
        /// <summary>
        /// Copy of the constructor flag; CreateColumnsForEInvoiceFGrid reads it, so it must be
        /// assigned before that call.
        /// </summary>
        public bool _bCNDN = false;
        public wndEinvoicePreview(bool bCNDN, TelsaRixschemaModels.EInvoice.ValDtls _ValDtls)
        {
            InitializeComponent();

            _bCNDN = bCNDN;
            // The width is fixed at 765 only in this mode; otherwise the width set in the XAML
            // stands.
            if (_bCNDN) { eInvDetails.Width = 765; }
            CreateColumnsForEInvoiceFGrid();
            // _ValDtls is used without a null check; a null argument raises an exception inside
            // BindEInvoiceFGrid, which is logged and shown as an error message there.
            BindEInvoiceFGrid(_ValDtls);
        }

        private void CreateColumnsForEInvoiceFGrid()
        {
            try
            {
                // Clearing first keeps the grid at exactly ten columns if this method runs more
                // than once.
                fgEinvoice.Columns.Clear();
                GridColumnDetails objGridcols = null;

                // Each column's Name matches its DataPropertyname, and BindEInvoiceFGrid addresses
                // cells by that Name, so renaming a column here needs the same change there.
                objGridcols = new GridColumnDetails { HeaderText = "Taxable Value", DataPropertyname = "AssVal", Name = "AssVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 100 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                objGridcols = new GridColumnDetails { HeaderText = "CGST", DataPropertyname = "CgstVal", Name = "CgstVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                objGridcols = new GridColumnDetails { HeaderText = "SGST", DataPropertyname = "SgstVal", Name = "SgstVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                objGridcols = new GridColumnDetails { HeaderText = "IGST", DataPropertyname = "IgstVal", Name = "IgstVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                objGridcols = new GridColumnDetails { HeaderText = "Cess/NonAdvl", DataPropertyname = "CesVal", Name = "CesVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 100 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                objGridcols = new GridColumnDetails { HeaderText = "S.Cess/NonAdvl", DataPropertyname = "StCesVal", Name = "StCesVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 100 };
                fgEinvoice.AddColumnToGrid(objGridcols);
                // Both branches add the same three names in the same order, so binding works in
                // either mode. Only the headers and the Hidden flag differ: when the flag is true,
                // Discount and RndOffAmt are hidden and OthChrg is labelled without the Footer
                // prefix.
                if (_bCNDN)
                {
                    objGridcols = new GridColumnDetails { HeaderText = "Footer Disc.", DataPropertyname = "Discount", Name = "Discount", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 80 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                    objGridcols = new GridColumnDetails { HeaderText = "OthChrg", DataPropertyname = "OthChrg", Name = "OthChrg", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 100 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                    objGridcols = new GridColumnDetails { HeaderText = "Footer R.Off", DataPropertyname = "RndOffAmt", Name = "RndOffAmt", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 80 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                }
                else
                {
                    objGridcols = new GridColumnDetails { HeaderText = "Footer Disc.", DataPropertyname = "Discount", Name = "Discount", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 80 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                    objGridcols = new GridColumnDetails { HeaderText = "Footer OthChrg", DataPropertyname = "OthChrg", Name = "OthChrg", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 100 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                    objGridcols = new GridColumnDetails { HeaderText = "Footer R.Off", DataPropertyname = "RndOffAmt", Name = "RndOffAmt", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 80 };
                    fgEinvoice.AddColumnToGrid(objGridcols);
                }
                // Added last in both modes, so the invoice total is always the rightmost column.
                objGridcols = new GridColumnDetails { HeaderText = "Invoice Value", DataPropertyname = "TotInvVal", Name = "TotInvVal", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = 110 };
                fgEinvoice.AddColumnToGrid(objGridcols);

                fgEinvoice.AllowUserToAddRows = false;
                fgEinvoice.AllowUserToDeleteRows = false;
                fgEinvoice.CellSelection = false;
                fgEinvoice.RowHeaderVisible = true;
                fgEinvoice.ShowSerialNumber = false;
                fgEinvoice.ShowCheckBox = false;
                fgEinvoice.DonotAllowToInsertRow = true;
                fgEinvoice.AlternateRowsBackColor = Brushes.Beige;
                // A single fixed row, with adding, deleting and inserting rows switched off,
                // provides the row index 0 that BindEInvoiceFGrid writes to.
                fgEinvoice.GridRows = 1;
                // DataBind runs after the row count and all other settings are in place, so the
                // row exists before any cell values are set.
                fgEinvoice.DataBind();
                fgEinvoice.Focus();
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndEinvoiceAlert] CreateColumnsForEInvoiceFGrid : " + Ex.Message);
                FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies each total into row 0 by column name and writes every value, including those
        /// whose columns are hidden.
        /// </summary>
        private void BindEInvoiceFGrid(TelsaRixschemaModels.EInvoice.ValDtls ValDtls)
        {
            try
            {
                fgEinvoice.SetCellText(0, "AssVal", ValDtls.AssVal);
                fgEinvoice.SetCellText(0, "CgstVal", ValDtls.CgstVal);
                fgEinvoice.SetCellText(0, "SgstVal", ValDtls.SgstVal);
                fgEinvoice.SetCellText(0, "IgstVal", ValDtls.IgstVal);
                fgEinvoice.SetCellText(0, "CesVal", ValDtls.CesVal);
                fgEinvoice.SetCellText(0, "StCesVal", ValDtls.StCesVal);
                fgEinvoice.SetCellText(0, "Discount", ValDtls.Discount);
                fgEinvoice.SetCellText(0, "OthChrg", ValDtls.OthChrg);
                fgEinvoice.SetCellText(0, "RndOffAmt", ValDtls.RndOffAmt);
                fgEinvoice.SetCellText(0, "TotInvVal", ValDtls.TotInvVal);
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + Ex.Message);
                FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The flag is set before Close so it already holds true when the caller resumes.
        /// </summary>
        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            bProceed = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel assigns false explicitly, even though false is also the initial value.
            bProceed = false;
            Close();
        }
    }
}

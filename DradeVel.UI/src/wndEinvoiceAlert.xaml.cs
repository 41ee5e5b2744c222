/*
 * Shows a popup that pairs a message with a one-row, read-only grid of e-invoice value totals
 * taken from a ValDtls object. The constructor sets the message, builds the grid's ten columns and
 * then writes each ValDtls amount into row 0, so column setup must run before binding. Each cell
 * is addressed by the column Name given during setup. Both grid steps catch their own exceptions,
 * logging to Focus8GSTUI.log and showing an error box, so a failure leaves the window open with
 * whatever was built.
 */
using FControls;
using Focus.Common.DataStructs;
using TelsaRix.Schema.Models.EInvoice;
using System;
using System.Windows;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEinvoiceAlert.xaml
    /// </summary>
    public partial class wndEinvoiceAlert : FControls.FPopupWindow
    {
        /// <summary>
        /// Message goes straight to lblMessage; ValDtls supplies the amounts shown in the grid's
        /// single row.
        /// </summary>
        public wndEinvoiceAlert(string Message, ValDtls ValDtls)
        {
            InitializeComponent();
            lblMessage.Text = Message;            
            // Order matters: BindEInvoiceFGrid writes to row 0 by column name, and those columns
            // and that row exist only after this setup has run.
            CreateColumnsForEInvoiceFGrid();
            BindEInvoiceFGrid(ValDtls);
        }
        private void CreateColumnsForEInvoiceFGrid()
        {
            try
            {
                // Clearing first means the ten columns below are the grid's full set, in display
                // order from taxable value to invoice value.
                fgEinvoice.Columns.Clear();

                GridColumnDetails col = null;
               
                // Each column's Name is the key later passed to SetCellText, and DataPropertyname
                // matches the ValDtls property of the same name; all are read-only, right-aligned
                // numeric text columns.
                col = new GridColumnDetails() { HeaderText = "Taxable Value", DataPropertyname = "AssVal", Name = "AssVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 100 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "CGST", DataPropertyname = "CgstVal", Name = "CgstVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "SGST", DataPropertyname = "SgstVal", Name = "SgstVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "IGST", DataPropertyname = "IgstVal", Name = "IgstVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "Cess", DataPropertyname = "CesVal", Name = "CesVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "State Cess", DataPropertyname = "StCesVal", Name = "StCesVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 80 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "Discount", DataPropertyname = "Discount", Name = "Discount", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "OthChrg", DataPropertyname = "OthChrg", Name = "OthChrg", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width =60 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "Round Off", DataPropertyname = "RndOffAmt", Name = "RndOffAmt", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 80 };
                fgEinvoice.AddColumnToGrid(col);
                col = new GridColumnDetails() { HeaderText = "Invoice Value", DataPropertyname = "TotInvVal", Name = "TotInvVal", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Number, ReadOnly = true, Width = 100 };
                fgEinvoice.AddColumnToGrid(col);

                // These settings lock the grid to display only: users cannot add, delete or insert
                // rows, and cells are not selectable one by one.
                fgEinvoice.AllowUserToAddRows = false;
                fgEinvoice.AllowUserToDeleteRows = false;
                fgEinvoice.CellSelection = false;
                fgEinvoice.RowHeaderVisible = true;
                fgEinvoice.ShowSerialNumber = false;
                fgEinvoice.ShowCheckBox = false;
                fgEinvoice.DonotAllowToInsertRow = true;
                fgEinvoice.AlternateRowsBackColor = Brushes.Beige;
                // A single fixed row holds the one ValDtls record; DataBind then creates it so row
                // 0 is there for BindEInvoiceFGrid.
                fgEinvoice.GridRows = 1;

                fgEinvoice.DataBind();
                fgEinvoice.Focus();
            }
            catch (Exception ex)
            {
                // The error is logged with a timestamp and shown to the user; the constructor then
                // still goes on to binding.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEinvoiceAlert] CreateColumnsForEInvoiceFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the ten ValDtls amounts into row 0, one SetCellText per column Name set up in
        /// CreateColumnsForEInvoiceFGrid; a null ValDtls throws on the first line and lands in the
        /// catch below.
        /// </summary>
        private void BindEInvoiceFGrid(ValDtls ValDtls)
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
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, AppGlobal.ProdName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Closes the popup; nothing is returned to the caller.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

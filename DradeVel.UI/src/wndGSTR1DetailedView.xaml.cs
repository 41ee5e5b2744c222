/*
 * Shows two DataTables of invoice tax figures side by side in two read-only grids, fgAlmeno and
 * fgGST, with text boxes above them for invoice number, date, GSTIN and customer. The constructor
 * builds the same nine columns on both grids and then binds each table only when it has rows.
 * Binding must come after column setup, because cells are set by column name and row index. The
 * grid passed in decides which header boxes are filled and how place of supply is read: as split
 * text for fgAlmeno, or as an id looked up through objBLGen for fgGST. Escape or the cancel button
 * closes the window, and any exception is shown in a message box and appended to Almeno8GSTUI.log.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Input;

using DradeVel.UI;
using FControls;
using DradeVel.BL;
using Focus.Common.DataStructs;

using System.Data.Common;
using System.Runtime.ConstrainedExecution;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Animation;

using System.Windows.Controls.DataVisualization;



namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1DetailedView.xaml
    /// </summary>
    public partial class wndGSTR1DetailedView : FPopupWindow
    {
        /// <summary>
        /// Filled from the VName column of the first row of the fgAlmeno table during binding.
        /// </summary>
        string sVoucherType = string.Empty;
        /// <summary>
        /// Used only during binding, to turn the numeric pos value of fgGST rows into a
        /// place-of-supply name.
        /// </summary>
        BL_General objBLGen = new BL_General();
        #region "Constructor"
        /// <summary>
        /// The two tables are bound independently, so either grid may stay empty while the other is
        /// filled. Exceptions are caught here, so the window is still created even when setup or
        /// binding fails part way.
        /// </summary>
        public wndGSTR1DetailedView(DataTable dtG1Rpt,DataTable dtG1GSTN)
        {
            try
            {
                InitializeComponent();

                // Preview handling sees Escape before any focused child control does, so the
                // window closes even while a grid cell has almeno.
                this.PreviewKeyDown += new KeyEventHandler(HandleKeys);

                // Column creation also resets GridRows to 0. Binding relies on this, because the
                // new row index it writes to must equal the loop index.
                CreateColumnsForFgridDetailedView(fgAlmeno);
                CreateColumnsForFgridDetailedView(fgGST);

                // This row-count check is the precondition for binding, which reads header values
                // from Rows[0] without checking for rows. An empty table would otherwise throw
                // there.
                if (dtG1Rpt.Rows.Count > 0)
                {
                    BindingGSTR1RptDataGrid(fgAlmeno, dtG1Rpt);
                }
                if (dtG1GSTN.Rows.Count > 0) {
                    BindingGSTR1RptDataGrid(fgGST, dtG1GSTN);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1DetailedView] wndGSTR1DetailedView : " + ex.Message.ToString());
            }
        }
        #endregion

        #region "Event"
        #region HandleKeys
        /// <summary>
        /// Attached as a preview handler in the constructor. Keys other than Escape pass through
        /// untouched.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();

            }
        }
        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region "Function"
        /// <summary>
        /// Adds nine read-only, 150-wide columns. The six amount columns are decimal and
        /// right-aligned, and the three text columns are string and left-aligned. The Name of each
        /// column is the key that binding later passes to SetCellText, so renaming a column here
        /// breaks filling that cell.
        /// </summary>
        private void CreateColumnsForFgridDetailedView(FGrid fgTotalData)
        {
            try
            {
                fgTotalData.Columns.Clear();
                if (fgTotalData.GridRows > 0)
                {
                    fgTotalData.Columns.Clear();
                }
                GridColumnDetails ColumnDetail;
                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Inv Value";
                ColumnDetail.DataPropertyname = "InvValue";
                ColumnDetail.Name = "InvValue";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Taxable Value";
                ColumnDetail.DataPropertyname = "TaxableValue";
                ColumnDetail.Name = "TaxableValue";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "CGST";
                ColumnDetail.DataPropertyname = "CGST";
                ColumnDetail.Name = "CGST";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "SGST";
                ColumnDetail.DataPropertyname = "SGST";
                ColumnDetail.Name = "SGST";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "IGST";
                ColumnDetail.DataPropertyname = "IGST";
                ColumnDetail.Name = "IGST";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Cess";
                ColumnDetail.DataPropertyname = "Cess";
                ColumnDetail.Name = "Cess";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Right;
                ColumnDetail.DataType = ColumnDataType.ColumnDecimalType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);


                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Place of Supply";
                ColumnDetail.DataPropertyname = "PlaceofSupply";
                ColumnDetail.Name = "PlaceofSupply";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Left;
                ColumnDetail.DataType = ColumnDataType.ColumnStringType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Business Type";
                ColumnDetail.DataPropertyname = "BusinessType";
                ColumnDetail.Name = "BusinessType";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Left;
                ColumnDetail.DataType = ColumnDataType.ColumnStringType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                ColumnDetail = new GridColumnDetails();
                ColumnDetail.HeaderText = "Reverse Charge";
                ColumnDetail.DataPropertyname = "ReverseCharge";
                ColumnDetail.Name = "ReverseCharge";
                ColumnDetail.ColumnType = GridColumnType.Amount;
                ColumnDetail.ColumnAlignment = ColumnAlignment.Left;
                ColumnDetail.DataType = ColumnDataType.ColumnStringType;
                ColumnDetail.Width = 150;
                ColumnDetail.ReadOnly = true;
                fgTotalData.AddColumnToGrid(ColumnDetail);

                // Rows can only come from binding, not from user entry. The grid shows a row
                // header with serial numbers and a checkbox per row.
                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                fgTotalData.ShowCheckBox = true;
                // Setting the row count to 0 before DataBind leaves the grid empty, ready for
                // binding to append rows from index 0 upward.
                fgTotalData.GridRows = 0;
                fgTotalData.DataBind();

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line is built as the current time, a bracketed class tag, a method tag
                // and the exception message.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1DetailedView] CreateColumnsForFgridTotalData : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Header text boxes are filled from the first row only, and every row then becomes one
        /// grid row. The checks compare object identity with the two grid fields, so passing any
        /// other grid fills rows but no header boxes. Any conversion error stops the loop at that
        /// row, and the rows bound so far stay in the grid.
        /// </summary>
        private void BindingGSTR1RptDataGrid(FGrid FGridView, DataTable DtData)
        {

            try
            {
                if (FGridView == fgAlmeno) { 
                    txtFVNo.Text = Convert.ToString(DtData.Rows[0]["InvNo"]);
                    sVoucherType = Convert.ToString(DtData.Rows[0]["VName"]);
                }
                if (FGridView == fgGST)
                    txtGSTNVNo.Text = Convert.ToString(DtData.Rows[0]["InvNo"]);
                if (FGridView == fgAlmeno)
                    txtFVDate.Text = Convert.ToString(DtData.Rows[0]["InvDate"]);
                if (FGridView == fgGST)
                    txtGSTNVDate.Text = Convert.ToString(DtData.Rows[0]["InvDate"]);
                if (FGridView == fgAlmeno)
                    txtFGSTIN.Text = Convert.ToString(DtData.Rows[0]["GSTIN"]);
                if (FGridView == fgGST)
                    txtGSTNGstin.Text = Convert.ToString(DtData.Rows[0]["GSTIN"]);
                if (FGridView == fgAlmeno)
                {
                    txtFCustName.Text = Convert.ToString(DtData.Rows[0]["CustomerVendor"]);
                    // The customer name from the fgAlmeno table fills both customer boxes. The
                    // fgGST table's own customer column is never read.
                    txtGSTNCustomer.Text = Convert.ToString(DtData.Rows[0]["CustomerVendor"]);
                }
                for (int i = 0; i < DtData.Rows.Count; i++)
                {
                    // The row is appended before its cells are set. Because the grid starts with
                    // zero rows, the appended row sits at index i.
                    FGridView.AddRowToGrid();

                    // Every amount is shown unsigned with two decimals and a dot separator,
                    // whatever the machine culture. For example, -1250.5 becomes "1250.50". When
                    // the column is absent the cell gets "0.00". A DBNull value makes
                    // Convert.ToDecimal throw, and the catch below ends binding.
                    if(DtData.Columns.Contains("InvValue"))
                        FGridView.SetCellText(i,"InvValue",Math.Abs(Convert.ToDecimal(DtData.Rows[i]["InvValue"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "InvValue", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    if (DtData.Columns.Contains("TaxableValue"))
                        FGridView.SetCellText(i, "TaxableValue", Math.Abs(Convert.ToDecimal(DtData.Rows[i]["TaxableValue"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "TaxableValue", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    if (DtData.Columns.Contains("CGST"))
                        FGridView.SetCellText(i, "CGST", Math.Abs(Convert.ToDecimal(DtData.Rows[i]["CGST"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "CGST", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    if (DtData.Columns.Contains("SGST"))
                        FGridView.SetCellText(i, "SGST", Math.Abs(Convert.ToDecimal(DtData.Rows[i]["SGST"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "SGST", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    if (DtData.Columns.Contains("IGST"))
                        FGridView.SetCellText(i, "IGST", Math.Abs(Convert.ToDecimal(DtData.Rows[i]["IGST"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "IGST", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    if (DtData.Columns.Contains("Cess"))
                        FGridView.SetCellText(i, "Cess", Math.Abs(Convert.ToDecimal(DtData.Rows[i]["Cess"])).ToString("F02", CultureInfo.InvariantCulture));
                    else
                        FGridView.SetCellText(i, "Cess", Math.Abs(0).ToString("F02", CultureInfo.InvariantCulture));

                    // Unlike the amount columns, an absent text column gets no SetCellText call.
                    // The cell is left as AddRowToGrid created it.
                    if (DtData.Columns.Contains("BusinessType"))
                        FGridView.SetCellText(i, "BusinessType", Convert.ToString(DtData.Columns.Contains("BusinessType")?DtData.Rows[i]["BusinessType"]:""));

                    // The PlaceofSupply column must exist for either grid. For fgGST, though, the
                    // value is taken from a separate pos column, which must also be present.
                    if (DtData.Columns.Contains("PlaceofSupply"))
                    {
                        string sPos = string.Empty;
                        if(FGridView == fgAlmeno)
                        {
                            sPos = Convert.ToString(DtData.Columns.Contains("PlaceofSupply") ? DtData.Rows[i]["PlaceofSupply"] : "");
                            // Only the piece after the first dash is kept. For example, "10-North"
                            // becomes "North", and "a-b-c" becomes "b". Text with no dash is shown
                            // as it is.
                            if (sPos.Contains("-"))
                                sPos = sPos.Split('-')[1].Trim();
                        }
                        else if (FGridView == fgGST)
                        {
                            sPos = Convert.ToString(DtData.Rows[i]["pos"]);
                            // A blank pos leaves the cell empty. Non-numeric text makes
                            // Convert.ToInt32 throw, which ends binding through the catch.
                            if(!string.IsNullOrWhiteSpace(sPos))
                                sPos = objBLGen.GetPlaceofsupplyNameById(Convert.ToInt32(sPos));
                        }
                        
                        FGridView.SetCellText(i, "PlaceofSupply",sPos);
                    }
                        

                    if (DtData.Columns.Contains("ReverseCharge"))
                        FGridView.SetCellText(i, "ReverseCharge", Convert.ToString(DtData.Columns.Contains("ReverseCharge") ? DtData.Rows[i]["ReverseCharge"]:""));
                        
                }
            }
            catch (Exception ex)
            {
                // The same message-and-log handling as the other methods. A failure here does not
                // undo the header boxes or rows already set.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1DetailedView] BindingGSTR1RptDataGrid : " + ex.Message.ToString());
            }
        }
        #endregion

    }
}

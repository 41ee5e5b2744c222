/*
 * Shows a two-level e-invoice dashboard in a popup: a summary grid with one row per voucher type,
 * and a detail grid for the type the user picks. The constructor calls BindGrid, which builds the
 * summary columns, asks BLEInvoice for per-row counts from a fixed start date to the end of today,
 * sums them by voucher type, and fills the summary grid through BindImportGrid. Entering the
 * "Detailed Report" cell of a row reads that row's hidden voucher type, fetches detail rows for
 * it, rebuilds the detail grid and swaps which scroll viewer is visible. btnBack_Click swaps the
 * views back, and Escape or OK closes the window.
 */
using System.Windows;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System.Data;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndeInvoiceDashboardReport.xaml
    /// </summary>
    public partial class wndeInvoiceDashboardReport : FPopupWindow
    {
        /// <summary>
        /// Business-layer object shared by BindGrid and the cell-enter handler for both report
        /// queries.
        /// </summary>
        private BLEInvoice _BLEInvoice = new BLEInvoice();
        /// <summary>
        /// Read once when the window is created; Convert.ToInt32 turns a missing "CompId" property
        /// (null) into 0, and that value is passed to every query.
        /// </summary>
        int iCompanyId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        /// <summary>
        /// Holds the aggregated summary list, one entry per voucher type, once BindGrid has built
        /// it.
        /// </summary>
        List<EInvoiceDashboardReport> _EInvoiceDataLstG = new List<EInvoiceDashboardReport>();
        /// <summary>
        /// InitializeComponent must run before BindGrid, because BindGrid configures and fills
        /// fgEINVReport, which the XAML creates.
        /// </summary>
        public wndeInvoiceDashboardReport()
        {
            InitializeComponent();

            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
            BindGrid();

        }

        /// <summary>
        /// Rebuilds the summary grid's columns from scratch. It also subscribes the cell-enter
        /// handler, so each extra call adds one more subscription and the handler then runs once
        /// per subscription on every cell entry.
        /// </summary>
        private void CreateColumnsForReportFGrid()
        {
            try
            {
                fgEINVReport.Columns.Clear();
                GridColumnDetails oVouDet = null;
                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Voucher Name",
                    DataPropertyname = "sVoucherName",
                    Name = "sVoucherName",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Generated e-Invoices/EWB",
                    DataPropertyname = "GENeInvoice",
                    Name = "GENeInvoice",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Cancelled e-Invoices",
                    DataPropertyname = "CANeInvoice",
                    Name = "CANeInvoice",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVReport.AddColumnToGrid(oVouDet);

                // Hidden column that carries each row's voucher type, so the cell-enter handler
                // can read it back from the row.
                oVouDet = new GridColumnDetails
                {
                    HeaderText = "iVoucherType",
                    DataPropertyname = "iVoucherType",
                    Name = "iVoucherType",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 150
                };
                fgEINVReport.AddColumnToGrid(oVouDet);

                // Text column that works as the drill-down trigger; BindImportGrid puts "Detailed
                // Report" in it, and entering any of its cells opens the detail view.
                oVouDet = new GridColumnDetails
                {
                    HeaderText = "",
                    DataPropertyname = "sVBtn",
                    Name = "sVBtn",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVReport.AddColumnToGrid(oVouDet);

                fgEINVReport.AllowUserToAddRows = true;
                fgEINVReport.AllowUserToDeleteRows = false;
                fgEINVReport.CellSelection = true;
                fgEINVReport.RowHeaderVisible = true;
                fgEINVReport.ShowSerialNumber = true;
                fgEINVReport.ShowCheckBox = true;
                fgEINVReport.DonotAllowToInsertRow = true;
                fgEINVReport.AlternateRowsBackColor = Brushes.Beige;
                // The grid starts with 18 rows; BindImportGrid adds rows only from index 18
                // onward, which is why it tests index > 17.
                fgEINVReport.GridRows = 18;
                fgEINVReport.DataBind();
                fgEINVReport.Focus();
                // Must be attached after the columns exist, because the handler identifies the
                // clicked cell by column name.
                fgEINVReport.CellEnter += new FGrid.CellEnterEventHandler(fgEINVReport_CellEnter);

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the detail grid's columns with the same settings as the summary grid. It is
        /// called on every drill-down, so the layout is reset before each new voucher type's rows
        /// are written.
        /// </summary>
        private void CreateColumnsForDetReportFGrid()
        {
            try
            {
                fgEINVDetReport.Columns.Clear();
                GridColumnDetails oVouDet = null;
                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Voucher Name",
                    DataPropertyname = "sVoucherName",
                    Name = "sVoucherName",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 200
                };
                fgEINVDetReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Voucher No",
                    DataPropertyname = "sVoucherNo",
                    Name = "sVoucherNo",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVDetReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Ack No",
                    DataPropertyname = "sEInvAckNo",
                    Name = "sEInvAckNo",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVDetReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Ack Date",
                    DataPropertyname = "sEInvAckDt",
                    Name = "sEInvAckDt",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVDetReport.AddColumnToGrid(oVouDet);

                oVouDet = new GridColumnDetails
                {
                    HeaderText = "Status",
                    DataPropertyname = "sStatus",
                    Name = "sStatus",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgEINVDetReport.AddColumnToGrid(oVouDet);

                fgEINVDetReport.AllowUserToAddRows = true;
                fgEINVDetReport.AllowUserToDeleteRows = false;
                fgEINVDetReport.CellSelection = true;
                fgEINVDetReport.RowHeaderVisible = true;
                fgEINVDetReport.ShowSerialNumber = true;
                fgEINVDetReport.ShowCheckBox = true;
                fgEINVDetReport.DonotAllowToInsertRow = true;
                fgEINVDetReport.AlternateRowsBackColor = Brushes.Beige;
                fgEINVDetReport.GridRows = 18;
                fgEINVDetReport.DataBind();
                fgEINVDetReport.Focus();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads and shows the summary, with the wait cursor shown for the whole load. If the query
        /// sets an error message, the message is shown and the window closes without filling the
        /// grid.
        /// </summary>
        private void BindGrid()
        {

            using (new OverrideCursor(Cursors.Wait))
            {
                CreateColumnsForReportFGrid();

                string sMsg = string.Empty;
                BL_DateTime _BL_DateTime = new BL_DateTime();
                long iStartDate = 0;
                long iEndDate = 0;
                // The range runs from a fixed start date to today. The time is set by the
                // ParseExact steps below.
                DateTime StartCurrentDate = new DateTime(2020, 10, 1);
                DateTime EndCurrentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 
                                                                        DateTime.Today.Day);
                // Formatting and parsing with the same pattern and the current culture gives the
                // start date at 00:00:00 and today at 23:59:59, so the whole of today falls inside
                // the range. Both are then converted to the long values the query takes.
                DateTime StartDtTime = DateTime.ParseExact(StartCurrentDate.ToString("dd/MM/yyyy") + " 00:00:00", "dd/MM/yyyy HH:mm:ss", null);
                DateTime EndDtTime = DateTime.ParseExact(EndCurrentDate.ToString("dd/MM/yyyy") + " 23:59:59", "dd/MM/yyyy HH:mm:ss", null);
                iStartDate = _BL_DateTime.DateTimeToInt(StartDtTime);
                iEndDate = _BL_DateTime.DateTimeToInt(EndDtTime);

                List<EInvoiceDashboardReport> BindGridLst = new List<EInvoiceDashboardReport>();

                var Querylst = _BLEInvoice.GetEInvoiceDataReport(iCompanyId, iStartDate, iEndDate,false, ref sMsg);

                foreach (EInvoiceDashboardReport item in Querylst)
                {
                    // Only the first row of each voucher type is kept, and it gets the totals of
                    // all rows with that type. For example, rows (type 5, gen 2, can 1), (type 5,
                    // gen 3, can 0), (type 7, gen 4, can 0) become (type 5, gen 5, can 1) and
                    // (type 7, gen 4, can 0), in order of first appearance.
                    if (BindGridLst.Where(x => x.iVoucherType == item.iVoucherType).Count() == 0)
                    {
                        var gen = 0;
                        var can = 0;
                        var _EInvData = Querylst.Where(x => x.iVoucherType == item.iVoucherType).ToList();

                        foreach (EInvoiceDashboardReport _EInvDatainner in _EInvData)
                        {
                            gen += _EInvDatainner.GENeInvoice;
                            can += _EInvDatainner.CANeInvoice;
                        }

                        // Overwrites the counts on the object from the query result, so after this
                        // point that item holds totals, not its own row counts.
                        item.GENeInvoice = gen;
                        item.CANeInvoice = can;

                        BindGridLst.Add(item);
                    }
                }

                // The error check comes after the aggregation, so a message set by the query still
                // closes the window even if rows came back.
                if (!string.IsNullOrWhiteSpace(sMsg))
                {
                    FMessageBox.Show(sMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }

                _EInvoiceDataLstG = BindGridLst;

                BindImportGrid(0, BindGridLst, null);
            }
        }

        /// <summary>
        /// Writes a list into one of the two grids. BindType 0 fills the summary grid from
        /// _EInvoiceDataLst, and any other value fills the detail grid from
        /// _EInvoiceDetailedDataLst. Each branch reads only its own list, so the other argument may
        /// be null. Any exception is logged and shown, not rethrown.
        /// </summary>
        private void BindImportGrid(int BindType, List<EInvoiceDashboardReport> _EInvoiceDataLst, List<EInvoiceDataReport> _EInvoiceDetailedDataLst)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    if (BindType == 0)
                    {
                        if (_EInvoiceDataLst.Count > 0)
                        {
                            for (int index = 0; index < _EInvoiceDataLst.Count; index++)
                            {
                                // Rows 0 to 17 already exist from GridRows = 18, so a new row is
                                // added only for index 18 and beyond.
                                if (index > 17)
                                    fgEINVReport.AddRowToGrid();

                                fgEINVReport.SetCellText(index, "sVoucherName", Convert.ToString(_EInvoiceDataLst[index].sVoucherName));
                                fgEINVReport.SetCellText(index, "GENeInvoice", Convert.ToString(_EInvoiceDataLst[index].GENeInvoice));
                                fgEINVReport.SetCellText(index, "CANeInvoice", Convert.ToString(_EInvoiceDataLst[index].CANeInvoice));
                                fgEINVReport.SetCellText(index, "iVoucherType", Convert.ToString(_EInvoiceDataLst[index].iVoucherType));

                                // Every summary row gets the same label in the trigger column that
                                // the cell-enter handler watches.
                                fgEINVReport.SetCellText(index, "sVBtn", Convert.ToString("Detailed Report"));
                            }
                        }
                    }
                    else
                    {
                        // This branch has no Count check; an empty list writes nothing, and a null
                        // list throws, which the catch below logs and shows.
                        for (int detindex = 0; detindex < _EInvoiceDetailedDataLst.Count; detindex++)
                        {
                            if (detindex > 17)
                                fgEINVDetReport.AddRowToGrid();

                            fgEINVDetReport.SetCellText(detindex, "sVoucherName", Convert.ToString(_EInvoiceDetailedDataLst[detindex].sVoucherName));
                            fgEINVDetReport.SetCellText(detindex, "sVoucherNo", Convert.ToString(_EInvoiceDetailedDataLst[detindex].sVoucherNo));
                            fgEINVDetReport.SetCellText(detindex, "sEInvAckNo", Convert.ToString(_EInvoiceDetailedDataLst[detindex].sEInvAckNo));
                            fgEINVDetReport.SetCellText(detindex, "sEInvAckDt", Convert.ToString(_EInvoiceDetailedDataLst[detindex].sEInvAckDt));
                            // First pass: status 1 reads "EINV Generated" and every other status
                            // reads "EINV Cancelled". The checks below may overwrite this text.
                            fgEINVDetReport.SetCellText(detindex, "sStatus", Convert.ToString(_EInvoiceDetailedDataLst[detindex].iStatus == 1 ? "EINV Generated" : "EINV Cancelled"));

                            // Status 9 or -1 replaces the text with "EWB Generated".
                            if (_EInvoiceDetailedDataLst[detindex].iStatus == 9 || _EInvoiceDetailedDataLst[detindex].iStatus == -1)
                            {
                                fgEINVDetReport.SetCellText(detindex, "sStatus", Convert.ToString("EWB Generated"));
                            }

                            // Later checks win, because each one writes the same cell again. A row
                            // with iRegenstatus 1 shows "EWB Re-Generated" whatever its iStatus.
                            if (_EInvoiceDetailedDataLst[detindex].iRegenstatus == 1)
                            {
                                fgEINVDetReport.SetCellText(detindex, "sStatus", Convert.ToString("EWB Re-Generated"));
                            }

                            // iRegenstatus 2 is checked last, so "EWB GEN and Can/Del" takes
                            // precedence over every earlier status text.
                            if (_EInvoiceDetailedDataLst[detindex].iRegenstatus == 2)
                            {
                                fgEINVDetReport.SetCellText(detindex, "sStatus", Convert.ToString("EWB GEN and Can/Del"));
                            }
                         }
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on entry to any summary cell but acts only for the trigger column. It loads the
        /// detail rows for that row's voucher type and switches the window to the detail view.
        /// Exceptions are shown and logged, and the view stays as it was.
        /// </summary>
        private void fgEINVReport_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    string sMsg = string.Empty;
                    
                    int RowIndex = e.RowIndex;

                    if (e.ColumnName == "sVBtn")
                    {
                        BL_DateTime _BL_DateTime = new BL_DateTime();
                        long iStartDate = 0;
                        long iEndDate = 0;
                        // Rebuilds the same date range as BindGrid, so the detail rows cover the
                        // same period as the summary counts.
                        DateTime StartCurrentDate = new DateTime(2020, 10, 1);
                        DateTime EndCurrentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month,
                                                                                DateTime.Today.Day);
                        DateTime StartDtTime = DateTime.ParseExact(StartCurrentDate.ToString("dd/MM/yyyy") + " 00:00:00", "dd/MM/yyyy HH:mm:ss", null);
                        DateTime EndDtTime = DateTime.ParseExact(EndCurrentDate.ToString("dd/MM/yyyy") + " 23:59:59", "dd/MM/yyyy HH:mm:ss", null);
                        iStartDate = _BL_DateTime.DateTimeToInt(StartDtTime);
                        iEndDate = _BL_DateTime.DateTimeToInt(EndDtTime);

                        // Reads the voucher type from the hidden column of the entered row; an
                        // empty cell converts to 0.
                        int _iVoucherType = Convert.ToInt32(fgEINVReport.GetText(RowIndex, "iVoucherType"));

                        List<EInvoiceDataReport> Querylst = _BLEInvoice.GetEInvoiceDetailReport(iCompanyId, _iVoucherType, iStartDate, iEndDate,false, ref sMsg);

                        // On a query error the handler returns before the detail grid is rebuilt,
                        // so the summary view stays visible.
                        if (!string.IsNullOrWhiteSpace(sMsg))
                        {
                            FMessageBox.Show(sMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // The columns are rebuilt before the rows are written, because
                        // BindImportGrid sets cells by column name.
                        CreateColumnsForDetReportFGrid();
                        BindImportGrid(1, null, Querylst);

                        // Widens the window and detail grid for the extra columns, then shows the
                        // Back button and the detail viewer and hides the summary viewer.
                        this.Width = 870;
                        this.Height = 349;
                        fgEINVDetReport.Width = 845;
                        fgEINVDetReport.Height = 265;
                        btnBack.Visibility = Visibility.Visible;
                        svfgDetRpt.Visibility = Visibility.Visible;
                        svfgRpt.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] fgEINVReport_CellLeave : " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the popup with no other action.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Attached to PreviewKeyDown, which tunnels from the window down, so Escape closes the
        /// window even while a grid has focus.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Returns to the summary view: restores the narrower size, hides the Back button and the
        /// detail viewer, and shows the summary viewer again. The detail grid's contents stay in
        /// place until the next drill-down rebuilds them.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.Width = 670;
            this.Height = 349;
            fgEINVReport.Width = 649;
            fgEINVReport.Height = 265;
            btnBack.Visibility = Visibility.Collapsed;
            svfgDetRpt.Visibility = Visibility.Collapsed;
            svfgRpt.Visibility = Visibility.Visible;
        }

    }
}

/*
 * Fills an Excel workbook with purchase rows through COM interop and saves it under a new name. It
 * also holds helpers for this returns screen: turning lists into DataTables, filling FGrid columns
 * whose names match property names, allowing only one checked "Selection" row, finding the company
 * name, styling fixed cells of some DataGrid tables, and mapping indexes to business type codes.
 * These members read fields of the class such as objPref, _Statuatoryreturns, worker, clrEdit and
 * clrTotal. Every Excel object the upload creates goes through ReleaseComObject, so the Excel
 * process can close.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common = Focus.Common;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        #region GrossSalesPurchasesComparision
        /// <summary>
        /// Opens the workbook at ExcelPath, writes dtPurData into the second sheet from row 6,
        /// saves the result to sFileName and closes it. Returns true on success. On an exception it
        /// returns false and puts the message in strError. When sFileName is null or empty, Excel
        /// is not started and the method returns true.
        /// </summary>
        public bool UploadDataToAnx2ExcelTemplate(string ExcelPath, string sFileName, System.Data.DataTable dtPurData, ref string strError)
        {
            // Stays true unless the catch block runs, so an empty file name counts as success.
            bool bSucess = true;
            // successfully uploaded
            if (!string.IsNullOrEmpty(sFileName))
            {
                Microsoft.Office.Interop.Excel.Application excelApp = null;
                Microsoft.Office.Interop.Excel.Workbooks books = null;
                Microsoft.Office.Interop.Excel._Workbook workbook = null;
                Microsoft.Office.Interop.Excel.Sheets sheets = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheet = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheet1 = null;
                Microsoft.Office.Interop.Excel.Range range = null;

                try
                {
                    if (true)
                    {
                        // SaveAs below takes an object, so the target name is boxed here once.
                        object filename = sFileName;
                        excelApp = new Microsoft.Office.Interop.Excel.Application();
                        books = excelApp.Workbooks;
                        // Opens the workbook with every optional argument left as Type.Missing.
                        // SaveAs writes a new file, so the workbook at ExcelPath stays unchanged
                        // on disk.
                        workbook = books.Open(ExcelPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                        // With zero rows, no header cells and no data are written, but the opened
                        // workbook is still saved under the new name.
                        if (dtPurData.Rows.Count > 0)
                        {
                            // Interop sheet indexes start at 1, so this is the second sheet of the
                            // workbook.
                            worksheet = workbook.Sheets[2];
                            // Header cells: C1 takes the GSTIN, E1 the year, C2 the company name
                            // and E2 the month, quarter or year text.
                            worksheet.Cells[1, 3] = sGSTIN;
                            worksheet.Cells[1, 5] = _Statuatoryreturns.sYear;
                            worksheet.Cells[2, 3] = objPref.sCompanyName;
                            worksheet.Cells[2, 5] = _Statuatoryreturns.sMonthQuarterFY;
                            int col = dtPurData.Columns.Count;
                            // With fewer than five columns the width is negative, so allocating
                            // the array throws and the method returns false.
                            object[,] valueArray6 = new object[dtPurData.Rows.Count, col - 5];
                            for (int dr = 0; dr < dtPurData.Rows.Count; dr++)
                            {
                                for (int i = 0; i < (col - 5); i++)
                                {
                                    valueArray6[dr, i] = dtPurData.Rows[dr][i];
                                }
                            }

                            // Data row 0 lands on sheet row 6, so n rows fill rows 6 to n+5.
                            // Example: 3 rows fill rows 6 to 8.
                            Microsoft.Office.Interop.Excel.Range From = worksheet.Cells[6, 1];
                            Microsoft.Office.Interop.Excel.Range Last = worksheet.Cells[dtPurData.Rows.Count + 5, col - 5];
                            range = worksheet.Range[From, Last];
                            // The whole block is assigned as one 2-D array in a single call,
                            // rather than one COM call per cell.
                            range.Value2 = valueArray6;


                            // cgst
                            object[,] valueArray = new object[dtPurData.Rows.Count, 1];
                            for (int dr = 0; dr < dtPurData.Rows.Count; dr++)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    valueArray[dr, i] = dtPurData.Rows[dr][(col - 4)];
                                }
                            }

                            // Column index col-4 (the fourth from the end) goes to sheet column 9.
                            // The next three blocks move col-3, col-2 and col-1 into columns 10,
                            // 11 and 12 the same way.
                            From = worksheet.Cells[6, 9];
                            Last = worksheet.Cells[dtPurData.Rows.Count + 5, 9];
                            range = worksheet.Range[From, Last];
                            range.Value2 = valueArray;
                            valueArray = null;

                            // sgst
                            valueArray = new object[dtPurData.Rows.Count, 1];
                            for (int dr = 0; dr < dtPurData.Rows.Count; dr++)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    valueArray[dr, i] = dtPurData.Rows[dr][(col - 3)];
                                }
                            }

                            From = worksheet.Cells[6, 10];
                            Last = worksheet.Cells[dtPurData.Rows.Count + 5, 10];
                            range = worksheet.Range[From, Last];
                            range.Value2 = valueArray;
                            valueArray = null;

                            //igst
                            valueArray = new object[dtPurData.Rows.Count, 1];
                            for (int dr = 0; dr < dtPurData.Rows.Count; dr++)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    valueArray[dr, i] = dtPurData.Rows[dr][(col - 2)];
                                }
                            }

                            From = worksheet.Cells[6, 11];
                            Last = worksheet.Cells[dtPurData.Rows.Count + 5, 11];
                            range = worksheet.Range[From, Last];
                            range.Value2 = valueArray;
                            valueArray = null;

                            // cess
                            valueArray = new object[dtPurData.Rows.Count, 1];
                            for (int dr = 0; dr < dtPurData.Rows.Count; dr++)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    valueArray[dr, i] = dtPurData.Rows[dr][(col - 1)];
                                }
                            }

                            From = worksheet.Cells[6, 12];
                            Last = worksheet.Cells[dtPurData.Rows.Count + 5, 12];
                            range = worksheet.Range[From, Last];
                            range.Value2 = valueArray;
                        }
                        // Missing.Value fills the optional SaveAs arguments. Only the file name
                        // and the shared access mode are given.
                        Object newMissing = System.Reflection.Missing.Value;
                        workbook.SaveAs(filename, newMissing, newMissing,
                            newMissing, newMissing, newMissing,
                            XlSaveAsAccessMode.xlShared, newMissing,
                            newMissing, newMissing, newMissing, newMissing);
                        // Closes with SaveChanges false, because SaveAs has already written the
                        // file.
                        workbook.Close(false, newMissing, newMissing);
                    }
                }

                catch (Exception ex)
                {
                    // The error text goes back through the ref parameter, and the caller decides
                    // how to show it.
                    bSucess = false;
                    strError = ex.Message.ToString();
                    // Closes the workbook without saving, so a half-filled sheet is not kept. Any
                    // error from the close is ignored so the original message survives.
                    try { if (workbook != null) workbook.Close(false, Type.Missing, Type.Missing); } catch { }
                }
                finally
                {
                    // Runs on success and on failure alike. Excel is told to quit first, then
                    // every interop reference is released and cleared.
                    try { if (excelApp != null) excelApp.Quit(); } catch { }
                    ReleaseComObject(excelApp);
                    ReleaseComObject(books);
                    ReleaseComObject(workbook);
                    ReleaseComObject(sheets);
                    ReleaseComObject(worksheet);
                    ReleaseComObject(worksheet1);
                    ReleaseComObject(range);
                    excelApp = null;
                    books = null;
                    workbook = null;
                    sheets = null;
                    worksheet = null;
                    worksheet1 = null;
                    range = null;

                    // The second Collect, after finalizers have run, frees the runtime wrappers
                    // those finalizers released, so the Excel process can exit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            return bSucess;

        }
        #endregion GrossSalesPurchasesComparision
        #region

        /// <summary>
        /// Attaches the DoWork handler and starts the background worker when the content has
        /// rendered. Progress reporting must be on before ReportProgress is called.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread, but Dispatcher.Invoke runs ExportToExcel on the UI thread and
        /// waits for it. The UI thread is busy for the length of the export.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke((System.Action)(() =>
            {
                bool _Sucess = ExportToExcel();
                if (_Sucess)
                {
                     // Progress 100 is reported only when ExportToExcel returns true. A failed
                     // export reports nothing.
                     worker.ReportProgress(100);
                }
                
            }));
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
        #endregion

        #region "DataTable to List"
        /// <summary>
        /// Builds a DataTable named after T, with one column per public instance property in the
        /// order reflection returns them, and one row per item. An empty list gives a table with
        /// columns and no rows.
        /// </summary>
        public static System.Data.DataTable ToDataTable<T>(List<T> items)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable(typeof(T).Name);

            //Get all the properties
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // A property of type int? gets a column of type int, because DataTable columns do not
            // accept Nullable<T> types.
            foreach (PropertyInfo prop in Props)
            {
                //Defining type of data column gives proper data table 
                var type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType);
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, type);
            }
            // Values are read through the same Props array that made the columns, so each value
            // lines up with its column.
            foreach (T item in items)
            {
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }


        #endregion

        #region "Load Data Into Grid"
        /// <summary>
        /// Copies the items of lstDetails into the FGrid row by row. Only properties whose name
        /// matches a grid column name are written. Returns false after showing and logging any
        /// exception, and rows filled before the failure stay in the grid.
        /// </summary>
        private bool BindDataintoFGrids<T>(FControls.FGrid DGV, List<T> lstDetails)
        {
            try
            {
                List<string> lstColumnName = new List<string>();

                for (int c = 0; c < DGV.Columns.Count; c++)
                {
                    lstColumnName.Add(DGV.Columns[c].Name);
                }

                PropertyInfo[] _ppt = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                int i = 0;

                foreach (var item in lstDetails)
                {
                    // A row is always added for the first item. After that, a row is added only
                    // when index i falls past GridRows, so rows already present are reused.
                    // Example: with GridRows at 3 after the first add, items 1 and 2 reuse rows
                    // and item 3 adds a row.
                    if (i == 0 || ((i + 1) > DGV.GridRows))
                        DGV.AddRowToGrid();

                    for (int j = 0; j < _ppt.Length; j++)
                    {
                        // Properties without a column of the same name are skipped, so T may carry
                        // extra members.
                        if (lstColumnName.Where(x => x == _ppt[j].Name).Count() > 0)
                        {
                            object oData = _ppt[j].GetValue(item, null);
                            // Null property values are written as an empty string.
                            DGV.SetCellText(i, _ppt[j].Name, oData == null ? "" : oData);
                        }
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] BindDataintoFGrids : " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #region "FGrid Events"

        /// <summary>
        /// Handles check changes in an FGrid. It acts only for a real row (index not -1) in the
        /// "Selection" column, and only when that cell currently reads false. It then checks that
        /// row against the other rows.
        /// </summary>
        private void fgv_CheckedChanged(object sender, FControls.FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                FControls.FGrid fgv = sender as FControls.FGrid;
                if (fgv != null)
                {
                    int RowIndex = e.RowIndex;
                    int ColumnIndex = e.ColumnIndex;
                    if (e.RowIndex != -1 && fgv.Columns[ColumnIndex].Name == "Selection")
                    {
                        if (!Convert.ToBoolean(fgv.GetText(RowIndex, "Selection")))
                        {
                            ChekcMultipleCheckBoxChanged(fgv, RowIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] fgv_CheckedChanged : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Allows at most one checked "Selection" row. With iRow of -1 it counts checked rows and
        /// fails once a second one is found. With a row index it fails on any checked row, then
        /// clears the Selection cell of iRow. Returns true when there is no conflict or FGV is
        /// null.
        /// </summary>
        private bool ChekcMultipleCheckBoxChanged(FControls.FGrid FGV, int iRow)
        {
            try
            {
                if (FGV != null)
                {
                    int iCnt = 0;
                    for (int i = 0; i < FGV.GridRows; i++)
                    {
                        bool bChecked = Convert.ToBoolean(FGV.GetText(i, "Selection"));
                        // Counting happens only in the -1 mode. In row mode the first checked row
                        // found is enough to fail.
                        if (iRow == -1 && bChecked) { iCnt += 1; }
                        // Example for -1 mode: rows 0 and 2 checked. At i = 2 the count reaches 2,
                        // so the message shows and the method returns false without changing any
                        // cell.
                        if ((iRow == -1 && iCnt > 1) || (iRow > -1 && bChecked))
                        {
                            FControls.FMessageBox.Show("Multiple selction is not allowed in the Grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            if (iRow > -1)
                                FGV.SetCellText(iRow, "Selection", false);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ChekcMultipleCheckBoxChanged : " + ex.Message.ToString());
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Returns the company name to use. With a positive iCDId and a tag of 0 or more, the name
        /// comes from the multi-entity tag lookup for the selected tag entry. Otherwise it is the
        /// preference company name.
        /// </summary>
        private string GetGSTINCompanyName()
        {
            String sCompanyName = String.Empty;
            try
            {
                if ((objPref.iCDId > 0) && (objPref.iTag > -1))
                {
                    bool bEntityExist = false;
                    // The lookup also fills bEntityExist and sError, but only the returned name is
                    // used here.
                    sCompanyName = objBLGen.GetMultiEnityTagCompanyName(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref bEntityExist, ref sError);
                    // An empty lookup result becomes an empty string. It does not fall back to the
                    // preference company name.
                    if (string.IsNullOrEmpty(sCompanyName))
                    { 
                        return "";
                    }
                }
                else
                {
                    sCompanyName = objPref.sCompanyName;
                }
                return sCompanyName;
            }
            catch (Exception ex)
            {
                // After showing and logging the error, returns whatever name was held, which is
                // empty if the lookup itself threw.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns]GetGSTINCompanyName : " + ex.Message.ToString());
                return sCompanyName;
            }
        }

        private void btnClickme_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Styles fixed cells of some DataGrid tables and sets whether they can be edited. The
        /// cells must already be generated, because GetCell1 finds them through the row and cell
        /// containers. Grids other than the listed ones are left as they are. Any exception is
        /// shown and logged, and cells styled before it keep their new look.
        /// </summary>
        private void SetDataGridCellColor(System.Windows.Controls.DataGrid dg)
        {

            try
            {
                System.Windows.Controls.DataGridCell c = new System.Windows.Controls.DataGridCell();
                System.Windows.Media.Color beige = System.Windows.Media.Color.FromArgb(255, 229, 231, 220);
                System.Windows.Media.Color beige1 = System.Windows.Media.Color.FromArgb(255, 211, 212, 177);
                // In these three tables, columns 2, 3 and 8 to 11 are beige and locked for rows 0
                // to 3. Columns 4 to 7 and 12 to 14 are editable in rows 0 to 3, and row 4 is
                // locked with the total color.
                if (dg == tbl_PMT_4 || dg == tbl_7NF || dg == tbl_SahajSugam_7)
                {
                    int colIndex = 2;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    colIndex = 3;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    // Row 4 is the only row that gets clrTotal and is disabled. Rows 0 to 3 get
                    // clrEdit and stay enabled.
                    colIndex = 4;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    colIndex = 5;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    colIndex = 6;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    colIndex = 7;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    // Columns 8 to 11 repeat the locked beige style of columns 2 and 3, over rows
                    // 0 to 3 only.
                    colIndex = 8;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    colIndex = 9;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    colIndex = 10;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    colIndex = 11;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(beige);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }

                    // Columns 12 to 14 repeat the editable-plus-total-row pattern of columns 4 to
                    // 7.
                    colIndex = 12;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    colIndex = 13;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }

                    colIndex = 14;
                    for (int rowIndex = 0; rowIndex < 5; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        if (rowIndex == 4)
                        {
                            c.Background = new SolidColorBrush(clrTotal);
                            c.IsEnabled = false;
                        }
                        else
                        {
                            c.Background = new SolidColorBrush(clrEdit);
                            c.IsEnabled = true;
                        }
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                    }
                }
                else if (dg == tbl_8NF || dg == tbl_SahajSugam_8)
                {
                    // In the two "8" tables, only column 7 is changed: rows 0 to 3 get the total
                    // color and are disabled.
                    int colIndex = 7;
                    for (int rowIndex = 0; rowIndex < 4; rowIndex++)
                    {
                        c = GetCell1(rowIndex, colIndex, dg);
                        c.Background = new SolidColorBrush(clrTotal);
                        c.BorderBrush = new SolidColorBrush(beige1);
                        c.BorderThickness = new Thickness(0);
                        c.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] SetDataGridCellColor() : " + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Gets the generated cell at a row and column by reading the row container and then the
        /// cell container inside its DataGridCellsPresenter. If the lookup throws, it tries once
        /// more. If the second try also throws, it returns the new DataGridCell made at the start
        /// of that loop, which is not part of the grid.
        /// </summary>
        public DataGridCell GetCell1(int rowIndex, int columnIndex, System.Windows.Controls.DataGrid dg)
        {
            bool isSecondChance = false;
            DataGridCell cell;
            while (true)
            {
                cell = new DataGridCell();
                try
                {
                    // ContainerFromIndex returns a row only for rows that have been generated. The
                    // `as` casts give null if the container is missing or of another type.
                    DataGridRow row = dg.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
                    System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
                    cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                }
                catch (Exception ex)
                {
                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] GetCell() : " + ex.Message.ToString());
                    // The flag limits retries to one, so a lookup that keeps failing cannot loop
                    // for ever.
                    if (!isSecondChance)
                    {
                        isSecondChance = true;
                        continue;
                    }
                }
                break;
            }
            // A null from a container lookup that did not throw is returned as it is.
            return cell;
        }
        /// <summary>
        /// Searches the visual tree under parent depth-first and returns the first descendant of
        /// type T, or null if there is none. Each child is tested itself before its own children
        /// are searched.
        /// </summary>
        private static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);

            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // The search goes down into a child only when that child is not a T. It stops
                    // at the first match found at any depth.
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        #region "NICsource Event Download"
        /// <summary>
        /// Maps an index from 0 to 13 to a business type code. Any other index gives an empty
        /// string.
        /// </summary>
        private string GetBusinessTypeByIndex(int iType)
        {
            string sBusinessType = string.Empty;
            switch (iType)
            {
                case 0: sBusinessType = "B2C"; break;
                case 1: sBusinessType = "SalB2B"; break;
                case 2: sBusinessType = "EXP"; break;
                case 3: sBusinessType = "EXPSEZ"; break;
                case 4: sBusinessType = "DE"; break;
                case 5: sBusinessType = "RCM"; break;
                case 6: sBusinessType = "IMPS"; break;
                case 7: sBusinessType = "IMPG"; break;
                case 8: sBusinessType = "IMPGSEZ"; break;
                case 9: sBusinessType = "EcomSales"; break;
                case 10: sBusinessType = "SalB2BA"; break;
                case 11: sBusinessType = "SalB2BAO"; break;
                case 12: sBusinessType = "EXPSEZA"; break;
                case 13: sBusinessType = "DEA"; break;

            }
            return sBusinessType;
        }
        /// <summary>
        /// Has a single mapping: index 0 gives "PurB2B", and any other index gives an empty string.
        /// </summary>
        private string GetBusinessTypeByIndexAnn2(int iType)
        {
            string sBusinessType = string.Empty;
            switch (iType)
            {
                case 0: sBusinessType = "PurB2B"; break;
            }
            return sBusinessType;
        }

        /// <summary>
        /// Uses its own index scheme: 0 gives "B2C" and 1 gives "RCM". The same index can mean a
        /// different code in each mapping. Example: index 1 gives "RCM" here but "SalB2B" in
        /// GetBusinessTypeByIndex.
        /// </summary>
        private string GetBusinessTypeByIndexSahajAnn1(int iType)
        {
            string sBusinessType = string.Empty;
            switch (iType)
            {
                case 0: sBusinessType = "B2C"; break;
                case 1: sBusinessType = "RCM"; break;

            }
            return sBusinessType;
        }
        /// <summary>
        /// Index 0 gives "B2C", 1 gives "SalB2B" and 2 gives "RCM". Any other index gives an empty
        /// string.
        /// </summary>
        private string GetBusinessTypeByIndexSugamAnn1(int iType)
        {
            string sBusinessType = string.Empty;
            switch (iType)
            {
                case 0: sBusinessType = "B2C"; break;
                case 1: sBusinessType = "SalB2B"; break;
                case 2: sBusinessType = "RCM"; break;

            }
            return sBusinessType;
        }

        #endregion
        #region GSTR2A REconcilation
        //Tax Payer File Import Export
        public void ReleaseComObject(object reference)
        {
            {
                // Calls Marshal.ReleaseComObject until the reference count reaches zero, so the
                // wrapper lets go of the COM object. The exceptions thrown for null or non-COM
                // references are ignored, so the upload can pass fields that were never assigned.
                try
                {
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(reference) > 0) ;
                }
                catch { }
            }
        }
        #endregion GSTR2A REconcilation
    }

}

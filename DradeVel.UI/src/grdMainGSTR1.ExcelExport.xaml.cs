/*
 * Exports the rows of an FGrid to a new, visible Excel workbook through COM interop. Three merged
 * title rows hold the company name from the application properties, the header of the selected tab
 * in tcTotalData, and the text of cmbMonths. Row 5 holds the column names and the data starts at
 * row 6. Afterwards the columns are auto-fitted and the sheet, workbook and application references
 * are passed to releaseobject. Any exception is shown in a message box and appended to a log file.
 */
using System;
using System.Linq;
using FControls;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs; using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {


        #region CCA for Main-Grid
        
        void ExportToExcel(FGrid fgv)
        {
            try
            {
                // A null grid does nothing and shows no message; an empty grid gets the "Load the
                // data" message below.
                if (fgv != null)
                {
                    if (fgv.GridRows > 0)
                    {
                        // The width of the merged title rows. Only grid columns from index 1 on
                        // are exported, so when column 0 is visible this equals the exported
                        // width. For example, with 6 columns where only column 3 is hidden, 5 are
                        // visible, cols is 4, and grid columns 1, 2, 4 and 5 fill sheet columns 1
                        // to 4.
                        int cols = fgv.Columns.Where(x => x.Hidden == false).Count() - 1;//Including, so -1

                        Excel.Application excelApp = new Excel.Application();
                        Excel._Workbook wb = excelApp.Workbooks.Add(Type.Missing);
                        // The window is shown before any cell is written, so the user sees the
                        // sheet fill in. Excel stays open after the method returns.
                        excelApp.Visible = true;

                        Excel._Worksheet ws;
                        ws = (Excel._Worksheet)wb.Sheets["Sheet1"];
                        // This second assignment decides the sheet that is written to: the
                        // workbook's active sheet.
                        ws = wb.ActiveSheet;

                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].Merge();
                        // If the "CompName" property is not set, ToString throws and the catch
                        // block reports the error.
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].FormulaR1C1 = System.Windows.Application.Current.Properties["CompName"].ToString();
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].HorizontalAlignment = 3;
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].VerticalAlignment = 1;
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].Font.Size = 12;
                        ws.Range[ws.Cells[1, 1], ws.Cells[1, cols]].Font.Underline = false;

                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].Merge();
                        // The selected tab item must be a HeaderedContentControl, or the cast
                        // throws. Its Header object becomes the second title.
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].FormulaR1C1 = ((HeaderedContentControl)tcTotalData.SelectedItem).Header;
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].HorizontalAlignment = 3;
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].VerticalAlignment = 1;
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].Font.Size = 12;
                        ws.Range[ws.Cells[2, 1], ws.Cells[2, cols]].Font.Underline = false;

                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].Merge();
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].FormulaR1C1 = cmbMonths.Text;
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].HorizontalAlignment = 3;
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].VerticalAlignment = 1;
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].Font.Size = 12;
                        ws.Range[ws.Cells[3, 1], ws.Cells[3, cols]].Font.Underline = false;

                        // The running sheet column for header cells. It advances only on visible
                        // columns.
                        int sc = 0;
                        for (int i = 1; i < fgv.Columns.Count(); i++)
                        {
                            // Hidden columns are skipped and take no sheet column, the same way
                            // as the data cells written below, so headers stay lined up.
                            if (fgv.Columns[i].Hidden == false)
                            {
                                sc++;
                                string colName = fgv.Columns[i].Name;
                                // The HTML colour is converted to the OLE colour value that
                                // Excel's Interior.Color expects.
                                ws.Cells[5, sc].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                                ws.Cells[5, sc].Font.Size = 12;
                                ws.Cells[5, sc].BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                                Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, 
                                Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                                Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);

                                // Assigning a string to a cell sets that cell's value. The
                                // formatting set just before is kept.
                                ws.Cells[5, sc] = colName;
                            }
                        }

                        // Data starts at row 6, so row 4 stays blank between the titles and the
                        // column headers.
                        int rowInex = 6;
                        for (int i = 0; i < fgv.GridRows; i++)
                        {
                            // Visible grid columns from 1 on are written to consecutive sheet
                            // columns starting at 1, so grid column 0 is never exported and hidden
                            // columns shift the later columns left.
                            int dc = 0;
                            for (int j = 1; j < fgv.Columns.Count(); j++)
                            {
                                if (fgv.Columns[j].Hidden == false)
                                {
                                    dc++;
                                    ws.Cells[rowInex, dc].Font.Size = 12;
                                    ws.Cells[rowInex, dc].BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous,
                                    Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin,
                                    Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic,
                                    Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
        
                                    // The grid's display text is written, so numbers and dates
                                    // reach Excel as text that Excel then interprets.
                                    ws.Cells[rowInex, dc] = fgv.GetText(i, j);
                                }
                            }
                            rowInex++;
                        }

                        // UsedRange covers the titles, headers and data. Auto-fitting it sizes
                        // each column to its widest cell.
                        Excel.Range range = ws.UsedRange;
                        range.Columns.AutoFit();
                        // Only the interop references are released. The workbook stays open in the
                        // visible Excel window for the user to work with.
                        releaseobject(ws);
                        releaseobject(wb);
                        releaseobject(excelApp);
                    }
                    else
                    {
                        // The return ends the export before any Excel instance is created.
                        FMessageBox.Show("Load the data", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The log entry records the time, the class, the method name and the exception
                // message.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] ExportToExcel : " + ex.Message);
            }
        }


        /// <summary>
        /// Releases a COM runtime wrapper with Marshal.ReleaseComObject. It is called once each for
        /// the sheet, workbook and application.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
                // A release failure is only shown to the user and is not rethrown to
                // ExportToExcel.
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // This runs after every release, so one export triggers three full garbage
                // collections.
                GC.Collect();
            }
        }
        #endregion CCA for Main-Grid




    }
}

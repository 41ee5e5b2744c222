/*
 * Fills a GSTR9 Excel template with the figures shown in this grid's data grids and saves a filled
 * copy. ExportToExcel looks for the template folder and file under the application base directory.
 * It builds a timestamped output path in a GSTR9 Upload folder, then hands off to the yearly or
 * monthly writer depending on bMonthly. The yearly writer, UploadDataToExcelTemplate, drives Excel
 * through COM. It opens the template, writes the header cells and each grid's rows at template row
 * positions, grows the HSN tables by inserting rows, saves, and releases its COM objects before
 * opening the result.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System.Threading;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DradeVel.UI
{
    public partial class grdMainGSTR9 : Grid
    {
        //GSTR9
        private void ExportToExcel(GSTR9DataListM lstData = null)
        {
            // Any exception that escapes either writer ends here: it is shown to the user and
            // appended with a timestamp to Focus8GSTUI.log.
            try
            {
                // The wait cursor stays for the whole export, including the Excel session. The
                // nested arrow cursors below restore a normal pointer while a missing folder or
                // file is reported.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Spaces in the year text become underscores so the year can go into the
                    // output file name, e.g. "2019 - 2020" becomes "2019_-_2020".
                    string FinancialYear = fcboYear.Text.Replace(" ", "_");
                    // Day-based log file name, used here only for the missing-folder and
                    // missing-template reports below.
                    string FileName = "GSTR9Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                    string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                    // Templates are looked up in a GST Template folder under the application base
                    // directory, which normally ends with a path separator, so plain concatenation
                    // gives a child path.
                    string sFilePath = sPath + "GST Template";
                    if (System.IO.Directory.Exists(sFilePath))
                    {
                        // bMonthly picks the template: the yearly workbook when false, the monthly
                        // comparison workbook when true.
                        string fileName = sFilePath + "\\" + (!bMonthly ? "Yearly_Excel_GSTR9.xlsx" : "Monthly_comparison_GSTR9.xlsx");
                        if (File.Exists(fileName))
                        {
                            string filePath = String.Empty;
                            string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR9 Upload";
                            // The output folder is created on first use.
                            if (!System.IO.Directory.Exists(sSaveUploadPath))
                            {
                                System.IO.Directory.CreateDirectory(sSaveUploadPath);
                            }
                            // The output name combines the year, the time of day to the second and
                            // the GSTIN. The template is opened and saved under this new path, so
                            // the template file itself is left as it was.
                            filePath = sSaveUploadPath + "\\" + FinancialYear + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                            if (!bMonthly)
                            {
                                UploadDataToExcelTemplate(fileName, filePath);
                            }
                            else
                            {
                                // Only the monthly writer receives lstData; the yearly writer
                                // reads the on-screen grids directly.
                                UploadDataToExcelTemplateMonthly(fileName, filePath, lstData);
                            }
                        }
                        else
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                // A missing template is reported through the log file rather than
                                // a message box, and the export stops without touching Excel.
                                objBLG9.GSTR9LogOpen("GSTR9 upload template file(Yearly_Excel_GSTR9.xlsx) does not exists in GST Template folder.", FileName, true);
                                return;
                            }
                        }
                    }
                    else
                    {
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            // A missing template folder is reported the same way, and nothing
                            // further is attempted.
                            objBLG9.GSTR9LogOpen("GST Template folder does not exists in focus folder.", FileName, true);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1ExcelCSVJSON] UploadExcelDataToOfflineTool : " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the yearly GSTR9 figures into a copy of the template at ExcelPath and saves it as
        /// sFileName. When Excel or a cell write fails, it shows the error and returns false. On
        /// success it announces completion and opens the saved workbook.
        /// </summary>
        public bool UploadDataToExcelTemplate(string ExcelPath, string sFileName)
        {
            bool bIsSuccess = true;
            // With an empty target name no Excel session is started.
            if (!string.IsNullOrEmpty(sFileName))
            {
                _Application excel = null;
                Workbooks books = null;
                _Workbook book = null;
                _Worksheet sheet = null;
                Range range = null;
                // colFrom and colTo hold worksheet row numbers, not column numbers: the first and
                // last row of the current variable-length table block.
                int colFrom = 0;
                int colTo = 0;
                try
                {
                    string sSaveFileNamePath = sFileName;
                    // Starts an Excel instance through COM. Every object taken from it is kept in
                    // these locals so the finally block can release them.
                    excel = new Microsoft.Office.Interop.Excel.Application();
                    // An ODBC timeout of 0 lets any ODBC query in the workbook wait without a time
                    // limit.
                    excel.ODBCTimeout = 0;
                    // With Interactive off, Excel ignores keyboard and mouse input while cells are
                    // written. It is set back to true only after a successful save.
                    excel.Interactive = false;
                    Thread.Sleep(10);
                    books = excel.Workbooks;
                    string ExcelPathName = ExcelPath;
                    book = books.Open(ExcelPathName);
                    // Only the first worksheet of the template is filled.
                    sheet = (Microsoft.Office.Interop.Excel.Worksheet)book.Sheets[1];

                    //GSTR9
                    sheet.Cells[8, 4] = ((System.Windows.Controls.ComboBox)fcboYear).Text;
                    // Header values go in column D (4): the year in row 8 above, the GSTIN in row
                    // 9 and the legal name in row 10. Cells takes a 1-based row, then column.
                    sheet.Cells[9, 4] = sPrefGSTIN;
                    sheet.Cells[10, 4] = sLegalNameCompanyName;

                    // Each grid is copied row by row to a block that starts at a template row,
                    // with item i going to start row + i. For example, the third row of dgPTII4 (i
                    // = 2) lands on row 18, and columns 7 to 11 are G to K. These starts match the
                    // template layout, so each grid is expected to hold no more rows than its
                    // block has.
                    for (int i = 0; i < dgPTII4.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTII4.Items[i];
                        sheet.Cells[16 + i, 7] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[16 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[16 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[16 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[16 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTII5.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTII5.Items[i];
                        sheet.Cells[33 + i, 7] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[33 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[33 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[33 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[33 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    // Tables 6 to 8 fill columns H to K only, leaving column G as the template has
                    // it.
                    for (int i = 0; i < dgPTIII6.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTIII6.Items[i];
                        sheet.Cells[51 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[51 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[51 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[51 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTIII7.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTIII7.Items[i];
                        sheet.Cells[76 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[76 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[76 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[76 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTIII8.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTIII8.Items[i];
                        sheet.Cells[89 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[89 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[89 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[89 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTIV9.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTIV9.Items[i];
                        sheet.Cells[103 + i, 7] = Convert.ToString(objCol.TaxPayable);
                        sheet.Cells[103 + i, 8] = Convert.ToString(objCol.Paidthroughcash);
                        sheet.Cells[103 + i, 9] = Convert.ToString(objCol.CGST);
                        sheet.Cells[103 + i, 10] = Convert.ToString(objCol.SGST);
                        sheet.Cells[103 + i, 11] = Convert.ToString(objCol.IGST);
                        sheet.Cells[103 + i, 12] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTV10.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTV10.Items[i];
                        sheet.Cells[113 + i, 7] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[113 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[113 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[113 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[113 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    for (int i = 0; i < dgPTV14.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTV14.Items[i];
                        sheet.Cells[119 + i, 7] = Convert.ToString(objCol.Payable);
                        sheet.Cells[119 + i, 9] = Convert.ToString(objCol.Paid);
                    }

                    for (int i = 0; i < dgPTVI15.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTVI15.Items[i];
                        // Table 15 starts its tax heads one column earlier, in G, and adds
                        // interest, penalty and late fee in L and M.
                        sheet.Cells[128 + i, 7] = Convert.ToString(objCol.CGST);
                        sheet.Cells[128 + i, 8] = Convert.ToString(objCol.SGST);
                        sheet.Cells[128 + i, 9] = Convert.ToString(objCol.IGST);
                        sheet.Cells[128 + i, 10] = Convert.ToString(objCol.Cess);
                        sheet.Cells[128 + i, 11] = Convert.ToString(objCol.Interest);
                        sheet.Cells[128 + i, 12] = Convert.ToString(objCol.Penalty);
                        sheet.Cells[128 + i, 13] = Convert.ToString(objCol.latefeeOthers);
                    }

                    for (int i = 0; i < dgPTVI16.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTVI16.Items[i];
                        sheet.Cells[138 + i, 7] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[138 + i, 8] = Convert.ToString(objCol.CGST);
                        sheet.Cells[138 + i, 9] = Convert.ToString(objCol.SGST);
                        sheet.Cells[138 + i, 10] = Convert.ToString(objCol.IGST);
                        sheet.Cells[138 + i, 11] = Convert.ToString(objCol.Cess);
                    }

                    // Table 17 has three template rows, 144 to 146. Room for any items beyond
                    // three is made by inserting rows.
                    colFrom = 144;
                    colTo = 146;

                    // Inserting at row 146, inside the block, pushes the block's last row and
                    // everything below it down. Later table positions are therefore computed from
                    // colTo. The fixed-row tables above sit before row 144 and are not shifted.
                    range = sheet.Range["A146"];
                    if (dgPTVI17.Items.Count > 3)
                    {
                        for (int i = 0; i < dgPTVI17.Items.Count - 3; i++)
                        {
                            range.EntireRow.Insert(Microsoft.Office.Interop.Excel.XlInsertShiftDirection.xlShiftDown);
                            // colTo ends as the last data row. For 5 items the loop inserts 2 rows
                            // and sets colTo to 147, then 148, which is 144 + 5 - 1. With three or
                            // fewer items it stays 146.
                            colTo = colFrom + i + 3;
                        }
                    }

                    for (int i = 0; i < dgPTVI17.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTVI17.Items[i];
                        sheet.Cells[colFrom + i, 2] = Convert.ToString(objCol.HSNCode);
                        sheet.Cells[colFrom + i, 3] = Convert.ToString(objCol.UQC);
                        sheet.Cells[colFrom + i, 4] = Convert.ToString(objCol.TotalQuantity);
                        sheet.Cells[colFrom + i, 5] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[colFrom + i, 6] = Convert.ToString(objCol.RateofTax);
                        sheet.Cells[colFrom + i, 7] = Convert.ToString(objCol.CGST);
                        sheet.Cells[colFrom + i, 8] = Convert.ToString(objCol.SGST);
                        sheet.Cells[colFrom + i, 9] = Convert.ToString(objCol.IGST);
                        sheet.Cells[colFrom + i, 10] = Convert.ToString(objCol.Cess);
                    }

                    // Table 18 starts four rows after the end of table 17, leaving three rows
                    // between the blocks. With the default 146 that is row 150; with 5 items in
                    // table 17 it is row 152.
                    colFrom = colTo + 4;
                    colTo = colFrom + 2;

                    // Table 18 likewise has three template rows, and rows are inserted at its
                    // third one (colFrom + 2), so colTo is found the same way.
                    range = sheet.Range["A" + (colFrom + 2)];
                    if (dgPTVI18.Items.Count > 3)
                    {
                        for (int i = 0; i < dgPTVI18.Items.Count - 3; i++)
                        {
                            range.EntireRow.Insert(Microsoft.Office.Interop.Excel.XlInsertShiftDirection.xlShiftDown);
                            colTo = colFrom + i + 3;
                        }
                    }

                    for (int i = 0; i < dgPTVI18.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTVI18.Items[i];
                        sheet.Cells[colFrom + i, 2] = Convert.ToString(objCol.HSNCode);
                        sheet.Cells[colFrom + i, 3] = Convert.ToString(objCol.UQC);
                        sheet.Cells[colFrom + i, 4] = Convert.ToString(objCol.TotalQuantity);
                        sheet.Cells[colFrom + i, 5] = Convert.ToString(objCol.TaxableValue);
                        sheet.Cells[colFrom + i, 6] = Convert.ToString(objCol.RateofTax);
                        sheet.Cells[colFrom + i, 7] = Convert.ToString(objCol.CGST);
                        sheet.Cells[colFrom + i, 8] = Convert.ToString(objCol.SGST);
                        sheet.Cells[colFrom + i, 9] = Convert.ToString(objCol.IGST);
                        sheet.Cells[colFrom + i, 10] = Convert.ToString(objCol.Cess);
                    }

                    // Table 19 starts four rows after table 18's last row, e.g. row 156 when both
                    // HSN tables have three or fewer items. It gets no row insertion, so its
                    // template block must be long enough.
                    colFrom = colTo + 4;

                    for (int i = 0; i < dgPTVI19.Items.Count; i++)
                    {
                        DGVGSTR9 objCol = (DGVGSTR9)dgPTVI19.Items[i];
                        sheet.Cells[colFrom + i, 7] = Convert.ToString(objCol.Payable);
                        sheet.Cells[colFrom + i, 9] = Convert.ToString(objCol.Paid);
                    }

                    object missing = System.Reflection.Missing.Value;
                    // SaveAs writes the filled copy to the target path with shared access mode.
                    // The remaining optional arguments are passed as Missing so Excel uses its
                    // defaults.
                    book.SaveAs(sSaveFileNamePath, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlShared, missing, missing, missing, missing, missing);
                    // The workbook was just saved, so closing without saving changes loses nothing
                    // and avoids a save prompt.
                    book.Close(false, missing, missing);
                    excel.Interactive = true;
                }
                catch (Exception ex)
                {
                    // On failure the error text is shown and the export is marked failed. The
                    // workbook is not saved, but Excel is still shut down below.
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    bIsSuccess = false;
                }
                finally
                {
                    // Objects are released in reverse order of acquisition, from the range down to
                    // the Application. Quit runs with DisplayAlerts off so it cannot stop on a
                    // prompt about an unsaved workbook.
                    ReleaseComObject(range);
                    ReleaseComObject(sheet);
                    ReleaseComObject(book);
                    ReleaseComObject(books);
                    if (excel != null)
                    {
                        excel.DisplayAlerts = false;
                        excel.Quit();
                    }
                    ReleaseComObject(excel);
                    excel = null;
                    books = null;
                    book = null;
                    sheet = null;
                    range = null;
                    // The two collections around WaitForPendingFinalizers let the runtime finalize
                    // any remaining COM wrappers. These include the temporary objects created by
                    // the Cells writes above, so they do not keep the Excel process alive.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            if (bIsSuccess)
            {
                FMessageBox.Show("Exported successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                // The saved workbook is opened with the program associated with its file type. A
                // COMException from this is ignored; other exceptions reach the caller's handler.
                if (File.Exists(sFileName))
                {
                    try
                    {
                        System.Diagnostics.Process.Start(sFileName);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
            }
            return bIsSuccess;
        }
    }
}

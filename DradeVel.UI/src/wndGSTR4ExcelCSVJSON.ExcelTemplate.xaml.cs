/*
 * Fills a multi-sheet Excel workbook template with return data and saves the result as a new file.
 * The method opens the template through Excel COM automation and writes a header block onto sheet
 * 2. It then writes each non-empty DataTable as a block starting at row 7 of its own sheet, and
 * puts up to two turnover figures on sheet 13. Sections run in a fixed order, and the progress bar
 * moves forward after each one. The filled workbook is saved as a shared workbook under the target
 * name. Excel is then quit and every COM reference is released, whether the upload worked or
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Web.Script.Serialization;
using System.Threading;
using System.Windows.Controls;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Globalization;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataTable = System.Data.DataTable;

namespace DradeVel.UI
{
    public partial class wndGSTR4ExcelCSVJSON : FControls.FPopupWindow
    {

        /// <summary>
        /// Returns false only if an exception is thrown somewhere in the upload; the error message
        /// is then written to the log file named by sLogFileName. An empty sFileName skips all work
        /// and still returns true. Each DataTable goes to a fixed sheet index and fixed target
        /// columns, so the tables' column order must match the template's layout.
        /// </summary>
        public Boolean UploadDataToExcelTemplate(string ExcelPath, string sFileName, DataTable dtB2B, DataTable dtB2BUR, DataTable dtIMPS, DataTable dtCDNR, DataTable dtCDNUR,  DataTable dtAT, DataTable dtATADJ, ExcelHome objExcelHome, List<ExcelTXOS> lstExcelTXOS, string sLogFileName)
        {
            // Starts as true and is only cleared in the catch block, so an empty or null sFileName
            // returns true even though nothing is written.
            Boolean bReturn = true;
            if (!String.IsNullOrEmpty(sFileName))
            {
                // Declared before the try so that the finally block can reach them and release
                // them, even when Open or a later step throws.
                Application ExcelApplication = null;
                Workbooks ExcelWorkbooks = null;
                Microsoft.Office.Interop.Excel._Workbook ExcelWorkbook = null;

                Microsoft.Office.Interop.Excel._Worksheet Excel_B2B = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_B2BUR = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_IMPS = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_CDNR = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_Home = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_CDNUR = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_TXOS = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_AT = null;
                Microsoft.Office.Interop.Excel._Worksheet Excel_ATADJ = null;

                // Reused for every sheet in turn; each section overwrites these with its own cells
                // before writing.
                Microsoft.Office.Interop.Excel.Range rg = null;
                Microsoft.Office.Interop.Excel.Range start = null;
                Microsoft.Office.Interop.Excel.Range end = null;
                try
                {
                    string dynFile = sFileName;
                    // Starts a separate Excel process through COM; it must be quit and released in
                    // finally, or it stays running in the background.
                    ExcelApplication = new Application();
                    // A value of 0 makes ODBC queries wait without a time limit, and turning
                    // Interactive off blocks user input to this instance while cells are written.
                    ExcelApplication.ODBCTimeout = 0;                    
                    ExcelApplication.Interactive = false;
                    Thread.Sleep(10);
                    ExcelWorkbooks = ExcelApplication.Workbooks;
                    string sPath = ExcelPath;
                    // The template at ExcelPath is only read. Results go to sFileName through
                    // SaveAs, and the workbook is closed without saving, so the template file
                    // itself is left as it was.
                    ExcelWorkbook = ExcelWorkbooks.Open(sPath);
                    // The progress values passed in this method rise in steps 10, 15, 20, 40, 55,
                    // 60, 65, 80, 95 and 100, one after each section, so the bar reflects which
                    // sheet was last written.
                    SetProgressBarValue(10);
                    if (objExcelHome != null)
                    {
                        // Sheet indexes in Excel COM start at 1, so this is the workbook's second
                        // sheet. The header values go into row 7, columns B, D and E.
                        Excel_Home = (Worksheet)ExcelWorkbook.Sheets[2];
                        Excel_Home.Cells[7, 2] = objExcelHome.GSTIN;
                        Excel_Home.Cells[7, 4] = objExcelHome.FinancialYear;
                        Excel_Home.Cells[7, 5] = objExcelHome.TaxPeriod;
                    }
                    SetProgressBarValue(15);
                    // Each table section runs only when the table has rows. A null table makes
                    // Rows throw, and the upload then ends in the catch block with a false result.
                    if (dtB2B.Rows.Count > 0)
                    {
                        // The table must have at least two columns, because its last two columns
                        // are read by index below. With fewer columns, index iColCount - 2 is
                        // negative and the indexer throws.
                        int iColCount = dtB2B.Columns.Count;
                        Excel_B2B= (Worksheet)ExcelWorkbook.Sheets[3];
                        // Built as one 2-D array so the whole block is sent to Excel in a single
                        // Value2 assignment rather than one COM call per cell.
                        object[,] data = new object[dtB2B.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtB2B.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtB2B.Rows[i][k];
                            }
                        }
                        // Output starts at row 7, column B, and the end row is Rows.Count + 6. For
                        // example, 3 table rows fill sheet rows 7 to 9.
                        start = Excel_B2B.Cells[7, 2];
                        end = Excel_B2B.Cells[dtB2B.Rows.Count + 6, iColCount - 1];
                        rg = Excel_B2B.Range[start, end];
                        rg.Value2 = data;

                        // Holds the table's second-to-last column as a single column, which is
                        // written to column N (14) of the same rows.
                        object[,] INPUTYYPE = new object[dtB2B.Rows.Count, 1];

                        for (int i = 0; i < dtB2B.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTYYPE[i, k] = dtB2B.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_B2B.Cells[7, 14];
                        end = Excel_B2B.Cells[dtB2B.Rows.Count + 6, 14];
                        rg = Excel_B2B.Range[start, end];
                        rg.Value2 = INPUTYYPE;

                        INPUTYYPE = null;
                        INPUTYYPE = new object[dtB2B.Rows.Count, 1];

                        // Fills the table's last column in the same way, for column O (15).
                        for (int i = 0; i < dtB2B.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTYYPE[i, k] = dtB2B.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_B2B.Cells[7, 15];
                        end = Excel_B2B.Cells[dtB2B.Rows.Count + 6, 15];
                        rg = Excel_B2B.Range[start, end];
                        rg.Value2 = INPUTYYPE;
                    }
                    SetProgressBarValue(20);
                    // Same pattern as the sheet 3 block, here on sheet 5.
                    if (dtB2BUR.Rows.Count > 0)
                    {
                        int iColCount = dtB2BUR.Columns.Count;
                        // The last two table columns land in fixed columns L and M on this sheet.
                        Excel_B2BUR = (Worksheet)ExcelWorkbook.Sheets[5];
                        object[,] data = new object[dtB2BUR.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtB2BUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtB2BUR.Rows[i][k];
                            }
                        }
                        start = Excel_B2BUR.Cells[7, 2];
                        end = Excel_B2BUR.Cells[dtB2BUR.Rows.Count + 6, iColCount - 1];
                        rg = Excel_B2BUR.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtB2BUR.Rows.Count, 1];

                        for (int i = 0; i < dtB2BUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtB2BUR.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_B2BUR.Cells[7, 12];
                        end = Excel_B2BUR.Cells[dtB2BUR.Rows.Count + 6, 12];
                        rg = Excel_B2BUR.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtB2BUR.Rows.Count, 1];

                        for (int i = 0; i < dtB2BUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtB2BUR.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_B2BUR.Cells[7, 13];
                        end = Excel_B2BUR.Cells[dtB2BUR.Rows.Count + 6, 13];
                        rg = Excel_B2BUR.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    SetProgressBarValue(40);
                    // Sheet 7 gets the main block from column B, and the last two table columns go
                    // to columns I (9) and J (10).
                    if (dtIMPS.Rows.Count > 0)
                    {
                        int iColCount = dtIMPS.Columns.Count;
                        Excel_IMPS = (Worksheet)ExcelWorkbook.Sheets[7];
                        object[,] data = new object[dtIMPS.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtIMPS.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtIMPS.Rows[i][k];
                            }
                        }
                        start = Excel_IMPS.Cells[7, 2];
                        end = Excel_IMPS.Cells[dtIMPS.Rows.Count + 6, iColCount - 1];
                        rg = Excel_IMPS.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtIMPS.Rows.Count, 1];

                        for (int i = 0; i < dtIMPS.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtIMPS.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_IMPS.Cells[7, 9];
                        end = Excel_IMPS.Cells[dtIMPS.Rows.Count + 6, 9];
                        rg = Excel_IMPS.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtIMPS.Rows.Count, 1];

                        for (int i = 0; i < dtIMPS.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtIMPS.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_IMPS.Cells[7, 10];
                        end = Excel_IMPS.Cells[dtIMPS.Rows.Count + 6, 10];
                        rg = Excel_IMPS.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    SetProgressBarValue(55);
                    // Sheet 9 uses the same pattern, and the last two table columns go to columns
                    // P (16) and Q (17).
                    if (dtCDNR.Rows.Count > 0)
                    {
                        int iColCount = dtCDNR.Columns.Count;
                        Excel_CDNR = (Worksheet)ExcelWorkbook.Sheets[9];
                        object[,] data = new object[dtCDNR.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtCDNR.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtCDNR.Rows[i][k];
                            }
                        }
                        start = Excel_CDNR.Cells[7, 2];
                        end = Excel_CDNR.Cells[dtCDNR.Rows.Count + 6, iColCount - 1];
                        rg = Excel_CDNR.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtCDNR.Rows.Count, 1];

                        for (int i = 0; i < dtCDNR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtCDNR.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_CDNR.Cells[7, 16];
                        end = Excel_CDNR.Cells[dtCDNR.Rows.Count + 6, 16];
                        rg = Excel_CDNR.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtCDNR.Rows.Count, 1];

                        for (int i = 0; i < dtCDNR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtCDNR.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_CDNR.Cells[7, 17];
                        end = Excel_CDNR.Cells[dtCDNR.Rows.Count + 6, 17];
                        rg = Excel_CDNR.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    SetProgressBarValue(60);
                    // Sheet 11 uses the same pattern, and the last two table columns go to columns
                    // O (15) and P (16).
                    if (dtCDNUR.Rows.Count > 0)
                    {
                        int iColCount = dtCDNUR.Columns.Count;
                        Excel_CDNUR = (Worksheet)ExcelWorkbook.Sheets[11];
                        object[,] data = new object[dtCDNUR.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtCDNUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtCDNUR.Rows[i][k];
                            }
                        }
                        start = Excel_CDNUR.Cells[7, 2];
                        end = Excel_CDNUR.Cells[dtCDNUR.Rows.Count + 6, iColCount - 1];
                        rg = Excel_CDNUR.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtCDNUR.Rows.Count, 1];

                        for (int i = 0; i < dtCDNUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtCDNUR.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_CDNUR.Cells[7, 15];
                        end = Excel_CDNUR.Cells[dtCDNUR.Rows.Count + 6, 15];
                        rg = Excel_CDNUR.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtCDNUR.Rows.Count, 1];

                        for (int i = 0; i < dtCDNUR.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtCDNUR.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_CDNUR.Cells[7, 16];
                        end = Excel_CDNUR.Cells[dtCDNUR.Rows.Count + 6, 16];
                        rg = Excel_CDNUR.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    SetProgressBarValue(65);
                    // The first entry always fills row 7. A second entry, when present, fills one
                    // of rows 8 to 10, chosen by its Row value.
                    if (lstExcelTXOS.Count > 0)
                    {
                        Excel_TXOS = (Worksheet)ExcelWorkbook.Sheets[13];
                        ExcelTXOS objExcelTXOSS = lstExcelTXOS[0];
                        // Turnover is written as text with two decimals and a dot as the
                        // separator, whatever the machine's culture. For example, 1234.5 becomes
                        // "1234.50" in column C.
                        Excel_TXOS.Cells[7, 3] = objExcelTXOSS.Turnover.ToString("F02", CultureInfo.InvariantCulture);

                        if (lstExcelTXOS.Count > 1)
                        {
                            ExcelTXOS objExcelTXOS = lstExcelTXOS[1];
                            // A second entry whose Row is not 1, 2 or 3 writes nothing. Entries
                            // after the second are never read. A null list throws on Count and the
                            // upload fails.
                            if (objExcelTXOS.Row == 1)
                                Excel_TXOS.Cells[8, 3] = objExcelTXOS.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                            else if (objExcelTXOS.Row == 2)
                                Excel_TXOS.Cells[9, 3] = objExcelTXOS.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                            else if (objExcelTXOS.Row == 3)
                                Excel_TXOS.Cells[10, 3] = objExcelTXOS.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                        }
                    }
                    SetProgressBarValue(80);
                    // Sheet 15 gets the main block from column B, and the last two table columns
                    // go to columns I (9) and J (10).
                    if (dtAT.Rows.Count > 0)
                    {
                        int iColCount = dtAT.Columns.Count;
                        Excel_AT = (Worksheet)ExcelWorkbook.Sheets[15];
                        object[,] data = new object[dtAT.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtAT.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtAT.Rows[i][k];
                            }
                        }
                        start = Excel_AT.Cells[7, 2];
                        end = Excel_AT.Cells[dtAT.Rows.Count + 6, iColCount - 1];
                        rg = Excel_AT.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtAT.Rows.Count, 1];

                        for (int i = 0; i < dtAT.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtAT.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_AT.Cells[7, 9];
                        end = Excel_AT.Cells[dtAT.Rows.Count + 6, 9];
                        rg = Excel_AT.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtAT.Rows.Count, 1];

                        for (int i = 0; i < dtAT.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtAT.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_AT.Cells[7, 10];
                        end = Excel_AT.Cells[dtAT.Rows.Count + 6, 10];
                        rg = Excel_AT.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    SetProgressBarValue(95);
                    // Sheet 17 uses the same layout as sheet 15: block from column B, last two
                    // table columns in I (9) and J (10).
                    if (dtATADJ.Rows.Count > 0)
                    {
                        int iColCount = dtATADJ.Columns.Count;
                        Excel_ATADJ = (Worksheet)ExcelWorkbook.Sheets[17];
                        object[,] data = new object[dtATADJ.Rows.Count, iColCount - 1];

                        for (int i = 0; i < dtATADJ.Rows.Count; i++)
                        {
                            for (int k = 0; k < iColCount - 1; k++)
                            {
                                data[i, k] = dtATADJ.Rows[i][k];
                            }
                        }
                        start = Excel_ATADJ.Cells[7, 2];
                        end = Excel_ATADJ.Cells[dtATADJ.Rows.Count + 6, iColCount - 1];
                        rg = Excel_ATADJ.Range[start, end];
                        rg.Value2 = data;

                        object[,] INPUTTYPE = new object[dtATADJ.Rows.Count, 1];

                        for (int i = 0; i < dtATADJ.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtATADJ.Rows[i][iColCount - 2];
                            }
                        }
                        start = Excel_ATADJ.Cells[7, 9];
                        end = Excel_ATADJ.Cells[dtATADJ.Rows.Count + 6, 9];
                        rg = Excel_ATADJ.Range[start, end];
                        rg.Value2 = INPUTTYPE;

                        INPUTTYPE = null;
                        INPUTTYPE = new object[dtATADJ.Rows.Count, 1];

                        for (int i = 0; i < dtATADJ.Rows.Count; i++)
                        {
                            for (int k = 0; k < 1; k++)
                            {
                                INPUTTYPE[i, k] = dtATADJ.Rows[i][iColCount - 1];
                            }
                        }
                        start = Excel_ATADJ.Cells[7, 10];
                        end = Excel_ATADJ.Cells[dtATADJ.Rows.Count + 6, 10];
                        rg = Excel_ATADJ.Range[start, end];
                        rg.Value2 = INPUTTYPE;
                    }
                    // Missing.Value tells COM to use Excel's default for each optional SaveAs and
                    // Close argument that is not supplied.
                    object missing = System.Reflection.Missing.Value;

                    // Writes the filled workbook to sFileName in shared access mode. The target
                    // file is produced only if every section before this point succeeded.
                    ExcelWorkbook.SaveAs(dynFile, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlShared, missing, missing, missing, missing, missing);

                    // Passing false closes without saving again, since the content was already
                    // written by SaveAs.
                    ExcelWorkbook.Close(false, missing, missing);
                    SetProgressBarValue(100);

                    // Turns user input back on before the instance is quit in finally.
                    ExcelApplication.Interactive = true;
                }
                catch (Exception ex)
                {
                    // Any failure from opening, writing or saving ends up here; the workbook is
                    // then closed without saving, so a partial result is not written out by this
                    // step.
                    bReturn = false;
                    // Wrapped in its own try so that a failing Close cannot hide the original
                    // error or skip the logging below.
                    try { if (ExcelWorkbook != null) ExcelWorkbook.Close(false, Type.Missing, Type.Missing); } catch { }
                    // Records the exception message in the log file named by the caller; the
                    // method reports the failure only through its false return value.
                    objBLG4.GSTR4UploadLogOpen("Excel upload error : " + ex.Message, sLogFileName, true);
                }
                finally
                {
                    // Quit is guarded the same way, so the releases below always run even if Excel
                    // has already stopped responding.
                    try { if (ExcelApplication != null) ExcelApplication.Quit(); } catch { }
                    // Each COM reference is handed to ReleaseComObject so the Excel process is not
                    // held open by wrappers that are still alive.
                    ReleaseComObject(ExcelApplication);
                    ReleaseComObject(ExcelWorkbooks);
                    ReleaseComObject(ExcelWorkbook);
                    ReleaseComObject(Excel_B2B);
                    ReleaseComObject(Excel_B2BUR);
                    ReleaseComObject(Excel_IMPS);
                    ReleaseComObject(Excel_CDNR);
                    ReleaseComObject(Excel_CDNUR);
                    ReleaseComObject(Excel_AT);
                    ReleaseComObject(Excel_ATADJ);
                    ReleaseComObject(rg);

                    // Clearing the locals drops the last managed references to the wrappers before
                    // the collections below run.
                    ExcelApplication = null;
                    ExcelWorkbooks = null;
                    ExcelWorkbook = null;

                    Excel_B2B = null;
                    Excel_B2BUR = null;
                    Excel_IMPS = null;
                    Excel_CDNR = null;
                    Excel_CDNUR = null;
                    Excel_AT = null;
                    Excel_ATADJ = null;

                    rg = null;

                    // Collect, then wait for finalizers, then collect again: wrappers freed by the
                    // first pass are finalized, and what they held is reclaimed by the second, so
                    // the Excel process can end.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();                    
                    GC.Collect();
                }
            }            
            // True also covers the case where sFileName was empty and nothing was done.
            return bReturn;
        }
    }
}

/*
 * Fills a prebuilt Excel workbook from several DataTables and one summary object, then saves the
 * result under a new file name, driving Excel through COM interop. UploadDataToExcelTemplate opens
 * the template at ExcelPath. It copies each non-empty table into its own fixed sheet starting at
 * row 5, column 1, and writes the EXEMP figures into a four-row, three-column cell block on sheet
 * 18. It then saves the workbook as sFileName. SetProgressBarValue is called with rising values
 * between sections, and an exception is written to the log named by sLogFileName instead of being
 * thrown. In the finally block the application, workbook and sheet references are passed to
 * ReleaseComObject and garbage collection is forced.
 */
using System;
using Focus.Common.DataStructs;
using DradeVel.BL;
using Focus.Transactions.DataStructs;
using System.Windows;
using DradeVel.DataStructs;
using System.Data;
using FControls;
using System.Web.Security;
using Focus.Masters.DataStructs;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Globalization;
using DradeVel.Help;
using Focus.GSTN.API;
using Excel = Microsoft.Office.Interop.Excel;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1ExcelCSVJSON
    /// </summary>
    public partial class wndGSTR1ExcelCSVJSON : FPopupWindow
    {

        #region Methods

        /// <summary>
        /// Returns false only when an exception is caught, and true otherwise, including when
        /// sFileName is empty and nothing is done. Each table's columns go to sheet columns by
        /// position (column 0 to column A), so a table's column order must match its target sheet.
        /// A null table throws inside the try, which ends in the catch path with false.
        /// </summary>
        public bool UploadDataToExcelTemplate(string ExcelPath, string sFileName, DataTable dtB2B,
            DataTable dtB2CL, DataTable dtB2CS, DataTable dtCDNR, DataTable dtCDNUR, DataTable dtEXP,
            DataTable dtAT, DataTable dtATADJ, DradeVel.DataStructs.ExcelEXEMP objExcelEXEMP, DataTable dtHSN, DataTable dtDocs,
            string sLogFileName)
        {
            // Only the catch block clears this flag; every other path leaves it true.
            bool IsSuccess = true;
            // An empty or null target name skips Excel entirely, so no workbook is opened or
            // saved.
            if (!string.IsNullOrEmpty(sFileName))
            {
                // These are declared outside the try so the finally block can release whichever
                // were assigned. Any that were never reached stay null.
                Excel.Application xlApp = null;
                Excel.Workbooks workbooks = null;
                Excel._Workbook wkbInvoice = null;
                Excel.Sheets AllWorksheet = null;
                Excel._Worksheet xlSheetB2B = null;
                Excel._Worksheet xlSheetB2CL = null;
                Excel._Worksheet xlSheetB2CS = null;
                Excel._Worksheet xlSheetCDNR = null;
                Excel._Worksheet xlSheetCDNUR = null;
                Excel._Worksheet xlSheetEXP = null;
                Excel._Worksheet xlSheetAT = null;
                Excel._Worksheet xlSheetATADJ = null;
                Excel._Worksheet xlSheetEXEMP = null;
                Excel._Worksheet xlSheetHSN = null;
                Excel._Worksheet xlSheetDocs = null;
                Excel.Range range = null;
                // Every data block starts writing at this cell, row 5, column A. Rows 1 to 4 of
                // each target sheet keep the template's own content.
                int iRowstartB2B = 5;
                int iColstartB2B = 1;
                try
                {
                    string objfilename = sFileName;
                    // Starts an Excel instance that must be quit and released in the finally
                    // block, even when a later step fails.
                    xlApp = new Excel.Application();
                    workbooks = xlApp.Workbooks;
                    string path = ExcelPath;
                    // Opens the template, with Type.Missing for each optional argument so that
                    // Excel's defaults apply. The template file is not written back, because the
                    // save below targets sFileName.
                    wkbInvoice = workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // Progress values rise in the order the sections are processed, and 100 is
                    // reported only after a successful save.
                    SetProgressBarValue(15);
                    // An empty table leaves its sheet exactly as the template has it, and the
                    // sheet reference stays null.
                    if (dtB2B.Rows.Count > 0)
                    {
                        //Sheet 2 - B2B
                        xlSheetB2B = wkbInvoice.Sheets[2];
                        int col = dtB2B.Columns.Count;
                        // Builds an in-memory grid the same size as the table, so the whole block
                        // can be sent to Excel in one call.
                        object[,] arr = new object[dtB2B.Rows.Count, dtB2B.Columns.Count]; ;
                        for (int row = 0; row < dtB2B.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtB2B.Columns.Count; c++)
                            {
                                // Values are copied cell by cell from the DataRow into the same
                                // row and column of the grid.
                                arr[row, c] = dtB2B.Rows[row][c];
                            }
                        }
                        // Top-left corner of the block, always row 5, column 1 here.
                        range = xlSheetB2B.Cells[iRowstartB2B, iColstartB2B];
                        // Bottom-right corner: the last row is rows + 5 - 1 and the last column is
                        // the column count. For example, 3 rows and 4 columns give rows 5 to 7 and
                        // columns 1 to 4, i.e. A5:D7, which matches the grid's size.
                        Excel.Range range1 = xlSheetB2B.Cells[dtB2B.Rows.Count + iRowstartB2B - 1, dtB2B.Columns.Count];
                        Excel.Range rangeData = xlSheetB2B.get_Range(range, range1);
                        // Assigning the 2D array to Value2 writes the entire block in one COM
                        // call, rather than one call per cell.
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(20);
                    if (dtB2CL.Rows.Count > 0)
                    {
                        // Resets the start cell to row 5, column 1 before this block, so it begins
                        // at the same position as the others.
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 4 - B2CL
                        xlSheetB2CL = wkbInvoice.Sheets[4];
                        // Same copy pattern as the first block, sized to this table and aimed at
                        // sheet 4.
                        object[,] arr = new object[dtB2CL.Rows.Count, dtB2CL.Columns.Count]; ;
                        for (int row = 0; row < dtB2CL.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtB2CL.Columns.Count; c++)
                            {
                                arr[row, c] = dtB2CL.Rows[row][c];
                            }
                        }
                        range = xlSheetB2CL.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetB2CL.Cells[dtB2CL.Rows.Count + iRowstartB2B - 1, dtB2CL.Columns.Count];
                        Excel.Range rangeData = xlSheetB2CL.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(30);
                    // Same pattern for sheet 6, again starting at A5.
                    if (dtB2CS.Rows.Count > 0)
                    {
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 6 - B2CS
                        xlSheetB2CS = wkbInvoice.Sheets[6];
                        object[,] arr = new object[dtB2CS.Rows.Count, dtB2CS.Columns.Count]; ;
                        for (int row = 0; row < dtB2CS.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtB2CS.Columns.Count; c++)
                            {
                                arr[row, c] = dtB2CS.Rows[row][c];
                            }
                        }
                        range = xlSheetB2CS.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetB2CS.Cells[dtB2CS.Rows.Count + iRowstartB2B - 1, dtB2CS.Columns.Count];
                        Excel.Range rangeData = xlSheetB2CS.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(40);
                    // Same pattern for sheet 8.
                    if (dtCDNR.Rows.Count > 0)
                    {
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 8 - CDNR
                        xlSheetCDNR = wkbInvoice.Sheets[8];
                        object[,] arr = new object[dtCDNR.Rows.Count, dtCDNR.Columns.Count]; ;
                        for (int row = 0; row < dtCDNR.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtCDNR.Columns.Count; c++)
                            {
                                arr[row, c] = dtCDNR.Rows[row][c];
                            }
                        }
                        range = xlSheetCDNR.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetCDNR.Cells[dtCDNR.Rows.Count + iRowstartB2B - 1, dtCDNR.Columns.Count];
                        Excel.Range rangeData = xlSheetCDNR.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(45);
                    // Same pattern for sheet 10.
                    if (dtCDNUR.Rows.Count > 0)
                    {
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 10 - CDNUR
                        xlSheetCDNUR = wkbInvoice.Sheets[10];
                        object[,] arr = new object[dtCDNUR.Rows.Count, dtCDNUR.Columns.Count]; ;
                        for (int row = 0; row < dtCDNUR.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtCDNUR.Columns.Count; c++)
                            {
                                arr[row, c] = dtCDNUR.Rows[row][c];
                            }
                        }
                        range = xlSheetCDNUR.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetCDNUR.Cells[dtCDNUR.Rows.Count + iRowstartB2B - 1, dtCDNUR.Columns.Count];
                        Excel.Range rangeData = xlSheetCDNUR.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(60);
                    // Same pattern for sheet 12.
                    if (dtEXP.Rows.Count > 0)
                    {
                        iRowstartB2B = 5; iColstartB2B = 1;
                        //Sheet 12 - EXP
                        xlSheetEXP = wkbInvoice.Sheets[12];
                        object[,] arr = new object[dtEXP.Rows.Count, dtEXP.Columns.Count]; ;
                        for (int row = 0; row < dtEXP.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtEXP.Columns.Count; c++)
                            {
                                arr[row, c] = dtEXP.Rows[row][c];
                            }
                        }
                        range = xlSheetEXP.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetEXP.Cells[dtEXP.Rows.Count + iRowstartB2B - 1, dtEXP.Columns.Count];
                        Excel.Range rangeData = xlSheetEXP.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(65);
                    // Same pattern for sheet 14.
                    if (dtAT.Rows.Count > 0)
                    {
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 14 - AT
                        xlSheetAT = wkbInvoice.Sheets[14];
                        object[,] arr = new object[dtAT.Rows.Count, dtAT.Columns.Count]; ;
                        for (int row = 0; row < dtAT.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtAT.Columns.Count; c++)
                            {
                                arr[row, c] = dtAT.Rows[row][c];
                            }
                        }
                        range = xlSheetAT.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetAT.Cells[dtAT.Rows.Count + iRowstartB2B - 1, dtAT.Columns.Count];
                        Excel.Range rangeData = xlSheetAT.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(70);
                    // Same pattern for sheet 16.
                    if (dtATADJ.Rows.Count > 0)
                    {
                        iRowstartB2B = 5;
                        iColstartB2B = 1;
                        //Sheet 16 - ATADJ
                        xlSheetATADJ = wkbInvoice.Sheets[16];
                        object[,] arr = new object[dtATADJ.Rows.Count, dtATADJ.Columns.Count]; ;
                        for (int row = 0; row < dtATADJ.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtATADJ.Columns.Count; c++)
                            {
                                arr[row, c] = dtATADJ.Rows[row][c];
                            }
                        }
                        range = xlSheetATADJ.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetATADJ.Cells[dtATADJ.Rows.Count + iRowstartB2B - 1, dtATADJ.Columns.Count];
                        Excel.Range rangeData = xlSheetATADJ.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(80);
                    // When the summary object is null, sheet 18 keeps the template's content.
                    // Otherwise rows 5 to 8 are always filled, three figures per row in columns 2
                    // to 4.
                    if (objExcelEXEMP != null)
                    {
                        //Sheet 18 - EXEMP
                        xlSheetEXEMP = wkbInvoice.Sheets[18];

                        // Row 5 takes the InterStateRegisteredExemp figures, with columns 2, 3 and
                        // 4 holding NilRated, Exempted and NonGST respectively.
                        if (objExcelEXEMP.InterStateRegisteredExemp != null)
                        {
                            // Each value is written as a string with two decimals in the invariant
                            // culture, so 1234.5 becomes "1234.50" whatever the machine's regional
                            // settings are.
                            xlSheetEXEMP.Cells[5, 2] = objExcelEXEMP.InterStateRegisteredExemp.NilRated.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[5, 3] = objExcelEXEMP.InterStateRegisteredExemp.Exempted.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[5, 4] = objExcelEXEMP.InterStateRegisteredExemp.NonGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // A missing group writes "0.00" into all three columns instead of
                            // leaving the template cells as they were.
                            xlSheetEXEMP.Cells[5, 2] = "0.00";
                            xlSheetEXEMP.Cells[5, 3] = "0.00";
                            xlSheetEXEMP.Cells[5, 4] = "0.00";
                        }

                        // Row 6 takes the IntraStateRegisteredExemp figures in the same column
                        // order.
                        if (objExcelEXEMP.IntraStateRegisteredExemp != null)
                        {
                            xlSheetEXEMP.Cells[6, 2] = objExcelEXEMP.IntraStateRegisteredExemp.NilRated.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[6, 3] = objExcelEXEMP.IntraStateRegisteredExemp.Exempted.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[6, 4] = objExcelEXEMP.IntraStateRegisteredExemp.NonGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            xlSheetEXEMP.Cells[6, 2] = "0.00";
                            xlSheetEXEMP.Cells[6, 3] = "0.00";
                            xlSheetEXEMP.Cells[6, 4] = "0.00";
                        }

                        // Row 7 takes the InterStateUnRegisteredExemp figures.
                        if (objExcelEXEMP.InterStateUnRegisteredExemp != null)
                        {
                            xlSheetEXEMP.Cells[7, 2] = objExcelEXEMP.InterStateUnRegisteredExemp.NilRated.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[7, 3] = objExcelEXEMP.InterStateUnRegisteredExemp.Exempted.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[7, 4] = objExcelEXEMP.InterStateUnRegisteredExemp.NonGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            xlSheetEXEMP.Cells[7, 2] = "0.00";
                            xlSheetEXEMP.Cells[7, 3] = "0.00";
                            xlSheetEXEMP.Cells[7, 4] = "0.00";
                        }

                        // Row 8 takes the IntraStateUnRegisteredExemp figures.
                        if (objExcelEXEMP.IntraStateUnRegisteredExemp != null)
                        {
                            xlSheetEXEMP.Cells[8, 2] = objExcelEXEMP.IntraStateUnRegisteredExemp.NilRated.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[8, 3] = objExcelEXEMP.IntraStateUnRegisteredExemp.Exempted.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                            xlSheetEXEMP.Cells[8, 4] = objExcelEXEMP.IntraStateUnRegisteredExemp.NonGST.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            xlSheetEXEMP.Cells[8, 2] = "0.00";
                            xlSheetEXEMP.Cells[8, 3] = "0.00";
                            xlSheetEXEMP.Cells[8, 4] = "0.00";
                        }
                    }
                    SetProgressBarValue(85);
                    // Same block copy as the other tables, aimed at sheet 19 from A5.
                    if (dtHSN.Rows.Count > 0)
                    {
                        iRowstartB2B = 5; iColstartB2B = 1;
                        //Sheet 19 - HSN
                        xlSheetHSN = wkbInvoice.Sheets[19];
                        object[,] arr = new object[dtHSN.Rows.Count, dtHSN.Columns.Count]; ;
                        for (int row = 0; row < dtHSN.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtHSN.Columns.Count; c++)
                            {
                                arr[row, c] = dtHSN.Rows[row][c];
                            }
                        }
                        range = xlSheetHSN.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetHSN.Cells[dtHSN.Rows.Count + iRowstartB2B - 1, dtHSN.Columns.Count];
                        Excel.Range rangeData = xlSheetHSN.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }
                    SetProgressBarValue(95);
                    // Same block copy aimed at sheet 20 from A5, the last section before saving.
                    if (dtDocs.Rows.Count > 0)
                    {
                        iRowstartB2B = 5; iColstartB2B = 1;
                        //Sheet 20 - DOC
                        xlSheetDocs = wkbInvoice.Sheets[20];
                        object[,] arr = new object[dtDocs.Rows.Count, dtDocs.Columns.Count]; ;
                        for (int row = 0; row < dtDocs.Rows.Count; row++)
                        {
                            for (int c = 0; c < dtDocs.Columns.Count; c++)
                            {
                                arr[row, c] = dtDocs.Rows[row][c];
                            }
                        }
                        range = xlSheetDocs.Cells[iRowstartB2B, iColstartB2B];
                        Excel.Range range1 = xlSheetDocs.Cells[dtDocs.Rows.Count + iRowstartB2B - 1, dtDocs.Columns.Count];
                        Excel.Range rangeData = xlSheetDocs.get_Range(range, range1);
                        rangeData.Value2 = arr;
                    }

                    // Missing.Value tells Excel to use its default for each optional SaveAs
                    // argument that is not set explicitly.
                    object misvalue = System.Reflection.Missing.Value;
                    // Writes the filled workbook to sFileName with the shared access mode, leaving
                    // the template at ExcelPath unchanged.
                    wkbInvoice.SaveAs(objfilename, misvalue, misvalue, misvalue, misvalue, misvalue, Excel.XlSaveAsAccessMode.xlShared, misvalue, misvalue, misvalue, misvalue, misvalue);
                    // The workbook has already been saved, so closing with false discards nothing
                    // and avoids a save prompt.
                    wkbInvoice.Close(false);
                    SetProgressBarValue(100);

                }
                catch (Exception ex)
                {
                    // Any failure from opening, writing or saving lands here, and the caller sees
                    // only the false return value.
                    IsSuccess = false;
                    // The close is wrapped in its own try so that an error while closing cannot
                    // stop the log entry below from being written.
                    try { if (wkbInvoice != null) wkbInvoice.Close(false); } catch { }
                    // The exception message is recorded with an "Excel upload error" prefix in the
                    // log named by sLogFileName.
                    objBLG1.GSTR1UploadLogOpen("Excel upload error : " + ex.Message, sLogFileName, true);
                }
                finally
                {
                    // Quit is wrapped in a try so that the release calls below still run if Excel
                    // has already gone or refuses to quit.
                    try { if (xlApp != null) xlApp.Quit(); } catch { }
                    // Each reference is handed to ReleaseComObject, including those still null
                    // because their section was skipped or never reached.
                    ReleaseComObject(xlApp);
                    ReleaseComObject(workbooks);
                    ReleaseComObject(wkbInvoice);
                    ReleaseComObject(AllWorksheet);
                    ReleaseComObject(xlSheetB2B);
                    ReleaseComObject(xlSheetB2CL);
                    ReleaseComObject(xlSheetB2CS);
                    ReleaseComObject(xlSheetCDNR);
                    ReleaseComObject(xlSheetCDNUR);
                    ReleaseComObject(xlSheetEXP);
                    ReleaseComObject(xlSheetAT);
                    ReleaseComObject(xlSheetATADJ);
                    ReleaseComObject(xlSheetEXEMP);
                    ReleaseComObject(xlSheetHSN);
                    ReleaseComObject(xlSheetDocs);
                    ReleaseComObject(range);
                    // Clearing the locals drops the managed wrappers, so the collection below can
                    // reclaim them.
                    xlApp = null;
                    workbooks = null;
                    wkbInvoice = null;
                    AllWorksheet = null;
                    xlSheetB2B = null;
                    xlSheetB2CL = null;
                    xlSheetB2CS = null;
                    xlSheetCDNR = null;
                    xlSheetCDNUR = null;
                    xlSheetEXP = null;
                    xlSheetAT = null;
                    xlSheetATADJ = null;
                    xlSheetEXEMP = null;
                    xlSheetHSN = null;
                    xlSheetDocs = null;
                    range = null;
                    // The collect, wait for finalizers, collect sequence lets the COM wrappers
                    // finalize, so the Excel instance can exit instead of lingering.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            // true unless the catch ran, whether or not any data was written.
            return IsSuccess;
        }


        #endregion
    }
}

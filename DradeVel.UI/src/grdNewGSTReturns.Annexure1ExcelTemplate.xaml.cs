/*
 * Fills an existing Excel workbook template with up to ten DataTables and saves the result under a
 * new file name, using Office interop in a hidden Excel instance. Each non-empty table goes to its
 * own sheet, chosen by a fixed index from 2 to 11, and its rows start at row 3, column 1. Each
 * table is first copied into a two-dimensional object array, and that array is then written to the
 * sheet in a single range assignment. Any failure turns the result into false. Whatever happens,
 * the finally block quits Excel, passes every interop reference to ReleaseComObject, sets the
 * references to null and forces garbage collection.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using System.Reflection;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdNewGSTReturns.xaml
    /// </summary>
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// ExcelPath is the template that is opened, and sFileName is the path the filled workbook
        /// is saved to. All ten tables are read inside the try block, so a null table throws there,
        /// is caught, and the method returns false. A table with zero rows is skipped, and its
        /// sheet keeps whatever the template holds.
        /// </summary>
        public bool UploadDataToAnx1ExcelTemplate(string ExcelPath, string sFileName,
                                DataTable dtb2c, DataTable dtb2b, DataTable dtexp, DataTable dtsez, DataTable dtde,
           DataTable dtrev, DataTable dtimps, DataTable dtimpg, DataTable dtimpgsez, DataTable dtecom)
        {

            // Result stays true unless the catch block runs, so an empty or null sFileName returns
            // true at once without starting Excel.
            bool Result = true;
            if (!string.IsNullOrEmpty(sFileName))
            {

                // The interop references are declared outside the try block so that the finally
                // block can reach them whether or not the code got far enough to assign them.
                Microsoft.Office.Interop.Excel.Application excelApp = null;
                Microsoft.Office.Interop.Excel.Workbooks excelWorkbooks = null;
                Microsoft.Office.Interop.Excel._Workbook excelWorkbook = null;
                Microsoft.Office.Interop.Excel.Sheets excelSheets = null;
                Microsoft.Office.Interop.Excel._Worksheet excelWorksheet2b = null, excelWorksheetb2c = null,
                    excelWorksheetExp = null, excelWorksheetsez = null, excelWorksheetde = null, excelWorksheetrev = null,
                    excelWorksheetimps = null, excelWorksheetimpg = null, excelWorksheetimpgsez = null, excelWorksheetecom = null;
                Microsoft.Office.Interop.Excel.Range cell1 = null;
                int iHeaderRows = 3, iHeaderColumns = 1;
                try
                {
                    string oPath = sFileName;

                    // With DisplayAlerts off, Excel shows no prompts, such as the overwrite
                    // question when SaveAs targets an existing file, so the hidden instance never
                    // waits for input.
                    excelApp = new Microsoft.Office.Interop.Excel.Application
                    {
                        DisplayAlerts = false
                    }



                    ; // Creates a new Excel Application
                    excelApp.Visible = false; // Keeps Excel hidden from the user.

                    // The Workbooks collection is kept in its own variable, not chained into the
                    // Open call, so that the finally block can pass this intermediate interop
                    // object to ReleaseComObject as well.
                    excelWorkbooks = excelApp.Workbooks;
                    string oWorkbookPath = ExcelPath;

                    // Only the path is passed, and every optional Open argument is Type.Missing.
                    // The workbook is later saved under sFileName, so the template at ExcelPath
                    // stays as it was unless the two paths are the same.
                    excelWorkbook = excelWorkbooks.Open(oWorkbookPath, Type.Missing, Type.Missing,
           Type.Missing, Type.Missing, Type.Missing,Type.Missing, Type.Missing, Type.Missing,
           Type.Missing, Type.Missing, Type.Missing, Type.Missing,Type.Missing, Type.Missing);
                                                                                                     
                    // Sheets is indexed from 1, so the b2c table goes to the workbook's second
                    // sheet. No code here writes to the first sheet.
                    if (dtb2c.Rows.Count > 0)
                    {
                        excelWorksheetb2c = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[2];
                        int intcol = dtb2c.Columns.Count;
                        // Each value is copied into a rows-by-columns array so that the whole
                        // block can be sent to Excel in one cross-process call instead of one call
                        // per cell. For example, a table with 5 rows and 4 columns gives an array
                        // of 5 by 4.
                        object[,] objData = new object[dtb2c.Rows.Count, dtb2c.Columns.Count];
                        for (int i = 0; i < dtb2c.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtb2c.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtb2c.Rows[i][j];
                            }
                        }

                        // Rows 1 and 2 are left for the template's headers, so data starts at row
                        // 3. The last row is therefore Rows.Count + 2, and the last column is
                        // Columns.Count. With 5 rows and 4 columns, the target range is A3 to D7.
                        Microsoft.Office.Interop.Excel.Range range1b2c = excelWorksheetb2c.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2b2c = excelWorksheetb2c.Cells[dtb2c.Rows.Count + 2, dtb2c.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3b2c = excelWorksheetb2c.Range[range1b2c, range2b2c];
                        // The range has exactly the same size as objData, so each array element
                        // lands in one cell, keeping the template's column order.
                        range3b2c.Value2 = objData;
                    }
                    // The b2b table uses the same copy-and-write pattern on the third sheet,
                    // starting at row 3.
                    if (dtb2b.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheet2b = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[3];

                        object[,] objData = new object[dtb2b.Rows.Count, dtb2b.Columns.Count];
                        for (int i = 0; i < dtb2b.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtb2b.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtb2b.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheet2b.Cells[3, 1];
                        // As with b2c, the end cell is Rows.Count + 2 so that the written block
                        // starts below the two header rows. For example, 10 rows and 12 columns
                        // fill A3 to L12.
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheet2b.Cells[dtb2b.Rows.Count + 2, dtb2b.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheet2b.Range[range1, range2];
                        range3.Value2 = objData;

                    }
                    // The exp table goes to the fourth sheet in the same way.
                    if (dtexp.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetExp = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[4];

                        object[,] objData = new object[dtexp.Rows.Count, dtexp.Columns.Count];
                        for (int i = 0; i < dtexp.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtexp.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtexp.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetExp.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetExp.Cells[dtexp.Rows.Count + 2, dtexp.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetExp.Range[range1, range2];
                        range3.Value2 = objData;

                    }
                    // The sez table goes to the fifth sheet.
                    if (dtsez.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetsez = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[5];

                        object[,] objData = new object[dtsez.Rows.Count, dtsez.Columns.Count];
                        for (int i = 0; i < dtsez.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtsez.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtsez.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetsez.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetsez.Cells[dtsez.Rows.Count + 2, dtsez.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetsez.Range[range1, range2];
                        range3.Value2 = objData;


                    }
                    // The de table goes to the sixth sheet.
                    if (dtde.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetde = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[6];

                        object[,] objData = new object[dtde.Rows.Count, dtde.Columns.Count];
                        for (int i = 0; i < dtde.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtde.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtde.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetde.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetde.Cells[dtde.Rows.Count + 2, dtde.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetde.Range[range1, range2];
                        range3.Value2 = objData;
                    }
                    // The rev table goes to the seventh sheet.
                    if (dtrev.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetrev = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[7];

                        object[,] objData = new object[dtrev.Rows.Count, dtrev.Columns.Count];
                        for (int i = 0; i < dtrev.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtrev.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtrev.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetrev.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetrev.Cells[dtrev.Rows.Count + 2, dtrev.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetrev.Range[range1, range2];
                        range3.Value2 = objData;
                    }
                    // The imps table goes to the eighth sheet.
                    if (dtimps.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetimps = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[8];

                        object[,] objData = new object[dtimps.Rows.Count, dtimps.Columns.Count];
                        for (int i = 0; i < dtimps.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtimps.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtimps.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetimps.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetimps.Cells[dtimps.Rows.Count + 2, dtimps.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetimps.Range[range1, range2];
                        range3.Value2 = objData;
                    }
                    // The impg table goes to the ninth sheet.
                    if (dtimpg.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetimpg = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[9];

                        object[,] objData = new object[dtimpg.Rows.Count, dtimpg.Columns.Count];
                        for (int i = 0; i < dtimpg.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtimpg.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtimpg.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetimpg.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetimpg.Cells[dtimpg.Rows.Count + 2, dtimpg.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetimpg.Range[range1, range2];
                        range3.Value2 = objData;

                    }
                    // The impgsez table goes to the tenth sheet.
                    if (dtimpgsez.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetimpgsez = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[10];

                        object[,] objData = new object[dtimpgsez.Rows.Count, dtimpgsez.Columns.Count];
                        for (int i = 0; i < dtimpgsez.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtimpgsez.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtimpgsez.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetimpgsez.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetimpgsez.Cells[dtimpgsez.Rows.Count + 2, dtimpgsez.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetimpgsez.Range[range1, range2];
                        range3.Value2 = objData;
                    }
                    // The ecom table goes to the eleventh sheet, the highest index used. The
                    // template must have at least this many sheets whenever ecom has rows, or this
                    // lookup throws and the method returns false.
                    if (dtecom.Rows.Count > 0)
                    {
                        iHeaderRows = 3; iHeaderColumns = 1;
                        excelWorksheetecom = (Microsoft.Office.Interop.Excel.Worksheet)excelWorkbook.Sheets[11];

                        object[,] objData = new object[dtecom.Rows.Count, dtecom.Columns.Count];
                        for (int i = 0; i < dtecom.Rows.Count; i++)
                        {
                            for (int j = 0; j < dtecom.Columns.Count; j++)
                            {
                                // All Data Copy from temperory table to new List
                                objData[i, j] = dtecom.Rows[i][j];
                            }
                        }

                        Microsoft.Office.Interop.Excel.Range range1 = excelWorksheetecom.Cells[3, 1];
                        Microsoft.Office.Interop.Excel.Range range2 = excelWorksheetecom.Cells[dtecom.Rows.Count + 2, dtecom.Columns.Count];
                        Microsoft.Office.Interop.Excel.Range range3 = excelWorksheetecom.Range[range1, range2];
                        range3.Value2 = objData;
                    }

                    // Excel file save with a new File name 2 mourdifyers in save function, which are optional

                    object misValue = System.Reflection.Missing.Value;
                    // The filled workbook is written to sFileName and saved with
                    // XlSaveAsAccessMode.xlShared, so it is stored as a shared workbook. Every
                    // other SaveAs option is left at Excel's default.
                    excelWorkbook.SaveAs(oPath, misValue, misValue, misValue, misValue, misValue, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared,   misValue, misValue, misValue, misValue, misValue);
                    // The workbook has just been saved, so it is closed with SaveChanges false to
                    // keep Excel from writing or asking again.
                    excelWorkbook.Close(false, misValue, misValue);
                  }
                    catch (Exception ex1)
                    {
                        // Any failure while opening, writing or saving sets the result to false
                        // and closes the workbook unsaved. The caller gets no exception details.
                        Result = false;
                        // The workbook is closed without saving, and the empty catch swallows any
                        // error from the close itself. This keeps the original failure as the
                        // outcome and still lets the finally block run.
                        try { if (excelWorkbook != null) excelWorkbook.Close(false, Type.Missing, Type.Missing); } catch { }
                    }
                    finally
                    {
                        // Excel is quit before the references are released. Without this, the
                        // hidden Excel process could stay running after the method returns. Errors
                        // from Quit are ignored so the releases below still happen.
                        try { if (excelApp != null) excelApp.Quit(); } catch { }
                        // Each interop reference is handed to ReleaseComObject, including ones
                        // that were never assigned because their table was empty. A null reference
                        // therefore reaches that method.
                        ReleaseComObject(excelApp);
                        ReleaseComObject(excelWorkbooks);
                        ReleaseComObject(excelWorkbook);
                        ReleaseComObject(excelSheets);
                        ReleaseComObject(excelWorksheetb2c);
                        ReleaseComObject(excelWorksheet2b);
                        ReleaseComObject(excelWorksheetExp);
                        ReleaseComObject(excelWorksheetsez);
                        ReleaseComObject(excelWorksheetde);
                        ReleaseComObject(excelWorksheetExp);
                        ReleaseComObject(excelWorksheetrev);
                        ReleaseComObject(excelWorksheetimps);
                        ReleaseComObject(excelWorksheetimpg);
                        ReleaseComObject(excelWorksheetimpgsez);
                        ReleaseComObject(excelWorksheetecom);                        
                        ReleaseComObject(cell1);
                        // The local references are set to null so that nothing in this method
                        // keeps the wrappers reachable when the forced collection runs.
                        excelApp = null;
                        excelWorkbooks = null;
                        excelWorkbook = null;
                        excelSheets = null;
                        excelWorksheetb2c = null;
                        excelWorksheet2b = null;
                        excelWorksheetExp = null;
                        excelWorksheetsez = null;
                        excelWorksheetde = null;
                        excelWorksheetrev = null;
                        excelWorksheetimps = null;
                        excelWorksheetimpg = null;
                        excelWorksheetimpgsez = null;
                        excelWorksheetecom = null;
                        cell1 = null;

                        // The first collection finds the unreachable runtime callable wrappers.
                        // WaitForPendingFinalizers lets their finalizers drop the underlying COM
                        // references. The second collection then reclaims anything those
                        // finalizers freed.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();

                    }
            }

            // The result is true when sFileName was empty or when every step through SaveAs and
            // Close succeeded, and false when any exception was caught.
            return Result;
        }
    }
}

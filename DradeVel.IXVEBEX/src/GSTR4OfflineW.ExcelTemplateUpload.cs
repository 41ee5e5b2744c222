/*
 * Fills a spreadsheet template from seven DataTables, one header object and a turnover list, then
 * saves the filled workbook under a new name. It starts a private Excel instance and opens the
 * template at ExcelPath. Each section with data writes into its own fixed sheet, starting at row
 * 7, column B. The last two source columns of each table also go into fixed columns on that sheet.
 * The result is saved to sFileName in shared mode. Any exception is logged and turns the result
 * false, and the finally block always quits Excel and releases the COM references it holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// Returns true on success, and also when sFileName is null or empty, since no Excel work
        /// is done then. Returns false when any step throws, after logging the error. ExcelPath is
        /// only opened and never saved over. A null table or a null list throws inside the try, so
        /// it also ends in false.
        /// </summary>
        public bool UploadDataToExcelTemplate(string ExcelPath, string sFileName, System.Data.DataTable dtB2B, System.Data.DataTable dtB2BUR, System.Data.DataTable dtIMPS, System.Data.DataTable dtCDNR, System.Data.DataTable dtCDNUR, System.Data.DataTable dtAT, System.Data.DataTable dtATADJ, ExcelHome objExcelHome, List<ExcelTXOS> lstExcelTXOS, string sLogFileName)
        {
            // Only the catch block sets this to false. A run that skips every section still
            // returns true.
            bool result = true;
            // An empty output name skips creating Excel entirely. The template is not opened and
            // nothing is logged.
            if (!string.IsNullOrEmpty(sFileName))
            {
                // Every COM reference is declared outside the try so that finally can release
                // whichever were assigned before a failure. References for sections that never ran
                // stay null.
                Microsoft.Office.Interop.Excel.Application application = null;
                Microsoft.Office.Interop.Excel.Workbooks workbooks = null;
                Microsoft.Office.Interop.Excel.Workbook workbook = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet1 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet2 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet3 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet4 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet5 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet6 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet7 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet8 = null;
                Microsoft.Office.Interop.Excel.Worksheet worksheet9 = null;
                Microsoft.Office.Interop.Excel.Range range = null;
                try
                {
                    string outputFile = sFileName;
                    // A new Excel process is started for each call. Quit in the finally block is
                    // what ends it.
                    application = new Microsoft.Office.Interop.Excel.Application();
                    // An ODBCTimeout of 0 puts no time limit on ODBC queries. Setting Interactive
                    // to false blocks keyboard and mouse input to this instance while code drives
                    // it.
                    application.ODBCTimeout = 0;
                    application.Interactive = false;
                    Thread.Sleep(10);

                    // The Workbooks collection is held in its own variable so that its reference
                    // can be released on its own in finally.
                    workbooks = application.Workbooks;

                    string nullFileName = ExcelPath;
                    // All later writes change only this in-memory workbook. SaveAs targets
                    // sFileName, so the template file keeps its contents.
                    workbook = workbooks.Open(nullFileName);


                    #region "GSTR4B2B Data"
                    // A null objExcelHome skips the header. Otherwise GSTIN, year and period go
                    // into row 7, columns B, D and E of the second sheet. Sheets is indexed from 1
                    // in tab order.
                    if (objExcelHome != null)
                    {
                        worksheet2 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[2]);
                        worksheet2.Cells[7, 2] = objExcelHome.GSTIN;
                        worksheet2.Cells[7, 4] = objExcelHome.FinancialYear;
                        worksheet2.Cells[7, 5] = objExcelHome.TaxPeriod;
                    }                    
                    // Each table section follows the same shape and is skipped when the table has
                    // no rows. Values are built in a 2D object array and assigned through Value2
                    // in one call, which is one cross-process call rather than one per cell.
                    if (dtB2B.Rows.Count > 0)
                    {
                        // The table needs at least two columns. With fewer, noOfCol - 2 is
                        // negative, so the array creation or the column index throws and control
                        // goes to catch.
                        int noOfCol = dtB2B.Columns.Count;

                        worksheet = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[3]);
                        // The array holds source columns 0 through noOfCol - 2, which is all but
                        // the last. A table with 15 columns and 4 rows gives a 4 x 14 array.
                        object[,] data = new object[dtB2B.Rows.Count, noOfCol - 1];

                        for (int j = 0; j < dtB2B.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtB2B.Rows[j][k];
                            }
                        }

                        // Source row j lands on sheet row j + 7, so the stop row is Rows.Count +
                        // 6. With 4 rows the block covers rows 7 to 10. The stop column is noOfCol
                        // - 1, which is column 14 (N) for a 15-column table.
                        Range start = worksheet.Cells[7, 2];
                        Range stop = worksheet.Cells[dtB2B.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet.get_Range(start, stop);
                        writeRange.Value2 = data;

                        // The second-to-last source column, index noOfCol - 2, is copied on its
                        // own into a one-column array. The inner w loop runs exactly once per row.
                        object[,] data1 = new object[dtB2B.Rows.Count, 1];

                        for (int y = 0; y < dtB2B.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtB2B.Rows[y][noOfCol - 2];
                            }
                        }

                        // The target column is fixed at 14 (N) for this sheet and does not follow
                        // noOfCol. Adding a source column moves the end of the block but not this
                        // column.
                        Range start1 = worksheet.Cells[7, 14];
                        Range stop1 = worksheet.Cells[dtB2B.Rows.Count + 6, 14];
                        Range writeRange1 = worksheet.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;

                        // The last source column, index noOfCol - 1, is not in the block array and
                        // reaches the sheet only through this one-column write.
                        object[,] data2 = new object[dtB2B.Rows.Count, 1];

                        for (int y = 0; y < dtB2B.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtB2B.Rows[y][noOfCol - 1];
                            }
                        }

                        // Column 15 (O) receives the last source column, again at rows 7 to
                        // Rows.Count + 6.
                        Range start2 = worksheet.Cells[7, 15];
                        Range stop2 = worksheet.Cells[dtB2B.Rows.Count + 6, 15];
                        Range writeRange2 = worksheet.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    #region "GSTR4B2BUR Data"
                    // This table goes to the fifth sheet and uses the same row-7, column-B layout
                    // as the section above.
                    if (dtB2BUR.Rows.Count > 0)
                    {
                        int noOfCol = dtB2BUR.Columns.Count;

                        // This section writes the second-to-last source column separately into
                        // column 12 and the last source column into column 13.
                        worksheet1 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[5]);
                        // As in every section, the block excludes only the last source column.
                        object[,] data = new object[dtB2BUR.Rows.Count, noOfCol - 1];

                        for (int j = 0; j < dtB2BUR.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtB2BUR.Rows[j][k];
                            }
                        }

                        Range start = worksheet1.Cells[7, 2];
                        Range stop = worksheet1.Cells[dtB2BUR.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet1.get_Range(start, stop);
                        writeRange.Value2 = data;

                        // This single loop gives the same result as the nested w loops used
                        // elsewhere, reading index noOfCol - 2 for each row.
                        object[,] data2 = new object[dtB2BUR.Rows.Count, 1];

                        for (int y = 0; y < dtB2BUR.Rows.Count; y++)
                        {
                            data2[y, 0] = dtB2BUR.Rows[y][noOfCol - 2];
                        }

                        Range start2 = worksheet1.Cells[7, 12];
                        Range stop2 = worksheet1.Cells[dtB2BUR.Rows.Count + 6, 12];
                        Range writeRange2 = worksheet1.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;


                        // The last source column is read here. Both one-column arrays have one row
                        // per table row, so all writes in this section end on row Rows.Count + 6.
                        object[,] data1 = new object[dtB2BUR.Rows.Count, 1];

                        for (int y = 0; y < dtB2BUR.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtB2BUR.Rows[y][noOfCol - 1];
                            }
                        }

                        Range start1 = worksheet1.Cells[7, 13];
                        Range stop1 = worksheet1.Cells[dtB2BUR.Rows.Count + 6, 13];
                        Range writeRange1 = worksheet1.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;
                    }
                    #endregion

                    #region "GSTR4IMPS Data"
                    if (dtIMPS.Rows.Count > 0)
                    {
                        int noOfCol = dtIMPS.Columns.Count;

                        // worksheet3 is assigned only when this table has rows. Otherwise it stays
                        // null until finally.
                        worksheet3 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[7]);
                        object[,] data = new object[dtIMPS.Rows.Count, noOfCol - 1];


                        for (int j = 0; j < dtIMPS.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtIMPS.Rows[j][k];
                            }
                        }

                        Range start = worksheet3.Cells[7, 2];
                        Range stop = worksheet3.Cells[dtIMPS.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet3.get_Range(start, stop);
                        writeRange.Value2 = data;

                        object[,] data1 = new object[dtIMPS.Rows.Count, 1];

                        for (int y = 0; y < dtIMPS.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtIMPS.Rows[y][noOfCol - 2];
                            }
                        }

                        // The target is fixed at column 9 (I). The stop row again follows the
                        // table: 2 rows fill I7:I8.
                        Range start1 = worksheet3.Cells[7, 9];
                        Range stop1 = worksheet3.Cells[dtIMPS.Rows.Count + 6, 9];
                        Range writeRange1 = worksheet3.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;


                        object[,] data2 = new object[dtIMPS.Rows.Count, 1];

                        for (int y = 0; y < dtIMPS.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtIMPS.Rows[y][noOfCol - 1];
                            }
                        }

                        // The last source column goes to column 10 (J).
                        Range start2 = worksheet3.Cells[7, 10];
                        Range stop2 = worksheet3.Cells[dtIMPS.Rows.Count + 6, 10];
                        Range writeRange2 = worksheet3.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    #region "GSTR4CDNR Data"
                    // This table goes to the ninth sheet. Its trailing columns land in P (16) and
                    // Q (17).
                    if (dtCDNR.Rows.Count > 0)
                    {
                        int noOfCol = dtCDNR.Columns.Count;

                        worksheet4 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[9]);
                        object[,] data = new object[dtCDNR.Rows.Count, noOfCol - 1];


                        for (int j = 0; j < dtCDNR.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtCDNR.Rows[j][k];
                            }
                        }

                        Range start = worksheet4.Cells[7, 2];
                        Range stop = worksheet4.Cells[dtCDNR.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet4.get_Range(start, stop);
                        writeRange.Value2 = data;

                        object[,] data1 = new object[dtCDNR.Rows.Count, 1];

                        for (int y = 0; y < dtCDNR.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtCDNR.Rows[y][noOfCol - 2];
                            }
                        }

                        // The second-to-last source column goes to column 16.
                        Range start1 = worksheet4.Cells[7, 16];
                        Range stop1 = worksheet4.Cells[dtCDNR.Rows.Count + 6, 16];
                        Range writeRange1 = worksheet4.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;


                        object[,] data2 = new object[dtCDNR.Rows.Count, 1];

                        for (int y = 0; y < dtCDNR.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtCDNR.Rows[y][noOfCol - 1];
                            }
                        }

                        // The last source column goes to column 17.
                        Range start2 = worksheet4.Cells[7, 17];
                        Range stop2 = worksheet4.Cells[dtCDNR.Rows.Count + 6, 17];
                        Range writeRange2 = worksheet4.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    #region "GSTR4CDNUR Data"
                    // This table goes to the eleventh sheet, held in worksheet6. Its trailing
                    // columns land in O (15) and P (16).
                    if (dtCDNUR.Rows.Count > 0)
                    {
                        int noOfCol = dtCDNUR.Columns.Count;

                        worksheet6 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[11]);
                        object[,] data = new object[dtCDNUR.Rows.Count, noOfCol - 1];


                        for (int j = 0; j < dtCDNUR.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtCDNUR.Rows[j][k];
                            }
                        }

                        Range start = worksheet6.Cells[7, 2];
                        Range stop = worksheet6.Cells[dtCDNUR.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet6.get_Range(start, stop);
                        writeRange.Value2 = data;

                        object[,] data1 = new object[dtCDNUR.Rows.Count, 1];

                        for (int y = 0; y < dtCDNUR.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtCDNUR.Rows[y][noOfCol - 2];
                            }
                        }

                        // The second-to-last source column goes to column 15.
                        Range start1 = worksheet6.Cells[7, 15];
                        Range stop1 = worksheet6.Cells[dtCDNUR.Rows.Count + 6, 15];
                        Range writeRange1 = worksheet6.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;


                        object[,] data2 = new object[dtCDNUR.Rows.Count, 1];

                        for (int y = 0; y < dtCDNUR.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtCDNUR.Rows[y][noOfCol - 1];
                            }
                        }

                        // The last source column goes to column 16.
                        Range start2 = worksheet6.Cells[7, 16];
                        Range stop2 = worksheet6.Cells[dtCDNUR.Rows.Count + 6, 16];
                        Range writeRange2 = worksheet6.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    #region "GSTR4TXOS Data"
                    // A missing second item counts as Row 0 and writes nothing.
                    if (lstExcelTXOS.Count > 0)
                    {
                        // The turnover list goes to the thirteenth sheet. The first item always
                        // fills C7, whatever its Row value is.
                        worksheet8 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[13]);
                        ExcelTXOS obj = lstExcelTXOS[0];
                        // With format "F02" and the invariant culture, the number has exactly two
                        // decimals and a period separator on any machine, so 1234.5 becomes
                        // "1234.50". The value passed to the cell is a string.
                        worksheet8.Cells[7, 3] = obj.Turnover.ToString("F02", CultureInfo.InvariantCulture);

                        // Only items 0 and 1 are read, and later items are ignored. The second
                        // item's Row picks the cell: 1 gives C8, 2 gives C9 and 3 gives C10. Any
                        // other value writes nothing.
                        obj = lstExcelTXOS.Count > 1 ? lstExcelTXOS[1] : new ExcelTXOS();
                        if(obj.Row == 1)
                        {
                            worksheet8.Cells[8, 3] = obj.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                        }
                        else if(obj.Row == 2)
                        {
                            worksheet8.Cells[9, 3] = obj.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                        }
                        else if (obj.Row == 3)
                        {
                            worksheet8.Cells[10, 3] = obj.Turnover.ToString("F02", CultureInfo.InvariantCulture);
                        }
                    }
                    #endregion

                    #region "GSTR4AT Data"
                    if (dtAT.Rows.Count > 0)
                    {
                        int noOfCol = dtAT.Columns.Count;

                        worksheet7 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[15]);
                        object[,] data = new object[dtAT.Rows.Count, noOfCol - 1];


                        for (int j = 0; j < dtAT.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtAT.Rows[j][k];
                            }
                        }

                        Range start = worksheet7.Cells[7, 2];
                        Range stop = worksheet7.Cells[dtAT.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet7.get_Range(start, stop);
                        writeRange.Value2 = data;

                        object[,] data1 = new object[dtAT.Rows.Count, 1];

                        for (int y = 0; y < dtAT.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtAT.Rows[y][noOfCol - 2];
                            }
                        }

                        // The second-to-last source column goes to column 9.
                        Range start1 = worksheet7.Cells[7, 9];
                        Range stop1 = worksheet7.Cells[dtAT.Rows.Count + 6, 9];
                        Range writeRange1 = worksheet7.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;


                        object[,] data2 = new object[dtAT.Rows.Count, 1];

                        for (int y = 0; y < dtAT.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtAT.Rows[y][noOfCol - 1];
                            }
                        }

                        // The last source column goes to column 10.
                        Range start2 = worksheet7.Cells[7, 10];
                        Range stop2 = worksheet7.Cells[dtAT.Rows.Count + 6, 10];
                        Range writeRange2 = worksheet7.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    #region "GSTR4ATADJ Data"
                    if (dtATADJ.Rows.Count > 0)
                    {
                        int noOfCol = dtATADJ.Columns.Count;

                        worksheet9 = ((Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[17]);
                        object[,] data = new object[dtATADJ.Rows.Count, noOfCol - 1];


                        for (int j = 0; j < dtATADJ.Rows.Count; j++)
                        {
                            for (int k = 0; k < noOfCol - 1; k++)
                            {
                                data[j, k] = dtATADJ.Rows[j][k];
                            }
                        }

                        Range start = worksheet9.Cells[7, 2];
                        Range stop = worksheet9.Cells[dtATADJ.Rows.Count + 6, noOfCol - 1];
                        Range writeRange = worksheet9.get_Range(start, stop);
                        writeRange.Value2 = data;

                        object[,] data1 = new object[dtATADJ.Rows.Count, 1];

                        for (int y = 0; y < dtATADJ.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data1[y, w] = dtATADJ.Rows[y][noOfCol - 2];
                            }
                        }

                        // The second-to-last source column goes to column 9.
                        Range start1 = worksheet9.Cells[7, 9];
                        Range stop1 = worksheet9.Cells[dtATADJ.Rows.Count + 6, 9];
                        Range writeRange1 = worksheet9.get_Range(start1, stop1);
                        writeRange1.Value2 = data1;


                        object[,] data2 = new object[dtATADJ.Rows.Count, 1];

                        for (int y = 0; y < dtATADJ.Rows.Count; y++)
                        {
                            for (int w = 0; w < 1; w++)
                            {
                                data2[y, w] = dtATADJ.Rows[y][noOfCol - 1];
                            }
                        }

                        // The last source column goes to column 10.
                        Range start2 = worksheet9.Cells[7, 10];
                        Range stop2 = worksheet9.Cells[dtATADJ.Rows.Count + 6, 10];
                        Range writeRange2 = worksheet9.get_Range(start2, stop2);
                        writeRange2.Value2 = data2;
                    }
                    #endregion

                    // Type.Missing fills the optional COM parameters so that Excel applies its own
                    // defaults for them.
                    object missing = Type.Missing;
                    // The filled workbook is written to sFileName with the xlShared access mode.
                    // Only the output path and the access mode are given explicitly.
                    workbook.SaveAs(outputFile, missing, missing, missing, missing, missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared, missing, missing, missing, missing, missing);
                    // Passing false closes without saving again, since SaveAs already wrote the
                    // file.
                    workbook.Close(false, missing, missing);
                }
                catch (Exception ex)
                {
                    // Any interop or data error stops the remaining sections. The workbook is then
                    // closed unsaved.
                    result = false;
                    // The inner try keeps a failing Close from hiding the original exception or
                    // skipping the log call below.
                    try { if (workbook != null) workbook.Close(false, Type.Missing, Type.Missing); } catch { }
                    // The message is prefixed and passed, with sLogFileName and true, to
                    // objBLG4.GSTR4UploadLogOpen.
                    objBLG4.GSTR4UploadLogOpen("Excel upload error : " + ex.Message, sLogFileName, true);
                }
                finally
                {
                    // Quit sits in its own try so that the releases below still run if Excel has
                    // already gone or refuses.
                    try { if (application != null) application.Quit(); } catch { }
                    // Each held reference is passed to ReleaseComObject, including ones still null
                    // because their section was skipped or never reached.
                    ReleaseComObject(application);
                    ReleaseComObject(workbooks);
                    ReleaseComObject(workbook);
                    ReleaseComObject(worksheet);
                    ReleaseComObject(worksheet1);
                    ReleaseComObject(worksheet3);
                    ReleaseComObject(worksheet4);
                    ReleaseComObject(worksheet5);
                    ReleaseComObject(worksheet6);
                    ReleaseComObject(worksheet7);
                    ReleaseComObject(worksheet9);
                    ReleaseComObject(range);
                    // Clearing the locals drops the last managed references, so the collections
                    // below can reclaim their wrappers.
                    application = null;
                    workbooks = null;
                    workbook = null;
                    worksheet = null;
                    worksheet1 = null;
                    worksheet3 = null;
                    worksheet4 = null;
                    worksheet5 = null;
                    worksheet6 = null;
                    worksheet7 = null;
                    worksheet9 = null;
                    range = null;
                    // The first collection queues unreachable COM wrappers for finalization.
                    // WaitForPendingFinalizers runs those finalizers, and the second collection
                    // reclaims the finalized wrappers. This lets the Excel process exit instead of
                    // staying alive.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            // The result is false only when the catch block ran.
            return result;
        }
    }
}

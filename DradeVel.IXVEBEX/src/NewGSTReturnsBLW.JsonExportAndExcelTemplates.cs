/*
 * Writes GST return data to files in two ways: JSON exports that build a timestamped path under
 * the user's temp folder and hand the data to a BLNewGSTReturn generator, and Excel exports that
 * open a ClosedXML template, copy DataTable cells into fixed sheets and rows, and save the result
 * under a new name. The JSON methods return the written path, or an empty string on no data,
 * generator failure or exception, and report problems through the ref error string and a log file.
 * The Excel methods return a bool instead. A reflection helper turns a typed list into a
 * DataTable, and a COM helper drops a wrapper's reference count to zero. The methods shown use no
 * instance fields.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using TelsaRix.Schema;

using System.Reflection;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns the path of the JSON file written for the Anx1 or Anx2 form chosen by sForm. It
        /// returns an empty string when the list is empty, the generator reports failure, sForm
        /// matches neither value, or an exception occurs. A null list makes Count() throw
        /// ArgumentNullException. The catch block turns that into strError plus an empty return.
        /// </summary>
        public string ExportNormalA1A2Json(List<Annexure1TableSummary> lstTableSummary,string sComapnyName,int iPrefPlaceofSupply,string sGSTIN,
            StatuatoryReturns objReturns, string sForm,ref string strError)
        {
            try
            {
                string sFilePath = string.Empty;

                // Count() here is the LINQ extension over the list. An empty list skips all folder
                // creation and goes straight to the error branch.
                if (lstTableSummary.Count() > 0)
                {
                    if (sForm == "Anx1")
                    {
                        // The folder tree is created step by step on first use: first the shared
                        // upload folder under the temp path, then a per-form subfolder.
                        String windowPath = Path.GetTempPath() + "New GSTReturns Upload";
                        if (!Directory.Exists(windowPath))
                        {
                            Directory.CreateDirectory(windowPath);
                        }
                        windowPath = windowPath + "\\Anx1 Json";
                        if (!Directory.Exists(windowPath))
                        {
                            Directory.CreateDirectory(windowPath);
                        }
                        // The name is the period text, then the current time as HHmmss, then the
                        // GSTIN. For example, period P at 14:05:09 for GSTIN G gives
                        // P_140509_G.json. Two exports of the same period and GSTIN within one
                        // second therefore resolve to the same path.
                        sFilePath = windowPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".json";
                        BLNewGSTReturn BLSHK = new BLNewGSTReturn();

                        // The Anx2 branch calls this same generator with 2 in place of this 1, so
                        // that argument is the only thing that tells the generator which form to
                        // write. A false result becomes an empty return, and strError is not set
                        // in that case.
                        bool blnComp = BLSHK.GenerateJsonForAnx1(sComapnyName, lstTableSummary, 1, iPrefPlaceofSupply, sGSTIN, sFilePath, objReturns.sRetPrd);
                        if (blnComp)
                            return sFilePath;
                        else
                            return "";
                    }

                    else if (sForm == "Anx2")
                    {
                        // The Anx2 branch adds one more folder level than Anx1: a per-run folder
                        // named from the current date and time.
                        String windowPath = Path.GetTempPath() + "New GSTReturns Upload";
                        if (!Directory.Exists(windowPath))
                        {
                            Directory.CreateDirectory(windowPath);
                        }
                        windowPath = windowPath + "\\Anx2 Json";
                        if (!Directory.Exists(windowPath))
                        {
                            Directory.CreateDirectory(windowPath);
                        }
                        // Produces ddMMyyyy_HHmmss. The "/" in a .NET format string is the
                        // culture's date separator, so the Replace only strips it where that
                        // separator is a slash.
                        var date = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + "_" + DateTime.Now.ToString("HHmmss");
                        windowPath = windowPath + "\\" + date;
                        if (!Directory.Exists(windowPath))
                        {
                            Directory.CreateDirectory(windowPath);
                        }

                        // DateTime.Now is read again here, so the HHmmss in the file name can
                        // differ from the one in the enclosing folder's name if the clock ticks
                        // past a second in between.
                        sFilePath = windowPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".json";
                        BLNewGSTReturn BLSHK = new BLNewGSTReturn();

                        bool blnComp = BLSHK.GenerateJsonForAnx1(sComapnyName, lstTableSummary, 2, iPrefPlaceofSupply, sGSTIN, sFilePath, objReturns.sRetPrd);
                        if (blnComp)
                            return sFilePath;
                        else
                            return "";
                    }
                }
                else
                {
                    // On an empty list sFilePath is still string.Empty, so the caller gets an
                    // empty path together with this message.
                    strError = "No data found to export.";
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportJson : " + strError);
                    return sFilePath;

                }
                // Reached only when the list has rows but sForm is neither "Anx1" nor "Anx2". It
                // returns the empty path without setting strError.
                return sFilePath;
            }
            catch (Exception ex)
            {
                // Any exception from directory creation or the generator ends up here. Only the
                // message is kept, both in strError and in the log line.
                strError = ex.Message;
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportJson : " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Same pattern as the Anx1/Anx2 export, with a single output folder and no form switch.
        /// The list and the GSTIN go to GenerateJsonForNormalPMT, and the file name follows the
        /// same period_HHmmss_GSTIN.json scheme.
        /// </summary>
        public string ExportNormalPMTJson(List<DGVGSTNormalForm> lstTableSummary, string sGSTIN,
           StatuatoryReturns objReturns, ref string strError)
        {
            try
            {
                string sFilePath = string.Empty;

                // An empty list is the only "no data" case detected here. A null list throws in
                // Count() and is reported through the catch block instead.
                if (lstTableSummary.Count() > 0)
                {
                    String windowPath = Path.GetTempPath() + "New GSTReturns Upload";
                    if (!Directory.Exists(windowPath))
                    {
                        Directory.CreateDirectory(windowPath);
                    }
                    windowPath = windowPath + "\\NormalPMT Json";
                    if (!Directory.Exists(windowPath))
                    {
                        Directory.CreateDirectory(windowPath);
                    }
                    sFilePath = windowPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".json";
                    BLNewGSTReturn BLSHK = new BLNewGSTReturn();

                    // Success is judged solely by the generator's bool. The path is returned only
                    // when it reports true.
                    bool blnComp = BLSHK.GenerateJsonForNormalPMT(lstTableSummary, sGSTIN, sFilePath, objReturns.sRetPrd);
                    if (blnComp)
                        return sFilePath;
                    else
                        return "";
                }
                else
                {
                    strError = "No data found to export.";
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportPMTJson : " + strError);
                    return sFilePath;

                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportPMTJson : " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Unlike the list-based exports, the only data check here is a null test. A non-null
        /// object with nothing in it is still passed to GenerateJsonForNormalRET and a file path is
        /// built for it.
        /// </summary>
        public string ExportNormalRET1Json(GSTNormalFormDataList objNormalFormData, string sGSTIN,
           StatuatoryReturns objReturns, ref string strError)
        {
            try
            {
                string sFilePath = string.Empty;

                if (objNormalFormData != null)
                {
                    String windowPath = Path.GetTempPath() + "New GSTReturns Upload";
                    if (!Directory.Exists(windowPath))
                    {
                        Directory.CreateDirectory(windowPath);
                    }
                    windowPath = windowPath + "\\NormalRET1 Json";
                    if (!Directory.Exists(windowPath))
                    {
                        Directory.CreateDirectory(windowPath);
                    }
                    // Uses the same naming scheme, so files of different return types are kept
                    // apart only by their separate subfolders.
                    sFilePath = windowPath + "\\" + objReturns.sMonthQuarterFY + "_" + DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".json";
                    BLNewGSTReturn BLSHK = new BLNewGSTReturn();

                    bool blnComp = BLSHK.GenerateJsonForNormalRET(objNormalFormData, sGSTIN, sFilePath, objReturns.sRetPrd);
                    if (blnComp)
                        return sFilePath;
                    else
                        return "";
                }
                else
                {
                    // Only a null argument reaches this branch. The returned path is string.Empty.
                    strError = "No data found to export.";
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportNormalRET1Json : " + strError);
                    return sFilePath;

                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : ExportNormalRET1Json : " + ex.Message);
                return string.Empty;
            }
        }


        /// <summary>
        /// Fills an Anx1 Excel template with ten DataTables, one per sheet from sheet 2 to sheet 11
        /// in parameter order, and saves it as sFileName. The template at ExcelPath is only read.
        /// Each table starts at row 3, column 1, so rows 1 and 2 of every sheet stay as in the
        /// template. An empty sFileName skips everything and still returns true. Any exception,
        /// such as a null table or a missing sheet, returns false after logging.
        /// </summary>
        public bool UploadDataToExcelAnx1Template(string ExcelPath, string sFileName, DataTable dtb2c, DataTable dtb2b,
          DataTable dtexp, DataTable dtsez, DataTable dtde, DataTable dtrev, DataTable dtimps, DataTable dtimpg, DataTable dtimpgsez, DataTable dtecom)
        {
            bool blnRetVal = true;

            if (!String.IsNullOrEmpty(sFileName))
            {
                try
                {
                    try
                    {
                        using (var wbooks = new XLWorkbook(ExcelPath))
                        {
                            // This row counter is reset to 3 before each sheet, so every table is
                            // written from the same starting row.
                            int rowintb2c = 3;
                            var wsheet = wbooks.Worksheet(2);
                            // Sheet cell = (3 + row index, 1 + column index). For example, table
                            // row 1, column 2 lands in cell (4, 3).
                            for (int eachRow = 0; eachRow < dtb2c.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtb2c.Columns.Count; eachcol++)
                                {
                                    // Every value is written as its ToString text, so a DBNull
                                    // becomes an empty string and numbers become text.
                                    wsheet.Cell(rowintb2c, i).Value = dtb2c.Rows[eachRow][eachcol].ToString();
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(3);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtb2b.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtb2b.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtb2b.Rows[eachRow][eachcol].ToString();
                                    // Table column 4 is cell column 5, because i always equals
                                    // eachcol + 1. Only that cell gets the dd-MM-yyyy display
                                    // format.
                                    if (eachcol == 4)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(4);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtexp.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtexp.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtexp.Rows[eachRow][eachcol].ToString();
                                    // This sheet has two date columns: table columns 2 and 7,
                                    // which are sheet columns 3 and 8.
                                    if (eachcol == 2 || eachcol == 7)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(5);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtsez.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtsez.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtsez.Rows[eachRow][eachcol].ToString();
                                    if (eachcol == 4)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(6);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtde.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtde.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtde.Rows[eachRow][eachcol].ToString();
                                    if (eachcol == 4)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(7);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtrev.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtrev.Columns.Count; eachcol++)
                                {
                                    // No column on this sheet gets a date format, so values show
                                    // exactly as their ToString text.
                                    wsheet.Cell(rowintb2c, i).Value = dtrev.Rows[eachRow][eachcol].ToString();
                                    i++;
                                }
                                rowintb2c++;
                            }

                            wsheet = wbooks.Worksheet(8);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtimps.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtimps.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtimps.Rows[eachRow][eachcol].ToString();
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(9);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtimpg.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtimpg.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtimpg.Rows[eachRow][eachcol].ToString();
                                    // Table column 3, which is sheet column 4, gets the date
                                    // format here.
                                    if (eachcol == 3)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }
                            wsheet = wbooks.Worksheet(10);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtimpgsez.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtimpgsez.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtimpgsez.Rows[eachRow][eachcol].ToString();
                                    // Table column 5, which is sheet column 6, gets the date
                                    // format here.
                                    if (eachcol == 5)
                                        wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    i++;
                                }
                                rowintb2c++;
                            }

                            wsheet = wbooks.Worksheet(11);
                            rowintb2c = 3;
                            for (int eachRow = 0; eachRow < dtecom.Rows.Count; eachRow++) // Fill content
                            {
                                int i = 1;
                                for (int eachcol = 0; eachcol < dtecom.Columns.Count; eachcol++)
                                {
                                    wsheet.Cell(rowintb2c, i).Value = dtecom.Rows[eachRow][eachcol].ToString();
                                    i++;
                                }
                                rowintb2c++;
                            }
                            using (var excelMemoryStream = new MemoryStream())
                            {
                                // Saving happens only after all ten sheets are filled, so an
                                // exception part-way leaves no output file from this call.
                                wbooks.SaveAs(sFileName);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is not rethrown. The caller sees only false, and the
                        // message goes to the log.
                        blnRetVal = false;
                        Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + " NewGSTReturnsBLW  UploadDataToExcelAnx1Template : " + e.Message);
                    }
                }
                finally
                {
                    // Runs after both success and failure, but only when a file name was supplied.
                    // It forces a full collection and waits for finalizers so that workbook
                    // resources are finalized before returning.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            return blnRetVal;
        }


        /// <summary>
        /// Fills sheet 2 of an Anx2 purchase template: header cells first, then data rows from row
        /// 6. When dtPurData has no rows, nothing is written or saved, yet the method still returns
        /// true. An exception returns false with its message in strError.
        /// </summary>
        public bool UploadDataToAnx2ExcelTemplate(string ExcelPath, string sFileName, DataTable dtPurData, string sGSTIN, StatuatoryReturns _Statuatoryreturns, ref string strError)
        {
            bool blnRetVal = true;

            if (!String.IsNullOrEmpty(sFileName))
            {
                try
                {
                    try
                    {
                        using (var wbooks = new XLWorkbook(ExcelPath))
                        {
                            // A null table throws here and is reported through the catch block. A
                            // table with zero rows skips the save entirely.
                            if (dtPurData.Rows.Count > 0)
                            {
                                var wsheet = wbooks.Worksheet(2);
                                // Header layout: the GSTIN goes in C1, the year in E1, the company
                                // name in C2 and the return period in E2.
                                wsheet.Cell(1, 3).Value = sGSTIN;
                                wsheet.Cell(1, 5).Value = _Statuatoryreturns.sYear;
                                wsheet.Cell(2, 3).Value = _Statuatoryreturns.Preferences.sCompanyName;
                                wsheet.Cell(2, 5).Value = _Statuatoryreturns.sMonthQuarterFY;
                                int rowintb2c = 6;
                                // The first pass copies all columns but the last five, one-to-one
                                // into sheet columns starting at 1. With 13 columns, for example,
                                // table columns 0 to 7 go to sheet columns 1 to 8.
                                var colCnt = dtPurData.Columns.Count;
                                for (int eachRow = 0; eachRow < dtPurData.Rows.Count; eachRow++) // Fill content
                                {
                                    int i = 1;
                                    for (int eachcol = 0; eachcol < colCnt - 5; eachcol++)
                                    {
                                        // The cell value here is the raw object, not its ToString
                                        // text as in the Anx1 method.
                                        wsheet.Cell(rowintb2c, i).Value = dtPurData.Rows[eachRow][eachcol];
                                        // Table column 5, which is sheet column 6, gets the
                                        // dd-MM-yyyy display format.
                                        if (eachcol == 5)
                                            wsheet.Cell(rowintb2c, i).Style.NumberFormat.Format = "dd-MM-yyyy";
                                        i++;
                                    }
                                    rowintb2c++;
                                }
                                // Each of the next four passes restarts at row 6 and copies one
                                // fixed table column into one fixed sheet column: 8 to 9, 9 to 10,
                                // 10 to 11 and 11 to 12. A table with fewer than 12 columns throws
                                // IndexOutOfRangeException and the method returns false.
                                rowintb2c = 6;
                                for (int eachRow = 0; eachRow < dtPurData.Rows.Count; eachRow++) // Fill content
                                {
                                    int i = 9;
                                    // This inner loop runs exactly once, and i is never
                                    // incremented, so each row writes a single cell.
                                    for (int eachcol = 0; eachcol < 1; eachcol++)
                                    {
                                        wsheet.Cell(rowintb2c, i).Value = dtPurData.Rows[eachRow][8];
                                    }
                                    rowintb2c++;
                                }
                                rowintb2c = 6;
                                for (int eachRow = 0; eachRow < dtPurData.Rows.Count; eachRow++) // Fill content
                                {
                                    int i = 10;
                                    for (int eachcol = 0; eachcol < 1; eachcol++)
                                    {
                                        wsheet.Cell(rowintb2c, i).Value = dtPurData.Rows[eachRow][9];
                                    }
                                    rowintb2c++;
                                }
                                rowintb2c = 6;
                                for (int eachRow = 0; eachRow < dtPurData.Rows.Count; eachRow++) // Fill content
                                {
                                    int i = 11;
                                    for (int eachcol = 0; eachcol < 1; eachcol++)
                                    {
                                        wsheet.Cell(rowintb2c, i).Value = dtPurData.Rows[eachRow][10];
                                    }
                                    rowintb2c++;
                                }
                                rowintb2c = 6;
                                for (int eachRow = 0; eachRow < dtPurData.Rows.Count; eachRow++) // Fill content
                                {
                                    int i = 12;
                                    for (int eachcol = 0; eachcol < 1; eachcol++)
                                    {
                                        wsheet.Cell(rowintb2c, i).Value = dtPurData.Rows[eachRow][11];
                                    }
                                    rowintb2c++;
                                }
                                using (var excelMemoryStream = new MemoryStream())
                                {
                                    // Saved under sFileName. The template file at ExcelPath is not
                                    // overwritten.
                                    wbooks.SaveAs(sFileName);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Unlike the Anx1 template method, nothing is logged here. The message is
                        // returned only through strError.
                        blnRetVal = false;
                        strError = e.Message.ToString();
                    }
                }
                finally
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            return blnRetVal;
        }

        /// <summary>
        /// Builds a DataTable named after T, with one column per public instance property and one
        /// row per item. An empty list yields the columns and no rows. A null list throws when the
        /// foreach starts.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {

            //Create the Data Table with the Same Name of the Class

            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties by using Reflection   

            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // The columns follow the order in which GetProperties returns the properties. Rows are
            // built from the same Props array, so each value lines up with its column.
            foreach (PropertyInfo prop in Props)
            {

                //Defining type of data column gives proper data table

                var type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType);

                //Setting column names as Property names

                dataTable.Columns.Add(prop.Name, type);

            }

            // Each item becomes one row. Values are read by reflection in column order and added
            // as one object array.
            foreach (T item in items)

            {

                // The array length equals the column count, which Rows.Add requires for a
                // positional fill.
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

        /// <summary>
        /// Calls Marshal.ReleaseComObject repeatedly until the runtime callable wrapper's reference
        /// count reaches zero, so every reference held through it is released, not just one. Any
        /// exception is swallowed, for example when the argument is null or is not a COM object.
        /// </summary>
        public void ReleaseComObject(Object reference)

        {
            try
            {
                while (Marshal.ReleaseComObject(reference) > 0) { }

            }
            catch { }
        }
    }
}

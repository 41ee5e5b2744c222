/*
 * Fills a spreadsheet template through Excel COM automation. It opens the template, writes a GSTIN
 * and a shortened year string on the second sheet, and writes figures from the list sections of a
 * LstGSTR9A into fixed cells on sheets three to six. It then saves a copy under a new name in
 * shared mode, quits Excel and releases every COM reference it took. The two upload methods follow
 * the same cell layout and differ in a few loop bounds and field choices. The export methods build
 * timestamped paths under the temp folder and hand them to a fill routine. They return a file
 * path, an empty string, or, in one case, an error message. ReleaseComObject is the cleanup step
 * shared by both interop fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DradeVel.DataStructs;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {

        /// <summary>
        /// Returns true when sFileName is empty, because nothing is attempted then. Otherwise it
        /// returns true only if every cell write and the save finish without an exception. On
        /// failure it returns false, puts the exception message in strError and writes a log line.
        /// ExcelPath is only read, and the result is written to sFileName, so the template itself
        /// stays unchanged.
        /// </summary>
        public bool UploadDataToExcelTemplate(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, string ExcelPath, string sFileName, string FromDate, string Todate, LstGSTR9A lstGSTR9, ref string strError)
        {
            bool IsSuccess = true;
            if (!string.IsNullOrEmpty(sFileName))
            {
                Microsoft.Office.Interop.Excel.Application excel = null;
                Microsoft.Office.Interop.Excel.Workbooks workBooks = null;
                Microsoft.Office.Interop.Excel._Workbook workBook = null;
                Microsoft.Office.Interop.Excel._Worksheet workSheet = null;
                Microsoft.Office.Interop.Excel.Range range = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetB2B = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetB2CL = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetCDNUR = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetHSN = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheet = null;

                try
                {
                    string FileName = sFileName;
                    // The object is created from a fixed CLSID and cast to the interop Application
                    // interface, so the cast throws if that class is not registered as this type.
                    excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    // Zero removes the ODBC query time limit, and turning Interactive off blocks
                    // keyboard and mouse input while cells are being written.
                    excel.ODBCTimeout = 0;
                    excel.Interactive = false;
                    int i = 0;
                    System.Threading.Thread.Sleep(10);
                    workBooks = excel.Workbooks;
                    string sFilePath = ExcelPath;
                    // The template is opened by its own path. The filled copy reaches the target
                    // name only through SaveAs below.
                    workBook = workBooks.Open(sFilePath);

                    worksheetB2B = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[2];
                    worksheetB2B.Cells[6, 2] = sPrefGSTIN;

                    // The year must contain a dash with at least four characters after it. For
                    // example, "2019-2020" splits into "2019" and "2020", and Substring(2, 2)
                    // gives "20", so the cell receives "2019-20". A year without a dash throws,
                    // which is caught and gives false.
                    string[] arrYears = sYear.Split(new Char[] { '-' });
                    worksheetB2B.Cells[6, 3] = arrYears[0] + "-" + arrYears[1].Substring(2,2);

                    worksheetB2CL = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[3];
                    // Row 8 is the default target row when the first entry's rate does not pick
                    // another one.
                    i = 8;
                    for (int a = 0; a < lstGSTR9.gvPTII6.Count - 1; a++)
                    {
                        if (a == 0)
                        {
                            // Only the first character of the rate text chooses the row: rate 5
                            // gives "5" and row 10, rate 2 gives row 9, and 12 or 18 both give "1"
                            // and row 8. Any other leading digit leaves i at 8. A non-digit first
                            // character throws a FormatException, and so does an empty rate string
                            // (from Substring).
                            int j = Convert.ToInt32(Convert.ToString(lstGSTR9.gvPTII6[a].Rate).Substring(0, 1));
                            switch (j)
                            {
                                case 1:
                                    i = 8;
                                    break;
                                case 2:
                                    i = 9;
                                    break;
                                case 5:
                                    i = 10;
                                    break;
                            }
                        }
                        else
                        {
                            // Every entry after the first goes to row 11, so each one overwrites
                            // the one before and the last written value stays.
                            i = 11;
                        }
                        // The turnover is written as its string form here, while the monthly
                        // variant converts it to a decimal first.
                        worksheetB2CL.Cells[i, 5] = Convert.ToString(lstGSTR9.gvPTII6[a].Turnover);
                    }

                    // Rows start at 16 and follow the list index, so entry a lands on row 16 + a
                    // in columns 4 to 8.
                    i = 16;
                    for (int a = 0; a < lstGSTR9.gvPTII7.Count - 1; a++)
                    {
                        worksheetB2CL.Cells[i + a, 4] = lstGSTR9.gvPTII7[a].TaxableValue;
                        // Row 18 (index 2) leaves columns 5 and 6 untouched, so any template
                        // content in those two cells stays.
                        if (i + a != 18)
                        {
                            worksheetB2CL.Cells[i + a, 5] = lstGSTR9.gvPTII7[a].CGST;
                            worksheetB2CL.Cells[i + a, 6] = lstGSTR9.gvPTII7[a].SGST;
                        }
                        worksheetB2CL.Cells[i + a, 7] = lstGSTR9.gvPTII7[a].IGST;
                        worksheetB2CL.Cells[i + a, 8] = lstGSTR9.gvPTII7[a].Cess;                        
                    }

                    // The first entry fills all five columns of row 22. Every later entry writes
                    // row 23 in columns 4, 7 and 8 only, each overwriting the previous one.
                    for (int a = 0; a < lstGSTR9.gvPTII8.Count; a++)
                    {
                        if (a == 0)
                        {
                            worksheetB2CL.Cells[22, 4] = lstGSTR9.gvPTII8[a].TaxableValue;
                            worksheetB2CL.Cells[22, 5] = lstGSTR9.gvPTII8[a].CGST;
                            worksheetB2CL.Cells[22, 6] = lstGSTR9.gvPTII8[a].SGST;
                            worksheetB2CL.Cells[22, 7] = lstGSTR9.gvPTII8[a].IGST;
                            worksheetB2CL.Cells[22, 8] = lstGSTR9.gvPTII8[a].Cess;
                        }
                        else 
                        {
                            worksheetB2CL.Cells[23, 4] = lstGSTR9.gvPTII8[a].TaxableValue;
                            worksheetB2CL.Cells[23, 7] = lstGSTR9.gvPTII8[a].IGST;
                            worksheetB2CL.Cells[23, 8] = lstGSTR9.gvPTII8[a].Cess;
                        }
                    }

                    // Sheet 4 takes one value per entry in column 4, from row 7 downward.
                    worksheetCDNUR = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[4];
                    i = 7;
                    for (int a = 0; a < lstGSTR9.gvPTIII9.Count - 1; a++)
                    {                        
                        worksheetCDNUR.Cells[i + a, 4] = lstGSTR9.gvPTIII9[a].TaxPayable;                        
                    }

                    // Entries map to rows 7 + a. Columns 4 to 6 are written for each entry, and
                    // columns 7 and 8 only for indexes 1 and 3, which are rows 8 and 10.
                    worksheetHSN = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[5];
                    i = 7;
                    for (int a = 0; a < lstGSTR9.gvPTIV.Count; a++)
                    {
                        worksheetHSN.Cells[i + a, 4] = lstGSTR9.gvPTIV[a].Turnover;
                        worksheetHSN.Cells[i + a, 5] = lstGSTR9.gvPTIV[a].CGST;
                        worksheetHSN.Cells[i + a, 6] = lstGSTR9.gvPTIV[a].SGST;
                        if (a == 1 || a == 3)
                        {
                            worksheetHSN.Cells[i + a, 7] = lstGSTR9.gvPTIV[a].IGST;
                            worksheetHSN.Cells[i + a, 8] = lstGSTR9.gvPTIV[a].Cess;
                        }
                    }

                    // On sheet 5, rows from 15 take the payable amount in column 4 and the paid
                    // amount in column 6. Column 5 is left as the template has it.
                    i = 15;
                    for (int a = 0; a < lstGSTR9.gvPT14.Count; a++)
                    {
                        worksheetHSN.Cells[i + a, 4] = lstGSTR9.gvPT14[a].TaxPayable;                        
                        worksheetHSN.Cells[i + a, 6] = lstGSTR9.gvPT14[a].Paid;
                    }

                    // Sheet 6 is shared by the next two loops, which use separate row blocks
                    // starting at 8 and 18.
                    worksheet = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[6];
                    i = 8;
                    for (int a = 0; a < lstGSTR9.gvPT15.Count - 1; a++)
                    {
                        worksheet.Cells[i + a, 4] = lstGSTR9.gvPT15[a].CGST;
                        worksheet.Cells[i + a, 5] = lstGSTR9.gvPT15[a].SGST;
                        worksheet.Cells[i + a, 6] = lstGSTR9.gvPT15[a].IGST;
                        worksheet.Cells[i + a, 7] = lstGSTR9.gvPT15[a].Cess;
                        // Interest, penalty and late fee go only on rows 12 and 13, which are
                        // indexes 4 and 5 since rows start at 8.
                        if (i+a == 12 || i+a == 13)
                        {
                            worksheet.Cells[i + a, 8] = lstGSTR9.gvPT15[a].Interest;
                            worksheet.Cells[i + a, 9] = lstGSTR9.gvPT15[a].Penalty;
                            worksheet.Cells[i + a, 10] = lstGSTR9.gvPT15[a].latefeeOthers;
                        }
                    }

                    i = 18;
                    for (int a = 0; a < lstGSTR9.gvPT16.Count; a++)
                    {
                        worksheet.Cells[i + a, 4] = lstGSTR9.gvPT16[a].CGST;
                        worksheet.Cells[i + a, 5] = lstGSTR9.gvPT16[a].SGST;
                        worksheet.Cells[i + a, 6] = lstGSTR9.gvPT16[a].IGST;
                        worksheet.Cells[i + a, 7] = lstGSTR9.gvPT16[a].Cess;
                    }
                   
                    object missing = System.Reflection.Missing.Value;
                    // Missing.Value leaves each optional SaveAs argument at Excel's default. Only
                    // the target name and the shared access mode are set.
                    workBook.SaveAs(FileName, missing, missing, missing, missing, missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared, missing, missing, missing, missing, missing);
                    // The workbook has just been saved, so closing with false discards nothing
                    // that was not already written to FileName.
                    workBook.Close(false, missing, missing);
                    excel.Interactive = true;
                }
                catch (Exception ex)
                {
                    // The message reaches the caller through the ref parameter and is also
                    // appended to the shared log file with a timestamp.
                    strError = ex.Message.ToString();
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] UploadDataToExcelTemplate :" + ex.Message.ToString());
                    IsSuccess = false;
                }
                finally
                {
                    // Alerts are switched off so Quit cannot stop on a prompt. The empty catch
                    // covers an Excel instance that is already gone or was never created.
                    try { if (excel != null) { excel.DisplayAlerts = false; excel.Quit(); } } catch { }
                    // Each reference is released whether or not it was ever assigned.
                    // ReleaseComObject absorbs the exception raised for a null reference.
                    ReleaseComObject(excel);
                    ReleaseComObject(workBooks);
                    ReleaseComObject(workBook);
                    ReleaseComObject(workSheet);
                    ReleaseComObject(range);
                    ReleaseComObject(worksheetB2B);
                    ReleaseComObject(worksheetB2CL);
                    ReleaseComObject(worksheetCDNUR);
                    ReleaseComObject(worksheetHSN);
                    ReleaseComObject(worksheet);
                    excel = null;
                    workBooks = null;
                    workBook = null;
                    workSheet = null;
                    range = null;
                    // Collecting, waiting for finalizers and collecting again finalizes any
                    // runtime callable wrappers that are still alive, so their COM references are
                    // dropped as well.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }

            }
            return IsSuccess;
        }

        /// <summary>
        /// Returns the path of the created .xlsx when it exists afterwards. It returns an empty
        /// string when no monthly data is loaded or no file appears, and the exception message text
        /// when anything throws, so callers get all three kinds of string.
        /// </summary>
        public string ExportToExcelMonthly(int iCompanyId, string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, LstGSTR9A lstGSTR9A, int foptMultyEntiyTag, int iCompoundingTaxpayer, int iRateofTax, int prefPOS, 
                                              string FromDate, string Todate)
        {
            string strFile = string.Empty;
            try
            {
                string sYearExcel = sYear.Replace(" ", "_");
                string strLogFileSeparate = "GSTR9AUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";

                // Path.GetTempPath ends with a directory separator, so plain concatenation gives a
                // folder inside the temp directory. The folder is created on first use.
                string sBasePath = Path.GetTempPath() + "GSTR9 Upload";
                if (!Directory.Exists(sBasePath))
                {
                    Directory.CreateDirectory(sBasePath);
                }
                // For example, year "2019 20", time 14:05:09 and GSTIN G give
                // "2019_20_140509_G.xlsx". Two calls in the same second with the same year and
                // GSTIN produce the same name.
                string sExcelFile = sBasePath + "\\" + sYearExcel + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";

                // The monthly data is loaded first. A null result skips the fill, and the method
                // returns an empty string.
                GSTR9ADataListM gt = GetGSTR9AMonthlyData(iCompanyId, sYear, foptMultyEntiyTag, iCompoundingTaxpayer, iRateofTax, prefPOS);
                if (gt != null)
                {
                    // The fill routine returns the path it wrote, which replaces the planned path
                    // before the existence check.
                    sExcelFile = UploadDataToExcelTemplateMonthlyClosedXml(sYear, sPrefGSTIN, sLegalNameCompanyName, fAggregateTurnOverLFY, sExcelFile, FromDate, Todate, gt, lstGSTR9A);

                    if (File.Exists(sExcelFile))
                    {
                        strFile = sExcelFile;
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExportToExcelMonthly :" + ex.Message);
                // The exception text is returned in place of a path, after it is logged.
                return ex.Message;
            }
            return strFile;
        }

        /// <summary>
        /// The incoming sFileName value is ignored and replaced by a generated path. An empty
        /// string comes back when the template folder or file is missing under the application's
        /// base directory.
        /// </summary>
        public string ExportToExcelMonthlyExcelTemplate(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, string sFileName, string FromDate, string Todate, GSTR9ADataListM lstData, LstGSTR9A lstGSTR9A)
        {
            string sExFileName = string.Empty;
            sFileName = string.Empty;
            bool bIsNewExcelFormat = false;
            try
            {
                string sYearExcel = sYear.Replace(" ", "_");
                string strLogFileSeparate = "GSTR9AUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                string sDocPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
                string sMakeTemplatePath = sDocPath + "GST Template";
                if (System.IO.Directory.Exists(sMakeTemplatePath))
                {
                    // The template is looked up in a fixed folder beside the running application's
                    // base directory.
                    string sExTemplatePath = sMakeTemplatePath + "\\GSTR_9a_Offline_Utility.xlsm";

                    if (File.Exists(sExTemplatePath))
                    {
                        List<string> arrFileName = new List<string>();

                        string sBasePath = Path.GetTempPath() + "GSTR9A Upload";
                        if (!Directory.Exists(sBasePath))
                        {
                            Directory.CreateDirectory(sBasePath);
                        }
                        // bIsNewExcelFormat stays false here, so the extension is always "xlsm",
                        // which matches the macro-enabled template.
                        sFileName = sBasePath + "\\" + sYearExcel + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + "." + (bIsNewExcelFormat == false ? "xlsm" : "xlsx");
                        arrFileName.Add(sFileName);

                        if (lstData != null)
                        {
                            // The boolean result is not checked, so the generated path is returned
                            // whether or not the fill saved a file. When lstData is null, the path
                            // is returned without any file being written.
                            UploadDataToExcelTemplateMonthly(sYear, sPrefGSTIN, sLegalNameCompanyName, sExTemplatePath, sFileName, FromDate, Todate, lstData, lstGSTR9A);
                        }
                    }
                }
                // This path comes back even when the fill was skipped.
                return sFileName;

            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExportToExcelMonthlyExcelTemplate :" + ex.Message.ToString());
                // sExFileName is still empty here, so an exception yields an empty string after
                // logging.
                return sExFileName;
            }
        }

        /// <summary>
        /// Uses the same sheet layout and cleanup as UploadDataToExcelTemplate. The rate-row loop
        /// and the sheet 6 loop cover every entry, and sheet 5 takes Payable instead of TaxPayable.
        /// Failures only set the result to false: nothing is logged and no message is passed back.
        /// </summary>
        public bool UploadDataToExcelTemplateMonthly(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, string ExcelPath, string sFileName, string FromDate, string Todate, GSTR9ADataListM lstData, LstGSTR9A lstGSTR9)
        {
            bool IsSuccess = true;
            // An empty target name skips all work and returns true.
            if (!string.IsNullOrEmpty(sFileName))
            {
                Microsoft.Office.Interop.Excel.Application excel = null;
                Microsoft.Office.Interop.Excel.Workbooks workBooks = null;
                Microsoft.Office.Interop.Excel._Workbook workBook = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetB2B = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetB2CL = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetCDNUR = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheetHSN = null;
                Microsoft.Office.Interop.Excel._Worksheet worksheet = null;

                try
                {
                    string FileName = sFileName;
                    bool IsRelease = true;
                    excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    excel.ODBCTimeout = 0;
                    excel.Interactive = false;
                    System.Threading.Thread.Sleep(10);
                    workBooks = excel.Workbooks;
                    string sFilePath = ExcelPath;
                    workBook = workBooks.Open(sFilePath);

                    worksheetB2B = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[2];
                    worksheetB2B.Cells[6, 2] = sPrefGSTIN;
                    string[] arrYears = sYear.Split(new Char[] { '-' });
                    // The same year rule applies: "2019-2020" becomes "2019-20", and a year
                    // without a dash ends in false.
                    worksheetB2B.Cells[6, 3] = arrYears[0] + "-" + arrYears[1].Substring(2, 2);

                    worksheetB2CL = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[3];
                    int i = 8;
                    for (int a = 0; a < lstGSTR9.gvPTII6.Count; a++)
                    {
                        if (a == 0)
                        {
                            // The first rate character picks row 8, 9 or 10 for "1", "2" or "5".
                            // Other digits leave row 8, and a non-digit or empty rate throws.
                            int j = Convert.ToInt32(Convert.ToString(lstGSTR9.gvPTII6[a].Rate).Substring(0, 1));
                            switch (j)
                            {
                                case 1:
                                    i = 8;
                                    break;
                                case 2:
                                    i = 9;
                                    break;
                                case 5:
                                    i = 10;
                                    break;
                            }
                        }
                        else
                        {
                            i = 11;
                        }
                        // The turnover is converted to a decimal from its invariant text, so a
                        // fractional value such as "1250.50" keeps its fraction.
                        worksheetB2CL.Cells[i, 5] = Convert.ToDecimal(Convert.ToString(lstGSTR9.gvPTII6[a].Turnover), System.Globalization.CultureInfo.InvariantCulture);
                    }

                    i = 16;
                    for (int a = 0; a < lstGSTR9.gvPTII7.Count - 1; a++)
                    {
                        worksheetB2CL.Cells[i + a, 4] = lstGSTR9.gvPTII7[a].TaxableValue;
                        if (i + a != 18)
                        {
                            worksheetB2CL.Cells[i + a, 5] = lstGSTR9.gvPTII7[a].CGST;
                            worksheetB2CL.Cells[i + a, 6] = lstGSTR9.gvPTII7[a].SGST;
                        }
                        worksheetB2CL.Cells[i + a, 7] = lstGSTR9.gvPTII7[a].IGST;
                        worksheetB2CL.Cells[i + a, 8] = lstGSTR9.gvPTII7[a].Cess;
                    }

                    for (int a = 0; a < lstGSTR9.gvPTII8.Count; a++)
                    {
                        if (a == 0)
                        {
                            worksheetB2CL.Cells[22, 4] = lstGSTR9.gvPTII8[a].TaxableValue;
                            worksheetB2CL.Cells[22, 5] = lstGSTR9.gvPTII8[a].CGST;
                            worksheetB2CL.Cells[22, 6] = lstGSTR9.gvPTII8[a].SGST;
                            worksheetB2CL.Cells[22, 7] = lstGSTR9.gvPTII8[a].IGST;
                            worksheetB2CL.Cells[22, 8] = lstGSTR9.gvPTII8[a].Cess;
                        }
                        else
                        {
                            worksheetB2CL.Cells[23, 4] = lstGSTR9.gvPTII8[a].TaxableValue;
                            worksheetB2CL.Cells[23, 7] = lstGSTR9.gvPTII8[a].IGST;
                            worksheetB2CL.Cells[23, 8] = lstGSTR9.gvPTII8[a].Cess;
                        }
                    }

                    worksheetCDNUR = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[4];
                    i = 7;
                    for (int a = 0; a < lstGSTR9.gvPTIII9.Count - 1; a++)
                    {
                        worksheetCDNUR.Cells[i + a, 4] = lstGSTR9.gvPTIII9[a].TaxPayable;
                    }

                    worksheetHSN = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[5];
                    i = 7;
                    for (int a = 0; a < lstGSTR9.gvPTIV.Count; a++)
                    {
                        worksheetHSN.Cells[i + a, 4] = lstGSTR9.gvPTIV[a].Turnover;
                        worksheetHSN.Cells[i + a, 5] = lstGSTR9.gvPTIV[a].CGST;
                        worksheetHSN.Cells[i + a, 6] = lstGSTR9.gvPTIV[a].SGST;
                        if (a == 1 || a == 3)
                        {
                            worksheetHSN.Cells[i + a, 7] = lstGSTR9.gvPTIV[a].IGST;
                            worksheetHSN.Cells[i + a, 8] = lstGSTR9.gvPTIV[a].Cess;
                        }
                    }

                    i = 15;
                    for (int a = 0; a < lstGSTR9.gvPT14.Count; a++)
                    {
                        // Column 4 takes Payable in this variant, and column 6 takes Paid as
                        // before.
                        worksheetHSN.Cells[i + a, 4] = lstGSTR9.gvPT14[a].Payable;                        
                        worksheetHSN.Cells[i + a, 6] = lstGSTR9.gvPT14[a].Paid;
                    }

                    worksheet = (Microsoft.Office.Interop.Excel._Worksheet)workBook.Sheets[6];
                    i = 8;
                    // Unlike the first upload, this loop runs through the final entry as well.
                    // Indexes 4 and 5, which are rows 12 and 13, also receive columns 8 to 10.
                    for (int a = 0; a < lstGSTR9.gvPT15.Count; a++)
                    {
                        worksheet.Cells[i + a, 4] = lstGSTR9.gvPT15[a].CGST;
                        worksheet.Cells[i + a, 5] = lstGSTR9.gvPT15[a].SGST;
                        worksheet.Cells[i + a, 6] = lstGSTR9.gvPT15[a].IGST;
                        worksheet.Cells[i + a, 7] = lstGSTR9.gvPT15[a].Cess;
                        if (i + a == 12 || i + a == 13)
                        {
                            worksheet.Cells[i + a, 8] = lstGSTR9.gvPT15[a].Interest;
                            worksheet.Cells[i + a, 9] = lstGSTR9.gvPT15[a].Penalty;
                            worksheet.Cells[i + a, 10] = lstGSTR9.gvPT15[a].latefeeOthers;
                        }
                    }
                    i = 18;
                    for (int a = 0; a < lstGSTR9.gvPT16.Count; a++)
                    {
                        worksheet.Cells[i + a, 4] = lstGSTR9.gvPT16[a].CGST;
                        worksheet.Cells[i + a, 5] = lstGSTR9.gvPT16[a].SGST;
                        worksheet.Cells[i + a, 6] = lstGSTR9.gvPT16[a].IGST;
                        worksheet.Cells[i + a, 7] = lstGSTR9.gvPT16[a].Cess;
                    }

                    object missing = System.Reflection.Missing.Value;
                    workBook.SaveAs(FileName, missing, missing, missing, missing, missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared, missing, missing, missing, missing, missing);
                    workBook.Close(false, missing, missing);
                    excel.Interactive = true;
                }
                catch (Exception)
                {
                    // The exception is discarded, so the caller sees only the false result.
                    IsSuccess = false;
                }
                finally
                {
                    // Alerts are off so Quit cannot stop on a prompt. Any failure while quitting
                    // is ignored so the releases below still run.
                    try { if (excel != null) { excel.DisplayAlerts = false; excel.Quit(); } } catch { }
                    ReleaseComObject(excel);
                    ReleaseComObject(workBooks);
                    ReleaseComObject(workBook);
                    ReleaseComObject(worksheetB2CL);
                    ReleaseComObject(worksheetCDNUR);
                    ReleaseComObject(worksheetHSN);
                    ReleaseComObject(worksheet);
                    excel = null;
                    workBooks = null;
                    workBook = null;
                    worksheetB2CL = null;
                    worksheetCDNUR = null;
                    worksheetHSN = null;
                    worksheet = null;
                    // The double collection around WaitForPendingFinalizers makes sure finalized
                    // wrappers release their COM references before the method returns.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }

            }
            return IsSuccess;
        }

        /// <summary>
        /// Releases a runtime callable wrapper until its reference count reaches zero, so one call
        /// undoes every increment on that wrapper.
        /// </summary>
        public void ReleaseComObject(object reference)
        {
            // Marshal.ReleaseComObject throws for null or non-COM arguments, and the empty catch
            // lets callers pass references that were never assigned.
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(reference) > 0) ;
            }
            catch 
            {                
            }
        }
    }
}

/*
 * Fills GSTR9 return data into Excel workbooks and hands back the path of the written file. Each
 * export entry point builds a file name in a folder, either "GSTR9 Upload" under the user's temp
 * path or a folder the caller gives. It passes that name and the data lists to a yearly or monthly
 * ClosedXML writer in this partial class, and returns the path only when the writer reports
 * success and the file exists. UploadDataToExcelTemplate does similar work through Excel
 * automation: it opens a workbook and writes each list at fixed rows, inserting rows only for the
 * two tables holding HSNCode items. ConvertToList maps DataTable rows onto objects by matching
 * column names to property names.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Data.SqlClient;
using System.Runtime.Remoting;
using DradeVel.IXVEBEX;

namespace DradeVel.IXVEBEX
{
    #region GSTR9W
    public partial class GSTR9W
    {
        /// <summary>
        /// Builds one new T per row and sets every public property whose name matches a column name
        /// exactly; List.Contains compares case-sensitively here. Properties with no matching
        /// column keep their default values, and an empty table gives an empty list. T needs a
        /// public parameterless constructor for Activator.CreateInstance, or the call throws.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            var columnNames = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var properties = typeof(T).GetProperties();
            return dt.AsEnumerable().Select(row =>
            {
                var objT = Activator.CreateInstance<T>();
                foreach (var pro in properties)
                {

                    if (columnNames.Contains(pro.Name))
                    {
                        // objT.GetType() is the runtime type of the new instance, so p is the
                        // property of that type with the same name, and its property type drives
                        // the conversion below.
                        var p = objT.GetType().GetProperty(pro.Name);
                        // Convert.ChangeType does not handle Nullable<> types, so a value bound for
                        // a property such as int? is converted to the underlying type. A null bound
                        // for a non-nullable value type property throws.
                        pro.SetValue(objT, row[pro.Name] == DBNull.Value ? null : Convert.ChangeType(row[pro.Name], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
                    }
                }
                return objT;
            }).ToList();
        }
        /// <summary>
        /// Writes the yearly workbook to the temp folder and returns its full path. It returns an
        /// empty string when the writer reports false or no file was produced. When anything
        /// throws, it returns the exception message, so the caller gets a path, empty text or error
        /// text through the same string.
        /// </summary>
        public string ExportToExcel(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, LstGSTR9 lstGSTR9)
        {
            string sTempFile = string.Empty;
            try
            {
                // Spaces in the year text become underscores so the year can form part of the file
                // name.
                string sYearFolderDate = sYear.Replace(" ", "_");

                string sLogName = "GSTR9Upload_" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";


                string sUploadFinalPath = string.Empty;
                // Path.GetTempPath returns a path ending in a directory separator, so the folder
                // name is appended without one. The folder is created on first use and reused
                // after that.
                string sUploadFolderPathCommon = System.IO.Path.GetTempPath() + @"GSTR9 Upload";
                if (!System.IO.Directory.Exists(sUploadFolderPathCommon))
                {
                    System.IO.Directory.CreateDirectory(sUploadFolderPathCommon);
                }
                // The file name joins the year, the time of day to the second and the GSTIN; at
                // 14:05:09 the middle part is "140509". Two exports for the same year and GSTIN
                // within one second get the same path.
                sUploadFinalPath = sUploadFolderPathCommon + @"\" + sYearFolderDate + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";

                bool bGSTR9DataFile = UploadDataToExcelTemplateYearlyClosedXml(sYear, sPrefGSTIN, sLegalNameCompanyName, sUploadFinalPath, lstGSTR9);
                // Success needs both a true result from the writer and an existing file; a true
                // result without a file still leaves the empty string.
                if (bGSTR9DataFile)
                {
                    if (System.IO.File.Exists(sUploadFinalPath))
                    {
                        sTempFile = sUploadFinalPath;
                    }
                }
            }
            catch (Exception ex)
            {

                // The error is logged to NorvaRaBL.log and its message is returned in place of a
                // path.
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] ExportToExcel :" + ex.Message);
                return ex.Message;
            }
            return sTempFile;
        }


        /// <summary>
        /// Follows the same flow as ExportToExcel but uses caller-given folders. The export only
        /// runs when the template folder exists and holds Yearly_Excel_GSTR9.xlsx, and the output
        /// folder is created when missing. When either check fails, the returned string is whatever
        /// objBLG9.GSTR9UploadLog returns for the message and the log name built here.
        /// </summary>
        public string ExportToExcelServerPath(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, LstGSTR9 lstGSTR9, string sTemplateServerPath, string sUploadFileServerPath)
        {
            string sTempFile = string.Empty;
            try
            {
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString()+" [GSTR9W] ExportToExcelServerPath : In Excel upload"  + sTemplateServerPath + "--"+  sUploadFileServerPath);
                string sYearFolderDate = sYear.Replace(" ", "_");
                string sLogName = "GSTR9Upload_" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";

                string sTemplateForlderPath = sTemplateServerPath;
                string sTemplateFinalpath = string.Empty;
                if (System.IO.Directory.Exists(sTemplateForlderPath))
                {
                    sTemplateFinalpath = sTemplateForlderPath + @"\" + "Yearly_Excel_GSTR9.xlsx";
                    FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString()+" [GSTR9W] ExportToExcelServerPath : In Excel upload" + sTemplateFinalpath);
                    if (System.IO.File.Exists(sTemplateFinalpath))
                    {
                        string sUploadFinalPath = string.Empty;
                        string sUploadFolderPathCommon = sUploadFileServerPath;
                        if (!System.IO.Directory.Exists(sUploadFolderPathCommon))
                        {
                            System.IO.Directory.CreateDirectory(sUploadFolderPathCommon);
                        }
                        sUploadFinalPath = sUploadFolderPathCommon + @"\" + sYearFolderDate + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                        FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] ExportToExcelServerPath : In Excel upload" + sUploadFinalPath);

                        // The writer is given only the output path; the template file checked
                        // above gates this call but is not passed to it.
                        bool bGSTR9DataFile = UploadDataToExcelTemplateYearlyClosedXml(sYear, sPrefGSTIN, sLegalNameCompanyName, sUploadFinalPath, lstGSTR9);
                        if (bGSTR9DataFile)
                        {
                            if (System.IO.File.Exists(sUploadFinalPath))
                            {
                                sTempFile = sUploadFinalPath;
                            }
                        }
                    }
                    else
                    {
                        sTempFile = objBLG9.GSTR9UploadLog("GSTR9 upload template file(Yearly_Excel_GSTR9.xlsx) does not exists in GST Template folder.", sLogName);
                    }
                }
                else
                {
                    sTempFile = objBLG9.GSTR9UploadLog("GST Template folder does not exists in focus folder.", sLogName);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9AW] ExportToExcel :" + ex.Message);
                return ex.Message;
            }
            return sTempFile;
        }

        /// <summary>
        /// Writes the yearly data through Excel automation: it opens the workbook at ExcelPath,
        /// fills sheet 1 and saves the result under sFileName. A null or empty sFileName skips all
        /// of this and still returns true, while any exception is logged and returns false.
        /// Creating the Application object starts an Excel instance through COM, so Excel must be
        /// installed.
        /// </summary>
        public bool UploadDataToExcelTemplate(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, string ExcelPath, string sFileName, LstGSTR9 lstGSTR9)
        {
            bool bReturnValue = true;
            if (!String.IsNullOrEmpty(sFileName))
            {
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] UploadDataToExcelTemplate :" + sFileName);
                Excel.Application objApp = null;
                Excel.Workbooks wbks = null;
                Excel::_Workbook objWrkBook = null;
                Excel::_Worksheet objSheet = null;
                Excel::Range rng = null;
                int iRow = 0;
                int iTempRow = 0;
                try
                {
                    string sTemplateFile = sFileName;
                    objApp = new Excel.Application();
                    objApp.ODBCTimeout = 0;
                    // Setting Interactive to false blocks user input to this Excel instance while
                    // cells are written; both the success path and the catch set it back to true.
                    objApp.Interactive = false;
                    System.Threading.Thread.Sleep(10);
                    wbks = objApp.Workbooks as Excel.Workbooks;
                    // The workbook loaded from ExcelPath is later saved under sFileName and then
                    // closed with SaveChanges false.
                    objWrkBook = wbks.Open(ExcelPath);
                    FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] UploadDataToExcelTemplate : Starts");
                    objSheet = (Excel::_Worksheet)objWrkBook.Sheets[1];

                    // Header cells D8, D9 and D10 take the year, the GSTIN and the legal name.
                    objSheet.Cells[8, 4] = sYear;
                    objSheet.Cells[9, 4] = sPrefGSTIN;
                    objSheet.Cells[10, 4] = sLegalNameCompanyName;
                    #region Table4
                    // Each fixed table writes list item i to its start row plus i; for example,
                    // the third item of gvPTII4 goes to row 18, columns G to K. No rows are
                    // inserted for these tables, so a longer list writes into whatever rows
                    // follow. These lists are read without a null check, so a null one throws and
                    // the method returns false through the catch.
                    for (int i = 0; i < lstGSTR9.gvPTII4.Count; i++)
                    {
                        objSheet.Cells[16 + i, 7] = Convert.ToString(lstGSTR9.gvPTII4[i].TaxableValue);
                        objSheet.Cells[16 + i, 8] = Convert.ToString(lstGSTR9.gvPTII4[i].CGST);
                        objSheet.Cells[16 + i, 9] = Convert.ToString(lstGSTR9.gvPTII4[i].SGST);
                        objSheet.Cells[16 + i, 10] = Convert.ToString(lstGSTR9.gvPTII4[i].IGST);
                        objSheet.Cells[16 + i, 11] = Convert.ToString(lstGSTR9.gvPTII4[i].Cess);
                    }
                    #endregion
                    #region Table5
                    for (int i = 0; i < lstGSTR9.gvPTII5.Count; i++)
                    {
                        objSheet.Cells[33 + i, 7] = Convert.ToString(lstGSTR9.gvPTII5[i].TaxableValue);
                        objSheet.Cells[33 + i, 8] = Convert.ToString(lstGSTR9.gvPTII5[i].CGST);
                        objSheet.Cells[33 + i, 9] = Convert.ToString(lstGSTR9.gvPTII5[i].SGST);
                        objSheet.Cells[33 + i, 10] = Convert.ToString(lstGSTR9.gvPTII5[i].IGST);
                        objSheet.Cells[33 + i, 11] = Convert.ToString(lstGSTR9.gvPTII5[i].Cess);
                    }
                    #endregion
                    #region Table6
                    // Tables 6 to 8 start at column H and carry only the four tax amounts, with no
                    // taxable value column.
                    for (int i = 0; i < lstGSTR9.gvPTIII6.Count; i++)
                    {
                        objSheet.Cells[51 + i, 8] = Convert.ToString(lstGSTR9.gvPTIII6[i].CGST);
                        objSheet.Cells[51 + i, 9] = Convert.ToString(lstGSTR9.gvPTIII6[i].SGST);
                        objSheet.Cells[51 + i, 10] = Convert.ToString(lstGSTR9.gvPTIII6[i].IGST);
                        objSheet.Cells[51 + i, 11] = Convert.ToString(lstGSTR9.gvPTIII6[i].Cess);
                    }
                    #endregion
                    #region Table7
                    for (int i = 0; i < lstGSTR9.gvPTIII7.Count; i++)
                    {
                        objSheet.Cells[76 + i, 8] = Convert.ToString(lstGSTR9.gvPTIII7[i].CGST);
                        objSheet.Cells[76 + i, 9] = Convert.ToString(lstGSTR9.gvPTIII7[i].SGST);
                        objSheet.Cells[76 + i, 10] = Convert.ToString(lstGSTR9.gvPTIII7[i].IGST);
                        objSheet.Cells[76 + i, 11] = Convert.ToString(lstGSTR9.gvPTIII7[i].Cess);


                    }
                    #endregion
                    #region Table8
                    for (int i = 0; i < lstGSTR9.gvPTIII8.Count; i++)
                    {
                        objSheet.Cells[89 + i, 8] = Convert.ToString(lstGSTR9.gvPTIII8[i].CGST);
                        objSheet.Cells[89 + i, 9] = Convert.ToString(lstGSTR9.gvPTIII8[i].SGST);
                        objSheet.Cells[89 + i, 10] = Convert.ToString(lstGSTR9.gvPTIII8[i].IGST);
                        objSheet.Cells[89 + i, 11] = Convert.ToString(lstGSTR9.gvPTIII8[i].Cess);
                    }
                    #endregion
                    #region Table9
                    // Table 9 runs from column G to L: tax payable and paid through cash, then the
                    // four tax heads.
                    for (int i = 0; i < lstGSTR9.gvPTIV9.Count; i++)
                    {
                        objSheet.Cells[103 + i, 7] = Convert.ToString(lstGSTR9.gvPTIV9[i].TaxPayable);
                        objSheet.Cells[103 + i, 8] = Convert.ToString(lstGSTR9.gvPTIV9[i].Paidthroughcash);
                        objSheet.Cells[103 + i, 9] = Convert.ToString(lstGSTR9.gvPTIV9[i].CGST);
                        objSheet.Cells[103 + i, 10] = Convert.ToString(lstGSTR9.gvPTIV9[i].SGST);
                        objSheet.Cells[103 + i, 11] = Convert.ToString(lstGSTR9.gvPTIV9[i].IGST);
                        objSheet.Cells[103 + i, 12] = Convert.ToString(lstGSTR9.gvPTIV9[i].Cess);
                    }
                    #endregion
                    #region Table10
                    for (int i = 0; i < lstGSTR9.gvPTV10.Count; i++)
                    {
                        objSheet.Cells[113 + i, 7] = Convert.ToString(lstGSTR9.gvPTV10[i].TaxableValue);
                        objSheet.Cells[113 + i, 8] = Convert.ToString(lstGSTR9.gvPTV10[i].CGST);
                        objSheet.Cells[113 + i, 9] = Convert.ToString(lstGSTR9.gvPTV10[i].SGST);
                        objSheet.Cells[113 + i, 10] = Convert.ToString(lstGSTR9.gvPTV10[i].IGST);
                        objSheet.Cells[113 + i, 11] = Convert.ToString(lstGSTR9.gvPTV10[i].Cess);
                    }
                    #endregion
                    #region Table11
                    for (int i = 0; i < lstGSTR9.gvPTV14.Count; i++)
                    {
                        objSheet.Cells[119 + i, 7] = Convert.ToString(lstGSTR9.gvPTV14[i].Payable);
                        objSheet.Cells[119 + i, 9] = Convert.ToString(lstGSTR9.gvPTV14[i].Paid);
                    }
                    #endregion
                    #region Table12
                    // Table 12 runs from column G to M, adding interest, penalty and late fee
                    // after the four tax heads.
                    for (int i = 0; i < lstGSTR9.gvPTVI15.Count; i++)
                    {
                        objSheet.Cells[128 + i, 7] = Convert.ToString(lstGSTR9.gvPTVI15[i].CGST);
                        objSheet.Cells[128 + i, 8] = Convert.ToString(lstGSTR9.gvPTVI15[i].SGST);
                        objSheet.Cells[128 + i, 9] = Convert.ToString(lstGSTR9.gvPTVI15[i].IGST);
                        objSheet.Cells[128 + i, 10] = Convert.ToString(lstGSTR9.gvPTVI15[i].Cess);
                        objSheet.Cells[128 + i, 11] = Convert.ToString(lstGSTR9.gvPTVI15[i].Interest);
                        objSheet.Cells[128 + i, 12] = Convert.ToString(lstGSTR9.gvPTVI15[i].Penalty);
                        objSheet.Cells[128 + i, 13] = Convert.ToString(lstGSTR9.gvPTVI15[i].latefeeOthers);
                    }
                    #endregion
                    #region Table13
                    for (int i = 0; i < lstGSTR9.gvPTVI16.Count; i++)
                    {

                        objSheet.Cells[138 + i, 7] = Convert.ToString(lstGSTR9.gvPTVI16[i].TaxableValue);
                        objSheet.Cells[138 + i, 8] = Convert.ToString(lstGSTR9.gvPTVI16[i].CGST);
                        objSheet.Cells[138 + i, 9] = Convert.ToString(lstGSTR9.gvPTVI16[i].SGST);
                        objSheet.Cells[138 + i, 10] = Convert.ToString(lstGSTR9.gvPTVI16[i].IGST);
                        objSheet.Cells[138 + i, 11] = Convert.ToString(lstGSTR9.gvPTVI16[i].Cess);
                    }
                    #endregion
                    #region Table14
                    // iRow is the first data row of the first HSNCode table and iTempRow its last
                    // reserved row, 146, the third of three. iTempRow is what positions all the
                    // later tables.
                    iRow = 144;
                    iTempRow = 146;
                    // A null gvPTVI17 skips this table and leaves iTempRow at 146, so the next
                    // table is placed as if three rows were used.
                    if (lstGSTR9.gvPTVI17 != null)
                    {
                        Excel.Range rngInsert;

                        rngInsert = objSheet.get_Range("A146", Type.Missing);
                        // The code reserves three rows for this table, and each item beyond three
                        // inserts a full row at A146, pushing everything below down by one. Trace
                        // with 5 items: two rows are inserted and iTempRow ends at 144 + 1 + 3 =
                        // 148, the last data row.
                        if (lstGSTR9.gvPTVI17.Count > 3)
                        {
                            for (int i = 0; i < lstGSTR9.gvPTVI17.Count - 3; i++)
                            {
                                rngInsert.EntireRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, Type.Missing);
                                iTempRow = iRow + i + 3;
                            }
                        }
                        // Items fill columns B to J from row 144 downward, across the reserved and
                        // inserted rows.
                        for (int i = 0; i < lstGSTR9.gvPTVI17.Count; i++)
                        {
                            objSheet.Cells[iRow + i, 2] = Convert.ToString(lstGSTR9.gvPTVI17[i].HSNCode);
                            objSheet.Cells[iRow + i, 3] = Convert.ToString(lstGSTR9.gvPTVI17[i].UQC);
                            objSheet.Cells[iRow + i, 4] = Convert.ToString(lstGSTR9.gvPTVI17[i].TotalQuantity);
                            objSheet.Cells[iRow + i, 5] = Convert.ToString(lstGSTR9.gvPTVI17[i].TaxableValue);
                            objSheet.Cells[iRow + i, 6] = Convert.ToString(lstGSTR9.gvPTVI17[i].RateofTax);
                            objSheet.Cells[iRow + i, 7] = Convert.ToString(lstGSTR9.gvPTVI17[i].CGST);
                            objSheet.Cells[iRow + i, 8] = Convert.ToString(lstGSTR9.gvPTVI17[i].SGST);
                            objSheet.Cells[iRow + i, 9] = Convert.ToString(lstGSTR9.gvPTVI17[i].IGST);
                            objSheet.Cells[iRow + i, 10] = Convert.ToString(lstGSTR9.gvPTVI17[i].Cess);
                        }
                    }
                    #endregion
                    #region Table15
                    // The second HSNCode table starts four rows after the first table's last row:
                    // row 150 when the first had three or fewer items, or 152 when it had five.
                    // iTempRow again marks its third reserved row, and that is where extra rows
                    // are inserted.
                    iRow = iTempRow + 4;
                    iTempRow = iRow + 2;
                    if (lstGSTR9.gvPTVI18 != null)
                    {
                        Excel.Range rngInsert;

                        rngInsert = objSheet.get_Range("A" + (iRow + 2).ToString(), Type.Missing);
                        if (lstGSTR9.gvPTVI18.Count > 3)
                        {
                            for (int i = 0; i < lstGSTR9.gvPTVI18.Count - 3; i++)
                            {
                                rngInsert.EntireRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, Type.Missing);
                                // As above, iTempRow ends on the last data row when more than
                                // three items cause inserts.
                                iTempRow = iRow + i + 3;
                            }
                        }
                        for (int i = 0; i < lstGSTR9.gvPTVI18.Count; i++)
                        {
                            objSheet.Cells[iRow + i, 2] = Convert.ToString(lstGSTR9.gvPTVI18[i].HSNCode);
                            objSheet.Cells[iRow + i, 3] = Convert.ToString(lstGSTR9.gvPTVI18[i].UQC);
                            objSheet.Cells[iRow + i, 4] = Convert.ToString(lstGSTR9.gvPTVI18[i].TotalQuantity);
                            objSheet.Cells[iRow + i, 5] = Convert.ToString(lstGSTR9.gvPTVI18[i].TaxableValue);
                            objSheet.Cells[iRow + i, 6] = Convert.ToString(lstGSTR9.gvPTVI18[i].RateofTax);
                            objSheet.Cells[iRow + i, 7] = Convert.ToString(lstGSTR9.gvPTVI18[i].CGST);
                            objSheet.Cells[iRow + i, 8] = Convert.ToString(lstGSTR9.gvPTVI18[i].SGST);
                            objSheet.Cells[iRow + i, 9] = Convert.ToString(lstGSTR9.gvPTVI18[i].IGST);
                            objSheet.Cells[iRow + i, 10] = Convert.ToString(lstGSTR9.gvPTVI18[i].Cess);
                        }
                    }
                    #endregion
                    #region Table16
                    iRow = iTempRow + 4;
                    for (int i = 0; i < lstGSTR9.gvPTVI19.Count; i++)
                    {
                        objSheet.Cells[iRow + i, 7] = Convert.ToString(lstGSTR9.gvPTVI19[i].Payable);
                        objSheet.Cells[iRow + i, 9] = Convert.ToString(lstGSTR9.gvPTVI19[i].Paid);
                    }
                    #endregion
                    object misValue = System.Reflection.Missing.Value;
                    // The filled workbook is saved to sFileName in shared access mode before it is
                    // closed.
                    objWrkBook.SaveAs(sTemplateFile, misValue, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlShared,
                                      misValue, misValue, misValue, misValue, misValue);
                    // Close with SaveChanges false does not write again, because the save above
                    // has already happened.
                    objWrkBook.Close(false, misValue, misValue);
                    objApp.Interactive = true;
                }
                catch (Exception ex)
                {
                    // On failure the workbook is closed without saving and Interactive is
                    // restored. Errors during this cleanup are ignored so they do not replace the
                    // original failure, which reaches the caller only as false.
                    FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] UploadDataToExcelTemplate :" + ex.Message);
                    bReturnValue = false;
                    try
                    {
                        if (objWrkBook != null)
                        {
                            objWrkBook.Close(false, Type.Missing, Type.Missing);
                        }
                        if (objApp != null)
                        {
                            objApp.Interactive = true;
                        }
                    }
                    catch { }
                }
                finally
                {
                    // Quit ends the Excel instance started above on both success and failure; a
                    // failure to quit is ignored.
                    if (objApp != null)
                    {
                        try { objApp.Quit(); } catch { }
                    }

                    // The Excel COM objects are released through these variables before the
                    // references are cleared below.
                    ReleaseComObject(objApp);
                    ReleaseComObject(wbks);
                    ReleaseComObject(objWrkBook);

                    ReleaseComObject(objSheet);

                    ReleaseComObject(rng);

                    // for safety, explicitly clear references
                    objApp = null;
                    wbks = null;

                    objWrkBook = null;
                    objSheet = null;
                    rng = null;
                    

                    // Collecting twice around WaitForPendingFinalizers lets COM wrappers that are
                    // no longer referenced be finalized, so the Excel process started here can
                    // exit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            // Also true when sFileName was empty and nothing was written.
            return bReturnValue;
        }

        /// <summary>
        /// Monthly counterpart of ExportToExcel. It uses the same temp folder and file name pattern
        /// and passes the month-level data and the totals to the monthly ClosedXML writer. The
        /// result is the file path, an empty string, or the exception message.
        /// </summary>
        public string ExportToExcelMonthly(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, GSTR9DataListM lstData, LstGSTR9 lstTotalGSTR9)
        {
            string sTempFile = string.Empty;
            try
            {
                string sYearFolderDate = sYear.Replace(" ", "_");

                string sLogName = "GSTR9Upload_" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";
                string sFolderPath = System.IO.Path.GetTempPath() + @"GSTR9 Upload";
                if (!System.IO.Directory.Exists(sFolderPath))
                {
                    System.IO.Directory.CreateDirectory(sFolderPath);
                }
                string sUploadFinalPath = string.Empty;
                sUploadFinalPath = sFolderPath + @"\" + sYearFolderDate + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                bool bGSTR9DataFile = UploadDataToExcelTemplateMonthlyClosedXml(sYear, sPrefGSTIN, sLegalNameCompanyName, sUploadFinalPath, lstData, lstTotalGSTR9);
                if (bGSTR9DataFile)
                {
                    if (System.IO.File.Exists(sUploadFinalPath))
                    {
                        sTempFile = sUploadFinalPath;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [GSTR9W] ExportToExcelMonthly :" + ex.Message);
                return ex.Message;
            }
            return sTempFile;
        }



    }
    #endregion
}

/*
 * Fills an Excel workbook template with a year's monthly tax figures through COM automation, and
 * separately writes a prepared return as a JSON file under the temp folder.
 * UploadDataToExcelTemplateMonthly opens the template and writes three header cells. It then walks
 * fixed sections: each takes twelve month keys from objBLGen.GetMonthFromApr, picks the first
 * record per month from the matching list in lstData, and writes its lstG9 rows into a column
 * block that moves right by a fixed step per month. The two HSN sections first insert sheet rows
 * to fit the longest month, and carry their row positions from one section to the next in x and y.
 * ExportToJSON builds the payload with PrepareJSONData, serialises it through objBLG9 and returns
 * a file path or an error text.
 */
using System;
using System.IO;
using System.Reflection;
using DradeVel.BL;
using DradeVel.DataStructs;
using Microsoft.Office.Interop.Excel;
using Focus.Common.DataStructs;
using System.Linq;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR9;
using Excel = Microsoft.Office.Interop.Excel;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        /// <summary>
        /// Returns true when sFileName is empty (nothing is done) or when every step succeeds; any
        /// exception thrown while filling or saving is caught and turns the result to false. The
        /// template at ExcelPath is only read, because the output goes to sFileName through SaveAs.
        /// </summary>
        public bool UploadDataToExcelTemplateMonthly(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, string ExcelPath, string sFileName, GSTR9DataListM lstData)
        {
            bool bOK = true; ;
            // Chooses between two template row layouts; it is set true here and never changed, so
            // every section uses the first of its two row offsets.
            bool Is2023092920 = true;
            if (!string.IsNullOrEmpty(sFileName))
            {
                Microsoft.Office.Interop.Excel.Application oExcel = null;
                Microsoft.Office.Interop.Excel.Workbooks oWorkBooks = null;
                Microsoft.Office.Interop.Excel._Workbook oWorkBook = null;
                Microsoft.Office.Interop.Excel._Worksheet oWorkSheet = null;
                Microsoft.Office.Interop.Excel.Range oCell = null;

                // x and y change meaning: in the monthly sections x is a column offset per month,
                // while in the HSN sections x is the first data row and y a row used for
                // inserting; yCell is the column offset for HSN months.
                int x = 0, y = 0, yCell = 0;
                int iMaxRows = 0;
                try
                {
                    string fileName = sFileName;

                    int rowIndex = 0;

                    oExcel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                    oExcel.ODBCTimeout = 0;
                    // Interactive is turned off while the sheet is driven and set back to true
                    // only after a successful save.
                    oExcel.Interactive = false;
                    System.Threading.Thread.Sleep(10);
                    oWorkBooks = oExcel.Workbooks;
                    string oTemplatePath = ExcelPath;
                    // All optional Open arguments are passed as Missing.Value so Excel uses its
                    // defaults.
                    oWorkBook = oWorkBooks.Open(oTemplatePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                    // Header values go to D8, D9 and D10 (row, column order in Cells).
                    oWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWorkBook.Sheets[1];
                    oWorkSheet.Cells[8, 4] = sYear;
                    oWorkSheet.Cells[9, 4] = sPrefGSTIN;
                    oWorkSheet.Cells[10, 4] = sLegalNameCompanyName;

                    #region 4.1

                    // With the offset 17, the 14 rows of this section land on rows 17 to 30.
                    rowIndex = (Is2023092920 ? 17 : 16);
                    x = 0;

                    if (lstData.lst4 != null)
                    {
                        // iMonth 4 to 15 gives twelve month keys; a month with no record is
                        // skipped but x still advances, so its column block stays blank and later
                        // months keep their place.
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst4.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Only the first record of a month is used, and its lstG9 must
                                // hold at least 14 entries; a shorter list throws, which ends in
                                // the catch and makes the method return false.
                                for (int jRows = 0; jRows < 14; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 7] = lstMonthR9[0].lstG9[jRows].TaxableValue;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 8] = lstMonthR9[0].lstG9[jRows].CGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 9] = lstMonthR9[0].lstG9[jRows].SGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 10] = lstMonthR9[0].lstG9[jRows].IGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 11] = lstMonthR9[0].lstG9[jRows].Cess;
                                }
                            }
                            // Five columns per month: month k (counting from 0) fills columns 7+5k
                            // to 11+5k, e.g. the third month fills columns 17 to 21.
                            x = x + 5;
                        }
                    }

                    #endregion 4.1

                    #region 5.1

                    rowIndex = (Is2023092920 ? 35 : 33);
                    x = 0;

                    if (lstData.lst5 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst5.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Same layout as the 4.1 block, starting at row 35 and needing 14
                                // lstG9 entries per month.
                                for (int jRows = 0; jRows < 14; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 7] = lstMonthR9[0].lstG9[jRows].TaxableValue;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 8] = lstMonthR9[0].lstG9[jRows].CGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 9] = lstMonthR9[0].lstG9[jRows].SGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 10] = lstMonthR9[0].lstG9[jRows].IGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 11] = lstMonthR9[0].lstG9[jRows].Cess;
                                }
                            }
                            x = x + 5;
                        }
                    }

                    #endregion 5.1

                    #region 6.1E

                    rowIndex = (Is2023092920 ? 54 : 51);
                    x = 0;

                    if (lstData.lst6 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst6.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // This section writes only the four tax columns (8 to 11) and no
                                // taxable value, for 22 rows starting at row 54.
                                for (int jRows = 0; jRows < 22; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 8] = lstMonthR9[0].lstG9[jRows].CGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 9] = lstMonthR9[0].lstG9[jRows].SGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 10] = lstMonthR9[0].lstG9[jRows].IGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 11] = lstMonthR9[0].lstG9[jRows].Cess;
                                }
                            }
                            // Step of four columns per month: month k fills columns 8+4k to 11+4k,
                            // e.g. the second month fills 12 to 15.
                            x = x + 4;
                        }
                    }

                    #endregion 6.1E

                    #region 6.2

                    rowIndex = (Is2023092920 ? 80 : 76);
                    x = 0;

                    if (lstData.lst7 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst7.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Ten rows from row 80, with the same four-column, step-four
                                // layout as the 6.1E block.
                                for (int jRows = 0; jRows < 10; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 8] = lstMonthR9[0].lstG9[jRows].CGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 9] = lstMonthR9[0].lstG9[jRows].SGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 10] = lstMonthR9[0].lstG9[jRows].IGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 11] = lstMonthR9[0].lstG9[jRows].Cess;
                                }
                            }
                            x = x + 4;
                        }
                    }

                    #endregion 6.2

                    #region 7.1

                    rowIndex = (Is2023092920 ? 94 : 89);
                    x = 0;

                    if (lstData.lst8 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst8.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Eleven rows from row 94, same four-column layout.
                                for (int jRows = 0; jRows < 11; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 8] = lstMonthR9[0].lstG9[jRows].CGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 9] = lstMonthR9[0].lstG9[jRows].SGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 10] = lstMonthR9[0].lstG9[jRows].IGST;
                                    oWorkSheet.Cells[rowIndex + jRows, x + 11] = lstMonthR9[0].lstG9[jRows].Cess;
                                }
                            }
                            x = x + 4;
                        }
                    }

                    #endregion 7.1

                    #region 8.1

                    rowIndex = (Is2023092920 ? 109 : 103);
                    x = 0;

                    if (lstData.lst9 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst9.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Only TaxPayable is written, four rows from row 109, into column
                                // 7+6k for month k, so month blocks are six columns apart.
                                for (int jRows = 0; jRows < 4; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 7] = lstMonthR9[0].lstG9[jRows].TaxPayable;
                                }
                            }
                            x = x + 6;
                        }
                    }

                    #endregion 8.1

                    #region 16.2

                    rowIndex = (Is2023092920 ? 147 : 138);
                    x = 0;

                    if (lstData.lst16 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lst16.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Only TaxableValue is written, three rows from row 147, into
                                // column 7+5k for month k.
                                for (int jRows = 0; jRows < 3; jRows++)
                                {
                                    oWorkSheet.Cells[rowIndex + jRows, x + 7] = lstMonthR9[0].lstG9[jRows].TaxableValue;
                                }
                            }
                            x = x + 5;
                        }
                    }

                    #endregion 16.2
                    #region 17.1
                    // From here x is the first HSN data row and y the row where extra rows are
                    // inserted, both taken from the layout flag.
                    if(!Is2023092920)
                    {
                        x = 144;
                        y = 146;
                    }
                    else
                    {
                        x = 154;
                        y = 156;
                    }

                    iMaxRows = 0;
                    if (lstData.lstHSNOutward != null)
                    for (int iMonth = 4; iMonth < 16; iMonth++)
                    {
                        var sMonth = objBLGen.GetMonthFromApr(iMonth);
                        var lstMonthR9 = lstData.lstHSNOutward.Where(r => r.sMonth == sMonth).ToList();
                        if (lstMonthR9.Count > 0)
                        {
                            // iMaxRows ends as the largest lstG9 count among the months that have
                            // a record; it stays 0 when the list is null or no month matches.
                            iMaxRows = iMaxRows < lstMonthR9[0].lstG9.Count ? lstMonthR9[0].lstG9.Count : iMaxRows;
                        }
                    }
                    oCell = oWorkSheet.get_Range("A" + y, Type.Missing);

                    // The template area is treated as holding three rows, so only the excess
                    // beyond three is inserted, pushing the rows below down.
                    if ((iMaxRows - 3) > 0)
                    {
                        for (int j = 0; j < (iMaxRows - 3); j++)
                        {
                            oCell.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            // After the loop y equals x + iMaxRows - 1, e.g. x 154 and iMaxRows 5
                            // give y 158; with no insert y stays at 156.
                            y = x + j + 3;
                        }
                    }

                    yCell = 0;
                    if(lstData.lstHSNOutward != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lstHSNOutward.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {
                                // Each month writes all its lstG9 rows from row x down, into nine
                                // columns yCell+2 to yCell+10.
                                for (int j = 0; j < lstMonthR9[0].lstG9.Count; j++)
                                {
                                    oWorkSheet.Cells[x + j, yCell + 2] = lstMonthR9[0].lstG9[j].HSNCode;
                                    oWorkSheet.Cells[x + j, yCell + 3] = lstMonthR9[0].lstG9[j].UQC;
                                    oWorkSheet.Cells[x + j, yCell + 4] = lstMonthR9[0].lstG9[j].TotalQuantity;
                                    oWorkSheet.Cells[x + j, yCell + 5] = lstMonthR9[0].lstG9[j].TaxableValue;
                                    oWorkSheet.Cells[x + j, yCell + 6] = lstMonthR9[0].lstG9[j].RateofTax;
                                    oWorkSheet.Cells[x + j, yCell + 7] = lstMonthR9[0].lstG9[j].CGST;
                                    oWorkSheet.Cells[x + j, yCell + 8] = lstMonthR9[0].lstG9[j].SGST;
                                    oWorkSheet.Cells[x + j, yCell + 9] = lstMonthR9[0].lstG9[j].IGST;                                    
                                    oWorkSheet.Cells[x + j, yCell + 10] = lstMonthR9[0].lstG9[j].Cess;
                                }
                            }
                            // Nine columns per month: month k fills columns 2+9k to 10+9k, e.g.
                            // the second month fills 11 to 19.
                            yCell = yCell + 9;
                        }
                    }
                    #endregion

                    #region 17.2

                    // The inward section's start row follows the outward section's end: with y
                    // 156, x becomes 161 and rows are inserted at 163; with y 158, x becomes 163.
                    x = y + 5;
                    y = x + 2;
                    oCell = oWorkSheet.get_Range("A" + (x + 2), Type.Missing);
                    iMaxRows = 0;
                    if (lstData.lstHSNInward != null)
                    for (int iMonth = 4; iMonth < 16; iMonth++)
                    {
                        var sMonth = objBLGen.GetMonthFromApr(iMonth);
                        var lstMonthR9 = lstData.lstHSNInward.Where(r => r.sMonth == sMonth).ToList();
                        if (lstMonthR9.Count > 0)
                        {
                            iMaxRows = iMaxRows < lstMonthR9[0].lstG9.Count ? lstMonthR9[0].lstG9.Count : iMaxRows;
                        }
                    }
                    // Same sizing rule as the outward block: rows are inserted only for the excess
                    // of the longest month over three.
                    if ((iMaxRows - 3) > 0)
                    {
                        for (int j = 0; j < (iMaxRows - 3); j++)
                        {
                            oCell.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            y = x + j + 3;
                        }
                    }

                    yCell = 0;
                    if(lstData.lstHSNInward != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            var sMonth = objBLGen.GetMonthFromApr(iMonth);
                            var lstMonthR9 = lstData.lstHSNInward.Where(r => r.sMonth == sMonth).ToList();
                            if (lstMonthR9.Count > 0)
                            {

                                // Rows are written from x with the same nine-column-per-month
                                // layout as the outward HSN block.
                                for (int j = 0; j < lstMonthR9[0].lstG9.Count; j++)
                                {

                                    oWorkSheet.Cells[x + j, yCell + 2] = lstMonthR9[0].lstG9[j].HSNCode;
                                    oWorkSheet.Cells[x + j, yCell + 3] = lstMonthR9[0].lstG9[j].UQC;
                                    oWorkSheet.Cells[x + j, yCell + 4] = lstMonthR9[0].lstG9[j].TotalQuantity;
                                    oWorkSheet.Cells[x + j, yCell + 5] = lstMonthR9[0].lstG9[j].TaxableValue;
                                    oWorkSheet.Cells[x + j, yCell + 6] = lstMonthR9[0].lstG9[j].RateofTax;
                                    oWorkSheet.Cells[x + j, yCell + 7] = lstMonthR9[0].lstG9[j].CGST;
                                    oWorkSheet.Cells[x + j, yCell + 8] = lstMonthR9[0].lstG9[j].SGST;
                                    oWorkSheet.Cells[x + j, yCell + 9] = lstMonthR9[0].lstG9[j].IGST;
                                    oWorkSheet.Cells[x + j, yCell + 10] = lstMonthR9[0].lstG9[j].Cess;
                                }
                            }
                            yCell = yCell + 9;
                        }
                    }

                    #endregion 17.2
                    object misValue = System.Reflection.Missing.Value;

                    // Saves a copy under sFileName in shared access mode; the Close(false) that
                    // follows then discards nothing further, since the content is already saved.
                    oWorkBook.SaveAs(fileName, misValue, misValue, misValue, misValue, misValue, XlSaveAsAccessMode.xlShared, misValue, misValue, misValue, misValue, misValue);

                    oWorkBook.Close(false, misValue, misValue);
                    oExcel.Interactive = true;

                }
                catch (Exception e)
                {
                    bOK = false;
                }
                finally
                {
                    // DisplayAlerts is turned off before Quit so Excel does not raise a prompt; a
                    // failure here is ignored so the release steps still run.
                    try
                    {
                        if (oExcel != null)
                        {
                            oExcel.DisplayAlerts = false;
                            oExcel.Quit();
                        }
                    }
                    catch { }
                    // Each held reference is released even when it was never assigned;
                    // ReleaseComObject ignores the resulting exception.
                    ReleaseComObject(oExcel);
                    ReleaseComObject(oWorkBooks);
                    ReleaseComObject(oWorkBook);
                    ReleaseComObject(oWorkSheet);
                    ReleaseComObject(oCell);
                    oExcel = null;
                    oWorkBooks = null;
                    oWorkBook = null;
                    oWorkSheet = null;
                    oCell = null;
                    // Collecting, waiting for finalizers and collecting again lets runtime
                    // wrappers for COM objects not released above (such as cell ranges from Cells)
                    // be finalised, so the COM server can exit.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
            }
            return bOK;
        }

        /// <summary>
        /// Calls Marshal.ReleaseComObject until the reference count reaches zero; a null or non-COM
        /// argument throws and the exception is swallowed.
        /// </summary>
        public void ReleaseComObject(object reference)
        {
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(reference) > 0)
                {
                }

            }
            catch { }
        }

        /// <summary>
        /// Returns the created .json path on success, the exception text from objBLG9 when it
        /// produces no JSON (with sError copied into sJSONErrorMSg), an empty string when
        /// PrepareJSONData gives null, or the exception message when anything throws.
        /// </summary>
        public string ExportToJSON(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, LstGSTR9 lstGSTR9, ref string sJSONErrorMSg)
        {
            string sCreatedFilePath = string.Empty;
            try
            {
                string fileName = sYear.Replace(" ", "_").Replace("-", "_");
                // sYear must contain a "-", otherwise fyear[1] throws and the catch returns its
                // message; e.g. "2023-24" gives fileName "2023_24" and sEndFYear "24".
                var fyear = sYear.Split(new string[] { "-" }, StringSplitOptions.None);
                var sStrFYear = fyear[0];
                var sEndFYear = fyear[1];

                Save_GSTR9 objSaveGSTR9_JSON = PrepareJSONData(lstGSTR9);

                if (objSaveGSTR9_JSON != null)
                {
                    objSaveGSTR9_JSON.gstin = sPrefGSTIN;
                    // The period is "03" followed by the part after the dash, e.g. "0324" for
                    // "2023-24".
                    objSaveGSTR9_JSON.fp = "03" + sEndFYear;
                    // sError is a member shared by the class, cleared here and filled by reference
                    // by UploadGSTR9JsonData.
                    sError = string.Empty;
                    string sGSTExceptionMessage = string.Empty;
                    string sR9JsonString = objBLG9.UploadGSTR9JsonData(objSaveGSTR9_JSON, ref sGSTExceptionMessage, ref sError);

                    if (!string.IsNullOrWhiteSpace(sR9JsonString))
                    {
                        #region Genarate JSON File

                        // Both folder levels are created when missing, giving <temp>\GSTR9
                        // Upload\Json.
                        string sFilePath = System.IO.Path.GetTempPath() + "GSTR9 Upload";
                        if (!System.IO.Directory.Exists(sFilePath))
                        {
                            System.IO.Directory.CreateDirectory(sFilePath);
                        }
                        sFilePath += "\\Json";
                        if (!System.IO.Directory.Exists(sFilePath))
                        {
                            System.IO.Directory.CreateDirectory(sFilePath);
                        }
                        // The name ends with the hour, minute and second, so two exports of the
                        // same year and GSTIN in the same second get the same name, and
                        // StreamWriter replaces the existing file.
                        sFilePath = (sFilePath + "\\" + fileName + "_" + sPrefGSTIN + "_R9_Output_JSON" + "_" + DateTime.Now.ToString("HHmmss"));
                        using (StreamWriter outputFile = new StreamWriter(sFilePath + ".json"))
                        {
                            outputFile.WriteLine(sR9JsonString);
                        }

                        sCreatedFilePath = sFilePath + ".json";

                        #endregion Genarate JSON File

                        return sCreatedFilePath;
                    }
                    else
                    {
                        sCreatedFilePath = sGSTExceptionMessage;
                        sJSONErrorMSg = sError;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is written to the log file before its message is returned in place
                // of a path.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] ExportToJSON :" + ex.Message);
                return ex.Message;
            }
            return sCreatedFilePath;

        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web GSTR-1 offline export (032's GSTController.GSTR1BooksData, .GSTR1Upload, .GSTR1OfflineExport call it), which no piece
    /// holds: the offline upload window's export (wndGSTR1ExcelCSVJSON) for a web request, over the
    /// same BL (GSTR1OfflineBooks), returning what the controllers answer.
    /// </summary>
    public partial class GSTR1OfflineW
    {
        /// <summary>
        /// Reads the period (sSEDateQry, GetSEDatesQry's condition; iEnableCrDrBodyFldsQuery and
        /// iAggregateTurnover its two flags) of the mapped vouchers under the tag filter (iMultiEntity,
        /// sCustFilterQry; sTagMasterIds the tag's group or id, as the window's), builds the offline
        /// tool's sections and writes, in the "GSTR1 Upload" folder: for sOutput "JSON" the JSON file
        /// (the path without ".json" returned), for "Excel" a folder holding the filled template (the
        /// "GST Template" folder's GSTR1_Excel_Workbook_Template_V2.0.xlsx; the folder returned), for
        /// "Lyte" nothing (the JSON itself returned, for the returns API's save). Empty when the period
        /// holds no data. When the export fails the upload log's path is returned; a log written (a
        /// voucher's query error too) is also in sUploadLog. iRecordCount the invoices and notes
        /// exported. bCheckValue is handed on by the controllers but no section uses it (the window
        /// has no such option).
        /// </summary>
        public string UploadExcelDataToOfflineTool(int iCompanyId, string sDate, string sSEDateQry, List<GSTR1Filter> lstFilter, string sCustFilterQry, int iMultiEntity, int iPrefPlaceofSupply, bool bCheckValue, string sPrefGSTIN, string sTagMasterIds, GSTPreferences objPref, string sOutput, ref int iRecordCount, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bExcludeEInvData, ref string sUploadLog)
        {
            string sLogFileName = "GSTR1Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
            string sLogPath = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sSEDateQry)) return string.Empty;
                string sError = string.Empty;
                GSTR1OfflineBooks objBooks = GSTR1OfflineBooks.Read(iCompanyId, objPref, sSEDateQry, iMultiEntity, sCustFilterQry, sTagMasterIds, iEnableCrDrBodyFldsQuery, bExcludeEInvData, iPrefPlaceofSupply, x => sLogPath = GSTR1UploadLog(x, sLogFileName), ref sError, lstFilter);
                if (objBooks == null) return sUploadLog = GSTR1UploadLog(sError, sLogFileName);
                if (!string.IsNullOrEmpty(sLogPath)) sUploadLog = sLogPath;
                if (objBooks.IsEmpty) return string.Empty;
                objBooks.Build(iPrefPlaceofSupply);
                iRecordCount = objBooks.InvoiceCount;

                string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR1 Upload";
                if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                string sFileName = Path.Combine(sSaveUploadPath, sDate.Replace(" ", "_") + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN);

                if (sOutput != "Excel")
                {
                    string sSchemaLogPath = string.Empty;
                    sError = string.Empty;
                    string sJson = objBooks.ToJson(objPref, sDate, iPrefPlaceofSupply, sPrefGSTIN, ref sError, ref sSchemaLogPath);
                    if (string.IsNullOrEmpty(sJson))
                    {
                        return sUploadLog = string.IsNullOrEmpty(sSchemaLogPath) ? GSTR1UploadLog("JSON generation error : " + sError, sLogFileName) : sSchemaLogPath;
                    }
                    if (sOutput == "Lyte") return sJson;
                    File.WriteAllText(sFileName + ".json", sJson);
                    return sFileName;
                }

                string sTemplate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.ToString() + "GST Template", "GSTR1_Excel_Workbook_Template_V2.0.xlsx");
                if (!File.Exists(sTemplate))
                {
                    return sUploadLog = GSTR1UploadLog("GSTR1 upload template file (GSTR1_Excel_Workbook_Template_V2.0.xlsx) does not exists in GST Template folder.", sLogFileName);
                }
                Directory.CreateDirectory(sFileName);
                BL_General objBLGen = new BL_General();
                using (XLWorkbook wb = new XLWorkbook(sTemplate))
                {
                    // The sheets the window fills (UploadDataToExcelTemplate), each from row 5.
                    DataTable[] arrSheets = { objBLGen.ToDataTable(objBooks.Sections.B2B), objBLGen.ToDataTable(objBooks.Sections.B2CL), objBLGen.ToDataTable(objBooks.Sections.B2CS),
                        objBLGen.ToDataTable(objBooks.ExcelCDNR), objBLGen.ToDataTable(objBooks.ExcelCDNUR), objBLGen.ToDataTable(objBooks.Sections.EXP),
                        objBLGen.ToDataTable(objBooks.ExcelAT), objBLGen.ToDataTable(objBooks.ExcelATADJ) };
                    for (int i = 0; i < arrSheets.Length; i++) FillSheet(wb.Worksheet(2 * i + 2), arrSheets[i]);
                    FillSheet(wb.Worksheet(19), objBLGen.ToDataTable(objBooks.HSN));
                    FillSheet(wb.Worksheet(20), objBLGen.ToDataTable(objBooks.Docs));
                    ExcelEXEMP objEx = objBooks.Sections.EXEMP;
                    ExcelEXEMPDetails[] arrExemp = { objEx.InterStateRegisteredExemp, objEx.IntraStateRegisteredExemp, objEx.InterStateUnRegisteredExemp, objEx.IntraStateUnRegisteredExemp };
                    for (int i = 0; i < arrExemp.Length; i++)
                    {
                        ExcelEXEMPDetails d = arrExemp[i] ?? new ExcelEXEMPDetails();
                        double[] arrVal = { d.NilRated, d.Exempted, d.NonGST };
                        for (int c = 0; c < 3; c++) wb.Worksheet(18).Cell(5 + i, 2 + c).Value = arrVal[c].ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    wb.SaveAs(Path.Combine(sFileName, Path.GetFileName(sFileName) + ".xlsx"));
                }
                return sFileName;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTR1OfflineW] UploadExcelDataToOfflineTool : " + ex.Message);
                return sUploadLog = GSTR1UploadLog("Upload error : " + ex.Message, sLogFileName);
            }
        }

        /// <summary>A section's rows into its sheet from row 5, column 1, the template's first data row.</summary>
        private static void FillSheet(IXLWorksheet ws, DataTable dt)
        {
            for (int r = 0; r < dt.Rows.Count; r++)
                for (int c = 0; c < dt.Columns.Count; c++)
                    ws.Cell(5 + r, 1 + c).Value = dt.Rows[r][c];
        }

        /// <summary>
        /// The upload's error log as the page opens it (GSTController.ShowError serves files of the
        /// temp folder only): the log at sUploadLog copied there as sLogFileName; its path, or empty
        /// when there is no log.
        /// </summary>
        public string ShowErrorLogPath(string sLogFileName, string sUploadLog)
        {
            if (string.IsNullOrEmpty(sUploadLog) || !File.Exists(sUploadLog)) return string.Empty;
            string sPath = Path.Combine(Path.GetTempPath(), "GSTR1UploadLog");
            Directory.CreateDirectory(sPath);
            sPath = Path.Combine(sPath, sLogFileName);
            File.Copy(sUploadLog, sPath, true);
            return sPath;
        }

        /// <summary>
        /// Appends a line to the GSTR-1 upload log (BL_General's return upload log, as the window
        /// writes it) and returns the log's path.
        /// </summary>
        private string GSTR1UploadLog(string sMessage, string sLogFileName)
        {
            new BL_General().GSTRUploadLog("GSTR1", sMessage, sLogFileName);
            return AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog" + "\\" + sLogFileName;
        }
    }
}

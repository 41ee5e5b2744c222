using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web GSTR-4 offline export (032's GSTController.GSTR4OfflineExport calls it), which no piece holds: the
    /// desktop window's export for a web request, returning what the controller answers.
    /// </summary>
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// The export's notes (GSTR4OfflineNotes), their JSON texts put in form by .4's
        /// UpdateCDNRInvoicesForJson/UpdateCDNURInvoicesForJson.
        /// </summary>
        public static GSTR4OfflineNotes BuildNotes(List<CDNRCDNURInvoices> lstNotes, List<TelbeDex.ATADJInvoices> lstAT, List<TelbeDex.ATADJInvoices> lstATADJ, int iPrefPlaceofSupply)
        {
            GSTR4OfflineNotes objNotes = GSTR4OfflineNotes.Build(lstNotes, lstAT, lstATADJ, iPrefPlaceofSupply);
            objNotes.CDNRJson.ForEach(UpdateCDNRInvoicesForJson);
            objNotes.CDNURJson.ForEach(UpdateCDNURInvoicesForJson);
            return objNotes;
        }

        /// <summary>
        /// Reads the quarter's lines of the mapped vouchers (295's GSTR4OfflineBooks), builds the
        /// utility's tables (GSTR4OfflineSections, GSTR4OfflineNotes) and writes the template (the
        /// "GST Template" folder's GSTR_4_Offline_Utility_v3.0.xls) when iOutput is 1 or the JSON
        /// (BLGSTR4.UploadGSTR4JsonData, also kept in sG4Json) when it is 2, in the "GSTR4 Upload"
        /// folder; the JSON itself when iOutput is below 0 (GSTController.ReturnsOTPAndJsonSave's save through the returns
        /// API, which passes -1 and uploads the answer, as GSTR1OfflineW answers "Lyte"). Otherwise
        /// answers the file written, the upload log's path when the export failed, the
        /// template messages the controller checks for, or empty when the quarter holds no data.
        /// lstFilter, bDoNotExportProduct, sMultiCompanyName, sMultiEntityParameter,
        /// sDependentParamList, iAggregateTurnover and bValreNix are handed on by the controller
        /// but no table uses them.
        /// </summary>
        public string UploadExcelDataToOfflineTool(bool bValreNix, int iCompanyId, int iYear, string sQuarter, string sSEDateQry, GSTPreferences objPref, List<GSTR1Filter> lstFilter, string sCustFilterQry, int iMultiEntity, int iPrefPlaceofSupply, bool bDoNotExportProduct, string sPrefGSTIN, string sMultiCompanyName, string sMultiEntityParameter, int iOutput, ref string sDependentParamList, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover)
        {
            string sLogFileName = "GSTR4Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
            string sLogPath = string.Empty;
            try
            {
                string sError = string.Empty;
                GSTR4OfflineBooks objBooks = GSTR4OfflineBooks.Read(iCompanyId, objPref, sSEDateQry, iMultiEntity, sCustFilterQry, 1, iEnableCrDrBodyFldsQuery, x => sLogPath = GSTR4UploadLog(x, sLogFileName), ref sError);
                if (objBooks == null) return GSTR4UploadLog(sError, sLogFileName);
                if (objBooks.Purchases.Count == 0 && objBooks.Sales.Count == 0 && objBooks.Notes.Count == 0 && objBooks.AT.Count == 0 && objBooks.ATADJ.Count == 0) return string.Empty;

                GSTR4OfflineSections objSec = GSTR4OfflineSections.Build(objBooks.Purchases, objBooks.Sales, iPrefPlaceofSupply, objPref.iTypeofTaxPayer);
                GSTR4OfflineNotes objNotes = BuildNotes(objBooks.Notes, objBooks.AT, objBooks.ATADJ, iPrefPlaceofSupply);
                string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR4 Upload";
                if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                string sFileName = Path.Combine(sSaveUploadPath, sQuarter + "_" + iYear + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN);

                if (iOutput == 2 || iOutput < 0)
                {
                    string fp = string.Empty, sSchemaLogPath = string.Empty;
                    sError = string.Empty;
                    string sJson = objBLG4.UploadGSTR4JsonData(objPref, sQuarter, iYear, iPrefPlaceofSupply, sPrefGSTIN,
                        objBLGen.ToDataTable(objSec.B2BJson), objBLGen.ToDataTable(objSec.B2BURJson), objBLGen.ToDataTable(objSec.IMPSJson),
                        objBLGen.ToDataTable(objNotes.CDNRJson), objBLGen.ToDataTable(objNotes.CDNURJson), objBLGen.ToDataTable(objNotes.ATJson), objBLGen.ToDataTable(objNotes.ATADJJson),
                        objSec.TXOS, ref fp, ref sError, ref sSchemaLogPath);
                    if (string.IsNullOrEmpty(sJson) || !string.IsNullOrEmpty(sError))
                    {
                        return string.IsNullOrEmpty(sSchemaLogPath) ? GSTR4UploadLog("JSON generation error : " + sError, sLogFileName) : sSchemaLogPath;
                    }
                    sG4Json = sJson;
                    if (iOutput < 0) return sJson;
                    File.WriteAllText(sFileName + ".json", sJson);
                    return sFileName + ".json";
                }

                string sTemplatePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GST Template";
                if (!Directory.Exists(sTemplatePath)) return "GST Template folder does not exists in focus folder.";
                string sTemplate = Path.Combine(sTemplatePath, "GSTR_4_Offline_Utility_v3.0.xls");
                if (!File.Exists(sTemplate)) return "GSTR4 upload template file (GSTR_4_Offline_Utility_v3.0.xls) does not exists in GST Template folder.";
                int iFirstYear = sQuarter == "Jan-Mar" ? iYear - 1 : iYear;
                ExcelHome objExcelHome = new ExcelHome() { GSTIN = sPrefGSTIN, FinancialYear = iFirstYear + "-" + ((iFirstYear + 1) % 100).ToString("00"), TaxPeriod = sQuarter };
                if (!UploadDataToExcelTemplate(sTemplate, sFileName + ".xls", objBLGen.ToDataTable(objSec.B2B), objBLGen.ToDataTable(objSec.B2BUR), objBLGen.ToDataTable(objSec.IMPS),
                    objBLGen.ToDataTable(objNotes.CDNR), objBLGen.ToDataTable(objNotes.CDNUR), objBLGen.ToDataTable(objNotes.AT), objBLGen.ToDataTable(objNotes.ATADJ), objExcelHome, objSec.TXOS, sLogFileName))
                {
                    return GSTR4UploadLog("Excel upload error.", sLogFileName);
                }
                return sFileName + ".xls";
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTR4OfflineW] UploadExcelDataToOfflineTool : " + ex.Message);
                return GSTR4UploadLog("Upload error : " + ex.Message, sLogFileName);
            }
        }
    }
}

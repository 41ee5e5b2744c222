using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-1 offline upload window's export, which no piece holds: the chosen period's
    /// return read from the books through the vouchers mapped to its sections, written to the
    /// offline tool's Excel template or to its JSON.
    /// </summary>
    public partial class wndGSTR1ExcelCSVJSON
    {
        /// <summary>
        /// The months, then the quarters (the return of a quarterly filer) of the years the month
        /// list covers, as BindcmbMonth builds each; BLGSTR1.GetSEDatesQry reads both forms.
        /// </summary>
        private void BindMonthQM()
        {
            List<string> lstMonths = (fcboAsonMonth.ItemsSource as List<string>) ?? new List<string>();
            BindcmbMonth(true);
            List<string> lstQuarters = (fcboAsonMonth.ItemsSource as List<string>) ?? new List<string>();
            fcboAsonMonth.ItemsSource = lstMonths.Concat(lstQuarters.Where(x => !lstMonths.Contains(x))).ToList();
            fcboAsonMonth.SelectedIndex = -1;
        }

        /// <summary>
        /// Reads the period's sales, exports, notes and advances of every voucher mapped to a
        /// GSTR-1 section and builds the offline tool's sections (GSTR1OfflineBooks, as the web export does) and
        /// writes them to the offline tool's Excel template ("GST Template" folder) or the JSON, both saved in
        /// the "GSTR1 Upload" folder. sSEDateQry is the period's date condition (empty when no
        /// period is chosen, as at the window's first render: nothing is exported);
        /// iEnableCrDrBodyFldsQuery is GetSEDatesQry's flag for the notes' query. False when
        /// nothing was written (the reason in the upload log).
        /// </summary>
        private bool UploadExcelDataToOfflineTool(string sTagMasterIds, string sSEDateQry, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bExcludeEInvoiceFlag)
        {
            if (string.IsNullOrEmpty(sSEDateQry)) return false;
            string sLogFileName = "GSTR1Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    sError = string.Empty;
                    GSTR1OfflineBooks objBooks = GSTR1OfflineBooks.Read(iCompId, objPref, sSEDateQry, foptMultyEntiyTag.SelectedID, sCustFilterQry, sTagMasterIds, iEnableCrDrBodyFldsQuery, bExcludeEInvoiceFlag, iPrefPlaceofSupply, x => objBLG1.GSTR1UploadLogOpen(x, sLogFileName, false), ref sError);
                    if (objBooks == null)
                    {
                        objBLG1.GSTR1UploadLogOpen(sError, sLogFileName, true);
                        return false;
                    }
                    SetProgressBarValue(10);
                    objBooks.Build(iPrefPlaceofSupply);

                    string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR1 Upload";
                    if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                    string sFileName = sSaveUploadPath + "\\" + fcboAsonMonth.Text.Replace(" ", "_") + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN;

                    if (rbJSON.IsChecked == true)
                    {
                        string sSchemaLogPath = string.Empty;
                        sError = string.Empty;
                        string sJson = objBooks.ToJson(objPref, fcboAsonMonth.Text, iPrefPlaceofSupply, sPrefGSTIN, ref sError, ref sSchemaLogPath);
                        if (string.IsNullOrEmpty(sJson))
                        {
                            objBLG1.GSTR1UploadLogOpen("JSON generation error : " + sError, sLogFileName, true);
                            return false;
                        }
                        File.WriteAllText(sFileName + ".json", sJson);
                        SetProgressBarValue(100);
                    }
                    else
                    {
                        // The template in the "GST Template" folder, as the web export (GSTController.GSTR4OfflineExport) and the GSTR-9 screen look for theirs.
                        string sTemplatePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GST Template";
                        if (!Directory.Exists(sTemplatePath))
                        {
                            objBLG1.GSTR1UploadLogOpen("GST Template folder does not exists in focus folder.", sLogFileName, true);
                            return false;
                        }
                        string sTemplate = sTemplatePath + "\\GSTR1_Excel_Workbook_Template_V2.0.xlsx";
                        if (!File.Exists(sTemplate))
                        {
                            objBLG1.GSTR1UploadLogOpen("GSTR1 upload template file (GSTR1_Excel_Workbook_Template_V2.0.xlsx) does not exists in GST Template folder.", sLogFileName, true);
                            return false;
                        }
                        if (!UploadDataToExcelTemplate(sTemplate, sFileName + ".xlsx", objBLGen.ToDataTable(objBooks.Sections.B2B), objBLGen.ToDataTable(objBooks.Sections.B2CL), objBLGen.ToDataTable(objBooks.Sections.B2CS),
                            objBLGen.ToDataTable(objBooks.ExcelCDNR), objBLGen.ToDataTable(objBooks.ExcelCDNUR), objBLGen.ToDataTable(objBooks.Sections.EXP), objBLGen.ToDataTable(objBooks.ExcelAT), objBLGen.ToDataTable(objBooks.ExcelATADJ),
                            objBooks.Sections.EXEMP, objBLGen.ToDataTable(objBooks.HSN), objBLGen.ToDataTable(objBooks.Docs), sLogFileName))
                        {
                            return false;
                        }
                    }
                }
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show("GSTR1 data exported to the GSTR1 Upload folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1ExcelCSVJSON] UploadExcelDataToOfflineTool : " + ex.Message);
                objBLG1.GSTR1UploadLogOpen("Upload error : " + ex.Message, sLogFileName, true);
                return false;
            }
        }
    }
}

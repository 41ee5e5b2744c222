/*
 * Exports the selected quarter's GSTR-4 return to a file. The books are read once into purchases,
 * sales, notes and advances. Purchases and sales are shaped into sections, while the notes and
 * advances are filtered, split and grouped separately. The format radio button then picks one
 * output: grouped JSON rows handed to the business layer to build a JSON string, or grouped Excel
 * rows written into a copy of the offline utility template. Both outputs take their name from the
 * quarter, year, time of day and GSTIN. Every failure goes to one log file per day, which is
 * opened for the user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;
using B2BIMPRCMInvoices = DradeVel.DataStructs.B2BIMPRCMInvoices;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-4 offline upload window's export, which no piece holds: the chosen quarter's
    /// return read from the books through the vouchers mapped to its sections, written to the
    /// offline tool's Excel utility or to its JSON.
    /// </summary>
    public partial class wndGSTR4ExcelCSVJSON
    {
        /// <summary>
        /// Reads the quarter's purchases, sales, purchase notes and advances of every mapped voucher
        /// (295's GSTR4OfflineBooks), builds the offline utility's tables and writes them to its
        /// template ("GST Template" folder) or the JSON, both saved in the "GSTR4 Upload" folder. iSec is handed to
        /// BLGSTR4's queries; sSEDateQry is the quarter's date condition (empty when no quarter is
        /// chosen, as at the window's first render: nothing is exported);
        /// iEnableCrDrBodyFldsQuery is GetSEQuarterDatesQry's flag for the notes' query. False
        /// when nothing was written (the reason in the upload log).
        /// </summary>
        private bool UploadExcelDataToOfflineTool(string sTagMasterIds, int iSec, string sSEDateQry, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover)
        {
            // An empty date condition returns before the log name is built or the cursor changes,
            // so no log is written and no message is shown.
            if (string.IsNullOrEmpty(sSEDateQry)) return false;
            // All exports on the same calendar day share this log name, because only the ddMMyyyy
            // part varies.
            string sLogFileName = "GSTR4Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
            try
            {
                // The wait cursor covers reading, shaping and writing. It is disposed before the
                // success message, so the message appears with the normal cursor.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // sError is a shared field. It is cleared so that, after Read, it holds only
                    // this run's reason.
                    sError = string.Empty;
                    // The lambda lets Read write its progress lines into the same daily log. A
                    // null result means the read failed, and sError then holds the reason that is
                    // logged and opened below.
                    GSTR4OfflineBooks objBooks = GSTR4OfflineBooks.Read(iCompId, objPref, sSEDateQry, foptMultyEntiyTag.SelectedID, sCustFilterQry, iSec, iEnableCrDrBodyFldsQuery, x => objBLG4.GSTR4UploadLog(x, sLogFileName), ref sError);
                    if (objBooks == null)
                    {
                        objBLG4.GSTR4UploadLogOpen(sError, sLogFileName, true);
                        return false;
                    }
                    // The notes are taken out here because they are filtered and split in this
                    // method rather than by the section builder.
                    List<CDNRCDNURInvoices> lstNotes = objBooks.Notes;
                    // The bar moves to 10 once the books are read. Of the two branches, only the
                    // JSON one sets 100 in this method.
                    SetProgressBarValue(10);

                    // The purchases and sales are shaped once into the B2B, B2BUR, IMPS and TXOS
                    // data. Both outputs use this data, and the JSON output uses the separate Json
                    // lists.
                    GSTR4OfflineSections objSec = GSTR4OfflineSections.Build(objBooks.Purchases, objBooks.Sales, iPrefPlaceofSupply, iCompoundTaxPayerType);

                    #region Notes
                    InvoiceSelectors objIS = new InvoiceSelectors();
                    afq objUR = new afq();
                    // Sales notes and inactive notes are dropped before any state is set, so only
                    // the kept notes are changed below.
                    lstNotes = lstNotes.Where(objIS.IsNotSalesNote).Where(objIS.CDNRIsActive).ToList();
                    // Every note first gets the company's place of supply, and SetPreGSTState runs
                    // after this. Swapping the two steps would overwrite whatever SetPreGSTState
                    // sets.
                    lstNotes.ForEach(x => x.iState = iPrefPlaceofSupply);
                    lstNotes.ForEach(objIS.SetPreGSTState);
                    // The registered notes form the CDNR list and the unregistered or import notes
                    // form the CDNUR list, and each list gets its own supply details. A note that
                    // matches neither predicate appears in neither output.
                    List<CDNRCDNURInvoices> lstCDNR = lstNotes.Where(objIS.IsRegisteredB2B).ToList();
                    lstCDNR.ForEach(objIS.SetSupplyDetails);
                    List<CDNRCDNURInvoices> lstCDNUR = lstNotes.Where(objIS.IsUnregisteredOrImport).ToList();
                    lstCDNUR.ForEach(objIS.SetCDNURSupplyDetails);
                    #endregion

                    #region Advances
                    // Advances received and advances adjusted are filtered with the same activity
                    // rule but are kept as separate lists, because each becomes its own table in
                    // both outputs.
                    List<ATADJInvoices> lstATActive = objBooks.AT.Where(objIS.ATADJIsActive).ToList();
                    List<ATADJInvoices> lstATADJActive = objBooks.ATADJ.Where(objIS.ATADJIsActive).ToList();
                    #endregion

                    // The output folder sits under the application's base directory and is created
                    // the first time it is needed.
                    string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR4 Upload";
                    if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                    // The name has no extension yet. For example, quarter "Apr-Jun" exported at
                    // 14:30:05 gives "Apr-Jun_<year>_143005_<GSTIN>", and each branch then adds
                    // ".json" or ".xls".
                    string sFileName = sSaveUploadPath + "\\" + fcboQuarter.Text + "_" + fcboYear.Text + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN;

                    // Only a checked JSON radio button takes this branch. An unchecked or null
                    // state falls to the Excel output.
                    if (rbJSON.IsChecked == true)
                    {
                        // Registered notes are grouped, each group is summed into one row and
                        // converted, and the rows are then sorted by GSTIN and then by note
                        // number. The order is therefore the same on every run for the same data.
                        List<CDNRG4Js> lstCDNRJs = lstCDNR.GroupBy(objIS.NoteGroupKey).Select(objIS.SumNoteGroup).Select(objIS.ToCDNRG4Js).OrderBy(objIS.CDNRGstinKey).ThenBy(objIS.CDNRNumberKey).ToList();
                        lstCDNRJs.ForEach(objIS.TrimCDNRFields);
                        List<CDNURG4Js> lstCDNURJs = lstCDNUR.GroupBy(objUR.aeep).Select(objUR.aeeq).Select(objUR.aeew).OrderBy(objUR.aeey).ToList();
                        lstCDNURJs.ForEach(objUR.aefa);
                        // Advances use the JSON group key and are converted straight from each
                        // group, with no separate summing step like the one in the Excel path.
                        List<ATADJG4Js> lstATJs = lstATActive.GroupBy(objIS.ATADJJsonGroupKey).Select(objIS.ToATADJG4Js).OrderBy(objIS.ATADJPlaceOfSupplyKey).ToList();
                        lstATJs.ForEach(objIS.TrimATADJFields);
                        List<ATADJG4Js> lstATADJJs = lstATADJActive.GroupBy(objIS.ATADJJsonGroupKey).Select(objIS.ToATADJG4Js).OrderBy(objIS.ATADJPlaceOfSupplyKey).ToList();
                        lstATADJJs.ForEach(objIS.TrimATADJFields);
                        // fp and sSchemaLogPath are filled through ref by the business layer. Only
                        // the returned string and sError decide success here.
                        string fp = string.Empty, sSchemaLogPath = string.Empty;
                        sError = string.Empty;
                        // Each list becomes a DataTable for the business layer. The year text must
                        // parse as an integer, otherwise Convert throws and the catch at the end
                        // logs the message.
                        string sJson = objBLG4.UploadGSTR4JsonData(objPref, fcboQuarter.Text, Convert.ToInt32(fcboYear.Text), iPrefPlaceofSupply, sPrefGSTIN,
                            objBLGen.ToDataTable(objSec.B2BJson), objBLGen.ToDataTable(objSec.B2BURJson), objBLGen.ToDataTable(objSec.IMPSJson),
                            objBLGen.ToDataTable(lstCDNRJs), objBLGen.ToDataTable(lstCDNURJs), objBLGen.ToDataTable(lstATJs), objBLGen.ToDataTable(lstATADJJs),
                            objSec.TXOS, ref fp, ref sError, ref sSchemaLogPath);
                        // An empty result and any error text both count as failure. A string that
                        // comes back together with an error is therefore not written.
                        if (string.IsNullOrEmpty(sJson) || !string.IsNullOrEmpty(sError))
                        {
                            objBLG4.GSTR4UploadLogOpen("JSON generation error : " + sError, sLogFileName, true);
                            return false;
                        }
                        // WriteAllText overwrites an existing file of the same name. Because the
                        // name includes HHmmss, only two exports within the same second for the
                        // same quarter would collide.
                        File.WriteAllText(sFileName + ".json", sJson);
                        SetProgressBarValue(100);
                    }
                    else
                    {
                        // The template in the "GST Template" folder, as the web export (GSTController.GSTR4OfflineExport) and the GSTR-9 screen look for theirs.
                        string sTemplatePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GST Template";
                        // A missing folder and a missing template each stop the export with their
                        // own log message, before any Excel rows are built.
                        if (!Directory.Exists(sTemplatePath))
                        {
                            objBLG4.GSTR4UploadLogOpen("GST Template folder does not exists in focus folder.", sLogFileName, true);
                            return false;
                        }
                        string sTemplate = sTemplatePath + "\\GSTR_4_Offline_Utility_v3.0.xls";
                        if (!File.Exists(sTemplate))
                        {
                            objBLG4.GSTR4UploadLogOpen("GSTR4 upload template file (GSTR_4_Offline_Utility_v3.0.xls) does not exists in GST Template folder.", sLogFileName, true);
                            return false;
                        }
                        // The Excel note rows use their own group keys and are sorted by date and
                        // then by number, unlike the JSON rows, which sort by GSTIN first.
                        List<ExcelGSTR4CDNRInvoices> lstExcelCDNR = lstCDNR.GroupBy(objIS.ExcelNoteGroupKey).Select(objIS.ToExcelCDNR).Select(objIS.CopyExcelCDNR).OrderBy(objIS.ExcelCDNRDateKey).ThenBy(objIS.ExcelCDNRNumberKey).ToList();
                        List<ExcelGSTR4CDNURInvoices> lstExcelCDNUR = lstCDNUR.GroupBy(objUR.aeeh).Select(objUR.aeei).Select(objUR.aeel).OrderBy(objUR.aeem).ThenBy(objUR.aeen).ToList();
                        // Excel advances are summed per group before conversion, and both advance
                        // lists are sorted by place of supply.
                        List<ExcelGSTR4ATADJInvoices> lstExcelAT = lstATActive.GroupBy(objIS.ATADJGroupKey).Select(objIS.SumATADJGroup).Select(objIS.ToExcelATADJ).OrderBy(objIS.ExcelATADJPlaceOfSupplyKey).ToList();
                        List<ExcelGSTR4ATADJInvoices> lstExcelATADJ = lstATADJActive.GroupBy(objIS.ATADJGroupKey).Select(objIS.SumATADJGroup).Select(objIS.ToExcelATADJ).OrderBy(objIS.ExcelATADJPlaceOfSupplyKey).ToList();
                        int iYear = Convert.ToInt32(fcboYear.Text);
                        // Jan-Mar falls in a financial year that began in the previous calendar
                        // year. For a year value Y, Jan-Mar gives Y-1 and every other quarter
                        // gives Y.
                        int iFirstYear = fcboQuarter.Text == "Jan-Mar" ? iYear - 1 : iYear;
                        // FinancialYear is built as "first year-two-digit next year". The % 100
                        // with "00" keeps a leading zero, so a first year ending in 08 gives the
                        // suffix "09" and one ending in 99 gives "00".
                        ExcelHome objExcelHome = new ExcelHome() { GSTIN = sPrefGSTIN, FinancialYear = iFirstYear + "-" + ((iFirstYear + 1) % 100).ToString("00"), TaxPeriod = fcboQuarter.Text };
                        // The daily log name is passed along with the tables. A false result
                        // returns here without the success message.
                        if (!UploadDataToExcelTemplate(sTemplate, sFileName + ".xls", objBLGen.ToDataTable(objSec.B2B), objBLGen.ToDataTable(objSec.B2BUR), objBLGen.ToDataTable(objSec.IMPS),
                            objBLGen.ToDataTable(lstExcelCDNR), objBLGen.ToDataTable(lstExcelCDNUR), objBLGen.ToDataTable(lstExcelAT), objBLGen.ToDataTable(lstExcelATADJ), objExcelHome, objSec.TXOS, sLogFileName))
                        {
                            return false;
                        }
                    }
                }
                // The same success message follows both outputs once the wait cursor has been
                // released.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show("GSTR4 data exported to the GSTR4 Upload folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is written both to the general UI log and to the daily upload log,
                // which is then opened for the user.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] UploadExcelDataToOfflineTool : " + ex.Message);
                objBLG4.GSTR4UploadLogOpen("Upload error : " + ex.Message, sLogFileName, true);
                return false;
            }
        }
    }
}

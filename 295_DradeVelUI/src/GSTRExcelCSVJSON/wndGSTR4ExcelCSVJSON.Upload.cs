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
        /// Reads the quarter's purchases (B2B, IMP), sales (B2B, B2C, EXP: the turnover), the
        /// purchase notes (CN/DN-Purchase) and the advances (Advance Tax) of every mapped voucher,
        /// builds the offline utility's tables and writes them to its template (beside the
        /// program) or the JSON, both saved in the "GSTR4 Upload" folder. iSec is handed to
        /// BLGSTR4's queries; sSEDateQry is the quarter's date condition (empty when no quarter is
        /// chosen, as at the window's first render: nothing is exported);
        /// iEnableCrDrBodyFldsQuery is GetSEQuarterDatesQry's flag for the notes' query. False
        /// when nothing was written (the reason in the upload log).
        /// </summary>
        private bool UploadExcelDataToOfflineTool(string sTagMasterIds, int iSec, string sSEDateQry, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover)
        {
            if (string.IsNullOrEmpty(sSEDateQry)) return false;
            string sLogFileName = "GSTR4Upload_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    sError = string.Empty;
                    List<VoucherMapping> lstVM = objBLPref.GetVoucherMappingData(iCompId, 0, false, ref sError);
                    if (lstVM == null)
                    {
                        objBLG4.GSTR4UploadLogOpen(sError, sLogFileName, true);
                        return false;
                    }
                    List<B2BIMPRCMInvoices> lstPurchases = new List<B2BIMPRCMInvoices>();
                    List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>();
                    List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>();
                    List<ATADJInvoices> lstAT = new List<ATADJInvoices>();
                    List<ATADJInvoices> lstATADJ = new List<ATADJInvoices>();
                    foreach (VoucherMapping objVM in lstVM)
                    {
                        sError = string.Empty;
                        bool bInward = objVM.sRetrunName == "Inward";
                        List<GSTFieldsMapping> lstVMD = null;
                        Func<List<GSTFieldsMapping>> fields = () => lstVMD ?? (lstVMD = objBLPref.GetVoucherMappingDatabyVtBt(iCompId, objVM.iVoucherType, objVM.sSectionName, ref sError) ?? new List<GSTFieldsMapping>());
                        if (bInward && (objVM.sSectionName == "B2B" || objVM.sSectionName == "IMP"))
                        {
                            DataTable dt = objBLG4.GetGSTR4PurchaseInvoicesforInwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, ref sError);
                            if (dt != null)
                            {
                                List<B2BIMPRCMInvoices> lst = objBLGen.ConvertToList<B2BIMPRCMInvoices>(dt);
                                lst.ForEach(x => x.BusinessType = objVM.sSectionName);
                                lstPurchases.AddRange(lst);
                            }
                        }
                        else if (!bInward && (objVM.sSectionName == "B2B" || objVM.sSectionName == "B2C" || objVM.sSectionName == "EXP"))
                        {
                            DataTable dt = objBLG4.GetGSTR4SalesInvoicesforOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, ref sError);
                            if (dt != null) lstSales.AddRange(objBLGen.ConvertToList<B2BB2CEXPInvoices>(dt));
                        }
                        else if (objVM.sSectionName == "CN-Purchase" || objVM.sSectionName == "DN-Purchase")
                        {
                            DataTable dt = objBLG4.GetGSTR4CDNRInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, iEnableCrDrBodyFldsQuery, objPref.bReportUOM, ref sError, false, objPref.iShipAddIsASeperateMaster);
                            if (dt != null) lstNotes.AddRange(objBLGen.ConvertToList<CDNRCDNURInvoices>(dt));
                        }
                        else if (objVM.sSectionName == "Advance Tax")
                        {
                            DataTable dtAT = objBLG4.GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, true, ref sError);
                            if (dtAT != null) lstAT.AddRange(objBLGen.ConvertToList<ATADJInvoices>(dtAT));
                            DataTable dtATADJ = objBLG4.GetGSTR4ATandATADJInvoicesforInwardOutwardSupplies(iCompId, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, fields(), sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, iSec, string.Empty, string.Empty, string.Empty, false, ref sError);
                            if (dtATADJ != null) lstATADJ.AddRange(objBLGen.ConvertToList<ATADJInvoices>(dtATADJ));
                        }
                        if (!string.IsNullOrEmpty(sError)) objBLG4.GSTR4UploadLog(objVM.sVoucherName + " : " + sError, sLogFileName);
                    }
                    SetProgressBarValue(10);

                    GSTR4OfflineSections objSec = GSTR4OfflineSections.Build(lstPurchases, lstSales, iPrefPlaceofSupply, iCompoundTaxPayerType);

                    #region Notes
                    InvoiceSelectors objIS = new InvoiceSelectors();
                    afq objUR = new afq();
                    lstNotes = lstNotes.Where(objIS.IsNotSalesNote).Where(objIS.CDNRIsActive).ToList();
                    lstNotes.ForEach(x => x.iState = iPrefPlaceofSupply);
                    lstNotes.ForEach(objIS.SetPreGSTState);
                    List<CDNRCDNURInvoices> lstCDNR = lstNotes.Where(objIS.IsRegisteredB2B).ToList();
                    lstCDNR.ForEach(objIS.SetSupplyDetails);
                    List<CDNRCDNURInvoices> lstCDNUR = lstNotes.Where(objIS.IsUnregisteredOrImport).ToList();
                    lstCDNUR.ForEach(objIS.SetCDNURSupplyDetails);
                    #endregion

                    #region Advances
                    List<ATADJInvoices> lstATActive = lstAT.Where(objIS.ATADJIsActive).ToList();
                    List<ATADJInvoices> lstATADJActive = lstATADJ.Where(objIS.ATADJIsActive).ToList();
                    #endregion

                    string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR4 Upload";
                    if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                    string sFileName = sSaveUploadPath + "\\" + fcboQuarter.Text + "_" + fcboYear.Text + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN;

                    if (rbJSON.IsChecked == true)
                    {
                        List<CDNRG4Js> lstCDNRJs = lstCDNR.GroupBy(objIS.NoteGroupKey).Select(objIS.SumNoteGroup).Select(objIS.ToCDNRG4Js).OrderBy(objIS.CDNRGstinKey).ThenBy(objIS.CDNRNumberKey).ToList();
                        lstCDNRJs.ForEach(objIS.TrimCDNRFields);
                        List<CDNURG4Js> lstCDNURJs = lstCDNUR.GroupBy(objUR.aeep).Select(objUR.aeeq).Select(objUR.aeew).OrderBy(objUR.aeey).ToList();
                        lstCDNURJs.ForEach(objUR.aefa);
                        List<ATADJG4Js> lstATJs = lstATActive.GroupBy(objIS.ATADJJsonGroupKey).Select(objIS.ToATADJG4Js).OrderBy(objIS.ATADJPlaceOfSupplyKey).ToList();
                        lstATJs.ForEach(objIS.TrimATADJFields);
                        List<ATADJG4Js> lstATADJJs = lstATADJActive.GroupBy(objIS.ATADJJsonGroupKey).Select(objIS.ToATADJG4Js).OrderBy(objIS.ATADJPlaceOfSupplyKey).ToList();
                        lstATADJJs.ForEach(objIS.TrimATADJFields);
                        string fp = string.Empty, sSchemaLogPath = string.Empty;
                        sError = string.Empty;
                        string sJson = objBLG4.UploadGSTR4JsonData(objPref, fcboQuarter.Text, Convert.ToInt32(fcboYear.Text), iPrefPlaceofSupply, sPrefGSTIN,
                            objBLGen.ToDataTable(objSec.B2BJson), objBLGen.ToDataTable(objSec.B2BURJson), objBLGen.ToDataTable(objSec.IMPSJson),
                            objBLGen.ToDataTable(lstCDNRJs), objBLGen.ToDataTable(lstCDNURJs), objBLGen.ToDataTable(lstATJs), objBLGen.ToDataTable(lstATADJJs),
                            objSec.TXOS, ref fp, ref sError, ref sSchemaLogPath);
                        if (string.IsNullOrEmpty(sJson) || !string.IsNullOrEmpty(sError))
                        {
                            objBLG4.GSTR4UploadLogOpen("JSON generation error : " + sError, sLogFileName, true);
                            return false;
                        }
                        File.WriteAllText(sFileName + ".json", sJson);
                        SetProgressBarValue(100);
                    }
                    else
                    {
                        // The utility the program's update copies beside it (ClsDradeVel's file list).
                        string sTemplate = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR_4_Offline_Utility_v3.0.xls";
                        if (!File.Exists(sTemplate))
                        {
                            objBLG4.GSTR4UploadLogOpen("GSTR4 upload template file(" + Path.GetFileName(sTemplate) + ") does not exists in focus folder.", sLogFileName, true);
                            return false;
                        }
                        List<ExcelGSTR4CDNRInvoices> lstExcelCDNR = lstCDNR.GroupBy(objIS.ExcelNoteGroupKey).Select(objIS.ToExcelCDNR).Select(objIS.CopyExcelCDNR).OrderBy(objIS.ExcelCDNRDateKey).ThenBy(objIS.ExcelCDNRNumberKey).ToList();
                        List<ExcelGSTR4CDNURInvoices> lstExcelCDNUR = lstCDNUR.GroupBy(objUR.aeeh).Select(objUR.aeei).Select(objUR.aeel).OrderBy(objUR.aeem).ThenBy(objUR.aeen).ToList();
                        List<ExcelGSTR4ATADJInvoices> lstExcelAT = lstATActive.GroupBy(objIS.ATADJGroupKey).Select(objIS.SumATADJGroup).Select(objIS.ToExcelATADJ).OrderBy(objIS.ExcelATADJPlaceOfSupplyKey).ToList();
                        List<ExcelGSTR4ATADJInvoices> lstExcelATADJ = lstATADJActive.GroupBy(objIS.ATADJGroupKey).Select(objIS.SumATADJGroup).Select(objIS.ToExcelATADJ).OrderBy(objIS.ExcelATADJPlaceOfSupplyKey).ToList();
                        int iYear = Convert.ToInt32(fcboYear.Text);
                        int iFirstYear = fcboQuarter.Text == "Jan-Mar" ? iYear - 1 : iYear;
                        ExcelHome objExcelHome = new ExcelHome() { GSTIN = sPrefGSTIN, FinancialYear = iFirstYear + "-" + ((iFirstYear + 1) % 100).ToString("00"), TaxPeriod = fcboQuarter.Text };
                        if (!UploadDataToExcelTemplate(sTemplate, sFileName + ".xls", objBLGen.ToDataTable(objSec.B2B), objBLGen.ToDataTable(objSec.B2BUR), objBLGen.ToDataTable(objSec.IMPS),
                            objBLGen.ToDataTable(lstExcelCDNR), objBLGen.ToDataTable(lstExcelCDNUR), objBLGen.ToDataTable(lstExcelAT), objBLGen.ToDataTable(lstExcelATADJ), objExcelHome, objSec.TXOS, sLogFileName))
                        {
                            return false;
                        }
                    }
                }
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show("GSTR4 data exported to the GSTR4 Upload folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR4ExcelCSVJSON] UploadExcelDataToOfflineTool : " + ex.Message);
                objBLG4.GSTR4UploadLogOpen("Upload error : " + ex.Message, sLogFileName, true);
                return false;
            }
        }
    }
}

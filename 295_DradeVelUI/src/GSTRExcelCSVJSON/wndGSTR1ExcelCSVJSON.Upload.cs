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
using TelsaRix.Schema.Models.GSTR1;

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
        /// GSTR-1 section (B2B, B2C, EXP, CN-Sales, DN-Sales, Advance Tax), builds the offline tool's sections and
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
                    List<VoucherMapping> lstVM = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref sError);
                    if (lstVM == null)
                    {
                        objBLG1.GSTR1UploadLogOpen(sError, sLogFileName, true);
                        return false;
                    }
                    // e-invoiced vouchers carry their IRN in the header (IRNNumber); B2C sales have none.
                    string sEInvCondition = bExcludeEInvoiceFlag ? " AND ISNULL(theader.IRNNumber,'') = '' " : string.Empty;
                    List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>();
                    List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>();
                    List<ATInvoices> lstAT = new List<ATInvoices>();
                    List<ATInvoices> lstATADJ = new List<ATInvoices>();
                    List<ExcelDocs> lstExcelDocs = new List<ExcelDocs>();
                    foreach (VoucherMapping objVM in lstVM.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales" || x.sSectionName == "Advance Tax"))
                    {
                        sError = string.Empty;
                        List<GSTFieldsMapping> lstVMD = objBLPref.GetVoucherMappingDatabyVtBt(iCompId, objVM.iVoucherType, objVM.sSectionName, ref sError) ?? new List<GSTFieldsMapping>();
                        DataTable dt = null;
                        if (objVM.sSectionName == "B2C")
                        {
                            dt = objBLG1.GetB2CGSTR1InvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, iPrefPlaceofSupply, ref sError);
                        }
                        else if (objVM.sSectionName == "B2B" || objVM.sSectionName == "EXP")
                        {
                            dt = objBLG1.GetGSTR1InvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, sEInvCondition, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, iPrefPlaceofSupply, ref sError);
                        }
                        else if (objVM.sSectionName == "Advance Tax")
                        {
                            DataTable dtAT = objBLG1.GetATInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, true, string.Empty, string.Empty, ref sError);
                            if (dtAT != null) lstAT.AddRange(objBLGen.ConvertToList<ATInvoices>(dtAT));
                            DataTable dtATADJ = objBLG1.GetATADJInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, false, string.Empty, string.Empty, ref sError);
                            if (dtATADJ != null) lstATADJ.AddRange(objBLGen.ConvertToList<ATInvoices>(dtATADJ));
                        }
                        else
                        {
                            DataTable dtNotes = objBLG1.GetCDNRInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, foptMultyEntiyTag.SelectedID, sCustFilterQry, sEInvCondition, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, iEnableCrDrBodyFldsQuery, objPref.iShipAddIsASeperateMaster, ref sError);
                            if (dtNotes != null) lstNotes.AddRange(objBLGen.ConvertToList<CDNRCDNURInvoices>(dtNotes));
                        }
                        if (dt != null) lstSales.AddRange(objBLGen.ConvertToList<B2BB2CEXPInvoices>(dt));
                        if (!string.IsNullOrEmpty(sError)) objBLG1.GSTR1UploadLogOpen(objVM.sVoucherName + " : " + sError, sLogFileName, false);
                    }
                    SetProgressBarValue(10);

                    #region Notes
                    QueryLambdas objQL = new QueryLambdas();
                    List<CDNRCDNURInvoices> lstAllNotes = lstNotes;
                    lstNotes = lstNotes.Where(objQL.IsNotSuspended).ToList();
                    lstNotes.ForEach(objQL.SetUnregisteredType);
                    List<B2BB2CEXPInvoices> lstExemptNotes = lstNotes.Where(objQL.IsExemptCategory).Select(objQL.ToExemptInvoice).ToList();
                    List<CDNRCDNURInvoices> lstTaxNotes = lstNotes.Where(objQL.IsTaxableCategory).ToList();
                    List<CDNRCDNURInvoices> lstCDNR = lstTaxNotes.Where(objQL.IsB2BOrSez).GroupBy(objQL.CdnrGroupKey).Select(objQL.ToCdnrSummary).ToList();
                    List<CDNRCDNURInvoices> lstCDNUR = lstTaxNotes.Where(objQL.IsB2COrExport).GroupBy(objQL.CdnurGroupKey).Select(objQL.ToCdnurSummary).ToList();
                    List<ExcelHSN> lstNotesHSN = lstTaxNotes.Where(objQL.IsCreditNoteHsn).Select(objQL.ToCreditNoteHsn).Concat(lstTaxNotes.Where(objQL.IsDebitNoteHsn).Select(objQL.ToDebitNoteHsn)).ToList();
                    #endregion

                    GSTR1OfflineSections objSec = GSTR1OfflineSections.Build(lstSales, lstExemptNotes, iPrefPlaceofSupply);
                    List<TelbeDex.ExcelATADJInvoices> lstExcelAT, lstExcelATADJ;
                    List<ATADJJs> lstATJs = GSTR1OfflineSections.Advances(lstAT, iPrefPlaceofSupply, out lstExcelAT);
                    List<ATADJJs> lstATADJJs = GSTR1OfflineSections.Advances(lstATADJ, iPrefPlaceofSupply, out lstExcelATADJ);

                    #region Documents
                    // The period's document series per voucher type, as the GSTR-1 screen counts
                    // them (grdMainGSTR1.GetVoucherPrefixDocs: suspended ones the cancelled), the
                    // delivery notes' through BLGSTR1.GetGSTR1ExcelDocsData by their prefixes.
                    foreach (var grpDocs in lstSales.Select(x => new { x.VType, x.InvNo, x.NumericPrefix, x.SuspendedDoc, sNature = "Invoices for outward supply" })
                        .Concat(lstAllNotes.Select(x => new { x.VType, x.InvNo, x.NumericPrefix, x.SuspendedDoc, sNature = x.Document == "CN-Sales" ? "Credit Note" : "Debit Note" }))
                        .GroupBy(x => new { x.VType, x.sNature }))
                    {
                        List<ExcelDocsCount> lstDocs = grpDocs.GroupBy(x => x.InvNo).Select(y => new ExcelDocsCount() { VoucherType = grpDocs.Key.VType, VoucherNo = y.Key, NumericPrefix = y.First().NumericPrefix, SuspendedDoc = y.Max(z => z.SuspendedDoc) }).ToList();
                        lstExcelDocs.AddRange(grdMainGSTR1.GetVoucherPrefixDocs(lstDocs, grpDocs.Key.sNature));
                    }
                    foreach (VoucherMapping objDN in lstVM.Where(x => x.iNatureOfDocument == 3).GroupBy(x => x.iVoucherType).Select(y => y.First()))
                    {
                        // The voucher type goes to GetGSTR1ExcelDocsData as its @iVoucherType parameter.
                        string sWhr = sSEDateQry;
                        if (!string.IsNullOrEmpty(sTagMasterIds))
                        {
                            string sTagIds = new string(sTagMasterIds.Where(ch => char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '-').ToArray());
                            sWhr = sWhr + " and tCore_Data_" + GetiYearID.iYearID + ".iFaTag in (" + sTagIds + ")";
                        }
                        sError = string.Empty;
                        List<ExcelDocsCount> lstDC = objBLG1.GetGSTR1ExcelDocsData(iCompId, 1, objDN.iVoucherType, sWhr, ref sError) ?? new List<ExcelDocsCount>();
                        lstExcelDocs.AddRange(grdMainGSTR1.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCJW")).ToList(), "Delivery Challan for job work"));
                        lstExcelDocs.AddRange(grdMainGSTR1.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCS")).ToList(), "Delivery Challan for supply on approval"));
                        lstExcelDocs.AddRange(grdMainGSTR1.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCLG")).ToList(), "Delivery Challan in case of liquid gas"));
                        lstExcelDocs.AddRange(grdMainGSTR1.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DC") && !x.VoucherName.StartsWith("DCJW") && !x.VoucherName.StartsWith("DCS") && !x.VoucherName.StartsWith("DCLG")).ToList(), "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)"));
                    }
                    lstExcelDocs = lstExcelDocs.OrderBy(x => Convert.ToInt32(grdMainGSTR1.GetDocNum(x.NatureofDocument) ?? "0")).ToList();
                    List<DOCsJs> lstDocsJs = lstExcelDocs.Select(x => new DOCsJs() { doc_num = Convert.ToInt32(grdMainGSTR1.GetDocNum(x.NatureofDocument) ?? "0"), num = 1, from = x.VoucherNoFrom, to = x.VoucherNoTo, totnum = x.TotalVouchers + x.CancelledVouchers, cancel = x.CancelledVouchers, net_issue = x.TotalVouchers }).ToList();
                    #endregion
                    List<ExcelHSN> lstHSN = GSTR1OfflineSections.MergeHSN(objSec.HSN.Concat(lstNotesHSN).ToList());

                    string sSaveUploadPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR1 Upload";
                    if (!Directory.Exists(sSaveUploadPath)) Directory.CreateDirectory(sSaveUploadPath);
                    string sFileName = sSaveUploadPath + "\\" + fcboAsonMonth.Text.Replace(" ", "_") + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN;

                    if (rbJSON.IsChecked == true)
                    {
                        string sSchemaLogPath = string.Empty;
                        sError = string.Empty;
                        string sJson = objBLG1.GenerateGSTR1OfflineJsonData(objPref, fcboAsonMonth.Text, iPrefPlaceofSupply, sPrefGSTIN,
                            objBLGen.ToDataTable(objSec.B2BJson), objBLGen.ToDataTable(objSec.EXPJson), objBLGen.ToDataTable(objSec.B2CLJson), objBLGen.ToDataTable(objSec.B2CSJson),
                            objBLGen.ToDataTable(lstATJs), objBLGen.ToDataTable(lstATADJJs),
                            objBLGen.ToDataTable(lstCDNR.Select(objQL.ToCdnrJson).OrderBy(x => x.ctin).ThenBy(x => x.nt_num).ToList()),
                            objBLGen.ToDataTable(lstCDNUR.Select(objQL.ToCdnurJson).OrderBy(x => x.typ).ThenBy(x => x.nt_num).ToList()),
                            objBLGen.ToDataTable(GSTR1OfflineSections.HSNJsonRows(lstHSN)), objBLGen.ToDataTable(objSec.NILJson), objBLGen.ToDataTable(lstDocsJs), ref sError, ref sSchemaLogPath);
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
                        // The template in the "GST Template" folder, as the web export (GSTController.52) and the GSTR-9 screen look for theirs.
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
                        if (!UploadDataToExcelTemplate(sTemplate, sFileName + ".xlsx", objBLGen.ToDataTable(objSec.B2B), objBLGen.ToDataTable(objSec.B2CL), objBLGen.ToDataTable(objSec.B2CS),
                            objBLGen.ToDataTable(lstCDNR.Select(objQL.ToExcelCdnr).OrderBy(objQL.ExcelCdnrDateSortKey).ThenBy(objQL.ExcelCdnrNumberSortKey).ToList()),
                            objBLGen.ToDataTable(lstCDNUR.Select(objQL.ToExcelCdnur).OrderBy(objQL.ExcelCdnurDateSortKey).ThenBy(objQL.ExcelCdnurNumberSortKey).ToList()),
                            objBLGen.ToDataTable(objSec.EXP), objBLGen.ToDataTable(lstExcelAT), objBLGen.ToDataTable(lstExcelATADJ), objSec.EXEMP, objBLGen.ToDataTable(lstHSN), objBLGen.ToDataTable(lstExcelDocs), sLogFileName))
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

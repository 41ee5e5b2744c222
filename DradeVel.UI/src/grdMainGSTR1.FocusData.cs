using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-1 screen's members that its pieces call and no piece holds: the month/quarter
    /// switch, the organisation of the upload's exempt totals and the books' data loader.
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        /// <summary>
        /// The organisation the upload's exempt totals are read for (.8 compares it with
        /// ModuleDradeVel.G2BD); nothing sets it, so it stays 0.
        /// </summary>
        int OrgID;

        /// <summary>
        /// The quarterly tick switches the period list between the months and the quarters
        /// BindcmbMonth builds.
        /// </summary>
        private void BindMonthQM()
        {
            chkQuarterly.Checked += (s, e) => BindcmbMonth(true);
            chkQuarterly.Unchecked += (s, e) => BindcmbMonth(false);
        }

        /// <summary>
        /// Loads the period's GSTR-1 data from the books (BLReturnsOnline.GetDradeVelR1Data: the
        /// GST voucher sections' sales, notes and advances sorted into the return's sections, under
        /// the filter window's choice) into
        /// the screen's section lists, the pending and synced grids (documents not filed and filed)
        /// and the summary; for a reconciliation (bReconciliation) the books' B2B, B2CL, export and
        /// note rows are then reconciled with the return downloaded from the portal. False when
        /// nothing could be read or bound.
        /// </summary>
        private bool FocusDataToGSTR1ReportGrid(string sTagMasterIds, string sSEDates, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bExcludeEInvoice, bool bReconciliation)
        {
            string sLogFileName = "GSTR1Report";
            try
            {
                SetProgressBarValue(10);
                GSTInvoiceReturns oFilter = new GSTInvoiceReturns
                {
                    GSTReturnType = 1,
                    SourceType = 1,
                    bFocusOnlineReport = true,
                    sDateMonth = cmbMonths.Text,
                    sStartEndDate = sSEDates,
                    iPrefPlaceofSupply = iPrefPlaceofSupply,
                    iMultiEntityMasterId = iMultiTag,
                    sMultiEntityGroupMasterIds = sTagMasterIds,
                    iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery,
                    iAggregateTurnover = iAggregateTurnover,
                    bExcludeInvData = bExcludeEInvoice,
                    bReconciliation = bReconciliation,
                    Filter = new InvoiceFilter()
                };
                GSTR1Sections oSections = new BLReturnsOnline().GetDradeVelR1Data(iCompId, objPref, oFilter, lstGST1AFilter, out sError);
                if (oSections == null)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] FocusDataToGSTR1ReportGrid : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                SetProgressBarValue(30);

                lstB2BUploadJs = oSections.B2B;
                lstB2CLUploadJs = oSections.B2CL;
                lstEXPUploadJs = oSections.EXP;
                lstCDNRUploadJs = oSections.CDNR;
                lstCDNURUploadJsB2CL = oSections.CDNUR;
                lstCDNURUploadJsB2CS = oSections.CDNB2CS;
                lstATUploadJs = oSections.AT;
                lstATADJUploadJs = oSections.ATADJ;
                lstExempInvoicesJs = oSections.Exempt;
                lstVoucherDocsJs = oSections.VoucherDocs;
                lstDeliveryNotes = oSections.DeliveryNotes;
                lstPurReverseChargeURDealer = oSections.PurReverseChargeURDealer;
                lstHSNTempJs = oSections.B2B.Concat(oSections.B2CL).Concat(oSections.EXP).Concat(oSections.B2CS).Concat(oSections.Exempt).ToList();
                lstB2CSUploadJs = BLReturnsOnline.GetR1B2CSRows(oSections.B2CS, iPrefPlaceofSupply);

                List<GSTR1Report> lstB2B = BLReturnsOnline.GetR1InvoiceRows(oSections.B2B, "B2B");
                List<GSTR1Report> lstB2CL = BLReturnsOnline.GetR1InvoiceRows(oSections.B2CL, "B2CL");
                List<GSTR1Report> lstB2CS = BLReturnsOnline.GetR1InvoiceRows(oSections.B2CS, "B2CS").Concat(BLReturnsOnline.GetR1NoteRows(oSections.CDNB2CS, "B2CS")).ToList();
                List<GSTR1Report> lstEXP = BLReturnsOnline.GetR1InvoiceRows(oSections.EXP, "EXP");
                List<GSTR1Report> lstCDNR = BLReturnsOnline.GetR1NoteRows(oSections.CDNR, "CDNR");
                List<GSTR1Report> lstCDNUR = BLReturnsOnline.GetR1NoteRows(oSections.CDNUR, "CDNUR");
                List<GSTR1Report> lstAT = BLReturnsOnline.GetR1AdvanceRows(oSections.AT, new List<TelbeDex.ATADJInvoices>());
                List<GSTR1Report> lstATADJ = BLReturnsOnline.GetR1AdvanceRows(new List<TelbeDex.ATInvoices>(), oSections.ATADJ);
                List<GSTR1Report> lstAll = lstB2B.Concat(lstB2CL).Concat(lstB2CS).Concat(lstEXP).Concat(lstCDNR).Concat(lstCDNUR).Concat(lstAT).Concat(lstATADJ).ToList();
                lstGSTR1DtlView = lstAll;
                lstGSTR1DtlSum = lstAll;
                SetProgressBarValue(40);

                // The pending grid takes the documents not yet filed, the synced grid the filed ones
                // (filing status 1 to 3), each section in its order.
                Func<List<GSTR1Report>, bool, DataTable> Table = (lst, bFiled) => ToDataTable(lst.Where(x => (x.iFilingStatus > 0) == bFiled).ToList());
                bool bStatus = BindDataToGSTR1Report(Table(lstB2B, false), Table(lstB2CL, false), Table(lstB2CS, false), Table(lstCDNR, false), Table(lstCDNUR, false), Table(lstEXP, false),
                    Table(lstAT, false), Table(lstATADJ, false), sLogFileName);
                bStatus = BindSyncDataToGSTR1Report(Table(lstB2B, true), Table(lstB2CL, true), Table(lstB2CS, true), Table(lstCDNR, true), Table(lstCDNUR, true), Table(lstEXP, true),
                    Table(lstAT, true), Table(lstATADJ, true), sLogFileName) && bStatus;
                BindingGSTR1Summary();

                if (bReconciliation)
                {
                    _RecoFocusData = new GSTR1Reco { b2b = lstB2B, b2cl = lstB2CL, exp = lstEXP, cdnr = lstCDNR, cdnur = lstCDNUR, at = lstATUploadJs, txpd = lstATADJUploadJs, nil = lstExempInvoicesJs, b2cs = lstB2CSUploadJs, hsn = lstHSNTempJs, doc_issue = lstVoucherDocsJs };
                    _RecoGSTR1Data = GetReconcileDatafromGSTIN();
                    if (_RecoGSTR1Data == null)
                    {
                        return false;
                    }
                    bStatus = GSTR1RecoData(_RecoFocusData, _RecoGSTR1Data, ToDataTable(lstAll.Where(x => x.iFilingStatus > 0).ToList()), sLogFileName);
                }
                return bStatus;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] FocusDataToGSTR1ReportGrid : " + ex.Message);
                return false;
            }
        }
    }
}

/*
 * Loads one period's GSTR-1 sections through BLReturnsOnline, turns them into report rows, and
 * packs everything into one GSTR1FocusSyncRecoData. Rows are split by filing status, the
 * reconciliation view mixes report rows with raw section lists, and the upload view passes the raw
 * sections on. Errors come back through strError and never as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// The web GSTR-1's books data for a month (032's GSTController.GSTR1BooksData/.GSTR1Reconciliation/.GSTR1Upload), as the
        /// desktop screen's loader reads it: the period's sections from
        /// BLReturnsOnline.GetDradeVelR1Data under the filter (lstFilter, the tags of the
        /// multi-entity choice), one report row per invoice and note; FocusData the documents not
        /// yet filed, SyncData the filed ones (filing status 1 to 3), FocusSummary all of them,
        /// RecoData the B2B/B2CL/export/note rows the reconciliation compares with the portal's,
        /// UploadJs the section lists the upload takes. Status 0 with strError when nothing could
        /// be read. sLog is the callers' log text; nothing is added to it.
        /// </summary>
        public GSTR1FocusSyncRecoData FocusDataToGSTR1ReportGrid(int iCompId, string sDate, string sSEDates, List<GSTR1Filter> lstFilter, GSTPreferences objPref, int iMultiTag, string sCustFilterQry,
            string sTagMasterIds, int iPrefPlaceofSupply, ref string strError, ref string sLog, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bExcludeEInvData, bool bReconciliation)
        {
            // Created before the try so that every path returns an object. Status is set to 1 only
            // as the last step of a successful read, so a null section result or an exception
            // leaves it unset.
            GSTR1FocusSyncRecoData objData = new GSTR1FocusSyncRecoData();
            try
            {
                // The filter passes the period strings and the caller's flags on as given. Filter
                // gets a new InvoiceFilter rather than staying null.
                GSTInvoiceReturns oFilter = new GSTInvoiceReturns
                {
                    GSTReturnType = 1,
                    SourceType = 1,
                    bFocusOnlineReport = true,
                    sDateMonth = sDate,
                    sStartEndDate = sSEDates,
                    iPrefPlaceofSupply = iPrefPlaceofSupply,
                    iMultiEntityMasterId = iMultiTag,
                    sMultiEntityGroupMasterIds = sTagMasterIds,
                    iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery,
                    iAggregateTurnover = iAggregateTurnover,
                    bExcludeInvData = bExcludeEInvData,
                    bReconciliation = bReconciliation,
                    Filter = new InvoiceFilter()
                };
                string sError;
                GSTR1Sections oSections = new BLReturnsOnline().GetDradeVelR1Data(iCompId, objPref, oFilter, lstFilter, out sError);
                // A null result is the only failure checked here. The method then returns the
                // empty result, with strError set from sError.
                if (oSections == null)
                {
                    strError = sError;
                    return objData;
                }
                // The B2CS list joins the B2CS invoices with the CDNB2CS notes under one label.
                // The advance rows built from AT and ATADJ go only into lstAll and never into a
                // section list of their own.
                List<GSTR1Report> lstB2B = BLReturnsOnline.GetR1InvoiceRows(oSections.B2B, "B2B");
                List<GSTR1Report> lstB2CL = BLReturnsOnline.GetR1InvoiceRows(oSections.B2CL, "B2CL");
                List<GSTR1Report> lstB2CS = BLReturnsOnline.GetR1InvoiceRows(oSections.B2CS, "B2CS").Concat(BLReturnsOnline.GetR1NoteRows(oSections.CDNB2CS, "B2CS")).ToList();
                List<GSTR1Report> lstEXP = BLReturnsOnline.GetR1InvoiceRows(oSections.EXP, "EXP");
                List<GSTR1Report> lstCDNR = BLReturnsOnline.GetR1NoteRows(oSections.CDNR, "CDNR");
                List<GSTR1Report> lstCDNUR = BLReturnsOnline.GetR1NoteRows(oSections.CDNUR, "CDNUR");
                List<GSTR1Report> lstAll = lstB2B.Concat(lstB2CL).Concat(lstB2CS).Concat(lstEXP).Concat(lstCDNR).Concat(lstCDNUR).Concat(BLReturnsOnline.GetR1AdvanceRows(oSections.AT, oSections.ATADJ)).ToList();
                // lstB2CSJs is built from the B2CS invoices alone, using the place-of-supply
                // preference. The CDNB2CS notes reach the upload view separately.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSJs = BLReturnsOnline.GetR1B2CSRows(oSections.B2CS, iPrefPlaceofSupply);

                // The two filters split lstAll with no overlap. For example, rows with statuses 0,
                // -1 and 2 put two rows in FocusData and one in SyncData, while FocusSummary keeps
                // all three.
                objData.FocusData = lstAll.Where(x => x.iFilingStatus <= 0).ToList();
                objData.SyncData = lstAll.Where(x => x.iFilingStatus > 0).ToList();
                objData.FocusSummary = lstAll;
                objData.RecoData = new GSTR1Reco { b2b = lstB2B, b2cl = lstB2CL, exp = lstEXP, cdnr = lstCDNR, cdnur = lstCDNUR, at = oSections.AT, txpd = oSections.ATADJ, nil = oSections.Exempt, b2cs = lstB2CSJs, doc_issue = oSections.VoucherDocs };
                // The upload view takes the raw section lists, not report rows. lstHSNTempJs joins
                // only the invoice sections and exempt lines and leaves notes and advances out. A
                // null section there throws and ends in the catch.
                objData.UploadJs = new GSTR1UploadJs
                {
                    lstB2BUploadJs = oSections.B2B,
                    lstB2CLUploadJs = oSections.B2CL,
                    lstEXPUploadJs = oSections.EXP,
                    lstB2CSUploadJs = lstB2CSJs,
                    lstCDNRUploadJs = oSections.CDNR,
                    lstCDNURUploadJsB2CL = oSections.CDNUR,
                    lstCDNURUploadJsB2CS = oSections.CDNB2CS,
                    lstATUploadJs = oSections.AT,
                    lstATADJUploadJs = oSections.ATADJ,
                    lstExempInvoicesJs = oSections.Exempt,
                    lstHSNTempJs = oSections.B2B.Concat(oSections.B2CL).Concat(oSections.EXP).Concat(oSections.B2CS).Concat(oSections.Exempt).ToList(),
                    lstVoucherDocsJs = oSections.VoucherDocs,
                    lstDeliveryNotes = oSections.DeliveryNotes
                };
                objData.Status = 1;
                // strError receives sError on success as well, whatever it holds.
                strError = sError;
            }
            catch (Exception ex)
            {
                // objData is only assigned after all row lists are built. An exception while
                // building those lists therefore leaves it empty, and one while building UploadJs
                // leaves the row lists set but Status unset.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR1W FocusDataToGSTR1ReportGrid : " + ex.Message);
                strError = ex.Message;
            }
            return objData;
        }
    }
}

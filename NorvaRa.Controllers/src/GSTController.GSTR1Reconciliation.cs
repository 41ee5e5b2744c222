/*
 * Builds the GSTR-1 reconciliation grid for one company and return period. It first picks the
 * GSTIN and place-of-supply state to report under, either from a selected tag or from company
 * preferences, including an old GSTIN for old state code 25. It then checks the company's GST
 * fields and sales voucher mappings and loads the book-side rows through
 * objGSTR1W.FocusDataToGSTR1ReportGrid. When the returns-API credentials are valid, it also
 * fetches the filed return through GetReconcileDatafromGSTIN. Both sides go to
 * objGSTR1W.GSTR1RecoData, and the results are placed in ViewBag lists and counts for the
 * _GSTR1Grids partial. Setup failures come back as JSON with IsError, and an OTP demand comes back
 * as JSON with Message "OTP".
 */
using Focus.Common.DataStructs;
using DradeVel.IXVEBEX;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.UI;
using Newtonsoft.Json;
using DradeVel.DataStructs;
using System.IO;
using Newtonsoft.Json.Linq;
using DradeVel.Help;
using System.Web.SessionState;
using System.Text;
using System.Linq;
using System.ComponentModel.Design;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using TelsaRix.Schema.Models.GSTR1;
using System.Threading;
using System.Data.SqlTypes;
using TelsaRix.Schema.Models.GSTR9;
using TelsaRix.Schema.Models.GSTR3B;
using TelsaRix.Schema.Models.GSTR4;
using DocumentFormat.OpenXml.Wordprocessing;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns either JSON (setup errors, OTP prompt) or the _GSTR1Grids partial, so the caller
        /// must handle both response kinds.
        /// </summary>
        [HttpGet]
        public ActionResult GSTR1RecoData(int iCompanyId, string sDate, GSTR1Filter objfilter, bool bExcludeEInvData)
        {
            try
            {
                ViewBag.FileGSTR1API = false;
                ViewBag.ButtonType = "Reconciliation";
                ViewBag.EnableReturnsAPI = true;
                List<GSTR1Report> lstReport = new List<GSTR1Report>();
                List<GSTR1Report> lstMatchedReport = new List<GSTR1Report>();
                GSTR1Reco objReconciledData = new GSTR1Reco();
                string sMultiTagName = string.Empty;
                // The controller members sPrefGSTIN, iPrefPlaceofSupply and iMultiTag are reset to
                // empty, -1 and -1. A branch that assigns none of them therefore leaves these
                // sentinels in place for the data load.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1; 
                // Preferences are loaded for the year id derived from the company, so objPref
                // reflects that year's settings.
                int iYearId = IxlaBex.GST.BL.BLGeneralW.GetYearId(iCompanyId);
                GSTR1OfflineW objBL = new GSTR1OfflineW();
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strError);
                List<GSTR1Filter> lstFilter = GSTRFilterdata(iCompanyId, objfilter);
                // The period with spaces removed gives a flag that is compared as 0 or 1 below. A
                // value of 1 disables the old-GSTIN path in both the tag and no-tag branches.
                int iChkDamanDIU = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                string strTagName = string.Empty;
                // A positive objPref.iTag means GSTIN, state and turnover come from a tag entity
                // instead of the company preferences.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTags = objBLPreferences.GetTagsData(iCompanyId, objPref.iTag, ref strError);
                    // A null tag list returns strError as JSON. An empty list falls through with
                    // no assignments, so sPrefGSTIN stays empty and iPrefPlaceofSupply stays -1.
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            strTagName = lstTags[0].MasterName;
                            string sTagGSTIN = string.Empty;
                            bool bIsGroup = false;
                            // Only the first filter's TagVal is read. With no filter, or a TagVal
                            // of 0, iMultiTag stays -1, yet the name lookups below still run with
                            // -1.
                            if (lstFilter.Count() > 0 && lstFilter[0].TagVal > 0)
                            {
                                iMultiTag = lstFilter[0].TagVal;
                                if (!(iMultiTag > 0))
                                {
                                    return Json(new { IsError = true, Message = "Selected tag (" + strTagName + ")  selection is mandatory." });
                                }
                                decimal fAggregateTurnOverLFY = 0;
                                decimal fAggregateTurnOverAprJun = 0;
                                // Returns the tag GSTIN and fills bIsGroup and both turnover
                                // figures through ref parameters.
                                sTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref strError);
                                // Only last-year turnover must be positive; the April–June figure
                                // is not checked.
                                if (fAggregateTurnOverLFY <= 0)
                                {
                                    return Json(new { IsError = true, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + strTagName + ")." });
                                }
                                int iOldStateCode = 0;
                                strError = string.Empty;
                                // When the flag is 1 the old-GSTIN lookup is skipped, so
                                // iOldStateCode stays 0 and the current-GSTIN branch runs.
                                string sOldGSTIN = iChkDamanDIU == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompanyId, objPref.iTag, iMultiTag, ref iOldStateCode, ref strError);
                                // Example: flag 0, old state code 25 and old GSTIN non-empty gives
                                // sPrefGSTIN = old GSTIN and iPrefPlaceofSupply = 25. Any other
                                // combination uses the tag's current GSTIN and its state.
                                if (iChkDamanDIU == 0 && iOldStateCode == 25)
                                {
                                    if (string.IsNullOrWhiteSpace(sOldGSTIN))
                                    {
                                        return Json(new { IsError = true, Message = "Selected tag (" + strTagName + ") OLD GSTIN can not be empty." });
                                    }
                                    sPrefGSTIN = sOldGSTIN;
                                    iPrefPlaceofSupply = iOldStateCode;
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(sTagGSTIN))
                                    {
                                        return Json(new { IsError = true, Message = "Selected tag (" + strTagName + ") GSTIN can not be empty." });
                                    }
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref strError);
                                    sPrefGSTIN = sTagGSTIN;
                                }
                                // The tag turnovers are copied into objPref because objPref is
                                // what the data load receives, so it sees tag-level figures rather
                                // than the preference values.
                                objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                            }
                            sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyId, objPref.iTag, iMultiTag, ref strError);
                            sMultiTagName = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sMultiTagName))
                            {
                                // When no tag name is found, the numeric tag id is used as text;
                                // for example, -1 becomes "-1".
                                sMultiTagName = iMultiTag.ToString();
                            }
                        }
                    }
                    else
                    {
                        return Json(new { IsError = true, Message = strError });
                    }
                }
                else
                {
                    // In the no-tag branch, a missing or non-numeric sOLDStateCode parses to 0,
                    // which selects the current GSTIN.
                    int iOldStateCode = 0;
                    int.TryParse(objPref.sOLDStateCode, out iOldStateCode);
                    if (iChkDamanDIU == 0 && iOldStateCode > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOldStateCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // Convert.ToInt32 throws on a non-numeric state code, which ends in the
                        // outer catch.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                int iSEDateTag = 0;
                int iSEDateQry = 0;
                // Derives a date-range string plus two ints via ref. iSEDateTag also drives the
                // field check, and all three are passed to the data load.
                string strSEDates = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iSEDateTag, ref iSEDateQry);
                string strLogFileNamez = "";
                StringBuilder sbCheckErrCmpFields = objBLGen.CheckGSTFieldsValid(iCompanyId, ref strError, iSEDateTag);
                if (sbCheckErrCmpFields != null)
                {

                    // Any missing-field text stops the request: it is logged, and the empty grid
                    // is returned with ViewBag.Exception set to the log path under the temp
                    // folder's DradeVelLog subfolder.
                    if (sbCheckErrCmpFields.ToString().Trim() != "")
                    {
                        if (sbCheckErrCmpFields.ToString().Trim() != "") objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + sbCheckErrCmpFields.ToString(), ref strLogFileNamez);
                        string LogFileName = Path.GetTempPath() + "DradeVelLog\\" + strLogFileNamez + "";
                        ViewBag.GSTR1FocusData = lstReport;
                        ViewBag.Exception = LogFileName;

                        ViewBag.CountRows = "";
                        ViewBag.Summarylist = new List<GSTR1Report>();

                        // The session flag chooses the Version label, and IsFocusX is only
                        // evaluated for the "Focusweb" label.
                        if (Convert.ToBoolean(Session["bValreNix_Version"])) ViewBag.Version = "Lyte";
                        else
                        {
                            ViewBag.Version = "Focusweb";
                            ViewBag.isFocusX = IsFocusX(objPref);
                        }
                        ViewBag.YearDropDown = sDate;
                        return PartialView("_GSTR1Grids", lstReport);
                    }
                }


                List<VoucherMapping> lstSectionsData = objBLPreferences.GetSectionsDataforExcelUpload(iCompanyId, ref strError);
                // Without sales voucher mappings there is nothing to load, so the empty grid is
                // returned with a notice.
                if (lstSectionsData.Count <= 0 || lstSectionsData == null)
                {
                    ViewBag.GSTR1FocusData = lstReport;
                    ViewBag.CountRows = "";
                    ViewBag.NoSalesVoucherMapped = string.Format("No sales vouchers are mapped in Voucher Mapping screen under preferences level.", "Focus8GST");
                    ViewBag.YearDropDown = sDate;
                    return PartialView("_GSTR1Grids", lstReport);

                }

                // The load returns up to three parts: FocusData becomes the page model, SyncData
                // the matched rows, and RecoData the book side passed to reconciliation. Null or
                // empty parts keep the empty defaults created above.
                GSTR1FocusSyncRecoData objFocusSyncRecoData = new GSTR1FocusSyncRecoData();
                string sCustFltrQry = "";
                objFocusSyncRecoData = objGSTR1W.FocusDataToGSTR1ReportGrid(iCompanyId, sDate, strSEDates, lstFilter, objPref, iMultiTag, sCustFilterQry, sMultiTagName, iPrefPlaceofSupply, ref strError, ref sCustFltrQry, iSEDateTag, iSEDateQry, bExcludeEInvData, false);
                if (objFocusSyncRecoData.FocusData != null && objFocusSyncRecoData.FocusData.Count > 0)
                {
                    lstReport = objFocusSyncRecoData.FocusData;
                }
                if (objFocusSyncRecoData.SyncData != null && objFocusSyncRecoData.SyncData.Count > 0)
                {
                    lstMatchedReport = objFocusSyncRecoData.SyncData;
                }
                if (objFocusSyncRecoData.RecoData != null)
                {
                    objReconciledData = objFocusSyncRecoData.RecoData;
                }
                // The model carries lstReport, while ViewBag.GSTR1FocusData is reset to an empty
                // list for this view.
                ViewBag.GSTR1FocusData = new List<GSTR1Report>();
                ViewBag.Message = null;
                ViewBag.CountRows = "";
                //Generating token , getting data from offline/gstn  => compare and reco the data 
                bool isOTPRequest = false;
                GSTR1_Total objGSTR1 = new GSTR1_Total();
                long lngCDID = 0;
                string strUserName = string.Empty;
                string strEWBUserName = string.Empty;
                string CalType = string.Empty;
                string strReturnPeriod = sDate.Replace(" ", "");
                int iMTagId = 0;
                // The tag id is 0 when no tag is configured; otherwise it is the selected tag,
                // which may still be -1.
                if (objPref.iTag > 0)
                {
                    iMTagId = iMultiTag;
                }
                // Checks stored returns credentials for the period and tag, filling both user
                // names and CalType. When this is false the fetch is skipped, objGSTR1 stays empty
                // and the "No focus data" message below is shown.
                bool IsValidPayLoad = new ClsDradeVel().IsValidReturnsPayloadData(iCompanyId, strReturnPeriod, iMTagId, ref strUserName, ref strEWBUserName, ref CalType, ref strError);




                if (IsValidPayLoad)
                {
                    // A session CDID takes precedence; otherwise a new one is obtained from
                    // GETFocus_CDID(false).
                    if (Session["CDID"] != null)
                    {
                        lngCDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        lngCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));

                    }
                    strError = string.Empty;
                    objGSTR1 = GetReconcileDatafromGSTIN(iCompanyId, sDate, lngCDID, strUserName, strEWBUserName, CalType, ref isOTPRequest, ref strError);
                    // The OTP check comes before the error check, so an OTP demand is reported
                    // even if strError was also set.
                    if (isOTPRequest)
                    {
                        // The user name, EWB user name and CalType are echoed back so the client
                        // can run the OTP step.
                        return Json(new { IsOTPRequest = false, Message = "OTP", MobileNo = strUserName, EmailId = strEWBUserName, CalType = CalType });
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(strError))
                        {
                            return Json(new { IsError = true, Message = strError });
                        }
                    }
                }
                // Null-normalizing the return and its five section lists keeps the Count checks
                // below from throwing.
                if (objGSTR1 == null)
                {
                    objGSTR1 = new GSTR1_Total();
                }
                if (objGSTR1.b2b == null)
                    objGSTR1.b2b = new List<B2B_Outward>();
                if (objGSTR1.b2cl == null)
                    objGSTR1.b2cl = new List<B2CL_Outward>();
                if (objGSTR1.exp == null)
                    objGSTR1.exp = new List<EXP_Outward>();
                if (objGSTR1.cdnr == null)
                    objGSTR1.cdnr = new List<CDNR_Outward>();
                if (objGSTR1.cdnur == null)
                    objGSTR1.cdnur = new List<CDNUR_Outward>();
                // Only b2b, b2cl, exp, cdnr and cdnur are checked; if all five are empty,
                // reconciliation is not attempted.
                if (objGSTR1.b2b.Count > 0 || objGSTR1.exp.Count > 0 || objGSTR1.b2cl.Count > 0 || objGSTR1.cdnr.Count > 0 || objGSTR1.cdnur.Count > 0)
                {
                    string strRecoError = string.Empty;
                    GSTR1FocusSyncRecoData objReconcilegstr1sales = objGSTR1W.GSTR1RecoData(objReconciledData, objGSTR1, lstFilter, ref strRecoError);
                    // A null result means reconciliation produced nothing. Matched rows and
                    // metrics are still shown, with an empty mismatch list and any error text.
                    if (objReconcilegstr1sales == null)
                    {
                        if (!string.IsNullOrWhiteSpace(strRecoError))
                        {
                            ViewBag.ReconcileError = strRecoError;
                        }
                        // Each count is set to the row number, or to "" when empty, so the view
                        // shows a blank instead of 0.
                        if (lstMatchedReport != null && lstMatchedReport.Count > 0)
                        {
                            int iCountRows = lstMatchedReport.Count();
                            ViewBag.GSTR1MatchedData = lstMatchedReport;
                            ViewBag.CountMatchedRows = iCountRows;
                        }
                        else
                        {
                            ViewBag.GSTR1MatchedData = new List<GSTR1Report>();
                            ViewBag.CountMatchedRows = "";
                        }
                        ViewBag.SalesMetrics = BindFgridSalesMetrics(lstMatchedReport, new List<GSTR1Report>());

                    }
                    else
                    {
                        if (lstMatchedReport != null && lstMatchedReport.Count > 0)
                        {
                            int iCountRows = lstMatchedReport.Count();
                            ViewBag.GSTR1MatchedData = lstMatchedReport;
                            ViewBag.CountMatchedRows = iCountRows;
                        }
                        else
                        {
                            ViewBag.GSTR1MatchedData = new List<GSTR1Report>();
                            ViewBag.CountMatchedRows = "";
                        }
                        if (objReconcilegstr1sales.MismatchedData != null && objReconcilegstr1sales.MismatchedData.Count > 0)
                        {
                            int iCountRows = objReconcilegstr1sales.MismatchedData.Count();
                            ViewBag.GSTR1MisMatchedData = objReconcilegstr1sales.MismatchedData;
                            ViewBag.CountMisMatchedRows = iCountRows;
                        }
                        else
                        {
                            ViewBag.GSTR1MisMatchedData = new List<GSTR1Report>();
                            ViewBag.CountMisMatchedRows = "";
                        }
                        // Sales metrics combine the matched rows from the load with the mismatched
                        // rows from reconciliation.
                        ViewBag.SalesMetrics = BindFgridSalesMetrics(lstMatchedReport, objReconcilegstr1sales.MismatchedData);
                        // The two lists below show rows split by whether the account is available,
                        // each with its own count.
                        if (objReconcilegstr1sales.AvailableAcctsData != null && objReconcilegstr1sales.AvailableAcctsData.Count > 0)
                        {
                            int iCountRows = objReconcilegstr1sales.AvailableAcctsData.Count();
                            ViewBag.GSTR1AvailableAcctsData = objReconcilegstr1sales.AvailableAcctsData;
                            ViewBag.CountAvailableAcctsRows = iCountRows;
                        }
                        else
                        {
                            ViewBag.GSTR1AvailableAcctsData = new List<GSTR1Report>();
                            ViewBag.CountAvailableAcctsRows = "";
                        }
                        if (objReconcilegstr1sales.NotAvailableAcctsData != null && objReconcilegstr1sales.NotAvailableAcctsData.Count > 0)
                        {
                            int iCountRows = objReconcilegstr1sales.NotAvailableAcctsData.Count();
                            ViewBag.GSTR1NotAvailableAcctsData = objReconcilegstr1sales.NotAvailableAcctsData;
                            ViewBag.CountNotAvailableAcctsRows = iCountRows;
                        }
                        else
                        {
                            ViewBag.GSTR1NotAvailableAcctsData = new List<GSTR1Report>();
                            ViewBag.CountNotAvailableAcctsRows = "";
                        }
                    }
                }
                else
                {
                    // This message is based only on the fetched return having no rows in those
                    // five sections, whether or not book rows were loaded.
                    ViewBag.ReconcileError = "No focus data found for reconciliation.";
                }
                // Delays the response by one second before returning the grid.
                Thread.Sleep(1000);
                return PartialView("_GSTR1Grids", lstReport);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message, and the grid is returned with whatever
                // ViewBag.GSTR1FocusData held at that point.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EditProvAst" + ex.Message);
                ViewBag.RecolationError = "No focus data found for reconciliation.";
                return PartialView("_GSTR1Grids", ViewBag.GSTR1FocusData);
            }

        }
    }
}

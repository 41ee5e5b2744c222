/*
 * Builds the GSTR-1 view for one return period from the company's own books, or writes the offline
 * JSON output instead when sOutput is "JSON". It loads preferences first, and turns on the
 * returns-API features only when the global switch is on and credentials exist. It then picks the
 * GSTIN and place-of-supply code to report under. A multi-entity company takes these from the
 * selected tag; any other company takes them from the old or current preference values. Those
 * values and a date-derived filter condition go either to the offline JSON generator or to the
 * grid builder, whose result is cached in session and split into books rows, sync rows and a
 * summary for the _GSTR1Grids partial view. The controller fields objPref, sPrefGSTIN,
 * iPrefPlaceofSupply, iMultiTag and sMultiCompanyName are overwritten by each call, and validation
 * failures return a JSON object with error set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using DotNet.Highcharts;
using System.Web.Mvc;
using System.Security.Principal;
using ClosedXML.Excel;
using System.IO.Compression;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using TelsaRix.Schema;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using NorvaRa.Models;
using Newtonsoft.Json;
using Focus.GSTN.API;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        #region GSTR1 Grids
        /// <summary>
        /// sDate is the period text and has its spaces stripped before each lookup that uses it.
        /// chkboxunsyn goes only to the summary binder and back to the view, and bExcludeEInvData
        /// is passed unchanged to whichever generator runs.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR1data(int iCompanyId, string sDate, GSTR1Filter objfilter, bool chkboxunsyn, string sOutput, bool bExcludeEInvData)
        {
            try
            {

                // The early tag-validation returns and the JSON branch return without writing the
                // matching end marker; the grid returns and the catch do write one.
                WriteToFile("GSTR1 Online FocusData start", iCompanyId);

                ViewBag.FileGSTR1API = false;
                ViewBag.ButtonType = "FocusData";
                List<ReturnsCredentials> Credentials = new List<ReturnsCredentials>();
                List<GSTR1Report> returnresult = new List<GSTR1Report>();
                List<GSTR1Report> returnSyncresult = new List<GSTR1Report>();

                ViewBag.EnableReturnsAPI = false;
                string sStatus = "Disable";
                int iYearId = FConvert.GetYearId(iCompanyId);
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strError);
                // ViewBag.EnableReturnsAPI becomes true only when the global returns switch is on
                // and at least one credential is stored for the company and its tag setting.
                if (!GSTNConstants.GSTReturnsAPIEnable)
                {
                    sStatus = "Disable";
                }
                else
                {
                    // The same credential list later decides whether saved GSTR1 payloads are
                    // looked up for this period.
                    Credentials = objBLPreferences.GetReturnsCredentials(iCompanyId, objPref.iTag, ref strError);
                    if (Credentials.Count > 0)
                    {
                        ViewBag.EnableReturnsAPI = true;
                    }
                }

                Session["GSTAPI"] = sStatus;

                string sClientTAN = string.Empty;
                string sValidationLog = string.Empty;

                // These shared fields are reset on every call so values from an earlier request
                // cannot carry over; the branches below assign them.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW objGSTR1OffW = new GSTR1OfflineW();

                List<GSTR1Filter> lstvalueType = new List<GSTR1Filter>();

                // The first filter row's TagVal is what selects the multi-entity tag below.
                lstvalueType = GSTRFilterdata(iCompanyId, objfilter);

                // The flag from this period decides whether old GSTIN and state values may be
                // used; when it is 1 they are skipped.
                int iDOffDaman = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));

                if (objPref.iTag > 0)//Multientity
                {
                    List<TagDetails> tagdetails = objBLPreferences.GetTagsData(iCompanyId, objPref.iTag, ref strError);
                    if (tagdetails != null)
                    {
                        if (tagdetails.Count() > 0)
                        {
                            // Only the first tag's name is used, and only in error messages and
                            // nowhere in the data.
                            string sTagName = tagdetails[0].MasterName;
                            string sTagGSTIN = string.Empty;

                            bool bIsGroup = false;
                            // Tag validation runs only when a tag value was chosen. If none was,
                            // sPrefGSTIN stays empty, iPrefPlaceofSupply stays -1, and the
                            // company-name and client-TAN lookups still run with iMultiTag at -1.
                            if (lstvalueType.Count() > 0 && lstvalueType[0].TagVal > 0)
                            {
                                iMultiTag = lstvalueType[0].TagVal;

                                if (iMultiTag <= 0)
                                {
                                    return Json(new { error = true, message = "Selected tag (" + sTagName + ")  selection is mandatory." });
                                }

                                decimal ATO_LFY = 0, ATO_ATFY = 0;
                                // One call returns the tag GSTIN and, through ref parameters, the
                                // group flag and both aggregate turnover figures.
                                sTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref ATO_LFY, ref ATO_ATFY, ref strError);

                                // A zero or negative last-year turnover rejects the request before
                                // any data is built.
                                if (ATO_LFY <= 0)
                                {
                                    return Json(new { error = true, message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTagName + ")." });
                                }
                                int iTagState = 0;
                                strError = string.Empty;

                                // With the flag at 1 no old state is looked up, so iTagState stays
                                // 0 and the current-GSTIN checks below decide.
                                string sState = iDOffDaman == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompanyId, objPref.iTag, iMultiTag, ref iTagState, ref strError);

                                // Example: flag 0, tag state 25 and a non-empty old GSTIN means
                                // reporting under that old GSTIN with place of supply 25. Any
                                // other state needs a non-empty current tag GSTIN, with the place
                                // of supply from the group lookup.
                                if (iDOffDaman == 0 && iTagState == 25)
                                {
                                    if (string.IsNullOrWhiteSpace(sState))
                                    {
                                        return Json(new { error = true, message = "Selected tag (" + sTagName + ") OLD GSTIN can not be empty." });
                                    }
                                    sPrefGSTIN = sState;
                                    iPrefPlaceofSupply = iTagState;
                                }
                                else if (string.IsNullOrWhiteSpace(sTagGSTIN))
                                {
                                    return Json(new { error = true, message = "Selected tag (" + sTagName + ") GSTIN can not be empty." });
                                }
                                else
                                {
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref strError);
                                    sPrefGSTIN = sTagGSTIN;
                                }
                                // The tag's turnovers replace the preference turnovers on objPref,
                                // which both generators receive.
                                objPref.fAggregateTurnOverLFY = ATO_LFY;
                                objPref.fAggregateTurnOverAprJun = ATO_ATFY;
                            }



                            sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyId, objPref.iTag, iMultiTag, ref strError);
                            sClientTAN = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref strError);
                            // Without a stored TAN the tag id's text stands in as the client
                            // identifier; for example, tag 12 gives "12".
                            if (string.IsNullOrWhiteSpace(sClientTAN))
                            {
                                sClientTAN = iMultiTag.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Only a null tag list reports strError; an empty list falls through with
                        // no error and no tag values set.
                        return Json(new { error = true, message = strError });
                    }
                }
                else
                {
                    int iStateCode = 0;
                    if (Int32.TryParse(objPref.sOLDStateCode, out iStateCode))
                    {

                    }

                    // Example: sOLDStateCode "7" with flag 0 selects the old GSTIN and code 7. An
                    // empty or non-numeric old code leaves iStateCode at 0, so the current GSTIN
                    // is used. An empty sStateCode then gives 0, and a non-numeric one throws into
                    // the outer catch.
                    if (iDOffDaman == 0 && iStateCode > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iStateCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }

                }

                string sFileName = string.Empty; int iSearchTextCount = 0, iValidationCnt = 0;

                // Produces the date filter condition and, through ref parameters, two counts;
                // iValidationCnt feeds the field check and both generators, and iSearchTextCount
                // feeds both generators.
                string sValidateTabFilterCond = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iValidationCnt, ref iSearchTextCount);
                // A non-empty result lists missing GST fields. Those are written to a log, and an
                // empty grid is returned with ViewBag.Exception holding the log path under the
                // temp DradeVelLog folder.
                StringBuilder sGSTAdditionalFields = objBLGen.CheckGSTFieldsValid(iCompanyId, ref strError, iValidationCnt);
                if (sGSTAdditionalFields != null)
                {
                    if (sGSTAdditionalFields.ToString().Trim() != "")
                    {
                        if (sGSTAdditionalFields.ToString().Trim() != "")
                            objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + sGSTAdditionalFields.ToString(), ref sFileName);

                        // sFileName is the name LogFile produced through its ref parameter.
                        string sFilePath = System.IO.Path.GetTempPath() + "DradeVelLog\\" + sFileName;
                        ViewBag.GSTR1FocusData = returnresult;
                        ViewBag.Exception = sFilePath;
                        ViewBag.CountRows = "";
                        ViewBag.Summarylist = new List<GSTR1Report>();
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        {
                            ViewBag.Version = "Lyte";
                        }
                        else
                        {
                            ViewBag.Version = "Focusweb";
                            ViewBag.isFocusX = IsFocusX(objPref);
                        }
                        ViewBag.YearDropDown = sDate;
                        WriteToFile("GSTR1 Online FocusData end", iCompanyId);
                        return PartialView("_GSTR1Grids", returnresult);
                    }
                }




                // With no mapped sales vouchers the grid is returned empty with an explanatory
                // message, and no data is generated.
                List<VoucherMapping> lsVouMapp = objBLPreferences.GetSectionsDataforExcelUpload(iCompanyId, ref strError);

                string strFinalOutputFile;
                string sRetPeriod = string.Empty, json;
                int iJsonRecordCount;

                if (lsVouMapp.Count <= 0 || lsVouMapp == null)
                {
                    ViewBag.GSTR1FocusData = returnresult;
                    ViewBag.CountRows = "";
                    ViewBag.NoSalesVoucherMapped = string.Format("No sales vouchers are mapped in Voucher Mapping screen under preferences level.", "Focus8GST");
                    ViewBag.YearDropDown = sDate;
                    WriteToFile("GSTR1 Online FocusData end", iCompanyId);
                    return PartialView("_GSTR1Grids", returnresult);
                }

                // This branch returns before the grid builder runs, so neither the session cache
                // nor the grid ViewBag entries are set.
                if (sOutput == "JSON")
                {
                    sRetPeriod = string.Empty;
                    iJsonRecordCount = 0;
                    strFinalOutputFile = string.Empty;

                    // The generator returns a text result and passes back the record count and
                    // output file name through ref parameters.
                    json = objGSTR1OffW.UploadExcelDataToOfflineTool(iCompanyId, sDate, sValidateTabFilterCond, lstvalueType, sCustFilterQry, iMultiTag, iPrefPlaceofSupply, true, sPrefGSTIN, sClientTAN, objPref, "JSON", ref iJsonRecordCount, iValidationCnt, iSearchTextCount, bExcludeEInvData, ref strFinalOutputFile);
                    int iIsFLYTE = 0;

                    bool isValreNix_version = Convert.ToBoolean(Session["bValreNix_Version"]);
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                    {
                        iIsFLYTE = 1;
                    }

                    // The CDID comes from session or, failing that, from the general layer by
                    // version flag. Tracking is saved only when tracking is enabled and this value
                    // is non-empty.
                    string sCDID = string.Empty;

                    if (Session["CDID"] != null)
                    {
                        sCDID = Session["CDID"].ToString();
                    }
                    else
                    {
                        sCDID = objBLGen.GETFocus_CDID(isValreNix_version);
                    }

                    if (!string.IsNullOrWhiteSpace(json))
                    {

                        // A result containing ".log" is returned as-is, and its tracking record is
                        // saved with status argument 1 and the output file name. Any other
                        // non-empty result is tracked with 0 and an empty file name and returned
                        // with ".json" appended, so "abc" becomes "abc.json".
                        if (json.Contains(".log"))
                        {
                            if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCDID))
                            {
                                sRetPeriod = objBLGen.GetJGTRetPeriod(sDate);
                                int reaValue = new BL_General().SaveJsonGenerationTracking(sRetPeriod, iCompanyId, sPrefGSTIN, sMultiCompanyName, 1, iIsFLYTE, sCDID, 1, iJsonRecordCount, iMultiTag, strFinalOutputFile, Convert.ToString(objPref.iProductVersion), 0, ref strError);
                            }
                            return Json(json);
                        }


                        if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCDID))
                        {
                            sRetPeriod = objBLGen.GetJGTRetPeriod(sDate);
                            int reaValue = new BL_General().SaveJsonGenerationTracking(sRetPeriod, iCompanyId, sPrefGSTIN, sMultiCompanyName, 1, iIsFLYTE, sCDID, 0, iJsonRecordCount, iMultiTag, "", Convert.ToString(objPref.iProductVersion), 0, ref strError);
                        }

                        return Json(json + ".json");
                    }
                    else
                    {
                        // An empty or whitespace result is returned unchanged and never tracked.
                        return Json(json);
                    }
                }

                GSTR1FocusSyncRecoData gstR1FocusSyncRecoData = new GSTR1FocusSyncRecoData();
                // One builder call yields both the books rows and the sync rows, and appends any
                // validation messages to sValidationLog through its ref parameter.
                gstR1FocusSyncRecoData = objGSTR1W.FocusDataToGSTR1ReportGrid(iCompanyId, sDate, sValidateTabFilterCond, lstvalueType, objPref, iMultiTag, sCustFilterQry, sClientTAN, iPrefPlaceofSupply, ref strError, ref sValidationLog, iValidationCnt, iSearchTextCount, bExcludeEInvData, false);

                if (gstR1FocusSyncRecoData.FocusData != null && gstR1FocusSyncRecoData.FocusData.Count > 0)
                {
                    returnresult = gstR1FocusSyncRecoData.FocusData;
                }

                if (gstR1FocusSyncRecoData.SyncData != null && gstR1FocusSyncRecoData.SyncData.Count > 0)
                {
                    returnSyncresult = gstR1FocusSyncRecoData.SyncData;
                }

                // The full object, including null or empty lists, replaces whatever earlier
                // request left in session under this key.
                Session["FocusSyncRecoData"] = gstR1FocusSyncRecoData;

                List<GSTR1Report> returnsummaryresult = new List<GSTR1Report>();
                // The summary is always bound, but the view gets it only when books rows exist;
                // otherwise an empty summary list is shown.
                returnsummaryresult = objGSTR1W.BindingGSTR1Summary(chkboxunsyn);

                if (Credentials.Count > 0)
                {
                    BLReturnsFiling objBLReturnsFiling = new BLReturnsFiling();
                    // The period string is stripped of spaces and converted to return-period form
                    // before the payload lookup.
                    string retperiod = sDate.Replace(" ", "");
                    retperiod = objBLGen.GetRetPeriod(retperiod);
                    strError = string.Empty;
                    List<PayloadAPIDetails> lstPayloadAPIDetails = objBLReturnsFiling.GetPayloadAPIDetails(iCompanyId, sPrefGSTIN, "", retperiod, ref strError);

                    // Any payload entry for "Save GSTR1" with status "1" enables the file-GSTR1
                    // action in the view.
                    if (lstPayloadAPIDetails.Count(x => x.APIName == "Save GSTR1" && x.Status == "1") > 0)
                    {
                        ViewBag.FileGSTR1API = true;
                    }
                }

                if (returnresult.Count > 0 && returnresult != null)
                {
                    int CountRows = returnresult.Count();
                    ViewBag.GSTR1FocusData = returnresult;
                    ViewBag.CountRows = CountRows;
                    ViewBag.Summarylist = returnsummaryresult;
                    ViewBag.Checkboxunsyndata = chkboxunsyn;

                }
                else
                {
                    ViewBag.GSTR1FocusData = returnresult;
                    ViewBag.Message = "No focus data found!";
                    ViewBag.CountRows = "";
                    ViewBag.Summarylist = new List<GSTR1Report>();
                }

                // Sync Logics
                if (ViewBag.EnableReturnsAPI)
                {
                    // Sync rows reach the view only while the returns API is enabled; otherwise
                    // GSTR1SyncData and CountSyncRows are never set.
                    if (returnSyncresult.Count > 0 && returnSyncresult != null)
                    {
                        ViewBag.GSTR1SyncData = returnSyncresult;
                        ViewBag.CountSyncRows = returnSyncresult.Count();
                    }
                    else
                    {
                        ViewBag.GSTR1SyncData = returnSyncresult;
                        ViewBag.CountSyncRows = "";
                    }
                }

                // Metrics are computed before the status update below, so they see the statuses
                // the builder returned. returnresult is the same list instance held by ViewBag
                // and, when it is non-empty, by the session object.
                ViewBag.SalesMetrics = BindFgridSalesMetrics(returnresult, returnSyncresult);
                returnresult.ForEach(x => x.Status = "Un-synced");

                if (!string.IsNullOrWhiteSpace(sValidationLog))
                {
                    ViewBag.ValidationLog = sValidationLog;
                }

                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    ViewBag.Version = "Lyte";
                }
                else
                {
                    ViewBag.Version = "Focusweb"; ViewBag.isFocusX = IsFocusX(objPref);

                }
                ViewBag.YearDropDown = sDate;
                Thread.Sleep(100);
                WriteToFile("GSTR1 Online FocusData end", iCompanyId);
                return PartialView("_GSTR1Grids", returnresult);
            }
            catch (Exception e)
            {
                // Any exception, including a bad state-code conversion, returns a JSON error
                // carrying the exception message instead of the view; the ViewBag message set here
                // is never rendered.
                WriteToFile("GSTR1 Online FocusData end with error", iCompanyId);
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : GSTR1data" + e.Message);
                ViewBag.Message = "No focus data found!";
                return Json(new { error = true, message = e.Message });
            }

        }
        #endregion GSTR1 Grids
    }
}

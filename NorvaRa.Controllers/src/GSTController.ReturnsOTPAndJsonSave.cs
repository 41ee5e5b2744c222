/*
 * Two POST actions connect GST returns to a GSTN API client. ReturnsGetOTP stores the taxpayer's
 * GST user name, either for a multi-entity tag or in the integration details. It then has a
 * check-taxpayer service confirm that online integration is enabled for the GSTIN, and requests an
 * access token with action OTPREQUEST; an empty token tells the client to show the OTP form.
 * SaveGSTJsonDataToAPI resolves which GSTIN and place of supply a return belongs to and builds the
 * return JSON for form type 1, 3 or 4. It then requests a token and, once one exists, sends the
 * JSON with action RETSAVE. Both actions overwrite shared controller fields (objPref, strError,
 * sPrefGSTIN, iPrefPlaceofSupply, iMultiTag) and read the session keys CDID and bValreNix_Version.
 */
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using DradeVel.BL;
using System.Dynamic;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR3B;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Answers with bNextForm true only when the token call succeeds and yields an empty token,
        /// meaning the client must next collect an OTP; the response then carries the trimmed
        /// GSTIN, user name, state code and tag id for that form. Every refusal answers bNextForm
        /// false with a message. A successful call that already yields a token, or a blank user
        /// name, ends at the empty-message response at the bottom. Any exception is logged and its
        /// message returned.
        /// </summary>
        [HttpPost]
        public ActionResult ReturnsGetOTP(int CompanyId, ReturnsCredentials _GSTCredentials)
        {
            try
            {
                // A blank or whitespace user name skips all work, including the save, and reaches
                // the generic empty-message response at the end.
                if (!string.IsNullOrWhiteSpace(_GSTCredentials.sGSTUserName))
                {
                    bool bFlag = true;
                    string strJson = string.Empty;
                    string CDID = string.Empty;
                    bool bValreNixVersion = Convert.ToBoolean(Session["bValreNix_Version"]);

                    // The state code defaults to "0" and is otherwise the first two characters of
                    // the GSTIN, e.g. a GSTIN starting "27" gives "27"; the length check keeps
                    // Substring from throwing on a one-character value.
                    string sGSTStateCode = "0";
                    if (!string.IsNullOrWhiteSpace(_GSTCredentials.sGSTIN))
                    {
                        if (_GSTCredentials.sGSTIN.Length > 1)
                        {
                            sGSTStateCode = _GSTCredentials.sGSTIN.Substring(0, 2);
                        }
                    }

                    // The CDID cached in session wins; otherwise it is looked up with the
                    // session's version flag.
                    if (Session["CDID"] != null)
                    {
                        CDID = Session["CDID"].ToString();
                    }
                    else
                    {
                        CDID = objBLGen.GETFocus_CDID(bValreNixVersion);
                    }

                    // An empty CDID becomes 0; a non-numeric one makes Convert.ToInt64 throw,
                    // which the catch below turns into an error message.
                    long focusCDID = string.IsNullOrWhiteSpace(CDID) ? 0 : Convert.ToInt64(CDID);
                    int yearID = FConvert.GetYearId(CompanyId);
                    // Preferences must already exist with a positive iCDId; otherwise nothing is
                    // saved and the user is told to save preferences first. objPref is a shared
                    // field and is replaced here on each call.
                    objPref = objBLPreferences.GetPreferencesDetails(CompanyId, yearID, ref strError);

                    if (objPref != null && objPref.iCDId > 0)
                    {
                        // With a tag master id the user name is stored per entity, with the other
                        // detail fields passed as empty strings; without one, the integration
                        // details are loaded, given the new user name and saved with the
                        // preferences. The save happens before the portal is contacted, so it
                        // persists even if the checks below fail.
                        if (_GSTCredentials.iTagMasterId > 0)
                        {
                            string sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                            SaveTaxpayerdetailsMultiEntity(CompanyId, objPref.iTag, objPref.sPatchVersion, focusCDID, sCompanyCode, _GSTCredentials.iTagMasterId, "", "", "", "", _GSTCredentials.sGSTUserName);
                        }
                        else
                        {
                            GSTIntegration objGSIn = objBLPreferences.GetIntegrationDetails(CompanyId, ref strError);
                            objGSIn.sUserName = _GSTCredentials.sGSTUserName;
                            SaveTaxpayerdetails(objPref, objGSIn);
                        }
                    }
                    else
                    {
                        return Json(new { bNextForm = false, msg = "First save preferences" });
                    }

                    // The check-taxpayer call is made with the numeric CDID and the raw GSTIN. A
                    // status of -1 or 0 is a refusal, reported with the service's own message when
                    // it sends one and a fixed text otherwise.
                    Focus.GSTN.API.Clients.EWayBill CL = new Focus.GSTN.API.Clients.EWayBill();

                    Focus.GSTN.API.Models.EWayBill.CheckTaxpayer _Input = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                    _Input.iCDIDNo = focusCDID;
                    _Input.sGSTINNo = _GSTCredentials.sGSTIN;

                    string strURL = Focus.GSTN.API.GSTNConstants.Check_TaxpayerURL;
                    _Input.iCheckEnable = 4;

                    Focus.GSTN.API.Models.EWayBill.FResult objtResult = CL.Check_Taxpayer(strURL, _Input);

                    if (objtResult.iStatus == -1 || objtResult.iStatus == 0)
                    {
                        string sJsonMsg = "";
                        if (!string.IsNullOrWhiteSpace(objtResult.sMessage))
                        {
                            sJsonMsg = objtResult.sMessage;
                        }
                        else
                        {
                            sJsonMsg = "Please contact Focus Support for enabling GST online integration feature for your GSTIN";
                        }
                        return Json(new { bNextForm = false, msg = sJsonMsg });
                    }

                    // The payload requests an OTP: user id and GSTIN are trimmed, JSON data and
                    // OTP are left blank, and the company code is derived from the id.
                    ReturnsAPIPayload objRP = new ReturnsAPIPayload();
                    objRP.iFocusCDID = focusCDID;
                    objRP.userid = _GSTCredentials.sGSTUserName.Trim();
                    objRP.gstin = _GSTCredentials.sGSTIN.Trim();
                    objRP.statecd = sGSTStateCode;
                    objRP.jsondata = "";
                    objRP.otp = "";
                    objRP.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    objRP.apiaction = "OTPREQUEST";

                    string sAccesstoken = string.Empty;
                    string strAPIError = string.Empty;

                    // The access-token call reports success through its return value and fills the
                    // token and error by ref. Success with an empty token opens the OTP form.
                    // Success with a token skips both branches and falls through to the generic
                    // response. Failure sets bFlag so the error is reported below.
                    bool APIdata = objBLGen.GSTReturnsAPIAccessToken(objRP, ref sAccesstoken, ref strAPIError);
                    if (APIdata)
                    {
                        if (string.IsNullOrWhiteSpace(sAccesstoken))
                        {
                            return Json(new 
                            {
                                bNextForm = true,
                                GSTIN = _GSTCredentials.sGSTIN.Trim(),
                                Username = _GSTCredentials.sGSTUserName.Trim(),
                                Statecode = sGSTStateCode,
                                iTagMasterId = _GSTCredentials.iTagMasterId
                            });
                        }
                    }
                    else
                    {
                        bFlag = false;
                    }

                    // The API's own error text is preferred; the fixed credentials message is used
                    // only when the call left none.
                    if (!bFlag)
                    {
                        string sJsonMsg = "";
                        if (!string.IsNullOrWhiteSpace(strAPIError))
                        {
                            sJsonMsg = strAPIError;
                        }
                        else
                        {
                            sJsonMsg = "Provide valid credentials as created by you for enabling online integration for Focus Landatix as your GSP on the GST portal";
                        }

                        return Json(new { bNextForm = false, msg = sJsonMsg });
                    }


                }
            }
            catch (Exception e)
            {
                // The log line tags the failure and appends the exception message, which is also
                // sent back to the client.
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] : GetIndexData" + e.Message);
                return Json(new { bNextForm = false, msg = e.Message });
            }

            // Reached for a blank user name or when a token was already issued, with no message
            // either way.
            return Json(new { bNextForm = false, msg = "" });

        }

        /// <summary>
        /// Only sOutput "Lyte" builds and uploads anything; form types 1, 3 and 4 each have an
        /// upload path. sDate is the period text with spaces, which is stripped of spaces for
        /// queries and return periods. A missing token answers msg "OTP" so the client can collect
        /// one and retry. Each failure answers bFlag false with a message or a log path. Each
        /// unhandled case ends at the generic response at the bottom.
        /// </summary>
        [HttpPost]
        public ActionResult SaveGSTJsonDataToAPI(int CompanyId, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp, string sOutput, int iFormType, List<IDNameTag> lstData)
        {
            try
            {
                string strPath = string.Empty;
                string strJson = string.Empty;
                string strFilename = string.Empty;
                List<GSTR1Report> li = new List<GSTR1Report>();

                string sBL = string.Empty;
                // The shared resolution fields are reset first, so a previous request's GSTIN,
                // place of supply or tag cannot carry over; -1 marks "not resolved".
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW objGW1 = new GSTR1OfflineW();
                BLReturnsFiling objRFL = new BLReturnsFiling();

                // Preferences are reloaded into objPref for the current year, and the request
                // filter is expanded into the list whose first entry carries the selected tag.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);
                List<GSTR1Filter> li1 = GSTRFilterdata(CompanyId, objfilter);
                int iDamanDadra = 0;
                // For form types below 4, the GetDamanDiuFlag input is sDate with spaces removed;
                // for form 4 it is the first two space-separated tokens, e.g. "A B C" gives "A B".
                // Form 4 therefore needs at least two tokens, or the index throws and the catch
                // reports it. The flag value 1 suppresses the old-GSTIN lookup below.
                if (iFormType < 4)
                {
                    iDamanDadra = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                }
                else
                {
                    string[] sMonth = sDate.Split(' ');
                    string mDate = sMonth[0] + " " + sMonth[1];
                    iDamanDadra = objBLGen.GetDamanDiuFlag(mDate);
                }

                // Multi-entity path. A null tag list returns strError. An empty list skips
                // resolution entirely, leaving sPrefGSTIN empty and iMultiTag at -1.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> Tdlst = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);

                    if (Tdlst != null)
                    {
                        if (Tdlst.Count() > 0)
                        {
                            // The first tag's master name is only used to word the validation
                            // messages.
                            string sMeTag = Tdlst[0].MasterName;

                            string sGSTIN = string.Empty;
                            string sGSTIN1 = string.Empty;
                            bool bIsGroup = false;

                            if (li1 != null && li1.Count() > 0)
                            {
                                // The filter must select a tag (TagVal > 0); otherwise the request
                                // ends with an empty message.
                                if (li1.Count() > 0 && li1[0].TagVal > 0)
                                {
                                    iMultiTag = li1[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { bFlag = false, msg = sMeTag + " selection is mandatory in filter.", path = "" });
                                    }

                                    decimal fTOLFY = 0.0M, fAggregateTurnOverAprJun = 0.0M;
                                    // This lookup sets the taxpayer type on objPref and returns
                                    // the tag's GSTIN and two turnover figures by ref; a last-year
                                    // turnover of zero or less stops the request.
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGSTIN1, ref strError, ref fTOLFY, ref fAggregateTurnOverAprJun);
                                    if (fTOLFY <= 0)
                                    {
                                        return Json(new { bFlag = false, msg = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sMeTag + ").", path = "" });
                                    }

                                    int iOldGST = 0;
                                    strError = string.Empty;
                                    // With flag 1 the old GSTIN is never looked up. The old GSTIN
                                    // is used only when the flag is 0 and the lookup returns state
                                    // 25, in which case 25 becomes the place of supply. Otherwise
                                    // the current GSTIN is used with the state from the tag, and
                                    // bIsGroup is filled as a side effect.
                                    string sOLDGSTIN1 = iDamanDadra == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, objPref.iTag, iMultiTag, ref iOldGST, ref strError);
                                    if (iDamanDadra == 0 && iOldGST == 25)
                                    {
                                        if (string.IsNullOrWhiteSpace(sOLDGSTIN1))
                                        {
                                            return Json(new { bFlag = false, msg = "Selected tag(" + sMeTag + ") in filter OLD GSTIN can not be empty.", path = "" });
                                        }
                                        sPrefGSTIN = sOLDGSTIN1;
                                        iPrefPlaceofSupply = iOldGST;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(sGSTIN1))
                                        {
                                            return Json(new { bFlag = false, msg = "Selected tag(" + sMeTag + ") in filter GSTIN can not be empty.", path = "" });
                                        }
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref strError);
                                        sPrefGSTIN = sGSTIN1;
                                    }

                                    // The tag's current GSTIN must be present even when the old
                                    // GSTIN was chosen above.
                                    if (string.IsNullOrWhiteSpace(sGSTIN1))
                                    {
                                        return Json(new { bFlag = false, msg = "Selected tag(" + sMeTag + ") in filter GSTIN can not be empty.", path = "" });
                                    }
                                    // The turnover figures are copied onto objPref so the
                                    // exporters receive them with the preferences.
                                    objPref.fAggregateTurnOverLFY = fTOLFY;
                                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                }
                                else
                                {
                                    return Json(new { bFlag = false, msg = "", path = "" });
                                }
                            }
                            else
                            {
                                return Json(new { bFlag = false, msg = "", path = "" });
                            }

                            // sBL is the tag's group value; when blank it falls back to the tag id
                            // as text, e.g. iMultiTag 12 gives "12".
                            sBL = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sBL))
                            {
                                sBL = iMultiTag.ToString();
                            }
                        }
                    }
                    else
                    {
                        return Json(new { bFlag = false, msg = strError, path = "" });
                    }
                }
                else
                {
                    // Single-entity path. A missing or non-numeric old state code leaves iOldGST
                    // at 0, because TryParse sets its out value to 0 on failure.
                    int iOldGST = 0;
                    if (int.TryParse(objPref.sOLDStateCode, out iOldGST))
                    {

                    }

                    // The old GSTIN and state are used when the flag is 0 and an old state code
                    // was parsed. Otherwise the current GSTIN is used, with a blank state code
                    // becoming 0; a non-numeric state code makes Convert.ToInt32 throw into the
                    // catch.
                    if (iDamanDadra == 0 && iOldGST > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOldGST;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                int iTotalRow = 0;
                int iPages = 0;

                // The date-range query and its row and page counts come from the spaceless period;
                // the form 4 branch replaces them with a quarter query.
                string sQuery = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iTotalRow, ref iPages);


                // Any output other than "Lyte" skips building and uploading and ends at the
                // generic failure response.
                if (sOutput == "Lyte")
                {
                    string strJson1 = string.Empty;
                    // The raw period text is kept in the shared sRetDate field for the exporters.
                    sRetDate = sDate;
                    // This local copy shadows the field. The 3B branch reads the field through
                    // this, and the 1 and 4 branches read the copy, which holds the same value.
                    string sPrefGSTIN = this.sPrefGSTIN;
                    string strFilenameLyte = string.Empty;

                    if (iFormType == 3)
                    {
                        // The GSTR3B totals held on GSTR3BW are passed through
                        // GetAbsoluteObjectValues and stamped with the resolved GSTIN and the
                        // return period. The JSON then comes from the schema validator rather than
                        // direct serialization. On failure, any error text is logged, and the
                        // validator's log file path is returned so the client can show it.
                        GSTR3B_Total _objSG3b = GSTR3BW.objSG3b;
                        _objSG3b = new GSTR3BW().GetAbsoluteObjectValues(_objSG3b);

                        _objSG3b.gstin = this.sPrefGSTIN;

                        string sPeriod = objBLGen.GetRetPeriod(sDate);

                        _objSG3b.ret_period = sPeriod;

                        string strErrorlog = string.Empty;
                        TelsaRix.Schema.SchemaValidator _SchemaR3B = new TelsaRix.Schema.SchemaValidator();

                        SchemaResponse _resultR3B = _SchemaR3B.ValidateGSTR3BSchema(_objSG3b, ref strErrorlog);
                        if (!_resultR3B.result)
                        {
                            if (!string.IsNullOrWhiteSpace(strErrorlog))
                            {
                                SetLog.Log("FocusGSPAPI", "[GenerateJSON] ValidateGSTR3BSchema Error : " + strErrorlog);
                            }
                            return Json(new { bFlag = false, msg = "", path = _resultR3B.logfilepath });
                        }

                        strJson1 = _resultR3B.json;

                    }
                    else if (iFormType == 4)
                    {
                        // For form 4 the filter list is replaced by an empty one. The second token
                        // of sDate is converted to an integer and passed with the first token,
                        // both to rebuild the query for the quarter and to the exporter, so a
                        // non-numeric second token throws into the catch. The exporter reports its
                        // error log path through sErrLogFilePath.
                        GSTR4OfflineW objG4W = new GSTR4OfflineW();
                        string sErrLogFilePath = string.Empty;
                        li1 = new List<GSTR1Filter>();

                        if (sOutput == "Lyte")
                        {
                            int iGSTR1Exists = -1;
                            string[] sMonth = sDate.Split(' ');
                            BLGSTR4 objBL1 = new BLGSTR4();
                            sQuery = objBL1.GetSEQuarterDatesQry(sMonth[1], sMonth[0], ref iTotalRow, ref iPages);

                            strJson1 = objG4W.UploadExcelDataToOfflineTool(Convert.ToBoolean(Session["bValreNix_Version"]), CompanyId, Convert.ToInt32(sMonth[1]), sMonth[0], sQuery, objPref,
                                li1, sCustFilterQry, iMultiTag, iPrefPlaceofSupply, true, sPrefGSTIN, "",
                                sBL, iGSTR1Exists, ref sErrLogFilePath, iTotalRow, iPages);
                        }
                    }
                    else if (iFormType == 1)
                    {
                        // The form 1 exporter gets the resolved GSTIN, place of supply, tag and
                        // group value, and reports a record count and an upload log by ref.
                        int iRecordCount = 0;
                        string sUploadLog = string.Empty;
                        strJson1 = objGW1.UploadExcelDataToOfflineTool(CompanyId, sDate, sQuery, li1, sCustFilterQry, iMultiTag, iPrefPlaceofSupply, true, sPrefGSTIN, sBL, objPref, sOutput, ref iRecordCount, iTotalRow, iPages, false, ref sUploadLog);
                        // A log written by the export is handed back instead of uploading, as the
                        // 3B schema log is.
                        if (sUploadLog.Contains(".log"))
                        {
                            return Json(new { bFlag = false, msg = "", path = sUploadLog });
                        }
                    }

                    // An empty JSON result, or a form type other than 1, 3 or 4, skips the upload
                    // and reaches the generic failure response.
                    if (!string.IsNullOrWhiteSpace(strJson1))
                    {
                        // Form 1 upload. The tag sent for validation is the resolved tag only for
                        // multi-entity companies, and 0 otherwise. IsValidReturnsPayloadData fills
                        // the GSTIN and state code and takes userid by ref, so the user id sent
                        // later is whatever it leaves there. Unlike ReturnsGetOTP, the CDID
                        // fallback lookup here passes false rather than the session's version
                        // flag.
                        if (iFormType == 1)
                        {
                            long focusCDID = 0;
                            string sRPGstin = string.Empty;
                            string sRPStateCode = string.Empty;
                            string sRetPeriod = string.Empty;

                            sRetPeriod = sDate.Replace(" ", "");

                            int iTag = 0;
                            if (objPref.iTag > 0)
                            {
                                iTag = iMultiTag;
                            }

                            bool bValidRP = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sRetPeriod, iTag, ref sRPGstin, ref userid, ref sRPStateCode, ref strError);
                            if (bValidRP)
                            {
                                if (Session["CDID"] != null)
                                {
                                    focusCDID = Convert.ToInt64(Session["CDID"].ToString());
                                }
                                else
                                {
                                    focusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                                }

                                ReturnsAPIPayload objRP = new ReturnsAPIPayload();
                                objRP.iFocusCDID = focusCDID;
                                objRP.userid = userid;
                                objRP.gstin = sRPGstin;
                                objRP.statecd = sRPStateCode;
                                objRP.jsondata = "";
                                objRP.otp = "";
                                objRP.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                                objRP.apiaction = "OTPREQUEST";

                                string sAccesstoken = string.Empty;

                                // A token is requested first with OTPREQUEST. Success with an
                                // empty token answers bNextForm false with msg "OTP" plus the
                                // GSTIN, user and state code, so the client can collect an OTP and
                                // retry.
                                var APIdata = objBLGen.GSTReturnsAPIAccessToken(objRP, ref sAccesstoken, ref strError);
                                if (APIdata)
                                {
                                    if (string.IsNullOrWhiteSpace(sAccesstoken))
                                    {
                                        return Json(new
                                        {
                                            bNextForm = false,
                                            msg = "OTP",
                                            GSTIN = sRPGstin,
                                            Username = userid,
                                            Statecode = sRPStateCode
                                        });
                                    }

                                    objRP.accesstoken = sAccesstoken;
                                    if (!string.IsNullOrWhiteSpace(objRP.accesstoken))
                                    {
                                        // GetRetPeriod turns the spaceless period into the return
                                        // period. The same payload object is then switched to
                                        // RETSAVE with the token and the JSON, and its OTP is left
                                        // blank.
                                        sRetPeriod = objBLGen.GetRetPeriod(sRetPeriod);

                                        objRP.otp = "";
                                        objRP.apiaction = "RETSAVE";
                                        objRP.retperiod = sRetPeriod;
                                        objRP.jsondata = strJson1;

                                        string strRes = string.Empty;
                                        ReturnsStatusInfo result = new ReturnsStatusInfo();

                                        // Form number 1 selects the GSTR1 save. Status "P" records
                                        // the filing status for the returned rows in lstData, and
                                        // that record is made only in this branch. "PE" and "ER"
                                        // both answer bFlag true with the processed-with-errors
                                        // message. Any other status code falls through to the
                                        // generic failure at the end, and a null result reports
                                        // success with the raw response.
                                        bool APIdata1 = objBLGen.GSTReturnsAPI(1, objRP, ref strRes, ref result, ref strError);
                                        if (APIdata1)
                                        {
                                            if (result != null)
                                            {
                                                if (result.data.status_cd == "P")
                                                {
                                                    string sResultDesc = string.Empty;
                                                    objRFL.SaveReturnsFilingStatus(CompanyId, iFormType, lstData, ref sResultDesc);

                                                    return Json(new { bFlag = true, msg = "Data is successfully processed." });
                                                }
                                                else if (result.data.status_cd == "PE")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                                else if (result.data.status_cd == "ER")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                            }
                                            else
                                            {
                                                return Json(new { bFlag = true, msg = "Save GSTR1 API success - " + strRes });
                                            }
                                        }
                                        else
                                        {
                                            return Json(new { bFlag = false, msg = strError });
                                        }
                                    }
                                }
                                else
                                {
                                    return Json(new { bFlag = false, msg = strError });
                                }
                            }
                            else
                            {
                                return Json(new { bFlag = false, msg = strError });
                            }
                        }
                        else if (iFormType == 3)
                        {
                            // Form 3 follows the same validate, CDID, token and RETSAVE sequence
                            // with form number 3. Its errors are prefixed with the GSTR3B text,
                            // and status "P" does not record a filing status.
                            long focusCDID = 0;
                            string sRPGstin = string.Empty;
                            string sRPStateCode = string.Empty;
                            string sRetPeriod = string.Empty;

                            sRetPeriod = sDate.Replace(" ", "");
                            int iTag = 0;
                            if (objPref.iTag > 0)
                            {
                                iTag = iMultiTag;
                            }

                            bool bValidRP = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sRetPeriod, iTag, ref sRPGstin, ref userid, ref sRPStateCode, ref strError);
                            if (bValidRP)
                            {
                                if (Session["CDID"] != null)
                                {
                                    focusCDID = Convert.ToInt64(Session["CDID"].ToString());
                                }
                                else
                                {
                                    focusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                                }

                                ReturnsAPIPayload objRP = new ReturnsAPIPayload();
                                objRP.iFocusCDID = focusCDID;
                                objRP.userid = userid;
                                objRP.gstin = sRPGstin;
                                objRP.statecd = sRPStateCode;
                                objRP.jsondata = "";
                                objRP.otp = "";
                                objRP.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                                objRP.apiaction = "OTPREQUEST";

                                string sAccesstoken = string.Empty;

                                var APIdata = objBLGen.GSTReturnsAPIAccessToken(objRP, ref sAccesstoken, ref strError);
                                if (APIdata)
                                {
                                    if (string.IsNullOrWhiteSpace(sAccesstoken))
                                    {
                                        return Json(new
                                        {
                                            bNextForm = false,
                                            msg = "OTP",
                                            GSTIN = sRPGstin,
                                            Username = userid,
                                            Statecode = sRPStateCode
                                        });
                                    }

                                    objRP.accesstoken = sAccesstoken;
                                    if (!string.IsNullOrWhiteSpace(objRP.accesstoken))
                                    {
                                        sRetPeriod = objBLGen.GetRetPeriod(sRetPeriod);

                                        objRP.otp = "";
                                        objRP.apiaction = "RETSAVE";
                                        objRP.retperiod = sRetPeriod;
                                        objRP.jsondata = strJson1;

                                        string strRes = string.Empty;
                                        ReturnsStatusInfo result = new ReturnsStatusInfo();

                                        // As for form 1, "PE" and "ER" both answer bFlag true, and
                                        // an unrecognised status code falls through to the generic
                                        // failure.
                                        bool APIdata1 = objBLGen.GSTReturnsAPI(3, objRP, ref strRes, ref result, ref strError);
                                        if (APIdata1)
                                        {
                                            if (result != null)
                                            {
                                                if (result.data.status_cd == "P")
                                                {
                                                    return Json(new { bFlag = true, msg = "Data is successfully processed." });
                                                }
                                                else if (result.data.status_cd == "PE")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                                else if (result.data.status_cd == "ER")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                            }
                                            else
                                            {
                                                return Json(new { bFlag = true, msg = "Save GSTR3B API success - " + strRes });
                                            }
                                        }
                                        else
                                        {
                                            return Json(new { bFlag = false, msg = "Save GSTR3B API error - " + strError });
                                        }
                                    }
                                }
                                else
                                {
                                    return Json(new { bFlag = false, msg = "Save GSTR3B API error - " + strError });
                                }
                            }
                            else
                            {
                                return Json(new { bFlag = false, msg = "Save GSTR3B API error - " + strError });
                            }
                        }
                        else if (iFormType == 4)
                        {
                            // Form 4 repeats the same sequence with form number 4 and
                            // GSTR4-prefixed errors, again without recording a filing status.
                            long focusCDID = 0;
                            string sRPGstin = string.Empty;
                            string sRPStateCode = string.Empty;
                            string sRetPeriod = string.Empty;

                            sRetPeriod = sDate.Replace(" ", "");
                            int iTag = 0;
                            if (objPref.iTag > 0)
                            {
                                iTag = iMultiTag;
                            }

                            bool bValidRP = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sRetPeriod, iTag, ref sRPGstin, ref userid, ref sRPStateCode, ref strError);
                            if (bValidRP)
                            {
                                if (Session["CDID"] != null)
                                {
                                    focusCDID = Convert.ToInt64(Session["CDID"].ToString());
                                }
                                else
                                {
                                    focusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                                }

                                ReturnsAPIPayload objRP = new ReturnsAPIPayload();
                                objRP.iFocusCDID = focusCDID;
                                objRP.userid = userid;
                                objRP.gstin = sRPGstin;
                                objRP.statecd = sRPStateCode;
                                objRP.jsondata = "";
                                objRP.otp = "";
                                objRP.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                                objRP.apiaction = "OTPREQUEST";

                                string sAccesstoken = string.Empty;

                                var APIdata = objBLGen.GSTReturnsAPIAccessToken(objRP, ref sAccesstoken, ref strError);
                                if (APIdata)
                                {
                                    if (string.IsNullOrWhiteSpace(sAccesstoken))
                                    {
                                        return Json(new
                                        {
                                            bNextForm = false,
                                            msg = "OTP",
                                            GSTIN = sRPGstin,
                                            Username = userid,
                                            Statecode = sRPStateCode
                                        });
                                    }

                                    objRP.accesstoken = sAccesstoken;
                                    if (!string.IsNullOrWhiteSpace(objRP.accesstoken))
                                    {
                                        sRetPeriod = objBLGen.GetRetPeriod(sRetPeriod);

                                        objRP.otp = "";
                                        objRP.apiaction = "RETSAVE";
                                        objRP.retperiod = sRetPeriod;
                                        objRP.jsondata = strJson1;

                                        string strRes = string.Empty;
                                        ReturnsStatusInfo result = new ReturnsStatusInfo();


                                        // Status codes are handled as for form 3: "P" succeeds,
                                        // "PE" and "ER" report processed with errors, and any
                                        // other code ends at the generic failure.
                                        bool APIdata1 = objBLGen.GSTReturnsAPI(4, objRP, ref strRes, ref result, ref strError);
                                        if (APIdata1)
                                        {
                                            if (result != null)
                                            {
                                                if (result.data.status_cd == "P")
                                                {
                                                    return Json(new { bFlag = true, msg = "Data is successfully processed." });
                                                }
                                                else if (result.data.status_cd == "PE")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                                else if (result.data.status_cd == "ER")
                                                {
                                                    var oRes = new { bFlag = true, msg = "Data Processed with errors." };
                                                    return Json(oRes);
                                                }
                                            }
                                            else
                                            {
                                                return Json(new { bFlag = true, msg = "Save GSTR4 API success - " + strRes });
                                            }
                                        }
                                        else
                                        {
                                            return Json(new { bFlag = false, msg = "Save GSTR4 API error - " + strError });
                                        }
                                    }
                                }
                                else
                                {
                                    return Json(new { bFlag = false, msg = "Save GSTR4 API error - " + strError });
                                }
                            }
                            else
                            {
                                return Json(new { bFlag = false, msg = "Save GSTR4 API error - " + strError });
                            }
                        }
                    }
                }

                // Reached for an output other than "Lyte", empty JSON, a form type without an
                // upload path, or an unrecognised status code.
                return Json(new { bFlag = false, msg = "", path = "" });
            }
            catch (Exception e)
            {
                // Exceptions, including failed numeric conversions and short period strings, are
                // logged with this action's tag and returned as the message.
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] : SaveGSTRJsonDataToAPI" + e.Message);
                return Json(new { bFlag = false, msg = e.Message, path = "" });
            }
        }
    }
}

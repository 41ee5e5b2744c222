/*
 * Files a GSTR1 return through a returns API and fetches filed GSTR1 sections back for
 * reconciliation. Both filing actions first resolve which GSTIN and place of supply apply, either
 * from company preferences or from the multi-entity tag chosen in the filter, and store them in
 * the controller fields sPrefGSTIN, iPrefPlaceofSupply and iMultiTag, alongside objPref and
 * strError. They then validate payload data, get an access token and drive the API with a
 * ReturnsAPIPayload whose apiaction changes step by step. With FileGSTR1API a full filing takes
 * two calls: one without sEVCOTP submits the data and requests an EVC OTP, and one with the OTP
 * and summary JSON files the return. GetReconcileDatafromGSTIN reuses the token step and merges
 * five downloaded sections into one total.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using DradeVel.UI;
using System.Collections.Generic;
using System.Web.Mvc;
using System.IO;
using Focus.Common.DataStructs;
using System.IO.Compression;
using Focus.GSTN.API;
using System.Web.Script.Serialization;
using BarcodeLib;
using DradeVel.Help;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR1;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Every response from this action carries success = false, so the browser has to tell
        /// outcomes apart by msg. "OTP" and "EVCOTP" ask for a further call, and the filing result
        /// messages report what happened. A first call with blank sEVCOTP submits and requests the
        /// EVC OTP. A second call with the OTP and sFileSummaryJson files the return and records
        /// the voucher filing status.
        /// </summary>
        [HttpPost]
        public ActionResult FileGSTR1API(int CompanyId, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp, string sFileSummaryJson, string sEVCOTP)
        {
            try
            {
                string sTaxableValue = string.Empty;
                string sTaxAmount = string.Empty;
                string sRecordCount = string.Empty;
                List<GSTR1Report> ListReport = new List<GSTR1Report>();
                string sRetPeriod = string.Empty;
                // These controller fields are reset so that nothing from an earlier call on this
                // instance leaks into this one. A value of -1 means no tag or place of supply has
                // been resolved yet.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW OfflineW1 = new GSTR1OfflineW();
                BLReturnsFiling objReturnFiling = new BLReturnsFiling();

                // The loaded preferences go into the shared objPref field. Its iTag decides
                // whether the multi-entity path runs, and that path later overwrites
                // iTypeofTaxPayer and both turnover values on this object for the rest of the
                // request.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);
                // Only the first entry of the resolved filter list is read below, through its
                // TagVal.
                List<GSTR1Filter> lstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);

                // The flag is derived from the date text with spaces removed. A value of 1 skips
                // the old-GSTIN lookup for tags and the old-state-code branch for preferences.
                int iFlagDamanDiu = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                if (objPref.iTag > 0)
                {
                    List<TagDetails> obj = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    // A null list means the tag lookup itself failed, so its error text is
                    // returned as the message.
                    if (obj == null)
                    {
                        return Json(new { success = false, msg = strError, gstin = "" });
                    }
                    // An empty tag list skips all tag checks. iMultiTag then stays -1 and
                    // sPrefGSTIN stays empty, and -1 is what gets passed as itag to the payload
                    // validation below.
                    if (obj.Count() > 0)
                    {
                        // The first tag's master name is used only to make the validation messages
                        // readable.
                        string sMultiEntityName = obj[0].MasterName;
                        string sGstin = string.Empty;
                        string sGSTIN = string.Empty;
                        bool IsLedger = false;
                        if (lstGSTR1Filter != null)
                        {
                            // A missing filter list, an empty one, or a first entry without a
                            // positive TagVal ends the request with an empty message.
                            if (lstGSTR1Filter.Count() > 0 && lstGSTR1Filter[0].TagVal > 0)
                            {
                                iMultiTag = lstGSTR1Filter[0].TagVal;
                                if (iMultiTag > 0)
                                {
                                    decimal fAggregateTurnOverLFY = 0;
                                    decimal fAggregateTurnOverAprJun = 0;
                                    // The call fills sGstin and both turnover figures by ref. Its
                                    // return value replaces the taxpayer type held in objPref for
                                    // this request.
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGstin, ref strError, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun);
                                    // Last-financial-year turnover of zero or less stops the
                                    // filing. For example, a tag whose LFY turnover is 0 gets the
                                    // "mandatory" message before any GSTIN is examined.
                                    if (fAggregateTurnOverLFY <= 0)
                                    {
                                        return Json(new { success = false, msg = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sMultiEntityName + ").", gstin = "" });
                                    }
                                    int PlaceOfSupply = 0;
                                    strError = string.Empty;
                                    // When the flag is 1 the lookup is not made, so PlaceOfSupply
                                    // stays 0 and the current-GSTIN branch below is always chosen.
                                    string sOLDGSTIN = iFlagDamanDiu == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, objPref.iTag, iMultiTag, ref PlaceOfSupply, ref strError);
                                    // Only flag 0 together with place-of-supply code 25 uses the
                                    // tag's old GSTIN. For example, flag 0 with code 25 and a
                                    // non-empty old GSTIN sets sPrefGSTIN to that old GSTIN and
                                    // iPrefPlaceofSupply to 25. Flag 0 with any other code takes
                                    // the else branch.
                                    if (iFlagDamanDiu == 0 && PlaceOfSupply == 25)
                                    {
                                        if (string.IsNullOrWhiteSpace(sOLDGSTIN))
                                        {
                                            return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter OLD GSTIN can not be empty.", gstin = "" });
                                        }
                                        sPrefGSTIN = sOLDGSTIN;
                                        iPrefPlaceofSupply = PlaceOfSupply;
                                    }
                                    else 
                                    {
                                        if (string.IsNullOrWhiteSpace(sGstin))
                                        {
                                            return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter GSTIN can not be empty.", gstin = "" });
                                        }
                                        // In this branch the place of supply comes from the tag's
                                        // group lookup and not from the old-state query.
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref IsLedger, ref strError);
                                        sPrefGSTIN = sGstin;
                                    }

                                    // In the old-GSTIN branch this check adds a second
                                    // requirement: the tag's current GSTIN must also be present.
                                    if (string.IsNullOrWhiteSpace(sGstin))
                                    {
                                        return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter GSTIN can not be empty.", gstin = "" });
                                    }

                                    // The tag's turnovers replace the company-level values in
                                    // objPref, so later use of objPref in this request sees the
                                    // tag's figures.
                                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                }
                                else
                                {
                                    return Json(new { success = false, msg = sMultiEntityName + " selection is mandatory in filter.", gstin = "" });
                                }
                            }
                            else
                            {
                                return Json(new { success = false, msg = "", gstin = "" });
                            }
                        }
                        else
                        {
                            return Json(new { success = false, msg = "", gstin = "" });
                        }
                        // When the group lookup returns nothing, the tag number as text is used as
                        // the GSTIN value instead.
                        sGSTIN = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            sGSTIN = iMultiTag.ToString();
                        }
                    }
                }
                else
                {
                    // This branch is for companies without multi-entity tags, where preferences
                    // alone give the GSTIN and state.
                    int PlaceOfSupply = 0;
                    // If TryParse fails, PlaceOfSupply is 0. A blank or non-numeric old state code
                    // therefore selects the current GSTIN. For example, "abc" gives 0 and leads to
                    // sGSTIN.
                    if (int.TryParse(objPref.sOLDStateCode, out PlaceOfSupply)) { }
                    if (iFlagDamanDiu == 0 && PlaceOfSupply > 0)
                    {
                        sPrefGSTIN= objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = PlaceOfSupply;
                    }
                    else 
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // Convert.ToInt32 throws on a non-blank, non-numeric state code. The outer
                        // catch then returns the exception message.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                long lCDID = 0;
                string sDate1 = string.Empty;
                string gstin = string.Empty;
                string StateCD = string.Empty;

                // Spaces are stripped before validation. The same variable is later replaced by
                // the API return period.
                sDate1 = sDate.Replace(" ", "");
                int itag = 0;
                // itag is 0 without tags. With tags it is the selected tag, or -1 when the tag
                // list came back empty.
                if (objPref.iTag > 0)
                {
                    itag = iMultiTag;
                }
                // The validation fills gstin, userid and StateCD by ref, so the userid argument
                // can be overwritten. These values, not sPrefGSTIN, make up the API payload.
                bool bResult = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sDate1, itag, ref gstin, ref userid, ref StateCD, ref strError);
                if (bResult)
                {
                    // The CDID is taken from session when present and generated otherwise. A
                    // non-numeric session value throws, and the catch handles it.
                    if (Session["CDID"] != null)
                    {
                        lCDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        lCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }

                    ReturnsAPIPayload g = new ReturnsAPIPayload();
                    g.iFocusCDID = lCDID;
                    g.userid = userid;
                    g.gstin = gstin;
                    g.statecd = StateCD;
                    g.jsondata = "";
                    g.otp = "";
                    g.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    // OTPREQUEST is the first action because the access token must be obtained
                    // before any returns call.
                    g.apiaction = "OTPREQUEST";
                    string sAccessToken = string.Empty;
                    bool bAccessTokenReceived = objBLGen.GSTReturnsAPIAccessToken(g, ref sAccessToken, ref strError);
                    if (bAccessTokenReceived)
                    {
                        // The token call succeeded but produced no token. The client is then sent
                        // "OTP" along with the identity fields it needs to prompt for the
                        // authentication OTP and call again.
                        if (string.IsNullOrWhiteSpace(sAccessToken))
                        {
                            return Json(new { success = false, msg = "OTP", gstin = gstin, userid = userid, StateCD = StateCD });
                        }
                        else
                        {
                            g.accesstoken = sAccessToken;
                        }

                        if (!string.IsNullOrWhiteSpace(g.accesstoken))
                        {
                            bool isValidEVC = false;
                            string rawEVCJsonResult = string.Empty;
                            ReturnsStatusInfo EVCJsonResult = new ReturnsStatusInfo();
                            // From here on sDate1 holds the return period that GetRetPeriod
                            // derives, and every later API call uses it as retperiod.
                            sDate1 = objBLGen.GetRetPeriod(sDate1);

                            // The payload PAN comes from preferences. When that is blank and the
                            // GSTIN has the full 15 characters, the PAN held within the GSTIN is used instead.
                            // A GSTIN of any other length leaves the PAN unset.
                            if (!string.IsNullOrWhiteSpace(objPref.sPAN))
                            {
                                g.pan = objPref.sPAN;
                            }
                            else
                            {
                                if (g.gstin.Length == 15)
                                {
                                    g.pan = g.gstin.Substring(2, 10);
                                }
                            }

                            // Only the presence of an OTP is tested here. A non-blank sEVCOTP
                            // marks the second call, which skips submitting and goes straight to
                            // filing.
                            if (!string.IsNullOrWhiteSpace(sEVCOTP))
                            {
                                isValidEVC = true;
                                g.formtype = "R1";
                            }
                            else
                            {
                                string sSubmitError = string.Empty;
                                g.otp = "";
                                // RETSUBMIT sends no JSON body. It submits the data already saved
                                // for the period.
                                g.apiaction = "RETSUBMIT";
                                g.retperiod = sDate1;
                                g.jsondata = "";
                                rawEVCJsonResult = string.Empty;
                                EVCJsonResult = new ReturnsStatusInfo();
                                bool bSubmitted = objBLGen.GSTReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref sSubmitError);
                                if (bSubmitted)
                                {
                                    if (EVCJsonResult != null)
                                    {
                                        // A submit that comes back with status PE or ER ends the
                                        // request. Any other status, or a null data part, moves on
                                        // to the OTP request.
                                        if (EVCJsonResult.data != null && (EVCJsonResult.data.status_cd == "PE" || EVCJsonResult.data.status_cd == "ER"))
                                        {
                                            return Json(new { success = false, msg = "Data submit Processed with errors." }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    else
                                    {
                                        // A successful call with a null parsed result passes the
                                        // raw response text back as the message.
                                        return Json(new { success = false, msg = "Submit GSTR1 API success - " + rawEVCJsonResult }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else if (!sSubmitError.Contains("GSTR1 is already submitted for current period"))
                                {
                                    return Json(new { success = false, msg = sSubmitError }, JsonRequestBehavior.AllowGet);
                                }

                                // The EVC OTP request goes through the GET variant of the API with
                                // form type R1. It relies on the PAN set above.
                                g.formtype = "R1";
                                g.otp = "";
                                g.apiaction = "EVCOTP";
                                g.retperiod = sDate1;
                                g.jsondata = "";
                                rawEVCJsonResult = string.Empty;
                                EVCJsonResult = new ReturnsStatusInfo();
                                strError = string.Empty;
                                bool bOTPRequested = objBLGen.GSTGETReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref strError);
                                // A successful OTP request returns "EVCOTP" with the identity
                                // fields for the second call. A failed request leaves isValidEVC
                                // false and ends with "EVC OTP validation failed".
                                if (bOTPRequested)
                                {
                                    return Json(new { success = false, msg = "EVCOTP", gstin = gstin, userid = userid, StateCD = StateCD });
                                }
                            }

                            if (isValidEVC)
                            {
                                // The second call must carry the summary JSON, because it becomes
                                // the body of the filing request.
                                if (string.IsNullOrWhiteSpace(sFileSummaryJson))
                                {
                                    return Json(new { success = false, msg = "File summary data not found" }, JsonRequestBehavior.AllowGet);
                                }
                                // RETFILE sends the user's OTP together with the summary JSON for
                                // the period.
                                g.otp = sEVCOTP;
                                g.apiaction = "RETFILE";
                                g.retperiod = sDate1;
                                g.jsondata = sFileSummaryJson;
                                rawEVCJsonResult = string.Empty;
                                EVCJsonResult = new ReturnsStatusInfo();
                                strError = string.Empty;
                                bool bFiled = objBLGen.GSTReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref strError);
                                if (bFiled)
                                {
                                    if (EVCJsonResult != null && EVCJsonResult.data != null)
                                    {
                                        // A blank acknowledgement number is normalised to an empty
                                        // string before it is stored with the filing record.
                                        if (string.IsNullOrWhiteSpace(EVCJsonResult.data.ack_num))
                                        {
                                            EVCJsonResult.data.ack_num = "";
                                        }
                                        // Status P saves the API record with "1", then marks the
                                        // period's vouchers with filing status 3. Errors from
                                        // those two steps are cleared before each call and never
                                        // checked, so the success message is returned either way.
                                        if (EVCJsonResult.data.status_cd == "P")
                                        {
                                            objReturnFiling.SaveAPIDetails(CompanyId, gstin, userid, sDate1, "GSTR1", "File GSTR1", EVCJsonResult.data.ack_num, "1", Environment.MachineName, DateTime.Now, true);
                                            int SFD = 0;
                                            int SED = 0;
                                            // The voucher query and the SFD/SED outputs are built
                                            // from the original date text with spaces removed, not
                                            // from the return period.
                                            string sVouchernoQry = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref SFD, ref SED);
                                            strError = string.Empty;
                                            List<IDNameTag> lstFilingVouchers = objReturnFiling.GetSaveFilingStatusVouchers(CompanyId, sVouchernoQry, ref strError);
                                            strError = string.Empty;
                                            objReturnFiling.SaveReturnsFilingStatus(CompanyId, 3, lstFilingVouchers, ref strError);
                                            return Json(new { success = false, msg = "Data is filed successfully." }, JsonRequestBehavior.AllowGet);
                                        }
                                        else if (EVCJsonResult.data.status_cd == "PE")
                                        {
                                            // Status PE is stored with "0" and reported as partial
                                            // processing.
                                            objReturnFiling.SaveAPIDetails(CompanyId, gstin, userid, sDate1, "GSTR1", "File GSTR1", EVCJsonResult.data.ack_num, "0", Environment.MachineName, DateTime.Now, true);
                                            return Json(new { success = false, msg = "File Data Partially Processed with errors." }, JsonRequestBehavior.AllowGet);
                                        }
                                        else if (EVCJsonResult.data.status_cd == "ER")
                                        {
                                            // Status ER is also stored with "0". Only status P
                                            // updates voucher filing status.
                                            objReturnFiling.SaveAPIDetails(CompanyId, gstin, userid, sDate1, "GSTR1", "File GSTR1", EVCJsonResult.data.ack_num, "0", Environment.MachineName, DateTime.Now, true);
                                            return Json(new { success = false, msg = "File Data Processed with errors." }, JsonRequestBehavior.AllowGet);
                                        }
                                    }
                                    else
                                    {
                                        return Json(new { success = false, msg = "File GSTR1 API success - " + rawEVCJsonResult }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    return Json(new { success = false, msg = strError }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                return Json(new { success = false, msg = ("EVC OTP validation failed") }, JsonRequestBehavior.AllowGet);
                            }
                        }
                    }
                    else
                    {
                        return Json(new { success = false, msg = strError }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { success = false, msg = strError}, JsonRequestBehavior.AllowGet);
                }

                // Reached when the filing call succeeds with a status other than P, PE or ER.
                return Json(new { success = false, msg = "", gstin = "" });
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and returned to the client as the msg
                // text.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : FileGSTR1API - " + ex.Message);
                return Json(new { success = false, msg = ex.Message, gstin = "" });
            }
        }

        /// <summary>
        /// Resolves GSTIN, tag and token the same way as FileGSTR1API, then always submits the
        /// period's saved data. It has no summary parameter and never files. Submit results for P,
        /// PE, ER or a null data part return success = true. A failed submit of any kind leads to
        /// an EVC OTP request instead.
        /// </summary>
        [HttpPost]
        public ActionResult FileGSTR1APINew(int CompanyId, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp, string sEVCOTP)
        {
            try
            {
                string sTaxableValue = string.Empty;
                string sTaxAmount = string.Empty;
                string sRecordCount = string.Empty;
                List<GSTR1Report> ListReport = new List<GSTR1Report>();
                string sRetPeriod = string.Empty;
                // Fields are reset for the same reason as in FileGSTR1API, with -1 meaning not yet
                // resolved.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW OfflineW1 = new GSTR1OfflineW();
                BLReturnsFiling objReturnFiling = new BLReturnsFiling();

                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);
                List<GSTR1Filter> lstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);

                // The same date-based flag decides whether old-GSTIN lookups are made.
                int iFlagDamanDiu = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                if (objPref.iTag > 0)
                {
                    List<TagDetails> obj = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (obj == null)
                    {
                        return Json(new { success = false, msg = strError, gstin = "" });
                    }
                    if (obj.Count() > 0)
                    {
                        string sMultiEntityName = obj[0].MasterName;
                        string sGstin = string.Empty;
                        string sGSTIN = string.Empty;
                        bool IsLedger = false;
                        // The tag checks below match FileGSTR1API step for step, including the
                        // turnover and GSTIN requirements.
                        if (lstGSTR1Filter != null)
                        {
                            if (lstGSTR1Filter.Count() > 0 && lstGSTR1Filter[0].TagVal > 0)
                            {
                                iMultiTag = lstGSTR1Filter[0].TagVal;
                                if (iMultiTag > 0)
                                {
                                    decimal fAggregateTurnOverLFY = 0;
                                    decimal fAggregateTurnOverAprJun = 0;
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGstin, ref strError, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun);
                                    if (fAggregateTurnOverLFY <= 0)
                                    {
                                        return Json(new { success = false, msg = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sMultiEntityName + ").", gstin = "" });
                                    }
                                    int PlaceOfSupply = 0;
                                    strError = string.Empty;
                                    string sOLDGSTIN = iFlagDamanDiu == 1 ? "" : objBLGen.GetMETagOLDGSTINState(CompanyId, objPref.iTag, iMultiTag, ref PlaceOfSupply, ref strError);
                                    // As in FileGSTR1API, only flag 0 with place-of-supply code 25
                                    // selects the tag's old GSTIN.
                                    if (iFlagDamanDiu == 0 && PlaceOfSupply == 25)
                                    {
                                        if (string.IsNullOrWhiteSpace(sOLDGSTIN))
                                        {
                                            return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter OLD GSTIN can not be empty.", gstin = "" });
                                        }
                                        sPrefGSTIN = sOLDGSTIN;
                                        iPrefPlaceofSupply = PlaceOfSupply;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(sGstin))
                                        {
                                            return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter GSTIN can not be empty.", gstin = "" });
                                        }
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref IsLedger, ref strError);
                                        sPrefGSTIN = sGstin;
                                    }

                                    if (string.IsNullOrWhiteSpace(sGstin))
                                    {
                                        return Json(new { success = false, msg = "Selected tag(" + sMultiEntityName + ") in filter GSTIN can not be empty.", gstin = "" });
                                    }

                                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                }
                                else
                                {
                                    return Json(new { success = false, msg = sMultiEntityName + " selection is mandatory in filter.", gstin = "" });
                                }
                            }
                            else
                            {
                                return Json(new { success = false, msg = "", gstin = "" });
                            }
                        }
                        else
                        {
                            return Json(new { success = false, msg = "", gstin = "" });
                        }
                        sGSTIN = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            sGSTIN = iMultiTag.ToString();
                        }
                    }
                }
                else
                {
                    int PlaceOfSupply = 0;
                    // A failed parse leaves 0, which selects the current GSTIN and state code from
                    // preferences.
                    if (int.TryParse(objPref.sOLDStateCode, out PlaceOfSupply)) { }
                    if (iFlagDamanDiu == 0 && PlaceOfSupply > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = PlaceOfSupply;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                long lCDID = 0;
                string sDate1 = string.Empty;
                string gstin = string.Empty;
                string StateCD = string.Empty;

                sDate1 = sDate.Replace(" ", "");
                int itag = 0;
                if (objPref.iTag > 0)
                {
                    itag = iMultiTag;
                }
                // gstin, userid and StateCD are filled by ref here and used for the payload.
                bool bResult = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sDate1, itag, ref gstin, ref userid, ref StateCD, ref strError);
                if (bResult)
                {
                    if (Session["CDID"] != null)
                    {
                        lCDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        lCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }

                    ReturnsAPIPayload g = new ReturnsAPIPayload();
                    g.iFocusCDID = lCDID;
                    g.userid = userid;
                    g.gstin = gstin;
                    g.statecd = StateCD;
                    g.jsondata = "";
                    g.otp = "";
                    g.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    g.apiaction = "OTPREQUEST";
                    string sAccessToken = string.Empty;
                    bool bAccessTokenReceived = objBLGen.GSTReturnsAPIAccessToken(g, ref sAccessToken, ref strError);
                    if (bAccessTokenReceived)
                    {
                        // An empty token returns "OTP" so the client can prompt for the
                        // authentication OTP.
                        if (string.IsNullOrWhiteSpace(sAccessToken))
                        {
                            return Json(new { success = false, msg = "OTP", gstin = gstin, userid = userid, StateCD = StateCD });
                        }
                        else
                        {
                            g.accesstoken = sAccessToken;
                        }

                        if (!string.IsNullOrWhiteSpace(g.accesstoken))
                        {
                            bool isValidEVC = false;
                            // The return period replaces the date text before the submit call.
                            sDate1 = objBLGen.GetRetPeriod(sDate1);

                            g.otp = "";
                            g.apiaction = "RETSUBMIT";
                            g.retperiod = sDate1;
                            g.jsondata = "";
                            string rawEVCJsonResult = string.Empty;
                            ReturnsStatusInfo EVCJsonResult = new ReturnsStatusInfo();
                            // The error text from a failed submit is not returned. Failure goes on
                            // to the OTP request below.
                            bool bSubmitted = objBLGen.GSTReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref strError);
                            if (bSubmitted)
                            {
                                if (EVCJsonResult != null && EVCJsonResult.data != null)
                                {
                                    // Statuses are mapped to messages with success = true, and PE
                                    // and ER share one message. Any other status falls through to
                                    // the final empty response.
                                    if (EVCJsonResult.data.status_cd == "P")
                                    {
                                        return Json(new { success = true, msg = "Data is successfully processed." }, JsonRequestBehavior.AllowGet);
                                    }
                                    else if (EVCJsonResult.data.status_cd == "PE")
                                    {
                                        return Json(new { success = true, msg = "Data Processed with errors." }, JsonRequestBehavior.AllowGet);
                                    }
                                    else if (EVCJsonResult.data.status_cd == "ER")
                                    {
                                        return Json(new { success = true, msg = "Data Processed with errors." }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    return Json(new { success = true, msg = "Save GSTR1 API success - " + rawEVCJsonResult}, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                // Every submit failure, including the case where the return is
                                // already submitted, leads to the EVC OTP request.
                                isValidEVC = true;
                            }

                            if (isValidEVC)
                            {
                                // The PAN is set only on this path, using the same
                                // preference-then-GSTIN rule as FileGSTR1API.
                                if (!string.IsNullOrWhiteSpace(objPref.sPAN))
                                {
                                    g.pan = objPref.sPAN;
                                }
                                else
                                {
                                    if (g.gstin.Length == 15)
                                    {
                                        g.pan = g.gstin.Substring(2, 10);
                                    }
                                }
                                g.formtype = "R1";
                                g.otp = "";
                                g.apiaction = "EVCOTP";
                                g.retperiod = sDate1;
                                g.jsondata = "";
                                rawEVCJsonResult = string.Empty;
                                EVCJsonResult = new ReturnsStatusInfo();
                                strError = string.Empty;
                                // The result of the OTP request is not checked. The caller gets
                                // the same empty failure response at the end whether or not the
                                // OTP was sent.
                                objBLGen.GSTReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref strError);
                            }

                        }
                    }
                    else
                    {
                        return Json(new { success = false, msg = strError }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { success = false, msg = strError }, JsonRequestBehavior.AllowGet);
                }

                // Reached after the OTP request, or when submit succeeds with an unrecognised
                // status.
                return Json(new { success = false, msg = "", gstin = "" });
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the FileGSTR1API label and returned as the message.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : FileGSTR1API - " + ex.Message);
                return Json(new { success = false, msg = ex.Message, gstin = "" });
            }
        }

        /// <summary>
        /// Downloads the B2B, B2CL, EXP, CDNR and CDNUR sections for the period and merges them
        /// into one GSTR1_Total. Sections that fail or come back empty stay unset, so a partial or
        /// empty total is returned without an error. bOTPPopup is only ever set to true, never
        /// cleared, so the caller decides its starting value.
        /// </summary>
        private GSTR1_Total GetReconcileDatafromGSTIN(int iCompanyId, string sMonth, long iFocusCDID, string gstin, string userid, string statecd,
            ref bool bOTPPopup, ref string strError)
        {
            GSTR1_Total grTotal = new GSTR1_Total();
            BLReturnsFiling objReturnFiling = new BLReturnsFiling();
            ReturnsAPIPayload g = new ReturnsAPIPayload();
            g.iFocusCDID = iFocusCDID;
            g.userid = userid;
            g.gstin = gstin;
            g.statecd = statecd;
            g.jsondata = "";
            g.otp = "";
            g.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
            g.apiaction = "OTPREQUEST";
            string sAccessToken = string.Empty;
            strError = string.Empty;
            // The token request runs before any section is fetched. strError is cleared first so
            // it reflects only this call.
            bool bAccessTokenReceived = objBLGen.GSTReturnsAPIAccessToken(g, ref sAccessToken, ref strError);
            if (bAccessTokenReceived)
            {
                // A blank token flags the OTP popup. g.accesstoken then stays unset, so the check
                // below logs the current strError instead of fetching any data.
                if (string.IsNullOrWhiteSpace(sAccessToken))
                {
                    bOTPPopup = true;
                }
                else
                {
                    g.accesstoken = sAccessToken;
                }

                if (!string.IsNullOrWhiteSpace(g.accesstoken))
                {
                    // Each entry is sent as apiaction, and the same entry selects which property
                    // of the response is copied.
                    List<string> lstRetTypes = new List<string>() { "B2B", "B2CL", "EXP", "CDNR", "CDNUR" };
                    foreach (string sType in lstRetTypes)
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        g.otp = "";
                        g.apiaction = sType;
                        // sMonth is used directly as the return period, without the GetRetPeriod
                        // conversion the filing actions apply.
                        g.retperiod = sMonth;
                        g.jsondata = "";
                        string rawJsonResult = string.Empty;
                        string rawEVCJsonResult = string.Empty;
                        ReturnsStatusInfo EVCJsonResult = new ReturnsStatusInfo();
                        // strError is cleared on every pass, so after the loop it holds only the
                        // last section's error.
                        strError = string.Empty;
                        // A failed section call is skipped silently, and the loop moves on to the
                        // next type.
                        bool bResult1 = objBLGen.GSTGETReturnsAPI(1, g, ref rawEVCJsonResult, ref EVCJsonResult, ref strError);
                        if (bResult1)
                        {
                            if (EVCJsonResult.response != null)
                            {
                                // The whole response is deserialized as a GSTR1_Total, but only
                                // the section matching sType is copied. For example, a "B2B" pass
                                // copies settings.b2b when it is not null. Malformed JSON throws
                                // here, and nothing in this method catches it.
                                GSTR1_Total settings = serializer.Deserialize<GSTR1_Total>(EVCJsonResult.response);
                                if (sType == "B2B")
                                {
                                    if (settings.b2b != null)
                                    {
                                        grTotal.b2b = settings.b2b;
                                    }
                                }
                                else if (sType == "B2CL")
                                {
                                    if (settings.b2cl != null)
                                    {
                                        grTotal.b2cl = settings.b2cl;
                                    }
                                }
                                else if (sType == "EXP")
                                {
                                    if (settings.exp != null)
                                    {
                                        grTotal.exp = settings.exp;
                                    }
                                }
                                else if (sType == "CDNR")
                                {
                                    if (settings.cdnr != null)
                                    {
                                        grTotal.cdnr = settings.cdnr;
                                    }
                                }
                                else if (sType == "CDNUR")
                                {
                                    if (settings.cdnur != null)
                                    {
                                        grTotal.cdnur = settings.cdnur;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This logs the error text left by the token call, which may be empty when the
                    // token was simply missing.
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Reconciliation GSTR1 API error - : " + strError);
                }
            }
            else
            {
                // A failed token call is logged only when it produced error text, and strError
                // also carries that text back to the caller.
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + strError);
                }
            }
            // The total may contain none, some or all of the five sections, depending on which
            // calls returned data.
            return grTotal;
        }
    }
}

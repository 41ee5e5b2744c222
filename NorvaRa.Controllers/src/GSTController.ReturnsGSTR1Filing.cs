/*
 * Files a GSTR-1 return through the returns API in two round trips with the browser. The first
 * call resolves the GSTIN and place of supply from preferences or from the selected tag, finds the
 * CD id, loads the stored returns credentials and gets an access token. It then asks the API to
 * proceed to file and to send an EVC OTP, and answers "EVCOTP" so the client can post again with
 * the OTP. The second call, carrying sEVCOTP, submits the file summary JSON and, on status P,
 * records the filing and marks the period's vouchers. Every outcome, including a caught exception,
 * is returned as JSON with success false and the message in JsonData.
 */
namespace NorvaRa.Controllers
{
    #region using directives

    using DradeVel.BL;
    using DradeVel.DataStructs;
    using DradeVel.UI;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;
    using DradeVel.IXVEBEX;
    using NorvaRa.Models;
    using DradeVel.Help;
    using Focus.GSTN.API;
    using Newtonsoft.Json;
    using Focus.Masters.DataStructs;
    using System.Web.UI;
    using PagedList;
    using Focus.Masters.BL;
    using Focus.Common.DataStructs;
    #endregion
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Builds the voucher date query for a return period, and in ReturnsGSTR2BData also the tag
        /// query.
        /// </summary>
        private BLGSTR1 objBLG1;

        /// <summary>
        /// Place of supply chosen for the current request; reset to -1 at the start of
        /// ReturnsFileGSTR1API, then set from the tag or from preferences.
        /// </summary>
        private int iPrefPlaceofSupply;
        /// <summary>
        /// GSTIN that the current request files or reconciles for: the old GSTIN when the old-state
        /// rule applies, otherwise the current one, taken from the tag or from preferences.
        /// </summary>
        private string sPrefGSTIN;
        /// <summary>
        /// Company name of the selected tag, filled only in the tag branch of ReturnsFileGSTR1API.
        /// </summary>
        private string sMultiCompanyName;
        /// <summary>
        /// Selected tag master id: -1 before resolution, then the TagMasterId or iMETagVal passed
        /// in when preferences define a tag.
        /// </summary>
        private int iMultiTag;
        /// <summary>
        /// sDate is the period text and has its spaces stripped before use. An empty sEVCOTP means
        /// the first round trip, which requests the OTP. A non-empty sEVCOTP goes straight to
        /// filing. R1UserId from the client is replaced by the stored credentials.
        /// </summary>
        [HttpPost]
        public ActionResult ReturnsFileGSTR1API(int iCompId, long iFocusCDID, string sDate, int TagMasterId, string R1GSTIN, 
            string R1UserId, string R1FP, string sFileSummaryJson, string sEVCOTP)
        {
            try
            {
                string sInvNo = string.Empty;
                string sInvAmnt = string.Empty;
                string sAccessToken = string.Empty;
                List<GSTR1Report> lstGSTR1 = new List<GSTR1Report>();
                string sMultiTag = string.Empty;
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;
                GSTR1OfflineW objGSTR1W = new GSTR1OfflineW();
                BLReturnsFiling objRetW = new BLReturnsFiling();
                // Preferences are loaded for the company's current year; objPref.iTag decides
                // whether GSTIN and state come from a tag or from preferences.
                int iFinYearId = FConvert.GetYearId(iCompId);
                objPref = objBLPreferences.GetPreferencesDetails(iCompId, iFinYearId, ref strError);
                string sMultiGSTIN = string.Empty;
                string sBranchName = string.Empty;
                bool bIsBranch = false;
                // The same period-derived flag is read in both actions: 1 skips the old-GSTIN
                // lookup entirely, and 0 lets a configured old GSTIN and state take over.
                int iDD = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));

                if (objPref.iTag > 0)
                {
                    iMultiTag = TagMasterId;
                    decimal dAggLFY = 0;
                    decimal dAggApr = 0;
                    // Fills the group flag and both aggregate turnovers through ref parameters
                    // along with the tag's current GSTIN.
                    sMultiGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsBranch, ref dAggLFY, ref dAggApr, ref strError);
                    int iPlaceofSupply = 0;
                    strError = string.Empty;
                    // With the flag at 1 no lookup is made and iPlaceofSupply stays 0, so the else
                    // branch always runs.
                    string sMultiOLDGSTIN = iDD == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, iMultiTag, ref iPlaceofSupply, ref strError);
                    // Only when the flag is 0 and the tag's old place of supply comes back as 25
                    // are the old GSTIN and that state used; any other value falls back to the
                    // tag's current GSTIN and state.
                    if (iDD == 0 && iPlaceofSupply == 25)
                    {
                        sPrefGSTIN = sMultiOLDGSTIN;
                        iPrefPlaceofSupply = iPlaceofSupply;
                    }
                    else
                    {
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsBranch, ref strError);
                        sPrefGSTIN = sMultiGSTIN;
                    }
                    // The tag's turnovers replace the preference values for the rest of this
                    // request only, since objPref is reloaded on every call.
                    objPref.fAggregateTurnOverLFY = dAggLFY;
                    objPref.fAggregateTurnOverAprJun = dAggApr;

                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, iMultiTag, ref strError);
                    sMultiTag = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref strError);
                    // An empty tag value falls back to the numeric tag id as text.
                    if (string.IsNullOrWhiteSpace(sMultiTag))
                    {
                        sMultiTag = iMultiTag.ToString();
                    }
                }
                else
                {
                    int iDamanDiuState = 0;                    
                    // TryParse leaves 0 when the old state code is empty or not numeric, which
                    // routes to the current-GSTIN branch.
                    if (int.TryParse(objPref.sOLDStateCode, out iDamanDiuState))
                    {

                    }
                    if (iDD == 0 && iDamanDiuState > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iDamanDiuState;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code gives 0; a non-numeric one throws and ends in the
                        // catch block.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                sMultiGSTIN = sPrefGSTIN;
                string sSelectedRetP = string.Empty;
                string sUserName = string.Empty;
                string sState = string.Empty;
                // Spaces are removed so the period text matches the forms that GetRetPeriod and
                // GetSEDatesQry take below.
                sSelectedRetP = sDate.Replace(" ", "");
                int iMTag = 0;
                if (objPref.iTag > 0)
                {
                    iMTag = iMultiTag;
                }

                // The CD id comes from the argument first, then from Session["CDID"], then from
                // GETFocus_CDID; if it is still 0 the call stops with an error.
                if (iFocusCDID == 0)
                {
                    if (Session["CDID"] != null)
                    {
                        iFocusCDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        iFocusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }
                }

                if (iFocusCDID == 0)
                {
                    return Json(new { success = false, JsonData = "Error in ReturnsFileGSTR1API" });
                }

                bool isSuccess = false;
                // Loads the stored user name (sent as gstin), user id and state for this company
                // and tag; the client-supplied R1UserId is overwritten here.
                isSuccess = new BLPreferences().GetReturnsCredentials(iCompId, TagMasterId, ref sUserName, ref R1UserId, ref sState, ref strError);
                if (isSuccess)
                {
                    ReturnsAPIPayload objRet = new ReturnsAPIPayload();
                    string sOTPSentTo = string.Empty;
                    objRet.iFocusCDID = iFocusCDID;
                    objRet.userid = R1UserId;
                    objRet.gstin = sUserName;
                    objRet.statecd = sState;
                    objRet.jsondata = "";
                    objRet.otp = "";
                    objRet.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    // The first API call only obtains an access token, under the OTPREQUEST
                    // action.
                    objRet.apiaction = "OTPREQUEST";

                    string sSignatureOTPRequest = string.Empty;
                    bool isToken = objBLGen.GSTReturnsAPIAccessToken(objRet,ref sSignatureOTPRequest, ref strError);
                    if (isToken)
                    {
                        // A successful call that returns no token means the portal wants an OTP;
                        // the client gets "OTP" plus the credentials it needs to ask for one.
                        if (string.IsNullOrWhiteSpace(sSignatureOTPRequest))
                        {
                            return Json(new { success = false, JsonData = "OTP", UserName = sUserName, UserId = R1UserId, State = sState });
                        }
                        objRet.accesstoken = sSignatureOTPRequest;
                        if (!string.IsNullOrWhiteSpace(objRet.accesstoken))
                        {
                            bool bConitinue = false;
                            string sResponse = string.Empty;
                            ReturnsStatusInfo objResInfo = new ReturnsStatusInfo();
                            sSelectedRetP = objBLGen.GetRetPeriod(sSelectedRetP);
                            // PAN comes from preferences; otherwise, for a 15-character GSTIN, it
                            // is the ten characters after the first two.
                            if (!string.IsNullOrWhiteSpace(objPref.sPAN))
                            {
                                objRet.pan = objPref.sPAN;
                            }
                            else if (objRet.gstin.Length == 15)
                            {
                                objRet.pan = objRet.gstin.Substring(2, 10);
                            }

                            // A supplied OTP skips the proceed and OTP-request steps and goes
                            // straight to filing.
                            if (!string.IsNullOrWhiteSpace(sEVCOTP))
                            {
                                bConitinue = true;
                                objRet.formtype = "R1";
                            } 
                            else
                            {
                                string sAPIError = string.Empty;
                                objRet.otp = "";
                                // First pass: "proceed to file" for the return period before any
                                // OTP is requested.
                                objRet.apiaction = "RETNEWPTF";
                                objRet.retperiod = sSelectedRetP;
                                objRet.jsondata = "";
                                sResponse = string.Empty;
                                objResInfo = new ReturnsStatusInfo();
                                isSuccess = objBLGen.GSTReturnsAPI(1, objRet, ref sResponse, ref objResInfo, ref sAPIError);
                                if (isSuccess)
                                {
                                    if (objResInfo != null)
                                    {
                                        // Status IP or P allows filing; PE and ER stop with the
                                        // API error text; any other status leaves bConitinue false
                                        // but still reaches the EVC OTP request below.
                                        if (objResInfo.data.status_cd == "IP" || objResInfo.data.status_cd == "P")
                                        {
                                            bConitinue = true;
                                        }
                                        else if (objResInfo.data.status_cd == "PE")
                                        {
                                            return Json(new { success = false, JsonData = "Proceed to File Processed with errors. " + Environment.NewLine + sAPIError });

                                        }
                                        else if (objResInfo.data.status_cd == "ER")
                                        {
                                            return Json(new { success = false, JsonData = "Proceed to File Processed with errors. " + Environment.NewLine + sAPIError });
                                        }
                                    }
                                    else
                                    {
                                        return Json(new { success = false, JsonData = "Proceed to File GSTR1 API response - " + sResponse });
                                    }
                                }
                                else
                                {
                                    // These portal messages mean the return is already frozen or
                                    // submitted, so a failed proceed call is treated as ready to
                                    // file.
                                    if ((sAPIError.Contains("GSTR1 is already submitted for current period") ||
                                         sAPIError.Contains("Return Form already ready to be filed")) || sAPIError.Contains("GSTR1 form is already freezed for this return period. Please proceed with filing"))
                                    {
                                        bConitinue = true; 
                                    }
                                    else
                                    {
                                        return Json(new { success = false, JsonData = sAPIError });
                                    }                                        
                                }

                                // Asks the portal to send the EVC OTP; on success the client
                                // receives "EVCOTP" and must call again with sEVCOTP, which then
                                // reaches the filing step.
                                objRet.formtype = "R1";
                                objRet.otp = "";
                                objRet.apiaction = "EVCOTP";
                                objRet.retperiod = sSelectedRetP;
                                objRet.jsondata = "";
                                sResponse = string.Empty;
                                objResInfo = new ReturnsStatusInfo();
                                strError = string.Empty;
                                isSuccess = objBLGen.GSTGETReturnsAPI(1, objRet, ref sResponse, ref objResInfo, ref strError);
                                if (isSuccess)
                                {
                                    return Json(new { success = false, JsonData = "EVCOTP"  , UserName = sUserName, UserId = R1UserId, State = sState });
                                }
                            }

                            if (bConitinue)
                            {
                                // Filing cannot go ahead without the summary JSON produced earlier
                                // on the client.
                                if (string.IsNullOrWhiteSpace(sFileSummaryJson))
                                {
                                    return Json(new { success = false, JsonData = "File summary data not found" });
                                }
                                // RETFILE sends the OTP together with the summary JSON for the
                                // return period.
                                objRet.otp = sEVCOTP;
                                objRet.apiaction = "RETFILE";
                                objRet.retperiod = sSelectedRetP;
                                objRet.jsondata = sFileSummaryJson;
                                sResponse = string.Empty;
                                objResInfo = new ReturnsStatusInfo();
                                strError = string.Empty;
                                
                                isSuccess = objBLGen.GSTReturnsAPI(1, objRet, ref sResponse, ref objResInfo, ref strError);
                                if (isSuccess)
                                {
                                    if (objResInfo != null && objResInfo.data != null)
                                    {
                                        // A missing acknowledgement number is normalised to an
                                        // empty string before it is stored.
                                        if (string.IsNullOrWhiteSpace(objResInfo.data.ack_num))
                                        {
                                            objResInfo.data.ack_num = "";
                                        }
                                        // Status P is saved with flag "1"; PE and ER are saved
                                        // with "0"; any other status falls through to the empty
                                        // response at the end.
                                        if (objResInfo.data.status_cd == "P")
                                        {
                                            objRetW.SaveAPIDetails(iCompId,objRet.gstin, objRet.userid,objRet.retperiod,"GSTR1","File GSTR1",objResInfo.data.ack_num,"1",Environment.MachineName, DateTime.Now, true);

                                            #region Save Filing Status
                                            int iFiscalYearFrom = 0;
                                            int iFiscalYearTo = 0;
                                            // Builds the voucher date query for the filed period
                                            // so that the vouchers it matches can be marked with
                                            // filing status 3.
                                            string sVchDatesQry = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iFiscalYearFrom, ref iFiscalYearTo); 
                                            
                                            // strError is cleared before each call so that each
                                            // one reports only its own error.
                                            strError = string.Empty;
                                            List<IDNameTag> lstInvoices = objRetW.GetSaveFilingStatusVouchers(iCompId, sVchDatesQry, ref strError);
                                            strError = string.Empty;
                                            objRetW.SaveReturnsFilingStatus(iCompId, 3, lstInvoices, ref strError);
                                            #endregion
                                            
                                            return Json(new { success = false, JsonData = "Data is filed successfully." });
                                        }
                                        else if (objResInfo.data.status_cd == "PE")
                                        {
                                            objRetW.SaveAPIDetails(iCompId, objRet.gstin, objRet.userid, objRet.retperiod,"GSTR1","File GSTR1",objResInfo.data.ack_num,"0",Environment.MachineName, DateTime.Now, true);
                                            return Json(new { success = false, JsonData = "File Data Partially Processed with errors." });

                                        }
                                        else if (objResInfo.data.status_cd == "ER")
                                        {
                                            objRetW.SaveAPIDetails(iCompId,objRet.gstin, objRet.userid, objRet.retperiod, "GSTR1", "File GSTR1", objResInfo.data.ack_num, "0", Environment.MachineName, DateTime.Now, true);
                                            return Json(new { success = false, JsonData = "File Data Processed with errors." });
                                        }
                                    }
                                    else
                                    {
                                        return Json(new { success = false, JsonData = "File GSTR1 API success - " + sResponse });
                                    }
                                }
                                else
                                {
                                    return Json(new { success = false, JsonData = strError });
                                }
                            }
                            else
                            {
                                return Json(new { success = false, JsonData = "EVC OTP validation failed" });
                            }
                        }
                    }
                    else
                    {
                        return Json(new { success = false, JsonData = strError });
                    }
                }
                else
                {
                    return Json(new { success = false, JsonData = strError });
                }

                return Json(new { success = false, JsonData = "", Summary = "" });
            }
            catch (Exception ex)
            {
                // The exception message is written to the returns log and also sent back to the
                // client.
                FConvert.LogFile("DradeVelReturnsUI.log", DateTime.Now.ToString() + " [Controller] : ReturnsFileGSTR1API - " + ex.Message);
                return Json(new { success = false, JsonData = ex.Message, Summary = "" });
            }
        }
    }
}

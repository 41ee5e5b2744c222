/*
 * Sends annual GSTR9 or GSTR9A return data to the GST returns API, and for GSTR2 only obtains an
 * access token for a return period. Both actions first settle which GSTIN to use. With a
 * multi-entity tag configured in preferences, the tag value from the first filter row selects the
 * GSTIN, turnover figures and place of supply; otherwise the preference GSTIN and state code are
 * used. They then check the stored credentials, take a CDID from the session or the business
 * layer, and send an OTPREQUEST. An empty token makes them return "OTP" so the client can supply
 * one and post again. Only the GSTR9/9A action continues to RETSAVE with the JSON it built.
 * Replies are JSON objects whose Error field is true on the success paths and false on failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using System.Xml.Schema;
using DradeVel.UI;
using DocumentFormat.OpenXml.Office2010.Excel;
using ClosedXML;
using ClosedXML.Excel;
using System.Runtime.Remoting;
using Focus.GSTN.API;
using Focus.TranSettings.DataStructs;
using System.IO.Compression;
using Focus.Transactions.DataStructs;
using DocumentFormat.OpenXml.Math;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// iFormType 9 builds the payload from lstTotalGSTR9, and 10 builds it from lstTotalGSTR9A.
        /// Any other value leaves the JSON empty and returns sReturnsMessage. sDate, gstinAPI, fp,
        /// sOutput and lstData are not read here, and userid can be overwritten by the credential
        /// check.
        /// </summary>
        [HttpPost]
        public ActionResult SaveGSTR9JsonDataToAPI(int CompanyId, string fcboYear, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid,
            string fp, string sOutput, int iFormType, List<IDNameTag> lstData, LstGSTR9 lstTotalGSTR9, LstGSTR9A lstTotalGSTR9A)
        {
            try
            {

                string JSONStringGSTR9 = string.Empty;
                string JSONStringGSTR9A = string.Empty;
                string JSONStringGSTR5 = string.Empty;
                string sJsonStringGSTR12 = string.Empty;
                List<GSTR1Report> lstGSTR1Report = new List<GSTR1Report>();
                string sMasterName = string.Empty;
                string sMultiEntityReportGSTIN = string.Empty;
                // These controller fields are reset on each call so that values from an earlier
                // request do not carry over. -1 marks the place of supply and the tag as not yet
                // resolved.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                GSTR1OfflineW gSTR1OfflineW = new GSTR1OfflineW();
                // Loads preferences into the shared objPref. Its iTag selects the multi-entity
                // path, and its taxpayer type and turnover fields are replaced below when a tag is
                // chosen.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);

                // Filter rows are built from the posted filter, and only the first row's TagVal is
                // used.
                List<GSTR1Filter> lstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);

                if (objPref.iTag > 0)
                {
                    // A null tag list ends the request with the business layer's error text. An
                    // empty list skips resolution and leaves sPrefGSTIN and the report name empty,
                    // and those empty values go into the JSON builder.
                    List<TagDetails> lstTagName = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (lstTagName != null)
                    {
                        if (lstTagName.Count() > 0)
                        {
                            // The tag's master name is used only to word the error messages.
                            string sTagName = lstTagName[0].MasterName;
                            string sGSTIN = string.Empty;
                            string sName = string.Empty;
                            bool bIsGroup = false;
                            if (lstGSTR1Filter != null && lstGSTR1Filter.Count() > 0)
                            {
                                // A missing filter, an empty filter list or a TagVal of 0 or less
                                // returns an empty message with Error false, so nothing is built
                                // or sent.
                                if (lstGSTR1Filter.Count() > 0 && lstGSTR1Filter[0].TagVal > 0)
                                {
                                    iMultiTag = lstGSTR1Filter[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { Error = false, Message = sTagName + " selection is mandatory in filter.", JsonStr = "" });
                                    }
                                    else
                                    {
                                        decimal aggregateTurnOverLFY = 0;
                                        decimal aggregateTurnOverAprJun = 0;
                                        // One call returns the taxpayer type, the GSTIN and both
                                        // turnover figures for the tag. They replace the
                                        // preference values for the rest of the request, so the
                                        // GSTR9A builder receives the tag's last-year turnover.
                                        objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGSTIN, ref strError
                                            , ref aggregateTurnOverLFY, ref aggregateTurnOverAprJun);

                                        // A tag without a GSTIN stops the request here with a
                                        // message naming the tag.
                                        if (string.IsNullOrWhiteSpace(sGSTIN))
                                        {
                                            return Json(new { Error = false, Message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", JsonStr = "" });

                                        }
                                        objPref.fAggregateTurnOverLFY = aggregateTurnOverLFY;
                                        objPref.fAggregateTurnOverAprJun = aggregateTurnOverAprJun;
                                        // Place of supply is resolved for the tag. The group flag
                                        // is filled but not read afterwards.
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref strError);
                                    }
                                }
                                else
                                {
                                    return Json(new { Error = false, Message = "", JsonStr = "" });
                                }
                            }
                            else
                            {
                                return Json(new { Error = false, Message = "", JsonStr = "" });
                            }

                            sPrefGSTIN = sGSTIN;
                            // When the master name lookup comes back blank, the numeric tag value
                            // is used instead.
                            sMasterName = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sMasterName))
                            {
                                sMasterName = iMultiTag.ToString();
                            }

                            // In the tag branch the report name comes from this lookup; otherwise
                            // it is the preference company name. Either way it goes to CreateJSON
                            // next to the GSTIN.
                            sMultiEntityReportGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(CompanyId, objPref.iTag, iMultiTag, ref strError);
                        }
                    }
                    else
                    {
                        return Json(new { Error = false, Message = strError, JsonStr = "" });
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    // A blank state code gives place of supply 0. A non-numeric one throws, and
                    // the catch below turns that into a message.
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    sMultiEntityReportGSTIN = objPref.sCompanyName;
                }

                BLPreferences objBLPreferencesLocal = new BLPreferences();
                GSTR9W objGSTR9W = new GSTR9W();
                GSTR9AW objGSTR9AW = new GSTR9AW();

                string sReturnsMessage = string.Empty;
                int iYearId = FConvert.GetYearId(CompanyId);
                if (iFormType == 9)
                {
                    // The GSTR9 builder can set sReturnsMessage through ref. That text is what the
                    // caller sees when no JSON comes back.
                    JSONStringGSTR9 = objGSTR9W.CreateJSON(fcboYear, sPrefGSTIN, sMultiEntityReportGSTIN, lstTotalGSTR9, ref sReturnsMessage);
                }
                else if (iFormType == 10)
                {
                    // The GSTR9A builder also takes the aggregate last-year turnover. Its JSON is
                    // kept in the same JSONStringGSTR9 variable that the form-10 save reads.
                    JSONStringGSTR9 = objGSTR9AW.CreateJSON(fcboYear, sPrefGSTIN, sMultiEntityReportGSTIN, objPref.fAggregateTurnOverLFY, lstTotalGSTR9A);
                }
                if (!string.IsNullOrWhiteSpace(JSONStringGSTR9))
                {
                    if (iFormType == 9)
                    {
                        //1.Get GST Credentails
                        long lFocus_CDID = 0;
                        string sgstin = string.Empty;
                        string sretrunperiod = string.Empty;
                        string sstatecode = string.Empty;

                        // Spaces are removed and the year text is split on the hyphen. The period
                        // is "03" followed by the second part, so "aaaa - bbbb" becomes "03bbbb".
                        // Any other number of parts leaves the period empty, and it is passed on
                        // as it is.
                        string[] arrretperiod = fcboYear.Trim().Replace(" ", "").Replace(" ", "").Split('-');
                        if (arrretperiod.Length == 2)
                        {
                            sretrunperiod = "03" + arrretperiod[1];
                        }
                        ClsDradeVel objClsDradeVel = new ClsDradeVel();
                        // Fills sgstin, userid and sstatecode from stored credentials for this
                        // company, period and tag. A false result returns with strError.
                        Boolean bIsValidGSTCredentails = objClsDradeVel.IsValidReturnsPayloadData(CompanyId, sretrunperiod, iMultiTag, ref sgstin, ref userid, ref sstatecode, ref strError);
                        if (bIsValidGSTCredentails)
                        {
                            // A CDID already in the session is used first. Only when the session
                            // has none is it fetched from the business layer. Non-numeric text
                            // makes Convert.ToInt64 throw into the catch block.
                            if (Session["CDID"] != null)
                            {
                                lFocus_CDID = Convert.ToInt64(Session["CDID"].ToString());
                            }
                            else
                            {
                                lFocus_CDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                            }

                            ReturnsAPIPayload objReturnsAPIPayload = new ReturnsAPIPayload();
                            objReturnsAPIPayload.iFocusCDID = lFocus_CDID;
                            objReturnsAPIPayload.userid = userid;
                            objReturnsAPIPayload.gstin = sgstin;
                            objReturnsAPIPayload.statecd = sstatecode;
                            objReturnsAPIPayload.jsondata = "";
                            objReturnsAPIPayload.otp = "";
                            objReturnsAPIPayload.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                            // The first call only asks for a token, so jsondata and otp are left
                            // empty.
                            objReturnsAPIPayload.apiaction = "OTPREQUEST";

                            string sOTP = string.Empty;
                            // The token comes back in sOTP through ref. A false result means the
                            // request failed, and strError holds the reason.
                            var bResult = objBLGen.GSTReturnsAPIAccessToken(objReturnsAPIPayload, ref sOTP, ref strError);
                            if (bResult)
                            {
                                // An empty token means an OTP is needed. The reply carries "OTP"
                                // and the credential values so the client can collect the OTP and
                                // post again.
                                if (string.IsNullOrWhiteSpace(sOTP))
                                {
                                    return Json(new { Error = false, Message = "OTP", sgstin = sgstin, userid = userid, statecd = sstatecode });
                                }

                                objReturnsAPIPayload.accesstoken = sOTP;
                                //Invoke Save GSTR9 API
                                if (!string.IsNullOrWhiteSpace(objReturnsAPIPayload.accesstoken))
                                {
                                    objReturnsAPIPayload.otp = "";
                                    // The same payload object is reused for the save, now carrying
                                    // RETSAVE, the period and the built JSON.
                                    objReturnsAPIPayload.apiaction = "RETSAVE";
                                    objReturnsAPIPayload.retperiod = sretrunperiod;
                                    objReturnsAPIPayload.jsondata = JSONStringGSTR9;

                                    string result = string.Empty;
                                    ReturnsStatusInfo objReturnsStatusInfo = new ReturnsStatusInfo();
                                    // Form number 9 is passed to the API call. The result text and
                                    // status info are filled through ref, and a true return only
                                    // means the call completed, while the status code decides the
                                    // message.
                                    bool bresultapi = objBLGen.GSTReturnsAPI(9, objReturnsAPIPayload, ref result, ref objReturnsStatusInfo, ref strError);
                                    if (bresultapi)
                                    {
                                        if (objReturnsStatusInfo != null)
                                        {
                                            // Status P reports success. PE and ER both report
                                            // processing with errors, still with Error true. Any
                                            // other status code falls through to the final return
                                            // with sReturnsMessage.
                                            if (objReturnsStatusInfo.data.status_cd == "P")
                                            {
                                                return Json(new { Error = true, Message = "Data is successfully processed.", });
                                            }
                                            else if (objReturnsStatusInfo.data.status_cd == "PE")
                                            {
                                                return Json(new { Error = true, Message = "Data Processed with errors.", });
                                            }
                                            else if (objReturnsStatusInfo.data.status_cd == "ER")
                                            {
                                                return Json(new { Error = true, Message = "Data Processed with errors.", });
                                            }
                                        }
                                        else
                                        {
                                            // When no status info comes back, the raw result text
                                            // is appended to the success message.
                                            return Json(new { Error = true, Message = "Save GSTR9 API success - " + result });
                                        }
                                    }
                                    else
                                    {
                                        // A failed save, a failed token request and a failed
                                        // credential check all return Error false with strError
                                        // appended, each under the GSTR9 wording.
                                        return Json(new { Error = false, Message = "Save GSTR9 API error - " + strError });
                                    }
                                }
                            }
                            else
                            {
                                return Json(new { Error = false, Message = "Save GSTR9 API error - " + strError });
                            }
                        }
                        else
                        {
                            return Json(new { Error = false, Message = "Save GSTR9 API error - " + strError });
                        }
                    }
                    else if (iFormType == 10)
                    {
                        //1.Get GST Credentails
                        long lFocus_CDID = 0;
                        string sgstin = string.Empty;
                        string sretrunperiod = string.Empty;
                        string sstatecode = string.Empty;

                        // Form 10 goes through the same period, credential, CDID, token and save
                        // steps as form 9. It differs only in the form number given to the API
                        // call and the GSTR9A wording of its messages.
                        string[] arrretperiod = fcboYear.Trim().Replace(" ", "").Replace(" ", "").Split('-');
                        if (arrretperiod.Length == 2)
                        {
                            sretrunperiod = "03" + arrretperiod[1];
                        }
                        ClsDradeVel objClsDradeVel = new ClsDradeVel();
                        Boolean bIsValidGSTCredentails = objClsDradeVel.IsValidReturnsPayloadData(CompanyId, sretrunperiod, iMultiTag, ref sgstin, ref userid, ref sstatecode, ref strError);
                        if (bIsValidGSTCredentails)
                        {
                            if (Session["CDID"] != null)
                            {
                                lFocus_CDID = Convert.ToInt64(Session["CDID"].ToString());
                            }
                            else
                            {
                                lFocus_CDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                            }

                            ReturnsAPIPayload objReturnsAPIPayload = new ReturnsAPIPayload();
                            objReturnsAPIPayload.iFocusCDID = lFocus_CDID;
                            objReturnsAPIPayload.userid = userid;
                            objReturnsAPIPayload.gstin = sgstin;
                            objReturnsAPIPayload.statecd = sstatecode;
                            objReturnsAPIPayload.jsondata = "";
                            objReturnsAPIPayload.otp = "";
                            objReturnsAPIPayload.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                            objReturnsAPIPayload.apiaction = "OTPREQUEST";

                            string sOTP = string.Empty;
                            var bResult = objBLGen.GSTReturnsAPIAccessToken(objReturnsAPIPayload, ref sOTP, ref strError);
                            if (bResult)
                            {
                                if (string.IsNullOrWhiteSpace(sOTP))
                                {
                                    // As with form 9, an empty token sends back "OTP" with the
                                    // credential values for a second post.
                                    return Json(new { Error = false, Message = "OTP", sgstin = sgstin, userid = userid, statecd = sstatecode });
                                }

                                objReturnsAPIPayload.accesstoken = sOTP;
                                //Invoke Save GSTR9A API
                                if (!string.IsNullOrWhiteSpace(objReturnsAPIPayload.accesstoken))
                                {
                                    objReturnsAPIPayload.otp = "";
                                    objReturnsAPIPayload.apiaction = "RETSAVE";
                                    objReturnsAPIPayload.retperiod = sretrunperiod;
                                    objReturnsAPIPayload.jsondata = JSONStringGSTR9;

                                    string result = string.Empty;
                                    ReturnsStatusInfo objReturnsStatusInfo = new ReturnsStatusInfo();
                                    // Form number 10 is passed here, and the payload holds the
                                    // JSON built by the GSTR9A builder.
                                    bool bresultapi = objBLGen.GSTReturnsAPI(10, objReturnsAPIPayload, ref result, ref objReturnsStatusInfo, ref strError);
                                    if (bresultapi)
                                    {
                                        if (objReturnsStatusInfo != null)
                                        {
                                            // The status handling matches form 9: P reports
                                            // success, PE and ER report errors with Error true,
                                            // and other codes fall through.
                                            if (objReturnsStatusInfo.data.status_cd == "P")
                                            {
                                                return Json(new { Error = true, Message = "Data is successfully processed.", });
                                            }
                                            else if (objReturnsStatusInfo.data.status_cd == "PE")
                                            {
                                                return Json(new { Error = true, Message = "Data Processed with errors.", });
                                            }
                                            else if (objReturnsStatusInfo.data.status_cd == "ER")
                                            {
                                                return Json(new { Error = true, Message = "Data Processed with errors.", });
                                            }
                                        }
                                        else
                                        {
                                            return Json(new { Error = true, Message = "Save GSTR9A API success - " + result });
                                        }
                                    }
                                    else
                                    {
                                        return Json(new { Error = false, Message = "Save GSTR9A API error - " + strError });
                                    }
                                }
                            }
                            else
                            {
                                return Json(new { Error = false, Message = "Save GSTR9A API error - " + strError });
                            }
                        }
                        else
                        {
                            return Json(new { Error = false, Message = "Save GSTR9A API error - " + strError });
                        }
                    }

                }
                // Reached when no JSON was built, when the form type is neither 9 nor 10, or when
                // the save status is not P, PE or ER.
                return Json(new { Error = false, Message = sReturnsMessage, JsonStr = "" });
            }
            catch (Exception ex)
            {
                // Any exception is logged with the action name and returned as the message with
                // Error false.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : SaveGSTR9JsonDataToAPI" + ex.Message);
                return Json(new { Error = false, Message = ex.Message, JsonStr = "" });
            }
        }

        /// <summary>
        /// Resolves the GSTIN exactly as the GSTR9 action does, then checks credentials for the
        /// period in sDate and requests an access token. It builds no JSON and sends no return
        /// data, and fcboYear, gstinAPI, fp, sOutput and iFormType are not read.
        /// </summary>
        [HttpPost]
        public ActionResult SaveGSTR2APIJsonData(int CompanyId, string fcboYear, string sDate, GSTR1Filter objfilter, 
            string gstinAPI, string userid, string fp, string sOutput, int iFormType)
        {
            try
            {

                string JSONStringGSTR9 = string.Empty;
                string JSONStringGSTR9A = string.Empty;
                string JSONStringGSTR5 = string.Empty;
                string sJsonStringGSTR12 = string.Empty;
                List<GSTR1Report> lstGSTR1Report = new List<GSTR1Report>();
                string sMasterName = string.Empty;
                string sMultiEntityReportGSTIN = string.Empty;
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                // iMultiTag starts at 0 here rather than -1.
                iMultiTag = 0;

                GSTR1OfflineW gSTR1OfflineW = new GSTR1OfflineW();
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);

                List<GSTR1Filter> lstGSTR1Filter = GSTRFilterdata(CompanyId, objfilter);

                if (objPref.iTag > 0)
                {
                    // Tag resolution follows the same rules as the GSTR9 action: a null list
                    // returns strError, and a missing filter or non-positive TagVal returns an
                    // empty message.
                    List<TagDetails> lstTagName = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (lstTagName != null)
                    {
                        if (lstTagName.Count() > 0)
                        {
                            string sTagName = lstTagName[0].MasterName;
                            string sGSTIN = string.Empty;
                            string sName = string.Empty;
                            bool bIsGroup = false;
                            if (lstGSTR1Filter != null && lstGSTR1Filter.Count() > 0)
                            {
                                if (lstGSTR1Filter.Count() > 0 && lstGSTR1Filter[0].TagVal > 0)
                                {
                                    iMultiTag = lstGSTR1Filter[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { Error = false, Message = sTagName + " selection is mandatory in filter.", JsonStr = "" });
                                    }
                                    else
                                    {
                                        decimal aggregateTurnOverLFY = 0;
                                        decimal aggregateTurnOverAprJun = 0;
                                        // The tag's taxpayer type and turnover replace the
                                        // preference values, although this action goes no further
                                        // than the token request.
                                        objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGSTIN, ref strError
                                            , ref aggregateTurnOverLFY, ref aggregateTurnOverAprJun);

                                        if (string.IsNullOrWhiteSpace(sGSTIN))
                                        {
                                            return Json(new { Error = false, Message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", JsonStr = "" });

                                        }
                                        objPref.fAggregateTurnOverLFY = aggregateTurnOverLFY;
                                        objPref.fAggregateTurnOverAprJun = aggregateTurnOverAprJun;
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bIsGroup, ref strError);
                                    }
                                }
                                else
                                {
                                    return Json(new { Error = false, Message = "", JsonStr = "" });
                                }
                            }
                            else
                            {
                                return Json(new { Error = false, Message = "", JsonStr = "" });
                            }

                            sPrefGSTIN = sGSTIN;
                            sMasterName = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(sMasterName))
                            {
                                sMasterName = iMultiTag.ToString();
                            }

                            sMultiEntityReportGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(CompanyId, objPref.iTag, iMultiTag, ref strError);
                        }
                    }
                    else
                    {
                        return Json(new { Error = false, Message = strError, JsonStr = "" });
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    sMultiEntityReportGSTIN = objPref.sCompanyName;
                }

                long lFocus_CDID = 0;
                string sgstin = string.Empty;
                #region save
                string sretrunperiod = string.Empty;
                string sstatecode = string.Empty;

                // The period is taken straight from sDate with spaces removed, not derived from
                // the year as in the GSTR9 action.
                sretrunperiod = sDate.Replace(" ", "");
                int iMultientityTag = 0;
                // The tag is passed to the credential check only when preferences configure one.
                // Otherwise 0 is sent, whatever iMultiTag holds.
                if (objPref.iTag > 0)
                {
                    iMultientityTag = iMultiTag;
                }
                //3.Get GST Credentails
                ClsDradeVel objClsDradeVel = new ClsDradeVel();
                Boolean bIsValidGSTCredentails = objClsDradeVel.IsValidReturnsPayloadData(CompanyId, sretrunperiod, iMultientityTag,
                    ref sgstin, ref userid, ref sstatecode, ref strError);
                if (bIsValidGSTCredentails)
                {
                    // The CDID comes from the session when present, otherwise from the business
                    // layer, as in the GSTR9 action.
                    if (Session["CDID"] != null)
                    {
                        lFocus_CDID = Convert.ToInt64(Session["CDID"].ToString());
                    }
                    else
                    {
                        lFocus_CDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }

                    ReturnsAPIPayload objReturnsAPIPayload = new ReturnsAPIPayload();
                    objReturnsAPIPayload.iFocusCDID = lFocus_CDID;
                    objReturnsAPIPayload.userid = userid;
                    objReturnsAPIPayload.gstin = sgstin;
                    objReturnsAPIPayload.statecd = sstatecode;
                    objReturnsAPIPayload.jsondata = "";

                    objReturnsAPIPayload.otp = "";
                    objReturnsAPIPayload.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    objReturnsAPIPayload.apiaction = "OTPREQUEST";

                    string sOTP = string.Empty;
                    var bResult = objBLGen.GSTReturnsAPIAccessToken(objReturnsAPIPayload, ref sOTP, ref strError);
                    if (bResult)
                    {
                        // An empty token returns "OTP" with the credential values so the client
                        // can request again with an OTP.
                        if (string.IsNullOrWhiteSpace(sOTP))
                        {
                            return Json(new { Error = false, Message = "OTP", sgstin = sgstin, userid = userid, statecd = sstatecode });
                        }

                        // A non-empty token is returned as the message with Error true, so the
                        // client receives the token itself.
                        return Json(new { Error = true, Message = sOTP });
                    }
                    else
                    {
                        // Token and credential failures both return Error false, with strError
                        // after the GSTR2 OTP wording.
                        return Json(new { Error = false, Message = "GSTR2 OTP API error - " + strError });
                    }
                }
                else
                {
                    return Json(new { Error = false, Message = "GSTR2 OTP API error - " + strError });
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Logs under the text SaveGSTR2JsonDataToAPI, so search the log for that string
                // when tracing this action.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : SaveGSTR2JsonDataToAPI" + ex.Message);
                return Json(new { Error = false, Message = ex.Message, JsonStr = "" });
            }
        }
    }
}

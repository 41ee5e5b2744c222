/*
 * Serves three POST actions behind the GSTR-2A screen: notifying selected rows, saving a status,
 * and requesting access to the GST returns API. Each action answers with JSON carrying a Success
 * flag, and an exception in any of them becomes Success = false with the exception text. NotifyBtn
 * reads invoice lists that earlier requests left in Session and rebuilds GSTR-2 data before
 * notifying. GetAPIAccessToken first works out the GSTIN, place of supply and entity name, either
 * from company preferences or from the tag picked in the filter. It then validates the returns
 * payload and sends an OTPREQUEST. Controller fields such as objPref, sPrefGSTIN,
 * iPrefPlaceofSupply, iMultiTag and lstB2BJSON are shared with the rest of this partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Net.Mail;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using FGEN = DradeVel.BL.BL_General;
using DocumentFormat.OpenXml.Math;
using ClosedXML.Excel;
using ClosedXML.Excel.CalcEngine;
using System.Data.SqlClient;
using System.Web.UI;
using DradeVel.UI;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        [HttpPost]
        public ActionResult NotifyBtn(int iCompanyId, List<GSTRFields> lstSelected, string GridName, string sDate, string sEmail, bool rbEmail, bool rbVendor)
        {
            DradeVel.IXVEBEX.GSTR2AW objW = new DradeVel.IXVEBEX.GSTR2AW();
            string sMsg = string.Empty;
            List<DradeVel.DataStructs.B2BIMPRCMInvoices> lstJSON = lstB2BJSON;
            string sJSON = string.Empty;
            string sB2BCRHash = string.Empty;
            string sErrMsg = string.Empty;
            // Passing a fresh GSTR1Filter reads the company's stored filter rows, not a filter
            // sent by the client.
            List<GSTR1Filter> lstGSTRFilters = GSTRFilterdata(iCompanyId, new GSTR1Filter());
            try
            {
                List<DradeVel.DataStructs.GSTR2Report> lstB2B = new List<GSTR2Report>();
                // A missing Session entry leaves the list empty, so later steps get an empty list
                // rather than null.
                if (Session["lstG2B2B"] != null)
                {
                    lstB2B = (List<DradeVel.DataStructs.GSTR2Report>)Session["lstG2B2B"];
                }
                List<DradeVel.DataStructs.GSTR2Report> lstCDNR = new List<GSTR2Report>();
                if (Session["lstG2CDNR"] != null)
                {
                    lstCDNR = (List<DradeVel.DataStructs.GSTR2Report>)Session["lstG2CDNR"];
                }
                List<DradeVel.DataStructs.GSTR2Report> lstSrcGSTDetails = new List<GSTR2Report>();
                if (Session["lstDVGST"] != null)
                {
                    lstSrcGSTDetails = (List<DradeVel.DataStructs.GSTR2Report>)Session["lstDVGST"];
                }
                int iStartDay = 0;
                int iEndDay = 0;
                string sBLDateQry;
                // Spaces are stripped from sDate before the query is built, so "A B" is read as
                // "AB". The start and end day numbers come back by ref and are passed on to
                // FillGSTR2Data.
                sBLDateQry = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iStartDay, ref iEndDay);
                // lstB2BJSON and sJSON are passed by ref, so this call can replace the
                // controller's shared B2B JSON list.
                G2OnlineData objData = objW.FillGSTR2Data(iCompanyId, false, sBLDateQry, objPref, lstB2B, lstCDNR, sB2BCRHash, sDate, lstGSTRFilters, sCustFilterQry, ref lstB2BJSON, ref sJSON, iStartDay, iEndDay, null);

                // GridName is passed twice, in two separate argument positions. Problems come back
                // either as the return value or through sErrMsg.
                sMsg = objW.NotifyData(iCompanyId, lstSelected, GridName, lstSrcGSTDetails, sEmail, rbEmail, rbVendor, GridName, ref sErrMsg);
                // sErrMsg is checked before sMsg, so when both are set the client sees only
                // sErrMsg.
                if(!string.IsNullOrWhiteSpace(sErrMsg))
                {
                    return Json(new { Success = false, Message = sErrMsg, SMessage = "" });
                }
                if (!string.IsNullOrWhiteSpace(sMsg))
                {
                    return Json(new { Success = false, Message = sMsg, SMessage = "" });
                }
                // Success is reported only when both messages are null, empty or whitespace.
                return Json(new { Success = true });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Message = ex.Message });
            }
        }

        [HttpPost]
        public ActionResult Save2AStatus(List<IDNameTag> lstSelected, List<IDNameTag> lstSelectedFiledDate, string GridName)
        {
            try
            {
                // Replies with Success = true and no Message field.
                return Json(new { Success = true });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Message = ex.Message });
            }
        }

        [HttpPost]
        public ActionResult GetAPIAccessToken(int CompanyId, string fcboYear, string sDate, GSTR1Filter objfilter, string gstinAPI, string userid,string fp)
        {
            try
            {
                string sMCmpGST = string.Empty;
                string sMCmpCode = string.Empty;
                string sMCmpFName = string.Empty;
                string sSqlQry = string.Empty;
                List<GSTR1Report> lstGSTR1Report = new List<GSTR1Report>();
                string sMultiCompanyIds = string.Empty;
                string sEntName = string.Empty;
                // These shared fields are reset at the start of every call, so values from an
                // earlier request cannot leak into this one.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = 0;

                DradeVel.IXVEBEX.GSTR1OfflineW objW = new DradeVel.IXVEBEX.GSTR1OfflineW();
                // Preferences are loaded for the company and the year from GetiYearID. A positive
                // iTag switches to tag-based (multi-entity) resolution.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);
                List<GSTR1Filter> lstGSTRFilters = GSTRFilterdata(CompanyId, objfilter);
                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTagDetails = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    // A null tag list is treated as a lookup failure and strError goes back to the
                    // client. An empty list skips resolution, leaving sPrefGSTIN empty and
                    // iMultiTag at 0.
                    if (lstTagDetails != null)
                    {
                        if (lstTagDetails.Count() > 0)
                        {
                            string sTagName = lstTagDetails[0].MasterName;
                            string sGSTIN = string.Empty;
                            string sSqlQry1 = string.Empty;
                            bool IsStateGrp = false;

                            if (lstGSTRFilters != null && lstGSTRFilters.Count() > 0)
                            {
                                // The first filter row's TagVal selects the entity. If it is zero
                                // or negative, the call returns a failure with an empty message.
                                if (lstGSTRFilters.Count() > 0 && lstGSTRFilters[0].TagVal > 0)
                                {
                                    iMultiTag = lstGSTRFilters[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new { Success = false, Message = sTagName + " selection is mandatory in filter.", SMessage = "" });
                                    }

                                    decimal decLYAmt = 0;
                                    decimal decGAprToJun = 0;
                                    // The tag's GSTIN and two turnover figures come back by ref
                                    // and overwrite the matching preference values. An empty GSTIN
                                    // stops the request.
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref sGSTIN, ref strError, ref decLYAmt, ref decGAprToJun);
                                    if (string.IsNullOrWhiteSpace(sGSTIN))
                                    {
                                        return Json(new { Success = false, Message = "Selected tag(" + sTagName + ") in filter GSTIN can not be empty.", SMessage = "" });
                                    }
                                    objPref.fAggregateTurnOverLFY = decLYAmt;
                                    objPref.fAggregateTurnOverAprJun = decGAprToJun;
                                    // Place of supply for a tag entity comes from this call.
                                    // IsStateGrp is filled here but not read afterwards.
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref IsStateGrp, ref strError);

                                }
                                else
                                {
                                    return Json(new { Success = false, Message = "", SMessage = "" });
                                }

                            }
                            else
                            {
                                return Json(new { Success = false, Message = "", SMessage = "" });
                            }
                            sPrefGSTIN = sGSTIN;
                            sMultiCompanyIds = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            // When the tag has no grouped company IDs, the tag ID itself is used
                            // as the single ID. For example, tag 12 gives "12".
                            if (string.IsNullOrWhiteSpace(sMultiCompanyIds))
                            {
                                sMultiCompanyIds = iMultiTag.ToString();
                            }
                            sEntName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(CompanyId, objPref.iTag, iMultiTag, ref strError);
                        }
                    }
                    else
                    {
                        return Json(new { Success = false, Message = strError, SMessage = "" });
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    // A state code such as "27" becomes 27 and a blank one becomes 0. A
                    // non-numeric code makes Convert throw, which the catch block turns into a
                    // failure reply.
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    sEntName = objPref.sCompanyName;

                }
                long lngAPIFocusCDID = 0;
                string sLastBlockGSTR1Date = string.Empty;
                string gstin = string.Empty;
                string state_cd = string.Empty;
                sLastBlockGSTR1Date = sDate.Replace(" ", "");
                int iAPITag = 0;
                // In tag mode the API payload is scoped to the selected tag entity. Otherwise
                // iAPITag stays 0.
                if (objPref.iTag > 0)
                {
                    iAPITag = iMultiTag;
                }
                // Validation fills gstin, userid and state_cd by ref, so the userid sent by the
                // client can be replaced before it is placed in the payload.
                bool isValid = new ClsDradeVel().IsValidReturnsPayloadData(CompanyId, sLastBlockGSTR1Date, iAPITag, ref gstin, ref userid, ref state_cd, ref strError); 
                if (isValid)
                {
                    DradeVel.DataStructs.ReturnsAPIPayload objPayload = new ReturnsAPIPayload();
                    // The CDID held in Session is reused when present. Otherwise one is fetched
                    // from the business layer without being stored back into Session.
                    if (Session["CDID"] != null) { lngAPIFocusCDID = Convert.ToInt64(Session["CDID"].ToString()); }
                    else
                    {
                        lngAPIFocusCDID = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                    }
                    objPayload.iFocusCDID = lngAPIFocusCDID;
                    objPayload.userid = userid;
                    objPayload.gstin = gstin;
                    objPayload.statecd = state_cd;
                    // An OTP request carries no JSON body and no OTP. The OTP is supplied in a
                    // later exchange.
                    objPayload.jsondata = "";
                    objPayload.otp = "";
                    objPayload.sCompanyCode = FConvert.CompanyCodeFromId(CompanyId);
                    objPayload.apiaction = "OTPREQUEST";
                    string sResponseData = string.Empty;
                    bool isSaved = objBLGen.GSTReturnsAPIAccessToken(objPayload, ref sResponseData, ref strError);
                    if (isSaved)
                    {
                        // A successful call with an empty response returns Success = false with
                        // RetMessage "OTP" and the identity fields. This lets the client ask the
                        // user for the OTP and resubmit.
                        if (string.IsNullOrWhiteSpace(sResponseData))
                        {
                            return Json(new { Success = false, RetMessage = "OTP", gstin, fullName = userid, state_cd });
                        }
                        else
                        {
                            // A non-empty response is passed back to the client unchanged as
                            // Message.
                            return Json(new { Success = true, Message = sResponseData });
                        }
                    }
                    else
                    {
                        return Json(new { Success = false, Message = "GSTR2 OTP API error - " + strError });
                    }


                }
                else
                {
                    // Validation failures and API failures share the same message prefix, so only
                    // strError tells them apart.
                    return Json(new { Success = false, Message = "GSTR2 OTP API error - " + strError });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with a timestamp to Focus8GSTWUI.log before the JSON
                // failure is returned.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : SaveGSTR2JsonDataToAPI" + ex.Message);
                return Json(new { Success = false, Message = ex.Message, SMessage = "" });
            }



        }

    }
}

/*
 * Looks up the registration details of a GSTIN through a remote GST gateway and renders them in
 * the _GSTINValidationPopup partial view. Two dropdown actions return account or product lists as
 * JSON. The lookup reads CompanyId and CDID from the session and stores the company preferences in
 * the controller field objPref. It tries the e-invoice credentials first and then the e-way bill
 * credentials. Each route runs in a fixed order: Check_Taxpayer, then a request for an access
 * token, then the GSTIN details request with that token. A route moves on only when the step
 * before it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

using System.Web.UI.WebControls;

using System.Web.UI;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using Focus.GSTN.API;
using DradeVel.Help;
using BarcodeLib;
using Focus.GSTN.API.Models.EWayBill;
using System.Drawing.Imaging;
using SetLog = TelsaRix.Schema.SetLog;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
       /// <summary>
       /// Every reply other than the popup is a JSON object with ivalid set to 0, so a caller can
       /// tell success only by receiving the partial view. Most failures on the e-invoice route are
       /// only logged, and control drops to the e-way bill route. The exception is a status other
       /// than 1 from the details call, which returns at once. Json is called without
       /// JsonRequestBehavior.AllowGet, so MVC will not send these replies to a GET request.
       /// </summary>
       public  ActionResult GSTINValidation(string GSTIN)
        {
            try
            {
                // The three remote calls in both routes share this client instance: the taxpayer
                // check, the token request and the GSTIN details request.
                Focus.GSTN.API.Clients.EWayBill objEWayBill = new Focus.GSTN.API.Clients.EWayBill();
                string sCheck_TaxpayerURL = Focus.GSTN.API.GSTNConstants.Check_TaxpayerURL;
                // The company id stays 0 when the session has none, and that 0 is then passed to
                // the year, preference and credential lookups.
                int iCompanyId = 0;
                if (Session["CompanyId"] != null)
                {
                    iCompanyId = Convert.ToInt32(Session["CompanyId"]);
                }
                string sErrorMsg = string.Empty;
                // objPref is a controller field, not a local. It is replaced here, overwritten by
                // GetPreferencesDetails below, and its sGSTIN may be replaced again in the tag
                // branch of the e-way bill route.
                objPref = new GSTPreferences();
                GSTEWayBill objBLEwayBill = new GSTEWayBill();
                DradeVel.BL.BussinessEntities GetbussinessEntities = new DradeVel.BL.BussinessEntities();

                int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                // sErrorMsg is passed by ref to each business call, but this method never reads it
                // afterwards.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sErrorMsg);
                // Convert.ToBoolean returns false when the session value is missing, so the
                // version lookup below then runs with false.
                bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]); ;

                // Current Version
                string sCurrentVersion = string.Empty;
                // The CDID from the session takes precedence. The business layer is asked only
                // when the session lacks it.
                if (Session["CDID"] != null)
                {
                    sCurrentVersion = Session["CDID"].ToString();
                }
                else
                {
                    sCurrentVersion = objBLGen.GETFocus_CDID(bValreNix_Version);
                }

                // Blank version text becomes 0. Text that is not numeric makes Convert.ToInt64
                // throw, and the catch answers with the empty-message reply.
                long iCDID = string.IsNullOrWhiteSpace(sCurrentVersion) ? 0 : Convert.ToInt64(sCurrentVersion);
                // A CDID of 0 stops the request before any remote call is made.
                if (iCDID == 0)
                {
                    var Data = new { ivalid = 0, sInvalidMessage = "Error in GSTINValidation", sGSTINFilingStatus = "" };
                    return Json(Data);
                }

                // CheckTaxpayer model
                Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objcheckTaxpayer = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                // The model starts out with the company GSTIN from preferences. Each route then
                // sets iCheckEnable and sGSTINNo itself before calling Check_Taxpayer.
                objcheckTaxpayer.iCDIDNo = iCDID;
                objcheckTaxpayer.sGSTINNo = objPref.sGSTIN;

                    // The whole e-invoice route runs only when the returned iEInvoiceId is above
                    // 0. Otherwise control goes straight to the e-way bill lookup.
                    DradeVel.DataStructs.GSTEInvoice objBLEInvoice = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref sErrorMsg);

                    if (objBLEInvoice.iEInvoiceId > 0)
                    {
                    // When preferences carry a tag, the user name, password and GSTIN come from
                    // the tag credentials. Without a tag, only the GSTIN is taken from
                    // preferences, and the user name and password stay as GetEInvoiceDetails
                    // returned them.
                    if (objPref.iTag > 0)
                        {
                            DradeVel.DataStructs.GSTEInvoice objTagEInvoiceCred = objBLGen.GetEInvoiceTagCredentialsGSTINValidation(ref sErrorMsg);
                            if (objTagEInvoiceCred.iTagMasterId > 0)
                            {
                                objBLEInvoice.sUserName = objTagEInvoiceCred.sUserName;
                                objBLEInvoice.sPassword = objTagEInvoiceCred.sPassword;
                                // A blank tag GSTIN is stored as "", and the taxpayer check and
                                // token request then receive that value.
                                objBLEInvoice.sGSTIN = string.IsNullOrWhiteSpace(objTagEInvoiceCred.sGSTIN) ? "" : objTagEInvoiceCred.sGSTIN; 
                            }
                            else
                            {
                            // When no tag credentials are found, the company e-invoice details
                            // loaded above are kept unchanged, including their own GSTIN.
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " [GSTController] GSTINValidation : e-Invoice Multi Entity Credentials data not exists.");
                        }
                        }
                        else
                        {
                            objBLEInvoice.sGSTIN = objPref.sGSTIN;
                        }


                        // A blank user name or password skips the e-invoice route without logging
                        // and falls through to the e-way bill lookup.
                        if (!string.IsNullOrWhiteSpace(objBLEInvoice.sUserName) && !string.IsNullOrWhiteSpace(objBLEInvoice.sPassword))
                        {

                            objcheckTaxpayer.iCheckEnable = (int)DradeVel.DataStructs.FEnums.EWayCheckTaxpayer.EInvoiceGSTIN;
                            objcheckTaxpayer.sGSTINNo = objBLEInvoice.sGSTIN; //original GSTIN object setup to invoice entity after check taxpayer changed GSTIN to customer GSTIN 
                            //Check Taxpayer
                            Focus.GSTN.API.Models.EWayBill.FResult eResult = objEWayBill.Check_Taxpayer(sCheck_TaxpayerURL, objcheckTaxpayer);

                            // A status of -1 or 0 counts as a failed check. It is only logged, and
                            // control continues to the e-way bill route instead of returning.
                            if (eResult.iStatus == -1 || eResult.iStatus == 0)
                            {
                                SetLog.Log("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + "  GSTINValidation : " + eResult.sMessage ?? "");
                            }
                            else
                            {
                                Focus.GSTN.API.Models.EWayBill.FASPAccessToken eInvResp = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();
                                // This token request uses the e-invoice client id and secret. The
                                // e-way bill route uses Focusclient_id and Focusclient_secret
                                // instead.
                                eInvResp.clientid = GSTNConstants.Focus_eINV_client_id;
                                eInvResp.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                                eInvResp.username = objBLEInvoice.sUserName;
                                eInvResp.password = objBLEInvoice.sPassword;
                                eInvResp.gstin = objBLEInvoice.sGSTIN;
                                eInvResp.focuscompanycode = objPref.sCompanyCode;
                                eInvResp.iCDID = iCDID;
                                eInvResp.taxpayerip = DradeVel.BL.BL_General.GetPublicIP();
                                string sAspEwaybillAccessToken = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_Accesstokenurl;
                                Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse eInvToken = objEWayBill.FocusASP_AccessToken(sAspEwaybillAccessToken, eInvResp);
                                // A null token response, a status other than 1, or a blank token
                                // is each logged and falls through to the e-way bill route.
                                if (eInvToken != null)
                                {
                                    if (eInvToken.status == 1)
                                    {
                                        string sAspAccesstoken = eInvToken.sAccessToken;
                                        if (!string.IsNullOrWhiteSpace(sAspAccesstoken))
                                        {
                                            Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST eGSTINRequest = new Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST();
                                            eGSTINRequest.accesstoken = sAspAccesstoken;
                                            // custgstin carries the GSTIN passed into this action.
                                            // gstin and username identify the company entity whose
                                            // credentials obtained the token.
                                            eGSTINRequest.custgstin = GSTIN;
                                            eGSTINRequest.gstin = objBLEInvoice.sGSTIN;
                                            eGSTINRequest.username = objBLEInvoice.sUserName;
                                            eGSTINRequest.taxpayerip = DradeVel.BL.BL_General.GetPublicIP();
                                            // The variable that held the token URL is reused for
                                            // the details URL. This is not a second token call.
                                            sAspEwaybillAccessToken = Focus.GSTN.API.GSTNConstants.Focus_eINV_GSTINDetailsurl;
                                            Focus.GSTN.API.Models.EWayBill.APIResponse faspResponse = objEWayBill.FocusEINVGSTIN_Response(sAspEwaybillAccessToken, eGSTINRequest);
                                            // Status 1 with data and no error shows the popup.
                                            // Status 1 with an error list logs the errors and
                                            // falls through to the e-way bill route. Any other
                                            // status returns the not-available reply at once.
                                            if (faspResponse.status == 1)
                                            {
                                                if (faspResponse.data != null && faspResponse.error == null)
                                                {
                                                    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                                                    // The data is turned into text with Convert.ToString
                                                    // here. The e-way bill route instead serializes it
                                                    // with JsonConvert before the same
                                                    // JavaScriptSerializer step.
                                                    Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails eInvGetGSTINDetails = serializer.Deserialize<Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails>(Convert.ToString(faspResponse.data));
                                                    // An empty deserialization result still shows the
                                                    // popup, with an empty details object.
                                                    if (eInvGetGSTINDetails == null)
                                                    {
                                                        eInvGetGSTINDetails = new Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails();
                                                    }
                                                    ViewBag.GSTINdetails = eInvGetGSTINDetails;
                                                    // The same partial view receives both model types,
                                                    // eInvGetGSTINDetails here and GetGSTINDetails in
                                                    // the e-way bill route. ViewBag.type is 1 here and 0
                                                    // there.
                                                    ViewBag.type = 1;
                                                    return PartialView("_GSTINValidationPopup");
                                                }
                                                if (faspResponse.error != null)
                                                {
                                                    List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> GSTINResult = faspResponse.error;
                                                    foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo resultObj in GSTINResult)
                                                    {
                                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " Error Code: " + resultObj.code + " and Message: " + resultObj.desc);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (faspResponse.error != null)
                                                {
                                                    List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> GSTINResult = faspResponse.error;
                                                    foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo resultObj in GSTINResult)
                                                    {
                                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " Error Code: " + resultObj.code + " and Message: " + resultObj.desc);
                                                    }
                                                }

                                                // The raw response data, which may be null, is
                                                // returned in sGSTINFilingStatus next to the fixed
                                                // message.
                                                var Data = new { ivalid = 0, sInvalidMessage = "GSTIN provided is not available on the GST portal.", sGSTINFilingStatus = faspResponse.data };
                                                return Json(Data);
                                            }
                                        }
                                        else
                                        {
                                            SetLog.Log("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " FocusASP_EWaybillAccessToken : AccessToken is empty");
                                        }
                                    }
                                    else
                                    {
                                        SetLog.Log("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " FocusASP_EWaybillAccessToken : AccessToken generation failed");
                                    }
                                }
                            }
                        }
                        
                    }

                // Get EWaybill Credentials 
                if (objPref.iTag > 0)
                {
                    // With a tag, the e-way bill credentials come from the tag master and their
                    // GSTIN replaces objPref.sGSTIN. The taxpayer check and token request below
                    // then use that entity's GSTIN.
                    objBLEwayBill = objBLGen.GetEWayBillTagCredentials(iCompanyId, objPref.iTag, 0, ref sErrorMsg); //EWB Master

                    objPref.sGSTIN = objBLEwayBill.sGSTIN;

                }
                else
                {
                    objBLEwayBill = objBLPreferences.GetEWayBill(iCompanyId, ref sErrorMsg); //EWB Company
                }

                // Null credentials return the empty-message reply. Credentials that are empty or
                // whitespace but not null pass this test, skip the block below and end at the
                // final reply, which has the same content.
                if (objBLEwayBill.UserName == null || objBLEwayBill.Password == null)
                {
                    var error = new { ivalid = 0, sInvalidMessage = "", sGSTINFilingStatus = "" };
                    return Json(error);
                }

                if (!string.IsNullOrWhiteSpace(objBLEwayBill.UserName) && !string.IsNullOrWhiteSpace(objBLEwayBill.Password))  // Before passing user name and password need to check null and empty.
                {
                    
                    // Both fields are set again because the e-invoice route may already have
                    // changed them on the same model object.
                    objcheckTaxpayer.iCheckEnable = (int)DradeVel.DataStructs.FEnums.EWayCheckTaxpayer.GSTIN;
                    objcheckTaxpayer.sGSTINNo = objPref.sGSTIN;
                    //Check Taxpayer
                    Focus.GSTN.API.Models.EWayBill.FResult eResult = objEWayBill.Check_Taxpayer(sCheck_TaxpayerURL, objcheckTaxpayer);

                    // Unlike the e-invoice route, a failed check here ends the request and returns
                    // the service's own message.
                    if (eResult.iStatus == -1 || eResult.iStatus == 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " GSTINValidation : " + eResult.sMessage ?? "");
                        var Err = new { ivalid = 0, sInvalidMessage = eResult.sMessage, sGSTINFilingStatus = "" };
                        return Json(Err);
                    }
                    else
                    {
                        // Call ASP token service
                        Focus.GSTN.API.Models.EWayBill.FASPAccessToken objEWayBillWRP = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();

                        objEWayBillWRP.clientid = Focus.GSTN.API.GSTNConstants.Focusclient_id; ;
                        objEWayBillWRP.clientsecret = Focus.GSTN.API.GSTNConstants.Focusclient_secret;
                        objEWayBillWRP.username = objBLEwayBill.UserName;
                        objEWayBillWRP.password = objBLEwayBill.Password;
                        // objPref.sGSTIN is either the preferences GSTIN or the tag GSTIN assigned
                        // in the tag branch above.
                        objEWayBillWRP.gstin = objPref.sGSTIN;
                        objEWayBillWRP.focuscompanycode = objPref.sCompanyCode;
                        objEWayBillWRP.iCDID = iCDID;
                        objEWayBillWRP.taxpayerip = DradeVel.BL.BLEWaybill.Getpublicip();
                        string sAspEwaybillAccessToken = Focus.GSTN.API.GSTNConstants.Focusclient_Accesstokenurl;
                        Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse eWayBillAccessToken = objEWayBill.FocusASP_AccessToken(sAspEwaybillAccessToken, objEWayBillWRP);
                        if (eWayBillAccessToken != null)
                        {
                            if (eWayBillAccessToken.status == 1)
                            {
                                string sAspAccesstoken = eWayBillAccessToken.sAccessToken;
                                if (!string.IsNullOrWhiteSpace(sAspAccesstoken))
                                {
                                    Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST eGSTINRequest = new Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST();

                                    eGSTINRequest.accesstoken = sAspAccesstoken;
                                    eGSTINRequest.custgstin = GSTIN;
                                    // This request carries only the token, the customer GSTIN and
                                    // the IP. It omits the gstin and username fields that the
                                    // e-invoice request sets.
                                    eGSTINRequest.taxpayerip = Focus.GSTN.API.GSTNConstants.Getpublicip();
                                    sAspEwaybillAccessToken = Focus.GSTN.API.GSTNConstants.Focus_EWB_GSTINDetailsurl;

                                    Focus.GSTN.API.Models.EWayBill.APIResponse faspResponse = objEWayBill.DradeVelIN_Response(sAspEwaybillAccessToken, eGSTINRequest);

                                    if (faspResponse.status == 1)
                                    {
                                        if (faspResponse.data != null && faspResponse.error == null)
                                        {
                                            System.Web.Script.Serialization.JavaScriptSerializer objJavaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                                            // The data is written back to JSON text so that
                                            // JavaScriptSerializer can map it onto
                                            // GetGSTINDetails.
                                            String DataWithData = JsonConvert.SerializeObject(faspResponse.data);
                                            Focus.GSTN.API.Models.EWayBill.GetGSTINDetails objGetGSTINDetails = objJavaScriptSerializer.Deserialize<Focus.GSTN.API.Models.EWayBill.GetGSTINDetails>(DataWithData);
                                            if (objGetGSTINDetails == null)
                                            {
                                                objGetGSTINDetails = new Focus.GSTN.API.Models.EWayBill.GetGSTINDetails();
                                            }
                                            ViewBag.GSTINdetails = objGetGSTINDetails;
                                            ViewBag.type = 0;
                                            return PartialView("_GSTINValidationPopup");
                                        }

                                        // Status 1 with an error list only logs the errors.
                                        // Control then reaches the final reply with an empty
                                        // message, as it also does when both data and error are
                                        // null.
                                        if (faspResponse.error != null)
                                        {
                                            List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> GSTINResult = faspResponse.error;
                                            foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo resultObj in GSTINResult)
                                            {
                                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " Error Code: " + resultObj.code + " and Message: " + resultObj.desc);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (faspResponse.error != null)
                                        {
                                            List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> GSTINResult = faspResponse.error;
                                            foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo resultObj in GSTINResult)
                                            {
                                               Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " Error Code: " + resultObj.code + " and Message: " + resultObj.desc);

                                            }
                                        }
                                        // The raw response data goes back in sGSTINFilingStatus,
                                        // just as in the matching e-invoice reply.
                                        var Data = new { ivalid = 0, sInvalidMessage = "GSTIN provided is not available on the GST portal.", sGSTINFilingStatus = faspResponse.data };
                                        return Json(Data);

                                    }

                                }
                                else
                                {
                                    // In this route each token failure is logged and ends the
                                    // request with its own message. In the e-invoice route the
                                    // same failures fall through.
                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " FocusASP_EWaybillAccessToken : AccessToken is empty");
                                    var Data = new { ivalid = 0, sInvalidMessage = "Invalid AccessToken", sGSTINFilingStatus = "" };
                                    return Json(Data);  
                                }



                            }
                            else
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " FocusASP_EWaybillAccessToken : AccessToken generation failed");
                                var Data = new { ivalid = 0, sInvalidMessage = "AccessToken generation failed", sGSTINFilingStatus = "" };
                                return Json(Data);
                            }
                        }
                        else
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " FocusASP_EWaybillAccessToken : AccessToken is null");
                            var Data = new { ivalid = 0, sInvalidMessage = "AccessToken is null", sGSTINFilingStatus = "" };
                            return Json(Data);
                        }
                    }
                }

                // Reached when the e-way bill credentials are blank but not null, or when the
                // details call returned status 1 without usable data.
                var success = new { ivalid = 0, sInvalidMessage = "", sGSTINFilingStatus = "" };
                return Json(success);

            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and answered with the empty-message
                // reply. This includes a failed session conversion or a null details response
                // being dereferenced.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", (System.DateTime.Now).ToString() + " [Controller] GSTINValidation : " + ex.Message.ToString());
                var Error = new { ivalid = 0, sInvalidMessage = "", sGSTINFilingStatus = "" }; //Error
                return Json(Error);
            }
        }

        /// <summary>
        /// Only "Account" and "Product", compared case-sensitively, load data. Any other value,
        /// including "" or null, returns JSON with a null list. iSubLedger equal to 1 shows
        /// sub-ledgers and any other number hides them. Errors are written into the strError field
        /// and not returned to the caller.
        /// </summary>
        [HttpGet]
        public JsonResult GetGroupdropdown(string rbvalue, int iSubLedger)
        {
            List<IDName> lstDisplaydata=null; 
            if (rbvalue != "")
            {
                if (rbvalue=="Account")
                {
                    bool bShowSubLedger = false; 
                    if (iSubLedger == 1)
                    {
                        bShowSubLedger = true;
                    }
                    lstDisplaydata = objBLGen.GetAccountsGrp(ref strError, bShowSubLedger);  
                }
                else if (rbvalue=="Product")
                {
                    lstDisplaydata = objBLGen.GetProductsGrp(ref strError);
                }

            }
            return Json(lstDisplaydata, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Uses the same selection rules as GetGroupdropdown but loads customer and product lists
        /// through objBlWGen. The action has no HttpGet attribute, so it answers any verb, and
        /// AllowGet lets GET requests receive the JSON.
        /// </summary>
        public JsonResult GetCustomerAndProductsLst(string rbvalue, int iSubLedger)
        {
            List<IDName> lstDisplaydata = null;
            if (rbvalue != "")
            {
                if (rbvalue == "Account")
                {
                    bool bShowSubLedger = false;
                    if (iSubLedger == 1)
                    {
                        bShowSubLedger = true;
                    }
                    lstDisplaydata = objBlWGen.GetCustomerData(bShowSubLedger);
                }
                else if (rbvalue == "Product")
                {
                    lstDisplaydata = objBlWGen.GetProductsList();
                }

            }
            return Json(lstDisplaydata, JsonRequestBehavior.AllowGet);

        }
    }
}

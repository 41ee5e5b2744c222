/*
 * Looks up a customer, vendor or transporter GSTIN on the GST portal and returns its registered
 * details as JSON, plus a partial view that shows those details. Get_GSTINDetails first decides
 * whether the master needs checking, then checks the GSTIN's format and gets the CDID number. It
 * tries an e-invoice lookup first and falls back to an e-way bill lookup when the e-invoice path
 * is not configured or does not finish. Each lookup runs the same steps in order: a taxpayer
 * check, an access-token request, then the GSTIN details call. _GSTINPopup takes the returned
 * details back as a JSON string and picks the model to read them into.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Newtonsoft.Json;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.GSTN.API.Models.EWayBill;
using SetLog = TelsaRix.Schema.SetLog;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region Public Action Result
        /// <summary>
        /// Returns JSON with status, msg and data, and with gettype on success. Status -1 means the
        /// input was rejected before any portal call. Status 0 means the portal reported the GSTIN
        /// as not available. Status 1 with empty data is returned when no check was required, or
        /// when credentials or the taxpayer check stop the lookup. It also reads and writes the
        /// shared objPref field of this partial controller, and writes CompanyId into the session.
        /// </summary>
        public ActionResult Get_GSTINDetails(int MasterTypeId, int iMasteridG, string SName, int ICompId, string sCDID,string GSTIN,string sCode)
        {
            Focus.GSTN.API.Clients.EWayBill objEWayBill = new Focus.GSTN.API.Clients.EWayBill();

            string sError = string.Empty;
            // The company id goes into the session before any lookup, so later requests in the
            // same session can read it.
            Session["CompanyId"] = ICompId;
            objPref = new GSTPreferences();
            GSTEWayBill objEwayDetails = new GSTEWayBill();
            BussinessEntities objEntity = new BussinessEntities();

            int iyear = Focus.Common.DataStructs.FConvert.GetYearId(ICompId);
            bool bvalidate = false;
            // Replaces objPref with the company's preferences for the current year. Later steps
            // read its GSTIN, company code, tag and ship-master flag.
            objPref = objBLPreferences.GetPreferencesDetails(ICompId, iyear, ref sError);
            // Master type 1 is checked only when IsCustomerVendor returns 1. Any other type is
            // checked only when the bShipMasterValidateGSTIN preference is set.
            if (MasterTypeId == 1)
            {
                int IGSTVal = objBLGen.IsCustomerVendor(iMasteridG);
                if (IGSTVal == 1)
                {
                    bvalidate = true;
                }
            }
            else
            {
                if (!MasterTypeId.Equals(1) && objPref.bShipMasterValidateGSTIN)
                {
                    bvalidate = true;  //validate Transpoter
                }
            }

            // An empty GSTIN, or a master that needs no check, skips all portal calls and ends at
            // the final status 1 return.
            if (!string.IsNullOrWhiteSpace(GSTIN) && bvalidate)
            {
                // Both the format check and the exact length of 15 must pass. A 14-character value
                // is rejected even if IsValidGSTIN accepts it.
                if (!objEntity.IsValidGSTIN(GSTIN) || GSTIN.Length != 15)
                {
                    return Json(new { status = -1, msg = "Invalid GSTIN", data = "" });
                }

                string stateCode = GSTIN.Substring(0, 2);

                // The first two characters are the state code. For example, a GSTIN starting "25"
                // gives stateCode "25" and is rejected with the message below.
                if (stateCode == "25")
                {
                    return Json(new { status = -1, msg = "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA and NAGAR HAVELI and DAMAN and DIU) from 1st August 2020 , select proper GSTIN", data = "" });
                }

                bool bSaaS_Check = Convert.ToBoolean(Session["bValreNix_Version"]);
                string CDIDValueCusVend = string.Empty;
                // A non-empty sCDID must be JSON carrying a CDIDValue property. When sCDID is
                // blank, the CDID comes from GETFocus_CDID, using the session flag read above.
                if (!string.IsNullOrWhiteSpace(sCDID))
                {
                    ClsCDID objCusVend = JsonConvert.DeserializeObject<ClsCDID>(sCDID);
                    if (objCusVend != null)
                    {
                        CDIDValueCusVend = objCusVend.CDIDValue;
                    }
                }
                else
                {
                    CDIDValueCusVend = objBLGen.GETFocus_CDID(bSaaS_Check);
                }

                // For example, {"CDIDValue":"1042"} gives 1042, while an empty or missing value
                // gives 0 and ends the request with status -1. A value that is not numeric makes
                // Convert.ToInt64 throw a FormatException.
                long lCDIdCusVend = string.IsNullOrEmpty(CDIDValueCusVend) ? 0 : Convert.ToInt64(CDIDValueCusVend);
                if (lCDIdCusVend == 0)
                    return Json(new { status = -1, msg = "Error  in Get GSTIN Details", data = "" });

                // This one taxpayer-check object is reused by both lookup paths. Each path sets
                // its own GSTIN and iCheckEnable on it before the check is sent.
                var objCheck = new CheckTaxpayer();
                objCheck.iCDIDNo = lCDIdCusVend;
                objCheck.sGSTINNo = objPref.sGSTIN;

                string sUrl = GSTNConstants.Check_TaxpayerURL;

                GSTEInvoice objEInvoice = new GSTEInvoice();
                objEInvoice = objBLPreferences.GetEInvoiceDetails(ICompId, ref sError);

                // The e-invoice path runs only when e-invoice settings exist for the company.
                // Otherwise control goes straight to the e-way bill path.
                if (objEInvoice.iEInvoiceId > 0)
                {
                    bool bEInvoiceCredentials = true;
                    // With a tag set, the user name, password and GSTIN come from the multi-entity
                    // tag credentials. Without a tag, only the GSTIN is taken from preferences,
                    // and the user name and password stay as GetEInvoiceDetails loaded them.
                    if (objPref.iTag > 0)
                    {
                        GSTEInvoice objEInvoiceTagMulti = objBLGen.GetEInvoiceTagCredentialsGSTINValidation(ref sError);

                        // Missing tag credentials skip the e-invoice lookup entirely but still
                        // allow the e-way bill fallback below.
                        if (objEInvoiceTagMulti == null || objEInvoiceTagMulti.iTagMasterId <= 0 || objEInvoiceTagMulti.sGSTIN == null)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] Get_GSTINDetails : e-Invoice Multi Entity Credentials data not exists.");
                            bEInvoiceCredentials = false;
                        }
                        else
                        {
                            objEInvoice.sUserName = objEInvoiceTagMulti.sUserName;
                            objEInvoice.sPassword = objEInvoiceTagMulti.sPassword;
                            objEInvoice.sGSTIN = objEInvoiceTagMulti.sGSTIN;
                        }
                    }
                    else
                    {
                        objEInvoice.sGSTIN = objPref.sGSTIN;
                    }

                    // Blank e-invoice credentials also fall through to the e-way bill path rather
                    // than returning.
                    if (bEInvoiceCredentials && !string.IsNullOrWhiteSpace(objEInvoice.sUserName) && !string.IsNullOrWhiteSpace(objEInvoice.sPassword))
                    {
                        objCheck.sGSTINNo = objEInvoice.sGSTIN; 
                        objCheck.iCheckEnable = 3;
                        FResult objResult = objEWayBill.Check_Taxpayer(sUrl, objCheck);
                        // A taxpayer-check status of -1 or 0 is only logged. Control then falls
                        // through to the e-way bill path.
                        if (objResult.iStatus == -1 || objResult.iStatus == 0)
                        {
                            SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + "  GSTINValidation : " + objResult.sMessage ?? "" );
                        }
                        else
                        {
                            // The access-token request uses the e-invoice client id and secret,
                            // together with the company's e-invoice user, GSTIN, company code and
                            // CDID.
                            var objAPICreds = new FASPAccessToken();
                            objAPICreds.clientid = GSTNConstants.Focus_eINV_client_id;
                            objAPICreds.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                            objAPICreds.username = objEInvoice.sUserName;
                            objAPICreds.password = objEInvoice.sPassword;
                            objAPICreds.gstin = objEInvoice.sGSTIN;
                            objAPICreds.focuscompanycode = objPref.sCompanyCode;
                            objAPICreds.iCDID = lCDIdCusVend;
                            objAPICreds.taxpayerip = BL_General.GetPublicIP();
                            string sApiUrl = GSTNConstants.Focus_eINV_client_Accesstokenurl;
                            FASPAccessTokenResponse objOutput = objEWayBill.FocusASP_AccessToken(sApiUrl, objAPICreds);
                            if (objOutput != null)
                            {
                                if (objOutput.status == 1)
                                {
                                    string sAuthtoken = objOutput.sAccessToken;
                                    if (!string.IsNullOrEmpty(sAuthtoken))
                                    {
                                        // custgstin is the GSTIN being looked up. gstin and
                                        // username identify the company making the request.
                                        var objGSTNReq = new FGSTINREQUEST();
                                        objGSTNReq.accesstoken = sAuthtoken;
                                        objGSTNReq.custgstin = GSTIN;
                                        objGSTNReq.gstin = objEInvoice.sGSTIN;
                                        objGSTNReq.username = objEInvoice.sUserName;
                                        objGSTNReq.taxpayerip = BL_General.GetPublicIP();

                                        sApiUrl = GSTNConstants.Focus_eINV_GSTINDetailsurl;

                                        APIResponse objGSTINResponse = objEWayBill.FocusEINVGSTIN_Response(sApiUrl, objGSTNReq);
                                        // When status is 1 but data is null or errors are present,
                                        // the errors are logged and control falls through to the
                                        // e-way bill lookup.
                                        if (objGSTINResponse.status == 1)
                                        {
                                            if (objGSTINResponse.data != null && objGSTINResponse.error == null)
                                            {
                                                // gettype 1 marks e-invoice data, which is returned
                                                // as an object. The e-way bill path returns a
                                                // serialized string instead.
                                                return Json(new { status = objGSTINResponse.status, msg = "", gettype = 1, data = objGSTINResponse.data });
                                            }
                                            else if (objGSTINResponse.error != null)
                                            {
                                                foreach (EWBErrorInfo objError in objGSTINResponse.error)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (objGSTINResponse.error != null)
                                            {
                                                foreach (EWBErrorInfo objError in objGSTINResponse.error)
                                                {
                                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                }
                                            }
                                            // A status other than 1 ends the request here with
                                            // status 0. The e-way bill path is not tried.
                                            return Json(new { status = 0, msg = "GSTIN provided is not available on the GST portal.", data = objGSTINResponse.data });
                                            
                                        }
                                    }
                                    else
                                    {
                                        // An empty token, or a token status other than 1, is only
                                        // logged. Control then continues to the e-way bill path.
                                        SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken is empty");

                                    }
                                }
                                else
                                {
                                    SetLog.Log("Focus8GSTWUI.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken generation failed");
                                }
                            }
                        }
                    }

                }
                // With a tag set, the e-way bill credentials come from the tag, and objPref.sGSTIN
                // is overwritten with the tag's GSTIN. The taxpayer check and token request below
                // then use that GSTIN.
                if (objPref.iTag > 0)
                {
                    objEwayDetails = objBLGen.GetEWayBillTagCredentials(ICompId, objPref.iTag, 0, ref sError);
                    objPref.sGSTIN = objEwayDetails.sGSTIN;
                }
                else
                {
                    objEwayDetails = objBLPreferences.GetEWayBill(ICompId, ref sError);
                }

                // A null user name or password returns status 1 with empty data, the same result
                // as a lookup that was never needed.
                if (objEwayDetails.UserName == null || objEwayDetails.Password == null)
                {
                    return Json(new { status = 1, msg = "", data = "" });
                }
                // Credentials that are non-null but blank skip this block and reach the final
                // return.
                if (!string.IsNullOrWhiteSpace(objEwayDetails.UserName) && !string.IsNullOrWhiteSpace(objEwayDetails.Password))
                {
                    // Unlike the e-invoice path, a failed taxpayer check here returns at once with
                    // status 1 and empty data.
                    objCheck.iCheckEnable = 2;
                    objCheck.sGSTINNo = objPref.sGSTIN;
                    FResult objResult = objEWayBill.Check_Taxpayer(sUrl, objCheck);
                    if (objResult.iStatus == -1 || objResult.iStatus == 0)
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " Get_GSTINDetails : " + objResult.sMessage ?? "");
                        return Json(new { status = 1, msg = "", data = "" });
                    }

                    // The e-way bill token uses a different client id, secret and token URL from
                    // the e-invoice token. The IP address comes from BLEWaybill instead of
                    // BL_General.
                    var objAPiCreds = new FASPAccessToken();
                    objAPiCreds.clientid = GSTNConstants.Focusclient_id;
                    objAPiCreds.clientsecret = GSTNConstants.Focusclient_secret;
                    objAPiCreds.username = objEwayDetails.UserName;
                    objAPiCreds.password = objEwayDetails.Password;
                    objAPiCreds.gstin = objPref.sGSTIN;
                    objAPiCreds.focuscompanycode = objPref.sCompanyCode;
                    objAPiCreds.iCDID = lCDIdCusVend;
                    objAPiCreds.taxpayerip = BLEWaybill.Getpublicip();
                    string sApiUrl = GSTNConstants.Focusclient_Accesstokenurl;
                   
                    FASPAccessTokenResponse objOutput = objEWayBill.FocusASP_AccessToken(sApiUrl, objAPiCreds);
                    if (objOutput != null)
                    {
                        if (objOutput.status == 1)
                        {
                            string sAuthtoken = objOutput.sAccessToken;
                            if (!string.IsNullOrEmpty(sAuthtoken))
                            {
                                var objReq = new FGSTINREQUEST();

                                objReq.accesstoken = sAuthtoken;
                                objReq.custgstin = GSTIN;
                                objReq.taxpayerip = BLEWaybill.Getpublicip();

                                sApiUrl = GSTNConstants.Focus_EWB_GSTINDetailsurl;

                                // This request carries only the token, the GSTIN being looked up
                                // and the IP address, without the company's GSTIN or user name.
                                APIResponse objGSTINResponse = objEWayBill.DradeVelIN_Response(sApiUrl, objReq);
                                if (objGSTINResponse.status == 1)
                                {
                                    if (objGSTINResponse.data != null && objGSTINResponse.error == null)
                                    {
                                        // gettype 0 marks e-way bill data. The data is serialized
                                        // to a JSON string before being wrapped in the response.
                                        string sData = JsonConvert.SerializeObject(objGSTINResponse.data);
                                        return Json(new { status = objGSTINResponse.status, msg = "", gettype = 0, data = sData });
                                    }
                                    else if (objGSTINResponse.error != null)
                                    {                                       
                                        foreach (EWBErrorInfo objError in objGSTINResponse.error)
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                        }
                                    }
                                }
                                else
                                {
                                    if (objGSTINResponse.error != null)
                                    {
                                        foreach (EWBErrorInfo objError in objGSTINResponse.error)
                                        {
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                        }
                                    }
                                    // As in the e-invoice path, a status other than 1 returns
                                    // status 0, with whatever data the portal sent.
                                    return Json(new { status = 0, msg = "GSTIN provided is not available on the GST portal.", data = objGSTINResponse.data });
                                    
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken is empty");

                            }
                        }
                        else
                        {
                            // A token status other than 1 logs the serialized error list and
                            // returns status 1 with empty data.
                            string sErrorList = JsonConvert.SerializeObject(objOutput.error);
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : " + sErrorList ?? "");
                            return Json(new { status = 1, msg = "", data = "" });
                        }
                    }
                    else
                    {
                        // A null token response is only logged, and control reaches the final
                        // status 1 return.
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken is null");
                    }
                }
            }
            
            // Reached when no check was required, and also after the logged failures that do not
            // return earlier.
            return Json(new { status = 1, msg = "", data = "" });
        }
        #endregion

        #region GSTIN Detail
        /// <summary>
        /// Puts itype and the deserialized details into ViewBag for the partial view.
        /// </summary>
        public ActionResult _GSTINPopup(int itype, string GSTINDetails)
        {
            ViewBag.type = itype;
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            // itype 0 deserializes into GetGSTINDetails, and any other value into
            // eInvGetGSTINDetails. This is the same split as gettype 0 (e-way bill lookup) and
            // gettype 1 (e-invoice lookup) in Get_GSTINDetails. A JSON string that does not match
            // the model can throw during deserialization.
            if (itype == 0)
            {
                Focus.GSTN.API.Models.EWayBill.GetGSTINDetails objGSTDTL = new Focus.GSTN.API.Models.EWayBill.GetGSTINDetails();
                objGSTDTL = js.Deserialize<Focus.GSTN.API.Models.EWayBill.GetGSTINDetails>(GSTINDetails);
                ViewBag.GSTINdetails = objGSTDTL;
            }
            else
            {
                Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails objeInvGSTDTL = new Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails();
                objeInvGSTDTL = js.Deserialize<Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails>(GSTINDetails);
                ViewBag.GSTINdetails = objeInvGSTDTL;
            }
            // The view gets no model. It reads the type and the details from ViewBag.
            return PartialView();

        }
        #endregion
    }
}

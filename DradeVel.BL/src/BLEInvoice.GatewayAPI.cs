/*
 * Turns transport, dispatch and export-shipping details into the JSON body for generating an e-way
 * bill from an invoice reference number (IRN), and calls a remote e-invoice gateway to generate or
 * cancel documents, look up a taxpayer GSTIN and fetch an invoice by IRN. Each API method runs the
 * same sequence: it fills an access-token request from the caller's EInvoiceAPI credentials plus
 * client constants from GSTNConstants, asks for a token, and only when the token status is 1 and
 * the token is non-empty sends the action request carrying that token. The response data is
 * deserialized into the caller's ref object, and failures go to a ref error string and to
 * FConvert.LogFile. The JSON builder uses the _BLDate and _BLGen members of this partial class for
 * date conversion and master lookups; the API methods share no state with it or with each other.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using Focus.GSTN.API.Clients;
using TelsaRix.Schema.Models.EInvoice;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Models.EWayBill;
using Focus.Common.DataStructs;
using Focus.GSTN.API;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        #region eInvoice

        /// <summary>
        /// Returns eWayBillByIRN_Data serialized with nulls omitted. It returns an empty string
        /// when TransMode is blank or Distance is negative, and null when any exception occurs,
        /// with strError set to the exception message. Only _EInvoiceData[0] is read. That first
        /// row is needed whenever dispatch details are built (TransType other than 1 or 2) or
        /// bExpImpType is true; an empty list then throws and ends in the null return. The method
        /// can rewrite DispatchPin and ShippingPin on that first row.
        /// </summary>
        public string GenerateEWaybillByIRNJSON(string IRN, EwbDtls _EwbDetails, string sSupType, List<EInvoiceData> _EInvoiceData, bool bExpImpType, int TransType, ref string strError)
        {
            // Stays empty when no request object is built, so callers see empty for missing
            // transport data and null for an exception.
            string sJson = string.Empty;
            try
            {
                string sDateText = string.Empty;

                eWayBillByIRN_Data input = new eWayBillByIRN_Data();

                // Gate for the whole request: a transport mode must be given and Distance may be
                // zero but not negative. For example, Distance -1 with TransMode "1" yields an
                // empty string.
                if (!string.IsNullOrWhiteSpace(_EwbDetails.TransMode) && _EwbDetails.Distance >= 0)
                {
                    // IRN is set only inside the gate, so it never appears without a transport
                    // mode.
                    input.Irn = IRN;

                    // Optional transporter fields are copied only when non-blank, so blank values
                    // stay null and are dropped from the JSON.
                    if (!string.IsNullOrWhiteSpace(_EwbDetails.TransId))
                    {
                        input.TransId = _EwbDetails.TransId;
                    }
                    if (!string.IsNullOrWhiteSpace(_EwbDetails.TransName))
                    {
                        input.TransName = _EwbDetails.TransName;
                    }

                    input.Distance = _EwbDetails.Distance;

                    // When a vehicle number is present, TransMode, document number, document date
                    // and vehicle data are filled here. Without a vehicle number, TransMode is set
                    // only by the later block for modes "2", "3" and "4", so mode "1" with no
                    // VehNo sends no TransMode at all.
                    if (!string.IsNullOrWhiteSpace(_EwbDetails.VehNo))
                    {
                        input.TransMode = _EwbDetails.TransMode;

                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo))
                        {
                            input.TransDocNo = _EwbDetails.TransDocNo;
                        }
                        // The date is converted only when a document number also exists; a date
                        // with no number is ignored.
                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo) && !string.IsNullOrWhiteSpace(_EwbDetails.TransDocDt))
                        {
                            string sDate = _EwbDetails.TransDocDt;
                            long unixDate = 0;

                            // Two date forms are accepted. A numeric string goes to
                            // _BLDate.GetDatetime as a long, and 0 clears the date. Any other text
                            // is tried with DateTime.TryParse using the current culture.
                            if (!string.IsNullOrEmpty(sDate) && long.TryParse(sDate, out unixDate))
                            {
                                if (unixDate == 0)
                                {
                                    input.TransDocDt = null;
                                }
                                else
                                {
                                    // In a custom format string "/" is the culture's date
                                    // separator, so a culture that uses "-" gives dashes. The next
                                    // step turns those back into slashes so the result is always
                                    // dd/MM/yyyy.
                                    var date = _BLDate.GetDatetime(unixDate).ToString("dd/MM/yyyy");

                                    if (date.Contains("-"))
                                    {
                                        date = date.Replace("-", "/");
                                    }
                                    input.TransDocDt = date;
                                }
                            }
                            else if (DateTime.TryParse(sDate, out DateTime strDate))
                            {
                                // Builds dd/MM/yyyy by hand with literal slashes. Day 5 and month
                                // 3 give "05/03/" followed by the four-digit year. The year is not
                                // padded, so a year below 1000 would print with fewer digits.
                                string TransDocDate = (strDate.Day.ToString().Length == 1 ? "0" + strDate.Day.ToString() : strDate.Day.ToString()) + "/" + (strDate.Month.ToString().Length == 1 ? "0" + strDate.Month.ToString() : strDate.Month.ToString()) + "/" + strDate.Year.ToString();
                                input.TransDocDt = TransDocDate;
                            }
                            else
                            {
                                // Text that parses neither as a number nor as a date leaves the
                                // date null, so it is omitted from the JSON.
                                input.TransDocDt = null;
                            }
                        }

                        // The vehicle number is copied as is, with no trimming or validation.
                        input.VehNo = _EwbDetails.VehNo;

                        // Mode remapping on the request only: "1" keeps mode "1" with VehType "R";
                        // "5" is sent as mode "1" with VehType "O"; "6" is sent as mode "4" with
                        // VehType "O". Any other value is sent unchanged with no VehType.
                        if (input.TransMode == "1")
                        {
                            input.VehType = "R";
                        }
                        else if (input.TransMode == "5")
                        {
                            input.VehType = "O";
                            input.TransMode = "1";
                        }
                        else if (input.TransMode == "6")
                        {
                            input.VehType = "O";
                            input.TransMode = "4";
                        }
                    }
                    // Tests the caller's original TransMode, not the remapped one, so a "6" sent
                    // as "4" does not enter here. For "2", "3" or "4" with a vehicle number, this
                    // repeats the document number and date assignments and produces the same
                    // values. Without a vehicle number, this is the only place these fields are
                    // set.
                    if (_EwbDetails.TransMode == "2" || _EwbDetails.TransMode == "3" || _EwbDetails.TransMode == "4")
                    {
                        input.TransMode = _EwbDetails.TransMode;

                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo))
                        {
                            input.TransDocNo = _EwbDetails.TransDocNo;
                        }
                        // Same numeric-or-text date conversion as in the vehicle branch, applied
                        // to the same input.
                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo) && !string.IsNullOrWhiteSpace(_EwbDetails.TransDocDt))
                        {
                            string sDate = _EwbDetails.TransDocDt;
                            long unixDate = 0;

                            if (!string.IsNullOrEmpty(sDate) && long.TryParse(sDate, out unixDate))
                            {
                                if (unixDate == 0)
                                {
                                    input.TransDocDt = null;
                                }
                                else
                                {
                                    var date = _BLDate.GetDatetime(unixDate).ToString("dd/MM/yyyy");

                                    if (date.Contains("-"))
                                    {
                                        date = date.Replace("-", "/");
                                    }
                                    input.TransDocDt = date;
                                }
                            }
                            else if (DateTime.TryParse(sDate, out DateTime strDate))
                            {
                                string TransDocDate = (strDate.Day.ToString().Length == 1 ? "0" + strDate.Day.ToString() : strDate.Day.ToString()) + "/" + (strDate.Month.ToString().Length == 1 ? "0" + strDate.Month.ToString() : strDate.Month.ToString()) + "/" + strDate.Year.ToString();
                                input.TransDocDt = TransDocDate;
                            }
                            else
                            {
                                input.TransDocDt = null;
                            }
                        }
                    }


                    // One scratch integer reused for every parsed location code and pin below; it
                    // is reset to 0 before each use.
                    int State = 0;

                    // TransType 1 or 2 sends no dispatch block. Every other value builds one from
                    // the first invoice row.
                    if (TransType == 1 || TransType == 2)
                    {
                        input.DispDtls = null;
                    }
                    else
                    {
                        EWBDispDtls Dispatch = new EWBDispDtls();

                        Dispatch.Nm = _EInvoiceData[0].DispatchNm;
                        Dispatch.Addr1 = _EInvoiceData[0].DispatchAddr1;
                        // A blank second address line becomes null so the field is left out
                        // instead of sent empty.
                        Dispatch.Addr2 = (string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchAddr2) ? null : _EInvoiceData[0].DispatchAddr2);

                        State = 0;
                        // DispatchLoc may hold a numeric id. A positive integer such as "12" is
                        // resolved through _BLGen.GetCityMasterValue(12). Text, "0" or a negative
                        // number is sent as written, and a blank value becomes an empty string,
                        // which is still serialized because it is not null.
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].DispatchLoc) && int.TryParse(_EInvoiceData[0].DispatchLoc, out State))
                        {

                        }

                        if (State > 0)
                        {
                            Dispatch.Loc = _BLGen.GetCityMasterValue(State);
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchLoc))
                            {
                                Dispatch.Loc = _EInvoiceData[0].DispatchLoc;
                            }
                            else
                            {
                                Dispatch.Loc = "";
                            }

                        }


                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchPin))
                        {
                            // Spaces are stripped in place on the caller's list item, so the
                            // caller sees the cleaned pin afterwards.
                            _EInvoiceData[0].DispatchPin = _EInvoiceData[0].DispatchPin.Replace(" ", "");

                            State = 0;
                            // TryParse sets State to 0 on failure, so a pin such as "40A001" is
                            // sent as 0, the same as a blank pin.
                            if (int.TryParse(_EInvoiceData[0].DispatchPin, out State))
                            {

                            }
                            Dispatch.Pin = State;
                        }
                        else
                        {
                            Dispatch.Pin = 0;
                        }

                        State = 0;
                        // The state is given as a name and converted to its numeric TIN by
                        // _BLGen.GetStateTINFromName, then sent as a string. A missing name sends
                        // "0".
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].DispatchStcd))
                        {
                            int StateTin = _BLGen.GetStateTINFromName(_EInvoiceData[0].DispatchStcd);
                            Dispatch.Stcd = Convert.ToString(StateTin);
                        }
                        else
                        {
                            Dispatch.Stcd = "0";
                        }

                        input.DispDtls = Dispatch;

                    }

                    // Export shipping details are considered only when bExpImpType is true;
                    // otherwise ExpShipDtls is never set and is omitted.
                    if (bExpImpType)
                    {
                        string strExportPort = _EInvoiceData[0].ExportPort;

                        // With both branches taken together, shipping details are built only when
                        // ExportPort is non-blank, whatever the supply type. The port text decides
                        // whether the block is built but is not copied into it.
                        if (string.IsNullOrWhiteSpace(strExportPort) && (sSupType == "EXPWP" || sSupType == "EXPWOP"))
                        {
                            input.ExpShipDtls = null;
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(strExportPort))
                            {
                                EWBExpShipDtls Shipping = new EWBExpShipDtls();
                                Shipping.Addr1 = _EInvoiceData[0].ShippingAddr1;
                                Shipping.Addr2 = (string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingAddr2) ? null : _EInvoiceData[0].ShippingAddr2);

                                State = 0;
                                // Same location rule as for dispatch: a positive numeric id is
                                // looked up in the city master, otherwise the raw text or an empty
                                // string is sent.
                                if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingLoc) && int.TryParse(_EInvoiceData[0].ShippingLoc, out State))
                                {

                                }

                                if (State > 0)
                                {
                                    Shipping.Loc = _BLGen.GetCityMasterValue(State);
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingLoc))
                                    {
                                        Shipping.Loc = _EInvoiceData[0].ShippingLoc;
                                    }
                                    else
                                    {
                                        Shipping.Loc = "";
                                    }

                                }


                                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingPin))
                                {
                                    // Rewrites the caller's ShippingPin in place, as is done for
                                    // the dispatch pin.
                                    _EInvoiceData[0].ShippingPin = _EInvoiceData[0].ShippingPin.Replace(" ", "");

                                    State = 0;
                                    if (int.TryParse(_EInvoiceData[0].ShippingPin, out State))
                                    {

                                    }
                                    Shipping.Pin = State;
                                }
                                else
                                {
                                    Shipping.Pin = 0;
                                }

                                State = 0;
                                // A missing shipping state sends "0"; a present one is converted
                                // from name to TIN.
                                if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingStcd))
                                {
                                    int StateTin = _BLGen.GetStateTINFromName(_EInvoiceData[0].ShippingStcd);
                                    Shipping.Stcd = Convert.ToString(StateTin);
                                }
                                else
                                {
                                    
                                    Shipping.Stcd = "0";
                                }

                                // For supply types EXPWP and EXPWOP, a resolved state code of "99"
                                // is sent as "96". Other codes and other supply types are not
                                // changed.
                                if (sSupType== "EXPWP" || sSupType== "EXPWOP")
                                {
                                    if (Shipping.Stcd=="99")
                                    {
                                        Shipping.Stcd = "96";
                                    }
                                }

                                input.ExpShipDtls = Shipping;

                            }
                            else
                            {
                                input.ExpShipDtls = null;
                            }
                        }
                    }

                }
                else
                {
                    // Transport data failed the gate, so nothing is serialized and sJson stays
                    // empty.
                    input = null;
                }

                if (input != null)
                {
                    // NullValueHandling.Ignore leaves out every member that is still null, so any
                    // optional field not assigned above is missing from the JSON rather than
                    // written as null.
                    sJson = JsonConvert.SerializeObject(input, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GenerateEInvoiceJSON : " + ex.Message);
                // The exception message goes to the ref error and the method returns null, so
                // callers can tell an exception apart from a gated-out request, which returns an
                // empty string.
                strError = ex.Message;
                return null;
            }
            return sJson;
        }

        /// <summary>
        /// Sends sJSON to the gateway for the action in _APIData.sAPIaction. It returns true only
        /// when the action call reports status 1, carries data and has no error. In that case
        /// _APIResponse is filled, including InfoDtl and the token's remaining days. In every other
        /// case it returns false. API error lines are appended to sErrMsg with +=, while token and
        /// exception failures overwrite it. status_from is set once the action call returns and is
        /// left unchanged when the token step fails.
        /// </summary>
        public bool EInvoiceAPI(EInvoiceAPI _APIData, string sJSON, ref EInvoiceAPIResponse _APIResponse, ref string sErrMsg, ref int status_from)
        {
            try
            {
                // JavaScriptSerializer is used both to parse the success payload and to turn token
                // errors into text.
                JavaScriptSerializer _js = new JavaScriptSerializer();
                EWayBill _client = new EWayBill();

                FASPAccessToken _FaspToken = new FASPAccessToken();

                // The token request combines the e-invoice client id and secret constants with the
                // company's user, password, GSTIN, company code and CDID, plus the public IP from
                // BL_General.GetPublicIP().
                _FaspToken.clientid = GSTNConstants.Focus_eINV_client_id;
                _FaspToken.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                _FaspToken.username = _APIData.sUserName;
                _FaspToken.password = _APIData.sPassword;
                _FaspToken.gstin = _APIData.sGSTIN;
                _FaspToken.focuscompanycode = _APIData.sCompanyCode;
                _FaspToken.iCDID = _APIData.iFocusCDID;
                _FaspToken.taxpayerip = BL_General.GetPublicIP();

                string tokenurl = GSTNConstants.Focus_eINV_client_Accesstokenurl;

                // A new token is requested on every call; this method keeps no token between
                // calls.
                FASPAccessTokenResponse _TokenResponse = _client.FocusASP_AccessToken(tokenurl, _FaspToken);
                string _body = JsonConvert.SerializeObject(_FaspToken, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string sFileName = _APIData.sCompanyCode + "DradeVelEinvoice" + DateTime.Now.ToString("ddMMyyyy") + ".txt";

                if (_TokenResponse != null)
                {
                    // Status 1 means a token was issued. Any other status goes to the error
                    // branch, which serializes the token error.
                    if (_TokenResponse.status == 1)
                    {
                        string strAccessToken = _TokenResponse.sAccessToken;
                        // Kept so the remaining validity days can be copied into the success
                        // response.
                        double dDays = _TokenResponse.dRemainingDays;

                        if (!string.IsNullOrEmpty(strAccessToken))
                        {
                            FASPEWBAPI _ewbapi = new FASPEWBAPI();

                            _ewbapi.accesstoken = strAccessToken;
                            _ewbapi.gstin = _APIData.sGSTIN;
                            // The action request takes its IP from GSTNConstants.publicip, not
                            // from the GetPublicIP() call used for the token.
                            _ewbapi.ipaddress = GSTNConstants.publicip;
                            _ewbapi.action = _APIData.sAPIaction;
                            _ewbapi.json = sJSON;

                            string url = GSTNConstants.Focus_eINV_client_baseurl;

                            // Maps the action to an endpoint suffix: INVOICE, CANCEL, EWAYBILL and
                            // CANEWB each add their own path. Any other action is posted to the
                            // bare base URL.
                            if (_APIData.sAPIaction == "INVOICE")
                            {
                                url = url + "/generate-einvoice";
                            }
                            else if (_APIData.sAPIaction == "CANCEL")
                            {
                                url = url + "/cancel-einvoice";
                            }
                            else if (_APIData.sAPIaction == "EWAYBILL")
                            {
                                url = url + "/generate-ewaybill-byirn";
                            }
                            else if (_APIData.sAPIaction == "CANEWB")
                            {
                                url = url + "/cancel-ewaybill";
                            }


                            APIResponse _response = _client.FocusASP_EWaybillAPI(url, _ewbapi);
                            // Copied before the status is checked, so the caller gets status_from
                            // on failure as well as on success.
                            status_from = _response.status_from;

                            if (_response.status == 1)
                            {
                                // Success needs both a payload and no error list. Status 1 with
                                // both null falls through to return false with sErrMsg unchanged.
                                if (_response.data != null && _response.error == null)
                                {
                                    // The payload's string form is parsed as JSON into
                                    // EInvoiceAPIResponse, replacing whatever object the caller
                                    // passed in.
                                    _APIResponse = _js.Deserialize<EInvoiceAPIResponse>(_response.data.ToString());

                                    // InfoDtls is optional. When present, its text is stored on
                                    // the response as a raw string and also written to the log.
                                    if(_response.InfoDtls != null)
                                    {
                                        string sInfoDtls = _response.InfoDtls.ToString();
                                        _APIResponse.InfoDtl = sInfoDtls;
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " API InfoDtls : " +sInfoDtls);
                                    }
                                    
                                     // Remaining days come from the token response, not from the
                                     // action response.
                                     _APIResponse.dRemainingDays= dDays;

                                    return true;
                                }
                                else if (_response.error != null)
                                {
                                    // Every returned error is logged and appended as its own line.
                                    // Two errors give two "Error Response" lines; the method then
                                    // returns false.
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        sErrMsg += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                // A non-1 status reports errors the same way. If the error list is
                                // null too, false is returned and sErrMsg is left as the caller
                                // passed it.
                                if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        sErrMsg += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EInvoiceAccessToken : AccessToken is empty");
                            sErrMsg = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // The token error object is serialized to JSON text. If it contains the
                        // validity-expired phrase, a message naming the CDID replaces the raw
                        // text; otherwise the raw JSON is embedded in the message.
                        var jsonerr = _js.Serialize(_TokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EInvoiceAccessToken : " + jsonerr);
                        if (jsonerr.Contains("Taxpayer e-Invoice validity expired"))
                        {
                            sErrMsg = "CDID " + _APIData.iFocusCDID.ToString() + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                        }
                        else
                        {
                            sErrMsg = "AccessToken generation failed due to " + jsonerr;
                        }                       
                    }
                }
                else
                {
                    // The token call returned nothing; this is reported separately from an empty
                    // token string.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EInvoiceAccessToken : AccessToken is null");
                    sErrMsg = "AccessToken is null";
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed call or payload parse, overwrites sErrMsg with
                // its message and ends in return false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceAPI : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Looks up the details of the GSTIN in sGSTINTransId. It returns true in three cases: on
        /// success with _APIResponse filled, and when the service returns an error list, with
        /// either status, in which case _APIResponse is null and sErrMsg holds only the first
        /// error. So true does not guarantee details, and callers must check _APIResponse for null.
        /// It returns false on token failure, on an exception, and when the reply has neither data
        /// nor errors.
        /// </summary>
        public bool EInvoiceGSTINAPI(EInvoiceAPI _APIData, string sGSTINTransId, ref eInvGetGSTINDetails _APIResponse, ref string sErrMsg)
        {
            try
            {
                JavaScriptSerializer _js = new JavaScriptSerializer();
                EWayBill _client = new EWayBill();

                FASPAccessToken _FaspToken = new FASPAccessToken();

                // Uses the same e-invoice client credentials and token endpoint as EInvoiceAPI.
                _FaspToken.clientid = GSTNConstants.Focus_eINV_client_id;
                _FaspToken.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                _FaspToken.username = _APIData.sUserName;
                _FaspToken.password = _APIData.sPassword;
                _FaspToken.gstin = _APIData.sGSTIN;
                _FaspToken.focuscompanycode = _APIData.sCompanyCode;
                _FaspToken.iCDID = _APIData.iFocusCDID;
                _FaspToken.taxpayerip = BL_General.GetPublicIP();

                string tokenurl = GSTNConstants.Focus_eINV_client_Accesstokenurl;

                FASPAccessTokenResponse _TokenResponse = _client.FocusASP_AccessToken(tokenurl, _FaspToken);
                string _body = JsonConvert.SerializeObject(_FaspToken, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string sFileName = _APIData.sCompanyCode + "DradeVelEinvoice" + DateTime.Now.ToString("ddMMyyyy") + ".txt";

                if (_TokenResponse != null)
                {
                    if (_TokenResponse.status == 1)
                    {
                        string strAccessToken = _TokenResponse.sAccessToken;

                        if (!string.IsNullOrEmpty(strAccessToken))
                        {
                            // The lookup request carries the token, the customer GSTIN being
                            // queried, the company's own GSTIN, the user name and the public IP.
                            FGSTINREQUEST _ewbapi = new FGSTINREQUEST();

                            _ewbapi.accesstoken = strAccessToken;
                            _ewbapi.custgstin = sGSTINTransId;
                            _ewbapi.gstin = _APIData.sGSTIN;
                            _ewbapi.username = _APIData.sUserName;
                            _ewbapi.taxpayerip = BL_General.GetPublicIP();

                            string url = GSTNConstants.Focus_eINV_client_Accesstokenurl;

                            // This second assignment decides the endpoint, so the lookup is posted
                            // to the GSTIN-details URL.
                            url = GSTNConstants.Focus_eINV_GSTINDetailsurl;

                            APIResponse _response = _client.FocusEINVGSTIN_Response(url, _ewbapi);

                            if (_response.status == 1)
                            {
                                if (_response.data != null && _response.error == null)
                                {
                                    // Parsed with Newtonsoft from Convert.ToString of the payload,
                                    // unlike EInvoiceAPI, which uses JavaScriptSerializer.
                                    _APIResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<eInvGetGSTINDetails>(Convert.ToString(_response.data));

                                    // Any registration-date text that contains "1900" is cleared
                                    // to null before returning; other dates are kept as received.
                                    if (!string.IsNullOrWhiteSpace(_APIResponse.DtDReg))
                                    {
                                        if (_APIResponse.DtDReg.Contains("1900"))
                                        {
                                            _APIResponse.DtDReg = null;
                                        }
                                    }
                                    return true;
                                }
                                else if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    // Only the first error is reported, and it is assigned rather
                                    // than appended, so earlier text in sErrMsg is replaced.
                                    if (_EwayErrInfo != null && _EwayErrInfo.Count > 0)
                                    {
                                        sErrMsg = " Error Code: " + _EwayErrInfo[0].code + " and Message: " + _EwayErrInfo[0].desc;

                                    }
                                    // Clearing the response tells the caller that no details came
                                    // back even though the method returns true.
                                    _APIResponse = null;
                                    return true;
                                }
                            }
                            else
                            {
                                if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    if (_EwayErrInfo != null && _EwayErrInfo.Count > 0)
                                    {
                                        sErrMsg = " Error Code: " + _EwayErrInfo[0].code + " and Message: " + _EwayErrInfo[0].desc;
                                    }
                                    _APIResponse = null;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // An empty token with status 1 leads to return false with a fixed
                            // message.
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGSTINAPI-FocusASP_EInvoiceAccessToken : AccessToken is empty");
                            sErrMsg = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // Same expiry check as in EInvoiceAPI, with a message prefixed by this
                        // method's name.
                        var jsonerr = _js.Serialize(_TokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGSTINAPI-FocusASP_EInvoiceAccessToken : " + jsonerr);
                        if (jsonerr.Contains("Taxpayer e-Invoice validity expired"))
                        {
                            sErrMsg = "CDID " + _APIData.iFocusCDID.ToString() + " – EInvoiceGSTINAPI-Einvoice generation validity has expired. Please contact support team for validity extension";
                        }
                        else
                        {
                            sErrMsg = "AccessToken generation failed due to " + jsonerr;
                        }
                    }
                }
                else
                {

                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGSTINAPI-FocusASP_EInvoiceAccessToken : AccessToken is null");
                    sErrMsg = "AccessToken is null";
                }
            }
            catch (Exception ex)
            {
                // Exceptions overwrite sErrMsg and fall through to return false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGSTINAPI : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Posts sJSON with the caller's action to the e-way bill base URL, with no suffix added.
        /// It uses the other client constant set (id, secret, token URL and base URL without the
        /// eINV infix) instead of the e-invoice set. It returns true only on status 1 with data and
        /// no error. API errors are appended to strErr, while token failures and exceptions
        /// overwrite it. The token failure message has no special case for expired validity.
        /// </summary>
        public bool EInvoiceEWayBillCancelAPI(EInvoiceAPI _APIData, string sJSON, ref EwaybillResponse _EwaybillResponse, ref string strErr)
        {
            EwaybillResponse _EwaybillResponse_1 = null;
            try
            {
                JavaScriptSerializer _js = new JavaScriptSerializer();
                EWayBill _client = new EWayBill();

                FASPAccessToken _FaspToken = new FASPAccessToken();

                _FaspToken.clientid = GSTNConstants.Focusclient_id;
                _FaspToken.clientsecret = GSTNConstants.Focusclient_secret;
                _FaspToken.username = _APIData.sUserName;
                _FaspToken.password = _APIData.sPassword;
                _FaspToken.gstin = _APIData.sGSTIN;
                _FaspToken.focuscompanycode = _APIData.sCompanyCode;
                _FaspToken.iCDID=_APIData.iFocusCDID;
                _FaspToken.taxpayerip = BL_General.GetPublicIP();

                string tokenurl = GSTNConstants.Focusclient_Accesstokenurl;

                // Token and action calls share one EWayBill client instance.
                FASPAccessTokenResponse _TokenResponse = _client.FocusASP_AccessToken(tokenurl, _FaspToken);

                if (_TokenResponse != null)
                {
                    if (_TokenResponse.status == 1)
                    {
                        string strAccessToken = _TokenResponse.sAccessToken;

                        if (!string.IsNullOrEmpty(strAccessToken))
                        {
                            FASPEWBAPI _ewbapi = new FASPEWBAPI();

                            _ewbapi.accesstoken = strAccessToken;
                            _ewbapi.gstin = _APIData.sGSTIN;
                            _ewbapi.ipaddress = GSTNConstants.publicip;
                            _ewbapi.action = _APIData.sAPIaction;
                            _ewbapi.json = sJSON;

                            string url = GSTNConstants.Focusclient_baseurl;
                            // The action name travels inside the request body; the URL is the base
                            // URL for every action.
                            APIResponse _response = _client.FocusASP_EWaybillAPI(url, _ewbapi);

                            if (_response.status == 1)
                            {
                                if (_response.data != null && _response.error == null)
                                {

                                    // The payload is serialized back to JSON text and then
                                    // deserialized into EwaybillResponse. EInvoiceAPI instead
                                    // parses the payload's string form.
                                    var sUpdateRespData = _js.Serialize(_response.data);
                                    _EwaybillResponse = _js.Deserialize<EwaybillResponse>(sUpdateRespData.ToString());
                                    _EwaybillResponse_1 = _EwaybillResponse;

                                    return true;

                                }
                                else if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    // Each error is logged with a cancel tag and appended as one
                                    // line of strErr; the method then returns false.
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[Cancel e-Invoice e-Way Bill] Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        strErr += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }

                            }
                            else
                            {
                                // A non-1 status with a null error list returns false and leaves
                                // strErr as passed.
                                if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[Cancel e-Invoice e-Way Bill] Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        strErr += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }

                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken is empty");
                            strErr = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // Any token failure embeds the serialized error JSON in strErr; expired
                        // validity gets no separate message here.
                        var jsonerr = _js.Serialize(_TokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : " + jsonerr);
                        strErr = "AccessToken generation failed due to " + jsonerr;
                    }
                }
                else
                {

                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " FocusASP_EWaybillAccessToken : AccessToken is null");
                    strErr = "AccessToken is null";
                }
            }
            catch (Exception ex)
            {
                // Exceptions overwrite strErr with their message and end in return false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceEWayBillCancelAPI : " + ex.Message.ToString());
                strErr = ex.Message.ToString();
            }
            return false;
        }

        /// <summary>
        /// Fetches an issued e-invoice by IRN from the "/einvoice-byirn" endpoint with the action
        /// fixed to "geteInvoice". It returns true with _EwaybillResponse filled only on status 1
        /// with data and no error; otherwise it returns false. API error lines are appended to
        /// strErr, while token failures and exceptions overwrite it, and the validity-expired token
        /// error gets the CDID message.
        /// </summary>
        public bool EInvoiceGETIRNDetailsAPI(EInvoiceAPI _APIData, string irn, ref eInvoiceApiResultJWS _EwaybillResponse, ref string strErr)
        {

            Object _EwaybillResponse_1 = null;
            try
            {
                JavaScriptSerializer _js = new JavaScriptSerializer();
                EWayBill _client = new EWayBill();

                FASPAccessToken _FaspToken = new FASPAccessToken();

                _FaspToken.clientid = GSTNConstants.Focus_eINV_client_id;
                _FaspToken.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                _FaspToken.username = _APIData.sUserName;
                _FaspToken.password = _APIData.sPassword;
                _FaspToken.gstin = _APIData.sGSTIN;
                _FaspToken.focuscompanycode = _APIData.sCompanyCode;
                _FaspToken.iCDID = _APIData.iFocusCDID;
                _FaspToken.taxpayerip = BL_General.GetPublicIP();

                string tokenurl = GSTNConstants.Focus_eINV_client_Accesstokenurl;

                // The token is requested on a separate EWayBill instance, while the lookup below
                // uses _client.
                FASPAccessTokenResponse _TokenResponse = new EWayBill().FocusASP_AccessToken(tokenurl, _FaspToken);
                string _body = JsonConvert.SerializeObject(_FaspToken, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                if (_TokenResponse != null)
                {
                    if (_TokenResponse.status == 1)
                    {

                        string strAccessToken = _TokenResponse.sAccessToken;

                        if (!string.IsNullOrEmpty(strAccessToken))
                        {
                            IRNDetailsREQUEST _ewbapi = new IRNDetailsREQUEST();

                            // Unlike the other requests, this one also sends the user name along
                            // with the token, GSTIN, configured IP, action and IRN.
                            _ewbapi.UserName = _APIData.sUserName;
                            _ewbapi.accesstoken = strAccessToken;
                            _ewbapi.gstin = _APIData.sGSTIN;
                            _ewbapi.ipaddress = GSTNConstants.publicip;
                            _ewbapi.action = "geteInvoice";
                            _ewbapi.irn = irn;

                            // tokenurl is reused to hold the lookup endpoint once the token is in
                            // hand.
                            tokenurl = GSTNConstants.Focus_eINV_client_baseurl + "/einvoice-byirn";
                            APIResponse _response = _client.FocusGetIRNDetails_Response(tokenurl, _ewbapi);


                            if (_response.status == 1)
                            {

                                if (_response.data != null && _response.error == null)
                                {

                                    // The payload's string form is parsed with
                                    // JavaScriptSerializer into eInvoiceApiResultJWS, replacing
                                    // the caller's object.
                                    _EwaybillResponse = _js.Deserialize<eInvoiceApiResultJWS>(_response.data.ToString());
                                    _EwaybillResponse_1 = _EwaybillResponse;
                                    return true;

                                }
                                else if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    // Each error is logged and appended as one line; the method
                                    // then returns false.
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[EInvoiceGETIRNDetailsAPI] Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        strErr += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }

                            }
                            else
                            {
                                // A non-1 status with a null error list returns false without
                                // adding text to strErr.
                                if (_response.error != null)
                                {
                                    List<EWBErrorInfo> _EwayErrInfo = _response.error;
                                    foreach (EWBErrorInfo _errorinfo in _EwayErrInfo)
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[EInvoiceGETIRNDetailsAPI] Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                                        strErr += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETIRNDetailsAPI : AccessToken is empty");
                            strErr = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // The serialized token error is checked for the validity-expired phrase;
                        // otherwise its raw JSON goes into strErr.
                        var jsonerr = _js.Serialize(_TokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETIRNDetailsAPI : " + jsonerr);
                        if (jsonerr.Contains("Taxpayer e-Invoice validity expired"))
                        {
                            strErr ="CDID " + _APIData.iFocusCDID.ToString() + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                        }
                        else
                        {
                            strErr = "AccessToken generation failed due to " + jsonerr;
                        }
                    }
                }
                else
                {

                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETIRNDetailsAPI : AccessToken is null");
                    strErr = "AccessToken is null";
                }
            }
            catch (Exception ex)
            {
                // Any exception overwrites strErr with its message before return false.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETIRNDetailsAPI : " + ex.Message.ToString());
                strErr = ex.Message.ToString();
            }
            return false;
        }

        #endregion
    }
}

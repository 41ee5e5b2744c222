using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;

namespace DradeVel.BL
{
    /// <summary>
    /// The e-way bill portal's requests as the e-way bill screens send them (the popup, the bulk
    /// screen, the web part's triggers and screens).
    /// </summary>
    public partial class BLEWaybill
    {
        /// <summary>
        /// Sends one e-way bill request to the e-way bill portal through the GST access point: an
        /// access token for the GSTIN's e-way bill login (sUserName/sPassword, the e-way bill
        /// client's id and secret, the customer iCDID and company sCompanyCode), then sJSON with the
        /// portal's action sAction (GENEWAYBILL, VEHEWB, CANEWB, REJEWB, UPDATETRANSPORTER,
        /// EXTENDVALIDITY, GENCEWB, REGENTRIPSHEET); sActionName is the action's caption for the log.
        /// True with the portal's answer in _EwaybillResponse; false with the reasons appended to
        /// sErrMsg. With bUpdateVoucher, the answer of a request for one voucher (iVType, sInvNo;
        /// the trip sheet requests send none and their callers write every voucher) is written into
        /// the voucher's e-way bill fields that the voucher type has: a new bill's number, date and
        /// validity (its reason, remaining distance and trip sheet cleared), the reason sReasonCode
        /// of a vehicle update, cancellation or extension, the cancel and reject dates, the new
        /// validity and remaining distance sRemainingDistance of an extension.
        /// </summary>
        public bool EWaybillAPI(long iCDID, int iVType, string sInvNo, string sCompanyCode, string sGSTIN, string sUserName, string sPassword, string sJSON, string sAction, string sActionName, string sReasonCode, string sRemainingDistance, string sTripsheetNo, bool bUpdateVoucher, ref EwaybillResponse _EwaybillResponse, ref string sErrMsg)
        {
            try
            {
                JavaScriptSerializer _js = new JavaScriptSerializer();

                FASPAccessToken _FaspToken = new FASPAccessToken();
                _FaspToken.clientid = GSTNConstants.Focusclient_id;
                _FaspToken.clientsecret = GSTNConstants.Focusclient_secret;
                _FaspToken.username = sUserName;
                _FaspToken.password = sPassword;
                _FaspToken.gstin = sGSTIN;
                _FaspToken.focuscompanycode = sCompanyCode;
                _FaspToken.iCDID = iCDID;
                _FaspToken.taxpayerip = BL_General.GetPublicIP();

                FASPAccessTokenResponse _TokenResponse = _EWayBillAPI.FocusASP_AccessToken(GSTNConstants.Focusclient_Accesstokenurl, _FaspToken);
                if (_TokenResponse == null)
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sActionName + " : AccessToken is null");
                    sErrMsg += "AccessToken is null";
                    return false;
                }
                if (_TokenResponse.status != 1)
                {
                    string jsonerr = _js.Serialize(_TokenResponse.error);
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sActionName + " : " + jsonerr);
                    sErrMsg += "AccessToken generation failed due to " + jsonerr;
                    return false;
                }
                if (string.IsNullOrEmpty(_TokenResponse.sAccessToken))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sActionName + " : AccessToken is empty");
                    sErrMsg += "Invalid AccessToken";
                    return false;
                }

                FASPEWBAPI _ewbapi = new FASPEWBAPI();
                _ewbapi.accesstoken = _TokenResponse.sAccessToken;
                _ewbapi.gstin = sGSTIN;
                _ewbapi.ipaddress = GSTNConstants.publicip;
                _ewbapi.action = sAction;
                _ewbapi.json = sJSON;

                APIResponse _response = _EWayBillAPI.FocusASP_EWaybillAPI(GSTNConstants.Focusclient_baseurl, _ewbapi);
                if (_response.status == 1 && _response.data != null && _response.error == null)
                {
                    _EwaybillResponse = _js.Deserialize<EwaybillResponse>(_js.Serialize(_response.data));
                    if (bUpdateVoucher && iVType > 0 && !string.IsNullOrEmpty(sInvNo))
                    {
                        UpdateVoucherEWayBillFields(FConvert.CompanyIdFromCode(sCompanyCode), iVType, sInvNo, sAction, sReasonCode, sRemainingDistance, _EwaybillResponse);
                    }
                    return true;
                }
                if (_response.error != null)
                {
                    foreach (EWBErrorInfo _errorinfo in _response.error)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sActionName + " (" + sInvNo + ") Error Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc);
                        sErrMsg += "Error Response - Code: " + _errorinfo.code + " and Message: " + _errorinfo.desc + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sActionName + " : " + ex.Message);
                sErrMsg += ex.Message;
            }
            return false;
        }

        /// <summary>
        /// The voucher's e-way bill fields an answer of the portal sets (the header fields the GST
        /// set-up creates: EWaybillNo, and in auto mode EWBReason, RemaingDistance, EWBGenDt,
        /// EWBValiduptoDt, EWBCancelDt, EWBRejectDt, TripsheetNo); a field the voucher type lacks
        /// is passed over.
        /// </summary>
        private void UpdateVoucherEWayBillFields(int iCompId, int iVType, string sInvNo, string sAction, string sReasonCode, string sRemainingDistance, EwaybillResponse objResponse)
        {
            List<KeyValuePair<string, string>> lstFields = new List<KeyValuePair<string, string>>();
            switch (sAction)
            {
                case "GENEWAYBILL":
                    lstFields.Add(new KeyValuePair<string, string>("EWaybillNo", objResponse.ewayBillNo));
                    lstFields.Add(new KeyValuePair<string, string>("EWBGenDt", objResponse.ewayBillDate));
                    lstFields.Add(new KeyValuePair<string, string>("EWBValiduptoDt", objResponse.validUpto));
                    lstFields.Add(new KeyValuePair<string, string>("EWBReason", "0"));
                    lstFields.Add(new KeyValuePair<string, string>("RemaingDistance", "0"));
                    lstFields.Add(new KeyValuePair<string, string>("TripsheetNo", string.Empty));
                    break;
                case "VEHEWB":
                    lstFields.Add(new KeyValuePair<string, string>("EWBReason", sReasonCode));
                    break;
                case "CANEWB":
                    lstFields.Add(new KeyValuePair<string, string>("EWBReason", sReasonCode));
                    lstFields.Add(new KeyValuePair<string, string>("EWBCancelDt", objResponse.cancelDate));
                    break;
                case "REJEWB":
                    lstFields.Add(new KeyValuePair<string, string>("EWBRejectDt", objResponse.ewbRejectedDate));
                    break;
                case "EXTENDVALIDITY":
                    lstFields.Add(new KeyValuePair<string, string>("EWBReason", sReasonCode));
                    lstFields.Add(new KeyValuePair<string, string>("RemaingDistance", sRemainingDistance));
                    lstFields.Add(new KeyValuePair<string, string>("EWBValiduptoDt", objResponse.validUpto));
                    break;
            }
            foreach (KeyValuePair<string, string> fld in lstFields)
            {
                string sErr = string.Empty;
                if (objBLgen.CheckVoucherHdrBodyFlds(iCompId, iVType, fld.Key, 1, ref sErr))
                {
                    objBLgen.UpdateExtraFieldData(iCompId, iVType, sInvNo, fld.Key, fld.Value ?? string.Empty, ref sErr);
                }
                if (!string.IsNullOrEmpty(sErr))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] EWaybillAPI " + sAction + " (" + sInvNo + ") " + fld.Key + " : " + sErr);
                }
            }
        }
    }
}

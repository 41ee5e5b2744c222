/*
 * Business-logic helpers for a GST module: database lookups, one voucher-header update, calls to a
 * returns-filing web service, and date and state checks. Every database call goes through the
 * shared objBLreg registry object, except GetAccountingYear, which creates its own. Several
 * methods write their error text into the shared error or sError fields rather than into a
 * parameter. Year-specific table names come from GetiYearID.iYearID or FConvert.GetYearId.
 * GSTReturnsAPIAccessToken fetches an access token. The GSTReturnsAPI and GSTGETReturnsAPI calls
 * send whatever token the payload's accesstoken carries, to URLs built from GSTNConstants.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Web.Configuration;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API.Clients;
using System.Web.Script.Serialization;
using System.Globalization;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Returns true when at least one cGST_Preferences row exists for the company. It returns
        /// false when there are no rows, when GetData returns null, or when an exception is thrown;
        /// exceptions are only logged. Error text from GetData goes into the shared error field.
        /// </summary>
        public bool IsPreferencesExists(int iCompanyId)
        {
            bool bRet = false;
            try
            {
                string sSql = string.Format("select iCDId from cGST_Preferences  where iCompanyId={0}", iCompanyId);
                DataSet dsResult = objBLreg.GetData(sSql, ref error, iCompanyId);

                // When dsResult is non-null, Tables[0] is read without a further check, so a
                // result with no tables raises an exception here; the catch block logs it and the
                // method returns false.
                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsPreferencesExists : " + ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Decides whether the installation holds a single company-year row. It also reports the
        /// accounting date of the given company's first year through iAccountingDate.
        /// </summary>
        public bool IsOpenEndedCompany(string sCompanyCode,ref int iAccountingDate)
        {
            bool bRet = false;
            try
            {
                // The aggregate query always yields exactly one row. COUNT runs over the whole
                // table with no WHERE, so OpenEnded is 1 only when at most one non-null
                // sCompanyCode exists. For example, one row gives 1 and the result is true, while
                // three rows give 0. The subquery takes iAccountingDate from the lowest iYearId of
                // the named company, with single quotes in the code doubled.
                string sSql = string.Format("SELECT CASE WHEN COUNT(sCompanyCode) > 1 THEN 0 ELSE 1 END as OpenEnded,(select TOP 1 iAccountingDate from tCore_Company_Details where sCompanyCode='" + (sCompanyCode ?? string.Empty).Replace("'", "''") + "' order by iYearId) iAccountingDate FROM tCore_Company_Details");
                DataSet dsResult = objBLreg.GetData(sSql, ref error, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        if(Convert.ToInt32(dsResult.Tables[0].Rows[0]["OpenEnded"]) > 0)
                        {
                            bRet = true;
                        }
                        // If no row matches the company code, the subquery yields DBNull and
                        // Convert.ToInt32 throws. The catch block then logs the error,
                        // iAccountingDate keeps its incoming value, and the return value already
                        // set above is kept.
                        iAccountingDate = Convert.ToInt32(dsResult.Tables[0].Rows[0]["iAccountingDate"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsOpenEndedCompany : " + ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Loads one account master into an MAccount. Blank-named accounts and accounts whose
        /// iStatus is 1 or 5 are skipped. When GetData fails the method returns null and sError
        /// holds GetData's message. When no row matches it returns an MAccount with no fields
        /// filled, not null.
        /// </summary>
        public TelbeDex.MAccount GetAccountMasterDetails(int iMasterId, ref string sError)
        {
            MAccount o = new MAccount();
            try
            {
                string s = string.Empty;
                // BusinessTypes is mapped in SQL: null or 0 becomes "B2B", 1 becomes "B2C", 2
                // becomes "EXP", and any other value becomes "IMP". A null GSTIN becomes an empty
                // string, and null TypeofTaxpayers or GSTStateName becomes 0, so the Convert calls
                // below get a value for these columns.
                string sSql = "select sName,sCode,iAccountType,ISNULL(GSTIN, '') GSTIN,CASE WHEN (ISNULL(BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(GSTStateName, 0) StateMasterId" +
                    " FROM vmCore_Account " +
                    "WHERE iMasterId = " + iMasterId.ToString() + " and (sName <> '') and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsResult = objBLreg.GetData(sSql, ref sError, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        o.Name = Convert.ToString(dsResult.Tables[0].Rows[0]["sName"]);
                        o.Code = Convert.ToString(dsResult.Tables[0].Rows[0]["sCode"]);
                        o.GSTIN = Convert.ToString(dsResult.Tables[0].Rows[0]["GSTIN"]);
                        o.BusinessType = Convert.ToString(dsResult.Tables[0].Rows[0]["BusinessType"]);
                        o.TypeofTaxpayer = Convert.ToInt32(dsResult.Tables[0].Rows[0]["TypeofTaxpayers"]);
                        o.iAccountType = Convert.ToInt32(dsResult.Tables[0].Rows[0]["iAccountType"]);
                        o.StateMasterId = Convert.ToInt32(dsResult.Tables[0].Rows[0]["StateMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetAccountMasterDetails : GetData - " + sError);
                    s = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetAccountMasterDetails : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return o;
        }

        /// <summary>
        /// Works the same way as GetAccountMasterDetails but reads vmCore_SubLedger. It applies no
        /// iStatus filter, so sub-ledgers in any status are returned as long as their name is not
        /// blank.
        /// </summary>
        public TelbeDex.MAccount GetSubLedgerMasterDetails(int iMasterId, ref string sError)
        {
            MAccount o = new MAccount();
            try
            {
                string s = string.Empty;
                string sSql = "select sName,sCode,iAccountType,ISNULL(GSTIN, '') GSTIN,CASE WHEN (ISNULL(BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(BusinessTypes, 0) = 2) THEN 'EXP' ELSE 'IMP' END as BusinessType,ISNULL(TypeofTaxpayers, 0) TypeofTaxpayers,ISNULL(GSTStateName, 0) StateMasterId" +
                    " FROM vmCore_SubLedger " +
                    "WHERE iMasterId = " + iMasterId.ToString() + " and (sName <> '')";

                DataSet dsResult = objBLreg.GetData(sSql, ref sError, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        o.Name = Convert.ToString(dsResult.Tables[0].Rows[0]["sName"]);
                        o.Code = Convert.ToString(dsResult.Tables[0].Rows[0]["sCode"]);
                        o.GSTIN = Convert.ToString(dsResult.Tables[0].Rows[0]["GSTIN"]);
                        o.BusinessType = Convert.ToString(dsResult.Tables[0].Rows[0]["BusinessType"]);
                        o.TypeofTaxpayer = Convert.ToInt32(dsResult.Tables[0].Rows[0]["TypeofTaxpayers"]);
                        o.iAccountType = Convert.ToInt32(dsResult.Tables[0].Rows[0]["iAccountType"]);
                        o.StateMasterId = Convert.ToInt32(dsResult.Tables[0].Rows[0]["StateMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSubLedgerMasterDetails : GetData - " + sError);
                    s = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSubLedgerMasterDetails : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return o;
        }


        //1.Preparing EWayBillJSON
        public int UpdateExtraFieldData(int iCompId, int iVType, string sVoucherNo, string sColName, string sVal, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                StringBuilder sb = new StringBuilder();
                // The voucher number is first resolved to its header id. The UPDATE then targets
                // the header table for this voucher type in the current year, for example
                // tCore_HeaderData5_3 for voucher type 5 and year id 3.
                int iVId = GetHeaderId(iCompId, iVType, sVoucherNo);
                // The column name is wrapped in brackets, with any ] doubled. The value is always
                // written as a quoted string literal, with single quotes doubled, so the database
                // converts it to the column's type. Null column names or values become empty
                // strings.
                sb.Append("UPDATE " +
                    "tCore_HeaderData" + iVType.ToString() + "_" +
                    GetiYearID.iYearID.ToString() + " set [" + (sColName ?? string.Empty).Replace("]", "]]") + "]='" + (sVal ?? string.Empty).Replace("'", "''") + "' " +
                    "WHERE iHeaderId=" + iVId.ToString());

                int iExec = objBLreg.GetExecute(sb.ToString(), ref sError, iCompId);

                // strError is changed only when GetExecute reports an error. The method returns
                // GetExecute's result either way, and returns -1 only when an exception is thrown.
                if (!String.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] UpdateEWayBillData : " + sError);
                    strError = sError;
                }
                return iExec;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetEWayBillExcelJSONData : " + ex.Message);
                return -1;
            }
        }
        /// <summary>
        /// Returns iAccountingDate for the company's current year id as given by
        /// FConvert.GetYearId. It returns 0 when no row exists, when GetData returns null, or when
        /// an exception is thrown. This method uses a fresh BL_Registry instead of the shared
        /// objBLreg.
        /// </summary>
        public int GetAccountingYear(int iCompId)
        {
            int iAccDate = 0;
            string sError = string.Empty;
            BL_Registry objBL = new BL_Registry();
            int iYearId = FConvert.GetYearId(iCompId);
            try
            {
                string sSql = "select iAccountingDate from tCore_Company_Details where iYearId=" + iYearId;
                DataSet dsAcc = objBL.GetData(sSql, ref sError, iCompId);


                if (dsAcc != null)
                {
                    if (dsAcc.Tables[0].Rows.Count > 0)
                    {
                        iAccDate = Convert.ToInt32(dsAcc.Tables[0].Rows[0]["iAccountingDate"]);
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " GSTController-GetAccountingYear" + ex.Message.ToString());
            }
            return iAccDate;
        }

        /// <summary>
        /// Returns the machine's public IPv4 address as a trimmed string. If the web request fails
        /// for any reason, it falls back to the first IPv4 address of the local host name. The
        /// result is an empty string if the host has no IPv4 address.
        /// </summary>
        public static string GetPublicIP()
        {
            string ipAddress = "";
            try
            {
                ipAddress = new System.Net.WebClient().DownloadString("http://ipinfo.io/ip").Trim();
            }
            catch (Exception)
            {
                // Only InterNetwork (IPv4) addresses are taken, and the loop stops at the first
                // one, so any later addresses and all IPv6 addresses are ignored.
                System.Net.IPHostEntry host;
                host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                foreach (System.Net.IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipAddress = ip.ToString();
                        break;
                    }
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// Requests an access token from the returns service using the client credentials in
        /// GSTNConstants together with the payload's user, GSTIN, company, state and OTP. It
        /// returns true only when the response status is 1. In every other case strErr is set and
        /// the method returns false.
        /// </summary>
        public bool GSTReturnsAPIAccessToken(ReturnsAPIPayload _ReturnsAPIPayload, ref string accesstoken, ref string strErr)
        {
            try
            {
                EWayBill _Eway = new EWayBill();
                JavaScriptSerializer js = new JavaScriptSerializer();

                FASPAccessToken objRequest = new FASPAccessToken();
                objRequest.clientid = GSTNConstants.DradeVel_client_id;
                objRequest.clientsecret = GSTNConstants.DradeVel_client_secret;
                objRequest.username = _ReturnsAPIPayload.userid;
                objRequest.gstin = _ReturnsAPIPayload.gstin;
                objRequest.focuscompanycode = _ReturnsAPIPayload.sCompanyCode;
                objRequest.iCDID = _ReturnsAPIPayload.iFocusCDID;
                objRequest.statecd = _ReturnsAPIPayload.statecd;
                objRequest.otp = _ReturnsAPIPayload.otp;
                // The taxpayer IP comes from BLEWaybill.Getpublicip, whereas the returns calls
                // below send the cached GSTNConstants.publicip.
                objRequest.taxpayerip = BLEWaybill.Getpublicip();
                string postURL = GSTNConstants.DradeVel_client_Accesstokenurl;
                FASPAccessTokenResponse objResponse = _Eway.FocusASP_AccessToken(postURL, objRequest);
                if (objResponse != null)
                {
                    if (objResponse.status == 1)
                    {
                        string atokenData = objResponse.sAccessToken;
                        // An empty token with status 1 still returns true, but accesstoken then
                        // keeps whatever value the caller passed in, so callers should check it
                        // before using it.
                        if (!string.IsNullOrEmpty(atokenData))
                        {
                            accesstoken = atokenData;
                        }
                        return true;
                    }
                    else
                    {
                        // The service's error object is serialized to JSON and stored as-is in
                        // strErr, so the caller receives the raw error structure rather than a
                        // formatted message.
                        string info = js.Serialize(objResponse.error);
                        SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " FocusASP_AccessToken : " + info);
                        strErr = info;
                    }
                }
                else
                {
                    SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " FocusASP_AccessToken : AccessToken is null");
                    strErr = "AccessToken is null";
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " GSTReturnsAPIAccessToken : " + ex.Message);
                strErr = ex.Message.ToString();
            }
            return false;
        }

        /// <summary>
        /// Posts a returns request and, when it succeeds, returns the response data re-serialized
        /// as a JSON string in responsedata. Success requires status 1, non-null data and a null
        /// error list.
        /// </summary>
        public bool GSTReturnsAPI(int iGSTReturnType, ReturnsAPIPayload _ReturnsAPIPayload, ref string responsedata, ref string sErrMsg)
        {
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                EWayBill _Eway = new EWayBill();
                FASPGSTAPI objRequest = new FASPGSTAPI();
                objRequest.accesstoken = _ReturnsAPIPayload.accesstoken;
                objRequest.username = _ReturnsAPIPayload.userid;
                objRequest.gstin = _ReturnsAPIPayload.gstin;
                objRequest.statecd = _ReturnsAPIPayload.statecd;
                objRequest.retperiod = _ReturnsAPIPayload.retperiod;
                objRequest.ipaddress = GSTNConstants.publicip;
                objRequest.action = _ReturnsAPIPayload.apiaction;
                objRequest.json = _ReturnsAPIPayload.jsondata;
                string postURL = GSTNConstants.DradeVel_client_baseurl;
                // Only the RETSAVE action gets a return-specific path such as base URL +
                // "/gstr3b". Every other action, and a RETSAVE for any return type other than
                // GSTR1, GSTR3B, GSTR9 or GSTR9A, is posted to the bare base URL.
                if (_ReturnsAPIPayload.apiaction == "RETSAVE")
                {
                    if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR1)
                    {
                        postURL = postURL + "/gstr1";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR3B)
                    {
                        postURL = postURL + "/gstr3b";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR9)
                    {
                        postURL = postURL + "/gstr9";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR9A)
                    {
                        postURL = postURL + "/gstr9a";
                    }
                }
                APIResponse objResponse = _Eway.FocusASP_GSTAPI(postURL, objRequest);
                if (objResponse.status == 1 && objResponse.data != null && objResponse.error == null)
                {
                    var Jsonformat = js.Serialize(objResponse.data);
                    responsedata = Jsonformat.ToString();
                    return true;
                }
                else
                {
                    // sErrMsg is appended to, not reset. Each error adds one line of the form
                    // "Error Response - Code: X and Message: Y" followed by a newline, after any
                    // text the caller passed in. When the call fails with no error list, sErrMsg
                    // is left as it was and false is returned.
                    if (objResponse.error != null)
                    {
                        foreach (EWBErrorInfo Error in objResponse.error)
                        {
                            sErrMsg = sErrMsg + "Error Response - Code: " + Error.code + " and Message: " + Error.desc + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "GSTR3B - GSTReturnsAPI : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Overload that also sends PAN and OTP. It routes five write actions (RETSAVE, RETSUBMIT,
        /// RETNEWPTF, RETFILE and RETOFFSET) to the return-specific path. On success it fills
        /// _APIResponse as well as responsedata.
        /// </summary>
        public bool GSTReturnsAPI(int iGSTReturnType, ReturnsAPIPayload _ReturnsAPIPayload, ref string responsedata, ref ReturnsStatusInfo _APIResponse, ref string sErrMsg)
        {
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                EWayBill _Eway = new EWayBill();
                FASPGSTAPI objRequest = new FASPGSTAPI();
                objRequest.accesstoken = _ReturnsAPIPayload.accesstoken;
                objRequest.username = _ReturnsAPIPayload.userid;
                objRequest.gstin = _ReturnsAPIPayload.gstin;
                objRequest.statecd = _ReturnsAPIPayload.statecd;
                objRequest.retperiod = _ReturnsAPIPayload.retperiod;
                objRequest.ipaddress = GSTNConstants.publicip;
                objRequest.action = _ReturnsAPIPayload.apiaction;
                objRequest.json = _ReturnsAPIPayload.jsondata;
                objRequest.pan = Convert.ToString(_ReturnsAPIPayload.pan);
                objRequest.otp = _ReturnsAPIPayload.otp;

                string postURL = GSTNConstants.DradeVel_client_baseurl;
                if (_ReturnsAPIPayload.apiaction == "RETSAVE" || _ReturnsAPIPayload.apiaction == "RETSUBMIT" || _ReturnsAPIPayload.apiaction == "RETNEWPTF" || _ReturnsAPIPayload.apiaction == "RETFILE" || _ReturnsAPIPayload.apiaction == "RETOFFSET")
                {
                    if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR1)
                    {
                        postURL = postURL + "/gstr1";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR3B)
                    {
                        postURL = postURL + "/gstr3b";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR9)
                    {
                        postURL = postURL + "/gstr9";
                    }
                    else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR9A)
                    {
                        postURL = postURL + "/gstr9a";
                    }
                }
                APIResponse objResponse = _Eway.FocusASP_GSTAPI(postURL, objRequest);
                if (objResponse.status == 1 && objResponse.data != null && objResponse.error == null)
                {
                    var Jsonformat = js.Serialize(objResponse.data);
                    responsedata = Jsonformat.ToString();
                    _APIResponse.status = objResponse.status;
                    // The data is round-tripped through JSON so that the service's loosely typed
                    // data becomes a ReturnsGSTStatus. If the JSON does not fit that type, the
                    // exception is caught and the method returns false, even though the service
                    // reported success.
                    _APIResponse.data = js.Deserialize<ReturnsGSTStatus>(Jsonformat.ToString());
                    _APIResponse.error = null;
                    return true;
                }
                else
                {
                    if (objResponse.error != null)
                    {
                        foreach (EWBErrorInfo Error in objResponse.error)
                        {
                            sErrMsg = sErrMsg + "Error Response - Code: " + Error.code + " and Message: " + Error.desc + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "GSTR3B - GSTReturnsAPI : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Read-side counterpart that calls FocusASP_GETGSTAPI. It sends formtype instead of OTP.
        /// Routing depends on the return type for every action except EVCOTP. Only GSTR1, GSTR2A
        /// and GSTR3B have their own paths; other return types go to the base URL.
        /// </summary>
        public bool GSTGETReturnsAPI(int iGSTReturnType, ReturnsAPIPayload _ReturnsAPIPayload, ref string responsedata, ref ReturnsStatusInfo _APIResponse, ref string sErrMsg)
        {
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                EWayBill _Eway = new EWayBill();
                FASPGSTAPI objRequest = new FASPGSTAPI();
                objRequest.accesstoken = _ReturnsAPIPayload.accesstoken;
                objRequest.username = _ReturnsAPIPayload.userid;
                objRequest.gstin = _ReturnsAPIPayload.gstin;
                objRequest.statecd = _ReturnsAPIPayload.statecd;
                objRequest.retperiod = _ReturnsAPIPayload.retperiod;
                objRequest.ipaddress = GSTNConstants.publicip;
                objRequest.action = _ReturnsAPIPayload.apiaction;
                objRequest.json = _ReturnsAPIPayload.jsondata;
                objRequest.pan = Convert.ToString(_ReturnsAPIPayload.pan);
                objRequest.formtype = _ReturnsAPIPayload.formtype;

                string postURL = GSTNConstants.DradeVel_client_baseurl;
                // EVCOTP is checked before the return type, so an OTP request always goes to
                // "/authenticate/evcotp", whatever iGSTReturnType is.
                if (objRequest.action == "EVCOTP")
                {
                    postURL = postURL + "/authenticate/evcotp";
                }
                else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR1)
                {
                    postURL = postURL + "/gstr1";
                }
                else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR2A)
                {
                    postURL = postURL + "/gstr2a";
                }
                else if (iGSTReturnType == (int)Constants.GSTReturnMasterIds.GSTR3B)
                {
                    postURL = postURL + "/gstr3b";
                }

                APIResponse objResponse = _Eway.FocusASP_GETGSTAPI(postURL, objRequest);
                if (objResponse.status == 1)
                {
                    // For EVCOTP, status 1 is enough for success. responsedata and _APIResponse
                    // are left untouched, because no data is expected back.
                    if (objRequest.action == "EVCOTP")
                    {
                        return true;
                    }
                    if (objResponse.data != null && objResponse.error == null)
                    {
                        var Jsonformat = js.Serialize(objResponse.data);
                        responsedata = Jsonformat.ToString();
                        _APIResponse.status = objResponse.status;
                        // Unlike the posting overload, the JSON is stored as a raw string in
                        // _APIResponse.response and is not deserialized into a typed object.
                        _APIResponse.response = responsedata;
                        _APIResponse.error = null;
                        return true;
                    }
                    else
                    {
                        if (objResponse.error != null)
                        {
                            foreach (EWBErrorInfo Error in objResponse.error)
                            {
                                sErrMsg = sErrMsg + "Error Response - Code: " + Error.code + " and Message: " + Error.desc + Environment.NewLine;
                            }
                        }
                    }
                }
                else
                {
                    if (objResponse.error != null)
                    {
                        foreach (EWBErrorInfo Error in objResponse.error)
                        {
                            sErrMsg = sErrMsg + "Error Response - Code: " + Error.code + " and Message: " + Error.desc + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "GSTR3B - GSTReturnsAPI : " + ex.Message);
                sErrMsg = ex.Message;
            }
            return false;
        }

        //GSTR3BUpdation
        public bool IsUpdateFAEnabled(string sAbbr)
        {
            bool bRet = false;
            try
            {
                // Looks up the voucher definition by abbreviation in the current year's
                // cCore_Vouchers table, with single quotes in the abbreviation doubled. The method
                // returns true only when bUpdateFA equals 1. A missing voucher, a null result or
                // an exception all give false.
                string sSql = string.Format("select bUpdateFA from cCore_Vouchers_{0} where sAbbr='{1}'", GetiYearID.iYearID, (sAbbr ?? string.Empty).Replace("'", "''"));
                DataSet dsResult = objBLreg.GetData(sSql, ref error, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToInt32(dsResult.Tables[0].Rows[0]["bUpdateFA"]) == 1)
                        {
                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsUpdateFAEnabled : " + ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// The default result is true. It becomes false only when e-invoicing is configured
        /// (iEInvoiceId &gt; 0), bReportUOM is false, and CheckVoucherHdrBodyFlds confirms that the
        /// voucher type has a "CDUnits" field. Any exception leaves the result true.
        /// </summary>
        public bool IsCNDNBaseUnitReport(int iCompId,int iVoucherType, bool bReportUOM)
        {
            bool bRet = true;
            try
            {
                BLPreferences objGSTBL = new BLPreferences();
                // Error text from the preference and field lookups goes into the shared sError
                // field, not back to the caller.
                GSTEInvoice objEpref = objGSTBL.GetEInvoiceDetails(iCompId, ref sError);
                if (objEpref.iEInvoiceId > 0)
                {
                    if (!bReportUOM)
                    {
                        if (CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "CDUnits", 0, ref sError))
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] IsCNDNBaseUnitReport : " + ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Returns 1 when the document month falls on or after the configured delink date. sDate
        /// ends in a four-digit year. It is either "Mon-…yyyy", using a short month name, or a full
        /// month name immediately followed by the year. Example: with a delink date of Apr 2021,
        /// "Jun-2021" gives 1 and "Jan-2022" gives 1 as a later date, while "Mar-2021"
        /// gives 0.
        /// </summary>
        public int GetCNDNDelinkFlag(int iCompId,string sDate)
        {
            int iRet = 0;
            try
            {
                int iYear = 0, iMonth = 0;
                // A delink date of 0 or less means no delink date is configured, and the method
                // returns 0 without parsing sDate. GetCNDNDelinkAppDate also returns 0 on its own
                // errors.
                int iBookLockDate = GetCNDNDelinkAppDate(iCompId);
                if (iBookLockDate > 0)
                {
                    Date objD = objDateTime.IntToDate(iBookLockDate);
                    iYear = objD.Year;
                    iMonth = objD.Month;

                    // The year is always taken from the last four characters. For example,
                    // "Jun-2021" gives 2021 and "June2021" gives 2021. Non-numeric trailing text
                    // throws, and the method returns 0.
                    int iDocYear = System.Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                    int iMonthInt;
                    // With a hyphen, the text before the first "-" is lower-cased and turned into
                    // a month number by GetMonthNum. Without one, the year digits are removed and
                    // the remaining full month name is parsed with the "MMMM" format in the
                    // current culture. For example, "June2021" leaves "June", which parses to 6.
                    if (sDate.Contains("-"))
                    {
                        string[] sDocArr = sDate.Trim().Split('-');
                        iMonthInt = System.Convert.ToInt32(GetMonthNum(sDocArr[0].ToLower()));
                    }
                    else
                    {
                        iMonthInt = System.DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", CultureInfo.CurrentCulture).Month;
                    }
                    // Year first, then month. For example, with a delink date in Apr 2021,
                    // "Mar-2022" gives 1 because its year is later, and "Apr-2021" gives 1 because
                    // the month is equal.
                    if (iDocYear > iYear || (iDocYear == iYear && iMonthInt >= iMonth))
                    {
                        iRet = 1;
                    }
                    
                }
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetCNDNDelinkFlag : " + ex.Message);
            }

            return iRet;
        }

        /// <summary>
        /// Reads iCNDNDelinkDate from cGST_Preferences for the company's current year id. The value
        /// is the packed integer date that GetCNDNDelinkFlag passes to IntToDate. The method
        /// returns 0 when no row exists, when GetData returns null, or when an exception is thrown.
        /// </summary>
        public int GetCNDNDelinkAppDate(int iCompId)
        {
            int iYear = 0;
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);
                string sSql = "select iCNDNDelinkDate from cGST_Preferences where iYearId = " + iYearId.ToString();
                DataSet dsResult = objBLreg.GetData(sSql, ref sError, 0);

                if (dsResult != null)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {
                        iYear = Convert.ToInt32(dsResult.Tables[0].Rows[0]["iCNDNDelinkDate"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetCNDNDelinkAppDate : " + ex.Message);
                return 0;
            }
            return iYear;
        }

        /// <summary>
        /// Classifies a period string into 2, 1 or 0. With a hyphen, only "jul" gives 2 and only
        /// "oct" gives 1, and only when the year is 2020 or later. Every other short month gives 0.
        /// </summary>
        public int GetDamanDiuFlag(string sDate)
        {
            int iRet = 0;
            try
            {
                // The year comes from the last four characters, as in GetCNDNDelinkFlag. A string
                // shorter than four characters or with a non-numeric tail throws, and the method
                // returns 0.
                int iDocYear = System.Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                if (sDate.Contains("-"))
                {
                    string[] sDocArr = sDate.Trim().Split('-');
                    if (sDocArr[0].ToLower() == "jul" && iDocYear >= 2020)
                    {
                        iRet = 2;
                    }
                    else if (sDocArr[0].ToLower() == "oct" && iDocYear >= 2020)
                    {
                        iRet = 1;
                    }
                }
                else
                {
                    // Without a hyphen, the whole text before the year is parsed as a full month
                    // name, and months 8 to 12 give 1. For example, "September2020" gives 1, while
                    // "July2020" gives 0, so a full-name string can never produce 2.
                    int iMonthInt = System.DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", CultureInfo.CurrentCulture).Month;
                    if (iMonthInt > 7 && iDocYear >= 2020)
                    {
                        iRet = 1;
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDamanDiuFlag : " + ex.Message);
            }

            return iRet;
        }

        /// <summary>
        /// Every matching row is added, one for each master in state TIN 25. The
        /// query runs only when the master table has both the OLDGSTIN and OLDState columns. On an
        /// exception the method returns null, not an empty list.
        /// </summary>
        public List<IDNameTag> GetDamanDiuMastersforUpdate(int iCompId, int iTag,ref string strErr)
        {
            List<IDNameTag> idnameTag = new List<IDNameTag>();
            try
            {
                // The shared error field is cleared first so that GetMasterTableName and GetData
                // report only this call's errors. That text is not copied into strErr; strErr is
                // set only on an exception.
                error = string.Empty;
                string sAbbr = GetMasterTableName(iCompId, iTag, ref error);
                // When either column is missing, no query runs and an empty list is returned,
                // which is different from the null returned on an exception.
                if (CheckTableColExist(sAbbr, "OLDGSTIN") && CheckTableColExist(sAbbr, "OLDState"))
                {
                    // sAbbr is concatenated directly into the FROM clause. Tag receives the
                    // state's sCode, which becomes 0 when the code is null, and Name receives the
                    // GSTIN, which becomes empty when null.
                    string sSql = "SELECT tag.iMasterId,ISNULL(tag.GSTIN, '') GSTIN,ISNULL(vstate.sCode, 0) StateName FROM " + sAbbr + " tag JOIN vmCore_State vstate ON vstate.iMasterId = tag.StateName WHERE (ISNULL(vstate.TIN, 0) = 25) and (tag.iStatus <> 1 and tag.iStatus <> 5)";

                    DataSet dsResult = objBLreg.GetData(sSql, ref error, iCompId);

                    if (dsResult != null)
                    {
                        if (dsResult.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dsResult.Tables[0].Rows)
                            {
                                idnameTag.Add(new IDNameTag()
                                {
                                    Id = Convert.ToInt32(dr["iMasterId"]),
                                    Name = Convert.ToString(dr["GSTIN"]),
                                    Tag = Convert.ToString(dr["StateName"])
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDamanDiuMastersforUpdate : " + ex.Message);
                strErr = ex.Message;
                return null;
            }


            return idnameTag;
        }

        /// <summary>
        /// Returns a message when a document dated after the threshold names the old state TIN 25.
        /// Otherwise it returns an empty string, or null on an exception. A non-blank GSTIN is the
        /// only thing checked when one is given, even if it is not 15 characters long. ipos is
        /// consulted only when the GSTIN is blank.
        /// </summary>
        public string ValidateGSTINState_Damanand_Diu(long ivdate, string sgstin = "", int ipos = 0)
        {
            try
            {
                if (ivdate > 132384543)
                {
                    //From 1st Aug 2020 onwards
                    if (!string.IsNullOrWhiteSpace(sgstin))
                    {
                        // Only a 15-character GSTIN is checked. Its first two characters are the
                        // state code, so "25ABCDE1234F1Z5" triggers the message, while a GSTIN of
                        // any other length passes silently.
                        if (sgstin.Length == 15)
                        {
                            string sDamanDiu07 = sgstin.Substring(0, 2);
                            if (sDamanDiu07 == "25")
                            {
                                // The two messages differ only in the separator, "and" versus "&".
                                // The "and" form is chosen when the code runs inside an ASP.NET
                                // application domain (AppDomainAppId is non-null). Both messages
                                // end with " - ".
                                if (System.Web.HttpRuntime.AppDomainAppId != null)
                                    return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA and NAGAR HAVELI and DAMAN and DIU) from 1st August 2020 , enter valid GSTIN - ";
                                else
                                    return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , enter valid GSTIN - ";
                            }
                        }
                    }
                    else if (ipos > 0)
                    {
                        // Here ipos is a state master id, so it is first converted to its TIN
                        // through GetStateTIN before being compared with 25.
                        ipos = GetStateTIN(ipos);
                        if (ipos == 25)
                        {
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                                return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA and NAGAR HAVELI and DAMAN and DIU) from 1st August 2020 , select valid state - ";
                            else
                                return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select valid state - ";
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] ValidateGSTINState_Damanand_Diu : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same rules and messages as ValidateGSTINState_Damanand_Diu, except that ipos is already
        /// a TIN. It is compared with 25 directly, with no GetStateTIN lookup.
        /// </summary>
        public string ValidateGSTINTIN_Damanand_Diu(long ivdate, string sgstin = "", int ipos = 0)
        {
            try
            {
                if (ivdate > 132384543)
                {
                    //From 1st Aug 2020 onwards
                    if (!string.IsNullOrWhiteSpace(sgstin))
                    {
                        if (sgstin.Length == 15)
                        {
                            string sDamanDiu07 = sgstin.Substring(0, 2);
                            if (sDamanDiu07 == "25")
                            {
                                if (System.Web.HttpRuntime.AppDomainAppId != null)
                                    return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA and NAGAR HAVELI and DAMAN and DIU) from 1st August 2020 , enter valid GSTIN - ";
                                else
                                    return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , enter valid GSTIN - ";
                            }
                        }
                    }
                    else if (ipos > 0)
                    {
                        if (ipos == 25)
                        {
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                                return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA and NAGAR HAVELI and DAMAN and DIU) from 1st August 2020 , select valid state - ";
                            else
                                return "Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select valid state - ";
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] ValidateGSTINTIN_Damanand_Diu : " + ex.Message);
                return null;
            }
        }
    }
}

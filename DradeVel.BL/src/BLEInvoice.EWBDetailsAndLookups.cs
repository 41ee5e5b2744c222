/*
 * Fetches e-way bill details from the GSTN API client, either by e-invoice IRN or by e-way bill
 * number, and looks up accounts by GSTIN and products by HSN/SAC code in the company database.
 * Both API methods take the same steps. They build an access-token request from the EInvoiceAPI
 * settings, request a token, then send a details request carrying that token and map the response
 * or its errors into the ref outputs. They differ in client credentials, URLs, how they parse data
 * and how they report API errors. The two lookups run a SQL query through _BLReg.GetData and turn
 * each row into a list entry. In all four methods exceptions are caught and logged to the same log
 * file instead of being rethrown.
 */
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.GSTN.API.Models.EWayBill;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using System.Xml;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        #region API

        /// <summary>
        /// Returns true only when the API reports status 1 with data and no error, and then
        /// _EwaybillResponse holds the parsed details. Every other path returns false. strErr then
        /// describes the failure, or is left unchanged when the API returns neither data nor
        /// errors.
        /// </summary>
        public Boolean EInvoiceGETEWBDetailsByIRNAPI(EInvoiceAPI _APIData,string irn,ref eInvEwaybillStatus _EwaybillResponse, ref string strErr)
        {
            try
            {
                // Serialize JSON
                System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                object eInvoiceResponse = null;

                Focus.GSTN.API.Clients.EWayBill ewayBill = new Focus.GSTN.API.Clients.EWayBill();

                // First Getting AccessToken:
                Focus.GSTN.API.Models.EWayBill.FASPAccessToken fASPAccessToken = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();

                // The token request uses the e-invoice client id, secret and token URL constants,
                // unlike the lookup by e-way bill number, which uses the general client constants;
                // changing one set does not affect the other.
                fASPAccessToken.clientid = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_id;
                fASPAccessToken.clientsecret = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_secret;
                fASPAccessToken.username = _APIData.sUserName;
                fASPAccessToken.password = _APIData.sPassword;
                fASPAccessToken.gstin = _APIData.sGSTIN;
                fASPAccessToken.focuscompanycode = _APIData.sCompanyCode;
                fASPAccessToken.iCDID = _APIData.iFocusCDID;
                // The token request carries the IP from BL_General.GetPublicIP, while the details
                // request below sends GSTNConstants.publicip.
                fASPAccessToken.taxpayerip = BL_General.GetPublicIP();
                string AccessTokenURLWithClientIDSecret = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_Accesstokenurl;
                // A separate EWayBill client instance makes the token call; the one in ewayBill
                // makes the details call.
                Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse fASPAccessTokenResponse = new Focus.GSTN.API.Clients.EWayBill().FocusASP_AccessToken(AccessTokenURLWithClientIDSecret, fASPAccessToken);
                string serializedString = Newtonsoft.Json.JsonConvert.SerializeObject(fASPAccessToken, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                });
                // Three token failures are handled in turn: no response object, a status other
                // than 1, and status 1 with an empty token. Only status 1 with a non-empty token
                // reaches the details request.
                if (fASPAccessTokenResponse != null)
                {
                    if (fASPAccessTokenResponse.status == 1)
                    {
                        string AccessToken = fASPAccessTokenResponse.sAccessToken;

                        if (!String.IsNullOrEmpty(AccessToken))
                        {
                            // The request carries the action "ewaybillbyirn" and the token
                            // obtained above, so it can only be built after a successful token
                            // call.
                            IRNDetailsREQUEST irn_DETAILSREQUEST = new IRNDetailsREQUEST();
                            irn_DETAILSREQUEST.UserName = _APIData.sUserName;
                            irn_DETAILSREQUEST.accesstoken = AccessToken;
                            irn_DETAILSREQUEST.gstin = _APIData.sGSTIN;
                            irn_DETAILSREQUEST.ipaddress = GSTNConstants.publicip;
                            irn_DETAILSREQUEST.action = "ewaybillbyirn";
                            irn_DETAILSREQUEST.irn = irn;


                            // The variable is reused for the details endpoint, which is the
                            // e-invoice base URL with "/ewaybill-byirn" appended.
                            AccessTokenURLWithClientIDSecret = Focus.GSTN.API.GSTNConstants.Focus_eINV_client_baseurl + "/ewaybill-byirn";

                            APIResponse aPIResponse = ewayBill.FocusGetEWBDetailsByIRN_Response(AccessTokenURLWithClientIDSecret, irn_DETAILSREQUEST);
                            // If the client returns null here, reading status throws and the catch
                            // block reports the exception message.
                            if (aPIResponse.status == 1)
                            {
                                // Success needs data present and error absent; a response carrying
                                // both data and an error list is handled as an error.
                                if (aPIResponse.data != null && aPIResponse.error == null)
                                {
                                    // Deserealize
                                    _EwaybillResponse = javaScriptSerializer.Deserialize<Focus.GSTN.API.Models.EWayBill.eInvEwaybillStatus>(aPIResponse.data.ToString());
                                    eInvoiceResponse = _EwaybillResponse;
                                    return true;
                                }
                                else if (aPIResponse.error != null)
                                {
                                    List<EWBErrorInfo> errorList = aPIResponse.error;
                                    foreach (EWBErrorInfo drEWBErrorInfo in errorList)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[EInvoiceGETEWBDetailsAPI] Error Code: " + drEWBErrorInfo.code + " and Message: " + drEWBErrorInfo.desc);
                                        // Each error is appended as its own line to whatever
                                        // strErr already held, so two API errors add two "Error
                                        // Response" lines after any earlier text.
                                        strErr = strErr + "Error Response - Code: " + drEWBErrorInfo.code + " and Message: " + drEWBErrorInfo.desc + Environment.NewLine;
                                    }
                                }
                            }
                            else
                            {
                                // A non-success status with no error list leaves strErr as it was
                                // and falls through to return false.
                                if (aPIResponse.error != null)
                                {
                                    List<EWBErrorInfo> errorList = aPIResponse.error;
                                    foreach (EWBErrorInfo drEWBErrorInfo in errorList)
                                    {
                                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[EInvoiceGETEWBDetailsAPI] Error Code: " + drEWBErrorInfo.code + " and Message: " + drEWBErrorInfo.desc);
                                        strErr = strErr + "Error Response - Code: " + drEWBErrorInfo.code + " and Message: " + drEWBErrorInfo.desc + Environment.NewLine;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETEWBDetailsAPI : AccessToken is empty");
                            strErr = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // The token error object is serialized to JSON text, used both for the log
                        // and for the substring test below.
                        string strAccessTokenError = (string)javaScriptSerializer.Serialize(fASPAccessTokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETEWBDetailsAPI : " + strAccessTokenError);
                        // An expiry message from the token service is replaced by a message naming
                        // the CDID. Any other token error is passed on after the "AccessToken
                        // generation failed due to" prefix.
                        if (strAccessTokenError.Contains("Taxpayer e-Invoice validity expired"))
                        {
                            strErr = "CDID " + _APIData.iFocusCDID.ToString() + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                        }
                        else
                        {
                            strErr = "AccessToken generation failed due to " + strAccessTokenError;
                        }
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETEWBDetailsAPI : AccessToken is null");
                    strErr = "AccessToken is null";
                }
            }
            catch (Exception exp)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EInvoiceGETEWBDetailsAPI : " + exp.Message.ToString());
                // Any exception, including one from the token or details call, replaces strErr
                // with its message rather than appending to it.
                strErr = exp.Message.ToString();
            }
            return false;
        }

        /// <summary>
        /// Unlike the IRN lookup, an API error response also returns true, with _EwaybillResponse
        /// set to null and strErr holding only the first error. Callers must test _EwaybillResponse
        /// for null to tell details from an API error. False means the token step failed, an
        /// exception occurred, or the API returned neither data nor errors.
        /// </summary>
        public Boolean EInvoiceGETEWBDetailsByEWBAPI(EInvoiceAPI _APIData, string EWBNo, ref GetEWayBillDetails _EwaybillResponse, ref string strErr)
        {
            try
            {
                // Serialize JSON
                System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                Focus.GSTN.API.Clients.EWayBill ewayBill = new Focus.GSTN.API.Clients.EWayBill();

                // First Getting AccessToken:
                Focus.GSTN.API.Models.EWayBill.FASPAccessToken fASPAccessToken = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();

                // Uses the general client id, secret and token URL constants rather than the
                // e-invoice ones used by the IRN lookup.
                fASPAccessToken.clientid = Focus.GSTN.API.GSTNConstants.Focusclient_id;
                fASPAccessToken.clientsecret = Focus.GSTN.API.GSTNConstants.Focusclient_secret;
                fASPAccessToken.username = _APIData.sUserName;
                fASPAccessToken.password = _APIData.sPassword;
                fASPAccessToken.gstin = _APIData.sGSTIN;
                fASPAccessToken.focuscompanycode = _APIData.sCompanyCode;
                fASPAccessToken.iCDID = _APIData.iFocusCDID;
                fASPAccessToken.taxpayerip = BL_General.GetPublicIP();
                string AccessTokenURLWithClientIDSecret = Focus.GSTN.API.GSTNConstants.Focusclient_Accesstokenurl;
                Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse fASPAccessTokenResponse = ewayBill.FocusASP_AccessToken(AccessTokenURLWithClientIDSecret, fASPAccessToken);
                if (fASPAccessTokenResponse != null)
                {
                    if (fASPAccessTokenResponse.status == 1)
                    {
                        string AccessToken = fASPAccessTokenResponse.sAccessToken;

                        if (!String.IsNullOrEmpty(AccessToken))
                        {
                            EWBDetailsREQUEST EWBDetailsREQUEST = new EWBDetailsREQUEST();
                            EWBDetailsREQUEST.accesstoken = AccessToken;
                            EWBDetailsREQUEST.gstin = _APIData.sGSTIN;
                            EWBDetailsREQUEST.ipaddress = GSTNConstants.publicip;
                            EWBDetailsREQUEST.action = "getewaybill";
                            EWBDetailsREQUEST.ewbNo = EWBNo;


                            // The details call goes to the base URL with no path appended; the
                            // request itself carries the action "getewaybill".
                            AccessTokenURLWithClientIDSecret = Focus.GSTN.API.GSTNConstants.Focusclient_baseurl;

                            APIResponse aPIResponse = ewayBill.FocusGetEWBDetailsByEWB_Response(AccessTokenURLWithClientIDSecret, EWBDetailsREQUEST);
                            if (aPIResponse.status == 1)
                            {
                                if (aPIResponse.data != null && aPIResponse.error == null)
                                {
                                    string serviceToken = Newtonsoft.Json.JsonConvert.SerializeObject(aPIResponse.data);
                                    // data is serialized back to JSON and then deserialized into
                                    // GetEWayBillDetails, which turns whatever object the client
                                    // produced into the typed model.
                                    _EwaybillResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetEWayBillDetails>(serviceToken);
                                    return true;
                                }
                                else if (aPIResponse.error != null)
                                {
                                    List<EWBErrorInfo> errorList = aPIResponse.error;
                                    // Only the first error is reported, and strErr is overwritten,
                                    // not appended. An empty error list leaves strErr unchanged
                                    // but still returns true with a null result.
                                    if (errorList != null && errorList.Count > 0)
                                    {
                                        strErr = " Error Code: " + errorList[0].code + " and Message: " + errorList[0].desc;
                                    }
                                    _EwaybillResponse = null;
                                    return true;
                                }
                            }
                            else
                            {
                                // Mirrors the status 1 error branch: a non-success status with an
                                // error list still returns true and a null result.
                                if (aPIResponse.error != null)
                                {
                                    List<EWBErrorInfo> errorList = aPIResponse.error;
                                    if (errorList != null && errorList.Count > 0)
                                    {
                                        strErr = " Error Code: " + errorList[0].code + " and Message: " + errorList[0].desc;
                                    }
                                    _EwaybillResponse = null;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EWaybillGSTINTRANSIDAPI-FocusASP_EWaybillAccessToken : AccessToken is empty");
                            strErr = "Invalid AccessToken";
                        }
                    }
                    else
                    {
                        // Unlike the IRN lookup, the serialized token error goes into strErr as
                        // is, with no prefix and no expiry check.
                        string strAccessTokenError = javaScriptSerializer.Serialize(fASPAccessTokenResponse.error);
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EWaybillGSTINTRANSIDAPI-FocusASP_EWaybillAccessToken : " + strAccessTokenError);
                        strErr = strAccessTokenError;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EWaybillGSTINTRANSIDAPI-FocusASP_EWaybillAccessToken : AccessToken is null");
                    strErr = "AccessToken is null";
                }
            }
            catch (Exception exp)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " EWaybillGSTINTRANSIDAPI : " + exp.Message);
                // Any exception, including a null aPIResponse, overwrites strErr with its message,
                // and the method then returns false.
                strErr = exp.Message.ToString();
            }
            return false;
        }

        #endregion

        #region Credit Note Revisions

        /// <summary>
        /// Returns the accounts whose GSTIN equals sGSTIN and whose iAccountType is 6 or 7. Each
        /// entry holds the master id in Id, the name in Name and the account type as text in Tag.
        /// </summary>
        public List<IDNameTag> GetAccountByGSTIN(int iCompid, string sGSTIN)
        {
            List<IDNameTag> PartyList = new List<IDNameTag>();
            try
            {
                // The account view name depends on the year: with iYearId 3 the query reads
                // vmCore_Account_3.
                int iYearId = GetiYearID.iYearID;
                string strErr = string.Empty;
                string strQry = string.Empty;
                // Single quotes in the GSTIN are doubled so the value stays inside the quoted
                // literal, for example AB'C becomes AB''C. A null sGSTIN makes Replace throw,
                // which the catch turns into an empty list.
                strQry = "select iMasterId,sName,iAccountType from vmCore_Account_" + iYearId + " where GSTIN='" + Convert.ToString(sGSTIN).Replace("'", "''") + "' and iAccountType in (6,7)";
                DataSet ds = _BLReg.GetData(strQry, ref strErr, iCompid);
                // A null DataSet or one with no tables yields an empty list, and only the first
                // table is read.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                        {
                            DataRow dr = ds.Tables[0].Rows[k];
                            IDNameTag oACMapData = new IDNameTag();
                            // Convert.ToInt32 throws on a DBNull iMasterId; the catch then returns
                            // the rows added so far.
                            oACMapData.Id = Convert.ToInt32(dr["iMasterId"]);
                            oACMapData.Name = Convert.ToString(dr["sName"]);
                            oACMapData.Tag = Convert.ToString(dr["iAccountType"]);

                            PartyList.Add(oACMapData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the list built up to that point is returned, so the
                // caller gets no error signal.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetAccountByGSTIN : " + e.Message);
                return PartyList;
            }
            return PartyList;
        }


        #endregion
        #region Register - Invoice And DebitNote

        /// <summary>
        /// Returns every product whose HSNSAC equals HSN, with the matched HSNSAC in Tag. Unlike
        /// the account lookup, the product view name does not depend on the year.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> GetProductByHSN(int iCompid, string HSN)
        {
            List<Focus.Common.DataStructs.IdNamePair> ProductList = new List<Focus.Common.DataStructs.IdNamePair>();
            try
            {
                int iYearId = GetiYearID.iYearID;
                string strErr = string.Empty;
                string strQry = string.Empty;
                // Quote doubling and null handling match the account lookup: a null HSN throws in
                // Replace and yields an empty list.
                strQry = "select iMasterId,sName,HSNSAC from vmCore_Product where HSNSAC='" + Convert.ToString(HSN).Replace("'", "''") + "'";
                DataSet ds = _BLReg.GetData(strQry, ref strErr, iCompid);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                        {
                            DataRow dr = ds.Tables[0].Rows[k];
                            Focus.Common.DataStructs.IdNamePair oProdData = new Focus.Common.DataStructs.IdNamePair();
                            oProdData.ID = Convert.ToInt32(dr["iMasterId"]);
                            oProdData.Name = Convert.ToString(dr["sName"]);
                            oProdData.Tag = Convert.ToString(dr["HSNSAC"]);

                            ProductList.Add(oProdData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // As in the account lookup, a failure logs the message and returns the products
                // added before the exception.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetProductByHSN : " + e.Message);
                return ProductList;
            }
            return ProductList;
        }


        #endregion

    }
}

using System;
using System.Net;
using System.Web.Script.Serialization;
using Focus.GSTN.API.Models.Auth;

namespace Focus.GSTN.API
{
    /// <summary>
    /// A GST network session of a GSTIN's user, as the returns filing opens it through the access point
    /// (GSTNConstants.GSTN_Authenticationurl): the OTP request, the auth token the OTP buys, and the session's
    /// auth token and decrypted session key once they are had or read back.
    /// </summary>
    public class GSTNAuthentication
    {
        private readonly JavaScriptSerializer m_js = new JavaScriptSerializer();

        public GSTNAuthentication(string sGSTIN, string sUserId)
        {
            gstin = sGSTIN;
            userid = sUserId;
        }

        public string gstin { get; set; }
        public string userid { get; set; }
        public string AuthToken { get; set; }
        public byte[] DecryptedKey { get; set; }

        /// <summary>Asks the GST network to send the user an OTP (action OTPREQUEST), with a new application key.</summary>
        public GSTNResult<OTPResponseModel> RequestOTP()
        {
            GSTNConstants.appKey = null;
            return Post<OTPResponseModel>(new { action = "OTPREQUEST", gstin = gstin, username = userid, app_key = Convert.ToBase64String(GSTNConstants.GetAppKeyBytes()) });
        }

        /// <summary>Asks the GST network for the session's auth token with the OTP the user typed (action AUTHTOKEN).</summary>
        public GSTNResult<AuthTokenResponseModel> RequestAuthToken(string sOTP)
        {
            GSTNResult<AuthTokenResponseModel> objResult = Post<AuthTokenResponseModel>(new { action = "AUTHTOKEN", gstin = gstin, username = userid, otp = sOTP,
                app_key = GSTNConstants.appKey == null ? string.Empty : Convert.ToBase64String(GSTNConstants.appKey) });
            if (objResult.Data != null && objResult.Data.status_cd == "1")
            {
                AuthToken = objResult.Data.auth_token;
            }
            return objResult;
        }

        private GSTNResult<T> Post<T>(object objRequest)
        {
            GSTNResult<T> objResult = new GSTNResult<T>();
            int iStatusCode = 0;
            try
            {
                string sAnswer = Clients.EWayBill.Send("POST", GSTNConstants.GSTN_Authenticationurl, m_js.Serialize(objRequest), out iStatusCode);
                objResult.Data = m_js.Deserialize<T>(sAnswer);
                objResult.Message = iStatusCode == (int)HttpStatusCode.OK ? string.Empty : sAnswer;
            }
            catch (Exception ex)
            {
                objResult.Message = ex.Message;
            }
            objResult.HttpStatusCode = iStatusCode;
            return objResult;
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Text;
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
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GSTNConstants.GSTN_Authenticationurl);
                request.Method = "POST";
                request.Accept = "application/json";
                request.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(m_js.Serialize(objRequest));
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    objResult.HttpStatusCode = (int)response.StatusCode;
                    string sAnswer = reader.ReadToEnd();
                    objResult.Data = m_js.Deserialize<T>(sAnswer);
                    objResult.Message = objResult.HttpStatusCode == (int)HttpStatusCode.OK ? string.Empty : sAnswer;
                }
            }
            catch (Exception ex)
            {
                objResult.Message = ex.Message;
            }
            return objResult;
        }
    }
}

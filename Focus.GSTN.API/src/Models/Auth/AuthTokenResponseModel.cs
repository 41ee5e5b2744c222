namespace Focus.GSTN.API.Models.Auth
{
    /// <summary>
    /// The GST network's answer to an auth-token request (the OTP verified): status_cd "1", the session's
    /// auth token, its encrypted session key (sek) and its life in minutes (expiry).
    /// </summary>
    public class AuthTokenResponseModel
    {
        public string status_cd { get; set; }
        public string auth_token { get; set; }
        public string sek { get; set; }
        public int expiry { get; set; }
    }
}

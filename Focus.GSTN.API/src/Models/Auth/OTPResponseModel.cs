namespace Focus.GSTN.API.Models.Auth
{
    /// <summary>
    /// The GST network's answer to an OTP request: status_cd "1" when the OTP was sent.
    /// </summary>
    public class OTPResponseModel
    {
        public string status_cd { get; set; }
    }
}

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The access-token request: the program's client id and secret, the taxpayer's user, GSTIN,
    /// state and OTP/password, and the company (code, CDID) asking.
    /// </summary>
    public class FASPAccessToken
    {
        public string clientid { get; set; }
        public string clientsecret { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string gstin { get; set; }
        public string focuscompanycode { get; set; }
        public long iCDID { get; set; }
        public string statecd { get; set; }
        public string otp { get; set; }
        public string taxpayerip { get; set; }
    }
}

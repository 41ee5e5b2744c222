namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// A GST return request: token, user, GSTIN, state, period, action (RETSAVE, RETSUBMIT,
    /// RETFILE, EVCOTP, …), the return's JSON and, for filing, PAN and OTP.
    /// </summary>
    public class FASPGSTAPI
    {
        public string accesstoken { get; set; }
        public string username { get; set; }
        public string gstin { get; set; }
        public string statecd { get; set; }
        public string retperiod { get; set; }
        public string ipaddress { get; set; }
        public string action { get; set; }
        public string json { get; set; }
        public string pan { get; set; }
        public string otp { get; set; }
        public string formtype { get; set; }
    }
}

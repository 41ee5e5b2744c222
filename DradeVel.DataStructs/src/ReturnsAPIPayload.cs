/*
 * ReturnsAPIPayload carries one returns API request: company id, GSTIN, user, JSON data, action,
 * OTP, state code, access token, period, company code and form type. ReturnsGETAPI pairs an action
 * with its raw response text.
 */
namespace DradeVel.DataStructs
{
    public class ReturnsAPIPayload
    {
        public long iFocusCDID { get; set; }
        public string gstin { get; set; }
        public string userid { get; set; }
        public string jsondata { get; set; }
        public string apiaction { get; set; }
        public string otp { get; set; }
        public string statecd { get; set; }
        public string accesstoken { get; set; }
        public string retperiod { get; set; }
        /// <summary>
        /// error and pan are typed object, so they take any value and callers must check the
        /// runtime type.
        /// </summary>
        public object error { get; set; }
        public string sCompanyCode { get; set; }
        public object pan { get; set; }
        public string formtype { get; set; }
    }

    public class ReturnsGETAPI
    {
        public string apiaction { get; set; }
        public string apiresponse { get; set; }
    }
}

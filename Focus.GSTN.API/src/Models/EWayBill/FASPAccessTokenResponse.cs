using System.Collections.Generic;

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The access-token answer: status 1 with the token and the days the subscription has left,
    /// otherwise the errors.
    /// </summary>
    public class FASPAccessTokenResponse
    {
        public int status { get; set; }
        public string sAccessToken { get; set; }
        public double dRemainingDays { get; set; }
        public List<EWBErrorInfo> error { get; set; }
    }
}

using System.Collections.Generic;

namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The access point's answer: status 1 with data (its ToString() is the data's JSON), or the
    /// errors; status_from says which side answered, InfoDtls carries the portal's remarks.
    /// </summary>
    public class APIResponse
    {
        public int status { get; set; }
        public int status_from { get; set; }
        public object data { get; set; }
        public object InfoDtls { get; set; }
        public List<EWBErrorInfo> error { get; set; }
    }
}

using System.Collections.Generic;
using Focus.GSTN.API.Models.EWayBill;

namespace Focus.GSTN.API
{
    /// <summary>
    /// A GST return call's answer as the return screens read it: the status (1 is success), the
    /// return's status data after a save/submit/file, the raw JSON of a get, and the errors.
    /// </summary>
    public class ReturnsStatusInfo
    {
        public int status { get; set; }
        public ReturnsGSTStatus data { get; set; }
        public string response { get; set; }
        public List<EWBErrorInfo> error { get; set; }
    }
}

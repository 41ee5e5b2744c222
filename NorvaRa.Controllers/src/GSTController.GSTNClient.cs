using System.Web.Mvc;
using Focus.GSTN.API;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GSTController's field that piece SummaryExcelAndOTPRequest (the OTP sign-in to the GST network) sets and piece GSTR1FilingSummary (the GSTR-1 filing)
    /// reads, and no piece declares: the GST network session, as 015's ClsDradeVel.TriggersAndGSTNSending passes it on.
    /// </summary>
    public partial class GSTController : Controller
    {
        GSTNAuthentication client;
    }
}

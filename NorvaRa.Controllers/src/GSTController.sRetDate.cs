using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GSTController's field that pieces GSTR1Upload, ReturnsOTPAndJsonSave and VoucherLevelJsonSave set to the return's month before their uploads, and no piece
    /// declares.
    /// </summary>
    public partial class GSTController : Controller
    {
        string sRetDate;
    }
}

using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GSTController's field that its pieces read and none declares.
    /// </summary>
    public partial class GSTController : Controller
    {
        // The GSTR-1 grid rows that piece VoucherLevelJsonSave fills from BLGSTAPICalling.FocusDataToGSTR1ReportGrid
        // (which no source defines) and the GSTR-1/GSTR-2 pages hand to their views; only the views
        // (not shipped) read its members.
        object fnlstgstr1;
    }
}

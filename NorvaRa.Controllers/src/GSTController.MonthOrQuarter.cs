/*
 * Returns a company's period list as JSON under the key y, asking BindGSTR2BMonth for months
 * unless value is "Quarterly".
 */
using System.Web.Mvc;
using DradeVel.BL;
using FControls;

namespace NorvaRa.Controllers {
    public partial class GSTController : System.Web.Mvc.Controller {
        public System.Web.Mvc.ActionResult GetMonthOrQuarter(int iCompId, string value) {
            var isMonthArr = true;
            // The match is exact and case-sensitive, so null, "quarterly" or any other text keeps
            // the monthly list.
            if (value == "Quarterly") {
                isMonthArr = false;
            }
            var lstGSTR2BM = new DradeVel.BL.BL_General().BindGSTR2BMonth(iCompId, isMonthArr);
            return Json(new { y = lstGSTR2BM });
        }
}
}

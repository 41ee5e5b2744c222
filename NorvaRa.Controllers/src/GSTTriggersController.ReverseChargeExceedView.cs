/*
 * Renders the ReverseChargeExceed page without a model.
 */
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        // GET: GSTTriggers
        public ActionResult ReverseChargeExceed()
        {
            // The view is found by this action's name.
            return View();
        }


    }
}

/*
 * An MVC action renders the view named after it, passing no model.
 */
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        public ActionResult AuthEWBEInvPopup()
        {
            return View();
        }
    }
}

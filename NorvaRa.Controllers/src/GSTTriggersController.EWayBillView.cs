/*
 * Builds the e-way bill settings page for the company held in session. It fills ViewBag with
 * transport-type, mode and state lists, then reads the company's stored e-way bill record to
 * derive one 0/1 flag for the view.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Focus.GSTN.API;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using FControls;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        [AllowAnonymous]
        public ActionResult EwayBill()
        {
            ClsTriggersW objBLWTrgrs = new ClsTriggersW();
            string res = string.Empty;
            // Without a CompanyId in session, the record lookup below runs with customer id 0.
            int custid = 0;
            if (Session["CompanyId"] != null)
            {
                custid = Convert.ToInt32(Session["CompanyId"]);
            }
            // The same res string is passed by reference to each lookup, so it keeps whatever the
            // last call wrote.
            ViewBag.EtransType = objBLWTrgrs.GetEWayBillETransType(ref res);
            ViewBag.Mode = objBLWTrgrs.GetEWayBillMode(ref res);
            ViewBag.GetStates = objBlWGen.GetStates();
            bool _mode = false;
            GSTEWayBill objEWayBill = new GSTEWayBill();
            objEWayBill = objBLPreferences.GetEWayBill(custid, ref res);
            if (objEWayBill == null)
            {
                objEWayBill = new GSTEWayBill();
            }

            else

            {
                // The flag becomes true only when a stored record has iEWId above zero and
                // iSendMsgType equal to 2.
                if (objEWayBill.iEWId > 0)
                {
                    _mode = objEWayBill.iSendMsgType == 2 ? true : false;
                }
            }

            // Convert.ToInt16 turns the flag into 1 or 0.
            ViewBag.EWBOnline = Convert.ToInt16(_mode);
            return View();

        }
    }
}

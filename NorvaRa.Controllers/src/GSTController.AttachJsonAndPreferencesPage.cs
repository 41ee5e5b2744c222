/*
 * Provides two groups of controller actions: one probes the configured API by requesting its
 * company list and reports the outcome as JSON, and the other stores the chosen company in
 * session, loads its invoice-validation voucher mappings and renders the preferences view. The
 * connection check reads the current session id into a request header. PreferenceSetting only
 * forwards its company id to PreferenceSettings by redirect.
 */
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Data.SqlClient;

using DradeVel.BL;
using DradeVel.UI;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using DradeVel.IXVEBEX;
using DotNet.Highcharts;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        #region AttachJson

        /// <summary>
        /// To verify whether Focus 8 value is configured and check connection.
        /// </summary>
        /// <returns>Json with status and msg</returns>
        public ActionResult AttachJsonCheck() {
            // Only a caught WebException sets status to false, so a completed download returns
            // status true with an empty msg; the response body is never inspected.
            bool status = true;
            string msg = string.Empty;
            string response;
            string url = string.Empty;
            string strSessionID = Convert.ToString(Session["sSessionId"]);
            using (WebClient WebClientObj =new WebClient())
            {
                WebClientObj.Headers.Add("Content-Type", "application/json");
                WebClientObj.Headers.Add("fSessionId", strSessionID);
                response = String.Empty;
                try {
                    string strF8URLValue = BLGeneralW.GetWebConfigValue("Focus8APIURL");
                    url = strF8URLValue + "/List/Company";

                    // These are static ServicePointManager settings, so they apply to every later
                    // outgoing connection in the application domain, not just this request.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                    response = WebClientObj.DownloadString(url);

                }
                catch (WebException e)
                {
                    // The null-conditional yields null when no HTTP response exists, such as on a
                    // name-resolution failure or timeout, so those cases reach the final else
                    // branch with the exception message.
                    if ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                    {
                        status = false;
                        msg = "Focus8API folder is not available in Inetpub as mentioned in NorvaRa web.config.";
                    }
                    else if ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        status = false;
                        msg = "Unable to Connect to the Focus8API,please check this URL " + url;
                    }
                    else {
                        status = false;
                        msg = "Focus8API Connection issue - " + e.Message.ToString();
                    }                   
                }                
            }
            return Json(new
            {
                status = status,
                msg = msg
            });
        }

        public ActionResult PreferenceSetting(int? CompanyId)
        {
            return RedirectToAction("PreferenceSettings", "GST",
                   new
                   {
                       CompanyId = CompanyId
                   });
            

        }

        public ActionResult PreferenceSettings(int CompanyId)
        {
            BL_Registry objRegistry = new BL_Registry();
            BLPreferences objBlPreference = new BLPreferences();
            ClsDradeVel ClsGstUI = new ClsDradeVel();
            // The company id is kept in session so later requests in the same session can read it.
            Session["CompanyId"] = CompanyId;
            int YearId = Focus.Common.DataStructs.FConvert.GetYearId(Convert.ToInt32(CompanyId));
            List<VoucherMapping> objValidationVM = objBlPreference.GetSectionsDataforInvoiceValidation(CompanyId, ref strError);
            string strHostName = GetValueofGSTHostName();
            // Runs before the view is returned, using the year derived above and the configured
            // host name.
            objPrefVMW.InsertTermsAndConditionsTrigger(CompanyId, YearId, strHostName);
            return View(objValidationVM);
        }
        #endregion
    }
}

/*
 * Handles three GST requests: saving return voucher types, building a customer filter, and
 * checking a portal OTP. Each action reports back as JSON built from a success flag and a message.
 * The filter method writes the shared field sCustFilterQry, which later code reads. The OTP check
 * logs each token request through objBLGen with status "1" or "0", and it stores a session only on
 * success.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;
using System.Data.SqlClient;
using System.Collections.Generic;

using Newtonsoft.Json;
using DocumentFormat.OpenXml;

using DradeVel;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using NorvaRa.Models;
using System.Drawing.Imaging;
using QRCoder;

using BarcodeLib;
using PagedList;
using System.Web.Script.Serialization;
using ClosedXML.Excel;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        public ActionResult SaveReturnsVoucherType(int iCompId, List<DradeVel.DataStructs.ReturnsVoucherTypes> lstVT)
        {
            bool bResult = false;
            string sMessage = "";
            // A null error counts as success. The message then comes from Status, and otherwise
            // from the error's Description.
            DradeVel.DataStructs.StatusDetails stat = objBLPreferences.SaveReturnsVoucherType(iCompId, lstVT);
            if (stat.error == null)
            {
                sMessage = stat.Status;
                bResult = true;
            }
            else
            {
                sMessage = stat.error.Description;
            }

            return Json(new t<bool, string>(bResult, sMessage));
        }

        [HttpGet]
        public List<TelbeDex.GSTR1Filter> GSTRFilterdata(int iCompId, TelbeDex.GSTR1Filter objfilter)
        {
            try
            {
                List<TelbeDex.GSTR1Filter> lstGSTR1Filter = new List<TelbeDex.GSTR1Filter>();
                // The filter is kept only when at least one criterion is set. iTypeofPurchase
                // treats -1 as unset, so a value of 0 counts as a criterion.
                if (objfilter.TagVal > 0 || objfilter.Customer > 0 || objfilter.Product > 0 || !String.IsNullOrWhiteSpace(objfilter.BusinessType) || !String.IsNullOrWhiteSpace(objfilter.GSTIN) || !String.IsNullOrWhiteSpace(objfilter.HSNSACCode) || objfilter.VoucherType > 0 || objfilter.iTypeofPurchase > -1)
                    lstGSTR1Filter.Add(objfilter);

                BLGSTR1 objBL1 = new BLGSTR1();

                string Query = String.Empty;
                if (objfilter.TagVal > 0)
                    Query = Query + " " + objBL1.GetTagQry(iCompId, objPref.iTag, objfilter.TagVal);

                // This overwrites the shared field on every call, so a call without TagVal leaves
                // no tag clause from an earlier request.
                sCustFilterQry = Query;

                return lstGSTR1Filter;
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields null, not an empty list.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: GSTR1Filterdata" + ex.Message);
                return null;
            }
        }

        [HttpPost]
        public ActionResult VerifyOTP(int CompanyId, string gstin, string userid, string fp, string sOTP, int iTag = 0, long iFocusCDID = 0, bool bPreference = false)
        {
            try
            {
                // A blank OTP skips the portal call and falls through to the final false result.
                if (!String.IsNullOrWhiteSpace(sOTP))
                {
                    GSTNResult<Focus.GSTN.API.Models.Auth.AuthTokenResponseModel> objResult = new GSTNAuthentication(gstin, userid).RequestAuthToken(sOTP);
                    // Only a status_cd of "1" counts as verified. Either way, the request is
                    // logged before returning.
                    if (objResult.Data != null && objResult.Data.status_cd == "1")
                    {
                        objBLGen.SaveAPIDetails(CompanyId, gstin, userid, fp, "Request for AuthToken", "AUTHTOKEN", "", "1", Environment.MachineName, DateTime.Now, true);
                        // Success is reported only when SaveSession returns a positive count, so a
                        // failed save reports false with an empty message.
                        return Json(new af<bool, string>(new BLGSPAPI().SaveSession(CompanyId, gstin, userid, objResult.Data.auth_token, objResult.Data.sek, objResult.Data.expiry) > 0, ""));
                    }
                    objBLGen.SaveAPIDetails(CompanyId, gstin, userid, fp, "Request for AuthToken", "AUTHTOKEN", "", "0", Environment.MachineName, DateTime.Now, true);
                    // When the portal gives no message, the caller sees "OTP not verified".
                    return Json(new af<bool, string>(false, string.IsNullOrEmpty(objResult.Message) ? "OTP not verified" : objResult.Message));
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] : GetIndexData" + ex.Message);
                return Json(new af<bool, string>(false, ex.Message));
            }
            return Json(new af<bool, string>(false, ""));
        }

        private string GetValueofFocusHostName()
        {
            try
            {
                // A request without a referrer makes UrlReferrer null. The resulting exception is
                // rethrown unchanged to the caller.
                return Request.UrlReferrer.AbsolutePath;
            }
            catch (Exception) { throw; }
        }
    }
}

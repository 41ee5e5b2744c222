/*
 * Serves the GST electronic credit ledger screen. A GET action fills ViewBag with page state, and
 * a second action fetches ledger data for a date range from the returns API and renders it as a
 * partial view. ReturnsCreditLedger reads company preferences to decide whether API access is
 * enabled, whether a multi-entity selector and a sub ledger label apply, and which default dates
 * to show. GetCreditLedgerAPIData checks the range, looks up returns credentials and gets an
 * access token. It then answers with JSON asking for an OTP, JSON with an error, or the ledger
 * partial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

using ClosedXML.Excel;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models;
using Focus.GSTN.API.Models.EWayBill;
using QRCoder;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Focus.GSTN.API;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        [HttpGet]
        public ActionResult ReturnsCreditLedger(int iCompId, int TagMasterId = 0)
        {
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;

            bool BChecked = false;
            string sTableName = string.Empty;
            string Mastername = string.Empty;
            int iYearId = FConvert.GetYearId(iCompId);
            string sEnableAPI = "Disable";

            ViewBag.SubLedger = "";

            // The preferences loaded here supply iTag and iCDId to every check below, so this call
            // must come before them.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // API access stays disabled when the returns API is globally off. Otherwise it is
            // enabled only when at least one returns credential exists for the preference tag.
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                sEnableAPI = "Disable";
            }
            else
            {
                List<ReturnsCredentials> lstUser = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (lstUser.Count > 0) { sEnableAPI = "Enable"; }
            }
            ViewBag.EnableAPI = sEnableAPI;

            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }

            // The session flag picks the version label, and only the non-Lyte branch computes
            // isFocusX.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";                
                ViewBag.isFocusX = IsFocusX(objPref);
            }

            // The label defaults to "Sub Ledger". It is replaced by the master name that
            // GetMasterName returns, but only when that name is non-blank and differs from the
            // default.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                ClsTriggersW objBlTriggerW = new ClsTriggersW();

                BChecked = true;
                ViewBag.SubLedger = "Sub Ledger";
                string SubLedgerName = objBlTriggerW.GetMasterName(iCompId, 50, ref strError);

                if (!string.IsNullOrWhiteSpace(SubLedgerName) && SubLedgerName != "Sub Ledger")
                {
                    ViewBag.SubLedger = SubLedgerName;
                }
            }

            // Multi-entity data is loaded only when both iCDId and iTag are positive. The table
            // and master name come from the first tag row. If the list is null or empty,
            // sTableName stays empty and the label is an empty string.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> lstTagDetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);

                if (lstTagDetails != null)
                {
                    if (lstTagDetails.Count() > 0)
                    {
                        sTableName = lstTagDetails[0].TableName;
                        Mastername = lstTagDetails[0].MasterName;
                    }
                }
                
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sTableName);
                ViewBag.lbtmultientity =  Mastername;
            }
            else
            {
                // Without multi-entity preferences, the view still gets a list holding one
                // placeholder entry with id 0 and an empty name.
                clscorProducts objList = new clscorProducts();
                objList.productinfo = new List<clscorProducts>();
                objList.productinfo.Add(new clscorProducts { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = objList;
                ViewBag.lbtmultientity =  "Multientity";
            }

            ViewBag.DateOptions = BindDateOptions();
            ViewBag.output = BindOutput();

            // The start date defaults to the accounting year value, read as an int date. The end
            // date is today, converted to the same int date form by formatting it as dd/MM/yyyy
            // and parsing it back.
            int iAcYear = objBLGen.GetAccountingYear(iCompId);
            int iDate = iAcYear;
            Date dStd = new BL_DateTime().IntToDate(iDate);

            int OurDate = new BL_DateTime().StringToIntDate(DateTime.Now.ToString("dd/MM/yyyy"));
            Date dOurDate = new BL_DateTime().IntToDate(OurDate);

            ViewBag.Startdate = dStd.ToString("dd/MM/yyyy");
            ViewBag.enddate = dOurDate.ToString("dd/MM/yyyy");

            return View();
        }

        /// <summary>
        /// Validates the dd/MM/yyyy range, resolves credentials and an access token, and calls the
        /// credit ledger API. A missing token returns success "OTP" so the client can collect an
        /// OTP, and failures return success false with a message.
        /// </summary>
        public ActionResult GetCreditLedgerAPIData(int iCompId, long iFocusCDID, string tagname, int iDeptTag, string fromdt, string todt, int Output )
        {
            ViewBag.fromdt = fromdt;
            ViewBag.todt = todt;
                       
            Focus.GSTN.API.Models.EWayBill.CreditLedgerCL AuthTokenResponse = new Focus.GSTN.API.Models.EWayBill.CreditLedgerCL();

            Date dFmdt = new BL_DateTime().StringToDate(fromdt);
            Date dTodt = new BL_DateTime().StringToDate(todt);
            // The count looks only at calendar months and ignores days. For example, 15/04/2023 to
            // 10/04/2024 gives 12 + 4 - 4 = 12 and is allowed, while 01/04/2023 to 01/05/2024
            // gives 13 and is rejected. A reversed range gives a negative count, but the first
            // check below catches it.
            int monthDifference = ((dTodt.Year - dFmdt.Year) * 12) + dTodt.Month - dFmdt.Month;

            if (dFmdt > dTodt)
            {
                return Json(new { success = false, errormessage = "End date must be greater than or equal to start date" });
            }
            else if (monthDifference > 12)
            {
                return Json(new { success = false, errormessage = "Period selected for which the ledger/register can be viewed cannot be greater than 12 months" });
            }

            string serrormsg = "";

            string gstin = string.Empty;
            string username = string.Empty;
            string statecode = string.Empty;

            // A zero iFocusCDID is rejected before any credential lookup.
            if (iFocusCDID == 0)
            {
                return Json(new { success = false, errormessage = "Error in GetCreditLedgerAPIData" });
            }
            else
            {                
                // The gstin, username and statecode are filled by reference here. When the lookup
                // fails, the message it sets is returned as is.
                bool bChk = new BLPreferences().GetReturnsCredentials(iCompId, iDeptTag, ref gstin, ref username, ref statecode, ref serrormsg);

                if (bChk)
                {
                    ReturnsAPIPayload stAuthenticationReq = new ReturnsAPIPayload();

                    stAuthenticationReq.iFocusCDID = iFocusCDID;
                    stAuthenticationReq.userid = username;
                    stAuthenticationReq.gstin = gstin;
                    stAuthenticationReq.statecd = statecode;
                    stAuthenticationReq.otp = string.Empty;
                    stAuthenticationReq.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    // The token request goes out with an empty otp and the OTPREQUEST action.
                    stAuthenticationReq.apiaction = "OTPREQUEST";

                    serrormsg = string.Empty;
                    string sAccesstoken = string.Empty;

                    bool bAccess = objBLGen.GSTReturnsAPIAccessToken(stAuthenticationReq, ref sAccesstoken, ref serrormsg);

                    if (bAccess)
                    {
                        // A successful call that yields no token means an OTP is still required.
                        // The reply carries gstin, userid and statecd so the client can continue
                        // that step.
                        if (string.IsNullOrWhiteSpace(sAccesstoken))
                        {
                            return Json(new { success = "OTP", gstin = stAuthenticationReq.gstin, userid = stAuthenticationReq.userid, statecd = stAuthenticationReq.statecd });
                        }
                        else
                        {
                            stAuthenticationReq.accesstoken = sAccesstoken;
                        }

                        if (!string.IsNullOrWhiteSpace(stAuthenticationReq.accesstoken))
                        {
                            // The ledger request uses action "ITC" and sends both dates as
                            // dd-MM-yyyy, not in the dd/MM/yyyy form they arrived in.
                            ReturnsAPIHeader stUserDetailsReq = new ReturnsAPIHeader
                            {
                                accesstoken = stAuthenticationReq.accesstoken,
                                username = stAuthenticationReq.userid,
                                gstin = stAuthenticationReq.gstin,
                                statecd = stAuthenticationReq.statecd,
                                ipaddress = GSTNConstants.publicip,
                                action = "ITC",
                                fr_dt = dFmdt.ToString("dd-MM-yyyy"),
                                to_dt = dTodt.ToString("dd-MM-yyyy"),
                            };

                            serrormsg = string.Empty;
                            AuthTokenResponse = new ReturnsAPI().APIElectronicCreditLedger(stUserDetailsReq, ref serrormsg);

                            // Any non-blank error message counts as failure, even when a response
                            // object came back.
                            if (!string.IsNullOrWhiteSpace(serrormsg))
                            {
                                return Json(new { success = false, errormessage = serrormsg });
                            }
                        }
                    }
                    else
                    {
                        return Json(new { success = false, errormessage = serrormsg });
                    }
                }
                else
                {                    
                    return Json(new { success = false, errormessage = serrormsg });
                }

                // Reaching this line means a token was obtained and the API call set no error. The
                // response goes to the partial together with fromdt and todt, which were set at
                // the start.
                ViewBag.CreditLedgerCL = AuthTokenResponse;
                return PartialView("_CreditLedgerData");
                
            }
        }                
    }
}

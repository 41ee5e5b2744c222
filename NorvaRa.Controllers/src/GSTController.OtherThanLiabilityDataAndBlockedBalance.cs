/*
 * Two MVC actions serve the GST returns screens for liabilities other than return liability and
 * for blocked balance. GetReturnOtherthanliabAPIData checks the date range and loads the returns
 * credentials. It then requests an access token and calls the returns API. It answers with JSON
 * for errors or an OTP prompt, and otherwise renders a partial view from ViewBag.
 * ReturnBlockedbalance only prepares ViewBag for its page: API availability, multi-entity data,
 * the sub-ledger label, version and default dates. Both actions rely on the controller's shared
 * objPref, strError and business-object fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using IxlaBex.GST.BL;

namespace NorvaRa.Controllers
{
    #region GST

    public partial class GSTController : Controller
    {
        public ActionResult GetReturnOtherthanliabAPIData(int iCompId, long iFocusCDID, string tagname, int iDeptTag,string fromdt, string todt, string demid, string stayStatus, int Output)
        {
            ViewBag.fromdt = fromdt;
            ViewBag.todt = todt;

            ReturnOthliabilitiesCL resobj = new ReturnOthliabilitiesCL();

            DateTime date = DateTime.Now;
            Date strFromDate = new BL_DateTime().StringToDate(fromdt), strToDate = new BL_DateTime().StringToDate(todt);
            // Counts month boundaries and ignores days. From month 4 of one year to month 5 of the
            // next gives 12 + 5 - 4 = 13, which is rejected, while month 4 to month 4 of the next
            // year gives 12 and passes.
            int DateDiffMonths = (strToDate.Year - strFromDate.Year) * 12 + strToDate.Month - strFromDate.Month;
            // Order is checked first, so a reversed range reports the order error even though the
            // difference is already computed.
            if (strFromDate > strToDate)
            {
                return Json(new { success = false, message = "End date must be greater than or equal to start date" });
            }
            else if (DateDiffMonths > 12)
            {
                return Json(new { success = false, message = "Period selected for which the ledger/register can be viewed cannot be greater than 12 months" });
            }
            else
            {
                string err = "";
                string gstin = string.Empty;
                string uid = string.Empty;
                string statecode = string.Empty;
                // A zero iFocusCDID is rejected before any credentials lookup or API traffic.
                if (iFocusCDID == 0)
                {
                    return Json(new { success = false, message = "Error in GetReturnliabilitiesAPIData" });

                }
                // On success the ref arguments receive the GSTIN, user id and state code. On
                // failure err carries the reason, which is returned as JSON.
                bool res = new BLPreferences().GetReturnsCredentials(iCompId, iDeptTag, ref gstin, ref uid, ref statecode, ref err);

                if (res)
                {
                    ReturnsAPIPayload defData = new ReturnsAPIPayload();

                    defData.iFocusCDID = iFocusCDID;
                    defData.userid = uid;
                    defData.gstin = gstin;
                    defData.statecd = statecode;
                    defData.otp = "";
                    defData.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    // The OTP is blank and the action is OTPREQUEST, so the token call either
                    // reuses a token or signals that an OTP is needed.
                    defData.apiaction = "OTPREQUEST";
                    err = string.Empty;

                    string actoken = string.Empty;
                    // Success with a blank token means the user must supply an OTP. The client
                    // gets gstin, uid and state code to continue that step. If gd is false, no
                    // JSON error is sent and the partial view renders the empty resobj.
                    bool gd = objBLGen.GSTReturnsAPIAccessToken(defData, ref actoken, ref err);
                    if (gd)
                    {
                        if (string.IsNullOrWhiteSpace(actoken))
                            return Json(new { success = "OTP", gstin = defData.gstin, uid = defData.userid, statcd = defData.statecd });

                        defData.accesstoken = actoken;
                        if (!string.IsNullOrWhiteSpace(defData.accesstoken))
                        {

                            ReturnsAPIHeader rHeader = new ReturnsAPIHeader();
                            rHeader.accesstoken = defData.accesstoken;
                            rHeader.username = defData.userid;
                            rHeader.gstin = defData.gstin;
                            rHeader.statecd = defData.statecd;
                            rHeader.ipaddress = GSTNConstants.publicip;
                            rHeader.demid = demid;
                            // The NRTN request carries the range reformatted as dd-MM-yyyy and the
                            // caller-supplied demid and stayStatus-free header fields.
                            rHeader.action = "NRTN";

                            rHeader.fromDate = strFromDate.ToString("dd-MM-yyyy");
                            rHeader.toDate = strToDate.ToString("dd-MM-yyyy");

                                err = string.Empty;
                                resobj = new ReturnsAPI().APIGetReturnrelatedliabilitiesPart2(rHeader, out err);
                                // Any non-blank err from the API wins over partial data; resobj is
                                // only shown when err stays empty.
                                if (!string.IsNullOrWhiteSpace(err))
                                    return Json(new { success = false, message = err });

                        }
                    }
                }
                else
                {
                    return Json(new { success = false, message = err });

                }
                // The partial view reads the result from ViewBag rather than from a model.
                ViewBag.ReturnOthliabilitiesCL = resobj;
                
                return PartialView("_ReturnOthliabilitiesData");

                
            }
        }

        [HttpGet]
        public ActionResult ReturnBlockedbalance(int iCompId, int TagMasterId = 0)
        {
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            bool IsSubLedgerEnabledOnGST = false;
            string TableName = string.Empty, MasterName = string.Empty;
            int iYearId = FConvert.GetYearId(iCompId);
            string API = "Disable";
            ViewBag.SubLedger = "";

            // Later checks on iTag and iCDId depend on objPref being loaded here first.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // The API stays "Disable" unless the global switch is on and at least one credentials
            // row exists for the company's tag.
            if (!GSTNConstants.GSTReturnsAPIEnable)
            {
                API = "Disable";
            }
            else
            {
                // This company's preferences are loaded above, so this reads their iTag.
                List<ReturnsCredentials> data = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (data.Count > 0)
                {
                    API = "Enable";
                }
            }
            ViewBag.EnableAPI = API;

            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            // The session flag picks the "Lyte" or "Focusweb" version; isFocusX is set only for
            // the latter.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";

            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // The label defaults to "Sub Ledger" and is replaced by the territory trigger's master
            // name when that name is non-blank and different.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                ClsTriggersW objBLTrgD = new ClsTriggersW();
                IsSubLedgerEnabledOnGST = true;
                ViewBag.SubLedger = "Sub Ledger";
                string TrgName = objBLTrgD.GetMasterName(iCompId, (int)eTriggers.TerritoryM, ref strError);
                if (!string.IsNullOrWhiteSpace(TrgName) && TrgName != "Sub Ledger")
                    ViewBag.SubLedger = TrgName;
            }

            // Multi-entity data needs both iCDId and iTag. The first tag row supplies table and
            // master names. A null or empty list leaves TableName empty, and that empty name is
            // still passed to GetMultientitydata.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> tgList = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (tgList != null)
                {
                    if (tgList.Count() > 0)
                    {
                        TableName = tgList[0].TableName;
                        MasterName = tgList[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, TableName);
                ViewBag.lbtmultientity = MasterName;
            }
            else
            {
                // Without multi-entity, the view still gets a one-item list with id 0 and a blank
                // name, labelled "Multientity".
                clscorProducts obj = new clscorProducts();
                obj.productinfo = new List<clscorProducts>();
                obj.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = obj;
                ViewBag.lbtmultientity = "Multientity";
            }

            ViewBag.DateOptions = BindDateOptions();
            ViewBag.output = BindOutput();

            int ToYearID = objBLGen.GetAccountingYear(iCompId);


            // The accounting-year value is treated directly as an int date to form the default
            // start date.
            int iFromDate = ToYearID;
            Date fromDate = new BL_DateTime().IntToDate(iFromDate);

            // Today's date is converted through a dd/MM/yyyy string to an int date and back,
            // giving the default end date.
            int iTodate = new BL_DateTime().StringToIntDate(DateTime.Now.ToString("dd/MM/yyyy"));
            Date todate = new BL_DateTime().IntToDate(iTodate);
            ViewBag.Startdate = fromDate.ToString("dd/MM/yyyy");
            ViewBag.enddate = todate.ToString("dd/MM/yyyy");
            return View();
        }
    }

    #endregion
}

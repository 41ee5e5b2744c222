/*
 * Builds the initial GSTR2B page for one company. It loads the company's preferences first,
 * because their iTag and iCDId decide the API check, the multi-entity choices and the tag lookup.
 * The API state found here is stored in session and also controls the date options. ViewBag then
 * gets the version, the sub-ledger label, the entity list, voucher types, vendor accounts, and
 * date and output choices. The view receives a model whose result lists are all empty.
 */
using DotNet.Highcharts;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using IxlaBex.GST.BL;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Xml;
using Formatting = System.Xml.Formatting;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        [HttpGet]
        public ActionResult GSTR2B(int iCompId)
        {
            string sFocusHostName = GetValueofFocusHostName();
            // The host name is joined with the option-control endpoint path and handed to the view
            // as a single URL.
            ViewBag.sFocusHostName = sFocusHostName + "/Transactions/TransData/GetOptionControlData";
            ViewBag.iMasterTypeId = 0;
            string strGSTAPI = "Disable";
            bool bSubLedgerEnabled = false;
            ViewBag.SubLedger = "";
            ViewBag.CompId = iCompId;
            var iYearId = FConvert.GetYearId(iCompId);
            string strCDName = string.Empty, strDivName = string.Empty;
            G2BOnlineData objItem = new G2BOnlineData();
            // This must run before the credential check and the tag lookup, since both read
            // objPref.iTag.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // The API is "Enable" only when the global switch is on and at least one credential
            // exists for this company and tag; a switch that is on with zero credentials still
            // leaves "Disable".
            if (!GSTNConstants.GSTReturnsAPIEnable)
            {
                strGSTAPI = "Disable";
            }
            else
            {
                // The checks are made with the iTag of this company's preferences, loaded above.
                List<ReturnsCredentials> lstCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (lstCredentials.Count > 0)
                {
                    strGSTAPI = "Enable";
                }
            }
            // Kept in session so later requests can read the same Enable or Disable value without
            // repeating the check.
            Session["GSTAPI"] = strGSTAPI;
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            // Convert.ToBoolean returns false for a null session value, so a missing flag falls to
            // the "Focusweb" branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // The label starts as "Sub Ledger" and is replaced only by a master name that is
            // non-blank and different. bSubLedgerEnabled also changes which vendor accounts are
            // loaded further down.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId) == true)
            {
                strError = string.Empty;
                ClsTriggersW objBLCoverPageTriggers = new ClsTriggersW();
                bSubLedgerEnabled = true;
                ViewBag.SubLedger = "Sub Ledger";
                var SubLedgerName = objBLCoverPageTriggers.GetMasterName(iCompId, 50, ref strError);
                if (!string.IsNullOrWhiteSpace(SubLedgerName) && SubLedgerName != "Sub Ledger")
                {
                    ViewBag.SubLedger = SubLedgerName;
                }
            }
            // Entity data is fetched only when both iCDId and iTag are positive. The names come
            // from the first tag row and stay empty when the list is null or has no rows.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                var lstTagDetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstTagDetails != null)
                {
                    if (lstTagDetails.Count() > 0)
                    {
                        strCDName = lstTagDetails[0].TableName;
                        strDivName = lstTagDetails[0].MasterName;
                    }
                }
                ViewBag.iMasterTypeId = objPref.iTag;
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strCDName);
                ViewBag.METagName = strDivName;
            }
            else
            {
                // Without a tag, the view gets a single placeholder entry with id 0 and a blank
                // name, so the entity list is never empty.
                DradeVel.DataStructs.clscorProducts lstMultientitydata = new DradeVel.DataStructs.clscorProducts();
                lstMultientitydata.productinfo = new List<DradeVel.DataStructs.clscorProducts>();
                lstMultientitydata.productinfo.Add(new DradeVel.DataStructs.clscorProducts { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = lstMultientitydata;
                ViewBag.METagName = "Multientity";
            }
            List<IDName> lstGSTVoucherType = objBLPreferences.GetGSTRVTypes(iCompId, "GSTR2", ref strError);
            // The null-conditional keeps a null list null, and then no voucher types are set at
            // all.
            lstGSTVoucherType = lstGSTVoucherType?.OrderBy(x => x.Name).ToList();
            if (lstGSTVoucherType != null)
            {
                // ID 4865 is dropped only when the session flag is true and the product version is
                // 0. Every other path passes the full sorted list.
                if (Session["bValreNix_Version"] != null)
                {
                    if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                    {
                        BLGeneralW.UserVesrsionDetails versionDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                        if (versionDetails != null)
                        {
                            if (versionDetails.iProductVersion == 0)
                            {
                                ViewBag.Vouchertype = lstGSTVoucherType.Where(x => x.ID != 4865).ToList();
                            }
                            else
                            {
                                ViewBag.VoucherType = lstGSTVoucherType;
                            }
                        }
                        else
                        {
                            ViewBag.Vouchertype = lstGSTVoucherType;
                        }
                    }
                    else
                    {
                        ViewBag.VoucherType = lstGSTVoucherType;
                    }
                }
                else
                {
                    ViewBag.VoucherType = lstGSTVoucherType;
                }
            }
            ViewBag.GetAccountToPost = objBlWGen.GetVendorAccounts(iCompId, bSubLedgerEnabled);

            List<string> GetDateOptions = new List<string>();
            GetDateOptions.Add("Month");
            GetDateOptions.Add("Quarterly");
            // With the API disabled, only Month and Quarterly are offered.
            if (strGSTAPI == "Enable")
            {
                GetDateOptions.Add("Date Range");
            }
            ViewBag.DateOption = GetDateOptions;
            ViewBag.Output = new List<string>() { "Screen", "Excel" };

            // All seven lists start empty so the view can render before any data is fetched.
            objItem.lstMatchedData = new List<GSTR2Report>();
            objItem.lstPartialMatchedData = new List<GSTR2Report>();
            objItem.lstProbableMatchedData = new List<GSTR2Report>();
            objItem.lstMismatchedData = new List<GSTR2Report>();
            objItem.lstNotAvailableinAcctsData = new List<GSTR2Report>();
            objItem.lstAvailableinAcctsData = new List<GSTR2Report>();
            objItem.lstImportofServicesData = new List<GSTR2Report>();
            return View(objItem);
        }
    }
}

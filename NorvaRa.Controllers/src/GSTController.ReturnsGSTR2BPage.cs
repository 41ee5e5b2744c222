/*
 * Builds the GSTR-2B returns page for one company. It loads the company's preferences into the
 * shared objPref field, then decides whether the GST returns API can be used, based on a global
 * switch and stored credentials. It fills ViewBag with the sub-ledger label, multi-entity masters,
 * voucher types, vendor accounts, and the date and output choices. Preferences must load first,
 * because the credential, tag and edition steps all read objPref. The returned model carries seven
 * report lists, all empty.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using Focus.GSTN.API.Models;
using NorvaRa.Models;
using IxlaBex.GST.BL;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using PagedList;
using QRCoder;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// TagMasterId defaults to 0 and is only handed to the view through ViewBag.
        /// </summary>
        public ActionResult ReturnsGSTR2B(int iCompId, int TagMasterId = 0)
        {
            ViewBag.SubLedger = "";
            ViewBag.CompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            int iYearId = FConvert.GetYearId(iCompId);
            string strTable = string.Empty;
            string strMasterName = string.Empty;
            G2BOnlineData GSTR2BOnlineData = new G2BOnlineData();
            string EnableAPI = "Disable";
            bool isSubLedger = false;
            // The result goes into the class-level objPref field, and any error text goes into the
            // shared strError field.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                EnableAPI = "Disable";
            }
            else
            {
                // Credentials are looked up with the iTag of this company's preferences, loaded
                // above.
                List<ReturnsCredentials> objCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                // Any returned credential row turns the API on, whatever its contents.
                if (objCredentials.Count > 0)
                {
                    EnableAPI = "Enable";
                }
            }
            ViewBag.EnableAPI = EnableAPI;
            if(objPref.iTag > 0)
                ViewBag.Multientity = "Show";
            // Convert.ToBoolean returns false for a missing session value, so a session without
            // this flag takes the Focusweb branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                ViewBag.Version = "Lyte";
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = String.Empty;
                ClsTriggersW objTriggers = new ClsTriggersW();
                isSubLedger = true;
                ViewBag.SubLedger = "Sub Ledger";
                // The configured name for master 50 replaces the default label only when it is
                // non-blank and differs from "Sub Ledger".
                String strMasterName2 = objTriggers.GetMasterName(iCompId, 50, ref strError);
                if (!string.IsNullOrWhiteSpace(strMasterName2) && strMasterName2 != "Sub Ledger")
                    ViewBag.SubLedger = strMasterName2;
            }
            // The tag-based lookup needs both iCDId and iTag to be positive. Only the first tag
            // row supplies the table and master name. If no rows come back, strTable stays empty
            // and is still passed on.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> Tagdetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (Tagdetails != null)
                {
                    if (Tagdetails.Count() > 0)
                    {
                        strTable = Tagdetails[0].TableName;
                        strMasterName = Tagdetails[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strTable);
                ViewBag.lbtmultientity = strMasterName;
            }
            else
            {
                // Without tags, the view gets a one-item list holding id 0 and an empty name,
                // labelled "Multientity".
                DradeVel.DataStructs.clscorProducts clsproduct = new DradeVel.DataStructs.clscorProducts();
                clsproduct.productinfo = new List<DradeVel.DataStructs.clscorProducts>();
                clsproduct.productinfo.Add(new DradeVel.DataStructs.clscorProducts { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = clsproduct;
                ViewBag.lbtmultientity = "Multientity";
            }

            List<IDName> voucher = objBLPreferences.GetGSTRVTypes(iCompId, "GSTR2", ref strError);
            voucher = voucher.OrderBy(x => x.Name).ToList();
            if (voucher != null)
            {
                // The edition check is repeated here, and the product version is read only for the
                // Lyte edition.
                if (Session["bValreNix_Version"] != null && Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    BLGeneralW.UserVesrsionDetails userDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                    if (userDetails != null)
                    {
                        // With product version 0, the voucher type with ID 4865 is left out.
                        // ViewDataDictionary keys are case-insensitive, so "Vouchertype" and
                        // "VoucherType" set the same entry.
                        if (userDetails.iProductVersion == 0)
                        {
                            ViewBag.Vouchertype = voucher.Where(x => x.ID != 4865).ToList();
                        }
                        else
                        {
                            ViewBag.VoucherType = voucher;
                        }
                    }
                    else
                    {
                        ViewBag.Vouchertype = voucher;
                    }

                }
                else
                {
                    ViewBag.VoucherType = voucher;
                }

            }

            // The sub-ledger flag set above changes which vendor accounts are offered for posting.
            ViewBag.GetAccountToPost = objBlWGen.GetVendorAccounts(iCompId, isSubLedger);
            List<string> dateOption = new List<string>();
            dateOption.Add("Month");
            dateOption.Add("Quarterly");
            // "Date Range" is added after Month and Quarterly only when the API is enabled. For
            // example, a company with credentials sees three options, and one without sees two.
            if (EnableAPI == "Enable")
            {
                dateOption.Add("Date Range");
            }
            ViewBag.DateOption = dateOption;
            ViewBag.Output = new List<string> { "Screen", "Excel" };

            // Every result list starts empty, so the page first shows no rows until a report is
            // run.
            GSTR2BOnlineData.lstMatchedData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstPartialMatchedData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstProbableMatchedData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstMismatchedData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstNotAvailableinAcctsData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstAvailableinAcctsData = new List<GSTR2Report>();
            GSTR2BOnlineData.lstImportofServicesData = new List<GSTR2Report>();
            return View(GSTR2BOnlineData);
        }
    }
}

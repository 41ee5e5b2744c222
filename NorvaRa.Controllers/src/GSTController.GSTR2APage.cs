/*
 * Prepares the GSTR2A page on a GET request, before any return data is loaded. It reads the
 * company's preferences first, because their iTag and iCDId values decide whether GST API
 * credentials are checked, whether the multi-entity dropdown is filled from tag data and which
 * master table it reads. It then fills ViewBag with the page's lookup lists and sub-ledger
 * caption, stores the API status in Session, and returns the view with an empty G2OnlineData
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using NorvaRa.Controllers;
using System.Data;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.WebControls;
using FControls;
using PagedList;
using System.Web;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Security.Policy;
using ClosedXML.Excel;
using TelsaRix.Schema;
using System.IO.Compression;
using DradeVel.Help;
using IxlaBex.GST.BL;
using Focus.Common.DataStructs;
using System.Web.Configuration;
using QRCoder;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Runs when the page is opened; iCompId picks the company for every preference and lookup
        /// call below.
        /// </summary>
        [HttpGet]
        public ActionResult GSTR2A(int iCompId)
        {

            string sFocusHostName = GetValueofFocusHostName();

            // The host name prefix turns the relative path into an absolute URL that the page can
            // call to create or edit a master.
            ViewBag.SetOptionControlData = sFocusHostName + "/Transactions/TransData/GetOptionControlData"; //This is used to create/Edit Master

            ViewBag.iMasterTypeId = 0; //This is used for add/Edit GSTIN in MultiEntity dropdown in html

            Boolean isSubLedger = false;

            string sMasterTable = string.Empty, sMasterType = string.Empty;

            ViewBag.SubLedger = "";
            ViewBag.iCompId = iCompId;
            // The status stays "Disable" unless the API switch is on and the company has at least
            // one returns credential for its tag.
            String GSTStatus = "Disable";
            //Preferences
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, DradeVel.BL.GetiYearID.iYearID, ref strError);
            if (Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable)
            {
                List<ReturnsCredentials> lstGSTNCredentials = objBLPreferences.GetReturnsCredentials(iCompId,objPref.iTag, ref strError);
                if (lstGSTNCredentials.Count > 0)
                {
                    GSTStatus = "Enable";
                }
            }
            else
            {
                GSTStatus = "Disable";
            }
            // Kept in Session so later requests in the same session can read the API status
            // without checking the credentials again.
            Session["GSTAPI"] = GSTStatus;

            // ViewBag.Multientity is set only when a tag is configured, so the view sees null
            // otherwise.
            if (objPref.iTag > 0)
                ViewBag.Multientity = "Show";

            // Convert.ToBoolean returns false for a missing (null) Session value, so a session
            // without the flag takes the Focusweb branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);

            }

            // When the sub ledger is on, isSubLedger is set to true and later passed to
            // GetVendorAccounts. The caption stays "Sub Ledger" unless the name for master 50 is
            // non-blank and different.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                ClsTriggersW objTriggers = new ClsTriggersW();
                isSubLedger = true;
                ViewBag.SubLedger = "Sub Ledger";
                string sSubLedgerName = objTriggers.GetMasterName(iCompId, 50, ref strError);
                if (!string.IsNullOrWhiteSpace(sSubLedgerName) && sSubLedgerName != "Sub Ledger")
                {
                    ViewBag.SubLedger = sSubLedgerName;
                }
            }

            // Multi-entity data is loaded only when both iCDId and iTag are positive. If no tag
            // rows come back, sMasterTable stays empty when it is passed to GetMultientitydata.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> lstTags = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstTags != null)
                {
                    if (lstTags.Count() > 0)
                    {
                        sMasterTable = lstTags[0].TableName;
                        sMasterType = lstTags[0].MasterName;
                    }
                }
                ViewBag.iMasterTypeId = objPref.iTag;
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sMasterTable);
                ViewBag.lbtmultientity = sMasterType;
            }
            else
            {
                // Without multi-entity, the dropdown gets a single blank entry with id 0, so the
                // view still has a list to bind.
                DradeVel.DataStructs.clscorProducts result = new DradeVel.DataStructs.clscorProducts();
                result.productinfo = new List<DradeVel.DataStructs.clscorProducts>();
                result.productinfo.Add(new DradeVel.DataStructs.clscorProducts
                {
                    iMasterId = 0,
                    sName = "",
                }); ;
                ViewBag.Multientitydata = result;
                ViewBag.lbtmultientity = "Multientity";
            }

            ViewBag.DateMonth = objBlWGen.BindcmbMonth(iCompId);

            //CNDN Months
            List<IDName> lstCNDN1 = this.BindCNDNMonths(iCompId);
            ViewBag.FromPeriod = lstCNDN1;

            // BindCNDNMonths is called a second time so the To-period dropdown gets its own list.
            List<IDName> lstCNDN2 = this.BindCNDNMonths(iCompId);
            ViewBag.ToPeriod = lstCNDN2;

            //VoucherType
            string sVouchertype = "GSTR2";
            List<IDName> lstGSTRVType = objBLPreferences.GetGSTRVTypes(iCompId, sVouchertype, ref strError);
            // Sorts the voucher types alphabetically by name before they reach the dropdown.
            lstGSTRVType = lstGSTRVType.OrderBy(x => x.Name).ToList();



            if (lstGSTRVType != null)
            {
                // ViewBag keys "Vouchertype" and "VoucherType" differ only in case. ViewData
                // ignores case in its keys, so both names write the same entry.
                if (Session["bValreNix_Version"] != null && Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                {
                    BLGeneralW.UserVesrsionDetails objIxlaBex = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                    if (objIxlaBex != null)
                    {
                        // When the product version is 0, voucher type 4865 is left out. If no
                        // version details are returned, the full list is used.
                        if (objIxlaBex.iProductVersion == 0)
                        {
                            ViewBag.Vouchertype = lstGSTRVType.Where(x => x.ID != 4865).ToList();
                        }
                        else
                        {
                            ViewBag.VoucherType = lstGSTRVType;
                        }
                    }
                    else
                    {
                        ViewBag.Vouchertype = lstGSTRVType;
                    }
                }
                else
                {
                    ViewBag.VoucherType = lstGSTRVType;
                }
            }
                       
           

            //Acount To Post
            ViewBag.GetAccountToPost = objBlWGen.GetVendorAccounts(iCompId, isSubLedger);

            //Products
            ViewBag.GetProduct = objBlWGen.GetProducts(iCompId);

            //Type Of Purchase
            ViewBag.TypeofPurchase = objBlWGen.BindTypeofPurchase();

            // Every list starts out empty, so the view can loop over the model before any GSTR2A
            // data has been fetched.
            G2OnlineData objG2OnlineData = new G2OnlineData();
            objG2OnlineData.lstMatchedData = new List<GSTR2Report>();
            objG2OnlineData.lstMismatchedData = new List<GSTR2Report>();
            objG2OnlineData.lstDNAData = new List<GSTR2Report>();
            objG2OnlineData.lstDAAData = new List<GSTR2Report>();
            objG2OnlineData.lstFIMPCDData = new List<GSTR2Report>();

            objG2OnlineData.lstG2ITCReversal = new List<GSTR2Report>();
            objG2OnlineData.lstG2Nil = new List<GSTR2Report>();
            objG2OnlineData.lstRCUR = new List<GSTR2Report>();
            objG2OnlineData.lstG2AP = new List<GSTR2Report>();
            objG2OnlineData.lstG2APATj = new List<GSTR2Report>();
            objG2OnlineData.lstG2ITCReversal = new List<GSTR2Report>();
            objG2OnlineData.lstMetric = new List<GSTMetrics>();
            // Returns the default view for this action, with the empty model.
            return View(objG2OnlineData);
        }
    }
}

/*
 * Builds the GSTR-2B unreconcile filter page. It reads the company's GST preferences and session
 * flags, then fills ViewBag with the version, the sub-ledger label, multi-entity tag data, GSTR2
 * voucher types, vendor accounts, and the date and output options. It returns an empty G2BITC
 * model. Preferences are loaded first because they drive both the multi-entity block and the
 * FocusX flag. Sub-ledger enablement sets the ledger label and is passed to the vendor account
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using FControls;
using IxlaBex.GST.BL;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR-2B

        public ActionResult GSTR2BUnreconcile(int iCompId)
        {

            // The host name is joined with a fixed path to form the URL that the page's option
            // controls call.
            string checksettings = GetValueofFocusHostName();
            ViewBag.sFocusHostName = checksettings + "/Transactions/TransData/GetOptionControlData";
            ViewBag.iMasterTypeId = 0; // To get all masters in the generalselect control.
            bool AllowSubLeadger = false;
            ViewBag.SubLedger = "";
            ViewBag.CompId = iCompId;
            // The year id and company id together select which GST preferences record is read.
            int Yr = FConvert.GetYearId(iCompId);
            string Multientity = string.Empty;
            string Fetchdata = string.Empty;
            GSTPreferences objGSTPref = objBLPreferences.GetPreferencesDetails(iCompId, Yr, ref strError);
            // A positive iTag only shows the multi-entity control here; its data is loaded further
            // down, and only when iCDId is also positive.
            if (objGSTPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            // The session flag picks the version label, and IsFocusX is evaluated only in the
            // non-Lyte branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objGSTPref);
            }
            // The label defaults to "Sub Ledger" and is replaced by the name returned for master
            // 50 unless that name is blank or already "Sub Ledger".
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                var objcom = new ClsTriggersW();
                AllowSubLeadger = true;
                ViewBag.SubLedger = "Sub Ledger";
                var MasterName = objcom.GetMasterName(iCompId, 50, ref strError);
                if (string.IsNullOrWhiteSpace(MasterName) || MasterName == "Sub Ledger")
                { }
                else
                    ViewBag.SubLedger = MasterName;
            }

            // Only the first tag row is used: its TableName selects the multi-entity data and its
            // MasterName becomes the caption. With no rows, Fetchdata stays empty.
            if (objGSTPref.iCDId > 0 && objGSTPref.iTag > 0)
            {
                List<TagDetails> objtagdata = objBLPreferences.GetTagsData(iCompId, objGSTPref.iTag, ref strError);
                if (objtagdata != null)
                {
                    if (objtagdata.Count() > 0)
                    { Fetchdata = objtagdata[0].TableName; Multientity = objtagdata[0].MasterName; }
                }
                ViewBag.iMasterTypeId = objGSTPref.iTag;

                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, Fetchdata);
                ViewBag.METagName = Multientity;
            }
            else
            {
                // Without multi-entity, the view still gets a list holding one placeholder entry
                // with id 0 and a blank name.
                clscorProducts objclscorProducts = new clscorProducts();
                objclscorProducts.productinfo = new List<clscorProducts>();
                objclscorProducts.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = objclscorProducts;
                ViewBag.METagName = "Multientity";
            }
            List<IDName> GSTRVTypesList = objBLPreferences.GetGSTRVTypes(iCompId, "GSTR2", ref strError);
            GSTRVTypesList = GSTRVTypesList.OrderBy(x => x.Name).ToList();


            if (GSTRVTypesList != null)
            {
                // In the Lyte version, when GET_ProductVersion_GSTIN reports product version 0,
                // voucher type 4865 is removed; otherwise the whole sorted list is used.
                if ((Session["bValreNix_Version"] != null) && (Convert.ToBoolean(Session["bValreNix_Version"])))
                {
                    var objData = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                    if (objData != null)
                    {
                        if (objData.iProductVersion == 0)
                        {
                            ViewBag.Vouchertype = GSTRVTypesList.Where(x => (x.ID != 4865)).ToList();
                        }
                        else
                            ViewBag.VoucherType = GSTRVTypesList;
                    }
                    else
                        ViewBag.Vouchertype = GSTRVTypesList;

                }
                else
                    ViewBag.VoucherType = GSTRVTypesList;

            }

            ViewBag.GetAccountToPost = objBlWGen.GetVendorAccounts(iCompId, AllowSubLeadger);

            List<string> Datelist = new List<string>();
            Datelist.Add("As on date");
            Datelist.Add("Date Range");
            ViewBag.DateOption = Datelist;

            ViewBag.Output = new List<string> { "Screen", "Excel" };
            // Both dates default to today in dd/MM/yyyy format, so the initial range is a single
            // day.
            ViewBag.StartDate = DateTime.Now.ToString("dd/MM/yyyy");
            ViewBag.EndDate = DateTime.Now.ToString("dd/MM/yyyy");
            // FocusData starts empty, so the page renders before any report rows are fetched.
            G2BITC objViewModel = new G2BITC();
            objViewModel.FocusData = new List<GSTR2Report>();
            return View(objViewModel);

        }

        #endregion
    }
}

/*
 * Prepares the entry screen of the GSTR-2B unreconciled report for one company. The action reads
 * GST preferences and session flags, fills the ViewBag with the lookup lists the view's filters
 * draw from, and returns the view bound to a result model. The steps run in a set order:
 * sub-ledger detection comes first because its flag decides how vendor accounts are fetched near
 * the end. No report rows are loaded here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using IxlaBex.GST.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.Help;
using System.Data;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using ClosedXML.Excel;
using System.Web.UI.WebControls;
using DocumentFormat.OpenXml;
using BarcodeLib;
using QRCoder;
using System.IO.Compression;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using FControls;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR2
        /// <summary>
        /// TagMasterId defaults to 0 and is only passed through to the view, while iCompId drives
        /// every lookup below.
        /// </summary>
        public ActionResult ReturnsGSTR2BUnreco(int iCompId, int TagMasterId = 0)
        {
            bool bSubLedgerOption = false;
            ViewBag.SubLedger = "";
            ViewBag.CompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            int IYearId = FConvert.GetYearId(iCompId);
            string sTableName = string.Empty;
            string sMasterName = string.Empty;
            GSTPreferences objGSTPre = objBLPreferences.GetPreferencesDetails(iCompId, DradeVel.BL.GetiYearID.iYearID, ref strError);
            // A positive iTag in the preferences marks multi-entity tagging, and
            // ViewBag.Multientity stays unset otherwise.
            if (objGSTPre.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            // A missing session value converts to false, so the Focusweb branch runs when the flag
            // was never set.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objGSTPre);
            }

            //----------For SubLedger---------
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = string.Empty;
                DradeVel.IXVEBEX.ClsTriggersW oclsTriggersW = new DradeVel.IXVEBEX.ClsTriggersW();
                bSubLedgerOption = true;
                ViewBag.SubLedger = "Sub Ledger";
                string sLedgerName = oclsTriggersW.GetMasterName(iCompId, 50, ref strError);//Sub ledger (50)
                // The view label keeps the default "Sub Ledger" when the lookup returns blank or
                // that same text, and takes the master's own name otherwise.
                if (string.IsNullOrWhiteSpace(sLedgerName) == false)
                {
                    if (sLedgerName != "Sub Ledger")
                        ViewBag.SubLedger = sLedgerName;
                }
            }
            // Both a positive iCDId and a positive tag are needed here. Only the first tag's table
            // and master name are used, and if the tag list is null or empty, GetMultientitydata
            // is called with an empty table name.
            if (objGSTPre.iCDId > 0 && objGSTPre.iTag > 0)
            {
                List<TagDetails> liGSTRTags = objBLPreferences.GetTagsData(iCompId, objGSTPre.iTag, ref strError);
                if (liGSTRTags != null)
                {
                    if (liGSTRTags.Count() > 0)
                    {
                        sTableName = liGSTRTags[0].TableName;
                        sMasterName = liGSTRTags[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sTableName);
                ViewBag.lbtmultientity = sMasterName;
            }
            else
            {
                // Without multi-entity setup the view still gets a one-item list with id 0 and a
                // blank name, giving the entity dropdown a single blank entry.
                clscorProducts objprod = new clscorProducts();
                objprod.productinfo = new List<clscorProducts>();
                objprod.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = objprod;
                ViewBag.lbtmultientity = "Multientity";
            }

            List<IDName> objGSTRVTypes = objBLPreferences.GetGSTRVTypes(iCompId, "GSTR2", ref strError);
            // The null-conditional keeps a null result null, and sorting by name fixes the
            // dropdown order. When the list is null, no voucher-type entry is set at all.
            objGSTRVTypes = objGSTRVTypes?.OrderBy(x => x.Name).ToList();
            if (objGSTRVTypes != null)
            {

                // Under the Lyte session flag, product version 0 drops type 4865 from the list,
                // while any other version, or missing version details, keeps the full sorted list.
                if (Session["bValreNix_Version"] != null && Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    IxlaBex.GST.BL.BLGeneralW.UserVesrsionDetails oUserVesrsionDetails;
                    oUserVesrsionDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompId);
                    if (oUserVesrsionDetails != null)
                    {
                        if (oUserVesrsionDetails.iProductVersion == 0)
                        {
                            ViewBag.Vouchertype = objGSTRVTypes.Where(x => !(x.ID == 4865)).ToList();
                        }
                        else
                        {
                            ViewBag.VoucherType = objGSTRVTypes;
                        }

                    }
                    else
                    {

                        ViewBag.Vouchertype = objGSTRVTypes;
                    }
                }
                else
                {
                    ViewBag.VoucherType = objGSTRVTypes;
                }


            }

            // bSubLedgerOption, set by the sub-ledger check above, decides whether vendor accounts
            // are fetched with the sub-ledger option.
            List<DradeVel.DataStructs.AccountTopost> objVendorAccounts = objBlWGen.GetVendorAccounts(iCompId, bSubLedgerOption);
            ViewBag.GetAccountToPost = objVendorAccounts;
            List<string> objDateOption = new List<string>();
            objDateOption.Add("As on date");
            objDateOption.Add("Date Range");
            ViewBag.DateOption = objDateOption;

            List<string> objListOutput = new List<string>();
            objListOutput.Add("Screen");
            objListOutput.Add("Excel");
            ViewBag.Output = objListOutput;
            // Both dates default to the server's current day in dd/MM/yyyy form.
            ViewBag.StartDate = DateTime.Now.ToString("dd/MM/yyyy");
            ViewBag.EndDate = DateTime.Now.ToString("dd/MM/yyyy");
            // The model starts with an empty FocusData list so the view can render before any
            // report is run.
            G2BITC objG2BITC = new G2BITC();
            objG2BITC.FocusData = new List<GSTR2Report>();
            return View(objG2BITC);


        }
        #endregion
    }
}

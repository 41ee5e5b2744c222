/*
 * Prepares the GST returns cash ledger page by filling ViewBag and returning the default view. It
 * loads the company's preferences into the shared objPref field first, because the API switch,
 * multi-entity, version and sub-ledger steps all read it. The date range it sets runs from the
 * accounting year start to today.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Get the details for return's cash ledger
        /// </summary>
        [HttpGet]
        public ActionResult ReturnsCashLedger(int iCompId, int TagMasterId = 0)
        {
            // The company and tag ids are passed back to the view so the page can send them with
            // its later requests.
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            bool bSubLedgerEnabled = false;
            string sTableName = string.Empty;
            string sMasterName = string.Empty;
            #region Cashledger

            int iYearID = FConvert.GetYearId(iCompId);
            // Determines whether the GST Returns API is Enabled or Disabled in Preferences
            string EnableAPI = "Disable";
            ViewBag.SubLedger = "";
            // The result goes into the controller field objPref, and any error message is written
            // to the shared strError through ref.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            #region GSTN API
            // The API is reported as "Enable" only when the global switch is on and at least one
            // credentials record exists for this company and tag; every other case stays
            // "Disable".
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                EnableAPI = "Disable";
            }
            else
            {
                List<ReturnsCredentials> returnsCredentialslist = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (returnsCredentialslist.Count > 0)
                {
                    EnableAPI = "Enable";
                }
            }
            ViewBag.EnableAPI = EnableAPI;

            #endregion

            // Multientity is set only for a positive tag, so otherwise the view sees it as unset.
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }

            // A missing session entry converts to false, so that case is treated as "Focusweb".
            if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                ViewBag.Version = "Lyte";
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }

            // The label defaults to "Sub Ledger" and is replaced by the company's own master name
            // when that name is non-blank and different.
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                strError = "";
                ClsTriggersW objclstrigersforp = new ClsTriggersW();

                bSubLedgerEnabled = true;
                ViewBag.SubLedger = "Sub Ledger";
                string strsubledcerp = objclstrigersforp.GetMasterName(iCompId, (int)MasterType.SubLedger, ref strError);

                if (!string.IsNullOrWhiteSpace(strsubledcerp) && strsubledcerp != "Sub Ledger")
                {
                    ViewBag.SubLedger = strsubledcerp;
                }
            }

            // Only the first tag row supplies the table and master names; with no rows, an empty
            // table name is passed to GetMultientitydata.
            if(objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> Tagdetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if(Tagdetails!=null)
                {
                    if(Tagdetails.Count()>0)
                    {
                        sTableName = Tagdetails[0].TableName;
                        sMasterName = Tagdetails[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sTableName);
                ViewBag.lbtmultientity = sMasterName;
            }
            else
            {
                // Without a configured tag, the view gets a single placeholder entry (id 0, empty
                // name), so the selector has one item and the generic "Multientity" label.
                clscorProducts productdtl = new clscorProducts();
                productdtl.productinfo = new List<clscorProducts>();
                productdtl.productinfo.Add(new clscorProducts {
                    iMasterId = 0,
                    sName = "",
                });
                ViewBag.Multientitydata = productdtl;
                ViewBag.lbtmultientity = "Multientity";
            }


            #endregion

            ViewBag.DateOptions = BindDateOptions();
            ViewBag.output = BindOutput();

            int iAccountingYear = objBLGen.GetAccountingYear(iCompId); ;
            int IAccountsStart = iAccountingYear;
            BL_DateTime objDateTime = new BL_DateTime();
            Date StartDate = objDateTime.IntToDate(IAccountsStart);

            // Today's date is taken through the same string-to-int conversion as stored dates, so
            // both range ends share BL_DateTime's encoding.
            int endDate = objDateTime.StringToIntDate(DateTime.Now.ToString("dd/MM/yyyy"));
            Date EndDate = objDateTime.IntToDate(endDate);

            // Both ends of the default range reach the view as dd/MM/yyyy strings.
            ViewBag.Startdate = StartDate.ToString("dd/MM/yyyy");
            ViewBag.enddate = EndDate.ToString("dd/MM/yyyy");

            return View();
        }
    }
}

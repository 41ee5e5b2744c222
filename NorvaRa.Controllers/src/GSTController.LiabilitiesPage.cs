/*
 * Builds the GST return liabilities page by filling ViewBag with the company and tag ids, whether
 * the returns API can be used, the edition flags, the sub-ledger label, the multi-entity choices,
 * date and output options, and a default date range. Preferences are loaded first because the API
 * check, the multi-entity branch and IsFocusX all read objPref. The default range runs from the
 * accounting-year start to today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.Common.DataStructs;
using IxlaBex.GST.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        #region  Returnliabilities

        [HttpGet]
        public ActionResult Returnliabilities(int iCompId, int TagMasterId = 0)
        {
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            bool isSubLedger = false;
            string strTableName = string.Empty,  strMasterName = string.Empty;
            int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
            ViewBag.SubLedger = "";


            string strChk = "Disable";

            // objPref is a controller member loaded with GetiYearID.iYearID, and strError is
            // passed by ref to collect any error text.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            if (Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable == false)
            {
                strChk = "Disable";
            }
            else
            {
                // Credentials are looked up only when returns API access is switched on globally;
                // one stored credential for the preference tag is enough to set "Enable",
                // otherwise the flag stays "Disable".
                var lstCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (lstCredentials.Count > 0)
                {
                    strChk = "Enable";
                }
            }
            ViewBag.EnableAPI = strChk;
          
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            // The session flag picks the Lyte edition; isFocusX is set only for the other edition.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            
            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                // strError is cleared so it holds only what GetMasterName reports.
                strError = string.Empty;
                ClsTriggersW ObjTriggers = new ClsTriggersW();
                isSubLedger = true;
                ViewBag.SubLedger = "Sub Ledger";
                // The name of master 50 replaces the default "Sub Ledger" label only when it is
                // not blank and differs from that label.
                string strSubLedger = ObjTriggers.GetMasterName(iCompId, 50, ref strError);
                if (!String.IsNullOrWhiteSpace(strSubLedger) && strSubLedger != "Sub Ledger")
                    ViewBag.SubLedger = strSubLedger;
            }

            // Multi-entity data needs both a CD id and a tag. The first tag record supplies the
            // table and label, and if the list is null or empty an empty table name is still
            // passed on.
            if ((objPref.iCDId > 0) && (objPref.iTag > 0))
            {
                List<TagDetails> lstGetTagDetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstGetTagDetails != null)
                {
                    if (lstGetTagDetails.Count() > 0)
                    {
                        strTableName = lstGetTagDetails[0].TableName;
                        strMasterName = lstGetTagDetails[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strTableName);
                ViewBag.lbtmultientity = strMasterName;
            }
            else
            {
                // Without multi-entity, the view gets a single blank entry with id 0 under the
                // label "Multientity".
                clscorProducts clssource = new clscorProducts();
                clssource.productinfo = new List<clscorProducts>();
                clssource.productinfo.Add(new clscorProducts { iMasterId = 0, sName = "", });
                ViewBag.Multientitydata = clssource;
                ViewBag.lbtmultientity = "Multientity";
            }
            ViewBag.DateOptions = BindDateOptions();
            ViewBag.output = BindOutput();

            int yearstart = objBLGen.GetAccountingYear(iCompId);
            int date = yearstart;
            Date dtStartDate = new BL_DateTime().IntToDate(date);
            // Today is formatted as dd/MM/yyyy and parsed back to an int date, so both ends of the
            // range go through the same IntToDate conversion.
            int enddate = new BL_DateTime().StringToIntDate(DateTime.Now.ToString("dd/MM/yyyy")); ;
            Date dtEndDate = new BL_DateTime().IntToDate(enddate);
            ViewBag.Startdate = dtStartDate.ToString("dd/MM/yyyy");
            ViewBag.enddate = dtEndDate.ToString("dd/MM/yyyy");

            return View();
        }
        #endregion
    }
}

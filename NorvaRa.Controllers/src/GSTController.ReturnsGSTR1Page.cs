/*
 * Prepares the GSTR1 returns page for one company. It loads the preferences for the company's
 * current year, decides whether the returns API is enabled, and fills the multientity list or a
 * single blank placeholder. It then sets the version label and builds the period and output
 * choices before returning the view. Two helpers return fixed-length lists of default metrics
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using Focus.GSTN.API;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region.View Returns GSTR1..
        //GET GSTR1
        public ActionResult ReturnsGSTR1(int iCompId, int TagMasterId = 0)
        {
            ViewBag.iCompId = iCompId;
            bool isSubCompany = false;
            string TableName = string.Empty;
            string SubLedgerName = string.Empty;
            int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
            string bEnableAPI = "Disable";
            ViewBag.SubLedger = "";
            ViewBag.TagMasterId = TagMasterId;
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strError);
            // The API is marked enabled only when the global switch is on and at least one returns
            // credential exists for this company and preference tag.
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                bEnableAPI = "Disable";
            }
            else
            {
                List<ReturnsCredentials> objCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (objCredentials.Count > 0)
                {
                    bEnableAPI = "Enable";
                }
            }

            ViewBag.EnableAPI = bEnableAPI;
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }
            //Multientity
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                // Only the first tag row supplies the table and label. If the data is null or
                // empty, an empty table name is passed to GetMultientitydata.
                var Data = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (Data != null)
                {
                    if (Data.Count() > 0)
                    {
                        TableName = Data[0].TableName;
                        SubLedgerName = Data[0].MasterName;
                    }
                }

                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, TableName); //For list of Multientity
                ViewBag.lbtmultientity = SubLedgerName;
            }
            else
            {
                // Without a multientity setup, the view gets one entry with id 0 and an empty
                // name, labelled "Multientity".
                clscorProducts ObjSubledger = new clscorProducts();
                ObjSubledger.productinfo = new List<clscorProducts>();
                ObjSubledger.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = ObjSubledger;
                ViewBag.lbtmultientity = "Multientity";
            }
            //Get version Detail
            if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
            {
                // A missing session value converts to false, so it falls through to "Rentaza",
                // which also sets the IsFocusX flag.
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Rentaza";
                ViewBag.isFocusX = IsFocusX(objPref);

            }
            // "-1" is passed as the tag unless both iCDId and iTag are positive, matching the
            // multientity condition above.
            string sTag = "-1";
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                sTag = objPref.iTag.ToString();
            }
            // A true result limits the choices to "Month"; false also offers "Quarterly".
            bool isQuaterly= new BL_General().AggregateTurnoverLY(iCompId, sTag, TagMasterId);
            List<string> _DateOption = new List<string>();
            _DateOption.Add("Month");
            if (!isQuaterly)
            {
                _DateOption.Add("Quarterly");
            }
            ViewBag.DateOption = _DateOption;
            ViewBag.Output = new List<string>() { "Screen", "Excel" };
            ViewBag.FileGSTR1API = false;
            return View();
        }
        //GET SALES METRICS
        public List<GSTSalesMetrics> GetEmptySalesMetrics()
        {
            List<GSTSalesMetrics> retDet = new List<GSTSalesMetrics>();

            // One instance is added five times, so every entry refers to the same object and a
            // change through one shows in all.
            GSTSalesMetrics objDet = new GSTSalesMetrics();
            retDet.Add(objDet);
            retDet.Add(objDet);
            retDet.Add(objDet);
            retDet.Add(objDet);
            retDet.Add(objDet);
            return retDet;
        }
        public List<GSTMetrics> GetEmptyGSTMetrics()
        {
            List<GSTMetrics> retDet = new List<GSTMetrics>();

            // As above, both entries are the same GSTMetrics object.
            GSTMetrics objDet = new GSTMetrics();
            retDet.Add(objDet);
            retDet.Add(objDet);
            return retDet;
        }
        #endregion
    }
}

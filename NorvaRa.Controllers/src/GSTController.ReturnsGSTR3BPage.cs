/*
 * Prepares the GSTR-3B returns page for a company. It loads that company's preferences for the
 * current year and uses them to set view flags: whether the returns API is enabled, the
 * multi-entity selector and its options, the product version, and the period choices. It then
 * returns an empty G3BData model so that the view can render before any return data is fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System.IO.Compression;
using System.Web.UI.HtmlControls;
using DradeVel.IXVEBEX;
using DocumentFormat.OpenXml.Drawing.Charts;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using IxlaBex.GST.BL;
using Focus.GSTN.API;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GST3B
        public ActionResult ReturnsGSTR3B(int iCompId, int TagMasterId = 0)
        {
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            string sEntityTableName = string.Empty;
            string sEntityMasterName = string.Empty;
            // Starts as "Disable" and becomes "Enable" only when the global API switch is on and
            // at least one credential exists for this company and tag.
            var EnableAPI = "Disable";

            // Everything below reads objPref as loaded here for the current year.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            if (!GSTNConstants.GSTReturnsAPIEnable)
            {
                EnableAPI = "Disable";
            }
            else
            {
                // Uses objPref.iTag from this company's preferences, loaded above.
                List<ReturnsCredentials> lstReturnsCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (lstReturnsCredentials.Count > 0) 
                {
                    EnableAPI = "Enable";
                }
               
            }
            ViewBag.EnableAPI = EnableAPI;
            var iYearID = GetiYearID.iYearID;

            // The multi-entity section is shown whenever iTag is positive, even when iCDId is zero
            // and the branch at 57 falls back to the placeholder list.
            if (objPref.iTag > 0)
            { ViewBag.Multientity = "Show"; }
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                ViewBag.Version = "Lyte";
            else
            { ViewBag.Version = "Focusweb"; ViewBag.isFocusX = IsFocusX(objPref); }
            ViewBag.Querterly = "hide";           
            // Entity options are loaded only when both iCDId and iTag are positive. If the tag
            // list is null or empty, both names stay empty strings and are still passed to
            // GetMultientitydata.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<DradeVel.DataStructs.TagDetails> objTag = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (objTag != null)
                {
                    if (objTag.Count() > 0)
                    {
                        sEntityTableName = objTag[0].TableName;
                        sEntityMasterName = objTag[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sEntityTableName);
                ViewBag.lbtmultientity = sEntityMasterName;
            }
            else
            {
                // This fallback gives the view a single entry with iMasterId 0 and an empty name,
                // so the selector always has data to bind.
                clscorProducts clist = new clscorProducts();
                clist.productinfo = new List<clscorProducts>();
                clist.productinfo.Add(new clscorProducts { iMasterId = 0, sName = "" });

                ViewBag.Multientitydata = clist;
                ViewBag.lbtmultientity = "Multientity";
            }
            List<string> obJList = new List<string>();
            obJList.Add("Month");
            var strTagId = "-1";
            // The same condition as at 57 applies here. For example, iCDId 0 with iTag 5 leaves
            // strTagId as "-1".
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                strTagId = objPref.iTag.ToString();
            }
            bool bIsTurnOver = new BL_General().GSTR3BAggregateTurnoverLY(iCompId, strTagId, TagMasterId);
            // "Month" is always offered, and "Quarterly" is added only when the turnover check
            // returns false.
            if (!bIsTurnOver) 
            {
                obJList.Add("Quarterly");
            }
            ViewBag.DateOption = obJList;
            ViewBag.DateMonth = objBlWGen.BindcmbMonth(iCompId);
            ViewBag.Output = new List<string>() { "Screen" };
            // Each list is created empty, so the view receives non-null collections on first load.
            G3BData obj = new G3BData();
            obj.lst3BOutwardSuppliesInwardReverseCharge = new List<GST3BOutwardSuppliesInwardReverseCharge>();
            obj.lstEcomSupplies = new List<GST3BOutwardSuppliesInwardReverseCharge>();
            obj.lstGST3BEligibleITC = new List<GST3BEligibleITC>();
            obj.lst3BGST3BPaymentofTax = new List<GST3BPaymentofTax>();
            obj.lstGST3BExemptNilNonGSTInward = new List<GST3BExemptNilNonGSTInward>();
            obj.lst3BInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSupplies>();
            obj.lstGST3BITConInputsData = new List<GST3BITC>();
            obj.lstGST3BITConCapitalGoodsData = new List<GST3BITC>();
            return View(obj);

        }
        #endregion
    }
}

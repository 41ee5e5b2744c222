using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using IxlaBex.GST.BL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR3B
        /// <summary>
        /// Opens the monthly summary return page: sets the filing-access flag, loads preferences
        /// and locations, decides whether the quarterly option shows, and returns a return model
        /// with every section list empty.
        /// </summary>
        [HttpGet]
        public ActionResult GSTR3B(int iCompId)
        {
            /*for fetching url and set into viewbag*/
            string sFocusHostName = GetValueofFocusHostName();
            ViewBag.sFocusHostName = sFocusHostName + "/Transactions/TransData/GetOptionControlData";
            ViewBag.iMasterTypeId = 0;
            string sMasterName = string.Empty;
            string sTableName = string.Empty;
            string iGSTAPIEnable = "Disable";
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, DradeVel.BL.GetiYearID.iYearID, ref strError);
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                iGSTAPIEnable = "Disable";
            }
            else
            {
                // Preferences are loaded for this company above, so the tag used here
                // comes from this company's fresh preferences.
                List<ReturnsCredentials> objCredentialsList = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (objCredentialsList.Count > 0)
                {
                    iGSTAPIEnable = "Enable";
                }
            }

            // The filing-access flag is kept in session as the text "Enable" or "Disable", so
            // later requests read it as a string.
            Session["GSTAPI"] = iGSTAPIEnable;
            /*Get Year Id*/
            int iYearId = DradeVel.BL.GetiYearID.iYearID;
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show"; //for displaying multientity column in the grid
            }
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte"; //valrenix version set into viewbag 
            }
            else
            {
                ViewBag.Version = "Focusweb"; //focus weg version set into viewbag 
                ViewBag.isFocusX = IsFocusX(objPref);//Check for FocusX version
            }
            // Hidden by default; each branch below can switch it to "show".
            ViewBag.Querterly = "hide"; // Quaterly filed invoker flag

            /*check whether multILocation is enabled or not in prefernces*/
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                /*Get Table Name and Master Name by passing Tag id*/
                List<TagDetails> lsttagdata = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                // With no tag rows, the table and master names stay empty and the location lookup
                // runs with an empty table name.
                if (lsttagdata != null)
                {
                    if (lsttagdata.Count() > 0)
                    {
                        sTableName = lsttagdata[0].TableName;
                        sMasterName = lsttagdata[0].MasterName;
                    }
                }

                ViewBag.iMasterTypeId = objPref.iTag;
                /*Get list of locations*/
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, sTableName);
                /*Get user friendly master name*/
                ViewBag.lbtmultientity = sMasterName;

                /*if quaterly then field invoker will be shown otherwise hidden*/
                ViewBag.Querterly = "show";
            }
            else
            {
                // Without locations, the grid still gets one placeholder entry with id 0 and an
                // empty name so the lookup has data to bind.
                clscorProducts fp = new clscorProducts();
                fp.productinfo = new List<clscorProducts>(); /*define new list for look up data*/
                fp.productinfo.Add(new clscorProducts
                {
                    iMasterId = 0,
                    sName = "",
                });
                ViewBag.Multientitydata = fp;
                ViewBag.lbtmultientity = "Multientity";
                string id = "-1";
                int iLocationID = 0;
                // The quarterly option shows here only when this check returns false; "-1" and
                // location 0 are passed in place of a real entity.
                if (objBLGen.GSTR3BAggregateTurnoverLY(iCompId, id, iLocationID) == false)
                {
                    ViewBag.Querterly = "show";
                }
            }

            ViewBag.DateMonth = objBlWGen.BindcmbMonth(iCompId);//for binding month drop down

            // Every section list starts empty, so the view can enumerate them without null checks.
            G3BData _G3BDetails = new G3BData();
            _G3BDetails.lst3BOutwardSuppliesInwardReverseCharge = new List<GST3BOutwardSuppliesInwardReverseCharge>();
            _G3BDetails.lstEcomSupplies = new List<GST3BOutwardSuppliesInwardReverseCharge>();
            _G3BDetails.lstGST3BEligibleITC = new List<GST3BEligibleITC>();
            _G3BDetails.lst3BGST3BPaymentofTax = new List<GST3BPaymentofTax>();
            _G3BDetails.lstGST3BExemptNilNonGSTInward = new List<GST3BExemptNilNonGSTInward>();
            _G3BDetails.lst3BInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSupplies>();
            _G3BDetails.lstGST3BITConInputsData = new List<GST3BITC>();
            _G3BDetails.lstGST3BITConCapitalGoodsData = new List<GST3BITC>();

            return View(_G3BDetails);
        }
        #endregion GSTR3B Partial view

    }
}

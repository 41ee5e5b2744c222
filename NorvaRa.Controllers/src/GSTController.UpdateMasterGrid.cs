/*
 * Serves the update-master screen. GetUpdateMasterData loads account or product leaf rows, fills
 * ViewBag with lookup lists, narrows the rows by master id and by GSTIN or HSN, and renders the
 * _Updatemastergrid1 partial. GetResetUpdateMasterGrid renders that same partial with no rows.
 * SaveUpdateMasters hands edited rows to BLPreferences and reports the outcome as JSON, and
 * ValidateGSTIN returns IsValidGSTIN's verdict as JSON. The session flag bValreNix_Version changes
 * how products load and whether the HSN list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Data;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.IO.Compression;

using DradeVel.BL;
using IxlaBex.GST.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

using FControls;
using Focus.GSTN.API;
using TranSettingsBL = Focus.TranSettings.BL;
using GSTRegistryBL = DradeVel.BL.BL_Registry;
using DradeVel.Help;
using Focus.Transactions.DataStructs;
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Updatemaster Account/Product Search,Grid
        [HttpGet]
        public ActionResult GetUpdateMasterData(int iCompId, string Mastertype, bool checkbox, int dropdwonvalue, string CustPrdtMasterId,string GSTINHSN,int iSubLedger)
        {
            string value = "";
            List<UpdateMasterData> lstdata = new List<UpdateMasterData>();
            GSTRegistryBL objBLRegistry = new GSTRegistryBL();
            // Only "Account" and "Product" load rows; any other type keeps the empty list, still
            // gets the lookups, and falls into the HSN filter branch below.
            if (Mastertype == "Account")
            {
                value = string.Empty;
                objPref = new GSTPreferences();
                int yearId = FConvert.GetYearId(iCompId);
                // Preferences are read for the company's year from FConvert.GetYearId, and only
                // bGSTINValidate is used; the view flag stays false unless that preference is set.
                objPref = objBLPreferences.GetPreferencesDetails(iCompId, yearId, ref value);
                ViewBag.bGSTINValidate = false;
                if (objPref.bGSTINValidate)
                { ViewBag.bGSTINValidate = true; }
                lstdata = objBLGen.GetAccountsLeafs(iSubLedger, dropdwonvalue, checkbox, ref value);
                ViewBag.Type = "Account";
            }
            else if(Mastertype == "Product")
            {
                // Errors from product loading go into the class-level strError rather than a
                // local, and the session flag is passed through to the loader.
                lstdata = objBLGen.GetProdcutsLeafs(dropdwonvalue, checkbox,ref strError, Convert.ToBoolean(Session["bValreNix_Version"]));
                ViewBag.Type = "Product";
            }
            ViewBag.Taxpayee = objBlWGen.BindTaxPayes(lst, true, Convert.ToBoolean(Session["bValreNix_Version"]));
            ViewBag.Countries = objBlWGen.GetCountries();
            ViewBag.Businesstype = objBlWGen.BusinessType(lst);
            ViewBag.GetStates = objBlWGen.GetStates();
            
            // The HSN dropdown is only built when the session flag is true; rows with iStatus 5
            // are excluded.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.HSNDropDown = 0;

                string sQry = "select iMasterId,sName from mCore_HSNSACCode where iStatus!=5";
                DataSet ds = objBLRegistry.GetData(sQry, ref strError, iCompId);

                List<SelectListItem> items = new List<SelectListItem>();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Text and Value are both sName, so a selection carries the HSN name, not
                    // iMasterId.
                    items.Add(new SelectListItem
                    {
                        Text = dr["sName"].ToString(),
                        Value = dr["sName"].ToString()
                    });
                }
                ViewBag.HsnMaster = items;
            }

            ViewBag.ProductCategory = objBlWGen.ProductCategory(lst);
            // Both blank and "0" mean no master filter; "12" keeps only rows whose iMasterId
            // string equals "12".
            if (!string.IsNullOrWhiteSpace(CustPrdtMasterId) && CustPrdtMasterId!="0")
            {
              lstdata= lstdata.Where(x => x.iMasterId == CustPrdtMasterId).ToList();
            }
            if (Mastertype == "Account")
            {
                // The input is trimmed but the match is exact and case-sensitive, so " X1 "
                // matches GSTIN "X1" but "x1" does not.
                if (!string.IsNullOrWhiteSpace(GSTINHSN))
                {
                    lstdata = lstdata.Where(x => x.GSTIN == GSTINHSN.Trim()).ToList();
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(GSTINHSN))
                {
                    lstdata = lstdata.Where(x => x.HSNSAC == GSTINHSN.Trim()).ToList();
                }
            }
            return View("_Updatemastergrid1", lstdata);
        }


        [HttpGet]
        public ActionResult GetResetUpdateMasterGrid(string Mastertype)
        {
            // The reset grid gets the requested type, no rows, and GSTIN validation turned off.
            ViewBag.Type = Mastertype;
            List<UpdateMasterData> lstdata = new List<UpdateMasterData>();
            ViewBag.bGSTINValidate = false;
            return View("_Updatemastergrid1", lstdata);
        }



        [HttpPost]
        public ActionResult SaveUpdateMasters(int iCompId, int LoginId, string Mastertype, List<clsMastersData> lstData, int iSubLedger)
        {
            BLPreferences objbLPreferences = new BLPreferences();
            string strError = string.Empty;
            int iCount = objbLPreferences.SaveMastersFileds(iCompId, LoginId, iSubLedger, lstData, Mastertype, ref strError);

            // Success depends only on whether an error message came back, not on the saved count.
            if (!string.IsNullOrWhiteSpace(strError))
            {
                return Json(new { success = false, strError });
            }

            return Json(new { success = true, strError = "Master Saved Successfully" });
        }
        #endregion

        [HttpPost]
        public ActionResult ValidateGSTIN(string sGSTIN)
        {
            BussinessEntities objbBussinessEntities = new BussinessEntities();
            // An invalid GSTIN yields success false with a message; a valid one yields an empty
            // message.
            if (!objbBussinessEntities.IsValidGSTIN(sGSTIN))
            {
                return Json(new { success = false, Message = "Invalid GSTIN number" });
            }
            return Json(new { success = true, Message = "" });
        }
    }
}

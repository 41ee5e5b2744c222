/*
 * Prepares the GSTR1 offline page for one company: it reads company preferences to choose between
 * multi-entity data and a single blank placeholder entry, stores a quarterly visibility flag and
 * entity label in session, and fills ViewBag with an endpoint URL, month list and e-invoice flag
 * before rendering the default view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {



        //
        // GET: /GST/
        #region offline
        [HttpGet]
        public ActionResult GSTR1Ofline(int iCompId, bool bQcondition)
        {
            string strFocusHostName = GetValueofFocusHostName();
            ViewBag.sFocusHostName = strFocusHostName + "/Transactions/TransData/GetOptionControlData";


            ViewBag.iMasterTypeId = 0;
            string sTableName = string.Empty;
            string sMasterName = string.Empty;
            // This quarterly flag is provisional; the multi-entity branch below overwrites it with
            // "hide".
            if (bQcondition == true)
                Session["Querterly"] = "hide";
            else
                Session["Querterly"] = "show";

            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // Needs both a positive iCDId and a positive iTag; otherwise the else branch supplies
            // placeholder data.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int iyerid = GetiYearID.iYearID;
                var x = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (objPref.iTag > 0)//Multi
                {
                    ViewBag.Multientity = "Show";
                }
                if (x != null)
                {
                    // Only the first tag row is read; with no rows, the table and master names
                    // stay empty strings.
                    if (x.Count() > 0)
                    {
                        sTableName = x[0].TableName;
                        sMasterName = x[0].MasterName;
                    }
                }
                ViewBag.iMasterTypeId = objPref.iTag;
                ViewBag.Multientitydata = objBlWGen.GetMultiEntityData(iCompId, sTableName);
                Session["lblMultientity"] = sMasterName;
                Session["Querterly"] = "hide";
            }
            else
            {
                DradeVel.DataStructs.MultiEntity multiEntity = new DradeVel.DataStructs.MultiEntity();
                // One entry with iMasterId 0 and an empty name keeps the view's entity list
                // non-empty.
                multiEntity.MultiEntityData = new List<DradeVel.DataStructs.MultiEntity>() { new DradeVel.DataStructs.MultiEntity { iMasterId = 0, sName = "" } };
                ViewBag.Multientitydata = multiEntity;
                Session["lblMultientity"] = "Multientity";
            }


            ViewBag.DateMonth = objBlWGen.BindcmbMonth(iCompId);
            var GSTEInvoice = objBLPreferences.GetEInvoiceDetails(iCompId, ref strError);
            // EInvEnable is set only for a positive e-invoice id; otherwise it stays unset in
            // ViewBag.
            if (GSTEInvoice.iEInvoiceId > 0)
            {
                ViewBag.EInvEnable = true;
            }
            ViewBag.iCompId = iCompId;
            return View();
        }

        #endregion
    }
}

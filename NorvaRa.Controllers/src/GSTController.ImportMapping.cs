/*
 * Serves the import-mapping screen for a company and the AJAX calls that screen makes.
 * ImportMapping loads preferences, the master and transaction lists, and the saved mappings from
 * DataImportExportW. It renders the mappings into table-row HTML and puts everything, with the
 * saved scheduler settings, into ViewBag. RbAccountData and RbMappedAccountData return dropdown
 * lists for a chosen mapper type as JSON, and ImportSettings and SaveImportSettings read and store
 * the import scheduler settings. Each call builds its own DataImportExportW, so the actions share
 * nothing except the controller's objPref and strError fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using DradeVel.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using NorvaRa.Models;
using Newtonsoft.Json;
using DradeVel.Help;
using Focus.Common.DataStructs;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Drawing;
using QRCoder;
using ClosedXML.Excel;
using System.Security.Cryptography;
using DotNet.Highcharts;
using DradeVel.UI;
using FControls;
using System.Net.Mail;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region ImportMapping
        public ActionResult ImportMapping(int iCompId)
        {
            ViewBag.CompId = iCompId;
            // Fills the shared objPref field, which IsFocusX reads in the Focusweb branch below,
            // so this call has to come first.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, (int)FConvert.GetYearId(iCompId), ref strError);
            // The session flag picks the Lyte or Focusweb variant of the view; a missing session
            // value converts to false, which gives Focusweb.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // Seeds the dropdowns with the same lists that RbAccountData and RbMappedAccountData
            // return for mapper type 0, so the first render matches that selection.
            ViewBag.MasterOrTrans = new DataImportExportW().GetLyteMastersOrTrans(true,iCompId);
            ViewBag.MapMasterOrTrans = new DataImportExportW().GetMappedMastersOrTrans(0, iCompId);
            string lstMapping = string.Empty;
            ViewBag.showMapping = 1;
            // When the call reports an error, no rows are built and the empty-list branch below
            // shows the not-found row instead.
            ClImpExpMappingList listimpexpmapping = new DataImportExportW().GetImpExpMapping(iCompId);
            if (listimpexpmapping.error==null)
            {
                int count = 0;

                foreach (ClImpExpMapping mapping in listimpexpmapping.Mapping)
                {
                    lstMapping += "<tr>";
                    // The delete link passes iMapid to CMappingDelete, while the edit link passes
                    // the anchor itself to CMappingEdit.
                    lstMapping += "<td style='padding:0px;width: 35px;text-align-last: center;'><a href='#' title='Delete Mapping' id='' value='" + mapping.iMapid + "' onclick = \"CMappingDelete(" + mapping.iMapid + ")\"><span class='glyphicon glyphicon-trash'></span></a></td>";
                    lstMapping += "<td style='padding:0px;width: 35px;text-align-last: center;'><a href='#' title='Edit Mapping' id='' value='" + mapping.iMapid + "' onclick = \"CMappingEdit(this)\"><span class='glyphicon glyphicon-edit'></span></a></td>";

                    // Names are HTML-encoded because they are stored text placed into markup; the
                    // numeric ids in the hidden inputs are written as they are.
                    lstMapping += "<td>" + System.Web.HttpUtility.HtmlEncode(mapping.sMasterTransName) + "</td>";
                    lstMapping += "<td>" + System.Web.HttpUtility.HtmlEncode(mapping.sMapperType) + "</td>";
                    lstMapping += "<td hidden><input type='hidden' class='cliMapperType' value=" + mapping.iMapperType + " /></td>";
                    lstMapping += "<td hidden><input type='hidden' class='cliMasterTransId' value=" + mapping.iMasterTransId + " /></td>";
                    lstMapping += "<td hidden><input type='hidden' class='cliMapid' value=" + mapping.iMapid + " /></td>";
                    lstMapping += "</tr>";
                    count++;
                }
            }
            // showMapping drops to 0 only when no row was written, whether the list was empty or
            // the lookup failed.
            if (string.IsNullOrWhiteSpace(lstMapping))
            {
                ViewBag.showMapping = 0;
                lstMapping += "<tr>";
                lstMapping += "<td colspan='5' style='text-align-last: center;'>Mapped list not found</td>";
                lstMapping += "</tr>";
            }
            ViewBag.lstImportTemplates = lstMapping;
            ViewBag.TodayDate = DateTime.Now.ToString("dd/MM/yyyy");
            ImportSettings _ImportSettings = new DataImportExportW().GetImportSettings(iCompId);
            ViewBag.iSchedularType = _ImportSettings.iSchedularType;
            ViewBag.sSchedularTime = _ImportSettings.sSchedularTime;
            ViewBag.sSchedularMinutes = _ImportSettings.sSchedularMinutes;
            // A stored import type of zero or less falls back to 1; for example, a stored 2 is
            // kept and a stored 0 shows as 1.
            int imprtType = 1;
            if (_ImportSettings.iImportType > 0) imprtType = _ImportSettings.iImportType;

            ViewBag.rdoImportType = imprtType;
            ViewBag.sImportDelimiter = _ImportSettings.sImportDelimiter;
            return View();
        }
        public ActionResult ImportSettings(int iCompId)
        {

            ImportSettings _ImportSettings = new DataImportExportW().GetImportSettings(iCompId);
            // Always reports success; the settings object is returned as whatever
            // GetImportSettings produced.
            return Json(new { success = true, errorregister = "", data= _ImportSettings });
        }
        public ActionResult SaveImportSettings(int iCompId, ImportSettings _ImportSettings)
        {
            bool success = false;
            string Message = string.Empty;
            // The store call's error object decides the outcome: null means success with its
            // Status text, and otherwise the error Description is returned with success false.
            StatusDetails objStatusDetails = new DataImportExportW().SaveImportSettings(iCompId, _ImportSettings);
            if (objStatusDetails.error == null)
            {
                Message = objStatusDetails.Status;
                success = true;
            }
            else
            {
                Message = objStatusDetails.error.Description;
            }
            return Json(new { success = success, errorregister = Message});
        }
        
        /// <summary>
        /// Maps iMapperType to a dropdown source: 0 gives the list fetched with isSales true, 1 the
        /// list with isSales false, 2 a fixed price-book list, and any other value an empty list.
        /// </summary>
        public JsonResult RbAccountData(int iMapperType,int iCompID)
        {

            bool isSales = false;
            if(iMapperType==0)
            {
                isSales = true;
            }
            else if(iMapperType==1)
            {
                isSales = false;
            }
           List<IDName> lstMasterTrans= new List<IDName>();
            if (iMapperType == 0 || iMapperType == 1)
            {
               
                // A failing lookup is swallowed and leaves the empty list, so the client receives
                // [] rather than an error.
                try
                {
                    lstMasterTrans = new DataImportExportW().GetLyteMastersOrTrans(isSales, iCompID);
                }
                catch (Exception)
                {

                }
            }
            else if (iMapperType == 2)
            {
                // The blank entry with ID 0 acts as the empty choice ahead of the two price-book
                // options.
                lstMasterTrans.Add(new IDName() { ID = 0, Name = "" });
                lstMasterTrans.Add(new IDName() { ID = 1, Name = "Seller Price Book" });
                lstMasterTrans.Add(new IDName() { ID = 2, Name = "Buyer Price Book" });

            }
            var data = lstMasterTrans.Select(m => new SelectListItem()
            {
                Text = m.Name,
                Value = m.ID.ToString(),
            });
            // AllowGet lets the list be fetched with a GET request; without it MVC rejects GET for
            // JSON results.
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        public JsonResult RbMappedAccountData(int iMapperType,  int iCompID)
        {
            List<IDName> lstMapMasterTrans = new List<IDName>();
            try
            {
                // Errors are swallowed as in RbAccountData, so a failure yields an empty dropdown.
                lstMapMasterTrans = new DataImportExportW().GetMappedMastersOrTrans(iMapperType, iCompID);
            }
            catch (Exception)
            {

            }
            var data = lstMapMasterTrans.Select(m => new SelectListItem()
            {
                Text = m.Name,
                Value = m.ID.ToString()
            });
            return Json(data, JsonRequestBehavior.AllowGet);
        }
        
        #endregion
    }
}

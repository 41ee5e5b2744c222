/*
 * Serves the GSTR-4 page and its helpers. GSTR4Online stores the company in the session, loads its
 * preferences, and fills ViewBag with the version flag, the multi-entity list and the year list.
 * It then renders the view with empty GSTR-4 report lists. GetQueraterFromYear returns the
 * quarters of a chosen year as dropdown items. Errorlog sends a generated workbook or log only
 * when GetExportPath accepts its path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using ClosedXML.Excel;
using System.IO;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema;
using Focus.Transactions.DataStructs;
using System.IO.Compression;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Office2010.ExcelAc;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Threading;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        public JsonResult GetQueraterFromYear(string sYear)
        {
            // Starts as an empty list, so a blank year returns an empty JSON array instead of
            // failing.
            List<string> objQuater = new List<string>();
            try
            {
                if (!string.IsNullOrWhiteSpace(sYear))
                {
                    objQuater = objBlWGen.BindQuarterChange(sYear, false);
                }
                // Each quarter string is used as both the text and the value of its dropdown item.
                var stateList = (from m in objQuater
                                 select new SelectListItem
                                 {
                                     Text = m,
                                     Value = m
                                 });
                // AllowGet is needed because MVC refuses to return JSON for a GET request without
                // it.
                return Json(stateList, JsonRequestBehavior.AllowGet);
            }
            catch (Exception Ex)
            {
                // On failure the message is logged and kept in the shared strError field, and null
                // is returned in place of JSON.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + Ex.Message);
                strError = Ex.Message;
                return null;
            }
        }
        #region GSTR4
        public ActionResult Errorlog(string sContainsPath)
        {
            // A path GetExportPath rejects comes back null, and an empty response is sent instead
            // of a file.
            string sFullPath = GetExportPath(sContainsPath);
            if (sFullPath != null)
            {
                System.Threading.Thread.Sleep(100);
                // Sent as a download named after the file itself.
                return File(sFullPath, "application/vnd.ms -excel", Path.GetFileName(sFullPath));
            }
            else
                return Content("");
        }

        /// <summary>
        /// The full path of one of the program's exports or logs, the only files the Errorlog
        /// actions send: a file in the temp folder, or a workbook, JSON, log or text file in the
        /// site's folders. Null for any other path.
        /// </summary>
        internal static string GetExportPath(string sPath)
        {
            string sFullPath = GetPathInTempFolder(sPath);
            // Outside the temp folder, a path must end in one of these extensions (case ignored)
            // and resolve under the application's base directory. The prefix test uses the fully
            // resolved path, so a path with ".." segments is judged by where it finally points.
            if (sFullPath == null && !string.IsNullOrWhiteSpace(sPath) && new[] { ".xls", ".xlsx", ".csv", ".json", ".log", ".txt" }.Contains(Path.GetExtension(sPath), StringComparer.OrdinalIgnoreCase)
                && Path.GetFullPath(sPath).StartsWith(AppDomain.CurrentDomain.BaseDirectory, StringComparison.OrdinalIgnoreCase))
                sFullPath = Path.GetFullPath(sPath);
            return sFullPath;
        }
        #endregion
        public ActionResult GSTR4Online(int iCompId)
        {
            string sTableName = string.Empty;
            string sMasterName = string.Empty;
            string gstmode = "Disable";

            // Later requests in this session read the company from here.
            Session["CompanyId"] = iCompId;

            gstmode = "Disable";

            // The GSTR-4 screen always sets the returns API mode to "Disable", whatever the
            // session held before.
            Session["GSTAPI"] = gstmode;

            int iYearId = FConvert.GetYearId(iCompId);
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strError);

            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // Any tag configured in preferences makes the multi-entity selector visible.
            if (objPref.iTag > 0)
            {
                ViewBag.Multientity = "Show";
            }

            // Entity data is loaded from the first tag record's table only when both a CD id and a
            // tag are set. If no tag record comes back, the table name stays empty.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                List<TagDetails> objTagdetail = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);

                if (objTagdetail != null)
                {
                    if (objTagdetail.Count() > 0)
                    {
                        sTableName = objTagdetail[0].TableName;
                        sMasterName = objTagdetail[0].MasterName;
                    }
                }
                ViewBag.MultiEntityData = objBlWGen.GetMultiEntityData(iCompId, sTableName);
                ViewBag.MultiEntityName = sMasterName;
            }
            else
            {
                // Without multi-entity setup, the view still gets one blank entry with id 0, so
                // the dropdown has something to render.
                MultiEntity obj = new MultiEntity();
                obj.MultiEntityData = new List<MultiEntity>();
                obj.MultiEntityData.Add(new MultiEntity
                {
                    iMasterId = 0,
                    sName = "",
                });
                ViewBag.MultiEntityData = obj;
                ViewBag.MultiEntityName = "Multi Entity";
            }

            //--------GSTR4-------------
            GSTR4Reports objGSTR4Report = new GSTR4Reports();
            objGSTR4Report.GSTR4B2BReport = new List<ExcelGSTR4B2BInvoicesLyte>();
            objGSTR4Report.GSTR4B2BURReport = new List<ExcelGSTR4B2BURInvoicesLyte>();
            objGSTR4Report.GSTR4IMPReport = new List<ExcelGSTR4IMPSInvoicesLyte>();
            objGSTR4Report.GSTR4CDNRReport = new List<ExcelGSTR4CDNRInvoicesLyte>();
            objGSTR4Report.GSTR4CDNURReport = new List<ExcelGSTR4CDNURInvoicesLyte>();
            objGSTR4Report.lstGSTR4TXOS = new List<ExcelTXOSLyte>();
            objGSTR4Report.GSTR4ATReport = new List<ExcelGSTR4ATADJInvoicesLyte>();
            objGSTR4Report.GSTR4ATADJReport = new List<ExcelGSTR4ATADJInvoicesLyte>();
            objGSTR4Report.objTotaltaxValues = new TotalTaxesValues();
            string Year = objPref.sAccountingYear;
            // The first four characters are taken as the start year. For example, "2023-2024"
            // gives "2023".
            Year = Year.Substring(0, 4);
            ViewBag.Year = objBlWGen.BindYear(Year);
            // Quarters start empty because they depend on the year chosen later.
            ViewBag.Quarter = new List<string>();
            return View(objGSTR4Report);
        }
    }
}

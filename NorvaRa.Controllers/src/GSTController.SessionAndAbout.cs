/*
 * Provides two actions: one records a CDID value in Session, and the other fills ViewBag for the
 * About page. AboutGST stores the company id and picks the edition labels from the
 * bValreNix_Version session flag and the preferences. It then reads the version and release time
 * from an executable in the application's bin folder. Any failure is logged, and the page still
 * renders with whatever ViewBag values were set before it.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using NorvaRa.Models;
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using PagedList;


namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        public ActionResult SessionCDID(string sCDID = "")
        {
                // Any string, including the default empty one, replaces the stored CDID, and the
                // response always reports success.
                Session["CDID"] = sCDID;                      
            
            return Json(new { success = true });
        }


        public ActionResult AboutGST(int iCompId)
        {
            ClsGSTHelp objClsGSTHelp = new ClsGSTHelp();

            Session["CompanyId"] = iCompId;
                       


            try
            {
                GSTPreferences oGSTPreferences = objBLPreferences.GetPreferencesDetails(iCompId, FConvert.GetYearId(iCompId), ref strError);
                // Without the session flag the page falls back to the web edition, the same as
                // when the flag is false.
                if (Session["bValreNix_Version"] != null)
                {
                    bool bisValreNix = Convert.ToBoolean(Session["bValreNix_Version"]);
                    ViewBag.isLyte = bisValreNix;
                    if (bisValreNix)
                    {
                        ViewBag.Version = "Lyte";
                    }
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(oGSTPreferences);
                    }
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(oGSTPreferences);
                }

                //Help Version
                string sAppVersion = string.Empty;
                string sApplicationPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                // The version shown comes from this executable's file on disk, not from the
                // running assembly.
                string sadFilePath = sApplicationPath + @"bin\Focus.Company.UI.exe";
                if (iWritelogValue == 1)
                {

                    FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [wndAbout]  :  dll Path " + sadFilePath);

                }
                if (System.IO.File.Exists(sadFilePath))
                {
                    sAppVersion = objClsGSTHelp.GetVersionFromDll(sadFilePath);
                }
                // When the file is missing or yields no version text, lblVersionData stays unset.
                if ((!string.IsNullOrWhiteSpace(sAppVersion)))
                {
                    ViewBag.lblVersionData = sAppVersion;
                }
                // File.GetLastWriteTime does not throw for a missing file; it returns a fixed
                // placeholder time, which is then shown as the release date.
                var lastwriteTime = System.IO.File.GetLastWriteTime(sadFilePath);
                ViewBag.lblReleaseDateData = lastwriteTime.ToString();

                DateTime year = DateTime.Now;
                string sCurrentYear = year.Year.ToString();
                if (sCurrentYear != "")
                {
                    ViewBag.lblCopyrights = @"Copyright 1992-" + sCurrentYear + "  Example Softworks (P) Ltd. All rights reserved.";
                }

                ViewBag.GSTActivated = "Yes";
                // Convert.ToBoolean returns false for a null session value, so a missing flag
                // shows the web text.
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                  ViewBag.TxtVersion = "GST Lyte Version"; 
                else
                    ViewBag.TxtVersion = "Web Version";
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [GSTController] AboutGST : " + Ex.Message.ToString());
            }

            return View();
        }

    }
}

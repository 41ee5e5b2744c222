/*
 * Checks a remote JSON version document for newer releases, writes a version text file, and fills
 * the view data for the taxation returns page. Both update checks read the same document into
 * ServerResponse but compare different fields. Each check records its 0/1 result in Session, so
 * the value can be read later without fetching the document again. TaxationReturns stores the
 * chosen company in Session and builds a multi-entity dropdown and a year list from that company's
 * preferences.
 */
using System;
using System.Collections.Generic;
using IxlaBex.GST.BL;
using System.Web.Mvc;
using Newtonsoft.Json;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System.IO;
using System.Linq;
using FControls;
using System.Web.UI.WebControls;
using System.Net;
using Focus.Common.DataStructs;
using ClosedXML.Excel;
using DradeVel.UI;
using System.Web.UI;
using DotNet.Highcharts;
using System.Web.Script.Serialization;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using TelsaRix.Schema;
using Microsoft.Win32;
using System.IO.Compression;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns 1 when PresentVersion is older than the document's NorvaRa value, otherwise 0,
        /// including when the document deserializes to null.
        /// </summary>
        public int CheckGSTUpdateavailable(string PresentVersion)
        {
            int status = 0;
            // Reset first so that a CriticalUpdate value left from an earlier call stays in
            // Session only when this check finds an update.
            Session["CriticalUpdate"] = 0;
            WebClient wc = new WebClient();
            Stream strm = wc.OpenRead("http://download.example/pc/Version.txt");
            StreamReader readtxt = new StreamReader(strm);
            string Newest = readtxt.ReadToEnd();
            var json_serializer = new JavaScriptSerializer();
            ServerResponse model = json_serializer.Deserialize<ServerResponse>(Newest);

            if (model != null)
            {
                var serverval = model.NorvaRa;
                // Each dot-separated part is compared as a number in turn, so "1.2.10" is older
                // than "1.3.1"; a non-numeric part makes Convert.ToInt32 throw.
                if (BL_General.CompareVersions(PresentVersion, serverval) < 0)
                {
                    // The server's critical flag is copied only in the update case, so callers can
                    // tell a mandatory update from an optional one.
                    Session["CriticalUpdate"] = model.CriticalUpdate;
                    status = 1;
                }
                else
                {
                    status = 0;
                }
            }
            else
            {
                status = 0;
            }
            Session["GSTUpdateAvl"] = status;
            return status;
        }

        /// <summary>
        /// Same document as the check above, but compares the ValreNixSetup field as one whole
        /// integer, for example present 5 against server 7 gives 1, and it never touches
        /// CriticalUpdate.
        /// </summary>
        public int CheckLyteUpdateavailable(int PresentVersion)
        {
            int status = 0;
            WebClient wc = new WebClient();
            Stream strm = wc.OpenRead("http://download.example/pc/Version.txt");
            StreamReader readtxt = new StreamReader(strm);
            string Newest = readtxt.ReadToEnd();
            var json_serializer = new JavaScriptSerializer();
            ServerResponse model = json_serializer.Deserialize<ServerResponse>(Newest);

            if (model != null)
            {
                var serverval = model.ValreNixSetup;
                
                // A null server value converts to 0, so no update is reported, while non-numeric
                // text throws a FormatException.
                if (Convert.ToInt32(PresentVersion) < Convert.ToInt32(serverval))
                {
                    status = 1;
                }
                else
                {
                    status = 0;
                }
            }
            else
            {
                status = 0;
            }
            Session["LyteUpdateAvl"] = status;
            return status;
        }

        /// <summary>
        /// Replaces Version.txt at the root of C: with the given content plus a line break; any
        /// failure is logged and not rethrown.
        /// </summary>
        public static void VersionFile(string content)
        {
            try
            {                
                string serverpath = "C:\\";
                string filename = "Version.txt";
                // Deleting first keeps only the new content, because OpenOrCreate does not
                // truncate an existing file and the seek to the end would otherwise append.
                if (System.IO.File.Exists(serverpath + filename))
                {
                    System.IO.File.Delete(serverpath + filename);
                }
                System.IO.FileStream fs = new System.IO.FileStream(serverpath + filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                System.IO.StreamWriter streamwriter = new System.IO.StreamWriter(fs);
                streamwriter.BaseStream.Seek(0, System.IO.SeekOrigin.End);
                streamwriter.WriteLine(content);
                streamwriter.Flush();
                streamwriter.Close();

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] VersionFile : " + ex.Message.ToString());
            }
        }

        
        /// <summary>
        /// Without a positive company id the view is returned with no Session or ViewBag values
        /// set.
        /// </summary>
        public ActionResult TaxationReturns(int? iCompId)
        {
            // A null iCompId makes the lifted comparison false, so null and values of 0 or less
            // skip the block.
            if (iCompId > 0 && iCompId != null)
            {
                int CompanyId = Convert.ToInt32(iCompId);
                string strTableName = string.Empty;
                string strMasterName = string.Empty;

                Session["CompanyId"] = iCompId;
                ViewBag.Version = "web";

                int iYearId = FConvert.GetYearId((int)iCompId);
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, iYearId, ref strError);

                #region Generate Multi-Entity EasyDropDown

                // Positive iCDId and iTag mean tagged multi-entities are used; the first tag gives
                // the table and label, and a null or empty tag list leaves both as empty strings.
                if (objPref.iCDId > 0 && objPref.iTag > 0)
                {
                    int iYearID = DradeVel.BL.GetiYearID.iYearID;
                    List<TagDetails> lstTags = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            strTableName = lstTags[0].TableName;
                            strMasterName = lstTags[0].MasterName;
                        }
                    }
                    ViewBag.Multientitydata = objBlWGen.GetMultientitydata(CompanyId, strTableName);
                    ViewBag.lbtmultientity = strMasterName;
                }
                else
                {
                    // Fallback of one placeholder entry with id 0 and an empty name, so the view
                    // always gets a dropdown source and a label.
                    clscorProducts obj = new clscorProducts();
                    obj.productinfo = new List<clscorProducts>();
                    obj.productinfo.Add(new clscorProducts
                    {
                        iMasterId = 0,
                        sName = ""
                    });

                    ViewBag.Multientitydata = obj;
                    ViewBag.lbtmultientity = "Multientity";
                }

                #endregion Generate Multi-Entity EasyDropDown

                #region Get YearList

                // The year list is filled on both branches.
                ViewBag.Years = objBlWGen.BindcmbYear(CompanyId);

                #endregion Get YearLsit
            }

            return View();
        }
    }
}

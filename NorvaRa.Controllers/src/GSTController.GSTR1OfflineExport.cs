/*
 * Handles a POST that exports GSTR1 data for one return period as either a zipped Excel folder or
 * a JSON file, for the whole company or for one multi-entity tag, and returns a JSON object whose
 * Status and Message tell the client what happened or which file to fetch. It first works out
 * which GSTIN, place of supply and tag filter query apply, storing them in controller fields
 * (sPrefGSTIN, iPrefPlaceofSupply, sCustFilterQry, sMultiCompanyName, objPref). It then checks for
 * missing GST fields and hands everything to GSTR1OfflineW.UploadExcelDataToOfflineTool, which
 * must run after those fields are set. ShowError serves a file back to the client only when its
 * path resolves inside the system temp folder. Two small JSON endpoints feed the tag dropdown and
 * decide whether the quarter option is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using IxlaBex.GST.BL;
using DradeVel.IXVEBEX;
using DotNet.Highcharts;
using PagedList;
using ClosedXML.Excel;
using System.IO;
using System.IO.Compression;
using System.Data.OleDb;
using Focus.GSTN.API;
using DocumentFormat.OpenXml.Wordprocessing;
using Styles = DocumentFormat.OpenXml.Wordprocessing.Styles;
using DocumentFormat.OpenXml;
using System.Text;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GSTR1 Export as Offline tool XL

        /// <summary>
        /// Returns Status 1 with a path (zip, JSON or log file) or Status 0 with a message. Each
        /// validation failure returns early, before any export work. A Status of 1 does not by
        /// itself mean success: several branches return 1 with the path of an error log.
        /// </summary>
        [HttpPost]
        public ActionResult GetGSTR1OfflineData(int iCompId, string sdate, int Multientitytag, string sMultyEntiyTag, bool checkvalue, string rbValue,bool bExcludeEInvData)
        {
            try
            {
                WriteToFile("GSTR1 Offline Export start", iCompId);
                GSTR1OfflineW GSTR1OfflineW = new GSTR1OfflineW();
                List<GSTR1Filter> gSTR1Filters = new List<GSTR1Filter>();
                ViewBag.DateMonth = objBlWGen.BindcmbMonth(iCompId);

                int iYearID = 0;
                iYearID = FConvert.GetYearId(iCompId);

                string sGname = string.Empty;
                string TableName = string.Empty;
                string MasterName = string.Empty;

                // objPref is a controller field and is reloaded on every call; the export call and
                // the tracking calls further down read it, so it must be loaded before the tag
                // branch runs.
                objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearID, ref strError);

                // Spaces are stripped from sdate before it reaches the business layer, and the
                // same is done again for the period query further down. A flag of 1 skips the
                // old-GSTIN lookup in both the tag branch and the company branch.
                int iDamanDiuFlag = objBLGen.GetDamanDiuFlag(sdate.Replace(" ", ""));

                // Tag branch: used when preferences define an accounting tag (iTag > 0). Otherwise
                // the company-level GSTIN and state code from preferences are used.
                if (objPref.iTag > 0)
                {
                    bool IsGroup = false;
                    string sTagGSTIN = string.Empty;
                    string Multientitydata = string.Empty;
                    string filterQry = string.Empty;
                    decimal fAggregateTurnOverLFY = 0;
                    decimal fAggregateTurnOverAprJun = 0;

                    // Returns the tag's GSTIN and fills IsGroup and both turnover values through
                    // ref parameters.
                    sTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, Multientitytag, ref IsGroup, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref strError);
                    // A last-year turnover of zero or less rejects the export with Status 0, for
                    // example 0 gives the 'mandatory' message.
                    if (fAggregateTurnOverLFY <= 0)
                    {
                        ViewBag.GSTINMessage = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultyEntiyTag + ").";
                        return Json(new { Status = 0, message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultyEntiyTag + ")." });
                    }
                    int IsOldState = 0;
                    strError = string.Empty;
                    // When the flag is 1, OldGSTIN is blank and IsOldState stays 0, so the else
                    // branch below is taken.
                    string OldGSTIN = iDamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, Multientitytag, ref IsOldState, ref strError);
                    // The tag's old GSTIN replaces its current one only when the state value read
                    // back equals 25; place of supply is then set to that same 25.
                    if (iDamanDiuFlag == 0 && IsOldState == 25)
                    {
                        if (string.IsNullOrWhiteSpace(OldGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultyEntiyTag + ") OLD GSTIN can not be empty.";
                            return Json(new { Status = 0, message = "Selected tag (" + sMultyEntiyTag + ") OLD GSTIN can not be empty." });
                        }
                        sPrefGSTIN = OldGSTIN;
                        iPrefPlaceofSupply = IsOldState;
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(sTagGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultyEntiyTag + ") GSTIN can not be empty.";
                            return Json(new { Status = 0, message = "Selected tag (" + sMultyEntiyTag + ") GSTIN can not be empty." });
                        }
                        // Place of supply comes from the tag's own state, looked up separately
                        // from the GSTIN.
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, Multientitytag, ref IsGroup, ref strError);
                        sPrefGSTIN = sTagGSTIN;
                    }

                    if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                    {
                        #region "Multi Entity Dropdown Panel start"
                        if (objPref.iCDId > 0 && objPref.iTag > 0)
                        {
                            int iYearId = GetiYearID.iYearID;
                            List<TagDetails> tagdetailslst = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                            if (objPref.iTag > 0)
                            {
                                ViewBag.Multientity = "Show";
                            }

                            if (tagdetailslst != null)
                            {
                                if (tagdetailslst.Count() > 0)
                                {
                                    TableName = tagdetailslst[0].TableName;
                                    MasterName = tagdetailslst[0].MasterName;
                                }
                            }
                            ViewBag.Multientitydata = objBlWGen.GetMultiEntityData(iCompId, TableName);
                        }
                        else
                        {
                            MultiEntity me = new MultiEntity();
                            me.MultiEntityData = new List<MultiEntity>();
                            me.MultiEntityData.Add(new MultiEntity
                            {
                                iMasterId = 0,
                                sName = ""
                            });
                            ViewBag.Multientitydata = me;
                        }
                        #endregion "Multi Entity Dropdown Panel end

                    }

                    // Copies the tag-level turnover figures onto objPref so the export call, which
                    // receives objPref, sees the tag's values rather than the company's.
                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;

                    // Group tags filter by group name. A blank name falls back to the tag id as
                    // text; a null name means the lookup failed, so the error is logged and a
                    // Status 1 response carries the log file path.
                    if (IsGroup)
                    {
                        sGname = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, Multientitytag, ref strError);
                        if (sGname != null)
                        {
                            if (string.IsNullOrWhiteSpace(sGname))
                                sGname = Multientitytag.ToString();
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GetMultiEnityTagIsGroup : GetData - " + strError);
                            string sFilePath = "GSTR1OFFline_" + DateTime.Now.ToString("HHmmss") + ".log";
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]:GSTR1OFFline:" + strError);
                            string logpath = GSTR1UploadLog(strError, sFilePath);
                            return Json(new { Status = 1, Message = logpath });
                        }
                        // sCustFilterQry is a controller field; the export call reads it as its
                        // filter.
                        sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sGname);
                    }
                    else
                    {
                        sGname = Multientitytag.ToString();
                        sCustFilterQry = objBLG1.GetTagQry(iCompId, objPref.iTag, Multientitytag);
                    }
                    filterQry = sCustFilterQry;
                    // sMultiCompanyName is used only by the JSON generation tracking calls further
                    // down.
                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, Multientitytag, ref strError);
                }
                else
                {
                    int tmpIsOldState = 0;
                    // The TryParse result is ignored; a non-numeric old state code leaves
                    // tmpIsOldState at 0, which selects the current GSTIN.
                    if (int.TryParse(objPref.sOLDStateCode, out tmpIsOldState)) { }

                    if (iDamanDiuFlag == 0 && tmpIsOldState > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = tmpIsOldState;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // A blank state code gives 0. A non-numeric one makes Convert.ToInt32
                        // throw, which the outer catch turns into Status 0 with the exception
                        // message.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                #region GSTR1Offline

                // variable initialisation

                var dir = System.IO.Path.GetTempPath();

                string sLogFileName = string.Empty;

                // Extend StartDate and EndDate

                int StartDate = 0;
                int EndDate = 0;
                // Builds the period query text and fills StartDate and EndDate through ref
                // parameters. StartDate is also passed to the field check below.
                string StartEndDate = objBLG1.GetSEDatesQry(sdate.Replace(" ", ""), ref StartDate, ref EndDate);

                // Check GSTMissingFileds in Focus

                System.Text.StringBuilder sb;
                // A non-null, non-blank builder lists missing GST fields. They are written to a
                // log whose name comes back through ref, and the response points to that log in
                // the DradeVelLog folder under temp.
                sb = objBLGen.CheckGSTFieldsValid(iCompId, ref strError, StartDate);
                if (sb != null)
                {
                    string sGSTMissingFields = "";
                    if (sb.ToString().Trim() != "")
                        sGSTMissingFields = sb.ToString().Trim();
                    if (sGSTMissingFields != "")
                    {
                        objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + sb.ToString(), ref sLogFileName);
                        string sGSTMissingfilepath = System.IO.Path.GetTempPath() + "DradeVelLog\\" + sLogFileName;
                        return Json(new { Status = 1, Message = sGSTMissingfilepath });
                    }
                }

                // sUploadJSonErrorLog collects error text from the export call. Whether it is
                // blank decides whether an error log is produced below.
                int iCount = 0; string sUploadJSonErrorLog = string.Empty;
                WriteToFile("GSTR1 Offline Export Start", iCompId);
                // Returns an empty string when there is no data, otherwise a path stem. The Excel
                // branch treats it as a directory to zip, and the JSON branch appends '.json' to
                // it.
                string ExceloroffTool = GSTR1OfflineW.UploadExcelDataToOfflineTool(iCompId, sdate, StartEndDate, gSTR1Filters, sCustFilterQry, Multientitytag, iPrefPlaceofSupply, checkvalue, sPrefGSTIN, sGname, objPref, rbValue, ref iCount, StartDate, EndDate,bExcludeEInvData, ref sUploadJSonErrorLog);
                WriteToFile("GSTR1 Offline Export with Return--" + ExceloroffTool + "--", iCompId);

                // If No GSTR1 data is there and G1 json is empty

                if (ExceloroffTool == "")
                {
                    // No-data path: repopulates the multi-entity ViewBag entries and returns
                    // Status 0. MessageLogfile carries an error log path only when the export
                    // reported errors.
                    WriteToFile("GSTR1 Offline Export with Return 1", iCompId);
                    if (objPref.iCDId > 0 && objPref.iTag > 0)
                    {
                        WriteToFile("GSTR1 Offline Export with Return 2", iCompId);
                        ViewBag.Multientity = "Show";

                        int iYearId = GetiYearID.iYearID;

                        List<TagDetails> tagdetailslst = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);

                        if (tagdetailslst != null)
                        {
                            if (tagdetailslst.Count() > 0)
                            {
                                TableName = tagdetailslst[0].TableName;
                                MasterName = tagdetailslst[0].MasterName;
                            }
                        }

                        ViewBag.Multientitydata = objBlWGen.GetMultiEntityData(iCompId, TableName);
                        ViewBag.Message = "No focus data found";
                    }
                    else
                    {
                        WriteToFile("GSTR1 Offline Export with Return 3", iCompId);
                        MultiEntity me = new MultiEntity();
                        me.MultiEntityData = new List<MultiEntity>();
                        me.MultiEntityData.Add(new MultiEntity
                        {
                            iMasterId = 0,
                            sName = ""
                        });
                        ViewBag.Multientitydata = me;
                        ViewBag.Message = "No focus data found";
                    }
                    WriteToFile("GSTR1 Offline Export with Return 4", iCompId);
                    string gsTR1Logpath1 = string.Empty;
                    if (!string.IsNullOrWhiteSpace(sUploadJSonErrorLog))
                    {
                        WriteToFile("GSTR1 Offline Export with Return 5", iCompId);
                        // Log file names carry the time of day as HHmmss.
                        string sFilePath = "GSTR1Upload_" + DateTime.Now.ToString("HHmmss") + ".log";
                        gsTR1Logpath1 = GSTR1OfflineW.ShowErrorLogPath(sFilePath, sUploadJSonErrorLog);
                    }
                    WriteToFile("GSTR1 Offline Export with Return 6", iCompId);
                    WriteToFile("GSTR1 Offline Export end with No Data Found", iCompId);
                    return Json(new { Status = 0, Message = "No focus data found", MessageLogfile = gsTR1Logpath1 });
                }
                else
                {
                    WriteToFile("GSTR1 Offline Export with Data Return", iCompId);
                    string gsTR1Logpath1 = string.Empty;
                    if (!string.IsNullOrWhiteSpace(sUploadJSonErrorLog))
                    {
                        string sFilePath = "GSTR1Upload_" + DateTime.Now.ToString("HHmmss") + ".log";
                        gsTR1Logpath1 = GSTR1OfflineW.ShowErrorLogPath(sFilePath, sUploadJSonErrorLog);
                    }

                    WriteToFile("GSTR1 Offline Export with Data Return" + gsTR1Logpath1, iCompId);

                    // Even when data was produced, any collected error text takes priority.
                    // Tracking is recorded as an export with the error text, and the response is
                    // Status 1 pointing at the error log instead of the export file.
                    if (!string.IsNullOrWhiteSpace(gsTR1Logpath1))
                    {
                        string sCdid = string.Empty;
                        // The CDID comes from session when present, otherwise from the business
                        // layer using the edition flag.
                        bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);

                        if (Session["CDID"] != null)
                        {
                            sCdid = Session["CDID"].ToString();
                        }
                        else
                        {
                            sCdid = objBLGen.GETFocus_CDID(bValreNix_Version);
                        }

                        // Tracking runs only when the constant enables it and a non-blank CDID was
                        // found. FocusEdition stays 0 unless the session edition flag is true.
                        if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCdid))
                        {
                            string sRetPeriod = objBLGen.GetJGTRetPeriod(sdate);

                            int FocusEdition = 0;
                            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                            {
                                FocusEdition = (int)Focus.Common.DataStructs.FEnums.FocusEdition.ValreNix;
                            }

                            BL_General objBL_Gen = new BL_General();
                            int exppackid = objBL_Gen.SaveJsonGenerationTracking(sRetPeriod, iCompId, sPrefGSTIN, sMultiCompanyName, (int)Focus.Common.DataStructs.FEnums.FocusApplicationUI.Focus8GSTWUI, FocusEdition, sCdid, (int)JsonExportImport.Export, (int)JsonTypeId.None, Multientitytag, sUploadJSonErrorLog, Convert.ToString(objPref.iProductVersion), 0, ref strError);
                        }
                        WriteToFile("GSTR1 Offline Export end with logfile", iCompId);
                        return Json(new { Status = 1, Message = gsTR1Logpath1 });
                    }
                    // GSTR1 json file creation okay
                    string sCDid_GSTR1 = string.Empty;
                    // Success path: the same CDID lookup as above, but tracking records
                    // JsonExportImport.None and empty error text.
                    bool bValreNix_GSTR1 = Convert.ToBoolean(Session["bValreNix_Version"]);

                    if (Session["CDID"] != null)
                    {
                        sCDid_GSTR1 = Session["CDID"].ToString();
                    }
                    else
                    {
                        sCDid_GSTR1 = objBLGen.GETFocus_CDID(bValreNix_GSTR1);
                    }

                    if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCDid_GSTR1))
                    {
                        string sRetPeriod = objBLGen.GetJGTRetPeriod(sdate);
                        int FocusEdition = 0;
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        {
                            FocusEdition = (int)Focus.Common.DataStructs.FEnums.FocusEdition.ValreNix;
                        }

                        BL_General objBL_Gen = new BL_General();
                        int exppackid = objBL_Gen.SaveJsonGenerationTracking(sRetPeriod, iCompId, sPrefGSTIN, sMultiCompanyName, (int)Focus.Common.DataStructs.FEnums.FocusApplicationUI.Focus8GSTWUI, FocusEdition, sCDid_GSTR1, (int)JsonExportImport.None, (int)JsonTypeId.None, Multientitytag, "", Convert.ToString(objPref.iProductVersion), 0, ref strError);
                    }

                    // For Excel, the directory is zipped beside itself as stem + '.zip'. With
                    // includeBaseDirectory false, its files sit at the zip root.
                    // CreateFromDirectory throws if that zip already exists; the outer catch turns
                    // this into Status 0.
                    if (rbValue == "Excel")
                    {
                        ZipFile.CreateFromDirectory(ExceloroffTool, ExceloroffTool + ".zip", CompressionLevel.Optimal, false);
                        ExceloroffTool = ExceloroffTool + ".zip";
                        WriteToFile("GSTR1 Offline Export end", iCompId);
                        return Json(new { Status = 1, Message = ExceloroffTool });
                    }

                    // Any rbValue other than 'Excel' takes the JSON route, which only appends the
                    // extension to the returned stem.
                    ExceloroffTool = ExceloroffTool + ".json";
                    WriteToFile("GSTR1 Offline Export end final", iCompId);
                    return Json(new { Status = 1, Message = ExceloroffTool });
                }
                #endregion GSTR1Offline
            }
            catch (Exception ex)
            {
                // Any exception in the steps above returns Status 0 with the exception message and
                // a blank MessageLogfile.
                return Json(new { Status = 0, Message = ex.Message, MessageLogfile = "" });
            }
        }

        /// <summary>
        /// Streams a file as application/text only when GetPathInTempFolder accepts the path;
        /// anything else, including blank or unparseable paths, is answered with a 404.
        /// </summary>
        public FileResult ShowError(string localpath)
        {
            string contentType = "application/text";
            string sFullPath = GetPathInTempFolder(localpath);
            if (sFullPath == null)
            {
                throw new HttpException(404, "File not found.");
            }
            FileStream fs = new FileStream(sFullPath, FileMode.Open, FileAccess.Read);

            return File(fs, contentType);
        }

        /// <summary>
        /// Resolves the path with GetFullPath so '..' segments collapse before the prefix check.
        /// The temp base gets a trailing separator so a sibling folder whose name merely starts
        /// with the temp folder's name does not match. For example, with temp at C:\Tmp\, the path
        /// C:\Tmp\..\a.txt resolves to C:\a.txt and yields null. A relative path is resolved
        /// against the process's current directory.
        /// </summary>
        private static string GetPathInTempFolder(string localpath)
        {
            if (string.IsNullOrWhiteSpace(localpath))
                return null;
            string sBase = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
            if (!sBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                sBase += System.IO.Path.DirectorySeparatorChar;
            string sFull;
            try
            {
                sFull = System.IO.Path.GetFullPath(localpath);
            }
            catch (Exception)
            {
                // Paths that GetFullPath cannot parse are treated the same as paths outside temp.
                return null;
            }
            // Ordinal, case-insensitive comparison, so differing letter case in the drive or
            // folder names still matches.
            return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase) ? sFull : null;
        }
        /// <summary>
        /// NonAction keeps this public helper from being routed as an action. It returns true when
        /// the folder already exists or is created, and false only when creation throws.
        /// </summary>
        [NonAction]
        public bool CreateFolderIfNeeded(string path)
        {
            bool result = true;
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        #endregion GSTR1 Export as Offline tool

        #region MultientityTagProcessing
        /// <summary>
        /// Returns tag options as SelectListItems. A nonzero argument loads the tag list; zero
        /// returns an empty list.
        /// </summary>
        public JsonResult Multientity(int Multientity)
        {

            List<ClsMasterFields> lsttags = new List<ClsMasterFields>();
            try
            {
                if (Multientity != 0)
                {
                    lsttags = objBlWGen.GetMultiEntityDropdown();
                    // An empty tag list gets one placeholder entry with value 0, so the dropdown
                    // always shows a message instead of nothing.
                    if (lsttags.Count <= 0)
                    {
                        lsttags.Add(new ClsMasterFields
                        {
                            iValue = 0,
                            sMasterName = "Accounting Tag not defined."
                        });
                    }
                }
                else
                {
                    lsttags = new List<ClsMasterFields>();
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + ex.Message);
                strError = ex.Message;
            }

            var lst = lsttags.Select(m => new SelectListItem()
            {
                Text = m.sMasterName,
                Value = m.iValue.ToString()
            });

            // AllowGet lets the dropdown be fetched with a GET request.
            return Json(lst, JsonRequestBehavior.AllowGet);

        }
        #endregion

        /// <summary>
        /// Tells the client whether to show the quarter option: mesg is 'hide' or 'show', and data
        /// is always true.
        /// </summary>
        public JsonResult Quarter(int Multientity)
        {
            List<ClsMasterFields> lsttags = new List<ClsMasterFields>();
            string QuanterData = String.Empty;
            try
            {
                // Company id comes from session. A missing session entry throws, which the catch
                // below logs, leaving mesg as an empty string.
                int CompanyId = Convert.ToInt32(Session["CompanyId"].ToString());
                int iYearId = FConvert.GetYearId(Convert.ToInt32(Session["CompanyId"].ToString()));
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, iYearId, ref strError);
                // With Multientity 0 the value stays true, so the answer is 'hide'. Otherwise the
                // turnover check for that tag decides: true hides and false shows.
                bool value=true;
                if (Multientity != 0)
                {
                    value = objBLGen.AggregateTurnoverLY(CompanyId, Convert.ToString(objPref.iTag), Multientity);
                }

                if (value)
                {
                    QuanterData = "hide";
                }
                else
                {
                    QuanterData = "show";
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] SavePreferencesDetails : " + ex.Message);
                strError = ex.Message;
            }

            return Json(new { data= true,mesg=QuanterData });
        }
    }
}

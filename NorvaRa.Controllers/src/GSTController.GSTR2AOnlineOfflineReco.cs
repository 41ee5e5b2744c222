/*
 * Reconciles inward supplies reported on GSTR-2A against the company's own records and renders the
 * result as the _GSTR2Grid partial view. The single action first settles which months to cover and
 * which GSTIN and place of supply stand for the company, taken either from the multi-entity tag
 * chosen in the filter or from the GST preferences. It then loads B2B invoices and credit/debit
 * notes in one of two ways: from an uploaded zip holding a portal JSON file (offline), or by
 * calling the returns API once per month for each section (online). The rows are flattened,
 * filtered and grouped per invoice and rate. They are then stored in session and passed to
 * FillGSTR2Data, whose mismatched list is counted before the view is returned. Validation failures
 * come back as JSON objects with Success false, while a reversed range or missing GST fields
 * return the grid view with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Dynamic;
using System.Data;
using System.IO;
using System.Globalization;
using System.Text;


using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using DradeVel.UI;
using Focus.Common.DataStructs;
using FControls;
using System.Data.SqlTypes;
using System.IO.Compression;
using TelsaRix.Schema.Models.GSTR2;
using Focus.GSTN.API;
using B2B_Inward = TelsaRix.Schema.Models.GSTR2A.B2B_Inward;
using CDN_Inward = TelsaRix.Schema.Models.GSTR2A.CDN_Inward;
using B2B2A_Inward = TelsaRix.Schema.Models.GSTR2A.B2B2A_Inward;
using CDN2A_Inward = TelsaRix.Schema.Models.GSTR2A.CDN2A_Inward;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /*****************************************************************GSTR - 2 ******************************************************/

        #region GSTR2AOnlineOfflineRECO
        /// <summary>
        /// GSTR2A Online/Offline Reconciliation
        /// </summary> 
        public ActionResult GSTR2AOnlineOfflineRECO(int iCompanyID, HttpPostedFileBase myFile, string DateMonth, GSTR1Filter objfilter, bool bOffline, string accesstoken, bool bForPeriod, string FromPeriod, string ToPeriod)
        {
            // Locals collect data in stages. lstB2B and lstCDN hold raw portal records, lstIXVEBEX
            // holds the flattened report rows of both sections, and lstIXVEBEXMetric and lstWBLCDN
            // hold the per-invoice totals for B2B and CDN that are handed to FillGSTR2Data.
            BLGSTR2 objBLG2 = new BLGSTR2();
            string cFileUploaded = string.Empty; string TIN = ""; string qrySOUT = string.Empty; string FilePath = string.Empty;
            string sRefGSTIN = string.Empty;
            List<B2B_Inward> lstB2B = new List<B2B_Inward>();
            List<CDN_Inward> lstCDN = new List<CDN_Inward>();
            List<GSTR2Report> lstIXVEBEX = new List<GSTR2Report>();
            List<GSTR2Report> lstWBLCDN = new List<GSTR2Report>();            
            GSTR2AW objIXVEBEX = new GSTR2AW();
            
            G2OnlineData objOnlineData = new G2OnlineData();
            // objPref is a controller member. It is loaded here for the current year and later
            // updated with the tag's turnover values, so every later step reads preferences from
            // it.
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyID, GetiYearID.iYearID, ref strError);

            List<GSTR2Report> lstIXVEBEXMetric = new List<GSTR2Report>();
            // Only the first filter entry is ever read below, for the tag, the GSTIN and the
            // business type.
            List<GSTR1Filter> lstGFilter = GSTRFilterdata(iCompanyID, objfilter);
            BL_DateTime objblDate = new BL_DateTime();
            List<string> lstMonths = new List<string>();
            long lsdate = 0, ledate = 0;
            DateTime dtFromPeriod = new DateTime();
            DateTime dtToPeriod = new DateTime();

            // objForPeriod carries the range to FillGSTR2Data. Its dates and date clause are
            // filled only on the online multi-month path; otherwise only the company ID is set.
            GSTR2ForPeriod objForPeriod = new GSTR2ForPeriod();
            objForPeriod.iCompanyId = iCompanyID;

            // RetPeriod is the return period derived from DateMonth. The offline file's fp must
            // equal it, and it is the period passed to IsValidReturnsPayloadData.
            string RetPeriod = objBLGen.GetRetPeriod(DateMonth);

            ViewBag.YearDropDown = DateMonth;

            // A range of months is used only when fetching online with bForPeriod. Offline uploads
            // and single-month requests both take their one month from DateMonth.
            if (!bOffline & bForPeriod)
            {
                if (!string.IsNullOrWhiteSpace(FromPeriod))
                {
                    FromPeriod = FromPeriod.Trim();
                    // A period is read as a three-letter month name followed by a four-digit year.
                    // The last four characters give the year, and the first three, lowercased, are
                    // turned into a month number.
                    int fyear = Convert.ToInt32(FromPeriod.Substring(Math.Max(0, FromPeriod.Length - 4)));
                    string fstartmonth = objBLGen.GetMonthNum(FromPeriod.Substring(0, 3).ToLower());
                    dtFromPeriod = new DateTime(fyear, Convert.ToInt32(fstartmonth), 1);
                    objForPeriod.FromPeriod = FromPeriod;
                    objForPeriod.dtFromPeriod = dtFromPeriod;
                }

                if (!string.IsNullOrWhiteSpace(ToPeriod))
                {
                    ToPeriod = ToPeriod.Trim();
                    int fyear = Convert.ToInt32(ToPeriod.Substring(Math.Max(0, ToPeriod.Length - 4)));
                    string fstartmonth = objBLGen.GetMonthNum(ToPeriod.Substring(0, 3).ToLower());
                    int fmonth = 0;
                    // The range ends on the last day of the To month, so DaysInMonth supplies the
                    // day; for example it gives 29 when the To month is month 2 of a leap year.
                    fmonth = DateTime.DaysInMonth(fyear, Convert.ToInt32(fstartmonth));                    
                    dtToPeriod = new DateTime(fyear, Convert.ToInt32(fstartmonth), fmonth);
                    objForPeriod.ToPeriod = ToPeriod;
                    objForPeriod.dtToPeriod = dtToPeriod;
                }

                // Both ends are converted to the integer date form used later in the query clause,
                // and they are compared in that form.
                lsdate = objblDate.DateToInt(dtFromPeriod);
                ledate = objblDate.DateToInt(dtToPeriod);

                // A reversed range stops here with an empty grid. Every list on the model is
                // initialised so the view can bind without null checks.
                if (ledate < lsdate)
                {
                    ViewBag.Message = "From Period should not exceeds To Period";

                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }

                    objOnlineData.lstDAAData = new List<GSTR2Report>();
                    objOnlineData.lstFIMPCDData = new List<GSTR2Report>();
                    objOnlineData.lstRCUR = new List<GSTR2Report>();
                    objOnlineData.lstG2Nil = new List<GSTR2Report>();
                    objOnlineData.lstG2AP = new List<GSTR2Report>();
                    objOnlineData.lstG2APATj = new List<GSTR2Report>();
                    objOnlineData.lstMetric = new List<GSTMetrics>();
                    objOnlineData.lstG2ITCReversal = new List<GSTR2Report>();
                    objOnlineData.lstDNAData = new List<GSTR2Report>();
                    objOnlineData.lstMatchedData = new List<GSTR2Report>();
                    objOnlineData.lstMismatchedData = new List<GSTR2Report>();
                    ViewBag.iCompId = iCompanyID;
                    return PartialView("_GSTR2Grid", objOnlineData);

                }
                else
                {
                    // Builds lstMonths as two-digit month plus four-digit year strings, stepping
                    // one month at a time until the To month has been added.
                    var startmonth = dtFromPeriod.Month; var syear = dtFromPeriod.Year;
                    string smonth = startmonth.ToString().Length == 1 ? "0" + startmonth : startmonth.ToString() + syear; string temp = string.Empty;
                    // The loop is left through the break below once the To month is reached; temp
                    // only records the month just added.
                    while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(startmonth) + " " + dtToPeriod.Year != temp)
                    {
                        temp = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(startmonth) + " " + syear;
                        string data = startmonth.ToString().Length == 1 ? "0" + startmonth : startmonth.ToString();

                        // Trace for month 11 of year Y to month 2 of year Y+1: the entries added
                        // are 11Y, 12Y, 01(Y+1) and 02(Y+1), and the last one hits the break.
                        lstMonths.Add(data + syear);
                        if (dtToPeriod.Year <= Convert.ToInt32(syear) && dtToPeriod.Month <= startmonth)
                            break;

                        // After month 12 the counter wraps to 1 and the year advances.
                        if (++startmonth == 13) { startmonth = 1; syear++; }
                    }
                }
            }
            else
            {
                // Single-month path: the month name and year are parsed the same way as above,
                // giving one entry in lstMonths.
                int iyear = Convert.ToInt32(DateMonth.Substring(Math.Max(0, DateMonth.Length - 4)));
                string imonth = objBLGen.GetMonthNum(DateMonth.Substring(0, 3).ToLower());
                string imonthyear = imonth + iyear.ToString();
                lstMonths.Add(imonthyear);
            }

            // The flag from DateMonth decides below whether an old GSTIN and state may replace the
            // current ones. Any value other than 0 always keeps the current ones.
            int iDAMandIDUFlag = objBLGen.GetDamanDiuFlag(DateMonth.Replace(" ", ""));

            // With a multi-entity tag configured, the company identity comes from the tag chosen
            // in the filter; without one, it comes from the GST preferences.
            if (objPref.iTag > 0)
            {
                List<TagDetails> tagdetails = objBLPreferences.GetTagsData(iCompanyID, objPref.iTag, ref strError);
                if (tagdetails != null)
                {
                    if (tagdetails.Count() > 0)
                    {
                        // The tag's master name is used only in the error messages below.
                        string mstrname = tagdetails[0].MasterName;

                        bool bGroup = false;
                        if (lstGFilter != null && lstGFilter.Count() > 0)
                        {
                            // iMultiTag is a controller member. It is set here and is also the tag
                            // passed to IsValidReturnsPayloadData on the online path.
                            iMultiTag = lstGFilter[0].TagVal;
                            if (iMultiTag <= 0)
                                return Json(new { Success = false, Message = "Multi Entity tag not selected." });

                            decimal iTOLFY = 0M;
                            decimal iTOAprJun = 0M;
                            // Returns the tag's GSTIN and fills, by reference, the group flag and
                            // the two turnover figures.
                            sRefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyID, objPref.iTag, iMultiTag, ref bGroup, ref iTOLFY, ref iTOAprJun, ref strError);

                            // A last-year aggregate turnover of zero or below rejects the request.
                            if (iTOLFY <= 0)
                                return Json(new { Success = false, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + mstrname + ")." });

                            int ireforstate = 0; strError = string.Empty;
                            // When the flag is 1 the old-GSTIN lookup is skipped, leaving
                            // ireforstate at 0 so the current GSTIN is used.
                            string soldreforstate = iDAMandIDUFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompanyID, objPref.iTag, iMultiTag, ref ireforstate, ref strError);

                            // State code 25 with flag 0 is the only case in which the tag's old
                            // GSTIN and state replace the current ones, and the old GSTIN must
                            // then be present.
                            if (iDAMandIDUFlag == 0 && ireforstate == 25)
                            {
                                if (string.IsNullOrWhiteSpace(soldreforstate))
                                    return Json(new { Success = false, Message = "Selected tag (" + mstrname + ") in filter OLD GSTIN can not be empty." });

                                // sPrefGSTIN and iPrefPlaceofSupply are controller members; the
                                // offline GSTIN check below compares the file against sPrefGSTIN.
                                sPrefGSTIN = soldreforstate;
                                iPrefPlaceofSupply = ireforstate;
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(sRefGSTIN))
                                    return Json(new { Success = false, Message = "Selected tag (" + mstrname + ") in filter GSTIN can not be empty." });

                                // Otherwise the tag's current GSTIN must be present, and the tag's
                                // state becomes the place of supply.
                                iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyID, objPref.iTag, iMultiTag, ref bGroup, ref strError);
                                sPrefGSTIN = sRefGSTIN;
                            }
                            
                            // The tag's turnovers overwrite those in objPref, so later steps that
                            // read objPref see the tag's figures.
                            objPref.fAggregateTurnOverLFY = iTOLFY;
                            objPref.fAggregateTurnOverAprJun = iTOAprJun;

                        }
                        else
                            return null;
                        
                        // TIN identifies the tag entity. A blank result falls back to the tag ID
                        // as text, while a null result stays null.
                        TIN = objBLGen.GetMultiEnityTagIsGroup(iCompanyID, objPref.iTag, iMultiTag, ref strError);

                        if (TIN != null)
                        {
                            if (string.IsNullOrWhiteSpace(TIN)) TIN = iMultiTag.ToString();
                        }

                        // sTagQry is the tag condition built from TIN and is later passed to
                        // FillGSTR2Data.
                        sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, TIN);
                    }
                }
                else
                    return null;
            }
            else
            {
                int prefstate = 0;
                // A non-numeric old state code leaves prefstate at 0, which selects the current
                // GSTIN.
                if (int.TryParse(objPref.sOLDStateCode, out prefstate)) { }

                // The old GSTIN and state are used only when the flag is 0 and a positive old
                // state code exists. In the other case, a blank current state code gives a place
                // of supply of 0.
                if (iDAMandIDUFlag == 0 && prefstate > 0)
                {
                    sPrefGSTIN = objPref.sOLDGSTIN;
                    iPrefPlaceofSupply = prefstate;
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }
            }

            // FilePath starts as the temp folder and is replaced by the saved zip's path on the
            // offline path.
            FilePath = System.IO.Path.GetTempPath();
            string strSEDates = string.Empty;
            string fnFilePath = string.Empty;
            int iDamanDiv = 0; int iNewSec = 0;

            // The date condition comes from the explicit range on the online multi-month path. For
            // a single month it comes from GetSEDatesQry, which also sets iDamanDiv and iNewSec by
            // reference.
            if (!bOffline && bForPeriod)
            {
                // On the range path the two flags are set only when BL_General.bCrDrbodyFlds is
                // on, by comparing the start of the range with the two fixed cutoffs; otherwise
                // both stay 0.
                if (BL_General.bCrDrbodyFlds)
                {
                    if (dtFromPeriod >= new DateTime(2018, 2, 1)) iDamanDiv = 1;
                    if (dtFromPeriod >= new DateTime(2021, 4, 1)) iNewSec = 1;
                }
                
                // Restricts header rows in the current year's table to an iDate between the two
                // integer dates computed above.
                strSEDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + lsdate + " and " + ledate;
                objForPeriod.bForPeriod = true;
                objForPeriod.sForPeriodSEDates = strSEDates;
            }
            else
            {
                strSEDates = objBLG1.GetSEDatesQry(DateMonth.Replace(" ", ""), ref iDamanDiv, ref iNewSec);
            }

            // The check uses iDamanDiv, so it must run after the date step. A non-empty result
            // lists missing GST fields.
            StringBuilder sbError = objBLGen.CheckGSTFieldsValid(iCompanyID, ref strError, iDamanDiv);

            if (sbError != null)
            {
                if (sbError.ToString().Trim() != "")
                {
                    // LogFile fills fnFilePath by reference with the log file name. That name is
                    // then joined to the temp log folder and exposed through ViewBag.Exception.
                    if (sbError.ToString().Trim() != "") objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + sbError.ToString(), ref fnFilePath);

                    string filepath = System.IO.Path.GetTempPath() + "DradeVelLog\\" + fnFilePath;
                    ViewBag.Exception = filepath;
                    ViewBag.CountRows = "";
                    ViewBag.Summarylist = new List<GSTR1Report>();

                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }

                    ViewBag.iCompId = iCompanyID;
                    // Returns the grid with fnlstgstr1, a controller member, in place of the
                    // reconciliation model.
                    return PartialView("_GSTR2Grid", fnlstgstr1);
                }
            }

            // Offline path: with no file or an empty file, both lists stay empty and processing
            // continues to FillGSTR2Data with no portal rows.
            if (bOffline)
            {
                if (myFile != null && myFile.ContentLength != 0)
                {
                    // Only a .zip extension is accepted, compared without regard to case.
                    if (!string.Equals(Path.GetExtension(myFile.FileName), ".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        return Json(new { Success = false, Message = "Please select a zip file.", RetYearMonth = DateMonth });
                    }

                    string path = Server.MapPath("~/Uploads");
                    // Each upload gets a fresh GUID name, so earlier uploads in the folder are not
                    // overwritten.
                    string sUploadName = Guid.NewGuid().ToString("N") + ".zip";
                    if (CreateFolderIfNeeded(path))
                    {
                        myFile.SaveAs(Path.Combine(path, sUploadName));
                    }

                    FilePath = Path.Combine(path, sUploadName);

                    GSTR2_Total gstr2J = new GSTR2_Total();
                    string FileNamewithPath = FilePath;

                    if (string.IsNullOrWhiteSpace(FileNamewithPath))
                        return null;

                    string driveName = AppDomain.CurrentDomain.BaseDirectory.ToString();
                    string sExtractFolder = driveName + "GSTExtractJson";
                    // The extract folder is a fresh GUID subfolder of GSTExtractJson at the root
                    // of the application's drive. That root is taken as the first three characters
                    // of the base directory, for example C:\.
                    sExtractFolder = driveName.Substring(0, 3) + "GSTExtractJson\\" + Guid.NewGuid().ToString("N");
                    ZipFile.ExtractToDirectory(FileNamewithPath, sExtractFolder);
                    cFileUploaded = sExtractFolder;

                    if (!Directory.Exists(cFileUploaded))
                    {
                        return Json(new { Success = false, Message = "Selected directory not exist.", RetYearMonth = DateMonth });
                    }
                    DirectoryInfo dir = new DirectoryInfo(cFileUploaded);
                    // Only the first .json file in the extracted folder is read; any others are
                    // ignored.
                    FileInfo[] filesInfo = dir.GetFiles("*.json");
                    if (filesInfo != null && filesInfo.Count() > 0)
                    {
                        // The folder path is joined with the file name and then replaced by the
                        // file's text, so from here on cFileUploaded holds JSON.
                        cFileUploaded = cFileUploaded + "\\" + filesInfo[0].Name;

                        if (!System.IO.File.Exists(cFileUploaded))
                        {
                            return Json(new { Success = false, Message = "Selected file not exist.", RetYearMonth = DateMonth });
                        }
                        cFileUploaded = System.IO.File.ReadAllText(cFileUploaded);
                    }
                    else
                    {
                        return Json(new { Success = false, Message = "No json file found in imported zip file.", RetYearMonth = DateMonth });
                    }

                    if (string.IsNullOrWhiteSpace(cFileUploaded))
                    {
                        return Json(new { Success = false, Message = "No data found in imported file.", RetYearMonth = DateMonth });
                    }

                    // The payload must belong to the GSTIN chosen earlier (tag, old or current)
                    // and to the return period of DateMonth. Either mismatch is logged and
                    // rejected.
                    gstr2J = Newtonsoft.Json.JsonConvert.DeserializeObject<GSTR2_Total>(cFileUploaded);

                    if (gstr2J.gstin != sPrefGSTIN)
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: Please download JSON file of the GSTIN defined in GST Preferences. ");
                        return Json(new { Success = false, Message = "Please download JSON file of the GSTIN defined in GST Preferences.", RetYearMonth = DateMonth });
                    }

                    if (gstr2J.fp != RetPeriod)
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: Jsonfile: Please download JSON file of the selected month in GSTR2A. ");
                        return Json(new { Success = false, Message = "Please download JSON file of the selected month in GSTR2A.", RetYearMonth = DateMonth });
                    }

                    // Only the b2b and cdn sections of the file are used.
                    lstB2B = gstr2J.b2b;
                    lstCDN = gstr2J.cdn;
                }
            }
            else
            {
                // Online path: IsValidReturnsPayloadData supplies the GSTIN, user ID and state
                // code for the API calls. When it fails, or no access token is given, nothing is
                // fetched and both lists stay empty.
                string sUserID = string.Empty, sGSTIN = string.Empty, GetStateCode = string.Empty;

                string sPortalFy = RetPeriod;
                string sTRANSJson = string.Empty;
                string sDOCJson = string.Empty;

                bool bGSTR2Json = new ClsDradeVel().IsValidReturnsPayloadData(iCompanyID, sPortalFy, iMultiTag, ref sGSTIN, ref sUserID, ref GetStateCode, ref strError);

                if (bGSTR2Json)
                {
                    if (!string.IsNullOrWhiteSpace(accesstoken))
                    {
                        string strresponse = string.Empty;
                        System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

                        long focuscdid = 0;
                        // The CDID comes from the session when present; otherwise it comes from
                        // objBLGen.
                        if (Session["CDID"] != null)
                        {
                            focuscdid = Convert.ToInt64(Session["CDID"].ToString());
                        }
                        else
                        {
                            focuscdid = Convert.ToInt64(objBLGen.GETFocus_CDID(false));
                        }

                        // One payload object is reused for every call; only apiaction, retperiod,
                        // jsondata and otp change per request.
                        ReturnsAPIPayload objPayload = new ReturnsAPIPayload();
                        objPayload.iFocusCDID = focuscdid;
                        objPayload.userid = sUserID;
                        objPayload.gstin = sGSTIN;
                        objPayload.statecd = GetStateCode;
                        objPayload.jsondata = "";
                        objPayload.otp = "";
                        objPayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyID);
                        objPayload.accesstoken = accesstoken;

                        // Each month in lstMonths costs two API calls, B2B then CDN, both with a
                        // first argument of 2. A failed call appends the month, section and
                        // response text to ViewBag.Message, and the loop goes on to the next
                        // section.
                        foreach (string rRetPeriod in lstMonths)
                        {
                            sTRANSJson = string.Empty;
                            sDOCJson = string.Empty;
                            objPayload.apiaction = "B2B";
                            objPayload.retperiod = rRetPeriod;
                            objPayload.jsondata = "";
                            string rjsonList = string.Empty, derrormsg = string.Empty;

                            ReturnsStatusInfo statuscheck = new ReturnsStatusInfo();
                            strresponse = string.Empty;
                            // On success the section JSON is taken from statuscheck.response. A
                            // null response leaves the string empty, so nothing is added for that
                            // month.
                            bool binvok = objBLGen.GSTGETReturnsAPI(2, objPayload, ref derrormsg, ref statuscheck, ref strresponse);

                            if (binvok)
                            {
                                if (statuscheck.response != null)
                                {
                                    sTRANSJson = statuscheck.response;
                                }
                            }
                            else
                            {
                                ViewBag.Message = Convert.ToString(ViewBag.Message) + rRetPeriod + " B2B: " + strresponse + " ";
                            }

                            js = new System.Web.Script.Serialization.JavaScriptSerializer();
                            objPayload.otp = "";
                            objPayload.apiaction = "CDN";
                            objPayload.retperiod = rRetPeriod;
                            objPayload.jsondata = "";
                            rjsonList = string.Empty; derrormsg = string.Empty;

                            statuscheck = new ReturnsStatusInfo();
                            strresponse = string.Empty;
                            binvok = objBLGen.GSTGETReturnsAPI(2, objPayload, ref derrormsg, ref statuscheck, ref strresponse);

                            if (binvok)
                            {
                                if (statuscheck.response != null)
                                {
                                    sDOCJson = statuscheck.response;
                                }
                            }
                            else
                            {
                                ViewBag.Message = Convert.ToString(ViewBag.Message) + rRetPeriod + " CDN: " + strresponse + " ";
                            }

                            // Each month's records are appended in turn, so a three-month range
                            // yields the B2B records of all three months in month order.
                            if (!string.IsNullOrWhiteSpace(sTRANSJson))
                            {
                                List<B2B_Inward> lstB2B1 = Newtonsoft.Json.JsonConvert.DeserializeObject<B2B2A_Inward>(sTRANSJson).b2b;
                                lstB2B1.ForEach(i => i.retperiod = rRetPeriod); // Assigned retperiod to stop upsert dbexception on table b2b_inward
                                lstB2B = lstB2B.Concat(lstB2B1).ToList();                                
                            }

                            if (!string.IsNullOrWhiteSpace(sDOCJson))
                            {
                                // Credit/debit notes get their month stamped in the same way
                                // before they are appended.
                                List<CDN_Inward> lstCDN1 = Newtonsoft.Json.JsonConvert.DeserializeObject<CDN2A_Inward>(sDOCJson).cdn;
                                lstCDN1.ForEach(i => i.retperiod = rRetPeriod);
                                lstCDN = lstCDN.Concat(lstCDN1).ToList();                                
                            }
                        }


                    }
                }

            }

            // When neither source produced records, the whole conversion is skipped and the
            // reconciliation runs with empty portal lists.
            if (lstB2B.Count > 0 || lstCDN.Count > 0)
            {
                // The raw records are flattened into per-line rows. A null result means failure,
                // and the reason in strError is returned as JSON.
                List<B2BG2Js> lstB2BNew = objBLG2.GetGSTR2AB2Binvoices(lstB2B, ref strError);
                if (lstB2BNew == null)
                {
                    return Json(new { Success = false, Message = strError });
                }

                // Notes go through the same flattening, with the same rule that null means
                // failure.
                List<CDNRG2Js> lstCDNNew = objBLG2.GetGSTR2ACDNinvoices(lstCDN, ref strError);
                if (lstCDNNew == null)
                {
                    return Json(new { Success = false, Message = strError });
                }

                if (lstB2BNew.Count > 0 || lstCDNNew.Count > 0)
                {
                    if (lstB2BNew.Count > 0 || lstCDNNew.Count > 0)
                    {
                        // Filter values come from the first filter entry and are trimmed; a blank
                        // value means no restriction.
                        string sFltGSTN = string.Empty; string sFltBType = string.Empty;
                        if (lstGFilter != null && lstGFilter.Count() > 0)
                        {
                            if (!string.IsNullOrWhiteSpace(lstGFilter[0].GSTIN))
                            {
                                sFltGSTN = lstGFilter[0].GSTIN.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(lstGFilter[0].BusinessType))
                            {
                                sFltBType = lstGFilter[0].BusinessType.Trim();
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(sFltGSTN))
                        {
                            // A GSTIN filter keeps only the rows whose counterparty ctin matches
                            // it exactly.
                            lstB2BNew = lstB2BNew.Where(x => x.ctin == sFltGSTN).ToList();
                            lstCDNNew = lstCDNNew.Where(x => x.ctin == sFltGSTN).ToList();
                        }

                        // A business type of B2B or CDN limits the output to that section. Any
                        // other non-blank value drops both sections, which leads to the "No GSTN
                        // data found" response below.
                        if (sFltBType == "" || sFltBType == "B2B")
                        {
                            // Each flattened line becomes a report row. The numeric portal fields
                            // are converted to decimal and the section is fixed as B2B.
                            List<GSTR2Report> lstWBLB2B = lstB2BNew.Select(x => new GSTR2Report
                            {
                                VType = x.VType,
                                VName = "",
                                CFS = x.cfs,
                                CFS3B = x.cfs3b,
                                ReturnPeriod = x.retperiod,
                                chksum = x.chksum,
                                Flag = x.flag,
                                InvNo = x.inum,
                                InvDate = x.idt,
                                GSTIN = x.ctin,
                                rchrg = x.rchrg,
                                pos = x.pos,
                                Document = x.inv_typ,
                                InvValue = Convert.ToDecimal(x.val),
                                TaxableValue = Convert.ToDecimal(x.txval),
                                CGST = Convert.ToDecimal(x.camt),
                                SGST = Convert.ToDecimal(x.samt),
                                IGST = Convert.ToDecimal(x.iamt),
                                Cess = Convert.ToDecimal(x.csamt),
                                Rate = Convert.ToDecimal(x.rt),
                                BusinessType = "B2B",
                                elg = x.elg
                            }).ToList();

                            // lstIXVEBEX keeps every line of both sections; it later goes to the
                            // session and the view.
                            lstIXVEBEX = lstIXVEBEX.Concat(lstWBLB2B).ToList();

                            // Lines are grouped by invoice identity and rate with the taxes
                            // summed. For example, an invoice with two lines at one rate, taxable
                            // 100 and 50, becomes one row with 150, while lines at different rates
                            // stay separate.
                            List<GSTR2Report> lstIXVEBEXMetricB2B = lstWBLB2B.GroupBy(x => new { x.VType, x.VName, x.CFS, x.CFS3B, x.ReturnPeriod, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate }).Select(y => new GSTR2Report()
                            {
                                VType = y.Key.VType,
                                VName = y.Key.VName,
                                CFS = y.Key.CFS,
                                CFS3B = y.Key.CFS3B,
                                ReturnPeriod = y.Key.ReturnPeriod,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                GSTIN = y.Key.GSTIN,
                                InvValue = y.Key.InvValue,
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGST),
                                SGST = y.Sum(z => z.SGST),
                                IGST = y.Sum(z => z.IGST),
                                Cess = y.Sum(z => z.Cess),
                                Rate = Convert.ToDecimal(y.Key.Rate),
                                BusinessType = "B2B",
                                Document = y.Key.Document,
                                Action = y.FirstOrDefault().Action,
                                Filing = y.FirstOrDefault().Filing
                            }).ToList();

                            // The grouped rows are copied into lstIXVEBEXMetric, replacing its
                            // contents; this list is the B2B input to FillGSTR2Data.
                            lstIXVEBEXMetric = lstIXVEBEXMetricB2B.Select(x => new GSTR2Report
                            {
                                VType = x.VType,
                                VName = x.VName,
                                CFS = x.CFS,
                                CFS3B = x.CFS3B,
                                ReturnPeriod = x.ReturnPeriod,
                                InvNo = x.InvNo,
                                InvDate = x.InvDate,
                                GSTIN = x.GSTIN,
                                InvValue = Convert.ToDecimal(x.InvValue),
                                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                CGST = Convert.ToDecimal(x.CGST),
                                SGST = Convert.ToDecimal(x.SGST),
                                IGST = Convert.ToDecimal(x.IGST),
                                Cess = Convert.ToDecimal(x.Cess),
                                Rate = Convert.ToDecimal(x.Rate),
                                BusinessType = x.BusinessType,
                                Document = x.Document,
                                Action = x.Action,
                                Filing = x.Filing
                            }).ToList();
                                                        
                        }

                        if (sFltBType == "" || sFltBType == "CDN")
                        {
                            // For notes, InvNo and InvDate hold the note number and date, while
                            // the original invoice number and date go into inum and idt. Document
                            // carries the note type.
                            List<GSTR2Report> lstWBLCDNRG = lstCDNNew.Select(x => new GSTR2Report
                            {
                                VType = x.VType,
                                VName = "",
                                CFS = x.cfs,
                                CFS3B = x.cfs3b,
                                chksum = x.chksum,
                                Flag = x.flag,
                                InvNo = x.nt_num,
                                InvDate = x.nt_dt,
                                inum = x.inum,
                                idt = x.idt,
                                GSTIN = x.ctin,
                                InvValue = Convert.ToDecimal(x.val),
                                TaxableValue = Convert.ToDecimal(x.txval),
                                CGST = Convert.ToDecimal(x.camt),
                                SGST = Convert.ToDecimal(x.samt),
                                IGST = Convert.ToDecimal(x.iamt),
                                Cess = Convert.ToDecimal(x.csamt),
                                Rate = Convert.ToDecimal(x.rt),
                                BusinessType = "CDN",
                                Document = x.ntty,
                                elg = x.elg
                            }).ToList();

                            lstIXVEBEX = lstIXVEBEX.Concat(lstWBLCDNRG).ToList();

                            // The grouping is the same as for B2B but with CustomerVendor also in
                            // the key. The result is copied into lstWBLCDN, the CDN input to
                            // FillGSTR2Data.
                            List<GSTR2Report> lstIXVEBEXMetricCDN = lstWBLCDNRG.GroupBy(x => new { x.VType, x.VName, x.CFS, x.CFS3B, x.ReturnPeriod, x.InvNo, x.InvDate, x.InvValue, x.CustomerVendor, x.GSTIN, x.Document, x.Rate }).Select(y => new GSTR2Report()
                            {
                                VType = y.Key.VType,
                                VName = y.Key.VName,
                                CFS = y.Key.CFS,
                                CFS3B = y.Key.CFS3B,
                                ReturnPeriod = y.Key.ReturnPeriod,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                GSTIN = y.Key.GSTIN,
                                CustomerVendor = y.Key.CustomerVendor,
                                InvValue = y.Key.InvValue,
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGST),
                                SGST = y.Sum(z => z.SGST),
                                IGST = y.Sum(z => z.IGST),
                                Cess = y.Sum(z => z.Cess),
                                Rate = Convert.ToDecimal(y.Key.Rate),
                                BusinessType = "CDN",
                                Document = y.Key.Document
                            }).ToList();

                            lstWBLCDN = lstIXVEBEXMetricCDN.Select(x => new GSTR2Report
                            {
                                VType = x.VType,
                                VName = x.VName,
                                CFS = x.CFS,
                                CFS3B = x.CFS3B,
                                ReturnPeriod = x.ReturnPeriod,
                                InvNo = x.InvNo,
                                InvDate = x.InvDate,
                                GSTIN = x.GSTIN,
                                CustomerVendor = x.CustomerVendor,
                                InvValue = Convert.ToDecimal(x.InvValue),
                                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                CGST = Convert.ToDecimal(x.CGST),
                                SGST = Convert.ToDecimal(x.SGST),
                                IGST = Convert.ToDecimal(x.IGST),
                                Cess = Convert.ToDecimal(x.Cess),
                                Rate = Convert.ToDecimal(x.Rate),
                                BusinessType = x.BusinessType,
                                Document = x.Document
                            }).ToList();
                        }

                        // This check also catches the case where the filters removed every row.
                        if (lstIXVEBEXMetric.Count <= 0 && lstWBLCDN.Count <= 0)
                        {
                            return Json(new { Success = false, Message = "No GSTN data found.", Messageqry = "", RetYearMonth = DateMonth });
                        }
                    }
                    else
                    {
                        return Json(new { Success = false, Message = "Invalid GSTN Data.(Please select the correct JSON file downloaded from the GSTN portal.It should be JSON file of GSTR - 2.)", RetYearMonth = DateMonth });
                    }
                }
                else
                {
                    return Json(new { Success = false, Message = "No GSTN data found.", RetYearMonth = DateMonth });
                }
            }

            // The raw lines go to the view, and all three lists are kept in session under fixed
            // keys; each call replaces the previous values.
            ViewBag.Jsondata = lstIXVEBEX;

            Session["lstDVGST"] = lstIXVEBEX;
            Session["lstG2B2B"] = lstIXVEBEXMetric;
            Session["lstG2CDNR"] = lstWBLCDN;

            // FillGSTR2Data receives the grouped portal rows with the date clause, tag condition,
            // filter and flags, and fills lstB2BJSON and qrySOUT by reference. It returns the
            // model whose mismatched list is summarised below.
            objOnlineData = objIXVEBEX.FillGSTR2Data(iCompanyID, false, strSEDates, objPref, lstIXVEBEXMetric, lstWBLCDN, TIN, DateMonth, lstGFilter, sTagQry, ref lstB2BJSON, ref qrySOUT, iDamanDiv, iNewSec, objForPeriod);
            if (objOnlineData.lstMismatchedData != null && objOnlineData.lstMismatchedData.Count > 0)
            {
                // Mismatched invoices count distinct pairs of voucher type and invoice number, and
                // vendors count distinct CustomerVendor values. For example, three rows, two for
                // one invoice of vendor A and one for another invoice of A, give 2 invoices and 1
                // vendor.
                int mInvCount = objOnlineData.lstMismatchedData.GroupBy(x => new { x.VType, x.InvNo }).Count();
                int mVendorCount = objOnlineData.lstMismatchedData.GroupBy(x => x.CustomerVendor).Count();

                objOnlineData.MismatchedInvoices = mInvCount;
                objOnlineData.MismatchedVendors = mVendorCount;
            }
            else
            {
                // A null or empty mismatch list sets both counts to 0, so the view always receives
                // numbers.
                objOnlineData.MismatchedInvoices = 0;
                objOnlineData.MismatchedVendors = 0;
            }

            // The version value depends on the bValreNix_Version session entry, and isFocusX is
            // set only in the second branch.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                ViewBag.Version = "Lyte";
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }

            ViewBag.iCompId = iCompanyID;
            return PartialView("_GSTR2Grid", objOnlineData);
        }
        #endregion

    }
}

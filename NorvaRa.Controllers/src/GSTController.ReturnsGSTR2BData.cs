/*
 * Builds the GSTR-2B ITC reconciliation for a company and returns it as a partial view, as an
 * Excel file path, or as a JSON error. The GSTIN and place of supply are resolved first, either
 * from the selected tag or from preferences, with the same old-GSTIN rule as GSTR-1 filing, and
 * are kept in the shared controller fields. The chosen date option is turned into a transaction
 * date filter and a list of month-year keys, formatted as the month in two digits followed by the
 * four-digit year. When iRecoType is 2, an uploaded JSON, Excel or zip file is saved, unpacked if
 * needed, and checked against that GSTIN and return period before it is handed over. GetGSTR2BData
 * then builds the summary, which is stored in session and either rendered or written into an Excel
 * template.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.EMMA;
using DocumentFormat.OpenXml.Office2010.Excel;
using DocumentFormat.OpenXml.Spreadsheet;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using TelsaRix.Schema.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using QRCoder;
using DradeVel.IXVEBEX;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using DataSet = System.Data.DataSet;
using DataTable = System.Data.DataTable;
using Path = System.IO.Path;
using PagedList;
using DradeVel.Help;
using DradeVel.UI;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// iRecoType 2 reconciles against the uploaded JsonExcelFile. DateOption is "Date Range",
        /// "Quarterly" or a single month, and DateMonth holds the month or quarter text with its
        /// year. An Output of "Excel" returns a file path in place of the view. JSON replies carry
        /// value 0 for an error and 1 for success.
        /// </summary>
        public ActionResult ReturnsGSTR2BData(int iCompId, int iRecoType, GSTR1Filter _Filter, int iMETagVal, HttpPostedFileBase JsonExcelFile, string DateOption, string DateMonth, string StartDate, string EndDate, string Output)
        {
            string gstin = string.Empty;

            #region Initialization
            BLGSTR2B objBLGSTR2B = new BLGSTR2B();
            string outputFileName = string.Empty;
            string sMonth = string.Empty;
            string sGstin = string.Empty;
            string sMETagVal = string.Empty;
            int iimportType = 0;
            ViewBag.iCompId = iCompId;
            var iYearID = FConvert.GetYearId(iCompId);
            // Preferences for the company's current year decide between the tag path and the
            // preference path below.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearID, ref strError);
            #endregion

            #region Damn Diu Flag
            // The flag is only computed when DateMonth is given; otherwise it stays 0, so the
            // old-GSTIN rule can apply.
            int iDDFlag = 0;
            if (!string.IsNullOrWhiteSpace(DateMonth))
            {
                iDDFlag = objBLGen.GetDamanDiuFlag(DateMonth.Replace(" ", ""));
            }
            #endregion

            #region Multi Tag Processing
            string tagName = string.Empty;
            if (objPref.iTag > 0)
            {
                // The first tag row supplies the tag name used in the validation messages.
                List<TagDetails> taglist = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (taglist != null && taglist.Count() > 0)
                {
                    tagName = taglist[0].MasterName;
                    string ExcelGstin = string.Empty;
                    bool isGroupGSTIN = false;
                    iMultiTag = iMETagVal;
                    // With tags enabled but none selected, the action returns null and no
                    // reconciliation runs.
                    if (iMultiTag <= 0)
                        return null;

                    decimal aggregateTurnOverLY = 0;
                    decimal aggregateTurnOverAprJun = 0;
                    ExcelGstin = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref isGroupGSTIN, ref aggregateTurnOverLY, ref aggregateTurnOverAprJun, ref strError);
                    // The tag's last-year aggregate turnover must be positive before anything else
                    // is done.
                    if (aggregateTurnOverLY <= 0)
                    {
                        return Json(new { value = 0, message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + tagName + ")." });
                    }

                    int dmanOldState = 0;
                    strError = string.Empty;
                    string damanOldGSTIN = iDDFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, iMultiTag, ref dmanOldState, ref strError);
                    // The old GSTIN is used only when the flag is 0 and the tag's old state comes
                    // back as 25, and it must not be empty in that case.
                    if (iDDFlag == 0 && dmanOldState == 25)
                    {
                        if (string.IsNullOrWhiteSpace(damanOldGSTIN))
                        {
                            return Json(new { value = 0, message = "Selected tag (" + tagName + ") in OLD GSTIN can not be empty." });
                        }
                        sPrefGSTIN = damanOldGSTIN;
                        iPrefPlaceofSupply = dmanOldState;

                    }
                    else
                    {
                        #region Selected tag gst in can not be empty.
                        // Otherwise the tag's current GSTIN is required, and its state becomes the
                        // place of supply.
                        if (string.IsNullOrWhiteSpace(ExcelGstin))
                        {
                            return Json(new { value = 0, message = "Selected tag (" + tagName + ") in GSTIN can not be empty." });
                        }
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref isGroupGSTIN, ref strError);
                        sPrefGSTIN = ExcelGstin;
                        #endregion
                    }
                    // The tag turnovers override the preference values for this request.
                    objPref.fAggregateTurnOverLFY = aggregateTurnOverLY;
                    objPref.fAggregateTurnOverAprJun = aggregateTurnOverAprJun;
                    sGstin = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref strError);
                    if (string.IsNullOrWhiteSpace(sGstin))
                        sGstin = iMultiTag.ToString();
                    // sTagQry restricts the transactions to the selected tag value, or to the tag
                    // id as text when the value is empty.
                    sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sGstin);
                    gstin = sPrefGSTIN;
                }
                else
                {
                    return Json(new { value = 0, message = "Selected tag does not exists." });
                }
            }
            else
            {
                int placeOfSupply = 0;
                // A failed parse leaves the old state at 0, which selects the current GSTIN and
                // state from preferences.
                if (int.TryParse(objPref.sOLDStateCode, out placeOfSupply)) { }
                if (iDDFlag == 0 && placeOfSupply > 0)
                {
                    sPrefGSTIN = objPref.sOLDGSTIN;
                    iPrefPlaceofSupply = placeOfSupply;
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    // An empty state code gives 0; a non-numeric one throws, because this action
                    // has no catch block.
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }
                gstin = sPrefGSTIN;
            }
            #endregion

            string tempPath = Path.GetTempPath();
            string logFileName = string.Empty;
            List<string> monthYear = new List<string>();
            #region Getting Qry
            int isGSTR2B = 0;
            int isGSTR1B = 0;
            string sTransactionDateMonthYearQry = string.Empty;
            GSTR2ForPeriod fp = new GSTR2ForPeriod();
            fp.iCompanyId = iCompId;
            // Return period of the selected month; an uploaded file's period must equal it.
            string sRetPeriod = objBLGen.GetRetPeriod(DateMonth);
            ViewBag.DateOption = DateOption;
            ViewBag.YearDropDown = DateMonth;
            ViewBag.sellarGSTIN = gstin;
            ViewBag.QuarterMonth = new List<IDName>();
            if (DateOption == "Date Range")
            {
                long iSDate = 0;
                long iEDate = 0;
                DateTime sDate = new DateTime();
                DateTime eDate = new DateTime();
                BL_DateTime objBL_DateTime = new BL_DateTime();
                if (!string.IsNullOrWhiteSpace(StartDate))
                {
                    StartDate = StartDate.Trim();
                    // Each date string goes through the integer date form; the start is moved to
                    // the first day of its month and the end to the last day, using DaysInMonth.
                    int sInt = new BL_DateTime().StringToIntDate(StartDate);
                    Date startDate = new BL_DateTime().IntToDate(sInt);
                    sDate = new DateTime(startDate.Year, startDate.Month, 1);
                    sDate = new DateTime(startDate.Year, startDate.Month, 1);
                    fp.FromPeriod = StartDate;
                    fp.dtFromPeriod = sDate;
                }
                if (!string.IsNullOrWhiteSpace(EndDate))
                {
                    EndDate = EndDate.Trim();
                    int eInt = new BL_DateTime().StringToIntDate(EndDate);
                    Date et = new BL_DateTime().IntToDate(eInt);
                    int m = DateTime.DaysInMonth(et.Year, et.Month);
                    eDate = new DateTime(et.Year, et.Month, m);
                    fp.ToPeriod = EndDate;
                    fp.dtToPeriod = eDate;
                }
                // A blank StartDate or EndDate leaves the matching DateTime at its default before
                // it is converted here.
                iSDate = objBL_DateTime.DateToInt(sDate);
                iEDate = objBL_DateTime.DateToInt(eDate);
                // An inverted range re-renders the empty ITC view with a message, with version
                // flags set from the session.
                if (iEDate < iSDate)
                {
                    ViewBag.Message = "From Period should not exceeds To Period";
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                    return PartialView("_GSTR2BITC");
                }
                else
                {
                    int startMonth = sDate.Month;
                    int year = sDate.Year;
                    string FromStartMonth = (startMonth.ToString().Length == 1) ? "0" + startMonth : startMonth.ToString() + year;
                    string prStartMonth = string.Empty;
                    // Adds one key per month from start to end inclusive, and it is the break that
                    // ends the loop. For example, month 11 of year Y up to month 2 of Y+1 gives
                    // "11Y", "12Y", "01(Y+1)" and "02(Y+1)".
                    while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(startMonth) + " " + eDate.Year != prStartMonth)
                    {
                        prStartMonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(startMonth) + " " + year;
                        string prStartmmm = startMonth.ToString().Length == 1 ? "0" + startMonth : startMonth.ToString();
                        monthYear.Add(prStartmmm + year);
                        if (eDate.Year <= Convert.ToInt32(year) && eDate.Month <= startMonth)
                            break;
                        // Passing December rolls over to January of the next year.
                        if (++startMonth == 13) { ++year; startMonth = 1; }
                    }
                    // The two flags are set only when BL_General.bCrDrbodyFlds is on and the start
                    // is on or after the fixed cut-off dates shown.
                    if (BL_General.bCrDrbodyFlds)
                    {
                        if (sDate >= new DateTime(2018, 2, 1))
                            isGSTR2B = 1;
                        if (sDate >= new DateTime(2021, 4, 1))
                            isGSTR1B = 1;
                    }
                    fp.bForPeriod = true;
                    // The range filter compares the integer dates on the current year's header
                    // table.
                    sTransactionDateMonthYearQry += " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iSDate + " and " + iEDate + "";
                }
            }
            else
            {
                // The year is read from the last four characters of DateMonth, and the month
                // number from its first three characters, lower-cased.
                int Year = Convert.ToInt32(DateMonth.Substring(Math.Max(0, DateMonth.Length - 4)));//Getting last four letters.
                string shortMonthQry = objBLGen.GetMonthNum(DateMonth.Substring(0, 3).ToLower());
                string shortMonthYearQry = shortMonthQry + Year.ToString();
                monthYear.Add(shortMonthYearQry);
                string sDM = DateMonth.Replace(" ", "");
                sMonth = Year.ToString();
                // sMETagVal becomes the period text without the year; in the quarterly case it is
                // replaced below by the full quarter name used in the export file name.
                sMETagVal = sDM.Remove(sDM.Length - 4).Trim();
                // GetSEDatesQry builds the date filter and sets the isGSTR2B and isGSTR1B flags
                // through ref.
                sTransactionDateMonthYearQry = objBLG1.GetSEDatesQry(DateMonth.Replace(" ", ""), ref isGSTR2B, ref isGSTR1B);
                if (DateOption == "Quarterly")
                {
                    List<IDName> quarterMonth = new List<IDName>();
                    // Item 0, "All", heads the month picker for the quarter.
                    quarterMonth.Add(new IDName { ID = 0, Name = "All" });
                    // Quarter text contains a hyphen; after the year is dropped and the text
                    // lower-cased it must equal one of the four three-letter ranges such as
                    // "jan-mar".
                    if (sDM.Contains("-"))
                    {
                        #region caution
                        sDM = sDM.Remove(sDM.Length - 4).Trim().ToLower();
                        List<string> mY = new List<string>();
                        if (sDM == "jan-mar")
                        {
                            quarterMonth.Add(new IDName { ID = 1, Name = "January " + Year });
                            quarterMonth.Add(new IDName { ID = 2, Name = "February " + Year });
                            quarterMonth.Add(new IDName { ID = 3, Name = "March " + Year });
                            mY.Add("01" + Year);
                            mY.Add("02" + Year);
                            mY.Add("03" + Year);
                            sMETagVal = "January-March";
                        }
                        else if (sDM == "apr-jun")
                        {
                            quarterMonth.Add(new IDName { ID = 1, Name = "April " + Year });
                            quarterMonth.Add(new IDName { ID = 2, Name = "May " + Year });
                            quarterMonth.Add(new IDName { ID = 3, Name = "June " + Year });
                            mY.Add("04" + Year);
                            mY.Add("05" + Year);
                            mY.Add("06" + Year);
                            sMETagVal = "April-June";
                        }
                        else if (sDM == "jul-sep")
                        {
                            quarterMonth.Add(new IDName { ID = 1, Name = "July " + Year });
                            quarterMonth.Add(new IDName { ID = 2, Name = "August " + Year });
                            quarterMonth.Add(new IDName { ID = 3, Name = "September " + Year });
                            mY.Add("07" + Year);
                            mY.Add("08" + Year);
                            mY.Add("09" + Year);
                            sMETagVal = "July-September";
                        }
                        else if (sDM == "oct-dec")
                        {
                            quarterMonth.Add(new IDName { ID = 1, Name = "October " + Year });
                            quarterMonth.Add(new IDName { ID = 2, Name = "November " + Year });
                            quarterMonth.Add(new IDName { ID = 3, Name = "December " + Year });
                            mY.Add("10" + Year);
                            mY.Add("11" + Year);
                            mY.Add("12" + Year);
                            sMETagVal = "October-December";
                        }
                        ViewBag.QuarterMonth = quarterMonth;
                        // The month keys are replaced by the three quarter months only when a
                        // known quarter was matched; otherwise the single month key built above
                        // stays.
                        if (mY.Count > 0)
                        {
                            monthYear = mY;
                        }
                        #endregion
                    }
                }
            }
            #endregion

            #region Check gst fields valid
            string response = string.Empty;
            #region ShowMissingFields page removed from Reconciliation
            // Missing GST fields are written to a log whose path goes to ViewBag.Exception, but
            // processing continues either way.
            var val = objBLGen.CheckGSTFieldsValid(iCompId, ref strError, isGSTR2B);
            if (val != null)
            {
                if (val.ToString().Trim() != "")
                {
                    if (val.ToString().Trim() != "")
                        objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + val.ToString(), ref logFileName);
                    string fileName = tempPath + @"DradeVelLog\" + logFileName;
                    ViewBag.Exception = fileName;
                    ViewBag.CountRows = "";
                    ViewBag.Summarylist = new List<GSTR1Report>();
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                }
            }
            #endregion
            #endregion

            TelsaRix.Schema.Models.GSTR2B.GSTR2B_Data jsonData = new TelsaRix.Schema.Models.GSTR2B.GSTR2B_Data();
            GSTR2BExcelData _excelData = null;
            string sJsonPath = string.Empty;
            // Only reconciliation type 2 reads an uploaded file; the other types pass an empty
            // jsonData and a null _excelData.
            if (iRecoType == 2)
            {
                if (JsonExcelFile != null && JsonExcelFile.ContentLength != 0)
                {
                    var fileName = Path.GetFileName(JsonExcelFile.FileName);
                    string ext = Path.GetExtension(fileName);
                    // Extension is checked on the uploaded name before it is saved, and again on
                    // the resolved path.
                    if (ext != ".zip" && ext != ".json" && ext != ".xls" && ext != ".xlsx")
                    {
                        return Json(new { value = 0, message = "Reconciliation accepts Zip, Json and Excel files only.", DateMonth });
                    }
                    var filePath = Server.MapPath("~/Uploads");
                    if (CreateFolderIfNeeded(filePath))
                    {
                        // The file keeps its uploaded name under ~/Uploads, so an upload with the
                        // same name replaces the earlier one.
                        JsonExcelFile.SaveAs(Path.Combine(filePath, fileName));
                    }
                    string path = Server.MapPath(Url.Content(@"~/Uploads/" + fileName ?? ""));
                    sJsonPath = path;

                    if (string.IsNullOrWhiteSpace(sJsonPath))
                        return null;
                    ext = Path.GetExtension(path);

                    if (ext != ".zip" && ext != ".json" && ext != ".xls" && ext != ".xlsx")
                    {
                        return Json(new { value = 0, message = "Reconciliation accepts Zip, Json and Excel files only.", DateMonth });
                    }
                    #region Zip to json
                    if (ext == ".zip")
                    {
                        string basedirctory = AppDomain.CurrentDomain.BaseDirectory.ToString();
                        string targetFolder = basedirctory + "GSTExtractJson";
                        // Each zip is extracted into a new GUID-named folder under GSTExtractJson
                        // at the root of the application's drive, so repeated uploads do not
                        // collide.
                        targetFolder = Path.Combine(basedirctory.Substring(0, 3) + "GSTExtractJson", Guid.NewGuid().ToString("N"));

                        ZipFile.ExtractToDirectory(path, targetFolder);
                        path = targetFolder;
                        if (!Directory.Exists(path))
                        {
                            return Json(new { value = 0, message = "Selected directory not exist.", DateMonth });
                        }
                        System.IO.DirectoryInfo filesinfo = new System.IO.DirectoryInfo(path);
                        System.IO.FileInfo[] files = filesinfo.GetFiles();

                        if (files != null && files.Count() > 0)
                        {
                            // Only the first file found in the extracted folder is used.
                            path = path + "\\" + files[0].Name;
                            if (!System.IO.File.Exists(path))
                            {
                                return Json(new { value = 0, message = "Selected file not exist.", DateMonth });
                            }
                        }
                        else
                        {
                            return Json(new { value = 0, message = "No file found in imported zip file.", DateMonth });
                        }
                    }
                    #endregion
                    #region Excel and Json Validation
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        // The extension is recomputed so that a zip is judged by the file it
                        // contained.
                        ext = Path.GetExtension(path);
                    }
                    if (ext == ".xls" || ext == ".xlsx")
                    {
                        iimportType = 2;
                        bool bvalidate = false;
                        // A true bvalidate means the workbook does not match the expected
                        // template.
                        _excelData = objBLGSTR2B.GetExcelData(DateOption, path, ref bvalidate);
                        if (bvalidate)
                        {
                            return Json(new { value = 0, message = "Excel Template not matched.", DateMonth });
                        }
                        if (!string.IsNullOrWhiteSpace(_excelData.ErrMsg))
                        {
                            return Json(new { value = 0, message = _excelData.ErrMsg, DateMonth });
                        }
                        // The workbook's GSTIN must equal the resolved sPrefGSTIN; the message
                        // names the tag when one is in use.
                        if (_excelData.GSTIN != sPrefGSTIN)
                        {
                            if (!(string.IsNullOrWhiteSpace(tagName)))
                            {
                                return Json(new { value = 0, message = "The file provided does not belong to the GSTIN defined in the selected " + tagName + ".", DateMonth });
                            }
                            else
                            {
                                return Json(new { value = 0, message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth });
                            }
                        }
                        // The workbook's return period must equal the period derived from
                        // DateMonth.
                        if (_excelData.ReturnPeriod != sRetPeriod)
                        {
                            return Json(new { value = 0, message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth });
                        }

                    }
                    else if (ext == ".json")
                    {
                        iimportType = 1;
                        string mtext = System.IO.File.ReadAllText(path);
                        if (string.IsNullOrWhiteSpace(mtext))
                        {
                            return Json(new { value = 0, message = "No data found in imported file.", DateMonth });
                        }
                        // JSON files are deserialized straight into the GSTR-2B model, then
                        // checked on data.gstin and data.rtnprd in the same way as Excel files.
                        jsonData = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.GSTR2B.GSTR2B_Data>(mtext);
                        if (jsonData.data.gstin != sPrefGSTIN)
                        {
                            if (!(string.IsNullOrWhiteSpace(tagName)))
                            {
                                return Json(new { value = 0, message = "The file provided does not belong to the GSTIN defined in the selected " + tagName + ".", DateMonth });
                            }
                            else
                            {
                                return Json(new { value = 0, message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth });
                            }
                        }
                        if (jsonData.data.rtnprd != sRetPeriod)
                        {
                            return Json(new { value = 0, message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth });
                        }
                    }
                    #endregion
                }
            }
            else if (iRecoType == 3)
            {
               
            }

            // Import type 1 is JSON and 2 is Excel; 0 means no file was read. The month keys, date
            // filter, tag query and flags built above decide which transactions are reconciled.
            var summary = objBLGSTR2B.GetGSTR2BData(iCompId, iYearID, iRecoType, iimportType, objPref, DateOption, DateMonth, monthYear, sTransactionDateMonthYearQry, sTagQry, _Filter, isGSTR2B, isGSTR1B, fp, false, jsonData, _excelData, ref response);
            // The summary is kept in Session["G2BITCData"] for later requests in the same session.
            Session["G2BITCData"] = summary;
            if (!string.IsNullOrWhiteSpace(response))
            {
                // A non-empty response is the path of a validation log, shown in the view.
                ViewBag.ValidationLogPath = response;
            }
            ViewBag.sJsonPath = "";
            // A message on the summary ends the request as a JSON error before any export or view.
            if (!string.IsNullOrWhiteSpace(summary.Message))
                return Json(new { value = 0, message = summary.Message, DateMonth });
            else if (Output == "Excel")
            {
                #region Downloading Excel
                string basedirctory = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string templatePath = basedirctory + "GST Template"; //base directory + templates folder
                string templateFile = "DradeVelR2B_Reconciliation_Report.xlsx";
                // Quarterly output uses its own template; every other date option uses the
                // standard one.
                if (DateOption == "Quarterly")
                {
                    templateFile = "DradeVelR2B_Reconciliation_Quarter_Report.xlsx";
                }
                string fullTemplatePath = templatePath + "\\" + templateFile;
                if (System.IO.File.Exists(fullTemplatePath))
                {
                    string outputFolder = Path.GetTempPath() + "GSTR2B Upload";
                    if (!Directory.Exists(outputFolder)) { Directory.CreateDirectory(outputFolder); }
                    // For example, the quarter "April-June", the year in sMonth, the time 143005
                    // and the GSTIN give "April-June" + year + "_143005_" + GSTIN + ".xlsx".
                    string fileName = sMETagVal + sMonth + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                    outputFileName = outputFolder + "\\" + fileName;

                    string sErrorMsg = string.Empty;
                    // Company name for the tag in iMultiTag; without tags that field is not set in
                    // this action and keeps its current value.
                    string CompanyName = objBLGSTR2B.GetGSTINCompanyName(iCompId, iMultiTag);

                    string file1 = "C:\\\\Windows\\\\SysWOW64\\\\config\\\\systemprofile\\\\Desktop";
                    string file2 = "C:\\\\Windows\\\\System32\\\\config\\\\systemprofile\\\\Desktop";

                    try
                    {
                        // Creates the system-profile Desktop folders under SysWOW64 and System32
                        // when they are missing; any error here is ignored and the export still
                        // runs.
                        if (!Directory.Exists(file1))
                        {
                            objBLGen.GrantPermission("C:\\\\Windows\\\\SysWOW64\\\\config\\\\systemprofile");
                            objBLGen.GrantAccess("C:\\\\Windows\\\\SysWOW64\\\\config\\\\systemprofile");
                            Directory.CreateDirectory(file1);
                        }
                        if (!Directory.Exists(file2))
                        {
                            objBLGen.GrantPermission("C:\\\\Windows\\\\System32\\\\config\\\\systemprofile");
                            objBLGen.GrantAccess("C:\\\\Windows\\\\System32\\\\config\\\\systemprofile");
                            Directory.CreateDirectory(file2);
                        }
                    }
                    catch (Exception) { }

                    // Fills the template copy at outputFileName; success returns that path with
                    // value 1, and failure returns sErrorMsg or a generic message.
                    bool value = objBLGSTR2B.UploadDataToExcelTemplate(DateOption, fullTemplatePath, outputFileName, summary, CompanyName, sPrefGSTIN, sMonth, sMETagVal, ref sErrorMsg);
                    if (value)
                    {
                        return Json(new { value = 1, message = outputFileName });
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(sErrorMsg))
                            return Json(new { value = 0, message = sErrorMsg });
                        else
                            return Json(new { value = 0, message = "Export failed." });
                    }
                }
                else
                {
                    return Json(new { value = 0, message = "GSTR2B upload template file(" + templateFile + ") does not exists in GST Template folder." });
                }
                #endregion
            }
            // When no Excel output is requested, the summary is rendered in the ITC partial view.
            return PartialView("_GSTR2BITC", summary);
        }
    }
}

/*
 * Handles one GSTR2B input-tax-credit request from start to finish. It first works out the GSTIN
 * and place of supply to use, either from a selected tag or from GST preferences. It then turns
 * the chosen period into a list of MMYYYY month keys and a date filter, and checks that the
 * required GST fields exist. For reconciliation type 2 it reads uploaded JSON, Excel or zip files
 * into one merged GSTR2B_Data or one Excel data object. BLGSTR2B.GetGSTR2BData builds the result,
 * which is stored in session and returned as a partial view, a JSON error or a filled Excel file.
 * Class-level fields such as objPref, sPrefGSTIN, iMultiTag and sTagQry are set along the way, so
 * step order matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using System.Runtime.Serialization;
using System.IO.Compression;
using System.IO;
using DradeVel.IXVEBEX;
using System.Web.Script.Serialization;
using PagedList;
using System.Text;
using Focus.GSTN.API;
using Focus.GSTN.API.Models;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR2B;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    { 
        /// <summary>
        /// The response type depends on the path taken. Validation failures return JSON with status
        /// 0 and a Message, and some also carry DateMonth. A successful Excel export returns status
        /// 1 with the server-side file path. The normal path returns the _GSTR2BITC partial view. A
        /// tag value that is not positive returns null, which MVC renders as an empty response.
        /// DateOption is compared against the literal strings "Date Range" and "Quarterly"; any
        /// other value is handled as a single month. Only iRecoType 2 reads JsonExcelFile.
        /// </summary>
        public ActionResult GSTR2BITC(int iCompId, int iRecoType, GSTR1Filter _Filter, int iMETagVal, IEnumerable<HttpPostedFileBase> JsonExcelFile, string DateOption, string DateMonth, string StartDate, string EndDate, string Output)
        {
            // Always ends up equal to sPrefGSTIN, whichever branch resolves it. It is shown to the
            // view as the seller GSTIN and passed to the Excel export as the GSTIN the report was
            // built for.
            string sUploadUsing = string.Empty;
            BLGSTR2B objGstr2B = new BLGSTR2B();
            string Digits = string.Empty;
            string PeriodName = string.Empty;
            // Holds the tag list handed to GetTagQryIsGroup. When the group lookup returns
            // nothing, it falls back to the single selected tag id as text.
            string sFldsMSME = string.Empty;
            // Records which kind of file was parsed: 0 means none, 1 means JSON and 2 means Excel.
            // When an upload mixes files, the last file processed sets the value passed to
            // GetGSTR2BData.
            int iImportSource = 0;

            ViewBag.iCompId = iCompId;

            // The year id and the preferences it selects are loaded before anything else. Every
            // later branch reads objPref, and the tag branch also overwrites its turnover figures.
            int iYearId = FConvert.GetYearId(iCompId);
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref strError);

            // Starts at 0 and changes only when a month string is supplied. Spaces are stripped
            // before the lookup, so "Nov 2024" is sent as "Nov2024". A value of 1 later skips the
            // old-GSTIN lookup, and 0 allows the old GSTIN and state to be chosen.
            var iDOptions = 0;
            if (!string.IsNullOrWhiteSpace(DateMonth))
            {
                iDOptions = objBLGen.GetDamanDiuFlag(DateMonth.Replace(" ", ""));
            }

            string sBranch = string.Empty;
            // A positive iTag means preferences define a tag master. In that case the GSTIN, state
            // and turnover must come from the tag value picked on the screen (iMETagVal), not from
            // the preference record.
            if(objPref.iTag > 0)
            {
                // Only the first returned row is used, and only for its MasterName. That name is
                // the label inserted into every tag-related error message below. A null or empty
                // list ends the request with "Selected tag does not exists."
                List<TagDetails> lsta = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lsta != null && lsta.Count() > 0)
                {
                    sBranch = lsta[0].MasterName;
                    string sTagGSTIN = string.Empty;
                    bool bGroupFlag = false;
                    // Copies the caller's tag value into the class-level iMultiTag, which the
                    // Excel export later passes to GetGSTINCompanyName. A zero or negative value
                    // stops the action before any lookup and returns null.
                    iMultiTag = iMETagVal;

                    if (!(iMultiTag > 0))
                    {
                        return null;
                    }

                    // The lookup fills both turnover figures and the group flag through ref
                    // parameters. Both figures start at 0, so a tag with no stored turnover leaves
                    // the last-financial-year figure at 0 and fails the next check.
                    decimal dAggregateTurnOverLFY, dAggregateTurnOverAprJun;
                    dAggregateTurnOverLFY = dAggregateTurnOverAprJun = 0;

                    sTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bGroupFlag, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                    // The last-financial-year aggregate turnover must be strictly positive. Zero
                    // or a negative amount rejects the request and names the tag in the message.
                    // The April–June figure is not checked here.
                    if(dAggregateTurnOverLFY <= 0)
                        return Json(new { status = 0, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sBranch + ")." });

                    int PrefPOS = 0;
                    strError = string.Empty;
                    // When the flag is 1 the old-GSTIN lookup is skipped and PrefPOS stays 0.
                    // Because of that the next condition fails and the tag's current GSTIN is
                    // used. strError is cleared first so that only this lookup's error can remain
                    // in it.
                    string sTagOldGstin = iDOptions == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, iMultiTag, ref PrefPOS, ref strError);
                    // The old GSTIN and its state are used only when the flag is 0 and the lookup
                    // reports place of supply 25. In that case an empty old GSTIN is an error
                    // rather than a reason to fall back to the current GSTIN.
                    if (iDOptions == 0 && PrefPOS == 25)
                    {
                        if (string.IsNullOrWhiteSpace(sTagOldGstin))
                        {
                            return Json(new { status = 0, Message = "Selected tag (" + sBranch + ") in OLD GSTIN can not be empty." });
                        }
                        sPrefGSTIN = sTagOldGstin;
                        iPrefPlaceofSupply = PrefPOS;
                    }
                    else
                    {
                        // Every other case uses the tag's current GSTIN and asks for the state
                        // separately. An empty GSTIN rejects the request before the state lookup
                        // runs.
                        if (string.IsNullOrWhiteSpace(sTagGSTIN))
                        {
                            return Json(new { status = 0, Message = "Selected tag (" + sBranch + ") in GSTIN can not be empty." });
                        }
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref bGroupFlag, ref strError);
                        sPrefGSTIN = sTagGSTIN;
                    }
                    // The tag's turnover figures replace the preference values on the shared
                    // objPref. GetGSTR2BData receives objPref, so it sees the tag's figures and
                    // not the company-level ones.
                    objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                    objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
                    // The group lookup may return several tag ids for a grouped tag. When it
                    // returns blank, the single selected id as text is used instead. For example,
                    // tag 7 with no group becomes "7".
                    sFldsMSME = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref strError);
                    if (string.IsNullOrWhiteSpace(sFldsMSME))
                    {
                        sFldsMSME = iMultiTag.ToString();
                    }

                    // Builds the tag filter stored in the class-level sTagQry. That field is later
                    // passed to GetGSTR2BData so only rows for these tag values are read.
                    sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sFldsMSME);
                    sUploadUsing = sPrefGSTIN;
                }
                else
                {
                    // A positive iTag whose tag data cannot be loaded stops the request. This
                    // happens before any period or file handling.
                    return Json(new { status = 0, Message = "Selected tag does not exists." });
                }
            }
            else
            {
                int iOldStateCode = 0;
                // If the old state code is blank or not numeric, TryParse sets iOldStateCode to 0.
                // That makes the old-GSTIN branch below unreachable.
                if(int.TryParse(objPref.sOLDStateCode, out iOldStateCode))
                {

                }
                // The old GSTIN and old state code are chosen only when the flag is 0 and a
                // positive old state code was parsed. Otherwise the current GSTIN and state code
                // from preferences apply.
                if (iDOptions == 0 && iOldStateCode > 0)
                {
                    sPrefGSTIN = objPref.sOLDGSTIN;
                    iPrefPlaceofSupply = iOldStateCode;
                }
                else {
                    sPrefGSTIN = objPref.sGSTIN;
                    // A blank state code gives place of supply 0. A non-numeric, non-blank code
                    // makes Convert.ToInt32 throw a FormatException, which this action does not
                    // catch.
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }
                sUploadUsing = sPrefGSTIN;
            }

            // The system temp folder is used only to build the log-file path shown to the view
            // when GST fields are missing.
            var DestinationPath = System.IO.Path.GetTempPath();
            var sLogFileName = string.Empty;

            // Collects one key per month as two-digit month plus four-digit year, for example "03"
            // followed by the year. It is passed to GetGSTR2BData as the list of months to load.
            var ArrList = new List<string>();
            // Both flags start at 0. They are raised either by the date thresholds in the Date
            // Range branch or by GetSEDatesQry in the month/quarter branch. iIsBody is also passed
            // to the GST field check.
            int iIsBody = 0;
            int iIsDN = 0;

            string sDateQry = string.Empty;

            // Carries the company and, in Date Range mode, the from/to period text and dates.
            // bForPeriod is set to true only in that mode.
            GSTR2ForPeriod objForPeriod = new GSTR2ForPeriod();
            objForPeriod.iCompanyId = iCompId;

            // The return-period code for the selected month. Every uploaded JSON or Excel file
            // must report exactly this value, or it is rejected as belonging to another period.
            string iPerId = objBLGen.GetRetPeriod(DateMonth);

            ViewBag.DateOption = DateOption;
            ViewBag.YearDropDown = DateMonth;
            ViewBag.sellarGSTIN = sUploadUsing;

            // Starts as an empty list so the view always receives one. It is filled only when a
            // quarter string is recognised.
            ViewBag.QuarterMonth = new List<IDName>();
            if (DateOption == "Date Range")
            {
                long iFromDate = 0;
                long iToDate = 0;
                DateTime DtmFromDate = new DateTime();
                DateTime DtmToDate = new DateTime();
                BL_DateTime objDate = new BL_DateTime();

                // The start text must end in a four-digit year and begin with a three-letter
                // month. "Nov <year>" gives that year and the month number GetMonthNum returns for
                // "nov". The from date is always day 1. Text shorter than three characters or
                // without a numeric year throws.
                if (!string.IsNullOrWhiteSpace(StartDate))
                {
                    StartDate = StartDate.Trim();
                    int iFromYear = Convert.ToInt32(StartDate.Substring(Math.Max(0, StartDate.Length - 4)));
                    string sFromMonth = objBLGen.GetMonthNum(StartDate.Substring(0, 3).ToLower());
                    DtmFromDate = new DateTime(iFromYear, Convert.ToInt32(sFromMonth), 1);
                    objForPeriod.FromPeriod = StartDate;
                    objForPeriod.dtFromPeriod = DtmFromDate;
                }

                // The end date is set to the last day of its month using DaysInMonth. For example,
                // February of a leap year gives day 29. This means the whole closing month falls
                // inside the range.
                if (!string.IsNullOrWhiteSpace(EndDate))
                {
                    EndDate = EndDate.Trim();
                    int iFromYear = Convert.ToInt32(EndDate.Substring(Math.Max(0, EndDate.Length - 4)));
                    string sToMonth = objBLGen.GetMonthNum(EndDate.Substring(0, 3).ToLower());
                    int iToday = DateTime.DaysInMonth(iFromYear, Convert.ToInt32(sToMonth));
                    DtmToDate = new DateTime(iFromYear, Convert.ToInt32(sToMonth), iToday);
                    objForPeriod.ToPeriod = EndDate;
                    objForPeriod.dtToPeriod = DtmToDate;
                }

                // If StartDate or EndDate is blank, the matching DateTime stays at its default
                // value. That value still goes through DateToInt and into the order check and the
                // query.
                iFromDate = objDate.DateToInt(DtmFromDate);
                iToDate = objDate.DateToInt(DtmToDate);

                // A range whose end comes before its start is not an error response. It returns
                // the empty partial view with a message, after setting the same version flags as
                // the other early exit.
                if (iToDate < iFromDate)
                {
                    ViewBag.Message = "From Period should not exceeds To Period";

                    // Convert.ToBoolean returns false for a missing session value, so a missing
                    // key selects the second label. The second branch also sets isFocusX from the
                    // preferences.
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                    {
                        ViewBag.Version = "Lyte";
                    }
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                    return PartialView("_GSTR2BITC");
                }

                var iFromMonth = DtmFromDate.Month;
                var iFromYear1 = DtmFromDate.Year;

                // Holds the name and year of the last month added. The loop condition compares it
                // with the current month's name paired with the to-date's year, as an extra stop
                // beside the explicit break.
                var sAvoidSameMonth = string.Empty;

                // Walks month by month from the from date. For November of year Y to February of
                // Y+1 it adds 11Y, 12Y, 01(Y+1) and 02(Y+1). At February the to-year is no longer
                // greater and 2 is not greater than 2, so the loop breaks. Month names come from
                // the current culture.
                while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iFromMonth) + " " + DtmToDate.Year != sAvoidSameMonth)
                {
                    sAvoidSameMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iFromMonth) + " " + iFromYear1.ToString();
                    // Pads single-digit months with a leading zero, so month 3 becomes "03". Every
                    // key therefore has the same two-digit prefix that the quarter lists below
                    // also use.
                    var iMonth = iFromMonth.ToString().Length == 1 ? "0" + iFromMonth : iFromMonth.ToString();
                    ArrList.Add(iMonth + iFromYear1);

                    // The loop keeps advancing while the to-date is in a later year or a later
                    // month of the same year. Otherwise it breaks before adding anything past the
                    // end month.
                    if (DtmToDate.Year > Convert.ToInt32(iFromYear1) || DtmToDate.Month > iFromMonth)
                        iFromMonth += 1;
                    else
                        break;
                    // Rolls December over to January of the next year, so a range crossing a year
                    // boundary keeps producing keys.
                    if (iFromMonth == 13)
                    {
                        iFromMonth = 1;
                        iFromYear1 += 1;
                    }

                }

                // The flags are raised only when the global switch is on. Each flag depends on the
                // range's start date, not its end, reaching its own fixed threshold date. A range
                // that starts before the first threshold leaves both flags at 0 even if it ends
                // after them.
                if (BL_General.bCrDrbodyFlds)
                {
                    if (DtmFromDate >= new DateTime(2018, 2, 1))
                    {
                        iIsBody = 1;
                    }
                    if (DtmFromDate >= new DateTime(2021, 4, 1))
                    {
                        iIsDN = 1;
                    }
                }

                // Marks the period object as a range. The SQL date filter then uses the header
                // table whose name carries the current year id and compares its integer iDate
                // between the two converted dates, both bounds included.
                objForPeriod.bForPeriod = true;
                sDateQry = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iFromDate + " and " + iToDate + "";
            }
            else
            {
                // For month or quarter selections the last four characters give the year and the
                // first three give the month. For a quarter such as "Jan-Mar <year>", the month is
                // taken from "jan", so the list briefly holds that single key.
                int iYear = Convert.ToInt32(DateMonth.Substring(Math.Max(0, DateMonth.Length - 4)));
                string sMonth = objBLGen.GetMonthNum(DateMonth.Substring(0, 3).ToLower());
                var sComMonYear = sMonth + iYear;
                ArrList.Add(sComMonYear);
                // With spaces removed, dropping the last four characters leaves the period text.
                // "Nov <year>" gives "Nov" and "Jan-Mar <year>" gives "Jan-Mar". PeriodName and
                // Digits (the year) later form the start of the exported file name.
                var sQuarterMonth = DateMonth.Replace(" ", "");
                Digits = iYear.ToString();
                PeriodName = sQuarterMonth.Remove(sQuarterMonth.Length - 4).Trim();
                // GetSEDatesQry builds the date filter for the selected period and sets iIsBody
                // and iIsDN through ref parameters. This replaces the threshold checks used in
                // Date Range mode.
                sDateQry = objBLG1.GetSEDatesQry(DateMonth.Replace(" ", ""), ref iIsBody, ref iIsDN);
                if (DateOption == "Quarterly")
                {
                    // The quarter drop-down always begins with an "All" entry with id 0, followed
                    // by the quarter's three months with ids 1 to 3.
                    var idlist = new List<IDName>();
                    idlist.Add(new IDName()
                    {
                        ID = 0,
                        Name = "All"
                    });
                    // Only strings containing a hyphen are treated as quarters. The period text is
                    // lower-cased before comparison, so "Jan-Mar" matches "jan-mar". An
                    // unrecognised quarter leaves only "All" in the drop-down and the single-month
                    // key in the list.
                    if (sQuarterMonth.Contains("-"))
                    {
                        sQuarterMonth = sQuarterMonth.Remove(sQuarterMonth.Length - 4).Trim().ToLower();

                        var qutlist = new List<string>();
                        // Each known quarter adds its three named months to the drop-down and
                        // three MMYYYY keys to qutlist. It also replaces PeriodName with the full
                        // month names, for example "January-March".
                        if (sQuarterMonth == "jan-mar")
                        {
                            idlist.Add(new IDName()
                            {
                                ID = 1,
                                Name = "January " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 2,
                                Name = "February " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 3,
                                Name = "March " + iYear
                            });
                            qutlist.Add("01" + iYear);
                            qutlist.Add("02" + iYear);
                            qutlist.Add("03" + iYear);
                            PeriodName = "January-March";
                        }
                        else if (sQuarterMonth == "apr-jun")
                        {
                            idlist.Add(new IDName()
                            {
                                ID = 1,
                                Name = "April " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 2,
                                Name = "May " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 3,
                                Name = "June " + iYear
                            });
                            qutlist.Add("04" + iYear);
                            qutlist.Add("05" + iYear);
                            qutlist.Add("06" + iYear);
                            PeriodName = "April-June";
                        }
                        else if (sQuarterMonth == "jul-sep")
                        {
                            idlist.Add(new IDName()
                            {
                                ID = 1,
                                Name = "July " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 2,
                                Name = "August " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 3,
                                Name = "September " + iYear
                            });
                            qutlist.Add("07" + iYear);
                            qutlist.Add("08" + iYear);
                            qutlist.Add("09" + iYear);
                            PeriodName = "July-September";
                        }
                        else if (sQuarterMonth == "oct-dec")
                        {
                            idlist.Add(new IDName()
                            {
                                ID = 1,
                                Name = "October " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 2,
                                Name = "November " + iYear
                            });
                            idlist.Add(new IDName()
                            {
                                ID = 3,
                                Name = "December " + iYear
                            });
                            qutlist.Add("10" + iYear);
                            qutlist.Add("11" + iYear);
                            qutlist.Add("12" + iYear);
                            PeriodName = "October-December";
                        }

                        // The quarter list replaces the single-month key only when a quarter was
                        // matched. That way ArrList is never left empty by an unknown quarter
                        // string.
                        ViewBag.QuarterMonth = idlist;
                        if (qutlist.Count > 0)
                        {
                            ArrList = qutlist;
                        }
                    }
                }
            }


            var checkFields = new StringBuilder();

            // Returns the names of required GST fields missing for this company. iIsBody decides
            // whether body-level fields are also required. A null or blank result lets the request
            // continue.
            checkFields = objBLGen.CheckGSTFieldsValid(iCompId, ref strError, iIsBody);

            if (checkFields != null)
            {
                if (checkFields.ToString().Trim() != "")
                {
                    //Code to log the missing column names.
                    if (checkFields.ToString().Trim() != "")
                        objGSTR1W.LogFile("GSTMissingFields", " GSTMissingFields : " + checkFields.ToString(), ref sLogFileName);

                    // The path shown to the user joins the temp folder, a log subfolder and the
                    // name that LogFile returns through its ref parameter.
                    ViewBag.Exception = DestinationPath + "DradeVelLog\\" + sLogFileName;

                    // The partial view is rendered with an empty row count and an empty summary
                    // list, so it can draw without report data.
                    ViewBag.CountRows = "";
                    ViewBag.Summarylist = new List<GSTR1Report>();

                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                    {
                        ViewBag.Version = "Lyte";
                    }
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }
                    return PartialView("_GSTR2BITC");
                }
            }

            // sJsonFile is filled by GetGSTR2BData with a validation log path. The extract folder
            // name gets a new GUID on every request, so concurrent requests never share an
            // extraction folder.
            string sJsonFile = string.Empty;
            string sExtractFolder = "GSTExtractJson\\" + Guid.NewGuid().ToString("N");
            // Starts with null data. The first parsed JSON file replaces this object completely,
            // and later files are merged into it. objExcelData stays null unless an Excel file is
            // read.
            GSTR2B_Data objGSTR2B_Data = new GSTR2B_Data();
            GSTR2BExcelData objExcelData = null;
            // Only reconciliation type 2 imports files. Any other type sends an empty GSTR2B_Data
            // and null Excel data to GetGSTR2BData, with iImportSource left at 0.
            if(iRecoType == 2)
            {
                if (JsonExcelFile != null)
                {
                    int iExcelCount = 0;
                    // The first pass only validates. It checks every upload's extension and allows
                    // at most one Excel file across direct uploads and zip contents. It returns
                    // before any file is parsed, so a bad file anywhere rejects the whole batch.
                    foreach (HttpPostedFileBase file in JsonExcelFile)
                    {
                        string extension = System.IO.Path.GetExtension(file.FileName);
                        // The extension comparison is case-sensitive, so "REPORT.JSON" is rejected
                        // even though ".json" is accepted.
                        if (extension != ".zip" && extension != ".json" && extension != ".xls" && extension != ".xlsx")
                        {
                            return Json(new { status = 0, Message = "Reconciliation accepts Zip, Json and Excel files only.", DateMonth = DateMonth }); ;
                        }
                        else
                        {
                            // The counter is shared with the zip scan below. For example, one
                            // direct .xlsx plus a zip containing another .xls reaches 2 and is
                            // rejected.
                            if (extension == ".xls" || extension == ".xlsx")
                            {
                                iExcelCount++;
                                if (iExcelCount > 1)
                                {
                                    return Json(new { status = 0, Message = "Select only one excel file." });
                                }
                            }
                        }
                        // A zip is saved and extracted in this pass only so its contents can be
                        // counted. The second pass saves and extracts it again before reading.
                        if (extension == ".zip")
                        {
                            //extract the zip file and upload all the files
                            string sUploadFolder = Server.MapPath("~/Uploads");
                            string sUploadFileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
                            // If CreateFolderIfNeeded returns false the file is not saved. The
                            // path is still built, and extraction then fails on the missing file.
                            if (CreateFolderIfNeeded(sUploadFolder))
                            {
                                file.SaveAs(System.IO.Path.Combine(sUploadFolder, sUploadFileName));
                            }
                            var zipFilePath = Server.MapPath(Url.Content("~/Uploads/" + sUploadFileName)); // Get complete file path in a string variable
                            string sZipPath = zipFilePath;
                            string sDirectory = AppDomain.CurrentDomain.BaseDirectory.ToString();
                            string OutputFilePath = sDirectory + "GSTExtractJson";
                            // The first assignment is replaced. The extraction folder ends up
                            // under the root of the drive holding the application. For an
                            // application in "D:\Sites\App\" this is "D:\" followed by the
                            // GUID-named extract folder.
                            OutputFilePath = sDirectory.Substring(0, 3) + sExtractFolder;
                            // The folder is deleted and recreated empty because
                            // ZipFile.ExtractToDirectory throws an IOException when a file it is
                            // writing already exists. Every zip in the same request uses the same
                            // folder, so each one replaces the files extracted by the previous
                            // one.
                            if (Directory.Exists(OutputFilePath))
                            {
                                Directory.Delete(OutputFilePath, true);
                            }
                            if (!Directory.Exists(OutputFilePath))
                            {
                                Directory.CreateDirectory(OutputFilePath);
                            }

                            ZipFile.ExtractToDirectory(sZipPath, OutputFilePath);
                            sZipPath = OutputFilePath;
                            if (!Directory.Exists(sZipPath))
                            {
                                return Json(new { status = 0, Message = "Selected directory not exist.", DateMonth = DateMonth });
                            }

                            DirectoryInfo di = new DirectoryInfo(sZipPath);
                            // DirectoryInfo.GetFiles() returns only top-level files. Anything
                            // inside a subfolder of the zip is neither counted nor read in either
                            // pass.
                            FileInfo[] fi = di.GetFiles();

                            // An archive with no top-level files rejects the whole upload with "No
                            // file found in imported zip file."
                            if (fi != null && fi.Count() > 0)
                            {
                                foreach (FileInfo fileInfo in fi)
                                {
                                    sZipPath = fileInfo.FullName;

                                    if (!System.IO.File.Exists(sZipPath))
                                    {
                                        return Json(new { status = 0, Message = "Selected file not exist.", DateMonth = DateMonth });
                                    }
                                    if (!string.IsNullOrWhiteSpace(sZipPath))
                                    {
                                        extension = Path.GetExtension(sZipPath);
                                    }

                                    // Files inside the zip are checked only for Excel extensions
                                    // here. Other extensions in the archive are not rejected; the
                                    // second pass simply reads only .xls, .xlsx and .json files.
                                    if (extension == ".xls" || extension == ".xlsx")
                                    {
                                        iExcelCount++;
                                        if (iExcelCount > 1)
                                        {
                                            return Json(new { status = 0, Message = "Select only one excel file." });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                return Json(new { status = 0, Message = "No file found in imported zip file.", DateMonth = DateMonth });
                            }
                        }
                    }

                    // The second pass saves, extracts and parses each file. Each file's data is
                    // then checked against the selected GSTIN and return period. Empty uploads
                    // (ContentLength 0) are skipped without a message.
                    foreach (HttpPostedFileBase file in JsonExcelFile)
                    {
                        if (file.ContentLength > 0)
                        {
                            // Each upload is saved again under a new GUID name, so the copies
                            // saved in the first pass are not reused.
                            string sUploadFolder = Server.MapPath("~/Uploads");
                            string sUploadFileName = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
                            if (CreateFolderIfNeeded(sUploadFolder))
                            {
                                file.SaveAs(System.IO.Path.Combine(sUploadFolder, sUploadFileName));
                            }
                            var zipFilePath = Server.MapPath(Url.Content("~/Uploads/" + sUploadFileName)); // Get complete file path in a string variable
                            string sZipPath = zipFilePath;
                            // This check runs on the mapped path, which always comes from a fixed
                            // folder plus a generated name, before the extension check.
                            if (string.IsNullOrWhiteSpace(sZipPath))
                            {
                                return null;
                            }

                            string extension = Path.GetExtension(zipFilePath);
                            if (extension != ".zip" && extension != ".json" && extension != ".xls" && extension != ".xlsx")
                            {
                                return Json(new { status = 0, Message = "Reconciliation accepts Zip, Json and Excel files only.", DateMonth = DateMonth }); ;
                            }
                            if (extension == ".zip")
                            {
                                //extract the zip file and upload all the files
                                string sDirectory = AppDomain.CurrentDomain.BaseDirectory.ToString();
                                string OutputFilePath = sDirectory + "GSTExtractJson";
                                // Uses the same drive-root folder as the first pass. The delete
                                // just below clears what the first pass left there before this zip
                                // is extracted again.
                                OutputFilePath = sDirectory.Substring(0, 3) + sExtractFolder;
                                if (Directory.Exists(OutputFilePath))
                                {
                                    Directory.Delete(OutputFilePath, true);
                                }
                                if (!Directory.Exists(OutputFilePath))
                                {
                                    Directory.CreateDirectory(OutputFilePath);
                                }
                                ZipFile.ExtractToDirectory(sZipPath, OutputFilePath);
                                sZipPath = OutputFilePath;
                                if (!Directory.Exists(sZipPath))
                                {
                                    return Json(new { status = 0, Message = "Selected directory not exist.", DateMonth = DateMonth });
                                }
                                DirectoryInfo di = new DirectoryInfo(sZipPath);
                                FileInfo[] fi = di.GetFiles();
                                if (fi != null && fi.Count() > 0)
                                {
                                    // Each top-level extracted file is handled by extension. The
                                    // GSTIN and period checks run inside the loop, so the first
                                    // mismatching file stops the request.
                                    foreach (FileInfo fileInfo in fi)
                                    {
                                        sZipPath = fileInfo.FullName;

                                        if (!System.IO.File.Exists(sZipPath))
                                        {
                                            return Json(new { status = 0, Message = "Selected file not exist.", DateMonth = DateMonth });
                                        }
                                        if (!string.IsNullOrWhiteSpace(sZipPath))
                                        {
                                            extension = Path.GetExtension(sZipPath);
                                        }

                                        // An Excel file inside the zip is parsed by GetExcelData
                                        // for the chosen DateOption. A template mismatch, an error
                                        // message from the parser, a different GSTIN or a
                                        // different return period each end the request with their
                                        // own message.
                                        if (extension == ".xls" || extension == ".xlsx")
                                        {
                                            iImportSource = 2;
                                            bool bTemplateError = false;
                                            objExcelData = objGstr2B.GetExcelData(DateOption, sZipPath, ref bTemplateError);
                                            if (bTemplateError)
                                            {
                                                return Json(new { status = 0, Message = "Excel Template not matched.", DateMonth = DateMonth });
                                            }
                                            if (!string.IsNullOrWhiteSpace(objExcelData.ErrMsg))
                                            {
                                                return Json(new { status = 0, Message = objExcelData.ErrMsg, DateMonth = DateMonth });
                                            }
                                            // The file's GSTIN must equal sPrefGSTIN exactly, as
                                            // an ordinal and case-sensitive comparison. The
                                            // message names the tag when one was used and the GST
                                            // preferences otherwise.
                                            if (objExcelData.GSTIN != sPrefGSTIN)
                                            {
                                                if (!string.IsNullOrWhiteSpace(sBranch))
                                                {
                                                    return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in the selected " + sBranch + ".", DateMonth = DateMonth });
                                                }
                                                else
                                                {
                                                    return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth = DateMonth });
                                                }
                                            }
                                            else if (objExcelData.ReturnPeriod != iPerId)
                                            {
                                                // The return period reported by the file must equal
                                                // the code derived from DateMonth.
                                                return Json(new { status = 0, Message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth = DateMonth });
                                            }
                                        }
                                        else if (extension == ".json")
                                        {
                                            // A JSON file is read whole and deserialised into
                                            // GSTR2B_Data with Newtonsoft.Json. A blank or
                                            // whitespace-only file is rejected before
                                            // deserialising.
                                            iImportSource = 1;
                                            string jsonData = System.IO.File.ReadAllText(sZipPath);
                                            if (string.IsNullOrWhiteSpace(jsonData))
                                            {
                                                return Json(new { status = 0, Message = "No data found in imported file.", DateMonth = DateMonth });
                                            }
                                            GSTR2B_Data responseJson = new GSTR2B_Data();
                                            responseJson = JsonConvert.DeserializeObject<GSTR2B_Data>(jsonData);

                                            // The first JSON file with data becomes the
                                            // accumulator as is, including all its sections. Later
                                            // files are merged section by section into that
                                            // object.
                                            if (objGSTR2B_Data.data == null)
                                            {
                                                objGSTR2B_Data = responseJson;
                                            }
                                            else
                                            {
                                                if (responseJson.data != null)
                                                {
                                                    // If the accumulator has no document data yet, the
                                                    // new file's document data is taken over whole
                                                    // instead of merged.
                                                    if (responseJson.data.docdata != null && objGSTR2B_Data.data.docdata == null)
                                                    {
                                                        objGSTR2B_Data.data.docdata = responseJson.data.docdata;
                                                    }
                                                    else if (responseJson.data.docdata != null)
                                                    {
                                                        // When both sides have document data, each list
                                                        // section (b2b, b2ba, cdnr, cdnra, isd, isda, impg,
                                                        // impgsez) is appended in file order. A section
                                                        // missing from the accumulator starts from an empty
                                                        // list. Any exception while merging returns "Invalid
                                                        // Json file."
                                                        try
                                                        {
                                                            if (responseJson.data.docdata.b2b != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.b2b == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.b2b = new List<B2b>();
                                                                    objGSTR2B_Data.data.docdata.b2b = objGSTR2B_Data.data.docdata.b2b.Concat(responseJson.data.docdata.b2b).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.b2b = objGSTR2B_Data.data.docdata.b2b.Concat(responseJson.data.docdata.b2b).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.b2ba != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.b2ba == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.b2ba = new List<B2ba>();
                                                                    objGSTR2B_Data.data.docdata.b2ba = objGSTR2B_Data.data.docdata.b2ba.Concat(responseJson.data.docdata.b2ba).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.b2ba = objGSTR2B_Data.data.docdata.b2ba.Concat(responseJson.data.docdata.b2ba).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.cdnr != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.cdnr == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.cdnr = new List<Cdnr>();
                                                                    objGSTR2B_Data.data.docdata.cdnr = objGSTR2B_Data.data.docdata.cdnr.Concat(responseJson.data.docdata.cdnr).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.cdnr = objGSTR2B_Data.data.docdata.cdnr.Concat(responseJson.data.docdata.cdnr).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.cdnra != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.cdnra == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.cdnra = new List<Cdnra>();
                                                                    objGSTR2B_Data.data.docdata.cdnra = objGSTR2B_Data.data.docdata.cdnra.Concat(responseJson.data.docdata.cdnra).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.cdnra = objGSTR2B_Data.data.docdata.cdnra.Concat(responseJson.data.docdata.cdnra).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.isd != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.isd == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.isd = new List<Isd>();
                                                                    objGSTR2B_Data.data.docdata.isd = objGSTR2B_Data.data.docdata.isd.Concat(responseJson.data.docdata.isd).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.isd = objGSTR2B_Data.data.docdata.isd.Concat(responseJson.data.docdata.isd).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.isda != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.isda == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.isda = new List<Isda>();
                                                                    objGSTR2B_Data.data.docdata.isda = objGSTR2B_Data.data.docdata.isda.Concat(responseJson.data.docdata.isda).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.isda = objGSTR2B_Data.data.docdata.isda.Concat(responseJson.data.docdata.isda).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.impg != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.impg == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.impg = new List<Impg>();
                                                                    objGSTR2B_Data.data.docdata.impg = objGSTR2B_Data.data.docdata.impg.Concat(responseJson.data.docdata.impg).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.impg = objGSTR2B_Data.data.docdata.impg.Concat(responseJson.data.docdata.impg).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            if (responseJson.data.docdata.impgsez != null)
                                                            {
                                                                if (objGSTR2B_Data.data.docdata.impgsez == null)
                                                                {
                                                                    objGSTR2B_Data.data.docdata.impgsez = new List<Impgsez>();
                                                                    objGSTR2B_Data.data.docdata.impgsez = objGSTR2B_Data.data.docdata.impgsez.Concat(responseJson.data.docdata.impgsez).ToList();
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.docdata.impgsez = objGSTR2B_Data.data.docdata.impgsez.Concat(responseJson.data.docdata.impgsez).ToList();
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // This branch runs only when the new file has no
                                                        // document data. In that case its ITC summary
                                                        // replaces the accumulator's, so the last such file
                                                        // wins, and its counterparty summary is merged.
                                                        try
                                                        {
                                                            if (responseJson.data.itcsumm != null)
                                                            {
                                                                if (objGSTR2B_Data.data.itcsumm == null)
                                                                {
                                                                    objGSTR2B_Data.data.itcsumm = new Itcsumm();
                                                                    objGSTR2B_Data.data.itcsumm = responseJson.data.itcsumm;
                                                                }
                                                                else
                                                                {
                                                                    objGSTR2B_Data.data.itcsumm = responseJson.data.itcsumm;
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }

                                                        try
                                                        {
                                                            // A counterparty summary missing from the
                                                            // accumulator is taken over whole. Otherwise each
                                                            // counterparty list (b2b, b2ba, cdnr, cdnra, isd,
                                                            // isda, impgsez) is appended in the same way as the
                                                            // document lists.
                                                            if (responseJson.data.cpsumm != null)
                                                            {
                                                                if (objGSTR2B_Data.data.cpsumm == null)
                                                                {
                                                                    objGSTR2B_Data.data.cpsumm = new Cpsumm();
                                                                    objGSTR2B_Data.data.cpsumm = responseJson.data.cpsumm;
                                                                }
                                                                else
                                                                {
                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.b2b != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.b2b == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.b2b = new List<CpsummB2b>();
                                                                                objGSTR2B_Data.data.cpsumm.b2b = objGSTR2B_Data.data.cpsumm.b2b.Concat(responseJson.data.cpsumm.b2b).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.b2b = objGSTR2B_Data.data.cpsumm.b2b.Concat(responseJson.data.cpsumm.b2b).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.b2ba != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.b2ba == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.b2ba = new List<CpsummB2b>();
                                                                                objGSTR2B_Data.data.cpsumm.b2ba = objGSTR2B_Data.data.cpsumm.b2ba.Concat(responseJson.data.cpsumm.b2ba).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.b2ba = objGSTR2B_Data.data.cpsumm.b2ba.Concat(responseJson.data.cpsumm.b2ba).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.cdnr != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.cdnr == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.cdnr = new List<CpsummCdnr>();
                                                                                objGSTR2B_Data.data.cpsumm.cdnr = objGSTR2B_Data.data.cpsumm.cdnr.Concat(responseJson.data.cpsumm.cdnr).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.cdnr = objGSTR2B_Data.data.cpsumm.cdnr.Concat(responseJson.data.cpsumm.cdnr).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.cdnra != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.cdnra == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.cdnra = new List<CpsummCdnr>();
                                                                                objGSTR2B_Data.data.cpsumm.cdnra = objGSTR2B_Data.data.cpsumm.cdnra.Concat(responseJson.data.cpsumm.cdnra).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.cdnra = objGSTR2B_Data.data.cpsumm.cdnra.Concat(responseJson.data.cpsumm.cdnra).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.isd != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.isd == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.isd = new List<CpsummIsd>();
                                                                                objGSTR2B_Data.data.cpsumm.isd = objGSTR2B_Data.data.cpsumm.isd.Concat(responseJson.data.cpsumm.isd).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.isd = objGSTR2B_Data.data.cpsumm.isd.Concat(responseJson.data.cpsumm.isd).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.isda != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.isda == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.isda = new List<CpsummIsd>();
                                                                                objGSTR2B_Data.data.cpsumm.isda = objGSTR2B_Data.data.cpsumm.isda.Concat(responseJson.data.cpsumm.isda).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.isda = objGSTR2B_Data.data.cpsumm.isda.Concat(responseJson.data.cpsumm.isda).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }

                                                                    try
                                                                    {
                                                                        if (responseJson.data.cpsumm.impgsez != null)
                                                                        {
                                                                            if (objGSTR2B_Data.data.cpsumm.impgsez == null)
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.impgsez = new List<CpsummImpgsez>();
                                                                                objGSTR2B_Data.data.cpsumm.impgsez = objGSTR2B_Data.data.cpsumm.impgsez.Concat(responseJson.data.cpsumm.impgsez).ToList();
                                                                            }
                                                                            else
                                                                            {
                                                                                objGSTR2B_Data.data.cpsumm.impgsez = objGSTR2B_Data.data.cpsumm.impgsez.Concat(responseJson.data.cpsumm.impgsez).ToList();
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                        return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                        }
                                                    }

                                                    // The three monthly summaries are never merged.
                                                    // Whenever the new file has one, it replaces the
                                                    // stored one, so the last file processed decides
                                                    // m1Sum, m2Sum and m3Sum.
                                                    if (responseJson.data.m1Sum != null)
                                                    {
                                                        if (objGSTR2B_Data.data.m1Sum == null)
                                                        {
                                                            objGSTR2B_Data.data.m1Sum = new Mthsumm();
                                                            objGSTR2B_Data.data.m1Sum = responseJson.data.m1Sum;
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.m1Sum = responseJson.data.m1Sum;
                                                        }
                                                    }
                                                    if (responseJson.data.m2Sum != null)
                                                    {
                                                        if (objGSTR2B_Data.data.m2Sum == null)
                                                        {
                                                            objGSTR2B_Data.data.m2Sum = new Mthsumm();
                                                            objGSTR2B_Data.data.m2Sum = responseJson.data.m2Sum;
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.m2Sum = responseJson.data.m2Sum;
                                                        }
                                                    }
                                                    if (responseJson.data.m3Sum != null)
                                                    {
                                                        if (objGSTR2B_Data.data.m3Sum == null)
                                                        {
                                                            objGSTR2B_Data.data.m3Sum = new Mthsumm();
                                                            objGSTR2B_Data.data.m3Sum = responseJson.data.m3Sum;
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.m3Sum = responseJson.data.m3Sum;
                                                        }
                                                    }
                                                }
                                            }

                                            // GSTIN and return period are checked only after the
                                            // file has been merged. A file whose data section is
                                            // null is merged as nothing and is not checked at all.
                                            if (responseJson.data != null)
                                            {
                                                if (responseJson.data.gstin != sPrefGSTIN)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sBranch))
                                                    {
                                                        return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in the selected " + sBranch + ".", DateMonth = DateMonth });
                                                    }
                                                    else
                                                    {
                                                        return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth = DateMonth });
                                                    }
                                                }
                                                else if (responseJson.data.rtnprd != iPerId)
                                                {
                                                    return Json(new { status = 0, Message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth = DateMonth });
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    return Json(new { status = 0, Message = "No file found in imported zip file.", DateMonth = DateMonth });
                                }
                            }
                            else
                            {
                                // For a direct upload, the extension is read again from the saved
                                // path, which keeps the original extension.
                                if (!string.IsNullOrWhiteSpace(sZipPath))
                                {
                                    extension = Path.GetExtension(sZipPath);
                                }
                                // A single directly uploaded Excel file goes through the same
                                // parse and the same template, error, GSTIN and period checks as
                                // an Excel file found in a zip.
                                if (extension == ".xls" || extension == ".xlsx")
                                {
                                    iImportSource = 2;
                                    bool bTemplateError = false;
                                    objExcelData = objGstr2B.GetExcelData(DateOption, sZipPath, ref bTemplateError);
                                    if (bTemplateError)
                                    {
                                        return Json(new { status = 0, Message = "Excel Template not matched.", DateMonth = DateMonth });
                                    }
                                    if (!string.IsNullOrWhiteSpace(objExcelData.ErrMsg))
                                    {
                                        return Json(new { status = 0, Message = objExcelData.ErrMsg, DateMonth = DateMonth });
                                    }
                                    if (objExcelData.GSTIN != sPrefGSTIN)
                                    {
                                        if (!string.IsNullOrWhiteSpace(sBranch))
                                        {
                                            return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in the selected " + sBranch + ".", DateMonth = DateMonth });
                                        }
                                        else
                                        {
                                            return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth = DateMonth });
                                        }
                                    }
                                    else if (objExcelData.ReturnPeriod != iPerId)
                                    {
                                        return Json(new { status = 0, Message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth = DateMonth });
                                    }
                                }
                                else if (extension == ".json")
                                {
                                    // A directly uploaded JSON file is merged into the same
                                    // accumulator as JSON files from zips. The rules are the same:
                                    // the first file is taken whole, lists are appended and
                                    // summaries are replaced.
                                    iImportSource = 1;
                                    string jsonData = System.IO.File.ReadAllText(sZipPath);
                                    if (string.IsNullOrWhiteSpace(jsonData))
                                    {
                                        return Json(new { status = 0, Message = "No data found in imported file.", DateMonth = DateMonth });
                                    }
                                    GSTR2B_Data responseJson = new GSTR2B_Data();
                                    responseJson = JsonConvert.DeserializeObject<GSTR2B_Data>(jsonData);
                                    if (objGSTR2B_Data.data == null)
                                    {
                                        objGSTR2B_Data = responseJson;
                                    }
                                    else
                                    {
                                        if (responseJson.data != null)
                                        {
                                            // Document data is taken over whole when the
                                            // accumulator lacks it, and appended list by list when
                                            // both sides have it.
                                            if (responseJson.data.docdata != null && objGSTR2B_Data.data.docdata == null)
                                            {
                                                objGSTR2B_Data.data.docdata = responseJson.data.docdata;
                                            }
                                            else if (responseJson.data.docdata != null)
                                            {
                                                try
                                                {
                                                    if (responseJson.data.docdata.b2b != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.b2b == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.b2b = new List<B2b>();
                                                            objGSTR2B_Data.data.docdata.b2b = objGSTR2B_Data.data.docdata.b2b.Concat(responseJson.data.docdata.b2b).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.b2b = objGSTR2B_Data.data.docdata.b2b.Concat(responseJson.data.docdata.b2b).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.b2ba != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.b2ba == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.b2ba = new List<B2ba>();
                                                            objGSTR2B_Data.data.docdata.b2ba = objGSTR2B_Data.data.docdata.b2ba.Concat(responseJson.data.docdata.b2ba).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.b2ba = objGSTR2B_Data.data.docdata.b2ba.Concat(responseJson.data.docdata.b2ba).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.cdnr != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.cdnr == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.cdnr = new List<Cdnr>();
                                                            objGSTR2B_Data.data.docdata.cdnr = objGSTR2B_Data.data.docdata.cdnr.Concat(responseJson.data.docdata.cdnr).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.cdnr = objGSTR2B_Data.data.docdata.cdnr.Concat(responseJson.data.docdata.cdnr).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.cdnra != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.cdnra == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.cdnra = new List<Cdnra>();
                                                            objGSTR2B_Data.data.docdata.cdnra = objGSTR2B_Data.data.docdata.cdnra.Concat(responseJson.data.docdata.cdnra).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.cdnra = objGSTR2B_Data.data.docdata.cdnra.Concat(responseJson.data.docdata.cdnra).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.isd != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.isd == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.isd = new List<Isd>();
                                                            objGSTR2B_Data.data.docdata.isd = objGSTR2B_Data.data.docdata.isd.Concat(responseJson.data.docdata.isd).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.isd = objGSTR2B_Data.data.docdata.isd.Concat(responseJson.data.docdata.isd).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.isda != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.isda == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.isda = new List<Isda>();
                                                            objGSTR2B_Data.data.docdata.isda = objGSTR2B_Data.data.docdata.isda.Concat(responseJson.data.docdata.isda).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.isda = objGSTR2B_Data.data.docdata.isda.Concat(responseJson.data.docdata.isda).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.impg != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.impg == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.impg = new List<Impg>();
                                                            objGSTR2B_Data.data.docdata.impg = objGSTR2B_Data.data.docdata.impg.Concat(responseJson.data.docdata.impg).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.impg = objGSTR2B_Data.data.docdata.impg.Concat(responseJson.data.docdata.impg).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.docdata.impgsez != null)
                                                    {
                                                        if (objGSTR2B_Data.data.docdata.impgsez == null)
                                                        {
                                                            objGSTR2B_Data.data.docdata.impgsez = new List<Impgsez>();
                                                            objGSTR2B_Data.data.docdata.impgsez = objGSTR2B_Data.data.docdata.impgsez.Concat(responseJson.data.docdata.impgsez).ToList();
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.docdata.impgsez = objGSTR2B_Data.data.docdata.impgsez.Concat(responseJson.data.docdata.impgsez).ToList();
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }
                                            }
                                            else
                                            {
                                                // As in the zip path, a file without document data
                                                // contributes its ITC summary, replacing the stored
                                                // one, and its counterparty summary, which is
                                                // merged.
                                                try
                                                {
                                                    if (responseJson.data.itcsumm != null)
                                                    {
                                                        if (objGSTR2B_Data.data.itcsumm == null)
                                                        {
                                                            objGSTR2B_Data.data.itcsumm = new Itcsumm();
                                                            objGSTR2B_Data.data.itcsumm = responseJson.data.itcsumm;
                                                        }
                                                        else
                                                        {
                                                            objGSTR2B_Data.data.itcsumm = responseJson.data.itcsumm;
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }

                                                try
                                                {
                                                    if (responseJson.data.cpsumm != null)
                                                    {
                                                        if (objGSTR2B_Data.data.cpsumm == null)
                                                        {
                                                            objGSTR2B_Data.data.cpsumm = new Cpsumm();
                                                            objGSTR2B_Data.data.cpsumm = responseJson.data.cpsumm;
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.b2b != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.b2b == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.b2b = new List<CpsummB2b>();
                                                                        objGSTR2B_Data.data.cpsumm.b2b = objGSTR2B_Data.data.cpsumm.b2b.Concat(responseJson.data.cpsumm.b2b).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.b2b = objGSTR2B_Data.data.cpsumm.b2b.Concat(responseJson.data.cpsumm.b2b).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.b2ba != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.b2ba == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.b2ba = new List<CpsummB2b>();
                                                                        objGSTR2B_Data.data.cpsumm.b2ba = objGSTR2B_Data.data.cpsumm.b2ba.Concat(responseJson.data.cpsumm.b2ba).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.b2ba = objGSTR2B_Data.data.cpsumm.b2ba.Concat(responseJson.data.cpsumm.b2ba).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.cdnr != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.cdnr == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.cdnr = new List<CpsummCdnr>();
                                                                        objGSTR2B_Data.data.cpsumm.cdnr = objGSTR2B_Data.data.cpsumm.cdnr.Concat(responseJson.data.cpsumm.cdnr).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.cdnr = objGSTR2B_Data.data.cpsumm.cdnr.Concat(responseJson.data.cpsumm.cdnr).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.cdnra != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.cdnra == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.cdnra = new List<CpsummCdnr>();
                                                                        objGSTR2B_Data.data.cpsumm.cdnra = objGSTR2B_Data.data.cpsumm.cdnra.Concat(responseJson.data.cpsumm.cdnra).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.cdnra = objGSTR2B_Data.data.cpsumm.cdnra.Concat(responseJson.data.cpsumm.cdnra).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.isd != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.isd == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.isd = new List<CpsummIsd>();
                                                                        objGSTR2B_Data.data.cpsumm.isd = objGSTR2B_Data.data.cpsumm.isd.Concat(responseJson.data.cpsumm.isd).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.isd = objGSTR2B_Data.data.cpsumm.isd.Concat(responseJson.data.cpsumm.isd).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.isda != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.isda == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.isda = new List<CpsummIsd>();
                                                                        objGSTR2B_Data.data.cpsumm.isda = objGSTR2B_Data.data.cpsumm.isda.Concat(responseJson.data.cpsumm.isda).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.isda = objGSTR2B_Data.data.cpsumm.isda.Concat(responseJson.data.cpsumm.isda).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }

                                                            try
                                                            {
                                                                if (responseJson.data.cpsumm.impgsez != null)
                                                                {
                                                                    if (objGSTR2B_Data.data.cpsumm.impgsez == null)
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.impgsez = new List<CpsummImpgsez>();
                                                                        objGSTR2B_Data.data.cpsumm.impgsez = objGSTR2B_Data.data.cpsumm.impgsez.Concat(responseJson.data.cpsumm.impgsez).ToList();
                                                                    }
                                                                    else
                                                                    {
                                                                        objGSTR2B_Data.data.cpsumm.impgsez = objGSTR2B_Data.data.cpsumm.impgsez.Concat(responseJson.data.cpsumm.impgsez).ToList();
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                                return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    return Json(new { status = 0, Message = "Invalid Json file.", DateMonth = DateMonth });
                                                }
                                            }

                                            // The monthly summaries from this file replace the
                                            // stored ones whenever present, whichever branch above
                                            // ran.
                                            if (responseJson.data.m1Sum != null)
                                            {
                                                if (objGSTR2B_Data.data.m1Sum == null)
                                                {
                                                    objGSTR2B_Data.data.m1Sum = new Mthsumm();
                                                    objGSTR2B_Data.data.m1Sum = responseJson.data.m1Sum;
                                                }
                                                else
                                                {
                                                    objGSTR2B_Data.data.m1Sum = responseJson.data.m1Sum;
                                                }
                                            }
                                            if (responseJson.data.m2Sum != null)
                                            {
                                                if (objGSTR2B_Data.data.m2Sum == null)
                                                {
                                                    objGSTR2B_Data.data.m2Sum = new Mthsumm();
                                                    objGSTR2B_Data.data.m2Sum = responseJson.data.m2Sum;
                                                }
                                                else
                                                {
                                                    objGSTR2B_Data.data.m2Sum = responseJson.data.m2Sum;
                                                }
                                            }
                                            if (responseJson.data.m3Sum != null)
                                            {
                                                if (objGSTR2B_Data.data.m3Sum == null)
                                                {
                                                    objGSTR2B_Data.data.m3Sum = new Mthsumm();
                                                    objGSTR2B_Data.data.m3Sum = responseJson.data.m3Sum;
                                                }
                                                else
                                                {
                                                    objGSTR2B_Data.data.m3Sum = responseJson.data.m3Sum;
                                                }
                                            }
                                        }
                                    }

                                    // The direct-upload file is validated after merging. A
                                    // mismatched GSTIN or return period stops the request, and the
                                    // merged data is discarded with the response.
                                    if (responseJson.data != null)
                                    {
                                        if (responseJson.data.gstin != sPrefGSTIN)
                                        {
                                            if (!string.IsNullOrWhiteSpace(sBranch))
                                            {
                                                return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in the selected " + sBranch + ".", DateMonth = DateMonth });
                                            }
                                            else
                                            {
                                                return Json(new { status = 0, Message = "The file provided does not belong to the GSTIN defined in GST Preferences.", DateMonth = DateMonth });
                                            }
                                        }
                                        else if (responseJson.data.rtnprd != iPerId)
                                        {
                                            return Json(new { status = 0, Message = "The file does not belong to the selected " + DateMonth + ". Provide correct file.", DateMonth = DateMonth });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if(iRecoType == 3)
            {

            }
            // Everything resolved above feeds one call to GetGSTR2BData. That includes the period
            // mode, the month keys, the date and tag filters, the body and debit-note flags, the
            // range object and whichever imported data exists. GetGSTR2BData may also return a
            // validation log path through sJsonFile.
            var _G2BITCData = objGstr2B.GetGSTR2BData(iCompId, iYearId, iRecoType, iImportSource, objPref, DateOption, DateMonth, ArrList, sDateQry, sTagQry, _Filter, iIsBody, iIsDN, objForPeriod, false, objGSTR2B_Data, objExcelData, ref sJsonFile);
            // The result is kept in session state under "G2BITCData", so it outlives this request.
            Session["G2BITCData"] = _G2BITCData;

            if (!string.IsNullOrWhiteSpace(sJsonFile))
            {
                ViewBag.ValidationLogPath = sJsonFile;
            }

            ViewBag.sJsonPath = "";

            // A non-empty Message on the result is turned into a JSON error before any output is
            // produced. Otherwise Output "Excel" triggers the export, and any other value renders
            // the partial view with the result.
            if (!string.IsNullOrWhiteSpace(_G2BITCData.Message))
            {
                return Json(new { status = 0, Message = _G2BITCData.Message, DateMonth = DateMonth });
            }
            else if (Output == "Excel")
            {
                // The template comes from the "GST Template" folder under the application base
                // directory. Quarterly selections use the quarter template and every other option
                // uses the standard one.
                string sDirectory = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GST Template";
                string sFileName = "DradeVelR2B_Reconciliation_Report.xlsx";
                if (DateOption == "Quarterly")
                {
                    sFileName = "DradeVelR2B_Reconciliation_Quarter_Report.xlsx";
                }
                string sFilePath = sDirectory + "\\" + sFileName;
                // A missing template is reported by file name, without creating any output folder.
                if (System.IO.File.Exists(sFilePath))
                {
                    // Exports are written to a "GSTR2B Upload" folder under the system temp path,
                    // which is created on first use.
                    string sAppDirectory = Path.GetTempPath() + "GSTR2B Upload";
                    if (!Directory.Exists(sAppDirectory))
                    {
                        Directory.CreateDirectory(sAppDirectory);
                    }
                    // The file name joins the period, year, time and GSTIN. For example, a quarter
                    // export at 14:30:05 gives "January-March<year>_143005_<GSTIN>.xlsx". In Date
                    // Range mode PeriodName and Digits are empty, so the name begins with
                    // "_143005".
                    string sPath = sAppDirectory + "\\" + PeriodName + Digits + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                    string sSysWOW64Desktop = @"C:\\Windows\\SysWOW64\\config\\systemprofile\\Desktop";
                    string sSystem32Desktop = @"C:\\Windows\\System32\\config\\systemprofile\\Desktop";
                    // Both system-profile Desktop folders are created when absent, with permission
                    // and access granted on the parent folder first. Any exception here is
                    // swallowed, so the export is still attempted.
                    try
                    {
                        if (!Directory.Exists(sSysWOW64Desktop))
                        {
                            objBLGen.GrantPermission(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                            objBLGen.GrantAccess(@"C:\\Windows\\SysWOW64\\config\\systemprofile");
                            System.IO.Directory.CreateDirectory(sSysWOW64Desktop);
                        }
                        if (!Directory.Exists(sSystem32Desktop))
                        {
                            objBLGen.GrantPermission(@"C:\\Windows\\System32\\config\\systemprofile");
                            objBLGen.GrantAccess(@"C:\\Windows\\System32\\config\\systemprofile");
                            System.IO.Directory.CreateDirectory(sSystem32Desktop);
                        }
                    }
                    catch (Exception)
                    { }

                    string sMessage = string.Empty;
                    // The company name for the report is looked up for the selected tag value (0
                    // or the last value set when no tag is used). It is written into the template
                    // together with the GSTIN, year and period name.
                    string CompanyName = new BLGSTR2B().GetGSTINCompanyName(iCompId, iMultiTag);
                    bool bUploaded = new BLGSTR2B().UploadDataToExcelTemplate(DateOption, sFilePath, sPath, _G2BITCData, CompanyName, sUploadUsing, Digits, PeriodName, ref sMessage);

                    // On success the JSON carries status 1 and the full server path of the written
                    // workbook as its Message.
                    if (bUploaded)
                    {
                        return Json(new { status = 1, Message = sPath});
                    }
                    else
                    {
                        // On failure, the message from UploadDataToExcelTemplate is returned when
                        // it is not blank; otherwise the generic "Export failed." is returned.
                        if (!string.IsNullOrWhiteSpace(sMessage))
                        {
                            return Json(new { status = 0, Message = sMessage });
                        }
                        else
                        {
                            return Json(new { status = 0, Message = "Export failed." });
                        }                        
                    }
                }
                else
                {
                    // Returned only when the expected template file is absent from the GST
                    // Template folder. The message names the missing file so it can be restored.
                    return Json(new { status = 0, Message = "GSTR2B upload template file(" + sFileName + ") does not exists in GST Template folder." });
                }
            }
            else
                return PartialView("_GSTR2BITC", _G2BITCData);
        }
    
    }
}

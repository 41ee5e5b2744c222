/*
 * Two MVC actions produce and then use a report of unreconciled GSTR2B purchase data.
 * GSTR2BUnRecoData resolves the GSTIN, either from preferences or from a selected multi-entity
 * tag. It turns the date range into whole-month keys and a date filter, then fetches the data
 * through BLGSTR2B. It stores the result in Session under "G2BUnRecoData" and then renders a
 * partial view or writes an Excel file to a temp folder. UnRecoNotifyMail reads that session
 * object, so it only works after GSTR2BUnRecoData has run in the same session. It groups the
 * selected rows by vendor email and GSTIN, sends one mail per group, and writes failures to a log
 * file. Instance fields such as objPref, sPrefGSTIN, iMultiTag and sTagQry are set in the
 * preferences step and read later in the same request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Preference = Focus.TranSettings.BL.Preference;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region "GSTR2B - UnRecoData"
        /// <summary>
        /// Has three kinds of result: JSON with ErrorCode 0 and a message for any validation or
        /// export failure, JSON with ErrorCode 1 and the saved file path for an Excel export, or
        /// the _GSTR2BUnReco partial view.
        /// </summary>
        public ActionResult GSTR2BUnRecoData(int iCompId, GSTR1Filter _Filter, int iMETagVal, string DateOption, string StartDate, string EndDate, string Output)
        {
            string strGSTIN = string.Empty; BLGSTR2B objBLG2B = new BLGSTR2B(); 
            string sFromPeriodText = string.Empty; string sToPeriodText = string.Empty; string sFilterPeriod = string.Empty; string sMonthName = string.Empty; 

            ViewBag.iCompId = iCompId;

            int yearId = FConvert.GetYearId(iCompId);

            // The preferences decide which branch below picks the GSTIN, and they are also passed
            // whole to GetGSTRUnReconcileData later.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, yearId, ref strError);
            string sTagName = string.Empty;

            #region "Preferences"

            // When preferences name a tag (iTag > 0), the GSTIN and turnover figures come from the
            // tag value chosen by the caller (iMETagVal), not from the company preferences.
            if (objPref.iTag > 0)
            {                
                List<TagDetails> lstTags = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);

                if (lstTags != null && lstTags.Count() > 0)
                {
                    sTagName = lstTags[0].MasterName;
                    string sTagGSTIN = string.Empty; bool bIsGroup = false; iMultiTag = iMETagVal;

                    // A missing tag selection returns null rather than a JSON message, so the
                    // caller gets no ErrorCode or text for this case, unlike the checks below.
                    if (iMultiTag <= 0)
                    {
                        return null;
                    }

                    decimal fAggregateTO = 0; decimal fAggregateTO_AprJun = 0;
                    // The turnover figures and the group flag come back through ref parameters.
                    // Turnover is checked first, so a tag missing both turnover and GSTIN reports
                    // only the turnover error.
                    sTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref fAggregateTO, ref fAggregateTO_AprJun, ref strError);

                    if (fAggregateTO <= 0) return Json(new { ErrorCode = 0, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTagName + ")." });
                    else if (string.IsNullOrWhiteSpace(sTagGSTIN)) return Json(new { ErrorCode = 0, Message = "Selected tag (" + sTagName + ") in GSTIN can not be empty." });

                    sPrefGSTIN = sTagGSTIN;

                    // Copying the tag's turnover values into objPref means the data fetch below
                    // sees the tag's figures instead of the company-level ones.
                    objPref.fAggregateTurnOverLFY = fAggregateTO; objPref.fAggregateTurnOverAprJun = fAggregateTO_AprJun;

                    string sTagIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref strError);

                    // If the tag is not a group, no id list comes back and the single selected id
                    // is used, e.g. iMultiTag 7 gives "7".
                    if (string.IsNullOrWhiteSpace(sTagIds))
                        sTagIds = iMultiTag.ToString();

                    // sTagQry restricts the later data fetch to the resolved tag ids.
                    sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sTagIds);

                    strGSTIN = sPrefGSTIN;
                }
                else
                {
                    return Json(new { ErrorCode = 0, Message = "Selected tag does not exists." });
                }
            }
            else
            {
                // Without tags, the company preference GSTIN is used for both the view and the
                // file name.
                sPrefGSTIN = objPref.sGSTIN;
                strGSTIN = sPrefGSTIN;
            }

            #endregion "Preferences"

            string TempFilePath = Path.GetTempPath();
            string strFilePath = string.Empty;
            List<string> MonthList = new List<string>();
            int blnCrDRbodyFlds = 0;
            int iRemoveGSTINCheck = 0;
            string sQuery = string.Empty;
            GSTR2ForPeriod period = new GSTR2ForPeriod();
            period.iCompanyId = iCompId;
            ViewBag.sellarGSTIN = strGSTIN;

            #region "GSTR1 Period"
            long lnFromPeriod = 0, lnToPeriod = 0;
            DateTime sFromDate = new DateTime();
            DateTime sToDate = new DateTime();            
            BL_DateTime blDate = new BL_DateTime();            
           
            // Only the month and year of StartDate are kept. Any start day in a month becomes the
            // 1st of that month, so the range always starts on a month boundary.
            if (!string.IsNullOrWhiteSpace(StartDate))
            {
                StartDate = StartDate.Trim();

                int iFromDate = new BL_DateTime().StringToIntDate(StartDate);
                Date fromDate = new BL_DateTime().IntToDate(iFromDate);

                int iYearid = fromDate.Year;

                sFromDate = new DateTime(iYearid, fromDate.Month, 1);                
                period.FromPeriod = StartDate;
                period.dtFromPeriod = sFromDate;
            }

            if (!string.IsNullOrWhiteSpace(EndDate))
            {
                EndDate = EndDate.Trim();

                // The end date is moved to the last day of its month, e.g. any day in February
                // 2024 becomes 29 February 2024 because DaysInMonth returns 29 for that leap year.
                int iToDate = new BL_DateTime().StringToIntDate(EndDate);
                Date fromDate = new BL_DateTime().IntToDate(iToDate);

                int yearID = fromDate.Year;
                int dayNum = DateTime.DaysInMonth(yearID, fromDate.Month);

                sToDate = new DateTime(yearID, fromDate.Month, dayNum);

                // The end month's name later labels the Excel file name and the sheet's third
                // title row.
                sMonthName = objBLGen.GetFullMonthName(fromDate.Month.ToString()); 
                period.ToPeriod = EndDate;
                period.dtToPeriod = sToDate;
            }

            // Both bounds are compared in the integer date form used by the SQL filter, so the
            // check matches what the query will see.
            lnFromPeriod = blDate.DateToInt(sFromDate);
            lnToPeriod = blDate.DateToInt(sToDate);

            if (lnToPeriod < lnFromPeriod)
            {
                ViewBag.Message = "From Period should not exceeds To Period";     
                return Json(new { ErrorCode = 0, Message = "From Period should not exceeds To Period" });
            }
            else
            {
                int iMonth = sFromDate.Month;
                int iYear = sFromDate.Year;

                sFilterPeriod = iMonth.ToString().Length == 1 ? "0" + iMonth : (iMonth.ToString()) + iYear;
                string monthName = string.Empty;
                // Builds one "MMyyyy" key per month from the start month to the end month. For
                // November 2023 to February 2024 it adds 112023, 122023, 012024 and 022024. The
                // break after adding the end month is what ends the loop in that trace.
                while ((CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + sToDate.Year) != monthName)
                {
                    monthName = (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + iYear);                    
                    string lstMonth = iMonth.ToString().Length == 1 ? "0" + iMonth : iMonth.ToString();
                    MonthList.Add(lstMonth + iYear);
                    if (sToDate.Year <= Convert.ToInt32(iYear) && sToDate.Month <= iMonth)
                        break;

                    // December rolls over to January of the next year, so ranges that cross a year
                    // keep counting up.
                    if (iMonth == 12)
                    { iMonth = 1; iYear = iYear + 1; }
                    else
                        iMonth++;
                }

                // These two flags depend only on the start month. A range beginning in February
                // 2018 or any later month sets blnCrDRbodyFlds to 1.
                if (BL_General.bCrDrbodyFlds)
                {
                    if (sFromDate >= new DateTime(2018, 2, 1)) blnCrDRbodyFlds = 1;
                    // April 2021 or later also sets iRemoveGSTINCheck. Both flags stay 0 unless
                    // BL_General.bCrDrbodyFlds is true, and both are passed to
                    // GetGSTRUnReconcileData.
                    if (sFromDate >= new DateTime(2021, 4, 1)) iRemoveGSTINCheck = 1;
                }

                period.bForPeriod = true;
                // A SQL predicate fragment on the header date. The table name is suffixed with the
                // current year id, and the bounds are the integer dates computed above.
                sQuery = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + lnFromPeriod + " and " + lnToPeriod;
                sFromPeriodText = objBLGen.GetFullMonthName(sFromDate.Month.ToString());                
                sToPeriodText = objBLGen.GetFullMonthName(sToDate.Month.ToString());        
            }

            #endregion "GSTR1 Period"

            BLGSTR2B objBL = new BLGSTR2B();
            string sValidationLog = string.Empty;
            // Fetches the unreconciled rows for the month keys, the date predicate and the tag
            // filter, and returns any validation log path through sValidationLog.
            G2BITC objG2BDt = objBL.GetGSTRUnReconcileData(iCompId, yearId, objPref, MonthList, sQuery, sTagQry, _Filter, blnCrDRbodyFlds, iRemoveGSTINCheck, ref sValidationLog);
            // Stored before the message check, so a result that carries an error still replaces
            // whatever the session held before. UnRecoNotifyMail reads this object, not fresh
            // data.
            Session["G2BUnRecoData"] = objG2BDt;
            if (!string.IsNullOrWhiteSpace(sValidationLog))
                ViewBag.ValidationLogPath = sValidationLog;

            // A non-empty Message from the business layer is reported as an error, and neither the
            // view nor the file is produced.
            if (!string.IsNullOrWhiteSpace(objG2BDt.Message))
            {
                return Json(new { ErrorCode = 0, Message = objG2BDt.Message }); 
            }

            // Only the exact, case-sensitive string "Excel" exports. Any other value, including
            // null, falls through to the partial view.
            if (Output == "Excel")
            {
                try
                {
                    // Path.GetTempPath ends with a directory separator, so plain concatenation
                    // yields a "GSTR2B Upload" subfolder, which is created on first use.
                    string fileName = TempFilePath + @"GSTR2B Upload";
                    if (!Directory.Exists(fileName))
                    {
                        Directory.CreateDirectory(fileName);
                    }

                    // The file name combines the end month name, the current time to the second
                    // and the GSTIN.
                    string outputpath = fileName + "\\" + sMonthName + "_" + DateTime.Now.ToString("HHmmss") + "_" + sPrefGSTIN + ".xlsx";
                    string grpName = string.Empty;

                    string sCompanyName = new BLGSTR2B().GetGSTINCompanyName(iCompId, iMultiTag);

                    // Fifteen columns are added, matching the A to O ranges used for the title
                    // rows and the amount formatting below.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("SlNo");
                    dt.Columns.Add("Voucher Type");
                    dt.Columns.Add("Voucher No");
                    dt.Columns.Add("Bill No");
                    dt.Columns.Add("Voucher Date");
                    dt.Columns.Add("Bill Date");
                    dt.Columns.Add("GSTIN");
                    dt.Columns.Add("Vendor");
                    dt.Columns.Add("Business Type");
                    dt.Columns.Add("Invoice Value");
                    dt.Columns.Add("Taxable Value");
                    dt.Columns.Add("CGST Amount");
                    dt.Columns.Add("SGST Amount");
                    dt.Columns.Add("IGST Amount");
                    dt.Columns.Add("Cess Amount");

                    int Slno = 1;
                    foreach (var dr in objG2BDt.FocusData)
                    {
                        DataRow drExcelRow = dt.NewRow();
                        drExcelRow["SlNo"] = Slno++;                      
                        drExcelRow["Voucher Type"] = dr.VName;
                        drExcelRow["Voucher No"] = dr.InvNo;
                        // Import (IMP) and SEZ rows show the bill of entry number and date in the
                        // Bill No and Bill Date columns. All other rows use the bill number and
                        // date. The voucher date is written the same way in both branches.
                        if (dr.BusinessType == "IMP" || dr.BusinessType == "SEZ")
                        {
                            drExcelRow["Bill No"] = dr.BillofEntryNo;
                            drExcelRow["Voucher Date"] = "'" + dr.InvDate;
                            drExcelRow["Bill Date"] = "'" + dr.BillofEntryDate;
                        }
                        else
                        {
                            drExcelRow["Bill No"] = dr.BillNo;
                            drExcelRow["Voucher Date"] = "'" + dr.InvDate;
                            drExcelRow["Bill Date"] = "'" + dr.BillDate;
                        }

                        drExcelRow["GSTIN"] = dr.GSTIN;
                        drExcelRow["Vendor"] = dr.CustomerVendor;
                        drExcelRow["Business Type"] = dr.BusinessType;
                        drExcelRow["Invoice Value"] = dr.InvValue;
                        drExcelRow["Taxable Value"] = dr.TaxableValue;
                        drExcelRow["CGST Amount"] = dr.CGST;
                        drExcelRow["SGST Amount"] = dr.SGST;
                        drExcelRow["IGST Amount"] = dr.IGST;
                        drExcelRow["Cess Amount"] = dr.Cess;

                        dt.Rows.Add(drExcelRow);
                    }

                    dt.TableName = "Summary";
                   
                    using (XLWorkbook wb = new XLWorkbook())
                    {
                        var ws = wb.Worksheets.Add("UnReconcileData");
                        ws.Cell(1, 7).Value = "From DataTable";
                        // Rows 1 to 3 are merged across A:O as titles (company name, report name,
                        // month) and joined into the "Titles" named range for styling. Row 4 is a
                        // merged blank spacer.
                        IXLRangeBase range = ws.Range("A1:O1").Merge();
                        range.AddToNamed("Titles");
                        ws.Range("A1:O1").Value = objPref.sCompanyName;

                        range = ws.Range("A2:O2").Merge();
                        range.AddToNamed("Titles");
                        ws.Range("A2:O2").Value = "Unreconciled Data";
                        range = ws.Range("A3:O3").Merge();
                        range.AddToNamed("Titles");
                        ws.Range("A3:O3").Value ="'"+ sMonthName;
                        ws.Range("A4:O4").Merge();

                        // The table starts at row 5 with its header, so the first data row is row
                        // 6, which is why iRowNo starts there.
                        var table = ws.Cell(5, 1).InsertTable(dt.AsEnumerable());
                        // The sheet is new and has only this one table, so FirstOrDefault gets it.
                        ws.Tables.FirstOrDefault().ShowAutoFilter = false;
                        List<string> ColList = new List<string> {"Invoice Value","Taxable Value","CGST","SGST","IGST","Cess" };
                        int iRowNo = 6;
                        // Amount columns J to O are rewritten from FocusData with a numeric
                        // format, because the DataTable columns hold them as strings. This relies
                        // on dt rows being in the same order as FocusData, which holds because dt
                        // was filled by iterating that list.
                        for (int rIndex = 0; rIndex < dt.Rows.Count; rIndex++)
                        {
                            ws.Cell(iRowNo, "J").Value = objG2BDt.FocusData[rIndex].InvValue;
                            ws.Cell(iRowNo, "J").Style.NumberFormat.Format = "#,##0.00";

                            ws.Cell(iRowNo, "K").Value = objG2BDt.FocusData[rIndex].TaxableValue;
                            ws.Cell(iRowNo, "K").Style.NumberFormat.Format = "#,##0.00";

                            ws.Cell(iRowNo, "L").Value = objG2BDt.FocusData[rIndex].CGST;
                            ws.Cell(iRowNo, "L").Style.NumberFormat.Format = "#,##0.00";

                            ws.Cell(iRowNo, "M").Value = objG2BDt.FocusData[rIndex].SGST;
                            ws.Cell(iRowNo, "M").Style.NumberFormat.Format = "#,##0.00";

                            ws.Cell(iRowNo, "N").Value = objG2BDt.FocusData[rIndex].IGST;
                            ws.Cell(iRowNo, "N").Style.NumberFormat.Format = "#,##0.00";

                            ws.Cell(iRowNo, "O").Value = objG2BDt.FocusData[rIndex].Cess;
                            ws.Cell(iRowNo, "O").Style.NumberFormat.Format = "#,##0.00";

                            iRowNo = iRowNo + 1;
                        }


                        ws.Columns("A").Width = 7;
                        ws.Columns("B").Width = 18;
                        ws.Columns("C").Width = 18;
                        ws.Columns("D").Width = 18;
                        ws.Columns("E").Width = 10;
                        ws.Columns("F").Width = 10;
                        ws.Columns("G").Width = 20;
                        ws.Columns("H").Width = 35;
                        ws.Columns("I:K,L:M,N:O").Width = 17;
                        
                        // Bold, centered text and an olive fill are applied to the Titles ranges,
                        // so the three heading rows stand out from the data.
                        var style = wb.Style;
                        style.Font.Bold = true;
                        style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                        style.Fill.BackgroundColor = XLColor.Olive;
                        wb.NamedRanges.NamedRange("Titles").Ranges.Style = style;

                        wb.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                        wb.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                        wb.Style.Font.Bold = true; 

                        Response.Clear();
                        Response.Buffer = true;
                        Response.Charset = "";
                        Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        Response.AddHeader("content-disposition", "attachment;filename= GSTR1SummaryReport.xls");
                      
                        // The workbook is written to outputpath on the server, and that path is
                        // returned as the message with ErrorCode 1.
                        wb.SaveAs(outputpath);
                        return Json(new { ErrorCode = 1, Message = outputpath });
                    }                    
                }
                catch (Exception ex)
                {
                    // Any exception during folder creation, sheet building or saving comes back as
                    // ErrorCode 0 with the exception text appended.
                    return Json(new { ErrorCode = 0, Message = "Export failed. " + ex.Message });
                }
            }

            // The fetched data is the view model, the same object just stored in the session.
            return PartialView("_GSTR2BUnReco", objG2BDt);
        }

        /// <summary>
        /// Sends unreconciled-item mails to vendors for the selected rows. ErrorCode here is a
        /// boolean, unlike the integer codes of the first action.
        /// </summary>
        public ActionResult UnRecoNotifyMail(int iCompId, int iMultiTag, string sellarGSTIN, string DateOption, string StartDate, string EndDate, 
            List<GSTR2Report> Recolist)
        {
            bool bOut = false;
            string sValidationLogPath = string.Empty, msg = string.Empty;
            int iMailSuccessCount = 0, iMailCount = 0;

            G2BITC objG2BDt = new G2BITC();
            // Without the session object from an earlier GSTR2BUnRecoData call there is no data to
            // mail, so the request stops with "Session expired."
            if (Session["G2BUnRecoData"] != null)
            {
                objG2BDt = (G2BITC)Session["G2BUnRecoData"];
            }
            else
            {
                return Json(new { ErrorCode = bOut, Message = "Session expired.", LogPath = "" });
            }

            // Only null is rejected here. An empty list passes, builds no groups, and later ends
            // with "Mail sending failed." and an empty LogPath.
            if (Recolist == null)
                return Json(new { ErrorCode = false, Message = "Check atleast one selection.", LogPath = "" });

            #region "GSTR1 Period & Quarterly"
            string sToPeriod = string.Empty;
            // Only the end month's name is used as the period text passed to the mail builder.
            if (!string.IsNullOrWhiteSpace(EndDate))
            {
                EndDate = EndDate.Trim();

                int iToDate = new BL_DateTime().StringToIntDate(EndDate);
                Date toDate = new BL_DateTime().IntToDate(iToDate);

                int iMonth = toDate.Month;
                sToPeriod = objBLGen.GetFullMonthName(iMonth.ToString());
            }

            #endregion "GSTR1 Period & Quarterly"
                       
            List<string> lstErrorLog = new List<string>();
            List<GSTR2BNotify> NotifyList = new List<GSTR2BNotify>();

            #region "NotifyList"

            if (Recolist != null && Recolist.Count > 0)
            {
                // Each selection is matched against the session rows. Items with the same email
                // and GSTIN are merged: the first one creates the entry, and later ones append
                // their TabData. Two items with 2 and 3 rows give one entry with 5 rows, named
                // after the first item's customer.
                var filter = GetCustomerWiseData(objG2BDt.FocusData, Recolist);
                foreach (var item in filter)
                {
                    if (NotifyList.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).Count() <= 0)
                    {
                        GSTR2BNotify notify = new GSTR2BNotify();
                        notify.sCustomer = item.sCustomer;
                        notify.sEmail = item.sEmail;
                        notify.sGSTIN = item.sGSTIN;
                        notify.TabData = item.TabData;

                        NotifyList.Add(notify);
                    }
                    else
                    {
                        List<GSTR2BNotify> lstNotify = NotifyList.Where(x => x.sEmail == item.sEmail && x.sGSTIN == item.sGSTIN).ToList();
                        lstNotify[0].TabData = lstNotify[0].TabData.Concat(item.TabData).ToList();
                        continue;
                    }
                }
            }
            #endregion "NotifyList"

            // The company name is looked up from the tag id sent by the caller, and a blank name
            // stops the request before any mail is attempted.
            string sCompanyName = new BLGSTR2B().GetGSTINCompanyName(iCompId, iMultiTag);

            if (string.IsNullOrWhiteSpace(sCompanyName))
                return Json(new { ErrorCode = false, Message = "Company Name is not defined in the respective Tag.", LogPath = "" });

            SMTPSettings objSmtp = new SMTPSettings();
            CompanyPreferences compPref = null;
            Preference objpref = new Preference();
            compPref = objpref.LoadPreference(Convert.ToInt32(iCompId));
            // If company preferences fail to load, the newly constructed SMTPSettings is checked
            // unchanged by the next test.
            if (compPref != null)
                objSmtp = objBLG2.LoadMailSettings(compPref);

            string UserName = objSmtp.FromUserName;
            string Password = objSmtp.FromPassword;
            string Smtp = objSmtp.SMTPAdress;
            int Port = objSmtp.Port;

            // User name, password and SMTP address must all be non-blank and the port non-zero.
            // Otherwise no mail is sent at all.
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(Smtp) || Port == 0)
            {
                return Json(new { ErrorCode = false, Message = "Mail Settings is not defined in Configure Transactions.", LogPath = "" });
            }
            else
            {
                // Each merged vendor group gets at most one send call. Groups with no email are
                // logged and skipped.
                foreach (var dt in NotifyList)
                {
                    if (!string.IsNullOrWhiteSpace(dt.sEmail))
                    {
                        string errMsg = string.Empty;
                        iMailCount = new BLGSTR2B().GSTR2BUnReconcileMailData(iCompId, dt, sCompanyName, sellarGSTIN, sToPeriod, ref errMsg);

                        // A return of -1 or 0 counts as a failure and is logged with the business
                        // layer's message when one is given. Any other value counts as one
                        // success.
                        if (iMailCount == -1 || iMailCount == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(errMsg))
                            {
                                lstErrorLog.Add("Mail cannot be sent as " + errMsg + " for selected vendor : (" + dt.sCustomer + ")." + Environment.NewLine);
                            }
                            else
                            {
                                lstErrorLog.Add("Mail cannot be sent for selected vendor : (" + dt.sCustomer + ")." + Environment.NewLine);
                            }                            
                        }
                        else
                            iMailSuccessCount++;
                    }
                    else
                    {
                        lstErrorLog.Add("Mail cannot be sent as there is no Email address available for selected vendor : (" + dt.sCustomer + ")." + Environment.NewLine);                        
                    }
                }

                string LogMsg = string.Empty;

                if (lstErrorLog.Count > 0)
                {
                    for (int i = 0; i < lstErrorLog.Count; i++)
                    {
                        // Each log entry already ends with a newline, so plain concatenation gives
                        // one entry per line.
                        LogMsg = LogMsg + lstErrorLog[i];
                    }
                }
                string LogPath = string.Empty;
                if (!string.IsNullOrEmpty(LogMsg))
                {
                    // The log file name carries a timestamp down to the second. ShowErrorLog
                    // returns the path that is sent back to the caller.
                    string file = "EmailNotify" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
                    LogPath = new BLGSTR2B().ShowErrorLog(file, LogMsg);
                }

                // One successful mail is enough to report success, even if other groups failed.
                // Those failures are still reachable through LogPath.
                if (iMailSuccessCount > 0)
                    return Json(new { ErrorCode = true, Message = "Mail sent successfully.", LogPath = LogPath });

                else if (iMailSuccessCount == -1)
                    return Json(new { ErrorCode = bOut, Message = "Mail sent successfully.", LogPath = LogPath });
                else
                    return Json(new { ErrorCode = false, Message = "Mail sending failed.", LogPath = LogPath });

            }
        }
        #endregion "GSTR2B - UnRecoData"
    }
}

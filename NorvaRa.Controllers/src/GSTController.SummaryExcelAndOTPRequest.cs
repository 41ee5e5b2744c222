/*
 * Holds two POST actions that reply with JSON carrying success and Msg.
 * ExportAPISummaryDataToExcel takes summary rows posted as JSON and formats the return period. It
 * then lays the rows out in a ClosedXML worksheet with merged title rows and numeric formats,
 * saves the workbook under the temp folder and returns the saved path. RequestForOTP checks the
 * GSTIN and user name, then either reuses a still-valid stored GSTN session or refuses to resend
 * an OTP too early. Otherwise it asks GSTNAuthentication for a new OTP and records the outcome
 * with SaveAPIDetails. Both actions catch every exception and return its message instead of
 * throwing.
 */
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR3B;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Formatting = Newtonsoft.Json.Formatting;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// On success Msg holds the full path of the saved .xlsx file on the server, not the file
        /// contents.
        /// </summary>
        [HttpPost]
        public ActionResult ExportAPISummaryDataToExcel(int CompanyId, string sReturnPeriod, string sAPISummaryJson)
        {
            try
            {
                // Deserialize JSON data into List
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // A blank JSON string leaves this list empty, which leads to the "No focus data
                // found" reply below.
                List<APISummary> sAPISummaryList = new List<APISummary> { };

                if (!string.IsNullOrWhiteSpace(sAPISummaryJson))
                    sAPISummaryList = (List<APISummary>)serializer.Deserialize(sAPISummaryJson, typeof(List<APISummary>));

                if (!(sAPISummaryList.Count > 0))
                    return Json(new { success = false, Msg = "No focus data found to export" });

                // A six-character period is read as a two-digit month followed by a four-digit
                // year. For example "mmyyyy" splits into "mm" and "yyyy" and becomes "<full month
                // name> yyyy". At any other length the month passed on is empty. If
                // GetFullMonthName still returns text, the year part is empty.
                if (!string.IsNullOrWhiteSpace(sReturnPeriod))
                {
                    string year = string.Empty;
                    string fullMonth = string.Empty;

                    if (sReturnPeriod.Length == 6)
                    {
                        fullMonth = sReturnPeriod.Substring(0, 2);
                        year = sReturnPeriod.Substring(2);
                    }

                    fullMonth = objBLGen.GetFullMonthName(fullMonth);
                    if (!string.IsNullOrWhiteSpace(fullMonth))
                    {
                        sReturnPeriod = fullMonth + " " + year;
                    }
                }

                // These columns are added without a type, so DataTable makes them strings. Their
                // order is the sheet's column order A to I.
                DataTable table = new DataTable();
                table.Columns.Add("SlNo");
                table.Columns.Add("Particulars");
                table.Columns.Add("TotalRecordCount");
                table.Columns.Add("TotalTaxableValue");
                table.Columns.Add("TotalCGST");
                table.Columns.Add("TotalSGST");
                table.Columns.Add("TotalIGST");
                table.Columns.Add("TotalCess");
                table.Columns.Add("TotalValue");

                foreach (var dr in sAPISummaryList)
                {
                    var dtr = table.NewRow();
                    dtr["SlNo"] = dr.SlNo;
                    dtr["Particulars"] = dr.Particulars;
                    dtr["TotalRecordCount"] = dr.TotalRecordCount;
                    dtr["TotalTaxableValue"] = dr.TotalTaxableValue;
                    dtr["TotalCGST"] = dr.TotalCGST;
                    dtr["TotalSGST"] = dr.TotalSGST;
                    dtr["TotalIGST"] = dr.TotalIGST;
                    dtr["TotalCess"] = dr.TotalCess;
                    dtr["TotalValue"] = dr.TotalValue;


                    table.Rows.Add(dtr);
                }

                int columnscount = table.Columns.Count;
                // GSTR1UploadAPISummary is the DataTable's name; the worksheet itself is called
                // APISummary.
                table.TableName = "GSTR1UploadAPISummary";

                object[,] values = null;
                if (table.Rows.Count > 0)
                {
                    values = new object[table.Rows.Count, table.Columns.Count];
                    for (int k = 0; k < table.Rows.Count; k++)
                    {
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            values[k, j] = table.Rows[k][j];
                        }
                    }
                }

                using (XLWorkbook wb = new XLWorkbook())
                {
                    var ws = wb.Worksheets.Add("APISummary");

                    DataTable dt = table;
                    ws.Cell(1, 7).Value = "From DataTable";
                    ws.Range("A1:I1").Merge().AddToNamed("Titles");
                    ws.Range("A1:I1").Value = "GSTR1 Upload API Summary";

                    ws.Range("A2:I2").Merge().AddToNamed("Titles");
                    ws.Range("A2:I2").Value = "'" + sReturnPeriod;

                    ws.Range("A3:I3").Merge();

                    // The table is inserted at row 4, so its header sits in row 4 and its first
                    // data row in row 5.
                    var table1 = ws.Cell(4, 1).InsertTable(dt.AsEnumerable());
                    ws.Tables.FirstOrDefault().ShowAutoFilter = false;

                    List<string> sNumbures = new List<string>()
                    {
                        "TotalTaxableValue",
                        "TotalCGST",
                        "TotalSGST",
                        "TotalIGST",
                        "TotalCess",
                        "TotalValue"
                    };

                    // The loop starts at row 5 to line up with the inserted table's data rows. It
                    // writes the typed values from the posted list over the string copies, so that
                    // the number formats apply. Column B (Particulars) is left as inserted.
                    int inxl = 5;//inx indicate Row Number
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ws.Cell(inxl, "A").Value = sAPISummaryList[i].SlNo;
                        // Counts get whole-number formatting with thousands separators; the amount
                        // columns below keep two decimals.
                        ws.Cell(inxl, "A").Style.NumberFormat.Format = "#,##0";

                        ws.Cell(inxl, "C").Value = sAPISummaryList[i].TotalRecordCount;
                        ws.Cell(inxl, "C").Style.NumberFormat.Format = "#,##0";

                        ws.Cell(inxl, "D").Value = sAPISummaryList[i].TotalTaxableValue;
                        ws.Cell(inxl, "D").Style.NumberFormat.Format = "#,##0.00";

                        ws.Cell(inxl, "E").Value = sAPISummaryList[i].TotalCGST;
                        ws.Cell(inxl, "E").Style.NumberFormat.Format = "#,##0.00";

                        ws.Cell(inxl, "F").Value = sAPISummaryList[i].TotalSGST;
                        ws.Cell(inxl, "F").Style.NumberFormat.Format = "#,##0.00";

                        ws.Cell(inxl, "G").Value = sAPISummaryList[i].TotalIGST;
                        ws.Cell(inxl, "G").Style.NumberFormat.Format = "#,##0.00";

                        ws.Cell(inxl, "H").Value = sAPISummaryList[i].TotalCess;
                        ws.Cell(inxl, "H").Style.NumberFormat.Format = "#,##0.00";

                        ws.Cell(inxl, "I").Value = sAPISummaryList[i].TotalValue;
                        ws.Cell(inxl, "I").Style.NumberFormat.Format = "#,##0.00";

                        inxl = inxl + 1;
                    }

                    // B is widest because it holds the Particulars text.
                    ws.Columns("A").Width = 10;
                    ws.Columns("B").Width = 45;
                    ws.Columns("C:D").Width = 18;
                    ws.Columns("E:I").Width = 17;

                    var style = wb.Style;
                    // The bold, centered, olive style is built on the workbook style object and
                    // then applied to the "Titles" range. After that the workbook default is also
                    // set to centered and bold.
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
                    Response.AddHeader("content-disposition", "attachment;filename= GSTR1UploadAPISummaryReport.xls");

                    // Files go into a "GSTR1 Upload" folder under the temp path, which is created
                    // on first use.
                    string sFilePath = System.IO.Path.GetTempPath() + "GSTR1 Upload";
                    if (!System.IO.Directory.Exists(sFilePath))
                    {
                        System.IO.Directory.CreateDirectory(sFilePath);
                    }

                    string strMyDocPath = string.Empty;
                    if (!string.IsNullOrWhiteSpace(sReturnPeriod))
                    {
                        // Spaces are removed from the period and only its file-name part is kept.
                        // A time-of-day suffix in HHmmss keeps repeated exports apart, e.g.
                        // "UploadAPISummary_<Month><Year>_<HHmmss>.xlsx".
                        strMyDocPath = sFilePath + "\\UploadAPISummary_" + System.IO.Path.GetFileName(sReturnPeriod.Replace(" ", "")) + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx";
                    }
                    else
                    {
                        // With no period the name falls back to the current month abbreviation and
                        // year plus the time suffix.
                        strMyDocPath = sFilePath + "\\" + DateTime.Now.ToString("MMM") + "_" + DateTime.Now.Year + "_" + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx";
                    }

                    wb.SaveAs(strMyDocPath);

                    return Json(new { success = true, Msg = strMyDocPath });
                }
            }
            catch (Exception ex)
            {
                //API Log generate
                string strLogFileName = "GSTR1UploadSummaryExcelLog_" + DateTime.Now.ToString("HHmmss") + ".log";
                string ErrorMessage = ex.Message;

                // GSTR1UploadLog writes the message to a time-stamped log file, and its return
                // value becomes the Msg sent back to the client.
                string strError = GSTR1UploadLog(ErrorMessage, strLogFileName);
                return Json(new { success = false, Msg = strError });
            }

        }

        /// <summary>
        /// iFormType 1 with iReqType 2 is treated as a GSTR1 filing request. A stored session is
        /// reused unless bFileEsign_DSC is set. On success the JSON carries the GSTIN, user name
        /// and return period.
        /// </summary>
        [HttpPost]
        public ActionResult RequestForOTP(int CompanyId, bool bFileEsign_DSC, string sMonth, string iMultiTagId, int iFormType, int iReqType)
        {
            try
            {
                Session["CompanyId"] = CompanyId;
                // Clears the shared client field so that no earlier authentication is carried into
                // this request.
                client = null;
                string strGSTIN = string.Empty;
                string sCompanyGuid = string.Empty;
                string sGSTINUserName = string.Empty;
                string AppKey = string.Empty;
                string DecryptedKey = string.Empty;
                string authToken = string.Empty;
                long SessionTimer = 0;
                string strRetPeriod = string.Empty;
                string strEsignType = string.Empty;
                string strEmailId = string.Empty;

                BLGSPAPI objBLAPI = new BLGSPAPI();

                // Only an exactly empty month is rejected here.
                if (sMonth == "")
                {
                    return Json(new { success = false, Msg = "Month selection is mandatory." });
                }

                // A blank tag id means 0, the company's own GSTN details. A non-numeric id throws
                // and is answered by the catch below.
                int PID = string.IsNullOrWhiteSpace(iMultiTagId) ? 0 : Convert.ToInt32(iMultiTagId);
                var dewtails1 = objBLGen.GetGSTNDetails(CompanyId, PID, ref sCompanyGuid, ref strGSTIN, ref sGSTINUserName, ref strError);

                if (string.IsNullOrWhiteSpace(strGSTIN))
                {
                    return Json(new { success = false, Msg = "GSTIN number is mandatory." });
                }

                // Anything shorter than 15 characters fails here; longer or malformed values are
                // left to IsValidGSTIN.
                if (strGSTIN.Length < 15)
                {
                    return Json(new { success = false, Msg = "'" + strGSTIN + "' GSTIN number length must be 15 characters." });
                }

                BussinessEntities objBussiness = new BussinessEntities();
                if (!(objBussiness.IsValidGSTIN(strGSTIN)))
                {
                    return Json(new { success = false, Msg = "'" + strGSTIN + "' Invalid GSTIN number." });
                }

                if (string.IsNullOrWhiteSpace(sGSTINUserName))
                {
                    return Json(new { success = false, Msg = "Define Username and details in GST Preferences - GSTIN tab." });
                }


                // The GSTIN itself serves as the key, named strEmailId, for the session lookup,
                // the OTP throttle and the API log entries.
                strEmailId = strGSTIN;
                strRetPeriod = objBLGen.GetRetPeriod(sMonth);

                // Filing GSTR1 needs a saved GSTR1 for the same GSTIN, user and period first.
                if (iFormType == 1 && iReqType == 2)
                {
                    bool bCheckSavedorNot = objBLGen.CheckSavedOrNot(strGSTIN, sGSTINUserName, strRetPeriod, iFormType, ref strError);
                    if (!bCheckSavedorNot)
                    {
                        return Json(new { success = false, Msg = "Save GSTR1 before filing." });
                    }
                }

                /** session expired or not validation using DateTime Format Db Column*/
                DateTime dt = DateTime.Now;
                // The current time becomes a long integer so it can be compared directly with the
                // stored SessionTimer.
                long Currint = DradeVel.BL.UpdateDatabase.DateTimeToInt(dt);
                // SessionExpiryDateTime fills the stored expiry, app key, auth token and encrypted
                // session key through ref.
                objBLGen.SessionExpiryDateTime(Currint, strEmailId, sGSTINUserName, ref SessionTimer, ref AppKey, ref authToken, ref DecryptedKey, ref strError);

                if (bFileEsign_DSC)
                {
                    // For e-sign or DSC filing the stored session is never reused; zeroing the
                    // timer forces the OTP path below.
                    SessionTimer = 0;
                }

                // While the stored session has not expired, the client is rebuilt from the saved
                // token and keys and no OTP is requested. The app key is written to the static
                // GSTNConstants.appKey, so it applies beyond this client.
                if (SessionTimer > Currint)
                {
                    Currint = SessionTimer;
                    client = new GSTNAuthentication(strEmailId, sGSTINUserName);
                    client.userid = sGSTINUserName;
                    client.AuthToken = authToken;
                    GSTNConstants.appKey = GSTNConstants.StringToByteArray(AppKey);
                    client.DecryptedKey = EncryptDecrypt.AesDecrypt(DecryptedKey, GSTNConstants.appKey);
                    string decrpystr = System.Text.Encoding.UTF8.GetString(client.DecryptedKey);

                    return Json(new { success = true, GSTINNumber = strEmailId, userName = sGSTINUserName, returnPeriod = strRetPeriod, Msg = "" });
                }

                DateTime apiStartTime = DateTime.Now;
                // A positive value means an OTP was requested recently. The reply reports success
                // with the seconds still to wait instead of calling the API again.
                double RemaingSecstoResendOTP = objBLGen.GetOTPPrvRequstedTime(strEmailId, sGSTINUserName, strRetPeriod, "Request for OTP", "1", ref strError);
                if (RemaingSecstoResendOTP > 0)
                {
                    string sRemaingSecstoResendOTP = RemaingSecstoResendOTP.ToString();
                    // The fractional part is cut off, not rounded, e.g. "42.7" becomes "42".
                    sRemaingSecstoResendOTP = sRemaingSecstoResendOTP.Contains(".") ? sRemaingSecstoResendOTP.Remove(sRemaingSecstoResendOTP.IndexOf('.')) : sRemaingSecstoResendOTP;

                    return Json(new { success = true, GSTINNumber = strEmailId, userName = sGSTINUserName, returnPeriod = strRetPeriod, Msg = "OTP Send Successfully", RemaingSecstoResendOTP = sRemaingSecstoResendOTP });
                }

                client = new GSTNAuthentication(strEmailId, sGSTINUserName);
                var otpResponse = client.RequestOTP();
                // A null response is taken to mean the API is not reachable with the configured
                // access, giving the last message below.
                if (otpResponse != null)
                {
                    if (otpResponse.HttpStatusCode == 200)
                    {
                        // status_cd "1" is the success code. The call is logged with "1", and the
                        // client is told it can resend after 10 seconds.
                        if (otpResponse.Data.status_cd == "1")
                        {
                            objBLGen.SaveAPIDetails(CompanyId, strEmailId, sGSTINUserName, strRetPeriod, "Request for OTP", "OTPREQUEST", "", "1", Environment.MachineName, apiStartTime, true);
                            return Json(new { success = true, GSTINNumber = strEmailId, userName = sGSTINUserName, returnPeriod = strRetPeriod, Msg = "OTP Send Successfully", RemaingSecstoResendOTP = 10 });
                        }
                        // A 200 reply with any other status code, and any non-200 reply, are both
                        // logged with "0". Only the non-200 case passes the API's own message to
                        // the user.
                        objBLGen.SaveAPIDetails(CompanyId, strEmailId, sGSTINUserName, strRetPeriod, "Request for OTP", "OTPREQUEST", "", "0", Environment.MachineName, apiStartTime, true);
                        return Json(new { success = false, Msg = "OTP Receiveing Problem" });
                    }
                    objBLGen.SaveAPIDetails(CompanyId, strEmailId, sGSTINUserName, strRetPeriod, "Request for OTP", "OTPREQUEST", "", "0", Environment.MachineName, apiStartTime, true);
                    return Json(new { success = false, Msg = otpResponse.Message });
                }
                return Json(new { success = false, Msg = "API access is not available,Refer GSTIN tab under GST Preferences" });
            }
            catch (Exception ex)
            {
                // Any exception, including a failed conversion or a network error, is logged and
                // its message returned as a failure.
                TelsaRix.Schema.SetLog.Log("FocusGSPAPI", "[GSTR1] DataSending_to_GSTN : " + ex.Message.ToString());
                return Json(new { success = false, Msg = ex.Message.ToString() });
            }
        }
    }
}

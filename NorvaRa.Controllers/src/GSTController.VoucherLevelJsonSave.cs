/*
 * Saves one voucher's GSTR1 data to the GST network API and reports the outcome as JSON, alongside
 * two small helpers for the voucher screen. The save action first resolves the seller GSTIN and
 * place of supply, either from a tag chosen in the filter or from company preferences, and stores
 * them in controller fields. It then checks voucher mapping and builds a voucher-number SQL
 * filter. For the "Lyte" output it rebuilds the report grid, serialises the chosen rows through
 * SaveData, uploads them, polls the return status, logs each API step and records JSON tracking.
 * The status code decides the response. The helpers read save-mode settings and turn an integer
 * voucher date into a month-and-year label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PagedList;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Math;
using System.IO.Compression;
using DradeVel.UI;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using DradeVel.BL;
using Focus.GSTN.API;
using System.Configuration;
using System.Net;
using TelsaRix.Schema;
using System.Web.Configuration;
using Focus.Common.DataStructs;

namespace NorvaRa.Controllers
{
    #region Class Controller

    public partial class GSTController : Controller
    {
        /// <summary>
        /// Every exit returns JSON with result, message and fromDate; result is true only when the
        /// upload's status comes back as "P". Any exception, such as a failed conversion or a null
        /// response field, is caught at the end and its message is returned.
        /// </summary>
        [HttpPost]
        public ActionResult SaveGSTJsonDataToAPIAtVoucherLevel(int CompanyId, string sDate, int iVoucherDate, GSTR1Filter objfilter, string gstinAPI, string userid, string fp, string sOutput, int iFormType, List<IDNameTag> lstData)
        {
            try
            {
                // The controller's shared authenticated client is used both to upload and to read
                // back the return status.
                GSTNAuthentication clsAuthentication = client;
                string s = string.Empty;
                string s1 = string.Empty;
                string s2 = string.Empty;
                List<GSTR1Report> lstgstr1data = new List<GSTR1Report>();
                string strTagMasteName = string.Empty;
                // These controller fields are reset on each call so values from an earlier request
                // do not reach the report and save calls below; the tag branch refills them.
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;
                GSTR1OfflineW objIXVEBEX = new GSTR1OfflineW();
                // Preferences are loaded for the company and current year and then changed in
                // place (taxpayer type, turnovers) before being passed to the report and save
                // calls.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, GetiYearID.iYearID, ref strError);
                List<GSTR1Filter> objFilterData = GSTRFilterdata(CompanyId, objfilter);
                // When preferences define a tag, the GSTIN and place of supply come from the tag
                // value chosen in the filter; otherwise they come from the company preferences at
                // the else branch.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTagData = objBLPreferences.GetTagsData(CompanyId, objPref.iTag, ref strError);
                    if (lstTagData != null)
                    {
                        // An empty tag list skips this block, leaving sPrefGSTIN empty and
                        // iMultiTag at -1 for the rest of the method.
                        if (lstTagData.Count() > 0)
                        {
                            strTagMasteName = lstTagData[0].MasterName;

                            string Address = string.Empty;
                            string sTagState = string.Empty;
                            bool bTagState = false;
                            if (objFilterData != null && objFilterData.Count() > 0)
                            {
                                // A missing or non-positive TagVal returns a failure with an empty
                                // message from the else branch below.
                                if (objFilterData.Count() > 0 && objFilterData[0].TagVal > 0)
                                {
                                    iMultiTag = objFilterData[0].TagVal;
                                    if (iMultiTag <= 0)
                                    {
                                        return Json(new
                                        {
                                            result = false,
                                            message = strTagMasteName + " selection is mandatory in filter.",
                                            fromDate = ""
                                        });
                                    }
                                    decimal fAggregateTurnOverLFY = 0;
                                    decimal fAggregateTurnOverAprJun = 0;
                                    // One lookup returns the tag's taxpayer type, fills Address
                                    // with its GSTIN and fills both turnover figures through the
                                    // ref arguments.
                                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(CompanyId, objPref.iTag, iMultiTag, ref Address, ref strError, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun);
                                    // A tag without a GSTIN cannot be uploaded, so the call stops
                                    // here and the tag master name is put in the message.
                                    if (String.IsNullOrWhiteSpace(Address))
                                    {
                                        return Json(new
                                        {
                                            result = false,
                                            message = "Selected tag(" + strTagMasteName + ") in filter GSTIN can not be empty.",
                                            fromDate = ""
                                        });
                                    }
                                    objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                    objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                                    // The place of supply is taken from the selected tag's state
                                    // lookup and overrides the -1 set earlier.
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(CompanyId, objPref.iTag, iMultiTag, ref bTagState, ref strError);
                                }
                                else
                                {
                                    return Json(new
                                    {
                                        result = false,
                                        message = "",
                                        fromDate = ""
                                    });
                                }
                            }
                            else
                            {
                                return Json(new
                                {
                                    result = false,
                                    message = "",
                                    fromDate = ""
                                });
                            }
                            sPrefGSTIN = Address;
                            // s1 is passed to the report grid call; when the group lookup gives
                            // nothing, the tag id itself is used, so for tag 7 s1 becomes "7".
                            s1 = objBLGen.GetMultiEnityTagIsGroup(CompanyId, objPref.iTag, iMultiTag, ref strError);
                            if (string.IsNullOrWhiteSpace(s1))
                            {
                                s1 = iMultiTag.ToString();
                            }
                        }
                    }
                    else
                    {
                        // A null tag list is reported with whatever error text the lookup wrote to
                        // strError.
                        return Json(new
                        {
                            result = false,
                            message = strError,
                            fromDate = ""
                        });
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    // A blank state code becomes 0; a non-numeric code throws and is returned
                    // through the outer catch.
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }

                // Voucher-to-section mapping must exist before any data can be gathered; with
                // none, the call fails with a fixed message.
                List<VoucherMapping> vchmapping = objBLPreferences.GetSectionsDataforExcelUpload(CompanyId, ref strError);

                #region VoucherMapping
                if (vchmapping == null || vchmapping.Count <= 0)
                {
                    ViewBag.GSTR1FocusData = fnlstgstr1;
                    ViewBag.CountRows = "";
                    ViewBag.NoSalesVoucherMapped = string.Format("No sales vouchers are mapped in Voucher Mapping screen under preferences level.", "Focus8GST");
                    return Json(new { result = false, message = "No sales vouchers are mapped in Voucher Mapping screen under preferences level.", fromDate = "" });
                }

                // Only mappings for the filter's voucher type are kept, so a company that has
                // mappings but none for this type fails at the second check below.
                vchmapping = vchmapping.Where(x => x.iVoucherType == objfilter.VoucherType).ToList();
                // Single quotes are doubled and the value is wrapped as an N-prefixed literal, so
                // voucher number AB'12 becomes N'AB''12'.
                string sVoucherNoLiteral = "N'" + (Convert.ToString(objfilter.sVoucherNo) ?? string.Empty).Replace("'", "''") + "'";
                // The filter targets the year-specific header table; for year id 3 it reads " and
                // tCore_Header_3.sVoucherNo=N'...' ".
                sCustFilterQry = " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo=" + sVoucherNoLiteral + " ";
                if (vchmapping.Count <= 0 || vchmapping == null)
                {
                    ViewBag.GSTR1FocusData = fnlstgstr1;
                    ViewBag.CountRows = "";
                    ViewBag.NoSalesVoucherMapped = string.Format("No sales vouchers are mapped in Voucher Mapping screen under preferences level.", "Focus8GST");
                    return Json(new { result = false, message = "No sales vouchers are mapped in Voucher Mapping screen under preferences level.", fromDate = "" });
                }
                #endregion

                // Only the "Lyte" output does any work; any other value falls through to the final
                // failure response with an empty message.
                if (sOutput == "Lyte")
                {
                    var returnMessage = string.Empty;
                    sRetDate = sDate;
                    string sPrefGSTIN1 = sPrefGSTIN;
                    int iIsAmedGSTINUpdateResult = 0;

                    #region SaveOnPost
                    // Form type 1 with a non-null row list is the only case that produces a
                    // payload; otherwise returnMessage stays empty and the API block is skipped.
                    if (iFormType == 1)
                    {
                        if (lstData != null)
                        {
                            string sError = string.Empty;
                            // The report grid result is kept in the controller field fnlstgstr1;
                            // SaveData then returns the upload payload as a JSON string built from
                            // lstData.
                            fnlstgstr1 = objBLGSTAPICalling.FocusDataToGSTR1ReportGrid(CompanyId, sDate, iVoucherDate, objFilterData, objPref, iMultiTag, sCustFilterQry, s1, iPrefPlaceofSupply, ref strError, ref sError);
                            returnMessage = objBLGSTAPICalling.SaveData(CompanyId, sDate, iPrefPlaceofSupply, sPrefGSTIN, lstData, objPref);
                        }
                    }
                    #endregion

                    if (!string.IsNullOrWhiteSpace(returnMessage))
                    {
                        #region GSTR1 API
                        if (iFormType == 1)
                        {
                            string sPeriod = "GSTR1";
                            // Taxpayer types 1, 11 and 12 switch the label to "GSTR4"; the label
                            // is only written into the JSON tracking records.
                            if (objPref.iTypeofTaxPayer == 1 || objPref.iTypeofTaxPayer == 11 || objPref.iTypeofTaxPayer == 12)
                            {
                                sPeriod = "GSTR4";
                            }
                            // The serialised payload is read back into the API model so its gstin
                            // and fp can be overwritten with the resolved GSTIN and the requested
                            // return period.
                            GSTR1_Total g1Jsonobj = JsonConvert.DeserializeObject<GSTR1_Total>(returnMessage);
                            g1Jsonobj.gstin = sPrefGSTIN1;// only the user's own GSTIN is uploaded.
                            g1Jsonobj.fp = fp;
                            GSTR1Data gd = new GSTR1Data(clsAuthentication, sPrefGSTIN1, fp);
                            // Status is fetched only when the save returns HTTP 200 with a
                            // reference id; every other outcome is only logged, leaving statusInfo
                            // null so the method ends with the generic failure response.
                            GSTNResult<Focus.GSTN.API.SaveInfo> SaveInfo = gd.Save(g1Jsonobj);
                            StatusInfo statusInfo = null;
                            if (SaveInfo != null)
                            {
                                if (SaveInfo.HttpStatusCode == 200)
                                {
                                    if (!string.IsNullOrWhiteSpace(SaveInfo.Data.reference_id))
                                    {
                                        SetLog.Log("FocusGSPAPI", "UploadGSTR1JsonData reference_id : " + SaveInfo.Data.reference_id);
                                        DateTime dGSPAPITimeSpan = DateTime.Now;
                                        // Three API log entries follow: the save with its
                                        // reference id, the status result, and the save again with
                                        // the status code. The last argument is true for the first
                                        // two and false for the third.
                                        objBLGen.SaveAPIDetails(CompanyId, sPrefGSTIN1, clsAuthentication.userid, fp, "GSTR1 - Save GSTR1 data", "RETSAVE", SaveInfo.Data.reference_id, "", Environment.MachineName, dGSPAPITimeSpan, true);
                                        // The status lookup uses the reference id returned by the
                                        // save, and its JSON is logged and deserialised into
                                        // statusInfo.
                                        string data = GSTNConstants.GetStatus(gd, SaveInfo.Data, fp);
                                        SetLog.Log("FocusGSPAPI", "JSON -Status Result : " + gd.LastJson);
                                        statusInfo = JsonConvert.DeserializeObject<StatusInfo>(data);
                                        dGSPAPITimeSpan = DateTime.Now;
                                        objBLGen.SaveAPIDetails(CompanyId, sPrefGSTIN1, clsAuthentication.userid, fp, "GSTR1 - Get Return Status", "RETSTATUS", "", statusInfo.status_cd, Environment.MachineName, dGSPAPITimeSpan, true);
                                        dGSPAPITimeSpan = DateTime.Now;
                                        objBLGen.SaveAPIDetails(CompanyId, sPrefGSTIN1, clsAuthentication.userid, fp, "GSTR1 - Save GSTR1 data", "RETSAVE", SaveInfo.Data.reference_id, statusInfo.status_cd, Environment.MachineName, dGSPAPITimeSpan, false);

                                        string sCDID = string.Empty;
                                        // The CDID comes from the session when present, otherwise
                                        // from the general lookup; JSON tracking is written only
                                        // when tracking is enabled and the CDID is non-blank.
                                        bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);
                                        if (Session["CDID"] != null)
                                        {
                                            sCDID = Session["CDID"].ToString();
                                        }
                                        else
                                        {
                                            sCDID = objBLGen.GETFocus_CDID(bValreNix_Version);
                                        }
                                        if (GSTNConstants.JSONTrackingEnable && !String.IsNullOrWhiteSpace(sCDID))
                                        {
                                            int iLyte = 0;
                                            if (Convert.ToBoolean(Session["bValreNix_Version"]))
                                            {
                                                iLyte = 1;
                                            }
                                            string sJSONBankDate = DateTime.Now.ToShortDateString();
                                            // This tracking record passes 2 and no error text; the
                                            // status branch below writes a second record with 0
                                            // and the error text, so a successful save is tracked
                                            // twice.
                                            int iJsonTrackingID = new BL_General().SaveJsonGenerationTracking(sJSONBankDate, CompanyId, sPrefGSTIN, sMultiCompanyName, 1, iLyte, sCDID, 0, iIsAmedGSTINUpdateResult, iMultiTag, "", sPeriod, 2, ref strError);
                                        }
                                    }
                                    else
                                    {
                                        SetLog.Log("FocusGSPAPI", "UploadGSTR1JsonData reference_id : " + SaveInfo.Data.reference_id);
                                    }
                                }
                                else
                                {
                                    SetLog.Log("FocusGSPAPI", "UploadGSTR1JsonData HttpStatusCode : " + SaveInfo.HttpStatusCode + " - Error : " + SaveInfo.Error + " - Message  : " + SaveInfo.Message + " - Status : " + SaveInfo.Status);
                                }
                            }
                            else
                            {
                                SetLog.Log("FocusGSPAPI", "UploadGSTR1JsonData Error : internal server error.");
                            }
                            if (statusInfo != null)
                            {
                                string ErrorMsg = string.Empty;
                                // "P" is the only status that returns success, and it returns
                                // before the second tracking record is written.
                                if (statusInfo.status_cd == "P")
                                {
                                    return Json(new
                                    {
                                        result = true,
                                        message = "Data is successfully processed.",
                                        fromDate = ""
                                    });
                                }
                                else if (statusInfo.status_cd == "PE")
                                {
                                    // Each pass overwrites ErrorMsg, so after the loop it holds
                                    // the text built from the last b2b entry's first invoice.
                                    // Statuses other than "P", "PE" and "ER" leave it empty.
                                    if (statusInfo.error_report.b2b != null)
                                    {
                                        List<B2B_Outward> lErrmsg1 = new List<B2B_Outward>();
                                        lErrmsg1 = statusInfo.error_report.b2b;
                                        for (int i = 0; i < lErrmsg1.Count; i++)
                                        {
                                            ErrorMsg = "Voucher No : " + lErrmsg1[i].inv[0].inum + ", Voucher Date : " + lErrmsg1[i].inv[0].idt + " and Value : " + lErrmsg1[i].inv[0].val + " --> " + lErrmsg1[i].error_msg;
                                        }
                                    }

                                    // The current short date, with slashes replaced by hyphens so
                                    // it can be used in a file name, is appended to the log name;
                                    // "PE" writes to a GSTNResponse file and "ER" to a FocusGSPAPI
                                    // file.
                                    var sLogMsg = new GSTR1W().GSTR1UploadLog(ErrorMsg, "GSTNResponse" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt");

                                }
                                else if (statusInfo.status_cd == "ER")
                                {
                                    if (statusInfo.error_report.b2b != null)
                                    {
                                        List<B2B_Outward> lErrmsg1 = new List<B2B_Outward>();
                                        lErrmsg1 = statusInfo.error_report.b2b;
                                        for (int i = 0; i < lErrmsg1.Count; i++)
                                        {
                                            ErrorMsg = "Voucher No : " + lErrmsg1[i].inv[0].inum + " Voucher Date : " + lErrmsg1[i].inv[0].idt + " Value : " + lErrmsg1[i].inv[0].val + " --> " + lErrmsg1[i].error_msg;
                                        }
                                    }
                                    var sLogMsg = new GSTR1W().GSTR1UploadLog(ErrorMsg, "FocusGSPAPI" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt");
                                }

                                // The same CDID lookup and tracking rule as in the save branch are
                                // repeated here so that non-success statuses are also recorded.
                                string sCDID = string.Empty;
                                bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);
                                if (Session["CDID"] != null)
                                {
                                    sCDID = Session["CDID"].ToString();
                                }
                                else
                                {
                                    sCDID = objBLGen.GETFocus_CDID(bValreNix_Version);
                                }
                                if (GSTNConstants.JSONTrackingEnable && !String.IsNullOrWhiteSpace(sCDID))
                                {
                                    int iLyte = 0;
                                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                                    {
                                        iLyte = 1;
                                    }
                                    string sJSONBankDate = DateTime.Now.ToShortDateString();
                                    int iJsonTrackingID = new BL_General().SaveJsonGenerationTracking(sJSONBankDate, CompanyId, sPrefGSTIN, sMultiCompanyName, 1, iLyte, sCDID, 0, iIsAmedGSTINUpdateResult, iMultiTag, ErrorMsg, sPeriod, 0, ref strError);
                                }
                                // Any status other than "P" ends with a failure carrying the
                                // collected error text.
                                return Json(new
                                {
                                    result = false,
                                    message = ErrorMsg,
                                    fromDate = ""
                                });
                            }
                        }
                        #endregion
                    }
                }

                return Json(new
                {
                    result = false,
                    message = "",
                    fromDate = ""
                });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : SaveGSTJsonDataToAPIAtVoucherLevel" + ex.Message);
                return Json(new
                {
                    result = false,
                    message = ex.Message,
                    fromDate = ""
                });
            }
        }
      
        #region Check Voucher Saved Or Not
        [HttpPost]
        public ActionResult CheckVoucherAPISavedOrNot(int iVType, string sVNo)
        {
            bool bResult = false;
            try
            {
                strError = "";
                int iOnsave = 0;
                int iOnService = 0;
                try
                {
                    // Convert.ToInt32 turns a missing key into 0. A non-numeric value throws, is
                    // swallowed, and leaves the remaining flags at 0.
                    iOnsave = Convert.ToInt32(ConfigurationManager.AppSettings["OnSave"]);
                    iOnService = Convert.ToInt32(ConfigurationManager.AppSettings["OnService"]);
                }
                catch (Exception)
                {
                }
                if (iOnsave == 0 && iOnService == 0)
                    bResult = false;
                else if (iOnsave == 1)
                {
                }
                else if (iOnService == 1)
                {
                    bResult = false;
                }
                // Only result and message are returned here, without the fromDate field used by
                // the save action.
                return Json(new { result = bResult, message = "" });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : GetRetPeriodByVDate" + ex.Message);
                return Json(new { result = bResult, message = "" });
            }
        }
        #endregion

        #region Get Return Period By Voucher Level
        [HttpPost]
        public ActionResult GetRetPeriodByVDate(int iVoucherDate)
        {
            try
            {
                BL_DateTime objBLDate = new BL_DateTime();
                // The integer voucher date is converted by the date helper; if it returns null,
                // the cast throws and the catch returns result false.
                DateTime dt = (DateTime)objBLDate.IntToDate(iVoucherDate);
                // "MMMM" gives the full month name in the current culture, and the year is
                // appended after a space, producing a label of the form month-name followed by the
                // four-digit year.
                string sMonth = dt.ToString("MMMM");
                sMonth = sMonth + " " + dt.Year;
                return Json(new { result = true, message = sMonth });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : GetRetPeriodByVDate" + ex.Message);
                return Json(new { result = false, message = "" });
            }
        }
        #endregion
    }
    #endregion
}

/*
 * Runs follow-up actions on e-way bills that already exist: updating Part B (vehicle), cancelling,
 * rejecting, changing the transporter and extending validity. OnlineEWayBillAPI takes the document
 * number and book from the session and checks the inputs for the chosen action. It then builds a
 * list of bills, either from a tripsheet query or from the one posted header, and checks dates and
 * transport fields for every bill before sending anything. For each bill it calls EWayBillAPIJSON
 * to build and schema-check the request body, can write that JSON to a temp folder, picks the
 * credentials and passes it to BLEWaybill.EWaybillAPI. Failures are collected and the client gets
 * a JSON result code: 0 for input or validation errors, 1 for per-bill failures, 2 for success.
 * CheckEWayBillEntry only renders a view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

using DradeVel.DataStructs;
using DradeVel.BL;
using System.Data;
using FControls;
using Newtonsoft.Json;
using System.Configuration;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema.Models.EWaybill;
using Focus.GSTN.API;
using System.Linq;
namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        #region --> EWaybill api's

        /// <summary>
        /// Only the first element of _objEWBHeader is read. The posted sDocNumber and iBookNo are
        /// replaced from the session before use. iAPI picks the action both in the switch and in
        /// the numeric checks further down. The success messages at the end tie 0 to the vehicle
        /// update, 1 to cancel, 2 to reject, 3 to the transporter update and 4 to extend validity.
        /// </summary>
        [HttpPost]
        public ActionResult OnlineEWayBillAPI(int iCompanyId, int iVoucherType, string sDocNumber, int iBookNo, List<EWayBillHeader> _objEWBHeader, int iAPI, string ftxtTripsheetNo = "")
        {
            // The list must hold at least one header. An empty list makes this indexing throw
            // before any check runs.
            EWayBillHeader objEWBHeader = _objEWBHeader[0];
            string API = string.Empty, sMethod = string.Empty, sJSON = string.Empty;
            string sMsgAtClient = string.Empty, sError = string.Empty;

            // Convert.ToString and Convert.ToInt32 turn a missing session value into an empty
            // string and 0. A missing value does not throw here.
            sDocNumber = Convert.ToString(Session["DocNumber"]);
            iBookNo = Convert.ToInt32(Session["iBook"]);
            string sLedger = string.Empty; string sStateCode = string.Empty;
            // Through ref, this lookup also fills sLedger, which is later passed to every
            // EWaybillAPI call. The returned place and state are the fallback origin for voucher
            // kinds that the loop below does not match.
            IdNamePair fromPlaceAndState = GetFromPlaceAndStateCode(iCompanyId, iVoucherType, sDocNumber, iBookNo, true, ref sLedger, ref sStateCode);

            // ereason is sent to EWaybillAPI as a string. For reject and transporter update it
            // stays 0. If iAPI matches no case, API and sMethod stay empty.
            int ereason = 0;
            switch (iAPI)
            {
                case (int)EWayBillAPIs.VEHEWB:
                    API = "VEHEWB";
                    sMethod = "Update Part B";
                    ereason = objEWBHeader.EWBReason;
                    if (string.IsNullOrWhiteSpace(objEWBHeader.UpdateVehicleNo))
                    {
                        return Json(new { sMsgAtClient = "Update Vehicle No is mandatory", result = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    // Checks run in order: required, at most 10 characters, then the format check
                    // in IsValidVehicleNo. Each one returns result 0 on failure.
                    if (objEWBHeader.UpdateVehicleNo.Length > 10)
                    {
                        return Json(new { sMsgAtClient = "Update Vehicle No length must not exceeds 10 characters", result = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    BussinessEntities bEntities = new BussinessEntities();
                    string vehicleNo = objEWBHeader.UpdateVehicleNo;
                    var isVaildVehicle = bEntities.IsValidVehicleNo(vehicleNo);
                    if (!isVaildVehicle)
                    {
                        return Json(new { sMsgAtClient = "Invalid Update Vehicle No", result = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    break;
                case (int)EWayBillAPIs.CANEWB:
                    API = "CANEWB";
                    sMethod = "Cancel E Way Bill";
                    // The cancel reason is shifted by 4, so reason 1 is logged as 5 and reason 2
                    // as 6.
                    ereason = objEWBHeader.EWBReason + 4;
                    break;
                case (int)EWayBillAPIs.REJEWB:
                    API = "REJEWB";
                    sMethod = "Reject E Way Bill";
                    break;
                case (int)EWayBillAPIs.UPDATETRANSPORTER:
                    API = "UPDATETRANSPORTER";
                    sMethod = "Update Transporter";
                    if (string.IsNullOrEmpty(objEWBHeader.UpdateTransId))
                    {
                        return Json(new { sMsgAtClient = "Update Transporter Id is mandatory", result = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    BussinessEntities bEnt = new BussinessEntities();
                    if (!bEnt.IsValidGSTIN(objEWBHeader.UpdateTransId))
                    {
                        return Json(new { sMsgAtClient = "Invalid Update Transporter Id", result = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    break;
                case (int)EWayBillAPIs.EXTENDVALIDITY:
                    API = "EXTENDVALIDITY";
                    sMethod = "Extend Validity";
                    // Maps extension reasons to log codes: 1 to 9, 2 to 10, 4 to 12, 5 to 11 and
                    // 99 to 13. Any other reason leaves ereason at 0. EWayBillAPIJSON repeats the
                    // same table.
                    if (objEWBHeader.EWBReason == 1)
                    {
                        ereason = 9;
                    }
                    else if (objEWBHeader.EWBReason == 2)
                    {
                        ereason = 10;
                    }
                    else if (objEWBHeader.EWBReason == 4)
                    {
                        ereason = 12;
                    }
                    else if (objEWBHeader.EWBReason == 5)
                    {
                        ereason = 11;
                    }
                    else if (objEWBHeader.EWBReason == 99)
                    {
                        ereason = 13;
                    }
                    break;
            }

            string sDisbledInvs = string.Empty;
            List<EWayBillExcelJSON> _lstEwaybills = new List<EWayBillExcelJSON>();
            // With a tripsheet number, every bill on the tripsheet is processed. Without one, a
            // single entry is built from the posted header and the session document.
            if (!string.IsNullOrEmpty(ftxtTripsheetNo))
            {
                int yearId = FConvert.GetYearId(iCompanyId);
                string sMsgAtCl = string.Empty;
                // objPref is a controller field. It is set here for the tripsheet query and loaded
                // again for each bill before the credentials are chosen.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, yearId, ref sMsgAtCl);
                var dtEWB = objBLPreferences.GetTripsheetEWayBillData(iCompanyId, iVoucherType, objEWBHeader.BusinessType, ftxtTripsheetNo, objPref, ref sMsgAtClient, 0);
                if (dtEWB != null)
                {
                    if (dtEWB.Rows.Count > 0)
                    {
                        _lstEwaybills = objBLGen.ConvertToList<EWayBillExcelJSON>(dtEWB);
                        // Every tripsheet row takes the PrefGSTIN from the posted header,
                        // replacing whatever the query returned.
                        _lstEwaybills.ForEach(x => x.PrefGSTIN = objEWBHeader.PrefGSTIN);
                        if (_lstEwaybills.Count > 1)
                        {
                            // Distinct invoice numbers are joined with commas. For example, rows
                            // for INV1, INV1 and INV2 give "INV1,INV2". This only happens when
                            // more than one row comes back.
                            sDisbledInvs = string.Join(",", _lstEwaybills.Select(x => x.InvNo).Distinct().ToList().ToArray());
                        }
                    }
                }
                if (_lstEwaybills.Count == 0)
                {
                    // A null table means the data call failed, so its own message, returned
                    // through ref, is shown. An empty table gets the fixed "No Invoice data
                    // found." text.
                    return Json(new { sMsgAtClient = dtEWB == null ? sMsgAtClient : "No Invoice data found.", result = 0 }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                // The single entry copies the transport and validity fields from the posted
                // header. iTypeOfVoucher is not set here, so the origin selection below sees that
                // property's default value.
                _lstEwaybills.Add(new EWayBillExcelJSON
                {
                    VType = iVoucherType,
                    InvNo = sDocNumber,
                    PrefGSTIN = objEWBHeader.PrefGSTIN,
                    EWayBillNo = objEWBHeader.EWaybillNo,
                    fromPlace = fromPlaceAndState.Name,
                    fromState = fromPlaceAndState.ID,
                    TransModeCode = objEWBHeader.TransMode,
                    TransDocNo = objEWBHeader.TransDocNo,
                    TransDate = objEWBHeader.TransDate,
                    VehicleNo = objEWBHeader.VehicleNo,
                    PrefPIN = objEWBHeader.PrefPIN,
                    ApproxKM = objEWBHeader.ApproxKM,
                    EWBValiduptoDt = objEWBHeader.EWBValiduptoDt,
                    EWBGenDt = objEWBHeader.EWBGenDt,
                    VName = objBLGen.GetVoucherNamebyVoucherType(iCompanyId, iVoucherType),
                });
            }

            // Every bill is checked before any request is sent. Messages build up, so one response
            // can list every voucher that fails.
            string sValidationMsg = string.Empty;
            foreach (EWayBillExcelJSON _objEwb in _lstEwaybills)
            {
                if (iAPI == 0)
                {
                    // A transport document number is required unless TransModeCode is 1 or 5.
                    // EWayBillAPIJSON sends both of those modes as transMode 1.
                    if (_objEwb.TransModeCode != 1 && _objEwb.TransModeCode != 5 && string.IsNullOrWhiteSpace(_objEwb.TransDocNo))
                    {
                        sValidationMsg = sValidationMsg + "[VoucherType : " + _objEwb.VName + " and VoucherNo : " + _objEwb.InvNo + "] Trans DocNo is mandatory" + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(_objEwb.EWBValiduptoDt))
                    {
                        // Today's date is rebuilt as a zero-padded dd/MM/yyyy string and parsed
                        // again, which drops the time of day. For example, day 7 of month 3
                        // becomes "07/03/" followed by the year.
                        DateTime dateTime = System.DateTime.Now;
                        string currentDate = "" + ((dateTime.Day.ToString().Length == 1) ? "0" + dateTime.Day.ToString() : dateTime.Day.ToString()) + "/" + ((dateTime.Month.ToString().Length == 1) ? "0" + dateTime.Month.ToString() : dateTime.Month.ToString()) + "/" + dateTime.Year + "";
                        dateTime = (DateTime)objBLDate.StringToDate(currentDate);
                        // Only the part before the first space is used. A value with slashes is
                        // read as day/month/year. A value with hyphens is read as year-month-day
                        // and reordered, so day 5 and month 3 become "05/03/" plus the year.
                        var validUptoParts = _objEwb.EWBValiduptoDt.Split(' ');
                        var validUptoDateFields = validUptoParts[0].Contains("/") ? validUptoParts[0].Split('/') : validUptoParts[0].Split('-');
                        string sValidUptoDate = "";
                        if (validUptoParts[0].Contains("/"))
                        {
                            sValidUptoDate = "" + ((validUptoDateFields[0].Length == 1) ? "0" + validUptoDateFields[0] : validUptoDateFields[0]) + "/" + ((validUptoDateFields[1].Length == 1) ? "0" + validUptoDateFields[1] : validUptoDateFields[1]) + "/" + validUptoDateFields[2] + "";
                        }
                        else
                        {
                            sValidUptoDate = "" + ((validUptoDateFields[2].Length == 1) ? "0" + validUptoDateFields[2] : validUptoDateFields[2]) + "/" + ((validUptoDateFields[1].Length == 1) ? "0" + validUptoDateFields[1] : validUptoDateFields[1]) + "/" + validUptoDateFields[0] + "";
                        }
                        DateTime validUpto = (DateTime)objBLDate.StringToDate(sValidUptoDate);
                        // Both sides come from date-only strings, so a bill whose valid-upto day
                        // is today still passes. Only a later current day marks it as expired.
                        if (DateTime.Compare(dateTime, validUpto) > 0)
                        {
                            sValidationMsg = sValidationMsg + "[VoucherType : " + _objEwb.VName + " and VoucherNo : " + _objEwb.InvNo + "] E-Way bill validity period is expired" + Environment.NewLine;
                        }
                    }
                }
                else if (iAPI == 1)
                {
                    // Generation time is compared with the time 24 hours ago. Any earlier
                    // generation adds the message.
                    if (!string.IsNullOrEmpty(_objEwb.EWBGenDt))
                    {
                        // The generation date is normalised the same way as the validity dates.
                        // AddGenTime then gets both the parsed date and all the space-split parts.
                        var genDateParts = _objEwb.EWBGenDt.Split(' ');
                        var genDateFields = genDateParts[0].Contains("/") ? genDateParts[0].Split('/') : genDateParts[0].Split('-');
                        string sFinalDate = "";
                        if (genDateParts[0].Contains("/"))
                        {
                            sFinalDate = "" + ((genDateFields[0].Length == 1) ? "0" + genDateFields[0] : genDateFields[0]) + "/" + ((genDateFields[1].Length == 1) ? "0" + genDateFields[1] : genDateFields[1]) + "/" + genDateFields[2] + "";
                        }
                        else
                        {
                            sFinalDate = "" + ((genDateFields[2].Length == 1) ? "0" + genDateFields[2] : genDateFields[2]) + "/" + ((genDateFields[1].Length == 1) ? "0" + genDateFields[1] : genDateFields[1]) + "/" + genDateFields[0] + "";
                        }
                        DateTime generatedAt = objBLDate.AddGenTime((DateTime)objBLDate.StringToDate(sFinalDate), genDateParts);
                        if (DateTime.Compare(System.DateTime.Now.AddHours(-24), generatedAt) > 0)
                        {
                            sValidationMsg = sValidationMsg + "[VoucherType : " + _objEwb.VName + " and VoucherNo : " + _objEwb.InvNo + "] E-Way Bill was generated before 24 hours." + Environment.NewLine;
                        }
                    }
                }
                else if (iAPI == 3)
                {
                    if (!string.IsNullOrEmpty(_objEwb.EWBValiduptoDt))
                    {
                        DateTime dateTime = System.DateTime.Now;
                        string currentDate = "" + ((dateTime.Day.ToString().Length == 1) ? "0" + dateTime.Day.ToString() : dateTime.Day.ToString()) + "/" + ((dateTime.Month.ToString().Length == 1) ? "0" + dateTime.Month.ToString() : dateTime.Month.ToString()) + "/" + dateTime.Year + "";
                        dateTime = (DateTime)objBLDate.StringToDate(currentDate);
                        var validUptoParts = _objEwb.EWBValiduptoDt.Split(' ');
                        var validUptoDateFields = validUptoParts[0].Contains("/") ? validUptoParts[0].Split('/') : validUptoParts[0].Split('-');
                        string sValidUptoDate = "";
                        if (validUptoParts[0].Contains("/"))
                        {
                            sValidUptoDate = "" + ((validUptoDateFields[0].Length == 1) ? "0" + validUptoDateFields[0] : validUptoDateFields[0]) + "/" + ((validUptoDateFields[1].Length == 1) ? "0" + validUptoDateFields[1] : validUptoDateFields[1]) + "/" + validUptoDateFields[2] + "";
                        }
                        else
                        {
                            sValidUptoDate = "" + ((validUptoDateFields[2].Length == 1) ? "0" + validUptoDateFields[2] : validUptoDateFields[2]) + "/" + ((validUptoDateFields[1].Length == 1) ? "0" + validUptoDateFields[1] : validUptoDateFields[1]) + "/" + validUptoDateFields[0] + "";
                        }
                        DateTime validUpto = (DateTime)objBLDate.StringToDate(sValidUptoDate);
                        if (DateTime.Compare(dateTime, validUpto) > 0)
                        {
                            sValidationMsg = sValidationMsg + "[VoucherType : " + _objEwb.VName + " and VoucherNo : " + _objEwb.InvNo + "] E-Way bill validity period is expired" + Environment.NewLine;
                        }
                    }
                }
                else if (iAPI == 4)
                {
                    // For iAPI 4 only the transport document rule is applied. It is the same rule
                    // as in the iAPI 0 branch.
                    if (_objEwb.TransModeCode != 1 && _objEwb.TransModeCode != 5 && string.IsNullOrWhiteSpace(_objEwb.TransDocNo))
                    {
                        sValidationMsg = sValidationMsg + "[VoucherType : " + _objEwb.VName + " and VoucherNo : " + _objEwb.InvNo + "] Trans DocNo is mandatory" + Environment.NewLine;
                    }
                }
            }

            // Any collected message stops the whole request with result 0, before any bill is
            // sent.
            if (!string.IsNullOrEmpty(sValidationMsg))
            {
                return Json(new { sMsgAtClient = sValidationMsg, result = 0 }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // sMultiResults collects one prefixed failure line per bill. ewbNo comma-joins the
                // numbers of bills that succeeded, for example "111,222". objResult is reused by
                // ref across all calls.
                string sMultiResults = string.Empty;
                string ewbNo = string.Empty;
                var FPS = new IdNamePair();
                EwaybillResponse objResult = new EwaybillResponse();
                foreach (EWayBillExcelJSON _objEwaybill in _lstEwaybills)
                {
                    // A fresh IdNamePair is created for each document so the place and state from the
                    // previous row cannot carry over.
                    FPS = new IdNamePair();
                    // Picks the origin place and state by voucher kind. Sales and job-work-out
                    // vouchers use the preference city and state code. Purchases use the customer
                    // city, with CustStateCode for business type "IMP" and CustVenStateCode
                    // otherwise. EWaybill vouchers use the customer city and state. Any other kind
                    // falls back to the document lookup made at the start.
                    if (_objEwaybill.iTypeOfVoucher == (byte)VoucherTypeList.Sales)
                    {
                        FPS.Name = _objEwaybill.PrefCity;
                        FPS.ID = _objEwaybill.PrefStateCode;
                    }
                    else if (_objEwaybill.iTypeOfVoucher == (byte)VoucherTypeList.Purchase)
                    {
                        FPS.Name = _objEwaybill.CustCity;
                        if (_objEwaybill.sBType == "IMP")
                        {
                            FPS.ID = _objEwaybill.CustStateCode;
                        }
                        else
                        {
                            FPS.ID = _objEwaybill.CustVenStateCode;
                        }
                    }
                    else if (_objEwaybill.iTypeOfVoucher == (int)VoucherTypeList.EWaybill)
                    {
                        FPS.Name = _objEwaybill.CustCity;
                        FPS.ID = _objEwaybill.CustStateCode;
                    }
                    else if (_objEwaybill.iTypeOfVoucher == (int)VoucherTypeList.JobWorkOutChallan)
                    {
                        FPS.Name = _objEwaybill.PrefCity;
                        FPS.ID = _objEwaybill.PrefStateCode;
                    }
                    else
                    {
                        // This branch points FPS at the shared fromPlaceAndState object instead of
                        // copying it.
                        FPS = fromPlaceAndState;
                    }

                    // Each request header mixes per-bill fields (number, transport document, mode,
                    // vehicle, PIN) with action fields from the posted header (reason, remarks,
                    // transporter id, remaining distance, new vehicle number).
                    List<EWayBillHeader> _EWaybillList = new List<EWayBillHeader>();
                    EWayBillHeader objEWB = new EWayBillHeader();
                    objEWB.EWaybillNo = _objEwaybill.EWayBillNo;
                    objEWB.EWBReason = objEWBHeader.EWBReason;
                    objEWB.sEWBReason = objEWBHeader.sEWBReason;
                    objEWB.TransDocNo = _objEwaybill.TransDocNo;
                    objEWB.TransDate = _objEwaybill.TransDate;
                    objEWB.TransMode = _objEwaybill.TransModeCode;
                    objEWB.UpdateTransId = objEWBHeader.UpdateTransId;
                    objEWB.VehicleNo = _objEwaybill.VehicleNo;
                    objEWB.RemaingDistance = objEWBHeader.RemaingDistance;
                    objEWB.PrefPIN = _objEwaybill.PrefPIN;
                    objEWB.UpdateVehicleNo = objEWBHeader.UpdateVehicleNo;
                    _EWaybillList.Add(objEWB);
                    // The message is cleared so that an error from EWayBillAPIJSON for this bill
                    // is not mixed up with an earlier bill's text.
                    sMsgAtClient = string.Empty;
                    // A null or blank result means the schema or transporter check failed, or the
                    // action matched no case. Only a non-blank error message ends the loop. A
                    // blank result with no message skips this bill without a message.
                    sJSON = EWayBillAPIJSON(iCompanyId, iVoucherType, sDocNumber, iBookNo, _EWaybillList, iAPI, FPS, ref sMsgAtClient);
                    if (!string.IsNullOrWhiteSpace(sJSON))
                    {
                        // Logging runs only when the GSTWriteLog app setting is 1. The file name
                        // uses the API name and the current HHmmss, so two writes for the same API
                        // within one second use the same path, and the later one replaces the
                        // earlier.
                        int writeLog = Convert.ToInt32(ConfigurationManager.AppSettings["GSTWriteLog"].ToString());
                        if (writeLog == 1)
                        {
                            var tempdir = Path.GetTempPath() + "EWaybill JSON";
                            if (!Directory.Exists(tempdir))
                            {
                                Directory.CreateDirectory(tempdir);
                            }
                            string jsonFName = "eWaybill_" + API + "API_" + DateTime.Now.ToString("HHmmss");
                            // GetLegalFileName can return an empty name. In that case the log file
                            // is not written and the call still goes ahead.
                            jsonFName = objBLGen.GetLegalFileName(jsonFName, ref sMsgAtClient);
                            if (!String.IsNullOrEmpty(jsonFName))
                            {
                                using (StreamWriter swlog = new StreamWriter(string.Concat(tempdir, "\\", jsonFName, ".json")))
                                {
                                    swlog.WriteLine(sJSON);
                                }
                            }
                        }

                        // If the preference iTag is 0 or less, the company's own e-way bill
                        // credentials are used. Otherwise tag credentials are looked up with the
                        // session iFATag, which defaults to 0.
                        objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, GetiYearID.iYearID, ref sMsgAtClient);
                        GSTEWayBill objGSTEWayBil = new GSTEWayBill();
                        if (objPref.iTag <= 0)
                        {
                            objGSTEWayBil = objBLPreferences.GetEWayBill(iCompanyId, ref sMsgAtClient);
                        }
                        else
                        {
                            int iFATag = 0;
                            if (Session["iFATag"] != null)
                            { iFATag = Convert.ToInt32(Session["iFATag"]); }
                            objGSTEWayBil = objBLGen.GetEWayBillTagCredentials(iCompanyId, objPref.iTag, iFATag, ref sMsgAtClient);
                            if (objGSTEWayBil == null)
                            {
                                // A missing tag credential returns result 1 at once. Bills after
                                // this one are not sent, and numbers already in ewbNo are left out
                                // of the reply.
                                return Json(new { sMsgAtClient = sMsgAtClient, result = 1 }, JsonRequestBehavior.AllowGet); ;
                            }
                        }
                        if (objGSTEWayBil == null)
                        {
                            // This check covers the company-credential path. A null there returns
                            // result 0 with whatever message the lookup set.
                            return Json(new { sMsgAtClient = sMsgAtClient, result = 0 }, JsonRequestBehavior.AllowGet); ;
                        }

                        BLEWaybill obj = new BLEWaybill();
                        string iComapnyCode = FConvert.CompanyCodeFromId(iCompanyId);
                        // The session flag only matters when the session has no CDID. It is then
                        // passed to GETFocus_CDID. An empty CDID becomes 0.
                        var Isaapi = Convert.ToBoolean(Session["bValreNix_Version"]);
                        string cdid = string.Empty;

                        if (Session["CDID"] != null)
                            cdid = Session["CDID"].ToString();
                        else
                            cdid = objBLGen.GETFocus_CDID(Isaapi);

                        var CDID = string.IsNullOrEmpty(cdid) ? 0 : Convert.ToInt64(cdid);
                        // Voucher type, invoice and bill come from this entry. Ledger, reason
                        // code, remaining distance and tripsheet number come from the document
                        // lookup and the posted header, so they are the same for every bill.
                        bool result = obj.EWaybillAPI(CDID, _objEwaybill.VType, _objEwaybill.InvNo, iComapnyCode, sLedger, objGSTEWayBil.UserName, objGSTEWayBil.Password, sJSON, API, sMethod, ereason.ToString(), objEWBHeader.RemaingDistance.ToString(), objEWBHeader.TripsheetNo, true, ref objResult, ref sMsgAtClient);
                        if (!result)
                        {
                            // A failed call does not stop the loop. The bill's error is recorded
                            // under its voucher name and number, and the next bill is tried.
                            sMultiResults = sMultiResults + " [VoucherType : " + _objEwaybill.VName + " and VoucherNo : " + _objEwaybill.InvNo + "] " + sMsgAtClient + Environment.NewLine;
                        }
                        else
                        {
                            // Builds the comma list without a leading comma. The first success
                            // sets it, and each later success appends to it.
                            if (string.IsNullOrEmpty(ewbNo))
                            {
                                ewbNo = _objEwaybill.EWayBillNo;
                            }
                            else
                            {
                                ewbNo = ewbNo + ',' + _objEwaybill.EWayBillNo;
                            }
                        }
                    }
                    else
                    {
                        // A blank JSON result with a message stops the loop and returns result 0,
                        // even if earlier bills have already been sent.
                        if (!string.IsNullOrWhiteSpace(sMsgAtClient))
                        {
                            return Json(new { sMsgAtClient = sMsgAtClient, result = 0 }, JsonRequestBehavior.AllowGet); ;
                        }
                    }
                }
                // With no failures recorded, result 2 comes back with an action-specific message.
                // The vehicle update message leaves out the bill numbers.
                if (string.IsNullOrEmpty(sMultiResults))
                {
                    string sSuccessMessage = string.Empty;
                    if (iAPI == 0)
                    {
                        sSuccessMessage = "Vehicle No. Updated Successfully";
                    }
                    else if (iAPI == 1)
                    {
                        sSuccessMessage = "E-Way Bill No. " + ewbNo + " - Canceled Successfully";
                    }
                    else if (iAPI == 2)
                    {
                        sSuccessMessage = "E-Way Bill No. " + ewbNo + " - Rejected Successfully";
                    }
                    else if (iAPI == 3)
                    {
                        sSuccessMessage = "E-Way Bill No. " + ewbNo + " - Transporter Id Updated Successfully";
                    }
                    else if (iAPI == 4)
                    {
                        sSuccessMessage = "E-Way Bill No. " + ewbNo + " - Validity Extended Successfully";
                    }
                    return Json(new { sMsgAtClient = sSuccessMessage, result = 2 }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(sMultiResults))
                    {
                        // result 1 tells the client that at least one bill failed. The text lists
                        // every failed voucher, one per line.
                        return Json(new { sMsgAtClient = !string.IsNullOrWhiteSpace(sMultiResults) ? sMultiResults : "Eway bill generation failed.", result = 1 }, JsonRequestBehavior.AllowGet);
                    }
                }
            }
            return Json(new { sMsgAtClient = "", result = 0 }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the request body for one action from the first header in the list. It returns
        /// null and sets sError when validation fails, and returns an empty string when iAPI
        /// matches no case. The API, method, message and reason values set inside are local and are
        /// not returned.
        /// </summary>
        public string EWayBillAPIJSON(int iCompanyId, int iVoucherType, string sDocNumber, int iBookNo, List<EWayBillHeader> _objEWBHeader, int iAPI, IdNamePair _FPS, ref string sError)
        {
            EWayBillHeader objEWBHeader = _objEWBHeader[0];
            string API = string.Empty, sMethod = string.Empty, sJSON = string.Empty;
            string sMsgAtClient = string.Empty;

            SchemaValidator validateSchema = new SchemaValidator();
            // Hyphens in TransDate become slashes. This changes the header object the caller
            // passed in.
            if (objEWBHeader.TransDate != null)
                objEWBHeader.TransDate = objEWBHeader.TransDate.Replace("-", "/");
            int TransType = 0;
            int ereason = 0;
            // Mode codes 0 to 4 pass through unchanged, 5 maps to 1 and 6 maps to 4. Any other
            // code leaves TransType at 0.
            switch (objEWBHeader.TransMode)
            {
                case 0:
                    TransType = 0;
                    break;
                case 1:
                    TransType = 1;
                    break;
                case 2:
                    TransType = 2;
                    break;
                case 3:
                    TransType = 3;
                    break;
                case 4:
                    TransType = 4;
                    break;
                case 5:
                    TransType = 1;
                    break;
                case 6:
                    TransType = 4;
                    break;
            }

            switch (iAPI)
            {
                case (int)EWayBillAPIs.VEHEWB:
                    var vehicleentry = new UpdatePartB();
                    vehicleentry.ewbNo = Convert.ToString(objEWBHeader.EWaybillNo);
                    vehicleentry.vehicleNo = objEWBHeader.UpdateVehicleNo;
                    vehicleentry.fromPlace = _FPS.Name;
                    vehicleentry.fromState = _FPS.ID;
                    vehicleentry.reasonCode = objEWBHeader.EWBReason.ToString();
                    vehicleentry.reasonRem = objEWBHeader.sEWBReason;
                    vehicleentry.transDocNo = objEWBHeader.TransDocNo;
                    vehicleentry.transDocDate = objEWBHeader.TransDate;
                    // Mode 1 sends vehicle type R with mode 1. Mode 5 sends O with mode 1, and
                    // mode 6 sends O with mode 4. Other modes send the mapped TransType and no
                    // vehicle type, which the null handling leaves out of the JSON.
                    if (objEWBHeader.TransMode == 1)
                    {
                        vehicleentry.vehicleType = "R";
                        vehicleentry.transMode = "1";
                    }
                    else if (objEWBHeader.TransMode == 5)
                    {
                        vehicleentry.vehicleType = "O";
                        vehicleentry.transMode = "1";
                    }
                    else if (objEWBHeader.TransMode == 6)
                    {
                        vehicleentry.vehicleType = "O";
                        vehicleentry.transMode = "4";
                    }
                    else
                    {
                        vehicleentry.transMode = TransType.ToString();
                    }

                    API = "VEHEWB";
                    sMethod = "Update Part B";
                    sMsgAtClient = "Vehicle Updated Successfully";
                    ereason = objEWBHeader.EWBReason;

                    if (vehicleentry != null)
                    {
                        // sError is cleared first so that only this validation's output decides
                        // whether null is returned. A non-empty error list replaces it with a
                        // header line followed by one line per error.
                        sError = string.Empty;
                        var errorlist = validateSchema.ValidateOnline_UpdatePartB(vehicleentry, ref sError);
                        if (errorlist != null && errorlist.Count > 0)
                        {
                            string msg = ":: schema validation errors ::" + Environment.NewLine;
                            foreach (var str in errorlist)
                            {
                                msg += str + Environment.NewLine;
                            }
                            sError = msg;
                        }

                        if (!string.IsNullOrWhiteSpace(sError))
                        {
                            return null;
                        }
                        // NullValueHandling.Ignore leaves null properties out of the compact JSON,
                        // so unset optional fields are not sent.
                        sJSON = Newtonsoft.Json.JsonConvert.SerializeObject(vehicleentry, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
                    }
                    break;
                case (int)EWayBillAPIs.CANEWB:
                    var Cancelentry = new CancelEWayBill();
                    // The cancel, reject and transporter bodies send ewbNo as a 64-bit number.
                    // Part B and extend validity send it as a string.
                    Cancelentry.ewbNo = Convert.ToInt64(objEWBHeader.EWaybillNo);
                    Cancelentry.cancelRsnCode = objEWBHeader.EWBReason;
                    Cancelentry.cancelRmrk = objEWBHeader.sEWBReason;
                    sJSON = Newtonsoft.Json.JsonConvert.SerializeObject(Cancelentry, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

                    API = "CANEWB";
                    sMethod = "Cancel E Way Bill";
                    sMsgAtClient = "E Way Bill Canceled Successfully";
                    // Same shift of 4 as in OnlineEWayBillAPI, so reason 2 becomes 6. The value
                    // stays local here.
                    ereason = objEWBHeader.EWBReason + 4;
                    break;
                case (int)EWayBillAPIs.REJEWB:
                    var Rejectentry = new RejectEWayBill();
                    Rejectentry.ewbNo = Convert.ToInt64(objEWBHeader.EWaybillNo);
                    sJSON = Newtonsoft.Json.JsonConvert.SerializeObject(Rejectentry, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

                    API = "REJEWB";
                    sMethod = "Reject E Way Bill";
                    sMsgAtClient = "E Way Bill Rejected Successfully";
                    break;
                case (int)EWayBillAPIs.UPDATETRANSPORTER:
                    var UpdateTransporter = new UpdateTransporter();
                    UpdateTransporter.ewbNo = Convert.ToInt64(objEWBHeader.EWaybillNo);
                    UpdateTransporter.transporterId = objEWBHeader.UpdateTransId;
                    BussinessEntities bEnt = new BussinessEntities();
                    // The transporter id is checked again, this time with IsValidTransporter.
                    // Failure returns null with a fixed message that the caller returns as result
                    // 0.
                    if (!bEnt.IsValidTransporter(UpdateTransporter.transporterId))
                    {
                        sError = "Transporter GSTIN/ TRANSIN is not valid";
                        return null;
                    }
                    sJSON = Newtonsoft.Json.JsonConvert.SerializeObject(UpdateTransporter, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });

                    API = "UPDATETRANSPORTER";
                    sMethod = "Update Transporter";
                    sMsgAtClient = "Transporter Updated Successfully";
                    break;
                case (int)EWayBillAPIs.EXTENDVALIDITY:
                    // The extension body uses the origin chosen by the caller and the posted
                    // remaining distance. Modes 5 and 6 map to transMode 1 and 4 as in Part B, and
                    // other modes use the mapped TransType.
                    var FromPlace = _FPS.Name;
                    var ExtendValidity = new ExtendValidity();
                    ExtendValidity.ewbNo = Convert.ToString(objEWBHeader.EWaybillNo);
                    ExtendValidity.vehicleNo = objEWBHeader.VehicleNo;
                    ExtendValidity.fromPlace = FromPlace;
                    ExtendValidity.fromState = _FPS.ID;
                    ExtendValidity.remainingDistance = (objEWBHeader.RemaingDistance);
                    if (objEWBHeader.TransMode == 5)
                    {
                        ExtendValidity.transMode = 1.ToString();
                    }
                    else if (objEWBHeader.TransMode == 6)
                    {
                        ExtendValidity.transMode = 4.ToString();
                    }
                    else
                    {
                        ExtendValidity.transMode = TransType.ToString();
                    }
                    // The transport document number and date are set only for modes other than 1
                    // and 5. Otherwise they stay null and are dropped from the JSON.
                    if (objEWBHeader.TransMode != 1 && objEWBHeader.TransMode != 5)
                    {
                        ExtendValidity.transDocNo = objEWBHeader.TransDocNo;
                        ExtendValidity.transDocDate = objEWBHeader.TransDate;
                    }
                    ExtendValidity.extnRsnCode = Convert.ToString(objEWBHeader.EWBReason);
                    ExtendValidity.extnRemarks = objEWBHeader.sEWBReason;
                    // Convert.ToInt32 turns PrefPIN into the numeric fromPincode that the schema
                    // expects.
                    ExtendValidity.fromPincode = Convert.ToInt32(objEWBHeader.PrefPIN);
                    // The consignment status is fixed at "M". Transit type and the three address
                    // lines are empty strings, not null, so they are still written to the JSON.
                    ExtendValidity.consignmentStatus = "M";
                    ExtendValidity.transitType = "";
                    ExtendValidity.addressLine1 = "";
                    ExtendValidity.addressLine2 = "";
                    ExtendValidity.addressLine3 = "";

                    API = "EXTENDVALIDITY";
                    sMethod = "Extend Validity";
                    sMsgAtClient = "Validity Extended Successfully";
                    // Same reason-to-code table as in OnlineEWayBillAPI. It only sets a local
                    // value here.
                    if (objEWBHeader.EWBReason == 1)
                    {
                        ereason = 9;
                    }
                    else if (objEWBHeader.EWBReason == 2)
                    {
                        ereason = 10;
                    }
                    else if (objEWBHeader.EWBReason == 4)
                    {
                        ereason = 12;
                    }
                    else if (objEWBHeader.EWBReason == 5)
                    {
                        ereason = 11;
                    }
                    else if (objEWBHeader.EWBReason == 99)
                    {
                        ereason = 13;
                    }
                    if (ExtendValidity != null)
                    {
                        // Same validation pattern as Part B: clear sError, gather schema errors
                        // under a header, and return null if any error text is left.
                        sError = string.Empty;
                        var errorlist = validateSchema.ValidateOnline_ExtendValidity(ExtendValidity, ref sError);
                        if (errorlist != null && errorlist.Count > 0)
                        {
                            string msg = ":: schema validation errors ::" + Environment.NewLine;
                            foreach (var str in errorlist)
                            {
                                msg += str + Environment.NewLine;
                            }
                            sError = msg;
                        }

                        if (!string.IsNullOrWhiteSpace(sError))
                        {
                            return null;
                        }
                        sJSON = Newtonsoft.Json.JsonConvert.SerializeObject(ExtendValidity, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
                    }
                    break;
            }
            // Empty when iAPI matched no case. The caller skips such a bill unless sError holds a
            // message.
            return sJSON;
        }

        /// <summary>
        /// Returns the default view for this action with no model.
        /// </summary>
        [HttpGet]
        public ActionResult CheckEWayBillEntry()
        {
            return View();
        }
        #endregion
    }
}

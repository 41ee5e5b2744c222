/*
 * Posts e-way bill requests for the rows a user selected in a grid, and reports the outcome as
 * JSON. EwayBillAPIPosting first copies each posted grid row's edits onto the matching voucher in
 * the list cached under Session["staticlstEWayBillData"], keeping one representative row per
 * voucher. The button code iBtnType then chooses the work. Values below 6 build and post one
 * request per voucher: generate, Part B update, cancel, reject, transporter update or validity
 * extension. Values of 6 and above build one consolidated or regenerated tripsheet request that
 * covers every selected bill. Each payload is serialized with Newtonsoft.Json, optionally written
 * to a temp folder, and sent through BLEWaybill.EWaybillAPI with credentials from preferences or
 * from a tag; the reply is { data, aaa }, where aaa is 2 when no error text was gathered and 1
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using Focus.GSTN.API.Models;
using Focus.GSTN.API.Models.EWayBill;
using Microsoft.Win32;
using System.Configuration;
using System.Resources;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using ClosedXML.Excel;
using PagedList;
using System.Data.OleDb;
using Newtonsoft.Json;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EWaybill;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region  << Begin EwayBill API >>
        /// <summary>
        /// Handles the post from the e-way bill grid. lstGridData holds the selected rows with the
        /// user's edits, and the cached session list supplies the other fields of each voucher.
        /// iBtnType selects the operation: 0 generate, 1 update Part B, 2 cancel, 3 reject, 4
        /// update transporter, 5 extend validity, 6 consolidated tripsheet, and 7 or more
        /// regenerate a consolidated bill. An iTagVal above 0 switches to that tag's credentials.
        /// FromDate and Todate are used only when generating.
        /// </summary>
        [HttpPost]
        public ActionResult EwayBillAPIPosting(int CompanyId, string FromDate, string Todate,
            List<EWayBillExcelJSON> lstGridData, bool ChkProductName, int iBtnType, int iTagVal, List<EWBTransactionType> lstEWBTransactionType)
        {
            // Any failure below lands in the catch, which logs the message and returns it with aaa
            // = 1. This includes a missing config key, a grid row with no cached match, or a
            // failed number conversion.
            try
            {
                // A GSTWriteLog value of 1 turns on writing each request JSON to disk; any other
                // number leaves it off. A missing key makes ToString throw, which the catch
                // reports.
                int iGSTWriteLog = Convert.ToInt32(ConfigurationManager.AppSettings["GSTWriteLog"].ToString());
                string sErrorMsg = string.Empty;
                BL_DateTime objBLDate = new BL_DateTime();
                BLEWaybill objBLEWaybill = new BLEWaybill();
                GSTEWayBill objGSTEWayBill = new GSTEWayBill();
                bool bIsLyteVersion = Convert.ToBoolean(Session["bValreNix_Version"]);
                string cdId = string.Empty;
                // The session value wins. GETFocus_CDID is asked only when none is stored, and a
                // blank result becomes 0 on the next line.
                if (Session["CDID"] != null)
                {
                    cdId = Session["CDID"].ToString();
                }
                else
                {
                    cdId = objBLGen.GETFocus_CDID(bIsLyteVersion);
                }
                // A CDID that is not numeric makes Convert.ToInt64 throw into the catch.
                long lCD = string.IsNullOrWhiteSpace(cdId) ? 0 : Convert.ToInt64(cdId);
                // Holds the remarks for Part B updates and tripsheet regeneration, looked up by
                // reason code; code 0 maps to an empty remark. A code outside 0–4 leaves the
                // lookup with no element, and indexing [0] then throws.
                List<IDName> lstUpdateVehicleReason = new List<IDName>() { new IDName() { ID = 0, Name = "" },
            new IDName() { ID = 1, Name = "Due to Break Down" },new IDName() { ID = 2, Name = "Due to Transshipment" },new IDName() { ID = 3, Name = "Others" },new IDName() { ID = 4, Name = "First Time" }};
                // Holds the remarks for cancellation, codes 0–4, read the same way to fill
                // cancelRmrk.
                List<IDName> lstCancelReason = new List<IDName>() { new IDName() { ID = 0, Name = "" },
            new IDName() { ID = 1, Name = "Duplicate" },new IDName() { ID = 2, Name = "Order Cancelled" },new IDName() { ID = 3, Name = "Data Entry mistake" },new IDName() { ID = 4, Name = "Others" }};
                // Holds the validity-extension remarks. The codes are not contiguous: 1, 2, 4, 5
                // and 99 have entries and 3 has none, so code 3 makes the lookup at the extension
                // step throw.
                List<IDName> lstExtendValidityReason = new List<IDName>() { new IDName() { ID = 0, Name = "" },
            new IDName() { ID = 1, Name = "Natural Calamity" },new IDName() { ID = 2, Name = "Law and Order Situation" },new IDName() { ID = 5, Name = "Accident" },new IDName() { ID = 4, Name = "Transshipment" },new IDName() { ID = 99, Name = "Other" }};

                // Combined list whose ID is passed to EWaybillAPI as the reason. Each name starts
                // with a letter for the operation (U update, C cancel, E extend) and then one
                // digit for that operation's own code. The lookups below compare the letter and
                // only the single character after it. For example, cancel reason 3 finds C3-Data
                // Entry mistake and yields ID 7.
                List<IDName> lstResons = new List<IDName>() { new IDName() { ID = 0, Name = "" },
            new IDName() { ID =1, Name = "U1-Due to Break Down" },new IDName() { ID = 2, Name = "U2-Due to Transshipment" },new IDName() { ID = 3, Name = "U3-Others" },new IDName() { ID = 4, Name = "U4-First Time" },
            new IDName() { ID =5, Name = "C1-Duplicate" },new IDName() { ID = 6, Name = "C2-Order Cancelled" },new IDName() { ID = 7, Name = "C3-Data Entry mistake" },new IDName() { ID = 8, Name = "C4-Others" },
            new IDName() { ID =9, Name = "E1-Natural Calamity" },new IDName() { ID = 10, Name = "E2-Law and Order Situation" },new IDName() { ID = 11, Name = "E4-Transshipment" },new IDName() { ID = 12, Name = "E5-Accident" },new IDName() { ID = 13, Name = "E99-Other" }};
                List<EWayBillExcelJSON> lstEWayBillData = new List<EWayBillExcelJSON>();
                string result = string.Empty;
                string chNumber = string.Empty;
                string error = string.Empty;
                string resultAPI = string.Empty;
                List<EWayBillExcelJSON> lstGridDataTemp = new List<EWayBillExcelJSON>();
                // Rows loaded earlier and kept in session. They supply the fields read below that
                // are not copied from the grid row, such as cities, state codes, GSTIN, PIN and
                // transport mode. Without this entry the list stays empty, and the first grid
                // row's lookup fails.
                if (Session["staticlstEWayBillData"] != null)
                {
                    lstGridDataTemp = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                }
                // Per-request values that the first loop clears for each grid row. The posting
                // code reads whatever they hold afterwards. So the sTripsheetNo and
                // iRemainingDistance passed to EWaybillAPI come from the last grid row, unless a
                // branch below sets them.
                string RequestIDEWayBill = string.Empty;
                string sType = string.Empty;
                string sReason = string.Empty;
                string sTripsheetNo = string.Empty;
                string sVehicleNo = string.Empty;
                string sTransDocNo = string.Empty;
                string sEWayBillNo = string.Empty;
                string sTransId = string.Empty;

                int iUpdateVehicleReason = 0;
                int iCancelReason = 0;
                int iExtendValidityReason = 0;
                int iRemainingDistance = 0;
                List<EWayBillExcelJSON> lstEWayTemp = new List<EWayBillExcelJSON>();
                List<EWayBillExcelJSON> lstEWayAPI = new List<EWayBillExcelJSON>();
                List<EWayBillExcelJSON> lstEWayAll = new List<EWayBillExcelJSON>();
                List<EWayBillExcelJSON> lstEWayAPISel = new List<EWayBillExcelJSON>();
                // Both dates are turned into integer form once; only Ewaybill_JSON uses them, when
                // generating.
                long lFromDate = Convert.ToInt64(objBLDate.StringToIntDate(FromDate));
                long lTodate = Convert.ToInt64(objBLDate.StringToIntDate(Todate));
                // Builds two lists. lstEWayAll gets every cached row of each selected voucher, in
                // grid order. lstEWayAPI gets one row per grid row, the row that received that
                // grid row's edits.
                foreach (var itemEWBD in lstGridData)
                {
                    // Reset for each row, so a blank field on this row does not inherit the
                    // previous row's value.
                    RequestIDEWayBill = string.Empty;
                    resultAPI = string.Empty;
                    sReason = string.Empty;
                    sTripsheetNo = string.Empty;
                    sVehicleNo = string.Empty;
                    sTransDocNo = string.Empty;
                    sEWayBillNo = string.Empty;
                    iUpdateVehicleReason = 0;
                    iCancelReason = 0;
                    iExtendValidityReason = 0;
                    iRemainingDistance = 0;
                    sTransId = string.Empty;

                    // Each single quote in these text fields is doubled, so AB'12 becomes AB''12.
                    // Blank or null values stay as empty strings.
                    if (!string.IsNullOrWhiteSpace(itemEWBD.VehicleNo))
                    {
                        sVehicleNo = itemEWBD.VehicleNo.Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(itemEWBD.TransDocNo))
                    {
                        sTransDocNo = itemEWBD.TransDocNo.Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(itemEWBD.EWayBillNo))
                    {
                        sEWayBillNo = itemEWBD.EWayBillNo.Replace("'", "''");
                    }
                    // Reason codes of 0 or below count as none and are stored as 0.
                    if (itemEWBD.UpdateVehicleReason > 0)
                    {
                        iUpdateVehicleReason = itemEWBD.UpdateVehicleReason;
                    }
                    if (itemEWBD.CancelReason > 0)
                    {
                        iCancelReason = itemEWBD.CancelReason;
                    }
                    if (itemEWBD.ExtendValidityReason > 0)
                    {
                        iExtendValidityReason = itemEWBD.ExtendValidityReason;
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.RemaingDistance)))
                    {
                        iRemainingDistance = Convert.ToInt32(itemEWBD.RemaingDistance);
                    }
                    // Convert.ToString turns a null tripsheet number or transporter ID into an
                    // empty string, which the blank check then skips.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.TripsheetNo)))
                    {
                        sTripsheetNo = Convert.ToString(itemEWBD.TripsheetNo).Replace("'", "''");
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(itemEWBD.TransId)))
                    {
                        sTransId = Convert.ToString(itemEWBD.TransId).Replace("'", "''");
                    }
                    // A voucher is identified by voucher type plus invoice number, and every
                    // cached row with that pair matches.
                    lstEWayTemp = lstGridDataTemp.Where(x => x.VType == itemEWBD.VType && x.InvNo == itemEWBD.InvNo).ToList();

                    // Only the first matching cached row takes the grid edits; the break stops the
                    // loop after it. That row is the one sent for every operation other than
                    // generation.
                    foreach (var itemET in lstEWayTemp)
                    {
                        itemET.VehicleNo = sVehicleNo;
                        itemET.TransDocNo = sTransDocNo;
                        itemET.TransDate = Convert.ToString(itemEWBD.sTransDate);
                        itemET.EWayBillNo = sEWayBillNo;
                        itemET.iHeaderId = itemEWBD.iHeaderId;
                        itemET.VType = itemEWBD.VType;
                        itemET.InvNo = itemEWBD.InvNo;
                        itemET.UpdateVehicleReason = iUpdateVehicleReason;
                        itemET.CancelReason = iCancelReason;
                        itemET.ExtendValidityReason = iExtendValidityReason;
                        itemET.RemaingDistance = iRemainingDistance;
                        itemET.TripsheetNo = sTripsheetNo;
                        itemET.TransId = sTransId;
                        itemET.GridRowNo = itemEWBD.GridRowNo;
                        break;
                    }
                    // Concat builds a new list each time, so lstEWayAll grows by all rows of this
                    // voucher.
                    lstEWayAll = lstEWayAll.Concat(lstEWayTemp).ToList();

                    lstEWayAPISel = new List<EWayBillExcelJSON>();
                    // Takes the edited first row as the voucher's representative. If no cached row
                    // matched, indexing [0] throws and the whole post returns the exception
                    // message.
                    lstEWayAPISel.Add(lstEWayTemp[0]);
                    lstEWayAPI = lstEWayAPI.Concat(lstEWayAPISel).ToList();
                }
                // One validator instance serves every Part B and extension request in this call.
                var validator = new SchemaValidator();
                // An empty selection skips to the else branch at the end, which asks the user to
                // select rows.
                if (lstEWayAPI.Count > 0)
                {
                    // resultMsg gathers one line per voucher that failed, and resultNos gathers a
                    // comma list of returned numbers. Whether resultMsg is empty decides the final
                    // reply.
                    string resultMsg = string.Empty;
                    string resultNos = string.Empty;
                    // Codes below 6 act on each voucher separately; 6 and above send one request
                    // for the whole selection.
                    if (iBtnType < 6)
                    {
                        foreach (var item in lstEWayAPI)
                        {
                            resultAPI = string.Empty;
                            // Every hyphen in the transport date becomes a slash before it goes
                            // into the Part B or extension payload. A null date stays null because
                            // of the ?. operator.
                            item.TransDate = item.TransDate?.Replace("-", "/");
                            string sCity = "";
                            int iStateCode = 0;
                            sType = string.Empty;
                            string sPartyName1 = string.Empty;
                            // Origin place and state are needed only for Part B updates and
                            // extensions. GetTypeOfVoucher's result picks the source: 1 and 4 take
                            // the preferences city and state, and 3 takes the customer's. Result 2
                            // takes the customer city, with CustStateCode when sBType is IMP and
                            // CustVenStateCode otherwise. Any other result leaves the city empty
                            // and the state 0.
                            if (iBtnType == 1 || iBtnType == 5)
                            {
                                switch (objBLGen.GetTypeOfVoucher(item.VType, ref error))
                                {
                                    case 1:
                                        sCity = item.PrefCity;
                                        iStateCode = item.PrefStateCode;
                                        break;
                                    case 2:
                                        sCity = item.CustCity;
                                        if (item.sBType == "IMP") iStateCode = item.CustStateCode; else iStateCode = item.CustVenStateCode;
                                        break;
                                    case 3:
                                        sCity = item.CustCity;
                                        iStateCode = item.CustStateCode;
                                        break;
                                    case 4:
                                        sCity = item.PrefCity;
                                        iStateCode = item.PrefStateCode;
                                        break;
                                }
                            }

                            switch (iBtnType)
                            {
                                // Generation works on all rows of the voucher, not the single
                                // representative, and Ewaybill_JSON builds the payload from them
                                // with the date range. An empty result, or one containing .log,
                                // returns at once. Vouchers later in the grid are then not
                                // processed, and numbers already generated are not reported.
                                case 0:
                                    //Generate Eway Bill
                                    lstEWayAPISel = lstEWayAll.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                    resultAPI = Ewaybill_JSON(CompanyId, lFromDate, lTodate, lstEWayAPISel, ChkProductName, lstEWBTransactionType);
                                    if (string.IsNullOrWhiteSpace(resultAPI))
                                    {
                                        return Json(new { data = "No data found.", aaa = 1 }, JsonRequestBehavior.AllowGet);
                                    }
                                    else if (resultAPI.Contains(".log"))
                                    {
                                        return Json(new { data = resultAPI, aaa = 1 }, JsonRequestBehavior.AllowGet);
                                    }
                                    else
                                    {
                                        RequestIDEWayBill = "GENEWAYBILL";
                                        sPartyName1 = "Generate E-Way Bill";
                                        sType = "Generate";
                                    }
                                    break;
                                // Builds the Part B vehicle update. reasonRem is the text for the
                                // chosen update code; for example, code 2 gives Due to
                                // Transshipment.
                                case 1:
                                    //Update Part B
                                    UpdatePartB objPartB = new UpdatePartB();
                                    // Part B sends the bill number as a string, whereas cancel,
                                    // reject and transporter update convert it to a long.
                                    objPartB.ewbNo = Convert.ToString(item.EWayBillNo);
                                    objPartB.vehicleNo = item.VehicleNo;
                                    objPartB.fromPlace = sCity;
                                    objPartB.fromState = iStateCode;
                                    objPartB.reasonCode = item.UpdateVehicleReason.ToString();
                                    objPartB.reasonRem = lstUpdateVehicleReason.Where(x => x.ID == item.UpdateVehicleReason).ToList()[0].Name;
                                    objPartB.transDocNo = item.TransDocNo;
                                    objPartB.transDocDate = item.TransDate;
                                    // Mode mapping: code 1 sends vehicleType R with mode 1, code 5
                                    // sends O with mode 1, and code 6 sends O with mode 4. Any
                                    // other code is sent as its own number, with no vehicleType.
                                    if (item.TransModeCode == 1)
                                    {
                                        objPartB.vehicleType = "R";
                                        objPartB.transMode = "1";
                                    }
                                    else if (item.TransModeCode == 5)
                                    {
                                        objPartB.vehicleType = "O";
                                        objPartB.transMode = "1";
                                    }
                                    else if (item.TransModeCode == 6)
                                    {
                                        objPartB.vehicleType = "O";
                                        objPartB.transMode = "4";
                                    }
                                    else
                                    {
                                        objPartB.transMode = item.TransModeCode.ToString();
                                    }
                                    if (objPartB != null)
                                    {
                                        error = string.Empty;
                                        // Schema problems replace any error the validator returned
                                        // through ref with a header plus one line per problem. Any
                                        // error text records the voucher in resultMsg and leaves
                                        // resultAPI empty, so nothing is posted for it.
                                        var validationErrorsReq = validator.ValidateOnline_UpdatePartB(objPartB, ref error);
                                        if (validationErrorsReq != null && validationErrorsReq.Count > 0)
                                        {
                                            string validSchemaErrors = ":: schema validation errors ::" + Environment.NewLine;
                                            foreach (var validationError in validationErrorsReq)
                                            {
                                                validSchemaErrors += validationError + Environment.NewLine;
                                            }
                                            error = validSchemaErrors;
                                        }
                                        if (!string.IsNullOrWhiteSpace(error))
                                        {
                                            resultMsg += (string.IsNullOrWhiteSpace(resultMsg) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + error + "]";
                                        }
                                        else
                                        {
                                            resultAPI = JsonConvert.SerializeObject(objPartB, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                            RequestIDEWayBill = "VEHEWB";
                                            sPartyName1 = "Update Part B";
                                            // sReason is the combined-list ID of the U entry whose
                                            // digit equals the update code; code 4 finds U4-First
                                            // Time and gives 4. Code 0 passes the remark lookup
                                            // above, with an empty name, but matches no U entry
                                            // here, so [0] throws.
                                            sReason = lstResons.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "U" && Convert.ToInt32(x.Name.Substring(1, 1)) == item.UpdateVehicleReason).ToList()[0].ID.ToString();
                                            sType = "UpdateVehicle";
                                        }
                                    }
                                    break;
                                // Cancellation sends the bill number as a long, plus the reason
                                // code and its remark, with no schema validation. Convert.ToInt64
                                // throws on a blank or non-numeric bill number. sReason comes from
                                // the C entries; for example, reason 3 maps to ID 7.
                                case 2:
                                    //Cancel Eway Bill
                                    CancelEWayBill objCancel = new CancelEWayBill();
                                    objCancel.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                    objCancel.cancelRsnCode = item.CancelReason;
                                    objCancel.cancelRmrk = lstCancelReason.Where(x => x.ID == item.CancelReason).ToList()[0].Name;
                                    resultAPI = JsonConvert.SerializeObject(objCancel, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                    RequestIDEWayBill = "CANEWB";
                                    sPartyName1 = "Cancel E-Way Bill";
                                    sReason = lstResons.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "C" && Convert.ToInt32(x.Name.Substring(1, 1)) == item.CancelReason).ToList()[0].ID.ToString();
                                    sType = "Cancel";
                                    break;
                                // Rejection needs only the bill number, and sReason stays empty.
                                case 3:
                                    //Reject E-Way Bill
                                    RejectEWayBill objReject = new RejectEWayBill();
                                    objReject.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                    resultAPI = JsonConvert.SerializeObject(objReject, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                    RequestIDEWayBill = "REJEWB";
                                    sPartyName1 = "Reject E-Way Bill";
                                    sType = "Reject";
                                    break;
                                // If IsValidTransporter rejects the ID, an error line is added for
                                // the voucher, but the request is still serialized and posted
                                // below. Because resultMsg is no longer empty, the caller gets the
                                // error reply whatever the post returns.
                                case 4:
                                    //Update Transporter
                                    UpdateTransporter objUpdateTransporter = new UpdateTransporter();
                                    objUpdateTransporter.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                    objUpdateTransporter.transporterId = item.TransId;
                                    BussinessEntities objbsent = new BussinessEntities();
                                    if (!objbsent.IsValidTransporter(objUpdateTransporter.transporterId))
                                    {
                                        resultMsg += (string.IsNullOrWhiteSpace(resultMsg) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[Transporter GSTIN/ TRANSIN is not valid]";
                                    }
                                    resultAPI = JsonConvert.SerializeObject(objUpdateTransporter, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                    RequestIDEWayBill = "UPDATETRANSPORTER";
                                    sPartyName1 = "Update Transporter";
                                    sType = "UpdateTransporter";
                                    break;
                                // In the extension payload, city and state come from the
                                // voucher-type switch and the pincode from PrefPIN.
                                // consignmentStatus is fixed to M, and the transit type and
                                // address lines are blank.
                                case 5:
                                    //Extend Validity
                                    ExtendValidity objValidity = new ExtendValidity();
                                    objValidity.ewbNo = Convert.ToString(item.EWayBillNo);
                                    objValidity.vehicleNo = item.VehicleNo;
                                    objValidity.fromPlace = sCity;
                                    objValidity.fromState = iStateCode;
                                    objValidity.remainingDistance = Convert.ToInt32(item.RemaingDistance);
                                    objValidity.transMode = item.TransModeCode.ToString();
                                    // This check reads the raw mode code, before codes 5 and 6 are
                                    // remapped below. So codes 1 and 5 leave out the transport
                                    // document and date, while 6 and other codes include them.
                                    if (Convert.ToInt32(objValidity.transMode) != 1 && Convert.ToInt32(objValidity.transMode) != 5)
                                    {
                                        objValidity.transDocNo = item.TransDocNo;
                                        objValidity.transDocDate = item.TransDate;
                                    }
                                    objValidity.extnRsnCode = Convert.ToString(item.ExtendValidityReason);
                                    // The remark lookup uses the code as chosen, so 99 finds Other
                                    // here before it is changed to 9 further down.
                                    objValidity.extnRemarks = lstExtendValidityReason.Where(x => x.ID == Convert.ToInt32(item.ExtendValidityReason)).ToList()[0].Name;
                                    objValidity.fromPincode = Convert.ToInt32(item.PrefPIN);
                                    objValidity.consignmentStatus = "M";
                                    objValidity.transitType = "";
                                    objValidity.addressLine1 = "";
                                    objValidity.addressLine2 = "";
                                    objValidity.addressLine3 = "";
                                    // Codes 5 and 6 are sent as modes 1 and 4, as for Part B, but
                                    // no vehicleType is set here.
                                    if (item.TransModeCode == 5)
                                    {
                                        objValidity.transMode = "1";
                                    }
                                    if (item.TransModeCode == 6)
                                    {
                                        objValidity.transMode = "4";
                                    }
                                    if (objValidity != null)
                                    {
                                        error = string.Empty;
                                        // Follows the same rule as Part B: any validation or
                                        // schema error text skips posting and records the voucher.
                                        var validationErrorsReq = validator.ValidateOnline_ExtendValidity(objValidity, ref error);
                                        if (validationErrorsReq != null && validationErrorsReq.Count > 0)
                                        {
                                            string validSchemaErrors = ":: schema validation errors ::" + Environment.NewLine;
                                            foreach (var validationError in validationErrorsReq)
                                            {
                                                validSchemaErrors += validationError + Environment.NewLine;
                                            }
                                            error = validSchemaErrors;
                                        }
                                        if (!string.IsNullOrWhiteSpace(error))
                                        {
                                            resultMsg += (string.IsNullOrWhiteSpace(resultMsg) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + error + "]";
                                        }
                                        else
                                        {
                                            resultAPI = JsonConvert.SerializeObject(objValidity, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                            RequestIDEWayBill = "EXTENDVALIDITY";
                                            sPartyName1 = "Extend Validity";
                                            sType = "ExtendValidity";
                                            // The distance entered for this voucher is what
                                            // EWaybillAPI receives as the remaining distance.
                                            iRemainingDistance = item.RemaingDistance;
                                            // Only one digit after the letter is compared. So 99
                                            // is turned into 9, which matches the first 9 of
                                            // E99-Other and gives ID 13; reason 5 finds
                                            // E5-Accident and gives 12. This also changes the
                                            // row's own ExtendValidityReason.
                                            if (item.ExtendValidityReason == 99)
                                            {
                                                item.ExtendValidityReason = 9;
                                            }
                                            sReason = lstResons.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "E" && Convert.ToInt32(x.Name.Substring(1, 1)) == item.ExtendValidityReason).ToList()[0].ID.ToString();
                                        }
                                    }
                                    break;
                            }
                            // An empty resultAPI means validation failed or no case matched, and
                            // nothing is logged or posted for this voucher.
                            if (!string.IsNullOrWhiteSpace(resultAPI))
                            {
                                if (iGSTWriteLog == 1)
                                {
                                    // With logging on, each payload goes to an EWaybill JSON
                                    // folder under the user's temp path. The file is named by
                                    // operation, invoice number and current time to the second. A
                                    // second write with the same name in the same second
                                    // overwrites the file, since StreamWriter replaces existing
                                    // files.
                                    string destTempFolder = Path.GetTempPath() + "EWaybill JSON";
                                    if (!Directory.Exists(destTempFolder))
                                    {
                                        Directory.CreateDirectory(destTempFolder);
                                    }

                                    string fileName = "eWaybill_" + sType + "API_" + item.InvNo + "_" + DateTime.Now.ToString("HHmmss");
                                    // If GetLegalFileName returns an empty name, no file is
                                    // written.
                                    fileName = objBLGen.GetLegalFileName(fileName, ref error);
                                    if (!string.IsNullOrWhiteSpace(fileName))
                                    {
                                        using (StreamWriter writer = new StreamWriter(destTempFolder + "\\" + fileName + ".json"))
                                        {
                                            writer.WriteLine(resultAPI);
                                        }
                                    }
                                }
                                EwaybillResponse ewaybillResponse = new EwaybillResponse();
                                string sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(CompanyId);
                                // Credentials are fetched again for every voucher. An iTagVal of 0
                                // or less uses the company's e-way bill settings. A positive value
                                // reads this year's preferences for the tag and takes that tag's
                                // credentials.
                                if (iTagVal <= 0)
                                {
                                    objGSTEWayBill = objBLPreferences.GetEWayBill(CompanyId, ref error);
                                }
                                else
                                {
                                    objPref = objBLPreferences.GetPreferencesDetails(CompanyId, DradeVel.BL.GetiYearID.iYearID, ref error);
                                    objGSTEWayBill = objBLGen.GetEWayBillTagCredentials(CompanyId, objPref.iTag, iTagVal, ref error);
                                }
                                // Posts the payload with the voucher type, invoice number,
                                // preferences GSTIN, chosen request ID, and the reason, distance
                                // and tripsheet values. The response is filled through ref, and
                                // error carries any failure text.
                                bool bRes = objBLEWaybill.EWaybillAPI(lCD, item.VType, item.InvNo, sCompanyCode, item.PrefGSTIN, objGSTEWayBill.UserName,
                                    objGSTEWayBill.Password, resultAPI, RequestIDEWayBill, sPartyName1, sReason, iRemainingDistance.ToString(), sTripsheetNo, true, ref ewaybillResponse, ref error);
                                if (bRes)
                                {
                                    string sValue = string.Empty;
                                    // A Part B update returns a vehicle update date rather than a
                                    // bill number, so that value is collected instead, though the
                                    // Part B success message does not show resultNos. Blank values
                                    // are left out.
                                    if (iBtnType == 1)
                                    {
                                        sValue = ewaybillResponse.vehUpdDate;
                                    }
                                    else
                                    {
                                        sValue = ewaybillResponse.ewayBillNo;
                                    }
                                    if (!string.IsNullOrWhiteSpace(sValue))
                                    {
                                        if (string.IsNullOrWhiteSpace(resultNos))
                                        {
                                            resultNos = sValue;
                                        }
                                        else resultNos += "," + sValue;
                                    }
                                }
                                else if (!string.IsNullOrWhiteSpace(error) && !bRes)
                                {
                                    // A failed call with no error text adds nothing here, so it
                                    // can still end in the success message.
                                    resultMsg += (string.IsNullOrWhiteSpace(resultMsg) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + error + "]";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Consolidated path: one request covers all selected vouchers. Every bill
                        // number goes into tripSheetEwb. Place, state, vehicle, mode and transport
                        // document come from the first selected row only.
                        string PartyName1 = string.Empty;
                        List<Focus.GSTN.API.Models.EWayBill.TripSheetEwbBill> tripSheetEwb = new List<Focus.GSTN.API.Models.EWayBill.TripSheetEwbBill>();
                        tripSheetEwb = tripSheetEwb.Concat(lstEWayAPI.Select(x => new Focus.GSTN.API.Models.EWayBill.TripSheetEwbBill
                        {
                            ewbNo = x.EWayBillNo.ToString()
                        }).ToList()).ToList();
                        string sCity = "";
                        int iStateCode = 0;
                        // Applies the same voucher-type rule for origin place and state as the
                        // per-voucher path, to the first row only.
                        switch (objBLGen.GetTypeOfVoucher(lstEWayAPI[0].VType, ref error))
                        {
                            case 1:
                                sCity = lstEWayAPI[0].PrefCity;
                                iStateCode = lstEWayAPI[0].PrefStateCode;
                                break;
                            case 2:
                                sCity = lstEWayAPI[0].CustCity;
                                if (lstEWayAPI[0].sBType == "IMP") iStateCode = lstEWayAPI[0].CustStateCode; else iStateCode = lstEWayAPI[0].CustVenStateCode;
                                break;
                            case 3:
                                sCity = lstEWayAPI[0].CustCity;
                                iStateCode = lstEWayAPI[0].CustStateCode;
                                break;
                            case 4:
                                sCity = lstEWayAPI[0].PrefCity;
                                iStateCode = lstEWayAPI[0].PrefStateCode;
                                break;
                        }
                        // Hyphens in the first row's date become slashes. A null date throws here,
                        // and the catch returns its message.
                        lstEWayAPI[0].TransDate = lstEWayAPI[0].TransDate.Replace("-", "/");
                        switch (iBtnType)
                        {
                            case 6:
                                //// Genearte TripSheet/ EWBs

                                Focus.GSTN.API.Models.EWayBill.ConsolidateEWayBill consolidateEWayBill = new Focus.GSTN.API.Models.EWayBill.ConsolidateEWayBill();
                                consolidateEWayBill.fromPlace = sCity;
                                consolidateEWayBill.fromState = iStateCode;
                                consolidateEWayBill.vehicleNo = lstEWayAPI[0].VehicleNo;
                                // Mode codes 5 and 6 become 1 and 4; any other code passes through
                                // as its own number.
                                if (lstEWayAPI[0].TransModeCode == 5)
                                {
                                    consolidateEWayBill.transMode = "1";
                                }
                                else if (lstEWayAPI[0].TransModeCode == 6)
                                {
                                    consolidateEWayBill.transMode = "4";
                                }
                                else
                                {
                                    consolidateEWayBill.transMode = lstEWayAPI[0].TransModeCode.ToString();
                                }
                                consolidateEWayBill.transDocNo = lstEWayAPI[0].TransDocNo;
                                // When the document number is an empty string, the date is blanked
                                // too, so both go out as empty strings.
                                if (lstEWayAPI[0].TransDocNo == "")
                                {
                                    lstEWayAPI[0].TransDate = "";
                                }
                                consolidateEWayBill.transDocDate = lstEWayAPI[0].TransDate;
                                consolidateEWayBill.tripSheetEwbBills = tripSheetEwb;
                                resultAPI = JsonConvert.SerializeObject(consolidateEWayBill, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                RequestIDEWayBill = "GENCEWB";
                                PartyName1 = "Consolidated E-Way Bill";
                                sType = "Consolidated";
                                break;
                            // Any code other than 6 on this path, so 7 and above, regenerates the
                            // consolidated bill. It sends the first row's tripsheet number
                            // (Convert.ToInt64 throws if it is blank) with the new vehicle, mode
                            // and document. The first row's update reason gives the code, and its
                            // remark and U-entry ID are looked up as for Part B.
                            default:
                                //// Regenerate the Consolidated eWB
                                RegenConsolEWB regenConsolEWB = new RegenConsolEWB();
                                regenConsolEWB.tripSheetNo = Convert.ToInt64(lstEWayAPI[0].TripsheetNo);
                                regenConsolEWB.vehicleNo = lstEWayAPI[0].VehicleNo;
                                regenConsolEWB.fromPlace = sCity;
                                regenConsolEWB.fromState = iStateCode;
                                if (lstEWayAPI[0].TransModeCode == 5)
                                {
                                    regenConsolEWB.transMode = "1";
                                }
                                else if (lstEWayAPI[0].TransModeCode == 6)
                                {
                                    regenConsolEWB.transMode = "4";
                                }
                                else
                                {
                                    regenConsolEWB.transMode = lstEWayAPI[0].TransModeCode.ToString();
                                }
                                regenConsolEWB.transDocNo = lstEWayAPI[0].TransDocNo;
                                regenConsolEWB.transDocDate = lstEWayAPI[0].TransDate;
                                regenConsolEWB.reasonCode = lstEWayAPI[0].UpdateVehicleReason;
                                regenConsolEWB.reasonRem = lstUpdateVehicleReason.Where(x => x.ID == lstEWayAPI[0].UpdateVehicleReason).ToList()[0].Name;
                                resultAPI = JsonConvert.SerializeObject(regenConsolEWB, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                RequestIDEWayBill = "REGENTRIPSHEET";
                                PartyName1 = "Regen. Consolidated E-Way Bill";
                                sType = "RegenConsolidated";
                                sReason = lstResons.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "U" && Convert.ToInt32(x.Name.Substring(1, 1)) == lstEWayAPI[0].UpdateVehicleReason).ToList()[0].ID.ToString();
                                break;
                        }
                        if (!string.IsNullOrWhiteSpace(resultAPI))
                        {
                            // The log file name has no invoice number, since one request covers
                            // all vouchers.
                            if (iGSTWriteLog == 1)
                            {
                                string destTempFolder = Path.GetTempPath() + "EWaybill JSON";
                                if (!Directory.Exists(destTempFolder))
                                {
                                    Directory.CreateDirectory(destTempFolder);
                                }
                                string fileName = "eWaybill_" + sType + "API_" + DateTime.Now.ToString("HHmmss");
                                fileName = objBLGen.GetLegalFileName(fileName, ref error);
                                if (!string.IsNullOrWhiteSpace(fileName))
                                {
                                    using (StreamWriter writer = new StreamWriter(destTempFolder + "\\" + fileName + ".json"))
                                    {
                                        writer.WriteLine(resultAPI);
                                    }
                                }
                            }
                            EwaybillResponse ewaybillResponse = new EwaybillResponse();
                            string sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(CompanyId);
                            if (iTagVal <= 0)
                            {
                                objGSTEWayBill = objBLPreferences.GetEWayBill(CompanyId, ref error);
                            }
                            else
                            {
                                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, DradeVel.BL.GetiYearID.iYearID, ref error);
                                objGSTEWayBill = objBLGen.GetEWayBillTagCredentials(CompanyId, objPref.iTag, iTagVal, ref error);
                            }
                            // Voucher type 0 and an empty invoice number are passed because this
                            // request is not tied to one voucher.
                            bool bRes = objBLEWaybill.EWaybillAPI(lCD, 0, "", sCompanyCode, lstEWayAPI[0].PrefGSTIN, objGSTEWayBill.UserName,
                                objGSTEWayBill.Password, resultAPI, RequestIDEWayBill, PartyName1, sReason, iRemainingDistance.ToString(), sTripsheetNo, true, ref ewaybillResponse, ref error);
                            if (bRes)
                            {
                                // On success, every selected voucher has its extra fields updated.
                                // Consolidation stores the returned consolidated number and date
                                // as TripsheetNo and TripsheetDt. Regeneration stores the returned
                                // tripsheet number and the reason ID as TripsheetNo and EWBReason.
                                foreach(var item in lstEWayAPI)
                                {
                                    if (iBtnType == 6)
                                    {
                                        objBLGen.UpdateExtraFieldData(CompanyId, item.VType, item.InvNo, "TripsheetNo", ewaybillResponse.cEwbNo, ref error);
                                        objBLGen.UpdateExtraFieldData(CompanyId, item.VType, item.InvNo, "TripsheetDt", ewaybillResponse.cEwbDate, ref error);
                                    }
                                    else
                                    {
                                        objBLGen.UpdateExtraFieldData(CompanyId, item.VType, item.InvNo, "TripsheetNo", ewaybillResponse.tripSheetNo, ref error);
                                        objBLGen.UpdateExtraFieldData(CompanyId, item.VType, item.InvNo, "EWBReason", sReason, ref error);
                                    }
                                }
                                // resultNos becomes the single returned number; a blank number
                                // leaves it empty.
                                if (iBtnType == 6)
                                {
                                    if (!string.IsNullOrWhiteSpace(ewaybillResponse.cEwbNo))
                                    {
                                        resultNos = ewaybillResponse.cEwbNo;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrWhiteSpace(ewaybillResponse.tripSheetNo))
                                    {
                                        resultNos = ewaybillResponse.tripSheetNo;
                                    }
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(error))
                            {
                                // This failure has no single voucher to name, so only the error
                                // text is added.
                                resultMsg += (string.IsNullOrWhiteSpace(resultMsg) ? "" : "\n") + "[" + error + "]";
                            }

                        }
                    }

                    // Any collected error line, even alongside successes, makes the whole reply an
                    // error with aaa = 1, and the returned numbers are not shown.
                    if (!string.IsNullOrWhiteSpace(resultMsg))
                    {
                        return Json(new { data = "Error :\n" + resultMsg, aaa = 1 }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        // Picks the success text by operation. A code above 7 matches no case and
                        // returns an empty message with aaa = 2.
                        switch (iBtnType)
                        {
                            case 0:
                                resultMsg = "E-Way Bill No.(s) " + resultNos + " Generated Successfully";
                                break;
                            case 1:
                                resultMsg = "Vehicle No. Updated Successfully for selected E-Way Bill No.(s)";
                                break;
                            case 2:
                                resultMsg = "E-Way Bill No.(s) " + resultNos + " Cancelled Successfully";
                                break;
                            case 3:
                                resultMsg = "E-Way Bill No.(s) " + resultNos + " Rejected Successfully";
                                break;
                            case 4:
                                resultMsg = "E-Way Bill No.(s) " + resultNos + " Transporter Updated Successfully";
                                break;
                            case 5:
                                resultMsg = "E-Way Bill No.(s) " + resultNos + " Validity Extended Successfully";
                                break;
                            case 6:
                                resultMsg = "TripSheet No. " + resultNos + " Generated Successfully";
                                break;
                            case 7:
                                resultMsg = "TripSheet No. " + resultNos + " Regenerated Successfully";
                                break;
                        }
                        return Json(new { data = resultMsg, aaa = 2 }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // Reached when the grid posted no rows.
                    return Json(new { data = "Selection is mandatory in grid", aaa = 1 }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with a timestamp, to Focus8GSTWUI.log, and
                // the same message goes back to the caller.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EwayBillAPI : " + ex.Message);
                return Json(new { data = ex.Message, aaa = 1 }, JsonRequestBehavior.AllowGet);
            }
        }
        #endregion
    }
}

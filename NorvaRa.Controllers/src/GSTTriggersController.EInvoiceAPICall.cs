/*
 * Sends e-invoice and e-way bill requests to the GST portal through the e-invoice business layer,
 * and records each successful result both in a stored generation record and in the voucher's extra
 * fields. EInvoiceAPICall parses the caller's JSON into a header, a raw body and the stored
 * generation data. It then picks a branch by request type, makes one portal call (or one per
 * cancel route), saves the record and writes the voucher fields from the portal answer. Every
 * branch fills one shared set of locals (status, message, IRN, acknowledgement, e-way bill
 * result), and these are packed into a single response at the end. EWayBillAPIW is a POST action
 * that runs EWayBillAPICall and returns only its status and message as JSON.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.EInvoice;
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR3B;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Routes one portal call by eInvoiceAPIType: 1 generates an IRN, and an e-way bill with it
        /// when InvTypeEWB is 1; 3 and 4 cancel; 5 generates an e-way bill alone. It does not
        /// throw: any exception becomes iStatus 0 with a generic message. iStatus 1 means the
        /// portal call succeeded, whatever happens to the local saves after it.
        /// </summary>
        public EInvoiceAPICallResponse EInvoiceAPICall(int iCompanyId, int eInvoiceAPIType, string eInvoiceAPI, int InvTypeEWB, EwbDtls _EwbDtls, EWBResponse _EWBCancelResponse = null)
        {
            // Starts as an empty response. Normal completion replaces it with the object built at
            // the end of the try, and an exception replaces it with the fixed failure response, so
            // the caller never receives null from this method.
            EInvoiceAPICallResponse _EInvoiceAPICallResponse = new EInvoiceAPICallResponse();
            // Stays an empty instance unless an e-way bill is generated or cancelled. The final
            // response carries it in every case, so callers should test bEWayBill or the
            // individual fields rather than test for null.
            EWBResponse _EWayBillAPIResponse = new EWBResponse();
            // Holds the raw portal answer only for types 1 and 5. The cancel paths use their own
            // response locals, so for types 3 and 4 the returned EInvoiceAPIResponse stays a
            // fresh, empty instance.
            EInvoiceAPIResponse _EInvoiceAPIResponse = new EInvoiceAPIResponse();
            try
            {
                // Becomes 1 only after a portal call reports success. Every failing or skipped
                // path leaves it at 0, and the failing paths put the portal's error text in msg.
                int iStatus = 0;
                bool bEWB = false;
                // Passed by ref to each EInvoiceAPI call and reset to 0 before each one, so the
                // response reports the value from the last such call. The direct e-way bill cancel
                // never touches it, so that route returns 0.
                int status_from = 0;
                // errorMsg is the shared ref error buffer for every business-layer call and is
                // cleared before most of them. After a failed portal call its text is copied into
                // msg at once, before later calls can overwrite it.
                string msg = string.Empty, Irn = string.Empty, signed = string.Empty, ack = string.Empty, errorMsg = string.Empty;
                // A type of zero or below skips all work and falls through to the final response
                // with iStatus 0 and an empty message.
                if (eInvoiceAPIType > 0)
                {
                    BLEInvoice objBLEInvoice = new BLEInvoice();
                    // NullValueHandling.Ignore skips null JSON values, so the property defaults of
                    // EInvoiceAPICall stay in place. Malformed JSON throws into the outer catch,
                    // while input that deserialises to null leads to the empty response built
                    // after the branches.
                    var eInvoiceAPICall = Newtonsoft.Json.JsonConvert.DeserializeObject<EInvoiceAPICall>(eInvoiceAPI, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    if (eInvoiceAPICall != null)
                    {
                        // The three parts travel together. The header carries the voucher
                        // identity, action and credentials, and sBody is forwarded to the portal
                        // unchanged. GenEInvData is the caller's copy of the stored generation
                        // record, which the cancel paths and type 5 modify and save back.
                        EInvoiceAPI eInvoiceAPIHeader = eInvoiceAPICall.sHeader;
                        string sBody = eInvoiceAPICall.sBody;
                        GenEInvoiceData _GenEInvoiceData = eInvoiceAPICall.GenEInvData;
                        // An empty body skips every branch, so no portal call is made and the
                        // method returns iStatus 0 with no message.
                        if (!string.IsNullOrEmpty(sBody))
                        {
                            // Types 3 and 4 run the same cancel steps. They differ only after a
                            // successful IRN cancel, where type 3 also writes status 3 to the
                            // stored record and type 4 does not.
                            if (eInvoiceAPIType == 4 || eInvoiceAPIType == 3)
                            {
                                bool bProceedToGenerateIRN;
                                // Shared by the fallback e-way bill cancel and the IRN cancel.
                                // Because InvTypeEWB lets only one of them run in a call, the two
                                // never overwrite each other's result.
                                EInvoiceAPIResponse _EInvoiceAPIResponseCAN = new EInvoiceAPIResponse();
                                // Stays true unless an e-way bill cancel fails. Despite its name,
                                // it gates the IRN cancel step.
                                bProceedToGenerateIRN = true;
                                // With InvTypeEWB 1, only the e-way bill is cancelled. The IRN
                                // cancel below requires InvTypeEWB 0, so one call never cancels
                                // both. When the e-way bill cancel fails, bProceedToGenerateIRN
                                // goes false and msg carries the portal error.
                                if (InvTypeEWB == 1)
                                {
                                    // The action is overwritten before either cancel route, so the
                                    // caller's sAPIaction is ignored for e-way bill cancellation.
                                    eInvoiceAPIHeader.sAPIaction = "CANEWB";
                                    // Credentials are looked up fresh on every call from the
                                    // company's e-way bill settings. A blank header GSTIN skips
                                    // the lookup entirely, so the cancel then goes through the
                                    // e-invoice route.
                                    errorMsg = string.Empty;
                                    string Username = string.Empty, Password = string.Empty, GSTIN = string.Empty;
                                    if (!string.IsNullOrWhiteSpace(eInvoiceAPIHeader.sGSTIN))
                                    {
                                        // A null settings record or an iEWId of 0 or less counts
                                        // as no settings and leaves all three credential strings
                                        // empty.
                                        GSTEWayBill gSTEWayBill = objBLPreferences.GetEWayBill(iCompanyId, ref errorMsg);
                                        if (gSTEWayBill != null && gSTEWayBill.iEWId > 0)
                                        {
                                            // Credentials are filled only when iSendMsgType is 2.
                                            // In every other case Username stays empty and the
                                            // cancel goes through the e-invoice API route instead.
                                            if (gSTEWayBill.iSendMsgType == 2)
                                            {
                                                // When objPref.iTag is above zero, credentials and
                                                // GSTIN come from the record matched to the header's
                                                // GSTIN. If no record is found, the credentials stay
                                                // empty and the e-invoice route is used.
                                                if (objPref.iTag > 0)
                                                {
                                                    if (!string.IsNullOrEmpty(eInvoiceAPIHeader.sGSTIN))
                                                    {
                                                        // The lookup is keyed on the header's GSTIN. A null
                                                        // result leaves Username, Password and GSTIN empty,
                                                        // which selects the e-invoice route below.
                                                        GSTEWayBill gSTEWayBillTag = objBLGen.GetEWayBillTagCredentialsByGSTIN(eInvoiceAPIHeader.sGSTIN, ref errorMsg);
                                                        if (gSTEWayBillTag != null)
                                                        {
                                                            Username = gSTEWayBillTag.UserName;
                                                            Password = gSTEWayBillTag.Password;
                                                            // On the direct route this GSTIN replaces the
                                                            // header's own value, so the GSTIN sent is whatever
                                                            // the matched record holds.
                                                            GSTIN = gSTEWayBillTag.sGSTIN;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Without tag records, the company's own settings
                                                    // supply the user name and password.
                                                    Username = gSTEWayBill.UserName;
                                                    Password = gSTEWayBill.Password;
                                                    // The GSTIN comes from objPref here, not from the
                                                    // header, so in this case the header GSTIN only
                                                    // decides whether the lookup runs at all.
                                                    GSTIN = objPref.sGSTIN;
                                                }
                                            }
                                        }
                                    }
                                    // Records whether the cancel route that ran succeeded at the
                                    // portal. It drives only the local save and the error
                                    // hand-off.
                                    bool bSaveEx = false;
                                    // Both user name and password must be non-blank to use the
                                    // direct e-way bill cancel. The header then carries these
                                    // credentials and GSTIN for the call.
                                    if (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password))
                                    {
                                        EwaybillResponse _EwaybillResponse = new EwaybillResponse();
                                        eInvoiceAPIHeader.sUserName = Username;
                                        eInvoiceAPIHeader.sPassword = Password;
                                        eInvoiceAPIHeader.sGSTIN = GSTIN;
                                        // The credentials are written into the header object
                                        // itself before the call, so they remain in
                                        // eInvoiceAPIHeader for the rest of this method. The
                                        // result lands in _EwaybillResponse, whose fields are
                                        // named cancelDate and ewayBillNo.
                                        bSaveEx = objBLEInvoice.EInvoiceEWayBillCancelAPI(eInvoiceAPIHeader, sBody, ref _EwaybillResponse, ref errorMsg);
                                        if (bSaveEx)
                                        {
                                            // A null or blank portal date is stored as "", so the
                                            // saved record never holds null here. iEWayBillStatus
                                            // 0 is what the generation paths later read back as
                                            // the stored e-way bill status.
                                            _GenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(_EwaybillResponse.cancelDate) ? "" : _EwaybillResponse.cancelDate;
                                            _GenEInvoiceData.iEWayBillStatus = 0;
                                            iStatus = 1;
                                            // For example, a returned number 123 gives "e-Waybill
                                            // No [123] is cancelled on the respective Portal".
                                            msg = "e-Waybill No [" + _EwaybillResponse.ewayBillNo + "] is cancelled on the respective Portal";
                                            errorMsg = string.Empty;
                                            // The save and the extra-field updates below overwrite
                                            // errorMsg, and their outcomes do not change iStatus
                                            // or msg.
                                            objBLEInvoice.SaveGenEInvoiceData(iCompanyId, _GenEInvoiceData, ref errorMsg);

                                            // The returned EWBResponse carries only the cancel
                                            // date. Its number, date, validity and distance fields
                                            // stay unset.
                                            _EWayBillAPIResponse = new EWBResponse()
                                            {
                                                cancelDate = string.IsNullOrWhiteSpace(_EwaybillResponse.cancelDate) ? "" : _EwaybillResponse.cancelDate
                                            };
                                            errorMsg = string.Empty;
                                            // Cancellation is recorded on the voucher as reason
                                            // "7" plus the portal's cancel date, which may be null
                                            // here even though the saved record uses "".
                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBReason", "7", ref errorMsg);
                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBCancelDt", _EwaybillResponse.cancelDate, ref errorMsg);
                                        }
                                        else
                                        {
                                            // msg takes the portal error text. Because
                                            // bProceedToGenerateIRN is now false, and InvTypeEWB
                                            // is 1 anyway, nothing later overwrites it.
                                            bProceedToGenerateIRN = false;
                                            msg = errorMsg;
                                        }
                                    }
                                    else
                                    {
                                        // Fallback route: the same CANEWB request is sent through
                                        // the e-invoice API, and status_from reports which side
                                        // answered.
                                        status_from = 0;
                                        // On this route the header keeps the caller's credentials
                                        // and GSTIN, and only sAPIaction was changed above.
                                        bSaveEx = objBLEInvoice.EInvoiceAPI(eInvoiceAPIHeader, sBody, ref _EInvoiceAPIResponseCAN, ref errorMsg, ref status_from);
                                        if (bSaveEx)
                                        {
                                            // This response type names the field CancelDate, so
                                            // although the save logic matches the direct route, it
                                            // reads a different field.
                                            _GenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(_EInvoiceAPIResponseCAN.CancelDate) ? "" : _EInvoiceAPIResponseCAN.CancelDate;
                                            _GenEInvoiceData.iEWayBillStatus = 0;
                                            iStatus = 1;
                                            // The e-way bill number in the message comes from the
                                            // e-invoice response object; it is empty in the text
                                            // if the portal did not return it.
                                            msg = "e-Waybill No [" + _EInvoiceAPIResponseCAN.ewayBillNo + "] is cancelled on the respective Portal";
                                            errorMsg = string.Empty;
                                            objBLEInvoice.SaveGenEInvoiceData(iCompanyId, _GenEInvoiceData, ref errorMsg);

                                            _EWayBillAPIResponse = new EWBResponse()
                                            {
                                                cancelDate = string.IsNullOrWhiteSpace(_EInvoiceAPIResponseCAN.CancelDate) ? "" : _EInvoiceAPIResponseCAN.CancelDate
                                            };
                                            errorMsg = string.Empty;
                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBReason", "7", ref errorMsg);
                                            // As on the direct route, the raw cancel date goes to
                                            // the voucher field, while the record above stores ""
                                            // for a blank value.
                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBCancelDt", _EInvoiceAPIResponseCAN.CancelDate, ref errorMsg);
                                        }
                                        else
                                        {
                                            bProceedToGenerateIRN = false;
                                            msg = errorMsg;
                                        }
                                    }
                                }
                                // Runs for types 3 and 4 when no e-way bill cancel was asked for.
                                if (InvTypeEWB == 0 && bProceedToGenerateIRN)
                                {
                                    // On this path the header's sAPIaction is the one the caller
                                    // sent, so the caller chooses which portal action the IRN
                                    // cancel performs.
                                    errorMsg = string.Empty;
                                    status_from = 0;
                                    bool bSave = objBLEInvoice.EInvoiceAPI(eInvoiceAPIHeader, sBody, ref _EInvoiceAPIResponseCAN, ref errorMsg, ref status_from);
                                    if (bSave)
                                    {
                                        iStatus = 1;
                                        // For example, an IRN "X" gives "IRN [X] is cancelled
                                        // successfully". The log line adds the voucher type,
                                        // number and the raw cancel date, which may be null before
                                        // the "" substitution just below.
                                        msg = "IRN [" + _EInvoiceAPIResponseCAN.Irn + "] is cancelled successfully";
                                        Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " EInvoiceAPICall : [VoucherType : " + eInvoiceAPIHeader.iVoucherType + " and VoucherNo : " + eInvoiceAPIHeader.sVoucherNo + "] " + msg + " Cancel Date : " + _EInvoiceAPIResponseCAN.CancelDate);
                                        _GenEInvoiceData.sEInvCancelDate = string.IsNullOrWhiteSpace(_EInvoiceAPIResponseCAN.CancelDate) ? "" : _EInvoiceAPIResponseCAN.CancelDate;
                                        // The IRN, acknowledgement and other fields already in the
                                        // caller's record are kept and saved again unchanged. Only
                                        // the cancel date and iStatus change.
                                        _GenEInvoiceData.iStatus = 0;
                                        // A cancel date the caller already obtained for the e-way
                                        // bill is stored in the same save as the IRN cancel. It is
                                        // stored only when it is non-blank.
                                        if (_EWBCancelResponse != null && !string.IsNullOrWhiteSpace(_EWBCancelResponse.cancelDate))
                                        {
                                            // Inside this guard the date is never blank, so the
                                            // stored value is always the caller's cancel date.
                                            // With no such date, the record's existing e-way bill
                                            // fields are saved as the caller sent them.
                                            _GenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(_EWBCancelResponse.cancelDate) ? "" : _EWBCancelResponse.cancelDate;
                                            _GenEInvoiceData.iEWayBillStatus = 0;
                                        }
                                        errorMsg = string.Empty;
                                        // The outcome of the save is not checked. errorMsg then
                                        // goes straight into the field updates below, and none of
                                        // them feed msg or iStatus.
                                        objBLEInvoice.SaveGenEInvoiceData(iCompanyId, _GenEInvoiceData, ref errorMsg);
                                        // Clears the IRN, QR code and acknowledgement fields on
                                        // the voucher and records reason "2" with the cancel date.
                                        // The stored GenEInvoiceData keeps its IRN, with iStatus
                                        // set to 0.
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "IRNNumber", "", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "QRCode", "", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "AckNo", "", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "AckDt", "", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EINVReason", "2", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EINVCancelDt", _GenEInvoiceData.sEInvCancelDate, ref errorMsg);

                                        // This sets _EInvoiceAPICallResponse, but the object is
                                        // replaced again at the end of the try block.
                                        if (eInvoiceAPIType == 2)
                                        {
                                            objBLEInvoice.UpdateEInvoiceStatus(iCompanyId, _GenEInvoiceData.iId, 2, ref errorMsg);
                                            _EInvoiceAPICallResponse = new EInvoiceAPICallResponse()
                                            {
                                                iStatus = 1,
                                                message = ""
                                            };
                                        }
                                        else if (eInvoiceAPIType == 3)
                                        {
                                            // The record is picked by the iId the caller supplied
                                            // in GenEInvData, so a missing or zero iId updates
                                            // whatever that id matches in the business layer.
                                            objBLEInvoice.UpdateEInvoiceStatus(iCompanyId, _GenEInvoiceData.iId, 3, ref errorMsg);
                                            _EInvoiceAPICallResponse = new EInvoiceAPICallResponse()
                                            {
                                                iStatus = 1,
                                                message = ""
                                            };
                                        }
                                    }
                                    else
                                    {
                                        // The IRN cancel error replaces msg and iStatus stays 0,
                                        // with no local save or voucher update.
                                        msg = errorMsg;
                                    }
                                }
                            }
                            else if (eInvoiceAPIType == 1)
                            {
                                // Type 1 makes a single portal call; any e-way bill data comes
                                // back in the same response. The stored record takes e-way bill
                                // data whenever EwbNo is present, but the voucher fields are
                                // written only when InvTypeEWB is 1.
                                bool bSave = false;
                                EInvoiceAPIResponse _EInvoiceAPIResponse2 = new EInvoiceAPIResponse();
                                errorMsg = string.Empty;
                                status_from = 0;
                                bSave = objBLEInvoice.EInvoiceAPI(eInvoiceAPIHeader, sBody, ref _EInvoiceAPIResponse2, ref errorMsg, ref status_from);
                                // Copied to the outer local before the success check, so the raw
                                // portal response is returned even when generation fails.
                                _EInvoiceAPIResponse = _EInvoiceAPIResponse2;
                                if (bSave)
                                {
                                    string sRemainingDaysMessage = string.Empty;

                                    // Adds a warning when the validity reported by the portal is
                                    // under 15 days. For example, 10 gives "...expiring in 10
                                    // days...". A default of 0 from a response without the field
                                    // also triggers it.
                                    if (_EInvoiceAPIResponse2.dRemainingDays < 15)
                                    {
                                        // The day count is written with its default number
                                        // formatting, so a fractional value appears as it is, e.g.
                                        // 9.5 gives "expiring in 9.5 days".
                                        sRemainingDaysMessage = "Your e-invoice validity would be expiring in " + _EInvoiceAPIResponse2.dRemainingDays + " days. Please contact support team.";
                                    }

                                    iStatus = 1;
                                    // On success msg starts with the IRN and any validity warning.
                                    // The e-way bill block below either replaces it with a
                                    // combined message or appends InfoDtl to it.
                                    msg = "IRN [" + _EInvoiceAPIResponse2.Irn + "] is generated. " + sRemainingDaysMessage??"";
                                    // Nothing is saved when the portal reports success without an
                                    // IRN. Irn, ack and signed then stay empty in the response.
                                    if (!string.IsNullOrEmpty(_EInvoiceAPIResponse2.Irn))
                                    {
                                        // A new record is built instead of updating the caller's
                                        // GenEInvData, so the IRN fields come only from the portal
                                        // and the e-invoice cancel date starts empty.
                                        GenEInvoiceData _lGenEInvoiceData = new GenEInvoiceData();
                                        _lGenEInvoiceData.iVoucherType = eInvoiceAPIHeader.iVoucherType;
                                        _lGenEInvoiceData.sVoucherNo = eInvoiceAPIHeader.sVoucherNo;
                                        _lGenEInvoiceData.sEInvAckNo = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.AckNo) ? "" : _EInvoiceAPIResponse2.AckNo;
                                        _lGenEInvoiceData.sEInvAckDt = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.AckDt) ? "" : _EInvoiceAPIResponse2.AckDt;
                                        _lGenEInvoiceData.sEInvIRN = _EInvoiceAPIResponse2.Irn;
                                        _lGenEInvoiceData.sEInvSignedInvoice = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.SignedInvoice) ? "" : _EInvoiceAPIResponse2.SignedInvoice;
                                        // Kept in a local because it is written to both the record
                                        // and the voucher's QRCode field, and in both places a
                                        // blank value becomes "".
                                        string signedQRCode = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.SignedQRCode) ? "" : _EInvoiceAPIResponse2.SignedQRCode;
                                        _lGenEInvoiceData.sEInvSignedQRCode = signedQRCode;
                                        _lGenEInvoiceData.sEInvCancelDate = "";
                                        // Only the portal status "ACT" marks the stored record
                                        // active; any other value, including null, stores 0.
                                        _lGenEInvoiceData.iStatus = _EInvoiceAPIResponse2.Status == "ACT" ? 1 : 0;
                                        // iGenType 3 means the IRN and e-way bill were generated
                                        // together. iGenType 2 means the IRN alone; in that case
                                        // the existing e-way bill fields are copied from the
                                        // stored record so this save does not blank them.
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbNo))
                                        {
                                            // Inside this branch EwbNo is never blank, so the
                                            // number is always the portal's. The date and validity
                                            // still fall back to "" when blank.
                                            _lGenEInvoiceData.sEWayBillNo = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbNo) ? "" : _EInvoiceAPIResponse2.EwbNo;
                                            _lGenEInvoiceData.sEWayBillGenDt = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbDt) ? "" : _EInvoiceAPIResponse2.EwbDt;
                                            _lGenEInvoiceData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbValidTill) ? "" : _EInvoiceAPIResponse2.EwbValidTill;
                                            _lGenEInvoiceData.sEWayBillCancelDate = "";
                                            _lGenEInvoiceData.iEWayBillStatus = 1;
                                            _lGenEInvoiceData.iGenType = 3;
                                        }
                                        else
                                        {
                                            // When no stored record exists, every e-way bill field
                                            // is set to "" and the status to 0.
                                            GenEInvoiceData _EGenEInvoiceData = objBLEInvoice.GetGenEInvoiceData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, ref errorMsg);
                                            if (_EGenEInvoiceData != null)
                                            {
                                                // Copying the stored values keeps an e-way bill
                                                // generated earlier, with its cancel date and
                                                // status, when this call returns only an IRN.
                                                _lGenEInvoiceData.sEWayBillNo = string.IsNullOrWhiteSpace(_EGenEInvoiceData.sEWayBillNo) ? "" : _EGenEInvoiceData.sEWayBillNo;
                                                _lGenEInvoiceData.sEWayBillGenDt = string.IsNullOrWhiteSpace(_EGenEInvoiceData.sEWayBillGenDt) ? "" : _EGenEInvoiceData.sEWayBillGenDt;
                                                _lGenEInvoiceData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(_EGenEInvoiceData.sEWayBillValiduptoDt) ? "" : _EGenEInvoiceData.sEWayBillValiduptoDt;
                                                _lGenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(_EGenEInvoiceData.sEWayBillCancelDate) ? "" : _EGenEInvoiceData.sEWayBillCancelDate;
                                                _lGenEInvoiceData.iEWayBillStatus = _EGenEInvoiceData.iEWayBillStatus;
                                            }
                                            else
                                            {
                                                _lGenEInvoiceData.sEWayBillNo = "";
                                                _lGenEInvoiceData.sEWayBillGenDt = "";
                                                _lGenEInvoiceData.sEWayBillValiduptoDt = "";
                                                _lGenEInvoiceData.sEWayBillCancelDate = "";
                                                _lGenEInvoiceData.iEWayBillStatus = 0;
                                            }
                                            // The generation type is set after either copy, so a
                                            // record saved by an earlier combined generation is
                                            // stored as 2 once an IRN-only call succeeds.
                                            _lGenEInvoiceData.iGenType = 2;
                                        }
                                        errorMsg = string.Empty;
                                        // The save's result is not checked, and errorMsg is
                                        // cleared right after, so a failed save never reaches msg
                                        // or iStatus.
                                        objBLEInvoice.SaveGenEInvoiceData(iCompanyId, _lGenEInvoiceData, ref errorMsg);
                                        errorMsg = string.Empty;
                                        // These three values are only set on this successful
                                        // generation path. Every other path returns them empty.
                                        Irn = _EInvoiceAPIResponse2.Irn;
                                        signed = _EInvoiceAPIResponse2.SignedInvoice;
                                        ack = _EInvoiceAPIResponse2.AckNo;
                                        // The voucher gets the raw portal values, unlike the
                                        // record, which stores "" for a blank acknowledgement
                                        // number or date.
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "IRNNumber", _EInvoiceAPIResponse2.Irn, ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "QRCode", signedQRCode, ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "AckNo", _EInvoiceAPIResponse2.AckNo, ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "AckDt", _EInvoiceAPIResponse2.AckDt, ref errorMsg);

                                        // E-way bill fields on the voucher are written only when
                                        // the caller asked for one and the portal returned both a
                                        // number and a date. The validity date is written only
                                        // when present.
                                        if (InvTypeEWB == 1)
                                        {
                                            // When InvTypeEWB is 1 but the number or date is
                                            // missing, the voucher's e-way bill fields keep their
                                            // previous values, even though the record may already
                                            // have been saved with a number.
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbNo) && !string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbDt))
                                            {
                                                objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWaybillNo", _EInvoiceAPIResponse2.EwbNo, ref errorMsg);
                                                objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBGenDt", _EInvoiceAPIResponse2.EwbDt, ref errorMsg);
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbValidTill))
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBValiduptoDt", _EInvoiceAPIResponse2.EwbValidTill, ref errorMsg);
                                                // A fresh e-way bill resets reason to "0", clears
                                                // the trip sheet number and sets remaining distance
                                                // to "0".
                                                objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBReason", "0", ref errorMsg);
                                                objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "TripsheetNo", "", ref errorMsg);
                                                objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "RemaingDistance", "0", ref errorMsg);
                                                // approxKM stays empty unless a distance is parsed,
                                                // and it is returned as Distance either way.
                                                // breakMsgIteration gives Remarks priority over
                                                // InfoDtl.
                                                string approxKM = string.Empty;
                                                bool breakMsgIteration = false;
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.Remarks))
                                                {
                                                    // The distance is the text after the first colon,
                                                    // with "KM" and all spaces removed. For example,
                                                    // "Pin-Pin calc distance: 245 KM" gives "245". If
                                                    // there is no colon, the index throws, the catch
                                                    // swallows it and ApproxKM is not written.
                                                    // breakMsgIteration is already true by then, so
                                                    // InfoDtl is not tried as a fallback.
                                                    if (_EInvoiceAPIResponse2.Remarks.Contains("Pin-Pin calc distance"))
                                                    {
                                                        try
                                                        {
                                                            breakMsgIteration = true;
                                                            // Only the second piece is used. For example,
                                                            // "a:12KM:x" splits into "a", "12KM" and "x", giving
                                                            // "12", so any text after a second colon is dropped.
                                                            string[] SplitWord = _EInvoiceAPIResponse2.Remarks.Split(':');
                                                            // Replace is case-sensitive, so only an upper-case
                                                            // "KM" is removed. For example, " 245 km" gives
                                                            // "245km", and that value is written as it is.
                                                            approxKM = SplitWord[1].Replace("KM", "").Replace(" ", "");
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "ApproxKM", approxKM, ref errorMsg);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                        }
                                                    }
                                                }
                                                // InfoDtl is read only when Remarks did not mention
                                                // the distance. It is parsed as a JSON array, and
                                                // only the first entry whose Desc mentions the
                                                // distance is used, split the same way as Remarks. A
                                                // parse failure is swallowed and leaves approxKM
                                                // empty.
                                                if (!breakMsgIteration && !string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.InfoDtl))
                                                {
                                                    if (_EInvoiceAPIResponse2.InfoDtl.Contains("Pin-Pin calc distance"))
                                                    {
                                                        try
                                                        {

                                                            // InfoDtl is read here with JavaScriptSerializer
                                                            // rather than Newtonsoft. A non-array or malformed
                                                            // value throws, and the empty catch leaves ApproxKM
                                                            // unwritten.
                                                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                                                            List<DradeVel.DataStructs.EInvoiceInfoDtl> DeserializeData = serializer.Deserialize<List<DradeVel.DataStructs.EInvoiceInfoDtl>>(_EInvoiceAPIResponse2.InfoDtl);
                                                            if (DeserializeData != null && DeserializeData.Count > 0)
                                                            {
                                                                // Count and the second Where apply the same filter.
                                                                // The entry used is the first match in array order,
                                                                // and later matching entries are ignored.
                                                                int count = DeserializeData.Where(x => x.Desc.Contains("Pin-Pin calc distance")).Count();
                                                                if (count > 0)
                                                                {
                                                                    string desc = DeserializeData.Where(x => x.Desc.Contains("Pin-Pin calc distance")).ToList()[0].Desc;
                                                                    string[] SplitWord = desc.Split(':');
                                                                    // The same split rule as for Remarks applies to the
                                                                    // matched description, so text without a colon
                                                                    // throws here and is swallowed.
                                                                    approxKM = SplitWord[1].Replace("KM", "").Replace(" ", "");
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "ApproxKM", approxKM, ref errorMsg);
                                                                }
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                        }
                                                    }
                                                }
                                                // bEWB tells the caller that EWBResponse holds a
                                                // newly generated e-way bill. It is set only here
                                                // and in type 5.
                                                bEWB = true;
                                                // The returned e-way bill carries the raw portal
                                                // number, date and validity, not "" substitutes,
                                                // together with the parsed distance or "".
                                                _EWayBillAPIResponse = new EWBResponse()
                                                {
                                                    EwbNo = _EInvoiceAPIResponse2.EwbNo,
                                                    EwbDt = _EInvoiceAPIResponse2.EwbDt,
                                                    EwbValidTill = _EInvoiceAPIResponse2.EwbValidTill,
                                                    Distance = approxKM
                                                };
                                                // The message claims Part-B when a vehicle number is
                                                // given or TransMode is anything but "1". Only
                                                // TransMode "1" with no vehicle number reports
                                                // Part-A alone.
                                                if (!string.IsNullOrWhiteSpace(_EwbDtls.VehNo))
                                                {
                                                    // All three variants keep the IRN, the e-way bill
                                                    // number and the validity warning from above. They
                                                    // replace the earlier msg instead of appending to
                                                    // it.
                                                    msg = "IRN[" + _EInvoiceAPIResponse2.Irn + "] is generated \br and e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A and Part-B is generated. " + sRemainingDaysMessage ?? "";
                                                }
                                                else if (_EwbDtls.TransMode != "1")
                                                {
                                                    msg = "IRN[" + _EInvoiceAPIResponse2.Irn + "] is generated \br and e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A and Part-B is generated. " + sRemainingDaysMessage ?? "";
                                                }
                                                else
                                                {
                                                    // Reached only when VehNo is blank and TransMode is
                                                    // exactly "1". A null TransMode counts as not "1"
                                                    // and selects the Part-B text.
                                                    msg = "IRN[" + _EInvoiceAPIResponse2.Irn + "] is generated \br and e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A is generated. " + sRemainingDaysMessage ?? "";
                                                }
                                            }
                                            else
                                            {
                                                // When no e-way bill number and date came back, the
                                                // portal's InfoDtl is appended raw after the IRN
                                                // message.
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.InfoDtl))
                                                {
                                                    // InfoDtl is appended with no separator, after the
                                                    // validity warning if there is one.
                                                    msg += _EInvoiceAPIResponse2.InfoDtl;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A failed generation leaves Irn, ack and signed empty and
                                    // bEWB false. Only msg and the raw response tell the caller
                                    // why.
                                    msg = errorMsg;
                                }
                            }
                            else if (eInvoiceAPIType == 5)
                            {
                                // Type 5 makes one portal call for an e-way bill. The header and
                                // body go to EInvoiceAPI as the caller sent them, with no
                                // credential lookup.
                                bool bSave = false;
                                EInvoiceAPIResponse _EInvoiceAPIResponse2 = new EInvoiceAPIResponse();
                                errorMsg = string.Empty;
                                status_from = 0;
                                bSave = objBLEInvoice.EInvoiceAPI(eInvoiceAPIHeader, sBody, ref _EInvoiceAPIResponse2, ref errorMsg, ref status_from);
                                _EInvoiceAPIResponse = _EInvoiceAPIResponse2;
                                if (bSave)
                                {
                                    // iStatus becomes 1 as soon as the portal call succeeds,
                                    // before the check for a returned number.
                                    iStatus = 1;
                                    // Type 5 updates the GenEInvoiceData passed in the request
                                    // rather than building a new one, so the IRN fields the caller
                                    // sent are saved again unchanged. It requires both number and
                                    // date, as in type 1.
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbNo) && !string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbDt))
                                    {
                                        // A non-null GenEInvData is required here. With null, the
                                        // outer catch returns iStatus 0 even though the portal
                                        // call already succeeded.
                                        _GenEInvoiceData.sEWayBillNo = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbNo) ? "" : _EInvoiceAPIResponse2.EwbNo;
                                        _GenEInvoiceData.sEWayBillGenDt = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbDt) ? "" : _EInvoiceAPIResponse2.EwbDt;
                                        _GenEInvoiceData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbValidTill) ? "" : _EInvoiceAPIResponse2.EwbValidTill;
                                        // The record is marked with generation type 3 whatever
                                        // type the caller's copy had, and the e-way bill is marked
                                        // active with no cancel date.
                                        _GenEInvoiceData.iGenType = 3;
                                        _GenEInvoiceData.sEWayBillCancelDate = "";
                                        _GenEInvoiceData.iEWayBillStatus = 1;

                                        errorMsg = string.Empty;
                                        objBLEInvoice.SaveGenEInvoiceData(iCompanyId, _GenEInvoiceData, ref errorMsg);

                                        // Unlike type 1, these voucher writes do not depend on
                                        // InvTypeEWB. They run whenever both the number and the
                                        // date came back, even if the save above failed.
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWaybillNo", _EInvoiceAPIResponse2.EwbNo, ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBGenDt", _EInvoiceAPIResponse2.EwbDt, ref errorMsg);
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.EwbValidTill))
                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBValiduptoDt", _EInvoiceAPIResponse2.EwbValidTill, ref errorMsg);
                                        // As in type 1, a new e-way bill resets reason to "0",
                                        // clears the trip sheet number and sets remaining distance
                                        // to "0".
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "EWBReason", "0", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "TripsheetNo", "", ref errorMsg);
                                        objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "RemaingDistance", "0", ref errorMsg);
                                        string approxKM = string.Empty;
                                        bool breakMsgIteration = false;
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.Remarks))
                                        {
                                            // Same distance parsing as in type 1. A missing colon
                                            // is swallowed and ApproxKM is not written.
                                            if (_EInvoiceAPIResponse2.Remarks.Contains("Pin-Pin calc distance"))
                                            {
                                                try
                                                {
                                                    breakMsgIteration = true;
                                                    string[] SplitWord = _EInvoiceAPIResponse2.Remarks.Split(':');
                                                    approxKM = SplitWord[1].Replace("KM", "").Replace(" ", "");
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "ApproxKM", approxKM, ref errorMsg);
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        // InfoDtl is used as in type 1: only when Remarks gave no
                                        // distance, only the first matching entry, and with parse
                                        // errors swallowed.
                                        if (!breakMsgIteration && !string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.InfoDtl))
                                        {
                                            if (_EInvoiceAPIResponse2.InfoDtl.Contains("Pin-Pin calc distance"))
                                            {
                                                try
                                                {
                                                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                                                    List<DradeVel.DataStructs.EInvoiceInfoDtl> DeserializeData = serializer.Deserialize<List<DradeVel.DataStructs.EInvoiceInfoDtl>>(_EInvoiceAPIResponse2.InfoDtl);
                                                    if (DeserializeData != null && DeserializeData.Count > 0)
                                                    {
                                                        int count = DeserializeData.Where(x => x.Desc.Contains("Pin-Pin calc distance")).Count();
                                                        if (count > 0)
                                                        {
                                                            string desc = DeserializeData.Where(x => x.Desc.Contains("Pin-Pin calc distance")).ToList()[0].Desc;
                                                            string[] SplitWord = desc.Split(':');
                                                            approxKM = SplitWord[1].Replace("KM", "").Replace(" ", "");
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, eInvoiceAPIHeader.iVoucherType, eInvoiceAPIHeader.sVoucherNo, "ApproxKM", approxKM, ref errorMsg);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        // bEWB is set only once the number and date are present,
                                        // so a type 5 success without them returns bEWayBill
                                        // false.
                                        bEWB = true;
                                        _EWayBillAPIResponse = new EWBResponse()
                                        {
                                            EwbNo = _EInvoiceAPIResponse2.EwbNo,
                                            EwbDt = _EInvoiceAPIResponse2.EwbDt,
                                            EwbValidTill = _EInvoiceAPIResponse2.EwbValidTill,
                                            Distance = approxKM
                                        };
                                        // Same Part-A / Part-B rule as in type 1.
                                        if (!string.IsNullOrWhiteSpace(_EwbDtls.VehNo))
                                        {
                                            // Type 5 messages name only the e-way bill and carry
                                            // no validity warning, because the remaining-days
                                            // check runs only in type 1.
                                            msg = "e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A and Part-B is generated.";
                                        }
                                        else if (_EwbDtls.TransMode != "1")
                                        {
                                            msg = "e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A and Part-B is generated.";
                                        }
                                        else
                                        {
                                            msg = "e-Waybill No [" + _EInvoiceAPIResponse2.EwbNo + "] Part-A is generated.";
                                        }
                                    }
                                    else
                                    {
                                        // With no e-way bill number and date returned, iStatus is
                                        // still 1 and msg holds only InfoDtl, or "" if that is
                                        // blank.
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceAPIResponse2.InfoDtl))
                                        {
                                            // msg is still empty on this path, so appending gives
                                            // just the InfoDtl text.
                                            msg += _EInvoiceAPIResponse2.InfoDtl;
                                        }
                                    }
                                }
                                else
                                {
                                    // The portal error replaces msg, iStatus stays 0 and nothing
                                    // is saved.
                                    msg = errorMsg;
                                }
                            }
                        }
                    }
                }

                // Built for every path that does not throw, including an unknown type, a null
                // parse result or an empty body. In those cases iStatus is 0 and message is empty.
                _EInvoiceAPICallResponse = new EInvoiceAPICallResponse()
                {
                    iStatus = iStatus,
                    status_from = status_from,
                    message = msg,
                    Irn = Irn,
                    ACKNo = ack,
                    SignedInvoice = signed,
                    bEWayBill = bEWB,
                    EWBResponse = _EWayBillAPIResponse,
                    EInvoiceAPIResponse = _EInvoiceAPIResponse
                };
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged; the caller gets a fixed text with no detail.
                Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTriggersController] EInvoiceAPICall : " + ex.Message);
                // status_from, the raw portal response and any e-way bill data are dropped here,
                // even when a portal call had already succeeded before the exception.
                _EInvoiceAPICallResponse = new EInvoiceAPICallResponse()
                {
                    iStatus = 0,
                    message = "e-Invoice API exception"
                };
            }
            // The single exit point. Every path, including the catch, returns through this
            // variable.
            return _EInvoiceAPICallResponse;
        }
        #region "EWayBill AUTO APIs [eInvoiceAPIType = 5]  = Invoice Export Shipping Bill JOB WORK OTHERS SUB TYPES"

        /// <summary>
        /// Returns only the status and message pair; IRN, e-way bill and portal data from the call
        /// are not passed back.
        /// </summary>
        [HttpPost]
        public ActionResult EWayBillAPIW(int CompID, int eWayBillAPIType, string eWayBillAPI)
        {
            // The company, type and JSON string are passed on unchanged. This action adds no
            // validation of its own.
            try
            {
                // Only iStatus and message are read from the result. Every other field of the
                // response is discarded at this point.
                EInvoiceAPICallResponse _EInvoiceAPICallResponse = EWayBillAPICall(CompID, eWayBillAPIType, eWayBillAPI);
                int status = _EInvoiceAPICallResponse.iStatus;
                string msg = _EInvoiceAPICallResponse.message;
                // The reply has the same two-value shape as the failure reply below, status first
                // and message second, so callers parse one format in both cases.
                return Json(new t<int, string>(status, msg));
            }
            catch (Exception ex)
            {
                // Catches failures inside EWayBillAPICall as well, so the caller always receives
                // JSON.
                Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", DateTime.Now.ToString() + " [GSTTriggersController] EWayBillAPIW : " + ex.Message);
                // Only ex.Message goes to the log, and the client receives status 0 with a fixed
                // text.
                return Json(new t<int, string>(0, "e-Way Bill API exception"));
            }
        }
        #endregion
    }
}

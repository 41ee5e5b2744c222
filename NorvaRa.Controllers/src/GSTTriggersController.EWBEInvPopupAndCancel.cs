/*
 * Decides what the post-save GST popup shows for one voucher. For a suspended voucher whose
 * e-invoice status is 1, it cancels the linked e-way bill and then the IRN through the business
 * layer, and reports the result in ViewBag. Otherwise it works out the business type, the e-way
 * bill settings and the tagging credentials, then either renders the e-invoice/e-way bill choice
 * view or redirects to the EwayBill action. It reads several session keys and clears EWBValidation
 * and EInvIRN, so each of those applies to one request only. It also assigns the shared controller
 * field objPref, which later steps read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Returns the popup view or a redirect to GSTTriggers/EwayBill. The view reads
        /// ViewBag.iAuthStatus as "0"/0 (nothing to do), "2" (cancel result), 3 (the B2C path) or
        /// the value from the authorisation check. bLyteVersion is not read anywhere in this
        /// method.
        /// </summary>
        public ActionResult EWBEInvPopupObj(int CompanyId, long iFocusCDID, int iVoucherType, string sVoucherNo, bool bLyteVersion)
        {
            // Elapsed time is written to the log only on the redirect and view returns in the
            // authorised, non-suspended path, and only before some of them: the B2C returns, the
            // redirect when the voucher mapping does not enable the e-way bill, and a single entry
            // just before the four IRN/e-way bill branches.
            System.Diagnostics.Stopwatch mytime = new System.Diagnostics.Stopwatch();
            mytime.Start();
            // Written on every call, so the session always holds the company of the most recent
            // popup request.
            Session["CompanyId"] = CompanyId;
            string sBusinessType = string.Empty;
            string sBusinessType1 = string.Empty;
            string sErrorLogFile = string.Empty;
            // These two values decide which of the four branches near the end runs: e-way bill
            // only, IRN only, both, or neither.
            string sEWayBillNo = "";
            string sIRN = "";

            ViewBag.CompanyId = CompanyId;//Since View binds Company Id while navigation to new screen.
            // An empty string leaves the matching radio button enabled and unchecked. Later
            // branches set "disabled" or "checked" only where a choice has to be forced.
            ViewBag.rbnewbIsChecked = "";
            ViewBag.rbnewbDisabled = "";
            ViewBag.rbnbothDisabled = "";
            int iBookId = 0;
            int iSubLedgerAC = 0;
            int iSubType = 0;
            EWayBillHeader objEwaybillHeader = new EWayBillHeader();
            BLEInvoice objBLEinv = new BLEInvoice();

            // Defaults are set before any early return, so the view can always read these two
            // flags.
            ViewBag.EwayBillByIRN = 0;
            ViewBag.EInvPopup = false;

            // The book id is used only as a fallback source of the business type when the session
            // holds no sub-ledger account.
            iBookId = objBLEinv.GetEInvBookId(CompanyId, iVoucherType, sVoucherNo, ref sErrorLogFile);

            // When the session key is absent, the value stays 0. That sends the business-type
            // fallback to the book account instead of the sub-ledger.
            if (Session["iSubLedgerAC"] != null)
            {
                iSubLedgerAC = Convert.ToInt32(Session["iSubLedgerAC"]);
            }
            ViewBag.iFocusCDID = iFocusCDID;
            // The gateway status goes to the view as BalanceAlert. It does not affect any branch
            // in this method.
            Focus.GSTN.API.Models.EWayBill.FResult objFres = new Focus.GSTN.API.Clients.EWayBill().checkpaymentgateway();

            int iAPI = objFres.iStatus;
            ViewBag.BalanceAlert = iAPI;

            // The e-invoice status is read before the guard below. Only the values 0 and 1
            // continue.
            int iEInvoiceAppStatus = objBLEinv.GetEInvoiceStatus(CompanyId, iVoucherType, sVoucherNo, ref sErrorLogFile);
            // Missing voucher data, or any status other than 0 or 1 (for example 2, which this
            // method writes after a cancellation), ends with iAuthStatus "0" and the plain view.
            if (iVoucherType == 0 || string.IsNullOrWhiteSpace(sVoucherNo) || (iEInvoiceAppStatus != 1 && iEInvoiceAppStatus != 0))
            {
                ViewBag.iAuthStatus = "0";
                return View();
            }
            else
            {
                // The e-way bill settings are loaded once and serve both the cancel path (choosing
                // credentials) and the settings region of the normal path.
                GSTEWayBill objGSTEWayBill = objBLPreferences.GetEWayBill(CompanyId, ref sErrorLogFile);
                int iAuthStatus = 0;
                string sRetMessage = string.Empty;
                int iBookType = 0;
                // Besides the suspended flag, this call fills iAuthStatus by ref. The
                // non-suspended branch depends on that value.
                bool bIsVoucherSuspended = objBLGen.IsVoucherSuspended(CompanyId, iVoucherType, sVoucherNo, ref iAuthStatus, ref sErrorLogFile);
                bool bEINVRequired = false;
                string sMailId = string.Empty;
                // The year id is the form key for loading the preferences.
                int iFormKey = Focus.Common.DataStructs.FConvert.GetYearId(CompanyId);
                string sEWayBillNoEINV = string.Empty;
                // Cleared because the previous calls may have written error text into it by ref.
                sErrorLogFile = string.Empty;
                // This flag only matters for CN-Sales vouchers. It switches the view to the
                // SRUpdateStocks mode or forces a redirect.
                bool bIsStockTransfer = objBLGen.IsUpdateStocksEnabled(CompanyId, iVoucherType, sVoucherNo, ref sErrorLogFile);
                // objPref is a controller field assigned here. Both branches later read its iTag,
                // sGSTIN and iTypeofTaxPayer.
                objPref = objBLPreferences.GetPreferencesDetails(CompanyId, iFormKey, ref sMailId);
                GSTEInvoice objGSTEInvoice = objBLPreferences.GetEInvoiceDetails(CompanyId, ref sMailId);

                // A positive e-invoice config id marks the e-invoice as required. When no config
                // exists, the later branches force iAuthStatus to 0 before rendering.
                if (objGSTEInvoice.iEInvoiceId > 0)
                {
                    bEINVRequired = true;
                }

                // A suspended voucher never reaches the popup-choice logic. It either goes through
                // the IRN cancellation below or returns iAuthStatus "0".
                if (bIsVoucherSuspended)
                {
                    #region EInvoice Cancel API

                    // Only status 1 has an IRN to cancel. A suspended voucher with status 0 falls
                    // to the else branch.
                    if (iEInvoiceAppStatus == 1)
                    {
                        // Set before any API work. The view gets "2" even when credentials or data
                        // are missing and no cancellation is tried.
                        ViewBag.iAuthStatus = "2";
                        sMailId = string.Empty;
                        sEWayBillNoEINV = string.Empty;

                        if (CompanyId > 0)
                        {
                            if (objGSTEInvoice.iEInvoiceId > 0)
                            {
                                // With multi-entity tagging on, the credentials come from the
                                // voucher's tag GSTIN. Otherwise the company GSTIN from
                                // preferences goes with the configured user and password.
                                if (objPref.iTag > 0)
                                {
                                    sMailId = string.Empty;
                                    // A tag value of 0 leaves the configured credentials
                                    // untouched. The GSTIN then stays whatever the e-invoice
                                    // config holds.
                                    int iTagValue = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sMailId);
                                    if (iTagValue > 0)
                                    {
                                        bool bIsGROUPGSTINVisible = false;
                                        decimal dAggregateTurnOverLFY = 0;
                                        decimal dAggregateTurnOverAprJun = 0;
                                        // Only the returned GSTIN is used here. The group flag and
                                        // turnover outputs are discarded.
                                        string sTagMasterGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(CompanyId, objPref.iTag, iTagValue, ref bIsGROUPGSTINVisible, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sMailId);
                                        sMailId = string.Empty;
                                        GSTEInvoice objEInvoiceTagCredentials = objBLGen.GetEInvoiceTagCredentialsByGSTIN(CompanyId, sTagMasterGSTIN, ref sMailId);

                                        // A positive iTagMasterId means credentials exist for the
                                        // tag GSTIN and replace the company ones. Otherwise the
                                        // fact is logged and the configured credentials stay.
                                        if (objEInvoiceTagCredentials.iTagMasterId > 0)
                                        {
                                            objGSTEInvoice.sUserName = objEInvoiceTagCredentials.sUserName;
                                            objGSTEInvoice.sPassword = objEInvoiceTagCredentials.sPassword;
                                            // A null tag GSTIN becomes an empty string, which
                                            // makes the credential check below skip the API calls.
                                            objGSTEInvoice.sGSTIN = string.IsNullOrEmpty(objEInvoiceTagCredentials.sGSTIN) ? "" : objEInvoiceTagCredentials.sGSTIN;
                                        }
                                        else
                                        {
                                            Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", Convert.ToString(DateTime.Now) + " [GSTTriggersController] EWBEInvPopup - Suspended : e-Invoice Multi Entity Credentials data not exists.");
                                        }
                                    }
                                }
                                else
                                {
                                    objGSTEInvoice.sGSTIN = objPref.sGSTIN;
                                }

                                // User name, password and GSTIN are all required. If any is blank,
                                // no call is made, sRetMessage stays empty and the view shows no
                                // cancel message.
                                if (!string.IsNullOrWhiteSpace(objGSTEInvoice.sUserName) && !string.IsNullOrWhiteSpace(objGSTEInvoice.sPassword) && !string.IsNullOrWhiteSpace(objGSTEInvoice.sGSTIN))
                                {
                                    // Get IRN from Bill Detail table.
                                    GenEInvoiceData objGenEInvoiceData = objBLEinv.GetGenEInvoiceData(CompanyId, iVoucherType, sVoucherNo, ref sMailId);
                                    // Only a stored record with a positive id and status 1 is
                                    // cancelled. Any other record falls through to the view with
                                    // no message.
                                    if (objGenEInvoiceData.iId > 0 && objGenEInvoiceData.iStatus == 1)
                                    {
                                        string sAckDt = objGenEInvoiceData.sEInvAckDt;
                                        string CancelEWaybillInfo = string.Empty;
                                        // bStatus turns false when the e-way bill cancellation
                                        // fails, and that stops the IRN cancellation from running.
                                        bool bStatus = true;

                                        // With no acknowledgement date the age cannot be checked,
                                        // so nothing is cancelled.
                                        if (!string.IsNullOrEmpty(sAckDt))
                                        {
                                            DateTime dtInvAckGenDate = Convert.ToDateTime(sAckDt);
                                            DateTime systemdate = DateTime.Now;
                                            // Builds yyyy-MM-dd with manual zero padding; for
                                            // example, month 7 becomes "07". Together with
                                            // HH:mm:ss, the reparsed value equals the current time
                                            // with sub-second precision dropped.
                                            string systemDtStr = systemdate.Year + "-" + (systemdate.Month.ToString().Length == 1 ? "0" + systemdate.Month.ToString() : systemdate.Month.ToString()) + "-" + (systemdate.Day.ToString().Length == 1 ? "0" + systemdate.Day.ToString() : systemdate.Day.ToString());
                                            string systemTime = systemdate.ToString("HH:mm:ss");

                                            DateTime dtsystemdate = Convert.ToDateTime(systemDtStr + " " + systemTime);
                                            // Days counts whole days only. With the
                                            // acknowledgement at 10:00 on one day, a call at 09:59
                                            // the next day gives 0 and goes on, while a call at
                                            // 10:01 gives 1 and returns.
                                            TimeSpan diffresult = dtsystemdate - dtInvAckGenDate;
                                            int iDaysDiff = diffresult.Days;
                                            if (iDaysDiff > 0)
                                            {
                                                // IRN cannot be cancelled after 24 hours
                                                ViewBag.iAuthStatus = "0";
                                                return View();
                                            }
                                            // The IRN cancel payload is serialised now but sent
                                            // only after the e-way bill step, because that step
                                            // can still block it through bStatus.
                                            CancelEInvoiceData oCancelEInvoiceData = new CancelEInvoiceData
                                            {
                                                Irn = objGenEInvoiceData.sEInvIRN,
                                                CnlRsn = "2",
                                                CnlRem = "Data Entry Mistake"
                                            };
                                            string str = JsonConvert.SerializeObject(oCancelEInvoiceData);

                                            // A cancel payload is built only for a linked e-way
                                            // bill number. When the payload string stays empty,
                                            // the whole e-way bill step is skipped.
                                            if (!string.IsNullOrWhiteSpace(objGenEInvoiceData.sEWayBillNo))
                                            {
                                                CancelEWaybillData objCancelEWaybillData = new CancelEWaybillData
                                                {
                                                    ewbNo = objGenEInvoiceData.sEWayBillNo,
                                                    cancelRsnCode = "3",
                                                    cancelRmrk = "Data Entry mistake"
                                                };
                                                CancelEWaybillInfo = JsonConvert.SerializeObject(objCancelEWaybillData);
                                            }

                                            // One API object is reused for the IRN status query,
                                            // the e-way bill cancel and the IRN cancel. Its action
                                            // and credentials are reassigned between calls, so the
                                            // order of the assignments matters.
                                            EInvoiceAPI oEInvoiceAPI = new EInvoiceAPI();
                                            oEInvoiceAPI.iFocusCDID = iFocusCDID;
                                            oEInvoiceAPI.iVoucherType = iVoucherType;
                                            oEInvoiceAPI.sVoucherNo = sVoucherNo;
                                            oEInvoiceAPI.sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(CompanyId);
                                            oEInvoiceAPI.sUserName = objGSTEInvoice.sUserName;
                                            oEInvoiceAPI.sPassword = objGSTEInvoice.sPassword;
                                            oEInvoiceAPI.sGSTIN = objGSTEInvoice.sGSTIN;
                                            oEInvoiceAPI.sAPIaction = "CANCEL";

                                            if (!string.IsNullOrWhiteSpace(objGenEInvoiceData.sEInvIRN))
                                            {
                                                Focus.GSTN.API.Models.EWayBill.eInvoiceApiResultJWS JOut = new Focus.GSTN.API.Models.EWayBill.eInvoiceApiResultJWS();
                                                // When the query itself fails, the method goes on to
                                                // the cancel calls. Only a successful query can
                                                // short-circuit them.
                                                bool isIRNStatusActive1 = objBLEinv.EInvoiceGETIRNDetailsAPI(oEInvoiceAPI, objGenEInvoiceData.sEInvIRN, ref JOut, ref sMailId);
                                                if (isIRNStatusActive1)
                                                {
                                                    // IRN Status other than ACT - already cancelled, no need to call cancel API
                                                    if (JOut.Status != "ACT")
                                                    {
                                                        // A status other than ACT is reported as already
                                                        // cancelled. The record is marked 2 and the view
                                                        // returns without any cancel call and without
                                                        // updating the extra fields.
                                                        string sCancelMsg = string.Empty;
                                                        if (!string.IsNullOrWhiteSpace(objGenEInvoiceData.sEWayBillNo))
                                                        {
                                                            sCancelMsg = "IRN [" + objGenEInvoiceData.sEInvIRN + "] and " + objGenEInvoiceData.sEWayBillNo + " is already cancelled.";
                                                        }
                                                        else
                                                        {
                                                            sCancelMsg = " IRN [" + objGenEInvoiceData.sEInvIRN + "] is already cancelled.";
                                                        }

                                                        ViewBag.EInvCancelMsg = sCancelMsg;
                                                        // Status 1 makes the view show the message as a
                                                        // success.
                                                        ViewBag.EInvCancelStatus = 1;

                                                        objBLEinv.UpdateEInvoiceStatus(CompanyId, objGenEInvoiceData.iId, 2, ref sMailId);
                                                        return View();
                                                    }
                                                }
                                            }

                                            // The same response object can receive the e-way bill
                                            // cancel result (fallback path) and then the IRN
                                            // cancel result. The IRN call overwrites it, so its
                                            // Irn and CancelDate are read only after that call.
                                            EInvoiceAPIResponse oEInvoiceAPIRespons = new EInvoiceAPIResponse();

                                            if (!string.IsNullOrWhiteSpace(CancelEWaybillInfo))
                                            {
                                                // The action is switched before the credentials are
                                                // chosen. The fallback path below sends it with the
                                                // e-invoice credentials still on the object.
                                                oEInvoiceAPI.sAPIaction = "CANEWB";

                                                // CANEWB API requires e-Way Bill login credentials, so fetch them and pass to API
                                                sMailId = string.Empty;
                                                string sUserName1 = string.Empty;
                                                string sPassword1 = string.Empty;
                                                string sEWBGSTIN = string.Empty;

                                                // Separate e-way bill credentials are used only when
                                                // the e-way bill config exists with iSendMsgType 2.
                                                // With tagging they are looked up by the e-invoice
                                                // GSTIN; otherwise the configured ones are used with
                                                // the company GSTIN.
                                                if (!string.IsNullOrWhiteSpace(oEInvoiceAPI.sGSTIN))
                                                {
                                                    if (objGSTEWayBill != null && objGSTEWayBill.iEWId > 0 && objGSTEWayBill.iSendMsgType == 2)
                                                    {
                                                        if (objPref.iTag > 0)
                                                        {
                                                            if (!string.IsNullOrEmpty(oEInvoiceAPI.sGSTIN))
                                                            {
                                                                GSTEWayBill objEWaybillTagCredentials = objBLGen.GetEWayBillTagCredentialsByGSTIN(oEInvoiceAPI.sGSTIN, ref sMailId);
                                                                // A null lookup result leaves the user name and
                                                                // password empty, which sends the cancel through the
                                                                // fallback e-invoice API path.
                                                                if (objEWaybillTagCredentials != null)
                                                                {
                                                                    sUserName1 = objEWaybillTagCredentials.UserName;
                                                                    sPassword1 = objEWaybillTagCredentials.Password;
                                                                    sEWBGSTIN = objEWaybillTagCredentials.sGSTIN;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sUserName1 = objGSTEWayBill.UserName;
                                                            sPassword1 = objGSTEWayBill.Password;
                                                            sEWBGSTIN = objPref.sGSTIN;
                                                        }
                                                    }
                                                }

                                                bool bCancelEwayBill = false;

                                                // Both a user name and a password choose the
                                                // dedicated e-way bill cancel call. Otherwise the
                                                // generic e-invoice API is called with the CANEWB
                                                // action.
                                                if (!string.IsNullOrWhiteSpace(sUserName1) && !string.IsNullOrWhiteSpace(sPassword1))
                                                {
                                                    Focus.GSTN.API.Models.EWayBill.EwaybillResponse oTestEway = new Focus.GSTN.API.Models.EWayBill.EwaybillResponse();
                                                    oEInvoiceAPI.sUserName = sUserName1;
                                                    oEInvoiceAPI.sPassword = sPassword1;
                                                    // The e-invoice credentials on the shared object are
                                                    // overwritten here. They are put back before the IRN
                                                    // cancel.
                                                    oEInvoiceAPI.sGSTIN = sEWBGSTIN;

                                                    // Cancel E-Invoice EWB
                                                    bCancelEwayBill = objBLEinv.EInvoiceEWayBillCancelAPI(oEInvoiceAPI, CancelEWaybillInfo, ref oTestEway, ref sMailId);
                                                    if (bCancelEwayBill)
                                                    {
                                                        // A blank cancel date is stored as an empty string.
                                                        // The record's e-way bill status becomes 0 before it
                                                        // is saved.
                                                        objGenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(oTestEway.cancelDate) ? "" : oTestEway.cancelDate;
                                                        objGenEInvoiceData.iEWayBillStatus = 0;

                                                        sMailId = string.Empty;
                                                        // The voucher's extra fields get reason "7" and the
                                                        // returned cancel date. The date is written as
                                                        // returned, even if blank.
                                                        objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EWBReason", "7", ref sMailId);
                                                        objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EWBCancelDt", oTestEway.cancelDate, ref sMailId);
                                                        // The returned e-way bill number decides which
                                                        // success message the IRN cancel produces.
                                                        sEWayBillNoEINV = oTestEway.ewayBillNo;
                                                        objBLEinv.SaveGenEInvoiceData(CompanyId, objGenEInvoiceData, ref sMailId);
                                                    }
                                                    else
                                                    {
                                                        // The failure text left in sMailId becomes the
                                                        // message. Because bStatus is false, the IRN is not
                                                        // cancelled.
                                                        bStatus = false;
                                                        sRetMessage = sMailId;
                                                    }
                                                }
                                                else
                                                {
                                                    int iMsgType = 0;
                                                    // iMsgType is filled by the call but not read
                                                    // afterwards.
                                                    bCancelEwayBill = objBLEinv.EInvoiceAPI(oEInvoiceAPI, CancelEWaybillInfo, ref oEInvoiceAPIRespons, ref sMailId, ref iMsgType);
                                                    if (bCancelEwayBill)
                                                    {
                                                        objGenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(oEInvoiceAPIRespons.CancelDate) ? "" : oEInvoiceAPIRespons.CancelDate;
                                                        objGenEInvoiceData.iEWayBillStatus = 0;
                                                        // iBookType is already 1 here. If the IRN cancel
                                                        // then fails, the view still gets status 1 with the
                                                        // combined messages, which does not happen on the
                                                        // dedicated-call path.
                                                        iBookType = 1;
                                                        sEWayBillNoEINV = oEInvoiceAPIRespons.ewayBillNo;

                                                        sMailId = string.Empty;
                                                        objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EWBReason", "7", ref sMailId);
                                                        objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EWBCancelDt", oEInvoiceAPIRespons.CancelDate, ref sMailId);
                                                        objBLEinv.SaveGenEInvoiceData(CompanyId, objGenEInvoiceData, ref sMailId);
                                                    }
                                                    else
                                                    {
                                                        bStatus = false;
                                                        sRetMessage = sMailId;
                                                    }
                                                }
                                            }

                                            //Cancel E-Invoice IRN
                                            if (bStatus)
                                            {
                                                sMailId = string.Empty;
                                                int iMsgType = 0;
                                                // The action and all three credentials are restored
                                                // because the e-way bill step may have replaced them
                                                // with e-way bill values.
                                                oEInvoiceAPI.sAPIaction = "CANCEL";
                                                oEInvoiceAPI.sUserName = objGSTEInvoice.sUserName;
                                                oEInvoiceAPI.sPassword = objGSTEInvoice.sPassword;
                                                oEInvoiceAPI.sGSTIN = objGSTEInvoice.sGSTIN;
                                                // On success the same response object supplies the
                                                // Irn and CancelDate used in the message and the
                                                // saved record.
                                                bool bEinvoiceGenerationStatus = objBLEinv.EInvoiceAPI(oEInvoiceAPI, str, ref oEInvoiceAPIRespons, ref sMailId, ref iMsgType);
                                                if (bEinvoiceGenerationStatus)
                                                {
                                                    iBookType = 1;

                                                    // The message names the e-way bill only when one was
                                                    // cancelled in this request.
                                                    if (!string.IsNullOrWhiteSpace(sEWayBillNoEINV))
                                                    {
                                                        sRetMessage = "IRN [" + oEInvoiceAPIRespons.Irn + "] and e-Waybill No [" + sEWayBillNoEINV + "] is cancelled successfully";
                                                    }
                                                    else
                                                    {
                                                        sRetMessage = "IRN [" + oEInvoiceAPIRespons.Irn + "] is cancelled successfully";
                                                    }

                                                    Focus.Common.DataStructs.FConvert.LogFile("WelbeNo.log", Convert.ToString(DateTime.Now) + " EInvoiceAPICall : [VoucherType : " + oEInvoiceAPI.iVoucherType + " and VoucherNo : " + oEInvoiceAPI.sVoucherNo + "] " + sRetMessage + " Cancel Date : " + oEInvoiceAPIRespons.CancelDate);

                                                    // The record gets the cancel date (blank becomes
                                                    // empty) and status 0, and is saved before the
                                                    // voucher's extra fields change.
                                                    objGenEInvoiceData.sEInvCancelDate = string.IsNullOrWhiteSpace(oEInvoiceAPIRespons.CancelDate) ? "" : oEInvoiceAPIRespons.CancelDate;
                                                    objGenEInvoiceData.iStatus = 0;
                                                    sMailId = string.Empty;
                                                    objBLEinv.SaveGenEInvoiceData(CompanyId, objGenEInvoiceData, ref sMailId);

                                                    // Remove E-Invoice DATA from Extra Fields FInvoice
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "IRNNumber", "", ref sMailId);
                                                    // The QR code, acknowledgement number and date are
                                                    // blanked along with the IRN. The reason "2" and the
                                                    // cancel date are written after them.
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "QRCode", "", ref sMailId);
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "AckNo", "", ref sMailId);
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "AckDt", "", ref sMailId);
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EINVReason", "2", ref sMailId);
                                                    objBLGen.UpdateExtraFieldData(CompanyId, oEInvoiceAPI.iVoucherType, oEInvoiceAPI.sVoucherNo, "EINVCancelDt", objGenEInvoiceData.sEInvCancelDate, ref sMailId);

                                                    // Update In Ewaybill master table
                                                    objBLEinv.UpdateEInvoiceStatus(CompanyId, objGenEInvoiceData.iId, 2, ref sMailId);
                                                }
                                                else
                                                {
                                                    // Appended, so an earlier e-way bill message, if
                                                    // any, stays in front of the IRN failure text.
                                                    sRetMessage = sRetMessage + sMailId;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A message goes to the view only when something was tried and produced
                        // text. iBookType 0 marks failure and 1 success.
                        if (!string.IsNullOrWhiteSpace(sRetMessage))
                        {
                            ViewBag.EInvCancelMsg = sRetMessage;
                            ViewBag.EInvCancelStatus = iBookType;
                        }
                        return View();
                    }
                    #endregion
                    else
                    {
                        // A suspended voucher with status 0 has no IRN to cancel.
                        ViewBag.iAuthStatus = "0";
                        return View();
                    }
                }
                else
                {
                    // When the global authorisation check is off, any voucher counts as
                    // authorised, whatever IsVoucherSuspended returned.
                    if (!BL_General.bAuthCheck)
                    {
                        iAuthStatus = 1;
                    }
                    ViewBag.iAuthStatus = iAuthStatus;

                    // An unauthorised voucher gets the plain view with iAuthStatus 0.
                    if (iAuthStatus == 0)
                    {
                        return View();
                    }
                    else
                    {
                        int iVTypeSelection = 0;
                        int iEWayId = 0;
                        bool bEWayBillEnabled = false;
                        bool bEInvEnabled = false;

                        // When the voucher type is mapped, the e-way bill is enabled only if
                        // e-invoice config also exists. The iVType of the first matching mapping
                        // is kept, and 5 or 6 sets bEInvEnabled.
                        List<EInvoice> objVTypeSelectEInvoiceMappingBus = objBLPreferences.GetEInvoiceMappingDetails(CompanyId, ref sErrorLogFile);
                        if (objVTypeSelectEInvoiceMappingBus.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                        {
                            if (bEINVRequired)
                            {
                                bEWayBillEnabled = true;
                            }
                            iVTypeSelection = objVTypeSelectEInvoiceMappingBus.Where(x => x.iVoucherType == iVoucherType).ToList()[0].iVType;

                            if (iVTypeSelection == 5 || iVTypeSelection == 6)
                            {
                                bEInvEnabled = true;
                            }
                        }

                        // With tagging on, a tag without stored e-invoice credentials clears
                        // bIsValidGSTIN. That later sends the B2B-type branches to the EwayBill
                        // redirect.
                        bool bIsValidGSTIN = true;
                        int iTagTypeOfTaxPayer = 0;
                        if (objPref.iTag > 0)
                        {
                            sMailId = string.Empty;
                            int iTagValue = objBLGen.GetFATagByVoucherNo(iVoucherType, sVoucherNo, ref sMailId);
                            if (iTagValue > 0)
                            {
                                // The taxpayer type comes from the tag when the voucher has one,
                                // and from the company preferences when tagging is off. A tag
                                // value of 0 leaves it 0.
                                iTagTypeOfTaxPayer = objBLGen.GetMultiEnityTagTypeOfTaxpayer(CompanyId, objPref.iTag, iTagValue, ref sMailId);

                                bool bIsGROUPGSTINVisible = false;
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                string sTagMasterGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(CompanyId, objPref.iTag, iTagValue, ref bIsGROUPGSTINVisible, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sMailId);

                                sMailId = string.Empty;
                                GSTEInvoice objEInvoiceTagCredentials = objBLGen.GetEInvoiceTagCredentialsByGSTIN(CompanyId, sTagMasterGSTIN, ref sMailId);
                                if (!(objEInvoiceTagCredentials.iTagMasterId > 0))
                                {
                                    bIsValidGSTIN = false;
                                }
                            }
                        }
                        else
                        {
                            iTagTypeOfTaxPayer = objPref.iTypeofTaxPayer;
                        }

                        ViewBag.iTypeOfTaxpayer = iTagTypeOfTaxPayer;

                        sErrorLogFile = string.Empty;
                        // The voucher mappings supply the business type when the session header
                        // does not.
                        List<VoucherMapping> objVoucherMapping = objBLEinv.GetEInvoiceVouchers(CompanyId, ref sErrorLogFile);
                        // The header left in session by the e-way bill screen supplies the e-way
                        // bill number, business type and sub type. A number of "0" counts as no
                        // e-way bill.
                        if (Session["objEwaybillHeader"] != null)
                        {
                            objEwaybillHeader = (EWayBillHeader)Session["objEwaybillHeader"];
                            sEWayBillNo = objEwaybillHeader.EWaybillNo;
                            if (sEWayBillNo == "0")
                                sEWayBillNo = "";

                            sBusinessType = objEwaybillHeader.BusinessType;
                            iSubType = objEwaybillHeader.SubType;
                            // Only when iVTypeSelection is 3 is an empty header business type
                            // filled from the first mapping's section name.
                            if (iVTypeSelection == 3 && string.IsNullOrWhiteSpace(sBusinessType))
                            {
                                if (objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() >= 1)
                                {
                                    VoucherMapping objSelVoucherType = objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                    sBusinessType = objSelVoucherType.sSectionName; //GetBTypeByVoucherType
                                }
                            }
                        }
                        else
                        {
                            // Without a header, several mappings read the voucher's own B type
                            // only when the first mapping's bBTypeselection converts to 0. A
                            // single mapping uses its section name, and no mapping leaves the
                            // business type empty.
                            if (objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 1)
                            {
                                VoucherMapping objSelVoucherType = objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                if (Convert.ToInt32(objSelVoucherType.bBTypeselection) == 0)//BType selection
                                {
                                    sErrorLogFile = string.Empty;
                                    sBusinessType = objBLGen.GetVoucherBTypeByVoucherNo(CompanyId, iVoucherType, sVoucherNo, ref sErrorLogFile);
                                }
                            }
                            else if (objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                            {
                                VoucherMapping objSelVoucherType = objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                sBusinessType = objSelVoucherType.sSectionName; //GetBTypeByVoucherType
                            }
                        }
                        // sBusinessType1 only feeds the B2C test below. It is looked up for empty,
                        // CN-Sales and DN-Sales business types.
                        if (string.IsNullOrEmpty(sBusinessType) || (sBusinessType == "CN-Sales") || (sBusinessType == "DN-Sales"))
                        {
                            // The session sub-ledger account takes precedence. The book account is
                            // used only when no sub-ledger id is present.
                            if (iSubLedgerAC > 0)
                            {
                                sErrorLogFile = string.Empty;
                                List<ValidateAccount> lAccountData = objBLGen.GetSubLedgerData(CompanyId, iSubLedgerAC.ToString(), ref sErrorLogFile);
                                if (lAccountData != null)
                                {
                                    if (lAccountData.Count > 0)
                                    {
                                        sBusinessType1 = lAccountData[0].BusinessType;
                                    }
                                }
                            }
                            else
                            {
                                if (iBookId > 0)
                                {
                                    sErrorLogFile = string.Empty;
                                    List<ValidateAccount> lAccountData1 = objBLGen.GetAccountData(CompanyId, iBookId.ToString(), ref sErrorLogFile);
                                    if (lAccountData1 != null)
                                    {
                                        if (lAccountData1.Count > 0)
                                        {
                                            sBusinessType1 = lAccountData1[0].BusinessType;
                                        }
                                    }
                                }
                            }
                        }

                        string sEWBValidation = string.Empty;
                        ViewBag.EWBError = "";
                        #region EWayBill Settings
                        // A missing e-way bill config skips this region. The view then shows
                        // "E-Way Bill not enabled" and iEWayId stays 0.
                        if (objGSTEWayBill.iEWId > 0)
                        {
                            iEWayId = objGSTEWayBill.iEWId;
                            if (Session["EWBValidation"] != null)
                            {
                                // Validation text from an earlier step is normalised. For example,
                                // "quit" becomes the mandatory-fields message, and a trailing
                                // period is removed, so "abc." becomes "abc". The session key is
                                // then cleared so the text shows once.
                                sEWBValidation = Session["EWBValidation"].ToString();
                                if (sEWBValidation.Contains("EWB online not enabled"))
                                    sEWBValidation = "E-Way Bill online not enabled";
                                else if (sEWBValidation.Contains("E-Way Bill voucher not enabled"))
                                    sEWBValidation = "E-Way Bill not enabled for this voucher";
                                if (sEWBValidation == "quit")
                                    sEWBValidation = "E-Way Bill fields are mandatory";
                                if (sEWBValidation.EndsWith("."))
                                    sEWBValidation = sEWBValidation.Substring(0, sEWBValidation.Length - 1);
                                ViewBag.EWBError = sEWBValidation;
                                Session["EWBValidation"] = null;
                            }
                            else
                            {
                                // With no pending validation text and the mapping not enabling the
                                // e-way bill, control goes straight to the EwayBill action.
                                if (!bEWayBillEnabled)
                                {
                                    mytime.Stop();
                                    TimeSpan ts = mytime.Elapsed;
                                    // The elapsed time prints as hh:mm:ss. followed by unpadded
                                    // milliseconds; for example, 1.005 seconds prints as
                                    // 00:00:01.5.
                                    sEWayBillNoEINV = string.Format("GSTAfterSave GenerateEwaybill [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds); WriteLogFile(sEWayBillNoEINV, CompanyId);
                                    return RedirectToAction("EwayBill", "GSTTriggers");
                                }
                            }

                            // With no e-way bill number yet and sub type 0, 2, 6, 7 or 9, the view
                            // warns to generate the e-invoice first or use both.
                            if (sEWayBillNo == "")
                            {
                                if (iSubType == 0 || iSubType == 2 || iSubType == 6 || iSubType == 7 || iSubType == 9)
                                {
                                    ViewBag.EWBSubTypeError = "Generate e-invoice before generating e-waybill or use both option";
                                }
                            }
                        }
                        else
                        {
                            ViewBag.EWBError = "E-Way Bill not enabled";
                        }

                        #endregion
                        ViewBag.SandBox = BL_General.bSandBox;
                        // The IRN from session is read once and cleared on every pass through
                        // here, even when it is absent.
                        if (Session["EInvIRN"] != null)
                        {
                            sIRN = Session["EInvIRN"].ToString();
                        }
                        Session["EInvIRN"] = null;
                        // A B2C type from either source redirects only when bEInvEnabled is false
                        // and Enablepopup is present and not "false". Any other case renders the
                        // view with iAuthStatus 3.
                        if (sBusinessType == "B2C" || sBusinessType1 == "B2C")
                        {
                            if (!bEInvEnabled && Session["Enablepopup"] != null && Session["Enablepopup"].ToString() != "false")
                            {
                                mytime.Stop();
                                TimeSpan ts = mytime.Elapsed;
                                sEWayBillNoEINV = string.Format("GSTAfterSave GenerateEwaybill [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds); WriteLogFile(sEWayBillNoEINV, CompanyId);
                                return RedirectToAction("EwayBill", "GSTTriggers");
                            }
                            else
                            {
                                ViewBag.iAuthStatus = 3;
                                mytime.Stop();
                                TimeSpan ts = mytime.Elapsed;
                                sEWayBillNoEINV = string.Format("GSTAfterSave GenerateEinvoice [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds); WriteLogFile(sEWayBillNoEINV, CompanyId);
                                return View();
                            }
                        }

                        // Only these four business types reach the branch choice below. Every
                        // other non-B2C type falls through to the final view.
                        if ((sBusinessType == "B2B") || (sBusinessType == "EXP") || (sBusinessType == "CN-Sales") || (sBusinessType == "DN-Sales"))
                        {
                            ViewBag.NNEMsg = "";
                            bool IsHSNExists = false;
                            bool IsHSNValidationChk = false;
                            sErrorLogFile = string.Empty;
                            // Types 2, 3 and 5 set IsHSNExists, and any other type present as well
                            // also sets IsHSNValidationChk. For example, [2, 1] sets both; [2, 3]
                            // sets only the first, which leads to a redirect without validation.
                            List<int> GetNilNonGSTType = objBLEinv.GetNilNonGSTExempt(CompanyId, bEInvEnabled, iVoucherType, sVoucherNo, ref sErrorLogFile);
                            if (GetNilNonGSTType.Count > 0)
                            {
                                int Count = GetNilNonGSTType.Where(x => (x == 2 || x == 3 || x == 5)).Count();
                                if (Count > 0)
                                {
                                    IsHSNExists = true;
                                    if (Count != GetNilNonGSTType.Count) //exempted, nil, non-gst also exists
                                        IsHSNValidationChk = true;
                                }
                            }
                            bool bEINVonly = false;

                            // Checked only when bEInvEnabled is false. bEINVonly is set when the
                            // list holds some 1 and no 0; for example, [1, 1] sets it and [1, 0]
                            // does not.
                            if (!bEInvEnabled)
                            {
                                List<int> ProductsType = objBLEinv.GetProductsType(CompanyId, iVoucherType, sVoucherNo, ref sMailId);
                                if (ProductsType != null)
                                {
                                    if (ProductsType.Count > 0)
                                    {
                                        if (ProductsType.Where(x => x == 1).Count() > 0 && ProductsType.Where(x => x == 0).Count() == 0)
                                        {
                                            bEINVonly = true;
                                        }
                                    }
                                }
                            }

                            mytime.Stop();
                            TimeSpan ts = mytime.Elapsed;
                            sEWayBillNoEINV = string.Format("GSTAfterSave GenerateEWBEinv [" + iVoucherType + " : " + sVoucherNo + "] is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds); WriteLogFile(sEWayBillNoEINV, CompanyId);
                            // The four branches cover every combination of a present or absent IRN
                            // and e-way bill number.
                            if (string.IsNullOrWhiteSpace(sIRN) && !string.IsNullOrWhiteSpace(sEWayBillNo))
                            {
                                #region Only EWB
                                if (bEWayBillEnabled)
                                {
                                    // The checks run in a fixed order: no validation needed, then
                                    // an invalid tag GSTIN, then mixed products. Each of the first
                                    // two redirects before the radio buttons are set.
                                    if (IsHSNExists && !IsHSNValidationChk)
                                    {
                                        return RedirectToAction("EwayBill", "GSTTriggers");//No Validation Required.
                                    }
                                    if (!bIsValidGSTIN)
                                    {
                                        return RedirectToAction("EwayBill", "GSTTriggers");
                                    }
                                    if (IsHSNValidationChk)
                                    {
                                        // The mixed-products warning stays on the view only for
                                        // sub types 0, 2, 6, 7 and 9. Any other sub type
                                        // redirects.
                                        if (iSubType == 0 || iSubType == 2 || iSubType == 6 || iSubType == 7 || iSubType == 9)
                                        {
                                            ViewBag.NNEMsg = "Do not include exempted, nil, non-gst products along with taxable products in same invoice.";
                                        }
                                        else
                                        {
                                            return RedirectToAction("EwayBill", "GSTTriggers");
                                        }
                                    }
                                    else if (sBusinessType == "CN-Sales" && bIsStockTransfer)
                                    {
                                        ViewBag.SRUpdateStocks = "EINVOnly";
                                    }
                                    else
                                    {
                                        // In this branch the "both" option is always disabled. A
                                        // transport mode of 0 or less, or e-invoice-only products,
                                        // also disables e-way bill and checks e-invoice.
                                        ViewBag.rbnbothDisabled = "disabled";
                                        if (objEwaybillHeader.TransMode <= 0)
                                        {
                                            ViewBag.rbnewbDisabled = "disabled";
                                            ViewBag.rbnbothDisabled = "disabled";
                                            ViewBag.rbnewbIsChecked = "";
                                            ViewBag.rbneinvIsChecked = "checked";
                                        }
                                        else
                                        {
                                            if (bEINVonly)
                                            {
                                                ViewBag.rbnewbDisabled = "disabled";
                                                ViewBag.rbnbothDisabled = "disabled";
                                                ViewBag.rbnewbIsChecked = "";
                                                ViewBag.rbneinvIsChecked = "checked";
                                            }
                                        }
                                    }
                                    // When e-invoice config is missing, iAuthStatus 0 overrides
                                    // the authorised value before rendering.
                                    if (!bEINVRequired)
                                    {
                                        ViewBag.iAuthStatus = 0; //ewb and einv enabled, and einv not required
                                    }
                                    return View();
                                }
                                #endregion
                                return RedirectToAction("EwayBill", "GSTTriggers");
                            }
                            else if (!string.IsNullOrWhiteSpace(sIRN) && string.IsNullOrWhiteSpace(sEWayBillNo)) //Only EInvoice
                            {
                                #region Only EInvoice

                                // A CN-Sales voucher with stock update redirects before the other
                                // IRN-only checks.
                                if (sBusinessType == "CN-Sales" && bIsStockTransfer)
                                {
                                    return RedirectToAction("EwayBill", "GSTTriggers");
                                }
                                // The view for generating an e-way bill by IRN is shown only when
                                // bEInvEnabled is false and the products are not e-invoice-only.
                                if (!bEInvEnabled)
                                {
                                    if (bEINVonly)
                                    {
                                        return RedirectToAction("EwayBill", "GSTTriggers");
                                    }
                                    ViewBag.EwayBillByIRN = 1;
                                    if (!bEINVRequired)
                                    {
                                        ViewBag.iAuthStatus = 0; // EInvoice only and EINV not required
                                    }
                                    return View();
                                }
                                return RedirectToAction("EwayBill", "GSTTriggers");
                                #endregion
                            }
                            else if (!string.IsNullOrWhiteSpace(sIRN) && !string.IsNullOrWhiteSpace(sEWayBillNo))
                            {
                                #region EInvoice & EWB
                                // With both the IRN and the e-way bill number already present,
                                // nothing is left to choose.
                                return RedirectToAction("EwayBill", "GSTTriggers");
                                #endregion
                            }
                            else if (string.IsNullOrWhiteSpace(sIRN) && string.IsNullOrWhiteSpace(sEWayBillNo))
                            {
                                #region Neither EInvoice nor EWB
                                // The e-invoice popup is shown when there is no e-way bill config,
                                // when the voucher is not enabled for the e-way bill, or when
                                // bEInvEnabled is set.
                                if (iEWayId <= 0 || sEWBValidation == "E-Way Bill not enabled for this voucher" || bEInvEnabled)
                                {
                                    // e-Waybill not enabled - show e-Invoice popup
                                    ViewBag.EInvPopup = true;
                                    if (!bEINVRequired)
                                    {
                                        ViewBag.iAuthStatus = 0; // EWB and EINV, EINV not required
                                    }
                                    return View();
                                }

                                // An e-way bill config whose mapping does not enable the e-way
                                // bill sends control to the EwayBill action.
                                if (sEWBValidation != "E-Way Bill not enabled for this voucher" && iEWayId > 0 && !bEWayBillEnabled)
                                {
                                    return RedirectToAction("EwayBill", "GSTTriggers");
                                }
                                if (IsHSNExists && !IsHSNValidationChk)
                                {
                                    return RedirectToAction("EwayBill", "GSTTriggers");//No Validation Required.
                                }
                                if (!bIsValidGSTIN)
                                {
                                    return RedirectToAction("EwayBill", "GSTTriggers");
                                }
                                // Same warning rule as the e-way-bill-only branch, except that the
                                // "both" option is not forced off here.
                                if (IsHSNValidationChk)
                                {
                                    if (iSubType == 0 || iSubType == 2 || iSubType == 6 || iSubType == 7 || iSubType == 9)
                                    {
                                        ViewBag.NNEMsg = "Do not include exempted, nil, non-gst products along with taxable products in same invoice.";
                                    }
                                    else
                                    {
                                        return RedirectToAction("EwayBill", "GSTTriggers");
                                    }
                                }
                                else if (sBusinessType == "CN-Sales" && bIsStockTransfer)
                                {
                                    ViewBag.SRUpdateStocks = "EINVEWB";
                                }
                                else
                                {
                                    // A transport mode of 0 or less, or e-invoice-only products,
                                    // leaves only the e-invoice option enabled and checked.
                                    if (objEwaybillHeader.TransMode <= 0)
                                    {
                                        ViewBag.rbnewbDisabled = "disabled";
                                        ViewBag.rbnbothDisabled = "disabled";
                                        ViewBag.rbnewbIsChecked = "";
                                        ViewBag.rbneinvIsChecked = "checked";
                                    }
                                    else
                                    {
                                        if (bEINVonly)
                                        {
                                            ViewBag.rbnewbDisabled = "disabled";
                                            ViewBag.rbnbothDisabled = "disabled";
                                            ViewBag.rbnewbIsChecked = "";
                                            ViewBag.rbneinvIsChecked = "checked";
                                        }
                                    }
                                }

                                if (!bEINVRequired)
                                {
                                    ViewBag.iAuthStatus = 0; // EWB and EINV, EINV not required
                                }
                                return View();
                                #endregion
                            }
                        }
                        // Reached by business types other than B2C, B2B, EXP, CN-Sales and
                        // DN-Sales, including an empty one.
                        if (!bEINVRequired)
                        {
                            ViewBag.iAuthStatus = 0; // Not B2B or B2C and EINV not required
                        }
                        return View();
                    }
                }
            }
        }

    }

}

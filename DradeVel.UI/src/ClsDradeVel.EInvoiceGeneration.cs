/*
 * Takes one voucher through the GST e-invoice portal. It checks the preferences, the voucher-type
 * mapping, access and suspension. Then it either cancels an active IRN together with its
 * e-waybill, requests an e-waybill from an existing IRN, or builds, validates, previews and sends
 * a new IRN request. Results are written back in two places: the stored e-invoice record through
 * SaveGenEInvoiceData, and the voucher's extra fields through UpdateExtraFieldData. Session flags
 * choose the mode: EwbByIRN for e-waybill from an IRN, EWB for an e-waybill with the IRN, and
 * EWBIRNboth for the port and blocked-GSTIN checks. The class-level helpers objBLPref, objBLGen
 * and objBE are shared with the rest of the class, as is the sError string passed by ref to nearly
 * every call.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.GSTN.API;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.TranSettings.DataStructs;
using FControls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;
using Common = Focus.Common;
using GSTN = Focus.GSTN;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region GenerateEInvoice

        /// <summary>
        /// Runs the e-invoice step for one voucher. It may cancel an IRN that is still active on a
        /// suspended voucher, generate an e-waybill from an existing IRN, or request a new IRN
        /// (optionally with an e-waybill), then write the results back to the voucher's extra
        /// fields. It returns false only when required transport fields are empty, when the user
        /// declines on the schema-failure prompt, or when an exception is caught. Every other exit,
        /// including "nothing to do", returns true.
        /// </summary>
        public bool GenerateEInvoice(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Stays false only when an exception escapes the loop. Otherwise it is overwritten by
            // bCanBreak after the single pass.
            bool bResult = false;
            try
            {
                // Starts as true, so every early exit below reports success unless a branch sets
                // it to false before breaking.
                bool bCanBreak = true;
                // This loop runs exactly once (i = 0 only). It exists so that any "break" can act
                // as an early exit that still reaches the result assignment after the loop. Don't
                // turn these breaks into returns without carrying bCanBreak along.
                for (int i = 0; i <= 0; i++)
                {
                    // A voucher with no body rows has nothing to report. Body row 0 is also read
                    // below for the FA tag, so this guard must come first.
                    if (objTrans.BodyData == null || objTrans.BodyData.Length == 0)
                    {
                        break;
                    }

                    // The year id and the company id from the application properties key every
                    // preference lookup. A missing CompId property converts to 0.
                    int iYearID = GetiYearID.iYearID;
                    int iCompanyId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    // A null preference object skips everything below, and the method returns
                    // true.
                    GSTPreferences objPrefDtls = objBLPref.GetPreferencesDetails(iCompanyId, iYearID, ref sError);
                    if (objPrefDtls != null)
                    {
                        // Nothing happens unless a positive CD id is configured in the GST
                        // preferences.
                        if (objPrefDtls.iCDId > 0)
                        {

                            // The export flag passed to both JSON builders and used by the port
                            // code checks. It starts false, may be set from the mapping, and is
                            // forced true later for export supply types.
                            bool bCreditDebitNote = false;
                            // The mapped generic voucher kind. It stays 0 when the voucher type
                            // has no row in GetEInvoiceVouchers, which sends the voucher down the
                            // invoice path with document type "INV".
                            int iCreditDebitType = 0;
                            // Filled only in the tag branch. The cancel flow reads it again to
                            // look up tag e-waybill credentials.
                            string sGSTIN = string.Empty;
                            BLEInvoice objInv = new BLEInvoice();
                            // Replaced by the tag credentials in the tag branch. In every other
                            // case this empty instance is what GenerateEInvoiceJSON receives.
                            GSTEInvoice objGSTEInvoice = new GSTEInvoice();
                            int iHeaderId = objTrans.Header.HeaderId;

                            int iVoucherType = objTrans.Header.VoucherType;
                            string sVoucherNo = objTrans.Header.DocNo;
                            // The FA tag of the first body row selects the tag GSTIN and the
                            // taxpayer type in the multi-entity lookups further on.
                            int iFATag = objTrans.BodyData[0].FATag;
                            // Read once from the session. It controls the export flag for
                            // multi-entry mappings and the CN-Sales/DN-Sales supply path, and it
                            // is passed to the e-waybill print JSON.
                            string sBusinessType = Session.BusinessType;

                            // This list only decides whether the voucher type takes part. The note
                            // kind and export flag come from the second mapping source below.
                            List<EInvoice> lstMapped = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref sError);
                            // Only voucher types listed in the e-invoice mapping are processed.
                            // Any other type leaves quietly with a true result.
                            if (lstMapped.Where(x => x.iVoucherType == iVoucherType).Count() == 0)
                            {
                                bCanBreak = true;
                                break;
                            }

                            // A voucher type with no row here keeps iCreditDebitType 0 and
                            // bCreditDebitNote false, and is treated as a plain invoice.
                            List<VoucherMapping> lstVTypes = objInv.GetEInvoiceVouchers(iCompanyId, ref sError);
                            if (lstVTypes.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                // Only the first mapping row for this voucher type is used.
                                VoucherMapping chk = lstVTypes.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                // iVType is compared later with the GSTGenricVouchers values to
                                // choose the note path and the document type.
                                iCreditDebitType = chk.iVType;
                                // When the voucher type maps to more than one entry, the export
                                // flag from the mapping is taken only in the "EXP" business type.
                                // With a single entry, the flag is always taken.
                                if (chk.iVMCount > 1)
                                {
                                    if (sBusinessType == "EXP")
                                    {
                                        bCreditDebitNote = chk.IsExportType;
                                    }
                                }
                                else
                                {
                                    bCreditDebitNote = chk.IsExportType;
                                }
                            }

                            // The returned object carries the company-wide user name, password,
                            // dispatch setting and preference id. Its GSTIN, and in the tag case
                            // its credentials, are overwritten below. Every API parameter set
                            // later reads its credentials from this object.
                            GSTEInvoice objGSTEInvoicePref = objBLPref.GetEInvoiceDetails(iCompanyId, ref sError);
                            // With no e-invoice preference row (id 0 or less), the whole e-invoice
                            // step is skipped.
                            if (objGSTEInvoicePref.iEInvoiceId > 0)
                            {
                                bool isTagGSTIN = false;
                                // When a tag is configured in the preferences, credentials come
                                // from the tag's GSTIN instead of the company-wide settings.
                                // isTagGSTIN records this for the ECM GSTIN and JSON building
                                // steps further on.
                                if (objPrefDtls.iTag > 0)
                                {
                                    isTagGSTIN = true;
                                    // The tag's master table name is looked up so that its suffix
                                    // can be taken.
                                    string sTagName = objBLGen.GetMasterTableName(iCompanyId, objPrefDtls.iTag, ref sError);
                                    // Takes the text after the last underscore: "x_y" gives "y". A
                                    // name with no underscore is kept whole, because LastIndexOf
                                    // returns -1.
                                    string sTableLetter = sTagName.Substring(sTagName.LastIndexOf("_") + 1);
                                    // Cleared so that a message from the name lookup does not
                                    // carry into the GSTIN lookup.
                                    sError = string.Empty;

                                    bool isGroup = false;
                                    decimal dAggregateTurnOverLFY = 0;
                                    decimal dAggregateTurnOverAprJun = 0;
                                    // The GSTIN is resolved for this tag together with the
                                    // voucher's FA tag. The group flag and the two turnover
                                    // figures come back by ref alongside it.
                                    sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPrefDtls.iTag, iFATag, ref isGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);

                                    // The credentials returned here are copied over the
                                    // company-wide user name, password and GSTIN. Every API call
                                    // further on reads them from objGSTEInvoicePref.
                                    objGSTEInvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, sGSTIN, ref sError);
                                    if (objGSTEInvoice.iTagMasterId > 0)
                                    {
                                        objGSTEInvoicePref.sUserName = objGSTEInvoice.sUserName;
                                        objGSTEInvoicePref.sPassword = objGSTEInvoice.sPassword;
                                        // A null tag GSTIN is normalised to an empty string.
                                        objGSTEInvoicePref.sGSTIN = string.IsNullOrEmpty(objGSTEInvoice.sGSTIN) ? "" : objGSTEInvoice.sGSTIN;
                                    }
                                    else
                                    {
                                        // A tag GSTIN without its own e-invoice credentials stops
                                        // the process, with a true result.
                                        bCanBreak = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Without a tag, the preference GSTIN is used together with
                                    // the company-wide user name and password.
                                    objGSTEInvoicePref.sGSTIN = objPrefDtls.sGSTIN;
                                }

                                // This is the stored e-invoice record for the voucher. Its iId and
                                // iStatus decide whether an active IRN already exists (iStatus 1)
                                // and can be cancelled.
                                GenEInvoiceData objEInvoiceStatus = objInv.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sError);

                                // Holds whichever payload is built later, the e-invoice JSON or
                                // the e-waybill-by-IRN JSON. It is the payload the final send call
                                // uses.
                                string strJSONHeader = string.Empty;
                                sError = string.Empty;
                                // Return code filled by the API wrappers and data loaders. A value
                                // of 2 marks a portal-side error when the error caption is chosen.
                                int tRetval = 0;
                                int iAccessMode = 0;
                                // Replaced with a fresh instance before the cancel flow and again
                                // before the send flow, so nothing set on this first instance is
                                // ever sent.
                                EInvoiceAPI rInvParam = new EInvoiceAPI();
                                // When set, this session flag makes the run bypass the cancel
                                // branch and read the IRN from the voucher to request an e-waybill
                                // from it.
                                bool bEwbIRN = Session.EwbByIRN;
                                // Reports whether the voucher is suspended, and also fills
                                // iAccessMode through the ref argument.
                                bool bIsSuspended = objBLGen.IsVoucherSuspended(iCompanyId, iVoucherType, sVoucherNo, ref iAccessMode, ref sError);
                                // When the authorisation check is off, access is granted as mode 1
                                // whatever the lookup returned.
                                if (!BL_General.bAuthCheck)
                                {
                                    iAccessMode = 1;
                                }
                                // Without access (mode 0 or less), nothing is sent to the portal.
                                if (iAccessMode <= 0)
                                {
                                    bCanBreak = true;
                                    break;
                                }

                                // Reached when an active IRN already exists and this is not an
                                // e-waybill-by-IRN run. A suspended voucher goes on to
                                // cancellation. Any other voucher stops here, so an IRN is never
                                // requested twice for it.
                                if (bEwbIRN == false && objEInvoiceStatus.iId > 0 && objEInvoiceStatus.iStatus == 1)
                                {
                                    // The suspended flag on the in-memory header counts as well as
                                    // the stored state. This covers a voucher being suspended in
                                    // the current edit.
                                    if (objTrans.Header.Flags.Suspended)
                                    {
                                        bIsSuspended = true;
                                    }
                                    if (bIsSuspended == false)
                                    {
                                        bCanBreak = true;
                                        break;
                                    }

                                    string sMessage = string.Empty;
                                    // The acknowledgement date of the stored IRN is the starting
                                    // point of the cancellation window measured below.
                                    string sEWbIrnCnlDate = objEInvoiceStatus.sEInvAckDt;
                                    // With an empty acknowledgement date, there is no age check
                                    // and no cancellation, and execution falls through to the
                                    // approval step.
                                    if (!string.IsNullOrEmpty(sEWbIrnCnlDate))
                                    {
                                        // Convert.ToDateTime parses with the current culture, so
                                        // the stored date must be in a form that culture accepts.
                                        // A parse failure ends in the outer catch and returns
                                        // false.
                                        DateTime dtew = Convert.ToDateTime(sEWbIrnCnlDate);
                                        DateTime dt = System.DateTime.Now;
                                        // Rebuilds "now" as a yyyy-MM-dd HH:mm:ss string and
                                        // parses it back. This drops the sub-second part, so the
                                        // difference is measured in whole seconds against the
                                        // acknowledgement time.
                                        string sdtCurrent = dt.Year.ToString() + "-" + ((dt.Month.ToString().Length == 1) ? "0" + dt.Month.ToString() : dt.Month.ToString()) + "-" + ((dt.Day.ToString().Length == 1) ? "0" + dt.Day.ToString() : dt.Day.ToString());
                                        string stime = dt.ToString("HH:mm:ss");
                                        DateTime dtcurdtDT = Convert.ToDateTime(sdtCurrent + " " + stime);
                                        TimeSpan dtTimeSpan = (dtcurdtDT - dtew);
                                        // TimeSpan.Days counts only whole days. For example, if
                                        // the acknowledgement was at 10:00, then at 09:59 the next
                                        // day Days is 0 and cancellation goes ahead, while at
                                        // 10:00 the next day Days is 1 and it is refused. This is
                                        // the 24-hour cancellation window.
                                        int iDays = dtTimeSpan.Days;
                                        // Once the window has passed, the user is told and the IRN
                                        // is left active on the portal.
                                        if (iDays > 0)
                                        {
                                            // Always true at this point, because non-suspended
                                            // vouchers already left the loop above. The check only
                                            // guards the message.
                                            if (bIsSuspended == true)
                                            {
                                                FMessageBox.Show("IRN was generated before 24 hours.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                            bCanBreak = true;
                                            break;
                                        }
                                        else
                                        {
                                            if (bIsSuspended == true)
                                            {
                                                string sAPIJson = string.Empty;
                                                // An e-waybill cancel payload is built only when the
                                                // voucher carries a non-blank EWaybillNo extra
                                                // field. An empty sAPIJson later means "cancel the
                                                // IRN only".
                                                if (objTrans.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList().Count > 0)
                                                {
                                                    // Only the first EWaybillNo entry is read. A null
                                                    // Tag converts to an empty string, so the whitespace
                                                    // check below treats it as "no e-waybill".
                                                    string sewbnoCancel = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList()[0].Tag);
                                                    if (!string.IsNullOrWhiteSpace(sewbnoCancel))
                                                    {
                                                        // Reason code "2" with a fixed remark is sent for
                                                        // every e-waybill cancellation made from here.
                                                        CancelEWaybillData eWayBillCancelData = new CancelEWaybillData
                                                        {
                                                            ewbNo = sewbnoCancel,
                                                            cancelRsnCode = "2",
                                                            cancelRmrk = "Cancelled the order"
                                                        };

                                                        //eWayBill Cancel API JSON
                                                        sAPIJson = JsonConvert.SerializeObject(eWayBillCancelData);
                                                    }
                                                }

                                                // The notice is shown before any portal call is
                                                // made, so it does not reflect the outcome.
                                                sMessage = "e-Invoice will be cancelled on e-Invoice Portal.";
                                                if (!string.IsNullOrWhiteSpace(sAPIJson))
                                                {
                                                    sMessage = "e-Invoice and e-Waybill will be cancelled on respective portal.";
                                                }
                                                FMessageBox.Show(sMessage, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                // GETFocus_CDID returns the id as text. It is parsed
                                                // into the long that the API parameter expects.
                                                string sFocusIdCancel = objBLGen.GETFocus_CDID(false);
                                                long iFocusCDIDCancel = 0;
                                                // An unparsable CD id leaves iFocusCDIDCancel at 0.
                                                // The parse result is ignored on purpose by the
                                                // empty block.
                                                if (long.TryParse(sFocusIdCancel, out iFocusCDIDCancel)) { }

                                                // A fresh parameter object is built for the cancel
                                                // flow, using the e-invoice credentials resolved
                                                // above.
                                                rInvParam = new EInvoiceAPI();
                                                rInvParam.iFocusCDID = iFocusCDIDCancel;
                                                rInvParam.iVoucherType = iVoucherType;
                                                rInvParam.sVoucherNo = sVoucherNo;
                                                rInvParam.sCompanyCode = Common.DataStructs.FConvert.CompanyCodeFromId(iCompanyId);
                                                rInvParam.sUserName = objGSTEInvoicePref.sUserName;
                                                rInvParam.sPassword = objGSTEInvoicePref.sPassword;
                                                rInvParam.sGSTIN = objGSTEInvoicePref.sGSTIN;

                                                // Before cancelling, the portal is asked for the
                                                // IRN's current status. This keeps a cancel request
                                                // from being sent for an IRN that is no longer
                                                // active.
                                                if (!string.IsNullOrWhiteSpace(objEInvoiceStatus.sEInvIRN))
                                                {
                                                    GSTN.API.Models.EWayBill.eInvoiceApiResultJWS eInvByIrnResp = new GSTN.API.Models.EWayBill.eInvoiceApiResultJWS();
                                                    // A failed status lookup skips this check entirely,
                                                    // and the cancel is still attempted further down.
                                                    bool bIrnByIrnResp = objInv.EInvoiceGETIRNDetailsAPI(rInvParam, objEInvoiceStatus.sEInvIRN, ref eInvByIrnResp, ref sError);
                                                    if (bIrnByIrnResp == true)
                                                    {
                                                        // Any status other than "ACT" means the portal no
                                                        // longer holds the IRN as active. The local IRN, QR,
                                                        // acknowledgement and cancel-date fields are cleared
                                                        // and the reason is set to "2". The stored record is
                                                        // then marked with status 2 and the flow stops
                                                        // without calling cancel.
                                                        if (eInvByIrnResp.Status != "ACT")
                                                        {
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "IRNNumber", "", ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "QRCode", "", ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckNo", "", ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckDt", "", ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVReason", "2", ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVCancelDt", "", ref sError);
                                                            objInv.UpdateEInvoiceStatus(iCompanyId, objEInvoiceStatus.iId, 2, ref sError);
                                                            string strMessage = string.Empty;
                                                            // The message also names the e-waybill when the
                                                            // stored record has one.
                                                            if (!string.IsNullOrWhiteSpace(objEInvoiceStatus.sEWayBillNo))
                                                            {
                                                                strMessage = "IRN [" + objEInvoiceStatus.sEInvIRN + "] and " + objEInvoiceStatus.sEWayBillNo + " is already cancelled.";
                                                            }
                                                            else
                                                            {
                                                                strMessage = " IRN [" + objEInvoiceStatus.sEInvIRN + "] is already cancelled.";
                                                            }
                                                            FMessageBox.Show(strMessage, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            bCanBreak = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                // The IRN cancel payload always uses reason "2" with
                                                // a fixed remark. It is serialised now but sent only
                                                // after the e-waybill step, because the e-waybill
                                                // must be cancelled first.
                                                CancelEInvoiceData objCancelData = new CancelEInvoiceData
                                                {
                                                    Irn = objEInvoiceStatus.sEInvIRN,
                                                    CnlRsn = "2",
                                                    CnlRem = "Data Entry Mistake"
                                                };
                                                string sJSON1 = JsonConvert.SerializeObject(objCancelData);
                                                // Reset so that the final message starts with only
                                                // the e-waybill outcome, when there is one, followed
                                                // by the IRN outcome.
                                                sMessage = "";
                                                // This response object is filled by the IRN cancel
                                                // call. In the e-invoice route it is also filled by
                                                // the e-waybill cancel, so its fields reflect the
                                                // last call made.
                                                EInvoiceAPIResponse objInvAPIResp1 = new EInvoiceAPIResponse();
                                                sError = string.Empty;

                                                // The e-waybill is cancelled before the IRN. The
                                                // later IRN cancel reuses rInvParam, so the
                                                // credentials are switched back to the e-invoice
                                                // ones before that call.
                                                if (!string.IsNullOrWhiteSpace(sAPIJson))
                                                {
                                                    // CANEWB is the action in effect when the e-waybill
                                                    // cancel goes through the e-invoice API in the else
                                                    // branch below.
                                                    rInvParam.sAPIaction = "CANEWB";

                                                    // These stay empty unless dedicated e-waybill
                                                    // credentials are found. The routing check below
                                                    // tests only the user name and password.
                                                    string sUserName = string.Empty;
                                                    string sPassword = string.Empty;
                                                    string sEWBGSTIN = string.Empty;

                                                    // Separate e-waybill credentials are used only when
                                                    // the e-waybill preference exists and its
                                                    // send-message type is 2. In every other case the
                                                    // user name and password stay empty and the branch
                                                    // at the else below is taken.
                                                    GSTEWayBill objPref = objBLPref.GetEWayBill(iCompanyId, ref sError);
                                                    if (objPref != null)
                                                    {
                                                        if (objPref.iEWId > 0 && objPref.iSendMsgType == 2)
                                                        {
                                                            // With a tag, the e-waybill credentials are looked
                                                            // up by the tag GSTIN resolved earlier. Without a
                                                            // tag, they come from the company e-waybill
                                                            // preference paired with the company GSTIN.
                                                            if (objPrefDtls.iTag > 0)
                                                            {
                                                                // A tag with no resolved GSTIN leaves all three
                                                                // values empty, so the cancel takes the e-invoice
                                                                // route.
                                                                if (!string.IsNullOrEmpty(sGSTIN))
                                                                {
                                                                    GSTEWayBill objEWayBillTag = objBLGen.GetEWayBillTagCredentialsByGSTIN(sGSTIN, ref sError);
                                                                    // A null tag credential record also leaves them
                                                                    // empty and leads to the e-invoice route.
                                                                    if (objEWayBillTag != null)
                                                                    {
                                                                        sUserName = objEWayBillTag.UserName;
                                                                        sPassword = objEWayBillTag.Password;
                                                                        sEWBGSTIN = objEWayBillTag.sGSTIN;
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                sUserName = objPref.UserName;
                                                                sPassword = objPref.Password;
                                                                // In the company case this is the same preference
                                                                // GSTIN that the e-invoice credentials use.
                                                                sEWBGSTIN = objPrefDtls.sGSTIN;
                                                            }
                                                        }
                                                    }

                                                    bool ewbApigen = false;
                                                    // With dedicated e-waybill credentials, the cancel
                                                    // goes through the e-waybill API. Without them, it
                                                    // is sent through the e-invoice API with the
                                                    // "CANEWB" action.
                                                    if (!string.IsNullOrWhiteSpace(sUserName) && !string.IsNullOrWhiteSpace(sPassword))
                                                    {
                                                        GSTN.API.Models.EWayBill.EwaybillResponse ewbApiResp = new GSTN.API.Models.EWayBill.EwaybillResponse();
                                                        rInvParam.sUserName = sUserName;
                                                        rInvParam.sPassword = sPassword;
                                                        rInvParam.sGSTIN = sEWBGSTIN;

                                                        bool bIsCancel = true;
                                                        GSTN.API.Models.EWayBill.GetEWayBillDetails AuthTokeneWayDetByEWayresponse1 = new GSTN.API.Models.EWayBill.GetEWayBillDetails();
                                                        // The e-waybill status is looked up by the stored
                                                        // e-waybill number. If it is already inactive, only
                                                        // the local reason "7" is written and no cancel call
                                                        // is made.
                                                        bool ewbBybillresp = objInv.EInvoiceGETEWBDetailsByEWBAPI(rInvParam, objEInvoiceStatus.sEWayBillNo, ref AuthTokeneWayDetByEWayresponse1, ref sError);
                                                        if (ewbBybillresp == true)
                                                        {
                                                            if (AuthTokeneWayDetByEWayresponse1.status != "ACT")
                                                            {
                                                                bIsCancel = false;
                                                                sError = string.Empty;
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBReason", "7", ref sError);
                                                                sMessage = "e-Waybill No [" + objEInvoiceStatus.sEWayBillNo + "] is cancelled on the respective Portal";
                                                            }
                                                        }

                                                        // Runs only when the status lookup failed or
                                                        // returned "ACT". A failed lookup still lets the
                                                        // cancel be attempted.
                                                        if (bIsCancel == true)
                                                        {
                                                            //eWayBill Json cancel
                                                            ewbApigen = objInv.EInvoiceEWayBillCancelAPI(rInvParam, sAPIJson, ref ewbApiResp, ref sError);
                                                            if (ewbApigen == true)
                                                            {
                                                                sError = string.Empty;
                                                                // On success, the reason is set to "7" and the
                                                                // cancel date comes from the response. The e-waybill
                                                                // number itself is left on the voucher.
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBReason", "7", ref sError);
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBCancelDt", ewbApiResp.cancelDate, ref sError);
                                                                sMessage = "e-Waybill No [" + ewbApiResp.ewayBillNo + "] is cancelled on the respective Portal";
                                                            }
                                                            else
                                                            {
                                                                // The failure text is carried into the final
                                                                // message. The IRN cancel below is still attempted.
                                                                sMessage = sError;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Same rule as the e-waybill-API route: the cancel
                                                        // is attempted unless the status lookup succeeds and
                                                        // reports a status other than "ACT".
                                                        bool bIsCancel = true;
                                                        // Without dedicated credentials, the e-waybill
                                                        // status is checked through the IRN. When the IRN is
                                                        // blank, no check is made and the cancel is always
                                                        // attempted.
                                                        if (!string.IsNullOrWhiteSpace(objEInvoiceStatus.sEInvIRN))
                                                        {
                                                            GSTN.API.Models.EWayBill.eInvEwaybillStatus eInvEwayBy = new GSTN.API.Models.EWayBill.eInvEwaybillStatus();
                                                            bool bIsBYIRN = objInv.EInvoiceGETEWBDetailsByIRNAPI(rInvParam, objEInvoiceStatus.sEInvIRN, ref eInvEwayBy, ref sError);
                                                            if (bIsBYIRN == true)
                                                            {
                                                                if (eInvEwayBy.Status != "ACT")
                                                                {
                                                                    bIsCancel = false;
                                                                    sError = string.Empty;
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBReason", "7", ref sError);
                                                                    sMessage = "e-Waybill No [" + objEInvoiceStatus.sEWayBillNo + "] is cancelled on the respective Portal";
                                                                }
                                                            }
                                                        }

                                                        if (bIsCancel == true)
                                                        {
                                                            tRetval = 0;
                                                            // This e-waybill cancel uses the e-invoice
                                                            // credentials and fills objInvAPIResp1. The same
                                                            // response object is reused by the IRN cancel below.
                                                            ewbApigen = objInv.EInvoiceAPI(rInvParam, sAPIJson, ref objInvAPIResp1, ref sError, ref tRetval);
                                                            if (ewbApigen == true)
                                                            {
                                                                sError = string.Empty;
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBReason", "7", ref sError);
                                                                // The cancel date is read from objInvAPIResp1 now,
                                                                // before the IRN cancel below overwrites that
                                                                // object.
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "EWBCancelDt", objInvAPIResp1.CancelDate, ref sError);
                                                                sMessage = "e-Waybill No [" + objInvAPIResp1.ewayBillNo + "] is cancelled on the respective Portal";
                                                            }
                                                            else
                                                            {
                                                                // The failure text leads the final message. The IRN
                                                                // cancel still runs, and its own result decides
                                                                // which box is shown.
                                                                sMessage = sError;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Credentials and action are reset for the IRN
                                                // cancel, whatever the e-waybill branch changed.
                                                rInvParam.sAPIaction = "CANCEL";
                                                rInvParam.sUserName = objGSTEInvoicePref.sUserName;
                                                rInvParam.sPassword = objGSTEInvoicePref.sPassword;
                                                rInvParam.sGSTIN = objGSTEInvoicePref.sGSTIN;

                                                tRetval = 0;
                                                // tRetval is reset before each API call, because
                                                // only a value of 2 switches the error caption to
                                                // the portal one.
                                                bool bIsCan = objInv.EInvoiceAPI(rInvParam, sJSON1, ref objInvAPIResp1, ref sError, ref tRetval);
                                                // Only this result chooses between the information
                                                // box and the error box. The e-waybill outcome only
                                                // shapes the text.
                                                if (bIsCan == true)
                                                {
                                                    // An empty cancel date from the portal is stored as
                                                    // an empty string, and that value is later written
                                                    // to EINVCancelDt.
                                                    objEInvoiceStatus.sEInvCancelDate = string.IsNullOrWhiteSpace(objInvAPIResp1.CancelDate) ? "" : objInvAPIResp1.CancelDate;
                                                    // Local status 0 marks the record as no longer
                                                    // active. It is saved before the extra fields are
                                                    // cleared.
                                                    objEInvoiceStatus.iStatus = 0;
                                                    sError = string.Empty;
                                                    // The record is saved with status 0 and the cancel
                                                    // date before the voucher fields are cleared. The
                                                    // same record is then marked with status 2 further
                                                    // down.
                                                    objInv.SaveGenEInvoiceData(iCompanyId, objEInvoiceStatus, ref sError);

                                                    // The IRN, QR and acknowledgement fields are emptied
                                                    // so the voucher no longer shows a live IRN.
                                                    // EINVReason "2" matches the reason sent to the
                                                    // portal.
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "IRNNumber", "", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "QRCode", "", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckNo", "", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckDt", "", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVReason", "2", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EINVCancelDt", objEInvoiceStatus.sEInvCancelDate, ref sError);

                                                    // sMessage may already begin with the e-waybill
                                                    // result, so both outcomes appear in one box. For
                                                    // example: "e-Waybill No [n] is cancelled on the
                                                    // respective Portal  IRN [i] is cancelled on the
                                                    // e-Invoice Portal".
                                                    sMessage = sMessage + "  IRN [" + objInvAPIResp1.Irn + "] is cancelled on the e-Invoice Portal";
                                                    // This second status update writes 2 through a
                                                    // separate call from the save above.
                                                    objInv.UpdateEInvoiceStatus(iCompanyId, objEInvoiceStatus.iId, 2, ref sError);
                                                    FMessageBox.Show(sMessage, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                                else
                                                {
                                                    // Any e-waybill message gathered earlier is kept in
                                                    // front of the IRN cancel error.
                                                    sMessage = sMessage + "  " + sError;
                                                    string caption = "Focus-eInvoice";
                                                    if (tRetval == 2)
                                                    {
                                                        caption = "e-Invoice Portal";
                                                    }
                                                    FMessageBox.Show(sMessage, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                                                }
                                                // The cancel flow always ends here, whatever the
                                                // outcome, and no new IRN is requested in the same
                                                // run.
                                                bCanBreak = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no active IRN, or on an e-waybill-by-IRN run, a
                                    // suspended voucher is not reported at all.
                                    if (objTrans.Header.Flags.Suspended)
                                    {
                                        bIsSuspended = true;
                                    }

                                    if (bIsSuspended == true)
                                    {
                                        bCanBreak = true;
                                        break;
                                    }
                                }

                                // Generation happens only for approved vouchers. Unapproved ones
                                // fall through and return true.
                                if (objTrans.Header.Flags.Approved == true)
                                {
                                    GeteInvoiceInfo();
                                    // Set only for Credit Note and Debit Note mappings. It guards
                                    // the note-data load, selects the note path for the supply
                                    // type, and is passed to the JSON builder and the preview
                                    // window.
                                    bool bIsCreditDebitNoteExp = false;

                                    // Stays empty unless note data is loaded. It is passed to
                                    // GenerateEInvoiceJSON in either case.
                                    List<EInvoiceCNDNDtls> lstCreditDebit = new List<EInvoiceCNDNDtls>();
                                    // Loads the voucher rows used for the JSON. Null and empty
                                    // results are only logged.
                                    List<EInvoiceData> objEInvoice = objInv.GetEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref tRetval, ref sError);
                                    if (objEInvoice != null)
                                    {
                                        if (objEInvoice.Count > 0)
                                        {
                                            // Starting value for the transaction type. It is
                                            // always recomputed from the dispatch and shipping
                                            // flags before use.
                                            int iSupTyp = 1;
                                            List<EInvoicePreferencesData> lstEInvPref = new List<EInvoicePreferencesData>();
                                            EInvoiceTranDtls objTransDtls = new EInvoiceTranDtls();

                                            // Only Credit Note and Debit Note mapping types read
                                            // the note-specific data. The SR note types are
                                            // handled in the invoice path, but still receive a
                                            // note document type further down.
                                            if (iCreditDebitType == (int)GSTGenricVouchers.CreditNote || iCreditDebitType == (int)GSTGenricVouchers.DebitNote)
                                            {
                                                bIsCreditDebitNoteExp = true;

                                                sError = string.Empty;
                                                bool bViewExists = false;
                                                // bViewExists reports whether the note data view is
                                                // present. Together with the row count, it decides
                                                // whether an empty result stops the run. The
                                                // report-UOM preference is passed through to the
                                                // load.
                                                DataTable dt = objInv.GetCreditDebitNoteData(iCompanyId, iVoucherType, sVoucherNo, objPrefDtls.bReportUOM, ref bViewExists, ref sError);
                                                if (dt != null)
                                                {
                                                    if (dt.Rows.Count > 0)
                                                    {
                                                        // The table becomes the typed note list. Its first
                                                        // entry supplies the supply type and reverse charge
                                                        // below.
                                                        lstCreditDebit = objBLGen.ConvertToList<EInvoiceCNDNDtls>(dt);
                                                    }
                                                    else
                                                    {
                                                        // An empty result stops the process only when the
                                                        // view exists. With no view, the flow goes on with
                                                        // an empty note list.
                                                        if (bViewExists == true)
                                                        {
                                                            Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : Body Item field not created.");
                                                            bCanBreak = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : Credit/Debit Note data empty.");
                                                    bCanBreak = true;
                                                    break;
                                                }

                                            }

                                            // Both objects are created again here, so only the
                                            // values set from this point on reach the JSON.
                                            lstEInvPref = new List<EInvoicePreferencesData>();
                                            objTransDtls = new EInvoiceTranDtls();
                                            if (bIsCreditDebitNoteExp == true)
                                            {
                                                string sSupType = string.Empty;
                                                // With an empty note list, SupTyp and RegRev stay
                                                // unset for notes.
                                                if (lstCreditDebit.Count > 0)
                                                {
                                                    // Only the first note row is read for the supply
                                                    // type, so a list with mixed rows is classed by its
                                                    // first row.
                                                    sSupType = lstCreditDebit[0].NoteSupplyType;
                                                    // B2C note supply types are never sent for an IRN.
                                                    if (sSupType == "B2CS" || sSupType == "B2CL")
                                                    {
                                                        Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : e-Invoice not generated for  B2CS and B2CL.");
                                                        bCanBreak = true;
                                                        break;
                                                    }

                                                    // Export note supply types force the export flag,
                                                    // whatever the mapping said.
                                                    if (sSupType == "EXPWP" || sSupType == "EXPWOP")
                                                    {
                                                        bCreditDebitNote = true;
                                                    }

                                                    objTransDtls.SupTyp = sSupType;
                                                    // The note row's ReverseCharge value is passed on as
                                                    // RegRev without conversion, unlike the "Y"/"N" rule
                                                    // used in the other paths.
                                                    objTransDtls.RegRev = lstCreditDebit[0].ReverseCharge;
                                                }

                                            }
                                            else if (sBusinessType == "CN-Sales" || sBusinessType == "DN-Sales")
                                            {
                                                string sSupType = string.Empty;
                                                string sTransCategory = string.Empty;
                                                // With a header id of 0 or less, sSupType stays
                                                // empty. The B2C and export checks then fail, and
                                                // SupTyp is sent empty.
                                                if (objEInvoice[0].HeaderId > 0)
                                                {
                                                    // The supply type comes from the transaction
                                                    // category of the header. It is looked up only when
                                                    // the first row has a positive header id.
                                                    sSupType = objInv.GetTransCategory(iCompanyId, objEInvoice[0].HeaderId, iVoucherType);
                                                }
                                                // B2C supply types stop the run with a true result,
                                                // as for notes, but without a log entry.
                                                if (sSupType == "B2CS" || sSupType == "B2CL")
                                                {
                                                    bCanBreak = true;
                                                    break;
                                                }
                                                if (sSupType == "EXPWP" || sSupType == "EXPWOP")
                                                {
                                                    bCreditDebitNote = true;
                                                }
                                                objTransDtls.SupTyp = sSupType;
                                                // Reverse charge is "Y" as soon as any row has
                                                // product category 4.
                                                if (objEInvoice.Where(x => x.iProductCategory == 4).Count() > 0)
                                                {
                                                    objTransDtls.RegRev = "Y";
                                                }
                                                else
                                                {
                                                    objTransDtls.RegRev = "N";
                                                }
                                            }

                                            else
                                            {
                                                // A B2B or EXP voucher is reclassified as EXP when
                                                // the buyer's taxpayer type is 10, 8 or 14, or when
                                                // a B2B voucher has export type 4. This change is
                                                // made in the loaded data, so the JSON builder sees
                                                // "EXP".
                                                if (objEInvoice[0].TransCategory == "B2B" || objEInvoice[0].TransCategory == "EXP")
                                                {
                                                    if (objEInvoice[0].TypeofTaxpayers == 10 || objEInvoice[0].TypeofTaxpayers == 8 || objEInvoice[0].TypeofTaxpayers == 14 || (objEInvoice[0].TransCategory == "B2B" && objEInvoice[0].ExportType == 4))
                                                    {
                                                        objEInvoice[0].TransCategory = "EXP";
                                                    }
                                                }

                                                // B2C and IMP categories are never sent for an IRN.
                                                if (objEInvoice[0].TransCategory == "B2C" || objEInvoice[0].TransCategory == "IMP")
                                                {
                                                    bCanBreak = true;
                                                    break;

                                                }
                                                // An EXP voucher whose export type matches none of
                                                // these values keeps SupTyp unset.
                                                if (objEInvoice[0].TransCategory == "EXP")
                                                {
                                                    if (objEInvoice[0].ExportType == (int)ExportType.WithTax)
                                                    {
                                                        objTransDtls.SupTyp = "EXPWP";
                                                    }
                                                    else if (objEInvoice[0].ExportType == (int)ExportType.WithoutTax)
                                                    {
                                                        objTransDtls.SupTyp = "EXPWOP";
                                                    }
                                                    else if (objEInvoice[0].ExportType == (int)ExportType.SEZWithTax)
                                                    {
                                                        objTransDtls.SupTyp = "SEZWP";
                                                    }
                                                    else if (objEInvoice[0].ExportType == (int)ExportType.SEZWithoutTax)
                                                    {
                                                        objTransDtls.SupTyp = "SEZWOP";
                                                    }
                                                    else if (objEInvoice[0].ExportType == (int)ExportType.DEXP)
                                                    {
                                                        objTransDtls.SupTyp = "DEXP";
                                                    }
                                                }
                                                else
                                                {
                                                    // Any category still here other than EXP, B2B or
                                                    // otherwise, is sent as "B2B".
                                                    objTransDtls.SupTyp = "B2B";
                                                }

                                                // Same reverse-charge rule as the CN-Sales path: one
                                                // row with product category 4 makes the whole
                                                // voucher "Y".
                                                if (objEInvoice.Where(x => x.iProductCategory == 4).Count() > 0)
                                                {
                                                    objTransDtls.RegRev = "Y";
                                                }
                                                else
                                                {
                                                    objTransDtls.RegRev = "N";
                                                }
                                            }


                                            // The SR types get the opposite document type of their
                                            // name. SR debit notes are sent as "CRN" and SR credit
                                            // notes as "DBN". Every other type is "INV".
                                            if (iCreditDebitType == (int)GSTGenricVouchers.CreditNote || iCreditDebitType == (int)GSTGenricVouchers.SRDebitNote)
                                            {
                                                objTransDtls.DocTyp = "CRN";
                                            }
                                            else if (iCreditDebitType == (int)GSTGenricVouchers.DebitNote || iCreditDebitType == (int)GSTGenricVouchers.SRCreditNote)
                                            {
                                                objTransDtls.DocTyp = "DBN";
                                            }
                                            else
                                            {
                                                objTransDtls.DocTyp = "INV";
                                            }

                                            // The company-wide e-invoice preferences are loaded
                                            // only without a tag. With a tag, lstEInvPref stays
                                            // empty, and the email signature falls back to the
                                            // default name.
                                            if (isTagGSTIN == false)
                                            {
                                                sError = string.Empty;
                                                tRetval = 0;
                                                // tRetval and sError are reset first so that this
                                                // load's results are not mixed with those of earlier
                                                // calls.
                                                lstEInvPref = objInv.GetEInvoicePreferencesData(iCompanyId, ref tRetval, ref sError);
                                                // Missing preferences are only logged. The run goes
                                                // on, and the email signature falls back later.
                                                if (lstEInvPref == null || lstEInvPref.Count <= 0)
                                                {
                                                    Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] Generatee-Invoice : E-Invoice Preferences view data not exists.");
                                                }

                                                // The ECM GSTIN is filled only when the taxpayer
                                                // type is 5. Otherwise it is sent empty.
                                                if (objPrefDtls.iTypeofTaxPayer == 5)
                                                {
                                                    objTransDtls.EcmGstin = objPrefDtls.sGSTIN;
                                                }
                                                else
                                                {
                                                    objTransDtls.EcmGstin = "";
                                                }
                                            }
                                            else
                                            {
                                                // Filled by the lookup with the tag GSTIN. It
                                                // becomes the ECM GSTIN only for taxpayer type 5.
                                                string sEIGSTIN = string.Empty;
                                                decimal dAggregateTurnOverLFY = 0;
                                                decimal dAggregateTurnOverAprJun = 0;
                                                // In the tag case, the taxpayer type and GSTIN come
                                                // from the tag master for this FA tag.
                                                // dAggregateTurnOverLFY and dAggregateTurnOverAprJun
                                                // are not used here.
                                                int iTypeOfTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objPrefDtls.iTag, iFATag, ref sEIGSTIN, ref sError, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
                                                if (iTypeOfTaxPayer == 5)
                                                {
                                                    objTransDtls.EcmGstin = sEIGSTIN;
                                                }
                                                else
                                                {
                                                    objTransDtls.EcmGstin = "";
                                                }

                                            }

                                            // Combines the two flags into a transaction type:
                                            // dispatch off with shipping off gives 1, dispatch off
                                            // with shipping on gives 3, dispatch on with shipping
                                            // off gives 2, and both on gives 4.
                                            if (objGSTEInvoicePref.iDispatchDetails == 0)
                                            {
                                                if (objPrefDtls.iShippingDetails == 0)
                                                {
                                                    iSupTyp = 1;
                                                }
                                                else
                                                {
                                                    iSupTyp = 3;
                                                }
                                            }
                                            else
                                            {
                                                if (objPrefDtls.iShippingDetails == 0)
                                                {
                                                    iSupTyp = 2;
                                                }
                                                else
                                                {
                                                    iSupTyp = 4;
                                                }
                                            }

                                            // The combined value is what the JSON builder receives
                                            // as iTyp.
                                            objTransDtls.iTyp = iSupTyp;

                                            // Defaults to 1 when the voucher has no
                                            // TransactionType field. A non-numeric value throws,
                                            // and the exception is reported by the outer catch.
                                            int iTransactionType = 1;
                                            if (objTrans.HeaderExtra.Where(x => x.Name == "TransactionType").ToList().Count > 0)
                                            {
                                                string strTransactionType = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransactionType").ToList()[0].Tag);
                                                iTransactionType = System.Convert.ToInt32(strTransactionType);
                                            }

                                            // Holds the transport details read from the voucher.
                                            // It stays empty unless an e-waybill was requested,
                                            // and it is passed to both JSON builders and to the
                                            // printout.
                                            EwbDtls objewbapi = new EwbDtls();
                                            // The session e-waybill request is read once and
                                            // cleared at once, so it applies to this run only,
                                            // even if the run exits early.
                                            bool iEWB = Session.EWB;
                                            Session.EWB = false;
                                            // Transport fields are collected and validated both
                                            // for an e-waybill requested with the IRN and for an
                                            // e-waybill-by-IRN run.
                                            if (iEWB || bEwbIRN)
                                            {
                                                // Each transport field is read from the first header
                                                // extra field with that name. A missing field leaves
                                                // the property at its default (null text, or
                                                // distance 0), and a null Tag gives an empty string.
                                                if (objTrans.HeaderExtra.Where(x => x.Name == "TransId").ToList().Count > 0)
                                                {
                                                    objewbapi.TransId = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransId").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "TransName").ToList().Count > 0)
                                                {
                                                    objewbapi.TransName = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransName").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "TransMode").ToList().Count > 0)
                                                {
                                                    objewbapi.TransMode = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransMode").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "ApproxKM").ToList().Count > 0)
                                                {
                                                    // A non-numeric ApproxKM value throws here and ends
                                                    // the run through the outer catch.
                                                    objewbapi.Distance = System.Convert.ToInt32(objTrans.HeaderExtra.Where(x => x.Name == "ApproxKM").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "TransDocNo").ToList().Count > 0)
                                                {
                                                    objewbapi.TransDocNo = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransDocNo").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "TransDate").ToList().Count > 0)
                                                {
                                                    objewbapi.TransDocDt = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "TransDate").ToList()[0].Tag);

                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "VehicleNo").ToList().Count > 0)
                                                {
                                                    objewbapi.VehNo = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "VehicleNo").ToList()[0].Tag);

                                                }

                                                // Collects the names of the missing fields. For
                                                // example, an empty mode with a negative distance
                                                // gives "Trans Mode, Approx KM fields can not be
                                                // empty. ".
                                                string sValidatefields = string.Empty;
                                                string srrstr = string.Empty;
                                                // An empty mode is reported here. Because it is not
                                                // numeric, it also skips the vehicle and document
                                                // checks below.
                                                if (string.IsNullOrWhiteSpace(objewbapi.TransMode))
                                                {
                                                    sValidatefields = sValidatefields + "Trans Mode";
                                                }

                                                // Only a negative distance is rejected. A distance
                                                // of 0 passes.
                                                if (objewbapi.Distance < 0)
                                                {
                                                    // Joins the field names with ", " once one is
                                                    // present. The first name added here gets a leading
                                                    // space instead.
                                                    srrstr = (sValidatefields != "") ? ", " : " ";
                                                    sValidatefields = sValidatefields + srrstr + "Approx KM";
                                                }

                                                int iTransmode = 0;
                                                // A mode that is not numeric skips the vehicle and
                                                // document checks entirely.
                                                if (Int32.TryParse(objewbapi.TransMode, out iTransmode))
                                                {
                                                    // Modes 1 or less, and mode 5, need either a vehicle
                                                    // number or a transporter id. All other numeric
                                                    // modes need a transport document number.
                                                    if (iTransmode <= 1 || iTransmode == 5)
                                                    {
                                                        // Example: mode 1 with no VehNo but a TransId
                                                        // passes. With both blank, "Vehicle No/Trans Id" is
                                                        // added to the list.
                                                        if (string.IsNullOrWhiteSpace(objewbapi.VehNo))
                                                        {
                                                            if (string.IsNullOrWhiteSpace(objewbapi.TransId))
                                                            {
                                                                srrstr = (sValidatefields != "") ? ", " : " ";
                                                                sValidatefields = sValidatefields + srrstr + "Vehicle No/Trans Id";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (string.IsNullOrWhiteSpace(objewbapi.TransDocNo))
                                                        {
                                                            srrstr = (sValidatefields != "") ? ", " : " ";
                                                            sValidatefields = sValidatefields + srrstr + "Trans DocNo";
                                                        }
                                                    }
                                                }


                                                if (!string.IsNullOrWhiteSpace(sValidatefields))
                                                {
                                                    sValidatefields = sValidatefields + " fields can not be empty. ";
                                                    FMessageBox.Show(sValidatefields, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    // A missing transport field is the case that returns
                                                    // false. No call is made to the portal.
                                                    bCanBreak = false;
                                                    break;
                                                }
                                            }

                                            // Stays empty on e-waybill-by-IRN runs. It is filled
                                            // only from the e-invoice JSON and then shown in the
                                            // preview window.
                                            ValDtls objValDtlGen = new ValDtls();
                                            SchemaValidator objValidator = new SchemaValidator();
                                            // Set by whichever validator runs. Its result decides
                                            // whether the portal is called at all.
                                            SchemaResponse objschemaResponse = new SchemaResponse();
                                            // These three hold the IRN and acknowledgement values
                                            // for the printout. They are read from the voucher in
                                            // the by-IRN branch, or taken from the new IRN
                                            // response later.
                                            string sIRN1 = string.Empty;
                                            string sAckNo1 = string.Empty;
                                            string sAckDt1 = string.Empty;
                                            // In e-waybill-by-IRN mode, the IRN, acknowledgement
                                            // number and acknowledgement date are read from the
                                            // voucher. They are needed for the payload and for the
                                            // printout.
                                            if (bEwbIRN) // Generate EWB By IRN
                                            {
                                                if (objTrans.HeaderExtra.Where(x => x.Name == "IRNNumber").ToList().Count > 0)
                                                {
                                                    sIRN1 = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "IRNNumber").ToList()[0].Tag);
                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "AckNo").ToList().Count > 0)
                                                {
                                                    sAckNo1 = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "AckNo").ToList()[0].Tag);
                                                }

                                                if (objTrans.HeaderExtra.Where(x => x.Name == "AckDt").ToList().Count > 0)
                                                {
                                                    sAckDt1 = System.Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "AckDt").ToList()[0].Tag);
                                                }
                                                if (!string.IsNullOrWhiteSpace(sIRN1))
                                                {
                                                    // Only the first voucher row's export port is
                                                    // checked.
                                                    string strExportPort = objEInvoice[0].ExportPort;
                                                    // Export notes and export supplies need a port code
                                                    // that exists in the masters before an e-waybill can
                                                    // be built.
                                                    if (bCreditDebitNote == true)
                                                    {
                                                        // The port check applies only when the voucher is
                                                        // export-flagged and its supply type is EXPWP or
                                                        // EXPWOP. SEZ and DEXP types are not checked.
                                                        if (objTransDtls.SupTyp == "EXPWP" || objTransDtls.SupTyp == "EXPWOP")
                                                        {
                                                            if (string.IsNullOrWhiteSpace(strExportPort))
                                                            {
                                                                FMessageBox.Show("'Port Code' and Ship to details are mandatory for export transactions to generate e-Way Bill.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                bCanBreak = true;
                                                                break;
                                                            }
                                                            else if (!objBLGen.IsPortCodeExists(iCompanyId, strExportPort.Trim()))
                                                            {
                                                                FMessageBox.Show("Port Code(" + strExportPort.Trim() + ") not exists.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                bCanBreak = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    sError = string.Empty;
                                                    // Built from the IRN, the transport details, the
                                                    // supply type and the rows. An empty result is
                                                    // logged and ends the run with true.
                                                    strJSONHeader = objInv.GenerateEWaybillByIRNJSON(sIRN1, objewbapi, objTransDtls.SupTyp, objEInvoice, bCreditDebitNote, iTransactionType, ref sError);
                                                    if (!string.IsNullOrWhiteSpace(strJSONHeader))
                                                    {
                                                        // The generated JSON is parsed back into the schema
                                                        // model so it can be validated before it is sent.
                                                        eWayBillByIRN_Data objschemavali = JsonConvert.DeserializeObject<eWayBillByIRN_Data>(strJSONHeader);
                                                        objschemaResponse = objValidator.ValidateEWaybillByIRNSchema(objschemavali, ref sError);
                                                    }
                                                    else
                                                    {
                                                        SetLog.Log("eInvoice", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice - GenerateEWaybillByIRNJSON : Json empty");
                                                        bCanBreak = true;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    SetLog.Log("eInvoice", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice - GenerateEWaybillByIRNJSON : Irn can not be empty for e-Way Bill gennerate by IRN");
                                                    bCanBreak = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // When both IRN and e-waybill are requested, the
                                                // same port code check applies. This message points
                                                // the user to generating the IRN alone.
                                                if (Session.EWBIRNboth)
                                                {
                                                    string strExportPort = objEInvoice[0].ExportPort;
                                                    if (bCreditDebitNote == true)
                                                    {
                                                        if (objTransDtls.SupTyp == "EXPWP" || objTransDtls.SupTyp == "EXPWOP")
                                                        {
                                                            if (string.IsNullOrWhiteSpace(strExportPort))
                                                            {
                                                                FMessageBox.Show("'Port Code' is required to generate 'Both' EWB and IRN. Select 'EInvoice' to generate IRN without EWB.You can generate EWB later for this document.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                bCanBreak = true;
                                                                break;
                                                            }
                                                            else if (!objBLGen.IsPortCodeExists(iCompanyId, strExportPort.Trim()))
                                                            {
                                                                FMessageBox.Show("Port Code(" + strExportPort.Trim() + ") not exists.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                bCanBreak = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                //EInvoice JSON
                                                strJSONHeader = objInv.GenerateEInvoiceJSON(iCompanyId, objPrefDtls, objGSTEInvoice, isTagGSTIN, objPrefDtls.iTag, objTransDtls, objEInvoice, lstEInvPref, iEWB, objewbapi, bCreditDebitNote, iTransactionType, bIsCreditDebitNoteExp, lstCreditDebit, ref sError);
                                                if (!string.IsNullOrWhiteSpace(strJSONHeader))
                                                {
                                                    eInvoice_Data objschemavali = JsonConvert.DeserializeObject<eInvoice_Data>(strJSONHeader);
                                                    // The value totals are kept for the preview window
                                                    // that is shown before the IRN request.
                                                    objValDtlGen = objschemavali.ValDtls;
                                                    objschemaResponse = objValidator.ValidateEInvoiceSchema(objschemavali, ref sError);
                                                }
                                                else
                                                {
                                                    SetLog.Log("eInvoice", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice - GenerateEInvoiceJSON: Json empty");
                                                    bCanBreak = true;
                                                    break;
                                                }
                                            }

                                            // A schema failure never reaches the portal.
                                            if (objschemaResponse.result == false)
                                            {
                                                // sError holds the validator's message when there is
                                                // one. It is logged only when not empty.
                                                if (!string.IsNullOrEmpty(sError))
                                                {
                                                    Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : Validate EInvoice Schema Error : " + sError);
                                                }

                                                string strMs = @"EInvoice Schema Validation Failed. Do you want to see the error log?";

                                                FDtlsMessgebox msgBoxToShow = new FDtlsMessgebox();
                                                msgBoxToShow.AddOption("Yes", "It will continue");
                                                msgBoxToShow.AddOption("No", "Return to Focus");
                                                msgBoxToShow.Show("DradeVel", strMs, string.Empty, false, true);
                                                // Any option other than the first returns false. The
                                                // first option opens the validation log and then
                                                // ends the run with true, without making an API
                                                // call.
                                                if (msgBoxToShow.SelectedOption > 0)
                                                {
                                                    bCanBreak = false;
                                                    break;
                                                }
                                                // Process.Start on a file path opens the log with
                                                // its associated program. The pass then ends with
                                                // bCanBreak still true.
                                                System.Diagnostics.Process.Start(objschemaResponse.logfilepath);
                                            }
                                            else
                                            {
                                                string sFocusId = objBLGen.GETFocus_CDID(false);
                                                long iFocusCDID = 0;
                                                // An unparsable id leaves 0. The parse result is
                                                // ignored on purpose.
                                                if (long.TryParse(sFocusId, out iFocusCDID)) { }

                                                // A fresh parameter object for the send flow. It
                                                // carries the e-invoice credentials resolved above,
                                                // whether from the tag or company-wide.
                                                rInvParam = new EInvoiceAPI();
                                                rInvParam.iFocusCDID = iFocusCDID;
                                                rInvParam.iVoucherType = iVoucherType;
                                                rInvParam.sVoucherNo = sVoucherNo;
                                                rInvParam.sCompanyCode = Common.DataStructs.FConvert.CompanyCodeFromId(iCompanyId);
                                                rInvParam.sUserName = objGSTEInvoicePref.sUserName;
                                                rInvParam.sPassword = objGSTEInvoicePref.sPassword;
                                                rInvParam.sGSTIN = objGSTEInvoicePref.sGSTIN;

                                                // Before an e-waybill is requested, the portal is
                                                // asked whether the sender GSTIN is blocked. The
                                                // check is made only for a GSTIN that passes the
                                                // local format check.
                                                if (bEwbIRN || Session.EWBIRNboth)
                                                {
                                                    GSTN.API.Models.EWayBill.eInvGetGSTINDetails eInvGstnResp = new GSTN.API.Models.EWayBill.eInvGetGSTINDetails();
                                                    sError = string.Empty;
                                                    List<IDName> liGST = new List<IDName>();
                                                    // When the GSTIN is blank or fails IsValidGSTIN,
                                                    // liGST stays empty. No blocked check is made, and
                                                    // the request goes ahead.
                                                    if (!string.IsNullOrWhiteSpace(rInvParam.sGSTIN))
                                                    {
                                                        if (objBE.IsValidGSTIN(rInvParam.sGSTIN.Trim()))
                                                        {
                                                            liGST.Add(new IDName { ID = 1, Name = rInvParam.sGSTIN });
                                                        }
                                                    }
                                                    if (liGST.Count > 0)
                                                    {
                                                        // A failed lookup or a null response also lets the
                                                        // request go ahead.
                                                        bool bEwbByIrn = objInv.EInvoiceGSTINAPI(rInvParam, liGST[0].Name, ref eInvGstnResp, ref sError);
                                                        if (bEwbByIrn == true)
                                                        {
                                                            if (eInvGstnResp != null)
                                                            {
                                                                // Blocked status "B" stops an e-waybill-only run. In
                                                                // "both" mode, the user may go on with the IRN alone
                                                                // by answering Yes.
                                                                if (Convert.ToString(eInvGstnResp.BlkStatus) == "B")
                                                                {
                                                                    if (Session.EWBIRNboth)
                                                                    {
                                                                        // Answering Yes goes on to the request below with
                                                                        // the payload already built. No is the only answer
                                                                        // that stops the run.
                                                                        MessageBoxResult resultAPI = FMessageBox.Show("EWayBill will not be generated for blocked User - " + liGST[0].Name + ". Do you want to generate e-Invoice IRN only?", "Focus-eWaybill", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                                        if (resultAPI == MessageBoxResult.No)
                                                                        {
                                                                            bCanBreak = true;
                                                                            break;

                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        FMessageBox.Show("EWayBill will not be generated for blocked User - " + liGST[0].Name, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                        bCanBreak = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }

                                                if (bEwbIRN)
                                                {
                                                    // The "EWAYBILL" action sends the e-waybill-by-IRN
                                                    // payload built above.
                                                    rInvParam.sAPIaction = "EWAYBILL";   // Generate BYIRN is true, Generate only EWB
                                                    EInvoiceAPIResponse objInvAuthAPIResp = new EInvoiceAPIResponse();
                                                    sError = string.Empty;
                                                    tRetval = 0;
                                                    // tRetval and sError were reset just before this
                                                    // call, so a failure shows only this call's error
                                                    // and caption.
                                                    bool iEWBGen = objInv.EInvoiceAPI(rInvParam, strJSONHeader, ref objInvAuthAPIResp, ref sError, ref tRetval);
                                                    if (iEWBGen == true)
                                                    {
                                                        // The e-waybill is saved only when both the number
                                                        // and the date are returned. Generation type 3 marks
                                                        // it as created together with, or from, an IRN.
                                                        if (!string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbNo) && !string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbDt))
                                                        {
                                                            objEInvoiceStatus.sEWayBillNo = string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbNo) ? "" : objInvAuthAPIResp.EwbNo;
                                                            objEInvoiceStatus.sEWayBillGenDt = string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbDt) ? "" : objInvAuthAPIResp.EwbDt;
                                                            objEInvoiceStatus.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbValidTill) ? "" : objInvAuthAPIResp.EwbValidTill;
                                                            objEInvoiceStatus.sEWayBillCancelDate = "";
                                                            objEInvoiceStatus.iEWayBillStatus = 1;
                                                            objEInvoiceStatus.iGenType = 3;
                                                            sError = string.Empty;
                                                            // The record loaded at the start of the run is
                                                            // updated in place, so its IRN fields are saved
                                                            // unchanged along with the new e-waybill data.
                                                            objInv.SaveGenEInvoiceData(iCompanyId, objEInvoiceStatus, ref sError);

                                                            // The voucher fields mirror the saved record. The
                                                            // validity date is written only when the portal
                                                            // returned one.
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWaybillNo", objInvAuthAPIResp.EwbNo, ref sError);
                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBGenDt", objInvAuthAPIResp.EwbDt, ref sError);
                                                            if (!string.IsNullOrWhiteSpace(objInvAuthAPIResp.EwbValidTill))
                                                            {
                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBValiduptoDt", objInvAuthAPIResp.EwbValidTill, ref sError);
                                                            }
                                                            string distance = string.Empty;
                                                            bool bFound = false;

                                                            // The portal may return a computed pin-to-pin
                                                            // distance. The text after the first ':' is saved as
                                                            // ApproxKM, for example "Pin-Pin calc distance:
                                                            // 120KM" becomes " 120", keeping its leading space.
                                                            // A remark without a ':' throws, and the exception
                                                            // is swallowed.
                                                            if (!string.IsNullOrWhiteSpace(objInvAuthAPIResp.Remarks))
                                                            {
                                                                if (objInvAuthAPIResp.Remarks.Contains("Pin-Pin calc distance"))
                                                                {
                                                                    try
                                                                    {
                                                                        bFound = true;
                                                                        string[] obj = objInvAuthAPIResp.Remarks.Split(':');
                                                                        distance = obj[1].Replace("KM", "");
                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "ApproxKM", distance, ref sError);
                                                                    }
                                                                    catch (Exception) { }
                                                                }
                                                            }

                                                            // InfoDtl is looked at only when Remarks gave no
                                                            // distance. It is parsed as a JSON list, and spaces
                                                            // are also removed, so ": 120 KM" becomes "120".
                                                            if (!bFound && !string.IsNullOrWhiteSpace(objInvAuthAPIResp.InfoDtl))
                                                            {
                                                                if (objInvAuthAPIResp.InfoDtl.Contains("Pin-Pin calc distance"))
                                                                {
                                                                    try
                                                                    {
                                                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                                                        List<EInvoiceInfoDtl> infoDtl = js.Deserialize<List<EInvoiceInfoDtl>>(objInvAuthAPIResp.InfoDtl);
                                                                        if (infoDtl != null && infoDtl.Count > 0)
                                                                        {
                                                                            if (infoDtl.Where(x => x.Desc.Contains("Pin-Pin calc distance")).Count() > 0)
                                                                            {
                                                                                string InfoDesc = infoDtl.Where(x => x.Desc.Contains("Pin-Pin calc distance")).ToList()[0].Desc;
                                                                                string[] descParts = InfoDesc.Split(':');
                                                                                distance = descParts[1].Replace("KM", "").Replace(" ", "");
                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, rInvParam.iVoucherType, rInvParam.sVoucherNo, "ApproxKM", distance, ref sError);
                                                                            }
                                                                        }
                                                                    }
                                                                    catch (Exception) { }
                                                                }
                                                            }

                                                            // Part-B is reported when a vehicle number is
                                                            // present or the transport mode is not "1".
                                                            // Otherwise only Part-A is reported.
                                                            if (!string.IsNullOrWhiteSpace(objewbapi.VehNo))
                                                            {
                                                                FMessageBox.Show("e-Waybill No [" + objInvAuthAPIResp.EwbNo + "] Part-A and Part-B is generated.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            }
                                                            else if (objewbapi.TransMode != "1")
                                                            {
                                                                FMessageBox.Show("e-Waybill No [" + objInvAuthAPIResp.EwbNo + "] Part-A and Part-B is generated.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            }
                                                            else
                                                            {
                                                                FMessageBox.Show("e-Waybill No [" + objInvAuthAPIResp.EwbNo + "] Part-A is generated.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            }

                                                            string sBusinessTypes = Session.BusinessType;
                                                            // The print prompt is shown whatever happened with
                                                            // the ApproxKM update.
                                                            MessageBoxResult mResult = FMessageBox.Show("Do you want to print the e-Way Bill?", "Focus-eWaybill", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                            if (mResult == MessageBoxResult.Yes)
                                                            {
                                                                // GetPrintEwayBillJSON returns the print data and
                                                                // sets iInlineGen by ref. Both go to the print call,
                                                                // which runs only when the JSON is not empty.
                                                                int iInlineGen = 0; string strEWBJSON = objInv.GetPrintEwayBillJSON(iCompanyId, iVoucherType, sVoucherNo, sBusinessType, objPrefDtls, ref iInlineGen);
                                                                if (!string.IsNullOrEmpty(strEWBJSON))
                                                                {
                                                                    // Falls back to the distance that was sent when the
                                                                    // portal returned none.
                                                                    if (string.IsNullOrWhiteSpace(distance))
                                                                    {
                                                                        distance = System.Convert.ToString(objewbapi.Distance);
                                                                    }
                                                                    // The IRN and acknowledgement values passed here are
                                                                    // the ones read from the voucher at the start of the
                                                                    // by-IRN branch.
                                                                    PrintOnlineEWayBill(strEWBJSON, sIRN1, sAckNo1, sAckDt1, objInvAuthAPIResp.EwbNo, objInvAuthAPIResp.EwbDt, objInvAuthAPIResp.EwbValidTill, distance, iInlineGen);
                                                                }
                                                            }

                                                            // After an e-waybill is saved, the run ends here
                                                            // with true.
                                                            bCanBreak = true;
                                                            break;
                                                        }
                                                        else if (!string.IsNullOrWhiteSpace(objInvAuthAPIResp.InfoDtl))
                                                        {
                                                            string InfoDesc = objInvAuthAPIResp.InfoDtl;
                                                            FMessageBox.Show("IRN [" + objInvAuthAPIResp.Irn + "] is generated. " + InfoDesc, "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            bCanBreak = true;
                                                            break;
                                                        }
                                                        // Reached when the call succeeded with no e-waybill
                                                        // number and date and no info text. The message uses
                                                        // the response's Irn value.
                                                        FMessageBox.Show("IRN [" + objInvAuthAPIResp.Irn + "] is generated.", "Focus-eInvoice", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    else
                                                    {
                                                        // The caption shows which side raised the error: a
                                                        // tRetval of 2 means the portal.
                                                        string caption = "Focus-eInvoice";
                                                        if (tRetval == 2)
                                                        {
                                                            caption = "e-Invoice Portal";
                                                        }
                                                        // The error is shown and logged. The run then falls
                                                        // out of this branch and still returns true.
                                                        FMessageBox.Show(sError, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                                                        SetLog.Log("eInvoice", DateTime.Now.ToString() + " " + sError);
                                                    }
                                                }
                                                else
                                                {
                                                    // sMessageDisp carries the validity warning that is
                                                    // added to the success messages.
                                                    string sMessageDisp = string.Empty;
                                                    // The wait cursor is overridden with an arrow so the
                                                    // preview dialog can be used.
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        // The preview receives the note flag and the value
                                                        // totals taken from the e-invoice JSON. bProceed is
                                                        // read after the dialog closes.
                                                        wndEinvoicePreview objValidateUC = new wndEinvoicePreview(bIsCreditDebitNoteExp, objValDtlGen);
                                                        objValidateUC.ShowDialog();
                                                        // Closing the preview without proceeding ends the
                                                        // run with true and makes no call.
                                                        if (objValidateUC.bProceed == false)
                                                        {
                                                            bCanBreak = true;
                                                            break;
                                                        }
                                                    }
                                                    using (new OverrideCursor(Cursors.Wait))
                                                    {

                                                        rInvParam.sAPIaction = "INVOICE";   //EInvoice get IRN
                                                        EInvoiceAPIResponse objInvAPIResp = new EInvoiceAPIResponse();
                                                        sError = string.Empty;
                                                        tRetval = 0;
                                                        // The wait cursor stays in place for the whole IRN
                                                        // request.
                                                        bool bResultGen = objInv.EInvoiceAPI(rInvParam, strJSONHeader, ref objInvAPIResp, ref sError, ref tRetval);
                                                        // The arrow cursor is restored before any message
                                                        // box is shown over the wait cursor.
                                                        using (new OverrideCursor(Cursors.Arrow))
                                                        {
                                                            // A failed request goes to the error box in the else
                                                            // branch below.
                                                            if (bResultGen == true)
                                                            {
                                                                // A success result without an IRN saves nothing and
                                                                // shows nothing.
                                                                if (!string.IsNullOrEmpty(objInvAPIResp.Irn))
                                                                {
                                                                    // A new record is built instead of updating
                                                                    // objEInvoiceStatus, so it carries only the fields
                                                                    // set here plus any e-waybill data copied across.
                                                                    GenEInvoiceData objEInvData = new GenEInvoiceData();
                                                                    objEInvData.iVoucherType = iVoucherType;
                                                                    objEInvData.sVoucherNo = sVoucherNo;
                                                                    objEInvData.sEInvAckNo = string.IsNullOrWhiteSpace(objInvAPIResp.AckNo) ? "" : objInvAPIResp.AckNo;
                                                                    objEInvData.sEInvAckDt = string.IsNullOrWhiteSpace(objInvAPIResp.AckDt) ? "" : objInvAPIResp.AckDt;
                                                                    objEInvData.sEInvIRN = objInvAPIResp.Irn;
                                                                    // Empty signed values are stored as empty strings.
                                                                    // The QR code string is kept separately for the
                                                                    // voucher field below.
                                                                    objEInvData.sEInvSignedInvoice = string.IsNullOrWhiteSpace(objInvAPIResp.SignedInvoice) ? "" : objInvAPIResp.SignedInvoice;
                                                                    string sEInvSignedQRCode = string.IsNullOrWhiteSpace(objInvAPIResp.SignedQRCode) ? "" : objInvAPIResp.SignedQRCode;
                                                                    objEInvData.sEInvSignedQRCode = sEInvSignedQRCode;
                                                                    objEInvData.sEInvCancelDate = "";
                                                                    // The stored status is 1 only when the portal
                                                                    // reports "ACT". This is the value the cancel flow
                                                                    // looks for.
                                                                    objEInvData.iStatus = (objInvAPIResp.Status == "ACT") ? 1 : 0;
                                                                    // When the response carries an e-waybill, it is
                                                                    // stored with generation type 3. Otherwise the
                                                                    // e-waybill data saved earlier for the voucher is
                                                                    // copied across, so saving the new record does not
                                                                    // lose it, and the type is set to 2.
                                                                    if (!string.IsNullOrWhiteSpace(objInvAPIResp.EwbNo))
                                                                    {
                                                                        objEInvData.sEWayBillNo = string.IsNullOrWhiteSpace(objInvAPIResp.EwbNo) ? "" : objInvAPIResp.EwbNo;
                                                                        objEInvData.sEWayBillGenDt = string.IsNullOrWhiteSpace(objInvAPIResp.EwbDt) ? "" : objInvAPIResp.EwbDt;
                                                                        objEInvData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objInvAPIResp.EwbValidTill) ? "" : objInvAPIResp.EwbValidTill;
                                                                        objEInvData.sEWayBillCancelDate = "";
                                                                        objEInvData.iEWayBillStatus = 1;
                                                                        objEInvData.iGenType = 3;
                                                                    }
                                                                    else
                                                                    {
                                                                        GenEInvoiceData objEwb = objInv.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sError);
                                                                        if (objEwb != null)
                                                                        {
                                                                            objEInvData.sEWayBillNo = string.IsNullOrWhiteSpace(objEwb.sEWayBillNo) ? "" : objEwb.sEWayBillNo;
                                                                            objEInvData.sEWayBillGenDt = string.IsNullOrWhiteSpace(objEwb.sEWayBillGenDt) ? "" : objEwb.sEWayBillGenDt;
                                                                            objEInvData.sEWayBillValiduptoDt = string.IsNullOrWhiteSpace(objEwb.sEWayBillValiduptoDt) ? "" : objEwb.sEWayBillValiduptoDt;
                                                                            objEInvData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objEwb.sEWayBillCancelDate) ? "" : objEwb.sEWayBillCancelDate;
                                                                            objEInvData.iEWayBillStatus = objEwb.iEWayBillStatus;
                                                                        }
                                                                        else
                                                                        {
                                                                            objEInvData.sEWayBillNo = "";
                                                                            objEInvData.sEWayBillGenDt = "";
                                                                            objEInvData.sEWayBillValiduptoDt = "";
                                                                            objEInvData.sEWayBillCancelDate = "";
                                                                            objEInvData.iEWayBillStatus = 0;
                                                                        }
                                                                        objEInvData.iGenType = 2;
                                                                    }

                                                                    sError = string.Empty;
                                                                    objInv.SaveGenEInvoiceData(iCompanyId, objEInvData, ref sError);

                                                                    sError = string.Empty;
                                                                    // These are kept for the e-waybill printout further
                                                                    // down in this run.
                                                                    sIRN1 = objInvAPIResp.Irn;
                                                                    sAckNo1 = objInvAPIResp.AckNo;
                                                                    sAckDt1 = objInvAPIResp.AckDt;
                                                                    // The voucher fields receive the raw response
                                                                    // values, while the stored record received empty
                                                                    // strings in place of blanks.
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "IRNNumber", objInvAPIResp.Irn, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "QRCode", sEInvSignedQRCode, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckNo", objInvAPIResp.AckNo, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "AckDt", objInvAPIResp.AckDt, ref sError);
                                                                    // The signed data is emailed only when the JSON
                                                                    // email preference is 1 and the first voucher row
                                                                    // has a buyer email.
                                                                    if (objPrefDtls.iEmailJSON == 1)
                                                                    {
                                                                        string BuyerEm = string.Empty;
                                                                        if (objEInvoice.Count > 0)
                                                                        {
                                                                            BuyerEm = objEInvoice[0].BuyerEm;
                                                                            if (!string.IsNullOrEmpty(BuyerEm))
                                                                            {
                                                                                // The file name is "AckNo_" plus the acknowledgement
                                                                                // number and the date as ddMMyyyy, eight digits with
                                                                                // no separators.
                                                                                string sFileName = "AckNo_" + objInvAPIResp.AckNo + "_" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "").Replace("-", "");

                                                                                sError = string.Empty;
                                                                                // The signed response values are copied into
                                                                                // VerifySignedInvoice and serialised as indented
                                                                                // JSON for the attachment.
                                                                                VerifySignedInvoice objSINVdata = new VerifySignedInvoice();
                                                                                objSINVdata.AckNo = objInvAPIResp.AckNo;
                                                                                objSINVdata.AckDt = objInvAPIResp.AckDt;
                                                                                objSINVdata.Irn = objInvAPIResp.Irn;
                                                                                objSINVdata.SignedInvoice = objInvAPIResp.SignedInvoice;
                                                                                objSINVdata.SignedQRCode = objInvAPIResp.SignedQRCode;
                                                                                objSINVdata.Status = objInvAPIResp.Status;
                                                                                objSINVdata.EwbNo = objInvAPIResp.EwbNo;
                                                                                objSINVdata.EwbDt = objInvAPIResp.EwbDt;
                                                                                objSINVdata.EwbValidTill = objInvAPIResp.EwbValidTill;
                                                                                string strJson = JsonConvert.SerializeObject(objSINVdata, Formatting.Indented);

                                                                                string sPath = string.Empty;
                                                                                if (!string.IsNullOrWhiteSpace(strJson))
                                                                                {
                                                                                    // The file goes to the user's temp folder and is
                                                                                    // overwritten if it is already there. It is left in
                                                                                    // place after sending.
                                                                                    sPath = System.IO.Path.GetTempPath() + "\\" + sFileName + ".json";
                                                                                    using (var tw = new StreamWriter(sPath))
                                                                                    {
                                                                                        tw.WriteLine(strJson);
                                                                                    }
                                                                                }
                                                                                // An empty path means the JSON was blank and no file
                                                                                // was written. In that case any sError text is
                                                                                // logged instead of sending.
                                                                                if (!string.IsNullOrEmpty(sPath))
                                                                                {
                                                                                    if (System.IO.File.Exists(sPath))
                                                                                    {
                                                                                        string sToEmails = string.Empty;
                                                                                        string sBody = string.Empty;
                                                                                        string sSubject = string.Empty;
                                                                                        sSubject = "e-Invoice signed JSON";
                                                                                        // sBody holds the greeting, while sToEmails actually
                                                                                        // holds the rest of the message body, not addresses.
                                                                                        // The mail goes to BuyerEm.
                                                                                        sBody = sBody + "Dear <b>" + objEInvoice[0].BuyerLglNm + "</b><br/><br/>";
                                                                                        sToEmails = "Thank you for conducting business with us. Please find attached the signed JSON of the registered eInvoice for the following transaction between us. <br/><br/>";
                                                                                        sToEmails = sToEmails + "Invoice Number : " + objEInvoice[0].VoucherNo + "<br/>";
                                                                                        sToEmails = sToEmails + "Invoice Date   : " + objEInvoice[0].VoucherDate + "<br/>";
                                                                                        sToEmails = sToEmails + "IRN            : " + sIRN1 + "<br/><br/>";
                                                                                        sToEmails = sToEmails + "Looking forward to more business with you.<br/><br/>";
                                                                                        sToEmails = sToEmails + "Thanks,<br/>";
                                                                                        // The signature uses the company name from the
                                                                                        // preferences. It falls back to "Focus" when none
                                                                                        // were loaded, which is always the case with a tag.
                                                                                        if (lstEInvPref != null && lstEInvPref.Count > 0)
                                                                                        {
                                                                                            sToEmails = sToEmails + lstEInvPref[0].sCompanyName;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            sToEmails = sToEmails + "Focus";
                                                                                        }
                                                                                        string sMailbody = sBody + sToEmails;
                                                                                        // Receives the buyer address, the subject, the HTML
                                                                                        // body and the attachment path. A return value above
                                                                                        // 0 counts as success.
                                                                                        int nEmailstatus = objInv.SendEInvoiceEmail(BuyerEm, sSubject, sMailbody, sPath);
                                                                                        // Email failure is only logged and does not affect
                                                                                        // the result.
                                                                                        if (nEmailstatus > 0)
                                                                                        {
                                                                                            Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice email success (" + sIRN1 + ")");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice email falied (" + sIRN1 + ")");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice email json path not exists.");
                                                                                    }

                                                                                }
                                                                                else
                                                                                {
                                                                                    if (!string.IsNullOrEmpty(sError))
                                                                                    {
                                                                                        Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice email json error - " + sError);
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice email not defined (" + sIRN1 + ")");

                                                                            }

                                                                        }
                                                                    }

                                                                    // The remaining-days value returned with the
                                                                    // response drives a warning below 15 days, for
                                                                    // example 14 days. The warning is added to the
                                                                    // success message.
                                                                    if (objInvAPIResp.dRemainingDays < 15)
                                                                    {
                                                                        sMessageDisp = "Your e-invoice validity would be expiring in " + objInvAPIResp.dRemainingDays.ToString() + " days. Please contact support team.";
                                                                    }

                                                                    // The e-waybill fields are written only when this
                                                                    // run requested one, and only when the number and
                                                                    // date both came back.
                                                                    if (iEWB)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objInvAPIResp.EwbNo) && !string.IsNullOrWhiteSpace(objInvAPIResp.EwbDt))
                                                                        {
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWaybillNo", objInvAPIResp.EwbNo, ref sError);
                                                                            objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBGenDt", objInvAPIResp.EwbDt, ref sError);
                                                                            if (!string.IsNullOrWhiteSpace(objInvAPIResp.EwbValidTill))
                                                                            {
                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBValiduptoDt", objInvAPIResp.EwbValidTill, ref sError);
                                                                            }
                                                                            string distance = string.Empty;
                                                                            bool bFound = false;

                                                                            // Same distance extraction as in the
                                                                            // e-waybill-by-IRN branch. Remarks keep a leading
                                                                            // space, InfoDtl has its spaces removed, and parse
                                                                            // errors are swallowed.
                                                                            if (!string.IsNullOrWhiteSpace(objInvAPIResp.Remarks))
                                                                            {
                                                                                if (objInvAPIResp.Remarks.Contains("Pin-Pin calc distance"))
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        bFound = true;
                                                                                        string[] obj = objInvAPIResp.Remarks.Split(':');
                                                                                        distance = obj[1].Replace("KM", "");
                                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "ApproxKM", distance, ref sError);
                                                                                    }
                                                                                    catch (Exception) { }
                                                                                }
                                                                            }

                                                                            if (!bFound && !string.IsNullOrWhiteSpace(objInvAPIResp.InfoDtl))
                                                                            {
                                                                                if (objInvAPIResp.InfoDtl.Contains("Pin-Pin calc distance"))
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                                                                        List<EInvoiceInfoDtl> infoDtl = js.Deserialize<List<EInvoiceInfoDtl>>(objInvAPIResp.InfoDtl);
                                                                                        if (infoDtl != null && infoDtl.Count > 0)
                                                                                        {
                                                                                            if (infoDtl.Where(x => x.Desc.Contains("Pin-Pin calc distance")).Count() > 0)
                                                                                            {
                                                                                                string InfoDesc = infoDtl.Where(x => x.Desc.Contains("Pin-Pin calc distance")).ToList()[0].Desc;
                                                                                                string[] descParts = InfoDesc.Split(':');
                                                                                                distance = descParts[1].Replace("KM", "").Replace(" ", "");
                                                                                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "ApproxKM", distance, ref sError);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    catch (Exception) { }
                                                                                }
                                                                            }

                                                                            // Unlike the e-waybill-only branch, Part-B is
                                                                            // reported here only when a vehicle number is
                                                                            // present.
                                                                            if (!string.IsNullOrWhiteSpace(objewbapi.VehNo))
                                                                            {
                                                                                FMessageBox.Show("IRN [" + objInvAPIResp.Irn + "] is generated and e-Waybill No [" + objInvAPIResp.EwbNo + "]  Part-A and Part-B is generated. " + sMessageDisp, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                            }
                                                                            else
                                                                            {
                                                                                FMessageBox.Show("IRN [" + objInvAPIResp.Irn + "] is generated and e-Waybill No [" + objInvAPIResp.EwbNo + "]  Part-A is generated. " + sMessageDisp, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                            }

                                                                            string sBusinessTypeEWB = Session.BusinessType;
                                                                            // The same print prompt as in the e-waybill-only
                                                                            // branch, with a different caption.
                                                                            MessageBoxResult mResultEWB = FMessageBox.Show("Do you want to print the e-Way Bill?", "e-Invoice", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                                                            if (mResultEWB == MessageBoxResult.Yes)
                                                                            {
                                                                                int iInlineGen = 0; string strEWBJSON = objInv.GetPrintEwayBillJSON(iCompanyId, iVoucherType, sVoucherNo, sBusinessType, objPrefDtls, ref iInlineGen);
                                                                                if (!string.IsNullOrEmpty(strEWBJSON))
                                                                                {
                                                                                    if (string.IsNullOrWhiteSpace(distance))
                                                                                    {
                                                                                        distance = System.Convert.ToString(objewbapi.Distance);
                                                                                    }
                                                                                    // The freshly issued IRN and acknowledgement data
                                                                                    // are passed to the printout, not the values that
                                                                                    // were on the voucher before.
                                                                                    PrintOnlineEWayBill(strEWBJSON, objInvAPIResp.Irn, sAckNo1, sAckDt1, objInvAPIResp.EwbNo, objInvAPIResp.EwbDt, objInvAPIResp.EwbValidTill, distance, iInlineGen);
                                                                                }
                                                                            }
                                                                            // After an IRN with a stored e-waybill, the run ends
                                                                            // here with true.
                                                                            bCanBreak = true;
                                                                            break;
                                                                        }
                                                                        else if (!string.IsNullOrWhiteSpace(objInvAPIResp.InfoDtl))
                                                                        {
                                                                            string InfoDesc = objInvAPIResp.InfoDtl;
                                                                            FMessageBox.Show("IRN [" + objInvAPIResp.Irn + "] is generated. " + InfoDesc + " " + sMessageDisp, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                            bCanBreak = true;
                                                                            break;
                                                                        }

                                                                    }

                                                                    // Also reached after an e-waybill request that
                                                                    // returned neither an e-waybill number nor info
                                                                    // text.
                                                                    FMessageBox.Show("IRN [" + objInvAPIResp.Irn + "] is generated. " + sMessageDisp, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A failed IRN request is shown with the same
                                                                // caption whatever tRetval returned.
                                                                FMessageBox.Show(sError, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            }
                                                        }


                                                    }

                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the voucher data load returned an empty
                                            // list. Nothing is sent, and the run returns true.
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice Voucher view data not exists.");
                                        }
                                    }
                                    else
                                    {
                                        // The same log text is written when the load returned
                                        // null. The run still returns true.
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : E-Invoice Voucher view data not exists.");
                                    }
                                }

                            }

                        }

                    }
                }
                // Reached after the single pass or any break. The value is the last one bCanBreak
                // held.
                bResult = bCanBreak;
            }
            catch (Exception ex)
            {
                // Any exception, including a bad conversion of an extra field, is shown and
                // logged, and makes the method return false.
                FMessageBox.Show(ex.Message, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoice : " + ex.Message);
                bResult = false;
            }
            return bResult;
        }

        #endregion GenerateEInvoice
    }
}

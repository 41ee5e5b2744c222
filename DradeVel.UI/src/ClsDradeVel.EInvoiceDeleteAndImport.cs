/*
 * Cancels GST e-invoices and e-way bills on the government portals through the DradeVel.BL
 * business layer when a voucher is deleted, and opens a dialog for importing e-invoice JSON.
 * EInvoiceDelete and EWayBillDelete follow the same path. Each loads GST preferences for the
 * company and year, checks that e-invoicing applies to the voucher type, resolves portal
 * credentials (per tag GSTIN when preferences carry a tag) and reads the stored generation record.
 * Each then confirms with the user, checks live status on the portal, calls the cancel API and
 * updates the voucher's extra fields and the stored status. All three methods share the
 * class-level members sError, objBLPref and objBLGen, and sError is reset before calls whose error
 * text is shown afterwards. Each returns false only when the user declines at a prompt or an
 * exception is caught, and true otherwise.
 */
using System;
using FC = Focus.Common.DataStructs.FConvert;
using System.Collections.Generic;
using FD = FControls;
using FN = Focus.Common.DataStructs;
using FGSTBL = DradeVel.BL;
using FGSTDS = DradeVel.DataStructs;
using FTran = Focus.Transactions.DataStructs;
using FTranSetting = Focus.TranSettings.DataStructs;
using FSchemaGSTNR2 = TelsaRix.Schema.Models.GSTR2B;
using FSchemaGSTNR1 = TelsaRix.Schema.Models.GSTR1;
using eInvoiceschema = TelsaRix.Schema.Models.EInvoice;
using FSchemaGSTE2WayBill = TelsaRix.Schema.Models.EInvoice;
using FBL = DradeVel.BL;
using FGSTNAPI = Focus.GSTN.API;
using FGSTNApiModel = Focus.GSTN.API.Models.EWayBill;
using System.Linq;
using Newtonsoft.Json;


namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns false only when the user declines at a prompt or an exception is caught; every
        /// skip, success or portal failure returns true. The e-way bill linked to the voucher is
        /// cancelled first, then the IRN, with the e-invoice credentials restored between the two
        /// calls.
        /// </summary>
        public bool EInvoiceDelete(FTran.Transaction objTrans, FTranSetting.VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // iRes is passed by ref to EInvoiceAPI and read after the IRN cancel call, where a
            // value of 2 switches the error caption to "e-Invoice Portal". It is reset to 0 before
            // each call so a code left by the e-way bill call cannot reach that check.
            Int32 iRes = 0;
            try
            {

                // A voucher without body rows is skipped with true, since the tag used to pick the
                // GSTIN is read from the first body row.
                if (objTrans.BodyData != null && objTrans.BodyData.Length>0)
                {
                    int iYearId = FGSTBL.GetiYearID.iYearID;
                    // The company id comes from the WPF application properties under "CompId";
                    // Convert.ToInt32 turns a missing (null) entry into 0.
                    int iComapanyId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                    FGSTDS.GSTPreferences objGSTPref = new FGSTDS.GSTPreferences();

                    objGSTPref = objBLPref.GetPreferencesDetails(iComapanyId, iYearId, ref sError);

                    // Preferences that are null or have an iCDId of zero or less fall through to
                    // the final return true, with nothing cancelled.
                    if (objGSTPref != null)
                    {
                        if (objGSTPref.iCDId > 0)
                        {
                            string sGSTIN = string.Empty;
                            FGSTBL.BLEInvoice objBLEInv = new FGSTBL.BLEInvoice();

                            int iVoucherId = objTrans.Header.HeaderId;
                            int iVoucherType = objTrans.Header.VoucherType;
                            string strDocNo = objTrans.Header.DocNo;
                            // FATag of the first body row selects the tag whose GSTIN and
                            // credentials are used when preferences are tag-based.
                            int iTag = objTrans.BodyData[0].FATag;

                            // Only voucher types present in the company's e-invoice mapping are
                            // processed; an unmapped type returns true at once, without any portal
                            // call.
                            List<FGSTDS.EInvoice> lstEinvSections = objBLPref.GetEInvoiceMappingDetails(iComapanyId,ref sError);
                            if(lstEinvSections.Where(x=>x.iVoucherType == iVoucherType).Count() == 0)
                            {
                                return true;
                            }
                            // An iEInvoiceId of zero or less means e-invoicing is not set up for
                            // the company, and the method returns true before any credentials are
                            // resolved.
                            FGSTDS.GSTEInvoice objGSTEINV = objBLPref.GetEInvoiceDetails(iComapanyId, ref sError);


                            if (objGSTEINV.iEInvoiceId <= 0)
                            {
                                return true;
                            }

                            // With tag-based preferences, the portal user, password and GSTIN are
                            // replaced by the ones stored for the GSTIN of the voucher's tag. If
                            // no tag credentials exist (iTagMasterId of zero or less), the method
                            // returns true and nothing is cancelled. Without tags, the
                            // company-level credentials stay and the GSTIN comes from the
                            // preferences.
                            if (objGSTPref.iTag > 0)
                            {
                                string strTableName = objBLGen.GetMasterTableName(iComapanyId, objGSTPref.iTag, ref sError);
                                string strEntity = strTableName.Substring(strTableName.LastIndexOf("_") + 1);
                                bool bCessAmount = false;
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                // sGSTIN is kept because the e-way bill section looks up tag
                                // credentials by this same GSTIN.
                                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iComapanyId, objGSTPref.iTag, iTag, ref bCessAmount, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                                // Cleared so an error from the GSTIN lookup is not carried into
                                // the credential lookup's error text.
                                sError = string.Empty;
                                FGSTDS.GSTEInvoice objGSTEINVMul = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iComapanyId, sGSTIN, ref sError);
                                if (objGSTEINVMul.iTagMasterId > 0)
                                {
                                    objGSTEINV.sUserName = objGSTEINVMul.sUserName;
                                    objGSTEINV.sPassword = objGSTEINVMul.sPassword;
                                    // A null or empty tag GSTIN is stored as an empty string.
                                    objGSTEINV.sGSTIN = string.IsNullOrEmpty(objGSTEINVMul.sGSTIN) ? "" : objGSTEINVMul.sGSTIN;
                                }
                                else {
                                    return true;
                                }
                            }
                            else
                            {
                                objGSTEINV.sGSTIN = objGSTPref.sGSTIN;
                            }

                            // The stored generation record for this voucher type and document
                            // number decides everything below. Only a record with iId above zero
                            // and status SUCCESS leads to cancellation; any other state reaches
                            // the final return true.
                            FGSTDS.GenEInvoiceData objgenInv = objBLEInv.GetGenEInvoiceData(iComapanyId, iVoucherType, strDocNo, ref sError);
                            if (objgenInv.iId > 0 && objgenInv.iStatus == (int)FGSTDS.EInvoiceStatus.SUCCESS)
                            {
                                string strcancelwaybilljson = string.Empty;
                                string strCancelReason = string.Empty;
                                string strEINVAckDt = objgenInv.sEInvAckDt;
                                // Without an acknowledgement date the age cannot be checked, so
                                // the whole cancellation is skipped and the method returns true.
                                if (!string.IsNullOrEmpty(strEINVAckDt))
                                {    
                                    string ewaybilltag = string.Empty;
                                    // The e-way bill number for the cancel JSON comes from the Tag
                                    // of the voucher's "EWaybillNo" header extra field, while the
                                    // later portal status check uses sEWayBillNo from the
                                    // generation record. A missing or blank tag leaves
                                    // strcancelwaybilljson empty, which skips the e-way bill
                                    // section further down.
                                    if (objTrans.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList().Count > 0)
                                    {
                                        ewaybilltag = Convert.ToString(objTrans.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList()[0].Tag);
                                        if (!string.IsNullOrWhiteSpace(ewaybilltag))
                                        {
                                            FGSTDS.CancelEWaybillData objEwayBill = new FGSTDS.CancelEWaybillData();
                                            objEwayBill.ewbNo = ewaybilltag;
                                            // A fixed cancel reason code and remark are sent with
                                            // every e-way bill cancel request built here.
                                            objEwayBill.cancelRsnCode = "3";
                                            objEwayBill.cancelRmrk = "Data Entry mistake";
                                            strcancelwaybilljson = JsonConvert.SerializeObject(objEwayBill);
                                        }
                                    }
                                    // Convert.ToDateTime parses with the current culture and
                                    // throws a FormatException on text it cannot read; that
                                    // exception lands in the catch block.
                                    DateTime einvDt = Convert.ToDateTime(strEINVAckDt);
                                    DateTime currDateTime = DateTime.Now;
                                    // Builds the current date as yyyy-MM-dd with zero padding, so
                                    // month 3 and day 7 become "03" and "07". It then joins the
                                    // HH:mm:ss time and parses the result back, which drops the
                                    // sub-second part of DateTime.Now before subtracting.
                                    string date = currDateTime.Year.ToString() + "-" + (currDateTime.Month.ToString().Length == 1 ? "0" + currDateTime.Month.ToString() : currDateTime.Month.ToString()) + "-" + (currDateTime.Day.ToString().Length == 1 ? "0" + currDateTime.Day.ToString() : currDateTime.Day.ToString());
                                    string time = currDateTime.ToString("HH:mm:ss");
                                    DateTime currDt = Convert.ToDateTime(date + " " + time);
                                    TimeSpan systemTimeSpan = currDt - einvDt;
                                    // TimeSpan.Days counts whole days only. An acknowledgement 23
                                    // hours 59 minutes old gives 0 and proceeds, while one 24
                                    // hours and 1 second old gives 1 and takes the late branch. An
                                    // acknowledgement in the future gives a negative value and
                                    // also proceeds.
                                    int days = systemTimeSpan.Days; ;
                                    if (days > 0) {
                                        strCancelReason = "IRN was generated before 24 hours. Do you want to continue in Focus?";
                                        FDtlsMessgebox objFMsg3 = new FDtlsMessgebox();
                                        objFMsg3.AddOption("Yes", "It will continue");
                                        objFMsg3.AddOption("No", "Return to Focus");
                                        objFMsg3.Show("DradeVel", strCancelReason, " Else Select No", false, true);
                                        // The late branch makes no portal call. A SelectedOption
                                        // above zero returns false; otherwise the generation
                                        // record is marked CANCEL locally and true is returned,
                                        // leaving the voucher's IRN and acknowledgement fields as
                                        // they are.
                                        if (objFMsg3.SelectedOption > 0)
                                        {
                                            return false;
                                        }
                                        else {
                                            objBLEInv.UpdateEInvoiceStatus(iComapanyId,objgenInv.iId, (int)FGSTDS.EInvoiceStatus.CANCEL, ref sError);
                                            return true;
                                        }
                                    }

                                    // The prompt text depends on whether an e-way bill cancel JSON
                                    // was built above.
                                    strCancelReason = "e-Invoice will be cancelled on e-Invoice Portal. Do you want to continue in Focus?";
                                    if (!string.IsNullOrWhiteSpace(strcancelwaybilljson))
                                    {
                                        strCancelReason = "e-Invoice and e-Waybill will be cancelled on respective portal. Do you want to continue in Focus?";
                                    }
                                    FDtlsMessgebox objFMsg = new FDtlsMessgebox();
                                    objFMsg.AddOption("Yes", "It will continue");
                                    objFMsg.AddOption("No", "Return to Focus");
                                    objFMsg.Show("DradeVel", strCancelReason, " Else Select No", false, true);
                                    // A SelectedOption above zero stops the method with false
                                    // before any API call.
                                    if (objFMsg.SelectedOption > 0)
                                    {
                                        return false;
                                    }

                                    FGSTDS.CancelEInvoiceData objeInv = new FGSTDS.CancelEInvoiceData();
                                    objeInv.Irn = objgenInv.sEInvIRN;
                                    // A fixed cancel reason code and remark are sent with every
                                    // IRN cancel request.
                                    objeInv.CnlRsn = "2";
                                    objeInv.CnlRem = "Data Entry Mistake";

                                    string strcancelJson = JsonConvert.SerializeObject(objeInv);
                                    // If the Focus CD id string does not parse, TryParse leaves
                                    // lFocusCDID at 0 and the requests are still sent with that
                                    // value.
                                    string strFocusCDID = objBLGen.GETFocus_CDID(false);

                                    long lFocusCDID = 0;
                                    long.TryParse(strFocusCDID, out lFocusCDID);

                                    // objEinvCred carries the request identity for every portal
                                    // call below. Its user, password and GSTIN start as the
                                    // e-invoice credentials, are switched for the e-way bill call
                                    // and are switched back before the IRN cancel.
                                    FGSTDS.EInvoiceAPI objEinvCred = new FGSTDS.EInvoiceAPI();
                                    objEinvCred.iFocusCDID = lFocusCDID;
                                    objEinvCred.iVoucherType = iVoucherType;
                                    objEinvCred.sVoucherNo = strDocNo;
                                    objEinvCred.sCompanyCode = FC.CompanyCodeFromId(iComapanyId);
                                    objEinvCred.sUserName = objGSTEINV.sUserName;
                                    objEinvCred.sPassword = objGSTEINV.sPassword;
                                    objEinvCred.sGSTIN = objGSTEINV.sGSTIN;

                                    FGSTDS.EInvoiceAPIResponse objEinvResponse = new FGSTDS.EInvoiceAPIResponse();
                                    // When the portal reports the IRN with a status other than
                                    // "ACT", it is treated as already cancelled. The IRN, QR code
                                    // and acknowledgement fields are cleared, EINVReason is set to
                                    // "2" and the record status to GENERATE, and true is returned
                                    // without touching the e-way bill. If the status call itself
                                    // fails, the normal cancel path continues.
                                    if (!string.IsNullOrWhiteSpace(objgenInv.sEInvIRN))
                                    {
                                        FGSTNApiModel.eInvoiceApiResultJWS objCheckEinvStatus = new FGSTNApiModel.eInvoiceApiResultJWS();
                                        bool checkEinvStatus = objBLEInv.EInvoiceGETIRNDetailsAPI(objEinvCred, objgenInv.sEInvIRN, ref objCheckEinvStatus, ref sError);
                                        if (checkEinvStatus)
                                        {
                                            if (objCheckEinvStatus.Status != "ACT")
                                            {
                                                objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "IRNNumber", "", ref sError);
                                                objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "QRCode", "", ref sError);
                                                objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "AckNo", "", ref sError);
                                                objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "AckDt", "", ref sError);
                                                objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "EINVReason", "2", ref sError);
                                                objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "EINVCancelDt", "", ref sError);

                                                // This branch stores GENERATE, not CANCEL, so the
                                                // voucher is left ready for a fresh generation.
                                                objBLEInv.UpdateEInvoiceStatus(iComapanyId, objgenInv.iId, (int)FGSTDS.EInvoiceStatus.GENERATE, ref sError);
                                                string strWaybillMsg = string.Empty;
                                                // The message names the e-way bill number from the
                                                // generation record when one is stored.
                                                if (!string.IsNullOrWhiteSpace(objgenInv.sEWayBillNo))
                                                {
                                                    strWaybillMsg = "IRN [" + objgenInv.sEInvIRN + "] and " + objgenInv.sEWayBillNo + " is already cancelled.";
                                                }
                                                else {
                                                    strWaybillMsg = " IRN [" + objgenInv.sEInvIRN + "] is already cancelled.";
                                                }
                                                FControls.FMessageBox.Show(strWaybillMsg, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                                return true;
                                            }
                                        }
                                    }



                                    #region e-waybill Cancellation 

                                    string strEwayCancelMsg = "";
                                    strCancelReason = "";
                                    // The response object and sError are reset so the e-way bill
                                    // section starts with no response data or error text.
                                    objEinvResponse = new FGSTDS.EInvoiceAPIResponse();
                                    sError = string.Empty;
                                    // Runs only when the header extra field supplied an e-way bill
                                    // number. strEwayCancelMsg collects the e-way bill part of the
                                    // final success message, and strCancelReason collects its
                                    // error text.
                                    if (!string.IsNullOrWhiteSpace(strcancelwaybilljson))
                                    {
                                        objEinvCred.sAPIaction = "CANEWB";

                                        string strEwayCancelUserName = string.Empty;
                                        string strEwayCancelPassword = string.Empty;
                                        string strEwayCancelGstin = string.Empty;

                                        FGSTDS.GSTEWayBill objGSTEway = objBLPref.GetEWayBill(iComapanyId, ref sError);
                                        // Separate e-way bill credentials are used only when e-way
                                        // bill settings exist (iEWId above zero) and the send
                                        // message type is eway_einvoice. For a tag-based setup
                                        // they come from the tag's GSTIN; otherwise they come from
                                        // the company e-way bill settings, with the preferences
                                        // GSTIN.
                                        if (objGSTEway != null && objGSTEway.iEWId > 0 && objGSTEway.iSendMsgType == (int)FGSTDS.EWayBillSendMessageType.eway_einvoice)
                                        {
                                            if (objGSTPref.iTag > 0)
                                            {
                                                if (!string.IsNullOrEmpty(sGSTIN))
                                                {
                                                    FGSTDS.GSTEWayBill objGSTEwayUser = objBLGen.GetEWayBillTagCredentialsByGSTIN(sGSTIN, ref sError);
                                                    if (objGSTEwayUser != null)
                                                    {
                                                        strEwayCancelUserName = objGSTEwayUser.UserName;
                                                        strEwayCancelPassword = objGSTEwayUser.Password;
                                                        strEwayCancelGstin = objGSTEwayUser.sGSTIN;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                strEwayCancelUserName = objGSTEway.UserName;
                                                strEwayCancelPassword = objGSTEway.Password;
                                                strEwayCancelGstin = objGSTPref.sGSTIN;
                                            }
                                        }

                                        bool cancelEway = false;
                                        // With both e-way bill credentials present, the e-way bill
                                        // API is called directly. If either is empty, the cancel
                                        // goes through the e-invoice API with action CANEWB, using
                                        // the e-invoice credentials still held in objEinvCred.
                                        if (!string.IsNullOrWhiteSpace(strEwayCancelUserName) && !string.IsNullOrWhiteSpace(strEwayCancelPassword))
                                        {
                                            FGSTNApiModel.EwaybillResponse objEwayBillcancelResponse = new FGSTNApiModel.EwaybillResponse();
                                            objEinvCred.sUserName = strEwayCancelUserName;
                                            objEinvCred.sPassword = strEwayCancelPassword;
                                            objEinvCred.sGSTIN = strEwayCancelGstin;

                                            bool eWayBillStatus = true;
                                            FGSTNApiModel.GetEWayBillDetails objEwayBillDtls = new FGSTNApiModel.GetEWayBillDetails();
                                            // Checks live status by e-way bill number. A status
                                            // other than "ACT" records EWBReason "7", skips the
                                            // cancel call and still adds the number to the success
                                            // message. If the check call fails, eWayBillStatus
                                            // stays true and the cancel is attempted anyway.
                                            bool checkResult = objBLEInv.EInvoiceGETEWBDetailsByEWBAPI(objEinvCred, objgenInv.sEWayBillNo, ref objEwayBillDtls, ref sError);
                                            if (checkResult)
                                            {
                                                if(objEwayBillDtls.status != "ACT")
                                                {
                                                    eWayBillStatus = false;
                                                    sError = string.Empty;
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                    strEwayCancelMsg = "e-Waybill No [" + objgenInv.sEWayBillNo + "]";
                                                }
                                            }
                                            if (eWayBillStatus)
                                            {
                                                // On success the reason and cancel date are written
                                                // to the voucher, and the returned number goes into
                                                // the message. On failure sError is kept in
                                                // strCancelReason, which is later prefixed to any
                                                // IRN cancel error; the IRN cancel still proceeds
                                                // either way.
                                                cancelEway = objBLEInv.EInvoiceEWayBillCancelAPI(objEinvCred, strcancelwaybilljson, ref objEwayBillcancelResponse, ref sError);
                                                if (cancelEway)
                                                {
                                                    sError = string.Empty;
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBCancelDt", objEwayBillcancelResponse.cancelDate, ref sError);
                                                    strEwayCancelMsg = "e-Waybill No [" + objEwayBillcancelResponse.ewayBillNo + "]";
                                                }
                                                else {
                                                    strCancelReason = sError;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Follows the same pattern as the branch above, but
                                            // the status is looked up by IRN and the cancel is
                                            // sent through EInvoiceAPI with the CANEWB action.
                                            bool eInvoiceStatus = true;
                                            if (!string.IsNullOrWhiteSpace(objgenInv.sEInvIRN))
                                            {
                                                FGSTNApiModel.eInvEwaybillStatus eInvStatusResponse = new FGSTNApiModel.eInvEwaybillStatus();
                                                bool checkResult = objBLEInv.EInvoiceGETEWBDetailsByIRNAPI(objEinvCred, objgenInv.sEInvIRN, ref eInvStatusResponse, ref sError);
                                                if (checkResult)
                                                {
                                                    if (eInvStatusResponse.Status != "ACT")
                                                    {
                                                        eInvoiceStatus = false;
                                                        sError = string.Empty;
                                                        objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                        strEwayCancelMsg = "e-Waybill No [" + objgenInv.sEWayBillNo + "]";
                                                    }
                                                }
                                            }
                                            if (eInvoiceStatus)
                                            {
                                                iRes = 0;
                                                cancelEway = objBLEInv.EInvoiceAPI(objEinvCred, strcancelwaybilljson, ref objEinvResponse, ref sError, ref iRes);

                                                if (cancelEway)
                                                {
                                                    // Cleared so error text left by the status check is
                                                    // not mixed into the extra-field updates that
                                                    // follow.
                                                    sError = string.Empty;
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBCancelDt", objEinvResponse.CancelDate, ref sError);
                                                    strEwayCancelMsg = "e-Waybill No [" + objEinvResponse.ewayBillNo + "]";
                                                }
                                                else
                                                {
                                                    strCancelReason = sError;
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    // The e-way bill branch may have replaced the credentials, so
                                    // the e-invoice user, password and GSTIN are restored and the
                                    // action switched to CANCEL before the IRN request.
                                    objEinvCred.sAPIaction = "CANCEL";
                                    objEinvCred.sUserName = objGSTEINV.sUserName;
                                    objEinvCred.sPassword = objGSTEINV.sPassword;
                                    objEinvCred.sGSTIN = objGSTEINV.sGSTIN;

                                    iRes = 0;
                                    // objEinvResponse is reused from the e-way bill call; after a
                                    // successful IRN cancel, its CancelDate and Irn come from this
                                    // response.
                                    bool response = objBLEInv.EInvoiceAPI(objEinvCred, strcancelJson, ref objEinvResponse, ref sError, ref iRes);
                                    if (response)
                                    {
                                        // The record is saved with the cancel date (empty when the
                                        // portal returns none) and iStatus 0. The voucher's IRN,
                                        // QR code and acknowledgement fields are then cleared,
                                        // EINVReason and EINVCancelDt are written, and the status
                                        // is finally set to CANCEL through UpdateEInvoiceStatus.
                                        objgenInv.sEInvCancelDate = string.IsNullOrWhiteSpace(objEinvResponse.CancelDate) ? "" : objEinvResponse.CancelDate;
                                        objgenInv.iStatus = 0;
                                        sError = string.Empty;

                                        objBLEInv.SaveGenEInvoiceData(iComapanyId, objgenInv, ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "IRNNumber", "", ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "QRCode", "", ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "AckNo", "", ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "AckDt", "", ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "EINVReason", "2", ref sError);
                                        objBLGen.UpdateExtraFieldData(iComapanyId, iVoucherType, strDocNo, "EINVCancelDt", objgenInv.sEInvCancelDate, ref sError);
                                        objBLEInv.UpdateEInvoiceStatus(iComapanyId, objgenInv.iId, (int)FGSTDS.EInvoiceStatus.CANCEL, ref sError);

                                        strCancelReason = "";
                                        // The success text names the IRN alone, or the IRN
                                        // together with the e-way bill part collected earlier.
                                        if (!string.IsNullOrWhiteSpace(strEwayCancelMsg))
                                        {
                                            strEwayCancelMsg = "IRN [" + objEinvResponse.Irn + "] and " + strEwayCancelMsg + " is cancelled successfully";
                                        }
                                        else
                                        {
                                            strEwayCancelMsg = " IRN [" + objEinvResponse.Irn + "] is cancelled successfully";
                                        }
                                        FControls.FMessageBox.Show(strEwayCancelMsg, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                    }
                                    else
                                    {
                                        // Any e-way bill error gathered earlier is placed ahead of
                                        // the IRN error, then logged through SetLog and shown,
                                        // with a caption naming the portal when iRes is 2. The
                                        // method still returns true, the same result as a
                                        // successful cancel.
                                        strCancelReason = strCancelReason + "  " + sError;
                                        string strLoggname = "Focus-eInvoice";

                                        if (iRes == 2)
                                        {
                                            strLoggname = "e-Invoice Portal";
                                        }

                                        TelsaRix.Schema.SetLog.Log("eInvoice", DateTime.Now.ToString() + " EInvoiceDelete : " + strCancelReason);

                                        FD.FMessageBox.Show(strCancelReason, strLoggname, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        return true;
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is shown, written to Focus8GSTEInvoice.log, and turned into a
                // false result.
                FControls.FMessageBox.Show(ex.Message, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FC.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] EInvoiceDelete : " + ex.Message);
                return false;
            }
        }



        /// <summary>
        /// Cancels only the e-way bill linked to a voucher. When strFieldName is "EWBCANCEL", the
        /// age check and confirmation prompt are skipped and the e-invoice status is stored as
        /// GENERATE after the cancel. In any other case the user confirms first and the e-invoice
        /// status is stored as CANCEL. Returns false only on a declined prompt or a caught
        /// exception.
        /// </summary>
        public bool EWayBillDelete(FTran.Transaction objTrans, FTranSetting.VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {

                if (objTrans.BodyData != null && objTrans.BodyData.Length > 0)
                {
                    int iYearId = FGSTBL.GetiYearID.iYearID;
                    int iComapanyId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                    FGSTDS.GSTPreferences objGSTPref = new FGSTDS.GSTPreferences();

                    objGSTPref = objBLPref.GetPreferencesDetails(iComapanyId, iYearId, ref sError);

                    if (objGSTPref != null)
                    {
                        if (objGSTPref.iCDId > 0)
                        {
                            string sGSTIN = string.Empty;
                            FGSTBL.BLEInvoice objBLEInv = new FGSTBL.BLEInvoice();
                            // bEInvoiceProcess gates the portal section below. It starts true for
                            // "EWBCANCEL" and is otherwise set true only after the user confirms.
                            bool bEInvoiceProcess = false;
                            if(strFieldName== "EWBCANCEL")
                            {
                                bEInvoiceProcess = true;
                            }

                            int iVoucherId = objTrans.Header.HeaderId;
                            int iVoucherType = objTrans.Header.VoucherType;
                            string strDocNo = objTrans.Header.DocNo;
                            int iTag = objTrans.BodyData[0].FATag;
                            // This check is the reverse of the one in EInvoiceDelete. Here, a
                            // voucher type missing from the e-invoice mapping returns true with no
                            // action only while e-invoicing is configured; when e-invoicing is not
                            // configured at all, the flow continues.
                            bool bEInvoiceValid = false;
                            // The e-invoice details are loaded here only to decide whether the
                            // mapping check applies; their credentials are not used in this
                            // method.
                            FGSTDS.GSTEInvoice objGSTEINV = objBLPref.GetEInvoiceDetails(iComapanyId, ref sError);
                            if (objGSTEINV.iEInvoiceId > 0)
                            {
                                List<FGSTDS.EInvoice> lstEinvSections = objBLPref.GetEInvoiceMappingDetails(iComapanyId, ref sError);
                                if (lstEinvSections.Where(x => x.iVoucherType == iVoucherType).Count() == 0)
                                {
                                    bEInvoiceValid = true;
                                }
                            }
                            if (bEInvoiceValid) {
                                return true;
                            }            


                            // Only the GSTIN is resolved here, for the e-way bill credential
                            // lookup. Unlike EInvoiceDelete, a tag without e-invoice credentials
                            // does not stop the method at this point.
                            if (objGSTPref.iTag > 0)
                            {
                                string strTableName = objBLGen.GetMasterTableName(iComapanyId, objGSTPref.iTag, ref sError);
                                string strEntity = strTableName.Substring(strTableName.LastIndexOf("_") + 1);
                                bool bCessAmount = false;
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iComapanyId, objGSTPref.iTag, iTag, ref bCessAmount, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                              
                            }
                            else
                            {
                                sGSTIN = objGSTPref.sGSTIN;
                            }

                            FGSTDS.GenEInvoiceData objgenInv = objBLEInv.GetGenEInvoiceData(iComapanyId, iVoucherType, strDocNo, ref sError);
                            // Proceeds only for a stored record whose e-way bill status is SUCCESS
                            // and whose generation type is AUTOGEN; any other record falls through
                            // to return true.
                            if (objgenInv.iId > 0 && objgenInv.iEWayBillStatus == (int)FGSTDS.EWayBillStatus.SUCCESS && objgenInv.iGenType == (int)FGSTDS.EInvoiceGenerateType.AUTOGEN)
                            {
                                string strcancelwaybilljson = string.Empty;
                                string strCancelReason = string.Empty;
                                // The e-way bill number comes from the voucher's "EWaybillNo"
                                // header extra field. When that field is missing or blank, the
                                // JSON stays empty and no cancel is attempted.
                                var ewaybilltag = objTrans.HeaderExtra.Where(x => x.Name == "EWaybillNo").ToList();
                                if (ewaybilltag.Count > 0)
                                {
                                    string strEwayBillNo = Convert.ToString(ewaybilltag[0].Tag);
                                    if (!string.IsNullOrWhiteSpace(strEwayBillNo))
                                    {
                                        FGSTDS.CancelEWaybillData objEwayBill = new FGSTDS.CancelEWaybillData();
                                        objEwayBill.ewbNo = strEwayBillNo;
                                        objEwayBill.cancelRsnCode = "3";
                                        objEwayBill.cancelRmrk = "Data Entry mistake";
                                        strcancelwaybilljson = JsonConvert.SerializeObject(objEwayBill);
                                    }
                                }
                                if (!bEInvoiceProcess) {
                                    string strEwayBillGenDate = objgenInv.sEWayBillGenDt;
                                    // A missing generation date leaves bEInvoiceProcess false, so
                                    // a call with any other field name does nothing further and
                                    // returns true.
                                    if (!string.IsNullOrEmpty(strEwayBillGenDate))
                                    {
                                        // Parsed with the class-level cultureinfo rather than the
                                        // current culture, so the stored generation date must
                                        // match that culture's format or the parse throws into the
                                        // catch block.
                                        DateTime einvDt = DateTime.Parse(strEwayBillGenDate, cultureinfo);
                                        DateTime currDateTime = DateTime.Now;
                                        string date = currDateTime.Year.ToString() + "-" + (currDateTime.Month.ToString().Length == 1 ? "0" + currDateTime.Month.ToString() : currDateTime.Month.ToString()) + "-" + (currDateTime.Day.ToString().Length == 1 ? "0" + currDateTime.Day.ToString() : currDateTime.Day.ToString());
                                        string time = currDateTime.ToString("HH:mm:ss");
                                        DateTime currDt = Convert.ToDateTime(date + " " + time);
                                        // Same whole-day rule as in EInvoiceDelete: 24 hours or
                                        // more since generation gives days of 1 or more and the
                                        // late prompt.
                                        TimeSpan systemTimeSpan = currDt - einvDt;
                                        int days = systemTimeSpan.Days;
                                        if (days > 0)
                                        {
                                            strCancelReason = "e-Way Bill cannot be cancelled as it was generated before 24 hours. Do you want to continue in Focus?";
                                            FDtlsMessgebox objFMsg3 = new FDtlsMessgebox();
                                            objFMsg3.AddOption("Yes", "It will continue");
                                            objFMsg3.AddOption("No", "Return to Focus");
                                            objFMsg3.Show("DradeVel", strCancelReason, " Else Select No", false, true);
                                            // Unlike EInvoiceDelete, neither choice here changes
                                            // any stored status. A SelectedOption above zero
                                            // returns false, and any other value returns true.
                                            if (objFMsg3.SelectedOption > 0)
                                            {
                                                return false;
                                            }
                                            else 
                                            {
                                                return true;
                                            }
                                        }
                                        strCancelReason = "E-Way Bill will be cancelled on e-Way Bill Portal. Do you want to continue in Focus?";
                                        FDtlsMessgebox objFMsg = new FDtlsMessgebox();
                                        objFMsg.AddOption("Yes", "It will continue");
                                        objFMsg.AddOption("No", "Return to Focus");
                                        objFMsg.Show("DradeVel", strCancelReason, " Else Select No", false, true);
                                        if (objFMsg.SelectedOption > 0)
                                        {
                                            return false;
                                        }
                                        // The user has confirmed, so the cancel section below
                                        // runs.
                                        bEInvoiceProcess = true;

                                    }
                                }
                                if (bEInvoiceProcess)
                                {
                                    string strFocusCDID = objBLGen.GETFocus_CDID(false);
                                    long lFocusCDID = 0;
                                    long.TryParse(strFocusCDID, out lFocusCDID);

                                    // Credentials are set on objEinvCred only inside the e-way
                                    // bill branch. If no e-way bill credentials can be found, no
                                    // portal call is made and true is returned without a message.
                                    FGSTDS.EInvoiceAPI objEinvCred = new FGSTDS.EInvoiceAPI();
                                    objEinvCred.iFocusCDID = lFocusCDID;
                                    objEinvCred.iVoucherType = iVoucherType;
                                    objEinvCred.sVoucherNo = strDocNo;
                                    objEinvCred.sCompanyCode = FC.CompanyCodeFromId(iComapanyId);

                                    strCancelReason = "";
                                    FGSTDS.EInvoiceAPIResponse objEinvResponse = new FGSTDS.EInvoiceAPIResponse();
                                    sError = string.Empty;
                                    if (!string.IsNullOrWhiteSpace(strcancelwaybilljson))
                                    {
                                        objEinvCred.sAPIaction = "CANEWB";

                                        string strEwayCancelUserName = string.Empty;
                                        string strEwayCancelPassword = string.Empty;
                                        string strEwayCancelGstin = string.Empty;


                                        // Uses the same credential rule as EInvoiceDelete: e-way
                                        // bill settings with message type eway_einvoice, tag GSTIN
                                        // credentials when tag-based, and otherwise company
                                        // credentials with the preferences GSTIN.
                                        FGSTDS.GSTEWayBill objGSTEway = objBLPref.GetEWayBill(iComapanyId, ref sError);
                                        if (objGSTEway != null && objGSTEway.iEWId > 0 && objGSTEway.iSendMsgType == (int)FGSTDS.EWayBillSendMessageType.eway_einvoice)
                                        {
                                            if (objGSTPref.iTag > 0)
                                            {
                                                if (!string.IsNullOrEmpty(sGSTIN))
                                                {
                                                    FGSTDS.GSTEWayBill objGSTEwayUser = objBLGen.GetEWayBillTagCredentialsByGSTIN(sGSTIN, ref sError);
                                                    if (objGSTEwayUser != null)
                                                    {
                                                        strEwayCancelUserName = objGSTEwayUser.UserName;
                                                        strEwayCancelPassword = objGSTEwayUser.Password;
                                                        strEwayCancelGstin = objGSTEwayUser.sGSTIN;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                strEwayCancelUserName = objGSTEway.UserName;
                                                strEwayCancelPassword = objGSTEway.Password;
                                                strEwayCancelGstin = objGSTPref.sGSTIN;
                                            }
                                        }

                                        bool cancelEway = false;
                                        if (!string.IsNullOrWhiteSpace(strEwayCancelUserName) && !string.IsNullOrWhiteSpace(strEwayCancelPassword))
                                        {
                                            FGSTNApiModel.EwaybillResponse objEwayBillcancelResponse = new FGSTNApiModel.EwaybillResponse();
                                            objEinvCred.sUserName = strEwayCancelUserName;
                                            objEinvCred.sPassword = strEwayCancelPassword;
                                            objEinvCred.sGSTIN = strEwayCancelGstin;

                                            bool eWayBillStatus = true;
                                            FGSTNApiModel.GetEWayBillDetails objEwayBillDtls = new FGSTNApiModel.GetEWayBillDetails();
                                            // If this status call fails, eWayBillStatus stays true
                                            // and the cancel request below is sent anyway.
                                            bool checkResult = objBLEInv.EInvoiceGETEWBDetailsByEWBAPI(objEinvCred, objgenInv.sEWayBillNo, ref objEwayBillDtls, ref sError);
                                            if (checkResult)
                                            {
                                                // An e-way bill the portal no longer reports as
                                                // "ACT" is recorded as cancelled locally. EWBReason
                                                // is set to "7", the e-way bill status to CANCEL,
                                                // and the e-invoice status to GENERATE for
                                                // "EWBCANCEL" or CANCEL otherwise. The record is
                                                // saved and the same success message as a real
                                                // cancel is shown.
                                                if (objEwayBillDtls.status != "ACT")
                                                {
                                                    eWayBillStatus = false;
                                                    sError = string.Empty;
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                    strCancelReason = "e-Waybill No [" + objgenInv.sEWayBillNo + "] is cancelled successfully";
                                                    objgenInv.iEWayBillStatus = (int)FGSTDS.EWayBillStatus.CANCEL;
                                                    if (strFieldName == "EWBCANCEL") {
                                                        objgenInv.iStatus = (int)FGSTDS.EInvoiceStatus.GENERATE;  
                                                    }
                                                    else
                                                    {
                                                        objgenInv.iStatus = (int)FGSTDS.EInvoiceStatus.CANCEL;  
                                                    }
                                                    sError = string.Empty;
                                                    objBLEInv.SaveGenEInvoiceData(iComapanyId, objgenInv, ref sError);
                                                    FControls.FMessageBox.Show(strCancelReason, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                                }
                                            }
                                            if (eWayBillStatus)
                                            {
                                                // On a successful cancel, the cancel date is stored
                                                // both in the voucher extra fields and in the
                                                // generation record before saving. On failure only
                                                // the error is shown, and true is still returned.
                                                cancelEway = objBLEInv.EInvoiceEWayBillCancelAPI(objEinvCred, strcancelwaybilljson, ref objEwayBillcancelResponse, ref sError);
                                                if (cancelEway)
                                                {
                                                    sError = string.Empty;
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBReason", "7", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iComapanyId, objEinvCred.iVoucherType, objEinvCred.sVoucherNo, "EWBCancelDt", objEwayBillcancelResponse.cancelDate, ref sError);
                                                    strCancelReason = "e-Waybill No [" + objEwayBillcancelResponse.ewayBillNo + "] is cancelled successfully";
                                                    objgenInv.sEWayBillCancelDate = objEwayBillcancelResponse.cancelDate;
                                                    objgenInv.iEWayBillStatus = (int)FGSTDS.EWayBillStatus.CANCEL;
                                                    if (strFieldName == "EWBCANCEL")
                                                    {
                                                        objgenInv.iStatus = (int)FGSTDS.EInvoiceStatus.GENERATE;
                                                    }
                                                    else
                                                    {
                                                        objgenInv.iStatus = (int)FGSTDS.EInvoiceStatus.CANCEL; 
                                                    }
                                                    sError = string.Empty;
                                                    objBLEInv.SaveGenEInvoiceData(iComapanyId, objgenInv, ref sError);
                                                    FControls.FMessageBox.Show(strCancelReason, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                                }
                                                else
                                                {
                                                    FD.FMessageBox.Show(sError, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FC.LogFile("Focus8GSTEInvoice.log", DateTime.Now.ToString() + " [ClsDradeVel] EWayBillDelete : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks that e-invoicing is configured and that GetSectionsDataforeInvoicePurchase
        /// returns a voucher mapping, then shows the import file window. When the window closes
        /// with parsed e-invoice data, an information message is shown. Each skip is logged to
        /// Focus8GSTUI.log and returns true; only a caught exception returns false.
        /// </summary>
        public bool EInvoiceJsonImport(FTran.Transaction objTrans, FTranSetting.VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                int iYearId = FGSTBL.GetiYearID.iYearID;
                int iComapanyId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                FGSTDS.GSTPreferences objGSTPref = new FGSTDS.GSTPreferences();

                objGSTPref = objBLPref.GetPreferencesDetails(iComapanyId, iYearId, ref sError);

                if (objGSTPref != null)
                {
                    if (objGSTPref.iCDId > 0)
                    {

                        FGSTDS.GSTEInvoice objGSTEINV = objBLPref.GetEInvoiceDetails(iComapanyId, ref sError);
                        // An iEInvoiceId of zero or less stops the import with true and a log
                        // line.
                        if (objGSTEINV.iEInvoiceId <= 0)
                        {
                            FC.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] EInvoiceJsonImport : e-Invoice not enabled.");
                            return true;
                        }

                        // A null or empty mapping list stops the import with true and a log line.
                        List<FGSTDS.VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforeInvoicePurchase(iComapanyId, ref sError);
                        if (lstVoucherMapping == null || lstVoucherMapping.Count <= 0)
                        {
                            FC.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] EInvoiceJsonImport : Voucher not enabled for e-Invoice import.");
                            return true;
                        }

                        // bClose is read right after construction, so ShowDialog runs only when it
                        // is still false. It is read again afterwards to decide whether
                        // eInvoiceData is used.
                        wndeInvoiceImportFile objEinvImpFile = new wndeInvoiceImportFile();
                        if (!objEinvImpFile.bClose)
                            objEinvImpFile.ShowDialog();

                        if (objEinvImpFile.bClose)
                        {
                            // eInvoiceData can be null even when bClose is true, in which case no
                            // message is shown.
                            eInvoiceschema.eInvoice_Data objEInvData = objEinvImpFile.eInvoiceData;
                            if (objEInvData != null)
                            {
                                FControls.FMessageBox.Show(@"e-Invoice model", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                            }
                        } 
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                // Errors here use the caption "Focus8GST" and go to Focus8GSTUI.log, unlike the
                // two delete methods, which use Focus8GSTEInvoice.log.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FC.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] EInvoiceJsonImport : " + ex.Message);
                return false;
            }
        }
    }
}

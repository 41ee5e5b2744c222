/*
 * Decides whether a GST voucher may be saved: false keeps the user on the screen, true lets the
 * save go on. Filed vouchers are refused first. For e-invoice sales vouchers being edited, the
 * stored generation record is then read, and IRN, acknowledgement, e-way bill or cancellation
 * values may be copied into the header, both through objBLGen and into objTrans.HeaderExtra.
 * Suspended vouchers stop after that stage. For the rest, problems found in header fields, party
 * GSTIN, export and note rules, a portal GSTIN lookup and row tax rates are gathered into one list
 * and shown as a log. Flags set early, such as bTran_Exists and ISFlag, steer the later stages.
 */
using System;
using System.Collections.Generic;
using DradeVel.BL;
using System.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.EInvoice;
using Focus.GSTN.API.Models.EWayBill;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Validates a voucher before it is saved. Returns false to block the save and true to
        /// allow it. Along the way it may write stored e-invoice values back to the voucher's
        /// header fields, both in the database and in memory.
        /// </summary>
        public bool GSTVoucherValidation(Focus.Transactions.DataStructs.Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // These locals carry state from one stage of the method to the next. ISFlag and
            // bTran_Exists decide whether validation runs at all. iStateMasterId and iTranFatag
            // hold the supplier state and the place of supply for the IGST decision. lst gathers
            // every message so that all problems are shown together at the end rather than one at
            // a time. Each is assigned again inside the body check, so the values given here
            // matter only when the body is empty and the method returns true straight away.
            GSTPreferences objSetting = new GSTPreferences();
            // iYearID scopes the preferences lookup and also becomes part of the e-invoice view
            // name, so each year has its own view name to check for.
            int iYearID = 0;
            int iCompanyId = 0;
            // sTransBusinessType only carries the raw IsIGST text from the header on its way into
            // iIsIGstrefVou. Nothing else in the method reads it.
            string sTransBusinessType = string.Empty;
            // iIsIGstrefVou ends as 1 when rows must carry IGST and as 0 when they must carry CGST
            // and SGST. It can be set from the IsIGST header field, from the invoice that a note
            // refers to, or from the state comparison near the row checks. Each later assignment
            // overwrites the earlier one, so the last stage that runs decides the row tax rule.
            int iIsIGstrefVou = 0, iFkeyId = 0, iStateMasterId = 0, iTranFatag = 0;
            // sSegment receives the last underscore segment of the shipping master's table name.
            // It is used only to label messages, either as "Shipping Tag (segment)" or as the bare
            // segment in place of the account name.
            string sSegment = string.Empty;
            // bValidate_DifferenceTCS is true only when the shipping record selected on the first
            // row is not coded NA. While it is true, the party checks use sShippingGSTIN in place
            // of the account's GSTIN for sales-side sections.
            bool bAccExportValidate = false, ISFlag = false, bTran_Exists = false, bValidate_DifferenceTCS = false;
            // sShippingGSTIN stays empty unless a shipping record is selected and not coded NA.
            // When substitution is on but no record is selected (iFkeyId 0), the party GSTIN is
            // checked as if it were empty. That gives the "can not be empty" or "must be empty"
            // outcome, depending on the section.
            string sShippingGSTIN = string.Empty;
            // lst holds every validation message. Messages are only ever added, and duplicates are
            // dropped just before display. Any entry at all makes the method return false. An
            // empty lst at the multi-entity credential step lets the method return true early.
            List<string> lst = new List<string>();
            // sTranGSTIN is read from the voucher-level GSTIN field when the mapping takes the
            // party GSTIN from the voucher, and stays empty otherwise. It is kept untrimmed, and
            // it replaces the account GSTIN for purchase-side B2B and purchase notes in both party
            // passes.
            string sTranGSTIN = string.Empty;
            // objAccDtls holds the party account of the first row. Both party passes assign its
            // GSTIN and Name in memory, using the voucher-level or shipping values. Every later
            // read in this method, including the portal lookup and the IGST decision, sees those
            // assigned values rather than what the account master holds.
            MAccount objAccDtls = null;
            // iTaxpayerType starts as the company's taxpayer type from preferences and is replaced
            // by the multi-entity tag's type when a tag is configured. Its final value decides the
            // SEZ-supplier rule in the row checks, which allows IGST only.
            int iTaxpayerType = 0;

            // Every stage runs inside one try block. An exception anywhere, for example from a
            // Convert call on non-numeric text or from malformed JSON, ends in the catch at the
            // bottom, which reports the message and returns false.
            try
            {
                // An empty body skips every check and the method returns true.
                if (objTrans.BodyData != null && objTrans.BodyData.Length > 0)
                {
                    objSetting = new GSTPreferences();
                    iYearID = DradeVel.BL.GetiYearID.iYearID;
                    // The company id comes from the WPF application properties under the key
                    // CompId. A missing entry converts to 0, and that 0 is then passed to every
                    // lookup below as the company id.
                    iCompanyId = Convert.ToInt32(System.Windows.Application.Current.Properties["CompId"]);
                    sTransBusinessType = string.Empty;
                    iIsIGstrefVou = 0;
                    iFkeyId = 0;
                    iStateMasterId = 0;
                    iTranFatag = 0;
                    sSegment = string.Empty;
                    bAccExportValidate = false;
                    ISFlag = false;
                    bTran_Exists = false;
                    bValidate_DifferenceTCS = false;
                    sShippingGSTIN = string.Empty;

                    // These header values are the keys for the later lookups. The voucher type
                    // selects mappings and field ids. The document number selects the filing
                    // status and the stored e-invoice data. The header id is used only to read the
                    // stored business type.
                    int iVouheaderId = objTrans.Header.HeaderId;
                    int iVouTypeId = objTrans.Header.VoucherType;
                    string sDocNo = objTrans.Header.DocNo;
                    // idocDate is already an integer date. It is compared directly with values
                    // produced by objBLDate.DateToInt: today's date, the deregistration date
                    // returned by the portal, and the IGST28 implementation value.
                    int idocDate = objTrans.Header.Date;
                    lst = new List<string>();
                    sTranGSTIN = string.Empty;
                    objAccDtls = null;

                    // Preferences drive everything that follows. If the call returns null, the
                    // whole validation block is skipped and the method reaches the final return
                    // true, so nothing is checked, not even the filing status.
                    objSetting = objBLPref.GetPreferencesDetails(iCompanyId, iYearID, ref sError);

                    if (objSetting != null)
                    {
                        // bValidations switches on the general GST pass through ISFlag. The
                        // e-invoice pass depends on the mapping instead, so either pass can run
                        // without the other, and validation runs if at least one of them is on.
                        if (objSetting.bValidations)
                        {
                            ISFlag = true;
                        }

                        iTaxpayerType = objSetting.iTypeofTaxPayer;

                        var objBLFill = new BLReturnsFiling();

                        // The filing status is checked before any e-invoice work and before the
                        // suspended-voucher exit, so a filed voucher is refused on every path that
                        // gets this far, suspended or not.
                        int iFilingStat = objBLFill.GetReturnsFilingStatus(iCompanyId, iVouTypeId, sDocNo, ref sError);

                        // Filing status 3 blocks any change to the voucher, before any other check
                        // runs.
                        if (iFilingStat == 3)
                        {
                            FControls.FMessageBox.Show("Changes are not allowed, because this voucher is already filed.", "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return false;
                        }

                        // lstEInvoice_Mapping starts empty and is filled only for sales-side
                        // e-invoice vouchers. The export port and country checks later require it
                        // to be non-empty, so for every other voucher those checks find nothing to
                        // do.
                        var objBLEInvoice = new BLEInvoice();
                        GSTEInvoice objEInvoice = new GSTEInvoice();
                        List<EInvoiceMapping> lstEInvoice_Mapping = new List<EInvoiceMapping>();
                        // The preference-level mapping list is the first gate for the e-invoice
                        // stage. A voucher type missing from it skips all IRN handling and keeps
                        // bTran_Exists false, whatever the other e-invoice lists contain.
                        List<EInvoice> lstEInvoiceVoucherMapping = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref sError);

                        // The e-invoice checks run only when this voucher type is in the e-invoice
                        // mapping. Otherwise bTran_Exists stays false.
                        if (lstEInvoiceVoucherMapping.Where(x => x.iVoucherType == iVouTypeId).Count() > 0)
                        {
                            // The company e-invoice record must have a positive id. Without one,
                            // the voucher is treated as not e-invoice mapped. When there is one,
                            // objEInvoice also supplies the user name and password used later by
                            // the portal GSTIN lookup.
                            objEInvoice = objBLPref.GetEInvoiceDetails(iCompanyId, ref sError);
                            if (!(objEInvoice.iEInvoiceId > 0))
                            {
                                bTran_Exists = false;
                            }
                            else
                            {
                                // A second list, the e-invoice voucher mapping, must also contain
                                // the voucher type before the view check and the IRN handling run.
                                // So a type needs entries in both lists to be treated as an
                                // e-invoice voucher.
                                List<VoucherMapping> lstVouMapping = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref sError);
                                if (lstVouMapping.Where(x => x.iVoucherType == iVouTypeId).Count() > 0)
                                {
                                    // The view name is built from the voucher type and the year
                                    // id. For example, type 12 in year 3 gives
                                    // "vGST_EInvoice12_3". If the view is missing, the save is
                                    // blocked until the voucher is remapped.
                                    string sViewName = "vGST_EInvoice" + iVouTypeId.ToString() + "_" + iYearID.ToString();

                                    if (!objBLEInvoice.IsEInvoiceViewExists(iCompanyId, sViewName, ref sError))
                                    {
                                        // The voucher is refused on every attempt until a view
                                        // with the name built above exists for the company.
                                        // Nothing else in the e-invoice stage runs first.
                                        FControls.FMessageBox.Show("Please remap voucher in GST Preferences", "GST Invoice log", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        return false;
                                    }

                                    // Only the first mapping row for the type is used. Its iVType
                                    // and section name decide whether the voucher is on the sales
                                    // side, and therefore whether bTran_Exists becomes true.
                                    VoucherMapping vouMap = lstVouMapping.Where(x => x.iVoucherType == iVouTypeId).ToList()[0];
                                    // The IRN state checks apply only to sales-side e-invoice
                                    // sections. Purchase vouchers (iVType 2) and purchase
                                    // credit/debit notes leave bTran_Exists false.
                                    if (vouMap.iVType != 2 && vouMap.sSectionName != "CN-Purchase" && vouMap.sSectionName != "DN-Purchase")
                                    {
                                        // Setting bTran_Exists marks the voucher as an e-invoice
                                        // voucher for the rest of the method. It enables the
                                        // duplicate doc-type check, the second party pass, the
                                        // mapped rate field names, the e-invoice reverse-charge
                                        // rule and the recharge prompt at the end.
                                        bTran_Exists = true;
                                        // sGSTIN gathers one line per missing header field, so
                                        // that all of them appear together in a single message box
                                        // instead of one box per field.
                                        string sGSTIN = string.Empty;

                                        // The header e-invoice fields must all exist before the
                                        // IRN state can be read or written back. The first six are
                                        // required here. EWaybillNo and the cancellation fields
                                        // are only used if present.
                                        List<IDNameTag> lstEInvHeaderFlds = objBLGen.GetFieldsId(iCompanyId, iVouTypeId, "'IRNNumber','QRCode','AckNo','AckDt','EINVReason','EINVCancelDt','EWaybillNo','EWBCancelDt','EWBReason'", (int)FieldType.Header);

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "IRNNumber").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'IRN Number' field not exist in header.\n";
                                        }

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "QRCode").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'QR Code' field not exist in header.\n";
                                        }

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "AckNo").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'Ack No' field not exist in header.\n";
                                        }

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "AckDt").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'Ack Dt' field not exist in header.\n";
                                        }

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "EINVReason").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'EINV Reason' field not exist in header.\n";
                                        }

                                        if (!(lstEInvHeaderFlds.Where(x => x.Tag == "EINVCancelDt").ToList().Count() > 0))
                                        {
                                            sGSTIN += "e-Invoice 'EINV CancelDt' field not exist in header.\n";
                                        }

                                        // A missing required field blocks the save before the IRN
                                        // state is read, because the write-back below needs those
                                        // fields to store the stored IRN, acknowledgement and
                                        // cancellation values.
                                        if (!string.IsNullOrEmpty(sGSTIN))
                                        {
                                            FControls.FMessageBox.Show(sGSTIN, "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            return false;
                                        }

                                        string sCondition = "AND (iBDSIPRE = " + 7 + ")";
                                        // The section details fetched here map e-invoice columns,
                                        // such as Port and CntCode, to voucher fields. They are
                                        // read only by the export port and country checks near the
                                        // end of the e-invoice pass.
                                        lstEInvoice_Mapping = objBLEInvoice.GetEInvoiceSectionDetails(iCompanyId, iVouTypeId, sCondition, ref sError);

                                        // IRN state matters only when an existing voucher is being
                                        // re-saved. A new voucher has no generated record.
                                        if (objTrans.Header.Flags.Editing)
                                        {
                                            // The stored generation record is looked up by
                                            // company, voucher type and the current document
                                            // number. A record whose iId is not above 0 matches
                                            // none of the three branches below, and the save moves
                                            // on to the suspended check.
                                            GenEInvoiceData objExistingIRNData = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVouTypeId, sDocNo, ref sError);

                                            // iStatus 1, 2 and 3 select three separate branches,
                                            // and each needs iGenType > 1. Any other combination
                                            // lets the save continue to the validations.
                                            if (objExistingIRNData.iId > 0 && objExistingIRNData.iStatus == 1 && objExistingIRNData.iGenType > 1)
                                            {
                                                // The old IRN is read from the in-memory header, so
                                                // it reflects what the voucher on screen carries now
                                                // rather than what the database last stored.
                                                string sOldInvoiceIRN = string.Empty;
                                                if (lstEInvHeaderFlds.Where(y => y.Tag == "IRNNumber").ToList().Count() > 0)
                                                {
                                                    // Header extra values are keyed by the field id with
                                                    // 0x04000000 OR-ed in, so the id from GetFieldsId is
                                                    // combined the same way before matching. Every
                                                    // HeaderExtra lookup in this method relies on this.
                                                    var lstOldIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "IRNNumber").ToList()[0].Id | 0x04000000)).ToList();

                                                    if (lstOldIRNValue.Count > 0)
                                                    {
                                                        sOldInvoiceIRN = Convert.ToString(lstOldIRNValue[0].Tag);
                                                    }
                                                }

                                                // An IRN already present on the voucher means the
                                                // header fields are in sync, so only the
                                                // confirmation prompt applies.
                                                if (string.IsNullOrWhiteSpace(sOldInvoiceIRN))
                                                {
                                                    // bOldIRNValid becomes true only after the stored
                                                    // invoice decodes, its JSON parses and its date
                                                    // falls in the current financial year. If it stays
                                                    // false, the write-back and the confirmation prompt
                                                    // are both skipped and the voucher goes on to the
                                                    // validations.
                                                    bool bOldIRNValid = false;
                                                    string existingSignedInvoice = objExistingIRNData.sEInvSignedInvoice;
                                                    // EncryptDecrypt.Decode returns an array for the
                                                    // stored signed invoice, and the JSON response is
                                                    // taken from index 1. An array of one element or
                                                    // fewer leaves bOldIRNValid false.
                                                    string[] strEINVGenResponse = Focus.GSTN.API.EncryptDecrypt.Decode(objExistingIRNData.sEInvSignedInvoice);
                                                    if (strEINVGenResponse.Length > 1)
                                                    {
                                                        string decodedInvoice = strEINVGenResponse[1];
                                                        if (!string.IsNullOrWhiteSpace(decodedInvoice))
                                                        {
                                                            // Parsing happens in two steps. First the outer
                                                            // Signed_eInvoice is read, then its data property,
                                                            // itself a JSON string, is read as eInvoice_Data.
                                                            // Malformed JSON in either step throws, and the
                                                            // catch at the bottom then blocks the save.
                                                            var einvoiceResponseOld = Newtonsoft.Json.JsonConvert.DeserializeObject<Signed_eInvoice>(decodedInvoice);
                                                            var einvoiceDataOld = Newtonsoft.Json.JsonConvert.DeserializeObject<eInvoice_Data>(einvoiceResponseOld.data);
                                                            if (einvoiceDataOld != null && einvoiceDataOld.DocDtls != null)
                                                            {
                                                                // Only the document date comes from the decoded
                                                                // invoice. The IRN, QR code and acknowledgement
                                                                // values written back below come from fields of the
                                                                // stored record itself, not from the decoded JSON.
                                                                string sOldInvoiceDate = einvoiceDataOld.DocDtls.Dt;

                                                                // This computes the April-to-March financial year
                                                                // that contains today's date. For example, on 15
                                                                // February 2024 the month is 2, so year becomes 2023
                                                                // and the range is 01-04-2023 to 31-03-2024. On 10
                                                                // May 2024 the range is 01-04-2024 to 31-03-2025.
                                                                int month = DateTime.Now.Month;
                                                                int year = DateTime.Now.Year;
                                                                if (month <= 3)
                                                                {
                                                                    year = year - 1;
                                                                }
                                                                // The boundary strings are built in dd-MM-yyyy form
                                                                // for StringToDate, and DateToInt turns each one
                                                                // into the same integer scale as the document dates.
                                                                // The range test below is therefore a plain integer
                                                                // comparison.
                                                                string sFinYearStart = "01-04-" + year;
                                                                Date finYearStartDate = objBLDate.StringToDate(sFinYearStart);
                                                                int finYearStart = objBLDate.DateToInt(finYearStartDate);
                                                                string sFinYearEnd = "31-03-" + (year + 1);
                                                                Date finYearEndDate = objBLDate.StringToDate(sFinYearEnd);
                                                                int finYearEnd = objBLDate.DateToInt(finYearEndDate);

                                                                int oldInvoiceDate = 0;

                                                                if (!string.IsNullOrWhiteSpace(sOldInvoiceDate))
                                                                {
                                                                    // Slash dates are rejoined in the order they arrive,
                                                                    // with dashes in place of slashes. Dash dates are
                                                                    // treated as year first and reversed, so
                                                                    // "2023-05-09" becomes "09-05-2023". If the string
                                                                    // has fewer than three parts, indexing [2] throws,
                                                                    // and the catch at the end blocks the save.
                                                                    string[] arrOldInvDt = sOldInvoiceDate.Contains("/") ? sOldInvoiceDate.Split(new string[] { "/" }, StringSplitOptions.None) : sOldInvoiceDate.Split(new string[] { "-" }, StringSplitOptions.None);
                                                                    if (sOldInvoiceDate.Contains("/"))
                                                                    {
                                                                        // The parts of a slash date keep their order, so
                                                                        // "09/05/2023" becomes "09-05-2023". That is the
                                                                        // same dash layout StringToDate receives for the
                                                                        // financial-year bounds.
                                                                        string dDate = arrOldInvDt[0] + "-" + arrOldInvDt[1] + "-" + arrOldInvDt[2];
                                                                        Date docDate = objBLDate.StringToDate(dDate);
                                                                        oldInvoiceDate = objBLDate.DateToInt(docDate);
                                                                    }
                                                                    else
                                                                    {
                                                                        string dDate = arrOldInvDt[2] + "-" + arrOldInvDt[1] + "-" + arrOldInvDt[0];
                                                                        Date docDate = objBLDate.StringToDate(dDate);
                                                                        oldInvoiceDate = objBLDate.DateToInt(docDate);
                                                                    }
                                                                }

                                                                // The stored IRN counts as reusable only when its
                                                                // document date falls inside the current financial
                                                                // year. If the date is empty, oldInvoiceDate stays 0
                                                                // and the IRN is never reused.
                                                                if (oldInvoiceDate >= finYearStart && oldInvoiceDate <= finYearEnd)
                                                                {
                                                                    bOldIRNValid = true;
                                                                }
                                                            }
                                                            // Only a reusable IRN leads to the write-back and
                                                            // the confirmation prompt. When the IRN is not
                                                            // reusable, or the stored data could not be decoded,
                                                            // nothing is written, no prompt appears, and the
                                                            // voucher continues to the validations.
                                                            if (bOldIRNValid)
                                                            {
                                                                // With a blank stored IRN nothing is written back,
                                                                // but the confirmation prompt below still appears,
                                                                // because it sits outside this check.
                                                                if (!string.IsNullOrWhiteSpace(objExistingIRNData.sEInvIRN))
                                                                {
                                                                    // The stored values are written both to the database
                                                                    // fields and to the in-memory HeaderExtra. This
                                                                    // keeps the save that follows from overwriting them
                                                                    // with the empty values on screen.
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "IRNNumber", objExistingIRNData.sEInvIRN, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "QRCode", objExistingIRNData.sEInvSignedQRCode, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "AckNo", objExistingIRNData.sEInvAckNo, ref sError);
                                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "AckDt", objExistingIRNData.sEInvAckDt, ref sError);

                                                                    // The in-memory copy looks up each field's id again
                                                                    // and matches it in HeaderExtra. A field not defined
                                                                    // for the voucher type, or one with no entry yet in
                                                                    // HeaderExtra, is left untouched, so only the
                                                                    // database write reaches it.
                                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "IRNNumber").ToList().Count() > 0)
                                                                    {
                                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "IRNNumber").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstIRNValue.Count > 0)
                                                                        {
                                                                            lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEInvIRN);
                                                                        }
                                                                    }

                                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "QRCode").ToList().Count() > 0)
                                                                    {
                                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "QRCode").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstIRNValue.Count > 0)
                                                                        {
                                                                            lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEInvSignedQRCode);
                                                                        }
                                                                    }

                                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "AckNo").ToList().Count() > 0)
                                                                    {
                                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "AckNo").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstIRNValue.Count > 0)
                                                                        {
                                                                            lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEInvAckNo);
                                                                        }
                                                                    }

                                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "AckDt").ToList().Count() > 0)
                                                                    {
                                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "AckDt").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstIRNValue.Count > 0)
                                                                        {
                                                                            lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEInvAckDt);
                                                                        }
                                                                    }

                                                                    // E-way bill fields are restored only when the
                                                                    // generated record has an e-way bill number. Each
                                                                    // one falls back to an empty string.
                                                                    if (!string.IsNullOrWhiteSpace(objExistingIRNData.sEWayBillNo))
                                                                    {
                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EWaybillNo", string.IsNullOrWhiteSpace(objExistingIRNData.sEWayBillNo) ? "" : objExistingIRNData.sEWayBillNo, ref sError);
                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EWBGenDt", string.IsNullOrWhiteSpace(objExistingIRNData.sEWayBillGenDt) ? "" : objExistingIRNData.sEWayBillGenDt, ref sError);
                                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EWBValiduptoDt", string.IsNullOrWhiteSpace(objExistingIRNData.sEWayBillValiduptoDt) ? "" : objExistingIRNData.sEWayBillValiduptoDt, ref sError);

                                                                        // The e-way bill values are copied into memory by
                                                                        // tag, in the same way, after the three database
                                                                        // writes. A tag that lstEInvHeaderFlds does not
                                                                        // contain leaves its in-memory value untouched.
                                                                        if (lstEInvHeaderFlds.Where(y => y.Tag == "EWaybillNo").ToList().Count() > 0)
                                                                        {
                                                                            var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWaybillNo").ToList()[0].Id | 0x04000000)).ToList();

                                                                            if (lstIRNValue.Count > 0)
                                                                            {
                                                                                lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEWayBillNo);
                                                                            }
                                                                        }

                                                                        if (lstEInvHeaderFlds.Where(y => y.Tag == "EWBGenDt").ToList().Count() > 0)
                                                                        {
                                                                            var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWBGenDt").ToList()[0].Id | 0x04000000)).ToList();

                                                                            if (lstIRNValue.Count > 0)
                                                                            {
                                                                                lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEWayBillGenDt);
                                                                            }
                                                                        }

                                                                        if (lstEInvHeaderFlds.Where(y => y.Tag == "EWBValiduptoDt").ToList().Count() > 0)
                                                                        {
                                                                            var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWBValiduptoDt").ToList()[0].Id | 0x04000000)).ToList();

                                                                            if (lstIRNValue.Count > 0)
                                                                            {
                                                                                lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEWayBillValiduptoDt);
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // Suspended vouchers skip the prompt. They return
                                                                // true further down without running the validations.
                                                                if (!objTrans.Header.Flags.Suspended)
                                                                {
                                                                    // The option index is read after Show returns, so
                                                                    // the user's choice is known before the method
                                                                    // decides. Options are numbered in the order
                                                                    // AddOption was called.
                                                                    FDtlsMessgebox FUI = new FDtlsMessgebox();
                                                                    FUI.AddOption("Yes", "It will continue");
                                                                    FUI.AddOption("No", "Return to screen");
                                                                    FUI.Show("Focus-eInvoice", "IRN already generated for this Invoice. You will be required to make changes in GST Portal manually. Do you want to save changes in Focus?", " Else Select No", false, true);
                                                                    int selOption = FUI.SelectedOption;
                                                                    // Options are indexed in the order they were added.
                                                                    // 0 is "Yes" and continues; any higher value is "No"
                                                                    // and keeps the user on the screen.
                                                                    if (selOption > 0)
                                                                    {
                                                                        return false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // When the voucher already holds an IRN, there is no
                                                    // decoding and no date check. The prompt alone
                                                    // decides, and a suspended voucher passes without
                                                    // seeing it.
                                                    if (!objTrans.Header.Flags.Suspended)
                                                    {
                                                        FDtlsMessgebox FUI = new FDtlsMessgebox();
                                                        FUI.AddOption("Yes", "It will continue");
                                                        FUI.AddOption("No", "Return to screen");
                                                        FUI.Show("Focus-eInvoice", "IRN already generated for this Invoice. You will be required to make changes in GST Portal manually. Do you want to save changes in Focus?", " Else Select No", false, true);
                                                        int selOption = FUI.SelectedOption;
                                                        if (selOption > 0)
                                                        {
                                                            return false;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (objExistingIRNData.iId > 0 && objExistingIRNData.iStatus == 2 && objExistingIRNData.iGenType > 1)
                                            {
                                                string sStateName = string.Empty;
                                                string sNewInvoiceNumber = string.Empty, sOldCancelDate = string.Empty;

                                                // The e-invoice cancel date is read from the
                                                // in-memory header, so a date already on the voucher
                                                // is kept instead of the stored cancel date.
                                                if (lstEInvHeaderFlds.Where(y => y.Tag == "EINVCancelDt").ToList().Count() > 0)
                                                {
                                                    var lstOldCancelDate = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EINVCancelDt").ToList()[0].Id | 0x04000000)).ToList();

                                                    if (lstOldCancelDate.Count > 0)
                                                    {
                                                        sOldCancelDate = Convert.ToString(lstOldCancelDate[0].Tag);
                                                    }
                                                }

                                                // The cancellation reason and date are filled in
                                                // only when the voucher does not already carry a
                                                // cancel date, so an existing date is never
                                                // replaced.
                                                if (string.IsNullOrWhiteSpace(sOldCancelDate))
                                                {
                                                    // The reason is written as a fixed string both to
                                                    // the database and into HeaderExtra, so the stored
                                                    // value and the value on screen stay equal after
                                                    // this step.
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EINVReason", "2", ref sError);
                                                    objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EINVCancelDt", objExistingIRNData.sEInvCancelDate, ref sError);

                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "EINVReason").ToList().Count() > 0)
                                                    {
                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EINVReason").ToList()[0].Id | 0x04000000)).ToList();

                                                        if (lstIRNValue.Count > 0)
                                                        {
                                                            lstIRNValue[0].Tag = "2";
                                                        }
                                                    }

                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "EINVCancelDt").ToList().Count() > 0)
                                                    {
                                                        var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EINVCancelDt").ToList()[0].Id | 0x04000000)).ToList();

                                                        if (lstIRNValue.Count > 0)
                                                        {
                                                            lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEInvCancelDate);
                                                        }
                                                    }
                                                }

                                                // Generation type 3 also carries an e-way bill, so
                                                // its cancellation fields are filled in the same
                                                // way.
                                                if (objExistingIRNData.iGenType == 3)//einv-ewb
                                                {
                                                    string sOldCancelDate1 = string.Empty;

                                                    if (lstEInvHeaderFlds.Where(y => y.Tag == "EWBCancelDt").ToList().Count() > 0)
                                                    {
                                                        var lstOldCancelDate = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWBCancelDt").ToList()[0].Id | 0x04000000)).ToList();

                                                        if (lstOldCancelDate.Count > 0)
                                                        {
                                                            sOldCancelDate1 = Convert.ToString(lstOldCancelDate[0].Tag);
                                                        }
                                                    }

                                                    // As with the e-invoice cancel date, an e-way bill
                                                    // cancel date already on the voucher is left as it
                                                    // is, and the stored e-way bill cancel date is used
                                                    // only when that header value is blank.
                                                    if (string.IsNullOrWhiteSpace(sOldCancelDate1))
                                                    {
                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EWBReason", "7", ref sError);
                                                        objBLGen.UpdateExtraFieldData(iCompanyId, iVouTypeId, sDocNo, "EWBCancelDt", objExistingIRNData.sEWayBillCancelDate, ref sError);

                                                        if (lstEInvHeaderFlds.Where(y => y.Tag == "EWBReason").ToList().Count() > 0)
                                                        {
                                                            var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWBReason").ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstIRNValue.Count > 0)
                                                            {
                                                                lstIRNValue[0].Tag = "7";
                                                            }
                                                        }

                                                        if (lstEInvHeaderFlds.Where(y => y.Tag == "EWBCancelDt").ToList().Count() > 0)
                                                        {
                                                            var lstIRNValue = objTrans.HeaderExtra.Where(x => x.ID == (lstEInvHeaderFlds.Where(y => y.Tag == "EWBCancelDt").ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstIRNValue.Count > 0)
                                                            {
                                                                lstIRNValue[0].Tag = Convert.ToString(objExistingIRNData.sEWayBillCancelDate);
                                                            }
                                                        }
                                                    }
                                                }

                                                // A voucher whose IRN was cancelled can be saved
                                                // only while it stays suspended.
                                                if (!objTrans.Header.Flags.Suspended)
                                                {
                                                    // The cancellation values above are written before
                                                    // this message, so even when the save is refused
                                                    // here they are already stored in the database and
                                                    // present in HeaderExtra.
                                                    FControls.FMessageBox.Show("This Invoice was suspend earlier. As the e-Invoice(IRN) was then cancelled,a new e-Invoice(IRN) can not be created for this voucher. Voucher cannot be saved.", "Focus-eInvoice", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    return false;
                                                }
                                            }
                                            else if (objExistingIRNData.iId > 0 && objExistingIRNData.iStatus == 3 && objExistingIRNData.iGenType > 1)
                                            {
                                                // Unlike status 2, status 3 writes no header values.
                                                // The voucher is refused unless it is suspended, and
                                                // a suspended one goes on to the suspended exit just
                                                // below.
                                                if (!objTrans.Header.Flags.Suspended)
                                                {
                                                    FControls.FMessageBox.Show("This Invoice was deleted earlier. As the e-Invoice(IRN) was then cancelled,a new e-Invoice(IRN) can not be created for this voucher. Voucher cannot be saved.", "Focus-eInvoice", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Suspended vouchers are saved after the e-invoice state handling, with
                        // none of the GST validations below.
                        if (objTrans.Header.Flags.Suspended)
                        {
                            // Returning here skips lstNamepairs_List and every validation, so a
                            // suspended voucher is stored even with an invalid GSTIN, rate or
                            // document number, once it has passed the filing and e-invoice state
                            // checks above.
                            return true;
                        }

                        List<Focus.Common.DataStructs.IdNamePair> lstNamepairs_List = new List<Focus.Common.DataStructs.IdNamePair>();
                        // These pairs copy the first row's tag ids and values. They are later used
                        // to resolve a country master tag for the export country code.
                        for (int n = 0; n < objTrans.BodyData[0].Tags.Count(); n++)
                        {
                            // Only the first row's tags are copied. Both ID and Tag go through
                            // Convert.ToInt32, so a tag value that is not numeric throws here, and
                            // the catch blocks the save.
                            lstNamepairs_List.Add(new IdNamePair()
                            {
                                ID = Convert.ToInt32(objTrans.BodyData[0].Tags[n].ID),
                                Tag = Convert.ToInt32(objTrans.BodyData[0].Tags[n].Tag)
                            });
                        }

                        // Validation runs when GST validations are enabled in preferences, or when
                        // the voucher is e-invoice mapped. If neither applies, the voucher saves
                        // unchecked.
                        if (ISFlag || bTran_Exists)
                        {
                            // strDuplicate ends up holding every distinct message, one per line,
                            // for the dialog text and the log file.
                            string strDuplicate = string.Empty;
                            List<VoucherMapping> lstvoucherssections = new List<VoucherMapping>();
                            BL_General objBLGeneral = new BL_General();
                            // objInvoiceValidation supplies ProductValidation. It is called once
                            // with the product ids of all checked rows joined into one
                            // comma-separated string.
                            InvoiceValidation objInvoiceValidation = new InvoiceValidation();
                            List<GSTFieldsMapping> objGSTFieldMapping = new List<GSTFieldsMapping>();
                            // iState is a scratch value reused for the place of supply, the GSTIN
                            // state and the transaction type. Each use resets it to 0 before
                            // parsing, so a value from one check cannot carry into the next.
                            int iState = 0;
                            // irowindex is shared by the row-collection loops and the rate loop.
                            // The rate loop sets it from each row's stored index, not by counting.
                            int irowindex = 0;

                            // The first row's FATag is used as the selected record of the
                            // multi-entity tag. It is passed to every tag lookup below, and a
                            // value of 0 or less ends the method early with true.
                            int itranNarrIdx = objTrans.BodyData[0].FATag;
                            List<Focus.Common.DataStructs.IdNamePair> lstTransType;
                            List<VoucherMapping> lstMapping;
                            // With a multi-entity tag configured, the company state, turnover and
                            // GSTIN come from the tag selected on the first row instead of from
                            // the preferences.
                            if (objSetting.iTag > 0)
                            {
                                string sMasterTag = string.Empty;
                                string sTag_MasterTable = string.Empty;
                                // The master table name of the multi-entity tag is fetched so that
                                // its last segment can label messages about the tag's GSTIN and
                                // turnover.
                                sTag_MasterTable = objBLGen.GetMasterTableName(iCompanyId, objSetting.iTag, ref sError);
                                // The text after the last underscore becomes the label, so a table
                                // name "abc_Branch" gives "Branch". A name with no underscore
                                // gives LastIndexOf -1, and the whole name is used. An empty name
                                // gives an empty label.
                                string sTagName = sTag_MasterTable.Substring(sTag_MasterTable.LastIndexOf("_") + 1);
                                int iMETagId = 0;

                                // If no tag value is selected on the row, the voucher is saved
                                // without validation after an information message.
                                if (itranNarrIdx > 0)
                                {
                                    // An empty table name skips all tag lookups. sMasterTag then
                                    // stays empty and iStateMasterId stays 0, so the
                                    // GSTIN-mandatory message follows and the later IGST decision
                                    // compares the place of supply with state 0.
                                    if (!string.IsNullOrEmpty(sTag_MasterTable))
                                    {
                                        Decimal dAggregateTurnOverLFY = 0;
                                        Decimal dAggregateTurnOverAprJun = 0;
                                        // The lookup fills sMasterTag with the tag's GSTIN and
                                        // both turnover figures by reference, and returns the
                                        // tag's taxpayer type as iMETagId. The next call reads a
                                        // taxpayer type again, into iTaxpayerType, and that
                                        // replaces the value from preferences.
                                        iMETagId = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objSetting.iTag, itranNarrIdx, ref sMasterTag, ref sError, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
                                        iTaxpayerType = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objSetting.iTag, itranNarrIdx, ref sError);

                                        // The last-year turnover returned here is stored in
                                        // fAggregateTurnOverLFY and later passed to the product
                                        // validation.
                                        if (dAggregateTurnOverLFY <= 0)
                                        {
                                            lst.Add("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory in " + sTagName + ".");
                                        }

                                        // Writing the tag's turnover into objSetting makes
                                        // ProductValidation use the tag's figure rather than the
                                        // company's. The value is stored even when it is zero,
                                        // alongside the mandatory message added just above.
                                        objSetting.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                        // The tag's state master id becomes the supplier state.
                                        // For invoices and export checks it is compared with the
                                        // place of supply to choose IGST or CGST and SGST.
                                        iStateMasterId = objBLGen.GetMEPOSMasterId(iCompanyId, objSetting.iTag, itranNarrIdx, ref sError);
                                    }
                                }
                                else
                                {
                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTVoucherValidation : Multi Enity Tag (" + sTagName + ") is not defined.");
                                    FControls.FMessageBox.Show(" Multi Enity Tag (" + sTagName + ") is not defined.", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                                    return true;
                                }

                                if (string.IsNullOrEmpty(sMasterTag))
                                {
                                    lst.Add("GSTIN is mandatory in " + sTagName + ".");
                                }
                                else
                                {
                                    bool bValidTagGSTIN = true;
                                    // A UIN-type tag is checked with the UIN format. Every other
                                    // type is checked as a GSTIN.
                                    if (iMETagId == (int)TaxPayer_Consts.UIN)
                                    {
                                        if (!objBE.IsValidUIN(sMasterTag))
                                        {
                                            bValidTagGSTIN = false;
                                            lst.Add("GSTIN is not valid in " + sTagName + ".");
                                        }
                                    }
                                    else
                                    {
                                        if (!objBE.IsValidGSTIN(sMasterTag))
                                        {
                                            bValidTagGSTIN = false;
                                            lst.Add("GSTIN is not valid in " + sTagName + ".");
                                        }
                                    }

                                    // The state check runs only on a GSTIN that passed the format
                                    // check, so each tag gets at most one format or state message.
                                    if (bValidTagGSTIN)
                                    {
                                        // ValidateGSTINState_Damanand_Diu takes the document date
                                        // and either a GSTIN or a state id, with the other passed
                                        // as empty or 0. It returns a message prefix, and the
                                        // caller appends where the value came from. An empty
                                        // result means the check passed.
                                        string sTagStateMessage = objBLGen.ValidateGSTINState_Damanand_Diu(idocDate, sMasterTag, 0);
                                        if (!string.IsNullOrEmpty(sTagStateMessage))
                                        {
                                            lst.Add(sTagStateMessage + sTagName);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without a multi-entity tag, the company state comes from
                                // preferences. It is compared with the place of supply to decide
                                // between IGST and CGST/SGST.
                                iStateMasterId = objSetting.iStateName;
                            }

                            // IsIGST is found by field name, not through the field-id lookup used
                            // for most header reads. That is why it needs no entry in strTranFlds.
                            lstTransType = objTrans.HeaderExtra.Where(x => x.Name == "IsIGST").ToList();

                            if (lstTransType.Count > 0)
                            {
                                sTransBusinessType = Convert.ToString(lstTransType[0].Tag);
                                // A non-numeric IsIGST value leaves iIsIGstrefVou at 0.
                                if (int.TryParse(sTransBusinessType, out iIsIGstrefVou))
                                {
                                }
                            }

                            // The section mapping returned here drives the rest of the validation.
                            // If it is null, or has no row for this voucher type, no check below
                            // runs, and lst holds only the messages from the multi-entity tag
                            // step.
                            lstMapping = objBLPref.GetSectionsDataforInvoiceValidation(iCompanyId, ref sError);

                            if (lstMapping != null)
                            {
                                int iVoucherSecMappingCount = lstMapping.Where(x => x.iVoucherType == iVouTypeId).Count();
                                if (iVoucherSecMappingCount > 0)
                                {
                                    // Every matching row is kept, but only lstvoucherssections[0]
                                    // is read from here on. Its iVType, section name and flags
                                    // select which of the checks below apply.
                                    lstvoucherssections = lstMapping.Where(x => x.iVoucherType == iVouTypeId).ToList();

                                    // From here on, the variable holds iVMCount from the first
                                    // mapping row instead of the number of matching rows. A value
                                    // above 1 means the voucher carries several business types.
                                    iVoucherSecMappingCount = lstvoucherssections[0].iVMCount;
                                    // IsExportType on the mapping, not the business type chosen on
                                    // the voucher, is what later forces EXP for multi-type sales
                                    // and restricts export rows to IGST.
                                    bool blnExportTransaction = lstvoucherssections[0].IsExportType;
                                    string sSectionName = lstvoucherssections[0].sSectionName;
                                    // -1 marks that no export type has been read. The value goes
                                    // to TransTypeFieldsCheck unchanged and is compared against
                                    // Export_Type values in the export and buyer rules.
                                    int iExportType = -1;
                                    string sExport_BusinessType = string.Empty;

                                    // Shipping-master GSTIN substitution applies only when
                                    // shipping details are enabled and the preference asks for the
                                    // shipping GSTIN to be validated.
                                    if (objSetting.iShippingDetails == (int)Shippingmaster_Consts.Yes && objSetting.bShipMasterValidateGSTIN)
                                    {
                                        // The shipping master is identified by a tag id from
                                        // preferences. Its table name gives sSegment in the same
                                        // way sTagName was derived, and the same table name is
                                        // passed on when fetching the shipping GSTIN.
                                        int itagId = objSetting.iShipAddIsASeperateMaster;
                                        string stagMasterTable = objBLGen.GetMasterTableName(iCompanyId, itagId, ref sError);
                                        sSegment = stagMasterTable.Substring(stagMasterTable.LastIndexOf("_") + 1);

                                        // If the shipping master is the inventory tag, its value
                                        // is on the row's InvTag. Otherwise it is read from the
                                        // row's tag list, and the last match wins.
                                        int iInventoryTag = objBLGen.GetInventorytag();
                                        if (iInventoryTag != 0 && iInventoryTag == itagId)
                                        {
                                            iFkeyId = objTrans.BodyData[0].InvTag;
                                        }
                                        else
                                        {
                                            // iFkeyId stays 0 when no tag on the first row has the
                                            // shipping master's id. That case is handled by the
                                            // sCode lookup and the iFkeyId test below.
                                            for (int i = 0; i < objTrans.BodyData[0].Tags.Count(); i++)
                                            {
                                                if (Convert.ToInt32(objTrans.BodyData[0].Tags[i].ID) == itagId)
                                                {
                                                    iFkeyId = Convert.ToInt32(objTrans.BodyData[0].Tags[i].Tag);
                                                }

                                            }
                                        }

                                        // The sCode column of the selected shipping record decides
                                        // substitution. When nothing is selected, the lookup is
                                        // still made with id 0, and any result other than NA turns
                                        // substitution on.
                                        string sdefaultFldValue = objBLGen.GetMasterTagFieldValue(iCompanyId, itagId, iFkeyId, "sCode", ref sError);

                                        // A shipping entry coded "NA" turns substitution off, so
                                        // the account's own GSTIN is validated.
                                        if (sdefaultFldValue == "NA")
                                        {
                                            bValidate_DifferenceTCS = false;
                                        }
                                        else
                                        {
                                            bValidate_DifferenceTCS = true;
                                            if (iFkeyId > 0)
                                            {
                                                // When the record is not NA but iFkeyId is 0,
                                                // substitution is on while sShippingGSTIN stays
                                                // empty. The party GSTIN is then checked as empty
                                                // for sales-side sections.
                                                sShippingGSTIN = objBLGen.GetShippingMaster_GSTIN(stagMasterTable, iFkeyId);
                                            }
                                        }
                                    }

                                    // This list collects the mapped bill and bill-of-entry
                                    // parameters for purchase invoices only. The mandatory-bill
                                    // checks before the row section iterate over it and read each
                                    // parameter's column and label.
                                    List<GSTFieldsMapping> lstBillFieldMapping = new List<GSTFieldsMapping>();

                                    // These are the header fields this method may read. Bill
                                    // fields and voucher-level GSTIN fields are appended below,
                                    // before the single GetFieldsId call.
                                    string strTranFlds = "'ex_tp','PlaceofSupply','sbnum','sbpcode','inum','idt','val','BusinessTypes','SupplyNoteType','TransactionType'";

                                    // Vendor name, GSTIN and GSTIN state join the list only when
                                    // the mapping takes the party GSTIN from the voucher. For
                                    // other mappings those fields are never looked up, and their
                                    // checks are skipped.
                                    if (lstvoucherssections[0].bValidateGSTINfromVoucher)
                                    {
                                        strTranFlds += ",'VendorName','GSTIN','GSTINState'";
                                    }


                                    // Mapping and field preparation runs only for iVType 4 or
                                    // lower. Higher types keep an empty objGSTFieldMapping, skip
                                    // the early return for a missing mapping, and fall back to
                                    // parameter names for the rate fields.
                                    if (lstvoucherssections[0].iVType <= 4)
                                    {
                                        sSectionName = lstvoucherssections[0].sSectionName;
                                        if (lstvoucherssections[0].iVType == 1 || lstvoucherssections[0].iVType == 2)//sales/purchase invoice
                                        {
                                            // A business type of 0 from the voucher setup means
                                            // the section name may come from the voucher's
                                            // BusinessTypes header field, when that field exists.
                                            int iBusinessType = objBLPref.GetBusinessTypeFrom(iCompanyId, iVouTypeId, ref sError);
                                            if (iBusinessType == 0)
                                            {
                                                if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVouTypeId, "BusinessTypes", (int)FieldType.Header, ref sError))
                                                {
                                                    string strTransBusinessType = objBLGen.GetBusinessType(iVouTypeId, iVouheaderId, ref sError);
                                                    if (!string.IsNullOrEmpty(strTransBusinessType))
                                                    {
                                                        sSectionName = strTransBusinessType;
                                                    }
                                                }
                                            }
                                            // The GST field mapping for the voucher type and the
                                            // chosen section supplies both the row rate field
                                            // names (crt, srt, irt, csrt) and the bill parameters,
                                            // each picked later by sParameterName.
                                            objGSTFieldMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVouTypeId, sSectionName, string.Empty, ref sError, 0);

                                            // iVoucherSecMappingCount already holds iVMCount from
                                            // the first mapping row. Only when that is above 1
                                            // does an import section borrow the B2B rate names.
                                            if (iVoucherSecMappingCount > 1)
                                            {
                                                // Import vouchers that carry several business types
                                                // also pull the CGST/SGST rate mapping from B2B, so
                                                // the row rate columns can be found.
                                                if (sSectionName == "IMP")
                                                {
                                                    List<GSTFieldsMapping> objGSTFieldMapping_B2B = objBLPref.GetVoucherMappingDatabyVtBt(iVouTypeId, "B2B", string.Empty, ref sError, 0);
                                                    // Only the crt and srt rows of the B2B mapping are
                                                    // appended. IGST and cess keep whatever the IMP
                                                    // mapping supplies, while CGST and SGST gain field
                                                    // names the rows can be matched against.
                                                    objGSTFieldMapping_B2B = objGSTFieldMapping_B2B.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt").ToList();
                                                    objGSTFieldMapping = objGSTFieldMapping.Concat(objGSTFieldMapping_B2B).ToList();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            objGSTFieldMapping = objBLPref.GetVoucherMappingDatabyVtBt(iVouTypeId, string.Empty, string.Empty, ref sError, 0);
                                        }

                                        if (objGSTFieldMapping.Count > 0)
                                        {
                                            // This list holds the five bill and bill-of-entry
                                            // parameters. A ToList result is never null, so the
                                            // work below depends on the purchase-invoice test and
                                            // the per-parameter matches.
                                            List<GSTFieldsMapping> lstGstRateFlds = objGSTFieldMapping.Where(x => x.sParameterName == "BillNo" || x.sParameterName == "BillDate" || x.sParameterName == "BillofEntryNumber" || x.sParameterName == "BillofEntryDate" || x.sParameterName == "BillofEntryValue").ToList();

                                            if (lstGstRateFlds != null)
                                            {
                                                // Bill and bill-of-entry fields are added only for
                                                // purchase invoices, and only when a column is
                                                // mapped.
                                                if (lstvoucherssections[0].iVType == 2)
                                                {
                                                    // The fixed array sets the order in which bill
                                                    // columns are appended and later checked, whatever
                                                    // order the mapping list has. A parameter that is
                                                    // not mapped is simply skipped.
                                                    string[] arrFields = new string[] { "BillNo", "BillDate", "BillofEntryNumber", "BillofEntryDate", "BillofEntryValue" };
                                                    foreach (string Billparam in arrFields)
                                                    {
                                                        if (lstGstRateFlds.Where(x => x.sParameterName == Billparam).Count() > 0)
                                                        {
                                                            GSTFieldsMapping objBill = lstGstRateFlds.Where(x => x.sParameterName == Billparam).ToList()[0];
                                                            // sColumn holds the header tag of the bill field. A
                                                            // blank column means the parameter is not mapped, so
                                                            // it is neither fetched nor checked.
                                                            if (!string.IsNullOrEmpty(objBill.sColumn.Trim()))
                                                            {
                                                                // Each mapped column is appended in the same quoted
                                                                // form as the fixed list, so a column named X adds
                                                                // ",'X'" and its id comes back from the single
                                                                // GetFieldsId call below.
                                                                strTranFlds += ",'" + objBill.sColumn.Trim() + "'";
                                                                lstBillFieldMapping.Add(objBill);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without any GST field mapping, the voucher is saved
                                            // unvalidated and only a log line is written.
                                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTVoucherValidation : GST rate fields are not mapped in voucher mapping level.");
                                            // This early return happens before the document
                                            // number, date and party checks. An invoice or note
                                            // type with no field mapping therefore skips all of
                                            // them, and any messages already in lst from the
                                            // multi-entity tag step are dropped.
                                            return true;
                                        }
                                    }

                                    // The document number and date checks sit outside the iVType
                                    // test above, so they run for every mapped voucher type,
                                    // including types above 4.
                                    if (!objBE.IsValidVoucherNo(objTrans.Header.DocNo))
                                    {
                                        lst.Add("Document Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters.");
                                    }

                                    DateTime ToDate = DateTime.Now;
                                    // Today's date is built as dd/MM/yyyy with zero-padding (5
                                    // March 2024 gives "05/03/2024"), so it converts the same way
                                    // as document dates.
                                    string TodayDate = (ToDate.Day.ToString().Length != 1 ? ToDate.Day.ToString() : "0" + ToDate.Day.ToString()) + "/" + (ToDate.Month.ToString().Length != 1 ? ToDate.Month.ToString() : "0" + ToDate.Month.ToString()) + "/" + ToDate.Year;
                                    // A document dated today gives the same integer as todaysDate
                                    // and passes. Only later dates add the message.
                                    int todaysDate = objBLDate.DateToInt(objBLDate.StringToDate(TodayDate));
                                    if (idocDate > todaysDate)
                                    {
                                        lst.Add("The document date should not be future date");
                                    }

                                    if (bTran_Exists)
                                    {
                                        // The lookup uses only the company and the document
                                        // number, so records of other voucher types that share the
                                        // number count too, as long as their doc type matches.
                                        List<string> lstDocType = objBLEInvoice.GetEInvoiceDocType(iCompanyId, sDocNo, ref sError);

                                        if (lstDocType != null && lstDocType.Count > 0)
                                        {
                                            // The doc type to look for follows the section: credit
                                            // notes use CRN, debit notes use DBN, and everything
                                            // else uses INV.
                                            string sVoucherDocType = "INV";
                                            // The doc type follows the mapped section, not the
                                            // business type chosen on the voucher. A multi-type
                                            // sales invoice therefore always looks for INV
                                            // records.
                                            if (lstvoucherssections[0].sSectionName == "CN-Sales")
                                            {
                                                sVoucherDocType = "CRN";
                                            }
                                            else if (lstvoucherssections[0].sSectionName == "DN-Sales")
                                            {
                                                sVoucherDocType = "DBN";
                                            }
                                            // The save is blocked only when more than one record
                                            // of the same doc type exists for this number.
                                            if (lstDocType.Where(x => x == sVoucherDocType).Count() > 1)
                                            {
                                                FControls.FMessageBox.Show("e-Invoice already generated for this Voucher No.", "Focus-eInvoice", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                return false;
                                            }
                                        }
                                    }

                                    // One call fetches the ids of every header tag needed below.
                                    // All later header reads go through lstHeaderFlds, so a tag
                                    // missing from strTranFlds is never found, even if the voucher
                                    // has that field.
                                    List<IDNameTag> lstHeaderFlds = objBLGen.GetFieldsId(iCompanyId, iVouTypeId, strTranFlds, (int)FieldType.Header);

                                    // Refund vouchers do not need a place of supply.
                                    if (lstvoucherssections[0].sSectionName != "Refund Voucher")
                                    {
                                        if (lstHeaderFlds.Where(y => y.Tag == "PlaceofSupply").ToList().Count() > 0)
                                        {
                                            // The place of supply holds a state master id as text
                                            // in Tag. It is matched through the field id combined
                                            // with 0x04000000, like the other header reads.
                                            List<IdNamePair> lstPOS = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "PlaceofSupply").ToList()[0].Id | 0x04000000)).ToList();

                                            if (lstPOS.Count > 0)
                                            {
                                                iState = 0;
                                                string sPOSFldValue = Convert.ToString(lstPOS[0].Tag);
                                                // Text that does not parse leaves iState at 0,
                                                // because TryParse assigns its out argument even on
                                                // failure. That value is reported as not selected.
                                                if (int.TryParse(sPOSFldValue, out iState))
                                                {
                                                }
                                                if (!(iState > 0))
                                                {
                                                    lst.Add("Place of Supply is not selected.");
                                                }
                                                else
                                                {
                                                    // The place-of-supply state is kept in iTranFatag.
                                                    // It is compared with the company state to decide
                                                    // whether rows must use IGST.
                                                    iTranFatag = iState;
                                                    // A place of supply that parses still goes through
                                                    // the state rule with the document date. The message
                                                    // is suffixed with the field name so it can be told
                                                    // apart from the GSTIN state message.
                                                    string sValidateVoucherStateMessage = objBLGen.ValidateGSTINState_Damanand_Diu(idocDate, string.Empty, iState);
                                                    if (!string.IsNullOrEmpty(sValidateVoucherStateMessage))
                                                    {
                                                        lst.Add(sValidateVoucherStateMessage + "in Place of Supply field");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lst.Add("Place of Supply field is not exist in header.");
                                        }
                                    }

                                    // These checks apply only when the party GSTIN is entered on
                                    // the voucher instead of being taken from the account.
                                    if (lstvoucherssections[0].bValidateGSTINfromVoucher)
                                    {
                                        // Vendor name, GSTIN and GSTIN state are each checked for
                                        // a missing field and for an empty value. A field that
                                        // exists but has no entry in HeaderExtra adds no message
                                        // at all.
                                        if (lstHeaderFlds.Where(y => y.Tag == "VendorName").ToList().Count() > 0)
                                        {
                                            var lstVendor = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "VendorName").ToList()[0].Id | 0x04000000)).ToList();

                                            if (lstVendor.Count > 0)
                                            {
                                                iState = 0;
                                                string sVendorName = Convert.ToString(lstVendor[0].Tag);
                                                if (string.IsNullOrWhiteSpace(sVendorName))
                                                {
                                                    lst.Add("Vendor Name is mandatory.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lst.Add("Vendor Name field is not exist in header.");
                                        }

                                        if (lstHeaderFlds.Where(y => y.Tag == "GSTIN").ToList().Count() > 0)
                                        {
                                            var lstGSTINValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "GSTIN").ToList()[0].Id | 0x04000000)).ToList();

                                            if (lstGSTINValue.Count > 0)
                                            {
                                                iState = 0;
                                                // The voucher GSTIN is stored before it is checked,
                                                // so even an invalid value replaces the account
                                                // GSTIN later, and the party rules then report on it
                                                // again under the "Voucher level" name.
                                                sTranGSTIN = Convert.ToString(lstGSTINValue[0].Tag);
                                                if (string.IsNullOrWhiteSpace(sTranGSTIN))
                                                {
                                                    lst.Add("GSTIN can not be empty");
                                                }
                                                else if (!objBE.IsValidGSTIN(sTranGSTIN.Trim()))
                                                {
                                                    lst.Add("GSTIN " + sTranGSTIN + " is not valid.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lst.Add("GSTIN field is not exist in header.");
                                        }

                                        if (lstHeaderFlds.Where(y => y.Tag == "GSTINState").ToList().Count() > 0)
                                        {
                                            var lstState = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "GSTINState").ToList()[0].Id | 0x04000000)).ToList();

                                            if (lstState.Count > 0)
                                            {
                                                iState = 0;
                                                string sGSTINState = Convert.ToString(lstState[0].Tag);
                                                if (int.TryParse(sGSTINState, out iState))
                                                {
                                                }
                                                if (!(iState > 0))
                                                {
                                                    lst.Add("GSTIN State is not selected.");
                                                }
                                                else
                                                {
                                                    // The GSTIN state goes through the same state rule
                                                    // as the place of supply. A state id that parses but
                                                    // fails the rule adds a message ending in the field
                                                    // name.
                                                    string sValidateVoucherStateMessage = objBLGen.ValidateGSTINState_Damanand_Diu(idocDate, string.Empty, iState);
                                                    if (!string.IsNullOrEmpty(sValidateVoucherStateMessage))
                                                    {
                                                        lst.Add(sValidateVoucherStateMessage + "in GSTIN State field");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lst.Add("GSTINState is not exist in header.");
                                        }
                                    }

                                    if (ISFlag)
                                    {
                                        // Party checks cover iVType 1 to 6. Types 7 and 8 check
                                        // only the account type.
                                        if (lstvoucherssections[0].iVType <= 6)
                                        {
                                            // The party account is the first row's Book. A value
                                            // of 0 or less skips every party check in this pass,
                                            // and also the account-state part of the note IGST
                                            // decision.
                                            int iTranBookId = objTrans.BodyData[0].Book;
                                            if (iTranBookId > 0)
                                            {
                                                // The account is fetched here for the general pass.
                                                // The e-invoice pass fetches it again and makes its
                                                // own substitutions on the new object.
                                                objAccDtls = objBLGeneral.GetAccountMasterDetails(iTranBookId, ref sError);
                                                string sAccountLbl = "in Account Master";

                                                // On purchase-side B2B and purchase notes with a
                                                // voucher-level GSTIN, the voucher's GSTIN replaces
                                                // the account's for every check below.
                                                if (lstvoucherssections[0].iVType != 1 && lstvoucherssections[0].iVType != 3 && lstvoucherssections[0].bValidateGSTINfromVoucher && (lstvoucherssections[0].sSectionName.ToString() == "CN-Purchase" || lstvoucherssections[0].sSectionName.ToString() == "DN-Purchase" || lstvoucherssections[0].sSectionName.ToString() == "B2B"))
                                                {
                                                    //append gstin and name from voucher
                                                    objAccDtls.GSTIN = sTranGSTIN;
                                                    objAccDtls.Name = "Voucher level";
                                                    sAccountLbl = "in voucher level";
                                                }

                                                // The shipping-tag GSTIN is applied after the
                                                // voucher-level one, so it wins if both conditions
                                                // hold.
                                                if (lstvoucherssections[0].iVType != 2 && lstvoucherssections[0].iVType != 4 && bValidate_DifferenceTCS && (lstvoucherssections[0].sSectionName.ToString() == "CN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "DN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "B2B" || lstvoucherssections[0].sSectionName.ToString() == "B2C" || lstvoucherssections[0].sSectionName.ToString() == "EXP"))
                                                {
                                                    objAccDtls.GSTIN = sShippingGSTIN;
                                                    objAccDtls.Name = "Shipping Tag (" + sSegment + ")";
                                                    sAccountLbl = "in Shipping details tag.";
                                                }

                                                // The state rule runs on the GSTIN after
                                                // substitution, and sAccountLbl in the message names
                                                // where that GSTIN came from: the account, the
                                                // voucher or the shipping tag.
                                                string sAccStateMessage = objBLGen.ValidateGSTINState_Damanand_Diu(idocDate, objAccDtls.GSTIN, 0);
                                                if (!string.IsNullOrEmpty(sAccStateMessage))
                                                {
                                                    lst.Add(sAccStateMessage + sAccountLbl);
                                                }

                                                if (objAccDtls != null)
                                                {
                                                    // Sales and purchase invoices, iVType 1 and 2, check
                                                    // the account type and then apply GSTIN rules for
                                                    // the resolved business type. Notes and import ITC,
                                                    // iVType 3 to 6, use the lighter rule further down.
                                                    if (lstvoucherssections[0].iVType <= 2)
                                                    {
                                                        // Only these account types may carry a GST party.
                                                        // Any other type adds the account type message.
                                                        if (objAccDtls.iAccountType == 1 || objAccDtls.iAccountType == 5
                                                            || objAccDtls.iAccountType == 6 || objAccDtls.iAccountType == 7)
                                                        {
                                                            // Several business types mean the section has to be
                                                            // resolved for this voucher before the GSTIN rule
                                                            // can be chosen. With a single type, the mapped
                                                            // section decides directly in the else branch.
                                                            if (iVoucherSecMappingCount > 1)
                                                            {
                                                                int iBusinessTypeValue = 0;
                                                                string sSECFldValue = string.Empty;

                                                                // A bBTypeselection of 0 means the business type is
                                                                // read from the voucher header when that field
                                                                // exists. Otherwise the account's business type is
                                                                // used.
                                                                if (Convert.ToInt32(lstvoucherssections[0].bBTypeselection) == 0)
                                                                {
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "BusinessTypes").ToList().Count() > 0)
                                                                    {
                                                                        var lstBusinessTypes = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "BusinessTypes").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstBusinessTypes.Count > 0)
                                                                        {
                                                                            sSectionName = Convert.ToString(lstBusinessTypes[0].Tag);
                                                                            // Text that does not parse leaves iBusinessTypeValue
                                                                            // at 0, so it is treated as B2B. A numeric value
                                                                            // outside 0 to 3 keeps the digits themselves as the
                                                                            // section name, which matches none of the rules
                                                                            // below.
                                                                            if (int.TryParse(sSectionName, out iBusinessTypeValue))
                                                                            {
                                                                            }

                                                                            // The header stores business type as 0 to 3 for B2B,
                                                                            // B2C, EXP and IMP. Any other value leaves the raw
                                                                            // text as the section name.
                                                                            if (iBusinessTypeValue == 0)//B2B
                                                                            {
                                                                                sSectionName = "B2B";
                                                                            }
                                                                            else if (iBusinessTypeValue == 1)//B2C
                                                                            {
                                                                                sSectionName = "B2C";
                                                                            }
                                                                            else if (iBusinessTypeValue == 2)//EXP
                                                                            {
                                                                                sSectionName = "EXP";
                                                                            }
                                                                            else if (iBusinessTypeValue == 3)//IMP
                                                                            {
                                                                                sSectionName = "IMP";
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Without a BusinessTypes header field, the account
                                                                        // master's business type decides the section, just
                                                                        // as when bBTypeselection is not 0.
                                                                        sSectionName = objAccDtls.BusinessType;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    sSectionName = objAccDtls.BusinessType;
                                                                }


                                                                // sSECFldValue keeps the buyer's business type
                                                                // before export forcing, so the WPAYOLD rules below
                                                                // can still see it.
                                                                sSECFldValue = sSectionName;

                                                                // For multi-type sales whose resolved type is B2B,
                                                                // the shipping GSTIN is applied again, and Name
                                                                // becomes the bare segment. Messages then name the
                                                                // segment without the "Shipping Tag" wording.
                                                                if (lstvoucherssections[0].iVType != 2 && !(lstvoucherssections[0].iVType == 4) && bValidate_DifferenceTCS && ((lstvoucherssections[0].sSectionName.ToString() == "CN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "DN-Sales" || sSectionName == "B2B")))
                                                                {
                                                                    objAccDtls.GSTIN = sShippingGSTIN;
                                                                    objAccDtls.Name = sSegment;
                                                                }
                                                                // An export-type sales voucher is always validated
                                                                // as EXP, whatever the buyer's business type.
                                                                if (lstvoucherssections[0].iVType == 1 && blnExportTransaction)
                                                                {
                                                                    sSectionName = "EXP";
                                                                    sExport_BusinessType = "EXP";
                                                                }

                                                                // The rules depend on the resolved section. B2B
                                                                // needs a valid GSTIN or UIN, B2C needs an empty
                                                                // GSTIN, EXP depends on the export type, and IMP
                                                                // depends on whether the party is an SEZ unit or
                                                                // developer.
                                                                if (sSectionName == "B2B")
                                                                {
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                        }
                                                                        else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                        }
                                                                        else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                        }
                                                                    }
                                                                }
                                                                else if (sSectionName == "B2C")
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                    }
                                                                }
                                                                else if (sSectionName == "EXP")
                                                                {
                                                                    // The export type comes from the ex_tp header field.
                                                                    // Without that field, only the "not exist" message
                                                                    // is added, and none of the export rules run.
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        var lstExportTypeValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstExportTypeValue.Count > 0)
                                                                        {
                                                                            string strExportTypeValue = Convert.ToString(lstExportTypeValue[0].Tag);
                                                                            // TryParse always assigns its out argument, so text
                                                                            // that does not parse sets iExportType to 0. -1
                                                                            // remains only when HeaderExtra has no entry for
                                                                            // ex_tp.
                                                                            if (int.TryParse(strExportTypeValue, out iExportType))
                                                                            {
                                                                            }
                                                                        }

                                                                        // Deemed export (DBK) requires a B2B customer who is
                                                                        // a normal or casual taxpayer.
                                                                        if (iExportType == (int)Export_Type.DBK)
                                                                        {
                                                                            if (!(objAccDtls.BusinessType == "B2B" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.NormalTaxPayer || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.CasualTaxpayer)))
                                                                            {
                                                                                lst.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                        {
                                                                            // SEZ with or without payment needs an SEZ unit or
                                                                            // developer as the party. The test reads
                                                                            // TypeofTaxpayer, which the GSTIN and Name
                                                                            // substitutions above leave unchanged.
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                            {
                                                                                lst.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer))
                                                                            {
                                                                                lst.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }

                                                                        // WPAYOLD for a buyer that is not B2B requires an
                                                                        // empty GSTIN. Types not matched by the branches
                                                                        // here need a valid GSTIN or UIN.
                                                                        if (iExportType == (int)Export_Type.WPAYOLD && sSECFldValue != "B2B")
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add("GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Reaching this branch means the export type needs a
                                                                            // party GSTIN. bAccExportValidate, set here for the
                                                                            // SEZ types, also makes Claim Refund mandatory in
                                                                            // the export sales checks further down.
                                                                            if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                            {
                                                                                bAccExportValidate = true;
                                                                            }
                                                                            if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                                }
                                                                                else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                                }
                                                                                else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                        }

                                                                        // For WPAYOLD the section falls back to the buyer's
                                                                        // own B2B or B2C type, so the later tax-rate and
                                                                        // port-code rules treat it as domestic.
                                                                        if (iExportType == (int)Export_Type.WPAYOLD && (sSECFldValue == "B2B" || sSECFldValue == "B2C"))
                                                                        {
                                                                            sSectionName = sSECFldValue;
                                                                            sExport_BusinessType = sSECFldValue;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add("Export Type field is not exist in header.");
                                                                    }
                                                                }
                                                                else if (sSectionName == "IMP")
                                                                {
                                                                    // Importers that are not SEZ units or developers
                                                                    // must have no GSTIN. The SEZ case, which needs one,
                                                                    // is checked separately just below.
                                                                    if (objAccDtls.TypeofTaxpayer != (int)TaxPayer_Consts.SEZUnit && objAccDtls.TypeofTaxpayer != (int)TaxPayer_Consts.SEZDeveloper)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                        }
                                                                    }
                                                                }

                                                                // For IMP, SEZ units and developers must have a
                                                                // GSTIN. Other taxpayer types must leave it empty,
                                                                // as checked above.
                                                                if (sSectionName == "IMP" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                    }
                                                                    else
                                                                    {
                                                                        if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                        {
                                                                            if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // With a single business type, the mapped section
                                                                // name decides both the checks and
                                                                // sExport_BusinessType.
                                                                sExport_BusinessType = lstvoucherssections[0].sSectionName;

                                                                // With a single business type, the EXP rules are the
                                                                // same as in the multi-type branch except for
                                                                // WPAYOLD. Here no buyer type is known, so the
                                                                // section is never moved back to B2B or B2C.
                                                                if (lstvoucherssections[0].sSectionName == "EXP")
                                                                {
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        var lstExportTypeValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstExportTypeValue.Count > 0)
                                                                        {
                                                                            string strExportTypeValue = Convert.ToString(lstExportTypeValue[0].Tag);
                                                                            if (int.TryParse(strExportTypeValue, out iExportType))
                                                                            {
                                                                            }
                                                                        }

                                                                        if (iExportType == (int)Export_Type.DBK)
                                                                        {
                                                                            if (!(objAccDtls.BusinessType == "B2B" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.NormalTaxPayer || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.CasualTaxpayer)))
                                                                            {
                                                                                lst.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                            {
                                                                                lst.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer))
                                                                            {
                                                                                lst.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }

                                                                        // When the export type field is empty or unparsed,
                                                                        // iExportType stays -1 and falls into this branch.
                                                                        if (iExportType <= (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                            {
                                                                                bAccExportValidate = true;
                                                                            }
                                                                            if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                                }
                                                                                else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                                }
                                                                                else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add("Export Type field is not exist in header.");
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "IMP")
                                                                {
                                                                    // For a single-type import mapping, SEZ parties need
                                                                    // a GSTIN in valid form, and all other parties must
                                                                    // leave it empty.
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                        }
                                                                        else
                                                                        {
                                                                            if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                            {
                                                                                if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "B2B")
                                                                {
                                                                    // For B2B with the GSTIN taken from the voucher, the
                                                                    // GSTIN was already checked with the header fields.
                                                                    if (!lstvoucherssections[0].bValidateGSTINfromVoucher)
                                                                    {
                                                                        if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                        {
                                                                            if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                            }
                                                                            else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                            }
                                                                            else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "B2C")
                                                                {
                                                                    // A B2C party must have no GSTIN. Values made only
                                                                    // of whitespace count as empty, because the check
                                                                    // applies Trim and then IsNullOrWhiteSpace.
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Any other account type adds this message and skips
                                                            // every GSTIN rule for the business type, so at most
                                                            // one message comes from this account in this
                                                            // branch.
                                                            lst.Add("Account Type must be Customer,Vendor,Customer/Vendor or Cash.");
                                                        }
                                                    }
                                                    else if (lstvoucherssections[0].iVType == 3 || lstvoucherssections[0].iVType == 4 || lstvoucherssections[0].iVType == 5 || lstvoucherssections[0].iVType == 6)//part of vendor can be deselect from credit/debit note for import voucher
                                                    {
                                                        // Notes and import ITC check only accounts of type
                                                        // 5, 6 or 7 that have a B2B business type. Account
                                                        // type 1, which invoices allow, gets no GSTIN check
                                                        // here, and neither does a non-B2B party.
                                                        if (objAccDtls != null)
                                                        {
                                                            // For notes and import ITC, only customer, vendor or
                                                            // mixed accounts of B2B type are checked. Other
                                                            // accounts pass silently.
                                                            if (objAccDtls.iAccountType == 5 || objAccDtls.iAccountType == 6 || objAccDtls.iAccountType == 7)
                                                            {
                                                                if (objAccDtls.BusinessType == "B2B")
                                                                {
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " - GSTIN can not be empty.");
                                                                        }
                                                                        else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " - GSTIN can not be empty.");
                                                                        }
                                                                        else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid.");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (lstvoucherssections[0].iVType == 7 || lstvoucherssections[0].iVType == 8)
                                                    {
                                                        // Types 7 and 8 check only the account type. Unlike
                                                        // invoices, account type 1 is rejected here, and no
                                                        // GSTIN rule runs.
                                                        if (objAccDtls.iAccountType != 5 && objAccDtls.iAccountType != 6 && objAccDtls.iAccountType != 7)
                                                        {
                                                            lst.Add("Account Type must be Customer,Vendor,Customer/Vendor or Cash.");
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (lstvoucherssections[0].iVType == 3 || lstvoucherssections[0].iVType == 4)//debit/Credit note
                                        {
                                            // Debit and credit notes take their IGST flag from the
                                            // referenced invoice number in the "inum" field. An
                                            // empty reference is still passed on.
                                            int iTransTypeId = objBLGen.getFieldId(iCompanyId, iVouTypeId, "inum", (int)FieldType.Header);
                                            int iTransTypeId_Original = iTransTypeId;
                                            iTransTypeId = iTransTypeId | 0x04000000;
                                            string strVouNo = string.Empty;

                                            // The first HeaderExtra entry with the combined id
                                            // supplies the referenced invoice number. The loop
                                            // stops there, and with no match strVouNo stays empty.
                                            for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                                            {
                                                if (objTrans.HeaderExtra[i].ID == iTransTypeId)
                                                {
                                                    strVouNo = Convert.ToString(objTrans.HeaderExtra[i].Tag);
                                                    break;
                                                }
                                            }

                                            iIsIGstrefVou = objBLPref.GetInvoiceIsIGSTValue(iCompanyId, strVouNo);
                                        }

                                        // These checks need ISFlag and a sales invoice whose
                                        // mapping is marked as export. The second port check near
                                        // the end of the e-invoice pass covers e-invoice vouchers
                                        // through the mapped Port column.
                                        if (lstvoucherssections[0].iVType == 1 && lstvoucherssections[0].IsExportType)//sales invoice
                                        {
                                            if (lstHeaderFlds.Where(y => y.Tag == "sbnum").ToList().Count() > 0)
                                            {
                                                List<IdNamePair> lstSBNo = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "sbnum").ToList()[0].Id | 0x04000000)).ToList();

                                                if (lstSBNo.Count > 0)
                                                {
                                                    // Convert.ToString turns a null Tag into an empty
                                                    // string, so the Trim calls below do not fail on a
                                                    // missing value.
                                                    string strSBNo = Convert.ToString(lstSBNo[0].Tag);

                                                    if (!string.IsNullOrWhiteSpace(strSBNo.Trim()))
                                                    {
                                                        // Shipping bill numbers must be 3 to 7 characters
                                                        // long once trimmed. An empty value is allowed.
                                                        if (strSBNo.Trim().Length < 3 || strSBNo.Trim().Length > 7)
                                                        {
                                                            lst.Add("Shipping Bill No length min 3 and max 7 characters.");
                                                        }
                                                        else if (!objBE.IsValidShippingBillNo(strSBNo.Trim()))
                                                        {
                                                            lst.Add("Shipping BillNo is not valid.");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lst.Add("Shipping Bill No field is not exist in header.");
                                            }

                                            if (lstHeaderFlds.Where(y => y.Tag == "sbpcode").ToList().Count() > 0)
                                            {
                                                List<IdNamePair> lstPortCode = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "sbpcode").ToList()[0].Id | 0x04000000)).ToList();

                                                if (lstPortCode.Count > 0)
                                                {
                                                    string strPortCode = Convert.ToString(lstPortCode[0].Tag);
                                                    // Port code checks are skipped for an empty value.
                                                    // Each code gets at most one message, because
                                                    // length, format and existence are tested in that
                                                    // order and the first failure stops the chain.
                                                    if (!string.IsNullOrWhiteSpace(strPortCode.Trim()))
                                                    {
                                                        // Port codes longer than 6 characters are rejected
                                                        // before the format check and the company lookup.
                                                        if (strPortCode.Trim().Length > 6)
                                                        {
                                                            lst.Add("Port code length must be below 6 characters.");
                                                        }
                                                        else if (!objBE.IsValidPortCode(strPortCode.Trim()))
                                                        {
                                                            lst.Add("Port Code is not valid.");
                                                        }
                                                        else
                                                        {
                                                            // The existence lookup runs only for a code of six
                                                            // characters or fewer that passed the format check,
                                                            // so the company's port list is queried only for
                                                            // values that could be valid.
                                                            if (!objBLGen.IsPortCodeExists(iCompanyId, strPortCode.Trim()))
                                                            {
                                                                lst.Add("Port Code(" + strPortCode.Trim() + ") not exists.");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lst.Add("Port code field is not exist in header.");
                                            }

                                            // The claim-refund choice is required only for SEZ
                                            // with or without payment (LUTBOND/LUTBONDNOPAY). Its
                                            // value must parse to a number above zero.
                                            if (bAccExportValidate)
                                            {
                                                string strClaimRefund = string.Empty;
                                                int iClaimRefund = 0;
                                                // Claim Refund is found by field name, like IsIGST,
                                                // not through lstHeaderFlds, so it needs no entry in
                                                // strTranFlds.
                                                var lstClaimRefund = objTrans.HeaderExtra.Where(x => x.Name == "ClaimRefund").ToList();
                                                if (lstClaimRefund.Count > 0)
                                                {
                                                    strClaimRefund = Convert.ToString(lstClaimRefund[0].Tag);
                                                    if (int.TryParse(strClaimRefund, out iClaimRefund))
                                                    {
                                                    }
                                                    // Text that does not parse sets iClaimRefund to 0,
                                                    // which is reported the same way as an explicit 0.
                                                    if (!(iClaimRefund > 0))
                                                    {
                                                        lst.Add("Claim Refund value must be either Yes or No.");
                                                    }

                                                }
                                                else
                                                {
                                                    lst.Add("Claim Refund field is not exist in header.");
                                                }
                                            }
                                        }

                                        if (lstvoucherssections[0].sSectionName == "CN-Sales" || lstvoucherssections[0].sSectionName == "DN-Sales")
                                        {
                                            // Sales credit and debit notes must carry a supply
                                            // note type. This pass checks only that a positive
                                            // value is selected, while the e-invoice pass also
                                            // checks the buyer GSTIN against the chosen type.
                                            if (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList().Count() > 0)
                                            {
                                                List<IdNamePair> lstSupplyNoteType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList()[0].Id | 0x04000000)).ToList();

                                                if (lstSupplyNoteType.Count > 0)
                                                {
                                                    decimal iNoteType_1 = 0;
                                                    string strSupplyNoteType = Convert.ToString(lstSupplyNoteType[0].Tag);

                                                    // A non-numeric supply note type parses as 0 and is
                                                    // reported as not selected.
                                                    if (Decimal.TryParse(strSupplyNoteType, out iNoteType_1))
                                                    {
                                                    }

                                                    // A decimal parse is used here. Any positive number,
                                                    // including a fraction, passes this check.
                                                    if (iNoteType_1 <= 0)
                                                    {
                                                        lst.Add("Supply Note Type is not selected.");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lst.Add("Supply Note Type field is not exist in header.");
                                            }
                                        }
                                    }

                                    // objEInvGetGSTIN1 keeps the buyer's portal lookup result. The
                                    // row tax checks use it to force IGST for SEZ buyers.
                                    eInvGetGSTINDetails objEInvGetGSTIN = new eInvGetGSTINDetails();
                                    eInvGetGSTINDetails objEInvGetGSTIN1 = new eInvGetGSTINDetails();
                                    // iExportType1 holds the parsed supply note type for sales
                                    // notes and stays 0 otherwise. The buyer SEZ rule and the
                                    // country-code rule both read it later.
                                    int iExportType1 = 0;
                                    // This second pass repeats the party checks for e-invoice
                                    // vouchers. Its messages end with ".." so they stay distinct
                                    // from the first pass.
                                    if (bTran_Exists)
                                    {
                                        // bValidate starts true and is cleared for B2B-resolved
                                        // sections that turn out to be B2C and for SWP or SWOP
                                        // notes. It gates the Transaction Type check further down.
                                        bool bValidate = true;
                                        int iExptType = 0;
                                        // strbuyer stays empty unless a multi-type sales invoice
                                        // resolves the buyer's business type. With a single type,
                                        // strbuyer is empty, so the Transaction Type check runs
                                        // unless bValidate was cleared.
                                        string strbuyer = string.Empty;
                                        // This pass covers sales invoices of every section and
                                        // sales credit and debit notes. Purchase vouchers are not
                                        // checked a second time.
                                        if (lstvoucherssections[0].iVType == 1 || lstvoucherssections[0].sSectionName == "CN-Sales" || lstvoucherssections[0].sSectionName == "DN-Sales")
                                        {
                                            // A voucher with no party account on the first row
                                            // skips this whole party block, including the
                                            // Transaction Type check and the portal lookup. The
                                            // port and country checks after it still run.
                                            int isAccCustomer_GSTIN_Exp = objTrans.BodyData[0].Book;
                                            if (isAccCustomer_GSTIN_Exp > 0)
                                            {
                                                // The account id is passed to TransTypeFieldsCheck
                                                // as iExptType.
                                                iExptType = isAccCustomer_GSTIN_Exp;

                                                // The account is fetched again here, and this pass's
                                                // substitutions are made on the object just fetched.
                                                objAccDtls = objBLGeneral.GetAccountMasterDetails(isAccCustomer_GSTIN_Exp, ref sError);

                                                string sAccountLbl = "in Account Master";
                                                if (lstvoucherssections[0].iVType != 1 && lstvoucherssections[0].iVType != 3 && lstvoucherssections[0].bValidateGSTINfromVoucher && (lstvoucherssections[0].sSectionName.ToString() == "CN-Purchase" || lstvoucherssections[0].sSectionName.ToString() == "DN-Purchase" || lstvoucherssections[0].sSectionName.ToString() == "B2B"))
                                                {
                                                    //append gstin and name from voucher
                                                    objAccDtls.GSTIN = sTranGSTIN;
                                                    objAccDtls.Name = "Voucher level";
                                                    sAccountLbl = "in voucher level";
                                                }
                                                if (lstvoucherssections[0].iVType != 2 && lstvoucherssections[0].iVType != 4 && bValidate_DifferenceTCS && (lstvoucherssections[0].sSectionName.ToString() == "CN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "DN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "B2B" || lstvoucherssections[0].sSectionName.ToString() == "B2C" || lstvoucherssections[0].sSectionName.ToString() == "EXP"))
                                                {
                                                    objAccDtls.GSTIN = sShippingGSTIN;
                                                    objAccDtls.Name = "Shipping Tag (" + sSegment + ")";
                                                    sAccountLbl = "in Shipping details tag.";
                                                }

                                                // As in the first pass, the state rule runs on the
                                                // GSTIN after substitution. Its message can appear
                                                // in both passes and is merged by the final Distinct
                                                // step.
                                                string sAccStateMessage = objBLGen.ValidateGSTINState_Damanand_Diu(idocDate, objAccDtls.GSTIN, 0);
                                                if (!string.IsNullOrEmpty(sAccStateMessage))
                                                {
                                                    lst.Add(sAccStateMessage + sAccountLbl);
                                                }

                                                if (objAccDtls != null)
                                                {
                                                    // Sales notes are checked by supply note type rather
                                                    // than by business type, and messages from this pass
                                                    // end with ".." so they differ from the first pass's
                                                    // wording.
                                                    if (lstvoucherssections[0].sSectionName == "CN-Sales" || lstvoucherssections[0].sSectionName == "DN-Sales")
                                                    {
                                                        if (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList().Count() > 0)
                                                        {
                                                            string strSupplyNoteType = string.Empty;
                                                            var lstSupplyNoteType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstSupplyNoteType.Count > 0)
                                                            {
                                                                strSupplyNoteType = Convert.ToString(lstSupplyNoteType[0].Tag);
                                                            }
                                                            // With no HeaderExtra entry, strSupplyNoteType stays
                                                            // empty and parses to 0. A missing value and a value
                                                            // that does not parse are both reported as not
                                                            // selected.
                                                            if (int.TryParse(strSupplyNoteType, out iExportType1))
                                                            {
                                                            }

                                                            // A note type outside the listed groups adds no
                                                            // GSTIN message, but it still leaves bValidate true,
                                                            // so the Transaction Type check and the portal
                                                            // lookup run for it.
                                                            if (!(iExportType1 > 0))
                                                            {
                                                                lst.Add("Supply Note Type is not selected.");
                                                            }
                                                            else
                                                            {
                                                                // Supply, UIN holder and composition-for-sale note
                                                                // types need a valid buyer GSTIN. SWP/SWOP and
                                                                // export note types need it empty.
                                                                if (iExportType1 == (int)SupplyNoteType.Supply || iExportType1 == (int)SupplyNoteType.UINHolder
                                                                   || iExportType1 == (int)SupplyNoteType.CompForSale)
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                    }
                                                                    else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                    }
                                                                }
                                                                else if (iExportType1 == (int)SupplyNoteType.SWP || iExportType1 == (int)SupplyNoteType.SWOP)
                                                                {
                                                                    // SWP/SWOP notes skip the Transaction Type check and
                                                                    // the GSTIN portal lookup.
                                                                    bValidate = false;
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                                else if (iExportType1 == (int)SupplyNoteType.ExpForExp || iExportType1 == (int)SupplyNoteType.ExpSLI)
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                    }
                                                                }

                                                            }
                                                        }
                                                        else
                                                        {
                                                            lst.Add("Supply Note Type field is not exist in header..");
                                                        }
                                                    }
                                                    else if (lstvoucherssections[0].iVType == 1)//sales invoice
                                                    {
                                                        // Only customer, vendor, mixed or cash accounts
                                                        // (types 1, 5, 6 and 7) get the business-type rules.
                                                        // Any other account type adds no message in this
                                                        // pass.
                                                        if (objAccDtls.iAccountType == 1 || objAccDtls.iAccountType == 5 || objAccDtls.iAccountType == 6 || objAccDtls.iAccountType == 7)
                                                        {
                                                            if (iVoucherSecMappingCount > 1)
                                                            {
                                                                // This block repeats the first pass's business-type
                                                                // resolution but also records the result in
                                                                // strbuyer. It compares the parsed value with
                                                                // SelectBusinessTypes members instead of literal
                                                                // numbers.
                                                                int iBusinessTypeValue = 0;

                                                                if (Convert.ToInt32(lstvoucherssections[0].bBTypeselection) == 0)
                                                                {
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "BusinessTypes").ToList().Count() > 0)
                                                                    {
                                                                        var lstBusinessTypes = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "BusinessTypes").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstBusinessTypes.Count > 0)
                                                                        {
                                                                            sSectionName = Convert.ToString(lstBusinessTypes[0].Tag);
                                                                        }

                                                                        if (int.TryParse(sSectionName, out iBusinessTypeValue))
                                                                        {
                                                                        }

                                                                        if (iBusinessTypeValue == (int)SelectBusinessTypes.B2B)
                                                                        {
                                                                            sSectionName = "B2B";
                                                                        }
                                                                        else if (iBusinessTypeValue == (int)SelectBusinessTypes.B2C)
                                                                        {
                                                                            sSectionName = "B2C";
                                                                        }
                                                                        else if (iBusinessTypeValue == (int)SelectBusinessTypes.EXP)
                                                                        {
                                                                            sSectionName = "EXP";
                                                                        }
                                                                        else if (iBusinessTypeValue == (int)SelectBusinessTypes.IMP)
                                                                        {
                                                                            sSectionName = "IMP";
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sSectionName = objAccDtls.BusinessType;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    sSectionName = objAccDtls.BusinessType;
                                                                }

                                                                // strbuyer holds the buyer's business type. The
                                                                // Transaction Type check, the WPAYOLD rules and the
                                                                // port-code rule all read it.
                                                                strbuyer = sSectionName;

                                                                if (lstvoucherssections[0].iVType != 2 && !(lstvoucherssections[0].iVType == 4) && bValidate_DifferenceTCS && (lstvoucherssections[0].sSectionName.ToString() == "CN-Sales" || lstvoucherssections[0].sSectionName.ToString() == "DN-Sales" || sSectionName == "B2B"))
                                                                {
                                                                    objAccDtls.GSTIN = sShippingGSTIN;
                                                                    objAccDtls.Name = sSegment;
                                                                }
                                                                // Forcing EXP comes after strbuyer is set, so
                                                                // strbuyer still holds the buyer's own type while
                                                                // sSectionName and sExport_BusinessType become EXP.
                                                                if (lstvoucherssections[0].iVType == 1 && blnExportTransaction)
                                                                {
                                                                    sSectionName = "EXP";
                                                                    sExport_BusinessType = "EXP";
                                                                }

                                                                // The rules below match the first pass section by
                                                                // section. The differences are the ".." message
                                                                // endings and clearing bValidate for B2C.
                                                                if (sSectionName == "B2B")
                                                                {
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {

                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                }
                                                                else if (sSectionName == "B2C")
                                                                {
                                                                    // B2C sales skip the Transaction Type check and the
                                                                    // portal GSTIN lookup.
                                                                    bValidate = false;
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                                else if (sSectionName == "EXP")
                                                                {
                                                                    // Without an ex_tp header field, this pass adds its
                                                                    // own "not exist" message, which ends with "..", and
                                                                    // leaves iExportType at -1.
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        string strExportTypeValue = string.Empty;

                                                                        var lstExportTypeValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstExportTypeValue.Count > 0)
                                                                        {
                                                                            strExportTypeValue = Convert.ToString(lstExportTypeValue[0].Tag);
                                                                            // As in the first pass, text that does not parse
                                                                            // sets iExportType to 0. The value read here is the
                                                                            // one TransTypeFieldsCheck and the buyer SEZ rule
                                                                            // use.
                                                                            if (int.TryParse(strExportTypeValue, out iExportType))
                                                                            {
                                                                            }
                                                                        }

                                                                        if (iExportType == (int)Export_Type.DBK)
                                                                        {
                                                                            if (!(objAccDtls.BusinessType == "B2B" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.NormalTaxPayer || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.CasualTaxpayer)))
                                                                            {
                                                                                lst.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                            {
                                                                                lst.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer))
                                                                            {
                                                                                lst.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }

                                                                        // WPAYOLD for a buyer that is not B2B needs an empty
                                                                        // GSTIN. The message here has no account name,
                                                                        // unlike the WPAY message below.
                                                                        if (iExportType == (int)Export_Type.WPAYOLD && strbuyer != "B2B")
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add("GSTIN must be empty.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                            {
                                                                                bAccExportValidate = true;
                                                                            }
                                                                            if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                        }

                                                                        if (iExportType == (int)Export_Type.WPAYOLD && (strbuyer == "B2B" || strbuyer == "B2C"))
                                                                        {
                                                                            sSectionName = strbuyer;
                                                                            sExport_BusinessType = strbuyer;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add("Export Type field is not exist in header..");
                                                                    }
                                                                }
                                                                else if (sSectionName == "IMP" && objAccDtls.TypeofTaxpayer != (int)TaxPayer_Consts.SEZUnit && objAccDtls.TypeofTaxpayer != (int)TaxPayer_Consts.SEZDeveloper)
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                    }
                                                                }

                                                                // In this pass an SEZ importer's GSTIN is checked
                                                                // only for presence. No GSTIN or UIN format test is
                                                                // made.
                                                                if (sSectionName == "IMP" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // With a single business type, the mapped section
                                                                // becomes sExport_BusinessType, and strbuyer stays
                                                                // empty.
                                                                sExport_BusinessType = lstvoucherssections[0].sSectionName;

                                                                // For a single-type EXP mapping, this pass repeats
                                                                // the first pass's export-type rules with ".."
                                                                // message endings. WPAYOLD has no buyer-based branch
                                                                // here.
                                                                if (lstvoucherssections[0].sSectionName == "EXP")
                                                                {
                                                                    if (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList().Count() > 0)
                                                                    {
                                                                        string strExportTypeValue = string.Empty;

                                                                        var lstExportTypeValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "ex_tp").ToList()[0].Id | 0x04000000)).ToList();

                                                                        if (lstExportTypeValue.Count > 0)
                                                                        {
                                                                            strExportTypeValue = Convert.ToString(lstExportTypeValue[0].Tag);
                                                                            if (int.TryParse(strExportTypeValue, out iExportType))
                                                                            {
                                                                            }
                                                                        }

                                                                        if (iExportType == (int)Export_Type.DBK)
                                                                        {
                                                                            if (!(objAccDtls.BusinessType == "B2B" && (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.NormalTaxPayer || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.CasualTaxpayer)))
                                                                            {
                                                                                lst.Add("Deemed exports is allowed only for a Customer account of B2B type with taxpayer type as Normal Tax Payer or Casual Tax Payer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper))
                                                                            {
                                                                                lst.Add("SEWP or SEWOP is allowed only with taxpayer type as SEZ Unit or SEZ Developer.");
                                                                            }
                                                                        }
                                                                        else if (iExportType == (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!(objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer))
                                                                            {
                                                                                lst.Add("WOPAY is allowed only with taxpayer type as Exporter/Importer.");
                                                                            }
                                                                        }

                                                                        // This pass uses the same Export_Type boundary as
                                                                        // the first pass: types at or below WPAY need an
                                                                        // empty GSTIN, and later types need a valid GSTIN or
                                                                        // UIN.
                                                                        if (iExportType <= (int)Export_Type.WPAY)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                            {
                                                                                lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY)
                                                                            {
                                                                                bAccExportValidate = true;
                                                                            }
                                                                            if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                                }
                                                                                else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                                {
                                                                                    lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add("Export Type field is not exist in header..");
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "IMP")
                                                                {
                                                                    // A single-type import mapping needs a GSTIN for SEZ
                                                                    // units and developers and an empty GSTIN for other
                                                                    // parties. Only presence is tested, not format.
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty.");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN must be empty.");
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "B2B")
                                                                {
                                                                    // A single-type B2B sale checks the GSTIN in this
                                                                    // pass even when the mapping takes it from the
                                                                    // voucher, unlike the first pass, which skips that
                                                                    // case.
                                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.UIN)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                    else
                                                                    {

                                                                        if (string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN can not be empty..");
                                                                        }
                                                                        else if (!objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()))
                                                                        {
                                                                            lst.Add(objAccDtls.Name + " GSTIN is not valid..");
                                                                        }
                                                                    }
                                                                }
                                                                else if (lstvoucherssections[0].sSectionName == "B2C")
                                                                {
                                                                    // A single-type B2C mapping clears bValidate, so the
                                                                    // Transaction Type check and the portal GSTIN lookup
                                                                    // are skipped, just as for a resolved B2C buyer.
                                                                    bValidate = false;
                                                                    if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN.Trim()))
                                                                    {
                                                                        lst.Add(objAccDtls.Name + " GSTIN must be empty..");
                                                                    }
                                                                }
                                                            }

                                                            // A B2C invoice number that already has an e-invoice
                                                            // record with iGenType > 1 cannot be reused.
                                                            if (sSectionName == "B2C")
                                                            {
                                                                // The stored record is fetched again, by voucher
                                                                // type and document number. A B2C voucher is refused
                                                                // when a record with iGenType above 1 exists,
                                                                // whatever its status.
                                                                GenEInvoiceData objEInvoiceData = objBLEInvoice.GetGenEInvoiceData(iCompanyId, iVouTypeId, sDocNo, ref sError);

                                                                if (objEInvoiceData.iId > 0 && objEInvoiceData.iGenType > 1)
                                                                {
                                                                    // sError is reused as the message text. This return
                                                                    // happens before Transaction Type and the portal
                                                                    // lookup, so those checks never run for such a
                                                                    // voucher.
                                                                    sError = "Invoice No. '" + sDocNo + "' was earlier raised for Einvoice and cancelled. Same Invoice no. cannot be used. ";
                                                                    FControls.FMessageBox.Show(sError, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                    return false;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Transaction Type is required for every e-invoice
                                                    // party except B2C buyers and SWP/SWOP notes.
                                                    if (bValidate && strbuyer != "B2C")
                                                    {
                                                        // The Transaction Type field must exist and hold a
                                                        // positive id. A missing field adds its own message,
                                                        // while an empty value parses to 0 and is reported
                                                        // as mandatory.
                                                        if (lstHeaderFlds.Where(y => y.Tag == "TransactionType").ToList().Count() > 0)
                                                        {
                                                            var lstTransactionType = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == "TransactionType").ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstTransactionType.Count > 0)
                                                            {
                                                                iState = 0;

                                                                // The transaction type id is parsed from the raw Tag
                                                                // text. Text that does not parse leaves iState at 0
                                                                // and is reported as mandatory.
                                                                string sTransType = Convert.ToString(lstTransactionType[0].Tag);
                                                                if (int.TryParse(sTransType, out iState))
                                                                {
                                                                }

                                                                if (!(iState > 0))
                                                                {
                                                                    lst.Add("Transaction Type selection is mandatory.");
                                                                }
                                                                else
                                                                {
                                                                    // The export type is passed so the transaction-type
                                                                    // check can account for it. It is -1 when no export
                                                                    // type was read.
                                                                    string sTransTypeMessage = objBLPref.TransTypeFieldsCheck(iCompanyId, iState, iVouTypeId, iExptType, 0, iExportType);

                                                                    if (!string.IsNullOrWhiteSpace(sTransTypeMessage))
                                                                    {
                                                                        lst.Add(sTransTypeMessage);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lst.Add("Transaction Type field is not exist in header.");
                                                        }
                                                    }

                                                    // A multi-entity tag means the portal credentials
                                                    // come from the tag's GSTIN. Otherwise they come
                                                    // from the company e-invoice record loaded at the
                                                    // start.
                                                    if (objSetting.iTag > 0)
                                                    {
                                                        bool bIsGroup = false;
                                                        Decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                                                        // With a multi-entity tag, the e-invoice credentials
                                                        // are looked up by the tag's GSTIN.
                                                        string sTaggstin = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objSetting.iTag, itranNarrIdx, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);

                                                        sError = string.Empty;
                                                        // The credentials lookup uses the tag GSTIN returned
                                                        // just above. A null result or an iTagMasterId not
                                                        // above 0 counts as having no credentials.
                                                        GSTEInvoice objEInvoice_GSTIN = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, sTaggstin, ref sError);

                                                        // With no e-invoice credentials for the tag GSTIN
                                                        // and no messages collected, the voucher is saved at
                                                        // once, skipping the remaining checks, including the
                                                        // row tax-rate checks. With messages collected, only
                                                        // the portal GSTIN lookup is skipped.
                                                        if (objEInvoice_GSTIN == null || !(objEInvoice_GSTIN.iTagMasterId > 0))
                                                        {
                                                            if (lst.Count == 0)
                                                            {
                                                                return true;
                                                            }
                                                            // Clearing sGSTIN makes the credential test below
                                                            // fail, so no portal call is made when messages are
                                                            // already waiting.
                                                            objEInvoice.sGSTIN = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            // The tag's credentials replace the ones from the
                                                            // company e-invoice record, so the portal is called
                                                            // with the tag's user name, password and GSTIN.
                                                            objEInvoice.sUserName = objEInvoice_GSTIN.sUserName;
                                                            objEInvoice.sPassword = objEInvoice_GSTIN.sPassword;
                                                            objEInvoice.sGSTIN = objEInvoice_GSTIN.sGSTIN;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Without a tag, the user name and password stay as
                                                        // loaded from the company e-invoice record, and only
                                                        // the GSTIN comes from preferences.
                                                        objEInvoice.sGSTIN = objSetting.sGSTIN;
                                                    }

                                                    // The portal GSTIN lookup runs only when the user
                                                    // name, password and GSTIN are all present.
                                                    if (!string.IsNullOrWhiteSpace(objEInvoice.sUserName) && !string.IsNullOrWhiteSpace(objEInvoice.sPassword) && !string.IsNullOrWhiteSpace(objEInvoice.sGSTIN))
                                                    {
                                                        // Each GSTIN in the list carries a role id. The
                                                        // buyer is added with ID 2, and the response
                                                        // handling below chooses its checks by that id.
                                                        List<FControls.IDName> lstGSTINs = new List<FControls.IDName>();

                                                        // The buyer GSTIN checked here is the one left on
                                                        // objAccDtls after substitution, so it can be the
                                                        // voucher-level or shipping GSTIN rather than the
                                                        // account's own.
                                                        if (!string.IsNullOrWhiteSpace(objAccDtls.GSTIN))
                                                        {
                                                            // The buyer is looked up only when its GSTIN passes
                                                            // the GSTIN or UIN format. It is added with ID 2.
                                                            if (objBE.IsValidGSTIN(objAccDtls.GSTIN.Trim()) || objBE.IsValidUIN(objAccDtls.GSTIN.Trim()))
                                                            {
                                                                lstGSTINs.Add(new FControls.IDName() { ID = 2, Name = objAccDtls.GSTIN });
                                                            }
                                                        }

                                                        if (lstGSTINs.Count > 0)
                                                        {
                                                            eInvGetGSTINDetails objeInvResponse = new eInvGetGSTINDetails();

                                                            string strFocusCDID = string.Empty;
                                                            sError = string.Empty;
                                                            // The id text is parsed to a long. Text that does
                                                            // not parse leaves iCDID at 0, and the request is
                                                            // still built and sent with that value.
                                                            strFocusCDID = objBLGen.GETFocus_CDID(false);
                                                            long iCDID = 0;
                                                            if (long.TryParse(strFocusCDID, out iCDID))
                                                            {
                                                            }
                                                            // The request object carries the company, voucher
                                                            // type, document number and portal credentials. The
                                                            // same object is reused for each GSTIN in the list.
                                                            EInvoiceAPI objEinvoicecanceldata = new EInvoiceAPI();
                                                            objEinvoicecanceldata.iFocusCDID = iCDID;
                                                            objEinvoicecanceldata.iVoucherType = iVouTypeId;
                                                            objEinvoicecanceldata.sVoucherNo = sDocNo;
                                                            // The company code is derived from the company id,
                                                            // so the request names the same company that every
                                                            // database lookup above used.
                                                            objEinvoicecanceldata.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);

                                                            objEinvoicecanceldata.sUserName = objEInvoice.sUserName;
                                                            objEinvoicecanceldata.sPassword = objEInvoice.sPassword;
                                                            objEinvoicecanceldata.sGSTIN = objEInvoice.sGSTIN;

                                                            foreach (FControls.IDName itemGSTIN in lstGSTINs)
                                                            {
                                                                // If the portal call fails, no result is recorded
                                                                // and the voucher is not blocked on this check.
                                                                bool blnresult = objBLEInvoice.EInvoiceGSTINAPI(objEinvoicecanceldata, itemGSTIN.Name, ref objeInvResponse, ref sError);

                                                                if (blnresult)
                                                                {
                                                                    // A call that returns true but no response object
                                                                    // leaves objEInvGetGSTIN1 as it was and skips every
                                                                    // status check for that GSTIN.
                                                                    if (objeInvResponse != null)
                                                                    {
                                                                        if (itemGSTIN.ID == 1)
                                                                        {
                                                                            objEInvGetGSTIN = objeInvResponse;

                                                                            if (objeInvResponse.Status != "ACT")
                                                                            {
                                                                                FControls.FMessageBox.Show("Seller GSTIN - " + itemGSTIN.Name + " is cancelled or not active", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                return false;
                                                                            }

                                                                            if (!(objeInvResponse.TxpType == "REG" || objeInvResponse.TxpType == "SED"))
                                                                            {
                                                                                FControls.FMessageBox.Show("Seller GSTIN - " + itemGSTIN.Name + " must be either 'REG' or 'SED' taxpayer type", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                return false;
                                                                            }
                                                                        }
                                                                        else if (itemGSTIN.ID == 2)
                                                                        {
                                                                            // The buyer response is stored before any status
                                                                            // test, so the row tax checks can read its TxpType.
                                                                            // A blocked buyer returns false before those checks
                                                                            // are reached.
                                                                            objEInvGetGSTIN1 = objeInvResponse;
                                                                            bool bStatus_CDN = false;
                                                                            // Only a cancelled status with a deregistration date
                                                                            // gets the date comparison. Every other status goes
                                                                            // straight to the ACT or SUS test below.
                                                                            if (objeInvResponse.Status == "CNL" && !string.IsNullOrWhiteSpace(objeInvResponse.DtDReg))
                                                                            {
                                                                                if (objeInvResponse.DtDReg.Contains("-"))
                                                                                {
                                                                                    string[] strSplitDt = objeInvResponse.DtDReg.Split(new string[] { "-" }, StringSplitOptions.None);
                                                                                    // A dash date with fewer than three parts throws on
                                                                                    // the [2] index, and the catch at the bottom then
                                                                                    // blocks the save.
                                                                                    if (strSplitDt.Length > 0)
                                                                                    {
                                                                                        // The deregistration date arrives as year-month-day
                                                                                        // and is rebuilt as dd/MM/yyyy, with single-digit
                                                                                        // parts zero-padded. For example, "2023-5-9" becomes
                                                                                        // "09/05/2023".
                                                                                        string strDtReg = (strSplitDt[2].Length == 1 ? "0" + strSplitDt[2] : strSplitDt[2]) + "/" + (strSplitDt[1].Length == 1 ? "0" + strSplitDt[1] : strSplitDt[1]) + "/" + strSplitDt[0];
                                                                                        // The rebuilt dd/MM/yyyy text is converted to the
                                                                                        // same integer scale as idocDate, so the comparison
                                                                                        // below is a plain integer test.
                                                                                        int DtReg = objBLDate.DateToInt(objBLDate.StringToDate(strDtReg));

                                                                                        // A buyer whose GSTIN is cancelled is still accepted
                                                                                        // when the document date is on or before the
                                                                                        // deregistration date. bStatus_CDN then lets the
                                                                                        // buyer past the ACT/SUS check below.
                                                                                        if (idocDate > DtReg)
                                                                                        {
                                                                                            // The document date is turned back into a DateTime
                                                                                            // only to build dd/MM/yyyy text for the message,
                                                                                            // zero-padded the same way as today's date earlier.
                                                                                            System.DateTime cDateTime = System.Convert.ToDateTime(objBLDate.IntToDateTime(idocDate));
                                                                                            string currentDate = (cDateTime.Day.ToString().Length != 1 ? cDateTime.Day.ToString() : "0" + cDateTime.Day.ToString()) + "/" + (cDateTime.Month.ToString().Length != 1 ? cDateTime.Month.ToString() : "0" + cDateTime.Month.ToString()) + "/" + cDateTime.Year;
                                                                                            FControls.FMessageBox.Show("Buyer GSTIN - " + itemGSTIN.Name + " is cancelled and document date - " + currentDate + " is later than DRegistration Date - " + strDtReg, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                            return false;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            bStatus_CDN = true;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }

                                                                            // A buyer must be active or suspended, unless it was
                                                                            // cancelled after the document date.
                                                                            if (!bStatus_CDN && (objeInvResponse.Status != "ACT" && objeInvResponse.Status != "SUS"))
                                                                            {
                                                                                FControls.FMessageBox.Show("Buyer GSTIN - " + itemGSTIN.Name + " is 'Provisional' or 'Inactive' or 'Cancelled'", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                return false;
                                                                            }

                                                                            // SEZ exports and UIN-holder or composition notes
                                                                            // require an SEZ-type buyer (SEZ or SED).
                                                                            if (iExportType == (int)Export_Type.LUTBOND || iExportType == (int)Export_Type.LUTBONDNOPAY || iExportType1 == (int)SupplyNoteType.UINHolder || iExportType1 == (int)SupplyNoteType.CompForSale)
                                                                            {
                                                                                if (!(objeInvResponse.TxpType == "SEZ" || objeInvResponse.TxpType == "SED"))
                                                                                {
                                                                                    FControls.FMessageBox.Show("Buyer GSTIN - " + itemGSTIN.Name + " should be SEZ for transaction SEZWP/SEZWOP", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                    return false;
                                                                                }
                                                                            }
                                                                            else if ((iExportType != (int)Export_Type.WPAYOLD || strbuyer == "B2B") && iExportType != (int)Export_Type.WPAY)
                                                                            {
                                                                                // For other export types except WPAY, and for
                                                                                // WPAYOLD only with a B2B buyer, SEZ or SED buyers
                                                                                // are refused, so an SEZ buyer has to go through the
                                                                                // SEZ export types.
                                                                                if (objeInvResponse.TxpType == "SEZ" || objeInvResponse.TxpType == "SED")
                                                                                {
                                                                                    FControls.FMessageBox.Show("Buyer GSTIN - " + itemGSTIN.Name + " cannot be SEZ for - B2B transaction", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                                                    return false;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The port code and country checks apply to export sales
                                        // invoices and to all sales credit and debit notes.
                                        if (lstvoucherssections[0].iVType == 1 && lstvoucherssections[0].IsExportType || lstvoucherssections[0].sSectionName == "CN-Sales" || lstvoucherssections[0].sSectionName == "DN-Sales")
                                        {
                                            // The mapping was filled only for sales-side e-invoice
                                            // vouchers, so this test is what keeps the port and
                                            // country checks from running for any other voucher.
                                            if (lstEInvoice_Mapping != null && lstEInvoice_Mapping.Count > 0)
                                            {
                                                string sPortColumn = string.Empty;
                                                if (lstEInvoice_Mapping.Where(x => x.sEInvoiceColumn == "Port").Count() > 0)
                                                {
                                                    // The Port column names a header tag, and its id is
                                                    // looked up in lstHeaderFlds. It is found only if
                                                    // the tag is also in strTranFlds, and a column under
                                                    // any other tag adds no message.
                                                    sPortColumn = lstEInvoice_Mapping.Where(x => x.sEInvoiceColumn == "Port").ToList()[0].sColumn;

                                                    if (!string.IsNullOrWhiteSpace(sPortColumn))
                                                    {
                                                        if (lstHeaderFlds.Where(y => y.Tag == sPortColumn).ToList().Count() > 0)
                                                        {
                                                            var lstPortCode = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sPortColumn).ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstPortCode.Count > 0)
                                                            {
                                                                string strPortCode = Convert.ToString(lstPortCode[0].Tag);
                                                                if (!string.IsNullOrWhiteSpace(strPortCode.Trim()))
                                                                {
                                                                    // The same length, format and existence rules as the
                                                                    // shipping port check apply here. A port kept in
                                                                    // sbpcode can add the same message in both places,
                                                                    // and the Distinct step at the end merges them.
                                                                    if (strPortCode.Trim().Length > 6)
                                                                    {
                                                                        lst.Add("Port code length must be below 6 characters.");
                                                                    }
                                                                    else if (!objBE.IsValidPortCode(strPortCode.Trim()))
                                                                    {
                                                                        lst.Add("Port Code is not valid.");
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!objBLGen.IsPortCodeExists(iCompanyId, strPortCode.Trim()))
                                                                        {
                                                                            lst.Add("Port Code(" + strPortCode.Trim() + ") not exists.");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // With a single business type, the port and country
                                                // rule always applies. With several, it applies only
                                                // when the buyer is not B2B or B2C.
                                                bool bApplicablePortCode = false;
                                                if (lstvoucherssections[0].iVMCount == 1)
                                                {
                                                    bApplicablePortCode = true;
                                                }
                                                else
                                                {
                                                    if (strbuyer != "B2B" && strbuyer != "B2C")
                                                    {
                                                        bApplicablePortCode = true;
                                                    }
                                                }

                                                // The country code is required for WPAY, for WPAYOLD
                                                // when the rule above applies, and for export-type
                                                // note types.
                                                if ((iExportType == (int)Export_Type.WPAYOLD && bApplicablePortCode) || iExportType == (int)Export_Type.WPAY || iExportType1 == (int)SupplyNoteType.ExpForExp || iExportType1 == (int)SupplyNoteType.ExpSLI)
                                                {
                                                    // strCntCodeLbl prefixes messages for header-field
                                                    // mappings only. strMasterLabel names the code
                                                    // column shown in the messages, and strColumnValue
                                                    // receives the country code read from the master.
                                                    string strCntCodeLbl = string.Empty;
                                                    string strMasterLabel = string.Empty;
                                                    string strColumnValue = string.Empty;

                                                    if (lstEInvoice_Mapping.Where(x => x.sEInvoiceColumn == "CntCode").Count() > 0)
                                                    {
                                                        EInvoiceMapping objEInvCntCodeMapping = lstEInvoice_Mapping.Where(x => x.sEInvoiceColumn == "CntCode").ToList()[0];

                                                        if (!string.IsNullOrWhiteSpace(objEInvCntCodeMapping.sColumn))
                                                        {
                                                            int iTempMaster = 0; int iMasterCol_Id = 0;
                                                            // The Country master type id is found by name and
                                                            // module. Every code lookup below reads from that
                                                            // master, using the selected record's id.
                                                            int iCountryMasterId = objBLGen.GetMasterTypeId(iCompanyId, "Country", "Core", ref sError);

                                                            // The country can come from an account master field
                                                            // or a tag on the row (IDMaster), or from a voucher
                                                            // header field.
                                                            if (objEInvCntCodeMapping.iHBSFM == (int)HBSFM_Types.IDMaster)
                                                            {
                                                                // For IDMaster mappings, sColumn holds a master type
                                                                // id as text. 0 or text that does not parse leaves
                                                                // iTempMaster at 0, and the voucher is reported as
                                                                // having no country selected.
                                                                if (int.TryParse(objEInvCntCodeMapping.sColumn, out iTempMaster) && iTempMaster > 0)
                                                                {
                                                                    if (iTempMaster == (int)TBoLHBSFM.Account)
                                                                    {
                                                                        // For the account master, the country id is read
                                                                        // from the account's mapped column. The code column
                                                                        // is then switched to Alpha2Code.
                                                                        string sCurrencyMasterID = objBLGen.GetMasterTagFieldValue(iCompanyId, iTempMaster, objTrans.BodyData[0].Book, objEInvCntCodeMapping.sMasterColumn, ref sError);

                                                                        if (int.TryParse(sCurrencyMasterID, out iMasterCol_Id))
                                                                        {
                                                                        }

                                                                        // Switching the names on the mapping object makes
                                                                        // the country lookup read the Alpha2Code column and
                                                                        // label messages with "Alpha-2 Code" when the
                                                                        // country comes through the account.
                                                                        objEInvCntCodeMapping.sFocusMasterFieldName = "Alpha-2 Code";
                                                                        objEInvCntCodeMapping.sMasterColumn = "Alpha2Code";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (lstNamepairs_List.Where(y => y.ID == iTempMaster).ToList().Count() > 0)
                                                                        {
                                                                            // For a tag master, the selected record id comes
                                                                            // from the first row's tags, gathered into
                                                                            // lstNamepairs_List before validation began.
                                                                            iMasterCol_Id = Convert.ToInt32(lstNamepairs_List.Where(y => y.ID == iTempMaster).ToList()[0].Tag);
                                                                        }
                                                                    }
                                                                }

                                                                // A country record id of 0 adds one of two messages,
                                                                // chosen by whether the mapping pointed at the
                                                                // account master or at a tag.
                                                                if (!(iMasterCol_Id > 0))
                                                                {
                                                                    if (iTempMaster == (int)TBoLHBSFM.Account)
                                                                    {
                                                                        lst.Add("Account -> Country master is not selected.");
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add("Country master is not selected.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The code is read from the mapping's master column
                                                                    // of the selected country record, and the mapping's
                                                                    // field name labels any message about it.
                                                                    strColumnValue = objBLGen.GetMasterTagFieldValue(iCompanyId, iCountryMasterId, iMasterCol_Id, objEInvCntCodeMapping.sMasterColumn, ref sError);
                                                                    strMasterLabel = objEInvCntCodeMapping.sFocusMasterFieldName;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A header-field mapping needs its own field-id
                                                                // lookup, because its tag is usually not part of
                                                                // strTranFlds. The code is then always read from
                                                                // Alpha2Code.
                                                                if (!string.IsNullOrWhiteSpace(objEInvCntCodeMapping.sColumn))
                                                                {
                                                                    // The field name, followed by a dash, is prefixed to
                                                                    // the country messages so the user can see which
                                                                    // header field supplied the country.
                                                                    strCntCodeLbl = objEInvCntCodeMapping.sFocusFieldName + " - ";
                                                                    strMasterLabel = "Alpha-2 Code";
                                                                    var lstCntCodeFld = objBLGen.GetFieldsId(iCompanyId, iVouTypeId, "'" + objEInvCntCodeMapping.sColumn + "'", (int)FieldType.Header);

                                                                    if (lstCntCodeFld != null && lstCntCodeFld.Count > 0)
                                                                    {
                                                                        if (lstCntCodeFld.Where(y => y.Tag == objEInvCntCodeMapping.sColumn).ToList().Count() > 0)
                                                                        {
                                                                            List<IdNamePair> lstCntCode = objTrans.HeaderExtra.Where(x => x.ID == (lstCntCodeFld.Where(y => y.Tag == objEInvCntCodeMapping.sColumn).ToList()[0].Id | 0x04000000)).ToList();

                                                                            if (lstCntCode.Count > 0)
                                                                            {
                                                                                string strCntCodeMstId = Convert.ToString(lstCntCode[0].Tag);
                                                                                // An empty header value and one that does not parse
                                                                                // to a positive id both add "field is required".
                                                                                // Only a positive id goes on to the code lookup.
                                                                                if (string.IsNullOrWhiteSpace(strCntCodeMstId))
                                                                                {
                                                                                    lst.Add(objEInvCntCodeMapping.sFocusFieldName + " field is required.");
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (int.TryParse(strCntCodeMstId, out iMasterCol_Id) && iMasterCol_Id > 0)
                                                                                    {
                                                                                    }

                                                                                    if (!(iMasterCol_Id > 0))
                                                                                    {
                                                                                        lst.Add(objEInvCntCodeMapping.sFocusFieldName + " field is required.");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // The header value is a Country master record id,
                                                                                        // and its Alpha2Code column supplies the code tested
                                                                                        // below.
                                                                                        strColumnValue = objBLGen.GetMasterTagFieldValue(iCompanyId, iCountryMasterId, iMasterCol_Id, "Alpha2Code", ref sError);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // All three sources end with iMasterCol_Id set to
                                                            // the selected country record. When it is 0, any
                                                            // message about that has already been added above,
                                                            // and nothing more is added here.
                                                            if (iMasterCol_Id > 0)
                                                            {
                                                                string strMasterName = string.Empty;

                                                                if (iTempMaster == (int)TBoLHBSFM.Account)
                                                                {
                                                                    strMasterName = "Account -> Country";
                                                                }
                                                                else
                                                                {
                                                                    strMasterName = "Country";
                                                                }

                                                                // A selected country whose code column is empty adds
                                                                // a "field is required for export transactions"
                                                                // message naming the master and the column.
                                                                if (string.IsNullOrWhiteSpace(strColumnValue))
                                                                {
                                                                    lst.Add(strCntCodeLbl + " " + strMasterName + " master (" + strMasterLabel + ") field is required for export transactions.");
                                                                }
                                                                else
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(strColumnValue.Trim()))
                                                                    {
                                                                        // The country code must be 2 characters and pass
                                                                        // IsValidCountryCode.
                                                                        if (strColumnValue.Trim().Length > 2)
                                                                        {
                                                                            lst.Add(strCntCodeLbl + " " + strMasterName + " Code (" + strMasterLabel + " -> '" + strColumnValue.Trim() + "') length must be 2 characters.");
                                                                        }
                                                                        else if (!objBE.IsValidCountryCode(strColumnValue.Trim()))
                                                                        {
                                                                            lst.Add(strCntCodeLbl + " " + strMasterName + " Code (" + strMasterLabel + " -> '" + strColumnValue.Trim() + "') is not valid.");
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        lst.Add(strCntCodeLbl + " " + strMasterName + " master (" + strMasterLabel + ") field is required for export transactions.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lst.Add("Country is not mapped in 'Export details' at e-Invoice voucher mapping");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lst.Add("Country is not mapped in 'Export details' at e-Invoice voucher mapping");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The four names are the screen field names of the row rate
                                    // columns. A row input whose FieldName equals one of them is
                                    // read as that rate.
                                    string strCGST = string.Empty, strSGST = string.Empty, strIGST = string.Empty, strCess = string.Empty, strGSTINMessage = string.Empty;

                                    // Row rate columns use the mapped names for invoices and notes
                                    // (iVType up to 4) and for e-invoice vouchers. Other types
                                    // fall back to the parameter names.
                                    if (lstvoucherssections[0].iVType <= 4 || bTran_Exists)
                                    {
                                        if (ISFlag)
                                        {
                                            // Bill checks need ISFlag and a purchase invoice.
                                            // lstBillFieldMapping was filled only in that case and
                                            // holds only mapped parameters.
                                            if (lstvoucherssections[0].iVType == 2)
                                            {
                                                foreach (var item in lstBillFieldMapping)
                                                {
                                                    if (item.sParameterName == "BillofEntryNumber" || item.sParameterName == "BillofEntryDate" || item.sParameterName == "BillofEntryValue")
                                                    {
                                                        // Bill-of-entry fields are required only for
                                                        // imports. Bill number and date are required for
                                                        // every purchase invoice.
                                                        if (sSectionName != "IMP")
                                                        {
                                                            continue;
                                                        }
                                                    }

                                                    if (lstBillFieldMapping.Where(y => y.sParameterName == item.sParameterName).ToList().Count() > 0)
                                                    {
                                                        string sFieldName = lstBillFieldMapping.Where(y => y.sParameterName == item.sParameterName).ToList()[0].sColumn.Trim();

                                                        if (lstHeaderFlds.Where(y => y.Tag == sFieldName).ToList().Count() > 0)
                                                        {
                                                            var lstBillValue = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFlds.Where(y => y.Tag == sFieldName).ToList()[0].Id | 0x04000000)).ToList();

                                                            if (lstBillValue.Count > 0)
                                                            {
                                                                if (item.sParameterName == "BillofEntryValue")
                                                                {
                                                                    // A bill-of-entry value that is not an integer makes
                                                                    // Convert.ToInt32 throw. The catch below then blocks
                                                                    // the save.
                                                                    int iBillValue = Convert.ToInt32(lstBillValue[0].Tag);
                                                                    if (!(iBillValue > 0))
                                                                    {
                                                                        lst.Add(item.sFocusFieldName + " is mandatory.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    string strBillValue = Convert.ToString(lstBillValue[0].Tag);
                                                                    // Bill number and bill date only need a value that
                                                                    // is not blank. Their format is not tested here.
                                                                    if (string.IsNullOrWhiteSpace(strBillValue.Trim()))
                                                                    {
                                                                        lst.Add(item.sFocusFieldName + " is mandatory.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A mapped bill column that the voucher type does
                                                            // not define adds this message, using the mapped
                                                            // field label.
                                                            lst.Add(item.sFocusFieldName + " field not exist in header.");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // These four parameters give the row rate field names. A
                                        // parameter that is not mapped leaves its name empty, so
                                        // no row field ever matches it and that rate stays unread.
                                        List<GSTFieldsMapping> AccGstFields = objGSTFieldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();

                                        if (AccGstFields != null)
                                        {
                                            if (AccGstFields.Where(x => x.sParameterName == "crt").Count() > 0)
                                            {
                                                // "Inp" is removed from the mapped field names so
                                                // they match the screen field names on the rows.
                                                strCGST = AccGstFields.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (AccGstFields.Where(x => x.sParameterName == "srt").Count() > 0)
                                            {
                                                strSGST = AccGstFields.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (AccGstFields.Where(x => x.sParameterName == "irt").Count() > 0)
                                            {
                                                strIGST = AccGstFields.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (AccGstFields.Where(x => x.sParameterName == "csrt").Count() > 0)
                                            {
                                                strCess = AccGstFields.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                        }

                                        // On this path, invoices (iVType 1 and 2) keep the IGST
                                        // value taken from the IsIGST header field. Only notes
                                        // recompute it here from the states.
                                        if (lstvoucherssections[0].iVType == 3 || lstvoucherssections[0].iVType == 4)
                                        {
                                            if (lstvoucherssections[0].sSectionName == "CN-Sales" || lstvoucherssections[0].sSectionName == "DN-Sales")
                                            {
                                                // Sales notes compare the company state with the
                                                // place of supply. Purchase notes compare the
                                                // account state with it.
                                                if (iStateMasterId != iTranFatag)
                                                {
                                                    iIsIGstrefVou = 1;
                                                }
                                                else
                                                {
                                                    iIsIGstrefVou = 0;
                                                }
                                            }
                                            else
                                            {
                                                // Purchase notes compare the party account's state
                                                // with the place of supply, so a different account
                                                // state means IGST. For example, account state 7
                                                // against place of supply 7 gives 0.
                                                if (objAccDtls.StateMasterId != iTranFatag)
                                                {
                                                    iIsIGstrefVou = 1;
                                                }
                                                else
                                                {
                                                    iIsIGstrefVou = 0;
                                                }
                                            }
                                            // SEZ and exporter/importer parties always need IGST,
                                            // even within the same state.
                                            if (iIsIGstrefVou == 0)
                                            {
                                                // objAccDtls is null when no account was read in
                                                // either party pass. The SEZ and exporter override
                                                // is then skipped, and the state result stands.
                                                if (objAccDtls != null)
                                                {
                                                    if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper ||
                                                        objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer)
                                                    {
                                                        iIsIGstrefVou = 1;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // If a rate parameter is not mapped, its parameter name is
                                        // used as the screen field name.
                                        strCGST = "crt";
                                        strSGST = "srt";
                                        strIGST = "irt";
                                        strCess = "csrt";

                                        // The mapped names replace the parameter-name defaults
                                        // only when a mapping row exists. An unmapped rate keeps a
                                        // default such as "crt" as its screen field name.
                                        List<GSTFieldsMapping> lstGstRateFlds = objGSTFieldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();

                                        if (lstGstRateFlds != null)
                                        {
                                            if (lstGstRateFlds.Where(x => x.sParameterName == "crt").Count() > 0)
                                            {
                                                strCGST = lstGstRateFlds.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (lstGstRateFlds.Where(x => x.sParameterName == "srt").Count() > 0)
                                            {
                                                strSGST = lstGstRateFlds.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (lstGstRateFlds.Where(x => x.sParameterName == "irt").Count() > 0)
                                            {
                                                strIGST = lstGstRateFlds.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                            if (lstGstRateFlds.Where(x => x.sParameterName == "csrt").Count() > 0)
                                            {
                                                strCess = lstGstRateFlds.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp", "");
                                            }
                                        }

                                        // A difference between the company state and the place of
                                        // supply means IGST. If no place of supply was read,
                                        // iTranFatag is 0 and any configured company state counts
                                        // as different.
                                        if (iStateMasterId != iTranFatag)
                                        {
                                            iIsIGstrefVou = 1;
                                        }
                                        else
                                        {
                                            iIsIGstrefVou = 0;
                                        }
                                        if (iIsIGstrefVou == 0)
                                        {
                                            if (objAccDtls != null)
                                            {
                                                if (objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZUnit || objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.SEZDeveloper ||
                                                    objAccDtls.TypeofTaxpayer == (int)TaxPayer_Consts.Exporter_Importer)
                                                {
                                                    iIsIGstrefVou = 1;
                                                }
                                            }
                                        }
                                    }

                                    // lstMasterId collects one product id per checked row,
                                    // duplicates included, for the single product lookup and
                                    // ProductValidation call below.
                                    List<int> lstMasterId = new List<int>();

                                    List<MProduct> lstRowDetails = new List<MProduct>();
                                    if (objTrans.BodyData != null && objTrans.BodyData.Count() > 0)
                                    {
                                        // Import ITC vouchers (iVType 5 and 6) read products from
                                        // the body Item field. Every other type reads them from
                                        // each row's sales data.
                                        if (lstvoucherssections[0].iVType == 5 || lstvoucherssections[0].iVType == 6)//import itc
                                        {
                                            // Body fields are looked up with FieldType.Body and
                                            // match through 0x01000000 rather than the header's
                                            // 0x04000000.
                                            List<IDNameTag> lstBodyFlds = objBLGen.GetFieldsId(iCompanyId, iVouTypeId, "'Item'", (int)FieldType.Body);
                                            if (lstBodyFlds.Where(y => y.Tag == "Item").ToList().Count() > 0)
                                            {
                                                if (lstBodyFlds.Where(y => y.Tag == "Item").Count() > 0)
                                                {
                                                    // Body extra values are keyed by the field id with
                                                    // 0x01000000 OR-ed in.
                                                    int iItemFieldid = lstBodyFlds.Where(y => y.Tag == "Item").ToList()[0].Id | 0x01000000;
                                                    // Rows with no BodyExtra are skipped, and a row
                                                    // without an Item value adds no product id.
                                                    for (irowindex = 0; irowindex < objTrans.BodyData.Count(); irowindex++)
                                                    {
                                                        if (objTrans.BodyData[irowindex].BodyExtra != null)
                                                        {
                                                            // Import ITC rows contribute only product ids. No
                                                            // rates are collected, so the row rate checks do not
                                                            // run for them.
                                                            List<IdNamePair> lstProductValue = objTrans.BodyData[irowindex].BodyExtra.ToList().Where(x => x.ID == iItemFieldid).ToList();

                                                            if (lstProductValue.Count > 0)
                                                            {
                                                                lstMasterId.Add(Convert.ToInt32(lstProductValue[0].Tag));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Rows are read only when the first row has sales
                                            // data. If row 0 has none, no row is checked, even
                                            // when later rows have sales data.
                                            if (objTrans.BodyData[0].Sales != null)
                                            {
                                                int prodrow = 0;
                                                string strProductFldName = string.Empty;
                                                for (irowindex = 0; irowindex < objTrans.BodyData.Count(); irowindex++)
                                                {
                                                    // Rows without sales data are skipped. Their
                                                    // original index is kept in Row for messages.
                                                    if (objTrans.BodyData[irowindex].Sales != null)
                                                    {
                                                        prodrow = irowindex;
                                                        MProduct objProduct = new MProduct();
                                                        objProduct.Row = prodrow;
                                                        // The product id goes both into lstMasterId for the
                                                        // product lookup and into MasterId, so each row can
                                                        // be matched back to its product category.
                                                        lstMasterId.Add(objTrans.BodyData[prodrow].Sales.Product);
                                                        objProduct.MasterId = objTrans.BodyData[prodrow].Sales.Product;
                                                        // Each screen field of the row is matched by name
                                                        // against the four rate field names. A rate with no
                                                        // matching field is left at MProduct's default.
                                                        for (int i = 0; i < objTrans.BodyData[prodrow].Sales.ScreenData.Count(); i++)
                                                        {
                                                            strProductFldName = objTrans.BodyData[prodrow].Sales.ScreenData[i].FieldName;

                                                            if (strProductFldName == strCGST)
                                                            {
                                                                // Convert.ToDecimal throws on a non-numeric input,
                                                                // and the catch then blocks the save.
                                                                objProduct.CGST = Convert.ToDecimal(objTrans.BodyData[prodrow].Sales.ScreenData[i].Input);
                                                            }
                                                            else if (strProductFldName == strSGST)
                                                            {
                                                                objProduct.SGST = Convert.ToDecimal(objTrans.BodyData[prodrow].Sales.ScreenData[i].Input);
                                                            }
                                                            else if (strProductFldName == strIGST)
                                                            {
                                                                objProduct.IGST = Convert.ToDecimal(objTrans.BodyData[prodrow].Sales.ScreenData[i].Input);
                                                            }
                                                            else if (strProductFldName == strCess)
                                                            {
                                                                objProduct.Cess = Convert.ToDecimal(objTrans.BodyData[prodrow].Sales.ScreenData[i].Input);
                                                            }
                                                        }

                                                        // Only rows with sales data are added, and each
                                                        // keeps its original BodyData index in Row, so
                                                        // messages point at the right row even when rows
                                                        // were skipped.
                                                        lstRowDetails.Add(objProduct);
                                                    }
                                                }
                                            }
                                        }
                                    }


                                    List<ValidateProduct> ValidateDBData = new List<ValidateProduct>();

                                    // Without any product id, the product lookup,
                                    // ProductValidation and the reverse-charge rule are all
                                    // skipped, and the row checks run without category data.
                                    if (lstMasterId.Count > 0)
                                    {
                                        // string.Join keeps the list's order and duplicates, so
                                        // ids 12, 40 and 12 become "12,40,12".
                                        string strMasterID = string.Join(",", lstMasterId);
                                        if (!string.IsNullOrEmpty(strMasterID))
                                        {
                                            // The product data gives each product's category. Both
                                            // the reverse-charge mixing rule and the per-row Nil,
                                            // Exempted and Non-GST rule depend on it.
                                            List<ValidateProduct> GetProductDetails = objBLGen.GetProductData(strMasterID, ref sError);  //Products indicator

                                            if (bTran_Exists)
                                            {
                                                // E-invoice vouchers must not mix reverse-charge
                                                // items with other items. Non-e-invoice vouchers of
                                                // iVType 7 and above are exempt from this rule.
                                                if (GetProductDetails.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && GetProductDetails.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                                {
                                                    FControls.FMessageBox.Show("e-Invoice is required to be generated separately for vouchers with Reverse Charge Items and for Other items. Please create separate invoices for reverse charge items and other items.", "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                // Without the e-invoice flag, the mixing rule
                                                // applies only up to iVType 6, with a shorter
                                                // message.
                                                if (!(lstvoucherssections[0].iVType > 6))
                                                {
                                                    if (GetProductDetails.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && GetProductDetails.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                                                    {
                                                        FControls.FMessageBox.Show("Please enter a separate invoice for Reverse Charge products.", "DradeVel", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                        return false;
                                                    }
                                                }
                                            }

                                            int iRateValue = 0;
                                            // From the IGST28 date on, the product validation uses
                                            // the budget28 rate slab. Earlier dates pass 0.
                                            if (idocDate >= (int)budget_rateslab_Implement.IGST28)
                                            {
                                                iRateValue = (int)budgetValid_ratesSlab.budget28;
                                            }
                                            sError = string.Empty;
                                            // ProductValidation receives the joined ids, the rate
                                            // slab, the turnover figure, the e-invoice flag and
                                            // the company. Line breaks are removed from its
                                            // messages before they join lst.
                                            List<string> lstArray = objInvoiceValidation.ProductValidation(strMasterID, ref sError, iRateValue, objSetting.fAggregateTurnOverLFY, bTran_Exists, iCompanyId);

                                            if (lstArray.Count > 0)
                                            {
                                                foreach (string strMessages in lstArray)
                                                {
                                                    lst.Add(strMessages.Replace(Environment.NewLine, ""));
                                                }
                                            }

                                            // ValidateDBData keeps the product categories for the
                                            // per-row Nil, Exempted and Non-GST check below.
                                            ValidateDBData = GetProductDetails;
                                        }
                                    }

                                    // Rates are compared as doubles. CGST and SGST are added as
                                    // decimals before conversion, so 0.05 + 0.05 becomes 0.10 and
                                    // matches the 0.1 slab exactly.
                                    List<double> arrTaxrates = new List<double>();

                                    arrTaxrates.Add(0);
                                    arrTaxrates.Add(0.1);
                                    arrTaxrates.Add(0.25);
                                    arrTaxrates.Add(1);
                                    arrTaxrates.Add(1.5);
                                    arrTaxrates.Add(3);
                                    arrTaxrates.Add(5);
                                    arrTaxrates.Add(6);
                                    arrTaxrates.Add(7.5);
                                    arrTaxrates.Add(12);
                                    arrTaxrates.Add(18);
                                    arrTaxrates.Add(28);

                                    if (lstRowDetails.Count > 0)
                                    {
                                        for (int i = 0; i < lstRowDetails.Count; i++)
                                        {
                                            int iRowIdx = lstRowDetails[i].Row;
                                            irowindex = iRowIdx;
                                            // Row numbers in messages are one-based, so BodyData
                                            // index 0 is reported as "Row No: 1".
                                            iRowIdx = irowindex + 1;

                                            if (ValidateDBData != null && ValidateDBData.Count > 0)
                                            {
                                                // A row whose product is missing from the product
                                                // data skips the category rule and goes straight to
                                                // the rate rules.
                                                if (ValidateDBData.Where(x => x.iMasterId == lstRowDetails[i].MasterId).Count() > 0)
                                                {
                                                    string sProdCategory = ValidateDBData.Where(x => x.iMasterId == lstRowDetails[i].MasterId).ToList()[0].ProdCategory;

                                                    // Nil, exempted and non-GST products must carry no
                                                    // tax. A row that fails skips all further rate
                                                    // checks.
                                                    if (sProdCategory == "Nil" || sProdCategory == "Exempted" || sProdCategory == "Non-GST")
                                                    {
                                                        // The category test adds IGST, CGST and SGST only. A
                                                        // Nil, Exempted or Non-GST product carrying only
                                                        // cess passes this rule.
                                                        if (lstRowDetails[i].IGST + lstRowDetails[i].CGST + lstRowDetails[i].SGST > 0)
                                                        {
                                                            lst.Add("Row No: " + iRowIdx + " Nil/Exempted/Non-GST products does not allow tax rates.." + Environment.NewLine);
                                                            continue;
                                                        }
                                                    }
                                                }
                                            }

                                            // Invoices and notes (iVType up to 4) get the slab
                                            // test. Later types get only the pairing and IGST
                                            // rules.
                                            if (lstvoucherssections[0].iVType <= 4)
                                            {
                                                // A row may carry IGST or CGST+SGST, never both.
                                                if (lstRowDetails[i].IGST > 0 && (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0))
                                                {
                                                    lst.Add("Row No: " + iRowIdx + " GST rate must be either IGST or CGST and SGST..");
                                                }
                                                else if (lstRowDetails[i].IGST > 0)
                                                {
                                                    // IGST is tested on its own value, so 18 passes
                                                    // while 20 adds the invalid-rate message. A row with
                                                    // no rates skips the slab tests.
                                                    if (!(arrTaxrates.Contains(Convert.ToDouble(lstRowDetails[i].IGST))))
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " has invalid tax rate(s).");
                                                    }
                                                }
                                                else if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                {
                                                    // Different CGST and SGST, such as 9 and 6, add the
                                                    // mismatch message, and the slab test is skipped for
                                                    // that row.
                                                    if (lstRowDetails[i].CGST != lstRowDetails[i].SGST)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " has CGST and SGST are different tax rates..");
                                                    }
                                                    else
                                                    {
                                                        // The combined CGST+SGST rate must be a listed slab.
                                                        // For example, 9+9=18 and 2.5+2.5=5 pass, while
                                                        // 4+4=8 fails. IGST is checked on its own value.
                                                        if (!arrTaxrates.Contains(Convert.ToDouble(lstRowDetails[i].CGST + lstRowDetails[i].SGST)))
                                                        {
                                                            lst.Add("Row No: " + iRowIdx + " has invalid tax rate(s).");
                                                        }
                                                    }
                                                }

                                                // When the company itself is an SEZ unit or
                                                // developer, every row must be IGST-only.
                                                if (iTaxpayerType == (int)TaxPayer_Consts.SEZUnit || iTaxpayerType == (int)TaxPayer_Consts.SEZDeveloper)
                                                {
                                                    if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)..");
                                                        continue;
                                                    }
                                                }

                                                // objEInvGetGSTIN1 is never null, because it starts
                                                // as a new object and is replaced only by a non-null
                                                // response. Its TxpType is set only when the buyer
                                                // lookup succeeded, and otherwise the export and
                                                // state rules apply.
                                                if (objEInvGetGSTIN1 != null && (objEInvGetGSTIN1.TxpType == "SEZ" || objEInvGetGSTIN1.TxpType == "SED"))
                                                {
                                                    if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only for SEZ unit or SEZ Developer.");
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Export sales other than deemed export allow IGST
                                                    // only.
                                                    if ((blnExportTransaction && sExport_BusinessType == "EXP" && iExportType != (int)Export_Type.DBK))
                                                    {
                                                        // Deemed export (DBK) is left out of the IGST-only
                                                        // rule, so its rows fall under no state rule here
                                                        // and may carry either IGST or CGST and SGST.
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only.");
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Same-state supplies allow only CGST+SGST.
                                                        // Inter-state or SEZ/exporter supplies allow only
                                                        // IGST.
                                                        if (iIsIGstrefVou == 0)
                                                        {
                                                            // With iIsIGstrefVou 0 a row may not carry IGST.
                                                            // With 1 it may not carry CGST or SGST. Rows with no
                                                            // rates pass both.
                                                            if (lstRowDetails[i].IGST > 0)
                                                            {
                                                                lst.Add("Row No:" + iRowIdx + " allow CGST and SGST tax rates only.");
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                            {
                                                                lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only.");
                                                                continue;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Types above 4 get the same rules without the slab
                                                // check.
                                                if (lstRowDetails[i].IGST > 0 && (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0))
                                                {
                                                    lst.Add("Row No: " + iRowIdx + " GST tax must be either IGST or CGST and SGST..");
                                                }
                                                else if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                {
                                                    // For types above 4, unequal CGST and SGST add a
                                                    // message, but there is no slab test, so any
                                                    // matching pair such as 4 and 4 passes.
                                                    if (lstRowDetails[i].CGST != lstRowDetails[i].SGST)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " has CGST and SGST are different tax..");
                                                    }
                                                }

                                                // The SEZ-supplier rule uses the company's or tag's
                                                // taxpayer type, so it applies to every row whatever
                                                // the buyer is.
                                                if (iTaxpayerType == (int)TaxPayer_Consts.SEZUnit || iTaxpayerType == (int)TaxPayer_Consts.SEZDeveloper)
                                                {
                                                    if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only for SEZ unit or SEZ Developer(Supplier)..");
                                                        continue;
                                                    }
                                                }

                                                if (objEInvGetGSTIN1 != null && (objEInvGetGSTIN1.TxpType == "SEZ" || objEInvGetGSTIN1.TxpType == "SED"))
                                                {
                                                    if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                    {
                                                        lst.Add("Row No: " + iRowIdx + " allow IGST tax rate only for SEZ unit or SEZ Developer.");
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // The IGST decision for types above 4 always comes
                                                    // from the state comparison and the SEZ or exporter
                                                    // override made in the fallback branch above.
                                                    if (iIsIGstrefVou == 0)
                                                    {
                                                        if (lstRowDetails[i].IGST > 0)
                                                        {
                                                            lst.Add("Row No:" + iRowIdx + " allow CGST and SGST tax only.");
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (lstRowDetails[i].CGST > 0 || lstRowDetails[i].SGST > 0)
                                                        {
                                                            lst.Add("Row No: " + iRowIdx + " allow IGST tax only.");
                                                            continue;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Any message in lst, from any stage, leads to the dialog and returns
                            // false. An empty lst goes on to the recharge check.
                            if (lst.Count > 0)
                            {
                                // Distinct is needed because the ISFlag pass and the e-invoice
                                // pass can add the same message for the same account.
                                lst = lst.Distinct().ToList();
                                for (int i = 0; i < lst.Count; i++)
                                {
                                    // Each distinct message ends with a line break, so the dialog
                                    // and the log show one message per line in the order they were
                                    // found.
                                    strDuplicate = strDuplicate + lst[i] + Environment.NewLine;
                                }

                                if (!string.IsNullOrEmpty(strDuplicate))
                                {
                                    // The log file name carries today's date as ddMMyyyy, for
                                    // example GSTInvoiceEntry_05032024.log on 5 March 2024, so
                                    // messages written on the same day share one file name.
                                    string strTime = "GSTInvoiceEntry_" + System.DateTime.Now.ToString("ddMMyyyy") + ".log";
                                    var objBLGSTR1 = new BLGSTR1();

                                    FDtlsMessgebox FUI = new FDtlsMessgebox();
                                    FUI.AddOption("Ok", "It will open Invoice log");
                                    FUI.AddOption("Cancel", "Return to screen");
                                    // The dialog offers to open the log. It does not let the user
                                    // save anyway, because the method returns false after either
                                    // choice.
                                    FUI.Show("GST Invoice log", " Invoice Entry is not valid. Do you want to check the log?", " Else Select Cancel", false, true);

                                    int selOption = FUI.SelectedOption;
                                    // Option 0 is "Ok". The log is written in both cases; the last
                                    // argument is true only when the user chose to open it.
                                    if (selOption == 0)
                                    {
                                        // Both calls write the same text under the same heading.
                                        // Only the final argument differs, and it is true only
                                        // when the user chose to open the log.
                                        objBLGen.GSTRUploadLogOpen("GST Validations", strDuplicate, strTime, true);
                                    }
                                    else
                                    {
                                        objBLGen.GSTRUploadLogOpen("GST Validations", strDuplicate, strTime, false);
                                    }
                                }
                                // Any collected message blocks the save, whichever log option the
                                // user picks.
                                return false;
                            }
                            else
                            {
                                //rechargepage
                                if (bTran_Exists)
                                {
                                    // The recharge check runs only for e-invoice vouchers that
                                    // passed every validation. The Continue option still lets the
                                    // save go ahead.
                                    FResult fResult = (new Focus.GSTN.API.Clients.EWayBill()).checkpaymentgateway();
                                    if (fResult.iStatus == 1)
                                    {
                                        string sFocusCDID = objBLGen.GETFocus_CDID(false);
                                        long iCDID = 0;
                                        if (long.TryParse(sFocusCDID, out iCDID))
                                        {

                                        }

                                        // The taxpayer validation is sent with the parsed id, the
                                        // company code and the GSTIN held in objEInvoice, which is
                                        // the tag's GSTIN or the preferences GSTIN chosen earlier.
                                        TaxpayerValidate objTaxpayerval = new TaxpayerValidate();
                                        objTaxpayerval.iCDIDNo = iCDID;
                                        objTaxpayerval.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId);
                                        objTaxpayerval.sGSTINNo = objEInvoice.sGSTIN;
                                        // A new EWayBill client object is created for each call,
                                        // and the recharge URL below is built through another new
                                        // one.
                                        FResult fresultval = new Focus.GSTN.API.Clients.EWayBill().TaxPayerAPIValidate(objTaxpayerval);

                                        // Status 2 shows the returned message with a Recharge
                                        // choice and a Continue choice. Every other status ends
                                        // silently, and the method still returns true.
                                        if (fresultval.iStatus == 2)
                                        {
                                            var sErrorMsg = fresultval.sMessage;

                                            FDtlsMessgebox GUI = new FDtlsMessgebox();
                                            GUI.AddOption("Recharge", "It will redirect to recharge page");
                                            GUI.AddOption("Continue", "It will continue");
                                            GUI.Show("Focus-eInvoice", sErrorMsg, "", false, true);

                                            int selOption = GUI.SelectedOption;
                                            // Option 0 is "Recharge" and opens the recharge page
                                            // in the default browser. The save still continues.
                                            if (selOption == 0)
                                            {
                                                string sCompanycode = FConvert.CompanyCodeFromId(iCompanyId);
                                                string strURL = new Focus.GSTN.API.Clients.EWayBill().RechargeURLGeneration(iCDID, sCompanycode, "Focus9");
                                                System.Diagnostics.Process.Start(strURL);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                // Every path that did not return earlier ends here: an empty body, no preferences,
                // neither validation flag, or no messages collected.
                return true;
            }
            catch (Exception e)
            {
                // Any exception shows its message, is logged, and blocks the save.
                FControls.FMessageBox.Show(e.Message, "GST Invoice log", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // The failure goes to the same log file as the other diagnostic lines in this
                // method, prefixed with the current time and the method name.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTVoucherValidation : " + e.Message);
                return false;
            }
        }
    }
}

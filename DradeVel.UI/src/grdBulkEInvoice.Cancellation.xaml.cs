/*
 * Cancels the e-way bills and e-invoice IRNs of a batch of vouchers, then reports the outcome in
 * one summary. Credentials are resolved once before the loop: the company e-invoice credentials,
 * replaced by the multi-entity tag's user, password and GSTIN when preferences carry a tag. For
 * each voucher the e-way bill is cancelled first ("CANEWB"), and the IRN ("CANCEL") only if that
 * succeeded or there was no e-way bill. A successful IRN cancel clears the voucher's IRN-related
 * extra fields, saves the stored record and may suspend the voucher through the server API.
 * Per-voucher success and error lines are gathered and shown in a message box that can open a log.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

using Focus.Common.DataStructs;
using Focus.Transactions.UI;
using DradeVel.DataStructs;
using DradeVel.BL;
using Newtonsoft.Json;
using Focus.Conn;
using System.Windows.Forms;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdBulkEInvoice.xaml
    /// </summary>
    public partial class grdBulkEInvoice : Grid
    {
        #region Cancel E-Invoice and EWayBill

        /// <summary>
        /// Cancel EInvoice and EWayBill Methods
        /// </summary>
        /// <param name="_lstData"></param>
        /// <param name="iSuccessCount"></param>

        public bool CancelEInvoiceEWayBill(List<BulkEInvoiceData> _lstData, ref int iSuccessCount)
        {
            // Exceptions are logged and shown here and the method still returns true afterwards,
            // so false is returned only when credentials are missing.
            try
            {
                string sErrorMsg = string.Empty;
                bool IsAPIFalse = false;
                int iRow = 0;

                // The selected multi-entity tag id is used only for the tag credential lookup; a
                // non-numeric or out-of-Int16-range value throws and lands in the catch below.
                int iMasterTableCompId = Convert.ToInt16(foptMultyEntiyTag.SelectedID.ToString());
                int iYearId = FConvert.GetYearId(iCompId);
                // objPref is a shared field; its iTag decides which credentials are used and its
                // sGSTIN is the fallback GSTIN.
                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sErrorMsg);

                GSTEInvoice objGSTEInv = new GSTEInvoice();

                bool IsExactEInvoice = false;
                if (chkEWBeInvoice.IsChecked == true) { IsExactEInvoice = true; }

                GSTEInvoice objEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sErrorMsg);
                // Without a company e-invoice credential record, nothing is attempted and the
                // caller gets false.
                if (objEInvoice.iEInvoiceId <= 0)
                {
                    FControls.FMessageBox.Show("e-Invoice credentials not found", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                List<VoucherMapping> _lstVoucher = _BLEInvoice.GetEInvoiceVouchers(iCompId, ref sErrorMsg);
                // A positive tag means each voucher is sent with the tag master's user, password
                // and GSTIN instead of the company ones.
                if (objPref.iTag > 0)
                {
                    string sTableName = objBLGen.GetMasterTableName(iCompId, objPref.iTag, ref sErrorMsg);
                    string sTableSufix = sTableName.Substring(sTableName.LastIndexOf("_") + 1);

                    sErrorMsg = string.Empty;

                    objGSTEInv = objBLGen.GetEInvoiceTagCredentials(iCompId, objPref.iTag, iMasterTableCompId, ref sErrorMsg);
                    {
                        // A tag master id of zero or less means no credentials exist for the
                        // selected entity, so the whole batch is abandoned before any API call.
                        if (objGSTEInv.iTagMasterId > 0)
                        {
                            objEInvoice.sUserName = objGSTEInv.sUserName;
                            objEInvoice.sPassword = objGSTEInv.sPassword;
                            string sMultiEntityTagGSTIN = objBLGen.GetMultiEnityTagGSTIN(iCompId, objPref.iTag, objGSTEInv.iTagMasterId, ref sErrorMsg);
                            // A null or empty tag GSTIN is stored as an empty string, not as null.
                            objEInvoice.sGSTIN = string.IsNullOrEmpty(sMultiEntityTagGSTIN) ? "" : sMultiEntityTagGSTIN;
                            objGSTEInv.sGSTIN = string.IsNullOrEmpty(sMultiEntityTagGSTIN) ? "" : sMultiEntityTagGSTIN;
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [grdBulkEInvoice] GenerateEInvoice : e-Invoice Multi Entity Credentials data not exists.");
                            FControls.FMessageBox.Show("e-Invoice Multi Entity Credentials data not exists.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return false;
                        }

                    }
                }
                else
                {
                    // With no tag, the company credentials are kept and only the GSTIN comes from
                    // preferences.
                    objEInvoice.sGSTIN = objPref.sGSTIN;
                }

                List<int> _lstSuccess = new List<int>();
                List<string> _lstError = new List<string>();
                List<string> _lstSuccessDesc = new List<string>();

                foreach (BulkEInvoiceData _Bulkdata in _lstData)
                {
                    bool bEInvoice = false;
                    string sDGVResults = string.Empty;
                    string sCmbResults = string.Empty;
                    string sChkECancel = string.Empty;

                    // A voucher with neither an IRN nor an e-way bill number is recorded as an
                    // error and skipped without any API call.
                    if (string.IsNullOrWhiteSpace(_Bulkdata.IRNNumber) && string.IsNullOrWhiteSpace(_Bulkdata.EWBNumber))
                    {
                        _lstError.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] IRN and e-Way Bill not generated for cancel." + Environment.NewLine);
                        continue;
                    }

                    // The e-way bill payload is built only when an e-way bill number exists; an
                    // empty sCmbResults later signals that there is no e-way bill to cancel.
                    if (!string.IsNullOrWhiteSpace(_Bulkdata.EWBNumber))
                    {
                        CancelEWaybillData objCancelEWB = new CancelEWaybillData()
                        {
                            ewbNo = _Bulkdata.EWBNumber,
                            cancelRsnCode = "3", //Data Entry mistake
                            cancelRmrk = "Data Entry mistake",
                        };

                        sCmbResults = Newtonsoft.Json.JsonConvert.SerializeObject(objCancelEWB);
                    }

                    // Likewise, an empty sDGVResults means there is no IRN to cancel.
                    if (!string.IsNullOrWhiteSpace(_Bulkdata.IRNNumber))
                    {
                        CancelEInvoiceData objCancelEI = new CancelEInvoiceData()
                        {
                            Irn = _Bulkdata.IRNNumber,
                            CnlRsn = "2",//Data Entry Mistake
                            CnlRem = "Data Entry Mistake",
                        };
                        sDGVResults = Newtonsoft.Json.JsonConvert.SerializeObject(objCancelEI);
                    }

                    // The stored record for this voucher is changed in memory by the cancel steps
                    // below and saved only on a success path.
                    GenEInvoiceData objGenEInvoiceData = _BLEInvoice.GetGenEInvoiceData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, ref sErrorMsg);

                    int iRes = 0;
                    string sResults = string.Empty;

                    string sFocus_CDID = objBLGen.GETFocus_CDID(false);
                    long iFocus_CDID = 0;
                    // If the id does not parse, iFocus_CDID stays 0 and is sent as 0.
                    if (long.TryParse(sFocus_CDID, out iFocus_CDID)) { }
                    EInvoiceAPI objApi = new EInvoiceAPI();
                    objApi.iFocusCDID = iFocus_CDID;
                    objApi.iVoucherType = _Bulkdata.VoucherType;
                    objApi.sVoucherNo = _Bulkdata.VoucherNo;
                    objApi.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    objApi.sUserName = objEInvoice.sUserName;
                    objApi.sPassword = objEInvoice.sPassword;
                    objApi.sGSTIN = objEInvoice.sGSTIN;

                    EInvoiceAPIResponse objRES = new EInvoiceAPIResponse();

                    // Cleared so that errors left by the lookups above do not show up as API error
                    // text.
                    sErrorMsg = string.Empty;

                    // On failure sResults keeps the e-way bill error for the error line; on
                    // success the record's e-way bill status becomes 0 and the reason and cancel
                    // date are written to extra fields, but the record itself is not saved yet.
                    if (!string.IsNullOrWhiteSpace(sCmbResults))
                    {
                        objApi.sAPIaction = "CANEWB";
                        int iDGRow = 0;
                        bEInvoice = _BLEInvoice.EInvoiceAPI(objApi, sCmbResults, ref objRES, ref sErrorMsg, ref iDGRow);
                        if (!bEInvoice)
                        {
                            sResults = sErrorMsg;
                        }
                        else
                        {
                            objGenEInvoiceData.sEWayBillCancelDate = string.IsNullOrWhiteSpace(objRES.CancelDate) ? "" : objRES.CancelDate;
                            objGenEInvoiceData.iEWayBillStatus = 0;

                            objBLGen.UpdateExtraFieldData(iCompId, objApi.iVoucherType, objApi.sVoucherNo, "EWBReason", "7", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, objApi.iVoucherType, objApi.sVoucherNo, "EWBCancelDt", objRES.CancelDate, ref sErrorMsg);
                        }
                    }

                    // The IRN is cancelled only if the e-way bill cancel succeeded or was not
                    // needed. Example: an e-way bill is present and its cancel fails, so bEInvoice
                    // is false and sCmbResults is set; both branches are skipped and the final
                    // else reports the e-way bill error without attempting the IRN.
                    if ((bEInvoice || string.IsNullOrWhiteSpace(sCmbResults)) && !string.IsNullOrWhiteSpace(sDGVResults))
                    {
                        objApi.sAPIaction = "CANCEL";
                        objApi.sUserName = objEInvoice.sUserName;
                        objApi.sPassword = objEInvoice.sPassword;
                        objApi.sGSTIN = objEInvoice.sGSTIN;
                        // A fresh response object keeps the IRN result from reusing fields of the
                        // e-way bill response.
                        objRES = new EInvoiceAPIResponse();
                        int iDGrr = 0;

                        // This branch runs only when the voucher has an IRN to cancel. The voucher
                        // then counts as a success or a failure based only on what this call returns.
                        bool bInvoicCancel = _BLEInvoice.EInvoiceAPI(objApi, sDGVResults, ref objRES, ref sErrorMsg, ref iDGrr);

                        if (bInvoicCancel)
                        {
                            objGenEInvoiceData.sEInvCancelDate = string.IsNullOrWhiteSpace(objRES.CancelDate) ? "" : objRES.CancelDate;
                            objGenEInvoiceData.iStatus = 0;

                            // The save and extra-field updates each report into sErrorMsg, but
                            // none of these results are checked, so a failed update still counts
                            // as a success.
                            sErrorMsg = string.Empty;
                            _BLEInvoice.SaveGenEInvoiceData(iCompId, objGenEInvoiceData, ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "IRNNumber", "", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "QRCode", "", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "AckNo", "", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "AckDt", "", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "EINVReason", "2", ref sErrorMsg);
                            objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "EINVCancelDt", objGenEInvoiceData.sEInvCancelDate, ref sErrorMsg);

                            // When both were cancelled, the e-way bill cancel date is written
                            // again, now set to the IRN cancel date.
                            if (bEInvoice)
                            {
                                objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "EWBReason", "7", ref sErrorMsg);
                                objBLGen.UpdateExtraFieldData(iCompId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, "EWBCancelDt", objGenEInvoiceData.sEInvCancelDate, ref sErrorMsg);
                            }

                            int VoucherStatus = 2;
                            // Status 2 is stored against the record id read at the top of the
                            // loop.
                            _BLEInvoice.UpdateEInvoiceStatus(iCompId, objGenEInvoiceData.iId, VoucherStatus, ref sErrorMsg);

                            // The server URL comes from ERPXML\ServerSettings.xml under the
                            // application folder; if the file is missing or names no server, the
                            // suspend step is skipped with no message.
                            string sServerPath = "";
                            string filepath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "ERPXML\\ServerSettings.xml";
                            if (File.Exists(filepath))
                            {
                                string sServerName = objBLGen.GetServerNameFromServerSettings(filepath);
                                if (!string.IsNullOrEmpty(sServerName))
                                {
                                    sServerPath = "http://" + sServerName + "/Focus8API";
                                }
                            }
                            if (!string.IsNullOrEmpty(sServerPath))
                            {
                                // The session id is read from application properties, and the
                                // login and log ids are fixed to 1.
                                string sSessionId = Convert.ToString(System.Windows.Application.Current.Properties["SessionId"]);

                                TransVoucherW _TransVoucher = new TransVoucherW();
                                _TransVoucher.iCompId = iCompId;
                                _TransVoucher.iLoginId = 1;
                                _TransVoucher.iLogId = 1;
                                _BLEInvoice.SuspendCancelVoucher(iCompId, sServerPath, sSessionId, _Bulkdata.VoucherType, _Bulkdata.VoucherNo, _TransVoucher);
                            }

                            // IsAPIFalse records that at least one voucher had both documents
                            // cancelled, which selects the combined wording in the final summary.
                            if (bEInvoice)
                            {
                                IsAPIFalse = true;
                                // The e-way bill number shown here is taken from the IRN cancel
                                // response, not from the input row.
                                _lstSuccessDesc.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] e-Waybill No [" + objRES.ewayBillNo + "] is cancelled on the respective Portal and IRN [" + objRES.Irn + "] is cancelled successfully");
                            }
                            else
                            {
                                _lstSuccessDesc.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] IRN [" + objRES.Irn + "] is cancelled successfully");
                            }
                            continue;
                        }
                        else
                        {
                            // On this path sResults is still empty, because the e-way bill step
                            // either succeeded or never ran, so the line holds the IRN error text.
                            sResults = sResults + " " + sErrorMsg;
                            _lstError.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] API Error : " + sResults);
                            continue;
                        }
                    }
                    else if (bEInvoice)
                    {
                        // The voucher had an e-way bill but no IRN, and the e-way bill cancel succeeded.
                        sErrorMsg = string.Empty;
                        // Saves the e-way bill status and cancel date set in the e-way bill
                        // branch; the IRN fields are left untouched.
                        _BLEInvoice.SaveGenEInvoiceData(iCompId, objGenEInvoiceData, ref sErrorMsg);
                        _lstSuccessDesc.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] e-Waybill No [" + _Bulkdata.EWBNumber + "] is cancelled on the respective Portal");
                        continue;
                    }
                    else
                    {
                        // Reached when the e-way bill cancel failed, so sResults holds that error
                        // and any IRN on the voucher is left as it is.
                        _lstError.Add("[" + _Bulkdata.VoucherName + " : " + _Bulkdata.VoucherNo + "] API Error : " + sResults);
                        continue;
                    }
                }

                string sSuccessResults = string.Empty;
                string sErrorResults = string.Empty;
                string sErrorMessage = string.Empty;
                if (_lstSuccessDesc.Count > 0)
                {
                    // iSuccessCount is assigned only when something succeeded; otherwise it keeps
                    // the value the caller passed in.
                    iSuccessCount = _lstSuccessDesc.Count;
                    for (int k = 0; k < _lstSuccessDesc.Count; k++)
                    {
                        sSuccessResults = sSuccessResults + _lstSuccessDesc[k] + Environment.NewLine;
                    }
                }

                if (_lstError.Count > 0)
                {
                    for (int k = 0; k < _lstError.Count; k++)
                    {
                        sErrorResults = sErrorResults + _lstError[k] + Environment.NewLine;
                    }
                }

                // All succeeded, so an information box is shown. With errors, a Yes/No prompt
                // appears instead. With no successes and no errors, for example an empty input
                // list, no message is shown at all.
                if (iSuccessCount > 0 && string.IsNullOrWhiteSpace(sErrorResults))
                {
                    if (IsAPIFalse)
                    {
                        FControls.FMessageBox.Show("IRN and e-Way Bill cancelled successfully", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                    else
                    {
                        FControls.FMessageBox.Show("IRN cancelled successfully", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(sErrorResults))
                {
                    // The log file is named by the current date in day-month-year order, so runs
                    // on the same day share one file name.
                    string sEInvoicelogFileName = "eInvoice_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                    if (iSuccessCount > 0)
                    {
                        if (IsAPIFalse)
                        {
                            // This prefix is added only when some vouchers succeeded, so a batch
                            // that failed entirely gets just the failure question.
                            sErrorMessage = "IRN and e-Way Bill cancelled successfully and some vouchers ";
                        }
                        else
                        {
                            sErrorMessage = "IRN cancelled successfully and some vouchers ";
                        }
                    }

                    sErrorMessage += "IRN or e-Way Bill cancel failed, Do you want to check the log?";
                    // Either answer passes the success lines followed by the error lines to the
                    // log writer; only the last argument differs, true for Yes and false for No.
                    if (FControls.FMessageBox.Show(sErrorMessage, "Focus8GST", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information) == System.Windows.MessageBoxResult.Yes)
                    {
                        _BLEInvoice.EInvoiceLogOpen("e-Invoice", sSuccessResults + sErrorResults, sEInvoicelogFileName, true);
                    }
                    else
                    {
                        _BLEInvoice.EInvoiceLogOpen("e-Invoice", sSuccessResults + sErrorResults, sEInvoicelogFileName, false);
                    }

                }

            }
            catch (Exception Ex)
            {
                // Only the exception message is logged and shown, not the voucher that was being
                // processed when it was thrown.
                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " CancelEInvoiceEWayBill : " + Ex.Message);
                FControls.FMessageBox.Show(Ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            return true;
        }
        #endregion
    }
}

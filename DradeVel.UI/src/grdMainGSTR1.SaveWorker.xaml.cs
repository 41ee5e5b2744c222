/*
 * Saves the checked GSTR1 invoices to the returns API from a BackgroundWorker. The whole DoWork
 * body runs on the UI thread through Dispatcher.Invoke, in a fixed order: validate the filing
 * credentials for the chosen period, collect the checked rows, build the save JSON, get an access
 * token (either returned directly or obtained through the OTP popup), then send the RETSAVE call.
 * Each API status code decides whether the reference id is recorded with flag "1" or "0", whether
 * the invoices are marked synced, and what is logged and shown. The methods share the sError field
 * and the objBLGen and objBLRF objects of the partial class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using FControls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Web.Script.Serialization;
using System.ComponentModel;
using System.Windows.Media.Animation;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.Help;
using Focus.GSTN.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
        #region Other Functions

        /// <summary>
        /// Every failure path ends in a message box rather than e.Result or e.Cancel, so the
        /// completed handler gets no outcome to act on.
        /// </summary>
        public void GSTR1savebw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {

                // The delegate reads cmbMonths, foptMultyEntiyTag and fgUnsyncedData and opens
                // modal dialogs, which must happen on the UI thread. Invoke is synchronous, so the
                // worker thread waits until the whole save flow finishes.
                this.Dispatcher.Invoke(() =>
                {
                    Int32 iFocusCDID = 0;
                    string cmbValForYear = ""; string sGSTIN = "", sUserID = "", sStateCd = "";string sRetPeriod = "";
                    // Spaces are removed before the text goes to validation; the converted period
                    // from GetRetPeriod is used only later, for the JSON, the payload and the
                    // logs.
                    sRetPeriod = cmbMonths.Text.Trim().Replace(" ", "");

                    // sError is a class field, so it is cleared here so that text from an earlier
                    // run cannot show up in this run's messages.
                    sError = "";
                    int iEntityTag = -1;
                    // The selected entity is used only when objPref.iTag is above -1; otherwise -1
                    // is passed to validation.
                    if (objPref.iTag > -1) { iEntityTag = foptMultyEntiyTag.SelectedID; }

                    // On success the GSTIN, user id and state code come back through the ref
                    // arguments and feed the payload. On failure the message at the end is shown
                    // only if sError is not blank.
                    bool bIsvalid = new ClsDradeVel().IsValidReturnsPayloadData(iCompId, sRetPeriod, iEntityTag, ref sGSTIN, ref sUserID, ref sStateCd, ref sError);
                    if (bIsvalid)
                    {
                        sError = "";

                        List<GridB2CSInvoices> lstB2CSInvoices = new List<GridB2CSInvoices>();
                       
                        List<IDNameTag> lstUnsyncedInvoices = GetCheckedVnoVTypeBType(fgUnsyncedData, ref lstB2CSInvoices);

                        // A null or empty selection stops the flow before any JSON or API work,
                        // with "Selection is mandatory.".
                        if (lstUnsyncedInvoices != null && lstUnsyncedInvoices.Count > 0)
                        {

                            sRetPeriod = objBLGen.GetRetPeriod(sRetPeriod);

                            // A blank result ends the flow with the "Save GSTR1 Error" message,
                            // which carries whatever GetSaveGSTR1JSON put in sError.
                            string JsonData = GetSaveGSTR1JSON(sRetPeriod, ref sError);
                            if (!string.IsNullOrWhiteSpace(JsonData))
                            {
                                // Convert.ToInt32 throws on text that is not a number, and that
                                // exception ends up in the outer catch.
                                iFocusCDID = Convert.ToInt32(objBLGen.GETFocus_CDID(false));

                                ReturnsAPIPayload objPayload = new ReturnsAPIPayload();
                                objPayload.iFocusCDID = iFocusCDID;
                                // jsondata stays empty for the token request; the invoice JSON is
                                // attached only at the save step.
                                objPayload.userid = sUserID; objPayload.gstin = sGSTIN; objPayload.statecd = sStateCd; objPayload.jsondata = "";
                                objPayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                                objPayload.otp = ""; objPayload.apiaction = "OTPREQUEST";
                                string sResult = "";

                                sError = "";
                                // A false return skips both the OTP popup and the save, and the
                                // "Save GSTR1 API error" message is shown instead.
                                bool ret = objBLGen.GSTReturnsAPIAccessToken(objPayload, ref sResult, ref sError);
                                if (ret)
                                {
                                    // An empty result means no token came back, so the user is
                                    // asked for an OTP. A non-empty result is taken as the access
                                    // token itself.
                                    if (string.IsNullOrEmpty(sResult))
                                    {
                                        int iSessionTimeout = 10;

                                        wndOTPPopup opotp = new wndOTPPopup(objPayload, iSessionTimeout);
                                        // ShowDialog blocks here; this works only because the code
                                        // is already running on the dispatcher thread.
                                        opotp.ShowDialog();
                                        if (opotp.bOTPVerify == true)
                                        {
                                            objPayload = opotp.AuthTokenPayload;
                                        }
                                        else
                                        {
                                            // The popup's payload replaces the local one even when
                                            // verification fails, so its accesstoken decides the
                                            // next step. The error text is shown only when the
                                            // payload carries one.
                                            objPayload = opotp.AuthTokenPayload; if (!string.IsNullOrWhiteSpace(Convert.ToString(objPayload.error)))
                                            {
                                                sError = objPayload.error.ToString(); if (!string.IsNullOrEmpty(sError)) { sError = "Auth token failed - " + sError; } else { sError = "Auth token failed"; }
                                                FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        objPayload.accesstoken = sResult;
                                    }

                                    // With no token nothing more happens, and no message is shown
                                    // beyond any already given by the OTP branch.
                                    if (!string.IsNullOrWhiteSpace(objPayload.accesstoken))
                                    {
                                        // The same payload object is reused for the save, so the
                                        // OTP text is cleared and the action is switched before
                                        // the JSON and the period are added.
                                        objPayload.otp = "";
                                        objPayload.apiaction = "RETSAVE";
                                        objPayload.retperiod = sRetPeriod;
                                        objPayload.jsondata = JsonData;

                                        sError = "";string sSaveResponse = "";
                                        ReturnsStatusInfo objReturnsStatusInfo = new ReturnsStatusInfo();
                                        // The first argument 1 and the "RETSAVE" action select the
                                        // save call; a true return with a null status object falls
                                        // through to the plain success message that shows sSaveResponse.
                                        ret = objBLGen.GSTReturnsAPI(1, objPayload, ref sSaveResponse, ref objReturnsStatusInfo, ref sError);
                                        if (ret)
                                        {
                                            if (objReturnsStatusInfo != null)
                                            {
                                                // "P" and "IP" are the only codes that mark the
                                                // selected invoices as synced; any other code records
                                                // the reference id with flag "0" and leaves the
                                                // invoices unsynced.
                                                if (objReturnsStatusInfo.data.status_cd == "P" || objReturnsStatusInfo.data.status_cd == "IP")
                                                {

                                                    // Reference id recorded with flag "1", the only
                                                    // place this method passes "1".
                                                    objBLRF.SaveAPIDetails(iCompId, sGSTIN, sUserID, sRetPeriod, "GSTR1", "Save GSTR1", objReturnsStatusInfo.data.reference_id, "1",
                                                                                                                                  Environment.MachineName, DateTime.Now, true);

                                                    string cmbVal = "";
                                                    // The invoices marked here are the rows collected at
                                                    // the start, before the OTP dialog, so rows checked
                                                    // or unchecked while the dialog was open are not
                                                    // picked up.
                                                    objBLRF.SaveReturnsFilingStatus(iCompId, 1, lstUnsyncedInvoices, ref cmbVal);

                                                    FMessageBox.Show("Data is successfully processed.", "BeldaVik",
                                                                                                        MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                                else if (objReturnsStatusInfo.data.status_cd == "PE")
                                                {
                                                    // Processed-with-errors status: the reference id is
                                                    // stored with flag "0" and the invoices stay
                                                    // unsynced.
                                                    objBLRF.SaveAPIDetails(iCompId, sGSTIN, sUserID, sRetPeriod, "GSTR1", "Save GSTR1", objReturnsStatusInfo.data.reference_id, "0",
                                                                                                                                   Environment.MachineName, DateTime.Now, true);

                                                    string statusdata = "";
                                                    if (objReturnsStatusInfo.data.error_report != null)
                                                    {
                                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                                        // The error report object is turned into JSON text.
                                                        // That text is written to the log and appended
                                                        // directly after the message, with no separator.
                                                        string result = js.Serialize(objReturnsStatusInfo.data.error_report);
                                                        statusdata = result.ToString();
                                                    }

                                                    // The log name is built from the GSTIN and the
                                                    // converted period, so each GSTIN and period pair
                                                    // gets its own returns log.
                                                    if (!string.IsNullOrWhiteSpace(statusdata))
                                                    { FConvert.LogFile("Returns_" + sGSTIN + "_" + sRetPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 PE Response: " + statusdata); }

                                                    FMessageBox.Show("Data Processed with errors." + statusdata, "BeldaVik",
                                                                                                        MessageBoxButton.OK, MessageBoxImage.Information);

                                                }
                                                else if (objReturnsStatusInfo.data.status_cd == "ER")
                                                {
                                                    // Error status: same "0" recording as the
                                                    // processed-with-errors branch, but the message is
                                                    // built from the report's code and description
                                                    // fields instead of the serialized object.
                                                    objBLRF.SaveAPIDetails(iCompId, sGSTIN, sUserID, sRetPeriod, "GSTR1", "Save GSTR1", objReturnsStatusInfo.data.reference_id, "0",
                                                                                                                                    Environment.MachineName, DateTime.Now, true);

                                                    string sErrorMSG = "";
                                                    if (objReturnsStatusInfo.data.error_report != null)
                                                    {
                                                        
                                                        if (!string.IsNullOrEmpty(objReturnsStatusInfo.data.error_report.error_cd))
                                                        {
                                                            sErrorMSG = "Error Code: " + objReturnsStatusInfo.data.error_report.error_cd;
                                                        }
                                                        // With both fields set the text reads "Error Code: X
                                                        // and Description: Y". With only a message it reads
                                                        // "Error Description: Y". With neither it stays
                                                        // empty, yet the log line and error box are still
                                                        // produced.
                                                        if (!string.IsNullOrEmpty(objReturnsStatusInfo.data.error_report.error_msg))
                                                        {
                                                            sErrorMSG += string.IsNullOrEmpty(sErrorMSG) ? "Error Description: " + objReturnsStatusInfo.data.error_report.error_msg
                                                                     : " and Description: " + objReturnsStatusInfo.data.error_report.error_msg;
                                                        }
                                                    }
                                                    FConvert.LogFile("Returns_" + sGSTIN + "_" + sRetPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 ER Response: " + sErrorMSG);

                                                    FMessageBox.Show("Data Processed with errors." + sErrorMSG, "BeldaVik",
                                                                                                        MessageBoxButton.OK, MessageBoxImage.Error);

                                                }
                                                else
                                                {
                                                    // Any other status code also records flag "0". The
                                                    // raw code and reference id are logged and shown so
                                                    // the user can follow up.
                                                    objBLRF.SaveAPIDetails(iCompId, sGSTIN, sUserID, sRetPeriod, "GSTR1", "Save GSTR1", objReturnsStatusInfo.data.reference_id, "0",
                                                                                                                                    Environment.MachineName, DateTime.Now, true);
                                                    FConvert.LogFile("Returns_" + sGSTIN + "_" + sRetPeriod, DateTime.Now.ToString() + " [Controller] : Upload GSTR1 Response status: " + objReturnsStatusInfo.data.status_cd);
                                                    FMessageBox.Show("Save GSTR1 API status - " + objReturnsStatusInfo.data.status_cd + ", Reference Id: " + objReturnsStatusInfo.data.reference_id, "BeldaVik",
                                                                                                        MessageBoxButton.OK, MessageBoxImage.Information);
                                                }

                                            }
                                            else
                                            {
                                                // A successful call with a null status object falls
                                                // through to here, and the raw response text is
                                                // shown.
                                                FMessageBox.Show("Save GSTR1 API success - " + sSaveResponse,  "BeldaVik",
                                                                                                         MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                        }
                                        else
                                        {
                                            // The text comes from GSTReturnsAPI unchanged, with no
                                            // prefix, unlike the token failure message.
                                            FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                                else { FMessageBox.Show("Save GSTR1 API error - " + sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error); }
                            }
                            else { FMessageBox.Show("Save GSTR1 Error - " + sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information); }
                        }
                        else
                        {
                            FMessageBox.Show("Selection is mandatory.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // A validation failure with blank sError ends silently.
                        if (!string.IsNullOrWhiteSpace(sError))
                        { FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error); }
                    }
                });
            }
            catch (Exception ex)
            {
                // Dispatcher.Invoke rethrows exceptions from the delegate on the worker thread, so
                // failures anywhere in the flow arrive here.
                string sEr = DateTime.Now.ToString() + " [grdMainGSTR1] GSTR1savebw_DoWork : " + ex.Message; 
                FConvert.LogFile("TalroFen.log", sEr);
                // This catch runs on the worker thread, so the error box is sent back through the
                // dispatcher.
                this.Dispatcher.Invoke(() => { FMessageBox.Show("Save GSTR1 Error - " + ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error); });
            }

        }

        /// <summary>
        /// The only work on completion is creating and disposing an OverrideCursor with the arrow
        /// cursor. Any exception is logged to the same log file that DoWork uses, with no message
        /// box.
        /// </summary>
        private void GSTR1savebw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                    
                }
            }
            catch (Exception ex)
            {
                string sEr = DateTime.Now.ToString() + " [grdMainGSTR1] GSTR1savebw_RunWorkerCompleted : " + ex.Message;
                FConvert.LogFile("TalroFen.log", sEr);
            }
        }
        #endregion
    }
}

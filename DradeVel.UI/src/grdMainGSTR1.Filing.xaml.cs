/*
 * Drives GSTR1 filing from this grid. A BackgroundWorker is started or cancelled, and its DoWork
 * handler runs the whole flow on the UI thread: it validates the company's GSTIN settings and gets
 * an access token, showing an OTP dialog when none comes back. It then fetches the return summary
 * for user review and issues RETNEWPTF, EVCOTP and RETFILE in that order on one reused
 * ReturnsAPIPayload. Each later call is made only after the earlier ones succeed, except that two
 * known "already submitted/freezed" errors from RETNEWPTF still let filing go on. The field sError
 * is cleared around each business-layer call and carries failure text into message boxes. The file
 * also holds filter predicates and sply_ty setters that classify invoices and JSON rows by
 * comparing their place of supply with iPrefPlaceofSupply.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models.GSTR1;
using ATJs = TelsaRix.Schema.Models.GSTR1.AT_Outward;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// Acts as a toggle. If the worker is idle, it starts the filing flow. If the worker is
        /// busy and no cancel has been requested yet, it requests cancellation. A second call while
        /// busy with a cancel already pending changes nothing.
        /// </summary>
        public void FileGSTR1_Data()
        {
            try
            {
                if (!GSTR1filebw.IsBusy)
                {
                    GSTR1filebw.RunWorkerAsync();
                    using (new OverrideCursor(Cursors.Wait)) { }
                }
                else if (!GSTR1filebw.CancellationPending)
                {
                    GSTR1filebw.CancelAsync();
                }
                // Reached on both paths, after the worker has been started or cancelled; the
                // filing flow reports no progress.
                GSTR1filebw.WorkerReportsProgress = false;
                using (new OverrideCursor(Cursors.Arrow)) { }
            }
            catch (Exception ex)
            {
                // Only a timestamp and the exception message are written to FocusGSPAPI.log.
                // Nothing is shown to the user. The log label differs from this method's name, so
                // search the log by that label.
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GETGSTR1data_website : " + ex.Message);
            }
        }


        /// <summary>
        /// Runs after DoWork returns and only resets the cursor. e.Error, e.Cancelled and e.Result
        /// are not read, so outcomes are reported only by the message boxes inside DoWork.
        /// </summary>
        private void GSTR1filebw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GSTR1filebw_RunWorkerCompleted : " + ex.Message);
            }
        }

        /// <summary>
        /// All work is wrapped in Dispatcher.Invoke. The worker thread only waits while the UI
        /// thread reads the month and entity controls, calls the business layer and shows modal
        /// dialogs. Any change that moves code out of the delegate must keep control access and
        /// ShowDialog calls on the UI thread.
        /// </summary>
        private void GSTR1filebw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    int iReturnsGSTNCDID = 0;
                    string sqry = string.Empty;
                    string sRetPeriod = string.Empty;
                    string sGSTNin = string.Empty;
                    string sGSTNuid = string.Empty;
                    string sstatecode = string.Empty;
                    // The month label loses its surrounding and inner spaces before validation; it
                    // is converted to the API period format only after the GSTIN settings pass.
                    sRetPeriod = ((ComboBox)cmbMonths).Text.Trim().Replace(" ", "");
                    sError =string.Empty;
                    int iTagVal = -1;
                    // An entity tag is passed only when the preferences enable tagging (iTag >
                    // -1). Otherwise -1 is sent, meaning no tag filter.
                    if (objPref.iTag > -1) { iTagVal = foptMultyEntiyTag.SelectedID; }

                    ClsDradeVel objGSTen = new ClsDradeVel();
                    // On success this fills the GSTIN, GSTN user id and state code through the ref
                    // parameters. On failure, sError may carry the reason, which is shown at the
                    // end of the method.
                    bool bvalid = objGSTen.IsValidReturnsPayloadData(iCompId, sRetPeriod, iTagVal,ref sGSTNin, ref sGSTNuid, ref sstatecode, ref sError);
                    if (bvalid)
                    {
                        sError = string.Empty;
                        // Converts the cleaned month text into the API return period. A blank
                        // result is treated as no month chosen and shows "Selection is mandatory."
                        sRetPeriod = objBLGen.GetRetPeriod(sRetPeriod);
                        if (!string.IsNullOrWhiteSpace(sRetPeriod))
                        {
                            iReturnsGSTNCDID = Convert.ToInt32(objBLGen.GETFocus_CDID(false));
                            // This single payload object is reused for every later API step. Each
                            // step overwrites apiaction, retperiod, otp and jsondata so that
                            // values from the previous call are not sent again.
                            ReturnsAPIPayload APIpayload = new ReturnsAPIPayload();
                            APIpayload.iFocusCDID = iReturnsGSTNCDID;
                            APIpayload.userid = sGSTNuid;
                            APIpayload.gstin = sGSTNin;
                            APIpayload.statecd = sstatecode;
                            APIpayload.jsondata = "";
                            APIpayload.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                            APIpayload.otp = "";
                            // The first call asks for an access token. The OTPREQUEST action is
                            // sent with otp and jsondata empty.
                            APIpayload.apiaction = "OTPREQUEST";
                            string sbuildRequest = string.Empty;                            
                           
                            sError =string.Empty;
                            // A true result with a non-empty sbuildRequest means a token is
                            // already available and is used directly. A true result with an empty
                            // sbuildRequest means the user must enter an OTP. A false result ends
                            // the flow with sError shown.
                            bool bret = objBLGen.GSTReturnsAPIAccessToken(APIpayload, ref sbuildRequest,ref sError);
                            if (bret)
                            {
                                if (string.IsNullOrEmpty(sbuildRequest))
                                {
                                    int sBindGSTR1OTP = 10;
                                    // The modal OTP dialog gets the payload and a numeric argument
                                    // that is passed unchanged. Afterwards its AuthTokenPayload
                                    // replaces the local payload, on success or failure.
                                    wndOTPPopup OTPpopup = new wndOTPPopup(APIpayload, sBindGSTR1OTP);
                                    OTPpopup.ShowDialog();
                                    if (OTPpopup.bOTPVerify == true)
                                    {
                                        APIpayload = OTPpopup.AuthTokenPayload;
                                    }
                                    else
                                    {
                                        // Even on failed verification, the dialog's payload is
                                        // taken so its error text can be shown. If that error is
                                        // blank, no message appears here, and the access-token
                                        // check below decides whether to continue.
                                        APIpayload = OTPpopup.AuthTokenPayload;
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(APIpayload.error)))
                                        {
                                            sError = APIpayload.error.ToString();
                                            if (!string.IsNullOrEmpty(sError))
                                            {
                                                sError = "Auth token failed - " + sError;
                                            }
                                            else
                                            {
                                                sError = "Auth token failed";
                                            }
                                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                                else
                                {
                                    APIpayload.accesstoken = sbuildRequest;
                                }
                                // Gate for all later steps. Without a token, the else branch shows
                                // sError or the default "Summary data not found".
                                if (!string.IsNullOrWhiteSpace(APIpayload.accesstoken))
                                {
                                    JavaScriptSerializer javaScriptserializer = new JavaScriptSerializer();
                                    APIpayload.otp = "";
                                    // Second step: request the return summary (RETSUM) for the
                                    // converted period, with no JSON body.
                                    APIpayload.apiaction = "RETSUM";
                                    APIpayload.retperiod = sRetPeriod;
                                    APIpayload.jsondata = "";
                                    string sbuildRequest1 = string.Empty;
                                    ReturnsStatusInfo objReturnsStatusInfo1 = new ReturnsStatusInfo();
                                    sError = string.Empty;
                                    // Uses the GET variant of the returns call. The summary JSON
                                    // arrives in objReturnsStatusInfo1.response.
                                    bool bret1 = objBLGen.GSTGETReturnsAPI(1, APIpayload, ref sbuildRequest1, ref objReturnsStatusInfo1, ref sError);
                                    if (bret1)
                                    {
                                        // A null response ends the flow without any message. A
                                        // true result with no response therefore looks to the user
                                        // like nothing happened.
                                        if (objReturnsStatusInfo1.response != null)
                                        {
                                            string sjson = string.Empty;
                                            if (!string.IsNullOrWhiteSpace(objReturnsStatusInfo1.response))
                                            {
                                                sjson = objReturnsStatusInfo1.response;
                                            }
                                            // Deserializes the raw summary into Summary_Outward
                                            // for the review window. The same raw text is kept in
                                            // sjson for the final filing request.
                                            Summary_Outward objDGSTOut = javaScriptserializer.Deserialize<Summary_Outward>(objReturnsStatusInfo1.response);
                                            wndGSTR1APISummary objwndGSTR1APISummary = new wndGSTR1APISummary(objDGSTOut);
                                            objwndGSTR1APISummary.ShowDialog();
                                            // Only an explicit submit in the review window
                                            // continues. Closing or cancelling it shows "Submit
                                            // cancelled".
                                            if (objwndGSTR1APISummary.bSubmit == true)
                                            {
                                                // finaljson from the window must be non-blank to go
                                                // on, even though it is used only as a fallback
                                                // below.
                                                if (!string.IsNullOrWhiteSpace(objwndGSTR1APISummary.finaljson))
                                                {
                                                    string JsonfinalObject = string.Empty;
                                                    // The downloaded summary text takes priority.
                                                    // finaljson is sent only when the response was
                                                    // blank. For example, a non-blank response is sent
                                                    // unchanged as the RETFILE jsondata at the filing
                                                    // step.
                                                    if (!string.IsNullOrWhiteSpace(sjson))
                                                    {
                                                        JsonfinalObject = sjson;
                                                    }
                                                    else
                                                    {
                                                        JsonfinalObject = objwndGSTR1APISummary.finaljson;
                                                    }
                                                    bool bSuccss = false;
                                                    bool bNewptf = false;
                                                    APIpayload.otp = "";
                                                    // Third step, RETNEWPTF, sent through the non-GET
                                                    // returns call with the same period and an empty
                                                    // body.
                                                    APIpayload.apiaction = "RETNEWPTF";
                                                    APIpayload.retperiod = sRetPeriod;
                                                    APIpayload.jsondata = "";
                                                    sbuildRequest1 = string.Empty;
                                                    objReturnsStatusInfo1 = new ReturnsStatusInfo();
                                                    bret1 = objBLGen.GSTReturnsAPI(1, APIpayload, ref sbuildRequest1, ref objReturnsStatusInfo1, ref sError);
                                                    if (bret1)
                                                    {
                                                        bSuccss = true;
                                                        bNewptf = true;
                                                        if (objReturnsStatusInfo1 != null)
                                                        {
                                                            // IP and P both report success, while PE and ER
                                                            // report errors. Any other code shows nothing. In
                                                            // every case bSuccss is already true, so the flow
                                                            // still moves on to the EVC step.
                                                            if (objReturnsStatusInfo1.data.status_cd == "IP")
                                                            {
                                                                FMessageBox.Show("Data is successfully filed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            }
                                                            else if (objReturnsStatusInfo1.data.status_cd == "P")
                                                            {
                                                                FMessageBox.Show("Data is successfully filed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                            }
                                                            else if (objReturnsStatusInfo1.data.status_cd == "PE")
                                                            {
                                                                FMessageBox.Show("Data Processed with errors.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            }
                                                            else if (objReturnsStatusInfo1.data.status_cd == "ER")
                                                            {
                                                                FMessageBox.Show("Data Processed with errors.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // When no status object is returned, the raw
                                                            // response text is shown instead.
                                                            FMessageBox.Show("Submit GSTR1 API success - " + sbuildRequest1, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // These two server messages are matched as
                                                        // substrings and treated as success, so a period
                                                        // that was already submitted or frozen can still be
                                                        // filed. If the server wording differs, the error is
                                                        // shown and the flow stops.
                                                        if (sError.Contains("GSTR1 is already submitted for current period") || sError.Contains("GSTR1 form is already freezed for this return period. Please proceed with filing"))
                                                        {
                                                            bSuccss = true;
                                                        }
                                                        else
                                                        {
                                                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }
                                                    }
                                                    if (bSuccss == true)
                                                    {
                                                        // PAN comes from preferences when set. Otherwise it
                                                        // is cut from a GSTIN of exactly 15 characters,
                                                        // taking the 10 characters from index 2. For
                                                        // example, "SSPPPPPPPPPPXYZ" gives "PPPPPPPPPP". Any
                                                        // other GSTIN length leaves pan as it was.
                                                        if (!string.IsNullOrWhiteSpace(objPref.sPAN)) { APIpayload.pan = objPref.sPAN; }
                                                        else
                                                        {
                                                            if (APIpayload.gstin.Length == 15)
                                                            {
                                                                APIpayload.pan = APIpayload.gstin.Substring(2, 10);
                                                            }
                                                        }
                                                        // Fourth step requests an EVC OTP for form R1. PAN
                                                        // and form type must be set before this call.
                                                        APIpayload.formtype = "R1";
                                                        APIpayload.otp = "";
                                                        APIpayload.apiaction = "EVCOTP";
                                                        APIpayload.retperiod = sRetPeriod;
                                                        APIpayload.jsondata = "";
                                                        sbuildRequest1 = string.Empty;
                                                        objReturnsStatusInfo1 = new ReturnsStatusInfo();
                                                        sError = string.Empty;
                                                        // A true result opens a second OTP dialog. A false
                                                        // result shows sError and filing stops before
                                                        // RETFILE.
                                                        bret1 = objBLGen.GSTGETReturnsAPI(1, APIpayload, ref sbuildRequest1, ref objReturnsStatusInfo1, ref sError);
                                                        if (bret1)
                                                        {
                                                            int sBindGSTR1OTP1 = 10;
                                                            wndOTPPopup OTPpopupEvc = new wndOTPPopup(APIpayload, sBindGSTR1OTP1);
                                                            OTPpopupEvc.ShowDialog();
                                                            // The payload is replaced only on verification. If
                                                            // verification fails, the local payload keeps the
                                                            // otp value cleared a few lines earlier, so the next
                                                            // check shows "EVC OTP validation failed".
                                                            if (OTPpopupEvc.bOTPVerify == true)
                                                            {
                                                                APIpayload = OTPpopupEvc.AuthTokenPayload;
                                                            }
                                                            if (!string.IsNullOrEmpty(APIpayload.otp))
                                                            {
                                                                APIpayload.otp = APIpayload.otp;
                                                                // Final step: RETFILE carries the EVC OTP and the
                                                                // chosen summary JSON.
                                                                APIpayload.apiaction = "RETFILE";
                                                                APIpayload.retperiod = sRetPeriod;
                                                                APIpayload.jsondata = JsonfinalObject;
                                                                sbuildRequest1 = string.Empty;
                                                                objReturnsStatusInfo1 = new ReturnsStatusInfo();
                                                                sError = string.Empty;
                                                                bret1 = objBLGen.GSTReturnsAPI(1, APIpayload, ref sbuildRequest1, ref objReturnsStatusInfo1, ref sError);
                                                                if (bret1)
                                                                {
                                                                    if (objReturnsStatusInfo1 != null)
                                                                    {
                                                                        // A null or blank acknowledgement number becomes an
                                                                        // empty string before it is stored by
                                                                        // SaveAPIDetails.
                                                                        if (string.IsNullOrWhiteSpace(objReturnsStatusInfo1.data.ack_num)) { objReturnsStatusInfo1.data.ack_num = ""; }

                                                                        // Only status P counts as filed. It records the API
                                                                        // details with flag "1", then marks the period's
                                                                        // vouchers through SaveReturnsFilingStatus.
                                                                        if (objReturnsStatusInfo1.data.status_cd == "P")
                                                                        {
                                                                            objBLRF.SaveAPIDetails(iCompId, sGSTNin, sGSTNuid, sRetPeriod, "GSTR1", "File GSTR1", objReturnsStatusInfo1.data.ack_num, "1", System.Environment.MachineName, System.DateTime.Now, true);
                                                                            int MonthFromDate = 0;
                                                                            int MonthToDate = 0;
                                                                            // The vouchers are selected with the raw month
                                                                            // label, spaces removed, not the converted API
                                                                            // period. GetSEDatesQry builds the query and fills
                                                                            // the month bounds by ref.
                                                                            sqry = objBLG1.GetSEDatesQry(((ComboBox)cmbMonths).Text.Replace(" ", ""), ref MonthFromDate, ref MonthToDate);
                                                                            sError = string.Empty;
                                                                            // Each call resets sError first. Their error text is
                                                                            // not shown, and the success message appears after
                                                                            // both calls.
                                                                            List<IDNameTag> lstFilterStatusVouch = objBLRF.GetSaveFilingStatusVouchers(iCompId, sqry, ref sError);
                                                                            sError = string.Empty;
                                                                            objBLRF.SaveReturnsFilingStatus(iCompId, 3, lstFilterStatusVouch, ref sError);
                                                                            FMessageBox.Show("Data is filed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                        }
                                                                        else if (objReturnsStatusInfo1.data.status_cd == "PE")
                                                                        {
                                                                            objBLRF.SaveAPIDetails(iCompId, sGSTNin, sGSTNuid, sRetPeriod, "GSTR1", "File GSTR1", objReturnsStatusInfo1.data.ack_num, "0", System.Environment.MachineName, System.DateTime.Now, true);
                                                                            FMessageBox.Show("File Data Partially Processed with errors.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                                        }
                                                                        else if (objReturnsStatusInfo1.data.status_cd == "ER")
                                                                        {
                                                                            objBLRF.SaveAPIDetails(iCompId, sGSTNin, sGSTNuid, sRetPeriod, "GSTR1", "File GSTR1", objReturnsStatusInfo1.data.ack_num, "0", System.Environment.MachineName, System.DateTime.Now, true);
                                                                            FMessageBox.Show("File Data Processed with errors.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                        }


                                                                    }
                                                                    else
                                                                    {
                                                                        // When no status object comes back from RETFILE, the
                                                                        // raw response text is shown.
                                                                        FMessageBox.Show("File GSTR1 API success - " + sbuildRequest1, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                FMessageBox.Show("EVC OTP validation failed", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // Reached when the review window submits with a
                                                    // blank finaljson.
                                                    FMessageBox.Show("Invalid json", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                }
                                            }
                                            else
                                            {
                                                FMessageBox.Show("Submit cancelled", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(sError))
                                    {
                                        // Fallback text so the user never sees an empty error box
                                        // when no token was obtained.
                                        sError = "Summary data not found";
                                    }
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // This return leaves only the Invoke delegate, not DoWork. A validation
                        // failure with blank sError ends silently.
                        if (!string.IsNullOrWhiteSpace(sError)) { FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                    }
                }));
            }
            catch (Exception ex)
            {
                // Exceptions raised inside the delegate are caught and logged here with the
                // message text only; the user sees no message.
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GSTR1filebw_DoWork : " + ex.Message);
            }
        }
        #region Predicate

        /// <summary>
        /// Reads the first entry of lstGST1AFilter, so that list must hold at least one item.
        /// Mappings in the CN-Sales and DN-Sales sections always match, whatever the chosen
        /// business type.
        /// </summary>
        bool Predicate_lstGST1AFilter_BusinessType(VoucherMapping x) => x.sSectionName == lstGST1AFilter[0].BusinessType || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales";
        /// <summary>
        /// Matches mappings whose voucher type equals the first filter entry's voucher type; the
        /// same non-empty-list requirement applies.
        /// </summary>
        bool Predicate_lstGST1AFilter_VoucherType(VoucherMapping x) => x.iVoucherType == lstGST1AFilter[0].VoucherType;

        /// <summary>
        /// A note passes if it is same-state, or other-state with AdjInvValue at most 250000, and
        /// neither CustBType nor BusinessType is "EXP". For example, an other-state note with
        /// AdjInvValue 300000 fails, and a same-state note with BusinessType "EXP" fails.
        /// </summary>
        bool Predicate_lstCDNRCDNURInv_IntraState_1(CDNRCDNURInvoices x) => 
            (x.iPlaceofSupply == iPrefPlaceofSupply || (x.iPlaceofSupply != iPrefPlaceofSupply && x.AdjInvValue <= 250000d)) && x.CustBType != "EXP" && x.BusinessType != "EXP";

        /// <summary>
        /// By De Morgan's law this is the exact negation of the predicate above, so together they
        /// split any list with no overlap. For example, an other-state note with AdjInvValue 300000
        /// and CustBType "B2B" gives !((false||false)&amp;&amp;true), which is true.
        /// </summary>
        bool Predicate_lstCDNRCDNURInv_IntraState_2(CDNRCDNURInvoices x) => 
            !((x.iPlaceofSupply == iPrefPlaceofSupply || x.AdjInvValue <= 250000d) && x.CustBType != "EXP") || x.BusinessType == "EXP";

        /// <summary>
        /// Selects registered-status (iStatus 1) B2C notes without a GSTIN, null or empty.
        /// Other-state notes qualify only when InvValue, not AdjInvValue, is at most 250000.
        /// </summary>
        bool Predicate_lstCDNRCDNURInv_B2CS_1(CDNRCDNURInvoices x) => x.BusinessType == "B2C" && (x.iPlaceofSupply == iPrefPlaceofSupply || (x.iPlaceofSupply != iPrefPlaceofSupply && x.InvValue <= 250000d)) && string.IsNullOrEmpty(x.GSTIN) && x.iStatus == 1;

        /// <summary>
        /// Applies exactly the same conditions as the predicate above.
        /// </summary>
        bool Predicate_lstCDNRCDNURInv_B2CS_2(CDNRCDNURInvoices x) => x.BusinessType == "B2C" && (x.iPlaceofSupply == iPrefPlaceofSupply || (x.iPlaceofSupply != iPrefPlaceofSupply && x.InvValue <= 250000d)) && string.IsNullOrEmpty(x.GSTIN) && x.iStatus == 1;
 
        /// <summary>
        /// Sets sply_ty on a B2CS row by comparing its numeric pos with iPrefPlaceofSupply. For
        /// example, pos "07" with a preferred value of 7 gives INTRA. A blank pos counts as 0 and
        /// so gives INTER unless the preference is 0. A non-numeric pos makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        void PredicateB2CSJs(TelsaRix.Schema.Models.GSTR1.B2CSJs x)
        {
            if ((string.IsNullOrWhiteSpace(x.pos) ? 0 : Convert.ToInt32(x.pos)) == iPrefPlaceofSupply)
            {
                x.sply_ty = "INTRA";
            }
            else
            {
                x.sply_ty = "INTER";
            }
        }
        /// <summary>
        /// Same INTRA/INTER rule as for B2CS rows, applied to advance-tax rows. The same blank and
        /// non-numeric pos cases apply.
        /// </summary>
        void PredicateATJs(ATJs x)
        {
            if ((string.IsNullOrWhiteSpace(x.pos) ? 0 : Convert.ToInt32(x.pos)) == iPrefPlaceofSupply)
            {
                x.sply_ty = "INTRA";
            }
            else
            {
                x.sply_ty = "INTER";
            }
        }
        /// <summary>
        /// Same INTRA/INTER rule, applied to advance-adjustment rows.
        /// </summary>
        void PredicateATADJJs(TelsaRix.Schema.Models.GSTR1.ATADJJs x)
        {
            if ((string.IsNullOrWhiteSpace(x.pos) ? 0 : Convert.ToInt32(x.pos)) == iPrefPlaceofSupply)
            {
                x.sply_ty = "INTRA";
            }
            else
            {
                x.sply_ty = "INTER";
            }
        }

        /// <summary>
        /// The predicates below share one pattern over four tests. The document test is ordinary
        /// (neither CN-Sales nor DN-Sales), DN-Sales or CN-Sales. The place-of-supply test is same
        /// state or other state. The GSTIN test is present or empty, and ProdCategory is Nil,
        /// Exempted or Non-GST. This first one takes ordinary same-state Nil invoices with a GSTIN.
        /// Note that a null GSTIN passes the != "" test.
        /// </summary>
        bool Predicate_lstB2BInv_PredicateLogic(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        bool Predicate_DNCalltax_State_PredicateLogic(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        bool Predicate_CNCalltax_State_PredicateLogic(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        /// <summary>
        /// Same-state invoices with a GSTIN and ProdCategory Exempted, split into ordinary,
        /// DN-Sales and CN-Sales documents.
        /// </summary>
        bool Predicate_lstB2BInv_Exempted(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        bool Predicate_DNlstB2BInv_Exempted(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        bool Predicate_CNlstB2BInv_Exempted(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        /// <summary>
        /// Same-state invoices with a GSTIN and ProdCategory Non-GST, split the same three ways.
        /// </summary>
        bool Predicate_lstB2BInv_Non_GST(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        bool Predicate_DNlstB2BInv_Non_GST(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        bool Predicate_CNlstB2BInv_Non_GST(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        /// <summary>
        /// From here the same-state groups require GSTIN to equal "" exactly. A null GSTIN matches
        /// none of these and falls into the with-GSTIN groups above.
        /// </summary>
        bool Predicate_lstB2BInv_Nil(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";

        bool Predicate_DNlstB2BInv_Nil(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";

        bool Predicate_CNlstB2BInv_Nil(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";

        /// <summary>
        /// Same-state Exempted invoices with an empty GSTIN, split into ordinary, DN-Sales and
        /// CN-Sales documents.
        /// </summary>
        bool Predicate_lstB2BInv_Exempted1(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";

        bool Predicate_DNlstB2BInv_Exempted1(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";

        bool Predicate_CNlstB2BInv_Exempted1(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Exempted";

        /// <summary>
        /// Same-state Non-GST invoices with an empty GSTIN, split the same three ways.
        /// </summary>
        bool Predicate_lstB2BInv_Non_GST1(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";

        bool Predicate_DNlstB2BInv_Non_GST1(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";

        bool Predicate_CNlstB2BInv_Non_GST1(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply == iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Non-GST";
        /// <summary>
        /// From here the predicates use the other-state test (place of supply differs from
        /// iPrefPlaceofSupply). Otherwise they repeat the with-GSTIN Nil, Exempted and Non-GST
        /// splits of the same-state groups.
        /// </summary>
        bool Predicate_lstB2BInv_OTH_PredicateLogic(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        bool Predicate_DNlstB2BInv_OTH_PredicateLogic(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        bool Predicate_CNlstB2BInv_OTH_PredicateLogic(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Nil";

        /// <summary>
        /// Other-state Exempted invoices with a GSTIN, for ordinary, DN-Sales and CN-Sales
        /// documents.
        /// </summary>
        bool Predicate_lstB2BInv_Exempted_OTH(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        bool Predicate_DNlstB2BInv_Exempted_OTH(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        bool Predicate_CNlstB2BInv_Exempted_OTH(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Exempted";

        /// <summary>
        /// Other-state Non-GST invoices with a GSTIN, for ordinary, DN-Sales and CN-Sales
        /// documents.
        /// </summary>
        bool Predicate_lstB2BInv_Non_GST_OTH(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        bool Predicate_DNlstB2BInv_Non_GST_OTH(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        bool Predicate_CNlstB2BInv_Non_GST_OTH(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN != "" && x.ProdCategory == "Non-GST";

        /// <summary>
        /// Other-state Nil invoices whose GSTIN is exactly "", for ordinary and DN-Sales documents;
        /// null GSTINs do not match.
        /// </summary>
        bool Predicate_lstB2BInv_Nil_OTH(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";

        bool Predicate_DNlstB2BInv_Nil_OTH(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == "" && x.ProdCategory == "Nil";
    
        #endregion
    }
}

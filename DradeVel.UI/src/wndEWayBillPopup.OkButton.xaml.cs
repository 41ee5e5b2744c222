/*
 * Handles the OK and JSON buttons of the e-way bill popup for five actions chosen by radio button:
 * update vehicle (Part B), cancel, reject, update transporter and extend validity. It first checks
 * the form fields for the chosen action. It then builds a list of bill items, either every invoice
 * of a tripsheet or the single bill held in objEWBHeader, and runs date, distance and document
 * checks on each item. After a confirmation prompt, which appears for btnOk only, it serialises
 * one request per item. For btnJSON it writes that request to a file. Otherwise it sends the
 * request through objBLEWaybill.EWaybillAPI, collects per-item errors and returned numbers, and
 * shows one final message. The radio buttons, sError, sJSON and the reason fields are read and
 * written again at several stages, so the order of these stages matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FControls;
using DradeVel.BL;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EWaybill;
using Focus.GSTN.API.Models.EWayBill;
using Newtonsoft.Json.Serialization;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        /// <summary>
        /// The sender's Name decides the mode further down. "btnOk" asks for confirmation and calls
        /// the API, "btnJSON" writes a file instead, and any other name skips the prompt but still
        /// calls the API. The sender must be a Button, or reading Name throws, and the catch block
        /// below reports the exception.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                string sButtonName = (sender as Button).Name;
                // These strings are declared once and then overwritten per item in the send loop.
                // Values from one item can stay in place for the next when a branch does not reset
                // them; for example, sReasonCode is not set for reject or transporter requests.
                string sAction = String.Empty; string sSupDocPath = String.Empty; string sJSON = String.Empty; string sRemarks = String.Empty;
                string sReasonCode = string.Empty; string sPartB = string.Empty; string sRemDistance = string.Empty; string sVehType = string.Empty;
                string sMessage = string.Empty;
                // First stage: check the fields for the selected action only. Each failure shows a
                // message, moves focus where the code does, and returns before any data is loaded.
                // sMessage takes the radio button's caption and is used later in prompts and the
                // JSON file name.
                if (rbnUpdateVehicle.IsChecked == true)
                {
                    // Index 0 of each reason combo counts as "nothing chosen", so a real reason
                    // has index 1 or higher. That same index is later sent as the reason code and
                    // matched against lstReason names.
                    if (cmbUReason.SelectedIndex < 1)
                    {
                        FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        cmbUReason.Focus();
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(txtUpdateVehicleNo.Text))
                    {
                        FMessageBox.Show("Update Vehicle No is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtUpdateVehicleNo.Focus();
                        return;
                    }
                    else if (txtUpdateVehicleNo.Text.Length > 10)
                    {
                        FMessageBox.Show("Update Vehicle No length must not exceeds 10 characters", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtUpdateVehicleNo.Text = "";
                        txtUpdateVehicleNo.Focus();
                        return;
                    }
                    else if (!objBE.IsValidVehicleNo(txtUpdateVehicleNo.Text))
                    {
                        FMessageBox.Show("Invalid Update Vehicle No", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtUpdateVehicleNo.Focus();
                        return;
                    }
                    sMessage = rbnUpdateVehicle.Content.ToString();
                }
                else if (rbnCancel.IsChecked == true)
                {
                    // Cancel needs only a reason. The 24-hour limit on cancellation is checked per
                    // item further down, because it depends on each bill's generation time.
                    if (cmbCReason.SelectedIndex < 1)
                    {
                        FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    sMessage = rbnCancel.Content.ToString();
                }
                else if (rbnReject.IsChecked == true)
                {
                    sMessage = rbnReject.Content.ToString();
                }
                else if (rbnUpdatetransporter.IsChecked == true)
                {
                    // Uses IsNullOrEmpty, so a value made only of spaces passes here. It is then
                    // checked with objBE.IsValidTransporter inside the send loop, after the user
                    // has confirmed.
                    if (string.IsNullOrEmpty(txtUpdateTransId.Text))
                    {
                        FMessageBox.Show("Update Transporter Id is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtUpdateTransId.Focus();
                        return;
                    }
                    sMessage = rbnUpdatetransporter.Content.ToString();
                }
                else if (rbnExtendValidity.IsChecked == true)
                {
                    if (cmbEReason.SelectedIndex < 1)
                    {
                        FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        cmbEReason.Focus();
                        return;
                    }
                    // Convert.ToInt32 throws on text that is not a number, for example "12a". The
                    // catch block at the end then logs and shows that exception instead of this
                    // message. Zero or a negative number gets the "mandatory" message.
                    if (string.IsNullOrWhiteSpace(txtRDistance.Text) || (Convert.ToInt32(txtRDistance.Text) <= 0))
                    {
                        FMessageBox.Show("Remaining distance is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtRDistance.Focus();
                        return;
                    }
                    sMessage = rbnExtendValidity.Content.ToString();
                }

                // strMessage will hold the invoice numbers for the consolidated-bill prompt. It
                // stays empty when the tripsheet yields one item only.
                string strMessage = string.Empty;
                List<EWayBillExcelJSON> lstJson = new List<EWayBillExcelJSON>();
                // Second stage: build the item list. A tripsheet number means one row per related
                // invoice. Without one, a single item is built from the header fields already
                // loaded into objEWBHeader.
                if (!string.IsNullOrEmpty(ftxtTripsheetNo.Text))
                {
                    // sError is passed by ref so a failed load can report its reason. That text is
                    // shown only when dt comes back null.
                    DataTable dt = objBLPref.GetTripsheetEWayBillData(iCompId, objEWBHeader.InvoiceType, objEWBHeader.BusinessType, ftxtTripsheetNo.Text, objPref, ref sError, _EWayBillCred.iExpImpPointPIN);
                    if (dt != null)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            lstJson = objBLGen.ConvertToList<EWayBillExcelJSON>(dt);
                            // Every tripsheet item gets the header's PrefGSTIN, whatever the rows
                            // hold. That GSTIN is later passed to EWaybillAPI for each item.
                            lstJson.ForEach(x => x.PrefGSTIN = objEWBHeader.PrefGSTIN);
                            if (lstJson.Count > 1)
                            {
                                // Distinct removes repeated invoice numbers, so each number shows
                                // once in the prompt. Example: rows for invoices A, A, B give
                                // "A,B".
                                strMessage = String.Join(",", lstJson.Select(x => x.InvNo).Distinct().ToList().ToArray());
                            }
                        }
                    }
                    // An empty list stops here. A null table shows the loader's sError, and an
                    // empty table shows "No Invoice data found.".
                    if (lstJson.Count == 0)
                    {
                        FMessageBox.Show(dt == null ? sError : "No Invoice data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    // For the single-bill path the origin place and state come from
                    // GetFromPlaceAndStateCode. The send loop may replace them based on
                    // iTypeOfVoucher.
                    var objfromPlaceAndState = this.GetFromPlaceAndStateCode(false);
                    lstJson.Add(new EWayBillExcelJSON()
                    {
                        VType = objEWBHeader.InvoiceType,
                        InvNo = objEWBHeader.InvoiceNo,
                        PrefGSTIN = objEWBHeader.PrefGSTIN,

                        EWayBillNo = objEWBHeader.EWaybillNo,
                        fromPlace = objfromPlaceAndState.Name,
                        fromState = objfromPlaceAndState.ID,
                        TransModeCode = objEWBHeader.TransMode,
                        TransDocNo = objEWBHeader.TransDocNo,
                        TransDate = objEWBHeader.TransDate,
                        VehicleNo = objEWBHeader.VehicleNo,
                        PrefPIN = objEWBHeader.PrefPIN,
                        ApproxKM = objEWBHeader.ApproxKM,
                        EWBValiduptoDt = objEWBHeader.EWBValiduptoDt,
                        EWBGenDt = objEWBHeader.EWBGenDt,
                        VName = objBLGen.GetVoucherNamebyVoucherType(iCompId, objEWBHeader.InvoiceType)
                    });
                }
                // sError is cleared so the per-item checks below start with no text. Any text
                // after the loop blocks the whole batch, even if only one item failed.
                sError = string.Empty;
                foreach (EWayBillExcelJSON obj in lstJson)
                {
                    // Third stage: per-item checks for each action. Messages are added to sError
                    // rather than returned, so one dialog lists every failing voucher.
                    if (rbnUpdateVehicle.IsChecked == true)
                    {
                        // A transport document number is required unless TransModeCode is 1 or 5.
                        // Those are the two road codes mapped further down.
                        if (obj.TransModeCode != 1 && obj.TransModeCode != 5 && string.IsNullOrWhiteSpace(obj.TransDocNo))
                        {
                            sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] Trans DocNo is mandatory";
                        }
                        if (!string.IsNullOrEmpty(obj.EWBValiduptoDt))
                        {
                            // Today's date is rebuilt as a dd/MM/yyyy string with no time part and
                            // parsed again with objBLDate.StringToDate. This makes it comparable
                            // with the validity date, which is rebuilt the same way.
                            DateTime dtCurrentDateTime = DateTime.Now;
                            string sCurrentDateTime = (dtCurrentDateTime.Day.ToString().Length == 1 ? ("0" + dtCurrentDateTime.Day.ToString()) : dtCurrentDateTime.Day.ToString()) + "/" +
                                                          (dtCurrentDateTime.Month.ToString().Length == 1 ? ("0" + dtCurrentDateTime.Month.ToString()) : dtCurrentDateTime.Month.ToString()) + "/" +
                                                          dtCurrentDateTime.Year.ToString();
                            dtCurrentDateTime = (DateTime)objBLDate.StringToDate(sCurrentDateTime);

                            // Only the text before the first space is used as the date. Any time
                            // part after it is ignored for this check.
                            string[] arrEWayBillNoGn = obj.EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);

                            // Two date layouts are accepted. With "/" the parts are read as
                            // day/month/year. Otherwise the text is split on "-" and read as
                            // year-month-day. A string with neither separator gives a single part,
                            // and indexing arrDate[1] then throws.
                            string[] arrDate = arrEWayBillNoGn[0].Contains("/") ? arrEWayBillNoGn[0].Split(new string[] { "/" }, StringSplitOptions.None) : arrEWayBillNoGn[0].Split(new string[] { "-" }, StringSplitOptions.None);

                            string slaststfsdfe = "";
                            if (arrEWayBillNoGn[0].Contains("/"))
                            {
                                // Day and month are padded to two digits. Example: "5/3/YYYY"
                                // becomes "05/03/YYYY".
                                slaststfsdfe = (arrDate[0].Length == 1 ? ("0" + arrDate[0]) : arrDate[0]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[2];
                            }
                            else
                            {
                                // The hyphen layout is reversed into the same dd/MM/yyyy form.
                                // Example: "YYYY-3-5" becomes "05/03/YYYY".
                                slaststfsdfe = (arrDate[2].Length == 1 ? ("0" + arrDate[2]) : arrDate[2]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[0];
                            }
                            DateTime dtIndividualWayBillDate = (DateTime)objBLDate.StringToDate(slaststfsdfe);
                            // The bill counts as expired only when today is strictly later than
                            // the valid-until date. A bill valid until today still passes.
                            if (DateTime.Compare(dtCurrentDateTime, dtIndividualWayBillDate) > 0)
                            {
                                sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] E-Way bill validity period is expired" + Environment.NewLine;
                            }
                        }
                    }
                    else if (rbnCancel.IsChecked == true)
                    {
                        // Cancellation is refused when the generation date and time are earlier
                        // than the time 24 hours ago.
                        if (!string.IsNullOrEmpty(obj.EWBGenDt))
                        {
                            // Uses the same two date layouts as the validity check. The full split
                            // array is also passed to AddGenTime below, together with the parsed
                            // date.
                            string[] arrEWayBillGeneratedDateTime = obj.EWBGenDt.Split(new string[] { " " }, StringSplitOptions.None);

                            string[] arrDate = arrEWayBillGeneratedDateTime[0].Contains("/") ? arrEWayBillGeneratedDateTime[0].Split(new string[] { "/" }, StringSplitOptions.None) : arrEWayBillGeneratedDateTime[0].Split(new string[] { "-" }, StringSplitOptions.None);

                            string sEWayBillGenerateDT = "";
                            if (arrEWayBillGeneratedDateTime[0].Contains("/"))
                            {
                                sEWayBillGenerateDT = (arrDate[0].Length == 1 ? ("0" + arrDate[0]) : arrDate[0]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[2];
                            }
                            else
                            {
                                sEWayBillGenerateDT = (arrDate[2].Length == 1 ? ("0" + arrDate[2]) : arrDate[2]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[0];
                            }
                            DateTime dtWayBillGeneratedDate = objBLDate.AddGenTime((DateTime)objBLDate.StringToDate(sEWayBillGenerateDT), arrEWayBillGeneratedDateTime);
                            // Compares the generation moment with the time exactly 24 hours ago,
                            // not by calendar day. Example: a bill generated 30 hours ago is older
                            // than that point, so it is reported. One generated 20 hours ago
                            // passes.
                            if (DateTime.Compare(DateTime.Now.AddHours(-24), dtWayBillGeneratedDate) > 0)
                            {
                                sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] E-Way Bill was generated before 24 hours." + Environment.NewLine;
                            }
                        }
                    }
                    else if (rbnUpdatetransporter.IsChecked == true)
                    {
                        // Same expiry check as for a vehicle update. A transporter change is
                        // refused for any item whose valid-until date has already passed.
                        if (!string.IsNullOrEmpty(obj.EWBValiduptoDt))
                        {
                            DateTime dtCurrentDateTime = DateTime.Now;
                            string sCurrentDateTime = (dtCurrentDateTime.Day.ToString().Length == 1 ? ("0" + dtCurrentDateTime.Day.ToString()) : dtCurrentDateTime.Day.ToString()) + "/" +
                                                          (dtCurrentDateTime.Month.ToString().Length == 1 ? ("0" + dtCurrentDateTime.Month.ToString()) : dtCurrentDateTime.Month.ToString()) + "/" +
                                                          dtCurrentDateTime.Year.ToString();
                            dtCurrentDateTime = (DateTime)objBLDate.StringToDate(sCurrentDateTime);

                            string[] arrEWayBillNoGn = obj.EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);

                            string[] arrDate = arrEWayBillNoGn[0].Contains("/") ? arrEWayBillNoGn[0].Split(new string[] { "/" }, StringSplitOptions.None) : arrEWayBillNoGn[0].Split(new string[] { "-" }, StringSplitOptions.None);

                            string slaststfsdfe = "";
                            if (arrEWayBillNoGn[0].Contains("/"))
                            {
                                slaststfsdfe = (arrDate[0].Length == 1 ? ("0" + arrDate[0]) : arrDate[0]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[2];
                            }
                            else
                            {
                                slaststfsdfe = (arrDate[2].Length == 1 ? ("0" + arrDate[2]) : arrDate[2]) + "/" +
                                                         (arrDate[1].Length == 1 ? ("0" + arrDate[1]) : arrDate[1]) + "/" +
                                                         arrDate[0];
                            }
                            DateTime dtIndividualWayBillDate = (DateTime)objBLDate.StringToDate(slaststfsdfe);
                            if (DateTime.Compare(dtCurrentDateTime, dtIndividualWayBillDate) > 0)
                            {
                                sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] E-Way bill validity period is expired" + Environment.NewLine;
                            }
                        }
                    }
                    else if (rbnExtendValidity.IsChecked == true)
                    {
                        // The else-if chain reports at most one problem per item. A missing
                        // document number hides the distance checks for that item.
                        if (obj.TransModeCode != 1 && obj.TransModeCode != 5 && string.IsNullOrWhiteSpace(obj.TransDocNo))
                        {
                            sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] Trans DocNo is mandatory";
                        }
                        else if (string.IsNullOrWhiteSpace(txtRDistance.Text) || (Convert.ToInt32(txtRDistance.Text) <= 0))
                        {
                            sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] Remaining Distance must be graterthan zero";
                        }
                        else if (Convert.ToInt32(txtRDistance.Text) > obj.ApproxKM)
                        {
                            sError = sError + "[VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] Remaining distance could not exceed the Actual distance";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sError))
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Only btnOk asks for confirmation. A tripsheet shows the consolidated wording
                // with the invoice list, and answering No leaves the form open and unchanged.
                if (sButtonName == "btnOk")
                {
                    if (!string.IsNullOrEmpty(ftxtTripsheetNo.Text))
                    {
                        if (FMessageBox.Show("This is a Consolidated E-Way Bill. Your action will affect all the related vouchers (" + strMessage + "). Do you want continue to " + sMessage + "?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (FMessageBox.Show("Do you want to " + sMessage + "?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                        {
                            return;
                        }
                    }
                }

                // Fourth stage: build and send one request per item under a wait cursor. Message
                // boxes inside switch to the arrow cursor for as long as they are open.
                using (new OverrideCursor(Cursors.Wait))
                {                    
                    string sEWayBillErrors = string.Empty;
                    string strEWayBillNo = string.Empty;
                    bool blnIsValid = false;
                    // One validator and one response holder serve the whole loop. The response is
                    // recreated for each item so one item's returned number is not reported for
                    // another.
                    SchemaValidator schemaValidators = new SchemaValidator();
                    EwaybillResponse objEWayBillResponse = new EwaybillResponse();

                    foreach (var obj in lstJson)
                    {
                        objEWayBillResponse = new EwaybillResponse();
                        // The origin fields depend on the voucher kind. Types 1 and 4 use the
                        // company's own city and state. Types 2 and 3 use the party's city. A
                        // type-2 voucher with sBType "IMP" uses CustStateCode; otherwise it uses
                        // CustVenStateCode. For any other type the origin values already on the
                        // item are kept.
                        if (obj.iTypeOfVoucher == 1) //SALES
                        {
                            obj.fromPlace = obj.PrefCity;
                            obj.fromState = obj.PrefStateCode;
                        }
                        else if (obj.iTypeOfVoucher == 2) //PURCHASE
                        {
                            obj.fromPlace = obj.CustCity;
                            if (obj.sBType == "IMP")
                            {
                                obj.fromState = obj.CustStateCode;
                            }
                            else
                            {
                                obj.fromState = obj.CustVenStateCode;
                            }
                        }
                        else if (obj.iTypeOfVoucher == 3) //CREDIT NOTE
                        {
                            obj.fromPlace = obj.CustCity;
                            obj.fromState = obj.CustStateCode;
                        }
                        else if (obj.iTypeOfVoucher == 4) //DEBIT NOTE
                        {
                            obj.fromPlace = obj.PrefCity;
                            obj.fromState = obj.PrefStateCode;
                        }

                        if (rbnUpdateVehicle.IsChecked == true)
                        {
                            UpdatePartB UpdatePartBObj = new UpdatePartB();
                            UpdatePartBObj.ewbNo = Convert.ToString(obj.EWayBillNo);
                            UpdatePartBObj.vehicleNo = txtUpdateVehicleNo.Text;
                            UpdatePartBObj.fromPlace = obj.fromPlace;
                            UpdatePartBObj.fromState = obj.fromState;
                            // The combo's index is sent as the reason code and its text as the
                            // remark. This relies on the combo listing reasons so that each index
                            // equals the code.
                            UpdatePartBObj.reasonCode = cmbUReason.SelectedIndex.ToString();
                            UpdatePartBObj.reasonRem = cmbUReason.Text;

                            // The mode code is mapped for the request. 1 sends vehicle type "R"
                            // and mode "1"; 5 sends "O" and "1"; 6 sends "O" and "4". Any other
                            // code is sent as-is, and vehicleType keeps whatever value the class
                            // gives it.
                            if (obj.TransModeCode == 1) //Road
                            {
                                UpdatePartBObj.vehicleType = "R";
                                UpdatePartBObj.transMode = obj.TransModeCode.ToString();
                            }
                            else if (obj.TransModeCode == 5) //Road - As per JSON
                            {
                                UpdatePartBObj.vehicleType = "O";
                                UpdatePartBObj.transMode = "1";
                            }
                            else if (obj.TransModeCode == 6)//Others
                            {
                                UpdatePartBObj.vehicleType = "O";
                                UpdatePartBObj.transMode = "4";
                            }
                            else
                                UpdatePartBObj.transMode = obj.TransModeCode.ToString();
                            // Document number and date are set only for modes other than 1 and 5.
                            // An empty document number sends an empty date instead of TransDate.
                            if (obj.TransModeCode != 1 && obj.TransModeCode != 5)
                            {
                                UpdatePartBObj.transDocNo = obj.TransDocNo;
                                if (obj.TransDocNo != "")
                                {
                                    UpdatePartBObj.transDocDate = obj.TransDate;
                                }
                                else
                                {
                                    UpdatePartBObj.transDocDate = "";
                                }
                            }

                            if (UpdatePartBObj != null)
                            {
                                sError = string.Empty;
                                // The validator can report in two ways: a list of schema messages
                                // or text in sError. A non-empty list replaces sError with a
                                // headed list. Either kind of failure stops the whole handler, so
                                // later items are not sent.
                                List<string> errMessages = schemaValidators.ValidateOnline_UpdatePartB(UpdatePartBObj, ref sError);
                                if (errMessages != null && errMessages.Count > 0)
                                {
                                    string errMsg = ":: schema validation errors ::" + Environment.NewLine;
                                    foreach (string msg in errMessages)
                                    {
                                        errMsg += msg + Environment.NewLine;
                                    }
                                    sError = errMsg;
                                }

                                if (!string.IsNullOrWhiteSpace(sError))
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                    return;
                                }

                                // NullValueHandling.Ignore leaves properties that were never set
                                // out of the JSON text, so the request carries only the fields
                                // assigned above.
                                sJSON = JsonConvert.SerializeObject(UpdatePartBObj, Newtonsoft.Json.Formatting.None,
                                    new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                sAction = "VEHEWB";
                                sRemarks = "Update Part B";
                                // Finds the stored reason whose Name starts with "U" and whose
                                // second character equals the selected index. Example: index 2
                                // matches a name beginning "U2", and its ID becomes sReasonCode.
                                // If nothing matches, indexing [0] throws and the catch block
                                // reports it.
                                sReasonCode = lstReason.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "U" && Convert.ToInt32(x.Name.Substring(1, 1)) == cmbUReason.SelectedIndex).ToList()[0].ID.ToString();
                            }
                        }
                        else if (rbnCancel.IsChecked == true)
                        {
                            CancelEWayBill cancelEWayBillObj = new CancelEWayBill();
                            // Here the bill number is sent as a number, so a value that is not
                            // numeric throws in Convert.ToInt64. Part B and extend-validity
                            // requests send it as a string instead.
                            cancelEWayBillObj.ewbNo = Convert.ToInt64(obj.EWayBillNo);
                            cancelEWayBillObj.cancelRsnCode = cmbCReason.SelectedIndex;
                            cancelEWayBillObj.cancelRmrk = cmbCReason.Text;

                            sJSON = JsonConvert.SerializeObject(cancelEWayBillObj, Newtonsoft.Json.Formatting.None,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });

                            sAction = "CANEWB";
                            sRemarks = "Cancel E Way Bill";
                            // Same lookup as for vehicle updates, but for names starting with "C"
                            // and using the cancel combo's index.
                            sReasonCode = lstReason.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "C" && Convert.ToInt32(x.Name.Substring(1, 1)) == cmbCReason.SelectedIndex).ToList()[0].ID.ToString();
                        }
                        else if (rbnReject.IsChecked == true)
                        {
                            // Reject sends only the bill number. No reason field is set here, so
                            // sReasonCode keeps its earlier value, which is empty unless an
                            // earlier item set it.
                            RejectEWayBill rejectEWayObj = new RejectEWayBill();
                            rejectEWayObj.ewbNo = Convert.ToInt64(obj.EWayBillNo);

                            sJSON = JsonConvert.SerializeObject(rejectEWayObj, Newtonsoft.Json.Formatting.None,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });

                            sAction = "REJEWB";
                            sRemarks = "Reject E Way Bill";
                        }
                        else if (rbnUpdatetransporter.IsChecked == true)
                        {
                            UpdateTransporter UpdateTransporter = new UpdateTransporter();
                            UpdateTransporter.ewbNo = Convert.ToInt64(obj.EWayBillNo);
                            UpdateTransporter.transporterId = txtUpdateTransId.Text;

                            // The transporter id is checked here, after confirmation and inside
                            // the loop. An invalid id ends the handler before any item is sent,
                            // because the id is the same for every item.
                            if (!objBE.IsValidTransporter(UpdateTransporter.transporterId))
                            {
                                using (new OverrideCursor(Cursors.Arrow))
                                {
                                    FMessageBox.Show("Transporter GSTIN/TRANSIN is not valid", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                return;
                            }

                            sJSON = JsonConvert.SerializeObject(UpdateTransporter, Newtonsoft.Json.Formatting.None,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });

                            sAction = "UPDATETRANSPORTER";
                            sRemarks = "Update Transporter";
                        }
                        else if (rbnExtendValidity.IsChecked == true)
                        {
                            // This result is not read in this branch. The origin place and state
                            // come from obj, which was set above.
                            var objfromPlaceAndState = this.GetFromPlaceAndStateCode(false);
                            ExtendValidity objextendValidity = new ExtendValidity();
                            objextendValidity.ewbNo = Convert.ToString(obj.EWayBillNo);
                            objextendValidity.vehicleNo = obj.VehicleNo;
                            objextendValidity.fromPlace = obj.fromPlace;
                            objextendValidity.fromState = obj.fromState;
                            objextendValidity.remainingDistance = Convert.ToInt32(txtRDistance.Text);

                            // Mode 5 is sent as "1" and 6 as "4". Any other code, including 1, is
                            // sent unchanged. Unlike Part B, no vehicle type is set.
                            if (obj.TransModeCode == 5) //Road - As per JSON
                            {
                                objextendValidity.transMode = "1";
                            }
                            else if (obj.TransModeCode == 6)//Others
                            {
                                objextendValidity.transMode = "4";
                            }
                            else
                            {
                                objextendValidity.transMode = obj.TransModeCode.ToString();
                            }

                            if (obj.TransModeCode != 1 && obj.TransModeCode != 5)
                            {
                                objextendValidity.transDocNo = obj.TransDocNo;
                                if (obj.TransDocNo != "")
                                {
                                    objextendValidity.transDocDate = obj.TransDate;
                                }
                                else
                                {
                                    objextendValidity.transDocDate = "";
                                }
                            }

                            // The combo index becomes the request's reason code with two remaps.
                            // Index 3 is sent as 5 and index 5 as 99. Example: selecting index 2
                            // sends "2".
                            int iReasonIndex = cmbEReason.SelectedIndex;
                            if (iReasonIndex == 3)
                            {
                                iReasonIndex = 5;
                            }
                            else if (iReasonIndex == 5)
                            {
                                iReasonIndex = 99;
                            }
                            objextendValidity.extnRsnCode = iReasonIndex.ToString();
                            objextendValidity.extnRemarks = cmbEReason.Text;
                            // The origin pincode comes from the header for every item, while
                            // fromPlace and fromState come from each item. A non-numeric PrefPIN
                            // throws in Convert.ToInt32.
                            objextendValidity.fromPincode = Convert.ToInt32(objEWBHeader.PrefPIN);
                            // The consignment status is fixed at "M", and the transit type and
                            // address lines are sent as empty strings. Empty strings are still
                            // written to the JSON, because only nulls are dropped.
                            objextendValidity.consignmentStatus = "M";
                            objextendValidity.transitType = "";
                            objextendValidity.addressLine1 = "";
                            objextendValidity.addressLine2 = "";
                            objextendValidity.addressLine3 = "";

                            if (objextendValidity != null)
                            {
                                sError = string.Empty;
                                // Same two-way validation as for Part B. Any failure shows the
                                // errors and ends the handler before this item or any later one is
                                // sent.
                                List<string> errMessages = schemaValidators.ValidateOnline_ExtendValidity(objextendValidity, ref sError);
                                if (errMessages != null && errMessages.Count > 0)
                                {
                                    string errMsg = ":: schema validation errors ::" + Environment.NewLine;
                                    foreach (string msg in errMessages)
                                    {
                                        errMsg += msg + Environment.NewLine;
                                    }
                                    sError = errMsg;
                                }

                                if (!string.IsNullOrWhiteSpace(sError))
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                    return;
                                }

                                sJSON = JsonConvert.SerializeObject(objextendValidity, Newtonsoft.Json.Formatting.None,
                                    new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    });
                                sAction = "EXTENDVALIDITY";
                                sRemarks = "Extend Validity";
                                // The remaining distance is also passed to the API as its own
                                // argument, apart from the JSON.
                                sRemDistance = objextendValidity.remainingDistance.ToString();
                                // The stored reason code follows the same special cases as the
                                // request: index 3 gives "11", index 5 gives "13". Other indexes
                                // use the "E"-prefixed lstReason lookup.
                                if (cmbEReason.SelectedIndex == 3)
                                {
                                    sReasonCode = "11";
                                }
                                else if (cmbEReason.SelectedIndex == 5)
                                {
                                    sReasonCode = "13";
                                }
                                else
                                {
                                    sReasonCode = lstReason.Where(y => y.ID > 0).ToList().Where(x => x.Name.Substring(0, 1) == "E" && Convert.ToInt32(x.Name.Substring(1, 1)) == cmbEReason.SelectedIndex).ToList()[0].ID.ToString();
                                }
                            }
                        }
                        // An item is sent or saved only when some branch produced JSON. Since
                        // sJSON is not cleared between items, it is already filled after the first
                        // item.
                        if (!string.IsNullOrEmpty(sJSON))
                        {
                            // In JSON mode the handler writes this item's request and returns at
                            // once, so items after the first in a tripsheet are not reached.
                            if (sButtonName == "btnJSON")
                            {
                                // Files go under the application's base directory in
                                // EWaybill\JSON. Both folders are created when missing, parent
                                // first.
                                string SupDocRootPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EWaybill";
                                if (!Directory.Exists(SupDocRootPath))
                                {
                                    Directory.CreateDirectory(SupDocRootPath);
                                }

                                SupDocRootPath = SupDocRootPath + "\\JSON";
                                if (!Directory.Exists(SupDocRootPath))
                                {
                                    Directory.CreateDirectory(SupDocRootPath);
                                }

                                // Spaces, hyphens and "EWayBill" are removed from the caption to
                                // form part of the file name. Example: a caption "Update Vehicle"
                                // gives "eWaybill_UpdateVehicle_<DocumentNo>_<HHmmss>".
                                sMessage = sMessage.Replace(" ", "").Replace("-", "").Replace("EWayBill", "");
                                string senewaybillfilename = "eWaybill_" + sMessage + "_" + objEWBHeader.DocumentNo + "_" + DateTime.Now.ToString("HHmmss");
                                senewaybillfilename = objBLGen.GetLegalFileName(senewaybillfilename, ref sError);
                                // The file is written only when GetLegalFileName returns a
                                // non-empty name. The success message below is shown either way.
                                if (!string.IsNullOrEmpty(senewaybillfilename))
                                {
                                    using (StreamWriter writer = new StreamWriter(SupDocRootPath + "\\" + senewaybillfilename + ".json"))
                                    {
                                        writer.WriteLine(sJSON);
                                    }
                                }

                                using (new OverrideCursor(Cursors.Arrow))
                                {
                                    FMessageBox.Show("JSON generated successfully(" + SupDocRootPath + "\\" + senewaybillfilename + ".json).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                return;
                            }

                            string strEWayBillGenerationError = string.Empty;
                            long iHeader = 0;
                            // The id from GETFocus_CDID is passed to EWaybillAPI as iHeader. An
                            // empty result leaves iHeader at 0.
                            string sSavePrimaryId = objBLGen.GETFocus_CDID(false);
                            if (!string.IsNullOrEmpty(sSavePrimaryId))
                            {
                                iHeader = Convert.ToInt64(sSavePrimaryId);
                            }

                            using (new OverrideCursor(Cursors.Wait))
                            {
                                sError = string.Empty;
                                // sError is cleared before each call so the error recorded for an
                                // item comes only from that item's call. The response object is
                                // filled through ref and read right after.
                                blnIsValid = objBLEWaybill.EWaybillAPI(iHeader, obj.VType, obj.InvNo, objPref.sCompanyCode, obj.PrefGSTIN, _EWayBillCred.UserName,
                                    _EWayBillCred.Password, sJSON, sAction, sRemarks, sReasonCode, sRemDistance, sVehType, false,
                                    ref objEWayBillResponse, ref sError);
                            }

                            // Failures are collected with their voucher type and number, and the
                            // loop goes on to the next item. Successes add the returned number to
                            // a comma-separated list. Example: two successes give "N1,N2".
                            if (!blnIsValid)
                            {
                                sEWayBillErrors = sEWayBillErrors + " [VoucherType : " + obj.VName + " and VoucherNo : " + obj.InvNo + "] " + sError + Environment.NewLine;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(strEWayBillNo))
                                    strEWayBillNo = objEWayBillResponse.ewayBillNo;
                                else
                                    strEWayBillNo = strEWayBillNo + "," + objEWayBillResponse.ewayBillNo;
                            }
                        }
                    }
                    using (new OverrideCursor(Cursors.Arrow))
                    {
                        // The success message is shown and the window closed only when no item
                        // failed. If any item failed, only the collected errors are shown, even
                        // for items that succeeded, and the window stays open.
                        if (string.IsNullOrEmpty(sEWayBillErrors))
                        {
                            string sResult = string.Empty;
                            if (rbnUpdateVehicle.IsChecked == true)
                            {
                                sResult = "Vehicle No. Updated Successfully";
                            }
                            else if (rbnCancel.IsChecked == true)
                            {
                                sResult = "E-Way Bill No. " + strEWayBillNo + " - Canceled Successfully";
                            }
                            else if (rbnReject.IsChecked == true)
                            {
                                sResult = "E-Way Bill No. " + strEWayBillNo + " - Rejected Successfully";
                            }
                            else if (rbnUpdatetransporter.IsChecked == true)
                            {
                                sResult = "E-Way Bill No. " + strEWayBillNo + " - Transporter Id Updated Successfully";
                            }
                            else if (rbnExtendValidity.IsChecked == true)
                            {
                                sResult = "E-Way Bill No. " + strEWayBillNo + " - Validity Extended Successfully";
                            }
                            FMessageBox.Show(sResult, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            this.Close();
                        }
                        else if (!string.IsNullOrWhiteSpace(sEWayBillErrors))
                        {
                            FMessageBox.Show(sEWayBillErrors, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // The exception text is appended, with a timestamp and the handler name, to
                    // Focus8GSTUI.log. It is then shown to the user, and the window stays open.
                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] btnOk_Click : " + ex.Message);
                }
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}

/*
 * Drives the e-way bill popup's option buttons and its generate action. rbn_CheckedChanged hides
 * every optional input group, then shows only the group for the checked option and relabels the OK
 * button to match. btnGenerateEWB_Click stops if the document already has an e-way bill, builds
 * the request JSON with Ewaybill_JSON, and after the user confirms, submits it through
 * objBLEWaybill.EWaybillAPI. On success it can fill PrintObj from the request JSON and the API
 * response, then print through PrintOnlineEWB_PrintPage. sError and response are filled by
 * reference, and the closing success message depends on bprint becoming true during pd.Print().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Models.EWayBill;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FControls.FPopupWindow
    {
        private void rbn_CheckedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collapse all optional labels and inputs first, so that only the group for the
                // newly checked option ends up visible; without this, switching options would
                // leave the previous group on screen.
                lblUR.Visibility = Visibility.Collapsed;
                cmbUReason.Visibility = Visibility.Collapsed;
                lblCR.Visibility = Visibility.Collapsed;
                cmbCReason.Visibility = Visibility.Collapsed;
                lblRDistance.Visibility = Visibility.Collapsed;
                txtRDistance.Visibility = Visibility.Collapsed;
                lblER.Visibility = Visibility.Collapsed;
                cmbEReason.Visibility = Visibility.Collapsed;
                lblUpdateVehicleNo.Visibility = Visibility.Collapsed;
                txtUpdateVehicleNo.Visibility = Visibility.Collapsed;
                lblUpdateTransId.Visibility = Visibility.Collapsed;
                txtUpdateTransId.Visibility = Visibility.Collapsed;
                // Any sender that is not a RadioButton makes the cast yield null, and the
                // resulting NullReferenceException is handled by the catch below.
                string sName = (sender as System.Windows.Controls.RadioButton).Name;
                // The OK button takes the radio button's content as its caption, so the action
                // button always names the chosen operation.
                btnOk.Content = (sender as System.Windows.Controls.RadioButton).Content;

                // Names are compared exactly and case-sensitively, so they must match the XAML
                // names, including the lowercase t in "rbnUpdatetransporter". A name matching no
                // branch leaves every optional control collapsed.
                if (sName == "rbnUpdateVehicle")
                {
                    lblUR.Visibility = Visibility.Visible;
                    cmbUReason.Visibility = Visibility.Visible;
                    lblUpdateVehicleNo.Visibility = Visibility.Visible;
                    txtUpdateVehicleNo.Visibility = Visibility.Visible;
                }
                else if (sName == "rbnCancel")
                {
                    lblCR.Visibility = Visibility.Visible;
                    cmbCReason.Visibility = Visibility.Visible;
                }
                else if (sName == "rbnUpdatetransporter")
                {
                    lblUpdateTransId.Visibility = Visibility.Visible;
                    txtUpdateTransId.Visibility = Visibility.Visible;
                }
                else if (sName == "rbnExtendValidity")
                {
                    lblER.Visibility = Visibility.Visible;
                    cmbEReason.Visibility = Visibility.Visible;
                    lblRDistance.Visibility = Visibility.Visible;
                    txtRDistance.Visibility = Visibility.Visible;
                }
                
            }
            catch (Exception ex)
            {
                // The error is logged with a timestamp and then shown, so the window stays usable
                // after a failure.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] rbn_CheckedChanged : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtRDistance_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Validation of the remaining-distance text is delegated entirely to
            // objBE.IsValidNumberTextBox.
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void btnGenerateEWB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads any existing e-invoice data for this company, invoice type and document
                // number. A non-blank e-way bill number means one was already generated, so the
                // method stops to avoid asking for a second one.
                GenEInvoiceData objEInvData = new BLEInvoice().GetGenEInvoiceData(iCompId, objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, ref sError);
                if (!string.IsNullOrWhiteSpace(objEInvData.sEWayBillNo))
                {
                    FControls.FMessageBox.Show("E-way bill(s) are already generated for the same document number.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // An empty JSON string ends the click without any message at this level, so any
                // explanation has to come from Ewaybill_JSON itself.
                string strJson = Ewaybill_JSON();
                if (!string.IsNullOrEmpty(strJson))
                {
                    if (FControls.FMessageBox.Show("Do you want to generate the E-Way Bill online?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == System.Windows.MessageBoxResult.Yes)
                    {
                        bool bEWayAPICall = false;
                        EwaybillResponse response = new Focus.GSTN.API.Models.EWayBill.EwaybillResponse();

                        // The wait cursor lasts only for the API call; disposing the override at
                        // the end of the using block restores the previous cursor before any
                        // dialog appears.
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            // CompGrpId stays 0 when GETFocus_CDID returns null or empty. A
                            // non-numeric value makes Convert.ToInt64 throw, which reaches the
                            // outer catch.
                            long CompGrpId = 0;
                            string CDId = objBLGen.GETFocus_CDID(false);
                            if (!String.IsNullOrEmpty(CDId))
                            {
                                CompGrpId = Convert.ToInt64(CDId);
                            }
                            // Sends the JSON with the "GENEWAYBILL" action and the stored
                            // credentials. On success the call fills response with the bill
                            // number, date and validity. On failure it reports through sError.
                            bEWayAPICall = objBLEWaybill.EWaybillAPI(CompGrpId, objEWBHeader.InvoiceType, objEWBHeader.InvoiceNo, objPref.sCompanyCode, objEWBHeader.PrefGSTIN, _EWayBillCred.UserName, _EWayBillCred.Password, strJson, "GENEWAYBILL", "Generate E Way Bill", "", "", "", false, ref response, ref sError);
                        }

                        // When the call fails, a message appears only if sError is non-blank;
                        // otherwise the click ends silently and the window stays open.
                        if (bEWayAPICall == true)
                        {
                            if(FControls.FMessageBox.Show("EWay Bill No. " + response.ewayBillNo +" generated Successfully. \n Do you want to print the Eway Bill?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == System.Windows.MessageBoxResult.Yes)
                            {
                                PrintObj = new Focus.GSTN.API.Models.EWayBill.PrintEWB();
                                // Apart from the bill number, date and validity taken from the
                                // response, every printed field is read back from the request JSON
                                // that was sent.
                                JObject GeneratedList = JObject.Parse(strJson);
                                string sPath = System.IO.Path.GetTempPath();
                                // The HHmmss suffix keeps image names from the same bill distinct
                                // across prints made in different seconds.
                                string sQRPath = sPath + "\\QRcode_" + response.ewayBillNo + "_" + DateTime.Now.ToString("HHmmss") + ".png";
                                string sBRPath = sPath + "\\BRcode_" + response.ewayBillNo + "_" + DateTime.Now.ToString("HHmmss") + ".png";
                                // The QR payload is the bill number, the preference GSTIN and the
                                // bill date, joined with slashes.
                                string QRTxt = response.ewayBillNo + "/" + objEWBHeader.PrefGSTIN + "/" + response.ewayBillDate;
                                // Only a return value of 1 counts as success. Otherwise QRCodepath
                                // is left unset and the print goes ahead without a QR image; the
                                // same rule applies to the barcode below.
                                int b = global::Focus.GSTN.API.Clients.QRcode.GenerateQRCode(QRTxt, sQRPath, 5);
                                if (b == 1)
                                {
                                    PrintObj.QRCodepath = sQRPath;
                                }

                                int a = Barcode.GenerateBarCode(response.ewayBillNo, sBRPath, 180, 50);
                                if (a == 1)
                                {
                                    PrintObj.BarCodepath = sBRPath;
                                }
                                PrintObj.EWay_Bill_no = response.ewayBillNo.ToString();
                                PrintObj.EWay_Bill_Date = response.ewayBillDate;
                                // An empty transMode means Part B was not entered, so the Valid
                                // From text warns that the goods cannot move. If a key is absent,
                                // the indexer returns null and ToString throws into the outer
                                // catch.
                                if (!string.IsNullOrEmpty((GeneratedList["transMode"]).ToString()))
                                {
                                    if (!string.IsNullOrEmpty((GeneratedList["transDistance"]).ToString()))
                                    {
                                        // For example, a transDistance of 120 gives the bill date
                                        // followed by "[120Kms]".
                                        PrintObj.Valid_From = response.ewayBillDate + "[" + (GeneratedList["transDistance"]).ToString() + "Kms]";
                                    }
                                    else
                                    {
                                        PrintObj.Valid_From = response.ewayBillDate;
                                    }
                                }
                                else
                                {
                                    PrintObj.Valid_From = " Not valid for Movement as Part B is not entered [" + (GeneratedList["transDistance"]).ToString() + "Kms]";
                                }
                                PrintObj.Entered_Date = response.ewayBillDate;
                                if (!string.IsNullOrEmpty(response.validUpto))
                                {
                                    // The first space-separated token of validUpto is taken as the
                                    // date. With slashes, the three parts keep their order. With
                                    // dashes, the order is reversed, so year-month-day becomes
                                    // day/month/year. A one-digit day or month such as 2 is padded
                                    // to 02.
                                    string[] sExDate = response.validUpto.Split(new string[] { " " }, StringSplitOptions.None);
                                    string[] chk = sExDate[0].Contains("/") ? sExDate[0].Split(new string[] { "/" }, StringSplitOptions.None) : sExDate[0].Split(new string[] { "-" }, StringSplitOptions.None);
                                    string sValidUpto = "";
                                    if (sExDate[0].Contains("/"))
                                    {
                                        sValidUpto = (chk[0].Length == 1 ? "0" + chk[0] : chk[0]) + "/" + (chk[1].Length == 1 ? "0" + chk[1] : chk[1]) + "/" + chk[2];
                                    }
                                    else
                                    {
                                        sValidUpto = (chk[2].Length == 1 ? "0" + chk[2] : chk[2]) + "/" + (chk[1].Length == 1 ? "0" + chk[1] : chk[1]) + "/" + chk[0];
                                    }
                                    PrintObj.Valid_To = sValidUpto;
                                }
                                // By default both Generated By and Supplier show the preference
                                // GSTIN with the from-party trade name. The inward branch below
                                // overrides both.
                                PrintObj.Generated_By = objEWBHeader.PrefGSTIN + " , " + (GeneratedList["fromTrdName"]).ToString();
                                PrintObj.GSTIN_of_Supplier = PrintObj.Generated_By;

                                // Transaction types 3 and 4 take the dispatch state from
                                // actFromStateCode, and the other types take it from
                                // fromStateCode. The numeric code is turned into a name through
                                // GetStatename.
                                if (Convert.ToInt32(GeneratedList["transactionType"]) == 3 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                                {
                                    PrintObj.Place_of_Dispatch = (GeneratedList["fromPlace"]).ToString() + " , " + objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actFromStateCode"])) + "-" + (GeneratedList["fromPincode"]).ToString();
                                }
                                else
                                {
                                    PrintObj.Place_of_Dispatch = (GeneratedList["fromPlace"]).ToString() + " , " + objBLGen.GetStatename(Convert.ToInt32(GeneratedList["fromStateCode"])) + "-" + (GeneratedList["fromPincode"]).ToString();
                                }

                                // For inward supply ("I"), Generated By pairs the preference GSTIN
                                // with the recipient's trade name, and Supplier shows the
                                // from-party GSTIN and name.
                                if (Convert.ToString(GeneratedList["supplyType"]) == "I")
                                {
                                    PrintObj.Generated_By = objEWBHeader.PrefGSTIN + "," + (GeneratedList["toTrdName"]).ToString();
                                    PrintObj.GSTIN_of_Supplier = (GeneratedList["fromGstin"]).ToString() + "," + (GeneratedList["fromTrdName"]).ToString();
                                }
                                PrintObj.GSTIN_of_Recipient = (GeneratedList["toGstin"]).ToString() + " , " + (GeneratedList["toTrdName"]).ToString();

                                // Types 2 and 4 take the delivery state from actToStateCode, and
                                // the other types take it from toStateCode, mirroring the dispatch
                                // rule.
                                if (Convert.ToInt32(GeneratedList["transactionType"]) == 2 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                                {
                                    PrintObj.Place_of_Delivery = (GeneratedList["toPlace"]).ToString() + " , " + objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actToStateCode"])) + "-" + (GeneratedList["toPincode"]).ToString();
                                }
                                else
                                {
                                    PrintObj.Place_of_Delivery = (GeneratedList["toPlace"]).ToString() + " , " + objBLGen.GetStatename(Convert.ToInt32(GeneratedList["toStateCode"])) + "-" + (GeneratedList["toPincode"]).ToString();
                                }
                                PrintObj.Document_No = (GeneratedList["docNo"]).ToString();
                                PrintObj.Document_Date = (GeneratedList["docDate"]).ToString();
                                // Codes 1 to 4 map to their labels, and any other value prints as
                                // an empty string.
                                PrintObj.Transaction_Type = Convert.ToInt32(GeneratedList["transactionType"]) == 1 ? "Regular" : Convert.ToInt32(GeneratedList["transactionType"]) == 2 ? "Bill To-Ship To" :
                                    Convert.ToInt32(GeneratedList["transactionType"]) == 3 ? "Bill From-Ship From" :
                                        Convert.ToInt32(GeneratedList["transactionType"]) == 4 ? "Combination of 2 and 3" : "";
                                PrintObj.Value_of_Goods = (GeneratedList["totInvValue"]).ToString();
                                // Sub-supply type 8 with a non-blank description gets that
                                // description appended. In both branches, a sub-supply ID missing
                                // from lstSubType leaves an empty list, and indexing [0] throws
                                // into the outer catch.
                                if (Convert.ToInt32(GeneratedList["subSupplyType"]) == 8 && !string.IsNullOrWhiteSpace(Convert.ToString(GeneratedList["subSupplyDesc"])))
                                {
                                    PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "") + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name + " - " + Convert.ToString(GeneratedList["subSupplyDesc"]);
                                }
                                else
                                {
                                    PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "") + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name;
                                }
                                PrintObj.Entered_By = objEWBHeader.PrefGSTIN;
                                // The vehicle and transport document parts are joined with " & ",
                                // giving "vehicle & docNo & docDate", "docNo & docDate" or just
                                // the vehicle number. If neither is present, the field stays
                                // empty.
                                string sVehNo = string.Empty;
                                if (!string.IsNullOrEmpty(Convert.ToString(GeneratedList["vehicleNo"])))
                                {
                                    sVehNo = Convert.ToString(GeneratedList["vehicleNo"]);
                                }
                                if (!string.IsNullOrEmpty(Convert.ToString(GeneratedList["transDocNo"])))
                                {
                                    sVehNo = string.IsNullOrWhiteSpace(sVehNo) == true ? Convert.ToString(GeneratedList["transDocNo"]) + " & " + Convert.ToString(GeneratedList["transDocDate"]) : sVehNo + " & " + Convert.ToString(GeneratedList["transDocNo"]) + " & " + Convert.ToString(GeneratedList["transDocDate"]);
                                }
                                PrintObj.Veh_No_or_Transdoc_No = sVehNo;
                                List<Focus.GSTN.API.Models.EWayBill.HSNCode> itemsList = GeneratedList["itemList"].ToObject<List<Focus.GSTN.API.Models.EWayBill.HSNCode>>();

                                // Items are sorted by taxable amount, highest first, so the
                                // printed HSN is that of the most valuable item. An HSN shorter
                                // than 4 characters gets one leading zero; for example, three
                                // items led by "998" print "0998 - ( + 2)". An empty itemList
                                // makes [0] throw.
                                itemsList = itemsList.OrderByDescending(x => x.taxableAmount).ToList();
                                string sHSN = itemsList[0].hsnCode.Length < 4 ? ("0" + itemsList[0].hsnCode) : itemsList[0].hsnCode;
                                PrintObj.HSNCode = itemsList.Count > 1 ? (sHSN + " - ( + " + (itemsList.Count - 1).ToString() + ")") : sHSN;
                                if (!string.IsNullOrEmpty((GeneratedList["transMode"]).ToString()))
                                {
                                    // The transport mode code is looked up in lstTransMode for its
                                    // display name, and an unknown code throws just as the
                                    // sub-supply lookup does.
                                    PrintObj.Mode = lstTransMode.Where(x => x.ID == Convert.ToInt32(GeneratedList["transMode"])).ToList()[0].Name;
                                }
                                // These two fields always print as "-" when printing straight
                                // after generation.
                                PrintObj.CEWBNo = "-";
                                PrintObj.MultiVehicleInfo = "-";
                                // The transporter is printed as "id & name", as whichever of the
                                // two is present, or left unset when both are empty.
                                if (!string.IsNullOrEmpty((GeneratedList["transporterId"]).ToString()) && !string.IsNullOrEmpty((GeneratedList["transporterName"]).ToString()))
                                {
                                    PrintObj.Transporter = (GeneratedList["transporterId"]).ToString() + " & " + (GeneratedList["transporterName"]).ToString();
                                }
                                else if (!string.IsNullOrEmpty((GeneratedList["transporterId"]).ToString()))
                                {
                                    PrintObj.Transporter = (GeneratedList["transporterId"]).ToString();
                                }
                                else if (!string.IsNullOrEmpty((GeneratedList["transporterName"]).ToString()))
                                {
                                    PrintObj.Transporter = (GeneratedList["transporterName"]).ToString();
                                }
                                // Printing has its own try block, so a print failure is reported
                                // and the window still closes afterwards.
                                try
                                {
                                    System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
                                    pd.DocumentName = "EWaybill No : " + response.ewayBillNo.ToString();
                                    previewDlg = new System.Windows.Forms.PrintDialog();
                                    previewDlg.Document = pd;
                                    previewDlg.UseEXDialog = true;
                                    // Nothing prints unless the user confirms the dialog;
                                    // pd.Print() then raises PrintPage through
                                    // PrintOnlineEWB_PrintPage before it returns.
                                    if (previewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        // bprint is cleared before printing, so the success
                                        // message appears only if it becomes true during this
                                        // print.
                                        bprint = false;
                                        pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintOnlineEWB_PrintPage);
                                        pd.Print();
                                        if (bprint)
                                        {
                                            FControls.FMessageBox.Show("E-Way bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // In this branch bEWayAPICall is always true, so the message
                                    // is shown with the Error icon.
                                    FControls.FMessageBox.Show(ex.Message.ToString(), "Focus8GST", MessageBoxButton.OK, bEWayAPICall == true ? MessageBoxImage.Error : MessageBoxImage.Information);
                                }

                                this.Close();
                            }
                            // After a successful generation the window closes whether or not the
                            // user chose to print.
                            this.Close();
                        }
                        else
                        {
                            if(!string.IsNullOrWhiteSpace(sError))
                                FControls.FMessageBox.Show(sError.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The arrow cursor is forced only while the log entry is written, and the error
                // message follows outside that scope.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] btnGenerateEWB_Click : " + ex.Message);
                }
                FControls.FMessageBox.Show(ex.Message.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}

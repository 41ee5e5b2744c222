/*
 * Turns the JSON of a generated e-way bill into a printed page on a printer the user picks.
 * PrintOnlineEWayBill parses the JSON and writes QR code and barcode images to the temp folder. It
 * then fills the shared PrintObj field with formatted text, shows a print dialog and attaches
 * PrintOnlineEWB_PrintPage to draw the page. The shared bprint flag is cleared before printing,
 * and a success message appears if it is true once Print returns. Exceptions are caught and
 * logged, not thrown.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using Focus.GSTN.API;
using Focus.GSTN.API.Models.EWayBill;
using FControls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Focus.GSTN.API.Clients;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        ////////// COMMON FUNCTIONS /////////////////
        #region Other Functions - EInvoice,EWAY
        #region EInvoice,E-Way Generation
        public void PrintOnlineEWayBill(string sEWBJSON, string Irn, string AckNo, string AckDt,string sEWayBillNo, string sEWayBillDate, string sEWayBillValidUpto,string sDistance,int iEINVEWBHSNCount)
        {
            try
            {
                PrintObj = new Focus.GSTN.API.Models.EWayBill.PrintEWB();
                // Invalid JSON throws here and is logged by the outer catch, so nothing is
                // printed.
                JObject GeneratedList = JObject.Parse(sEWBJSON);

                if (GeneratedList == null) return;


                string path = Path.GetTempPath();
                // The HHmmss suffix gives each print of the same bill a separate image file unless
                // two prints fall within the same second.
                string QRcodepath = path + "\\QRcode_" + sEWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                string sBarcodepath = path + "\\BRcode_" + sEWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                // The QR payload is the bill number, the supplier GSTIN from the JSON and the bill
                // date, joined by slashes.
                string sQR_NOA = sEWayBillNo + "/" + GeneratedList["fromGstin"] + "/" + sEWayBillDate;
                // A result of 1 counts as success; any other result leaves PrintObj without a QR
                // image path.
                int intgenQR = QRcode.GenerateQRCode(sQR_NOA, QRcodepath, 5);
                if (intgenQR == 1)
                {
                    PrintObj.QRCodepath = QRcodepath;
                }

                // The barcode encodes only the bill number, at a size of 180 by 50.
                int intBarcode = Barcode.GenerateBarCode(sEWayBillNo, sBarcodepath, 180, 50);
                if (intBarcode == 1)
                {
                    PrintObj.BarCodepath = sBarcodepath;
                }

                PrintObj.EWay_Bill_no = sEWayBillNo;
                PrintObj.EWay_Bill_Date = sEWayBillDate;
                PrintObj.IRNNumber = Irn;
                PrintObj.AckNo = AckNo;
                PrintObj.AckDt = AckDt;

                // An empty transMode means no Part B transport details were entered. The distance
                // printed then comes from the JSON transDistance. With a mode present, the JSON
                // distance is only tested for emptiness, and the printed figure comes from the
                // sDistance parameter.
                if (!string.IsNullOrEmpty(GeneratedList["transMode"].ToString()))
                {
                    if (!string.IsNullOrEmpty(GeneratedList["transDistance"].ToString()))
                    {
                        PrintObj.Valid_From = sEWayBillDate + "[" + sDistance.ToString() + "Kms]";
                    }
                    else
                    {
                        PrintObj.Valid_From = sEWayBillDate;
                    }
                }
                else
                {
                    PrintObj.Valid_From = " Not valid for Movement as Part B is not entered [" + GeneratedList["transDistance"].ToString() + "Kms]";
                }

                PrintObj.Entered_Date = sEWayBillDate;

                if (!string.IsNullOrEmpty(sEWayBillValidUpto))
                {
                    PrintObj.Valid_To = sEWayBillValidUpto;
                }

                // The text is "GSTIN , trade name". The same text is reused as the supplier field.
                PrintObj.Generated_By = GeneratedList["fromGstin"] + " , " + GeneratedList["fromTrdName"].ToString();
                PrintObj.GSTIN_of_Supplier = PrintObj.Generated_By;
                string sFromState = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["fromStateCode"]));

                // Types 3 and 4 (Bill From-Ship From and the combination) use the actual dispatch
                // state instead of the billing state.
                if (Convert.ToInt32(GeneratedList["transactionType"]) == 3 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                {
                    sFromState = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actFromStateCode"]));
                }
                if (!string.IsNullOrEmpty(sFromState))
                {
                    // The part after the first hyphen is kept and uppercased, so "07-Delhi"
                    // becomes "DELHI". Names without a hyphen are kept as they are.
                    if (sFromState.IndexOf("-") > -1)
                    {
                        string[] sFState = sFromState.Split(new string[] { "-" }, StringSplitOptions.None);
                        sFromState = sFState[1].ToUpper();
                    }
                }
                string sToState = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["toStateCode"]));
                
                if (Convert.ToInt32(GeneratedList["transactionType"]) == 2 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                {
                    sToState = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actToStateCode"]));
                }
                else
                {
                    sToState = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actToStateCode"]));
                }
                if (!string.IsNullOrEmpty(sToState))
                {
                    if (sToState.IndexOf("-") > -1)
                    {
                        string[] sTState = sToState.Split(new string[] { "-" }, StringSplitOptions.None);
                        sToState = sTState[1].ToUpper();
                    }
                }
                PrintObj.FromPlace = GeneratedList["fromPlace"].ToString();
                PrintObj.Place_of_Dispatch = GeneratedList["fromPlace"].ToString() + "," + sFromState + "-" + GeneratedList["fromPincode"].ToString();
                PrintObj.GSTIN_of_Recipient = GeneratedList["toGstin"].ToString() + "," + GeneratedList["toTrdName"].ToString();
                PrintObj.Place_of_Delivery = GeneratedList["toPlace"].ToString() + "," + sToState + "-" + GeneratedList["toPincode"].ToString();
                PrintObj.Document_No = GeneratedList["docNo"].ToString();
                PrintObj.Document_Date = GeneratedList["docDate"].ToString();
                // Transaction types 1 to 4 map to their labels; any other value prints as empty
                // text.
                PrintObj.Transaction_Type = Convert.ToInt32(GeneratedList["transactionType"]) == 1 ? "Regular"  : Convert.ToInt32(GeneratedList["transactionType"]) == 2 ? "Bill To-Ship To" : Convert.ToInt32(GeneratedList["transactionType"]) == 3 ? "Bill From-Ship From" : Convert.ToInt32(GeneratedList["transactionType"]) == 4 ? "Combination of 2 and 3" : "";

                PrintObj.Value_of_Goods = GeneratedList["totInvValue"].ToString();
                // For sub supply type 8 with a description, the free text is appended, giving
                // "Outward - name - text". The name is looked up by ID in lstSubType, and
                // ToList()[0] throws if no entry matches; the outer catch logs it and nothing
                // prints.
                if (Convert.ToInt32(GeneratedList["subSupplyType"]) == 8 && !string.IsNullOrWhiteSpace(Convert.ToString(GeneratedList["subSupplyDesc"])))
                    PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : (Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "")) + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name + " - " + Convert.ToString(GeneratedList["subSupplyDesc"]);
                else
                    PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : (Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "")) + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name;

                PrintObj.Entered_By = Convert.ToString(GeneratedList["fromGstin"]);
                // A transport document number, with its date, is preferred; the vehicle number is
                // used only when transDocNo is empty.
                PrintObj.Veh_No_or_Transdoc_No = GeneratedList["transDocNo"].ToString() != "" ? GeneratedList["transDocNo"].ToString() + " & " + GeneratedList["transDocDate"].ToString() : GeneratedList["vehicleNo"].ToString();

                List<HSNCode> lstHSN = GeneratedList["itemList"].ToObject<List<HSNCode>>();
                // Items are sorted by taxable amount, highest first, so the printed HSN code is
                // the one for the largest item.
                lstHSN = lstHSN.OrderByDescending(x => x.taxableAmount).ToList();

                // Codes shorter than four characters get a single leading zero, so "995" becomes
                // "0995". An empty itemList makes index 0 throw, and the outer catch logs it.
                string sHSNCode = lstHSN[0].hsnCode.Length < 4 ? "0" + lstHSN[0].hsnCode : lstHSN[0].hsnCode;
                // The other items are shown as a count. Three items with a top code of 8471 print
                // as "8471 - ( + 2)".
                PrintObj.HSNCode = lstHSN.Count > 1 ? sHSNCode + " - ( + " + (lstHSN.Count - 1).ToString() + ")" : sHSNCode;

                if (!string.IsNullOrEmpty(GeneratedList["transMode"].ToString()))
                {
                    // This is guarded by the same transMode test as Valid_From, so Mode stays
                    // unset when Part B is missing.
                    PrintObj.Mode = lstTransMode.Where(x => x.ID == Convert.ToInt32(GeneratedList["transMode"])).ToList()[0].Name;
                }
                // The consolidated bill number and multi-vehicle fields always print as a dash.
                PrintObj.CEWBNo = "-";
                PrintObj.MultiVehicleInfo = "-";

                // The ID and name are combined with " & " when both are present, and either one is
                // used alone otherwise. If both are empty, Transporter is not set.
                if (!string.IsNullOrEmpty(GeneratedList["transporterId"].ToString()) && !string.IsNullOrEmpty(GeneratedList["transporterName"].ToString()))
                {
                    PrintObj.Transporter = GeneratedList["transporterId"].ToString() + " & " + GeneratedList["transporterName"].ToString();
                }
                else if (!string.IsNullOrEmpty(GeneratedList["transporterId"].ToString()))
                {
                    PrintObj.Transporter = GeneratedList["transporterId"].ToString();
                }
                else if (!string.IsNullOrEmpty(GeneratedList["transporterName"].ToString()))
                {
                    PrintObj.Transporter = GeneratedList["transporterName"].ToString();
                }

                // The separate try lets printing failures be logged with the "Print Page" tag,
                // apart from data errors.
                try
                {
                    System.Windows.Forms.PrintDialog PrintDlg = null;
                    System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
                    pd.DocumentName = "EWaybill No : " + sEWayBillNo;

                    PrintDlg = new System.Windows.Forms.PrintDialog();
                    PrintDlg.Document = pd;
                    PrintDlg.UseEXDialog = true;

                    if (PrintDlg.ShowDialog() == DialogResult.OK)
                    {

                        // The flag is cleared before Print so that a true value left over from an
                        // earlier print cannot trigger the success message.
                        bprint = false;
                        // The handler is attached to the new PrintDocument made in this call, so
                        // it runs once per page of this print only.
                        pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintOnlineEWB_PrintPage);
                        pd.Print();
                        if (bprint)
                            FControls.FMessageBox.Show("E-Way bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);

                    }

                }
                catch (Exception err)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax :  E-Invoice e-Way Bill PrintOnlineEWayBill Print Page : " + err.Message);

                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax :  E-Invoice e-Way Bill PrintOnlineEWayBill : " + ex.Message);
            }
        }

        #endregion


        #endregion
    }
}

/*
 * Builds an e-way bill print object from an invoice's stored e-way bill JSON, and handles row
 * selection in the bulk e-invoice grid. GetPrintEWayBillObject parses the JSON and writes QR code
 * and barcode images to the temp folder. It resolves state names through objBLGen and looks up
 * codes in lstSubType and lstTransMode, filling the shared PrintObj field with formatted text. Any
 * exception is logged and turns the result into null. The checkbox handler passes the box's state
 * to SelectUnselectAllInGrid, which sets the Select cell of each row that has a voucher name.
 */
using FControls;
using Focus;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
	/// <summary>
	/// Interaction logic for grdBulkEInvoice.xaml
	/// </summary>
	public partial class grdBulkEInvoice : Grid
	{
        /// <summary>
        /// Returns PrintObj, the same instance that is stored in the field, so each call replaces
        /// the field's object. A key read with a plain ToString() call must exist in the JSON; a
        /// missing key throws, and the catch returns null.
        /// </summary>
        public global::Focus.GSTN.API.Models.EWayBill.PrintEWB GetPrintEWayBillObject(EInvoiceEWayBillPrint _EINVEWBPrint)
        {
            try
            {
                PrintObj = new global::Focus.GSTN.API.Models.EWayBill.PrintEWB();
                // Invalid JSON throws here, and the catch then returns null.
                JObject GeneratedList = JObject.Parse(_EINVEWBPrint.sEWBJSON);

                if (GeneratedList != null)
                {
                    string sTempFilepath = System.IO.Path.GetTempPath();
                    // Image file names combine the e-way bill number with the current HHmmss time,
                    // so each bill number gets its own file within a given second.
                    string sPath = sTempFilepath + "\\QRcode_" + _EINVEWBPrint.sEWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                    string BarPath = sTempFilepath + "\\BRcode_" + _EINVEWBPrint.sEWayBillNo + "_" + System.DateTime.Now.ToString("HHmmss") + ".png";
                    // The QR payload is bill number, sender GSTIN and bill date joined by "/". A
                    // missing fromGstin yields an empty middle part rather than an exception.
                    String EInvQrCode = _EINVEWBPrint.sEWayBillNo + "/" + GeneratedList["fromGstin"]?.ToString() + "/" + _EINVEWBPrint.sEWayBillDate;
                    int iRet = QRcode.GenerateQRCode(EInvQrCode, sPath, 5);

                    // GenerateQRCode returns 1 on success; on any other value QRCodepath is left
                    // unset and printing goes on without the image.
                    if (iRet == 1)
                    {
                        PrintObj.QRCodepath = sPath;
                    }
                    int iBarcodeResult = Barcode.GenerateBarCode(_EINVEWBPrint.sEWayBillNo, BarPath, 180, 50);
                    if (iBarcodeResult == 1)
                    {
                        PrintObj.BarCodepath = BarPath;
                    }

                    PrintObj.EWay_Bill_no = _EINVEWBPrint.sEWayBillNo;
                    PrintObj.EWay_Bill_Date = _EINVEWBPrint.sEWayBillDate;
                    PrintObj.EWay_Bill_CancelDate = _EINVEWBPrint.sEWayBillCancelDate;
                    PrintObj.IRNNumber = _EINVEWBPrint.sIRN;
                    PrintObj.AckNo = _EINVEWBPrint.sAckNo;
                    PrintObj.AckDt = _EINVEWBPrint.sAckDt;

                    // An empty transMode is treated as Part B not entered, and the validity text
                    // then says the bill is not valid for movement.
                    if (!String.IsNullOrEmpty(GeneratedList["transMode"].ToString()))
                    {
                        // The distance shown comes from iDistance on the input object; the JSON
                        // transDistance only decides whether it is shown.
                        if (!string.IsNullOrEmpty(GeneratedList["transDistance"].ToString()))
                            PrintObj.Valid_From = _EINVEWBPrint.sEWayBillDate + "[" + _EINVEWBPrint.iDistance.ToString() + "Kms]";
                        else
                            PrintObj.Valid_From = _EINVEWBPrint.sEWayBillDate;
                    }
                    else
                    {
                        PrintObj.Valid_From = " Not valid for Movement as Part B is not entered [" + GeneratedList["transDistance"].ToString() + "Kms]";
                    }

                    PrintObj.Entered_Date = _EINVEWBPrint.sEWayBillDate;
                    // Valid_To is set only when a valid-upto value exists; otherwise it keeps the
                    // new object's default.
                    if (!String.IsNullOrEmpty(_EINVEWBPrint.sEWayBillValidUpto))
                    {
                        PrintObj.Valid_To = _EINVEWBPrint.sEWayBillValidUpto;
                    }
                    PrintObj.Generated_By = GeneratedList["fromGstin"]?.ToString() + "," + GeneratedList["fromTrdName"].ToString();
                    PrintObj.GSTIN_of_Supplier = PrintObj.Generated_By;
                    String SupplierStateCode = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["fromStateCode"]));
                    // For transaction types 3 and 4, the dispatch state comes from
                    // actFromStateCode instead of fromStateCode.
                    if (Convert.ToInt32(GeneratedList["transactionType"]) == 3 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                    {
                        SupplierStateCode = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actFromStateCode"]));
                    }
                    if (!String.IsNullOrEmpty(SupplierStateCode))
                    {
                        // A state name containing "-" is cut to the part after the first dash, in
                        // upper case. For example, "x-abc" becomes "ABC"; with more than one dash,
                        // only the second piece is kept.
                        if (SupplierStateCode.IndexOf("-") > -1)
                        {
                            string[] sSplit = SupplierStateCode.Split(new string[] { "-" }, StringSplitOptions.None);
                            SupplierStateCode = sSplit[1].ToUpper();
                        }
                    }

                    String shipToStateCode = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["toStateCode"]));
                    // Both branches read actToStateCode, so the ship-to state always comes from
                    // that key.
                    if (Convert.ToInt32(GeneratedList["transactionType"]) == 2 || Convert.ToInt32(GeneratedList["transactionType"]) == 4)
                    {
                        shipToStateCode = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actToStateCode"]));
                    }
                    else
                    {
                        shipToStateCode = objBLGen.GetStatename(Convert.ToInt32(GeneratedList["actToStateCode"]));
                    }
                    if (!String.IsNullOrEmpty(shipToStateCode))
                    {
                        if (shipToStateCode.IndexOf("-") > -1)
                        {
                            string[] sSplit = shipToStateCode.Split(new string[] { "-" }, StringSplitOptions.None);
                            shipToStateCode = sSplit[1].ToUpper();
                        }
                    }

                    PrintObj.FromPlace = GeneratedList["fromPlace"].ToString();
                    PrintObj.Place_of_Dispatch = GeneratedList["fromPlace"].ToString() + "," + SupplierStateCode + "-" + GeneratedList["fromPincode"].ToString();
                    PrintObj.GSTIN_of_Recipient = GeneratedList["toGstin"].ToString() + "," + GeneratedList["toTrdName"].ToString();
                    PrintObj.Place_of_Delivery = GeneratedList["toPlace"].ToString() + "," + shipToStateCode + "-" + GeneratedList["toPincode"].ToString();
                    PrintObj.Document_No = GeneratedList["docNo"].ToString();
                    PrintObj.Document_Date = GeneratedList["docDate"].ToString();
                    // Maps transactionType 1 to 4 to its label; any other value gives an empty
                    // string.
                    PrintObj.Transaction_Type = Convert.ToInt32(GeneratedList["transactionType"]) == 1 ? "Regular" : Convert.ToInt32(GeneratedList["transactionType"]) == 2 ? "Bill To-Ship To" : Convert.ToInt32(GeneratedList["transactionType"]) == 3 ? "Bill From-Ship From" : Convert.ToInt32(GeneratedList["transactionType"]) == 4 ? "Combination of 2 and 3" : "";

                    // The value is already a string when it is formatted, so the JSON text passes
                    // through unchanged.
                    PrintObj.Value_of_Goods = string.Format("{0:0.00}", GeneratedList["totInvValue"].ToString());
                    // Sub-supply type 8 with a non-blank description appends that description
                    // after the sub-type name. supplyType "O" reads as Outward, "I" as Inward, and
                    // anything else as empty.
                    if (Convert.ToInt32(GeneratedList["subSupplyType"]) == 8 && !String.IsNullOrWhiteSpace(Convert.ToString(GeneratedList["subSupplyDesc"])))
                    {
                        // Takes the first lstSubType entry whose ID matches; if none matches,
                        // indexing [0] throws and the method returns null.
                        PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : (Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "")) + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name + " - " + Convert.ToString(GeneratedList["subSupplyDesc"]);
                    }
                    else
                    {
                        PrintObj.Reason_for_Transportation = (Convert.ToString(GeneratedList["supplyType"]) == "O" ? "Outward" : (Convert.ToString(GeneratedList["supplyType"]) == "I" ? "Inward" : "")) + " - " + lstSubType.Where(x => x.ID == Convert.ToInt32(GeneratedList["subSupplyType"])).ToList()[0].Name;
                    }
                    PrintObj.Entered_By = Convert.ToString(GeneratedList["fromGstin"]);
                    string sVehicleORTransDocNo=string.Empty;
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(GeneratedList["vehicleNo"])))
                    {
                        sVehicleORTransDocNo = Convert.ToString(GeneratedList["vehicleNo"]);
                    }
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(GeneratedList["transDocNo"])))
                    {
                        // Joins the parts with " & ". With vehicle "V", document "T" and date "D"
                        // the result is "V & T & D"; with no vehicle it is "T & D".
                        sVehicleORTransDocNo = string.IsNullOrWhiteSpace(sVehicleORTransDocNo)?Convert.ToString(GeneratedList["transDocNo"])+" & "+Convert.ToString(GeneratedList["transDocDate"]):sVehicleORTransDocNo + " & "+ Convert.ToString(GeneratedList["transDocNo"]) + " & " + Convert.ToString(GeneratedList["transDocDate"]);
                    }
                   PrintObj.Veh_No_or_Transdoc_No = sVehicleORTransDocNo;

                    List<HSNCode> hclist = GeneratedList["itemList"].ToObject<List<HSNCode>>();
                    // Sorts items by taxable amount, largest first, so the HSN code shown belongs
                    // to the item with the highest amount.
                    hclist = hclist.OrderByDescending(x => Convert.ToDecimal(x.taxableAmount)).ToList();
                    // A code shorter than four characters gets one leading zero; "995" becomes
                    // "0995". An empty item list makes hclist[0] throw.
                    string hsnCode = hclist[0].hsnCode.Length < 4 ? "0" + hclist[0].hsnCode : hclist[0].hsnCode;
                    // A count above 1 on the input wins over the JSON item count. With a count of
                    // 3 and code "0995", the result is "0995 - ( + 2)".
                    if (_EINVEWBPrint.iEINVEWBHSNCount > 1)
                        PrintObj.HSNCode = _EINVEWBPrint.iEINVEWBHSNCount > 1 ? hsnCode + " - ( + " + (_EINVEWBPrint.iEINVEWBHSNCount - 1).ToString() + ")" : hsnCode;
                    else
                        PrintObj.HSNCode = hclist.Count > 1 ? hsnCode + " - ( + " + (hclist.Count - 1).ToString() + ")" : hsnCode;

                    if (!String.IsNullOrEmpty(GeneratedList["transMode"].ToString()))
                    {
                        // Finds the transport mode name by ID; no match throws and the result
                        // becomes null.
                        PrintObj.Mode = lstTransMode.Where(x => x.ID == Convert.ToInt32(GeneratedList["transMode"])).ToList()[0].Name;
                    }
                    // These two fields are always printed as "-".
                    PrintObj.CEWBNo = "-";
                    PrintObj.MultiVehicleInfo = "-";
                    // Prints "id & name" when both are present, otherwise whichever one is
                    // non-empty. When both are empty, Transporter is not set.
                    if (!String.IsNullOrEmpty(GeneratedList["transporterId"].ToString()) && !String.IsNullOrEmpty(GeneratedList["transporterName"].ToString()))
                    {
                        PrintObj.Transporter = GeneratedList["transporterId"].ToString() + " & " + GeneratedList["transporterName"].ToString();
                    }
                    else if (!String.IsNullOrEmpty(GeneratedList["transporterId"].ToString()))
                    {
                        PrintObj.Transporter = GeneratedList["transporterId"].ToString();
                    }
                    else if (!String.IsNullOrEmpty(GeneratedList["transporterName"].ToString()))
                    {
                        PrintObj.Transporter = GeneratedList["transporterName"].ToString();
                    }
                    return PrintObj;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Errors are only logged, with a timestamp and the message; callers must handle a
                // null result.
                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " E-Invoice e-Way Bill GetPrintEWayBillObject : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// When the box is checked, this runs the EWB pass with bChecked true. When it is
        /// unchecked, every row with a voucher name is cleared.
        /// </summary>
        private void chkEWBeInvoice_Checked(object sender, RoutedEventArgs e)
        {
            if (chkEWBeInvoice.IsChecked.Value)
            {
                SelectUnselectAllInGrid(fgBulkEInvoice, true, true);
            }
            else
            {
                SelectUnselectAllInGrid(fgBulkEInvoice, false, false);
            }
        }

        /// <summary>
        /// Set Check and Uncheck all rows inside Grid
        /// </summary>
        /// <param name="fgv">FGrid Name</param>
        /// <param name="bChecked">True -set row as checked and False- Set row as Unchecked</param>
        private void SelectUnselectAllInGrid(FGrid fgv, bool bChecked, bool bEWB = false)
        {
            try
            {
                if (bChecked)
                {
                    for (int iRow = 0; iRow < fgv.GridRows; iRow++)
                    {
                        string voucherType = Convert.ToString(fgv.GetText(iRow, "sVoucherName"));
                        // Rows with a blank voucher name are never touched in either pass.
                        if (!string.IsNullOrWhiteSpace(voucherType))
                        {
                            // In EWB mode this pass only clears rows: those with EWBEnabled "0" or
                            // ServiceItemsOnly "1". Every other row keeps its current Select
                            // value.
                            if (bEWB)
                            {
                                string EWBEnabled = Convert.ToString(fgv.GetText(iRow, "EWBEnabled"));
                                if (EWBEnabled == "0" || Convert.ToString(fgv.GetText(iRow, "ServiceItemsOnly")) == "1")
                                {
                                    fgv.SetCellText(iRow, "Select", 0);
                                }
                            }
                            else
                            {
                                // Without bEWB, every named row is marked selected.
                                fgv.SetCellText(iRow, "Select", 1);
                            }
                        }
                    }
                }
                else
                {
                    for (int iRow = 0; iRow < fgv.GridRows; iRow++)
                    {
                        string voucherType = Convert.ToString(fgv.GetText(iRow, "sVoucherName"));
                        if (!string.IsNullOrWhiteSpace(voucherType))
                        {
                            fgv.SetCellText(iRow, "Select", 0);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are shown to the user and written to the UI log file, and the loop
                // stops at the failing row.
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] SelectUnselectAllInGrid : " + exp.Message);
            }
        }
    }
}

/*
 * Reads the rows ticked in the fgBulkEWayBill grid and turns them into records for printing e-way
 * bills and for updating transaction types, checks the filter entries before processing, and
 * offers to open an error log. GetFGridPrintData matches each selected row against the cached
 * lstEWayBillExcelJSONData lines by voucher type and invoice number. It then works out the from
 * and to states, the invoice value and a one-line HSN summary for each invoice.
 * GetTransactionTypeGridData maps the same rows to EWBTransactionType records from the grid's
 * transaction-type and address cells. IsValidEntryData resets and refills shared fields
 * (sTagMasterIds, iMultiTag, sPrefGSTIN, objPref turnovers, objGSTEWayBill credentials) that later
 * processing reads, so it must run before that processing.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using DataTable = System.Data.DataTable;
using Focus.GSTN.API;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// To retrieve the selected voucher data
        /// </summary>
        /// <param name="sErrorMsg">Returns error message from SQL</param>
        /// <returns>Returns E-way Bill data over a class structure</returns>
        private List<EWayBillExcelJSON> GetFGridPrintData(ref string sErrorMsg)
        {
            // Stays empty when no selected row matches cached data; the catch block returns null
            // instead of this list, so callers must handle both null and an empty list.
            List<EWayBillExcelJSON> lstEWayBillExcelJSON = new List<EWayBillExcelJSON>();
            try
            {
                // The wait cursor lasts until the using block ends and the OverrideCursor is
                // disposed, which also happens when an exception leaves the block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Rows are read in grid order, so the output list keeps the grid's row order.
                    for (int row = 0; row < fgBulkEWayBill.GridRows; row++)
                    {
                        // Convert.ToString turns a null cell into an empty string, so the Trim
                        // below does not throw on a missing serial number.
                        string sSNo = Convert.ToString(fgBulkEWayBill.GetText(row, "iSId"));

                        // The first row with a blank iSId ends the whole scan; selected rows below
                        // it are never read.
                        if (string.IsNullOrWhiteSpace(sSNo.Trim()))
                            break;

                        //Get only selected E-Way Bill for print
                        if (Convert.ToString(fgBulkEWayBill.GetText(row, "Select")).ToLower().Equals("true"))
                        {
                            // Each field starts empty so that a blank cell leaves an empty string
                            // rather than null in the output record.
                            string InvoiceNo = string.Empty;
                            string sEWayBillNo = string.Empty;
                            string sTripsheetNo = string.Empty;
                            string sTripsheetDate = string.Empty;
                            string sIRNNumber = string.Empty;
                            string sAckNo = string.Empty;
                            string sAckDt = string.Empty;
                            string sSubSupplyTypeDescription = string.Empty;

                            int iVType = 0;
                            // A blank voucher type leaves iVType at 0, which the filter further
                            // down treats as "skip this row".
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "iVType"))))
                            {
                                // A non-numeric voucher type makes Convert.ToInt32 throw, and the
                                // catch block then makes the whole method return null.
                                iVType = Convert.ToInt32(fgBulkEWayBill.GetText(row, "iVType"));
                            }
                            //Invoice No
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sInvoiceNo"))))
                            {
                                // Single quotes are doubled, e.g. O'Neil becomes O''Neil; the
                                // doubled text is what gets compared with InvNo in the cached list
                                // and stored in the output.
                                InvoiceNo = fgBulkEWayBill.GetText(row, "sInvoiceNo").ToString().Replace("'", "''");
                            }
                            //EWay Bill No
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sEWBNo"))))
                            {
                                sEWayBillNo = fgBulkEWayBill.GetText(row, "sEWBNo").ToString().Replace("'", "''");
                            }
                            //Tripsheet No
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "TripsheetNo"))))
                            {
                                sTripsheetNo = fgBulkEWayBill.GetText(row, "TripsheetNo").ToString().Replace("'", "''");
                            }
                            //Tripsheet Date
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "TripsheetDt"))))
                            {
                                sTripsheetDate = fgBulkEWayBill.GetText(row, "TripsheetDt").ToString().Replace("'", "''");
                            }
                            //IRN Number
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "IRNNumber"))))
                            {
                                sIRNNumber = fgBulkEWayBill.GetText(row, "IRNNumber").ToString().Replace("'", "''");
                            }
                            //Ack No
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "AckNo"))))
                            {
                                sAckNo = fgBulkEWayBill.GetText(row, "AckNo").ToString().Replace("'", "''");
                            }
                            //Ack Date
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "AckDt"))))
                            {
                                sAckDt = fgBulkEWayBill.GetText(row, "AckDt").ToString().Replace("'", "''");
                            }

                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "SubSupplyDescription"))))
                            {
                                sSubSupplyTypeDescription = fgBulkEWayBill.GetText(row, "SubSupplyDescription").ToString().Replace("'", "''");
                            }
                            // Only rows that already carry an e-way bill number, a positive
                            // voucher type and an invoice number are printed; other selected rows
                            // are skipped without a message.
                            if (!string.IsNullOrWhiteSpace(sEWayBillNo) && iVType > 0 && !string.IsNullOrWhiteSpace(InvoiceNo))
                            {
                                // Each cached element matching this voucher type and invoice
                                // number is treated as one item line of the invoice; the sums and
                                // the HSN count below run over all of them.
                                if (lstEWayBillExcelJSONData.Where(x => x.VType == iVType && x.InvNo == InvoiceNo).Count() > 0)
                                {
                                    bool bIsPickPinfromeInvoice = false;
                                    bool bIsPickShipDetailsfromeInvoice = false;
                                    // Header values (dates, parties, transport) are taken from the
                                    // first matching line only, on the assumption that every line
                                    // of an invoice repeats them.
                                    var dVEWayBillExcelJSON = lstEWayBillExcelJSONData.Where(x => x.VType == iVType && x.InvNo == InvoiceNo).ToList();

                                    string sCustGSTIN = string.Empty;
                                    // A blank customer GSTIN is printed as "URP"; the cached line
                                    // keeps its blank value.
                                    if (string.IsNullOrWhiteSpace(dVEWayBillExcelJSON[0].CustGSTIN))
                                    {
                                        sCustGSTIN = "URP";
                                    }
                                    else
                                    {
                                        sCustGSTIN = dVEWayBillExcelJSON[0].CustGSTIN;
                                    }
                                    //Export invoice: the customer state is taken from the invoice billing address pincode.
                                    if (dVEWayBillExcelJSON[0].sBType == "EXP" && (dVEWayBillExcelJSON[0].TransactionTypeCode == 1 || dVEWayBillExcelJSON[0].TransactionTypeCode == 3))
                                    {
                                        // This export branch runs only when sBType is "EXP" and
                                        // TransactionTypeCode is 1 or 3; other invoices keep the
                                        // state already in the cached line.
                                        string ErrorMsg = string.Empty;
                                        string CustPinCode = dVEWayBillExcelJSON[0].CustPIN;
                                        int iPincode = 0;
                                        // A PIN that fails to parse leaves iPincode at 0, which is
                                        // not 999999, so the state lookup below is called with 0.
                                        if (Int32.TryParse(CustPinCode, out iPincode)) { }

                                        string billState = string.Empty;

                                        // The PIN 999999 is not looked up as a PIN; the state then
                                        // comes from place-of-supply code 99 instead.
                                        if (iPincode != 999999)
                                        {
                                            billState = objBLGen.GetState_fromPin(iPincode);
                                        }
                                        else
                                        {
                                            billState = objBLGen.GetPlaceOfSupplyCodeName(99, ref ErrorMsg);
                                        }

                                        // An empty lookup result keeps the existing CustState. The
                                        // assignment changes the cached line itself, because the
                                        // filtered list holds references to the same objects, so
                                        // later reads of lstEWayBillExcelJSONData see the new
                                        // state.
                                        if (!string.IsNullOrWhiteSpace(billState))
                                        {
                                            dVEWayBillExcelJSON[0].CustState = billState;
                                        }
                                        // Set for every export invoice reaching this point,
                                        // whether or not a state was found.
                                        bIsPickPinfromeInvoice = true;
                                        // The local list (lower-case w) is separate from the
                                        // _EInvoiceEWayBillData data; the shipping override runs
                                        // only when that data is non-null and non-empty.
                                        List<EInvoiceEWayBillData> _EInvoiceEwaybillData = new List<EInvoiceEWayBillData>();
                                        if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                                        {
                                            // Keeps the e-invoice rows for this voucher; only the
                                            // first of them is read below.
                                            _EInvoiceEwaybillData = _EInvoiceEWayBillData.Where(x => x.VoucherType == iVType && x.VoucherNo == InvoiceNo).ToList();
                                            ErrorMsg = string.Empty;

                                            int iExportTypeFlag = 0;
                                            // A value that fails to parse leaves iExportTypeFlag
                                            // at 0, which meets the 0-or-1 condition below just
                                            // like a real 0.
                                            string exportType = objBLGen.GetExportTypeValue(iVType, InvoiceNo, ref ErrorMsg);
                                            if (Int32.TryParse(exportType, out iExportTypeFlag)) { }

                                            // With no matching e-invoice row the port is empty and
                                            // the shipping override is skipped.
                                            string ExportPort = _EInvoiceEwaybillData.Count > 0 ? _EInvoiceEwaybillData[0].ExportPort : string.Empty;

                                            if (!string.IsNullOrWhiteSpace(ExportPort))
                                            {
                                                //Export Invoice 0-with payment,1-with out payment,-so to_places of supply will be change to shipping address pincode
                                                if (iExportTypeFlag == 0 || iExportTypeFlag == 1)
                                                {
                                                    bIsPickShipDetailsfromeInvoice = true;
                                                    string ShipPincode = string.Empty;
                                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEwaybillData[0].ShippingPin))
                                                        ShipPincode = _EInvoiceEwaybillData[0].ShippingPin.Replace(" ", "");
                                                    int iPinCode = 0;
                                                    if (Int32.TryParse(ShipPincode, out iPinCode)) { }

                                                    string Shipstate = string.Empty;
                                                    // Same 999999 rule as the billing PIN above.
                                                    if (iPinCode != 999999)
                                                    {
                                                        Shipstate = objBLGen.GetState_fromPin(iPinCode);
                                                    }
                                                    else
                                                    {
                                                        Shipstate = objBLGen.GetPlaceOfSupplyCodeName(99, ref ErrorMsg);
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(Shipstate))
                                                    {
                                                        // The shipping state, when found, replaces the
                                                        // billing state set earlier, so for these exports
                                                        // the printed to-state follows the shipping address.
                                                        dVEWayBillExcelJSON[0].CustState = Shipstate;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The from-state name is cut to the part after its first
                                    // hyphen and upper-cased, e.g. "AB-Cd" gives "CD" and
                                    // "AB-Cd-Ef" gives "CD". A name without a hyphen is kept as it
                                    // is, not upper-cased.
                                    string sFromStateshortcutName = dVEWayBillExcelJSON[0].PrefStateName;
                                    if (!string.IsNullOrWhiteSpace(sFromStateshortcutName))
                                    {
                                        if (sFromStateshortcutName.IndexOf("-") > -1)
                                        {
                                            var tempfromState = sFromStateshortcutName.Split(new string[] { "-" }, StringSplitOptions.None);
                                            sFromStateshortcutName = tempfromState[1].ToUpper();
                                        }
                                    }

                                    // Reads CustState after the export branch, so any state
                                    // replaced above is the one shortened here by the same hyphen
                                    // rule.
                                    string sToStateshortcutName = dVEWayBillExcelJSON[0].CustState;
                                    if (!string.IsNullOrWhiteSpace(sToStateshortcutName))
                                    {
                                        if (sToStateshortcutName.IndexOf("-") > -1)
                                        {
                                            var temptoState = sToStateshortcutName.Split(new string[] { "-" }, StringSplitOptions.None);
                                            sToStateshortcutName = temptoState[1].ToUpper();
                                        }
                                    }
                                    //Freight Charge
                                    decimal dFreightCharge = new decimal(0.00);
                                    // Other charges from the grid are added to the invoice value
                                    // as freight; a blank cell keeps 0.
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "dOtherCharges"))))
                                    {
                                        // When the text does not parse, TryParse sets the out
                                        // value to 0, so bad input adds nothing instead of
                                        // throwing.
                                        decimal.TryParse(Convert.ToString(fgBulkEWayBill.GetText(row, "dOtherCharges")), out dFreightCharge);
                                    }
                                    //Cess Non Advalorem Volume
                                    decimal dCessNonAdvaVolume = new decimal(0.00);
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "dCessNonAdVolValue"))))
                                    {
                                        // Same parsing rule for the cess non-ad-valorem value.
                                        decimal.TryParse(Convert.ToString(fgBulkEWayBill.GetText(row, "dCessNonAdVolValue")), out dCessNonAdvaVolume);
                                    }
                                    //Calculating Invoice Value
                                    decimal dInvoiceValue = dVEWayBillExcelJSON.Sum(x => x.TaxableValue) + dVEWayBillExcelJSON.Sum(x => x.CGSTAmount) + dVEWayBillExcelJSON.Sum(x => x.SGSTAmount) + dVEWayBillExcelJSON.Sum(x => x.IGSTAmount) + dVEWayBillExcelJSON.Sum(x => x.CessAmount);
                                    // Example: two lines with taxable 1000 and 500, CGST 90 and
                                    // 45, SGST 90 and 45, no IGST or cess give 1770. Adding
                                    // freight 50 and non-ad-valorem cess 10 gives 1830.
                                    dInvoiceValue = dInvoiceValue + dFreightCharge + dCessNonAdvaVolume;
                                    //Assigning Hsn code 
                                    var tempVEWayBillExcelJSON = dVEWayBillExcelJSON.OrderByDescending(x => x.TaxableValue).ToList();
                                    // The HSN comes from the line with the highest taxable value.
                                    // A code shorter than 4 characters gets exactly one leading
                                    // zero, e.g. "998" becomes "0998" and "99" becomes "099".
                                    string sHsnCode = tempVEWayBillExcelJSON[0].HSN.Length < 4 ? "0" + tempVEWayBillExcelJSON[0].HSN : tempVEWayBillExcelJSON[0].HSN;
                                    // When there are more lines, the number of other lines is
                                    // appended, e.g. three lines give "0998 - ( + 2)". It counts
                                    // lines, not distinct HSN codes.
                                    sHsnCode = tempVEWayBillExcelJSON.Count > 1 ? sHsnCode + " - ( + " + (tempVEWayBillExcelJSON.Count - 1).ToString() + ")" : sHsnCode;

                                    string sVehicleNo = dVEWayBillExcelJSON[0].VehicleNo;
                                    string sTransMode = dVEWayBillExcelJSON[0].TransModeCode.ToString();
                                    var sTransId = dVEWayBillExcelJSON[0].TransId;
                                    // When there is no vehicle number but a transporter id is
                                    // present and the mode code is "1", the mode and transport
                                    // document number are cleared. TransDocNo is cleared on the
                                    // cached line as well.
                                    if (string.IsNullOrWhiteSpace(sVehicleNo))
                                    {
                                        if (!string.IsNullOrWhiteSpace(sTransId))
                                        {
                                            if (sTransMode == "1")
                                            {
                                                sTransMode = "";
                                                dVEWayBillExcelJSON[0].TransDocNo = "";
                                            }
                                        }
                                    }

                                    // The record is built from the shortened state names, the
                                    // computed value and HSN summary, and TransDocNo read after
                                    // the possible clearing above.
                                    lstEWayBillExcelJSON.Add(new EWayBillExcelJSON()
                                    {
                                        VType = iVType,
                                        InvNo = InvoiceNo,
                                        InvDate = dVEWayBillExcelJSON[0].InvDate,
                                        EWayBillNo = sEWayBillNo,
                                        EWBGenDt = dVEWayBillExcelJSON[0].EWBGenDt,
                                        EWBValiduptoDt = dVEWayBillExcelJSON[0].EWBValiduptoDt,
                                        PrefGSTIN = dVEWayBillExcelJSON[0].PrefGSTIN,
                                        PrefCompName = dVEWayBillExcelJSON[0].PrefCompName,
                                        ApproxKM = dVEWayBillExcelJSON[0].ApproxKM,
                                        PrefCity = dVEWayBillExcelJSON[0].PrefCity,
                                        PrefStateName = sFromStateshortcutName,
                                        PrefPIN = dVEWayBillExcelJSON[0].PrefPIN,
                                        CustGSTIN = sCustGSTIN,
                                        CustName = dVEWayBillExcelJSON[0].CustName,
                                        CustCity = dVEWayBillExcelJSON[0].CustCity,
                                        CustState = sToStateshortcutName,
                                        CustPIN = dVEWayBillExcelJSON[0].CustPIN,
                                        TransactionType = dVEWayBillExcelJSON[0].TransactionType,
                                        SupplyType = dVEWayBillExcelJSON[0].SupplyType,
                                        SubType = dVEWayBillExcelJSON[0].SubType,
                                        TransMode = sTransMode,
                                        HSN = sHsnCode,
                                        InvValue = dInvoiceValue,
                                        TransDocNo = dVEWayBillExcelJSON[0].TransDocNo,
                                        TransDate = dVEWayBillExcelJSON[0].TransDate,
                                        VehicleNo = dVEWayBillExcelJSON[0].VehicleNo,
                                        TripsheetNo = sTripsheetNo,
                                        TripsheetDt = sTripsheetDate,
                                        TransId = dVEWayBillExcelJSON[0].TransId,
                                        TransName = dVEWayBillExcelJSON[0].TransName,
                                        IRNNumber = sIRNNumber,
                                        AckNo = sAckNo,
                                        AckDt = sAckDt,
                                        PickPinfromeInvoice = bIsPickPinfromeInvoice,
                                        PickShipDetailsfromeInvoice = bIsPickShipDetailsfromeInvoice,
                                    });
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The log entry is tagged GetFGridVoucherData, not this method's name; sErrorMsg
                // is not filled here, the message goes to the log and a message box.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] GetFGridVoucherData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Null tells the caller the read failed, as opposed to an empty list meaning
                // nothing matched.
                return null;
            }
            return lstEWayBillExcelJSON;
        }

        /// <summary>
        /// Builds one EWBTransactionType for every selected row above the first blank iSId. Unlike
        /// the print reader, it needs no e-way bill number or cached data, so rows with a blank
        /// invoice number or voucher type are still included.
        /// </summary>
        private List<EWBTransactionType> GetTransactionTypeGridData(ref string sErrorMsg)
        {
            // On an exception the catch block does not return, so the records built before the
            // failure are still returned.
            List<EWBTransactionType> lstEWBTransactionType = new List<EWBTransactionType>();
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    for (int row = 0; row < fgBulkEWayBill.GridRows; row++)
                    {
                        string sSNo = Convert.ToString(fgBulkEWayBill.GetText(row, "iSId"));

                        // Same stop rule as the print reader: a blank serial number ends the scan.
                        if (string.IsNullOrWhiteSpace(sSNo.Trim()))
                            break;

                        //Get only selected E-Way Bill for print
                        if (Convert.ToString(fgBulkEWayBill.GetText(row, "Select")).ToLower().Equals("true"))
                        {
                            string InvoiceNo = string.Empty;

                            int iVType = 0;
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "iVType"))))
                            {
                                // A non-numeric voucher type throws here; the rows gathered before
                                // it are kept.
                                iVType = Convert.ToInt32(fgBulkEWayBill.GetText(row, "iVType"));
                            }
                            //Invoice No
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sInvoiceNo"))))
                            {
                                // Quotes are doubled as in the print reader; the voucher name
                                // below is stored as raw grid text with no doubling.
                                InvoiceNo = fgBulkEWayBill.GetText(row, "sInvoiceNo").ToString().Replace("'", "''");
                            }
                            EWBTransactionType eWBTransactionType = new EWBTransactionType();
                            eWBTransactionType.iVoucherType = iVType;
                            eWBTransactionType.sVoucherName = Convert.ToString(fgBulkEWayBill.GetText(row, "sVoucherType"));
                            eWBTransactionType.sVoucherNo = InvoiceNo;
                            // Maps the displayed text to codes 1 to 4; any other text, or a blank
                            // cell, leaves iTransactionType unassigned by this method.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sTransactionType"))))
                            {
                                if (Convert.ToString(fgBulkEWayBill.GetText(row, "sTransactionType")) == "Regular")
                                {
                                    eWBTransactionType.iTransactionType = 1;
                                }
                                else if (Convert.ToString(fgBulkEWayBill.GetText(row, "sTransactionType")) == "Bill To-Ship To")
                                {
                                    eWBTransactionType.iTransactionType = 2;
                                }
                                else if (Convert.ToString(fgBulkEWayBill.GetText(row, "sTransactionType")) == "Bill From-Ship From")
                                {
                                    eWBTransactionType.iTransactionType = 3;
                                }
                                else if (Convert.ToString(fgBulkEWayBill.GetText(row, "sTransactionType")) == "Combination of 2 and 3")
                                {
                                    eWBTransactionType.iTransactionType = 4;
                                }

                            }
                            // The null test uses GetText, but the stored id comes from GetValue;
                            // only a positive state id is stored, and a non-numeric value throws
                            // to the catch block.
                            if (fgBulkEWayBill.GetText(row, "iShipToState") != null && Convert.ToInt32(fgBulkEWayBill.GetValue(row, "iShipToState")) > 0)
                            {
                                eWBTransactionType.iShipToState = Convert.ToInt32(fgBulkEWayBill.GetValue(row, "iShipToState"));

                            }
                            // A blank city is stored as an empty string rather than left unset,
                            // and the same holds for each city and PIN field below.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sShipToCity"))))
                            {
                                eWBTransactionType.sShipToCity = Convert.ToString(fgBulkEWayBill.GetText(row, "sShipToCity")).Replace("'", "''");

                            }
                            else
                            {
                                eWBTransactionType.sShipToCity = "";
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sShipToPin"))))
                            {
                                eWBTransactionType.sShipToPin = Convert.ToString(fgBulkEWayBill.GetText(row, "sShipToPin")).Replace("'", "''");

                            }
                            else
                            {
                                eWBTransactionType.sShipToPin = "";
                            }
                            // Same rule as the ship-to state: only a positive dispatch-from state
                            // id is stored.
                            if (fgBulkEWayBill.GetText(row, "iDispatchFromState") != null && Convert.ToInt32(fgBulkEWayBill.GetValue(row, "iDispatchFromState")) > 0)
                            {
                                eWBTransactionType.iDispatchFromState = Convert.ToInt32(fgBulkEWayBill.GetValue(row, "iDispatchFromState"));

                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sDispatchFromCity"))))
                            {
                                eWBTransactionType.sDispatchFromCity = Convert.ToString(fgBulkEWayBill.GetText(row, "sDispatchFromCity")).Replace("'", "''");

                            }
                            else
                            {
                                eWBTransactionType.sDispatchFromCity = "";
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(row, "sDispatchFromPin"))))
                            {
                                eWBTransactionType.sDispatchFromPin = Convert.ToString(fgBulkEWayBill.GetText(row, "sDispatchFromPin")).Replace("'", "''");

                            }
                            else
                            {
                                eWBTransactionType.sDispatchFromPin = "";
                            }
                            // Added even when no transaction type text matched, so every selected
                            // row yields one record.
                            lstEWBTransactionType.Add(eWBTransactionType);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown, but the partial list is still returned below.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] GetTransactionTypeGridData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return lstEWBTransactionType;
        }

        /// <summary>
        /// Validates the date range and the multi-entity tag selection before processing E-Way Bill data
        /// </summary>
        /// <returns>returns false when given input data is not vaild for processing E-Way Bill Data</returns>
		private bool IsValidEntryData()
        {
            try
            {
                string sErrorMsg = string.Empty;
                // The two integer Date values are compared directly as numbers.
                int iFromDate = fdtpFromDate.Date;
                int iToDate = fdtpToDate.Date;
                if (iToDate < iFromDate)
                {
                    // The From date is reset to the To date and focus moves to the To date, so the
                    // user sees a valid range to correct.
                    FMessageBox.Show("To Date can't be less than From Date", "Elvavio", MessageBoxButton.OK, MessageBoxImage.Error);
                    fdtpFromDate.Date = iToDate;
                    fdtpToDate.Focus();
                    return false;
                }
                // Resets the tag state on every call so that a tag chosen in an earlier run does
                // not carry over; with no tag preference these stay empty and -1.
                sTagMasterIds = string.Empty;
                iMultiTag = -1;
                // A tag preference greater than -1 switches on the multi-entity checks below.
                if (objPref.iTag > -1)
                {
                    // A null result is treated as a lookup failure and shown at the else branch;
                    // an empty result skips all tag checks and the method returns true.
                    var dTags = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sErrorMsg);
                    if (dTags != null)
                    {
                        if (dTags.Count() > 0)
                        {
                            // The master name of the first tag row is used only to word the
                            // messages below.
                            var sMasterName = dTags[0].MasterName;
                            string sTagGSTINValue = string.Empty;
                            string sTagAggrTurnover = string.Empty;
                            bool bIsGroup = false;
                            // When the tag picker is disabled, the GSTIN stays empty, iMultiTag
                            // stays -1, sPrefGSTIN is set to empty, and the group lookup below
                            // runs with -1.
                            if (foptMultyEntiyTag.IsEnabled)
                            {
                                // A SelectedID of 0 or less means nothing is chosen, and
                                // processing is refused.
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    FMessageBox.Show(sMasterName + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }

                                decimal dAggregateTurnOverLFY = new decimal();
                                decimal dAggregateTurnOverAprJun = new decimal();
                                iMultiTag = foptMultyEntiyTag.SelectedID;
                                // Fills the group flag and both turnover values through ref
                                // parameters along with the GSTIN; an empty GSTIN stops
                                // validation.
                                sTagGSTINValue = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sErrorMsg);
                                if (string.IsNullOrWhiteSpace(sTagGSTINValue))
                                {
                                    FMessageBox.Show("Selected tag (" + sMasterName + ") in filter GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }
                                GSTEWayBill objtagCredentials = objBLGen.GetEWayBillTagCredentials(iCompId, objPref.iTag, iMultiTag, ref sErrorMsg);
                                // Credentials are checked only when a credential record exists and
                                // iSendMsgType is 2. Otherwise the existing objGSTEWayBill
                                // credentials are left unchanged.
                                if (objtagCredentials != null)
                                {
                                    if (objGSTEWayBill.iSendMsgType == 2)
                                    {
                                        if (string.IsNullOrWhiteSpace(objtagCredentials.UserName) || string.IsNullOrWhiteSpace(objtagCredentials.Password))
                                        {
                                            FMessageBox.Show("Provide E-Way Bill Online credentials for either selected " + sMasterName + " master or group.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Information);
                                            return false;
                                        }
                                        else
                                        {
                                            // Copies the tag's credentials onto the shared E-Way
                                            // Bill object that later processing uses.
                                            objGSTEWayBill.UserName = objtagCredentials.UserName;
                                            objGSTEWayBill.Password = objtagCredentials.Password;
                                        }
                                    }
                                }

                                // The turnovers are written to objPref only on this path, so with
                                // the picker disabled objPref keeps its earlier values.
                                objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
                            }
                            sPrefGSTIN = sTagGSTINValue;
                            // Null from this lookup signals a failure whose text is in sErrorMsg.
                            sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sErrorMsg);
                            if (sTagMasterIds == null)
                            {
                                FMessageBox.Show(sErrorMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                            // An empty result falls back to the selected tag id alone, e.g.
                            // iMultiTag 12 gives "12".
                            if (string.IsNullOrWhiteSpace(sTagMasterIds))
                                sTagMasterIds = iMultiTag.ToString();
                        }
                    }
                    else
                    {
                        // Reached when GetTagsData returned null; the error text it put in
                        // sErrorMsg is shown.
                        FMessageBox.Show(sErrorMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The arrow cursor is forced while the error box is open, in case a wait cursor is
                // active further up the call chain.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] IsValidEntryData : " + ex.Message);
                    return false;
                }
            }
            // Reached when every check passed, or when no tag preference is set.
            return true;
        }

        /// <summary>
        /// Error Log Open
        /// </summary>
        /// <param name="sLogFileName">File name that need to open when file data is not empty</param>
        /// <param name="sTransactionsLog">The file content data</param>
        private void ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            // Nothing happens when the log text is blank, so callers may call this without
            // checking.
            if (!string.IsNullOrWhiteSpace(sTransactionsLog))
            {
                // Both answers call EWaybillLogOpen with the same text and file name; only the
                // third argument differs, true for Yes and false for No.
                if (FMessageBox.Show("Some values are not valid to Generate JSON. Do you want to check the log?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    objBLEWaybill.EWaybillLogOpen(sTransactionsLog, sLogFileName, true);
                }
                else
                {
                    objBLEWaybill.EWaybillLogOpen(sTransactionsLog, sLogFileName, false);
                }
            }
        }
    }
}

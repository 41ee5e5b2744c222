/*
 * Handles every ribbon click on the bulk e-way bill grid. Refresh reloads the grid, and Excel and
 * JSON save the grid edits before writing a file. Update saves the edits and rebinds the grid.
 * Print outputs the selected bills singly or grouped by trip sheet, Close closes the tab, and the
 * portal button sends the selected rows to the action chosen by radio button. Most actions start
 * from GetFGridDataToUpdate, which reads the selected rows, and save through UpdateEWayBillData
 * before producing output. Printing fills lstGridPrintData and lstGridPrintTripsheetData before
 * attaching the page handlers, and resets iPrintDoc and bPrintPage.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using DradeVel.UI.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Data.OleDb;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using TelsaRix.Schema;
using Newtonsoft.Json.Linq;
using System.Timers;
using Cursors = System.Windows.Input.Cursors;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for EwayBill.xaml
    /// </summary>
    public partial class grdEWayBill : System.Windows.Controls.Grid
    {
        /// <summary>
        /// for the maintaining the E-Way bill  func.
        /// </summary>
        private void RBTabeWayBill_OnClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Handles every ribbon button on this screen, dispatching on the button's Name. Only
            // the btnEWBAPI case sets iEWayBillAPIType, so the shared portal block after the
            // switch runs only for that button.
            try
            {
                // EwayBillGenError ends up holding the chosen portal action's display name, not an
                // error text. Together with iEWayBillAPIType it decides whether the block after
                // the switch runs.
                String EwayBillGenError = String.Empty;
                int iEWayBillAPIType = -1;
                // sValidationMsg is a field. It is cleared on every click so that text left by an
                // earlier click does not carry over.
                sValidationMsg = string.Empty;
                // The sender is cast to FButton, so a click raised by any other control type
                // throws and is caught at the end of the handler.
                switch (((FControls.FButton)sender).Name)
                {
                    // Refresh goes ahead only when IsValidEntryData accepts the entry fields.
                    // Otherwise the grid and the button states stay as they were.
                    case "btnRefresh":
                        // Columns are rebuilt before binding so the grid layout matches fresh
                        // data. The export, print and update buttons are enabled only when rows
                        // were found.
                        if (IsValidEntryData())
                        {
                            rbNone.IsChecked = true;
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                CreateColumnsForEWayBillFGrid();

                                // The value returned by the bind, not the grid's row count,
                                // decides the button states below. For example, a bind that
                                // returns false disables all three buttons even if old rows are
                                // still visible.
                                bool bdatafound = BindFocusDataToGrid(sTagMasterIds);

                                if (bdatafound)
                                {
                                    RBTabeWayBill.EnableButton("btnJSON");
                                    RBTabeWayBill.EnableButton("btnPrint");
                                    RBTabeWayBill.EnableButton("btnUpdate");
                                }
                                else
                                {
                                    RBTabeWayBill.DisableButton("btnJSON");
                                    RBTabeWayBill.DisableButton("btnPrint");
                                    RBTabeWayBill.DisableButton("btnUpdate");
                                }
                            }
                        }
                        break;
                    // Unlike JSON, Update and Print, the Excel export asks for no confirmation.
                    case "btnExcel":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            string sMessage = string.Empty;
                            // A null list and an empty selection both skip the save and the
                            // export, and no message is shown in either case.
                            List<DradeVel.DataStructs.EWayBillExcelJSON> lstTemp = GetFGridDataToUpdate(ref sMessage);
                            if (lstTemp != null)
                            {
                                if (lstTemp.Count > 0)
                                {
                                    // Grid edits are saved before the Excel file is written, so
                                    // the file and the stored data match. The save result is not
                                    // checked here.
                                    int isaved = objBLPref.UpdateEWayBillData(iCompId, lstTemp, ref sMessage);
                                    // sMessage passes through the save into the Excel generation
                                    // by the same ref, so the generation sees any text the save
                                    // left in it.
                                    GenerateEWBExcel(lstTemp, ref sMessage);
                                }
                            }
                        }
                        break;
                    case "btnJSON":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            string sMessage = string.Empty;
                            // This is the same read as in the Excel case. The confirmation is
                            // shown only after a non-empty selection has been found, so an empty
                            // selection opens no dialog.
                            List<DradeVel.DataStructs.EWayBillExcelJSON> lstTemp = GetFGridDataToUpdate(ref sMessage);
                            if (lstTemp != null)
                            {
                                if (lstTemp.Count > 0)
                                {
                                    // The options appear in the order they are added, which is
                                    // what makes index 0 mean "Ok" when SelectedOption is read
                                    // after Show returns.
                                    FDtlsMessgebox messagebox = new FDtlsMessgebox();
                                    messagebox.AddOption("Ok", "It will export to JSON");
                                    messagebox.AddOption("Cancel", "Return to screen");
                                    messagebox.Show("Bulk E-Way Bill JSON Upload", " Do you want to export data to the JSON?", " Else Select Cancel", false, true);
                                    // SelectedOption 0 is the first option added ("Ok"), and any
                                    // other value is a cancel.
                                    int option = messagebox.SelectedOption;
                                    if (option == 0)
                                    {
                                        // Saves first so the JSON reflects the current grid edits.
                                        int isaved = objBLPref.UpdateEWayBillData(iCompId, lstTemp, ref sMessage);
                                        GenerateEWBJSON(lstTemp, ref sMessage);
                                    }
                                }
                            }
                        }
                        break;
                    // The Update case asks for confirmation, saves, reports the result and then
                    // reloads the grid from the stored data.
                    case "btnUpdate":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            string sMessage = string.Empty;
                            // The rows are read before the dialog, so the values saved are the
                            // ones in the grid when the button was clicked.
                            List<DradeVel.DataStructs.EWayBillExcelJSON> lstTemp = GetFGridDataToUpdate(ref sMessage);
                            if (lstTemp != null)
                            {
                                if (lstTemp.Count > 0)
                                {
                                    FDtlsMessgebox cmb = new FDtlsMessgebox();
                                    cmb.AddOption("Ok", "It will update selected field(s) value");
                                    cmb.AddOption("Cancel", "Return to screen");
                                    cmb.Show("Bulk E-Way Bill Update", " Are you sure to Update?", " Else Select Cancel", false, true);
                                    int option = cmb.SelectedOption;
                                    if (option == 0)
                                    {
                                        int isaved = objBLPref.UpdateEWayBillData(iCompId, lstTemp, ref sMessage);
                                        // A return of -1 means the save failed. Any other value is
                                        // treated as success, and the grid is rebuilt and rebound
                                        // from stored data.
                                        if (isaved == -1)
                                        {
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FMessageBox.Show("EWaybill updation failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            }
                                            // Returning on failure leaves the grid as the user
                                            // edited it, so the same update can be tried again.
                                            return;
                                        }
                                        else
                                        {
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FMessageBox.Show("Successfully updated.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            }
                                            // The columns are rebuilt and the grid rebound as in a
                                            // refresh, but the JSON, Print and Update buttons keep
                                            // their states because the bind result is not used
                                            // here.
                                            CreateColumnsForEWayBillFGrid();

                                            BindFocusDataToGrid(sTagMasterIds);
                                            
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "btnPrint":
                        //Bulk EWB Print
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            // This try covers only the print case. Its catch returns, so print
                            // errors never reach the outer catch or the UI log.
                            try
                            {
                                string strMessage = string.Empty;
                                // Printing needs a non-empty grid and at least one checked row.
                                if (IsEmptyFGrid("iSId", fgBulkEWayBill) == false)
                                {
                                    // The count of checked Select cells serves only as a selection
                                    // test here. The rows that print come from GetFGridPrintData.
                                    int iRecperpg = GetFGridCheckBoxCheckedCount("Select", fgBulkEWayBill);
                                    if (iRecperpg == 0)
                                    {
                                        FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        // The return leaves the whole handler. The using block
                                        // still disposes the wait cursor, and the portal block is
                                        // skipped.
                                        return;
                                    }
                                    // The success messages at the end appear only if bPrintPage is
                                    // true after printing returns. It is cleared here so a run
                                    // where no page prints shows no success message.
                                    bPrintPage = false;
                                    // A null or empty list from GetFGridPrintData prints nothing
                                    // and shows no message.
                                    List<DradeVel.DataStructs.EWayBillExcelJSON> lstTemp = GetFGridPrintData(ref strMessage);
                                    if (lstTemp != null)
                                    {
                                        if (lstTemp.Count > 0)
                                        {
                                            // Both print lists are replaced on every print run, so
                                            // rows from an earlier run never print again.
                                            lstGridPrintData = new List<EWayBillExcelJSON>();
                                            lstGridPrintTripsheetData = new List<EWayBillConsolidatePrint>();
                                            // Each flag becomes true only after its Print() call
                                            // returns without throwing. Together they choose the
                                            // success message at the end.
                                            bool EwayBillPrintDone = false;
                                            bool ConsolEwayBillPrintDone = false;
                                            // Rows without a TripsheetNo are printed as single
                                            // e-way bills. Rows with one are grouped into
                                            // consolidated prints further down (lstConsolidatedPrint).
                                            lstGridPrintData = lstTemp.Where(x => string.IsNullOrWhiteSpace(x.TripsheetNo)).ToList();
                                            if (lstGridPrintData.Count > 0)
                                            {
                                                // The items are changed in place, so the overrides
                                                // below reach the same objects that lstGridPrintData
                                                // holds for the single print.
                                                foreach (var item in lstGridPrintData)
                                                {
                                                    // These state names are set up fresh for each row,
                                                    // so a state found for one bill cannot carry over to
                                                    // the next.
                                                    string CompState = string.Empty;
                                                    string ShipState = string.Empty;
                                                    string prefStateName = string.Empty;
                                                    string PrintDipatchState = string.Empty;
                                                    // Address overrides apply only to rows that also
                                                    // appear in lstEWayBillExcelJSONData under the same
                                                    // voucher type and invoice number. Other rows print
                                                    // with the values from GetFGridPrintData.
                                                    List<EWayBillExcelJSON> lstEWayBillTemp2 = lstEWayBillExcelJSONData.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                                    if (lstEWayBillTemp2.Count > 0)
                                                    {
                                                        // iStateId is reused as the parse target for each
                                                        // state code and for the shipping master id, which
                                                        // is why it is reset before each use.
                                                        int iStateId = 0;
                                                        #region TestDataConsolidationApplied
                                                        // The list starts empty, so when no e-invoice data
                                                        // is loaded at all the else branch, which uses the
                                                        // stored ship-to and dispatch fields, is taken.
                                                        List<EInvoiceEWayBillData> lstVoucherEInvData = new List<EInvoiceEWayBillData>();
                                                        // E-invoice data, when present for the voucher,
                                                        // takes precedence. Otherwise the ship-to and
                                                        // dispatch-from fields stored with the row are used
                                                        // (the else branch below).
                                                        if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                                                        {
                                                            // The match is on voucher type and voucher number.
                                                            // Only the first match ([0]) is read in everything
                                                            // below.
                                                            lstVoucherEInvData = _EInvoiceEWayBillData.Where(x => x.VoucherType == item.VType && x.VoucherNo == item.InvNo).ToList();
                                                        }

                                                        if (lstVoucherEInvData.Count > 0)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingStcd))
                                                            {
                                                                iStateId = 0;
                                                                string sShipTo = Convert.ToString(lstVoucherEInvData[0].ShippingStcd);
                                                                // The state codes are numeric strings. A value that
                                                                // does not parse leaves the state name empty instead
                                                                // of throwing.
                                                                if (Int32.TryParse(sShipTo, out iStateId))
                                                                {
                                                                    ShipState = objBLGen.GetStatename(iStateId);

                                                                }
                                                            }
                                                            // The dispatch-from state code goes through the same
                                                            // parse rule as the ship-to code, so a blank or
                                                            // non-numeric code leaves PrintDipatchState empty.
                                                            if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchStcd))
                                                            {
                                                                iStateId = 0;
                                                                string sPrintD = Convert.ToString(lstVoucherEInvData[0].DispatchStcd);
                                                                if (Int32.TryParse(sPrintD, out iStateId))
                                                                {
                                                                    PrintDipatchState = objBLGen.GetStatename(iStateId);
                                                                }
                                                            }
                                                            // Shipping-address overrides apply when the
                                                            // preference shows the invoice shipping address, or
                                                            // shows the master's address and a separate shipping
                                                            // master is configured (index > -1). In every other
                                                            // case the plain buyer details are used.
                                                            if (objPref.iShippingDetails == (int)PrefEInvEWayBillPrintOption.DisplayShippingADDRESInvoiceOnly || (objPref.iShippingDetails == (int)PrefEInvEWayBillPrintOption.DisplayGstnLegalNAmeANDShippingADDRESSAsperMaster && objPref.iShipAddIsASeperateMaster > -1))
                                                            {
                                                                // The flag starts false, so a blank table name, a
                                                                // missing master id or any other master name leads
                                                                // to the else branch, which prefers the buyer's
                                                                // shipping fields.
                                                                bool IsShipMasterGSTINPresent = false;
                                                                iStateId = 0;
                                                                // The table name comes from the shipping master
                                                                // setting. An empty name skips the id and name
                                                                // lookups entirely.
                                                                string sMasterTableName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref strMessage);
                                                                if (!string.IsNullOrWhiteSpace(sMasterTableName))
                                                                {
                                                                    int iMasterId = 0;
                                                                    // A shipping master id that is blank or not numeric
                                                                    // leaves iMasterId at 0, and no name lookup happens.
                                                                    if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingMasterId) && Int32.TryParse(lstVoucherEInvData[0].BuyerShippingMasterId, out iStateId))
                                                                    {
                                                                        iMasterId = iStateId;
                                                                    }
                                                                    if (iMasterId > 0)
                                                                    {
                                                                        string sMasterName = objBLGen.GetMasterName(iCompId, sMasterTableName, iMasterId, ref strMessage);
                                                                        // A master name of "NA" sends this path to the
                                                                        // buyer's own details instead of the shipping-master
                                                                        // details.
                                                                        if (sMasterName == "NA")
                                                                        {
                                                                            IsShipMasterGSTINPresent = true;
                                                                        }
                                                                    }
                                                                }
                                                                // The flag is set only when the master's name came
                                                                // back as "NA", so this branch fills the row from
                                                                // the buyer's own invoice details.
                                                                if (IsShipMasterGSTINPresent)
                                                                {
                                                                    // An unregistered customer ("URP") keeps that marker
                                                                    // rather than taking a GSTIN from the invoice.
                                                                    if (item.CustGSTIN != "URP")
                                                                    {
                                                                        // A blank invoice GSTIN writes an empty string over
                                                                        // the row's GSTIN instead of keeping the old value.
                                                                        item.CustGSTIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerGstin)) ? "" : lstVoucherEInvData[0].BuyerGstin;
                                                                    }
                                                                    // The trade name is replaced only when it is
                                                                    // non-blank. The address lines and the city are
                                                                    // always replaced, with empty text when the source
                                                                    // is blank.
                                                                    if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerTrdNm))
                                                                    {
                                                                        item.CustName = lstVoucherEInvData[0].BuyerTrdNm;
                                                                    }
                                                                    // For example, a blank BuyerAddr2 sets CustAddress2
                                                                    // to "", while a blank BuyerTrdNm leaves CustName as
                                                                    // it was read for printing.
                                                                    item.CustAddress1 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerAddr1)) ? "" : lstVoucherEInvData[0].BuyerAddr1;
                                                                    item.CustAddress2 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerAddr2)) ? "" : lstVoucherEInvData[0].BuyerAddr2;
                                                                    item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerLoc)) ? "" : lstVoucherEInvData[0].BuyerLoc;
                                                                    // PickPinfromeInvoice keeps the existing PIN.
                                                                    // PickShipDetailsfromeInvoice then overrides both
                                                                    // city and PIN with the invoice shipping location,
                                                                    // so it wins over the buyer values set just above.
                                                                    if (!item.PickPinfromeInvoice)
                                                                    {
                                                                        item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerPin)) ? "" : lstVoucherEInvData[0].BuyerPin;
                                                                    }
                                                                    if (item.PickShipDetailsfromeInvoice)
                                                                    {
                                                                        item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingLoc)) ? "" : lstVoucherEInvData[0].ShippingLoc;
                                                                        item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingPin)) ? "" : lstVoucherEInvData[0].ShippingPin;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (item.CustGSTIN != "URP")
                                                                    {
                                                                        // With invoice-only shipping the buyer GSTIN is
                                                                        // always taken. Otherwise the shipping GSTIN is
                                                                        // taken only when validation is on and it is
                                                                        // non-blank. In every other case the row's GSTIN
                                                                        // stays.
                                                                        if (objPref.iShippingDetails == (int)PrefEInvEWayBillPrintOption.DisplayShippingADDRESInvoiceOnly)
                                                                        {
                                                                            item.CustGSTIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerGstin)) ? "" : lstVoucherEInvData[0].BuyerGstin;
                                                                        }
                                                                        else if (objPref.bShipMasterValidateGSTIN)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingGstin))
                                                                            {
                                                                                item.CustGSTIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingGstin)) ? "" : lstVoucherEInvData[0].BuyerShippingGstin;
                                                                            }
                                                                        }
                                                                    }
                                                                    // With shipping-master GSTIN validation on, the
                                                                    // shipping master's trade name replaces the buyer's
                                                                    // trade name, but only when it is non-empty.
                                                                    if (objPref.bShipMasterValidateGSTIN)
                                                                    {
                                                                        if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingTrdNm))
                                                                        {
                                                                            item.CustName = lstVoucherEInvData[0].BuyerShippingTrdNm;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // With validation off, the buyer's own trade name is
                                                                        // shown even though the address lines below come
                                                                        // from the shipping fields.
                                                                        if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerTrdNm))
                                                                        {
                                                                            item.CustName = lstVoucherEInvData[0].BuyerTrdNm;
                                                                        }
                                                                    }
                                                                    // In this branch the address lines and the city come
                                                                    // from the buyer's shipping fields, not from the
                                                                    // buyer's own address, and a blank field becomes
                                                                    // empty text.
                                                                    item.CustAddress1 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingAddr1)) ? "" : lstVoucherEInvData[0].BuyerShippingAddr1;
                                                                    item.CustAddress2 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingAddr2)) ? "" : lstVoucherEInvData[0].BuyerShippingAddr2;
                                                                    item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingLoc)) ? "" : lstVoucherEInvData[0].BuyerShippingLoc;
                                                                    // The PIN follows the same rule as in the "NA"
                                                                    // branch, but uses the shipping PIN.
                                                                    if (!item.PickPinfromeInvoice)
                                                                    {
                                                                        item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerShippingPin)) ? "" : lstVoucherEInvData[0].BuyerShippingPin;
                                                                    }
                                                                    if (item.PickShipDetailsfromeInvoice)
                                                                    {
                                                                        item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingLoc)) ? "" : lstVoucherEInvData[0].ShippingLoc;
                                                                        item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingPin)) ? "" : lstVoucherEInvData[0].ShippingPin;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Preference values outside the condition above use
                                                                // the buyer's own invoice details, the same fields
                                                                // the "NA" branch uses.
                                                                if (item.CustGSTIN != "URP")
                                                                {
                                                                    item.CustGSTIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerGstin)) ? "" : lstVoucherEInvData[0].BuyerGstin;
                                                                }
                                                                if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerTrdNm))
                                                                {
                                                                    item.CustName = lstVoucherEInvData[0].BuyerTrdNm;
                                                                }
                                                                item.CustAddress1 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerAddr1)) ? "" : lstVoucherEInvData[0].BuyerAddr1;
                                                                item.CustAddress2 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerAddr2)) ? "" : lstVoucherEInvData[0].BuyerAddr2;
                                                                item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerLoc)) ? "" : lstVoucherEInvData[0].BuyerLoc;
                                                                if (!item.PickPinfromeInvoice)
                                                                {
                                                                    item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].BuyerPin)) ? "" : lstVoucherEInvData[0].BuyerPin;
                                                                }
                                                                if (item.PickShipDetailsfromeInvoice)
                                                                {
                                                                    item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingLoc)) ? "" : lstVoucherEInvData[0].ShippingLoc;
                                                                    item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingPin)) ? "" : lstVoucherEInvData[0].ShippingPin;
                                                                }
                                                            }

                                                            // "Bill To-Ship To" replaces the customer side with
                                                            // the ship-to address and state. "Combination of 2
                                                            // and 3" also enters the dispatch block below, so
                                                            // both sides are replaced. These run after the buyer
                                                            // logic, so they override it.
                                                            if (item.TransactionType == "Bill To-Ship To" || item.TransactionType == "Combination of 2 and 3")
                                                            {
                                                                // Address lines are replaced only when the shipping
                                                                // value is non-empty. City and PIN are always
                                                                // replaced, with empty text when the source is
                                                                // blank.
                                                                if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingAddr1))
                                                                {
                                                                    item.CustAddress1 = lstVoucherEInvData[0].ShippingAddr1;
                                                                }
                                                                if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingAddr2))
                                                                {
                                                                    item.CustAddress2 = lstVoucherEInvData[0].ShippingAddr2;
                                                                }
                                                                // For example, a blank ShippingAddr1 keeps the buyer
                                                                // line set above, while a blank ShippingLoc empties
                                                                // the city.
                                                                item.CustCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingLoc)) ? "" : lstVoucherEInvData[0].ShippingLoc;
                                                                item.CustPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].ShippingPin)) ? "" : lstVoucherEInvData[0].ShippingPin;
                                                                // CustState takes ShipState even when it stayed
                                                                // empty because the ship-to code was blank or not
                                                                // numeric.
                                                                item.CustState = ShipState;
                                                            }
                                                            // "Bill From-Ship From" and the combination replace
                                                            // the company-side address with the dispatch-from
                                                            // address and state.
                                                            if (item.TransactionType == "Bill From-Ship From" || item.TransactionType == "Combination of 2 and 3")
                                                            {
                                                                // The dispatch address lines follow the shipping
                                                                // rule: a blank source keeps the line, while the
                                                                // city and PIN are always overwritten.
                                                                if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchAddr1))
                                                                {
                                                                    item.PrefAddress1 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchAddr1)) ? "" : lstVoucherEInvData[0].DispatchAddr1;
                                                                }
                                                                if (!string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchAddr2))
                                                                {
                                                                    item.PrefAddress2 = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchAddr2)) ? "" : lstVoucherEInvData[0].DispatchAddr2;
                                                                }
                                                                item.PrefCity = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchLoc)) ? "" : lstVoucherEInvData[0].DispatchLoc;
                                                                item.PrefPIN = (string.IsNullOrWhiteSpace(lstVoucherEInvData[0].DispatchPin)) ? "" : lstVoucherEInvData[0].DispatchPin;
                                                                // PrintDipatchState is empty when no dispatch state
                                                                // code could be parsed, and the company-side state
                                                                // is then printed blank.
                                                                item.PrefStateName = PrintDipatchState;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A state id of 0 or less means no state is stored,
                                                            // and the state name stays empty.
                                                            if (lstEWayBillTemp2[0].iShipToState > 0)
                                                            {
                                                                ShipState = objBLGen.GetStatename(lstEWayBillTemp2[0].iShipToState);
                                                            }
                                                            if (lstEWayBillTemp2[0].iDispatchFromState > 0)
                                                            {
                                                                PrintDipatchState = objBLGen.GetStatename(lstEWayBillTemp2[0].iDispatchFromState);
                                                            }
                                                            // Without e-invoice data, only the city, PIN and
                                                            // state come from the stored row, and the address
                                                            // lines stay as GetFGridPrintData returned them.
                                                            if (item.TransactionType == "Bill To-Ship To" || item.TransactionType == "Combination of 2 and 3")
                                                            {
                                                                //Ship To State
                                                                item.CustCity = lstEWayBillTemp2[0].sShipToCity;
                                                                // The stored ship-to city and PIN are copied as they
                                                                // are, with no blank check, unlike the e-invoice
                                                                // path.
                                                                item.CustPIN = lstEWayBillTemp2[0].sShipToPin;
                                                                item.CustState = ShipState;
                                                            }
                                                            if (item.TransactionType == "Bill From-Ship From" || item.TransactionType == "Combination of 2 and 3")
                                                            {
                                                                //Dipatch From State
                                                                item.PrefCity = lstEWayBillTemp2[0].sDispatchFromCity;
                                                                item.PrefPIN = lstEWayBillTemp2[0].sDispatchFromPin;
                                                                item.PrefStateName = PrintDipatchState;
                                                            }
                                                        }
                                                        #endregion TestDataConsolidationApplied
                                                    }
                                                }
                                            }

                                            // These are exactly the rows the loop above skipped,
                                            // so none of the address overrides has been applied to
                                            // them.
                                            List<EWayBillExcelJSON> lstConsolidatedPrint = lstTemp.Where(x => !string.IsNullOrWhiteSpace(x.TripsheetNo)).ToList();
                                            // The variable is declared once here, and a new object
                                            // is created for each trip sheet inside the loop.
                                            DradeVel.DataStructs.EWayBillConsolidatePrint objConsolDataForPrint;
                                            // The confirmation covers both the single and the
                                            // consolidated print, so cancelling here prints
                                            // neither.
                                            FDtlsMessgebox msg = new FDtlsMessgebox();
                                            msg.AddOption("Ok", "It will print selected generated ewaybill(s)");
                                            msg.AddOption("Cancel", "Return to screen");
                                            msg.Show("Bulk E-Way Bill Print", " Are you sure to print?", " Else Select Cancel", false, true);
                                            // A cancel here also leaves both print lists filled,
                                            // but no handler is attached and nothing prints.
                                            int option = msg.SelectedOption;
                                            if (option == 0)
                                            {
                                                if (lstGridPrintData != null)
                                                {
                                                    // An empty single list goes straight to the
                                                    // consolidated print, so a selection made only of
                                                    // trip sheet rows still prints.
                                                    if (lstGridPrintData.Count > 0)
                                                    {
                                                        try
                                                        {
                                                            // Reset to 0 before each print run. The single and
                                                            // the consolidated run each open their own printer
                                                            // dialog.
                                                            iPrintDoc = 0;

                                                            // A new document and a new dialog are created for
                                                            // each run, and previewDlg, a field, keeps the last
                                                            // dialog used.
                                                            PrintDocument docToPrint = new System.Drawing.Printing.PrintDocument();
                                                            docToPrint.DocumentName = "BulkEWaybill";
                                                            previewDlg = new System.Windows.Forms.PrintDialog();
                                                            previewDlg.Document = docToPrint;
                                                            // UseEXDialog = true shows the extended Windows
                                                            // print dialog instead of the older style.
                                                            previewDlg.UseEXDialog = true;
                                                            if (previewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                            {
                                                                // The page handler is attached only after the dialog
                                                                // is confirmed, so cancelling the dialog prints
                                                                // nothing and leaves EwayBillPrintDone false.
                                                                docToPrint.PrintPage += new PrintPageEventHandler(PrintBulkEwayBill_PrintPage);
                                                                // PrintDocument raises PrintPage once for each page
                                                                // until the handler reports no more pages, so the
                                                                // handler decides how many pages print.
                                                                docToPrint.Print();
                                                                EwayBillPrintDone = true;
                                                            }
                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            // A failure in the single print is shown, and the
                                                            // consolidated print still runs afterwards, because
                                                            // this catch does not return.
                                                            FMessageBox.Show("E-Way Bill print: " + exc.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }
                                                    }
                                                }
                                                if (lstConsolidatedPrint != null)
                                                {
                                                    if (lstConsolidatedPrint.Count > 0)
                                                    {
                                                        #region " CONSOLIDATE EWAYBILL PRINTING "

                                                        // One consolidated print entry is built for each
                                                        // distinct TripsheetNo.
                                                        List<string> lstTripsheetNos = lstConsolidatedPrint.Select(x => x.TripsheetNo).Distinct().ToList();
                                                        // For example, selected rows with trip sheets A, B,
                                                        // A give two entries, A with two bills and B with
                                                        // one.
                                                        for (int i = 0; i < lstTripsheetNos.Count; i++)
                                                        {
                                                            // Bills within a trip sheet are printed in numeric
                                                            // e-way bill order. A number that is not numeric
                                                            // throws, and the outer catch reports it.
                                                            List<EWayBillExcelJSON> lstTripsheetRows = lstConsolidatedPrint.Where(x => Convert.ToString(x.TripsheetNo) == lstTripsheetNos[i]).OrderBy(x => Convert.ToInt64(x.EWayBillNo)).ToList();

                                                            // A fresh object for each trip sheet, added to
                                                            // lstGridPrintTripsheetData at the end of this loop.
                                                            objConsolDataForPrint = new DradeVel.DataStructs.EWayBillConsolidatePrint();
                                                            List<ConsolidatedItemDetails> objItemDetails = new List<ConsolidatedItemDetails>();

                                                            // The trip sheet number is printed as the
                                                            // consolidated e-way bill number.
                                                            objConsolDataForPrint.ConsolidatedEWayBillNo = lstTripsheetNos[i];

                                                            // Only the text before the first space is kept,
                                                            // dropping the time. For example, "05/06/2024
                                                            // 10:15:00 AM" becomes "05/06/2024". The same split
                                                            // is applied to the generation and validity dates
                                                            // below.
                                                            if (!string.IsNullOrWhiteSpace(lstTripsheetRows[0].TripsheetDt))
                                                            {
                                                                string[] words = lstTripsheetRows[0].TripsheetDt.Split(new string[] { " " }, StringSplitOptions.None);
                                                                objConsolDataForPrint.Date = words[0];
                                                            }
                                                            // The header (transporter, vehicle, origin, mode)
                                                            // comes from the first bill of the trip sheet in
                                                            // sorted order. The bills are assumed to share these
                                                            // values.
                                                            objConsolDataForPrint.TransporterID = lstTripsheetRows[0].PrefGSTIN;
                                                            objConsolDataForPrint.VehicleNo = lstTripsheetRows[0].VehicleNo;
                                                            // From is "city-state", for example
                                                            // "Pune-Maharashtra", built from the first bill's
                                                            // company-side fields.
                                                            objConsolDataForPrint.From = lstTripsheetRows[0].PrefCity + "-" + lstTripsheetRows[0].PrefStateName;
                                                            objConsolDataForPrint.Mode = lstTripsheetRows[0].TransMode;
                                                            // The bills are visited in sorted e-way bill order,
                                                            // so the item lines print in that order.
                                                            foreach (var objTripsheetRow in lstTripsheetRows)
                                                            {
                                                                ConsolidatedItemDetails objItem = new ConsolidatedItemDetails();

                                                                // Each line shows "number - date part". A bill with
                                                                // no generation date shows only its number.
                                                                string EWayBillNoDate = objTripsheetRow.EWayBillNo;
                                                                if (!string.IsNullOrWhiteSpace(objTripsheetRow.EWBGenDt))
                                                                {
                                                                    string[] words = objTripsheetRow.EWBGenDt.Split(new string[] { " " }, StringSplitOptions.None);
                                                                    EWayBillNoDate = EWayBillNoDate + " - " + words[0];
                                                                }
                                                                objItem.EWaybillNoDate = EWayBillNoDate;
                                                                objItem.EWaybillBy = objTripsheetRow.PrefGSTIN;
                                                                // The document line is "invoice number - invoice
                                                                // date", with the invoice date used as stored, not
                                                                // split at the first space.
                                                                objItem.DocumentNoDate = objTripsheetRow.InvNo + " - " + objTripsheetRow.InvDate;
                                                                objItem.Value = Convert.ToString(objTripsheetRow.InvValue);
                                                                // The destination is shown as "city - state - PIN",
                                                                // using the customer fields possibly overridden in
                                                                // the loop above.
                                                                objItem.To = objTripsheetRow.CustCity + " - " + objTripsheetRow.CustState + " - " + objTripsheetRow.CustPIN;

                                                                // A blank validity date leaves ValidTillDate unset
                                                                // for that line.
                                                                if (!string.IsNullOrWhiteSpace(objTripsheetRow.EWBValiduptoDt))
                                                                {
                                                                    string[] words = objTripsheetRow.EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);
                                                                    objItem.ValidTillDate = words[0];
                                                                }

                                                                objItemDetails.Add(objItem);
                                                            }

                                                            objConsolDataForPrint.ItemDetails = objItemDetails;
                                                            lstGridPrintTripsheetData.Add(objConsolDataForPrint);
                                                        }
                                                        #endregion" CONSOLIDATE EWAYBILL PRINTING "

                                                        try
                                                        {

                                                            // The consolidated run resets iPrintDoc again and
                                                            // opens its own dialog, so the user picks a printer
                                                            // twice when both kinds of row are selected.
                                                            iPrintDoc = 0;
                                                            PrintDocument docToPrint = new System.Drawing.Printing.PrintDocument();
                                                            docToPrint.DocumentName = "BulkConsolidateEWaybill";
                                                            previewDlg = new System.Windows.Forms.PrintDialog();
                                                            previewDlg.Document = docToPrint;
                                                            previewDlg.UseEXDialog = true;
                                                            if (previewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                            {
                                                                // As in the single print, the handler is attached
                                                                // only after the dialog is confirmed, so a cancelled
                                                                // dialog leaves ConsolEwayBillPrintDone false.
                                                                docToPrint.PrintPage += new PrintPageEventHandler(printBulkConsolEwayBill_PrintPage);
                                                                docToPrint.Print();
                                                                ConsolEwayBillPrintDone = true;

                                                            }

                                                        }
                                                        catch (Exception exc)
                                                        {
                                                            // A failure here is shown, and the code still goes
                                                            // on to the success check, where the single print's
                                                            // message can still appear.
                                                            FMessageBox.Show("Consolidated E-Way Bill print: " + exc.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                        }
                                                    }
                                                }

                                                // bPrintPage was cleared before printing. If it is
                                                // still false, no success message appears even when
                                                // Print() was called.
                                                if (bPrintPage)
                                                {
                                                    // The message reports whichever of the two print
                                                    // runs actually reached Print().
                                                    if (EwayBillPrintDone && ConsolEwayBillPrintDone)
                                                    {
                                                        FMessageBox.Show("E-Way Bill and Consolidated E-Way Bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                    }
                                                    else if (EwayBillPrintDone)
                                                    {
                                                        FMessageBox.Show("E-Way Bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                    }
                                                    else if (ConsolEwayBillPrintDone)
                                                    {
                                                        FMessageBox.Show("Consolidated E-Way Bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // An empty grid shows a message and returns focus to the grid
                                    // instead of trying to print.
                                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    fgBulkEWayBill.Focus();
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any error in the print case is shown and returns here, so it
                                // never reaches the outer catch or the UI log.
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        break;
                    case "btnClose":
                        ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem((FMDITabItem)this.Parent);
                        break;
                    case "btnEWBAPI":
                        // Both values are reset again, so a click with no portal radio button
                        // checked leaves the portal block skipped.
                        iEWayBillAPIType = -1;
                        EwayBillGenError = string.Empty;

                        // The radio buttons are tested in a fixed order and the first checked one
                        // wins. The index given to each option is passed to wndEWBReasonPopup and
                        // EwayBillAPI, so the numbers must not be reordered.
                        if (rbEWBGenerate.IsChecked.Value)
                        {
                            EwayBillGenError = "Generate E-Way Bill";
                            iEWayBillAPIType = 0;
                        }
                        else if (rbEWBUpdateVehicle.IsChecked.Value)
                        {
                            EwayBillGenError = "Update Vehicle";
                            iEWayBillAPIType = 1;
                        }
                        else if (rbEWBCancel.IsChecked.Value)
                        {
                            EwayBillGenError = "Cancel E-Way Bill";
                            // For example, with Cancel checked and the two options above
                            // unchecked, the name is "Cancel E-Way Bill" and the index 2, which
                            // later opens the reason popup.
                            iEWayBillAPIType = 2;
                        }
                        else if (rbEWBReject.IsChecked.Value)
                        {
                            EwayBillGenError = "Reject E-Way Bill";
                            iEWayBillAPIType = 3;
                        }
                        else if (rbEWBUpdateTransporter.IsChecked.Value)
                        {
                            EwayBillGenError = "Update Transporter";
                            iEWayBillAPIType = 4;
                        }
                        else if (rbEWBExtendValidity.IsChecked.Value)
                        {
                            EwayBillGenError = "Extend Validity";
                            iEWayBillAPIType = 5;
                        }
                        else if (rbEWBConsolidate.IsChecked.Value)
                        {
                            EwayBillGenError = "Consolidated E-Way Bill";
                            // Consolidate (6) is one of the actions that skip the popup, so it
                            // goes to EwayBillAPI with an empty value list.
                            iEWayBillAPIType = 6;
                        }
                        else if (rbEWBRegenConsol.IsChecked.Value)
                        {
                            EwayBillGenError = "Regen. Consolidate E-Way Bill";
                            iEWayBillAPIType = 7;
                        }
                        break;
                }
                // Runs only when one of the portal radio buttons was checked. Otherwise
                // iEWayBillAPIType stays -1 and the click does nothing further.
                if (iEWayBillAPIType > -1 && !string.IsNullOrWhiteSpace(EwayBillGenError))
                {
                    string sMessage = string.Empty;
                    // The selection is read again for the portal call, separately from any read
                    // done in the switch.
                    List<DradeVel.DataStructs.EWayBillExcelJSON> lstJSONData = GetFGridDataToUpdate(ref sMessage);
                    if (lstJSONData != null)
                    {
                        if (lstJSONData.Count > 0)
                        {
                            // The list stays empty for the actions that skip the popup, and
                            // EwayBillAPI then receives it empty.
                            List<DradeVel.DataStructs.EWayBillExcelJSON> lstUpdateJSONData = new List<EWayBillExcelJSON>();
                            // Vehicle update (1), cancel (2), transporter update (4), extend
                            // validity (5) and consolidated regeneration (7) first collect reasons
                            // or values through wndEWBReasonPopup. Generate (0), reject (3) and
                            // consolidate (6) skip the popup and pass an empty list to
                            // EwayBillAPI.
                            if (iEWayBillAPIType == 1 || iEWayBillAPIType == 2 || iEWayBillAPIType == 4 || iEWayBillAPIType == 5 || iEWayBillAPIType == 7)
                            {
                                // The one-row limit applies only when no selected row carries a
                                // TripsheetNo. If any selected row has one, several rows may go
                                // through together.
                                if (lstJSONData.Count(x => !string.IsNullOrWhiteSpace(x.TripsheetNo)) == 0)
                                {
                                    // Regeneration (7) is excluded from the limit, so it always
                                    // accepts several rows.
                                    if (lstJSONData.Count > 1 && iEWayBillAPIType < 7)
                                    {
                                        FMessageBox.Show("You can select only one checkbox.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        // Clears every checkbox so the user has to make a fresh
                                        // single selection.
                                        ResetFGridCheckBoxCheckedRows("Select", fgBulkEWayBill);
                                        fgBulkEWayBill.Focus();
                                        return;
                                    }
                                }
                                // The popup receives the action index and all the selected rows.
                                // ShowDialog blocks until the popup closes, and only then is
                                // lstUpdateGridData read.
                                wndEWBReasonPopup window = new wndEWBReasonPopup(iEWayBillAPIType, lstJSONData);
                                window.ShowDialog();
                                lstUpdateJSONData = window.lstUpdateGridData;
                                // An empty list from the popup is taken as a cancel, and nothing
                                // is sent to the portal.
                                if (lstUpdateJSONData.Count <= 0)
                                {
                                    // Returning here leaves the grid untouched and makes no portal
                                    // call.
                                    return;
                                }
                                // Every matching selected row gets the values of the first popup
                                // entry ([0]), so all rows in one request share the same reason,
                                // vehicle, transporter or distance.
                                if (iEWayBillAPIType != 7)
                                {
                                    using (new OverrideCursor(Cursors.Wait))
                                    {
                                        // The first row with an empty voucher type is taken as the
                                        // end of the data, and later rows are never read.
                                        for (int i = 0; i < fgBulkEWayBill.GridRows; ++i)
                                        {
                                            if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sVoucherType"))))
                                            {
                                                break;
                                            }
                                            // The Select cell's text is compared with "true" after
                                            // ToLower, so both "True" and "true" count as checked.
                                            if (Convert.ToString(fgBulkEWayBill.GetText(i, "Select")).ToLower().Equals("true"))
                                            {
                                                // A non-numeric iVType cell makes Convert.ToInt32
                                                // throw, and the outer catch reports the error.
                                                int iVType = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iVType"));
                                                string sInvoiceNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sInvoiceNo"));
                                                // A selected row is written only if the popup
                                                // returned an entry with the same voucher type and
                                                // invoice number.
                                                if (lstUpdateJSONData.Where(x => x.VType == iVType && x.InvNo == sInvoiceNo).Count() > 0)
                                                {
                                                    // The vehicle update writes both the reason and the
                                                    // new vehicle number into the matching row.
                                                    if (iEWayBillAPIType == 1)  //Update Vehicle
                                                    {
                                                        fgBulkEWayBill.SetCellText(i, "UpdateVehicleReason", lstUpdateJSONData[0].UpdateVehicleReason);
                                                        fgBulkEWayBill.SetCellText(i, "sVehicleNo", lstUpdateJSONData[0].VehicleNo);
                                                    }
                                                    else if (iEWayBillAPIType == 2) //Cancel
                                                    {
                                                        fgBulkEWayBill.SetCellText(i, "CancelReason", lstUpdateJSONData[0].CancelReason);
                                                    }
                                                    else if (iEWayBillAPIType == 4) //Update Transporter
                                                    {
                                                        // The transporter update writes only the transporter
                                                        // id.
                                                        fgBulkEWayBill.SetCellText(i, "transporterId", lstUpdateJSONData[0].TransId);
                                                    }
                                                    else if (iEWayBillAPIType == 5)  //Extended Validity
                                                    {
                                                        // Extend validity writes both the reason and the
                                                        // remaining distance.
                                                        fgBulkEWayBill.SetCellText(i, "ExtendValidityReason", lstUpdateJSONData[0].ExtendValidityReason);
                                                        fgBulkEWayBill.SetCellText(i, "RemaingDistance", lstUpdateJSONData[0].RemaingDistance);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else //Update Vehicle Reason
                                {
                                    // For regeneration (7) only the vehicle update reason is
                                    // copied back to the grid.
                                    using (new OverrideCursor(Cursors.Wait))
                                    {
                                        for (int i = 0; i < fgBulkEWayBill.GridRows; ++i)
                                        {
                                            if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sVoucherType"))))
                                            {
                                                break;
                                            }
                                            if (Convert.ToString(fgBulkEWayBill.GetText(i, "Select")).ToLower().Equals("true"))
                                            {
                                                int iVType = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iVType"));
                                                string sInvoiceNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sInvoiceNo"));
                                                if (lstUpdateJSONData.Where(x => x.VType == iVType && x.InvNo == sInvoiceNo).Count() > 0)
                                                {
                                                    // The matching rules are the same as in the loop
                                                    // above: stop at the first empty voucher type, and
                                                    // write only to checked rows that the popup also
                                                    // returned.
                                                    fgBulkEWayBill.SetCellText(i, "UpdateVehicleReason", lstUpdateJSONData[0].UpdateVehicleReason);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Checkboxes are cleared only on a Success status, so a failed call
                            // leaves the selection in place for a retry.
                            if (EwayBillAPI(EwayBillGenError, iEWayBillAPIType, lstUpdateJSONData) == (int)EwayBillGenStatus.Success)
                            {
                                ResetFGridCheckBoxCheckedRows("Select", fgBulkEWayBill);
                                fgBulkEWayBill.Focus();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from every case except printing end up here, because the print case's
                // own catch returns first.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The error is shown to the user and also appended to the UI log with a timestamp.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] RBTabeWayBill_OnClick : " + ex.Message);
            }
        }
    }
}

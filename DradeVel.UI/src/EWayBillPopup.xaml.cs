/*
 * Handles the print button of the e-way bill popup. After the user confirms a printer, it loads
 * the document's e-way bill header rows and adjusts their buyer, shipping and dispatch details.
 * The adjustments come from the screen header and, when enabled, from the first entry of the
 * e-invoice popup data. It then flattens the result into one ClsEWayBillDetails record in
 * lstValues, with the from-party and to-party chosen by voucher type and transaction type, and
 * ship-to and dispatch details taken from lstTransactionType. Form fields carry all state:
 * objEWBHeader, lstTransactionType, iTransactionType, objPref and the popup data are read, while
 * lstValues, lstItemDetails and bprint are written before a PrintPage handler is attached and
 * Print is called. PIN and state-code problems only go to a per-day log, but data errors and a
 * missing voucher type end the click without printing.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DradeVel.DataStructs;
using enmShippingDtls = DradeVel.DataStructs.ShippingDetails;
using System.Data;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using FControls;
using System.Web.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Drawing.Printing;
using Focus.Transactions.UI;
using DradeVel.BL;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        #region Printing
        /// <summary>
        /// The click does nothing unless the print dialog returns OK. Results go into form fields
        /// (lstValues, lstItemDetails, bprint), not return values, and the order matters: prepare
        /// data first, attach prntEwaybillDocument_PrintPage second, call Print last.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Outer guard: an exception from the dialog, from attaching the handler or from Print
            // itself is logged to Focus8GSTUI.log with a timestamp and shown in a message box. The
            // data-preparation block below has its own catch that returns before printing.
            try
            {
                // A new PrintDocument on each click means the PrintPage handler added further down
                // is attached once per document and never accumulates across clicks.
                PrintDocument prntEwaybillDocument = new PrintDocument();

                // previewDlg is a form field, so it keeps pointing at the last dialog shown.
                // Binding it to the fresh document makes the printer the user picks become that
                // document's printer settings.
                previewDlg = new System.Windows.Forms.PrintDialog();
                previewDlg.Document = prntEwaybillDocument;
                // UseEXDialog asks for the newer Windows style of the print dialog rather than the
                // older one.
                previewDlg.UseEXDialog = true;
                // Cancel or closing the dialog returns something other than OK, and then nothing
                // after this check runs: no data is loaded, nothing is printed and no message is
                // shown.
                if (previewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Reset on each print so that a true value left by an earlier click cannot
                    // trigger the success message at the end. Only a true value seen after Print
                    // returns shows that message.
                    bprint = false;

                    #region Data Preparation
                    // lstItemDetails is set from lstBdy before any header work. If the header
                    // preparation below fails and returns, this assignment has already taken
                    // effect.
                    lstItemDetails = lstBdy;
                    // Any exception in data preparation is caught below, logged, shown to the
                    // user, and ends the click without printing. This covers the database read,
                    // the list conversion and a non-numeric state code.
                    try
                    {
                        // bExport marks an export header (sBType "EXP"). Later it stops buyer PINs
                        // from replacing the customer PIN.
                        bool bExport = false;
                        // Set only when popup values are in use, the header is an export with a
                        // non-blank port, the export type is 0 or 1 and the transaction type is 1
                        // or 3. When true, ShippingAddr1/2, ShippingLoc and ShippingPin overwrite
                        // the customer address in every branch of the header loop.
                        bool bShippingDetails = false;
                        // lstValues is recreated on every print, so it starts empty. If no header
                        // row comes back it stays empty and the code still goes on to Print.
                        lstValues = new List<ClsEWayBillDetails>();
                        List<EWayBillExcelJSON> lstHdrs = new List<EWayBillExcelJSON>();
                        // Reads the e-way bill header data for the current document, keyed by
                        // company id, invoice type, document number, business type and
                        // preferences. sError is passed by reference and can carry an error text
                        // back.
                        DataTable dt = objBLPref.GetEWayBillExcelJSONData(iCompId, false, objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, objEWBHeader.BusinessType, objPref, 0, 0, "", "", ref sError, _EWayBillCred.iExpImpPointPIN, false, true, iShipAddIsASeperateMaster, 0, false);

                        // Every step below, including building lstValues and the voucher-type
                        // check, needs at least one row. With zero rows the whole block is
                        // skipped.
                        if (dt.Rows.Count > 0)
                        {
                            // Maps the table rows to EWayBillExcelJSON objects. From here on most
                            // reads use only the first element, lstHdrs[0].
                            lstHdrs = objBLGen.ConvertToList<EWayBillExcelJSON>(dt);

                            if (lstHdrs.Count > 0)
                            {
                                // The screen header's PIN codes replace the database values for
                                // row 0 only. Other rows keep what was loaded until the popup
                                // overrides below touch them.
                                lstHdrs[0].PrefPIN = objEWBHeader.PrefPIN;
                                lstHdrs[0].CustPIN = objEWBHeader.PIN;

                                // For an export under transaction type 1 or 3, the customer state
                                // is replaced by the export/import point state, but only when both
                                // its code and name are filled. Convert.ToInt32 throws on a
                                // non-numeric code, which lands in the catch below and aborts the
                                // print.
                                if (lstHdrs[0].sBType == "EXP")
                                {
                                    bExport = true;
                                    lstHdrs[0].CustPIN = objEWBHeader.PIN;
                                    if (iTransactionType == 1 || iTransactionType == 3) // B2E, E2E
                                    {
                                        if (!string.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                                        {
                                            lstHdrs[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                            lstHdrs[0].CustState = objEWBHeader.ExpImpState;
                                        }
                                    }
                                }

                                // PIN checks only write to a log file and never stop printing.
                                // They run only when both PINs are non-empty and test length, not
                                // value: a 5-character PIN is logged, while any 6-character string
                                // passes.
                                if (lstHdrs[0].PrefPIN != "" && lstHdrs[0].CustPIN != "")
                                {
                                    if (lstHdrs[0].PrefPIN.Length < 6)
                                    {
                                        // The log name is built from today's date in ddMMyyyy
                                        // form, so all messages from one day share a single
                                        // EWaybillPrint_ file.
                                        string sLog = "EWaybillPrint_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                        objBLEWaybill.EWaybillLogOpen("Document Number:" + objEWBHeader.DocumentNo + "From Pin Code must be between 100000 to 999999", sLog, true);
                                    }
                                    if (lstHdrs[0].CustPIN.Length < 6)
                                    {
                                        string sLog = "EWaybillPrint_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                        objBLEWaybill.EWaybillLogOpen("Document Number:" + objEWBHeader.DocumentNo + "To Pin Code must be between 100000 to 999999", sLog, true);
                                    }
                                }

                                // A company state code of zero or below is logged as well. The
                                // message names the multi-entity tag when objPref.iTag is 0 or
                                // above, otherwise the preferences. Like the PIN checks, this does
                                // not stop printing.
                                if (lstHdrs[0].PrefStateCode <= 0)
                                {
                                    string sLog = "EWaybillPrint_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                    if (objPref.iTag > -1)
                                    {
                                        objBLEWaybill.EWaybillLogOpen("Document Number:" + objEWBHeader.DocumentNo + " State code mandatory in Multi Entity Tag.", sLog, true);
                                    }
                                    else
                                    {
                                        objBLEWaybill.EWaybillLogOpen("Document Number:" + objEWBHeader.DocumentNo + " State code mandatory in Preferences.", sLog, true);
                                    }
                                }

                                // The following overrides apply only when values come from the
                                // e-invoice popup. They always read the first entry,
                                // _EInvoiceEWayBillDataPopup[0], whatever the header row.
                                if (bEWBValuesFromEINVPopup)
                                {
                                    if (bExport)
                                    {
                                        sError = string.Empty;
                                        int iExportType = 0;
                                        // The export type comes back as text. TryParse leaves
                                        // iExportType at 0 when the text is not a number, so an
                                        // unreadable export type is treated like type 0 and still
                                        // takes the shipping path below.
                                        string sExportType = objBLGen.GetExportTypeValue(objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, ref sError);
                                        if (int.TryParse(sExportType, out iExportType))
                                        {

                                        }

                                        // The port is read from the first popup entry. A blank
                                        // port skips the shipping override completely, leaving
                                        // bShippingDetails false.
                                        string sPortCode = _EInvoiceEWayBillDataPopup[0].ExportPort;
                                        if (iTransactionType == 1 || iTransactionType == 3) // B2E, E2E
                                        {
                                            if (!string.IsNullOrWhiteSpace(sPortCode))
                                            {
                                                // Export types 0 and 1 take the shipping override.
                                                // Any higher export type leaves the export address
                                                // as loaded.
                                                if (iExportType == 0 || iExportType == 1)
                                                {
                                                    // From here on the shipping-address values replace
                                                    // the buyer address for each header row in the loop
                                                    // further down.
                                                    bShippingDetails = true;

                                                    string sPin = string.Empty;
                                                    // Spaces are removed from the shipping PIN before it
                                                    // is written to every header row's CustPIN. With a
                                                    // blank shipping PIN, CustPIN is left unchanged and
                                                    // sPin stays empty.
                                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin))
                                                    {
                                                        sPin = _EInvoiceEWayBillDataPopup[0].ShippingPin.Replace(" ", "");
                                                        lstHdrs.ForEach(x => { x.CustPIN = sPin; });
                                                    }

                                                    int iPin = 0;
                                                    // TryParse sets iPin to 0 when sPin is empty or not
                                                    // numeric. In that case the PIN-to-state lookup
                                                    // below still runs, with 0, rather than being
                                                    // skipped.
                                                    if (int.TryParse(sPin, out iPin))
                                                    {

                                                    }
                                                    string sPinState = string.Empty;
                                                    // 999999 is handled apart from all other values: it
                                                    // is not looked up by PIN but mapped straight to
                                                    // state code 99 and the name returned for that code.
                                                    // Any other value, including 0, goes through the
                                                    // PIN-to-state lookup.
                                                    if (iPin != 999999)
                                                    {
                                                        BLPreferences objBLPreferences = new BLPreferences();
                                                        // Resolves the PIN to a state name, the name to a
                                                        // numeric state code, and the code back to a display
                                                        // name. All three results are written to every
                                                        // header row, and the place of supply becomes the
                                                        // same code as text (code 29 gives "29"). If no
                                                        // state is found, the rows keep their earlier state.
                                                        sPinState = objBLGen.GetState_fromPin(iPin);
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                            string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                            lstHdrs.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; x.VouPlaceofSupplyCode = iStateTempValue.ToString(); });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //pin = 999999
                                                        sPinState = objBLGen.GetStatename(99);
                                                        // Code 99 and its name are written only when a name
                                                        // comes back for that code. Otherwise the rows keep
                                                        // the state set earlier.
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            lstHdrs.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; x.VouPlaceofSupplyCode = "99"; });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Applies the popup overrides to each header row (HeaderDt).
                                // Within each branch later assignments win, so the shipping values
                                // under bShippingDetails overwrite the buyer or shipping-master
                                // address set just above them.
                                foreach (EWayBillExcelJSON HeaderDt in lstHdrs)
                                {
                                    // Fills in row 0's company GSTIN from the screen header only
                                    // when the database value is blank. A GSTIN that is already
                                    // loaded is never replaced.
                                    if (!string.IsNullOrEmpty(objEWBHeader.PrefGSTIN))
                                    {
                                        if (string.IsNullOrWhiteSpace(lstHdrs[0].PrefGSTIN))
                                        {
                                            lstHdrs[0].PrefGSTIN = objEWBHeader.PrefGSTIN;
                                        }
                                    }


                                    // Without popup values the loop only does the GSTIN fill-in
                                    // above and leaves the rest of each row as loaded.
                                    if (bEWBValuesFromEINVPopup)
                                    {
                                        // The shipping-master path is taken in two cases: shipping
                                        // details kept at transaction level, or multiple billing
                                        // details with the ship address as a separate master
                                        // (setting 0 or above). Any other setting uses the plain
                                        // buyer fields in the else branch further down.
                                        if (objPref.iShippingDetails == (int)enmShippingDtls.TransactionLevel || (objPref.iShippingDetails == (int)enmShippingDtls.MultipleBillingDetails && objPref.iShipAddIsASeperateMaster > -1))
                                        {
                                            bool bHaveShippingMaster = false;
                                            int iShipAddId = 0;
                                            // A blank table name leaves bHaveShippingMaster false,
                                            // so the BuyerShipping* fields in the else branch
                                            // below are used.
                                            string sTableName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sError);
                                            if (!string.IsNullOrWhiteSpace(sTableName))
                                            {
                                                int iSEvalue = 0;
                                                // The master id arrives from the popup as text. A
                                                // missing or non-numeric id leaves iSEvalue at 0 and
                                                // skips the name lookup.
                                                if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId) && int.TryParse(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId, out iShipAddId))
                                                {
                                                    iSEvalue = iShipAddId;
                                                }

                                                if (iSEvalue > 0)
                                                {
                                                    string sMastername = objBLGen.GetMasterName(iCompId, sTableName, iSEvalue, ref sError);
                                                    // The flag is set only when the lookup returns
                                                    // exactly "NA". Any other name, an empty result or a
                                                    // skipped lookup keeps it false.
                                                    if (sMastername == "NA")
                                                    {
                                                        bHaveShippingMaster = true;
                                                    }
                                                }
                                            }

                                            // With the flag set, the ordinary buyer fields are
                                            // used, as in the plain buyer path. Otherwise the
                                            // BuyerShipping* fields from the popup are used.
                                            if (bHaveShippingMaster)
                                            {
                                                // A customer GSTIN of "URP" is kept. Any other value
                                                // is replaced, and a blank popup GSTIN turns it into
                                                // an empty string.
                                                if (HeaderDt.CustGSTIN != "URP")
                                                {
                                                    HeaderDt.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                                }
                                                // The name changes only when the popup trade name is
                                                // non-blank. Address lines and city are always
                                                // replaced, and become empty when the popup value is
                                                // blank.
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                                {
                                                    HeaderDt.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                                }
                                                HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                                HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                                HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;
                                                // For exports, the PIN already set from the screen
                                                // header or from the shipping PIN is kept instead of
                                                // the buyer PIN.
                                                if (!bExport)
                                                {
                                                    HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                                }

                                                if (bShippingDetails)
                                                {
                                                    HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                                    HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                                    HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                                    HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                                }
                                            }
                                            else
                                            {
                                                // Here the GSTIN comes from the buyer at transaction
                                                // level. Otherwise it changes only when the
                                                // ship-master GSTIN validation preference is on and
                                                // the shipping GSTIN is non-blank. With neither, the
                                                // loaded GSTIN stays.
                                                if (HeaderDt.CustGSTIN != "URP")
                                                {
                                                    if (objPref.iShippingDetails == (int)enmShippingDtls.TransactionLevel)
                                                    {
                                                        HeaderDt.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                                    }
                                                    else if (objPref.bShipMasterValidateGSTIN)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin))
                                                        {
                                                            HeaderDt.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingGstin;
                                                        }
                                                    }
                                                }
                                                // With that preference on, only a non-blank shipping
                                                // trade name replaces the customer name. With it
                                                // off, the buyer trade name is used instead.
                                                if (objPref.bShipMasterValidateGSTIN)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm))
                                                    {
                                                        HeaderDt.CustName = _EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm;
                                                    }
                                                }
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                                    {
                                                        HeaderDt.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                                    }
                                                }
                                                // Address, city and, for non-exports, PIN come from
                                                // the shipping-master fields and are always
                                                // overwritten, so blank popup values clear what was
                                                // loaded.
                                                HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1;
                                                HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2;
                                                HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingLoc;
                                                if (!bExport)
                                                {
                                                    HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingPin;
                                                }

                                                if (bShippingDetails)
                                                {
                                                    HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                                    HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                                    HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                                    HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Plain buyer path for other shipping settings. It
                                            // follows the same rules as the "NA" case above, using
                                            // the buyer fields of the first popup entry.
                                            if (HeaderDt.CustGSTIN != "URP")
                                            {
                                                HeaderDt.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                            }
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                            {
                                                HeaderDt.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                            }
                                            HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                            HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                            HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;
                                            if (!bExport)
                                            {
                                                HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                            }

                                            if (bShippingDetails)
                                            {
                                                HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                                HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                                HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                                HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                            }
                                        }

                                        // For transaction types 2 and 4 the ship-to address is
                                        // applied after everything above, so it wins over both
                                        // buyer and shipping-master values. Address lines change
                                        // only when non-blank, while city and PIN are always set,
                                        // even to an empty string. This holds for exports too.
                                        if (iTransactionType == 2 || iTransactionType == 4)
                                        {
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1))
                                            {
                                                HeaderDt.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                            }
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2))
                                            {
                                                HeaderDt.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                            }
                                            HeaderDt.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                            HeaderDt.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                        }

                                        // For transaction types 3 and 4 the dispatch address
                                        // replaces the company's own Pref address on the row. Same
                                        // rule: address lines only when non-blank, city and PIN
                                        // always.
                                        if (iTransactionType == 3 || iTransactionType == 4)
                                        {
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1))
                                            {
                                                HeaderDt.PrefAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr1;
                                            }
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2))
                                            {
                                                HeaderDt.PrefAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr2;
                                            }
                                            HeaderDt.PrefCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchLoc) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchLoc;
                                            HeaderDt.PrefPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchPin) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchPin;
                                        }
                                    }
                                }
                                // The voucher type selects the mapping in the switch below. Zero
                                // or less shows the error text, if there is one, and ends the
                                // click without filling lstValues or calling Print. This return is
                                // inside the try blocks, so bprint stays false.
                                int iVoucherType = objBLGen.GetTypeOfVoucher(objEWBHeader.InvoiceType, ref sError);
                                if (iVoucherType <= 0)
                                {
                                    if (!string.IsNullOrWhiteSpace(sError))
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    return;
                                }
                                #region Ship To Details

                                // Ship-to (sBS*) and dispatch-from (sES*) state values stay empty
                                // unless the transaction type is above 1 and the matching state in
                                // lstTransactionType[0] is positive. The switch then uses the
                                // empty names as they are.
                                string sBSStateCode = string.Empty;
                                string sBSPOSName = string.Empty;
                                string sESStateCode = string.Empty;
                                string sESPOSName = string.Empty;

                                if (iTransactionType > 1)
                                {
                                    if (lstTransactionType[0].iShipToState > 0)
                                    {
                                        sBSStateCode = Convert.ToString(lstTransactionType[0].iShipToState);
                                        // sError is cleared before each lookup, so text left by an
                                        // earlier call is not read as coming from this one.
                                        sError = string.Empty;
                                        sBSPOSName = objBLGen.GetPrintPlaceOfSupplyCodeName(lstTransactionType[0].iShipToState, ref sError);
                                    }

                                    if (lstTransactionType[0].iDispatchFromState > 0)
                                    {
                                        sESStateCode = Convert.ToString(lstTransactionType[0].iDispatchFromState);
                                        sError = string.Empty;
                                        sESPOSName = objBLGen.GetPrintPlaceOfSupplyCodeName(lstTransactionType[0].iDispatchFromState, ref sError);
                                    }
                                }
                                #endregion
                                #region Preparing Values

                                // Exactly one record is added, so lstValues[0] below always refers
                                // to it. Document, transport and vehicle fields come from the
                                // screen header. E-way bill number, dates, IRN and acknowledgement
                                // come from the first database row.
                                lstValues.Add(new ClsEWayBillDetails
                                {

                                    supType = objEWBHeader.sSupplyType,
                                    subType = objEWBHeader.sSubType,
                                    subSupplyDesc = objEWBHeader.sSubSupplyDescription,
                                    DocType = objEWBHeader.sDocType,
                                    EtransType = objEWBHeader.seTransType,
                                    TransactionType = objEWBHeader.sTransactionType,
                                    DocNO = objEWBHeader.InvoiceNo,
                                    DocNODate = objEWBHeader.InvoiceDate,
                                    TransMode = objEWBHeader.sTransMode,
                                    TransName = objEWBHeader.TransName,
                                    TransId = objEWBHeader.TransId,
                                    TransDoc = objEWBHeader.TransDocNo,
                                    TransDate = objEWBHeader.TransDate,
                                    VehNo = objEWBHeader.VehicleNo,
                                    ApprDist = objEWBHeader.ApproxKM,
                                    vehicleType = lstHdrs[0].vehicleType,
                                    EWayBillNo = lstHdrs[0].EWayBillNo,
                                    EWBGenDt = lstHdrs[0].EWBGenDt,
                                    EWBValiduptoDt = lstHdrs[0].EWBValiduptoDt,
                                    EWBCancelDt = lstHdrs[0].EWBCancelDt,
                                    IRNNumber = lstHdrs[0].IRNNumber,
                                    AckNo = lstHdrs[0].AckNo,
                                    AckDt = lstHdrs[0].AckDt


                                });

                                // In every case, the Cus* fields with actFromStateCode describe
                                // one party and the Prf* fields with actToStateCode the other.
                                // Types 1 and 4 put the company (Pref*) on the Cus* side and the
                                // customer on the Prf* side; types 2 and 3 do the reverse. Any
                                // other voucher type matches no case, and the record keeps only
                                // the fields set at creation.
                                switch (iVoucherType)
                                {
                                    case 1:
                                        if (iTransactionType == 1) // B2E
                                        {
                                            // Voucher type 1 with transaction type 1: the
                                            // company's own address, city, PIN and state fill the
                                            // from side, and the customer's fill the to side.
                                            lstValues[0].CustName = lstHdrs[0].PrefCompName;
                                            lstValues[0].CusGSTIN = lstHdrs[0].PrefGSTIN;
                                            // Addresses are joined with a semicolon only when the
                                            // second line is present. "12 Main Rd" and "Block B"
                                            // give "12 Main Rd;Block B", an empty second line
                                            // gives "12 Main Rd", and an empty first line with
                                            // "Block B" gives ";Block B". Every address below uses
                                            // the same pattern.
                                            lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                            lstValues[0].CusPlace = lstHdrs[0].PrefCity;
                                            lstValues[0].CusPincode = lstHdrs[0].PrefPIN;
                                            lstValues[0].Cusstate = lstHdrs[0].PrefStateName;
                                            lstValues[0].actFromStateCode = lstHdrs[0].PrefStateName;

                                            lstValues[0].PrfName = lstHdrs[0].CustName;
                                            lstValues[0].PrfGSTIN = lstHdrs[0].CustGSTIN;
                                            lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                            lstValues[0].PrfPlace = lstHdrs[0].CustCity;

                                            // For an export the to-side PIN is the screen header
                                            // PIN and actToStateCode is the customer state.
                                            // Prfstate depends on ExportType: above 1 gives the
                                            // fixed text "99-Other Country", while 0 or 1 gives
                                            // the place-of-supply name.
                                            if (lstHdrs[0].sBType == "EXP")
                                            {
                                                lstValues[0].PrfPincode = objEWBHeader.PIN;
                                                lstValues[0].actToStateCode = lstHdrs[0].CustState;
                                                if (lstHdrs[0].ExportType > 1)
                                                {
                                                    lstValues[0].Prfstate = "99-Other Country";
                                                }
                                                else
                                                {
                                                    lstValues[0].Prfstate = lstHdrs[0].VouPlaceofSupplyName;
                                                }
                                            }
                                            else
                                            {
                                                lstValues[0].PrfPincode = lstHdrs[0].CustPIN;
                                                lstValues[0].Prfstate = lstHdrs[0].CustState;
                                                lstValues[0].actToStateCode = lstHdrs[0].VouPlaceofSupplyName;
                                                // A non-export header with ExportType above 1 is
                                                // also printed as "99-Other Country". It falls back
                                                // to the screen header PIN when the customer PIN is
                                                // blank.
                                                if (lstHdrs[0].ExportType > 1)
                                                {
                                                    if (string.IsNullOrWhiteSpace(lstHdrs[0].CustPIN) && !string.IsNullOrWhiteSpace(objEWBHeader.PIN))
                                                    {
                                                        lstValues[0].PrfPincode = objEWBHeader.PIN;
                                                    }
                                                    lstValues[0].Prfstate = "99-Other Country";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lstValues[0].CustName = lstHdrs[0].PrefCompName;
                                            lstValues[0].CusGSTIN = lstHdrs[0].PrefGSTIN;
                                            lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                            lstValues[0].Cusstate = lstHdrs[0].PrefStateName;
                                            // For transaction types 3 and 4, the from-side place
                                            // and PIN come from the dispatch-from details, and
                                            // actFromStateCode from the dispatch print name. That
                                            // name is empty when no dispatch state was set. The
                                            // company's state name still goes into Cusstate.
                                            if (iTransactionType == 3 || iTransactionType == 4)
                                            {
                                                lstValues[0].CusPlace = lstTransactionType[0].sDispatchFromCity;
                                                lstValues[0].CusPincode = lstTransactionType[0].sDispatchFromPin;
                                                lstValues[0].actFromStateCode = sESPOSName;
                                            }
                                            else
                                            {
                                                lstValues[0].CusPlace = lstHdrs[0].PrefCity;
                                                lstValues[0].CusPincode = lstHdrs[0].PrefPIN;
                                                lstValues[0].actFromStateCode = lstHdrs[0].PrefStateName;
                                            }

                                            lstValues[0].PrfName = lstHdrs[0].CustName;
                                            lstValues[0].PrfGSTIN = lstHdrs[0].CustGSTIN;
                                            lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                            // Transaction types 2 and 4 put the ship-to city, PIN
                                            // and print name on the to side, and exports and
                                            // non-exports fill the same fields. For other types an
                                            // export swaps the state fields: the place-of-supply
                                            // name goes into Prfstate and the customer state into
                                            // actToStateCode.
                                            if (lstHdrs[0].sBType == "EXP")
                                            {
                                                if (iTransactionType == 2 || iTransactionType == 4)
                                                {
                                                    lstValues[0].PrfPlace = lstTransactionType[0].sShipToCity;
                                                    lstValues[0].PrfPincode = lstTransactionType[0].sShipToPin;
                                                    lstValues[0].actToStateCode = sBSPOSName;
                                                    lstValues[0].Prfstate = lstHdrs[0].CustState;
                                                }
                                                else
                                                {
                                                    lstValues[0].Prfstate = lstHdrs[0].VouPlaceofSupplyName;
                                                    lstValues[0].PrfPlace = lstHdrs[0].CustCity;
                                                    lstValues[0].PrfPincode = lstHdrs[0].CustPIN;
                                                    lstValues[0].actToStateCode = lstHdrs[0].CustState;

                                                }
                                            }
                                            else
                                            {
                                                lstValues[0].Prfstate = lstHdrs[0].CustState;
                                                if (iTransactionType == 2 || iTransactionType == 4)
                                                {
                                                    lstValues[0].PrfPlace = lstTransactionType[0].sShipToCity;
                                                    lstValues[0].PrfPincode = lstTransactionType[0].sShipToPin;
                                                    lstValues[0].actToStateCode = sBSPOSName;
                                                }
                                                else
                                                {
                                                    lstValues[0].PrfPlace = lstHdrs[0].CustCity;
                                                    lstValues[0].PrfPincode = lstHdrs[0].CustPIN;
                                                    lstValues[0].actToStateCode = lstHdrs[0].VouPlaceofSupplyName;
                                                }
                                            }
                                        }
                                        break;
                                    // Voucher type 2 puts the customer or vendor on the from side
                                    // and the company on the to side, with no ship-to or dispatch
                                    // substitution.
                                    case 2:
                                        lstValues[0].CustName = lstHdrs[0].CustName;
                                        lstValues[0].CusGSTIN = lstHdrs[0].CustGSTIN;
                                        lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                        lstValues[0].CusPlace = lstHdrs[0].CustCity;
                                        // For an import header the from-side PIN and state come
                                        // from the screen header's PIN and export/import state
                                        // rather than the customer row.
                                        if (lstHdrs[0].sBType == "IMP")
                                        {
                                            lstValues[0].CusPincode = objEWBHeader.PIN;
                                            lstValues[0].Cusstate = objEWBHeader.ExpImpState;
                                            lstValues[0].actFromStateCode = objEWBHeader.ExpImpState;
                                        }
                                        else
                                        {
                                            // Otherwise the customer row's PIN and the
                                            // customer/vendor state fill the from side.
                                            lstValues[0].CusPincode = lstHdrs[0].CustPIN;
                                            lstValues[0].Cusstate = lstHdrs[0].CustVenState;
                                            lstValues[0].actFromStateCode = lstHdrs[0].CustVenState;
                                        }


                                        lstValues[0].PrfName = lstHdrs[0].PrefCompName;
                                        lstValues[0].PrfGSTIN = lstHdrs[0].PrefGSTIN;
                                        lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                        lstValues[0].PrfPlace = lstHdrs[0].PrefCity;
                                        lstValues[0].PrfPincode = lstHdrs[0].PrefPIN;
                                        // Both the printed state and actToStateCode use the
                                        // place-of-supply name, not the company's state name.
                                        lstValues[0].Prfstate = lstHdrs[0].VouPlaceofSupplyName;
                                        lstValues[0].actToStateCode = lstHdrs[0].VouPlaceofSupplyName;
                                        break;
                                    case 3:
                                        // With transaction type 1, voucher type 3 mirrors voucher
                                        // type 1: the customer is on the from side and the company
                                        // on the to side, each with its own address, PIN and
                                        // state.
                                        if (iTransactionType == 1) // B2E
                                        {
                                            lstValues[0].CustName = lstHdrs[0].CustName;
                                            lstValues[0].CusGSTIN = lstHdrs[0].CustGSTIN;
                                            lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                            lstValues[0].CusPlace = lstHdrs[0].CustCity;
                                            lstValues[0].CusPincode = lstHdrs[0].CustPIN;
                                            lstValues[0].Cusstate = lstHdrs[0].CustState;
                                            lstValues[0].actFromStateCode = lstHdrs[0].CustState;

                                            lstValues[0].PrfName = lstHdrs[0].PrefCompName;
                                            lstValues[0].PrfGSTIN = lstHdrs[0].PrefGSTIN;
                                            lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                            lstValues[0].PrfPlace = lstHdrs[0].PrefCity;
                                            lstValues[0].PrfPincode = lstHdrs[0].PrefPIN;
                                            lstValues[0].Prfstate = lstHdrs[0].PrefStateName;
                                            lstValues[0].actToStateCode = lstHdrs[0].PrefStateName;
                                        }
                                        else
                                        {
                                            lstValues[0].CustName = lstHdrs[0].CustName;
                                            lstValues[0].CusGSTIN = lstHdrs[0].CustGSTIN;
                                            lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                            lstValues[0].Cusstate = lstHdrs[0].CustState;
                                            // Here the ship-to details fill the from side for
                                            // types 3 and 4, and the dispatch-from details fill
                                            // the to side for types 2 and 4. This is the opposite
                                            // pairing to voucher type 1. Each side's state print
                                            // name is empty when the matching state was not set.
                                            if (iTransactionType == 3 || iTransactionType == 4)
                                            {
                                                lstValues[0].CusPlace = lstTransactionType[0].sShipToCity;
                                                lstValues[0].CusPincode = lstTransactionType[0].sShipToPin;
                                                lstValues[0].actFromStateCode = sBSPOSName;
                                            }
                                            else
                                            {
                                                lstValues[0].CusPlace = lstHdrs[0].CustCity;
                                                lstValues[0].CusPincode = lstHdrs[0].CustPIN;
                                                lstValues[0].actFromStateCode = lstHdrs[0].CustState;
                                            }

                                            lstValues[0].PrfName = lstHdrs[0].PrefCompName;
                                            lstValues[0].PrfGSTIN = lstHdrs[0].PrefGSTIN;
                                            lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                            lstValues[0].Prfstate = lstHdrs[0].PrefStateName;
                                            if (iTransactionType == 2 || iTransactionType == 4)
                                            {
                                                lstValues[0].PrfPlace = lstTransactionType[0].sDispatchFromCity;
                                                lstValues[0].PrfPincode = lstTransactionType[0].sDispatchFromPin;
                                                lstValues[0].actToStateCode = sESPOSName;
                                            }
                                            else
                                            {
                                                lstValues[0].PrfPlace = lstHdrs[0].PrefCity;
                                                lstValues[0].PrfPincode = lstHdrs[0].PrefPIN;
                                                lstValues[0].actToStateCode = lstHdrs[0].PrefStateName;
                                            }
                                        }
                                        break;
                                    // Voucher type 4 puts the company on the from side and the
                                    // customer on the to side, without any ship-to or dispatch
                                    // substitution. The to-side state is the customer/vendor
                                    // state, and actToStateCode is the place-of-supply name.
                                    case 4:
                                        lstValues[0].CustName = lstHdrs[0].PrefCompName;
                                        lstValues[0].CusGSTIN = lstHdrs[0].PrefGSTIN;
                                        lstValues[0].CusAddr = (string.IsNullOrEmpty(lstHdrs[0].PrefAddress1) ? "" : lstHdrs[0].PrefAddress1) + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].PrefAddress2) ? "" : lstHdrs[0].PrefAddress2);
                                        lstValues[0].CusPlace = lstHdrs[0].PrefCity;
                                        lstValues[0].CusPincode = lstHdrs[0].PrefPIN;
                                        lstValues[0].Cusstate = lstHdrs[0].PrefStateName;
                                        lstValues[0].actFromStateCode = lstHdrs[0].PrefStateName;

                                        lstValues[0].PrfName = lstHdrs[0].CustName;
                                        lstValues[0].PrfGSTIN = lstHdrs[0].CustGSTIN;
                                        lstValues[0].PrfAddr = (string.IsNullOrEmpty(lstHdrs[0].CustAddress1) ? "" : lstHdrs[0].CustAddress1) + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(lstHdrs[0].CustAddress2) ? "" : lstHdrs[0].CustAddress2);
                                        lstValues[0].PrfPlace = lstHdrs[0].CustCity;
                                        lstValues[0].PrfPincode = lstHdrs[0].CustPIN;
                                        lstValues[0].Prfstate = lstHdrs[0].CustVenState;
                                        lstValues[0].actToStateCode = lstHdrs[0].VouPlaceofSupplyName;
                                        break;
                                }

                                #endregion
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Data errors are logged to Focus8GSTUI.log with a timestamp and shown.
                        // The click then returns before the PrintPage handler is attached, so
                        // nothing is printed.
                        FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndEWayBillPopup] prntEwaybillDocument_PrintPage : " + ex.Message);
                        FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    #endregion

                    // Attached only after data preparation finishes without an exception. Print
                    // raises PrintPage on this document, so the handler must already be in place,
                    // and output goes to the printer chosen in the dialog bound above.
                    prntEwaybillDocument.PrintPage += new PrintPageEventHandler(prntEwaybillDocument_PrintPage);
                    prntEwaybillDocument.Print();
                    // The success message depends on bprint being true after Print returns. It was
                    // set to false above, so unless it changes during printing, no message
                    // appears.
                    if (bprint)
                        FMessageBox.Show("E-Way bill Invoice printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Errors outside data preparation, for example from the dialog or the Print call,
                // are logged under the form's name and shown, and no success message follows.
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndEWayBillPopup] wndEWayBillPopup : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}

/*
 * Builds two files for a set of invoices chosen on the bulk e-way bill page: the e-way bill JSON
 * (GenerateEWBJSON) and the Excel upload sheet (GenerateEWBExcel). Both start from the invoices'
 * stored bill rows, one per item line, and change those row objects in place, so the caller's
 * lists see every change. GenerateEWBJSON first stamps the page's transaction types on the rows.
 * It then patches party, state and address fields from the e-invoice data that
 * GetEInvoiceEWayBillData gathers, and stamps transport details through SetTransportDetails. Only
 * after that does it hand the rows to BLEWaybill for the check and the JSON. GenerateEWBExcel
 * checks the rows the same way, maps them through GetExcelLine, sorts them by PadNumbers and
 * writes them through WriteExcel. A failed check goes to EWayBillLog, which
 * ClsTriggersW.GetJsonFilePath also calls.
 */
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The web part's bulk e-way bill: the JSON file and the Excel upload sheet of the invoices
    /// selected on the bulk e-way bill page, built from the stored bill rows of those invoices, as
    /// the e-way bill screen of the desktop program builds them (DradeVel.UI's grdEWayBill), and
    /// the e-way bill log.
    /// </summary>
    public class EwayBillW
    {
        /// <summary>
        /// Used for the state, PIN, master-name and export-type lookups and for turning the sheet
        /// lines into a DataTable.
        /// </summary>
        BL_General objBLGen = new BL_General();
        /// <summary>
        /// Used for the row check, for building the JSON and for asking whether e-invoicing is
        /// enabled for a voucher type; all methods of one EwayBillW share this instance.
        /// </summary>
        BLEWaybill objBLEWaybill = new BLEWaybill();
        /// <summary>
        /// Converts the integer transport date typed on the page into a date, in
        /// SetTransportDetails.
        /// </summary>
        BL_DateTime objDt = new BL_DateTime();

        /// <summary>
        /// Builds the e-way bill JSON of the selected invoices (lstEWayBillGridData: voucher type,
        /// invoice number and the transport details typed on the page) from their stored bill rows
        /// (lstEWayBillExcelJSONData, one per item line). The page's transaction types (bill
        /// to-ship to, bill from-ship from, with their places) are set on the rows first; when the
        /// preferences take the e-way bill values from the e-invoice, the e-invoice data of the
        /// period (lFromDate to lToDate) patches the party addresses. bOnline marks a bill that
        /// goes to the portal. Gives the JSON text, or an empty text when nothing was built: when
        /// the rows fail their check, sError holds the path of the e-way bill log that lists why.
        /// </summary>
        public string GenerateEWBJSON(int iCompId, bool bBulkReport, long lFromDate, long lToDate, List<EWayBillExcelJSON> lstEWayBillGridData, List<EWayBillExcelJSON> lstEWayBillExcelJSONData, bool bProductName, bool bOnline, List<EWBTransactionType> lstEWBTransactionType, GSTPreferences objPref, ref string sErrMsg)
        {
            // The method returns this value. It stays empty on every path that builds no JSON, so
            // callers must read sErrMsg to learn why.
            string sDataToAppend = string.Empty;
            try
            {
                // The transaction type and the ship-to/dispatch-from places chosen on the page for
                // an invoice go onto its bill rows before they are read below.
                if (lstEWBTransactionType != null)
                {
                    // Each page choice finds its rows by voucher type and invoice number. A choice
                    // that matches no row changes nothing. If two choices name the same invoice,
                    // the later one's values stay on the rows.
                    foreach (EWBTransactionType objType in lstEWBTransactionType)
                    {
                        string sTypeError = string.Empty;
                        // Every item line of the invoice gets the same values, which is why the
                        // code below can read the first row as speaking for the whole invoice.
                        foreach (EWayBillExcelJSON rItem in lstEWayBillExcelJSONData.Where(x => x.VType == objType.iVoucherType && x.InvNo == objType.sVoucherNo))
                        {
                            rItem.TransactionTypeCode = objType.iTransactionType;
                            // The name is stored beside the code because the e-invoice patch below
                            // tests TransactionType by its text. A code outside 1 to 4 gives an
                            // empty name, which matches none of those tests.
                            rItem.TransactionType = GetTransactionTypeName(objType.iTransactionType);
                            rItem.iShipToState = objType.iShipToState;
                            rItem.sShipToCity = objType.sShipToCity;
                            rItem.sShipToPin = objType.sShipToPin;
                            rItem.iDispatchFromState = objType.iDispatchFromState;
                            rItem.sDispatchFromCity = objType.sDispatchFromCity;
                            rItem.sDispatchFromPin = objType.sDispatchFromPin;
                        }
                    }
                }

                // Called before the count check. When the preference is off or missing, it returns
                // an empty list and the e-invoice patch below is skipped for every invoice.
                List<EInvoiceEWayBillData> _EInvoiceEWayBillData = GetEInvoiceEWayBillData(iCompId, lFromDate, lToDate, lstEWayBillGridData, objPref, ref sErrMsg);

                // An empty grid or row list builds nothing and returns an empty text. A null list
                // throws into the catch, where sErrMsg takes the exception's message.
                if (lstEWayBillGridData.Count > 0 && lstEWayBillExcelJSONData.Count > 0)
                {
                    // Collects the patched rows of all invoices in the grid's order; this list is
                    // what the check and the JSON builder receive.
                    List<EWayBillExcelJSON> AllEWayBillData = new List<EWayBillExcelJSON>();

                    foreach (EWayBillExcelJSON item in lstEWayBillGridData)
                    {
                        bool bIsExport = false;
                        bool bIsCalledForDispatch = false;
                        bool bIsCalledForPinState = false;
                        string sErrorMsg = string.Empty;
                        // The list holds the same row objects as the caller's list, so changes
                        // made through it also reach lstEWayBillExcelJSONData.
                        List<EWayBillExcelJSON> lstInvEWayBillData = lstEWayBillExcelJSONData.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                        //need this because if do it in foreach then throw replicate error.
                        string sState = string.Empty;
                        // sState and sTempState hold the ship-to and dispatch-from state names.
                        // The e-invoice state names can replace them further down, and the second
                        // pass writes whichever is left into ActualCustState and
                        // ActualPrefStateName.
                        string sTempState = string.Empty;
                        // An invoice with no stored rows is not patched and adds nothing to
                        // AllEWayBillData.
                        if (lstInvEWayBillData.Count > 0)
                        {
                            // Only codes 2, 3 and 4 carry a separate ship-to or dispatch-from
                            // place. A state id of 0 skips the lookup and leaves the name empty.
                            if (lstInvEWayBillData[0].TransactionTypeCode > 1)
                            {
                                if (lstInvEWayBillData[0].iShipToState > 0)   //Ship To
                                {
                                    sErrorMsg = string.Empty;
                                    // The error text is cleared before each lookup, so sErrorMsg
                                    // holds only the latest lookup's error.
                                    sState = objBLGen.GetPlaceOfSupplyCodeName(lstInvEWayBillData[0].iShipToState, ref sErrorMsg);
                                }
                                if (lstInvEWayBillData[0].iDispatchFromState > 0) //Dispatch From
                                {
                                    sErrorMsg = string.Empty;
                                    sTempState = objBLGen.GetPlaceOfSupplyCodeName(lstInvEWayBillData[0].iDispatchFromState, ref sErrorMsg);
                                }
                            }
                               
                            // Export invoices are recognised by their business type "EXP".
                            if (lstInvEWayBillData[0].sBType == "EXP") //Export
                            {
                                bIsExport = true;
                                // With code 1 or 3 the customer keeps its own place, so the
                                // customer's PIN fixes its state. With codes 2 and 4 the ship-to
                                // place decides the state instead, in the second pass below.
                                if (lstInvEWayBillData[0].TransactionTypeCode == 1 || lstInvEWayBillData[0].TransactionTypeCode == 3)
                                {
                                    string custPin = lstInvEWayBillData[0].CustPIN;
                                    int iPin = 0;
                                    // A PIN that is not a number leaves iPin at 0, and 0 is what
                                    // goes to the PIN lookup.
                                    if (int.TryParse(custPin, out iPin)) { }
                                    SetCustStateFromPin(lstInvEWayBillData, iPin);
                                    // Marks that the row's own PIN has been used to set the state.
                                    // The e-invoice patch below then keeps the row's PIN instead
                                    // of the buyer's (764, 809, 835), though a dispatch patch
                                    // still sets the shipping PIN.
                                    bIsCalledForPinState = true;
                                }
                            }

                            List<EInvoiceEWayBillData> lstEInvoiceEWayBillData;
                            lstEInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
                            if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                            {
                                // Keeps this invoice's e-invoice rows out of the whole period's
                                // data; only the first of them is read below.
                                lstEInvoiceEWayBillData = _EInvoiceEWayBillData.Where(x => x.VoucherType == item.VType && x.VoucherNo == item.InvNo).ToList();
                            }
                            if (lstEInvoiceEWayBillData.Count > 0)
                            {
                                if (bIsExport)
                                {
                                    sErrorMsg = string.Empty;
                                    int iShipType = 0;
                                    // The invoice's export type comes back as text. A value that
                                    // is not a number leaves iShipType at 0, which passes the test
                                    // at 695.
                                    string sExportType = objBLGen.GetExportTypeValue(item.VType, item.InvNo, ref sErrorMsg);
                                    if (int.TryParse(sExportType, out iShipType)) { }

                                    string cmbExportPort = lstEInvoiceEWayBillData[0].ExportPort;
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 1 || lstInvEWayBillData[0].TransactionTypeCode == 3)
                                    {
                                        // With an export port given, the e-invoice's shipping PIN
                                        // decides the customer's state. For codes 1 and 3 this
                                        // runs after the customer-PIN lookup at 670, so its state
                                        // wins whenever it finds one.
                                        if (!string.IsNullOrWhiteSpace(cmbExportPort))
                                        {
                                            if (iShipType == 0 || iShipType == 1)     //mean single and bulk upload
                                            {
                                                // Marks that the e-invoice's shipping address, city
                                                // and PIN must replace the customer's address once
                                                // the buyer fields have been set below.
                                                bIsCalledForDispatch = true;
                                                string sShippingPin = string.Empty;
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin))
                                                {
                                                    // Spaces are removed so that a PIN written in two
                                                    // groups of three digits still parses as one number.
                                                    sShippingPin = lstEInvoiceEWayBillData[0].ShippingPin.Replace(" ", "");
                                                }
                                                int iPin = 0;
                                                if (int.TryParse(sShippingPin, out iPin)) { }
                                                SetCustStateFromPin(lstInvEWayBillData, iPin);
                                            }
                                        }
                                    }
                                }

                                // Each row is patched in a fixed order: state codes, then the
                                // party details chosen by the shipping preference, then the
                                // ship-to and dispatch-from fields by transaction type. A later
                                // step overwrites what an earlier one set.
                                foreach (EWayBillExcelJSON rItem in lstInvEWayBillData)
                                {
                                    int tempValue = 0;
                                    // An e-invoice shipping state replaces both iShipToState and
                                    // the sState name found at 653, so the second pass writes the
                                    // e-invoice's name.
                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingStcd))
                                    {
                                        tempValue = 0;
                                        sState = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingStcd);
                                        if (!string.IsNullOrWhiteSpace(sState))
                                        {
                                            // The e-invoice gives a state as a name, while the row
                                            // keeps a state code; GetStateTINFromName turns the
                                            // one into the other.
                                            rItem.iShipToState = objBLGen.GetStateTINFromName(sState);
                                        }
                                    }
                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchStcd))
                                    {
                                        tempValue = 0;
                                        sTempState = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchStcd);
                                        if (!string.IsNullOrWhiteSpace(sTempState))
                                        {
                                            rItem.iDispatchFromState = objBLGen.GetStateTINFromName(sTempState);
                                        }
                                    }

                                    // A value of 2 applies the shipping details to every voucher;
                                    // 1 applies them only when a ship-address master is set (above
                                    // -1). Any other case, such as 1 with master -1 or 0, takes
                                    // the plain buyer details in the else branch at 822.
                                    if (objPref.iShippingDetails == 2 || (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > -1))   // 2-all voucher, 1-selected voucher
                                    {
                                        bool IsNA = false;
                                        tempValue = 0;
                                        // An empty table name skips the "NA" test, so IsNA stays
                                        // false and the shipping-buyer details below are used.
                                        string sShipName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sErrorMsg);
                                        if (!string.IsNullOrWhiteSpace(sShipName))
                                        {
                                            int BuyerShippingMasterId = 0;
                                            // A shipping master id that is missing, not a number
                                            // or 0 skips the lookup, which also leaves IsNA false.
                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingMasterId) && int.TryParse(lstEInvoiceEWayBillData[0].BuyerShippingMasterId, out tempValue)) { BuyerShippingMasterId = tempValue; }
                                            if (BuyerShippingMasterId > 0)
                                            {
                                                string sMasterName = objBLGen.GetMasterName(iCompId, sShipName, BuyerShippingMasterId, ref sErrorMsg);
                                                // A ship-to master entry named "NA" makes the row
                                                // take the buyer's own details, the same ones the
                                                // no-preference branch uses.
                                                if (sMasterName == "NA") { IsNA = true; }
                                            }
                                        }

                                        if (IsNA)
                                        {
                                            // A "URP" GSTIN is never replaced. Any other GSTIN
                                            // takes the e-invoice buyer's GSTIN, or an empty text
                                            // when the e-invoice has none.
                                            if (rItem.CustGSTIN != "URP")
                                            {
                                                rItem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                            }
                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                            {
                                                // The name changes only when the e-invoice gives
                                                // one, while the address lines and city are always
                                                // replaced, with empty text when the e-invoice has
                                                // none.
                                                rItem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                            }
                                            rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr1;
                                            rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr2;
                                            rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerLoc;
                                            // The PIN is left alone when the customer's state was
                                            // already set from it at 670.
                                            if (!bIsCalledForPinState)
                                            {
                                                rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerPin) ? "" : lstEInvoiceEWayBillData[0].BuyerPin;
                                            }
                                            // For an export shipped through a port, the
                                            // e-invoice's shipping address replaces the buyer
                                            // address just set, and its PIN replaces the
                                            // customer's PIN even when bIsCalledForPinState is
                                            // set.
                                            if (bIsCalledForDispatch)
                                            {
                                                rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "": lstEInvoiceEWayBillData[0].ShippingLoc;
                                                rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                            }
                                        }
                                        else
                                        {
                                            if (rItem.CustGSTIN != "URP")
                                            {
                                                // Under preference 2 the buyer's GSTIN is taken.
                                                // Under preference 1 the shipping buyer's GSTIN is
                                                // taken, but only when the ship-master GSTIN check
                                                // is on and the e-invoice has one; otherwise the
                                                // row's GSTIN stays.
                                                if (objPref.iShippingDetails == 2)
                                                {
                                                    rItem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                                }
                                                else if (objPref.bShipMasterValidateGSTIN)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingGstin))
                                                    {
                                                        rItem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingGstin;
                                                    }
                                                }
                                            }
                                            // With the ship-master GSTIN check on, the name comes
                                            // from the shipping buyer; with it off, from the
                                            // buyer. In either case the name changes only when the
                                            // e-invoice has one.
                                            if (objPref.bShipMasterValidateGSTIN)
                                            {
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingTrdNm))
                                                {
                                                    rItem.CustName = lstEInvoiceEWayBillData[0].BuyerShippingTrdNm;
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                                {
                                                    rItem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                                }
                                            }
                                            // The address lines and city always come from the
                                            // shipping buyer in this branch, with empty text where
                                            // the e-invoice has none.
                                            rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr1;
                                            rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr2;
                                            rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingLoc;
                                            if (!bIsCalledForPinState)
                                            {
                                                rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingPin) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingPin;
                                            }
                                            if (bIsCalledForDispatch)
                                            {
                                                rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                                rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a shipping preference the buyer's GSTIN, name,
                                        // address and PIN fill the row, under the same URP, name
                                        // and PIN rules as the "NA" case.
                                        if (rItem.CustGSTIN != "URP")
                                        {
                                            rItem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                        }
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                        {
                                            rItem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                        }
                                        rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr1;
                                        rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr2;
                                        rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerLoc;
                                        if (!bIsCalledForPinState)
                                        {
                                            rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerPin) ? "" : lstEInvoiceEWayBillData[0].BuyerPin;
                                        }
                                        if (bIsCalledForDispatch)
                                        {
                                            rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                            rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                            rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                            rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                        }
                                    }

                                    // For codes 2 and 4 the e-invoice's shipping address lines
                                    // replace the customer's only when given. The shipping city
                                    // and PIN always go into the ship-to fields, and the second
                                    // pass copies them from the first row into CustCity and
                                    // CustPIN.
                                    if (rItem.TransactionType == "Bill To-Ship To" || rItem.TransactionType == "Combination of 2 and 3")
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1))
                                        {
                                            rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                        }
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2))
                                        {
                                            rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                        }
                                        rItem.sShipToCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                        rItem.sShipToPin = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                    }
                                    // For codes 3 and 4 the company's own address lines take the
                                    // e-invoice's dispatch address when it is given. The dispatch
                                    // city and PIN go into the dispatch-from fields, which the
                                    // second pass copies into PrefCity and PrefPIN.
                                    if (rItem.TransactionType == "Bill From-Ship From" || rItem.TransactionType == "Combination of 2 and 3")
                                    {
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr1))
                                        {
                                            rItem.PrefAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr1) ? "" : lstEInvoiceEWayBillData[0].DispatchAddr1;
                                        }
                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr2))
                                        {
                                            rItem.PrefAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr2) ? "" : lstEInvoiceEWayBillData[0].DispatchAddr2;
                                        }
                                        rItem.sDispatchFromCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchLoc) ? "" : lstEInvoiceEWayBillData[0].DispatchLoc;
                                        rItem.sDispatchFromPin = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchPin) ? "" : lstEInvoiceEWayBillData[0].DispatchPin;
                                    }
                                }
                            }
                        }

                        // This pass runs for every invoice that has rows, whether or not any
                        // e-invoice data matched it.
                        foreach (EWayBillExcelJSON rItem in lstInvEWayBillData)
                        {
                            // The transport values come from this invoice's grid row, the one
                            // typed on the page.
                            SetTransportDetails(rItem, item);
                            // The test reads the row's own code, but which case applies is decided
                            // by the first row's code. The rows agree when the page stamped them
                            // at 618.
                            if (rItem.TransactionTypeCode > 1)
                            {
                                if (lstInvEWayBillData.Count > 0)
                                {
                                    // Code 2 (bill to-ship to): the customer's city, PIN and
                                    // actual state become the ship-to place, while the company's
                                    // actual state stays its own. For example, ship-to state id 5
                                    // gives ActualCustStateCode 5, named by sState.
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 2)
                                    {
                                        rItem.CustCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToCity) ? "" : lstInvEWayBillData[0].sShipToCity;
                                        rItem.CustPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToPin) ? "" : lstInvEWayBillData[0].sShipToPin;
                                        rItem.ActualCustStateCode = lstInvEWayBillData[0].iShipToState;
                                        rItem.ActualCustState = sState;
                                        rItem.ActualPrefStateCode = rItem.PrefStateCode;
                                        rItem.ActualPrefStateName = rItem.PrefStateName;
                                    }
                                    // Code 3 (bill from-ship from): the company side takes the
                                    // dispatch-from place, and the customer's actual state is the
                                    // row's own state, which may have been set from a PIN above.
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 3)
                                    {
                                        rItem.PrefCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromCity) ? "" : lstInvEWayBillData[0].sDispatchFromCity;
                                        rItem.PrefPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromPin) ? "" : lstInvEWayBillData[0].sDispatchFromPin;
                                        rItem.ActualPrefStateCode = lstInvEWayBillData[0].iDispatchFromState;
                                        rItem.ActualPrefStateName = sTempState;
                                        rItem.ActualCustStateCode = rItem.CustStateCode;
                                        rItem.ActualCustState = rItem.CustState;
                                    }
                                    // Code 4 combines both: the ship-to place for the customer and
                                    // the dispatch-from place for the company. Codes 1 and 0 leave
                                    // the Actual fields as they were loaded.
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 4)
                                    {
                                        rItem.CustCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToCity) ? "" : lstInvEWayBillData[0].sShipToCity;
                                        rItem.CustPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToPin) ? "" : lstInvEWayBillData[0].sShipToPin;
                                        rItem.ActualCustStateCode = lstInvEWayBillData[0].iShipToState;
                                        rItem.ActualCustState = sState;
                                        rItem.PrefCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromCity) ? "" : lstInvEWayBillData[0].sDispatchFromCity;
                                        rItem.PrefPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromPin) ? "" : lstInvEWayBillData[0].sDispatchFromPin;
                                        rItem.ActualPrefStateCode = lstInvEWayBillData[0].iDispatchFromState;
                                        rItem.ActualPrefStateName = sTempState;
                                    }
                                }
                            }
                        }

                        // Rows are added invoice by invoice, so the list keeps the grid's order.
                        AllEWayBillData = AllEWayBillData.Concat(lstInvEWayBillData).ToList();
                    }

                    // If no invoice matched any row, nothing is built.
                    if (AllEWayBillData.Count > 0)
                    {
                        string sGetDataType = string.Empty;
                        string sLogMsg = string.Empty;
                        bool bGstWithLocalTax = false;
                        // sGetDataType receives the check's error text. The third ref output goes
                        // into GenerateEWayBillJSON in the same place where
                        // ClsTriggersW.GetJsonFilePath passes its own.
                        List<EWayBillExcelJSON> lstJsonExcelData = objBLEWaybill.GenerateJSONandExcelData(AllEWayBillData, bProductName, true, ref sGetDataType, ref sLogMsg, ref bGstWithLocalTax, true);
                        // A message from the check means the rows failed it: it is written to the
                        // e-way bill log, whose path is given back, and no JSON is built.
                        if (!string.IsNullOrWhiteSpace(sLogMsg))
                        {
                            // The message names the day's log file, so repeated failures on one
                            // day are appended to the same file.
                            sErrMsg = EWayBillLog(sLogMsg, "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log");
                        }
                        else if (lstJsonExcelData != null && lstJsonExcelData.Count > 0)
                        {
                            string errMsg = string.Empty;
                            // sGetDataType goes back in by ref. When no JSON comes out, whatever
                            // it then holds becomes the reason given to the caller.
                            sDataToAppend = objBLEWaybill.GenerateEWayBillJSON(iCompId, bBulkReport, lstJsonExcelData, bGstWithLocalTax, bProductName, bOnline, ref sGetDataType, ref errMsg, 0.00M, 0.00M);
                            if (string.IsNullOrWhiteSpace(sDataToAppend))
                            {
                                sErrMsg = sGetDataType;
                            }
                        }
                    }
                    else
                    {
                        sErrMsg = "E-Way Bill already generated for selected Invoice's";
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception's text goes both to the caller and to the module's log.
                sErrMsg = ex.Message;
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [EwayBillW] GenerateEWBJSON : " + ex.Message);
            }
            return sDataToAppend;
        }

        /// <summary>
        /// Stamps the transport details typed on the page for an invoice (vehicle, transport
        /// document number and date, e-way bill number) onto one of its bill rows. A transport
        /// date of 0 or less falls back to today's date; the date is formatted dd/MM/yyyy.
        /// </summary>
        private void SetTransportDetails(EWayBillExcelJSON rItem, EWayBillExcelJSON item)
        {
            // SetTransportDetails is called once for each row of an invoice, so every row of that
            // invoice gets the same date text.
            string sTransDate = string.Empty;
            if (item.iTransDate > 0)
            {
                // The stored integer date is turned into a DateTime first. The invariant culture
                // keeps "/" as the separator whatever culture the server runs under.
                sTransDate = Convert.ToDateTime(objDt.IntToDateTime(item.iTransDate)).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                sTransDate = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            // The values are copied as they come, empty or null included. A blank page field
            // therefore blanks the row's field too.
            rItem.VehicleNo = item.VehicleNo;
            rItem.TransDocNo = item.TransDocNo;
            rItem.TransDate = sTransDate;
            // GenerateEWBExcel sends only grid rows with no e-way bill number, so there this field
            // is always written blank.
            rItem.EWayBillNo = item.EWayBillNo;
        }

        /// <summary>
        /// Sets the customer state of an invoice's bill rows from a PIN. 999999 is never looked up
        /// by PIN: it is mapped straight to state code 99 and that state's name. If the PIN lookup
        /// (or the name of state 99) gives nothing, CustStateCode and CustState keep the values
        /// loaded with the rows.
        /// </summary>
        private void SetCustStateFromPin(List<EWayBillExcelJSON> lstInvEWayBillData, int iPin)
        {
            // The name from the lookup is only an intermediate; the row takes the name that
            // GetStatename gives for the code.
            string sPinState = string.Empty;
            if (iPin != 999999)
            {
                // The PIN lookup answers with a state name. Converting it to a code and back gives
                // CustState the same form of name that the 999999 branch uses.
                sPinState = objBLGen.GetState_fromPin(iPin);
                if (!string.IsNullOrWhiteSpace(sPinState))
                {
                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                    // All rows of the invoice take the state, so the rows of one invoice never
                    // disagree.
                    lstInvEWayBillData.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                }
            }
            else
            {
                sPinState = objBLGen.GetStatename(99);
                if (!string.IsNullOrWhiteSpace(sPinState))
                {
                    lstInvEWayBillData.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });
                }
            }
        }

        /// <summary>
        /// The e-invoice data of the period for the voucher types of the selected invoices, when
        /// the preferences take the e-way bill values from the e-invoice: only e-invoice voucher
        /// types that are set up in the e-invoice mapping, not purchase notes or vouchers of
        /// kind 2, and only the buyer, dispatch, shipping, export and e-way bill sections.
        /// </summary>
        private List<EInvoiceEWayBillData> GetEInvoiceEWayBillData(int iCompId, long lFromDate, long lToDate, List<EWayBillExcelJSON> lstEWayBillGridData, GSTPreferences objPref, ref string sErrMsg)
        {
            List<EInvoiceEWayBillData> _EInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
            // Returning an empty list, never null, lets the caller test Count without a null
            // check.
            if (objPref == null || !objPref.bEWBValuesFromEINV)
            {
                return _EInvoiceEWayBillData;
            }
            BLPreferences objBLPref = new BLPreferences();
            BLEInvoice objBLEInv = new BLEInvoice();
            List<EInvoice> lstEInvMappingMaster = null;
            List<VoucherMapping> lstInvoiceVouchers = null;
            // Each voucher type is asked once. The whole period's e-invoice data of that type
            // comes back, and GenerateEWBJSON picks each invoice's own rows out of it at 679.
            foreach (int iVoucherType in lstEWayBillGridData.Select(x => x.VType).Distinct())
            {
                // A voucher type without e-invoicing adds no data, so its invoices keep their
                // stored party details.
                if (!objBLEWaybill.IsEInvoiceEnabled(iCompId, iVoucherType, ref sErrMsg))
                {
                    continue;
                }
                // Both mapping lists are read once, and only after a type passes the e-invoice
                // check. A null answer becomes an empty list so the tests below cannot throw.
                if (lstEInvMappingMaster == null)
                {
                    lstEInvMappingMaster = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sErrMsg) ?? new List<EInvoice>();
                    lstInvoiceVouchers = objBLEInv.GetEInvoiceVouchers(iCompId, ref sErrMsg) ?? new List<VoucherMapping>();
                }
                if (!lstEInvMappingMaster.Any(x => x.iVoucherType == iVoucherType))
                {
                    continue;
                }
                // Only the first mapping of the voucher type decides whether the type is skipped.
                VoucherMapping vchMapping = lstInvoiceVouchers.FirstOrDefault(x => x.iVoucherType == iVoucherType);
                if (vchMapping == null || vchMapping.iVType == 2 || vchMapping.sSectionName == "CN-Purchase" || vchMapping.sSectionName == "DN-Purchase")
                {
                    continue;
                }
                // The extra condition text limits which mapped sections are read; a type with none
                // of them adds no data.
                List<EInvoiceMapping> lstEInvoiceMapping = objBLEInv.GetEInvoiceSectionDetails(iCompId, iVoucherType, "AND (iBDSIPRE IN (1,2,3,8,7))", ref sErrMsg);
                if (lstEInvoiceMapping != null && lstEInvoiceMapping.Count > 0)
                {
                    EInvoice objEInv = new EInvoice();
                    objEInv.iVoucherType = iVoucherType;
                    objEInv.EInvoiceMapping = lstEInvoiceMapping;
                    objEInv.lFromDate = lFromDate;
                    objEInv.lToDate = lToDate;
                    // The period passed to the e-invoice read is the one given to GenerateEWBJSON.
                    List<EInvoiceEWayBillData> lstInvEWayBillData = objBLEInv.GetEWayBillValuesFromEInvoice(iCompId, objEInv, ref sErrMsg);
                    if (lstInvEWayBillData != null && lstInvEWayBillData.Count > 0)
                    {
                        // Data from all voucher types goes into one list. sErrMsg is shared by
                        // ref, so the last failure's message stays in it unless a later step
                        // overwrites it.
                        _EInvoiceEWayBillData = _EInvoiceEWayBillData.Concat(lstInvEWayBillData).ToList();
                    }
                }
            }
            return _EInvoiceEWayBillData;
        }

        /// <summary>
        /// The name of an e-way bill transaction type as the bill rows carry it (1 regular, 2 bill
        /// to-ship to, 3 bill from-ship from, 4 both); other codes give an empty name.
        /// </summary>
        private static string GetTransactionTypeName(int iTransactionType)
        {
            // These texts must match the literals that GenerateEWBJSON tests at 846 and 859
            // character for character.
            switch (iTransactionType)
            {
                case 1: return "Regular";
                case 2: return "Bill To-Ship To";
                case 3: return "Bill From-Ship From";
                case 4: return "Combination of 2 and 3";
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the bulk e-way bill Excel upload sheet of the selected invoices that have no
        /// e-way bill number yet: their stored bill rows take the transport details typed on the
        /// page, are checked, and are written as the upload sheet's lines (outward supplies first,
        /// then inward ones) under the company's header into EWaybill\Excel. Gives the file's
        /// path, or an empty text when nothing was written: when the rows fail their check,
        /// sError holds the path of the e-way bill log that lists why.
        /// </summary>
        public string GenerateEWBExcel(List<EWayBillExcelJSON> lstEWayBillGridData, List<EWayBillExcelJSON> lstEWayBillExcelJSONData, bool bProductName, ref string sErrMsg)
        {
            // Stays empty unless the sheet is actually written.
            string sFilePath = string.Empty;
            try
            {
                // An empty grid or row list writes nothing, leaving sErrMsg unchanged; a null list
                // throws into the catch.
                if (lstEWayBillGridData.Count > 0 && lstEWayBillExcelJSONData.Count > 0)
                {
                    List<EWayBillExcelJSON> lstEWBResponseJSON = new List<EWayBillExcelJSON>();
                    foreach (EWayBillExcelJSON objEWaybill in lstEWayBillGridData)
                    {
                        // Invoices that already carry an e-way bill number are left out. For
                        // example, a grid of three invoices with one numbered sends only the rows
                        // of the other two.
                        if (string.IsNullOrWhiteSpace(objEWaybill.EWayBillNo))
                        {
                            List<EWayBillExcelJSON> lstEWBResponse = lstEWayBillExcelJSONData.Where(x => x.VType == objEWaybill.VType && x.InvNo == objEWaybill.InvNo).ToList();
                            foreach (EWayBillExcelJSON objRes in lstEWBResponse)
                            {
                                // Every row of the invoice gets the transport details typed on the
                                // page for it.
                                SetTransportDetails(objRes, objEWaybill);
                            }
                            lstEWBResponseJSON = lstEWBResponseJSON.Concat(lstEWBResponse).ToList();
                        }
                    }
                    if (lstEWBResponseJSON.Count > 0)
                    {
                        string sCheckError = string.Empty;
                        string sLogMsg = string.Empty;
                        bool isCancelExtendedVehicleUpdate = false;
                        // The same check as the JSON path, so a row fails the sheet for the same
                        // reasons it would fail the JSON.
                        List<EWayBillExcelJSON> lstSuccessfull = objBLEWaybill.GenerateJSONandExcelData(lstEWBResponseJSON, bProductName, true, ref sCheckError, ref sLogMsg, ref isCancelExtendedVehicleUpdate, true);
                        if (!string.IsNullOrWhiteSpace(sLogMsg))
                        {
                            sErrMsg = EWayBillLog(sLogMsg, "EWaybillUpload_" + DateTime.Now.ToString("ddMMyyyy") + ".log");
                        }
                        else if (lstSuccessfull != null && lstSuccessfull.Count > 0)
                        {
                            // The header takes the company fields of the first checked row.
                            EWayBillExcelHeader objHeader = new EWayBillExcelHeader();
                            objHeader.GSTIN = lstSuccessfull[0].PrefGSTIN;
                            objHeader.LegalName = lstSuccessfull[0].PrefCompName;
                            objHeader.Address = lstSuccessfull[0].PrefAddress1;
                            objHeader.Place = lstSuccessfull[0].PrefCity;
                            // Everything after the first "-" is kept, so "NN-Name" becomes "Name".
                            // A name with no "-" gives an IndexOf of -1, plus 1, which is 0, so
                            // the whole name is kept.
                            objHeader.State = string.IsNullOrWhiteSpace(lstSuccessfull[0].PrefStateName) ? "" : lstSuccessfull[0].PrefStateName.Substring(lstSuccessfull[0].PrefStateName.IndexOf("-") + 1);
                            objHeader.PinCode = lstSuccessfull[0].PrefPIN;

                            // Outward lines come first, sorted by padded document number, and
                            // inward lines follow, sorted on their own. Rows with any other
                            // SupplyType text are not written. The sort is stable, so the item
                            // lines of one document keep their order.
                            List<EWayBillExcel> lstConsolidated = lstSuccessfull.Where(x => x.SupplyType == "Outward").Select(x => GetExcelLine(x, true, bProductName)).OrderBy(x => PadNumbers(x.DocNo)).ToList();
                            lstConsolidated = lstConsolidated.Concat(lstSuccessfull.Where(x => x.SupplyType == "Inward").Select(x => GetExcelLine(x, false, bProductName)).OrderBy(x => PadNumbers(x.DocNo))).ToList();
                            if (lstConsolidated.Count > 0)
                            {
                                // The sheet goes under the application's base directory, while the
                                // log goes under the temp folder.
                                string sCreateFolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EWaybill", "Excel");
                                if (!Directory.Exists(sCreateFolPath))
                                {
                                    Directory.CreateDirectory(sCreateFolPath);
                                }
                                // The file name carries the time down to the second.
                                sFilePath = Path.Combine(sCreateFolPath, "eWayBill_" + DateTime.Now.ToString("HHmmss") + ".xlsx");
                                WriteExcel(sFilePath, objHeader, objBLGen.ToDataTable<EWayBillExcel>(lstConsolidated));
                            }
                        }
                        else
                        {
                            // The check left no log message but also no rows, so its own error
                            // text is handed back.
                            sErrMsg = sCheckError;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [EwayBillW] GenerateEWBExcel : " + ex.Message);
                // An exception gives an empty path even if a file was already written.
                return string.Empty;
            }
            return sFilePath;
        }

        /// <summary>
        /// A bill row as a line of the upload sheet: for an outward supply the company sends
        /// (From_) and the party receives (To_), for an inward one the other way round; the
        /// product is left out when bProductName is set; states without their "NN-" code.
        /// </summary>
        private static EWayBillExcel GetExcelLine(EWayBillExcelJSON x, bool bOutward, bool bProductName)
        {
            // Product and Description both take the product, and both are blanked when
            // bProductName is set. Unit keeps only the text after its first "-".
            EWayBillExcel objLine = new EWayBillExcel
            {
                SupplyType = x.SupplyType,
                SubType = x.SubType,
                DocType = x.DocType,
                DocNo = x.InvNo,
                DocDate = x.InvDate,
                Product = bProductName ? "" : x.Product,
                Description = bProductName ? "" : x.Product,
                HSN = x.HSN,
                Unit = string.IsNullOrWhiteSpace(x.Units) ? "" : x.Units.Substring(x.Units.IndexOf("-") + 1),
                Qty = x.Quantity,
                AssessbleValue = x.TaxableValue,
                TaxRate = Convert.ToDecimal(x.SGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.CGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.IGST).ToString("G29", System.Globalization.CultureInfo.InvariantCulture) + "+" + Convert.ToDecimal(x.Cess).ToString("G29", System.Globalization.CultureInfo.InvariantCulture),
                CGSTAmount = x.CGSTAmount,
                SGSTAmount = x.SGSTAmount,
                IGSTAmount = x.IGSTAmount,
                CessAmount = x.CessAmount,
                TransMode = x.TransMode,
                DistanceKM = x.ApproxKM,
                TransName = x.TransName,
                TransId = x.TransId,
                TransDocNo = x.TransDocNo,
                TransDate = x.TransDate,
                VehicleNo = x.VehicleNo
            };
            // State names lose their "NN-" code and are upper-cased for the sheet.
            string sPrefState = string.IsNullOrWhiteSpace(x.PrefStateName) ? "" : x.PrefStateName.Substring(x.PrefStateName.IndexOf("-") + 1).ToUpper();
            string sCustState = string.IsNullOrWhiteSpace(x.CustState) ? "" : x.CustState.Substring(x.CustState.IndexOf("-") + 1).ToUpper();
            // The company fills the From_ side of an outward line; the party fills it for an
            // inward line.
            if (bOutward)
            {
                objLine.From_OtherPartyName = x.PrefCompName; objLine.From_GSTIN = x.PrefGSTIN; objLine.From_Address1 = x.PrefAddress1; objLine.From_Address2 = x.PrefAddress2; objLine.From_Place = x.PrefCity; objLine.From_PinCode = x.PrefPIN; objLine.From_State = sPrefState;
                objLine.To_OtherPartyName = x.CustName; objLine.To_GSTIN = x.CustGSTIN; objLine.To_Address1 = x.CustAddress1; objLine.To_Address2 = x.CustAddress2; objLine.To_Place = x.CustCity; objLine.To_PinCode = x.CustPIN; objLine.To_State = sCustState;
            }
            else
            {
                objLine.From_OtherPartyName = x.CustName; objLine.From_GSTIN = x.CustGSTIN; objLine.From_Address1 = x.CustAddress1; objLine.From_Address2 = x.CustAddress2; objLine.From_Place = x.CustCity; objLine.From_PinCode = x.CustPIN; objLine.From_State = sCustState;
                objLine.To_OtherPartyName = x.PrefCompName; objLine.To_GSTIN = x.PrefGSTIN; objLine.To_Address1 = x.PrefAddress1; objLine.To_Address2 = x.PrefAddress2; objLine.To_Place = x.PrefCity; objLine.To_PinCode = x.PrefPIN; objLine.To_State = sPrefState;
            }
            return objLine;
        }

        /// <summary>
        /// Writes the upload sheet: the company's header (GSTIN, legal name, address, place,
        /// state, PIN) in the first rows, then the lines as a table with their column names.
        /// </summary>
        private static void WriteExcel(string sFilePath, EWayBillExcelHeader objHeader, DataTable dtLines)
        {
            using (XLWorkbook wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("eWayBill");
                // Six label and value pairs fill rows 1 to 6, with the labels in column A and the
                // values in column B.
                string[,] arrHeader = { { "GSTIN", objHeader.GSTIN }, { "Legal Name", objHeader.LegalName }, { "Address", objHeader.Address }, { "Place", objHeader.Place }, { "State", objHeader.State }, { "Pin Code", objHeader.PinCode } };
                for (int i = 0; i < arrHeader.GetLength(0); i++)
                {
                    ws.Cell(i + 1, 1).Value = arrHeader[i, 0];
                    // A null header value is written as an empty text.
                    ws.Cell(i + 1, 2).SetValue(arrHeader[i, 1] ?? "");
                }
                // The lines start at row 8, leaving row 7 empty, as an Excel table named
                // "EWayBill" headed by the DataTable's column names.
                ws.Cell(arrHeader.GetLength(0) + 2, 1).InsertTable(dtLines, "EWayBill", true);
                wb.SaveAs(sFilePath);
            }
        }

        /// <summary>
        /// Appends the content to the day's e-way bill log (a folder per day under the temp
        /// folder's EWayBillLog) and gives the log's full path.
        /// </summary>
        public string EWayBillLog(string content, string sFileName)
        {
            // Logs are grouped in one folder per day under the temp folder; the callers also put
            // the day into the file name.
            string sLogFolder = Path.Combine(Path.GetTempPath(), "EWayBillLog", DateTime.Now.ToString("dd-MM-yyyy"));
            if (!Directory.Exists(sLogFolder))
            {
                Directory.CreateDirectory(sLogFolder);
            }
            string sLogPath = Path.Combine(sLogFolder, sFileName);
            // The file is opened for appending, so every failure of the day adds a line to the
            // same log.
            using (StreamWriter w = new StreamWriter(sLogPath, true))
            {
                w.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [E-Way Bill] " + content);
            }
            return sLogPath;
        }

        /// <summary>
        /// Pads every run of digits to ten places, so that a text sort orders document numbers by
        /// value ("INV9" before "INV10").
        /// </summary>
        private static string PadNumbers(string input)
        {
            // Each run of digits is left-padded to ten digits: "INV9" becomes "INV0000000009" and
            // "INV10" becomes "INV0000000010", so they sort by value. A run already ten digits or
            // longer is left as it is, and a null number sorts as an empty text.
            return Regex.Replace(input ?? "", "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }
    }
}

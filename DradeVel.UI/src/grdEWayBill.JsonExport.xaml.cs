/*
 * Builds E-Way Bill JSON for the invoices picked in the grid. For each grid row it takes the
 * matching entries from lstEWayBillExcelJSONData and fills in customer and dispatch state, address
 * and PIN details from PIN lookups, stored e-invoice data and shipping preferences. It then copies
 * the row's transport details onto those entries. The collected entries go to
 * objBLEWaybill.GenerateJSONandExcelData and, when that reports no log path, to
 * GenerateEWayBillJSON, whose text is written to a .json file under the application's
 * EWaybill\JSON folder. Lookups go through the shared objBLGen and preferences come from objPref,
 * and problems are shown in message boxes.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    public partial class grdEWayBill : Grid
    {
        #region Methods

        /// <summary>
        /// Takes the grid rows to export and reports any exception message back through sErrMsg,
        /// which it leaves unchanged otherwise. The rows are only keys: the entries that are
        /// changed and exported come from the lstEWayBillExcelJSONData field.
        /// </summary>
        private void GenerateEWBJSON(List<EWayBillExcelJSON> lstEWayBillGridData, ref string sErrMsg)
        {
            // Any exception in the lookups, the business-layer calls or the file write ends the
            // whole run. Its message is copied to sErrMsg and shown to the user, and no file is
            // written for any invoice.
            try
            {
                // If either list is empty, nothing happens at all: no JSON, no file and no
                // message.
                if (lstEWayBillGridData.Count > 0 && lstEWayBillExcelJSONData.Count > 0)
                {
                    // Collects the processed entries of every invoice in grid order, so the JSON
                    // covers all selected invoices at once.
                    List<EWayBillExcelJSON> AllEWayBillData = new List<EWayBillExcelJSON>();

                    foreach (EWayBillExcelJSON item in lstEWayBillGridData)
                    {
                        // These flags are reset for each invoice. bIsCalledForPinState stops the
                        // later address copies from replacing CustPIN once the state has been
                        // worked out from that PIN. bIsCalledForDispatch makes the e-invoice
                        // shipping address replace the customer address.
                        bool bIsExport = false;
                        bool bIsCalledForDispatch = false;
                        bool bIsCalledForPinState = false;
                        string sErrorMsg = string.Empty;
                        // An invoice can have several entries, for example one per item line, and
                        // all of them share the voucher type and number of the grid row. The first
                        // entry is used below as the source of invoice-level values.
                        List<EWayBillExcelJSON> lstInvEWayBillData = lstEWayBillExcelJSONData.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                        //need this because if do it in foreach then throw replicate error.
                        string sState = string.Empty;
                        // sState holds the ship-to state text and sTempState the dispatch-from
                        // state text. The transport pass further down writes them into
                        // ActualCustState and ActualPrefStateName.
                        string sTempState = string.Empty;
                        // An invoice with no matching entries skips all the address work and adds
                        // nothing to AllEWayBillData.
                        if (lstInvEWayBillData.Count > 0)
                        {
                            // State names are only looked up for transaction codes above 1. With
                            // code 1 both strings stay empty.
                            if (lstInvEWayBillData[0].TransactionTypeCode > 1)
                            {
                                // A state code of 0 or less means none was set, so sState stays
                                // empty.
                                if (lstInvEWayBillData[0].iShipToState > 0)   //Ship To
                                {
                                    sErrorMsg = string.Empty;
                                    sState = objBLGen.GetPlaceOfSupplyCodeName(lstInvEWayBillData[0].iShipToState, ref sErrorMsg);
                                }
                                if (lstInvEWayBillData[0].iDispatchFromState > 0) //Dispatch From
                                {
                                    sErrorMsg = string.Empty;
                                    sTempState = objBLGen.GetPlaceOfSupplyCodeName(lstInvEWayBillData[0].iDispatchFromState, ref sErrorMsg);
                                }
                            }
                               
                            // Only export invoices ("EXP") take their customer state from a PIN.
                            // Other business types keep the CustStateCode and CustState they
                            // already have.
                            if (lstInvEWayBillData[0].sBType == "EXP") //Export
                            {
                                bIsExport = true;
                                // For export with transaction code 1 or 3, the customer state
                                // comes from the customer's own PIN.
                                if (lstInvEWayBillData[0].TransactionTypeCode == 1 || lstInvEWayBillData[0].TransactionTypeCode == 3)
                                {
                                    string custPin = lstInvEWayBillData[0].CustPIN;
                                    int iPin = 0;
                                    // If CustPIN is empty or not numeric, iPin stays 0. That is
                                    // not 999999, so GetState_fromPin(0) is called, and a blank
                                    // result leaves the state unchanged.
                                    if (int.TryParse(custPin, out iPin)) { }
                                    string sPinState = string.Empty;
                                    // A PIN of exactly 999999 skips the PIN lookup and sets every
                                    // entry to state code 99 with its looked-up name.
                                    if (iPin != 999999)
                                    {
                                        BLPreferences objBLPref = new BLPreferences();
                                        sPinState = objBLGen.GetState_fromPin(iPin);
                                        // The state name found for the PIN goes to a TIN through
                                        // GetStateTINFromName and back to a name through
                                        // GetStatename. CustState therefore holds the name stored
                                        // for that code, not the raw text returned by the PIN
                                        // lookup.
                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                        {
                                            int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                            string sStateName = objBLGen.GetStatename(iStateTempValue);
                                            // Every entry of the invoice gets the same state, so
                                            // item lines never disagree on the customer state.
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
                                    // Set even when a lookup returned blank, so from here on
                                    // CustPIN is kept as it is for this invoice.
                                    bIsCalledForPinState = true;
                                }
                            }

                            // This stays empty when the stored e-invoice data is null or has no
                            // record for this voucher. The whole address override block is then
                            // skipped.
                            List<EInvoiceEWayBillData> lstEInvoiceEWayBillData;
                            lstEInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
                            if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                            {
                                // Matches on the same voucher type and number pair as the grid
                                // row. Only the first match is read below.
                                lstEInvoiceEWayBillData = _EInvoiceEWayBillData.Where(x => x.VoucherType == item.VType && x.VoucherNo == item.InvNo).ToList();
                            }
                            if (lstEInvoiceEWayBillData.Count > 0)
                            {
                                if (bIsExport)
                                {
                                    sErrorMsg = string.Empty;
                                    int iShipType = 0;
                                    // If the export type value is not numeric, iShipType stays 0
                                    // and takes the same path as type 1.
                                    string sExportType = objBLGen.GetExportTypeValue(item.VType, item.InvNo, ref sErrorMsg);
                                    if (int.TryParse(sExportType, out iShipType)) { }

                                    // The shipping PIN takes over the customer state only when the
                                    // invoice is an export, the transaction code is 1 or 3, an
                                    // export port is set and the export type is 0 or 1.
                                    string cmbExportPort = lstEInvoiceEWayBillData[0].ExportPort;
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 1 || lstInvEWayBillData[0].TransactionTypeCode == 3)
                                    {
                                        if (!string.IsNullOrWhiteSpace(cmbExportPort))
                                        {
                                            if (iShipType == 0 || iShipType == 1)     //mean single and bulk upload
                                            {
                                                bIsCalledForDispatch = true;
                                                string sShippingPin = string.Empty;
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin))
                                                {
                                                    // Spaces are stripped before parsing, so a PIN typed
                                                    // with a space in it still parses as one number. An
                                                    // empty or missing shipping PIN leaves iPin at 0.
                                                    sShippingPin = lstEInvoiceEWayBillData[0].ShippingPin.Replace(" ", "");
                                                }
                                                int iPin = 0;
                                                if (int.TryParse(sShippingPin, out iPin)) { }
                                                string sPinState = string.Empty;
                                                // Same rule as the customer PIN above: 999999 maps
                                                // to state code 99, any other value goes through the
                                                // PIN lookup. This runs after the customer PIN step,
                                                // so it overwrites that result.
                                                if (iPin != 999999)
                                                {
                                                    BLPreferences objBLPref = new BLPreferences();
                                                    sPinState = objBLGen.GetState_fromPin(iPin);
                                                    if (!string.IsNullOrWhiteSpace(sPinState))
                                                    {
                                                        int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                        string sStateName = objBLGen.GetStatename(iStateTempValue);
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
                                        }
                                    }
                                }

                                // Each entry of the invoice is overwritten from the first
                                // e-invoice record. All item lines end with the same address,
                                // GSTIN and name.
                                foreach (EWayBillExcelJSON rItem in lstInvEWayBillData)
                                {
                                    int tempValue = 0;
                                    // A non-blank shipping state value replaces sState and is
                                    // turned into a TIN for iShipToState. sState now holds this
                                    // value as given, not the name looked up from the code
                                    // earlier, and that value is what later goes into
                                    // ActualCustState.
                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingStcd))
                                    {
                                        tempValue = 0;
                                        sState = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingStcd);
                                        if (!string.IsNullOrWhiteSpace(sState))
                                        {
                                            rItem.iShipToState = objBLGen.GetStateTINFromName(sState);
                                        }
                                    }
                                    // Likewise, a non-blank dispatch state value replaces
                                    // sTempState and sets iDispatchFromState through
                                    // GetStateTINFromName.
                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchStcd))
                                    {
                                        tempValue = 0;
                                        sTempState = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchStcd);
                                        if (!string.IsNullOrWhiteSpace(sTempState))
                                        {
                                            rItem.iDispatchFromState = objBLGen.GetStateTINFromName(sTempState);
                                        }
                                    }

                                    // There are three address sources. A linked shipping master
                                    // whose name is "NA" uses the Buyer fields. Any other case
                                    // under this preference uses the BuyerShipping fields. When
                                    // the preference is off, the Buyer fields are used.
                                    if (objPref.iShippingDetails == 2 || (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > -1))   // 2-all voucher, 1-selected voucher
                                    {
                                        bool IsNA = false;
                                        tempValue = 0;
                                        // The master table name comes from the preference's master
                                        // id. If it is blank, or the linked id does not parse or
                                        // is not positive, IsNA stays false and the BuyerShipping
                                        // branch is used.
                                        string sShipName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sErrorMsg);
                                        if (!string.IsNullOrWhiteSpace(sShipName))
                                        {
                                            int BuyerShippingMasterId = 0;
                                            // A missing or non-numeric BuyerShippingMasterId
                                            // counts as 0, meaning no linked master.
                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingMasterId) && int.TryParse(lstEInvoiceEWayBillData[0].BuyerShippingMasterId, out tempValue)) { BuyerShippingMasterId = tempValue; }
                                            if (BuyerShippingMasterId > 0)
                                            {
                                                string sMasterName = objBLGen.GetMasterName(iCompId, sShipName, BuyerShippingMasterId, ref sErrorMsg);
                                                if (sMasterName == "NA") { IsNA = true; }
                                            }
                                        }

                                        if (IsNA)
                                        {
                                            // A "URP" GSTIN is never replaced. Any other GSTIN is
                                            // replaced by the buyer GSTIN, or by an empty string
                                            // if that is blank.
                                            if (rItem.CustGSTIN != "URP")
                                            {
                                                rItem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                            }
                                            // A blank trade name leaves the existing CustName
                                            // instead of clearing it. Address and city are cleared
                                            // to "" when blank.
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
                                            // This runs after the buyer copy, so for export
                                            // dispatch cases the shipping address, city and PIN
                                            // win. It also sets CustPIN even when
                                            // bIsCalledForPinState is true.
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
                                                // With preference 2 the buyer GSTIN is used.
                                                // Otherwise the shipping-master GSTIN is used only
                                                // if GSTIN validation is on and a value exists; if
                                                // not, the current GSTIN is kept.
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
                                            // GSTIN validation also decides whose trade name is
                                            // used: the shipping master's or the buyer's. A blank
                                            // name keeps the existing CustName.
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
                                            // Address lines and city come from the shipping-master
                                            // fields and are cleared when those are blank.
                                            rItem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr1;
                                            rItem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr2;
                                            rItem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingLoc;
                                            if (!bIsCalledForPinState)
                                            {
                                                rItem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingPin) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingPin;
                                            }
                                            // As in the NA branch, export dispatch cases end with
                                            // the shipping address and PIN.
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
                                        // With the preference off, the entry takes the buyer
                                        // details under the same "URP", blank-name and PIN rules
                                        // as the NA branch.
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

                                    // This runs after the preference branches, so for ship-to
                                    // types a non-blank shipping address line replaces whatever
                                    // they set. A blank one leaves it as it was. The ship-to city
                                    // and PIN are stored separately for the transport pass.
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
                                    // For dispatch types the supplier-side address lines
                                    // (PrefAddress) are replaced only when the dispatch values are
                                    // non-blank. The dispatch city and PIN are stored for the
                                    // transport pass.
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

                        // This runs for every entry of the invoice, even when no e-invoice record
                        // was found. The transport fields always come from the grid row, not from
                        // the stored entries.
                        foreach (EWayBillExcelJSON rItem in lstInvEWayBillData)
                        {
                            string sTransDate = string.Empty;
                            // A transport date of 0 or less falls back to the current date. Either
                            // way the text is written as dd/MM/yyyy with the invariant culture, so
                            // the format does not depend on the machine's regional settings.
                            if (item.iTransDate > 0)
                            {
                                sTransDate = Convert.ToDateTime(objDt.IntToDateTime(item.iTransDate)).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                sTransDate = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            rItem.VehicleNo = item.VehicleNo;
                            rItem.TransDocNo = item.TransDocNo;
                            rItem.TransDate = sTransDate;
                            rItem.EWayBillNo = item.EWayBillNo;
                            // The row's own code decides whether the actual-state fields are set.
                            // The city, PIN and state values are then taken from the first entry
                            // of the invoice.
                            if (rItem.TransactionTypeCode > 1)
                            {
                                if (lstInvEWayBillData.Count > 0)
                                {
                                    // Code 2: the customer city, PIN and actual state come from
                                    // the ship-to values. The supplier's actual state is its own
                                    // PrefStateCode and PrefStateName. If no ship-to type string
                                    // matched in the address pass, sShipToCity is blank and
                                    // CustCity is cleared.
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 2)
                                    {
                                        rItem.CustCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToCity) ? "" : lstInvEWayBillData[0].sShipToCity;
                                        rItem.CustPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sShipToPin) ? "" : lstInvEWayBillData[0].sShipToPin;
                                        rItem.ActualCustStateCode = lstInvEWayBillData[0].iShipToState;
                                        rItem.ActualCustState = sState;
                                        rItem.ActualPrefStateCode = rItem.PrefStateCode;
                                        rItem.ActualPrefStateName = rItem.PrefStateName;
                                    }
                                    // Code 3 mirrors code 2. The supplier side takes the
                                    // dispatch-from city, PIN and state, and the customer keeps
                                    // its own state, which may already come from the PIN lookup
                                    // above.
                                    if (lstInvEWayBillData[0].TransactionTypeCode == 3)
                                    {
                                        rItem.PrefCity = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromCity) ? "" : lstInvEWayBillData[0].sDispatchFromCity;
                                        rItem.PrefPIN = string.IsNullOrWhiteSpace(lstInvEWayBillData[0].sDispatchFromPin) ? "" : lstInvEWayBillData[0].sDispatchFromPin;
                                        rItem.ActualPrefStateCode = lstInvEWayBillData[0].iDispatchFromState;
                                        rItem.ActualPrefStateName = sTempState;
                                        rItem.ActualCustStateCode = rItem.CustStateCode;
                                        rItem.ActualCustState = rItem.CustState;
                                    }
                                    // Code 4 sets both sides: the ship-to values for the customer
                                    // and the dispatch-from values for the supplier.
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

                        // The invoice's entries are appended after those of earlier invoices. An
                        // invoice with no matching entries adds nothing.
                        AllEWayBillData = AllEWayBillData.Concat(lstInvEWayBillData).ToList();
                    }

                    // AllEWayBillData is empty only when no grid row matched any entry. That case
                    // is reported as already generated.
                    if (AllEWayBillData.Count > 0)
                    {
                        string sGetDataType = string.Empty;
                        string sSaveFilePath = string.Empty;
                        bool bGstWithLocalTax = false;
                        // The business layer turns the entries into JSON-ready rows. Through the
                        // ref arguments it also returns a message (sGetDataType), a path
                        // (sSaveFilePath) and the local-tax flag that the JSON step needs next.
                        List<EWayBillExcelJSON> lstJsonExcelData = objBLEWaybill.GenerateJSONandExcelData(AllEWayBillData, chkProductName.IsChecked.Value, true, ref sGetDataType, ref sSaveFilePath, ref bGstWithLocalTax, true);
                        // A non-empty path means the business layer wrote a log of problems, so
                        // that log is shown and no JSON is made. The log file name carries the
                        // current day as ddMMyyyy.
                        if (!string.IsNullOrWhiteSpace(sSaveFilePath))
                        {
                            string sFileName = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                            ShowErrorLog(sFileName, sSaveFilePath);
                        }
                        else if (lstJsonExcelData != null)
                        {
                            if (lstJsonExcelData.Count > 0)
                            {
                                //Generating Json and generate the eWaybill for that InvRef
                                string errMsg = string.Empty;
                                // An empty return means the JSON could not be built, and
                                // sGetDataType then holds the message shown to the user.
                                string sDataToAppend = objBLEWaybill.GenerateEWayBillJSON(iCompId, true, lstJsonExcelData, bGstWithLocalTax, chkProductName.IsChecked.Value, false, ref sGetDataType, ref errMsg, 0.00M, 0.00M);   //true->For Generate Json  //false-> by default
                                if (!string.IsNullOrWhiteSpace(sDataToAppend))
                                {
                                    // The output folder is EWaybill\JSON under the application's
                                    // base directory. Each level is created if it is missing.
                                    string sFilePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EWaybill";
                                    if (!Directory.Exists(sFilePath))
                                    {
                                        Directory.CreateDirectory(sFilePath);
                                    }
                                    sFilePath = sFilePath + "\\JSON";
                                    if (!Directory.Exists(sFilePath))
                                    {
                                        Directory.CreateDirectory(sFilePath);
                                    }
                                    // The name carries only the time as HHmmss, so two runs in the
                                    // same second give the same name. StreamWriter overwrites an
                                    // existing file of that name.
                                    string sFileName = ("eWaybill_" + DateTime.Now.ToString("HHmmss"));
                                    // A blank result means no usable file name could be made, and
                                    // sGetDataType carries the message shown in the else branch.
                                    sFileName = objBLGen.GetLegalFileName(sFileName, ref sGetDataType);
                                    if (!string.IsNullOrWhiteSpace(sFileName))
                                    {
                                        //Ref: https://stackoverflow.com/questions/11669337/c-sharp-write-to-file-from-string-and-add-new-line
                                        using (StreamWriter sr = new StreamWriter(sFilePath + "\\" + sFileName + ".json"))
                                        {
                                            sr.WriteLine(sDataToAppend);
                                        }
                                        // Message boxes are shown inside an OverrideCursor scope
                                        // set to the arrow cursor, so the user sees a normal
                                        // pointer while the box is open.
                                        using (new OverrideCursor(Cursors.Arrow))
                                        {
                                            FMessageBox.Show("JSON generated successfully(" + sFilePath + "\\" + sFileName + ".json).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        }
                                    }
                                    else
                                    {
                                        using (new OverrideCursor(Cursors.Arrow))
                                        {
                                            FMessageBox.Show(sGetDataType, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }
                                    }
                                }
                                else
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show(sGetDataType, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (objGSTEWayBill.iSendMsgType != 2) //because of auto send flow not need this msg
                        {
                            FMessageBox.Show("E-Way Bill already generated for selected Invoice's", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception path writes sErrMsg. Failures reported by the business layer
                // are shown in message boxes but are not returned to the caller.
                sErrMsg = ex.Message;
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion
    }
}

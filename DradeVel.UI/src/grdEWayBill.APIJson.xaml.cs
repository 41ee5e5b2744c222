/*
 * Turns the e-way bill grid's selected rows into the e-way bill JSON text, and switches ribbon
 * buttons when the e-way bill option changes. Ewaybill_JSON keeps only vouchers that have no e-way
 * bill number, or whose bill has a cancel date and a reason of 5 to 8. For each of those it takes
 * the matching rows from the lstEWayBillExcelJSONData field and resolves ship-to and dispatch
 * states, with a PIN-based state for exports. It then overlays buyer, shipping and dispatch
 * details from the _EInvoiceEWayBillData field as the objPref settings choose, and copies
 * transport details from the grid row. The combined rows pass through
 * objBLEWaybill.GenerateJSONandExcelData and then GenerateEWayBillOnlineJSON, whose text is
 * returned. rbnEWBAPI_CheckedChanged enables either the API button or the JSON and Print buttons,
 * then resets the Select column of the bulk grid.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Returns the JSON text for the grid rows in lstEWayBillGD, or an empty string when no
        /// voucher qualifies, when no prepared rows match, when the first step writes an error log,
        /// or when an exception is caught. Rows from lstEWayBillExcelJSONData are changed in place,
        /// so the form's prepared data carries these edits after the call. An empty lstEWayBillGD,
        /// or empty prepared data, skips all work and returns empty.
        /// </summary>
        private string Ewaybill_JSON(List<EWayBillExcelJSON> lstEWayBillGD)
        {
            // The result stays empty unless GenerateEWayBillOnlineJSON runs at the end; every
            // early exit returns this initial value.
            string sJsonString = string.Empty;
            string sErrMsg = string.Empty;

            try
            {
                // Collects the enriched prepared rows of every accepted voucher; it is both the
                // input to JSON generation and the record of vouchers already handled.
                List<EWayBillExcelJSON> lstEWayBillGDNew = new List<EWayBillExcelJSON>();
                if (lstEWayBillGD.Count > 0)
                {
                    if (lstEWayBillExcelJSONData.Count > 0)
                    {
                        sErrMsg = string.Empty;
                        foreach (EWayBillExcelJSON item in lstEWayBillGD)
                        {
                            // A voucher is keyed by VType plus InvNo, so a second grid row for a
                            // voucher whose rows are already collected is skipped and its rows are
                            // not added twice.
                            if (lstEWayBillGDNew.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).Count() == 0)
                            {
                                // A voucher with an existing e-way bill number is regenerated only
                                // when that bill has a cancel date and an EWBReason from 5 to 8
                                // inclusive; for example, reason 6 with a cancel date passes, and
                                // reason 4 does not.
                                bool bIsCancelled = false;
                                if (!string.IsNullOrWhiteSpace(item.EWayBillNo) && !string.IsNullOrWhiteSpace(item.EWBCancelDt))
                                {
                                    if (item.EWBReason >= 5 && item.EWBReason <= 8)
                                    {
                                        bIsCancelled = true;
                                    }
                                }
                                // Blank EWayBillNo means no bill exists yet; otherwise only the
                                // cancelled case from above gets through.
                                if (string.IsNullOrWhiteSpace(item.EWayBillNo) || bIsCancelled)
                                {
                                    // bIsExports and bIsShippingSelected choose which address
                                    // overlays apply later. The third flag stops buyer PIN values
                                    // from replacing a PIN that was already used to pick the
                                    // export state.
                                    bool bIsExports = false, bIsShippingSelected = false, bIsTypeFromBillToShipToCombinedWith2and3 = false;
                                    List<EWayBillExcelJSON> lstEWayBillExcelJSONDataNew = new List<EWayBillExcelJSON>();
                                    // Every prepared row for this voucher; all edits below apply
                                    // to these shared objects, and they are what gets appended at
                                    // the end.
                                    lstEWayBillExcelJSONDataNew = lstEWayBillExcelJSONData.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                    // toSateName and fromSateName are filled here or by the
                                    // e-invoice overlay below, and they become ActualCustState and
                                    // ActualPrefStateName when a transaction type code is 2, 3 or
                                    // 4.
                                    string toSateName = string.Empty;
                                    string fromSateName = string.Empty;
                                    if (lstEWayBillExcelJSONDataNew.Count > 0)
                                    {
                                        // Only the first row's ship-to and dispatch state values
                                        // are converted, because later steps read every state and
                                        // city from row [0]. The codes are run through
                                        // GetPlaceOfSupplyTIN and then given names from
                                        // GetPlaceOfSupplyCodeName. A zero or negative state value
                                        // is left alone, and its name stays empty.
                                        if(lstEWayBillExcelJSONDataNew[0].TransactionTypeCode > 1)
                                        {
                                            if(lstEWayBillExcelJSONDataNew[0].iShipToState > 0)
                                            {
                                                sErrMsg = string.Empty;
                                                // sErrMsg is cleared before each lookup, but these
                                                // lookups' error text is not checked afterwards.
                                                lstEWayBillExcelJSONDataNew[0].iShipToState = objBLGen.GetPlaceOfSupplyTIN(lstEWayBillExcelJSONDataNew[0].iShipToState, ref sErrMsg);
                                                toSateName = objBLGen.GetPlaceOfSupplyCodeName(lstEWayBillExcelJSONDataNew[0].iShipToState, ref sErrMsg);
                                            }
                                            if (lstEWayBillExcelJSONDataNew[0].iDispatchFromState > 0)
                                            {
                                                sErrMsg = string.Empty;
                                                lstEWayBillExcelJSONDataNew[0].iDispatchFromState = objBLGen.GetPlaceOfSupplyTIN(lstEWayBillExcelJSONDataNew[0].iDispatchFromState, ref sErrMsg);
                                                fromSateName = objBLGen.GetPlaceOfSupplyCodeName(lstEWayBillExcelJSONDataNew[0].iDispatchFromState, ref sErrMsg);
                                            }
                                        }
                                    }
                                    // Index 0 is read only when the filtered list has rows, so a
                                    // voucher with no prepared rows is not treated as an export.
                                    if (lstEWayBillExcelJSONDataNew.Count > 0 && lstEWayBillExcelJSONDataNew[0].sBType == "EXP")
                                    {
                                        bIsExports = true;
                                        // For an export with transaction type code 1 or 3, the
                                        // customer state is taken from the customer PIN instead of
                                        // the stored state.
                                        if(lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 1 || lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 3)
                                        {
                                            string sPinCodeOld = lstEWayBillExcelJSONDataNew[0].CustPIN;
                                            int iPinCode = 0;
                                            // A PIN that does not parse leaves iPinCode at 0, so
                                            // that case goes down the lookup branch below with 0.
                                            if (int.TryParse(sPinCodeOld, out iPinCode)) { };
                                            string sPinState = string.Empty;
                                            // The PIN 999999 maps directly to state code 99 and
                                            // its name. Any other PIN is looked up as state name,
                                            // then TIN, then the canonical name. If the first
                                            // lookup returns blank, the rows keep their existing
                                            // state.
                                            if (iPinCode != 999999)
                                            {
                                                BLPreferences objBL = new BLPreferences();
                                                sPinState = objBLGen.GetState_fromPin(iPinCode);
                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                {
                                                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                    // The state is written onto every prepared row of
                                                    // the voucher, so all line items carry the same
                                                    // customer state.
                                                    lstEWayBillExcelJSONDataNew.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                                                }
                                            }
                                            else
                                            {
                                                sPinState = objBLGen.GetStatename(99);
                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                {
                                                    lstEWayBillExcelJSONDataNew.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });
                                                }
                                            }
                                            // Set whether or not a state was found, so the
                                            // overlays below never overwrite CustPIN with a buyer
                                            // or buyer-shipping PIN for this voucher; only the
                                            // shipping overlay may still replace it.
                                            bIsTypeFromBillToShipToCombinedWith2and3 = true;
                                        }

                                    }

                                    List<EInvoiceEWayBillData> lstEInvoiceEWayBillData = new List<EInvoiceEWayBillData>();
                                    // Keeps only the e-invoice record for this voucher; when the
                                    // field is null or empty, the whole overlay block below is
                                    // skipped.
                                    if (_EInvoiceEWayBillData != null && _EInvoiceEWayBillData.Count > 0)
                                    {
                                        lstEInvoiceEWayBillData = _EInvoiceEWayBillData.Where(x => x.VoucherType == item.VType && x.VoucherNo == item.InvNo).ToList();
                                    }

                                    // All overlay values come from the first matching e-invoice
                                    // record, even when several match.
                                    if (lstEInvoiceEWayBillData.Count > 0)
                                    {
                                        if (bIsExports)
                                        {
                                            sErrMsg = string.Empty;
                                            int iTransactionType = 0;
                                            // An export type that is blank or does not parse
                                            // leaves iTransactionType at 0. Zero is then accepted
                                            // by the check below, just like 1; for example, "2"
                                            // parses to 2 and turns the shipping overlay off.
                                            string sExp = objBLGen.GetExportTypeValue(item.VType, item.InvNo, ref sErrMsg);
                                            if (int.TryParse(sExp, out iTransactionType)) { }
                                            // Any non-blank ExportPort, together with type code 1
                                            // or 3 and an export type of 0 or 1, turns on the
                                            // shipping-address overlay and a customer state based
                                            // on the shipping PIN.
                                            string sOtherCountryCode = lstEInvoiceEWayBillData[0].ExportPort;
                                            if ((lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 1 || lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 3))
                                            {
                                                if (!string.IsNullOrWhiteSpace(sOtherCountryCode) && (iTransactionType == 0 || iTransactionType == 1))
                                                {
                                                    bIsShippingSelected = true;
                                                    string sPlaceOfConsigneePINCode = string.Empty;
                                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin))
                                                    {
                                                        // Spaces are removed before parsing, so a PIN typed
                                                        // as "400 001" parses as 400001; a blank shipping
                                                        // PIN stays empty and parses to 0.
                                                        sPlaceOfConsigneePINCode = lstEInvoiceEWayBillData[0].ShippingPin.Replace(" ", "");
                                                    }
                                                    int iPinCode = 0;
                                                    if (int.TryParse(sPlaceOfConsigneePINCode, out iPinCode)) { };
                                                    string sPinState = string.Empty;
                                                    // Same 999999 to state code 99 rule as above,
                                                    // applied to the shipping PIN. It replaces any state
                                                    // already set from the customer PIN.
                                                    if (iPinCode != 999999)
                                                    {
                                                        BLPreferences objBL = new BLPreferences();
                                                        sPinState = objBLGen.GetState_fromPin(iPinCode);
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                            string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                            lstEWayBillExcelJSONDataNew.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sPinState = objBLGen.GetStatename(99);
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            lstEWayBillExcelJSONDataNew.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Applies the e-invoice overlay to each prepared row of
                                        // the voucher; the later per-row pass reads row [0], so
                                        // the first row's values here decide the ship-to and
                                        // dispatch fields.
                                        foreach (var vchitem in lstEWayBillExcelJSONDataNew)
                                        {
                                            int iSateTIN = 0;
                                            // A non-blank ShippingStcd replaces both the row's
                                            // ship-to state code, through GetStateTINFromName, and
                                            // toSateName. This overrides the conversion done above
                                            // for row [0].
                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingStcd))
                                            {
                                                iSateTIN = 0;
                                                toSateName = Convert.ToString(lstEInvoiceEWayBillData[0].ShippingStcd);
                                                if (!string.IsNullOrWhiteSpace(toSateName))
                                                {
                                                    vchitem.iShipToState = objBLGen.GetStateTINFromName(toSateName);
                                                }
                                            }
                                            // The same replacement for the dispatch side, using
                                            // DispatchStcd for iDispatchFromState and
                                            // fromSateName.
                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchStcd))
                                            {
                                                iSateTIN = 0;
                                                fromSateName = Convert.ToString(lstEInvoiceEWayBillData[0].DispatchStcd);
                                                if (!string.IsNullOrWhiteSpace(fromSateName))
                                                {
                                                    vchitem.iDispatchFromState = objBLGen.GetStateTINFromName(fromSateName);
                                                }
                                            }

                                            // Shipping-master handling applies when
                                            // iShippingDetails is 2, or when it is 1 and
                                            // iShipAddIsASeperateMaster is -1 or higher; in any
                                            // other setting the plain buyer overlay in the else
                                            // branch is used.
                                            if (objPref.iShippingDetails == 2 || (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > -1))
                                            {
                                                bool bIsShippingmasterisNA = false;
                                                iSateTIN = 0;
                                                // Finds which master table holds the shipping
                                                // address. A blank table name, or a
                                                // BuyerShippingMasterId that is blank, not numeric
                                                // or not above zero, leaves the NA flag false and
                                                // uses the buyer-shipping fields.
                                                string sMasterTableSource = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sErrMsg);
                                                if (!string.IsNullOrWhiteSpace(sMasterTableSource))
                                                {
                                                    int iMasterId = 0;
                                                    // iSateTIN is reused only as the parse target here;
                                                    // iMasterId takes the value only when parsing
                                                    // succeeds.
                                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingMasterId) && int.TryParse(lstEInvoiceEWayBillData[0].BuyerShippingMasterId, out iSateTIN))
                                                    {
                                                        iMasterId = iSateTIN;
                                                    }
                                                    if (iMasterId > 0)
                                                    {
                                                        string sMasterName = objBLGen.GetMasterName(iCompId, sMasterTableSource, iMasterId, ref sErrMsg);
                                                        // A shipping master named exactly "NA" means the
                                                        // buyer's own GSTIN, name and address are used in
                                                        // place of the buyer-shipping fields.
                                                        if (sMasterName == "NA")
                                                        {
                                                            bIsShippingmasterisNA = true;
                                                        }
                                                    }
                                                }
                                                if (bIsShippingmasterisNA)
                                                {
                                                    // A row whose GSTIN is "URP" keeps it; any other row
                                                    // takes BuyerGstin, or an empty string if that is
                                                    // blank.
                                                    if (vchitem.CustGSTIN != "URP")
                                                    {
                                                        vchitem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                                    {
                                                        vchitem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                                    }

                                                    vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr1;
                                                    vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr2;
                                                    vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerLoc;
                                                    // CustPIN is replaced only when no export PIN state
                                                    // was set above, which keeps the PIN that the state
                                                    // came from.
                                                    if (!bIsTypeFromBillToShipToCombinedWith2and3)
                                                    {
                                                        vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerPin) ? "" : lstEInvoiceEWayBillData[0].BuyerPin;
                                                    }
                                                    // Runs last so the shipping address wins over the
                                                    // buyer address just written; CustPIN is taken from
                                                    // the shipping PIN even when the export flag is set.
                                                    if (bIsShippingSelected)
                                                    {
                                                        vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                        vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                        vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                                        vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                                    }
                                                }
                                                else
                                                {
                                                    // With a separate shipping master, the GSTIN comes
                                                    // from BuyerGstin when iShippingDetails is 2.
                                                    // Otherwise it comes from BuyerShippingGstin, and
                                                    // only when bShipMasterValidateGSTIN is on and that
                                                    // value is not blank.
                                                    if (vchitem.CustGSTIN != "URP")
                                                    {
                                                        if (objPref.iShippingDetails == 2)
                                                        {
                                                            vchitem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                                        }
                                                        else if (objPref.bShipMasterValidateGSTIN)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingGstin))
                                                            {
                                                                vchitem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingGstin;
                                                            }
                                                        }
                                                    }
                                                    // The name follows the same preference:
                                                    // BuyerShippingTrdNm when GSTIN validation is on,
                                                    // otherwise BuyerTrdNm; a blank source keeps the
                                                    // current name.
                                                    if (objPref.bShipMasterValidateGSTIN)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingTrdNm))
                                                        {
                                                            vchitem.CustName = lstEInvoiceEWayBillData[0].BuyerShippingTrdNm;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                                        {
                                                            vchitem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                                        }
                                                    }
                                                    // Address and city always come from the
                                                    // buyer-shipping fields in this branch, blanks
                                                    // becoming empty strings, and the shipping overlay
                                                    // below may still replace them.
                                                    vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr1;
                                                    vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingAddr2;
                                                    vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingLoc;
                                                    if (!bIsTypeFromBillToShipToCombinedWith2and3)
                                                    {
                                                        vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerShippingPin) ? "" : lstEInvoiceEWayBillData[0].BuyerShippingPin;
                                                    }
                                                    if (bIsShippingSelected)
                                                    {
                                                        vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                        vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                        vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                                        vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without any shipping-master setting, the buyer
                                                // fields from the e-invoice record are used, with
                                                // the same URP, PIN and shipping-overlay rules as
                                                // the NA case.
                                                if (vchitem.CustGSTIN != "URP")
                                                {
                                                    vchitem.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerGstin) ? "" : lstEInvoiceEWayBillData[0].BuyerGstin;
                                                }
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerTrdNm))
                                                {
                                                    vchitem.CustName = lstEInvoiceEWayBillData[0].BuyerTrdNm;
                                                }
                                                vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr1) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr1;
                                                vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerAddr2) ? "" : lstEInvoiceEWayBillData[0].BuyerAddr2;
                                                vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerLoc) ? "" : lstEInvoiceEWayBillData[0].BuyerLoc;
                                                if (!bIsTypeFromBillToShipToCombinedWith2and3)
                                                {
                                                    vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].BuyerPin) ? "" : lstEInvoiceEWayBillData[0].BuyerPin;
                                                }
                                                if (bIsShippingSelected)
                                                {
                                                    vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                    vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                    vchitem.CustCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                                    vchitem.CustPIN = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                                }
                                            }

                                            // These string types set the ship-to city and PIN that
                                            // the per-row pass reads for type codes 2 and 4.
                                            // Addresses are replaced only by non-blank shipping
                                            // values, while city and PIN are always set, blank
                                            // becoming empty.
                                            if (vchitem.TransactionType == "Bill To-Ship To" || vchitem.TransactionType == "Combination of 2 and 3")
                                            {
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1))
                                                {
                                                    vchitem.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr1) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr1;
                                                }
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2))
                                                {
                                                    vchitem.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingAddr2) ? "" : lstEInvoiceEWayBillData[0].ShippingAddr2;
                                                }

                                                vchitem.sShipToCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingLoc) ? "" : lstEInvoiceEWayBillData[0].ShippingLoc;
                                                vchitem.sShipToPin = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].ShippingPin) ? "" : lstEInvoiceEWayBillData[0].ShippingPin;
                                            }
                                            // The dispatch-side counterpart fills PrefAddress
                                            // lines and the dispatch city and PIN that are read
                                            // for type codes 3 and 4.
                                            if (vchitem.TransactionType == "Bill From-Ship From" || vchitem.TransactionType == "Combination of 2 and 3")
                                            {
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr1))
                                                {
                                                    vchitem.PrefAddress1 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr1) ? "" : lstEInvoiceEWayBillData[0].DispatchAddr1;
                                                }
                                                if (!string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr2))
                                                {
                                                    vchitem.PrefAddress2 = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchAddr2) ? "" : lstEInvoiceEWayBillData[0].DispatchAddr2;
                                                }
                                                vchitem.sDispatchFromCity = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchLoc) ? "" : lstEInvoiceEWayBillData[0].DispatchLoc;
                                                vchitem.sDispatchFromPin = string.IsNullOrWhiteSpace(lstEInvoiceEWayBillData[0].DispatchPin) ? "" : lstEInvoiceEWayBillData[0].DispatchPin;
                                            }
                                        }
                                    }

                                    // Runs for every voucher that passed the filter, with or
                                    // without e-invoice data, copying transport details from the
                                    // grid row onto each prepared row.
                                    foreach (EWayBillExcelJSON selectjsonitem in lstEWayBillExcelJSONDataNew)
                                    {
                                        string sTransDate = string.Empty;
                                        // TransDate is left empty when TransDocNo is the empty
                                        // string. Otherwise it is the stored transport date as
                                        // dd/MM/yyyy, or today's date when iTransDate is zero or
                                        // negative.
                                        if (item.TransDocNo != "")
                                        {
                                            if (item.iTransDate > 0)
                                            {
                                                // The integer date goes through objDt.IntToDateTime
                                                // and is formatted with the invariant culture, so
                                                // the separators stay slashes whatever the machine's
                                                // locale.
                                                sTransDate = Convert.ToDateTime(objDt.IntToDateTime(item.iTransDate)).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

                                            }
                                            else
                                            {
                                                sTransDate = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                                            }
                                        }
                                        // The grid row's vehicle number, document number and e-way
                                        // bill number overwrite the prepared values for every line
                                        // of the voucher.
                                        selectjsonitem.VehicleNo = item.VehicleNo;
                                        selectjsonitem.TransDocNo = item.TransDocNo;
                                        selectjsonitem.TransDate = sTransDate;
                                        selectjsonitem.EWayBillNo = item.EWayBillNo;
                                        // Only rows whose own type code is above 1 get
                                        // actual-state fields; the case is then chosen from row
                                        // [0]'s code, which is the row that every shared value
                                        // comes from.
                                        if (selectjsonitem.TransactionTypeCode > 1 && lstEWayBillExcelJSONDataNew.Count > 0)
                                        {
                                            // Code 2 takes the customer city, PIN and actual state
                                            // from the ship-to values, and copies the supplier's
                                            // state into its actual-state fields unchanged.
                                            if (lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 2)
                                            {
                                                selectjsonitem.CustCity = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sShipToCity) ? "" : lstEWayBillExcelJSONDataNew[0].sShipToCity;
                                                selectjsonitem.CustPIN = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sShipToPin) ? "" : lstEWayBillExcelJSONDataNew[0].sShipToPin;
                                                selectjsonitem.ActualCustStateCode = lstEWayBillExcelJSONDataNew[0].iShipToState;
                                                selectjsonitem.ActualCustState = toSateName;
                                                selectjsonitem.ActualPrefStateCode = selectjsonitem.PrefStateCode;
                                                selectjsonitem.ActualPrefStateName = selectjsonitem.PrefStateName;
                                            }
                                            // Code 3 takes the supplier city, PIN and actual state
                                            // from the dispatch values, and keeps the customer
                                            // state as its actual state.
                                            if (lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 3)
                                            {
                                                selectjsonitem.PrefCity = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sDispatchFromCity) ? "" : lstEWayBillExcelJSONDataNew[0].sDispatchFromCity;
                                                selectjsonitem.PrefPIN = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sDispatchFromPin) ? "" : lstEWayBillExcelJSONDataNew[0].sDispatchFromPin;
                                                selectjsonitem.ActualPrefStateCode = lstEWayBillExcelJSONDataNew[0].iDispatchFromState;
                                                selectjsonitem.ActualPrefStateName = fromSateName;
                                                selectjsonitem.ActualCustStateCode = selectjsonitem.CustStateCode;
                                                selectjsonitem.ActualCustState = selectjsonitem.CustState;
                                            }
                                            // Code 4 applies both the ship-to and the dispatch
                                            // replacements. Its actual-state pair is not copied
                                            // from the stored states as in codes 2 and 3.
                                            if (lstEWayBillExcelJSONDataNew[0].TransactionTypeCode == 4)
                                            {
                                                selectjsonitem.CustCity = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sShipToCity) ? "" : lstEWayBillExcelJSONDataNew[0].sShipToCity;
                                                selectjsonitem.CustPIN = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sShipToPin) ? "" : lstEWayBillExcelJSONDataNew[0].sShipToPin;
                                                selectjsonitem.ActualCustStateCode = lstEWayBillExcelJSONDataNew[0].iShipToState;
                                                selectjsonitem.ActualCustState = toSateName;
                                                selectjsonitem.PrefCity = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sDispatchFromCity) ? "" : lstEWayBillExcelJSONDataNew[0].sDispatchFromCity;
                                                selectjsonitem.PrefPIN = string.IsNullOrWhiteSpace(lstEWayBillExcelJSONDataNew[0].sDispatchFromPin) ? "" : lstEWayBillExcelJSONDataNew[0].sDispatchFromPin;
                                                selectjsonitem.ActualPrefStateCode = lstEWayBillExcelJSONDataNew[0].iDispatchFromState;
                                                selectjsonitem.ActualPrefStateName = fromSateName;
                                            }
                                        }
                                    }
                                    // Appending here also makes the duplicate check at the loop
                                    // top see this voucher.
                                    lstEWayBillGDNew = lstEWayBillGDNew.Concat(lstEWayBillExcelJSONDataNew).ToList();
                                }
                            }
                        }
                        // If no voucher qualified, nothing is generated and the empty result is
                        // returned without a message.
                        if (lstEWayBillGDNew.Count > 0)
                        {
                            string sErrLogfilename = string.Empty;
                            bool bIsToTally = false;
                            bool bisJson = true;
                            // The first business call validates and shapes the rows. It fills
                            // sErrMsg and an error-log file name, and sets the flag that must be
                            // passed to the second call.
                            List<EWayBillExcelJSON> lstEWayBill = objBLEWaybill.GenerateJSONandExcelData(lstEWayBillGDNew, chkProductName.IsChecked.Value, true, ref sErrMsg,
                                                                            ref sErrLogfilename, ref bIsToTally, bisJson);
                            // A non-empty error-log name from the first step shows that log under
                            // a per-day client file name, and no JSON is produced.
                            if (!string.IsNullOrWhiteSpace(sErrLogfilename))
                            {
                                // The client log name ends in ddMMyyyy plus ".log", so each day
                                // has its own name.
                                string sClientErrLogFileName = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                ShowErrorLog(sClientErrLogFileName, sErrLogfilename);
                            }
                            else if (lstEWayBill != null)
                            {
                                if (lstEWayBill.Count > 0)
                                {
                                    string fileName = "";
                                    // Uses the rows returned by the first step, not
                                    // lstEWayBillGDNew, together with that step's flag and the
                                    // same product-name checkbox value.
                                    sJsonString = objBLEWaybill.GenerateEWayBillOnlineJSON(iCompId, true, lstEWayBill, bIsToTally, chkProductName.IsChecked.Value, true, ref sErrMsg, ref fileName,
                                        true, 0.00m, 0.00m);
                                    // A blank JSON result is reported with whatever error text the
                                    // call left in sErrMsg, under an arrow cursor.
                                    if (string.IsNullOrWhiteSpace(sJsonString))
                                    {
                                        using (new OverrideCursor(Cursors.Arrow))
                                        {
                                            FMessageBox.Show(sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // The exception is only written to the log file with a timestamp and the
                    // method name, and the caller gets whatever JSON text was built before the
                    // failure.
                    global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] : Ewaybill_JSON -  " + ex.Message);
                }
            }
            return sJsonString;
        }

        /// <summary>
        /// Handles the e-way bill option radio buttons: the rbNone option allows JSON and Print but
        /// not the API button, and every other option allows only the API button.
        /// </summary>
        private void rbnEWBAPI_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The handler reads the sender's Name, so it only works for RadioButton senders whose
            // names match the ones checked here.
            string sCurrentOptionName = (sender as RadioButton).Name;
            if (sCurrentOptionName == "rbNone")
            {
                RBTabeWayBill.DisableButton("btnEWBAPI");
                RBTabeWayBill.EnableButton("btnJSON");
                RBTabeWayBill.EnableButton("btnPrint");
            }
            else
            {
                RBTabeWayBill.EnableButton("btnEWBAPI");
                RBTabeWayBill.DisableButton("btnJSON");
                RBTabeWayBill.DisableButton("btnPrint");
            }

            // The grid field can be null when the handler fires before the grid exists, so the
            // reset of its Select column is skipped then.
            if (fgBulkEWayBill != null)
            {
                ResetFGridCheckBoxCheckedRows("Select", fgBulkEWayBill);
            }
        }
    }
}

/*
 * Exports the e-way bill shown in the popup to a JSON file after the user confirms. When no e-way
 * bill number has been entered, the handler loads the bill rows through the preferences business
 * layer and converts them to EWayBillExcelJSON objects. It then overwrites consignor and consignee
 * PINs, cities, states and addresses from three sources: objEWBHeader, the first entry of
 * lstTransactionType and, when bEWBValuesFromEINVPopup is set, the first entry of
 * _EInvoiceEWayBillDataPopup. The adjusted list goes to objBLEWaybill, which returns either
 * messages for ShowErrorLog or rows that become JSON text written under the application's
 * EWaybill\JSON folder. When a number is present, btnOk_Click handles the click instead.
 */
#region .NET framework default namespaces
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
#endregion

#region Focus namespaces

using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System.IO;
using System.Windows.Interop;
using System.Windows.Shell;

#endregion Focus namespaces

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEwayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FControls.FPopupWindow
    {
        #region Class extern functions

        #endregion Class extern functions

        #region Class public variable declarations

        #endregion Class public variable declarations

        #region

        #endregion

        #region Class public function definitions



        #endregion Class public function definitions

        #region Event handler definitions
 
        /// <summary>
        /// The result reaches the user only through a message box, the log view or the written
        /// file. The handler reads popup state shared with the other partial files, such as
        /// objEWBHeader, objPref, iTransactionType, lstTransactionType and sError.
        /// </summary>
        private void btnJSON_Click(object sender, RoutedEventArgs e)
        {
            // The handler treats a SelectedOption of 0 as the go-ahead, which pairs with "OK"
            // being the first option added. Any other value, including Cancel, ends the handler
            // with nothing exported, so keep "OK" first if the options are reordered.
            FDtlsMessgebox objmgb = new FDtlsMessgebox();
            objmgb.AddOption("OK", "It will export data to the JSON");
            objmgb.AddOption("Cancel", "It will return to screen");
            objmgb.Show("DradeVel", "Do you want to export data to the JSON?", " Else Select Cancel", false, true);

            int ret = objmgb.SelectedOption;
            if (ret == 0)
            {
                // The wait cursor stays for the whole export. Each message box below nests an
                // Arrow override so the pointer looks normal while the box is open, and the wait
                // cursor returns when that inner using block is disposed.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Trim makes a whitespace-only number count as empty. Only then is a fresh
                    // JSON built here; any entered number sends the click to btnOk_Click at the
                    // end instead.
                    if (string.IsNullOrEmpty(ftxtEWaybillNo.Text.Trim()))
                    {
                        // no need to append '24',since EWAY NO will not come.here it will go previous way. 
                        DataTable dt = objBLPref.GetEWayBillExcelJSONData(iCompId, true, objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, objEWBHeader.BusinessType, objPref, 0, 0, "", "", ref sError, _EWayBillCred.iExpImpPointPIN, false, false, iShipAddIsASeperateMaster, 0, false);

                        // When the table has no rows, the handler ends without a message. The
                        // edits under the next check touch only lst[0], while the later loop
                        // applies to every row.
                        if (dt.Rows.Count > 0)
                        {
                            // This flag is set only in the e-invoice branch. When it is true, the
                            // row loop does not copy a buyer PIN, so a shipping PIN already placed
                            // on the rows is kept.
                            bool bExpShpExist = false;
                            // This flag becomes true only for transaction types 1 and 3 that have
                            // an export port and an export type of 0 or 1. The row loop then
                            // replaces the customer address, city and PIN with the shipping
                            // values.
                            bool bBillToShipToDiff = false;
                            // The transaction-type overrides that follow change only the first
                            // element, so the first row read from the table carries the
                            // header-level consignor and consignee details.
                            List<EWayBillExcelJSON> lst = objBLGen.ConvertToList<EWayBillExcelJSON>(dt);

                            if (lst.Count > 0)
                            {
                                // For type 1, the consignor and consignee PINs come from the
                                // header. The export/import state replaces the consignee state
                                // only when both its code and its name are non-blank, and in that
                                // case ExpImpStateCode must hold an integer string for
                                // Convert.ToInt32.
                                if (iTransactionType == 1)
                                {
                                    lst[0].PrefPIN = objEWBHeader.PrefPIN;
                                    lst[0].CustPIN = objEWBHeader.PIN;
                                    if (!string.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                                    {
                                        lst[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                        lst[0].CustState = objEWBHeader.ExpImpState;
                                    }
                                }
                                else
                                {
                                    // These strings stay empty when the matching state id in
                                    // lstTransactionType is 0 or less. An empty ship-to state
                                    // leaves the actual customer state as read; types 3 and 4 pass
                                    // the dispatch-from state to Convert.ToInt32, which throws on
                                    // an empty string.
                                    string sShipToState = string.Empty;
                                    string sActualShipToState = string.Empty;
                                    string sDispatchFromState = string.Empty; string sActualDispatchFromState = string.Empty;
                                    // Any type above 1 reads the ship-to and dispatch-from values
                                    // from lstTransactionType[0], so that list needs at least one
                                    // entry whenever iTransactionType is 2 or more.
                                    if (iTransactionType > 1)
                                    {
                                        // Type 3 applies the same export/import state override as
                                        // type 1 before the ship-to and dispatch-from lookups.
                                        if (iTransactionType == 3)
                                        {
                                            if (!string.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                                            {
                                                lst[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                                lst[0].CustState = objEWBHeader.ExpImpState;
                                            }
                                        }
                                        // The numeric state id is kept as text for a later
                                        // Convert.ToInt32, and its name comes from
                                        // GetPlaceOfSupplyCodefromName. For example, an
                                        // iShipToState of 27 gives sShipToState "27" and later an
                                        // ActualCustStateCode of 27.
                                        if (lstTransactionType[0].iShipToState > 0)
                                        {
                                            sShipToState = Convert.ToString(lstTransactionType[0].iShipToState);
                                            // sError is cleared before each lookup so that text
                                            // left by an earlier call is not read as coming from
                                            // this one.
                                            sError = string.Empty;
                                            sActualShipToState = objBLGen.GetPlaceOfSupplyCodefromName(lstTransactionType[0].iShipToState, ref sError);
                                        }
                                        // The dispatch-from state is handled the same way as the
                                        // ship-to state and feeds the consignor's actual state for
                                        // types 3 and 4.
                                        if (lstTransactionType[0].iDispatchFromState > 0)
                                        {
                                            sDispatchFromState = Convert.ToString(lstTransactionType[0].iDispatchFromState);
                                            sError = string.Empty;
                                            sActualDispatchFromState = objBLGen.GetPlaceOfSupplyCodefromName(lstTransactionType[0].iDispatchFromState, ref sError);
                                        }

                                    }
                                    // For type 2, the ship-to city and PIN replace the
                                    // consignee's, and the ship-to state sets the consignee's
                                    // actual state when one was set. The consignor's actual state
                                    // is copied from its own state, so only the consignee side
                                    // moves.
                                    if (iTransactionType == 2)
                                    {
                                        lst[0].CustCity = lstTransactionType[0].sShipToCity;
                                        lst[0].CustPIN = lstTransactionType[0].sShipToPin;
                                        // If no ship-to state was set, the actual consignee state
                                        // keeps whatever the data table supplied.
                                        if (!string.IsNullOrEmpty(sShipToState))
                                        {
                                            lst[0].ActualCustStateCode = Convert.ToInt32(sShipToState);
                                            lst[0].ActualCustState = sActualShipToState;
                                        }

                                        // The actual consignor fields must be filled here because
                                        // the consignor side is unchanged for type 2.
                                        lst[0].ActualPrefStateCode = lst[0].PrefStateCode;
                                        lst[0].ActualPrefStateName = lst[0].PrefStateName;
                                    }
                                    // Type 3 mirrors type 2 on the other side. The consignee's
                                    // actual state equals its current state, which may be the
                                    // export/import state set above. The consignor city, PIN and
                                    // actual state come from the dispatch-from values.
                                    if (iTransactionType == 3)
                                    {
                                        lst[0].ActualCustStateCode = lst[0].CustStateCode;
                                        lst[0].ActualCustState = lst[0].CustState;
                                        lst[0].PrefCity = lstTransactionType[0].sDispatchFromCity;
                                        lst[0].PrefPIN = lstTransactionType[0].sDispatchFromPin;
                                        lst[0].ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                        lst[0].ActualPrefStateName = sActualDispatchFromState;
                                    }
                                    // Type 4 combines both: the consignee takes the ship-to values
                                    // and the consignor takes the dispatch-from values.
                                    if (iTransactionType == 4)
                                    {
                                        lst[0].CustCity = lstTransactionType[0].sShipToCity;
                                        lst[0].CustPIN = lstTransactionType[0].sShipToPin;
                                        if (!string.IsNullOrEmpty(sShipToState))
                                        {
                                            lst[0].ActualCustStateCode = Convert.ToInt32(sShipToState);
                                            lst[0].ActualCustState = sActualShipToState;
                                        }

                                        lst[0].PrefCity = lstTransactionType[0].sDispatchFromCity;
                                        lst[0].PrefPIN = lstTransactionType[0].sDispatchFromPin;
                                        lst[0].ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                        lst[0].ActualPrefStateName = sActualDispatchFromState;
                                    }
                                }
                                // Export shipping details and popup addresses are applied only
                                // when the values come from the e-invoice popup, and only the
                                // first popup entry is ever read.
                                if (bEWBValuesFromEINVPopup)
                                {
                                    // Both ExportPort and ShippingPin must be non-blank for the
                                    // export shipping overrides and for the PIN skip in the row
                                    // loop.
                                    bExpShpExist = !string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ExportPort) && !string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin);
                                    #region Exp address details start
                                    if (bExpShpExist)
                                    {
                                        #region Exp state code
                                        sError = string.Empty;
                                        int iExportType = 0;
                                        // BIZ is parsed into iExportType. A value that does not
                                        // parse leaves iExportType at 0, which the check below
                                        // accepts in the same way as 1.
                                        string BIZ = objBLGen.GetExportTypeValue(objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, ref sError);
                                        if (int.TryParse(BIZ, out iExportType))
                                        {
                                        }
                                        string PYDTLSPORT = _EInvoiceEWayBillDataPopup[0].ExportPort;
                                        #endregion Exp state code
                                        #region Exp Pin update
                                        // The export PIN and state overrides apply only to types 1
                                        // and 3, whose consignee side is not taken from
                                        // lstTransactionType.
                                        if (iTransactionType == 1 || iTransactionType == 3)
                                        {
                                            if (!string.IsNullOrWhiteSpace(PYDTLSPORT))
                                            {
                                                if (iExportType == 0 || iExportType == 1)
                                                {
                                                    // Setting this flag before the row loop is what
                                                    // makes that loop write the shipping address over
                                                    // the buyer address.
                                                    bBillToShipToDiff = true;
                                                    string sPin = string.Empty;
                                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin))
                                                    {
                                                        // Spaces are removed, so a PIN entered as "600 001"
                                                        // becomes "600001". The cleaned PIN is then written
                                                        // to every row, not just the first.
                                                        sPin = _EInvoiceEWayBillDataPopup[0].ShippingPin.Replace(" ", "");
                                                        lst.ForEach(x => { x.CustPIN = sPin; });
                                                    }
                                                    // If the cleaned PIN is not numeric, TryParse leaves
                                                    // iPin at 0, and 0 goes to the PIN lookup below.
                                                    int iPin = 0;
                                                    if (int.TryParse(sPin, out iPin))
                                                    {
                                                    }
                                                    string sPinState = string.Empty; ;
                                                    // A PIN of 999999 skips the lookup. State code 99,
                                                    // the name GetStatename returns for 99, and "99" as
                                                    // the place-of-supply code go onto every row
                                                    // instead.
                                                    if (iPin != 999999)
                                                    {
                                                        BLPreferences objBLPref = new BLPreferences();
                                                        // The state is resolved in three steps: a name from
                                                        // the PIN, a TIN from that name, then the name again
                                                        // from the TIN. CustStateCode and
                                                        // VouPlaceofSupplyCode both receive the TIN, the
                                                        // latter as text. A blank name from the PIN leaves
                                                        // every row's state as it was.
                                                        sPinState = objBLGen.GetState_fromPin(iPin);
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                            string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                            lst.ForEach(x =>
                                                            {
                                                                x.CustStateCode = iStateTempValue;
                                                                x.CustState = sStateName;
                                                                x.VouPlaceofSupplyCode = iStateTempValue.ToString();
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A blank name for 99 leaves the rows' state
                                                        // unchanged.
                                                        sPinState = objBLGen.GetStatename(99);
                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                        {
                                                            lst.ForEach(x =>
                                                            {
                                                                x.CustStateCode = 99;
                                                                x.CustState = sPinState;
                                                                x.VouPlaceofSupplyCode = "99";
                                                            });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        #endregion Exp Pin update
                                    }

                                    #endregion Exp shipping address details end 
                                }
                            }
                            // The order of writes inside this loop matters. Buyer fields are
                            // written first, the shipping address then overwrites them when
                            // bBillToShipToDiff is set, and for types 2 and 4 the shipping city
                            // and PIN overwrite again in the last section.
                            foreach (EWayBillExcelJSON obj in lst)
                            {
                                #region Bill from part 
                                // The header consignor GSTIN only fills in a blank one and never
                                // replaces a value that is already set.
                                if (!string.IsNullOrEmpty(objEWBHeader.PrefGSTIN))
                                {
                                    if (string.IsNullOrWhiteSpace(obj.PrefGSTIN))
                                    {
                                        obj.PrefGSTIN = objEWBHeader.PrefGSTIN;
                                    }
                                }
                                #endregion Bill from part 
                                #region Bill to & Ship to part 
                                // Without popup values, the rows keep the addresses as read and
                                // adjusted above, and only the consignor GSTIN fill-in applies.
                                if (bEWBValuesFromEINVPopup)
                                {
                                    // The shipping-master check runs when the preference uses a
                                    // ship address, or uses a ship master and names one with a
                                    // value of 0 or more. Any other setting falls to the plain
                                    // buyer-address branch at the else.
                                    if (objPref.iShippingDetails == (int)ShippingDetails.UseShipAddress || (objPref.iShippingDetails == (int)ShippingDetails.UseShipMaster && objPref.iShipAddIsASeperateMaster > -1))
                                    {
                                        #region Check the master available or not when editing the Voucher
                                        bool bCheckAvailable = false;
                                        int _masterId = 0;
                                        // An empty table name leaves bCheckAvailable false, so the
                                        // buyer shipping fields of the popup are used.
                                        string _tableName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sError);
                                        if (!string.IsNullOrWhiteSpace(_tableName))
                                        {
                                            int iMasterId = 0;
                                            // A missing or non-numeric BuyerShippingMasterId keeps
                                            // iMasterId at 0, which skips the name lookup and also
                                            // leaves the flag false.
                                            if (!string.IsNullOrEmpty(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId) && int.TryParse(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId, out _masterId))
                                            {
                                                iMasterId = _masterId;
                                            }
                                            if (iMasterId > 0)
                                            {
                                                // Only the exact string "NA" from GetMasterName for
                                                // the stored id sets the flag.
                                                string sName = objBLGen.GetMasterName(iCompId, _tableName, iMasterId, ref sError);
                                                if (sName == "NA")
                                                {
                                                    bCheckAvailable = true;
                                                }
                                            }
                                        }
                                        #endregion Check the master available or not when editing the Voucher
                                        // True selects the buyer address fields of the popup, and
                                        // false selects its buyer shipping fields.
                                        if (bCheckAvailable)
                                        {
                                            #region When Master deleted
                                            // A CustGSTIN of "URP" is left untouched. Any other
                                            // value is replaced by the popup BuyerGstin, or by an
                                            // empty string when that field is blank.
                                            if (obj.CustGSTIN != "URP")
                                            {
                                                obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                            }
                                            // The name changes only when the popup has one, unlike
                                            // the address fields, which become empty when the
                                            // popup value is blank.
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                            {
                                                obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                            }
                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                            obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;
                                            // With export shipping details present, the buyer PIN
                                            // is not copied, so the shipping PIN placed earlier
                                            // stays unless the next block writes it again.
                                            if (!bExpShpExist)
                                            {
                                                obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                            }
                                            // This block writes ShippingPin as stored in the
                                            // popup, spaces included, in place of the
                                            // space-stripped value set earlier.
                                            if (bBillToShipToDiff)
                                            {
                                                obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                                obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                                obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                                obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                            }
                                            #endregion When Master deleted
                                        }
                                        else
                                        {
                                            #region When Master exists
                                            // With UseShipAddress, the buyer GSTIN is used. With a
                                            // ship master, the shipping GSTIN replaces it only
                                            // when GSTIN validation is on and the popup has one;
                                            // otherwise CustGSTIN keeps the value read from the
                                            // table.
                                            if (obj.CustGSTIN != "URP")
                                            {
                                                if (objPref.iShippingDetails == (int)ShippingDetails.UseShipAddress)
                                                {
                                                    obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                                }
                                                else
                                                {
                                                    if (objPref.bShipMasterValidateGSTIN)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin))
                                                        {
                                                            obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingGstin;
                                                        }
                                                    }
                                                }
                                            }
                                            // The same validation flag decides whether the name
                                            // comes from the shipping trade name or the buyer
                                            // trade name. A blank source leaves the name as read.
                                            if (objPref.bShipMasterValidateGSTIN)
                                            {
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm))
                                                {
                                                    obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm;
                                                }
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                                {
                                                    obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                                }
                                            }
                                            // The address lines and city always come from the
                                            // buyer shipping fields in this branch, whatever the
                                            // GSTIN settings.
                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1;
                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2;
                                            obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingLoc;
                                            if (!bExpShpExist)
                                            {
                                                // The buyer shipping PIN is used only without export
                                                // shipping details, following the same rule as the
                                                // other branches.
                                                obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingPin;
                                            }
                                            // Export shipping data, when it applies, overrides the
                                            // ship-master address as well.
                                            if (bBillToShipToDiff)
                                            {
                                                obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                                obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                                obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                                obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;

                                            }
                                            #endregion When Master exists
                                        }
                                    }
                                    else
                                    {
                                        // This branch uses the same buyer-address rules as the
                                        // branch taken for a master that returns "NA".
                                        if (obj.CustGSTIN != "URP")
                                        {
                                            obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                        }
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                        {
                                            obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                        }
                                        obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                        obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                        obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;
                                        if (!bExpShpExist)
                                        {
                                            obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                        }
                                        // As in the other branches, the shipping address wins last
                                        // when export shipping applies.
                                        if (bBillToShipToDiff)
                                        {
                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                            obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                            obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                        }
                                    }
                                    #endregion Bill to & Ship to part 
                                    #region Dispatched from & Ship from part 
                                    // For types 2 and 4, the shipping address overrides the
                                    // consignee address even when bBillToShipToDiff is false. The
                                    // address lines change only when the popup has them, but the
                                    // city and PIN are always set and become empty when blank.
                                    if (iTransactionType == 2 || iTransactionType == 4)
                                    {
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1))
                                        {
                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                        }
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2))
                                        {
                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                        }
                                        obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                        obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                    }
                                    // For types 3 and 4, the popup dispatch address replaces the
                                    // consignor address on every row, following the same rule:
                                    // lines only when present, city and PIN always.
                                    if (iTransactionType == 3 || iTransactionType == 4)
                                    {
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1))
                                        {
                                            obj.PrefAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr1;
                                        }
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2))
                                        {
                                            obj.PrefAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr2;
                                        }
                                        obj.PrefCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchLoc) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchLoc;
                                        obj.PrefPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchPin) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchPin;
                                    }
                                    #endregion Dispatch from & Ship from part 
                                }
                            }

                            // GenerateJSONandExcelData can set sMessage, sError and bOnline, and
                            // bOnline is passed unchanged to GenerateEWayBillJSON.
                            string sMessage = string.Empty;
                            bool bOnline = false;
                            // This call receives the list with all the overrides above applied,
                            // together with the product-name choice and bValidateHSN.
                            List<EWayBillExcelJSON> lstEwayBill = objBLEWaybill.GenerateJSONandExcelData(lst, chkProductName.IsChecked.Value, false, ref sError, ref sMessage, ref bOnline, bValidateHSN);

                            // A non-empty sMessage takes precedence: the messages go to
                            // ShowErrorLog under a log name fixed per day by the ddMMyyyy format,
                            // and no JSON is written even if rows came back.
                            if (!string.IsNullOrEmpty(sMessage))
                            {
                                string sFileName = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                ShowErrorLog(sFileName, sMessage);
                            }
                            else if (lstEwayBill != null)
                            {
                                // A null or empty result ends the handler without any message.
                                if (lstEwayBill.Count > 0)
                                {
                                    string sJSONPath = string.Empty;
                                    // Blank text boxes count as 0; the values are read with the
                                    // invariant culture they are written with. sJSONPath is
                                    // filled here but not used below.
                                    string sJSON = objBLEWaybill.GenerateEWayBillJSON(iCompId, false, lstEwayBill, bOnline, chkProductName.IsChecked.Value, false, ref sError, ref sJSONPath, string.IsNullOrWhiteSpace(ftxtOtherCharges.Text) ? 0 : Convert.ToDecimal(ftxtOtherCharges.Text, System.Globalization.CultureInfo.InvariantCulture), string.IsNullOrWhiteSpace(ftxtCessNonAdvolValue.Text) ? 0 : Convert.ToDecimal(ftxtCessNonAdvolValue.Text, System.Globalization.CultureInfo.InvariantCulture));
                                    // An empty JSON string shows whatever sError holds instead.
                                    if (!string.IsNullOrEmpty(sJSON))
                                    {
                                        // The EWaybill folder is created under the application's
                                        // base directory, then the JSON subfolder inside it. Both
                                        // are skipped when they already exist.
                                        string folderPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EWaybill";
                                        if (!System.IO.Directory.Exists(folderPath))
                                        {
                                            System.IO.Directory.CreateDirectory(folderPath);
                                        }
                                        folderPath = folderPath + "\\JSON";
                                        if (!System.IO.Directory.Exists(folderPath))
                                        {
                                            System.IO.Directory.CreateDirectory(folderPath);
                                        }

                                        // The name joins the document number with the time to the
                                        // second. Two exports of one document within the same
                                        // second give the same name, and the StreamWriter replaces
                                        // the earlier file.
                                        string sFileName = "eWaybill_" + objEWBHeader.DocumentNo + "_" + DateTime.Now.ToString("HHmmss");
                                        // GetLegalFileName returning an empty name is treated as
                                        // failure, and its sError is shown.
                                        sFileName = objBLGen.GetLegalFileName(sFileName, ref sError);
                                        if (!string.IsNullOrEmpty(sFileName))
                                        {
                                            // StreamWriter opens the path for overwrite with its
                                            // default encoding, and WriteLine adds a line break
                                            // after the JSON text.
                                            using (StreamWriter outputFile = new StreamWriter(folderPath + "\\" + sFileName + ".json"))
                                            {
                                                outputFile.WriteLine(sJSON);
                                            }
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                // The success message includes the full path of the
                                                // written file.
                                                FMessageBox.Show(("JSON generated successfully(" + folderPath + "\\" + sFileName + ".json)."), "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                        }
                                        else
                                        {
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                // This is reached when GetLegalFileName returned no
                                                // name.
                                                FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (new OverrideCursor(Cursors.Arrow))
                                        {
                                            FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                };
                            };
                        };
                    }
                    else
                    {
                        // With an e-way bill number present, no JSON is built here. The same
                        // sender and arguments go to btnOk_Click, still under the wait cursor.
                        btnOk_Click(sender, e);
                    }
                }
            }
        }
        #endregion Event handler definitions

        #region Class private Functions
        #endregion Class private Functions

        #region Other Functions
        #endregion OTher Functions
    }
}

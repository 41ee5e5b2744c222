/*
 * Builds and checks the e-Way Bill JSON for the voucher open in the popup. Ewaybill_JSON reads the
 * voucher rows from the database as EWayBillExcelJSON objects. It then overlays state, city, PIN
 * and address values from objEWBHeader, from the first entry of lstTransactionType and, when
 * bEWBValuesFromEINVPopup is set, from the first entry of _EInvoiceEWayBillDataPopup. It passes
 * the rows to objBLEWaybill to build the JSON and saves a copy under the application folder.
 * CheckValidJSonData checks rows on its own, collecting missing and over-long fields into one log,
 * and BindeTransTypes fills the transaction-type combo box and the header's display name. Shared
 * state sits in fields of the partial class such as objEWBHeader, objPref, sError and
 * iTransactionType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Focus.Common.DataStructs;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Windows.Input;
using Focus.Transactions.UI;
using Focus.Masters.UI;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Focus.TranSettings.DataStructs;
using Focus.Conn;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using static System.Windows.Window;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        /// <summary>
        /// Loads the transaction-type list, copies the name whose ID matches
        /// objEWBHeader.eTransType into seTransType, then binds the combo box so SelectedValue is
        /// the ID and the shown text is the Name. Indexing [0] on the filtered list throws when no
        /// entry has that ID; the catch then runs and the binding lines are skipped, leaving the
        /// combo box unbound. An empty list skips the name lookup and still binds.
        /// </summary>
        public void BindeTransTypes()
        {
            try
            {
                // sError is a shared field passed by ref, so clearing it first means any text
                // after the call comes from this lookup only.
                sError = string.Empty;
                List<IdNamePair> eTransLst = objBLPref.GetEWayBillETransType(ref sError);
                if (eTransLst.Count > 0)
                {
                    objEWBHeader.seTransType = eTransLst.Where(x => x.ID == objEWBHeader.eTransType).ToList()[0].Name;
                }
                fcboeTransType.ItemsSource = eTransLst;
                fcboeTransType.SelectedValuePath = "ID";
                fcboeTransType.DisplayMemberPath = "Name";
            }
            catch (Exception ex)
            {
                // The error is written to Almeno8GSTUI.log with a timestamp and shown in a message
                // box; nothing is rethrown.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindBusinessTypes : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns false and shows a log when any row has a missing or over-long field, and true
        /// otherwise. Each row adds to two lists: names of missing fields and complete over-length
        /// or invalid messages. After all rows both lists are de-duplicated and joined, missing
        /// fields first. bPurchase only decides whether the Cust fields are reported as "From" or
        /// "To".
        /// </summary>
        private bool CheckValidJSonData(List<EWayBillExcelJSON> lstJSTemp, bool bPurchase)
        {
            try
            {
                List<string> lstMandatoryValue = new List<string>();
                List<string> lstLengthValue = new List<string>();
                foreach (var obj in lstJSTemp)
                {
                    // Most text fields use if/else-if, so a blank value gets only the mandatory
                    // entry and the length check runs only on a present value; for example a
                    // SupplyTypeAbbr of "OUTWARD1" (8 characters) adds the length message.
                    if (string.IsNullOrWhiteSpace(obj.SupplyTypeAbbr)) { lstMandatoryValue.Add("Supply Type"); }
                    else if (obj.SupplyTypeAbbr.Length > 7) { lstLengthValue.Add("Supply Type length must not exceeds 7."); }
                    // A SubTypeCode of 0 passes; only negative codes count as missing.
                    if (obj.SubTypeCode < 0) { lstMandatoryValue.Add("Sub Type selection"); }

                    if (string.IsNullOrWhiteSpace(obj.DocTypeAbbr)) { lstMandatoryValue.Add("Doc Type"); }
                    else if (obj.DocTypeAbbr.Length > 10) { lstLengthValue.Add("Doc Type length must not exceeds 10."); }

                    if (string.IsNullOrWhiteSpace(obj.InvNo)) { lstMandatoryValue.Add("Doc No"); }
                    else if (obj.InvNo.Length > 20) { lstLengthValue.Add("Doc No length must not exceeds 20."); }

                    if (string.IsNullOrWhiteSpace(obj.InvDate)) { lstMandatoryValue.Add("Doc Date"); }
                    else if (obj.InvDate.Length > 10) { lstLengthValue.Add("Doc Date length must not exceeds 0."); }

                    string sFrom = "";
                    string sTo = "";
                    // For a purchase the customer side is the sender, so Cust fields are reported
                    // as "From" and Pref fields as "To". For any other voucher the labels swap, so
                    // a blank CustGSTIN on a sale reads "To Gstin is mandatory.".
                    if (bPurchase)
                    {
                        sFrom = "From";
                        sTo = "To";
                    }
                    else
                    {
                        sFrom = "To";
                        sTo = "From";
                    }

                    // The customer name has only an upper limit of 50 characters; a blank name is
                    // not reported.
                    if (obj.CustName.Length > 50) { lstLengthValue.Add(sFrom + "TrdName length must not exceeds 50."); }

                    // The literal "URP" is accepted without the objBE.IsValidGSTIN format check;
                    // any other non-blank value that fails that check goes into the length list as
                    // invalid.
                    if (string.IsNullOrWhiteSpace(obj.CustGSTIN)) { lstMandatoryValue.Add(sFrom + " Gstin"); }
                    else if (obj.CustGSTIN != "URP" && !objBE.IsValidGSTIN(obj.CustGSTIN)) { lstLengthValue.Add(sFrom + " Gstin is invalid."); }

                    if (obj.CustAddress1.Length > 100) { lstLengthValue.Add(sFrom + " Address1 length must not exceeds 100."); }

                    if (obj.CustAddress2.Length > 100) { lstLengthValue.Add(sFrom + " Address2 length must not exceeds 100."); }

                    if (obj.CustCity.Length > 100) { lstLengthValue.Add(sFrom + " Place length must not exceeds 100."); }

                    // The PIN checks are two separate ifs, not if/else-if, so they are
                    // independent: "4000011" (7 characters) adds only the length message, a blank
                    // PIN only the mandatory one.
                    if (string.IsNullOrWhiteSpace(obj.CustPIN)) { lstMandatoryValue.Add(sFrom + " Pincode"); }

                    if (obj.CustPIN.Length > 6) { lstLengthValue.Add(sFrom + " Pincode length must not exceeds 6."); }

                    // State codes of 0 or less count as not selected, unlike SubTypeCode where 0
                    // is allowed.
                    if (obj.CustStateCode <= 0) { lstMandatoryValue.Add(sFrom + " State Code selection"); }

                    // The Pref side repeats the Cust checks with the opposite label, including the
                    // "URP" exemption.
                    if (string.IsNullOrWhiteSpace(obj.PrefGSTIN)) { lstMandatoryValue.Add(sTo + " Gstin"); }
                    else if (obj.PrefGSTIN != "URP" && !objBE.IsValidGSTIN(obj.PrefGSTIN)) { lstLengthValue.Add(sTo + " Gstin is invalid."); }

                    if (obj.PrefAddress1.Length > 100) { lstLengthValue.Add(sTo + " Address1 length must not exceeds 100."); }

                    if (obj.PrefAddress2.Length > 100) { lstLengthValue.Add(sTo + " Address2 length must not exceeds 100."); }

                    if (obj.PrefCity.Length > 100) { lstLengthValue.Add(sTo + " Place length must not exceeds 100."); }

                    if (string.IsNullOrWhiteSpace(obj.PrefPIN)) { lstMandatoryValue.Add(sTo + " Pincode"); }

                    if (obj.PrefPIN.Length > 6) { lstLengthValue.Add(sTo + " Pincode length must not exceeds 6."); }

                    if (obj.PrefStateCode <= 0) { lstMandatoryValue.Add(sTo + " State Code selection"); }


                    // Product code and units only have upper limits; blank values pass.
                    if (obj.Product.Length > 50) { lstLengthValue.Add("Product Code length must not exceeds 50."); }

                    if (string.IsNullOrWhiteSpace(obj.HSN)) { lstMandatoryValue.Add("HSN"); }
                    else if (obj.HSN.Length > 8) { lstLengthValue.Add("HSN Code length must not exceeds 8."); }

                    if (obj.Units.Length > 50) { lstLengthValue.Add("Units length must not exceeds 50."); }


                    // Transport mode codes of 0 or less count as not selected.
                    if (obj.TransModeCode <= 0) { lstMandatoryValue.Add("Trans Mode selection"); }

                    // ApproxKM must be above 0 and its ToString form may be at most 5 characters:
                    // 99999 passes, while 123456 (six characters) adds the length message.
                    if (obj.ApproxKM <= 0) { lstMandatoryValue.Add("Approx KM"); }
                    else if (obj.ApproxKM.ToString().Length > 5) { lstLengthValue.Add("Approx KM length must not exceeds 5."); }

                    if (string.IsNullOrWhiteSpace(obj.TransName)) { lstMandatoryValue.Add("Trans Name"); }
                    else if (obj.TransName.Length > 25) { lstLengthValue.Add("TransName length must not exceeds 25."); }

                    if (string.IsNullOrWhiteSpace(obj.TransDocNo)) { lstMandatoryValue.Add("Trans DocNo"); }
                    else if (obj.TransDocNo.Length > 20) { lstLengthValue.Add("Trans DocNo length must not exceeds 20."); }

                    if (string.IsNullOrWhiteSpace(obj.TransDate)) { lstMandatoryValue.Add("Trans Date"); }
                    else if (obj.TransDate.Length > 10) { lstLengthValue.Add("Trans Date length must not exceeds 10."); }

                    // Only TransModeCode 1 needs vehicle details. At least one of VehicleNo or
                    // TransId must be non-blank, and each one present is length-checked on its
                    // own, so a 12-character VehicleNo with a valid TransId still adds the vehicle
                    // message. Other modes skip both fields.
                    if (obj.TransModeCode == 1)
                    {
                        if (string.IsNullOrWhiteSpace(obj.VehicleNo) && string.IsNullOrWhiteSpace(obj.TransId))
                        {
                            lstMandatoryValue.Add("Vehicle No/Trans Id");
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(obj.VehicleNo))
                            {
                                if (obj.VehicleNo.Length > 10) { lstLengthValue.Add("Vehicle No length must not exceeds 10."); }
                            }
                            if (!string.IsNullOrWhiteSpace(obj.TransId))
                            {
                                if (obj.TransId.Length > 15) { lstLengthValue.Add("Trans Id length must not exceeds 15."); }

                            }
                        }
                    }
                }

                string sJsonError = string.Empty;
                // Distinct collapses repeats from several rows, so three rows with a blank HSN
                // give a single "HSN is mandatory." line.
                lstMandatoryValue = lstMandatoryValue.Distinct().ToList();
                foreach (var obj in lstMandatoryValue)
                {
                    // Mandatory entries are bare field names and get " is mandatory." appended;
                    // the length entries below are already full sentences.
                    sJsonError += obj + " is mandatory." + Environment.NewLine;
                }

                lstLengthValue = lstLengthValue.Distinct().ToList();
                foreach (var obj in lstLengthValue)
                {
                    sJsonError += obj + Environment.NewLine;
                }

                // Any collected text at all is shown through ShowErrorLog under a name stamped
                // with the time HHmmss, and the method returns false.
                if (!string.IsNullOrEmpty(sJsonError))
                {
                    string sSubFileName = "EWaybillJSONValidation_" + DateTime.Now.ToString("HHmmss") + ".log";

                    ShowErrorLog(sSubFileName, sJsonError);

                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and shown, then control falls to the return true below,
                // so a row that throws during the checks does not make the result false.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] CheckValidJSonData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return true;
        }


        /// <summary>
        /// Returns the generated e-Way Bill JSON text, or an empty string whenever generation
        /// stops: no rows, an empty list, builder errors, no goods HSN, non-numeric charges, or an
        /// empty result from the JSON builder. On success a copy is also written to a file.
        /// </summary>
        private string Ewaybill_JSON()
        {
            // The wait cursor covers the whole method; the using block is disposed on every exit,
            // including early returns, and each message box below sits in a nested Arrow cursor
            // block.
            using (new OverrideCursor(Cursors.Wait))
            {
                // Reads the voucher rows for the header's invoice type and document number, also
                // passing objPref, the export/import point PIN from _EWayBillCred and
                // iShipAddIsASeperateMaster; ConvertToList then maps the DataTable onto
                // EWayBillExcelJSON objects.
                DataTable dtJSon = objBLPref.GetEWayBillExcelJSONData(iCompId, true, objEWBHeader.InvoiceType, objEWBHeader.DocumentNo,
                     objEWBHeader.BusinessType, objPref, 0, 0, "", "", ref sError, _EWayBillCred.iExpImpPointPIN,false, true, iShipAddIsASeperateMaster);

                // With no rows the method falls through to return an empty string without showing
                // a message; sError is not displayed here.
                if (dtJSon.Rows.Count > 0)
                {
                    // Both flags start false. bShipPartyAddressChanged is set in the export branch
                    // below and makes the per-row loop overwrite the customer address with the
                    // popup's shipping address; bBillPartyAddressChanged gates the export branch
                    // and, when set, keeps the popup buyer PIN from replacing CustPIN.
                    bool bBillPartyAddressChanged = false;
                    bool bShipPartyAddressChanged = false;
                    List<EWayBillExcelJSON> lstJSTemp = objBLGen.ConvertToList<EWayBillExcelJSON>(dtJSon);
                    if (lstJSTemp.Count > 0)
                    {
                        // The transaction-type overrides below change only lstJSTemp[0], while the
                        // later popup overrides apply to every row. For a regular bill the header
                        // PINs replace the database PINs, and the export/import state replaces the
                        // customer state only when both its code and name are non-blank, so code
                        // "27" becomes CustStateCode 27.
                        if (iTransactionType == (int)EWBTransType.regular)
                        {
                            lstJSTemp[0].PrefPIN = objEWBHeader.PrefPIN;
                            lstJSTemp[0].CustPIN = objEWBHeader.PIN;

                            if (!string.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                            {
                                lstJSTemp[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                lstJSTemp[0].CustState = objEWBHeader.ExpImpState;
                            }
                        }
                        else
                        {
                            string sShipToState = string.Empty;
                            string sShipToStateName = string.Empty;
                            string sDispatchFromState = string.Empty;
                            string sDispatchFromStateName = string.Empty;


                            // Reached for any non-regular type whose numeric value is above
                            // regular. The ship-to and dispatch-from states are gathered first,
                            // then the branches below apply them by type.
                            if (iTransactionType > (int)EWBTransType.regular)
                            {
                                // The export/import state replaces the customer state here first,
                                // because the bill-from/dispatch-from branch below copies
                                // ActualCustStateCode from CustStateCode.
                                if (iTransactionType == (int)EWBTransType.billFromDispatchFrom)
                                {
                                    if (!string.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                                    {
                                        lstJSTemp[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                        lstJSTemp[0].CustState = objEWBHeader.ExpImpState;
                                    }
                                }

                                if (lstTransactionType[0].iShipToState > 0)
                                {
                                    // Stored as the numeric code in string form so the branches
                                    // below can pass it to Convert.ToInt32. If the ship-to state
                                    // is 0 or less it stays empty, and the actual customer state
                                    // then keeps the value read from the database.
                                    sShipToState = Convert.ToString(lstTransactionType[0].iShipToState);
                                    sError = string.Empty;
                                    sShipToStateName = objBLGen.GetPlaceOfSupplyCodefromName(lstTransactionType[0].iShipToState, ref sError);
                                }

                                // Dispatch-from mirrors the ship-to lookup: the numeric code is
                                // kept as text and the name comes from
                                // GetPlaceOfSupplyCodefromName. sError is cleared before each call
                                // because it is a shared ref field.
                                if (lstTransactionType[0].iDispatchFromState > 0)
                                {
                                    sDispatchFromState = Convert.ToString(lstTransactionType[0].iDispatchFromState);
                                    sError = string.Empty;
                                    sDispatchFromStateName = objBLGen.GetPlaceOfSupplyCodefromName(lstTransactionType[0].iDispatchFromState, ref sError);
                                }
                            }

                            // Ship-to/bill-to: the customer city and PIN become the ship-to ones,
                            // the actual customer state becomes the ship-to state when one was
                            // set, and the actual Pref state equals the billing Pref state.
                            if (iTransactionType == (int)EWBTransType.shipToBillTo)
                            {
                                lstJSTemp[0].CustCity = lstTransactionType[0].sShipToCity;
                                lstJSTemp[0].CustPIN = lstTransactionType[0].sShipToPin;

                                if (!string.IsNullOrEmpty(sShipToState))
                                {
                                    lstJSTemp[0].ActualCustStateCode = Convert.ToInt32(sShipToState);
                                    lstJSTemp[0].ActualCustState = sShipToStateName;
                                }

                                lstJSTemp[0].ActualPrefStateCode = lstJSTemp[0].PrefStateCode;
                                lstJSTemp[0].ActualPrefStateName = lstJSTemp[0].PrefStateName;
                            }
                            else if (iTransactionType == (int)EWBTransType.billFromDispatchFrom)
                            {
                                // Bill-from/dispatch-from: the actual customer state is the
                                // billing customer state (already replaced by the export/import
                                // state when given), while the Pref city, PIN and actual state
                                // come from the dispatch-from values.
                                lstJSTemp[0].ActualCustStateCode = lstJSTemp[0].CustStateCode;
                                lstJSTemp[0].ActualCustState = lstJSTemp[0].CustState;

                                lstJSTemp[0].PrefCity = lstTransactionType[0].sDispatchFromCity;
                                lstJSTemp[0].PrefPIN = lstTransactionType[0].sDispatchFromPin;
                                lstJSTemp[0].ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                lstJSTemp[0].ActualPrefStateName = sDispatchFromStateName;
                            }
                            else if (iTransactionType == (int)EWBTransType.billToShipToBilFromDispFrom)
                            {

                                // The combined type applies both the ship-to customer overrides
                                // and the dispatch-from Pref overrides.
                                lstJSTemp[0].CustCity = lstTransactionType[0].sShipToCity;
                                lstJSTemp[0].CustPIN = lstTransactionType[0].sShipToPin;

                                if (!string.IsNullOrEmpty(sShipToState))
                                {
                                    lstJSTemp[0].ActualCustStateCode = Convert.ToInt32(sShipToState);
                                    lstJSTemp[0].ActualCustState = sShipToStateName;
                                }

                                lstJSTemp[0].PrefCity = lstTransactionType[0].sDispatchFromCity;
                                lstJSTemp[0].PrefPIN = lstTransactionType[0].sDispatchFromPin;
                                lstJSTemp[0].ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                lstJSTemp[0].ActualPrefStateName = sDispatchFromStateName;
                            }
                        }

                        // This block and the popup section of the per-row loop read only the first
                        // entry of _EInvoiceEWayBillDataPopup.
                        if (bEWBValuesFromEINVPopup)
                        {
                            if (bBillPartyAddressChanged)
                            {
                                //Place of Supply Code State with export type code as 0 or 1 and Port (ExportedPortCode) selected
                                //sale to (State Code) =State of Place of Supply Code.
                                sError = string.Empty;
                                // TryParse leaves iExportTypeCode at 0 when the text is not a
                                // whole number, so a blank or non-numeric export type is treated
                                // like type 0 below.
                                int iExportTypeCode = 0;
                                string sExportTypeCode = objBLGen.GetExportTypeValue(objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, ref sError);
                                if (int.TryParse(sExportTypeCode, out iExportTypeCode))
                                {

                                }

                                // The export-port update applies only to regular and
                                // bill-from/dispatch-from types with a non-blank port and export
                                // type 0 or 1. It marks the ship party address as changed and
                                // moves every row's customer PIN and state to those of the
                                // shipping PIN.
                                string sExportedPortCode = _EInvoiceEWayBillDataPopup[0].ExportPort;
                                if (iTransactionType == (int)EWBTransType.regular || iTransactionType == (int)EWBTransType.billFromDispatchFrom)
                                {
                                    if (!string.IsNullOrWhiteSpace(sExportedPortCode))
                                    {
                                        //For Exports
                                        if (iExportTypeCode == 0 || iExportTypeCode == 1)
                                        {
                                            //UpdateShippingDetails
                                            bShipPartyAddressChanged = true;
                                            string sPin = string.Empty;
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin))
                                            {
                                                // Spaces are removed before the PIN is stored, so
                                                // "400 001" becomes "400001" on every row.
                                                sPin = _EInvoiceEWayBillDataPopup[0].ShippingPin.Replace(" ", "");
                                                lstJSTemp.ForEach(x =>
                                                {
                                                    x.CustPIN = sPin;
                                                });
                                            }
                                            // A blank or non-numeric PIN leaves iShippingPin at 0,
                                            // which is not 999999, so the state lookup below is
                                            // called with 0.
                                            int iShippingPin = 0;
                                            if (int.TryParse(sPin, out iShippingPin))
                                            {

                                            }

                                            string sPinState = string.Empty;
                                            // Any PIN other than 999999 is resolved to a state
                                            // name by GetState_fromPin, then to a numeric code by
                                            // GetStateTINFromName and to the stored name by
                                            // GetStatename. That code sets CustStateCode and
                                            // VouPlaceofSupplyCode on every row. A PIN of 999999
                                            // uses state 99 directly. If the name lookup returns
                                            // blank, the rows keep their state.
                                            if (iShippingPin != 999999)
                                            {
                                                BLPreferences objPref = new BLPreferences();
                                                sPinState = objBLGen.GetState_fromPin(iShippingPin);
                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                {
                                                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                    lstJSTemp.ForEach(x =>
                                                    {
                                                        x.CustStateCode = iStateTempValue;
                                                        x.CustState = sStateName;
                                                        x.VouPlaceofSupplyCode = iStateTempValue.ToString();
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                sPinState = objBLGen.GetStatename(99);
                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                {
                                                    lstJSTemp.ForEach(x =>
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
                            }
                        }

                        // Per-row pass: fills a missing Pref GSTIN from the header, then, for
                        // popup data, overlays buyer or shipping party details. Within each branch
                        // later assignments win, so the shipping address written under
                        // bShipPartyAddressChanged replaces the buyer address written just before
                        // it.
                        foreach (var Obj in lstJSTemp)
                        {
                            if (!string.IsNullOrEmpty(objEWBHeader.PrefGSTIN))
                            {
                                // The header GSTIN fills PrefGSTIN only when the row's value is
                                // null, empty or whitespace.
                                if (string.IsNullOrWhiteSpace(Obj.PrefGSTIN))
                                {
                                    Obj.PrefGSTIN = objEWBHeader.PrefGSTIN;
                                }
                            }

                     
                            if (bEWBValuesFromEINVPopup)
                            {
                                // The shipping-master path runs when iShippingDetails is 2, or is
                                // 1 with iShipAddIsASeperateMaster of 0 or more. Any other setting
                                // uses the plain buyer fields in the else branch.
                                if (objPref.iShippingDetails == 2 || (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > -1))
                                {
                                    // Becomes true only when the master table name is found,
                                    // BuyerShippingMasterId parses to a number above 0, and
                                    // GetMasterName returns exactly "NA" for that id. The buyer
                                    // fields are then used; otherwise the buyer-shipping fields
                                    // are.
                                    bool bIsValidShippingMaster = false;

                                    //check for valid shipping master if shippingDetails selected as 2 or 1 only
                                    int iShipMasterId = 0;
                                    string sMasterTableName = objBLGen.GetMasterTableName(iCompId, objPref.iShipAddIsASeperateMaster, ref sError);
                                    if (!string.IsNullOrWhiteSpace(sMasterTableName))
                                    {
                                        int iShipMasterIdTemp = 0;
                                        if ((!string.IsNullOrEmpty(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId)) && int.TryParse(_EInvoiceEWayBillDataPopup[0].BuyerShippingMasterId, out iShipMasterId))
                                        {
                                            iShipMasterIdTemp = iShipMasterId;
                                        }

                                        if (iShipMasterIdTemp > 0)
                                        {
                                            string sShipMasterName = objBLGen.GetMasterName(iCompId, sMasterTableName, iShipMasterIdTemp, ref sError);
                                            if (sShipMasterName == "NA")
                                            {
                                                bIsValidShippingMaster = true;
                                            }
                                        }
                                    }



                                    if (bIsValidShippingMaster)
                                    {
                                        // A customer GSTIN of "URP" is kept; any other value is
                                        // replaced by the popup buyer GSTIN, or by an empty string
                                        // when that is blank.
                                        if (Obj.CustGSTIN != "URP")
                                        {
                                            Obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                        }

                                        // The name is replaced only by a non-blank value, while
                                        // the address lines and city are always replaced, with a
                                        // blank value becoming an empty string.
                                        if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                        {
                                            Obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                        }
                                        Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                        Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                        Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;

                                        // The buyer PIN goes in unless the bill party address is
                                        // flagged as changed.
                                        if (!bBillPartyAddressChanged)
                                        {
                                            Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                        }

                                        // Applied last in this branch so the export shipping
                                        // address and PIN take precedence over the buyer values
                                        // set above.
                                        if (bShipPartyAddressChanged)
                                        {
                                            Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                            Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                            Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                            Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                        }
                                    }
                                    else
                                    {
                                        // GSTIN in the shipping-master path: iShippingDetails 2
                                        // takes the buyer GSTIN. Otherwise, with
                                        // bShipMasterValidateGSTIN set, a non-blank buyer-shipping
                                        // GSTIN replaces it. In every other case the row keeps its
                                        // GSTIN.
                                        if (Obj.CustGSTIN != "URP")
                                        {
                                            if (objPref.iShippingDetails == 2)
                                            {
                                                Obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                            }
                                            else if (objPref.bShipMasterValidateGSTIN)
                                            {
                                                if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin))
                                                {
                                                    Obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingGstin;
                                                }
                                            }
                                        }

                                        // With bShipMasterValidateGSTIN the trade name comes from
                                        // the buyer-shipping party, otherwise from the buyer, and
                                        // in either case only when non-blank.
                                        if (objPref.bShipMasterValidateGSTIN)
                                        {
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm))
                                            {
                                                Obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerShippingTrdNm;
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                            {
                                                Obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                            }
                                        }


                                        // Address, city and PIN come from the buyer-shipping
                                        // fields here, under the same PIN and shipping-address
                                        // rules as the branch above.
                                        Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr1;
                                        Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingAddr2;
                                        Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingLoc;

                                        if (!bBillPartyAddressChanged)
                                        {
                                            Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerShippingPin;
                                        }

                                        if (bShipPartyAddressChanged)
                                        {
                                            Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                            Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                            Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                            Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                        }
                                    }
                                }
                                else
                                {
                                    // Plain path: the same buyer overrides as the valid-master
                                    // case above.
                                    if (Obj.CustGSTIN != "URP")
                                    {
                                        Obj.CustGSTIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerGstin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerGstin;
                                    }

                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerTrdNm))
                                    {
                                        Obj.CustName = _EInvoiceEWayBillDataPopup[0].BuyerTrdNm;
                                    }
                                    Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr1;
                                    Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerAddr2;
                                    Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerLoc) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerLoc;

                                    if (!bBillPartyAddressChanged)
                                    {
                                        Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].BuyerPin) ? "" : _EInvoiceEWayBillDataPopup[0].BuyerPin;
                                    }

                                    if (bShipPartyAddressChanged)
                                    {
                                        Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                        Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                        Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                        Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                    }
                                }

                                // For the ship-to types the popup shipping details win over
                                // everything set above. Address lines are replaced only when
                                // non-blank, but city and PIN always are, so a blank shipping PIN
                                // leaves CustPIN empty.
                                if (iTransactionType == (int)EWBTransType.shipToBillTo ||
                                    (iTransactionType == (int)EWBTransType.billToShipToBilFromDispFrom))
                                {
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1))
                                    {
                                        Obj.CustAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr1;
                                    }
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2))
                                    {
                                        Obj.CustAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingAddr2;
                                    }
                                    Obj.CustCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingLoc) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingLoc;
                                    Obj.CustPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].ShippingPin) ? "" : _EInvoiceEWayBillDataPopup[0].ShippingPin;
                                }
                                // The same rule applies on the Pref side for the dispatch-from
                                // types: address lines only when non-blank, city and PIN always
                                // replaced.
                                if (iTransactionType == (int)EWBTransType.billFromDispatchFrom ||
                                (iTransactionType == (int)EWBTransType.billToShipToBilFromDispFrom))
                                {
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1))
                                    {
                                        Obj.PrefAddress1 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr1) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr1;
                                    }
                                    if (!string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2))
                                    {
                                        Obj.PrefAddress2 = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchAddr2) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchAddr2;
                                    }
                                    Obj.PrefCity = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchLoc) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchLoc;
                                    Obj.PrefPIN = string.IsNullOrWhiteSpace(_EInvoiceEWayBillDataPopup[0].DispatchPin) ? "" : _EInvoiceEWayBillDataPopup[0].DispatchPin;
                                }
                            }
                        }

                        // GenerateJSONandExcelData receives all rows, the product-name checkbox
                        // state and bValidateHSN. It reports row errors through sJsonError and
                        // whether the output is large through bIsLargeJson, and both are read
                        // after the call.
                        string sJsonError = string.Empty;
                        Boolean bIsLargeJson = false;
                        List<EWayBillExcelJSON> lstJsons = objBLEWaybill.GenerateJSONandExcelData(lstJSTemp, chkProductName.IsChecked.Value, false, ref sError, ref sJsonError, ref bIsLargeJson, bValidateHSN);

                        if (!string.IsNullOrEmpty(sJsonError))
                        {
                            // Builder errors are shown through ShowErrorLog under a name stamped
                            // with the date ddMMyyyy, and the method then returns an empty string.
                            string sSubFileName = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";

                            ShowErrorLog(sSubFileName, sJsonError);
                        }
                        else if (lstJsons != null)
                        {
                            if (lstJsons.Count > 0)
                            {
                                // At least one row must have an HSN that does not start with "99".
                                // HSNs "9983" and "9954" give a count of 0 and stop generation;
                                // "8471" and "9983" give 1 and generation continues.
                                if (lstJsons.Where(x => !x.HSN.StartsWith("99")).Count() <= 0)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("HSN code of at least one item should be of goods to generate e-Way Bill", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    return "";
                                }

                                string sRetJson = string.Empty;
                                // Other charges and the non-advalorem cess are read from the text
                                // boxes. Blank text counts as 0; non-numeric text stops generation
                                // with a message.
                                decimal dOtherCharges = 0;
                                decimal dCessNonAdvol = 0;
                                // Parsing uses NumberStyles.Number with the invariant culture, so
                                // "1,250.50" reads as 1250.50, while "1.250,50" fails and shows
                                // the message.
                                if ((!string.IsNullOrWhiteSpace(ftxtOtherCharges.Text) && !decimal.TryParse(ftxtOtherCharges.Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dOtherCharges)) ||
                                    (!string.IsNullOrWhiteSpace(ftxtCessNonAdvolValue.Text) && !decimal.TryParse(ftxtCessNonAdvolValue.Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dCessNonAdvol)))
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("Other charges and cess value must be numeric.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    return "";
                                }
                                // bIsLargeJson from the builder and the two parsed amounts go into
                                // the online JSON. An empty result means failure, and sError is
                                // then shown.
                                string resToJson = objBLEWaybill.GenerateEWayBillOnlineJSON(iCompId, false, lstJsons, bIsLargeJson, chkProductName.IsChecked.Value, true, ref sError, ref sRetJson, true, dOtherCharges, dCessNonAdvol);
                                if (!string.IsNullOrEmpty(resToJson))
                                {
                                    // The output folder is EWaybill\JSON under the application
                                    // base directory, and each level is created only when missing.
                                    string sFilepath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EWaybill";
                                    if (!Directory.Exists(sFilepath))
                                    {
                                        Directory.CreateDirectory(sFilepath);
                                    }
                                    sFilepath = sFilepath + "\\" + "JSON";
                                    if (!Directory.Exists(sFilepath))
                                    {
                                        Directory.CreateDirectory(sFilepath);
                                    }

                                    // The file name joins the document number and the time HHmmss,
                                    // then passes through GetLegalFileName. If that returns empty,
                                    // no file is written but the JSON is still returned.
                                    string sSubFileName = "eWaybill_Generate_" + objEWBHeader.DocumentNo + "_" + DateTime.Now.ToString("HHmmss");
                                    sSubFileName = objBLGen.GetLegalFileName(sSubFileName, ref sError);

                                    if (!string.IsNullOrEmpty(sSubFileName))
                                    {
                                        // A StreamWriter given only a path overwrites an existing
                                        // file, so generating the same document twice within one
                                        // second keeps only the later JSON.
                                        using (StreamWriter sw = new StreamWriter(sFilepath + "\\" + sSubFileName + ".json"))
                                        {
                                            sw.WriteLine(resToJson);
                                        }
                                    }
                                    return resToJson;
                                }
                                else
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached on every path that does not return the JSON.
            return "";
        }
    }
}

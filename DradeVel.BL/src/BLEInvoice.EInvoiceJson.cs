/*
 * Builds the JSON body of a GST e-invoice for one voucher and returns it, or returns null with
 * strError set when a check fails. Header, party, reference and export fields come from the first
 * entry of _EInvoiceData. Seller data comes from the preferences or from the multi-entity master.
 * Party blocks are built in the order seller, buyer, dispatch, shipping, and each is followed by a
 * PIN-against-state check that can end the call early. Item lines are then built, either from
 * credit/debit-note rows or from voucher rows, and summed into ValDtls. Payment, reference, export
 * and e-way bill blocks follow, and the whole object is serialized with null members dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Transactions.DataStructs;

using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using Focus.Masters.DataStructs;

using Newtonsoft.Json;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Returns the serialized e-invoice, or null with strError holding the reason.
        /// _EInvoiceData must hold at least one row, because its first entry supplies every header
        /// and party field. _EInvoicePrefData[0] is read only outside multi-entity mode,
        /// _MEGSTEInvoice only inside it, and _EwbDetails only when beWayBill is true. The method
        /// also writes into _EInvoiceData: PIN texts lose their spaces, and with bReportUOM the
        /// quantity and unit of every row are replaced by base values.
        /// </summary>
        public string GenerateEInvoiceJSON(int CompanyId, GSTPreferences _GSTPref, GSTEInvoice _MEGSTEInvoice, bool bMultiEntity, int iMETagMasterTypeId, EInvoiceTranDtls _EInvTransDtls, List<EInvoiceData> _EInvoiceData, List<EInvoicePreferencesData> _EInvoicePrefData, bool beWayBill, EwbDtls _EwbDetails, bool bExpImpType, int TransType, bool bCNDN, List<EInvoiceCNDNDtls> _EInvoiceCNDNData, ref string strError)
        {
            // Holds the result only after serialization succeeds. Every validation exit and the
            // catch block return null instead, so callers can test for null rather than for empty
            // text.
            string ReturnJSONValue = string.Empty;
            // Passed by reference to every _BLGen and section-mapping lookup, so a value left by
            // one lookup is seen by the next. It is cleared once, just before the multi-entity
            // master lookup.
            string conString = string.Empty;
            int iStateShort = 0;
            // Scratch target for dates stored as long numbers. Each reference, export and
            // transport date resets it to 0 before parsing, so a failed parse never reuses an
            // earlier date.
            long lDate = 0;
            // Assigned only on the vehicle path of the e-way bill, when a transport document
            // number and a numeric, non-zero date are both present.
            DateTime dDeliveryDate;
            // Set from the section mapping below. The credit/debit-note item path never reads
            // these flags, so they affect only items built from voucher rows.
            bool bDiscount = false, bOtherCharges = false;
            // iPinCode keeps the buyer PIN from whichever buyer branch runs, for the e-way bill
            // distance rule near the end. iGetStateTin is scratch for state codes resolved from
            // state names.
            int iPinCode = 0, iGetStateTin = 0;
            // These flags pick one of three buyer branches. Shipping with GSTIN validation takes
            // GSTIN and names from the shipping master. Shipping without validation, or
            // place-of-supply mode, takes buyer GSTIN and names with the shipping address.
            // Anything else, including an empty shipping master, uses the plain buyer fields.
            bool bIsShip = false, bIsShipValidateGSTIN = false, bIsShipEmpty = false, bIsShipPlaceofSupply = false;
            try
            {

                // Shipping mode 1 builds the buyer from shipping-master fields, but only when a
                // shipping master is selected and its name is not "NA". Mode 2 always uses buyer
                // names with shipping address fields. Any other mode uses the plain buyer fields.
                if (_GSTPref.iShippingDetails == 1)
                {
                    // bIsShip is set before the table lookup. If the table name comes back blank,
                    // bIsShipEmpty stays false, so one of the two shipping branches is still used
                    // for the buyer.
                    bIsShip = true;
                    if (_GSTPref.bShipMasterValidateGSTIN) { bIsShipValidateGSTIN = true; }
                    // Resolves the table behind the master type set in iShipAddIsASeperateMaster.
                    // Only a non-blank name lets the selected shipping record be looked up and its
                    // name tested.
                    string _DefSupplyTableName = _BLGen.GetMasterTableName(CompanyId, _GSTPref.iShipAddIsASeperateMaster, ref conString);

                    if (!string.IsNullOrWhiteSpace(_DefSupplyTableName))
                    {
                        int ShippingMasterId = 0;
                        // Only the first voucher row is read for the chosen shipping record. An id
                        // that is blank or not numeric leaves ShippingMasterId at 0, and that
                        // marks the shipping master as empty.
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerShippingMasterId))
                        {
                            // iStateShort is reused throughout as a scratch integer for parsing;
                            // each use resets it first.
                            if (Int32.TryParse(_EInvoiceData[0].BuyerShippingMasterId, out iStateShort))
                            {
                                ShippingMasterId = iStateShort;
                            }
                        }
                        if (ShippingMasterId > 0)
                        {                           
                            // Reads the name of the selected record from the resolved table. Only
                            // the name is used, and only to test for the empty marker.
                            string _MasterName = _BLGen.GetMasterName(CompanyId, _DefSupplyTableName, ShippingMasterId, ref conString);
                            // A name of "NA" marks the shipping master as empty, and that sends
                            // buyer building to the plain buyer fields.
                            if (_MasterName == "NA")
                            {
                                bIsShipEmpty = true;
                            }

                        }
                        else
                        {
                            // When no shipping record is selected, the plain buyer fields are used
                            // even though shipping mode 1 is on.
                            bIsShipEmpty = true;
                        }
                    }
                }
                else if (_GSTPref.iShippingDetails == 2)
                {
                    // Mode 2 never looks at the shipping master, so a missing selection still
                    // takes the shipping address fields with the buyer's GSTIN and names.
                    bIsShipPlaceofSupply = true;
                }

                // Root of the payload. Each block is attached as it is built, and blocks set to
                // null are omitted at serialization.
                eInvoice_Data eInvoiceData = new eInvoice_Data();
                eInvoiceData.Version = "1.1";
                // Irn is an empty string, not null, so it is kept in the JSON as an empty value
                // while null fields are dropped.
                eInvoiceData.Irn = "";

                #region Tran Details
                // This filter text is passed to GetEInvoiceSectionDetails and limits the mappings
                // read to the two columns that can be taken at document level.
                string strWhere = "AND (sd.sEInvoiceColumn = 'Discount' OR sd.sEInvoiceColumn = 'OthChrg')";
                // Mappings are read for the voucher type of the first row. The Discount and
                // OthChrg flags set from them apply to every line of the voucher.
                List<EInvoiceMapping> _MappingData = GetEInvoiceSectionDetails(CompanyId, _EInvoiceData[0].VoucherType, strWhere, ref conString);

                if (_MappingData.Count > 0)
                {
                    // iHBSFM 4 on a mapping marks the value as document-level. Per-line values for
                    // that column are then ignored, and the first row's value is used in ValDtls.
                    if (_MappingData.Where(x => x.sEInvoiceColumn == "Discount" && x.iHBSFM == 4).Count() > 0)
                    {
                        bDiscount = true;
                    }
                    if (_MappingData.Where(x => x.sEInvoiceColumn == "OthChrg" && x.iHBSFM == 4).Count() > 0)
                    {
                        bOtherCharges = true;
                    }
                }

                TranDtls _TranDtls = new TranDtls();
                // The tax scheme is fixed. The supply type copied here later drives the export
                // rules for the buyer, shipping and country-code blocks, where EXPWP and EXPWOP
                // are treated as exports.
                _TranDtls.TaxSch = "GST";
                _TranDtls.SupTyp = _EInvTransDtls.SupTyp;
                _TranDtls.RegRev = _EInvTransDtls.RegRev;
                // A blank e-commerce GSTIN becomes null, so the field is left out of the JSON
                // rather than sent as empty text.
                _TranDtls.EcmGstin = string.IsNullOrWhiteSpace(_EInvTransDtls.EcmGstin) ? null : _EInvTransDtls.EcmGstin;
                eInvoiceData.TranDtls = _TranDtls;

                #endregion

                #region Doc Details
                DocDtls _DocDtls = new DocDtls();
                _DocDtls.Typ = _EInvTransDtls.DocTyp;
                // Document number and date come from the first row only. The same fields on other
                // rows are never read.
                _DocDtls.No = _EInvoiceData[0].VoucherNo;

                string strVoucherDate = _EInvoiceData[0].VoucherDate;
                // Dashes become slashes, so "01-04-2024"-style dates match the dd/MM/yyyy form.
                // The order of the parts is not changed.
                if (strVoucherDate.Contains("-"))
                {
                    strVoucherDate = strVoucherDate.Replace("-", "/");
                }
                // Apart from the dash swap, the date text is passed through as it was stored, with
                // no parsing or reformatting.
                _DocDtls.Dt = strVoucherDate;
                eInvoiceData.DocDtls = _DocDtls;
                #endregion

                #region Seller Details

                // One seller object is filled in either mode. It is read again at the end, where
                // its PIN is compared with the buyer PIN for the e-way bill distance.
                SellerDtls _SellerDtls = new SellerDtls();
                // In multi-entity mode, the seller GSTIN comes from _MEGSTEInvoice and the rest
                // comes from the entity master. If that master is null, SellerDtls stays empty
                // apart from defaults.
                if (bMultiEntity)
                {
                    // The entity lookup receives an empty conString rather than whatever the
                    // earlier lookups left in it.
                    conString = string.Empty;

                    // The entity record is chosen by iMETagMasterTypeId and the first row's
                    // iFaTag. Its dispatch-address fields are used as the seller's legal name,
                    // address, PIN, phone and email.
                    EInvoicePreferencesData _EInvoicePreData = _BLGen.GetMultiEnityMasterData(CompanyId, iMETagMasterTypeId, _EInvoiceData[0].iFaTag, ref conString);
                    if (_EInvoicePreData != null)
                    {
                        // The seller GSTIN comes from _MEGSTEInvoice, not from the entity record.
                        // A blank GSTIN becomes empty text here, while the optional fields below
                        // become null and drop out.
                        _SellerDtls.Gstin = string.IsNullOrWhiteSpace(_MEGSTEInvoice.sGSTIN) ? "" : _MEGSTEInvoice.sGSTIN;
                        _SellerDtls.LglNm = _EInvoicePreData.DispatchLglNm;
                        _SellerDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoicePreData.DispatchTrdNm) ? null : _EInvoicePreData.DispatchTrdNm;
                        _SellerDtls.Addr1 = _EInvoicePreData.DispatchAddr1;
                        _SellerDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoicePreData.DispatchAddr2) ? null : _EInvoicePreData.DispatchAddr2;
                        _SellerDtls.Loc = _EInvoicePreData.sPrefCityName; ;
                        _SellerDtls.Pin = _EInvoicePreData.DispatchPin;
                        // The preference stores the state by name, so it is mapped to its numeric
                        // code and sent as text. The seller PIN check below compares the PIN with
                        // this code.
                        iGetStateTin = _BLGen.GetStateTINFromName(_EInvoicePreData.sPrefStateName);
                        _SellerDtls.Stcd = iGetStateTin.ToString();
                        _SellerDtls.Ph = string.IsNullOrWhiteSpace(_EInvoicePreData.DispatchPh) ? null : Convert.ToString(_EInvoicePreData.DispatchPh);
                        _SellerDtls.Em = string.IsNullOrWhiteSpace(_EInvoicePreData.DispatchEm) ? null : _EInvoicePreData.DispatchEm;
                    }

                    eInvoiceData.SellerDtls = _SellerDtls;
                }
                else
                {
                    // Outside multi-entity mode every seller field comes from the first preference
                    // row. An empty preference list throws here, and the catch block reports it
                    // through strError.
                    _SellerDtls.Gstin = _EInvoicePrefData[0].GSTIN;
                    _SellerDtls.LglNm = _EInvoicePrefData[0].sLegalName;
                    _SellerDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoicePrefData[0].sCompanyName) ? null : _EInvoicePrefData[0].sCompanyName;
                    _SellerDtls.Addr1 = _EInvoicePrefData[0].DispatchAddr1;
                    _SellerDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoicePrefData[0].DispatchAddr2) ? null : _EInvoicePrefData[0].DispatchAddr2;
                    _SellerDtls.Loc = _EInvoicePrefData[0].sPrefCityName; ;
                    _SellerDtls.Pin = _EInvoicePrefData[0].DispatchPin;
                    iGetStateTin = _BLGen.GetStateTINFromName(_EInvoicePrefData[0].sPrefStateName);
                    _SellerDtls.Stcd = iGetStateTin.ToString();
                    // Phone is set only when PrefMobileNo has text. Otherwise Ph keeps its default
                    // value.
                    if (!string.IsNullOrWhiteSpace(_EInvoicePrefData[0].PrefMobileNo))
                    {
                        _SellerDtls.Ph = string.IsNullOrWhiteSpace(Convert.ToString(_EInvoicePrefData[0].PrefMobileNo)) ? null : Convert.ToString(_EInvoicePrefData[0].PrefMobileNo);
                    }
                    _SellerDtls.Em = string.IsNullOrWhiteSpace(_EInvoicePrefData[0].DispatchEm) ? null : _EInvoicePrefData[0].DispatchEm;

                    eInvoiceData.SellerDtls = _SellerDtls;
                }

                if (_SellerDtls != null)
                {
                    // State code 0 means the state was not resolved, and PIN checks are skipped. A
                    // PIN of 6 or more digits is checked against the state. Shorter PINs are
                    // rejected.
                    if (!string.IsNullOrWhiteSpace(_SellerDtls.Stcd) && _SellerDtls.Stcd != "0")
                    {
                        if (_SellerDtls.Pin.ToString().Length >= 6)
                        {
                            // The numeric state code is turned back into the place-of-supply name
                            // that GetPincode_fromState takes. The same name is shown in the error
                            // text.
                            string _GetPOS_FromStateTin = _BLGen.GetPlaceofsupplyNameById(Convert.ToInt32(_SellerDtls.Stcd));
                            // A result of 0 or less means the PIN is not listed under that state,
                            // and the call ends with the error below.
                            Int32 _GetPinState = _BLGen.GetPincode_fromState(_GetPOS_FromStateTin, _SellerDtls.Pin.ToString());
                            if (_GetPinState <= 0)
                            {
                                strError = "Seller Pin " + _SellerDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'";
                                return null;
                            }
                        }
                        else
                        {
                            // Pin is numeric, so ToString is never empty; this check never
                            // triggers.
                            if (string.IsNullOrEmpty(_SellerDtls.Pin.ToString())) { strError = "Seller Pin is mandatory"; return null; }
                            // This line cannot trigger, because lengths of 6 or more take the
                            // branch above.
                            if (_SellerDtls.Pin.ToString().Length > 6) { strError = "Seller Pin length can not exceed 6"; return null; }
                            // Example: with a known state, a seller PIN of 4001 has 4 digits and
                            // is rejected here. A PIN of 0 is rejected the same way, because its
                            // text "0" has length 1.
                            if (_SellerDtls.Pin.ToString().Length < 6) { strError = "Seller Pin must be between 100000 to 999999"; return null; }
                        }
                    }
                }

                #endregion

                #region Buyer Shipping Details

                // Shipping mode 1 with GSTIN validation and a named shipping master: the buyer
                // block is built entirely from the shipping columns, including the shipping GSTIN
                // and names.
                if (bIsShip && bIsShipValidateGSTIN && !bIsShipEmpty)
                {
                    BuyerDtls _BuyerDtls = new BuyerDtls();
                    iStateShort = 0;
                    // A state value that is blank or not numeric gives Stcd "0", which later skips
                    // the buyer PIN check. A numeric value is read as a state id and mapped to a
                    // state code by GetStateTIN.
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerShippingState) && (Int32.TryParse(_EInvoiceData[0].BuyerShippingState, out iStateShort)))
                    {
                        _BuyerDtls.Stcd = Convert.ToString(_BLGen.GetStateTIN(iStateShort));
                    }
                    else
                    {
                        _BuyerDtls.Stcd = "0";
                    }
                    // Export buyers are sent as "URP", and code 99 is mapped to 96 for both Pos
                    // and Stcd.
                    if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                    {
                        _BuyerDtls.Gstin = "URP";
                        if (_EInvoiceData[0].POS == "99")
                        {
                            _BuyerDtls.Pos = "96";
                        }
                        else
                        {
                            _BuyerDtls.Pos = _EInvoiceData[0].POS;
                        }
                        if (_BuyerDtls.Stcd == "99")
                        {
                            _BuyerDtls.Stcd = "96";
                        }
                    }
                    else
                    {
                        // For non-export supply the shipping GSTIN is sent as stored. There is no
                        // blank-to-null step here, so an empty GSTIN is sent as empty text.
                        _BuyerDtls.Gstin = _EInvoiceData[0].BuyerShippingGstin;
                        _BuyerDtls.Pos = _EInvoiceData[0].POS;
                    }
                    // Legal name has no blank-to-null step either, so an empty stored name is sent
                    // as empty text, while trade name and address lines drop out when blank.
                    _BuyerDtls.LglNm = _EInvoiceData[0].BuyerShippingLglNm;
                    _BuyerDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingTrdNm) ? null : _EInvoiceData[0].BuyerShippingTrdNm;
                    _BuyerDtls.Addr1 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingAddr1) ? null : _EInvoiceData[0].BuyerShippingAddr1;
                    _BuyerDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingAddr2) ? null : _EInvoiceData[0].BuyerShippingAddr2;
                    iStateShort = 0;
                    // TryParse is called only for its out value. When it fails, iStateShort is 0,
                    // so a location that is not a number is sent as text below.
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerShippingLoc) && (Int32.TryParse(_EInvoiceData[0].BuyerShippingLoc, out iStateShort)))
                    {
                    }
                    if (iStateShort > 0)
                    {
                        // Example: a location of "12" is looked up as city id 12. A location of
                        // "Pune" fails to parse and is sent unchanged.
                        _BuyerDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingLoc))
                        {
                            _BuyerDtls.Loc = _EInvoiceData[0].BuyerShippingLoc;
                        }
                        else
                        {
                            _BuyerDtls.Loc = "";
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingPin))
                    {
                        // Spaces are removed, and the cleaned text is written back into the
                        // caller's first row, so "400 001" becomes 400001. A PIN that still does
                        // not parse becomes 0.
                        _EInvoiceData[0].BuyerShippingPin = _EInvoiceData[0].BuyerShippingPin.Replace(" ", "");
                        iStateShort = 0;
                        if (Int32.TryParse(_EInvoiceData[0].BuyerShippingPin, out iStateShort))
                        {
                        }
                        _BuyerDtls.Pin = iStateShort;
                    }
                    else
                    {
                        _BuyerDtls.Pin = 0;
                    }
                    // Stores this branch's buyer PIN for the e-way bill distance comparison with
                    // the seller PIN.
                    iPinCode = _BuyerDtls.Pin;
                    long iTel = 0;
                    // iTel only confirms that the phone text is all digits and fits in a long. The
                    // original text, not the parsed number, is what gets sent.
                    if (!(string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingPh)) && (Int64.TryParse(_EInvoiceData[0].BuyerShippingPh, out iTel)))
                    {
                        // Phone numbers of 6 digits or fewer, or any that are not numeric, are
                        // left out.
                        if (_EInvoiceData[0].BuyerShippingPh.Length > 6)
                        {
                            _BuyerDtls.Ph = Convert.ToString(_EInvoiceData[0].BuyerShippingPh);
                        }
                        else
                        {
                            _BuyerDtls.Ph = null;
                        }
                    }
                    else
                    {
                        _BuyerDtls.Ph = null;
                    }
                    _BuyerDtls.Em = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingEm) ? null : _EInvoiceData[0].BuyerShippingEm;

                    eInvoiceData.BuyerDtls = _BuyerDtls;
                }
                else if (bIsShipPlaceofSupply || (bIsShip && !bIsShipValidateGSTIN && !bIsShipEmpty))
                {
                    BuyerDtls _BuyerDtls = new BuyerDtls();
                    iStateShort = 0;
                    // The state code also comes from the shipping state, so the buyer PIN check
                    // below compares the shipping PIN with the shipping state.
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerShippingState) && (Int32.TryParse(_EInvoiceData[0].BuyerShippingState, out iStateShort)))
                    {
                        _BuyerDtls.Stcd = Convert.ToString(_BLGen.GetStateTIN(iStateShort));
                    }
                    else
                    {
                        _BuyerDtls.Stcd = "0";
                    }
                    if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                    {
                        _BuyerDtls.Gstin = "URP";
                        if (_EInvoiceData[0].POS == "99")
                        {
                            _BuyerDtls.Pos = "96";
                        }
                        else
                        {
                            _BuyerDtls.Pos = _EInvoiceData[0].POS;
                        }

                        if (_BuyerDtls.Stcd == "99")
                        {
                            _BuyerDtls.Stcd = "96";
                        }
                    }
                    else
                    {
                        // Unlike the first branch, the GSTIN here is the buyer's own, not the one
                        // stored on the shipping master.
                        _BuyerDtls.Gstin = _EInvoiceData[0].BuyerGstin;
                        _BuyerDtls.Pos = _EInvoiceData[0].POS;
                    }

                    _BuyerDtls.LglNm = _EInvoiceData[0].BuyerLglNm;
                    _BuyerDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerTrdNm) ? null : _EInvoiceData[0].BuyerTrdNm;
                    _BuyerDtls.Addr1 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingAddr1) ? null : _EInvoiceData[0].BuyerShippingAddr1;
                    _BuyerDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingAddr2) ? null : _EInvoiceData[0].BuyerShippingAddr2;
                    iStateShort = 0;
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerShippingLoc) && (Int32.TryParse(_EInvoiceData[0].BuyerShippingLoc, out iStateShort)))
                    {
                    }
                    if (iStateShort > 0)
                    {
                        _BuyerDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingLoc))
                        {
                            _BuyerDtls.Loc = _EInvoiceData[0].BuyerShippingLoc;
                        }
                        else
                        {
                            _BuyerDtls.Loc = "";
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingPin))
                    {
                        _EInvoiceData[0].BuyerShippingPin = _EInvoiceData[0].BuyerShippingPin.Replace(" ", "");
                        iStateShort = 0;
                        if (Int32.TryParse(_EInvoiceData[0].BuyerShippingPin, out iStateShort))
                        {
                        }
                        _BuyerDtls.Pin = iStateShort;
                    }
                    else
                    {
                        _BuyerDtls.Pin = 0;
                    }
                    // In this branch it is the shipping PIN, not the buyer's own PIN, that the
                    // e-way bill rule later compares with the seller PIN.
                    iPinCode = _BuyerDtls.Pin;
                    long iTel = 0;
                    if (!(string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingPh)) && (Int64.TryParse(_EInvoiceData[0].BuyerShippingPh, out iTel)))
                    {
                        if (_EInvoiceData[0].BuyerShippingPh.Length > 6)
                        {
                            _BuyerDtls.Ph = Convert.ToString(_EInvoiceData[0].BuyerShippingPh);
                        }
                        else
                        {
                            _BuyerDtls.Ph = null;
                        }
                    }
                    else
                    {
                        _BuyerDtls.Ph = null;
                    }
                    _BuyerDtls.Em = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerShippingEm) ? null : _EInvoiceData[0].BuyerShippingEm;

                    eInvoiceData.BuyerDtls = _BuyerDtls;

                }
                else
                {
                    // Default branch: every buyer field, including state, location and PIN, comes
                    // from the plain buyer columns of the first row.
                    BuyerDtls _BuyerDtls = new BuyerDtls();
                    iStateShort = 0;
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerState) && (Int32.TryParse(_EInvoiceData[0].BuyerState, out iStateShort)))
                    {
                        _BuyerDtls.Stcd = Convert.ToString(_BLGen.GetStateTIN(iStateShort));
                    }
                    else
                    {
                        _BuyerDtls.Stcd = "0";
                    }
                    if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                    {
                        _BuyerDtls.Gstin = "URP";
                        if (_EInvoiceData[0].POS == "99")
                        {
                            _BuyerDtls.Pos = "96";
                        }
                        else
                        {
                            _BuyerDtls.Pos = _EInvoiceData[0].POS;
                        }

                        if (_BuyerDtls.Stcd == "99")
                        {
                            _BuyerDtls.Stcd = "96";
                        }
                    }
                    else
                    {
                        _BuyerDtls.Gstin = _EInvoiceData[0].BuyerGstin;
                        _BuyerDtls.Pos = _EInvoiceData[0].POS;
                    }

                    _BuyerDtls.LglNm = _EInvoiceData[0].BuyerLglNm;
                    _BuyerDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerTrdNm) ? null : _EInvoiceData[0].BuyerTrdNm;
                    _BuyerDtls.Addr1 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerAddr1) ? null : _EInvoiceData[0].BuyerAddr1;
                    _BuyerDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerAddr2) ? null : _EInvoiceData[0].BuyerAddr2;
                    iStateShort = 0;
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].BuyerLoc) && (Int32.TryParse(_EInvoiceData[0].BuyerLoc, out iStateShort)))
                    {
                    }
                    if (iStateShort > 0)
                    {
                        _BuyerDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerLoc))
                        {
                            _BuyerDtls.Loc = _EInvoiceData[0].BuyerLoc;
                        }
                        else
                        {
                            _BuyerDtls.Loc = "";
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerPin))
                    {
                        // As in the shipping branches, the space-stripped PIN is written back into
                        // the caller's first row before parsing.
                        _EInvoiceData[0].BuyerPin = _EInvoiceData[0].BuyerPin.Replace(" ", "");
                        iStateShort = 0;
                        if (Int32.TryParse(_EInvoiceData[0].BuyerPin, out iStateShort))
                        {
                        }
                        _BuyerDtls.Pin = iStateShort;
                    }
                    else
                    {
                        _BuyerDtls.Pin = 0;
                    }
                    iPinCode = _BuyerDtls.Pin;
                    long iTel = 0;
                    if (!(string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerPh)) && (Int64.TryParse(_EInvoiceData[0].BuyerPh, out iTel)))
                    {
                        if (_EInvoiceData[0].BuyerPh.Length > 6)
                        {
                            _BuyerDtls.Ph = Convert.ToString(_EInvoiceData[0].BuyerPh);
                        }
                        else
                        {
                            _BuyerDtls.Ph = null;
                        }
                    }
                    else
                    {
                        _BuyerDtls.Ph = null;
                    }
                    _BuyerDtls.Em = string.IsNullOrWhiteSpace(_EInvoiceData[0].BuyerEm) ? null : _EInvoiceData[0].BuyerEm;

                    eInvoiceData.BuyerDtls = _BuyerDtls;
                }

                // All three buyer branches assign BuyerDtls, so this check runs for every voucher.
                // Its outcome depends only on the state code and PIN set above.
                if (eInvoiceData.BuyerDtls != null)
                {
                    // Codes 96 and 0 skip the PIN check. Code 97 accepts only PIN 999999. Other
                    // states need the PIN listed under that state.
                    if (!string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Stcd) && eInvoiceData.BuyerDtls.Stcd != "96" && eInvoiceData.BuyerDtls.Stcd != "0")
                    {
                        if (eInvoiceData.BuyerDtls.Pin.ToString().Length == 6)
                        {
                            // The PIN lookup is made even for code 97. There its result is not
                            // used, and only the 999999 rule below applies.
                            string _GetPOS_FromStateTin = _BLGen.GetPlaceofsupplyNameById(Convert.ToInt32(eInvoiceData.BuyerDtls.Stcd));
                            Int32 _GetPinState = _BLGen.GetPincode_fromState(_GetPOS_FromStateTin, eInvoiceData.BuyerDtls.Pin.ToString());
                            if (eInvoiceData.BuyerDtls.Stcd == "97")
                            {
                                // Example: code 97 with PIN 999999 passes. Code 97 with PIN 110001
                                // returns the error below, whatever the PIN lookup found.
                                if (eInvoiceData.BuyerDtls.Pin != 999999)
                                {
                                    strError = "Buyer Pin " + eInvoiceData.BuyerDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'" + " and belonging to state of 'OTHER TERRITORY' then PIN code should be 999999";
                                    return null;
                                }
                            }
                            else
                            {
                                if (_GetPinState <= 0)
                                {
                                    strError = "Buyer Pin " + eInvoiceData.BuyerDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'";
                                    return null;
                                }
                            }
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Pin.ToString())) { strError = "Buyer Pin is mandatory"; return null; }
                            if (eInvoiceData.BuyerDtls.Pin.ToString().Length > 6) { strError = "Buyer Pin length can not exceed 6"; return null; }
                            // Any PIN that is not 6 digits is rejected, including 0 from a blank
                            // or unparsable entry.
                            if (eInvoiceData.BuyerDtls.Pin.ToString().Length < 6) { strError = "Buyer Pin must be between 100000 to 999999"; return null; }
                        }
                    }
                }

                #endregion

                #region Dispatch Details                
                DispDtls _DispDtls = new DispDtls();

                // TransType 1 and 2 send no dispatch block. Because _DispDtls is still an empty
                // object, its Stcd is blank and the check below is skipped.
                if (TransType == 1 || TransType == 2)
                {
                    eInvoiceData.DispDtls = null;
                }
                else
                {
                    // Dispatch name and first address line are copied as stored. Only the second
                    // address line turns blank into null.
                    _DispDtls.Nm = _EInvoiceData[0].DispatchNm;
                    _DispDtls.Addr1 = _EInvoiceData[0].DispatchAddr1;
                    _DispDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchAddr2) ? null : _EInvoiceData[0].DispatchAddr2;
                    iStateShort = 0;
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].DispatchLoc) && (Int32.TryParse(_EInvoiceData[0].DispatchLoc, out iStateShort)))
                    {
                    }
                    if (iStateShort > 0)
                    {
                        _DispDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchLoc))
                        {
                            _DispDtls.Loc = _EInvoiceData[0].DispatchLoc;
                        }
                        else
                        {
                            _DispDtls.Loc = "";
                        }
                    }
                    // Example: " 560 001" becomes 560001. "56A001" fails to parse and becomes 0,
                    // which then fails the length check below when the dispatch state is known.
                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].DispatchPin))
                    {
                        _EInvoiceData[0].DispatchPin = _EInvoiceData[0].DispatchPin.Replace(" ", "");
                        iStateShort = 0;
                        if (Int32.TryParse(_EInvoiceData[0].DispatchPin, out iStateShort))
                        {
                        }
                        _DispDtls.Pin = iStateShort;
                    }
                    else
                    {
                        _DispDtls.Pin = 0;
                    }
                    iStateShort = 0;
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].DispatchStcd))
                    {
                        // DispatchStcd holds a state name, not an id, so it goes through the name
                        // lookup. A result of 0 skips the dispatch PIN check.
                        iGetStateTin = _BLGen.GetStateTINFromName(_EInvoiceData[0].DispatchStcd);
                        _DispDtls.Stcd = Convert.ToString(iGetStateTin);
                    }
                    else
                    {
                        _DispDtls.Stcd = "0";
                    }

                    eInvoiceData.DispDtls = _DispDtls;
                }

                if (_DispDtls != null)
                {
                    if (!string.IsNullOrWhiteSpace(_DispDtls.Stcd) && _DispDtls.Stcd != "0")
                    {
                        // Unlike the buyer and shipping checks, codes 96 and 97 have no special
                        // case here. Any known state needs a 6-digit PIN, and only 999999 bypasses
                        // the lookup.
                        if (_DispDtls.Pin.ToString().Length == 6)
                        {
                            // PIN 999999 passes dispatch validation for any state without a
                            // lookup.
                            if (_DispDtls.Pin != 999999)
                            {
                                string _GetPOS_FromStateTin = _BLGen.GetPlaceofsupplyNameById(Convert.ToInt32(_DispDtls.Stcd));
                                Int32 _GetPinState = _BLGen.GetPincode_fromState(_GetPOS_FromStateTin, _DispDtls.Pin.ToString());
                                if (_GetPinState <= 0)
                                {
                                    strError = "Dispatch Pin " + _DispDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'";
                                    return null;
                                }
                            }

                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(_DispDtls.Pin.ToString())) { strError = "Dispatch Pin is mandatory"; return null; }
                            if (_DispDtls.Pin.ToString().Length > 6) { strError = "Dispatch Pin length can not exceed 6"; return null; }
                            // Example: a dispatch PIN of 56001 has 5 digits and fails here with
                            // the range message.
                            if (_DispDtls.Pin.ToString().Length < 6) { strError = "Dispatch Pin must be between 100000 to 999999"; return null; }
                        }
                    }
                }
                #endregion

                #region Shipping Detail

                ShipDtls _ShipingDtls = new ShipDtls();
                // The export port decides whether TransType 1 and 3 send a shipping block at all,
                // and whether an export sends one for other transaction types.
                string ExportPort = _EInvoiceData[0].ExportPort;

                // For TransType 1 and 3, shipping is sent only for exports with a port. Export
                // supply types use the buyer's identity with the shipping address. SEZ and
                // deemed-export types copy the buyer block.
                if (TransType == 1 || TransType == 3)
                {
                    // For TransType 1 and 3, a run that is not an export, or an export with no
                    // port, leaves ShipDtls null.
                    if (bExpImpType && !string.IsNullOrWhiteSpace(ExportPort))
                    {
                        if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                        {
                            _ShipingDtls = new ShipDtls();

                            // BuyerDtls is always set by one of the buyer branches above, so it is
                            // not null here.
                            _ShipingDtls.Gstin = string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Gstin) ? null : eInvoiceData.BuyerDtls.Gstin;
                            _ShipingDtls.LglNm = eInvoiceData.BuyerDtls.LglNm;
                            _ShipingDtls.TrdNm = string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.TrdNm) ? null : eInvoiceData.BuyerDtls.TrdNm;
                            // Address fields come from the voucher's shipping columns, while GSTIN
                            // and names are copied from the buyer block built earlier. This region
                            // must therefore run after the buyer region.
                            _ShipingDtls.Addr1 = _EInvoiceData[0].ShippingAddr1;
                            _ShipingDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingAddr2) ? null : _EInvoiceData[0].ShippingAddr2;
                            iStateShort = 0;
                            // Here the parse and the positive test share one condition. The
                            // outcome is the same as the separate steps used elsewhere: an id
                            // above 0 is looked up, and any other text is sent as is.
                            if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingLoc) && (Int32.TryParse(_EInvoiceData[0].ShippingLoc, out iStateShort)) && iStateShort > 0)
                            {
                                _ShipingDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                            }
                            else if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingLoc))
                            {
                                _ShipingDtls.Loc = _EInvoiceData[0].ShippingLoc;
                            }
                            else
                            {
                                _ShipingDtls.Loc = "";
                            }
                            if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingPin))
                            {
                                _EInvoiceData[0].ShippingPin = _EInvoiceData[0].ShippingPin.Replace(" ", "");
                                iStateShort = 0;
                                if (Int32.TryParse(_EInvoiceData[0].ShippingPin, out iStateShort))
                                {
                                }
                                _ShipingDtls.Pin = iStateShort;
                            }
                            else
                            {
                                _ShipingDtls.Pin = 0;
                            }
                            iStateShort = 0;
                            if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingStcd))
                            {
                                iGetStateTin = _BLGen.GetStateTINFromName(_EInvoiceData[0].ShippingStcd);
                                // On this path the state is mapped from 99 to 96 while building,
                                // so a raw 99 never reaches the shipping state code.
                                if (iGetStateTin == 99)
                                {
                                    iGetStateTin = 96;
                                }
                                _ShipingDtls.Stcd = Convert.ToString(iGetStateTin);
                            }
                            else
                            {
                                _ShipingDtls.Stcd = "0";
                            }

                            eInvoiceData.ShipDtls = _ShipingDtls;
                        }
                        else if (_EInvTransDtls.SupTyp == "SEZWP" || _EInvTransDtls.SupTyp == "SEZWOP" || _EInvTransDtls.SupTyp == "DEXP")
                        {
                            _ShipingDtls = new ShipDtls();

                            // SEZ and deemed-export shipping copies every buyer field, so its PIN
                            // and state match the buyer's and pass through the same PIN check
                            // again below.
                            _ShipingDtls.Gstin = string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Gstin) ? null : eInvoiceData.BuyerDtls.Gstin;
                            _ShipingDtls.LglNm = eInvoiceData.BuyerDtls.LglNm;
                            _ShipingDtls.TrdNm = string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.TrdNm) ? null : eInvoiceData.BuyerDtls.TrdNm;
                            _ShipingDtls.Addr1 = eInvoiceData.BuyerDtls.Addr1;
                            _ShipingDtls.Addr2 = string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Addr2) ? null : eInvoiceData.BuyerDtls.Addr2;
                            _ShipingDtls.Loc = eInvoiceData.BuyerDtls.Loc;
                            _ShipingDtls.Pin = eInvoiceData.BuyerDtls.Pin;
                            _ShipingDtls.Stcd = eInvoiceData.BuyerDtls.Stcd;

                            eInvoiceData.ShipDtls = _ShipingDtls;
                        }
                        else
                        {
                            // Any other supply type sends no shipping block for TransType 1 and 3,
                            // even when a port is given.
                            eInvoiceData.ShipDtls = null;
                        }
                    }
                    else
                    {
                        eInvoiceData.ShipDtls = null;
                    }
                }
                else
                {
                    // For other types, an export with no port sends no shipping block. Every other
                    // case sends one built from the shipping fields.
                    if (bExpImpType && string.IsNullOrWhiteSpace(ExportPort) && (eInvoiceData.TranDtls.SupTyp == "EXPWP" || eInvoiceData.TranDtls.SupTyp == "EXPWOP"))
                    {
                        eInvoiceData.ShipDtls = null;
                    }
                    else
                    {
                        // For TransType values other than 1 and 3, the block is built for domestic
                        // supplies too, entirely from the voucher's shipping columns. GSTIN and
                        // trade name turn to null when blank.
                        _ShipingDtls = new ShipDtls();
                        _ShipingDtls.Gstin = string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingGstin) ? null : _EInvoiceData[0].ShippingGstin;
                        _ShipingDtls.LglNm = _EInvoiceData[0].ShippingLglNm;
                        _ShipingDtls.TrdNm = string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingTrdNm) ? null : _EInvoiceData[0].ShippingTrdNm;
                        _ShipingDtls.Addr1 = _EInvoiceData[0].ShippingAddr1;
                        _ShipingDtls.Addr2 = string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingAddr2) ? null : _EInvoiceData[0].ShippingAddr2;
                        iStateShort = 0;
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingLoc) && (Int32.TryParse(_EInvoiceData[0].ShippingLoc, out iStateShort)))
                        {
                        }
                        if (iStateShort > 0)
                        {
                            _ShipingDtls.Loc = _BLGen.GetCityMasterValue(iStateShort);
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingLoc))
                            {
                                _ShipingDtls.Loc = _EInvoiceData[0].ShippingLoc;
                            }
                            else
                            {
                                _ShipingDtls.Loc = "";
                            }

                        }
                        if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ShippingPin))
                        {
                            _EInvoiceData[0].ShippingPin = _EInvoiceData[0].ShippingPin.Replace(" ", "");
                            iStateShort = 0;
                            if (Int32.TryParse(_EInvoiceData[0].ShippingPin, out iStateShort))
                            {
                            }
                            _ShipingDtls.Pin = iStateShort;
                        }
                        else
                        {
                            _ShipingDtls.Pin = 0;
                        }
                        iStateShort = 0;
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].ShippingStcd))
                        {
                            iGetStateTin = _BLGen.GetStateTINFromName(_EInvoiceData[0].ShippingStcd);
                            _ShipingDtls.Stcd = Convert.ToString(iGetStateTin);
                        }
                        else
                        {
                            _ShipingDtls.Stcd = "0";
                        }
                        // Only export supply types get the 99-to-96 mapping on the shipping state.
                        // Domestic shipping keeps whatever code the name lookup returned.
                        if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                        {
                            if (_ShipingDtls.Stcd == "99")
                            {
                                _ShipingDtls.Stcd = "96";
                            }
                        }

                        eInvoiceData.ShipDtls = _ShipingDtls;
                    }
                }

                // When ShipDtls was set to null, _ShipingDtls may still be a fresh, unsent object.
                // Its blank Stcd then skips the PIN check.
                if (_ShipingDtls != null)
                {
                    if (!string.IsNullOrWhiteSpace(_ShipingDtls.Stcd) && _ShipingDtls.Stcd != "96" && _ShipingDtls.Stcd != "0")
                    {
                        if (_ShipingDtls.Pin.ToString().Length == 6)
                        {
                            string _GetPOS_FromStateTin = _BLGen.GetPlaceofsupplyNameById(Convert.ToInt32(_ShipingDtls.Stcd));
                            Int32 _GetPinState = _BLGen.GetPincode_fromState(_GetPOS_FromStateTin, _ShipingDtls.Pin.ToString());
                            if (_ShipingDtls.Stcd == "97")
                            {
                                if (_ShipingDtls.Pin != 999999)
                                {
                                    strError = "ShipDtls Pin " + _ShipingDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'" + " and belonging to state of 'OTHER TERRITORY' then PIN code should be 999999";
                                    return null;
                                }
                            }
                            else
                            {
                                if (_GetPinState <= 0)
                                {
                                    strError = "ShipDtls Pin " + _ShipingDtls.Pin.ToString() + " is not valid for the selected State '" + _GetPOS_FromStateTin + "'";
                                    return null;
                                }
                            }

                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(_ShipingDtls.Pin.ToString())) { strError = "ShipDtls Pin is mandatory"; return null; }
                            if (_ShipingDtls.Pin.ToString().Length > 6) { strError = "ShipDtls Pin length can not exceed 6"; return null; }
                            if (_ShipingDtls.Pin.ToString().Length < 6) { strError = "ShipDtls Pin must be between 100000 to 999999"; return null; }
                        }
                    }
                }
                #endregion

                #region Item Details
                // Note rows take over item building when bCNDN is set, or when any note rows were
                // passed even though bCNDN is false.
                if (bCNDN || _EInvoiceCNDNData.Count > 0)
                {
                    List<ItemList> ListItemList = new List<ItemList>();
                    decimal dTSSAssVal = 0.00m;
                    decimal dTSSCgstVal = 0.00m;
                    decimal dTSSSgstVal = 0.00m;
                    decimal dTSSIgstVal = 0.00m;
                    decimal dTSSCesVal = 0.00m;
                    decimal dTSSStCesVal = 0.00m;
                    decimal dTSSDiscount = 0.00m;
                    decimal dTSSOthChrg = 0.00m;
                    decimal dTSSRndOffAmt = 0.0m;
                    decimal dTSSTotInvVal = 0.00m;
                    int iSerialNo = 0;

                    // Note rows are handled in the given order with no merging, even when HSN-wise
                    // invoicing is on. UoM and exchange-rate settings are not applied either.
                    foreach (EInvoiceCNDNDtls _EInvoiceCNDNDtls in _EInvoiceCNDNData)
                    {
                        ItemList itemlst = new ItemList();
                        decimal dQty = 0.00M;
                        decimal dFreeQty = 0.00M;
                        decimal dUnitPrice = 0.00M;
                        decimal dTotAmount = 0.00M;
                        decimal dDiscount = 0.00M;
                        decimal dOthChrg = 0.00M;
                        decimal dAssAmt = 0.00M;
                        decimal dCgstRt = 0.00M;
                        decimal dSgstRt = 0.00M;
                        decimal dIgstRt = 0.00M;
                        decimal dCesRt = 0.00M;
                        decimal dCgstAmt = 0.00M;
                        decimal dSgstAmt = 0.00M;
                        decimal dIgstAmt = 0.00M;
                        decimal dCesAmt = 0.00M;
                        decimal dCesNonAdvlAmt = 0.00M;
                        decimal dStateCesRt = 0.00M;
                        decimal dStateCesAmt = 0.00M;
                        decimal dStateCesNonAdvlAmt = 0.00M;
                        decimal dTotItemVal = 0.00M;

                        // Rows flagged as other charges do not become item lines. Their taxable
                        // value only adds to the document other-charges total, and the serial
                        // number skips them.
                        if (_EInvoiceCNDNDtls.OtherCharges == 1)
                        {
                            // Example: two charge rows with taxable values 50 and 25 give OthChrg
                            // 75 and add 75 to the invoice total, but produce no item line.
                            dTSSOthChrg += _EInvoiceCNDNDtls.TaxableValue;
                        }
                        else
                        {
                            iSerialNo += 1;
                            itemlst.SlNo = Convert.ToString(iSerialNo);
                            itemlst.PrdDesc = _EInvoiceCNDNDtls.Product;
                            itemlst.IsServc = _EInvoiceCNDNDtls.IsServc;
                            itemlst.HsnCd = _EInvoiceCNDNDtls.HSN;
                            itemlst.Barcde = null;
                            // Service lines send a blank unit as null, so the field is dropped.
                            // Goods lines send it as empty text, so the field stays in the JSON.
                            if (itemlst.IsServc == "Y")
                            {
                                itemlst.Unit = string.IsNullOrWhiteSpace(_EInvoiceCNDNDtls.FUnits) ? null : _EInvoiceCNDNDtls.FUnits.ToUpper();
                            }
                            else
                            {
                                itemlst.Unit = string.IsNullOrWhiteSpace(_EInvoiceCNDNDtls.FUnits) ? "" : _EInvoiceCNDNDtls.FUnits.ToUpper();
                            }
                            dTotAmount = _EInvoiceCNDNDtls.TaxableValue;
                            // Discount and other charges are always 0 here, so the assessable
                            // amount equals the taxable value.
                            dAssAmt = dTotAmount - dDiscount + dOthChrg;
                            // A rate of exactly 0.125 is rounded to 3 places so it is not cut to
                            // 0.13. Example: 0.125 + 0.125 gives a GstRt of 0.25, where 0.13 +
                            // 0.13 would give 0.26.
                            if (_EInvoiceCNDNDtls.CGSTRate == Convert.ToDecimal(0.125))
                            {
                                dCgstRt = Math.Round(_EInvoiceCNDNDtls.CGSTRate, 3);
                            }
                            else
                            {
                                dCgstRt = Math.Round(_EInvoiceCNDNDtls.CGSTRate, 2);
                            }

                            // Tax amounts are rounded to 2 places but not made absolute, so
                            // negative note amounts keep their sign, unlike the voucher-row path.
                            dCgstAmt = Math.Round(_EInvoiceCNDNDtls.CGST, 2);
                            if (_EInvoiceCNDNDtls.SGSTRate == Convert.ToDecimal(0.125))
                            {
                                dSgstRt = Math.Round(_EInvoiceCNDNDtls.SGSTRate, 3);
                            }
                            else
                            {
                                dSgstRt = Math.Round(_EInvoiceCNDNDtls.SGSTRate, 2);
                            }
                            dSgstAmt = Math.Round(_EInvoiceCNDNDtls.SGST, 2);
                            // IGST and cess rates have no 3-place case and are always rounded to 2
                            // places.
                            dIgstRt = Math.Round(_EInvoiceCNDNDtls.IGSTRate, 2);
                            dIgstAmt = Math.Round(_EInvoiceCNDNDtls.IGST, 2);
                            dCesRt = Math.Round(_EInvoiceCNDNDtls.CessRate, 2);
                            dCesAmt = Math.Round(_EInvoiceCNDNDtls.Cess, 2);
                            // The note line total leaves out state cess and other charges, and
                            // both of these stay 0 on note lines.
                            dTotItemVal = dAssAmt + dCgstAmt + dSgstAmt + dIgstAmt + dCesAmt + dCesNonAdvlAmt;

                            // Quantity, free quantity and unit price are always sent as 0 on note
                            // lines. Only amounts and rates carry values.
                            itemlst.Qty = dQty;
                            itemlst.FreeQty = dFreeQty;
                            itemlst.UnitPrice = dUnitPrice;
                            itemlst.TotAmt = Math.Round(dTotAmount, 2);
                            itemlst.Discount = dDiscount;
                            itemlst.OthChrg = dOthChrg;
                            itemlst.AssAmt = Math.Round(dAssAmt, 2);
                            // Example: CGST 9 and SGST 9 give GstRt 18. IGST 18 alone gives the
                            // same rate.
                            itemlst.GstRt = Math.Round(dCgstRt + dSgstRt + dIgstRt, 2);
                            itemlst.CesRt = dCesRt;
                            itemlst.CgstAmt = dCgstAmt;
                            itemlst.SgstAmt = dSgstAmt;
                            itemlst.IgstAmt = dIgstAmt;
                            itemlst.CesAmt = dCesAmt;
                            itemlst.CesNonAdvlAmt = dCesNonAdvlAmt;
                            itemlst.StateCesRt = dStateCesRt;
                            itemlst.StateCesAmt = dStateCesAmt;
                            itemlst.StateCesNonAdvlAmt = dStateCesNonAdvlAmt;
                            itemlst.TotItemVal = Math.Round(dTotItemVal, 2);

                            // dAssAmt is added unrounded, while the line shows its rounded AssAmt.
                            // The document total is rounded once, when ValDtls is filled.
                            dTSSAssVal += dAssAmt;
                            dTSSCgstVal += dCgstAmt;
                            dTSSSgstVal += dSgstAmt;
                            dTSSIgstVal += dIgstAmt;
                            dTSSCesVal += (dCesAmt + dCesNonAdvlAmt);
                            dTSSStCesVal += (dStateCesAmt + dStateCesNonAdvlAmt);
                            dTSSTotInvVal += dTotItemVal;

                            // The batch object is replaced by null at once, so note lines never
                            // carry batch details.
                            BchDtls _BchDtls = new BchDtls();
                            _BchDtls = null;
                            itemlst.BchDtls = _BchDtls;

                            // Attribute details are also always null, so they are dropped from
                            // every line.
                            List<AttribDtls> AttribItem = new List<AttribDtls>();
                            AttribItem = null;
                            itemlst.AttribDtls = AttribItem;


                            ListItemList.Add(itemlst);
                        }
                    }

                    ValDtls _ValDtls = new ValDtls();
                    _ValDtls.AssVal = Math.Round(dTSSAssVal, 2);
                    _ValDtls.CgstVal = Math.Round(dTSSCgstVal, 2);
                    _ValDtls.SgstVal = Math.Round(dTSSSgstVal, 2);
                    _ValDtls.IgstVal = Math.Round(dTSSIgstVal, 2);
                    _ValDtls.CesVal = Math.Round(dTSSCesVal, 2);
                    _ValDtls.StCesVal = Math.Round(dTSSStCesVal, 2);
                    _ValDtls.Discount = Math.Round(dTSSDiscount, 2);
                    _ValDtls.OthChrg = Math.Round(dTSSOthChrg, 2);
                    // Round-off is never read for note rows, so it stays 0 and adds nothing to the
                    // total.
                    _ValDtls.RndOffAmt = Math.Round(dTSSRndOffAmt, 2);
                    // For credit and debit notes, the discount is added rather than subtracted.
                    // The discount total always stays 0 in this branch, so only other charges and
                    // round-off change the total.
                    dTSSTotInvVal = dTSSTotInvVal + dTSSDiscount + dTSSOthChrg + dTSSRndOffAmt;
                    _ValDtls.TotInvVal = Math.Round(dTSSTotInvVal, 2);

                    eInvoiceData.ItemList = ListItemList;
                    eInvoiceData.ValDtls = _ValDtls;
                }
                else
                {
                    // Voucher-row path: lines come from _EInvoiceData, may be converted to base
                    // units and merged by HSN, and have their amounts made positive and converted
                    // at the exchange rate.
                    List<ItemList> ListItemList = new List<ItemList>();
                    decimal dTSSAssVal = 0.00m;
                    decimal dTSSCgstVal = 0.00m;
                    decimal dTSSSgstVal = 0.00m;
                    decimal dTSSIgstVal = 0.00m;
                    decimal dTSSCesVal = 0.00m;
                    decimal dTSSStCesVal = 0.00m;
                    decimal dTSSDiscount = 0.00m;
                    decimal dTSSOthChrg = 0.00m;
                    decimal dTSSRndOffAmt = 0.0m;
                    decimal dTSSTotInvVal = 0.00m;

                    // _EInvoiceItems is the list the item loop walks. _EInvoiceRepeatItems keeps a
                    // description for each source row and is used only when merging.
                    List<EInvoiceData> _EInvoiceItems = new List<EInvoiceData>();
                    List<EInvoiceData> _EInvoiceRepeatItems = new List<EInvoiceData>();

                    // Base quantity and base unit replace the entered ones before any grouping, so
                    // HSN-wise merging groups on the base UoM.
                    if (_GSTPref.bReportUOM)
                    {
                        foreach (EInvoiceData _EInvoice in _EInvoiceData)
                        {
                            // This overwrites the caller's rows, so the base quantity and unit
                            // stay in _EInvoiceData after the call.
                            _EInvoice.ItemQty = _EInvoice.ItemBaseQty;
                            _EInvoice.ItemUnitDesc = string.IsNullOrWhiteSpace(_EInvoice.ItemBaseUnitDesc) ? "" : _EInvoice.ItemBaseUnitDesc.ToUpper();
                        }
                    }

                    // When invoicing HSN wise, lines are merged by HSN, rate and UoM and take the description of the first matching line.
                    if (_GSTPref.beInvHSNWise)
                    {
                        // This grouping keeps each source row's description together with its
                        // grouping fields. It is ordered by BodyId, so the first match below is
                        // the earliest line.
                        _EInvoiceRepeatItems = _EInvoiceData.GroupBy(x => new { x.BodyId, x.ItemPrdDesc, x.ItemHsnCd, x.IsServc, x.ItemUnitDesc, x.ItemUnitPrice, x.ItemCgstRt, x.ItemSgstRt, x.ItemIgstRt, x.ItemCesRt, x.ItemCesNonAdVal, x.ItemStateCesNonAdvlAmt, x.ItemStateCes, x.ItemBchDtls, x.ItemExpDt, x.ItemWrDt }).Select(y => new EInvoiceData
                        {
                            BodyId = y.Key.BodyId,
                            ItemPrdDesc = y.Key.ItemPrdDesc,
                            ItemHsnCd = y.Key.ItemHsnCd,
                            IsServc = y.Key.IsServc,
                            ItemUnitDesc = y.Key.ItemUnitDesc,
                            ItemUnitPrice = y.Key.ItemUnitPrice,
                            ItemCgstRt = y.Key.ItemCgstRt,
                            ItemSgstRt = y.Key.ItemSgstRt,
                            ItemIgstRt = y.Key.ItemIgstRt,
                            ItemCesRt = y.Key.ItemCesRt,
                            ItemCesNonAdVal = y.Key.ItemCesNonAdVal,
                            ItemStateCesNonAdvlAmt = y.Key.ItemStateCesNonAdvlAmt,
                            ItemStateCes = y.Key.ItemStateCes,
                            ItemBchDtls = y.Key.ItemBchDtls,
                            ItemExpDt = y.Key.ItemExpDt,
                            ItemWrDt = y.Key.ItemWrDt
                        }).OrderBy(x => x.BodyId).ToList();

                        // Shared out target for the TryParse tests inside the sums. Each lambda
                        // tests its own field and then converts that field again.
                        decimal dGTempVal = 0;
                        // The description and BodyId are left out of this key, so lines with the
                        // same HSN, rates, unit, price and batch collapse into one. Their
                        // quantities and calculated amounts are summed. Values that do not parse
                        // count as 0. Quantity keeps negatives; free quantity and taxes keep only
                        // positives.
                        _EInvoiceItems = _EInvoiceData.GroupBy(x => new { x.ItemHsnCd, x.IsServc, x.ItemUnitDesc, x.ItemUnitPrice, x.ItemCgstRt, x.ItemSgstRt, x.ItemIgstRt, x.ItemCesRt, x.ItemCesNonAdVal, x.ItemStateCesNonAdvlAmt, x.ItemStateCes, x.ItemBchDtls, x.ItemExpDt, x.ItemWrDt }).Select(y => new EInvoiceData
                        {
                            ItemHsnCd = y.Key.ItemHsnCd,
                            IsServc = y.Key.IsServc,
                            ItemUnitDesc = y.Key.ItemUnitDesc,
                            ItemUnitPrice = y.Key.ItemUnitPrice,
                            ItemCgstRt = y.Key.ItemCgstRt,
                            ItemSgstRt = y.Key.ItemSgstRt,
                            ItemIgstRt = y.Key.ItemIgstRt,
                            ItemCesRt = y.Key.ItemCesRt,
                            ItemCesNonAdVal = y.Key.ItemCesNonAdVal,
                            ItemStateCesNonAdvlAmt = y.Key.ItemStateCesNonAdvlAmt,
                            ItemStateCes = y.Key.ItemStateCes,
                            ItemBchDtls = y.Key.ItemBchDtls,
                            ItemExpDt = y.Key.ItemExpDt,
                            ItemWrDt = y.Key.ItemWrDt,
                            ItemQty = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemQty) && decimal.TryParse(z.ItemQty, out dGTempVal) && dGTempVal != 0) ? Convert.ToDecimal(z.ItemQty) : 0)),
                            ItemFreeQty = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemFreeQty) && decimal.TryParse(z.ItemFreeQty, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemFreeQty) : 0)),
                            ItemTotAmtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemTotAmtCalcValue) && decimal.TryParse(z.ItemTotAmtCalcValue, out dGTempVal)) ? Convert.ToDecimal(z.ItemTotAmtCalcValue) : 0)),
                            ItemDiscountCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemDiscountCalcValue) && decimal.TryParse(z.ItemDiscountCalcValue, out dGTempVal)) ? Convert.ToDecimal(z.ItemDiscountCalcValue) : 0)),
                            ItemOthChrgCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemOthChrgCalcValue) && decimal.TryParse(z.ItemOthChrgCalcValue, out dGTempVal)) ? Convert.ToDecimal(z.ItemOthChrgCalcValue) : 0)),
                            ItemCgstRtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemCgstRtCalcValue) && decimal.TryParse(z.ItemCgstRtCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemCgstRtCalcValue) : 0)),
                            ItemSgstRtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemSgstRtCalcValue) && decimal.TryParse(z.ItemSgstRtCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemSgstRtCalcValue) : 0)),
                            ItemIgstRtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemIgstRtCalcValue) && decimal.TryParse(z.ItemIgstRtCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemIgstRtCalcValue) : 0)),
                            ItemCesRtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemCesRtCalcValue) && decimal.TryParse(z.ItemCesRtCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemCesRtCalcValue) : 0)),
                            ItemCesNonAdValCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemCesNonAdValCalcValue) && decimal.TryParse(z.ItemCesNonAdValCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemCesNonAdValCalcValue) : 0)),
                            ItemStateCesNonAdvlAmtCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemStateCesNonAdvlAmtCalcValue) && decimal.TryParse(z.ItemStateCesNonAdvlAmtCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemStateCesNonAdvlAmtCalcValue) : 0)),
                            ItemStateCesCalcValue = Convert.ToString(y.Sum(z => (!string.IsNullOrWhiteSpace(z.ItemStateCesCalcValue) && decimal.TryParse(z.ItemStateCesCalcValue, out dGTempVal) && dGTempVal > 0) ? Convert.ToDecimal(z.ItemStateCesCalcValue) : 0))
                        }).ToList();

                        // Starts empty, so the first merged line always takes the first-group
                        // path.
                        string strPrdDesc = string.Empty;
                        // GroupBy keeps the order in which each key first appears in the voucher
                        // rows, so merged lines follow that order.
                        foreach (EInvoiceData _EInvoice in _EInvoiceItems)
                        {
                            // strPrdDesc holds the previous HSN code, despite its name. The first
                            // group of an HSN overwrites every matching group's description. Later
                            // groups with the same HSN fill in only blank descriptions.
                            if (strPrdDesc != _EInvoice.ItemHsnCd)
                            {
                                // The Count test keeps the [0] index on the next line from running
                                // on an empty match.
                                if (_EInvoiceRepeatItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt).Count() > 0)
                                {
                                    // Every key field is compared, so the first matching row lies
                                    // in the same group. Its description is carried onto the
                                    // merged line.
                                    string sTopPrdDesc = _EInvoiceRepeatItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt).ToList()[0].ItemPrdDesc;
                                    // The key covers every compared field, so this Where picks
                                    // only the current merged line. Example: three rows with the
                                    // same key, described A, B and C, where A has the lowest
                                    // BodyId, merge into one line described A.
                                    _EInvoiceItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt).ToList().ForEach(x => x.ItemPrdDesc = sTopPrdDesc);
                                }
                                // Storing the HSN sends a directly following merged line with the
                                // same HSN, such as one at another price, to the else branch.
                                strPrdDesc = _EInvoice.ItemHsnCd;
                            }
                            else
                            {
                                if (_EInvoiceRepeatItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt).Count() > 0)
                                {
                                    string sTopPrdDesc = _EInvoiceRepeatItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt).ToList()[0].ItemPrdDesc;
                                    // Merged lines are created without a description, so the blank
                                    // test holds on their first visit, and the first matching
                                    // row's description is set here too.
                                    _EInvoiceItems.Where(x => x.ItemHsnCd == _EInvoice.ItemHsnCd && x.IsServc == _EInvoice.IsServc && x.ItemUnitDesc == _EInvoice.ItemUnitDesc && x.ItemUnitPrice == _EInvoice.ItemUnitPrice && x.ItemCgstRt == _EInvoice.ItemCgstRt && x.ItemSgstRt == _EInvoice.ItemSgstRt && x.ItemIgstRt == _EInvoice.ItemIgstRt && x.ItemCesRt == _EInvoice.ItemCesRt && x.ItemCesNonAdVal == _EInvoice.ItemCesNonAdVal && x.ItemStateCesNonAdvlAmt == _EInvoice.ItemStateCesNonAdvlAmt && x.ItemStateCes == _EInvoice.ItemStateCes && x.ItemBchDtls == _EInvoice.ItemBchDtls && x.ItemExpDt == _EInvoice.ItemExpDt && x.ItemWrDt == _EInvoice.ItemWrDt && string.IsNullOrWhiteSpace(x.ItemPrdDesc)).ToList().ForEach(x => x.ItemPrdDesc = sTopPrdDesc);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without HSN merging, each voucher row becomes its own line in the given
                        // order, and the loop reads the caller's list directly.
                        _EInvoiceItems = _EInvoiceData;
                    }


                    // The parsed value is always replaced by its absolute value. If parsing fails,
                    // or the rate is 0, dExRate falls back to 1.
                    decimal dExRate = 1.00M;
                    decimal dLocalRate = 1.00M;
                    decimal dTransRate = 1.00M;

                    // Only the first row supplies the exchange rate, round-off, discount, other
                    // charges and header fields. A call with an empty list fails at the first [0]
                    // access and is caught below.
                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].fExchangeRate) && decimal.TryParse(_EInvoiceData[0].fExchangeRate, out dExRate))
                    {
                        // Example: a stored rate of "-83.5" is used as 83.5.
                        dExRate = Math.Abs(Convert.ToDecimal(_EInvoiceData[0].fExchangeRate));
                    }
                    if (dExRate == 0) { dExRate = 1.00M; }

                    // Only one of the two rates takes the exchange rate; the other stays 1. In
                    // transaction-currency mode, only the unit price is divided. In local mode,
                    // every calculated amount is multiplied.
                    if (_GSTPref.bReportTransCurrency)
                    {
                        dTransRate = dExRate;
                    }
                    else
                    {
                        dLocalRate = dExRate;
                    }

                    // Serial numbers run from 1 over the final list, so merged lines are numbered
                    // after merging.
                    int iSlNo = 0;
                    foreach (EInvoiceData _EInvoice in _EInvoiceItems)
                    {
                        iSlNo = iSlNo + 1;
                        ItemList itemlst = new ItemList();
                        decimal dQty = 0;
                        // dQty is only the out target for each TryParse and is reset to 0 before
                        // every test. dItemQty holds the quantity that is sent.
                        decimal dItemQty = 0.00M;
                        decimal dFreeQty = 0.00M;
                        decimal dUnitPrice = 0.00M;
                        decimal dTotAmount = 0.00M;
                        decimal dDiscount = 0.00M;
                        decimal dOthChrg = 0.00M;
                        decimal dAssAmt = 0.00M;
                        decimal dCgstRt = 0.00M;
                        decimal dSgstRt = 0.00M;
                        decimal dIgstRt = 0.00M;
                        decimal dCesRt = 0.00M;
                        decimal dCgstAmt = 0.00M;
                        decimal dSgstAmt = 0.00M;
                        decimal dIgstAmt = 0.00M;
                        decimal dCesAmt = 0.00M;
                        decimal dCesNonAdvlAmt = 0.00M;
                        decimal dStateCesRt = 0.00M;
                        decimal dStateCesAmt = 0.00M;
                        decimal dStateCesNonAdvlAmt = 0.00M;
                        decimal dTotItemVal = 0.00M;

                        itemlst.SlNo = Convert.ToString(iSlNo);
                        itemlst.PrdDesc = _EInvoice.ItemPrdDesc;
                        itemlst.IsServc = _EInvoice.IsServc;
                        itemlst.HsnCd = _EInvoice.ItemHsnCd;
                        itemlst.Barcde = null;
                        if (itemlst.IsServc == "Y")
                        {
                            itemlst.Unit = string.IsNullOrWhiteSpace(_EInvoice.ItemUnitDesc) ? null : _EInvoice.ItemUnitDesc.ToUpper();
                        }
                        else
                        {
                            itemlst.Unit = string.IsNullOrWhiteSpace(_EInvoice.ItemUnitDesc) ? "" : _EInvoice.ItemUnitDesc.ToUpper();
                        }


                        // A quantity is taken only when it is non-zero; negative values become
                        // positive through Math.Abs. Free quantity, price and tax amounts are
                        // taken only when they are greater than 0, so negatives stay 0.
                        if (!string.IsNullOrEmpty(_EInvoice.ItemQty) && decimal.TryParse(_EInvoice.ItemQty, out dQty) && dQty != 0)
                        {
                            // Example: "-12.346" is sent as 12.35.
                            dItemQty = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemQty)), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemFreeQty) && decimal.TryParse(_EInvoice.ItemFreeQty, out dQty) && dQty > 0)
                        {
                            dFreeQty = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemFreeQty)), 2);

                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemUnitPrice) && decimal.TryParse(_EInvoice.ItemUnitPrice, out dQty) && dQty > 0)
                        {
                            // The price is made absolute and rounded before the currency division,
                            // so in transaction-currency mode it is rounded twice.
                            dUnitPrice = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemUnitPrice)), 2);

                            if (_GSTPref.bReportTransCurrency && dTransRate > 0)
                            {
                                // Example: price 830 at rate 83 gives 10.00. The rate > 0 guard
                                // prevents division by zero.
                                dUnitPrice = Math.Round(Math.Abs(dUnitPrice / dTransRate), 2);
                            }
                        }
                        dQty = 0;
                        // Unlike the tax fields, the taxable amount has no greater-than-zero test.
                        // A negative value is made positive and converted at dLocalRate.
                        if (!string.IsNullOrEmpty(_EInvoice.ItemTotAmtCalcValue) && decimal.TryParse(_EInvoice.ItemTotAmtCalcValue, out dQty))
                        {
                            // Example: 100.00 with exchange rate 83 in local reporting gives
                            // 8300.00. In transaction-currency mode dLocalRate is 1, and the
                            // amount is sent as stored.
                            dTotAmount = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemTotAmtCalcValue) * dLocalRate), 2);
                        }
                        // With a document-level Discount mapping, the line discount stays 0, so
                        // AssAmt is not reduced on any line and the discount is taken once at the
                        // footer.
                        if (!bDiscount)
                        {
                            dQty = 0;
                            if (!string.IsNullOrEmpty(_EInvoice.ItemDiscountCalcValue) && decimal.TryParse(_EInvoice.ItemDiscountCalcValue, out dQty))
                            {
                                // The line discount is made positive and converted. The
                                // gross-amount step then adds it back, or subtracts it, as a
                                // positive figure.
                                dDiscount = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemDiscountCalcValue) * dLocalRate), 2);
                            }
                        }
                        if (!bOtherCharges)
                        {
                            dQty = 0;
                            if (!string.IsNullOrEmpty(_EInvoice.ItemOthChrgCalcValue) && decimal.TryParse(_EInvoice.ItemOthChrgCalcValue, out dQty))
                            {
                                dOthChrg = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemOthChrgCalcValue) * dLocalRate), 2);
                            }
                        }

                        // When a calculated taxable amount exists, it becomes the assessable
                        // amount and the discount is added back to get the gross. Otherwise the
                        // gross is qty × price and the discount comes off. Example: taxable 900
                        // with discount 100 gives TotAmt 1000 and AssAmt 900.
                        if (dTotAmount > 0)
                        {
                            dAssAmt = dTotAmount;
                            dTotAmount = dTotAmount + (Math.Abs(dDiscount));

                        }
                        else
                        {
                            // dItemQty and dUnitPrice are already rounded to 2 places and made
                            // absolute, so this fallback works from rounded values.
                            dTotAmount = dItemQty * dUnitPrice;
                            // Example: qty 3 at 12.50 with discount 2.50 gives TotAmt 37.50 and
                            // AssAmt 35.00.
                            dAssAmt = dTotAmount - Math.Abs(dDiscount);
                        }

                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemCgstRt) && decimal.TryParse(_EInvoice.ItemCgstRt, out dQty) && dQty > 0)
                        {
                            // This is the same 3-place rule, but applied to the text, so "0.1250"
                            // also qualifies. Any other rate rounds to 2 places.
                            if (_EInvoice.ItemCgstRt.StartsWith("0.125"))
                            {
                                dCgstRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCgstRt)), 3);
                            }
                            else
                            {
                                dCgstRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCgstRt)), 2);
                            }
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemCgstRtCalcValue) && decimal.TryParse(_EInvoice.ItemCgstRtCalcValue, out dQty) && dQty > 0)
                        {
                            // Tax amounts use dLocalRate like the taxable amount, so in local mode
                            // every amount on the line is converted at the same rate.
                            dCgstAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCgstRtCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemSgstRt) && decimal.TryParse(_EInvoice.ItemSgstRt, out dQty) && dQty > 0)
                        {
                            if (_EInvoice.ItemSgstRt.StartsWith("0.125"))
                            {
                                dSgstRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemSgstRt)), 3);
                            }
                            else
                            {
                                dSgstRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemSgstRt)), 2);
                            }
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemSgstRtCalcValue) && decimal.TryParse(_EInvoice.ItemSgstRtCalcValue, out dQty) && dQty > 0)
                        {
                            dSgstAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemSgstRtCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        // IGST and cess rates never use the 3-place rule and always round to 2
                        // places.
                        if (!string.IsNullOrEmpty(_EInvoice.ItemIgstRt) && decimal.TryParse(_EInvoice.ItemIgstRt, out dQty) && dQty > 0)
                        {
                            dIgstRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemIgstRt)), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemIgstRtCalcValue) && decimal.TryParse(_EInvoice.ItemIgstRtCalcValue, out dQty) && dQty > 0)
                        {
                            dIgstAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemIgstRtCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemCesRt) && decimal.TryParse(_EInvoice.ItemCesRt, out dQty) && dQty > 0)
                        {
                            dCesRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCesRt)), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemCesRtCalcValue) && decimal.TryParse(_EInvoice.ItemCesRtCalcValue, out dQty) && dQty > 0)
                        {
                            dCesAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCesRtCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemCesNonAdValCalcValue) && decimal.TryParse(_EInvoice.ItemCesNonAdValCalcValue, out dQty) && dQty > 0)
                        {
                            dCesNonAdvlAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemCesNonAdValCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        // ItemStateCes is read as the state cess rate. The amount comes from
                        // ItemStateCesCalcValue below.
                        if (!string.IsNullOrEmpty(_EInvoice.ItemStateCes) && decimal.TryParse(_EInvoice.ItemStateCes, out dQty) && dQty > 0)
                        {
                            dStateCesRt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemStateCes)), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemStateCesCalcValue) && decimal.TryParse(_EInvoice.ItemStateCesCalcValue, out dQty) && dQty > 0)
                        {
                            dStateCesAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemStateCesCalcValue) * dLocalRate), 2);
                        }
                        dQty = 0;
                        if (!string.IsNullOrEmpty(_EInvoice.ItemStateCesNonAdvlAmtCalcValue) && decimal.TryParse(_EInvoice.ItemStateCesNonAdvlAmtCalcValue, out dQty) && dQty > 0)
                        {
                            dStateCesNonAdvlAmt = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoice.ItemStateCesNonAdvlAmtCalcValue) * dLocalRate), 2);
                        }

                        // Other charges are included in the line total but are not part of the
                        // assessable amount. The document AssVal therefore excludes them.
                        dTotItemVal = dAssAmt + dCgstAmt + dSgstAmt + dIgstAmt + dCesAmt + dOthChrg + dCesNonAdvlAmt + dStateCesAmt + dStateCesNonAdvlAmt;

                        itemlst.Qty = dItemQty;
                        itemlst.FreeQty = dFreeQty;
                        itemlst.UnitPrice = dUnitPrice;
                        // In the qty × price path the product can have up to 4 decimal places, so
                        // TotAmt is rounded again here.
                        itemlst.TotAmt = Math.Round(dTotAmount, 2);
                        itemlst.Discount = dDiscount;
                        itemlst.OthChrg = dOthChrg;
                        itemlst.AssAmt = Math.Round(dAssAmt, 2);
                        itemlst.GstRt = Math.Round(dCgstRt + dSgstRt + dIgstRt, 2);
                        itemlst.CesRt = dCesRt;
                        itemlst.CgstAmt = dCgstAmt;
                        itemlst.SgstAmt = dSgstAmt;
                        itemlst.IgstAmt = dIgstAmt;
                        itemlst.CesAmt = dCesAmt;
                        itemlst.CesNonAdvlAmt = dCesNonAdvlAmt;
                        itemlst.StateCesRt = dStateCesRt;
                        itemlst.StateCesAmt = dStateCesAmt;
                        itemlst.StateCesNonAdvlAmt = dStateCesNonAdvlAmt;
                        itemlst.TotItemVal = Math.Round(dTotItemVal, 2);

                        dTSSAssVal += dAssAmt;
                        dTSSCgstVal += dCgstAmt;
                        dTSSSgstVal += dSgstAmt;
                        dTSSIgstVal += dIgstAmt;
                        // Cess totals combine the ad valorem and non-ad-valorem amounts, and state
                        // cess does the same, matching what each line contributes to TotItemVal.
                        dTSSCesVal += (dCesAmt + dCesNonAdvlAmt);
                        dTSSStCesVal += (dStateCesAmt + dStateCesNonAdvlAmt);
                        dTSSTotInvVal += dTotItemVal;

                        BchDtls _BchDtls = new BchDtls();
                        // Batch details are sent only when a batch name exists. Expiry and
                        // warranty values are treated as packed integer dates and formatted as
                        // dd/MM/yyyy. A value of 0 or one that does not parse leaves the date out.
                        if (!string.IsNullOrWhiteSpace(_EInvoice.ItemBchDtls))
                        {
                            // The batch name is sent as stored. Expiry and warranty dates are
                            // added only alongside it.
                            _BchDtls.Nm = _EInvoice.ItemBchDtls;
                            iStateShort = 0;
                            if (!string.IsNullOrWhiteSpace(_EInvoice.ItemExpDt) && (int.TryParse(_EInvoice.ItemExpDt, out iStateShort) && iStateShort > 0))
                            {
                                // The conversion goes through a string and back, so the result
                                // depends on the current culture's date format.
                                string _BillMonth = System.Convert.ToString(System.Convert.ToDateTime(_BLDate.IntToDateTime(iStateShort)));
                                DateTime _strCurBillMonth;
                                if (DateTime.TryParse(_BillMonth, out _strCurBillMonth))
                                {
                                    string strExpDt = ((_strCurBillMonth.Day.ToString().Length == 1) ? "0" + _strCurBillMonth.Day.ToString() : _strCurBillMonth.Day.ToString()) + "/" + ((_strCurBillMonth.Month.ToString().Length == 1) ? "0" + _strCurBillMonth.Month.ToString() : _strCurBillMonth.Month.ToString()) + "/" + _strCurBillMonth.Year;
                                    _BchDtls.ExpDt = strExpDt;
                                }
                            }
                            else
                            {
                                // A missing, zero or non-numeric expiry value leaves ExpDt null,
                                // while the batch name is still sent.
                                _BchDtls.ExpDt = null;
                            }
                            iStateShort = 0;
                            if (!string.IsNullOrWhiteSpace(_EInvoice.ItemWrDt) && (int.TryParse(_EInvoice.ItemWrDt, out iStateShort) && iStateShort > 0))
                            {
                                // Warranty dates go through the same conversion and hand padding
                                // as expiry dates.
                                string _BillMonth = System.Convert.ToString(System.Convert.ToDateTime(_BLDate.IntToDateTime(iStateShort)));
                                DateTime _strCurBillMonth;
                                if (DateTime.TryParse(_BillMonth, out _strCurBillMonth))
                                {
                                    string strWrDt = ((_strCurBillMonth.Day.ToString().Length == 1) ? "0" + _strCurBillMonth.Day.ToString() : _strCurBillMonth.Day.ToString()) + "/" + ((_strCurBillMonth.Month.ToString().Length == 1) ? "0" + _strCurBillMonth.Month.ToString() : _strCurBillMonth.Month.ToString()) + "/" + _strCurBillMonth.Year;
                                    _BchDtls.WrDt = strWrDt;
                                }
                            }
                            else
                            {
                                _BchDtls.WrDt = null;
                            }
                        }
                        else
                        {
                            // Without a batch name no batch block is sent, even if expiry or
                            // warranty values exist.
                            _BchDtls = null;
                        }
                        itemlst.BchDtls = _BchDtls;

                        List<AttribDtls> AttribItem = new List<AttribDtls>();
                        AttribItem = null;
                        itemlst.AttribDtls = AttribItem;

                        ListItemList.Add(itemlst);
                    }

                    // Tax totals are sums of already-rounded line amounts, so they match the
                    // lines. AssVal sums dAssAmt, which can carry more places in the qty × price
                    // path until this final rounding.
                    ValDtls _ValDtls = new ValDtls();
                    _ValDtls.AssVal = Math.Round(dTSSAssVal, 2);
                    _ValDtls.CgstVal = Math.Round(dTSSCgstVal, 2);
                    _ValDtls.SgstVal = Math.Round(dTSSSgstVal, 2);
                    _ValDtls.IgstVal = Math.Round(dTSSIgstVal, 2);
                    _ValDtls.CesVal = Math.Round(dTSSCesVal, 2);
                    _ValDtls.StCesVal = Math.Round(dTSSStCesVal, 2);

                    decimal dFooterAmount = 0;
                    // Round-off comes from the first row only, is converted at dLocalRate and
                    // keeps its sign, so it can lower or raise the total.
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].ItemRndOffAmt) && decimal.TryParse(_EInvoiceData[0].ItemRndOffAmt, out dFooterAmount))
                    {
                        dTSSRndOffAmt = Math.Round(dFooterAmount * dLocalRate, 2);
                    }
                    // A document-level discount or other charge is read from the first row only
                    // when its mapping has iHBSFM 4. In that case the per-line values were
                    // skipped, so the amount is never counted twice.
                    if (bDiscount)
                    {
                        dFooterAmount = 0;
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].ItemDiscountCalcValue) && decimal.TryParse(_EInvoiceData[0].ItemDiscountCalcValue, out dFooterAmount))
                        {
                            // The footer discount keeps its sign here. ValDtls.Discount and the
                            // invoice total both use its absolute value.
                            dTSSDiscount = Math.Round(dFooterAmount * dLocalRate, 2);
                        }
                    }
                    if (bOtherCharges)
                    {
                        dFooterAmount = 0;
                        if (!string.IsNullOrEmpty(_EInvoiceData[0].ItemOthChrgCalcValue) && decimal.TryParse(_EInvoiceData[0].ItemOthChrgCalcValue, out dFooterAmount))
                        {
                            dTSSOthChrg = Math.Round(dFooterAmount * dLocalRate, 2);
                        }
                    }
                    _ValDtls.Discount = Math.Round(Math.Abs(dTSSDiscount), 2);
                    // Other charges keep their sign, so a negative footer charge lowers the
                    // invoice total.
                    _ValDtls.OthChrg = Math.Round(dTSSOthChrg, 2);

                    _ValDtls.RndOffAmt = Math.Round(dTSSRndOffAmt, 2);
                    // Document-level discount is subtracted as an absolute value, so a negative
                    // stored discount still lowers the total. Example: line totals 1000, discount
                    // -50, other charges 20, round-off 0.4 give 1000 - 50 + 20 + 0.4 = 970.4.
                    dTSSTotInvVal = dTSSTotInvVal - Math.Abs(dTSSDiscount) + dTSSOthChrg + dTSSRndOffAmt;
                    _ValDtls.TotInvVal = Math.Round(dTSSTotInvVal, 2);

                    eInvoiceData.ItemList = ListItemList;
                    eInvoiceData.ValDtls = _ValDtls;
                }
                #endregion

                #region Payment Details

                // Out target for the TryParse tests on the payment amounts.
                decimal dTempValue = 0.00m;
                PayDtls _PayDtls = new PayDtls();

                // Each payment text field is set only when it has text. Blank fields keep their
                // default value.
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentNm)) { _PayDtls.Nm = _EInvoiceData[0].PaymentNm; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentAccDet)) { _PayDtls.AccDet = _EInvoiceData[0].PaymentAccDet; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentMode)) { _PayDtls.Mode = _EInvoiceData[0].PaymentMode; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentFinInsBr)) { _PayDtls.FinInsBr = _EInvoiceData[0].PaymentFinInsBr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentPayTerm)) { _PayDtls.PayTerm = _EInvoiceData[0].PaymentPayTerm; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentPayInstr)) { _PayDtls.PayInstr = _EInvoiceData[0].PaymentPayInstr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentCrTrn)) { _PayDtls.CrTrn = _EInvoiceData[0].PaymentCrTrn; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].PaymentDirDr)) { _PayDtls.DirDr = _EInvoiceData[0].PaymentDirDr; }
                iStateShort = 0;
                if (!string.IsNullOrEmpty(_EInvoiceData[0].PaymentCrDay) && (Int32.TryParse(_EInvoiceData[0].PaymentCrDay, out iStateShort)))
                {
                    // The second conversion cannot fail, because TryParse has already accepted the
                    // same string.
                    _PayDtls.CrDay = Convert.ToInt32(_EInvoiceData[0].PaymentCrDay);
                }
                else
                {
                    // A blank or non-numeric credit-day value is sent as 0.
                    _PayDtls.CrDay = 0;
                }

                dTempValue = 0.00m;
                if (!string.IsNullOrEmpty(_EInvoiceData[0].PaymentPaidAmt) && decimal.TryParse(_EInvoiceData[0].PaymentPaidAmt, out dTempValue))
                {
                    // Paid amount and amount due keep their sign and are never converted at the
                    // exchange rate, unlike the item amounts.
                    _PayDtls.PaidAmt = Math.Round(Convert.ToDecimal(_EInvoiceData[0].PaymentPaidAmt), 2);
                }
                else
                {
                    _PayDtls.PaidAmt = 0.00m;
                }
                dTempValue = 0.00m;
                if (!string.IsNullOrEmpty(_EInvoiceData[0].PaymentPaymtDue) && decimal.TryParse(_EInvoiceData[0].PaymentPaymtDue, out dTempValue))
                {
                    _PayDtls.PaymtDue = Math.Round(Convert.ToDecimal(_EInvoiceData[0].PaymentPaymtDue), 2);
                }
                else
                {
                    _PayDtls.PaymtDue = 0.00m;
                }

                // The payment block is always attached, even when every field in it is blank.
                eInvoiceData.PayDtls = _PayDtls;
                #endregion

                #region Reference Details
                // Invoice remarks are copied only when present.
                RefDtls _RefDtls = new RefDtls();
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceInvRm)) { _RefDtls.InvRm = _EInvoiceData[0].ReferenceInvRm; }

                DocPerdDtls _RefDtlsDocPerdDtls = new DocPerdDtls();
                string strVal = _EInvoiceData[0].ReferenceInvStDt;
                lDate = 0;
                // Reference dates may arrive as a long, sent through GetDatetime, or as a date
                // string. A long of 0 means no date. Any text that does not parse also gives null.
                if (!string.IsNullOrEmpty(strVal) && long.TryParse(strVal, out lDate))
                {
                    if (lDate == 0)
                    {
                        _RefDtlsDocPerdDtls.InvStDt = null;
                    }
                    else
                    {
                        // The replacement handles cultures whose date separator is "-", because
                        // the "/" in the custom format is replaced by the culture's separator.
                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                        if (strDate.Contains("-"))
                        {
                            strDate = strDate.Replace("-", "/");
                        }
                        _RefDtlsDocPerdDtls.InvStDt = strDate;
                    }

                }
                else
                {
                    DateTime strCurBillDate;
                    // DateTime.TryParse reads the text in the current culture, so the same stored
                    // text can yield a different day and month on another machine.
                    if (DateTime.TryParse(strVal, out strCurBillDate))
                    {
                        string strInvStDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                        _RefDtlsDocPerdDtls.InvStDt = strInvStDt;
                    }
                    else
                    {
                        _RefDtlsDocPerdDtls.InvStDt = null;
                    }
                }

                // The end date follows the same rules as the start date: a long is converted, 0
                // means no date, and text is parsed.
                strVal = _EInvoiceData[0].ReferenceInvEndDt;
                lDate = 0;
                if (!string.IsNullOrEmpty(strVal) && long.TryParse(strVal, out lDate))
                {
                    if (lDate == 0)
                    {
                        _RefDtlsDocPerdDtls.InvEndDt = null;
                    }
                    else
                    {
                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                        if (strDate.Contains("-"))
                        {
                            strDate = strDate.Replace("-", "/");
                        }
                        _RefDtlsDocPerdDtls.InvEndDt = strDate;
                    }

                }
                else
                {
                    DateTime strCurBillDate;
                    if (DateTime.TryParse(strVal, out strCurBillDate))
                    {
                        string strInvEndDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                        _RefDtlsDocPerdDtls.InvEndDt = strInvEndDt;
                    }
                    else
                    {
                        _RefDtlsDocPerdDtls.InvEndDt = null;
                    }
                }

                // The period block is sent only when both the start and end dates exist. A lone
                // date is dropped.
                if (_RefDtlsDocPerdDtls.InvStDt != null && _RefDtlsDocPerdDtls.InvEndDt != null)
                {
                    _RefDtls.DocPerdDtls = _RefDtlsDocPerdDtls;
                }
                else
                {
                    _RefDtls.DocPerdDtls = null;
                }

                // This list holds at most one preceding document, taken from the first row.
                List<PrecDocDtls> _PrecDocDtls = new List<PrecDocDtls>();
                PrecDocDtls _PrecDocDtl = new PrecDocDtls();

                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferencePrecInvNo)) { _PrecDocDtl.InvNo = _EInvoiceData[0].ReferencePrecInvNo; }
                string _ReferencePrecInvDt = _EInvoiceData[0].ReferencePrecInvDt;
                lDate = 0;
                // The preceding-document date uses the same long-or-text rules as the document
                // period dates.
                if (!string.IsNullOrEmpty(_ReferencePrecInvDt) && long.TryParse(_ReferencePrecInvDt, out lDate))
                {
                    if (lDate == 0)
                    {
                        _PrecDocDtl.InvDt = null;
                    }
                    else
                    {
                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                        if (strDate.Contains("-"))
                        {
                            strDate = strDate.Replace("-", "/");
                        }
                        _PrecDocDtl.InvDt = strDate;
                    }
                    
                }
                else
                {
                    DateTime strCurBillDate;
                    if (DateTime.TryParse(_ReferencePrecInvDt, out strCurBillDate))
                    {
                        string strInvEndDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                        _PrecDocDtl.InvDt = strInvEndDt;
                    }
                    else
                    {
                        _PrecDocDtl.InvDt = null;
                    }
                }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceOthRefNo)) { _PrecDocDtl.OthRefNo = _EInvoiceData[0].ReferenceOthRefNo; }
                // The preceding document is sent only when its number, date and other reference
                // are all present.
                if (_PrecDocDtl.InvNo != null && _PrecDocDtl.InvDt != null && _PrecDocDtl.OthRefNo != null)
                {
                    _PrecDocDtls.Add(_PrecDocDtl);
                    _RefDtls.PrecDocDtls = _PrecDocDtls;
                }
                else
                {
                    _RefDtls.PrecDocDtls = null;
                }

                List<ContrDtls> _ContrDtls = new List<ContrDtls>();
                ContrDtls _ContrDtl = new ContrDtls();

                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceRecAdvRefr)) { _ContrDtl.RecAdvRefr = _EInvoiceData[0].ReferenceRecAdvRefr; }
                string _ReferenceRecAdvDt = _EInvoiceData[0].ReferenceRecAdvDt;
                lDate = 0;
                if (!string.IsNullOrEmpty(_ReferenceRecAdvDt) && long.TryParse(_ReferenceRecAdvDt, out lDate))
                {
                    if (lDate == 0)
                    {
                        _ContrDtl.RecAdvDt = null;
                    }
                    else
                    {
                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                        if (strDate.Contains("-"))
                        {
                            strDate = strDate.Replace("-", "/");
                        }
                        _ContrDtl.RecAdvDt = strDate;
                    }
                    
                }
                else
                {
                    DateTime strCurBillDate;
                    if (DateTime.TryParse(_ReferenceRecAdvDt, out strCurBillDate))
                    {
                        string strRecAdvDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                        _ContrDtl.RecAdvDt = strRecAdvDt;
                    }
                    else
                    {
                        _ContrDtl.RecAdvDt = null;
                    }
                }

                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceTendRefr)) { _ContrDtl.TendRefr = _EInvoiceData[0].ReferenceTendRefr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceContrRefr)) { _ContrDtl.ContrRefr = _EInvoiceData[0].ReferenceContrRefr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceExtRefr)) { _ContrDtl.ExtRefr = _EInvoiceData[0].ReferenceExtRefr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferenceProjRefr)) { _ContrDtl.ProjRefr = _EInvoiceData[0].ReferenceProjRefr; }
                if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ReferencePORefr)) { _ContrDtl.PORefr = _EInvoiceData[0].ReferencePORefr; }
                // The purchase-order date follows the same long-or-text rules as the other
                // reference dates.
                string _ReferencePORefDt = _EInvoiceData[0].ReferencePORefDt;
                lDate = 0;
                if (!string.IsNullOrEmpty(_ReferencePORefDt) && long.TryParse(_ReferencePORefDt, out lDate))
                {
                    if (lDate == 0)
                    {
                        _ContrDtl.PORefDt = null;
                    }
                    else
                    {
                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                        if (strDate.Contains("-"))
                        {
                            strDate = strDate.Replace("-", "/");
                        }
                        _ContrDtl.PORefDt = strDate;
                    }
                    
                }
                else
                {
                    DateTime strCurBillDate;
                    if (DateTime.TryParse(_ReferencePORefDt, out strCurBillDate))
                    {
                        string strPORefDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                        _ContrDtl.PORefDt = strPORefDt;
                    }
                    else
                    {
                        _ContrDtl.PORefDt = null;
                    }
                }
                // Contract details are always added, even when every field is empty. The empty
                // fields are null and are dropped when serialized.
                _ContrDtls.Add(_ContrDtl);
                _RefDtls.ContrDtls = _ContrDtls;

                // RefDtls is always attached. Its null blocks are dropped, so it always carries at
                // least the contract list.
                eInvoiceData.RefDtls = _RefDtls;
                #endregion

                #region Export Details
                // The export block is built only when bExpImpType is set. The supply type then
                // decides whether a country code is needed and checked.
                if (bExpImpType)
                {
                    ExpDtls _ExpDtls = new ExpDtls();
                    // Without a shipping bill number, the bill date is dropped even when one is
                    // stored.
                    if (string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportShipBNo))
                    {
                        _ExpDtls.ShipBNo = null;
                        _ExpDtls.ShipBDt = null;
                    }
                    else
                    {
                        _ExpDtls.ShipBNo = _EInvoiceData[0].ExportShipBNo;
                        string _ExportShipBDt = _EInvoiceData[0].ExportShipBDt;
                        lDate = 0;

                        if (!string.IsNullOrEmpty(_ExportShipBDt) && long.TryParse(_ExportShipBDt, out lDate))
                        {
                            if (lDate == 0)
                            {
                                _ExpDtls.ShipBDt = null;
                            }
                            else
                            {
                                // The shipping bill date uses the same long-date conversion and
                                // dash swap as the reference dates.
                                string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                                if (strDate.Contains("-"))
                                {
                                    strDate = strDate.Replace("-", "/");
                                }
                                _ExpDtls.ShipBDt = strDate;
                            }

                        }
                        else
                        {
                            DateTime strCurBillDate;
                            if (DateTime.TryParse(_ExportShipBDt, out strCurBillDate))
                            {
                                string strShipBDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                                _ExpDtls.ShipBDt = strShipBDt;
                            }
                            else
                            {
                                _ExpDtls.ShipBDt = null;
                            }
                        }
                    }

                    // Port and refund claim pass through as stored, with blank values turned into
                    // null.
                    if (string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportPort)) { _ExpDtls.Port = null; }
                    else { _ExpDtls.Port = _EInvoiceData[0].ExportPort; }

                    if (string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportRefundClaim)) { _ExpDtls.RefClm = null; }
                    else { _ExpDtls.RefClm = _EInvoiceData[0].ExportRefundClaim; }

                    if (!string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportForCur))
                    {
                        // The currency code is upper-cased, so "usd" becomes "USD".
                        _ExpDtls.ForCur = string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportForCur) ? null : _EInvoiceData[0].ExportForCur.ToUpper();
                    }
                    else { _ExpDtls.ForCur = null; }

                    // Only export supply types send a country code. With mapping iHBSFM 5 and
                    // column "1", the value is a country master id, looked up as its Alpha2Code.
                    // Any other column value is taken as the code text. Without that mapping,
                    // ExportCntCodeMasterId is looked up.
                    if (_EInvTransDtls.SupTyp == "EXPWP" || _EInvTransDtls.SupTyp == "EXPWOP")
                    {
                        string strCntCodeWhere = "AND (sd.sEInvoiceColumn = 'CntCode')";
                        // A second mapping lookup for the same voucher type, limited to the
                        // country-code column.
                        List<EInvoiceMapping> _CntCodeMapping = GetEInvoiceSectionDetails(CompanyId, _EInvoiceData[0].VoucherType, strCntCodeWhere, ref conString);

                        if (_CntCodeMapping != null)
                        {
                            if (_CntCodeMapping.Where(x => x.sEInvoiceColumn == "CntCode" && x.iHBSFM == 5).Count() > 0)
                            {
                                EInvoiceMapping _MappingDataItems = _CntCodeMapping.Where(x => x.sEInvoiceColumn == "CntCode" && x.iHBSFM == 5).ToList()[0];
                                int CntCode = 0;
                                // sColumn is parsed only for its value. Text that is not a number
                                // leaves CntCode at 0 and takes the else branch, which uses the
                                // stored code text.
                                if (Int32.TryParse(_MappingDataItems.sColumn, out CntCode))
                                {

                                }
                                if (CntCode == 1)
                                {
                                    // The country master type is looked up by name on each call,
                                    // and then the Alpha2Code field of the chosen record is read.
                                    int iSelectMasterTypeId = _BLGen.GetMasterTypeId(CompanyId, "Country", "Core", ref conString);
                                    int iSelectedMasterId = 0;
                                    // If the id does not parse, 0 is passed to the lookup. A blank
                                    // result then leaves CntCode unset, and the check below fails.
                                    if (Int32.TryParse(_EInvoiceData[0].ExportCntCode, out iSelectedMasterId))
                                    {

                                    }

                                    string strValue = _BLGen.GetMasterTagFieldValue(CompanyId, iSelectMasterTypeId, iSelectedMasterId, "Alpha2Code", ref conString);
                                    if (!string.IsNullOrWhiteSpace(strValue))
                                    {
                                        _ExpDtls.CntCode = string.IsNullOrWhiteSpace(strValue) ? "" : strValue.ToUpper();
                                    }
                                }
                                else
                                {
                                    // The stored text is used directly as the code and
                                    // upper-cased, so "in" becomes "IN".
                                    _ExpDtls.CntCode = string.IsNullOrWhiteSpace(_EInvoiceData[0].ExportCntCode) ? "" : _EInvoiceData[0].ExportCntCode.ToUpper();
                                }
                            }
                            else
                            {
                                string value = string.Empty;
                                string _EInvoiceExportCntCode = _EInvoiceData[0].ExportCntCodeMasterId;
                                if (!string.IsNullOrWhiteSpace(_EInvoiceExportCntCode))
                                {
                                    int iSelectedMasterId = 0;
                                    // Only a positive numeric master id starts the lookup.
                                    // Anything else leaves the code blank, and the export check
                                    // below rejects a blank code.
                                    if (int.TryParse(_EInvoiceExportCntCode, out iSelectedMasterId) && iSelectedMasterId > 0)
                                    {
                                        int iSelectMasterTypeId = _BLGen.GetMasterTypeId(CompanyId, "Country", "Core", ref conString);
                                        value = _BLGen.GetMasterTagFieldValue(CompanyId, iSelectMasterTypeId, iSelectedMasterId, "Alpha2Code", ref conString);
                                    }
                                }
                                _ExpDtls.CntCode = string.IsNullOrWhiteSpace(value) ? "" : value.ToUpper();                                
                            }
                        }

                        // The code is checked against the company's ISO list only when that list
                        // is non-empty. A blank code is always rejected for exports.
                        if (!string.IsNullOrWhiteSpace(_ExpDtls.CntCode))
                        {
                            BLPreferences _BLPreferences = new BLPreferences();
                            // A new BLPreferences instance loads the company's ISO list on every
                            // call.
                            FCountryISO _CountryISO = _BLPreferences.GetCountryISOAlpha2Codes(CompanyId);
                            if (_CountryISO != null)
                            {
                                if ((_CountryISO.AllCountries != null) && (_CountryISO.AllCountries.Count > 0))
                                {
                                    // Example: with a list holding US and AE, code "US" passes,
                                    // and "XX" ends the call with an error.
                                    int iCountCode = _CountryISO.AllCountries.Where(x => x.ISOAlpha2Code == _ExpDtls.CntCode).Count();
                                    if (iCountCode <= 0)
                                    {
                                        strError = "Country Alpha-2 Code '" + _ExpDtls.CntCode + "' is invalid for Export transactions";
                                        return null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            strError = "Country Alpha-2 Code is invalid for Export transactions";
                            return null;
                        }



                    }
                    else
                    {
                        // Supply types other than EXPWP and EXPWOP send no country code, even when
                        // export data is present.
                        _ExpDtls.CntCode = null;
                    }

                    decimal dExpDuty = 0;
                    decimal dQty = 0;
                    // Export duty is sent only when it is positive; otherwise it is 0.
                    if (!string.IsNullOrEmpty(_EInvoiceData[0].ExportExpDuty) && decimal.TryParse(_EInvoiceData[0].ExportExpDuty, out dQty) && dQty > 0)
                    {
                        // Example: "-10" fails the positive test and sends 0, while "10.456" sends
                        // 10.46.
                        dExpDuty = Math.Round(Math.Abs(Convert.ToDecimal(_EInvoiceData[0].ExportExpDuty)), 2);
                    }
                    _ExpDtls.ExpDuty = dExpDuty;

                    eInvoiceData.ExpDtls = _ExpDtls;
                }
                #endregion


                #region eWayBill Details
                // beWayBill alone does not add the block. _EwbDetails must also pass the mode and
                // distance test below.
                if (beWayBill)
                {
                    // No e-way bill block is produced unless a transport mode is given and the
                    // distance is not negative.
                    if (!string.IsNullOrWhiteSpace(_EwbDetails.TransMode) && _EwbDetails.Distance >= 0)
                    {
                        EwbDtls _EwbDtls = new EwbDtls();
                        // Transporter id and name are copied even when no vehicle or document
                        // details follow.
                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransId)) { _EwbDtls.TransId = _EwbDetails.TransId; }
                        if (!string.IsNullOrWhiteSpace(_EwbDetails.TransName)) { _EwbDtls.TransName = _EwbDetails.TransName; }

                        // iPinCode holds the buyer PIN taken from whichever buyer branch ran. When
                        // the seller and buyer PINs differ on a non-export document, the entered
                        // distance is sent only if a party has state code 97. Otherwise 0 is sent.
                        // When the PINs match, or for exports, the entered distance is always
                        // sent.
                        if (_SellerDtls.Pin != iPinCode && !bExpImpType)
                        {
                            if ((eInvoiceData.BuyerDtls != null && !string.IsNullOrWhiteSpace(eInvoiceData.BuyerDtls.Stcd) && eInvoiceData.BuyerDtls.Stcd == "97") ||
                                (eInvoiceData.ShipDtls != null && !string.IsNullOrWhiteSpace(eInvoiceData.ShipDtls.Stcd) && eInvoiceData.ShipDtls.Stcd == "97") ||
                                (eInvoiceData.DispDtls != null && !string.IsNullOrWhiteSpace(eInvoiceData.DispDtls.Stcd) && eInvoiceData.DispDtls.Stcd == "97"))
                            {
                                _EwbDtls.Distance = _EwbDetails.Distance;
                            }
                            else
                            {
                                _EwbDtls.Distance = 0;
                            }
                        }
                        else
                        {
                            _EwbDtls.Distance = _EwbDetails.Distance;
                        }



                        #region eWayBill Details
                        // The vehicle section runs only when a vehicle number is given. It copies
                        // the mode and may rewrite it in the vehicle-type mapping at its end.
                        if (!string.IsNullOrWhiteSpace(_EwbDetails.VehNo))
                        {
                            _EwbDtls.TransMode = _EwbDetails.TransMode;
                            // The transport document number is sent whenever present, but its date
                            // only when number and date both exist.
                            if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo)) { _EwbDtls.TransDocNo = _EwbDetails.TransDocNo; }

                            if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo) && !string.IsNullOrWhiteSpace(_EwbDetails.TransDocDt))
                            {
                                string _TransDocDt = _EwbDetails.TransDocDt;
                                lDate = 0;
                                if (!string.IsNullOrEmpty(_TransDocDt) && long.TryParse(_TransDocDt, out lDate))
                                {
                                    if (lDate == 0)
                                    {
                                        _EwbDtls.TransDocDt = null;
                                    }
                                    else
                                    {
                                        // This path converts through GetDatetime, like the other
                                        // long dates.
                                        dDeliveryDate = Convert.ToDateTime(_BLDate.GetDatetime(lDate));
                                        // Day and month are padded by hand here, so the result
                                        // does not depend on the culture's date separator.
                                        string strDate = ((dDeliveryDate.Day.ToString().Length == 1) ? "0" + dDeliveryDate.Day.ToString() : dDeliveryDate.Day.ToString()) + "/" + ((dDeliveryDate.Month.ToString().Length == 1) ? "0" + dDeliveryDate.Month.ToString() : dDeliveryDate.Month.ToString()) + "/" + dDeliveryDate.Year;
                                        _EwbDtls.TransDocDt = strDate;
                                    }
                                    
                                }
                                else
                                {
                                    DateTime strCurBillDate;
                                    if (DateTime.TryParse(_TransDocDt, out strCurBillDate))
                                    {
                                        string strDate = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                                        _EwbDtls.TransDocDt = strDate;
                                    }
                                    else
                                    {
                                        _EwbDtls.TransDocDt = null;
                                    }
                                }
                            }
                            _EwbDtls.VehNo = _EwbDetails.VehNo;

                            // Mode codes 5 and 6 are rewritten to 1 and 4 with vehicle type "O".
                            // Mode 1 keeps its code with "R". Any other mode keeps its code and
                            // sends no vehicle type.
                            if (_EwbDtls.TransMode == "1")
                            {
                                _EwbDtls.VehType = "R";
                            }
                            else if (_EwbDtls.TransMode == "5")
                            {
                                _EwbDtls.VehType = "O";
                                _EwbDtls.TransMode = "1";
                            }
                            else if (_EwbDtls.TransMode == "6")
                            {
                                _EwbDtls.VehType = "O";
                                _EwbDtls.TransMode = "4";
                            }
                        }
                        #endregion
                        #region Tran docs details
                        // This test reads the original _EwbDetails.TransMode, so a mode 6
                        // rewritten to 4 above does not enter, while a stored mode 4 does and sets
                        // the mode and document fields again. Without a vehicle number, only modes
                        // 2, 3 and 4 send a mode.
                        if (_EwbDetails.TransMode == "2" || _EwbDetails.TransMode == "3" || _EwbDetails.TransMode == "4")
                        {
                            _EwbDtls.TransMode = _EwbDetails.TransMode;
                            if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo)) { _EwbDtls.TransDocNo = _EwbDetails.TransDocNo; }
                            if (!string.IsNullOrWhiteSpace(_EwbDetails.TransDocNo) && !string.IsNullOrWhiteSpace(_EwbDetails.TransDocDt))
                            {
                                string _TransDocDt = _EwbDetails.TransDocDt;
                                lDate = 0;
                                if (!string.IsNullOrEmpty(_TransDocDt) && long.TryParse(_TransDocDt, out lDate))
                                {
                                    if (lDate == 0)
                                    {
                                        _EwbDtls.TransDocDt = null;
                                    }
                                    else
                                    {
                                        // Like the reference dates, this path formats with
                                        // dd/MM/yyyy and swaps dashes for slashes.
                                        string strDate = _BLDate.GetDatetime(lDate).ToString("dd/MM/yyyy");
                                        if (strDate.Contains("-"))
                                        {
                                            strDate = strDate.Replace("-", "/");
                                        }
                                        _EwbDtls.TransDocDt = strDate;
                                    }
                                    
                                }
                                else
                                {
                                    DateTime strCurBillDate;
                                    if (DateTime.TryParse(_TransDocDt, out strCurBillDate))
                                    {
                                        string strTransDocDt = ((strCurBillDate.Day.ToString().Length == 1) ? "0" + strCurBillDate.Day.ToString() : strCurBillDate.Day.ToString()) + "/" + ((strCurBillDate.Month.ToString().Length == 1) ? "0" + strCurBillDate.Month.ToString() : strCurBillDate.Month.ToString()) + "/" + strCurBillDate.Year;
                                        _EwbDtls.TransDocDt = strTransDocDt;
                                    }
                                    else
                                    {
                                        _EwbDtls.TransDocDt = null;
                                    }
                                }
                            }
                        }
                        #endregion
                        // Attached only when the mode and distance test passed. Otherwise EwbDtls
                        // stays unset and drops out of the JSON.
                        eInvoiceData.EwbDtls = _EwbDtls;
                    }
                }
                #endregion

                // Null members are left out of the JSON, which is how the optional blocks and
                // fields set to null above get dropped.
                ReturnJSONValue = JsonConvert.SerializeObject(eInvoiceData, Formatting.None,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                });
            }
            catch (Exception ex)
            {
                // Every exception is logged with the method name and returned through strError,
                // including one from an empty row list or a lookup. Callers then get null, as they
                // do for validation errors.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GenerateEInvoiceJSON : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            // Reached only after serialization succeeds. The value is compact JSON text with no
            // indentation.
            return ReturnJSONValue;
        }
    }
}

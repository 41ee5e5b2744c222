/*
 * Builds the JSON used to print an e-way bill for one voucher document, and counts the HSN lines
 * for that voucher. GetPrintEwayBillJSON loads the e-way bill rows through BLPreferences and
 * converts them to EWayBillExcelJSON objects. It rewrites the customer and supplier address fields
 * according to the first row's transaction type code and export status, and, when the preference
 * allows it, according to values read back from the e-invoice mapping. The adjusted list then goes
 * through BLEWaybill to produce the final JSON. Only when that JSON is non-empty does it call
 * GetEINVEWBHSNCount, which counts rows in a per-voucher-type, per-year e-invoice view. Both
 * methods log exceptions to the same log file and fall back to an empty string or a count of 1.
 */
using System;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Transactions;
using Newtonsoft.Json.Linq;
using TelsaRix.Schema;
using Focus.GSTN.API;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        #region E-Way Bill

        /// <summary>
        /// Returns JSON data for print e-way bill
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="sDocumentNo"></param>
        /// <param name="sBusinessType"></param>
        /// <param name="_GSTPref"></param>
        /// <param name="iEINVEWBHSNCount"></param>
        /// <returns></returns>
        public string GetPrintEwayBillJSON(int iCompanyId, int iVoucherType, string sDocumentNo, string sBusinessType, GSTPreferences _GSTPref, ref int iEINVEWBHSNCount)
        {
            // Any exception in the chain below is logged and turned into an empty string, so
            // callers cannot tell a failure apart from a document that produced no rows.
            try
            {
                // One preferences helper supplies both the e-way bill rows and, later, the
                // e-invoice mapping list for the company.
                BLPreferences BLPref = new BLPreferences();

                // bIsExp marks an export document. bIsShipAdd and bIsPinCodeEntered are set only
                // by the export overrides below, and they later decide whether shipping location
                // and PIN, or buyer PIN, may replace the customer values.
                bool bIsExp = false;
                bool bIsShipAdd = false;
                bool bIsPinCodeEntered = false;
                string strError = string.Empty;
                // -1 means no separate shipping master is passed to the data query. It is replaced
                // only when shipping details is 1, a master id is configured, and GSTIN validation
                // on that master is on.
                int iShipAddId = -1;

                if (_GSTPref.iShippingDetails == 1 && _GSTPref.iShipAddIsASeperateMaster > -1 && _GSTPref.bShipMasterValidateGSTIN)
                {
                    iShipAddId = _GSTPref.iShipAddIsASeperateMaster;
                }

                strError = string.Empty;

                // Fetches the rows for the single document. Any error text left in strError is not
                // inspected here; only a null or empty table stops the method.
                DataTable data = BLPref.GetEWayBillExcelJSONData(iCompanyId, true, iVoucherType, sDocumentNo, sBusinessType, _GSTPref, 0, 0, "", "",
                    ref strError, 0, false, false, iShipAddId, 1, true);

                if (data != null)
                {
                    if (data.Rows.Count > 0)
                    {
                        // Each DataTable row becomes one EWayBillExcelJSON. Header-level values
                        // such as the transaction type and other charges are read from the first
                        // element only, so they are treated as shared by every row.
                        List<EWayBillExcelJSON> objList = _BLGen.ConvertToList<EWayBillExcelJSON>(data);
                        if (objList.Count > 0)
                        {
                            int iStateId = 0;
                            int iTransType = objList[0].TransactionTypeCode;
                            decimal dOtherCharges = objList[0].OtherCharges;

                            string sShipToState = string.Empty;
                            string sShipToStateName = string.Empty;

                            string sDispatchFromState = string.Empty;
                            string sDispatchFromStateName = string.Empty;

                            // Only transaction types above 1 resolve separate ship-to and
                            // dispatch-from states. The stored state ids are converted to TIN
                            // codes in place on the first row and kept as strings, so the later
                            // loops can TryParse them and skip the override when they stay empty.
                            if (iTransType > 1)
                            {
                                // A zero or negative ship-to id leaves sShipToState empty. The
                                // later TryParse then fails and each row keeps its loaded Actual
                                // customer state.
                                if (Convert.ToInt32(objList[0].iShipToState) > 0)
                                {
                                    objList[0].iShipToState = _BLGen.GetPlaceOfSupplyTIN(objList[0].iShipToState, ref strError);
                                    sShipToState = Convert.ToString(objList[0].iShipToState);
                                    strError = string.Empty;
                                    sShipToStateName = _BLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(objList[0].iShipToState), ref strError);
                                }

                                // The dispatch-from state follows the same rule: a zero or
                                // negative id leaves sDispatchFromState empty, and the rows keep
                                // their Actual supplier state.
                                if (Convert.ToInt32(objList[0].iDispatchFromState) > 0)
                                {
                                    objList[0].iDispatchFromState = _BLGen.GetPlaceOfSupplyTIN(objList[0].iDispatchFromState, ref strError);
                                    sDispatchFromState = Convert.ToString(objList[0].iDispatchFromState);
                                    strError = string.Empty;
                                    sDispatchFromStateName = _BLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(objList[0].iDispatchFromState), ref strError);
                                }
                            }

                            // Export handling is decided by the first row's business type alone
                            // and applies only when it is EXP.
                            if (objList[0].sBType == "EXP")
                            {
                                bIsExp = true;

                                //Export Overriding
                                if (iTransType == 1 || iTransType == 3)
                                {
                                    // For transaction types 1 and 3, the customer state of every
                                    // row is derived from the customer PIN instead of the stored
                                    // state. If the PIN is not numeric, TryParse leaves iPinCode
                                    // at 0, which is not 999999, so the PIN lookup still runs with
                                    // 0.
                                    string sPinCode = objList[0].CustPIN;
                                    int iPinCode = 0;
                                    if (int.TryParse(sPinCode, out iPinCode))
                                    {

                                    }
                                    string sPinState = string.Empty;
                                    // A PIN of 999999 bypasses the PIN lookup. Every row then gets
                                    // state code 99 and the name returned for that code, provided
                                    // the name is not blank.
                                    if (iPinCode != 999999)
                                    {
                                        // The PIN resolves to a state name, the name to a TIN, and
                                        // the TIN back to a display name, which is applied to all
                                        // rows. A blank state name from the PIN lookup leaves
                                        // every row unchanged.
                                        sPinState = _BLGen.GetState_fromPin(iPinCode);
                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                        {
                                            int iStateTempValue = _BLGen.GetStateTINFromName(sPinState);
                                            string sStateName = _BLGen.GetStatename(iStateTempValue);

                                            objList.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                                        }
                                    }
                                    else
                                    {
                                        sPinState = _BLGen.GetPlaceOfSupplyCodeName(99, ref strError);
                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                        {
                                            objList.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });
                                        }
                                    }
                                    // Set even when no state was found. From here on, the
                                    // e-invoice buyer branches below will not replace the customer
                                    // PIN with a buyer PIN.
                                    bIsPinCodeEntered = true;
                                }

                            }

                            // Per-row address rewriting by transaction type. Type 2 takes ship-to
                            // city, PIN and state for the customer, type 3 takes dispatch-from
                            // city, PIN and state for the supplier, and type 4 does both. Types 1
                            // and other values leave the rows as loaded.
                            foreach (var des in objList)
                            {
                                if (iTransType == 2)
                                {
                                    // Blank ship-to values become empty strings rather than
                                    // falling back to the customer's own city or PIN.
                                    des.CustCity = string.IsNullOrWhiteSpace(des.sShipToCity) ? "" : des.sShipToCity;
                                    des.CustPIN = string.IsNullOrWhiteSpace(des.sShipToPin) ? "" : des.sShipToPin;

                                    // sShipToState is non-empty only if the first-row lookup above
                                    // ran. For example, a ship-to id resolved to TIN 5 gives
                                    // sShipToState "5", and every row gets ActualCustStateCode 5
                                    // with the matching name.
                                    iStateId = 0;
                                    if (int.TryParse(sShipToState, out iStateId))
                                    {
                                        des.ActualCustStateCode = Convert.ToInt32(sShipToState);
                                        des.ActualCustState = sShipToStateName;
                                    }

                                    // For type 2 the supplier side keeps its own preference state
                                    // as its actual state.
                                    des.ActualPrefStateCode = des.PrefStateCode;
                                    des.ActualPrefStateName = des.PrefStateName;
                                }

                                if (iTransType == 3)
                                {
                                    // For type 3 the customer keeps its own state as the actual
                                    // state. The dispatch-from values replace the supplier city
                                    // and PIN and, when parsed, the supplier state.
                                    des.ActualCustStateCode = des.CustStateCode;
                                    des.ActualCustState = des.CustState;

                                    des.PrefCity = string.IsNullOrWhiteSpace(des.sDispatchFromCity) ? "" : des.sDispatchFromCity;
                                    des.PrefPIN = string.IsNullOrWhiteSpace(des.sDispatchFromPin) ? "" : des.sDispatchFromPin;

                                    iStateId = 0;
                                    if (int.TryParse(sDispatchFromState, out iStateId))
                                    {
                                        des.ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                        des.ActualPrefStateName = sDispatchFromStateName;
                                    }

                                }

                                // Type 4 applies the type 2 customer changes and the type 3
                                // supplier changes to the same row.
                                if (iTransType == 4)
                                {
                                    des.CustCity = string.IsNullOrWhiteSpace(des.sShipToCity) ? "" : des.sShipToCity;
                                    des.CustPIN = string.IsNullOrWhiteSpace(des.sShipToPin) ? "" : des.sShipToPin;

                                    iStateId = 0;
                                    if (int.TryParse(sShipToState, out iStateId))
                                    {
                                        des.ActualCustStateCode = Convert.ToInt32(sShipToState);
                                        des.ActualCustState = sShipToStateName;
                                    }

                                    des.PrefCity = string.IsNullOrWhiteSpace(des.sDispatchFromCity) ? "" : des.sDispatchFromCity;
                                    des.PrefPIN = string.IsNullOrWhiteSpace(des.sDispatchFromPin) ? "" : des.sDispatchFromPin;

                                    iStateId = 0;
                                    if (int.TryParse(sDispatchFromState, out iStateId))
                                    {
                                        des.ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                        des.ActualPrefStateName = sDispatchFromStateName;
                                    }
                                }
                            }

                            // The e-invoice override needs all of the following. The preference
                            // must ask for e-way bill values from the e-invoice, and the voucher
                            // type must have both an e-invoice mapping and an e-invoice voucher
                            // entry. That entry must be neither iVType 2 nor a CN-Purchase or
                            // DN-Purchase section.
                            if (_GSTPref.bEWBValuesFromEINV)
                            {
                                List<EInvoice> EInvoiceMappingDet = BLPref.GetEInvoiceMappingDetails(iCompanyId, ref strError);
                                if (EInvoiceMappingDet.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    List<VoucherMapping> EInvVouchers = GetEInvoiceVouchers(iCompanyId, ref strError);
                                    if (EInvVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                    {
                                        // When several voucher mappings share the voucher type,
                                        // only the first one is used for the section test.
                                        VoucherMapping vouM = EInvVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                        if (vouM.iVType != 2 && vouM.sSectionName != "CN-Purchase" && vouM.sSectionName != "DN-Purchase")
                                        {
                                            // The filter limits section details to buyer, buyer
                                            // dispatch and shipping, e-way bill, place of
                                            // dispatch, and shipping bill port sections. It is
                                            // built from the integer values of those enum members,
                                            // so renumbering the enum changes which sections are
                                            // read.
                                            string strSecQry = "AND (iBDSIPRE IN (" + Convert.ToString((int)EINVOICEMAPPING.EInvBuyerDetails) + ","
                                                + Convert.ToString((int)EINVOICEMAPPING.EInvBuyerPlaceofDispatchandShippingDetails) + ","
                                                + Convert.ToString((int)EINVOICEMAPPING.EInvEWayBillDetails) + ","
                                                + Convert.ToString((int)EINVOICEMAPPING.EInvPlaceofDispatch) + ","
                                                + Convert.ToString((int)EINVOICEMAPPING.EInvShippingBillPortofCode) + "))";

                                            // No matching sections means no override, and the rows
                                            // keep the values set in the loop above.
                                            List<EInvoiceMapping> einvMappings = GetEInvoiceSectionDetails(iCompanyId, iVoucherType, strSecQry, ref strError);
                                            if (einvMappings.Count > 0)
                                            {
                                                // A minimal EInvoice carrying only the voucher type,
                                                // the document number and the section mappings is
                                                // what the value reader is given for this document.
                                                EInvoice einv = new EInvoice();
                                                einv.iVoucherType = iVoucherType;
                                                einv.sVoucherNo = sDocumentNo;
                                                einv.EInvoiceMapping = einvMappings;
                                                List<EInvoiceEWayBillData> listValues = GetEWayBillValuesFromEInvoice(iCompanyId, einv, ref strError);
                                                // Only the first returned entry is read throughout
                                                // the override; any further entries are ignored.
                                                if (listValues != null && listValues.Count > 0)
                                                {
                                                    // A numeric shipping state code from the e-invoice
                                                    // replaces the ship-to state found earlier, together
                                                    // with its looked-up name. A blank or non-numeric
                                                    // code keeps the earlier value, which may still be
                                                    // empty.
                                                    if (!string.IsNullOrWhiteSpace(listValues[0].ShippingStcd))
                                                    {
                                                        iStateId = 0;
                                                        string strShippingStCd = Convert.ToString(listValues[0].ShippingStcd);
                                                        if (int.TryParse(strShippingStCd, out iStateId))
                                                        {
                                                            sShipToState = Convert.ToString(listValues[0].ShippingStcd);
                                                            strError = string.Empty;
                                                            sShipToStateName = _BLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(listValues[0].ShippingStcd), ref strError);
                                                        }
                                                    }

                                                    // The dispatch state code follows the same rule,
                                                    // replacing sDispatchFromState and its name only
                                                    // when the code is numeric.
                                                    if (!string.IsNullOrWhiteSpace(listValues[0].DispatchStcd))
                                                    {
                                                        iStateId = 0;
                                                        string strDispatchStCd = Convert.ToString(listValues[0].DispatchStcd);
                                                        if (int.TryParse(strDispatchStCd, out iStateId))
                                                        {
                                                            sDispatchFromState = Convert.ToString(listValues[0].DispatchStcd);
                                                            strError = string.Empty;
                                                            sDispatchFromStateName = _BLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(listValues[0].DispatchStcd), ref strError);
                                                        }
                                                    }

                                                    // A second export PIN override, this time taken from
                                                    // the e-invoice shipping PIN. It applies only for
                                                    // transaction types 1 and 3, when an export port is
                                                    // present and the export type is LUT without IGST
                                                    // payment or with IGST payment.
                                                    if (bIsExp)
                                                    {
                                                        strError = string.Empty;
                                                        int iExportType = 0;
                                                        // TryParse leaves iExportType at 0 when the stored
                                                        // export type is not numeric.
                                                        string sExportType = _BLGen.GetExportTypeValue(iVoucherType, sDocumentNo, ref strError);
                                                        if (int.TryParse(sExportType, out iExportType))
                                                        {

                                                        }
                                                        string sPort = listValues[0].ExportPort;
                                                        if (iTransType == 1 || iTransType == 3)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(sPort))
                                                            {
                                                                if (iExportType == (int)ETCExportType.LUTWithOutIGSTPayment ||
                                                                        iExportType == (int)ETCExportType.WithIGSTPayment)
                                                                {
                                                                    //Check for Domestic
                                                                    bIsShipAdd = true;
                                                                    // bIsShipAdd is set before the PIN is checked.
                                                                    // Shipping location and PIN therefore replace the
                                                                    // customer city and PIN later, even when the state
                                                                    // lookup finds nothing. Spaces are removed before
                                                                    // parsing, so "12 345" parses as 12345.
                                                                    string strPin = string.Empty;
                                                                    if (!string.IsNullOrWhiteSpace(listValues[0].ShippingPin))
                                                                    {
                                                                        strPin = listValues[0].ShippingPin.Replace(" ", "");
                                                                    }
                                                                    int iPinCode = 0;
                                                                    if (int.TryParse(strPin, out iPinCode))
                                                                    {

                                                                    }

                                                                    string sPinState = string.Empty;
                                                                    // Same 999999 rule as the first export override:
                                                                    // bypass the PIN lookup and apply code 99 with its
                                                                    // name to every row.
                                                                    if (iPinCode != 999999)
                                                                    {
                                                                        sPinState = _BLGen.GetState_fromPin(iPinCode);
                                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                                        {
                                                                            int iStateTempValue = _BLGen.GetStateTINFromName(sPinState);
                                                                            string sStateName = _BLGen.GetStatename(iStateTempValue);

                                                                            objList.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sPinState = _BLGen.GetPlaceOfSupplyCodeName(99, ref strError);
                                                                        if (!string.IsNullOrWhiteSpace(sPinState))
                                                                        {
                                                                            objList.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });
                                                                        }
                                                                    }


                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Second pass over every row, applying buyer or
                                                    // shipping values from the e-invoice. Later
                                                    // assignments in the pass overwrite earlier ones, so
                                                    // the transaction type blocks at the end win over
                                                    // the buyer values for city, PIN and state.
                                                    foreach (var des in objList)
                                                    {
                                                        // The shipping-aware branch is taken when shipping
                                                        // details is AllDetails, or when it is
                                                        // ShippingDetailsOnly with a separate shipping
                                                        // master configured.
                                                        if (_GSTPref.iShippingDetails == (int)ShippingDetails.AllDetails || (_GSTPref.iShippingDetails == (int)ShippingDetails.ShippingDetailsOnly && _GSTPref.iShipAddIsASeperateMaster > -1))
                                                        {
                                                            bool bIsFromDefaultShipAdd = false;
                                                            // The shipping master's table name and the buyer's
                                                            // shipping master id are used to test whether the
                                                            // chosen shipping record's name is NA. Only then are
                                                            // the plain buyer values used instead of
                                                            // shipping-master values.
                                                            string sMasterTable = _BLGen.GetMasterTableName(iCompanyId, _GSTPref.iShipAddIsASeperateMaster, ref strError);
                                                            if (!string.IsNullOrWhiteSpace(sMasterTable))
                                                            {
                                                                int iMasterId = 0;
                                                                // The parsed id is written to iStateId and then
                                                                // copied to iMasterId. A missing or non-numeric id
                                                                // leaves iMasterId at 0 and skips the name check,
                                                                // which keeps the shipping-master path.
                                                                if (!string.IsNullOrEmpty(listValues[0].BuyerShippingMasterId) && int.TryParse(listValues[0].BuyerShippingMasterId, out iStateId))
                                                                {
                                                                    iMasterId = iStateId;
                                                                }
                                                                if (iMasterId > 0)
                                                                {
                                                                    string sMName = _BLGen.GetMasterName(iCompanyId, sMasterTable, iMasterId, ref strError);
                                                                    if (sMName == "NA")
                                                                    {
                                                                        bIsFromDefaultShipAdd = true;
                                                                    }
                                                                }
                                                            }

                                                            // NA shipping record: buyer GSTIN, trade name,
                                                            // location and PIN are used, the same as in the
                                                            // branch without a shipping master.
                                                            if (bIsFromDefaultShipAdd)
                                                            {
                                                                // Rows whose GSTIN is URP keep it. Other rows take
                                                                // the buyer GSTIN, or an empty string when it is
                                                                // blank.
                                                                if (des.CustGSTIN != "URP")
                                                                {
                                                                    des.CustGSTIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerGstin)) ? "" : listValues[0].BuyerGstin;
                                                                }

                                                                if (!string.IsNullOrWhiteSpace(listValues[0].BuyerTrdNm))
                                                                {
                                                                    des.CustName = listValues[0].BuyerTrdNm;
                                                                }

                                                                des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].BuyerLoc)) ? "" : listValues[0].BuyerLoc;

                                                                // When an export override already set the PIN, it is
                                                                // kept here.
                                                                if (!bIsPinCodeEntered)
                                                                {
                                                                    des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerPin)) ? "" : listValues[0].BuyerPin;
                                                                }

                                                                // After the export shipping override, shipping
                                                                // location and PIN replace the buyer ones. The PIN
                                                                // is replaced even when bIsPinCodeEntered is set.
                                                                if (bIsShipAdd)
                                                                {
                                                                    des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].ShippingLoc)) ? "" : listValues[0].ShippingLoc;
                                                                    des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].ShippingPin)) ? "" : listValues[0].ShippingPin;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Real shipping record with a GSTIN other than URP.
                                                                // AllDetails takes the buyer GSTIN. Otherwise the
                                                                // shipping GSTIN is used only when master GSTIN
                                                                // validation is on and that GSTIN is not blank; in
                                                                // every other case the row keeps its GSTIN.
                                                                if (des.CustGSTIN != "URP")
                                                                {
                                                                    if (_GSTPref.iShippingDetails == (int)ShippingDetails.AllDetails)
                                                                    {
                                                                        des.CustGSTIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerGstin)) ? "" : listValues[0].BuyerGstin;
                                                                    }
                                                                    else
                                                                    {
                                                                        //if pref is shipping details is enabled and set to mastershippingdetails seperate
                                                                        if (_GSTPref.bShipMasterValidateGSTIN)
                                                                        {
                                                                            if (!string.IsNullOrWhiteSpace(listValues[0].BuyerShippingGstin))
                                                                            {
                                                                                des.CustGSTIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerShippingGstin)) ? "" : listValues[0].BuyerShippingGstin;
                                                                            }
                                                                        }
                                                                    }

                                                                }

                                                                // The trade name follows the same validation switch:
                                                                // shipping trade name when validation is on, buyer
                                                                // trade name otherwise, each applied only when it is
                                                                // not blank.
                                                                if (_GSTPref.bShipMasterValidateGSTIN)
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(listValues[0].BuyerShippingTrdNm))
                                                                    {
                                                                        des.CustName = listValues[0].BuyerShippingTrdNm;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(listValues[0].BuyerTrdNm))
                                                                    {
                                                                        des.CustName = listValues[0].BuyerTrdNm;
                                                                    }
                                                                }

                                                                // Here city and PIN come from the buyer shipping
                                                                // fields, and blank values become empty strings.
                                                                des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].BuyerShippingLoc)) ? "" : listValues[0].BuyerShippingLoc;

                                                                if (!bIsPinCodeEntered)
                                                                {
                                                                    des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerShippingPin)) ? "" : listValues[0].BuyerShippingPin;
                                                                }

                                                                if (bIsShipAdd)
                                                                {
                                                                    des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].ShippingLoc)) ? "" : listValues[0].ShippingLoc;
                                                                    des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].ShippingPin)) ? "" : listValues[0].ShippingPin;

                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // Without a shipping master, the plain buyer GSTIN,
                                                            // trade name, location and PIN are used under the
                                                            // same URP, PIN and export rules as above.
                                                            if (des.CustGSTIN != "URP")
                                                            {
                                                                des.CustGSTIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerGstin)) ? "" : listValues[0].BuyerGstin;
                                                            }

                                                            if (!string.IsNullOrWhiteSpace(listValues[0].BuyerTrdNm))
                                                            {
                                                                des.CustName = listValues[0].BuyerTrdNm;
                                                            }

                                                            des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].BuyerLoc)) ? "" : listValues[0].BuyerLoc;

                                                            if (!bIsPinCodeEntered)
                                                            {
                                                                des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].BuyerPin)) ? "" : listValues[0].BuyerPin;
                                                            }

                                                            if (bIsShipAdd)
                                                            {
                                                                des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].ShippingLoc)) ? "" : listValues[0].ShippingLoc;
                                                                des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].ShippingPin)) ? "" : listValues[0].ShippingPin;
                                                            }
                                                        }

                                                        // For types 2 and 4, the e-invoice shipping
                                                        // location, PIN and state override whatever the
                                                        // branches above wrote, and the supplier keeps its
                                                        // own preference state.
                                                        if (iTransType == 2 || iTransType == 4)
                                                        {
                                                            des.CustCity = (string.IsNullOrWhiteSpace(listValues[0].ShippingLoc)) ? "" : listValues[0].ShippingLoc;
                                                            des.CustPIN = (string.IsNullOrWhiteSpace(listValues[0].ShippingPin)) ? "" : listValues[0].ShippingPin;

                                                            iStateId = 0;
                                                            if (int.TryParse(sShipToState, out iStateId))
                                                            {
                                                                des.ActualCustStateCode = Convert.ToInt32(sShipToState);
                                                                des.ActualCustState = sShipToStateName;
                                                            }

                                                            des.ActualPrefStateCode = des.PrefStateCode;
                                                            des.ActualPrefStateName = des.PrefStateName;
                                                        }

                                                        // For types 3 and 4, the e-invoice dispatch
                                                        // location, PIN and state become the supplier
                                                        // values. The customer actual state is also
                                                        // refreshed from sShipToState in this block.
                                                        if (iTransType == 3 || iTransType == 4)
                                                        {
                                                            des.PrefCity = (string.IsNullOrWhiteSpace(listValues[0].DispatchLoc)) ? "" : listValues[0].DispatchLoc;
                                                            des.PrefPIN = (string.IsNullOrWhiteSpace(listValues[0].DispatchPin)) ? "" : listValues[0].DispatchPin;

                                                            iStateId = 0;
                                                            if (int.TryParse(sShipToState, out iStateId))
                                                            {
                                                                des.ActualCustStateCode = Convert.ToInt32(sShipToState);
                                                                des.ActualCustState = sShipToStateName;
                                                            }

                                                            iStateId = 0;
                                                            if (int.TryParse(sDispatchFromState, out iStateId))
                                                            {
                                                                des.ActualPrefStateCode = Convert.ToInt32(sDispatchFromState);
                                                                des.ActualPrefStateName = sDispatchFromStateName;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // GenerateEINVEWBPrintJSON fills strDocDate and bIsValidDocDate, and
                            // the validity flag is passed on to the online JSON builder.
                            string strDocDate = string.Empty;
                            bool bIsValidDocDate = false;

                            BLEWaybill EBill = new DradeVel.BL.BLEWaybill();
                            // The adjusted rows are turned into the list the JSON builder
                            // consumes. A null or empty result ends the method with an empty
                            // string.
                            List<EWayBillExcelJSON> objListWithoutLinq = EBill.GenerateEINVEWBPrintJSON(objList, true, false, ref strError, ref strDocDate, ref bIsValidDocDate, false);

                            if (objListWithoutLinq != null && objListWithoutLinq.Count > 0)
                            {
                                // The full cess rate is passed as zero on this print path, while
                                // other charges come from the first loaded row.
                                decimal dCESSFullTaxRate = 0;
                                string sBillJson = string.Empty;

                                // sBillJson receives a second JSON text from the builder; only
                                // sJSON is returned.
                                string sJSON = EBill.GenerateEWayBillOnlineJSON(iCompanyId, true, objListWithoutLinq, bIsValidDocDate, false, true,
                                    ref strError, ref sBillJson, false, dOtherCharges, dCESSFullTaxRate);

                                if (!string.IsNullOrEmpty(sJSON))
                                {
                                    strError = string.Empty;
                                    // The HSN count is computed only after JSON was produced. On
                                    // an empty or failed result, the caller's iEINVEWBHSNCount
                                    // keeps its incoming value.
                                    iEINVEWBHSNCount = GetEINVEWBHSNCount(iCompanyId, _GSTPref, iVoucherType, sDocumentNo, ref strError);
                                    return sJSON;
                                }
                            }
                        }
                    }
                }
                // Reached when the table is null or empty, when the list is empty, or when either
                // JSON step yields nothing.
                return "";
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the current time and the
                // method name.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetPrintEwayBillJSON : " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns the number of HSN code entries in the eInvoice based upon GST preferences setting.
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <param name="_GSTPref">GST Preferences of the company</param>
        /// <param name="iVoucherType">Voucher Type</param>
        /// <param name="sVoucherNo">Voucher Number</param>
        /// <param name="strError">out Error Message</param>
        /// <returns></returns>
        public int GetEINVEWBHSNCount(int iCompId, GSTPreferences _GSTPref, int iVoucherType, string sVoucherNo, ref string strError)
        {
            // Defaults to 1, so an empty result and a null dataset both report a single HSN line
            // rather than zero.
            int iCount = 1;
            try
            {
                string ConnProject = string.Empty;
                StringBuilder sbQuery = new StringBuilder();
                // The view name depends on the current year id, so the count follows whichever
                // year GetiYearID reports at call time.
                int iYearId = GetiYearID.iYearID;

                // These columns describe one HSN line. With HSN-wise grouping, each distinct
                // combination of them counts once.
                sbQuery.AppendFormat("SELECT x.ItemHsnCd,x.IsServc,x.ItemBaseUnitDesc,x.ItemUnitPrice,x.ItemCgstRt,x.ItemSgstRt,x.ItemIgstRt," +
                    "x.ItemCesRt,x.ItemCesNonAdVal,x.ItemStateCesNonAdvlAmt,x.ItemStateCes,x.ItemBchDtls,x.ItemExpDt,x.ItemWrDt");

                if (_GSTPref.beInvHSNWise)
                {
                    // The unit description column is added, and later grouped by, only when UOM
                    // reporting is off. With it on, lines that differ only in unit description are
                    // not told apart.
                    if (!_GSTPref.bReportUOM)
                    {
                        sbQuery.AppendFormat(",x.ItemUnitDesc");
                    }
                }

                // For example, voucher type 5 in year 3 reads from vGST_EInvoice5_3.
                string sTable = "vGST_EInvoice" + iVoucherType.ToString() + "_" + iYearId.ToString();

                sbQuery.AppendFormat(" FROM {0} x", sTable);
                // Single quotes in the voucher number are doubled, and a null number becomes
                // empty, so the string literal stays closed. The voucher type is an int and is
                // inserted directly.
                sbQuery.AppendFormat(" WHERE VoucherType = {0} AND VoucherNo = '{1}'", iVoucherType, (sVoucherNo ?? string.Empty).Replace("'", "''"));

                // With the HSN-wise preference, rows are grouped on the selected columns, so the
                // count becomes the number of distinct HSN lines. For example, three item rows
                // with one HSN code and identical rates give 3 without grouping and 1 with it.
                if (_GSTPref.beInvHSNWise)
                {
                    sbQuery.AppendFormat("GROUP BY x.ItemHsnCd,x.IsServc,x.ItemBaseUnitDesc,x.ItemUnitPrice,x.ItemCgstRt,x.ItemSgstRt,x.ItemIgstRt," +
                    "x.ItemCesRt,x.ItemCesNonAdVal,x.ItemStateCesNonAdvlAmt,x.ItemStateCes,x.ItemBchDtls,x.ItemExpDt,x.ItemWrDt");

                    if (!_GSTPref.bReportUOM)
                    {
                        sbQuery.AppendFormat(",x.ItemUnitDesc");
                    }
                }

                string strQuery = sbQuery.ToString();
                // ConnProject is passed by reference to the data call and is not used afterwards.
                DataSet ds = _BLReg.GetData(strQuery, ref ConnProject, iCompId);

                if (ds != null)
                {

                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The count is the number of rows returned; zero rows keep the default
                            // of 1.
                            iCount = ds.Tables[0].Rows.Count;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEINVEWBHSNCount : " + ex.Message);
                // Failures also return 1, the same as the default, after logging only the message.
                return 1;
            }
            return iCount;
        }


        #endregion
    }
}

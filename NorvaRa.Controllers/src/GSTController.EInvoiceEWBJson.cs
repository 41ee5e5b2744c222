/*
 * Builds the e-way bill JSON for one voucher document and returns the path that GetJsonFilePath
 * gives back. First it settles a business type from the caller's value, the section mapping and
 * the voucher's own settings. It then loads the GST preferences and e-way bill settings and
 * queries a table of e-way bill rows, which it turns into EWayBillExcelJSON objects so their
 * fields can be edited. Export rows get a customer state worked out from a PIN. When the
 * preference asks for it, party and address values are laid over from the e-invoice data. Ship-to
 * and dispatch-from details are then applied by TransactionTypeCode, and the edited rows go back
 * into a DataTable for the JSON step. The method relies on the controller's shared objBLGen and
 * objBLPreferences instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;

using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region GST API

        /// <summary>
        /// Returns the JSON path, or an empty string when the query yields no rows. PrefGSTIN is
        /// overwritten from the first row only when rows exist, so with no rows the caller's value
        /// is kept. BusinessType is just the starting business type; the steps below may replace or
        /// clear it.
        /// </summary>
        private string GenerateEInvoiceEWBJson(int iCompanyId, int iVoucherType, string sDocNumber, string BusinessType, bool bOnline, ref string PrefGSTIN)
        {
            // Stays empty unless the e-way bill query returns rows, so an empty return means no
            // rows were found for this document.
            string sJsonPath = string.Empty;
            string sBusinessType = string.Empty;
            // Receives the final resolved business type, which is passed as the filter argument to
            // GetEWayBillExcelJSONData.
            string PefGSTIN = string.Empty;
            string sError = string.Empty;
            // Never changes in this method, so GetBusinessType below is always called with
            // reference id 0.
            int iReferenceId = 0;
            // The year id is only needed to load the GST preferences for the right year.
            int iYearId = FConvert.GetYearId(iCompanyId);
            // Used only at the end, to turn the edited rows into a JSON file path.
            ClsTriggersW objTrg = new ClsTriggersW();
            List<GSTFieldsMapping> lstFldsMapping = new List<GSTFieldsMapping>();
            EWayBillHeader EWayBillHdr = new EWayBillHeader();

            // The caller's value is just the default; a single section mapping or the
            // voucher-level business type below can replace it, and base-type vouchers clear it.
            if (!string.IsNullOrWhiteSpace(BusinessType))
                sBusinessType = BusinessType;

            //----- GSTIN <-> SECTION MAPPING CONDITION START -----//
            List<VoucherMapping> lstSection = new BLPreferences().GetSectionsDataforEwayBill(iCompanyId, ref sError);
            // Only an exact single match overrides. With zero matches, or two sections mapped to
            // the same voucher type, the business type stays as it was.
            if (lstSection.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
            {
                sBusinessType = lstSection.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
            }
            //----- GSTIN <-> SECTION MAPPING CONDITION END -----//

            #region CHECK BUSINESS TYPE FROM VOUCHER AND PREFERENCE
            List<IDName> lstEWBType = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref sError, iCompanyId);

            // A failed lookup writes a timestamped entry carrying sError to the e-way bill log
            // file.
            if (lstEWBType == null)
            {
                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEInvoiceEWBJson : " + sError);
            }
            // Voucher types whose base type is in the list get an empty business type, which
            // throws away any value from the section mapping. PefGSTIN then becomes empty as well.
            if (lstEWBType.Where(x => x.ID == iVoucherType).Count() > 0)
            {
                sBusinessType = "";
                lstFldsMapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, "", ref sError);
            }
            else
            {
                // A result of 0 lets the voucher's BusinessTypes field decide. Any other value
                // keeps the business type resolved so far.
                int iBTFrom = objBLPreferences.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref sError);
                if (iBTFrom == 0)
                {
                    // The voucher-level business type is read only when the voucher actually has a
                    // BusinessTypes field.
                    bool bResult = objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref sError);
                    if (bResult == true)
                    {
                        // A blank result leaves the earlier business type in place.
                        string vBusinessTypeForVoucher = objBLGen.GetBusinessType(iVoucherType, iReferenceId, ref sError);
                        if (!string.IsNullOrWhiteSpace(vBusinessTypeForVoucher))
                            sBusinessType = vBusinessTypeForVoucher;
                    }
                }
                // The field mapping is fetched with whichever business type survived the checks
                // above.
                lstFldsMapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, sBusinessType, ref sError);
            }
            #endregion

            // From here on the resolved business type is what filters the query.
            PefGSTIN = sBusinessType;

            GSTPreferences objGSTPrefs = null;
            // These preferences drive the export-location and shipping-address rules below.
            objGSTPrefs = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sError);
            int exptLocationState = 0;
            #region EXPORT LOCATION STATE
            exptLocationState = 0;
            // All three conditions must hold, or the value stays 0. For example, iShippingDetails
            // 1, iShipAddIsASeperateMaster 5 and bShipMasterValidateGSTIN true pass 5 to the
            // query.
            if (objGSTPrefs.iShippingDetails == 1 && objGSTPrefs.iShipAddIsASeperateMaster > 0 && objGSTPrefs.bShipMasterValidateGSTIN)
            {
                exptLocationState = objGSTPrefs.iShipAddIsASeperateMaster;
            }
            #endregion EXPORT LOCATION STATE

            #region CHECK IF SELLER GSTIN NA
            GSTEWayBill objGSTEWB = new GSTEWayBill();
            // A null result is replaced by a default instance, so reading iExpImpPointPIN in the
            // query call cannot hit a null object.
            objGSTEWB = objBLPreferences.GetEWayBill(iCompanyId, ref strError);
            if (objGSTEWB == null)
            {
                objGSTEWB = new GSTEWayBill();
            }
            #endregion

            // The query takes the company, voucher type, document number, business type and
            // preferences. It also receives the export/import point PIN from the e-way bill
            // settings and exptLocationState; the other arguments are fixed literals.
            DataTable db = objBLPreferences.GetEWayBillExcelJSONData(iCompanyId, true, iVoucherType, sDocNumber, PefGSTIN, objGSTPrefs, 0L, 0L, "", "", ref sError, objGSTEWB.iExpImpPointPIN, false, false, exptLocationState, 1, true);

            // With no rows nothing is edited or written, and the method falls through to return
            // the empty path.
            if (db.Rows.Count > 0)
            {
                // The typed list is what the rest of the method edits; it goes back into a
                // DataTable only at the end.
                List<EWayBillExcelJSON> lstEWBExcelJson = objBLGen.ConvertToList<EWayBillExcelJSON>(db);

                #region EXPORTS CHANGE PIN, STATE
                // Header-level values such as TransactionTypeCode, sBType and PrefGSTIN are read
                // from the first element only and then applied to every row.
                if (lstEWBExcelJson.Count > 0)
                {
                    // Marks rows whose sBType is "EXP" so the e-invoice export-port logic below
                    // can run.
                    bool bIsExportEWB = false;
                    // Set only on the e-invoice export path with a port and export type 0 or 1. It
                    // makes the overlay take city and PIN from the e-invoice Shipping fields.
                    bool bIsCngPorDtlsValid = false;
                    // Set once the customer state has been taken from the PIN. It stops the buyer
                    // PIN from overwriting CustPIN in the e-invoice overlay.
                    bool bIsExpPINUpdated = false;
                    // One transaction type code governs every row, both in the e-invoice overlay
                    // and in the final place-of-supply loop.
                    int TransactionTypeCode = lstEWBExcelJson[0].TransactionTypeCode;
                    // The out value for the caller, taken from the first row.
                    PrefGSTIN = lstEWBExcelJson[0].PrefGSTIN;
                    // A scratch out variable reused by several TryParse calls, some of which parse
                    // ids and state codes rather than PINs.
                    int PINCode = 0;
                    string sShipToStateCode = string.Empty;
                    string sState_ShipTo = string.Empty;
                    string sDispatchfrmStateCode = string.Empty;
                    string sState_DispatchFrom = string.Empty;
                    // For codes 2 to 4 the ship-to and dispatch-from state code and name are
                    // captured once here and used in the final loop. A state id of 0 leaves the
                    // code empty, so the later TryParse fails and the actual state is not set.
                    if (TransactionTypeCode > 1)
                    {
                        if (Convert.ToInt32(lstEWBExcelJson[0].iShipToState) > 0)
                        {
                            sShipToStateCode = Convert.ToString(lstEWBExcelJson[0].sShipToStateCode); // ShipTo state code
                            // Cleared so that a failure from an earlier call is not mistaken for
                            // one from this lookup.
                            sError = string.Empty;
                            sState_ShipTo = objBLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(lstEWBExcelJson[0].iShipToState), ref sError);
                        }
                        if (Convert.ToInt32(lstEWBExcelJson[0].iDispatchFromState) > 0)
                        {
                            sDispatchfrmStateCode = Convert.ToString(lstEWBExcelJson[0].sDispatchFromStateCode);   // DispatchFrom state code
                            // Cleared for the same reason before the dispatch-from lookup.
                            sError = string.Empty;
                            sState_DispatchFrom = objBLGen.GetPlaceOfSupplyCodeName(Convert.ToInt32(lstEWBExcelJson[0].iDispatchFromState), ref sError);
                        }
                    }
                    if (lstEWBExcelJson[0].sBType == "EXP")
                    {
                        bIsExportEWB = true;
                        // Only codes 1 and 3 work out the customer state from CustPIN; codes 2 and
                        // 4 leave it to the ship-to handling later.
                        if (TransactionTypeCode == 1 || TransactionTypeCode == 3)
                        {
                            string sPIN = lstEWBExcelJson[0].CustPIN;
                            int iPIN = 0;
                            // If CustPIN is blank or not numeric, iPIN stays 0, which is not
                            // 999999, so the PIN lookup runs with 0.
                            if (int.TryParse(sPIN, out iPIN)) ;

                            string sPinState = string.Empty;
                            // Any PIN other than 999999 maps to a state name, then to its TIN,
                            // then to the canonical name. All three values go to every row as
                            // CustStateCode, CustState and VouPlaceofSupplyCode. A blank state
                            // name leaves the rows unchanged.
                            if (iPIN != 999999)
                            {
                                BLPreferences objBLPref = new BLPreferences();
                                sPinState = objBLGen.GetState_fromPin(iPIN);
                                if (!string.IsNullOrWhiteSpace(sPinState))
                                {
                                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                                    lstEWBExcelJson.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; x.VouPlaceofSupplyCode = iStateTempValue.ToString(); });
                                }

                            }
                            else
                            {
                                // PIN 999999 skips the PIN lookup and uses code 99 with the name
                                // GetStatename returns for 99. If that name is blank the rows stay
                                // as they are.
                                sPinState = objBLGen.GetStatename(99);
                                if (!string.IsNullOrWhiteSpace(sPinState))
                                {
                                    lstEWBExcelJson.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; x.VouPlaceofSupplyCode = "99"; });
                                }

                            }
                            // Set even when the lookup returned nothing, so the buyer PIN
                            // overwrites below are skipped for codes 1 and 3 on exports.
                            bIsExpPINUpdated = true;
                        }
                    }

                    // E-invoice values overlay the e-way bill rows only when this preference is
                    // on; otherwise only the final loop edits the rows.
                    if (objGSTPrefs.bEWBValuesFromEINV == true)
                    {
                        //----- EINVOICE - EWAYBILL VALUES START -----//
                        BLEInvoice objBLEInv = new BLEInvoice();

                        List<EInvoice> lstEInvoiceMap = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref sError);
                        // The voucher type must appear both in the e-invoice mapping and in the
                        // e-invoice voucher list before any overlay happens.
                        if (lstEInvoiceMap.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                        {
                            List<VoucherMapping> lstEInvVouchs = objBLEInv.GetEInvoiceVouchers(iCompanyId, ref sError);

                            if (lstEInvVouchs.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                // When several vouchers match, only the first mapping entry is
                                // used.
                                VoucherMapping objVMapDetails = lstEInvVouchs.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                // iVType 2 and the "CN-Purchase" and "DN-Purchase" sections skip
                                // the overlay entirely, so the rows keep their query values.
                                if (objVMapDetails.iVType == 2 || objVMapDetails.sSectionName == "CN-Purchase" || objVMapDetails.sSectionName == "DN-Purchase")
                                { }
                                else
                                {
                                    // Builds a where-clause fragment listing the integer values of
                                    // five GST_VoucherType members; it limits the section details
                                    // read for this voucher type.
                                    string sEInvSectionWhrCnd = "AND (iBDSIPRE IN (" + (int)GST_VoucherType.Invoice + "," +
                                    (int)GST_VoucherType.Purchase + "," + (int)GST_VoucherType.Journal + "," + (int)GST_VoucherType.PurchaseOrder + "," + (int)GST_VoucherType.Payment + ")" + ")";

                                    List<EInvoiceMapping> objEInvMapList = objBLEInv.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sEInvSectionWhrCnd, ref sError);

                                    if (objEInvMapList != null && objEInvMapList.Count > 0)
                                    {
                                        // Describes the document whose e-invoice values are
                                        // wanted: the voucher type, document number and the
                                        // section mapping just read.
                                        EInvoice objEInv = new EInvoice();
                                        objEInv.iVoucherType = iVoucherType;
                                        objEInv.sVoucherNo = sDocNumber;
                                        objEInv.EInvoiceMapping = objEInvMapList;

                                        // Only element 0 of the result is ever read, and each row
                                        // gets the same values from it.
                                        List<EInvoiceEWayBillData> lstEInvEWBDatas = objBLEInv.GetEWayBillValuesFromEInvoice(iCompanyId, objEInv, ref sError);
                                        if (lstEInvEWBDatas != null && lstEInvEWBDatas.Count > 0)
                                        {
                                            // Both stay 0 when the e-invoice state name is blank.
                                            // They are assigned to rows only when the matching
                                            // name is non-blank.
                                            int actualCustStcd = 0;
                                            int actualPrefStcd = 0;

                                            if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingStcd))
                                            {
                                                actualCustStcd = objBLGen.GetStateTINFromName(lstEInvEWBDatas[0].ShippingStcd);
                                            }
                                            if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].DispatchStcd))
                                            {
                                                actualPrefStcd = objBLGen.GetStateTINFromName(lstEInvEWBDatas[0].DispatchStcd);
                                            }
                                            if (bIsExportEWB)
                                            {
                                                #region EXPORT
                                                int iExportTypeVal = 0; // 0 = with payment
                                                sError = string.Empty;
                                                // The export type is read from the voucher. If it is
                                                // blank or not numeric, iExportTypeVal stays 0.
                                                string sExportType = objBLGen.GetExportTypeValue(iVoucherType, sDocNumber, ref sError);
                                                if (int.TryParse(sExportType, out iExportTypeVal)) ;

                                                string sPortCode = lstEInvEWBDatas[0].ExportPort;

                                                // The port override applies only to codes 1 and 3, a
                                                // non-blank export port, and export type 0 or 1.
                                                if (TransactionTypeCode == 1 || TransactionTypeCode == 3)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sPortCode))
                                                    {
                                                        if (iExportTypeVal == 0 || iExportTypeVal == 1)
                                                        {
                                                            // From here on, city and PIN in the overlay come
                                                            // from ShippingLoc and ShippingPin, even where the
                                                            // export PIN flag is set.
                                                            bIsCngPorDtlsValid = true;
                                                            string sShippingPin = string.Empty;
                                                            if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingPin))
                                                            {
                                                                // Spaces are removed before parsing, so "400 001"
                                                                // becomes 400001.
                                                                sShippingPin = lstEInvEWBDatas[0].ShippingPin.Replace(" ", "");
                                                            }
                                                            int actualDispPin = 0;
                                                            // A blank or non-numeric shipping PIN leaves 0,
                                                            // which is then looked up like any other PIN.
                                                            if (int.TryParse(sShippingPin, out actualDispPin)) ;

                                                            string sPinState = string.Empty;
                                                            // Same PIN-to-state mapping as the CustPIN case
                                                            // above, but driven by the e-invoice shipping PIN.
                                                            // It overwrites any state set from CustPIN.
                                                            if (actualDispPin != 999999)
                                                            {
                                                                BLPreferences objBLPref = new BLPreferences();
                                                                sPinState = objBLGen.GetState_fromPin(actualDispPin);
                                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                                {
                                                                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                                    lstEWBExcelJson.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; x.VouPlaceofSupplyCode = iStateTempValue.ToString(); });
                                                                }

                                                            }
                                                            else
                                                            {
                                                                sPinState = objBLGen.GetStatename(99);
                                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                                {
                                                                    lstEWBExcelJson.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; x.VouPlaceofSupplyCode = "99"; });
                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                                #endregion
                                            }

                                            // Every row gets the same values from element 0 of the
                                            // e-invoice data.
                                            foreach (EWayBillExcelJSON item in lstEWBExcelJson)
                                            {
                                                // Buyer & shipping address logic based on Preferences-Ewaybill
                                                if (objGSTPrefs.iShippingDetails == 2 || (objGSTPrefs.iShippingDetails == 1 && objGSTPrefs.iShipAddIsASeperateMaster > -1))
                                                {
                                                    // Becomes true only when the ship master record
                                                    // resolves to the name "NA"; the buyer fields are
                                                    // then used as if there were no separate ship-to.
                                                    bool bisShipMasterEqlDocMaster = false; // Check if SHIPTO Sepr Master is equal to DOCUMENT MASTER
                                                    PINCode = 0;
                                                    // A blank table name skips the master check, so the
                                                    // buyer-shipping fields are used.
                                                    string sTblName = objBLGen.GetMasterTableName(iCompanyId, objGSTPrefs.iShipAddIsASeperateMaster, ref sError);
                                                    if (!string.IsNullOrWhiteSpace(sTblName))
                                                    {
                                                        int iShipMasterId = 0;
                                                        // The master id is parsed through the scratch
                                                        // PINCode variable. A blank or non-numeric id gives
                                                        // 0, and no master name lookup happens.
                                                        if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingMasterId) && int.TryParse(lstEInvEWBDatas[0].BuyerShippingMasterId, out PINCode))
                                                        {
                                                            iShipMasterId = PINCode;
                                                        }
                                                        if (iShipMasterId > 0)
                                                        {
                                                            string sMasterName = objBLGen.GetMasterName(iCompanyId, sTblName, iShipMasterId, ref sError);
                                                            // Only the exact string "NA" counts; any other name
                                                            // keeps the buyer-shipping branch.
                                                            if (sMasterName == "NA")
                                                            {
                                                                bisShipMasterEqlDocMaster = true;
                                                            }
                                                        }
                                                    }
                                                    if (bisShipMasterEqlDocMaster)
                                                    {
                                                        // A CustGSTIN of "URP" is left as is. Any other
                                                        // value is replaced by the buyer GSTIN, or by an
                                                        // empty string when that is blank.
                                                        if ((item.CustGSTIN) != "URP")
                                                            item.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerGstin) ? "" : lstEInvEWBDatas[0].BuyerGstin;
                                                        if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerTrdNm))
                                                            item.CustName = lstEInvEWBDatas[0].BuyerTrdNm;
                                                        item.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerAddr1) ? "" : lstEInvEWBDatas[0].BuyerAddr1;
                                                        item.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerAddr2) ? "" : lstEInvEWBDatas[0].BuyerAddr2;
                                                        item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerLoc) ? "" : lstEInvEWBDatas[0].BuyerLoc;
                                                        // The buyer PIN is used only when the export PIN
                                                        // logic did not already run.
                                                        if (!bIsExpPINUpdated)
                                                            item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerPin) ? "" : lstEInvEWBDatas[0].BuyerPin;

                                                        // The export port case replaces city and PIN with
                                                        // the e-invoice shipping location and PIN,
                                                        // overriding the buyer values just set.
                                                        if (bIsCngPorDtlsValid)
                                                        {
                                                            item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingLoc) ? "" : lstEInvEWBDatas[0].ShippingLoc;
                                                            item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingPin) ? "" : lstEInvEWBDatas[0].ShippingPin;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A "URP" GSTIN is kept. Otherwise iShippingDetails
                                                        // 2 takes the buyer GSTIN; with the validate flag, a
                                                        // non-blank shipping GSTIN is taken; in every other
                                                        // case the GSTIN is left alone.
                                                        if (item.CustGSTIN != "URP")
                                                        {
                                                            if (objGSTPrefs.iShippingDetails == 2)
                                                                item.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerGstin) ? "" : lstEInvEWBDatas[0].BuyerGstin;
                                                            else if (objGSTPrefs.bShipMasterValidateGSTIN)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingGstin))
                                                                    item.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingGstin) ? "" : lstEInvEWBDatas[0].BuyerShippingGstin;
                                                            }
                                                        }

                                                        // The validate flag picks the shipping trade name
                                                        // over the buyer trade name. A blank source keeps
                                                        // the existing CustName.
                                                        if (objGSTPrefs.bShipMasterValidateGSTIN)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingTrdNm))
                                                            {
                                                                item.CustName = lstEInvEWBDatas[0].BuyerShippingTrdNm;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerTrdNm))
                                                            {
                                                                item.CustName = lstEInvEWBDatas[0].BuyerTrdNm;
                                                            }
                                                        }
                                                        // Address and city come from the buyer-shipping
                                                        // fields, and blank sources become empty strings
                                                        // rather than keeping query values.
                                                        item.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingAddr1) ? "" : lstEInvEWBDatas[0].BuyerShippingAddr1;
                                                        item.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingAddr2) ? "" : lstEInvEWBDatas[0].BuyerShippingAddr2;
                                                        item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingLoc) ? "" : lstEInvEWBDatas[0].BuyerShippingLoc;
                                                        // As above, the shipping PIN is skipped when the
                                                        // export PIN logic already set the customer state.
                                                        if (!bIsExpPINUpdated)
                                                            item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerShippingPin) ? "" : lstEInvEWBDatas[0].BuyerShippingPin;

                                                        if (bIsCngPorDtlsValid == true)
                                                        {
                                                            item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingLoc) ? "" : lstEInvEWBDatas[0].ShippingLoc;
                                                            item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingPin) ? "" : lstEInvEWBDatas[0].ShippingPin;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Without a separate ship-to setup, the plain buyer
                                                    // fields are used with the same "URP" and export-PIN
                                                    // rules.
                                                    if ((item.CustGSTIN) != "URP")
                                                        item.CustGSTIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerGstin) ? "" : lstEInvEWBDatas[0].BuyerGstin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerTrdNm))
                                                        item.CustName = lstEInvEWBDatas[0].BuyerTrdNm;
                                                    item.CustAddress1 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerAddr1) ? "" : lstEInvEWBDatas[0].BuyerAddr1;
                                                    item.CustAddress2 = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerAddr2) ? "" : lstEInvEWBDatas[0].BuyerAddr2;
                                                    item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerLoc) ? "" : lstEInvEWBDatas[0].BuyerLoc;
                                                    if (!bIsExpPINUpdated)
                                                        item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].BuyerPin) ? "" : lstEInvEWBDatas[0].BuyerPin;
                                                    if (bIsCngPorDtlsValid == true)
                                                    {
                                                        item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingLoc) ? "" : lstEInvEWBDatas[0].ShippingLoc;
                                                        item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingPin) ? "" : lstEInvEWBDatas[0].ShippingPin;
                                                    }
                                                }

                                                // For codes 2 and 4 the consignee city and PIN come
                                                // from the e-invoice Shipping fields. The actual
                                                // customer state comes from the name looked up into
                                                // actualCustStcd, and the actual supplier state
                                                // mirrors the row's own.
                                                if (TransactionTypeCode == 2 || TransactionTypeCode == 4)
                                                {
                                                    item.CustCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingLoc) ? "" : lstEInvEWBDatas[0].ShippingLoc;
                                                    item.CustPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingPin) ? "" : lstEInvEWBDatas[0].ShippingPin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingStcd))
                                                    {
                                                        item.ActualCustStateCode = actualCustStcd;
                                                        item.ActualCustState = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingStcd) ? "" : lstEInvEWBDatas[0].ShippingStcd;
                                                    }

                                                    item.ActualPrefStateCode = item.PrefStateCode;
                                                    item.ActualPrefStateName = item.PrefStateName;
                                                }
                                                // For codes 3 and 4 the supplier city and PIN come
                                                // from the e-invoice Dispatch fields. The actual
                                                // supplier state and actual customer state are set
                                                // only when their state names are non-blank.
                                                if (TransactionTypeCode == 3 || TransactionTypeCode == 4)
                                                {
                                                    item.PrefCity = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].DispatchLoc) ? "" : lstEInvEWBDatas[0].DispatchLoc;
                                                    item.PrefPIN = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].DispatchPin) ? "" : lstEInvEWBDatas[0].DispatchPin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].DispatchStcd))
                                                    {
                                                        item.ActualPrefStateCode = actualPrefStcd;
                                                        item.ActualPrefStateName = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].DispatchStcd) ? "" : lstEInvEWBDatas[0].DispatchStcd;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingStcd))
                                                    {
                                                        item.ActualCustStateCode = actualCustStcd;
                                                        item.ActualCustState = string.IsNullOrWhiteSpace(lstEInvEWBDatas[0].ShippingStcd) ? "" : lstEInvEWBDatas[0].ShippingStcd;
                                                    }
                                                }
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        //----- EINVOICE - EWAYBILL VALUES END -----//

                    }

                    // Update Place Of Supply
                    foreach (var item in lstEWBExcelJson)
                    {
                        // This loop runs after the overlay, so for codes 2 to 4 its values win.
                        // For example, with code 2 the CustCity taken from ShippingLoc above is
                        // replaced by sShipToCity. Code 1 rows are not touched here.
                        if (TransactionTypeCode == 2)
                        {
                            item.CustCity = string.IsNullOrWhiteSpace(item.sShipToCity) ? "" : item.sShipToCity;
                            item.CustPIN = string.IsNullOrWhiteSpace(item.sShipToPin) ? "" : item.sShipToPin;
                            PINCode = 0;
                            // The TryParse only guards the conversion; an empty ship-to code, from
                            // a state id of 0, leaves the actual customer state unchanged.
                            if (int.TryParse(sShipToStateCode, out PINCode))
                            {
                                item.ActualCustStateCode = Convert.ToInt32(sShipToStateCode);
                                item.ActualCustState = sState_ShipTo;
                            }
                            // With code 2 the supplier side keeps its own state as the actual
                            // state.
                            item.ActualPrefStateCode = item.PrefStateCode;
                            item.ActualPrefStateName = item.PrefStateName;
                        }
                        else if (TransactionTypeCode == 3)
                        {
                            // With code 3 the actual customer state is whatever CustStateCode
                            // holds now, including any value set by the export PIN logic.
                            item.ActualCustStateCode = item.CustStateCode;
                            item.ActualCustState = item.CustState;

                            item.PrefCity = string.IsNullOrWhiteSpace(item.sDispatchFromCity) ? "" : item.sDispatchFromCity;
                            item.PrefPIN = string.IsNullOrWhiteSpace(item.sDispatchFromPin) ? "" : item.sDispatchFromPin;
                            PINCode = 0;
                            // An empty dispatch-from code leaves the actual supplier state
                            // unchanged.
                            if (int.TryParse(sDispatchfrmStateCode, out PINCode))
                            {
                                item.ActualPrefStateCode = Convert.ToInt32(sDispatchfrmStateCode);
                                item.ActualPrefStateName = sState_DispatchFrom;
                            }
                        }
                        else if (TransactionTypeCode == 4)
                        {
                            // Code 4 applies both the ship-to customer side and the dispatch-from
                            // supplier side.
                            item.CustCity = string.IsNullOrWhiteSpace(item.sShipToCity) ? "" : item.sShipToCity;
                            item.CustPIN = string.IsNullOrWhiteSpace(item.sShipToPin) ? "" : item.sShipToPin;
                            PINCode = 0;
                            if (int.TryParse(sShipToStateCode, out PINCode))
                            {
                                item.ActualCustStateCode = Convert.ToInt32(sShipToStateCode);
                                item.ActualCustState = sState_ShipTo;
                            }

                            item.PrefCity = string.IsNullOrWhiteSpace(item.sDispatchFromCity) ? "" : item.sDispatchFromCity;
                            item.PrefPIN = string.IsNullOrWhiteSpace(item.sDispatchFromPin) ? "" : item.sDispatchFromPin;
                            PINCode = 0;
                            if (int.TryParse(sDispatchfrmStateCode, out PINCode))
                            {
                                item.ActualPrefStateCode = Convert.ToInt32(sDispatchfrmStateCode);
                                item.ActualPrefStateName = sState_DispatchFrom;
                            }
                        }
                    }
                    //Update Place Of Supply End
                }
                #endregion
                // The edited rows replace the query table, so every change made above reaches the
                // JSON step.
                db = objBLGen.ToDataTable(lstEWBExcelJson);
                // The path comes from the edited table; bOnline is passed through unchanged.
                sJsonPath = objTrg.GetJsonFilePath(iCompanyId, db, sDocNumber, bOnline, true);
            }
            // Either the path from GetJsonFilePath or the empty string when the query returned no
            // rows.
            return sJsonPath;
        }
        #endregion GST API
    }
}

/*
 * Rebuilds the GST field mappings of every voucher section that the preference layer reports as
 * needing a reindex, and saves the rebuilt lists. For each mapping it may first save missing
 * transaction-type fields, then loads the current field list and trims it. It classifies the
 * voucher as outward or inward, asks the matching helper for the required fields and appends
 * defaults from GSTMandatoryFields for any that are absent. Values already stored for the section
 * are copied over, and the result is saved. The shared fields objBLPref, objBLGen, iCompId and
 * sError tie the calls together, and sError is overwritten by each business-layer call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using IdNamePair = Focus.Common.DataStructs.IdNamePair;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI {
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping {
        /// <summary>
        /// Method to reindex all the voucher fields mapping automatically
        /// </summary>
        /// <returns>true/false</returns>
        public bool ReindexVoucherMapping() {
            List<VoucherMapping> lstVoucherMappings = null;
            List<IdNamePair> lstSalesVTypes = null, lstPurchaseVTypes = null, lstChargesVTypes = null;
            // Written on each pass and reused by every later step of that pass.
            int iVType = 0; string sSectionName = string.Empty;
            int iSelectedBType = -1;
            // Only bEWayBill affects the result below; the other three flags are copied from the
            // mapping and not read again.
            bool bExFldDiffTab = false, bBTypeselection = false, bEWayBill = false, bValidateGSTIN = false;
            try {
                // The wait cursor is disposed when the using block ends, so a thrown exception
                // restores the cursor before the catch shows its message box.
                using (new OverrideCursor(Cursors.Wait)) {
                    lstVoucherMappings = objBLPref.GetReindexMappingVouchers(iCompId, ref sError);
                    // A null or empty result ends the method with true and saves nothing.
                    if (lstVoucherMappings != null && lstVoucherMappings.Count > 0) {
                        // Each call takes a comma-separated list of base voucher type codes; the
                        // three lists decide below whether a voucher counts as sales, purchase or
                        // charges.
                        lstSalesVTypes = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref sError);
                        lstPurchaseVTypes = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sError);
                        lstChargesVTypes = objBLGen.GetVTypesByBaseVType("4864", ref sError);
                        for (int i = 0; i < lstVoucherMappings.Count; i++) {
                            sSectionName = lstVoucherMappings[i].sSectionName;
                            iVType = lstVoucherMappings[i].iVoucherType;
                            int iNatureOfDocument = lstVoucherMappings[i].iNatureOfDocument;
                            #region Transaction Type Field Mapping
                            // Fetches transaction-type counts for the current voucher type; only
                            // the first returned row is examined.
                            var lstTTVM = objBLPref.GetTransTypeFldCount(iCompId, iVType, ref sError);
                            if (lstTTVM != null && lstTTVM.Count > 0) {
                                // Proceeds only when that row's voucher type has no entry in the
                                // reindex list.
                                if (lstVoucherMappings.Where(x => x.iVoucherType == lstTTVM[0].iVoucherType).Count() <= 0) {
                                    // Unmapped transaction-type fields are saved only for e-way
                                    // bill vouchers that have no mapping count or no
                                    // transaction-type default-field count.
                                    if (lstTTVM[0].bEWaybill && (lstTTVM[0].iVMCount == 0 || lstTTVM[0].iTransTypeFldDFCount == 0)) {
                                        List<IDNameTag> lstITFM = GetUnmappedTransactionTypeFields(lstTTVM[0]);
                                        // Cleared so the save's error text is not mixed with text
                                        // left by earlier calls.
                                        sError = string.Empty;
                                        objBLPref.SaveTransTypeGSTFieldsMappingData(iCompId, lstTTVM[0].iVoucherType, lstTTVM[0].iSId, lstITFM, ref sError);
                                    }
                                }
                            }
                            #endregion                            
                            // Reset on every pass so one voucher's classification cannot carry
                            // over; it stays -1 when the type is in neither list.
                            iSelectedBType = -1;
                            if (lstSalesVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0) iSelectedBType = 0;
                            else if (lstPurchaseVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0) iSelectedBType = 1;
                            bExFldDiffTab = lstVoucherMappings[i].bCreateExtrafieldsIndiffTab;
                            bBTypeselection = lstVoucherMappings[i].bBTypeselection;
                            bEWayBill = lstVoucherMappings[i].bEWaybill;
                            bValidateGSTIN = lstVoucherMappings[i].bValidateGSTIN;

                            int iVTypeUsageCount = 0;
                            // iVTypeUsageCount is filled by the call through ref.
                            List<GSTFieldsMapping> lstGFM = GetGSTFieldsMapping(iVType, ref iVTypeUsageCount, sSectionName);
                            // Both checks use break, so a null list or a used voucher type ends
                            // the whole loop and leaves the remaining mappings unprocessed, while
                            // the method still returns true.
                            if (lstGFM == null) break;
                            if (iVTypeUsageCount > 0) break;
                            // Without e-way bill, the e-way bill, transport, dispatch, ship-to and
                            // extra cess parameters are removed before classification and saving.
                            if (!bEWayBill) {
                                lstGFM = lstGFM.Where(x => x.sParameterName != "eTransType" && x.sParameterName != "TransMode" && x.sParameterName != "VehicleNo" && x.sParameterName != "ApproxKM" && x.sParameterName != "EWaybillNo" && x.sParameterName != "TransName" && x.sParameterName != "TransId" && x.sParameterName != "TransDocNo" && x.sParameterName != "TransDate" && x.sParameterName != "SupplyType" && x.sParameterName != "SubType" && x.sParameterName != "DocType" && x.sParameterName != "TransactionType" && x.sParameterName != "OtherCharges" && x.sParameterName != "Discount" && x.sParameterName != "CesNonAdVal" && x.sParameterName != "StateCes" && x.sParameterName != "StateCesNonAdvlAmt" && x.sParameterName != "ShipToState" && x.sParameterName != "ShipToCity" && x.sParameterName != "ShipToPIN" && x.sParameterName != "DispatchFromState" && x.sParameterName != "DispatchFromCity" && x.sParameterName != "DispatchFromPIN").ToList();
                            }
                            // A row with both the Focus field name and the parameter name blank
                            // also ends the whole loop.
                            if (lstGFM.Where(x => string.IsNullOrWhiteSpace(x.sFocusFieldName) && string.IsNullOrWhiteSpace(x.sParameterName)).Count() > 0) break;
                            List<GSTFieldsMapping> lstGSTMandatoryFields = new List<GSTFieldsMapping>();
                            // Section names and the charges list override the sales or purchase
                            // result, so a credit note on sales becomes 2 even though its type is
                            // in the sales list.
                            if (sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || lstChargesVTypes.Where(x => x.ID == iVType).Count() > 0) {
                                iSelectedBType = 2;
                            } else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Sales") {
                                iSelectedBType = 3;
                            }

                            // Types 0 and 2 both use the outward helper and 1 and 3 the inward
                            // helper; with -1 no helper runs and the list stays empty.
                            if (iSelectedBType == 0) {
                                lstGSTMandatoryFields = GetGSTOutwardFields(iVType, sSectionName, lstGFM);
                            } else if (iSelectedBType == 1) {
                                lstGSTMandatoryFields = GetGSTInwardFields(iVType, sSectionName, lstGFM);
                            } else if (iSelectedBType == 2) {
                                lstGSTMandatoryFields = GetGSTOutwardFields(iVType, sSectionName, lstGFM);
                            } else if (iSelectedBType == 3) {
                                lstGSTMandatoryFields = GetGSTInwardFields(iVType, sSectionName, lstGFM);
                            }

                            // With an empty list from the -1 case, all nine defaults come back, so
                            // the section is still saved with only those defaults.
                            List<GSTFieldsMapping> lstGSTMFMandatoryFields = GSTMandatoryFields(lstGSTMandatoryFields);
                            // Null means GSTMandatoryFields caught an exception; the list is then
                            // kept without defaults.
                            if (lstGSTMFMandatoryFields != null && lstGSTMFMandatoryFields.Count > 0) {
                                lstGSTMandatoryFields = lstGSTMandatoryFields.Concat(lstGSTMFMandatoryFields).ToList();
                            }

                            // Save happens only when the combined list has entries.
                            if (lstGSTMandatoryFields != null && lstGSTMandatoryFields.Count > 0) {
                                List<GSTFieldsMapping> lstGT = objBLPref.GetSectionDetailsbySId(iCompId, lstVoucherMappings[i].iSId, ref sError);
                                // Stored rows with a blank parameter name or column are ignored,
                                // so they cannot blank out values on the rebuilt entries.
                                lstGT = lstGT.Where(x => !string.IsNullOrWhiteSpace(x.sParameterName) && !string.IsNullOrWhiteSpace(x.sColumn)).ToList();
                                foreach (GSTFieldsMapping item in lstGT) {
                                    // Matching is by parameter name, and only the first match
                                    // takes the stored values. For example, a stored "MnGSTIN" row
                                    // with a custom column replaces the default "GSTIN" column on
                                    // that entry.
                                    List<GSTFieldsMapping> lstTemp = lstGSTMandatoryFields.Where(x => x.sParameterName == item.sParameterName).ToList();
                                    if (lstTemp.Count > 0) {
                                        // These writes change the objects inside
                                        // lstGSTMandatoryFields itself, because lstTemp holds
                                        // references to the same instances.
                                        lstTemp[0].sParameterName = item.sParameterName;
                                        lstTemp[0].sFocusFieldName = item.sFocusFieldName;
                                        lstTemp[0].sColumn = item.sColumn;
                                        lstTemp[0].sTableName = item.sTableName;
                                        lstTemp[0].sTablePkey = item.sTablePkey;
                                        lstTemp[0].sJoinTableName = item.sJoinTableName;
                                        lstTemp[0].sJoinPKey = item.sJoinPKey;
                                        lstTemp[0].iHBSFM = item.iHBSFM;
                                        lstTemp[0].bCustField = item.bCustField;
                                    }
                                }
                                // The whole merged list for this section is passed to the save
                                // call together with the nature of document taken from the
                                // mapping.
                                objBLPref.SaveGSTFieldsMappingDataReindex(iCompId, lstVoucherMappings[i].iSId, iVType, sSectionName, iNatureOfDocument, lstGSTMandatoryFields, ref sError);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception in the loop is logged with a timestamp, shown to the user and
                // reported as false; sections saved before it stay saved.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] ReindexVoucherMapping : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the mandatory GSTR Fields
        /// </summary>
        /// <param name="lstSGFM"></param>
        /// <returns></returns>
        private List<GSTFieldsMapping> GSTMandatoryFields(List<GSTFieldsMapping> lstSGFM) {
            // Holds only the defaults that are missing, not the input entries; the caller
            // concatenates the two lists.
            List<GSTFieldsMapping> lstGSTMandatoryFields = new List<GSTFieldsMapping>();
            try {
                // Each check looks for a Focus field name in the input and adds a default entry
                // only when none exists. For example, if the input already has "VNo" and "GSTIN",
                // the remaining seven defaults are returned.
                if (lstSGFM.Where(X => X.sFocusFieldName == "VNo").Count() == 0) {
                    // The voucher number and date defaults read from the header table with iHBSFM
                    // 1; the five account and amount defaults below use iHBSFM 5 with table keys.
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnVNo", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "VDate").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnDate", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "GSTIN").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnGSTIN", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Customer/Vendor").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnCustname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Sales Account/Pur Account").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnSalAccname", sFocusFieldName = "Sales Account/Pur Account", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iCode", iHBSFM = 5, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Inv Value").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnInvValue", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 5, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Place of Supply").Count() == 0) {
                    // The last three defaults carry no column or table and leave iHBSFM at its
                    // default value, so their values come only from a stored mapping merged in by
                    // the caller.
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "Mnpos", sFocusFieldName = "Place of Supply", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Business Types").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "MnBusinessTypes", sFocusFieldName = "Business Types", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Reverse Charge").Count() == 0) {
                    lstGSTMandatoryFields.Add(new GSTFieldsMapping() { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
            } catch (Exception ex) {
                // A failure, such as a null input list, is logged and shown, and the method
                // returns null instead of a partial list.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] GSTMandatoryFields : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return lstGSTMandatoryFields;
        }
    }
}

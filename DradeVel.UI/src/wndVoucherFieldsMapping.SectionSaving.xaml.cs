/*
 * Saves the GST field mapping for voucher sections and creates the related voucher fields for the
 * wndVoucherFieldsMapping popup window. SaveSectionDetails drives the work. It runs the business
 * layer's field-creation steps and loads the sections still to be saved. It builds each section's
 * field list through GetGSTFieldsMapping, expands it into one or more sub-types and saves each one
 * through objBLPref. It then creates add-in fields for vouchers already saved and reindexes the
 * mapping. Errors travel through the shared sError field, which the code resets before most calls
 * and then shows or logs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        #region Create Inawrd Section
        /// <summary>
        /// Builds a fixed list of inward item parameters. Every entry except hsn_sc has empty
        /// mapping strings. hsn_sc reads column HSNSAC from vmCore_Product keyed by iMasterId,
        /// joined to tCore_Indta_ through iProduct.
        /// </summary>
        private List<GSTFieldsMapping> RetItemsFieldsInw()
        {
            List<GSTFieldsMapping> lstItems = new List<GSTFieldsMapping>();

            lstItems.Add(new GSTFieldsMapping { sParameterName = "status", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM=5 });

            return lstItems;
        }
        #endregion

        /// <summary>
        /// Key handler that closes the window when Escape is pressed. Any other key is left as it
        /// is.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// Returns one mapping entry per GST field for voucher type iVoucherType and billing type
        /// sBtype. sParameterName comes from the field's Tag, and sFocusFieldName is set only when
        /// a saved mapping uses that field's Name. Returns null, after showing a message, when a
        /// lookup fails or an exception is thrown. Sets iDupCount to 1 when two entries share a
        /// non-empty focus field name.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTFieldsMapping(int iVoucherType, ref int iDupCount, string sBtype)
        {
            List<GSTFieldsMapping> lstItems = new List<GSTFieldsMapping>();
            try
            {
                string sGSTFieldKeyName = string.Empty;
                string sFocusFieldKeyName = string.Empty;
                string sleadKeyName = string.Empty;
                // A null list means the lookup failed; sError then holds the message that is shown
                // before returning null.
                List<DataStructs.IDNameTag> lstGSTFields = objBLPref.GetGSTFields(iCompId, sBtype, iVoucherType, ref sError);
                if (lstGSTFields == null)
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // Voucher types outside base type 4864 get the ship fields in lstGSTShipFileds
                // appended. Types in that base list keep only the GST fields.
                List<IdNamePair> lstBaseVTypes = objBLGen.GetVTypesByBaseVType("4864", ref sError, 0);
                if (lstBaseVTypes.Where(x => x.ID == iVoucherType).Count() <= 0)
                {
                    lstGSTFields = lstGSTFields.Concat(lstGSTShipFileds).ToList();
                }
                // Saved mappings for this voucher type, used below to find which GST fields
                // already have a focus field.
                List<GSTFieldsMapping> lstFieldMappingStructure = objBLPref.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref sError);
                if (lstFieldMappingStructure == null)
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                // Each GST field yields exactly one entry, so lstItems keeps the order and count
                // of lstGSTFields.
                for (int i = 0; i < lstGSTFields.Count; i++)
                {
                    // The three names are reset on each pass so a value from the previous field
                    // cannot carry over.
                    sFocusFieldKeyName = string.Empty;
                    sGSTFieldKeyName = string.Empty;
                    sleadKeyName = string.Empty;
                    sGSTFieldKeyName = lstGSTFields[i].Tag;
                    // Matches saved mappings by focus field name against the GST field's Name. The
                    // first match's name is copied, which equals that Name. With no match the
                    // focus name stays empty.
                    if (lstFieldMappingStructure.Where(x => x.sFocusFieldName == lstGSTFields[i].Name).Count() > 0)
                    {
                        List<GSTFieldsMapping> lstLoadFieldMapp = lstFieldMappingStructure.Where(x => x.sFocusFieldName == lstGSTFields[i].Name).ToList();
                        sFocusFieldKeyName = lstLoadFieldMapp[0].sFocusFieldName;
                    }
                    // An unmapped "roundoff" field defaults to the focus name "Round Off".
                    if (sGSTFieldKeyName == "roundoff" && string.IsNullOrWhiteSpace(sFocusFieldKeyName))//For LanguageChange
                        sFocusFieldKeyName = "Round Off";
                        // Runs for every field, not only for roundoff, because the if above
                        // governs the single line before it.
                        lstItems.Add(new GSTFieldsMapping { sTableName = "", sColumn = "", sParameterName = sGSTFieldKeyName, sFocusFieldName = sFocusFieldKeyName });
           
                }
                // HashSet.Add returns false for a name it has already seen. The filter therefore
                // yields every repeat of a non-empty name. For "A", "B", "A" the second "A" is
                // yielded and the count is 1. Repeated empty names are ignored.
                HashSet<string> dupplicates = new HashSet<string>();
                // The query is lazy and runs once, when Count() is called below, so the set is
                // filled only during that call.
                var duplicatesItems = lstItems.Where(x => !dupplicates.Add(x.sFocusFieldName) && !string.IsNullOrEmpty(x.sFocusFieldName));
                if (duplicatesItems.Count() > 0)
                {
                    // Reports duplicates through the ref flag rather than a null return, so the
                    // caller can tell a duplicate mapping from a load failure. SaveSectionDetails
                    // skips the section when this is set.
                    iDupCount = 1;
                    return lstItems;
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown and turned into a null return, the same signal the caller
                // gets for a failed lookup.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            return lstItems;
        }

        /// <summary>
        /// The e-way bill transaction-type fields to save for a voucher type: the ship-to fields
        /// when iVMCount is zero and the dispatch-from fields when iTransTypeFldDFCount is zero;
        /// when both are zero both sets are kept.
        /// </summary>
        private List<IDNameTag> GetUnmappedTransactionTypeFields(VoucherMapping objTTVM)
        {
            // Example: with iVMCount 0 and iTransTypeFldDFCount above zero, only ShipToState,
            // ShipToCity and ShipToPIN are kept from the e-way bill field list.
            return objBLPref.GetEWaybillTransactionTypeFields().Where(x => (objTTVM.iVMCount == 0 && (x.Tag == "ShipToState" || x.Tag == "ShipToCity" || x.Tag == "ShipToPIN"))
                || (objTTVM.iTransTypeFldDFCount == 0 && (x.Tag == "DispatchFromState" || x.Tag == "DispatchFromCity" || x.Tag == "DispatchFromPIN"))).ToList();
        }

        /// <summary>
        /// Saves section mappings for iCvtype and creates the related fields. Returns false when a
        /// lookup, mandatory-field build or save fails, or when an exception is thrown. A failed
        /// save stops all later sections. Otherwise returns true, including when sections were
        /// skipped for duplicates.
        /// </summary>
        public bool SaveSectionDetails(int iCvtype)
        {
            // These lists start empty, so when nothing needs saving the lookups below are skipped
            // and the loops find no matches.
            List<IdNamePair> lstSVType = new List<IdNamePair>();
            List<IdNamePair> lstPVType = new List<IdNamePair>();

            List<IdNamePair> lstDebitNoteVTypes = new List<IdNamePair>();
            List<IdNamePair> lstCreditNoteVTypes = new List<IdNamePair>();
            List<IdNamePair> lstExportInvoiceVTypes = new List<IdNamePair>();
            List<IdNamePair> lstErectationVTypes = new List<IdNamePair>();
            List<IdNamePair> lstProvInvVType = new List<IdNamePair>();
            List<IdNamePair> lstRPInvVType = new List<IdNamePair>();
            try
            {

                List<DataStructs.VoucherMapping> lstWindows = null;

                // The wait cursor stays until the using block exits, whether by an early return,
                // an exception or normal completion.
                using (new OverrideCursor(Cursors.Wait))
                {

                    // Each field-creation step clears sError first, so a message checked
                    // afterwards belongs to that step. A failure is logged and shown but does not
                    // stop the save.
                    sError = string.Empty;
                    objBLPref.AmendmentFieldsCreation(iCompId, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : AmendmentFieldsCreation - " + sError);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    #region GSTR2 Online Fields Creation
                    sError = string.Empty;
                    objBLPref.GSTR2AOnlineFieldsCreation(iCompId, ref sError);
                    #endregion

                    #region Ewaybill Fields Creation
                    sError = string.Empty;
                    objBLPref.EwaybillFieldsCreationAfterMapping(iCompId, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : AmendmentFieldsCreation - " + sError);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    #endregion

                    #region Get SectionMapping

                    // The sections still to be saved drive the main loop below. A lookup error is
                    // logged and shown, and processing continues.
                    lstWindows = objBLPref.GetUnsavedSectionDetailsData(iCompId, iCvtype, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : GetUnsavedSectionDetailsData - " + sError);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    #endregion

                    // Only the first returned row is examined.
                    List<VoucherMapping> lstTTVM = objBLPref.GetTransTypeFldCount(iCompId, iCvtype, ref sError);
                    if (lstTTVM != null && lstTTVM.Count > 0)
                    {
                        // Transaction-type fields are saved here only when that voucher type is
                        // not among the unsaved sections. E-way bill must also be enabled and the
                        // ship-to or dispatch-from mapping count must be zero.
                        if (lstWindows.Where(x => x.iVoucherType == lstTTVM[0].iVoucherType).Count() <= 0)
                        {
                            if (lstTTVM[0].bEWaybill && (lstTTVM[0].iVMCount == 0 || lstTTVM[0].iTransTypeFldDFCount == 0))
                            {
                                List<IDNameTag> lstTransactionTypeFields = GetUnmappedTransactionTypeFields(lstTTVM[0]);

                                sError = string.Empty;
                                objBLPref.SaveTransTypeGSTFieldsMappingData(iCompId, lstTTVM[0].iVoucherType, lstTTVM[0].iSId, lstTransactionTypeFields, ref sError);
                            }
                        }
                    }

                    // Vouchers that get add-in fields in the second loop. An error is shown and
                    // processing continues.
                    List<VoucherMapping> lstPVouchers = objBLPref.GetSavedVouchersToCreateFields(iCompId, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // The voucher-type lists are fetched only when either loop has work. Any null
                    // result shows sError and returns false before anything is saved.
                    if (lstWindows.Count > 0 || lstPVouchers.Count > 0)
                    {
                        lstSVType = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref sError, 0);
                        if (lstSVType == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        lstPVType = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sError, 0);
                        if (lstPVType == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        // Loaded with the same base-type set as lstPVType, so it matches the same
                        // voucher types.
                        lstProvInvVType = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sError, 0);
                        if (lstProvInvVType == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }

                        lstRPInvVType = objBLGen.GetVTypesByBaseVType("6144,6912", ref sError, 0);
                        if (lstRPInvVType == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        lstDebitNoteVTypes = objBLGen.GetVTypesByBaseVType("3840", ref sError, 0);
                        if (lstDebitNoteVTypes == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        lstCreditNoteVTypes = objBLGen.GetVTypesByBaseVType("4096", ref sError, 0);
                        if (lstCreditNoteVTypes == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        lstExportInvoiceVTypes = objBLGen.GetVTypesByBaseVType("4608", ref sError, 0);
                        if (lstExportInvoiceVTypes == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                        lstErectationVTypes = objBLGen.GetVTypesByBaseVType("4864", ref sError, 0);
                        if (lstErectationVTypes == null)
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    #region Create Structure

                    // One pass per unsaved section. The sub-type list chosen below decides how
                    // many saves the section makes.
                    for (int cmb = 0; cmb < lstWindows.Count; cmb++)
                    {
                        string SectionMapping = lstWindows[cmb].sSectionName;
                        int iVType = lstWindows[cmb].iVoucherType;
                        int iNOD = lstWindows[cmb].iNatureOfDocument;
                        int type = -1;
                        // Sales-side base types give type 0 and purchase-side ones give type 1.
                        // Anything else stays -1 unless the switch below sets a type.
                        if (lstSVType.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 0;
                        else if (lstPVType.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 1;
                        bool getextrafieldsintdiffTab = lstWindows[cmb].bCreateExtrafieldsIndiffTab;
                        bool BTypeSelection = lstWindows[cmb].bBTypeselection;
                        bool bEWaybill = lstWindows[cmb].bEWaybill;
                        bool bValidateGSTIN = lstWindows[cmb].bValidateGSTIN;
                        int iDupCount = 0;

                        // Builds the section's field list. The billing type passed is the section
                        // name.
                        List<GSTFieldsMapping> lstVoucherDetails = GetGSTFieldsMapping(iVType, ref iDupCount, SectionMapping);
                        // A load failure stops all remaining sections and the method returns
                        // false. A section with duplicate names is reported and skipped.
                        if (lstVoucherDetails == null) return false;
                        // A section with duplicate focus field names is reported and skipped. The
                        // loop moves on to the next section.
                        if (iDupCount > 0)
                        {
                            FMessageBox.Show("Duplicate voucher field names are mapped for section " + SectionMapping + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            continue;
                        }
                        // Without e-way bill enabled, the transport, e-way bill and ship-to or
                        // dispatch-from parameters are dropped from the section's fields.
                        if (!bEWaybill)
                        {
                            lstVoucherDetails = lstVoucherDetails.Where(x => x.sParameterName != "eTransType" && x.sParameterName != "TransMode" && x.sParameterName != "VehicleNo" && x.sParameterName != "ApproxKM"
                                            && x.sParameterName != "EWaybillNo" && x.sParameterName != "TransName" && x.sParameterName != "TransId" && x.sParameterName != "TransDocNo" && x.sParameterName != "TransDate"
                                            && x.sParameterName != "SupplyType" && x.sParameterName != "SubType" && x.sParameterName != "DocType" && x.sParameterName != "TransactionType" && x.sParameterName != "OtherCharges" && x.sParameterName != "Discount"
                                            && x.sParameterName != "CesNonAdVal" && x.sParameterName != "StateCes" && x.sParameterName != "StateCesNonAdvlAmt" && x.sParameterName != "ShipToState" && x.sParameterName != "ShipToCity" && x.sParameterName != "ShipToPIN"
                                            && x.sParameterName != "DispatchFromState" && x.sParameterName != "DispatchFromCity" && x.sParameterName != "DispatchFromPIN").ToList();
                        }

                        // An entry with both names blank ends the whole section loop, not just
                        // this section. The add-in field creation and the reindex below still run.
                        if (lstVoucherDetails.Where(x => string.IsNullOrWhiteSpace(x.sFocusFieldName) && string.IsNullOrWhiteSpace(x.sParameterName)).Count() > 0) break;
                        List<string> lstSTypes = new List<string>();
                        List<GSTFieldsMapping> lstStructureitems = new List<GSTFieldsMapping>();

                        string sVchBillingType = SectionMapping;
                        #region Section Switch
                        // Chooses the sub-types to save and may override type. The debit and
                        // credit note sections save under their own name plus an unregistered note
                        // sub-type. Sales-side notes use outward type 2 and purchase-side notes
                        // use inward type 3.
                        switch (sVchBillingType)
                        {
                            case "DN-Purchase":
                            case "CN-Sales":
                                type = 2;
                                lstSTypes.Add(SectionMapping);
                                lstSTypes.Add("CDNURSal");
                                break;
                            case "CN-Purchase":
                            case "DN-Sales":
                                type = 3;
                                lstSTypes.Add(SectionMapping);
                                lstSTypes.Add("CDNURPur");
                                break;
                            default:
                                // Voucher types in the base type 4864 list save under the section
                                // name with outward type 2, whatever the section name is.
                                if (lstErectationVTypes.Where(x => x.ID == iVType).Count() > 0)
                                {
                                    type = 2;
                                    lstSTypes.Add(SectionMapping);
                                    break;
                                }
                                else
                                {
                                    switch (sVchBillingType)
                                    {
                                        // For a purchase voucher (type 1), B2B also saves B2BUR.
                                        // Example: section "B2B" on a purchase type gives ["B2B",
                                        // "B2BUR"] and two saves.
                                        case "B2B":
                                            lstSTypes.Add("B2B");
                                            if (type == 1)
                                                lstSTypes.Add("B2BUR");
                                            break;
                                        case "B2C":
                                            lstSTypes.Add("B2C");
                                            lstSTypes.Add("B2CS");
                                            lstSTypes.Add("B2CL");
                                            break;
                                        case "EXP":
                                            lstSTypes.Add("EXP");
                                            break;
                                        case "IMP":
                                            lstSTypes.Add("IMP");
                                            lstSTypes.Add("Importofgoods");
                                            lstSTypes.Add("Impofservicesbills");
                                            break;
                                        // Advance Tax saves two sub-types and forces outward type
                                        // 2.
                                        case "Advance Tax":
                                            lstSTypes.Add("Advance Tax");
                                            lstSTypes.Add("Tax Paid");
                                            type = 2;
                                            break;
                                        case "Reverse Charge (UR Dealer)":
                                            lstSTypes.Add("Reverse Charge (UR Dealer)");
                                            break;
                                    }
                                    // A section name not listed here leaves lstSTypes empty, so
                                    // nothing is saved for that section.
                                    break;
                                }
                        }
                        #endregion
                        int iRecord = 0;
                        // Types 0 and 2 build outward fields and types 1 and 3 build inward
                        // fields. For type -1 no branch runs, and lstStructureitems keeps the
                        // value it had before this pass.
                        foreach (string ss in lstSTypes)
                        {
                            if (type == 0)
                            {
                                lstStructureitems = GetGSTOutwardFields(iVType, ss, lstVoucherDetails);
                            }
                            else if (type == 1)
                            {
                                lstStructureitems = GetGSTInwardFields(iVType, ss, lstVoucherDetails);
                            }
                            else if (type == 2)
                            {
                                lstStructureitems = GetGSTOutwardFields(iVType, ss, lstVoucherDetails);
                            }
                            else if (type == 3)
                            {
                                lstStructureitems = GetGSTInwardFields(iVType, ss, lstVoucherDetails);
                            }

                            #region Condition to add Mandotory Transportation Fields if do not map

                            // Mandatory transportation fields missing from the structure are
                            // appended. A null result shows sError and returns false.
                            List<GSTFieldsMapping> MandatoryFields = GSTMandatoryFields(lstStructureitems);
                            if (MandatoryFields == null)
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            lstStructureitems = lstStructureitems.Concat(MandatoryFields).ToList();

                            #endregion
                            if (lstStructureitems != null)
                            {
                                if (lstStructureitems.Count > 0)
                                {
                                    // A save result of 1 means success. Any other value shows
                                    // sError and returns false, so later sub-types and sections
                                    // are not saved.
                                    if (objBLPref.SaveGSTFieldsMappingData(iCompId, iVType, ss, iNOD, BTypeSelection, getextrafieldsintdiffTab, bEWaybill, bValidateGSTIN, lstStructureitems, ref sError) == 1)
                                    {
                                        iRecord = iRecord + 1;
                                    }
                                    else
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    #region Add Remark Column in Purchase, Sales, InVoice & Payment Vouchers - Already Highlighted Structure Field Row
                    sError = string.Empty;
                    // Creates add-in fields for each voucher that has already been saved. The type
                    // is the base-type code of the first list that contains the voucher type, and
                    // -1 when none does.
                    for (int SMap = 0; SMap < lstPVouchers.Count; SMap++)
                    {
                        string sVchBillingType = lstPVouchers[SMap].sSectionName;
                        int iVType = lstPVouchers[SMap].iVoucherType;
                        int iNOD = lstPVouchers[SMap].iNatureOfDocument;
                        int type = -1;
                        bool getextrafieldsintdiffTab = lstPVouchers[SMap].bCreateExtrafieldsIndiffTab;
                        if (lstSVType.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 3328;
                        else if (lstProvInvVType.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 768;
                        else if (lstDebitNoteVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 3840;
                        else if (lstCreditNoteVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 4096;
                        else if (lstExportInvoiceVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 4608;
                        else if (lstErectationVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            type = 4864;

                        // The year id and ETIN are looked up again for every voucher in this loop.
                        int DefaultyearId = FConvert.GetYearId(iCompId);
                        DataStructs.IDNameTag objDataStructGetEtin = objBLPref.GetEtin(iCompId, DefaultyearId, ref sError);
                        // A failure here is only logged, and only when sError is set. The loop
                        // continues and the method can still return true.
                        if (!objBLPref.VoucherAddInFieldsCreation(iCompId, iVType, getextrafieldsintdiffTab, type, sVchBillingType, iNOD, objDataStructGetEtin, ref sError))
                        {
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : VoucherAddInFieldsCreation - " + sError);
                            }
                        }
                    }
                    #endregion

                    // Runs after both loops, including when the section loop ended early at a
                    // blank entry.
                    ReindexVoucherMapping();
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and shown, and the method returns false. Sections saved
                // before the exception stay saved.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }
}

/*
 * Synchronises GST field mappings and add-in fields for a company's voucher types.
 * SaveSectionDetailsVouchertype first prepares amendment and e-way bill transaction-type fields.
 * It then runs two passes. The first builds, validates and saves a GST field mapping for each
 * unsaved voucher/section pair. The second creates add-in fields for saved vouchers that still
 * need them. GetGSTFieldsMapping supplies the first pass: it matches the GST parameters expected
 * for a section against the voucher's own fields and flags duplicates. Most failures are written
 * to a log file, and the method returns false.
 */
using System;
using System.Collections.Generic;
using FControls;
using System.Data;
using System.Web;
using System.Linq;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.BL;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        /// <summary>
        /// Returns true only when both passes finish without an early return or an exception.
        /// Stopping the first pass with break still leads to true, as long as nothing threw.
        /// </summary>
        public bool SaveSectionDetailsVouchertype(int iCompanyId, int iCvtype)
        {
            bool Response = false;
            try
            {
                bool bVoucherStatus = false;
                // The result stored here is not read again anywhere in this method.
                bVoucherStatus = objBLPreferences.VouchersChecking(iCompanyId);
                // The eight lists start empty rather than null, so the lookups below stay valid
                // even when the block at the guard further down is skipped.
                List<IdNamePair> lstBVTypes = new List<IdNamePair>();
                List<IdNamePair> lstDBNVTypes = new List<IdNamePair>();
                List<IdNamePair> lstCBNVTypes = new List<IdNamePair>();
                List<IdNamePair> lstSRVTypes = new List<IdNamePair>();
                List<IdNamePair> lstSAVTypes = new List<IdNamePair>();
                List<IdNamePair> lstPAVTypes = new List<IdNamePair>();
                List<IdNamePair> lstJNVTypes = new List<IdNamePair>();
                List<IdNamePair> lstRNVTypes = new List<IdNamePair>();
                string strErr = string.Empty;
                // A failure here is only logged; the method carries on with the unsaved mapping
                // data regardless.
                objBLPreferences.AmendmentFieldsCreation(iCompanyId, ref strErr);
                if (!string.IsNullOrEmpty(strErr))
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : AmendmentFieldsCreation - " + strErr);
                }
                List<VoucherMapping> lstVM = objBLPreferences.GetUnsavedSectionDetailsData(iCompanyId, iCvtype, ref strErr);
                if (!string.IsNullOrEmpty(strErr))
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetUnsavedSectionDetailsData - " + strErr);
                }
                // Only the first entry of this list is examined, and strErr from this call is
                // neither checked nor logged.
                List<VoucherMapping> lstTTVM = objBLPreferences.GetTransTypeFldCount(iCompanyId, iCvtype, ref strErr);
                if (lstTTVM != null)
                {
                    if (lstTTVM.Count > 0)
                    {
                        // The e-way bill transaction-type fields are saved here only when that
                        // voucher type is absent from the unsaved mappings, so they are not
                        // handled twice for the same type.
                        if (lstVM.Where(x => x.iVoucherType.Equals(lstTTVM[0].iVoucherType)).Count() <= 0)
                        {
                            // This needs an e-way bill voucher with at least one of the two field
                            // groups missing. For example, iVMCount 3 and iTransTypeFldDFCount 0
                            // passes, and only the dispatch-from fields are selected.
                            if (lstTTVM[0].bEWaybill && (lstTTVM[0].iVMCount == 0 || lstTTVM[0].iTransTypeFldDFCount == 0))
                            {
                                // The ship-to fields are kept when iVMCount is 0 and the
                                // dispatch-from fields when iTransTypeFldDFCount is 0; when both
                                // counts are 0, both are passed to the save.
                                List<IDNameTag> lstTTFnames = objBLPreferences.GetEWaybillTransactionTypeFields().Where(x => (lstTTVM[0].iVMCount == 0 && (x.Tag == "ShipToState" || x.Tag == "ShipToCity" || x.Tag == "ShipToPIN"))
                                    || (lstTTVM[0].iTransTypeFldDFCount == 0 && (x.Tag == "DispatchFromState" || x.Tag == "DispatchFromCity" || x.Tag == "DispatchFromPIN"))).ToList();
                                // The error is cleared so that a message from the count query
                                // cannot be confused with one from this save; the save's outcome
                                // is not checked.
                                strErr = string.Empty;

                                objBLPreferences.SaveTransTypeGSTFieldsMappingData(iCompanyId, lstTTVM[0].iVoucherType, lstTTVM[0].iSId, lstTTFnames, ref strErr);

                            }
                        }
                    }
                }
                // These are vouchers whose mapping is already saved but whose add-in fields still
                // have to be created; they feed the second pass.
                List<VoucherMapping> lstSVTCFCD = objBLPreferences.GetSavedVouchersToCreateFields(iCompanyId, ref strErr);
                if (!string.IsNullOrEmpty(strErr))
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetSavedVouchersToCreateFields - " + strErr);
                }

                // The voucher-type lookups are fetched only when either pass has work to do;
                // otherwise both loops below run zero times over empty lists.
                if (lstVM.Count > 0 || lstSVTCFCD.Count > 0)
                {
                    // Each call resolves a comma-separated list of base voucher types into the
                    // concrete voucher types derived from them. A null result is treated as fatal:
                    // the error is logged and the method returns false.
                    lstBVTypes = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref strErr, 0);
                    if (lstBVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;
                    }
                    lstDBNVTypes = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strErr, 0);
                    if (lstDBNVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstPAVTypes = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strErr, 0);
                    if (lstPAVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstCBNVTypes = objBLGen.GetVTypesByBaseVType("6144,6912", ref strErr, 0);
                    if (lstCBNVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstSRVTypes = objBLGen.GetVTypesByBaseVType("3840", ref strErr, 0);
                    if (lstSRVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstSAVTypes = objBLGen.GetVTypesByBaseVType("4096", ref strErr, 0);
                    if (lstSAVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstJNVTypes = objBLGen.GetVTypesByBaseVType("4608", ref strErr, 0);
                    if (lstJNVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                    lstRNVTypes = objBLGen.GetVTypesByBaseVType("4864", ref strErr, 0);
                    if (lstRNVTypes == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GetVTypesByBaseVType - " + strErr);

                        return false;

                    }
                }

                // First pass: one iteration per unsaved voucher/section mapping.
                for (int i = 0; i < lstVM.Count; i++)
                {
                    string sSectionName = lstVM[i].sSectionName;
                    int iVType = lstVM[i].iVoucherType;
                    int iNatureOfDoc = lstVM[i].iNatureOfDocument;

                    // -1 means neither list matched. 0 selects the outward field set and 1 the
                    // inward field set; the section switch below may override this with 2 or 3.
                    int iSinorOutward = -1;
                    if (lstBVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                    {
                        iSinorOutward = 0;
                    }
                    else if (lstDBNVTypes.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                    {
                        iSinorOutward = 1;

                    }
                    bool bCreateExtrafieldsIndiffTab = lstVM[i].bCreateExtrafieldsIndiffTab;
                    bool bBTypeselection = lstVM[i].bBTypeselection;
                    bool bEWaybill = lstVM[i].bEWaybill;
                    int iDupCount = 0;
                    // Returns null on a lookup failure; a positive iDupCount means two GST
                    // parameters resolved to the same voucher field.
                    List<GSTFieldsMapping> lstGSTM = GetGSTFieldsMapping(iCompanyId, iVType, ref iDupCount, sSectionName);
                    if (lstGSTM == null)
                    {
                        // break leaves the whole loop, so no later entry in lstVM is processed in
                        // this call; execution continues with the second pass.
                        break;
                    }
                    if (iDupCount > 0)
                    {
                        break;
                    }
                    // Non-e-way-bill vouchers have every transport, document-type and
                    // ship/dispatch parameter removed, so those parameters cannot trip the
                    // empty-field check below.
                    if (!bEWaybill)
                    {
                        lstGSTM = lstGSTM.Where(x => x.sParameterName != "eTransType" &&
                                                           x.sParameterName != "TransMode" &&
                                                           x.sParameterName != "VehicleNo" &&
                                                           x.sParameterName != "ApproxKM" &&
                                                           x.sParameterName != "EWaybillNo" &&
                                                           x.sParameterName != "TransName" &&
                                                           x.sParameterName != "TransId" &&
                                                           x.sParameterName != "TransDocNo" &&
                                                           x.sParameterName != "TransDate" &&
                                                           x.sParameterName != "SupplyType" &&
                                                           x.sParameterName != "SubType" &&
                                                           x.sParameterName != "DocType" &&
                                                           x.sParameterName != "TransactionType" &&
                                                           x.sParameterName != "OtherCharges" &&
                                                           x.sParameterName != "ShipToState" &&
                                                           x.sParameterName != "ShipToCity" &&
                                                           x.sParameterName != "ShipToPIN" &&
                                                           x.sParameterName != "DispatchFromState" &&
                                                           x.sParameterName != "DispatchFromCity" &&
                                                           x.sParameterName != "DispatchFromPIN").ToList();
                    }

                    // An empty sFocusFieldName means the voucher has no field for that GST
                    // parameter. For example, if the voucher lacks a field named for "GSTIN", the
                    // mapping is incomplete and the pass stops here.
                    if (lstGSTM.Where(x => x.sFocusFieldName == "").Count() > 0)
                    {
                        break;
                    }
                    List<string> lstSectionTypeName = new List<string>();
                    List<GSTFieldsMapping> lfgm = new List<GSTFieldsMapping>();
                    // Builds the list of GST section types to save under the same voucher. Every
                    // name added produces a separate save with the same field list.
                    switch (sSectionName)
                    {
                        // Each debit/credit note case adds its own section name plus an
                        // unregistered-party variant, and forces outward (2) or inward (3) field
                        // selection whatever was classified above.
                        case "DN-Purchase":
                        case "CN-Sales":
                            iSinorOutward = 2;
                            lstSectionTypeName.Add(sSectionName);
                            lstSectionTypeName.Add("CDNURSal");
                            break;
                        case "CN-Purchase":
                        case "DN-Sales":
                            iSinorOutward = 3;
                            lstSectionTypeName.Add(sSectionName);
                            lstSectionTypeName.Add("CDNURPur");
                            break;
                        default:
                            // Voucher types derived from the 4864 base take their section name
                            // unchanged and always use the outward field set.
                            if (lstRNVTypes.Where(x => x.ID == iVType).Count() > 0)
                            {
                                iSinorOutward = 2;
                                lstSectionTypeName.Add(sSectionName);
                                break;
                            }
                            // A section name not listed here leaves lstSectionTypeName empty, so
                            // nothing is saved for that voucher.
                            switch (sSectionName)
                            {
                                case "B2B":
                                    lstSectionTypeName.Add("B2B");
                                    // The unregistered B2B variant is added only when the voucher
                                    // was classified as inward.
                                    if (iSinorOutward == 1)
                                    {
                                        lstSectionTypeName.Add("B2BUR");
                                    }
                                    break;
                                case "B2C":
                                    lstSectionTypeName.Add("B2C");
                                    lstSectionTypeName.Add("B2CS");
                                    lstSectionTypeName.Add("B2CL");
                                    break;
                                case "EXP":
                                    lstSectionTypeName.Add("EXP");
                                    break;
                                case "IMP":
                                    lstSectionTypeName.Add("IMP");
                                    lstSectionTypeName.Add("Importofgoods");
                                    lstSectionTypeName.Add("Impofservicesbills");
                                    break;
                                // Advance Tax also saves a "Tax Paid" section and forces the
                                // outward field set.
                                case "Advance Tax":
                                    iSinorOutward = 2;
                                    lstSectionTypeName.Add("Advance Tax");
                                    lstSectionTypeName.Add("Tax Paid");
                                    break;
                                case "Reverse Charge (UR Dealer)":
                                    lstSectionTypeName.Add("Reverse Charge (UR Dealer)");
                                    break;
                            }
                            break;
                    }

                    // This counter is incremented on each successful save but is not read
                    // afterwards.
                    int iTypeCount = 0;
                    foreach (string sstn in lstSectionTypeName)
                    {
                        // Modes 0 and 2 both use the outward builder, and 1 and 3 the inward
                        // builder. With -1, no builder runs and lfgm keeps its current contents.
                        if (iSinorOutward == 0)
                        {
                            lfgm = GetGSTOutwardFields(iCompanyId, iVType, sstn, lstGSTM);
                        }
                        else if (iSinorOutward == 1)
                        {
                            lfgm = GetGSTInwardFields(iCompanyId, iVType, sstn, lstGSTM);
                        }
                        else if (iSinorOutward == 2)
                        {
                            lfgm = GetGSTOutwardFields(iCompanyId, iVType, sstn, lstGSTM);
                        }
                        else if (iSinorOutward == 3)
                        {
                            lfgm = GetGSTInwardFields(iCompanyId, iVType, sstn, lstGSTM);
                        }

                        // The mandatory fields are computed from the section's field list and
                        // appended to it. A null result aborts the whole method.
                        List<GSTFieldsMapping> lfgm1 = GSTMandatoryFields(lfgm);

                        if (lfgm1 == null)
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GSTMandatoryFields - " + strErr);

                            return false;
                        }

                        lfgm = lfgm.Concat(lfgm1).ToList();


                        if (lfgm != null)
                        {
                            if (lfgm.Count > 0)
                            {
                                // A return value of 1 means success; anything else is logged and
                                // ends the method with false, leaving mappings saved in earlier
                                // iterations in place.
                                if (objBLPreferences.SaveGSTFieldsMappingData(iCompanyId, iVType, sstn, iNatureOfDoc, bBTypeselection, bCreateExtrafieldsIndiffTab, bEWaybill, false, lfgm, ref strErr) == 1)
                                {
                                    iTypeCount++;
                                }
                                else
                                {
                                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails:VoucherType : GSTMandatoryFields - " + strErr);

                                    return false;

                                }
                            }
                        }
                    }
                }
                // Cleared so that a leftover message from the first pass is not logged against the
                // add-in field creation below.
                strErr = string.Empty;
                // Second pass: creates add-in fields for each saved voucher that still needs them.
                // A failure here is logged but never ends the method.
                for (int i = 0; i < lstSVTCFCD.Count; i++)
                {
                    string sSectionName = lstSVTCFCD[i].sSectionName;
                    int iVType = lstSVTCFCD[i].iVoucherType;
                    int iNatureOfDoc = lstSVTCFCD[i].iNatureOfDocument;

                    // The checks run in a fixed order and the first list containing iVType decides
                    // the section id. A type found in none of them keeps -1.
                    int iSectionId = -1;
                    if (lstBVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 3328;
                    }
                    else if (lstPAVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 768;
                    }
                    else if (lstSRVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 3840;
                    }
                    else if (lstSAVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 4096;
                    }
                    else if (lstJNVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 4608;
                    }
                    else if (lstRNVTypes.Where(x => x.ID == iVType).Count() > 0)
                    {
                        iSectionId = 4864;
                    }
                    bool bCreateExtrafieldsIndiffTab = lstSVTCFCD[i].bCreateExtrafieldsIndiffTab;

                    // iBac is always 0 here. iMC becomes the company's year id only when running
                    // inside an ASP.NET application domain, otherwise it stays 0.
                    int iBac = 0;
                    int iMC = 0;

                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        iMC = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                    }
                    IDNameTag Etin = objBLPreferences.GetEtin(iBac, iMC, ref strErr);

                    // A failed creation is logged to the UI log only if it produced an error text.
                    // The loop then moves on to the next voucher.
                    if (!objBLPreferences.VoucherAddInFieldsCreation(iBac, iVType, bCreateExtrafieldsIndiffTab, iSectionId, sSectionName, iNatureOfDoc, Etin, ref strErr))
                    {
                        if (!string.IsNullOrEmpty(strErr))
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : VoucherAddInFieldsCreation - " + strErr);
                        }
                    }

                }
            }
            catch (Exception lEx)
            {
                // Any exception from either pass or from the helpers is logged with its message,
                // and the method returns false.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : " + lEx.Message);
                return false;
            }

            Response = true;
            return Response;
        }
        /// <summary>
        /// Builds one GSTFieldsMapping per GST parameter expected for section sBtype, holding the
        /// voucher field matched by name or an empty name when none matches. Returns null on a
        /// lookup failure or exception, and sets iDupCount to 1 when two parameters share a
        /// non-empty field name. Errors go to the class-level strError, not to the caller's error
        /// string.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTFieldsMapping(int iCompId, int iVoucherType, ref int iDupCount, string sBtype)
        {
            List<GSTFieldsMapping> lfgm = new List<GSTFieldsMapping>();
            try
            {
                string sParameter = string.Empty;
                string sFocusName = string.Empty;
                string sColName = string.Empty;
                // Each entry's Tag is the GST parameter name and its Name is the voucher field
                // name it should map to.
                List<IDNameTag> lstGSTFields = objBLPreferences.GetGSTFields(iCompId, sBtype, iVoucherType, ref strError);
                if (lstGSTFields == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails : " + strError);

                    return null;
                }
                List<IdNamePair> lstVTypes = objBLGen.GetVTypesByBaseVType("4864", ref strError, 0);

                // Voucher types not derived from the 4864 base also get the shared ship fields
                // appended, so ship-to parameters are matched for them.
                if (!(lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0))
                {
                    lstGSTFields = lstGSTFields.Concat(lstGSTShipFileds).ToList();
                }
                List<GSTFieldsMapping> lstVoucherFields = objBLPreferences.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref strError);

                if (lstVoucherFields == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetVoucherFieldsByVoucherType_ : " + strError);

                    return null;
                }
                for (int idt = 0; idt < lstGSTFields.Count; idt++)
                {
                    sParameter = string.Empty;
                    sFocusName = string.Empty;
                    sColName = string.Empty;
                    sParameter = lstGSTFields[idt].Tag;
                    // A field matches only when a voucher field has exactly the same name, so
                    // sFocusName ends up either that name or empty.
                    if (lstVoucherFields.Where(x => x.sFocusFieldName == lstGSTFields[idt].Name).Count() > 0)
                    {
                        List<GSTFieldsMapping> lfgm1 = lstVoucherFields.Where(x => x.sFocusFieldName == lstGSTFields[idt].Name).ToList();

                        sFocusName = lfgm1[0].sFocusFieldName;
                    }
                    // The "roundoff" parameter falls back to the fixed name "Round Off" when the
                    // voucher has no matching field. This keeps it from being treated as unmapped
                    // by the caller.
                    if (sParameter == "roundoff" && string.IsNullOrWhiteSpace(sFocusName))
                    {
                        sFocusName = "Round Off";
                    }
                    // Table and column are left empty; only the parameter and field name are
                    // filled in at this stage.
                    lfgm.Add(new GSTFieldsMapping()
                    {
                        sTableName = "",
                        sColumn = "",
                        sParameterName = sParameter,
                        sFocusFieldName = sFocusName
                    });

                }
                // Add returns false for a name already present, which marks its second and later
                // occurrences.
                System.Collections.Generic.HashSet<string> fLookup = new System.Collections.Generic.HashSet<string>();

                // Add runs before the emptiness test, so every name is inserted, but repeats of an
                // empty name are not counted. For example, names "A", "", "" and "A" give one
                // duplicate: the last "A".
                var dups = lfgm.Where(x => !fLookup.Add(x.sFocusFieldName) && !string.IsNullOrEmpty(x.sFocusFieldName));

                if (dups.Count() > 0)
                {
                    // The flag only records that a duplicate exists, not how many; the caller
                    // stops on any positive value.
                    iDupCount = 1;
                }

            }
            catch (Exception lEx)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneralW] GetVoucherFieldsByVoucherType_ : " + lEx.Message);

                return null;
            }

            return lfgm;
        }
    }
}

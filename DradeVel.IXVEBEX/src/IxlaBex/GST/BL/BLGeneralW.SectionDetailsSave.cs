/*
 * Builds and saves the GST section field mappings for a company's vouchers, then rebuilds existing
 * mappings. SaveSectionDetails first runs the amendment and GSTR2A online field setup. It then
 * gathers unsaved voucher mappings, including unsaved e-way bill ones, and loads voucher-type
 * lists by base type. For each unsaved voucher it derives one or more GST section names, builds an
 * inward or outward field list, appends mandatory fields and saves the result. Next it creates
 * add-in fields for vouchers with saved mappings, and last it calls ReindexVoucherMapping, which
 * rebuilds each listed mapping while keeping the column choices already stored under its section
 * id. Errors are written through FConvert.LogFile, with messages carried in strError and strStatus
 * passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FControls;



namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        #region Save Section From FieldsMapping

        /// <summary>
        /// Returns false when a voucher-type lookup comes back null, a field list or mandatory list
        /// is null, a section save does not return 1, or any exception is caught; otherwise true. A
        /// false return can follow sections already saved in the same run, because this method does
        /// not roll back earlier saves.
        /// </summary>
        public bool SaveSectionDetails(int iCompanyId)
        {
            try
            {
                bool bWritetoFile = objBLPreferences.VouchersChecking(iCompanyId);
                // These lookup lists stay empty unless the lookup block below fills them, so with
                // no vouchers to process every membership test finds nothing.
                List<IdNamePair> lstBaseVoucherId = new List<IdNamePair>();
                List<IdNamePair> lstSalesReturn = new List<IdNamePair>();
                List<IdNamePair> lstInwardVoucherId = new List<IdNamePair>();
                List<IdNamePair> lstExportVoucherId = new List<IdNamePair>();
                List<IdNamePair> lstDebitVoucherId = new List<IdNamePair>();
                List<IdNamePair> lstCreditVoucherId = new List<IdNamePair>();
                List<IdNamePair> lstElswhere = new List<IdNamePair>();
                List<IdNamePair> lstRCM = new List<IdNamePair>();
                // strStatus is passed by reference to several calls in turn and is cleared before
                // some of them, so it can hold text from an earlier step.
                string strStatus = string.Empty;

                #region Amendment Fields Creation
                // A non-empty strStatus after this call is only logged, and the save carries on.
                objBLPreferences.AmendmentFieldsCreation(iCompanyId, ref strStatus);
                if (!string.IsNullOrEmpty(strStatus))
                {
                    FConvert.LogFile("Focus8GSTWBL.log", (DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails : AmendmentFieldsCreation - " + strStatus));
                }
                #endregion Amendment Fields Creation
                #region GSTR2AOnlineFields Creation
                // Cleared so the amendment step's message is not mistaken for this step's result;
                // this step's status is not checked afterwards.
                strStatus = string.Empty;
                objBLPreferences.GSTR2AOnlineFieldsCreation(iCompanyId, ref strStatus);
                #endregion GSTR2AOnlineFields Creation

                // A null result is replaced by an empty list so the Count and Concat calls below
                // do not throw. strError is a class member shared with every call here that takes
                // it by reference.
                List<VoucherMapping> lstVouchers = objBLPreferences.GetUnsavedSectionDetailsData(iCompanyId, 0, ref strError);
                if (lstVouchers == null)
                {
                    lstVouchers = new List<VoucherMapping>();
                }
                if (!string.IsNullOrEmpty(strError))
                {
                    FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetUnsavedSectionDetailsData - " + strError));
                }
                // Unsaved e-way bill vouchers are appended to the same work list, so they go
                // through the same per-voucher section build.
                List<VoucherMapping> lstEwayBillVouchers = objBLPreferences.GetUnsavedEwaybillSectionDetailsData(iCompanyId, ref strError);
                if (lstEwayBillVouchers != null && lstEwayBillVouchers.Count > 0)
                {
                    lstVouchers = lstVouchers.Concat(lstEwayBillVouchers).ToList();
                }
                List<VoucherMapping> lstVouchersForSectionCreation = objBLPreferences.GetSavedVouchersToCreateFields(iCompanyId, ref strError);
                if (!string.IsNullOrEmpty(strError))
                {
                    FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : GetSavedVouchersToCreateFields : " + strError));
                }
                // Saved vouchers of type 6148 trigger a reset: stored section details for the
                // first such voucher's iSId are deleted, then the unsaved list is fetched again.
                List<VoucherMapping> lstMapExportVouchers = lstVouchersForSectionCreation.Where(x => x.iVoucherType == 6148).ToList();
                if (lstMapExportVouchers.Count > 0)
                {
                    //Clearing Extra Fields and creating Exports Mapping
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    int iSid = lstMapExportVouchers[0].iSId;
                    // The table name carries the year id as a suffix; for example, year id 5 gives
                    // cGST_Sectiondetails_5. Only rows for the first matched voucher's iSId are
                    // removed, even when several vouchers match.
                    string strSql = "Delete from cGST_Sectiondetails_" + (iYearId) + " where iSId=" + iSid + "";
                    int Result = objBLreg.GetExecute(strSql, ref strError, iCompanyId);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : GetSavedVouchersToCreateFields : " + strError));
                    }
                    // This replaces lstVouchers outright, so it keeps the e-way bill vouchers
                    // appended above only if this call returns them too.
                    lstVouchers = objBLPreferences.GetUnsavedSectionDetailsData(iCompanyId, 0, ref strError);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetUnsavedSectionDetailsData - " + strError));
                    }
                }
                // The voucher-type lists are loaded only when either loop has work. A null list
                // stops the save with false before any section mapping is saved.
                if (lstVouchers.Count > 0 || lstVouchersForSectionCreation.Count > 0)
                {
                    // Each call returns the voucher types built on the listed base types;
                    // membership in these lists decides how each voucher is classified below.
                    lstBaseVoucherId = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref strError, 0);
                    if (lstBaseVoucherId == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstInwardVoucherId = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError, 0);
                    if (lstInwardVoucherId == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstSalesReturn = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError, 0);
                    if (lstSalesReturn == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstExportVoucherId = objBLGen.GetVTypesByBaseVType("6144,6912", ref strError, 0);
                    if (lstExportVoucherId == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstDebitVoucherId = objBLGen.GetVTypesByBaseVType("3840", ref strError, 0);
                    if (lstDebitVoucherId == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstCreditVoucherId = objBLGen.GetVTypesByBaseVType("4096", ref strError, 0);
                    if (lstCreditVoucherId == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstElswhere = objBLGen.GetVTypesByBaseVType("4608", ref strError, 0);
                    if (lstElswhere == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                    lstRCM = objBLGen.GetVTypesByBaseVType("4864", ref strError, 0);
                    if (lstRCM == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : GetVTypesByBaseVType - " + strError));
                        return false;
                    }
                }
                for (int i = 0; i < lstVouchers.Count; i++)
                {
                    string strSectionName = lstVouchers[i].sSectionName;
                    int iVType = lstVouchers[i].iVoucherType;
                    int iNOD = lstVouchers[i].iNatureOfDocument;
                    int iTypeVal = -1;
                    // iTypeVal picks the field builder: 0 when the type is in the first list, 1
                    // when it is in the inward list, and -1 for neither. The first list is tested
                    // first, so a type found in both lists gets 0.
                    if (lstBaseVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                        iTypeVal = 0;
                    else if (lstInwardVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                        iTypeVal = 1;
                    // These flags are copied from the voucher's mapping and passed unchanged to
                    // SaveGSTFieldsMappingData for every section saved for it.
                    bool bCreateExtrafieldsIndifftab = lstVouchers[i].bCreateExtrafieldsIndiffTab;
                    bool bBTypeSel = lstVouchers[i].bBTypeselection;
                    bool bEWayBill = lstVouchers[i].bEWaybill;
                    bool bValidateGSTIN = lstVouchers[i].bValidateGSTIN;
                    int Result = 0;
                    // GetGSTFieldsMapping sets Result through the reference argument.
                    List<GSTFieldsMapping> lstGSTFields = GetGSTFieldsMapping(iCompanyId, iVType, ref Result, strSectionName);
                    // A null field list ends the save. A positive Result (duplicate names) is
                    // logged and only that voucher's section is skipped.
                    if (lstGSTFields == null)
                        return false;
                    if (Result > 0)
                    {
                        FConvert.LogFile("Focus8GSTWBL.log", (DateTime.Now.ToString() + " [BLGeneralW] SaveSectionDetails : duplicate voucher field names are mapped for section " + strSectionName));
                        continue;
                    }
                    // When the voucher has no e-way bill, the transport and e-way bill parameters
                    // are dropped, so its sections neither build nor save them.
                    if (!bEWayBill)
                    {
                        lstGSTFields = lstGSTFields.Where(x =>
                        x.sParameterName != "eTransType" &&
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
                        x.sParameterName != "OtherCharges").ToList();
                    }
                    // lstGst collects every GST section name this voucher is saved under, so one
                    // voucher can produce several saved sections.
                    List<string> lstGst = new List<string>();
                    List<GSTFieldsMapping> lstGSTOutWard = new List<GSTFieldsMapping>();
                    // The section name can override iTypeVal. For example, a voucher in the first
                    // list (iTypeVal 0) with section CN-Sales becomes 2 and is saved twice, as
                    // CN-Sales and as CDNURSal, both through the outward builder.
                    switch (strSectionName)
                    {
                        case "DN-Purchase":
                        case "CN-Sales":
                            iTypeVal = 2;
                            lstGst.Add(strSectionName);
                            lstGst.Add("CDNURSal");
                            break;
                        case "CN-Purchase":
                        case "DN-Sales":
                            iTypeVal = 3;
                            lstGst.Add(strSectionName);
                            lstGst.Add("CDNURPur");
                            break;
                        default:
                            // Voucher types in the RCM list keep their own section name and always
                            // use type 2; the inner switch is not reached for them.
                            if (lstRCM.Where(x => x.ID == iVType).Count() > 0)
                            {
                                iTypeVal = 2;
                                lstGst.Add(strSectionName);
                            }
                            else
                            {
                                // A section name not listed here leaves lstGst empty, so nothing
                                // is saved for this voucher and the loop moves to the next one.
                                switch (strSectionName)
                                {
                                    case "B2B":
                                        lstGst.Add("B2B");
                                        // B2BUR is added only for inward vouchers; an outward B2B
                                        // voucher saves just B2B.
                                        if (iTypeVal == 1)
                                        {
                                            lstGst.Add("B2BUR");
                                        }
                                        break;
                                    case "B2C":
                                        lstGst.Add("B2C");
                                        lstGst.Add("B2CS");
                                        lstGst.Add("B2CL");
                                        break;
                                    case "EXP":
                                        lstGst.Add("EXP");
                                        break;
                                    case "IMP":
                                        lstGst.Add("IMP");
                                        lstGst.Add("Importofgoods");
                                        lstGst.Add("Impofservicesbills");
                                        break;
                                    case "Advance Tax":
                                        // Advance Tax forces the outward builder, even for a
                                        // voucher classified as inward, and saves under both
                                        // Advance Tax and Tax Paid.
                                        iTypeVal = 2;
                                        lstGst.Add("Advance Tax");
                                        lstGst.Add("Tax Paid");
                                        break;
                                    case "Reverse Charge (UR Dealer)":
                                        lstGst.Add("Reverse Charge (UR Dealer)");
                                        break;
                                }
                            }
                            break;
                    }
                    int iResults = 0;
                    // Each section name is built and saved separately, using the same filtered
                    // field list and flags.
                    foreach (string strSec in lstGst)
                    {
                        // Types 0 and 2 use the outward builder, and types 1 and 3 use the inward
                        // builder. If iTypeVal is still -1, no builder runs and lstGSTOutWard is
                        // not rebuilt for this section name.
                        if (iTypeVal == 0)
                        {
                            lstGSTOutWard = GetGSTOutwardFields(iCompanyId, iVType, strSec, lstGSTFields);
                        }
                        else if (iTypeVal == 1)
                        {
                            lstGSTOutWard = GetGSTInwardFields(iCompanyId, iVType, strSec, lstGSTFields);
                        }
                        else if (iTypeVal == 2)
                        {
                            lstGSTOutWard = GetGSTOutwardFields(iCompanyId, iVType, strSec, lstGSTFields);
                        }
                        else if (iTypeVal == 3)
                        {
                            lstGSTOutWard = GetGSTInwardFields(iCompanyId, iVType, strSec, lstGSTFields);
                        }
                        // Mandatory fields are derived from the built list and appended to it; a
                        // null result ends the whole save with false.
                        List<GSTFieldsMapping> lstFMdtls = GSTMandatoryFields(lstGSTOutWard);
                        if (lstFMdtls == null)
                        {
                            return false;
                        }
                        lstGSTOutWard = lstGSTOutWard.Concat(lstFMdtls).ToList();
                        if (lstGSTOutWard != null)
                        {
                            if (lstGSTOutWard.Count > 0)
                            {
                                // An empty built list is skipped without saving. A return other
                                // than 1 ends the save at once with false, while sections saved
                                // earlier in this run stay saved.
                                iResults = objBLPreferences.SaveGSTFieldsMappingData(iCompanyId, iVType, strSec, iNOD, bBTypeSel, bCreateExtrafieldsIndifftab, bEWayBill, bValidateGSTIN, lstGSTOutWard, ref strStatus);
                                if (iResults != 1)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                #region Save VoucherAddInFieldsCreation
                // Here Changing location for Creating AddINFields for those vouchers only where mapping is Saved
                strStatus = string.Empty;
                // This loop covers the vouchers returned by GetSavedVouchersToCreateFields,
                // separately from the unsaved list handled above.
                for (int r = 0; r < lstVouchersForSectionCreation.Count; r++)
                {
                    string strSectionName = lstVouchersForSectionCreation[r].sSectionName;
                    int iVType = lstVouchersForSectionCreation[r].iVoucherType;
                    int iNOD = lstVouchersForSectionCreation[r].iNatureOfDocument;
                    int iTypeVal = -1;
                    bool bCreateExtrafieldsIndifftab = lstVouchersForSectionCreation[r].bCreateExtrafieldsIndiffTab;
                    // Here iTypeVal holds a base type code rather than 0 to 3. The first list that
                    // contains the voucher type decides the code, and a type found in none of
                    // these lists stays -1.
                    if (lstBaseVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//Sales
                        iTypeVal = 3328;
                    else if (lstSalesReturn.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//Sales Return
                        iTypeVal = 768;
                    else if (lstDebitVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//Debitnote
                        iTypeVal = 3840;
                    else if (lstCreditVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//Creditnote
                        iTypeVal = 4096;
                    else if (lstElswhere.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//ELSWHERE
                        iTypeVal = 4608;
                    else if (lstRCM.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)//RCM
                        iTypeVal = 4864;

                    int iCompanyIdForSection = 0;
                    int iYearId = 0;

                    // Inside an ASP.NET application, the company id comes from the session's
                    // CompanyId value, not from the iCompanyId argument. Outside one, the company
                    // id and year id both stay 0.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        iCompanyIdForSection = Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);
                        iYearId = FConvert.GetYearId(iCompanyIdForSection);
                    }

                    // GetEtin is called again for each voucher, and its result is handed to
                    // VoucherAddInFieldsCreation.
                    IDNameTag objIDNameTag = objBLPreferences.GetEtin(iCompanyIdForSection, iYearId, ref strStatus);

                    // A false result is logged only when strStatus holds text; in either case the
                    // loop goes on to the next voucher.
                    if (!objBLPreferences.VoucherAddInFieldsCreation(iCompanyIdForSection, iVType, bCreateExtrafieldsIndifftab, iTypeVal, strSectionName, iNOD, objIDNameTag, ref strStatus))
                    {
                        if (!string.IsNullOrEmpty(strStatus))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", (DateTime.Now.ToString() + " [wndVoucherFieldsMapping] SaveSectionDetails : VoucherAddInFieldsCreation - " + strStatus));
                        }
                    }
                }
                #endregion Save VoucherAddInFieldsCreation

                // Reindexing runs last, after new mappings and add-in fields exist. Its result is
                // not checked, and it returns true even when it has logged an error.
                ReindexVoucherMapping(iCompanyId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", (DateTime.Now.ToString() + " BLGeneralW : SaveSectionDetails : " + ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the field list of each mapping returned by GetReindexMappingVouchers, overlays
        /// the values already stored under its iSId, and saves the list again. It always returns
        /// true. Errors go to the log, and a break stops all remaining vouchers, not just the
        /// current one.
        /// </summary>
        public bool ReindexVoucherMapping(int iCompanyId)
        {
            try
            {
                List<VoucherMapping> lstReindexMapping = objBLPreferences.GetReindexMappingVouchers(iCompanyId, ref strError);
                if (lstReindexMapping != null && lstReindexMapping.Count > 0)
                {
                    // These lists are used without a null check; an exception from the membership
                    // tests below lands in the catch, which logs it and returns true.
                    List<IdNamePair> lstBaseVoucherId = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref strError, 0);
                    List<IdNamePair> lstSalesReturn = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError, 0);
                    List<IdNamePair> lstRCM = objBLGen.GetVTypesByBaseVType("4864", ref strError, 0);

                    for (int i = 0; i < lstReindexMapping.Count; i++)
                    {
                        string strSectionName = lstReindexMapping[i].sSectionName;
                        int iVType = lstReindexMapping[i].iVoucherType;
                        int iNOD = lstReindexMapping[i].iNatureOfDocument;

                        // The first returned row supplies iVMCount and iTransTypeFldDFCount, which
                        // decide whether ship-to or dispatch-from transaction type fields are
                        // added.
                        List<VoucherMapping> lstTTVM = objBLPreferences.GetTransTypeFldCount(iCompanyId, iVType, ref strError);
                        if (lstTTVM != null && lstTTVM.Count > 0)
                        {
                            // The extra fields are saved only when the returned voucher type is
                            // absent from the reindex list, e-way bill is on for it, and at least
                            // one of the two counts is 0.
                            if (lstReindexMapping.Where(x => x.iVoucherType == lstTTVM[0].iVoucherType).Count() <= 0 &&
                                lstTTVM[0].bEWaybill &&
                                (lstTTVM[0].iVMCount == 0 || lstTTVM[0].iTransTypeFldDFCount == 0))
                            {
                                // Each missing group is kept: the ship-to fields when iVMCount is
                                // 0 and the dispatch-from fields when iTransTypeFldDFCount is 0, so
                                // when both counts are 0 both groups are saved.
                                List<IDNameTag> lstTransTypeFields = objBLPreferences.GetEWaybillTransactionTypeFields().Where(x => (lstTTVM[0].iVMCount == 0 && (x.Tag == "ShipToState" || x.Tag == "ShipToCity" || x.Tag == "ShipToPIN"))
                                    || (lstTTVM[0].iTransTypeFldDFCount == 0 && (x.Tag == "DispatchFromState" || x.Tag == "DispatchFromCity" || x.Tag == "DispatchFromPIN"))).ToList();
                                // strError is cleared so this save starts with an empty message;
                                // the save's result is not checked.
                                strError = string.Empty;
                                objBLPreferences.SaveTransTypeGSTFieldsMappingData(iCompanyId, lstTTVM[0].iVoucherType, lstTTVM[0].iSId, lstTransTypeFields, ref strError);
                            }
                        }

                        int iTypeVal = -1;

                        // 0 when the type is in the first list and 1 when it is in the second; the
                        // section name can still change this below.
                        if (lstBaseVoucherId.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            iTypeVal = 0;
                        else if (lstSalesReturn.Where(x => x.ID == Convert.ToInt32(iVType)).Count() > 0)
                            iTypeVal = 1;
                        bool bCreateExtrafieldsIndifftab = lstReindexMapping[i].bCreateExtrafieldsIndiffTab;
                        bool bBTypeSel = lstReindexMapping[i].bBTypeselection;
                        bool bEWayBill = lstReindexMapping[i].bEWaybill;
                        bool bValidateGSTIN = lstReindexMapping[i].bValidateGSTIN;
                        int Result = 0;
                        // A null list or a positive Result breaks out of the for loop, so every
                        // later voucher is left without reindexing, unlike the continue used in
                        // SaveSectionDetails.
                        List<GSTFieldsMapping> lstGSTFields = GetGSTFieldsMapping(iCompanyId, iVType, ref Result, strSectionName);
                        if (lstGSTFields == null)
                            break;
                        if (Result > 0)
                            break;
                        // This removal list is longer than the one in SaveSectionDetails: without
                        // e-way bill, the discount, cess, ship-to and dispatch-from parameters are
                        // dropped too.
                        if (!bEWayBill)
                        {
                            lstGSTFields = lstGSTFields.Where(x =>
                            x.sParameterName != "eTransType" &&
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
                            x.sParameterName != "Discount" &&
                            x.sParameterName != "CesNonAdVal" &&
                            x.sParameterName != "StateCes" &&
                            x.sParameterName != "StateCesNonAdvlAmt" &&
                            x.sParameterName != "ShipToState" &&
                            x.sParameterName != "ShipToCity" &&
                            x.sParameterName != "ShipToPIN" &&
                            x.sParameterName != "DispatchFromState" &&
                            x.sParameterName != "DispatchFromCity" &&
                            x.sParameterName != "DispatchFromPIN").ToList();
                        }

                        // A field with both the Focus field name and the parameter name blank also
                        // ends the whole loop.
                        if (lstGSTFields.Where(x => string.IsNullOrWhiteSpace(x.sFocusFieldName) && string.IsNullOrWhiteSpace(x.sParameterName)).Count() > 0)
                        {
                            break;
                        }

                        List<GSTFieldsMapping> lstGSTOutWard = new List<GSTFieldsMapping>();
                        // Only the mapping's own section name is rebuilt here, with no extra
                        // sections such as CDNURSal. For example, section DN-Sales on a voucher in
                        // the first list goes from 0 to 3 and uses the inward builder.
                        if (strSectionName == "DN-Purchase" || strSectionName == "CN-Sales" || lstRCM.Where(x => x.ID == iVType).Count() > 0)
                        {
                            iTypeVal = 2;
                        }
                        else if (strSectionName == "CN-Purchase" || strSectionName == "DN-Sales")
                        {
                            iTypeVal = 3;
                        }
                        if (iTypeVal == 0)
                        {
                            lstGSTOutWard = GetGSTOutwardFields(iCompanyId, iVType, strSectionName, lstGSTFields);
                        }
                        else if (iTypeVal == 1)
                        {
                            lstGSTOutWard = GetGSTInwardFields(iCompanyId, iVType, strSectionName, lstGSTFields);
                        }
                        else if (iTypeVal == 2)
                        {
                            lstGSTOutWard = GetGSTOutwardFields(iCompanyId, iVType, strSectionName, lstGSTFields);
                        }
                        else if (iTypeVal == 3)
                        {
                            lstGSTOutWard = GetGSTInwardFields(iCompanyId, iVType, strSectionName, lstGSTFields);
                        }
                        // A null or empty mandatory list is accepted here, and nothing is
                        // appended.
                        List<GSTFieldsMapping> lstFMdtls = GSTMandatoryFields(lstGSTOutWard);
                        if (lstFMdtls != null && lstFMdtls.Count > 0)
                        {
                            lstGSTOutWard = lstGSTOutWard.Concat(lstFMdtls).ToList();
                        }
                        if (lstGSTOutWard != null && lstGSTOutWard.Count > 0)
                        {
                            // Stored rows are kept only when they have both a parameter name and a
                            // column, so incomplete stored rows never overwrite rebuilt fields.
                            List<GSTFieldsMapping> lstGSTDtls = objBLPreferences.GetSectionDetailsbySId(iCompanyId, lstReindexMapping[i].iSId, ref strError);
                            lstGSTDtls = lstGSTDtls.Where(x => !string.IsNullOrWhiteSpace(x.sParameterName) && !string.IsNullOrWhiteSpace(x.sColumn)).ToList();

                            // For each stored row, the first rebuilt field with the same parameter
                            // name takes the stored mapping values, so existing column and table
                            // choices survive. Rebuilt fields with no stored match keep their
                            // built values, and stored rows with no match are not part of the
                            // saved list.
                            foreach (GSTFieldsMapping item in lstGSTDtls)
                            {
                                List<GSTFieldsMapping> lstTemp = lstGSTOutWard.Where(x => x.sParameterName == item.sParameterName).ToList();
                                if (lstTemp.Count > 0)
                                {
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
                            // The rebuilt list is saved under the mapping's existing iSId; the
                            // outcome is left in strError and not checked.
                            objBLPreferences.SaveGSTFieldsMappingDataReindex(iCompanyId, lstReindexMapping[i].iSId, iVType, strSectionName, iNOD, lstGSTOutWard, ref strError);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception is logged, and the method still returns true.
                FConvert.LogFile("Focus8GSTWBL.log", (DateTime.Now.ToString() + " [BLGeneralW] GetVoucherFieldsByVoucherType_ : " + Ex.Message));
            }
            return true;
        }
    }
    #endregion Save Section From FieldsMapping
}

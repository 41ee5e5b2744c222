/*
 * Builds the bulk e-invoice grid from the current filters and checks those filters before they are
 * used. BindFocusDataToGrid reloads preferences into objPref and resolves the entity tag into
 * sTagMasterIds, iMultiTag and sPrefGSTIN. It then fetches voucher rows per e-invoice-mapped
 * voucher type from EInvoiceVouchers. The rows are merged, filtered by suspension and IRN status,
 * reclassified by supply type, enriched with nil/exempt and service flags, collapsed to one row
 * per voucher, and handed to BindBulkEInvoiceFGrid. IsValidEntryData reads objPref, so preferences
 * must be loaded first, and it rewrites the same tag fields plus the shared E-Way Bill
 * credentials.
 */
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    public partial class grdBulkEInvoice : Grid
    {
        /// <summary>
        /// Gathers filter values, loads matching vouchers and binds them to the grid. Every path
        /// returns functionReturnValue, which stays an empty string, so callers learn of failures
        /// only through the log file. Early returns and caught exceptions leave the grid unbound.
        /// </summary>
        public string BindFocusDataToGrid()
        {
            // Empty means no customer filter; it is turned into iFCustomerId only when a customer
            // is selected, otherwise the id passed to the data layer stays 0.
            string customerIds = "";
            string VoucherTypeValue = "";
            // 0 means no IRN status filter; a selected combo value of 1, 2 or 3 picks one of the
            // filters applied to the loaded rows further down.
            int iIRNStatus = 0;
            // The picker dates are widened to long here and passed unchanged as the range to
            // GetBulkVoucherData for every voucher type.
            long fromDate = fdtpFromDate.Date, toDate = fdtpToDate.Date;
            if (foptCustomer.SelectedID > 0)
            {
                customerIds = foptCustomer.SelectedID.ToString();
            }

            // Index 0 is treated as the "no selection" entry, so only later items set a status.
            if (fcboIRNStatus.SelectedIndex > 0)
            {
                iIRNStatus = Convert.ToInt32(fcboIRNStatus.SelectedValue.ToString());
            }

            // Read before any preference check; it is only enforced further down, when the
            // preferences define a tag that has tag data.
            int iEnityTag = Convert.ToInt32(foptMultyEntiyTag.SelectedID.ToString());

            // As with the IRN status, index 0 leaves VoucherTypeValue empty, which means all
            // mapped voucher types are loaded.
            if (fcboVoucherType.SelectedIndex > 0)
            {
                VoucherTypeValue = fcboVoucherType.SelectedValue.ToString();
            }

            if (fdtpFromDate.SelectedDate.ToString() == "")
            {
                FMessageBox.Show("From Date selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            if (fdtpToDate.SelectedDate.ToString() == "")
            {
                FMessageBox.Show("To Date selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            List<EWayBillExcelJSON> lstVouchersExcelJSON = new List<EWayBillExcelJSON>();
            string functionReturnValue = string.Empty;
            BL_DateTime objBLDt = new BL_DateTime();
            try
            {
                string sMsg = "";
                int iFCustomerId = 0;
                string prefGSTIN = string.Empty, sGSTIN = string.Empty, sBackupFolder = string.Empty, companyfilename = string.Empty, voucherfilename = string.Empty;
                bool bIsComposite = false;
                // Both tag fields are shared with the rest of the class and are reset before
                // resolution. If the preferences define no tag they stay empty and -1 when passed
                // to the data layer.
                sTagMasterIds = string.Empty;
                int iPrefLanguage = 1, iCompanyState = 0;
                lstVouchersExcelJSON = new List<EWayBillExcelJSON>();
                DataTable dtVouchersData = new DataTable();
                int iYearId = FConvert.GetYearId(iCompId);
                string sErrorMessage = "";
                // Replaces the shared objPref, so later readers such as IsValidEntryData see these
                // fresh preferences. The aggregate turnover values set below overwrite the loaded
                // ones.
                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sErrorMessage);
                int iShipAccountMId = 0;
                if (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN)
                {
                    iShipAccountMId = objPref.iShipAddIsASeperateMaster;
                }
                sTagMasterIds = string.Empty;
                iMultiTag = -1;
                // Entity-tag resolution runs only when preferences name a tag that returns data. A
                // tag configured without an entity selection ends the load here, writing to the
                // log without showing a message.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sErrorMessage);
                    if (lstTagDetails != null)
                    {
                        if (lstTagDetails.Count() > 0)
                        {
                            string sEnityName = lstTagDetails[0].MasterName;
                            if (iEnityTag <= 0)
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] GetBulkEInvoiceData : " + sEnityName + " selection is mandatory.");
                                return functionReturnValue;
                            }
                            decimal aggregateTnovr = 0;
                            decimal aggregateTnovrApr = 0;
                            iMultiTag = iEnityTag;
                            // Returns the GSTIN of the selected entity and fills the composite
                            // flag and both aggregate turnovers through ref parameters. An empty
                            // GSTIN is treated as failure and the error text is logged.
                            prefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsComposite, ref aggregateTnovr, ref aggregateTnovrApr, ref sErrorMessage);
                            if (string.IsNullOrEmpty(prefGSTIN))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] GetBulkEInvoiceData : " + sErrorMessage);
                                return functionReturnValue;
                            }
                            else
                            {
                                objPref.fAggregateTurnOverLFY = aggregateTnovr;
                                objPref.fAggregateTurnOverAprJun = aggregateTnovrApr;
                                sPrefGSTIN = prefGSTIN;
                                // A null result means the lookup failed and stops the load. An
                                // empty result means the entity has no group members, so the
                                // selected tag id alone becomes the filter (for example tag 12
                                // gives "12").
                                sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sErrorMessage);
                                if (sTagMasterIds != null)
                                {
                                    if (string.IsNullOrEmpty(sTagMasterIds))
                                        sTagMasterIds = iMultiTag.ToString();
                                }
                                else
                                {
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] GetBulkEInvoiceData : " + sErrorMessage);
                                    return functionReturnValue;
                                }
                            }

                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(customerIds))
                {
                    iFCustomerId = Convert.ToInt32(customerIds);
                }

                // Replaces the shared lstVouchers with the mapped voucher types, including a blank
                // placeholder entry.
                lstVouchers = EInvoiceVouchers();

                if (!string.IsNullOrWhiteSpace(VoucherTypeValue))
                {
                    // Narrows the list to the single chosen voucher type; an id not in the mapping
                    // list leaves nothing to load.
                    lstVouchers = lstVouchers.Where(x => x.Id == Convert.ToInt32(VoucherTypeValue)).ToList();
                }
                List<IDName> lstSuspendedstatus = new List<IDName>()
                {
                   new IDName() { ID = 0, Name = "" },
                   new IDName() { ID = 1, Name = "Duplicate"},
                   new IDName() { ID = 2, Name = "Data Entry Mistake"},
                };
                // Section mappings for all voucher types are read once here and matched per type
                // inside the loop.
                List<VoucherMapping> lstSections = _BLEInvoice.GetBulkEInvoiceSectionsData(iCompId, ref sMsg);
                DataTable dtData = new DataTable();
                // Drops the blank placeholder (empty Name) so it is never queried as a voucher
                // type.
                List<IDNameTag> lstVouchers_X = lstVouchers.Where(x => x.Name != "").ToList();
                if (lstVouchers_X.Count > 0)
                {
                    for (int SelVouchers = 0; SelVouchers < lstVouchers_X.Count; SelVouchers++)
                    {
                        int iVoucherType = lstVouchers_X[SelVouchers].Id;
                        string sVoucherName = lstVouchers_X[SelVouchers].Name;
                        int vType = 0;
                        int sectionCount = 1;
                        string sectionNames = string.Empty;
                        bool bSecType = false;
                        // Tag carries the voucher's vType as text. A non-numeric tag leaves vType
                        // at 0, which skips the section logic and keeps one section with no names.
                        int.TryParse(lstVouchers_X[SelVouchers].Tag, out vType);
                        DataTable dtVouchers = new DataTable();
                        switch (vType)
                        {
                            case 1:
                                // Only vType 1 looks up sections. With exactly one mapping its
                                // name is used as is.
                                if (lstSections.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                                {
                                    VoucherMapping mapping = lstSections.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                    sectionNames = mapping.sSectionName;
                                }
                                else if (lstSections.Where(x => x.iVoucherType == iVoucherType).Count() > 1)
                                {
                                    // With several mappings the count is passed on and the names
                                    // are joined with no separator, so mappings "A" and "B" give
                                    // "AB".
                                    List<VoucherMapping> mappedSections = lstSections.Where(x => x.iVoucherType == iVoucherType).ToList();
                                    sectionCount = mappedSections.Count;
                                    
                                    // Only the first mapping's flag decides bSecType: true when it
                                    // converts to 0, false for any other value.
                                    bSecType = Convert.ToInt32(mappedSections[0].bBTypeselection) == 0 ? true : false;
                                    string sectionName = string.Empty;
                                    foreach (VoucherMapping vOB in mappedSections)
                                    {
                                        sectionName = sectionName + vOB.sSectionName;
                                    }
                                    sectionNames = sectionName;
                                }
                                break;
                        }

                        // Records for each processed voucher type whether E-Way Bill is enabled
                        // ("1") or not ("0") in the shared lstEWBVTypes list, which this method
                        // appends to without clearing.
                        lstEWBVTypes.Add(new IDNameTag
                        {
                            Id = iVoucherType,
                            Tag = objBLGen.IsEWayBillEnabled(iVoucherType, ref sErrorMessage) ? "1": "0"
                        });


                        // One data-layer query per voucher type, carrying the date range,
                        // customer, tag filter and section settings worked out above.
                        dtVouchers = _BLEInvoice.GetBulkVoucherData(iCompId, false, objPref, sVoucherName, vType, iVoucherType, fromDate, toDate, iFCustomerId, objPref.iTag, sTagMasterIds, sectionCount, bSecType, sectionNames, ref sErrorMessage);
                        
                        if (dtVouchers != null)
                        {
                            if (dtVouchers.Rows.Count > 0)
                            {
                                // The first non-empty result supplies the schema. Later tables are
                                // merged with MissingSchemaAction.Ignore, so any column absent
                                // from that first schema is dropped rather than added.
                                if (!(dtData.Columns.Count > 0))
                                {
                                    dtData = dtVouchers.Clone();
                                }
                                dtData.Merge(dtVouchers, true, MissingSchemaAction.Ignore);
                                dtData.AcceptChanges();
                            }
                        }
                    }
                }
                if (dtData.Rows.Count > 0)
                {
                    // Rows are mapped onto BulkEInvoiceData objects so the filtering and grouping
                    // below can work on typed properties.
                    List<BulkEInvoiceData> lstvData = objBLGen.ConvertToList<BulkEInvoiceData>(dtData);
                    if (lstvData.Count > 0)
                    {

                        // Suspended vouchers are kept only when they already carry an e-invoice
                        // cancellation date; any Suspended value other than 0 or 1 is dropped.
                        lstvData = lstvData.Where(x => (x.Suspended == 0 || (x.Suspended == 1 && !string.IsNullOrEmpty(x.EINVCancelDt)))).ToList();

                        // Status 1 keeps vouchers with neither an IRN nor a cancellation date,
                        // status 2 those with an IRN and no cancellation, and status 3 any
                        // cancelled one. Other values apply no filter.
                        if (iIRNStatus == 1)
                        {
                            lstvData = lstvData.Where(x => (string.IsNullOrEmpty(x.IRNNumber) && string.IsNullOrEmpty(x.EINVCancelDt))).ToList();
                        }
                        else if (iIRNStatus == 2)
                        {
                            lstvData = lstvData.Where(x => (!string.IsNullOrEmpty(x.IRNNumber) && string.IsNullOrEmpty(x.EINVCancelDt))).ToList();
                        }
                        else if (iIRNStatus == 3)
                        {
                            lstvData = lstvData.Where(x => (!string.IsNullOrEmpty(x.EINVCancelDt))).ToList();
                        }

                        if (lstvData.Count <= 0)
                        {
                            return functionReturnValue;
                        }

                        // Rows already carrying a concrete supply type pass through untouched;
                        // only "BTMM" rows are reclassified below from business type, taxpayer
                        // type and export settings.
                        List<BulkEInvoiceData> lstOtherBTypes = lstvData.Where(x => (x.SupplyType != "BTMM")).ToList();

                        List<BulkEInvoiceData> lstBTypeVouchers = lstvData.Where(x => (x.SupplyType == "BTMM")).ToList();

                        foreach (BulkEInvoiceData lstBTypeVoucher in lstBTypeVouchers)
                        {
                            // A B2C or IMP business with taxpayer type 13 becomes B2C, which the
                            // filter after this loop removes.
                            if ((lstBTypeVoucher.BusinessType == "B2C" || lstBTypeVoucher.BusinessType == "IMP") && lstBTypeVoucher.TypeofTaxpayers == 13)
                            {
                                lstBTypeVoucher.SupplyType = "B2C";
                            }
                            else if ((lstBTypeVoucher.BusinessType == "B2B" || lstBTypeVoucher.BusinessType == "EXP") && (lstBTypeVoucher.TypeofTaxpayers == 10 || lstBTypeVoucher.TypeofTaxpayers == 2 || lstBTypeVoucher.TypeofTaxpayers == 0 || lstBTypeVoucher.TypeofTaxpayers == 8 || lstBTypeVoucher.TypeofTaxpayers == 14))
                            {
                                // With ExportMap 1 the export type decides the value: for example
                                // EXP with ExportType 1 becomes EXPWOP, and B2B with ExportType 2
                                // becomes SEZWP. An ExportType outside 0–4 leaves the row as
                                // "BTMM".
                                if (lstBTypeVoucher.ExportMap == 1)
                                {
                                    if (lstBTypeVoucher.BusinessType == "B2B" && lstBTypeVoucher.ExportType == 0)
                                    {
                                        lstBTypeVoucher.SupplyType = "B2B";
                                    }
                                    else
                                    {
                                        if (lstBTypeVoucher.ExportType == 0)
                                        {
                                            lstBTypeVoucher.SupplyType = "EXPWP";
                                        }
                                        else if (lstBTypeVoucher.ExportType == 1)
                                        {
                                            lstBTypeVoucher.SupplyType = "EXPWOP";
                                        }
                                        else if (lstBTypeVoucher.ExportType == 2)
                                        {
                                            lstBTypeVoucher.SupplyType = "SEZWP";
                                        }
                                        else if (lstBTypeVoucher.ExportType == 3)
                                        {
                                            lstBTypeVoucher.SupplyType = "SEZWOP";
                                        }
                                        else if (lstBTypeVoucher.ExportType == 4)
                                        {
                                            lstBTypeVoucher.SupplyType = "DEXP";
                                        }
                                    }
                                }
                                else
                                {
                                    // When export mapping is off, EXP rows are also labelled B2B.
                                    lstBTypeVoucher.SupplyType = "B2B";
                                }
                            }
                            else
                            {
                                // Any other combination copies the business type, so B2C with a
                                // taxpayer type other than 13 becomes B2C and is dropped by the
                                // filter below.
                                lstBTypeVoucher.SupplyType = lstBTypeVoucher.BusinessType;
                            }
                        }
                        // Untouched rows come first and reclassified BTMM rows follow, so the grid
                        // keeps that order.
                        lstvData = lstOtherBTypes;
                        lstvData = lstvData.Concat(lstBTypeVouchers).ToList();
                        // Consumer and import supply types, and rows left without a supply type,
                        // are removed from the list, and the load ends if nothing remains.
                        lstvData = lstvData.Where(x => ((!string.IsNullOrWhiteSpace(x.SupplyType)) && (x.SupplyType != "B2C") && (x.SupplyType != "B2CS") && (x.SupplyType != "B2CL") && (x.SupplyType != "IMP"))).ToList();
                        if (lstvData.Count <= 0)
                        {
                            return functionReturnValue;
                        }

                        foreach (BulkEInvoiceData lstBTypeVoucher in lstvData)
                        {
                            // The per-voucher database lookups below run only for vouchers still
                            // awaiting an IRN, so generated or cancelled rows keep their loaded
                            // flag values.
                            if (string.IsNullOrEmpty(lstBTypeVoucher.IRNNumber) && string.IsNullOrEmpty(lstBTypeVoucher.EINVCancelDt))
                            {
                                bool bIsService = false;
                                // VType 5 and 6 are treated as service vouchers; this changes the
                                // nil/exempt query and skips the product-type check.
                                if (lstBTypeVoucher.VType == 5 || lstBTypeVoucher.VType == 6)
                                    bIsService = true;

                                bool bHasNotNilVchs = false;
                                bool bHasNilVchs = false;
                                List<int> iNilNonGstExptType = _BLEInvoice.GetNilNonGSTExempt(iCompId, bIsService, lstBTypeVoucher.VoucherType, lstBTypeVoucher.VoucherNo, ref sErrorMessage);
                                if (iNilNonGstExptType.Count > 0)
                                {
                                    // Codes 2, 3 and 5 are counted as one group. If the voucher
                                    // mixes them with other codes NNEType becomes 2, and if all
                                    // codes are in the group it becomes 1. For example [2,1] gives
                                    // 2, [3,5] gives 1, and [1] leaves NNEType unchanged.
                                    int NotNileNonNoted = iNilNonGstExptType.Where(x => x == 2 || x == 3 || x == 5).Count();
                                    if (NotNileNonNoted > 0)
                                    {
                                        bHasNotNilVchs = true;
                                        if (NotNileNonNoted != iNilNonGstExptType.Count)
                                        {
                                            bHasNilVchs = true;
                                        }
                                        if (bHasNilVchs && bHasNotNilVchs)
                                        {
                                            lstBTypeVoucher.NNEType = 2;
                                        }
                                        else
                                        {
                                            lstBTypeVoucher.NNEType = 1;
                                        }
                                    }
                                }

                                if(!bIsService)
                                {                                    
                                    List<int> iType = _BLEInvoice.GetProductsType(iCompId, lstBTypeVoucher.VoucherType, lstBTypeVoucher.VoucherNo, ref sErrorMessage);
                                    if (iType.Count > 0)
                                    {
                                        // A goods voucher is flagged service-only when its items
                                        // report type 1 and none report type 0. So [1,1] sets
                                        // ServiceItemsOnly to 1, while [1,0] leaves it as it was.
                                        if (iType.Where(x => x == 1).Count() > 0 && iType.Where(x => x == 0).Count() <= 0)
                                        {
                                            lstBTypeVoucher.ServiceItemsOnly = 1;
                                        }
                                    }
                                }
                            }
                            
                        }

                        // Collapses line-level rows into one row per voucher by grouping on all
                        // header fields, including the flags set above, and summing Discount,
                        // RoundOff and TaxableValue. Lines of 100 and 50 become one row of 150.
                        // Properties outside the key, such as BusinessType, are left at their
                        // defaults.
                        lstvData = lstvData.GroupBy(x => new { x.VType, x.VoucherNo, x.VoucherDate, x.VoucherName, x.VoucherType, x.CustomerName, x.CustomerGSTIN, x.HeaderId, x.AckNo, x.AckDt, x.IRNNumber, x.EWBNumber, x.EWBDistance, x.EWBGenDt, x.EWBValiduptoDt, x.EWBCancelDt, x.TransactionType, x.EINVCancelDt, x.EINVReason, x.SupplyType, x.NNEType, x.ServiceItemsOnly })
                                                    .Select(y => new BulkEInvoiceData()
                                                    {
                                                        VType = y.Key.VType,
                                                        VoucherNo = y.Key.VoucherNo,
                                                        VoucherDate = y.Key.VoucherDate,
                                                        VoucherName = y.Key.VoucherName,
                                                        VoucherType = y.Key.VoucherType,
                                                        CustomerName = y.Key.CustomerName,
                                                        CustomerGSTIN = y.Key.CustomerGSTIN,
                                                        HeaderId = y.Key.HeaderId,
                                                        AckNo = y.Key.AckNo,
                                                        AckDt = y.Key.AckDt,
                                                        IRNNumber = y.Key.IRNNumber,
                                                        EWBNumber = y.Key.EWBNumber,
                                                        EWBDistance = y.Key.EWBDistance,
                                                        EWBGenDt = y.Key.EWBGenDt,
                                                        EWBValiduptoDt = y.Key.EWBValiduptoDt,
                                                        EWBCancelDt = y.Key.EWBCancelDt,
                                                        TransactionType = y.Key.TransactionType,
                                                        EINVCancelDt = y.Key.EINVCancelDt,
                                                        EINVReason = y.Key.EINVReason,
                                                        SupplyType = y.Key.SupplyType,
                                                        NNEType = y.Key.NNEType,
                                                        ServiceItemsOnly = y.Key.ServiceItemsOnly,
                                                        Discount = y.Sum(z => z.Discount),
                                                        RoundOff = y.Sum(z => z.RoundOff),
                                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                                    }).ToList();

                        BindBulkEInvoiceFGrid(lstvData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading, mapping or grouping is only logged; no message is shown
                // and the grid is not rebound.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] GetBulkEInvoiceData : " + ex.Message.ToString());
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Returns the e-invoice-mapped voucher types as Id/Name/Tag entries with a blank Id 0
        /// entry in front. Tag holds the voucher's vType as text, which BindFocusDataToGrid parses.
        /// </summary>
        public List<IDNameTag> EInvoiceVouchers()
        {
            string sErrorMessage = "";
            List<IDNameTag> lstIDNameTag = new List<IDNameTag>();
            try
            {
                List<EInvoice> lstVouchers = objBLPref.GetBulkEInvoiceMappingDetails(iCompId, ref sErrorMessage);
                // A null mapping result returns an empty list with no placeholder. An exception
                // keeps whatever entries were added before it.
                if (lstVouchers != null)
                {
                    lstIDNameTag.Add(new IDNameTag() { Id = 0, Name = "", Tag = "" });
                    foreach (EInvoice voucher in lstVouchers)
                    {
                        lstIDNameTag.Add(new IDNameTag()
                        {
                            Id = Convert.ToInt32(voucher.iVoucherType),
                            Name = Convert.ToString(voucher.sVoucherName),
                            Tag = Convert.ToString(voucher.iVType)
                        });
                        // Re-sorting by Id keeps the blank Id 0 entry ahead of positive ids;
                        // because OrderBy is stable it also stays ahead of any other Id 0 entry.
                        lstIDNameTag = lstIDNameTag.OrderBy(x => x.Id).ToList();
                    }
                }
            }
            catch (Exception)
            {
            }
            return lstIDNameTag;
        }

        /// <summary>
        /// Returns selectable customer accounts with a blank ID 0 entry first. On an exception the
        /// entries gathered so far, at least the blank one, are returned after logging.
        /// </summary>
        public List<IDName> GetCustomerData(Int32 iCompanyId)
        {
            string sErrorDescription = "";
            List<IDName> customers = new List<IDName>();
            customers.Add(new IDName() { ID = 0, Name = "" });
            try
            {
                // Keeps non-group accounts of types 5, 6 and 7 whose status is neither 1 nor 5 and
                // whose tree id is 0 or null.
                string sSQL = "select iMasterId,sName from vmCore_Account where (iStatus <> 1 and iStatus <> 5) and iAccountType IN (5,6,7) and bGroup=0 and (ISNULL(iTreeId, 0) = 0)";
                DataSet Ds = objBLreg.GetData(sSQL, ref sErrorDescription, iCompanyId);
                for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                {
                    IDName obj = new IDName();

                    obj.ID = Convert.ToInt32(Ds.Tables[0].Rows[i]["iMasterId"]);
                    obj.Name = Ds.Tables[0].Rows[i]["sName"].ToString();
                    customers.Add(obj);
                }
                return customers;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetStateCode: " + ex.Message);
                return customers;
            }
        }

        /// <summary>
        /// Checks the filter dates and entity selection before an action, and as side effects
        /// rewrites the shared tag fields, sPrefGSTIN, objPref turnover figures and possibly the
        /// E-Way Bill credentials. Returns false after showing a message on the first problem
        /// found.
        /// </summary>
        private bool IsValidEntryData()
        {
            try
            {
                string sErrorMessage = string.Empty;

                int iFDate = fdtpFromDate.Date;
                int iTDate = fdtpToDate.Date;
                // When To precedes From, From is pulled back to To, so From 20 and To 10 leaves
                // both at 10, and focus moves to To.
                if (iTDate < iFDate)
                {
                    FMessageBox.Show("To Date can't be less than From Date", "Focus8", MessageBoxButton.OK, MessageBoxImage.Hand);
                    fdtpFromDate.Date = iTDate;
                    fdtpToDate.Focus();
                    return false;
                }
                sTagMasterIds = string.Empty;
                iMultiTag = -1;
                // Unlike the load method this accepts tag 0, so the tag lookup runs whenever the
                // preference is not negative.
                if (objPref.iTag > -1)
                {
                    List<TagDetails> lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sErrorMessage);
                    if (lstTagDetails != null)
                    {
                        if (lstTagDetails.Count() > 0)
                        {
                            string sEnityName = lstTagDetails[0].MasterName;
                            string strGSTIN = string.Empty;
                            string sEWBGSTIN = string.Empty;
                            bool bIsComposite = false;
                            // Entity selection is enforced only while the picker is enabled. When
                            // it is disabled, iMultiTag stays -1 and strGSTIN stays empty, and
                            // both are still written to the shared fields below.
                            if (foptMultyEntiyTag.IsEnabled)
                            {
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    FMessageBox.Show(sEnityName + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }
                                decimal aggregateTnovr = 0;
                                decimal aggregateTnovrApr = 0;
                                iMultiTag = foptMultyEntiyTag.SelectedID;
                                strGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsComposite, ref aggregateTnovr, ref aggregateTnovrApr, ref sErrorMessage);
                                if (string.IsNullOrEmpty(strGSTIN))
                                {
                                    FMessageBox.Show("Selected tag (" + sEnityName + ") in filter GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }

                                // Credentials are required only when the shared E-Way Bill
                                // settings use send type 2. The entity's user name and password
                                // then replace the shared ones.
                                GSTEWayBill objEWB = objBLGen.GetEWayBillTagCredentials(iCompId, objPref.iTag, iMultiTag, ref sErrorMessage);
                                if (objEWB != null)
                                {
                                    if (objGSTEWayBill.iSendMsgType == 2)
                                    {
                                        if (string.IsNullOrEmpty(objEWB.UserName) || string.IsNullOrEmpty(objEWB.Password))
                                        {
                                            FMessageBox.Show("Provide E-Way Bill Online credentials for either selected " + sEnityName + " master or group.", "E-Way bill log", MessageBoxButton.OK, MessageBoxImage.Information);
                                            return false;
                                        }
                                        else
                                        {
                                            objGSTEWayBill.UserName = objEWB.UserName;
                                            objGSTEWayBill.Password = objEWB.Password;
                                        }
                                    }
                                }

                                // Copies the entity's aggregate turnovers into the shared
                                // preferences, the same way the load method does.
                                objPref.fAggregateTurnOverLFY = aggregateTnovr;
                                objPref.fAggregateTurnOverAprJun = aggregateTnovrApr;
                            }
                            sPrefGSTIN = strGSTIN;
                            // A null result fails validation with the error shown. An empty result
                            // falls back to the single selected tag id, which is "-1" when the
                            // picker is disabled.
                            sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sErrorMessage);
                            if (sTagMasterIds != null)
                            {
                                if (string.IsNullOrEmpty(sTagMasterIds))
                                    sTagMasterIds = iMultiTag.ToString();
                            }
                            else
                            {
                                FMessageBox.Show(sErrorMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Tag data that comes back null fails validation, but an empty list passes
                        // without resolving anything.
                        FMessageBox.Show(sErrorMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The arrow cursor is forced while the error box is shown, then the exception is
                // logged and validation fails.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] IsValidEntryData : " + ex.Message);
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns true when no row of the grid has text in the given column, including when the
        /// grid has no rows. It stops at the first non-empty cell, so only a prefix of the rows may
        /// be scanned.
        /// </summary>
        private bool IsEmptyFGrid(string dataPropertyName, FGrid fGrid)
        {
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string strvalue = Convert.ToString(fGrid.GetText(i, dataPropertyName));
                if (!string.IsNullOrEmpty(strvalue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

/*
 * Builds the bulk e-way bill grid from voucher data and reads the checked rows back from it.
 * BindFocusDataToGrid narrows the voucher types by the form's filters and fetches one data table
 * per type that has a section mapping. When the preferences ask for it, it also appends values
 * from generated e-invoices to _EInvoiceEWayBillData. It then merges the tables, converts the rows
 * to EWayBillExcelJSON objects and works out each document's OtherValue. Before binding, it keeps
 * the full line list in lstEWayBillExcelJSONData and collapses the rows that share their header
 * fields. GetFGridDataToUpdate later checks that the grid has rows and at least one selection,
 * then returns the selected voucher data.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows.Markup;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Returns true only when at least one converted row was bound to the grid. It returns
        /// false with a message when sections can't be loaded, when no rows are found or when an
        /// exception occurs. It also returns false, silently, when no voucher type survives the
        /// filters.
        /// </summary>
        private bool BindFocusDataToGrid(string sTagMasterIds)
        {
            try
            {
                string sCustomerId = string.Empty;
                string sFromDate = string.Empty;
                string sToDate = string.Empty;

                string sErrMsg = string.Empty;

                // Starts empty, so if the field list below is empty the loop has nothing to
                // process and the method falls through to return false.
                List<IdNamePair> lstEWayBillVouchers = new List<IdNamePair>();

                DataTable dtVchData = new DataTable();
                bool bValue = false;
                // Passed to GetEWayBillExcelJSONData. It is 0 unless all three shipping
                // preferences below hold, in which case it carries the separate-master setting's
                // value.
                int iGSTINMandatoryforShipAdd = 0;
                iGSTINMandatoryforShipAdd = 0;

                if (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN)
                {
                    iGSTINMandatoryforShipAdd = objPref.iShipAddIsASeperateMaster;
                }

                // The wait cursor is restored when this block exits, including on the early
                // returns inside it.
                using (new OverrideCursor(Cursors.Wait))
                {
                    if (foptCustomer.SelectedID > 0)
                    {
                        sCustomerId = foptCustomer.SelectedID.ToString();
                    }
                    // Assigning the field here makes the local refer to the same list, so the
                    // filter below builds a new list rather than changing the field.
                    if (this.lstEWayBillVouchers.Count > 0)
                    {
                        lstEWayBillVouchers = this.lstEWayBillVouchers;
                    }
                    // Index 0 leaves every voucher type in play; any other selection keeps only
                    // the names that match the combo text, compared case-insensitively through
                    // ToUpper.
                    if (fcboVoucherType.SelectedIndex > 0)
                    {
                        lstEWayBillVouchers = (from voc in lstEWayBillVouchers
                                               where voc.Name.ToUpper() == fcboVoucherType.Text.ToUpper()
                                               select voc).ToList<IdNamePair>();
                    }
                    // A null result is treated as a load failure, and sErrMsg filled by the call
                    // is shown to the user.
                    List<VoucherMapping> lstAllSections = this.objBLPref.GetSectionsDataforEwayBill(this.iCompId, ref sErrMsg);
                    if (lstAllSections == null)
                    {
                        FMessageBox.Show(sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                    // These fixed voucher type IDs are always dropped before any data is fetched.
                    List<IdNamePair> lstEWayBillV = (from vouchers in lstEWayBillVouchers
                                                 where vouchers.ID != 1792 && vouchers.ID != 65536 && vouchers.ID != 1024 && vouchers.ID != 2048 && vouchers.ID != 4096 && vouchers.ID != 32768
                                                 select vouchers).ToList<IdNamePair>();
                    if (lstEWayBillV.Count > 0)
                    {
                        int iIndex = 0;
                        while (iIndex < lstEWayBillV.Count)
                        {
                            int iVoucherType = lstEWayBillV[iIndex].ID;
                            // Only voucher types that have at least one section mapping are
                            // queried. This check also guarantees that the section-name lookup
                            // further down finds an entry.
                            if ((from voucher in lstAllSections
                                 where voucher.iVoucherType == iVoucherType
                                 select voucher).Count<VoucherMapping>() > 0)
                            {

                                int fInvoice = 0;

                                // fInvoice tells GetEWayBillExcelJSONData whether this voucher
                                // type has e-invoicing enabled.
                                if (this.objBLEWaybill.IsEInvoiceEnabled(this.iCompId, iVoucherType, ref sErrMsg))
                                {
                                    fInvoice = 1;

                                    //OVerride EwayBill Data with Einvoicing Generated data
                                    if (this.objPref.bEWBValuesFromEINV)
                                    {
                                        // When bEWBValuesFromEINV is set, e-invoice data is
                                        // fetched only if the type appears in both the e-invoice
                                        // mapping master and the e-invoice voucher list.
                                        BLEInvoice objBLEInv = new BLEInvoice();

                                        List<EInvoice> lstEInvMappingMaster = objBLPref.GetEInvoiceMappingDetails(this.iCompId, ref sErrMsg);
                                        if ((from eINV in lstEInvMappingMaster
                                             where eINV.iVoucherType == iVoucherType
                                             select eINV).Count() > 0)
                                        {
                                            List<VoucherMapping> lstInvoiceVouchers = objBLEInv.GetEInvoiceVouchers(this.iCompId, ref sErrMsg);
                                            if ((from eInv in lstInvoiceVouchers
                                                 where eInv.iVoucherType == iVoucherType
                                                 select eInv).Count() > 0)
                                            {
                                                // Takes the first e-invoice mapping for this voucher
                                                // type. The Count check above ensures one exists.
                                                VoucherMapping vchMapping = (from eInv in lstInvoiceVouchers
                                                                             where eInv.iVoucherType == iVoucherType
                                                                             select eInv).ToList()[0];
                                                // Types with iVType 2, and the CN-Purchase and
                                                // DN-Purchase sections, are skipped, so nothing is
                                                // appended for them.
                                                if (vchMapping.iVType != 2 && vchMapping.sSectionName != "CN-Purchase" && vchMapping.sSectionName != "DN-Purchase")
                                                {
                                                    // Extra filter text passed unchanged to
                                                    // GetEInvoiceSectionDetails.
                                                    string sCondnInv = "AND (iBDSIPRE IN (1,2,3,8,7))";

                                                    List<EInvoiceMapping> lstEInvoiceMapping = objBLEInv.GetEInvoiceSectionDetails(this.iCompId, iVoucherType, sCondnInv, ref sErrMsg);
                                                    if (lstEInvoiceMapping.Count > 0)
                                                    {
                                                        EInvoice objEInv = new EInvoice();
                                                        objEInv.iVoucherType = iVoucherType;
                                                        objEInv.EInvoiceMapping = lstEInvoiceMapping;
                                                        // The e-invoice query uses the same date range as
                                                        // the main voucher fetch below.
                                                        objEInv.lFromDate = fdtpFromDate.Date;
                                                        objEInv.lToDate = fdtpToDate.Date;

                                                        List<EInvoiceEWayBillData> lstInvEWayBillData = objBLEInv.GetEWayBillValuesFromEInvoice(this.iCompId, objEInv, ref sErrMsg);
                                                        // Normalises a null result to an empty list, so the
                                                        // Count check below cannot fail on null.
                                                        if (lstInvEWayBillData == null || lstInvEWayBillData.Count() <= 0)
                                                        {
                                                            lstInvEWayBillData = new List<EInvoiceEWayBillData>();
                                                        }
                                                        if (lstInvEWayBillData.Count > 0)
                                                        {
                                                            // Appends rather than replaces. Each qualifying
                                                            // voucher type adds its rows, and nothing in this
                                                            // method clears _EInvoiceEWayBillData beforehand.
                                                            _EInvoiceEWayBillData = _EInvoiceEWayBillData.Concat(lstInvEWayBillData).ToList();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The first section mapping for this type supplies the section
                                // name passed to the data fetch.
                                string sSectionName = (from section in lstAllSections
                                                       where section.iVoucherType == iVoucherType
                                                       select section).ToList()[0].sSectionName;

                                bool b1Link = false;
                                // The same base voucher type list is fetched on every pass of the
                                // loop. b1Link is set when the current type is among the returned
                                // types, and it is passed on to the data fetch.
                                List<IdNamePair> lstVTypes = this.objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sErrMsg, 0);
                                if (lstVTypes != null && (from vType in lstVTypes
                                                          where vType.ID == iVoucherType
                                                          select vType).Count() > 0)
                                {
                                    b1Link = true;
                                }
                                // One table per voucher type, filtered by company, date range, tag
                                // masters and the optional customer. The boolean argument is true
                                // only when iSendMsgType is 2.
                                DataTable dtVouchers = this.objBLPref.GetEWayBillExcelJSONData(this.iCompId, true, iVoucherType, "", sSectionName, this.objPref, fdtpFromDate.Date, fdtpToDate.Date, this.sTagMasterIds, sCustomerId, ref sErrMsg, this.iExpImpPointPIN, b1Link, this.objGSTEWayBill.iSendMsgType == 2, iGSTINMandatoryforShipAdd, fInvoice, false);
                                if (dtVouchers != null && dtVouchers.Rows.Count > 0)
                                {
                                    // The first non-empty result supplies the schema. Merging into
                                    // a column-less table would otherwise bring in no usable
                                    // columns.
                                    if (dtVchData.Columns.Count <= 0)
                                    {
                                        dtVchData = dtVouchers.Clone();
                                    }
                                    // MissingSchemaAction.Ignore drops any column a later voucher
                                    // type returns that the first table lacked. AcceptChanges then
                                    // leaves every merged row in the Unchanged state.
                                    dtVchData.Merge(dtVouchers, true, MissingSchemaAction.Ignore);
                                    dtVchData.AcceptChanges();
                                }
                            }
                            iIndex++;
                        }
                        // With no rows from any voucher type, the API panel is disabled and the
                        // user sees the message under a normal arrow cursor.
                        if (dtVchData.Rows.Count <= 0)
                        {
                            this.pnlAPI.IsEnabled = false;
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return false;
                            }
                        }
                        // The panel is enabled as soon as any row was fetched, even before
                        // conversion confirms that objects were produced.
                        this.pnlAPI.IsEnabled = true;
                        List<EWayBillExcelJSON> lstEWayBillExcelJSON = this.objBLGen.ConvertToList<EWayBillExcelJSON>(dtVchData);

                        if (lstEWayBillExcelJSON.Count > 0)
                        {
                            bValue = true;

                            // When a preferred GSTIN is configured, it is stamped on every OUTWARD
                            // row, compared case-insensitively. Inward rows keep their own value.
                            if (!string.IsNullOrWhiteSpace(sPrefGSTIN))
                            {
                                List<EWayBillExcelJSON> lstToAsFromCmp = lstEWayBillExcelJSON.Where(a => a.SupplyType.ToUpper() == "OUTWARD").ToList();
                                foreach (EWayBillExcelJSON objEway1 in lstToAsFromCmp)
                                {
                                    objEway1.PrefGSTIN = sPrefGSTIN;
                                }
                            }
                            if (lstEWayBillExcelJSON.Count > 0)
                            {
                                // Each group is handled separately, and within a group one
                                // representative row is taken per docNo, so every document is
                                // totalled exactly once.
                                List<int> lstGrpId = (from v in lstEWayBillExcelJSON
                                                      select v.iGroupId).Distinct().ToList<int>();
                                foreach (int iGroupId in lstGrpId)
                                {
                                    List<EWayBillExcelJSON> lstEWayBillExcGrp = (from re in (from v in lstEWayBillExcelJSON
                                                                                             where v.iGroupId == iGroupId
                                                                                             select v).GroupBy(v => new
                                                                                             {
                                                                                                 v.iGroupId,
                                                                                                 v.docNo
                                                                                             })
                                                                                 select re.First<EWayBillExcelJSON>()).ToList<EWayBillExcelJSON>();
                                    foreach (EWayBillExcelJSON obj in lstEWayBillExcGrp)
                                    {
                                        // All lines of the current document, meaning the same
                                        // group and docNo, are what OtherValue is computed over.
                                        List<EWayBillExcelJSON> lstVouchers = (from v in lstEWayBillExcelJSON
                                                                               where v.iGroupId == obj.iGroupId && v.docNo == obj.docNo
                                                                               select v).ToList<EWayBillExcelJSON>();
                                        decimal dOtherValue = 0.00m;
                                        decimal dRoundOffAmt = 0.00m;
                                        decimal dOtherChargesAmt = 0.00m;
                                        decimal dDiscountAmt = 0.00m;
                                        decimal dTotCesNonAdVal = 0.00m;
                                        decimal dStateCesAmt = 0.00m;
                                        decimal dStateCesAmtNonAdvl = 0.00m;
                                        // The footer flags are always read from the document's
                                        // first line. A flag of 0 sums that amount over every
                                        // line, and a flag of 1 takes the first line's amount as a
                                        // single footer figure. Round-off and discount are counted
                                        // only under a footer flag of 1 and otherwise stay 0.
                                        int iLine = 0;
                                        while (iLine < lstVouchers.Count)
                                        {

                                            if (lstVouchers[0].bFooterOthChg == 0)
                                            {
                                                dOtherChargesAmt += lstVouchers[iLine].OtherCharges;
                                            }
                                            if (lstVouchers[0].bFooterCesNonAdVal == 0)
                                            {
                                                dTotCesNonAdVal += lstVouchers[iLine].CesNonAdVal;
                                            }
                                            if (lstVouchers[0].bFooterStateCes == 0)
                                            {
                                                dStateCesAmt += lstVouchers[iLine].StateCesAmt;
                                            }
                                            if (lstVouchers[0].bFooterStateCesNonAdvlAmt == 0)
                                            {
                                                dStateCesAmtNonAdvl += lstVouchers[iLine].StateCesNonAdvlAmt;
                                            }
                                            if (lstVouchers[0].bFooterRoundOff == 1)
                                            {
                                                dRoundOffAmt = lstVouchers[0].RoundOff;
                                            }
                                            if (lstVouchers[0].bFooterOthChg == 1)
                                            {
                                                dOtherChargesAmt = lstVouchers[0].OtherCharges;
                                            }
                                            if (lstVouchers[0].bFooterDiscount == 1)
                                            {
                                                dDiscountAmt = lstVouchers[0].Discount;
                                            }
                                            if (lstVouchers[0].bFooterCesNonAdVal == 1)
                                            {
                                                dTotCesNonAdVal = lstVouchers[0].CesNonAdVal;
                                            }
                                            if (lstVouchers[0].bFooterStateCes == 1)
                                            {
                                                dStateCesAmt = lstVouchers[0].StateCesAmt;
                                            }
                                            if (lstVouchers[0].bFooterStateCesNonAdvlAmt == 1)
                                            {
                                                dStateCesAmtNonAdvl = lstVouchers[0].StateCesNonAdvlAmt;
                                            }

                                            // OtherValue is other charges plus state cess plus
                                            // non-ad-valorem state cess plus round-off, minus
                                            // discount. For example, two lines with OtherCharges
                                            // 10 and 5 under flag 0, a footer RoundOff of 0.40 and
                                            // a footer Discount of 2 give 15 + 0.40 - 2 = 13.40.
                                            dOtherValue = dOtherChargesAmt + dStateCesAmt + dStateCesAmtNonAdvl + dRoundOffAmt - dDiscountAmt;
                                            iLine++;
                                        }
                                        // Every line of the document receives the same final
                                        // OtherValue. The collapsed row picked later therefore
                                        // carries the document total, whichever line it came from.
                                        lstVouchers.ForEach(delegate (EWayBillExcelJSON vouchers)
                                        {
                                            vouchers.OtherValue = dOtherValue;
                                        });
                                    }
                                }
                            }
                            // The uncollapsed line-level list is kept here before the variable is
                            // reused for the collapsed rows. Both lists hold the same objects,
                            // with OtherValue already set.
                            lstEWayBillExcelJSONData = lstEWayBillExcelJSON;
                            // Rows that agree on every listed field collapse to their first
                            // occurrence. Because iLineNo and the amount fields are part of the
                            // key, lines that differ in any of them remain separate rows.
                            lstEWayBillExcelJSON = (from re in (from v in lstEWayBillExcelJSON
                                                                select v).GroupBy(x => new
                                                                {
                                                                    x.iGroupId,
                                                                    x.SupplyType,
                                                                    x.SubSupplyType,
                                                                    x.DocType,
                                                                    x.TransactionType,
                                                                    x.GSTIN,
                                                                    x.TradeName,
                                                                    x.ShippedGSTIN,
                                                                    x.ShippedTradeName,
                                                                    x.DispatchStateCode,
                                                                    x.DispatchAddress1,
                                                                    x.DispatchAddress2,
                                                                    x.DispatchAddress3,
                                                                    x.DispatchStateName,
                                                                    x.DispatchPincode,
                                                                    x.transMode,
                                                                    x.transDistance,
                                                                    x.vehicleNumber,
                                                                    x.vehicleType,
                                                                    x.transporterName,
                                                                    x.transporterId,
                                                                    x.docNo,
                                                                    x.docDate,
                                                                    x.lPartyId,
                                                                    x.fromLegalName,
                                                                    x.fromTradeName,
                                                                    x.fromAddress1,
                                                                    x.fromAddress2,
                                                                    x.fromAddress3,
                                                                    x.fromStateName,
                                                                    x.fromZIP,
                                                                    x.fromStateCode,
                                                                    x.toLegalName,
                                                                    x.toTradeName,
                                                                    x.toGstIn,
                                                                    x.toAddress1,
                                                                    x.toAddress2,
                                                                    x.toAddress3,
                                                                    x.toStateName,
                                                                    x.toZIP,
                                                                    x.toStateCode,
                                                                    x.BillFromGSTINPin,
                                                                    x.BillFromMobile,
                                                                    x.BillFromAdd1,
                                                                    x.BillFromAdd2,
                                                                    x.BillFromPlace,
                                                                    x.BillFromLoc,
                                                                    x.Addldetail1,
                                                                    x.ServiceName,
                                                                    x.ServiceCode,
                                                                    x.fIsLineWise,
                                                                    x.iLineNo,
                                                                    x.Distance,
                                                                    x.Userdef1,
                                                                    x.Userdef2,
                                                                    x.Userdef3,
                                                                    x.Userdef4,
                                                                    x.OtherCharges,
                                                                    x.RoundOff,
                                                                    x.Justification,
                                                                    x.CondnAmt,
                                                                    x.bFooterRoundOff,
                                                                    x.bFooterOthChg,
                                                                    x.Discount,
                                                                    x.CesNonAdVal,
                                                                    x.StateCesAmt,
                                                                    x.StateCesNonAdvlAmt,
                                                                    x.bFooterCesNonAdVal,
                                                                    x.bFooterStateCes,
                                                                    x.bFooterStateCesNonAdvlAmt,
                                                                    x.bperspective,
                                                                    x.bDistance,
                                                                    x.stransid,
                                                                    x.stransformno,
                                                                    x.sCurrency,
                                                                    x.lDocId
                                                                })
                            select re.First<EWayBillExcelJSON>()).ToList<EWayBillExcelJSON>();
                            // Only the collapsed rows are bound to the grid.
                            this.BindEWayBillFGrid(lstEWayBillExcelJSON);
                        }
                    }
                }

                // bValue is set only once the conversion has produced at least one object.
                return bValue;
            }
            catch (Exception ex)
            {
                // The arrow cursor replaces the wait cursor while the error is shown. The message
                // is also written to the UI log with a timestamp.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindFocusDataToGrid : " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null on an empty grid, when nothing is checked, when the voucher read reports a
        /// message, or on an exception. sErrMsg is filled only for the last two, so callers can
        /// tell those cases apart from the ones already shown to the user.
        /// </summary>
        private List<EWayBillExcelJSON> GetFGridDataToUpdate(ref string sErrMsg)
        {
            try
            {
                string sTagMasterIds = string.Empty;
                List<EWayBillExcelJSON> lstEWayBillPartA = new List<EWayBillExcelJSON>();

                // The grid counts as empty based on its iSId column. In that case the user is told
                // no data was found and focus returns to the grid.
                if (!this.IsEmptyFGrid("iSId", this.fgBulkEWayBill))
                {
                    // At least one row must have its Select box checked before any data is read.
                    int iChekedCount = this.GetFGridCheckBoxCheckedCount("Select", this.fgBulkEWayBill);
                    if (iChekedCount == 0)
                    {
                        FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return null;
                    }
                    // GetFGridVoucherData uses sTagMasterIds to report problems. Any non-blank
                    // text returned through it is treated as an error and handed back as sErrMsg
                    // instead of the list.
                    lstEWayBillPartA = this.GetFGridVoucherData(ref sTagMasterIds);
                    if (!string.IsNullOrWhiteSpace(sTagMasterIds))
                    {
                        sErrMsg = sTagMasterIds;
                        return null;
                    }
                    return lstEWayBillPartA;
                }
                FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.fgBulkEWayBill.Focus();
                return null;
            }
            catch (Exception ex)
            {
                // The exception text is passed out through sErrMsg and also shown to the user.
                sErrMsg = ex.Message;
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }
    }
}

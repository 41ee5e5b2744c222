/*
 * Builds a validated, rate-wise summary of purchase invoices and credit/debit notes from the
 * company's books, and returns it as the b2b, cn and dn lists of a FocusDNADetails.
 * GetNotAvailableDatafromFY walks the GSTR-2 section mappings and turns each section's field
 * mapping into SQL column, group-by and where fragments. It passes these in a GSTInvoiceReturns to
 * the returns data layer, which returns raw line rows. The rows are validated per voucher,
 * zero-rate values are normalised and invoice totals recomputed, then GetNoteReportLines and
 * GetRegroupedReport collapse the rows into one line per invoice and rate. Null means missing
 * configuration or no rows, while an exception is logged and the object filled so far is returned.
 */
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLReturnsOnline
    {
        /// <summary>
        /// sDNAVoucherNos is pasted unchanged into an SQL IN list on the mapped bill number column,
        /// so it must already be a comma-separated list of SQL literals. sSEDates, Filter, the
        /// multi-entity ids, iEnableCrDrBodyFldsQuery, iAggregateTurnover and bRecoClosedCompany
        /// are only forwarded inside GSTInvoiceReturns. The incoming sCustFilterQry value is
        /// overwritten for each section. Several configuration gaps return null early, so callers
        /// must handle both null and an object with empty lists.
        /// </summary>
        public FocusDNADetails GetNotAvailableDatafromFY(int iCompId, bool bSubLedger, string sDNAVoucherNos, string sSEDates, GSTPreferences _Preferences, int iMultiEntityMasterId, string sMultiEntityGroupMasterIds, string sDate, InvoiceFilter Filter, string sCustFilterQry, ref string sLgoFile, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bRecoClosedCompany = false)
        {
            // Created before the try block so that the catch path still returns an object rather
            // than null.
            FocusDNADetails oDNADetails = new FocusDNADetails();
            try
            {
                // Passed by ref to every data call, but its text is never read here, so data-layer
                // failures show up only as null or empty lists.
                string dberrorMessage = "";

                List<DataStructs.GSTFieldsMapping> lstGSTFM = new List<DataStructs.GSTFieldsMapping>();

                int iVoucherType = 0;

                List<DataStructs.B2BIMPRCMInvoices> lstB2Binvs = new List<DataStructs.B2BIMPRCMInvoices>();
                List<DataStructs.CDNRCDNURInvoices> lstNoteInvs = new List<DataStructs.CDNRCDNURInvoices>();
                string sSectionName = "";
                string sReturnName = "";

                // Each mapping row ties a voucher type to a section and a return name. A null or
                // empty list ends the call with null because there is nothing to query.
                List<DataStructs.VoucherMapping> lstSD = _BLPref.GetSectionsDataforGSTR2(iCompId, ref dberrorMessage);
                if (lstSD == null)
                {
                    return null;
                }
                if (lstSD.Count <= 0)
                {
                    return null;
                }

                // Voucher types derived from these base types are treated as sales and removed
                // from the sections at the mapping step. A null lookup aborts with null.
                List<IdNamePair> lstSalV = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "3328,6144,6912,5632,7424", ref dberrorMessage);
                if (lstSalV == null)
                {
                    return null;
                }

                // Voucher types from these base types form the purchase set. Sections on them are
                // labelled "Inward", which later decides whether bill columns are built. A null
                // lookup aborts with null.
                List<IdNamePair> lstPurV = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "2560,1280,768,6400,2304,7936,8192", ref dberrorMessage);
                if (lstPurV == null)
                {
                    return null;
                }

                List<IdNamePair> lstDBt = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "4608,4864", ref dberrorMessage); // dt
                List<IdNamePair> lstCRt = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "3840,4096", ref dberrorMessage);   // cr

                List<IdNamePair> lstDNCN = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "4864", ref dberrorMessage);
                //mapping
                lstSD = lstSD.Where(a => !lstSalV.Any(s => s.ID == a.iVoucherType)).ToList();
                // Overwrites sRetrunName for purchase voucher types. Sections on other voucher
                // types keep the return name that came from the mapping.
                lstSD.ForEach(a =>
                {
                    if (lstPurV.Any(p => p.ID == a.iVoucherType))
                        a.sRetrunName = "Inward";
                });
                // Sections named "IMPS" are removed before the snapshot, so they are not counted
                // when deciding the business type condition.
                lstSD = lstSD.Where(a => a.sSectionName != "IMPS").ToList();
                // The snapshot is taken before Filter narrows lstSD. This lets the business type
                // step count every section a voucher type belongs to, including sections the
                // filter removed.
                List<DataStructs.VoucherMapping> lstSDOrg = lstSD.ToList();

                string sCustomerId = "";
                string sProductId = "";
                string sGSTIN = "";
                string sHSNSACCode = "";
                int iCustVendorMasterId = 0;
                // Filter is optional. A null Filter or unset members leave the id strings empty,
                // which means no condition for that field. Business type and voucher type filters
                // remove sections outright, so naming a section other than B2B, CN-Purchase or
                // DN-Purchase leaves nothing to process.
                if (Filter != null)
                {
                    if (!string.IsNullOrWhiteSpace(Filter.sBusinessType))
                    {
                        lstSD = lstSD.Where(r => r.sSectionName == Filter.sBusinessType).ToList();
                    }
                    if (Filter.iCustomerVendorMasterId > 0)
                    {
                        iCustVendorMasterId = Filter.iCustomerVendorMasterId;
                        sCustomerId = iCustVendorMasterId.ToString();
                    }
                    if (Filter.iProductMasterId > 0)
                        sProductId = Filter.iProductMasterId.ToString();
                    if (!string.IsNullOrWhiteSpace(Filter.sGSTIN))
                        sGSTIN = Filter.sGSTIN;
                    if (!string.IsNullOrWhiteSpace(Filter.sHSNSACCode))
                        sHSNSACCode = Filter.sHSNSACCode;
                    if (Filter.iVoucherType > 0)
                    {
                        lstSD = lstSD.Where(r => r.iVoucherType == Filter.iVoucherType).ToList();
                    }
                }

                // Used only as the numeric suffix of the tCore_Data_ table name in the customer
                // condition.
                int iCompRegGST = GetiYearID.iYearID;
                bool bValidateGSTIN = false;

                // Sorting by section name fixes the processing order: B2B rows are collected
                // before CN-Purchase and DN-Purchase rows.
                lstSD = lstSD.OrderBy(a => a.sSectionName).ToList();
                // Only these three sections reach the loop below.
                lstSD = lstSD.Where(a => a.sSectionName == "B2B" || a.sSectionName == "CN-Purchase" || a.sSectionName == "DN-Purchase").ToList();

                // One pass per section: build SQL fragments from the field mapping, fetch rows
                // through the data layer, and append them to lstB2Binvs or lstNoteInvs.
                for (int i = 0; i < lstSD.Count; i++)
                {
                    // Reset for each section, so conditions built for one voucher type never carry
                    // over to the next.
                    sCustFilterQry = "";
                    iVoucherType = lstSD[i].iVoucherType;
                    sSectionName = lstSD[i].sSectionName;
                    sReturnName = lstSD[i].sRetrunName;
                    bValidateGSTIN = lstSD[i].bValidateGSTIN;
                    // In sub-ledger mode, sections whose voucher type does not have master 50
                    // enabled are skipped. The sub-ledger customer condition below refers to
                    // iTag50.
                    if (bSubLedger && !_BLGen.IsMasterEnabledOnVoucher(iCompId, iVoucherType, 50))
                        continue;

                    // iBusinessType stays -1 for sections the switch does not list, such as
                    // CN-Purchase and DN-Purchase. This later suppresses both the business type
                    // where condition and the BusinessType column.
                    int iBusinessType = -1;
                    string sWhereCondition = "";
                    string sDataColumns = "";
                    string sDataColumnsGroupBy = "";
                    switch (sSectionName)
                    {
                        case "B2B":
                            iBusinessType = 0;
                            break;
                        case "B2C":
                            iBusinessType = 1;
                            break;
                        case "EXP":
                            iBusinessType = 2;
                            break;
                        case "IMP":
                            iBusinessType = 3;
                            break;
                    }
                    if (iBusinessType == 1 || iBusinessType == 2)
                        continue;

                    // Field mapping for this voucher type and section. A null result aborts the
                    // whole call with null and discards rows already gathered for earlier
                    // sections.
                    lstGSTFM = _BLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVoucherType, sSectionName, ref dberrorMessage);
                    if (lstGSTFM == null)
                    {
                        return null;
                    }
                    // Keeps one mapping row per field/column/table triple, so duplicated
                    // configuration cannot emit the same SQL column twice.
                    lstGSTFM = lstGSTFM.GroupBy(a => new { a.sFieldName, a.sColumn, a.sTableName }).Select(g => g.First()).ToList();

                    // Debit type vouchers match the customer id against iCode of the data table,
                    // or against the sub-ledger tag. Product and HSN conditions are always added
                    // for them. HSN and GSTIN values are quoted with embedded single quotes
                    // doubled, so O'X becomes 'O''X'.
                    if (lstDBt.Where(a => a.ID == iVoucherType).Count() > 0)
                    {
                        if (!string.IsNullOrEmpty(sCustomerId))
                        {
                            if (bSubLedger)
                                sCustFilterQry = sCustFilterQry + " and subledgertag.iTag" + 50 + "=" + sCustomerId;
                            else
                                sCustFilterQry = sCustFilterQry + " and tCore_Data_" + iCompRegGST + ".iCode =" + sCustomerId;
                        }
                        if (!string.IsNullOrEmpty(sProductId))
                        {
                            sCustFilterQry = sCustFilterQry + " and vmCore_Product.iMasterId = " + sProductId;
                        }
                        if (!string.IsNullOrEmpty(sHSNSACCode))
                        {
                            sCustFilterQry = sCustFilterQry + " and vmCore_Product.HSNSAC = '" + sHSNSACCode.Replace("'", "''") + "'";
                        }
                    }
                    else
                    {
                        // All other vouchers match the customer id against iBookNo instead of
                        // iCode.
                        if (!string.IsNullOrEmpty(sCustomerId))
                        {
                            if (bSubLedger)
                                sCustFilterQry = sCustFilterQry + " and subledgertag.iTag" + 50 + "=" + sCustomerId;
                            else
                                sCustFilterQry = sCustFilterQry + " and tCore_Data_" + iCompRegGST + ".iBookNo =" + sCustomerId;
                        }
                        // Credit type vouchers take no product or HSN condition. If the caller
                        // asked for either, the whole section is skipped rather than returning
                        // unfiltered rows.
                        if (lstCRt.Where(a => a.ID == iVoucherType).Count() == 0)
                        {
                            if (!string.IsNullOrEmpty(sProductId))
                            {
                                sCustFilterQry = sCustFilterQry + " and vmCore_Product.iMasterId = " + sProductId;
                            }
                            if (!string.IsNullOrEmpty(sHSNSACCode))
                            {
                                sCustFilterQry = sCustFilterQry + " and vmCore_Product.HSNSAC = '" + sHSNSACCode.Replace("'", "''") + "'";
                            }
                        }
                        else if (!string.IsNullOrEmpty(sProductId) || !string.IsNullOrEmpty(sHSNSACCode.Trim()))
                        {
                            continue;
                        }
                    }
                    // The GSTIN filter applies to every voucher type through the bookac alias.
                    if (!string.IsNullOrEmpty(sGSTIN))
                    {
                        sCustFilterQry = sCustFilterQry + " and bookac.GSTIN='" + sGSTIN.Replace("'", "''") + "'";
                    }

                    // Business type filtering runs only for sections with a mapped code, which
                    // among the sections kept above is B2B.
                    if (iBusinessType > -1)
                    {
                        // Source of the business type: 0 reads it from the voucher header and 1
                        // from the account. Header mode falls back to account mode when the
                        // voucher has no BusinessTypes header field.
                        int iBusinessTypeFrom = _BLPref.GetBusinessTypeFrom(iCompId, iVoucherType, ref dberrorMessage);
                        if (iBusinessTypeFrom == 0)
                        {
                            if (!_BLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "BusinessTypes", 1, ref dberrorMessage))
                                iBusinessTypeFrom = 1;
                        }
                        if (iBusinessTypeFrom == 0)
                        {
                            // In header mode the condition is added only when the voucher type
                            // belongs to more than one section in lstSDOrg, so a voucher type used
                            // by B2B alone takes all its rows. In account mode, B2B always gives "
                            // and ISNULL(bookac.BusinessTypes, 0) = 0".
                            if (lstSDOrg.Where(a => a.iVoucherType == lstSD[i].iVoucherType).Count() > 1)
                                sWhereCondition = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType + " ";
                        }
                        else if (iBusinessTypeFrom == 1)
                        {
                            sWhereCondition = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType;
                        }
                        // Adds the section name as a literal BusinessType column. Validation later
                        // keeps only B2B and IMP rows by this value.
                        sDataColumns = sDataColumns + ",'" + sSectionName + "' as BusinessType";
                    }

                    // Inward sections get bill and bill-of-entry columns. Every data column that
                    // reads a header field is also added to sDataColumnsGroupBy so the grouped
                    // query stays consistent.
                    if (sReturnName == "Inward")
                    {
                        if (sSectionName == "B2B")
                        {
                            // ValidPlaceofSupply is 1 only when both the chosen header state and
                            // the state TIN are positive. The header state is GSTINState when
                            // GSTIN validation is on, otherwise PlaceofSupply. Rows with 0 fail
                            // validation later.
                            if (bValidateGSTIN)
                                sDataColumns += " ,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            else
                                sDataColumns += " ,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            // B2B has no bill of entry, so constant columns are supplied with
                            // their valid flags set to 1. IsIGST is 0 with ValidIsIGST 1, so the
                            // later ValidIsIGST check passes.
                            sDataColumns += " ,'' BillofEntryNo,1 ValidBillofEntryNo";
                            sDataColumns += " ,'' BillofEntryDate";
                            sDataColumns += " ,CAST(ISNULL(0, 0) as decimal(20,2)) BillofEntryVal,1 ValidBillofEntryVal";
                            sDataColumns += " ,0 IsIGST,1 ValidIsIGST";
                        }
                        // Credit and debit note sections get their bill columns later, directly
                        // from header fields.
                        if (sSectionName != "CN-Purchase" && sSectionName != "DN-Purchase")
                        {
                            List<GSTFieldsMapping> lstBillFlds = lstGSTFM.ToList();
                            if (lstBillFlds != null && lstBillFlds.Count() > 0)
                            {
                                if (lstBillFlds.Where(a => a.sFieldName == "BillNo").Count() > 0)
                                {
                                    // The first mapping row for BillNo supplies the header column.
                                    // When it is found, rows are restricted to the bills in
                                    // sDNAVoucherNos, and ValidBillNo is 1 only for a non-empty
                                    // bill number. A BillNo mapping with no column yields
                                    // ValidBillNo 0, which rejects the voucher during validation.
                                    string sBillNoColumn = lstBillFlds.Where(a => a.sFieldName == "BillNo").ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sBillNoColumn))
                                    {
                                        sDataColumns = sDataColumns + " ,ISNULL(theader." + sBillNoColumn + ", '') BillNo,CASE WHEN(ISNULL(theader." + sBillNoColumn + ", '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                                        sDataColumnsGroupBy = sDataColumnsGroupBy + " ,theader." + sBillNoColumn;
                                        sWhereCondition = sWhereCondition + " and (theader." + sBillNoColumn + " in (" + sDNAVoucherNos + "))";
                                    }
                                    else
                                        sDataColumns += " ,'' BillNo,0 ValidBillNo";
                                }
                                else
                                    sDataColumns += " ,'' BillNo,0 ValidBillNo";

                                // Style 105 formats the converted date as dd-mm-yyyy. A missing
                                // BillDate mapping yields an empty BillDate and does not reject
                                // the row.
                                if (lstBillFlds.Where(a => a.sFieldName == "BillDate").Count() > 0)
                                {
                                    string sBillDateColumn = lstBillFlds.Where(a => a.sFieldName == "BillDate").ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sBillDateColumn))
                                    {
                                        sDataColumns = sDataColumns + " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sBillDateColumn + "), 105)) BillDate";
                                        sDataColumnsGroupBy = sDataColumnsGroupBy + " ,theader." + sBillDateColumn;
                                    }
                                    else
                                        sDataColumns += " ,'' BillDate";
                                }
                                else
                                    sDataColumns += " ,'' BillDate";
                            }
                            else
                            {
                                sDataColumns += " ,'' BillNo,1 ValidBillNo";
                                sDataColumns += " ,'' BillDate";
                            }
                        }
                        // IMP sections read the header IsIGST flag, and ValidIsIGST is 1 only when
                        // that flag is 1. Bill of entry number, date and value come from their
                        // mapped columns. The number and value are valid only when non-empty or
                        // positive, and a missing mapping gives a valid flag of 0.
                        if (sSectionName == "IMP")
                        {
                            sDataColumns += " ,1 ValidPlaceofSupply,ISNULL(theader.IsIGST, 0) IsIGST,CASE WHEN(ISNULL(theader.IsIGST, 0) = 1) THEN 1 ELSE 0 END as ValidIsIGST ";
                            sDataColumnsGroupBy += " ,theader.IsIGST";
                            if (lstGSTFM.Where(a => a.sFieldName == "BillofEntryNo").Count() > 0)
                            {
                                string sBENoColumn = lstGSTFM.Where(a => a.sFieldName == "BillofEntryNo").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBENoColumn))
                                {
                                    sDataColumns = sDataColumns + " ,ISNULL(theader." + sBENoColumn + ", '') BillofEntryNo, CASE WHEN(ISNULL(theader." + sBENoColumn + ", '') <> '') THEN 1 ELSE 0 END as ValidBillofEntryNo ";
                                    sDataColumnsGroupBy = sDataColumnsGroupBy + " ,theader." + sBENoColumn;
                                }
                                else
                                    sDataColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                            }
                            else
                                sDataColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";

                            if (lstGSTFM.Where(a => a.sFieldName == "BillofEntryDate").Count() > 0)
                            {
                                string sBEDateColumn = lstGSTFM.Where(a => a.sFieldName == "BillofEntryDate").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBEDateColumn))
                                {
                                    sDataColumns = sDataColumns + " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sBEDateColumn + "), 105)) BillofEntryDate";
                                    sDataColumnsGroupBy = sDataColumnsGroupBy + " ,theader." + sBEDateColumn;
                                }
                                else
                                    sDataColumns += " ,'' BillofEntryDate";
                            }
                            else
                                sDataColumns += " ,'' BillofEntryDate";

                            if (lstGSTFM.Where(a => a.sFieldName == "BillofEntryVal").Count() > 0)
                            {
                                string sBEValColumn = lstGSTFM.Where(a => a.sFieldName == "BillofEntryVal").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBEValColumn))
                                {
                                    sDataColumns = sDataColumns + " ,CAST(ISNULL(theader." + sBEValColumn + ", 0) as decimal(20,2)) BillofEntryVal,CASE WHEN(ISNULL(theader." + sBEValColumn + ", 0) > 0) THEN 1 ELSE 0 END as ValidBillofEntryVal ";
                                    sDataColumnsGroupBy = sDataColumnsGroupBy + " ,theader." + sBEValColumn;
                                }
                                else
                                    sDataColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                            }
                            else
                                sDataColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                        }
                    }
                    else if (sSectionName == "Reverse Charge (UR Dealer)")
                    {
                        // Reverse charge sections read BillNo and BillDate straight from the
                        // header; style 103 gives dd/mm/yyyy.
                        sDataColumns += " ,ISNULL(theader.BillNo, '') BillNo,CASE WHEN(ISNULL(theader.BillNo, '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                        sDataColumnsGroupBy += " ,theader.BillNo";
                        sDataColumns += " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 103)) BillDate";
                        sDataColumnsGroupBy += " ,theader.BillDate";
                    }

                    // Reduces the mapping to one row per field name, then keeps only the tax and
                    // value fields listed below. If none remain, the whole call returns null.
                    lstGSTFM = lstGSTFM.GroupBy(a => a.sFieldName).Select(g => g.First()).ToList();
                    List<string> lstFlds = new List<string>
                    {
                        "crt",
                        "camt",
                        "srt",
                        "samt",
                        "irt",
                        "iamt",
                        "csrt",
                        "csamt",
                        "txval",
                        "roundoff",
                        "OtherCharges",
                        "Discount",
                        "CesNonAdVal",
                        "StateCes",
                        "StateCesNonAdvlAmt"
                    };
                    lstGSTFM = lstGSTFM.Where(a => lstFlds.Contains(a.sFieldName)).ToList();
                    if (lstGSTFM.Count <= 0)
                    {
                        return null;
                    }

                    // Carries everything the data layer needs for one section; this path passes
                    // bReturnsOnline as false.
                    GSTInvoiceReturns oInvReturns = new GSTInvoiceReturns();
                    oInvReturns.iMultiEntityMasterId = iMultiEntityMasterId;
                    oInvReturns.sMultiEntityGroupMasterIds = sMultiEntityGroupMasterIds;
                    oInvReturns.iVoucherType = iVoucherType;
                    oInvReturns.sBusinessType = sSectionName;
                    oInvReturns.sStartEndDate = sSEDates;
                    oInvReturns.Filter = Filter;
                    oInvReturns.VoucherMapping = lstGSTFM;
                    oInvReturns.sDataColumns = sDataColumns;
                    oInvReturns.sDataColumnsGroupBy = sDataColumnsGroupBy;
                    oInvReturns.sWhereCondition = sWhereCondition;
                    oInvReturns.bReturnsOnline = false;
                    oInvReturns.bSubLedger = bSubLedger;
                    oInvReturns.iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery;
                    oInvReturns.iAggregateTurnover = iAggregateTurnover;
                    oInvReturns.bRecoClosedCompany = bRecoClosedCompany;

                    // Purchase B2B rows are appended to lstB2Binvs and accumulate across loop
                    // passes.
                    if (sReturnName == "Inward" && sSectionName == "B2B")
                    {
                        List<B2BIMPRCMInvoices> lstPurInvs = _BLReturnsDB.GetR2PurchaseInvoices(iCompId, _Preferences, oInvReturns, ref dberrorMessage);
                        if (lstPurInvs != null && lstPurInvs.Count > 0)
                            lstB2Binvs = lstB2Binvs.Concat(lstPurInvs).ToList();
                    }
                    if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                    {
                        // Note sections have no BillNo column yet. One is added from the header
                        // when the voucher has a BillNo field, otherwise as an empty literal, and
                        // ValidBillNo is 1 either way. BillDate is handled the same way.
                        if (string.IsNullOrWhiteSpace(oInvReturns.sDataColumns) || !oInvReturns.sDataColumns.Contains("BillNo,"))
                        {
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "BillNo", 1, ref dberrorMessage))
                            {
                                oInvReturns.sDataColumns = oInvReturns.sDataColumns + " ,ISNULL(theader.BillNo, '') BillNo,1 ValidBillNo";
                                oInvReturns.sDataColumnsGroupBy = oInvReturns.sDataColumnsGroupBy + " ,theader.BillNo";
                            }
                            else
                                oInvReturns.sDataColumns = oInvReturns.sDataColumns + " ,'' BillNo,1 ValidBillNo";
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "BillDate", 1, ref dberrorMessage))
                            {
                                oInvReturns.sDataColumns = oInvReturns.sDataColumns + " ,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 105)) BillDate";
                                oInvReturns.sDataColumnsGroupBy = oInvReturns.sDataColumnsGroupBy + " ,theader.BillDate";
                            }
                            else
                                oInvReturns.sDataColumns = oInvReturns.sDataColumns + " ,'' BillDate";
                        }
                        // Rows from both note sections accumulate in one list. After validation
                        // they are split by NoteType, not by section.
                        List<CDNRCDNURInvoices> lstNotes = _BLReturnsDB.GetR2CDNRInvoices(iCompId, _Preferences, oInvReturns, ref dberrorMessage);
                        if (lstNotes != null && lstNotes.Count > 0)
                            lstNoteInvs = lstNoteInvs.Concat(lstNotes).ToList();
                    }
                }

                // If no section returned any invoice or note rows, the call ends with null.
                if (lstB2Binvs.Count <= 0 && lstNoteInvs.Count <= 0)
                {
                    return null;
                }

                List<B2BIMPRCMInvoices> lstValidIMPsez = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstB2BValid = new List<B2BIMPRCMInvoices>();
                List<CDNRCDNURInvoices> lstCDNRValid = new List<CDNRCDNURInvoices>();
                // The flag is true, so the HSN block below runs for every row.
                bool bValidateHSN = true;

                if (lstB2Binvs != null && lstB2Binvs.Count > 0)
                {
                    // Only rows labelled B2B or IMP are validated; all other rows are dropped
                    // here.
                    List<B2BIMPRCMInvoices> lstB2BInvoices = lstB2Binvs.Where(a => a.BusinessType == "B2B" || a.BusinessType == "IMP").ToList();
                    if (lstB2BInvoices.Count > 0)
                    {
                        // Rows of one voucher, keyed by InvNo plus VName, are checked once. The
                        // previous-key test skips adjacent repeats. A repeat that is not adjacent
                        // re-checks the same rows and reaches the same verdict.
                        string sPrevVoucherNo = "";
                        string sPrevVName = "";
                        for (int iInv = 0; iInv < lstB2BInvoices.Count; iInv++)
                        {
                            string sVoucherNo = lstB2BInvoices[iInv].InvNo;
                            string sVName = lstB2BInvoices[iInv].VName;
                            if (sPrevVoucherNo == sVoucherNo && sPrevVName == sVName)
                                continue;

                            // Starts from the voucher number check. Every later test can only turn
                            // bValid false, never back to true.
                            bool bValid = _BEntities.IsValidVoucherNo(sVoucherNo);
                            List<B2BIMPRCMInvoices> lstInvRows = lstB2BInvoices.Where(a => a.InvNo == sVoucherNo && a.VName == sVName).ToList();
                            // The invoice value compared with zero below is the sum over all rows
                            // of the voucher, not the value of a single row.
                            double dInvValue = lstInvRows.Sum(a => a.InvValue);
                            foreach (B2BIMPRCMInvoices oRow in lstInvRows)
                            {
                                // A voucher whose rows together carry both CGST and IGST is
                                // rejected at once.
                                if (lstInvRows.Sum(a => a.CGST) > 0 && lstInvRows.Sum(a => a.IGST) > 0)
                                {
                                    bValid = false;
                                    break;
                                }
                                // Non-GST rows skip the customer type, GSTIN and taxpayer type
                                // checks. GSTIN validity is not required for taxpayer type 9 or
                                // for reverse charge rows. B2B rows with ValidGSTIN 1 must also
                                // pass IsValidGSTIN on the GSTIN text itself.
                                if (oRow.ProdCategory != "Non-GST")
                                {
                                    if (oRow.ValidCustomerType == 0)
                                        bValid = false;
                                    if (oRow.TypeofTaxpayers != 9 && oRow.ProdCategory != "Reverse Charge")
                                    {
                                        if (oRow.ValidGSTIN == 0)
                                            bValid = false;
                                        if (oRow.ValidGSTIN == 1 && oRow.BusinessType == "B2B" && !_BEntities.IsValidGSTIN(oRow.GSTIN))
                                            bValid = false;
                                    }
                                    if (oRow.ValidTypeofTaxpayers == 0)
                                        bValid = false;
                                }
                                // Taxable categories need a positive invoice total. Exempted,
                                // Non-GST and Nil rows may have a zero or negative total.
                                if (oRow.ProdCategory != "Exempted" && oRow.ProdCategory != "Non-GST" && oRow.ProdCategory != "Nil" && dInvValue <= 0)
                                    bValid = false;
                                // A row fails when GSTIN validation is off, its state is not
                                // positive, it is not IMP, and its taxpayer type is not 10.
                                if (oRow.ValidateGSTIN == 0 && oRow.iState <= 0 && oRow.BusinessType != "IMP" && oRow.TypeofTaxpayers != 10)
                                    bValid = false;
                                if (oRow.ValidPlaceofSupply == 0)
                                    bValid = false;
                                if (oRow.ValidRate == 0)
                                    bValid = false;
                                // Also rejects any single row that mixes CGST/SGST with IGST.
                                if (oRow.CGST + oRow.SGST > 0 && oRow.IGST > 0)
                                    bValid = false;
                                if (oRow.ProdCategory != "Exempted" && oRow.ProdCategory != "Non-GST" && oRow.ProdCategory != "Nil" && oRow.ValidProduct == 0)
                                    bValid = false;
                                // ValidBillNo 0 comes from a BillNo mapping without a column, so
                                // such vouchers never pass.
                                if ((oRow.BusinessType == "B2B" || oRow.BusinessType == "IMP") && oRow.ValidBillNo == 0)
                                    bValid = false;
                                if (oRow.ValidIsIGST == 0)
                                    bValid = false;
                                // HSN must be 2 to 8 digits with no special characters. Services
                                // (ProdType "Y" or "Service") must start with "99" and goods must
                                // not. For example, "998314" passes for a service and "8471" for
                                // goods, while "9983" fails for goods.
                                if (bValidateHSN || !string.IsNullOrWhiteSpace(oRow.HSN.Trim()))
                                {
                                    if (!(!string.IsNullOrEmpty(oRow.HSN) && !string.IsNullOrWhiteSpace(oRow.HSN) && _BLGen.GetSpecialCharIndexforHSNSAC(oRow.HSN) <= -1 && oRow.HSN.All(char.IsDigit) && oRow.HSN.Length <= 8) || oRow.HSN.Length < 2)
                                        bValid = false;
                                    else if (oRow.ProdType == "Y" || oRow.ProdType == "Service")
                                    {
                                        if (!oRow.HSN.Trim().StartsWith("99"))
                                            bValid = false;
                                    }
                                    else if (oRow.HSN.Trim().StartsWith("99"))
                                        bValid = false;
                                }
                                // Goods need FUnits, and Units may not be empty when FUnits is
                                // set.
                                if (oRow.ProdType != "Y" && oRow.ProdType != "Service" && string.IsNullOrEmpty(oRow.FUnits.Trim()))
                                    bValid = false;
                                if (string.IsNullOrEmpty(oRow.Units.Trim()) && !string.IsNullOrEmpty(oRow.FUnits.Trim()))
                                    bValid = false;
                                // Rows with AccountType 2 pass only as Normal services whose
                                // TypeofPurchase is "Taxable Supply(T4)".
                                if (oRow.AccountType == 2)
                                {
                                    if (!(oRow.ProdType == "Service" && oRow.ProdCategory == "Normal") || oRow.TypeofPurchase != "Taxable Supply(T4)")
                                        bValid = false;
                                }
                                // Stops at the first failing row, since one failure already
                                // rejects the voucher.
                                if (!bValid)
                                    break;
                            }
                            // A rejection sets iStatus 0 on every row of the voucher, so a voucher
                            // is kept or dropped as a whole.
                            if (!bValid)
                            {
                                foreach (B2BIMPRCMInvoices oInv in lstInvRows)
                                    oInv.iStatus = 0;
                            }
                            sPrevVoucherNo = sVoucherNo;
                            sPrevVName = sVName;
                        }
                        // Kept rows are those whose iStatus is not 0; this loop only ever sets 0.
                        lstB2BValid = lstB2BInvoices.Where(a => a.iStatus != 0).ToList();
                    }
                }

                if (lstNoteInvs != null && lstNoteInvs.Count > 0)
                {
                    // Notes are validated the same way, per InvNo plus VName, with a smaller rule
                    // set.
                    List<CDNRCDNURInvoices> lstCDNR = lstNoteInvs.Where(a => a.BusinessType == "B2B" || a.BusinessType == "IMP").ToList();
                    if (lstCDNR.Count > 0)
                    {
                        string sPrevVoucherNo = "";
                        string sPrevVName = "";
                        for (int iNote = 0; iNote < lstCDNR.Count; iNote++)
                        {
                            string sVoucherNo = lstCDNR[iNote].InvNo;
                            string sVName = lstCDNR[iNote].VName;
                            if (sPrevVoucherNo == sVoucherNo && sPrevVName == sVName)
                                continue;

                            bool bValid = _BEntities.IsValidVoucherNo(sVoucherNo);
                            List<CDNRCDNURInvoices> lstNoteRows = lstCDNR.Where(a => a.InvNo == sVoucherNo && a.VName == sVName).ToList();
                            double dNoteValue = lstNoteRows.Sum(a => a.InvValue);
                            foreach (CDNRCDNURInvoices oRow in lstNoteRows)
                            {
                                // Differences from invoices: place of supply is not checked for
                                // IMP notes, and the note total must be positive for every
                                // category.
                                if (lstNoteRows.Sum(a => a.CGST) > 0 && lstNoteRows.Sum(a => a.IGST) > 0)
                                {
                                    bValid = false;
                                    break;
                                }
                                if (oRow.ProdCategory != "Non-GST" && oRow.TypeofTaxpayers != 9 && oRow.ProdCategory != "Reverse Charge")
                                {
                                    if (oRow.ValidGSTIN == 0)
                                        bValid = false;
                                    if (oRow.ValidGSTIN == 1 && oRow.BusinessType == "B2B" && !_BEntities.IsValidGSTIN(oRow.GSTIN))
                                        bValid = false;
                                }
                                if (oRow.ValidPlaceofSupply == 0 && oRow.BusinessType != "IMP")
                                    bValid = false;
                                if (oRow.ValidRate == 0)
                                    bValid = false;
                                if (oRow.CGST + oRow.SGST > 0 && oRow.IGST > 0)
                                    bValid = false;
                                if (dNoteValue <= 0)
                                    bValid = false;
                                // HSN and unit checks run only for note rows that name a Product,
                                // so account-only note rows skip them.
                                if (!string.IsNullOrEmpty(oRow.Product))
                                {
                                    if (bValidateHSN || !string.IsNullOrWhiteSpace(oRow.HSN.Trim()))
                                    {
                                        if (!(!string.IsNullOrEmpty(oRow.HSN) && !string.IsNullOrWhiteSpace(oRow.HSN) && _BLGen.GetSpecialCharIndexforHSNSAC(oRow.HSN) <= -1 && oRow.HSN.All(char.IsDigit) && oRow.HSN.Length <= 8) || oRow.HSN.Length < 2)
                                            bValid = false;
                                        else if (oRow.ProdType == "Y" || oRow.ProdType == "Service")
                                        {
                                            if (!oRow.HSN.Trim().StartsWith("99"))
                                                bValid = false;
                                        }
                                        else if (oRow.HSN.Trim().StartsWith("99"))
                                            bValid = false;
                                    }
                                    if (oRow.ProdType != "Y" && oRow.ProdType != "Service" && string.IsNullOrEmpty(oRow.FUnits.Trim()))
                                        bValid = false;
                                    if (string.IsNullOrEmpty(oRow.Units.Trim()) && !string.IsNullOrEmpty(oRow.FUnits.Trim()))
                                        bValid = false;
                                }
                                if (!bValid)
                                    break;
                            }
                            if (!bValid)
                            {
                                foreach (CDNRCDNURInvoices oNote in lstNoteRows)
                                    oNote.iStatus = 0;
                            }
                            sPrevVoucherNo = sVoucherNo;
                            sPrevVName = sVName;
                        }
                        lstCDNRValid = lstCDNR.Where(a => a.iStatus != 0).ToList();
                    }
                }

                List<GSTR2Report> lstB2BReport = new List<GSTR2Report>();
                List<GSTR2Report> lstCNReport = new List<GSTR2Report>();
                List<GSTR2Report> lstDNReport = new List<GSTR2Report>();

                // Zero-rate normalisation. A row with taxable value 1000, rate 0 and InvValue 1180
                // gets InvValue 1000. A row with both taxable value and rate 0 copies InvValue
                // into TaxableValue.
                if (lstB2BValid.Count > 0)
                {
                    foreach (B2BIMPRCMInvoices oInv in lstB2BValid)
                    {
                        if (oInv.TaxableValue > 0 && oInv.Rate == 0)
                            oInv.InvValue = oInv.TaxableValue;
                        else if (oInv.TaxableValue == 0 && oInv.Rate == 0)
                            oInv.TaxableValue = oInv.InvValue;
                    }
                    List<B2BIMPRCMInvoices> lstB2B = lstB2BValid.Where(a => a.BusinessType == "B2B").ToList();
                    // IMP rows that carry a GSTIN are relabelled B2B and merged with the B2B rows.
                    // This list is also used below to relabel notes with matching GSTINs.
                    lstValidIMPsez = lstB2BValid.Where(a => a.BusinessType == "IMP" && !string.IsNullOrEmpty(a.GSTIN)).ToList();
                    lstValidIMPsez.ForEach(a => a.BusinessType = "B2B");
                    lstB2B = lstB2B.Concat(lstValidIMPsez).ToList();
                    if (lstB2B.Count > 0)
                    {
                        // InvValue is recomputed per voucher as taxable value plus CGST, SGST and
                        // IGST over all its rows, before Nil/Exempted/Non-GST rows are removed.
                        // For example, a row of 1000 + 90 + 90 plus an exempt row of 500 gives
                        // 1680. That total stays on the remaining taxable row.
                        List<B2BIMPRCMInvoices> lstInvTotals = lstB2B.GroupBy(a => new { a.InvNo, a.VName })
                            .Select(g => new B2BIMPRCMInvoices { InvNo = g.Key.InvNo, VName = g.Key.VName, InvValue = g.Sum(x => x.TaxableValue + x.CGST + x.SGST + x.IGST) }).ToList();
                        foreach (B2BIMPRCMInvoices item in lstInvTotals)
                        {
                            foreach (B2BIMPRCMInvoices oInv in lstB2B.Where(a => a.InvNo == item.InvNo && a.VName == item.VName).ToList())
                                oInv.InvValue = item.InvValue;
                        }
                        // Nil, Exempted and Non-GST rows count toward InvValue but produce no
                        // report lines.
                        List<B2BIMPRCMInvoices> lstNilExempt = lstB2B.Where(a => a.ProdCategory == "Nil" || a.ProdCategory == "Exempted" || a.ProdCategory == "Non-GST").ToList();
                        lstB2B = lstB2B.Except(lstNilExempt).ToList();
                        // Groups rows by vendor, voucher, bill and rate, summing taxable value and
                        // taxes. InvValue is identical within a voucher after the reset, so having
                        // it in the key does not split groups.
                        List<B2BIMPRCMInvoices> lstB2BRates = lstB2B.GroupBy(a => new { a.GSTIN, a.CustomerVendor, a.InvNo, a.VName, a.BillNo, a.BillDate, a.Rate, a.InvValue })
                            .Select(g => new B2BIMPRCMInvoices
                            {
                                GSTIN = g.Key.GSTIN,
                                CustomerVendor = g.Key.CustomerVendor,
                                InvNo = g.Key.InvNo,
                                VName = g.Key.VName,
                                BillNo = g.Key.BillNo,
                                BillDate = g.Key.BillDate,
                                Rate = g.Key.Rate,
                                InvValue = g.Key.InvValue,
                                TaxableValue = g.Sum(x => x.TaxableValue),
                                IGST = g.Sum(x => x.IGST),
                                CGST = g.Sum(x => x.CGST),
                                SGST = g.Sum(x => x.SGST)
                            }).ToList();
                        // Converts the double amounts to decimal for the report type.
                        lstB2BReport = lstB2BRates.Select(a => new GSTR2Report
                        {
                            GSTIN = a.GSTIN,
                            CustomerVendor = a.CustomerVendor,
                            InvNo = a.InvNo,
                            VName = a.VName,
                            BillNo = a.BillNo,
                            BillDate = a.BillDate,
                            Rate = Convert.ToDecimal(a.Rate),
                            InvValue = Convert.ToDecimal(a.InvValue),
                            TaxableValue = Convert.ToDecimal(a.TaxableValue),
                            IGST = Convert.ToDecimal(a.IGST),
                            CGST = Convert.ToDecimal(a.CGST),
                            SGST = Convert.ToDecimal(a.SGST)
                        }).ToList();
                    }
                }

                if (lstCDNRValid.Count > 0)
                {
                    foreach (CDNRCDNURInvoices oNote in lstCDNRValid)
                    {
                        if (oNote.TaxableValue > 0 && oNote.Rate == 0)
                            oNote.InvValue = oNote.TaxableValue;
                        else if (oNote.TaxableValue == 0 && oNote.Rate == 0)
                            oNote.TaxableValue = oNote.InvValue;
                    }
                    // Notes are split by NoteType "C" and "D" and each list is summarised
                    // separately.
                    List<CDNRCDNURInvoices> lstCN = lstCDNRValid.Where(a => a.NoteType == "C").ToList();
                    List<CDNRCDNURInvoices> lstDN = lstCDNRValid.Where(a => a.NoteType == "D").ToList();
                    // Notes whose GSTIN matches a relabelled IMP invoice are relabelled B2B as
                    // well.
                    lstCN.Where(a => lstValidIMPsez.Any(b => b.GSTIN == a.GSTIN)).ToList().ForEach(a => a.BusinessType = "B2B");
                    lstDN.Where(a => lstValidIMPsez.Any(b => b.GSTIN == a.GSTIN)).ToList().ForEach(a => a.BusinessType = "B2B");
                    lstCN.ForEach(a => a.InvValue = Math.Round(a.InvValue, 2));
                    lstDN.ForEach(a => a.InvValue = Math.Round(a.InvValue, 2));
                    if (lstCN.Count > 0)
                        lstCNReport = GetNoteReportLines(lstCN);
                    if (lstDN.Count > 0)
                        lstDNReport = GetNoteReportLines(lstDN);
                }

                // b2b is always assigned, possibly as an empty list. cn and dn are assigned only
                // when at least one line has a non-zero taxable value, and zero-taxable lines are
                // left out of them.
                oDNADetails.b2b = GetRegroupedReport(lstB2BReport);
                if (lstCNReport.Where(a => a.TaxableValue != 0).Count() > 0)
                {
                    oDNADetails.cn = GetRegroupedReport(lstCNReport.Where(a => a.TaxableValue != 0).ToList());
                }
                if (lstDNReport.Where(a => a.TaxableValue != 0).Count() > 0)
                {
                    oDNADetails.dn = GetRegroupedReport(lstDNReport.Where(a => a.TaxableValue != 0).ToList());
                }
            }
            catch (Exception Ex)
            {
                // Any exception is logged with the method name and message. The partly filled
                // oDNADetails is then returned instead of null.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2AW GetNotAvailableDatafromFY : " + Ex.Message);
            }
            return oDNADetails;
        }

        /// <summary>
        /// Applies the B2B totalling and grouping to one note type. InvValue is recomputed per
        /// InvNo plus VName from taxable value and the three taxes, Nil/Exempted/Non-GST rows are
        /// removed afterwards, and one line is produced per vendor, note, bill and rate. Empty
        /// input gives an empty list.
        /// </summary>
        private static List<GSTR2Report> GetNoteReportLines(List<CDNRCDNURInvoices> lstNotes)
        {
            List<CDNRCDNURInvoices> lstNoteTotals = lstNotes.GroupBy(a => new { a.InvNo, a.VName })
                .Select(g => new CDNRCDNURInvoices { InvNo = g.Key.InvNo, VName = g.Key.VName, InvValue = g.Sum(x => x.TaxableValue + x.CGST + x.SGST + x.IGST) }).ToList();
            foreach (CDNRCDNURInvoices item in lstNoteTotals)
            {
                // Writes the recomputed total onto the caller's note objects, replacing any
                // earlier InvValue including a rounded one.
                foreach (CDNRCDNURInvoices oNote in lstNotes.Where(a => a.InvNo == item.InvNo && a.VName == item.VName).ToList())
                    oNote.InvValue = item.InvValue;
            }
            // Removed only after totalling, so these rows still count toward InvValue.
            List<CDNRCDNURInvoices> lstNilExempt = lstNotes.Where(a => a.ProdCategory == "Nil" || a.ProdCategory == "Exempted" || a.ProdCategory == "Non-GST").ToList();
            lstNotes = lstNotes.Except(lstNilExempt).ToList();
            List<CDNRCDNURInvoices> lstNoteRates = lstNotes.GroupBy(a => new { a.GSTIN, a.CustomerVendor, a.InvNo, a.VName, a.BillNo, a.BillDate, a.Rate, a.InvValue })
                .Select(g => new CDNRCDNURInvoices
                {
                    GSTIN = g.Key.GSTIN,
                    CustomerVendor = g.Key.CustomerVendor,
                    InvNo = g.Key.InvNo,
                    VName = g.Key.VName,
                    BillNo = g.Key.BillNo,
                    BillDate = g.Key.BillDate,
                    Rate = g.Key.Rate,
                    InvValue = g.Key.InvValue,
                    TaxableValue = g.Sum(x => x.TaxableValue),
                    IGST = g.Sum(x => x.IGST),
                    CGST = g.Sum(x => x.CGST),
                    SGST = g.Sum(x => x.SGST)
                }).ToList();
            return lstNoteRates.Select(a => new GSTR2Report
            {
                GSTIN = a.GSTIN,
                CustomerVendor = a.CustomerVendor,
                InvNo = a.InvNo,
                VName = a.VName,
                BillNo = a.BillNo,
                BillDate = a.BillDate,
                Rate = Convert.ToDecimal(a.Rate),
                InvValue = Convert.ToDecimal(a.InvValue),
                TaxableValue = Convert.ToDecimal(a.TaxableValue),
                IGST = Convert.ToDecimal(a.IGST),
                CGST = Convert.ToDecimal(a.CGST),
                SGST = Convert.ToDecimal(a.SGST)
            }).ToList();
        }

        /// <summary>
        /// Collapses lines that share GSTIN, vendor, voucher, bill and rate into one line, summing
        /// taxable value and taxes. It keeps the first InvValue, which is the same across a
        /// voucher. Amounts pass through double and back to decimal. Empty input returns an empty
        /// list.
        /// </summary>
        private static List<GSTR2Report> GetRegroupedReport(List<GSTR2Report> lstReport)
        {
            List<B2BIMPRCMInvoices> lstGrouped = lstReport.GroupBy(a => new { a.GSTIN, a.CustomerVendor, a.InvNo, a.VName, a.BillNo, a.BillDate, a.Rate })
                .Select(g => new B2BIMPRCMInvoices
                {
                    GSTIN = g.Key.GSTIN,
                    CustomerVendor = g.Key.CustomerVendor,
                    InvNo = g.Key.InvNo,
                    VName = g.Key.VName,
                    BillNo = g.Key.BillNo,
                    BillDate = g.Key.BillDate,
                    Rate = Convert.ToDouble(g.Key.Rate),
                    InvValue = Convert.ToDouble(g.First().InvValue),
                    TaxableValue = Convert.ToDouble(g.Sum(x => x.TaxableValue)),
                    IGST = Convert.ToDouble(g.Sum(x => x.IGST)),
                    CGST = Convert.ToDouble(g.Sum(x => x.CGST)),
                    SGST = Convert.ToDouble(g.Sum(x => x.SGST))
                }).ToList();
            return lstGrouped.Select(a => new GSTR2Report
            {
                GSTIN = a.GSTIN,
                CustomerVendor = a.CustomerVendor,
                InvNo = a.InvNo,
                VName = a.VName,
                BillNo = a.BillNo,
                BillDate = a.BillDate,
                Rate = Convert.ToDecimal(a.Rate),
                InvValue = Convert.ToDecimal(a.InvValue),
                TaxableValue = Convert.ToDecimal(a.TaxableValue),
                IGST = Convert.ToDecimal(a.IGST),
                CGST = Convert.ToDecimal(a.CGST),
                SGST = Convert.ToDecimal(a.SGST)
            }).ToList();
        }
    }
}

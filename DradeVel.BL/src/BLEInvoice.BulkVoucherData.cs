/*
 * Builds and runs one SQL query that lists a voucher type's vouchers for the bulk e-invoice
 * screen, with one row per voucher holding customer, IRN, transaction, supply, export,
 * business-type and e-way bill columns and a summed taxable value. GetBulkVoucherData first asks
 * _BLGen which optional header fields exist for the voucher type, then lets those flags decide
 * which column expressions and joins go into the query. An inner query yields rows at body level.
 * An outer query groups them by every column except TaxableValue, which it sums. The table is read
 * through _BLReg.GetData, and failures are logged to Focus8GSTBL.log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Get E-Invoice vouchers data
        /// </summary>
        /// <param name="iCompanyId">Current company Id</param>
        /// <param name="bSubLedger">DataBase is Regular/SubLedger</param>
        /// <param name="objPref">Tax Settings Data</param>
        /// <param name="sVoucherName">Voucher Name</param>
        /// <param name="iVType">Voucher Screen Type</param>
        /// <param name="iVoucherType">Voucher Type Id</param>
        /// <param name="iStartDate">Start Date of Period</param>
        /// <param name="iEndDate">End Date of Period</param>
        /// <param name="iCustomer">Customer Id</param>
        /// <param name="iTag">Tag Id</param>
        /// <param name="sTagMasterIds">Tag Item Id's</param>
        /// <param name="iVMCount">Voucher Modules Count</param>
        /// <param name="strError">References - Error</param>
        /// <returns></returns>
        public DataTable GetBulkVoucherData(int iCompanyId, bool bSubLedger, GSTPreferences objPref, string sVoucherName, int iVType, int iVoucherType, long iStartDate, long iEndDate, int iCustomer, int iTag, string sTagMasterIds, int iVMCount, Boolean bVouBusinessType, string SupplyType, ref string strError)
        {
            // sQry is passed by ref to every helper call, and after a failed GetData it holds the
            // error text. dt starts empty, so an early return hands back an empty table rather
            // than null.
            string sQry = string.Empty; DataTable dt = new DataTable();
            // Return contract: an empty table when a required field is missing, null with strError
            // set when the query or any step fails, otherwise the result table.
            try
            {
                // iYearId is the suffix of every year-scoped table and view name used in the query
                // below.
                string sVouschrQry = string.Empty; bool IRNExist = true, EWaybExist = true, EWaybGenDt = true, isItemView = false, IsTransactionType = true, IsSupplyOrTxnType = false; bool IsExport = false; bool IsBusinessType = false; int iYearId = GetiYearID.iYearID;
                bool isOtherChrgs = false;
                // Screen types 5 and 6 use item view, which keeps each body line apart and takes
                // its amount from data.mAmount2. Every other type works at voucher level.
                if (iVType == 5 || iVType == 6)
                {
                    isItemView = true;
                }
                // IRNNumber is required. Without it the method logs and stops with an empty table,
                // and no query is built.
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "IRNNumber", 1, ref sQry) == false)
                {
                    IRNExist = false;
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] IRN Number field not created");
                    return dt;
                }
                // TransactionType is required in the same way as IRNNumber.
                if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "TransactionType", 1, ref sQry) == false)
                {
                    IsTransactionType = false;
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] Transaction Type field not created");
                    return dt;
                }
                // E-way bill fields are only probed outside item view, because item view always
                // emits blank e-way bill columns.
                if (isItemView == false)
                {
                    // A missing e-way bill field is only logged and does not stop the method. Its
                    // flag makes the query emit blank e-way bill columns instead.
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "EWaybillNo", 1, ref sQry) == false)
                    {
                        EWaybExist = false;
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] E-Way bill No field not created");
                    }
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "EWBGenDt", 1, ref sQry) == false)
                    {
                        EWaybGenDt = false;
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] EWB GenDt field not created");
                    }
                }
                // Item view and screen type 3 read the supply type from SupplyNoteType. The other
                // screens take it from SupplyType and the export and business-type fields.
                if (isItemView || iVType == 3)
                {
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "SupplyNoteType", 1, ref sQry) == true)
                    {
                        IsSupplyOrTxnType = true;
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] Supply Note Type field not created");
                    }
                }
                else
                {
                    // A null SupplyType throws here, and the catch block then returns null. Any
                    // value containing "EXP" triggers the ex_tp probe.
                    if (SupplyType.Contains("EXP"))
                    {
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "ex_tp", 1, ref sQry) == true)
                        {
                            IsExport = true;
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] Export Type field not created");
                        }
                    }
                    // The BusinessTypes header field is only probed when the caller asks for
                    // voucher-level business types.
                    if (bVouBusinessType)
                    {
                        if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref sQry) == true)
                        {
                            IsBusinessType = true;
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : [" + sVoucherName + "] Voucher Business Types field not created");
                        }
                    }
                }
                // sGroupByColumns collects each non-aggregated column added below. It is only
                // appended to the inner GROUP BY, which exists outside item view.
                var sbBulkQuery = new StringBuilder();
                var sGroupByColumns = string.Empty;
                // The outer select names each alias the inner select must produce. Every branch
                // below therefore appends an expression for each alias, even if that is just a
                // constant.
                sbBulkQuery.AppendFormat("SELECT VType,VoucherNo,VoucherDate,VoucherName,VoucherType,CustomerName,CustomerGSTIN,HeaderId,Suspended,TypeofTaxpayers,AckNo,AckDt,IRNNumber,EINVCancelDt,", new object[0]);
                sbBulkQuery.AppendFormat("EINVReason,TransactionType,iSupplyType,SupplyType,ExportMap,ExportType,BusinessType,EWBNumber,EWBDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,CAST(ISNULL(SUM(TaxableValue), 0) as decimal(20,2)) TaxableValue", new object[0]);
                sbBulkQuery.AppendFormat(" FROM (", new object[0]);
                // DISTINCT drops inner rows that the joins repeat with identical values before the
                // outer SUM adds them. The screen type is embedded as the constant VType column.
                sbBulkQuery.AppendFormat("SELECT DISTINCT {0} as VType,v.VoucherNo,VoucherDate,VoucherName,v.VoucherType,ISNULL(bookac.sName, '') CustomerName,ISNULL(BuyerGstin, '') CustomerGSTIN,header.iHeaderId HeaderId,ISNULL(header.bSuspended, 0) Suspended,", (object)iVType);
                sbBulkQuery.AppendFormat("ISNULL(bookac.TypeofTaxpayers, 0) TypeofTaxpayers,", new object[0]);
                // In item view the inner query has no GROUP BY, so TaxableValue stays a per-row
                // expression rather than an aggregate.
                if (isItemView)
                {
                    sbBulkQuery.AppendFormat("data.iBodyId BodyId,", new object[0]);
                    // When the voucher has the OtherCharges body field, body lines whose
                    // OtherCharges is non-zero contribute 0. This expression relies on the tbody
                    // join added further down only when isOtherChrgs is true.
                    if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "OtherCharges", 0, ref sQry) == true)
                    {
                        isOtherChrgs = true;
                        sbBulkQuery.AppendFormat("CASE WHEN (ISNULL(tbody.OtherCharges,0) = 0) THEN ISNULL(CAST(ABS(data.mAmount2) as decimal(20, 2)),0) ELSE CAST(0 as decimal(20, 2)) END as TaxableValue", new object[0]);
                    }
                    else
                    {
                        sbBulkQuery.AppendFormat("ISNULL(CAST(ABS(data.mAmount2) as decimal(20, 2)),0) TaxableValue", new object[0]);
                    }
                }
                else
                {
                    // Outside item view, BodyId is the constant 0, and TaxableValue is an
                    // aggregate over the body rows grouped by data.iBodyId.
                    sbBulkQuery.AppendFormat("0 BodyId,", new object[0]);
                    // isDiscountInThem becomes true only when the Discount mapping has iHBSFM
                    // equal to 4. In that case the fallback below does not subtract
                    // ItemDiscountCalcValue.
                    bool isDiscountInThem = false; List<EInvoiceMapping> row;
                    string sAdd = "AND (sd.sEInvoiceColumn = 'Discount')";
                    row = GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sAdd, ref sQry);
                    if (row.Count > 0)
                    {
                        if (row.Where(x => x.sEInvoiceColumn == "Discount" && x.iHBSFM == 4).Count() > 0)
                        {
                            isDiscountInThem = true;
                        }
                    }
                    // With bReportTransCurrency set, amounts are taken as stored. Otherwise each
                    // expression is multiplied by mCurrency.fExchangeRate, with 1 used when there
                    // is no currency row.
                    if (objPref.bReportTransCurrency)
                    {
                        if (_BLGen.CheckEInvViewFlds(iVoucherType, "ItemTotAmtCalcValue", ref sQry) == true)
                        {
                            if (isDiscountInThem == false)
                            {
                                if (_BLGen.CheckEInvViewFlds(iVoucherType, "ItemDiscountCalcValue", ref sQry) == true)
                                {
                                    // The computed item total is used when its sum is positive,
                                    // and otherwise quantity times price minus discount. Example:
                                    // ItemTotAmtCalcValue sums to 0, quantity 2 at price 50 gives
                                    // 100, and a discount of 10 leaves TaxableValue 90.00.
                                    sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST((ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) - ISNULL(SUM(ABS(ItemDiscountCalcValue)), 0)) as decimal(20,2)) END as TaxableValue");
                                }
                                else
                                {
                                    sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST(ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) END as TaxableValue");
                                }
                            }
                            else
                                sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST(ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) END as TaxableValue");
                        }
                        else
                            sbBulkQuery.Append("CAST(ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) TaxableValue");
                    }
                    else
                    {
                        if (_BLGen.CheckEInvViewFlds(iVoucherType, "ItemTotAmtCalcValue", ref sQry) == true)
                        {
                            if (isDiscountInThem == false)
                            {
                                if (_BLGen.CheckEInvViewFlds(iVoucherType, "ItemDiscountCalcValue", ref sQry) == true)
                                {
                                    // Same choice as the unconverted branch, with the rate
                                    // applied. Example: a total of 100 and a rate of 2 give
                                    // 200.00. A missing currency row gives ISNULL(...,1), so the
                                    // result is 100.00.
                                    sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST(ISNULL(mCurrency.fExchangeRate, 1) * (ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) - ISNULL(SUM(ABS(ItemDiscountCalcValue)), 0)) as decimal(20,2)) END as TaxableValue");
                                }
                                else
                                {
                                    sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) END as TaxableValue");
                                }
                            }
                            else
                                sbBulkQuery.Append("CASE WHEN (SUM(ItemTotAmtCalcValue) > 0) THEN CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemTotAmtCalcValue)), 0) as decimal(20,2)) ELSE CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) END as TaxableValue");
                        }
                        else
                            sbBulkQuery.Append("CAST(ISNULL(mCurrency.fExchangeRate, 1) * ISNULL(SUM(ABS(ItemQty * ItemUnitPrice)), 0) as decimal(20,2)) TaxableValue");
                        // fExchangeRate appears outside the SUM, so it must be grouped. This
                        // leaves one inner row per distinct rate.
                        sGroupByColumns = sGroupByColumns + ",mCurrency.fExchangeRate";
                    }
                }
                if (IRNExist == true)
                {
                    // Header e-invoice fields fall back to empty strings, or 0 for EINVReason, so
                    // vouchers not yet submitted still appear.
                    sbBulkQuery.Append(",ISNULL(theader.AckNo, '') AckNo,ISNULL(theader.AckDt, '') AckDt,ISNULL(theader.IRNNumber, '') IRNNumber,ISNULL(theader.EINVCancelDt, '') EINVCancelDt,ISNULL(theader.EINVReason, 0) EINVReason");
                    // sGroupByColumns gathers every non-aggregated theader or bookac column that is
                    // added to the inner select. Each column appended there must also be appended
                    // here, or the grouped (non-item) query will not run.
                    sGroupByColumns = sGroupByColumns + ",theader.AckNo,theader.AckDt,theader.IRNNumber,theader.EINVCancelDt,theader.EINVReason";
                }
                else
                {
                    sbBulkQuery.Append(",'' AckNo,'' AckDt,'' IRNNumber,'' EINVCancelDt,0 EINVReason");
                }
                if (IsTransactionType == true)
                {
                    // TransactionType is read from the header table and added to the grouping for
                    // the same reason as the IRN columns.
                    sbBulkQuery.Append(",ISNULL(theader.TransactionType, 0) TransactionType");
                    sGroupByColumns = sGroupByColumns + ",theader.TransactionType";
                }
                else
                {
                    sbBulkQuery.Append(",0 TransactionType");
                }
                // ExportMap, ExportType and BusinessType are constants here because these screens
                // take the supply type only from SupplyNoteType.
                if (isItemView || iVType == 3)
                {
                    if (IsSupplyOrTxnType == true)
                    {
                        // SupplyNoteType values 1 to 8 map to labels, and anything else gives an
                        // empty SupplyType. Example: a value of 4 yields 'EXPWP'. A null becomes
                        // 0, which gives ''.
                        sbBulkQuery.AppendFormat(",ISNULL(theader.SupplyNoteType,0) iSupplyType,CASE WHEN (ISNULL(theader.SupplyNoteType,0) = 1) THEN 'B2B' WHEN (ISNULL(theader.SupplyNoteType,0) = 2) THEN 'B2CS' WHEN (ISNULL(theader.SupplyNoteType,0) = 3) THEN 'B2CL' WHEN (ISNULL(theader.SupplyNoteType,0) = 4) THEN 'EXPWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 5) THEN 'EXPWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 6) THEN 'SEZWP' WHEN (ISNULL(theader.SupplyNoteType,0) = 7) THEN 'SEZWOP' WHEN (ISNULL(theader.SupplyNoteType,0) = 8) THEN 'DEXP' ELSE '' END as SupplyType", new object[0]);
                        sGroupByColumns = sGroupByColumns + ",theader.SupplyNoteType";
                    }
                    else
                    {
                        sbBulkQuery.Append(",0 iSupplyType,'' SupplyType");
                    }
                    sbBulkQuery.Append(",0 ExportMap,0 ExportType,'' BusinessType");
                }
                else
                {
                    // The fixed labels apply only when iVMCount is 1 and SupplyType matches
                    // exactly. Any other combination falls through to the 'BTMM' branch.
                    if (iVMCount == 1 && SupplyType == "B2B")
                    {
                        sbBulkQuery.Append(",0 iSupplyType,'B2B' SupplyType");
                        sbBulkQuery.Append(",0 ExportMap,0 ExportType,'' BusinessType");
                    }
                    else if (iVMCount == 1 && SupplyType == "B2C")
                    {
                        sbBulkQuery.Append(",0 iSupplyType,'B2C' SupplyType");
                        sbBulkQuery.Append(",0 ExportMap,0 ExportType,'' BusinessType");
                    }
                    else if (iVMCount == 1 && SupplyType == "EXP")
                    {
                        if (IsExport == true)
                        {
                            // A null ex_tp counts as 0 and so maps to 'EXPWP'. Values 1 to 4 map
                            // to the other export labels, and the rest map to ''.
                            sbBulkQuery.Append(",ISNULL(theader.ex_tp, 0) iSupplyType,CASE WHEN (ISNULL(theader.ex_tp,0) = 0) THEN 'EXPWP' WHEN (theader.ex_tp = 1) THEN 'EXPWOP' WHEN (theader.ex_tp = 2) THEN 'SEZWP' WHEN (theader.ex_tp = 3) THEN 'SEZWOP' WHEN(theader.ex_tp = 4) THEN 'DEXP' ELSE '' END as SupplyType");
                            sGroupByColumns = sGroupByColumns + ",theader.ex_tp";
                        }
                        else
                        {
                            sbBulkQuery.Append(",0 iSupplyType,'' SupplyType");
                        }
                        // ExportMap is 1 for this export case whether or not the ex_tp field
                        // exists.
                        sbBulkQuery.Append(",1 ExportMap,0 ExportType,'' BusinessType");
                    }
                    else
                    {
                        // The mixed branch always reports SupplyType 'BTMM'. It carries the raw
                        // ex_tp as ExportType and derives BusinessType per voucher.
                        sbBulkQuery.Append(",0 iSupplyType,'BTMM' SupplyType");
                        if (SupplyType.Contains("EXP"))
                        {
                            if (IsExport == true)
                            {
                                sbBulkQuery.Append(",1 ExportMap,ISNULL(theader.ex_tp, 0) ExportType");
                                sGroupByColumns = sGroupByColumns + ",theader.ex_tp";
                            }
                            else
                                sbBulkQuery.Append(",0 ExportMap,0 ExportType");
                        }
                        else
                            sbBulkQuery.Append(",0 ExportMap,0 ExportType");
                        // BusinessType comes from the voucher header only when requested and
                        // present. Otherwise it comes from the account or sub-ledger record. In
                        // both cases 0 to 3 map to B2B, B2C, EXP and IMP.
                        if (bVouBusinessType == true && IsBusinessType == true)
                        {
                            sbBulkQuery.AppendFormat(",CASE WHEN (ISNULL(theader.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(theader.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType", new object[0]);
                            sGroupByColumns = sGroupByColumns + ",theader.BusinessTypes";
                        }
                        else
                        {
                            sbBulkQuery.AppendFormat(",CASE WHEN (ISNULL(bookac.BusinessTypes, 0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes, 0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes, 0) = 2) THEN 'EXP' WHEN (ISNULL(bookac.BusinessTypes, 0) = 3) THEN 'IMP' ELSE '' END as BusinessType", new object[0]);
                            sGroupByColumns = sGroupByColumns + ",bookac.BusinessTypes";
                        }
                    }
                }
                if (isItemView)
                {
                    sbBulkQuery.Append(",'' EWBNumber,0 EWBDistance,'' EWBGenDt,'' EWBValiduptoDt,'' EWBCancelDt");
                }
                else
                {
                    // ApproxKM is emitted as EWBDistance together with the e-way bill number, and
                    // both are added to the grouping.
                    if (EWaybExist == true)
                    {
                        sbBulkQuery.Append(",ISNULL(theader.EWaybillNo, '') EWBNumber,ISNULL(theader.ApproxKM,0) as EWBDistance");
                        // The e-way bill date columns depend on their own field check, so a
                        // voucher type can expose the number without the dates.
                        if (EWaybGenDt == true)
                        {
                            sbBulkQuery.Append(",ISNULL(theader.EWBGenDt, '') as EWBGenDt, ISNULL(theader.EWBValiduptoDt, '') as EWBValiduptoDt, ISNULL(theader.EWBCancelDt, '') as EWBCancelDt");
                            sGroupByColumns = sGroupByColumns + ",theader.EWBGenDt,theader.EWBValiduptoDt,theader.EWBCancelDt";
                        }
                        else
                        {
                            sbBulkQuery.Append(",'' EWBGenDt,'' EWBValiduptoDt,'' EWBCancelDt");
                        }
                        sGroupByColumns = sGroupByColumns + ",theader.EWaybillNo,theader.ApproxKM";
                    }
                    else
                    {
                        sbBulkQuery.Append(",'' EWBNumber,0 EWBDistance,'' EWBGenDt,'' EWBValiduptoDt,'' EWBCancelDt");
                    }
                }
                // The view and the table names are built from the voucher type and the year id.
                // Both values are integers, so only digits are formatted into the SQL.
                sbBulkQuery.AppendFormat(" FROM vGST_EInvoice{0}_{1} v", (object)iVoucherType, (object)iYearId);
                sbBulkQuery.AppendFormat(" JOIN tCore_Header_{0} header ON (header.iVoucherType = v.VoucherType AND header.sVoucherNo = v.VoucherNo)", (object)iYearId);
                sbBulkQuery.AppendFormat(" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", (object)iYearId);
                // Sub-ledger databases resolve the customer through the body tag column iTag50 to
                // vmCore_SubLedger with left joins. Regular databases use an inner join from
                // data.iBookNo to vmCore_Account.
                if (bSubLedger == true)
                {
                    sbBulkQuery.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", (object)iYearId);
                    sbBulkQuery.AppendFormat(" LEFT JOIN vmCore_SubLedger bookac ON bookac.iMasterId = subledgertag.iTag{1} ", (object)iYearId, (object)50);
                }
                else
                {
                    sbBulkQuery.AppendFormat(" JOIN vmCore_Account bookac ON bookac.iMasterId = data.iBookNo", (object)iYearId);
                }
                // This join exists only when the OtherCharges CASE above was emitted, so the two
                // must stay paired.
                if (isOtherChrgs == true)
                {
                    sbBulkQuery.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody ON tbody.iBodyId = data.iBodyId", (object)iVoucherType, (object)iYearId);
                }
                // Left joins keep vouchers that have no extra header row or currency row. Their
                // columns then fall back to the ISNULL defaults above.
                sbBulkQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = header.iHeaderId", (object)iVoucherType, (object)iYearId);
                sbBulkQuery.AppendFormat(" LEFT JOIN tCore_Data_FX_{0} mCurrency ON mCurrency.iBodyId = data.iBodyId", (object)iYearId);
                // BETWEEN includes both ends of the period, and the numeric dates are compared
                // directly with v.iDate.
                sbBulkQuery.AppendFormat(" WHERE (v.iDate BETWEEN {0} AND {1})", (object)iStartDate, (object)iEndDate);
                // ISNULL lets rows with no matched bookac record pass this iTreeId filter.
                sbBulkQuery.AppendFormat(" AND ISNULL(bookac.iTreeId, 0) = 0", new object[0]);
                sbBulkQuery.AppendFormat(" AND (data.iType = 0)", (object)iYearId);
                sbBulkQuery.AppendFormat(" AND header.iAuth = 1 ", (object)iYearId);
                // sTagMasterIds is split on commas, and only all-digit entries are kept. Example:
                // " 12, ab,7 ," becomes "12,7". If no entry survives, the filter becomes IN (0).
                if (string.IsNullOrEmpty(sTagMasterIds) == false)
                {
                    string sTagIds = string.Join(",", sTagMasterIds.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0 && x.All(char.IsDigit)));
                    sbBulkQuery.Append(" and data.iFaTag IN (" + (sTagIds.Length > 0 ? sTagIds : "0") + ") ");
                }
                // A customer id of 0 or less means no customer filter. Sub-ledger mode compares
                // against the sub-ledger master, and regular mode compares against the book
                // account.
                if (iCustomer > 0)
                {
                    if (bSubLedger == true)
                    {
                        sbBulkQuery.AppendFormat(" AND bookac.iMasterId = {0} ", (object)iCustomer);
                    }
                    else
                        sbBulkQuery.AppendFormat(" AND data.iBookNo = {0}", (object)iCustomer);
                }
                // Grouping by data.iBodyId keeps one inner row per body line. The outer GROUP BY
                // then sums those rows into one voucher row.
                if (isItemView == false)
                {
                    sbBulkQuery.AppendFormat(" GROUP BY v.VoucherNo,VoucherDate,VoucherName,v.VoucherType,bookac.sName,BuyerGstin,header.iHeaderId,header.bSuspended,bookac.TypeofTaxpayers,data.iBodyId", new object[0]);
                    sbBulkQuery.AppendFormat("{0}", (object)sGroupByColumns);
                }
                // The outer grouping lists every column except TaxableValue, which is summed. This
                // collapses body rows and item-view lines into one row per voucher.
                sbBulkQuery.AppendFormat(")a GROUP BY VType,VoucherNo,VoucherDate,VoucherName,VoucherType,CustomerName,CustomerGSTIN,HeaderId,Suspended,TypeofTaxpayers,", new object[0]);
                sbBulkQuery.AppendFormat("AckNo,AckDt,IRNNumber,EINVCancelDt,EINVReason,TransactionType,iSupplyType,SupplyType,ExportMap,ExportType,BusinessType,EWBNumber,EWBDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt", new object[0]);
                sVouschrQry = sbBulkQuery.ToString();

                // GetData returns null on failure and leaves the error in sQry. In that case the
                // method copies the error to strError and returns null.
                DataSet ds = _BLReg.GetData(sVouschrQry, ref sQry, iCompanyId);
                if (ds != null)
                {
                    // Only the first table of the returned DataSet is used.
                    dt = ds.Tables[0];
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : Query Error : " + sQry);
                    strError = sQry;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null SupplyType, is logged with its message and
                // returned through strError, and the method returns null.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now + " [BLEInvoice] GetBulkVoucherData : " + ex.Message);
                strError = ex.Message;
                return null;
            }

            return dt;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.Extensions;
using Focus.Common.DataStructs;
using System.Windows.Input;
using FControls;
using System.Collections.Generic;
using Focus.Transactions.DataStructs;
using Focus.Common;
using Focus.Conn;
using System.Data;
using System.Linq;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs.PrintDataStructs;
using Focus.Printing.UI;
using Focus.Common.Extensions.DataStructs;
using System.Threading.Tasks;
using Focus.Masters.DataStructs;
using Focus.Company.DataStructs;
using Focus.Export.ExportData;
using Microsoft.Win32;
using Focus.Transactions.UI.Controllers;
using System.Windows.Input.StylusPlugIns;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Joins the bin names with commas and no trailing comma. For example, A, B and C give
        /// "A,B,C". An empty array gives an empty string.
        /// </summary>
        string FormBinsString(BinsQuantity[] objBins)
        {
            string sBins = string.Empty;
            for (int i = 0; i < objBins.Length; i++)
            {
                sBins += objBins[i].BinName;
                if (i != objBins.Length - 1)
                { sBins += ","; }
            }
            return sBins;
        }
        /// <summary>
        /// Builds the bill summary joined by ";". Entries with no reference show "On Account" for
        /// type 1 or "New Reference" for type 0, but "New Reference" appears only once. Other
        /// reference-less entries are skipped.
        /// </summary>
        string FormBillwiseString(BillAdjustment[] arrBillAdjustment)
        {
            if (arrBillAdjustment == null || arrBillAdjustment.Length == 0)
            { return string.Empty; }

            string sBill = string.Empty;
            bool isFound = false;
            for (int i = 0; i < arrBillAdjustment.Length; i++)
            {
                if (arrBillAdjustment[i].sReference == string.Empty)
                {
                    if (arrBillAdjustment[i].iRefType == 1)
                    { sBill += "On Account"; }
                    else if (arrBillAdjustment[i].iRefType == 0 && !isFound)
                    {
                        sBill += "New Reference";
                        isFound = true;
                    }
                    else { continue; }
                }
                else { sBill += arrBillAdjustment[i].sReference; }
                // The separator test uses the array position, so a skipped or final entry can
                // still leave a stray or missing ";". For example, references X, a second New
                // Reference and Y give "X;Y" only when the skipped entry falls in the middle.
                if (i != arrBillAdjustment.Length - 1)
                { sBill += ";"; }
            }
            return sBill;
        }
        /// <summary>
        /// Clears link-driven column values, link entries and release data for rows whose linked
        /// column filters on iFieldId. A row index of zero or more handles that single row. A
        /// negative index walks rows 0 up to, but not including, the last edit row index. Nothing
        /// runs while loading.
        /// </summary>
        void CheckForLinkValueChanges(int iFieldId, int iRowIndex, byte iLinkField)
        {
            // Get ids
            int iStart = iRowIndex >= 0 ? iRowIndex : 0;
            int iEnd = iRowIndex >= 0 ? iRowIndex + 1 : grdBody.GetLastEditRowIndex();
            int iTempStart = iStart;

            if (!m_bLoading && m_lstLinkColumns.Count > 0)
            {
                for (int i = 0; i < m_lstLinkColumns.Count; i++)
                {
                    FieldProperties objFP = m_lstLinkColumns[i].Tag as FieldProperties;
                    // A column is processed when its field has filter criteria, or when iLinkField
                    // matches the top byte of MasterLink. For example, a MasterLink of 0x05000010
                    // with iLinkField 5 matches.
                    if (!(objFP != null && objFP.FilterCriteria != null || iLinkField > 0 && (objFP.MasterLink & 0xFF000000) >> 24 == iLinkField))
                    { continue; }

                    // Only columns whose filter points at the changed field are cleared.
                    if (objFP.FilterCriteria.Where(iFilter => iFilter.TargetId == iFieldId).ToArray().Length <= 0)
                    { continue; }

                    // Go only to passed index, if it is specific row or from beginning to last edit row
                    iStart = iTempStart;

                    for (; iStart < iEnd; iStart++)
                    {
                        // Clear column values
                        grdBody.SetCellText(iStart, m_lstLinkColumns[i].ID, string.Empty, true);

                        // Clear links
                        for (int j = 0; j < m_lstLinks.Count; j++)
                        {
                            if (m_lstLinks[j].ID != iStart)
                            { continue; }

                            List<DataLink> lstLinks = (m_lstLinks[j].Tag as DataLink[]).ToList();
                            for (int k = 0; k < lstLinks.Count; k++)
                            {
                                if (lstLinks[k].LinkId == (objFP.Tag as LinkDefinition).LinkId)
                                {
                                    // The index is decremented after RemoveAt so the element that
                                    // slides into slot k is still checked.
                                    lstLinks.RemoveAt(k--);
                                }
                            }
                            // A row with no links left loses its entry completely. Otherwise its
                            // reduced array is stored back. Either way only the first entry for
                            // the row is handled.
                            if (lstLinks.Count == 0)
                            {
                                m_lstLinks.RemoveAt(j);
                                break;
                            }
                            else
                            {
                                m_lstLinks[j].Tag = lstLinks.ToArray();
                                break;
                            }
                        }

                        // Clear Where used qty
                        if (m_iMaxReleaseCol > 0)
                        {
                            for (int j = 0; j < m_lstRelease.Count; j++)
                            {
                                if (m_lstRelease[j].ID != iStart)
                                { continue; }
                                m_lstRelease.RemoveAt(j);
                                grdBody.SetCellText(iStart, (int)m_iMaxReleaseCol, 0, true);
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only when the master actually changed, outside loading, and when a bill-wise column
        /// exists. For Cash, Bank and Aggregator accounts the row is queued for the bill popup,
        /// with no duplicates. For any other account type, the row's bill data and bill cell are
        /// cleared and the row is taken out of the popup queue.
        /// </summary>
        void InvalidateBillwise(bool bMasterChanged, AccountTypes objAccType, int iRowIndex)
        {
            if (bMasterChanged && !m_bLoading && m_iBillwiseCol > 0)
            {
                if (objAccType == AccountTypes.Cash || objAccType == AccountTypes.Bank || objAccType == AccountTypes.Aggregator)
                {
                    if (m_lstOpenBillPop.Where(p => p == iRowIndex).ToArray().Length == 0)
                    { m_lstOpenBillPop.Add(iRowIndex); }
                }
                else
                {
                    int iIndex = m_lstBillwiseData.FindIndex(p => p.ID == iRowIndex);
                    if (iIndex >= 0)
                    {
                        m_lstBillwiseData.RemoveAt(iIndex);
                        grdBody.SetCellText(iRowIndex, (int)m_iBillwiseCol, string.Empty, true);
                    }
                    iIndex = m_lstOpenBillPop.FindIndex(p => p == iRowIndex);
                    if (iIndex >= 0)
                    { m_lstOpenBillPop.RemoveAt(iIndex); }
                }
            }
        }
        /// <summary>
        /// Compares the row rate with the item's internal cost for its batch, or batch 0 when the
        /// row has none. If the rate is below cost, a warning is shown, the rate is raised to the
        /// cost, and the method returns true.
        /// </summary>
        bool CheckItemBelowCost(int iProd, long iTransactionId, int iRowIndex)
        {
            IdNamePair[] objBatches = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
            long lBatchId = 0;
            if (objBatches.Length > 0)
            { lBatchId = (objBatches[0].Tag as BatchData).BatchId; }

            decimal dRate = ((StockData)Connection.CallServeRequest(ServiceType.Master, new object[] {
                TransMethods.GetStockInfo, iProd, dtDate.Date, true, GetTagValue(iRowIndex, GlobalPref.Pref.InvTag), GetTagValue(iRowIndex, GlobalPref.Pref.FATag), 
                iTransactionId, (decimal)0.0, lBatchId}).ReturnData).Internal;
            // The cost is converted into the row's currency. With no currency column, the header
            // exchange rate is used, skipped when it is zero so there is no divide by zero. With a
            // currency column, the row's own rate is used when one is stored. For example, a cost
            // of 500 at a rate of 50 becomes 10.
            if (m_iCurrencyCol < 0)
            {
                if (m_dExchangeRate != 0)
                { dRate /= m_dExchangeRate; }
            }
            else
            {
                IdNamePair[] arrPairs = m_lstCurrencyExchange.Where(p => p.ID == iRowIndex).ToArray();
                if (arrPairs.Length > 0)
                { dRate /= Convert.ToDecimal(arrPairs[0].Tag); }
            }
            // The cost is scaled by the row's unit conversion factor. For example, a cost of 10
            // with a factor of 12 becomes 120 for that unit.
            if (m_iUnitCol > 0)
            {
                IdNamePair[] arrPairs = m_lstUnitConversion.Where(p => p.ID == iRowIndex).ToArray();
                if (arrPairs.Length > 0)
                { dRate *= Convert.ToDecimal(arrPairs[0].Tag); }
            }
            // The cost is rounded to the rate column's precision before comparing, so an equal
            // rounded rate is not flagged.
            dRate = FConvert.RoundOff(dRate, grdBody.Columns[(int)m_iRateCol].Precision);
            if (Convert.ToDecimal(grdBody[iRowIndex, (int)m_iRateCol]) < dRate)
            {
                FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgRateCantFallBelow"), dRate),
                    "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                grdBody.SetCellText(iRowIndex, (int)m_iRateCol, dRate, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When a cell is left, the server recalculates the row. The returned values table then
        /// refreshes quantities, bills, serial, batch and bin limits, rates and amounts. Any
        /// exception is logged and swallowed, so a failed recalculation leaves the row as it was.
        /// </summary>
        async private void grdBody_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            try
            {

                FGrid grd = (FGrid)Sndr;
                FieldProperties objFP2 = grd.Columns[e.ColumnIndex].Tag as FieldProperties;

                if (GlobalPref.IsNewPos && e.ColumnIndex == m_iBarcodeCol && e.RowIndex >= 0 && (m_iVoucherType == 10001 || m_iVoucherType == 1001))
                {
                    // Do not remove the following if condition or return even if the setid is 0.
                    if (grd.GetValue(e.RowIndex, (int)m_iBarcodeCol) == null && grd.GetValue(e.RowIndex, (int)m_iNameCol) == null)
                        return;

                    // For a row in a set, the set id is written back from the stored set list.
                    if (grd.GetValue(e.RowIndex, (int)m_iSetId) != 0)
                    {
                        var product1 = m_lstSetIds.Where(x => x.ID == e.RowIndex);
                        if (product1.Count() > 0)
                        {
                            var prod = product1.FirstOrDefault();
                            grd.SetValue(e.RowIndex, (int)m_iSetId, Convert.ToInt32(prod.Tag));
                        }
                    }
                }
                else if (e.ReturnValue == false && grd.Rows[e.RowIndex].RowType == FGrid.RowTypes.Data && objFP2 == null || !objFP2.IsBarcode)
                {

                    if (!(bool)GlobalPref.CallServeRequest(new object[] {
                       TransMethods.SetValues, m_bLoading, m_iVoucherType, grd.Columns[e.ColumnIndex].ID, GlobalPref.GetAppBranchId(m_iLevel), GlobalPref.GetAppDepartmentId(m_iLevel),
                       grd.GetValue(e.RowIndex, (int)m_iProdCol), objFP2.IsMaster, objFP2.MasterLink, grd.GetValue(e.RowIndex, e.ColumnIndex),
                       GetTagValue(e.RowIndex, (byte)objFP2.MasterLink), grd.GetValue(e.RowIndex, (int)m_iSForItemCol), grd.GetValue(e.RowIndex, (int)m_iSMasterQty5Col),
                       grd.GetValue(e.RowIndex, (int)m_iQtyCol), grd.GetValue(e.RowIndex, (int)m_iGrossCol), grd.GetValue(e.RowIndex, (int)m_iDiscRateCol),
                       e.ColumnIndex == m_iDiscRateCol || e.ColumnIndex == m_iQtyCol || e.ColumnIndex == m_iAmountCol || e.ColumnIndex == m_iRateCol, objFP2.IsUserField,
                       grd.GetValue(e.RowIndex, objFP2.ID), objFP2.MasterLink, grd.GetValue(e.RowIndex, (int)m_iDiscTypeCol), grd.Rows[e.RowIndex].RowType,
                       Convert.ToInt64(grd.GetValue(e.RowIndex, (int)m_iBarcodeCol)), (short)objFP2.Column.DataType, GlobalPref.Pref.InvTag, GlobalPref.Pref.FATag,
                       objFP2.IsBarcode, grd.GetValue(e.RowIndex, (int)m_iSizeCol), grd.GetValue(e.RowIndex, (int)m_iColourCol), grd.GetValue(e.RowIndex, (int)m_iObjTypeCol),
                       Convert.ToInt64(grd.GetValue(e.RowIndex, (int)m_iHeaderIdCol)), objFP2.FilterCriteria, e.RowIndex, grd.GetValue(e.RowIndex, (int)m_iAccountCol),
                       grd.GetValue(e.RowIndex, (int)m_iReleaseQty), e.ColumnIndex, null, true, grd.GetValue(e.RowIndex, (int)m_iMfgDate) == null || string.IsNullOrEmpty(grd.GetValue(e.RowIndex, (int)m_iMfgDate).ToString()) ? DateTime.Today : dtMfg.Date,
                       grd, m_iRctIssueCol, m_objPooledData, m_objPooledTransData, m_iDueDays, m_objTrans.Header.VoucherNo, m_iQtyDecPrecision, m_iAmtDecimalPrecision, m_iRateDecimalPrecision, m_dExchangeRateDecimalPrecision,
                       GlobalPref.LocationFilter, m_cSum5 == AmountCalculation.Addition ? 1 : -1, chkManageServices.IsChecked ?? false }).ReturnData)
                    {
                        // When the server rejects the values, nothing on the row is updated.
                        return;
                    }

                    // The busy flag is held only around the fetch of the new values table.
                    Connection.IsBusy = true;
                    DataTable dtbl = Connection.GetDataTable(MessageCatalog.TransactionDataTypes.NEW_TRANSACTION_VALUES, Connection.SessionID);
                    Connection.IsBusy = false;
                    if (m_iQtyCol > 0)
                    {
                        // When quantity was the edited column, the row's batch quantities are
                        // synced to the new transaction quantity.
                        if (e.ColumnIndex == (int)m_iQtyCol && Convert.ToBoolean(dtbl.Rows[FixedCatalogue.NewValueParameter.CAPTION_IS_BEING_USED][FixedCatalogue.NewValueParameter.Value]))
                        {
                            m_lstInvBatches.Where(p => p.ID == e.RowIndex).ToList()
                                .ForEach(iB => (iB.Tag as BatchData).Qty = dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_QTY][FixedCatalogue.NewValueParameter.Value].ConvertToDecimal(m_iQtyDecPrecision));
                        }
                    }

                    if (m_bSalesType && !FConvert.IsItInwardVoucher(m_iVoucherType) && !FConvert.IsItTransfer(m_iVoucherType))
                    {
                        bool bEnable = (bool)GlobalPref.CallServeRequest(new object[] { TransMethods.AutoAllocateBillWise, m_objTrans.Header.VoucherType, grd.GetValue(e.RowIndex, (int)m_iVoucherCol) }).ReturnData;
                        bEnable = bEnable && (m_objTrans.Header.VoucherType != (short)VoucherTypes.DebitTransfer && m_objTrans.Header.VoucherType != (short)VoucherTypes.CreditTransfer);
                        if (bEnable)
                        {
                            IdNamePair[] lstB = m_lstBillwiseData.Where(p => p.ID == e.RowIndex).ToArray();
                            BillAdjustment[] arrBillAdjustment = (BillAdjustment[])dtbl.Rows[FixedCatalogue.NewValueParameter.BILL_ADJUSTMENTS][FixedCatalogue.NewValueParameter.Value];
                            if (arrBillAdjustment != null && arrBillAdjustment.Length > 0)
                            {
                                // Only an auto-allocated adjustment of type 3 at the end of the
                                // returned array replaces the row's previous type-3 bill entry.
                                if (arrBillAdjustment[arrBillAdjustment.Length - 1].iRefType == 3)
                                {
                                    if (lstB != null && lstB.Length > 0)
                                    { m_lstBillwiseData.RemoveAt(lstB.IndexOf(p => ((BillAdjustment)p.Tag).iRefType == 3)); }
                                    m_lstBillwiseData.Add(new IdNamePair(e.RowIndex, arrBillAdjustment[arrBillAdjustment.Length - 1].sReference, arrBillAdjustment[arrBillAdjustment.Length - 1]));
                                }
                            }
                        }
                    }

                    if (m_iMaxSNoCol > 0)
                    {
                        // Old entries for the row are retired by setting their ID to -1 rather
                        // than removing them, and a fresh entry is added. The same pattern is used
                        // for batches, bins and link quantities below.
                        m_lstNoRma.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                        int iCount = Convert.ToInt32(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_QTY][FixedCatalogue.NewValueParameter.Value]);
                        if (iCount > 0 && Convert.ToBoolean(grd.GetValue(e.RowIndex, (int)m_iRcmCol)))
                        { m_lstNoRma.Add(new IdNamePair(e.RowIndex, iCount.ToString(), null)); }
                        grd.SetCellText(e.RowIndex, (int)m_iMaxSNoCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_SNO][FixedCatalogue.NewValueParameter.Value], true);
                    }
                    if (m_iMaxBatchCol > 0)
                    {
                        m_lstNoBatches.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                        int iCount = Convert.ToInt32(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_QTY][FixedCatalogue.NewValueParameter.Value]);
                        if (iCount > 0)
                        { m_lstNoBatches.Add(new IdNamePair(e.RowIndex, iCount.ToString(), null)); }
                        m_lstInvBatches.Where(p => p.ID == e.RowIndex).ToList().ForEach(iB => (iB.Tag as BatchData).Qty = Convert.ToDecimal(grd.GetValue(e.RowIndex, (int)m_iQtyCol)));
                        grd.SetCellText(e.RowIndex, (int)m_iMaxBatchCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_BATCH][FixedCatalogue.NewValueParameter.Value], true);
                    }
                    if (m_iMaxBinCol > 0)
                    {
                        m_lstNoBins.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                        m_lstNoBins.Add(new IdNamePair(e.RowIndex, Convert.ToInt32(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_INVENTORY_QTY][FixedCatalogue.NewValueParameter.Value]).ToString(), string.Empty));
                        grd.SetCellText(e.RowIndex, (int)m_iMaxBinCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_BIN][FixedCatalogue.NewValueParameter.Value], true);
                        // Voucher types 16 and 29 take the from-warehouse bins instead of keeping
                        // a per-row warehouse bin count.
                        if (m_iVoucherType != 16 && m_iVoucherType != 29)
                        {
                            m_lstNoWHBins.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                            m_lstNoWHBins.Add(new IdNamePair(e.RowIndex, Convert.ToInt32(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_INVENTORY_QTY][FixedCatalogue.NewValueParameter.Value]).ToString(), string.Empty));
                        }
                        else
                        {
                            grd.SetValue(e.RowIndex, (int)m_iWHBinCol, string.Empty);
                            grd.SetValue(e.RowIndex, (int)m_iFromWHCol, dtbl.Rows[FixedCatalogue.NewValueParameter.FROM_BINS_AND_WH][FixedCatalogue.NewValueParameter.Value]);
                        }
                    }
                    if (m_iMaxWHBinCol > 0)
                    {
                        grd.SetValue(e.RowIndex, (int)m_iWHBinCol, string.Empty);
                        grd.SetCellText(e.RowIndex, (int)m_iMaxWHBinCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_WH_BIN][FixedCatalogue.NewValueParameter.Value], true);
                    }
                    if (m_iMaxWH2BinCol > 0)
                    {
                        grd.SetValue(e.RowIndex, (int)m_iWH2BinCol, string.Empty);
                        grd.SetCellText(e.RowIndex, (int)m_iMaxWH2BinCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_WH2_BIN][FixedCatalogue.NewValueParameter.Value], true);
                    }
                    if (m_iMaxFromWHCol > 0)
                    {
                        m_lstNoBins.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                        m_lstNoBins.Add(new IdNamePair(e.RowIndex, Convert.ToInt32(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_INVENTORY_QTY][FixedCatalogue.NewValueParameter.Value]).ToString(), string.Empty));
                        grd.SetCellText(e.RowIndex, (int)m_iMaxFromWHCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_FROM_WH][FixedCatalogue.NewValueParameter.Value], true);
                    }

                    if (m_iMaxLinkCol > 0)
                    {
                        m_lstMaxQtyForLink.Where(p => p.ID == e.RowIndex).ToList().ForEach(p => p.ID = -1);
                        m_lstMaxQtyForLink.Add(new IdNamePair(e.RowIndex, Convert.ToDecimal(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_INVENTORY_QTY][FixedCatalogue.NewValueParameter.Value]).ToString(GlobalPref.FormatMask(m_iQtyDecPrecision)), string.Empty));
                        grd.SetCellText(e.RowIndex, (int)m_iMaxLinkCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_QTY_FOR_LINK][FixedCatalogue.NewValueParameter.Value], true);
                    }
                    if (m_iMaxReleaseCol > 0)
                    {
                        // Key prompting is turned on only while the reserved quantity is written,
                        // then turned off again.
                        grd.PromptKeyDown(true);
                        string sRsvId = Convert.ToString(dtbl.Rows[FixedCatalogue.NewValueParameter.RESERVED_TIN_QTY][FixedCatalogue.NewValueParameter.CAPTION]);
                        object objReservedQty = dtbl.Rows[FixedCatalogue.NewValueParameter.RESERVED_TIN_QTY][FixedCatalogue.NewValueParameter.Value];
                        grd.SetCellText(e.RowIndex, (int)m_iMaxReleaseCol, objReservedQty, true);
                        grd.PromptKeyDown(false);

                        // At most one reservation is kept per row. The old one is dropped and a
                        // new one is added only when a reservation id came back.
                        for (int iCount = 0; iCount < m_lstReservation.Count; iCount++)
                        {
                            if (m_lstReservation[iCount].ID != e.RowIndex)
                                continue;

                            m_lstReservation.RemoveAt(iCount);
                            break;
                        }
                        if (!string.IsNullOrEmpty(sRsvId))
                        { m_lstReservation.Add(new IdNamePair(e.RowIndex, sRsvId, null)); }
                    }

                    // The edited column itself is never overwritten, so the user's own input
                    // survives the recalculation.
                    if (m_iRateCol > 0 && e.ColumnIndex != m_iRateCol)
                    {
                        grd.SetCellText(e.RowIndex, (int)m_iRateCol, dtbl.Rows[FixedCatalogue.NewValueParameter.RATE][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                    }
                    if (m_iDiscRateCol > 0 && e.ColumnIndex != m_iDiscRateCol)
                    {
                        grd.SetCellText(e.RowIndex, (int)m_iDiscRateCol, dtbl.Rows[FixedCatalogue.NewValueParameter.DISC_RATE][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                    }
                    if (m_iGrossCol > 0 && e.ColumnIndex != m_iGrossCol)
                    {
                        grd.SetCellText(e.RowIndex, (int)m_iGrossCol, dtbl.Rows[FixedCatalogue.NewValueParameter.GROSS_AMOUNT][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                    }

                    grd.SetCellText(e.RowIndex, (int)m_iNetCol, dtbl.Rows[FixedCatalogue.NewValueParameter.NET_AMOUNT][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                    grd.SetCellText(e.RowIndex, (int)m_iVouNarrCol, dtbl.Rows[FixedCatalogue.NewValueParameter.NARRATION_1][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                    grd.SetCellText(e.RowIndex, (int)m_iAmountCol, dtbl.Rows[FixedCatalogue.NewValueParameter.GROSS_AMOUNT][FixedCatalogue.NewValueParameter.Value], m_bFlag);

                    bool bIsNarration = true;
                    // A returned narration id makes the narration column browsable and skips the
                    // pooled-data and master refresh below.
                    if (Convert.ToInt64(dtbl.Rows[FixedCatalogue.NewValueParameter.NARRATION_ID][FixedCatalogue.NewValueParameter.Value]) > 0 && m_iVouNarrCol >= 0)
                    {
                        grd.Columns[(int)m_iVouNarrCol].IsBrowsable = true;
                        bIsNarration = false;
                    }

                    if ((objFP2.MasterLink == MasterLinks.BinToSupplier || objFP2.MasterLink == MasterLinks.BinToSuppLocation || objFP2.MasterLink == MasterLinks.BinFromSupplier) &&
                        m_iMaxFromWHCol > 0)
                    {
                        grd.SetCellText(e.RowIndex, (int)m_iMaxFromWHCol, dtbl.Rows[FixedCatalogue.NewValueParameter.MAX_FROM_WH][FixedCatalogue.NewValueParameter.Value], true);
                    }

                    if (e.ColumnIndex == (int)m_iAccountCol)
                    {
                        if ((objFP2.IsMaster || objFP2.IsUserField) && bIsNarration)
                        {
                            PoolData objPoolTrans = new PoolData(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_POOLED_DATA][FixedCatalogue.NewValueParameter.Value], false);

                            SetTransactionData(objPoolTrans, e.RowIndex);



                            // When an account changes, the account's master details are fetched.
                            // They drive the weight refresh, the tax, the rate and the row
                            // recalculation.
                            DataSet dsMasterDetails = ((DataSet)Connection.CallServeRequest(ServiceType.Master, new object[] { TransMethods.GetMasterDetailsSet, objFP2.MasterLink, grd.GetValue(e.RowIndex, e.ColumnIndex), (long)-1, m_iVoucherType, (int)GlobalPref.Pref.FATag, m_iVoucherType.IsMultiLog() ? m_iLevel : -1, false }).ReturnData);
                            DataTable dtblMaster = dsMasterDetails.Tables[MessageCatalog.MasterTableType.DETAILS];
                            if (dtblMaster != null)
                            {   
                                await RefreshWeightFromLog(e, objFP2.MasterLink);

                                // Tax is zeroed when tax is not editable, or when batch pricing is
                                // used on series -6.
                                if (!m_bTaxEditable || (m_iBatchPriceLevel > 0 && m_objTrans.Header.VchSeriesId == -6))
                                    dtblMaster.Rows[0][(int)MasterFilteredKey.ItemTaxId] = 0;

                                bool masterChange = m_themeControls.Where(p => p.ColumnIndex == e.ColumnIndex).FirstOrDefault() != null;

                                CalculateRow(e.RowIndex, dtblMaster, false, true, masterChange);
                                
                                if (objFP2.MasterLink == MasterLinks.MainProduct || objFP2.MasterLink == MasterLinks.SalesProduct || objFP2.MasterLink == MasterLinks.PurchaseProduct)
                                    grd.SetCellText(e.RowIndex, (int)m_iSNameCol, dtblMaster.Rows[0][(int)MasterFilteredKey.ProductName], true);


                                //Check masters for the tax slabs
                                //Tax Slab Code
                                //Update TaxClassification in Row
                                if (m_taxSlab.Count() > 0)
                                { evaluateMasters(e, dtblMaster); }
                                if (m_iVoucherType == 45 || m_iVoucherType == 47 || m_iVoucherType == 38)
                                {
                                    string inclusiveLabourRate = dtblMaster.Rows[0][(int)MasterFilteredKey.LabourRatePerQty].ToString();
                                    grd.SetCellText(e.RowIndex, (int)m_iLabourRate, inclusiveLabourRate = inclusiveLabourRate == "" ? null : inclusiveLabourRate, true);
                                    m_bDirty = true;
                                }
                                else if (m_bSalesType || m_bPurchType)
                                {
                                    // The master rate replaces the row rate when the master is set
                                    // to auto rate, when the rate is zero or empty, or when batch
                                    // price levels apply.
                                    if (Convert.ToBoolean(dtblMaster.Rows[0][(int)MasterFilteredKey.AutoRate]) || (decimal)grd.GetValue(e.RowIndex, (int)m_iRateCol) == 0 || grd.GetValue(e.RowIndex, (int)m_iRateCol) == null || m_iBatchPriceLevel > 0)
                                    {
                                        grd.SetCellText(e.RowIndex, (int)m_iRateCol, dtblMaster.Rows[0][(int)MasterFilteredKey.Rate], true);

                                    }
                                    if (m_objTrans.Header.LoyaltyFlag == (byte)0 && m_objTrans.Header.CardMasterId == 0)
                                    {
                                        if (m_iMRPFromBatch == (int)GlobalPref.Pref.MRPFromBatch)

                                            grd.SetCellText(e.RowIndex, (int)m_iMrpRateCol, dtblMaster.Rows[0][(int)MasterFilteredKey.Rate], false);
                                        else if (GlobalPref.Pref.MRPFromBatch == (int)MRPFromBatch.PricingMRP)
                                        {
                                            Rate obase1 = (Rate)GlobalPref.CallServeRequest(new object[] { TransMethods.GetBaseRateInformation, (int)grd.GetValue(e.RowIndex, (int)m_iProdCol), (int)grd.GetValue(e.RowIndex, (int)m_iGstRateCol), m_iVoucherType, dtTrans.Date, GetTagValue(e.RowIndex, GlobalPref.Pref.InvTag), GetTagValue(e.RowIndex, GlobalPref.Pref.FATag) }).ReturnData;
                                            grd.SetCellText(e.RowIndex, (int)m_iMrpRateCol, obase1.Value, false);
                                        }
                                    }
                                    else
                                        grd.SetCellText(e.RowIndex, (int)m_iMrpRateCol, dtblMaster.Rows[0][(int)MasterFilteredKey.Rate], false);

                                    m_bDirty = true;
                                }
                                if (dtblMaster.Columns.Contains("BasicRate") && Convert.ToDecimal(dtblMaster.Rows[0][(int)MasterFilteredKey.BasicRate]) != 0)
                                {
                                    grd.SetCellText(e.RowIndex, (int)m_iBasicRateCol, dtblMaster.Rows[0][(int)MasterFilteredKey.BasicRate], false);
                                    m_bDirty = true;
                                }
                                if (dtblMaster.Columns.Contains("ApplicableDate") && dtblMaster.Rows[0][(int)MasterFilteredKey.ApplicableDate] != null)
                                {
                                    grd.SetCellText(e.RowIndex, (int)m_iAppliceableDate, dtblMaster.Rows[0][(int)MasterFilteredKey.ApplicableDate], false);
                                    m_bDirty = true;
                                }

                                // On series -6 without batch pricing, the rate and discount come
                                // from the lowest price level in the row's master rate table. When
                                // the table is empty, the base rate is kept as it is.
                                if (m_objTrans.Header.VchSeriesId == -6 && m_iBatchPriceLevel <= 0)
                                {
                                    Rate objRate = (Rate)GlobalPref.CallServeRequest(new object[] { TransMethods.GetBaseRateInformation, (int)grd.GetValue(e.RowIndex, (int)m_iProdCol), (int)grd.GetValue(e.RowIndex, (int)m_iGstRateCol), m_iVoucherType, dtTrans.Date, GetTagValue(e.RowIndex, GlobalPref.Pref.InvTag), GetTagValue(e.RowIndex, GlobalPref.Pref.FATag) }).ReturnData;
                                    MasterRow[] mr = m_objGrid.CurrentCellMasterRow(e.RowIndex);
                                    Rate[] objRates = mr[0].MasterData.Tables[1].Select().Select(p => new Rate
                                    {
                                        Value = Convert.ToDecimal(p["Rate"]),
                                        Value1 = Convert.ToDecimal(p["DiscRate"]),
                                        DiscPer = Convert.ToDecimal(p["Rate"]),
                                        PriceLevel = Convert.ToInt32(p["PriceLevel"]),
                                        UnitId = Convert.ToInt32(p["UnitId"]),
                                        Get = Convert.ToBoolean(p["AltUnitFlag"]),
                                        Value2 = objRate != null ? objRate.Value : (decimal)0.0,
                                        Value3 = objRate != null ? objRate.Value1 : (decimal)0.0
                                    }).ToArray();
                                    if (objRates.Length > 0)
                                    {
                                        objRate.Value = objRates.Where(p => p.PriceLevel == objRates.Min(r => r.PriceLevel) && !objRate.Get).DefaultIfEmpty(objRate).FirstOrDefault().Value;
                                        objRate.Value1 = objRates.Where(p => p.PriceLevel == objRates.Min(r => r.PriceLevel) && objRate.Get).DefaultIfEmpty(objRate).FirstOrDefault().Value1;
                                        grd.SetCellText(e.RowIndex, (int)m_iRateCol, objRate.Value, true);
                                        grd.SetCellText(e.RowIndex, (int)m_iDiscPerCol, objRate.Value1, true);
                                    }
                                }
                            }
                        }
                    }
                    else if (e.ColumnIndex == (int)m_iProdCol)
                    {
                        bool bUnit = true;
                        // A fractional-unit product forces the discount type to "%", except on
                        // voucher types 65 and 101. Otherwise the discount type is cleared.
                        if (Convert.ToBoolean(dtbl.Rows[FixedCatalogue.NewValueParameter.FRACTIONAL_UNIT_FLAG][FixedCatalogue.NewValueParameter.Value]) && m_iVoucherType != 65 && m_iVoucherType != 101)
                        {
                            grd.SetCellText(e.RowIndex, (int)m_iDiscTypeCol, "%", m_bFlag);
                            bUnit = false;
                        }

                        if ((bool)dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_PRODUCT_NARRATION][FixedCatalogue.NewValueParameter.Value] &&
                            FConvert.ParseInt64(grd.GetValue(e.RowIndex, (int)m_iVouNarrCol)) <= 0 && m_iVouNarrCol > 0)
                        {
                            grd.SetCellText(e.RowIndex, (int)m_iVouNarrCol, dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_PRODUCT_NARRATION_NAME][FixedCatalogue.NewValueParameter.Value], m_bFlag);
                        }
                        if (Convert.ToBoolean(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_MANAGE_BY_SERVICE][FixedCatalogue.NewValueParameter.Value]) && m_iVoucherType != 65 && m_iVoucherType != 101)
                        {
                            // The account column is made non-enterable while it is reset to null
                            // and then to the service account, and enterable again afterwards.
                            grd.Columns[(int)m_iAccountCol].IsEnterable = false;

                            grd.SetValue(e.RowIndex, (int)m_iAccountCol, null);
                            grd.SetValue(e.RowIndex, (int)m_iAccountCol, dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_MASTER_ACCOUNT_ID][FixedCatalogue.NewValueParameter.Value]);

                            grd.Columns[(int)m_iAccountCol].IsEnterable = true;
                        }
                        if (bUnit)
                        { grd.SetCellText(e.RowIndex, (int)m_iDiscTypeCol, null, true); }
                    }
                    else
                    {
                        if ((objFP2.IsMaster || objFP2.IsUserField) && bIsNarration)
                        {
                            PoolData objPoolTrans = new PoolData(dtbl.Rows[FixedCatalogue.NewValueParameter.TRANSACTION_POOLED_DATA][FixedCatalogue.NewValueParameter.Value], false);

                            SetTransactionData(objPoolTrans, e.RowIndex);
                        }
                    }

                    // For sales and POS invoices, a missing short name is filled in from the
                    // product master.
                    if (m_iVoucherType == 44 || m_iVoucherType == 55) //SALES || POS INVOICE
                    {
                        if (m_iSNameCol > 0 && grd.GetValue(e.RowIndex, (int)m_iSNameCol) == null)
                        {
                            DataSet dsMasterDetails = ((DataSet)Connection.CallServeRequest(ServiceType.Master, new object[] { TransMethods.GetMasterDetailsSet, MasterLinks.MainProduct, grd.GetValue(e.RowIndex, (int)m_iProdCol), (long)-1, m_iVoucherType, (int)GlobalPref.Pref.FATag, m_iVoucherType.IsMultiLog() ? m_iLevel : -1, false }).ReturnData);
                            DataTable dtblMaster = dsMasterDetails.Tables[MessageCatalog.MasterTableType.DETAILS];
                            grd.SetCellText(e.RowIndex, (int)m_iSNameCol, dtblMaster.Rows[0][(int)MasterFilteredKey.ProductName], true);
                        }
                    }

                    if (e.ColumnIndex == m_iLabCol)
                    {
                        SetTransactionParameter(3, e.RowIndex, ((WrapChecklist)grd.GetControl(e.RowIndex, e.ColumnIndex)).CheckedItem.ToArray<object>().Cast<long>().ToArray<long>(), null, null);
                    }



                    // Totals are refreshed before the cost check, so the summary reflects the new
                    // row values.
                    SetSummaryInfo(decimal.Zero, -1, false);

                    if (e.ColumnIndex == m_iQtyCol)
                    {
                        if (grd.GetValue(e.RowIndex, (int)m_iBatchCol) != null)
                        {
                            RefreshBatch(e.RowIndex, Convert.ToInt64(grd.GetValue(e.RowIndex, (int)m_iBatchCol)));
                        }
                    }
                    if (m_iRateCol > 0)
                    {
                        CheckItemBelowCost((int)grd.GetValue(e.RowIndex, (int)m_iProdCol), m_objTrans.Header.HeaderId, e.RowIndex);
                    }
                    // For shelf- and year-wise physical stock, the row's Qty5 is the current stock
                    // minus the value of the unit column.
                    if (m_iLevel > 0 && m_cPhysicalStock.GetValueOrDefault() == PhysicalStock.ShelfwiseYearwise && e.ColumnIndex == m_iQtyCol && m_objTrans.BodyData.Length > e.RowIndex)
                    {
                        decimal CurrStk = ((StockData)Connection.CallServeRequest(ServiceType.Master, new object[] {
                            TransMethods.GetStockInfo, (int)grd.GetValue(e.RowIndex, (int)m_iProdCol), dtDate.Date, true, GetTagValue(e.RowIndex, GlobalPref.Pref.InvTag), GetTagValue(e.RowIndex, GlobalPref.Pref.FATag), 
                            m_objTrans.Header.HeaderId, (decimal)0.0, (long)-1}).ReturnData).Current;
                        m_objTrans.BodyData[e.RowIndex].Sales.Qty5 = CurrStk - Convert.ToDecimal(grd.GetValue(e.RowIndex, (int)m_iUnitCol));
                    }
                }
            }
            catch (Exception ex)
            { ErrorLog.LogMessage(ex); }
        }

        /// <summary>
        /// The issue row, marked with rct/issue value 1, takes the summed gross of all receipt
        /// rows, marked 0, as its gross. Its rate becomes that gross divided by its quantity. For
        /// example, receipts of 300 and 200 with an issue quantity of 10 give a gross of 500 and a
        /// rate of 50. Only the last issue row is updated.
        /// </summary>
        void CalculateReceivedRate()
        {
            int iRows = m_objTrans.BodyData.Length;
            decimal dGrossReceivedAmt = 0;
            int iIssueRow = -1;
            for (int i = 0; i < iRows; i++)
            {
                int iRctIss = grdBody.GetValue(i, (int)m_iRctIssueCol);
                if (iRctIss == 0)
                { dGrossReceivedAmt += Convert.ToDecimal(grdBody[i, (int)m_iGrossCol]); }
                else if (iRctIss == 1)
                { iIssueRow = i; }
            }
            if (iIssueRow != -1)
            {
                grdBody.SetCellText(iIssueRow, (int)m_iGrossCol, dGrossReceivedAmt, true);
                grdBody.SetCellText(iIssueRow, (int)m_iRateCol, dGrossReceivedAmt / Convert.ToDecimal(grdBody[iIssueRow, (int)m_iQtyCol]), true);
            }
        }

        /// <summary>
        /// Every per-row side list here is keyed by grid row index, so deleting a row must drop
        /// that row's entry and shift every entry above it down by one. If a list is skipped, its
        /// data would drift onto the wrong row. For example, deleting row 2 removes the entry with
        /// ID 2, turns ID 5 into 4 and leaves ID 1 as it is.
        /// </summary>
        void grdBody_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            int iRow = e.RowIndex;
            m_bBatchModified = true;
            m_bBodyDirty = true;
            IdNamePair[] arrSet = m_lstSetIds.Where(p => p.ID == iRow).ToArray();
            // A row that belongs to a set, with a positive set tag, asks for confirmation once.
            // The set id is kept in m_iDeleteSetId so the later deletes of the other rows in the
            // same set do not ask again.
            if (m_iDeleteSetId == -1 && arrSet.Length > 0 && Convert.ToInt32(arrSet[0].Tag) > 0)
            {
                if (FMessageBox.Show(GlobalPref.GetResourceValueResx("SetDeleteWarn"), GlobalPref.GetResourceValueResx("Warning"),
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    // Setting the row index to -1 tells the grid to cancel the delete.
                    e.RowIndex = -1;
                    return;
                }
                else
                { m_iDeleteSetId = Convert.ToInt32(arrSet[0].Name); }
            }
            // Each loop marks the matching entry with -1 first and removes it only after the loop.
            // This way the indices walked inside the loop do not shift. Only the last matching
            // entry is removed; any earlier ones stay at -1.
            int iFound = -1;
            for (int i = 0; i < m_lstUnitConversion.Count; i++)
            {
                if (m_lstUnitConversion[i].ID == iRow)
                {
                    m_lstUnitConversion[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstUnitConversion[i].ID > iRow)
                { m_lstUnitConversion[i].ID--; }
            }
            if (iFound >= 0) { m_lstUnitConversion.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstCurrencyExchange.Count; i++)
            {
                if (m_lstCurrencyExchange[i].ID == iRow)
                {
                    m_lstCurrencyExchange[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstCurrencyExchange[i].ID > iRow)
                { m_lstCurrencyExchange[i].ID--; }
            }
            if (iFound >= 0) { m_lstCurrencyExchange.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstDueDates.Count; i++)
            {
                if (m_lstDueDates[i].ID == iRow)
                {
                    m_lstDueDates[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstDueDates[i].ID > iRow)
                { m_lstDueDates[i].ID--; }
            }
            if (iFound >= 0) { m_lstDueDates.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstBodyCodeType.Count; i++)
            {
                if (m_lstBodyCodeType[i].ID == iRow)
                {
                    m_lstBodyCodeType[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstBodyCodeType[i].ID > iRow)
                { m_lstBodyCodeType[i].ID--; }
            }
            if (iFound >= 0) { m_lstBodyCodeType.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstBodyBookType.Count; i++)
            {
                if (m_lstBodyBookType[i].ID == iRow)
                {
                    m_lstBodyBookType[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstBodyBookType[i].ID > iRow)
                { m_lstBodyBookType[i].ID--; }
            }
            if (iFound >= 0) { m_lstBodyBookType.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstInvBatches.Count; i++)
            {
                if (m_lstInvBatches[i].ID == iRow)
                {
                    m_lstInvBatches[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstInvBatches[i].ID > iRow)
                { m_lstInvBatches[i].ID--; }
            }
            if (iFound >= 0) { m_lstInvBatches.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstRMANos.Count; i++)
            {
                if (m_lstRMANos[i].ID == iRow)
                {
                    m_lstRMANos[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstRMANos[i].ID > iRow)
                { m_lstRMANos[i].ID--; }
            }
            if (iFound >= 0) { m_lstRMANos.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstBins.Count; i++)
            {
                if (m_lstBins[i].ID == iRow)
                {
                    m_lstBins[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstBins[i].ID > iRow)
                { m_lstBins[i].ID--; }
            }
            if (iFound >= 0) { m_lstBins.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstBins2.Count; i++)
            {
                if (m_lstBins2[i].ID == iRow)
                {
                    m_lstBins2[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstBins2[i].ID > iRow)
                { m_lstBins2[i].ID--; }
            }
            if (iFound >= 0) { m_lstBins2.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstAccoutToPost.Count; i++)
            {
                if (m_lstAccoutToPost[i].ID == iRow)
                {
                    m_lstAccoutToPost[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstAccoutToPost[i].ID > iRow)
                { m_lstAccoutToPost[i].ID--; }
            }
            if (iFound >= 0) { m_lstAccoutToPost.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstLinks.Count; i++)
            {
                if (m_lstLinks[i].ID == iRow)
                {
                    m_lstLinks[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstLinks[i].ID > iRow)
                { m_lstLinks[i].ID--; }
            }
            if (iFound >= 0) { m_lstLinks.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstSetIds.Count; i++)
            {
                if (m_lstSetIds[i].ID == iRow)
                {
                    m_lstSetIds[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstSetIds[i].ID > iRow)
                { m_lstSetIds[i].ID--; }
            }
            if (iFound >= 0) { m_lstSetIds.RemoveAt(iFound); }

            iFound = -1;
            for (int i = 0; i < m_lstBillwiseData.Count; i++)
            {
                if (m_lstBillwiseData[i].ID == iRow)
                {
                    m_lstBillwiseData[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstBillwiseData[i].ID > iRow)
                { m_lstBillwiseData[i].ID--; }
            }
            if (iFound >= 0) { m_lstBillwiseData.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoRma.Count; i++)
            {
                if (m_lstNoRma[i].ID == iRow)
                {
                    m_lstNoRma[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoRma[i].ID > iRow)
                { m_lstNoRma[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoRma.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstProdBinCapacity.Count; i++)
            {
                if (m_lstProdBinCapacity[i].ID == iRow)
                {
                    m_lstProdBinCapacity[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstProdBinCapacity[i].ID > iRow)
                { m_lstProdBinCapacity[i].ID--; }
            }
            if (iFound >= 0) { m_lstProdBinCapacity.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoBins.Count; i++)
            {
                if (m_lstNoBins[i].ID == iRow)
                {
                    m_lstNoBins[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoBins[i].ID > iRow)
                { m_lstNoBins[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoBins.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoWHBins.Count; i++)
            {
                if (m_lstNoWHBins[i].ID == iRow)
                {
                    m_lstNoWHBins[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoWHBins[i].ID > iRow)
                { m_lstNoWHBins[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoWHBins.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoWH2Bins.Count; i++)
            {
                if (m_lstNoWH2Bins[i].ID == iRow)
                {
                    m_lstNoWH2Bins[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoWH2Bins[i].ID > iRow)
                { m_lstNoWH2Bins[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoWH2Bins.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoBatches.Count; i++)
            {
                if (m_lstNoBatches[i].ID == iRow)
                {
                    m_lstNoBatches[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoBatches[i].ID > iRow)
                { m_lstNoBatches[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoBatches.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstNoExpiry.Count; i++)
            {
                if (m_lstNoExpiry[i].ID == iRow)
                {
                    m_lstNoExpiry[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstNoExpiry[i].ID > iRow)
                { m_lstNoExpiry[i].ID--; }
            }
            if (iFound >= 0) { m_lstNoExpiry.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstAppropriation.Count; i++)
            {
                if (m_lstAppropriation[i].ID == iRow)
                {
                    m_lstAppropriation[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstAppropriation[i].ID > iRow)
                { m_lstAppropriation[i].ID--; }
            }
            if (iFound >= 0) { m_lstAppropriation.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstReservation.Count; i++)
            {
                if (m_lstReservation[i].ID == iRow)
                {
                    m_lstReservation[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstReservation[i].ID > iRow)
                { m_lstReservation[i].ID--; }
            }
            if (iFound >= 0) { m_lstReservation.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstRelAllocation.Count; i++)
            {
                if (m_lstRelAllocation[i].ID == iRow)
                {
                    m_lstRelAllocation[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstRelAllocation[i].ID > iRow)
                { m_lstRelAllocation[i].ID--; }
            }
            if (iFound >= 0) { m_lstRelAllocation.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstRelease.Count; i++)
            {
                if (m_lstRelease[i].ID == iRow)
                {
                    m_lstRelease[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstRelease[i].ID > iRow)
                { m_lstRelease[i].ID--; }
            }
            if (iFound >= 0) { m_lstRelease.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstMaxQtyForLink.Count; i++)
            {
                if (m_lstMaxQtyForLink[i].ID == iRow)
                {
                    m_lstMaxQtyForLink[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstMaxQtyForLink[i].ID > iRow)
                { m_lstMaxQtyForLink[i].ID--; }
            }
            if (iFound >= 0) { m_lstMaxQtyForLink.RemoveAt(iFound); }
            iFound = -1;

            // This list stores plain row indices rather than IdNamePair entries, so the shift is
            // applied to the values themselves.
            for (int i = 0; i < m_lstOpenBillPop.Count; i++)
            {
                if (m_lstOpenBillPop[i] == iRow)
                {
                    m_lstOpenBillPop[i] = -1;
                    iFound = i;
                }
                else if (m_lstOpenBillPop[i] > iRow)
                { m_lstOpenBillPop[i]--; }
            }
            if (iFound >= 0) { m_lstOpenBillPop.RemoveAt(iFound); }
            iFound = -1;

            for (int i = 0; i < m_lstFreeRows.Count; i++)
            {
                if (m_lstFreeRows[i].ID == iRow)
                {
                    m_lstFreeRows[i].ID = -1;
                    iFound = i;
                }
                else if (m_lstFreeRows[i].ID > iRow)
                { m_lstFreeRows[i].ID--; }
            }
            if (iFound >= 0)
            { m_lstFreeRows.RemoveAt(iFound); }

            // This appends a grid row, probably so the body keeps its row count after the delete.
            grdBody.AddRowToGrid();

            // make sure it gets saved
            m_bBodyDirty = true;
        }

        private void btnToggleState_Click(object sender, RoutedEventArgs e)
        {
            ToggleState();
        }

        /// <summary>
        /// Focus counts as inside the grid unless it is in the doc-number box, a header field or a
        /// footer field.
        /// </summary>
        bool IsFocusInGrid()
        {
            if (txtDocNo.IsKeyboardFocusWithin)
            { return false; }
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control.IsKeyboardFocusWithin)
                { return false; }
            }
            for (int i = 0; i < m_lstFooterFields.Count; i++)
            {
                if (m_lstFooterFields[i].TextControl.IsKeyboardFocusWithin)
                { return false; }
            }
            return true;
        }


        async private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the parent form holds focus, keys are swallowed, except when the key comes
            // from a group combo inside it.
            if (m_frmParent != null && m_frmParent.Form != null
                        && m_frmParent.Form.IsKeyboardFocusWithin
                        && !(m_frmParent.Form.IsKeyboardFocusWithin && e.OriginalSource is FGroupCombo))
            {
                e.Handled = true;
                return;
            }
            else if (m_bResetting)
            { return; }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            MasterRow[] mr = null;

            FieldProperties fp = (grdBody.CurrentCellInfo == null || grdBody.CurrentCellInfo.Column == null) ? null
                : grdBody.CurrentCellInfo.Column.Tag as FieldProperties;

            if (grdBody.CurrentCellInfo != null && fp != null && (Keyboard.Modifiers & ModifierKeys.Alt) > 0
                && key == Key.Down)
            {


                // Alt+Down on a cell bound to a field opens the master-details popup for that
                // row's master data, places it just under the current cell, and re-adds the master
                // popup to the grid so it sits above the popup just opened.
                mr = m_objGrid.CurrentCellMasterRow(grdBody.CurrentCellInfo.RowIndex);
                m_frmParent.MRP.PopupCustom.PlacementTarget = grdBody.CurrentCellInfo.CellContent as UIElement;
                m_frmParent.MRP.PopupCustom.Child = new MasterDetails { IsDisplayMultipledetails = true, CloseClick = MDetails_CloseClick };
                m_frmParent.MRP.PopupCustom.HorizontalOffset = 0;
                m_frmParent.MRP.PopupCustom.VerticalOffset = 0;
                m_frmParent.MRP.PopupCustom.PlacementRectangle = new Rect(grdBody.GetColumnPosition(grdBody.CurrentCellInfo.ColumnIndex) + 4, grdBody.GetRowPosition(grdBody.CurrentCellInfo.RowIndex) + grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex) + 4,
                    grdBody.GetColumnWidth(grdBody.CurrentCellInfo.ColumnIndex), grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex));
                ((MasterDetails)m_frmParent.MRP.PopupCustom.Child).MasterData = mr[0].MasterData;
                m_frmParent.MRP.PopupCustom.IsOpen = true;

                grdBody.Children.Remove(m_frmParent.HP.PopupMaster);
                grdBody.Children.Add(m_frmParent.HP.PopupMaster);
                m_frmParent.HP.PopupMaster.PlacementRectangle = new Rect(grdBody.GetColumnPosition(grdBody.CurrentCellInfo.ColumnIndex) + 3, grdBody.GetRowPosition(grdBody.CurrentCellInfo.RowIndex) + 3,
                    grdBody.GetColumnWidth(grdBody.CurrentCellInfo.ColumnIndex), grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex) - 1);

                e.Handled = true;
                return;
            }
            else if (grdBody.CurrentCellInfo != null && fp != null)
            {
                // F2 and F4 open the master lookup for the current cell.
                if (key == Key.F2 || key == Key.F4)
                {
                    mr = m_objGrid.CurrentCellMasterRow(grdBody.CurrentCellInfo.RowIndex);
                    Show_F2(fp, mr);
                }
                else if (m_lstOpenBillPop.Contains(grdBody.CurrentCellInfo.RowIndex) && grdBody.CurrentCellInfo.Column.ID == (long)m_iAccountCol && (key == Key.Down || key == Key.Up) &&
                    Convert.ToInt32(grdBody.GetValue(grdBody.CurrentCellInfo.RowIndex, (int)m_iAccountCol)) > 0)
                {
                    IdNamePair[] arrBillData = m_lstBillwiseData.Where(p => p.ID == grdBody.CurrentCellInfo.RowIndex).ToArray();
                    BillAdjustments.Instance.BillingVoucherData = GlobalPref.CloneObject(m_objTrans.Header);
                    Header = (Transaction)GlobalPref.CloneObject(m_objTrans);
                    DataTable objDTbl = BillAdjustments.Instance.InstantiatePopup(this.ScreenParent, PopupLocation.Bottom, true,
                    m_lstBillwiseData.Where(p => p.ID != grdBody.CurrentCellInfo.RowIndex).ToArray(), arrBillData, m_iVoucherType == VoucherTypes.Receipt || m_iVoucherType == VoucherTypes.DebitNote,
                    GlobalPref.Pref.ManualBillParent);
                    if (objDTbl != null && arrBillData != null && arrBillData.Length > 0)
                    {
                        foreach (DataRow r in objDTbl.Rows)
                        {
                            IdNamePair[] arrBillAdj = arrBillData.Where(p => ((BillAdjustment)p.Tag).iRefType == 3).ToArray();
                            if (arrBillAdj.Length == 0)
                            { continue; }

                            BillAdjustment objAdjustment = (BillAdjustment)arrBillAdj[0].Tag;
                            if (Convert.ToInt32(r["RefId"]) == objAdjustment.EntryNo)
                            {
                                objAdjustment.dAmount = Convert.ToDecimal(r["AdjAmount"]);
                                grdBody.SetCellText(grdBody.CurrentCellInfo.RowIndex, (int)m_iBillwiseCol, objAdjustment.sReference, true);
                                arrBillAdj[0].Name = objAdjustment.sReference;
                                arrBillAdj[0].Tag = objAdjustment;
                            }
                        }
                        SetSummaryInfo(decimal.Zero, -1, false);
                        e.Handled = true;
                        m_bDirty = true;
                        return;
                    }
                }
            }
            if (key == Key.Enter)
            {

                // Enter saves only when there are changes and no prompt, drop-down or external
                // module call is active.
                if (grdBody.IsKeyPromptOn || grdBody.IsControlKeyPromptOn || !m_bDirty || m_bExernalModuleCalling || grdBody.IsDropped)
                { return; }

                if (m_iVoucherType.IsMultiLog())
                {
                    // In multi-log vouchers other than CNOTE, saving is blocked while manage
                    // services is on. The same guard is used for Ctrl+S, Ctrl+P and Ctrl+E.
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                // After Enter, the packing merge and split voucher types, or a voucher with manage
                // services on, are redisplayed instead of starting a new voucher.
                if (!chkManageServices.IsChecked.GetValueOrDefault() && m_iVoucherType != VoucherTypes.PackingMerge && m_iVoucherType != VoucherTypes.PackingMergeOut && m_iVoucherType != VoucherTypes.PackingSplitIn
                    && m_iVoucherType != VoucherTypes.PackingMergeCF && m_iVoucherType != VoucherTypes.PackingMergeCFOut && m_iVoucherType != VoucherTypes.PackingSplitCFIn)
                { btnNew_Click(null, null); }
                else
                {
                    await DisplayTransaction();
                    SetSummaryInfo(decimal.Zero, -1, false);
                }

                e.Handled = true;
            }
            else if (key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnSave.IsEnabled)
            {
                //Save Staus
                if (m_iVoucherType.IsMultiLog())
                {
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                e.Handled = true;
            }
            else if (key == Key.N && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnNew.IsEnabled)
            {
                btnNew_Click(null, null);
                e.Handled = true;
            }
            else if (key == Key.P && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnPrint.IsEnabled)
            {
                if (m_iVoucherType.IsMultiLog())
                {
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                if (m_frmParent.HP.PopupPrintingService.IsOpen)
                {
                    Button_Printing_Service(null, null);
                    e.Handled = true;
                }
                else if (m_frmParent.HP.PopupPrinting.IsOpen)
                {
                    btnPrint_Click(null, null);
                    e.Handled = true;
                }
            }
            else if (key == Key.E && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnEmail.IsEnabled)
            {
                if (m_iVoucherType.IsMultiLog())
                {
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                Button_Email(null, null);
                e.Handled = true;
            }
            else if (key == Key.M && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnSalesMode.IsVisible)
            {
                btnSalesMode_Click(null, null);
                e.Handled = true;
            }
            else if (key == Key.Back && (Keyboard.Modifiers & ModifierKeys.Alt) > 0 && grdPrinting.Visibility == Visibility.Visible &&
                m_iVoucherType != VoucherTypes.Journal && m_iVoucherType != VoucherTypes.Payment && m_iVoucherType != VoucherTypes.Receipt && m_iVoucherType != VoucherTypes.Contra)
            {
                btnCCPSettings_Click(null, null);
            }
            else if (key == Key.Escape)
            {
                if (mr != null)
                {
                    m_frmParent.MRP.PopupCustom.IsOpen = false;
                    e.Handled = true;
                }
                else if (grdVoucherWizard.Visibility == Visibility.Visible)
                {
                    grdVoucherWizard.Visibility = Visibility.Hidden;
                    grdVoucherWizard.Children.Clear();
                    e.Handled = true;
                }
                else if (m_frmParent.HP.PopupPrinting.IsOpen) { m_frmParent.HP.PopupPrinting.IsOpen = false; btnPrint.IsChecked = false; e.Handled = true; }
                else if (m_frmParent.HP.PopupPrintingService.IsOpen) { m_frmParent.HP.PopupPrintingService.IsOpen = false; btnPrint.IsChecked = false; e.Handled = true; }
            }
            else if (key == Key.H && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                ShowHideHelpPopup(null, null);
                e.Handled = true;
            }
            else if (key == Key.E && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                btnEdit_Click(null, null);
                e.Handled = true;
            }
            else if (key == Key.D && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && btnDuplicate.IsVisible)
            {
                btnToggleState_Click(null, null);
                e.Handled = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0 && key == Key.OemOpenBrackets && btnPreviousVoucher.IsEnabled)
            {
                GetRecord(GlobalPref.RecordIdentifier.PreviousRecord);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0 && key == Key.OemCloseBrackets && btnNextVoucher.IsEnabled)
            {
                GetRecord(GlobalPref.RecordIdentifier.NextRecord);
            }
            // This is checked separately from the chain above, so Alt+M runs GSTR processing for
            // the listed voucher types whenever a GST registration is set.
            if (key == Key.M && (Keyboard.Modifiers & ModifierKeys.Alt) > 0 && m_iGSTRegId > 0
                && (m_iVoucherType == 145 || m_iVoucherType == 181 || m_iVoucherType == 147 ||
                m_iVoucherType == 183 || m_iVoucherType == 149 || m_iVoucherType == 185))
            {
                ProcessGSTR();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The voucher is redisplayed after an external module. Loading is suppressed and the dirty
        /// state is restored around the redisplay. Focus then returns to the previous row, on the
        /// quantity or amount column or a later one.
        /// </summary>
        private async Task ProcessAfterExternalModule(bool bReset, bool bFromHeader = false)
        {
            bool bOldStat = m_bDirty;
            if (bReset)
            { m_bResetting = true; }
            m_bLoading = true;
            int iPrevRow = grdBody.CurrentRowIndex, iPrevCol = grdBody.CurrentColumnIndex;
            m_bExernalModuleCalling = true;
            await DisplayTransaction();
            m_bExernalModuleCalling = false;
            m_bLoading = false;
            if (bReset)
            { m_bResetting = false; }
            m_bDirty = bOldStat;
            int iCol = 0;
            if (m_iQtyCol > 0)
                iCol = m_iQtyCol;
            else if (m_iAmountCol > 0)
                iCol = m_iAmountCol;
            if (iPrevCol > iCol)
                iCol = iPrevCol;
            if (!bFromHeader)
            {
                m_objPrevCellValue = grdBody.GetText(iPrevRow, iCol);
                grdBody.FocusCell(iPrevRow, iCol);
                grdBody.UpdateLayout();
                grdBody.InvalidateVisual();
            }
            // For outward sales vouchers, the quantities and batch quantities are negated in
            // place. Running this twice restores the original signs.
            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > 0
                && m_bSalesType && !FConvert.IsItInwardVoucher(m_iVoucherType) && !FConvert.IsItTransfer(m_iVoucherType))
            {
                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    if (m_objTrans.BodyData[i].Sales != null)
                    {
                        m_objTrans.BodyData[i].Sales.Quantity = m_objTrans.BodyData[i].Sales.Quantity * -1;
                        m_objTrans.BodyData[i].Sales.BaseQuantity = m_objTrans.BodyData[i].Sales.BaseQuantity * -1;
                        if (m_objTrans.BodyData[i].Sales.BatchNo != null)
                        { m_objTrans.BodyData[i].Sales.BatchNo.Qty = m_objTrans.BodyData[i].Sales.BatchNo.Qty * -1; }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the settings panel and refreshes the ribbon. When a close handler is attached,
        /// the home screen three parents up is reloaded.
        /// </summary>
        void VoucherWizard_CloseClick(object sender)
        {
            grdVoucherWizard.Visibility = Visibility.Collapsed;
            grdVoucherWizard.Children.Clear();
            rbnTrans.UpdateClickValuesForForm();
            if (CloseInitiated != null)
            {
                CloseInitiated(this, new EventArgs());
                ((wndTransactionHome)(((Grid)((Grid)this.Parent).Parent).Parent)).ReloadScreen(true, false);
            }
        }

        void CopyToClipboard()
        {
            SetSummaryInfo(decimal.Zero, -1, false);
            // The summary is refreshed first so the copied transaction carries current totals.
            Clipboard.SetDataObject((Transaction)GlobalPref.CloneObject(m_objTrans), true);
        }

        void OpenSettings()
        {
            // A saved voucher not yet loaded has its pooled data fetched before the settings open.
            if (m_objTrans.Header.HeaderId > 0 && !m_objTrans.Header.Flags.AlreadyLoaded)
            { GlobalPref.CallServeRequest(new object[] { TransMethods.GetPooledTransactionData, m_objTrans.Header.HeaderId }); }

            Focus.TranSettings.UI.wndTranSettings objTrnSettingWindow = new Focus.TranSettings.UI.wndTranSettings();
            objTrnSettingWindow.CloseClick += new Focus.TranSettings.UI.wndTranSettings.CloseEventHandler(VoucherWizard_CloseClick);
            objTrnSettingWindow.m_bCallFromTrasaction = true;
            grdVoucherWizard.Children.Add(objTrnSettingWindow);
            // The settings panel spans 9 columns and 3 rows of the wizard grid, so it covers the
            // whole screen area.
            Grid.SetColumnSpan(objTrnSettingWindow, 9);
            Grid.SetRowSpan(objTrnSettingWindow, 3);

            objTrnSettingWindow.VoucherType = m_iVoucherType;

            grdVoucherWizard.Visibility = Visibility.Visible;

        }

    }
}

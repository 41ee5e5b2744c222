/*
 * Supports the body grid of a transaction-entry screen. It builds display text for bin and
 * bill-adjustment cells, clears link-dependent values when a filtering field changes, and resets
 * bill-wise state when an account changes. It also enforces a minimum rate from stock cost,
 * derives an issue row's rate from received gross, re-indexes per-row side lists when a body row
 * is deleted, and routes keyboard shortcuts to save, new, print, email, navigation and popups.
 * Most per-row state lives in the m_lst* lists, whose entries carry the grid row index in ID, so
 * every list must be kept in step with row positions. ProcessAfterExternalModule sets m_bLoading
 * and m_bExernalModuleCalling around DisplayTransaction, so link and bill-wise invalidation are
 * skipped and the Enter shortcut is ignored during the redisplay.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Task = System.Threading.Tasks.Task;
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
using Focus.Printing.UI;
using System.Threading.Tasks;
using Focus.Masters.DataStructs;
using Focus.Company.DataStructs;
using Microsoft.Win32;
using System.Windows.Input.StylusPlugIns;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Joins the BinName of each entry with commas and no separator after the last one; for
        /// bins A, B and C the result is "A,B,C", and an empty array gives an empty string.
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
        /// Builds the bill-wise cell text, separating entries with ";". An entry with a reference
        /// contributes that reference. An entry without one contributes "On Account" when iRefType
        /// is 1, or "New Reference" the first time iRefType is 0. Any other entry is skipped
        /// together with its separator.
        /// </summary>
        string FormBillwiseString(BillAdjustment[] arrBillAdjustment)
        {
            if (arrBillAdjustment == null || arrBillAdjustment.Length == 0)
            { return string.Empty; }

            string sBill = string.Empty;
            // Ensures "New Reference" is written at most once, however many unreferenced type-0
            // entries exist; e.g. entries INV1, type 0, type 0, INV2 give "INV1;New
            // Reference;INV2".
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
                if (i != arrBillAdjustment.Length - 1)
                { sBill += ";"; }
            }
            return sBill;
        }
        /// <summary>
        /// Clears dependent link values when field iFieldId changes. A non-negative iRowIndex
        /// limits the work to that single row; a negative one covers every row from 0 up to the
        /// grid's last edit row. For each matching link column it blanks the cell, removes that
        /// link's DataLink entries for the row, and resets any release quantity. Nothing happens
        /// while m_bLoading is set or when no link columns exist.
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
                    // Because && binds tighter than ||, a column is kept if its FieldProperties
                    // has filter criteria, or if iLinkField is positive and the top byte of
                    // MasterLink equals it (MasterLink 0x05000012 masks and shifts down to 5).
                    if (!(objFP != null && objFP.FilterCriteria != null || iLinkField > 0 && (objFP.MasterLink & 0xFF000000) >> 24 == iLinkField))
                    { continue; }

                    // Only link columns whose filter criteria reference the changed field are
                    // cleared.
                    if (objFP.FilterCriteria.Where(iFilter => iFilter.FilterFieldID == iFieldId).ToArray().Length <= 0)
                    { continue; }

                    // Go only to passed index, if it is specific row or from beginning to last edit row
                    iStart = iTempStart;

                    // iStart is the loop variable and is advanced here, which is why it is reset
                    // from iTempStart for each link column so every matched column covers the same
                    // rows.
                    for (; iStart < iEnd; iStart++)
                    {
                        // Clear column values
                        grdBody.SetCellText(iStart, m_lstLinkColumns[i].ID, string.Empty, true);

                        // Clear links
                        for (int j = 0; j < m_lstLinks.Count; j++)
                        {
                            // m_lstLinks holds one entry per grid row, identified by ID, with the
                            // row's DataLink[] in Tag.
                            if (m_lstLinks[j].ID != iStart)
                            { continue; }

                            // The array is copied into a list so entries for this link can be
                            // removed and the remainder written back.
                            List<DataLink> lstLinks = (m_lstLinks[j].Tag as DataLink[]).ToList();
                            for (int k = 0; k < lstLinks.Count; k++)
                            {
                                if (lstLinks[k].LinkId == (objFP.Tag as LinkDefinition).LinkId)
                                {
                                    // k is decremented after removal so the element that shifts
                                    // into position k is still examined.
                                    lstLinks.RemoveAt(k--);
                                }
                            }
                            // A row with no links left loses its whole entry; otherwise the
                            // trimmed array replaces the old one. Either way the search stops at
                            // the first entry for the row.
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
                            // When a release quantity column exists, the row's release entry is
                            // dropped and the cell is set to 0, since it belonged to the cleared
                            // link.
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
        /// Acts only when the master actually changed, the screen is not loading and a bill-wise
        /// column exists. For Cash, Bank or Aggregator accounts the row is registered once in
        /// m_lstOpenBillPop. For other account types, the row's bill-wise data and cell text are
        /// cleared and the row is removed from that list. Grid_PreviewKeyDown consults
        /// m_lstOpenBillPop to decide whether Up/Down on the account column opens the bill
        /// adjustment popup.
        /// </summary>
        void InvalidateBillwise(bool bMasterChanged, AccountTypes objAccType, int iRowIndex)
        {
            if (bMasterChanged && !m_bLoading && m_iBillwiseCol > 0)
            {
                if (objAccType == AccountTypes.Cash || objAccType == AccountTypes.Bank || objAccType == AccountTypes.Aggregator)
                {
                    // The check prevents the same row index from being added twice.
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
        /// Returns true after forcing the rate up when the entered rate is below stock cost. It
        /// fetches the cost (Internal) from the master service, passing the product, date,
        /// inventory and FA tags, the transaction id and the row's batch id (0 when the row has no
        /// batch entry). The cost is converted to the transaction currency and unit, rounded to the
        /// rate column's precision, and compared with the rate cell.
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
            // Without a currency column, the header exchange rate applies, skipped when zero; with
            // one, the row's own rate from m_lstCurrencyExchange is used if present.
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
            if (m_iUnitCol > 0)
            {
                IdNamePair[] arrPairs = m_lstUnitConversion.Where(p => p.ID == iRowIndex).ToArray();
                // The unit conversion factor scales the per-base-unit cost up to the row's unit;
                // e.g. cost 100, exchange rate 2 and factor 12 give a minimum rate of 600.
                if (arrPairs.Length > 0)
                { dRate *= Convert.ToDecimal(arrPairs[0].Tag); }
            }
            dRate = FConvert.RoundOff(dRate, grdBody.Columns[(int)m_iRateCol].Precision);
            // With a minimum of 600, an entered rate of 550 shows the warning, sets the cell to
            // 600 and returns true; a rate of 600 or more returns false and changes nothing.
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
        /// Sums the gross of every row whose receipt/issue column is 0 and writes that sum into the
        /// gross of the issue row (value 1), with rate set to gross divided by that row's quantity.
        /// Receipts of 300 and 200 with an issue quantity of 10 give gross 500 and rate 50. If
        /// several rows are issues, the last one receives the values; if none is, nothing is
        /// written.
        /// </summary>
        void CalculateReceivedRate()
        {
            // The row count comes from BodyData while values are read from the grid, so both are
            // expected to have the same number of rows.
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
        /// Runs before the grid removes a row. Each per-row list must drop the deleted row's entry
        /// and shift later entries down by one so IDs keep matching grid positions. Deleting row 2
        /// leaves IDs 0 and 1 alone, removes the entry for 2, and turns 3 into 2 and 5 into 4.
        /// </summary>
        void grdBody_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            int iRow = e.RowIndex;
            m_bBatchModified = true;
            m_bBodyDirty = true;
            IdNamePair[] arrSet = m_lstSetIds.Where(p => p.ID == iRow).ToArray();
            // The prompt appears only when the row belongs to a set (Tag above 0) and no set
            // deletion is already in progress, so deleting the remaining rows of a confirmed set
            // does not ask again.
            if (m_iDeleteSetId == -1 && arrSet.Length > 0 && Convert.ToInt32(arrSet[0].Tag) > 0)
            {
                // Answering No sets RowIndex to -1 and returns before any list is touched. Yes
                // records the set id from the entry's Name in m_iDeleteSetId.
                if (FMessageBox.Show(GlobalPref.GetResourceValueResx("SetDeleteWarn"), GlobalPref.GetResourceValueResx("Warning"),
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    e.RowIndex = -1;
                    return;
                }
                else
                { m_iDeleteSetId = Convert.ToInt32(arrSet[0].Name); }
            }
            int iFound = -1;
            // Every list below follows the same pattern: the matching entry is marked -1, later
            // rows are decremented, then the matching index is removed after the loop so the
            // indices in the loop stay valid.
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

            // m_lstOpenBillPop holds plain row indices rather than IdNamePair entries, so the
            // values themselves are shifted.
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

            // m_lstFreeRows is the last list re-indexed before the grid is asked to add a row.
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

            grdBody.AddRowToGrid();

            // make sure it gets saved
            m_bBodyDirty = true;
        }

        /// <summary>
        /// Called both by the button and by the Ctrl+D shortcut in Grid_PreviewKeyDown.
        /// </summary>
        private void btnToggleState_Click(object sender, RoutedEventArgs e)
        {
            ToggleState();
        }

        /// <summary>
        /// Returns false as soon as the document number box, any header field control or any footer
        /// text control holds keyboard focus. Focus anywhere else, including no focus inside these
        /// controls, counts as being in the grid.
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


        /// <summary>
        /// Handles screen-wide shortcuts before child controls see them. Keys are swallowed while
        /// the parent form has focus, unless the source is an FGroupCombo, and ignored while
        /// m_bResetting is set. Alt+Down, F2/F4 and bill popup keys need a current grid cell with
        /// field properties. The remaining shortcuts form one else-if chain, and Alt+M is tested
        /// after it.
        /// </summary>
        async private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (m_frmParent != null && m_frmParent.Form != null
                        && m_frmParent.Form.IsKeyboardFocusWithin
                        && !(m_frmParent.Form.IsKeyboardFocusWithin && e.OriginalSource is FGroupCombo))
            {
                e.Handled = true;
                return;
            }
            else if (m_bResetting)
            { return; }

            // With Alt held, WPF reports Key.System and puts the pressed key in SystemKey, so both
            // paths compare the real key.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            MasterRow[] mr = null;

            FieldProperties fp = (grdBody.CurrentCellInfo == null || grdBody.CurrentCellInfo.Column == null) ? null
                : grdBody.CurrentCellInfo.Column.Tag as FieldProperties;

            // Alt+Down on a field cell opens the master details popup just below the cell. A
            // column at x 120 and a row at y 40 with height 22 give a placement point of 124, 66.
            if (grdBody.CurrentCellInfo != null && fp != null && (Keyboard.Modifiers & ModifierKeys.Alt) > 0
                && key == Key.Down)
            {


                mr = m_objGrid.CurrentCellMasterRow(grdBody.CurrentCellInfo.RowIndex);
                m_frmParent.MRP.PopupCustom.PlacementTarget = grdBody.CurrentCellInfo.CellContent as UIElement;
                m_frmParent.MRP.PopupCustom.Child = new MasterDetails { IsDisplayMultipledetails = true, CloseClick = MDetails_CloseClick };
                m_frmParent.MRP.PopupCustom.HorizontalOffset = 0;
                m_frmParent.MRP.PopupCustom.VerticalOffset = 0;
                m_frmParent.MRP.PopupCustom.PlacementRectangle = new Rect(grdBody.GetColumnPosition(grdBody.CurrentCellInfo.ColumnIndex) + 4, grdBody.GetRowPosition(grdBody.CurrentCellInfo.RowIndex) + grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex) + 4,
                    grdBody.GetColumnWidth(grdBody.CurrentCellInfo.ColumnIndex), grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex));
                ((MasterDetails)m_frmParent.MRP.PopupCustom.Child).MasterData = mr[0].MasterData;
                m_frmParent.MRP.PopupCustom.IsOpen = true;

                // Removing before adding keeps the master popup from being added to the grid's
                // children twice; it is then placed over the current cell.
                grdBody.Children.Remove(m_frmParent.HP.PopupMaster);
                grdBody.Children.Add(m_frmParent.HP.PopupMaster);
                m_frmParent.HP.PopupMaster.PlacementRectangle = new Rect(grdBody.GetColumnPosition(grdBody.CurrentCellInfo.ColumnIndex) + 3, grdBody.GetRowPosition(grdBody.CurrentCellInfo.RowIndex) + 3,
                    grdBody.GetColumnWidth(grdBody.CurrentCellInfo.ColumnIndex), grdBody.GetRowHeight(grdBody.CurrentCellInfo.RowIndex) - 1);

                e.Handled = true;
                return;
            }
            else if (grdBody.CurrentCellInfo != null && fp != null)
            {
                if (key == Key.F2 || key == Key.F4)
                {
                    mr = m_objGrid.CurrentCellMasterRow(grdBody.CurrentCellInfo.RowIndex);
                    Show_F2(fp, mr);
                }
                else if (m_lstOpenBillPop.Contains(grdBody.CurrentCellInfo.RowIndex) && grdBody.CurrentCellInfo.ColumnIndex == (long)m_iAccountCol && (key == Key.Down || key == Key.Up) &&
                    Convert.ToInt32(grdBody.GetValue(grdBody.CurrentCellInfo.RowIndex, (int)m_iAccountCol)) > 0)
                {
                    IdNamePair[] arrBillData = m_lstBillwiseData.Where(p => p.ID == grdBody.CurrentCellInfo.RowIndex).ToArray();
                    BillAdjustments.Instance.BillingVoucherData = GlobalPref.CloneObject(m_objTrans.Header);
                    Header = (Transaction)GlobalPref.CloneObject(m_objTrans);
                    DataTable objDTbl = BillAdjustments.Instance.InstantiatePopup(this.ScreenParent, PopupLocation.Bottom, true,
                    m_lstBillwiseData.Where(p => p.ID != grdBody.CurrentCellInfo.RowIndex).ToArray(), arrBillData, m_iVoucherType == (int)VoucherTypes.Receipt || m_iVoucherType == (int)VoucherTypes.DebitNote,
                    GlobalPref.Pref.ManualBillParent);
                    if (objDTbl != null && arrBillData != null && arrBillData.Length > 0)
                    {
                        foreach (DataRow r in objDTbl.Rows)
                        {
                            // For each returned row, only this row's first bill-wise entry with
                            // iRefType 3 is considered. When the popup's RefId matches its iRef,
                            // the adjusted amount and reference are copied back into the entry and
                            // the cell.
                            IdNamePair[] arrBillAdj = arrBillData.Where(p => ((BillAdjustment)p.Tag).iRefType == 3).ToArray();
                            if (arrBillAdj.Length == 0)
                            { continue; }

                            BillAdjustment objAdjustment = (BillAdjustment)arrBillAdj[0].Tag;
                            if (Convert.ToInt32(r["RefId"]) == objAdjustment.iRef)
                            {
                                objAdjustment.mNativeCurrency = Convert.ToDecimal(r["AdjAmount"]);
                                grdBody.SetCellText(grdBody.CurrentCellInfo.RowIndex, (int)m_iBillwiseCol, objAdjustment.sReference, true);
                                arrBillAdj[0].Name = objAdjustment.sReference;
                                arrBillAdj[0].Tag = objAdjustment;
                            }
                        }
                        // The key is consumed only when the popup returned data and the row
                        // already had bill-wise data; otherwise the key continues into the
                        // shortcut checks below.
                        SetSummaryInfo(decimal.Zero, -1, false);
                        e.Handled = true;
                        m_bDirty = true;
                        return;
                    }
                }
            }
            if (key == Key.Enter)
            {

                // Enter does nothing while a key prompt or dropdown is active, when nothing has
                // changed, or during an external-module redisplay.
                if (grdBody.IsKeyPromptOn || grdBody.IsControlKeyPromptOn || !m_bDirty || m_bExernalModuleCalling || grdBody.IsDropped)
                { return; }

                // For multi-log voucher types with Manage Services checked, every save path except
                // CNOTE shows a message and stops without saving. Ctrl+S, Ctrl+P and Ctrl+E apply
                // the same check.
                if (m_iVoucherType.IsMultiLog())
                {
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != (int)VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                // After saving, a new voucher is started unless Manage Services is checked or the
                // voucher is one of the packing merge/split types; those redisplay the saved
                // transaction and refresh the summary instead.
                if (!chkManageServices.IsChecked.GetValueOrDefault() && m_iVoucherType != (int)VoucherTypes.PackingMerge && m_iVoucherType != (int)VoucherTypes.PackingMergeOut && m_iVoucherType != (int)VoucherTypes.PackingSplitIn
                    && m_iVoucherType != (int)VoucherTypes.PackingMergeCF && m_iVoucherType != (int)VoucherTypes.PackingMergeCFOut && m_iVoucherType != (int)VoucherTypes.PackingSplitCFIn)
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
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != (int)VoucherTypes.CNOTE)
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
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != (int)VoucherTypes.CNOTE)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("MsgWhileManageServicesEnterInService"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                        return;
                    }
                    else
                        SaveTransactionOnClick(false);

                }
                else
                    SaveTransactionOnClick(false);
                // Ctrl+P saves first, then triggers whichever printing popup is open; with neither
                // open, the key is left unhandled.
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
                    if ((chkManageServices.IsChecked.GetValueOrDefault()) && m_iVoucherType != (int)VoucherTypes.CNOTE)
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
                m_iVoucherType != (int)VoucherTypes.Journal && m_iVoucherType != (int)VoucherTypes.Payment && m_iVoucherType != (int)VoucherTypes.Receipt && m_iVoucherType != (int)VoucherTypes.Contra)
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
            // This test is outside the else-if chain, so it runs for any key that reached this
            // point. It requires a positive GST registration id and one of the listed voucher type
            // numbers.
            if (key == Key.M && (Keyboard.Modifiers & ModifierKeys.Alt) > 0 && m_iGSTRegId > 0
                && (m_iVoucherType == 145 || m_iVoucherType == 181 || m_iVoucherType == 147 ||
                m_iVoucherType == 183 || m_iVoucherType == 149 || m_iVoucherType == 185))
            {
                ProcessGSTR();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Redisplays the transaction after an external module changed it. m_bDirty is saved and
        /// restored so the redisplay does not change it. m_bLoading and m_bExernalModuleCalling are
        /// set during DisplayTransaction, as is m_bResetting when bReset is true, so change
        /// handlers and the Enter shortcut stay idle. Focus then returns to the previous row unless
        /// called from the header.
        /// </summary>
        private async Task ProcessAfterExternalModule(bool bReset = false, bool bFromHeader = false)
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
            // The quantity column is preferred, then the amount column, but the previous column
            // wins when it lies further right; with quantity at 5, a previous column 8 stays 8 and
            // a previous column 3 becomes 5.
            int iCol = 0;
            if (m_iQtyCol > 0)
                iCol = m_iQtyCol;
            else if (m_iAmountCol > 0)
                iCol = m_iAmountCol;
            if (iPrevCol > iCol)
                iCol = iPrevCol;
            if (!bFromHeader)
            {
                // The cell text is recorded as the previous value before refocusing, so the next
                // change comparison starts from the redisplayed value.
                m_objPrevCellValue = grdBody.GetText(iPrevRow, iCol);
                grdBody.FocusCell(iPrevRow, iCol);
                grdBody.UpdateLayout();
                grdBody.InvalidateVisual();
            }
            // For sales-type vouchers that are neither inward nor transfers, the quantity, base
            // quantity and batch quantity of every body row's Sales data are negated. Each call
            // flips their sign.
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
        /// Hides and empties the wizard panel and refreshes the ribbon. When CloseInitiated has
        /// subscribers, it raises the event and reloads the home screen, which is found three
        /// Parent levels up and cast to wndTransactionHome.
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

        /// <summary>
        /// The summary is refreshed first so the clone placed on the clipboard carries current
        /// totals; passing true to SetDataObject keeps the data on the clipboard after the
        /// application exits.
        /// </summary>
        void CopyToClipboard()
        {
            SetSummaryInfo(decimal.Zero, -1, false);
            Clipboard.SetDataObject((Transaction)GlobalPref.CloneObject(m_objTrans), true);
        }

        /// <summary>
        /// Loads pooled transaction data from the server for a saved header that is not yet flagged
        /// as loaded. It then hosts the transaction settings control in the wizard panel, spanning
        /// 9 columns and 3 rows. Closing the control goes through VoucherWizard_CloseClick, while
        /// Escape in Grid_PreviewKeyDown hides and clears the panel directly.
        /// </summary>
        void OpenSettings()
        {
            if (m_objTrans.Header.HeaderId > 0 && !m_objTrans.Header.Flags.AlreadyLoaded)
            { GlobalPref.CallServeRequest(new object[] { TransMethods.GetPooledTransactionData, m_objTrans.Header.HeaderId }); }

            Focus.TranSettings.UI.wndTranSettings objTrnSettingWindow = new Focus.TranSettings.UI.wndTranSettings();
            objTrnSettingWindow.CloseClick += new Focus.TranSettings.UI.wndTranSettings.CloseEventHandler(VoucherWizard_CloseClick);
            objTrnSettingWindow.m_bCallFromTrasaction = true;
            grdVoucherWizard.Children.Add(objTrnSettingWindow);
            Grid.SetColumnSpan(objTrnSettingWindow, 9);
            Grid.SetRowSpan(objTrnSettingWindow, 3);

            objTrnSettingWindow.VoucherType = m_iVoucherType;

            grdVoucherWizard.Visibility = Visibility.Visible;

        }

    }
}

/*
 * Opens the stock allocation, reservation and master-edit popups for rows of the voucher body
 * grid. It writes their results back into the grid and into the window's row-keyed side lists.
 * ReleaseAllocation and ReserveStock both scale a row's quantity into a base unit by the
 * conversion factor stored for that row before opening their dialog, then divide returned
 * quantities back. The side lists (allocations, batches, links, releases, reservations) hold
 * IdNamePair entries whose ID is a grid row index; a row's entry is found by scanning for a
 * matching ID, then updated in place or appended. Except when the allocation dialog is cancelled,
 * both stock methods end by raising a synthetic Tab key press on the grid.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using Focus.Masters.UI;
using Focus.Common.UI;
using Focus.TranSettings.DataStructs;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Methods
        /// <summary>
        /// Opens the stock allocation dialog for one body row and applies its result; when the
        /// dialog returns several allocations, the row is split into that many rows. Example: a row
        /// of 5 in a unit with factor 12 is offered as 60; allocations of 36 and 24 leave this row
        /// at 3 and insert a row below it with 2, marked "Released" in column iColIndex.
        /// </summary>
        private void ReleaseAllocation(int iBodyId, int iRowIndex, int iColIndex, bool bForce)
        {
            int iItemId = grdBody.GetValue(iRowIndex, m_iItemCol);
            // Read in the row's own unit; multiplied into the base unit below when a conversion
            // entry exists.
            decimal dQty = Convert.ToDecimal(grdBody[iRowIndex, m_iQtyCol]);
            // Stays 1 when there is no unit column or no conversion entry for the row, so the
            // later divisions leave quantities unchanged.
            decimal dConvFactor = 1;
            if (m_iUnitCol > 0)
            {
                int iUnitId = grdBody.GetValue(iRowIndex, m_iUnitCol);
                if (m_lstUnitConversion.Count != 0)
                {
                    for (int iCount = 0; iCount < m_lstUnitConversion.Count; iCount++)
                    {
                        // Conversion entries are keyed by grid row index; the first match supplies
                        // the factor.
                        if (m_lstUnitConversion[iCount].ID == iRowIndex)
                        {
                            dQty *= Convert.ToDecimal(m_lstUnitConversion[iCount].Tag);
                            dConvFactor = Convert.ToDecimal(m_lstUnitConversion[iCount].Tag);
                            break;
                        }
                    }
                }
            }
            // The tag value comes from the column chosen by the general reference-tag preference.
            int iTagId = GetTagValue(iRowIndex, Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.General, (int)PreferenceSubCats.ReferenceTag), true);
            long iLoadedTranId = 0;
            // Only a saved body row with a positive id can be traced to a loaded source
            // transaction; otherwise iReleaseTransId stays 0.
            if (iBodyId > 0)
            {
                if (m_lstLoadedData.Count > 0)
                {
                    // When several loaded entries share the body id, the first one supplies the
                    // transaction id.
                    LoadedData[] arrLoaded = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray<LoadedData>();
                    if (arrLoaded.Length > 0)
                    {
                        iLoadedTranId = arrLoaded[0].transactionId;
                    }
                }
            }
            // Every allocation held for any row is passed to the dialog, and CurrentRow marks only
            // the edited one. StockAllocation is a reference type (it is used with "as"), so the
            // stored entry itself receives the fresh item, tag, base quantity and source
            // transaction, and keeps them even if the dialog is cancelled.
            List<StockAllocation> lstStockAllocationParams = new List<StockAllocation>();
            bool bRowExists = false;
            StockAllocation objStockAllocation = null;
            for (int iCount = 0; iCount < m_lstRelAllocation.Count; iCount++)
            {
                objStockAllocation = m_lstRelAllocation[iCount].Tag as StockAllocation;
                if (m_lstRelAllocation[iCount].ID == iRowIndex)
                {                    
                    bRowExists = true;

                    objStockAllocation.CurrentRow = true;                    
                    objStockAllocation.iTagId = iTagId;
                    objStockAllocation.iProductId = iItemId;
                    objStockAllocation.Qty = dQty;
                    objStockAllocation.iReleaseTransId = iLoadedTranId;
                }
                else
                {
                    objStockAllocation.CurrentRow = false;
                }
                lstStockAllocationParams.Add(objStockAllocation);
            }
            // A row without a stored allocation gets a fresh entry, so the dialog always receives
            // the current row.
            if (!bRowExists) //Current row is not in the list yet, so add it
            {                
                lstStockAllocationParams.Add(
                    new StockAllocation()
                    {
                        CurrentRow = true,
                        iTagId = iTagId,
                        iProductId = iItemId,
                        Qty = dQty,
                        iReleaseTransId = iLoadedTranId
                    });
            }
            wndStockAllocation objAllocation = new wndStockAllocation(lstStockAllocationParams.ToArray(), dtDate.Date);
            // Cancelling leaves the grid and lists as they are and skips both the Tab press and
            // the summary refresh at the end.
            if (objAllocation.ShowDialog() == false)
                return;

            // A null or empty result skips all row changes but still runs the Tab press and
            // summary refresh.
            if (objAllocation.StockAllocationDetails != null && objAllocation.StockAllocationDetails.Length != 0)
            {
                // Entry 0 belongs to the edited row; each further entry becomes a new row inserted
                // directly below.
                StockAllocation[] objDestAlloc = objAllocation.StockAllocationDetails;
                int iIndex = 0;
                for (; iIndex < m_lstRelAllocation.Count; iIndex++)
                {
                    if (m_lstRelAllocation[iIndex].ID == iRowIndex)
                    {
                        m_lstRelAllocation[iIndex].Tag = objDestAlloc[0];
                        break;
                    }
                }
                // The loop ran to the end without a match, so the row has no allocation entry yet
                // and one is appended.
                if (iIndex == m_lstRelAllocation.Count)
                {
                    m_lstRelAllocation.Add(new IdNamePair()
                    {
                        ID = iRowIndex,
                        Tag = objDestAlloc[0]
                    });
                }
                // Batch data is recorded only when the grid has a batch column and the first
                // allocation carries a positive batch id. It holds the allocated quantity and
                // dates built with the global calendar type.
                if (m_iBatchCol > 0 && objDestAlloc[0].BatchId > 0)
                {
                    for (iIndex = 0; iIndex < m_lstInvBatches.Count; iIndex++)
                    {
                        if (m_lstInvBatches[iIndex].ID == iRowIndex)
                        {
                            m_lstInvBatches[iIndex].Tag = new BatchData(objDestAlloc[0].BatchId, objDestAlloc[0].BatchNo, objDestAlloc[0].Qty, new Date(objDestAlloc[0].MfgDate, GlobalPref.CalType), new Date(objDestAlloc[0].ExpiryDate, GlobalPref.CalType), 0, 0, 0, 0);
                            break;
                        }
                    }
                    if (iIndex == m_lstInvBatches.Count)
                    {
                        m_lstInvBatches.Add(new IdNamePair()
                        {
                            ID = iRowIndex,
                            Tag = new BatchData(objDestAlloc[0].BatchId, objDestAlloc[0].BatchNo, objDestAlloc[0].Qty, new Date(objDestAlloc[0].MfgDate, GlobalPref.CalType), new Date(objDestAlloc[0].ExpiryDate, GlobalPref.CalType), 0, 0, 0, 0)
                        });
                    }

                    grdBody.SetCellText(iRowIndex, m_iBatchCol, objDestAlloc[0].BatchNo);
                }
                // Allocated quantities are in the base unit; dividing by dConvFactor shows them in
                // the row's unit again, e.g. 36 / 12 = 3. Gross is recomputed as that quantity
                // times the row's rate.
                grdBody.SetCellText(iRowIndex, m_iQtyCol, objDestAlloc[0].Qty/dConvFactor);
                if (m_iGrossCol > 0 && m_iRateCol > 0)
                {
                    grdBody.SetCellText(iRowIndex, m_iGrossCol, objDestAlloc[0].Qty / dConvFactor * Convert.ToDecimal(grdBody[iRowIndex, m_iRateCol]));
                }

                // If the edited row has stored links, each link's UsedValue becomes the first
                // allocation's base quantity. bLinksModified then makes every split row get its
                // own link set.
                bool bLinksModified = false;
                DataLink[] arrNewLinks = null;
                if (m_lstLinks.Count > 0)
                {
                    int iLinkEntry = 0;
                    for (; iLinkEntry < m_lstLinks.Count; iLinkEntry++)
                    {
                        if (m_lstLinks[iLinkEntry].ID == iRowIndex)
                        {
                            break;
                        }
                    }
                    if (iLinkEntry != m_lstLinks.Count)
                    {
                        arrNewLinks = m_lstLinks[iLinkEntry].Tag as DataLink[];
                        if (arrNewLinks != null && arrNewLinks.Length != 0)
                        {
                            for (int iLink = 0; iLink < arrNewLinks.Length; iLink++)
                            {
                                arrNewLinks[iLink].UsedValue = objDestAlloc[0].Qty;
                            }
                            m_lstLinks[iLinkEntry].Tag = arrNewLinks;
                            bLinksModified = true;
                        }
                        // The release entry at the same list position as the link entry is lowered
                        // to the allocated quantity only when it holds at least that much. The
                        // max-release cell then shows the new value.
                        if (m_iMaxReleaseCol > 0 && m_lstRelease.Count > iLinkEntry && (m_lstRelease[iLinkEntry].Tag as StockToRelease).Quantity >= objDestAlloc[0].Qty)
                        {
                            (m_lstRelease[iLinkEntry].Tag as StockToRelease).Quantity = objDestAlloc[0].Qty;
                            grdBody.SetCellText(iRowIndex, m_iMaxReleaseCol, objDestAlloc[0].Qty);
                        }
                    }
                }

                // Runs once for each allocation after the first. iCount 0 copies row iRowIndex
                // into iRowIndex+1, and iCount 1 copies that row into iRowIndex+2, so the new rows
                // follow the allocation order.
                for (int iCount = 0; iCount < objDestAlloc.Length - 1; iCount++)
                {
                    grdBody.DuplicateRows(iRowIndex + iCount);
                    // Column 0 holds the body id, which ReserveStock also reads from there;
                    // zeroing it leaves the copy without the source row's body id.
                    grdBody.SetCellText(iRowIndex + iCount + 1, 0, 0);
                    // Split rows take the allocation quantity converted back to the row's unit
                    // through dConvFactor, like the first row.
                    grdBody.SetCellText(iRowIndex + iCount + 1, m_iQtyCol, objDestAlloc[iCount + 1].Qty / dConvFactor);
                    grdBody.SetCellText(iRowIndex + iCount + 1, iColIndex, "Released");
                    IncrementIndices(iRowIndex + iCount, 1);

                    // These lists are indexed by position: the new row's entry is inserted at its
                    // own index and takes the Tag at position iRowIndex, the edited row's value.
                    // Empty lists are left alone.
                    if (m_lstNoBatches.Count > 0)
                    {
                        m_lstNoBatches.Insert(iRowIndex + iCount + 1, new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                            Tag = m_lstNoBatches[iRowIndex].Tag
                        });
                    }
                    if (m_lstNoExpiry.Count > 0)
                    {
                        m_lstNoExpiry.Insert(iRowIndex + iCount + 1, new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                            Tag = m_lstNoExpiry[iRowIndex].Tag
                        });
                    }
                    if (m_lstNoMfg.Count > 0)
                    {
                        m_lstNoMfg.Insert(iRowIndex + iCount + 1, new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                            Tag = m_lstNoMfg[iRowIndex].Tag
                        });
                    }
                    if (m_lstNoRma.Count > 0)
                    {
                        m_lstNoRma.Insert(iRowIndex + iCount + 1, new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                            Tag = m_lstNoRma[iRowIndex].Tag
                        });
                    }
                    if (m_lstNoBins.Count > 0)
                    {
                        m_lstNoBins.Insert(iRowIndex + iCount + 1, new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                            Tag = m_lstNoBins[iRowIndex].Tag
                        });
                    }

                    // Runs the grid's own cell-leave handler for the new row's quantity cell, and
                    // its unit cell if one exists, so the handling a user's edit of those cells
                    // would trigger also applies to the copy.
                    FGrid.CellLeaveEventArgs eInvoke = new FGrid.CellLeaveEventArgs(iRowIndex + iCount + 1, m_iQtyCol, null, "");
                    grdBody_CellLeave(grdBody, eInvoke);
                    if (m_iUnitCol > 0)
                    {
                        eInvoke = new FGrid.CellLeaveEventArgs(iRowIndex + iCount + 1, m_iUnitCol, null, "");
                        grdBody_CellLeave(grdBody, eInvoke);
                    }

                    if (bLinksModified)
                    {
                        // The first link entry already keyed to the new row's index is dropped. A
                        // fresh set, built from each of the edited row's links, is then added with
                        // UsedValue set to this allocation's quantity.
                        for (int iLinkEntry = 0; iLinkEntry < m_lstLinks.Count; iLinkEntry++)
                        {
                            if (m_lstLinks[iLinkEntry].ID == iRowIndex + iCount + 1)
                            {
                                m_lstLinks.RemoveAt(iLinkEntry);
                                break;
                            }
                        }
                        DataLink[] arrIterLinks = new DataLink[arrNewLinks.Length];
                        for (int iLink = 0; iLink < arrIterLinks.Length; iLink++)
                        {
                            arrIterLinks[iLink] = new DataLink(arrNewLinks[iLink]);
                            arrIterLinks[iLink].UsedValue = objDestAlloc[iCount + 1].Qty;
                        }
                        m_lstLinks.Add(new IdNamePair
                        {
                            ID = iRowIndex + iCount + 1,
                             Tag = arrIterLinks
                        });
                        // The new row also gets its own release entry with the edited row's base
                        // transaction and name and this allocation's quantity. That quantity is
                        // also written to its max-release cell.
                        if (m_iMaxReleaseCol > 0)
                        {
                            IdNamePair[] arrRows = m_lstRelease.Where(p => p.ID == iRowIndex).ToArray<IdNamePair>();
                            if (arrRows.Length != 0)
                            {
                                StockToRelease objSelRows = arrRows[0].Tag as StockToRelease;
                                StockToRelease objIterRows = new StockToRelease();
                                objIterRows.BaseTransactionId = objSelRows.BaseTransactionId;
                                objIterRows.Quantity = objDestAlloc[iCount + 1].Qty;
                                m_lstRelease.Add(new IdNamePair()
                                {
                                    ID = iRowIndex + iCount + 1,
                                     Name = arrRows[0].Name,
                                    Tag = objIterRows
                                });
                                grdBody.SetCellText(iRowIndex + iCount + 1, m_iMaxReleaseCol, objDestAlloc[iCount + 1].Qty);
                            }
                        }
                    }

                    // Stores this allocation under the new row's index, replacing an existing
                    // entry or appending one.
                    for (iIndex = 0; iIndex < m_lstRelAllocation.Count; iIndex++)
                    {
                        if (m_lstRelAllocation[iIndex].ID == iRowIndex + iCount + 1)
                        {
                            m_lstRelAllocation[iIndex].Tag = objDestAlloc[iCount + 1];
                            break;
                        }
                    }
                    if (iIndex == m_lstRelAllocation.Count)
                    {
                        m_lstRelAllocation.Add(new IdNamePair()
                        {
                            ID = iRowIndex + iCount + 1,
                             Tag = objDestAlloc[iCount + 1]
                        });
                    }
                    // For split rows, batch data and the batch cell are written whenever a batch
                    // column exists, whatever the batch id.
                    if (m_iBatchCol > 0)
                    {
                        for (iIndex = 0; iIndex < m_lstInvBatches.Count; iIndex++)
                        {
                            if (m_lstInvBatches[iIndex].ID == iRowIndex + iCount + 1)
                            {
                                m_lstInvBatches[iIndex].Tag = new BatchData(objDestAlloc[iCount + 1].BatchId, objDestAlloc[iCount + 1].BatchNo, objDestAlloc[iCount + 1].Qty, new Date(objDestAlloc[iCount + 1].MfgDate, GlobalPref.CalType), new Date(objDestAlloc[iCount + 1].ExpiryDate, GlobalPref.CalType), 0, 0, 0, 0);
                                break;
                            }
                        }
                        if (iIndex == m_lstInvBatches.Count)
                        {
                            m_lstInvBatches.Add(new IdNamePair()
                            {
                                ID = iRowIndex + iCount + 1,
                                Tag = new BatchData(objDestAlloc[iCount + 1].BatchId, objDestAlloc[iCount + 1].BatchNo, objDestAlloc[iCount + 1].Qty, new Date(objDestAlloc[iCount + 1].MfgDate, GlobalPref.CalType), new Date(objDestAlloc[iCount + 1].ExpiryDate, GlobalPref.CalType), 0, 0, 0, 0)
                            });
                        }
                        grdBody.SetCellText(iRowIndex + iCount + 1, m_iBatchCol, objDestAlloc[iCount+1].BatchNo);
                    }

                    // Totals and layout are refreshed inside the loop, once for each inserted row.
                    grdBody.RefreshTotals();
                    grdBody.UpdateLayout();
                    grdBody.InvalidateVisual();
                }
            }
            // The synthetic Tab PreviewKeyDown moves the grid on as if the user had pressed Tab;
            // the edited row's summary is refreshed afterwards.
            grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = UIElement.PreviewKeyDownEvent });
            SetSummaryInfo(0, iRowIndex, false);
        }
        /// <summary>
        /// Gathers reservation data for every edited body row and opens the reservation popup
        /// positioned on iRowIndex. The reserved details it returns are stored under consecutive
        /// row indices starting at iRowIndex. iBodyId is reassigned from column 0 for each row
        /// inside the loop.
        /// </summary>
        private void ReserveStock(int iBodyId, int iRowIndex, int iColIndex, bool bForce)
        {
            int iLastRow = grdBody.GetLastEditRowIndex();
            // One entry for each row from 0 to iLastRow-1; when iLastRow is 0 the popup receives
            // an empty array.
            Reservations[] arrReservation = new Reservations[iLastRow];
            int iIndex = 0;
            int iCount = 0;
            for (iIndex = 0; iIndex < iLastRow; iIndex++)
            {
                // A row's stored Reservations object is reused and its fields are overwritten
                // below; a row without one gets a new object.
                for (iCount = 0; iCount < m_lstReservation.Count; iCount++)
                {
                    if (m_lstReservation[iCount].ID == iIndex)
                    {
                        arrReservation[iIndex] = (Reservations)m_lstReservation[iCount].Tag;
                        break;
                    }
                }
                if (iCount == m_lstReservation.Count)
                {
                    arrReservation[iIndex] = new Reservations();
                }

                arrReservation[iIndex].ProductId = grdBody.GetValue(iIndex, m_iItemCol);
                // Starts in the row's unit and is scaled to the base unit by the row's conversion
                // factor, the same unit the popup returns.
                arrReservation[iIndex].Quantity = Convert.ToDecimal(grdBody[iIndex, m_iQtyCol]);
                // The due date is set only when body data exists for this row index.
                if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > iIndex && m_objTrans.BodyData[iIndex] != null)
                {
                    arrReservation[iIndex].DueDate = new Date(m_objTrans.BodyData[iIndex].DueDate, GlobalPref.CalType);
                }
                if (m_iUnitCol > 0)
                {
                    int iUnitId = grdBody.GetValue(iIndex, m_iUnitCol);
                    if (m_lstUnitConversion.Count != 0)
                    {
                        for (int iConversion = 0; iConversion < m_lstUnitConversion.Count; iConversion++)
                        {
                            if (m_lstUnitConversion[iConversion].ID == iIndex)
                            {
                                arrReservation[iIndex].Quantity *= Convert.ToDecimal(m_lstUnitConversion[iConversion].Tag);
                                break;
                            }
                        }
                    }
                }
                // The inventory tag value and its display text are taken from the column of the
                // InvTag preference.
                arrReservation[iIndex].InvTagId = GetTagValue(iIndex, GlobalPref.Pref.InvTag, true);
                if (m_iBatchCol > 0)
                {
                    arrReservation[iIndex].BatchNo = Convert.ToString(grdBody.GetText(iIndex, m_iBatchCol));
                    // The batch id comes from the batch data stored for the row, when there is
                    // any; the batch number is taken from the cell text.
                    IdNamePair[] arrBatch = m_lstInvBatches.Where(p => p.ID == iIndex).ToArray<IdNamePair>();
                    if (arrBatch.Length != 0)
                    {
                        arrReservation[iIndex].BatchId = (arrBatch[0].Tag as BatchData).BatchId;
                    }
                }
                if (m_iBinsCol > 0)
                {
                    IdNamePair[] arrBins = m_lstBins.Where(p => p.ID == iIndex).ToArray<IdNamePair>();
                    if (arrBins.Length != 0)
                    {
                        arrReservation[iIndex].Bins = arrBins[0].Tag as BinsQuantity[];
                    }
                }

                // A positive body id found in the loaded data links the reservation to its source
                // transaction; otherwise ReqTransactionId is 0.
                iBodyId = Convert.ToInt32(grdBody[iIndex, 0]);
                long iLoadedTranId = 0;
                if (iBodyId > 0)
                {
                    LoadedData[] arrLoaded = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray<LoadedData>();
                    if (arrLoaded.Length > 0)
                    {
                        iLoadedTranId = arrLoaded[0].transactionId;
                    }
                }
                arrReservation[iIndex].ReqTransactionId = iLoadedTranId;

                arrReservation[iIndex].InvTagName = GetTagText(iIndex, GlobalPref.Pref.InvTag);
            }
            // Works out where the inventory tag sits. The default is NO. YES applies when a tag
            // header field, other than those with FieldId 3 or 4, uses the inventory tag's master
            // type. YES_BODY applies when a body tag column does, and because that check runs
            // second it wins when both match.
            HeaderFieldProperties[] arrTagHeaders = m_lstHeaderFields.Where(p => p.DataTypeId == (int)DataTypes.Tag &&
                p.MasterTypeId > 0 && p.FieldId != 3 && p.FieldId != 4).ToArray<HeaderFieldProperties>();
            InvTagInVoucher eInvTagInVch = InvTagInVoucher.NO;
            if (arrTagHeaders.Length != 0)
            {
                iIndex = 0;
                while (iIndex < arrTagHeaders.Length)
                {
                    if (arrTagHeaders[iIndex].MasterTypeId == GlobalPref.Pref.InvTag)
                    {
                        eInvTagInVch = InvTagInVoucher.YES;
                        break;
                    }
                    iIndex++;
                }
            }
            iIndex = 0;
            while (iIndex < m_lstTagsColIndex.Count)
            {
                if (grdBody.Columns[m_lstTagsColIndex[iIndex]].MasterTypeId == GlobalPref.Pref.InvTag)
                {
                    eInvTagInVch = InvTagInVoucher.YES_BODY;
                    break;
                }
                iIndex++;
            }
            bool? bStatus = false;
            Reservations[] arrResSet = null;
            try
            {
                // The fifth argument is true when bForce is set or the reserve-flags value is not
                // 2. The shortfall argument tests the AllowShortFall bit of the inventory flags,
                // and the last two report whether bin and batch columns exist.
                Focus.Transactions.UI.VoucherPopups.Reservation objReserve = new
                Focus.Transactions.UI.VoucherPopups.Reservation(arrReservation,
                m_objTrans.Header.VoucherType, eInvTagInVch, iRowIndex,
                (bForce || m_objVoucherSettings.Inventory.ReserveFlags != 2)?true:false, m_bInwardsDoc,
                m_objTrans.Header.HeaderId,
                ((m_objVoucherSettings.Inventory.InventoryFlag & (ulong)InventoryFlags.AllowShortFall) == (ulong)InventoryFlags.AllowShortFall), dtDate.Date,
                    (m_iBinsCol > 0), (m_iBatchCol > 0));
                bStatus = objReserve.Status;
                arrResSet = objReserve.ReservedDetails;
                // A false status applies nothing: focus moves on with Tab and the method returns.
                // A null status does not equal false, so it continues.
                if (bStatus == false)
                {
                    grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = UIElement.PreviewKeyDownEvent });
                    return;
                }
            }
            catch (Exception ex)
            {
                // After the message, execution continues. If the exception came before
                // ReservedDetails was read, arrResSet is still null and the else branch removes
                // the row's reservation.
                FControls.FMessageBox.Show("An error occurred while reserving the stock.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (arrResSet != null && arrResSet.Length != 0)
            {
                // Every returned quantity is divided by the factor stored for iRowIndex, including
                // entries that will be stored under later rows. For example, 60 reserved with a
                // factor of 12 becomes 5.
                if (m_iUnitCol > 0)
                {
                    IdNamePair[] arrUnitConv = m_lstUnitConversion.Where(p => p.ID == iRowIndex).ToArray<IdNamePair>();
                    if (arrUnitConv.Length != 0)
                    {
                        iIndex = 0;
                        while (iIndex < arrResSet.Length)
                        {
                            arrResSet[iIndex].Quantity /= (decimal)arrUnitConv[0].Tag;
                            iIndex++;
                        }
                    }
                }
                // Finds the body column holding the inventory tag; the loop has no break, so the
                // last matching column wins, and -1 means none.
                int iInvTagColIndex = -1;
                for (iCount = 0; iCount < m_lstTagsColIndex.Count; iCount++)
                {
                    if (((FieldProperties)grdBody.Columns[m_lstTagsColIndex[iCount]].Tag).MasterTypeId == GlobalPref.Pref.InvTag)
                    {
                        iInvTagColIndex = m_lstTagsColIndex[iCount];
                    }
                }
                // When the first reserved entry names another inventory tag than the row, the
                // row's tag cell is updated. The cell-leave handler then runs for the row's
                // quantity column.
                if (iInvTagColIndex != -1 && grdBody.GetValue(iRowIndex, iInvTagColIndex) != arrResSet[0].InvTagId)
                {
                    grdBody.SetCellText(iRowIndex, iInvTagColIndex, arrResSet[0].InvTagId);
                    FGrid.CellLeaveEventArgs eInvokeTagLeave = new FControls.FGrid.CellLeaveEventArgs(iRowIndex, m_iQtyCol, null, "");
                    grdBody_CellLeave(grdBody, eInvokeTagLeave);
                }
                // Entry k of the result is stored under row iRowIndex + k, replacing that row's
                // reservation or appending a new one.
                iIndex = 0;
                while (iIndex < arrResSet.Length)
                {
                    for (iCount = 0; iCount < m_lstReservation.Count; iCount++)
                    {
                        if (m_lstReservation[iCount].ID == iRowIndex + iIndex)
                        {
                            m_lstReservation[iCount].Tag = arrResSet[iIndex];
                            break;
                        }
                    }
                    if (iCount == m_lstReservation.Count)
                    {
                        IdNamePair objNameVal = new IdNamePair();
                        objNameVal.ID = iRowIndex + iIndex;
                        objNameVal.Tag = arrResSet[iIndex];
                        m_lstReservation.Add(objNameVal);
                    }
                    iIndex++;
                }
            }
            else
            {
                // With no reserved details, the first reservation stored for the row is removed
                // and its iColIndex cell is cleared; when none exists, nothing changes.
                for (int iReservation = 0; iReservation < m_lstReservation.Count; iReservation++)
                {
                    if (m_lstReservation[iReservation].ID == iRowIndex)
                    {
                        m_lstReservation.RemoveAt(iReservation);
                        grdBody.SetCellText(iRowIndex, iColIndex, "");
                        break;
                    }
                }
            }
            grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = UIElement.PreviewKeyDownEvent });
        }
        /// <summary>
        /// Handles the grid's master-edit event. When e.Name is not the empty string (null
        /// included) and the quick-create preference equals 1, the sender, cast to FOptionControl,
        /// opens its search with that name and nothing else happens. Otherwise a wndUserMaster is
        /// built from the name, or from e.MasterId when the name is empty.
        /// </summary>
        private void grdBody_EditingMaster(object sender, FGrid.MasterEditEventArgs e)
        {
            wndUserMaster wndMaster = null;
            if (e.Name != string.Empty)
            {
                //quick create
                if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Vouchers, (int)PreferenceSubCats.QuickCreateMastersAtVouchers) == 1)
                {
                    (sender as FOptionControl).OpenSearch(e.Name, null);
                    return;
                }
                wndMaster = new wndUserMaster(e.MasterTypeId, 0, e.Name);
            }
            else
            {
                wndMaster = new wndUserMaster(e.MasterTypeId, 0, e.MasterId);
            }
            // The window is shown modally only when it reports that it can be. After a save,
            // e.MasterId goes into the current cell and every m_lstMasterVars entry with this
            // master type is removed.
            if (wndMaster.CanMasterShowdialog)
            {
                wndMaster.ShowDialog();
                if (wndMaster.DesignLayoutResults.Saved)
                {
                    grdBody.SetCellText(grdBody.CurrentRowIndex, grdBody.CurrentColumnIndex, e.MasterId);
                    for (int iCount = 0; iCount < m_lstMasterVars.Count; iCount++)
                    {
                        if (m_lstMasterVars[iCount].MasterTypeId == e.MasterTypeId)
                        {
                            m_lstMasterVars.RemoveAt(iCount);
                            // Stepping back after RemoveAt keeps the element that moved into this
                            // index from being skipped.
                            iCount--;
                        }
                    }
                }
            }
        }
        #endregion
    }
}

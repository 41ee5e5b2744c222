/*
 * Handles events for the transaction body grid. During row filling it sets the row index to -1 for
 * three specific values. When a batch or bin popup is deleted, it clears that assignment and the
 * row's reservation. On focus it adjusts the header and footer layout. On forced cell entry it
 * calls a loader chosen by the column's field ID. Deletion and cell entry both treat the grid row
 * index as the ID that links a row to its entries in shared per-row lists such as m_lstInvBatches,
 * m_lstBins, m_lstBins2 and m_lstReservation.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using Focus.Common;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : ITabMdi
    {
        #region EVENTS
        void GrdBody_RowFilling(object sender, FControls.FGrid.RowDeletingEventArgs e)
        {
            // The row index is compared with the quantity, rate and gross column indices, and on a
            // match it is replaced with -1.
            if ((e.RowIndex == m_iQtyCol) || (e.RowIndex == m_iRateCol) ||
                (e.RowIndex == m_iGrossCol)) e.RowIndex = -1;
        }

        void GrdBody_PopupDeleting(object sender, FControls.FGrid.ClickEventArgs e)
        {
            bool bRefreshReservation = false;

            // For example, if row 3 has a batch entry with ID 3, that entry is found by scanning
            // the list, its cell is blanked and it is removed.
            if (e.ColumnIndex == m_iBatchCol)
            {
                //find the batch matching this row (we can't call RemoveAt() on e.ID because
                //RemoveAt expects the index of the item in m_lstInvBatches)
                for (int i = 0; i < m_lstInvBatches.Count; ++i)
                {
                    if (m_lstInvBatches[i].ID == e.RowIndex)
                    {
                        grdBody.SetCellText(e.RowIndex, m_iBatchCol, "", true);
                        m_lstInvBatches.RemoveAt(i);
                        bRefreshReservation = true;
                        break;
                    }
                }
            }
            else if ((e.ColumnIndex == m_iBinsCol) || (e.ColumnIndex == m_iBins2Col))
            {
                // Both bin lists are searched, so a row with entries in m_lstBins and m_lstBins2
                // loses both, but only the clicked bin column's cell is blanked.
                for (int i = 0; i < m_lstBins.Count; ++i)
                {
                    if (m_lstBins[i].ID == e.RowIndex)
                    {
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        m_lstBins.RemoveAt(i);
                        bRefreshReservation = true;
                        break;
                    }
                }
                for (int i = 0; i < m_lstBins2.Count; ++i)
                {
                    if (m_lstBins2[i].ID == e.RowIndex)
                    {
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        m_lstBins2.RemoveAt(i);
                        bRefreshReservation = true;
                        break;
                    }
                }
            }
            //to refresh reservation
            if (bRefreshReservation && (m_iReserveCol > 0))
            {
                grdBody.SetCellText(e.RowIndex, m_iReserveCol, "", true);
                for (int i = 0; i < m_lstReservation.Count; ++i)
                {
                    if (m_lstReservation[i].ID == e.RowIndex)
                    {
                        m_lstReservation.RemoveAt(i);
                        grdBody.SetCellText(e.RowIndex, m_iReserveCol, "", true);
                    }
                }
            }
        }

        void GrdBody_GotFocus(object sender, RoutedEventArgs e)
        {
            // The header is minimized only when the toggle button shows "2". The footer is always
            // restored to its non-maximized state.
            if (btnToggleHeader.Content == (object)"2") MinimizeHeader();
            MaximizeFooter(false);
        }
        #endregion Events

        private async void grdBody_ForcedCellEnter(object sender, FControls.FGrid.CellEnterEventArgs e)
        {
            // Read-only grids and voucher types whose high byte is 0x2C get no popup loading at
            // all.
            if (grdBody.ReadOnly || (m_iVoucherType & 0xFF00) == 0x2C00) return;

            //get ID
            int iBodyId = Convert.ToInt32(grdBody[e.RowIndex, 0]);
            // Each column's Tag carries its FieldProperties, and the FieldId in it selects the
            // action below.
            var objProp = (Focus.Transactions.DataStructs.FieldProperties)((FControls.FGrid)sender).Columns[e.ColumnIndex].Tag;

            switch ((VTFIELDID)objProp.FieldId)
            {
                case VTFIELDID.VTF_RESERVATION:
                    ReserveStock(iBodyId, e.RowIndex, e.ColumnIndex, true);
                    break;
                case VTFIELDID.VTF_BILLTRACK:
                    await AdjustBill(iBodyId, e.RowIndex, e.ColumnIndex, true);
                    break;
                case VTFIELDID.VTF_LINKDOCID:
                    // Rows listed in m_lstFreeRows do not load links.
                    if (m_lstFreeRows.Where(p => p.ID == e.RowIndex).ToArray().Length > 0) break;
                    await LoadLink(objProp);
                    break;
                case VTFIELDID.VTF_BIN2:
                    LoadBins2(e.RowIndex, false, true);
                    break;
                case VTFIELDID.VTF_BIN1:
                    LoadBins(e.RowIndex, false, true);
                    break;
                case VTFIELDID.VTF_ITBATCHID:
                    // This expects m_lstNoBatches to hold an entry for the row; its Tag flags rows
                    // without batches. A flagged row returns early unless the document is inward,
                    // in which case the cell is made read-only but batches still load.
                    if ((bool)m_lstNoBatches.Where(p => p.ID == e.RowIndex).ToArray()[0].Tag)
                    {
                        if (!m_bInwardsDoc) return;
                        e.ReadOnly = true;
                    }
                    else if (m_bInwardsDoc) e.ReadOnly = false;
                    await LoadBatches(e.RowIndex, e.ColumnIndex, iBodyId, true, false);
                    break;
                case VTFIELDID.VTF_QCREFTYPE:
                    LoadQC(e.RowIndex, e.ColumnIndex);
                    break;
            }
        }

        private void LoadQC(int iRowIndex, int iColIndex)
        {
        }
    }
}

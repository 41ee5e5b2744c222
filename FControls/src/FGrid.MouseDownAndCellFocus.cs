/*
 * Handles mouse presses and focus changes on the grid, and moves edited values between the
 * floating editor controls and the cell store m_arrData. MainGrid_PreviewMouseDown turns the
 * pointer into a grid cell, adding the vertical scroll offset except over the header and frozen
 * rows. On right presses it fills the context menu; on other presses it sorts, selects rows,
 * toggles tree nodes or moves the current cell, raising CellLeave, click and selection events.
 * FGrid_CellLeave takes the editor in a CellLeaveEventArgs, normalises its value per column type,
 * and writes it to m_arrData and, through reflection, to the bound data source. FGrid_CellEnter
 * and FGrid_LostFocus share the m_bIsFocus flag with it, so losing keyboard focus raises CellLeave
 * once per entered cell. Grid row 0 is the header, so a record index is the grid row minus one;
 * with a row header column, a data column index is the grid column minus one.
 */
using Focus.Common.DataStructs;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace FControls
{
    /// <summary>
    /// User Control used for displaying Record sets 
    /// </summary>
    public partial class FGrid : Grid
    {
        #region Mouse events for cell select, Row select

        /// <summary>
        /// This event is called whenevery the mouse is clicked on the Main grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both stay -1 until GetCellIndex fills them from the press position.
            int iRowIndex = -1;
            int iColumnIndex = -1;

            try
            {
                // Cleared on every press; only the row-selection path below sets it again, and
                // FGrid_CellLeave reads it to skip storing an option editor's value during a
                // row-selection click.
                m_blnHighlightSelectedRow = false;
                // A right press only prepares the items of m_mnuFreeze for the clicked cell,
                // raises RightClick and marks the event handled, so none of the left-press
                // handling below runs for it.
                if (e.RightButton == MouseButtonState.Pressed) // for right clicking
                {
                    Point location = Mouse.GetPosition(this);
                    GetXLocation(ref location);

                    // When m_iFreezeRowIndex is above 0, a point inside the frozen band keeps its
                    // screen Y because those rows do not scroll; only points below
                    // GetRowHeight(m_iFreezeRowIndex + 1) get the vertical scroll offset. Without
                    // that, the offset is always added.
                    if (m_iFreezeRowIndex > 0)
                    {
                        if (location.Y > GetRowHeight(m_iFreezeRowIndex + 1))
                        {
                            location.Y = location.Y + m_dScrVert;
                        }
                    }
                    else
                    {
                        location.Y = location.Y + m_dScrVert;
                    }

                    // Converts the content-space point into grid row and column indices, where row
                    // 0 is the header.
                    GetCellIndex(location.X, location.Y, ref iRowIndex, ref iColumnIndex, true, true);

                    // A press in the header band on row 0 offers freezing or unfreezing columns up
                    // to the pressed one.
                    if (location.Y - m_dScrVert <= m_arrRowHeight[0] && iRowIndex == 0)
                    {
                        // The corner cell above the row header gets no menu, and the handler
                        // returns without marking the event handled.
                        if (RowHeaderVisible && iColumnIndex == 0) return;

                        // Tag 1 marks the item as an unfreeze action and 0 as a freeze action; the
                        // column name comes from the data column, one less than the grid column
                        // when the row header is shown.
                        if (m_iFreezeColIndex == iColumnIndex)
                        {
                            m_miFreezeColumn.Tag = 1;
                            m_miFreezeColumn.Header = RowHeaderVisible ? "Unfreeze upto " + GetColumnName(iColumnIndex - 1)
                                : "Unfreeze  upto " + GetColumnName(iColumnIndex);
                        }
                        else
                        {
                            m_miFreezeColumn.Tag = 0;
                            m_miFreezeColumn.Header = RowHeaderVisible ? "Freeze upto " + GetColumnName(iColumnIndex - 1)
                                : "Freeze  upto " + GetColumnName(iColumnIndex);
                        }

                        m_miFreezeRow.Visibility = Visibility.Collapsed;
                        m_miFreezeColumn.Visibility = Visibility.Visible;

                        m_objGridIndex.iCuurentColIndex = iColumnIndex;
                    }
                    else if (iColumnIndex == 0)
                    {
                        // A press in the first grid column offers freezing rows; here the Tag
                        // values are the reverse of the column item: 0 for unfreeze and 1 for
                        // freeze.
                        if (m_iFreezeRowIndex == iRowIndex)
                        {
                            m_miFreezeRow.Header = "Unfreeze Row";
                            m_miFreezeRow.Tag = 0;
                        }
                        else
                        {
                            m_miFreezeRow.Header = "Freeze Row";
                            m_miFreezeRow.Tag = 1;
                        }

                        m_miFreezeRow.Visibility = Visibility.Visible;
                        m_miFreezeColumn.Visibility = Visibility.Collapsed;

                        // Storing the row lets the menu handlers and RightClick see it; presses on
                        // other cells leave the stored indices unchanged.
                        m_objGridIndex.iCurrentRowIndex = iRowIndex;
                    }

                    // The indices are record-based: the header row is removed by the first minus
                    // one and the row header column by the second. For example, grid cell (3, 2)
                    // with a row header is reported as (2, 1). They come from m_objGridIndex, so a
                    // body cell outside the first column reports the last stored position.
                    OnRightClick(new RightClickEventArgs(m_objGridIndex.iCurrentRowIndex - 1, RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex));

                    // The Delete item is added once and then stays in the menu; detaching the
                    // Click handler before attaching it keeps it from being subscribed twice.
                    if (AllowUserToDeleteRows && iColumnIndex == 0)
                    {
                        if (!m_mnuFreeze.Items.Contains(m_miDelete))
                        {
                            m_miDelete.Header = "Delete row";
                            m_miDelete.Tag = 0;
                            m_miDelete.Foreground = Brushes.Black;
                            m_miDelete.Click -= m_miDelete_Click;
                            m_miDelete.Click += m_miDelete_Click;
                            m_mnuFreeze.Background = Brushes.White;
                            m_mnuFreeze.Items.Add(m_miDelete);
                        }
                    }

                    // Header cells other than the corner get a Filter item; its handler is
                    // detached and reattached on each press, so one click runs it once.
                    if (iRowIndex == 0 && iColumnIndex > 0) // for filter cell
                    {
                        m_miFilter.Header = "Filter";
                        m_miFilter.Tag = 0;
                        m_miFilter.Foreground = Brushes.Black;
                        m_miFilter.Click -= m_miFilter_Click;
                        m_miFilter.Click += m_miFilter_Click;
                        m_mnuFreeze.Background = Brushes.White;

                        if (!m_mnuFreeze.Items.Contains(m_miFilter)) m_mnuFreeze.Items.Add(m_miFilter);
                    }
                    else if (iRowIndex > 0 && iColumnIndex == 0) // for insert cell
                    {
                        // Data rows in the first grid column get an Insert row item, added once;
                        // it stays collapsed while DonotAllowToInsertRow is set.
                        if (!m_mnuFreeze.Items.Contains(m_miInsert))
                        {
                            m_miInsert.Header = "Insert row";
                            m_miInsert.Tag = 0;
                            m_miInsert.Foreground = Brushes.Black;

                            if (DonotAllowToInsertRow)
                            {
                                m_miInsert.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                m_miInsert.Visibility = Visibility.Visible;
                            }

                            m_miInsert.Click -= m_miInsert_Click;
                            m_miInsert.Click += m_miInsert_Click;
                            m_mnuFreeze.Background = Brushes.White;
                            m_mnuFreeze.Items.Add(m_miInsert);
                        }
                    }
                    else
                    {
                        // Any other cell removes the Filter and Insert row items, found by their
                        // header text.
                        for (int i = 0; i < m_mnuFreeze.Items.Count; i++)
                        {
                            if (Convert.ToString(((MenuItem)m_mnuFreeze.Items[i]).Header) == "Filter")
                            {
                                m_mnuFreeze.Items.RemoveAt(i);
                            }
                        }

                        for (int i = 0; i < m_mnuFreeze.Items.Count; i++)
                        {
                            if (Convert.ToString(((MenuItem)m_mnuFreeze.Items[i]).Header) == "Insert row")
                            {
                                m_mnuFreeze.Items.RemoveAt(i);
                            }
                        }
                    }
                    // Marking the press handled stops it from reaching other handlers.
                    e.Handled = true;
                    return;
                }

                // Left-press handling continues only when the event source is exactly a plain
                // Grid; presses routed from editors, other elements or a Grid subclass such as
                // this control stop here.
                if ((e.Source as UIElement).GetType() != typeof(System.Windows.Controls.Grid)) return;

                // MouseButtonState has only these two values, so this test passes for every press
                // that was not handled as a right press.
                if (e.LeftButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Released)
                {
                    // A press closes the search popup, clears the hit list and sets both entries
                    // of m_arrSearchIndex to -1.
                    if (popupSearch.Visibility == Visibility.Visible)
                    {
                        popupSearch.Visibility = Visibility.Hidden;
                        if (m_lstSearchIndex != null && m_lstSearchIndex.Count > 0)
                            m_lstSearchIndex.Clear();

                        if (m_arrSearchIndex != null && m_arrSearchIndex.Length > 0)
                        {
                            m_arrSearchIndex[0] = -1;
                            m_arrSearchIndex[1] = -1;
                        }
                    }

                    Point location = e.GetPosition(this);
                    GetXLocation(ref location);

                    // Any frozen rows (index above -1) are considered here, and the scroll offset
                    // is added only below both the header and the frozen band; header presses keep
                    // their screen Y.
                    if (m_iFreezeRowIndex > -1)
                    {
                        double dblFrozenRowHeight = GetRowHeight(m_iFreezeRowIndex + 1);
                        if (location.Y >= m_arrRowHeight[0] && dblFrozenRowHeight < location.Y) location.Y = location.Y + m_dScrVert;
                    }
                    else if (location.Y >= m_arrRowHeight[0]) location.Y = location.Y + m_dScrVert;

                    GetCellIndex(location.X,
                        location.Y,
                        ref iRowIndex,
                        ref iColumnIndex,
                        true,
                        true);
                    // With the row header shown, grid column 0 has no column entry, so objColumns
                    // stays a new default GridColumnDetails; otherwise grid column n maps to
                    // Columns[n - 1].
                    GridColumnDetails objColumns = new GridColumnDetails();
                    if (RowHeaderVisible)
                    {
                        if (iColumnIndex > 0)
                            objColumns = Columns[iColumnIndex - 1];
                    }
                    else objColumns = Columns[iColumnIndex];

                    // A press in the header band that is not on a column-resize cursor sorts or
                    // selects the column, then returns.
                    if (location.Y <= m_arrRowHeight[0] && Cursor != Cursors.SizeWE)
                    {
                        // Remembers the column as the source of a possible drag reorder.
                        m_iReorderSourceColumn = iColumnIndex;
                        // Sorting happens only for sortable columns when
                        // GetColumnLocationForSorting accepts the point. Each sort toggles
                        // m_bAscending, so repeated presses alternate the direction, and
                        // SortColumn is stored as a data column index.
                        if (objColumns.Sort && GetColumnLocationForSorting(location, location.Y))
                        {
                            SortGrid(iColumnIndex);
                            m_iFillColumn = 0;
                            SortColumn = RowHeaderVisible ? iColumnIndex - 1 : iColumnIndex;
                            m_bAscending = m_bAscending ? false : true;
                        }
                        else
                        {
                            // Otherwise m_iFillColumn is set to 2, and CellLeave is raised for the
                            // previously focused cell together with its editor control.
                            m_iFillColumn = 2;
                            // For the first data column, the previous row is reported when one
                            // exists, else the current row; the minus one turns it into a record
                            // index. For example, previous row 4 gives record 3.
                            int m_iTempRowIndex = (m_objGridIndex.iPrevRowIndex < 0 ? m_objGridIndex.iCurrentRowIndex : m_objGridIndex.iPrevRowIndex) - 1;

                            if (RowHeaderVisible)
                            {
                                OnCellLeave(new CellLeaveEventArgs(
                                    m_objGridIndex.iCuurentColIndex == 1 ? m_iTempRowIndex : m_objGridIndex.iCurrentRowIndex - 1,
                                    m_objGridIndex.iCuurentColIndex - 1,
                                    m_objStoreControls.CurrentControl,
                                    Columns[m_objGridIndex.iCuurentColIndex - 1].Name));
                            }
                            else
                            {
                                OnCellLeave(new CellLeaveEventArgs(
                                    m_objGridIndex.iCuurentColIndex == 0 ? m_iTempRowIndex : m_objGridIndex.iCurrentRowIndex - 1,
                                    m_objGridIndex.iCuurentColIndex,
                                    m_objStoreControls.CurrentControl,
                                    Columns[m_objGridIndex.iCuurentColIndex].Name));
                            }
                        }

                        // The focus rectangle and the editor are hidden because a header press
                        // leaves no current cell.
                        m_rectGotFocus.Visibility = Visibility.Hidden;

                        if (m_objStoreControls.CurrentControl != null)
                        {
                            m_objStoreControls.CurrentControl.Visibility = Visibility.Hidden;

                            // Text editors are matched by exact type. When a row is current, they
                            // write their text straight back into m_arrData at the current grid
                            // row and column and are then emptied.
                            if (m_objStoreControls.CurrentControl.GetType() == typeof(TextBox))
                            {
                                if (m_objGridIndex.iCurrentRowIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = ((TextBox)m_objStoreControls.CurrentControl).Text;
                                    ((TextBox)m_objStoreControls.CurrentControl).Text = string.Empty;
                                }
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FTextBox))
                            {
                                if (m_objGridIndex.iCurrentRowIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = ((FTextBox)m_objStoreControls.CurrentControl).Text;
                                    ((FTextBox)m_objStoreControls.CurrentControl).Text = string.Empty;
                                }
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FPasswordBox))
                            {
                                if (m_objGridIndex.iCurrentRowIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = ((FPasswordBox)m_objStoreControls.CurrentControl).Text;
                                    ((FPasswordBox)m_objStoreControls.CurrentControl).Text = string.Empty;
                                }
                            }
                        }

                        // Current row -1 marks the column header as selected rather than a cell.
                        m_objGridIndex.iCuurentColIndex = iColumnIndex;
                        m_objGridIndex.iCurrentRowIndex = -1;
                        InvalidateVisual();

                        // The row test is always true here because the row was just set to -1. A
                        // double press on the header therefore raises DoubleClick with row -1 and
                        // the data column index.
                        if (e.ClickCount == 2 && m_objGridIndex.iCurrentRowIndex == -1)
                        {
                            OnDoubleClick(new DoubleClickEventArgs(m_objGridIndex.iCurrentRowIndex, m_objGridIndex.iCuurentColIndex - (RowHeaderVisible ? 1 : 0)));
                        }

                        return;
                    }

                    // Body presses reset m_iFillColumn to 0.
                    m_iFillColumn = 0;

                    // In a tree grid, each row stores the toggle and checkbox positions as two
                    // numbers joined by FConvert.SPLIT_CHAR. The press point is shifted back by
                    // both scroll offsets before it is compared with them.
                    if (m_iTreeColumnIndex > -1 && iRowIndex > 0)
                    {
                        Point ptDown = e.GetPosition(this);
                        string[] strExpand = m_arrNodeRectangle[iRowIndex].ToString().Split(FConvert.SPLIT_CHAR);
                        double dTemp = location.Y - m_dScrVert;

                        // The expander hit box is 10 by 10 from its stored corner. For example, a
                        // corner at 40,100 takes presses from 40 to 50 across and 100 to 110 down,
                        // and toggles record iRowIndex - 1.
                        if (location.X - m_dScrHorz >= Convert.ToDouble(strExpand[0]) && location.X - m_dScrHorz <= (Convert.ToDouble(strExpand[0]) + 10)
                            && dTemp >= Convert.ToDouble(strExpand[1]) && dTemp <= (Convert.ToDouble(strExpand[1]) + 10))
                        {
                            MakeNodeExpandOrCollapse(iRowIndex - 1);
                            InvalidateVisual();
                            if (m_objStoreControls.CurrentControl != null) m_objStoreControls.CurrentControl.Visibility = Visibility.Hidden;
                            return;
                        }

                        // The checkbox hit box is 15 by 15; a hit checks or unchecks the row's
                        // record and ends the press.
                        strExpand = m_arrCheckboxPosition[iRowIndex].ToString().Split(FConvert.SPLIT_CHAR);
                        if (location.X - m_dScrHorz >= Convert.ToDouble(strExpand[0]) && location.X - m_dScrHorz <= (Convert.ToDouble(strExpand[0]) + 15)
                            && dTemp >= Convert.ToDouble(strExpand[1]) && dTemp <= (Convert.ToDouble(strExpand[1]) + 15))
                        {
                            CheckUncheck(iRowIndex - 1);
                            InvalidateVisual();
                            return;
                        }
                    }

                    // On a resize cursor the press starts a column resize: the column is
                    // remembered and no cell is selected.
                    if (Cursor == Cursors.SizeWE)
                    {
                        if (m_rectGotFocus.Visibility == Visibility.Visible) m_rectGotFocus.Visibility = Visibility.Hidden;
                        m_iDragColIndex = iColumnIndex;
                        return;
                    }

                    // A press on a row beyond the frozen rows whose screen Y still lies within
                    // RowHeight of the top only records the drag column and stops.
                    if (iRowIndex > m_iFreezeRowIndex && location.Y - m_dScrVert <= RowHeight)
                    {
                        m_iDragColIndex = iColumnIndex; return;
                    }

                    if (m_iFreezeColIndex > -1 && m_dScrHorz > 0)
                    {
                        GetFrozenColumnWidth(iColumnIndex);
                    }

                    if (m_iFreezeRowIndex > -1 && m_dScrVert > 0)
                    {
                        GetRowHeight(m_iFreezeRowIndex + 1);
                    }

                    // The old current cell becomes the previous one before the new one is stored;
                    // the CellLeave row choice and the option-editor reset below read this
                    // previous cell.
                    m_objGridIndex.iPrevRowIndex = m_objGridIndex.iCurrentRowIndex;
                    m_objGridIndex.iPrevColIndex = m_objGridIndex.iCuurentColIndex;
                    m_objGridIndex.iCurrentRowIndex = iRowIndex;
                    m_objGridIndex.iCuurentColIndex = iColumnIndex;
                    m_objGridPosition.dblPeviousXLocation = m_objGridPosition.dblCurrnetXLocation;
                    m_objGridPosition.dblPreviousYLocation = m_objGridPosition.dblCurrnetYLocation;
                    // The X field receives GetRowHeight of the row and the Y field
                    // getColumnLocation of the column, and the old values are kept as the previous
                    // ones.
                    m_objGridPosition.dblCurrnetXLocation = GetRowHeight(iRowIndex);
                    m_objGridPosition.dblCurrnetYLocation = getColumnLocation(iColumnIndex, false);

                    // Cleared on every body press; set only when a Ctrl press adds a row to the
                    // selection.
                    m_bCtrlSelectedRow = false;
                    // Single presses on the row header, or any single press in CellSelect mode,
                    // select a row; double presses skip this block.
                    if ((RowHeaderVisible && iColumnIndex == 0 && e.ClickCount < 2)
                        || (RowSelectionMode == SelectionMode.CellSelect && e.ClickCount < 2))
                    {
                        // Remembers the row as the source of a possible row reorder and turns on
                        // row highlighting.
                        m_iReorderSourceRow = m_objGridIndex.iCurrentRowIndex;

                        m_blnHighlightSelectedRow = true;

                        // m_strSelectedRow holds the selected grid rows, each wrapped in
                        // FConvert.SEPARATOR. Writing S for the separator, rows 3 and 5 give
                        // S3S5S, and a lookup for row 5 searches for S5S. A Ctrl press appends a
                        // row not yet listed, raises RowSelectionChanged for record row - 1 and
                        // clears m_bCtrlKeyPress. A row already listed is left as it is.
                        if (m_bCtrlKeyPress && MultipleRowSelection)
                        {
                            string strTemp_1 = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString() + FConvert.SEPARATOR;
                            if (!m_strSelectedRow.Contains(strTemp_1))
                            {
                                m_bCtrlSelectedRow = true;
                                // A separator is added in front only when the string does not
                                // already end with one, so neighbouring entries share a separator.
                                if (!m_strSelectedRow.EndsWith(FConvert.SEPARATOR))
                                {
                                    m_strSelectedRow = m_strSelectedRow + FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex + FConvert.SEPARATOR;
                                }
                                else
                                {
                                    m_strSelectedRow = m_strSelectedRow + m_objGridIndex.iCurrentRowIndex + FConvert.SEPARATOR;
                                }
                                OnRowSelectionChanged(new RowSelectionChangedEventArgs(m_objGridIndex.iCurrentRowIndex - 1, true));
                                m_bCtrlKeyPress = false;
                            }
                        }
                        else
                        {
                            // Without Ctrl, the selection becomes just this row unless the row is
                            // already listed, in which case an existing multi-row selection is
                            // kept; RowSelectionChanged is raised either way.
                            if (m_strSelectedRow == null || m_strSelectedRow == string.Empty)
                            {
                                m_strSelectedRow = string.Empty;
                                m_strSelectedRow = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString() + FConvert.SEPARATOR;
                            }
                            else
                            {
                                string strTemp_1 = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString() + FConvert.SEPARATOR;
                                if (!m_strSelectedRow.Contains(strTemp_1))
                                {
                                    m_strSelectedRow = string.Empty;
                                    m_strSelectedRow = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString() + FConvert.SEPARATOR;
                                }
                            }
                            OnRowSelectionChanged(new RowSelectionChangedEventArgs(m_objGridIndex.iCurrentRowIndex - 1, true)); // raise row select event if single row is slected, ctrl + row not pressed
                        }

                        // Row selection hides the focus rectangle and the editor.
                        m_rectGotFocus.Visibility = Visibility.Hidden;
                        if (m_objStoreControls.CurrentControl != null)
                        {
                            m_objStoreControls.CurrentControl.Visibility = Visibility.Hidden;
                            // An option editor left over a cell with no stored value is reset to
                            // no selection, so its old choice does not carry into the next cell.
                            // A previous row of -1, left by a header click, has no stored value,
                            // so the lookup is skipped for it.
                            if (m_objStoreControls.CurrentControl is FOptionControl && m_objGridIndex.iPrevRowIndex > -1 && m_arrData[m_objGridIndex.iPrevRowIndex][m_objGridIndex.iPrevColIndex] == null)
                            {
                                ((FOptionControl)m_objStoreControls.CurrentControl).SelectedID = 0;
                            }
                        }

                        // callEvents runs before Click, and Click is raised only for data rows,
                        // with record and data column indices.
                        callEvents();
                        if (iRowIndex > 0)
                        {
                            OnClick(new FGrid.ClickEventArgs(iRowIndex - 1, RowHeaderVisible ? iColumnIndex - 1 : iColumnIndex));
                        }

                        // Starts a drag selection anchored on this row. The begin and current drag
                        // rows are the pressed row, and GetRowHeight(row) and GetRowHeight(row +
                        // 1) give its top and bottom. m_dDownYPosition ends as the top, replacing
                        // the value copied from m_ptDown.
                        m_iBeginRowIndex = -1;
                        m_dDownYPosition = m_ptDown.Y;
                        m_iBeginRowIndex = iRowIndex;
                        m_iIncrementRowIndex = iRowIndex;
                        m_dRectDownBottom = GetRowHeight(m_iBeginRowIndex + 1);
                        m_dRectDownTop = GetRowHeight(m_iBeginRowIndex);
                        m_dDownYPosition = m_dRectDownTop;
                        InvalidateVisual();
                        return;
                    }
                    // A double press in the row header column raises DoubleClick with the record
                    // index and grid column 0, and skips Click.
                    if (e.ClickCount == 2 && RowHeaderVisible && m_objGridIndex.iCuurentColIndex == 0)
                    {
                        OnDoubleClick(new DoubleClickEventArgs(m_objGridIndex.iCurrentRowIndex - 1, m_objGridIndex.iCuurentColIndex));
                        return;
                    }
                    // Ordinary cell presses run callEvents, then Click for data rows, and mark the
                    // event handled.
                    callEvents();

                    if (iRowIndex > 0)
                    {
                        OnClick(new FGrid.ClickEventArgs(iRowIndex - 1, RowHeaderVisible ? iColumnIndex - 1 : iColumnIndex));
                    }

                    e.Handled = true;
                    // m_bChkboxImage is cleared after every cell press that reaches this point.
                    m_bChkboxImage = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced, so any state changed before the failure, such as
                // moved indices, stays.
                General.TraceError(ex.Message);
            }
        }

        #endregion Mouse events for cell select, Row select

        #region FGrid_CellLeave

        /// <summary>
        /// This event is called when the Grid control loses its input focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FGrid_CellLeave(object sender, CellLeaveEventArgs e)
        {
            int iIndex = -1;

            // iIndex is the grid column of the left cell: the data column plus one when the row
            // header is shown. For example, data column 2 becomes grid column 3.
            iIndex = RowHeaderVisible ? e.ColumnIndex + 1 : e.ColumnIndex;

            try
            {
                // Nothing is stored in any of these cases: the focus rectangle is shown, the cell
                // is in the row header, there is no editor, the record row is -1, or m_bScrolled
                // flags a scroll.
                if (m_rectGotFocus.Visibility == Visibility.Visible || (RowHeaderVisible && e.ColumnIndex < 0) || e.Control == null || e.RowIndex == -1 || m_bScrolled) return;

                m_bScrolled = false;

                // Both forms resolve to Columns[e.ColumnIndex], the settings of the left column.
                GridColumnDetails objColumn = RowHeaderVisible ? Columns[iIndex - 1] : Columns[iIndex];

                // Each editor type is read and normalised in its own way, and the results go to
                // m_arrData at e.RowIndex + 1 because grid row 0 is the header. FTextBox and
                // FPasswordBox are tested before TextBox, so if they derive from it they keep
                // their own handling.
                if (e.Control.GetType() == typeof(System.Windows.Controls.ComboBox))
                {
                    if (objColumn.ColumnType == GridColumnType.Combobox)
                    {
                        // A hidden combo editor is not read.
                        if (!((System.Windows.Controls.ComboBox)e.Control).IsVisible)
                            return;

                        SetControl(e.RowIndex, e.ColumnIndex, null);
                        ComboData objComboData = new FGrid.ComboData();
                        // Empty text stores an empty ComboData, clearing the cell; otherwise the
                        // display text and SelectedValue are stored together.
                        if (((System.Windows.Controls.ComboBox)e.Control).Text != null && ((System.Windows.Controls.ComboBox)e.Control).Text.Length > 0)
                        {
                            objComboData.strDisplayMember = ((System.Windows.Controls.ComboBox)e.Control).Text.ToString();
                            objComboData.objValueMember = ((System.Windows.Controls.ComboBox)e.Control).SelectedValue;
                        }
                        m_arrData[e.RowIndex + 1][iIndex] = objComboData;
                    }
                    else
                    {
                        // In other column types, only non-empty trimmed text is stored; empty text
                        // leaves the old cell value.
                        if (((System.Windows.Controls.ComboBox)e.Control).Text != null && ((System.Windows.Controls.ComboBox)e.Control).Text.Length > 0)
                        {
                            m_arrData[e.RowIndex + 1][iIndex] = ((System.Windows.Controls.ComboBox)e.Control).Text.Trim();
                        }
                    }
                }
                else if (e.Control is FTextBox)
                {
                    string strTemp = ((FTextBox)e.Control).Text.Trim();
                    // Empty text is stored as an empty string, clearing the cell.
                    if (strTemp.Length > 0)
                    {
                        // Numeric columns are clamped to Minimum and Maximun, each applied only
                        // when above 0. Integer columns then drop everything after the decimal
                        // point without rounding, and other numeric columns are formatted to
                        // Precision digits. For example, Maximun 100 turns 150 into 100, 12.7 in
                        // an Integer column becomes 12, and Precision 2 turns 3.1 into 3.10. Text
                        // that is not a number makes Convert throw; the catch traces it, and the
                        // cell keeps its old value.
                        if (objColumn.DataType == ColumnDataType.Integer || objColumn.DataType == ColumnDataType.Decimal || objColumn.DataType == ColumnDataType.Double)
                        {
                            if (objColumn.Minimum > 0 && Convert.ToDouble(strTemp) < objColumn.Minimum) strTemp = Convert.ToString(objColumn.Minimum);
                            else if (objColumn.Maximun > 0 && Convert.ToDouble(strTemp) > objColumn.Maximun) strTemp = Convert.ToString(objColumn.Maximun);

                            if (objColumn.DataType == ColumnDataType.Integer && strTemp.Contains('.'))
                            {
                                strTemp = strTemp.Substring(0, strTemp.IndexOf('.'));
                            }
                            if (objColumn.DataType != ColumnDataType.Integer && objColumn.Precision > 0)
                            {
                                // The format string is built as f plus the precision, for example
                                // {0:f2}.
                                strTemp = string.Format("{0:f" + Columns[e.ColumnIndex].Precision + "}", Convert.ToDecimal(strTemp));
                            }
                            m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                        }
                        else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                    }
                    else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                }
                else if (e.Control is FPasswordBox)
                {
                    // The same rules as the FTextBox branch, applied to the password editor's
                    // text.
                    string strTemp = ((FPasswordBox)e.Control).Text.Trim();
                    if (strTemp.Length > 0)
                    {
                        if (objColumn.DataType == ColumnDataType.Integer || objColumn.DataType == ColumnDataType.Decimal || objColumn.DataType == ColumnDataType.Double)
                        {
                            if (objColumn.Minimum > 0 && Convert.ToDouble(strTemp) < objColumn.Minimum) strTemp = Convert.ToString(objColumn.Minimum);
                            else if (objColumn.Maximun > 0 && Convert.ToDouble(strTemp) > objColumn.Maximun) strTemp = Convert.ToString(objColumn.Maximun);

                            if (objColumn.DataType == ColumnDataType.Integer && strTemp.Contains('.'))
                            {
                                strTemp = strTemp.Substring(0, strTemp.IndexOf('.'));
                            }
                            if (objColumn.DataType != ColumnDataType.Integer && objColumn.Precision > 0)
                            {
                                strTemp = string.Format("{0:f" + Columns[e.ColumnIndex].Precision + "}", Convert.ToDecimal(strTemp));
                            }
                            m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                        }
                        else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                    }
                    else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                }
                else if (e.Control is TextBox)
                {
                    string strTemp = ((TextBox)e.Control).Text.Trim();
                    if (strTemp.Length > 0)
                    {
                        // Plain TextBox values are not clamped or truncated; only Decimal and
                        // Double columns with a positive Precision are reformatted.
                        if (objColumn.DataType == ColumnDataType.Decimal || objColumn.DataType == ColumnDataType.Double)
                        {
                            if (objColumn.Precision > 0)
                            {
                                strTemp = string.Format("{0:f" + Columns[e.ColumnIndex].Precision + "}", Convert.ToDecimal(strTemp));
                                m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                            }
                            else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                        }
                        else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                    }
                    else m_arrData[e.RowIndex + 1][iIndex] = strTemp;
                }
                else if (e.Control is FSpinControl)
                {
                    // Spin values are stored as trimmed text.
                    m_arrData[e.RowIndex + 1][iIndex] = ((FSpinControl)e.Control).Text.Trim();
                }
                else if (e.Control is System.Windows.Controls.CheckBox) { }
                else if (e.Control is FOptionControl)
                {
                    if (objColumn.ColumnType == GridColumnType.OptionControl)
                    {
                        // For option columns, the value is stored only when the leave is not part
                        // of a row-selection press, which sets m_blnHighlightSelectedRow. A
                        // SelectedID of 0 or less stores an empty OptionData.
                        if (!m_blnHighlightSelectedRow)
                        {
                            SetControl(e.RowIndex, e.ColumnIndex, null);
                            OptionData objOptionData = new OptionData();
                            if (((FOptionControl)e.Control).SelectedID > 0)
                            {
                                objOptionData.strDisplayMember = ((FOptionControl)e.Control).Text.ToString();
                                objOptionData.objPrimaryMember = ((FOptionControl)e.Control).SelectedID;
                            }
                            m_arrData[e.RowIndex + 1][iIndex] = objOptionData;
                        }
                    }
                    else
                    {
                        // Other column types keep only the displayed text.
                        m_arrData[e.RowIndex + 1][iIndex] = ((FOptionControl)e.Control).Text.ToString().Trim();
                    }
                    ((FOptionControl)e.Control).Visibility = Visibility.Hidden;
                    ((FOptionControl)e.Control).comboCtrl.IsDropDownOpen = false;
                }
                else if (e.Control is FDocumentControl)
                {
                    if (objColumn.ColumnType == GridColumnType.DocumentControl)
                    {
                        DocumentData objDocData = new DocumentData();
                        if (e.RowIndex == 0)
                        {
                            // Only record row 0 reuses the stored DocumentData; other rows always
                            // start a new object. The reuse reads the same column, iIndex.
                            if (IsNotNullOrEmpty(m_arrData[e.RowIndex + 1][iIndex]))
                            {
                                objDocData = (DocumentData)m_arrData[e.RowIndex + 1][iIndex];
                            }
                            else objDocData = new DocumentData();
                        }
                        // The document's name and bytes overwrite whatever the reused or new
                        // object held.
                        objDocData.FileName = ((FDocumentControl)e.Control).DocName;
                        objDocData.FileData = ((FDocumentControl)e.Control).ByteSource;
                        m_arrData[e.RowIndex + 1][iIndex] = objDocData;
                    }
                    else
                    {
                        // Columns that are not document columns keep just the name.
                        m_arrData[e.RowIndex + 1][iIndex] = ((FDocumentControl)e.Control).DocName;
                    }
                    ((FDocumentControl)e.Control).Visibility = Visibility.Hidden;
                }
                else if (e.Control is FDateTimePicker)
                {
                    if (objColumn.ColumnType == GridColumnType.Date)
                    {
                        // A hidden date editor is skipped, and RefreshDate runs before Date and
                        // the edit text are read.
                        if (!((FDateTimePicker)e.Control).IsVisible)
                            return;
                        ((FDateTimePicker)e.Control).RefreshDate();
                        // Date columns store both the Date value and the text shown in the editor;
                        // other columns store Date alone.
                        DateTimePickerData objDateTimePickerData = new FGrid.DateTimePickerData();
                        objDateTimePickerData.iDate = ((FDateTimePicker)e.Control).Date;
                        objDateTimePickerData.strDate = ((FDateTimePicker)e.Control).txtEdit.Text;
                        m_arrData[e.RowIndex + 1][iIndex] = objDateTimePickerData;
                    }
                    else
                    {
                        m_arrData[e.RowIndex + 1][iIndex] = ((FDateTimePicker)e.Control).Date;
                    }
                    this.InvalidateVisual();
                }
                else if (e.Control is FTimePickerControl)
                {
                    if (objColumn.ColumnType == GridColumnType.Time)
                    {
                        // Time columns likewise store the Time value and StringTime together, and
                        // a hidden editor is skipped; other columns store only StringTime.
                        if (!((FTimePickerControl)e.Control).IsVisible)
                            return;
                        TimePickerData objTimePickerData = new FGrid.TimePickerData();
                        objTimePickerData.iTime = ((FTimePickerControl)e.Control).Time;
                        objTimePickerData.strTime = ((FTimePickerControl)e.Control).StringTime;
                        m_arrData[e.RowIndex + 1][iIndex] = objTimePickerData;
                    }
                    else
                    {
                        m_arrData[e.RowIndex + 1][iIndex] = ((FTimePickerControl)e.Control).StringTime;
                    }
                    this.InvalidateVisual();
                }

                // Totals are recalculated after each stored edit when m_bShowCalculateGrid is set.
                if (m_bShowCalculateGrid) AddNumericTotal();

                // When focus has left the grid, m_bIsFocus is cleared, so FGrid_LostFocus does not
                // raise CellLeave again.
                if (!IsKeyboardFocusWithin) m_bIsFocus = false;

                // With a bound source, the stored cell value is copied to the record property
                // whose name matches the column's DataPropertyname, ignoring case. The properties
                // come from the type of the first record and are applied to the record being
                // edited.
                if (m_objDataSource != null && m_objDataSource.Length > 0)
                {
                    int j = 0;
                    int iRowPointer = 0;
                    iRowPointer = e.RowIndex + 1;
                    PropertyInfo[] arrPropInfo = m_objDataSource[0].GetType().GetProperties();
                    for (j = 0; j < arrPropInfo.Length; j++)
                    {
                        // Null or empty cells are never copied, so clearing a cell leaves the
                        // source value. int, string and Double properties are converted; any other
                        // type ends the search without writing. iRowPointer - 1 is the record
                        // index, for example record 0 for grid row 1.
                        if (string.Compare(arrPropInfo[j].Name, Columns[iIndex - (RowHeaderVisible ? 1 : 0)].DataPropertyname, true) == 0 && m_arrData[iRowPointer][iIndex] != null && m_arrData[iRowPointer][iIndex].ToString() != string.Empty)
                        {
                            if (arrPropInfo[j].PropertyType == typeof(int))
                            {
                                arrPropInfo[j].SetValue(m_objDataSource[iRowPointer - 1], Convert.ToInt32(m_arrData[iRowPointer][iIndex]), null);
                                break;
                            }
                            else if (arrPropInfo[j].PropertyType == typeof(string))
                            {
                                arrPropInfo[j].SetValue(m_objDataSource[iRowPointer - 1], Convert.ToString(m_arrData[iRowPointer][iIndex]), null);
                                break;
                            }
                            else if (arrPropInfo[j].PropertyType == typeof(Double))
                            {
                                arrPropInfo[j].SetValue(m_objDataSource[iRowPointer - 1], Convert.ToDouble(m_arrData[iRowPointer][iIndex]), null);
                                break;
                            }
                            else break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            // Repaints whether or not storing succeeded.
            InvalidateVisual();
        }
        #endregion FGrid_CellLeave

        #region FGrid_CellEnter

        /// <summary>
        /// This event is called when the Grid control gets input focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FGrid_CellEnter(object sender, CellEnterEventArgs e)
        {
            try
            {
                // Entering a cell clears the scroll flag that would otherwise block the next
                // CellLeave, and marks the grid as focused for FGrid_LostFocus.
                m_bScrolled = false;
                CurrentRowIndex = e.RowIndex;
                CurrentColumnIndex = e.ColumnIndex;
                m_bIsFocus = true;
                // No editor is placed when the stored current grid column is the row header.
                if (RowHeaderVisible && m_objGridIndex.iCuurentColIndex == 0) return;

                // AddControlToCell places the editor for the entered cell.
                AddControlToCell(e.RowIndex, e.ColumnIndex, true, true);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        #endregion FGrid_CellEnter

        #region FGrid_LostFocus

        /// <summary>
        /// Raises CellLeave once when keyboard focus leaves the grid and everything inside it, then
        /// hides the editor and the focus rectangle.
        /// </summary>
        private void FGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsKeyboardFocusWithin)
                {
                    // Focus leaving the date editor that is the current cell's editor is ignored,
                    // and the cell stays active.
                    if (e.Source is FDateTimePicker)
                        if ((e.Source as FDateTimePicker) == m_objStoreControls.CurrentControl)
                        {
                            return;
                        }

                    // m_bIsFocus makes the leave run once per CellEnter: the first loss clears it,
                    // and later losses return here.
                    if (m_bIsFocus == false)
                        return;
                    else
                        m_bIsFocus = false;

                    // The same record-row choice as for a header press: the first data column
                    // reports the previous row when one exists.
                    int iTempRowIndex = (m_objGridIndex.iPrevRowIndex < 0 ? m_objGridIndex.iCurrentRowIndex : m_objGridIndex.iPrevRowIndex) - 1;
                    if (RowHeaderVisible)
                    {
                        OnCellLeave(new CellLeaveEventArgs(
                            m_objGridIndex.iCuurentColIndex == 1 ? iTempRowIndex : m_objGridIndex.iCurrentRowIndex - 1,
                            m_objGridIndex.iCuurentColIndex - 1,
                            m_objStoreControls.CurrentControl,
                            Columns[m_objGridIndex.iCuurentColIndex - 1].Name));
                    }
                    else
                    {
                        OnCellLeave(new CellLeaveEventArgs(
                            m_objGridIndex.iCuurentColIndex == 0 ? iTempRowIndex : m_objGridIndex.iCurrentRowIndex - 1,
                            m_objGridIndex.iCuurentColIndex,
                            m_objStoreControls.CurrentControl,
                            Columns[m_objGridIndex.iCuurentColIndex].Name));
                    }
                    if (m_objStoreControls.CurrentControl != null)
                        m_objStoreControls.CurrentControl.Visibility = Visibility.Hidden;
                    m_rectGotFocus.Visibility = Visibility.Hidden;
                }
                else
                {
                    // While focus is still within the grid, it stays marked as focused.
                    m_bIsFocus = true;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        #endregion FGrid_LostFocus
    }
}

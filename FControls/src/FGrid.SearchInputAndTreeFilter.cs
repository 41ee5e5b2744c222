/*
 * Adds interactive behaviour to the FGrid partial class: a text search over cells, pointer
 * handling for column resizing and for drag-reordering of columns and rows, keyboard shortcuts,
 * and reordering of cell data into a parent/child tree. The search handler fills m_lstSearchIndex
 * with [row, column] pairs in m_arrData coordinates and hands them to btnDown_Click. The
 * mouse-move and left-button-up handlers share m_Rect. Mouse move creates a translucent ghost
 * rectangle on the first drag step and repositions it on later steps. Button-up reads the drop
 * cell, reorders, and discards the ghost. FilterTreeData writes root rows in order and calls the
 * recursive FillTreeData to place each subtree below its parent, rebuilding m_arrData and
 * m_lstTreeIndex together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;

namespace FControls
{
    public partial class FGrid : Grid
    {

        #region Search Functionalities

        /// <summary>
        /// This event will fire when user will enter some text in the search box, that time 
        /// this method will search the entered text in the grid and will hightlight the matched text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            int iRowStart = 0;
            try
            {
                // Whitespace-only input counts as empty. The label, the match list and the
                // highlighted cell pair are reset, and the grid is repainted so no old highlight
                // remains.
                if (string.IsNullOrEmpty(m_frmSearchControl.txtSearch.Text.Trim()))
                {
                    m_frmSearchControl.lblResult.Content = string.Empty;
                    if (m_lstSearchIndex != null && m_lstSearchIndex.Count > 0)
                    {
                        m_lstSearchIndex.Clear();
                    }
                    if (m_arrSearchIndex != null && m_arrSearchIndex.Length > 0)
                    {
                        // Both entries are set to -1, the value this code uses for no current
                        // match position.
                        m_arrSearchIndex[0] = -1;
                        m_arrSearchIndex[1] = -1;
                    }
                    InvalidateVisual();
                    return;
                }

                // A fresh list is built on every text change, so earlier matches never carry over.
                m_lstSearchIndex = new List<int[]>();

                // Only grids in cell-selection mode are searched. Otherwise the list stays empty
                // and the label and highlight are left as they were.
                if (CellSelection)
                {
                    // Row 0 of m_arrData is skipped. Rows 1 to GridRows inclusive are scanned, so
                    // m_arrData must hold at least GridRows + 1 rows.
                    iRowStart = 1;
                    for (int iRowCnt = iRowStart; iRowCnt <= GridRows; iRowCnt++)
                    {
                        // When the row header is shown, m_arrData column 0 belongs to it, so
                        // scanning starts at 1 and Columns is read at iColCnt - 1. For example,
                        // data column 3 maps to Columns[2].
                        for (int iColCnt = RowHeaderVisible ? 1 : 0; iColCnt < m_iGrColumns; iColCnt++)
                        {
                            // Hidden columns are never matched, and neither are cells that are
                            // null or render as an empty string.
                            if (Columns[RowHeaderVisible ? iColCnt - 1 : iColCnt].Hidden == false && (m_arrData[iRowCnt][iColCnt]) != null && m_arrData[iRowCnt][iColCnt].ToString() != string.Empty)
                            {
                                // Combo and option cells are matched on their display text, and
                                // date cells on strDate, rather than on the object's ToString. A
                                // null text means no match.
                                if ((m_arrData[iRowCnt][iColCnt]).GetType() == typeof(ComboData))
                                {
                                    ComboData c = ((ComboData)m_arrData[iRowCnt][iColCnt]);

                                    // Matching is a case-insensitive substring test against the
                                    // trimmed query, done by upper-casing both sides; the cell
                                    // text itself is not trimmed. Example: the query " ab" becomes
                                    // "AB" and matches "Table".
                                    if (c.strDisplayMember != null && c.strDisplayMember.ToUpper().Contains(m_frmSearchControl.txtSearch.Text.ToUpper().Trim()))
                                    {
                                        m_lstSearchIndex.Add(new int[] { iRowCnt, iColCnt });
                                    }
                                }
                                else if ((m_arrData[iRowCnt][iColCnt]).GetType() == typeof(OptionData))
                                {
                                    OptionData c = ((OptionData)m_arrData[iRowCnt][iColCnt]);
                                    if (c.strDisplayMember != null && c.strDisplayMember.ToUpper().Contains(m_frmSearchControl.txtSearch.Text.ToUpper().Trim()))
                                    {
                                        m_lstSearchIndex.Add(new int[] { iRowCnt, iColCnt });
                                    }
                                }
                                else if ((m_arrData[iRowCnt][iColCnt]).GetType() == typeof(DateTimePickerData))
                                {
                                    DateTimePickerData c = ((DateTimePickerData)m_arrData[iRowCnt][iColCnt]);

                                    if (c.strDate != null && c.strDate.ToUpper().Contains(m_frmSearchControl.txtSearch.Text.ToUpper().Trim()))
                                    {
                                        m_lstSearchIndex.Add(new int[] { iRowCnt, iColCnt });
                                    }
                                }
                                else if ((m_arrData[iRowCnt][iColCnt]).ToString().ToUpper().Contains(m_frmSearchControl.txtSearch.Text.ToUpper().Trim()))
                                {
                                    m_lstSearchIndex.Add(new int[] { iRowCnt, iColCnt });
                                }
                            }
                        }
                    }
                    // With matches, the position counter starts at 0 and the label reads, for
                    // example, "0 of 5". btnDown_Click is then invoked with a null sender and null
                    // arguments, so that handler must cope with nulls.
                    if (m_lstSearchIndex.Count > 0)
                    {
                        m_iSearch = 0;
                        m_frmSearchControl.lblResult.Content = "0 of " + m_lstSearchIndex.Count;
                        btnDown_Click(null, null);
                    }
                    else
                    {
                        // With no match, the same reset runs as on the empty-query path, but
                        // without the early return.
                        m_frmSearchControl.lblResult.Content = string.Empty;
                        if (m_lstSearchIndex != null && m_lstSearchIndex.Count > 0)
                        {
                            m_lstSearchIndex.Clear();
                        }
                        if (m_arrSearchIndex != null && m_arrSearchIndex.Length > 0)
                        {
                            m_arrSearchIndex[0] = -1;
                            m_arrSearchIndex[1] = -1;
                        }
                        InvalidateVisual();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced by message, so the match list may be left partly filled.
                General.TraceError(ex.Message);
            }
        }
        #endregion

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            try
            {
                // While the cursor is the cross, the move is ignored entirely, including the base
                // handler.
                if (Cursor == Cursors.Cross) return;

                // Dragging with the left button shows a translucent ghost for column or row
                // reordering. m_Rect is that shared ghost, and OnPreviewMouseLeftButtonUp removes
                // it and sets it to null.
                if (e != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point Turn = e.GetPosition(this);

                    if (ReorderColumns == true)
                    {
                        // The source column must be a data column: index 0 is refused when the row
                        // header occupies it.
                        if ((m_iReorderSourceColumn > -1 && !RowHeaderVisible) || (RowHeaderVisible && m_iReorderSourceColumn > 0))
                        {
                            // On the first drag step only, m_dRowAndColumnLocation is turned from
                            // the column's left edge into the pointer's offset inside the column,
                            // so the ghost keeps that grip point. Example: a column at x 100 and
                            // the pointer at 130 give an offset of 30; with the pointer at 200,
                            // the ghost's left margin is 170.
                            if (m_Rect == null)
                            {
                                m_Rect = new System.Windows.Shapes.Rectangle();
                                m_dRowAndColumnLocation = getColumnLocation(m_objGridIndex.iCuurentColIndex, false);
                                m_lblMovingBlock.Text = Columns[RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].HeaderText;
                                m_dRowAndColumnLocation = Turn.X - m_dRowAndColumnLocation;
                            }
                            // The brush and size are reapplied on every move, and the brush paints
                            // the label text set on the first step.
                            VisualBrush m_Brush = new VisualBrush(m_lblMovingBlock);
                            m_Rect.Opacity = 0.5;
                            m_Rect.Fill = m_Brush as VisualBrush;
                            // The ghost takes the dragged column's current width and a fixed 42
                            // pixel height.
                            m_Rect.Height = 42;
                            m_Rect.Width = m_arrColumnWidth[m_objGridIndex.iCuurentColIndex];
                            m_Rect.HorizontalAlignment = HorizontalAlignment.Left;
                            m_Rect.VerticalAlignment = VerticalAlignment.Top;
                            // The ghost moves only while its right edge stays within
                            // m_dCalculateWidth; beyond that it keeps its last position.
                            if ((Turn.X - m_dRowAndColumnLocation) + m_Rect.Width <= m_dCalculateWidth)
                            {
                                m_Rect.Margin = new Thickness((Turn.X - m_dRowAndColumnLocation), 0, 0, 0);
                            }

                            // Children is checked first so the ghost is added only once per drag.
                            if (!this.Children.Contains(m_Rect))
                            {
                                this.Children.Add(m_Rect);
                            }
                        }
                    }
                    if (ReorderRows == true)
                    {
                        // Row dragging starts only from the row header column (current column 0)
                        // of a source row above 0, and only when that header is shown.
                        if (m_iReorderSourceRow > 0 && m_objGridIndex.iCuurentColIndex == 0 && RowHeaderVisible)
                        {
                            // On the first step, the ghost shows the text of the row's first data
                            // column, and the tracked vertical position is seeded from
                            // GetRowHeight.
                            if (m_Rect == null)
                            {
                                m_Rect = new System.Windows.Shapes.Rectangle();
                                m_lblMovingBlock.Text = m_arrData[m_objGridIndex.iCurrentRowIndex][RowHeaderVisible ? m_objGridIndex.iCuurentColIndex + 1 : m_objGridIndex.iCuurentColIndex].ToString();
                                m_dRowAndColumnLocation = GetRowHeight(m_objGridIndex.iCurrentRowIndex);
                            }

                            VisualBrush m_Brush = new VisualBrush(m_lblMovingBlock);
                            m_Rect.Opacity = 0.5;
                            m_Rect.Fill = m_Brush as VisualBrush;
                            // The row ghost spans the full calculated grid width at the dragged
                            // row's height.
                            m_Rect.Width = m_dCalculateWidth;
                            m_Rect.Height = m_arrRowHeight[m_objGridIndex.iCurrentRowIndex];
                            m_Rect.HorizontalAlignment = HorizontalAlignment.Left;
                            m_Rect.VerticalAlignment = VerticalAlignment.Top;
                            // The tracked position steps by one RowHeight per move toward the
                            // pointer, with a 10 pixel bias, so it snaps to row bands instead of
                            // following the pointer freely. Example: with position 100, RowHeight
                            // 20 and pointer y 130, 140 > 100, so it becomes 120. The two tests
                            // run in turn, so a step up can be undone within the same move.
                            if (Turn.Y + 10 < m_dRowAndColumnLocation)
                            {
                                m_dRowAndColumnLocation = m_dRowAndColumnLocation - RowHeight;
                            }
                            if (Turn.Y + 10 > m_dRowAndColumnLocation)
                            {
                                m_dRowAndColumnLocation = m_dRowAndColumnLocation + RowHeight;
                            }
                            // The ghost's top margin is the tracked position minus one row height.
                            // It is not moved while that value would be zero or less.
                            if (m_dRowAndColumnLocation > RowHeight)
                            {
                                m_Rect.Margin = new Thickness(0, m_dRowAndColumnLocation - RowHeight, 0, 0);
                            }
                            if (!this.Children.Contains(m_Rect))
                            {
                                this.Children.Add(m_Rect);
                            }
                        }
                    }
                }

                // Any left-button move returns in this block without calling the base handler, and
                // only moves with the SizeWE cursor resize a column.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Cursor == Cursors.SizeWE)
                    {
                        #region Code for commiting the data of the FControls present inside the grid cell
                        // Before resizing, an open TextBox, FTextBox or FPasswordBox editor is
                        // hidden and its text is written into the current cell of m_arrData. Types
                        // must match exactly, so subclasses are not committed.
                        if (m_objStoreControls.CurrentControl != null)
                        {
                            m_objStoreControls.CurrentControl.Visibility = System.Windows.Visibility.Hidden;
                            if (m_objStoreControls.CurrentControl.GetType() == typeof(TextBox))
                            {
                                if (m_objGridIndex.iCuurentColIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as TextBox).Text;
                                }
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FTextBox))
                            {
                                if (m_objGridIndex.iCuurentColIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as FTextBox).Text;
                                }
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FPasswordBox))
                            {
                                if (m_objGridIndex.iCuurentColIndex > -1)
                                {
                                    m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as FPasswordBox).Text;
                                }
                            }
                        }
                        #endregion
                        // -1 means no column border is being dragged.
                        if (m_iDragColIndex == -1)
                        {
                            return;
                        }
                        var mousePos = e.GetPosition(this);

                        // Columns after the frozen ones are scrolled, so the horizontal offset is
                        // added to bring the pointer into unscrolled column coordinates.
                        if (m_iDragColIndex > m_iFreezeColIndex)
                        {
                            mousePos.X = mousePos.X + m_dScrHorz;
                        }

                        double iLocation = getColumnLocation(m_iDragColIndex, false);
                        // The new width is the distance from the column's left edge to the
                        // pointer. Example: an edge at 200 and the pointer at 210 give 10, which
                        // is raised to the 16 pixel minimum. A pointer left of the edge changes
                        // nothing.
                        double iCalculatedWidth = mousePos.X - iLocation;

                        if (iCalculatedWidth > 0)
                        {
                            // The loop only locates m_iDragColIndex. Both the width array and the
                            // Columns entry (offset by one when the row header is shown) are set,
                            // so they agree.
                            for (int i = 0; i <= m_iGrColumns - 1; i++)
                            {
                                if (Convert.ToInt32(i) == m_iDragColIndex)
                                {
                                    m_arrColumnWidth[m_iDragColIndex] = Convert.ToInt32(iCalculatedWidth) < 16 ? 16 : Convert.ToInt32(iCalculatedWidth);
                                    if (RowHeaderVisible)
                                    {
                                        Columns[m_iDragColIndex - 1].Width = Convert.ToInt32(iCalculatedWidth) < 16 ? 16 : Convert.ToInt32(iCalculatedWidth);
                                    }
                                    else
                                    {
                                        Columns[m_iDragColIndex].Width = Convert.ToInt32(iCalculatedWidth) < 16 ? 16 : Convert.ToInt32(iCalculatedWidth);

                                    }
                                    break;
                                }
                            }
                        }

                        // Totals are recomputed before repainting so the layout uses the new
                        // width.
                        GetTotalColumnWidth();
                        InvalidateVisual();
                    }
                    return;
                }
                else
                {
                    // Without a pressed button, the pointer is hit-tested against column borders
                    // to choose the cursor.
                    Point mousePos = e.GetPosition(this);
                    double iAdjustScrollLocation = 0;
                    // The scroll offset applies unless frozen columns exist and the pointer is
                    // over them, because frozen columns stay put while scrolling.
                    if (m_iFreezeColIndex > 0)
                    {
                        double iFreezeWidth = getColumnLocation(m_iFreezeColIndex, true);
                        if (mousePos.X > iFreezeWidth)
                        {
                            iAdjustScrollLocation -= m_dScrHorz;
                        }
                    }
                    else
                    {
                        iAdjustScrollLocation -= m_dScrHorz;
                    }


                    int iIndex = 0;
                    // Column widths are summed until the running right edge reaches the pointer,
                    // which gives the border of the column under it. Example: with widths 40, 100
                    // and 80, no scroll and the pointer at x 135, the edges are 40 and then 140,
                    // so the border is at 140.
                    for (iIndex = 0; iIndex <= m_arrColumnWidth.Length - 1; iIndex++)
                    {
                        iAdjustScrollLocation = iAdjustScrollLocation + m_arrColumnWidth[iIndex];
                        if (iAdjustScrollLocation >= Convert.ToDouble(mousePos.X))
                        {
                            break;
                        }
                    }
                    // A 20 pixel wide band centred on that border, only as tall as the first row,
                    // counts as the resize handle. Continuing the example, x 130 to 150 contains
                    // 135, so SizeWE is shown while the pointer is in the top row.
                    Rect colHeaderRect = new Rect(Convert.ToDouble(iAdjustScrollLocation - 10), 0, 20, m_arrRowHeight[0]);
                    Rect mouseRect = new Rect(mousePos, new Size(1, 1));
                    if (mouseRect.IntersectsWith(colHeaderRect))
                    {
                        Cursor = Cursors.SizeWE;
                    }
                    else if (mousePos.Y < m_arrRowWidth[0])
                    {
                        Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
                }
                // The base handler runs only for moves made without the left button pressed.
                base.OnPreviewMouseMove(e);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        #region Used for Resizing Column and row Reordering
        /// <summary>
        /// Passes the press on to the base Grid. Any exception thrown here is swallowed without
        /// tracing.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            try
            {
                if (RowHeaderVisible && e.LeftButton == MouseButtonState.Pressed)
                {
                    double iMouseX = e.GetPosition(this).X;
                    double iColWidth = m_arrColumnWidth[0];
                }

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point mousePos = e.GetPosition(this);
                }
                base.OnPreviewMouseDown(e);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Handling Events
        /// <summary>
        /// Completes a row or column reorder when the left mouse button is released.
        /// </summary>
        /// <param name="e"></param>

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // With both reorder options off, the release is not processed here at all, not even by
            // the base handler.
            if (ReorderColumns == false && ReorderRows == false)
            {
                return;
            }
            int iRow = -1;
            int iCol = -1;
            Point mousePos = e.GetPosition(this);
            // A drop counts only if a drag step added m_Rect to Children.
            if (this.Children.Contains(m_Rect))
            {
                m_strSelectedRow = string.Empty;
                // For a row drop, GetCellIndex resolves the target row under the pointer, and a
                // drop on the source row reorders nothing. m_strSelectedRow then holds the
                // separator followed by the target row.
                if (m_iReorderSourceRow > 0)
                {
                    GetCellIndex(mousePos.X, mousePos.Y, ref iRow, ref iCol, true, false);
                    if (m_iReorderSourceRow != iRow)
                    {
                        ReorderRow(m_iReorderSourceRow, iRow);
                    }
                    m_iReorderSourceRow = 0;
                    m_strSelectedRow = m_strSelectedRow + FConvert.SEPARATOR + iRow;
                }
                // A column drop uses the same source-column rule as the move handler. Afterwards
                // the dropped-on column becomes current and m_iFillColumn is set to 2.
                if ((m_iReorderSourceColumn > -1 && !RowHeaderVisible) || (RowHeaderVisible && m_iReorderSourceColumn > 0))
                {
                    GetCellIndex(mousePos.X, mousePos.Y, ref iRow, ref iCol, false, true);
                    if (m_iReorderSourceColumn != iCol)
                    {
                        ReorderColumn(m_iReorderSourceColumn, iCol);
                    }
                    m_iReorderSourceColumn = -1;

                    m_iFillColumn = 2;
                    m_objGridIndex.iCuurentColIndex = iCol;
                    InvalidateVisual();
                }
                if (this.Children.Contains(m_Rect))
                {
                    this.Children.Remove(m_Rect);
                }
                // Drag state returns to its idle values: no source row (0), no source column (-1)
                // and a zero offset.
                m_iReorderSourceRow = 0;
                m_dRowAndColumnLocation = 0;
                m_iReorderSourceColumn = -1;
            }
            // m_Rect is cleared unconditionally, so the next drag rebuilds the ghost and
            // re-measures the grip offset in OnPreviewMouseMove.
            m_Rect = null;
            InvalidateVisual();
        }
        #endregion

        /// <summary>
        /// Releasing any key clears the Ctrl flag that OnPreviewKeyDown sets.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            m_bCtrlKeyPress = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            try
            {
                // The Ctrl flag is cleared first and set again at the end only when Control is the
                // sole modifier. Branches that return early leave it cleared.
                m_bCtrlKeyPress = false;
                if (e.Key == Key.F3)
                {
                    // F3 opens the search popup only when the key comes from the focus rectangle
                    // and the grid is in cell-selection mode. The previous query and result count
                    // are cleared and the search box takes focus.
                    if (e.Source == m_rectGotFocus)
                    {
                        if (CellSelection)
                        {
                            popupSearch.Visibility = System.Windows.Visibility.Visible;
                            m_frmSearchControl.txtSearch.Text = string.Empty;
                            m_frmSearchControl.lblResult.Content = string.Empty;
                            m_frmSearchControl.txtSearch.Focus();
                        }
                    }
                }
                else if (e.Key == Key.F5)
                {
                    // F5 needs a current cell in a column bound to a master type (MasterTypeId
                    // above 0) and a listener on EditingMaster. SetControlToGrid runs for the
                    // current cell and editor first, with m_bResetFControl cleared when the editor
                    // is an FOptionControl. Then the column's option control, if any, shows its
                    // search.
                    if (CurrentRowIndex >= 0 && CurrentColumnIndex >= 0 && Columns[CurrentColumnIndex].MasterTypeId > 0 && EditingMaster != null)
                    {
                        int iColIndex = CurrentColumnIndex;
                        SetControlToGrid(m_objGridIndex.iCurrentRowIndex, m_objGridIndex.iCuurentColIndex, m_objStoreControls.CurrentControl as Control);
                        if (m_objStoreControls.CurrentControl is FOptionControl)
                        {
                            m_bResetFControl = false;
                        }
                        FOptionControl objOptionControl = GetOptionControl(iColIndex);
                        if (objOptionControl != null)
                        {
                            objOptionControl.ShowSearch();
                        }
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape is marked handled only when it actually closes the search popup.
                    if (CellSelection)
                    {
                        if (popupSearch.Visibility == System.Windows.Visibility.Visible)
                        {
                            popupSearch.Visibility = System.Windows.Visibility.Hidden;
                            e.Handled = true;
                        }
                    }
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
                {
                    // Shift+Tab is tested before the plain Tab branch, which checks only the key.
                    // Both branches reset the tab flags and call ShiftCell, here with the backward
                    // flag set.
                    m_bTabKeyPress = false;
                    m_bCheckRecursive = false;
                    ShiftCell(e, true);
                }

                else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                {
                    CopyGridData();
                }
                else if (CellSelection && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
                {
                    // CurrentRowIndex and CurrentColumnIndex are data positions: the cell in
                    // m_arrData is one row down and, with the row header shown, one column right.
                    // Example: row 2, column 3 with the header gives m_arrData[3][4]. The cell is
                    // cast to OptionData, and its primary member is converted into the master id
                    // passed to EditingMaster.
                    if (CurrentRowIndex >= 0 && CurrentColumnIndex >= 0)
                    {
                        if (Columns[CurrentColumnIndex].MasterTypeId > 0)
                        {
                            if (EditingMaster != null)
                            {
                                int iGridColIndex = RowHeaderVisible ? CurrentColumnIndex + 1 : CurrentColumnIndex;
                                if (m_arrData[CurrentRowIndex + 1][iGridColIndex] != null)
                                {
                                    int iColumnMasterId = Convert.ToInt32(((OptionData)m_arrData[CurrentRowIndex + 1][iGridColIndex]).objPrimaryMember);
                                    MasterEditEventArgs objEvent = new MasterEditEventArgs(Columns[CurrentColumnIndex].MasterTypeId, iColumnMasterId);
                                    EditingMaster(this, objEvent);
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
                else if (CellSelection && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && Keyboard.IsKeyDown(Key.L))
                {
                    // Ctrl+Shift+L is detected through the physical key states, so it fires
                    // whatever other modifiers are held. It raises MasterReportOpening with the
                    // same ids plus the cell's display text.
                    if (CurrentRowIndex >= 0 && CurrentColumnIndex >= 0)
                    {
                        if (Columns[CurrentColumnIndex].MasterTypeId > 0)
                        {
                            if (MasterReportOpening != null)
                            {
                                int iGridColIndex = RowHeaderVisible ? CurrentColumnIndex + 1 : CurrentColumnIndex;
                                if (m_arrData[CurrentRowIndex + 1][iGridColIndex] != null)
                                {
                                    int iColumnMasterId = Convert.ToInt32(((OptionData)m_arrData[CurrentRowIndex + 1][iGridColIndex]).objPrimaryMember);
                                    MasterEditEventArgs objEvent = new MasterEditEventArgs(Columns[CurrentColumnIndex].MasterTypeId, iColumnMasterId, ((OptionData)m_arrData[CurrentRowIndex + 1][iGridColIndex]).strDisplayMember);
                                    MasterReportOpening(this, objEvent);
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
                else if (e.Key == Key.Tab)
                {
                    // Tab moves forward and is always marked handled, so WPF's own Tab navigation
                    // does not run.
                    m_bTabKeyPress = false;
                    m_bCheckRecursive = false;
                    ShiftCell(e, false);
                    e.Handled = true;
                }
                else if (e.Key == Key.Delete)
                {
                    // In cell-selection mode, with a visible focus rectangle on a real column,
                    // Delete only sets m_bDeleteKeyPress and returns unhandled. No row is deleted
                    // in that case.
                    if (CellSelection)
                    {
                        if (m_rectGotFocus.Visibility == System.Windows.Visibility.Visible)
                        {
                            if (m_objGridIndex.iCuurentColIndex > -1)
                            {
                                m_bDeleteKeyPress = true;
                                return;
                            }
                        }
                    }

                    // Row deletion needs both the permission and row highlighting. DeleteRow
                    // receives the current grid row minus one.
                    if (AllowUserToDeleteRows == false || m_blnHighlightSelectedRow == false)
                    {
                        return;
                    }
                    int iRowIndex = m_objGridIndex.iCurrentRowIndex;
                    e.Handled = true;
                    DeleteRow(iRowIndex - 1);
                }
                else if (e.Key == Key.Down)
                {
                    // Down does nothing on the last row (index GridRows) and Up does nothing on
                    // row 0. Otherwise the highlighted row is updated when row highlighting is on.
                    if (m_objGridIndex.iCurrentRowIndex != GridRows)
                    {
                        if (m_blnHighlightSelectedRow == true)
                        {
                            SelectRow(new int[] { m_objGridIndex.iCurrentRowIndex });
                        }
                    }
                }
                else if (e.Key == Key.Up)
                {
                    if (m_objGridIndex.iCurrentRowIndex != 0)
                    {
                        if (m_blnHighlightSelectedRow == true)
                        {
                            SelectRow(new int[] { m_objGridIndex.iCurrentRowIndex - 1 });
                        }
                    }
                }

                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    m_bCtrlKeyPress = true;
                }
            }
            catch (Exception)
            {
            }
        }
        private void svGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // m_blnDoNotAddHorizontalScroll is reset only when the click lands on the ScrollViewer
            // itself rather than on content inside it.
            if (e.LeftButton == MouseButtonState.Pressed && (e.Source as UIElement).GetType() == typeof(ScrollViewer))
            {
                m_blnDoNotAddHorizontalScroll = false;
            }
        }
        #region Tree View related methods
        /// <summary>
        /// Reorders m_arrData into tree order: each root row, then its descendants depth first,
        /// with a TreeIndex per output row in m_lstTreeIndex. Links are values, not positions: a
        /// row's ChildColumn holds its own id and its ParentColumn holds its parent's id.
        /// </summary>
        private void FilterTreeData()
        {
            try
            {
                m_lstTreeIndex = new List<TreeIndex>();
                int Parent = 0;
                int Child = 0;
                // ParentColumn and ChildColumn may be column names or indexes. Either way, they
                // are shifted by one when the row header occupies data column 0.
                if (ParentColumn.GetType() == typeof(string))
                {
                    Parent = GetColumnIndex(ParentColumn.ToString());
                    Child = GetColumnIndex(ChildColumn.ToString());
                }
                else
                {
                    Parent = (int)ParentColumn;
                    Child = (int)ChildColumn;
                }
                Parent = RowHeaderVisible ? Parent + 1 : Parent;
                Child = RowHeaderVisible ? Child + 1 : Child;
                List<int> iChildIndex = new List<int>();
                if ((m_objDataSource != null && m_objDataSource.Length > 0) || (m_arrDataSorce != null && m_arrDataSorce.Length > 0))
                {
                    if (m_objDataSource != null && m_objDataSource.Length > 0)
                    {
                        // m_lstTreeIndex is pre-filled with placeholders, one per source object or
                        // per m_arrData row, so entries can be assigned by position below.
                        for (int i = 0; i < m_objDataSource.Length; i++)
                        {
                            TreeIndex clsTree = new TreeIndex();
                            m_lstTreeIndex.Add(clsTree);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_arrData.GetLength(0); i++)
                        {
                            TreeIndex clsTree = new TreeIndex();
                            m_lstTreeIndex.Add(clsTree);
                        }
                    }
                    // Rows are copied at iCols width: the binding column count when it is set,
                    // otherwise one more than the column count.
                    int iCols = m_iBindingColumns > 0 ? m_iBindingColumns : Columns.Count + 1;

                    // The output has as many rows as m_arrData. Row 0 is never written and stays
                    // all null, because iArrayCount is incremented before each write.
                    object[][] objFilterData = new object[Convert.ToInt32(m_arrData.GetLength(0))][];
                    for (int iRow = 0; iRow < Convert.ToInt32(m_arrData.GetLength(0)); iRow++)
                    {
                        objFilterData[iRow] = new object[iCols];
                    }

                    int iArrayCount = 0;
                    List<int> arrStoreExistingId = new List<int>();
                    // Example with rows as (id, parent): row 1 (1,0), row 2 (2,1), row 3 (3,2),
                    // row 4 (4,0). Rows 2 and 3 are skipped here because their parents exist. Row
                    // 1 goes to output 1, FillTreeData puts row 2 at 2 and row 3 at 3, and then
                    // row 4 goes to output 4.
                    for (int j = 1; j < Convert.ToInt32(m_arrData.GetLength(0)); j++)
                    {
                        int iSelectedParentId = Convert.ToInt32(m_arrData[j][Child]);
                        // Rows whose parent row is present in the data are written under that
                        // parent by FillTreeData, so they are not placed at the top level.
                        int iOwnParentId = Convert.ToInt32(m_arrData[j][Parent]);
                        bool bHasParentRow = false;
                        // A parent id of 0 or less, or one that matches no row's id, makes the row
                        // a root.
                        for (int p = 1; iOwnParentId > 0 && p < Convert.ToInt32(m_arrData.GetLength(0)); p++)
                        {
                            if (Convert.ToInt32(m_arrData[p][Child]) == iOwnParentId)
                            {
                                bHasParentRow = true;
                                break;
                            }
                        }
                        if (bHasParentRow)
                        {
                            continue;
                        }
                        ClassFieldInfo[] arrfields = null;
                        if (m_objDataSource != null && m_objDataSource.Length > 0)
                        {
                            // With an object data source, source object j - 1 corresponds to
                            // m_arrData row j.
                            arrfields = generalMethods.GetEnumarateClass(m_objDataSource[j - 1]);
                        }
                        iArrayCount++;

                        // The loop stops once the output rows are used up, leaving any later roots
                        // out.
                        if (iArrayCount >= Convert.ToInt32(m_arrData.GetLength(0)))
                        {
                            break;
                        }

                        List<int> lstHeirarchyIndex = new List<int>();
                        if (m_objDataSource != null && m_objDataSource.Length > 0)
                        {
                            // For object sources, the copy covers the field count plus one
                            // entries; otherwise it covers iCols.
                            for (int k = 0; k <= arrfields.Length; k++)
                            {
                                objFilterData[iArrayCount][k] = m_arrData[j][k];

                            }
                        }
                        else
                        {
                            for (int k = 0; k < iCols; k++)
                            {
                                objFilterData[iArrayCount][k] = m_arrData[j][k];
                            }
                        }
                        // Roots are at hierarchy level 0 with parent row 0, and they start
                        // expanded and unchecked. Their iRowIndex starts empty, and FillTreeData
                        // appends the output row of each direct child.
                        TreeIndex objTreeIndex = new TreeIndex();
                        objTreeIndex.IsChecked = false;
                        objTreeIndex.IsExpanded = true;
                        objTreeIndex.iHeirarchyIndex = 0;
                        objTreeIndex.iParentRowIndex = 0;
                        objTreeIndex.GridRowIndex = iArrayCount;
                        objTreeIndex.iPrimaryId = iSelectedParentId;
                        objTreeIndex.iRowIndex = iChildIndex.ToArray();
                        m_lstTreeIndex[iArrayCount - 1] = objTreeIndex;
                        arrStoreExistingId.Add(iSelectedParentId);
                        // Direct children are all rows whose ParentColumn value equals this root's
                        // id. They are laid out after the root, with the root's output row as
                        // their parent.
                        for (int l = 1; l < Convert.ToInt32(m_arrData.GetLength(0)); l++)
                        {
                            if (Convert.ToInt32(m_arrData[l][Parent]) == iSelectedParentId)
                            {
                                lstHeirarchyIndex.Add(l);
                            }
                        }
                        if (lstHeirarchyIndex.Count > 0)
                        {
                            FillTreeData(lstHeirarchyIndex, ref objFilterData, ref iArrayCount, ref iChildIndex, 1, Parent, Child, ref arrStoreExistingId, iArrayCount, iCols);
                        }
                    }
                    // The loop reads only the original m_arrData; the tree-ordered copy replaces
                    // it once all rows are placed.
                    m_arrData = objFilterData;
                    InvalidateVisual();
                }
            }
            catch (Exception ex)
            {
                // If an error escapes to here, the old m_arrData is kept, but m_lstTreeIndex may
                // already be partly rebuilt.
                General.TraceError(ex.Message);
            }

        }

        /// <summary>
        /// Writes the rows listed in lst (positions in m_arrData) after the current output
        /// position, each followed by its own subtree, depth first. iArrayCount is passed by
        /// reference, so every level advances the same output cursor. i is the hierarchy level and
        /// iParentId is the output row the rows hang under.
        /// </summary>
        private void FillTreeData(List<int> lst, ref object[][] objFilterData, ref int iArrayCount, ref List<int> iChildIndex, int i, int iParent, int iChild, ref List<int> arrStoreExistingId, int iParentId, int iColumns)
        {
            try
            {
                // arrPreviousParentIndex works as a stack of parent output rows. Each call pushes
                // its parent; after a nested call returns, the caller pops the nested entry and
                // reads the top to get its own parent back.
                arrPreviousParentIndex.Add(iParentId);
                #region Storing all the Records
                for (int j = 0; j < lst.Count; j++)
                {
                    int iCurRowId = 0;
                    // The output cursor advances before the write, so the first child of a parent
                    // at output row 5 lands at row 6.
                    iArrayCount = iArrayCount + 1;
                    if (m_objDataSource != null && m_objDataSource.Length > 0)
                    {
                        ClassFieldInfo[] arrfields = generalMethods.GetEnumarateClass(m_objDataSource[lst[j] - 1]);
                        for (int k = 0; k <= arrfields.Length; k++)
                        {
                            objFilterData[iArrayCount][k] = m_arrData[lst[j]][k];
                            // The row's own id is read from the child column while copying, and it
                            // is what links the row to its children.
                            iCurRowId = Convert.ToInt32(m_arrData[lst[j]][iChild]);
                        }
                    }
                    else
                    {
                        for (int k = 0; k < iColumns; k++)
                        {
                            objFilterData[iArrayCount][k] = m_arrData[lst[j]][k];
                            iCurRowId = Convert.ToInt32(m_arrData[lst[j]][iChild]);
                        }
                    }

                    if (!arrStoreExistingId.Contains(iCurRowId))
                    {
                        arrStoreExistingId.Add(iCurRowId);
                    }

                    List<int> lstHeirarchyIndex = new List<int>();
                    // Each child records its level, its parent's output row and its own output
                    // row. Its iRowIndex starts empty and fills as its own children are placed.
                    TreeIndex objTreeIndex = new TreeIndex();
                    objTreeIndex.iHeirarchyIndex = i;
                    objTreeIndex.iParentRowIndex = iParentId;
                    objTreeIndex.IsChecked = false;
                    objTreeIndex.IsExpanded = true;
                    objTreeIndex.iRowIndex = lstHeirarchyIndex.ToArray();
                    objTreeIndex.GridRowIndex = iArrayCount;
                    objTreeIndex.iPrimaryId = iCurRowId;
                    m_lstTreeIndex[iArrayCount - 1] = objTreeIndex;

                    List<int> arrIndex = new List<int>();
                    // Ids of 0 or less are treated as having no children.
                    if (iCurRowId > 0)
                    {
                        for (int m = 1; m < Convert.ToInt32(m_arrData.GetLength(0)); m++)
                        {
                            if (Convert.ToInt32(m_arrData[m][iParent]) == iCurRowId)
                            {
                                arrIndex.Add(m);
                            }
                        }
                    }
                    // m_lstTreeIndex is offset by one from grid rows (entry n-1 describes output
                    // row n). This row's position is added to the child list of the output row it
                    // hangs under, iParentId, whether or not it has children of its own.
                    List<int> lstIndex = m_lstTreeIndex[iParentId - 1].iRowIndex.ToList();
                    lstIndex.Add(iArrayCount);
                    m_lstTreeIndex[iParentId - 1].iRowIndex = lstIndex.ToArray();
                    // A row with children becomes the parent for a nested call one level deeper.
                    // Level and parent are restored afterwards, so the following siblings keep
                    // this call's values. Example: a level-1 row at output 2 with one child places
                    // that child at 3, level 2, parent 2.
                    if (arrIndex.Count > 0)
                    {
                        iParentId = iArrayCount;
                        i = i + 1;
                        FillTreeData(arrIndex, ref objFilterData, ref iArrayCount, ref iChildIndex, i, iParent, iChild, ref arrStoreExistingId, iParentId, iColumns);
                        i = i - 1;
                        arrPreviousParentIndex.RemoveAt(arrPreviousParentIndex.Count - 1);
                        iParentId = arrPreviousParentIndex[arrPreviousParentIndex.Count - 1];
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Errors are traced by message only. Rows already written stay in objFilterData,
                // which the caller still installs as m_arrData.
                General.TraceError(ex.Message);
            }
        }
        #endregion
    }
}

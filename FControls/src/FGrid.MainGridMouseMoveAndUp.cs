/*
 * Handles the move and release stages of mouse drags on the grid: extending a row-header
 * selection, stretching the focus rectangle across cells, dragging a fill handle row by row,
 * toggling checkbox cells, and finishing a fill with a copy menu. The move handler reads shared
 * fields it does not set itself, such as the start row, the down positions and the tracked
 * rectangle bounds. It grows or shrinks m_rectGotFocus one row height at a time, keeping its top
 * and bottom in scrolled content coordinates. The release handler toggles checkbox state, updates
 * the separator-delimited selected-row string and clears the drag flags. When the cursor is the
 * cross, it also builds the fill values and opens the copy menu; both handlers log and swallow
 * exceptions through General.TraceError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using System.Windows.Markup;

namespace FControls
{
    public partial class FGrid : Grid
    {
        /// <summary>
        /// this preview mouse event handled
        /// </summary>
        /// <param name="sender">represents control pbject</param>
        /// <param name="e">return value from mouse</param>
        private void MainGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Row-header drag: each row the pointer reaches is recorded in m_strSelectedRow,
                // and m_dRectDownTop and m_dRectDownBottom track the extent one row height at a
                // time.
                if (m_bRowheaderDrag)
                {
                    Point pt = e.GetPosition(this);
                    // Adding the vertical scroll offset puts pt.Y in the same content coordinates
                    // as m_dDownYPosition and the tracked rectangle bounds it is compared with.
                    pt.Y += m_dScrVert;
                    // The cell under the pointer is looked up by Y alone; its row goes into
                    // m_iIncrementRowIndex and is the row every height lookup below uses.
                    GetCellIndex(-1, pt.Y, ref m_iIncrementRowIndex, ref m_iIncrementColumnIndex, true, true);
                    // Both values are rounded so sub-pixel jitter is not taken as movement; below
                    // the start is handled here, above it in the else branch, and an equal rounded
                    // Y changes nothing.
                    if (Math.Round(m_dDownYPosition) < Math.Round(pt.Y))
                    {
                        // Back on the starting row while the rectangle is still taller than that
                        // row means one extra row is dropped before the new position is tested.
                        if (m_iBeginRowIndex == m_iIncrementRowIndex && m_rectGotFocus.Height > m_arrRowHeight[m_iBeginRowIndex])
                        {
                            // If the tracked top lies below the down position, the bounds move up
                            // and the height shrinks by the next row; otherwise the saved margin
                            // moves down and the height shrinks by the row above.
                            if (m_dRectDownTop > m_dDownYPosition)
                            {
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex + 1];

                                m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            }
                            else
                            {
                                m_dOldMarginY += m_arrRowHeight[m_iIncrementRowIndex - 1];
                                m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex - 1];

                                m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                                m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                            }
                        }
                        // Moving below the start ends any upward extension, so the margin flags
                        // are cleared and the next upward step reads the margin afresh.
                        m_bMargin = m_bOldMargin = false;
                        // The 2-unit slack keeps a pointer resting on the boundary from
                        // triggering; once past the tracked bottom, the reached row is appended
                        // and both bounds move down one row, while the rectangle height is left
                        // unchanged.
                        if (pt.Y - m_dRectDownBottom > 2)
                        {
                            m_strSelectedRow = m_strSelectedRow + FConvert.SEPARATOR + m_iIncrementRowIndex;
                            m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                            m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                        }
                        else if (m_dRectDownTop - pt.Y > 2)
                        {
                            // The rectangle never shrinks below the height of the starting row.
                            if (m_rectGotFocus.Height <= m_arrRowHeight[m_iBeginRowIndex])
                                return;
                            m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                        }
                    }
                    else if (Math.Round(m_dDownYPosition) > Math.Round(pt.Y))
                    {
                        m_bMargin = false;
                        if (m_dRectDownTop - pt.Y > 2)
                        {
                            // An index below 1 ends the step with no change, so the selection
                            // never extends to row 0.
                            if (m_iIncrementRowIndex < 1)
                                return;
                            else
                            {
                                // On the first upward step the current margin is shifted up one
                                // row and its X and Y are saved; later steps only subtract from
                                // the saved Y, so these saved values must stay in step with the
                                // rectangle.
                                if (!m_bOldMargin)
                                {
                                    Thickness thick = m_rectGotFocus.Margin;
                                    m_rectGotFocus.Margin = new Thickness(thick.Left, thick.Top - m_arrRowHeight[m_iIncrementRowIndex], 0, 0);
                                    m_dOldMarginX = thick.Left;
                                    m_dOldMarginY = m_rectGotFocus.Margin.Top;
                                    m_bOldMargin = true;
                                }
                                else
                                {
                                    m_dOldMarginY -= m_arrRowHeight[m_iIncrementRowIndex];
                                    m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                }
                                // Rows are only appended in this handler, never removed.
                                m_strSelectedRow = m_strSelectedRow + FConvert.SEPARATOR + m_iIncrementRowIndex;
                                m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            }
                        }
                        else if (pt.Y - m_dRectDownBottom > 2)
                        {
                            // Pointer below the tracked bottom while still above the start: the
                            // saved margin Y and both bounds move down by one row.
                            m_dOldMarginY += m_arrRowHeight[m_iIncrementRowIndex - 1];
                            m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                            m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                        }
                    }
                    // Redraws the new selection, then returns so a row-header drag never reaches
                    // the cell logic below.
                    this.InvalidateVisual();
                    return;
                }

                // Rectangle and fill-handle drags only run when CellSelection is on.
                if (!this.CellSelection)
                {
                    return;
                }

                // Rectangle drag over cells: the same vertical stepping as the row-header case,
                // but the rectangle height changes instead of the selection string, and sideways
                // movement goes to CreateClipBoardInXposition.
                if (m_bRectDown)
                {
                    Point pt = e.GetPosition(this);
                    pt.Y += m_dScrVert;
                    // X also gets the horizontal scroll offset, because sideways movement is
                    // measured against m_ptRectDown.X.
                    pt.X += m_dScrHorz;

                    GetCellIndex(-1, pt.Y, ref m_iIncrementRowIndex, ref m_iIncrementColumnIndex, true, true);
                    if (Math.Round(m_dDownYPosition) < Math.Round(pt.Y))
                    {
                        if ((m_iBeginRowIndex == m_iIncrementRowIndex) && m_rectGotFocus.Height > m_arrRowHeight[m_iBeginRowIndex])
                        {
                            if (m_dRectDownTop > m_dDownYPosition)
                            {
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex + 1];

                                m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            }
                            else
                            {
                                m_dOldMarginY += m_arrRowHeight[m_iIncrementRowIndex - 1];
                                m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex - 1];

                                m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                                m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                            }
                        }
                        m_bMargin = m_bOldMargin = false;
                        if (pt.Y - m_dRectDownBottom > 2)
                        {
                            // Past the bottom by more than 2: the rectangle grows by the height of
                            // the newly reached row.
                            m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];
                            m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                            m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                        }
                        else if ((m_ptRectDown.X - m_arrColumnWidth[m_iIncrementColumnIndex]) - pt.X > 10)
                        {
                            // Left movement counts once the pointer is more than 10 units left of
                            // m_ptRectDown.X minus the current column's width, so with X 300 and
                            // width 80 it triggers below 210; with row headers, reaching column 1
                            // stops, keeping the header column out.
                            if (RowHeaderVisible && m_iIncrementColumnIndex - 1 == 0)
                            {
                                return;
                            }

                            CreateClipBoardInXposition(false);
                        }
                        else if ((pt.X - m_ptRectDown.X) > 10)
                        {
                            // Tests run in order bottom, left, right, top, so only one applies per
                            // move; rightward movement past 10 units calls with true, leftward
                            // with false.
                            CreateClipBoardInXposition(true);
                        }
                        else if (m_dRectDownTop - pt.Y > 2)
                        {
                            // As in the row-header case, the rectangle is kept at least as tall as
                            // the starting row.
                            if (m_rectGotFocus.Height <= m_arrRowHeight[m_iBeginRowIndex])
                                return;
                            m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                        }
                    }
                    else if (Math.Round(m_dDownYPosition) > Math.Round(pt.Y))
                    {
                        m_bMargin = false;
                        // Above the start, the margin moves up as in the row-header case, and here
                        // the height also grows by the reached row.
                        if (m_dRectDownTop - pt.Y > 2)
                        {
                            if (m_iIncrementRowIndex < 1)
                                return;
                            else
                            {
                                if (!m_bOldMargin)
                                {
                                    Thickness thick = m_rectGotFocus.Margin;
                                    m_rectGotFocus.Margin = new Thickness(thick.Left, thick.Top - m_arrRowHeight[m_iIncrementRowIndex], 0, 0);
                                    m_dOldMarginX = thick.Left;
                                    m_dOldMarginY = m_rectGotFocus.Margin.Top;
                                    m_bOldMargin = true;
                                }
                                else
                                {
                                    m_dOldMarginY -= m_arrRowHeight[m_iIncrementRowIndex];
                                    m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                }
                                m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];
                                m_dRectDownTop -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_dRectDownBottom -= m_arrRowHeight[m_iIncrementRowIndex + 1];
                            }
                        }
                        else if ((m_ptRectDown.X - m_arrColumnWidth[m_iIncrementColumnIndex]) - pt.X > 10)
                        {
                            if (RowHeaderVisible && m_iIncrementColumnIndex - 1 == 0)
                            {
                                return;
                            }

                            CreateClipBoardInXposition(false);
                        }
                        else if ((pt.X - m_ptRectDown.X) > 10)
                        {
                            CreateClipBoardInXposition(true);
                        }
                        else if (pt.Y - m_dRectDownBottom > 2)
                        {
                            // Pointer below the bottom during an upward drag undoes one upward
                            // step: the margin moves down by the row above and the height shrinks
                            // by the same amount.
                            m_dOldMarginY += m_arrRowHeight[m_iIncrementRowIndex - 1];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                            m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex - 1];

                            m_dRectDownTop += m_arrRowHeight[m_iIncrementRowIndex - 1];
                            m_dRectDownBottom += m_arrRowHeight[m_iIncrementRowIndex];
                        }
                    }
                }

                // Fill-handle drag: each step grows or shrinks the rectangle by one row and moves
                // the system cursor with SetCursorPos to the row boundary, so m_ptDown always
                // holds where the cursor was last placed.
                if (m_bDown)
                {
                    Point pt = e.GetPosition(this);
                    pt.Y += m_dScrVert;
                    pt.X += m_dScrHorz;

                    // A pointer over the header row, whose height is m_arrRowHeight[0], is
                    // ignored.
                    if (pt.Y <= m_arrRowHeight[0])
                    {
                        return;
                    }

                    // A step needs more than 10 units of travel from m_ptDown, and since m_ptDown
                    // then moves a full row, each step covers one row; a downward step clears
                    // m_bNegative.
                    if (pt.Y - m_ptDown.Y > 10)
                    {
                        m_bNegative = false;
                        // A down position at or above m_ptDown means the rectangle is extending
                        // downward from the start, so it grows by the reached row and
                        // m_dIncrementDragValue counts the step.
                        if (Math.Round(m_dDownYPosition) <= Math.Round(m_ptDown.Y))
                        {
                            GetCellIndex(-1, pt.Y, ref m_iIncrementRowIndex, ref m_iIncrementColumnIndex, true, true);
                            m_dIncrementDragValue++;
                            m_rectGotFocus.ClipToBounds = false;
                            m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];

                            // m_ptDown is in content coordinates, so the scroll offset is
                            // subtracted before PointToScreen: with Y 200, scroll 50 and row
                            // height 20, control Y 170 is converted to screen.
                            Point pt1 = PointToScreen(new Point(m_ptDown.X, (m_ptDown.Y - m_dScrVert) + m_arrRowHeight[m_iIncrementRowIndex]));
                            var iXValue = Convert.ToInt32(pt1.X);
                            var iYValue = Convert.ToInt32(pt1.Y);

                            SetCursorPos(iXValue, iYValue);
                            // Moving m_ptDown with the cursor makes the next 10-unit test measure
                            // from the newly reached row.
                            m_ptDown.Y += m_arrRowHeight[m_iIncrementRowIndex];
                        }
                        else
                        {
                            GetCellIndex(-1, pt.Y, ref m_iIncrementRowIndex, ref m_iIncrementColumnIndex, true, true);
                            m_dIncrementDragValue++;

                            // If the pointer is below the row just above the starting row, the
                            // rectangle grows at the bottom; otherwise one row is dropped from the
                            // top by moving the margin down and shrinking the height.
                            if (pt.Y > m_dDownYPosition - m_arrRowHeight[m_iBeginRowIndex])
                            {
                                m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];
                                Point pt1 = PointToScreen(new Point(m_ptDown.X, (m_ptDown.Y - m_dScrVert) + m_arrRowHeight[m_iIncrementRowIndex]));
                                SetCursorPos(Convert.ToInt32(pt1.X), Convert.ToInt32(pt1.Y));
                                m_ptDown.Y += m_arrRowHeight[m_iIncrementRowIndex];
                            }
                            else
                            {
                                m_dOldMarginY += m_arrRowHeight[m_iIncrementRowIndex];
                                m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex];
                                Point pt1 = PointToScreen(new Point(m_ptDown.X, m_ptDown.Y - m_dScrVert + m_arrRowHeight[m_iIncrementRowIndex]));
                                SetCursorPos(Convert.ToInt32(pt1.X), Convert.ToInt32(pt1.Y));
                                m_ptDown.Y += m_arrRowHeight[m_iIncrementRowIndex];
                            }
                        }
                    }
                    else if ((m_ptDown.Y - pt.Y) > 10)
                    {
                        // An upward step counts the drag value back by one.
                        GetCellIndex(-1, pt.Y, ref m_iIncrementRowIndex, ref m_iIncrementColumnIndex, true, true);
                        m_dIncrementDragValue--;
                        m_rectGotFocus.ClipToBounds = false;
                        // Once the height has shrunk to the start row's height or less,
                        // m_bNegative switches the drag to growing upward above the start; only a
                        // downward step clears it.
                        if ((m_rectGotFocus.Height - m_arrRowHeight[m_iBeginRowIndex]) <= 0 && !m_bNegative)
                        {
                            m_bNegative = true;
                        }
                        if (m_bNegative)
                        {
                            if (!m_bOldMargin)
                            {
                                Thickness thick = m_rectGotFocus.Margin;
                                m_rectGotFocus.Margin = new Thickness(thick.Left, thick.Top - m_arrRowHeight[m_iIncrementRowIndex], 0, 0);
                                m_dOldMarginX = thick.Left;
                                m_dOldMarginY = m_rectGotFocus.Margin.Top;
                                m_bOldMargin = true;
                                // On the first step above the start, m_ptDown also moves up by the
                                // start row's height, on top of the reached row subtracted below.
                                m_ptDown.Y -= m_arrRowHeight[m_iBeginRowIndex];
                            }
                            else
                            {
                                m_dOldMarginY -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                            }
                            m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];
                            Point pt1 = PointToScreen(new Point(m_ptDown.X, m_ptDown.Y - m_dScrVert - m_arrRowHeight[m_iIncrementRowIndex]));
                            SetCursorPos(Convert.ToInt32(pt1.X), Convert.ToInt32(pt1.Y));
                            m_ptDown.Y -= m_arrRowHeight[m_iIncrementRowIndex];
                        }
                        else
                        {
                            // Still on the lower side: if the rounded anchor minus one row is at
                            // or below m_ptDown, the margin moves up and the height grows,
                            // otherwise the bottom row is dropped.
                            if (Math.Round(m_dDownYPosition - m_arrRowHeight[m_iIncrementRowIndex]) >= Math.Round(m_ptDown.Y))
                            {
                                m_dOldMarginY -= m_arrRowHeight[m_iIncrementRowIndex];
                                m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                                m_rectGotFocus.Height += m_arrRowHeight[m_iIncrementRowIndex];
                            }
                            else
                            {
                                m_rectGotFocus.Height -= m_arrRowHeight[m_iIncrementRowIndex];
                            }
                            // The cursor moves up one row, mirroring the downward case.
                            Point pt1 = PointToScreen(new Point(m_ptDown.X, m_ptDown.Y - m_dScrVert - m_arrRowHeight[m_iIncrementRowIndex]));
                            SetCursorPos(Convert.ToInt32(pt1.X), Convert.ToInt32(pt1.Y));
                            m_ptDown.Y -= m_arrRowHeight[m_iIncrementRowIndex];

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is logged and the exception swallowed; fields already
                // changed in this call keep their new values.
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// this preview mouse up event handled
        /// </summary>
        /// <param name="sender">represents control pbject</param>
        /// <param name="e">return value from mouse</param>
        private void MainGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The temporary m_Rect child is removed on every release before any other step.
            if (this.Children.Contains(m_Rect))
                this.Children.Remove(m_Rect);

            int iRowIndex = -1, iColIndex = -1;
            Point pt = e.GetPosition(this);

            try
            {
                m_bChkboxImage = false;
                // A new GridColumnDetails is used when there is no valid current column; with row
                // headers, grid column 0 is the header, so grid column 3 maps to Columns[2].
                GridColumnDetails column = new GridColumnDetails();
                if(RowHeaderVisible)
                {
                    if(m_objGridIndex.iCuurentColIndex > 0)
                    {
                        column = Columns[m_objGridIndex.iCuurentColIndex - 1];
                    }
                }
                else
                {
                    if (m_objGridIndex.iCuurentColIndex > -1)
                    {
                        column = Columns[m_objGridIndex.iCuurentColIndex];
                    }
                }

                iColIndex = m_objGridIndex.iCuurentColIndex;
                iRowIndex = m_objGridIndex.iCurrentRowIndex;

                // A toggle needs an editable checkbox column, a row past row 0 and m_bCellReadOnly
                // off.
                if (column.ColumnType == GridColumnType.CheckBox &&
                    !column.ReadOnly && m_objGridIndex.iCurrentRowIndex > 0 && !m_bCellReadOnly)
                {
                    GetXLocation(ref pt);
                    if (m_iFreezeRowIndex > -1)
                    {
                        double dFreezeHeigth = GetRowHeight(m_iFreezeRowIndex + 1);
                        if (pt.Y >= m_arrRowHeight[0] && dFreezeHeigth < pt.Y)
                        {
                            pt.Y += m_dScrVert;
                        }
                    }
                    else if(pt.Y >= m_arrRowHeight[0])
                    {
                        pt.Y += m_dScrVert;
                    }
                    // The first status entry for this grid column is used; its IsChecked array is
                    // indexed by grid row, with the header row counted.
                    var objCheckControl = m_lstCheckboxStatus.Where(op => op.iColumnIndex == iColIndex).ToArray();
                    string[] arrControlPos = objCheckControl[0].arrControlPosition[iRowIndex].ToString().Split(FConvert.SPLIT_CHAR);
                    if (objCheckControl[0].IsChecked[iRowIndex] == false)
                    {
                        objCheckControl[0].IsChecked[iRowIndex] = true;
                        // The event uses data indexes: grid row 4 and grid column 3 with row
                        // headers report row 3, column 2 and the name of Columns[2].
                        OnCheckedChanged(new CheckedChangedEventArgs(iRowIndex - 1, RowHeaderVisible == true ? iColIndex - 1 : iColIndex , Columns[RowHeaderVisible == true ? iColIndex - 1 : iColIndex].Name, true));
                    }
                    else
                    {
                        objCheckControl[0].IsChecked[iRowIndex] = false;
                        OnCheckedChanged(new CheckedChangedEventArgs(iRowIndex - 1, RowHeaderVisible == true ? iColIndex - 1 : iColIndex, Columns[RowHeaderVisible == true ? iColIndex - 1 : iColIndex].Name, false));
                    }
                    // The new state is also written into the cell data at the grid indexes, and
                    // m_bChkboxImage marks that a checkbox changed for the redraw.
                    m_arrData[iRowIndex][iColIndex] = objCheckControl[0].IsChecked[iRowIndex];
                    m_bChkboxImage = true;
                    this.InvalidateVisual();
                }
                // Clicking a row already in a selection string longer than 2 characters changes
                // the selection, unless m_bCtrlSelectedRow is set or highlighting is off.
                if (!m_bCtrlSelectedRow && m_blnHighlightSelectedRow && m_strSelectedRow != string.Empty && m_strSelectedRow.Length > 2)
                {
                    // Wrapping the index in separators matches whole entries only, so row 1 does
                    // not match inside 12.
                    string strRowIndex = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString()
                            + FConvert.SEPARATOR;
                    if (m_strSelectedRow.Contains(strRowIndex))
                    {
                        if (!m_bCtrlKeyPress)
                        {
                            // Without Ctrl, the selection is reduced to just the clicked row.
                            m_strSelectedRow = string.Empty;
                            m_strSelectedRow = FConvert.SEPARATOR + m_objGridIndex.iCurrentRowIndex.ToString()
                            + FConvert.SEPARATOR;
                        }
                        else
                        {
                            // With Ctrl, the clicked row is cut out: starting at the token's
                            // leading separator, as many characters as the row number has digits
                            // plus one are removed.
                            m_strSelectedRow = m_strSelectedRow.Remove(m_strSelectedRow.IndexOf(strRowIndex),
                                m_objGridIndex.iCurrentRowIndex.ToString().Length + 1);
                        }
                        // The event reports the data row, one less than the grid row.
                        OnRowSelectionChanged(new RowSelectionChangedEventArgs(m_objGridIndex.iCurrentRowIndex - 1, false));
                        this.InvalidateVisual();
                    }
                }

                // Drag flags and fill values are reset on every release; m_dStartDragValue and
                // m_dIncrementDragValue are not, and the fill branch below still reads them.
                m_bRectDown = false;
                m_arrFillValue.Clear();
                m_bNegative = m_bOldMargin = m_bDown = false;
                string strStartFill = null;
                string strIncDecFill = null;
                // The cross cursor marks the end of a fill-handle drag.
                if (this.Cursor == Cursors.Cross)
                {
                    if (RowFilling != null)
                    {
                        // The args carry the start cell's column (Columns index) in RowIndex.
                        // RowFilling can cancel the fill by setting RowIndex to -1 on the event
                        // args; then no menu opens.
                        RowDeletingEventArgs deletargs = new RowDeletingEventArgs(RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex);
                        RowFilling(this, deletargs);
                        if (deletargs.RowIndex == -1)
                        {
                            m_iIncrementRowIndex = -1;
                            m_bDown = false;
                            return;
                        }
                    }
                    // The release point is re-read; with frozen rows the scroll offset is added
                    // only below them, so a release over frozen rows keeps its control Y.
                    pt = e.GetPosition(this);
                    if (m_iFreezeRowIndex > -1)
                    {
                        if (GetRowHeight((m_iFreezeRowIndex + 1)) < pt.Y)
                        {
                            pt.Y += m_dScrVert;
                        }
                    }
                    else
                    {
                        pt.Y += m_dScrVert;
                    }
                    iRowIndex = -1;
                    iColIndex = -1;
                    // iRowIndex now holds the row where the fill was released.
                    GetCellIndex(pt.X, pt.Y, ref iRowIndex, ref iColIndex, true, true);
                    bool IsOptionDataGrid = false;
                    // With no numeric drag start value, the fill is text-based: the start cell's
                    // value is the seed and each next row gets GetNextString of the previous
                    // value.
                    if (m_dStartDragValue <= 0)
                    {
                        if ((m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] != null)
                            && (m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex].ToString() != string.Empty))
                        {
                            string strFill = string.Empty;
                            // OptionData cells seed with objPrimaryMember; for them no values are
                            // generated downward and no copy menu opens.
                            if (m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] is OptionData)
                            {
                                strFill = (m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] as OptionData).objPrimaryMember.ToString();
                                IsOptionDataGrid = true;
                            }
                            else
                                strFill = m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex].ToString().Trim();

                            m_arrFillValue.Add(strFill);
                            strStartFill = strFill;

                            // Release below the start fills only the rows strictly between: start
                            // row 3 and release row 6 generate rows 4 and 5, so m_arrFillValue
                            // holds three entries.
                            if (iRowIndex > m_objGridIndex.iCurrentRowIndex)
                            {
                                if (!IsOptionDataGrid)
                                {
                                    for (int iCnt = m_objGridIndex.iCurrentRowIndex + 1; iCnt < iRowIndex; iCnt++)
                                    {
                                        string strValue = IsOptionDataGrid ? strFill : GetNextString(strFill, false);
                                        m_arrFillValue.Add(strValue);
                                        strFill = strValue;
                                        strIncDecFill = strFill;
                                    }
                                }
                            }
                            else
                            {
                                // Release at or above the start walks upward through the rows
                                // strictly between, passing true; OptionData values repeat
                                // unchanged, and a release on the start row itself generates
                                // nothing and leaves strIncDecFill null.
                                for (int iCnt = m_objGridIndex.iCurrentRowIndex - 1; iCnt > iRowIndex; iCnt--)
                                {
                                    string strValue = IsOptionDataGrid ? strFill : GetNextString(strFill, true);
                                    m_arrFillValue.Add(strValue);
                                    strFill = strValue;
                                    strIncDecFill = strFill;

                                }
                            }
                        }
                        // A text fill ends the drag here, before the menu is set up.
                        this.Cursor = Cursors.Arrow;
                        m_iIncrementRowIndex = -1;
                        m_bDown = false;
                    }
                    // The copy menu opens for non-OptionData fills, with the release row in
                    // m_miCopyIncrement.Tag and the menu set as MainGrid's context menu.
                    if (!IsOptionDataGrid)
                    {
                        m_miCopyIncrement.Tag = iRowIndex;
                        MainGrid.ContextMenu = this.m_mnuCopyText;
                        // Text fills label the entries with the seed and the last generated value;
                        // numeric fills show the start value and the drag value, which the move
                        // handler changed by one per row.
                        if (m_dStartDragValue <= 0)
                        {
                            this.m_miCopyDuplicate.Header = strStartFill;
                            this.m_miCopyIncrement.Header = strIncDecFill;
                        }
                        else
                        {
                            this.m_miCopyDuplicate.Header = m_dStartDragValue;
                            this.m_miCopyIncrement.Header = m_dIncrementDragValue;
                        }
                        this.m_mnuCopyText.IsOpen = true;
                        this.m_iIncrementRowIndex = -1;
                    }
                }
                else
                {
                    // Any release without the cross cursor gives keyboard focus back to the focus
                    // rectangle.
                    if (m_rectGotFocus != null)
                        m_rectGotFocus.Focus();
                }
                // Only a release in the header column ends a row-header drag; releases elsewhere
                // leave m_bRowheaderDrag set.
                if (m_objGridIndex.iCuurentColIndex == 0 && RowHeaderVisible)
                {
                    m_bRowheaderDrag = false;
                }
            }
            catch (Exception ex)
            {
                // As in the move handler, the message is logged and the exception swallowed.
                General.TraceError(ex.Message);
            }
            finally
            {
                // Runs even after the early return when RowFilling cancels, so the cross cursor
                // never outlives a release.
                this.Cursor = Cursors.Arrow;
            }
        } 
    }
}

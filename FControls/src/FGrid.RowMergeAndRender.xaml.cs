/*
 * Paints a custom grid control and works out which cells are merged. OnRender draws the grid in
 * layers: backgrounds and row lines, optional fill, selected-row outlines, column lines and cell
 * text, then frozen columns and frozen rows drawn again on top, then headers. Finally it asks the
 * totals grid to redraw. Two recursive scanners walk right across a row (GetValueFromArray) or
 * down a column (GetValueForRowMerge) while cells equal a given value, and report the last
 * matching index through ref parameters. DrawClipBoard grows or shrinks a focus rectangle by one
 * row or column per arrow key. The DrawString overloads repaint the frozen columns row by row. All
 * of these share the row bottoms in m_arrRowWidth, the sizes in m_arrRowHeight and
 * m_arrColumnWidth, and the scroll offsets m_dScrHorz and m_dScrVert.
 */
using Transitionals;
using Focus.Common.DataStructs;

using FocusWpfControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;


using MessageBox = FControls.FMessageBox;
using System.Linq;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        #region "GetValueFromArray"
        /// <summary>
        /// Get The Value Based on Row Index and Column Index from the GRid Object
        /// </summary>
        private int GetValueFromArray(int iRowIndex, int iColumnIndex, ref int iStartColumnIndex, ref int iStartRowIndex, object strValue, bool bRow)
        {
            // Walks right along row iRowIndex while each cell matches strValue, writing each
            // matching column into iStartColumnIndex before recursing one column further. The
            // answer comes back through that ref parameter, so each level just returns it.
            // Example: row cells A, A, B from column 1 with strValue A set the index to 1, then 2;
            // column 3 mismatches and returns 2, which each outer level then returns. If an index
            // falls outside the data, the catch traces the message and returns the current
            // iStartColumnIndex, which also ends the walk.
            try
            {
                // With a row header shown, data indexes are one ahead of Columns, so the column
                // details come from iColumnIndex - 1.
                GridColumnDetails Colums = (RowHeaderVisible) ? Columns[iColumnIndex - 1] : Columns[iColumnIndex];
                if (Colums.ColumnType == GridColumnType.OptionControl)
                {
                    // Option, combo and document cells hold wrapper objects, so they are matched
                    // on their display member or file name rather than on ToString. The store
                    // entry is picked by its column index.
                    foreach (StoreOptionControls ct in m_arrOptionColumnList)
                    {
                        if (ct.iColIndex == iColumnIndex)
                        {
                            if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                            {
                                if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                                {
                                    if (((OptionData)(m_arrData[iRowIndex][iColumnIndex])).strDisplayMember == (strValue.ToString()))
                                    {
                                        // The column is recorded before recursing, so a mismatch
                                        // further right still leaves this column as the result.
                                        iStartColumnIndex = iColumnIndex;
                                        GetValueFromArray(iRowIndex, iColumnIndex + 1, ref iStartColumnIndex, ref iStartRowIndex, strValue, bRow);
                                    }
                                    else
                                        return iStartColumnIndex;
                                }
                            }
                        }
                    }
                }
                else if (Colums.ColumnType == GridColumnType.Combobox)
                {
                    // Combo cells compare the ComboData display member with strValue. A mismatch
                    // returns the start column reached so far.
                    foreach (StoreComboColumns ct in m_arrComboColumnList)
                    {

                        if (ct.iColIndex == iColumnIndex)
                        {
                            if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                            {
                                if (((ComboData)m_arrData[iRowIndex][iColumnIndex]).strDisplayMember == (strValue.ToString()))
                                {
                                    iStartColumnIndex = iColumnIndex;
                                    GetValueFromArray(iRowIndex, iColumnIndex + 1, ref iStartColumnIndex, ref iStartRowIndex, strValue, bRow);
                                }
                                else
                                    return iStartColumnIndex;
                            }
                        }
                    }
                }
                else if (Colums.ColumnType == GridColumnType.DocumentControl)
                {
                    // Document cells compare the DocumentData file name with strValue.
                    foreach (StoreDOcumentControls ct in m_arrDocumentColumnList)
                    {

                        if (ct.iColindex == iColumnIndex)
                        {
                            if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                            {
                                if (((DocumentData)m_arrData[iRowIndex][iColumnIndex]).FileName == (strValue.ToString()))
                                {
                                    iStartColumnIndex = iColumnIndex;
                                    GetValueFromArray(iRowIndex, iColumnIndex + 1, ref iStartColumnIndex, ref iStartRowIndex, strValue, bRow);
                                }
                                else
                                    return iStartColumnIndex;
                            }
                        }
                    }
                }

                // A null or empty cell stops the walk without changing iStartColumnIndex. A
                // non-empty cell is compared by its trimmed ToString. Typed columns also reach
                // this check after their own branch has run.
                if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                {
                    if (m_arrData[iRowIndex][iColumnIndex].ToString().Trim() == strValue.ToString())
                    {
                        iStartColumnIndex = iColumnIndex;
                        GetValueFromArray(iRowIndex, iColumnIndex + 1, ref iStartColumnIndex, ref iStartRowIndex, strValue, bRow);
                    }
                    else
                        return iStartColumnIndex;
                }
                return iStartColumnIndex;
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                return iStartColumnIndex;
            }
        }


        /// <summary>
        /// Get The Value Based on Row Index and Column Index from the GRid Object
        /// </summary>
        private int GetValueForRowMerge(int iRowIndex, int iColumnIndex, ref int iStartColumnIndex,
            ref int iStartRowIndex, object strValue, int[] iMergeRowIndex, GridColumnDetails gcDetails)
        {
            // Walks down column iColumnIndex from iRowIndex while cells equal strValue. Each
            // matching row goes into iStartRowIndex and into iMergeRowIndex[iColumnIndex]. Rows
            // only advance when gcDetails.RowMerge is set. With ColumnMerge also on and a column
            // to the right, a row joins only when the two-argument GetValueFromArray result for
            // column iColumnIndex + 1 differs from strValue. Example: column cells X, X, Y from
            // row 2 with RowMerge alone set the start row to 2, then 3, and stop at row 4,
            // returning 3.
            try
            {

                // Combo cells are compared by display member and walk downward (iRowIndex + 1),
                // like the plain values below.
                foreach (StoreComboColumns ct in m_arrComboColumnList)
                {

                    // Only the combo store entry for this column applies. A combo cell whose
                    // display member differs returns at once.
                    if (ct.iColIndex == iColumnIndex)
                    {
                        if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                        {
                            if (((ComboData)m_arrData[iRowIndex][iColumnIndex]).strDisplayMember == (strValue.ToString()))
                            {

                                #region New Code only for Row Merge
                                // If neither merge flag fits, a matching combo cell neither
                                // records the row nor descends.
                                if (gcDetails.RowMerge == true && ColumnMerge == true)
                                {
                                    // The neighbour check needs a column to its right. On the last
                                    // column (m_iGrColumns - 1) the row is accepted without it.
                                    if (iColumnIndex < m_iGrColumns - 1)
                                    {
                                        // This check reads the next column at iStartRowIndex, the
                                        // last accepted row, before deciding whether to descend.
                                        if (GetValueFromArray(iStartRowIndex, iColumnIndex + 1) != strValue)
                                        {
                                            // The row is written to both the ref start row and the
                                            // shared merge array before descending, so the deepest
                                            // match is what the caller sees.
                                            iStartRowIndex = iRowIndex;
                                            iMergeRowIndex[iColumnIndex] = iRowIndex;
                                            GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                                            strValue, iMergeRowIndex, gcDetails);
                                        }
                                    }
                                    else
                                    {
                                        iStartRowIndex = iRowIndex;
                                        iMergeRowIndex[iColumnIndex] = iRowIndex;
                                        GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                                        strValue, iMergeRowIndex, gcDetails);
                                    }
                                }
                                else if (gcDetails.RowMerge == true)
                                {
                                    iStartRowIndex = iRowIndex;
                                    iMergeRowIndex[iColumnIndex] = iRowIndex;
                                    GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                                    strValue, iMergeRowIndex, gcDetails);
                                }
                                #endregion
                            }
                            else
                                return iStartColumnIndex;
                        }
                    }
                }
                // Plain cells are compared by their trimmed ToString. Combo cells also arrive here
                // after their branch. A null or empty cell ends the walk with the start row
                // unchanged.
                if (m_arrData[iRowIndex][iColumnIndex] != null && Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) != string.Empty)
                {
                    if (m_arrData[iRowIndex][iColumnIndex].ToString().Trim() == strValue.ToString())
                    {
                        #region New Code only for Row Merge
                        if (gcDetails.RowMerge == true && ColumnMerge == true)
                        {
                            if (iColumnIndex < m_iGrColumns - 1)
                            {
                                // In this branch the neighbour value is read on the current row,
                                // iRowIndex.
                                if (GetValueFromArray(iRowIndex, iColumnIndex + 1) != strValue)
                                {
                                    iStartRowIndex = iRowIndex;
                                    iMergeRowIndex[iColumnIndex] = iRowIndex;
                                    GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                                    strValue, iMergeRowIndex, gcDetails);
                                }
                            }
                            else
                            {
                                iStartRowIndex = iRowIndex;
                                iMergeRowIndex[iColumnIndex] = iRowIndex;
                                GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                                strValue, iMergeRowIndex, gcDetails);
                            }
                        }
                        else if (gcDetails.RowMerge == true)
                        {
                            // RowMerge without ColumnMerge: every matching row is accepted with no
                            // look at neighbouring columns.
                            iStartRowIndex = iRowIndex;
                            iMergeRowIndex[iColumnIndex] = iRowIndex;
                            GetValueForRowMerge(iRowIndex + 1, iColumnIndex, ref iStartColumnIndex, ref iStartRowIndex,
                            strValue, iMergeRowIndex, gcDetails);
                        }
                        #endregion
                    }
                    else
                        return iStartRowIndex;
                }
                return iStartRowIndex;
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                return iStartColumnIndex;
            }
        }
        #endregion

        #region "GetTreeColumnDrawingMargin"
        /// <summary>
        /// This function will return the x margin to draw tree type Column (Top parent,Middle Node,End Node)
        /// </summary>
        private double GetTreeColumnDrawingMargin(int iCnt, double dColLocation, int iColCOunt)
        {
            // Default x offset, returned unchanged if the lookup below throws.
            double marge_x = 23;
            try
            {
                // Frozen columns count when the freeze index passes the row header slot: above 0
                // with a header, above -1 without. In that case no horizontal scroll is added;
                // otherwise m_dScrHorz is added. The margin is the previous tree node's
                // EndLocation minus this column's left edge (dColLocation minus its width), plus
                // 5. Example: EndLocation 120, dColLocation 200, width 100 gives 120 - 100 + 5 =
                // 25.
                if ((RowHeaderVisible && m_iFreezeColIndex > 0) || (!RowHeaderVisible && m_iFreezeColIndex > -1))
                {
                    marge_x = m_lstTreeIndex[iCnt - 1].EndLocation - (dColLocation - m_arrColumnWidth[iColCOunt]) + 5;
                }
                else
                {
                    marge_x = m_lstTreeIndex[iCnt - 1].EndLocation - (dColLocation - m_arrColumnWidth[iColCOunt]) + 5 + m_dScrHorz;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return marge_x;
        }
        #endregion

        /// <summary>
        /// Get Actual width of the Grid Based on Columns Header Width
        /// </summary>
        private void GetTotalColumnWidth()
        {
            // Sums every column width into m_dCalculateWidth, which OnRender reuses as the right
            // end of the row highlights. MainGrid, and the totals grid when shown, get 25 more.
            // Example: widths 40, 100 and 80 give 220 and a grid width of 245.
            m_dCalculateWidth = 0;
            for (int i = 0; i < m_arrColumnWidth.Length; i++)
            {
                m_dCalculateWidth = m_dCalculateWidth + m_arrColumnWidth[i];
            }
            MainGrid.Width = m_dCalculateWidth + 25;
            if (m_bShowCalculateGrid)
                grdCalculateTotal.Width = m_dCalculateWidth + 25;
        }


        #region "Get Column Control"
        /// <summary>
        /// Get Store Control Object Which is used to store all the column controls 
        /// </summary>
        public StoreControls GetStoreControl()
        {
            return m_objStoreControls;
        }


        /// <summary>
        /// This function will return a user control based on the column Index
        /// </summary>
        public UIElement GetColumnControl(int iColIndex)
        {
            // Hands out the shared editor control that matches the column type. An index of -1
            // gives null, and a type with no branch also gives null.
            UIElement objReturn = null;
            if (iColIndex == -1)
                return null;
            // The store lists for combo, option and document columns are keyed by this shifted
            // index, while Columns itself is read with iColIndex.
            int iCmb = (RowHeaderVisible) ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.CheckBox)
                objReturn = m_chkControl;
            else if (Columns[iColIndex].ColumnType == GridColumnType.TextBox)
                objReturn = m_txtControl;
            else if (Columns[iColIndex].ColumnType == GridColumnType.FTextBox)
            {
                // First throws if no FTextBox entry has the shifted index. The same holds for
                // password boxes below.
                objReturn = (m_lstFTextBox.Where(p => p.iColIndex == Convert.ToInt32((RowHeaderVisible) ? iColIndex + 1 : iColIndex)).ToArray().First()).objfTextBox;
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.FPasswordBox)
            {
                objReturn = (m_lstFPasswordBox.Where(p => p.iColIndex == Convert.ToInt32((RowHeaderVisible) ? iColIndex + 1 : iColIndex)).ToArray().First()).objfPasswordBox;
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.SpinControl)
            {
                FSpinControl spn = (FSpinControl)Columns[iColIndex].CtrlColumn;
                objReturn = m_spinControl;
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.Combobox)
            {
                foreach (StoreComboColumns ct in m_arrComboColumnList)
                {
                    if (ct.iColIndex == iCmb)
                    {
                        // The combo's selection is cleared before it is handed out, so the editor
                        // opens empty. If several entries share the index, the last one is
                        // returned.
                        ct.cmb.SelectedIndex = -1;
                        objReturn = ct.cmb;
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls ct in m_arrOptionColumnList)
                {
                    if (ct.iColIndex == iCmb)
                    {
                        objReturn = ct.optControl;
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.DocumentControl)
            {
                foreach (StoreDOcumentControls ct in m_arrDocumentColumnList)
                {
                    if (ct.iColindex == iCmb)
                    {
                        // The document control's name box is emptied before the control is reused.
                        ct.docControl.txtDocName.Text = string.Empty;
                        objReturn = ct.docControl;
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.Date)
                objReturn = m_dtPicker;
            else if (Columns[iColIndex].ColumnType == GridColumnType.Time)
                objReturn = m_tmPicker;
            return objReturn;
        }
        #endregion
        #region "On Render"
        /// <summary>
        /// Code For Drawing the Control
        /// </summary>
        protected override void OnRender(DrawingContext g)
        {
            // Nothing is drawn until m_arrRowWidth exists, since every row position is read from
            // it.
            base.OnRender(g);
            if (m_arrRowWidth == null)
                return;
            int iCalculateGrid = 0;
            int iFreezeCalcCol = -1;
            double dHeaderHeight = 0;
            double dFreeze = 0;
            bool bColFreeze = false;
            double dColLocation = 0;
            double dRowLocation = 0;
            double dCalculateWidth = 0;
            double dRowFreeze = 0;
            double dRowScrollLocation = 0;
            double dRowScroll = 0;
            // Order matters because later drawing covers earlier drawing. Backgrounds and row
            // lines come first, then fill, outlines, column lines and text. Frozen columns and
            // rows are repainted over scrolled content, and header lines, group headers and frozen
            // headers come last so they stay on top.
            try
            {
                // The gridline pen is rebuilt from m_brGridlines on every render, so a brush
                // change shows on the next redraw.
                line = new Pen((Brush)m_brGridlines, 0.5);
                // CheckFrozenColumns fills dColLocation and iFreezeCalcCol through ref. Its result
                // decides whether frozen columns are repainted later.
                bColFreeze = CheckFrozenColumns(ref dColLocation, ref iFreezeCalcCol);
                InitializeRuntimeChanges();
                DrawRowAndCellBackColor(g);
                DrawGridRowLines(g, iCalculateGrid, dHeaderHeight, false);
                iCalculateGrid = 0;
                dHeaderHeight = 0;
                // m_iFillColumn 2 calls DrawRowsColumnSelected and 1 calls DrawAllColumns. Any
                // other value draws no fill.
                if (m_iFillColumn == 1 || m_iFillColumn == 2)
                {
                    if (m_iFillColumn == 2)
                    {
                        DrawRowsColumnSelected(g);
                    }
                    else
                    {
                        DrawAllColumns(g);
                    }
                }
                if (m_blnHighlightSelectedRow == true)
                {
                    // With the separator present, each non-empty index in m_strSelectedRow gets
                    // its own outline. Otherwise only the current row from m_objGridIndex is
                    // outlined. An entry that is not a number makes Convert.ToInt16 throw, which
                    // the catch traces and rethrows.
                    if (m_strSelectedRow.Contains(FConvert.SPLIT_CHAR))
                    {
                        string[] sSplitRow = m_strSelectedRow.Split(FConvert.SPLIT_CHAR);
                        for (int i = 0; i < sSplitRow.Length; i++)
                        {
                            if (sSplitRow[i] != string.Empty)
                            {
                                double dRowTop = 0;
                                // The value from GetRowHeight is used here as the row's top
                                // position.
                                dRowScroll = GetRowHeight(Convert.ToInt16(sSplitRow[i]));
                                if (m_iFreezeRowIndex > 0)
                                {
                                    // Rows inside the frozen band keep their position. Rows below
                                    // it move up by the vertical scroll. Example: frozen band
                                    // ending at 60, row top 200 and scroll 50 put the outline at
                                    // 150.
                                    if (dRowScroll <= GetRowHeight(m_iFreezeRowIndex))
                                        dRowTop = dRowScroll;
                                    else
                                        dRowTop = dRowScroll - m_dScrVert;

                                }
                                else
                                {
                                    dRowTop = dRowScroll - m_dScrVert;
                                }

                                // The outline runs from column 1's left edge to the total width.
                                // With a row header, a second outline starting at column 0 also
                                // covers the header cell.
                                Rect rctBegin = new Rect(new Point(getColumnLocation(1, false), dRowTop),
                                new Size((m_dCalculateWidth - getColumnLocation(1, false)), m_arrRowHeight[Convert.ToInt16(sSplitRow[i])]));
                                g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rctBegin);
                                if (RowHeaderVisible)
                                {
                                    rctBegin = new Rect(new Point(getColumnLocation(0, false), dRowTop),
                                    new Size((m_dCalculateWidth - getColumnLocation(0, false)), m_arrRowHeight[Convert.ToInt16(sSplitRow[i])]));
                                    g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rctBegin);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-row case: the current row's outline follows the same frozen-band
                        // rule but never includes the row header.
                        dRowFreeze = GetRowHeight(Convert.ToInt16(m_objGridIndex.iCurrentRowIndex));
                        if (m_iFreezeRowIndex > 0)
                        {
                            if (dRowFreeze <= GetRowHeight(m_iFreezeRowIndex))
                                dRowScrollLocation = dRowFreeze;
                            else
                                dRowScrollLocation = dRowFreeze - m_dScrVert;

                        }
                        else
                        {
                            dRowScrollLocation = dRowFreeze - m_dScrVert;
                        }

                        Rect rctBegin = new Rect(new Point(getColumnLocation(1, false), dRowScrollLocation),
                                            new Size((m_dCalculateWidth - getColumnLocation(1, false)), m_arrRowHeight[m_objGridIndex.iCurrentRowIndex]));
                        g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rctBegin);
                    }
                }

                // First of three column-line passes. The trailing flags mark this one as neither
                // the header pass nor the frozen-row pass.
                DrawGridColumnLines(g, dFreeze, dColLocation, iFreezeCalcCol, iCalculateGrid, bColFreeze, false, false);
                DrawText(g, dRowLocation, dCalculateWidth, false);

                // Frozen columns are repainted over scrolled text only once there is horizontal
                // scroll.
                if (m_dScrHorz > 0 & bColFreeze == true)
                {
                    DrawString(dRowLocation, dCalculateWidth, iFreezeCalcCol, g);
                }
                dFreeze = 0;

                // With frozen rows, their lines, column lines and text are drawn again with the
                // frozen flag so they cover the rows scrolled beneath them. Frozen columns are
                // then repainted whether or not there is horizontal scroll.
                if (m_iFreezeRowIndex > -1)
                {
                    DrawGridRowLines(g, iCalculateGrid, dHeaderHeight, true);
                    DrawGridColumnLines(g, dFreeze, dColLocation, iFreezeCalcCol, iCalculateGrid, bColFreeze, false, true);
                    DrawText(g, dRowLocation, dCalculateWidth, true);
                    if (bColFreeze == true)
                    {
                        DrawString(dRowLocation, dCalculateWidth, iFreezeCalcCol, g);
                    }
                }
                // The last column-line pass sets the first flag and runs after the frozen passes,
                // just before the headers.
                DrawGridColumnLines(g, dFreeze, dColLocation, iFreezeCalcCol, iCalculateGrid, bColFreeze, true, false);
                if (m_bGroupHeader == true)
                {
                    DrawColumnGroupHeader(g);
                }

                DrawFrozenColumnHeader(iFreezeCalcCol, dFreeze, g);

                if (m_bShowCalculateGrid == true)
                {
                    // bDraw is set before InvalidateVisual so the totals grid repaints along with
                    // this grid.
                    grdCalculateTotal.bDraw = true;
                    grdCalculateTotal.InvalidateVisual();
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                // Errors are traced and then rethrown, unlike the other drawing helpers here,
                // which only trace.
                throw;
            }
        }
        #endregion
        #region "Draw Method"
        #region "Draw Rectangle Based on Key Events"
        private void DrawClipBoard(Key keyPressed)
        {
            // Moves one edge of the focus rectangle per arrow key. m_iIncrementRowIndex and
            // m_iIncrementColumnIndex mark that edge, and the current cell in m_objGridIndex is
            // the anchor. Moving away from the anchor grows the rectangle by that row's height or
            // column's width. Moving back toward it shrinks the rectangle. Growing up or left also
            // moves the margin so the rectangle reaches before the anchor. m_dOldMarginX and
            // m_dOldMarginY keep the top-left corner between calls.
            try
            {
                switch (keyPressed)
                {
                    case Key.Up:
                        // m_arrRowHeight[0] is the header height (see DrawColumns), so the edge
                        // never moves above row 1.
                        if (m_iIncrementRowIndex == 0 || m_iIncrementRowIndex == 1)
                        {
                            return;
                        }
                        // If the edge is at or above the anchor row, it steps up and the rectangle
                        // grows upward. Example: edge 3, anchor 3, row height 20: the edge becomes
                        // 2, the top margin moves up 20 and the height grows by 20.
                        if (m_iIncrementRowIndex <= m_objGridIndex.iCurrentRowIndex)
                        {
                            m_iIncrementRowIndex--;
                            m_dOldMarginY = m_dOldMarginY - m_arrRowHeight[m_iIncrementRowIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                            m_rectGotFocus.Height = m_rectGotFocus.Height + m_arrRowHeight[m_iIncrementRowIndex];
                        }
                        else
                        {
                            // If the edge is below the anchor, the rectangle loses the edge row's
                            // height before the edge steps back up.
                            m_rectGotFocus.Height = m_rectGotFocus.Height - m_arrRowHeight[m_iIncrementRowIndex];
                            m_iIncrementRowIndex--;
                        }
                        break;
                    case Key.Down:
                        m_bNegative = false;
                        // If the edge is above the anchor and the rectangle has height, the top
                        // row is trimmed and the margin moves down by that row's height.
                        if (m_iIncrementRowIndex < m_objGridIndex.iCurrentRowIndex && m_rectGotFocus.Height != 0)
                        {
                            m_rectGotFocus.Height = m_rectGotFocus.Height - m_arrRowHeight[m_iIncrementRowIndex];
                            m_dOldMarginY = m_dOldMarginY + m_arrRowHeight[m_iIncrementRowIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                            m_iIncrementRowIndex++;
                        }
                        else
                        {
                            // Growth downward stops once the next index would pass GridRows.
                            if (m_iIncrementRowIndex + 1 > GridRows)
                            {
                                return;
                            }
                            m_iIncrementRowIndex++;
                            m_rectGotFocus.Height = m_rectGotFocus.Height + m_arrRowHeight[m_iIncrementRowIndex];
                        }
                        break;
                    case Key.Left:
                        // With a row header, column 0 is the header, so the left edge stops at
                        // column 1.
                        if (RowHeaderVisible == true && m_iIncrementColumnIndex - 1 <= 0)
                        {
                            return;
                        }
                        m_iIncrementColumnIndex--;
                        // If the edge is still at or right of the anchor column, the column just
                        // passed is taken off the width. Otherwise the rectangle grows left and
                        // the margin moves left by the new column's width.
                        if (m_objGridIndex.iCuurentColIndex <= m_iIncrementColumnIndex)
                        {
                            m_rectGotFocus.Width = m_rectGotFocus.Width - m_arrColumnWidth[m_iIncrementColumnIndex + 1];
                        }
                        else
                        {
                            m_rectGotFocus.Width = m_rectGotFocus.Width + m_arrColumnWidth[m_iIncrementColumnIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX - m_arrColumnWidth[m_iIncrementColumnIndex], m_dOldMarginY, 0, 0);
                            m_dOldMarginX = m_dOldMarginX - m_arrColumnWidth[m_iIncrementColumnIndex];
                        }
                        break;
                    case Key.Right:
                        // If the edge is left of the anchor column, the rectangle shrinks from the
                        // left and the margin moves right. Otherwise it grows rightward, stopping
                        // at the last column, m_iGrColumns - 1.
                        if (m_objGridIndex.iCuurentColIndex > m_iIncrementColumnIndex)
                        {
                            m_rectGotFocus.Width = m_rectGotFocus.Width - m_arrColumnWidth[m_iIncrementColumnIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX + m_arrColumnWidth[m_iIncrementColumnIndex], m_dOldMarginY, 0, 0);
                            m_dOldMarginX = m_dOldMarginX + m_arrColumnWidth[m_iIncrementColumnIndex];
                            m_iIncrementColumnIndex++;
                        }
                        else
                        {
                            if (m_iIncrementColumnIndex + 1 >= m_iGrColumns)
                            {
                                return;
                            }
                            m_iIncrementColumnIndex++;
                            m_rectGotFocus.Width = m_rectGotFocus.Width + m_arrColumnWidth[m_iIncrementColumnIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }

        }
        #endregion
        #region "Draw Column"
        /// <summary>
        /// Draw Column
        /// </summary>
        private void DrawColumns(double width, int iCount, DrawingContext g, int c, bool blnLastColumn,
                                bool bDrawColumnHeader, GridColumnDetails gc)
        {
            // width is the column's right edge before scrolling, so the cell's left edge is width
            // minus the column width minus m_dScrHorz. Example: right edge 300, width 100 and
            // scroll 40 place the header from 160 to 260. The mandatory marker is a one-pixel
            // strip at that left edge, and the caption starts 10 further right.
            if (bDrawColumnHeader)
            {
                g.DrawLine(this.line, new Point(width - m_dScrHorz, 0), new Point(width - m_dScrHorz, m_arrRowHeight[0]));
                Rect rctHeader = new Rect(new Point(width - Convert.ToDouble(m_arrColumnWidth[c]) - m_dScrHorz, 0),
                new Size(m_arrColumnWidth[c], m_arrRowHeight[0]));
                DrawHeader(g, rctHeader, ColumnHeaderBrush);

                if (gc.Mandatory)
                {
                    Rect objMandatory = new Rect(new Point(width - Convert.ToDouble(m_arrColumnWidth[c]) - m_dScrHorz, 0),
                new Size(1, m_arrRowHeight[0]));

                    DrawMandatoryRectangle(g, objMandatory);
                }
                g.DrawLine(this.line, new Point(width - m_dScrHorz, 0), new Point(width - m_dScrHorz, m_arrRowHeight[0]));
                // When a row header is shown, the column index is shifted down by one before its
                // name is looked up.
                string s = this.RowHeaderVisible ? GetColumnName(iCount - 1) : GetColumnName(iCount);

                DrawGridFormattedText(g, s, m_arrColumnWidth[c], width - Convert.ToDouble(m_arrColumnWidth[c]) + 10 - m_dScrHorz, 0, false, gc);
            }
            else
            {
                // Body pass: one vertical line at the column's right edge, from 0 to
                // m_dCalculateHeight.
                g.DrawLine(this.line, new Point(width - m_dScrHorz, m_dCalculateHeight), new Point(width - m_dScrHorz, 0));
            }
        }
        #endregion
        #region "Draw Grid Values"
        private void DrawString(Pen p, double dRowLocation, double dColLocation, int iFrozenColumn, DrawingContext g, int iLastRowCount, int FirstRowCOunt)
        {
            // iMergeRowIndex is new on every call and indexed by column. The cell drawers receive
            // it by ref. While ColumnMerge is on, an entry above 0 and at or beyond row j causes
            // that cell to be skipped.
            int[] iMergeRowIndex = new int[m_iGrColumns];
            double dFreeze = 0;
            double dHeight = 0;
            // Rows run from FirstRowCOunt to iLastRowCount inclusive, stopping at the first row
            // whose bottom (m_arrRowWidth[j]) lies past ActualHeight. Only columns 0 through
            // iFrozenColumn are painted.
            for (int j = FirstRowCOunt; j <= iLastRowCount; j++)
            {
                dRowLocation = m_arrRowWidth[j];
                if (dRowLocation > this.ActualHeight)
                {
                    break;
                }
                dColLocation = 0;
                for (int k = 0; k <= iFrozenColumn; k++)
                {
                    // With a row header, k = 0 is the header slot and keeps a default
                    // GridColumnDetails. Data columns map to Columns[k - 1].
                    GridColumnDetails gcDetails = new GridColumnDetails();
                    if (RowHeaderVisible)
                    {
                        if (k > 0)
                        {
                            gcDetails = Columns[k - 1];
                        }
                    }
                    else
                    {
                        gcDetails = Columns[k];
                    }
                    if (gcDetails.SuperHidden == false && gcDetails.Hidden == false)
                    {
                        // getColumnLocation gives the column's right edge, so cell rectangles
                        // start at dColLocation minus the column width.
                        dColLocation = getColumnLocation(k, true);
                        if (m_iFreezeRowIndex > -1)
                        {
                            if (RowHeaderVisible)
                            {
                                if (k == 0)
                                {
                                    // A header cell for a row below the frozen band is drawn whole
                                    // if its bottom lies more than a header height below the band.
                                    // Otherwise it is clipped to start at the band's bottom so
                                    // frozen rows stay uncovered. Example: band bottom 60, row
                                    // bottom 75 and header height 20 give a rectangle from 60 with
                                    // height 15.
                                    if (dRowLocation > m_arrRowWidth[m_iFreezeRowIndex])
                                    {
                                        Rect rctRowForCol;
                                        if ((dRowLocation - m_arrRowWidth[m_iFreezeRowIndex]) > m_arrRowHeight[0])
                                        {
                                            rctRowForCol = new Rect(new Point(dColLocation - m_arrColumnWidth[k], dRowLocation - m_arrRowHeight[j]),
                                            new Size(Convert.ToDouble(m_arrColumnWidth[k]), m_arrRowHeight[j]));
                                        }
                                        else
                                        {
                                            rctRowForCol = new Rect(new Point(dColLocation - m_arrColumnWidth[k], m_arrRowWidth[m_iFreezeRowIndex]),
                                            new Size(Convert.ToDouble(m_arrColumnWidth[k]), dRowLocation - m_arrRowWidth[m_iFreezeRowIndex]));
                                        }
                                        g.DrawRectangle(this.m_brGridBackground, p, rctRowForCol);
                                        if (RowHeaderVisible && ShowSerialNumber)
                                        {
                                            DrawNumberOnRowHeader(rctRowForCol, g, j);
                                        }
                                        // Row j is flagged with the error rectangle when j - 1 is
                                        // listed in m_lstMarkRows.
                                        if (m_lstMarkRows.Count > 0 && m_lstMarkRows.IndexOf((j - 1)) > -1)
                                        {
                                            DrawErrorRectangle(rctRowForCol, g);
                                        }
                                        // On the last row, another header cell is drawn starting
                                        // at that row's bottom, under the same clipping rule.
                                        if (j == GridRows - 1)
                                        {
                                            if ((dRowLocation - m_arrRowWidth[m_iFreezeRowIndex]) > RowHeight)
                                            {
                                                rctRowForCol = new Rect(new Point(dColLocation - m_arrColumnWidth[k], dRowLocation),
                                                new Size(Convert.ToDouble(m_arrColumnWidth[k]), m_arrRowHeight[j]));
                                            }
                                            else
                                            {
                                                rctRowForCol = new Rect(new Point(dColLocation - m_arrColumnWidth[k], m_arrRowWidth[m_iFreezeRowIndex]),
                                                new Size(Convert.ToDouble(m_arrColumnWidth[k]), dRowLocation - m_arrRowWidth[m_iFreezeRowIndex]));
                                            }
                                            g.DrawRectangle(this.m_brGridBackground, p, rctRowForCol);
                                            if (RowHeaderVisible && ShowSerialNumber)
                                            {
                                                DrawNumberOnRowHeader(rctRowForCol, g, j);
                                            }
                                            if (m_lstMarkRows.Count > 0 && m_lstMarkRows.IndexOf((j - 1)) > -1)
                                            {
                                                DrawErrorRectangle(rctRowForCol, g);
                                            }
                                        }
                                    }
                                    else
                                        if (j <= m_iFreezeRowIndex)
                                        {
                                            // Header cells of frozen rows are drawn at full height
                                            // in their fixed position.
                                            Rect rctRowForCol = new Rect(new Point(dColLocation - m_arrColumnWidth[k],
                                            dRowLocation - m_arrRowHeight[j]),
                                            new Size(Convert.ToDouble(m_arrColumnWidth[k]), m_arrRowHeight[j]));
                                            g.DrawRectangle(this.m_brGridBackground, p, rctRowForCol);
                                            if (RowHeaderVisible && ShowSerialNumber)
                                            {
                                                DrawNumberOnRowHeader(rctRowForCol, g, j);
                                            }

                                            if (m_lstMarkRows.Count > 0 && m_lstMarkRows.IndexOf((j - 1)) > -1)
                                            {
                                                DrawErrorRectangle(rctRowForCol, g);
                                            }
                                        }
                                }
                                else
                                {
                                    // Data columns with RowMerge are always skipped here, as are
                                    // cells already covered by a recorded column merge. The rest
                                    // go to DrawWithoutRowHeader with its frozen flag set.
                                    if (gcDetails.RowMerge == true || (ColumnMerge == true && iMergeRowIndex[k] > 0 && iMergeRowIndex[k] >= j))
                                    {
                                        continue;
                                    }
                                    DrawWithoutRowHeader(ref dFreeze, j, dColLocation, ref k, dRowLocation, g, true, ref iMergeRowIndex, gcDetails);
                                }
                            }
                            else
                            {
                                if (gcDetails.RowMerge == true || (ColumnMerge == true && iMergeRowIndex[k] > 0 && iMergeRowIndex[k] >= j))
                                {
                                    continue;
                                }
                                DrawWithoutRowHeader(ref dFreeze, j, dColLocation, ref k, dRowLocation, g, true, ref iMergeRowIndex, gcDetails);
                            }
                        }
                        else if (RowHeaderVisible)
                        {
                            if (k > 0)
                            {
                                if (gcDetails.RowMerge == true || (ColumnMerge == true && iMergeRowIndex[k] > 0 && iMergeRowIndex[k] >= j))
                                {

                                    continue;
                                }
                                DrawWithoutFrozenCOlumn(ref dFreeze, dColLocation, j, ref k, dRowLocation, g, ref iMergeRowIndex, gcDetails);
                            }
                            else
                            {
                                // Row header cell with no frozen rows: drawn at x = 0 at full row
                                // height.
                                Rect rctRowForCol = new Rect(new Point(0, dRowLocation - m_arrRowHeight[j]),
                                new Size(Convert.ToDouble(m_arrColumnWidth[k]), m_arrRowHeight[j]));
                                g.DrawRectangle(this.m_brGridBackground, p, rctRowForCol);
                                if (RowHeaderVisible && ShowSerialNumber)
                                {
                                    DrawNumberOnRowHeader(rctRowForCol, g, j);
                                }
                                if (m_lstMarkRows.Count > 0 && m_lstMarkRows.IndexOf((j - 1)) > -1)
                                {
                                    DrawErrorRectangle(rctRowForCol, g);
                                }
                                if (j == GridRows - 1)
                                {
                                    // The last row gets another header cell below it, numbered j +
                                    // 1.
                                    rctRowForCol = new Rect(new Point(0, dRowLocation),
                                    new Size(Convert.ToDouble(m_arrColumnWidth[k]), m_arrRowHeight[j]));
                                    g.DrawRectangle(this.m_brGridBackground, p, rctRowForCol);
                                    if (RowHeaderVisible && ShowSerialNumber)
                                    {
                                        DrawNumberOnRowHeader(rctRowForCol, g, j + 1);
                                    }
                                    if (m_lstMarkRows.Count > 0 && m_lstMarkRows.IndexOf((j - 1)) > -1)
                                    {
                                        DrawErrorRectangle(rctRowForCol, g);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (gcDetails.RowMerge == true || (ColumnMerge == true && iMergeRowIndex[k] > 0 && iMergeRowIndex[k] >= j))
                            {
                                continue;
                            }
                            DrawWithoutFrozenCOlumn(ref dFreeze, dColLocation, j, ref k, dRowLocation, g, ref iMergeRowIndex, gcDetails);
                        }
                    }
                }
                // dFreeze is filled by the cell drawers through ref. When it is zero, the row
                // height is left unchanged.
                dHeight = dFreeze;
                if (dHeight > 0)
                {
                    //set max height which is for row height is calculated
                    SetRowHeight(dHeight, j);
                }
            }
        }

        private void DrawString(double dRowLocation, double dColLocation, int iFrozenColumn, DrawingContext g)
        {
            // With frozen rows, two passes run. The first covers the freeze index to the last row,
            // and the second covers rows 1 to the freeze index, so frozen rows are painted last
            // and sit over scrolled rows. Without frozen rows, rows 1 to GridRows - 1 are drawn
            // once. Row 0 is never passed in.
            try
            {
                // One one-pixel gridline pen is shared by every pass.
                Pen p = new Pen(this.m_brGridlines, 1);
                #region "Value Scrolling"
                if (m_iFreezeRowIndex > -1)
                {
                    DrawString(p, dRowLocation, dColLocation, iFrozenColumn, g, GridRows - 1, m_iFreezeRowIndex);
                    DrawString(p, dRowLocation, dColLocation, iFrozenColumn, g, m_iFreezeRowIndex, 1);
                }
                else
                {
                    DrawString(p, dRowLocation, dColLocation, iFrozenColumn, g, GridRows - 1, 1);
                }

                #endregion
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}

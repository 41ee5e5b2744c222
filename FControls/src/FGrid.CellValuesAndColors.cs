/*
 * Reads, writes, clears, colours and copies the grid's cells through the jagged m_arrData store.
 * Public row r is held at m_arrData[r + 1], and when RowHeaderVisible is set, public column c is
 * held at slot c + 1. The setters translate indices and wrap typed values in ComboData,
 * OptionData, DateTimePickerData or TimePickerData, using the shared editor controls to produce
 * display text, then redraw and refresh totals. The getters reverse that translation and unwrap
 * the same types, while GetData and GetSourceData move rows between the store and the bound
 * m_objDataSource objects. The colour and row-type setters only record entries that rendering
 * reads later, and Reset and Clear empty those collections. Several larger methods pass caught
 * exception messages to General.TraceError instead of rethrowing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text;
using System.Windows.Documents;
using System.Linq;
using FControls;
using System.Collections.Generic;
using Focus;
using System.Reflection;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// A control to hold controls in a grid format.
    /// </summary>
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Builds tab-separated text and puts it on the clipboard in one of three modes. A dragged
        /// block is copied when m_iBeginRowIndex is set, the whole highlighted row is copied when
        /// m_blnHighlightSelectedRow is set, and otherwise either the focused cell or whole rows or
        /// a whole column are copied. Every cell value is followed by a tab, and rows are joined by
        /// Environment.NewLine.
        /// </summary>
        private void CopyGridData()
        {
            try
            {
                StringBuilder stCopyData = new StringBuilder();
                // Upper bound for the whole-row and whole-column copies below; rows past the last
                // edited row are not copied.
                int iNorows = 0;

                iNorows = GetLastEditRowIndex();
                // A begin row of -1 means no block is being dragged.
                if (m_iBeginRowIndex > -1)
                {
                    // The anchor (begin) and the moving corner (increment) can lie either way
                    // round, so each branch walks from the smaller row index to the larger. For
                    // example, begin 3 and increment 1 copies rows 1, 2 and 3 in that order.
                    if (m_iBeginRowIndex <= m_iIncrementRowIndex)
                    {
                        for (int iRow = m_iBeginRowIndex; iRow <= m_iIncrementRowIndex; iRow++)
                        {
                            // A newline goes before every row except the first, so the text has no
                            // leading or trailing blank line.
                            if (iRow > m_iBeginRowIndex)
                                stCopyData = stCopyData.Append(Environment.NewLine);

                            // The columns are ordered the same way as the rows. When begin equals
                            // increment, the else branch copies that single column.
                            if (m_iBeginColumnIndex < m_iIncrementColumnIndex)
                            {
                                for (int iCol = m_iBeginColumnIndex; iCol <= m_iIncrementColumnIndex; iCol++)
                                {
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(iRow, iCol));
                                }
                            }
                            else
                            {
                                for (int iCol = m_iIncrementColumnIndex; iCol <= m_iBeginColumnIndex; iCol++)
                                {
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(iRow, iCol));
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int iRow = m_iIncrementRowIndex; iRow <= m_iBeginRowIndex; iRow++)
                        {
                            if (iRow > m_iIncrementRowIndex)
                                stCopyData = stCopyData.Append(Environment.NewLine);

                            if (m_iBeginColumnIndex < m_iIncrementColumnIndex)
                            {
                                for (int iCol = m_iBeginColumnIndex; iCol <= m_iIncrementColumnIndex; iCol++)
                                {
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(iRow, iCol));
                                }
                            }
                            else
                            {
                                for (int iCol = m_iIncrementColumnIndex; iCol <= m_iBeginColumnIndex; iCol++)
                                {
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(iRow, iCol));
                                }
                            }
                        }
                    }
                    // Clipboard.SetData is given the text under DataFormats.Text, so other
                    // applications can paste it as plain text.
                    Clipboard.SetData(System.Windows.DataFormats.Text, stCopyData.ToString());
                }
                else if (m_blnHighlightSelectedRow)
                {
                    // Reads m_arrData directly rather than through GetValueFromArray, and copies
                    // every internal column including slot 0.
                    for (int iCol = 0; iCol < m_iGrColumns; iCol++)
                    {
                        stCopyData.AppendFormat("{0}\t", m_arrData[m_objGridIndex.iCurrentRowIndex][iCol]);
                    }
                    Clipboard.SetData(System.Windows.DataFormats.Text, stCopyData.ToString());
                }
                else
                {
                    // A visible focus rectangle means a single cell is selected, and its value is
                    // copied with no trailing tab.
                    if (m_rectGotFocus.IsVisible)
                    {
                        stCopyData.AppendFormat("{0}", GetValueFromArray(m_objGridIndex.iCurrentRowIndex, m_objGridIndex.iCuurentColIndex));
                    }
                    else
                    {

                        // Data rows start at 1 because public row 0 is stored at m_arrData[1]. The
                        // copy stops at the last edited row.
                        for (int i = 1; i <= iNorows; i++)
                        {
                            if (RowHeaderVisible)
                            {
                                // A current column of 0 means the header column was clicked, so
                                // every data column of each row is copied. Starting at j = 1 skips
                                // the header slot itself.
                                if (m_objGridIndex.iCuurentColIndex == 0)
                                {
                                    for (int j = 1; j < m_iGrColumns; j++)
                                    {
                                        if (j == 1 && i > 1)
                                            stCopyData = stCopyData.Append(Environment.NewLine);
                                        stCopyData.AppendFormat("{0}\t", GetValueFromArray(i, j));
                                    }
                                }
                                else
                                {
                                    // Column copy: each value is preceded by a newline, so the
                                    // text starts with an empty line and holds one value per line.
                                    stCopyData = stCopyData.Append(Environment.NewLine);
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(i, m_objGridIndex.iCuurentColIndex));
                                }
                            }
                            else
                            {
                                if (m_objGridIndex.iCuurentColIndex == 0)
                                {
                                    // Without a row header, slot 0 is a data column, so it is
                                    // copied too.
                                    for (int j = 0; j < m_iGrColumns; j++)
                                    {
                                        if (j == 0 && i > 1)
                                            stCopyData = stCopyData.Append(Environment.NewLine);
                                        stCopyData.AppendFormat("{0}\t", GetValueFromArray(i, j));
                                    }
                                }
                                else
                                {
                                    stCopyData = stCopyData.Append(Environment.NewLine);
                                    stCopyData.AppendFormat("{0}\t", GetValueFromArray(i, m_objGridIndex.iCuurentColIndex));
                                }
                            }
                        }
                    }
                    Clipboard.SetData(System.Windows.DataFormats.Text, stCopyData.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a clipboard error, is only traced, and the clipboard may
                // then keep its old content.
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Raises CellLeave for the previous cell and then CellEnter for the current one,
        /// converting internal indices to public ones. Rows are reduced by 1, and columns are
        /// reduced by 1 only when a row header is shown.
        /// </summary>
        private void callEvents()
        {

            if (RowHeaderVisible)
            {
                // m_bIsFocus records that a cell already had focus, so a leave event is only
                // raised when there was a previous cell.
                if (m_bIsFocus)
                {
                    // Previous column 0 is the header column, which has no entry in Columns, so no
                    // leave event is raised for it.
                    if (m_objGridIndex.iPrevColIndex > 0)
                    {
                        OnCellLeave(new CellLeaveEventArgs(m_objGridIndex.iPrevRowIndex - 1,
                                                                   m_objGridIndex.iPrevColIndex - 1,
                                                                   m_objStoreControls.CurrentControl,
                                                                   Columns[m_objGridIndex.iPrevColIndex - 1].Name));
                    }
                    // A CellLeave handler may clear m_bIsFocus. In that case CellEnter is not
                    // raised, and m_bFocusCell is left untouched for the next call.
                    if (!m_bIsFocus) return;
                }
                // m_bFocusCell suppresses CellEnter once. It is cleared at the end of this method,
                // so only the current call is affected.
                if (!this.m_bFocusCell)
                {
                    // With a header, internal column 0 becomes -1 here, which is why the column
                    // name falls back to an empty string instead of indexing Columns.
                    int iCol = m_objGridIndex.iCuurentColIndex - 1;
                    // AddControlToCell runs before the event is raised, and the control it returns
                    // is handed to handlers as the cell's editor.
                    OnCellEnter(new CellEnterEventArgs(m_objGridIndex.iCurrentRowIndex - 1, iCol,
                                            AddControlToCell(m_objGridIndex.iCurrentRowIndex - 1,
                                                              m_objGridIndex.iCuurentColIndex - 1, false, true), iCol < 0 ? "" : Columns[m_objGridIndex.iCuurentColIndex - 1].Name, false));
                }
            }
            else
            {
                if (m_bIsFocus)
                {
                    // Without a header, internal and public columns coincide, so only the row
                    // index is reduced by 1.
                    OnCellLeave(new CellLeaveEventArgs(m_objGridIndex.iPrevRowIndex - 1,
                                                                       m_objGridIndex.iPrevColIndex,
                                                                       m_objStoreControls.CurrentControl,
                                                                       Columns[m_objGridIndex.iPrevColIndex].Name));
                    if (!m_bIsFocus) return;
                }
                if (!this.m_bFocusCell)
                {
                    int iCol = m_objGridIndex.iCuurentColIndex;
                    {
                        // In this branch the event and AddControlToCell both receive iCol
                        // unchanged.
                        OnCellEnter(new CellEnterEventArgs(m_objGridIndex.iCurrentRowIndex - 1, iCol,
                       AddControlToCell(m_objGridIndex.iCurrentRowIndex - 1, iCol, false, true), iCol < 0 ? "" : Columns[m_objGridIndex.iCuurentColIndex].Name, false));
                    }
                }
            }
            // Resets the one-shot suppression flag so the next focus change raises CellEnter
            // again.
            m_bFocusCell = false;
        }



        private int GetStartRow()
        {
            int i = 0;
            double dRow = 0;
            for (i = 0; i < GridRows; i++)
            {
                dRow += m_arrRowHeight[i];
                if (dRow > m_dScrVert)
                {
                    break;
                }
            }
            return 0;
        }
        private int GetEndRow(int iStartRow)
        {
            int i = 0;
            double dRow = 0;
            for (i = iStartRow; i < GridRows; i++)
            {
                if (dRow > this.ActualHeight - m_arrRowHeight[0])
                {
                    break;
                }
                dRow += m_arrRowHeight[i];
            }
            return GridRows;
        }
        private double GetRowPosition(int iStartRow, int iEndRow)
        {
            return 0;
        }




        /// <summary>
        /// Clears the custom marking on the grid cell on specified row indexs
        /// </summary>
        /// <param name="RowIndex">Array of integer type containing row index, pass null to remove marking form all rows</param>
        public void ClearMarkings(int[] RowIndex)
        {
            if (RowIndex == null)
            {
                m_lstMarkRows.Clear();
            }
            else
            {
                for (int i = 0; i < RowIndex.Length; i++)
                {
                    // IndexOf finds only the first occurrence, so a row added twice needs to be
                    // listed twice to lose both entries.
                    int j = m_lstMarkRows.IndexOf(RowIndex[i]);
                    if (j > -1) m_lstMarkRows.RemoveAt(j);
                }
            }
            // Markings are drawn during rendering, so a redraw is requested for the change to
            // show.
            this.InvalidateVisual();
        }
        /// <summary>
        /// Reset the grid
        /// </summary>
        public void Reset()
        {
            try
            {
                m_blnHighlightSelectedRow = false;
                m_strSelectedRow = string.Empty;
                m_bIsFocus = false;
                if (m_rectGotFocus.Visibility == Visibility.Visible) m_rectGotFocus.Visibility = Visibility.Hidden;
                m_arrBrColumns.Clear();
                m_arrBrRows.Clear();
                m_arrBrCells.Clear();
                m_arrRowType.Clear();
                // Totals are held in the Tag of each total cell, and setting them to 0 blanks the
                // totals row. The null check covers grids without a totals row.
                if (grdCalculateTotal.dblStoreNumericValue != null)
                {
                    for (int iTotalCol = 0; iTotalCol < grdCalculateTotal.dblStoreNumericValue.Length; iTotalCol++)
                    {
                        grdCalculateTotal.dblStoreNumericValue[iTotalCol].Tag = 0;
                    }
                }

                if (m_arrRowHeight != null && m_arrRowWidth != null)
                {
                    // Rows 1 through GridRows are the data rows, because row 0 of the arrays is
                    // not addressed by public row indices.
                    for (int i = 1; i <= GridRows; i++)
                    {
                        m_arrRowHeight[i] = RowHeight;
                        m_arrRowWidth[i] = RowHeight;

                        for (int j = 0; j <= m_iGrColumns - 1; j++)
                        {
                            // Non-empty cells become null rather than string.Empty, so typed
                            // wrappers such as ComboData are dropped and will be recreated by
                            // SetCellText.
                            if (m_arrData[i][j] != null && m_arrData[i][j].ToString() != string.Empty)
                            {
                                m_arrData[i][j] = null;
                            }
                        }
                        for (int k = 0; k < m_lstCheckboxStatus.Count; k++)
                        {
                            // IsChecked is indexed by internal row, which matches the row index i
                            // used here.
                            m_lstCheckboxStatus[k].IsChecked[i] = false;
                        }
                    }
                }

                foreach (StoreOptionControls key in m_arrOptionColumnList)
                {
                    // Both the int and long selected IDs are zeroed before Clear, so no stale
                    // selection survives in the shared option editor.
                    key.optControl.SelectedID = 0;
                    key.optControl.SelectedIdLong = 0;
                    key.optControl.Clear();
                }
                CurrentRowIndex = 0;
                // -1 in every current and previous index means no cell is focused, so the next
                // focus change has no previous cell to leave.
                m_objGridIndex.iCurrentRowIndex = -1;
                m_objGridIndex.iCuurentColIndex = -1;
                m_objGridIndex.iPrevColIndex = -1;
                m_objGridIndex.iPrevRowIndex = -1;
                m_blnHighlightSelectedRow = false;
                m_strSelectedRow = string.Empty;
                m_iTreeColumnIndex = -1;

                // The view scrolls back to the top-left corner so the empty grid is shown from its
                // first row.
                svGrid.ScrollToHorizontalOffset(0);
                svGrid.ScrollToVerticalOffset(0);

            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            finally
            {
                // The redraw is in finally so the grid repaints even when a step above throws
                // partway through.
                this.InvalidateVisual();
            }
        }
        /// <summary>
        /// Clear the cell values (Preserves the grid size)
        /// </summary>
        public void Clear()
        {
            try
            {
                m_arrBrColumns.Clear();
                m_arrBrRows.Clear();
                m_arrBrCells.Clear();
                m_arrRowType.Clear();
                if (grdCalculateTotal.dblStoreNumericValue != null)
                {
                    for (int iTotalCol = 0; iTotalCol < grdCalculateTotal.dblStoreNumericValue.Length; iTotalCol++)
                    {
                        grdCalculateTotal.dblStoreNumericValue[iTotalCol].Tag = 0;
                    }
                }

                if (m_lstCheckboxStatus.Count > 0)
                {
                    // Every entry of each IsChecked array is cleared, including index 0, while
                    // Reset touches only rows 1 through GridRows.
                    for (int iCheckboxCol = 0; iCheckboxCol < m_lstCheckboxStatus.Count; iCheckboxCol++)
                    {
                        for (int j = 0; j < m_lstCheckboxStatus[iCheckboxCol].IsChecked.Length; j++)
                        {
                            m_lstCheckboxStatus[iCheckboxCol].IsChecked[j] = false;
                        }
                    }
                }
                for (int i = 1; i <= GridRows; i++)
                {
                    m_arrRowHeight[i] = RowHeight;
                    m_arrRowWidth[i] = RowHeight;

                    for (int j = 0; j <= m_iGrColumns - 1; j++)
                    {
                        if (m_arrData[i][j] != null && m_arrData[i][j].ToString() != string.Empty)
                        {
                            // The type is tested exactly, so a subclass of these types would fall
                            // through to the plain-string branch.
                            if (m_arrData[i][j].GetType() == typeof(ComboData))
                            {
                                ComboData stTemp = (ComboData)m_arrData[i][j];
                                stTemp.objValueMember = string.Empty;
                                stTemp.strDisplayMember = string.Empty;
                                // The blanked wrapper is written back so the cell holds the
                                // cleared value.
                                m_arrData[i][j] = stTemp;
                            }
                            else if (m_arrData[i][j].GetType() == typeof(OptionData))
                            {
                                OptionData stTemp = (OptionData)m_arrData[i][j];
                                stTemp.objPrimaryMember = 0;
                                stTemp.strDisplayMember = string.Empty;
                                m_arrData[i][j] = stTemp;
                            }
                            else if (m_arrData[i][j].GetType() == typeof(DateTimePickerData))
                            {
                                DateTimePickerData stTemp = (DateTimePickerData)m_arrData[i][j];
                                stTemp.iDate = 0;
                                stTemp.strDate = string.Empty;
                            }
                            else if (m_arrData[i][j].GetType() == typeof(TimePickerData))
                            {
                                TimePickerData stTemp = (TimePickerData)m_arrData[i][j];
                                stTemp.iTime = 0;
                                stTemp.strTime = string.Empty;
                            }
                            else
                            {
                                // Plain cells become string.Empty, not null. GetValue treats them
                                // as empty, but IsRowValid still counts them as data.
                                m_arrData[i][j] = string.Empty;
                            }


                        }
                    }
                }

            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            finally
            {
                // Any visible focus rectangle is hidden in finally, so it is never left over a
                // blanked cell.
                if (m_rectGotFocus.Visibility == Visibility.Visible) m_rectGotFocus.Visibility = Visibility.Hidden;
                this.InvalidateVisual();
            }




        }





        /// <summary>
        /// Draws text at (dStartPoint, dEndPoint), where the second value is the vertical position.
        /// In right-to-left layout it mirrors the text horizontally again so it reads correctly.
        /// </summary>
        private void TransFormAndDrawText(FormattedText fTxt, double dStartPoint, double dEndPoint, DrawingContext g)
        {
            MatrixTransform matrixTransform = null;
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                double OffsetX = fTxt.Width;
                double OffsetY = 0;
                // The matrix maps x to fTxt.Width - x. Together with negating the start, text
                // drawn from -s covers s + width down to s. For example, a start of 10 and a width
                // of 50 draws from -10 and lands on 60 back to 10.
                matrixTransform = new MatrixTransform(-1, 0, 0, 1, OffsetX, OffsetY);
                dStartPoint *= -1;
            }
            // Push and Pop happen only when a transform exists, so the DrawingContext stack stays
            // balanced.
            if (matrixTransform != null)
                g.PushTransform(matrixTransform);

            g.DrawText(fTxt, new System.Windows.Point(dStartPoint, dEndPoint));

            if (matrixTransform != null)
                g.Pop();
        }

        /// <summary>
        /// Use this method to set the grid row type
        /// </summary>
        /// <param name="iRow">Row index of the grid</param>
        /// <param name="iType">Type of the Row</param>
        public void SetRowType(int iRow, FormatType iType)
        {
            // Dictionary.Add throws on an existing key, so any previous type for the row is
            // removed first, and the newest call wins.
            if (m_arrRowType.ContainsKey(iRow))
            {
                m_arrRowType.Remove(iRow);
            }
            // FormatType is stored as a byte, so rendering reads it back as that numeric value.
            m_arrRowType.Add(iRow, (byte)iType);
        }
        /// <summary>
        /// Sets the Background color of the column
        /// </summary>
        /// <param name="iColIndex">Colum Index</param>
        /// <param name="Color">Background Color</param>
        public void SetColumnColor(int iColIndex, System.Windows.Media.Brush Color)
        {
            // Each call appends a new entry, even for a column that already has a colour, and
            // Reset or Clear empties the list.
            BrushColumns tmpBrColumn = new BrushColumns();
            tmpBrColumn.brColumn = Color;
            tmpBrColumn.iColIndx = iColIndex;
            m_arrBrColumns.Add(tmpBrColumn);
        }
        /// <summary>
        /// Sets the Background color of the column
        /// </summary>
        /// <param name="ColumnName">Column Name</param>
        /// <param name="Color">Background Color</param>
        public void SetColumnColor(string ColumnName, System.Windows.Media.Brush Color)
        {
            int iCol = GetColumnIndex(ColumnName);
            SetColumnColor(RowHeaderVisible ? iCol++ : iCol, Color);

        }
        /// <summary>
        /// Sets the Background color of the row
        /// </summary>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="Color">Background Color</param>
        public void SetRowColor(int iRowIndex, System.Windows.Media.Brush Color)
        {

            // Unlike the column and cell setters, an existing entry for the row has its brush
            // replaced in place, so a row never gets a second entry.
            for (int i = 0; i < m_arrBrRows.Count; i++)
            {
                if (m_arrBrRows[i].iRowIndx == iRowIndex)
                {
                    m_arrBrRows[i].brRows = Color;
                    return;
                }
            }
            m_arrBrRows.Add(new BrushRows() { brRows = Color, iRowIndx = iRowIndex });

        }
        /// <summary>
        /// Sets the Background color of the cell
        /// </summary>
        /// <param name="iRowIndex">Cell Row Index</param>
        /// <param name="iColIndex">Cell Column Index</param>
        /// <param name="Color">Background Color</param>
        public void SetCellColor(int iRowIndex, int iColIndex, System.Windows.Media.Brush Color)
        {
            // Appends a new entry on each call without checking for an existing one at the same
            // cell.
            BrushCells tmpBrCells = new BrushCells();
            tmpBrCells.brcells = Color;
            tmpBrCells.iRowIndx = iRowIndex;
            tmpBrCells.iColIndx = iColIndex;
            m_arrBrCells.Add(tmpBrCells);
        }
        /// <summary>
        /// Sets the Background color of the cell by specifying Column Name
        /// </summary>
        /// <param name="iRowIndex">Cell Row Index</param>
        /// <param name="ColumnName">Column Name</param>
        /// <param name="Color">Background Color</param>
        public void SetCellColor(int iRowIndex, string ColumnName, System.Windows.Media.Brush Color)
        {
            int iCol = GetColumnIndex(ColumnName);
            SetCellColor(iRowIndex, RowHeaderVisible ? iCol++ : iCol, Color);
        }


        /// <summary>
        /// Check wheather the row contains any data at a given .
        /// </summary>
        /// <param name="iRowIndex">Row Index</param>
        /// <returns></returns>
        public bool IsRowValid(int iRowIndex)
        {
            // A grid whose data array has not been created has no rows, so the answer is false.
            if (m_arrData == null)
            {
                return false;
            }

            // Converts the public row to the data-array row, so public row 0 is checked at
            // m_arrData[1].
            iRowIndex = iRowIndex + 1;
            for (int i = 0; i < m_arrData[iRowIndex].Length; i++)
            {
                // Any non-null slot counts, including the header slot and cells that Clear set to
                // string.Empty.
                if (m_arrData[iRowIndex][i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set the text in a Cell
        /// </summary>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="iColumnINdex">Column Index</param>
        /// <param name="objValue">Value</param>
        /// <param name="bRefreshGrid">True to refresh the grid else false</param>
        public void SetCellText(int iRowIndex, int iColumnINdex, object objValue, bool bRefreshGrid = true)
        {
            try
            {
                if (m_arrData == null)
                { return; }

                // The original public index is kept because Columns is indexed by public column,
                // while m_arrData uses the shifted one.
                int iColIndxOrg = iColumnINdex;
                if (RowHeaderVisible) iColumnINdex++;
                iRowIndex = iRowIndex + 1;
                // A Combobox cell holds a ComboData wrapper. An existing wrapper is reused, so
                // only its two members change.
                if (Columns[iColIndxOrg].ColumnType == GridColumnType.Combobox)
                {
                    ComboData stTemp = null;
                    if (m_arrData[iRowIndex][iColumnINdex] == null)
                    {
                        stTemp = new ComboData();
                    }
                    else
                    {
                        stTemp = (ComboData)m_arrData[iRowIndex][iColumnINdex];
                    }
                    // Null or an empty string blanks both members but still stores the wrapper, so
                    // the cell stays typed.
                    if (objValue == null || objValue.ToString() == string.Empty)
                    {
                        stTemp.strDisplayMember = null;
                        stTemp.objValueMember = null;
                    }
                    else
                    {

                        // A value in the form "display#value" gives both parts directly. A bare
                        // value is looked up in the column's combobox, which supplies the display
                        // text.
                        object[] objValues = objValue.ToString().Split('#');
                        if (objValues.Length == 1)
                        {
                            // The combo column list is keyed by internal column index, so the
                            // shifted iColumnINdex is compared here.
                            StoreComboColumns[] objControl = m_arrComboColumnList.ToArray().OfType<StoreComboColumns>().Where(p => (int)p.iColIndex == iColumnINdex).ToArray();
                            if (objControl != null && objControl.Length > 0)
                            {
                                // Setting SelectedValue makes the shared combobox resolve the
                                // display text, which is then read from its Text property.
                                objControl[0].cmb.SelectedValue = objValues[0];

                                stTemp.strDisplayMember = objControl[0].cmb.Text;
                                stTemp.objValueMember = objValues[0];
                            }
                        }
                        else
                        {
                            stTemp.strDisplayMember = objValues[0].ToString();
                            // Only the first two parts are used, so "A#1#x" stores display "A" and
                            // value "1".
                            stTemp.objValueMember = objValues[1];
                        }

                    }
                    m_arrData[iRowIndex][iColumnINdex] = stTemp;
                }
                else if (Columns[iColIndxOrg].ColumnType == GridColumnType.OptionControl)
                {
                    OptionData stTemp = null;
                    if (m_arrData[iRowIndex][iColumnINdex] == null)
                    {
                        stTemp = new OptionData();
                    }
                    else
                    {
                        stTemp = (OptionData)m_arrData[iRowIndex][iColumnINdex];
                    }
                    if (objValue == null || objValue.ToString() == string.Empty)
                    {
                        stTemp.strDisplayMember = null;
                        stTemp.objPrimaryMember = null;
                    }
                    else
                    {
                        string tmpValue = Convert.ToString(objValue);
                        // A value without '#' is treated as an ID, or as a list of items when it
                        // contains FConvert.SEPARATOR.
                        if (!tmpValue.Contains("#"))
                        {
                            StoreOptionControls[] objControl = m_arrOptionColumnList.Where(p => (int)p.iColIndex == iColumnINdex).ToArray();
                            if (objControl != null && objControl.Length > 0)
                            {
                                string[] objValues = { tmpValue };
                                // A value containing the separator reloads the option control's
                                // items, split on FConvert.SPLIT_CHAR, and then selects the first
                                // part as the ID.
                                if (tmpValue.Contains(FConvert.SEPARATOR))
                                {
                                    objControl[0].optControl.Clear();
                                    objValues = tmpValue.Split(FConvert.SPLIT_CHAR);
                                    objControl[0].optControl.AddlstViewItem(objValues);
                                }

                                // Convert.ToInt32 throws on a non-numeric first part. The
                                // exception is traced, and the cell is left as it was.
                                objControl[0].optControl.SelectedID = Convert.ToInt32(objValues[0]);

                                stTemp.strDisplayMember = objControl[0].optControl.Text;
                                // The stored primary member is the control's SelectedID after
                                // selection, not the raw input text.
                                stTemp.objPrimaryMember = objControl[0].optControl.SelectedID;
                            }
                        }
                        else
                        {
                            string[] objValues = objValue.ToString().Split('#');
                            stTemp.strDisplayMember = objValues[0].ToString();
                            stTemp.objPrimaryMember = objValues[1];
                        }
                    }
                    m_arrData[iRowIndex][iColumnINdex] = stTemp;
                }
                else if (Columns[iColIndxOrg].ColumnType == GridColumnType.CheckBox)
                {
                    // The checkbox state is kept both in the per-column IsChecked array and in the
                    // cell. If no checkbox column is registered at this index, indexing the empty
                    // result throws, and the exception is traced.
                    CheckBoxControl[] objControl = m_lstCheckboxStatus.Where(op => op.iColumnIndex == iColumnINdex).ToArray();
                    objControl[0].IsChecked[iRowIndex] = Convert.ToBoolean(objValue);
                    m_arrData[iRowIndex][iColumnINdex] = Convert.ToBoolean(objValue);
                }
                else if (Columns[iColIndxOrg].ColumnType == GridColumnType.Date)
                {
                    DateTimePickerData stTemp = null;
                    if (m_arrData[iRowIndex][iColumnINdex] == null)
                    {
                        stTemp = new DateTimePickerData();
                    }
                    else
                    {
                        stTemp = (DateTimePickerData)m_arrData[iRowIndex][iColumnINdex];
                    }
                    // A Date value or a numeric string is converted to the int date code. Any
                    // other value returns here without storing, redrawing or updating totals.
                    if (objValue is Date)
                    {
                        m_dtPicker.Date = (int)((Date)objValue);
                        stTemp.iDate = (int)((Date)objValue);

                    }
                    else if (FConvert.IsNumeric(Convert.ToString(objValue)))
                    {
                        m_dtPicker.Date = Convert.ToInt32(objValue);
                        stTemp.iDate = Convert.ToInt32(objValue);
                    }
                    else
                    {
                        return;
                    }
                    // The display format must be set before reading the picker's text, so the
                    // stored string uses the column's DateFormat, or m_strDefDateFormat when none
                    // is set.
                    if (!string.IsNullOrEmpty(Columns[iColIndxOrg].DateFormat))
                    {
                        m_dtPicker.CustomFormat = Columns[iColIndxOrg].DateFormat;
                    }
                    else
                    {
                        m_dtPicker.CustomFormat = m_strDefDateFormat;
                    }
                    stTemp.strDate = m_dtPicker.txtEdit.Text;

                    m_arrData[iRowIndex][iColumnINdex] = stTemp;

                }
                else if (Columns[iColIndxOrg].ColumnType == GridColumnType.Time)
                {
                    TimePickerData stTemp = null;
                    if (m_arrData[iRowIndex][iColumnINdex] == null)
                    {
                        stTemp = new TimePickerData();
                    }
                    else
                    {
                        stTemp = (TimePickerData)m_arrData[iRowIndex][iColumnINdex];
                    }
                    if (objValue is Time)
                    {
                        m_tmPicker.Time = (int)((Time)objValue);
                        stTemp.iTime = (int)((Time)objValue);
                    }
                    else
                    {
                        // Unboxing with (int) accepts only a boxed int. Any other type throws, and
                        // the exception is traced.
                        m_tmPicker.Time = (int)objValue;
                        stTemp.iTime = (int)objValue;
                    }
                    // The display string comes from the shared time picker after its Time is set,
                    // so it follows the picker's own formatting.
                    stTemp.strTime = m_tmPicker.StringTime;
                    m_arrData[iRowIndex][iColumnINdex] = stTemp;
                }
                else
                {
                    // For plain columns, null or an empty string stores null, so GetText returns
                    // null for the cell.
                    if (objValue == null || objValue.ToString() == string.Empty)
                    {
                        m_arrData[iRowIndex][iColumnINdex] = null;
                    }
                    else
                    {
                        // This index equals iColIndxOrg, the public column, because one is
                        // subtracted back when a header is shown.
                        if ((Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].DataType == ColumnDataType.Decimal) ||
                                Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].DataType == ColumnDataType.Double)
                        {
                            if (Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].Precision > 0)
                            {
                                // Decimal and Double columns with a positive Precision store a
                                // fixed-point string. For example, Precision 2 and 3.14159 store
                                // "3.14". A non-numeric value makes Convert.ToDecimal throw, and
                                // the exception is traced.
                                m_arrData[iRowIndex][iColumnINdex] = string.Format("{0:f" + Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].Precision + "}", Convert.ToDecimal(objValue));
                            }
                            else
                            {
                                m_arrData[iRowIndex][iColumnINdex] = objValue;
                            }
                        }
                        else
                        {
                            m_arrData[iRowIndex][iColumnINdex] = objValue;
                        }

                    }


                }
                // Only the column is compared, so the editor is refreshed whenever the current
                // column is written, in any row. AddControlToCell is given public indices.
                if (iColumnINdex == m_objGridIndex.iCuurentColIndex)
                {
                    AddControlToCell(iRowIndex - 1, RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex, true, false);
                }

                // Passing false defers the redraw, so many cells can be set before a single
                // InvalidateVisual.
                if (bRefreshGrid) this.InvalidateVisual();
                // Totals are recomputed here only for columns that are both ShowTotal and
                // ReadOnly.
                if (Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].ShowTotal)
                {
                    if (Columns[RowHeaderVisible ? iColumnINdex - 1 : iColumnINdex].ReadOnly)
                    {
                        AddNumericTotal();
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Refreshes Cells that make up the Totals row (CalculateTotal) - fails silently if grid descriptor has not been set up, or if there is no Totals row.
        /// </summary>
        public void RefreshTotals()
        {
            // Recalculates the totals and then repaints the totals row, which redraws separately
            // from the main grid.
            AddNumericTotal();
            grdCalculateTotal.InvalidateVisual();
        }

        /// <summary>
        /// Set the text in a Cell
        /// </summary>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="strColName">Column Name</param>
        /// <param name="objValue">Value</param>
        public void SetCellText(int iRowIndex, string strColName, object objValue)
        {
            // GetColumnIndex returns a public index, which the int overload shifts again. It
            // throws when the name is unknown, and that exception is not caught here.
            int iColIndex = GetColumnIndex(strColName);
            SetCellText(iRowIndex, iColIndex, objValue);
        }
        /// <summary>
        /// Set a control in grid
        /// </summary>
        /// <param name="iGridRowIndex">Grid Row Index</param>
        /// <param name="iGridColumnIndex">Grid Column Index</param>
        /// <param name="Ctrl">User Control</param>
        public void SetControl(int iGridRowIndex, int iGridColumnIndex, Control Ctrl)

        {
            try
            {
                iGridRowIndex = iGridRowIndex + 1;
                if (RowHeaderVisible) iGridColumnIndex++;
                if (CellSelection)
                {
                    // The clipboard selection is reinitialised before the rectangle moves, so a
                    // previous block selection does not stay in effect.
                    ReinitializeClipBoard();
                    if (m_objStoreControls.PrevousControl != null)
                    {
                        m_objStoreControls.PrevousControl.Visibility = Visibility.Hidden;
                    }
                    ShowRectangle(iGridRowIndex, iGridColumnIndex, null, m_rectGotFocus);
                    m_rectGotFocus.Visibility = Visibility.Visible;
                    m_rectGotFocus.Focusable = true;
                    m_rectGotFocus.IsEnabled = true;
                    // Focus goes to the rectangle rather than to the control, so key input is
                    // handled by the grid in this mode.
                    m_rectGotFocus.Focus();
                    m_objStoreControls.CurrentControl = Ctrl;
                    // A null control is allowed here and only skips filling in the value.
                    if (Ctrl != null)
                        PutValueOnControl(Ctrl, iGridRowIndex, iGridColumnIndex);
                }
                else
                {
                    if (ReadOnly) return;
                    SetControlToGrid(iGridRowIndex, iGridColumnIndex, Ctrl);
                    if (Ctrl.GetType() == typeof(CheckBox))
                    {
                        Ctrl.Visibility = Visibility.Hidden;
                    }
                    // When adding rows is allowed and the current row is the last one, a new row
                    // is appended so editing can continue below.
                    if (AllowUserToAddRows && m_objGridIndex.iCurrentRowIndex == GridRows)
                    {
                        AddRowToGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Sorts the Grid on a specified column name.
        /// </summary>
        /// <param name="ColumnName">Column Name</param>

        public void SetSortColumn(string ColumnName)
        {
            int iIndex = GetColumnIndex(ColumnName);
            SetSortColumn(RowHeaderVisible ? --iIndex : iIndex);

        }
        /// <summary>
        /// Sorts the Grid on a specified column Index.
        /// </summary>
        /// <param name="iColumnIndex">Column Index</param>

        public void SetSortColumn(int iColumnIndex)
        {
            // SortGrid receives the internal column index.
            SortGrid(RowHeaderVisible ? iColumnIndex + 1 : iColumnIndex);
            m_iFillColumn = 0;
            SortColumn = RowHeaderVisible ? iColumnIndex - 1 : iColumnIndex;
            // The direction flag is flipped after sorting, so the next call sees the opposite
            // value.
            m_bAscending = !m_bAscending;
        }


        /// <summary>
        ////  Return value from the cell
        ///  uses row and column index to find the value.
        /// </summary>
        /// <param name="iRow">Row Index</param>
        /// <param name="iColumn">Column Index</param>
        /// <returns></returns>
        public int GetValue(int iRow, int iColumn)
        {
            try
            {
                // The column is looked up before the index shift, because Columns uses public
                // indices.
                GridColumnDetails objColumn = Columns[iColumn];
                if (RowHeaderVisible) iColumn = iColumn + 1;
                iRow = iRow + 1;
                if (m_arrData[iRow][iColumn] == null || m_arrData[iRow][iColumn].ToString() == string.Empty)
                { return -1; }
                if (objColumn.ColumnType == GridColumnType.Combobox)
                {
                    // Convert.ToInt32 throws on a non-numeric value member. The exception is
                    // traced, and -1 is returned.
                    return Convert.ToInt32(((ComboData)m_arrData[iRow][iColumn]).objValueMember);
                }
                if (objColumn.ColumnType == GridColumnType.OptionControl)
                {
                    return Convert.ToInt32(((OptionData)m_arrData[iRow][iColumn]).objPrimaryMember);
                }
                else if (objColumn.ColumnType == GridColumnType.Date)
                {
                    return Convert.ToInt32(((DateTimePickerData)m_arrData[iRow][iColumn]).iDate);
                }
                else if (objColumn.ColumnType == GridColumnType.Time)
                {
                    return Convert.ToInt32(((TimePickerData)m_arrData[iRow][iColumn]).iTime);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return -1;

        }
        /// <summary>
        ////  Return value from the cell
        ///  uses row and Column Name to find the value.
        /// </summary>
        /// <param name="iRow">Row Index</param>
        /// <param name="Column">Column Name</param>
        /// <returns></returns>
        public int GetValue(int iRow, string Column)
        {
            int iColIndex = GetColumnIndex(Column);
            return GetValue(iRow, iColIndex);
        }
        /// <summary>
        /// Return Text inside the cell
        /// </summary>
        /// <param name="iRow">Row index</param>
        /// <param name="iColumn">Column index</param>
        /// <returns></returns>
        public object GetText(int iRow, int iColumn)
        {
            try
            {
                GridColumnDetails objColumn = Columns[iColumn];

                if (RowHeaderVisible)
                    iColumn = iColumn + 1;

                iRow = iRow + 1;
                if (!IsNotNullOrEmpty(m_arrData[iRow][iColumn]))
                { return null; }

                if (objColumn.ColumnType == GridColumnType.Combobox)
                {
                    return ((ComboData)m_arrData[iRow][iColumn]).strDisplayMember;
                }
                if (objColumn.ColumnType == GridColumnType.OptionControl)
                {
                    return ((OptionData)m_arrData[iRow][iColumn]).strDisplayMember;
                }
                if (objColumn.ColumnType == GridColumnType.DocumentControl)
                {
                    return (DocumentData)m_arrData[iRow][iColumn];
                }

                if (objColumn.ColumnType == GridColumnType.Date)
                {
                    return ((DateTimePickerData)m_arrData[iRow][iColumn]).strDate;
                }
                if (objColumn.ColumnType == GridColumnType.Time)
                {
                    return ((TimePickerData)m_arrData[iRow][iColumn]).strTime;
                }
                if (IsNotNullOrEmpty(m_arrData[iRow][iColumn]))
                {
                    return m_arrData[iRow][iColumn];
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Return Text inside the cell
        /// </summary>
        /// <param name="iRow">Row index</param>
        /// <param name="ColumnName">Column Name</param>
        /// <returns></returns>
        public object GetText(int iRow, string ColumnName)
        {
            int iColIndex = GetColumnIndex(ColumnName);
            return GetText(iRow, iColIndex);
        }


        /// <summary>
        /// Returns the Column index based on the Column name
        /// </summary>
        /// <param name="strColumnName">Column Name</param>
        /// <returns></returns>
        public int GetColumnIndex(string strColumnName)
        {

            for (int i = 0; i < m_arrColumnName.Length; i++)
            {
                if (m_arrColumnName[i] != null && m_arrColumnName[i].Length > 0)
                {
                    if (m_arrColumnName[i] == strColumnName)
                    {
                        if (!RowHeaderVisible)
                        {
                            return i;
                        }
                        else
                        {
                            return i - 1;
                        }

                    }
                }
            }
            // An unknown name throws rather than returning -1, so callers taking a column name
            // fail loudly on typos.
            throw (new Exception("Column name does not exist"));
        }
        /// <summary>
        /// Returns the column name from a given column index
        /// </summary>
        /// <param name="iIndex">Column Index</param>
        /// <returns>Column Name</returns>
        public string GetColumnName(int iIndex)
        {
            // Returns the column's HeaderText, read from Columns by public index.
            return Columns[iIndex].HeaderText;
        }



        /// <summary>
        /// Returns the selected Row data
        /// </summary>
        /// <param name="iRow">Row Index</param>
        /// <returns>User Define Object</returns>
        public object GetData(int iRow)
        {
            try
            {
                if (m_objDataSource != null)
                {
                    // Indexing the first item throws on an empty data source. The exception is
                    // traced, and null is returned.
                    generalMethods.GetEnumarateClass(m_objDataSource[0]);
                    iRow = iRow + 1;
                    List<object> records = new List<object>();

                    // Column slot 0 is skipped. The first non-empty column triggers NewObject for
                    // the row, and the break stops a second object being made for the same row.
                    for (int j = 1; j <= m_arrDataPropertyName.Length - 1; j++)

                        if (m_arrData[iRow][j] != null && m_arrData[iRow][j].ToString().Trim() != string.Empty)
                        {
                            records.Add(NewObject(m_objSetObject, iRow, j));
                            break; 
                        }

                    return records.ToArray();

                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Returns the grid rows data
        /// </summary>
        /// <typeparam name="T">User Define Object(Model Data Object) type</typeparam>
        /// <returns>User Define Object</returns>
        public T[] GetData<T>()
        {
            try
            {
                if (m_objDataSource != null)
                {
                    generalMethods.GetEnumarateClass(m_objDataSource[0]);
                    List<object> records = new List<Object>();
                    for (int i = 1; i <= GridRows; i++)
                    {
                        for (int j = 1; j <= m_arrDataPropertyName.Length - 1; j++)
                        {
                            if (m_arrData[i][j] != null && m_arrData[i][j].ToString() != string.Empty)
                            {
                                records.Add(NewObject(m_objSetObject, i, j));
                                break;
                            }
                        }
                    }
                    // OfType<T> drops any created object that is not a T, instead of throwing.
                    return records.OfType<T>().ToArray();

                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the data in the grid populated into the object source, so all changes are actually reflected even if grid loses it's data context.
        /// </summary>
        public void GetSourceData()
        {
            try
            {
                if (m_objDataSource != null && m_objDataSource.Length > 0)
                {
                    int iRow = 0;
                    int iColumn = 0;
                    int iProperty = 0;
                    PropertyInfo[] stProperties = m_objDataSource[0].GetType().GetProperties();
                    for (iRow = 1; iRow <= GridRows; iRow++)
                    {
                        for (iProperty = 0; iProperty < stProperties.Length; iProperty++)
                        {
                            for (iColumn = 0; iColumn < Columns.Count; iColumn++)
                            {
                                // Property and column names are matched case-insensitively. Only
                                // int, string and double properties are written, and other
                                // property types are left untouched.
                                if (string.Compare(stProperties[iProperty].Name, Columns[iColumn].DataPropertyname, true) == 0)
                                    if (m_arrData[iRow][iColumn] != null && m_arrData[iRow][iColumn].ToString() != string.Empty)
                                    {
                                        if (stProperties[iProperty].PropertyType == typeof(int))
                                        {
                                            stProperties[iProperty].SetValue(m_objDataSource[iRow - 1], Convert.ToInt32(m_arrData[iRow][iColumn]), null);
                                        }
                                        else if (stProperties[iProperty].PropertyType == typeof(string))
                                        {
                                            stProperties[iProperty].SetValue(m_objDataSource[iRow - 1], Convert.ToString(m_arrData[iRow][iColumn]), null);
                                        }
                                        else if (stProperties[iProperty].PropertyType == typeof(double))
                                        {
                                            stProperties[iProperty].SetValue(m_objDataSource[iRow - 1], Convert.ToDouble(m_arrData[iRow][iColumn]), null);
                                        }
                                        // The first non-empty matching column wins for a property.
                                        // An empty matching column does not stop the search.
                                        break;
                                    }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // If the grid has more rows than the source has items, indexing past the end
                // throws. Rows written before that point keep their new values.
                General.TraceError(ex.Message);
            }

        }
        /// <summary>
        /// Returns the array of rows selected with using MultiSelect method for Rows selection
        /// </summary>
        /// <returns>Array of User Define Object</returns>
        public object[] GetData()
        {
            try
            {
                if (m_objDataSource != null)
                {

                    generalMethods.GetEnumarateClass(m_objDataSource[0]);
                    List<object> records = new List<Object>();
                    for (int i = 1; i <= GridRows; i++)
                    {
                        for (int j = 0; j <= m_arrDataPropertyName.Length - 1; j++)
                        {
                            // A slot without a property name cannot be mapped to the model, so its
                            // contents never trigger object creation.
                            if (m_arrDataPropertyName[j] != null && m_arrData[i][j] != null && m_arrData[i][j].ToString() != string.Empty)
                            {
                                records.Add(NewObject(m_objSetObject, i, j));
                                break;
                            }
                        }

                    }
                    return records.ToArray();

                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
            return null;
        }
    }
}

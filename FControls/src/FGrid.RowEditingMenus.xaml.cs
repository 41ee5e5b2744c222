/*
 * Handles the grid's row editing and context-menu actions: it fills a data row from an object's
 * fields, appends, inserts and deletes rows, drag-fills a column, hides and freezes columns or a
 * row, builds the filter list and steps through search hits. All of these work on the shared
 * jagged array m_arrData, indexed [row][column], together with per-row arrays sized GridRows + 1.
 * Row 0's cell types serve as a template for new rows. Row 1's combo and option entries hold the
 * controls used to turn stored values into display text. Menu item Tags carry state between
 * handlers, such as the drag-fill range and the freeze/unfreeze toggle, and most handlers end with
 * InvalidateVisual so the grid repaints from the updated arrays.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Focus.Common.DataStructs;
using System.Windows.Threading;
using Transitionals;


namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Copies the field values of objRow into data row iCount, using m_arrMapping to map field
        /// index j to a grid column, where -1 means the field has no column. Cells that already
        /// hold a combo, option, document, date or time object are updated in place. Other cells
        /// are overwritten with the raw field value. Nothing happens when no data source is set.
        /// </summary>
        private void AddClassValues(object objRow, int iCount)
        {
            if (m_objDataSource != null)
            {
                ClassFieldInfo[] arrFields = generalMethods.GetEnumarateClass(objRow);
                if (m_arrMapping == null)
                {
                    // With no mapping yet, the mapping is built from this object's fields, so
                    // every later row reuses the same field-to-column layout.
                    MappingColumn(false, arrFields, "");
                }
                for (int j = 0; j < arrFields.Length; j++)
                {
                    if (arrFields[j] == null || m_arrMapping[j] == -1)
                        continue;

                    int iCol = m_arrMapping[j];
                    // Only a cell that already holds a value is checked for an editor type. Empty
                    // cells go to the bool or plain branches further down.
                    if (IsNotNullOrEmpty(m_arrData[iCount][iCol]))
                    {
                        Type cellType = m_arrData[iCount][iCol].GetType();
                        if (cellType == typeof(ComboData))
                        {
                            ComboData objCombo = (ComboData)m_arrData[iCount][iCol];
                            // The ComboBox comes from row 1's ComboData, not from row iCount, so
                            // one control is shared by all rows for the lookup. Setting
                            // SelectedValue and then reading Text turns the stored value into the
                            // text of the matching item.
                            ComboBox cmbControl = ((ComboData)m_arrData[1][iCol]).CmbControl;
                            if (arrFields[j].fldValue != null)
                            {
                                cmbControl.SelectedValue = arrFields[j].fldValue.ToString();
                                if (cmbControl.SelectedValue != null)
                                {
                                    objCombo.strDisplayMember = cmbControl.Text;
                                    objCombo.objValueMember = cmbControl.SelectedValue;
                                }
                                else
                                {
                                    // No item matched the value, because SelectedValue stayed
                                    // null, so both display and value fall back to the field's
                                    // text.
                                    objCombo.strDisplayMember = arrFields[j].fldValue.ToString();
                                    objCombo.objValueMember = arrFields[j].fldValue.ToString();
                                }
                                m_arrData[iCount][iCol] = objCombo;
                            }
                        }
                        else if (cellType == typeof(OptionData))
                        {
                            OptionData objOption = (OptionData)m_arrData[iCount][iCol];
                            // Unlike the combo branch, the field value is not pushed into the
                            // option control. The control's current SelectedID and Text are
                            // copied, and the field's text is used only when SelectedID is -1.
                            FOptionControl ctrlOption = ((OptionData)m_arrData[1][iCol]).CtrlOption;
                            if (ctrlOption.SelectedID != -1)
                            {
                                objOption.strDisplayMember = ctrlOption.Text;
                                objOption.objPrimaryMember = ctrlOption.SelectedID;
                            }
                            else
                            {
                                objOption.strDisplayMember = arrFields[j].fldValue.ToString();
                                objOption.objPrimaryMember = arrFields[j].fldValue.ToString();
                            }
                            m_arrData[iCount][iCol] = objOption;
                        }
                        else if (cellType == typeof(DocumentData))
                        {
                            DocumentData objDocument = (DocumentData)m_arrData[iCount][iCol];
                            if (arrFields[j].fldValue != null)
                            {
                                objDocument.FileName = arrFields[j].fldValue.ToString();
                            }
                            m_arrData[iCount][iCol] = objDocument;
                        }
                        else if (cellType == typeof(DateTimePickerData))
                        {
                            DateTimePickerData objDate = (DateTimePickerData)m_arrData[iCount][iCol];
                            if (arrFields[j].fldValue != null)
                            {
                                // The shared m_dtPicker acts as a converter: it takes the integer
                                // date, and reading back Date and txtEdit.Text gives the values
                                // stored in the cell.
                                m_dtPicker.Date = Convert.ToInt32(arrFields[j].fldValue);
                                objDate.iDate = m_dtPicker.Date;
                                objDate.strDate = m_dtPicker.txtEdit.Text;
                            }
                            m_arrData[iCount][iCol] = objDate;
                        }
                        else if (cellType == typeof(TimePickerData))
                        {
                            TimePickerData objTime = (TimePickerData)m_arrData[iCount][iCol];
                            if (arrFields[j].fldValue != null)
                            {
                                // Same conversion for times, through the shared m_tmPicker and its
                                // txtTime text.
                                m_tmPicker.Time = Convert.ToInt32(arrFields[j].fldValue);
                                objTime.iTime = m_tmPicker.Time;
                                objTime.strTime = m_tmPicker.txtTime.Text;
                            }
                            m_arrData[iCount][iCol] = objTime;
                        }
                        else if (arrFields[j].fldType == typeof(bool) || arrFields[j].fldType == typeof(Boolean))
                        {
                            // A bool field also updates the checkbox column's per-row IsChecked
                            // array at iCount. Only the first CheckBoxControl registered for this
                            // column is updated.
                            CheckBoxControl[] arrCheck = m_lstCheckboxStatus.Where(p => p.iColumnIndex == iCol).ToArray();
                            if (arrCheck != null && arrCheck.Length != 0)
                            {
                                arrCheck[0].IsChecked[iCount] = Convert.ToBoolean(arrFields[j].fldValue);
                            }
                            m_arrData[iCount][iCol] = arrFields[j].fldValue;
                        }
                        else
                        {
                            m_arrData[iCount][iCol] = arrFields[j].fldValue;
                        }
                    }
                    else if (arrFields[j].fldType == typeof(bool) || arrFields[j].fldType == typeof(Boolean))
                    {
                        // Same checkbox sync as above, for a bool field whose cell was still
                        // empty.
                        CheckBoxControl[] arrCheck = m_lstCheckboxStatus.Where(p => p.iColumnIndex == iCol).ToArray();
                        if (arrCheck != null && arrCheck.Length != 0)
                        {
                            arrCheck[0].IsChecked[iCount] = Convert.ToBoolean(arrFields[j].fldValue);
                        }
                        m_arrData[iCount][iCol] = arrFields[j].fldValue;
                    }
                    else
                    {
                        m_arrData[iCount][iCol] = arrFields[j].fldValue;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the option control for a column. When the row header is visible, stored indexes
        /// count the header as column 0, so a caller's index 2 matches a stored index of 3. Returns
        /// null when no option column has that index.
        /// </summary>
        public FOptionControl GetOptionControl(int iColIndex)
        {
            if (RowHeaderVisible)
            {
                iColIndex++;
            }
            foreach (StoreOptionControls objOption in m_arrOptionColumnList)
            {
                if (objOption.iColIndex == iColIndex)
                {
                    return objOption.optControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends one row at the end. Array.Resize keeps existing entries, and the per-row arrays
        /// are sized GridRows + 1, so the new row sits at index GridRows with the default
        /// RowHeight.
        /// </summary>
        public void AddRowToGrid()
        {
            GridRows++;
            Array.Resize<double>(ref m_arrRowWidth, GridRows + 1);
            Array.Resize<double>(ref m_arrRowHeight, GridRows + 1);
            Array.Resize<double>(ref m_arrFixedRowHeight, GridRows + 1);
            m_arrRowHeight[GridRows] = RowHeight;
            m_arrFixedRowHeight[GridRows] = RowHeight;

            foreach (CheckBoxControl objCheck in m_lstCheckboxStatus)
            {
                // Every checkbox column's state and position arrays grow with the row count, so
                // IsChecked[row] stays valid for the new row.
                Array.Resize<bool>(ref objCheck.IsChecked, GridRows + 1);
                Array.Resize<object>(ref objCheck.arrControlPosition, GridRows + 1);
            }

            // A bound grid uses m_iBindingColumns. Otherwise there is one slot more than
            // Columns.Count, matching the loops elsewhere that run iCol up to Columns.Count
            // inclusive.
            int iColumns = m_iBindingColumns > 0 ? m_iBindingColumns : Columns.Count + 1;
            Array.Resize<object[]>(ref m_arrData, GridRows + 1);
            m_arrData[GridRows] = new object[iColumns];
            for (int iCol = 0; iCol < iColumns; iCol++)
            {
                // Row 0 is the template: each column whose row-0 cell holds a typed editor object
                // gets a new empty object of the same type. Other columns stay null.
                if (!IsNotNullOrEmpty(m_arrData[0][iCol]))
                    continue;

                Type cellType = m_arrData[0][iCol].GetType();
                int iLastRow = m_arrData.Length - 1;
                if (cellType == typeof(ComboData))
                {
                    m_arrData[iLastRow][iCol] = new ComboData();
                }
                else if (cellType == typeof(OptionData))
                {
                    m_arrData[iLastRow][iCol] = new OptionData();
                }
                else if (cellType == typeof(DocumentData))
                {
                    m_arrData[iLastRow][iCol] = new DocumentData();
                }
                else if (cellType == typeof(DateTimePickerData))
                {
                    m_arrData[iLastRow][iCol] = new DateTimePickerData();
                }
                else if (cellType == typeof(TimePickerData))
                {
                    m_arrData[iLastRow][iCol] = new TimePickerData();
                }
            }
            // The running content height grows by one row, and MainGrid is resized so the new row
            // is included.
            m_dCalculateHeight += RowHeight;
            MainGrid.Height = m_dCalculateHeight;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Removes data row iRowIndex, which uses the 1-based data index. Both events receive
        /// iRowIndex - 1. A RowDeleting handler cancels the delete by setting args.RowIndex to -1.
        /// </summary>
        private void DeleteGridRow(int iRowIndex)
        {
            if (RowDeleting != null)
            {
                RowDeletingEventArgs args = new RowDeletingEventArgs(iRowIndex - 1);
                RowDeleting(this, args);
                if (args.RowIndex == -1)
                {
                    return;
                }
            }

            object[][] arrOldData = m_arrData;
            int iColumns = m_iBindingColumns > 0 ? m_iBindingColumns : Columns.Count + 1;
            int i;

            // With only one row left, its cells are cleared instead of removed, so the grid keeps
            // a single empty row. RowDeleted is still raised.
            if (GridRows == 1)
            {
                for (i = 0; i < iColumns; i++)
                {
                    m_arrData[1][i] = null;
                }
                this.InvalidateVisual();
                if (RowDeleted != null)
                {
                    RowDeleted(this, new RowDeletingEventArgs(iRowIndex - 1));
                }
                return;
            }

            // The new array has GridRows rows, one fewer than the old GridRows + 1. Rows before
            // iRowIndex are copied as they are, and later rows move up by one. For example, with 3
            // rows, deleting row 2 keeps old rows 0 and 1 and moves old row 3 into row 2.
            m_arrData = new object[GridRows][];
            for (int iRow = 0; iRow < GridRows; iRow++)
            {
                m_arrData[iRow] = new object[iColumns];
            }

            if (iRowIndex != -1)
            {
                for (i = 0; i < iRowIndex; i++)
                {
                    for (int iCol = 0; iCol <= Columns.Count; iCol++)
                    {
                        if (arrOldData[i][iCol] != null)
                        {
                            m_arrData[i][iCol] = arrOldData[i][iCol];
                        }
                    }
                }
                for (i = iRowIndex; i < GridRows; i++)
                {
                    for (int iCol = 0; iCol <= Columns.Count; iCol++)
                    {
                        if (arrOldData[i + 1][iCol] != null)
                        {
                            m_arrData[i][iCol] = arrOldData[i + 1][iCol];
                        }
                    }
                }
            }

            // The deleted index's checked flag is cleared in every checkbox column.
            if (m_lstCheckboxStatus.Count > 0)
            {
                for (i = 0; i < m_lstCheckboxStatus.Count; i++)
                {
                    m_lstCheckboxStatus[i].IsChecked[iRowIndex] = false;
                }
            }

            GridRows -= 1;
            // The height total shrinks by one row, and the row width array is recreated, all
            // zeros, for the new count.
            m_dCalculateHeight -= RowHeight;
            m_arrRowWidth = new double[GridRows + 1];
            if (RowDeleted != null)
            {
                RowDeleted(this, new RowDeletingEventArgs(iRowIndex - 1));
            }
        }

        /// <summary>
        /// Drag-fill with increment: the start row comes from m_miCopyDuplicate.Tag and the end row
        /// from m_miCopyIncrement.Tag. With a positive m_dStartDragValue it writes consecutive
        /// numbers. Otherwise it writes the m_arrFillValue entries in order. For example, start 2,
        /// end 5 and value 10 give rows 2, 3 and 4 the text "10", "11" and "12", because the end
        /// row is not included in either direction.
        /// </summary>
        private void miCopyIncrement_Click(object sender, RoutedEventArgs e)
        {
            int iFillIndex = 0;
            int iStartRow = Convert.ToInt32(m_miCopyDuplicate.Tag);
            int iEndRow = Convert.ToInt32(m_miCopyIncrement.Tag);
            if (iStartRow <= iEndRow)
            {
                for (int iRow = iStartRow; iRow < iEndRow; iRow++)
                {
                    if (m_dStartDragValue <= 0)
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_arrFillValue[iFillIndex].ToString();
                    }
                    else
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_dStartDragValue.ToString();
                        m_dStartDragValue++;
                    }
                    iFillIndex++;
                }
            }
            else
            {
                // When dragging upward the value counts down. For example, start 5, end 2 and
                // value 10 give rows 5, 4 and 3 the text "10", "9" and "8".
                for (int iRow = iStartRow; iRow > iEndRow; iRow--)
                {
                    if (m_dStartDragValue <= 0)
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_arrFillValue[iFillIndex].ToString();
                    }
                    else
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_dStartDragValue.ToString();
                        m_dStartDragValue--;
                    }
                    iFillIndex++;
                }
            }
            // Drag state is reset so the next drag starts fresh: the focus rectangle is hidden,
            // the markers are set to -1, the mouse-down flag is cleared and the fill list is
            // emptied.
            m_rectGotFocus.Visibility = Visibility.Hidden;
            m_dStartDragValue = -1;
            m_dIncrementDragValue = -1;
            m_bDown = false;
            this.Cursor = Cursors.Arrow;
            m_arrFillValue.Clear();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Drag-fill by duplication, over the same Tag range. Every row gets the start value, or
        /// else the first fill value. Going down the end row is included: start 2, end 4 and value
        /// 7 write "7" into rows 2, 3 and 4. Going up it is not. Nothing is written when there is
        /// no start value and the fill list is empty.
        /// </summary>
        private void miCopyDuplicate_Click(object sender, RoutedEventArgs e)
        {
            int iStartRow = Convert.ToInt32(m_miCopyDuplicate.Tag);
            int iEndRow = Convert.ToInt32(m_miCopyIncrement.Tag);
            if (iStartRow <= iEndRow)
            {
                for (int iRow = iStartRow; iRow <= iEndRow; iRow++)
                {
                    if (m_dStartDragValue <= 0)
                    {
                        if (m_arrFillValue.Count > 0)
                        {
                            m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_arrFillValue[0].ToString();
                        }
                    }
                    else
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_dStartDragValue.ToString();
                    }
                }
            }
            else
            {
                for (int iRow = iStartRow; iRow > iEndRow; iRow--)
                {
                    if (m_dStartDragValue <= 0)
                    {
                        if (m_arrFillValue.Count > 0)
                        {
                            m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_arrFillValue[0].ToString();
                        }
                    }
                    else
                    {
                        m_arrData[iRow][m_objGridIndex.iCuurentColIndex] = m_dStartDragValue.ToString();
                    }
                }
            }
            // Same drag-state reset as in the increment handler.
            m_rectGotFocus.Visibility = Visibility.Hidden;
            m_dStartDragValue = -1;
            m_dIncrementDragValue = -1;
            m_bDown = false;
            this.Cursor = Cursors.Arrow;
            m_arrFillValue.Clear();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Toggles a column's visibility from its context-menu item, found by the item's Name. A
        /// checked item means visible. A Tag of 6 marks an item that is not a column toggle; its
        /// header text is passed to the ContextMenuClick event instead.
        /// </summary>
        private void miHiddenColumn_Click(object sender, RoutedEventArgs e)
        {
            MenuItem miItem = sender as MenuItem;
            if (Convert.ToInt16(miItem.Tag) == 6)
            {
                OnContextMenuClick(new ContextMenuEventArgs(miItem.Header.ToString()));
                return;
            }

            int iColIndex = GetColumnIndex(miItem.Name.ToString().Trim());
            GridColumnDetails objColumn = Columns[iColIndex];
            if (miItem.IsChecked)
            {
                objColumn.Hidden = false;
                // When the row header is visible, the hidden-flag and width arrays have the header
                // at index 0, so the column sits at iColIndex + 1. Only in that layout is the
                // width restored from the column's Width or set to 0 here.
                if (RowHeaderVisible)
                {
                    m_arrIsHiddenColumns[iColIndex + 1] = false;
                    m_arrColumnWidth[iColIndex + 1] = Convert.ToInt32(objColumn.Width);
                }
                else
                {
                    m_arrIsHiddenColumns[iColIndex] = false;
                }
                SwapColumns(iColIndex);
            }
            else
            {
                objColumn.Hidden = true;
                if (RowHeaderVisible)
                {
                    m_arrIsHiddenColumns[iColIndex + 1] = true;
                    m_arrColumnWidth[iColIndex + 1] = 0;
                }
                else
                {
                    m_arrIsHiddenColumns[iColIndex] = true;
                }
            }

            // The totals row gets the same hidden-flag and width arrays, so its cells stay aligned
            // with the grid columns.
            grdCalculateTotal.blnHidden = m_arrIsHiddenColumns;
            grdCalculateTotal.AllColWidth = m_arrColumnWidth;
            m_dCalculateWidth = 0;
            // The content width is the sum of the first m_iGrColumns widths plus 25. For example,
            // widths 30, 100 and 80 give 210, and both grids are set to 235.
            for (int iCol = 0; iCol < m_iGrColumns; iCol++)
            {
                m_dCalculateWidth += Convert.ToDouble(m_arrColumnWidth[iCol]);
            }
            MainGrid.Width = m_dCalculateWidth + 25;
            grdCalculateTotal.Width = m_dCalculateWidth + 25;
            this.InvalidateVisual();
        }

        private void miFreezeRow_Click(object sender, RoutedEventArgs e)
        {
            // The current row is recorded first, so the freeze branch keeps it, while the unfreeze
            // branch overwrites it with -1.
            m_iFreezeRowIndex = m_objGridIndex.iCurrentRowIndex;
            // A Tag of 0 means unfreeze, as the row-header menu sets it for the frozen row. The
            // menu goes back to "Freeze Row" with Tag 1 and -1 marks that no row is frozen. Any
            // other Tag freezes the current row and the menu switches to unfreeze.
            if (Convert.ToInt16((sender as MenuItem).Tag) == 0)
            {
                m_miFreezeRow.Tag = 1;
                m_miFreezeRow.Header = "Freeze Row";
                m_iFreezeRowIndex = -1;
            }
            else
            {
                m_miFreezeRow.Tag = 0;
                m_miFreezeRow.Header = "Unfreeze Row";
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// A Tag of 0 freezes every column up to and including the current one: current column 2
        /// sets the flags of columns 0, 1 and 2 to true. Any other Tag unfreezes. With the row
        /// header visible, column 0 stays frozen and the index becomes 0. Without it, nothing is
        /// frozen and the index becomes -1. With an empty flag array the loop does not run, and the
        /// old index is passed on.
        /// </summary>
        private void miFreeze_Click(object sender, RoutedEventArgs e)
        {
            for (int iCol = 0; iCol <= m_arrIslnFrozenColumn.Length - 1; iCol++)
            {
                if (Convert.ToInt16((sender as MenuItem).Tag) == 0)
                {
                    m_iFreezeColIndex = m_objGridIndex.iCuurentColIndex;
                    m_arrIslnFrozenColumn[iCol] = iCol <= m_iFreezeColIndex;
                }
                else if (RowHeaderVisible)
                {
                    m_iFreezeColIndex = 0;
                    m_arrIslnFrozenColumn[iCol] = iCol <= 0;
                }
                else
                {
                    m_iFreezeColIndex = -1;
                    m_arrIslnFrozenColumn[iCol] = false;
                }
            }
            // The totals row gets the freeze index so its frozen columns match the grid's.
            grdCalculateTotal.iColumnFreeze = m_iFreezeColIndex;
        }

        private void m_miInsert_Click(object sender, RoutedEventArgs e)
        {
            InsertRow(m_objGridIndex.iCurrentRowIndex);
        }

        /// <summary>
        /// Calls DuplicateRows with the zero-based index, then sets cell slots 0 to Columns.Count
        /// of data row iRowIndex to null. RowInserted receives the zero-based index iRowIndex - 1.
        /// </summary>
        public void InsertRow(int iRowIndex)
        {
            DuplicateRows(iRowIndex - 1);
            for (int iCol = 0; iCol <= Columns.Count; iCol++)
            {
                m_arrData[iRowIndex][iCol] = null;
            }
            if (RowInserted != null)
            {
                RowInserted(this, new RowInsertEventArgs(iRowIndex - 1));
            }
        }

        private void m_miDelete_Click(object sender, RoutedEventArgs e)
        {
            // The current row index counts data rows from 1, so it is shifted down by one, the
            // same shift used for the event indexes.
            DeleteRow(m_objGridIndex.iCurrentRowIndex - 1);
        }

        /// <summary>
        /// Fills the filter popup with the distinct texts of the current column, taken from rows 0
        /// up to, but not including, GetLastEditRowIndex(). GetText is called with the column minus
        /// one, because the grid column index includes the leading slot. It does nothing when no
        /// column is current.
        /// </summary>
        private void m_miFilter_Click(object sender, RoutedEventArgs e)
        {
            if (m_objGridIndex.iCuurentColIndex < 0)
            {
                return;
            }

            int iLastRow = GetLastEditRowIndex();
            IdNamePair[] arrValues = new IdNamePair[iLastRow];
            for (int i = 0; i < iLastRow; i++)
            {
                arrValues[i] = new IdNamePair();
                arrValues[i].Name = Convert.ToString(GetText(i, m_objGridIndex.iCuurentColIndex - 1));
            }

            string[] arrDistinct = arrValues.Select(p => p.Name).Distinct().ToArray();
            arrValues = new IdNamePair[arrDistinct.Length];
            for (int i = 0; i < arrDistinct.Length; i++)
            {
                arrValues[i] = new IdNamePair();
                arrValues[i].Name = arrDistinct[i];
            }

            chkFilter.Items.Clear();
            for (int i = 0; i < arrValues.Length; i++)
            {
                chkFilter.Items.Add(arrValues[i].Name);
                // A row height of 0 is read as filtered out. The i-th distinct value's checkbox is
                // set from the height of data row i + 1.
                if (m_arrRowHeight[i + 1] == 0)
                {
                    (chkFilter.Children[i] as CheckBox).IsChecked = false;
                }
                else
                {
                    (chkFilter.Children[i] as CheckBox).IsChecked = true;
                }
            }
            popUpFilter.IsOpen = true;
        }

        /// <summary>
        /// Steps back through the search hits. Each hit is a [row, column] pair. Going back lowers
        /// m_iSearch before showing the hit, while btnDown shows the hit first and then raises
        /// m_iSearch. The label is 1-based. Errors are logged and rethrown.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_iSearch > 0 && m_lstSearchIndex.Count > 0)
                {
                    m_iSearch--;
                    m_arrSearchIndex = new int[2];
                    m_arrSearchIndex = m_lstSearchIndex[m_iSearch];
                    SetFocusToControl(m_arrSearchIndex[0], m_arrSearchIndex[1]);
                    m_frmSearchControl.lblResult.Content = string.Format("{0} of {1}", m_iSearch + 1, m_lstSearchIndex.Count);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                throw;
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Steps forward: it shows hit m_iSearch, labels it m_iSearch + 1 of the total, then
        /// advances. It stops at the last hit and does not wrap. It does nothing before any search
        /// has built the list.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            if (m_lstSearchIndex == null)
            {
                return;
            }
            try
            {
                if (m_iSearch < m_lstSearchIndex.Count)
                {
                    m_arrSearchIndex = new int[2];
                    m_arrSearchIndex = m_lstSearchIndex[m_iSearch];
                    SetFocusToControl(m_arrSearchIndex[0], m_arrSearchIndex[1]);
                    m_frmSearchControl.lblResult.Content = (m_iSearch + 1) + " of " + m_lstSearchIndex.Count;
                    m_iSearch++;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                throw;
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Closes the search popup, drops all hits and sets the current hit to -1, -1, so the
        /// repaint draws no current hit.
        /// </summary>
        private void imgClose_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            popupSearch.Visibility = Visibility.Hidden;
            if (m_lstSearchIndex != null && m_lstSearchIndex.Count > 0)
            {
                m_lstSearchIndex.Clear();
            }
            if (m_arrSearchIndex != null && m_arrSearchIndex.Length != 0)
            {
                m_arrSearchIndex[0] = -1;
                m_arrSearchIndex[1] = -1;
            }
            this.InvalidateVisual();
        }
    }
}

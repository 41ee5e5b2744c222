using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// The part of FGrid that no piece held: binding the source, sorting, placing the editor on a
    /// cell, Tab moves, tree nodes and building records back from the rows.
    /// </summary>
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Finds the check-box column of a grid column (m_lstCheckboxStatus.Where(objck.oo)).
        /// </summary>
        protected class ck
        {
            public int iColIndex;

            public bool oo(CheckBoxControl objCheck)
            {
                return objCheck.iColumnIndex == iColIndex;
            }
        }

        #region Binding
        /// <summary>
        /// Builds the grid for the bound source (DataSource/Source, or the array source): the
        /// columns and their editors, one default-height row per record under the header row, the
        /// cell values, the tree order (when a tree column and ParentColumn/ChildColumn are set),
        /// the sizes and the totals, and draws it.
        /// </summary>
        private void BindDataGrid()
        {
            try
            {
                AddColumn();

                // Row 0 is the header; with group headers it holds the group captions above the
                // column captions.
                m_arrRowHeight[0] = m_bGroupHeader ? RowHeight * 2 : RowHeight;
                m_arrFixedRowHeight[0] = m_arrRowHeight[0];
                m_arrRowWidth[0] = m_arrRowHeight[0];
                for (int iRow = 1; iRow <= GridRows; iRow++)
                {
                    m_arrRowHeight[iRow] = RowHeight;
                    m_arrFixedRowHeight[iRow] = RowHeight;
                    m_arrRowWidth[iRow] = RowHeight;
                }

                if (m_objDataSource != null && m_objDataSource.Length > 0 && m_objDataSource[0] != null)
                {
                    BindGrid(true);
                }
                else if (m_arrDataSorce != null && m_arrDataSorce.Length > 0)
                {
                    BindGrid(false);
                }
                else if (m_bShowCalculateGrid)
                {
                    AddNumericTotal();
                }

                // A tree column with its parent and child columns lays the rows out as a tree.
                if (m_iTreeColumnIndex > -1 && ParentColumn != null && ChildColumn != null && GridRows > 0)
                {
                    FilterTreeData();
                }

                GetTotalColumnWidth();
                m_dCalculateHeight = 0;
                for (int iRow = 0; iRow <= GridRows; iRow++)
                {
                    m_dCalculateHeight += m_arrRowHeight[iRow];
                }
                MainGrid.Height = m_dCalculateHeight;
                InvalidateVisual();
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// The value an empty cell of the grid column gives: 0 for numbers, dates and times,
        /// false for check boxes, an empty string for text, otherwise null.
        /// </summary>
        private object DefaultValue(int iGridColumn)
        {
            int iColumn = RowHeaderVisible ? iGridColumn - 1 : iGridColumn;
            if (iColumn < 0 || iColumn >= Columns.Count)
                return null;
            GridColumnDetails objColumn = Columns[iColumn];
            if (objColumn.ColumnType == GridColumnType.CheckBox)
                return false;
            switch (objColumn.DataType)
            {
                case ColumnDataType.Integer:
                case ColumnDataType.Numeric:
                case ColumnDataType.Decimal:
                case ColumnDataType.Double:
                case ColumnDataType.Byte:
                case ColumnDataType.Long:
                case ColumnDataType.Date:
                case ColumnDataType.Time:
                case ColumnDataType.DateTime:
                    return 0;
                case ColumnDataType.Boolean:
                    return false;
                case ColumnDataType.String:
                    return string.Empty;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new record of objTemplate's type holding grid row iRow: every column bound to a
        /// property or field of the record gives it the cell's value (a combo its value member, an
        /// option its id, a date or time its int), converted by the column's data type.
        /// </summary>
        private object NewObject(object objTemplate, int iRow, int iFirstColumn)
        {
            Type type = objTemplate.GetType();
            object objNew = Activator.CreateInstance(type);
            for (int iCol = 0; iCol < m_arrDataPropertyName.Length && iCol < m_arrData[iRow].Length; iCol++)
            {
                string strName = m_arrDataPropertyName[iCol];
                object objValue = CellValue(m_arrData[iRow][iCol]);
                if (string.IsNullOrEmpty(strName) || strName == "*" || objValue == null || objValue.ToString() == string.Empty)
                    continue;
                PropertyInfo propInfo = type.GetProperty(strName);
                FieldInfo fieldInfo = propInfo == null ? type.GetField(strName) : null;
                if ((propInfo != null && propInfo.CanWrite) || fieldInfo != null)
                    CheckAndSetValue(propInfo, fieldInfo, objNew, objValue, iCol);
            }
            return objNew;
        }

        private static object CellValue(object objCell)
        {
            if (objCell is ComboData)
                return ((ComboData)objCell).objValueMember;
            if (objCell is OptionData)
                return ((OptionData)objCell).objPrimaryMember;
            if (objCell is DateTimePickerData)
                return ((DateTimePickerData)objCell).iDate;
            if (objCell is TimePickerData)
                return ((TimePickerData)objCell).iTime;
            return objCell;
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Sorts the rows that hold data by the grid column (row header counted): ascending when
        /// the last sort was descending or there was none (m_bAscending false), else descending.
        /// Numeric, date and time columns compare as numbers, others as their shown text. Each
        /// row's height, colour and check marks move with it.
        /// </summary>
        private void SortGrid(int iGridColumn)
        {
            try
            {
                int iLastRow = GetLastEditRowIndex();
                if (m_arrData == null || iLastRow < 2)
                    return;

                GridColumnDetails objColumn = Columns[RowHeaderVisible ? iGridColumn - 1 : iGridColumn];
                bool bNumeric = objColumn.ColumnType == GridColumnType.Date || objColumn.ColumnType == GridColumnType.Time
                    || objColumn.DataType == ColumnDataType.Integer || objColumn.DataType == ColumnDataType.Numeric
                    || objColumn.DataType == ColumnDataType.Decimal || objColumn.DataType == ColumnDataType.Double
                    || objColumn.DataType == ColumnDataType.Byte || objColumn.DataType == ColumnDataType.Long;

                List<SortData> lstRows = new List<SortData>();
                for (int iRow = 1; iRow <= iLastRow; iRow++)
                {
                    string strKey = SortKey(m_arrData[iRow][iGridColumn], bNumeric);
                    lstRows.Add(new SortData(iRow, bNumeric, strKey));
                }
                // An insertion sort keeps rows with equal keys in their order.
                for (int i = 1; i < lstRows.Count; i++)
                {
                    SortData objRow = lstRows[i];
                    int j = i - 1;
                    while (j >= 0 && (m_bAscending ? objRow.CompareTo(lstRows[j]) > 0 : objRow.CompareTo(lstRows[j]) < 0))
                    {
                        lstRows[j + 1] = lstRows[j];
                        j--;
                    }
                    lstRows[j + 1] = objRow;
                }

                int[] arrOldRow = new int[iLastRow + 1];
                for (int i = 0; i < lstRows.Count; i++)
                    arrOldRow[i + 1] = lstRows[i].iRowIndex;
                MoveRows(arrOldRow, iLastRow);
                InvalidateVisual();
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private static string SortKey(object objCell, bool bNumeric)
        {
            object objValue;
            if (objCell is ComboData)
                objValue = ((ComboData)objCell).strDisplayMember;
            else if (objCell is OptionData)
                objValue = ((OptionData)objCell).strDisplayMember;
            else if (objCell is DateTimePickerData)
                objValue = ((DateTimePickerData)objCell).iDate;
            else if (objCell is TimePickerData)
                objValue = ((TimePickerData)objCell).iTime;
            else
                objValue = objCell;
            string strKey = Convert.ToString(objValue);
            if (bNumeric && !FConvert.IsNumeric(strKey))
                return "0";
            return strKey ?? string.Empty;
        }

        /// <summary>
        /// Puts old row arrOldRow[i] at row i for rows 1..iLastRow, with everything kept per row.
        /// </summary>
        private void MoveRows(int[] arrOldRow, int iLastRow)
        {
            object[][] arrData = (object[][])m_arrData.Clone();
            double[] arrHeight = (double[])m_arrRowHeight.Clone();
            double[] arrFixedHeight = (double[])m_arrFixedRowHeight.Clone();
            int[] arrNewRow = new int[iLastRow + 1];
            for (int iRow = 1; iRow <= iLastRow; iRow++)
            {
                m_arrData[iRow] = arrData[arrOldRow[iRow]];
                m_arrRowHeight[iRow] = arrHeight[arrOldRow[iRow]];
                m_arrFixedRowHeight[iRow] = arrFixedHeight[arrOldRow[iRow]];
                arrNewRow[arrOldRow[iRow]] = iRow;
            }
            foreach (CheckBoxControl objCheck in m_lstCheckboxStatus)
            {
                bool[] arrChecked = (bool[])objCheck.IsChecked.Clone();
                for (int iRow = 1; iRow <= iLastRow && iRow < arrChecked.Length; iRow++)
                    objCheck.IsChecked[iRow] = arrChecked[arrOldRow[iRow]];
            }
            foreach (BrushRows objBrush in m_arrBrRows)
            {
                // Row colours are kept by data row (grid row - 1).
                int iGridRow = objBrush.iRowIndx + 1;
                if (iGridRow >= 1 && iGridRow <= iLastRow)
                    objBrush.iRowIndx = arrNewRow[iGridRow] - 1;
            }
        }
        #endregion

        #region Editing
        /// <summary>
        /// Places the editor (or, in cell-selection mode, the focus rectangle) over the cell: at
        /// the cell's left and top in the scrolled grid, as wide and high as the cell. Frozen
        /// columns and rows stay put while the rest scrolls, so their cells move with the scroll.
        /// </summary>
        private void ShowRectangle(int iGridRowIndex, int iGridColumnIndex, Control Ctrl, Rectangle rect)
        {
            FrameworkElement objElement = (FrameworkElement)Ctrl ?? rect;
            if (objElement == null || m_arrColumnWidth == null || iGridColumnIndex < 0 || iGridColumnIndex >= m_arrColumnWidth.Length)
                return;
            if (objElement.Parent == null)
                MainGrid.Children.Add(objElement);

            double dLeft = getColumnLocation(iGridColumnIndex);
            double dTop = GetRowHeight(iGridRowIndex);
            if (iGridColumnIndex <= m_iFreezeColIndex)
                dLeft += m_dScrHorz;
            if (m_iFreezeRowIndex > -1 && iGridRowIndex <= m_iFreezeRowIndex)
                dTop += m_dScrVert;

            objElement.HorizontalAlignment = HorizontalAlignment.Left;
            objElement.VerticalAlignment = VerticalAlignment.Top;
            objElement.Margin = new Thickness(dLeft, dTop, 0, 0);
            objElement.Width = m_arrColumnWidth[iGridColumnIndex];
            objElement.Height = iGridRowIndex < m_arrRowHeight.Length ? m_arrRowHeight[iGridRowIndex] : RowHeight;
        }

        /// <summary>
        /// Tab moves to the next cell that shows (Shift+Tab to the previous one), going on to the
        /// next row after the last column; past the last row a new row is added when the user may
        /// add rows.
        /// </summary>
        private void ShiftCell(KeyEventArgs e, bool bBackward)
        {
            int iFirstColumn = RowHeaderVisible ? 1 : 0;
            int iRow = Math.Max(m_objGridIndex.iCurrentRowIndex, 1);
            int iCol = Math.Max(m_objGridIndex.iCuurentColIndex, iFirstColumn);
            if (m_iGrColumns <= iFirstColumn)
                return;

            do
            {
                if (bBackward)
                {
                    if (--iCol < iFirstColumn)
                    {
                        iCol = m_iGrColumns - 1;
                        iRow--;
                    }
                }
                else if (++iCol >= m_iGrColumns)
                {
                    iCol = iFirstColumn;
                    iRow++;
                }
            }
            while (iRow >= 1 && iRow <= GridRows && (m_arrIsHiddenColumns[iCol] || m_arrIsSuperVisibleColumns[iCol]));

            if (iRow < 1)
                return;
            if (iRow > GridRows)
            {
                if (!AllowUserToAddRows)
                    return;
                AddRowToGrid();
            }

            m_objGridIndex.iPrevRowIndex = m_objGridIndex.iCurrentRowIndex;
            m_objGridIndex.iPrevColIndex = m_objGridIndex.iCuurentColIndex;
            m_objGridIndex.iCurrentRowIndex = iRow;
            m_objGridIndex.iCuurentColIndex = iCol;
            m_objGridPosition.dblPeviousXLocation = m_objGridPosition.dblCurrnetXLocation;
            m_objGridPosition.dblPreviousYLocation = m_objGridPosition.dblCurrnetYLocation;
            m_objGridPosition.dblCurrnetXLocation = getColumnLocation(iCol, true);
            m_objGridPosition.dblCurrnetYLocation = GetRowHeight(iRow);

            // The cell is scrolled into view.
            double dRight = getColumnLocation(iCol, true);
            double dLeft = dRight - m_arrColumnWidth[iCol];
            if (iCol > m_iFreezeColIndex)
            {
                if (dRight - m_dScrHorz > svGrid.ViewportWidth)
                    svGrid.ScrollToHorizontalOffset(dRight - svGrid.ViewportWidth);
                else if (dLeft < m_dScrHorz)
                    svGrid.ScrollToHorizontalOffset(dLeft);
            }
            double dBottom = GetRowHeight(iRow + 1);
            if (dBottom - m_dScrVert > svGrid.ViewportHeight)
                svGrid.ScrollToVerticalOffset(dBottom - svGrid.ViewportHeight);
            else if (GetRowHeight(iRow) < m_dScrVert)
                svGrid.ScrollToVerticalOffset(GetRowHeight(iRow));

            SetFocusToControl(true);
            e.Handled = true;
            callEvents();
        }
        #endregion

        #region Tree
        /// <summary>
        /// Opens or closes the tree node of data row iRowIndex: closing hides every row below it,
        /// opening shows its children and, under each child that is open, that child's rows.
        /// </summary>
        private void MakeNodeExpandOrCollapse(int iRowIndex)
        {
            TreeIndex objNode = m_lstTreeIndex[iRowIndex];
            objNode.IsExpanded = !objNode.IsExpanded;
            ShowChildRows(objNode, objNode.IsExpanded);

            m_dCalculateHeight = 0;
            for (int iRow = 0; iRow <= GridRows; iRow++)
                m_dCalculateHeight += m_arrRowHeight[iRow];
            MainGrid.Height = m_dCalculateHeight;
        }

        private void ShowChildRows(TreeIndex objNode, bool bShow)
        {
            if (objNode.iRowIndex == null)
                return;
            foreach (int iChildRow in objNode.iRowIndex)
            {
                // Child rows are one-based grid rows; entry n - 1 of m_lstTreeIndex describes row n.
                m_arrRowHeight[iChildRow] = bShow ? (m_arrFixedRowHeight[iChildRow] > 0 ? m_arrFixedRowHeight[iChildRow] : RowHeight) : 0;
                TreeIndex objChild = m_lstTreeIndex[iChildRow - 1];
                if (objChild != objNode)
                    ShowChildRows(objChild, bShow && objChild.IsExpanded);
            }
        }
        #endregion

        #region The older grid calls (028's wndBillAdjustment)
        /// <summary>
        /// The rows counted as the older grid counts them: with its header as row 0, so one more
        /// than GridRows.
        /// </summary>
        public int Rows
        {
            get { return GridRows + 1; }
        }

        /// <summary>
        /// The row count with the header row (see Rows): setting it sets GridRows to one less.
        /// </summary>
        public int MaxRows
        {
            get { return GridRows + 1; }
            set { GridRows = value - 1; }
        }

        /// <summary>
        /// A cell set by the older grid's row number (row 1 is the first data row).
        /// </summary>
        public void SetCellValue(int iRow, int iColumn, object objValue)
        {
            SetCellText(iRow - 1, iColumn, objValue);
        }

        /// <summary>
        /// The values cleared from the older grid's row iFromRow on (0 or 1: every row, as Clear).
        /// </summary>
        public void Clear(int iFromRow)
        {
            if (iFromRow <= 1)
            {
                Clear();
                return;
            }
            for (int iRow = iFromRow; iRow < Rows; iRow++)
            {
                for (int iCol = 0; iCol < Columns.Count; iCol++)
                    SetCellText(iRow - 1, iCol, null, false);
            }
            InvalidateVisual();
        }
        #endregion
    }
}

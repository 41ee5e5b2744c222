/*
 * Wraps a WPF DataGrid and keeps its own model: the row array, the selected row indexes and the
 * current row. RefreshGrid builds one text column per ColumnDetails, bound to GridRow.Cells[i]
 * through a CellConverter. RefreshGridRows then wraps each row index in a GridRow whose cells are
 * read on demand through GetCellText, or through GetTotal for the total row. Selection flows both
 * ways: SyncSelection pushes the model's indexes into the DataGrid under the m_bSyncing guard, and
 * dgView_SelectionChanged reads the user's changes back. The mouse and key handlers turn DataGrid
 * input into RowClick, CellClick and the column events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// The read-only report grid: the columns are ColumnDetails, the rows are DataSource's items,
    /// each either an object[] of cells (by column index) or an object whose property named by the
    /// column's DataPropertyName gives the cell. Clicking selects rows (Ctrl adds to the selection),
    /// a click on the header row gives row -1, Delete on a row asks the owner to delete it.
    /// </summary>
    public class RGrid : UserControl
    {
        /// <summary>
        /// The kind of RowClick: CurrentRowClick for clicks on a data row or the header row,
        /// DeleteRow for the Delete key.
        /// </summary>
        public enum ActionType
        {
            CurrentRowClick,
            DeleteRow
        }

        public class CellClickEventArgs : EventArgs
        {
            public int RowIndex { get; set; }
            /// <summary>
            /// This is the DataGrid column's DisplayIndex, its position on screen.
            /// </summary>
            public int ColumnIndex { get; set; }
        }

        public class RowClickEventArgs : EventArgs
        {
            public int RowIndex { get; set; }
            public ActionType ActionType { get; set; }
        }

        public class RowSelectionChangedEventArgs : EventArgs
        {
            public int RowIndex { get; set; }
            public bool IsSelected { get; set; }
        }

        public class ColumnDoubleClickEventArgs : EventArgs
        {
            public int ColumnIndex { get; set; }
        }

        public class ColumnSelectionChangedEventArgs : EventArgs
        {
            public int ColumnIndex { get; set; }
        }

        public delegate void CellClickEventHandler(object sender, CellClickEventArgs e);
        public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);
        public delegate void RowSelectionChangedEventHandler(object sender, RowSelectionChangedEventArgs e);
        public delegate void ColumnDoubleClickEventHandler(object sender, ColumnDoubleClickEventArgs e);
        public delegate void ColumnSelectionChangedEventHandler(object sender, ColumnSelectionChangedEventArgs e);

        /// <summary>
        /// Raised on a left-button release over a data cell, right after RowClick.
        /// </summary>
        public event CellClickEventHandler CellClick;
        /// <summary>
        /// Raised for data-row clicks, header-row clicks (row -1) and the Delete key.
        /// </summary>
        public event RowClickEventHandler RowClick;
        /// <summary>
        /// Raised only for selection changes the user makes, never for those made by SyncSelection
        /// or by replacing the rows.
        /// </summary>
        public event RowSelectionChangedEventHandler RowSelectionChanged;
        public event ColumnDoubleClickEventHandler ColumnDoubleClick;
        /// <summary>
        /// Raised when a column header is clicked, before RowClick with row -1.
        /// </summary>
        public event ColumnSelectionChangedEventHandler ColumnSelectionChanged;

        /// <summary>
        /// The hosted grid. Its columns and items are rebuilt wholesale by RefreshGrid and
        /// RefreshGridRows.
        /// </summary>
        private readonly DataGrid m_dgView = new DataGrid();
        private readonly List<ColumnDetails> m_lstColumns = new List<ColumnDetails>();
        /// <summary>
        /// Null means no rows, and GridRows reports 0 for it.
        /// </summary>
        private object[] m_arrDataSource;
        /// <summary>
        /// Sorted when dgView_SelectionChanged fills it from the user's selection, but kept in the
        /// caller's order when set through SelectedRowIndex.
        /// </summary>
        private int[] m_arrSelectedRows = new int[0];
        /// <summary>
        /// -1 means there is no current row. DataSource sets it to 0 whenever it is given rows.
        /// </summary>
        private int m_iCurrentRow = -1;
        /// <summary>
        /// True while the code itself changes the DataGrid's items or selection.
        /// dgView_SelectionChanged ignores those changes instead of overwriting m_arrSelectedRows
        /// with a half-built selection.
        /// </summary>
        private bool m_bSyncing;
        /// <summary>
        /// -1 makes RowsPerPage work the count out from the grid's height. Any value of 0 or more
        /// is used as it is.
        /// </summary>
        private int m_iRowsPerPage = -1;

        public RGrid()
        {
            // Columns come only from ColumnDetails through RefreshGrid. Editing and the blank new
            // row are off because the cells are computed by GridRow.
            m_dgView.AutoGenerateColumns = false;
            m_dgView.IsReadOnly = true;
            m_dgView.CanUserAddRows = false;
            m_dgView.SelectionMode = DataGridSelectionMode.Extended;
            m_dgView.HeadersVisibility = DataGridHeadersVisibility.Column;
            m_dgView.SelectionChanged += dgView_SelectionChanged;
            // Preview (tunnelling) events let the handlers see clicks and keys before the DataGrid
            // acts on them itself.
            m_dgView.PreviewMouseLeftButtonUp += dgView_PreviewMouseLeftButtonUp;
            m_dgView.MouseDoubleClick += dgView_MouseDoubleClick;
            m_dgView.PreviewKeyDown += dgView_PreviewKeyDown;
            Content = m_dgView;
        }

        #region Properties
        /// <summary>
        /// The live list, not a copy: adding to it changes nothing on screen until RefreshGrid
        /// builds the columns again.
        /// </summary>
        public List<ColumnDetails> Columns
        {
            get { return m_lstColumns; }
        }

        /// <summary>
        /// The rows; setting it shows them (and clears the selection).
        /// </summary>
        public object[] DataSource
        {
            get { return m_arrDataSource; }
            set
            {
                m_arrDataSource = value;
                m_arrSelectedRows = new int[0];
                // Example: a 5-item array makes row 0 current, while null or an empty array leaves
                // -1.
                m_iCurrentRow = value != null && value.Length > 0 ? 0 : -1;
                RefreshGrid();
            }
        }

        /// <summary>
        /// The number of rows in the grid.
        /// </summary>
        public int GridRows
        {
            get { return m_arrDataSource == null ? 0 : m_arrDataSource.Length; }
            set
            {
                // The array is rebuilt to exactly value items, keeping existing rows up to that
                // count and padding with empty cell arrays sized to the current column count. For
                // example, 3 rows set to 5 keeps rows 0–2 and adds two arrays of Columns.Count
                // nulls. Neither the display, the selection nor the current row is touched.
                object[] arrRows = new object[value];
                for (int i = 0; i < value; i++)
                    arrRows[i] = m_arrDataSource != null && i < m_arrDataSource.Length ? m_arrDataSource[i] : new object[m_lstColumns.Count];
                m_arrDataSource = arrRows;
            }
        }

        /// <summary>
        /// The height of a row (22 until the grid sets one).
        /// </summary>
        public double Row_Height
        {
            get { return double.IsNaN(m_dgView.RowHeight) || m_dgView.RowHeight <= 0 ? 22 : m_dgView.RowHeight; }
        }

        /// <summary>
        /// The current column (the copy-document screen sets it before each cell it fills).
        /// </summary>
        public int CurrentColumnIndex { get; set; }

        public int CurrentRowIndex
        {
            get { return m_iCurrentRow; }
            set
            {
                // The index is stored even when out of range, and scrolling happens only for a
                // valid one. Items[value] matches the data row because RefreshGridRows adds one
                // GridRow per row, in order.
                m_iCurrentRow = value;
                if (value >= 0 && value < GridRows)
                    m_dgView.ScrollIntoView(m_dgView.Items[value]);
            }
        }

        /// <summary>
        /// The indexes of the selected rows (never null).
        /// </summary>
        public int[] SelectedRowIndex
        {
            get { return m_arrSelectedRows; }
            set
            {
                // Indexes beyond the shown rows are kept here but skipped by SyncSelection.
                m_arrSelectedRows = value ?? new int[0];
                SyncSelection();
            }
        }

        /// <summary>
        /// The current row's item, or null.
        /// </summary>
        public object SelectedRow
        {
            get { return m_iCurrentRow >= 0 && m_iCurrentRow < GridRows ? m_arrDataSource[m_iCurrentRow] : null; }
        }

        /// <summary>
        /// How many rows a page shows (Page Up / Page Down move by it): the number set (010's
        /// budget plan sets its row count), else as many as the grid's height holds.
        /// </summary>
        public int RowsPerPage
        {
            set { m_iRowsPerPage = value; }
            get
            {
                if (m_iRowsPerPage >= 0)
                    return m_iRowsPerPage;
                // One row height is taken off the grid's height for the header row. For example,
                // ActualHeight 200 and row height 22 give (200-22)/22 = 8.09, truncated to 8.
                // Before layout, ActualHeight is 0, which gives 0.
                double dRowHeight = double.IsNaN(m_dgView.RowHeight) || m_dgView.RowHeight <= 0 ? 22 : m_dgView.RowHeight;
                return (int)(Math.Max(0, m_dgView.ActualHeight - dRowHeight) / dRowHeight);
            }
        }

        /// <summary>
        /// Int cells of Date columns show as dates (packed year·65536+month·256+day).
        /// </summary>
        public bool ShowIntAsDateTime { get; set; }
        /// <summary>
        /// When set, RefreshGridRows appends a total row (RowIndex -1) after the data rows, but
        /// only if there is at least one data row.
        /// </summary>
        public bool ShowTotal { get; set; }
        public bool ShowExpandCollapsed { get; set; }
        public bool ShowTreeEffect { get; set; }
        // 010's budget plan's settings of the row actions and the column filter
        public bool ShowActions { get; set; }
        public bool ShowEditActions { get; set; }
        public bool EnableColumnFilter { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Same as Columns.Add: the new column shows only after RefreshGrid.
        /// </summary>
        public void AddColumn(ColumnDetails objColumn)
        {
            m_lstColumns.Add(objColumn);
        }

        /// <summary>
        /// Adds empty cell rows at the end.
        /// </summary>
        public void AddRows(int iCount)
        {
            // Goes through the GridRows setter, so existing rows are kept and nothing is redrawn.
            // For example, 4 rows plus AddRows(2) gives 6.
            GridRows = GridRows + iCount;
        }

        public void DeleteRow(int iRowIndex)
        {
            if (iRowIndex < 0 || iRowIndex >= GridRows)
                return;
            // Removing the row through a list copy shifts every later row down by one index.
            List<object> lstRows = m_arrDataSource.ToList();
            lstRows.RemoveAt(iRowIndex);
            m_arrDataSource = lstRows.ToArray();
            // The selected indexes follow that shift: the deleted row drops out and higher indexes
            // go down by one. For example, selection {1,3,5} with row 3 deleted becomes {1,4}.
            m_arrSelectedRows = m_arrSelectedRows.Where(p => p != iRowIndex).Select(p => p > iRowIndex ? p - 1 : p).ToArray();
            // Keeps the current row in range when the last row was deleted. Deleting the only row
            // leaves -1.
            if (m_iCurrentRow >= GridRows)
                m_iCurrentRow = GridRows - 1;
            RefreshGrid();
        }

        /// <summary>
        /// Removes the columns and the rows.
        /// </summary>
        public void Clear()
        {
            // Both columns and rows go, so columns must be added again before the grid shows
            // anything.
            m_lstColumns.Clear();
            m_arrDataSource = null;
            m_arrSelectedRows = new int[0];
            m_iCurrentRow = -1;
            RefreshGrid();
        }

        public object GetCellText(int iRowIndex, int iColumnIndex)
        {
            // Returns the raw cell object, which CellConverter formats later. The result is null
            // for out-of-range indexes, for a cell array too short for the column, or when no
            // property is found.
            if (iRowIndex < 0 || iRowIndex >= GridRows || iColumnIndex < 0)
                return null;
            object objRow = m_arrDataSource[iRowIndex];
            object[] arrCells = objRow as object[];
            if (arrCells != null)
                return iColumnIndex < arrCells.Length ? arrCells[iColumnIndex] : null;
            // Rows that are not cell arrays are read by reflection through the column's
            // DataPropertyName. A null row also gives null, through GetProperty.
            PropertyInfo pi = GetProperty(objRow, iColumnIndex);
            return pi == null ? null : pi.GetValue(objRow, null);
        }

        public void SetCellText(int iRowIndex, int iColumnIndex, object objValue)
        {
            if (iRowIndex < 0 || iColumnIndex < 0)
                return;
            // Writing past the end grows the rows through GridRows. For example, writing row 7
            // into 5 rows adds rows 5–7 as empty cell arrays.
            if (iRowIndex >= GridRows)
                GridRows = iRowIndex + 1;
            object objRow = m_arrDataSource[iRowIndex];
            object[] arrCells = objRow as object[];
            if (arrCells == null)
            {
                // Object rows are written by reflection. A missing or read-only property makes the
                // write do nothing.
                PropertyInfo pi = GetProperty(objRow, iColumnIndex);
                if (pi != null && pi.CanWrite)
                    pi.SetValue(objRow, objValue, null);
                return;
            }
            if (iColumnIndex >= arrCells.Length)
            {
                // Array.Resize makes a new array, so it is stored back into the row. It grows to
                // at least the column count; for example, 3 cells with 5 columns, writing column
                // 4, gives 5 cells.
                Array.Resize(ref arrCells, Math.Max(iColumnIndex + 1, m_lstColumns.Count));
                m_arrDataSource[iRowIndex] = arrCells;
            }
            // Nothing is redrawn. The shown cells change only after RefreshGridRows has the
            // bindings read them again.
            arrCells[iColumnIndex] = objValue;
        }

        /// <summary>
        /// Does what the key does in the grid: Page Down / Page Up move the current row by a page,
        /// Up / Down by one, Home / End to the first / last row.
        /// </summary>
        public void SetKeyEvent(Key key)
        {
            int iRow = m_iCurrentRow;
            switch (key)
            {
                // Page keys move by at least one row, even when RowsPerPage is 0.
                case Key.Next: iRow += Math.Max(1, RowsPerPage); break;
                case Key.Prior: iRow -= Math.Max(1, RowsPerPage); break;
                case Key.Down: iRow++; break;
                case Key.Up: iRow--; break;
                case Key.Home: iRow = 0; break;
                case Key.End: iRow = GridRows - 1; break;
                default: return;
            }
            // The row is clamped to the existing rows. For example, row 3 of 10 with Page Down at
            // 8 rows per page gives 11, clamped to 9.
            iRow = Math.Max(0, Math.Min(GridRows - 1, iRow));
            CurrentRowIndex = iRow;
            // The key leaves a single selection of the new current row, replacing any
            // multi-selection, and SyncSelection shows it.
            SelectedRowIndex = iRow < 0 ? new int[0] : new int[] { iRow };
        }

        /// <summary>
        /// Shows the rows again (the columns as they are).
        /// </summary>
        public void RefreshGridRows()
        {
            // Each GridRow holds only its index, so every cell is read from the current data when
            // the binding asks for it.
            List<GridRow> lstRows = new List<GridRow>();
            for (int i = 0; i < GridRows; i++)
                lstRows.Add(new GridRow(this, i));
            if (ShowTotal && GridRows > 0)
                lstRows.Add(new GridRow(this, -1));
            // Replacing ItemsSource drops the DataGrid's selection and raises SelectionChanged.
            // The guard keeps that from emptying m_arrSelectedRows, and SyncSelection then selects
            // the stored rows again.
            m_bSyncing = true;
            m_dgView.ItemsSource = lstRows;
            m_bSyncing = false;
            SyncSelection();
        }

        /// <summary>
        /// Shows the columns and rows again.
        /// </summary>
        public void RefreshGrid()
        {
            // Columns are rebuilt from scratch each time, so changes to Columns or to a
            // ColumnDetails show only after this call.
            m_dgView.Columns.Clear();
            for (int i = 0; i < m_lstColumns.Count; i++)
            {
                ColumnDetails objColumn = m_lstColumns[i];
                DataGridTextColumn col = new DataGridTextColumn();
                col.Header = objColumn.HeaderText;
                // The binding path indexes GridRow.Cells by the column's position in Columns, so
                // that position ties a DataGrid column to its cell. Each converter gets its own
                // ColumnDetails to decide on date formatting.
                col.Binding = new Binding("Cells[" + i + "]") { Converter = new CellConverter(this, objColumn) };
                // A width of 0 or less leaves the DataGrid's default width.
                if (objColumn.Width > 0)
                    col.Width = new DataGridLength(objColumn.Width);
                col.Visibility = objColumn.Hidden ? Visibility.Collapsed : Visibility.Visible;
                m_dgView.Columns.Add(col);
            }
            RefreshGridRows();
        }

        private PropertyInfo GetProperty(object objRow, int iColumnIndex)
        {
            // Looks up a public property named by DataPropertyName on the row's runtime type. It
            // returns null for a null row, a column index beyond Columns, or an empty name.
            if (objRow == null || iColumnIndex >= m_lstColumns.Count || string.IsNullOrEmpty(m_lstColumns[iColumnIndex].DataPropertyName))
                return null;
            return objRow.GetType().GetProperty(m_lstColumns[iColumnIndex].DataPropertyName);
        }

        /// <summary>
        /// The sum of a column's numeric cells (the total row).
        /// </summary>
        private object GetTotal(int iColumnIndex)
        {
            // Only boxed numeric types count; strings, dates and nulls are skipped, so cells 2,
            // "x" and 3.5 total 5.5. If no cell is numeric, null is returned and the total cell
            // shows empty.
            decimal dTotal = 0;
            bool bNumber = false;
            for (int i = 0; i < GridRows; i++)
            {
                object objValue = GetCellText(i, iColumnIndex);
                if (objValue is decimal || objValue is double || objValue is float || objValue is int || objValue is long || objValue is short)
                {
                    dTotal += Convert.ToDecimal(objValue, CultureInfo.InvariantCulture);
                    bNumber = true;
                }
            }
            return bNumber ? (object)dTotal : null;
        }

        private void SyncSelection()
        {
            // The guard stops dgView_SelectionChanged from reacting to each Clear and Add.
            m_bSyncing = true;
            m_dgView.SelectedItems.Clear();
            foreach (int iRow in m_arrSelectedRows)
            {
                // Indexes outside the shown items are skipped. The total row sits after the data
                // rows, so a valid data index never selects it.
                if (iRow >= 0 && iRow < m_dgView.Items.Count)
                    m_dgView.SelectedItems.Add(m_dgView.Items[iRow]);
            }
            m_bSyncing = false;
        }
        #endregion

        #region Events
        private void dgView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bSyncing)
                return;
            // Only data rows are kept (the total row's -1 is dropped), sorted ascending. For
            // example, Ctrl-selecting row 4 and then row 1 gives {1,4}.
            m_arrSelectedRows = m_dgView.SelectedItems.OfType<GridRow>().Where(p => p.RowIndex >= 0).Select(p => p.RowIndex).OrderBy(p => p).ToArray();
            // SelectedItem is the first selected item. It becomes the current row unless it is the
            // total row, in which case the current row stays as it was.
            GridRow objRow = m_dgView.SelectedItem as GridRow;
            if (objRow != null && objRow.RowIndex >= 0)
                m_iCurrentRow = objRow.RowIndex;
            if (RowSelectionChanged != null)
                RowSelectionChanged(this, new RowSelectionChangedEventArgs { RowIndex = m_iCurrentRow, IsSelected = m_arrSelectedRows.Contains(m_iCurrentRow) });
        }

        private void dgView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element to the nearest cell or column
            // header. Clicks anywhere else end at null and raise nothing.
            DependencyObject dep = e.OriginalSource as DependencyObject;
            while (dep != null && !(dep is DataGridCell) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader))
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            System.Windows.Controls.Primitives.DataGridColumnHeader header = dep as System.Windows.Controls.Primitives.DataGridColumnHeader;
            if (header != null && header.Column != null)
            {
                if (ColumnSelectionChanged != null)
                    ColumnSelectionChanged(this, new ColumnSelectionChangedEventArgs { ColumnIndex = header.Column.DisplayIndex });
                if (RowClick != null)
                    RowClick(this, new RowClickEventArgs { RowIndex = -1, ActionType = ActionType.CurrentRowClick });
                return;
            }
            DataGridCell cell = dep as DataGridCell;
            GridRow objRow = cell == null ? null : cell.DataContext as GridRow;
            // Clicks on the total row and outside any cell raise nothing.
            if (objRow == null || objRow.RowIndex < 0)
                return;
            // The current row is set before the events, so handlers reading CurrentRowIndex or
            // SelectedRow see the clicked row.
            m_iCurrentRow = objRow.RowIndex;
            if (RowClick != null)
                RowClick(this, new RowClickEventArgs { RowIndex = objRow.RowIndex, ActionType = ActionType.CurrentRowClick });
            if (CellClick != null)
                CellClick(this, new CellClickEventArgs { RowIndex = objRow.RowIndex, ColumnIndex = cell.Column.DisplayIndex });
        }

        private void dgView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;
            // Only double-clicks on a column header raise an event; double-clicks on cells raise
            // none.
            while (dep != null && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader))
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            System.Windows.Controls.Primitives.DataGridColumnHeader header = dep as System.Windows.Controls.Primitives.DataGridColumnHeader;
            if (header != null && header.Column != null && ColumnDoubleClick != null)
                ColumnDoubleClick(this, new ColumnDoubleClickEventArgs { ColumnIndex = header.Column.DisplayIndex });
        }

        private void dgView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is consumed only when there is a current row and a RowClick handler.
            // Otherwise it reaches the DataGrid as usual.
            if (e.Key == Key.Delete && m_iCurrentRow >= 0 && RowClick != null)
            {
                RowClick(this, new RowClickEventArgs { RowIndex = m_iCurrentRow, ActionType = ActionType.DeleteRow });
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// One shown row: its cells by column index (the total row has RowIndex -1).
        /// </summary>
        private class GridRow
        {
            /// <summary>
            /// Back-reference used to read cells from the grid's live columns and rows.
            /// </summary>
            private readonly RGrid m_grid;

            public GridRow(RGrid grid, int iRowIndex)
            {
                m_grid = grid;
                RowIndex = iRowIndex;
            }

            public int RowIndex { get; private set; }

            public object[] Cells
            {
                get
                {
                    // A fresh array is built on every read from the current columns and data. For
                    // the total row, cell i is GetTotal(i) over all data rows.
                    object[] arrCells = new object[m_grid.m_lstColumns.Count];
                    for (int i = 0; i < arrCells.Length; i++)
                        arrCells[i] = RowIndex < 0 ? m_grid.GetTotal(i) : m_grid.GetCellText(RowIndex, i);
                    return arrCells;
                }
            }
        }

        /// <summary>
        /// Shows a cell's value as text: booleans as ticks, packed int dates as dates when
        /// ShowIntAsDateTime is set.
        /// </summary>
        private class CellConverter : IValueConverter
        {
            private readonly RGrid m_grid;
            private readonly ColumnDetails m_objColumn;

            public CellConverter(RGrid grid, ColumnDetails objColumn)
            {
                m_grid = grid;
                m_objColumn = objColumn;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return string.Empty;
                if (value is bool)
                    return (bool)value ? "\u2714" : string.Empty;
                // Only positive ints in a column typed Date or DATE are formatted through Date,
                // with the default CalendarType; everything else uses the binding culture.
                bool bDate = m_objColumn.DataType == MasterDataType.Date || m_objColumn.DataType == MasterDataType.DATE;
                if (bDate && m_grid.ShowIntAsDateTime && value is int && (int)value > 0)
                    return new Date((int)value, default(CalendarType)).ToString();
                return System.Convert.ToString(value, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The grid is read-only, so values never flow back from the display.
                throw new NotSupportedException();
            }
        }
    }
}

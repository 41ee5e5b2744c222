using System.Windows;

namespace FControls
{
    /// <summary>
    /// The cell the grid stands on, as the voucher entry screen reads it: its row and column, the
    /// column's details and the editor placed on it.
    /// </summary>
    public partial class FGrid
    {
        public class CellInfo
        {
            public int RowIndex { get; set; }

            public int ColumnIndex { get; set; }

            public GridColumnDetails Column { get; set; }

            public UIElement CellContent { get; set; }
        }

        /// <summary>
        /// The current cell (CurrentRowIndex, CurrentColumnIndex); its Column and CellContent are
        /// null when no column is current.
        /// </summary>
        public CellInfo CurrentCellInfo
        {
            get
            {
                bool bColumn = CurrentColumnIndex >= 0 && CurrentColumnIndex < Columns.Count;
                return new CellInfo
                {
                    RowIndex = CurrentRowIndex,
                    ColumnIndex = CurrentColumnIndex,
                    Column = bColumn ? Columns[CurrentColumnIndex] : null,
                    CellContent = bColumn ? GetColumnControl(CurrentColumnIndex) : null
                };
            }
        }
    }
}

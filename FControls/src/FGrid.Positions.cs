using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FControls
{
    /// <summary>
    /// FGrid's piece: where a cell is drawn (for placing popups on it) and whether the grid is in
    /// the middle of a prompt or a drop-down, so a screen's keys leave it alone.
    /// </summary>
    public partial class FGrid
    {
        /// <summary>
        /// True while the grid shows a prompt of its own on a key (the screen's keys wait).
        /// </summary>
        public bool IsKeyPromptOn { get; set; }

        /// <summary>
        /// True while the grid shows a prompt on a Ctrl key.
        /// </summary>
        public bool IsControlKeyPromptOn { get; set; }

        /// <summary>
        /// Whether the current cell's editor has its drop-down open.
        /// </summary>
        public bool IsDropped
        {
            get
            {
                if (CurrentColumnIndex < 0 || CurrentColumnIndex >= Columns.Count)
                    return false;
                UIElement objEditor = GetColumnControl(CurrentColumnIndex);
                if (objEditor is FOptionControl)
                    return ((FOptionControl)objEditor).comboCtrl.IsDropDownOpen;
                if (objEditor is ComboBox)
                    return ((ComboBox)objEditor).IsDropDownOpen;
                return false;
            }
        }

        // The per-column arrays hold the row header in slot 0 when it is visible.
        private int ColumnSlot(int iColumnIndex)
        {
            return RowHeaderVisible ? iColumnIndex + 1 : iColumnIndex;
        }

        /// <summary>
        /// The width of a column.
        /// </summary>
        public double GetColumnWidth(int iColumnIndex)
        {
            return m_arrColumnWidth[ColumnSlot(iColumnIndex)];
        }

        /// <summary>
        /// The left edge of a column as drawn (after the horizontal scroll).
        /// </summary>
        public double GetColumnPosition(int iColumnIndex)
        {
            return getColumnLocation(ColumnSlot(iColumnIndex)) - m_dScrHorz;
        }

        /// <summary>
        /// The top edge of a row as drawn (under the header, after the vertical scroll).
        /// </summary>
        public double GetRowPosition(int iRowIndex)
        {
            return GetRowHeight(iRowIndex + 1) - m_dScrVert;
        }
    }
}

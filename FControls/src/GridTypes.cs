/*
 * Holds plain settable property bags for a grid: display details for each column, which columns
 * carry the tree data, and each row's type, font, level and collapsed state.
 */
using System.Windows;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Derives from DependencyObject yet declares only ordinary auto-properties, so setting them
    /// raises no change notification.
    /// </summary>
    public class ColumnDetails : DependencyObject
    {
        public FontClass ColumnFormatting { get; set; }
        public string DataPropertyName { get; set; }
        public MasterDataType DataType { get; set; }
        public ColumnAlignment ColumnAlignment { get; set; }
        public string GroupHeader { get; set; }
        public string HeaderText { get; set; }
        public string ToolTip { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public bool Hidden { get; set; }
        public bool Selected { get; set; }
    } // End of ColumnDetails class

    //to tell grid which element to use as which level when we are doing tree
    public class TreeColumns

    {
        /// <summary>
        /// Each setting is a short, so any value is limited to the range -32768 to 32767.
        /// </summary>
        public short ExpandColumn { get; set; }
        public short GroupColumn { get; set; }
        public short LevelColumn { get; set; }
        public short IdColumn { get; set; }
        public short NameColumn { get; set; }
        public short ParentColumn { get; set; }
    } // End of TreeColumns class

    public class RowStatus
    {
        public ReportRowType RowType { get; set; }
        public FontClass Font { get; set; }
        public int Level { get; set; }
        public bool IsCollapsed { get; set; }
    }

}

/*
 * Declares the handler signature for column property changes and the enumeration naming each kind
 * of column property that can change, from width and alias to font, filter and format.
 */
namespace Focus.Common.UI {
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using FControls;
    using Focus.RD.DataStructs;
    using TranDS = Focus.Transactions.DataStructs;
    using MasterDS = Focus.Masters.DataStructs;
    using Focus.Common.DataStructs;
    using Focus.TranSettings.DataStructs;


    public delegate void ColumnPropertyChangedHandler(object sender, ColumnPropertyData e);

    /// <summary>
    /// Members carry their declaration order as values, so Width is 0 and Format is 14.
    /// </summary>
    public enum ColumnPropertyType
    {
        Width,
        GroupName,
        AliasName,
        Function,
        Formula,
        DataType,
        Alignment,
        Miscellaneous,
        OtherOptions,
        Deleted,
        FontChanged,
        ColumnFilter,
        ToolTip,
        SQLFunction,
        Format
    }
}

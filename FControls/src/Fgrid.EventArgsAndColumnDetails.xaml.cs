using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Transitionals;
using System.Windows.Markup;
using DataTable = System.Data.DataTable;
using UserControl = System.Windows.Controls.UserControl;


namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        #region Event Argument Classes

        /// <summary>
        /// Event arguments for a change of a check box cell
        /// </summary>
        public partial class CheckedChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Row and column indexes stay at -1 only if a caller passes -1; the constructor always
            /// overwrites them.
            /// </summary>
            private int iGRid = -1;
            private int iGCid = -1;
            private string strColName = string.Empty;

            public CheckedChangedEventArgs(int iRowId, int iColid, string strCol, bool Chk)
            {
                iGRid = iRowId;
                iGCid = iColid;
                strColName = strCol;
                bChecked = Chk;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }

            public string ColumnName
            {
                get { return strColName; }
            }

            public bool Checked
            {
                // bChecked is assigned in the constructor but has no declaration in this class
                // body, so it must be declared in another part of this partial class.
                get { return bChecked; }
            }
        }

        /// <summary>
        /// Event arguments for leaving a cell
        /// </summary>
        public class CellLeaveEventArgs : EventArgs
        {
            private UIElement Ctrl;
            private int iGRid = -1;
            private int iGCid = -1;
            private string strColName = string.Empty;

            public CellLeaveEventArgs(int iRowId, int iColid, UIElement Ctr, string strCol)
            {
                iGRid = iRowId;
                iGCid = iColid;
                Ctrl = Ctr;
                strColName = strCol;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }

            public string ColumnName
            {
                get { return strColName; }
            }

            public UIElement Control
            {
                get { return Ctrl; }
            }
        }

        /// <summary>
        /// Event arguments for calculating a column total
        /// </summary>
        public class CalcTotalEventArgs : EventArgs
        {
            private int iGRid = -1;
            private int iGCid = -1;
            private string strColName = string.Empty;

            public CalcTotalEventArgs(int iRowId, int iColid, string strCol)
            {
                iGRid = iRowId;
                iGCid = iColid;
                strColName = strCol;
                // The calculation is on by default, so a handler has to set Calculate to false to
                // skip this total.
                Calculate = true;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }

            public string ColumnName
            {
                get { return strColName; }
            }

            public bool Calculate
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Event arguments for entering a cell
        /// </summary>
        public class CellEnterEventArgs : EventArgs
        {
            private bool bReadonly;
            private UIElement obj;
            private int iGRid = -1;
            private int iGCid = -1;
            private string strColName = string.Empty;

            public CellEnterEventArgs(int iRowId, int iColumnId, UIElement objUIElement, string strCol, bool bRdOnly = false)
            {
                iGRid = iRowId;
                iGCid = iColumnId;
                obj = objUIElement;
                strColName = strCol;
                bReadonly = bRdOnly;
                // This writes the read-only state into a static field on FGrid shared by every
                // grid, so the last cell entered in any grid wins.
                FGrid.m_bCellReadOnly = bRdOnly;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }

            public string ColumnName
            {
                get { return strColName; }
            }

            public UIElement Control
            {
                get { return obj; }
            }

            public bool ReadOnly
            {
                get
                {
                    return bReadonly;
                }
                set
                {
                    bReadonly = value;
                    // The static FGrid flag is kept in step with the instance value, so a handler
                    // that clears ReadOnly also unlocks the cell on the grid side.
                    FGrid.m_bCellReadOnly = value;
                }
            }
        }

        /// <summary>
        /// Event arguments for a double click on a cell
        /// </summary>
        public class DoubleClickEventArgs : EventArgs
        {
            private int iGRid = -1;
            private int iGCid = -1;

            public DoubleClickEventArgs(int iRowId, int iColumnId)
            {
                iGRid = iRowId;
                iGCid = iColumnId;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }
        }

        /// <summary>
        /// Event arguments for a key press in a cell
        /// </summary>
        public class KeyDownEventArgs : EventArgs
        {
            private Key objKey;
            private int iGRid = -1;
            private int iGCid = -1;

            public KeyDownEventArgs(int iRowId, int iColumnId, Key m_K)
            {
                iGRid = iRowId;
                iGCid = iColumnId;
                objKey = m_K;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iGCid; }
            }

            public Key Key
            {
                get { return objKey; }
                // The setter lets a handler replace the key before the grid acts on it.
                set { objKey = value; }
            }
        }

        /// <summary>
        /// Event arguments for a click on a cell
        /// </summary>
        public class ClickEventArgs : EventArgs
        {
            private int iGRid = -1;
            private int iColId = -1;

            public ClickEventArgs(int iRowId, int iColumnId)
            {
                iGRid = iRowId;
                iColId = iColumnId;
            }

            public int RowIndex
            {
                get { return iGRid; }
            }

            public int ColumnIndex
            {
                get { return iColId; }
            }
        }

        /// <summary>
        /// Event arguments for deleting a row
        /// </summary>
        public class RowDeletingEventArgs : EventArgs
        {
            private int iGRid = -1;

            public RowDeletingEventArgs(int iRowId)
            {
                iGRid = iRowId;
            }

            public int RowIndex
            {
                get { return iGRid; }
                // The index can be changed by a handler, so the grid has to read it back after
                // raising the event rather than reuse the value it passed in.
                set { iGRid = value; }
            }
        }

        /// <summary>
        /// Event arguments for inserting a row
        /// </summary>
        public class RowInsertEventArgs : EventArgs
        {
            private int iGRid = -1;

            public RowInsertEventArgs(int iRowId)
            {
                iGRid = iRowId;
            }

            public int RowIndex
            {
                get { return iGRid; }
                // The index can be changed by a handler, so the grid has to read it back after
                // raising the event rather than reuse the value it passed in.
                set { iGRid = value; }
            }
        }

        /// <summary>
        /// Event arguments for editing a master
        /// </summary>
        public class MasterEditEventArgs : EventArgs
        {
            private int m_iMasterTypeId = -1;
            private int m_iMasterId = -1;
            private string m_strName = string.Empty;

            /// <summary>
            /// With this overload Name stays as the empty string.
            /// </summary>
            public MasterEditEventArgs(int iMasterTypeId, int iMasterId)
            {
                m_iMasterTypeId = iMasterTypeId;
                m_iMasterId = iMasterId;
            }

            public MasterEditEventArgs(int iMasterTypeId, int iMasterId, string strName)
            {
                m_iMasterTypeId = iMasterTypeId;
                m_iMasterId = iMasterId;
                m_strName = strName;
            }

            public int MasterTypeId
            {
                get { return m_iMasterTypeId; }
                set { m_iMasterTypeId = value; }
            }

            public int MasterId
            {
                get { return m_iMasterId; }
                set { m_iMasterId = value; }
            }

            public string Name
            {
                get { return m_strName; }
                set { m_strName = value; }
            }
        }

        /// <summary>
        /// Event arguments for a context menu selection
        /// </summary>
        public class ContextMenuEventArgs : EventArgs
        {
            private string strMenuName = string.Empty;

            public ContextMenuEventArgs(string strName)
            {
                strMenuName = strName;
            }

            public string Name
            {
                get { return strMenuName; }
                set { strMenuName = value; }
            }
        }

        /// <summary>
        /// Event arguments for a change of row selection
        /// </summary>
        public class RowSelectionChangedEventArgs : EventArgs
        {
            public RowSelectionChangedEventArgs(int iRowIndex, bool Selected)
            {
                RowIndex = iRowIndex;
                IsSelected = Selected;
            }

            public int RowIndex
            {
                get;
                set;
            }

            public bool IsSelected
            {
                get;
                set;
            }
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Row data used for sorting, compared as text or as number
        /// </summary>
        public class SortData : IComparable
        {
            /// <summary>
            /// Only the row index travels with the key, so the sorted list gives the new row order.
            /// </summary>
            public int iRowIndex;
            public bool bNumeric;
            public string strData;

            public SortData(int iRow, bool bNum, string str)
            {
                iRowIndex = iRow;
                bNumeric = bNum;
                strData = str;
            }

            public int CompareTo(object data2)
            {
                int iResult;
                try
                {
                    SortData sdOther = (SortData)data2;
                    if (!bNumeric)
                    {
                        // This is a culture-sensitive string comparison; a null strData throws
                        // here and lands in the catch.
                        iResult = strData.CompareTo(sdOther.strData);
                    }
                    else
                    {
                        double dThis, dOther;
                        bool bThisNum = double.TryParse(strData, out dThis);
                        bool bOtherNum = double.TryParse(sdOther.strData, out dOther);
                        // Numeric keys compare by value, so "10" sorts after "9", which a text
                        // comparison would not do. Non-numeric keys sort before numeric ones and
                        // compare as text among themselves.
                        if (bThisNum && bOtherNum)
                            iResult = dThis.CompareTo(dOther);
                        else if (bThisNum != bOtherNum)
                            iResult = bThisNum ? 1 : -1;
                        else
                            iResult = string.Compare(strData, sdOther.strData);
                    }
                }
                catch (Exception ex)
                {
                    // A failed comparison shows a message box for every pair that fails, which can
                    // be many during a single sort.
                    System.Windows.MessageBox.Show(ex.Message);
                    // Returning -1 for every failure breaks consistent ordering, since a < b and b
                    // < a can both hold, so sort results with bad data are not stable.
                    iResult = -1;
                }
                return iResult;
            }
        }

        #endregion

        #region Delegates

        public delegate void CalcTotalEventHandler(object sender, CalcTotalEventArgs e);
        public delegate void CellEnterEventHandler(object sender, CellEnterEventArgs e);
        public delegate void CellLeaveEventHandler(object sender, CellLeaveEventArgs e);
        public delegate void CheckedChangedEventHandler(object sender, CheckedChangedEventArgs e);
        public delegate void ClickEventHandler(object sender, ClickEventArgs e);
        public delegate void ContextMenuEventHandler(object sender, ContextMenuEventArgs e);
        public delegate void DoubleClickEventHandler(object sender, DoubleClickEventArgs e);
        public delegate void ForcedCellEnterEventHandler(object sender, CellEnterEventArgs e);
        public delegate void KeyDownEventHandler(object sender, KeyDownEventArgs e);
        public delegate void MasterEditEventHandler(object sender, MasterEditEventArgs e);
        public delegate void MasterOpenReportEventHandler(object sender, MasterEditEventArgs e);
        public delegate void PopupDeleteEventHandler(object sender, ClickEventArgs e);
        /// <summary>
        /// RightClickEventArgs is not declared in this class body.
        /// </summary>
        public delegate void RightClickEventHandler(object sender, RightClickEventArgs e);
        public delegate void RowDeleteEventHandler(object sender, RowDeletingEventArgs e);
        public delegate void RowFillingEventHandler(object sender, RowDeletingEventArgs e);
        public delegate void RowInsertEventHandler(object sender, RowInsertEventArgs e);
        public delegate void RowSelectionChangedEventHandler(object sender, RowSelectionChangedEventArgs e);

        #endregion

        #region Enums

        /// <summary>
        /// Output targets of the grid
        /// </summary>
        public enum Output : byte
        {
            Printer = 0,
            MSExcel = 1,
            OpenOffice = 2,
            PDF = 3,
            Mail = 4,
            CSV = 5,
        }

        /// <summary>
        /// Selection modes of the grid
        /// </summary>
        public enum SelectionMode : byte
        {
            RowHeaderSelect = 0,
            CellSelect = 1,
            FullRowSelect = 2,
        }

        #endregion
    }

    #region GridColumnDetails Class

    /// <summary>
    /// Construction of the grid columns.
    /// Column types created are :
    /// 1) CheckBox
    /// 2) Combobox
    /// 3) Label
    /// 4) TextBox
    /// 5) OptionControl
    /// 6) HyperLink
    /// 7) ListBox
    /// 8) Progress Bar
    /// </summary>
    public class GridColumnDetails : DependencyObject
    {
        #region dependency Properties

        public static DependencyProperty ComboboxSourceProperty = DependencyProperty.Register(
            "ComboboxSource", typeof(object), typeof(GridColumnDetails),
                             new PropertyMetadata(null, OnComboSourceChanged));

        #endregion

        #region Local Variables

        // Filter expression to filter the combo options
        string strFilter = string.Empty;

        #endregion

        #region Event Started

        /// <summary>
        /// Constructor
        /// Enables the field restriction check by default.
        /// </summary>
        public GridColumnDetails()
        {
            // Restriction checks are enabled by default, so callers have to opt out explicitly.
            UseRestriction = true;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// this method is checking to see if the combobox datasource property was changed.
        /// because the datasource only accepts objects this casts the values into a arrayobject and populates the combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected static void OnComboSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridColumnDetails gcd = (GridColumnDetails)sender;

            // A non-null value that is not an array is ignored and leaves ComboDataSource as it
            // was.
            if (e.NewValue != null && e.NewValue is Array)
            {
                // Reference-type arrays such as string[] are used as they are; arrays of value
                // types such as int[] are copied into a new object array.
                object[] arrItems = e.NewValue as object[];
                if (arrItems == null)
                {
                    arrItems = new object[((Array)e.NewValue).Length];
                    ((Array)e.NewValue).CopyTo(arrItems, 0);
                }
                gcd.ComboDataSource = arrItems;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Setting the font to be used for the column
        /// </summary>
        public Focus.Common.DataStructs.FontClass ColumnFormatting
        {
            get;
            set;
        }

        /// <summary>
        /// Dysplays how the column will presents its text
        /// </summary>
        public Focus.Common.DataStructs.ColumnAlignment ColumnAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Display Text for Grid column
        /// </summary>
        public string HeaderText
        {
            get;
            set;
        }

        /// <summary>
        /// Width of column
        /// </summary>
        public double Width
        {
            get;
            set;
        }

        /// <summary>
        /// Frozen flag
        /// </summary>
        public bool Frozen
        {
            get;
            set;
        }

        /// <summary>
        /// Column Type
        /// </summary>
        public GridColumnType ColumnType
        {
            get;
            set;
        }

        /// <summary>
        /// Property name of column which will be getting the value
        /// </summary>
        public string DataPropertyname
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to set Column as readonly
        /// </summary>
        public bool ReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to set Column as invisible
        /// </summary>
        public bool Hidden
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to set Column as super hidden
        /// </summary>
        public bool SuperHidden
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to Sort column while inserting
        /// </summary>
        public bool Sort
        {
            get;
            set;
        }

        /// <summary>
        /// Gets DataType of column
        /// </summary>
        public ColumnDataType DataType
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to show total
        /// </summary>
        public bool ShowTotal
        {
            get;
            set;
        }

        /// <summary>
        /// Datasource for combobox
        /// </summary>
        public object[] ComboDataSource
        {
            get;
            set;
        }

        /// <summary>
        /// Display Value Property name for combobox
        /// </summary>
        public string DisplayMember
        {
            get;
            set;
        }

        /// <summary>
        /// Control value Property name for combobox
        /// </summary>
        public string ValueMember
        {
            get;
            set;
        }

        /// <summary>
        /// Name of Column
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Items To be entered
        /// </summary>
        public ArrayList arrComboItems
        {
            get;
            set;
        }

        /// <summary>
        /// Table name for combobox fill controls
        /// </summary>
        public string TableView
        {
            get;
            set;
        }

        /// <summary>
        /// Display column name for combobox fill controls
        /// </summary>
        public string DisplayColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Primary Column name for combobox fill controls
        /// </summary>
        public string PrimaryColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Option control types
        /// </summary>
        public Focus.Common.DataStructs.OptionControlType OptType
        {
            get;
            set;
        }

        /// <summary>
        /// Property Name for displaying description
        /// </summary>
        public string DisplayPropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to indicate whether the filter is used
        /// </summary>
        public bool CheckFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Filter string for combobox fill controls
        /// </summary>
        public string Filter
        {
            set
            {
                strFilter = value;
                // Any assignment, even an empty string, turns the filter on; CheckFilter has to be
                // reset by hand to turn it off.
                CheckFilter = true;
            }
            get
            {
                return strFilter;
            }
        }

        /// <summary>
        /// Add Combo Items
        /// </summary>
        /// <param name="Item"></param>
        public void Add(object Item)
        {
            // The list is created on first use, so arrComboItems stays null until something is
            // added.
            if (arrComboItems == null)
                arrComboItems = new ArrayList();

            // Duplicates are not filtered out.
            arrComboItems.Add(Item);
        }

        /// <summary>
        /// Index In Array
        /// </summary>
        public int ArrayIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Control Used By column
        /// </summary>
        public UIElement CtrlColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Stores control specific values
        /// </summary>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Container Used By column
        /// </summary>
        public object DataContainer
        {
            get;
            set;
        }

        /// <summary>
        /// Parent of the column
        /// </summary>
        public object Parent
        {
            get;
            set;
        }

        public Brush Color
        {
            get;
            set;
        }

        /// <summary>
        /// Tooltip of the column
        /// </summary>
        public ToolTip Tooltip
        {
            get;
            set;
        }

        /// <summary>
        /// Master type id of master column
        /// </summary>
        public int MasterTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// Name of master column
        /// </summary>
        public string MasterName
        {
            get;
            set;
        }

        /// <summary>
        /// Precision
        /// </summary>
        public int Precision
        {
            get;
            set;
        }

        /// <summary>
        /// Sets or gets flag to use attributes
        /// </summary>
        public bool UseAttributes
        {
            get;
            set;
        }

        /// <summary>
        /// Flags to set Autocomplete combobox
        /// </summary>
        public bool AutoComplete
        {
            get;
            set;
        }

        /// <summary>
        /// Setting the Parent Header 
        /// </summary>
        public string GroupHeader
        {
            get;
            set;
        }

        /// <summary>
        /// Minimum Value
        /// </summary>
        public double Minimum
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum value
        /// </summary>
        public double Maximun
        {
            get;
            set;
        }

        /// <summary>
        /// Increment decrement value
        /// </summary>
        public decimal Increment
        {
            get;
            set;
        }
        /// <summary>
        /// Properties to Access Mandatory fields in AttributeGrid
        /// </summary>
        public bool IsDocument { get; set; }
        public bool IsMandatory { get; set; }
        /// <summary>
        /// Whether column value has mandatory 
        /// </summary>
        public bool Mandatory
        {
            get;
            set;
        }

      
        /// <summary>
        /// Whether column is tree structure or not
        /// </summary>
        public bool TreeStructure
        {
            get;
            set;
        }

        /// <summary>
        /// Image Source to set for control.
        /// </summary>
        public object ImageSource
        {
            get;
            set;
        }

        public bool Customizable
        {
            get;
            set;
        }

        /// <summary>
        /// used to determine if display text should be treated as row merge or not
        /// </summary>
        public bool RowMerge
        {
            get;
            set;
        }

        /// <summary>
        /// Column Header Names for Mandatory field validation
        /// </summary>
        public string MandatoryFields
        {
            get;
            set;
        }

        /// <summary>
        /// Column Value for Mandatory field validation
        /// </summary>
        public string[] MandatoryValues
        {
            get;
            set;
        }

        /// <summary>
        /// IsBarcode
        /// </summary>
        public bool IsBarcode
        {
            get;
            set;
        }

        #region Check Domain Methods

        /// <summary>
        /// Gets and sets whether the column needs to be checked on closing
        /// </summary>
        public bool CheckClosing { get; set; }

        /// <summary>
        /// Gets and sets whether the column needs to be checked with the field restriction object while combobox creation
        /// </summary>
        public bool UseRestriction { get; set; }

        /// <summary>
        /// Gets and sets the group types to include
        /// </summary>
        public Focus.Common.DataStructs.GroupType IncludeGroups { get; set; }

        /// <summary>
        /// Gets and sets the calendar type for date column
        /// </summary>
        public Focus.Common.DataStructs.CalendarType CalType { get; set; }

        /// <summary>
        /// gets and sets the date format
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// This property is used to get the datasource of combobox.
        /// </summary>
        public object ComboboxSource
        {
            get
            {
                return GetValue(ComboboxSourceProperty);
            }
            set
            {
                // The dependency property callback also sets ComboDataSource for arrays, so the
                // explicit assignment below runs after it for the same value.
                SetValue(ComboboxSourceProperty, value);
                // Assigning null gives a null ComboDataSource, while any other value that is not
                // an object array is left to the callback above.
                if (value == null || value is object[])
                    ComboDataSource = (object[])value;
            }
        }
        /// <summary>
        /// TextLenth
        /// </summary>
        public int TextLength { get; set; }

        /// <summary>
        /// sets and gets the character casing values
        /// </summary>
        public byte CharacterCasing { get; set; }

        /// <summary>
        /// Account Type for account number retrieval
        /// </summary>
        public long AccountType { get; set; }

        #endregion
        #endregion
    }
    #endregion
}

/*
 * Edits an advanced filter as an ordered list of grdAdvanceFilterRowExt rows, one per row of the
 * inner grid grdAdvanceFilter, and converts it to and from stored query arrays. Loading runs
 * FilterQuery or AdvanceFilterQuery through LoadQueryIntoAdvanceFilter and AddDefaultFilter to
 * AddAdvanceFilterRow, turning stored operator codes and ids into display labels. Reading runs the
 * other way: CreateAdvFilterQueryWithId walks the rows and maps label text to ids through
 * FilterCommon tables; CreateAdvanceFilterQuery, GetFilterString and the properties all build on
 * its result. The list m_arrLstAdvFilter is the shared state, and its order, each row's Tag, its
 * "grdRowN" name and its grid row index must stay in step. Any removal therefore detaches every
 * row and re-adds them through ArrangeRowsOfGrid. An unfilled row is recognised only by its label
 * texts: "Conjunction", "Operator", "Compare With", and the FIELD and CONTROL enum names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static FControls.FilterClass;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Interaction logic for AdvanceFilterGridExt.xaml
    /// </summary>
    public partial class AdvanceFilterGridExt : Grid
    {
        /// <summary>
        /// Field names recorded by LoadQueryIntoAdvanceFilter for every loaded condition; Clear and
        /// SetAdvanceFilterQuery empty it, and DeleteRowOfGrid removes entries from whichever list
        /// the caller passes in.
        /// </summary>
        public ArrayList m_arrLstControls;
        /// <summary>
        /// Ordered filter rows; index i is grid row i, and the row's Tag and name suffix are i + 1,
        /// so every insert or removal must renumber through ArrangeRowsOfGrid.
        /// </summary>
        ArrayList m_arrLstAdvFilter = new ArrayList();
        /// <summary>
        /// Outcome of the last GetFilterText or CreateAdvFilterQueryWithId run, exposed as Result;
        /// some early null returns leave it unchanged.
        /// </summary>
        bool bResult;
        /// <summary>
        /// Lets Grid_Loaded build its initial empty row only once, and only when no rows exist yet.
        /// </summary>
        bool m_bIsLoaded = false;

        private DynamicFilterFields[] m_CompareWithFieldDataSource;

        /// <summary>
        /// Setting this calls Clear, so every existing condition is discarded and one blank row is
        /// rebuilt with the new source; assign it before loading any filter.
        /// </summary>
        public DynamicFilterFields[] CompareWithFieldDataSource
        {
            get { return m_CompareWithFieldDataSource; }
            set
            {
                m_CompareWithFieldDataSource = value;
                Clear();
            }
        }

        /// <summary>
        /// The getter rebuilds the array from the rows on every read, which can show message boxes
        /// and return null; the setter leaves the rows untouched when given an empty array.
        /// </summary>
        public FilterQuery[] FilterQuery
        {
            get { return GetFilters(); }
            set { LoadFilterQuery(value); }
        }
        /// <summary>
        /// Reports 0 whenever the built filter string is empty, otherwise the number of rows
        /// including closing-parenthesis rows; reading it runs the full validation in
        /// CreateAdvFilterQueryWithId.
        /// </summary>
        public int Length
        {
            get
            {
                if (GetFilterString().Length == 0) { return 0; }
                return m_arrLstAdvFilter.Count;
            }
        }
        /// <summary>
        /// Last query that was assigned or successfully built; Grid_Loaded replays it when the
        /// control first loads with no rows.
        /// </summary>
        private AdvanceFilterQuery[] m_AdvanceFilterQuery;
        public AdvanceFilterQuery[] AdvanceFilterQuery
        {
            // Always builds a fresh array with filter id 0 instead of returning the stored field.
            get { return CreateAdvFilterQueryWithId(0); }
            set
            {
                m_AdvanceFilterQuery = value;
                // The value is stored before it is applied, so if applying it leaves no rows,
                // Grid_Loaded can apply it again later.
                SetAdvanceFilterQuery(value);
            }
        }
        public string FilterString
        {
            get { return GetFilterString(); }
        }

        public string DisplayFilterText
        {
            get { return GetFilterText(); }
        }
        /// <summary>
        /// When true, an empty or incomplete filter shows an error message; when false, the same
        /// cases return null or an empty string with no message.
        /// </summary>
        public Boolean IsConditionMandatory { get; set; }
        public Boolean Result
        {
            get { return bResult; }
        }
        private List<ComboTreeViewModel> m_FilterDataSourceExt;
        public List<ComboTreeViewModel> FilterDataSourceExt
        {
            get { return m_FilterDataSourceExt; }
            // Pushes the new tree source into every existing row; rows created later receive it in
            // AddAdvanceFilterRow.
            set
            {
                m_FilterDataSourceExt = value;
                if (m_arrLstAdvFilter != null && m_arrLstAdvFilter.Count > 0)
                {
                    for (int k = 0; k < m_arrLstAdvFilter.Count; k++)
                        ((grdAdvanceFilterRowExt)m_arrLstAdvFilter[k]).FilterDataSourceExt = m_FilterDataSourceExt;
                }
            }
        }
        /// <summary>
        /// Defaults to false; the value is copied into a row only when the row is created, so
        /// changing it later leaves existing rows as they are.
        /// </summary>
        public static readonly DependencyProperty CanSelectGroupProperty = DependencyProperty.Register("CanSelectGroup", typeof(bool), typeof(AdvanceFilterGridExt), new UIPropertyMetadata(false));
        public bool CanSelectGroup
        {
            get
            {
                return (bool)GetValue(CanSelectGroupProperty);
            }
            set
            {
                SetValue(CanSelectGroupProperty, value);
            }
        }

        public AdvanceFilterGridExt()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Removes every condition and always ends with exactly one fresh blank row, so the control
        /// is never left without an editable row.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                grdAdvanceFilterRowExt objowAdvFilter = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[i];
                UnregisterName(objowAdvFilter.Name);
                Children.Remove(objowAdvFilter);
            }
            grdAdvanceFilter.Children.Clear();
            this.RowDefinitions.Clear();//Added for bugid: 59634
            m_arrLstAdvFilter.Clear();
            if (m_arrLstControls != null) m_arrLstControls.Clear();
            // Adding the blank row last gives it Tag 1, name "grdRow1" and grid row 0, because the
            // list is empty at this point.
            AddAdvanceFilterRow();
        }
        /// <summary>
        /// Appends a blank row at the end and returns it for the caller to fill. The number is
        /// one-based: with two rows already present, the new row gets Tag 3, name "grdRow3" and
        /// grid row index 2.
        /// </summary>
        public grdAdvanceFilterRowExt AddAdvanceFilterRow()
        {
            grdAdvanceFilterRowExt grdRow = new grdAdvanceFilterRowExt();
            grdRow.FilterDataSourceExt = m_FilterDataSourceExt;
            grdRow.CanSelectGroup = this.CanSelectGroup;
            // The compare-field combo is filled only when a flat field list is supplied; otherwise
            // the row uses FilterDataSourceExt for field comparisons.
            if (CompareWithFieldDataSource != null)
            {
                grdRow.cboCompareField.DisplayMemberPath = "FieldHeader";
                grdRow.cboCompareField.SelectedValuePath = "Id";
                grdRow.cboCompareField.ItemsSource = CompareWithFieldDataSource;
                grdRow.CompareWithFieldDataSource = CompareWithFieldDataSource;

            }
            grdRow.Tag = m_arrLstAdvFilter.Count + 1;
            int rowNum = m_arrLstAdvFilter.Count + 1;//Added for bugid: 59634
            grdRow.Name = "grdRow" + rowNum;

            RowDefinition rd = new RowDefinition();
            // A default GridLength has the Auto unit, so each row sizes to its content.
            rd.Height = new GridLength();
            grdAdvanceFilter.RowDefinitions.Add(rd);

            Grid.SetRow(grdRow, m_arrLstAdvFilter.Count);

            // RegisterName throws when the name is already registered in the scope, so any earlier
            // owner of the name is unregistered first.
            if (grdAdvanceFilter.FindName(grdRow.Name) != null) grdAdvanceFilter.UnregisterName(grdRow.Name);

            grdAdvanceFilter.RegisterName(grdRow.Name, grdRow);
            grdAdvanceFilter.Children.Add(grdRow);

            // The list is appended after the grid so that Count above still gives the zero-based
            // row index of the new row.
            m_arrLstAdvFilter.Add(grdRow);

            return grdRow;
        }

        public void AddDefaultFilter(ComboTreeViewModel SelectedField, String strConjunction, String strFieldHeader, String strOperator, String strCompareWith, String strValue, int iValue, object SelectedValue, string DefaultFilterControlName = "")
        {
            // Shortcut for non-group selections: forwards with isGroupSelected set to false.
            AddDefaultFilter(SelectedField, strConjunction, strFieldHeader, strOperator, strCompareWith, strValue, iValue, SelectedValue, false, DefaultFilterControlName);
        }
        /// <summary>
        /// Builds a filled row from display strings. Blank rows are pruned first so the new
        /// condition does not sit behind an unused row. Empty field, operator, compare-with and
        /// value strings produce a closing-parenthesis row. An empty compare-with and value produce
        /// an operator-only row such as Is Blank. Anything else produces a full row. Compare-with
        /// and value are then resolved inside a try block whose catch swallows every error.
        /// </summary>
        public void AddDefaultFilter(ComboTreeViewModel SelectedField, String strConjunction, String strFieldHeader, String strOperator, String strCompareWith, String strValue, int iValue, object SelectedValue, bool isGroupSelected, string DefaultFilterControlName = "")
        {
            RemovingUnChangedRowsInGrid(ref grdAdvanceFilter); //Added for bugid 57965
            grdAdvanceFilterRowExt objRow = AddAdvanceFilterRow();
            objRow.DefaultFilterControlName = DefaultFilterControlName;
            // Zero or negative iValue keeps whatever the new row starts with instead of
            // overwriting it.
            if (iValue > 0)
                objRow.iValue = iValue;
            objRow.IsGroupSelected = isGroupSelected;
            // Count already includes the row just added, so a count above 1 means this is not the
            // first condition.
            if (m_arrLstAdvFilter.Count > 1)
            {
                objRow.lblConjunction.Content = AddTextBlock(strConjunction);
            }
            else
            {
                // The first row must begin the expression: "AND" or "OR" passed for it becomes
                // "WHERE", while "WHERE(" is kept so an opening parenthesis is not lost.
                if (strConjunction == "WHERE" || strConjunction == "WHERE(")
                {
                    objRow.lblConjunction.Content = AddTextBlock(strConjunction);
                }
                else
                {
                    objRow.lblConjunction.Content = AddTextBlock("WHERE");
                }
            }
            if (strFieldHeader == "" && strOperator == "" && strCompareWith == "" && strValue == "")
            {//Added for bugid 57974
                // A closing-parenthesis row shows only ")"; its other labels are hidden, and
                // RemovingUnChangedRowsInGrid and the query builders recognise it by this text.
                objRow.lblConjunction.Content = AddTextBlock(")");
                objRow.lblSelectField.Visibility = System.Windows.Visibility.Collapsed;
                objRow.lblSelectOperator.Visibility = System.Windows.Visibility.Collapsed;
                objRow.lblCompareWith.Visibility = System.Windows.Visibility.Collapsed;
                objRow.lblCompareText.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (strCompareWith == "" && strValue == "")
            {//Added for bugid 57740, 54961
                // Operator-only rows hide the compare labels; SelectedField must be non-null here
                // because its Id is read for the label tag.
                objRow.lblSelectField.Content = AddTextBlock(strFieldHeader);
                // The field node's Id in lblSelectField.Tag marks the row as having a field;
                // DeleteRowOfGrid only reads the field name when this tag is set.
                objRow.lblSelectField.Tag = SelectedField.Id;
                objRow.lblSelectOperator.Content = AddTextBlock(strOperator);
                objRow.lblCompareWith.Visibility = System.Windows.Visibility.Collapsed;
                objRow.lblCompareText.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                objRow.lblSelectField.Content = AddTextBlock(strFieldHeader);
                objRow.lblSelectField.Tag = SelectedField.Id;
                objRow.lblSelectOperator.Content = AddTextBlock(strOperator);
                objRow.lblCompareWith.Content = AddTextBlock(strCompareWith);
                // Both the label and cboCompareWith are set, because later code reads the label
                // text and, for the Begin With and Contains operators, the combo's SelectedIndex.
                objRow.cboCompareWith.Text = strCompareWith;
                objRow.lblCompareText.Content = AddTextBlock(strValue);
                objRow.CompareWithValue = strValue;
            }
            // These are assigned after the labels, so the row's state matches what was displayed.
            objRow.SelectedValue = SelectedValue;
            objRow.SelectedField = SelectedField;
            objRow.SelectedOperator = strOperator;
            try
            {
                if (!string.IsNullOrEmpty(strCompareWith))
                {
                    // Enum.Parse is case-sensitive and throws on an unknown name; the empty catch
                    // below absorbs that, and the row keeps its labels but not its compare type.
                    objRow.SelectedCompareWith = (CompareWith)Enum.Parse(typeof(CompareWith), strCompareWith);
                }
                if (objRow.SelectedCompareWith == CompareWith.FIELD)
                {
                    // Without a flat field list, the compare field is looked up in the tree by
                    // strValue. The parent id comes from the row's current compare field, and
                    // Convert.ToInt32 turns a null into 0.
                    if (CompareWithFieldDataSource == null)
                    {
                        ComboTreeViewModel obj = FilterCommon.GetSelectedField(m_FilterDataSourceExt, strValue, Convert.ToInt32(objRow?.SelectedCompareField?.DynamicField?.ParentId));
                        if (obj != null && obj.DynamicField != null)
                        {
                            objRow.SelectedCompareField = obj;
                        }
                    }
                    else
                    {
                        DynamicFilterFields fields = null;
                        // Matching either FieldName or FieldHeader lets stored values written in
                        // either form resolve; the label is then switched to the header.
                        fields = (from p in CompareWithFieldDataSource where p.FieldName == strValue || p.FieldHeader == strValue select p).FirstOrDefault();
                        if (fields != null)
                        {
                            objRow.lblCompareText.Content = AddTextBlock(fields.FieldHeader);
                            objRow.CompareWithValue = fields.FieldHeader;
                        }
                        // SelectedValue is set even when no field matched;
                        // CreateAdvFilterQueryWithId tests it with "is DynamicFilterFields" and
                        // otherwise falls back to SelectedCompareField.
                        objRow.SelectedValue = fields;
                    }
                }
                else if (objRow.SelectedCompareWith == CompareWith.DATE_RANGE)
                {
                    // For a date range, the stored value is the numeric id of a range entry; text
                    // that does not parse leaves the id at 0. If no entry matches, reading Title
                    // throws and the catch ends the method with the value labels unchanged.
                    int iDateId = 0;
                    Int32.TryParse(Convert.ToString(strValue), out iDateId);
                    ComboTreeViewModel obj = FilterCommon.GetSelectedField(objRow.DateRangeItemsSource, iDateId, Convert.ToInt32(SelectedField?.DynamicField?.ParentId)); //Added For bugid 58815
                    objRow.SelectedValue = obj;
                    objRow.lblCompareText.Content = AddTextBlock(obj.Title);
                    objRow.CompareWithValue = obj.Title;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unregisters the names of all rows of the Grid and removes them from the grid's children.
        /// </summary>
        /// <param name="grd">Currente grid whose rows are to be removed.</param>

        private void UnregisterNamesOfGrid(ref Grid grd)
        {
            // Detaches every row from grd and drops its name but keeps the list intact; callers
            // either re-add the rows with ArrangeRowsOfGrid or discard them.
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                grdAdvanceFilterRowExt objowAdvFilter = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[i];
                grd.UnregisterName(objowAdvFilter.Name);
                grd.Children.Remove(objowAdvFilter);
            }
        }

        /// <summary>
        /// Re-adds the rows in list order and renumbers Tag and name from the index. For example,
        /// after the second of three rows is removed, the former "grdRow3" becomes "grdRow2" at
        /// grid row 1, so names stay one-based and without gaps.
        /// </summary>
        private void ArrangeRowsOfGrid(ref Grid grd)
        {
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                grdAdvanceFilterRowExt objowAdvFilter = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[i];
                objowAdvFilter.Tag = i + 1;
                int rowNum = i + 1;
                objowAdvFilter.Name = "grdRow" + rowNum;

                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength();
                grd.RowDefinitions.Add(rd);
                Grid.SetRow(objowAdvFilter, i);
                grd.RegisterName(objowAdvFilter.Name, objowAdvFilter);
                grd.Children.Add(objowAdvFilter);
            }
        }

        /// <summary>
        /// Removes rows that still show placeholder text so that loaded conditions are not mixed
        /// with unused rows. Rows with Is Blank, Is Not Blank, Begin With or Does Not Begin With
        /// operators are never removed here. Scanning stops at the first closing-parenthesis row.
        /// </summary>
        private void RemovingUnChangedRowsInGrid(ref Grid grd)
        {
            int iRowsCount = m_arrLstAdvFilter.Count;
            if (iRowsCount >= 1)
            {
                // i is the shrinking bound and j the cursor. Example: rows [blank, "AND x = 1"]: j
                // = 0 removes the blank row, then i becomes 1 and j becomes -1, so the loop
                // re-checks index 0, now "AND x = 1", and keeps it.
                for (int i = m_arrLstAdvFilter.Count, j = 0; j < i; j++)
                {
                    grdAdvanceFilterRowExt grd1 = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[j];

                    //Added for bugid 57974
                    if (((TextBlock)grd1.lblConjunction.Content).Text == ")")
                    {
                        // This returns rather than continues, so rows after a closing parenthesis
                        // are never pruned.
                        return;
                    }
                    if (grd1.SelectedOperator != "Is Blank" && grd1.SelectedOperator != "Is Not Blank"
                    && grd1.SelectedOperator != "Begin With" && grd1.SelectedOperator != "Does Not Begin With")
                    {
                        // A row with no placeholder label is complete and kept; a row with any
                        // placeholder is removed.
                        if (!(((TextBlock)grd1.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)grd1.lblSelectField.Content).Text == CompareWith.FIELD.ToString()
                        || grd1.SelectedOperator == "Operator" || ((TextBlock)grd1.lblCompareWith.Content).Text == "Compare With"
                        || ((TextBlock)grd1.lblCompareText.Content).Text == CompareWith.CONTROL.ToString()))
                            continue;
                        // Every removal detaches all rows, removes one and re-adds the rest,
                        // keeping names and grid indexes consecutive.
                        UnregisterNamesOfGrid(ref grd);
                        m_arrLstAdvFilter.Remove(grd1);
                        ArrangeRowsOfGrid(ref grd);
                        i--;
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all rows with the given stored conditions; an empty array leaves the current
        /// rows as they are. Each field is looked up by name with parent id 0, and a condition
        /// whose field is not found adds no row, except closing-parenthesis rows.
        /// </summary>
        public void LoadFilterQuery(FilterQuery[] objLstFilterQuery)
        {
            if (objLstFilterQuery.Length != 0)
            {
                if (m_arrLstAdvFilter.Count > 0)
                {
                    UnregisterNamesOfGrid(ref grdAdvanceFilter);
                    // Row definitions are removed in step with the list so that the reloaded rows
                    // start at grid row 0.
                    grdAdvanceFilter.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
                    m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                }
                foreach (FilterQuery objQuery in objLstFilterQuery)
                {
                    ComboTreeViewModel fld = FilterCommon.GetSelectedField(FilterDataSourceExt, objQuery.FieldName, 0);
                    LoadQueryIntoAdvanceFilter(objQuery, null, fld);
                }
            }
        }

        /// <summary>
        /// Turns one stored condition into a row. Operator symbols are mapped to display labels,
        /// for example "&lt;&gt;" to "Not Equal to" and "=''" to "Is Blank". For compare-with
        /// CONTROL, the stored id becomes display text through CheckFieldAndGetName. The field's
        /// control type then decides which iValue and SelectedValue reach AddDefaultFilter.
        /// </summary>
        void LoadQueryIntoAdvanceFilter(FilterQuery objQuery, AdvanceFilterQuery AdvFilterQuery, ComboTreeViewModel fld)
        {
            string strConjunction = objQuery.Conjunction;
            // A closing parenthesis needs no field, so it is added before the field check that
            // would otherwise drop it.
            if (strConjunction == ")")
            {
                AddDefaultFilter(null, strConjunction, "", "", "", "", 0, null);
                return;
            }
            // Any other condition whose field cannot be resolved is silently skipped.
            if (fld == null || fld.DynamicField == null)
                return;

            DynamicFilterFields fld1 = fld.DynamicField;
            string filedname = String.Empty;
            bool isGroupSelected = false;

            if (fld1 != null)
            {
                filedname = fld1.FieldHeader;
            }

            if (m_arrLstControls == null) m_arrLstControls = new ArrayList();
            m_arrLstControls.Add(objQuery.FieldName);

            string strOperator = objQuery.Operator;
            string strCompareWith = objQuery.CompareWith;
            string strCompareValue = "";

            // Keys must cover every stored operator; an operator not in this table makes the
            // lookup below return null, and its ToString call then throws.
            Hashtable htbl = new Hashtable();
            htbl.Add("=", "Equal to");
            htbl.Add("<>", "Not Equal to");
            htbl.Add("<", "Less than");
            htbl.Add(">", "Greater than");
            htbl.Add("<=", "Less than or equal to");
            htbl.Add(">=", "Greater than or equal to");
            htbl.Add("=''", "Is Blank");
            htbl.Add("<>''", "Is Not Blank");
            htbl.Add("LIKE", "Begin With");
            htbl.Add("NOT LIKE", "Does Not Begin With");
            htbl.Add("LIKE LOWER(N'%", "Contains");

            if (strConjunction != ")")
            {
                if (strOperator != "Operator")
                {
                    strOperator = htbl[strOperator].ToString();
                }

                if (strCompareWith == CompareWith.CONTROL.ToString())
                {
                    // When the field type is not handled, or the lookup fails, the raw stored
                    // value is shown instead.
                    if (!CheckFieldAndGetName(fld, ref strCompareValue, objQuery.CompareValue, ref isGroupSelected))
                    {
                        strCompareValue = objQuery.CompareValue;
                    }
                }
                else
                {
                    strCompareValue = objQuery.CompareValue;
                }
            }

            // Blank checks carry no compare-with or value, so AddDefaultFilter builds an
            // operator-only row for them.
            if (strOperator == "Is Blank" || strOperator == "Is Not Blank")//Updated for bugid:59135
            {
                AddDefaultFilter(fld, strConjunction, filedname, strOperator, "", "", 0, null);
            }
            //Added for bugid:43165
            else if (strOperator == "Begin With" || strOperator == "Does Not Begin With")
            {
                // Begin With operators keep the text value and skip the control-type lookups
                // below.
                AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, null);
            }
            else if (strCompareWith == CompareWith.CONTROL.ToString() && fld1 != null)
            {
                //Control
                if (fld1.ControlType == FilterControlType.OptionControl)
                {
                    // For option controls, the stored value must be numeric: Convert.ToInt32
                    // throws FormatException otherwise, and nothing here catches it. The group
                    // flag found by CheckFieldAndGetName travels with the row.
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), null, isGroupSelected);
                }
                else if (fld1.ControlType == FilterControlType.ComboBox)
                {
                    //IYAppLookUp, ActionItemLookUp DataType
                    if (fld1.MasterDataType != MasterDataType.IYAPP_LOOKUP && fld1.MasterDataType != MasterDataType.ACTIONITEM_LOOKUP &&
                        fld1.MasterDataType != MasterDataType.PERSONNEL_COMBO)
                    {
                        // For ordinary combo boxes, the numeric id becomes iValue and the raw id
                        // string becomes SelectedValue; the label shows the name found in the
                        // combo items.
                        AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), objQuery.CompareValue);
                    }
                    else if (fld1.MasterDataType == MasterDataType.IYAPP_LOOKUP)//IYAppLookUp DatType
                    {
                        // IYAPP_LOOKUP and PERSONNEL_COMBO values pass iValue 0 so
                        // AddDefaultFilter keeps the row's default, and the raw stored value
                        // becomes SelectedValue.
                        AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, objQuery.CompareValue);
                    }
                    else if (fld1.MasterDataType == MasterDataType.PERSONNEL_COMBO)//Personnel Combo Dat Type
                    {
                        AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, objQuery.CompareValue);
                    }
                    else//ActionItemLookUp DataType
                    {
                        // ACTIONITEM_LOOKUP, the remaining combo type, carries both the numeric id
                        // and the raw value, like ordinary combo boxes.
                        AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), objQuery.CompareValue);
                    }
                }
                else if (fld1.ControlType == FilterControlType.FComboBox)
                {
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), objQuery.CompareValue);
                }
                else if (fld1.ControlType == FilterControlType.TimePicker)
                {
                    // Time and date values are stored as integers, so iValue carries that number
                    // while the label shows the formatted text from CheckFieldAndGetName.
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), null);
                }
                else if (fld1.ControlType == FilterControlType.DatePicker)
                {
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, Convert.ToInt32(objQuery.CompareValue), null);
                }
                else if (fld1.ControlType == FilterControlType.TreeComboBox)
                {
                    // For tree combos, the stored id is looked up under the field's parent. When
                    // found, the node's Title is shown, its Id becomes iValue and the node itself
                    // becomes SelectedValue; otherwise the raw text is shown.
                    ComboTreeViewModel obj = FilterCommon.GetSelectedField(fld1.TreeViewSettings.TreeViewModelSource, Convert.ToInt32(objQuery.CompareValue), Convert.ToInt32(fld?.DynamicField?.ParentId));
                    if (obj != null)
                    {
                        AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, obj.Title, obj.Id, obj);
                        return;
                    }
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, null);
                }
                else //Blank control type
                {
                    AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, null);
                }
            }
            else
            {
                // VALUE, FIELD and DATE_RANGE conditions pass the raw value; AddDefaultFilter
                // itself resolves FIELD and DATE_RANGE values into display text.
                AddDefaultFilter(fld, strConjunction, filedname, strOperator, strCompareWith, strCompareValue, 0, null);
            }
        }

        /// <summary>
        /// Runs the full row validation with filter id 0, which can show message boxes, then
        /// formats the result through FilterCommon; a failed validation passes null on.
        /// </summary>
        public string GetFilterString()
        {
            AdvanceFilterQuery[] objAdvFilter = CreateAdvFilterQueryWithId(0);
            return GetFilterString(objAdvFilter);
        }

        public string GetFilterString(AdvanceFilterQuery[] objAdvFilter)
        {
            return FilterCommon.GetFilterString(objAdvFilter);
        }

        /// <summary>
        /// Returns an empty string when the row has no field node or the node has no field
        /// definition.
        /// </summary>
        private string GetFieldName(grdAdvanceFilterRowExt AdvFilterRow)
        {
            if (AdvFilterRow.SelectedField != null && AdvFilterRow.SelectedField.DynamicField != null)
            {
                return AdvFilterRow.SelectedField.DynamicField.FieldName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds human-readable filter text directly from the row labels. It returns null when
        /// parentheses are unbalanced, and an empty string for a single untouched row, for an
        /// edited but incomplete row (after a message) or on any exception. Example: "WHERE",
        /// parent "Order", field "Qty", "Greater than", VALUE, "5" gives "WHERE Order Qty &gt; 5 ".
        /// Unlike LoadQueryIntoAdvanceFilter, "Not Equal to" is written here as "!=".
        /// </summary>
        public string GetFilterText()
        {
            if (!IsValidFilter())
            //returns the filter text which combines all the items as a string
            {
                return null;
            }
            else
            {
                if(m_arrLstAdvFilter.Count == 1) 
                {
                    grdAdvanceFilterRowExt Tag = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[0];
                    if (Tag.SelectedOperator == "Operator" && (((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction")
                        && (((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString() && (((TextBlock)Tag.lblCompareWith.Content).Text == "Compare With")
                        && (((TextBlock)Tag.lblCompareText.Content).Text == CompareWith.CONTROL.ToString())))
                    {
                        // The single-row check matches only a completely untouched row; the
                        // message appears only when a condition is required.
                        if(IsConditionMandatory)
                        {
                            FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        return "";
                    }
                }
                    StringBuilder sb = new StringBuilder();

                Hashtable htbl = new Hashtable();
                htbl.Add("Equal to", "=");
                htbl.Add("Not Equal to", "!=");
                htbl.Add("Less than", "<");
                htbl.Add("Greater than", ">");
                htbl.Add("Less than or equal to", "<=");
                htbl.Add("Greater than or equal to", ">=");
                htbl.Add("Is Blank", "=''");
                htbl.Add("Is Not Blank", "<>''");
                htbl.Add("Begin With", "LIKE ");
                htbl.Add("Does Not Begin With", "NOT LIKE ");
                htbl.Add("Contains", "LIKE LOWER('%");
                try
                {
                    int rowCnt = 0;
                    foreach (grdAdvanceFilterRowExt Tag in m_arrLstAdvFilter)
                    {

                    // Rows still on the "Conjunction" placeholder are skipped without being
                    // counted as errors.
                    if (((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction")
                        continue;

                    // A closing-parenthesis row writes only ")" because it holds no field or
                    // operator.
                    if (((TextBlock)Tag.lblConjunction.Content).Text == ")")
                    {
                        sb.Append(") ");
                        continue;
                    }

                    // A row without an operator blocks the result only if the user changed it, so
                    // a leftover blank row does not cause an error.
                    if (Tag.SelectedOperator == null || Tag.SelectedOperator == "Operator")
                    {
                        if (Tag.IsRowChanged)
                        {
                            rowCnt++;
                        }
                        continue;
                    }
                    sb.Append(((TextBlock)Tag.lblConjunction.Content).Text + " ");
                    if (Tag.SelectedField != null)
                    {
                        if (Tag.SelectedField.Parent != null)
                            sb.Append(Tag.SelectedField.Parent.Title + " ");
                    }
                    string fieldMasterDataType = ((TextBlock)Tag.lblSelectField.Content).Text;

                    // Contains compares case-insensitively, so the field is wrapped in LOWER() to
                    // match the "LIKE LOWER('%" prefix from the table.
                    if (Tag.SelectedOperator != "Contains") //Added for bugid 58815
                        sb.Append(string.Format("{0} ", fieldMasterDataType));
                    else
                        sb.Append(string.Format("LOWER({0}) ", fieldMasterDataType));

                    string operators = Tag.SelectedOperator;
                    if (htbl.Contains(operators))
                        operators = (string)htbl[operators];
                    sb.Append(operators);
                    string strValue = ((TextBlock)Tag.lblCompareText.Content).Text;


                    if (Tag.SelectedOperator == "Begin With" || Tag.SelectedOperator == "Does Not Begin With") //Added for bugid:43165,57520
                    {
                        // cboCompareWith index 0 means the value is literal text: "Begin With" on
                        // "ab" gives "LIKE 'ab%' ". Any other index writes the label unquoted, for
                        // example a field name.
                        if (Tag.cboCompareWith.SelectedIndex == 0)//Compaere with Control
                        {
                            sb.Append("'" + ((TextBlock)Tag.lblCompareText.Content).Text + "%' ");
                        }
                        else
                        {
                            sb.Append(" " + ((TextBlock)Tag.lblCompareText.Content).Text + " ");
                        }
                    }
                    else if (Tag.SelectedOperator == "Contains") //Added for bugid:43165,57520
                    {
                        
                        // The table already opened "LOWER('%", so a literal value closes it: "abc"
                        // gives "LIKE LOWER('%abc%') ".
                        if (Tag.cboCompareWith.SelectedIndex == 0)//Compaere with Control
                        {
                            sb.Append(((TextBlock)Tag.lblCompareText.Content).Text + "%') ");
                        }
                        else
                        {
                            sb.Append(" " + ((TextBlock)Tag.lblCompareText.Content).Text + " ");
                        }
                    }
                    //Updated for bugid 59135
                    else if (Tag.SelectedOperator == "Is Blank" || Tag.SelectedOperator == "Is Not Blank")
                    {
                        // Blank checks already have the full comparison in the operator text, such
                        // as "=''", so only a separator is added.
                        sb.Append(" ");
                    }
                    else if (((TextBlock)Tag.lblCompareWith.Content).Text == CompareWith.FIELD.ToString())
                    {
                        // Field and VALUE comparisons are written unquoted; every remaining
                        // compare type, such as a control or a date range, is quoted as text.
                        sb.Append(" " + ((TextBlock)Tag.lblCompareText.Content).Text + " ");
                    }
                    else if (((TextBlock)Tag.lblCompareWith.Content).Text == CompareWith.VALUE.ToString())
                    {
                        sb.Append(" " + strValue + " ");
                    }
                    else
                    {
                        sb.Append(" '" + ((TextBlock)Tag.lblCompareText.Content).Text + "' ");
                    }
                }

                // Any changed but incomplete row rejects the whole text even if the other rows are
                // valid.
                if (rowCnt > 0)
                {
                    FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        bResult = false;
                        return "";
                }
                }
                catch (Exception ex)
                {
                    // Any exception is traced through General.TraceError and yields an empty
                    // string with Result false.
                    bResult = false;
                    General.TraceError(ex.Message);
                    sb.Remove(0, sb.Length);
                    return sb.ToString();
                }
                bResult = true;
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the row's zero-based position, or -1 if the row is not in this control; 0
        /// identifies the row that must carry the WHERE conjunction.
        /// </summary>
        internal int CheckConjunctions(grdAdvanceFilterRowExt obj)
        {
            return m_arrLstAdvFilter.IndexOf(obj);
        }

        /// <summary>
        /// Returns true when it finds a problem, false when the filter looks well formed. It stops
        /// at the first row that still shows a placeholder for its operator type; the error message
        /// appears only when there are several rows, so a single untouched row returns true
        /// silently. Parentheses are checked only after every row passes.
        /// </summary>
        public bool CheckFilterFormat()
        {
            int cnt = 0;
            foreach (grdAdvanceFilterRowExt Tag in m_arrLstAdvFilter)
            {
                // Each label counts at most once for "(" and once for ")": "WHERE(", "AND", ")"
                // give 1, 1, 0, which is balanced.
                if (((TextBlock)Tag.lblConjunction.Content).Text.Contains('('))
                {
                    cnt++;
                }
                if (((TextBlock)Tag.lblConjunction.Content).Text.Contains(')'))
                {
                    cnt--;
                }
                // A closing-parenthesis row has no field or operator labels to check.
                if (((TextBlock)Tag.lblConjunction.Content).Text == ")")
                            continue;

                //Added bugid 57965
                if (Tag.SelectedOperator == "Is Blank" || Tag.SelectedOperator == "Is Not Blank")
                {
                    // Blank checks need only a conjunction and a field, because they have no
                    // compare-with or value.
                    if (!(((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString()))
                        continue;

                    if (m_arrLstAdvFilter.Count > 1)
                    {
                        FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    return true;
                }//Added for bugid:43478
                else if (Tag.SelectedOperator == "Begin With" || Tag.SelectedOperator == "Does Not Begin With")
                {
                    //Added bugid 57974
                    if (!(((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString()
                        || ((TextBlock)Tag.lblCompareText.Content).Text == CompareWith.CONTROL.ToString()))
                        continue;

                    // A Begin With row reaching this point is missing its conjunction, field or
                    // value; its compare-with label is not checked.
                    if (m_arrLstAdvFilter.Count > 1)
                    {
                        FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    return true;
                }
                else
                {
                    //Added for bugid:57740, 54961
                    if (!(((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString()
                        || Tag.SelectedOperator == "Operator" || ((TextBlock)Tag.lblCompareWith.Content).Text == "Compare With"
                        || ((TextBlock)Tag.lblCompareText.Content).Text == CompareWith.CONTROL.ToString()))
                        continue;

                    // Other operators need all four labels filled, including the operator and the
                    // compare-with.
                    if (m_arrLstAdvFilter.Count > 1)
                    {
                        FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    return true;
                }
            }
            // Only reached when every row passed, so the parenthesis message never hides a row
            // error.
            if (cnt != 0)
            {
                FMessageBox.Show("Paranthesis mismatch in Advance Filter. Please verify them"
                    , "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return true;
            }
            return false;
        }

        public ArrayList GetAdvanceFilters()
        {
            // Returns the live row list itself; changing it directly bypasses the renumbering and
            // grid updates done by the other methods.
            return m_arrLstAdvFilter;
        }

        public FilterQuery[] GetFilters(Int32 iFilterId)
        {
            return CreateAdvanceFilterQuery(iFilterId);
        }

        public FilterQuery[] GetFilters()
        {
            return CreateAdvanceFilterQuery(0);
        }
        /// <summary>
        /// Joins all conjunction labels and compares the number of "(" with the number of ")". Only
        /// the counts are compared, not their order, and a mismatch is the only case that returns
        /// false.
        /// </summary>
        public bool IsValidFilter()
        {
            StringBuilder sb = new StringBuilder();
            foreach (grdAdvanceFilterRowExt Tag in m_arrLstAdvFilter)
            {
                sb.AppendFormat("{0} ", ((TextBlock)Tag.lblConjunction.Content).Text);
            }
            string allConjunctions = sb.ToString();

            if (allConjunctions.Contains("(") || allConjunctions.Contains(")"))
            {
                int cntLeft = 0;
                int CntRight = 0;
                foreach (var item in allConjunctions.ToCharArray())
                {
                    if (item == '(')
                    {
                        cntLeft++;
                    }
                    else if (item == ')')
                    {
                        CntRight++;
                    }
                }
                if (cntLeft != CntRight)
                {
                    FMessageBox.Show("Condition contains wrong syntax, Can not proceed further", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        #region Private Functions
        /// <summary>
        /// check field and Gets compare text of the grdAdvanceFilterRow Text 
        /// for control type as ComboBox & MasterDataType as IYAppLookUp or ActionItemLookUp or PersonnelCombo .
        /// </summary>
        /// <param name="SelectedField">SelectedField.</param>
        /// <param name="strCompareText">Compare text.</param>
        /// <param name="obj">GridAdvanceFilterRow Object.</param>

        private bool CheckFieldAndGetId(DynamicFilterFields SelectedField, ref string strCompareText, grdAdvanceFilterRowExt obj)
        {
            if (SelectedField.ControlType == FilterControlType.ComboBox)
            {
                //ActionItemLookUp & PersonnelCombo DataType
                //Modified for bugid:43478
                if (SelectedField.MasterDataType == MasterDataType.ACTIONITEM_LOOKUP ||
                    SelectedField.MasterDataType == MasterDataType.PERSONNEL_COMBO)
                {
                    // ACTIONITEM_LOOKUP and PERSONNEL_COMBO store the row's SelectedValue as text.
                    strCompareText = Convert.ToString(obj.SelectedValue);
                    return true;
                }
                else if (SelectedField.MasterDataType == MasterDataType.IYAPP_LOOKUP)
                {
                    // IYAPP_LOOKUP sets the text but returns false, so CreateAdvFilterQueryWithId
                    // puts the label text back.
                    strCompareText = Convert.ToString(obj.SelectedValue);
                    return false;
                }
            }
            else
            {
                if (SelectedField.ControlType == FilterControlType.OptionControl)
                {
                    // Option, date, time and tree controls all store the row's integer iValue, for
                    // example 42 becomes "42".
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterControlType.DatePicker)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterControlType.TimePicker)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterControlType.CheckBox)
                {
                    // strCompareText arrives as the label text, so "True" becomes "1" and every
                    // other text becomes "0".
                    strCompareText = strCompareText == "True" ? "1" : "0";
                    return true;
                }
                else if (SelectedField.ControlType == FilterControlType.TreeComboBox)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
            }
            // Combo boxes of other master types and unlisted control types keep the label text.
            return false;
        }

        /// <summary>
        /// Converts a stored value into display text, the reverse of CheckFieldAndGetId, and sets
        /// IsGroupSelected for property-control groups. It returns false when the field is missing,
        /// the control type is not handled, no common server is available, or an exception occurs
        /// (shown in a message box); the caller then shows the raw value.
        /// </summary>
        private bool CheckFieldAndGetName(ComboTreeViewModel fld, ref string strCompareValue, string strValue, ref bool IsGroupSelected)
        {
            try
            {
                if (fld == null || fld.DynamicField == null) //Added for bugid:57967
                    return false;
                DynamicFilterFields fld1 = fld == null ? null : fld.DynamicField;
                if (fld1 != null)
                {
                    if (fld1.ControlType == FilterControlType.ComboBox)
                    {
                        //All DataTypes except IYAppLookUp
                        if (fld1.MasterDataType != MasterDataType.IYAPP_LOOKUP)
                        {
                            // When no combo items exist yet, they are built from DefaultValue and
                            // stored on the shared field definition, so later lookups reuse them.
                            if (fld1.ComboBoxSettings == null || fld1.ComboBoxSettings.ComboItemSource == null)
                            {
                                if (fld1.ComboBoxSettings == null)
                                    fld1.ComboBoxSettings = new ComboboxDet();
                                // DefaultValue holds alternating id and name entries:
                                // "1,Open,2,Closed" gives (1, Open) and (2, Closed). A trailing
                                // odd entry is ignored: "1,Open,2" gives one pair, because the
                                // array has Length / 2 slots and the loop needs both entries.
                                string[] strArray = fld1.DefaultValue.Split(',');
                                IdNamePair[] objLstFields = new IdNamePair[strArray.Length / 2]; ;
                                int iCnt = 1;
                                int index = 0;
                                while (iCnt < strArray.Length)
                                {
                                    objLstFields[index] = new IdNamePair();
                                    objLstFields[index].ID = Convert.ToInt32(strArray[iCnt - 1]);
                                    objLstFields[index].Name = strArray[iCnt];
                                    iCnt += 2;
                                    index++;
                                }
                                fld1.ComboBoxSettings.ComboItemSource = objLstFields;
                            }

                            // A value with no matching id shows as an empty string, but the method
                            // still returns true, so the raw id is not used.
                            var searchedItem = fld1.ComboBoxSettings.ComboItemSource.Where(p => p.ID == Convert.ToInt32(strValue)).FirstOrDefault();
                            if (searchedItem != null)
                            {
                                strCompareValue = searchedItem.Name;
                            }
                            else
                            {
                                strCompareValue = "";
                            }
                        }
                        else //IYAppLookUp DataType
                        {
                            // IYAPP_LOOKUP values are shown exactly as stored.
                            strCompareValue = strValue;
                        }
                        return true;
                    }
                    else if (fld1.ControlType == FilterControlType.OptionControl)
                    {
                        // The option control is never shown; setting SelectedID and then reading
                        // Text turns an id into its display name.
                        FOptionControl objCtrl = new FOptionControl();
                        objCtrl.ShowInactive = true;
                        OptionControlType ctrlType = fld1.OptionControlSettings.OptionType;

                        // Option types other than these two leave strCompareValue as passed in and
                        // still return true.
                        switch (ctrlType)
                        {
                            case OptionControlType.TABLE_VIEW:
                                objCtrl.TableView = fld1.OptionControlSettings.TableOrViewName;
                                objCtrl.DisplayColumn = fld1.OptionControlSettings.DisplayColumn;
                                objCtrl.PrimaryColumn = fld1.OptionControlSettings.PrimaryColumn;
                                objCtrl.IncludeGroups = fld1.OptionControlSettings.IncludeGroups;
                                objCtrl.SelectedID = Convert.ToInt32(strValue);
                                strCompareValue = objCtrl.Text;
                                break;
                            case OptionControlType.PROPERTY_CONTROL:
                                // Property controls need the "CommonServer" application property;
                                // without it this returns false and the raw value is shown.
                                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                                {
                                    return false;
                                }
                                objCtrl.OptionType = OptionControlType.PROPERTY_CONTROL;
                                objCtrl.MasterTypeId = fld1.OptionControlSettings.MasterTypeId;
                                objCtrl.IncludeGroups = fld1.OptionControlSettings.IncludeGroups;
                                // Requesting "bGroup" as a mandatory field lets the first
                                // mandatory value, compared case-insensitively with "true", mark
                                // the selection as a group.
                                objCtrl.MandatoryFields = "bGroup";
                                objCtrl.SelectedID = Convert.ToInt32(strValue);
                                string[] strmandatory = objCtrl.MandatoryValues as string[];
                                if ((strmandatory != null) && (strmandatory.Length >= 1) && (strmandatory[0].ToLower() == "true"))
                                {
                                    IsGroupSelected = true;
                                }
                                strCompareValue = objCtrl.Text;
                                break;
                        }
                        return true;
                    }
                    else if (fld1.ControlType == FilterControlType.DatePicker) //Date Control
                    {
                        // Dates are stored as integers and formatted with the calendar type from
                        // GlobalPref.
                        strCompareValue = new Date(Convert.ToInt32(strValue), GlobalPref.CalType).ToString();
                        return true;
                    }
                    else if (fld1.ControlType == FilterControlType.CheckBox) //CheckBox
                    {
                        // Only "1" reads as checked; every other value displays as "False".
                        strCompareValue = (strValue == "1" ? "True" : "False");
                        return true;
                    }
                    else if (fld1.ControlType == FilterControlType.TimePicker) //TimePicker
                    {
                        // Times are stored as integers and turned into text by
                        // FConvert.IntToStringTime.
                        strCompareValue = FConvert.IntToStringTime(Convert.ToInt32(strValue));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }
        #endregion private Functions

        #region Event Handlers
        /// <summary>
        /// Builds the initial blank row the first time the control loads with no rows, then
        /// reapplies any query assigned earlier. If rows already exist at load time, nothing
        /// happens and the flag stays false, so a later Loaded event checks again.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!m_bIsLoaded)
                {
                    if (m_arrLstAdvFilter == null || m_arrLstAdvFilter.Count == 0)
                    {
                        m_bIsLoaded = true;
                        m_arrLstControls = new ArrayList();
                        m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                        Clear();

                        // The stored query is applied over the fresh blank row;
                        // SetAdvanceFilterQuery removes that blank row again when the query is not
                        // empty.
                        if (m_AdvanceFilterQuery != null)
                        {
                            SetAdvanceFilterQuery(m_AdvanceFilterQuery);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Creates a Row for gridAdvanceFilterRow and add it to grid.
        /// </summary>
        /// <param name="sender">Sender of the Add Row button.</param>
        /// <param name="e">Event.</param>

        private void btnAddAdvanceFilter_Click(object sender, RoutedEventArgs e)
        {
            // The add button always appends a blank row at the end; filling it in is left to the
            // row control.
            AddAdvanceFilterRow();
        }
        #endregion Event Handlers

        #region Public Functions
        /// <summary>
        /// Converts the numeric ids from CreateAdvFilterQueryWithId into their stored text through
        /// the id-keyed FilterCommon tables; closing-parenthesis entries carry only the
        /// conjunction. Returns null when validation fails, and on any exception, such as a lookup
        /// returning null, after showing the method and type name in a message box.
        /// </summary>
        public FilterQuery[] CreateAdvanceFilterQuery(Int32 iFilterId)
        {
            try
            {
                AdvanceFilterQuery[] objFilters = CreateAdvFilterQueryWithId(iFilterId);
                FilterQuery[] objQuery = null;
                if (objFilters != null)
                {
                    Hashtable htblConjunction = new Hashtable();
                    Hashtable htblOperator = new Hashtable();
                    Hashtable htblCompareWith = new Hashtable();
                    FilterCommon.LoadIdAsKey(ref htblConjunction, ref htblOperator, ref htblCompareWith);

                    objQuery = new FilterQuery[objFilters.Length];

                    for (int i = 0; i < objFilters.Length; i++)
                    {
                        objQuery[i] = new FilterQuery();

                        objQuery[i].FilterId = iFilterId;
                        objQuery[i].Conjunction = htblConjunction[objFilters[i].Conjunction].ToString();
                        if (objQuery[i].Conjunction != ")")
                        {
                            objQuery[i].FieldName = objFilters[i].FieldName;
                            objQuery[i].Operator = htblOperator[objFilters[i].Operator].ToString();
                            objQuery[i].CompareWith = htblCompareWith[objFilters[i].CompareWith].ToString();
                            objQuery[i].CompareValue = objFilters[i].CompareValue;
                            objQuery[i].CompareText = objFilters[i].CompareText;
                        }
                    }
                }
                return objQuery;
            }
            catch (Exception ex)
            {
                FMessageBox.Show("Method :: " + MethodBase.GetCurrentMethod().Name + " ::" + MethodBase.GetCurrentMethod().DeclaringType.Name + " ::" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }

        /// <summary>
        /// The core conversion from rows to queries. The array has one slot per row; rows that are
        /// skipped as incomplete leave a null slot, and the final scan then rejects the whole
        /// result, so success needs every row complete or a closing parenthesis. Example: "WHERE( a
        /// = 1", "AND b Is Blank", ")" fill slots 0 to 2; if the second row still showed
        /// "Operator", slot 1 would stay null and null would be returned.
        /// </summary>
        public AdvanceFilterQuery[] CreateAdvFilterQueryWithId(Int32 iFilterId)
        {
            try
            {
                AdvanceFilterQuery[] objowAdvFilter = null;
                if (!IsValidFilter())
                    return null;
                if (m_arrLstAdvFilter.Count == 1)
                {
                    grdAdvanceFilterRowExt Tag = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[0];
                    // A single untouched row means no filter at all: null is returned, with a
                    // message only when a condition is required.
                    if (Tag.SelectedOperator == "Operator" && (((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction")
                            && (((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString() && (((TextBlock)Tag.lblCompareWith.Content).Text == "Compare With")
                            && (((TextBlock)Tag.lblCompareText.Content).Text == CompareWith.CONTROL.ToString())))
                    {
                        if(IsConditionMandatory)
                        {
                            FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        return null;
                    }                  
                }
                Hashtable htblConjunction = new Hashtable();
                Hashtable htblOperator = new Hashtable();
                Hashtable htblCompareWith = new Hashtable();
                // These tables map label text to numeric ids, the reverse of LoadIdAsKey used when
                // loading.
                FilterCommon.LoadIdAsValue(ref htblConjunction, ref htblOperator, ref htblCompareWith);

                objowAdvFilter = new AdvanceFilterQuery[m_arrLstAdvFilter.Count];

                int Index = 0;
                string txtCompareWith = ""; string txtCompareValue = "";
                TreeHierarchyDetails objTreeDet = null;
                ComboTreeViewModel fld = null;
                // Counts skipped rows the user had changed; it only decides whether the "One of
                // the condition is wrong." message appears when a slot stays null.
                int processedRows = 0;
                foreach (grdAdvanceFilterRowExt Tag in m_arrLstAdvFilter)
                {
                    txtCompareWith = "";
                    txtCompareValue = "";
                    objTreeDet = null;
                    fld = null;

                    // A row still on "Conjunction" is skipped without counting and leaves a null
                    // slot, which always rejects the result.
                    if (((TextBlock)Tag.lblConjunction.Content).Text == "Conjunction")
                        continue;

                    //Added for:31159
                    if (((TextBlock)Tag.lblConjunction.Content).Text == ")")
                    {
                        // A closing parenthesis is stored with -1 for operator, compare-with and
                        // field id, and with the CONTROL name as its compare value.
                        objowAdvFilter[Index] = new AdvanceFilterQuery();
                        objowAdvFilter[Index].FilterId = iFilterId;
                        objowAdvFilter[Index].Conjunction = Convert.ToInt32(htblConjunction[")"]);
                        objowAdvFilter[Index].Operator = objowAdvFilter[Index].CompareWith = objowAdvFilter[Index].FieldId = -1;
                        objowAdvFilter[Index].CompareValue = CompareWith.CONTROL.ToString();
                        Index++;

                        //Added for bugid:57946
                        if (Tag.IsRowChanged)
                        {
                            processedRows++;
                        }
                        continue;
                    }

                    // A field label still showing the FIELD placeholder means no field was chosen.
                    if (((TextBlock)Tag.lblSelectField.Content).Text == CompareWith.FIELD.ToString())
                    {
                        //bugid:57520 (infi 22201)
                        if (Tag.IsRowChanged)
                        {
                            processedRows++;
                        }
                        continue;
                    }

                    if (Tag.SelectedOperator == "Operator")
                    {
                        //Added for bugid:57946
                        if (Tag.IsRowChanged)
                        {
                            processedRows++;
                        }
                        continue;
                    }
                    //Added for bugid:57740, 54961
                    if (Tag.SelectedOperator != "Is Blank" && Tag.SelectedOperator != "Is Not Blank")
                    {
                        // Blank checks need no compare-with, so only other operators are rejected
                        // for the "Compare With" placeholder.
                        if (((TextBlock)Tag.lblCompareWith.Content).Text == "Compare With")
                        {
                            //Added for bugid:57946
                            if (Tag.IsRowChanged)
                            {
                                processedRows++;
                            }
                            continue;
                        }
                    }

                    objowAdvFilter[Index] = new AdvanceFilterQuery();

                    string strOperator = "";

                    if (Tag.SelectedOperator != "Operator")
                    {
                        // The operator id is kept as text and converted further down; a label
                        // missing from the table makes ToString throw, and the outer catch returns
                        // null.
                        strOperator = htblOperator[Tag.SelectedOperator].ToString();
                    }
                    if (Tag.SelectedOperator == "Is Blank" || Tag.SelectedOperator == "Is Not Blank")
                    {
                        // For blank checks, the operator name also serves as the compare-with key,
                        // so its id comes from the same table.
                        txtCompareWith = Tag.SelectedOperator;//Added for bugid:58
                        txtCompareValue = "";
                    }
                    else if (Tag.SelectedOperator == "Begin With" || Tag.SelectedOperator == "Does Not Begin With" || Tag.SelectedOperator == "Contains")
                    {
                        // Begin With and Contains also use the operator name as the compare-with
                        // key, and keep the label text as the value.
                        txtCompareWith = Tag.SelectedOperator;//Added for bugid:43165,57520
                        txtCompareValue = ((TextBlock)Tag.lblCompareText.Content).Text;
                    }
                    else
                    {
                        txtCompareWith = ((TextBlock)Tag.lblCompareWith.Content).Text;
                        txtCompareValue = ((TextBlock)Tag.lblCompareText.Content).Text;

                        if (Tag.SelectedCompareWith == CompareWith.CONTROL)
                        {
                            // For CONTROL values, the label text is turned into the stored id;
                            // when that is not possible, the label text itself is stored.
                            if (!CheckFieldAndGetId(Tag.SelectedField.DynamicField, ref txtCompareValue, Tag))
                            {
                                txtCompareValue = ((TextBlock)Tag.lblCompareText.Content).Text;
                                objowAdvFilter[Index].CompareValue = txtCompareValue;
                            }
                            else
                            {
                                // iValue is recorded only when SelectedValue is a boxed int;
                                // otherwise the converted text is the only value stored.
                                if (Tag.SelectedValue is int)
                                {
                                    objowAdvFilter[Index].iValue = Convert.ToInt32(Tag.SelectedValue);
                                    objowAdvFilter[Index].CompareValue = txtCompareValue;
                                }
                            }
                        }
                        else if (Tag.SelectedCompareWith == CompareWith.FIELD)
                        {
                            // A field chosen from the flat list is preferred over one chosen in
                            // the tree; either way the field name becomes the value and its Id
                            // becomes iValue.
                            DynamicFilterFields field = null;
                            if (Tag.SelectedValue != null && Tag.SelectedValue is DynamicFilterFields)
                            {
                                field = Tag.SelectedValue as DynamicFilterFields;
                                txtCompareValue = field.FieldName;
                                objowAdvFilter[Index].iValue = field.Id;
                            }
                            else if (Tag.SelectedCompareField != null && Tag.SelectedCompareField.DynamicField != null)
                            {
                                txtCompareValue = Tag.SelectedCompareField.DynamicField.FieldName;
                                objowAdvFilter[Index].iValue = Tag.SelectedCompareField.DynamicField.Id;
                            }
                        }
                        else if (Tag.SelectedCompareWith == CompareWith.DATE_RANGE)
                        {
                            // A date range needs the selected range entry; without it the whole
                            // build fails with null, with a message only when a condition is
                            // required.
                            ComboTreeViewModel obj = Tag.SelectedValue as ComboTreeViewModel;
                            if (obj != null)
                            {
                                txtCompareValue = Convert.ToString(obj.Id);
                                objowAdvFilter[Index].iValue = Tag.iValue;
                                objowAdvFilter[Index].CompareValue = txtCompareValue;
                            }
                            else
                            {
                                if(IsConditionMandatory)
                                {
                                    FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                                bResult = false;
                                return null;
                            }
                        }
                    }

                    objowAdvFilter[Index].FilterId = iFilterId;
                    // Convert.ToInt32 turns a missing table entry into 0, so an unknown
                    // conjunction or compare-with label becomes id 0 without an error.
                    objowAdvFilter[Index].Conjunction = Convert.ToInt32(htblConjunction[((TextBlock)Tag.lblConjunction.Content).Text]);
                    objowAdvFilter[Index].Operator = Convert.ToInt32(strOperator);
                    objowAdvFilter[Index].CompareWith = Convert.ToInt32(htblCompareWith[txtCompareWith]);
                    // This overwrites any CompareValue set in the branches above with the final
                    // converted value.
                    objowAdvFilter[Index].CompareValue = txtCompareValue;
                    // CompareText always keeps the visible label, while CompareValue holds the id
                    // or field name; SetAdvanceFilterQuery prefers CompareValue and falls back to
                    // iValue.
                    objowAdvFilter[Index].CompareText = ((TextBlock)Tag.lblCompareText.Content).Text;

                    if (Tag.SelectedField != null && Tag.SelectedField.DynamicField != null)
                    {
                        fld = Tag.SelectedField;
                    }
                    else if (objowAdvFilter[Index].FieldName != null)
                    {
                        fld = FilterCommon.GetSelectedField(FilterDataSourceExt, objowAdvFilter[Index].FieldName, Tag.SelectedField.DynamicField.ParentId);
                    }

                    if (fld != null && fld.DynamicField != null)
                    {
                        objowAdvFilter[Index].FieldId = fld.Id;
                        // Records where the field sits in the tree so it can be found again on
                        // load: SetAdvanceFilterQuery reads SubParentId to look the field up.
                        objTreeDet = new TreeHierarchyDetails() 
                        { 
                            FieldId = objowAdvFilter[Index].FieldId,
                            IsGroup = Tag.IsGroupSelected 
                        };

                        //Added to remove exception calling GetName() method in Query generation 
                        objowAdvFilter[Index].Name = fld.DynamicField.FieldName;
                        objowAdvFilter[Index].iValueType = fld.DynamicField.MasterDataType;

                        //Added for Dot Net Dataset Implimentation
                        objTreeDet.DataType = (int) fld.DynamicField.MasterDataType;

                        // With a parent node, SubParentId is the parent's Id and ParentId the
                        // grandparent's Id, or -1 without one; with no parent node, SubParentId
                        // comes from the field definition and ParentId keeps its default.
                        if (fld.Parent != null)
                        {
                            objTreeDet.SubParentId = fld.Parent.Id;
                            objTreeDet.ParentId = fld.Parent.Parent != null ? fld.Parent.Parent.Id : -1;
                        }
                        else
                        {
                            objTreeDet.SubParentId = fld.DynamicField.ParentId;
                        }
                        objowAdvFilter[Index].TreeData = objTreeDet;
                    }

                    Index++;
                }

                if (m_arrLstAdvFilter.Count != objowAdvFilter.Length)
                {
                    if (IsConditionMandatory)
                    {
                        FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    bResult = false;
                    return null;
                }

                // Any null slot left by a skipped row rejects the whole filter; the message
                // depends on whether a condition is required and on whether the user had edited a
                // skipped row.
                foreach (AdvanceFilterQuery obj in objowAdvFilter)
                {
                    if (obj == null)
                    {
                        if(IsConditionMandatory && m_arrLstAdvFilter.Count == 1)
                        {
                            FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);  
                        }
                        else if(processedRows > 0)
                        {
                            FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        bResult = false;
                        return null;
                    }
                }
                bResult = true;
                // Only a successful result replaces the cached query that Grid_Loaded replays.
                m_AdvanceFilterQuery = objowAdvFilter;
                return objowAdvFilter;
            }
            catch (Exception ex)
            {
                FMessageBox.Show("Method :: " + MethodBase.GetCurrentMethod().Name + " ::" + MethodBase.GetCurrentMethod().DeclaringType.Name + " ::" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }
        #endregion Public Functions

        #region ISaveLoadXml Members
        /// <summary>
        /// Same as reading the AdvanceFilterQuery property: builds with filter id 0.
        /// </summary>
        public AdvanceFilterQuery[] GetAdvanceFilterQuery()
        {
            return CreateAdvFilterQueryWithId(0);
        }

        /// <summary>
        /// Loads conditions stored as numeric ids: each is turned into a text FilterQuery through
        /// the id-keyed tables and added through LoadQueryIntoAdvanceFilter. An empty array changes
        /// nothing, and null entries are skipped.
        /// </summary>
        public void SetAdvanceFilterQuery(AdvanceFilterQuery[] objLstFilterQuery)
        {
            Hashtable htblConjunction = new Hashtable();
            Hashtable htblOperator = new Hashtable();
            Hashtable htblCompareWith = new Hashtable();
            FilterCommon.LoadIdAsKey(ref htblConjunction, ref htblOperator, ref htblCompareWith);

            if (objLstFilterQuery.Length != 0)
            {
                if (m_arrLstAdvFilter.Count > 0)
                {
                    UnregisterNamesOfGrid(ref grdAdvanceFilter);
                    grdAdvanceFilter.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
                    m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                    if (m_arrLstControls != null) m_arrLstControls.Clear();
                }
                foreach (AdvanceFilterQuery objQuery in objLstFilterQuery)
                {
                    if (objQuery != null)
                    {
                        FilterQuery objFilterQuery = new FilterQuery();

                        // The conjunction id must be in the table; a missing key makes ToString
                        // throw, and nothing in this method catches it.
                        objFilterQuery.Conjunction = htblConjunction[objQuery.Conjunction].ToString();
                        ComboTreeViewModel fld = null;

                        if (objFilterQuery.Conjunction != ")")
                        {
                            if (objQuery.FieldId != 0)
                            {
                                // The field is found by the stored query together with the saved
                                // SubParentId, which becomes 0 when TreeData is absent; a
                                // condition whose field is gone is dropped.
                                fld = FilterCommon.GetSelectedField(FilterDataSourceExt, objQuery, Convert.ToInt32(objQuery.TreeData?.SubParentId));
                                if (fld == null || fld.DynamicField == null)
                                {
                                    continue;
                                }
                                else
                                {
                                    objFilterQuery.FieldName = fld.DynamicField.FieldName;//Added for bugid:57877, 58170
                                }
                            }
                            else
                            {
                                // A condition with field id 0 gets only the FIELD placeholder
                                // name; no field is resolved, so LoadQueryIntoAdvanceFilter adds
                                // no row for it.
                                objFilterQuery.FieldName = CompareWith.FIELD.ToString();
                            }

                            if (objQuery.FieldId != 0)
                            {
                                objFilterQuery.Operator = htblOperator[objQuery.Operator].ToString();
                                objFilterQuery.CompareWith = htblCompareWith[objQuery.CompareWith].ToString();
                                // An empty compare value falls back to the integer iValue as text.
                                if (objQuery.CompareValue != null && objQuery.CompareValue != string.Empty)
                                {
                                    objFilterQuery.CompareValue = objQuery.CompareValue;
                                }
                                else
                                {
                                    objFilterQuery.CompareValue = objQuery.iValue.ToString();
                                }
                            }
                        }
                        LoadQueryIntoAdvanceFilter(objFilterQuery, objQuery, fld);
                    }
                }
            }
        }
        #endregion ISaveLoadXml Members

        #region Public Methods
        /// <summary>
        /// Deletes the condition at the one-based iRowNum, matching the row's Tag. Deleting the
        /// only row asks for confirmation and then rebuilds one blank row through Clear. Otherwise
        /// the field name and default control name are removed from objArrList, the row is dropped,
        /// the new first row is given a WHERE conjunction if needed, and all rows are renumbered.
        /// </summary>
        public void DeleteRowOfGrid(ref Grid grd, Grid grdRow, int iRowNum, ref ArrayList objArrList)
        {
            if (m_arrLstAdvFilter.Count == 1)
            {
                if (FMessageBox.Show("Do you want to delete this condition also?", "Information",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Clear();
                }
                return;
            }

            // All rows are detached before the list changes, so ArrangeRowsOfGrid can re-add them
            // under fresh consecutive names.
            UnregisterNamesOfGrid(ref grd);
            grdAdvanceFilterRowExt objowAdvFilter = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[iRowNum - 1];
            string fld = String.Empty;
            if (objowAdvFilter.lblSelectField.Tag != null)
                fld = GetFieldName(objowAdvFilter);

            if (objArrList != null)
            {
                if (objArrList.Contains(fld))
                {
                    objArrList.Remove(fld);
                }
                if (objArrList.Contains(objowAdvFilter.DefaultFilterControlName))
                {
                    objArrList.Remove(objowAdvFilter.DefaultFilterControlName);
                }
            }

            m_arrLstAdvFilter.RemoveAt(iRowNum - 1);
            grd.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
            objowAdvFilter = (grdAdvanceFilterRowExt)m_arrLstAdvFilter[0];
            // The new first row keeps its conjunction if it already starts with WHERE.
            if (((TextBlock)objowAdvFilter.lblConjunction.Content).Text == "WHERE" ||
                ((TextBlock)objowAdvFilter.lblConjunction.Content).Text == "WHERE(")
            {
                ArrangeRowsOfGrid(ref grd);
                return;
            }
            ((TextBlock)objowAdvFilter.lblConjunction.Content).Text = ((TextBlock)objowAdvFilter.lblConjunction.Content).Text.Contains("(") ? "WHERE(" : "WHERE";
            ArrangeRowsOfGrid(ref grd);
        }        
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Sets the operator of the first row whose field name matches to "Greater than or equal
        /// to", both label and value. Blank-check rows are not matched, and nothing happens when no
        /// row matches.
        /// </summary>
        public void ChangeOperatorOfDateRow(ComboTreeViewModel SelectedField)
        {
            if (m_arrLstAdvFilter != null && m_arrLstAdvFilter.Count >= 1)
            {
                if (SelectedField == null || SelectedField.DynamicField == null)
                {
                    return;
                }
                grdAdvanceFilterRowExt Field_Found = (from grdRow in m_arrLstAdvFilter.OfType<grdAdvanceFilterRowExt>()
                                                     where grdRow.SelectedField != null 
                                                     && grdRow.SelectedField.DynamicField != null
                                                     && grdRow.SelectedField.DynamicField.FieldName == SelectedField.DynamicField.FieldName 
                                                     && grdRow.SelectedOperator != "Is Blank" 
                                                     && grdRow.SelectedOperator != "Is Not Blank"
                                                     select grdRow).FirstOrDefault();
                if (Field_Found != null)
                {
                    Field_Found.lblSelectOperator.Content = AddTextBlock("Greater than or equal to");
                    Field_Found.SelectedOperator = "Greater than or equal to";
                }
            }
        }


        /// <summary>
        /// Updates the value, iValue and compare label of a row whose field matches on node Id,
        /// field Id and field name. The last match is used by default, the first when
        /// FirstOrDefault is true. Operator, compare-with and CompareWithValue are left unchanged,
        /// and blank-check rows are never matched.
        /// </summary>
        public void ChangeContentOfControl(ComboTreeViewModel SelectedField, string strValue, int iValue, object SelectedValue, bool FirstOrDefault = false)
        {
            if (m_arrLstAdvFilter != null && m_arrLstAdvFilter.Count >= 1)
            {
                if (SelectedField == null || SelectedField.DynamicField == null)
                {
                    return;
                }
                grdAdvanceFilterRowExt Field_Found = null;
                if (!FirstOrDefault)
                {
                    Field_Found = (from grdRow in m_arrLstAdvFilter.OfType<grdAdvanceFilterRowExt>()
                                   where grdRow.SelectedField != null && grdRow.SelectedField.DynamicField != null
                                   && grdRow.SelectedField.Id == SelectedField.Id
                                   && grdRow.SelectedField.DynamicField.Id == SelectedField.DynamicField.Id
                                   && grdRow.SelectedField.DynamicField.FieldName == SelectedField.DynamicField.FieldName
                                   && grdRow.SelectedOperator != "Is Blank" && grdRow.SelectedOperator != "Is Not Blank"
                                   select grdRow).LastOrDefault();
                }
                else
                {
                    Field_Found = (from grdRow in m_arrLstAdvFilter.OfType<grdAdvanceFilterRowExt>()
                                   where grdRow.SelectedField != null && grdRow.SelectedField.DynamicField != null
                                   && grdRow.SelectedField.Id == SelectedField.Id
                                   && grdRow.SelectedField.DynamicField.Id == SelectedField.DynamicField.Id
                                   && grdRow.SelectedField.DynamicField.FieldName == SelectedField.DynamicField.FieldName 
                                   && grdRow.SelectedOperator != "Is Blank" && grdRow.SelectedOperator != "Is Not Blank"
                                   select grdRow).FirstOrDefault();
                }
                if (Field_Found != null)
                {
                    Field_Found.SelectedValue = SelectedValue;
                    Field_Found.iValue = iValue;
                    Field_Found.lblCompareText.Content = AddTextBlock(strValue);
                }
            }
        }

        /// <summary>
        /// Same matching and change as ChangeOperatorOfDateRow: the first row with the same field
        /// name that is not a blank check gets "Greater than or equal to".
        /// </summary>
        public void ChangeOperatorOfDocNoRow(ComboTreeViewModel SelectedField)
        {
            if (m_arrLstAdvFilter != null && m_arrLstAdvFilter.Count >= 1)
            {
                if (SelectedField == null || SelectedField.DynamicField == null)
                {
                    return;
                }
                grdAdvanceFilterRowExt Field_Found = (from grdRow in m_arrLstAdvFilter.OfType<grdAdvanceFilterRowExt>()
                                                      where grdRow.SelectedField != null && grdRow.SelectedField.DynamicField != null
                                                      && grdRow.SelectedField.DynamicField.FieldName == SelectedField.DynamicField.FieldName
                                                      && grdRow.SelectedOperator != "Is Blank" && grdRow.SelectedOperator != "Is Not Blank"
                                                      select grdRow).FirstOrDefault();
                if (Field_Found != null)
                {
                    Field_Found.lblSelectOperator.Content = AddTextBlock("Greater than or equal to");
                    Field_Found.SelectedOperator = "Greater than or equal to";
                }
            }
        }

        /// <summary>
        /// Creates and formats TextBlock. and add it XAML based on generic parameters.
        /// </summary>
        /// <param name="strTbName">Name of the textblock to be added.</param>
        /// <returns>
        /// TextBlock.
        ///</returns>

        private TextBlock AddTextBlock(String strTbName)
        {

            TextBlock tb = new TextBlock();
            tb.Text = strTbName;
            SetLinearGradientUnderline(ref tb);
            return tb;
        }

        private void SetLinearGradientUnderline(ref TextBlock tb)
        {
            // Builds a 1-pixel solid black underline; PenThicknessUnit Pixel keeps the line width
            // fixed instead of scaling with the font size.
            System.Windows.TextDecoration underline = new System.Windows.TextDecoration();
            System.Windows.Media.Pen pen1 = new System.Windows.Media.Pen();
            pen1.Brush = Brushes.Black;
            pen1.Thickness = 1;
            pen1.DashStyle = System.Windows.Media.DashStyles.Solid;
            underline.Pen = pen1;
            underline.PenThicknessUnit = System.Windows.TextDecorationUnit.Pixel;
            System.Windows.TextDecorationCollection objCollection = new System.Windows.TextDecorationCollection();
            objCollection.Add(underline);
            tb.TextDecorations = objCollection;
        }
        #endregion Private Methods
    }
}

/*
 * Maintains an editable stack of condition rows (grdAdvanceFilterRow) inside grdAdvanceFilter and
 * converts between them and two stored forms: FilterQuery, which holds conjunction, operator and
 * compare-with as text, and AdvanceFilterQuery, which holds them as ids from FilterCommon tables.
 * Each row keeps its state as TextBlock label contents. Every validation, conversion and SQL-text
 * method reads those texts and treats a row's default label texts as unset. m_arrLstAdvFilter is
 * the ordered record of rows. After removals, each row's Tag, Name, grid row and registered name
 * are re-derived from that order. FilterDataSource must be set before rows are built or queries
 * loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Collections;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Common;
using System.Text;
using System.Windows.Media.Animation;

/// <summary>
/// Advance filter namespace
/// </summary>
namespace FControls
{
    /// <summary>
    /// Interaction logic for AdvanceFilterGrid.xaml
    /// </summary>
    public partial class AdvanceFilterGrid : Grid
    {
        #region variables / objects
        /// <summary>
        /// Arraylist of controls for setting values of data source
        /// </summary>
        public ArrayList m_arrLstControls;
        /// <summary>
        /// Collection of advance filter rows
        /// </summary>
        private ArrayList m_arrLstAdvFilter = new ArrayList();
        /// <summary>
        /// Array of dynamic filter fields
        /// </summary>
        private FilterClass.DynamicFilterFields[] m_arrGetDataSource = null;
        /// <summary>
        /// Checking a result variable
        /// </summary>
        private bool bResult = false;
        /// <summary>
        /// Checking if advance filter grid is loaded or not
        /// </summary>
        private bool m_bIsLoaded = false;
        /// <summary>
        /// Dynamic filter fields used in comparing With combo box
        /// </summary>
        private FilterClass.DynamicFilterFields[] m_CompareWithFieldDataSource = null;
        /// <summary>
        /// Holds the last query assigned through AdvanceFilterQuery or last built successfully by
        /// CreateAdvFilterQueryWithId. Grid_Loaded replays it into the rows when the grid first
        /// loads with no rows.
        /// </summary>
        private AdvanceFilterQuery[] m_AdvanceFilterQuery = null;
        #endregion

        #region Properties
        /// <summary>
        /// Property for setting data source
        /// </summary>
        public FilterClass.DynamicFilterFields[] FilterDataSource
        {
            // Every field is checked before the source is accepted. Id and FieldName must each be
            // unique, and the three control types that need settings must carry them. The value
            // must not be null, because its Length is read directly.
            set
            {
                // The array is stored before validation. A duplicate-key error therefore returns
                // with the new array in place but without calling Clear, so any rows already shown
                // stay bound to the source they were built with.
                m_arrGetDataSource = value;

                //checking textbox datasource
                Hashtable objId = new Hashtable();
                // The two tables only detect duplicates: Hashtable.Add throws on a repeated key.
                // For example, two fields with Id 5 make the second Add throw, and the catch ends
                // the setter.
                Hashtable objField = new Hashtable();

                for (int i = 0; i < m_arrGetDataSource.Length; i++)
                {
                    try
                    {
                        objId.Add(m_arrGetDataSource[i].Id, m_arrGetDataSource[i].FieldName);
                    }
                    catch (Exception ex)
                    {
                        General.TraceError(ex.Message);
                        // Returning here skips the Clear at the end, so no rows are rebuilt for
                        // this source.
                        FMessageBox.Show("Id's of datasource should be unique", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }

                    try
                    {
                        objField.Add(m_arrGetDataSource[i].FieldName, m_arrGetDataSource[i].Id);
                    }
                    catch (Exception ex)
                    {
                        General.TraceError(ex.Message);
                        FMessageBox.Show("Field names of datasource should be unique", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }

                    // Only TextBox, ComboBox and OptionControl fields have a required settings
                    // object. Other control types pass without a check.
                    if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.TextBox)
                    {
                        if (m_arrGetDataSource[i].TextboxSettings == null)
                        {
                            FMessageBox.Show("You did not provide text box type", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            // Unlike the duplicate checks, a missing settings object also discards
                            // the assigned array, so FilterDataSource reads back null afterwards.
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                    else if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.ComboBox)
                    {
                        if (m_arrGetDataSource[i].ComboBoxSettings == null)
                        {
                            FMessageBox.Show("You did not provide settings for combo box", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                    else if (m_arrGetDataSource[i].ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        if (m_arrGetDataSource[i].OptionControlSettings == null)
                        {
                            FMessageBox.Show("You did not provide settings for option control", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            m_arrGetDataSource = null;
                            return;
                        }
                    }
                }
                // Clear drops all rows and adds one fresh default row bound to the new source.
                // Assigning a valid source therefore always resets any conditions shown.
                Clear();
            }
            get
            {
                return m_arrGetDataSource;
            }
        }

        /// <summary>
        /// Property for setting DynamicFilterDataSource used as compared with datasource instead of filterdatasource
        /// </summary>
        public FilterClass.DynamicFilterFields[] CompareWithFieldDataSource
        {
            set
            {
                m_CompareWithFieldDataSource = value;
                // The grid is reset because each row reads the compare-with source only once, when
                // AddAdvanceFilterRow creates it. Existing rows would otherwise keep the old list.
                Clear();
            }
            get
            {
                return m_CompareWithFieldDataSource;
            }
        }
       
        /// <summary>
        /// Property for setting filter query
        /// </summary>
        public FilterQuery[] FilterQuery
        {
            set
            {
                // Replaces the rows with the given text-form conditions; an empty array leaves the
                // rows as they are. Reading rebuilds FilterQuery objects from the current rows
                // with filter id 0 and may show validation messages.
                LoadFilterQuery(value);
            }
            get
            {
                return GetFilters();
            }
        }

        /// <summary>
        /// Property for getting length
        /// </summary>
        public int Length
        {
            get
            {
                // Building the filter string runs full validation, which may show message boxes
                // and updates Result. The row count is reported only when that string is
                // non-empty. Otherwise the result is 0, even when rows with default text exist.
                if (GetFilterString().Length != 0)
                {
                    return m_arrLstAdvFilter.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Property for setting advance filter query
        /// </summary>
        public AdvanceFilterQuery[] AdvanceFilterQuery
        {
            set
            {
                // The query is kept so Grid_Loaded can apply it if the grid is still empty when it
                // loads. It is also applied to the rows straight away.
                m_AdvanceFilterQuery = value;
                SetAdvanceFilterQuery(value);
            }
            get
            {
                // Reading builds a fresh id-form query from the rows with filter id 0. The result
                // is null when validation fails or nothing usable was entered.
                return CreateAdvFilterQueryWithId(0);
            }
        }

        /// <summary>
        /// Property for getting advance filter string
        /// </summary>
        public string FilterString
        {
            get
            {
                return GetFilterString();
            }
        }

        /// <summary>
        /// Property for getting advance filter display text
        /// </summary>
        public string DisplayFilterText
        {
            get
            {
                // Yields a readable SQL-like rendering of the rows. It is null when IsValidFilter
                // fails and an empty string when nothing usable was entered or a changed row is
                // incomplete.
                return GetFilterText();
            }
        }

        /// <summary>
        /// Property for setting IsConditionMandatory
        /// </summary>
        public Boolean IsConditionMandatory
        {
            // When true, a lone untouched default row is reported to the user as a missing
            // condition instead of silently producing no filter.
            get;
            set;
        }

        /// <summary>
        /// Property for getting Result
        /// </summary>
        public Boolean Result
        {
            get
            {
                // CreateAdvFilterQueryWithId and GetFilterText both write this value, so it
                // reflects only the most recent of those calls. It is false until one of them
                // succeeds.
                return bResult;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor without any parameter
        /// </summary>
        public AdvanceFilterGrid()
        {
            // The field source is left null here. No row exists until Grid_Loaded or an explicit
            // Clear or AddAdvanceFilterRow, so FilterDataSource should be assigned before then.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor with dynamic filter fields
        /// </summary>
        /// <param name="DataSource">dynamic filter fields(array)</param>
        public AdvanceFilterGrid(FilterClass.DynamicFilterFields[] DataSource)
        {
            InitializeComponent();                

            // Assigns the source directly, skipping the uniqueness and settings checks that the
            // FilterDataSource setter performs. It also builds no row; Grid_Loaded adds the first
            // one.
            m_arrGetDataSource = DataSource;
        }
        #endregion
               
        #region Clear
        /// <summary>
        /// Function for clearing grid
        /// </summary>
        public void Clear()
        {
            // Each tracked row is detached from this control first. The inner grdAdvanceFilter
            // container is then emptied wholesale.
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[i] as grdAdvanceFilterRow;
                this.UnregisterName(objAdvGrid.Name);
                this.Children.Remove(objAdvGrid);
            }

            grdAdvanceFilter.Children.Clear();
            this.RowDefinitions.Clear();
            // Once the tracking list is empty, a single default row is added. The grid therefore
            // holds exactly one row after Clear.
            m_arrLstAdvFilter.Clear();

            if (m_arrLstControls != null)
            {
                // m_arrLstControls collects the field names of loaded conditions, so it is emptied
                // together with the rows.
                m_arrLstControls.Clear();
            }

            AddAdvanceFilterRow();
        }
        #endregion

        #region Add Functions
        /// <summary>
        /// Function to Add new Row to Advance Filter grid
        /// </summary>        
        public grdAdvanceFilterRow AddAdvanceFilterRow()
        {
            // Both pickers on the new row show FieldHeader and select by Id. The field picker
            // always uses the main source. The compare-field picker uses
            // CompareWithFieldDataSource when one is set and the main source otherwise.
            grdAdvanceFilterRow objAdvGrid = new grdAdvanceFilterRow();
            objAdvGrid.FilterDataSource = m_arrGetDataSource;
            objAdvGrid.cmbOptSelectField.DisplayMemberPath = "FieldHeader";
            objAdvGrid.cmbOptSelectField.SelectedValuePath = "Id";
            objAdvGrid.cmbOptSelectField.ItemsSource = m_arrGetDataSource;

            if (CompareWithFieldDataSource == null)
            {
                objAdvGrid.cboCompareField.DisplayMemberPath = "FieldHeader";
                objAdvGrid.cboCompareField.SelectedValuePath = "Id";
                objAdvGrid.cboCompareField.ItemsSource = m_arrGetDataSource;
            }
            else
            {
                objAdvGrid.cboCompareField.DisplayMemberPath = "FieldHeader";
                objAdvGrid.cboCompareField.SelectedValuePath = "Id";
                objAdvGrid.cboCompareField.ItemsSource = CompareWithFieldDataSource;
                objAdvGrid.CompareWithFieldDataSource = CompareWithFieldDataSource;
            }

            //Assigning tag to the control as its row no.
            objAdvGrid.Tag = m_arrLstAdvFilter.Count + 1; ;
            //Assigning Name to the control as "grdRow' + ' Row no.'
            objAdvGrid.Name = "grdRow" + (m_arrLstAdvFilter.Count + 1);

            //Adding RowDefination to the Advance Filter Grid
            RowDefinition gridRow1 = new RowDefinition();
            // A default-constructed GridLength has the Auto unit, so the row definition sizes
            // itself to the row control's content.
            gridRow1.Height = new GridLength();
            // Tag and Name are 1-based while the grid row index is 0-based. For example, with two
            // rows already present the new row gets Tag 3, Name grdRow3 and grid row 2.
            grdAdvanceFilter.RowDefinitions.Add(gridRow1);

            //Setting the Row of the control to the last row of the Advance Filter Grid
            Grid.SetRow(objAdvGrid, m_arrLstAdvFilter.Count);

            //Registering name of the control
            if (grdAdvanceFilter.FindName(objAdvGrid.Name) != null)
            {
                // RegisterName throws when the name is already in the scope. A stale registration
                // under the same name is therefore removed first.
                grdAdvanceFilter.UnregisterName(objAdvGrid.Name);
            }
            grdAdvanceFilter.RegisterName(objAdvGrid.Name, objAdvGrid);

            //Finally adding control to the grid
            grdAdvanceFilter.Children.Add(objAdvGrid);
            // The row is added to m_arrLstAdvFilter only at the end. Until then, Count equals the
            // number of earlier rows, which is what the Tag, Name and row index computations above
            // rely on.
            m_arrLstAdvFilter.Add(objAdvGrid);
            // The row is returned so callers such as AddDefaultFilter can fill in its labels.
            return objAdvGrid;
        }

        /// <summary>
        /// Function to Add default filter or some filter to grid
        /// </summary>
        /// <param name="SelectedField">a selected HDCobmo item or selected dynmamic filter field i.e. object</param>
        /// <param name="strConjunction">Selected Conjunction</param>
        /// <param name="strFieldHeader">Selected Field Field string header</param>
        /// <param name="strOperator">Selected Operator</param>
        /// <param name="strCompareWith">Selected Comparewith</param>
        /// <param name="strValue">Selected value</param>
        /// <param name="iValue">Selected int value</param>
        public void AddDefaultFilter(FilterClass.DynamicFilterFields SelectedField, string strConjunction, string strFieldHeader
                                        , string strOperator, string strCompareWith, string strValue, int iValue, object SelectedValue)
        {
            // Rows still showing default text are purged first, so a loaded condition replaces an
            // untouched default row instead of following it. The purge stops at the first
            // closing-parenthesis row.
            RemovingUnChangedRowsInGrid(ref grdAdvanceFilter);
            grdAdvanceFilterRow objCtrl = AddAdvanceFilterRow();
            // iValue carries the numeric id behind the shown text, such as a combo item id or a
            // date or time stored as an int. A value of 0 or less leaves the row's own iValue.
            if (iValue > 0)
            {
                objCtrl.iValue = iValue;
            }

            // Count already includes the new row, so a value above one means this is not the first
            // condition and its conjunction is kept. The first row is forced to WHERE unless it
            // opens a group with WHERE(. For example, loading AND as the only condition shows
            // WHERE.
            if (m_arrLstAdvFilter.Count > 1)
            {
                objCtrl.lblConjunction.Content = AddTextBlock(strConjunction);
            }
            else
            {
                if (strConjunction == "WHERE" || strConjunction == "WHERE(")
                {
                    objCtrl.lblConjunction.Content = AddTextBlock(strConjunction);
                }
                else
                {
                    objCtrl.lblConjunction.Content = AddTextBlock("WHERE");
                }
            }

            // All four texts empty marks a closing-parenthesis row. Its conjunction shows ")"
            // whatever strConjunction holds, and the other labels are hidden.
            if (strFieldHeader == "" && strOperator == "" && strCompareWith == "" && strValue == "")
            {
                objCtrl.lblConjunction.Content = AddTextBlock(")");
                objCtrl.lblSelectField.Visibility = Visibility.Collapsed;
                objCtrl.lblSelectOperator.Visibility = Visibility.Collapsed;
                objCtrl.lblCompareWith.Visibility = Visibility.Collapsed;
                objCtrl.lblCompareText.Visibility = Visibility.Collapsed;
            }
            else
            {
                // No compare-with and no value fits Is Blank and Is Not Blank rows: field and
                // operator are shown and the compare labels are hidden. SelectedField must be
                // non-null here, because lblSelectField.Tag takes its Id.
                // CreateAdvFilterQueryWithId and DeleteRowOfGrid later find the field through that
                // Tag.
                if (strCompareWith == "" && strValue == "")
                {
                    objCtrl.lblSelectField.Content = AddTextBlock(strFieldHeader);
                    objCtrl.lblSelectField.Tag = SelectedField.Id;
                    objCtrl.lblSelectOperator.Content = AddTextBlock(strOperator);
                    objCtrl.lblCompareWith.Visibility = Visibility.Collapsed;
                    objCtrl.lblCompareText.Visibility = Visibility.Collapsed;
                }
                else
                {
                    objCtrl.lblSelectField.Content = AddTextBlock(strFieldHeader);
                    objCtrl.lblSelectField.Tag = SelectedField.Id;
                    objCtrl.lblSelectOperator.Content = AddTextBlock(strOperator);
                    objCtrl.lblCompareWith.Content = AddTextBlock(strCompareWith);
                    objCtrl.cboCompareWith.Text = strCompareWith;
                    objCtrl.lblCompareText.Content = AddTextBlock(strValue);
                    objCtrl.SelectedField = SelectedField;
                    objCtrl.SelectedValue = SelectedValue;
                    try
                    {
                        // strCompareWith must name a CompareWith member, or Enum.Parse throws. The
                        // empty catch then leaves SelectedCompareWith as the row already had it,
                        // with the labels already filled.
                        objCtrl.SelectedCompareWith = (CompareWith)Enum.Parse(typeof(CompareWith), strCompareWith);

                        // For OtherField, the value names another field, matched by FieldName or
                        // FieldHeader in the compare source, or in the main source when none is
                        // set. The label shows the match's header, and SelectedValue becomes the
                        // matched field object, or null when nothing matches.
                        if (objCtrl.SelectedCompareWith == CompareWith.OtherField)
                        {
                            FilterClass.DynamicFilterFields objSelectedField = null;

                            if (CompareWithFieldDataSource == null)
                            {
                                objSelectedField = m_arrGetDataSource.FirstOrDefault(p => p.FieldName == strValue || p.FieldHeader == strValue);
                            }
                            else
                            {
                                objSelectedField = CompareWithFieldDataSource.FirstOrDefault(p => p.FieldName == strValue || p.FieldHeader == strValue);
                            }
                            if (objSelectedField != null)
                            {
                                objCtrl.lblCompareText.Content = AddTextBlock(objSelectedField.FieldHeader);
                            }

                            objCtrl.SelectedValue = objSelectedField;
                        }
                        else if (objCtrl.SelectedCompareWith == CompareWith.TreeField)
                        {
                            // For TreeField, the value is a node id, and non-numeric text parses
                            // to 0. The node is looked up in the row's DateRangeItemsSource under
                            // the field's ParentId. A null result throws on Title, and the empty
                            // catch absorbs that.
                            int iSelectedValue = 0;
                            int.TryParse(Convert.ToString(strValue), out iSelectedValue);
                            ComboTreeViewModel objSelectedField = FilterCommon.GetSelectedField(objCtrl.DateRangeItemsSource, iSelectedValue, SelectedField.ParentId);
                            objCtrl.SelectedValue = objSelectedField;
                            objCtrl.lblCompareText.Content = AddTextBlock(objSelectedField.Title);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region private methods

        #region private UnregisterNamesOfGrid
        /// <summary>
        /// Function to unregister names of each rows of grid
        /// </summary>
        /// <param name="grd">grid object</param>
        private void UnregisterNamesOfGrid(ref Grid grd)
        {
            //Traversing throught each rows in the grid
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                //Storing current grid row in one variable
                grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[i] as grdAdvanceFilterRow;

                //Unregistering the name of the grid and then removing the grid from grid's children
                grd.UnregisterName(objAdvGrid.Name);
                // Every tracked row is both unregistered and detached from grd. Callers run this
                // while the list still holds every row, because it walks that list.
                // ArrangeRowsOfGrid then re-adds the rows under fresh names.
                grd.Children.Remove(objAdvGrid);
            }
        }
        #endregion

        #region private ArrangeRowsOfGrid
        /// <summary>
        /// Function to arrange rows of grid
        /// </summary>
        /// <param name="grd">object of grid</param>
        private void ArrangeRowsOfGrid(ref Grid grd)
        {
            //Traversing through each row in the grid
            for (int i = 0; i < m_arrLstAdvFilter.Count; i++)
            {
                //Storing each row in the collection in a variable
                grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[i] as grdAdvanceFilterRow;
                //Assigning tag to the control as its row no.
                objAdvGrid.Tag = i + 1;
                //Assigning Name to the control as "grdRow' + ' Row no.'
                objAdvGrid.Name = "grdRow" + (i + 1);

                //Adding RowDefination to the Advance Filter Grid
                RowDefinition gridRow1 = new RowDefinition();
                gridRow1.Height = new GridLength();
                // Existing row definitions are kept, and one more is appended for every tracked
                // row.
                grd.RowDefinitions.Add(gridRow1);

                //Setting the Row of the control to the last row of the Advance Filter Grid
                Grid.SetRow(objAdvGrid, i);

                //Trying to register this control
                grd.RegisterName(objAdvGrid.Name, objAdvGrid);
                // Rows are renamed grdRow1 to grdRowN in list order. For example, after the second
                // of three rows is removed, the former grdRow3 becomes grdRow2 with Tag 2 and grid
                // row 1.
                grd.Children.Add(objAdvGrid);
            }
        }
        #endregion

        #region private RemovingUnChangedRowsInGrid
        /// <summary>
        /// Function to remove all default condition rows
        /// </summary>
        /// <param name="grd"></param>
        private void RemovingUnChangedRowsInGrid(ref Grid grd)
        {
            // A row counts as untouched when any label still shows its default text. Rows whose
            // operator is Is Blank, Is Not Blank, Begin With or Does Not Begin With are kept as
            // they are.
            if (m_arrLstAdvFilter.Count >= 1)
            {
                //Getting the no. of the rows in the advanced filter grid
                int iRowCount = m_arrLstAdvFilter.Count;

                //Traversing through each row in the advance filter grid
                for (int iRow = 0; iRow < iRowCount; iRow++)
                {
                    //Storing the current grid in a variable
                    grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[iRow] as grdAdvanceFilterRow;

                    // The scan ends at the first ")" row, so untouched rows after a group close
                    // are kept.
                    if (((TextBlock)objAdvGrid.lblConjunction.Content).Text == ")")
                    {
                        return;
                    }
                    else if (((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Is Blank" || ((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Is Not Blank" || ((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Begin With" || ((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Does Not Begin With")
                    {
                        //Need not to implement any logic for that particular condition
                    }
                    else
                    {
                        if (((TextBlock)objAdvGrid.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)objAdvGrid.lblSelectField.Content).Text == CompareWith.OtherField.ToString() || ((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Operator" || ((TextBlock)objAdvGrid.lblCompareWith.Content).Text == "Compare With" || ((TextBlock)objAdvGrid.lblCompareText.Content).Text == CompareWith.Value.ToString())
                        {
                            // Names are unregistered while the row is still listed. The row is
                            // then removed, and the remaining rows are re-added and renumbered.
                            UnregisterNamesOfGrid(ref grd);
                            m_arrLstAdvFilter.Remove(objAdvGrid);
                            // Example: with rows [complete, untouched, complete], removal at iRow
                            // 1 drops the count to 2. The decrements below step iRow back to 0, so
                            // the loop's increment checks the former third row, now at index 1.
                            ArrangeRowsOfGrid(ref grd);

                            //The removed row shortens the collection
                            iRowCount--;
                            //The next row moves into the current index
                            iRow--;
                        }
                    }
                }
            }
        }
        #endregion

        #region private CheckFieldAndGetId
        /// <summary>
        /// Function to check field instance is combobox and return whean value is false so that we can return CompareValue in 
        /// CreateAdvFilterQueryWithId
        /// </summary>
        /// <param name="SelectedField">DynamicFilterFields SelectedField i.e object of selected field</param>
        /// <param name="strCompareText">CompareText as reffrence type</param>
        /// <returns>boolean</returns>
        private Boolean CheckFieldAndGetId(FilterClass.DynamicFilterFields SelectedField, ref string strCompareText, grdAdvanceFilterRow obj)
        {
            // Converts a row's compare text to the value stored in the query and returns whether
            // it did so; on false the caller keeps the label text. Gender and EmpStatus combos
            // take the row's SelectedValue and return true. Grade also takes SelectedValue but
            // returns false. Other combo data types and unlisted control types change nothing and
            // return false.
            if (SelectedField != null)
            {

                if (SelectedField.ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    if (SelectedField.MasterDataType == MasterDataType.Gender || SelectedField.MasterDataType == MasterDataType.EmpStatus)
                    {
                        strCompareText = Convert.ToString(obj.SelectedValue);
                        return true;
                    }
                    else if (SelectedField.MasterDataType == MasterDataType.Grade)
                    {
                        strCompareText = Convert.ToString(obj.SelectedValue);
                        return false;
                    }
                }
                else if (SelectedField.ControlType == FilterClass.FilterControlType.OptionControl)
                {
                    // Option, date, time and tree fields store the row's integer iValue instead of
                    // the display text. A picked date, for example, is stored in its int form.
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterClass.FilterControlType.DatePicker)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterClass.FilterControlType.TimePicker)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
                else if (SelectedField.ControlType == FilterClass.FilterControlType.CheckBox)
                {
                    // Exactly "True" becomes "1"; any other text, including "true", becomes "0".
                    strCompareText = ((strCompareText == "True") ? "1" : "0");
                    return true;
                }
                else if (SelectedField.ControlType == FilterClass.FilterControlType.TreeComboBox)
                {
                    strCompareText = obj.iValue.ToString();
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region public Filter Query Functions

        #region public LoadFilterQuery
        /// <summary>
        /// Function to load filter query into advance filter grid
        /// </summary>
        /// <param name="objLstFilterQuery">FilterQuery array object</param>
        public void LoadFilterQuery(FilterQuery[] objLstFilterQuery)
        {
            // An empty array leaves the current rows untouched, and null throws on Length.
            // Existing rows are removed without Clear, so no default row precedes the loaded
            // conditions.
            if (objLstFilterQuery.Length != 0)
            {
                //Clearing out the filter query collection
                if (m_arrLstAdvFilter.Count > 0)
                {
                    UnregisterNamesOfGrid(ref grdAdvanceFilter);
                    // Definitions are removed to match the rows being dropped;
                    // UnregisterNamesOfGrid has already detached the rows themselves.
                    grdAdvanceFilter.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
                    m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                }
                //Traversing through each filter query
                foreach (FilterQuery objQuery in objLstFilterQuery)
                {
                    // Fields are matched by FieldName. A condition whose field is missing from the
                    // source gets a null field, and LoadQueryIntoAdvanceFilter then adds it only
                    // if it is a ")" row.
                    FilterClass.DynamicFilterFields SelectedField = m_arrGetDataSource.FirstOrDefault(p => p.FieldName == objQuery.FieldName);
                    //Loading that condition into advance filter
                    LoadQueryIntoAdvanceFilter(objQuery, SelectedField);
                }
            }
        }

        #region private LoadQueryIntoAdvanceFilter
        /// <summary>
        /// Function to load filter query into advance filter
        /// </summary>
        /// <param name="objQuery">filterquery array object</param>
        /// <param name="SelectedField">dynamicfilterfields object</param>
        private void LoadQueryIntoAdvanceFilter(FilterQuery objQuery, FilterClass.DynamicFilterFields SelectedField)
        {
            string Conjunction = objQuery.Conjunction;
            // Closing-parenthesis rows carry no field. They are added with all texts empty, which
            // AddDefaultFilter turns into a ")" row.
            if (Conjunction == ")")
            {
                AddDefaultFilter(null, Conjunction, "", "", "", "", 0, null);
                return;
            }

            //Hashtable having the query operator as key and its display text as value
            Hashtable hashTable = new Hashtable();
            // Keys are the operator forms stored in FilterQuery. Values are the texts shown on a
            // row, which the other methods compare against.
            hashTable.Add("=", "Equal to");
            hashTable.Add("<>", "Not Equal to");
            hashTable.Add("<", "Less than");
            hashTable.Add(">", "Greater than");
            hashTable.Add("<=", "Less than or equal to");
            hashTable.Add(">=", "Greater than or equal to");
            hashTable.Add("=''", "Is Blank");
            hashTable.Add("<>''", "Is Not Blank");
            hashTable.Add("LIKE", "Begin With");
            hashTable.Add("NOT LIKE", "Does Not Begin With");
            hashTable.Add("LIKE LOWER(N'%", "Contains");

            string FieldHeader = string.Empty;

            if (SelectedField == null)
            {
                // Conditions whose field is not in the source are dropped without a message.
                return;
            }
            if (SelectedField != null)
            {
                FieldHeader = SelectedField.FieldHeader;
            }

            //Checking if the collection is null or not
            if (m_arrLstControls == null)
            {
                m_arrLstControls = new ArrayList();
            }
            // Each loaded field name is appended, so a field used in two conditions appears twice
            // in the list.
            m_arrLstControls.Add(objQuery.FieldName);

            string QueryOperator = objQuery.Operator;
            string QueryCompareWith = objQuery.CompareWith;
            string QueryCompareValue = "";
            // The operator is translated through the table above, except that "Operator" passes
            // through unchanged. An operator missing from the table makes the indexer return null,
            // and ToString then throws to the caller.
            if (Conjunction != ")")
            {
                //checking if the selected operator is default or not
                if (QueryOperator != "Operator")
                {
                    //Replacing the operator with the value for eg.. = will be replaced with Equalto
                    QueryOperator = hashTable[QueryOperator].ToString();
                }

                //Comparing selected comparewith
                if (QueryCompareWith == CompareWith.Value.ToString())
                {
                    // For value comparisons, the stored value becomes display text: combo name,
                    // option text, date, time or True/False. When no conversion applies, the raw
                    // stored value is shown. For example, a CheckBox stored as "1" shows "True".
                    if (CheckFieldAndGetName(SelectedField, ref QueryCompareValue, objQuery.CompareValue) == false)
                    {
                        QueryCompareValue = objQuery.CompareValue;
                    }
                }
                else
                {
                    QueryCompareValue = objQuery.CompareValue;
                }
            }

            // Blank tests carry no compare-with or value, so AddDefaultFilter hides those labels.
            if (QueryOperator == "Is Blank" || QueryOperator == "Is Not Blank")
            {
                AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, "", "", 0, null);
            }
            else if (QueryOperator == "Begin With" || QueryOperator == "Does Not Begin With")
            {
                AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, 0, null);
            }
            else
            {
                if (QueryCompareWith == CompareWith.Value.ToString())
                {
                    if (SelectedField.ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        // Option fields also pass the numeric stored value as iValue.
                        // Convert.ToInt32 throws when CompareValue is not numeric.
                        CheckFieldAndGetName(SelectedField, ref QueryCompareValue, objQuery.CompareValue);
                        AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, Convert.ToInt32(objQuery.CompareValue), null);
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.ComboBox)
                    {
                        // Grade combos are passed with iValue 0, and only SelectedValue carries
                        // the stored value. Other combos pass the id as iValue and the stored
                        // string as SelectedValue.
                        if (SelectedField.MasterDataType != MasterDataType.Grade)
                        {
                            AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, Convert.ToInt32(objQuery.CompareValue), objQuery.CompareValue);
                        }
                        else
                        {
                            AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, 0, objQuery.CompareValue);
                        }
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.FComboBox)
                    {
                        AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, Convert.ToInt32(objQuery.CompareValue), objQuery.CompareValue);
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.TimePicker)
                    {
                        AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, Convert.ToInt32(objQuery.CompareValue), null);
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.DatePicker)
                    {
                        AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, Convert.ToInt32(objQuery.CompareValue), null);
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.TreeComboBox)
                    {
                        // The stored id is resolved to a node in the field's tree source. When
                        // found, the node's title is shown, its Id becomes iValue and the node
                        // itself becomes SelectedValue. Otherwise the raw value is shown with
                        // iValue 0.
                        ComboTreeViewModel item = FilterCommon.GetSelectedField(SelectedField.TreeViewSettings.TreeViewModelSource, System.Convert.ToInt32(objQuery.CompareValue), SelectedField.ParentId);

                        if (item != null)
                        {
                            AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, item.Title, item.Id, item);
                        }
                        else
                        {
                            AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, 0, null);
                        }

                    }
                    else
                    {
                        AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, 0, null);
                    }
                }
                else
                {
                    // Field and other-field comparisons show the stored value as it is.
                    AddDefaultFilter(SelectedField, Conjunction, FieldHeader, QueryOperator, QueryCompareWith, QueryCompareValue, 0, null);
                }
            }
        }
        #endregion

        #region private CheckFieldAndGetName
        /// <summary>
        /// Function to check field and compare with
        /// </summary>
        /// <param name="SelectedField">DynamicFilterFields SelectedField</param>
        /// <param name="strCompareValue">string CompareValue which is reffrence</param>
        /// <returns>Boolean value if found then false/True or fals</returns>
        private Boolean CheckFieldAndGetName(FilterClass.DynamicFilterFields SelectedField, ref string strCompareValue, string strValue)
        {
            // Works opposite to CheckFieldAndGetId: it writes display text for a stored value into
            // strCompareValue and returns true when the field type is handled. A conversion error
            // is shown in a message box and yields false, with strCompareValue left as it was.
            try
            {
                //Checking selected field id value
                if (SelectedField != null)
                {
                    //If seleccted field is combobox then mean to find ID from selected item id
                    if (SelectedField.ControlType == FilterClass.FilterControlType.ComboBox)
                    {
                        if (SelectedField.MasterDataType != MasterDataType.Grade)
                        {
                            // When no combo item list exists, one is built from DefaultValue as
                            // comma-separated id,name pairs. It is cached on the field's settings,
                            // so later calls reuse it.
                            if (SelectedField.ComboBoxSettings == null || SelectedField.ComboBoxSettings.ComboItemSource == null)
                            {
                                if (SelectedField.ComboBoxSettings == null)
                                {
                                    SelectedField.ComboBoxSettings = new FilterClass.ComboboxDet();
                                }
                                string[] strArr = SelectedField.DefaultValue.Split(',');
                                // Example: "1,A,2,B" splits into 4 parts, giving 2 pairs, (1,A)
                                // and (2,B). A trailing odd part is ignored because the loop needs
                                // j below Length. A non-numeric id throws in Convert.ToInt32 and
                                // reaches the catch.
                                var obj = new IdNamePair[strArr.Length / 2];
                                var j = 1;
                                var k = 0;
                                while (j < strArr.Length)
                                {
                                    obj[k] = new IdNamePair();
                                    obj[k].ID = Convert.ToInt32(strArr[j - 1]);
                                    obj[k].Name = strArr[j];
                                    j = j + 2;
                                    k++;
                                }
                                SelectedField.ComboBoxSettings.ComboItemSource = obj;
                            }

                            // An id that is not in the list yields empty display text, yet the
                            // method still returns true.
                            IdNamePair objNamePair = SelectedField.ComboBoxSettings.ComboItemSource.FirstOrDefault(p => p.ID == Convert.ToInt32(strValue));

                            if (objNamePair != null)
                            {
                                strCompareValue = objNamePair.Name;
                            }
                            else
                            {
                                strCompareValue = "";
                            }
                        }
                        else//Grade
                        {
                            // Grade values are shown unchanged.
                            strCompareValue = strValue;
                        }
                        return true;
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        // A temporary option control is configured from the field's settings. Its
                        // Text, read after SelectedID is set, is taken as the display value.
                        // ShowInactive is turned on before the lookup.
                        FOptionControl objFOptionControl = new FOptionControl();
                        objFOptionControl.ShowInactive = true;
                        switch (SelectedField.OptionControlSettings.OptionType)
                        {
                            case OptionControlType.DBTable:
                                objFOptionControl.TableView = SelectedField.OptionControlSettings.TableOrViewName;
                                objFOptionControl.DisplayColumn = SelectedField.OptionControlSettings.DisplayColumn;                                
                                objFOptionControl.PrimaryColumn = SelectedField.OptionControlSettings.PrimaryColumn;
                                objFOptionControl.IncludeGroups = SelectedField.OptionControlSettings.IncludeGroups;
                                objFOptionControl.SelectedID = Convert.ToInt32(strValue);
                                strCompareValue = objFOptionControl.Text;
                                
                                break;
                            case OptionControlType.Masters:                                
                                // Master lookups need a running application with a CommonServer
                                // property. Without either, the method returns false and the
                                // caller shows the stored value.
                                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                                {                                    
                                    return false;
                                }                                
                                // The master cache is asked for the sName entry matching this
                                // master type and id.
                                strCompareValue = (string)GlobalPref.CallServeRequest(CommonMethods.GetValueFromMasterCache, SelectedField.OptionControlSettings.MasterTypeId, Convert.ToInt32(strValue), "sName");
                                break;
                        }
                        return true;
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.DatePicker)
                    {
                        // Dates are stored as integers and rendered through Date using the global
                        // calendar type.
                        strCompareValue = new Date(Convert.ToInt32(strValue), GlobalPref.CalType).ToString();
                        return true;
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.CheckBox)
                    {
                        // Only "1" shows as True; anything else shows False.
                        strCompareValue = (strValue == "1" ? "True" : "False");
                        return true;
                    }
                    else if (SelectedField.ControlType == FilterClass.FilterControlType.TimePicker)
                    {
                        // Times stored as integers are formatted by FConvert.IntToStringTime.
                        strCompareValue = global::Focus.Common.DataStructs.FConvert.IntToStringTime(Convert.ToInt32(strValue));
                        return true;
                    }
                }
            }
            catch (Exception  ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            return false;
        }
        #endregion
        #endregion

        #region public GetFilterString
        /// <summary>
        /// Function to return filter string which is used in query
        /// </summary>
        /// <returns>string of filters to apply</returns>
        public string GetFilterString()
        {
            // Builds the id-form query from the current rows, running all validation and its
            // messages, then formats it through FilterCommon. The query passed on is null when
            // validation fails.
            return GetFilterString(CreateAdvFilterQueryWithId(0));
        }

        /// <summary>
        /// Function to retirn filter string based on filter array object
        /// </summary>
        /// <param name="objAdvFilter">filter array object</param>
        /// <returns>string</returns>
        public string GetFilterString(AdvanceFilterQuery[] objAdvFilter)
        {
            return FilterCommon.GetFilterString(objAdvFilter);
        }
        #endregion

        #region public GetFilterText
        /// <summary>
        /// Function to return filter string displaying user
        /// </summary>
        /// <returns>string</returns>
        public string GetFilterText()
        {
            // Failed validation returns null. That is distinct from the empty string returned when
            // nothing usable was entered.
            if (IsValidFilter() == false)
            {
                return null;
            }

            // A lone row whose conjunction, field, operator, compare-with and value all show
            // default text means nothing was entered. An empty string is returned, with a message
            // only when a condition is mandatory.
            if (m_arrLstAdvFilter.Count == 1)
            {
                grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[0] as grdAdvanceFilterRow;
                if (((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Operator" && ((TextBlock)objAdvGrid.lblConjunction.Content).Text == "Conjunction")
                {
                    if (((TextBlock)objAdvGrid.lblSelectField.Content).Text == CompareWith.OtherField.ToString() && ((TextBlock)objAdvGrid.lblCompareWith.Content).Text == "Compare With")
                    {
                        if (((TextBlock)objAdvGrid.lblCompareText.Content).Text == CompareWith.Value.ToString())
                        {
                            if (IsConditionMandatory)
                            {
                                FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            return "";
                        }
                    }
                }
            }


            StringBuilder objStringBuilder = new StringBuilder();
            Hashtable hashTable = new Hashtable();
            // This display-to-SQL table is separate from the one in LoadQueryIntoAdvanceFilter.
            // Here Not Equal to maps to "!=", and Contains opens a LOWER('% pattern that the value
            // branch below closes.
            hashTable.Add("Equal to", "=");
            hashTable.Add("Not Equal to", "!=");
            hashTable.Add("Less than", "<");
            hashTable.Add("Greater than", ">");
            hashTable.Add("Less than or equal to", "<=");
            hashTable.Add("Greater than or equal to", ">=");
            hashTable.Add("Is Blank", "=''");
            hashTable.Add("Is Not Blank", "<>''");
            hashTable.Add("Begin With", "LIKE ");
            hashTable.Add("Does Not Begin With", "NOT LIKE ");
            hashTable.Add("Contains", "LIKE LOWER('%");
            
            try
            {
                //Counting the no. of condition that are incorrect
                int iCountWrongCondition = 0;
                // Rows are written in list order, each as its conjunction text followed by its
                // condition; ")" rows append only ")". Rows still showing "Operator" are skipped
                // and count as wrong only if the user changed them.
                foreach (grdAdvanceFilterRow objGrid in m_arrLstAdvFilter)
                {
                    //if the condition is a closing paranthesis
                    if (((TextBlock)objGrid.lblConjunction.Content).Text == ")")
                    {
                        objStringBuilder.Append(") ");
                    }
                    else
                    {
                        //Checking if the condition is empty
                        if (((TextBlock)objGrid.lblSelectOperator.Content).Text == "Operator")
                        {
                            if (objGrid.IsRowChanged == true)
                            {
                                iCountWrongCondition++;
                            }
                        }
                        else
                        {
                            objStringBuilder.Append(((TextBlock)objGrid.lblConjunction.Content).Text + " ");

                            //Appending the field to the string with proper manner
                            string strSelectedField = ((TextBlock)objGrid.lblSelectField.Content).Text;
                            //Appending the operator to the string with proper manner
                            string strSelectedOperator = ((TextBlock)objGrid.lblSelectOperator.Content).Text;

                            // Removing spaces lets the display text match FilterOperator member
                            // names; "Is Blank", for example, becomes IsBlank.
                            string strOperWithoutSpace = strSelectedOperator.Replace(" ", "");
                            if (strOperWithoutSpace == FilterOperator.IsBlank.ToString())
                            {
                                // The blank test covers both NULL and whitespace-only values.
                                // Field Name, for example, gives (ISNULL(Name, '') = '' OR
                                // LEN(LTRIM(RTRIM(Name))) = 0).
                                objStringBuilder.Append(string.Format("(ISNULL({0}, '') = '' OR LEN(LTRIM(RTRIM({0}))) = 0) ", strSelectedField));
                            }
                            else if (strOperWithoutSpace == FilterOperator.IsNotBlank.ToString())
                            {
                                objStringBuilder.Append(string.Format("(ISNULL({0}, '') <> '' OR LEN(LTRIM(RTRIM({0}))) <> 0) ", strSelectedField));
                            }
                            else
                            {
                                if (strSelectedOperator != "Contains")
                                {
                                    objStringBuilder.Append(string.Format("{0} ", strSelectedField));
                                }
                                else
                                {
                                    // Contains compares lower-cased text on both sides. Field Name
                                    // with value ab gives LOWER(Name) LIKE LOWER('%ab%').
                                    objStringBuilder.Append(string.Format("LOWER({0}) ", strSelectedField));
                                }           

                                //Appending the operator to the string in proper manner
                                if (hashTable.Contains(strSelectedOperator))
                                {
                                    // Operator texts missing from the table are appended exactly
                                    // as displayed.
                                    strSelectedOperator = (string)hashTable[strSelectedOperator];
                                }

                                objStringBuilder.Append(strSelectedOperator);

                                //Appending the comparevalue to the string in proper manner
                                string strSelectedComVal = ((TextBlock)objGrid.lblCompareText.Content).Text;
                                if (strSelectedOperator == "Begin With" || strSelectedOperator == "Does Not Begin With")
                                {
                                    // With the first compare-with entry selected, the text becomes
                                    // a quoted prefix pattern such as 'ab%'. Otherwise it is
                                    // appended bare, as a column reference.
                                    if (objGrid.cboCompareWith.SelectedIndex == 0)
                                    {
                                        objStringBuilder.Append("'" + ((TextBlock)objGrid.lblCompareText.Content).Text + "%' ");
                                    }
                                    else
                                    {
                                        objStringBuilder.Append(" " + ((TextBlock)objGrid.lblCompareText.Content).Text + " ");
                                    }
                                }
                                else if (strOperWithoutSpace == "Contains")
                                {
                                    // The first compare-with entry closes the LOWER('% opened by
                                    // the operator. Value ab, for example, appends ab%').
                                    if (objGrid.cboCompareWith.SelectedIndex == 0)
                                    {
                                        objStringBuilder.Append(((TextBlock)objGrid.lblCompareText.Content).Text + "%')" + " ");
                                    }
                                    else
                                    {
                                        objStringBuilder.Append(" " + ((TextBlock)objGrid.lblCompareText.Content).Text + " ");
                                    }
                                }
                                else if (strSelectedOperator == "IsBlank" || strSelectedOperator == "IsNotBlank")
                                {
                                    objStringBuilder.Append(" ");
                                }
                                else
                                {
                                    // Other-field and field comparisons append the compare text
                                    // unquoted, as a column reference. Plain values are wrapped in
                                    // single quotes exactly as the label shows them.
                                    if (objGrid.SelectedCompareWith == CompareWith.OtherField)
                                    {
                                        objStringBuilder.Append(" " + ((TextBlock)objGrid.lblCompareText.Content).Text + " ");
                                    }
                                    else if (objGrid.SelectedCompareWith == CompareWith.Field)
                                    {
                                        objStringBuilder.Append(" " + strSelectedComVal + " ");
                                    }
                                    else
                                    {
                                        objStringBuilder.Append(" '" + ((TextBlock)objGrid.lblCompareText.Content).Text + "' ");
                                    }
                                }
                            }
                        }
                    }
                }
                
                //Checking if atleast one condition is not correct then
                //It means that other conditions are correct and few are not
                if (iCountWrongCondition > 0)
                {
                    // One changed but incomplete row discards the whole text, and Result becomes
                    // false.
                    FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    this.bResult = false;
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Any exception yields an empty string with Result false. Label content that is
                // not a TextBlock, for example, fails the casts above.
                this.bResult = false;
                General.TraceError(ex.Message);
                objStringBuilder.Remove(0, objStringBuilder.Length);
                return objStringBuilder.ToString();
            }

            //Setting the result variable to true
            this.bResult = true;
            // Result becomes true only on this path.
            return objStringBuilder.ToString();
        }
        #endregion

        #region internal CheckConjunctions
        /// <summary>
        /// Function to get the position of a row in the advance filter
        /// </summary>
        /// <param name="obj">grdAdvanceFilterRow object</param>
        /// <returns>index of the row</returns>
        internal int CheckConjunctions(grdAdvanceFilterRow obj)
        {
            // Returns the zero-based position of the row in the tracked list, or -1 when the row
            // is not tracked.
            return m_arrLstAdvFilter.IndexOf(obj);
        }
        #endregion

        #region public CheckFilterFormat
        /// <summary>
        /// Function to check filter format
        /// </summary>
        /// <returns>boolean</returns>
        public Boolean CheckFilterFormat()
        {
            //Checking for the no. of paranthesis correct or not
            int ParanthesisCount = 0;

            //Traversing the advance filter grid row by row
            foreach (grdAdvanceFilterRow obj in m_arrLstAdvFilter)
            {
                //Is it opening paranthesis
                if (((TextBlock)obj.lblConjunction.Content).Text.Contains("("))
                {
                    // Returns true when a problem is found and false when the format is
                    // acceptable. A conjunction containing "(" adds one and one containing ")"
                    // subtracts one, at most once per row. For example, WHERE(, AND, ) gives 1 + 0
                    // - 1 = 0.
                    ParanthesisCount++;
                }

                //Is it closing prnthesis
                if (((TextBlock)obj.lblConjunction.Content).Text.Contains(")"))
                {
                    ParanthesisCount--;
                }

                //if the checking if the row is empty or not
                if (((TextBlock)obj.lblConjunction.Content).Text != ")")
                {
                    //checking that the operator is not empty
                    if (((TextBlock)obj.lblSelectOperator.Content).Text == "Is Blank" || ((TextBlock)obj.lblSelectOperator.Content).Text == "Is Not Blank")
                    {
                        // Blank tests need only a conjunction and a field; either still showing
                        // default text fails the check.
                        if (((TextBlock)obj.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)obj.lblSelectField.Content).Text == CompareWith.OtherField.ToString())
                        {
                            //Showing message is there are more than one rows
                            if (m_arrLstAdvFilter.Count > 1)
                            {
                                // The message is suppressed when only one row exists, but true is
                                // still returned. A lone untouched row is therefore reported as a
                                // problem silently.
                                FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            return true;
                        }
                    }
                    else if (((TextBlock)obj.lblSelectOperator.Content).Text == "Begin With" || ((TextBlock)obj.lblSelectOperator.Content).Text == "Does Not Begin With")
                    {
                        // Begin-with tests also need compare text.
                        if (((TextBlock)obj.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)obj.lblSelectField.Content).Text == CompareWith.OtherField.ToString() || ((TextBlock)obj.lblCompareText.Content).Text == CompareWith.Value.ToString())
                        {
                            //Showing message is there are more than one rows
                            if (m_arrLstAdvFilter.Count > 1)
                            {
                                FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            return true;
                        }
                    }
                    else
                    {
                        // Every other operator needs every label set.
                        if (((TextBlock)obj.lblConjunction.Content).Text == "Conjunction"
                        || ((TextBlock)obj.lblSelectField.Content).Text == CompareWith.OtherField.ToString() || ((TextBlock)obj.lblSelectOperator.Content).Text == "Operator" || ((TextBlock)obj.lblCompareWith.Content).Text == "Compare With" || ((TextBlock)obj.lblCompareText.Content).Text == CompareWith.Value.ToString())
                        {
                            //Showing message is there are more than one rows
                            if (m_arrLstAdvFilter.Count > 1)
                            {
                                FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            return true;
                        }
                    }
                }
            }

            //If the paranthesis are not aqual
            if (ParanthesisCount != 0)
            {
                // Balance is checked only after every row has passed, because a bad row returns
                // early.
                FMessageBox.Show("Paranthesis mismatch in Advance Filter. Please verify them", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return true;
            }
            return false;
        }
        #endregion

        #region public GetAdvanceFilters
        /// <summary>
        /// Function to get the collection of advance filter collections
        /// </summary>
        /// <returns>Collection of advance filter collections</returns>
        public ArrayList GetAdvanceFilters()
        {
            // Returns the tracking list itself, so changes made through it alter the grid's row
            // bookkeeping directly.
            return m_arrLstAdvFilter;
        }
        #endregion

        #region public GetFilters
        /// <summary>
        /// Function to get the filter query based on filter id
        /// </summary>
        /// <param name="iFilterId">Filter id</param>
        /// <returns>Filter query array object</returns>
        public FilterQuery[] GetFilters(int iFilterId)
        {
            // Conditions come back tagged with the given filter id. The result is null when the
            // rows fail validation or nothing usable was entered.
            return CreateAdvanceFilterQuery(iFilterId);
        }

        /// <summary>
        /// Function to get the filter query
        /// </summary>
        /// <returns>Returns the filter query array</returns>
        public FilterQuery[] GetFilters()
        {
            // Same as reading the FilterQuery property.
            return CreateAdvanceFilterQuery(0);
        }
        #endregion
        
        #region public IsValidFilter
        /// <summary>
        /// Function to check advance filter is valid or not
        /// </summary>
        /// <returns>boolean</returns>
        public Boolean IsValidFilter()
        {
            //Summation of all conditions are stored in stringbulder and mainly used to found out if in the filter 
            //parentheses open and close match or not
            StringBuilder stringBuilder = new StringBuilder();
            foreach (grdAdvanceFilterRow grid in m_arrLstAdvFilter)
            {
                // Conjunction texts are concatenated so parentheses can be counted across all
                // rows. "WHERE( AND ) " holds one of each, for example.
                stringBuilder.AppendFormat("{0} ", ((TextBlock)grid.lblConjunction.Content).Text);
                // A row other than a blank test that still shows "Type a Value" stops validation
                // at once with a message.
                if (((TextBlock)grid.lblSelectOperator.Content).Text != "Is Blank"
                    && ((TextBlock)grid.lblSelectOperator.Content).Text != "Is Not Blank"
                    && ((TextBlock)grid.lblCompareText.Content).Text == "Type a Value")
                {
                    FMessageBox.Show("Condition contains wrong value, Can not proceed further", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }
            }
            string strResult = stringBuilder.ToString();
            //if any parentheses apparent in the filter
            if (strResult.Contains("(") || strResult.Contains(")"))
            {
                //No. of open braces in filter
                int totalOpenBracesInFilter = 0;
                //No. of close braces in  filter
                int totalCloseBracesInFilter = 0;
                // Every parenthesis character is counted here, so one conjunction holding two of
                // them counts twice.
                foreach (char character in strResult.ToCharArray())
                {
                    //means open brace found
                    if (character == '(')
                    {
                        //increment open braces count
                        totalOpenBracesInFilter++;
                    }//means close brace found
                    else if (character == ')')
                    {
                        //increment close braces count
                        totalCloseBracesInFilter++;
                    }
                }
                //Check if open and close brace do not match (then you need to inform user)
                if (totalOpenBracesInFilter != totalCloseBracesInFilter)
                {
                    FMessageBox.Show("Condition contains wrong syntax, Can not proceed further", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }
            }
            return true;
        }
        #endregion
          
        #region public CreateAdvanceFilterQuery
        /// <summary>
        /// Function to convert key values into value.
        /// _Id property is string and that values are stored i.e. =;and so on.
        /// Operator _Id property is 1;3 and so on
        /// Function loads the values for _Id properties.
        /// </summary>
        /// <param name="iFilterId">Filter id</param>
        /// <returns>Filter query array object</returns>
        public FilterQuery[] CreateAdvanceFilterQuery(int iFilterId)
        {
            try
            {
                //If creating advfilter query with id is succesfull then 
                AdvanceFilterQuery[] objLstAdvFilterQuery = CreateAdvFilterQueryWithId(iFilterId);
                // The id-form query is built first, with its validation. A null result there gives
                // a null result here too.
                FilterQuery[] objLstFilterQuery = null;
                //Checking if objLstAdvFilterQuery returen the Advance object
                if (objLstAdvFilterQuery != null)
                {
                    //objConjunction hashtable contains conjunction values
                    Hashtable objConjunction = new Hashtable();
                    //objOperator hashtable contains operator values
                    Hashtable objOperators = new Hashtable();
                    Hashtable objCompareWith = new Hashtable();

                    //LoadIdAsKey in the below method is nothing but loading hashtable objects with the 
                    //Assigning key as Id and Assigning values as Values since we need to convert the query in the generalised format
                    //Hencely this method helps for converting to the generalised format.
                    FilterCommon.LoadIdAsKey(ref objConjunction, ref objOperators, ref objCompareWith);

                    //Declaring the length of the FilterQuery object equal to the AdvanceFilterQuery
                    objLstFilterQuery = new FilterQuery[objLstAdvFilterQuery.Length];

                    //objLstAdvFilterQuery.Length i.e no. of rows of grid
                    for (int i = 0; i < objLstAdvFilterQuery.Length; i++)
                    {
                        objLstFilterQuery[i] = new FilterQuery();

                        objLstFilterQuery[i].FilterId = iFilterId;
                        // Ids are turned back into texts through FilterCommon's id-keyed tables.
                        // An id missing from a table makes the lookup return null, and ToString
                        // throws into the catch below.
                        objLstFilterQuery[i].Conjunction = objConjunction[objLstAdvFilterQuery[i].Conjunction].ToString();
                        // Closing-parenthesis entries keep only the filter id and the conjunction.
                        if (objLstFilterQuery[i].Conjunction != ")")
                        {
                            objLstFilterQuery[i].FieldName = objLstAdvFilterQuery[i].FieldName;
                            objLstFilterQuery[i].Operator = objOperators[objLstAdvFilterQuery[i].Operator].ToString();
                            objLstFilterQuery[i].CompareWith = objCompareWith[objLstAdvFilterQuery[i].CompareWith].ToString();
                            objLstFilterQuery[i].CompareValue = objLstAdvFilterQuery[i].CompareValue;
                            objLstFilterQuery[i].CompareText = objLstAdvFilterQuery[i].CompareText;
                        }
                    }
                }
                return objLstFilterQuery;
            }
            catch (Exception ex)
            {
                // The failure is shown with the method and type names and null is returned.
                // Callers cannot tell this null from a validation failure.
                FMessageBox.Show("Method :: " + MethodBase.GetCurrentMethod().Name + " ::" + MethodBase.GetCurrentMethod().DeclaringType.Name + " ::" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }
        }
        #endregion

    
        #region public CreateAdvFilterQueryWithId
        /// <summary>
        /// Function to create filter query with id
        /// </summary>
        /// <param name="iFilterId">int type of filter id</param>
        /// <returns>AdvanceFilterQuery array object</returns>
        public AdvanceFilterQuery[] CreateAdvFilterQueryWithId(int iFilterId)
        {
            // Converts each row into an AdvanceFilterQuery, with conjunction, operator and
            // compare-with turned into ids. Result is updated on every validation outcome, and
            // m_AdvanceFilterQuery is updated on success.
            try
            {
                //If the validation passes
                if (IsValidFilter() == false)
                {
                    return null;
                }

                int iCountWrongCondition = 0;
                // A lone untouched default row means no filter. Null is returned, with a message
                // only when a condition is mandatory.
                if (m_arrLstAdvFilter.Count == 1)
                {
                    grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[0] as grdAdvanceFilterRow;
                    if (((TextBlock)objAdvGrid.lblConjunction.Content).Text == "Conjunction" && ((TextBlock)objAdvGrid.lblSelectOperator.Content).Text == "Operator")
                    {
                        if (((TextBlock)objAdvGrid.lblSelectField.Content).Text == CompareWith.OtherField.ToString() && ((TextBlock)objAdvGrid.lblCompareWith.Content).Text == "Compare With")
                        {
                            if (((TextBlock)objAdvGrid.lblCompareText.Content).Text == CompareWith.Value.ToString())
                            {
                                if (IsConditionMandatory)
                                {
                                    FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                                }
                                return null;
                            }
                        }
                    }
                }

                //Hashtable objConjunction contains all the conjuction values
                //Hashtable objOperators contains all the operators
                //Hashtable objField contains all the fields
                Hashtable objConjunction = new Hashtable();
                Hashtable objOperators = new Hashtable();
                Hashtable objField = new Hashtable();
                // FilterCommon supplies text-keyed tables, and FieldName-to-Id pairs are added for
                // the data source. A repeated FieldName makes LoadIdAsValue show an error and stop
                // filling objField at that field.
                Hashtable objCompareWith = new Hashtable();

                //Reading all the all values and stroring them into the hashtables
                LoadIdAsValue(ref objConjunction, ref objOperators, ref objField, ref objCompareWith);

                //Declaring the advance filter object equal to the number of records i.e m_arrLstAdvFilter.Count
                AdvanceFilterQuery[] objLstAdvFilterQuery = new AdvanceFilterQuery[m_arrLstAdvFilter.Count];
                //Intialising i.e incrementing variables by zero
                int iCount = 0;
                // The array has one slot per row, but iCount advances only for rows that produce a
                // condition. Each skipped row leaves a trailing null slot. For example, with three
                // rows where the second lacks an operator, slots 0 and 1 are filled and slot 2
                // stays null.
                string tempConjunction = "";
                string tempOperator = "";
                string tempCompare = "";
                string strOper = string.Empty;
                string strConjun = string.Empty;
                string strFld = string.Empty;
                string strComWith = string.Empty;
                string strComText = string.Empty;
                FilterClass.DynamicFilterFields SelectedField = null;

                //Traversing through each row
                foreach (grdAdvanceFilterRow obj in m_arrLstAdvFilter)
                {
                    // Per-row values are reset so nothing carries over from the previous row.
                    tempConjunction = "";
                    tempOperator = "";
                    tempCompare = "";
                    SelectedField = null;

                    //strings stroring from objects
                    strOper = ((TextBlock)obj.lblSelectOperator.Content).Text;
                    strConjun = ((TextBlock)obj.lblConjunction.Content).Text;
                    strFld = ((TextBlock)obj.lblSelectField.Content).Text;
                    strComWith = ((TextBlock)obj.lblCompareWith.Content).Text;
                    strComText = ((TextBlock)obj.lblCompareText.Content).Text;


                    //Checking the conjunction is not empty
                    if (strConjun != "Conjunction")
                    {
                        //Is it closing prnthesis
                        if (strConjun == ")")
                        {
                            // A ")" row counts as a condition but carries no field. It also counts
                            // as wrong when the user changed it.
                            objLstAdvFilterQuery[iCount] = new AdvanceFilterQuery();
                            objLstAdvFilterQuery[iCount].FilterId = iFilterId;
                            objLstAdvFilterQuery[iCount].Conjunction = Convert.ToInt32(objConjunction[")"]);
                            // The chained assignment sets Operator, FieldId and CompareWith all to
                            // -1.
                            objLstAdvFilterQuery[iCount].Operator = objLstAdvFilterQuery[iCount].FieldId = objLstAdvFilterQuery[iCount].CompareWith = -1;
                            objLstAdvFilterQuery[iCount].CompareValue = CompareWith.Value.ToString();
                            iCount++;

                            if (obj.IsRowChanged == true)
                            {
                                iCountWrongCondition++;
                            }
                        }
                        else if (strFld == CompareWith.OtherField.ToString() || strOper == "Operator")
                        {                           
                            // Rows with a default field or operator produce nothing. Whether they
                            // were changed decides only whether the final null result comes with a
                            // message.
                            if (obj.IsRowChanged == true)
                            {
                                iCountWrongCondition++;
                            }
                        }
                        //if the row is Not Blank and is Not Blank and CompareWith is CompareWith 
                        else if (strOper != "Is Blank" && strOper != "Is Not Blank" && strComWith == "Compare With")
                        {
                            // Value comparisons without a chosen compare-with are treated the same
                            // way.
                            if (obj.IsRowChanged == true)
                            {
                                iCountWrongCondition++;
                            }
                        }
                        else
                        {
                            //Declaring Advance filter query object for each row of the grid
                            objLstAdvFilterQuery[iCount] = new AdvanceFilterQuery();

                            //Assigning object having id value is equal to selected field
                            //dont do string compare bz field name may be repeated like FirstName then there will be to match selectedfield
                            SelectedField = m_arrGetDataSource.FirstOrDefault(p => p.Id == Convert.ToInt32(obj.lblSelectField.Tag));

                            //Comparing selected operator
                            if (strOper != "Operator")
                            {
                                //tempOperator = operator_key_id
                                tempOperator = objOperators[strOper].ToString();
                            }
                            //Comparing if the operator is IsBlank or IsNotBlank        
                            if (strOper == "Is Blank" || strOper == "Is Not Blank")
                            {
                                // Blank tests use the operator text as the compare-with key and
                                // store no compare value.
                                tempCompare = strOper;
                                strComText = "";
                            }
                            else if (strOper == "Begin With" || strOper == "Does Not Begin With" || strOper == "Contains")
                            {
                                // Begin-with and Contains also key compare-with by the operator
                                // text and keep the label text as the value.
                                tempCompare = strOper;
                                strComText = ((TextBlock)obj.lblCompareText.Content).Text;
                            }
                            else
                            {
                                strComText = ((TextBlock)obj.lblCompareText.Content).Text;
                                // All other operators key compare-with by the chosen compare-with
                                // text.
                                tempCompare = strComWith;

                                if (strComWith == CompareWith.Value.ToString())
                                {
                                    // For value comparisons, the label text is converted to its
                                    // stored form; a date row, for example, stores its int iValue.
                                    // When the row's SelectedValue is an int, the converted value
                                    // is also kept in iValue.
                                    if (CheckFieldAndGetId(SelectedField, ref strComText, obj) == false)
                                    {
                                        strComText = ((TextBlock)obj.lblCompareText.Content).Text;
                                        objLstAdvFilterQuery[iCount].CompareValue = strComText;
                                    }
                                    else if (obj.SelectedValue is int)
                                    {
                                        objLstAdvFilterQuery[iCount].iValue = Convert.ToInt32(strComText);
                                        objLstAdvFilterQuery[iCount].CompareValue = strComText;
                                    }
                                }
                                else if (obj.SelectedCompareWith == CompareWith.OtherField)
                                {
                                    // Other-field comparisons store the chosen field's FieldName,
                                    // not the header shown in the label. SelectedValue must
                                    // therefore hold a DynamicFilterFields.
                                    strComText = ((FilterClass.DynamicFilterFields)obj.SelectedValue).FieldName;
                                }
                                else if (obj.SelectedCompareWith == CompareWith.TreeField)
                                {

                                    // Tree comparisons store the selected node's Id. Without a
                                    // selected node, the whole build stops with null and Result
                                    // false.
                                    ComboTreeViewModel objSelecItem = obj.SelectedValue as ComboTreeViewModel;

                                    if (objSelecItem != null)
                                    {
                                        strComText = Convert.ToString(objSelecItem.Id);
                                        objLstAdvFilterQuery[iCount].iValue =
Convert.ToInt32(strComText);
                                        objLstAdvFilterQuery[iCount].CompareValue = strComText;
                                    }
                                    else
                                    {
                                        if (IsConditionMandatory)
                                        {
                                            FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                                        }
                                        this.bResult = false;
                                        return null;
                                    }
                                }
                            }

                            objLstAdvFilterQuery[iCount].FilterId = iFilterId;
                            if (SelectedField != null)
                            {
                                // FieldId, Name and value type are filled only when the Id in the
                                // field label's Tag matched a field in the source.
                                objLstAdvFilterQuery[iCount].FieldId = SelectedField.Id;
                                objLstAdvFilterQuery[iCount].Name = SelectedField.FieldName;
                                objLstAdvFilterQuery[iCount].iValueType = SelectedField.MasterDataType;
                            }
                            // An id lookup that misses returns null, and Convert.ToInt32 turns
                            // null into 0. tempOperator is non-empty here, because rows still
                            // showing "Operator" were handled by earlier branches.
                            objLstAdvFilterQuery[iCount].Conjunction = Convert.ToInt32(objConjunction[strConjun]);
                            objLstAdvFilterQuery[iCount].Operator = Convert.ToInt32(tempOperator);
                            objLstAdvFilterQuery[iCount].CompareWith = Convert.ToInt32(objCompareWith[tempCompare]);
                            // Every condition's CompareValue is set here, so this is its final
                            // stored value. CompareText keeps the label text for display.
                            objLstAdvFilterQuery[iCount].CompareValue = strComText;
                            objLstAdvFilterQuery[iCount].CompareText = ((TextBlock)obj.lblCompareText.Content).Text;
                            iCount++;
                        }
                    }
                }

                //Checking if the grid rows are not equalent to object i.e conditions
                //then it means that atleast one condition is incorrect

                //Checking if atleast one condition is not correct then
                //It means that other conditions are correct and few are not
                if (m_arrLstAdvFilter.Count != objLstAdvFilterQuery.Length)
                {
                    if (IsConditionMandatory)
                    {
                        FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                    this.bResult = false;
                    return null;
                }
                else
                {
                    //Check if any of the object gets null
                    foreach (AdvanceFilterQuery objAdv in objLstAdvFilterQuery)
                    {
                        // A null slot means at least one row produced no condition, so the whole
                        // query is rejected. The message is "mandatory" for a lone row when
                        // conditions are mandatory, "wrong" when a changed row was incomplete, and
                        // otherwise there is none.
                        if (objAdv == null)
                        {
                            if (IsConditionMandatory && m_arrLstAdvFilter.Count == 1)
                            {
                                FMessageBox.Show("Atleast one condition is mandatory", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            else
                            {
                                if (iCountWrongCondition > 0)
                                {
                                    FMessageBox.Show("One of the condition is wrong.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                                }
                            }
                            this.bResult = false;
                            return null;
                        }
                    }
                    // Result and the stored query are updated only when every row produced a
                    // condition.
                    this.bResult = true;

                    //Setting members
                    m_AdvanceFilterQuery = objLstAdvFilterQuery;

                    return objLstAdvFilterQuery;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown with this method's name and give null. On this path Result
                // keeps its previous value.
                FMessageBox.Show("Method :: " + MethodBase.GetCurrentMethod().Name + " ::" +  MethodBase.GetCurrentMethod().DeclaringType.Name + " ::" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return null;
            }
        }
        #endregion

        #region Get AdvanceFilterQuery
        /// <summary>
        /// Function for getting Advance filter query
        /// </summary>
        /// <returns></returns>
        public AdvanceFilterQuery[] GetAdvanceFilterQuery()
        {
            // Same as reading the AdvanceFilterQuery property.
            return CreateAdvFilterQueryWithId(0);
        }
        #endregion

        #endregion

        #region AdvanceFilterQuery Functions
        #region SetAdvanceFilterQuery
        /// <summary>
        /// Function to set advance filter query
        /// </summary>
        /// <param name="objLstFilterQuery">AdvanceFilteQuery</param>
        public void SetAdvanceFilterQuery(AdvanceFilterQuery[] objLstFilterQuery)
        {
            //Getting all the required valus in hashtable for easy retrieval
            Hashtable objConjunction = new Hashtable();
            Hashtable objOperators = new Hashtable();
            Hashtable objField = new Hashtable();
            // These id-keyed tables turn each stored id back into its text form; objField maps a
            // field's Id to its FieldName.
            Hashtable objCompareWith = new Hashtable();

            //Loadijng all the values and storing the same in the hashtables
            //Key is nothing but id and lobjectvalues or hashtable value
            LoadIdAsKey(ref objConjunction, ref objOperators, ref objField, ref objCompareWith);

            //Checking the no. of queries
            if (objLstFilterQuery.Length != 0)
            {
                //Checking the count is greaterthen zero then clearing the rows and columns of the grid
                if (m_arrLstAdvFilter.Count > 0)
                {
                    // An empty array leaves the current rows unchanged, and null throws on Length.
                    // Existing rows are detached and their definitions removed without adding a
                    // default row, and the loaded-field list is emptied.
                    UnregisterNamesOfGrid(ref grdAdvanceFilter);
                    grdAdvanceFilter.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
                    m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                    if (m_arrLstControls != null)
                    {
                        m_arrLstControls.Clear();
                    }
                }

                //Traversing through each advance filter
                foreach (AdvanceFilterQuery objAdvQuery in objLstFilterQuery)
                {
                    // Null entries in the array are skipped.
                    if (objAdvQuery != null)
                    {
                        //Declaring Filter query object
                        FilterQuery objQuery = new FilterQuery();
                        //Assigning filter query conjunction
                        objQuery.Conjunction = objConjunction[objAdvQuery.Conjunction].ToString();

                        // A conjunction id missing from the table makes ToString throw, which
                        // stops the whole load.
                        FilterClass.DynamicFilterFields SelectedField = null;

                        // A condition has a field when FieldId is positive, or when it is non-zero
                        // and its tree data has a positive SubParentId; null TreeData converts to
                        // 0. For example, FieldId -1 with no tree data, as stored for ")" rows,
                        // takes the else branch.
                        if (objAdvQuery.FieldId > 0 || (objAdvQuery.FieldId != 0 && Convert.ToInt32(objAdvQuery.TreeData?.SubParentId) > 0 ))
                        {
                            // The FieldId must be a key in objField; a missing id yields null, and
                            // ToString throws.
                            objQuery.FieldName = objField[objAdvQuery.FieldId as object].ToString();
                            SelectedField = m_arrGetDataSource.FirstOrDefault(p => p.Id == objAdvQuery.FieldId);
                        }
                        else
                        {
                            // Rows without a field get the default field text, but SelectedField
                            // stays null. LoadQueryIntoAdvanceFilter therefore adds them only when
                            // their conjunction is ")".
                            objQuery.FieldName = CompareWith.OtherField.ToString();
                        }

                        if (objAdvQuery.FieldId > 0 || (objAdvQuery.FieldId != 0 && Convert.ToInt32(objAdvQuery.TreeData?.SubParentId) > 0))
                        {
                            objQuery.Operator = objOperators[objAdvQuery.Operator].ToString();
                            objQuery.CompareWith = objCompareWith[objAdvQuery.CompareWith].ToString();
                            // An empty stored CompareValue falls back to the numeric iValue, which
                            // is 0 when neither was set.
                            if (objAdvQuery.CompareValue != null && objAdvQuery.CompareValue != string.Empty)
                            {
                                objQuery.CompareValue = objAdvQuery.CompareValue;
                            }
                            else
                            {
                                objQuery.CompareValue = objAdvQuery.iValue.ToString();
                            }
                        }
                        //Loading query into advance filter
                        LoadQueryIntoAdvanceFilter(objQuery, SelectedField);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region public DeleteRowOfGrid
        /// <summary>
        /// Function to delete row of the grid
        /// </summary>
        /// <param name="grd">grid object in which the row is changed</param>
        /// <param name="grdRow">grid row returned</param>
        /// <param name="iRowNum">Row id of the grid</param>
        public void DeleteRowOfGrid(ref Grid grd, Grid grdRow, int iRowNum, ref ArrayList objArrList)
        {
            // iRowNum is the row's 1-based Tag. Deleting the only row asks for confirmation and,
            // on Yes, resets to one fresh default row instead of leaving the grid empty.
            if (m_arrLstAdvFilter.Count == 1)
            {
                if (FMessageBox.Show("Do you want to delete this condition also?", "Information", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Clear();
                }
                return;
            }

            // All rows are detached first, while the list still holds the row being deleted.
            // ArrangeRowsOfGrid re-adds the rest afterwards.
            UnregisterNamesOfGrid(ref grd);
            grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter[iRowNum - 1] as grdAdvanceFilterRow;
            string FieldName = string.Empty;
            if(objAdvGrid.lblSelectField.Tag != null)
            {
                // The field is found by the Id in the label's Tag. That Id must exist in the
                // source, because a missing match makes FirstOrDefault return null and FieldName
                // throw.
                FieldName = m_arrGetDataSource.FirstOrDefault(p => p.Id == Convert.ToInt32(objAdvGrid.lblSelectField.Tag)).FieldName;
            }
            
            // The deleted row's field name is removed once from the caller's list when present.
            if (objArrList != null && objArrList.Contains(FieldName))
            {
                objArrList.Remove(FieldName);
            }
            m_arrLstAdvFilter.RemoveAt(iRowNum - 1);
            grd.RowDefinitions.RemoveRange(0, m_arrLstAdvFilter.Count);
            objAdvGrid = m_arrLstAdvFilter[0] as grdAdvanceFilterRow;
            // The new first row must read WHERE, and a row that opened a group becomes WHERE(
            // instead. For example, deleting the first row of WHERE, AND(, ... turns AND( into
            // WHERE(.
            if (((TextBlock)objAdvGrid.lblConjunction.Content).Text == "WHERE" || ((TextBlock)objAdvGrid.lblConjunction.Content).Text == "WHERE(")
            {
                ArrangeRowsOfGrid(ref grd);
            }
            else
            {
                ((TextBlock)objAdvGrid.lblConjunction.Content).Text = ((TextBlock)objAdvGrid.lblConjunction.Content).Text.Contains("(") ? "WHERE(" : "WHERE";
                ArrangeRowsOfGrid(ref grd);
            }
        }
        #endregion

        #region public ChangeContentOfControl
        /// <summary>
        /// function to change the content of the control
        /// </summary>
        /// <param name="SelectedField">selected field on the grid</param>
        /// <param name="strValue">string value</param>
        /// <param name="iValue">int value</param>
        public void ChangeContentOfControl(FilterClass.DynamicFilterFields SelectedField, string strValue, int iValue, object SelectedValue)
        {
            if (m_arrLstAdvFilter.Count >= 1)
            {
                // Updates the last row with the same FieldName, skipping blank-test rows, which
                // show no value. With two Name rows, for example, the second is changed. Nothing
                // happens when no row matches.
                grdAdvanceFilterRow objAdvGrid = m_arrLstAdvFilter.OfType<grdAdvanceFilterRow>().LastOrDefault(p => p.SelectedField.FieldName == SelectedField.FieldName 
                    && p.SelectedOperator != "Is Blank" && p.SelectedOperator != "Is Not Blank");

                if (objAdvGrid != null)
                {
                    objAdvGrid.SelectedValue = SelectedValue;
                    objAdvGrid.iValue = iValue;
                    // Only the value, id and shown text change; operator and compare-with stay as
                    // they were.
                    objAdvGrid.lblCompareText.Content = AddTextBlock(strValue);
                }
            }
        }
        #endregion

        #region Add TextBlock
        /// <summary>
        /// Function to add textblock control to grid with underline on text
        /// </summary>
        /// <param name="strTbName">string value of textbox name</param>
        /// <returns></returns>
        private TextBlock AddTextBlock(string strTbName)
        {
            // Every row label is filled with a TextBlock made here. All readers cast label Content
            // to TextBlock, so any other content type would throw InvalidCastException.
            TextBlock tb = new TextBlock();
            tb.Text = strTbName;
            SetLinearGradientUnderline(ref tb);
            return tb;
        }
        #endregion

        #region SetLinearGradientUnderline
        /// <summary>
        /// Function for setting underline to the textblock
        /// </summary>
        /// <param name="tb"></param>
        void SetLinearGradientUnderline(ref TextBlock tb)
        {
            // Builds one TextDecoration at its default location, an underline, drawn with a solid
            // black pen 1 pixel thick regardless of font size. It replaces any decorations already
            // on the block.
            TextDecoration decor = new TextDecoration();
            Pen p = new Pen();
            p.Brush = Brushes.Black;
            p.Thickness = 1;
            p.DashStyle = DashStyles.Solid;
            decor.Pen = p;          
            decor.PenThicknessUnit = TextDecorationUnit.Pixel;
            TextDecorationCollection objCollection = new TextDecorationCollection();
            objCollection.Add(decor);
            tb.TextDecorations = objCollection;
        }
        #endregion

        #endregion

        #region Event Functions
        #region Grid Loaded Event
        /// <summary>
        /// GridLoaded Event for checking if grid is loaded or not
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">RoutedEventArgs object</param>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF. The setup runs once, on the first Loaded that
            // finds no rows, because m_bIsLoaded is set only inside that branch.
            try
            {
                //Checking if grid is loaded or not
                if (m_bIsLoaded == false)
                {
                    
                    //Checking if our collection contains no records then add a default record
                    if (m_arrLstAdvFilter == null || m_arrLstAdvFilter.Count == 0)
                    {
                        //Setting m_bIsLoaded to true
                        m_bIsLoaded = true;

                        // A new field-name list replaces any earlier one.
                        m_arrLstControls = new ArrayList();

                        m_arrLstAdvFilter.RemoveRange(0, m_arrLstAdvFilter.Count);
                        //Clearing the grid
                        Clear();

                        // A query assigned before loading is applied after the default row exists.
                        // SetAdvanceFilterQuery then replaces that row with the stored conditions.
                        if (m_AdvanceFilterQuery != null)
                        {
                            SetAdvanceFilterQuery(m_AdvanceFilterQuery);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Setup errors are shown to the user and not rethrown.
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region  AddAdvanceFilter Event
        /// <summary>
        /// Add Advance First Event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">RoutedEventArgs object</param>
        private void btnAddAdvanceFilter_Click(object sender, RoutedEventArgs e)
        {
            //Adding a new row to the advance filter grid
            AddAdvanceFilterRow();
        }
        #endregion
        #endregion

        #region Convertion methodds
        #region LoadIdAsValue

        /// <summary>
        /// Function to find out _Id property
        /// Function loads the values for _Id properties.
        /// </summary>        
        /// <param name="objConjunction">HashTable containing conjunction</param>
        /// <param name="objOperators">HashTable containing operators</param>
        /// <param name="objField">HashTable containing fields</param>
        private void LoadIdAsValue(ref Hashtable objConjunction, ref Hashtable objOperators, ref Hashtable objField, ref Hashtable objCompareWith)
        {
            try
            {
                // FilterCommon fills the conjunction, operator and compare-with tables keyed by
                // text, with ids as values. Fields are added here, keyed by FieldName.
                FilterCommon.LoadIdAsValue(ref objConjunction, ref objOperators, ref objCompareWith);

                if (m_arrGetDataSource != null)
                {
                    foreach (FilterClass.DynamicFilterFields objCtrl in m_arrGetDataSource)
                    {
                        // Hashtable.Add throws on a repeated FieldName. The catch shows the error
                        // and leaves objField filled only up to that field.
                        objField.Add(objCtrl.FieldName, objCtrl.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region LoadIdAsKey

        /// <summary>
        /// Function to convert key values into value.
        /// _Id property is string and that values are stored i.e. =;and so on.
        /// Operator _Id property is 1;3 and so on
        /// Function loads the values for _Id properties.
        /// </summary>        
        /// <param name="objConjunction">HashTable containing conjunction</param>
        /// <param name="objOperators">HashTable containing operators</param>
        /// <param name="objField">HashTable containing fields</param>
        private void LoadIdAsKey(ref Hashtable objConjunction, ref Hashtable objOperators, ref Hashtable objField, ref Hashtable objCompareWith)
        {
            try
            {
                // Mirrors LoadIdAsValue but keys every table by id; the result turns stored ids
                // back into display and query text.
                FilterCommon.LoadIdAsKey(ref objConjunction, ref objOperators, ref objCompareWith);

                if (m_arrGetDataSource != null)
                {
                    foreach (FilterClass.DynamicFilterFields objCtrl in m_arrGetDataSource)
                    {
                        // A repeated Id throws. The error is shown, and filling stops at that
                        // field.
                        objField.Add(objCtrl.Id, objCtrl.FieldName);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #endregion        
    }
}

/*
 * Builds a WPF filter panel from a list of ComboTreeViewModel fields. The panel has a "Default
 * Filter" group of generated input controls on GrdFront and an AdvanceFilterGridExt hosted in an
 * Expander. The expander sits either on GrdBack, which flip storyboards swap in and out, or
 * straight in GridMain. Setting FilterDataSourceExt validates the fields, hands them to the grid
 * and rebuilds the panel through ReportFilter, LoadControlsToGrid, CreateControl and the Add
 * helpers. Each generated control carries its field in Tag. Its event handler strips the name
 * prefix to get a key, then either changes the grid row already listed under that key in
 * m_arrLstControls, or writes the value back through SetControlValue and adds a new row. Saved
 * searches are listed, loaded and stored through OptionServiceClient.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls.CommonService;
using Transitionals;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;

namespace FControls
{
    public partial class wndFilterAdvExt : System.Windows.Controls.UserControl
    {
        #region Variable Declaration
        /// <summary>
        /// Field list shared by every method here. A top-level entry is either a plain field or a
        /// parent whose Children hold fields, and a parent is represented by its first child almost
        /// everywhere. CheckFieldSettings sets this to null when a field's settings are missing.
        /// </summary>
        private List<ComboTreeViewModel> m_arrGetDataSource;
        /// <summary>
        /// Grid holding the generated default-filter controls. ReportFilter replaces it and gives
        /// it its own NameScope, so FindName and RegisterName on it resolve names like "lbl12" per
        /// rebuild. Clear reuses the current instance.
        /// </summary>
        private Grid m_repDFGrid = new Grid();
        /// <summary>
        /// Outer grid inside the scroll viewer; it holds the "Default Filter" group box, which in
        /// turn holds m_repDFGrid.
        /// </summary>
        private Grid m_repGrid;
        private ScrollViewer m_scv;
        /// <summary>
        /// Expander that hosts m_objAdvGrd. SetFlipStyleVisibility moves it between GridMain and
        /// GrdBack and registers it under the name "expAdvanceFilter" in whichever panel holds it.
        /// </summary>
        private Expander m_expAdvanceFilter;
        /// <summary>
        /// Advanced filter grid. Its m_arrLstControls holds the keys of default controls that
        /// already own a row; every change handler checks that list to choose between
        /// ChangeContentOfControl and AddDefaultFilter.
        /// </summary>
        private AdvanceFilterGridExt m_objAdvGrd = new AdvanceFilterGridExt() { m_arrLstControls = new System.Collections.ArrayList() };
        private int m_iScreenId;
        private int m_iCompId;
        /// <summary>
        /// Chooses the branch the next btnFlip_Click takes: true plays sbReverse and shows
        /// btnCustomise, false plays sbFlip and hides it. Callers set it just before calling
        /// btnFlip_Click to force one side.
        /// </summary>
        private bool m_bCheckFlip = false;
        private Storyboard m_sbFlip1;
        private Storyboard m_sbReverse1;
        /// <summary>
        /// True puts the expander on GrdBack behind a flip button; false docks it in GridMain row
        /// 7, always expanded, with the flip button collapsed.
        /// </summary>
        private bool m_bFlip = true;
        /// <summary>
        /// Lets the body of Window_Loaded run only once, since Loaded can be raised again when the
        /// control re-enters the visual tree.
        /// </summary>
        private bool m_bLoad = true;
        private bool m_bSaveSearch = false;
        private System.Windows.Visibility m_ShowCustomizationButton = System.Windows.Visibility.Visible;
        private System.Windows.Visibility m_ShowFlipStyleButton = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Per-screen list of fields picked as defaults, filled by the ScreenId setter or by the
        /// customization window. When it is non-empty, ReportFilter selects default fields by
        /// matching this list instead of reading IsDefault flags.
        /// </summary>
        private List<Focus.Common.DataStructs.IdNameTag> ExistingScreenFields;
        private bool m_ShowAdvanceFilterOnLoading;
        #endregion

        #region Public Properties
        /// <summary>
        /// Read in Window_Loaded to show or collapse the saved-search controls, and in
        /// btnSave_Click to refresh the header list. Changing it after the first load does not
        /// change what is visible.
        /// </summary>
        public bool SaveSearch
        {
            set
            {
                m_bSaveSearch = value;
            }
            get
            {
                return m_bSaveSearch;
            }
        }

        /// <summary>
        /// The setter calls SetFlipStyleVisibility at once, which moves the expander and may play a
        /// storyboard, so it needs InitializeComponent to have run already.
        /// </summary>
        public bool FlipStyle
        {
            get
            { return m_bFlip; }
            set
            {
                m_bFlip = value;
                SetFlipStyleVisibility();
            }
        }

        /// <summary>
        /// Visible turns FlipStyle on, while Collapsed or Hidden turns it off. Either way the
        /// expander is re-placed immediately through the FlipStyle setter.
        /// </summary>
        public System.Windows.Visibility ShowFlipStyleButton
        {
            get
            { return m_ShowFlipStyleButton; }
            set
            {
                m_ShowFlipStyleButton = value;
                this.btnFlip.Visibility = value;
                if (this.m_ShowFlipStyleButton == System.Windows.Visibility.Visible)
                    this.FlipStyle = true;
                else
                    this.FlipStyle = false;
            }
        }

        /// <summary>
        /// Assigning a list validates it, picks default fields, passes it to the grid and rebuilds
        /// the default panel. A failed check returns early, so neither the grid nor the panel is
        /// updated.
        /// </summary>
        public List<ComboTreeViewModel> FilterDataSourceExt
        {
            get
            {
                return m_arrGetDataSource;
            }
            set
            {
                // Counts fields already flagged IsDefault. When it stays at zero, defaults are
                // chosen automatically further down.
                int DefaultCounter = 0;
                m_arrGetDataSource = value;
                Hashtable objIdAsKey = new Hashtable();
                ComboTreeViewModel field = null;

                // For a parent entry, the first child is always checked. Later children are
                // checked only when their master data type is DbControl, since only those become
                // controls of their own.
                for (int i = 0; i < m_arrGetDataSource.Count; i++)
                {
                    if (m_arrGetDataSource[i].IsParent)
                    {
                        if (m_arrGetDataSource[i].Children != null && m_arrGetDataSource[i].Children.Count > 0)
                        {
                            field = m_arrGetDataSource[i].Children[0];
                            // Any failure stops the whole assignment. The message box has already
                            // been shown by CheckFieldSettings.
                            if (!CheckFieldSettings(field, objIdAsKey, ref DefaultCounter))
                                return;

                            for (int j = 1; j < m_arrGetDataSource[i].Children.Count; j++)
                            {
                                if (m_arrGetDataSource[i].Children[j].DynamicField?.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.DbControl)
                                {
                                    field = m_arrGetDataSource[i].Children[j];
                                    if (!CheckFieldSettings(field, objIdAsKey, ref DefaultCounter))
                                        return;
                                }
                            }
                        }
                    }
                    else
                    {
                        field = m_arrGetDataSource[i];
                        if (!CheckFieldSettings(field, objIdAsKey, ref DefaultCounter))
                            return;
                    }
                }

                // No field came flagged as default, so up to 20 ComboBoxBind option controls are
                // flagged instead. The budget is min(Count, 20) and is spent only on ComboBoxBind
                // fields. Example: 30 entries of which 5 are ComboBoxBind gives a budget of 20,
                // all 5 are flagged, and the loop runs through every entry because the budget
                // never reaches 0.
                if (DefaultCounter == 0)
                {
                    if (m_arrGetDataSource.Count >= 20)
                        DefaultCounter = 20;
                    else
                        DefaultCounter = m_arrGetDataSource.Count;

                    field = null;
                    for (int p = 0; p < m_arrGetDataSource.Count && DefaultCounter > 0; p++)
                    {
                        if (m_arrGetDataSource[p].IsParent)
                        {
                            if (m_arrGetDataSource[p].Children == null || m_arrGetDataSource[p].Children.Count <= 0)
                            {
                                continue;
                            }
                            // A parent entry is represented by its first child here too. Parents
                            // without children are skipped and do not use up the budget.
                            field = m_arrGetDataSource[p].Children[0];
                        }
                        else
                        {
                            field = m_arrGetDataSource[p];
                        }

                        // Default flag for only Combo Boxes
                        if (field.DynamicField.OptionControlSettings != null && field.DynamicField.OptionControlSettings.OptionType == OptionControlType.ComboBoxBind)
                        {
                            field.DynamicField.IsDefault = true;
                            DefaultCounter--;
                        }
                    }
                }
                // The grid receives the same list instance, so values written by SetControlValue
                // or LoadFilterBody are seen by both.
                m_objAdvGrd.FilterDataSourceExt = m_arrGetDataSource;

                m_expAdvanceFilter.Content = m_objAdvGrd;

                // ReportFilter reads m_arrGetDataSource and the IsDefault flags just set, so it
                // must come after the validation and flagging above.
                ReportFilter();
            }
        }

        /// <summary>
        /// Validates one field and counts it as default. The count is raised before the duplicate
        /// test, so a repeated Id still adds to it. A repeated Id returns true at once, so only its
        /// first occurrence has its settings checked. Any exception while recording the Id shows
        /// the uniqueness message and fails.
        /// </summary>
        private bool CheckFieldSettings(ComboTreeViewModel field, Hashtable objIdAsKey, ref int DefaultCounter)
        {
            if (field.DynamicField.IsDefault)
                DefaultCounter += 1;
            try
            {
                if (objIdAsKey.ContainsKey(field.Id))
                    return true;
                objIdAsKey.Add(field.Id, field.DynamicField.FieldName);
            }
            catch (Exception exc)
            {
                General.TraceError(exc.Message);
                FMessageBox.Show("Id's of datasource should be unique", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Only TextBox, ComboBox and OptionControl need settings objects. When one is missing,
            // a message is shown, the whole data source is dropped (set to null) and false is
            // returned. Other control types pass without checks.
            if (field.DynamicField.ControlType == FilterClass.FilterControlType.TextBox)
            {
                if (field.DynamicField.TextboxSettings == null)
                {
                    FMessageBox.Show("You did not provide text box type", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    m_arrGetDataSource = null;
                    return false;
                }
            }
            else if (field.DynamicField.ControlType == FilterClass.FilterControlType.ComboBox)
            {
                if (field.DynamicField.ComboBoxSettings == null)
                {
                    FMessageBox.Show("You did not provide settings for combo box", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    m_arrGetDataSource = null;
                    return false;
                }
            }
            else if (field.DynamicField.ControlType == FilterClass.FilterControlType.OptionControl)
            {
                if (field.DynamicField.OptionControlSettings == null)
                {
                    FMessageBox.Show("You did not provide settings for option control", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    m_arrGetDataSource = null;
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Pass-through to the advanced grid; this control neither reads nor changes the value.
        /// </summary>
        public FilterClass.DynamicFilterFields[] CompareWithFieldDataSource
        {
            get
            {
                return m_objAdvGrd.CompareWithFieldDataSource;
            }
            set
            {
                m_objAdvGrd.CompareWithFieldDataSource = value;
            }
        }

        /// <summary>
        /// For a positive id, the setter loads the saved advance-search criteria and takes the
        /// first entry whose ID equals the screen id. That entry's Tag becomes ExistingScreenFields
        /// when it is a List of IdNameTag; a Tag of another type leaves it null. Zero or negative
        /// ids leave ExistingScreenFields untouched.
        /// </summary>
        public int ScreenId
        {
            get { return m_iScreenId; }
            set
            {
                m_iScreenId = value;
                if (m_iScreenId > 0)
                {
                    FilterCustomizationDetails fltrDef = FilterCommon.GetAdvanceSearchCriteria();

                    if (fltrDef != null && fltrDef.Fields != null)
                    {
                        var lstIdNameTag = fltrDef.Fields.Where(p => p.ID == m_iScreenId).FirstOrDefault();

                        if (lstIdNameTag != null && lstIdNameTag.Tag != null)
                        {
                            ExistingScreenFields = lstIdNameTag.Tag as List<Focus.Common.DataStructs.IdNameTag>;
                        }
                    }
                }
            }
        }

        public int CompanyId
        {
            get { return m_iCompId; }
            set { m_iCompId = value; }
        }

        /// <summary>
        /// Null clears the grid and the list of handled control keys. A non-empty array, with
        /// ShowAdvanceFilterOnLoading and FlipStyle both set, also flips to the advanced side by
        /// setting m_bCheckFlip to false before calling btnFlip_Click.
        /// </summary>
        public AdvanceFilterQuery[] AdvanceFilterQuery
        {
            get { return m_objAdvGrd.AdvanceFilterQuery; }
            set
            {
                if (value == null)
                {
                    ClearAdvanceFilterGrid();
                    return;
                }
                m_objAdvGrd.AdvanceFilterQuery = value;
                
                if (ShowAdvanceFilterOnLoading && FlipStyle && value != null && value.Length > 0 && this.btnFlip != null)
                {
                    m_bCheckFlip = false;
                    btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// Built entirely by the advanced grid from its current rows.
        /// </summary>
        public string FilterString
        {
            get
            {
                return m_objAdvGrd.GetFilterString();
            }
        }

        public string DisplayFilterText
        {
            get
            {
                return m_objAdvGrd.GetFilterText();
            }
        }

        public bool IsConditionMandatory
        {
            set
            {
                m_objAdvGrd.IsConditionMandatory = value;
            }
            get
            {
                return m_objAdvGrd.IsConditionMandatory;
            }
        }

        public bool Result
        {
            get { return m_objAdvGrd.Result; }
        }

        /// <summary>
        /// Applied to btnCustomise only during the first Loaded event. btnFlip_Click later
        /// overrides that visibility on every flip.
        /// </summary>
        public System.Windows.Visibility ShowCustomizationButton
        {
            get { return m_ShowCustomizationButton; }
            set { m_ShowCustomizationButton = value; }
        }


        /// <summary>
        /// When FlipStyle is on, the setter flips at once. True with a non-empty AdvanceFilterQuery
        /// forces the sbFlip branch; any other combination forces the sbReverse branch. With
        /// FlipStyle off, only the value is stored.
        /// </summary>
        public bool ShowAdvanceFilterOnLoading
        {
            get { return m_ShowAdvanceFilterOnLoading; }
            set
            {
                m_ShowAdvanceFilterOnLoading = value;
                if (FlipStyle)
                {
                    if (value && AdvanceFilterQuery != null && AdvanceFilterQuery.Length > 0 && this.btnFlip != null)
                    {
                        m_bCheckFlip = false;
                        btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                    }
                    else
                    {
                        m_bCheckFlip = true;
                        btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                    }
                }
            }
        }

        public bool EnableBetweenDates { get; set; }
        public bool EnableBetweenDocNos { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Storyboards are looked up by key from the control's resources; TryFindResource returns
        /// null when a key is absent. The data source stays null until FilterDataSourceExt is
        /// assigned.
        /// </summary>
        public wndFilterAdvExt()
        {
            InitializeComponent();
            m_bLoad = true;
            m_expAdvanceFilter = new Expander();
            CompanyId = 0;
            m_sbReverse1 = TryFindResource("sbReverse") as Storyboard;
            m_sbFlip1 = TryFindResource("sbFlip") as Storyboard;
        }

        /// <summary>
        /// Stores the list and screen id directly, bypassing both setters. Validation therefore
        /// waits for Window_Loaded, which assigns the list through FilterDataSourceExt, and
        /// ExistingScreenFields is not loaded for this screen id.
        /// </summary>
        public wndFilterAdvExt(List<ComboTreeViewModel> arrDataSource, int iScreenId, int iCompId)
        {
            InitializeComponent();
            m_bLoad = true;
            m_expAdvanceFilter = new Expander();
            CompanyId = iCompId;
            m_arrGetDataSource = arrDataSource;
            m_iScreenId = iScreenId;
            m_sbReverse1 = TryFindResource("sbReverse") as Storyboard;
            m_sbFlip1 = TryFindResource("sbFlip") as Storyboard;
        }
        #endregion

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_bLoad)
                {
                    m_expAdvanceFilter.Header = "Advance Filter";
                    m_expAdvanceFilter.BorderBrush = System.Windows.Media.Brushes.Black;
                    m_expAdvanceFilter.Visibility = Visibility.Visible;

                    // FilterDataSourceExt validates the list, passes it to the grid and rebuilds
                    // the default panel. The explicit ReportFilter call after it builds the panel
                    // again from the same data.
                    if (m_arrGetDataSource != null)
                    {
                        m_expAdvanceFilter.Content = m_objAdvGrd;
                        FilterDataSourceExt = m_arrGetDataSource;
                        ReportFilter();
                    }
                    // With saving enabled, stored filter names for the screen are fetched;
                    // otherwise the saved-search label, combo, save button and OK button are
                    // collapsed.
                    if (m_bSaveSearch)
                    {
                        LoadSavedFilterHeaders(m_iScreenId);
                    }
                    else
                    {
                        lblLoadSavedSearch.Visibility = Visibility.Collapsed;
                        cmbLoadSavedSearch.Visibility = Visibility.Collapsed;
                        btnSave.Visibility = Visibility.Collapsed;
                        btnok.Visibility = Visibility.Collapsed;
                    }
                    m_bLoad = false;
                    btnCustomise.Visibility = this.ShowCustomizationButton;
                    // Places the expander for the current FlipStyle. In flip mode this also plays
                    // sbReverse, so the following check may then flip straight to the advanced
                    // side when a query was preset.
                    SetFlipStyleVisibility();
                    if (ShowAdvanceFilterOnLoading && AdvanceFilterQuery != null &&
                        AdvanceFilterQuery.Length > 0 && FlipStyle)
                    {
                        m_bCheckFlip = false;
                        btnFlip_Click(this.btnFlip, new RoutedEventArgs());
                    }
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Custom Methods

        /// <summary>
        /// Detaches the expander from both possible parents and unregisters its name first. WPF
        /// throws when an element that already has a parent is added to another panel, and when a
        /// name is registered twice in one scope.
        /// </summary>
        private void SetFlipStyleVisibility()
        {
            if (GridMain.FindName(m_expAdvanceFilter.Name) != null)
                GridMain.UnregisterName(m_expAdvanceFilter.Name);
            if (GrdBack.FindName(m_expAdvanceFilter.Name) != null)
                GrdBack.UnregisterName(m_expAdvanceFilter.Name);
            if (GridMain.Children.Contains(m_expAdvanceFilter))
                GridMain.Children.Remove(m_expAdvanceFilter);

            if (GrdBack.Children.Contains(m_expAdvanceFilter))
                GrdBack.Children.Remove(m_expAdvanceFilter);

            // Non-flip layout: the expander spans all 7 columns at GridMain row 7, stays expanded,
            // and the flip button is hidden.
            if (!m_bFlip)
            {
                m_expAdvanceFilter.SetValue(Grid.ColumnProperty, 0);
                m_expAdvanceFilter.SetValue(Grid.ColumnSpanProperty, 7);
                m_expAdvanceFilter.SetValue(Grid.RowProperty, 7);

                m_expAdvanceFilter.Name = "expAdvanceFilter";
                GridMain.RegisterName("expAdvanceFilter", m_expAdvanceFilter);
                GridMain.Children.Add(m_expAdvanceFilter);
                m_expAdvanceFilter.IsExpanded = true;

                btnFlip.Visibility = Visibility.Collapsed;
                return;
            }

            // Flip layout: the expander goes to GrdBack row 0. Setting m_bCheckFlip to true before
            // the call makes btnFlip_Click take its sbReverse branch.
            m_expAdvanceFilter.SetValue(Grid.ColumnProperty, 0);
            m_expAdvanceFilter.SetValue(Grid.ColumnSpanProperty, 7);
            m_expAdvanceFilter.SetValue(Grid.RowProperty, 0);

            m_expAdvanceFilter.Name = "expAdvanceFilter";
            GrdBack.RegisterName("expAdvanceFilter", m_expAdvanceFilter);
            GrdBack.Children.Add(m_expAdvanceFilter);
            btnFlip.Visibility = Visibility.Visible;
            m_bCheckFlip = true;
            btnFlip_Click(this.btnFlip, new RoutedEventArgs());

            var gridLength = new GridLengthConverter();
            // Collapses rdExtraRow to zero height, so GridMain keeps no space for the docked
            // expander while it lives on GrdBack.
            rdExtraRow.Height = (GridLength)gridLength.ConvertFromString("0");
        }

        /// <summary>
        /// Rebuilds the default-filter panel: a new scroll viewer at GrdFront row 3 holding
        /// m_repGrid, a "Default Filter" group box in it, and a fresh m_repDFGrid inside that. It
        /// then selects the default fields and creates their controls. Any exception is shown in a
        /// message box and the rest of the build is skipped.
        /// </summary>
        private void ReportFilter()
        {
            try
            {
                if (m_repGrid != null)
                {
                    // Removes the previous group box and its controls, so the names registered in
                    // them are not looked up again.
                    m_repGrid.Children.RemoveRange(0, m_repGrid.Children.Count);
                }
                m_scv = new ScrollViewer();
                m_scv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                m_scv.SetValue(Grid.ColumnProperty, 0);
                m_scv.SetValue(Grid.RowProperty, 3);
                m_scv.SetValue(Grid.ColumnSpanProperty, 7);
                m_repGrid = new Grid();
                m_repGrid.Name = "GridDefaultControls";
                // Gives m_repGrid its own name scope, so registering "grpDefaultFilter" on each
                // rebuild cannot collide with names in the surrounding window.
                NameScope.SetNameScope(m_repGrid, new System.Windows.NameScope());
                
                m_scv.Content = m_repGrid;
                GrdFront.Children.Add(m_scv);

                List<ComboTreeViewModel> arrDefaultFilter = null;

                // Without screen fields, a plain entry counts as default by its own IsDefault flag
                // and a parent by its first child's flag.
                if (ExistingScreenFields == null || ExistingScreenFields.Count == 0)
                {
                    arrDefaultFilter = m_arrGetDataSource.Where(p =>
                    (!p.IsParent ? p.DynamicField.IsDefault : p.Children != null && p.Children.Count > 0 && p.Children[0].DynamicField.IsDefault)).ToList();
                }
                else
                {
                    // With screen fields, IsDefault is rewritten from matches against
                    // ExistingScreenFields. An entry with no DynamicField is treated as a parent.
                    // Its first child is matched without a header, and each later child is matched
                    // with the header from FilterCommon.GetMasterControlHeader, so different
                    // children sharing an Id are told apart.
                    arrDefaultFilter = new List<ComboTreeViewModel>();
                    for (int i = 0; i < m_arrGetDataSource.Count; i++)
                    {
                        FilterClass.DynamicFilterFields field = null;
                        if (m_arrGetDataSource[i].DynamicField == null)
                        {
                            if (m_arrGetDataSource[i].Children != null && m_arrGetDataSource[i].Children.Count > 0)
                            {
                                field = m_arrGetDataSource[i].Children[0].DynamicField;
                                CheckAndSetIsDefaultProperty(arrDefaultFilter, m_arrGetDataSource[i], field);
                                for (int j = 1; j < m_arrGetDataSource[i].Children.Count; j++)
                                {
                                    if (m_arrGetDataSource[i].Children[j].DynamicField != null)
                                    {
                                        field = m_arrGetDataSource[i].Children[j].DynamicField;
                                        string strHeaderOfControl = FilterCommon.GetMasterControlHeader(m_arrGetDataSource[i].Title, field);
                                        CheckAndSetIsDefaultProperty(arrDefaultFilter, m_arrGetDataSource[i].Children[j], field, strHeaderOfControl);
                                    }
                                }
                            }
                        }
                        else
                        {
                            field = m_arrGetDataSource[i].DynamicField;
                            CheckAndSetIsDefaultProperty(arrDefaultFilter, m_arrGetDataSource[i], field);
                        }
                    }
                }
                
                GroupBox grpBox = new GroupBox();
                
                // Add GroupBox Of Default Filter
                grpBox = new GroupBox();
                grpBox = AddGroupbox("grpDefaultFilter", "Default Filter");
                grpBox.SetValue(Grid.RowProperty, 0);
                grpBox.SetValue(Grid.ColumnProperty, 0);
                m_repGrid.RegisterName(grpBox.Name, grpBox);
                m_repGrid.Children.Add(grpBox);

                // Add Custom Fields To Controls

                m_repDFGrid = new Grid();
                // Nine columns: 0 and 8 are 3-unit margins, 4 is a 30-unit gap, and each half has
                // a label column (1 or 5), an Auto column and an input column (3 or 7).
                // CreateControl places labels at iCol and inputs at iCol + 2.
                NameScope.SetNameScope(m_repDFGrid, new System.Windows.NameScope());

                m_repDFGrid.ColumnDefinitions.Add(AddColumn("3"));      // Column 0
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("1.5*"));   // 1
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("Auto"));      // 2
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("2*"));     // 3
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("30"));   // 4
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("1.5*"));   // 5
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("Auto"));      // 6
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("2*"));     // 7
                m_repDFGrid.ColumnDefinitions.Add(AddColumn("3"));      // 8
                

                LoadControlsToGrid(ref m_repDFGrid, arrDefaultFilter);

                grpBox.Content = m_repDFGrid;
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Marks fld as default and appends ctvm when any ExistingScreenFields entry has ID equal
        /// to fld.Id, a Tag that converts to the parent's Id (or ctvm's own Id when it has no
        /// parent), and, when Header is given, Name equal to Header. Otherwise the flag is cleared.
        /// A null Tag converts to 0. Example: a child with Id 7 under parent 3 matches an entry
        /// with ID 7 and Tag 3.
        /// </summary>
        private void CheckAndSetIsDefaultProperty(List<ComboTreeViewModel> arrDefaultFilter, ComboTreeViewModel ctvm, FilterClass.DynamicFilterFields fld, string Header = null)
        {
            if (fld != null)
            {
                if (ExistingScreenFields.Count(p =>
                {
                    if (p.ID == fld.Id)
                    {
                        if (Convert.ToInt32(p.Tag) == (ctvm.Parent == null ? ctvm.Id : ctvm.Parent.Id))
                        {
                            if (Header == null || p.Name == Header)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }) > 0)
                {
                    arrDefaultFilter.Add(ctvm);
                    fld.IsDefault = true;
                }
                else
                {
                    fld.IsDefault = false;
                }
            }
        }

        /// <summary>
        /// Creates a named, headed GroupBox; the caller sets its grid position and registers the
        /// name.
        /// </summary>
        private GroupBox AddGroupbox(string StrName, string strHeader)
        {
            GroupBox grpBox = new GroupBox();
            grpBox.Name = StrName;
            grpBox.Header = strHeader;
            return grpBox;
        }

        /// <summary>
        /// Lays out controls two per row and appends rows in pairs: a "1" spacer row and an "Auto"
        /// content row, so content sits on odd rows 1, 3, 5. iPass counts used half-slots, 2 per
        /// control, and at 4 a new pair starts. Example with three text fields: the first goes to
        /// row 1 column 1, the second to row 1 column 5, and the third sees iPass 4 and moves to
        /// row 3 column 1.
        /// </summary>
        private void LoadControlsToGrid(ref Grid repDFGrid, List<ComboTreeViewModel> arrDefFilter)
        {
            try
            {
                ComboTreeViewModel objParField;
                int column = 1, row = 1, iPass = 0;
                bool bFirstTime = true;
                bool IsInternalMaster = false;

                for (int i = 0; i < arrDefFilter.Count; i++)
                {
                    // A non-parent entry with master data type DbControl is named and labelled as
                    // if it had no parent; GetControlName and GetControlHeader then ignore its
                    // Parent.
                    IsInternalMaster = false;
                    objParField = arrDefFilter[i];
                    if (!objParField.IsParent)
                    {
                        if (objParField.DynamicField?.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.DbControl)
                        {
                            IsInternalMaster = true;
                        }
                    }
                    // A field whose label or checkbox name is already registered in this grid is
                    // skipped. That is why Clear can run this again on the same grid without
                    // duplicating controls.
                    if (repDFGrid.FindName("lbl" + GetControlName(objParField, IsInternalMaster)) == null
                        && repDFGrid.FindName("chk" + GetControlName(objParField, IsInternalMaster)) == null)
                    {
                        if (bFirstTime)
                        {
                            if(arrDefFilter.Count > 0)
                            {
                                repDFGrid.RowDefinitions.Add(AddRow("1"));
                                repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                            }
                            bFirstTime = false;
                        }
                        if (iPass == 4)
                        {
                            iPass = 0;
                            column = 1;
                            row += 2;
                            repDFGrid.RowDefinitions.Add(AddRow("1"));
                            repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                        }

                        // A parent entry is represented by its first child; a parent without
                        // children adds nothing.
                        if (objParField.IsParent)
                        {
                            if (objParField.Children == null || objParField.Children.Count <= 0)
                            {
                                continue;
                            }
                            objParField = arrDefFilter[i].Children[0];
                        }

                        CreateControl(ref repDFGrid, objParField, ref column, ref row, ref iPass, IsInternalMaster);
                        
                        // Every control takes one half-slot and moves four columns right (1 to 5).
                        // For unknown control types CreateControl adds nothing, but the slot is
                        // still used, which leaves a gap.
                        iPass += 2;
                        column = column + 4;
                    }
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates the label and input for one field by control type. Ranged dates and ranged
        /// document numbers use two half-slots and may start a new row pair themselves through the
        /// ref arguments, so the caller's position stays in step.
        /// </summary>
        private void CreateControl(ref Grid repDFGrid, ComboTreeViewModel defFilterField, ref int iCol, ref int iRow, ref int iPass, bool IsInternalMaster)
        {
            switch (defFilterField.DynamicField.ControlType)
            {
                case FilterClass.FilterControlType.DatePicker:
                    // Range mode: "Start" and "End" pickers share one field. The end picker and
                    // its label get names ending in "copy", which the LostFocus handler
                    // recognizes. Both pickers show a checkbox, starting unchecked, and unchecked
                    // pickers are ignored.
                    if (this.EnableBetweenDates)
                    {
                        AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "Start " + GetControlHeader(defFilterField), false);

                        // Replaces the field's DatePickerSettings on the shared model, so every
                        // later rebuild also shows the checkbox.
                        defFilterField.DynamicField.DatePickerSettings = new FilterClass.DatePickerDet()
                        {
                            ShowCheckBox = true
                        };

                        AddDatePicker(defFilterField, ref repDFGrid, iRow, iCol + 2, "");
                        // From column 1, the end half goes to column 5 of the same row, and the
                        // caller's additions then make iPass 4, so the next field starts a new
                        // row. From column 5, the end half wraps to column 1 of a new row pair and
                        // the next field lands in column 5.
                        if (iCol == 1)
                        {
                            iCol += 4;
                            iPass += 2;
                        }
                        else
                        {
                            iPass = 0;
                            iCol = 1;
                            iRow += 2;
                            repDFGrid.RowDefinitions.Add(AddRow("1"));
                            repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                        }
                        var ControlName = GetControlName(defFilterField, false) + "copy";

                        AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "lbl" + ControlName, "End " + GetControlHeader(defFilterField), false);

                        AddDatePicker(defFilterField, ref repDFGrid, iRow, iCol + 2, "dtp" + ControlName);
                    }
                    else
                    {
                        AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                        AddDatePicker(defFilterField, ref repDFGrid, iRow, iCol + 2, "");
                    }
                    break;
                case FilterClass.FilterControlType.TimePicker:
                    AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                    AddTimePicker(defFilterField, ref repDFGrid, iRow, iCol + 2);
                    break;
                case FilterClass.FilterControlType.OptionControl:
                    AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", IsInternalMaster);
                    AddOptionControl(defFilterField, ref repDFGrid, iRow, iCol + 2, IsInternalMaster);
                    break;
                case FilterClass.FilterControlType.ComboBox:
                    AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                    AddCombo(defFilterField, ref repDFGrid, iRow, iCol + 2);
                    break;
                case FilterClass.FilterControlType.FComboBox:
                    AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                    AddCombo(defFilterField, ref repDFGrid, iRow, iCol + 2);
                    break;
                case FilterClass.FilterControlType.TextBox:
                    {
                        var header = GetControlHeader(defFilterField);

                        // Ranged only when the header is exactly "DocNo"; for a child field the
                        // header reads "ParentTitle-FieldHeader", so such a field never matches.
                        // Slot handling is the same as for date ranges, and the second box's name
                        // ends in "copy".
                        if (this.EnableBetweenDocNos && header == "DocNo")
                        {

                            AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "From " + GetControlHeader(defFilterField, false), false);
                            AddTextBox(defFilterField, ref repDFGrid, iRow, iCol + 2, "");

                            if (iCol == 1)
                            {
                                iCol += 4;
                                iPass += 2;
                            }
                            else
                            {
                                iPass = 0;
                                iCol = 1;
                                iRow += 2;
                                repDFGrid.RowDefinitions.Add(AddRow("1"));
                                repDFGrid.RowDefinitions.Add(AddRow("Auto"));
                            }
                            string controlName = GetControlName(defFilterField, false) + "copy";

                            AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "lbl" + controlName, "To " + GetControlHeader(defFilterField, false), false);
                            AddTextBox(defFilterField, ref repDFGrid, iRow, iCol + 2, "txt" + controlName);
                        }
                        else
                        {
                            AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                            AddTextBox(defFilterField, ref repDFGrid, iRow, iCol + 2, "");
                        }
                        break;
                    }
                case FilterClass.FilterControlType.CheckBox:
                    // Checkboxes carry their own caption, so no label is made and the box sits in
                    // the label column.
                    AddCheckBox(defFilterField, ref repDFGrid, iRow, iCol);
                    break;
                case FilterClass.FilterControlType.TreeComboBox:
                    AddLabel(defFilterField, ref repDFGrid, iRow, iCol, "", "", false);
                    AddTreeCombo(defFilterField, ref repDFGrid, iRow, iCol + 2);
                    break;
                default: return;
            }
        }

        private RowDefinition AddRow(string StrSize)
        {
            return FilterCommon.AddRow(StrSize);
        }

        private ColumnDefinition AddColumn(string StrSize)
        {
            return FilterCommon.AddColumn(StrSize);
        }

        /// <summary>
        /// Builds the name suffix from Ids. Examples: Id 12 without a parent gives "12"; child 7
        /// under parent 3 gives "3_7"; Id -5 gives "Neg5"; Id 0 gives "Neg0". A parent Id of 0 or
        /// less, or IsInternalMaster, drops the parent part. Handlers later strip the type prefix
        /// to recover exactly this suffix as their key.
        /// </summary>
        private string GetControlName(ComboTreeViewModel objField, bool IsInternalMaster = false)
        {
            int iParentId = objField.Id;
            int iSubParentId = 0;
            if (objField.Parent != null && !IsInternalMaster)
            {
                iSubParentId = objField.Parent.Id;
            }
            if (iSubParentId > 0)
            {
                return string.Format("{0}_{1}", iSubParentId, iParentId).Replace(" ", "");
            }
            if (iParentId > 0)
            {
                return string.Format("{0}", iParentId).Replace(" ", "");
            }
            else
            {
                return "Neg" + (-1 * iParentId).ToString().Replace(" ", "");
            }
        }

        /// <summary>
        /// Uses the title, or "ParentTitle-FieldHeader" for a child unless IsInternalMaster is set.
        /// </summary>
        private string GetControlHeader(ComboTreeViewModel objField, bool IsInternalMaster = false)
        {
            var header = objField.Title;
            if (objField.Parent != null && !IsInternalMaster)
            {
                header = string.Format("{0}-{1}", objField.Parent.Title, objField.DynamicField?.FieldHeader);
            }
            return header;
        }

        /// <summary>
        /// An explicit ControlName or ControlHeader overrides the generated one. When the name is
        /// already taken in grd, random numbers below 100 are appended until a free one is found;
        /// for example "lbl12" may become "lbl1247". This keeps RegisterName from throwing.
        /// </summary>
        private void AddLabel(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol, string ControlName = "", string ControlHeader = "",bool IsInternalMaster = false)
        {
            try
            {
                Label lbl = new Label();
                lbl.Name = string.IsNullOrWhiteSpace(ControlName) ? "lbl" + GetControlName(objField, IsInternalMaster) : ControlName;
                lbl.SetValue(Grid.RowProperty, iRow);
                lbl.SetValue(Grid.ColumnProperty, iCol);
                lbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                lbl.Content = string.IsNullOrWhiteSpace(ControlHeader) ? GetControlHeader(objField, IsInternalMaster) : ControlHeader;
                System.Random rdRan = new System.Random();
                while (grd.FindName(lbl.Name) != null)
                {
                    lbl.Name += rdRan.Next(100);
                }
                grd.RegisterName(lbl.Name, lbl);
                grd.Children.Add(lbl);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The field's Value must be an integer date, which is turned into the picker's date
        /// through Date and GlobalPref.CalType. A non-integer Value throws; the catch shows the
        /// message and the picker is not added. Any control already registered under the same name
        /// is unregistered first, so a rebuild in the same scope does not throw.
        /// </summary>
        private void AddDatePicker(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol, string ControlName = "")
        {
            try
            {
                FDateTimePicker fdp = new FDateTimePicker();
                fdp.Name = string.IsNullOrWhiteSpace(ControlName) ? "dtp" + GetControlName(objField) : ControlName;
                fdp.Tag = objField;
                fdp.Height = 24;
                fdp.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                if (objField.DynamicField.DatePickerSettings != null)
                {
                    // The checkbox is shown only when the settings ask for it, and it then starts
                    // unchecked; the LostFocus handler ignores unchecked pickers.
                    if (objField.DynamicField.DatePickerSettings.ShowCheckBox)
                    {
                        fdp.ShowCheckBox = objField.DynamicField.DatePickerSettings.ShowCheckBox;
                        fdp.IsChecked = false;
                    }
                }
                fdp.LostFocus += defaultFilterControls_LostFocus;

                if (objField.DynamicField.Value != "" && objField.DynamicField.Value != null)
                {
                    fdp.Date = (int)new Date(Convert.ToInt32(objField.DynamicField.Value), GlobalPref.CalType);
                }

                fdp.SetValue(Grid.RowProperty, iRow);
                fdp.SetValue(Grid.ColumnProperty, iCol);

                if (grd.FindName(fdp.Name) != null)
                    grd.UnregisterName(fdp.Name);

                grd.RegisterName(fdp.Name, fdp);
                grd.Children.Add(fdp);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prefix "tp" is two characters; the LostFocus handler strips exactly two to get the key.
        /// </summary>
        private void AddTimePicker(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                FTimePickerControl ftp = new FTimePickerControl();
                ftp.Name = "tp" + GetControlName(objField, false);
                ftp.Height = 24;
                ftp.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                ftp.Tag = objField;
                ftp.LostFocus += defaultFilterControls_LostFocus;

                if (objField.DynamicField.Value != null && objField.DynamicField.Value.Length != 0)
                {
                    ftp.StringTime = objField.DynamicField.Value;
                }

                ftp.SetValue(Grid.RowProperty, iRow);
                ftp.SetValue(Grid.ColumnProperty, iCol);

                if (grd.FindName(ftp.Name) != null)
                    grd.UnregisterName(ftp.Name);

                grd.RegisterName(ftp.Name, ftp);
                grd.Children.Add(ftp);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prefix "oc" is two characters, stripped again in oc_Leave. Settings errors are caught
        /// separately, so the control is still added with defaults.
        /// </summary>
        private void AddOptionControl(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol, bool IsInternalMaster = false)
        {
            try
            {
                FOptionControl foc = new FOptionControl();
                foc.Name = "oc" + GetControlName(objField, IsInternalMaster);
                foc.Tag = objField;
                foc.Height = 24;
                foc.ShowInactive = true;
                try
                {
                    if (objField.DynamicField.OptionControlSettings != null)
                    {
                        if (objField.DynamicField.OptionControlSettings.Filter != null)
                        {
                            foc.Filter = objField.DynamicField.OptionControlSettings.Filter;
                        }
                        switch (objField.DynamicField.OptionControlSettings.OptionType)
                        {
                            case OptionControlType.NewDB:
                            case OptionControlType.Card:
                            case OptionControlType.CardGrid:
                            case OptionControlType.WorkflowObject:
                            case OptionControlType.List:
                            case OptionControlType.ListMulti:
                                break;
                            // ComboBoxBind sets MandatoryFields to "bGroup"; oc_Leave reads the
                            // first MandatoryValues entry to set the inactive flag for the row.
                            case OptionControlType.ComboBoxBind:
                                foc.OptionType = OptionControlType.ComboBoxBind;
                                foc.MasterTypeId = objField.DynamicField.OptionControlSettings.MasterTypeId;
                                foc.IncludeGroups = objField.DynamicField.OptionControlSettings.IncludeGroups;
                                foc.MandatoryFields = "bGroup";
                                break;
                            case OptionControlType.DB:
                                foc.OptionType = OptionControlType.DB;
                                foc.TableView = objField.DynamicField.OptionControlSettings.TableOrViewName;
                                foc.DisplayColumn = objField.DynamicField.OptionControlSettings.DisplayColumn;
                                foc.PrimaryColumn = objField.DynamicField.OptionControlSettings.PrimaryColumn;
                                foc.IncludeGroups = objField.DynamicField.OptionControlSettings.IncludeGroups;
                                break;
                        }
                    }
                }
                catch (Exception objException)
                {
                    FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (objField.DynamicField.Value != null)
                {
                    if (objField.DynamicField.Value != "" || objField.DynamicField.Value.Length != 0)
                    {
                        try
                        {
                            // Only an all-digit Value that is not zero preselects an item.
                            // Example: "15" selects 15, while "0", "-3" and "abc" leave the
                            // control empty. A digit string too large for int makes int.Parse
                            // throw, and the inner catch shows the message.
                            string IntMatch = "^\\d+$";
                            if (Regex.IsMatch(objField.DynamicField.Value, IntMatch))
                            {
                                if (int.Parse(objField.DynamicField.Value) != 0)
                                {
                                    foc.SelectedID = int.Parse(objField.DynamicField.Value);
                                }
                            }
                        }
                        catch (Exception objException)
                        {
                            FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // Removing the handler before adding it keeps one subscription even if this runs
                // twice for the same control.
                foc.Leave -= oc_Leave;
                foc.Leave += oc_Leave;

                foc.SetValue(Grid.RowProperty, iRow);
                foc.SetValue(Grid.ColumnProperty, iCol);

                if (grd.FindName(foc.Name) != null)
                    grd.UnregisterName(foc.Name);

                grd.RegisterName(foc.Name, foc);
                grd.Children.Add(foc);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// ComboBoxSettings must be non-null, since it is read without a check. A mandatory setting
        /// produces an FComboBox in place of a plain ComboBox.
        /// </summary>
        private void AddCombo(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                ComboBox cmb = null;
                if (objField.DynamicField.ComboBoxSettings.IsMandatory)
                {
                    cmb = new FComboBox();
                    (cmb as FComboBox).IsMandatory = objField.DynamicField.ComboBoxSettings.IsMandatory;
                }
                else
                {
                    cmb = new ComboBox();
                }

                cmb.Name = "cmb" + GetControlName(objField, false);
                cmb.Height = 24;
                cmb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                cmb.Tag = objField;

                // Without an item source, DefaultValue is read as "id,name,id,name". Example:
                // "1,Open,2,Closed" gives two items. Local fields keep only the names and select
                // by Name; other fields also parse the ids and select by ID. A trailing unpaired
                // element is dropped because the array holds Length / 2 items.
                if (objField.DynamicField.ComboBoxSettings.ComboItemSource == null)
                {
                    if (objField.DynamicField.DefaultValue != null)
                    {
                        if (objField.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Local)
                        {
                            string[] sValue = objField.DynamicField.DefaultValue.Split(',');
                            objField.DynamicField.ComboBoxSettings.ComboItemSource = new Focus.Common.DataStructs.IdNamePair[sValue.Length / 2];
                            int i = 1;
                            int j = 0;
                            while (i < sValue.Length)
                            {
                                objField.DynamicField.ComboBoxSettings.ComboItemSource[j] = new Focus.Common.DataStructs.IdNamePair();
                                objField.DynamicField.ComboBoxSettings.ComboItemSource[j].Name = sValue[i];
                                i = i + 2;
                                j++;
                            }
                            cmb.ItemsSource = objField.DynamicField.ComboBoxSettings.ComboItemSource;
                            cmb.DisplayMemberPath = "Name";
                            cmb.SelectedValuePath = "Name";
                        }
                        else
                        {
                            string[] sValue = objField.DynamicField.DefaultValue.Split(',');
                            objField.DynamicField.ComboBoxSettings.ComboItemSource = new Focus.Common.DataStructs.IdNamePair[sValue.Length / 2];
                            int i = 1;
                            int j = 0;
                            while (i < sValue.Length)
                            {
                                objField.DynamicField.ComboBoxSettings.ComboItemSource[j] = new Focus.Common.DataStructs.IdNamePair();
                                objField.DynamicField.ComboBoxSettings.ComboItemSource[j].ID = Convert.ToInt32(sValue[i - 1]);
                                objField.DynamicField.ComboBoxSettings.ComboItemSource[j].Name = sValue[i];
                                i = i + 2;
                                j++;
                            }
                            cmb.ItemsSource = objField.DynamicField.ComboBoxSettings.ComboItemSource;
                            cmb.DisplayMemberPath = "Name";
                            cmb.SelectedValuePath = "ID";
                        }
                    }
                }
                else
                {
                    cmb.ItemsSource = objField.DynamicField.ComboBoxSettings.ComboItemSource;
                    // With a supplied item source, a non-Local field is switched to Procedure.
                    // cmb_SelectionChanged then converts the selected value to an int id.
                    if (objField.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Local)
                    {
                        cmb.SelectedValuePath = "Name";
                    }
                    else
                    {
                        cmb.SelectedValuePath = "ID";
                        objField.DynamicField.MasterDataType = global::Focus.Common.DataStructs.MasterDataType.Procedure;
                    }
                    cmb.DisplayMemberPath = "Name";

                }

                // The stored selection is applied before SelectionChanged is subscribed, so
                // restoring it does not add a filter row.
                cmb.SelectedValue = objField.DynamicField.ISelectedId;
                cmb.SelectionChanged += cmb_SelectionChanged;

                cmb.SetValue(Grid.RowProperty, iRow);
                cmb.SetValue(Grid.ColumnProperty, iCol);

                if (grd.FindName(cmb.Name) != null)
                    grd.UnregisterName(cmb.Name);

                grd.RegisterName(cmb.Name, cmb);
                grd.Children.Add(cmb);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AddTextBox(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol, string ControlName="")
        {
            try
            {
                System.Windows.Controls.TextBox txt = null;
                // FTextBox is used only when IsFTextBox is set. A Decimal type with precision 0 or
                // less gets 2 decimal places.
                if (objField.DynamicField.TextboxSettings != null && objField.DynamicField.TextboxSettings.IsFTextBox)
                {
                    txt = new FTextBox();
                    (txt as FTextBox).TextBoxType = objField.DynamicField.TextboxSettings.TextBoxType;
                    (txt as FTextBox).WaterMarkText = objField.DynamicField.TextboxSettings.WaterMark;
                    (txt as FTextBox).IsMandatory = objField.DynamicField.TextboxSettings.IsMandatory;
                    if (objField.DynamicField.TextboxSettings.TextBoxType == FTextBox.FTextBoxType.Decimal && objField.DynamicField.TextboxSettings.DecimalPrecision <= 0)
                    {
                        (txt as FTextBox).DecimalPrecision = 2;
                    }
                    else
                    {
                        (txt as FTextBox).DecimalPrecision = objField.DynamicField.TextboxSettings.DecimalPrecision;
                    }
                }
                else
                {
                    txt = new System.Windows.Controls.TextBox();
                }
                txt.Name = string.IsNullOrWhiteSpace(ControlName) ? "txt" + GetControlName(objField, false) : ControlName;
                txt.Tag = objField;
                txt.LostFocus += defaultFilterControls_LostFocus;
                txt.Height = 24;
                txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                if (objField.DynamicField.Value != "")
                {
                    txt.Text = objField.DynamicField.Value;
                }
                txt.SetValue(Grid.RowProperty, iRow);
                txt.SetValue(Grid.ColumnProperty, iCol);
                if (grd.FindName(txt.Name) != null)
                    grd.UnregisterName(txt.Name);

                grd.RegisterName(txt.Name, txt);
                grd.Children.Add(txt);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The checkbox's state comes from the field's IsChecked. Its key prefix "chk" is also what
        /// LoadControlsToGrid checks to skip existing fields.
        /// </summary>
        private void AddCheckBox(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                CheckBox chk = new CheckBox();
                chk.Name = "chk" + GetControlName(objField, false);
                chk.Content = objField.DynamicField.FieldHeader;
                chk.IsChecked = objField.DynamicField.IsChecked;
                chk.Tag = objField;
                chk.SetValue(Grid.RowProperty, iRow);
                chk.SetValue(Grid.ColumnProperty, iCol);
                if (grd.FindName(chk.Name) != null)
                    grd.UnregisterName(chk.Name);

                grd.RegisterName(chk.Name, chk);
                chk.LostFocus -= chk_LostFocus;
                chk.LostFocus += chk_LostFocus;
                grd.Children.Add(chk);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a radio button with "rb" naming. It registers the name without unregistering an
        /// existing one and attaches no event handler.
        /// </summary>
        private void AddRadioButton(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                RadioButton rdb = new RadioButton();
                rdb.Name = "rb" + GetControlName(objField, false); ;
                rdb.Tag = objField;
                rdb.Content = objField.DynamicField.FieldHeader;
                rdb.SetValue(Grid.RowProperty, iRow);
                rdb.SetValue(Grid.ColumnProperty, iCol);
                grd.RegisterName(rdb.Name, rdb);
                grd.Children.Add(rdb);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prefix "ctr" is three characters, stripped in ctv_DropDownClosed. Items are rendered
        /// with the "treeViewDataTemplate" resource when found, and taken from TreeViewSettings
        /// when present.
        /// </summary>
        private void AddTreeCombo(ComboTreeViewModel objField, ref Grid grd, int iRow, int iCol)
        {
            try
            {
                ComboBoxTreeView ctv = new ComboBoxTreeView();
                ctv.Name = "ctr" + GetControlName(objField, false);
                ctv.Height = 24;
                ctv.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                ctv.DropDownClosed += ctv_DropDownClosed;
                ctv.Tag = objField;

                ctv.ItemTemplate = TryFindResource("treeViewDataTemplate") as DataTemplate;

                try
                {
                    if (objField.DynamicField.TreeViewSettings != null)
                    {
                        ctv.ItemsSource = objField.DynamicField.TreeViewSettings.TreeViewModelSource;
                    }
                }
                catch (Exception objException)
                {
                    FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                ctv.SetValue(Grid.RowProperty, iRow);
                ctv.SetValue(Grid.ColumnProperty, iCol);

                ctv.SetValue(Grid.RowProperty, iRow);
                ctv.SetValue(Grid.ColumnProperty, iCol);

                if (grd.FindName(ctv.Name) != null)
                    grd.UnregisterName(ctv.Name);

                grd.RegisterName(ctv.Name, ctv);
                grd.Children.Add(ctv);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void chk_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string strSelectedField = "";
                string strCompareValue = "";
                //The event which triggers the function gives sender as Checkbox
                CheckBox chk = (CheckBox)e.Source;
                // Drops "chk" to get the field key. A nullable IsChecked without a value converts
                // to an empty string, so the row then compares with "".
                strSelectedField = chk.Name.Substring(3);
                strCompareValue = chk.IsChecked.ToString();
                ComboTreeViewModel objSelected = (ComboTreeViewModel)chk.Tag;
                if (objSelected == null)
                    return;
                // A key already in the list means a row exists, so only its content changes.
                // Otherwise the value is written back to the model and a new "Equal to" row headed
                // by the field's Title is added.
                if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                {
                    m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, 0, null, false);
                    return;
                }
                else
                {
                    SetControlValue(strSelectedField, strCompareValue, 0);
                    m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                    m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.Title, "Equal to", "Value", strCompareValue, 0, null, strSelectedField);
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Ignores a cleared selection. Items must be IdNamePair, because the row text is the
        /// selected item's Name; any other item type throws and the catch shows the message.
        /// </summary>
        private void cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string strSelectField = "";
                string strCompareValue = "";
                ComboBox cmb = (ComboBox)e.Source;
                if (cmb.SelectedIndex == -1)
                    return;

                ComboTreeViewModel objSelected = (ComboTreeViewModel)cmb.Tag;
                if (objSelected == null)
                    return;

                object objSetId = null;
                strSelectField = cmb.Name.Substring(3);
                int iSetId = 0;

                if (cmb.SelectedValue != null)
                {
                    // Procedure and NewDB fields pass the selected value as an int in both the id
                    // and the object argument. Other fields pass the raw selected value, for
                    // example the name for Local fields, and id 0.
                    if (objSelected.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Procedure
                        || objSelected.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.NewDB)
                    {
                        iSetId = Convert.ToInt32(cmb.SelectedValue);
                        objSetId = iSetId;
                    }
                    else
                    {
                        objSetId = cmb.SelectedValue;
                    }
                    strCompareValue = ((Focus.Common.DataStructs.IdNamePair)cmb.SelectedItem).Name;
                }

                if (m_objAdvGrd.m_arrLstControls.Contains(strSelectField))
                {
                    m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iSetId, objSetId, false);
                    return;
                }
                else
                {
                    SetControlValue(strSelectField, strCompareValue, iSetId);
                    m_objAdvGrd.m_arrLstControls.Add(strSelectField);
                    m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Equal to", "Value", strCompareValue, iSetId, objSetId, strSelectField);
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shared LostFocus handler for date pickers, time pickers and text boxes, matched by exact
        /// runtime type. It ignores unchecked pickers and empty text. The key is the name minus its
        /// prefix: three characters, or two for "tp".
        /// </summary>
        private void defaultFilterControls_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string strSelectedField = "";
                string strCompareValue = "";
                int iDate = 0;
                ComboTreeViewModel objSelected = null;

                if (e.Source.GetType() == typeof(FDateTimePicker))
                {
                    if (((FDateTimePicker)e.Source).IsChecked == false)
                    {
                        return;
                    }
                    strSelectedField = ((FDateTimePicker)e.Source).Name.Substring(3);
                    // The row shows the formatted date text and also carries the integer date in
                    // iDate, which ChangeContentOfControl and AddDefaultFilter receive.
                    strCompareValue = new Date(((FDateTimePicker)e.Source).Date, GlobalPref.CalType).ToString();
                    iDate = ((FDateTimePicker)e.Source).Date;
                    objSelected = (ComboTreeViewModel)((FDateTimePicker)e.Source).Tag;
                }
                else if (e.Source.GetType() == typeof(FTimePickerControl))
                {
                    strSelectedField = ((FTimePickerControl)e.Source).Name.Substring(2);
                    strCompareValue = ((FTimePickerControl)e.Source).StringTime.ToString();
                    iDate = ((FTimePickerControl)e.Source).Time;
                    objSelected = (ComboTreeViewModel)((FTimePickerControl)e.Source).Tag;
                }
                else if (e.Source.GetType() == typeof(FTextBox) || e.Source.GetType() == typeof(System.Windows.Controls.TextBox))
                {
                    strSelectedField = ((System.Windows.Controls.TextBox)e.Source).Name.Substring(3);
                    strCompareValue = ((System.Windows.Controls.TextBox)e.Source).Text;
                    if (strCompareValue.Length == 0)
                        return;
                    objSelected = (ComboTreeViewModel)((System.Windows.Controls.TextBox)e.Source).Tag;
                }

                if (objSelected == null)
                    return;

                if (e.Source.GetType() == typeof(FDateTimePicker))
                {
                    // The "copy" key belongs to the end picker of a range. The first time, the
                    // existing start row's operator is changed and an "Less than or equal to" row
                    // is added; later edits only update that row. A start picker without an
                    // existing row falls through and gets an "Equal to" row.
                    if (strSelectedField.Contains("copy"))//To second Datepicker
                    {
                        if (!m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                        {
                            m_objAdvGrd.ChangeOperatorOfDateRow(objSelected);
                            m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                            m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Less than or equal to", "Value", strCompareValue, iDate, null, strSelectedField);
                        }
                        else
                        {
                            m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iDate, null, false);
                        }
                        return;
                    }

                    else if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                    {
                        m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iDate, null, true);
                        return;
                    }
                }
                else if (e.Source.GetType() == typeof(FTextBox))
                {
                    // The same range handling applies to "To" document-number boxes, but only when
                    // the box is exactly FTextBox; a plain TextBox falls through to the generic
                    // path.
                    if (strSelectedField.Contains("copy"))//To second text box
                    {
                        if (!m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                        {
                            m_objAdvGrd.ChangeOperatorOfDocNoRow(objSelected);
                            m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                            m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Less than or equal to", "Value", strCompareValue, iDate, null, strSelectedField);
                        }
                        else
                        {
                            m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iDate, null, false);
                        }
                        return;
                    }

                    else if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                    {
                        m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iDate, null, true);
                        return;
                    }
                }

                if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                {
                    m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, iDate, null, false);
                }
                else
                {
                    SetControlValue(strSelectedField, strCompareValue, 0);
                    m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                    // New rows from Local or Empty master data use "Contains"; all others use
                    // "Equal to". Example: a Local text field with key "12" and text "ab" adds a
                    // row "Contains ab".
                    if (objSelected.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Local || objSelected.DynamicField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Empty)
                    {
                        m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Contains", "Value", strCompareValue, iDate, null, strSelectedField);
                    }
                    else
                    {
                        m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Equal to", "Value", strCompareValue, iDate, null, strSelectedField);
                    }

                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Enter runs the LostFocus logic at once with a synthetic LostFocus event whose Source is
        /// the sender, so the handler's type checks still work. Any exception is swallowed.
        /// </summary>
        private void txt_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    var newEvent = new RoutedEventArgs { RoutedEvent = LostFocusEvent, Source = sender };
                    defaultFilterControls_LostFocus(sender, newEvent);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes a value into every top-level field, or a parent's first child, whose FieldName
        /// equals the key. ISelectedId is set only for ComboBox and OptionControl. Later children
        /// of a parent are not searched. Because the model is shared, the value survives
        /// ReportFilter rebuilds and is saved by GetFilterBody.
        /// </summary>
        private void SetControlValue(string strControlName, string strCmpText, int iSelectedId)
        {
            ComboTreeViewModel obj = null;
            for (int p = 0; p < m_arrGetDataSource.Count; p++)
            {
                obj = m_arrGetDataSource[p];
                if (obj.IsParent)
                {
                    if (obj.Children == null || obj.Children.Count <= 0)
                    {
                        continue;
                    }
                    else
                    {
                        obj = m_arrGetDataSource[p].Children[0];
                    }
                }

                if (obj.DynamicField.FieldName == strControlName)
                {
                    obj.DynamicField.Value = strCmpText;
                    if (obj.DynamicField.ControlType == FilterClass.FilterControlType.ComboBox
                        || obj.DynamicField.ControlType == FilterClass.FilterControlType.OptionControl)
                    {
                        obj.DynamicField.ISelectedId = iSelectedId;
                    }
                }
            }
        }
        #region Option Control Methods

        private void oc_Leave(object sender, OptionArgs o)
        {
            try
            {
                FOptionControl foc = (FOptionControl)sender;
                bool bIsInActive = false;
                string strSelectedField = "";
                string strCompareValue = "";
                // 0 and -1 mean nothing is selected, so leaving the control then changes nothing.
                if (((FOptionControl)sender).SelectedID == -1 || ((FOptionControl)sender).SelectedID == 0)
                    return;
                ComboTreeViewModel objSelected = (ComboTreeViewModel)((FOptionControl)sender).Tag;
                if (objSelected == null)
                    return;
                strSelectedField = ((FOptionControl)sender).Name.Substring(2);
                strCompareValue = ((FOptionControl)sender).Text.ToString();

                // For ComboBoxBind, the first MandatoryValues entry compared to "true" without
                // regard to case sets the inactive flag on the new row. Other option types pass
                // false.
                if (foc.OptionType == OptionControlType.ComboBoxBind)
                {
                    if (((string[])foc.MandatoryValues)[0].ToLower() == "true")
                    {
                        bIsInActive = true;
                    }
                    else
                    {
                        bIsInActive = false;
                    }
                }

                if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                {
                    m_objAdvGrd.ChangeContentOfControl(objSelected, strCompareValue, ((FOptionControl)sender).SelectedID, null, false);
                    return;
                }
                else
                {
                    SetControlValue(strSelectedField, strCompareValue, ((FOptionControl)sender).SelectedID);
                    m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                    m_objAdvGrd.AddDefaultFilter(objSelected, "AND", objSelected.DynamicField.FieldHeader, "Equal to", "Value", strCompareValue, ((FOptionControl)sender).SelectedID, null, bIsInActive, strSelectedField);
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        #endregion
        #region Treecombo Methods
        /// <summary>
        /// Acts only once the drop-down is really closed and an item is selected. A selected item
        /// that is not a ComboTreeViewModel is still recorded, with empty text and id 0. Both the
        /// inner and the outer catch show the exception message.
        /// </summary>
        void ctv_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                ComboBoxTreeView ctv = (ComboBoxTreeView)sender;
                if (ctv == null)
                    return;
                object objSelected = ctv.Tag;
                string strSelectValue = string.Empty;
                if (ctv.IsDropDownOpen)
                    return;
                try
                {
                    if (ctv.SelectedItem != null)
                    {
                        string strSelectedField = "";
                        strSelectedField = ctv.Name.Substring(3);
                        ComboTreeViewModel objToComboBoxTreeViewModel = objSelected as ComboTreeViewModel;
                        if (objToComboBoxTreeViewModel == null)
                            return;
                        int iSetValue = 0;
                        if (ctv.SelectedItem is ComboTreeViewModel)
                        {
                            ComboTreeViewModel TreeSelectedItem = ctv.SelectedItem as ComboTreeViewModel;
                            strSelectValue = TreeSelectedItem.Title;
                            iSetValue = TreeSelectedItem.Id;
                        }

                        if (m_objAdvGrd.m_arrLstControls.Contains(strSelectedField))
                        {
                            m_objAdvGrd.ChangeContentOfControl(objToComboBoxTreeViewModel, strSelectValue, iSetValue, ctv.SelectedItem, false);
                            return;
                        }
                        else
                        {
                            SetControlValue(strSelectedField, strSelectValue, iSetValue);
                            m_objAdvGrd.m_arrLstControls.Add(strSelectedField);
                            m_objAdvGrd.AddDefaultFilter(objToComboBoxTreeViewModel, "AND", objToComboBoxTreeViewModel.DynamicField.FieldHeader, "Equal to", "Value", strSelectValue, iSetValue, ctv.SelectedItem, strSelectedField);
                        }
                    }
                }
                catch (Exception objException)
                {
                    FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
            }
        }
        #endregion

        /// <summary>
        /// Recreates any default controls missing from the current m_repDFGrid, skipping names
        /// already present, then empties the advanced grid and its key list. Values already typed
        /// into existing controls stay.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (m_arrGetDataSource == null)
                    return;

                List<ComboTreeViewModel> arrDefaultFilter = m_arrGetDataSource.Where(p =>
                     (!p.IsParent ? p.DynamicField.IsDefault : p.Children != null && p.Children.Count > 0 && p.Children[0].DynamicField.IsDefault)).ToList();

                LoadControlsToGrid(ref m_repDFGrid, arrDefaultFilter);
                ClearAdvanceFilterGrid();
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Needs Application.Current.Properties["CommonServer"] as the endpoint address for the
        /// "wsHttpCommon" binding, and silently does nothing without it. An error is shown only
        /// when the result code is 0 and no headers came back; otherwise the combo lists each
        /// filter with ID FilterId and Name FilterName.
        /// </summary>
        private void LoadSavedFilterHeaders(int iScreenId)
        {
            try
            {
                Keyboard.Focus(cmbLoadSavedSearch);
                int iResult = 0;
                string strOutMessage = "";
                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                {
                    return;
                }
                OptionServiceClient objService = new OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                Focus.Common.DataStructs.FilterHeaderStruct[] arrFilter = objService.getFilterHeader(CompanyId, iScreenId, ref iResult, ref strOutMessage);
                objService.Close();
                if (iResult == 0 && arrFilter.Length == 0)
                {
                    FMessageBox.Show(strOutMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    List<IdNamePair> objItemsSource = new List<IdNamePair>();
                    foreach (Focus.Common.DataStructs.FilterHeaderStruct filter in arrFilter)
                    {
                        objItemsSource.Add(new IdNamePair()
                        {
                            ID = filter.FilterId,
                            Name = filter.FilterName
                        });
                    }
                    cmbLoadSavedSearch.ItemsSource = objItemsSource;
                    cmbLoadSavedSearch.DisplayMemberPath = "Name";
                    cmbLoadSavedSearch.SelectedValuePath = "ID";
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends the field bodies and the grid's queries, built for the current filter id. The
        /// service may assign a new id through the ref argument, and the caller selects that id
        /// afterwards. Without a server address it returns with no message and nothing saved.
        /// </summary>
        private void SaveFilter(ref int iFilterId, string strFilterName)
        {
            try
            {
                Focus.Common.DataStructs.FilterBody[] arrFilterBody = GetFilterBody(iFilterId);
                Focus.Common.DataStructs.FilterQuery[] arrAdvFilter = m_objAdvGrd.CreateAdvanceFilterQuery(iFilterId);
                int iResult = 0;
                string strOutMessage = "";

                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                {
                    return;
                }

                OptionServiceClient objService = new OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                objService.saveFilter(CompanyId, m_iScreenId, ref iFilterId, strFilterName, arrFilterBody, arrAdvFilter, ref iResult, ref strOutMessage);
                objService.Close();

                if (iResult == 0)
                {
                    FMessageBox.Show(strOutMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    FMessageBox.Show("Filter created successfully", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one FilterBody per top-level entry; children are not expanded. Every entry needs
        /// DynamicField and OptionControlSettings, since both are read without checks. ComboBox and
        /// OptionControl save ISelectedId as text, or "" when it is 0; for example 3 is saved as
        /// "3". ComboBox fields also save their item list.
        /// </summary>
        public Focus.Common.DataStructs.FilterBody[] GetFilterBody(int iFilterId)
        {
            List<ComboTreeViewModel> arrFieldFilters = m_arrGetDataSource;
            Focus.Common.DataStructs.FilterBody[] arrFilterBody = new Focus.Common.DataStructs.FilterBody[arrFieldFilters.Count];
            int i = 0;
            foreach (ComboTreeViewModel objField in arrFieldFilters)
            {
                arrFilterBody[i] = new Focus.Common.DataStructs.FilterBody();
                arrFilterBody[i].FilterId = iFilterId;
                arrFilterBody[i].FilterBodyId = objField.Id;
                arrFilterBody[i].ControlType = (int)objField.DynamicField.ControlType;
                arrFilterBody[i].FieldName = objField.DynamicField.FieldName;
                arrFilterBody[i].TableOrViewName = objField.DynamicField.OptionControlSettings.TableOrViewName;
                arrFilterBody[i].DisplayColumn = objField.DynamicField.OptionControlSettings.DisplayColumn;
                arrFilterBody[i].PrimaryColumn = objField.DynamicField.OptionControlSettings.PrimaryColumn;

                arrFilterBody[i].Value = objField.DynamicField.Value == null ? "" : objField.DynamicField.Value;
                arrFilterBody[i].IsDefault = objField.DynamicField.IsDefault;

                if (objField.DynamicField.ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    arrFilterBody[i].ListItems = new List<Focus.Common.DataStructs.FilterItem>();
                    for (int j = 0; j < objField.DynamicField.ComboBoxSettings.ComboItemSource.Length; j++)
                    {
                        Focus.Common.DataStructs.FilterItem objItem = new Focus.Common.DataStructs.FilterItem();
                        objItem.ItemId = objField.DynamicField.ComboBoxSettings.ComboItemSource[j].ID;
                        objItem.ItemName = objField.DynamicField.ComboBoxSettings.ComboItemSource[j].Name;
                        arrFilterBody[i].ListItems.Add(objItem);
                    }
                    arrFilterBody[i].Value = objField.DynamicField.ISelectedId != 0 ? objField.DynamicField.ISelectedId.ToString() : "";
                }

                if (objField.DynamicField.ControlType == FilterClass.FilterControlType.OptionControl)
                {
                    arrFilterBody[i].Value = objField.DynamicField.ISelectedId != 0 ? objField.DynamicField.ISelectedId.ToString() : "";
                }
                if (objField.DynamicField.ControlType == FilterClass.FilterControlType.DatePicker)
                {
                    // A date Value of "" or null stays "". Any other Value must parse with DateTime.Parse
                    // in the current culture and is saved as the integer date.
                    if (!string.IsNullOrEmpty(objField.DynamicField.Value))
                        arrFilterBody[i].Value = Date.DateToInt(DateTime.Parse(objField.DynamicField.Value)).ToString();
                }
                ++i;
            }
            return arrFilterBody;
        }

        /// <summary>
        /// Finds the first field whose FieldName equals the key and returns true only for a
        /// ComboBox. With bGetId, an empty text becomes ISelectedId, and any other text becomes the
        /// ID of the first item with that Name. Example: items {1,Open},{2,Closed} turn "Closed"
        /// into "2". No matching item throws.
        /// </summary>
        private bool CheckComboField(string strSelectedField, ref string strCompareText, bool bGetId)
        {
            List<ComboTreeViewModel> arrFilteredList = m_arrGetDataSource.Where(p => p.DynamicField.FieldName == strSelectedField).ToList();
            if (arrFilteredList.Count != 0)
            {
                if (arrFilteredList[0].DynamicField.ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    if (bGetId)
                    {
                        if (strCompareText.Length == 0)
                            strCompareText = arrFilteredList[0].DynamicField.ISelectedId.ToString();
                        else
                        {
                            string strCmpText = strCompareText;
                            strCompareText = arrFilteredList[0].DynamicField.ComboBoxSettings.ComboItemSource.Where(p => p.Name == strCmpText).
                                ToArray()[0].ID.ToString();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the handled-key list first, so default controls add fresh rows afterwards. Call
        /// type 0 also applies the saved field bodies and rebuilds the default panel; any other
        /// value loads only the query rows. The result code is not checked.
        /// </summary>
        private void LoadFilter(int iFilterId, int iCallType)
        {
            int iResult = 0;
            string strOutMessage = "";
            try
            {
                m_objAdvGrd.m_arrLstControls.RemoveRange(0, m_objAdvGrd.m_arrLstControls.Count);
                Focus.Common.DataStructs.FilterBody[] arrFilterBody = new Focus.Common.DataStructs.FilterBody[0];
                Focus.Common.DataStructs.FilterQuery[] arrFilterQuery = new Focus.Common.DataStructs.FilterQuery[0];
                if (Application.Current == null || Application.Current.Properties["CommonServer"] == null)
                {
                    return;
                }
                OptionServiceClient objService = new OptionServiceClient("wsHttpCommon", Application.Current.Properties["CommonServer"].ToString());
                objService.Open();
                objService.getFilter(CompanyId, iFilterId, ref arrFilterBody, ref arrFilterQuery, ref iResult, ref strOutMessage);
                objService.Close();
                if (iCallType == 0)
                {
                    LoadFilterBody(arrFilterBody);
                }
                m_objAdvGrd.LoadFilterQuery(arrFilterQuery);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Clears IsDefault on every top-level field, then for each saved body updates every field
        /// with the same FieldName: id, control type, value, combo items and selection, date text
        /// and option table settings. It marks each updated field as default. ReportFilter follows
        /// these flags only while ExistingScreenFields is empty.
        /// </summary>
        private void LoadFilterBody(Focus.Common.DataStructs.FilterBody[] arrFilterBody)
        {
            // foreach filterbody, find the corresponding dynamicfilterfield is m_arrGetDataSource and change it's content.
            for (int i = 0; i < m_arrGetDataSource.Count; i++)
            {
                m_arrGetDataSource[i].DynamicField.IsDefault = false;
            }
            foreach (Focus.Common.DataStructs.FilterBody objBody in arrFilterBody)
            {
                for (int i = 0; i < m_arrGetDataSource.Count; i++)
                {
                    if (m_arrGetDataSource[i].DynamicField.FieldName == objBody.FieldName)
                    {
                        m_arrGetDataSource[i].Id = objBody.FilterBodyId;
                        m_arrGetDataSource[i].DynamicField.FieldName = objBody.FieldName;
                        int iControlType = objBody.ControlType;
                        m_arrGetDataSource[i].DynamicField.ControlType = (FilterClass.FilterControlType)iControlType;
                        m_arrGetDataSource[i].DynamicField.Value = objBody.Value;
                        if (iControlType == (int)FilterClass.FilterControlType.ComboBox)
                        {
                            LoadComboBoxItems(objBody.ListItems, m_arrGetDataSource[i]);
                            if (objBody.Value != "")
                                m_arrGetDataSource[i].DynamicField.ISelectedId = Convert.ToInt32(objBody.Value);
                        }
                        else if (iControlType == (int)FilterClass.FilterControlType.DatePicker)
                        {
                            // A stored integer date is turned into display text through Date and
                            // GlobalPref.CalType; a value containing a space is left as it is.
                            if (objBody.Value.Length != 0)
                                if (objBody.Value != null && !objBody.Value.Contains(" "))
                                {
                                    m_arrGetDataSource[i].DynamicField.Value = new Date(Convert.ToInt32(objBody.Value), GlobalPref.CalType).ToString();
                                }
                        }
                        m_arrGetDataSource[i].DynamicField.OptionControlSettings.TableOrViewName = objBody.TableOrViewName;
                        m_arrGetDataSource[i].DynamicField.OptionControlSettings.DisplayColumn = objBody.DisplayColumn;
                        m_arrGetDataSource[i].DynamicField.OptionControlSettings.PrimaryColumn = objBody.PrimaryColumn;
                        m_arrGetDataSource[i].DynamicField.IsDefault = true;
                    }
                }
            }
            ReportFilter();
        }

        /// <summary>
        /// Reverse of CheckComboField: turns a stored item id into its Name. Example: "2" with
        /// items {1,Open},{2,Closed} gives "Closed". No matching id throws; a field that is not a
        /// ComboBox returns false with the text unchanged.
        /// </summary>
        private bool CheckComboAndGetName(string strSelectField, ref string strCompareValue, string strItemId)
        {
            //To get the value of the combo from its item id.
            //Since after LoadFilterBody(), it is id.
            List<ComboTreeViewModel> arrFilteredList = m_arrGetDataSource.Where(p => p.DynamicField.FieldName == strSelectField).ToList();
            if (arrFilteredList.Count != 0)
            {
                if (arrFilteredList[0].DynamicField.ControlType == FilterClass.FilterControlType.ComboBox)
                {
                    strCompareValue = arrFilteredList[0].DynamicField.ComboBoxSettings.ComboItemSource.Where(p => p.ID == Convert.ToInt32(strItemId)).
                                                                    ToArray()[0].Name;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the field's combo items with the saved id and name pairs, in their saved order.
        /// ComboBoxSettings must already exist on the field.
        /// </summary>
        private void LoadComboBoxItems(List<Focus.Common.DataStructs.FilterItem> lstItemSource, ComboTreeViewModel dynamicFilterFields)
        {
            try
            {
                Focus.Common.DataStructs.IdNamePair[] comboSource = new Focus.Common.DataStructs.IdNamePair[lstItemSource.Count];
                int j = 0;
                foreach (Focus.Common.DataStructs.FilterItem objItems in lstItemSource)
                {
                    comboSource[j] = new Focus.Common.DataStructs.IdNamePair();
                    comboSource[j].ID = objItems.ItemId;
                    comboSource[j].Name = objItems.ItemName;
                    j++;
                }
                dynamicFilterFields.DynamicField.ComboBoxSettings.ComboItemSource = comboSource;
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        /// <summary>
        /// Takes a new list without the checks FilterDataSourceExt runs, rebuilds the default
        /// panel, and when a saved search is selected reloads only its query rows (call type 1), so
        /// field values from the new list stay.
        /// </summary>
        public void ReLoadDefaultFilter(List<ComboTreeViewModel> arrGetDataSource)
        {
            m_arrGetDataSource = arrGetDataSource;
            ReportFilter();
            //If already set load the filter
            if (cmbLoadSavedSearch.SelectedValue != null)
            {
                LoadFilter((int)cmbLoadSavedSearch.SelectedValue, 1);
            }
        }

        private void btnAddAdvanceFilter_Click(object sender, RoutedEventArgs e)
        {
            m_objAdvGrd.AddAdvanceFilterRow();
        }

        /// <summary>
        /// Opens the customization window modally on the current list. When it reports success, its
        /// field selection is stored before ReLoadDefaultFilter runs, so ReportFilter uses the new
        /// selection.
        /// </summary>
        private void btnCustomise_Click(object sender, RoutedEventArgs e)
        {
            if (m_arrGetDataSource != null && m_arrGetDataSource.Count > 0)
            {
                wndLoadDefaultFilterExt objCust = new wndLoadDefaultFilterExt(m_arrGetDataSource, this);
                objCust.ScreenId = this.ScreenId;
                objCust.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                objCust.ShowDialog();
                if (objCust.Result)
                {
                    this.ExistingScreenFields = objCust.ExistingScreenFields;
                    ReLoadDefaultFilter(objCust.GetDataSource);
                }
            }
            else
                FMessageBox.Show("No controls available to customize", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            string strFilter = "";
            // A true result from CheckFilterFormat stops here; otherwise a non-empty filter string
            // is shown in a message box.
            if (m_objAdvGrd.CheckFilterFormat())
                return;
            try
            {
                strFilter = m_objAdvGrd.GetFilterString();
                if (strFilter.Length != 0)
                    FMessageBox.Show(strFilter, "Query String", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The filter name is the combo's text. A selected saved filter is saved again under its
        /// id; otherwise id 0 is sent. After saving, selecting the returned id raises
        /// SelectionChanged whenever the selection actually changes, and
        /// cmbLoadSavedSearch_SelectionChanged then loads that filter back.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbLoadSavedSearch.Text.Length == 0)
            {
                FMessageBox.Show("Enter Name of the Filter", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (m_objAdvGrd.CheckFilterFormat())
                return;
            int iFilterId = 0;
            if (cmbLoadSavedSearch.SelectedValue != null)
                iFilterId = (int)cmbLoadSavedSearch.SelectedValue;
            try
            {
                SaveFilter(ref iFilterId, cmbLoadSavedSearch.Text);
                if (m_bSaveSearch)
                    LoadSavedFilterHeaders(m_iScreenId);
                cmbLoadSavedSearch.SelectedValue = iFilterId;
            }
            catch (Exception objException)
            {
                FMessageBox.Show(objException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The caption and tooltip reflect the state before the toggle: with m_bCheckFlip true the
        /// tooltip reads "Change to Advance Filter". Storyboards begin with this control as
        /// container, so their target names resolve in its scope. Each branch checks a storyboard
        /// field for null; when that check fails, the flag is not toggled and the next call takes
        /// the same branch.
        /// </summary>
        private void btnFlip_Click(object sender, RoutedEventArgs e)
        {
            btnFlip.Content = (m_bCheckFlip) ? "A" : "D";
            btnFlip.ToolTip = (m_bCheckFlip) ? "Change to Advance Filter" : "Change to Default Filter";
            if (m_bCheckFlip)
            {
                if (m_sbFlip1 != null)
                {
                    m_sbReverse1.Begin(this);
                    m_bCheckFlip = false;
                    btnCustomise.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                if (m_sbReverse1 != null)
                {
                    m_sbFlip1.Begin(this); btnCustomise.Visibility = System.Windows.Visibility.Hidden;
                    m_expAdvanceFilter.IsExpanded = true;
                    m_bCheckFlip = true;
                }
            }
        }

        /// <summary>
        /// Selecting a saved search loads both its field bodies and its query rows (call type 0).
        /// The cast needs the SelectedValuePath "ID" set by LoadSavedFilterHeaders.
        /// </summary>
        private void cmbLoadSavedSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbLoadSavedSearch.SelectedValue != null)
                LoadFilter((int)cmbLoadSavedSearch.SelectedValue, 0);
        }

        #region Custom Methods
        /// <summary>
        /// Builds a filter string from the given queries through the advanced grid, independently
        /// of the rows currently shown.
        /// </summary>
        public string GetFilterString(Focus.Common.DataStructs.AdvanceFilterQuery[] objAdvFilter)
        {
            return m_objAdvGrd.GetFilterString(objAdvFilter);
        }

        /// <summary>
        /// Replacing the key list means the next change in any default control adds a new row
        /// instead of updating one that no longer exists.
        /// </summary>
        public void ClearAdvanceFilterGrid()
        {
            m_objAdvGrd.Clear();
            m_objAdvGrd.m_arrLstControls = new ArrayList();
        }
        #endregion
    }
}
